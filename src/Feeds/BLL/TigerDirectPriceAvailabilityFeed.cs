/*
 * Loads one vendor price and availability CSV into the database, then applies it to vendor
 * categories, products and prices. DoWork gates on FileIsReadyToBeProcessed, and ProcessFile runs
 * a fixed sequence: parse the CSV with LINQtoCSV and write a separator-delimited bulk text file,
 * run the bulk insert stored procedure on that file, then run the category, product and price
 * steps. Each of those three steps reads its own stored procedure result set and saves it row by
 * row through ProductRepository. Each step returns a FeedTaskStatus, collects failed rows into an
 * error CSV instead of stopping, and polls Worker.CancellationPending between rows. The steps
 * share BaseFeed state such as FeedVendorId, FileProcessDate, TotalRecords, TotalErrors and
 * TaskStatus, and OverallTaskStatus folds the four step results into the final TaskStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

using System.IO;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using VaultIntegrationProcessor.Feeds.FileDefinitions;
using LINQtoCSV;

using VaultIntegrationProcessor.BLL;

namespace VaultIntegrationProcessor.Feeds.BLL
{
    /// <summary>
    /// Relies on BaseFeed for the file paths, CSV contexts, Worker, progress reporting and status
    /// members used below; the class declares no fields of its own.
    /// </summary>
    internal class TigerDirectPriceAvailabilityFeed : BaseFeed
    {
        /// <summary>
        /// TigerDirect Feed processor class constructor
        /// </summary>
 
        public TigerDirectPriceAvailabilityFeed()
        { }


        /// <summary>
        /// Performs the process for the TigerDirect Feed proecssor 
        /// </summary>
        ///
        public override void DoWork()
        {
            // When the file is not ready, nothing runs and TaskStatus is left as it was.
            if (FileIsReadyToBeProcessed())
            {
                ProcessFile();
            }
        }

        /// <summary>
        /// Each stage depends on the one before it. The bulk file must exist before the procedure
        /// can import it, and the category, product and price steps run only when the import
        /// returned Completed.
        /// </summary>
        public override void ProcessFile()
        {
            // Steps that never run keep Unkown, which OverallTaskStatus treats as neither failed,
            // cancelled nor with errors. Example: import Completed and categories Cancelled leaves
            // products and prices Unkown, and the combined result is Cancelled.
            FeedTaskStatus TigerDirectProductStatus = FeedTaskStatus.Unkown;
            FeedTaskStatus TigerDirectPriceStatus = FeedTaskStatus.Unkown;
            FeedTaskStatus TigerDirectProductCategoryStatus = FeedTaskStatus.Unkown;
            FeedTaskStatus TigerDirectBulkImportStatus = FeedTaskStatus.Unkown;

            // Create the bulk insert text file
            if (!CreateBulkInsertTigerDirectPriceAvailabilityFile())
            {
                // A false return means the bulk file builder has already reported and emailed the
                // cause. Returning here skips the import, all three update steps and FileCleanup.
                ReportStatus(0, "Creation of Tiger Direct Product file failed.  No records will be processed.");
                TaskStatus = FeedTaskStatus.Failed;
                return;
            }

            // Check for Cancellation
            if (Worker.CancellationPending)
            {
                // Checked once before the long-running import. After this point, cancellation is
                // seen only inside the row loops of the three update steps.
                ReportStatus(0, "Task cancelled.  No records were processed.");
                TaskStatus = FeedTaskStatus.Cancelled;
                return;
            }

            // Perform the bulk insert and set the status indicator to pass on the product and price processing
            TigerDirectBulkImportStatus = BulkInsertTigerDirectPriceAvailabilityRecords();
            // This message is reported whatever the import returned, including Failed.
            ReportStatus(0, "Bulk Tiger Direct Price Availability Import complete.");

            if (TigerDirectBulkImportStatus == FeedTaskStatus.Completed)
            {
                TigerDirectProductCategoryStatus = ProcessTigerDirectProductCategories();
                // A cancelled category step stops the product and price steps.
                if (TigerDirectProductCategoryStatus != FeedTaskStatus.Cancelled)
                {
                    // A cancelled product step does not stop the price step, which still runs and
                    // checks the pending flag before its first row.
                    TigerDirectProductStatus = ProcessTigerDirectProducts();
                    TigerDirectPriceStatus = ProcessTigerDirectPrices();
                }
            }

            // Determine the overall task status
            TaskStatus = OverallTaskStatus(TigerDirectBulkImportStatus, TigerDirectProductCategoryStatus, TigerDirectProductStatus, TigerDirectPriceStatus);

            // Runs only on paths that reach this point; the two early returns above skip it. The
            // value just written to TaskStatus replaces any Cancelled that a step set directly on
            // the shared property.
            FileCleanup();

            return;
        }

        /// <summary>
        /// Combines the four step statuses into one task status. The price step alone can never
        /// make the whole task Failed, but with another failed step it does.
        /// </summary>
        FeedTaskStatus OverallTaskStatus(FeedTaskStatus statusImportProducts, FeedTaskStatus statusProcessCategories, FeedTaskStatus statusProcessProducts, FeedTaskStatus statusProcessPrices)
        {
            // Branches are tested in the order Failed, Cancelled, CompletedWithErrors, Completed,
            // so a double failure outranks a cancellation. Example: categories Failed, products
            // Cancelled and prices Completed gives Cancelled, because only one step failed and the
            // cancellation test comes before the errors test.
            FeedTaskStatus overallStatus = FeedTaskStatus.Unkown;

            // The task fails outright when the import fails, or when any two update steps fail.
            // For example, import Completed, products Failed, categories Failed and prices
            // Completed gives Failed.
            if (statusImportProducts == FeedTaskStatus.Failed || (statusProcessProducts == FeedTaskStatus.Failed && statusProcessCategories == FeedTaskStatus.Failed)
                || (statusProcessPrices == FeedTaskStatus.Failed && (statusProcessProducts == FeedTaskStatus.Failed || statusProcessCategories == FeedTaskStatus.Failed)))
            {
                // The import status is checked only here. Any import value other than Failed
                // leaves the decision to the three update steps.
                overallStatus = FeedTaskStatus.Failed;
            }
            else if ((statusProcessProducts == FeedTaskStatus.Cancelled || statusProcessCategories == FeedTaskStatus.Cancelled || statusProcessPrices == FeedTaskStatus.Cancelled))
            {
                // Reached with at most one failed step. Example: products Failed and prices
                // Cancelled gives Cancelled rather than CompletedWithErrors.
                overallStatus = FeedTaskStatus.Cancelled;
            }
            else if (statusProcessProducts == FeedTaskStatus.CompletedWithErrors || statusProcessCategories == FeedTaskStatus.CompletedWithErrors || statusProcessPrices == FeedTaskStatus.CompletedWithErrors ||
                     (statusProcessProducts == FeedTaskStatus.Failed && statusProcessCategories != FeedTaskStatus.Failed && statusProcessPrices != FeedTaskStatus.Failed) ||
                     (statusProcessCategories == FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed && statusProcessPrices != FeedTaskStatus.Failed) ||
                     (statusProcessPrices == FeedTaskStatus.Failed && statusProcessCategories != FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed))
            {
                // Covers any step that finished with row errors, and the case of exactly one
                // failed step among the three. Example: import, categories and products Completed
                // with prices Failed gives CompletedWithErrors.
                overallStatus = FeedTaskStatus.CompletedWithErrors;
            }
            else
            {
                // Reached when no step is Failed, Cancelled or CompletedWithErrors; a step left
                // Unkown also counts toward this.
                overallStatus = FeedTaskStatus.Completed;
            }

            return overallStatus;
        }

        /// <summary>
        /// Applies Msrp and UnitCost from the price update procedure to ProductPrice rows, with one
        /// repository save per row. Row-level exceptions become error CSV records and the loop
        /// continues, so only a failure outside the loop, such as the procedure call itself, makes
        /// this step Failed.
        /// </summary>
        FeedTaskStatus ProcessTigerDirectPrices()
        {
            ReportStatus(0, "Processing TigerDirect Price updates.");

            // Unkown here means no outcome has been decided yet. The finally block turns it into
            // Completed or CompletedWithErrors, while a Cancelled or Failed set earlier is kept.
            FeedTaskStatus taskStatus = FeedTaskStatus.Unkown;

            List<CsvTigerDirectPriceAvailabilityFile> errorRecs = new List<CsvTigerDirectPriceAvailabilityFile>();

            List<spGetTigerDirectPriceUpdates_Result> resultSet; 

            try
            {
                resultSet = new List<spGetTigerDirectPriceUpdates_Result>(); 

                using (VaultDbContext vDb = new VaultDbContext())
                {
                    // The timeout is in seconds. The result set is fully materialized by ToList
                    // before the context is disposed, so the loop below runs without an open
                    // context.
                    vDb.Database.CommandTimeout = 900;
                    resultSet = vDb.spGetTigerDirectPriceUpdates(FeedVendorId).Distinct().ToList(); 
                }

                // Overwrites the shared TotalRecords that earlier steps set, so after this point
                // it holds the price row count.
                TotalRecords = resultSet.Count(); 
                
                ReportStatus(0, "Processing " + TotalRecords + " total Price updates.");

                int updateCounter = 0;

                foreach (spGetTigerDirectPriceUpdates_Result rec in resultSet)
                {
                    try
                    {
                        // The counter is incremented before the cancellation check, hence the
                        // minus one in the message. A cancel seen on the 5th row reports 4
                        // processed.
                        updateCounter++;

                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + (updateCounter - 1).ToString() + " Price updates were processed out of " + TotalRecords);
                            // Sets both the shared TaskStatus and the local result. The break
                            // skips the remaining rows but still runs the finally block, which
                            // keeps Cancelled.
                            TaskStatus = FeedTaskStatus.Cancelled;
                            taskStatus = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // Progress is reported at every 1000th row: 1000, 2000 and so on.
                        if (updateCounter % 1000 == 0)
                        {
                            ReportStatus(0, updateCounter.ToString() + " Price updates processed"); 
                        }

                        ProductPrice productPrice = null;

                        // A ProductPriceId from the procedure means a price row already exists,
                        // and it is loaded by that id. Otherwise a new Added row is built for
                        // rec.ProductId.
                        if (rec.ProductPriceId != null)
                        {
                            // Get the current product price by ProductId
                            using (VaultDataLayer.Models.ProductRepository vRepo = new VaultDataLayer.Models.ProductRepository())
                            {
                                productPrice = vRepo.GetProductPriceById((int)rec.ProductPriceId);
                            }
                        }
                        else 
                        {
                            // There is no current price so create a new one
                            productPrice = new ProductPrice();
                            // A new row gets both dates when it is created, so the modified block
                            // below leaves it untouched.
                            productPrice.ObjectState = VaultDbModel.ObjectState.Added;
                            productPrice.CreateDate = FileProcessDate;
                            productPrice.ModifyDate = FileProcessDate;
                            productPrice.ProductId = rec.ProductId;
                        }

                        bool priceChanged = false;

                        // Each field is copied only when it differs, and priceChanged records
                        // whether any copy happened.
                        if (productPrice.Msrp != rec.Msrp)
                        {
                            productPrice.Msrp = rec.Msrp;
                            priceChanged = true;
                        }

                        if (productPrice.UnitCost != rec.UnitCost)
                        {
                            productPrice.UnitCost = (decimal)rec.UnitCost;
                            priceChanged = true;
                        }

                        // Update the record if the price has changed
                        if (priceChanged && productPrice.ObjectState != ObjectState.Added)
                        {
                            // Only an existing row moves to Modified with a new ModifyDate. An
                            // Added row keeps Added, and an unchanged existing row keeps the state
                            // it was loaded with.
                            productPrice.ObjectState = ObjectState.Modified;
                            productPrice.ModifyDate = FileProcessDate;
                        }

                        using (VaultDataLayer.Models.ProductRepository vRepo = new VaultDataLayer.Models.ProductRepository())
                        {
                            // Called for every row, changed or not. A fresh repository is opened
                            // and disposed for each call, as with the lookup above.
                            vRepo.InsertOrUpdateProductPriceNew(productPrice);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one row, whether in the lookup, the cast or the save, is
                        // recorded with that row's data and the error text, and the loop moves on
                        // to the next row.
                        CsvTigerDirectPriceAvailabilityFile errorRec = new CsvTigerDirectPriceAvailabilityFile();

                        errorRec = CreateErrorRecord(rec, ex.FormatErrorMessage());

                        errorRecs.Add(errorRec);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only when something outside the per-row try fails, such as the procedure
                // call. The finally block still writes whatever row errors were collected before
                // the failure.
                taskStatus = FeedTaskStatus.Failed;

                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessTigerDirectPrices", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + ex.FormatErrorMessage());
            }
            finally
            {
                // TotalErrors is shared and overwritten by each step, so from here on it reflects
                // only this step's failures.
                TotalErrors = errorRecs.Count;

                if (TotalErrors > 0)
                {
                    // Error rows are written to ErrorPriceFileName using the same CSV description
                    // as the input file, with the error text in processingError.
                    ErrorFileCsvContext.Write(errorRecs, ErrorPriceFileName, CsvTigerDirectPriceAvailabilityFile.FileDescription);
                    ReportStatus(0, TotalErrors.ToString() + " total Errors.  Error file : " + ErrorFullFilePath);
                }

                // Example: 12 rows with 2 row errors and no cancel gives CompletedWithErrors; the
                // same run with no row errors gives Completed.
                if (taskStatus == FeedTaskStatus.Unkown)
                {
                    if (TotalErrors > 0)
                    {
                        taskStatus = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        taskStatus = FeedTaskStatus.Completed;
                    }
                }

                ReportStatus(0, "Finished processing Tiger Direct Price updates.");

                // Free the memory
                errorRecs = null;
                resultSet = null; 
            }

            return taskStatus;
        }

        /// <summary>
        /// Builds an error row from a price update result. Only sku, mpn, price and msrp come from
        /// the row; the other fields are blank, null or zero. Convert.ToDecimal turns a null cost
        /// or MSRP into 0.
        /// </summary>
        private CsvTigerDirectPriceAvailabilityFile CreateErrorRecord(spGetTigerDirectPriceUpdates_Result rec, string error)
        {
            return new CsvTigerDirectPriceAvailabilityFile()
            {
                sku = rec.VendorSku,
                edpNo = "",
                totalQuantity = 0,
                mpn = rec.MfgPartNo,
                shortDescription = null,
                description = null,
                mfrName = null,
                stock = null,
                maxOrderQuantity = 0,
                price = Convert.ToDecimal(rec.UnitCost),
                msrp = Convert.ToDecimal(rec.Msrp),
                refubish = null,
                productCategory = null,
                leadTime = 0,
                weight = 0,
                length = 0,
                width = 0,
                priceEndDate = "",
                processingError = error
            };
        }

        /// <summary>
        /// Performs the product updates for the TigerDirect feed
        /// </summary>
        FeedTaskStatus ProcessTigerDirectProducts()
        {
            // Builds or updates a ProductParent, its Product and the product's description,
            // dimension and inventory children from each product update row, then saves the whole
            // graph with one InsertOrUpdateProductParent call per row. Each child follows the same
            // pattern: create an Added record if it is missing, copy fields that differ, and mark
            // Modified with a new ModifyDate only for existing records that changed.
            ReportStatus(0, "Processing Tiger Direct Product updates.");

            FeedTaskStatus taskStatus = FeedTaskStatus.Unkown;

            List<CsvTigerDirectPriceAvailabilityFile> errorRecs = new List<CsvTigerDirectPriceAvailabilityFile>();

            List<spGetTigerDirectProductUpdates_Result> resultSet; 

            try
            {
                resultSet = new List<spGetTigerDirectProductUpdates_Result>(); 

                using (VaultDbContext vDb = new VaultDbContext())
                {
                    vDb.Database.CommandTimeout = 900;
                    // Unlike the price procedure, this one also takes FileProcessDate along with
                    // FeedVendorId.
                    resultSet = vDb.spGetTigerDirectProductUpdates(FeedVendorId, FileProcessDate).Distinct().ToList();
                }

                // Overwrites the shared TotalRecords with this step's row count.
                TotalRecords = resultSet.Count();
                
                ReportStatus(0, "Processing " + TotalRecords + " total Product updates.");

                int updateCounter = 0;

                foreach (spGetTigerDirectProductUpdates_Result rec in resultSet)
                {
                    try
                    {
                        updateCounter++;

                        if (Worker.CancellationPending)
                        {
                            // Same counting as the price step: a cancel seen on row n reports n -
                            // 1 rows processed.
                            ReportStatus(0, "Task cancelled.  Only " + (updateCounter - 1).ToString() + " Product updates were processed out of " + TotalRecords);
                            TaskStatus = FeedTaskStatus.Cancelled;
                            taskStatus = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // Progress is reported at every 200th row.
                        if (updateCounter % 200 == 0)
                        {
                            ReportStatus(0, updateCounter.ToString() + " Product updates processed");
                        }

                        ProductParent productParentRec = null;

                        // Get the parent product
                        using (VaultDataLayer.Models.ProductRepository vRepo = new VaultDataLayer.Models.ProductRepository())
                        {
                            // The parent is looked up by MfgPartNo as it arrives in the row, while
                            // a newly created parent below stores the part number upper-cased.
                            productParentRec = vRepo.GetProductParentByMfgPartNo(rec.MfgPartNo);
                        }

                        // If we don't find a parent product record
                        // then we need to create one.
                        if (productParentRec == null)
                        {
                            // A new parent records this feed's vendor in CreateVendorId, along
                            // with the file date.
                            productParentRec = new ProductParent();
                            productParentRec.ObjectState = ObjectState.Added;
                            productParentRec.CreateDate = FileProcessDate;
                            productParentRec.CreateVendorId = FeedVendorId;
                            productParentRec.MfgPartNo = rec.MfgPartNo.ToUpper();
                        }

                        Product productRec = null;

                        // The product is matched on vendor, SKU and part number within this
                        // parent's Products. SingleOrDefault throws when more than one product
                        // matches, and the per-row catch records that as an error.
                        productRec = productParentRec.Products
                                    .Where(p => p.VendorId == FeedVendorId && p.VendorSku == rec.VendorSku && p.MfgPartNo == rec.MfgPartNo)
                                    .SingleOrDefault();

                        // If the product doesn't exist create it
                        if (productRec == null)
                        {
                            // A new product starts Valid and is linked to the parent's Products
                            // collection rather than saved on its own.
                            productRec = new Product();

                            productRec.ObjectState = ObjectState.Added;
                            productRec.CreateDate = FileProcessDate;
                            productRec.ModifyDate = FileProcessDate;
                            productRec.Valid = true;
                            productRec.VendorId = FeedVendorId;
                            productRec.MfgPartNo = rec.MfgPartNo;
                            productRec.VendorSku = rec.VendorSku;

                            productParentRec.Products.Add(productRec);
                        }

                        bool productChanged = false;

                        // The name is compared and stored upper-cased, so a change of letter case
                        // alone in the feed does not count as a change. A null MfgName throws at
                        // ToUpper, and the row goes to the error file.
                        if (productRec.MfgName != rec.MfgName.ToUpper())
                        {
                            productRec.MfgName = rec.MfgName.ToUpper();
                            productChanged = true;
                        }

                        // Set the change indicator
                        if (productChanged && productRec.ObjectState != ObjectState.Added)
                        {
                            productRec.ObjectState = ObjectState.Modified;
                            productRec.ModifyDate = FileProcessDate;
                        }

                        // Update the Product Description record
                        ProductDescription productDesc = null;

                        // The description, dimension and inventory records are reached through the
                        // product's navigation properties. When one is missing, a new Added record
                        // is attached to the product so the single parent save includes it.
                        productDesc = productRec.ProductDescription;

                        if (productDesc == null)
                        {
                            productDesc = new ProductDescription();

                            productDesc.ObjectState = ObjectState.Added;
                            productDesc.CreateDate = FileProcessDate;
                            // New descriptions are stamped with user 0 for both create and modify,
                            // and updates further down also reset ModifyUser to 0.
                            productDesc.CreateUser = 0;
                            productDesc.ModifyDate = FileProcessDate;
                            productDesc.ModifyUser = 0;

                            productRec.ProductDescription = productDesc;
                        }

                        bool descriptionChanged = false;

                        // Each comparison uses the same conversion as the assignment, so a value
                        // that converts to what is already stored is not a change.
                        // ShortDescription, LongDescription and CategoryCode are compared and
                        // stored unconverted.
                        if (productDesc.Upc != rec.Upc.ToStringForDatabase())
                        {
                            productDesc.Upc = rec.Upc.ToStringForDatabase();
                            descriptionChanged = true;
                        }
                        if (productDesc.ShortDescription != rec.ShortDescription)
                        {
                            productDesc.ShortDescription = rec.ShortDescription;
                            descriptionChanged = true;
                        }
                        if (productDesc.LongDescription != rec.LongDescription)
                        {
                            productDesc.LongDescription = rec.LongDescription;
                            descriptionChanged = true;
                        }
                        if (productDesc.TechnicalSpecs != rec.TechnicalSpecs.ToStringForDatabase())
                        {
                            productDesc.TechnicalSpecs = rec.TechnicalSpecs.ToStringForDatabase();
                            descriptionChanged = true;
                        }
                        if (productDesc.ImageUrl != rec.ImageUrl.ToStringForDatabase())
                        {
                            productDesc.ImageUrl = rec.ImageUrl.ToStringForDatabase();
                            descriptionChanged = true;
                        }
                        if (productDesc.CategoryCode != rec.CategoryCode)
                        {
                            productDesc.CategoryCode = rec.CategoryCode;
                            descriptionChanged = true;
                        }
                        if (productDesc.VirtualProduct != rec.VirtualProduct.ToBoolean())
                        {
                            productDesc.VirtualProduct = rec.VirtualProduct.ToBoolean();
                            descriptionChanged = true;
                        }
                        if (productDesc.DropShip != rec.DropShip.ToBoolean())
                        {
                            productDesc.DropShip = rec.DropShip.ToBoolean();
                            descriptionChanged = true;
                        }
                        if (productDesc.Refurbished != rec.Refurbished.ToBoolean())
                        {
                            productDesc.Refurbished = rec.Refurbished.ToBoolean();
                            descriptionChanged = true;
                        }
                        if (productDesc.Authorized != rec.Authorized.ToBoolean())
                        {
                            productDesc.Authorized = rec.Authorized.ToBoolean();
                            descriptionChanged = true;
                        }
                        // The discontinued date is touched only when the flag itself flips. A
                        // product that stays discontinued across runs keeps the date of the run
                        // that first set the flag.
                        if (productDesc.Discontinued != rec.Discontinued.ToBoolean())
                        {
                            productDesc.Discontinued = rec.Discontinued.ToBoolean();
                            descriptionChanged = true;

                            // Update the discontinued date
                            if (rec.Discontinued.ToBoolean())
                            {
                                // On a flip to discontinued, the date becomes FileProcessDate, so
                                // a product discontinued in this run gets this run's file date.
                                if (productDesc.DiscontinuedDate == null || ((DateTime)productDesc.DiscontinuedDate) != FileProcessDate)
                                {
                                    productDesc.DiscontinuedDate = FileProcessDate;
                                    descriptionChanged = true;
                                }
                            }
                            else
                            {
                                // Clear the date if the item is active
                                // The discontinue flag should never be reversed however.  Its here just for completeness
                                if (productDesc.DiscontinuedDate != null)
                                {
                                    productDesc.DiscontinuedDate = null;
                                    descriptionChanged = true; 
                                }
                            }
                        }
                        if (productDesc.SpecialOrder != rec.SpecialOrder.ToBoolean())
                        {
                            productDesc.SpecialOrder = rec.SpecialOrder.ToBoolean();
                            descriptionChanged = true;
                        }
                        if (productDesc.Returnable != rec.Returnable.ToBoolean())
                        {
                            productDesc.Returnable = rec.Returnable.ToBoolean();
                            descriptionChanged = true;
                        }
                        if (productDesc.FreightException != rec.FreightException.ToBoolean())
                        {
                            productDesc.FreightException = rec.FreightException.ToBoolean();
                            descriptionChanged = true;
                        }
                        if (productDesc.RequiresEndUserInfo != rec.RequiresEndUserInfo.ToBoolean())
                        {
                            productDesc.RequiresEndUserInfo = rec.RequiresEndUserInfo.ToBoolean();
                            descriptionChanged = true;
                        }

                        // Update the change indicator and the modify fields
                        if (descriptionChanged && productDesc.ObjectState != ObjectState.Added)
                        {
                            productDesc.ObjectState = ObjectState.Modified;
                            productDesc.ModifyDate = FileProcessDate;
                            productDesc.ModifyUser = 0;
                        }

                        //===========================================================
                        // Dimension Updates 
                        //===========================================================
                        ProductDimension productDimension = null;

                        // Length, Width, Height and ShipWeight are copied without conversion, so
                        // any difference in value counts as a change.
                        productDimension = productRec.ProductDimension;

                        if (productDimension == null)
                        {
                            productDimension = new ProductDimension();

                            productDimension.ObjectState = ObjectState.Added;
                            productDimension.CreateDate = FileProcessDate;
                            productDimension.ModifyDate = FileProcessDate;

                            productRec.ProductDimension = productDimension;
                        }

                        bool dimensionChanged = false;

                        if (productDimension.Length != rec.Length)
                        {
                            productDimension.Length = rec.Length;
                            dimensionChanged = true;
                        }

                        if (productDimension.Width != rec.Width)
                        {
                            productDimension.Width = rec.Width;
                            dimensionChanged = true;
                        }

                        if (productDimension.Height != rec.Height)
                        {
                            productDimension.Height = rec.Height;
                            dimensionChanged = true;
                        }

                        if (productDimension.ShipWeight != rec.ShipWeight)
                        {
                            productDimension.ShipWeight = rec.ShipWeight;
                            dimensionChanged = true;
                        }

                        // Update the change indicator and the modify fields
                        if (dimensionChanged && productDimension.ObjectState != ObjectState.Added)
                        {
                            productDimension.ObjectState = ObjectState.Modified;
                            productDimension.ModifyDate = FileProcessDate;
                        }

                        //===========================================================
                        // Inventory Updates 
                        //===========================================================
                        ProductInventory productInventory = null;

                        productInventory = productRec.ProductInventory;

                        if (productInventory == null)
                        {
                            productInventory = new ProductInventory();

                            productInventory.ObjectState = ObjectState.Added;
                            productInventory.CreateDate = FileProcessDate;
                            productInventory.ModifyDate = FileProcessDate;

                            productRec.ProductInventory = productInventory;
                        }

                        bool inventoryChanged = false;

                        // The quantity is compared as it arrives from the procedure but stored
                        // through an int cast.
                        if (productInventory.QtyAvailable != rec.QtyAvail)
                        {
                            productInventory.QtyAvailable = (int)rec.QtyAvail;
                            inventoryChanged = true;
                        }
                        
                        // Update the change indicator and the modify fields
                        if (inventoryChanged && productInventory.ObjectState != ObjectState.Added)
                        {
                            productInventory.ObjectState = ObjectState.Modified;
                            productInventory.ModifyDate = FileProcessDate;
                        }

                        // Save the Product (Any of the records); child records will also be updated accordingly
                        try
                        {
                            // The save has its own catch so that a save failure is recorded the
                            // same way as a failure earlier in the row; both paths build the same
                            // error row.
                            using (VaultDataLayer.Models.ProductRepository vRepo = new VaultDataLayer.Models.ProductRepository())
                            {
                                vRepo.InsertOrUpdateProductParent(productParentRec);
                            }
                        }
                        catch (Exception ex)
                        {
                            CsvTigerDirectPriceAvailabilityFile errorRec = new CsvTigerDirectPriceAvailabilityFile();

                            errorRec = CreateErrorRecord(rec, ex.FormatErrorMessage());

                            errorRecs.Add(errorRec);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures before the save land here, such as a duplicate product match or
                        // a null manufacturer name.
                        CsvTigerDirectPriceAvailabilityFile errorRec = new CsvTigerDirectPriceAvailabilityFile();

                        errorRec = CreateErrorRecord(rec, ex.FormatErrorMessage());

                        errorRecs.Add(errorRec);
                    }
                }
            }
            catch (Exception ex)
            {
                taskStatus = FeedTaskStatus.Failed;

                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessTigerDirectProducts", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + ex.FormatErrorMessage());
            }
            finally
            {
                // Overwrites the shared TotalErrors with this step's failure count.
                TotalErrors = errorRecs.Count;

                if (TotalErrors > 0)
                {
                    // Written to ErrorProductFileName, separate from the price step's error file.
                    ErrorFileCsvContext.Write(errorRecs, ErrorProductFileName, CsvTigerDirectPriceAvailabilityFile.FileDescription);
                    ReportStatus(0, TotalErrors.ToString() + " total Errors.  Error file : " + ErrorFullFilePath);
                }

                if (taskStatus == FeedTaskStatus.Unkown)
                {
                    if (TotalErrors > 0)
                    {
                        taskStatus = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        taskStatus = FeedTaskStatus.Completed;
                    }
                }

                ReportStatus(0, "Finished processing Tiger Direct Product updates.");

                // Free the memory
                errorRecs = null;
                resultSet = null; 
            }

            return taskStatus;
        }

        /// <summary>
        /// Builds an error row from a product update result, filling quantity, descriptions,
        /// manufacturer, category, prices and dimensions from the row, while fields the result does
        /// not supply stay blank or zero.
        /// </summary>
        private CsvTigerDirectPriceAvailabilityFile CreateErrorRecord(spGetTigerDirectProductUpdates_Result rec, string error)
        {

            return new CsvTigerDirectPriceAvailabilityFile()
            {
                sku = rec.VendorSku,
                edpNo = "",
                totalQuantity = Convert.ToInt32(rec.QtyAvail),
                mpn = rec.MfgPartNo,
                shortDescription = rec.ShortDescription,
                description = rec.LongDescription,
                mfrName = rec.MfgName,
                stock = string.Empty,
                maxOrderQuantity = 0,
                price = Convert.ToDecimal(rec.UnitCost),
                msrp = Convert.ToDecimal(rec.Msrp),
                refubish = rec.Refurbished.ToString(),
                productCategory = rec.CategoryCode,
                leadTime = 0,
                weight = rec.ShipWeight,
                length = rec.Length,
                width = rec.Width,
                priceEndDate = "",
                processingError = error
            };
        }


        /// <summary>
        /// Performs the product category updates for the TigerDirect feed
        /// </summary>
        FeedTaskStatus ProcessTigerDirectProductCategories()
        {
            // Splits each vendor category code from the category update procedure into up to three
            // description levels, then inserts or updates the matching VendorProductCategory.
            // Unlike the other two steps, its result set is not passed through Distinct, and
            // failed rows are counted with blank error records.
            ReportStatus(0, "Processing Tiger Direct Product Category updates.");

            FeedTaskStatus taskStatus = FeedTaskStatus.Unkown;

            List<CsvVendorProductCategoryErrorFile> errorRecs = 
                new List<CsvVendorProductCategoryErrorFile>();

            List<spGetTigerDirectProductCategoryUpdates_Result> resultSet;

            try
            {
                resultSet = new List<spGetTigerDirectProductCategoryUpdates_Result>();

                using (VaultDbContext vDb = new VaultDbContext())
                {
                    vDb.Database.CommandTimeout = 900;
                    // Same 900-second timeout, and the rows are materialized before the context
                    // closes.
                    resultSet = vDb.spGetTigerDirectProductCategoryUpdates(FeedVendorId).ToList();
                }

                TotalRecords = resultSet.Count();

                ReportStatus(0, "Processing " + TotalRecords + " total Product Category updates.");

                int updateCounter = 0;

                foreach (spGetTigerDirectProductCategoryUpdates_Result rec in resultSet)
                {
                    try
                    {
                        updateCounter++;

                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + (updateCounter - 1).ToString() + " Product Category updates were processed out of " + TotalRecords);
                            TaskStatus = FeedTaskStatus.Cancelled;
                            taskStatus = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // Progress is reported at every 500th row.
                        if (updateCounter % 500 == 0)
                        {
                            ReportStatus(0, updateCounter.ToString() + " Product Category updates processed");
                        }

                        //------------------------------------------------
                        // Split the categories up into Level 1 / 2 / 3
                        //------------------------------------------------
                        string[] catArray = rec.CategoryCode.Split(new char[] { '\\' });

                        // Levels come from the code split on backslashes and trimmed. Example:
                        // "Computers \ Storage \ Drives \ SSD" gives Computers, Storage and
                        // "Drives SSD", and a fifth segment or later is dropped. A code with no
                        // backslash fills only level 1 and leaves the other two null, since Split
                        // always returns at least one element. A null CategoryCode throws at Split
                        // and counts as a row error.
                        string categoryLevel1 = null;
                        string categoryLevel2 = null;
                        string categoryLevel3 = null;

                        if (catArray.Length >= 1)
                        {
                            categoryLevel1 = catArray[0].Trim();
                        }

                        if (catArray.Length >= 2)
                        {
                            categoryLevel2 = catArray[1].Trim();
                        }

                        if (catArray.Length >= 3)
                        {
                            categoryLevel3 = catArray[2].Trim();
                        }

                        if (catArray.Length >= 4)
                        {
                            // Joins the fourth segment onto level 3 with a space, since only three
                            // level description fields exist on the record.
                            categoryLevel3 = categoryLevel3 + ' ' + catArray[3].Trim();
                        }

                        //------------------------------------------------
                        // Product Category exists - Update it
                        //------------------------------------------------
                        VendorProductCategory productCategoryRec = null;

                        // An existing ProductCategoryId from the procedure means the record is
                        // loaded by id. Otherwise a new Added record is built for this vendor with
                        // Export set to true.
                        if (rec.ProductCategoryId != null)
                        {
                            // Get the current vendor product category by ProductCategoryId
                            using (VaultDataLayer.Models.ProductRepository productRepo = new VaultDataLayer.Models.ProductRepository())
                            {
                                productCategoryRec = productRepo.GetVendorProductCategory((int)rec.ProductCategoryId);
                            }
                        }
                        else
                        {
                            //------------------------------------------------
                            // Product Category does not exist - Create it
                            //------------------------------------------------
                            productCategoryRec = new VendorProductCategory();
                            productCategoryRec.ObjectState = ObjectState.Added;
                            productCategoryRec.CreateDate = FileProcessDate;
                            productCategoryRec.ModifyDate = FileProcessDate;
                            productCategoryRec.VendorId = FeedVendorId;
                            productCategoryRec.Export = true;
                        }

                        //----------------------------------------------------
                        // Compare and update as neccessary
                        //----------------------------------------------------
                        if (productCategoryRec != null)
                        {
                            // This block runs only when a record was found or built. If the id
                            // lookup yields null, the row is neither saved nor counted as an
                            // error.
                            bool categoryChanged = false;

                            if (productCategoryRec.Code != rec.CategoryCode)
                            {
                                productCategoryRec.Code = rec.CategoryCode;
                                categoryChanged = true;
                            }
                            // The levels pass through ToStringForDatabase on both sides of the
                            // comparison, as in the product step, so the stored and the new value
                            // are compared in the same form.
                            if (productCategoryRec.LevelOneDescription != categoryLevel1.ToStringForDatabase())
                            {
                                productCategoryRec.LevelOneDescription = categoryLevel1.ToStringForDatabase();
                                categoryChanged = true;
                            }
                            if (productCategoryRec.LevelTwoDescription != categoryLevel2.ToStringForDatabase())
                            {
                                productCategoryRec.LevelTwoDescription = categoryLevel2.ToStringForDatabase();
                                categoryChanged = true;
                            }
                            if (productCategoryRec.LevelThreeDescription != categoryLevel3.ToStringForDatabase())
                            {
                                productCategoryRec.LevelThreeDescription = categoryLevel3.ToStringForDatabase();
                                categoryChanged = true;
                            }

                            if (categoryChanged && productCategoryRec.ObjectState != ObjectState.Added)
                            {
                                productCategoryRec.ObjectState = ObjectState.Modified;
                                productCategoryRec.ModifyDate = FileProcessDate;
                            }

                            try
                            {
                                using (VaultDataLayer.Models.ProductRepository vRepo = new VaultDataLayer.Models.ProductRepository())
                                {
                                    vRepo.InsertOrUpdateVendorProductCategory(productCategoryRec);
                                }
                            }
                            catch (Exception)
                            {
                                // Each failure adds one blank error record. Only the count matters
                                // here, driving TotalErrors and the CompletedWithErrors result.
                                CsvVendorProductCategoryErrorFile errorRec = new CsvVendorProductCategoryErrorFile();

                                errorRecs.Add(errorRec);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Ignore the error - just note it and continue on
                        CsvVendorProductCategoryErrorFile errorRec = new CsvVendorProductCategoryErrorFile();
                        errorRecs.Add(errorRec);
                    }
                }

                // Free up some memory
                resultSet = null;
            }
            catch (Exception ex)
            {
                // Reached only when something outside the per-row try fails, such as the procedure
                // call. The step then returns Failed while still writing any row errors collected
                // so far.
                taskStatus = FeedTaskStatus.Failed;

                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessTigerDirectProductCategories", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + ex.FormatErrorMessage());
            }
            finally
            {
                TotalErrors = errorRecs.Count;

                if (TotalErrors > 0)
                {
                    // Written to ErrorProductCategoryFileName, separate from the other steps'
                    // error files.
                    ErrorFileCsvContext.Write(errorRecs, ErrorProductCategoryFileName, CsvTigerDirectPriceAvailabilityFile.FileDescription);
                    ReportStatus(0, TotalErrors.ToString() + " total Errors.  Error file : " + ErrorFullFilePath);
                }

                if (taskStatus == FeedTaskStatus.Unkown)
                {
                    if (TotalErrors > 0)
                    {
                        taskStatus = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        taskStatus = FeedTaskStatus.Completed;
                    }
                }

                ReportStatus(0, "Finished processing Tiger Direct Product Category updates.");

                // Free the memory
                errorRecs = null;
                resultSet = null; 
            }

            return taskStatus;
        }

        /// <summary>
        /// Performs the bulk import of the TigerDirect price availability records
        /// </summary>
        FeedTaskStatus BulkInsertTigerDirectPriceAvailabilityRecords()
        {
            // Runs the bulk insert procedure on the text file written by the builder and turns its
            // first returned value into a status.
            FeedTaskStatus taskStatus = FeedTaskStatus.Unkown;

            ReportStatus(0, "Beginning TigerDirect Price Availability record import");

            try
            {
                int? importResult;

                using (VaultDbContext vDb = new VaultDbContext())
                {
                    vDb.Database.CommandTimeout = 900;
                    // FirstOrDefault yields null when the procedure returns no row.
                    importResult = vDb.spBulkInsertTigerDirectPriceAvailability(FileBulkImportFullPath).FirstOrDefault();
                }

                // A missing result or -1 is treated as failure; any other value, 0 included,
                // counts as success.
                if (importResult == null || importResult == -1)
                {
                    ReportStatus(0, "Error performing Tiger Direct Price Availability record Import.  No records will be processed.");
                    Email.SendErrorEmail("VendorProcessor", TaskDescription + " BulkInsertTigerDirectPriceAvailabilityRecords", "Error performing Tiger Direct Price Availability record import.<br/><br />File Path: " + FileCsvFullPath);
                    taskStatus = FeedTaskStatus.Failed;
                }
            }
            catch (Exception ex)
            {
                ReportStatus(0, "Error performing Bulk Tiger Direct Price Availability record import: " + ex.FormatErrorMessage());
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " BulkInsertTigerDirectPriceAvailabilityRecords", "File Path: " + FileCsvFullPath);
                taskStatus = FeedTaskStatus.Failed;
            }
            finally
            {
                // Any path that did not set Failed ends as Completed, so this method never returns
                // Unkown.
                if (taskStatus == FeedTaskStatus.Unkown)
                {
                    taskStatus = FeedTaskStatus.Completed;
                }
            }

            return taskStatus;
        }

        /// <summary>
        /// Reads the TigerDirect price availability file and writes the bulk import text file
        /// </summary>
        bool CreateBulkInsertTigerDirectPriceAvailabilityFile()
        {
            // Parses the CSV at FileCsvFullPath with LINQtoCSV and rewrites every record as one
            // separator-delimited line at FileBulkImportFullPath. On any error it reports and
            // emails the cause, sets TaskStatus to Failed and returns false.
            bool fileCreated = true;

            try
            {
                // FileCsvDescription and FileCsvContext are stored on the shared base state, not
                // in locals, and the same description later drives the output separator.
                FileCsvDescription = CsvTigerDirectPriceAvailabilityFile.FileDescription;
                FileCsvContext = new CsvContext();

                IEnumerable<CsvTigerDirectPriceAvailabilityFile> fileRecs =
                    FileCsvContext.Read<CsvTigerDirectPriceAvailabilityFile>(FileCsvFullPath, FileCsvDescription);

                // LINQtoCSV reads lazily, so Count() parses the whole file once and the loop below
                // parses it again. Data errors can therefore surface in either place and reach the
                // catch blocks.
                TotalRecords = fileRecs.Count();

                ReportStatus(0, "Creating bulk import text file for " + TotalRecords + " records");

                int recordCounter = 0;

                StringBuilder bulkFileText = new StringBuilder();

                // The bulk file uses the same separator character as the input file.
                string separator = FileCsvDescription.SeparatorChar.ToString();

                foreach (CsvTigerDirectPriceAvailabilityFile rec in fileRecs)
                {
                    recordCounter++;

                    if (recordCounter != 0)
                    {
                        // Twenty fields are written in a fixed order, with the separator after
                        // each field except the last. A null field becomes empty text because
                        // string concatenation treats null as empty. Example with separator '|':
                        // sku A1, an empty edpNo and quantity 5 start the line as A1||5|.
                        bulkFileText.Append(rec.sku + separator);
                        bulkFileText.Append(rec.edpNo + separator);
                        bulkFileText.Append(rec.totalQuantity + separator);
                        bulkFileText.Append(rec.mpn + separator);
                        bulkFileText.Append(rec.shortDescription + separator);
                        bulkFileText.Append(rec.description + separator);
                        bulkFileText.Append(rec.mfrName + separator);
                        bulkFileText.Append(rec.stock + separator);
                        bulkFileText.Append(rec.maxOrderQuantity + separator);
                        bulkFileText.Append(rec.price + separator);
                        bulkFileText.Append(rec.status + separator);
                        bulkFileText.Append(rec.msrp + separator);
                        bulkFileText.Append(rec.refubish + separator);
                        bulkFileText.Append(rec.productCategory + separator);
                        bulkFileText.Append(rec.leadTime + separator);
                        bulkFileText.Append(rec.weight + separator);
                        bulkFileText.Append(rec.length + separator);
                        bulkFileText.Append(rec.width + separator);
                        bulkFileText.Append(rec.depth + separator);
                        bulkFileText.Append(rec.priceEndDate);
                        // Each record ends with the platform newline written by AppendLine.
                        bulkFileText.AppendLine();
                    }
                }

                // The whole text is built in memory and then written in one go. StreamWriter with
                // a path creates the file or overwrites an existing one.
                using (StreamWriter bulkFile = new StreamWriter(FileBulkImportFullPath))
                {
                    bulkFile.Write(bulkFileText.ToString());
                }
            }
            catch (AggregatedException ae)
            {
                string errorMessages = string.Empty;

                // LINQtoCSV collects the individual data errors in the exception's Data under
                // InnerExceptionsList. Each one is reported and joined with <br /> for the HTML
                // email body.
                List<Exception> innerExceptionsList = (List<Exception>)ae.Data["InnerExceptionsList"];

                ReportStatus(0, "File failed to parse due to the following data issues: ");

                foreach (Exception e in innerExceptionsList)
                {
                    errorMessages = errorMessages + e.FormatErrorMessage() + "<br />";
                    ReportStatus(0, "Error: " + e.FormatErrorMessage());
                }

                Email.SendErrorEmail(ae, "VendorProcessor", TaskDescription + " - CreateBulkInsertTigerDirectPriceAvailabilityFile", "An error occurred while reading the file. " + errorMessages);

                // Both failure paths set TaskStatus and return false, and ProcessFile then sets
                // Failed again and stops.
                TaskStatus = FeedTaskStatus.Failed;
                fileCreated = false;
            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - CreateBulkInsertTigerDirectPriceAvailabilityFile", "An error occurred while processing the file.");
                ReportStatus(0, "Error: " + ex.FormatErrorMessage());

                TaskStatus = FeedTaskStatus.Failed;
                fileCreated = false;
            }

            // True only when the file was written without an exception.
            return fileCreated;
        }
    }


}
