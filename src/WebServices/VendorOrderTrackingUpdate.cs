/*
 * Runs a worker task that asks a web service for tracking updates on each vendor order a
 * repository reports as needing them. DoWork calls ProcessVendorOrderTrackingUpdates, which loads
 * the order list, sends one tracking request per order and records per-order failures in a local
 * flag. The flag is then folded into the inherited TaskStatus in a finally block, and Failed runs
 * are marked for retry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LINQtoCSV;
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary;
using Calvino.IntegrationLibrary.Model;
using VaultDataLayer.Models;
using VaultDbModel;
using VaultIntegrationProcessor.BLL;

namespace VaultIntegrationProcessor.WebServices
{
	public class VendorOrderTrackingUpdate : BaseWorker
	{
		public VendorOrderTrackingUpdate() : base()
		{
            
        }


        public override void DoWork()
        {
            ProcessVendorOrderTrackingUpdates();
            // Runs once processing returns, whatever TaskStatus it ended with, so a failed or
            // cancelled run still moves the last-run date forward to this run's start time.
            TaskLastRunFileDate = RunStartTime;
        }

        public void ProcessVendorOrderTrackingUpdates()
        {
         
            // Set by any per-order problem; the finally block uses it to pick CompletedWithErrors
            // over Completed.
            bool hadError = false;
            List<spGetVendorOrdersForTrackingUpdate_Result> vendorOrders = null;
            WebServiceClient webService = new WebServiceClient("VendorProcessor");

            try
            {
                try
                {
                    ReportStatus(TaskHelper.ReportLevel.Information, "Getting Vendor Orders that need Tracking Updates");
                    // The repository is disposed as soon as the list is read, so the loop below
                    // works only on the returned list and holds no repository open.
                    using (OrderRepository orderRepo = new OrderRepository())
                    {
                        vendorOrders = orderRepo.GetVendorOrdersForTrackingUpdates();
                    }

                    // A null list means the fetch did not succeed and the run is marked Failed. An
                    // empty list skips the loop, so with no errors the status becomes Completed.
                    if (vendorOrders != null)
                    {
                        ReportStatus(TaskHelper.ReportLevel.Information, "Processing " + vendorOrders.Count + " total Vendor Orders");
                        int cnt = 0;

                        foreach (spGetVendorOrdersForTrackingUpdate_Result vendorOrder in vendorOrders)
                        {
                            cnt++;

                            // Checked before each order after cnt is incremented, so the message
                            // reports cnt - 1 as done; a cancel seen on the 4th order reports 3.
                            if (Worker.CancellationPending)
                            {
                                ReportStatus(TaskHelper.ReportLevel.Information, "Task cancelled.  Only " + (cnt - 1).ToString() + " Vendor Order Status Updates were processed out of " + vendorOrders.Count);
                                this.TaskStatus = FeedTaskStatus.Cancelled;
                                break;
                            }

                            // Progress is reported every fifth order; with 12 orders, messages
                            // appear after orders 5 and 10 only.
                            if ((cnt % 5) == 0)
                            {
                                ReportStatus(TaskHelper.ReportLevel.Information, (cnt.ToString() + " Vendor Order Updates processed"));
                            }
    
                            // Each order has its own try so that one exception is reported and
                            // flagged, and the loop goes on to the next order.
                            try
                            {
                                GetVendorOrderTrackingResponse webResponse = null;

                                
                               //If the vendor has a purchase order id, just call per usual with ID, PO Num, Vendor Order No and Vendor Name
                                if (vendorOrder.VendorPurchaseOrderId != null)
                                {
                                    webResponse = webService.GetVendorOrderTracking(vendorOrder.VendorPurchaseOrderId.Value, vendorOrder.PurchaseOrderNo, 0, vendorOrder.VendorOrderNo, vendorOrder.VendorName);
                                }
                                //Else must be a custom vendor we are sending POs to, so have to make a new request object
                                else
                                {
                                    // Reading .Value on an empty nullable id throws
                                    // InvalidOperationException, which lands in the per-order
                                    // catch below and counts as an error for this order.
                                    GetVendorOrderTrackingRequest trackingRequest = new GetVendorOrderTrackingRequest(vendorOrder.VendorId.Value, vendorOrder.VendorName);

                                    trackingRequest.UserId = 0;
                                    trackingRequest.VendorOrderNo = vendorOrder.VendorOrderNo;
                                    trackingRequest.PurchaseOrderNo = vendorOrder.PurchaseOrderNo;
                                    trackingRequest.InternalOrderId = vendorOrder.InternalOrderId.Value;
                                    trackingRequest.VendorOrderId = vendorOrder.VendorOrderId.Value;

                                    webResponse = webService.GetVendorOrderTracking(trackingRequest);
                                }

                                if (webResponse != null)
                                {
                                    // Errors returned by the service do not stop the run; they are
                                    // joined into one message, logged, and flag the run.
                                    if (webResponse.ResponseErrors.Count > 0)
                                    {
                                        StringBuilder errorMsg = new StringBuilder();

                                        foreach (string err in webResponse.ResponseErrors)
                                        {
                                            // Each error goes on its own line with trailing
                                            // spaces, so several errors stay apart in the single
                                            // status message.
                                            errorMsg.AppendLine(err + "   ");
                                        }

                                        ReportStatus(TaskHelper.ReportLevel.Information, "Error for VendorOrderId " + vendorOrder.VendorOrderId.ToString() + "| InternalOrderId " + vendorOrder.InternalOrderId + " : " + errorMsg.ToString());
                                        hadError = true;
                                    }
                                }
                                else
                                {
                                    ReportStatus(TaskHelper.ReportLevel.Information, "Response is null for Vendor Order Id " + vendorOrder.VendorOrderId + "| InternalOrderId " + vendorOrder.InternalOrderId);
                                    hadError = true;
                                }

                                webResponse = null;
                            }

                            catch (Exception ex)
                            {
                                // The full exception text is reported here, and an error email is
                                // sent as well before the loop moves on.
                                ReportStatus(TaskHelper.ReportLevel.Information, "An error occured while trying to process tracking response for Vendor Order Id " + vendorOrder.VendorOrderId.ToString() + " | Internal Order Id " + vendorOrder.InternalOrderId + "  Error: " + ex.ToString());

                                

                                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", this.TaskDescription + " - ProcessVendorOrderTrackingUpdate", "An error occurred while trying to process tracking response for Vendor Order Id " + vendorOrder.VendorOrderId.ToString() + " | Internal Order Id " + vendorOrder.InternalOrderId);
                                hadError = true;


                            }
                        }

                    }
                    else
                    {
                        ReportStatus(TaskHelper.ReportLevel.Information, "Problem Getting Vendor Orders that need Tracking Updates");
                        this.TaskStatus = FeedTaskStatus.Failed;
                    }

                }
                catch (Exception ex)
                {
                    // Catches anything thrown outside the per-order try, such as a failure while
                    // fetching the order list, and marks the whole run Failed.
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", this.TaskDescription + " - ProcessVendorOrderTrackingUpdate", "An error occurred while getting Vendor Orders to process.");
                    this.TaskStatus = FeedTaskStatus.Failed;
                }
            }

            finally
            {
                // Once any order had an error, the run ends as CompletedWithErrors, unless it
                // Failed or was Cancelled.
                if (hadError)
                {
                    if (this.TaskStatus != FeedTaskStatus.Failed && this.TaskStatus != FeedTaskStatus.Cancelled)
                    {
                        this.TaskStatus = FeedTaskStatus.CompletedWithErrors;
                    }
                }
                else
                {
                    // With no order errors, a status already set (Cancelled or Failed) is kept;
                    // only a still-Unkown status becomes Completed.
                    if (this.TaskStatus == FeedTaskStatus.Unkown)
                    {
                        this.TaskStatus = FeedTaskStatus.Completed;
                    }
                }

                // Only Failed runs are flagged for retry; Cancelled and CompletedWithErrors runs
                // are not retried here.
                if (this.TaskStatus == FeedTaskStatus.Failed)
                {
                    this.RetryTask = true;
                }

                vendorOrders = null;
                webService = null;
            }
        }
    }
}
