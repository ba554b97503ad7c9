// Stand-in for Amazon's MWS Orders client library and service, which cannot be had here: only the
// members the program calls. The client answers from an orders data file that the ServiceURL setting
// names (a path or file:// address), doing the service's work: orders of the requested marketplaces
// updated within the window, 100 to a page with a NextToken, items by order, and a
// MarketplaceWebServiceOrdersException with an error code for a bad request.
// Data file: <Orders><Order><AmazonOrderId/><MarketplaceId/><OrderStatus/><PurchaseDate/><LastUpdateDate/>
//            <BuyerName/><OrderTotal/><OrderItem><OrderItemId/><SellerSKU/><ASIN/><Title/><QuantityOrdered/>
//            <QuantityShipped/><ItemPrice/></OrderItem>...</Order>...</Orders>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MarketplaceWebServiceOrders.Model;

namespace MarketplaceWebServiceOrders
{
    public class MarketplaceWebServiceOrdersConfig
    {
        public string ServiceURL { get; set; }
    }

    public class MarketplaceWebServiceOrdersException : Exception
    {
        public MarketplaceWebServiceOrdersException(string errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
            // RequestId is a fresh random GUID here, whereas the library takes it from the
            // service's response to the failed request.
            RequestId = Guid.NewGuid().ToString();
        }

        public string ErrorCode { get; private set; }
        public string RequestId { get; private set; }
    }

    public class MarketplaceWebServiceOrdersClient
    {
        private const int PageSize = 100;
        private readonly string accessKeyId;
        private readonly string secretAccessKey;
        private readonly MarketplaceWebServiceOrdersConfig config;
        private readonly Dictionary<string, List<Order>> orderPages = new Dictionary<string, List<Order>>();
        private readonly Dictionary<string, List<OrderItem>> itemPages = new Dictionary<string, List<OrderItem>>();

        public MarketplaceWebServiceOrdersClient(string applicationName, string applicationVersion, string accessKeyId, string secretAccessKey, MarketplaceWebServiceOrdersConfig config)
        {
            this.accessKeyId = accessKeyId;
            this.secretAccessKey = secretAccessKey;
            this.config = config;
        }

        public ListOrdersResponse ListOrders(ListOrdersRequest request)
        {
            Check(request.SellerId);
            if (request.MarketplaceId == null || request.MarketplaceId.Id == null || request.MarketplaceId.Id.Count == 0)
                throw new MarketplaceWebServiceOrdersException("MissingParameter", "MarketplaceId is required.");
            if (request.LastUpdatedAfter >= request.LastUpdatedBefore)
                throw new MarketplaceWebServiceOrdersException("InvalidParameterValue", "LastUpdatedAfter must be before LastUpdatedBefore.");
            List<Order> orders = Load().Where(o => request.MarketplaceId.Id.Contains(o.MarketplaceId)
                    && o.LastUpdateDate >= request.LastUpdatedAfter && o.LastUpdateDate < request.LastUpdatedBefore)
                .OrderBy(o => o.LastUpdateDate).Cast<Order>().ToList();
            string next;
            List<Order> page = Page(orders, orderPages, out next);
            return new ListOrdersResponse { ListOrdersResult = new ListOrdersResult { Orders = new OrderList { Order = page }, NextToken = next } };
        }

        public ListOrdersByNextTokenResponse ListOrdersByNextToken(ListOrdersByNextTokenRequest request)
        {
            Check(request.SellerId);
            string next;
            List<Order> page = Page(Resume(orderPages, request.NextToken), orderPages, out next);
            return new ListOrdersByNextTokenResponse { ListOrdersByNextTokenResult = new ListOrdersByNextTokenResult { Orders = new OrderList { Order = page }, NextToken = next } };
        }

        public ListOrderItemsResponse ListOrderItems(ListOrderItemsRequest request)
        {
            Check(request.SellerId);
            StoredOrder order = Load().FirstOrDefault(o => o.AmazonOrderId == request.AmazonOrderId);
            if (order == null)
                throw new MarketplaceWebServiceOrdersException("InvalidParameterValue", "Order " + request.AmazonOrderId + " does not exist.");
            string next;
            List<OrderItem> page = Page(order.Items, itemPages, out next);
            return new ListOrderItemsResponse { ListOrderItemsResult = new ListOrderItemsResult { OrderItems = new OrderItemList { OrderItem = page }, NextToken = next } };
        }

        public ListOrderItemsByNextTokenResponse ListOrderItemsByNextToken(ListOrderItemsByNextTokenRequest request)
        {
            Check(request.SellerId);
            string next;
            List<OrderItem> page = Page(Resume(itemPages, request.NextToken), itemPages, out next);
            return new ListOrderItemsByNextTokenResponse { ListOrderItemsByNextTokenResult = new ListOrderItemsByNextTokenResult { OrderItems = new OrderItemList { OrderItem = page }, NextToken = next } };
        }

        /// <summary>
        /// Only checks that the keys and SellerId are non-empty, and nothing is signed or sent,
        /// whereas the real client signs each call with these keys and the service rejects keys it
        /// does not know.
        /// </summary>
        private void Check(string sellerId)
        {
            if (string.IsNullOrEmpty(accessKeyId) || string.IsNullOrEmpty(secretAccessKey))
                throw new MarketplaceWebServiceOrdersException("InvalidAccessKeyId", "The access key and secret key are required.");
            if (string.IsNullOrEmpty(sellerId))
                throw new MarketplaceWebServiceOrdersException("MissingParameter", "SellerId is required.");
        }

        /// <summary>
        /// The first page of rows; the rest wait under the returned NextToken.
        /// </summary>
        private static List<T> Page<T>(List<T> rows, Dictionary<string, List<T>> pending, out string nextToken)
        {
            nextToken = null;
            if (rows.Count > PageSize)
            {
                nextToken = Guid.NewGuid().ToString("N");
                pending[nextToken] = rows.Skip(PageSize).ToList();
            }
            return rows.Take(PageSize).ToList();
        }

        /// <summary>
        /// Unlike the service, which issues NextToken values itself, tokens here live only in this
        /// client object's dictionaries and are removed on first use, so a token works once and
        /// only with the client that issued it.
        /// </summary>
        private static List<T> Resume<T>(Dictionary<string, List<T>> pending, string nextToken)
        {
            List<T> rows;
            if (nextToken == null || !pending.TryGetValue(nextToken, out rows))
                throw new MarketplaceWebServiceOrdersException("InvalidParameterValue", "The NextToken is not valid.");
            pending.Remove(nextToken);
            return rows;
        }

        /// <summary>
        /// Reads and parses the whole data file on every call instead of calling the service; a
        /// ServiceURL that names no existing file gives a ServiceUnavailable error rather than a
        /// network failure.
        /// </summary>
        private List<StoredOrder> Load()
        {
            string path = config.ServiceURL ?? string.Empty;
            if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) path = new Uri(path).LocalPath;
            if (!File.Exists(path))
                throw new MarketplaceWebServiceOrdersException("ServiceUnavailable", "The orders service at " + config.ServiceURL + " cannot be reached.");
            using (var reader = new StreamReader(path))
                return ((OrderStore)new XmlSerializer(typeof(OrderStore)).Deserialize(reader)).Orders;
        }

        [XmlRoot("Orders")]
        public class OrderStore
        {
            [XmlElement("Order")]
            public List<StoredOrder> Orders { get; set; } = new List<StoredOrder>();
        }

        public class StoredOrder : Order
        {
            [XmlElement("OrderItem")]
            public List<OrderItem> Items { get; set; } = new List<OrderItem>();
        }
    }
}

namespace MarketplaceWebServiceOrders.Model
{
    public class Order
    {
        public string AmazonOrderId { get; set; }
        public string MarketplaceId { get; set; }
        public string OrderStatus { get; set; }
        public DateTime PurchaseDate { get; set; }
        public DateTime LastUpdateDate { get; set; }
        public string BuyerName { get; set; }
        /// <summary>
        /// OrderTotal here, like ItemPrice below, is a plain decimal, while the library's Order and
        /// OrderItem carry amounts as Money objects with a currency code.
        /// </summary>
        public decimal OrderTotal { get; set; }
    }

    public class OrderItem
    {
        public string OrderItemId { get; set; }
        public string SellerSKU { get; set; }
        public string ASIN { get; set; }
        public string Title { get; set; }
        public int QuantityOrdered { get; set; }
        public int QuantityShipped { get; set; }
        public decimal ItemPrice { get; set; }
    }

    public class MarketplaceIdList
    {
        public List<string> Id { get; set; }
    }

    public class ListOrdersRequest
    {
        public DateTime LastUpdatedAfter { get; set; }
        public DateTime LastUpdatedBefore { get; set; }
        public string SellerId { get; set; }
        public MarketplaceIdList MarketplaceId { get; set; }
    }

    public class ListOrdersByNextTokenRequest
    {
        public string NextToken { get; set; }
        public string SellerId { get; set; }
    }

    public class ListOrderItemsRequest
    {
        public string SellerId { get; set; }
        public string AmazonOrderId { get; set; }
    }

    public class ListOrderItemsByNextTokenRequest
    {
        public string NextToken { get; set; }
        public string SellerId { get; set; }
    }

    public class OrderList
    {
        public List<Order> Order { get; set; }
    }

    public class OrderItemList
    {
        public List<OrderItem> OrderItem { get; set; }
    }

    public class ListOrdersResult
    {
        public OrderList Orders { get; set; }
        public string NextToken { get; set; }
    }

    public class ListOrdersByNextTokenResult
    {
        public OrderList Orders { get; set; }
        public string NextToken { get; set; }
    }

    public class ListOrderItemsResult
    {
        public OrderItemList OrderItems { get; set; }
        public string NextToken { get; set; }
    }

    public class ListOrderItemsByNextTokenResult
    {
        public OrderItemList OrderItems { get; set; }
        public string NextToken { get; set; }
    }

    public class ListOrdersResponse
    {
        public ListOrdersResult ListOrdersResult { get; set; }
    }

    public class ListOrdersByNextTokenResponse
    {
        public ListOrdersByNextTokenResult ListOrdersByNextTokenResult { get; set; }
    }

    public class ListOrderItemsResponse
    {
        public ListOrderItemsResult ListOrderItemsResult { get; set; }
    }

    public class ListOrderItemsByNextTokenResponse
    {
        public ListOrderItemsByNextTokenResult ListOrderItemsByNextTokenResult { get; set; }
    }
}
