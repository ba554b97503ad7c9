/*
 * Imports one vendor's CSV of category and subcategory pairs into the VendorProductCategories
 * table, inserting or updating a row for each code. DoWork calls ProcessFile only when the base
 * feed reports the file ready. ProcessFile reads every CSV row and saves each one in its own
 * database context, so a row that fails is set aside in an error list and the loop goes on. In
 * finally, failed rows are written to an error file with their messages, TaskStatus is settled if
 * nothing set it earlier, and FileCleanup runs whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using VaultDbModel;
using VaultIntegrationProcessor.Feeds.FileDefinitions;
using LINQtoCSV;
using VaultIntegrationProcessor.BLL;
using Calvino.EnterpriseLibrary;

namespace VaultIntegrationProcessor.Feeds.BLL
{
    class DAndHCategoryFeed : BaseFeed
    {
        public DAndHCategoryFeed()
            : base()
        {
        }

        public override void DoWork()
        {
            if (FileIsReadyToBeProcessed())
            {
                ProcessFile();
            }
        }

        public override void ProcessFile()
        {
            // Declared outside the try so that finally can still count and write the failed rows
            // after a read failure or a cancellation.
            List<CsvDAndHCategoryFile> errorFileList = new List<CsvDAndHCategoryFile>();

            try
            {
                FileCsvDescription = CsvDAndHCategoryFile.FileDescription;
                FileCsvContext = new CsvContext();
                IEnumerable<CsvDAndHCategoryFile> fileList = FileCsvContext.Read<CsvDAndHCategoryFile>(this.FileCsvFullPath, FileCsvDescription);
                // Count enumerates the whole file once. Data errors in the file therefore surface
                // here as an AggregatedException before any row is saved, and the foreach then
                // reads the file a second time.
                TotalRecords = fileList.Count();
                ReportStatus(0, "Processing " + TotalRecords + " total records.");
                int curRecord = 0;
                bool newFileRecord = false;
                foreach (CsvDAndHCategoryFile fileCat in fileList)
                {
                    curRecord++;
                    // Checked before the current row is touched, so only curRecord - 1 rows were
                    // handled. For example, cancelling on the fifth row reports 4.
                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Processing cancelled.  Only " + (curRecord - 1).ToString() + " records were processed out of " + TotalRecords);
                        TaskStatus = FeedTaskStatus.Cancelled;
                        break;
                    }
                    // Reports progress on rows 100, 200, 300 and so on, which keeps status
                    // messages sparse on large files.
                    if ((curRecord % 100) == 0)
                    {
                        ReportStatus(0, curRecord.ToString() + " records processed");
                    }
                    try
                    {
                        // A fresh context per row keeps a failure from spilling into later rows.
                        // The single SaveChanges below commits the category and the subcategory
                        // for this row together.
                        using (VaultDbContext myDbContext = new VaultDbContext())
                        {
                            // SingleOrDefault throws if the vendor has more than one row with this
                            // code. That exception lands in the per-row catch and the row goes to
                            // the error file.
                            var catRecord = myDbContext.VendorProductCategories.Where(c => c.VendorId == FeedVendorId && c.Code == fileCat.categoryCode).SingleOrDefault();
                            if (catRecord == null)
                            {
                                // The flag is recomputed for each lookup and tells SetCategoryData
                                // whether the record is being created or updated.
                                newFileRecord = true;
                                catRecord = new VendorProductCategory()
                                {
                                    CreateDate = FileProcessDate,
                                    VendorId = FeedVendorId,
                                };
                                SetCategoryData(ref catRecord, newFileRecord, fileCat.categoryCode, fileCat.categoryDescription, null, null);
                                // Adding through Local marks the entity as Added, so SaveChanges
                                // inserts it.
                                myDbContext.VendorProductCategories.Local.Add(catRecord);
                            }
                            else
                            {
                                newFileRecord = false;
                                SetCategoryData(ref catRecord, newFileRecord, fileCat.categoryCode, fileCat.categoryDescription, null, null);
                            }

                            // Subcategories live in the same table as categories and are matched
                            // only by vendor and code.
                            var subCatRecord = myDbContext.VendorProductCategories.Where(c => c.VendorId == FeedVendorId && c.Code == fileCat.subCategoryCode).SingleOrDefault();
                            if (subCatRecord == null)
                            {
                                newFileRecord = true;
                                subCatRecord = new VendorProductCategory()
                                {
                                    CreateDate = FileProcessDate,
                                    VendorId = FeedVendorId,
                                };
                                // A subcategory record receives both its parent's description and
                                // its own.
                                SetCategoryData(ref subCatRecord, newFileRecord, fileCat.subCategoryCode, fileCat.categoryDescription, fileCat.subCategoryDescription, null);
                                myDbContext.VendorProductCategories.Local.Add(subCatRecord);
                            }
                            else
                            {
                                newFileRecord = false;
                                SetCategoryData(ref subCatRecord, newFileRecord, fileCat.subCategoryCode, fileCat.categoryDescription, fileCat.subCategoryDescription, null);
                            }
                            myDbContext.SaveChanges();
                        }
                    }
                    catch (Exception procException)
                    {
                        // The message is stored on the row itself so that it is written out with
                        // the row in the error file.
                        fileCat.processingError = GlobalMethods.FormatErrorMessage(procException);
                        errorFileList.Add(fileCat);
                        TaskStatus = FeedTaskStatus.CompletedWithErrors;
                    }
                }   // end foreach
            }
            catch (AggregatedException cvr)
            {
                string typeName = cvr.Data["TypeName"].ToString();
                string fileName = cvr.Data["FileName"].ToString();

                string errorMessage = String.Empty;
                List<Exception> aggExceptionList = (List<Exception>)cvr.Data["InnerExceptionsList"];
                ReportStatus(0, "File failed to parse due to the following data issues: ");
                foreach (Exception ex in aggExceptionList)
                {
                    // Messages are joined with <br /> to build the body of the support email.
                    errorMessage = errorMessage + GlobalMethods.FormatErrorMessage(ex) + "<br />";
                    ReportStatus(0, "Error: " + errorMessage);
                }
                Email.SendErrorEmail(cvr, AppSettings.SystemSupportEmail, TaskDescription + " - ProcessFile", "An error occurred while reading the file. " + errorMessage);
                // Because finally only replaces the Unkown status, Failed survives to the end of
                // the run.
                TaskStatus = FeedTaskStatus.Failed;
            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, AppSettings.SystemSupportEmail, TaskDescription + " - ProcessFile", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
                TaskStatus = FeedTaskStatus.Failed;
            }
            finally
            {
                // Runs after success, cancellation or failure alike, so partial error lists from a
                // cancelled run are still written out.
                TotalErrors = errorFileList.Count;
                if (TotalErrors > 0)
                {
                    ErrorFileCsvContext.Write(errorFileList, ErrorFileName, CsvDAndHCategoryFile.FileDescription);
                    ReportStatus(0, TotalErrors.ToString() + " total Errors.  Error file : " + ErrorFullFilePath);
                    // Only an unset status is replaced. A run cancelled with two row errors stays
                    // Cancelled, while a full run with errors becomes CompletedWithErrors.
                    if (TaskStatus == FeedTaskStatus.Unkown)
                    {
                        TaskStatus = FeedTaskStatus.CompletedWithErrors;
                    }
                }
                else
                {
                    if (TaskStatus == FeedTaskStatus.Unkown)
                    {
                        TaskStatus = FeedTaskStatus.Completed;
                    }
                }

                // cleanup all files
                FileCleanup();
            }
        }

    }
}
