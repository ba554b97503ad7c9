/*
 * Updates product inventory quantities from an Ingram Micro availability CSV. A stored procedure
 * bulk-loads the raw file at FileCsvFullPath; if that succeeds, a second procedure returns
 * per-product quantity updates for FeedVendorId and FileProcessDate. Each update is saved through
 * its own VaultDbContext, either to the existing ProductInventory row or to a new one attached to
 * the product. Records that throw become error rows in an error CSV, and the shared TaskStatus is
 * settled before ClearPreviousVendorInventory and FileCleanup run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity.Infrastructure;

using VaultIntegrationProcessor.BLL;
using LINQtoCSV;
using VaultDataLayer;
using VaultDataLayer.Models;
using VaultDbModel;
using MarketplaceWebServiceOrders.Model;
using System.IO;
using Microsoft.CSharp;
using System.CodeDom;
using Calvino.IntegrationLibrary;
using VaultFileParser;
using Calvino.EnterpriseLibrary;
using AmazonFeedDefinition;
using VaultIntegrationProcessor.Feeds.FileDefinitions;

namespace VaultIntegrationProcessor.Feeds.BLL
{
    class IngramMicroAvailabilityFeed : BaseFeed
    {
        public IngramMicroAvailabilityFeed() : base() { }

        public override void DoWork()
        {
            if (FileIsReadyToBeProcessed())
            {
                ProcessFile();
            }
        }

        /// <summary>
        /// A failed import returns before processing, so neither ClearPreviousVendorInventory nor
        /// FileCleanup runs.
        /// </summary>
        public override void ProcessFile()
        {
            if (!BulkInsertIngramMicroAvailabilityRecords())
            {
                ReportStatus(0, "Bulk Ingram Micro Availability Import failed.  No records will be processed");
                TaskStatus = FeedTaskStatus.Failed;
                return;
            }

            ReportStatus(0, "Bulk Ingram Micro Availability Import complete.");

            ProcessBulkIngramAvailbilityImport();

        }

        /// <summary>
        /// Sets TaskStatus only while it is still Unkown: Cancelled or Failed set during the run
        /// are kept, otherwise any error rows give CompletedWithErrors and none give Completed.
        /// </summary>
        private void ProcessBulkIngramAvailbilityImport()
        {
            List<CsvIngramMicroAvailabilityFile> errors = new List<CsvIngramMicroAvailabilityFile>();

            try
            {
                List<spGetIngramMicroAvailabilityUpdates_Result> prodVendorAvailUpdates = new List<spGetIngramMicroAvailabilityUpdates_Result>();
                using (VaultDbContext context = new VaultDbContext())
                {
                    ((IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900;
                    // ToList runs inside the using block, so the results are read before the
                    // context, with its 900-second timeout, is disposed.
                    prodVendorAvailUpdates = context.spGetIngramMicroAvailabilityUpdates(FeedVendorId, FileProcessDate).Distinct().ToList();
                }

                TotalRecords = prodVendorAvailUpdates.Count();

                ReportStatus(0, "Processing " + TotalRecords + " total Availability records.");

                int i = 0;
                foreach (spGetIngramMicroAvailabilityUpdates_Result rec in prodVendorAvailUpdates)
                {
                    try
                    {
                        i++;

                        // Breaking out still passes through the finally block, so errors so far
                        // are written and clearing and cleanup run with status Cancelled.
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + (i - 1) + " Availability records were processed out of " + TotalRecords);
                            TaskStatus = FeedTaskStatus.Cancelled;
                            break;
                        }

                        if (i % 1000 == 0)
                        {
                            ReportStatus(0, i + " Availability records processed");
                        }

                        // A context per record keeps each SaveChanges separate, so a failing
                        // record affects only itself and lands in the error list.
                        using (VaultDbContext dbContext = new VaultDbContext())
                        {
                            if (rec.InventoryProductId.HasValue)
                            {
                                // SingleOrDefault throws if more than one inventory row matches
                                // the product, which sends the record to the error list.
                                ProductInventory invtRec = dbContext.ProductInventories.Where(p => p.ProductId == rec.ProductId).SingleOrDefault();
                                SetProductInventoryData(ref invtRec, false, rec.QtyAvailable);
                            }
                            else
                            {
                                // If Find returns null, no inventory is created and SaveChanges
                                // has nothing to save for this record.
                                Product product = dbContext.Products.Find(rec.ProductId);

                                if (product != null)
                                {
                                    ProductInventory inventory = new ProductInventory();
                                    inventory.CreateDate = FileProcessDate;
                                    inventory.ModifyDate = FileProcessDate;
                                    SetProductInventoryData(ref inventory, true, rec.QtyAvailable);
                                    product.ProductInventory = inventory;
                                }
                            }
                            dbContext.SaveChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        CsvIngramMicroAvailabilityFile errorRec = new CsvIngramMicroAvailabilityFile();
                        // The error row keeps the vendor SKU, quantity and ETA alongside the
                        // formatted message.
                        errorRec = CreateErrorRecord(rec, GlobalMethods.FormatErrorMessage(ex));
                        errors.Add(errorRec);
                    }
                }
                prodVendorAvailUpdates = null;
            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessFile", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
                TaskStatus = FeedTaskStatus.Failed;
            }
            finally
            {
                TotalErrors = errors.Count;

                if (TotalErrors > 0)
                {
                    ErrorFileCsvContext.Write(errors, ErrorFileName, CsvIngramMicroAvailabilityFile.FileDescription);

                    ReportStatus(0, TotalErrors + " total Errors.  Error file : " + ErrorFullFilePath);

                    if (TaskStatus == FeedTaskStatus.Unkown)
                    {
                        TaskStatus = FeedTaskStatus.CompletedWithErrors;
                    }
                }
                else if (TaskStatus == FeedTaskStatus.Unkown)
                {
                    TaskStatus = FeedTaskStatus.Completed;
                }

                errors = null;
                // Runs after the status is settled and receives that final value, including Failed
                // or Cancelled.
                ClearPreviousVendorInventory(TaskStatus);
                FileCleanup();
                
            }


        }

        private CsvIngramMicroAvailabilityFile CreateErrorRecord(spGetIngramMicroAvailabilityUpdates_Result rec, string error)
        {

            return new CsvIngramMicroAvailabilityFile() 
            {
                eta = rec.Eta,
                qtyAvailable = rec.QtyAvailable,
                vendorSku = rec.VendorSku,
                ProcessingError = error
            };

        }

        /// <summary>
        /// Passes the raw CSV path straight to the stored procedure. Only a result of -1 counts as
        /// failure; null or any other count lets processing continue. On failure, TaskStatus is set
        /// to Failed here and an error email is sent.
        /// </summary>
        private bool BulkInsertIngramMicroAvailabilityRecords()
        {
            bool result = true;

            ReportStatus(0, "Beginning Bulk Ingram Micro Availability Import");

            try
            {
                int? recordsInserted;
                using (VaultDbContext context = new VaultDbContext())
                {
                    ((IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900;
                    recordsInserted = context.spBulkInsertIngramMicroAvailability(FileCsvFullPath);
                }

                if (recordsInserted == -1)
                {
                    ReportStatus(0, "Error performing Bulk Ingram Micro Availability Import");
                    Email.SendErrorEmail("VendorProcessor", TaskDescription + " BulkInsertIngramMicroAvailabilityRecords", "Error performing  Bulk Ingram Micro Availability Import.<br/><br />File Path: " + FileCsvFullPath);
                    TaskStatus = FeedTaskStatus.Failed;
                    result = false;
                }

            }
            catch (Exception ex)
            {
                ReportStatus(0, "Error performing  Bulk Ingram Micro Availability Import: " + GlobalMethods.FormatErrorMessage(ex));
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " BulkInsertIngramMicroAvailabilityRecords", "File Path: " + FileCsvFullPath);
                TaskStatus = FeedTaskStatus.Failed;
                result = false;
            }

            return result;
        }
    }
}
