/*
 * Loads a tab-separated vendor price file and applies it to the vendor's product categories,
 * products and prices. ProcessFile first rewrites the source file into a bulk-import file, without
 * its header row and with quotes stripped. It then has a stored procedure load that file, and only
 * if the load completes does it run three stages in order: categories, products, prices. Each
 * stage pulls its work list from a stored procedure keyed by FeedVendorId, saves records one at a
 * time through short-lived ProductRepository instances, and collects per-record failures into an
 * error CSV. The stages share TotalRecords, TotalErrors, Worker and FileProcessDate, and
 * OverallTaskStatus folds the four stage statuses into the single TaskStatus.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Text;
using VaultDataLayer.Models;
using VaultDbModel;
using VaultIntegrationProcessor.BLL;
using VaultIntegrationProcessor.Feeds.FileDefinitions;
using Calvino.EnterpriseLibrary;

namespace VaultIntegrationProcessor.Feeds.BLL
{
    /// <summary>
    /// Feed task for one vendor's price file. It holds no fields of its own and keeps its state in
    /// the inherited members it reads and writes.
    /// </summary>
    class CdwPriceFeed : BaseFeed
    {
        public CdwPriceFeed()
            : base()
        { }

        /// <summary>
        /// Does nothing when FileIsReadyToBeProcessed returns false, so TaskStatus keeps whatever
        /// value it already had.
        /// </summary>
        public override void DoWork()
        {
            if (this.FileIsReadyToBeProcessed())
            {
                this.ProcessFile();
            }
        }

        /// <summary>
        /// Runs file creation, bulk import and the three update stages in sequence. On the two
        /// early returns TaskStatus is set directly and FileCleanup is not called. On the normal
        /// path TaskStatus comes from OverallTaskStatus.
        /// </summary>
        public override void ProcessFile()
        {
            // Every status starts as Unkown. When the import fails the three stages never run and
            // keep that value, which OverallTaskStatus does not treat as a failure.
            FeedTaskStatus statusImportProducts = FeedTaskStatus.Unkown;
            FeedTaskStatus statusProcessProducts = FeedTaskStatus.Unkown;
            FeedTaskStatus statusProcessCategories = FeedTaskStatus.Unkown;
            FeedTaskStatus statusProcessPrices = FeedTaskStatus.Unkown;

            // Without a bulk file the stored procedure has nothing to load, so the method stops
            // here before touching the database.
            if (this.CreateBulkInsertCdwPriceFile() == false)
            {
                this.ReportStatus(0, "Creation of CDW Price file failed.  No records will be processed.");
                this.TaskStatus = FeedTaskStatus.Failed;

                return;
            }

            // This is the only cancellation check between file creation and the import. After the
            // import, each stage checks Worker.CancellationPending at every record.
            if (this.Worker.CancellationPending)
            {
                this.ReportStatus(0, "Task cancelled.  No records were processed.");
                this.TaskStatus = FeedTaskStatus.Cancelled;
                return;
            }

            statusImportProducts = this.BulkInsertCdwPriceRecords();

            this.ReportStatus(0, "Bulk CDW Price Import complete.");

            // Stages run only after a completed import. Each reads its work list fresh when it
            // starts, so rows saved by an earlier stage are already in the database when the next
            // stage's stored procedure runs.
            if (statusImportProducts == FeedTaskStatus.Completed)
            {
                // The three stages run back to back with no cancellation check between them. If a
                // cancel is pending, each later stage still starts, then breaks at its first
                // record and returns Cancelled.
                statusProcessCategories = this.ProcessCdwProductCategories();
                statusProcessProducts = this.ProcessCdwProducts();
                statusProcessPrices = this.ProcessCdwPrices();
            }

            // Stages also write TaskStatus themselves on cancel, but this assignment overwrites
            // whatever they set.
            this.TaskStatus = OverallTaskStatus(statusImportProducts, statusProcessCategories, statusProcessProducts, statusProcessPrices);

            // Reached only on the normal path, whether or not the stages succeeded.
            this.FileCleanup();
        }

        /// <summary>
        /// Combines the import status and the three stage statuses. The checks are ordered failure,
        /// then cancel, then partial success, then success, so the first matching rule wins.
        /// </summary>
        private FeedTaskStatus OverallTaskStatus(FeedTaskStatus statusImportProducts, FeedTaskStatus statusProcessCategories, FeedTaskStatus statusProcessProducts, FeedTaskStatus statusProcessPrices)

        {
            FeedTaskStatus taskStatus = FeedTaskStatus.Unkown;

            // The whole task fails if the import failed, or if products and categories both
            // failed, or if prices failed together with either of the other two. For example,
            // import Completed, categories Failed, products Completed and prices Failed matches
            // the third clause and yields Failed.
            if (statusImportProducts == FeedTaskStatus.Failed
                || (statusProcessProducts == FeedTaskStatus.Failed && statusProcessCategories == FeedTaskStatus.Failed)
                || (statusProcessPrices == FeedTaskStatus.Failed && (statusProcessProducts == FeedTaskStatus.Failed || statusProcessCategories == FeedTaskStatus.Failed)))
            {
                taskStatus = FeedTaskStatus.Failed;
            }
            else if (statusProcessProducts == FeedTaskStatus.Cancelled || statusProcessCategories == FeedTaskStatus.Cancelled || statusProcessPrices == FeedTaskStatus.Cancelled)
            {
                // Reached only when no failure rule matched. A cancel in any stage therefore
                // outranks the CompletedWithErrors cases. For example, categories Failed with
                // products Cancelled gives Cancelled.
                taskStatus = FeedTaskStatus.Cancelled;
            }
            else if (statusProcessProducts == FeedTaskStatus.CompletedWithErrors
                     || statusProcessCategories == FeedTaskStatus.CompletedWithErrors
                     || statusProcessPrices == FeedTaskStatus.CompletedWithErrors
                     || (statusProcessProducts == FeedTaskStatus.Failed && statusProcessCategories != FeedTaskStatus.Failed && statusProcessPrices != FeedTaskStatus.Failed)
                     || (statusProcessCategories == FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed && statusProcessPrices != FeedTaskStatus.Failed)
                     || (statusProcessPrices == FeedTaskStatus.Failed && statusProcessCategories != FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed))
            {
                // Any stage finishing with per-record errors, or exactly one stage failing
                // outright, counts as partial success. For example, categories Completed, products
                // Failed and prices Completed gives CompletedWithErrors.
                taskStatus = FeedTaskStatus.CompletedWithErrors;
            }
            else
            {
                // Reached only when no stage failed, was cancelled or had per-record errors.
                taskStatus = FeedTaskStatus.Completed;
            }

            return taskStatus;
        }

        /// <summary>
        /// Reads pending price changes for FeedVendorId. For each row it either loads the existing
        /// ProductPrice by id or builds a new one for the row's ProductId, then copies MSRP and
        /// unit cost and saves. Per-record failures become error rows, and a failure outside the
        /// loop marks the stage Failed.
        /// </summary>
        private FeedTaskStatus ProcessCdwPrices()
        {
            this.ReportStatus(0, "Processing CDW Price updates.");

            FeedTaskStatus taskStatus = FeedTaskStatus.Unkown;
            // Collects one error row per record that threw. The finally block writes them out and
            // uses their count to choose the stage status.
            List<CsvCdwPriceFile> errorFileRecords = new List<CsvCdwPriceFile>();
            List<string> failedRecords = new List<string>();
            List<spGetCdwPriceUpdates_Result> records;

            try
            {
                records = new List<spGetCdwPriceUpdates_Result>();

                // The command timeout of 900 seconds applies to the stored procedure call made
                // through this context.
                using (VaultDbContext context = new VaultDbContext())
                {
                    ((IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900;

                    // ToList runs the procedure and materializes every row before the context is
                    // disposed, so the loop below works without an open context.
                    records = context.spGetCdwPriceUpdates(FeedVendorId).Distinct().ToList();
                }

                // TotalRecords is shared and is overwritten by each stage, so it reflects only the
                // stage currently running.
                this.TotalRecords = records.Count();
                this.ReportStatus(0, "Processing " + this.TotalRecords + " total Price updates.");

                int i = 0;

                foreach (spGetCdwPriceUpdates_Result r in records)
                {
                    try
                    {
                        // i counts records started, not records saved. The cancel message uses i -
                        // 1, so a cancel seen on the 5th record reports 4 processed.
                        i++;

                        if (this.Worker.CancellationPending)
                        {
                            this.ReportStatus(0, "Task cancelled.  Only " + (i - 1).ToString() + " Price updates were processed out of " + this.TotalRecords);
                            this.TaskStatus = FeedTaskStatus.Cancelled;
                            taskStatus = FeedTaskStatus.Cancelled;
                            // Breaking leaves the remaining rows untouched. Errors already
                            // collected are still written in the finally block.
                            break;
                        }

                        // Progress is reported every 100 records: at 100, 200 and so on.
                        if (i % 100 == 0)
                        {
                            this.ReportStatus(0, i.ToString() + " Price updates processed");
                        }

                        ProductPrice productPriceRecord = null;

                        // A row with a ProductPriceId refers to an existing price, which is loaded
                        // through its own repository instance. A row without one produces a new
                        // price marked Added and stamped with FileProcessDate.
                        if (r.ProductPriceId != null)
                        {
                            using (ProductRepository productRepository = new ProductRepository())
                            {
                                productPriceRecord = productRepository.GetProductPriceById(r.ProductPriceId.Value);
                            }
                        }
                        else
                        {
                            productPriceRecord = new ProductPrice();
                            productPriceRecord.ObjectState = ObjectState.Added;
                            productPriceRecord.CreateDate = FileProcessDate;
                            productPriceRecord.ModifyDate = FileProcessDate;
                            productPriceRecord.ProductId = r.ProductId;
                        }

                        bool recordChanged = false;

                        // The MSRP is copied whenever it differs, including when only one side is
                        // null. A feed row with no MSRP therefore clears a stored value, unlike
                        // unit cost below.
                        if (productPriceRecord.Msrp != r.Msrp || (productPriceRecord.Msrp.HasValue != r.Msrp.HasValue))
                        {
                            productPriceRecord.Msrp = (r.Msrp.HasValue) ? Convert.ToDecimal(r.Msrp) : (decimal?)null;
                            recordChanged = true;
                        }

                        // A missing unit cost leaves the stored cost as it is.
                        if (r.UnitCost.HasValue && productPriceRecord.UnitCost != r.UnitCost)
                        {
                            productPriceRecord.UnitCost = r.UnitCost.Value;
                            recordChanged = true;
                        }

                        if (recordChanged == true && productPriceRecord.ObjectState != ObjectState.Added) // Don't allow user interface changes to be overwritten
                        {
                            // Only existing records that actually changed move to Modified and get
                            // a new ModifyDate. New records stay Added, and unchanged ones keep
                            // their loaded state.
                            productPriceRecord.ObjectState = ObjectState.Modified;
                            productPriceRecord.ModifyDate = FileProcessDate;
                        }

                        using (ProductRepository productRepository = new ProductRepository())
                        {
                            // The save is called for every record, changed or not, each time with
                            // a fresh repository.
                            productRepository.InsertOrUpdateProductPriceNew(productPriceRecord);
                        }
                    }
                    catch (Exception ex)
                    {
                        CsvCdwPriceFile errorFileRecord = new CsvCdwPriceFile();

                        // Any exception for this record, whether from loading, comparing or
                        // saving, becomes one error row, and the loop moves on to the next record.
                        errorFileRecord = this.CreateErrorRecord(r, GlobalMethods.FormatErrorMessage(ex));

                        errorFileRecords.Add(errorFileRecord);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when the stored procedure call or other code outside the per-record try
                // throws. The stage becomes Failed, an error email is sent and the message is
                // reported.
                taskStatus = FeedTaskStatus.Failed;

                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessCDWPrices", "An error occurred while proessing the file.");
                this.ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                // The finally block runs on success, cancel and failure alike. TotalErrors here
                // counts per-record failures of this stage only.
                this.TotalErrors = errorFileRecords.Count;

                if(this.TotalErrors > 0)
                {
                    // The error file is written even when the stage was cancelled or failed, as
                    // long as at least one record failed first.
                    this.ErrorFileCsvContext.Write(errorFileRecords, this.ErrorPriceFileName, CsvCdwPriceFile.FileDescription);
                    this.ReportStatus(0, this.TotalErrors.ToString() + " total Errors.  Error file : " + this.ErrorFullFilePath);
                }

                // A stage-level failure or a cancel takes priority. Otherwise the status depends
                // only on whether any record failed.
                if (taskStatus == FeedTaskStatus.Unkown) // No overriding errors encountered, so check to see if additional records failed to save during processing
                {
                    if (this.TotalErrors > 0)
                    {
                        taskStatus = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        taskStatus = FeedTaskStatus.Completed;
                    }
                }

                this.ReportStatus(0, "Finished processing CDW Price updates.");

                errorFileRecords = null;
                records = null;
            }

            return taskStatus;
        }

        /// <summary>
        /// Builds a price-file-shaped error row from a price update. Only the vendor SKU, the
        /// manufacturer part number and the unit cost (0 when missing) come from the row. The other
        /// text fields are empty, weight is 0, and processingError carries the formatted exception.
        /// </summary>
        private CsvCdwPriceFile CreateErrorRecord(spGetCdwPriceUpdates_Result rec, string error)
        {
            return new CsvCdwPriceFile()
            {
                cdwPart = rec.VendorSku,
                description = "",
                price = rec.UnitCost.HasValue ? rec.UnitCost.Value : 0,
                manufacturerPart = rec.MfgPartNo,
                manufacturer = "",
                category = "",
                productClass = "",
                imageUrl = "",
                unspsc = "",
                weight = 0,
                processingError = error
            };
        }

        /// <summary>
        /// Reads pending category changes for FeedVendorId. For each row it loads the existing
        /// VendorProductCategory by id or creates one for the vendor, copies the code and three
        /// level descriptions, and saves. It follows the same error-file and status rules as the
        /// other stages.
        /// </summary>
        private FeedTaskStatus ProcessCdwProductCategories()
        {
            this.ReportStatus(0, "Processing CDW Product Category updates.");

            FeedTaskStatus taskStatus = FeedTaskStatus.Unkown;
            List<CsvVendorProductCategoryErrorFile> errorFileRecords = new List<CsvVendorProductCategoryErrorFile>();
            List<spGetCdwProductCategoryUpdates_Result> records;

            try
            {
                records = new List<spGetCdwProductCategoryUpdates_Result>();

                using (VaultDbContext context = new VaultDbContext())
                {
                    ((IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900;

                    // Unlike the price and product stages, no Distinct is applied to these rows.
                    records = context.spGetCdwProductCategoryUpdates(FeedVendorId).ToList();
                }

                this.TotalRecords = records.Count();
                this.ReportStatus(0, "Processing " + this.TotalRecords + " total Product Category updates.");

                int i = 0;

                foreach (spGetCdwProductCategoryUpdates_Result r in records)
                {
                    try
                    {
                        i++;

                        if (this.Worker.CancellationPending)
                        {
                            this.ReportStatus(0, "Task cancelled.  Only " + (i - 1).ToString() + " Product Category updates were processed out of " + this.TotalRecords);
                            this.TaskStatus = FeedTaskStatus.Cancelled;
                            taskStatus = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // Progress is reported every 50 records.
                        if (i % 50 == 0)
                        {
                            this.ReportStatus(0, i.ToString() + " Product Category updates processed");
                        }

                        VendorProductCategory productCategoryRecord = null;

                        // The id decides between update and insert. New categories start with
                        // Export set to true and belong to FeedVendorId.
                        if (r.ProductCategoryId != null)
                        {
                            using (ProductRepository productRepository = new ProductRepository())
                            {
                                productCategoryRecord = productRepository.GetVendorProductCategory(r.ProductCategoryId.Value);
                            }
                        }
                        else
                        {
                            productCategoryRecord = new VendorProductCategory();
                            productCategoryRecord.ObjectState = ObjectState.Added;
                            productCategoryRecord.CreateDate = FileProcessDate;
                            productCategoryRecord.ModifyDate = FileProcessDate;
                            productCategoryRecord.VendorId = FeedVendorId;
                            productCategoryRecord.Export = true;
                        }

                        // If no category is returned for the id, the record is skipped without a
                        // save and without an error row.
                        if (productCategoryRecord != null)
                        {
                            bool recordChanged = false;

                            if (productCategoryRecord.Code != r.CategoryCode)
                            {
                                productCategoryRecord.Code = r.CategoryCode;
                                recordChanged = true;
                            }

                            // Descriptions are compared in the same normalized form that is
                            // stored, so a row whose normalized text matches the stored value is
                            // not counted as a change.
                            if (productCategoryRecord.LevelOneDescription != StringUtil.ToStringForDatabase(r.LevelOneDescription))
                            {
                                productCategoryRecord.LevelOneDescription = StringUtil.ToStringForDatabase(r.LevelOneDescription);
                                recordChanged = true;
                            }

                            if (productCategoryRecord.LevelTwoDescription != StringUtil.ToStringForDatabase(r.LevelTwoDescription))
                            {
                                productCategoryRecord.LevelTwoDescription = StringUtil.ToStringForDatabase(r.LevelTwoDescription);
                                recordChanged = true;
                            }

                            if (productCategoryRecord.LevelThreeDescription != StringUtil.ToStringForDatabase(r.LevelThreeDescription))
                            {
                                productCategoryRecord.LevelThreeDescription = StringUtil.ToStringForDatabase(r.LevelThreeDescription);
                                recordChanged = true;
                            }

                            // As in the other stages, only existing records with real changes
                            // become Modified.
                            if (recordChanged == true && productCategoryRecord.ObjectState != ObjectState.Added) // don't allow user's interface changes to be overwritten
                            {
                                productCategoryRecord.ObjectState = ObjectState.Modified;
                                productCategoryRecord.ModifyDate = FileProcessDate;
                            }

                            // Save failures are caught here and turned into an error row. The
                            // outer catch covers failures earlier in the record, so each failing
                            // record adds exactly one row.
                            try
                            {
                                using (ProductRepository productRepository = new ProductRepository())
                                {
                                    productRepository.InsertOrUpdateVendorProductCategory(productCategoryRecord);
                                }
                            }
                            catch (Exception ex)
                            {
                                CsvVendorProductCategoryErrorFile errorFileRecord = new CsvVendorProductCategoryErrorFile();

                                errorFileRecord = this.CreateErrorRecord(r, GlobalMethods.FormatErrorMessage(ex));

                                errorFileRecords.Add(errorFileRecord);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CsvVendorProductCategoryErrorFile errorFileRecord = new CsvVendorProductCategoryErrorFile();

                        errorFileRecord = this.CreateErrorRecord(r, GlobalMethods.FormatErrorMessage(ex));

                        errorFileRecords.Add(errorFileRecord);
                    }
                }

                records = null;
            }
            catch (Exception ex)
            {
                // A failure to read the work list lands here and marks the whole stage Failed.
                taskStatus = FeedTaskStatus.Failed;

                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessCdwProductCategories", "An error occurred while proessing the file.");
                this.ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                // TotalErrors is shared and overwritten, so after this stage it holds only
                // category errors.
                this.TotalErrors = errorFileRecords.Count;

                if (this.TotalErrors > 0)
                {
                    this.ErrorFileCsvContext.Write(errorFileRecords, this.ErrorProductCategoryFileName, CsvCdwPriceFile.FileDescription);
                    this.ReportStatus(0, this.TotalErrors.ToString() + " total Errors.  Error file : " + this.ErrorFullFilePath);
                }

                if (taskStatus == FeedTaskStatus.Unkown) // No overriding errors encountered, so check to see if additional records failed to save during processing
                {
                    if (this.TotalErrors > 0)
                    {
                        taskStatus = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        taskStatus = FeedTaskStatus.Completed;
                    }
                }

                this.ReportStatus(0, "Finished processing CDW Product Category updates.");

                errorFileRecords = null;
                records = null;
            }

            return taskStatus;
        }

        /// <summary>
        /// For each product update it finds or creates a ProductParent by manufacturer part number,
        /// then finds or creates this vendor's Product under it. It refreshes the product's
        /// manufacturer name, its ProductDescription and its ProductDimension, then saves the whole
        /// parent graph in one InsertOrUpdateProductParent call.
        /// </summary>
        private FeedTaskStatus ProcessCdwProducts()
        {
            this.ReportStatus(0, "Processing CDW Product updates.");

            FeedTaskStatus taskStatus = FeedTaskStatus.Unkown;
            List<CsvCdwPriceFile> errorFileRecords = new List<CsvCdwPriceFile>();
            List<spGetCdwProductUpdates_Result> records;

            try
            {
                records = new List<spGetCdwProductUpdates_Result>();

                using (VaultDbContext context = new VaultDbContext())
                {
                    ((IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900;

                    // This procedure also receives FileProcessDate in addition to the vendor id.
                    records = context.spGetCdwProductUpdates(FeedVendorId, this.FileProcessDate).Distinct().ToList();
                }

                this.TotalRecords = records.Count();
                this.ReportStatus(0, "Processing " + this.TotalRecords + " total Product updates.");

                int i = 0;

                foreach (spGetCdwProductUpdates_Result r in records)
                {
                    try
                    {
                        i++;

                        if (this.Worker.CancellationPending)
                        {
                            this.ReportStatus(0, "Task cancelled.  Only " + (i - 1).ToString() + " Product updates were processed out of " + this.TotalRecords);
                            this.TaskStatus = FeedTaskStatus.Cancelled;
                            taskStatus = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // Progress is reported every 1000 records, since this stage usually has
                        // the most rows.
                        if (i % 1000 == 0)
                        {
                            this.ReportStatus(0, i.ToString() + " Product updates processed");
                        }

                        ProductParent parentRecord = null;

                        using (ProductRepository productRepository = new ProductRepository())
                        {
                            // The lookup uses the part number exactly as the feed gives it, while
                            // new parents and products store it upper-cased. A null part number
                            // throws at ToUpper, and the per-record catch turns that into an error
                            // row.
                            parentRecord = productRepository.GetProductParentByMfgPartNo(r.MfgPartNo);
                        }

                        if (parentRecord == null) // No parent record was found by manufacturer part #, create a new parent record
                        {
                            parentRecord = new ProductParent();
                            parentRecord.ObjectState = ObjectState.Added;
                            parentRecord.CreateDate = FileProcessDate;
                            parentRecord.CreateVendorId = FeedVendorId;
                            parentRecord.MfgPartNo = r.MfgPartNo.ToUpper();
                        }

                        Product productRecord = null;

                        // A product matches on vendor and exact SKU, with the part number compared
                        // case-insensitively through ToUpper. For example, feed "ab-12" matches
                        // stored "AB-12". SingleOrDefault throws if two products match, which
                        // becomes an error row.
                        productRecord = parentRecord.Products
                            .Where(p => p.VendorId == FeedVendorId && p.VendorSku == r.VendorSku && p.MfgPartNo.ToUpper() == r.MfgPartNo.ToUpper())
                            .SingleOrDefault();

                        if (productRecord == null)
                        {
                            productRecord = new Product();
                            productRecord.ObjectState = ObjectState.Added;
                            productRecord.CreateDate = FileProcessDate;
                            productRecord.ModifyDate = FileProcessDate;
                            productRecord.Valid = true;
                            productRecord.VendorId = FeedVendorId;
                            productRecord.MfgPartNo = r.MfgPartNo.ToUpper();
                            productRecord.VendorSku = r.VendorSku;

                            // Attaching the new product to the parent's collection lets the single
                            // parent save at the end insert it.
                            parentRecord.Products.Add(productRecord);
                        }

                        bool productRecordChanged = false;

                        // The manufacturer name is stored upper-cased and compared against the
                        // upper-cased feed value, so a change of case alone does not mark the
                        // product changed.
                        if (productRecord.MfgName != r.MfgName.ToUpper())
                        {
                            productRecord.MfgName = r.MfgName.ToUpper();
                            productRecordChanged = true;
                        }

                        if (productRecordChanged == true && productRecord.ObjectState != ObjectState.Added) // Don't allow user interface changes to be overwritten
                        {
                            productRecord.ObjectState = ObjectState.Modified;
                            productRecord.ModifyDate = FileProcessDate;
                        }

                        ProductDescription productDescription = null;

                        // Description and dimension hang off the product one-to-one. When missing
                        // they are created, attached and left in Added state.
                        productDescription = productRecord.ProductDescription;

                        if (productDescription == null)
                        {
                            productDescription = new ProductDescription();
                            productDescription.ObjectState = ObjectState.Added;
                            productDescription.CreateDate = FileProcessDate;
                            productDescription.CreateUser = 0;
                            productDescription.ModifyDate = FileProcessDate;
                            productDescription.ModifyUser = 0;

                            productRecord.ProductDescription = productDescription;
                        }

                        bool productDescriptionChanged = false;

                        // The UPC is only overwritten with a non-empty normalized value. A blank
                        // UPC in the feed keeps the stored one, so a stored "012345" survives an
                        // empty feed field.
                        if (productDescription.Upc != StringUtil.ToStringForDatabase(r.Upc))
                        {
                            if (!string.IsNullOrEmpty(StringUtil.ToStringForDatabase(r.Upc)))
                            {
                                productDescription.Upc = StringUtil.ToStringForDatabase(r.Upc);
                                productDescriptionChanged = true;
                            }
                        }

                        // Short and long descriptions are compared and stored as-is, without the
                        // database normalization used for the other text fields.
                        if (productDescription.ShortDescription != r.ShortDescription)
                        {
                            productDescription.ShortDescription = r.ShortDescription;
                            productDescriptionChanged = true;
                        }

                        if (productDescription.LongDescription != r.LongDescription)
                        {
                            productDescription.LongDescription = r.LongDescription;
                            productDescriptionChanged = true;
                        }

                        if (productDescription.TechnicalSpecs != StringUtil.ToStringForDatabase(r.TechnicalSpecs))
                        {
                            productDescription.TechnicalSpecs = StringUtil.ToStringForDatabase(r.TechnicalSpecs);
                            productDescriptionChanged = true;
                        }

                        if (productDescription.ImageUrl != StringUtil.ToStringForDatabase(r.ImageUrl))
                        {
                            productDescription.ImageUrl = StringUtil.ToStringForDatabase(r.ImageUrl);
                            productDescriptionChanged = true;
                        }

                        if (productDescription.CategoryCode != r.CategoryCode)
                        {
                            productDescription.CategoryCode = r.CategoryCode;
                            productDescriptionChanged = true;
                        }

                        // Each flag is parsed from the feed text with StringUtil.ToBoolean, both
                        // for the comparison and for the assignment.
                        if (productDescription.VirtualProduct != StringUtil.ToBoolean(r.VirtualProduct))
                        {
                            productDescription.VirtualProduct = StringUtil.ToBoolean(r.VirtualProduct);
                            productDescriptionChanged = true;
                        }

                        if (productDescription.DropShip != StringUtil.ToBoolean(r.DropShip))
                        {
                            productDescription.DropShip = StringUtil.ToBoolean(r.DropShip);
                            productDescriptionChanged = true;
                        }

                        if (productDescription.Refurbished != StringUtil.ToBoolean(r.Refurbished))
                        {
                            productDescription.Refurbished = StringUtil.ToBoolean(r.Refurbished);
                            productDescriptionChanged = true;
                        }

                        if (productDescription.Authorized != StringUtil.ToBoolean(r.Authorized))
                        {
                            productDescription.Authorized = StringUtil.ToBoolean(r.Authorized);
                            productDescriptionChanged = true;
                        }

                        // DiscontinuedDate changes only when the Discontinued flag flips. Turning
                        // it on stamps FileProcessDate, turning it off clears the date, and a flag
                        // that stays on keeps its original date.
                        if (productDescription.Discontinued != StringUtil.ToBoolean(r.Discontinued))
                        {
                            productDescription.Discontinued = StringUtil.ToBoolean(r.Discontinued);
                            productDescriptionChanged = true;

                            if (StringUtil.ToBoolean(r.Discontinued))
                            {
                                if (!productDescription.DiscontinuedDate.HasValue || productDescription.DiscontinuedDate.Value != this.FileProcessDate)
                                {
                                    productDescription.DiscontinuedDate = this.FileProcessDate;
                                    productDescriptionChanged = true;
                                }
                            }
                            else
                            {
                                if (productDescription.DiscontinuedDate.HasValue)
                                {
                                    productDescription.DiscontinuedDate = null;
                                    productDescriptionChanged = true;
                                }
                            }
                        }

                        if (productDescription.SpecialOrder != StringUtil.ToBoolean(r.SpecialOrder))
                        {
                            productDescription.SpecialOrder = StringUtil.ToBoolean(r.SpecialOrder);
                            productDescriptionChanged = true;
                        }

                        if (productDescription.Returnable != StringUtil.ToBoolean(r.Returnable))
                        {
                            productDescription.Returnable = StringUtil.ToBoolean(r.Returnable);
                            productDescriptionChanged = true;
                        }

                        if (productDescription.FreightException != StringUtil.ToBoolean(r.FreightException))
                        {
                            productDescription.FreightException = StringUtil.ToBoolean(r.FreightException);
                            productDescriptionChanged = true;
                        }

                        if (productDescription.RequiresEndUserInfo != StringUtil.ToBoolean(r.RequiresEndUserInfo))
                        {
                            productDescription.RequiresEndUserInfo = StringUtil.ToBoolean(r.RequiresEndUserInfo);
                            productDescriptionChanged = true;
                        }

                        // ModifyUser is reset alongside ModifyDate whenever an existing
                        // description changes.
                        if (productDescriptionChanged == true && productDescription.ObjectState != ObjectState.Added) // Don't allow user interface changes to be overwritten
                        {
                            productDescription.ObjectState = ObjectState.Modified;
                            productDescription.ModifyDate = FileProcessDate;
                            productDescription.ModifyUser = 0;
                        }

                        ProductDimension productDimension = null;

                        productDimension = productRecord.ProductDimension;

                        if (productDimension == null)
                        {
                            productDimension = new ProductDimension();
                            productDimension.ObjectState = ObjectState.Added;
                            productDimension.CreateDate = FileProcessDate;
                            productDimension.ModifyDate = FileProcessDate;

                            productRecord.ProductDimension = productDimension;

                        }

                        bool productDimensionChanged = false;

                        // Dimension values from the feed replace stored ones whenever they differ,
                        // including when the feed value is null.
                        if (productDimension.Length != r.Length)
                        {
                            productDimension.Length = r.Length;
                            productDimensionChanged = true;
                        }

                        if (productDimension.Width != r.Width)
                        {
                            productDimension.Width = r.Width;
                            productDimensionChanged = true;
                        }

                        if (productDimension.Height != r.Height)
                        {
                            productDimension.Height = r.Height;
                            productDimensionChanged = true;
                        }

                        if (productDimension.ShipWeight != r.ShipWeight)
                        {
                            productDimension.ShipWeight = r.ShipWeight;
                            productDimensionChanged = true;
                        }

                        if (productDimensionChanged == true && productDimension.ObjectState != ObjectState.Added) // Don't allow user interface changes to be overwritten
                        {
                            productDimension.ObjectState = ObjectState.Modified;
                            productDimension.ModifyDate = FileProcessDate;
                        }

                        // A failure while saving the parent graph adds one error row for this
                        // record. The outer catch handles failures during lookup and comparison.
                        try
                        {
                            using (ProductRepository productRepository = new ProductRepository())
                            {
                                // The parent, its product, description and dimension are all
                                // passed together. Their ObjectState values set above tell the
                                // repository which parts are new or modified.
                                productRepository.InsertOrUpdateProductParent(parentRecord);
                            }
                        }
                        catch (Exception ex)
                        {
                            CsvCdwPriceFile errorFileRecord = new CsvCdwPriceFile();

                            errorFileRecord = this.CreateErrorRecord(r, GlobalMethods.FormatErrorMessage(ex));

                            errorFileRecords.Add(errorFileRecord);
                        }
                    }
                    catch (Exception ex)
                    {
                        CsvCdwPriceFile errorFileRecord = new CsvCdwPriceFile();

                        errorFileRecord = this.CreateErrorRecord(r, GlobalMethods.FormatErrorMessage(ex));

                        errorFileRecords.Add(errorFileRecord);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the per-record try reach here, chiefly the stored
                // procedure call.
                taskStatus = FeedTaskStatus.Failed;

                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessCdwProducts", "An error occurred while processing the file.");
                this.ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                this.TotalErrors = errorFileRecords.Count;

                if (this.TotalErrors > 0)
                {
                    // Product errors reuse the price file layout through the CreateErrorRecord
                    // overload for product rows.
                    this.ErrorFileCsvContext.Write(errorFileRecords, this.ErrorProductFileName, CsvCdwPriceFile.FileDescription);
                    this.ReportStatus(0, this.TotalErrors.ToString() + " total Errors.  Error file : " + this.ErrorFullFilePath);
                }

                if (taskStatus == FeedTaskStatus.Unkown) // No overriding errors encountered, so check to see if additional records failed to save during processing
                {
                    if (this.TotalErrors > 0)
                    {
                        taskStatus = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        taskStatus = FeedTaskStatus.Completed;
                    }
                }

                this.ReportStatus(0, "Finished processing CDW Product updates.");

                errorFileRecords = null;
                records = null;
            }

            return taskStatus;
        }

        /// <summary>
        /// Fills more columns than the price overload, because a product update row carries the
        /// description, manufacturer name, image URL and ship weight. Category, class and UNSPSC
        /// stay empty, and unit cost falls back to 0 when missing.
        /// </summary>
        private CsvCdwPriceFile CreateErrorRecord(spGetCdwProductUpdates_Result rec, string error)
        {
            return new CsvCdwPriceFile()
            {
                cdwPart = rec.VendorSku,
                description = rec.ShortDescription,
                price = rec.UnitCost.HasValue ? rec.UnitCost.Value : 0,
                manufacturerPart = rec.MfgPartNo,
                manufacturer = rec.MfgName,
                category = "",
                productClass = "",
                imageUrl = rec.ImageUrl,
                unspsc = "",
                weight = rec.ShipWeight,
                processingError = error
            };
        }

        /// <summary>
        /// The category id is written as text only when the row has one. New categories leave it
        /// unset, and the code and descriptions are copied unnormalized.
        /// </summary>
        private CsvVendorProductCategoryErrorFile CreateErrorRecord(spGetCdwProductCategoryUpdates_Result rec, string error)
        {
            CsvVendorProductCategoryErrorFile errorRecord = new CsvVendorProductCategoryErrorFile();

            if (rec.ProductCategoryId != null)
            { errorRecord.productCategoryId = rec.ProductCategoryId.Value.ToString(); }

            errorRecord.code = rec.CategoryCode;
            errorRecord.levelOneDescription = rec.LevelOneDescription;
            errorRecord.levelTwoDescription = rec.LevelTwoDescription;
            errorRecord.levelThreeDescription = rec.LevelThreeDescription;
            errorRecord.processingError = error;

            return errorRecord;
        }

        /// <summary>
        /// Has spBulkInsertCdwPrice load FileBulkImportFullPath, the file written by
        /// CreateBulkInsertCdwPriceFile. It returns Failed on an error result or an exception and
        /// Completed otherwise.
        /// </summary>
        private FeedTaskStatus BulkInsertCdwPriceRecords()
        {
            FeedTaskStatus taskStatus = FeedTaskStatus.Unkown;

            this.ReportStatus(0, "Beginning CDW Price record import");

            try
            {
                int? bulkInsertStatus;

                using (VaultDbContext context = new VaultDbContext())
                {
                    ((IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900;

                    // An empty result set makes FirstOrDefault return null, which the check below
                    // treats as failure.
                    bulkInsertStatus = context.spBulkInsertCdwPrice(this.FileBulkImportFullPath).FirstOrDefault();
                }

                // Only null and -1 count as failure. Any other result, such as 0 or a row count,
                // leads to Completed.
                if (bulkInsertStatus == null || bulkInsertStatus == -1) // Error condition
                {
                    this.ReportStatus(0, "Error performing CDW Price record Import.  No records will be processed.");
                    Email.SendErrorEmail("VendorProcessor", this.TaskDescription + " BulkInsertCdwPriceRecords", "Error performing CDW Price record import.<br/><br />File Path: " + this.FileCsvFullPath);
                    taskStatus = FeedTaskStatus.Failed;
                }
            }
            catch (Exception ex)
            {
                this.ReportStatus(0, "Error performing Bulk CDW Price record import: " + GlobalMethods.FormatErrorMessage(ex));

                Email.SendErrorEmail(ex, "VendorProcessor", this.TaskDescription + " BulkInsertCdwPriceRecords", "File Path: " + this.FileCsvFullPath);
                taskStatus = FeedTaskStatus.Failed;
            }
            finally
            {
                // Leaves Failed untouched and turns the still-Unkown status into Completed.
                if (taskStatus == FeedTaskStatus.Unkown)
                {
                    taskStatus = FeedTaskStatus.Completed;
                }
            }

            return taskStatus;
        }

        /// <summary>
        /// Reads the whole source file into memory and writes one line per data row, with ten
        /// trimmed fields joined by the CsvCdwPriceFile separator. It returns false on any
        /// exception, in which case no bulk file is written.
        /// </summary>
        private bool CreateBulkInsertCdwPriceFile()
        {
            bool retVal = true;

            try
            {
                // The projection is deferred, so splitting and indexing happen inside the loop
                // below. Any line with fewer than ten tab-separated fields, including the header,
                // throws IndexOutOfRangeException there. The method then returns false before
                // anything is written.
                var file = File.ReadAllLines(this.FileCsvFullPath)
                           .Select(line => new
                           {
                               line,
                               record = line.Split('\t')
                           })
                           .Select(d => new CdwPriceFileRecord
                           {
                               CdwPartNo = d.record[0].Trim(),
                               Description = d.record[1].Trim(),
                               Price = d.record[2].Trim(),
                               MfgPartNo = d.record[3].Trim(),
                               MfgName = d.record[4].Trim(),
                               Category = d.record[5].Trim(),
                               Class = d.record[6].Trim(),
                               ImageUrl = d.record[7].Trim(),
                               Unspsc = d.record[8].Trim(),
                               Weight = d.record[9].Trim()
                           });

                StringBuilder sb = new StringBuilder();

                // Also sets the shared FileCsvDescription, whose separator joins the fields of the
                // bulk file.
                this.FileCsvDescription = CsvCdwPriceFile.FileDescription;

                string sep = this.FileCsvDescription.SeparatorChar.ToString();

                // Only quotes at either end of a field are removed, after whitespace has already
                // been trimmed. For example, "\"AB 12\"" becomes AB 12, while inner quotes stay.
                char[] charsToTrim = { '\'', '"' };

                int i = 0;
                foreach (var row in file)
                {
                    i++;
                    if (i == 1)
                    {
                        continue; // skip the first line.  It is a heading from the csv file
                    }
                    else
                    {
                        // There is no separator after the tenth field, and each row ends with the
                        // platform newline.
                        sb.Append(row.CdwPartNo.Trim(charsToTrim) + sep);
                        sb.Append(row.Description.Trim(charsToTrim) + sep);
                        sb.Append(row.Price.Trim(charsToTrim) + sep);
                        sb.Append(row.MfgPartNo.Trim(charsToTrim) + sep);
                        sb.Append(row.MfgName.Trim(charsToTrim) + sep);
                        sb.Append(row.Category.Trim(charsToTrim) + sep);
                        sb.Append(row.Class.Trim(charsToTrim) + sep);
                        sb.Append(row.ImageUrl.Trim(charsToTrim) + sep);
                        sb.Append(row.Unspsc.Trim(charsToTrim) + sep);
                        sb.Append(row.Weight.Trim(charsToTrim));
                        sb.AppendLine();
                    }
                }

                // The StreamWriter overwrites any existing bulk file, and the file is written only
                // after every row has been built.
                using (StreamWriter outfile = new StreamWriter(this.FileBulkImportFullPath))
                {
                    outfile.Write(sb.ToString());
                }
            }
            catch (Exception)
            {
                // The message is not reported. The caller only sees false and reports a generic
                // creation failure.
                retVal = false;
            }

            return retVal;
        }
    }
}
