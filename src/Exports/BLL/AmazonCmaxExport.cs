/*
 * Builds a delimited price-and-quantity file for a repricing feed from one stored-procedure result
 * set and writes it to FileExportPathAndName. CreateExportFile picks the layout from the task
 * name: names containing RAKUTEN go to CreateRakutenExportFile, and all others use the Amazon
 * layout. Both paths load all rows first, build the whole file in memory and write it in a single
 * call. They then set TaskStatus and send the export email notifications only on success. Column
 * names and the separator come from CsvAmazonCmaxFile in both layouts.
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
    /// Writes one file per CreateExportFile call and records the outcome in the inherited
    /// TaskStatus rather than by throwing, except when the query itself fails.
    /// </summary>
    internal class AmazonCmaxExport : BaseExport
    {
        #region "Constructors"

        /// <summary>
        /// Default Constructor
        /// </summary>
        public AmazonCmaxExport()
        {
        }

        /// <summary>
        /// Used for scheduled runs: ScheduledExport is set true, which suppresses the progress
        /// message in both export methods. The description also becomes TaskName, so it decides
        /// between the Amazon and Rakuten layouts.
        /// </summary>
        public AmazonCmaxExport(Int32 exportTaskId, string exportDescription, bool zeroQty)
        {
            this.ExportTaskId = exportTaskId;
            this.ZeroQtyExport = zeroQty;
            this.TaskDescription = exportDescription;
            this.TaskName = exportDescription;
            this.ScheduledExport = true;
        }

        #endregion

        public override void CreateExportFile()
        {
            // The match ignores case. For example, a task described as "Rakuten Cmax" upper-cases
            // to "RAKUTEN CMAX" and takes the Rakuten layout, and the Amazon code below is skipped
            // entirely.
            if (TaskName.ToUpper().Contains("RAKUTEN"))
            {
                CreateRakutenExportFile();
                return;
            }

            List<spGetAmazonCmaxExportData_Result> exportData = new List<spGetAmazonCmaxExportData_Result>();
            StringBuilder stringBuilder = new StringBuilder();
            bool errorOccured = false;
            string error = string.Empty;


            // The query runs outside the try block, so an exception here reaches the caller
            // directly, without the error email or a TaskStatus change. The command timeout is
            // raised to 1200 seconds, and ToList materializes the rows before the context is
            // disposed.
            using (VaultDbContext dbContext = new VaultDbContext())
            {
                ((System.Data.Entity.Infrastructure.IObjectContextAdapter)dbContext).ObjectContext.CommandTimeout = 1200;
                exportData = dbContext.spGetAmazonCmaxExportData(ExportTaskId).ToList();
            }
            ExportTotalRecords = exportData.Count();

            //If its not a scheduled export, update the screen, otherwise don't becasue it will make an exception
            if (!ScheduledExport == true)
            {
                //notify process dialog on total count of records to be exported...
                ReportStatus(0, "Creating export file of " + ExportTotalRecords.ToString() + " records.");
            }

            
            try
            {
                // Header and rows must list the fields in the same order: eight columns, with no
                // trailing separator after the last one before the line break.
                string separator = FileDefinitions.CsvAmazonCmaxFile.FileDescription.SeparatorChar.ToString();
                // Write header record
                stringBuilder.Append(CsvAmazonCmaxFile.skuHeader + separator);
                stringBuilder.Append(CsvAmazonCmaxFile.upcHeader + separator);
                stringBuilder.Append(CsvAmazonCmaxFile.asinHeader + separator);
                stringBuilder.Append(CsvAmazonCmaxFile.costHeader + separator);
                stringBuilder.Append(CsvAmazonCmaxFile.maxPriceHeader + separator);
                stringBuilder.Append(CsvAmazonCmaxFile.mapHeader + separator);
                stringBuilder.Append(CsvAmazonCmaxFile.repricingModelHeader + separator);                
                stringBuilder.Append(CsvAmazonCmaxFile.quantityHeader);
                stringBuilder.AppendLine();
                foreach (var item in exportData)
                {
                    // Values are appended as they are, with no quoting, so a null field becomes an
                    // empty cell. Non-string values are formatted by their default ToString under
                    // the current culture.
                    stringBuilder.Append(item.SKU + separator);
                    stringBuilder.Append(item.UPC + separator);
                    stringBuilder.Append(item.ASIN + separator);
                    stringBuilder.Append(item.Cost + separator);
                    stringBuilder.Append(item.MaxPrice + separator);
                    stringBuilder.Append(item.MAP + separator);
                    stringBuilder.Append(item.RepricingModelId + separator);
                    stringBuilder.Append(item.Quantity);
                    stringBuilder.AppendLine();
                }

                // A StreamWriter given only a path creates the file or overwrites an existing one,
                // so each run replaces the previous output instead of appending to it.
                using (StreamWriter sw = new StreamWriter(FileExportPathAndName))
                {
                    sw.Write(stringBuilder.ToString());
                }
                
            }
            catch (Exception ex)
            {
                // Any failure while building or writing the file is mailed out and kept as a
                // formatted message. The flag lets the finally block choose the outcome, and the
                // exception is not rethrown.
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, Calvino.IntegrationLibrary.General.SourceApplicationName, TaskDescription + " - CreateExportFile", "An error occurred while processing the file.");
                error = GlobalMethods.FormatErrorMessage(ex);
                errorOccured = true;
            }
            finally
            {
                // A run that threw is marked Failed and sends no notifications.
                if (errorOccured)
                {
                    ReportStatus(0, "Error: " + error);
                    this.TaskStatus = FeedTaskStatus.Failed;
                }
                else
                {
                    this.TaskStatus = FeedTaskStatus.Completed;

                    SendExportEmailNotifications();
                }

                exportData = null;
                stringBuilder = null;
            }
        }

        /// <summary>
        /// Same flow as the Amazon feed, with its own stored procedure and a nine-column layout. It
        /// reuses the Amazon header names and separator, leaves out the ASIN column, and appends a
        /// seller venue and a title.
        /// </summary>
        private void CreateRakutenExportFile()
        {
            List<spGetRakutenCmaxExportData_Result> exportData = new List<spGetRakutenCmaxExportData_Result>();
            StringBuilder stringBuilder = new StringBuilder();
            bool errorOccured = false;
            string error = string.Empty;


            using (VaultDbContext dbContext = new VaultDbContext())
            {
                ((System.Data.Entity.Infrastructure.IObjectContextAdapter)dbContext).ObjectContext.CommandTimeout = 1200;
                // As in the Amazon path, this query sits outside the try block, so its exceptions
                // propagate without setting TaskStatus.
                exportData = dbContext.spGetRakutenCmaxExportData(ExportTaskId).ToList();
            }
            ExportTotalRecords = exportData.Count();

            //If its not a scheduled export, update the screen, otherwise don't becasue it will make an exception
            if (!ScheduledExport == true)
            {
                //notify process dialog on total count of records to be exported...
                ReportStatus(0, "Creating export file of " + ExportTotalRecords.ToString() + " records.");
            }


            try
            {
                string separator = FileDefinitions.CsvAmazonCmaxFile.FileDescription.SeparatorChar.ToString();
                // Write header record
                stringBuilder.Append(CsvAmazonCmaxFile.skuHeader + separator);
                stringBuilder.Append(CsvAmazonCmaxFile.upcHeader + separator);
                stringBuilder.Append(CsvAmazonCmaxFile.costHeader + separator);
                stringBuilder.Append(CsvAmazonCmaxFile.maxPriceHeader + separator);
                stringBuilder.Append(CsvAmazonCmaxFile.mapHeader + separator);
                stringBuilder.Append(CsvAmazonCmaxFile.repricingModelHeader + separator);
                // Unlike the Amazon header, quantity is followed by a separator here because two
                // more columns come after it.
                stringBuilder.Append(CsvAmazonCmaxFile.quantityHeader + separator);
                stringBuilder.Append("Seller Venue" + separator);
                stringBuilder.Append("Title");

                stringBuilder.AppendLine();
                foreach (var item in exportData)
                {
                    stringBuilder.Append(item.SKU + separator);
                    stringBuilder.Append(item.UPC + separator);
                    stringBuilder.Append(item.Cost + separator);
                    stringBuilder.Append(item.MaxPrice + separator);
                    stringBuilder.Append(item.MAP + separator);
                    stringBuilder.Append(item.RepricingModelId + separator);
                    stringBuilder.Append(item.Quantity + separator);
                    // Every row carries the same literal venue text, whatever the query returns;
                    // Title then ends the row without a trailing separator.
                    stringBuilder.Append("Buy.com" + separator);
                    stringBuilder.Append(item.Title);
                    stringBuilder.AppendLine();
                }

                using (StreamWriter sw = new StreamWriter(FileExportPathAndName))
                {
                    sw.Write(stringBuilder.ToString());
                }

            }
            catch (Exception ex)
            {
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, Calvino.IntegrationLibrary.General.SourceApplicationName, TaskDescription + " - CreateExportFile", "An error occurred while processing the file.");
                error = GlobalMethods.FormatErrorMessage(ex);
                errorOccured = true;
            }
            finally
            {
                // As in the Amazon feed, a run that threw is marked Failed.
                if (errorOccured)
                {
                    ReportStatus(0, "Error: " + error);
                    this.TaskStatus = FeedTaskStatus.Failed;
                }
                else
                {
                    this.TaskStatus = FeedTaskStatus.Completed;

                    SendExportEmailNotifications();
                }

                exportData = null;
                stringBuilder = null;
            }
        }
    }
}
