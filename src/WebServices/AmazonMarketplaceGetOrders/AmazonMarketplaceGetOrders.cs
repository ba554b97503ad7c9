/*
 * Pulls Amazon MWS orders last updated inside a time window, turns each into an AmazonOrder
 * through AmazonFunctions, fetches its items and saves it through OrderRepository. DoWork reads
 * the task parameters, builds the MWS client and calls FetchOrders, which pages through ListOrders
 * by NextToken and passes each page to ProcessAmazonOrders. That method calls FetchOrderItems for
 * each order, and FetchOrderItems pages through the items the same way. Every MWS call goes
 * through InvokeRetriable, which sleeps and repeats the call while Amazon answers
 * RequestThrottled. Problems are emailed and recorded in the shared TaskStatus, and DoWork uses
 * the final status to decide where the next run's window starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VaultDataLayer.Models;
using VaultDbModel;
using MarketplaceWebServiceOrders;
using MarketplaceWebServiceOrders.Model;
using Calvino.IntegrationLibrary;
using Calvino.IntegrationLibrary.AmazonMarketplace;
using VaultIntegrationProcessor.BLL;
using Calvino.EnterpriseLibrary;


namespace VaultIntegrationProcessor.WebServices.AmazonMarketplaceGetOrders
{
    public class AmazonMarketplaceGetOrders : BLL.BaseWorker
    {

        #region Task Constants

        private const string PARAM_ACCESS_KEY_ID = "AccessKeyId";
        private const string PARAM_SECRET_ACCESS_KEY = "SecretAccessKey";
        private const string PARAM_MERCHANT_ID = "MerchantId";
        private const string PARAM_MARKETPLACE_ID = "MarketplaceId";
        private const string PARAM_SERVICE_URL = "ServiceUrl";
        private const string PARAM_SALESCHANNEL_ID = "SalesChannelId";

        /// <summary>
        /// Wait times are milliseconds passed to Thread.Sleep: 600000 is ten minutes and 12000 is
        /// twelve seconds. Throttled ListOrders calls wait twelve seconds, throttled ListOrderItems
        /// calls ten minutes, and the one-argument InvokeRetriable uses the ten-minute default.
        /// </summary>
        public const int DEFAULT_THROTTLED_WAIT_TIMEOUT = 600000;
        private const int LIST_ORDERS_DEFAULT_THROTTLE_LIMIT = 12000;
        private const int LIST_ORDER_ITEMS_DEFAULT_THROTTLE_LIMIT = 600000;

        #endregion
        #region Task Parameter Properties

        private string accessKeyId { get; set; }
        private string secretAccessKey { get; set; }
        private string merchantId { get; set; }
        private string marketplaceId { get; set; }
        private string serviceUrl { get; set; }
        private string applicationName { get; set; }
        private string applicationVersion { get; set; }
        private int salesChannelId { get; set; }
        

        #endregion

        #region Variables

        private MarketplaceWebServiceOrdersClient mwsService;
        private string mwsSellerId;
        private string[] mwsMarketplaceIdList;
        private DateTime lastServiceCall = DateTime.MinValue;
        /// <summary>
        /// Refreshed only while handling the first ListOrders page and then passed to
        /// ProcessAmazonOrderChanges for every order, including orders from later NextToken pages.
        /// </summary>
        private bool lockForAutomatedOrderProcessing { get; set; }
        /// <summary>
        /// Set when FetchOrders catches an Amazon service error and cleared once it finishes all
        /// pages; a later DoWork on this same instance reads it to choose the window end.
        /// </summary>
        private bool azTimestampError = false;
        #endregion

        public AmazonMarketplaceGetOrders()
        { }

        public override void DoWork()
        {
            DateTime dtStart;
            DateTime dtEnd;
            
            // Without a stored last-run date the window starts 12 hours back; otherwise it resumes
            // from the date the previous run stored.
            if (TaskLastRunFileDate == null)
                dtStart = DateTime.Now.Add(new TimeSpan(0, -12, 0, 0));
            else
                dtStart = TaskLastRunFileDate.Value;

            // The window ends seven minutes before now, or ten minutes after an Amazon error on
            // this instance. For example, a run at 14:00 with a stored date of 13:00 asks for
            // orders updated between 13:00 and 13:53.
            if (azTimestampError)
                dtEnd = DateTime.Now.Add(new TimeSpan(0, -10, 0));
            else
                dtEnd = DateTime.Now.Add(new TimeSpan(0, -7, 0));

            bool exceptionDidOccur = false;

            try
            {
                // Must run first: the client, seller id and marketplace list are all built from
                // the parameters it reads.
                PopulateProperties();
                MarketplaceWebServiceOrdersConfig config = new MarketplaceWebServiceOrdersConfig();
                config.ServiceURL = serviceUrl;
                mwsService = new MarketplaceWebServiceOrdersClient(applicationName, applicationVersion, accessKeyId, secretAccessKey, config);
                mwsSellerId = merchantId;
                List<string> marketPlaceList = new List<string>();
                marketPlaceList.Add(marketplaceId);
                mwsMarketplaceIdList = marketPlaceList.ToArray();

                // FetchOrders catches its own exceptions and signals failure only through
                // TaskStatus, so the catch below mainly covers parameter reading and client setup.
                FetchOrders(dtStart, dtEnd);
            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, "CalvinoProcessor", TaskDescription + " - DoWork", "An error occurred while attempting to do work.");
                exceptionDidOccur = true;

                this.TaskStatus = FeedTaskStatus.Failed;
            }
            finally
            {

                // A failed run stores dtStart, so the next run retries the same window; any other
                // outcome, including CompletedWithErrors, stores dtEnd and moves on. In the
                // example above, success stores 13:53 and failure keeps 13:00.
                if (exceptionDidOccur || this.TaskStatus == FeedTaskStatus.Failed)
                {
                    this.TaskStatus = FeedTaskStatus.Failed;
                    this.TaskLastRunFileDate = dtStart;
                }
                else
                {
                    // A status still at Unkown means no step reported a problem or another
                    // outcome, so it becomes Completed.
                    if (this.TaskStatus == FeedTaskStatus.Unkown)
                        this.TaskStatus = FeedTaskStatus.Completed;

                    this.TaskLastRunFileDate = dtEnd;
                }
            }
        }

        private void FetchIndividualOrders()
        {
        }

        /// <summary>
        /// Fetches the first page of orders for the window, then follows NextToken until it comes
        /// back empty, processing each page as it arrives. Amazon service errors are logged,
        /// emailed, and set Failed and the timestamp flag; other exceptions are emailed and set
        /// Failed. Neither kind is rethrown.
        /// </summary>
        private void FetchOrders(DateTime startTime, DateTime endTime)
        {
            try
            {
                ReportStatus(0, "Fetching Amazon Orders between " + startTime.ToString() + " - " + endTime.ToString());

                ListOrdersRequest request = new ListOrdersRequest();
                request.LastUpdatedAfter = startTime;
                request.LastUpdatedBefore = endTime;
                request.LastUpdatedAfter = startTime;
                request.LastUpdatedBefore = endTime;
                request.SellerId = mwsSellerId;
                request.MarketplaceId = new MarketplaceIdList();
                request.MarketplaceId.Id = new List<string>();

                //Add all Marketplace Id's to (Make list of 1 for now.)
                foreach (string marketplaceId in mwsMarketplaceIdList)
                {
                    request.MarketplaceId.Id.Add(marketplaceId);
                }

                ListOrdersResponse response = null;
                // The whole lambda is rerun on throttling, so the sales-channel lookup and page
                // processing only happen after a ListOrders call succeeds.
                InvokeRetriable(LIST_ORDERS_DEFAULT_THROTTLE_LIMIT, () =>
                {
                    response = mwsService.ListOrders(request);

                    // The channel flag is looked up only when this page has orders. A missing
                    // channel, a null AutomateOrderProcessing value or any exception in the lookup
                    // leaves the lock false.
                    if (response.ListOrdersResult.Orders.Order.Any())
                    {
                        lockForAutomatedOrderProcessing = false;
                        try
                        {
                            using (AdminRepository ar = new AdminRepository())
                            {
                                int paramSalesChannelId = Convert.ToInt32(salesChannelId);
                                var salesChannel = ar.GetSalesChannels().Where(s => s.SalesChannelId == paramSalesChannelId).SingleOrDefault();
                                if (salesChannel != null)
                                    lockForAutomatedOrderProcessing = salesChannel.AutomateOrderProcessing.Value;
                            }
                        }
                        catch (Exception)
                        { }
                    }

                    ProcessAmazonOrders(response.ListOrdersResult.Orders.Order);
                });

                // response holds the successful call's result, because InvokeRetriable returns
                // only once the lambda completes; a non-throttle error is thrown out to the
                // catches below instead.
                string nextToken = response.ListOrdersResult.NextToken;

                while (!string.IsNullOrEmpty(nextToken))
                {
                    ListOrdersByNextTokenRequest nextRequest = new ListOrdersByNextTokenRequest();
                    nextRequest.NextToken = nextToken;
                    nextRequest.SellerId = mwsSellerId;

                    ListOrdersByNextTokenResponse nextResponse = null;
                    InvokeRetriable(LIST_ORDERS_DEFAULT_THROTTLE_LIMIT, () =>
                    {
                        nextResponse = mwsService.ListOrdersByNextToken(nextRequest);

                        ProcessAmazonOrders(nextResponse.ListOrdersByNextTokenResult.Orders.Order);
                    });

                    nextToken = nextResponse.ListOrdersByNextTokenResult.NextToken;
                }

                // Cleared only after every page has been fetched and processed, so the next DoWork
                // on this instance goes back to the seven-minute lag.
                azTimestampError = false;

            }
            catch (MarketplaceWebServiceOrdersException ex)
            {
                AmazonFunctions.LogAmazonWebServiceError("CalvinoProcessor", ex);

                ReportStatus(0, "An Amazon error occurred: " + ex.ErrorCode + " - " + ex.Message);

                Email.SendErrorEmail(ex, "CalvinoProcessor", TaskDescription + " - FetchOrders", "An error occurred while fetching Orders.<br /><br />Amazon Request Id: " + ex.RequestId + "<br />Amazon Error Code: " + ex.ErrorCode + "<br />Amazon Error Mesage: " + ex.Message + "<br /><br />StartTime = " + startTime.ToString() + "<br />EndTime = " + endTime.ToString());

                this.TaskStatus = FeedTaskStatus.Failed;

                azTimestampError = true;
            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, "CalvinoProcessor", TaskDescription + " - FetchOrders", "An error occurred while fetching Orders.<br /><br />StartTime = " + startTime.ToString() + "<br />EndTime = " + endTime.ToString());

                this.TaskStatus = FeedTaskStatus.Failed;
            }
        }

        private void FetchOrderItems(ref AmazonOrder amazonOrder)
        {
            // The ref parameter is copied into a local because a lambda cannot capture a ref
            // parameter; the item changes are applied through this copy.
            AmazonOrder refAmazonOrder = amazonOrder;
            try
            {
                ListOrderItemsRequest request = new ListOrderItemsRequest();
                request.SellerId = mwsSellerId;
                request.AmazonOrderId = amazonOrder.AmazonOrderId;
                ListOrderItemsResponse response = null;
                InvokeRetriable(LIST_ORDER_ITEMS_DEFAULT_THROTTLE_LIMIT, () =>
                {
                    response = mwsService.ListOrderItems(request);

                    foreach (OrderItem orderItem in response.ListOrderItemsResult.OrderItems.OrderItem)
                    {
                        AmazonFunctions.ProcessAmazonOrderItemChanges(ref refAmazonOrder, orderItem);
                    }
                });
                string nextToken = response.ListOrderItemsResult.NextToken;

                while (!string.IsNullOrEmpty(nextToken))
                {
                    ListOrderItemsByNextTokenRequest nextRequest = new ListOrderItemsByNextTokenRequest();
                    nextRequest.NextToken = nextToken;
                    nextRequest.SellerId = mwsSellerId;

                    ListOrderItemsByNextTokenResponse nextResponse = null;
                    InvokeRetriable(LIST_ORDER_ITEMS_DEFAULT_THROTTLE_LIMIT, () =>
                    {
                        nextResponse = mwsService.ListOrderItemsByNextToken(nextRequest);

                        foreach (OrderItem orderItem in nextResponse.ListOrderItemsByNextTokenResult.OrderItems.OrderItem)
                        {
                            AmazonFunctions.ProcessAmazonOrderItemChanges(ref refAmazonOrder, orderItem);
                        }
                    });

                    nextToken = nextResponse.ListOrderItemsByNextTokenResult.NextToken;
                }
            }
            catch (MarketplaceWebServiceOrdersException ex)
            {
                AmazonFunctions.LogAmazonWebServiceError("CalvinoProcessor", ex);

                Email.SendErrorEmail(ex, "CalvinoProcessor", TaskDescription + " - FetchOrderItemss", "An error occurred while fetching Order Items for Amazon Order: " + amazonOrder.AmazonOrderId);

                // The order is not saved without its items, and the failed run keeps its window
                // so the next run fetches them.
                this.TaskStatus = FeedTaskStatus.Failed;
                // ProcessAmazonOrders catches this rethrow and skips the save; because Failed is
                // already set here, its catch leaves the status as it is.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure sets CompletedWithErrors and returns normally, so the caller
                // still saves the order with whatever items were applied before the failure.
                Email.SendErrorEmail(ex, "CalvinoProcessor", TaskDescription + " - FetchOrderItems", "An error occurred while fetching Order Items for Amazon Order: " + amazonOrder.AmazonOrderId);

                this.TaskStatus = FeedTaskStatus.CompletedWithErrors;
            }
        }

        /// <summary>
        /// Converts, completes and saves each order of one page. A failure on one order is emailed
        /// and the loop moves on to the next order.
        /// </summary>
        private void ProcessAmazonOrders(List<Order> orderList)
        {
            ReportStatus(0, "Processing " + orderList.Count + " total Amazon orders.");

            int count = 0;
            foreach (Order amazonOrder in orderList)
            {
                count++;
                // Progress is reported on every fifth order; with 17 orders that is after orders
                // 5, 10 and 15.
                if (count % 5 == 0)
                    ReportStatus(0, count.ToString() + " Amazon Orders processed");

                try
                {
                    AmazonOrder processedOrder = AmazonFunctions.ProcessAmazonOrderChanges(amazonOrder, salesChannelId, lockForAutomatedOrderProcessing);

                    // A null result from ProcessAmazonOrderChanges skips both item fetching and
                    // saving for that order.
                    if (processedOrder != null)
                    {
                        FetchOrderItems(ref processedOrder);

                        try
                        {
                            using (OrderRepository vRepo = new OrderRepository())
                            {
                                vRepo.InsertOrUpdateAmazonOrder(processedOrder);
                            }
                        }
                        catch (Exception ex)
                        {
                            Email.SendErrorEmail(ex, "CalvinoProcessor", TaskDescription + " - ProcessAmazonOrders", "An error occured while trying to save Amazon Order : " + processedOrder.AmazonOrderId);

                            // The run keeps its window so the unsaved order is fetched again.
                            this.TaskStatus = FeedTaskStatus.Failed;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Email.SendErrorEmail(ex, "CalvinoProcessor", TaskDescription + " - ProcessAmazonOrders", "An error occurred while processing Amazon Order Id " + amazonOrder.AmazonOrderId);

                    // A Failed status set by FetchOrderItems or by an earlier save is not
                    // downgraded.
                    if (this.TaskStatus != FeedTaskStatus.Failed)
                        this.TaskStatus = FeedTaskStatus.CompletedWithErrors;
                }
            }

            orderList = null;
        }

        public delegate void RetriableMethodCall();

        /// <summary>
        /// Uses the ten-minute default wait between throttled attempts.
        /// </summary>
        public static void InvokeRetriable(RetriableMethodCall method)
        {
            InvokeRetriable(DEFAULT_THROTTLED_WAIT_TIMEOUT, method);
        }

        /// <summary>
        /// Runs method and, when it throws an MWS exception whose ErrorCode is RequestThrottled,
        /// sleeps throttledWaitTime milliseconds on the calling thread and runs it again, with no
        /// retry limit. Other MWS error codes are rethrown, and exceptions of other types pass
        /// straight through.
        /// </summary>
        public static void InvokeRetriable(int throttledWaitTime, RetriableMethodCall method)
        {
            bool needRetry = false;

            do
            {
                // Reset on each pass so that a successful call ends the loop.
                needRetry = false;

                try
                {
                    method();
                }
                catch (MarketplaceWebServiceOrdersException ex)
                {
                    // Only auto retry when error code is RequestThrottled
                    if (ex.ErrorCode == "RequestThrottled")
                    {
                        needRetry = true;
                        System.Threading.Thread.Sleep(throttledWaitTime);
                    }
                    else
                    {
                        throw;
                    }
                }
            } while (needRetry);
        }

        /// <summary>
        /// Reads each setting by key from TaskParams; the application name and version sent to MWS
        /// are fixed. The sales channel value is converted to int, so a non-numeric value throws
        /// here and DoWork marks the run Failed.
        /// </summary>
        private void PopulateProperties()
        {
            accessKeyId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_ACCESS_KEY_ID)).Value;
            secretAccessKey = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SECRET_ACCESS_KEY)).Value;
            merchantId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_MERCHANT_ID)).Value;
            marketplaceId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_MARKETPLACE_ID)).Value;
            serviceUrl = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SERVICE_URL)).Value;
            salesChannelId = Convert.ToInt32(TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SALESCHANNEL_ID)).Value);
            applicationName = "VaultIntegrationProcessor";
            applicationVersion = "2.0";
        }
    }
}
