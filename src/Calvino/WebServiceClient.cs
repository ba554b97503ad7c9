/*
 * Asks the vendors' order web service about one purchase order, then writes the answer onto the
 * matching VendorOrder row. Each public method chooses how that row is matched and hands a fresh
 * response to RecordStatus or RecordTracking; both call Ask for the JSON answer and, only if one
 * came back, Update loads the row in its own context, applies the change and saves. HTTP error
 * answers and missing rows are not thrown but added to the response's ResponseErrors, so callers
 * check that list.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Calvino.IntegrationLibrary.Model;
using VaultDbModel;

namespace Calvino.IntegrationLibrary
{
    /// <summary>
    /// Asks the vendors' order web service (its address is the VendorWebServiceUrl setting) for an
    /// order's status or tracking, and records the answer on the vendor order.
    /// </summary>
    public class WebServiceClient
    {
        /// <summary>
        /// The application name is the caller's; the service does not ask for it.
        /// </summary>
        public WebServiceClient(string applicationName)
        {
        }

        public GetVendorOrderDetailResponse GetVendorOrderDetails(int vendorPurchaseOrderId, string purchaseOrderNo, int userId, string vendorName)
        {
            // The row is found by its own id; purchaseOrderNo is only sent to the service.
            return RecordStatus(new GetVendorOrderDetailResponse(), vendorName, purchaseOrderNo, o => o.VendorPurchaseOrderId == vendorPurchaseOrderId);
        }

        public GetVendorOrderDetailResponse GetVendorOrderDetails(GetVendorOrderDetailRequest request)
        {
            // Vendor id, internal order id and purchase order number must all match the same row.
            return RecordStatus(new GetVendorOrderDetailResponse(), request.VendorName, request.PurchaseOrderNo,
                o => o.VendorId == request.VendorId && o.InternalOrderId == request.InternalOrderId && o.PurchaseOrderNo == request.PurchaseOrderNo);
        }

        public GetVendorOrderTrackingResponse GetVendorOrderTracking(int vendorPurchaseOrderId, string purchaseOrderNo, int userId, string vendorOrderNo, string vendorName)
        {
            return RecordTracking(new GetVendorOrderTrackingResponse(), vendorName, purchaseOrderNo, o => o.VendorPurchaseOrderId == vendorPurchaseOrderId);
        }

        public GetVendorOrderTrackingResponse GetVendorOrderTracking(GetVendorOrderTrackingRequest request)
        {
            // The row lookup uses VendorOrderId from the request, while the service is still asked
            // by purchase order number.
            return RecordTracking(new GetVendorOrderTrackingResponse(), request.VendorName, request.PurchaseOrderNo, o => o.VendorOrderId == request.VendorOrderId);
        }

        private T RecordStatus<T>(T response, string vendorName, string purchaseOrderNo, Expression<Func<VendorOrder, bool>> order) where T : VendorOrderResponse
        {
            VendorOrderAnswer answer = Ask(response, vendorName, purchaseOrderNo);
            // An empty vendor order number in the answer keeps the stored one: a stored "V-1" with
            // an answer of "" stays "V-1", while "V-2" replaces it. Once a row is found, the
            // status is always overwritten.
            if (answer != null)
                Update(order, o => { o.OrderStatus = answer.Status; o.VendorOrderNo = string.IsNullOrEmpty(answer.VendorOrderNo) ? o.VendorOrderNo : answer.VendorOrderNo; }, response);
            return response;
        }

        private T RecordTracking<T>(T response, string vendorName, string purchaseOrderNo, Expression<Func<VendorOrder, bool>> order) where T : VendorOrderResponse
        {
            VendorOrderAnswer answer = Ask(response, vendorName, purchaseOrderNo);
            // A null answer means Ask has already put the error into the response.
            if (answer == null) return response;
            if (answer.Tracking == null || answer.Tracking.Count == 0)
            {
                // A missing or empty tracking list is reported as an error and nothing is written.
                response.ResponseErrors.Add("Vendor " + vendorName + " has no tracking yet for purchase order " + purchaseOrderNo + ".");
                return response;
            }
            Update(order, o =>
            {
                // Each entry becomes a new tracking row added beside the rows already stored.
                foreach (VendorTrackingAnswer t in answer.Tracking)
                    o.VendorOrderTrackings.Add(new VendorOrderTracking { Carrier = t.Carrier, TrackingNo = t.TrackingNo, ShipDate = ParseDate(t.ShipDate), CreateDate = DateTime.Now });
            }, response);
            return response;
        }

        private static DateTime? ParseDate(string value)
        {
            DateTime date;
            // TryParse follows the current culture; a null, empty or unreadable date gives null
            // rather than an error.
            return DateTime.TryParse(value, out date) ? date : (DateTime?)null;
        }

        private void Update(Expression<Func<VendorOrder, bool>> match, Action<VendorOrder> change, VendorOrderResponse response)
        {
            using (VaultDbContext db = new VaultDbContext())
            {
                // The match expression runs as a query in the database, and the row's trackings
                // are loaded along with it.
                VendorOrder vendorOrder = db.VendorOrders.Include("VendorOrderTrackings").FirstOrDefault(match);
                if (vendorOrder == null)
                {
                    // No matching row: the error is recorded and nothing is saved.
                    response.ResponseErrors.Add("The vendor order is not in the database.");
                    return;
                }
                change(vendorOrder);
                vendorOrder.ModifyDate = DateTime.Now;
                db.SaveChanges();
            }
        }

        /// <summary>
        /// The service's answer, or null with the vendor's error in ResponseErrors.
        /// </summary>
        private VendorOrderAnswer Ask(VendorOrderResponse response, string vendorName, string purchaseOrderNo)
        {
            // The setting's value is used as is, so it must end with its own separator; names are
            // escaped and null becomes empty, so vendor "A&B" with po "12" gives
            // ...orders?vendor=A%26B&po=12.
            string url = ConfigurationManager.AppSettings["VendorWebServiceUrl"] + "orders?vendor=" + Uri.EscapeDataString(vendorName ?? string.Empty)
                + "&po=" + Uri.EscapeDataString(purchaseOrderNo ?? string.Empty);
            try
            {
                using (WebResponse web = WebRequest.Create(url).GetResponse())
                    return Read<VendorOrderAnswer>(web);
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // Only errors that carry a response reach here; its body is read in the same JSON
                // shape, and its error field is used, else the exception's message. Failures with
                // no response, such as a lost connection, leave Ask as exceptions.
                response.ResponseErrors.Add(Read<VendorOrderAnswer>(ex.Response).Error ?? ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Deserializes the whole response body as JSON into T.
        /// </summary>
        private static T Read<T>(WebResponse web)
        {
            using (Stream stream = web.GetResponseStream())
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
        }

        /// <summary>
        /// The DataMember names are the JSON keys the service sends; absent keys leave their
        /// properties null.
        /// </summary>
        [DataContract]
        private class VendorOrderAnswer
        {
            [DataMember(Name = "vendorOrderNo")] public string VendorOrderNo { get; set; }
            [DataMember(Name = "status")] public string Status { get; set; }
            [DataMember(Name = "tracking")] public List<VendorTrackingAnswer> Tracking { get; set; }
            [DataMember(Name = "error")] public string Error { get; set; }
        }

        [DataContract]
        private class VendorTrackingAnswer
        {
            [DataMember(Name = "carrier")] public string Carrier { get; set; }
            [DataMember(Name = "trackingNo")] public string TrackingNo { get; set; }
            [DataMember(Name = "shipDate")] public string ShipDate { get; set; }
        }
    }
}

namespace Calvino.IntegrationLibrary.Model
{
    /// <summary>
    /// What the status and tracking requests both carry.
    /// </summary>
    public abstract class VendorOrderRequest
    {
        /// <summary>
        /// Vendor id and name are set here; the other fields are filled in by property.
        /// </summary>
        protected VendorOrderRequest(int vendorId, string vendorName)
        {
            VendorId = vendorId;
            VendorName = vendorName;
        }

        public int VendorId { get; set; }
        public string VendorName { get; set; }
        public int UserId { get; set; }
        public string VendorOrderNo { get; set; }
        public string PurchaseOrderNo { get; set; }
        public int InternalOrderId { get; set; }
    }

    public class GetVendorOrderDetailRequest : VendorOrderRequest
    {
        public GetVendorOrderDetailRequest(int vendorId, string vendorName, int userId) : base(vendorId, vendorName)
        {
            UserId = userId;
        }
    }

    public class GetVendorOrderTrackingRequest : VendorOrderRequest
    {
        public GetVendorOrderTrackingRequest(int vendorId, string vendorName) : base(vendorId, vendorName)
        {
        }

        public int VendorOrderId { get; set; }
    }

    public abstract class VendorOrderResponse
    {
        /// <summary>
        /// Created with every response, so callers can read it without a null check.
        /// </summary>
        public List<string> ResponseErrors { get; } = new List<string>();
    }

    public class GetVendorOrderDetailResponse : VendorOrderResponse
    {
    }

    public class GetVendorOrderTrackingResponse : VendorOrderResponse
    {
    }
}
