/*
 * Loads and saves Rakuten and Amazon orders as detached objects whose ObjectState decides the
 * write, and returns from stored procedures the vendor orders due for status or tracking checks;
 * one context serves the instance until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Models
{
    /// <summary>
    /// Reads and saves marketplace and vendor orders.
    /// </summary>
    public class OrderRepository : IDisposable
    {
        private readonly VaultDbContext db = new VaultDbContext();

        public RakutenOrder GetRakutenOrder(string receiptId)
        {
            // The order comes back untracked with its lines, for the caller to change and hand
            // back with an ObjectState.
            return db.RakutenOrders.AsNoTracking().Include(o => o.RakutenOrderLines).FirstOrDefault(o => o.RakutenOrderId == receiptId);
        }

        public void InsertOrUpdateRakutenOrder(RakutenOrder order)
        {
            db.SetState(order, order.ObjectState);
            db.SaveChanges();
        }

        /// <summary>
        /// Saves the order and its items, each as its ObjectState says.
        /// </summary>
        public void InsertOrUpdateAmazonOrder(AmazonOrder order)
        {
            // The items are taken off before the order is attached so that each item is attached
            // afterwards with its own ObjectState, not swept in with the order's.
            List<AmazonOrderItem> items = order.AmazonOrderItems.ToList();
            order.AmazonOrderItems = new List<AmazonOrderItem>();
            db.SetState(order, order.ObjectState);
            foreach (AmazonOrderItem item in items)
                db.SetState(item, item.ObjectState);
            // One SaveChanges writes the order and its items together.
            db.SaveChanges();
        }

        public List<spGetVendorOrdersForStatusUpdate_Result> GetVendorOrdersForStatusUpdates()
        {
            return db.spGetVendorOrdersForStatusUpdate();
        }

        public List<spGetVendorOrdersForTrackingUpdate_Result> GetVendorOrdersForTrackingUpdates()
        {
            return db.spGetVendorOrdersForTrackingUpdate();
        }

        public void Dispose()
        {
            db.Dispose();
        }
    }
}
