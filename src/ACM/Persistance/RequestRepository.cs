using System;
using System.Collections.Generic;
using System.Linq;
using ACM.Persistance.Entities;

namespace ACM.Persistance.Repositories
{
    /// <summary>
    /// The queue of unsent reports, kept in memory and in the database, so that it survives a restart.
    /// </summary>
    public class RequestRepository
    {
        private readonly Dao.Dao<RequestEntity> dao;
        private long lastId;

        public RequestRepository(Dao.Dao<RequestEntity> dao)
        {
            this.dao = dao;
        }

        public Queue<RequestEntity> TEntities { get; } = new Queue<RequestEntity>();

        /// <summary>
        /// Loads the saved rows in the order they were queued.
        /// </summary>
        public void Initialize()
        {
            TEntities.Clear();
            foreach (RequestEntity entity in dao.SelectAll())
            {
                TEntities.Enqueue(entity);
                lastId = Math.Max(lastId, entity.Id);
            }
        }

        public int Count()
        {
            return TEntities.Count;
        }

        public void Enqueue(RequestEntity entity)
        {
            entity.Id = ++lastId;
            dao.Insert(entity);
            TEntities.Enqueue(entity);
        }

        /// <summary>
        /// Removes that report wherever it stands in the queue; one already gone is skipped.
        /// </summary>
        public void Remove(RequestEntity entity)
        {
            RequestEntity[] rest = TEntities.Where(queued => queued.Id != entity.Id).ToArray();
            TEntities.Clear();
            foreach (RequestEntity queued in rest)
            {
                TEntities.Enqueue(queued);
            }
            dao.Delete(entity.Id);
        }

        public RequestEntity Dequeue()
        {
            RequestEntity entity = TEntities.Dequeue();
            dao.Delete(entity.Id);
            return entity;
        }
    }
}
