// Stand-in for iBoxDB, the embedded database that the content SDK keeps its unsent reports in.
// Only the members that ACM.Persistance calls; the rows are kept by LiteDB in one file per database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LiteDB;

namespace iBoxDB.LocalServer
{
    public class DB : IDisposable
    {
        private readonly string file;
        private readonly DatabaseConfig config = new DatabaseConfig();
        private LiteDatabase database;

        public DB(long dbAddress, string rootPath)
        {
            file = Path.Combine(rootPath, "db" + dbAddress + ".box");
        }

        public DatabaseConfig GetConfig()
        {
            return config;
        }

        public AutoBox Open()
        {
            database = new LiteDatabase(new ConnectionString { Filename = file, Connection = ConnectionType.Direct });
            return new AutoBox(database, config);
        }

        public void Close()
        {
            database?.Dispose();
            database = null;
        }

        public void Dispose()
        {
            Close();
        }

        public class DatabaseConfig
        {
            internal readonly Dictionary<string, string> keys = new Dictionary<string, string>();

            /// <summary>Declares a table and the member that is its key.</summary>
            public DatabaseConfig EnsureTable<T>(string tableName, params string[] names)
            {
                // Only the first key name is kept; iBoxDB takes several names as a composite key.
                keys[tableName] = names[0];
                return this;
            }
        }

        public class AutoBox
        {
            private static readonly Regex FromTable = new Regex(@"^\s*from\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            private readonly LiteDatabase database;
            private readonly DatabaseConfig config;

            internal AutoBox(LiteDatabase database, DatabaseConfig config)
            {
                this.database = database;
                this.config = config;
            }

            public bool Insert<V>(string tableName, V value) where V : class
            {
                var document = BsonMapper.Global.ToDocument(value);
                document["_id"] = document[config.keys[tableName] == "Id" ? "_id" : config.keys[tableName]];
                return database.GetCollection(tableName).Insert(document) != null;
            }

            public bool Delete(string tableName, params object[] key)
            {
                return database.GetCollection(tableName).Delete(new BsonValue(key[0]));
            }

            /// <summary>Only "from Table": every row of the table in key order.</summary>
            public IEnumerable<T> Select<T>(string sql, params object[] args) where T : class, new()
            {
                // The args are ignored here, while iBoxDB fills the query's ? placeholders from
                // them.
                var match = FromTable.Match(sql);
                if (!match.Success)
                {
                    throw new NotSupportedException(sql);
                }
                return database.GetCollection(match.Groups[1].Value).FindAll()
                    .OrderBy(document => document["_id"])
                    .Select(document => BsonMapper.Global.ToObject<T>(document))
                    .ToList();
            }
        }
    }
}
