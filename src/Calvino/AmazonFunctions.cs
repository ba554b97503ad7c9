/*
 * Turns an order read from Amazon's order service into a detached AmazonOrder graph whose
 * ObjectState values say which rows to insert or update, and writes the service's errors to the
 * error log. ProcessAmazonOrderChanges reads the stored order with its items, untracked, and
 * returns either null when nothing changed or the order marked Added or Modified. That order is
 * what ProcessAmazonOrderItemChanges takes to add or update each item, and
 * OrderRepository.InsertOrUpdateAmazonOrder can then attach the graph by those states.
 */
using System;
using System.Data.Entity;
using System.Linq;
using MarketplaceWebServiceOrders;
using MarketplaceWebServiceOrders.Model;
using VaultDbModel;

namespace Calvino.IntegrationLibrary.AmazonMarketplace
{
    /// <summary>
    /// Turns orders and items from Amazon's order service into the Vault's AmazonOrder rows.
    /// </summary>
    public static class AmazonFunctions
    {
        /// <summary>
        /// The order as a new or changed AmazonOrder for the sales channel, or null when the stored
        /// order already has this update.
        /// </summary>
        public static VaultDbModel.AmazonOrder ProcessAmazonOrderChanges(Order order, int salesChannelId, bool lockForAutomatedOrderProcessing)
        {
            VaultDbModel.AmazonOrder amazonOrder;
            // A short-lived context with proxies off and no tracking gives a plain object that
            // outlives the context and can be attached to another one later.
            using (VaultDbContext db = new VaultDbContext())
            {
                db.Configuration.ProxyCreationEnabled = false;
                amazonOrder = db.AmazonOrders.AsNoTracking().Include(o => o.AmazonOrderItems).FirstOrDefault(o => o.AmazonOrderId == order.AmazonOrderId);
            }
            if (amazonOrder == null)
            {
                // CreateDate and the lock flag are set only here, for an order not yet stored, so
                // later updates never change them.
                amazonOrder = new VaultDbModel.AmazonOrder { AmazonOrderId = order.AmazonOrderId, ObjectState = ObjectState.Added, CreateDate = DateTime.Now };
                amazonOrder.LockForAutomatedOrderProcessing = lockForAutomatedOrderProcessing;
            }
            else if (amazonOrder.LastUpdateDate == order.LastUpdateDate && amazonOrder.OrderStatus == order.OrderStatus)
            {
                // Both the update time and the status must match to skip: a stored order Shipped
                // at 10:00 and an incoming one Shipped at 10:00 give null, while the same time
                // with a new status is still saved as Modified.
                return null;
            }
            else
            {
                amazonOrder.ObjectState = ObjectState.Modified;
            }
            // Reached for both new and changed orders, so these fields always take the service's
            // latest values.
            amazonOrder.SalesChannelId = salesChannelId;
            amazonOrder.OrderStatus = order.OrderStatus;
            amazonOrder.PurchaseDate = order.PurchaseDate;
            amazonOrder.LastUpdateDate = order.LastUpdateDate;
            amazonOrder.BuyerName = order.BuyerName;
            amazonOrder.OrderTotal = order.OrderTotal;
            amazonOrder.ModifyDate = DateTime.Now;
            return amazonOrder;
        }

        /// <summary>
        /// Adds the item to the order, or updates the order's item with the same id.
        /// </summary>
        public static void ProcessAmazonOrderItemChanges(ref VaultDbModel.AmazonOrder order, OrderItem item)
        {
            // Items match on Amazon's item id, not on the table's own key.
            AmazonOrderItem orderItem = order.AmazonOrderItems.FirstOrDefault(i => i.OrderItemId == item.OrderItemId);
            if (orderItem == null)
            {
                orderItem = new AmazonOrderItem { AmazonOrderId = order.AmazonOrderId, OrderItemId = item.OrderItemId, ObjectState = ObjectState.Added };
                order.AmazonOrderItems.Add(orderItem);
            }
            else if (orderItem.SellerSku != item.SellerSKU || orderItem.Asin != item.ASIN || orderItem.Title != item.Title || orderItem.QuantityOrdered != item.QuantityOrdered
                || orderItem.QuantityShipped != item.QuantityShipped || orderItem.ItemPrice != item.ItemPrice)
            {
                // Only a difference in one of the six copied fields marks the item Modified; an
                // unchanged item keeps the state it came with.
                orderItem.ObjectState = ObjectState.Modified;
            }
            orderItem.SellerSku = item.SellerSKU;
            orderItem.Asin = item.ASIN;
            orderItem.Title = item.Title;
            orderItem.QuantityOrdered = item.QuantityOrdered;
            orderItem.QuantityShipped = item.QuantityShipped;
            orderItem.ItemPrice = item.ItemPrice;
        }

        /// <summary>
        /// Keeps the service's error in the web service error log.
        /// </summary>
        public static void LogAmazonWebServiceError(string applicationName, MarketplaceWebServiceOrdersException ex)
        {
            using (VaultDbContext db = new VaultDbContext())
            {
                db.WebServiceErrorLogs.Add(new WebServiceErrorLog
                {
                    CreateDate = DateTime.Now,
                    ApplicationName = applicationName,
                    ErrorCode = ex.ErrorCode,
                    RequestId = ex.RequestId,
                    Message = ex.Message
                });
                // The row is saved at once in its own context, apart from any order save.
                db.SaveChanges();
            }
        }
    }
}
