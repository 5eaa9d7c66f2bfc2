// Stand-in for acm.evvezo.vn.sdk.ACMManager, the maker's Android content SDK (Java, not here). A
// small replacement that AndroidJavaClass reaches by the Java class name. It answers from a content
// folder (setting ACM_CONTENT_DIR, files <songId>.mp3 and <songId>.mid) the way the Java SDK calls
// back: UnitySendMessage to the InHouseAcmHelper object's LogEvent, "name^payload", on a later frame.
using System;
using System.IO;
using UnityEngine;

namespace acm.evvezo.vn.sdk
{
    public static class ACMManager
    {
        private const string Receiver = "InHouseAcmHelper";

        private static string ContentDir
        {
            get { return Environment.GetEnvironmentVariable("ACM_CONTENT_DIR") ?? string.Empty; }
        }

        /// <summary>Takes "advertisingId;productName;key;" and answers init_success with the content folder.</summary>
        public static int activeUnity(string final)
        {
            Log("activeUnity", final);
            EngineHost.UnitySendMessage(Receiver, "LogEvent", "init_success^" + ContentDir);
            return 1;
        }

        /// <summary>Answers mp3_success with the file's path, or with nothing when the folder lacks it.</summary>
        public static void getFileMp3(string songId, string songName, int retryTime)
        {
            Log("getFileMp3", songId, songName, retryTime);
            Answer("mp3_success", songId + ".mp3");
        }

        public static void getFileMidi(string songId, int retryTime)
        {
            Log("getFileMidi", songId, retryTime);
            Answer("midi_success", songId + ".mid");
        }

        public static void eventSongRequest(string songName, string songId)
        {
            Log("eventSongRequest", songName, songId);
        }

        public static void eventSongStart(string songName, string songId, int level, string unlock)
        {
            Log("eventSongStart", songName, songId, level, unlock);
        }

        public static void eventSongEnd(string songName, string songId, int level, string unlock)
        {
            Log("eventSongEnd", songName, songId, level, unlock);
        }

        public static void eventSongResult(string songName, string songId, int level, string unlock, int progress, int score, int playtime, int currency)
        {
            Log("eventSongResult", songName, songId, level, unlock, progress, score, playtime, currency);
        }

        public static void eventSongFail(string songName, string songId, int level, string unlock, int progress, int score, int playtime, int currency, string challenge, string obstacle)
        {
            Log("eventSongFail", songName, songId, level, unlock, progress, score, playtime, currency, challenge, obstacle);
        }

        private static void Answer(string name, string fileName)
        {
            string path = Path.Combine(ContentDir, fileName);
            EngineHost.UnitySendMessage(Receiver, "LogEvent", name + "^" + (File.Exists(path) ? Path.GetFullPath(path) : string.Empty));
        }

        private static void Log(string method, params object[] args)
        {
            Debug.Log("[ACMManager] " + method + "(" + string.Join(", ", args) + ")");
        }
    }
}
