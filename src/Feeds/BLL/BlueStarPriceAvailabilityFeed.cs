/*
 * Imports a BlueStar price-and-availability CSV feed into the Vault database and applies its
 * changes to vendor categories, products and prices. ProcessFile parses the CSV, rewrites it as a
 * tab-separated file, and has a stored procedure bulk-load that file. Three steps then each read
 * pending changes from their own stored procedure and save them row by row through
 * ProductRepository. Each step returns a status and writes failed rows to an error CSV, and
 * OverallTaskStatus folds the four statuses into TaskStatus before FileCleanup runs. Each step
 * overwrites the shared TotalRecords, TotalErrors and TaskStatus members of the base feed in turn.
 */
namespace VaultIntegrationProcessor.Feeds.BLL
{
    using LINQtoCSV;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using VaultDataLayer.Models;
    using VaultDbModel;
    using VaultIntegrationProcessor.BLL;
    using VaultIntegrationProcessor.Feeds.FileDefinitions;
    using Calvino.EnterpriseLibrary;
    using Calvino.IntegrationLibrary;

    /// <summary>
    /// A feed run by a worker whose CancellationPending flag is polled between stages and before
    /// every row. Rows saved before a cancel are not rolled back by this class, because each row is
    /// saved through its own repository instance.
    /// </summary>
    internal class BlueStarPriceAvailabilityFeed : BaseFeed
    {
        /// <summary>
        /// Sets the source application name that the parse-error email in
        /// CreateBulkInsertBlueStarProductFile reads back.
        /// </summary>
        public BlueStarPriceAvailabilityFeed() { General.SourceApplicationName = "VendorProcessor"; }

        /// <summary>
        /// Entry point: ProcessFile runs only when the base check FileIsReadyToBeProcessed returns
        /// true, so a call with no ready file does nothing.
        /// </summary>
        public override void DoWork()
        {
            if (FileIsReadyToBeProcessed()) ProcessFile();
        }

        /// <summary>
        /// Fixed order: build the tab-separated import file, bulk-import it, then update
        /// categories, products and prices. Categories run before products because, per the comment
        /// below, they are joined when products are inserted. Both early returns skip FileCleanup,
        /// so a file that fails to parse, or a run cancelled before import, is not moved or
        /// archived by this method.
        /// </summary>
        public override void ProcessFile()
        {
            // All four start as Unkown. The import returns only Completed or Failed, so when it
            // fails the three processing statuses stay Unkown and OverallTaskStatus settles on
            // Failed from the import status alone.
            FeedTaskStatus statusImportProducts = FeedTaskStatus.Unkown;
            FeedTaskStatus statusProcessProducts = FeedTaskStatus.Unkown;
            FeedTaskStatus statusProcessCategories = FeedTaskStatus.Unkown;
            FeedTaskStatus statusProcessPrices = FeedTaskStatus.Unkown;

            // On a parse or write failure CreateBulkInsertBlueStarProductFile has already set
            // TaskStatus to Failed and sent an email; this sets it again and reports before
            // stopping.
            if (!CreateBulkInsertBlueStarProductFile())
            {
                ReportStatus(0, "Creation of BlueStar Product file failed.  No records will be processed.");
                TaskStatus = FeedTaskStatus.Failed;
                return;
            }

            // This is the only cancel check between building the file and the bulk import. Once
            // the import starts, cancellation is noticed only inside the per-row loops.
            if (Worker.CancellationPending)
            {
                ReportStatus(0, "Task cancelled.  No records were processed.");
                TaskStatus = FeedTaskStatus.Cancelled;
                return;
            }

            //import product data into sql server
            statusImportProducts = BulkInsertBlueStarPriceAvailabilityRecords();
            // Reported whether the import succeeded or failed; statusImportProducts decides
            // whether the processing steps run.
            ReportStatus(0, "Bulk BlueStar Price Availability Import complete.");

            //only process if import was successful
            if (statusImportProducts == FeedTaskStatus.Completed)
            {
                //process categories first since they will be joined when inserting products
                statusProcessCategories = ProcessBlueStarProductCategories();

                // process data
                statusProcessProducts = ProcessBlueStarProducts();
                // Each step ends by returning a status, so none of these three stays Unkown once
                // the import has completed. A step that is cancelled or fails does not stop the
                // later ones. While the cancel flag stays set, each later step breaks on its first
                // row.
                statusProcessPrices = ProcessBlueStarPrices();
            }

            //determine what to do with whole file based on all task statuses
            TaskStatus = OverallTaskStatus(statusImportProducts, statusProcessCategories, statusProcessProducts, statusProcessPrices);

            //move, rename, and archive everything
            FileCleanup();
        }

        /// <summary>
        /// Combines the four step statuses, checked in priority order: Failed, then Cancelled, then
        /// CompletedWithErrors, then Completed. Failed means the import failed, or products and
        /// categories both failed, or prices failed together with either of them. Example:
        /// categories Failed, products Completed, prices Failed gives Failed. A single failed step,
        /// or any CompletedWithErrors, gives CompletedWithErrors. Example: products Failed,
        /// categories Completed, prices Completed gives CompletedWithErrors.
        /// </summary>
        private FeedTaskStatus OverallTaskStatus(FeedTaskStatus statusImportProducts, FeedTaskStatus statusProcessCategories, FeedTaskStatus statusProcessProducts, FeedTaskStatus statusProcessPrices)
        {
            FeedTaskStatus overallStatus = FeedTaskStatus.Unkown;

            //check for failure
            if ((statusImportProducts == FeedTaskStatus.Failed) || (statusProcessProducts == FeedTaskStatus.Failed && statusProcessCategories == FeedTaskStatus.Failed)
                || (statusProcessPrices == FeedTaskStatus.Failed && (statusProcessProducts == FeedTaskStatus.Failed || statusProcessCategories == FeedTaskStatus.Failed)))
            {
                overallStatus = FeedTaskStatus.Failed;
            }
            //check for cancelled
            else if (statusProcessProducts == FeedTaskStatus.Cancelled || statusProcessCategories == FeedTaskStatus.Cancelled || statusProcessPrices == FeedTaskStatus.Cancelled)
            {
                // Reached only when no failing combination matched, so a cancel in one step
                // combined with two failed steps still reports Failed.
                overallStatus = FeedTaskStatus.Cancelled;
            }
            //check for completed with errors
            else if (statusProcessProducts == FeedTaskStatus.CompletedWithErrors || statusProcessCategories == FeedTaskStatus.CompletedWithErrors || statusProcessPrices == FeedTaskStatus.CompletedWithErrors ||
                     (statusProcessProducts == FeedTaskStatus.Failed && statusProcessCategories != FeedTaskStatus.Failed && statusProcessPrices != FeedTaskStatus.Failed) ||
                     (statusProcessCategories == FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed && statusProcessPrices != FeedTaskStatus.Failed) ||
                     (statusProcessPrices == FeedTaskStatus.Failed && statusProcessCategories != FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed) 
                    )
            {
                // Example: categories CompletedWithErrors, products Completed, prices Completed
                // gives this. Products Failed with prices Cancelled never gets here, because the
                // Cancelled branch wins first.
                overallStatus = FeedTaskStatus.CompletedWithErrors;
            }
            //everything completed fine
            else
            {
                // Reached when the import completed and every step returned Completed.
                overallStatus = FeedTaskStatus.Completed;
            }

            return overallStatus;
        }

        /// <summary>
        /// Updates prices. It fetches pending rows for this vendor from spGetBlueStarPriceUpdates,
        /// then loads or creates a ProductPrice for each row, copies Msrp and UnitCost when they
        /// differ, and saves through ProductRepository. A failing row becomes an error record, and
        /// the loop moves on. A failure outside the loop, such as the fetch itself, marks the step
        /// Failed and sends an email. Either way, the finally block writes the error file and
        /// settles the status.
        /// </summary>
        private FeedTaskStatus ProcessBlueStarPrices()
        {
            ReportStatus(0, "Processing BlueStar Price updates.");
            FeedTaskStatus status = FeedTaskStatus.Unkown;
            // Error rows reuse the input file's column layout, so the error file can be read with
            // the same description as the feed.
            List<CsvBlueStarPriceAvailabilityFile> ErrorList = new List<CsvBlueStarPriceAvailabilityFile>();
            List<VaultDbModel.spGetBlueStarPriceUpdates_Result> rec;


            try
            {

                rec = new List<spGetBlueStarPriceUpdates_Result>();
                using (VaultDbModel.VaultDbContext vaultdb = new VaultDbModel.VaultDbContext())
                {
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)vaultdb).ObjectContext.CommandTimeout = 900;
                    // Runs the stored procedure with a 900-second command timeout, which is 15
                    // minutes. The result is fully materialised with ToList before the context is
                    // disposed, so the loop below needs no open connection.
                    rec = (List<spGetBlueStarPriceUpdates_Result>)vaultdb.spGetBlueStarPriceUpdates(FeedVendorId).Distinct().ToList();
                }


                // Overwrites the shared TotalRecords left by the previous step; progress messages
                // below count against this value.
                TotalRecords = rec.Count();
                ReportStatus(0, "Processing " + TotalRecords + " total Price updates.");

                //process each record
                int i = 0;
                foreach (var row in rec)
                {
                    try
                    {
                        i++;

                        // Checked before any work on the row, so i - 1 rows have been handled.
                        // Setting status to Cancelled keeps the finally block from replacing it
                        // with Completed or CompletedWithErrors.
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + (i - 1).ToString() + " Price updates were processed out of " + TotalRecords);
                            TaskStatus = FeedTaskStatus.Cancelled;
                            status = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // Progress is reported every 100 rows, for example at 100, 200 and 300.
                        if (i % 100 == 0) ReportStatus(0, i.ToString() + " Price updates processed");
                        bool isDirty = false;

                        //get existing price or create new one
                        ProductPrice productPrice = null;
                        // A row that carries a ProductPriceId updates that existing price. A row
                        // without one creates a new price tied to the row's ProductId.
                        if (row.ProductPriceId.HasValue)
                        {
                            using (ProductRepository prodRep = new ProductRepository())
                            {
                                productPrice = prodRep.GetProductPriceById(row.ProductPriceId.Value);
                            }
                        }
                        else
                        {
                            // New prices are marked Added and stamped with the file's process date
                            // rather than the current time.
                            productPrice = new ProductPrice();
                            productPrice.ObjectState = ObjectState.Added;
                            productPrice.CreateDate = FileProcessDate;
                            productPrice.ModifyDate = FileProcessDate;
                            productPrice.ProductId = row.ProductId;
                        }

                        // Only values that differ set isDirty, so unchanged existing prices keep
                        // their ModifyDate.
                        if (productPrice.Msrp != row.Msrp)
                        {
                            productPrice.Msrp = row.Msrp;
                            isDirty = true;
                        }
                        if (productPrice.UnitCost != row.UnitCost)
                        {
                            // If the incoming UnitCost is null and the stored cost differs, .Value
                            // throws. The row-level catch then turns it into an error record.
                            productPrice.UnitCost = row.UnitCost.Value;
                            isDirty = true;
                        }

                        //check for dirty records
                        if (isDirty && productPrice.ObjectState != ObjectState.Added)
                        {
                            // Only existing records move to Modified. A new record stays Added
                            // even when fields changed, and it already carries its ModifyDate from
                            // creation.
                            productPrice.ObjectState = ObjectState.Modified;
                            productPrice.ModifyDate = FileProcessDate;
                        }

                        //save new or existing price
                        using (ProductRepository prodRep = new ProductRepository())
                        {
                            // Called for every row, whether or not anything changed; the
                            // ObjectState set above tells the repository what to do with the
                            // price.
                            prodRep.InsertOrUpdateProductPriceNew(productPrice);
                        }
                    }
                    catch (Exception ex)
                    {
                        CsvBlueStarPriceAvailabilityFile error = new CsvBlueStarPriceAvailabilityFile();
                        // The error record keeps the part number, cost and MSRP of the failing row
                        // along with the formatted exception text.
                        error = CreateErrorRecord(row, GlobalMethods.FormatErrorMessage(ex));
                        ErrorList.Add(error);
                    }
                }


            }
            catch (Exception ex)
            {
                // Reached when the fetch or something outside the per-row try throws. Rows already
                // saved stay saved, and the step reports Failed regardless of how many rows
                // succeeded.
                status = FeedTaskStatus.Failed;
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessBlueStarPrices", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                // Runs on success, cancel and failure alike. TotalErrors is overwritten with this
                // step's count, and the error file is written only when at least one row failed.
                TotalErrors = ErrorList.Count;
                if (TotalErrors > 0)
                {
                    // Prices write their errors to ErrorPriceFileName, products to ErrorProductFileName.
                    ErrorFileCsvContext.Write(ErrorList, ErrorPriceFileName, CsvBlueStarPriceAvailabilityFile.FileDescription);
                    ReportStatus(0, TotalErrors.ToString() + " total Errors.  Error file : " + ErrorFullFilePath);
                }

                if (status == FeedTaskStatus.Unkown)
                {
                    // Only a status still Unkown is derived here. Example: 500 rows with 3
                    // failures gives CompletedWithErrors, and 0 failures gives Completed;
                    // Cancelled and Failed pass through unchanged.
                    if (TotalErrors > 0) status = FeedTaskStatus.CompletedWithErrors; else status = FeedTaskStatus.Completed;
                }

                ReportStatus(0, "Finished processing BlueStar Price updates.");

                ErrorList = null;
                rec = null;
            }

            return status;
        }

        /// <summary>
        /// Builds a price error row in the feed's column layout. Only the part number, cost and
        /// MSRP come from the failing row, with null cost or MSRP written as 0; the other columns
        /// are blank or zero.
        /// </summary>
        private CsvBlueStarPriceAvailabilityFile CreateErrorRecord(VaultDbModel.spGetBlueStarPriceUpdates_Result rec, string error)
        {
            return new CsvBlueStarPriceAvailabilityFile()
            {
                recordType = "",
                mfgName = string.Empty,
                mfgPartNo = rec.MfgPartNo,
                serial = "",
                tngble = string.Empty,
                productDescription = string.Empty,
                price = rec.UnitCost.HasValue ? rec.UnitCost.Value : 0,
                msrp = rec.Msrp.HasValue ? rec.Msrp.Value : 0,
                qty = 0,
                weight = 0,
                cntryOrg = "",
                materialProductCategory = string.Empty,
                mfgCode = "",
                processingError = error
            };
        }

        /// <summary>
        /// Updates product data for this vendor and file date. Each row is matched to a
        /// ProductParent by manufacturer part number and to a Product under it by vendor, vendor
        /// SKU and part number. Missing description, dimension and inventory records are created,
        /// changed fields are copied, and the whole parent graph is saved in one repository call.
        /// Error handling, status and error-file logic follow the same pattern as
        /// ProcessBlueStarPrices, but failures are written to the product error file.
        /// </summary>
        private FeedTaskStatus ProcessBlueStarProducts()
        {
            ReportStatus(0, "Processing BlueStar Product updates.");
            FeedTaskStatus status = FeedTaskStatus.Unkown;
            List<CsvBlueStarPriceAvailabilityFile> ErrorList = new List<CsvBlueStarPriceAvailabilityFile>();
            List<spGetBlueStarProductUpdates_Result> rec;

            try
            {

                rec = new List<spGetBlueStarProductUpdates_Result>();
                using (VaultDbModel.VaultDbContext vaultdb = new VaultDbModel.VaultDbContext())
                {
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)vaultdb).ObjectContext.CommandTimeout = 900;
                    // Unlike the price and category procedures, this one also takes
                    // FileProcessDate.
                    rec = (List<spGetBlueStarProductUpdates_Result>)vaultdb.spGetBlueStarProductUpdates(FeedVendorId, FileProcessDate).Distinct().ToList();
                }

                TotalRecords = rec.Count();
                ReportStatus(0, "Processing " + TotalRecords + " total Product updates.");

                //process each record
                int i = 0;
                foreach (var enumRec in rec)
                {
                    try
                    {
                        i++;

                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + (i - 1).ToString() + " Product updates were processed out of " + TotalRecords);
                            TaskStatus = FeedTaskStatus.Cancelled;
                            status = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // Progress is reported every 200 rows.
                        if (i % 200 == 0) ReportStatus(0, i.ToString() + " Product updates processed");

                        //get existing parent or create new one
                        ProductParent productParent = null;
                        using (ProductRepository prodRep = new ProductRepository())
                        {
                            // The parent is looked up by the part number as it arrives, but new
                            // parents store it upper-cased.
                            productParent = prodRep.GetProductParentByMfgPartNo(enumRec.MfgPartNo);
                        }

                        if (productParent == null)
                        {
                            productParent = new ProductParent();
                            productParent.ObjectState = ObjectState.Added;
                            productParent.CreateDate = FileProcessDate;
                            productParent.CreateVendorId = FeedVendorId;
                            // A new parent records which vendor created it, and its part number is
                            // stored upper-cased.
                            productParent.MfgPartNo = enumRec.MfgPartNo.ToUpper();
                        }


                        //get existing Product or create new one
                        Product product = null;
                        // Matches within the loaded parent by vendor, vendor SKU and a
                        // case-insensitive part number. If two products match, SingleOrDefault
                        // throws and the row becomes an error record.
                        product = productParent.Products.Where(p => (p.VendorId == FeedVendorId) && (p.VendorSku == enumRec.VendorSku) && (p.MfgPartNo.ToUpper() == enumRec.MfgPartNo.ToUpper())).SingleOrDefault();
                        if (product == null)
                        {
                            product = new Product();
                            product.ObjectState = ObjectState.Added;
                            product.CreateDate = FileProcessDate;
                            product.ModifyDate = FileProcessDate;
                            product.Valid = true;
                            product.VendorId = FeedVendorId;
                            product.MfgPartNo = enumRec.MfgPartNo.ToUpper();
                            product.VendorSku = enumRec.VendorSku;
                            // The new product is added to the parent's Products collection, so
                            // saving the parent later saves the product with it.
                            productParent.Products.Add(product);
                        }

                        bool isDirty = false;


                        // Manufacturer names are stored upper-cased. A null MfgName throws here,
                        // and the row is recorded as an error.
                        if (product.MfgName != enumRec.MfgName.ToUpper())
                        {
                            product.MfgName = enumRec.MfgName.ToUpper();
                            isDirty = true;
                        }
                        // Only the MfgName change can mark the product itself dirty; the other
                        // fields below track their own dirty flags.
                        if (isDirty && product.ObjectState != ObjectState.Added)
                        {
                            product.ObjectState = ObjectState.Modified;
                            product.ModifyDate = FileProcessDate;
                        }


                        //get existing description or create new one
                        ProductDescription productDescription = null;
                        // The description hangs off the product. When one does not exist, it is
                        // created with user 0 as creator and modifier and attached to the product.
                        productDescription = product.ProductDescription;
                        if (productDescription == null)
                        {
                            productDescription = new ProductDescription();
                            productDescription.ObjectState = ObjectState.Added;
                            productDescription.CreateDate = FileProcessDate;
                            productDescription.CreateUser = 0;
                            productDescription.ModifyDate = FileProcessDate;
                            productDescription.ModifyUser = 0;
                            product.ProductDescription = productDescription;
                        }


                        //update description
                        bool isDescriptionDirty = false;
                        // A blank incoming UPC never overwrites a stored one; the UPC changes only
                        // when the normalised incoming value is non-empty and differs.
                        if (productDescription.Upc != StringUtil.ToStringForDatabase(enumRec.Upc) && !string.IsNullOrEmpty(StringUtil.ToStringForDatabase(enumRec.Upc)))
                        {
                            productDescription.Upc = StringUtil.ToStringForDatabase(enumRec.Upc);
                            isDescriptionDirty = true;
                        }
                        if (productDescription.ShortDescription != enumRec.ShortDescription)
                        {
                            productDescription.ShortDescription = enumRec.ShortDescription;
                            isDescriptionDirty = true;
                        }
                        if (productDescription.LongDescription != enumRec.LongDescription)
                        {
                            productDescription.LongDescription = enumRec.LongDescription;
                            isDescriptionDirty = true;
                        }
                        if (productDescription.TechnicalSpecs != StringUtil.ToStringForDatabase(enumRec.TechnicalSpecs))
                        {
                            productDescription.TechnicalSpecs = StringUtil.ToStringForDatabase(enumRec.TechnicalSpecs);
                            isDescriptionDirty = true;
                        }
                        if (productDescription.ImageUrl != StringUtil.ToStringForDatabase(enumRec.ImageUrl))
                        {
                            productDescription.ImageUrl = StringUtil.ToStringForDatabase(enumRec.ImageUrl);
                            isDescriptionDirty = true;
                        }
                        if (productDescription.CategoryCode != enumRec.CategoryCode)
                        {
                            productDescription.CategoryCode = enumRec.CategoryCode;
                            isDescriptionDirty = true;
                        }

                        // Flag columns are converted by StringUtil.ToBoolean before comparing, so
                        // the stored booleans change only when the converted value differs.
                        if (productDescription.VirtualProduct != StringUtil.ToBoolean(enumRec.VirtualProduct))
                        {
                            productDescription.VirtualProduct = StringUtil.ToBoolean(enumRec.VirtualProduct);
                            isDescriptionDirty = true;
                        }
                        if (productDescription.DropShip != StringUtil.ToBoolean(enumRec.DropShip))
                        {
                            productDescription.DropShip = StringUtil.ToBoolean(enumRec.DropShip);
                            isDescriptionDirty = true;
                        }
                        if (productDescription.Refurbished != StringUtil.ToBoolean(enumRec.Refurbished))
                        {
                            productDescription.Refurbished = StringUtil.ToBoolean(enumRec.Refurbished);
                            isDescriptionDirty = true;
                        }
                        if (productDescription.Authorized != StringUtil.ToBoolean(enumRec.Authorized))
                        {
                            productDescription.Authorized = StringUtil.ToBoolean(enumRec.Authorized);
                            isDescriptionDirty = true;
                        }
                        // The discontinued date changes only when the Discontinued flag itself
                        // changes. Turning the flag on stamps the file's process date, and turning
                        // it off clears the date.
                        if (productDescription.Discontinued != StringUtil.ToBoolean(enumRec.Discontinued))
                        {
                            productDescription.Discontinued = StringUtil.ToBoolean(enumRec.Discontinued);
                            isDescriptionDirty = true;

                            //set date on change
                            if (StringUtil.ToBoolean(enumRec.Discontinued))
                            {
                                if (productDescription.DiscontinuedDate == null || productDescription.DiscontinuedDate != FileProcessDate)
                                {
                                    productDescription.DiscontinuedDate = FileProcessDate;
                                    isDescriptionDirty = true;
                                }
                            }
                            else
                            {
                                //clear date
                                if (productDescription.DiscontinuedDate != null)
                                {
                                    productDescription.DiscontinuedDate = null;
                                    isDescriptionDirty = true;
                                }
                            }
                        }
                        if (productDescription.SpecialOrder != StringUtil.ToBoolean(enumRec.SpecialOrder))
                        {
                            productDescription.SpecialOrder = StringUtil.ToBoolean(enumRec.SpecialOrder);
                            isDescriptionDirty = true;
                        }
                        if (productDescription.Returnable != StringUtil.ToBoolean(enumRec.Returnable))
                        {
                            productDescription.Returnable = StringUtil.ToBoolean(enumRec.Returnable);
                            isDescriptionDirty = true;
                        }
                        if (productDescription.FreightException != StringUtil.ToBoolean(enumRec.FreightException))
                        {
                            productDescription.FreightException = StringUtil.ToBoolean(enumRec.FreightException);
                            isDescriptionDirty = true;
                        }
                        if (productDescription.RequiresEndUserInfo != StringUtil.ToBoolean(enumRec.RequiresEndUserInfo))
                        {
                            productDescription.RequiresEndUserInfo = StringUtil.ToBoolean(enumRec.RequiresEndUserInfo);
                            isDescriptionDirty = true;
                        }


                        // Same rule as for the other entities: only an existing description
                        // becomes Modified, and its modifier is set to user 0.
                        if (isDescriptionDirty && productDescription.ObjectState != ObjectState.Added)
                        {
                            productDescription.ObjectState = ObjectState.Modified;
                            productDescription.ModifyDate = FileProcessDate;
                            productDescription.ModifyUser = 0;
                        }


                        //get existing dimension or create new one
                        ProductDimension productDimension = null;
                        // A new dimension record is attached to the product. It is then filled
                        // from the row's Length, Width, Height and ShipWeight, copied as-is when
                        // they differ.
                        productDimension = product.ProductDimension;
                        if (productDimension == null)
                        {
                            productDimension = new ProductDimension();
                            productDimension.ObjectState = ObjectState.Added;
                            productDimension.CreateDate = FileProcessDate;
                            productDimension.ModifyDate = FileProcessDate;
                            product.ProductDimension = productDimension;
                        }


                        //update dimension
                        bool isDimensionDirty = false;
                        if (productDimension.Length != enumRec.Length)
                        {
                            productDimension.Length = enumRec.Length;
                            isDimensionDirty = true;
                        }
                        if (productDimension.Width != enumRec.Width)
                        {
                            productDimension.Width = enumRec.Width;
                            isDimensionDirty = true;
                        }
                        if (productDimension.Height != enumRec.Height)
                        {
                            productDimension.Height = enumRec.Height;
                            isDimensionDirty = true;
                        }
                        if (productDimension.ShipWeight != enumRec.ShipWeight)
                        {
                            productDimension.ShipWeight = enumRec.ShipWeight;
                            isDimensionDirty = true;
                        }
                        if (isDimensionDirty && productDimension.ObjectState != ObjectState.Added)
                        {
                            productDimension.ObjectState = ObjectState.Modified;
                            productDimension.ModifyDate = FileProcessDate;
                        }


                        //get existing inventory or create new one
                        ProductInventory productInventory = null;
                        // A new inventory record is attached to the product in the same way, so a
                        // product ends up with description, dimension and inventory children.
                        productInventory = product.ProductInventory;
                        if (productInventory == null)
                        {
                            productInventory = new ProductInventory();
                            productInventory.ObjectState = ObjectState.Added;
                            productInventory.CreateDate = FileProcessDate;
                            productInventory.ModifyDate = FileProcessDate;
                            product.ProductInventory = productInventory;
                        }


                        //update inventory
                        bool isInventoryDirty = false;
                        if (productInventory.QtyAvailable != enumRec.QtyAvail)
                        {
                            // QtyAvail is nullable, as CreateErrorRecord shows. If it reaches this
                            // cast with no value, the cast throws and the row is recorded as an
                            // error.
                            productInventory.QtyAvailable = (int)enumRec.QtyAvail;
                            isInventoryDirty = true;
                        }

                        if (isInventoryDirty && productInventory.ObjectState != ObjectState.Added)
                        {
                            productInventory.ObjectState = ObjectState.Modified;
                            productInventory.ModifyDate = FileProcessDate;
                        }


                        //save parent which includes product, productdescription, productdimensions, and inventory
                        try
                        {
                            using (ProductRepository prodRep = new ProductRepository())
                            {
                                // One call saves the parent and, through it, the product and its
                                // description, dimension and inventory, using each object's
                                // ObjectState.
                                prodRep.InsertOrUpdateProductParent(productParent);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed save is caught here, so it adds exactly one error record
                            // and the loop continues with the next row.
                            CsvBlueStarPriceAvailabilityFile error = new CsvBlueStarPriceAvailabilityFile();
                            error = CreateErrorRecord(enumRec, GlobalMethods.FormatErrorMessage(ex));
                            ErrorList.Add(error);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches errors thrown while matching or updating the row before the
                        // save, such as a duplicate product match or a null name.
                        CsvBlueStarPriceAvailabilityFile error = new CsvBlueStarPriceAvailabilityFile();
                        error = CreateErrorRecord(enumRec, GlobalMethods.FormatErrorMessage(ex));
                        ErrorList.Add(error);
                    }
                }


            }
            catch (Exception ex)
            {
                // Same as in the price step: a failure outside the row loop marks this step Failed
                // and sends an email.
                status = FeedTaskStatus.Failed;
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessBlueStarProducts", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                TotalErrors = ErrorList.Count;
                if (TotalErrors > 0)
                {
                    // Product failures go to the product error file, not the price or category
                    // one.
                    ErrorFileCsvContext.Write(ErrorList, ErrorProductFileName, CsvBlueStarPriceAvailabilityFile.FileDescription);
                    ReportStatus(0, TotalErrors.ToString() + " total Errors.  Error file : " + ErrorFullFilePath);
                }

                if (status == FeedTaskStatus.Unkown)
                {
                    if (TotalErrors > 0) status = FeedTaskStatus.CompletedWithErrors; else status = FeedTaskStatus.Completed;
                }

                ReportStatus(0, "Finished processing BlueStar Product updates.");

                ErrorList = null;
                rec = null;
            }

            return status;
        }

        /// <summary>
        /// Builds a product error row that keeps more of the failing data than the price version.
        /// It fills in the name, part number, description, category and quantity, writes
        /// VirtualProduct's text into the tngble column, and writes null cost, MSRP or quantity as
        /// 0.
        /// </summary>
        private CsvBlueStarPriceAvailabilityFile CreateErrorRecord(VaultDbModel.spGetBlueStarProductUpdates_Result rec, string error)
        {
            return new CsvBlueStarPriceAvailabilityFile()
            {
                recordType = "",
                mfgName = rec.MfgName,
                mfgPartNo = rec.MfgPartNo,
                serial = "",
                tngble = rec.VirtualProduct.ToString(),
                productDescription = rec.ShortDescription,
                price = rec.UnitCost.HasValue ? rec.UnitCost.Value : 0,
                msrp = rec.Msrp.HasValue ? rec.Msrp.Value : 0,
                qty = rec.QtyAvail.HasValue ? rec.QtyAvail.Value : 0,
                weight = 0,
                cntryOrg = "",
                materialProductCategory = rec.CategoryCode,
                mfgCode = "",
                processingError = error
            };
        }

        /// <summary>
        /// Creates or updates this vendor's product categories. Each category code is split on dots
        /// into up to three level descriptions and compared with the stored category, and the
        /// category is saved when it changed. It runs before products so categories exist when
        /// products are inserted. Failures are written to the category error file, and status
        /// handling matches the other steps.
        /// </summary>
        private FeedTaskStatus ProcessBlueStarProductCategories()
        {
            ReportStatus(0, "Processing BlueStar Product Category updates.");
            FeedTaskStatus status = FeedTaskStatus.Unkown;
            List<CsvVendorProductCategoryErrorFile> ErrorList = new List<CsvVendorProductCategoryErrorFile>();
            List<spGetBlueStarProductCategoryUpdates_Result> rec;

            try
            {

                rec = new List<spGetBlueStarProductCategoryUpdates_Result>();
                using (VaultDbModel.VaultDbContext vaultdb = new VaultDbModel.VaultDbContext())
                {
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)vaultdb).ObjectContext.CommandTimeout = 900;
                    // Unlike the other two steps, the result is taken without Distinct.
                    rec = vaultdb.spGetBlueStarProductCategoryUpdates(FeedVendorId).ToList();
                }

                TotalRecords = rec.Count();
                ReportStatus(0, "Processing " + TotalRecords + " total Product Category updates.");

                //process each record
                int i = 0;
                foreach (var enumRec in rec)
                {
                    try
                    {
                        i++;

                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + (i - 1).ToString() + " Product Category updates were processed out of " + TotalRecords);
                            TaskStatus = FeedTaskStatus.Cancelled;
                            status = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // Progress is reported every 50 rows.
                        if (i % 50 == 0) ReportStatus(0, i.ToString() + " Product Category updates processed");

                        //parse out category levels into seperate and distinct variables
                        //Blue star returns PAR.104.AAET A/V - presentation media video conversion in single category code
                        //Seperate array into separate level description variables
                        String[] CategoryLevels = enumRec.CategoryCode.Split('.');
                        String LevelOne = null;
                        String LevelTwo = null;
                        String LevelThree = null;
                        // Split always yields at least one part, so LevelOne is always set; an
                        // empty code gives an empty LevelOne and null levels two and three.
                        if (CategoryLevels.Length >= 1) LevelOne = CategoryLevels[0].Trim();
                        if (CategoryLevels.Length >= 2) LevelTwo = CategoryLevels[1].Trim();
                        if (CategoryLevels.Length >= 3) LevelThree = CategoryLevels[2].Trim();
                        // Example: "PAR.104.AAET A/V" gives "PAR", "104" and "AAET A/V". A
                        // four-part code "A.B.C.D" gives level three "C D", and any parts after
                        // the fourth are dropped.
                        if (CategoryLevels.Length >= 4) LevelThree += " " + CategoryLevels[3].Trim();

                        VendorProductCategory productCategory = null;
                        // Rows with an existing ProductCategoryId load that category; others
                        // create a new one.
                        if (enumRec.ProductCategoryId.HasValue)
                        {
                            using (ProductRepository prodRep = new ProductRepository())
                            {
                                productCategory = prodRep.GetVendorProductCategory(enumRec.ProductCategoryId.Value);
                            }
                        }
                        else
                        {
                            productCategory = new VendorProductCategory();
                            productCategory.ObjectState = ObjectState.Added;
                            productCategory.CreateDate = FileProcessDate;
                            productCategory.ModifyDate = FileProcessDate;
                            productCategory.VendorId = FeedVendorId;
                            // New categories are created with Export set to true; existing
                            // categories keep their stored Export value.
                            productCategory.Export = true;
                        }

                        // If an id was given but the repository returned nothing, the row is
                        // skipped without an error record.
                        if (productCategory != null)
                        {
                            bool isDirty = false;

                            // The full unsplit code is stored alongside the parsed levels, and any
                            // difference marks the category dirty.
                            if (productCategory.Code != enumRec.CategoryCode)
                            {
                                productCategory.Code = enumRec.CategoryCode;
                                isDirty = true;
                            }
                            if (productCategory.LevelOneDescription != StringUtil.ToStringForDatabase(LevelOne))
                            {
                                productCategory.LevelOneDescription = StringUtil.ToStringForDatabase(LevelOne);
                                isDirty = true;
                            }
                            if (productCategory.LevelTwoDescription != StringUtil.ToStringForDatabase(LevelTwo))
                            {
                                productCategory.LevelTwoDescription = StringUtil.ToStringForDatabase(LevelTwo);
                                isDirty = true;
                            }
                            if (productCategory.LevelThreeDescription != StringUtil.ToStringForDatabase(LevelThree))
                            {
                                productCategory.LevelThreeDescription = StringUtil.ToStringForDatabase(LevelThree);
                                isDirty = true;
                            }

                            // Only an existing category becomes Modified and gets a new
                            // ModifyDate.
                            if (isDirty && productCategory.ObjectState != ObjectState.Added)
                            {
                                productCategory.ObjectState = ObjectState.Modified;
                                productCategory.ModifyDate = FileProcessDate;
                            }

                            //now save
                            try
                            {
                                using (ProductRepository prodRep = new ProductRepository())
                                {
                                    // Saved even when nothing changed; the ObjectState tells the
                                    // repository whether to insert, update or leave it.
                                    prodRep.InsertOrUpdateVendorProductCategory(productCategory);
                                }
                            }
                            catch (Exception ex)
                            {
                                CsvVendorProductCategoryErrorFile error = new CsvVendorProductCategoryErrorFile();
                                error = CreateErrorRecord(enumRec, GlobalMethods.FormatErrorMessage(ex));
                                ErrorList.Add(error);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Errors thrown before the save, such as a null CategoryCode in Split, add
                        // an empty error entry. It counts toward TotalErrors, but it carries no
                        // fields from the row and no message.
                        CsvVendorProductCategoryErrorFile error = new CsvVendorProductCategoryErrorFile();
                        ErrorList.Add(error);
                    }
                }
                rec = null;


            }
            catch (Exception ex)
            {
                status = FeedTaskStatus.Failed;
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessBlueStarProductCategories", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                TotalErrors = ErrorList.Count;
                if (TotalErrors > 0)
                {
                    // Category failures go to their own error file, using the category error
                    // record type.
                    ErrorFileCsvContext.Write(ErrorList, ErrorProductCategoryFileName, CsvBlueStarPriceAvailabilityFile.FileDescription);
                    ReportStatus(0, TotalErrors.ToString() + " total Errors.  Error file : " + ErrorFullFilePath);
                }

                if (status == FeedTaskStatus.Unkown)
                {
                    // Derives Completed or CompletedWithErrors the same way as the other steps.
                    if (TotalErrors > 0) status = FeedTaskStatus.CompletedWithErrors; else status = FeedTaskStatus.Completed;
                }
                ReportStatus(0, "Finished processing Blue Star Product Category updates.");


                ErrorList = null;
                rec = null;
            }

            return status;
        }

        /// <summary>
        /// Copies the id, code and level descriptions from the stored procedure row, not the levels
        /// parsed from the code. The id column is left unset when the row had no id.
        /// </summary>
        private CsvVendorProductCategoryErrorFile CreateErrorRecord(VaultDbModel.spGetBlueStarProductCategoryUpdates_Result rec, string error)
        {
            CsvVendorProductCategoryErrorFile errorRecord = new CsvVendorProductCategoryErrorFile();
            if (rec.ProductCategoryId.HasValue)
            {
                errorRecord.productCategoryId = rec.ProductCategoryId.Value.ToString();
            }
            errorRecord.code = rec.CategoryCode;
            errorRecord.levelOneDescription = rec.LevelOneDescription;
            errorRecord.levelTwoDescription = rec.LevelTwoDescription;
            errorRecord.levelThreeDescription = rec.LevelThreeDescription;
            errorRecord.processingError = error;

            return errorRecord;
        }

        /// <summary>
        /// Has the database bulk-load the tab-separated file at FileBulkImportFullPath through a
        /// stored procedure, with a 900-second timeout. Returns only Completed or Failed.
        /// </summary>
        private FeedTaskStatus BulkInsertBlueStarPriceAvailabilityRecords()
        {
            FeedTaskStatus status = FeedTaskStatus.Unkown;
            ReportStatus(0, "Beginning BlueStar Price Availability record import");

            try
            {
                //perform bulk insert to database
                int? result;
                using (VaultDbModel.VaultDbContext vaultdb = new VaultDbModel.VaultDbContext())
                {
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)vaultdb).ObjectContext.CommandTimeout = 900;
                    result = vaultdb.spBulkInsertBlueStarPriceAvailability(FileBulkImportFullPath).FirstOrDefault();
                }
                // A null result or -1 from the procedure counts as failure. Any other value,
                // including 0, counts as success.
                if (result == null || result == -1)
                {
                    ReportStatus(0, "Error performing BlueStar Price Availability record Import.  No records will be processed.");
                    // The message body uses HTML line breaks, so the email is expected to render
                    // HTML.
                    Email.SendErrorEmail("VendorProcessor", TaskDescription + " BulkInsertBlueStarPriceAvailabilityRecords", "Error performing BlueStar Price Availability record import.<br/><br />File Path: " + FileCsvFullPath);
                    status = FeedTaskStatus.Failed;
                }
            }
            catch (Exception ex)
            {
                ReportStatus(0, "Error performing Bulk BlueStar Price Availability record import: " + GlobalMethods.FormatErrorMessage(ex));
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " BulkInsertBlueStarPriceAvailabilityRecords", "File Path: " + FileCsvFullPath);
                status = FeedTaskStatus.Failed;
            }
            finally
            {
                // Anything not already marked Failed becomes Completed.
                if (status == FeedTaskStatus.Unkown) status = FeedTaskStatus.Completed;
            }

            return status;
        }

        /// <summary>
        /// Reads the CSV with LINQtoCSV using the feed's file description and writes every record
        /// as one tab-separated line to FileBulkImportFullPath for the bulk import. Returns false,
        /// and sets TaskStatus to Failed, if parsing or writing throws. Data errors in the file
        /// surface as AggregatedException while the records are enumerated.
        /// </summary>
        private bool CreateBulkInsertBlueStarProductFile()
        {
            bool success = true;
            try
            {
                FileCsvDescription = CsvBlueStarPriceAvailabilityFile.FileDescription;
                FileCsvContext = new CsvContext();
                // The CsvContext and description are stored on the shared base members, so later
                // code that reads them sees this file's settings.
                IEnumerable<CsvBlueStarPriceAvailabilityFile> productData = FileCsvContext.Read<CsvBlueStarPriceAvailabilityFile>(FileCsvFullPath, FileCsvDescription);

                //set total records
                TotalRecords = productData.Count();

                // TotalRecords here is the number of parsed CSV records; each processing step
                // later replaces it with its own count.
                ReportStatus(0, "Creating bulk import text file for " + TotalRecords + " records");

                int rowCount = 0;
                StringBuilder builder = new StringBuilder();
                // Despite its name, quote holds a tab (character 9). Each of the 13 fields is
                // followed by a tab, including the last one before the line break, and the columns
                // keep the CSV record's field order.
                string quote = ((char)9).ToString();
                foreach (CsvBlueStarPriceAvailabilityFile record in productData)
                {
                    rowCount++;
                    if (rowCount != 0)
                    {
                        builder.Append(record.recordType + quote);
                        builder.Append(record.mfgName + quote);
                        builder.Append(record.mfgPartNo + quote);
                        builder.Append(record.serial + quote);
                        builder.Append(record.tngble + quote);
                        builder.Append(record.productDescription + quote);
                        builder.Append(record.price + quote);
                        builder.Append(record.msrp + quote);
                        builder.Append(record.qty + quote);
                        builder.Append(record.weight + quote);
                        builder.Append(record.cntryOrg + quote);
                        builder.Append(record.materialProductCategory + quote);
                        builder.Append(record.mfgCode + quote);
                        builder.AppendLine();

                    }
                }

                //save new file to disk
                using (StreamWriter outfile = new StreamWriter(FileBulkImportFullPath))
                {
                    // The StreamWriter creates the file or overwrites an existing one at that
                    // path, so each run starts from an empty import file.
                    outfile.Write(builder.ToString());
                }
            }
            catch (AggregatedException ex)
            {
                // LINQtoCSV stores the failing type, the file name and the list of individual data
                // errors in the exception's Data dictionary under these keys.
                string dataTypeName = ex.Data["TypeName"].ToString();
                string dataTypeFileName = ex.Data["FileName"].ToString();
                string errors = string.Empty;
                List<Exception> errorList = (List<Exception>)ex.Data["InnerExceptionsList"];
                ReportStatus(0, "File failed to parse due to the following data issues: ");
                foreach (Exception error in errorList)
                {
                    errors = errors + GlobalMethods.FormatErrorMessage(error) + "<br />";
                    // Errors are accumulated before each report, so the nth status message repeats
                    // all messages up to and including the nth error.
                    ReportStatus(0, "Error: " + errors);
                }
                // Sent under General.SourceApplicationName, which the constructor sets, and
                // includes every collected data error in the body.
                Email.SendErrorEmail(ex, (General.SourceApplicationName), TaskDescription + " - CreateBulkInsertBlueStarAvailabilityFile", "An error occurred while reading the file. " + errors);
                TaskStatus = FeedTaskStatus.Failed;
                success = false;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing input file or a write error, sends a
                // general email and also fails the task.
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - CreateBulkInsertBlueStarPriceAvailabilityFile", "An error occurred while processing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
                TaskStatus = FeedTaskStatus.Failed;
                success = false;
            }
            // ProcessFile stops before the bulk import when this returns false.
            return success;
        }
    }
}
