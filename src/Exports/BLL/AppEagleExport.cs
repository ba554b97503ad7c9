/*
 * Builds a delimited pricing file for one export task from a stored procedure's rows and writes it
 * to the export path. CreateExportFile loads all rows first, appends a header line and one line
 * per row in a StringBuilder and writes the text in one call. It then sets TaskStatus to Completed
 * and sends notifications, or after a caught error to Failed with a status message.
 */
using System;
using System.IO;
using System.Linq;
using VaultIntegrationProcessor.BLL;
using System.Text;
using System.Collections.Generic;
using Ionic.Zip;
using VaultDataLayer.Models;

using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary;
using VaultIntegrationProcessor.Tools;
using VaultIntegrationProcessor.Exports.FileDefinitions;
using VaultDbModel;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace VaultIntegrationProcessor.Exports.BLL
{
    class AppEagleExport : BaseExport
    {
        public AppEagleExport() : base() { }

        /// <summary>
        /// Sets up a scheduled run; zeroQty is kept in ZeroQtyExport and the description serves as
        /// both name and description.
        /// </summary>
        public AppEagleExport(int exportTaskId, string exportDescription, bool zeroQty) : base()
        {
            this.ExportTaskId = exportTaskId;
            this.ZeroQtyExport = zeroQty;
            this.TaskDescription = exportDescription;
            this.TaskName = exportDescription;
            this.ScheduledExport = true;
        }

        /// <summary>
        /// Unlike the tracking export, this method archives nothing and does not update the stored
        /// task record; it only sets TaskStatus.
        /// </summary>
        public override void CreateExportFile()
        {
            // -----*****Get Export Data*****-----
            List<VaultDbModel.spGetAmazonAppEagleExportData_Result> dataRecords = new List<VaultDbModel.spGetAmazonAppEagleExportData_Result>();
            StringBuilder fileRecords = new StringBuilder();

            bool foundMajorError = false;
            string exMsg = string.Empty;

            // The stored procedure gets a 1200-second, 20-minute, command timeout, and its rows
            // are read fully into a list before the file is built.
            using (VaultDbContext db = new VaultDbContext())
            {
                ((IObjectContextAdapter)db).ObjectContext.CommandTimeout = 1200;
                dataRecords = db.spGetAmazonAppEagleExportData(this.ExportTaskId).ToList();
            }
            // With zero rows the file still gets its header line.
            this.ExportTotalRecords = dataRecords.Count();
            if (!this.ScheduledExport) { ReportStatus(0, "Creating export file of " + this.ExportTotalRecords.ToString() + " records."); }
            try
            {
                // Create File
                string sep = CsvAppEagleFile.FileDescription.SeparatorChar.ToString();

                // Header line
                fileRecords.Append(CsvAppEagleFile.skuHeader + sep);
                fileRecords.Append(CsvAppEagleFile.itemIdHeader + sep);
                fileRecords.Append(CsvAppEagleFile.memoHeader + sep);
                fileRecords.Append(CsvAppEagleFile.groupNameHeader + sep);
                fileRecords.Append(CsvAppEagleFile.marketplaceIdHeader + sep);
                fileRecords.Append(CsvAppEagleFile.minPriceHeader + sep); 
                fileRecords.Append(CsvAppEagleFile.maxPriceHeader+ sep); 
                fileRecords.Append(CsvAppEagleFile.manualPriceHeader + sep); 
                fileRecords.Append(CsvAppEagleFile.mapPriceHeader + sep);
                fileRecords.Append(CsvAppEagleFile.profileIdHeader);
                fileRecords.AppendLine();

                // Each row writes ten values joined by nine separators, with none after
                // PROFILE_ID, matching the ten header names; null values become empty fields
                // because concatenating null with a string yields the string alone.
                foreach (var record in dataRecords)
                {
                    fileRecords.Append(record.SKU + sep);
                    fileRecords.Append(record.ITEM_ID + sep);
                    fileRecords.Append(record.MEMO + sep);
                    fileRecords.Append(record.GROUP_NAME + sep);
                    fileRecords.Append(record.MARKETPLACE_ID + sep);
                    fileRecords.Append(record.MIN_PRICE + sep);
                    fileRecords.Append(record.MAX_PRICE + sep);
                    fileRecords.Append(record.MANUAL_PRICE + sep);
                    fileRecords.Append(record.MAP_PRICE + sep);
                    fileRecords.Append(record.PROFILE_ID);
                    fileRecords.AppendLine();
                }
                // StreamWriter with a path creates or overwrites the file and writes UTF-8.
                using (StreamWriter outfile = new StreamWriter(this.FileExportPathAndName))
                {
                    outfile.Write(fileRecords.ToString());
                }
            }
            catch (Exception ex)
            {
                // Errors while building or writing are e-mailed and flagged rather than rethrown,
                // so the finally block can still set the status.
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, General.SourceApplicationName, this.TaskDescription + " - CreateExportFile", "An error occurred while processing the file.");
                exMsg = GlobalMethods.FormatErrorMessage(ex);
                foundMajorError = true;
            }
            finally
            {
                // A run with an error is marked Failed and sends no notifications.
                if (foundMajorError)
                {
                    ReportStatus(0, "Error: " + exMsg);
                    this.TaskStatus = FeedTaskStatus.Failed;
                }
                else
                {
                    this.TaskStatus = FeedTaskStatus.Completed;
                    SendExportEmailNotifications();
                }
                dataRecords = null;
                fileRecords = null;
            }
        }
    }
}
