/*
 * Imports one distributor's product catalogue into the database in three ordered steps. First a
 * stored procedure bulk loads the supplier's CSV file. Next, category rows from a second procedure
 * create or update vendor categories. Last, product rows from a third procedure create or update
 * product parents, products and their description, dimension and price children. Each step returns
 * its own FeedTaskStatus, and OverallTaskStatus folds the three into TaskStatus. The category and
 * product steps both write the shared TotalRecords and TotalErrors counters, so after a full run
 * these hold the product step's counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VaultDbModel;
using VaultIntegrationProcessor.BLL;
using VaultIntegrationProcessor.Feeds.FileDefinitions;

namespace VaultIntegrationProcessor.Feeds.BLL
{
    /// <summary>
    /// Runs one distributor catalogue import. The steps run in order: bulk load the supplier file,
    /// then update vendor categories, then create or update products. Each step returns its own
    /// status, and OverallTaskStatus combines them.
    /// </summary>
    internal class TechDataProductFeed : BaseFeed
    {
        public TechDataProductFeed()
        {
        }

        /// <summary>
        /// Processing only starts when FileIsReadyToBeProcessed returns true; otherwise this call
        /// does nothing and leaves TaskStatus as it was.
        /// </summary>
        public override void DoWork()
        {
            if (FileIsReadyToBeProcessed())
            {
                ProcessFile();
            }
        }

        /// <summary>
        /// The early returns for a failed file build or a cancellation skip FileCleanup; only a run
        /// that reaches the bulk import calls it.
        /// </summary>
        public override void ProcessFile()
        {
            // These stay Unkown for any step that is not run, and OverallTaskStatus relies on that
            // value to tell a step that never ran from one that failed.
            FeedTaskStatus statusImportProducts = FeedTaskStatus.Unkown;
            FeedTaskStatus statusProcessProducts = FeedTaskStatus.Unkown;
            FeedTaskStatus statusProcessCategories = FeedTaskStatus.Unkown;

            // create bulk insert file if needed
            if (!CreateBulkInsertTechDataProductFile())
            {
                // Nothing has been imported at this point, so the database is unchanged.
                ReportStatus(0, $"Creation of TechData Product file failed.  No records will be processed.");
                TaskStatus = FeedTaskStatus.Failed;
                return;
            }
            // Cancellation is checked once before the bulk load and then once per row inside each
            // processing loop, not during the bulk load itself.
            if (Worker.CancellationPending)
            {
                ReportStatus(0, $"Task cancelled.  No records were processed.");
                TaskStatus = FeedTaskStatus.Cancelled;
                return;
            }

            // import product file
            statusImportProducts = BulkInsertTechDataProductRecords();
            // This message is reported whether the import completed or failed; the status decides
            // what runs next.
            ReportStatus(0, $"Bulk TechData Product Import complete.");

            // If the import did not complete, the category and product statuses stay Unkown.
            // OverallTaskStatus then returns Failed because of the import status.
            if (statusImportProducts == FeedTaskStatus.Completed)
            {
                // process categories
                statusProcessCategories = ProcessTechDataProductCategories();

                // process products, unless the category step was cancelled
                if (statusProcessCategories != FeedTaskStatus.Cancelled)
                    statusProcessProducts = ProcessTechDataProducts();
            }

            // set the task status
            TaskStatus = OverallTaskStatus(statusImportProducts, statusProcessCategories, statusProcessProducts);

            // file cleanup
            FileCleanup();
        }

        /// <summary>
        /// Applies each product update row in its own database context and save, so a row that
        /// throws is written to an error file without undoing rows already saved. The result is
        /// Failed when fetching or looping throws outside a row, Cancelled on cancellation,
        /// CompletedWithErrors when at least one row failed, and Completed otherwise.
        /// </summary>
        private FeedTaskStatus ProcessTechDataProducts()
        {
            // init dal, lists and vars
            ReportStatus(0, $"Processing TechData Product updates.");
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            // Failed rows collect here and are written as one CSV in the finally block, even after
            // a cancellation or an outer failure.
            List<CsvTechDataProductFile> listErrorFile = new List<CsvTechDataProductFile>();
            // Holds the SKUs added as new products during this run. The update rows are fetched
            // once before the loop, so a later row with the same SKU still shows no ProductId and
            // would otherwise add a second product.
            List<string> listSkus = new List<string>();
            // Holds the MPNs whose parent was created during this run, for the same reason: later
            // rows with that MPN still show no ProductParentId.
            List<string> listMpns = new List<string>();
            List<spGetTechDataProductUpdates_Result> productUpdateRecords;

            try
            {
                // get product updates
                productUpdateRecords = new List<spGetTechDataProductUpdates_Result>();
                // This context is used only to fetch the rows and is disposed before the loop;
                // each row gets a fresh one.
                using (var dbc = new VaultDbContext())
                {
                    // increase the command time out
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)dbc).ObjectContext.CommandTimeout = 900;
                    // CommandTimeout is in seconds, so the procedure gets up to 15 minutes before
                    // the fetch throws and the outer catch sets Failed.
                    productUpdateRecords = dbc.spGetTechDataProductUpdates(FeedVendorId).Distinct().ToList();
                }
                // The count is read by the base class's reporting and by the cancellation message
                // below.
                TotalRecords = productUpdateRecords.Count();
                ReportStatus(0, $"Processing {TotalRecords} total Product updates.");

                // declare used outside of try..foreach loop
                int processedCount = 0;
                // Each branch sets this again before each setter call; true tells the setters that
                // the entity is new.
                bool isInsert = false;

                // A row falls into exactly one of three paths: create a parent with its product,
                // add a product to an existing parent, or update an existing product's children.
                foreach (var rec in productUpdateRecords)
                {
                    try
                    {
                        // The count goes up before the cancellation check, so the message
                        // subtracts one: cancelling when the 5th row is reached reports 4
                        // processed.
                        processedCount++;
                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, $"Task cancelled.  Only {processedCount - 1} Product updates were processed out of {TotalRecords}");
                            // ProcessFile later replaces TaskStatus with the combined result,
                            // which for a Cancelled step is also Cancelled.
                            TaskStatus = FeedTaskStatus.Cancelled;
                            status = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // With 2,500 rows this reports at 1,000 and 2,000 only.
                        if (processedCount % 1000 == 0)
                        {
                            ReportStatus(0, $"{processedCount} Product updates processed");
                        }

                        // A new context per row keeps tracked entities from piling up over a large
                        // file and limits each SaveChanges to one row's changes.
                        using (var dbc = new VaultDbModel.VaultDbContext())
                        {
                            // skip this record if there's an existing product entry
                            // with the same MPN but different SKU
                            if (!rec.ProductParentId.HasValue &&
                                listMpns.Where(mpn => mpn == rec.MfgPartNo).Count() == 0)
                            {
                                // create the parent entry otherwise
                                ProductParent productParent = new ProductParent();
                                // New parents take the file's process date rather than the clock,
                                // so every record created in one run shares a single date.
                                productParent.CreateDate = FileProcessDate;
                                productParent.CreateVendorId = FeedVendorId;
                                productParent.MfgPartNo = rec.MfgPartNo;

                                // create the child product record with the parent
                                Product newProduct = CreateProductRecord(rec);

                                // add child to parent's collection
                                productParent.Products.Add(newProduct);

                                // add parent
                                dbc.ProductParents.Add(productParent);

                                // upcate lists
                                listMpns.Add(rec.MfgPartNo);
                                // Both lists are updated before SaveChanges, so a row whose save
                                // throws still marks its MPN and SKU as handled for later rows in
                                // this run.
                                listSkus.Add(rec.VendorSku);

                                // save to db
                                dbc.SaveChanges();
                                // The new product was created with the parent, so none of the
                                // update path applies to this row.
                                continue;
                            }

                            // skip this record if there's an existing product entry with
                            // the same SKU but different MPN
                            if (!rec.ProductId.HasValue && listSkus.Where(sku => sku == rec.VendorSku).Count() == 0)
                            {
                                // Reached when the product is new and its SKU was not added
                                // earlier in this run, whether or not the parent already exists.
                                ProductParent parentObj = null;

                                // get the parent entry if one already exists
                                if (!rec.ProductParentId.HasValue)
                                {

                                    // With no parent id on the row, the parent is found by MPN,
                                    // which covers a parent created earlier in this run;
                                    // SingleOrDefault throws if more than one parent has that MPN,
                                    // and the row then goes to the error file.
                                    parentObj = dbc.ProductParents.Where(p => p.MfgPartNo == rec.MfgPartNo).SingleOrDefault();
                                }
                                else
                                {
                                    // get the parent entry if one already exists
                                    parentObj = dbc.ProductParents.Find(rec.ProductParentId);
                                }

                                // create the child product record with the parent
                                Product productObj = CreateProductRecord(rec);

                                // add child to the collection
                                parentObj.Products.Add(productObj);

                                // upcate list
                                listSkus.Add(rec.VendorSku);

                                // save to db
                                dbc.SaveChanges();
                                // The product was built complete by CreateProductRecord, so the
                                // update path is skipped.
                                continue;
                            }

                            // the parent and product entry exists - update all related records
                            // product
                            Product product = dbc.Products.Where(
                                p => p.VendorId == rec.VendorId &&
                                     p.MfgPartNo == rec.MfgPartNo &&
                                     p.VendorSku == rec.VendorSku)
                                .SingleOrDefault();

                            // update product
                            isInsert = false;
                            // Reached when the row already has a ProductId or its SKU was added
                            // earlier in this run; the product is found by vendor id, MPN and SKU,
                            // and SingleOrDefault throws on more than one match, sending the row
                            // to the error file.
                            SetProductData(ref product, isInsert, rec.MfgName, rec.MfgPartNo, rec.VendorSku, rec.VendorNo);

                            // product description
                            ProductDescription pd = product.ProductDescription;
                            // An existing description is updated in place with the row's flags and
                            // text; the flags arrive as values turned to strings and parsed back
                            // by ReturnStringAsBoolean.
                            if (pd != null)
                            {
                                isInsert = false;
                                SetProductDescription(ref pd, isInsert,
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
                                    GlobalMethods.ReturnStringAsBoolean(rec.RequiresEndUserInfo.ToString()));
                            }
                            else
                            {
                                // A missing description is created here with the row's technical
                                // specs.
                                isInsert = true;
                                // The new description gets the process date as CreateDate before
                                // the setter runs with isInsert true.
                                ProductDescription newDescription = new ProductDescription();
                                newDescription.CreateDate = FileProcessDate;
                                SetProductDescription(ref newDescription, isInsert,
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
                                    GlobalMethods.ReturnStringAsBoolean(rec.RequiresEndUserInfo.ToString()));
                                // Assigning through the navigation property lets the same
                                // SaveChanges insert the description with the product's key.
                                product.ProductDescription = newDescription;
                            }

                            // product dimension
                            ProductDimension dim = product.ProductDimension;
                            // A missing height, length, weight or width becomes 0, so a row with
                            // no Height updates or creates a dimension whose height is 0.
                            if (dim != null)
                            {
                                isInsert = false;
                                SetProductDimensionData(ref dim, isInsert,
                                    rec.Height.HasValue ? rec.Height.Value : 0,
                                    rec.Length.HasValue ? rec.Length.Value : 0,
                                    rec.ShipWeight.HasValue ? rec.ShipWeight.Value : 0,
                                    rec.Width.HasValue ? rec.Width.Value : 0);
                            }
                            else
                            {
                                // Products that lack a dimension get one built from the same row
                                // values.
                                isInsert = true;
                                ProductDimension newDimension = new ProductDimension();
                                newDimension.CreateDate = FileProcessDate;
                                SetProductDimensionData(ref newDimension, isInsert,
                                    rec.Height.HasValue ? rec.Height.Value : 0,
                                    rec.Length.HasValue ? rec.Length.Value : 0,
                                    rec.ShipWeight.HasValue ? rec.ShipWeight.Value : 0,
                                    rec.Width.HasValue ? rec.Width.Value : 0);
                                // The new dimension is saved together with the product's other
                                // changes in one SaveChanges.
                                product.ProductDimension = newDimension;
                            }

                            // product prices
                            ProductPrice pr = product.ProductPrices.Where(p => p.IndustryCode == rec.IndustryCode).SingleOrDefault();
                            // A product can have several prices; the one matching the row's
                            // industry code is chosen, and SingleOrDefault throws if two prices
                            // share that code.
                            if (pr != null)
                            {
                                isInsert = false;
                                // The existing price passes back its own industry code and unit
                                // cost, so only the MSRP argument comes from the row, and a
                                // missing MSRP becomes 0.
                                SetProductPriceData(ref pr, isInsert,
                                    rec.Msrp.HasValue ? rec.Msrp.Value : 0,
                                    pr.IndustryCode,
                                    pr.UnitCost);
                            }
                            else
                            {
                                isInsert = true;
                                ProductPrice newPrice = new ProductPrice();
                                newPrice.CreateDate = FileProcessDate;
                                // A new price for an industry code the product lacked starts with
                                // a unit cost of 0.
                                SetProductPriceData(ref newPrice, isInsert,
                                    rec.Msrp.HasValue ? rec.Msrp.Value : 0,
                                    rec.IndustryCode,
                                    0);
                                // The new price joins the product's collection and is inserted by
                                // the save below.
                                product.ProductPrices.Add(newPrice);

                            }

                            // save to db
                            dbc.SaveChanges();
                        }
                    }
                    catch (Exception exInner)
                    {
                        // The error row keeps the file's own columns plus the message, so a failed
                        // row can be read against the supplier file.
                        CsvTechDataProductFile errRecord = new CsvTechDataProductFile();
                        errRecord = CreateErrorRecord(rec, GlobalMethods.FormatErrorMessage(exInner));
                        listErrorFile.Add(errRecord);
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch covers failures outside a single row, such as the fetch; rows already
                // saved stay saved.
                status = FeedTaskStatus.Failed;
                // The error email helper gets the exception, a source name, a subject built from
                // TaskDescription and a message body.
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", $"{TaskDescription} - ProcessTechDataProductCategories", "An error occurred while proessing the file.");
                ReportStatus(0, $"Error: {GlobalMethods.FormatErrorMessage(ex)}");
            }
            finally
            {
                //write the error file if needed
                TotalErrors = listErrorFile.Count;
                // Because this runs in finally, rows that failed before a cancellation or outer
                // failure are still written to the error file.
                if (TotalErrors > 0)
                {
                    ErrorFileCsvContext.Write<CsvTechDataProductFile>(listErrorFile, ErrorProductFileName, CsvTechDataProductFile.FileDescription);
                    ReportStatus(0, $"{TotalErrors} total Errors.  Error file : {ErrorFullFilePath}");
                }

                // set the status if needed
                if (status == FeedTaskStatus.Unkown)
                {
                    // Only an Unkown status is replaced here, so Failed and Cancelled from above
                    // survive; for example, 3 failed rows out of 500 give CompletedWithErrors and
                    // TotalErrors of 3.
                    if (TotalErrors > 0)
                    {
                        status = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        status = FeedTaskStatus.Completed;
                    }
                }

                // finished
                ReportStatus(0, "Finished processing TechData Product updates.");

                // clean up
                listErrorFile = null;
                listMpns = null;
                listSkus = null;
                productUpdateRecords = null;
            }

            // ProcessFile feeds this value into OverallTaskStatus together with the import and
            // category statuses.
            return status;
        }

        /// <summary>
        /// Builds an unsaved product with a new description, dimension and one price from a single
        /// update row; the caller attaches it to a parent and saves it in the same context.
        /// </summary>
        private Product CreateProductRecord(spGetTechDataProductUpdates_Result rec)
        {
            // create the product
            Product product = new Product();
            // One true value is shared by all four setter calls because every entity built here is
            // new.
            bool isInsert = true;
            product.CreateDate = FileProcessDate;
            // The product takes the feed's vendor id, and CreateDate is set before SetProductData
            // runs.
            product.VendorId = FeedVendorId;
            SetProductData(ref product, isInsert, rec.MfgName, rec.MfgPartNo, rec.VendorSku, rec.VendorNo);

            // description
            ProductDescription productDescription = new ProductDescription();
            productDescription.CreateDate = FileProcessDate;
            SetProductDescription(ref productDescription, isInsert,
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
                GlobalMethods.ReturnStringAsBoolean(rec.RequiresEndUserInfo.ToString()));

            // assign to the product
            product.ProductDescription = productDescription;

            // dimension
            ProductDimension productDimension = new ProductDimension();
            productDimension.CreateDate = FileProcessDate;
            SetProductDimensionData(ref productDimension, isInsert,
                rec.Height.HasValue ? rec.Height.Value : 0,
                rec.Length.HasValue ? rec.Length.Value : 0,
                rec.ShipWeight.HasValue ? rec.ShipWeight.Value : 0,
                rec.Width.HasValue ? rec.Width.Value : 0);

            // assign to the product
            product.ProductDimension = productDimension;

            // price
            ProductPrice productPrice = new ProductPrice();
            productPrice.CreateDate = FileProcessDate;
            // The price is keyed by the row's industry code, its unit cost starts at 0, and a
            // missing MSRP becomes 0.
            SetProductPriceData(ref productPrice, isInsert, rec.Msrp.HasValue ? rec.Msrp.Value : 0, rec.IndustryCode, 0);

            // add to the collection
            product.ProductPrices.Add(productPrice);

            // Nothing is saved here; the caller's SaveChanges inserts the product and its
            // children.
            return product;
        }

        /// <summary>
        /// Updates or creates vendor categories from the category update rows, one context and save
        /// per row, with the same cancellation, progress, error file and status rules as the
        /// product step.
        /// </summary>
        private FeedTaskStatus ProcessTechDataProductCategories()
        {
            // init dal, lists and vars
            ReportStatus(0, $"Processing TechData Product Category updates.");
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            List<CsvVendorProductCategoryErrorFile> listErrorFile = new List<CsvVendorProductCategoryErrorFile>();
            List<spGetTechDataProductCategoryUpdates_Result> productUpdateRecords;

            try
            {
                // get product updates
                productUpdateRecords = new List<spGetTechDataProductCategoryUpdates_Result>();
                // The fetch uses its own short-lived context with a 900-second command timeout, as
                // in the product step.
                using (var dbc = new VaultDbContext())
                {
                    // increase the command time out
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)dbc).ObjectContext.CommandTimeout = 900;
                    // Unlike the product fetch, these rows are not passed through Distinct.
                    productUpdateRecords = dbc.spGetTechDataProductCategoryUpdates(FeedVendorId).ToList();
                }
                // This overwrites the shared counter, and the product step overwrites it again
                // afterwards.
                TotalRecords = productUpdateRecords.Count();
                ReportStatus(0, $"Processing {TotalRecords} total Product Category updates.");

                // declare used outside of try..foreach loop
                int processedCount = 0;

                // Rows are applied in the order the procedure returns them.
                foreach (var rec in productUpdateRecords)
                {
                    try
                    {
                        processedCount++;
                        if (Worker.CancellationPending)
                        {
                            // Because the count goes up before the check, cancelling on the 10th
                            // row reports 9 processed.
                            ReportStatus(0, $"Task cancelled.  Only {processedCount - 1} Product Category updates were processed out of {TotalRecords}");
                            TaskStatus = FeedTaskStatus.Cancelled;
                            status = FeedTaskStatus.Cancelled;
                            break;
                        }

                        if (processedCount % 1000 == 0)
                        {
                            ReportStatus(0, $"{processedCount.ToString()} Product Category updates processed");
                        }

                        // A fresh context per row means one bad row cannot roll back categories
                        // already saved.
                        using (var dbc = new VaultDbModel.VaultDbContext())
                        {
                            // update if needed
                            if (rec.ProductCategoryId.HasValue)
                            {
                                // A row with a category id updates that category's three
                                // description levels; SingleOrDefault returns null when no
                                // category has the id, and the next line then throws, which sends
                                // the row to the error file.
                                VendorProductCategory cat = dbc.VendorProductCategories
                                    .Where(p => p.ProductCategoryId == rec.ProductCategoryId).SingleOrDefault();
                                cat.LevelOneDescription = rec.LevelOneDescription;
                                cat.LevelTwoDescription = rec.LevelTwoDescription;
                                cat.LevelThreeDescription = rec.LevelThreeDescription;
                                // Only ModifyDate changes on update; Code and VendorId stay as
                                // they were.
                                cat.ModifyDate = FileProcessDate;
                            }
                            else
                            {
                                // A row with no category id becomes a new category for this feed's
                                // vendor.
                                VendorProductCategory cat = new VendorProductCategory();
                                cat.CreateDate = FileProcessDate;
                                cat.ModifyDate = FileProcessDate;
                                cat.Code = rec.Code;
                                cat.LevelOneDescription = rec.LevelOneDescription;
                                cat.LevelTwoDescription = rec.LevelTwoDescription;
                                cat.LevelThreeDescription = rec.LevelThreeDescription;
                                // The vendor comes from the feed, not from the row.
                                cat.VendorId = FeedVendorId;
                                dbc.VendorProductCategories.Add(cat);
                            }

                            // save to db
                            dbc.SaveChanges();
                        }
                    }
                    catch (Exception exInner)
                    {
                        // The error row records the category fields and the exception message.
                        CsvVendorProductCategoryErrorFile errRecord = new CsvVendorProductCategoryErrorFile();
                        errRecord = CreateErrorRecord(rec, GlobalMethods.FormatErrorMessage(exInner));
                        listErrorFile.Add(errRecord);
                    }
                }
            }
            catch (Exception ex)
            {
                // Fetch or loop failures mark the whole step Failed; ProcessFile still runs the
                // product step because only Cancelled stops it.
                status = FeedTaskStatus.Failed;
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", $"{TaskDescription} - ProcessTechDataProductCategories", "An error occurred while proessing the file.");
                ReportStatus(0, $"Error: {GlobalMethods.FormatErrorMessage(ex)}");
            }
            finally
            {
                //write the error file if needed
                TotalErrors = listErrorFile.Count;
                if (TotalErrors > 0)
                {
                    // Failed category rows go to their own error file, separate from product
                    // errors.
                    ErrorFileCsvContext.Write<CsvVendorProductCategoryErrorFile>(listErrorFile, ErrorProductCategoryFileName, CsvTechDataProductFile.FileDescription);
                    ReportStatus(0, $"{TotalErrors.ToString()} total Errors.  Error file : {ErrorFullFilePath}");
                }

                // set the status if needed
                if (status == FeedTaskStatus.Unkown)
                {
                    // As in the product step, only an Unkown status is replaced, so Failed and
                    // Cancelled survive.
                    if (TotalErrors > 0)
                    {
                        status = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        status = FeedTaskStatus.Completed;
                    }
                }

                // finished
                ReportStatus(0, "Finished processing TechData Product Category updates.");

                // clean up
                listErrorFile = null;
                productUpdateRecords = null;
            }

            // ProcessFile runs the product step after any result except Cancelled.
            return status;
        }

        /// <summary>
        /// Turns a failed category row into an error-file row; the id column is filled only when
        /// the row had one and otherwise stays unset.
        /// </summary>
        private CsvVendorProductCategoryErrorFile CreateErrorRecord(spGetTechDataProductCategoryUpdates_Result rec, string error)
        {
            CsvVendorProductCategoryErrorFile errorRecord = new CsvVendorProductCategoryErrorFile();
            if (rec.ProductCategoryId.HasValue)
            {
                errorRecord.productCategoryId = rec.ProductCategoryId.Value.ToString();
            }
            errorRecord.code = rec.Code;
            errorRecord.levelOneDescription = rec.LevelOneDescription;
            errorRecord.levelTwoDescription = rec.LevelTwoDescription;
            errorRecord.levelThreeDescription = rec.LevelThreeDescription;
            errorRecord.processingError = error;

            return errorRecord;
        }

        /// <summary>
        /// Loads the supplier CSV at FileCsvFullPath through one stored procedure and returns
        /// Failed or Completed, never Unkown.
        /// </summary>
        private FeedTaskStatus BulkInsertTechDataProductRecords()
        {
            // init
            FeedTaskStatus status = FeedTaskStatus.Unkown;
            ReportStatus(0, $"Beginning TechData Product record import");

            try
            {
                // call process
                int? statusResult;
                using (var dbc = new VaultDbContext())
                {
                    // increase the command time out
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)dbc).ObjectContext.CommandTimeout = 900;
                    // The procedure's integer result is the only success signal, and the call may
                    // run up to 900 seconds.
                    statusResult = dbc.spBulkInsertTechDataProduct(FileCsvFullPath);
                }

                // check
                if (!statusResult.HasValue || statusResult == -1)
                {
                    // A null result or -1 counts as failure; any other value, 0 included, counts
                    // as success.
                    ReportStatus(0, $"Error performing TechData Product record Import.  No records will be processed.");
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail("VendorProcessor", $"{TaskDescription} BulkInsertTechDataProductRecords", $"Error performing TechData Product record import.<br/><br />File Path: {FileCsvFullPath}");
                    status = FeedTaskStatus.Failed;
                    // Returning here still runs the finally block, which leaves Failed in place.
                    return status;
                }
            }
            catch (Exception ex)
            {
                // A thrown error reports the formatted message and emails the file path with the
                // exception.
                ReportStatus(0, $"Error performing Bulk TechData Product record import: {GlobalMethods.FormatErrorMessage(ex)}");
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", $"{TaskDescription} BulkInsertTechDataProductRecords", $"File Path: {FileCsvFullPath}");
                status = FeedTaskStatus.Failed;
            }
            finally
            {
                // Only a path that set nothing reaches Completed here, so a result of 0 or any
                // value other than -1 ends as Completed.
                if (status == FeedTaskStatus.Unkown)
                {
                    status = FeedTaskStatus.Completed;
                }
            }

            // Only a Completed result lets ProcessFile run the category and product steps.
            return status;
        }

        /// <summary>
        /// ProcessFile treats a false result as a failure and stops before the cancellation check
        /// and the bulk import.
        /// </summary>
        private bool CreateBulkInsertTechDataProductFile()
        {
            bool status = true;
            return status;
        }

        /// <summary>
        /// Fills the supplier file's row type from a failed product row, with the file's own
        /// description columns and the error message, so the error file has the same column layout
        /// as the input.
        /// </summary>
        private CsvTechDataProductFile CreateErrorRecord(spGetTechDataProductUpdates_Result rec, string error)
        {
            CsvTechDataProductFile errorRecord = new CsvTechDataProductFile
            {
                articleCreationDate = rec.ArticleCreationDate,
                cnetAvailable = rec.CNETavailable,
                cnetId = rec.CNETid,
                endUserInformation = rec.EndUserInformation,
                freightPolicyException = rec.FreightPolicyException,
                gtin = rec.GTIN,
                height = rec.Height.HasValue ? rec.Height.Value : 0,
                length = rec.Length.HasValue ? rec.Length.Value : 0,
                listPrice = rec.Msrp.HasValue ? rec.Msrp.Value : 0,
                longDescription = rec.FileLongDescription,
                manufacturer = rec.MfgName,
                manufacturerGlobalDescr = rec.ManufacturerGlobalDescr,
                manufPartNo = rec.MfgPartNo,
                mat_grp = rec.MAT_GRP,
                matnr = rec.Matnr,
                mayRequireAuthorization = rec.MayRequireAuthorization,
                noReturn = rec.NoReturn,
                prodClass = rec.ProdClass,
                prodClassId = rec.ProdClassID,
                prodFamily = rec.ProdFamily,
                prodFamilyId = rec.ProdFamilyId,
                prodHierDescr = rec.ProdHierDescr,
                prodSubClass = rec.ProdSubClass,
                prodSubClassId = rec.ProdSubClassID,
                shortDescription = rec.FileShortDescription,
                weight = rec.ShipWeight.HasValue ? rec.ShipWeight.Value : 0,
                width = rec.Width.HasValue ? rec.Width.Value : 0,
                processingError = error
            };

            return errorRecord;
        }

        /// <summary>
        /// Ranks the step results as Failed, then Cancelled, then CompletedWithErrors, then
        /// Completed, and returns the first case that matches.
        /// </summary>
        private FeedTaskStatus OverallTaskStatus(FeedTaskStatus statusImportProducts, FeedTaskStatus statusProcessCategories, FeedTaskStatus statusProcessProducts)
        {
            FeedTaskStatus overallStatus = FeedTaskStatus.Unkown;

            // A failed import alone is enough for Failed, but both processing steps must fail for
            // Failed; for example, categories Failed and products Failed give Failed.
            if (statusImportProducts == FeedTaskStatus.Failed ||
                (statusProcessProducts == FeedTaskStatus.Failed && statusProcessCategories == FeedTaskStatus.Failed))
            {
                overallStatus = FeedTaskStatus.Failed;
            }
            else if (statusProcessProducts == FeedTaskStatus.Cancelled ||
                    statusProcessCategories == FeedTaskStatus.Cancelled)
            {
                // A cancellation in either processing step outranks partial errors; in ProcessFile
                // a Cancelled category step leaves products Unkown, and the result is Cancelled.
                overallStatus = FeedTaskStatus.Cancelled;
            }
            else if (statusProcessProducts == FeedTaskStatus.CompletedWithErrors ||
                    statusProcessCategories == FeedTaskStatus.CompletedWithErrors ||
                    (statusProcessProducts == FeedTaskStatus.Failed && statusProcessCategories != FeedTaskStatus.Failed) ||
                    (statusProcessCategories == FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed))
            {
                // Exactly one failed processing step counts as partial success; for example,
                // categories Failed and products Completed give CompletedWithErrors.
                overallStatus = FeedTaskStatus.CompletedWithErrors;
            }
            else
            {
                // Reached when no step failed, was cancelled or had errors, such as an import,
                // category and product result of Completed for all three.
                overallStatus = FeedTaskStatus.Completed;
            }

            return overallStatus;
        }
    }
}
