using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Models
{
    /// <summary>
    /// Reads and saves the integration tasks and the other administration rows.
    /// </summary>
    public class AdminRepository : IDisposable
    {
        private readonly VaultDbContext db = new VaultDbContext();

        public Task GetIntegrationTask(int taskId)
        {
            return db.Tasks.AsNoTracking().FirstOrDefault(t => t.TaskId == taskId);
        }

        public IEnumerable<Task> GetIntegrationTasks()
        {
            return db.Tasks.AsNoTracking().ToList();
        }

        public IEnumerable<SalesChannel> GetSalesChannels()
        {
            return db.SalesChannels.AsNoTracking().ToList();
        }

        public void InsertOrUpdateIntegrationTask(Task task)
        {
            db.SetState(task, task.ObjectState);
            db.SaveChanges();
        }

        /// <summary>
        /// The feed hands every row in as Added; an existing default row for the name is updated
        /// instead.
        /// </summary>
        public void InsertOrUpdateEtilizeMfgNameXref(EtilizeMfgNameXref xref)
        {
            EtilizeMfgNameXref existing = db.EtilizeMfgNameXrefs.FirstOrDefault(x => x.MfgName == xref.MfgName && x.Default == xref.Default);
            if (existing == null)
            {
                db.SetState(xref, xref.ObjectState);
            }
            else if (existing.EtilizeMfgId != xref.EtilizeMfgId)
            {
                existing.EtilizeMfgId = xref.EtilizeMfgId;
                existing.ModifyDate = xref.ModifyDate;
                existing.ModifyUser = xref.ModifyUser;
            }
            db.SaveChanges();
        }

        public void Dispose()
        {
            db.Dispose();
        }
    }

    internal static class RepositoryState
    {
        /// <summary>
        /// Attaches the entity to the context in the state its ObjectState asks for.
        /// </summary>
        public static void SetState(this DbContext db, object entity, ObjectState state)
        {
            db.Entry(entity).State = ToEntityState(state);
        }

        private static EntityState ToEntityState(ObjectState state)
        {
            switch (state)
            {
                case ObjectState.Added: return EntityState.Added;
                case ObjectState.Modified: return EntityState.Modified;
                case ObjectState.Deleted: return EntityState.Deleted;
                default: return EntityState.Unchanged;
            }
        }
    }
}
