/*
 * Reads a vendor price CSV, writes it as a delimited text file, bulk-loads that file through a
 * stored procedure, and then creates or updates product prices one staged row at a time.
 * ProcessFile runs the steps in order, and the apply step runs only when the bulk insert reports
 * Completed. Counts, task status and file paths are kept in shared BaseFeed state set along the
 * way. Rows that fail are gathered into an error CSV, and the import and apply statuses are
 * combined into one TaskStatus.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using VaultDbModel;
using VaultIntegrationProcessor.BLL;
using VaultIntegrationProcessor.Feeds.FileDefinitions;
using Ionic.Zip;
using System.Data.Entity.Infrastructure;


namespace VaultIntegrationProcessor.Feeds.BLL
{
    /// <summary>
    /// Feed for vendor price files. It uses the same BaseFeed paths, worker and counters as the
    /// availability feed.
    /// </summary>
    class TechDataPriceFeed : BaseFeed
    {
        public TechDataPriceFeed() : base() { }

        /// <summary>
        /// Nothing runs unless FileIsReadyToBeProcessed returns true.
        /// </summary>
        public override void DoWork()
        {
            if (FileIsReadyToBeProcessed() == true)
            {
                ProcessFile();
            }
        }

        /// <summary>
        /// The early returns skip FileCleanup, so the files remain on disk. Only a run that reaches
        /// the end cleans up.
        /// </summary>
        public override void ProcessFile()
        {

            FeedTaskStatus statusImportPrices = FeedTaskStatus.Unkown;

            FeedTaskStatus statusProcessPrices = FeedTaskStatus.Unkown;


            // Bulk insert the items into a temp table

            if (this.CreateBulkInsertTechDataPriceFile() == false)
            {
                this.ReportStatus(0, "Creation of TechData Price file failed.  No records will be processed.");
                this.TaskStatus = FeedTaskStatus.Failed;
                return;
            }

            // Cancellation is checked once here, before the bulk insert. Later cancels are seen
            // only in the per-row loop.
            if (base.Worker.CancellationPending)
            {
                this.ReportStatus(0, "Task cancelled.  No records were processed.");
                this.TaskStatus = FeedTaskStatus.Cancelled;
                return;
            }

            statusImportPrices = this.BulkInsertTechDataPriceRecords();

            this.ReportStatus(0, "Bulk TechData Price Import complete.");

            // Process the data in the temp table against the txn tables

            if (statusImportPrices == FeedTaskStatus.Completed)
            {
                statusProcessPrices = this.ProcessTechDataPrice();
            }

            // Example: import Failed leaves process Unkown, which gives Failed. Import Completed
            // and process Cancelled give Cancelled.
            this.TaskStatus = OverallTaskStatus(statusImportPrices, statusProcessPrices);

            this.FileCleanup();



        }


        /// <summary>
        /// Fetches the staged price rows for this vendor only; unlike availability, no file date is
        /// passed. Each row adds a new ProductPrice or updates the one named by ProductPriceId.
        /// Returns Failed, Cancelled, Completed or CompletedWithErrors.
        /// </summary>
        private FeedTaskStatus ProcessTechDataPrice()
        {

            this.ReportStatus(0, "Processing TechData Price updates.");


            FeedTaskStatus statusTechDataPrice = FeedTaskStatus.Unkown;

            var errors = new List<FileDefinitions.CsvTechDataPriceFile>();

            List<spGetTechDataPriceUpdates_Result> prices;

            try
            {

                prices = new List<VaultDbModel.spGetTechDataPriceUpdates_Result>();

                // The fetch context gets a 900-second command timeout. The per-row contexts keep
                // the default.
                using (VaultDbContext vaultContext = new VaultDbContext())
                {
                    ((IObjectContextAdapter)vaultContext).ObjectContext.CommandTimeout = 900;  // 15 minutes

                    prices = vaultContext.spGetTechDataPriceUpdates(this.FeedVendorId).ToList();
                }


                // This replaces the CSV row count with the staged-row count used in progress and
                // cancel messages.
                base.TotalRecords = prices.Count();


                this.ReportStatus(0, "Processing " + base.TotalRecords + " total Price updates.");


                int recordCount = 0;
                bool isNewRecord = false;


                foreach (VaultDbModel.spGetTechDataPriceUpdates_Result rec in prices)
                {

                    try
                    {

                        recordCount += 1;


                        // Example: a cancel seen on the 201st row reports that 200 were processed,
                        // because recordCount has already been incremented.
                        if (base.Worker.CancellationPending)
                        {

                            this.ReportStatus(0, "Task cancelled.  Only " + (recordCount - 1) + " Price updates were processed out of " + base.TotalRecords);
                            this.TaskStatus = FeedTaskStatus.Cancelled;
                            statusTechDataPrice = FeedTaskStatus.Cancelled;
                            break;
                        }

                        if (recordCount % 1000 == 0)
                        {
                            this.ReportStatus(0, recordCount + " Price updates processed");
                        }


                        // Each row has its own context and SaveChanges, so one failing row leaves
                        // earlier saved rows in place.
                        using (VaultDbContext vaultContext = new VaultDbContext())
                        {

                            // A missing ProductPriceId is what marks the row as new. Nothing is
                            // queried to decide this.
                            if (!rec.ProductPriceId.HasValue)
                            {
                                isNewRecord = true;

                                // If no product matches, product is null and the Add below throws.
                                // The row is then logged as an error.
                                var product = vaultContext.Products.Where(p => p.ProductId == rec.ProductId).SingleOrDefault();

                                ProductPrice prod = new ProductPrice();

                                prod.CreateDate = base.FileProcessDate;

                                // A new price gets Msrp 0 and an empty IndustryCode; only UnitCost
                                // comes from the staged row.
                                SetProductPriceData(ref prod, isNewRecord, 0, string.Empty, rec.UnitCost);

                                product.ProductPrices.Add(prod);
                            }
                            else
                            {
                                isNewRecord = false;

                                // If no price row has this id, prod is null and the next line
                                // throws. If Msrp is null, Msrp.Value throws. Both cases end in
                                // the error file.
                                var prod = vaultContext.ProductPrices.Where(p => p.ProductPriceId == rec.ProductPriceId).SingleOrDefault();

                                // Msrp and IndustryCode are passed back unchanged, so only
                                // UnitCost comes from the feed.
                                SetProductPriceData(ref prod, isNewRecord, prod.Msrp.Value, prod.IndustryCode, rec.UnitCost);
                            }

                            vaultContext.SaveChanges();
                        }



                    }
                    catch (Exception ex1)
                    {
                        // The failed row is mapped back to the CSV layout together with the
                        // formatted exception.
                        FileDefinitions.CsvTechDataPriceFile curRecord = new FileDefinitions.CsvTechDataPriceFile();
                        curRecord = this.CreateErrorRecord(rec, GlobalMethods.FormatErrorMessage(ex1));
                        errors.Add(curRecord);
                    }
                }

                prices = null;

            }
            catch (Exception ex2)
            {
                // An exception outside the per-row catch marks the step Failed. Errors already
                // collected are still written in the finally block.
                statusTechDataPrice = FeedTaskStatus.Failed;

                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex2, "VendorProcessor", this.TaskDescription + " - ProcessTechDataPrices", "An error occurred while proessing the file.");
                this.ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex2));
            }



            finally
            {

                // This runs after success, failure or the cancel break, so collected errors are
                // always written.
                base.TotalErrors = errors.Count;

                if (base.TotalErrors > 0)
                {
                    this.ErrorFileCsvContext.Write(errors, this.ErrorFileName, FileDefinitions.CsvTechDataPriceFile.FileDescription);

                    this.ReportStatus(0, base.TotalErrors + " total Errors.  Error file : " + this.ErrorFullFilePath);
                }

                // Failed or Cancelled set earlier is kept. Example: 0 errors gives Completed; 2
                // errors give CompletedWithErrors.
                if (statusTechDataPrice == FeedTaskStatus.Unkown)
                {
                    if (base.TotalErrors > 0)
                    {
                        statusTechDataPrice = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        statusTechDataPrice = FeedTaskStatus.Completed;
                    }
                }


                this.ReportStatus(0, "Finished processing TechData Price updates.");

                errors = null;
                prices = null;

            }


            return statusTechDataPrice;

        }


        /// <summary>
        /// Import the contents of a CSV file into a temp table.
        /// </summary>
        private Boolean CreateBulkInsertTechDataPriceFile()
        {
            // Starts true and is set to false only in the catch blocks.
            Boolean blnIsSuccessful = true;


            try
            {

                // Shared base-class fields that the read below uses.
                FileCsvDescription = FileDefinitions.CsvTechDataPriceFile.FileDescription;
                FileCsvContext = new LINQtoCSV.CsvContext();


                // Parsing logic to read each line in the file, into CSV class properties

                var itemDetails = FileCsvContext.Read<FileDefinitions.CsvTechDataPriceFile>(FileCsvFullPath, FileCsvDescription);


                // TotalRecords is replaced by
                // the staged count during processing.
                TotalRecords = itemDetails.Count();


                this.ReportStatus(0, "Creating bulk import text file for " + TotalRecords + " records");

                int recNo = 0;

                StringBuilder recordsToImport = new StringBuilder();

                string delimiter = FileCsvDescription.SeparatorChar.ToString();

                // Process the file contents

                foreach (var itemDetail in itemDetails)
                {

                    recNo += 1;

                    // The header line is read as column names, so every record is a data row.

                    {
                        // Three columns are written in the order matnr, custBestPrice, promotion.
                        // matnr and promotion are trimmed, and each field is followed by the
                        // delimiter. Example with a comma separator: " A1 ", 9.5, "P " becomes
                        // "A1,9.5,P,".
                        recordsToImport.Append(itemDetail.matnr.Trim() + delimiter);
                        recordsToImport.Append(itemDetail.custBestPrice + delimiter);
                        recordsToImport.Append(itemDetail.promotion.Trim() + delimiter);

                        recordsToImport.AppendLine();

                    }

                }


                // The whole content is built in memory, and any existing file at the bulk path is
                // overwritten.
                using (System.IO.StreamWriter importFile = new System.IO.StreamWriter(this.FileBulkImportFullPath))
                {
                    importFile.Write(recordsToImport.ToString());
                }


            }
            catch (LINQtoCSV.AggregatedException exAggregate)
            {
                // Captures the exception thrown when the source file cannot be parsed due to data issues. The CsvContext has been modified to pass the processing details contained within the AggregateException as Data elements: TypeName, FileName, InnerExceptionsList.

                string TypeName = exAggregate.Data["TypeName"].ToString();
                string FileName = exAggregate.Data["FileName"].ToString();

                string eMessage = string.Empty;

                List<Exception> innerExceptionsList = (List<Exception>)exAggregate.Data["InnerExceptionsList"];

                this.ReportStatus(0, "File failed to parse due to the following data issues: ");

                foreach (Exception exInner in innerExceptionsList)
                {
                    // eMessage accumulates every inner error, and the email receives the combined
                    // text joined by <br /> tags.
                    eMessage += GlobalMethods.FormatErrorMessage(exInner) + "<br />";

                    this.ReportStatus(0, "Error: " + eMessage);
                }  // loop through inner exceptions

                Calvino.EnterpriseLibrary.Email.SendErrorEmail(exAggregate, "VendorProcessor", this.TaskDescription + " - CreateBulkInsertTechDataPriceFile", "An error occurred while reading the file. " + eMessage);

                this.TaskStatus = FeedTaskStatus.Failed;

                blnIsSuccessful = false;

            }
            catch (Exception ex)
            {

                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", this.TaskDescription + " - CreateBulkInsertTechDataPriceFile", "An error occurred while proessing the file.");
                this.ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));

                this.TaskStatus = FeedTaskStatus.Failed;
                blnIsSuccessful = false;

            }

            return blnIsSuccessful;

        }


        /// <summary>
        /// Copies UnitCost, VendorSku and Promotion into the custBestPrice, matnr and promotion
        /// columns, and puts the message in processingError.
        /// </summary>
        private CsvTechDataPriceFile CreateErrorRecord(spGetTechDataPriceUpdates_Result rec, string error)
        {
            CsvTechDataPriceFile record = new CsvTechDataPriceFile();

            record.custBestPrice = rec.UnitCost;
            record.matnr = rec.VendorSku;
            record.promotion = rec.Promotion;
            record.processingError = error;

            return record;
        }


        /// <summary>
        /// Peform a bulk insert of all records into a temp table.
        /// </summary>
        private FeedTaskStatus BulkInsertTechDataPriceRecords()
        {

            // Unkown means no failure yet; the finally block turns it into Completed.
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            this.ReportStatus(0, "Beginning TechData Price record import");

            try
            {
                int? recordsInserted;

                using (VaultDbModel.VaultDbContext context = new VaultDbModel.VaultDbContext())
                {
                    ((IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900;  // 15 minutes

                    recordsInserted = context.spBulkInsertTechDataPrice(this.FileBulkImportFullPath);
                }

                // A null result or -1 means the import failed. Zero rows inserted is still treated
                // as success.
                if (!recordsInserted.HasValue || recordsInserted == -1)
                {
                    this.ReportStatus(0, "Error performing TechData Price record Import.  No records will be processed.");

                    Calvino.EnterpriseLibrary.Email.SendErrorEmail("VendorProcessor", this.TaskDescription + " BulkInsertTechDataPriceRecords", "Error performing TechData Price record import.<br/><br />File Path: " + this.FileCsvFullPath);

                    status = FeedTaskStatus.Failed;
                }

            }
            catch (Exception ex)
            {
                this.ReportStatus(0, "Error performing Bulk TechData Price record import: " + GlobalMethods.FormatErrorMessage(ex));

                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", this.TaskDescription + " BulkInsertTechDataPriceRecords", "File Path: " + this.FileCsvFullPath);

                status = FeedTaskStatus.Failed;
            }
            finally
            {
                if (status == FeedTaskStatus.Unkown) { status = FeedTaskStatus.Completed; }
            }

            return status;

        }


        /// <summary>
        /// Failed from either step takes priority, then Cancelled, then CompletedWithErrors from
        /// processing. Everything else resolves to Completed.
        /// </summary>
        private FeedTaskStatus OverallTaskStatus(FeedTaskStatus statusImportPrices, FeedTaskStatus statusProcessPrices)
        {
            FeedTaskStatus statusOverall = FeedTaskStatus.Unkown;

            if (statusImportPrices == FeedTaskStatus.Failed || statusProcessPrices == FeedTaskStatus.Failed)
            {
                statusOverall = FeedTaskStatus.Failed;
            }
            else if (statusProcessPrices == FeedTaskStatus.Cancelled)
            {
                statusOverall = FeedTaskStatus.Cancelled;
            }
            else if (statusProcessPrices == FeedTaskStatus.CompletedWithErrors)
            {
                statusOverall = FeedTaskStatus.CompletedWithErrors;
            }
            else
            {
                statusOverall = FeedTaskStatus.Completed;
            }

            return statusOverall;

        }


    }
}
