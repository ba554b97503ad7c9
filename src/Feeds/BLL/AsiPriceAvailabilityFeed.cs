/*
 * Imports a vendor price-and-availability CSV into the database and applies it as product,
 * description, dimension, inventory and price updates. ProcessFile drives the steps in a fixed
 * order: it rewrites the CSV as a delimited bulk file, has a stored procedure bulk-load that file,
 * and then, only if the load completed, runs a product pass and then a price pass. Each pass loads
 * its rows from its own stored procedure, changes entities one row at a time and saves each row
 * through ProductRepository. Rows that throw are collected and written to an error CSV. Each step
 * returns a FeedTaskStatus, and OverallTaskStatus folds the three statuses into the task's final
 * TaskStatus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using VaultDbModel;
using VaultIntegrationProcessor.BLL;
using VaultIntegrationProcessor.Feeds.FileDefinitions;
using Calvino.EnterpriseLibrary;
using VaultDataLayer.Models;
using System.Linq;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Core.Objects;

namespace VaultIntegrationProcessor.Feeds.BLL
{
    /// <summary>
    /// Relies on state held by BaseFeed: file paths, FileProcessDate (used as every create and
    /// modify date), FeedVendorId, and the TotalRecords and TotalErrors counters, which each step
    /// overwrites with its own figures.
    /// </summary>
    class AsiPriceAvailabilityFeed : BaseFeed
    {
        public AsiPriceAvailabilityFeed()
        {
            // The shared source application name is set through a type, not an instance, and every
            // error e-mail sent below passes it as the sender name.
            Calvino.IntegrationLibrary.General.SourceApplicationName = "VendorProcessor";
        }

        public override void DoWork()
        {
            // When the file is not ready, nothing runs and TaskStatus is left as it was.
            if (FileIsReadyToBeProcessed())
            {
                ProcessFile();
            }
        }

        /// <summary>
        /// The order matters: the bulk file must exist before the procedure reads it, and the
        /// update procedures read what the bulk load inserted. TaskStatus is set on every path out
        /// of this method.
        /// </summary>
        public override void ProcessFile()
        {
            // A status stays Unkown when its step never runs. For example, after a failed import
            // both pass statuses stay Unkown, and OverallTaskStatus still returns Failed because
            // of the import status.
            FeedTaskStatus statusImportProducts = FeedTaskStatus.Unkown;
            FeedTaskStatus statusProcessProducts = FeedTaskStatus.Unkown;
            FeedTaskStatus statusProcessPrices = FeedTaskStatus.Unkown;

            //GUIDE
            //Create Bulk insert text file from CSV
            //Bulk insert text file into temp PriceAvailability table (spBulkInsertAsiPriceAvailability)
            //Process Product Updates acquired from AsiPriceAvailability table (spGetAsiProductUpdates) -  populates Product, ProductDescription, and ProductInventory
            //Process Price Updates acquired from AsiPriceAvailability table (spGetAsiPriceUpdates)


            if (CreateBulkInsertAsiPriceAvailabilityFile())
            {
                // Cancellation is checked here, after the bulk file is written and before the
                // database load. If it is requested, the method returns before anything reaches
                // the database.
                if (this.Worker.CancellationPending)
                {
                    ReportStatus(0, "Task cancelled.  No records were processed.");
                    this.TaskStatus = FeedTaskStatus.Cancelled;
                    return;
                }
                else
                {
                    // Only this status decides whether the update passes run; the message below is
                    // reported whether the load succeeded or not.
                    statusImportProducts = BulkInsertAsiPriceAvailabilityRecords();
                    ReportStatus(0, "Bulk ASI Price Availability Import complete.");
                }
            }
            else
            {
                // CreateBulkInsertAsiPriceAvailabilityFile has already set TaskStatus to Failed.
                // This return, like the cancelled one above, skips FileCleanup, so the working
                // files stay in place.
                ReportStatus(0, "Creation of ASI Product file failed.  No records will be processed.");
                this.TaskStatus = FeedTaskStatus.Failed;
                return;
            }

            // The product pass runs before the price pass. The price pass runs whatever the
            // product pass returned, including Failed or Cancelled.
            if (statusImportProducts == FeedTaskStatus.Completed)
            {
                statusProcessProducts = ProcessAsiProducts();
                statusProcessPrices = ProcessAsiPrices();
            }

            // The reported result comes from the three returned statuses; a cancelled pass
            // returns Cancelled.
            TaskStatus = OverallTaskStatus(statusImportProducts, statusProcessProducts, statusProcessPrices);
            // Reached only after the import attempt, whether it succeeded or not.
            FileCleanup();
        }

        /// <summary>
        /// Applies unit-cost changes row by row. It returns Failed if loading the rows throws,
        /// Cancelled if cancellation is seen inside the loop, CompletedWithErrors if any row landed
        /// in the error list, and Completed otherwise.
        /// </summary>
        private FeedTaskStatus ProcessAsiPrices()
        {
            ReportStatus(0, "Processing Asi Price updates.");
            FeedTaskStatus returnStatus = FeedTaskStatus.Unkown;
            List<CsvAsiPriceAvailabilityFile> errorRecords = new List<CsvAsiPriceAvailabilityFile>();
            List<spGetAsiPriceUpdates_Result> priceUpdatesList;
            try
            {
                priceUpdatesList = new List<spGetAsiPriceUpdates_Result>();

                using (var contextDb = new VaultDbContext())
                {
                    ((IObjectContextAdapter)contextDb).ObjectContext.CommandTimeout = 900; //Sets to 15 minutes
                    // The whole result set is read into a list before the context is disposed, so
                    // the loop below holds no open database context. Each row opens its own
                    // repository.
                    priceUpdatesList = contextDb.spGetAsiPriceUpdates(FeedVendorId).Distinct().ToList();
                }

                // Overwrites the count set by the product pass, so progress messages refer to
                // price rows only.
                TotalRecords = priceUpdatesList.Count();
                ReportStatus(0, "Processing " + TotalRecords + " total Price updates.");

                int count = 0;
                foreach (var rec in priceUpdatesList)
                {
                    try
                    {
                        // The counter is raised before the cancellation check, so the row in hand
                        // when cancellation is seen is counted but not processed.
                        count++;

                        //Cancel if requested
                        if (this.Worker.CancellationPending == true)
                        {
                            // For example, if cancellation is seen on the 51st row, count is 51
                            // and the message reports 50 processed.
                            ReportStatus(0, "Task cancelled.  Only " + (count - 1) + " Price updates were processed out of " + TotalRecords);
                            this.TaskStatus = FeedTaskStatus.Cancelled;
                            returnStatus = FeedTaskStatus.Cancelled;
                            // break skips the remaining rows but still runs the finally block, so
                            // the error file is written and the returned status is Cancelled.
                            break;
                        }

                        // Reports progress every 100 rows: at 100, 200 and so on, but not at 150.
                        if (count % 100 == 0)
                        {
                            ReportStatus(0, count.ToString() + " Price updates processed");
                        }


                        ProductPrice objProductPrice = null;
                        // A row with a ProductPriceId updates that stored price. A row without one
                        // creates a new price for rec.ProductId.
                        if (rec.ProductPriceId != null)
                        {
                            using (var productRepo = new ProductRepository())
                            {
                                objProductPrice = productRepo.GetProductPriceById(rec.ProductPriceId.Value);
                            }
                        }
                        else
                        {
                            //Create a new ProductPrice record
                            objProductPrice = new ProductPrice();
                            // A new record keeps the Added state: the change block below only
                            // moves records that are not Added to Modified, and its dates are
                            // already set here.
                            objProductPrice.ObjectState = ObjectState.Added;
                            objProductPrice.CreateDate = FileProcessDate;
                            objProductPrice.ModifyDate = FileProcessDate;

                            objProductPrice.ProductId = rec.ProductId;
                        }

                        //Update Product Price
                        bool priceHasChanged = false;
                        // Takes the cost only when it differs. If rec.UnitCost is null and differs
                        // from the stored cost, .Value throws, and the row catch turns the row
                        // into an error record.
                        if (objProductPrice.UnitCost != rec.UnitCost)
                        {
                            objProductPrice.UnitCost = rec.UnitCost.Value;
                            priceHasChanged = true;
                        }

                        if (priceHasChanged)
                        {
                            // For example, a stored cost of 10.00 and a feed cost of 12.50 marks
                            // the record Modified and stamps ModifyDate. An equal cost leaves both
                            // untouched.
                            if (objProductPrice.ObjectState != ObjectState.Added)
                            {
                                objProductPrice.ObjectState = ObjectState.Modified;
                                objProductPrice.ModifyDate = FileProcessDate;
                            }
                        }

                        //Persist data to the database.
                        using (var productRepo = new ProductRepository())
                        {
                            // Called for every row, changed or not. ObjectState is the only thing
                            // that marks whether and how the record changed.
                            productRepo.InsertOrUpdateProductPriceNew(objProductPrice);
                        }
                    }
                    catch (Exception ex)
                    {
                        //Logging the error and moving onto the next record.

                        var objErr = new CsvAsiPriceAvailabilityFile();
                        // The error row carries only the SKU, part number and message, so one bad
                        // row does not stop the loop.
                        objErr = CreateErrorRecord(rec, GlobalMethods.FormatErrorMessage(ex));
                        errorRecords.Add(objErr);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when loading the rows throws, since each row has its own catch. Any
                // error rows already collected are still written in finally.
                returnStatus = FeedTaskStatus.Failed;
                Email.SendErrorEmail(ex, Calvino.IntegrationLibrary.General.SourceApplicationName, this.TaskDescription + " - ProcessASIPrices", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                // Runs after a normal finish, a cancellation break or a load failure. Price errors
                // go to their own file, separate from the product pass's error file.
                TotalErrors = errorRecords.Count;
                if (TotalErrors > 0)
                {
                    ErrorFileCsvContext.Write(errorRecords, this.ErrorPriceFileName, CsvAsiPriceAvailabilityFile.FileDescription);
                    ReportStatus(0, TotalErrors + " total Errors.  Error file : " + ErrorFullFilePath);
                }

                // Failed and Cancelled are kept as they are. Otherwise, for example, 1,000 rows
                // with 3 errors give CompletedWithErrors, and 1,000 rows with none give Completed.
                if (returnStatus == FeedTaskStatus.Unkown)
                {
                    if (TotalErrors > 0)
                    {
                        returnStatus = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        returnStatus = FeedTaskStatus.Completed;
                    }
                }


                ReportStatus(0, "Finished processing ASI Price updates.");

                //Setting to null for GC
                errorRecords = null;
                priceUpdatesList = null;            }

            return returnStatus;
        }

        /// <summary>
        /// Combines the results of each pass. statusProcessImages is fixed at Completed, so its
        /// branches never fire. With it removed, the rules are: a failed import, or failed product
        /// and price passes, give Failed; a cancelled pass gives Cancelled; a failed or partly
        /// failed product or price pass gives CompletedWithErrors. Example: Completed, Failed,
        /// Completed gives CompletedWithErrors.
        /// </summary>
        private FeedTaskStatus OverallTaskStatus(FeedTaskStatus statusImportProducts, FeedTaskStatus statusProcessProducts, FeedTaskStatus statusProcessPrices)
        {
            FeedTaskStatus retval = FeedTaskStatus.Unkown;

            FeedTaskStatus statusProcessImages = FeedTaskStatus.Completed;

            // Because images are always Completed, the second part of this condition is never
            // true, so a failed product pass alone does not make the task fail.
            if (statusImportProducts == FeedTaskStatus.Failed ||
                (statusProcessProducts == FeedTaskStatus.Failed && statusProcessImages == FeedTaskStatus.Failed) ||
                (statusProcessProducts == FeedTaskStatus.Failed && statusProcessPrices == FeedTaskStatus.Failed))
            {
                retval = FeedTaskStatus.Failed;
            }
            else if (statusProcessProducts == FeedTaskStatus.Cancelled || statusProcessImages == FeedTaskStatus.Cancelled || statusProcessPrices == FeedTaskStatus.Cancelled)
            {
                // Cancellation takes priority over partial errors. For example, Completed,
                // Cancelled, CompletedWithErrors gives Cancelled.
                retval = FeedTaskStatus.Cancelled;
            }
            else if ((statusProcessProducts == FeedTaskStatus.CompletedWithErrors || statusProcessImages == FeedTaskStatus.CompletedWithErrors ||
                                statusProcessPrices == FeedTaskStatus.CompletedWithErrors) ||
                                (statusProcessProducts == FeedTaskStatus.Failed && statusProcessImages != FeedTaskStatus.Failed && (statusProcessPrices != FeedTaskStatus.Failed)) ||
                                (statusProcessImages == FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed && (statusProcessPrices != FeedTaskStatus.Failed)) ||
                                (statusProcessPrices == FeedTaskStatus.Failed && statusProcessImages != FeedTaskStatus.Failed && statusProcessProducts != FeedTaskStatus.Failed))
            {
                // For example, Completed, CompletedWithErrors, Completed gives
                // CompletedWithErrors, as does Completed, Completed, Failed.
                retval = FeedTaskStatus.CompletedWithErrors;
            }
            else
            {
                // Reached, for example, when all three statuses are Completed.
                retval = FeedTaskStatus.Completed;
            }

            return retval;
        }

        /// <summary>
        /// Applies product, description, dimension and inventory changes for each row under one
        /// ProductParent, and saves the whole parent per row. Status rules and error handling match
        /// ProcessAsiPrices; progress is reported every 200 rows.
        /// </summary>
        private FeedTaskStatus ProcessAsiProducts()
        {
            ReportStatus(0, "Processing Asi Product updates.");
            FeedTaskStatus returnStatus = FeedTaskStatus.Unkown;
            List<CsvAsiPriceAvailabilityFile> errorRecords = new List<CsvAsiPriceAvailabilityFile>();
            List<spGetAsiProductUpdates_Result> productUpdatesList;
            try
            {
                productUpdatesList = new List<spGetAsiProductUpdates_Result>();

                using (var contextDb = new VaultDbContext())
                {
                    ((IObjectContextAdapter)contextDb).ObjectContext.CommandTimeout = 900; //Sets to 15 minutes
                    // Unlike the price procedure, this one also receives FileProcessDate as well
                    // as the vendor id.
                    productUpdatesList = contextDb.spGetAsiProductUpdates(FeedVendorId, FileProcessDate).Distinct().ToList();
                }

                TotalRecords = productUpdatesList.Count();
                ReportStatus(0, "Processing " + TotalRecords + " total Product updates.");

                int count = 0;
                foreach (var rec in productUpdatesList)
                {
                    try
                    {
                        count++;

                        //Cancel if requested
                        if (this.Worker.CancellationPending == true)
                        {
                            // As in the price pass, count already includes the row in hand, so the
                            // message reports count - 1.
                            ReportStatus(0, "Task cancelled.  Only " + (count - 1) + " Product updates were processed out of " + TotalRecords);
                            this.TaskStatus = FeedTaskStatus.Cancelled;
                            returnStatus = FeedTaskStatus.Cancelled;
                            break;
                        }

                        if (count % 200 == 0)
                        {
                            ReportStatus(0, count.ToString() + " Product updates processed");
                        }


                        ProductParent objProductParent = null;
                        using (var productRepo = new ProductRepository())
                        {
                            // Looks the parent up by the part number as it appears in the feed,
                            // but a new parent stores the part number in upper case.
                            objProductParent = productRepo.GetProductParentByMfgPartNo(rec.MfgPartNo);
                        }
                        //Create a new ProductParent record if it does not already exist
                        if (objProductParent == null)
                        {
                            objProductParent = new ProductParent();
                            objProductParent.ObjectState = ObjectState.Added;
                            objProductParent.CreateDate = FileProcessDate;
                            objProductParent.CreateVendorId = FeedVendorId;
                            objProductParent.MfgPartNo = rec.MfgPartNo.ToUpper();
                        }
                        //Update or Add Product record
                        Product objProd = null;
                        // A product matches on this vendor, the exact VendorSku, and a part number
                        // compared without regard to case. If more than one product matches,
                        // SingleOrDefault throws and the row becomes an error record.
                        objProd = objProductParent.Products.Where(p => p.VendorId == FeedVendorId && p.VendorSku == rec.VendorSku
                                                                                  && p.MfgPartNo.ToUpper() == rec.MfgPartNo.ToUpper()).SingleOrDefault();

                        if (objProd == null)
                        {
                            objProd = new Product();
                            objProd.ObjectState = ObjectState.Added;
                            objProd.CreateDate = FileProcessDate;
                            objProd.ModifyDate = FileProcessDate;
                            objProd.Valid = true;
                            objProd.VendorId = FeedVendorId;
                            objProd.MfgPartNo = rec.MfgPartNo.ToUpper();
                            objProd.VendorSku = rec.VendorSku;
                            // The new product is attached to the parent's collection, so saving
                            // the parent also carries the product.
                            objProductParent.Products.Add(objProd);
                        }

                        //Update Product
                        bool prodHasChanged = false;
                        // The manufacturer name is stored in upper case. A null MfgName throws
                        // here and sends the row to the error list.
                        if (objProd.MfgName != rec.MfgName.ToUpper())
                        {
                            objProd.MfgName = rec.MfgName.ToUpper();
                            prodHasChanged = true;
                        }

                        if (prodHasChanged)
                        {
                            if (objProd.ObjectState != ObjectState.Added)
                            {
                                objProd.ObjectState = ObjectState.Modified;
                                objProd.ModifyDate = FileProcessDate;
                            }
                        }

                        //Update or Add Description record
                        ProductDescription objDesc = null;

                        // A product that already has a description, dimension or inventory child
                        // has it updated in place; a missing one is created and attached.
                        objDesc = objProd.ProductDescription;

                        if (objDesc == null)
                        {
                            objDesc = new ProductDescription();
                            objDesc.ObjectState = ObjectState.Added;
                            objDesc.CreateDate = FileProcessDate;
                            // Rows created by this feed record user 0 as creator and modifier.
                            objDesc.CreateUser = 0;
                            objDesc.ModifyDate = FileProcessDate;
                            objDesc.ModifyUser = 0;
                            objProd.ProductDescription = objDesc;
                        }

                        bool descHasChanged = false;
                        // An empty incoming UPC never clears a stored one. For example, a stored
                        // UPC with a blank feed value is kept, while a different non-empty value
                        // replaces it.
                        if (objDesc.Upc != StringUtil.ToStringForDatabase(rec.Upc) && !string.IsNullOrEmpty(StringUtil.ToStringForDatabase(rec.Upc)))
                        {
                            objDesc.Upc = StringUtil.ToStringForDatabase(rec.Upc);
                            descHasChanged = true;
                        }
                        if (objDesc.ShortDescription != rec.ShortDescription)
                        {
                            objDesc.ShortDescription = rec.ShortDescription;
                            descHasChanged = true;
                        }
                        if (objDesc.LongDescription != rec.LongDescription)
                        {
                            objDesc.LongDescription = rec.LongDescription;
                            descHasChanged = true;
                        }
                        // Values are compared in the same converted form that is stored, so an
                        // unchanged value does not count as a change.
                        if (objDesc.TechnicalSpecs != StringUtil.ToStringForDatabase(rec.TechnicalSpecs))
                        {
                            objDesc.TechnicalSpecs = StringUtil.ToStringForDatabase(rec.TechnicalSpecs);
                            descHasChanged = true;
                        }

                        if (objDesc.ImageUrl != StringUtil.ToStringForDatabase(rec.ImageUrl))
                        {
                            objDesc.ImageUrl = StringUtil.ToStringForDatabase(rec.ImageUrl);
                            descHasChanged = true;
                        }
                        if (objDesc.CategoryCode != rec.CategoryCode)
                        {
                            objDesc.CategoryCode = rec.CategoryCode;
                            descHasChanged = true;
                        }
                        // The flag columns arrive as strings and are compared after
                        // StringUtil.ToBoolean converts them.
                        if (objDesc.VirtualProduct != StringUtil.ToBoolean(rec.VirtualProduct))
                        {
                            objDesc.VirtualProduct = StringUtil.ToBoolean(rec.VirtualProduct);
                            descHasChanged = true;
                        }
                        if (objDesc.DropShip != StringUtil.ToBoolean(rec.DropShip))
                        {
                            objDesc.DropShip = StringUtil.ToBoolean(rec.DropShip);
                            descHasChanged = true;
                        }
                        if (objDesc.Refurbished != StringUtil.ToBoolean(rec.Refurbished))
                        {
                            objDesc.Refurbished = StringUtil.ToBoolean(rec.Refurbished);
                            descHasChanged = true;
                        }
                        if (objDesc.Authorized != StringUtil.ToBoolean(rec.Authorized))
                        {
                            objDesc.Authorized = StringUtil.ToBoolean(rec.Authorized);
                            descHasChanged = true;
                        }
                        if (objDesc.Discontinued != StringUtil.ToBoolean(rec.Discontinued))
                        {
                            // The date is touched only when the flag changes. A product that stays
                            // discontinued across files keeps the date of the file that first
                            // marked it, and a change back to not discontinued clears the date.
                            objDesc.Discontinued = StringUtil.ToBoolean(rec.Discontinued);
                            descHasChanged = true;
                            //If this is marked as dicontinued then store the date it was happened
                            if (StringUtil.ToBoolean(rec.Discontinued))
                            {
                                // Within this branch the flag has just turned true, so the date
                                // becomes this file's date unless it already equals it.
                                if (objDesc.DiscontinuedDate == null || objDesc.DiscontinuedDate.Value != FileProcessDate)
                                {
                                    objDesc.DiscontinuedDate = FileProcessDate;
                                    descHasChanged = true;
                                }
                            }
                            else //make sure date is empty if product is not discontinued
                            {
                                if (objDesc.DiscontinuedDate != null)
                                {
                                    objDesc.DiscontinuedDate = null;
                                    descHasChanged = true;
                                }
                            }

                        }
                        if (objDesc.SpecialOrder != StringUtil.ToBoolean(rec.SpecialOrder))
                        {
                            objDesc.SpecialOrder = StringUtil.ToBoolean(rec.SpecialOrder);
                            descHasChanged = true;
                        }
                        if (objDesc.Returnable != StringUtil.ToBoolean(rec.Returnable))
                        {
                            objDesc.Returnable = StringUtil.ToBoolean(rec.Returnable);
                            descHasChanged = true;
                        }
                      
                        if (objDesc.FreightException != StringUtil.ToBoolean(rec.FreightException))
                        {
                            objDesc.FreightException = StringUtil.ToBoolean(rec.FreightException);
                            descHasChanged = true;
                        }
                        if (objDesc.RequiresEndUserInfo != StringUtil.ToBoolean(rec.RequiresEndUserInfo))
                        {
                            objDesc.RequiresEndUserInfo = StringUtil.ToBoolean(rec.RequiresEndUserInfo);
                            descHasChanged = true;
                        }

                        if (descHasChanged)
                        {
                            // New descriptions stay Added, and existing ones become Modified with
                            // fresh modify fields. An unchanged description keeps the state it had
                            // when loaded.
                            if (objDesc.ObjectState != ObjectState.Added)
                            {
                                objDesc.ObjectState = ObjectState.Modified;
                                objDesc.ModifyDate = FileProcessDate;
                                objDesc.ModifyUser = 0;
                            }
                        }

                        //Update or Add Dimension record
                        ProductDimension objDim = null;

                        objDim = objProd.ProductDimension;

                        if (objDim == null)
                        {
                            objDim = new ProductDimension();
                            objDim.ObjectState = ObjectState.Added;
                            objDim.CreateDate = FileProcessDate;
                            objDim.ModifyDate = FileProcessDate;
                            objProd.ProductDimension = objDim;
                        }
                        //Update Dimension
                        bool dimHasChanged = false;
                        // Length, width and height are assigned as they are, nulls included.
                        if (objDim.Length != rec.Length)
                        {
                            objDim.Length = rec.Length;
                            dimHasChanged = true;
                        }
                        if (objDim.Width != rec.Width)
                        {
                            objDim.Width = rec.Width;
                            dimHasChanged = true;
                        }
                        if (objDim.Height != rec.Height)
                        {
                            objDim.Height = rec.Height;
                            dimHasChanged = true;
                        }
                        if (objDim.ShipWeight != rec.ShipWeight)
                        {
                            // Unlike the other measures, ship weight is read through .Value, so a
                            // null weight that differs from the stored one throws and sends the
                            // row to the error list.
                            objDim.ShipWeight = rec.ShipWeight.Value;
                            dimHasChanged = true;
                        }

                        if (dimHasChanged)
                        {
                            if (objDim.ObjectState != ObjectState.Added)
                            {
                                objDim.ObjectState = ObjectState.Modified;
                                objDim.ModifyDate = FileProcessDate;
                            }
                        }

                        //Update or Add Inventory record
                        ProductInventory objInv = null;

                        objInv = objProd.ProductInventory;

                        if (objInv == null)
                        {
                            objInv = new ProductInventory();
                            objInv.ObjectState = ObjectState.Added;
                            objInv.CreateDate = FileProcessDate;
                            objInv.ModifyDate = FileProcessDate;
                            objProd.ProductInventory = objInv;
                        }

                        //Update Inventory
                        bool invHasChanged = false;
                        if (objInv.QtyAvailable != rec.QtyAvail)
                        {
                            // A null quantity that differs from the stored one throws here, in the
                            // same way as ship weight.
                            objInv.QtyAvailable = rec.QtyAvail.Value;
                            invHasChanged = true;
                        }

                        if (invHasChanged)
                        {
                            if (objInv.ObjectState != ObjectState.Added)
                            {
                                objInv.ObjectState = ObjectState.Modified;
                                objInv.ModifyDate = FileProcessDate;
                            }
                        }

                        // A save failure is caught here rather than by the outer row catch. Both
                        // produce the same error record and the loop goes on to the next row.
                        try
                        {
                            //Persist data to the database.
                            using (var productRepo = new ProductRepository())
                            {
                                // Saves the parent together with whatever children it holds, new
                                // or changed, in one repository call.
                                productRepo.InsertOrUpdateProductParent(objProductParent);
                            }
                        }
                        catch (Exception ex)
                        {
                            var objErr = new CsvAsiPriceAvailabilityFile();
                            objErr = CreateErrorRecord(rec, GlobalMethods.FormatErrorMessage(ex));
                            errorRecords.Add(objErr);
                        }
                    }
                    catch (Exception ex)
                    {
                        //Logging the error and moving onto the next record.

                        var objErr = new CsvAsiPriceAvailabilityFile();
                        objErr = CreateErrorRecord(rec, GlobalMethods.FormatErrorMessage(ex));
                        errorRecords.Add(objErr);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only when loading the update rows throws. Row-level failures never get
                // here.
                returnStatus = FeedTaskStatus.Failed;
                Email.SendErrorEmail(ex, Calvino.IntegrationLibrary.General.SourceApplicationName, this.TaskDescription + " - ProcessASIProducts", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                // Product-pass errors go to ErrorProductFileName. TotalErrors here counts this
                // pass only and is overwritten by the price pass that follows.
                TotalErrors = errorRecords.Count;
                if (TotalErrors > 0)
                {
                    ErrorFileCsvContext.Write(errorRecords, this.ErrorProductFileName, CsvAsiPriceAvailabilityFile.FileDescription);
                    ReportStatus(0, TotalErrors + " total Errors.  Error file : " + ErrorFullFilePath);
                }

                if (returnStatus == FeedTaskStatus.Unkown)
                {
                    if (TotalErrors > 0)
                    {
                        returnStatus = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        returnStatus = FeedTaskStatus.Completed;
                    }
                }


                ReportStatus(0, "Finished processing ASI Product updates.");

                //Setting to null for GC
                errorRecords = null;
                productUpdatesList = null;
            }

            return returnStatus;
        }

        
        /// <summary>
        /// Maps a failed product row back into the CSV record layout so the error file uses the
        /// same columns as the input. MfgName goes in the vendor column.
        /// </summary>
        private CsvAsiPriceAvailabilityFile CreateErrorRecord(spGetAsiProductUpdates_Result rec, string error)
        {
            return new CsvAsiPriceAvailabilityFile()
            {
                sku = rec.VendorSku,
                vendor = rec.MfgName,
                itemId = rec.MfgPartNo,
                processingError = error
            };
        }

        /// <summary>
        /// Price rows fill only the SKU, part number and error; the vendor column stays empty.
        /// </summary>
        private CsvAsiPriceAvailabilityFile CreateErrorRecord(spGetAsiPriceUpdates_Result rec, string error)
        {
            return new CsvAsiPriceAvailabilityFile()
            {
                sku = rec.VendorSku,
                itemId = rec.MfgPartNo,
                processingError = error
            };
        }

        /// <summary>
        /// Asks the database to load the prepared bulk file into the working table. It returns
        /// Failed when the procedure throws or reports failure, and Completed otherwise.
        /// </summary>
        private FeedTaskStatus BulkInsertAsiPriceAvailabilityRecords()
        {
            FeedTaskStatus returnStatus = FeedTaskStatus.Unkown;

            ReportStatus(0, "Beginning ASI Price Availability record import");
            try
            {
                int? retVal;
                using (var contextDb = new VaultDbContext())
                {
                    ((IObjectContextAdapter)contextDb).ObjectContext.CommandTimeout = 900; //Sets to 15 minutes
                    // The procedure reads the prepared bulk file at the path given here, so the
                    // database server must be able to reach that path.
                    retVal = contextDb.spBulkInsertAsiPriceAvailability(this.FileBulkImportFullPath).FirstOrDefault();
                }

                // The procedure's first result decides the outcome: no value or -1 means failure,
                // and any other value, zero included, counts as success.
                if (retVal == null || retVal == -1)
                {
                    ReportStatus(0, "Error performing ASI Price Availability record Import.  No records will be processed.");
                    // The e-mail names the source CSV path, not the bulk file path that was
                    // loaded.
                    Email.SendErrorEmail(Calvino.IntegrationLibrary.General.SourceApplicationName, this.TaskDescription + " BulkInsertAsiPriceAvailabilityRecords",
                                         "Error performing ASI Price Availability record import.<br/><br />File Path: " + this.FileCsvFullPath);
                    returnStatus = FeedTaskStatus.Failed;
                }

            }
            catch (Exception ex)
            {
                ReportStatus(0, "Error performing Bulk ASI Price Availability record import: " + GlobalMethods.FormatErrorMessage(ex));
                Email.SendErrorEmail(ex, Calvino.IntegrationLibrary.General.SourceApplicationName, this.TaskDescription + " BulkInsertAsiPriceAvailabilityRecords",
                                     "File Path: " + this.FileCsvFullPath);
                returnStatus = FeedTaskStatus.Failed;
            }
            finally
            {

                // Only the two failure branches set a status, so every other outcome becomes
                // Completed.
                if (returnStatus == FeedTaskStatus.Unkown)
                {
                    returnStatus = FeedTaskStatus.Completed;
                }
            }
            return returnStatus;
        }

        /// <summary>
        /// Parses the CSV with LINQtoCSV using the record type's file description and writes the
        /// rows out as one delimited text file for the bulk load. It returns false and sets
        /// TaskStatus to Failed on any error.
        /// </summary>
        private bool CreateBulkInsertAsiPriceAvailabilityFile()
        {
            bool success = true;
            try
            {

                // The description is stored on the feed because its SeparatorChar also sets the
                // separator of the bulk file written below.
                this.FileCsvDescription = CsvAsiPriceAvailabilityFile.FileDescription;
                this.FileCsvContext = new LINQtoCSV.CsvContext();
                IEnumerable<CsvAsiPriceAvailabilityFile> recsList = FileCsvContext.Read<CsvAsiPriceAvailabilityFile>(this.FileCsvFullPath, this.FileCsvDescription);
                // Count enumerates the parsed records once, and the foreach below enumerates them
                // again.
                TotalRecords = recsList.Count();
                ReportStatus(0, "Creating bulk import text file for " + TotalRecords + " records");

                var count = 0;
                var sb = new StringBuilder();
                // The bulk file reuses the input CSV's separator, so both files split fields on
                // the same character.
                String delimiter = this.FileCsvDescription.SeparatorChar.ToString();

                foreach (CsvAsiPriceAvailabilityFile rec in recsList)
                {
                    count++;
                    //Check for zero and handle
                    if (count != 0)
                    {
                        // Rows without an item id are left out of the bulk file. Each row kept
                        // writes 24 fields in the fixed order below, as raw values with no quoting
                        // or escaping, followed by a line break.
                        if (!String.IsNullOrEmpty(rec.itemId))
                        {
                            //Build the records
                            sb.Append(rec.sku + delimiter);
                            sb.Append(rec.itemId + delimiter);
                            sb.Append(rec.description + delimiter);
                            sb.Append(rec.vendor + delimiter);
                            sb.Append(rec.cat + delimiter);
                            sb.Append(rec.price + delimiter);
                            sb.Append(rec.weight + delimiter);
                            sb.Append(rec.size + delimiter);
                            sb.Append(rec.unit + delimiter);
                            sb.Append(rec.subCategory + delimiter);
                            sb.Append(rec.status + delimiter);
                            sb.Append(rec.upc + delimiter);
                            sb.Append(rec.fr + delimiter);
                            sb.Append(rec.la + delimiter);
                            sb.Append(rec.at + delimiter);
                            sb.Append(rec.ch + delimiter);
                            sb.Append(rec.da + delimiter);
                            sb.Append(rec.ho + delimiter);
                            sb.Append(rec.ka + delimiter);
                            sb.Append(rec.nj + delimiter);
                            sb.Append(rec.ta + delimiter);
                            sb.Append(rec.mi + delimiter);
                            sb.Append(rec.po + delimiter);
                            // The last field has no separator after it, so each line has 23
                            // separators.
                            sb.Append(rec.mh);
                            sb.AppendLine();
                        }
                    }
                }

                // The whole file is built in memory first and then written at once. StreamWriter
                // replaces any existing file at this path.
                using (StreamWriter outfile = new StreamWriter(this.FileBulkImportFullPath))
                {
                    outfile.Write(sb.ToString());
                }
            }
            catch (LINQtoCSV.AggregatedException ex)
            {
                // LINQtoCSV raises AggregatedException for parse errors and stores the record type
                // name, the file name and the list of inner exceptions in Data under these keys.
                String fileRecordTypeName = ex.Data["TypeName"].ToString();
                String fileName = ex.Data["FileName"].ToString();

                String badData = String.Empty;

                //Capture file data exceptions and write bad data to log
                var exceptionList = (List<Exception>)ex.Data["InnerExceptionsList"];
                ReportStatus(0, "File failed to parse due to the following data issues: ");
                foreach (Exception exInner in exceptionList)
                {
                    // The message builds up for the e-mail; each status line shows one error.
                    badData = badData + GlobalMethods.FormatErrorMessage(exInner) + "<br />";
                    ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(exInner));
                }

                Email.SendErrorEmail(ex, Calvino.IntegrationLibrary.General.SourceApplicationName, this.TaskDescription + " - CreateBulkInsertAsiPriceAvailabilityFile",
                                    "An error occurred while reading the file. " + badData);
                // Unlike the other steps, this one sets TaskStatus itself. ProcessFile relies on
                // that when it returns early on false.
                this.TaskStatus = FeedTaskStatus.Failed;
                success = false;
            }
            catch (Exception ex)
            {
                // Catches any other failure, such as an unreadable input file or an unwritable
                // bulk path, and treats it the same way.
                Email.SendErrorEmail(ex, Calvino.IntegrationLibrary.General.SourceApplicationName, this.TaskDescription + " - CreateBulkInsertAsiPriceAvailabilityFile", "An error occurred while processing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
                this.TaskStatus = FeedTaskStatus.Failed;
                success = false;
            }

            return success;
        }
    }
}
