/*
 * Imports one vendor price-and-availability file into the product catalog in five ordered steps.
 * ProcessFile parses the file with LINQtoCSV and rewrites each record as a delimited line in a
 * bulk-import text file, adding three split dimension columns. A stored procedure then loads that
 * file, and three passes (categories, then products, then prices) each query their staged rows and
 * upsert entities through ProductRepository, one row at a time. Each pass catches row failures on
 * its own, may write them to its own CSV error file, and returns a FeedTaskStatus.
 * OverallTaskStatus folds the import status and the three pass statuses into TaskStatus before
 * FileCleanup. The passes share base-class state such as TotalRecords, TotalErrors, FeedVendorId
 * and FileProcessDate, so each pass overwrites the counters left by the one before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using VaultIntegrationProcessor.BLL;
using VaultDataLayer.Models;
using VaultIntegrationProcessor.Feeds.FileDefinitions;
using System.IO;
using LINQtoCSV;
using System.Text;

namespace VaultIntegrationProcessor.Feeds.BLL
{
    /// <summary>
    /// Feed for one vendor's price-and-availability file. Everything runs on the calling worker
    /// thread, and cancellation is polled through Worker.CancellationPending between steps and
    /// between rows.
    /// </summary>
    class SuppliesNetworkPriceAvailabilityFeed : BaseFeed
    {
        public SuppliesNetworkPriceAvailabilityFeed() { }

        /// <summary>
        /// Dowork implementation
        /// </summary>
        public override void DoWork()
        {
            // Nothing is processed, and TaskStatus is left as it was, unless
            // FileIsReadyToBeProcessed returns true.
            if (FileIsReadyToBeProcessed())
                ProcessFile();
        }

        #region Overridden Abtract Methods


        /// <summary>
        /// ProcessFile method for the Supplies Network feed
        /// </summary>
        public override void ProcessFile()
        {
            // Instantiate class wide task status vars
            FeedTaskStatus statusImportProducts = FeedTaskStatus.Unkown;
            // All three pass statuses start as Unkown and stay that way when the import does not
            // complete. OverallTaskStatus still gives Failed in that case, because it tests the
            // import status first.
            FeedTaskStatus statusProcessProducts = FeedTaskStatus.Unkown;
            FeedTaskStatus statusProcessCategories = FeedTaskStatus.Unkown;
            FeedTaskStatus statusProcessPricing = FeedTaskStatus.Unkown;


            // Create bulk import file to get things into the DB
            if (CreateBulkInsertSuppliesNetworkPriceAvailabilityFile() == false)
            {
                // Returning here skips the bulk insert and FileCleanup. The source file and any
                // partly written bulk file stay where they are. The create method has already set
                // TaskStatus to Failed, and it is set again here.
                this.ReportStatus(0, "Creation of Supplies Network Product file failed.  No records will be processed.");
                TaskStatus = FeedTaskStatus.Failed;
                return;
            }

            //  Check for cancellation first.
            if (this.Worker.CancellationPending)
            {
                // Cancellation is checked only once at this level, before the bulk load. After the
                // load starts, each pass checks it again for every row. This early return also
                // skips FileCleanup.
                this.ReportStatus(0, "Task cancelled.  No records were processed.");
                TaskStatus = FeedTaskStatus.Cancelled;
                return;
            }
            // Call our bulk insert method
             statusImportProducts = BulkInsertSuppliesNetworkPriceAvailabilityRecords();
            // This message is reported whether the bulk insert succeeded or failed. The returned
            // status decides what happens next.
            this.ReportStatus(0, "Bulk Supplies Network Price Availability Import complete.");

             // Only process the records if the import succeeded.
            if (statusImportProducts == FeedTaskStatus.Completed)
            {
                 // Each pass queries its staged rows when it starts, so the price pass queries
                 // only after the product pass has saved its rows. A cancelled or failed pass does
                 // not stop the later ones. If cancellation is pending, each later pass breaks on
                 // its first row and returns Cancelled, or returns Completed when it has no rows.
                 statusProcessCategories = ProcessSuppliesNetworkProductCategories();
                 statusProcessProducts = ProcessSuppliesNetworkProducts();
                 statusProcessPricing = ProcessSuppliesNetworkPrices();
            }

            // This replaces any Cancelled value that a pass wrote to TaskStatus directly.
            // OverallTaskStatus still gives Cancelled for that case unless two steps failed.
            TaskStatus = OverallTaskStatus(statusImportProducts, statusProcessCategories, statusProcessProducts, statusProcessPricing);
            // Cleanup runs after both a successful and a failed bulk insert. It does not run after
            // the two early returns above.
            FileCleanup();
        }

        /// <summary>
        /// Calculates overall status based on individual step statuses
        /// </summary>
        /// <param name="statusImportProducts"></param>
        /// <param name="statusProcessCategories"></param>
        /// <param name="statusProcessProducts"></param>
        /// <param name="statusProcessPricing"></param>
        /// <returns></returns>
        private FeedTaskStatus OverallTaskStatus(FeedTaskStatus statusImportProducts, FeedTaskStatus statusProcessCategories, FeedTaskStatus statusProcessProducts, FeedTaskStatus statusProcessPricing)
        {
            // The four branches below are exclusive and checked in order. Failed is tested first,
            // then Cancelled, then CompletedWithErrors, with Completed as the fallback, so the
            // initial Unkown is always replaced.
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            // The overall result follows these rules. A failed import always fails the run. The
            // run also fails when any two of the three steps fail. A cancelled step gives
            // Cancelled. A single failed step, or any step that completed with errors, gives
            // CompletedWithErrors. For example, Completed categories, Completed products and Failed
            // pricing give CompletedWithErrors, while Failed categories plus Failed products give
            // Failed whatever pricing returned.
            if (statusImportProducts == FeedTaskStatus.Failed || (statusProcessProducts == FeedTaskStatus.Failed && statusProcessCategories == FeedTaskStatus.Failed)
                || (statusProcessPricing == FeedTaskStatus.Failed && (statusProcessProducts == FeedTaskStatus.Failed || statusProcessCategories == FeedTaskStatus.Failed)))
            {
                status = FeedTaskStatus.Failed;
            }
            else if (statusProcessProducts == FeedTaskStatus.Cancelled || statusProcessCategories == FeedTaskStatus.Cancelled || statusProcessPricing == FeedTaskStatus.Cancelled)
            {
                // Cancelled outranks a single failure. For example, Failed categories with
                // Cancelled products and Completed pricing reach this branch, because one failure
                // alone does not satisfy the Failed test.
                status = FeedTaskStatus.Cancelled;
            }
            else if (statusProcessProducts == FeedTaskStatus.CompletedWithErrors || statusProcessCategories == FeedTaskStatus.CompletedWithErrors || statusProcessPricing == FeedTaskStatus.CompletedWithErrors
                    || (statusProcessProducts == FeedTaskStatus.Failed && statusProcessCategories != FeedTaskStatus.Failed && statusProcessPricing != FeedTaskStatus.Failed)
                    || (statusProcessCategories == FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed && statusProcessPricing != FeedTaskStatus.Failed)
                    || (statusProcessPricing == FeedTaskStatus.Failed && statusProcessCategories != FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed))
            {
                // A single-failure clause matches only when the other two steps did not fail,
                // since any two failures were already sent to Failed. For example, Completed,
                // CompletedWithErrors and Completed give CompletedWithErrors here.
                status = FeedTaskStatus.CompletedWithErrors;
            }
            else
            {
                // Reached only when no step failed, was cancelled or completed with errors.
                // BulkInsertSuppliesNetworkPriceAvailabilityRecords returns only Completed or
                // Failed, so the Unkown pass statuses that follow a failed import never get this
                // far.
                status = FeedTaskStatus.Completed;
            }

            return status;

        }

        /// <summary>
        /// Processes Supplies Network Pricing and Inventory
        /// </summary>
        /// <returns></returns>
        private FeedTaskStatus ProcessSuppliesNetworkPrices()
        {
            // Fetches this vendor's staged price rows and processes each one. An existing
            // ProductPrice is loaded by ProductPriceId, or a new one is built for the row's
            // ProductId. Msrp and UnitCost are copied when they differ, and every row is saved. A
            // failure on one row adds an error record and moves on. A failure outside the row loop
            // marks the whole pass Failed.
            this.ReportStatus(0, "Processing Supplies Network Price updates.");
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            // Holds one output record per failed row. The finally block writes these records to
            // the price error file, so rows that failed before an outer exception are still
            // reported.
            List<CsvSuppliesNetworkPriceAvailabilityFile> errorList = new List<CsvSuppliesNetworkPriceAvailabilityFile>();
            List<String> invalidProductPartNumbers = new List<string>();

            try
            {
                List<spGetSuppliesNetworkPriceUpdates_Result> productPriceFileImportStagingList =
                    new List<spGetSuppliesNetworkPriceUpdates_Result>();

                using (VaultDbContext vaultDbContext = new VaultDbContext())
                {
                    // CommandTimeout is in seconds, so the stored procedure gets up to 15 minutes
                    // before the call fails. That failure reaches the outer catch, and the pass
                    // returns Failed.
                    vaultDbContext.ObjectContext.CommandTimeout = 900;
                    // ToList runs the query while the context is still open. The loop below then
                    // works on materialized rows after the context has been disposed.
                    productPriceFileImportStagingList = vaultDbContext.spGetSuppliesNetworkPriceUpdates(this.FeedVendorId).Distinct().ToList();
                }

                // Overwrites the count left by the file-creation step. It is used only in progress
                // messages for this pass.
                TotalRecords = productPriceFileImportStagingList.Count();
                this.ReportStatus(0, "Processing " + TotalRecords + " total Price updates.");

                int loop = 0;
                foreach (spGetSuppliesNetworkPriceUpdates_Result rec in productPriceFileImportStagingList)
                {
                    try
                    {
                        loop++;

                        // See if we were cancelled
                        if (this.Worker.CancellationPending)
                        {
                            // The counter has already been incremented for the row that is being
                            // skipped, so it is reduced by one. For example, if cancellation is
                            // seen on the 51st row, the message says 50 were processed.
                            this.ReportStatus(0, "Task cancelled.  Only " + (loop - 1).ToString() + " Price updates were processed out of " + TotalRecords);
                            TaskStatus = FeedTaskStatus.Cancelled;
                            status = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // Reports progress on every 100th row, so 250 rows give messages at 100
                        // and 200 only.
                        if ((loop % 100) == 0)
                            this.ReportStatus(0, loop.ToString() + " Price updates processed");

                        ProductPrice dbProductPrice = null;

                        // A staged row with no ProductPriceId means no price record exists yet,
                        // and a new one is built. Otherwise the existing record is loaded in its
                        // own short-lived repository.
                        if (rec.ProductPriceId != null)
                        {
                            using (var rep = new ProductRepository())
                            {
                                dbProductPrice = rep.GetProductPriceById(rec.ProductPriceId.Value);
                            }
                        }
                        else
                        {
                            dbProductPrice = new ProductPrice();
                            dbProductPrice.ObjectState = ObjectState.Added;
                            // A new price record gets both dates set to the file's process date
                            // and takes its ProductId straight from the staged row.
                            dbProductPrice.CreateDate = FileProcessDate;
                            dbProductPrice.ModifyDate = FileProcessDate;
                            dbProductPrice.ProductId = rec.ProductId;
                        }

                        // Set variable to determine if any value has been updated.  This way we can set the object state and DB modify date.
                        bool anyValueUpdated = false;

                        // For a new record, any staged value that differs from the record's
                        // default is copied here and sets the flag. Unchanged values on an
                        // existing record leave the flag false.
                        if (dbProductPrice.Msrp != rec.Msrp)
                        {
                            dbProductPrice.Msrp = rec.Msrp;
                            anyValueUpdated = true;
                        }

                        if (dbProductPrice.UnitCost != rec.UnitCost)
                        {
                            dbProductPrice.UnitCost = (decimal)rec.UnitCost;
                            anyValueUpdated = true;
                        }

                        // Only records that already exist move to Modified and get a new
                        // ModifyDate. New records stay Added with the dates set when they were
                        // built. A record with no changes keeps the state it was loaded with.
                        if (anyValueUpdated)
                        {
                            if (dbProductPrice.ObjectState != ObjectState.Added)
                            {
                                dbProductPrice.ObjectState = ObjectState.Modified;
                                dbProductPrice.ModifyDate = FileProcessDate;
                            }
                        }
                        // Save this guy
                        using (var rep = new ProductRepository())
                        {
                            // Every row is passed to the repository, whether or not anything
                            // changed. Each save uses its own repository instance, so one row's
                            // failure does not undo rows already saved.
                            rep.InsertOrUpdateProductPriceNew(dbProductPrice);
                        }

                    }
                    catch (Exception ex)
                    {
                        // A failure anywhere in the row's work, including the save, records the
                        // vendor SKU, the manufacturer part number and the formatted message. The
                        // loop then continues with the next row.
                        CsvSuppliesNetworkPriceAvailabilityFile fileRec = new CsvSuppliesNetworkPriceAvailabilityFile();
                        fileRec = CreateErrorRecord(rec, GlobalMethods.FormatErrorMessage(ex));
                        errorList.Add(fileRec);
                        continue;
                    }
                }

            }
            catch (Exception ex)
            {
                // Only failures outside the per-row try land here, such as the stored procedure
                // call timing out. Rows already processed stay saved, and the finally block still
                // writes any row errors gathered so far.
                status = FeedTaskStatus.Failed;
                Email.SendErrorEmail(ex, "VendorProcessor", this.TaskDescription + " - ProcessSuppliesNetworkPrices", "An error occurred while processing the file.");
                this.ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                // TotalErrors counts only per-row failures. It overwrites the count from earlier
                // passes, so after the run it reflects the last pass only.
                TotalErrors = errorList.Count();
                if (TotalErrors > 0)
                {
                    // Rebirth Error File
                    ErrorFileCsvContext.Write(errorList, this.ErrorPriceFileName, CsvSuppliesNetworkPriceAvailabilityFile.FileDescription);
                    // The message shows ErrorFullFilePath, while the records were written under
                    // ErrorPriceFileName.
                    this.ReportStatus(0, TotalErrors.ToString() + " total Errors.  Error file : " + this.ErrorFullFilePath);
                }

                // Status is still Unkown only when there was no outer exception and no
                // cancellation. Row errors then decide the result: 3 failed rows out of 1,000 give
                // CompletedWithErrors, and none gives Completed.
                if (status == FeedTaskStatus.Unkown)
                {
                    // No exception occured.  See if we had any errors.  This will determine whether we should report Success or Errors
                    if (TotalErrors > 0)
                    {
                        status = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        status = FeedTaskStatus.Completed;
                    }
                }

                // Clean up our lists
                this.ReportStatus(0, "Finished processing Supplies Network Price updates.");
                errorList = null;

            }

            return status;
        }

        /// <summary>
        /// Helper method that returns a CsvSuppliesNetworkPriceAvailabilityFile
        /// </summary>
        /// <param name="rec"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        private CsvSuppliesNetworkPriceAvailabilityFile CreateErrorRecord(spGetSuppliesNetworkPriceUpdates_Result rec, string error)
        {
            // Fills only the reference number, the part number and the error column. Every other
            // column of the error file record is left at its default.
            return new CsvSuppliesNetworkPriceAvailabilityFile() { referenceNumber = rec.VendorSku, oemNumber = rec.MfgPartNo, processingError = error };
        }
        /// <summary>
        /// Processes all Supplies Network product updates on valid records
        /// </summary>
        /// <returns></returns>
        private FeedTaskStatus ProcessSuppliesNetworkProducts()
        {
            // Fetches the staged product rows for this vendor and process date. For each row it
            // builds or updates a small object graph: a ProductParent keyed by manufacturer part
            // number, the vendor's Product under it, and that product's description, dimension and
            // inventory records. The whole graph is saved once per row, and failed rows go to the
            // product error file.
            this.ReportStatus(0, "Processing Supplies Network Product updates.");
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            List<CsvSuppliesNetworkPriceAvailabilityFile> errorList = new List<CsvSuppliesNetworkPriceAvailabilityFile>();

            try
            {
                List<spGetSuppliesNetworkProductUpdates_Result> productFileImportStagingList =
                    new List<spGetSuppliesNetworkProductUpdates_Result>();

                using (VaultDbContext vaultDbContext = new VaultDbContext())
                {
                    vaultDbContext.ObjectContext.CommandTimeout = 900;
                    // Unlike the price and category procedures, this one also takes
                    // FileProcessDate.
                    productFileImportStagingList = vaultDbContext.spGetSuppliesNetworkProductUpdates(FeedVendorId, FileProcessDate).Distinct().ToList();
                }

                TotalRecords = productFileImportStagingList.Count();
                this.ReportStatus(0, "Processing " + TotalRecords + " total Product updates.");

                int loop = 0;
                foreach (spGetSuppliesNetworkProductUpdates_Result rec in productFileImportStagingList)
                {
                    try
                    {
                        loop++;

                        // See if we were cancelled
                        if (this.Worker.CancellationPending)
                        {
                            this.ReportStatus(0, "Task cancelled.  Only " + (loop - 1).ToString() + " Product updates were processed out of " + TotalRecords);
                            TaskStatus = FeedTaskStatus.Cancelled;
                            status = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // Reports progress on every 200th row.
                        if ((loop % 200) == 0)
                            this.ReportStatus(0, loop.ToString() + " Product updates processed");


                        // Create and Setup parent product
                        ProductParent dbProductParent = null;

                        using (var rep = new ProductRepository())
                        {
                            // The parent is looked up by manufacturer part number alone, without
                            // the vendor id.
                            dbProductParent = rep.GetProductParentByMfgPartNo(rec.MfgPartNo);
                        }


                        // Create or retrieve the parent record
                        if (dbProductParent == null)
                        {
                            // A new parent gets an upper-cased part number and is not saved here.
                            // It is saved later as the root of the graph, together with its new
                            // product.
                            dbProductParent = new ProductParent();
                            dbProductParent.ObjectState = ObjectState.Added;
                            dbProductParent.CreateDate = FileProcessDate;
                            dbProductParent.CreateVendorId = this.FeedVendorId;
                            dbProductParent.MfgPartNo = rec.MfgPartNo.ToUpper();
                            dbProductParent.CreateVendorId = this.FeedVendorId;

                            // Intentionally do not save the parent here.  We are going to insert/update the object graph together. When
                            // being done with the updates for this record, we will save the entire object graph one time.
                        }

                        // Create and Setup product
                        Product dbProduct = dbProductParent.Products.Where(p => p.VendorId == this.FeedVendorId && p.VendorSku == rec.VendorSku && p.MfgPartNo.ToUpper() == rec.MfgPartNo.ToUpper()).SingleOrDefault();
                        // The existing product must match this vendor, the exact vendor SKU, and
                        // the part number compared in upper case. SingleOrDefault throws when more
                        // than one child matches. The outer row catch then records that row as an
                        // error.
                        if (dbProduct == null)
                        {
                            // Create a new entry
                            dbProduct = new Product();
                            // A new product is marked Valid and added to the parent's Products
                            // collection. That puts it in the graph the parent save persists, and
                            // no separate insert is needed.
                            dbProduct.ObjectState = ObjectState.Added;
                            dbProduct.CreateDate = FileProcessDate;
                            dbProduct.ModifyDate = FileProcessDate;
                            dbProduct.Valid = true;
                            dbProduct.VendorId = this.FeedVendorId;
                            dbProduct.MfgPartNo = rec.MfgPartNo.ToUpper();
                            dbProduct.VendorSku = rec.VendorSku;
                            dbProductParent.Products.Add(dbProduct);
                        }

                        // Set variable to determine if any value has been updated.  This way we can set the object state and DB modify date.
                        bool anyValueUpdated = false;
                        // Manufacturer names are compared and stored in upper case, so a case-only
                        // change is not an update. For example, stored "ABC" and staged "Abc"
                        // leave the product unchanged.
                        if (dbProduct.MfgName != rec.MfgName.ToUpper())
                        {
                            dbProduct.MfgName = rec.MfgName.ToUpper();
                            anyValueUpdated = true;
                        }

                        // Only mark the parent's object state to modified if there are value(s) updated on it's children, not the parent itself
                        if (anyValueUpdated)
                        {
                            // Same state rule as the other entities: only an already existing
                            // product becomes Modified with a new ModifyDate. A new one stays
                            // Added.
                            if (dbProduct.ObjectState != ObjectState.Added)
                            {
                                dbProduct.ObjectState = ObjectState.Modified;
                                dbProduct.ModifyDate = FileProcessDate;
                            }
                        }


                        // Create and Setup product props
                        ProductDescription dbProductDescription = null;
                        // The description is read through the product's navigation property. When
                        // none exists, a new Added one is attached to the product with create and
                        // modify user 0.
                        dbProductDescription = dbProduct.ProductDescription;
                        if (dbProductDescription == null)
                        {
                            // Create a new entry
                            dbProductDescription = new ProductDescription();

                            dbProductDescription.ObjectState = ObjectState.Added;
                            dbProductDescription.CreateDate = FileProcessDate;
                            dbProductDescription.CreateUser = 0;
                            dbProductDescription.ModifyDate = FileProcessDate;
                            dbProductDescription.ModifyUser = 0;
                            dbProduct.ProductDescription = dbProductDescription;
                        }

                        // Set variable to determine if any value has been updated.  This way we can set the object state and DB modify date.
                        bool anyProdPropValueUpdated = false;
                        // UPC is replaced only when the converted staged value is non-empty. A
                        // blank UPC in the file never clears a stored one. TechnicalSpecs and
                        // ImageUrl are replaced even when blank, and ShortDescription and
                        // LongDescription are compared without conversion.
                        if (dbProductDescription.Upc != StringUtil.ToStringForDatabase(rec.Upc) && !String.IsNullOrEmpty(StringUtil.ToStringForDatabase(rec.Upc)))
                        {
                            dbProductDescription.Upc = StringUtil.ToStringForDatabase(rec.Upc);
                            anyProdPropValueUpdated = true;
                        }
                        if (dbProductDescription.ShortDescription != rec.ShortDescription)
                        {
                            dbProductDescription.ShortDescription = rec.ShortDescription;
                            anyProdPropValueUpdated = true;
                        }
                        if (dbProductDescription.LongDescription != rec.LongDescription)
                        {
                            dbProductDescription.LongDescription = rec.LongDescription;
                            anyProdPropValueUpdated = true;
                        }
                        if (dbProductDescription.TechnicalSpecs != StringUtil.ToStringForDatabase(rec.TechnicalSpecs))
                        {
                            dbProductDescription.TechnicalSpecs = StringUtil.ToStringForDatabase(rec.TechnicalSpecs);
                            anyProdPropValueUpdated = true;
                        }
                        if (dbProductDescription.ImageUrl != StringUtil.ToStringForDatabase(rec.ImageUrl))
                        {
                            dbProductDescription.ImageUrl = StringUtil.ToStringForDatabase(rec.ImageUrl);
                            anyProdPropValueUpdated = true;
                        }
                        if (dbProductDescription.CategoryCode != rec.CategoryCode)
                        {
                            dbProductDescription.CategoryCode = rec.CategoryCode;
                            anyProdPropValueUpdated = true;
                        }
                        // Each flag is converted with StringUtil.ToBoolean and then compared with
                        // the stored value, so a staged value that converts to the stored boolean
                        // causes no update.
                        if (dbProductDescription.VirtualProduct != StringUtil.ToBoolean(rec.VirtualProduct))
                        {
                            dbProductDescription.VirtualProduct = StringUtil.ToBoolean(rec.VirtualProduct);
                            anyProdPropValueUpdated = true;
                        }
                        if (dbProductDescription.DropShip != StringUtil.ToBoolean(rec.DropShip))
                        {
                            dbProductDescription.DropShip = StringUtil.ToBoolean(rec.DropShip);
                            anyProdPropValueUpdated = true;
                        }
                        if (dbProductDescription.Refurbished != StringUtil.ToBoolean(rec.Refurbished))
                        {
                            dbProductDescription.Refurbished = StringUtil.ToBoolean(rec.Refurbished);
                            anyProdPropValueUpdated = true;
                        }
                        if (dbProductDescription.Authorized != StringUtil.ToBoolean(rec.Authorized))
                        {
                            dbProductDescription.Authorized = StringUtil.ToBoolean(rec.Authorized);
                            anyProdPropValueUpdated = true;
                        }

                        // The discontinued date is touched only when the flag itself changes, so a
                        // product that stays discontinued keeps its first date. For example, a
                        // product flagged on one run and still flagged on the next keeps the first
                        // run's date.
                        if (dbProductDescription.Discontinued != StringUtil.ToBoolean(rec.Discontinued))
                        {
                            dbProductDescription.Discontinued = StringUtil.ToBoolean(rec.Discontinued);
                            anyProdPropValueUpdated = true;

                            if (StringUtil.ToBoolean(rec.Discontinued))
                            {
                                // Turning the flag on stamps the date with this file's process
                                // date. The date test only avoids rewriting a value that is
                                // already equal.
                                if (dbProductDescription.DiscontinuedDate == null || dbProductDescription.DiscontinuedDate.GetValueOrDefault() != FileProcessDate)
                                {
                                    dbProductDescription.DiscontinuedDate = FileProcessDate;
                                    anyProdPropValueUpdated = true;
                                }

                            }
                            else
                            {
                                // Turning the flag off clears any stored discontinued date.
                                if (dbProductDescription.DiscontinuedDate != null)
                                {
                                    dbProductDescription.DiscontinuedDate = null;
                                    anyProdPropValueUpdated = true;
                                }
                            }
                         
                        }
                        if (dbProductDescription.SpecialOrder != StringUtil.ToBoolean(rec.SpecialOrder))
                        {
                            dbProductDescription.SpecialOrder = StringUtil.ToBoolean(rec.SpecialOrder);
                            anyProdPropValueUpdated = true;
                        }
                        if (dbProductDescription.Returnable != StringUtil.ToBoolean(rec.Returnable))
                        {
                            dbProductDescription.Returnable = StringUtil.ToBoolean(rec.Returnable);
                            anyProdPropValueUpdated = true;
                        }
                        if (dbProductDescription.FreightException != StringUtil.ToBoolean(rec.FreightException))
                        {
                            dbProductDescription.FreightException = StringUtil.ToBoolean(rec.FreightException);
                            anyProdPropValueUpdated = true;
                        }
                        if (dbProductDescription.RequiresEndUserInfo != StringUtil.ToBoolean(rec.RequiresEndUserInfo))
                        {
                            dbProductDescription.RequiresEndUserInfo = StringUtil.ToBoolean(rec.RequiresEndUserInfo);
                            anyProdPropValueUpdated = true;
                        }
                        if (dbProductDescription.UnitOfMeasure != rec.UnitOfMeasure)
                        {
                            dbProductDescription.UnitOfMeasure = rec.UnitOfMeasure;
                            anyProdPropValueUpdated = true;
                        }

                        // Only mark the parent's object state to modified if there are value(s) updated on it's children, not the parent itself
                        if (anyProdPropValueUpdated)
                        {
                            // An existing description becomes Modified, with ModifyUser reset to 0
                            // and a new ModifyDate, only when one of its fields changed.
                            if (dbProductDescription.ObjectState != ObjectState.Added)
                            {
                                dbProductDescription.ObjectState = ObjectState.Modified;
                                dbProductDescription.ModifyDate = FileProcessDate;
                                dbProductDescription.ModifyUser = 0;
                            }
                        }

                        // Create and Setup product dimensions
                        ProductDimension dbProductDimension = null;
                        // Dimensions follow the same pattern: an Added record is attached when
                        // missing. Each value is then compared with the staged value and copied
                        // through a decimal cast when it differs.
                        dbProductDimension = dbProduct.ProductDimension;
                        if (dbProductDimension == null)
                        {
                            // Create a new entry
                            dbProductDimension = new ProductDimension();
                            dbProductDimension.ObjectState = ObjectState.Added;
                            dbProductDimension.CreateDate = FileProcessDate;
                            dbProductDimension.ModifyDate = FileProcessDate;
                            dbProduct.ProductDimension = dbProductDimension;
                        }

                        // Set variable to determine if any value has been updated.  This way we can set the object state and DB modify date.
                        bool anyProdDimValueUpdated = false;
                        if (dbProductDimension.Length != rec.Length)
                        {
                            dbProductDimension.Length = (decimal)rec.Length;
                            anyProdDimValueUpdated = true;
                        }
                        if (dbProductDimension.Width != rec.Width)
                        {
                            dbProductDimension.Width = (decimal)rec.Width;
                            anyProdDimValueUpdated = true;
                        }
                        if (dbProductDimension.Height != rec.Height)
                        {
                            dbProductDimension.Height = (decimal)rec.Height;
                            anyProdDimValueUpdated = true;
                        }
                        if (dbProductDimension.ShipWeight != rec.ShipWeight)
                        {
                            dbProductDimension.ShipWeight =(decimal) rec.ShipWeight;
                            anyProdDimValueUpdated = true;
                        }

                        // Only mark the parent's object state to modified if there are value(s) updated on it's children, not the parent itself
                        if (anyProdDimValueUpdated)
                        {
                            // A new dimension record stays Added. Only an existing one is switched
                            // to Modified here.
                            if (dbProductDimension.ObjectState != ObjectState.Added)
                            {
                                dbProductDimension.ObjectState = ObjectState.Modified;
                                dbProductDimension.ModifyDate = FileProcessDate;
                            }
                        }

                        // Create and Setup product inventory
                        ProductInventory dbProductInventory = null;
                        // Inventory follows the same pattern. Its single quantity comes from the
                        // staged QtyAvail value through an int cast.
                        dbProductInventory = dbProduct.ProductInventory;
                        if (dbProductInventory == null)
                        {
                            // Create a new entry
                            dbProductInventory = new ProductInventory();
                            dbProductInventory.ObjectState = ObjectState.Added;
                            dbProductInventory.CreateDate = FileProcessDate;
                            dbProductInventory.ModifyDate = FileProcessDate;
                            dbProduct.ProductInventory = dbProductInventory;
                        }

                        // Set variable to determine if any value has been updated.  This way we can set the object state and DB modify date.
                        bool anyProdInvValueUpdated = false;
                        if (dbProductInventory.QtyAvailable != rec.QtyAvail)
                        {
                            dbProductInventory.QtyAvailable = (int)rec.QtyAvail;
                            anyProdInvValueUpdated = true;
                        }

                        // Only mark the parent's object state to modified if there are value(s) updated on it's children, not the parent itself
                        if (anyProdInvValueUpdated)
                        {
                            // A new inventory record stays Added. Only an existing one is switched
                            // to Modified here.
                            if (dbProductInventory.ObjectState != ObjectState.Added)
                            {
                                dbProductInventory.ObjectState = ObjectState.Modified;
                                dbProductInventory.ModifyDate = FileProcessDate;
                            }
                        }

                        // Save this guy and all his little children!
                        try
                        {
                            using (var rep = new ProductRepository())
                            {
                                // A single call persists the parent and everything reachable from
                                // it, including the product and its description, dimension and
                                // inventory. Each entity's ObjectState decides how it is written.
                                rep.InsertOrUpdateProductParent(dbProductParent);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures during the save are recorded with the row's identifying
                            // fields, and the loop moves on. The other entities in the row's graph
                            // are not saved on their own.
                            CsvSuppliesNetworkPriceAvailabilityFile fileRec = new CsvSuppliesNetworkPriceAvailabilityFile();
                            fileRec = CreateErrorRecord(rec, GlobalMethods.FormatErrorMessage(ex));
                            errorList.Add(fileRec);
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches failures before the save, such as more than one matching product
                        // or a missing part number or manufacturer name when it is upper-cased.
                        // The recorded fields are the same as for a save failure.
                        CsvSuppliesNetworkPriceAvailabilityFile fileRec = new CsvSuppliesNetworkPriceAvailabilityFile();
                        fileRec = CreateErrorRecord(rec, GlobalMethods.FormatErrorMessage(ex));
                        errorList.Add(fileRec);
                        continue;
                    }
                }

            }
            catch (Exception ex)
            {
                status = FeedTaskStatus.Failed;
                Email.SendErrorEmail(ex, "VendorProcessor", this.TaskDescription + " - ProcessSuppliesNetworkProducts", "An error occurred while processing the file.");
                this.ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                // Same completion rules as the price pass. Row errors go to ErrorProductFileName,
                // and an Unkown status becomes Completed or CompletedWithErrors depending on
                // TotalErrors.
                TotalErrors = errorList.Count();
                if (TotalErrors > 0)
                {
                    // Rebirth Error File
                    ErrorFileCsvContext.Write(errorList, this.ErrorProductFileName, CsvSuppliesNetworkPriceAvailabilityFile.FileDescription);
                    this.ReportStatus(0, TotalErrors.ToString() + " total Errors.  Error file : " + this.ErrorFullFilePath);
                }

                if (status == FeedTaskStatus.Unkown)
                {
                    // No exception occured.  See if we had any errors.  This will determine whether we should report Success or Errors
                    if (TotalErrors > 0)
                    {
                        status = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        status = FeedTaskStatus.Completed;
                    }
                }

                // Clean up our lists
                this.ReportStatus(0, "Finished processing Supplies Network Product updates.");
                errorList = null;

            }

            return status;
        }

        /// <summary>
        /// Helper method that returns a CsvSuppliesNetworkPriceAvailabilityFile
        /// </summary> 
        /// <param name="rec"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        private CsvSuppliesNetworkPriceAvailabilityFile CreateErrorRecord(spGetSuppliesNetworkProductUpdates_Result rec, string error)
        {
            // Unlike the price version, this record also carries the manufacturer name.
            return new CsvSuppliesNetworkPriceAvailabilityFile() { referenceNumber = rec.VendorSku, manufacturer = rec.MfgName, oemNumber = rec.MfgPartNo, processingError = error };
        }
        /// <summary>
        /// Processes all Supplies Network category updates
        /// </summary>
        /// <returns></returns>
        private FeedTaskStatus ProcessSuppliesNetworkProductCategories()
        {
            // Builds a fresh Added VendorProductCategory for every staged category row and passes
            // it to the repository, one save per row. It never loads an existing record first. A
            // row failure is reported through ReportStatus, sets status to CompletedWithErrors,
            // and the loop continues.
            this.ReportStatus(0, "Processing Supplies Network Product Category updates.");
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            List<CsvVendorProductCategoryErrorFile> errorList = new List<CsvVendorProductCategoryErrorFile>();

            try
            {
                // Get Distinct categories
                List<spGetSuppliesNetworkProductCategoryUpdates_Result> productCategoryFileImportStagingList =
                    new List<spGetSuppliesNetworkProductCategoryUpdates_Result>();

                using (VaultDbContext vaultDbContext = new VaultDbContext())
                {
                    vaultDbContext.ObjectContext.CommandTimeout = 900;
                    // Unlike the price and product queries, these results are not run through
                    // Distinct.
                    productCategoryFileImportStagingList = vaultDbContext.spGetSuppliesNetworkProductCategoryUpdates(this.FeedVendorId).ToList();
                }

                TotalRecords = productCategoryFileImportStagingList.Count();
                this.ReportStatus(0, "Processing " + TotalRecords + " total Product Category updates.");

                int loop = 0;
                foreach (spGetSuppliesNetworkProductCategoryUpdates_Result rec in productCategoryFileImportStagingList)
                {
                    try
                    {
                        loop++;

                        // See if we were cancelled
                        if (this.Worker.CancellationPending)
                        {
                            this.ReportStatus(0, "Task cancelled.  Only " + (loop - 1).ToString() + " Product Category updates were processed out of " + TotalRecords);
                            TaskStatus = FeedTaskStatus.Cancelled;
                            status = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // Reports progress on every 500th row.
                        if ((loop % 500) == 0)
                            this.ReportStatus(0, loop.ToString() + " Product Category updates processed");


                        VendorProductCategory dbVendorProductCategory = null;
                        // This table does not get a primary key. We just trust the name matching constraint we have on the DB
                        dbVendorProductCategory = new VendorProductCategory();

                        // Set the structure heirarchy locally since no dbs are available
                        dbVendorProductCategory.ObjectState = ObjectState.Added;
                        // Every category is stamped with the process date, this vendor's id and
                        // Export set to true. The three level descriptions pass through
                        // StringUtil.ToStringForDatabase, while the code is used as staged.
                        dbVendorProductCategory.CreateDate = FileProcessDate;
                        dbVendorProductCategory.ModifyDate = FileProcessDate;
                        dbVendorProductCategory.VendorId = FeedVendorId;
                        dbVendorProductCategory.Export = true;
                        dbVendorProductCategory.Code = rec.CategoryCode;
                        dbVendorProductCategory.LevelOneDescription = StringUtil.ToStringForDatabase(rec.LevelOneDescription);
                        dbVendorProductCategory.LevelTwoDescription = StringUtil.ToStringForDatabase(rec.LevelTwoDescription);
                        dbVendorProductCategory.LevelThreeDescription = StringUtil.ToStringForDatabase(rec.LevelThreeDescription);

                        // Save on every carrige return, so whatever has worked comes in.
                        try
                        {
                            using (var rep = new ProductRepository())
                            {
                                rep.InsertOrUpdateVendorProductCategory(dbVendorProductCategory);
                            }
                        }
                        catch (Exception)
                        {
                            this.ReportStatus(0, "An error occured creating Product Category " + rec.CategoryCode);
                            // CompletedWithErrors set here survives the finally block, because it
                            // only fills in an Unkown status. A later cancellation or outer
                            // exception in the same pass still replaces it.
                            status = FeedTaskStatus.CompletedWithErrors;
                            continue;
                        }
                    }
                    catch (Exception)
                    {
                        this.ReportStatus(0, "An error occured creating Product Category " + rec.CategoryCode);
                        status = FeedTaskStatus.CompletedWithErrors;
                        continue;
                    }
                }
                productCategoryFileImportStagingList = null;

            }
            catch (Exception ex)
            {
                // A failure outside the row loop, such as a timeout in the staging query, makes
                // the pass Failed. Categories saved before it stay saved.
                status = FeedTaskStatus.Failed;
                Email.SendErrorEmail(ex, "VendorProcessor", this.TaskDescription + " - ProcessSuppliesNetworkProductCategories", "An error occurred while proessing the file.");
                this.ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                TotalErrors = errorList.Count();
                if (TotalErrors > 0)
                {
                    // Rebirth Error File
                    ErrorFileCsvContext.Write(errorList, this.ErrorProductCategoryFileName, CsvTigerDirectPriceAvailabilityFile.FileDescription);
                    this.ReportStatus(0, TotalErrors.ToString() + " total Errors.  Error file : " + this.ErrorFullFilePath);
                }

                // A row failure has already moved status away from Unkown, so this only decides
                // between Completed and CompletedWithErrors when no row failed. That decision is
                // based on TotalErrors.
                if (status == FeedTaskStatus.Unkown)
                {
                    // No exception occured.  See if we had any errors.  This will determine whether we should report Success or Errors
                    if (TotalErrors > 0)
                    {
                        status = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        status = FeedTaskStatus.Completed;
                    }
                }
                // Clean up our lists
                this.ReportStatus(0, "Finished processing Supplies Network Product Category updates.");
                errorList = null;
            }

            return status;
        }

        /// <summary>
        /// Perform bulk insert for Supplies Network feed
        /// </summary>
        /// <returns></returns>
        private FeedTaskStatus BulkInsertSuppliesNetworkPriceAvailabilityRecords()
        {
            // Runs the bulk-load stored procedure on the generated file and returns only Completed
            // or Failed. An empty result or -1 means failure, as does any exception, and each
            // failure is both reported and emailed.
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            this.ReportStatus(0, "Beginning Supplies Network Price Availability record import");
            try
            {
                int? result;
                using (VaultDbContext db = new VaultDbContext())
                {
                    db.ObjectContext.CommandTimeout = 900;
                    // The procedure receives the path of the generated bulk file, not the original
                    // vendor file. The error emails below cite FileCsvFullPath, the original file.
                    result = db.spBulkInsertSuppliesNetworkPriceAvailbility(this.FileBulkImportFullPath).FirstOrDefault();
                }

                // FirstOrDefault gives null when the procedure returns no rows. That case and an
                // explicit -1 are both treated as failure, and any other value counts as success.
                if (result == null || result == -1)
                {
                    this.ReportStatus(0, "Error performing Supplies Network Price Availability record Import.  No records will be processed.");
                    Email.SendErrorEmail("VendorProcessor", this.TaskDescription + " BulkInsertSuppliesNetworkPriceAvailabilityRecords", "Error performing Supplies Network Price Availability record import.<br/><br />File Path: " + this.FileCsvFullPath);
                    status = FeedTaskStatus.Failed;
                }
            }
            catch (Exception ex)
            {
                this.ReportStatus(0, "Error performing Supplies Network Direct Price Availability record import: " + GlobalMethods.FormatErrorMessage(ex));
                Email.SendErrorEmail(ex, "VendorProcessor", this.TaskDescription + " BulkInsertSuppliesNetworkPriceAvailabilityRecords", "File Path: " + this.FileCsvFullPath);
                status = FeedTaskStatus.Failed;
            }
            finally
            {
                // Any outcome not marked Failed becomes Completed here.
                if (status == FeedTaskStatus.Unkown)
                {
                    status = FeedTaskStatus.Completed;
                }
            }

            return status;
        }

        /// <summary>
        /// Generate a new CSV file from a tab sepearate (TSV) file for bulk insert
        /// </summary>
        /// <returns></returns>
        private bool CreateBulkInsertSuppliesNetworkPriceAvailabilityFile()
        {
            // Parses the vendor file and writes one delimited line per record to
            // FileBulkImportFullPath, in the fixed column order the bulk load consumes. It returns
            // false after any parse or I/O failure. In that case it has also set TaskStatus to
            // Failed, reported the problem and sent an error email.
            bool success = true;

            try
            {
                // Read the Inbound CSV file into a CSV object
                FileCsvDescription = CsvSuppliesNetworkPriceAvailabilityFile.FileDescription;

                // LINQtoCSV's Read returns a deferred sequence. Count() therefore parses the whole
                // file once, and the foreach parses it again. Data errors surface as
                // AggregatedException during those enumerations.
                FileCsvContext = new CsvContext();
                IEnumerable<CsvSuppliesNetworkPriceAvailabilityFile> vendorFile =
                    FileCsvContext.Read<CsvSuppliesNetworkPriceAvailabilityFile>(this.FileCsvFullPath,
                        FileCsvDescription);

                // The count here is used only in the progress message.
                TotalRecords = vendorFile.Count();
                this.ReportStatus(0, "Creating bulk import text file for " + TotalRecords + " records");

                int currentRecord = 0;
                StringBuilder sb = new StringBuilder();
                // The output file uses the same separator character as the file description used
                // to read the input.
                string feedSeparator = FileCsvDescription.SeparatorChar.ToString();
                foreach (CsvSuppliesNetworkPriceAvailabilityFile rec in vendorFile)
                {
                    currentRecord++;

                    if (currentRecord == 0)
                    {
                        continue;
                    }

                    // Add the bulk import columns to the ouput file for import into the BulkVendorPriceAvailabilityImport table
                    sb.Append(rec.referenceNumber + feedSeparator);
                    // The order of these appends sets the column layout of the bulk file, so
                    // adding, removing or reordering one changes what the bulk-load procedure
                    // receives in each column. Values are appended as they are, without quoting.
                    sb.Append(rec.oemNumber + feedSeparator);
                    sb.Append(rec.retail + feedSeparator);
                    sb.Append(rec.cost + feedSeparator);
                    sb.Append(rec.consumerCopy + feedSeparator);
                    sb.Append(rec.productName + feedSeparator);
                    sb.Append(rec.productLongDescription + feedSeparator);
                    sb.Append(rec.manufacturer + feedSeparator);
                    sb.Append(rec.mac + feedSeparator);
                    sb.Append(rec.uom + feedSeparator);
                    sb.Append(rec.dimensions + feedSeparator);
                    // The dimensions value is split on a lowercase 'x' into three parts. For
                    // example, "12x8x4" writes the raw "12x8x4" column followed by 12, 8 and 4.
                    // Missing dimensions or parts are written as empty columns.
                    string[] values = (rec.dimensions ?? string.Empty).Split('x');
                    // Split always returns at least one element, so the first part exists even for
                    // an empty value. An uppercase 'X' is not a separator: "12X8X4" goes whole
                    // into the first column and leaves the other two empty. Parts after the third
                    // are dropped.
                    sb.Append(values[0] + feedSeparator);
                    sb.Append((values.Length > 1 ? values[1] : string.Empty) + feedSeparator);
                    sb.Append((values.Length > 2 ? values[2] : string.Empty) + feedSeparator);
                    // The remaining fields follow the split dimensions without conversion,
                    // including the four per-location quantity fields and the UPC.
                    sb.Append(rec.sellWeight + feedSeparator);
                    sb.Append(rec.productCategory + feedSeparator);
                    sb.Append(rec.productType + feedSeparator);
                    sb.Append(rec.qohStl + feedSeparator);
                    sb.Append(rec.qohCar + feedSeparator);
                    sb.Append(rec.qohDal + feedSeparator);
                    sb.Append(rec.qohFrn + feedSeparator);
                    sb.Append(rec.upc + feedSeparator);
                    // The last column has no trailing separator. AppendLine then ends the record
                    // with Environment.NewLine.
                    sb.Append(rec.countryOfOrigin);
                    sb.AppendLine();
                }

                // StreamWriter replaces any existing file at this path and writes the whole
                // buffered text in one call. The full output is held in memory until this point.
                using (StreamWriter outfile = new StreamWriter(this.FileBulkImportFullPath))
                {
                    outfile.Write(sb.ToString());
                }

            }
            catch (LINQtoCSV.AggregatedException ex)
            {
                string type = ex.Data["TypeName"].ToString();
                string fileName = ex.Data["FileName"].ToString();
                string exInfo = String.Empty;
                // LINQtoCSV puts the individual row and field errors in the exception's Data under
                // "InnerExceptionsList".
                var exceptionList = (List<Exception>)ex.Data["InnerExceptionsList"];
                this.ReportStatus(0, "File failed to parse due to the following data issues: ");
                foreach (Exception iEx in exceptionList)
                {
                    // exInfo accumulates, so each status report repeats every earlier error
                    // message. With three errors, the third report lists all three, and the email
                    // carries the full text.
                    exInfo = exInfo + GlobalMethods.FormatErrorMessage(iEx) + "<br />";
                    this.ReportStatus(0, "Error: " + exInfo);
                }
                Email.SendErrorEmail(ex, "VendorProcessor", this.TaskDescription + " - CreateBulkInsertSuppliesNetworkPriceAvailabilityFile", "An error occurred while reading the file. " + exInfo);
                // TaskStatus is set here and success is cleared. ProcessFile then reports the
                // failure and returns without running the bulk insert.
                TaskStatus = FeedTaskStatus.Failed;
                success = false;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing input file or a write error, is emailed and
                // reported, and it fails the task the same way.
                Email.SendErrorEmail(ex, "VendorProcessor", this.TaskDescription + " - CreateBulkInsertSuppliesNetworkPriceAvailabilityFile", "An error occurred while processing the file.");
                this.ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
                TaskStatus = FeedTaskStatus.Failed;
                success = false;
            }

            // True only when the bulk file was fully written.
            return success;
        }


        #endregion

    }
}
