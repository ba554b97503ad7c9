/*
 * Loads a D&H price and availability CSV into the Vault database through a bulk-insert stored
 * procedure, then applies the changes in two passes: a product pass for products, descriptions,
 * dimensions and inventory, then a price pass. ProcessFile stops before either pass if the bulk
 * import fails; otherwise it runs products then prices and merges their two statuses into
 * TaskStatus. Each pass reads its change set from a stored procedure into memory, then handles
 * each row in its own VaultDbContext, so a failing row goes to a CSV error file and the pass moves
 * on. Both passes check Worker.CancellationPending before each row and report progress every 1000
 * rows. TotalRecords and TotalErrors are base-class counters that each pass overwrites, so after a
 * full run they hold the price pass's counts.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using VaultDbModel;
using VaultIntegrationProcessor.BLL;
using VaultIntegrationProcessor.Feeds.FileDefinitions;
using Calvino.EnterpriseLibrary;
using System.Data.Entity.Infrastructure;

namespace VaultIntegrationProcessor.Feeds.BLL
{
    class DAndHPriceAvailabilityFeed:BaseFeed
    {
        public DAndHPriceAvailabilityFeed() { }

        /// <summary>
        /// Runs ProcessFile only when the base class reports the file as ready; otherwise the call
        /// does nothing.
        /// </summary>
        public override void DoWork()
        {
            if (FileIsReadyToBeProcessed())
            {
                ProcessFile();
            }
        }

        public override void ProcessFile()
        {
            FeedTaskStatus statusProcessProducts = FeedTaskStatus.Unkown;
            FeedTaskStatus statusProcessPrices = FeedTaskStatus.Unkown;

            // A failed bulk import returns early, so neither pass runs and FileCleanup is skipped
            // for this file.
            if (!BulkInsertDAndHPriceAvailabilityFile())
            {
                ReportStatus(0, "Bulk D&H Price Availability Import failed.  No records will be processed");
                TaskStatus = FeedTaskStatus.Failed;
                return;
            }

            // Products run first, so any products this pass inserts are already saved when the
            // price procedure is queried in the next call.
            statusProcessProducts = ProcessDAndHProducts();
            statusProcessPrices = ProcessDAndHPrices();

            // The two-argument overload combines the pass results; FileCleanup runs after it
            // whatever that status is.
            TaskStatus = OverallTaskStatus(statusProcessProducts, statusProcessPrices);
            FileCleanup();
        }

        /// <summary>
        /// Combines the two pass results. Cancelled wins over everything else, then both passes
        /// Failed gives Failed. If exactly one pass Failed, or either had row errors, the result is
        /// CompletedWithErrors. Any other combination falls through to Completed.
        /// </summary>
        private FeedTaskStatus OverallTaskStatus(FeedTaskStatus statusProcessProducts,FeedTaskStatus statusProcessPrices)
        {
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            // Example: products Cancelled and prices Failed gives Cancelled, because this check
            // comes before the Failed checks.
            if (statusProcessProducts == FeedTaskStatus.Cancelled || statusProcessPrices == FeedTaskStatus.Cancelled) { status = FeedTaskStatus.Cancelled; }

            else if (statusProcessProducts == FeedTaskStatus.Failed && statusProcessPrices == FeedTaskStatus.Failed) { status = FeedTaskStatus.Failed; }

            else if (statusProcessProducts == FeedTaskStatus.CompletedWithErrors || statusProcessPrices == FeedTaskStatus.CompletedWithErrors ||
                     (statusProcessProducts == FeedTaskStatus.Failed && statusProcessPrices != FeedTaskStatus.Failed) ||
                     (statusProcessPrices == FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed))
            {
                status = FeedTaskStatus.CompletedWithErrors;
            }

            else { status = FeedTaskStatus.Completed; }

            return status;
        }
    
        /// <summary>
        /// Returns Cancelled, Failed, CompletedWithErrors or Completed for the price pass. Failed
        /// comes only from an exception outside the per-row handling, such as the update query
        /// failing; single bad rows only add to the error file.
        /// </summary>
        private FeedTaskStatus ProcessDAndHPrices()
        {
            ReportStatus(0, "Processing D&H Price updates.");
            FeedTaskStatus status = FeedTaskStatus.Unkown;
            List<CsvDAndHPriceAvailability> errors = new List<CsvDAndHPriceAvailability>();

            try
            {
                List<spGetDAndHPriceUpdates_Result> priceUpdates = new List<spGetDAndHPriceUpdates_Result>();

                using (var context = new VaultDbContext())
                {
                    ((IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900; //this query tends ot get a timeout in staging; default timeout is 30seconds increasing it to 900seconds = 15 minutes
                    // ToList reads the whole result before the context is disposed, so the loop
                    // below works on an in-memory list and opens a fresh context per row.
                    priceUpdates = context.spGetDAndHPriceUpdates(FeedVendorId).ToList();
                }

                TotalRecords = priceUpdates.Count();

                ReportStatus(0, "Processing " + TotalRecords + " total Price updates.");

                int index = 0;
                foreach (var rec in priceUpdates)
                {
                    bool isNewProductPrice = false;
                    try
                    {
                        // index counts from 1 and is raised before the cancellation check, so
                        // index - 1 is the number of rows finished when cancellation is seen.
                        index++;
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + (index - 1) + " Price updates were processed out of " + TotalRecords);
                            TaskStatus = FeedTaskStatus.Cancelled;
                            // Unlike the product pass, this pass also sets TaskStatus at once;
                            // ProcessFile later replaces it with the combined status.
                            status = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // With index counting from 1, progress is reported after rows 1000, 2000
                        // and so on.
                        if (index % 1000 == 0)
                        {
                            ReportStatus(0, index + " Price updates processed");
                        }

                        // A new context per row keeps a row whose SaveChanges fails from leaving
                        // pending changes that the next row would try to save again.
                        using (var context = new VaultDbContext())
                        {
                            // Rows without a ProductPriceId get a new price attached to their
                            // product; rows with one update the existing price. The two checks are
                            // exclusive, so exactly one branch runs per row.
                            if (!rec.ProductPriceId.HasValue)
                            {
                                isNewProductPrice = true;

                                //get the parent
                                Product product = context.Products.Where(p => p.ProductId == rec.ProductId).SingleOrDefault();
                                ProductPrice productPrice = new ProductPrice();

                                productPrice.CreateDate = FileProcessDate;
                                // Any exception here, such as no product matching rec.ProductId,
                                // is caught below and the row goes to the error list.
                                SetProductPriceData(ref productPrice, isNewProductPrice, (decimal)rec.Msrp, rec.IndustryCode, rec.UnitCost);
                                product.ProductPrices.Add(productPrice);
                            }
                            if (rec.ProductPriceId.HasValue)
                            {
                                isNewProductPrice = false;

                                //get the existing
                                ProductPrice productPrice = context.ProductPrices.Where(p => p.ProductPriceId == rec.ProductPriceId).SingleOrDefault();

                                // An existing price keeps its stored Msrp and IndustryCode; only
                                // UnitCost comes from the feed row.
                                SetProductPriceData(ref productPrice, isNewProductPrice, productPrice.Msrp.Value, productPrice.IndustryCode, rec.UnitCost);
                            }
                            context.SaveChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        CsvDAndHPriceAvailability csvErrored = new CsvDAndHPriceAvailability();
                        // The empty record made on the line above is replaced by the one
                        // CreatePriceErrorRecord returns.
                        csvErrored = CreatePriceErrorRecord(rec, GlobalMethods.FormatErrorMessage(ex));
                        errors.Add(csvErrored);
                    }
                }

                priceUpdates = null;
            }
            catch (Exception ex)
            {
                status = FeedTaskStatus.Failed;
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessDAndHPrices", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }

            finally
            {
                // The finally block runs on normal completion, after a cancellation break and
                // after an outer failure, so rows that errored before any of these are still
                // written out.
                TotalErrors = errors.Count;

                if (TotalErrors > 0)
                {
                    ErrorFileCsvContext.Write(errors, ErrorPriceFileName, CsvDAndHPriceAvailability.FileDescription);
                    ReportStatus(0, TotalErrors + " total Errors.  Error file : " + ErrorFullFilePath);
                }

                // Only a status still at Unkown is resolved here; Cancelled and Failed are kept.
                // Example: 5000 rows with 3 failures gives CompletedWithErrors.
                if (status == FeedTaskStatus.Unkown)
                {
                    if (TotalErrors > 0) { status = FeedTaskStatus.CompletedWithErrors; }
                    else { status = FeedTaskStatus.Completed; }
                }

                ReportStatus(0, "Finished processing D&H Price updates.");
            }

            return status;
        }

        /// <summary>
        /// Copies the stored-procedure row back into the CSV record shape and puts the formatted
        /// exception text in processingError, so the error file uses the same record type and
        /// FileDescription as the feed.
        /// </summary>
        private CsvDAndHPriceAvailability CreatePriceErrorRecord(spGetDAndHPriceUpdates_Result rec,string error)
        {
            CsvDAndHPriceAvailability priceUpload = new CsvDAndHPriceAvailability()
            {
                freight = rec.Freight,
                longDescription = rec.LongDescription,
                mfgName = rec.MfgName,
                mfgPartNo = rec.MfgPartNo,
                qtyOnHand = rec.QtyOnHand,
                rebateAmt = rec.RebateAmt,
                rebateFlg = rec.RebateFlg,
                rebateEndDt = rec.RebateEndDt,
                shipVia = rec.ShipVia,
                shortDescription = rec.ShortDescription,
                stockStatus = rec.StockStatus,
                subCategoryCode = rec.SubCategoryCode,
                unitCost = rec.UnitCost,
                upcCode = rec.UpcCode,
                vendorReserved1 = rec.VendorReserved1,
                vendorSku = rec.VendorSku,
                weight = rec.Weight,
                processingError = error
            };

            return priceUpload;
        }

        /// <summary>
        /// Upserts each product and its description, dimension and inventory. The result rows are
        /// read once before the loop, so their ProductParentId and ProductId values reflect the
        /// database before this run; the skus and mfgPartNos lists record what this run has already
        /// created, so later rows for the same part number or SKU are not inserted twice.
        /// </summary>
        private FeedTaskStatus ProcessDAndHProducts()
        {
            ReportStatus(0, "Processing D&H Product updates.");
            FeedTaskStatus status = FeedTaskStatus.Unkown;
            List<CsvDAndHPriceAvailability> errors = new List<CsvDAndHPriceAvailability>();
            // Holds vendor SKUs of products inserted in this run; compared exactly, case included.
            List<string> skus = new List<string>();
            // Holds upper-cased part numbers whose parent was inserted in this run; compared
            // without regard to case.
            List<string> mfgPartNos = new List<string>();
            List<spGetDAndHProductUpdates_Result> productUpdates;
            try
            {
                productUpdates = new List<spGetDAndHProductUpdates_Result>();

                using (var context = new VaultDbContext())
                {
                    ((IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900; //this query tends to get a timeout in staging; default timeout is 30seconds increasing it to 900seconds = 15 minutes
                    // FileProcessDate is passed to the procedure along with the vendor id, and its
                    // result is materialised before the context closes.
                    productUpdates = context.spGetDAndHProductUpdates(FeedVendorId,FileProcessDate).Distinct().ToList();
                }

                TotalRecords = productUpdates.Count();

                ReportStatus(0, "Processing " + TotalRecords + " total Product updates.");

                int index = 0;
                foreach (var rec in productUpdates)
                {
                    bool isNewRecord = false;
                    try
                    {
                        index++;
                        // Cancellation here only sets the local status; it reaches TaskStatus
                        // through ProcessFile's combined status.
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + (index - 1) + " Product updates were processed out of " + TotalRecords);
                            status = FeedTaskStatus.Cancelled;
                            break;
                        }

                        if (index % 1000 == 0)
                        {
                            ReportStatus(0, index + " Product updates processed");
                        }

                        using (var context = new VaultDbContext())
                        {
                            // Example: two rows with part number "ab-1", SKUs X and Y, and no
                            // parent id. Row X creates parent "AB-1" with product X and adds both
                            // to the lists. Row Y finds "AB-1" in mfgPartNos, skips this branch,
                            // finds Y missing from skus, and adds a product to the parent saved
                            // for X.
                            if (!rec.ProductParentId.HasValue)
                            {
                                if (mfgPartNos.Where(mpn => mpn.ToUpper() == rec.MfgPartNo.ToUpper()).Count() == 0)
                                {
                                    //create and add a product parent recod and the produt record
                                    var productParent = new ProductParent();
                                    productParent.CreateDate = FileProcessDate;
                                    productParent.CreateVendorId = FeedVendorId;
                                    productParent.MfgPartNo = rec.MfgPartNo.ToUpper();

                                    var product = CreateProductRecord(rec);
                                    // CreateProductRecord builds the product with its description,
                                    // dimension and inventory, so the update steps below are
                                    // skipped through continue.
                                    productParent.Products.Add(product);

                                    context.ProductParents.Add(productParent);
                                    mfgPartNos.Add(rec.MfgPartNo.ToUpper());
                                    skus.Add(rec.VendorSku);
                                    context.SaveChanges();
                                    // Continue still leaves the using block, so the row's context
                                    // is disposed.
                                    continue; //move to the next record to be processed
                                }
                            }

                            if (!rec.ProductId.HasValue)
                            {
                                // A SKU already inserted in this run falls through to the update
                                // path instead of being added twice.
                                if (skus.Where(sku => sku == rec.VendorSku).Count() == 0)
                                {
                                    //this needs to be added as a new product to an existing parent record
                                    ProductParent productParent = rec.ProductParentId.HasValue ? context.ProductParents.Find(rec.ProductParentId) : context.ProductParents.Where(p => p.MfgPartNo.ToUpper() == rec.MfgPartNo.ToUpper()).SingleOrDefault();

                                    var product = CreateProductRecord(rec);
                                    productParent.Products.Add(product);

                                    skus.Add(rec.VendorSku);
                                    context.SaveChanges();
                                    continue;
                                }
                            }

                            // This lookup must find exactly one product. None leaves existingProduct null
                            // and SingleOrDefault throws on more than one; either way the row goes
                            // to the error file.
                            Product existingProduct = context.Products.Where(p => p.VendorId == rec.VendorId && p.MfgPartNo.ToUpper() == rec.MfgPartNo.ToUpper() && p.VendorSku == rec.VendorSku).SingleOrDefault();

                            isNewRecord = false;
                            // Existing products are updated with the part number and manufacturer
                            // name upper-cased, matching how new products are created.
                            SetProductData(ref existingProduct, isNewRecord, rec.MfgName.ToUpper(), rec.MfgPartNo.ToUpper(), rec.VendorSku, rec.VendorNo);

                            // Description, dimension and inventory each follow the same pattern:
                            // update the existing child in place, or create one dated
                            // FileProcessDate and attach it to the product.
                            ProductDescription productDescription = existingProduct.ProductDescription;
                            if (productDescription != null)
                            {
                                isNewRecord = false;
                                SetProductDescription
                                    (ref productDescription, isNewRecord,
                                    GlobalMethods.ReturnStringAsBoolean(rec.Authorized.ToString()),
                                    GlobalMethods.ReturnStringAsBoolean(rec.Discontinued.ToString()),
                                    GlobalMethods.ReturnStringAsBoolean(rec.SpecialOrder.ToString()),
                                    GlobalMethods.ReturnStringAsBoolean(rec.DropShip.ToString()),
                                    rec.CategoryCode,
                                    GlobalMethods.FormatStringForDatabase(rec.ImageUrl),
                                    rec.LongDescription,
                                    GlobalMethods.ReturnStringAsBoolean(rec.Refurbished.ToString()),
                                    rec.ShortDescription,
                                    GlobalMethods.FormatStringForDatabase(rec.TechnicalSpecs),
                                    GlobalMethods.FormatStringForDatabase(rec.Upc),
                                    GlobalMethods.ReturnStringAsBoolean(rec.VirtualProduct.ToString()),
                                    GlobalMethods.ReturnStringAsBoolean(rec.Returnable.ToString()),
                                    GlobalMethods.ReturnStringAsBoolean(rec.FreightException.ToString()),
                                    GlobalMethods.ReturnStringAsBoolean(rec.RequiresEndUserInfo.ToString())
                                    );
                            }
                            else
                            {
                                isNewRecord = true;
                                ProductDescription productDesc = new ProductDescription();
                                productDesc.CreateDate = FileProcessDate;
                                SetProductDescription
                                    (ref productDesc, isNewRecord,
                                    GlobalMethods.ReturnStringAsBoolean(rec.Authorized.ToString()),
                                    GlobalMethods.ReturnStringAsBoolean(rec.Discontinued.ToString()),
                                    GlobalMethods.ReturnStringAsBoolean(rec.SpecialOrder.ToString()),
                                    GlobalMethods.ReturnStringAsBoolean(rec.DropShip.ToString()),
                                    rec.CategoryCode,
                                    GlobalMethods.FormatStringForDatabase(rec.ImageUrl),
                                    rec.LongDescription,
                                    GlobalMethods.ReturnStringAsBoolean(rec.Refurbished.ToString()),
                                    rec.ShortDescription,
                                    null,
                                    GlobalMethods.FormatStringForDatabase(rec.Upc),
                                    GlobalMethods.ReturnStringAsBoolean(rec.VirtualProduct.ToString()),
                                    GlobalMethods.ReturnStringAsBoolean(rec.Returnable.ToString()),
                                    GlobalMethods.ReturnStringAsBoolean(rec.FreightException.ToString()),
                                    GlobalMethods.ReturnStringAsBoolean(rec.RequiresEndUserInfo.ToString())
                                    );

                                existingProduct.ProductDescription = productDesc;//new
                            }

                            ProductDimension productDimension = existingProduct.ProductDimension;
                            if (productDimension != null)
                            {
                                isNewRecord = false;
                                SetProductDimensionData(ref productDimension, isNewRecord, (decimal)rec.Height, (decimal)rec.Length, rec.ShipWeight, (decimal)rec.Width);
                            }
                            else
                            {
                                isNewRecord = true;
                                ProductDimension productDim = new ProductDimension();
                                productDim.CreateDate = FileProcessDate;
                                SetProductDimensionData(ref productDim, isNewRecord, (decimal)rec.Height, (decimal)rec.Length, rec.ShipWeight, (decimal)rec.Width);
                                existingProduct.ProductDimension = productDim;
                            }

                            ProductInventory existingInventory = existingProduct.ProductInventory;
                            if (existingInventory != null)
                            {
                                isNewRecord = false;
                                SetProductInventoryData(ref existingInventory, isNewRecord, rec.QtyAvailable);
                            }
                            else
                            {
                                isNewRecord = true;
                                ProductInventory productInventory = new ProductInventory();
                                productInventory.CreateDate = FileProcessDate;
                                SetProductInventoryData(ref productInventory, isNewRecord, rec.QtyAvailable);
                                existingProduct.ProductInventory = productInventory;
                            }

                            // One SaveChanges stores the product and all its child changes for
                            // this row together.
                            context.SaveChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The empty record made here is replaced by the one
                        // CreateProductErrorRecord returns.
                        CsvDAndHPriceAvailability csvErrored = new CsvDAndHPriceAvailability();
                        csvErrored = CreateProductErrorRecord(rec, GlobalMethods.FormatErrorMessage(ex));
                        errors.Add(csvErrored);
                    }
                }
            }
            catch (Exception ex)
            {
                status = FeedTaskStatus.Failed;
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessDAndHProducts", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }

            finally
            {
                TotalErrors = errors.Count;

                if (TotalErrors > 0)
                {
                    ErrorFileCsvContext.Write(errors, ErrorProductFileName, CsvDAndHPriceAvailability.FileDescription);
                    ReportStatus(0, TotalErrors + " total Errors.  Error file : " + ErrorFullFilePath);
                }

                // Same status rule as the price pass: Cancelled and Failed are kept, and Unkown
                // becomes CompletedWithErrors or Completed by error count.
                if (status == FeedTaskStatus.Unkown)
                {
                    if (TotalErrors > 0) { status = FeedTaskStatus.CompletedWithErrors; }
                    else { status = FeedTaskStatus.Completed; }
                }

                ReportStatus(0, "Finished processing D&H Product updates.");

                skus = null;
                mfgPartNos = null;
                productUpdates = null;
                errors = null;
            }

            // Runs after the finally block with the resolved status, so it receives Completed,
            // CompletedWithErrors, Failed or Cancelled, never Unkown.
            ClearPreviousVendorInventory(status);

            return status;
            
        }

        /// <summary>
        /// Builds an unsaved Product graph from one result row, with VendorId set to FeedVendorId
        /// and every part dated FileProcessDate and flagged as new. The caller attaches it to a
        /// parent and calls SaveChanges.
        /// </summary>
        private Product CreateProductRecord(spGetDAndHProductUpdates_Result rec)
        {
            Product product = new Product();
            bool isNewRecord = true;

            product.CreateDate = FileProcessDate;
            product.VendorId = FeedVendorId;
            SetProductData(ref product, isNewRecord, rec.MfgName.ToUpper(), rec.MfgPartNo.ToUpper(), rec.VendorSku, rec.VendorNo);

            ProductDescription pDesc = new ProductDescription();
            pDesc.CreateDate = FileProcessDate;
            SetProductDescription
                (ref pDesc, isNewRecord,
                GlobalMethods.ReturnStringAsBoolean(rec.Authorized.ToString()),
                GlobalMethods.ReturnStringAsBoolean(rec.Discontinued.ToString()),
                GlobalMethods.ReturnStringAsBoolean(rec.SpecialOrder.ToString()),
                GlobalMethods.ReturnStringAsBoolean(rec.DropShip.ToString()),
                rec.CategoryCode,
                GlobalMethods.FormatStringForDatabase(rec.ImageUrl),
                rec.LongDescription,
                GlobalMethods.ReturnStringAsBoolean(rec.Refurbished.ToString()),
                rec.ShortDescription,
                GlobalMethods.FormatStringForDatabase(rec.TechnicalSpecs),
                GlobalMethods.FormatStringForDatabase(rec.Upc),
                GlobalMethods.ReturnStringAsBoolean(rec.VirtualProduct.ToString()),
                GlobalMethods.ReturnStringAsBoolean(rec.Returnable.ToString()),
                GlobalMethods.ReturnStringAsBoolean(rec.FreightException.ToString()),
                GlobalMethods.ReturnStringAsBoolean(rec.RequiresEndUserInfo.ToString())
                );

            product.ProductDescription = pDesc;

            ProductDimension productDim = new ProductDimension();
            productDim.CreateDate = FileProcessDate;
            SetProductDimensionData(ref productDim, isNewRecord, (decimal)rec.Height, (decimal)rec.Length, rec.ShipWeight, (decimal)rec.Width);
            product.ProductDimension = productDim;

            ProductInventory productInventory = new ProductInventory();
            productInventory.CreateDate = FileProcessDate;
            SetProductInventoryData(ref productInventory, isNewRecord, rec.QtyAvailable);
            product.ProductInventory = productInventory;

            return product;
        }

        private CsvDAndHPriceAvailability CreateProductErrorRecord(spGetDAndHProductUpdates_Result rec,string error)
        {
            // Maps product fields into the shared CSV shape: QtyAvailable fills qtyOnHand,
            // CategoryCode fills subCategoryCode, Upc fills upcCode and ShipWeight fills weight.
            CsvDAndHPriceAvailability priceUpload = new CsvDAndHPriceAvailability()
            {
                freight = rec.Freight,
                longDescription = rec.LongDescription,
                mfgName = rec.MfgName,
                mfgPartNo = rec.MfgPartNo,
                qtyOnHand = rec.QtyAvailable,
                rebateAmt = rec.RebateAmt,
                rebateFlg = rec.RebateFlg,
                rebateEndDt = rec.RebateEndDt,
                shipVia = rec.ShipVia,
                shortDescription = rec.ShortDescription,
                stockStatus = rec.StockStatus,
                subCategoryCode = rec.CategoryCode,
                unitCost = rec.UnitCost,
                upcCode = rec.Upc,
                vendorReserved1 = rec.VendorReserved1,
                vendorSku = rec.VendorSku,
                weight = rec.ShipWeight,
                processingError = error
            };

            return priceUpload;
        }

        /// <summary>
        /// Returns false and sets TaskStatus to Failed when the procedure returns -1 or throws; a
        /// null result or any other value counts as success.
        /// </summary>
        private bool BulkInsertDAndHPriceAvailabilityFile()
        {
            bool status = true;

            ReportStatus(0, "Beginning Bulk D&H Price Availability Import");

            try
            {
                int? bulkImportResults;
                using (var context = new VaultDbContext())
                {
                    ((IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900; //this query tends ot get a timeout in staging; default timeout is 30seconds increasing it to 900seconds = 15 minutes
                    // The procedure receives the CSV file path, so the file is read by the
                    // database call, not by this process.
                    bulkImportResults = context.spBulkInsertDAndHPriceAvailability(FileCsvFullPath);
                }

                //According to MSDN, -1 will be returned if gracefull error occurs withing teh stored prcedure
                if (bulkImportResults.HasValue && bulkImportResults == -1)
                {
                    ReportStatus(0, "Error performing Bulk D&H Product Availability Import");
                    // This error email has no exception attached, since the failure was reported
                    // by the procedure's return value and not thrown.
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail("VendorProcessor", TaskDescription + " BulkInsertDAndHPriceAvailabilityFile", "Error performing  Bulk D&H Product Availability Import.<br/><br />File Path: " + FileCsvFullPath);
                    TaskStatus = FeedTaskStatus.Failed;
                    status = false;
                }
            }
            catch (Exception ex)
            {
                ReportStatus(0, "Error performing  Bulk D&H Price Availability Import: " + GlobalMethods.FormatErrorMessage(ex));
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " BulkInsertDAndHPriceAvailabilityFile", "File Path: " + FileCsvFullPath);
                TaskStatus = FeedTaskStatus.Failed;
                status = false;
            }

            return status;
        }

        private FeedTaskStatus OverallTaskStatus(FeedTaskStatus statusImportProducts, FeedTaskStatus statusProcessCategories, FeedTaskStatus statusProcessProducts)
        {
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            if (statusImportProducts == FeedTaskStatus.Failed || (statusProcessProducts == FeedTaskStatus.Failed && statusProcessCategories == FeedTaskStatus.Failed)) { status = FeedTaskStatus.Failed; }

            else if (statusProcessProducts == FeedTaskStatus.Cancelled || statusProcessCategories == FeedTaskStatus.Cancelled) { status = FeedTaskStatus.Cancelled; }

            else if (statusProcessProducts == FeedTaskStatus.CompletedWithErrors || statusProcessCategories == FeedTaskStatus.CompletedWithErrors ||
                     (statusProcessProducts == FeedTaskStatus.Failed && statusProcessCategories != FeedTaskStatus.Failed) ||
                     (statusProcessCategories == FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed))
            {
                status = FeedTaskStatus.CompletedWithErrors;
            }

            else { status = FeedTaskStatus.Completed; }

            return status;
        }
    }
}
