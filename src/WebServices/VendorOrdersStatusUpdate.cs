/*
 * Asks the vendor web service for the current details of every vendor order that the database
 * lists as needing a status update, and reports per-order errors as progress messages. DoWork runs
 * one full pass and then stores RunStartTime as the last-run date. ProcessVendorOrderStatusUpdates
 * loads the list through OrderRepository, calls WebServiceClient once per order and stops early on
 * cancellation. Its finally block folds list failures, per-order errors and cancellation into
 * TaskStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvino.IntegrationLibrary;
using Calvino.IntegrationLibrary.Model;
using VaultDataLayer.Models;
using Calvino.EnterpriseLibrary;
using VaultIntegrationProcessor.BLL;
using VaultDbModel;

namespace VaultIntegrationProcessor.WebServices
{
    public class VendorOrdersStatusUpdate : BLL.BaseWorker
    {
        public VendorOrdersStatusUpdate()
        {
        }

        public override void DoWork()
        {
            ProcessVendorOrderStatusUpdates();
            // Stored after the pass whatever TaskStatus ends as, so failed or cancelled runs also
            // move the last-run date forward.
            this.TaskLastRunFileDate = RunStartTime;
        }

        /// <summary>
        /// A null list or any thrown exception sets Failed. A response with errors, or a null
        /// response, only sets HadErrors, and the loop goes on to the next order.
        /// </summary>
        private void ProcessVendorOrderStatusUpdates()
        {
            bool HadErrors = false;
            List<spGetVendorOrdersForStatusUpdate_Result> vendorOrdersList = null;
            WebServiceClient client = new WebServiceClient("VendorProcessor");

            try
            {
                ReportStatus(0, "Getting Vendor Orders that need Status Updates");
                using (OrderRepository vRepo = new OrderRepository())
                {
                    vendorOrdersList = vRepo.GetVendorOrdersForStatusUpdates();
                }

                if (vendorOrdersList != null)
                {
                    ReportStatus(0, "Processing " + vendorOrdersList.Count + " total Vendor Orders");
                    int count = 0;

                    foreach (spGetVendorOrdersForStatusUpdate_Result vendorOrder in vendorOrdersList)
                    {
                        GetVendorOrderDetailResponse response = null;
                        count++;

                        // Checked before each order, after count has been incremented, so count -
                        // 1 is the number already handled: a cancel seen at the fifth order
                        // reports 4 processed out of the total.
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + (count - 1) + " Vendor Order Status Updates were processed out of " + vendorOrdersList.Count);
                            this.TaskStatus = FeedTaskStatus.Cancelled;
                            break;
                        }

                        if (count % 5 == 0)
                            ReportStatus(0, count.ToString() + " Vendor Order Updates processed");

                        // Orders with a vendor purchase order id use the id-based overload. Others
                        // build a request from the vendor id and name plus the vendor, purchase
                        // and internal order numbers, with user id 0.
                        if (vendorOrder.VendorPurchaseOrderId != null)
                            response = client.GetVendorOrderDetails(vendorOrder.VendorPurchaseOrderId.Value, vendorOrder.PurchaseOrderNo, 0, vendorOrder.VendorName);
                        else
                        {
                            GetVendorOrderDetailRequest request = new GetVendorOrderDetailRequest(vendorOrder.VendorId, vendorOrder.VendorName, 0);
                            request.UserId = 0;
                            request.VendorOrderNo = vendorOrder.VendorOrderNo;
                            request.PurchaseOrderNo = vendorOrder.PurchaseOrderNo;
                            request.InternalOrderId = vendorOrder.InternalOrderId;

                            response = client.GetVendorOrderDetails(request);
                        }
                        if (response != null)
                        {
                            // All of this order's error strings are joined into a single status
                            // line.
                            if (response.ResponseErrors.Count > 0)
                            {
                                StringBuilder errorString = new StringBuilder();

                                foreach (string error in response.ResponseErrors)
                                {
                                    errorString.AppendLine(error + "   ");
                                }

                                ReportStatus(0, "Error for VendorOrderId " + vendorOrder.VendorOrderId.ToString() + " : " + errorString.ToString());

                                HadErrors = true;
                            }
                        }
                        else
                        {
                            ReportStatus(0, "Response is null for Vendor Order Id " + vendorOrder.VendorOrderId);
                            HadErrors = true;
                        }

                        response = null;
                    }
                }
                else
                {
                    ReportStatus(0, "Problem Getting Vendor Orders that need Status Updates");
                    this.TaskStatus = FeedTaskStatus.Failed;
                }
            }
            catch (Exception ex)
            {
                // An exception from the repository or from any service call ends the loop at that
                // order, so the orders after it are not processed in this run.
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessVendorOrderStatusUpdate", "An error occurred while getting Vendor Orders to process.");
                this.TaskStatus = FeedTaskStatus.Failed;
            }
            finally
            {
                // Any per-order error ends as CompletedWithErrors, unless the run Failed or was
                // Cancelled.
                if (HadErrors)
                {
                    if (this.TaskStatus != FeedTaskStatus.Failed && this.TaskStatus != FeedTaskStatus.Cancelled)
                        this.TaskStatus = FeedTaskStatus.CompletedWithErrors;
                }
                else
                {
                    // With no per-order errors, a status still at Unkown becomes Completed, while
                    // a Failed or Cancelled status set earlier is kept.
                    if (this.TaskStatus == FeedTaskStatus.Unkown)
                        this.TaskStatus = FeedTaskStatus.Completed;
                }

                vendorOrdersList = null;
                client = null;
            }

        }

    }
}
