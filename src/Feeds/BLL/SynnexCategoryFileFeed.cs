using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using LINQtoCSV;
using System.ComponentModel;
using VaultIntegrationProcessor.Feeds.FileDefinitions;
using Calvino.EnterpriseLibrary;
using VaultIntegrationProcessor.Feeds.FileList;
using VaultDbModel;
using System.Data.Entity;

namespace VaultIntegrationProcessor.Feeds.BLL
{
    /// <summary>
    /// Feed processor for Synnex Category Updates.
    /// </summary>
    class SynnexCategoryFileFeed : BaseFeed
    {
        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SynnexCategoryFileFeed() : base()
        {
        }

        /// <summary>
        /// Perform the processing logic required for the class.
        /// </summary>
        public override void DoWork()
        {
            // When the file is not ready nothing is read and TaskStatus is left as it is, so the
            // feed does no work this pass.
            if (FileIsReadyToBeProcessed()) // verify that the file to be processed is ready.  If not, don't proceed.
            {
                ProcessFile(); // Read the category records from the file and insert and/or update them.
            }
        }

        /// <summary>
        /// Process the Synnex Category Updates.
        /// </summary>
        public override void ProcessFile()
        {
            // Setup a list object to track record processing errors.
            List<CsvSynnexCategoryFile> errors = new List<CsvSynnexCategoryFile>();

            int recordCount = 0;

            // The outer try/finally makes the error file and FileCleanup run on every path,
            // including a file that fails to parse and a cancelled run.
            try
            {
                // First attempt to process the file.
                try
                {
                    // Create a reference to the file description.
                    FileCsvDescription = CsvSynnexCategoryFile.FileDescription;

                    // Create a reference to the file context.
                    FileCsvContext = new CsvContext();

                    // Read the file to establish an enumerable collection of Synnex Category records.
                    IEnumerable<CsvSynnexCategoryFile> files = FileCsvContext.Read<CsvSynnexCategoryFile>(FileCsvFullPath, FileCsvDescription);

                    // Update the total number of records to be processed.
                    TotalRecords = files.Count();

                    // Report initial status information.
                    ReportStatus(ProgressMessage, "Processing " + TotalRecords + " total Category records.");

                    // Initialize counters.
                    recordCount = 0;
                    // Each record sets this flag to true or false before SetCategoryData reads it,
                    // so no value carries over from the previous record.
                    bool isNewCategory = false;

                    // Iterator through each Synnex Category record found in the file enumerable.
                    foreach (CsvSynnexCategoryFile fileCat in files)
                    {
                        // Increment the total number of records processed.
                        recordCount++;

                        // Check to see if processing has been cancelled by the user.
                        if (this.Worker.CancellationPending == true)
                        {
                            // Report status that the task has been cancelled.
                            ReportStatus(ProgressMessage, "Task cancelled.  Only " +
                                Convert.ToString(recordCount - 1) + " Category records were processed out of " + TotalRecords);

                            // Update the status to reflect that the process has been cancelled.
                            TaskStatus = VaultIntegrationProcessor.BLL.FeedTaskStatus.Cancelled;

                            // Break from the foreach loop to prevent further processing.
                            break;
                        }

                        // Report status every 500 records.
                        if ((recordCount % 500) == 0) { ReportStatus(ProgressMessage, Convert.ToString(recordCount) + " records processed"); }

                        // Each record gets its own try and its own DbContext. A row that fails to
                        // save is logged to the error list and the loop moves on. The failed
                        // entity is dropped with its context, so it is never saved again along
                        // with a later row. SingleOrDefault throws when two rows share the same
                        // VendorId and Code, and that file row then lands in the error list.
                        try
                        {
                            // Create a new instance of the Vault dbContext to work with Synnex Category records.
                            using (VaultDbContext db = new VaultDbContext())
                            {
                                // Query the Category table to see if a record already exist for the current Category record.
                                VendorProductCategory vendorCat = db.VendorProductCategories
                                    .Where(c => (c.VendorId == FeedVendorId) &&
                                        (c.Code == fileCat.catCode)).SingleOrDefault();

                                // Check to see if a Category record was returned.
                                if (vendorCat == null)
                                {
                                    // Flag the fact that a Category is about to be added.
                                    isNewCategory = true;

                                    // Create a new VendorProductCategory record instance.
                                    VendorProductCategory pCat = new VendorProductCategory();

                                    // Set the VendorProductCategory object to be new.
                                    pCat.CreateDate = FileProcessDate;
                                    // CreateDate and VendorId are set only for new rows, so an
                                    // update never changes when or for which vendor a category was
                                    // first created.
                                    pCat.VendorId = FeedVendorId;

                                    // Set the Category's data values.
                                    SetCategoryData(ref pCat, isNewCategory, fileCat.catCode, fileCat.level1Description, fileCat.level2Description, fileCat.Level3Description);

                                    // Add the new Category to the Category list.
                                    db.VendorProductCategories.Local.Add(pCat);
                                }
                                else
                                {
                                    // Flag the fact that a Category is about to be updated.
                                    isNewCategory = false;

                                    // The record already exists, just update its values.

                                    // Set the Category's data values.
                                    SetCategoryData(ref vendorCat, isNewCategory, fileCat.catCode, fileCat.level1Description, fileCat.level2Description, fileCat.Level3Description);
                                }

                                // Save the Category record.
                                db.SaveChanges();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Update the error information in the Category record.
                            fileCat.ProcessingError = GlobalMethods.FormatErrorMessage(ex);

                            // Add the current error record to the list of errors.
                            errors.Add(fileCat);

                            // Update the status to reflect that the process has completed with errors.
                            TaskStatus = VaultIntegrationProcessor.BLL.FeedTaskStatus.CompletedWithErrors;
                        }
                    }
                }
                catch (AggregatedException ex)
                {
                    // LINQtoCSV reports all of a file's parse errors together in one
                    // AggregatedException, with the failed rows listed under InnerExceptionsList.
                    // Because files.Count() reads the whole file, this is raised before any
                    // category is written.
                    string typeName = ex.Data["TypeName"].ToString();
                    string resultFileName = ex.Data["FileName"].ToString();
                    string details = string.Empty;

                    List<Exception> innerExList = (List<Exception>)ex.Data["InnerExceptionsList"];

                    ReportStatus(ProgressMessage, "File failed to parse due to the following data issues: ");

                    foreach (Exception inner in innerExList)
                    {
                        details = details + (GlobalMethods.FormatErrorMessage(inner) + "<br />");
                        ReportStatus(ProgressMessage, "Error: " + GlobalMethods.FormatErrorMessage(inner));
                    }

                    // Send an error email so that the problem can be identified and easily corrected.
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessFile", "An error occurred while reading the file. " + details);

                    // A parse failure means no rows were written, so the whole task is marked
                    // Failed rather than CompletedWithErrors.
                    TaskStatus = VaultIntegrationProcessor.BLL.FeedTaskStatus.Failed;
                }
                catch (Exception ex)
                {
                    // Send an error email so that the problem can be identified and easily corrected.
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessFile", "An error occurred while proessing the file.");

                    // The error is also reported on screen, because the email alone is not visible
                    // to the operator.
                    ReportStatus(ProgressMessage, "Error: " + GlobalMethods.FormatErrorMessage(ex));

                    TaskStatus = VaultIntegrationProcessor.BLL.FeedTaskStatus.Failed;
                }
            }
            finally
            {
                // Update the total number of errors encountered.
                TotalErrors = errors.Count;

                // Create the error file, which can be used diagnose reading errors or records that can't be inserted  / updated.
                if (TotalErrors > 0)
                {
                    // The error rows are written with the same file description as the input, so
                    // the error file has the same layout as the input file.
                    ErrorFileCsvContext.Write<CsvSynnexCategoryFile>(errors, ErrorFileName, CsvSynnexCategoryFile.FileDescription);

                    ReportStatus(ProgressMessage, TotalErrors + " total Errors.  Error file : " + ErrorFullFilePath);

                    // The status is moved to CompletedWithErrors only when nothing set it earlier,
                    // so a Cancelled or Failed status is kept. If 3 of 1000 rows fail, the task
                    // ends as CompletedWithErrors with 3 rows in the error file.
                    if (TaskStatus == VaultIntegrationProcessor.BLL.FeedTaskStatus.Unkown)
                    {
                        TaskStatus = VaultIntegrationProcessor.BLL.FeedTaskStatus.CompletedWithErrors;
                    }
                }
                else if (TaskStatus == VaultIntegrationProcessor.BLL.FeedTaskStatus.Unkown)
                {
                    // Update the status to reflect that the process has been completed.
                    TaskStatus = VaultIntegrationProcessor.BLL.FeedTaskStatus.Completed;
                }

                // Clean up the processed files.
                FileCleanup();
            }
        }


    } // End SynnexCategoryFileFeed Class
} // End Namespace VaultIntegrationProcessor.Feeds.BLL
