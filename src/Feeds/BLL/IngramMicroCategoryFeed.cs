/*
 * Reads a vendor category CSV with LINQtoCSV and inserts or updates each row in the
 * VendorProductCategories table for the feed's vendor, matching on vendor and category code. Rows
 * come in hierarchy order: a first-level row resets the remembered descriptions and a second-level
 * row resets the third. Each row is therefore saved with the descriptions of its ancestors. Each
 * row uses its own database context and save, so a failing row goes to an error list while later
 * rows continue. The finally block writes failed rows to an error file, settles the task status
 * and calls FileCleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Calvino.EnterpriseLibrary;
using Calvino.DataLayer.Core;
using Calvino.IntegrationLibrary;

using VaultDbModel;
using VaultDataLayer.BLL;
using VaultIntegrationProcessor.BLL;
using VaultIntegrationProcessor.Feeds.FileDefinitions;
using VaultIntegrationProcessor.Feeds;
using LINQtoCSV;





namespace VaultIntegrationProcessor.Feeds.BLL
{
    class IngramMicroCategoryFeed : BaseFeed
    {
        public IngramMicroCategoryFeed()
        {
        }

        public override void DoWork()
        {
            // ProcessFile runs only when FileIsReadyToBeProcessed returns true; otherwise DoWork
            // does nothing.
            if (FileIsReadyToBeProcessed())
            {
                ProcessFile();
            }
        }



        public override void ProcessFile()
        {
            // Declared outside the try so the finally block can count and write the failed rows
            // even when reading the file throws.
            var errorList = new List<CsvIngramMicroCategoryFile>();

            try
            {
                //  read the categories from the file
                FileCsvDescription = CsvIngramMicroCategoryFile.FileDescription;
                FileCsvContext = new CsvContext();
                IEnumerable<CsvIngramMicroCategoryFile> fileProducts = FileCsvContext.Read<CsvIngramMicroCategoryFile>(FileCsvFullPath, FileCsvDescription);
                // TotalRecords comes from a full Count pass before the loop enumerates the rows.
                TotalRecords = fileProducts.Count();

                ReportStatus(0, "Processing " + TotalRecords + " total records.");

                int i = 0;   
                bool isNewCategory = false;
                // The three descriptions live outside the loop so a lower-level row inherits the
                // descriptions set by earlier higher-level rows.
                string categoryDescription1 = null;
                string categoryDescription2 = null;
                string categoryDescription3 = null;

                foreach (var fileCat in fileProducts)
                {
                    // The counter is raised before the cancellation check, so if cancellation is
                    // seen on the 11th row, the message reports 10 processed.
                    i++;

                    if (Worker.CancellationPending)
                    {
                        ReportStatus(0, "Processing cancelled.  Only " + (i - 1).ToString() + " records were processed out of " + TotalRecords);
                        // Setting Cancelled here keeps the finally block from replacing it, since
                        // that block only changes a status still at Unkown.
                        TaskStatus = FeedTaskStatus.Cancelled;
                        break;
                    }
                    else
                    {
                        // Progress is reported at rows 500, 1000, 1500 and so on.
                        if ((i % 500) == 0)
                        {
                            ReportStatus(0, i.ToString() + " records processed");
                        }
                    }

                    try
                    {
                        // A new context per row keeps a failed save from leaving pending changes
                        // that would be retried with the next row.
                        using (var context = new VaultDbContext())
                        {
                            // Example: First "A" gives A/null/null, Second "B" gives A/B/null,
                            // Third "C" gives A/B/C, then Second "D" gives A/D/null. Any other
                            // level leaves all three unchanged.
                            switch (fileCat.ProductCategoryLevel)
                            {
                                case CsvIngramMicroCategoryFile.CategoryLevel.First: categoryDescription1 = fileCat.ProductCategoryDescription; categoryDescription2 = null; categoryDescription3 = null; break;
                                case CsvIngramMicroCategoryFile.CategoryLevel.Second: categoryDescription2 = fileCat.ProductCategoryDescription; categoryDescription3 = null; break;
                                case CsvIngramMicroCategoryFile.CategoryLevel.Third: categoryDescription3 = fileCat.ProductCategoryDescription; break;
                            }

                            // SingleOrDefault throws when more than one category has this vendor
                            // and code, and the per-row catch handles that row.
                            VendorProductCategory currentCategory = context.VendorProductCategories.Where(c => c.VendorId == this.FeedVendorId && c.Code == fileCat.ProductCategoryCode).SingleOrDefault();
                            if (currentCategory == null)
                            {
                                isNewCategory = true;
                                VendorProductCategory newCategory = new VendorProductCategory();
                                // CreateDate is set only on new categories; existing ones keep
                                // theirs.
                                newCategory.CreateDate = this.FileProcessDate;
                                newCategory.VendorId = this.FeedVendorId;
                                SetCategoryData(ref newCategory, isNewCategory, fileCat.ProductCategoryCode, categoryDescription1, categoryDescription2, categoryDescription3);
                                context.VendorProductCategories.Local.Add(newCategory);
                            }
                            else
                            {
                                isNewCategory = false;
                                SetCategoryData(ref currentCategory, isNewCategory, fileCat.ProductCategoryCode, categoryDescription1, categoryDescription2, categoryDescription3);
                            }

                            context.SaveChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The failed row keeps its formatted error so it can be written to the
                        // error file, and the run is marked CompletedWithErrors.
                        fileCat.ProcessingError = GlobalMethods.FormatErrorMessage(ex);
                        errorList.Add(fileCat);
                        this.TaskStatus = FeedTaskStatus.CompletedWithErrors;
                    }
                }
            }
            catch (AggregatedException ae)
            {
                //  deal with LINQtoCSV errors
                string typeName = ae.Data["TypeName"].ToString();
                string csvFileName = ae.Data["FileName"].ToString();

                string errorMessages = string.Empty;
                List<Exception> exList = (List<Exception>)ae.Data["InnerExceptionsList"];

                //  report the errors
                ReportStatus(0, "File failed to parse due to the following data issues: ");

                foreach (Exception ex in exList)
                {
                    // Messages accumulate, so each status line repeats all earlier messages plus
                    // the new one.
                    errorMessages += GlobalMethods.FormatErrorMessage(ex) + "<br />";
                    ReportStatus(0, "Error: " + errorMessages);
                }

                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ae, "VendorProcessor", TaskDescription + " - ProcessFile", "An error occurred while reading the file. " + errorMessages);
                TaskStatus = FeedTaskStatus.Failed;
            }
            catch (Exception ex)
            {
                //  deal with all other errors
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessFile", "An error occurred while proessing the file.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
                TaskStatus = FeedTaskStatus.Failed;
            }
            finally
            {
                // This runs on every path, including cancellation and both failure catches.
                TotalErrors = errorList.Count;
                if (TotalErrors > 0)
                {
                    ErrorFileCsvContext.Write((IEnumerable<CsvIngramMicroCategoryFile>)errorList, ErrorFileName, CsvIngramMicroCategoryFile.FileDescription);
                    ReportStatus(0, TotalErrors.ToString() + " total Errors.  Error file : " + ErrorFullFilePath);

                    // Only an Unkown status is upgraded here, so a Cancelled or Failed status
                    // stays as it is.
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

                // FileCleanup is called whether processing succeeded, was cancelled or failed.
                FileCleanup();
            }
            
        }





    }
}
