using System;
using System.Collections.Generic;
using System.IO;
using Evvezo.ACM;
using RenbeVik.GMConsole;
using UnityEngine;

namespace Evvezo.Data
{
    /// <summary>
    /// The game's configs, read from the data files in Resources.
    /// </summary>
    public class ConfigManager : Singleton<ConfigManager>
    {
        public ConfigSongData configSongData = Load<ConfigSongData>("ConfigSongData");
        public ConfigBallData configBallData = Load<ConfigBallData>("ConfigBallData");
        public ConfigRoadData configRoadData = Load<ConfigRoadData>("ConfigRoadData");

        private static T Load<T>(string resource)
        {
            TextAsset asset = Resources.Load<TextAsset>(resource);
            return JsonUtility.FromJson<T>(asset.text);
        }
    }

    [Serializable]
    public class ConfigSongData
    {
        public List<ConfigSongItem> songs = new List<ConfigSongItem>();

        public ConfigSongItem GetSongDataById(long id)
        {
            return songs.Find(song => song.id == id);
        }
    }

    /// <summary>
    /// A song. A bundled song (isLocal) names its files in StreamingAssets by urlSongData and
    /// urlNoteData; another one is downloaded from those URLs and cached under persistentDataPath by
    /// their file names. AcmId "0" loads without the content service; any other id asks the in-house
    /// helper for the files, and its chart is read at Tab, filtered to Line and NotePercentage.
    /// </summary>
    [Serializable]
    public class ConfigSongItem
    {
        public long id;
        public string songName = string.Empty;
        public string AcmId = "0";
        public bool isLocal;
        public string urlSongData = string.Empty;
        public string urlNoteData = string.Empty;
        public int themeId;
        public int Tab;
        public int Line;
        public int NotePercentage = 100;

        public string GetAudioFileName()
        {
            return Utilities.GetLocalFileName(urlSongData);
        }

        public string GetNoteDataName()
        {
            return Utilities.GetLocalFileName(urlNoteData);
        }

        /// <summary>
        /// A bundled song's URL in StreamingAssets, else the cache's path.
        /// </summary>
        public string GetLocalAudioFilePath()
        {
            return LocalPath(GetAudioFileName());
        }

        public string GetLocalNoteDataPath()
        {
            return LocalPath(GetNoteDataName());
        }

        private string LocalPath(string fileName)
        {
            if (!isLocal)
            {
                return Path.Combine(Application.persistentDataPath, fileName);
            }
            string path = Path.Combine(Application.streamingAssetsPath, fileName);
            return path.Contains("://") ? path : "file://" + path;
        }
    }

    [Serializable]
    public class ConfigBallData
    {
        public List<ConfigBallItem> balls = new List<ConfigBallItem>();

        public ConfigBallItem GetBallDataByID(int id)
        {
            return balls.Find(ball => ball.id == id);
        }
    }

    [Serializable]
    public class ConfigBallItem
    {
        public int id;
        public int ballModelId;
    }

    [Serializable]
    public class ConfigRoadData
    {
        public List<ConfigRoadItem> roads = new List<ConfigRoadItem>();

        public ConfigRoadItem GetRoadById(int id)
        {
            return roads.Find(road => road.id == id);
        }
    }

    [Serializable]
    public class ConfigRoadItem
    {
        public int id;
        public int roadModelId;
    }
}
