/*
 * Produces a tab-separated inventory listing file for the Amazon feed and keeps the task's run
 * record current. CreateExportFile first moves the files already in the export folder into its
 * Archive subfolder. It then loads the task's listings through IntegrationRepository and passes
 * them to WriteDataToFile, which reports errors through out parameters rather than exceptions.
 * Those errors, or an empty result, decide TaskStatus in the finally block. For scheduled runs the
 * same block then saves the run date, result, file date and file name to the matching Task record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using VaultDbModel;
using VaultDataLayer.Repositories;
using Calvino.IntegrationLibrary;
using Calvino.EnterpriseLibrary;
using VaultDataLayer;
using VaultDataLayer.Models;
using VaultIntegrationProcessor.BLL;
using VaultIntegrationProcessor.Exports.FileDefinitions;


namespace VaultIntegrationProcessor.Exports.BLL
{
    /// <summary>
    /// Unlike the Cmax export, failures are reported through ReportStatus and TaskStatus, and the
    /// output file is built up over many separate writes.
    /// </summary>
    internal class AmazonInventoryExport : BaseExport
    {
        #region "Constructors"

        /// <summary>
        /// Default Constructor
        /// </summary>
        public AmazonInventoryExport()
        {
        }

        /// <summary>
        /// ScheduledExport is forced true, so CreateExportFile takes the branch that sends
        /// notifications and updates the Task record. zeroQty is passed on to the listings query.
        /// </summary>
        public AmazonInventoryExport (Int32 exportTaskId, string exportDescription, bool zeroQty )
        {
            this.ExportTaskId = exportTaskId;
            this.ZeroQtyExport = zeroQty;
            this.TaskDescription = exportDescription;
            this.TaskName = exportDescription;
            this.ScheduledExport = true;
        }

        #endregion

        /// <summary>
        /// Moves each top-level file of filePath into archiveFilePath, creating that folder first
        /// if it is missing. Nothing is thrown to the caller: a file that cannot be moved, for
        /// example because one of the same name is already archived, is reported and skipped. A
        /// failure on the folders themselves is reported and ends the method.
        /// </summary>
        public void ArchiveExistingFiles(string filePath, string archiveFilePath)
        {
            ReportStatus(0, "Archiving existing file in " + filePath);
            try
            {
                if (!Directory.Exists(archiveFilePath))
                    Directory.CreateDirectory(archiveFilePath);

                // GetFiles lists files only. The Archive folder that CreateExportFile passes in
                // lies inside filePath, but as a directory it is never picked up and moved into
                // itself.
                string[] Files = Directory.GetFiles(filePath);
                foreach (string fi in Files)
                {
                    try
                    {
                        File.Move(fi, archiveFilePath + "/" + Path.GetFileName(fi));
                    }
                    catch(Exception ex)
                    {
                        ReportStatus(0, "An error occured while trying to archive existing file " + fi + ". Error: " + ex.Message);
                    }
                }                
            }
            catch (Exception ex)
            {
                ReportStatus(0, "An error occured while trying to archive existing files in " + filePath + ". Error: " + ex.Message);
            }            
        }

        /// <summary>
        /// The outcome is carried in errorOccured and error, so the finally block settles
        /// TaskStatus in one place, whichever path the try block took.
        /// </summary>
        public override void CreateExportFile()
        {
            // Read once so the query gets a single filter date for this run.
            DateTime dtFilterDate = DateTime.Now;
            bool errorOccured = false;
            List<spGetAmazonProductListings_Result> exportData;
            string error = string.Empty;

            try
            {
                // Archiving runs before the query, so the previous output is moved away even if
                // this run then finds no records or fails.
                ArchiveExistingFiles(FileExportPath, FileExportPath + "Archive\\");
                using (IntegrationRepository objectRepository = new IntegrationRepository())
                {
                    exportData = objectRepository.GetAmazonProductListings(ExportTaskId, ZeroQtyExport, dtFilterDate, 0).ToList();
                }
                // An empty result counts as a failure, not as an empty file: nothing is written,
                // TaskStatus ends Failed and no notifications are sent.
                if (exportData.Any())
                {
                    ExportTotalRecords = exportData.Count();

                    //If its not a scheduled export, update the screen, otherwise don't because it will make an exception
                    if (!ScheduledExport)
                    {
                        //notify process dialog on total count of records to be exported...
                        ReportStatus(0, "Creating export file of " + ExportTotalRecords.ToString() + " records.");
                    }

                    // WriteDataToFile catches its own exceptions, so a write or data error arrives
                    // only through the two out values and never reaches the catch below.
                    WriteDataToFile(exportData, out errorOccured, out error);

                    // The name is recorded even when WriteDataToFile has just reported an error.
                    LastFileName = this.FileExportFullName;

                }
                else
                {
                    ReportStatus(0, "No records to export");
                    error = "No records to Export";
                    errorOccured = true;
                    TaskStatus = FeedTaskStatus.Failed;
                }
            }
            catch (Exception ex)
            {
                // This path logs the full message here but leaves error as it was, so the report
                // in the finally block may carry no detail.
                ReportStatus(0, "An error occured while trying to CreateExportFile. Error: " + ex.Message + ".  Base Exception: " + ex.GetBaseException().ToString()); 
                errorOccured = true;
                TaskStatus = FeedTaskStatus.Failed;
            }
            finally
            {
                // An unscheduled run reports its error; a scheduled run with no records or an
                // error ends Failed and sends no notifications.
                if (!ScheduledExport)
                {
                    if (errorOccured)
                    {
                        ReportStatus(0, "Error: " + error);
                        this.TaskStatus = FeedTaskStatus.Failed;
                    }
                    else
                        this.TaskStatus = FeedTaskStatus.Completed;
                }
                else
                {
                    this.TaskStatus = errorOccured ? FeedTaskStatus.Failed : FeedTaskStatus.Completed;

                    if (!errorOccured)
                        SendExportEmailNotifications();
                }

                exportData = null;

                // The task record is the export task that was run.
                if (ScheduledExport)
                {
                    Task taskUpdate = null;

                    using (AdminRepository objectRepository = new AdminRepository())
                    {
                        // SingleOrDefault gives null when no task matches, which skips the update,
                        // and throws if more than one matches. The record is changed after this
                        // repository is disposed and is saved through a second one.
                        taskUpdate = objectRepository.GetIntegrationTasks().Where(t => t.TaskId == ExportTaskId).SingleOrDefault();
                    }
                    if (taskUpdate != null)
                    {
                        bool updated = false;
                        // Each field is compared before it is set, so the save below happens only
                        // when something differs. LastRunDate is compared against the clock read
                        // at this moment, which an earlier stored date will not match.
                        if (taskUpdate.LastRunDate != DateTime.Now)
                        {
                            taskUpdate.LastRunDate = DateTime.Now;
                            updated = true;
                        }
                        if (taskUpdate.LastRunResult != TaskStatus.ToString())
                        {
                            taskUpdate.LastRunResult = TaskStatus.ToString();
                            updated = true;
                        }
                        if (taskUpdate.LastRunDetails != "Scheduled Export")
                        {
                            taskUpdate.LastRunDetails = "Scheduled Export";
                            updated = true;
                        }
                        if (taskUpdate.LastFileDate != TaskLastRunFileDate)
                        {
                            taskUpdate.LastFileDate = TaskLastRunFileDate;
                            updated = true;
                        }
                        if (taskUpdate.LastFileName != LastFileName)
                        {
                            taskUpdate.LastFileName = LastFileName;
                            updated = true;
                        }
                        if (updated)
                        {
                            taskUpdate.ObjectState = VaultDbModel.ObjectState.Modified;
                            taskUpdate.ModifyDate = DateTime.Now;
                            taskUpdate.ModifyUser = 52;
                            using (AdminRepository objectRepository = new AdminRepository())
                            {
                                objectRepository.InsertOrUpdateIntegrationTask(taskUpdate);
                            }
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Uses a fixed tab separator, not one from a file definition. The header write creates or
        /// overwrites the file, and each listing then reopens it in append mode, so lines written
        /// before a failure stay in the file. Any exception stops the loop and comes back through
        /// errorOccured and error.
        /// </summary>
        private void WriteDataToFile(List<spGetAmazonProductListings_Result> exportData, out bool errorOccured, out string error)
        {
            StringBuilder stringBuilder = null;
            errorOccured = false;
            error = null;
            string separator = "\t";

            try
            {
                stringBuilder = new StringBuilder();
                // Twenty-nine header columns, with no trailing tab after the last. Each row
                // appends its fields in this same order.
                stringBuilder.Append(CsvAmazonInventoryFile.skuHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.productIdHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.productIdTypeHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.priceHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.minPriceAllowedHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.maxPriceAllowedHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.itemConditionHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.quantityHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.addDeleteHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.willShipInternationallyHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.expeditedShippingHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.standardPlusHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.itemNoteHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.fulfillmentCenterIdHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.productTaxCodeHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.leadtimeToShipHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.businessPriceHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.quantityPriceTypeHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.quantity1LowerBoundHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.quantity1PriceHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.quantity2LowerBoundHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.quantity2PriceHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.quantity3LowerBoundHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.quantity3PriceHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.quantity4LowerBoundHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.quantity4PriceHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.quantity5LowerBoundHeader+ separator);
                stringBuilder.Append(CsvAmazonInventoryFile.quantity5PriceHeader + separator);
                stringBuilder.Append(CsvAmazonInventoryFile.merchantShippingGroupNameHeader);
                
                using (StreamWriter sw = new StreamWriter(FileExportPathAndName))
                {
                    sw.WriteLine(stringBuilder.ToString());
                }
                foreach (spGetAmazonProductListings_Result item in exportData)
                {
                    stringBuilder = new StringBuilder();
                    stringBuilder.Append(item.AmazonSku + separator);
                    stringBuilder.Append(item.AmazonProductId + separator);
                    // Value throws on a null here, and the catch then ends the whole export at
                    // this listing. Only MinPrice and MaxPrice fall back to an empty cell.
                    stringBuilder.Append(item.AmazonProductIdType.Value.ToString() + separator);
                    stringBuilder.Append(item.ListPrice.Value.ToString() + separator);
                    stringBuilder.Append((item.MinPrice.HasValue?item.MinPrice.Value.ToString():"") + separator);
                    stringBuilder.Append((item.MaxPrice.HasValue ? item.MaxPrice.Value.ToString() : "") + separator);
                    stringBuilder.Append(item.ItemCondition.Value.ToString() + separator);
                    stringBuilder.Append(item.ListQuantity.Value.ToString() + separator);
                    stringBuilder.Append(item.AddDeleteFlag + separator);
                    stringBuilder.Append(item.WillShipInternationally + separator);
                    stringBuilder.Append(item.ExpeditedShipping + separator);
                    stringBuilder.Append(item.StandardPlus + separator);
                    stringBuilder.Append(item.ItemNote + separator);
                    stringBuilder.Append(item.FulfillmentCenterId + separator);
                    stringBuilder.Append(item.ProductTaxCode + separator);
                    stringBuilder.Append(item.LeadTimeToShip.Value.ToString() + separator);
                    // The business price column repeats ListPrice, and the quantity price type is
                    // the literal FIXED for every listing.
                    stringBuilder.Append(item.ListPrice.Value.ToString() + separator);
                    stringBuilder.Append("FIXED" + separator);
                    stringBuilder.Append(item.Qty1LowerBound.Value.ToString() + separator);
                    stringBuilder.Append(item.Qty1Price.Value.ToString() + separator);
                    stringBuilder.Append(item.Qty2LowerBound.Value.ToString() + separator);
                    stringBuilder.Append(item.Qty2Price.Value.ToString() + separator);
                    stringBuilder.Append(item.Qty3LowerBound.Value.ToString() + separator);
                    stringBuilder.Append(item.Qty3Price.Value.ToString() + separator);
                    stringBuilder.Append(item.Qty4LowerBound.Value.ToString() + separator);
                    stringBuilder.Append(item.Qty4Price.Value.ToString() + separator);
                    stringBuilder.Append(item.Qty5LowerBound.Value.ToString() + separator);
                    stringBuilder.Append(item.Qty5Price.Value.ToString() + separator);
                    stringBuilder.Append(item.ShippingGroupName.ToStringForCsvFile());
                    
                    // A new append-mode writer per listing means, for example, that 1,000 listings
                    // open and close the file 1,000 times after the header write.
                    using (StreamWriter sw = new StreamWriter(FileExportPathAndName, true))
                    {
                        sw.WriteLine(stringBuilder.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Holds only ex.Message, which CreateExportFile reports for an unscheduled run.
                error = "An error occured while attempting to write data to file. " + ex.Message;
                errorOccured = true;
            }
            
        }

    }
}
