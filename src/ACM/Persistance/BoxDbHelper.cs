using System.IO;
using ACM.Persistance.Entities;
using iBoxDB.LocalServer;
using UnityEngine;

namespace ACM.Persistance.Helpers
{
    public static class BoxDbHelper
    {
        /// <summary>
        /// The SDK's database, kept under persistentDataPath; version is the database's number.
        /// </summary>
        public static DB BuildDatabase(long version)
        {
            string root = Path.Combine(Application.persistentDataPath, "acm");
            Directory.CreateDirectory(root);
            DB db = new DB(version, root);
            db.GetConfig().EnsureTable<RequestEntity>("Request", "Id");
            return db;
        }
    }
}
