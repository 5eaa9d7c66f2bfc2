/*
 * Wraps an iBoxDB AutoBox for the one table named at construction: Insert and Delete pass that
 * table name with the entity or key straight to the box, and SelectAll runs a "from" query on the
 * table and copies every row into a list.
 */
using System.Collections.Generic;
using System.Linq;
using iBoxDB.LocalServer;

namespace ACM.Persistance.Dao
{
    /// <summary>
    /// Rows of one table.
    /// </summary>
    public class Dao<T> where T : class, new()
    {
        private readonly DB.AutoBox auto;
        private readonly string tableName;

        public Dao(DB.AutoBox auto, string tableName)
        {
            this.auto = auto;
            this.tableName = tableName;
        }

        public void Insert(T entity)
        {
            auto.Insert(tableName, entity);
        }

        public void Delete(object key)
        {
            auto.Delete(tableName, key);
        }

        /// <summary>
        /// Every row, in key order.
        /// </summary>
        public List<T> SelectAll()
        {
            return auto.Select<T>("from " + tableName).ToList();
        }
    }
}
