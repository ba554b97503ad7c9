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
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string RakutenOrderId { get; set; }
        public string OrderStatus { get; set; }
        public DateTime? ModifyDate { get; set; }
        public virtual ICollection<RakutenOrderLine> RakutenOrderLines { get; set; }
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
}
