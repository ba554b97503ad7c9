/*
 * Loads a vendor price CSV into the database through a bulk-insert stored procedure, then makes
 * two passes over rows returned by other stored procedures. The first pass creates or updates
 * product parents, products, descriptions and dimensions, and the second creates or updates
 * product prices. ProcessFile fixes the order: bulk insert, product pass, price pass, status
 * merge, file cleanup; a failed bulk insert stops everything. Each pass saves one row per database
 * context, collects failing rows into an error CSV and returns its own status, which
 * OverallTaskStatus merges. Both passes write the inherited TotalRecords and TotalErrors, so after
 * a full run those hold the price pass's counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.Entity.Infrastructure;
using System.Data.Entity;

using Calvino.EnterpriseLibrary;
using VaultDbModel;
using VaultIntegrationProcessor.BLL;
using VaultIntegrationProcessor.Enums;
using VaultIntegrationProcessor.Feeds.FileDefinitions;


namespace VaultIntegrationProcessor.Feeds.BLL
{
    /// <summary>
    /// Feed job for one vendor's file; FeedVendorId, FileProcessDate, the file paths and names,
    /// Worker, TaskStatus and the counters are inherited members read throughout.
    /// </summary>
    public class IngramMicroPriceFeed : BaseFeed
    {

        #region "Constructor"
        public IngramMicroPriceFeed()
        {
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Work happens only when FileIsReadyToBeProcessed returns true; otherwise the call does
        /// nothing and TaskStatus is left as it was.
        /// </summary>
        public override void DoWork()
        {
            if (FileIsReadyToBeProcessed())
            {
                ProcessFile();
            }
        }

        /// <summary>
        /// The product pass runs before the price pass, so products created from this file are
        /// already saved when the price query runs. The price pass runs whatever status the product
        /// pass returned.
        /// </summary>
        public override void ProcessFile()
        {
            // Both start as Unkown, but each pass always resolves its status to Failed, Cancelled,
            // CompletedWithErrors or Completed before returning.
            FeedTaskStatus taskStatusImport = FeedTaskStatus.Unkown, taskStatusPrices = FeedTaskStatus.Unkown;

            // Without a successful load there are no staged rows to work from, so the method
            // returns at once with TaskStatus Failed, neither pass runs and FileCleanup is never
            // called.
            if (!BulkInsertIngramMicroPriceRecords())
            {
                ReportStatus(0, "Bulk Ingram Micro Price Import failed.  No records will be processed");
                TaskStatus = FeedTaskStatus.Failed;
                return;
            }

            ReportStatus(0, "Bulk Ingram Micro Price Import complete.");

            taskStatusImport = ProcessIngramProductUpdates();
            taskStatusPrices = ProcessIngramPriceUpdates();
            TaskStatus = OverallTaskStatus(taskStatusImport, taskStatusPrices);
            FileCleanup();
        }

        /// <summary>
        /// Creates or updates one ProductPrice per row returned for this vendor and process date.
        /// Each row is saved in its own context, so a bad row goes to the price error file and the
        /// loop carries on, while rows saved before it stay saved.
        /// </summary>
        private FeedTaskStatus ProcessIngramPriceUpdates()
        {
            ReportStatus(0, "Processing Ingram Micro Price updates.");
            FeedTaskStatus taskStatus = FeedTaskStatus.Unkown;

            // Failing rows are only collected here and written out once, in the finally block, so
            // even a pass that fails part way still produces its error file.
            var ingramErrorRecords = new List<CsvIngramMicroPriceFile>();
            List<spGetIngramMicroPriceUpdates_Result> ingramProductUpdates;

            // The outer try catches failures outside the per-row handling, such as the query
            // itself; the finally block then still writes any row errors gathered so far.
            try
            {
                ingramProductUpdates = new List<spGetIngramMicroPriceUpdates_Result>();

                using (VaultDbContext dc = new VaultDbContext())
                {
                    ((IObjectContextAdapter)dc).ObjectContext.CommandTimeout = 900;
                    // ToList runs the query while the context is still open, which the loop needs
                    // because it runs after this context is disposed; the 900-second timeout set
                    // just before applies to this call.
                    ingramProductUpdates = dc.spGetIngramMicroPriceUpdates(FeedVendorId, FileProcessDate).Distinct().ToList();
                }

                // TotalRecords is overwritten with this pass's row count, and the cancellation
                // message below reports against it.
                TotalRecords = ingramProductUpdates.Count();
                ReportStatus(0, string.Concat("Processing ", TotalRecords.ToString(), " total Price updates."));

                Int32 recordCount = 0;

                foreach (var rec in ingramProductUpdates)
                {
                    try
                    {
                        // The counter is bumped before the cancellation check, so the message
                        // subtracts one: if cancellation is seen on the 5th row, it reports 4
                        // processed.
                        recordCount += 1;

                        // Cancellation is checked once per row, before any work on it; breaking
                        // leaves taskStatus Cancelled, which the finally block keeps.
                        if (this.Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + (recordCount - 1).ToString() + " Price updates were processed out of " + this.TotalRecords);
                            taskStatus = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // Progress is reported at 1000, 2000 and so on, counting rows started,
                        // including those that later fail.
                        if (recordCount % 1000 == 0)
                        {
                            ReportStatus(0, recordCount.ToString() + " Price updates processed");
                        }

                        // A fresh context per row keeps each save independent: a row whose work or
                        // save throws leaves nothing pending that a later row's SaveChanges would
                        // write.
                        using (VaultDbContext dc = new VaultDbContext())
                        {
                            //Add new product price record if it doesn't exist
                            if (rec.ProductPriceId == null)
                            {
                                //Create a new product record
                                VaultDbModel.ProductPrice productPrice = new VaultDbModel.ProductPrice();
                                productPrice.CreateDate = FileProcessDate;
                                // The cast throws InvalidOperationException when ProductId is
                                // null, which sends the row to the error file instead of adding a
                                // price.
                                productPrice.ProductId = (Int32)rec.ProductId;
                                Boolean isNew = true;
                                // The new entity is only tracked once it is added to ProductPrices
                                // on the next line, so SaveChanges inserts it.
                                SetProductPriceData(ref productPrice, isNew, rec.Msrp, rec.IndustryCode, rec.UnitCost);
                                dc.ProductPrices.Add(productPrice);
                            }
                            else
                            {
                                // Find loads the existing price by key into this context, so the
                                // setter's changes are tracked and written by SaveChanges.
                                VaultDbModel.ProductPrice productPrice = dc.ProductPrices.Find(rec.ProductPriceId);
                                Boolean isNew = false;
                                SetProductPriceData(ref productPrice, isNew, rec.Msrp, rec.IndustryCode, rec.UnitCost);
                            }

                            // One SaveChanges per row writes either the insert or the update
                            // above.
                            dc.SaveChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        //Write the error record and continue
                        var errorRecord = new CsvIngramMicroPriceFile();
                        // The error record carries the row's file fields plus the formatted
                        // exception message.
                        errorRecord = CreatePriceErrorRecord(rec, GlobalMethods.FormatErrorMessage(ex));
                        ingramErrorRecords.Add(errorRecord);
                    }
                }
            }
            catch (Exception ex)
            {
                // Setting Failed here stops the finally block from replacing the status with
                // Completed or CompletedWithErrors.
                taskStatus = FeedTaskStatus.Failed;
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessIngramPriceUpdates", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                //Write ingramErrorRecords to a separate error file, if there is more than zero records, all recds are written
                TotalErrors = ingramErrorRecords.Count;
                // Row errors give CompletedWithErrors, and a clean run Completed, unless the status
                // was already Failed or Cancelled.
                if (TotalErrors > 0)
                {
                    // Price errors go to their own file name, separate from the product pass's
                    // error file.
                    ErrorFileCsvContext.Write(ingramErrorRecords, ErrorPriceFileName, CsvIngramMicroPriceFile.FileDescription);
                    ReportStatus(0, TotalErrors.ToString() + " total Errors.  Error file : " + ErrorFullFilePath);
                }

                //Only set the task status if not already set
                if (taskStatus == FeedTaskStatus.Unkown)
                {
                    taskStatus = (TotalErrors > 0) ? FeedTaskStatus.CompletedWithErrors : FeedTaskStatus.Completed;
                }
                ReportStatus(0, "Finished processing Ingram Micro Price upates.");

                ingramProductUpdates = null;
                ingramErrorRecords = null;
            }
            return  taskStatus;
        }

        /// <summary>
        /// Brings products in line with the rows returned for this vendor: a row may add a new
        /// parent with its product, add a product under an existing or just-added parent, or update
        /// an existing product with its description and dimension. All rows come from one query
        /// made before the loop, so their ProductParentId and ProductId reflect the database before
        /// any row is saved; the two lists below record what this run has already added.
        /// </summary>
        private FeedTaskStatus ProcessIngramProductUpdates()
        {
            ReportStatus(0, "Processing Ingram Micro Product updates.");
            FeedTaskStatus taskStatus = FeedTaskStatus.Unkown;

            //Create a list of CsvIngramMicroPriceFile to store records not processed with error
            var ingramErrorRecords = new List<CsvIngramMicroPriceFile>();

            //Create Lists to store the series of mfg parts and so not contain duplicates
            var vendorSkuList = new List<string>();
            // Example: two rows share a MfgPartNo that has no parent in the database, so both
            // arrive with ProductParentId null. The first creates the parent and adds the part
            // number here, so the second skips the first branch and is added under that parent by
            // the second branch.
            var mfgPartNoList = new List<string>();

            List<spGetIngramMicroProductUpdates_Result> ingramProductUpdates ;

            try
            {
                ingramProductUpdates = new List<spGetIngramMicroProductUpdates_Result>();

                using (VaultDbContext dc = new VaultDbContext())
                {
                    ((IObjectContextAdapter)dc).ObjectContext.CommandTimeout = 900;
                    // Only FeedVendorId is passed here, while the price query also takes the
                    // process date; ToList runs the query before the context is disposed.
                    ingramProductUpdates = dc.spGetIngramMicroProductUpdates(FeedVendorId).Distinct().ToList();
                }

                // Reset to this pass's row count; the price pass overwrites it again later.
                TotalRecords = ingramProductUpdates.Count();
                ReportStatus(0, "Processing " + TotalRecords.ToString() + " total Product updates.");

                Int32 recordCount = 0;

                foreach (var rec in ingramProductUpdates)
                {
                    try
                    {
                        // Same counting as the price pass: a cancellation seen on row n reports n
                        // - 1 processed.
                        recordCount += 1;

                        if (this.Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + (recordCount - 1).ToString() + " Product updates were processed out of " + this.TotalRecords);
                            taskStatus = FeedTaskStatus.Cancelled;
                            break;
                        }

                        if (recordCount % 1000 == 0)
                        {
                            ReportStatus(0, recordCount.ToString() + " Product updates processed");
                        }

                        // Rows are routed three ways: a new parent when neither the database nor
                        // this run has the part number, a new product when the product is missing
                        // and this run has not yet added its VendorSku, and otherwise an update of
                        // the product matched by vendor, part number and VendorSku.
                        using (VaultDbContext dc = new VaultDbContext())
                        {

                            //First check parent SKU
                            if (rec.ProductParentId == null && (mfgPartNoList.Where(mpn => mpn == rec.MfgPartNo).Count()) == 0)
                            {
                                //Need to add parent sku and new product
                                var pp = new ProductParent();
                                // The parent is stamped with the file date and the feed's vendor,
                                // and the new product goes into its Products collection, so adding
                                // the parent to the context inserts both on SaveChanges.
                                pp.CreateDate = FileProcessDate;
                                pp.CreateVendorId = FeedVendorId;
                                pp.MfgPartNo = rec.MfgPartNo;

                                var p = CreateProductRecord(rec);

                                pp.Products.Add(p);
                                dc.ProductParents.Add(pp);

                                //Add unqie MPN to ist
                                mfgPartNoList.Add(rec.MfgPartNo);

                                //Add unique Vendor Skus to list
                                vendorSkuList.Add(rec.VendorSku);

                            }
                            else if (rec.ProductId == null && (vendorSkuList.Where(sku => (sku == rec.VendorSku)).Count()) == 0)
                            {

                                //Need to add new product and update parent

                                //First check if parent exits
                                ProductParent parent;
                                // A null ProductParentId here means the parent was added earlier
                                // in this run, so it is looked up by MfgPartNo in the database,
                                // where that earlier row's SaveChanges put it. SingleOrDefault
                                // throws if more than one parent has the part number, sending the
                                // row to the error file.
                                if (rec.ProductParentId == null)
                                {
                                    parent = dc.ProductParents.Where(p => (p.MfgPartNo == rec.MfgPartNo)).SingleOrDefault();                                   
                                }
                                else
                                {
                                    // Find loads the known parent by key, so the new product added
                                    // to its Products collection is inserted on SaveChanges.
                                    parent = dc.ProductParents.Find(rec.ProductParentId);
                                }                                

                                //Create new Product
                                var p = CreateProductRecord(rec);

                                //Add to Parent collection
                                parent.Products.Add(p);

                                //Add unique Vendor Skus to list
                                vendorSkuList.Add(rec.VendorSku);
                            }
                            else
                            {

                                 // A repeated row also lands here after this run added its
                                 // product: its ProductId is still null from the query, but its
                                 // VendorSku is already in the list, so the product saved by the
                                 // earlier row is found and updated. SingleOrDefault throws if the
                                 // match is not unique, and the row then goes to the error file.
                                 var p = dc.Products.Where(prod => ((prod.VendorId == FeedVendorId)
                                    && (prod.MfgPartNo == rec.MfgPartNo)
                                    && (prod.VendorSku == rec.VendorSku))).SingleOrDefault();

                                 Boolean isNewProduct;
                                isNewProduct = false;
                                // Only the product fields are updated on this path; unlike
                                // CreateProductRecord, no inventory record is created or changed.
                                SetProductData(ref p, isNewProduct, rec.MfgName, rec.MfgPartNo,rec.VendorSku, rec.VendorNo);

                                //Check if record has a Product Description and Product Dimenison
                                // If not the create a new one, otherwise update the exiting one
                                var pd = p.ProductDescription;
                                if (pd != null)
                                {
                                    isNewProduct = false;

                                    // Each flag goes through ReturnStringAsBoolean on its ToString
                                    // form with false as the second argument, as in
                                    // CreateProductRecord; ImageUrl, TechnicalSpecs and Upc pass
                                    // through FormatStringForDatabase, while the descriptions and
                                    // category code go in unchanged.
                                    SetProductDescription(ref pd,
                                        isNewProduct,
                                        GlobalMethods.ReturnStringAsBoolean(rec.Authorized.ToString(), false),
                                        GlobalMethods.ReturnStringAsBoolean(rec.Discontinued.ToString(), false),
                                        GlobalMethods.ReturnStringAsBoolean(rec.SpecialOrder.ToString(), false),
                                        GlobalMethods.ReturnStringAsBoolean(rec.DropShip.ToString(), false),
                                        rec.CategoryCode,
                                        GlobalMethods.FormatStringForDatabase(rec.ImageUrl),
                                        rec.LongDescription,
                                        GlobalMethods.ReturnStringAsBoolean(rec.Refurbished.ToString(), false),
                                        rec.ShortDescription,
                                        GlobalMethods.FormatStringForDatabase(rec.TechnicalSpecs),
                                        GlobalMethods.FormatStringForDatabase(rec.Upc),
                                        GlobalMethods.ReturnStringAsBoolean(rec.VirtualProduct.ToString(), false),
                                        GlobalMethods.ReturnStringAsBoolean(rec.Returnable.ToString(), false),
                                        GlobalMethods.ReturnStringAsBoolean(rec.FreightException.ToString(), false),
                                        GlobalMethods.ReturnStringAsBoolean(rec.RequiresEndUserInfo.ToString(), false)
                                        );

                                }
                                else
                                {
                                    // A description created for an existing product gets the
                                    // row's technical specs, as in CreateProductRecord, which also
                                    // sets DiscontinuedDate, which this path does not.
                                    isNewProduct = true;

                                    ProductDescription productDescription = new ProductDescription();
                                    productDescription.CreateDate = FileProcessDate;

                                    SetProductDescription(ref productDescription,
                                         isNewProduct,
                                        GlobalMethods.ReturnStringAsBoolean(rec.Authorized.ToString(), false),
                                        GlobalMethods.ReturnStringAsBoolean(rec.Discontinued.ToString(), false),
                                        GlobalMethods.ReturnStringAsBoolean(rec.SpecialOrder.ToString(), false),
                                        GlobalMethods.ReturnStringAsBoolean(rec.DropShip.ToString(), false),
                                        rec.CategoryCode,
                                        GlobalMethods.FormatStringForDatabase(rec.ImageUrl),
                                        rec.LongDescription,
                                        GlobalMethods.ReturnStringAsBoolean(rec.Refurbished.ToString(), false),
                                        rec.ShortDescription,
                                        GlobalMethods.FormatStringForDatabase(rec.TechnicalSpecs),
                                        GlobalMethods.FormatStringForDatabase(rec.Upc),
                                        GlobalMethods.ReturnStringAsBoolean(rec.VirtualProduct.ToString(), false),
                                        GlobalMethods.ReturnStringAsBoolean(rec.Returnable.ToString(), false),
                                        GlobalMethods.ReturnStringAsBoolean(rec.FreightException.ToString(), false),
                                        GlobalMethods.ReturnStringAsBoolean(rec.RequiresEndUserInfo.ToString(), false)
                                        );

                                     // Assigning the new description to the tracked product is
                                     // what makes SaveChanges insert it.
                                     p.ProductDescription = productDescription;
                                   }

                                var pdi = p.ProductDimension;
                                // Dimensions follow the same rule as descriptions: updated in
                                // place when present, otherwise created with the file date and
                                // attached to the product.
                                if (pdi != null)
                                {
                                    isNewProduct = false;
                                    SetProductDimensionData(ref pdi, isNewProduct, rec.Height, rec.Length, rec.ShipWeight, rec.Width);
                                }
                                else
                                {
                                    isNewProduct = true;
                                    ProductDimension productDimension = new ProductDimension();
                                    productDimension.CreateDate = FileProcessDate;
                                    SetProductDimensionData(ref productDimension, isNewProduct, rec.Height, rec.Length, rec.ShipWeight, rec.Width);
                                    p.ProductDimension = productDimension;
                                }
                            }
                            // Saves whichever branch ran; a throw here sends the row to the
                            // product error file, and none of that row's changes are kept.
                            dc.SaveChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        //Write the error record and continue
                        var errorRecord = new CsvIngramMicroPriceFile();
                        // Product error rows use the same CSV layout as price errors, filled in by
                        // CreateProductErrorRecord.
                        errorRecord = CreateProductErrorRecord(rec, GlobalMethods.FormatErrorMessage(ex));
                        ingramErrorRecords.Add(errorRecord);
                    }
                }

            }
            catch (Exception ex)
            {
                taskStatus = FeedTaskStatus.Failed;
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessIngramProductUpdates", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }


            finally
            {

                //Write ingramErrorRecords to a separate error file, if there is more than zero records, all recds are written
                TotalErrors = ingramErrorRecords.Count;
                if (TotalErrors > 0)
                {
                    // Written under the product error file name, so product and price failures end
                    // up in separate files.
                    ErrorFileCsvContext.Write(ingramErrorRecords, ErrorProductFileName, CsvIngramMicroPriceFile.FileDescription);
                    ReportStatus(0, TotalErrors.ToString() + " total Errors.  Error file : " + ErrorFullFilePath);
                }

                if(taskStatus == FeedTaskStatus.Unkown)
                {
                    taskStatus = (TotalErrors > 0) ? FeedTaskStatus.CompletedWithErrors : FeedTaskStatus.Completed;
                }
                ReportStatus(0,"Finished processing Ingram Micro Product updates.");

                ingramProductUpdates = null;
                mfgPartNoList = null;
                vendorSkuList = null;
                ingramErrorRecords = null;
            }
            return  taskStatus;
        }

        /// <summary>
        /// Builds an unsaved product graph for one row: the product, a description, a dimension and
        /// an inventory record, each dated with the file date. Nothing is added to a context here;
        /// callers attach the graph through a parent's Products collection, and all of it is
        /// inserted on that context's SaveChanges.
        /// </summary>
        private Product CreateProductRecord(spGetIngramMicroProductUpdates_Result rec)
        {
            var p = new Product();
            p.CreateDate = FileProcessDate;
            p.VendorId = FeedVendorId;

            SetProductData(ref p, true, rec.MfgName, rec.MfgPartNo,rec.VendorSku, rec.VendorNo);

            var pd = new ProductDescription();
            pd.CreateDate = FileProcessDate;

            // DiscontinuedDate is set only when the row's discontinued flag converts to true;
            // otherwise it is left unset.
            if (GlobalMethods.ReturnStringAsBoolean(rec.Discontinued.ToString(), false))
            {
                pd.DiscontinuedDate = FileProcessDate;
            }

            SetProductDescription(ref pd,
                true,
                GlobalMethods.ReturnStringAsBoolean(rec.Authorized.ToString(), false),
                GlobalMethods.ReturnStringAsBoolean(rec.Discontinued.ToString(), false),
                GlobalMethods.ReturnStringAsBoolean(rec.SpecialOrder.ToString(), false),
                GlobalMethods.ReturnStringAsBoolean(rec.DropShip.ToString(), false),
                rec.CategoryCode,
                GlobalMethods.FormatStringForDatabase(rec.ImageUrl),
                rec.LongDescription,
                GlobalMethods.ReturnStringAsBoolean(rec.Refurbished.ToString(), false),
                rec.ShortDescription,
                GlobalMethods.FormatStringForDatabase(rec.TechnicalSpecs),
                GlobalMethods.FormatStringForDatabase(rec.Upc),
                GlobalMethods.ReturnStringAsBoolean(rec.VirtualProduct.ToString(), false),
                GlobalMethods.ReturnStringAsBoolean(rec.Returnable.ToString(), false),
                GlobalMethods.ReturnStringAsBoolean(rec.FreightException.ToString(), false),
                GlobalMethods.ReturnStringAsBoolean(rec.RequiresEndUserInfo.ToString(), false)
                );

            p.ProductDescription = pd;


            var pdi = new ProductDimension();
            pdi.CreateDate = FileProcessDate;
            SetProductDimensionData(ref pdi, true, rec.Height, rec.Length, rec.ShipWeight, rec.Width);
            p.ProductDimension = pdi;

            var pi = new ProductInventory();
            pi.CreateDate = FileProcessDate;
            // New products get an inventory record built with 0 passed to SetProductInventoryData;
            // the update path never touches inventory.
            SetProductInventoryData(ref pi, true, 0);
            p.ProductInventory = pi;

            return p;
        }

        /// <summary>
        /// Hands the CSV path to a stored procedure that does the load and turns its result into a
        /// yes or no answer. Both failure routes report status, send an error email and set
        /// TaskStatus to Failed before returning false.
        /// </summary>
        private Boolean BulkInsertIngramMicroPriceRecords()
        {
            Boolean status = true;
            ReportStatus(0, "Beginning Bulk Ingram Micro Price Import");

            try
            {
                Int32? result;

                using (VaultDbContext dc = new VaultDbContext())
                {
                    ((IObjectContextAdapter)dc).ObjectContext.CommandTimeout = 900;
                    // Only null or -1 counts as failure below, so a result of 0, meaning no rows
                    // loaded, still lets both passes run.
                    result = dc.spBulkInsertIngramMicroPrice(this.FileCsvFullPath);
                }

                //result is the number of records imported, will be > 0 if data was loaded, or == -1 if there was an issue inserting the records
                if (result == null || result == -1)
                {
                    ReportStatus(0, "Error performing Bulk Ingram Micro Price Import");
                    Email.SendErrorEmail("VendorProcessor", TaskDescription + " BulkInsertIngramMicroPriceRecords", "Error performing  Bulk Ingram Micro Price Import.<br/><br />File Path: " + this.FileCsvFullPath);
                    this.TaskStatus = FeedTaskStatus.Failed;
                    status = false;
                }
            }
            catch (Exception ex)
            {
                ReportStatus(0, "Error performing  Bulk Ingram Micro Price Import: " + GlobalMethods.FormatErrorMessage(ex));
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " BulkInsertIngramMicroPriceRecords", "File Path: " + this.FileCsvFullPath);
                this.TaskStatus = FeedTaskStatus.Failed;
                status = false;
            }
            return  status;
        }

        /// <summary>
        /// Merges the two pass statuses with checks in this order: both Failed gives Failed; either
        /// Cancelled gives Cancelled; either CompletedWithErrors, or exactly one Failed, gives
        /// CompletedWithErrors; anything else gives Completed. Examples: products Failed and prices
        /// Completed gives CompletedWithErrors; products Cancelled and prices Failed gives
        /// Cancelled, because the cancel check comes before the single-failure check.
        /// </summary>
        private FeedTaskStatus OverallTaskStatus(FeedTaskStatus statusProcessProducts, FeedTaskStatus statusProcessPrices)
        {
            FeedTaskStatus overallStatus = FeedTaskStatus.Unkown;

            if (statusProcessProducts == FeedTaskStatus.Failed && statusProcessPrices == FeedTaskStatus.Failed)
            {
                //Failed if Product and Price process task failed
                overallStatus = FeedTaskStatus.Failed;
            }
            else if (statusProcessProducts == FeedTaskStatus.Cancelled || statusProcessPrices == FeedTaskStatus.Cancelled)
            {
                //Cancelled if either Product or Prices process task was cancelled
                overallStatus = FeedTaskStatus.Cancelled;
            }
            else if ((statusProcessProducts == FeedTaskStatus.CompletedWithErrors || statusProcessPrices == FeedTaskStatus.CompletedWithErrors)  
                || ((statusProcessProducts == FeedTaskStatus.Failed && statusProcessPrices != FeedTaskStatus.Failed ) || (statusProcessPrices == FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed)))

            {
                // Reached when one pass failed and the other did not, which counts as partial
                // success rather than failure.
                overallStatus = FeedTaskStatus.CompletedWithErrors;
            }
            else
            {
                // Reached when both passes Completed; an Unkown status would also land here.
                overallStatus = FeedTaskStatus.Completed;
            }

            return  overallStatus;
        }

        /// <summary>
        /// Maps a product row back to the file layout so the error CSV can be fixed and loaded
        /// again. A null Msrp or UnitCost is written as 0.
        /// </summary>
        private CsvIngramMicroPriceFile CreateProductErrorRecord(spGetIngramMicroProductUpdates_Result rec, String error)
        {
            return new CsvIngramMicroPriceFile()
            {
                alliance = rec.Alliance,
                authorized = rec.FileAuthorized,
                categoryCode = rec.FileCategoryCode,
                changeCode = rec.ChangeCode,
                classCode = rec.ClassCode,
                cpuCode = rec.CpuCode,
                desc1 = rec.Desc1,
                desc2 = rec.Desc2, 
                height = rec.Height,
                industryCode = rec.IndustryCode,
                inStock = rec.InStock,
                length = rec.Length,
                mediaCode = rec.MediaCode,
                mfgName = rec.MfgName,
                mfgPartNo = rec.MfgPartNo,
                msrp = rec.Msrp.HasValue ? rec.Msrp.Value : 0,
                rebateApplied = rec.RebateApplied,
                specialPrice = rec.SpecialPrice,
                status = rec.Status,
                unitCost = rec.UnitCost.HasValue ? rec.UnitCost.Value : 0,
                unitCostChanged = rec.UnitCostChanged,
                upcCode = rec.Upc,
                vendorPartNo = rec.VendorNo,
                vendorSku = rec.VendorSku,
                warehouseHasStock = rec.WarehouseHasStock,
                weight = rec.ShipWeight,
                width = rec.Width,
                processingError = error
            };
        }

        /// <summary>
        /// Builds the same CSV layout from a price row for the price error file; unlike the product
        /// version, Msrp and UnitCost are copied across as they are.
        /// </summary>
        private CsvIngramMicroPriceFile CreatePriceErrorRecord(spGetIngramMicroPriceUpdates_Result rec, String error)
        {
            return new CsvIngramMicroPriceFile()
            {
                alliance = rec.Alliance,
                authorized = rec.FileAuthorized,
                categoryCode = rec.FileCategoryCode,
                changeCode = rec.ChangeCode,
                classCode = rec.ClassCode,
                cpuCode = rec.CpuCode,
                desc1 = rec.Desc1,
                desc2 = rec.Desc2,
                height = rec.Height,
                industryCode = rec.IndustryCode,
                inStock = rec.InStock,
                length = rec.Length,
                mediaCode = rec.MediaCode,
                mfgName = rec.MfgName,
                mfgPartNo = rec.MfgPartNo,
                msrp = rec.Msrp,
                rebateApplied = rec.RebateApplied,
                specialPrice = rec.SpecialPrice,
                status = rec.Status,
                unitCost = rec.UnitCost,
                unitCostChanged = rec.UnitCostChanged,
                upcCode = rec.Upc,
                vendorPartNo = rec.VendorNo,
                vendorSku = rec.VendorSku,
                warehouseHasStock = rec.WarehouseHasStock,
                weight = rec.ShipWeight,
                width = rec.Width,
                processingError = error
            };
        }

        #endregion


    }
}
