/*
 * Maps vendor orders and their tracking rows as Entity Framework sets, and lists the orders that
 * still need a status or tracking update. Both list queries share the VendorOrderRows SELECT,
 * which joins each order to its vendor's Name. Each query appends its own WHERE clause, and both
 * order the rows by VendorOrderId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace VaultDbModel
{
    /// <summary>
    /// Orders placed with vendors, and the tracking numbers they ship under.
    /// </summary>
    public partial class VaultDbContext
    {
        public virtual DbSet<VendorOrder> VendorOrders { get; set; }
        public virtual DbSet<VendorOrderTracking> VendorOrderTrackings { get; set; }

        /// <summary>
        /// Callers append a WHERE clause to this shared SELECT.
        /// </summary>
        private const string VendorOrderRows =
            "SELECT o.VendorPurchaseOrderId, o.PurchaseOrderNo, v.Name AS VendorName, o.VendorOrderNo, o.VendorId, o.InternalOrderId, o.VendorOrderId" +
            " FROM VendorOrders o JOIN Vendors v ON v.VendorId = o.VendorId";

        /// <summary>
        /// The open vendor orders: neither shipped, complete nor cancelled.
        /// </summary>
        public List<spGetVendorOrdersForStatusUpdate_Result> spGetVendorOrdersForStatusUpdate()
        {
            // COALESCE makes an order with a null OrderStatus count as open: NULL becomes '',
            // which is not in the list.
            return Query<spGetVendorOrdersForStatusUpdate_Result>(VendorOrderRows +
                " WHERE COALESCE(o.OrderStatus, '') NOT IN ('Shipped', 'Complete', 'Cancelled') ORDER BY o.VendorOrderId");
        }

        /// <summary>
        /// The shipped vendor orders that have no tracking number yet.
        /// </summary>
        public List<spGetVendorOrdersForTrackingUpdate_Result> spGetVendorOrdersForTrackingUpdate()
        {
            // An order with even one tracking row is left out.
            return Query<spGetVendorOrdersForTrackingUpdate_Result>(VendorOrderRows +
                " WHERE o.OrderStatus = 'Shipped' AND NOT EXISTS (SELECT 1 FROM VendorOrderTrackings t WHERE t.VendorOrderId = o.VendorOrderId) ORDER BY o.VendorOrderId");
        }
    }

    public class VendorOrder
    {
        /// <summary>
        /// The constructor starts the tracking collection empty so that it is never null on a new
        /// order.
        /// </summary>
        public VendorOrder() { VendorOrderTrackings = new List<VendorOrderTracking>(); }
        public int VendorOrderId { get; set; }
        public int VendorId { get; set; }
        public int? VendorPurchaseOrderId { get; set; }
        public string PurchaseOrderNo { get; set; }
        public string VendorOrderNo { get; set; }
        public int InternalOrderId { get; set; }
        public string OrderStatus { get; set; }
        public DateTime? ModifyDate { get; set; }
        public virtual ICollection<VendorOrderTracking> VendorOrderTrackings { get; set; }
    }

    public class VendorOrderTracking
    {
        public int VendorOrderTrackingId { get; set; }
        public int VendorOrderId { get; set; }
        public string Carrier { get; set; }
        public string TrackingNo { get; set; }
        public DateTime? ShipDate { get; set; }
        public DateTime CreateDate { get; set; }
    }

    public class spGetVendorOrdersForStatusUpdate_Result
    {
        public int? VendorPurchaseOrderId { get; set; }
        public string PurchaseOrderNo { get; set; }
        public string VendorName { get; set; }
        public string VendorOrderNo { get; set; }
        public int VendorId { get; set; }
        public int InternalOrderId { get; set; }
        public int VendorOrderId { get; set; }
    }

    /// <summary>
    /// The columns match the status result, but VendorId, InternalOrderId and VendorOrderId are
    /// nullable here.
    /// </summary>
    public class spGetVendorOrdersForTrackingUpdate_Result
    {
        public int? VendorPurchaseOrderId { get; set; }
        public string PurchaseOrderNo { get; set; }
        public string VendorName { get; set; }
        public string VendorOrderNo { get; set; }
        public int? VendorId { get; set; }
        public int? InternalOrderId { get; set; }
        public int? VendorOrderId { get; set; }
    }
}
