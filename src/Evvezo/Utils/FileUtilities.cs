using System.IO;
using UnityEngine;

namespace Evvezo.Utils
{
    /// <summary>
    /// The game's file cache under Application.persistentDataPath.
    /// </summary>
    public static class FileUtilities
    {
        public static bool IsFileExist(string fileName)
        {
            return File.Exists(Path.Combine(Application.persistentDataPath, fileName));
        }

        public static void SaveFile(byte[] bytes, string fileName)
        {
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, fileName), bytes);
        }

        /// <summary>
        /// The file's bytes, or null when there is none. A relative path is taken under
        /// persistentDataPath.
        /// </summary>
        public static byte[] LoadFile(string path)
        {
            string fullPath = Path.Combine(Application.persistentDataPath, path);
            return File.Exists(fullPath) ? File.ReadAllBytes(fullPath) : null;
        }
    }
}
