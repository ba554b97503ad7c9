/*
 * Imports a vendor price-and-availability CSV into the product database in two stages. First it
 * rewrites the parsed rows into two delimited bulk-load text files and loads each through a stored
 * procedure. Then it walks stored-procedure result sets to create or update products,
 * descriptions, dimensions, inventory and prices through Entity Framework. ProcessFile fixes the
 * order: build files, check for cancellation, load products, load prices, process products,
 * process prices, then fold the four step results into TaskStatus. The steps share state through
 * base-class members such as FeedVendorId, FileProcessDate, TotalRecords, TotalErrors, the file
 * paths and the background worker, plus the price file path field set during file building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VaultIntegrationProcessor.Feeds.FileDefinitions;
using VaultDbModel;
using VaultDataLayer.Data;
using System.IO;
using Calvino.EnterpriseLibrary;
using VaultIntegrationProcessor.BLL;
using LINQtoCSV;

namespace VaultIntegrationProcessor.Feeds.BLL
{
    /// <summary>
    /// Plugs into BaseFeed through the DoWork and ProcessFile overrides; each step reports progress
    /// with ReportStatus and returns or sets a FeedTaskStatus, and on the normal path ProcessFile
    /// sets the final TaskStatus from those results.
    /// </summary>
    class SynnexPriceAvailabilityFeed : BaseFeed
    {
        #region Private Variables

        /// <summary>
        /// Path of the second bulk file, the one holding price lines. Only
        /// CreateBulkInsertSynnexPriceAvailabilityFiles fills it in, so
        /// BulkInsertSynnexPriceRecords must run after that method or it would pass the empty
        /// initial value.
        /// </summary>
        private string FileBulkImportPriceFullPath = string.Empty;

        #endregion

        #region Constructor

        public SynnexPriceAvailabilityFeed()
        {
            
        }

        #endregion

        /// <summary>
        /// ProcessFile runs only when the base check FileIsReadyToBeProcessed returns true;
        /// otherwise nothing is read here and TaskStatus is left as it was.
        /// </summary>
        public override void DoWork()
        {
            //Get file info
            if (FileIsReadyToBeProcessed() == true)
            {
                ProcessFile();
            }
        }

        /// <summary>
        /// Runs the stages in a fixed order. File building must succeed first because both bulk
        /// loads read the files it writes, and a failure there returns early with Failed. Both
        /// loads then run, and each processing step runs only if its own load returned Completed. A
        /// failed product load therefore skips product processing but still lets prices be
        /// processed.
        /// </summary>
        public override void ProcessFile()
        {
            // Each step result starts as Unkown, so a step that never runs stays Unkown when it
            // reaches OverallTaskStatus.
            FeedTaskStatus StatusImportProducts = FeedTaskStatus.Unkown;
            FeedTaskStatus StatusImportPrices = FeedTaskStatus.Unkown;
            FeedTaskStatus StatusProcessProducts = FeedTaskStatus.Unkown;
            FeedTaskStatus StatusProcessPrices = FeedTaskStatus.Unkown;

            //parse file and create bulk record
            if (CreateBulkInsertSynnexPriceAvailabilityFiles() == false)
            {
                ReportStatus(ErrorLevel.Error, "Creation of Bulk Synnex Price Availability file failed.  No records will be processed.");
                TaskStatus = FeedTaskStatus.Failed;
                return; 
            }
            else
            {
                // Cancellation is checked once here, between file building and loading; a cancel
                // that arrives later is picked up inside the two processing loops.
                if (Worker.CancellationPending)
                {
                    ReportStatus(ErrorLevel.Error, "Task cancelled.  No records were processed.");
                    TaskStatus = FeedTaskStatus.Cancelled;
                    return;
                }
                else
                {
                    // Both loads run even if the first one fails, because each reads its own file.
                    StatusImportProducts = BulkInsertSynnexProductAvailabilityRecords();
                    StatusImportPrices = BulkInsertSynnexPriceRecords();
                    // Product processing needs its own load to be Completed; after a failed load,
                    // StatusProcessProducts stays Unkown.
                    if (StatusImportProducts == FeedTaskStatus.Completed) StatusProcessProducts = ProcessSynnexProductUpdates();
                    // Price processing is skipped only when product processing was cancelled, so
                    // one cancel request stops both loops. A Failed or CompletedWithErrors product
                    // step does not block it. Example: product load Completed, product processing
                    // Cancelled after 500 records, price load Completed; prices are not processed
                    // and StatusProcessPrices stays Unkown.
                    if (StatusImportPrices == FeedTaskStatus.Completed && StatusProcessProducts != FeedTaskStatus.Cancelled) StatusProcessPrices = ProcessSynnexPriceUpdates();
                }
            }

            // The overall status is derived from the four step results; a cancel before the loads
            // returns above with its Cancelled status.
            TaskStatus = OverallTaskStatus(StatusImportProducts, StatusImportPrices, StatusProcessProducts, StatusProcessPrices);

            //cleanup
            FileCleanup();
        }

        /// <summary>
        /// Fetches the pending price changes for this vendor from a stored procedure in one query,
        /// then applies them one record at a time, each in its own DbContext with its own
        /// SaveChanges. A failing record loses only its own change and goes to the price error
        /// file. Returns Failed when the query or setup throws, Cancelled on a cancel request, and
        /// otherwise Completed or CompletedWithErrors depending on whether any record failed.
        /// </summary>
        private FeedTaskStatus ProcessSynnexPriceUpdates()
        {
            ReportStatus(ErrorLevel.Status, "Processing Synnex Price updates.");

            FeedTaskStatus status = FeedTaskStatus.Unkown;
            // Records that failed, mapped back to the input CSV layout together with their error
            // text, for the price error file.
            List<CsvSynnexPriceAvailabilityFile> ErrorFileCollection = new List<CsvSynnexPriceAvailabilityFile>();
            List<spGetSynnexPriceUpdates_Result> records;

            try
            {
                records = new List<spGetSynnexPriceUpdates_Result>();

                //get records
                using(var context = new VaultDbContext())
                {
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900;
                    // ToList runs the procedure and materializes the rows before the context is
                    // disposed, so the loop below can run after the using block. The
                    // CommandTimeout set just above is in seconds, so the query may take up to
                    // fifteen minutes.
                    records = context.spGetSynnexPriceUpdates(FeedVendorId).ToList();
                }

                // TotalRecords is a shared base field. This overwrites the count left by earlier
                // steps, so after a full run it holds the price update count.
                TotalRecords = records.Count();
                ReportStatus(ErrorLevel.Status, "Processing " + TotalRecords + " total Price updates.");

                int i = 0;
                // isNew tells the Set helpers whether they are filling a new entity or updating an
                // existing one; each branch sets it before the call.
                bool isNew = false;

                foreach (spGetSynnexPriceUpdates_Result rec in records)
                {
                    try
                    {
                        // i counts the record being started, so a cancel seen at i means only i -
                        // 1 records were applied. For example, a cancel seen on the 251st record
                        // reports 250.
                        i++;

                        if (Worker.CancellationPending)
                        {
                            ReportStatus(ErrorLevel.Error, "Task cancelled.  Only " + (i - 1) + " Price updates were processed out of " + TotalRecords);
                            // Unlike the product loop, this also sets TaskStatus directly.
                            // ProcessFile later overwrites it with OverallTaskStatus, which also
                            // gives Cancelled in this case.
                            TaskStatus = FeedTaskStatus.Cancelled;
                            status = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // Progress is reported every thousand records, at 1000, 2000 and so on; a
                        // run of fewer than 1000 records gets no progress line.
                        if (i % 1000 == 0) ReportStatus(ErrorLevel.Status, i + " Price updates processed");

                        // A fresh context per record keeps change tracking small and keeps
                        // entities from a failed record from being saved together with the next
                        // one.
                        using (var context = new VaultDbContext())
                        {
                            // Loads the owning product by id. A new price is then attached through
                            // its ProductPrices collection, so Entity Framework sets the
                            // relationship on save.
                            Product product = context.Products.Where(p => p.ProductId == rec.ProductId).SingleOrDefault();

                            // A null ProductPriceId from the procedure means no matching price row
                            // exists yet, so a new one is created with the file date as
                            // CreateDate. Otherwise the existing row is found among the product's
                            // prices and updated in place.
                            if (rec.ProductPriceId == null)
                            {
                                ProductPrice newItem = new ProductPrice();
                                newItem.CreateDate = FileProcessDate;

                                isNew = true;
                                SetProductPriceData(ref newItem, isNew, rec.Msrp, rec.IndustryCode, (decimal)rec.UnitCost);
                                product.ProductPrices.Add(newItem);
                            }
                            else
                            {
                                ProductPrice existing = product.ProductPrices.Where(p => p.ProductPriceId == rec.ProductPriceId).SingleOrDefault();

                                isNew = false;
                                SetProductPriceData(ref existing, isNew, rec.Msrp, rec.IndustryCode, (decimal)rec.UnitCost);
                            }

                            // Saves only this record's change; an exception thrown by the save is
                            // caught by the per-record handler below.
                            context.SaveChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception for this record, from the lookup, the mapping or the save,
                        // becomes one error row and the loop moves on. If building the error row
                        // throws, that exception escapes to the outer catch and ends the whole
                        // step as Failed.
                        CsvSynnexPriceAvailabilityFile err = new CsvSynnexPriceAvailabilityFile();
                        err = CreatePriceErrorRecord(rec, GlobalMethods.FormatErrorMessage(ex));
                        ErrorFileCollection.Add(err);
                    }
                }

                records = null;
            }
            catch (Exception ex)
            {
                // Reached when the query or the setup around the loop throws. Setting Failed here
                // keeps the finally block from replacing the status.
                status = FeedTaskStatus.Failed;
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessSynnexPriceUpdates", "An error occurred while proessing the file.");
                ReportStatus(ErrorLevel.Error, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                //Check for and write error file
                TotalErrors = ErrorFileCollection.Count;
                // The error file is written even after a Failed query or a cancel, holding
                // whatever rows failed before that point.
                if (TotalErrors > 0)
                {
                    // Written under ErrorPriceFileName, apart from the product error file, using
                    // the input file description so the rows keep the input column layout.
                    ErrorFileCsvContext.Write(ErrorFileCollection, ErrorPriceFileName, CsvSynnexPriceAvailabilityFile.FileDescription);
                    ReportStatus(ErrorLevel.Status, TotalErrors + " total Errors.  Error file : " + ErrorFullFilePath);
                }

                //determine status if not yet set
                if (status == FeedTaskStatus.Unkown)
                {
                    // A status still Unkown means the loop ran to its end. Any error rows make it
                    // CompletedWithErrors and none make it Completed, so an empty result set
                    // counts as Completed.
                    if (TotalErrors > 0)
                        status = FeedTaskStatus.CompletedWithErrors;
                    else
                        status = FeedTaskStatus.Completed;
                }

                ReportStatus(ErrorLevel.Status, "Finished processing Synnex Price upates.");

                //cleanup
                records = null;
                ErrorFileCollection = null;
            }

            return status;
        }

        /// <summary>
        /// Applies availability updates for this vendor and file date. Each record falls into one
        /// of three cases: no parent yet for its manufacturer part number, a parent but no product
        /// for its SKU, or an existing product to update. The result set is read once before the
        /// loop, so its ids do not reflect rows created during the run. The two lists below
        /// remember part numbers and SKUs created earlier in this run so that later records do not
        /// create them twice.
        /// </summary>
        private FeedTaskStatus ProcessSynnexProductUpdates()
        {
            ReportStatus(ErrorLevel.Status, "Processing Synnex Product Availability updates.");

            FeedTaskStatus status = FeedTaskStatus.Unkown;
            List<CsvSynnexPriceAvailabilityFile> ErrorFileCollection = new List<CsvSynnexPriceAvailabilityFile>();
            // Part numbers for which this run has already built a parent in the first case.
            List<string> mpnsNotFound = new List<string>();
            // SKUs for which this run has already built a product, by either of the two creating
            // cases.
            List<string> skusNotFound = new List<string>();
            List<spGetSynnexProductUpdates_Result> records = new List<spGetSynnexProductUpdates_Result>();

            try
            {
                records = new List<spGetSynnexProductUpdates_Result>();

                //get records
                using (var context = new VaultDbContext())
                {
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900;
                    // The procedure takes the file process date as well as the vendor. Distinct
                    // runs in memory over the rows returned by the procedure, and ToList
                    // materializes the result before the context closes.
                    records = context.spGetSynnexProductUpdates(FeedVendorId, FileProcessDate).Distinct().ToList();
                }

                // Overwrites the shared TotalRecords with the product update count; price
                // processing overwrites it again if it runs.
                TotalRecords = records.Count();
                ReportStatus(ErrorLevel.Status, "Processing " + TotalRecords + " total Product Availability updates.");

                int i = 0;
                bool isNew = false;

                foreach (spGetSynnexProductUpdates_Result rec in records)
                {
                    try
                    {
                        i++;

                        if (Worker.CancellationPending)
                        {
                            // Only the local status is set here. ProcessFile sees Cancelled and
                            // skips price processing.
                            ReportStatus(ErrorLevel.Error, "Task cancelled.  Only " + (i - 1) + " Product Availability updates were processed out of " + TotalRecords);
                            status = FeedTaskStatus.Cancelled;
                            break;
                        }

                        if (i % 1000 == 0) ReportStatus(ErrorLevel.Status, i + " Product Availability updates processed");

                        // A per-record context and save, as in the price loop, so one record's
                        // failing SaveChanges does not undo the records before it.
                        using (var context = new VaultDbContext())
                        {
                            //see if products MPN exists in database at all
                            if (rec.ProductParentId == null && mpnsNotFound.Where(mpn => mpn == rec.MfgPartNo).Count() == 0)
                            {
                                //create all new parent/prod
                                ProductParent newParent = new ProductParent();
                                // First case: the procedure found no parent and none was built
                                // earlier in this run, so a parent and its first product are
                                // created together and saved as one graph.
                                newParent.CreateDate = FileProcessDate;
                                newParent.CreateVendorId = FeedVendorId;
                                newParent.MfgPartNo = rec.MfgPartNo;

                                // CreateProductRecord builds the product with its description,
                                // dimensions and inventory already attached.
                                Product newProd = CreateProductRecord(rec);
                                newParent.Products.Add(newProd);
                                context.ProductParents.Add(newParent);
                                // Both keys are remembered so later rows with the same part number
                                // or SKU skip this case. Example: rows A (part X, SKU 1) and B
                                // (part X, SKU 2) both arrive with no parent id. A creates parent
                                // X with product 1. B finds X in the list, falls to the next case,
                                // and adds product 2 to the parent that A saved.
                                mpnsNotFound.Add(rec.MfgPartNo);
                                skusNotFound.Add(rec.VendorSku);
                            }
                            else if (rec.ProductId == null && skusNotFound.Where(sku => sku == rec.VendorSku).Count() == 0)
                            {
                                //if parents existed but lvl2 didn't, check for product again one more time using parent found in previous step
                                //if not found still, create the product and add it

                                var prod = new ProductParent();

                                // A null parent id at this point means the part number was added
                                // to the list by an earlier record in this run, so the parent is
                                // looked up by part number. SingleOrDefault throws if several
                                // parents share that part number, which turns this record into an
                                // error row.
                                if (rec.ProductParentId == null)
                                    prod = context.ProductParents.Where(p => p.MfgPartNo == rec.MfgPartNo).SingleOrDefault();
                                else
                                    prod = context.ProductParents.Find(rec.ProductParentId);

                                // The new product is added through the parent's Products
                                // collection, so it is saved under that parent.
                                Product newProd = CreateProductRecord(rec);
                                prod.Products.Add(newProd);
                                // Recording the SKU sends any later row with the same SKU to the
                                // update case.
                                skusNotFound.Add(rec.VendorSku);
                            }
                            else
                            {
                                // Third case: the product already exists, either in the database
                                // or from an earlier record in this run. It is loaded by vendor,
                                // part number and SKU. More than one match makes SingleOrDefault
                                // throw, and the record becomes an error row.
                                Product product = context.Products.Where(p => p.VendorId == FeedVendorId && p.MfgPartNo == rec.MfgPartNo && p.VendorSku == rec.VendorSku).SingleOrDefault();
                                isNew = false;
                                // The product's own fields are refreshed from the row before its
                                // dependent rows.
                                SetProductData(ref product, isNew, rec.MfgName, rec.MfgPartNo, rec.VendorSku, rec.VendorNo);

                                // Each dependent row (description, dimensions, inventory) is
                                // updated when present. When it is missing, it is created with the
                                // file date as CreateDate, so a product lacking one gets it filled
                                // in on its next update.
                                ProductDescription desc = product.ProductDescription;

                                if (desc != null)
                                {
                                    isNew = false;
                                    // Flag columns become booleans by passing each value's string
                                    // form to ReturnStringAsBoolean; ImageUrl, TechnicalSpecs and
                                    // Upc go through FormatStringForDatabase first.
                                    SetProductDescription(ref desc, isNew, GlobalMethods.ReturnStringAsBoolean(rec.Authorized.ToString()), 
                                        GlobalMethods.ReturnStringAsBoolean(rec.Discontinued.ToString()), GlobalMethods.ReturnStringAsBoolean(rec.SpecialOrder.ToString()), 
                                        GlobalMethods.ReturnStringAsBoolean(rec.DropShip.ToString()), rec.CategoryCode, 
                                        GlobalMethods.FormatStringForDatabase(rec.ImageUrl), rec.LongDescription, 
                                        GlobalMethods.ReturnStringAsBoolean(rec.Refurbished.ToString()), rec.ShortDescription, 
                                        GlobalMethods.FormatStringForDatabase(rec.TechnicalSpecs), GlobalMethods.FormatStringForDatabase(rec.Upc),
                                        GlobalMethods.ReturnStringAsBoolean(rec.VirtualProduct.ToString()), GlobalMethods.ReturnStringAsBoolean(rec.Returnable.ToString()), 
                                        GlobalMethods.ReturnStringAsBoolean(rec.FreightException.ToString()), GlobalMethods.ReturnStringAsBoolean(rec.RequiresEndUserInfo.ToString()));
                                }
                                else
                                {
                                    isNew = true;
                                    ProductDescription newItem = new ProductDescription();
                                    newItem.CreateDate = FileProcessDate;

                                    SetProductDescription(ref newItem, isNew, GlobalMethods.ReturnStringAsBoolean(rec.Authorized.ToString()), 
                                        GlobalMethods.ReturnStringAsBoolean(rec.Discontinued.ToString()), GlobalMethods.ReturnStringAsBoolean(rec.SpecialOrder.ToString()), 
                                        GlobalMethods.ReturnStringAsBoolean(rec.DropShip.ToString()), rec.CategoryCode, 
                                        GlobalMethods.FormatStringForDatabase(rec.ImageUrl), rec.LongDescription, 
                                        GlobalMethods.ReturnStringAsBoolean(rec.Refurbished.ToString()), rec.ShortDescription, null, GlobalMethods.FormatStringForDatabase(rec.Upc),
                                        GlobalMethods.ReturnStringAsBoolean(rec.VirtualProduct.ToString()), GlobalMethods.ReturnStringAsBoolean(rec.Returnable.ToString()), 
                                        GlobalMethods.ReturnStringAsBoolean(rec.FreightException.ToString()), GlobalMethods.ReturnStringAsBoolean(rec.RequiresEndUserInfo.ToString()));

                                    product.ProductDescription = newItem;
                                }

                                ProductDimension dims = product.ProductDimension;

                                if (dims != null)
                                {
                                    isNew = false;
                                    SetProductDimensionData(ref dims, isNew, rec.Height, rec.Length, rec.ShipWeight, rec.Width);
                                }
                                else
                                {
                                    isNew = true;
                                    ProductDimension newItem = new ProductDimension();
                                    newItem.CreateDate = FileProcessDate;

                                    SetProductDimensionData(ref newItem, isNew, rec.Height, rec.Length, rec.ShipWeight, rec.Width);
                                    product.ProductDimension = newItem;
                                }

                                // Inventory takes its quantity from QtyAvail; like the other
                                // dependents, it is created when the product has none.
                                ProductInventory inventory = product.ProductInventory;

                                if (inventory != null)
                                {
                                    isNew = false;
                                    SetProductInventoryData(ref inventory, isNew, rec.QtyAvail);
                                }
                                else
                                {
                                    isNew = true;
                                    ProductInventory newItem = new ProductInventory();
                                    newItem.CreateDate = FileProcessDate;

                                    SetProductInventoryData(ref newItem, isNew, rec.QtyAvail);
                                    product.ProductInventory = newItem;
                                }
                            }

                            // One call saves whatever this record changed: a new parent graph, a
                            // new product under a parent, or updates to an existing product and
                            // its dependents.
                            context.SaveChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The failed row is mapped back to the input column layout with the
                        // formatted error text, for the product error file.
                        CsvSynnexPriceAvailabilityFile err = new CsvSynnexPriceAvailabilityFile();
                        err = CreateProductErrorRecord(rec, GlobalMethods.FormatErrorMessage(ex));
                        ErrorFileCollection.Add(err);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when the query or the setup around the loop throws; setting Failed keeps
                // the finally block from deriving a status from the error count.
                status = FeedTaskStatus.Failed;
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessSynnexProductUpdates", "An error occurred while proessing the file.");
                ReportStatus(ErrorLevel.Error, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                //Check for and write error file
                TotalErrors = ErrorFileCollection.Count;
                if (TotalErrors > 0)
                {
                    // Written under ErrorProductFileName with the input file description;
                    // TotalErrors, another shared base field, keeps this step's count until price
                    // processing overwrites it.
                    ErrorFileCsvContext.Write(ErrorFileCollection, ErrorProductFileName, CsvSynnexPriceAvailabilityFile.FileDescription);
                    ReportStatus(ErrorLevel.Status, TotalErrors + " total Errors.  Error file : " + ErrorFullFilePath);
                }

                //determine status if not yet set
                if (status == FeedTaskStatus.Unkown)
                {
                    // As in price processing, an Unkown status here means the loop finished, and
                    // the error count alone decides between Completed and CompletedWithErrors.
                    if (TotalErrors > 0)
                        status = FeedTaskStatus.CompletedWithErrors;
                    else
                        status = FeedTaskStatus.Completed;
                }

                ReportStatus(ErrorLevel.Status, "Finished Processing Synnex Product Availability updates.");

                //cleanup
                ErrorFileCollection = null;
                mpnsNotFound = null;
                skusNotFound = null;
                records = null;
            }

            //Clear database
            ClearPreviousVendorInventory(status);

            // The returned status has already been passed to ClearPreviousVendorInventory above,
            // which is called whatever the outcome. ProcessFile uses the status to decide whether
            // price processing runs.
            return status;
        }

        /// <summary>
        /// Builds a new product for the current vendor, with description, dimensions and inventory
        /// taken from the same result row and each stamped with FileProcessDate. Nothing is
        /// attached to a context here, so the caller must add the product through a parent's
        /// Products collection for it to be saved.
        /// </summary>
        private Product CreateProductRecord(spGetSynnexProductUpdates_Result rec)
        {
            Product prod = new Product();
            bool isNew = true;
            // The file's process date is used rather than the current clock, so every record
            // created from one file shares one CreateDate.
            prod.CreateDate = FileProcessDate;
            prod.VendorId = FeedVendorId;
            SetProductData(ref prod, isNew, rec.MfgName, rec.MfgPartNo, rec.VendorSku, rec.VendorNo);

            var desc = new ProductDescription();
            desc.CreateDate = FileProcessDate;
            SetProductDescription(ref desc, isNew, GlobalMethods.ReturnStringAsBoolean(rec.Authorized.ToString()), 
                GlobalMethods.ReturnStringAsBoolean(rec.Discontinued.ToString()), GlobalMethods.ReturnStringAsBoolean(rec.SpecialOrder.ToString()), 
                GlobalMethods.ReturnStringAsBoolean(rec.DropShip.ToString()), rec.CategoryCode,
                GlobalMethods.FormatStringForDatabase(rec.ImageUrl), rec.LongDescription,
                GlobalMethods.ReturnStringAsBoolean(rec.Refurbished.ToString()), rec.ShortDescription, 
                GlobalMethods.FormatStringForDatabase(rec.TechnicalSpecs), GlobalMethods.FormatStringForDatabase(rec.Upc),
                GlobalMethods.ReturnStringAsBoolean(rec.VirtualProduct.ToString()), GlobalMethods.ReturnStringAsBoolean(rec.Returnable.ToString()), 
                GlobalMethods.ReturnStringAsBoolean(rec.FreightException.ToString()), GlobalMethods.ReturnStringAsBoolean(rec.RequiresEndUserInfo.ToString()));
            prod.ProductDescription = desc;

            var dims = new ProductDimension();
            dims.CreateDate = FileProcessDate;
            SetProductDimensionData(ref dims, isNew, rec.Height, rec.Length, rec.ShipWeight, rec.Width);
            prod.ProductDimension = dims;

            var inventory = new ProductInventory();
            inventory.CreateDate = FileProcessDate;
            SetProductInventoryData(ref inventory, isNew, rec.QtyAvail);
            prod.ProductInventory = inventory;

            return prod;
        }

        /// <summary>
        /// Reads the input CSV with LINQtoCSV and writes the two files for the bulk loads: one
        /// product line per record at FileBulkImportFullPath and seven price lines per record at
        /// the derived price path. Returns false only when reading or writing throws. Rows rejected
        /// one by one are written to an error file and reported by email but still leave the result
        /// true.
        /// </summary>
        private bool CreateBulkInsertSynnexPriceAvailabilityFiles()
        {
            bool status = true;
            List<CsvSynnexPriceAvailabilityFile> ErrorFileCollection = new List<CsvSynnexPriceAvailabilityFile>();

            var sbProduct = new StringBuilder();
            var sbPrice = new StringBuilder();

            //Setup CSV
            FileCsvDescription = CsvSynnexPriceAvailabilityFile.FileDescription;
            // The base-class CSV description and context are set here and set to null in the
            // finally block, so they hold values only while this method runs.
            FileCsvContext = new CsvContext();

            IEnumerable<CsvSynnexPriceAvailabilityFile> csvRecords;

            try
            {
                // Data errors in the file surface as AggregatedException, handled below. Any
                // exception in this try ends the build before the writes at the bottom, so no bulk
                // file is written.
                csvRecords = FileCsvContext.Read<CsvSynnexPriceAvailabilityFile>(FileCsvFullPath, FileCsvDescription);
                // TotalRecords includes the first record, which the loop drops as a header.
                TotalRecords = csvRecords.Count();

                ReportStatus(ErrorLevel.Status, "Creating bulk import text file for " + TotalRecords + " records");

                // The price file sits beside the product file with _PRICE added to the name.
                // Example: a bulk path of C:\feeds\in.txt gives C:\feeds/in_PRICE.txt.
                FileBulkImportPriceFullPath = Path.GetDirectoryName(FileBulkImportFullPath) + "/" + Path.GetFileNameWithoutExtension(FileBulkImportFullPath) + "_PRICE.txt";

                int i = 0;
                // Every column in both output files uses the same separator as the input
                // description.
                string separator = FileCsvDescription.SeparatorChar.ToString();

                foreach (CsvSynnexPriceAvailabilityFile rec in csvRecords)
                {
                    //get rid of header row
                    i++;
                    // The first record enumerated is treated as a header and dropped, so it
                    // appears in neither output file nor the error list.
                    if (i != 1)
                    {
                        try
                        {
                            // A tilde in the description rejects the record before anything is
                            // appended, so the rejected record leaves no line in either file.
                            if (rec.description.Contains("~")) throw new Exception("Description for record did not parse correctly.");

                            //Add Product records
                            sbProduct.Append(rec.tradingPartnerCode + separator);
                            // The column order here defines the product file layout; adding,
                            // removing or moving a field shifts every later column on every line.
                            sbProduct.Append(rec.detailRecordId + separator);
                            sbProduct.Append(rec.mfgPartNo + separator);
                            sbProduct.Append(rec.vendorPartNo + separator);
                            sbProduct.Append(rec.vendorSku + separator);
                            sbProduct.Append(rec.status + separator);
                            sbProduct.Append(rec.description + separator);
                            sbProduct.Append(rec.mfgName + separator);
                            sbProduct.Append(rec.vendorInternal1 + separator);
                            sbProduct.Append(rec.qtyAvail + separator);
                            sbProduct.Append(rec.vendorInternal2 + separator);
                            sbProduct.Append(rec.vendorInternal3 + separator);
                            sbProduct.Append(rec.unitCost + separator);
                            sbProduct.Append(rec.msrp + separator);
                            sbProduct.Append(rec.warehouseQtyAvail1 + separator);
                            sbProduct.Append(rec.warehouseQtyAvail2 + separator);
                            sbProduct.Append(rec.returnable + separator);
                            sbProduct.Append(rec.warehouseQtyAvail3 + separator);
                            sbProduct.Append(rec.shippable + separator);
                            sbProduct.Append(rec.warehouseQtyAvail4 + separator);
                            sbProduct.Append(rec.unitCostNoRebate + separator);
                            sbProduct.Append(rec.warehouseQtyAvail5 + separator);
                            sbProduct.Append(rec.mediaType + separator);
                            sbProduct.Append(rec.warehouseQtyAvail6 + separator);
                            sbProduct.Append(rec.categoryCode + separator);
                            sbProduct.Append(rec.warehouseQtyAvail7 + separator);
                            sbProduct.Append(rec.vendorInternal4 + separator);
                            sbProduct.Append(rec.shipWeight + separator);
                            sbProduct.Append(rec.serialized + separator);
                            sbProduct.Append(rec.warehouseQtyAvail8 + separator);
                            sbProduct.Append(rec.warehouseQtyAvail9 + separator);
                            sbProduct.Append(rec.vendorReserved1 + separator);
                            sbProduct.Append(rec.unitCostHealthcare + separator);
                            sbProduct.Append(rec.upcCode + separator);
                            sbProduct.Append(rec.unspscCode + separator);
                            sbProduct.Append(rec.vendorInternal5 + separator);
                            sbProduct.Append(rec.vendorCreateDate + separator);
                            sbProduct.Append(rec.skuAttributes + separator);
                            sbProduct.Append(rec.etaDate + separator);
                            sbProduct.Append(rec.abcCode + separator);
                            sbProduct.Append(rec.kitStandAloneFlg + separator);
                            sbProduct.Append(rec.unitCostStateGov + separator);
                            sbProduct.Append(rec.unitCostFedGov + separator);
                            sbProduct.Append(rec.unitCostEdu + separator);
                            sbProduct.Append(rec.tradeAgreementFlg + separator);
                            sbProduct.Append(rec.unitCostGsa + separator);
                            sbProduct.Append(rec.promo + separator);
                            sbProduct.Append(rec.promoComment + separator);
                            sbProduct.Append(rec.promoExpirDate + separator);
                            sbProduct.Append(rec.longDesc1 + separator);
                            sbProduct.Append(rec.longDesc2 + separator);
                            sbProduct.Append(rec.longDesc3 + separator);
                            sbProduct.Append(rec.length + separator);
                            sbProduct.Append(rec.width + separator);
                            sbProduct.Append(rec.height + separator);
                            sbProduct.Append(rec.warehouseQtyAvail10 + separator);
                            sbProduct.Append(rec.maxGsaUnitCost + separator);
                            sbProduct.Append(rec.platformType + separator);
                            sbProduct.Append(rec.descFrench + separator);
                            sbProduct.Append(rec.vendorReserved2 + separator);
                            sbProduct.Append(rec.warehouseQtyAvail11 + separator);
                            sbProduct.Append(rec.warehouseQtyAvail12 + separator);
                            sbProduct.Append(rec.warehouseQtyAvail13 + separator);
                            sbProduct.Append(rec.warehouseQtyAvail14 + separator);
                            sbProduct.Append(rec.vendorReplacementSku + separator);
                            sbProduct.Append(rec.minOrderQty + separator);
                            sbProduct.Append(rec.purchasingReq + separator);
                            sbProduct.Append(rec.govClassCode + separator);
                            sbProduct.Append(rec.warehouseQtyAvail15 + separator);
                            // The last field has no trailing separator, so each product line has
                            // one separator fewer than it has fields.
                            sbProduct.Append(rec.mfgQtyDropShipWarehouse);
                            sbProduct.AppendLine();

                            //Add Price records
                            sbPrice.Append(rec.vendorSku + separator);
                            sbPrice.Append(rec.unitCost + separator);
                            sbPrice.Append(rec.msrp + separator);
                            sbPrice.Append(string.Empty);
                            sbPrice.AppendLine();

                            sbPrice.Append(rec.vendorSku + separator);
                            sbPrice.Append(rec.unitCostEdu + separator);
                            sbPrice.Append(rec.msrp + separator);
                            // The six coded lines repeat the SKU and MSRP and pair each literal
                            // code with one cost column: EDK and EDH both use unitCostEdu, PAS
                            // uses unitCostStateGov, PAF uses unitCostFedGov, GSA uses unitCostGsa
                            // and HC uses unitCostHealthcare.
                            sbPrice.Append("EDK");
                            sbPrice.AppendLine();

                            sbPrice.Append(rec.vendorSku + separator);
                            sbPrice.Append(rec.unitCostEdu + separator);
                            sbPrice.Append(rec.msrp + separator);
                            sbPrice.Append("EDH");
                            sbPrice.AppendLine();

                            sbPrice.Append(rec.vendorSku + separator);
                            sbPrice.Append(rec.unitCostStateGov + separator);
                            sbPrice.Append(rec.msrp + separator);
                            sbPrice.Append("PAS");
                            sbPrice.AppendLine();

                            sbPrice.Append(rec.vendorSku + separator);
                            sbPrice.Append(rec.unitCostFedGov + separator);
                            sbPrice.Append(rec.msrp + separator);
                            sbPrice.Append("PAF");
                            sbPrice.AppendLine();

                            sbPrice.Append(rec.vendorSku + separator);
                            sbPrice.Append(rec.unitCostGsa + separator);
                            sbPrice.Append(rec.msrp + separator);
                            sbPrice.Append("GSA");
                            sbPrice.AppendLine();

                            sbPrice.Append(rec.vendorSku + separator);
                            sbPrice.Append(rec.unitCostHealthcare + separator);
                            sbPrice.Append(rec.msrp + separator);
                            sbPrice.Append("HC");
                            sbPrice.AppendLine();
                        }
                        catch (Exception ex)
                        {
                            // The full exception text is stored on the row, so the bulk-parse
                            // error file shows why the row was rejected.
                            rec.processingError = ex.ToString();
                            ErrorFileCollection.Add(rec);
                        }
                    }
                }

                //write the files
                using (var writer = new StreamWriter(FileBulkImportFullPath))
                {
                    // The files are written only after every record has been handled, and each
                    // StreamWriter replaces any existing file at its path.
                    writer.Write(sbProduct.ToString());
                }

                using (var writer = new StreamWriter(FileBulkImportPriceFullPath))
                {
                    writer.Write(sbPrice.ToString());
                }
            }
            catch (AggregatedException ex)
            {
                string typeName = ex.Data["TypeName"].ToString();
                string fileName = ex.Data["FileName"].ToString();

                string errMessage = string.Empty;
                // LINQtoCSV puts the individual row errors in the exception's Data under
                // InnerExceptionsList.
                List<Exception> errors = (List<Exception>)ex.Data["InnerExceptionsList"];

                //errors
                ReportStatus(ErrorLevel.Status, "File failed to parse due to the following data issues: ");
                foreach (Exception item in errors)
                {
                    // errMessage accumulates, so each status line repeats every error so far,
                    // joined with HTML line breaks, and the email receives the full list.
                    errMessage = errMessage + GlobalMethods.FormatErrorMessage(item) + "<br />";
                    ReportStatus(ErrorLevel.Error, "Error: " + errMessage);
                }

                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - CreateBulkInsertSynnexPriceAvailabilityFile", "An error occurred while reading the file. " + errMessage);
                // Sets TaskStatus to Failed directly as well as returning false; ProcessFile then
                // sets Failed again and returns.
                TaskStatus = FeedTaskStatus.Failed;
                status = false;
            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - CreateBulkInsertSynnexPriceAvailabilityFile", "An error occurred while proessing the file.");
                ReportStatus(ErrorLevel.Error, "Error: " + GlobalMethods.FormatErrorMessage(ex));
                TaskStatus = FeedTaskStatus.Failed;
                status = false;
            }
            finally
            {
                // Row-level rejections are reported, emailed and written to the bulk-parse error
                // file, but they do not change the returned status. This block also runs after a
                // whole-file failure, for rows rejected before it.
                if (ErrorFileCollection.Count > 0)
                {
                    //some records did not parse correctly so that means they won't get imported either and need to be sent via email
                    ReportStatus(ErrorLevel.Error, "Error: " + ErrorFileCollection.Count + " record(s) were not parsed correctly when creating the text file.  Those record(s) will not be processed.");
                    // This email overload takes no exception object, because the rejections were
                    // caught and stored per row.
                    Email.SendErrorEmail("VendorProcessor", "CreateBulkInsertSynnexPriceAvailabilityFile", ErrorFileCollection.Count + " record(s) was not parsed correctly when creating the text file for bulk import.  Those records will not be processed.");

                    //write the file
                    ErrorFileCsvContext.Write(ErrorFileCollection, ErrorBulkParseFileName, CsvSynnexPriceAvailabilityFile.FileDescription);
                }

                //cleanup
                ErrorFileCollection = null;
                sbProduct = null;
                sbPrice = null;
                csvRecords = null;
                FileCsvDescription = null;
                FileCsvContext = null;
            }

            return status;
        }

        /// <summary>
        /// Passes the product bulk file path to a stored procedure and checks the value it returns.
        /// A null or -1 result, or any exception, gives Failed; any other value becomes Completed
        /// in the finally block, so a result of 0 still counts as Completed.
        /// </summary>
        private FeedTaskStatus BulkInsertSynnexProductAvailabilityRecords()
        {
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            ReportStatus(ErrorLevel.Status, "Importing Synnex Product Availability records");
            try
            {
                int? recordsInserted = 0;

                using (var context = new VaultDbContext())
                {
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900;
                    recordsInserted = context.spBulkInsertSynnexPriceAvailability(FileBulkImportFullPath);
                }

                // Only null and -1 are treated as a failed load; any other value passes.
                if (recordsInserted == null || recordsInserted == -1)
                {
                    ReportStatus(ErrorLevel.Status, "Error performing Synnex Product Availability record Import.  No records will be processed.");
                    Email.SendErrorEmail("VendorProcessor", TaskDescription + " BulkInsertSynnexProductAvailabilityRecords", "Error performing Synnex Product Availability record import.<br/><br />File Path: " + FileCsvFullPath);
                    status = FeedTaskStatus.Failed;
                }
            }
            catch (Exception ex)
            {
                ReportStatus(ErrorLevel.Error, "Error performing Bulk Synnex Product Availability record import: " + GlobalMethods.FormatErrorMessage(ex));
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " BulkInsertSynnexProductAvailabilityRecords", "File Path: " + FileCsvFullPath);
                status = FeedTaskStatus.Failed;
            }
            finally
            {
                // A status still Unkown means neither failure path ran.
                if (status == FeedTaskStatus.Unkown) status = FeedTaskStatus.Completed;
            }

            return status;
        }

        /// <summary>
        /// Same pattern as the product load, applied to the price file with a 1200-second timeout.
        /// It relies on FileBulkImportPriceFullPath having been set during file building.
        /// </summary>
        private FeedTaskStatus BulkInsertSynnexPriceRecords()
        {
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            ReportStatus(ErrorLevel.Status, "Importing Synnex Price records");
            try
            {
                int? recordsInserted = 0;

                using (var context = new VaultDbContext())
                {
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.CommandTimeout = 1200;
                    recordsInserted = context.spBulkInsertSynnexPrice(FileBulkImportPriceFullPath);
                }

                // As with the product load, only null or -1 counts as failure.
                if (recordsInserted == null || recordsInserted == -1)
                {
                    ReportStatus(ErrorLevel.Status, "Error performing Bulk Synnex Price recrd import.  No Price records will be processed.");
                    Email.SendErrorEmail("VendorProcessor", TaskDescription + " BulkInsertSynnexPriceRecords", "Error performing  Bulk Synnex Price record import.<br/><br />File Path: " + FileBulkImportPriceFullPath);
                    status = FeedTaskStatus.Failed;
                }
            }
            catch (Exception ex)
            {
                ReportStatus(ErrorLevel.Error, "Error performing Bulk Synnex Price Import: " + GlobalMethods.FormatErrorMessage(ex));
                Email.SendErrorEmail("VendorProcessor", TaskDescription + " BulkInsertSynnexPriceRecords", "File Path: " + FileBulkImportPriceFullPath);
                status = FeedTaskStatus.Failed;
            }
            finally
            {
                if (status == FeedTaskStatus.Unkown) status = FeedTaskStatus.Completed;
            }

            return status;
        }

        /// <summary>
        /// Maps a failed product result back into the input CSV row type, so the error file has the
        /// input's columns plus processingError. Convert.ToDecimal and Convert.ToInt32 turn a null
        /// source into 0. A value they cannot convert throws; because this runs inside the
        /// per-record catch, that ends the product step as Failed. Cost, returnable and shippable
        /// values come from the File-prefixed result columns.
        /// </summary>
        private CsvSynnexPriceAvailabilityFile CreateProductErrorRecord(spGetSynnexProductUpdates_Result rec, string error)
        {
            CsvSynnexPriceAvailabilityFile errRec = new CsvSynnexPriceAvailabilityFile()
            {
                abcCode = rec.AbcCode,
                categoryCode = rec.CategoryCode,
                descFrench = rec.DescFrench,
                description = rec.Description,
                detailRecordId = rec.DetailRecordId,
                etaDate = rec.EtaDate,
                govClassCode = rec.GovClassCode,
                height = rec.Height,
                kitStandAloneFlg = rec.KitStandAloneFlg,
                length = rec.Length,
                longDesc1 = rec.LongDesc1,
                longDesc2 = rec.LongDesc2,
                longDesc3 = rec.LongDesc3,
                maxGsaUnitCost = Convert.ToDecimal(rec.MaxGsaUnitCost),
                mediaType = rec.MediaType,
                mfgName = rec.MfgName,
                mfgPartNo = rec.MfgPartNo,
                mfgQtyDropShipWarehouse = Convert.ToInt32(rec.MfgQtyDropShipWarehouse),
                minOrderQty = Convert.ToInt32(rec.MinOrderQty),
                msrp = rec.Msrp,
                platformType = rec.PlatformType,
                promo = rec.Promo,
                promoComment = rec.PromoComment,
                promoExpirDate = rec.PromoExpirDate,
                purchasingReq = rec.PurchasingReq,
                qtyAvail = rec.QtyAvail,
                returnable = rec.FileReturnable.ToString(),
                serialized = rec.Serialized,
                shippable = rec.FileShippable,
                shipWeight = rec.ShipWeight,
                skuAttributes = rec.SkuAttributes,
                status = rec.Status,
                tradeAgreementFlg = rec.TradeAgreement,
                tradingPartnerCode = rec.TradingPartnerCode,
                unitCost = rec.FileUnitCost,
                unitCostEdu = Convert.ToDecimal(rec.FileUnitCostEdu),
                unitCostFedGov = Convert.ToDecimal(rec.FileUnitCostFedGov),
                unitCostGsa = Convert.ToDecimal(rec.FileUnitCostGsa),
                unitCostHealthcare = Convert.ToDecimal(rec.FileUnitCostHealthare),
                unitCostNoRebate = rec.UnitCostNoRebate,
                unitCostStateGov = Convert.ToDecimal(rec.FileUnitCostStateGov),
                unspscCode = rec.UnspscCode,
                upcCode = rec.Upc,
                vendorCreateDate = rec.VendorCreateDate,
                vendorInternal5 = rec.VendorInternal5,
                vendorInternal1 = rec.VendorInternal1,
                vendorInternal2 = rec.VendorInternal2,
                vendorInternal3 = rec.VendorInternal3,
                vendorInternal4 = rec.VendorInternal4,
                vendorPartNo = rec.VendorPartNo,
                vendorReplacementSku = Convert.ToInt32(rec.VendorReplacementSku),
                vendorReserved1 = rec.VendorReserved1,
                vendorReserved2 = rec.VendorReserved2,
                vendorSku = rec.VendorSku,
                warehouseQtyAvail1 = Convert.ToInt32(rec.WarehouseQtyAvail1),
                warehouseQtyAvail10 = Convert.ToInt32(rec.WarehouseQtyAvail10),
                warehouseQtyAvail11 = Convert.ToInt32(rec.WarehouseQtyAvail11),
                warehouseQtyAvail12 = Convert.ToInt32(rec.WarehouseQtyAvail12),
                warehouseQtyAvail13 = Convert.ToInt32(rec.WarehouseQtyAvail13),
                warehouseQtyAvail14 = Convert.ToInt32(rec.WarehouseQtyAvail14),
                warehouseQtyAvail15 = Convert.ToInt32(rec.WarehouseQtyAvail15),
                warehouseQtyAvail2 = Convert.ToInt32(rec.WarehouseQtyAvail2),
                warehouseQtyAvail3 = Convert.ToInt32(rec.WarehouseQtyAvail3),
                warehouseQtyAvail4 = Convert.ToInt32(rec.WarehouseQtyAvail4),
                warehouseQtyAvail5 = Convert.ToInt32(rec.WarehouseQtyAvail5),
                warehouseQtyAvail6 = Convert.ToInt32(rec.WarehouseQtyAvail6),
                warehouseQtyAvail7 = Convert.ToInt32(rec.WarehouseQtyAvail7),
                warehouseQtyAvail8 = Convert.ToInt32(rec.WarehouseQtyAvail8),
                warehouseQtyAvail9 = Convert.ToInt32(rec.WarehouseQtyAvail9),
                width = rec.Width,
                processingError = error
            };

            return errRec;
        }

        /// <summary>
        /// Same mapping for a failed price result. It differs from the product version in
        /// converting Msrp and FileUnitCost through Convert.ToDecimal and in taking returnable and
        /// shippable from Returnable and Shippable rather than the File-prefixed columns.
        /// </summary>
        private CsvSynnexPriceAvailabilityFile CreatePriceErrorRecord(spGetSynnexPriceUpdates_Result rec, string error)
        {
            CsvSynnexPriceAvailabilityFile errRec = new CsvSynnexPriceAvailabilityFile()
            {
                abcCode = rec.AbcCode,
                categoryCode = rec.CategoryCode,
                descFrench = rec.DescFrench,
                description = rec.Description,
                detailRecordId = rec.DetailRecordId,
                etaDate = rec.EtaDate,
                govClassCode = rec.GovClassCode,
                height = rec.Height,
                kitStandAloneFlg = rec.KitStandAloneFlg,
                length = rec.Length,
                longDesc1 = rec.LongDesc1,
                longDesc2 = rec.LongDesc2,
                longDesc3 = rec.LongDesc3,
                maxGsaUnitCost = Convert.ToDecimal(rec.MaxGsaUnitCost),
                mediaType = rec.MediaType,
                mfgName = rec.MfgName,
                mfgPartNo = rec.MfgPartNo,
                mfgQtyDropShipWarehouse = Convert.ToInt32(rec.MfgQtyDropShipWarehouse),
                minOrderQty = Convert.ToInt32(rec.MinOrderQty),
                msrp = Convert.ToDecimal(rec.Msrp),
                platformType = rec.PlatformType,
                promo = rec.Promo,
                promoComment = rec.PromoComment,
                promoExpirDate = rec.PromoExpirDate,
                purchasingReq = rec.PurchasingReq,
                qtyAvail = rec.QtyAvail,
                returnable = rec.Returnable,
                serialized = rec.Serialized,
                shippable = rec.Shippable,
                shipWeight = rec.ShipWeight,
                skuAttributes = rec.SkuAttributes,
                status = rec.Status,
                tradeAgreementFlg = rec.TradeAgreement,
                tradingPartnerCode = rec.TradingPartnerCode,
                unitCost = Convert.ToDecimal(rec.FileUnitCost),
                unitCostEdu = Convert.ToDecimal(rec.FileUnitCostEdu),
                unitCostFedGov = Convert.ToDecimal(rec.FileUnitCostFedGov),
                unitCostGsa = Convert.ToDecimal(rec.FileUnitCostGsa),
                unitCostHealthcare = Convert.ToDecimal(rec.FileUnitCostHealthare),
                unitCostNoRebate = rec.UnitCostNoRebate,
                unitCostStateGov = Convert.ToDecimal(rec.FileUnitCostStateGov),
                unspscCode = rec.UnspscCode,
                upcCode = rec.Upc,
                vendorCreateDate = rec.VendorCreateDate,
                vendorInternal5 = rec.VendorInternal5,
                vendorInternal1 = rec.VendorInternal1,
                vendorInternal2 = rec.VendorInternal2,
                vendorInternal3 = rec.VendorInternal3,
                vendorInternal4 = rec.VendorInternal4,
                vendorPartNo = rec.VendorPartNo,
                vendorReplacementSku = Convert.ToInt32(rec.VendorReplacementSku),
                vendorReserved1 = rec.VendorReserved1,
                vendorReserved2 = rec.VendorReserved2,
                vendorSku = rec.VendorSku,
                warehouseQtyAvail1 = Convert.ToInt32(rec.WarehouseQtyAvail1),
                warehouseQtyAvail10 = Convert.ToInt32(rec.WarehouseQtyAvail10),
                warehouseQtyAvail11 = Convert.ToInt32(rec.WarehouseQtyAvail11),
                warehouseQtyAvail12 = Convert.ToInt32(rec.WarehouseQtyAvail12),
                warehouseQtyAvail13 = Convert.ToInt32(rec.WarehouseQtyAvail13),
                warehouseQtyAvail14 = Convert.ToInt32(rec.WarehouseQtyAvail14),
                warehouseQtyAvail15 = Convert.ToInt32(rec.WarehouseQtyAvail15),
                warehouseQtyAvail2 = Convert.ToInt32(rec.WarehouseQtyAvail2),
                warehouseQtyAvail3 = Convert.ToInt32(rec.WarehouseQtyAvail3),
                warehouseQtyAvail4 = Convert.ToInt32(rec.WarehouseQtyAvail4),
                warehouseQtyAvail5 = Convert.ToInt32(rec.WarehouseQtyAvail5),
                warehouseQtyAvail6 = Convert.ToInt32(rec.WarehouseQtyAvail6),
                warehouseQtyAvail7 = Convert.ToInt32(rec.WarehouseQtyAvail7),
                warehouseQtyAvail8 = Convert.ToInt32(rec.WarehouseQtyAvail8),
                warehouseQtyAvail9 = Convert.ToInt32(rec.WarehouseQtyAvail9),
                width = rec.Width,
                processingError = error
            };

            return errRec;
        }

        /// <summary>
        /// Folds the four step results into one, checked in priority order. Both loads failed, or
        /// both processing steps failed, gives Failed. Otherwise a cancel in either processing step
        /// gives Cancelled. Otherwise errors in either processing step, or exactly one processing
        /// step Failed, gives CompletedWithErrors. Example: both loads Completed, products
        /// Completed, prices Failed gives CompletedWithErrors.
        /// </summary>
        private FeedTaskStatus OverallTaskStatus(FeedTaskStatus statusImportProducts, FeedTaskStatus statusImportPrices, FeedTaskStatus statusProcessProducts, FeedTaskStatus statusProcessPrices)
        {
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            if ((statusImportProducts == FeedTaskStatus.Failed && statusImportPrices == FeedTaskStatus.Failed) ||
                (statusProcessProducts == FeedTaskStatus.Failed && statusProcessPrices == FeedTaskStatus.Failed))
            {
                //major problems with task, fail it
                status = FeedTaskStatus.Failed;
            }
            else if(statusProcessProducts == FeedTaskStatus.Cancelled || statusProcessPrices == FeedTaskStatus.Cancelled)
            {
                // Only the processing steps can arrive here as Cancelled; the earlier cancel check
                // in ProcessFile returns before this method is called.
                status = FeedTaskStatus.Cancelled;
            }
            else if (statusProcessProducts == FeedTaskStatus.CompletedWithErrors || statusProcessPrices == FeedTaskStatus.CompletedWithErrors || 
                (statusProcessProducts== FeedTaskStatus.Failed && statusProcessPrices != FeedTaskStatus.Failed) || 
                (statusProcessPrices == FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed))
            {
                //completed task, but some minor problems
                status = FeedTaskStatus.CompletedWithErrors;
            }
            else
            {
                // Reached, for example, when both processing steps are Completed.
                status = FeedTaskStatus.Completed;
            }

            return status;
        }
    }
}
