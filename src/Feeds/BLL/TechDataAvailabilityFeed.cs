/*
 * Reads a vendor availability CSV, writes its rows to a delimited text file, bulk-loads that file
 * through a stored procedure, and then applies the staged rows to product inventory one row at a
 * time. ProcessFile runs the steps in order. The text file has to exist before the bulk insert is
 * given its path, and updates are fetched only after the bulk insert reports Completed. Record
 * counts, error counts, task status and file paths are kept in shared BaseFeed state that every
 * step reads or sets. Rows that fail are written to an error CSV, and the import and apply
 * statuses are combined into one TaskStatus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VaultDbModel;
using VaultIntegrationProcessor.BLL;
using VaultIntegrationProcessor.Feeds.FileDefinitions;
using System.Data.Entity.Infrastructure;
using Ionic.Zip;

namespace VaultIntegrationProcessor.Feeds.BLL
{
    /// <summary>
    /// Feed for vendor availability files. File paths, the background worker, status reporting and
    /// the record and error counters come from BaseFeed.
    /// </summary>
    class TechDataAvailabilityFeed : BaseFeed
    {
        public TechDataAvailabilityFeed() : base() { }

        /// <summary>
        /// The pipeline runs only when FileIsReadyToBeProcessed returns true; otherwise TaskStatus
        /// and the files are left untouched.
        /// </summary>
        public override void DoWork()
        {
            if (FileIsReadyToBeProcessed() == true)
            {
                ProcessFile();
            }
        }

        /// <summary>
        /// On either early return FileCleanup is not called, so the source and bulk files stay
        /// where they are. Only a run that reaches the end cleans up.
        /// </summary>
        public override void ProcessFile()
        {

            // Both statuses start as Unkown so that OverallTaskStatus can tell a step that was
            // skipped from one that finished.
            FeedTaskStatus statusImportAvailability = FeedTaskStatus.Unkown;

            FeedTaskStatus statusProcessAvailability = FeedTaskStatus.Unkown;


            // Bulk insert the items into a temp table

            if (this.CreateBulkInsertTechDataAvailabilityFile() == false)
            {
                this.ReportStatus(0, "Creation of TechData Availability file failed.  No records will be processed.");
                this.TaskStatus = FeedTaskStatus.Failed;
                return;
            }

            // Cancellation is checked here, once, between writing the text file and the bulk
            // insert. After this point a cancel is seen only inside the per-row loop.
            if (base.Worker.CancellationPending)
            {
                this.ReportStatus(0, "Task cancelled.  No records were processed.");
                this.TaskStatus = FeedTaskStatus.Cancelled;
                return;
            }

            statusImportAvailability = this.BulkInsertTechDataAvailabilityRecords();

            this.ReportStatus(0, "Bulk TechData Availability Import complete.");


            // Process the data in the temp table against the txn tables


            if (statusImportAvailability == FeedTaskStatus.Completed)
            {
                // Staged rows are applied only when the bulk insert reports Completed. On Failed,
                // the process status stays Unkown, and OverallTaskStatus resolves that to Failed
                // through the import status.
                statusProcessAvailability = this.ProcessTechDataAvailability();
            }

            // Example: import Completed and process CompletedWithErrors gives CompletedWithErrors.
            // Import Failed leaves process Unkown, which gives Failed.
            this.TaskStatus = OverallTaskStatus(statusImportAvailability, statusProcessAvailability);

            this.FileCleanup();



        }


        /// <summary>
        /// Asks a stored procedure for the staged rows for this vendor and file date, then creates
        /// or updates one ProductInventory per row. Returns Failed if the fetch or the loop as a
        /// whole throws, and Cancelled on cancel. Otherwise it returns Completed or
        /// CompletedWithErrors, depending on the error count.
        /// </summary>
        private FeedTaskStatus ProcessTechDataAvailability()
        {

            this.ReportStatus(0, "Processing TechData Availability updates.");


            FeedTaskStatus statusTechDataAvailability = FeedTaskStatus.Unkown;

            var errors = new List<FileDefinitions.CsvTechDataAvailabilityFile>();

            List<spGetTechDataAvailabilityUpdates_Result> inventories;

            try
            {

                inventories = new List<VaultDbModel.spGetTechDataAvailabilityUpdates_Result>();

                // Only this fetch context gets the 900-second command timeout. The per-row
                // contexts below keep the default.
                using (VaultDbContext vaultContext = new VaultDbContext())
                {
                    ((IObjectContextAdapter)vaultContext).ObjectContext.CommandTimeout = 900;  // 15 minutes

                    // ToList loads all results before the context is disposed, so the loop can run
                    // after the using block has closed.
                    inventories = vaultContext.spGetTechDataAvailabilityUpdates(this.FeedVendorId, this.FileProcessDate).ToList();
                }


                // This replaces the count set while reading the CSV. The progress and cancel
                // messages use the staged-row count.
                base.TotalRecords = inventories.Count();


                this.ReportStatus(0, "Processing " + base.TotalRecords + " total Availability updates.");


                int recordCount = 0;
                // isNewRecord tells SetProductInventoryData whether it is filling a new row or an
                // existing one.
                bool isNewRecord = false;


                foreach (VaultDbModel.spGetTechDataAvailabilityUpdates_Result rec in inventories)
                {

                    try
                    {

                        recordCount += 1;


                        // recordCount is incremented before this check, so the message subtracts
                        // one. Example: a cancel seen on the 51st row reports that only 50 were
                        // processed.
                        if (base.Worker.CancellationPending)
                        {

                            this.ReportStatus(0, "Task cancelled.  Only " + (recordCount - 1) + " Availability updates were processed out of " + base.TotalRecords);
                            this.TaskStatus = FeedTaskStatus.Cancelled;
                            statusTechDataAvailability = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // Progress is reported at the start of every 1000th row, before that row
                        // is saved.
                        if (recordCount % 1000 == 0)
                        {
                            this.ReportStatus(0, recordCount + " Availability updates processed");
                        }


                        // Each row uses a new context and its own SaveChanges. A failing row does
                        // not undo rows already saved, and its tracked changes are not carried
                        // into the next row.
                        using (VaultDbContext vaultContext = new VaultDbContext())
                        {

                            // SingleOrDefault throws if more than one inventory row has this
                            // ProductId. That exception is caught below and the row goes to the
                            // error file.
                            var inventory = vaultContext.ProductInventories.Where(p => p.ProductId == rec.ProductId).SingleOrDefault();

                            if (inventory == null)
                            {

                                isNewRecord = true;

                                // If no product matches, product is null and the assignment below
                                // throws. The row is then logged as an error.
                                var product = vaultContext.Products.Where(p => p.ProductId == rec.ProductId).SingleOrDefault();

                                ProductInventory inv = new ProductInventory();

                                // CreateDate takes the file process date, not the current clock.
                                inv.CreateDate = base.FileProcessDate;

                                SetProductInventoryData(ref inv, isNewRecord, rec.QtyAvailable);

                                // Attaching the new inventory through the product's navigation
                                // property is what makes SaveChanges insert it.
                                product.ProductInventory = inv;
                            }
                            else
                            {
                                isNewRecord = false;

                                // The existing row is tracked by this context, so changes made
                                // through the ref parameter are written by SaveChanges.
                                SetProductInventoryData(ref inventory, isNewRecord, rec.QtyAvailable);
                            }

                            vaultContext.SaveChanges();
                        }



                    }
                    catch (Exception ex1)
                    {
                        // The failed row is mapped back to the CSV columns along with the
                        // formatted exception, so the error file has the input file's layout.
                        FileDefinitions.CsvTechDataAvailabilityFile curRecord = new FileDefinitions.CsvTechDataAvailabilityFile();
                        curRecord = this.CreateErrorRecord(rec, GlobalMethods.FormatErrorMessage(ex1));
                        errors.Add(curRecord);
                    }
                }

            }
            catch (Exception ex2)
            {
                // Any exception outside the per-row catch, such as from the fetch, lands here and
                // marks the step Failed. Errors already collected are still written in the finally
                // block.
                statusTechDataAvailability = FeedTaskStatus.Failed;

                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex2, "VendorProcessor", this.TaskDescription + " - ProcessTechDataAvailability", "An error occurred while proessing the file.");
                this.ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex2));
            }
            finally
            {

                // The finally block runs on success, on failure and after the cancel break, so
                // collected errors are written in every case.
                base.TotalErrors = errors.Count;

                if (base.TotalErrors > 0)
                {
                    this.ErrorFileCsvContext.Write(errors, this.ErrorFileName, FileDefinitions.CsvTechDataAvailabilityFile.FileDescription);

                    this.ReportStatus(0, base.TotalErrors + " total Errors.  Error file : " + this.ErrorFullFilePath);
                }

                // Only Unkown is resolved here, so Failed or Cancelled set earlier is kept.
                // Example: 0 errors gives Completed; 3 errors give CompletedWithErrors.
                if (statusTechDataAvailability == FeedTaskStatus.Unkown)
                {
                    if (base.TotalErrors > 0)
                    {
                        statusTechDataAvailability = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        statusTechDataAvailability = FeedTaskStatus.Completed;
                    }
                }


                this.ReportStatus(0, "Finished processing TechData Availability updates.");


                errors = null;
                inventories = null;

            }

            // This call runs outside the try with the final status, including Failed and
            // Cancelled. An exception from it propagates to ProcessFile.
            ClearPreviousVendorInventory(statusTechDataAvailability);

            return statusTechDataAvailability;

        }


        /// <summary>
        /// Copies Gtin, MfgPartNo, VendorSku and QtyAvailable into the gtin, manufPartNo, matnr and
        /// qty columns, and puts the message in processingError.
        /// </summary>
        private CsvTechDataAvailabilityFile CreateErrorRecord(spGetTechDataAvailabilityUpdates_Result rec, string error)
        {
            CsvTechDataAvailabilityFile record = new CsvTechDataAvailabilityFile();

            record.gtin = rec.Gtin;
            record.manufPartNo = rec.MfgPartNo;
            record.matnr = rec.VendorSku;
            record.qty = rec.QtyAvailable;
            record.processingError = error;

            return record;
        }


        /// <summary>
        /// Import the contents of a CSV file into a temp table.
        /// </summary>
        private Boolean CreateBulkInsertTechDataAvailabilityFile()
        {
            // Starts true and is set to false only in the catch blocks.
            Boolean blnIsSuccessful = true;


            try
            {

                // These are shared base-class fields. The read below uses them, and they stay set
                // after this method returns.
                FileCsvDescription = FileDefinitions.CsvTechDataAvailabilityFile.FileDescription;
                FileCsvContext = new LINQtoCSV.CsvContext();

                // Parsing logic to read each line in the file, into CSV class properties

                var itemDetails = FileCsvContext.Read<FileDefinitions.CsvTechDataAvailabilityFile>(FileCsvFullPath, FileCsvDescription);


                // ProcessTechDataAvailability later overwrites TotalRecords with the staged-row
                // count.
                TotalRecords = itemDetails.Count();


                this.ReportStatus(0, "Creating bulk import text file for " + TotalRecords + " records");

                int recNo = 0;

                StringBuilder recordsToImport = new StringBuilder();

                // The text file reuses the source CSV's separator character.
                string delimiter = FileCsvDescription.SeparatorChar.ToString();

                // Process the file contents

                foreach (var itemDetail in itemDetails)
                {

                    recNo += 1;

                    // The header line is read as column names, so every record is a data row.

                    {
                        // Columns are written in the order matnr, manufPartNo, gtin, qty, and
                        // every field, the last one included, is followed by the delimiter.
                        // Example with a comma separator: "A1,X9,0123,5," followed by a newline.
                        recordsToImport.Append(itemDetail.matnr + delimiter);
                        recordsToImport.Append(itemDetail.manufPartNo + delimiter);
                        recordsToImport.Append(itemDetail.gtin + delimiter);
                        recordsToImport.Append(itemDetail.qty + delimiter);

                        recordsToImport.AppendLine();

                    }

                }


                // All rows are built in memory first. This StreamWriter overwrites any existing
                // file at the bulk path.
                using (StreamWriter importFile = new StreamWriter(this.FileBulkImportFullPath))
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
                    // eMessage grows with each inner error, and the email receives the full list
                    // joined by <br /> tags.
                    eMessage += GlobalMethods.FormatErrorMessage(exInner) + "<br />";

                    this.ReportStatus(0, "Error: " + eMessage);
                }  // loop through inner exceptions

                Calvino.EnterpriseLibrary.Email.SendErrorEmail(exAggregate, "VendorProcessor", this.TaskDescription + " - CreateBulkInsertTechDataAvailabilityFile", "An error occurred while reading the file. " + eMessage);

                // This sets Failed here as well; ProcessFile sets it again when it sees the false
                // return.
                this.TaskStatus = FeedTaskStatus.Failed;

                blnIsSuccessful = false;

            }
            catch (Exception ex)
            {

                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", this.TaskDescription + " - CreateBulkInsertTechDataAvailabilityFile", "An error occurred while proessing the file.");
                this.ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));

                this.TaskStatus = FeedTaskStatus.Failed;
                blnIsSuccessful = false;

            }

            return blnIsSuccessful;

        }


        /// <summary>
        /// Peform a bulk insert of all records into a temp table.
        /// </summary>
        private FeedTaskStatus BulkInsertTechDataAvailabilityRecords()
        {

            // Unkown means no failure has been seen; the finally block turns it into Completed.
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            this.ReportStatus(0, "Beginning TechData Availability record import");

            try
            {
                int? recordsInserted;

                using (VaultDbModel.VaultDbContext context = new VaultDbModel.VaultDbContext())
                {
                    ((IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900;  // 15 minutes

                    // Only the file path is passed; the procedure reads the text file written
                    // earlier.
                    recordsInserted = context.spBulkInsertTechDataAvailability(this.FileBulkImportFullPath);
                }

                // A null result or -1 counts as failure. Zero rows inserted counts as success.
                if (!recordsInserted.HasValue || recordsInserted == -1)
                {
                    this.ReportStatus(0, "Error performing TechData Availability record Import.  No records will be processed.");

                    Calvino.EnterpriseLibrary.Email.SendErrorEmail("VendorProcessor", this.TaskDescription + " BulkInsertTechDataAvailabilityRecords", "Error performing TechData Availability record import.<br/><br />File Path: " + this.FileCsvFullPath);

                    status = FeedTaskStatus.Failed;
                }

            }
            catch (Exception ex)
            {
                this.ReportStatus(0, "Error performing Bulk TechData Availability record import: " + GlobalMethods.FormatErrorMessage(ex));

                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", this.TaskDescription + " BulkInsertTechDataAvailabilityRecords", "File Path: " + this.FileCsvFullPath);

                status = FeedTaskStatus.Failed;
            }
            finally
            {
                if (status == FeedTaskStatus.Unkown) { status = FeedTaskStatus.Completed; }
            }

            return status;

        }


        /// <summary>
        /// Failed from either step wins, then Cancelled, then CompletedWithErrors from processing.
        /// Anything else, including Cancelled on import, resolves to Completed.
        /// </summary>
        private FeedTaskStatus OverallTaskStatus(FeedTaskStatus statusImportAvailability, FeedTaskStatus statusProcessAvailability)
        {
            FeedTaskStatus statusOverall = FeedTaskStatus.Unkown;

            if (statusImportAvailability == FeedTaskStatus.Failed || statusProcessAvailability == FeedTaskStatus.Failed)
            {
                statusOverall = FeedTaskStatus.Failed;
            }
            else if (statusProcessAvailability == FeedTaskStatus.Cancelled)
            {
                statusOverall = FeedTaskStatus.Cancelled;
            }
            else if (statusProcessAvailability == FeedTaskStatus.CompletedWithErrors)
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
