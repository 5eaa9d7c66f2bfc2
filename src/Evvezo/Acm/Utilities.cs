using System.IO;
using UnityEngine;

namespace Evvezo.ACM
{
    /// <summary>
    /// The content SDK's file cache: files are kept under Application.persistentDataPath by name.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// The file name of a URL (its last path segment, query left out), or a file name as given.
        /// </summary>
        public static string GetLocalFileName(string url)
        {
            string path = url.Split('?')[0];
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        public static string GetLocalSongFilePath(string urlOrFileName)
        {
            return Path.Combine(Application.persistentDataPath, GetLocalFileName(urlOrFileName));
        }

        public static bool IsFileExist(string fileName)
        {
            return File.Exists(GetLocalSongFilePath(fileName));
        }

        public static void SaveFile(byte[] bytes, string fileName)
        {
            File.WriteAllBytes(GetLocalSongFilePath(fileName), bytes);
        }
    }
}
