/*
 * Returns the listing rows that the Amazon and Rakuten stored procedures produce for an export
 * task, passing the zero-quantity flag and date straight through; all calls share the instance's
 * one context until Dispose.
 */
using System;
using System.Collections.Generic;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// The marketplace listings that the inventory exports write.
    /// </summary>
    public class IntegrationRepository : IDisposable
    {
        /// <summary>
        /// Owned by this instance and released only by Dispose.
        /// </summary>
        private readonly VaultDbContext db = new VaultDbContext();

        public IEnumerable<spGetAmazonProductListings_Result> GetAmazonProductListings(int exportTaskId, bool zeroQty, DateTime filterDate, int userId)
        {
            return db.spGetAmazonProductListings(exportTaskId, zeroQty, filterDate);
        }

        public IEnumerable<spGetRakutenProductListings_Result> GetRakutenProductListings(int exportTaskId, bool zeroQty, DateTime modifiedSinceDate, int userId)
        {
            return db.spGetRakutenProductListings(exportTaskId, zeroQty, modifiedSinceDate);
        }

        public void Dispose()
        {
            db.Dispose();
        }
    }
}
