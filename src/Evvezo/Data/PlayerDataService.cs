using System;
using System.IO;
using RenbeVik.GMConsole;
using UnityEngine;

namespace Evvezo.Data
{
    /// <summary>
    /// The player's saved data: PlayerData.json under persistentDataPath, read on each call; defaults
    /// when there is none.
    /// </summary>
    public class PlayerDataService : Singleton<PlayerDataService>
    {
        public const string FILE_NAME = "PlayerData.json";

        public PlayerDataModel GetPlayerData()
        {
            string path = Path.Combine(Application.persistentDataPath, FILE_NAME);
            if (!File.Exists(path))
            {
                return new PlayerDataModel();
            }
            return JsonUtility.FromJson<PlayerDataModel>(File.ReadAllText(path));
        }
    }

    [Serializable]
    public class PlayerDataModel
    {
        public SettingPlayerData settingPlayerData = new SettingPlayerData();
    }

    /// <summary>
    /// The selected song, ball and road, by config id.
    /// </summary>
    [Serializable]
    public class SettingPlayerData
    {
        public long song = 1;
        public int ball = 1;
        public int road = 1;
    }
}
