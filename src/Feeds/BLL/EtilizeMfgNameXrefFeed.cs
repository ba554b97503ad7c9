/*
 * Loads an Etilize manufacturer name cross-reference CSV into the database in two phases and
 * reports progress through the inherited ReportStatus. The CSV at FileCsvFullPath is read with
 * LINQtoCSV, de-duplicated and rewritten as plain delimited text at FileBulkImportFullPath, which
 * a bulk-insert stored procedure then loads. Only when that load completes are pending updates
 * fetched from a second stored procedure and passed one by one to AdminRepository. Each phase
 * returns its own FeedTaskStatus, and ProcessFile folds them into the shared TaskStatus before
 * FileCleanup. Worker.CancellationPending is polled between phases and between records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Infrastructure;
using System.Text;

using VaultIntegrationProcessor.BLL;
using LINQtoCSV;
using VaultDataLayer;
using VaultDataLayer.Models;
using VaultDbModel;
using MarketplaceWebServiceOrders.Model;
using System.IO;
using Microsoft.CSharp;
using System.CodeDom;
using Calvino.IntegrationLibrary;
using VaultFileParser;
using Calvino.EnterpriseLibrary;
using AmazonFeedDefinition;
using VaultIntegrationProcessor.Feeds.FileDefinitions;

namespace VaultIntegrationProcessor.Feeds.BLL
{
    class EtilizeMfgNameXrefFeed : BaseFeed
    {
        public EtilizeMfgNameXrefFeed() : base() { }

        public override void DoWork()
        {
            if (FileIsReadyToBeProcessed())
            {
                ProcessFile();
            }
        }

        public override void ProcessFile()
        {
            // Both phase results start as Unkown; if the import does not complete, the update
            // status stays Unkown and the import result alone decides the fold below.
            FeedTaskStatus bulkInsertStatus = FeedTaskStatus.Unkown;
            FeedTaskStatus updateManufacturerStatus = FeedTaskStatus.Unkown;

            // The stored procedure loads the file built here, so a failure stops the feed before
            // any database work.
            if (!CreateBulkInsertEtilizeMfgNameXrefFile())
            {
                ReportStatus(0, "Creation of Etilize MfgName Xref file failed.  No records will be processed.");
                TaskStatus = FeedTaskStatus.Failed;
                return;
            }

            // Cancellation is checked once, between building the file and the import; this return,
            // like the one above, skips FileCleanup.
            if (Worker.CancellationPending)
            {
                ReportStatus(0, "Task cancelled.  No records were processed.");
                TaskStatus = FeedTaskStatus.Cancelled;
                return;
            }

            bulkInsertStatus = BulkInsertEtilizeMfgNameXrefRecords();

            ReportStatus(0, "Bulk Etilize MfgName Xref Import complete.");

            if (bulkInsertStatus == FeedTaskStatus.Completed)
            {
                updateManufacturerStatus = ProcessEtilizeMfgNameUpdates();
            }


            // Completed needs both phases completed. Otherwise CompletedWithErrors takes
            // precedence over Cancelled, and a Failed phase gives Failed.
            if (bulkInsertStatus == FeedTaskStatus.Completed && updateManufacturerStatus == FeedTaskStatus.Completed)
            {
                TaskStatus = FeedTaskStatus.Completed;
            }
            else if (bulkInsertStatus == FeedTaskStatus.CompletedWithErrors || updateManufacturerStatus == FeedTaskStatus.CompletedWithErrors)
            {
                TaskStatus = FeedTaskStatus.CompletedWithErrors;
            }
            else if (bulkInsertStatus == FeedTaskStatus.Cancelled || updateManufacturerStatus == FeedTaskStatus.Cancelled)
            {
                TaskStatus = FeedTaskStatus.Cancelled;
            }
            else if (bulkInsertStatus == FeedTaskStatus.Failed || updateManufacturerStatus == FeedTaskStatus.Failed)
            {
                // Reached, for example, when the import fails: updateManufacturerStatus is still
                // Unkown, so none of the earlier branches match.
                TaskStatus = FeedTaskStatus.Failed;
            }

            FileCleanup();

        }

        /// <summary>
        /// Upserts each pending cross-reference change as a default mapping. Returns Cancelled on
        /// cancellation, CompletedWithErrors if any record threw, Failed if anything outside the
        /// per-record handlers threw, and otherwise Completed; the finally block resolves Unkown,
        /// so Unkown is never returned.
        /// </summary>
        private FeedTaskStatus ProcessEtilizeMfgNameUpdates()
        {
            ReportStatus(0, "Processing Etilize MfgName Xref updates.");

            FeedTaskStatus status = FeedTaskStatus.Unkown;
            List<CsvEtilizeMfgNameXrefFile> errors = new List<CsvEtilizeMfgNameXrefFile>();

            try
            {
                List<spGetEtilizeMfgNameXrefUpdates_Result> mfgUpdatesResult = new List<spGetEtilizeMfgNameXrefUpdates_Result>();

                using (VaultDbContext context = new VaultDbContext())
                {
                    ((IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900;
                    // CommandTimeout is in seconds, allowing up to 15 minutes; ToList reads the
                    // results before the context is disposed.
                    mfgUpdatesResult = context.spGetEtilizeMfgNameXrefUpdates().ToList();
                }

                // TotalRecords is shared base state, overwritten here with the update count after
                // the file-building step set it to the CSV row count.
                TotalRecords = mfgUpdatesResult.Count();

                ReportStatus(0, "Processing " + TotalRecords + " total Etilize MfgName Xref updates.");

                int i = 0;

                foreach (spGetEtilizeMfgNameXrefUpdates_Result mfgRec in mfgUpdatesResult)
                {
                    try
                    {
                        // The counter rises before the cancellation check, so the message reports
                        // i - 1: with 1200 updates and cancellation seen on the 301st, it says 300
                        // of 1200.
                        i++;

                        if (Worker.CancellationPending)
                        {
                            ReportStatus(0, "Task cancelled.  Only " + (i - 1) + " Etilize MfgName Xref updates were processed out of " + TotalRecords );
                            TaskStatus = FeedTaskStatus.Cancelled;
                            status = FeedTaskStatus.Cancelled;
                            break;
                        }

                        // Progress is reported at every 500th record (500, 1000, ...), not for a
                        // final partial block.
                        if (i % 500 == 0)
                        {
                            ReportStatus(0, i + " Etilize MfgName Xref updates processed");
                        }


                        // Each update becomes a new entity marked Added and Default, with user 0
                        // and the file's process date as both create and modify date.
                        EtilizeMfgNameXref mfgNameXrefRec = new EtilizeMfgNameXref();
                        mfgNameXrefRec.ObjectState = VaultDbModel.ObjectState.Added;
                        mfgNameXrefRec.CreateDate = FileProcessDate;
                        mfgNameXrefRec.CreateUser = 0;
                        mfgNameXrefRec.ModifyDate = FileProcessDate;
                        mfgNameXrefRec.ModifyUser = 0;
                        mfgNameXrefRec.Default = true;
                        mfgNameXrefRec.MfgName = mfgRec.MfgName;
                        mfgNameXrefRec.EtilizeMfgId = mfgRec.EtilizeMfgId;

                        try
                        {
                            // A repository per record lets one failed call be reported and counted
                            // without stopping the loop.
                            using (AdminRepository db = new AdminRepository())
                            {
                                db.InsertOrUpdateEtilizeMfgNameXref(mfgNameXrefRec);
                            }

                        }
                        catch (Exception)
                        {
                            ReportStatus(0, "An error occured creating Etilize MfgName Xref record " + mfgRec.MfgName + " " + mfgRec.EtilizeMfgId.ToString());
                            // One failed record downgrades the phase; later successes do not
                            // restore Completed.
                            status = FeedTaskStatus.CompletedWithErrors;
                        }

                    }
                    catch (Exception)
                    {
                        ReportStatus(0, "An error occured creating Etilize MfgName Xref record " + mfgRec.MfgName + " " + mfgRec.EtilizeMfgId.ToString());
                        status = FeedTaskStatus.CompletedWithErrors;
                    }
                }
                mfgUpdatesResult = null;
                
            }
            catch (Exception ex)
            {
                status = FeedTaskStatus.Failed;
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessEtilizeMfgNameUpdates", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                TotalErrors = errors.Count;

                if (TotalErrors > 0)
                {
                    ErrorFileCsvContext.Write(errors, ErrorProductCategoryFileName, CsvEtilizeMfgNameXrefFile.FileDescription);

                    ReportStatus(0, TotalErrors + " total Errors.  Error file : " + ErrorFullFilePath);
                }

                // Only an untouched status is resolved here, so Cancelled, Failed and
                // CompletedWithErrors from the body survive.
                if (status == FeedTaskStatus.Unkown)
                {
                    if (TotalErrors > 0)
                    {
                        status = FeedTaskStatus.CompletedWithErrors;
                    }
                    else
                    {
                        status = FeedTaskStatus.Completed;
                    }
                }

                ReportStatus(0, "Finished processing Etilize MfgName Xref updates.");

                errors = null;
                
            }

            return status;
        }

        /// <summary>
        /// The procedure's first result row is read as the inserted count; no row, a null value or
        /// -1 means Failed, and any other number, including 0, becomes Completed in the finally
        /// block.
        /// </summary>
        private FeedTaskStatus BulkInsertEtilizeMfgNameXrefRecords()
        {
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            ReportStatus(0, "Beginning Etilize MfgName Xref record import");

            try
            {
                int? recordsInserted;

                using (VaultDbContext context = new VaultDbContext())
                {
                    ((IObjectContextAdapter)context).ObjectContext.CommandTimeout = 900;
                    recordsInserted = context.spBulkInsertEtilizeMfgNameXref(FileBulkImportFullPath).FirstOrDefault();
                }

                if (!recordsInserted.HasValue || recordsInserted == -1)
                {
                    ReportStatus(0, "Error performing Etilize MfgName Xref record Import.  No records will be processed.");
                    Email.SendErrorEmail("VendorProcessor", TaskDescription + " BulkInsertEtilizeMfgNameXrefRecords", "Error performing Etilize MfgName Xref record import.<br/><br />File Path: " + FileCsvFullPath);
                    status = FeedTaskStatus.Failed;
                }
            }
            catch (Exception ex)
            {
                ReportStatus(0, "Error performing Etilize MfgName Xref record import: " + GlobalMethods.FormatErrorMessage(ex));
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " BulkInsertEtilizeMfgNameXrefRecords", "File Path: " + FileCsvFullPath);
                status = FeedTaskStatus.Failed;
            }
            finally
            {
                if (status == FeedTaskStatus.Unkown)
                {
                    status = FeedTaskStatus.Completed;
                }
            }

            return status;

        }

        /// <summary>
        /// Returns false and sets TaskStatus to Failed on any exception; LINQtoCSV's
        /// AggregatedException, which gathers per-row data errors, has each inner message reported.
        /// </summary>
        private bool CreateBulkInsertEtilizeMfgNameXrefFile()
        {
            bool result = true;

            try
            {

                // These base fields are set here so the read uses this file type's layout.
                FileCsvDescription = CsvEtilizeMfgNameXrefFile.FileDescription;

                FileCsvContext = new CsvContext();
                // LINQtoCSV reads lazily, so parsing, and any data errors, happen when Count and
                // the loop enumerate the records inside this try.
                var records = FileCsvContext.Read<CsvEtilizeMfgNameXrefFile>(FileCsvFullPath, FileCsvDescription);

                TotalRecords = records.Count();

                ReportStatus(0, "Creating bulk import text file for " + TotalRecords + " records");

                int i = 0;
                StringBuilder sb = new StringBuilder();
                // Output uses the export description's separator, which can differ from the
                // input's; each line is mfgName, separator, etilizeMfgId.
                string delimiter = CsvEtilizeMfgNameXrefFile.FileDescriptionExport.SeparatorChar.ToString();
                foreach (CsvEtilizeMfgNameXrefFile rec in records.Distinct())
                {

                    i++;

                    if (i != 0)
                    {

                        sb.Append(rec.mfgName + delimiter);
                        sb.Append(rec.etilizeMfgId);
                        sb.AppendLine();
                    }
                }

                // StreamWriter replaces any existing file at this path, and disposing it flushes
                // the text before the stored procedure reads it.
                using (StreamWriter sw = new StreamWriter(FileBulkImportFullPath))
                {
                    sw.Write(sb.ToString());
                }
            }
            catch (AggregatedException ae)
            {
                string fileName = ae.Data["FileName"].ToString();
                string type = ae.Data["TypeName"].ToString();

                string errorMessages = string.Empty ;
                // errorMessages grows with each inner exception, so each status line repeats all
                // messages so far and the email carries the full list separated by <br />.
                List<Exception> innerExceptions = (List<Exception>)ae.Data["InnerExceptionsList"];

                ReportStatus(0, "File failed to parse due to the following data issues: ");

                foreach (Exception ex in innerExceptions)
                {
                    errorMessages = errorMessages + GlobalMethods.FormatErrorMessage(ex) + "<br />";

                    ReportStatus(0, "Error: " + errorMessages);
                }
                Email.SendErrorEmail(ae, "VendorProcessor", TaskDescription + " - CreateBulkInsertEtilizeMfgNameXrefFile", "An error occurred while reading the file. " + errorMessages);

                TaskStatus = FeedTaskStatus.Failed;
                result = false;
            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - CreateBulkInsertEtilizeMfgNameXrefFile", "An error occurred while processing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));

                TaskStatus = FeedTaskStatus.Failed;
                result = false;
            }
            return result;

        }

    }
}
