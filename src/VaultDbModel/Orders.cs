/*
 * Entity Framework classes for export schedules, sales channels, Rakuten and Amazon orders and web
 * service error rows. The order classes carry an ObjectState that is not stored; the repositories
 * read it to set each entity's state when saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    public class ScheduledExport
    {
        public int ScheduledExportId { get; set; }
        public int ExportTaskId { get; set; }
        public bool? ZeroQty { get; set; }
        public string Status { get; set; }
        public DateTime CreateDate { get; set; }
    }

    public class SalesChannel
    {
        public int SalesChannelId { get; set; }
        public string Name { get; set; }
        public bool? AutomateOrderProcessing { get; set; }
    }

    public class RakutenOrder
    {
        public RakutenOrder() { RakutenOrderLines = new List<RakutenOrderLine>(); }
        /// <summary>
        /// Not generated by the database, so the marketplace's own id must be set before insert;
        /// GetRakutenOrder matches a receipt id against it.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string RakutenOrderId { get; set; }
        public string OrderStatus { get; set; }
        public DateTime? ModifyDate { get; set; }
        public virtual ICollection<RakutenOrderLine> RakutenOrderLines { get; set; }
        /// <summary>
        /// Not a column; SetState maps Added, Modified and Deleted to the same entity states and
        /// any other value to Unchanged.
        /// </summary>
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    public class RakutenOrderLine
    {
        public int RakutenOrderLineId { get; set; }
        public string RakutenOrderId { get; set; }
        public string OrderItemId { get; set; }
        public int? Quantity { get; set; }
    }

    public class AmazonOrder
    {
        /// <summary>
        /// Starting with an empty list lets ProcessAmazonOrderItemChanges add items to an order it
        /// has just created.
        /// </summary>
        public AmazonOrder() { AmazonOrderItems = new List<AmazonOrderItem>(); }
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string AmazonOrderId { get; set; }
        public int SalesChannelId { get; set; }
        public string OrderStatus { get; set; }
        public DateTime PurchaseDate { get; set; }
        /// <summary>
        /// Together with OrderStatus, decides whether ProcessAmazonOrderChanges has anything new to
        /// save.
        /// </summary>
        public DateTime LastUpdateDate { get; set; }
        public string BuyerName { get; set; }
        public decimal OrderTotal { get; set; }
        /// <summary>
        /// Set only when the order is first created.
        /// </summary>
        public bool LockForAutomatedOrderProcessing { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public virtual ICollection<AmazonOrderItem> AmazonOrderItems { get; set; }
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    public class AmazonOrderItem
    {
        public int AmazonOrderItemId { get; set; }
        public string AmazonOrderId { get; set; }
        /// <summary>
        /// Amazon's item id; ProcessAmazonOrderItemChanges matches on this rather than on
        /// AmazonOrderItemId.
        /// </summary>
        public string OrderItemId { get; set; }
        public string SellerSku { get; set; }
        public string Asin { get; set; }
        public string Title { get; set; }
        public int QuantityOrdered { get; set; }
        public int QuantityShipped { get; set; }
        public decimal ItemPrice { get; set; }
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// One row for each error logged by LogAmazonWebServiceError, holding the exception's code,
    /// request id and message.
    /// </summary>
    public class WebServiceErrorLog
    {
        public int WebServiceErrorLogId { get; set; }
        public DateTime CreateDate { get; set; }
        public string ApplicationName { get; set; }
        public string ErrorCode { get; set; }
        public string RequestId { get; set; }
        public string Message { get; set; }
    }
}
