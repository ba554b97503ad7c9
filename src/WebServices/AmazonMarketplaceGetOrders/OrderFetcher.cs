/*
 * Declares the MWS client fields, throttle wait times in milliseconds (600000 is ten minutes,
 * 12000 twelve seconds) and a retry delegate type matching those in AmazonMarketplaceGetOrders;
 * the class defines no methods.
 */
using System;
using MarketplaceWebServiceOrders;
using MarketplaceWebServiceOrders.Model;
using Calvino.IntegrationLibrary.AmazonMarketplace;
using VaultDbModel;
using VaultDataLayer.Models;

namespace VaultIntegrationProcessor.WebServices.AmazonMarketplaceGetOrders
{
    public class OrderFetcher
    {

        #region Constants

        public const int DEFAULT_THROTTLED_WAIT_TIMEOUT = 600000;
        private const int LIST_ORDERS_DEFAULT_THROTTLE_LIMIT = 12000;
        private const int LIST_ORDER_ITEMS_DEFAULT_THROTTLE_LIMIT = 600000;

        #endregion

        #region Variables

        private MarketplaceWebServiceOrdersClient mwsService;
        private string mwsSellerId;
        private string[] mwsMarketplaceIdList;
        private DateTime lastServiceCall = DateTime.MinValue;

        #endregion

        public delegate void RetriableMethodCall();
    }
}
