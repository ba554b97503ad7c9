/*
 * Builds a delimited repricing-rule file for one export task from a stored procedure's rows and
 * writes it to the export path. The text opens with a fixed first line from the file definition,
 * then a column header row and one line per row. All of it is assembled in a StringBuilder and
 * written in one call. The outcome sets TaskStatus, with notifications sent only on success.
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
    class BQoolExport : BaseExport
    {
        public BQoolExport() : base() { }

        /// <summary>
        /// Sets up a scheduled run; the description is used as both task name and description, and
        /// zeroQty goes to ZeroQtyExport.
        /// </summary>
        public BQoolExport(int exportTaskId, string exportDescription, bool zeroQty) : base()
        {
            this.ExportTaskId = exportTaskId;
            this.ZeroQtyExport = zeroQty;
            this.TaskDescription = exportDescription;
            this.TaskName = exportDescription;
            this.ScheduledExport = true;
        }

        public override void CreateExportFile()
        {
            // -----*****Get Export Data*****-----
            List<VaultDbModel.spGetAmazonBQoolExportData_Result> dataRecords = new List<VaultDbModel.spGetAmazonBQoolExportData_Result>();
            // A failure sends an error e-mail and keeps the formatted message.
            StringBuilder fileRecords = new StringBuilder();

            bool foundMajorError = false;
            string exMsg = string.Empty;

            // Rows are fetched with a 1200-second command timeout and read fully into a list
            // before any text is built.
            using (VaultDbContext db = new VaultDbContext())
            {
                ((IObjectContextAdapter)db).ObjectContext.CommandTimeout = 1200;
                dataRecords = db.spGetAmazonBQoolExportData(this.ExportTaskId).ToList();
            }
            this.ExportTotalRecords = dataRecords.Count();
            if (!this.ScheduledExport) { ReportStatus(0, "Creating export file of " + this.ExportTotalRecords.ToString() + " records."); }
            try
            {
                // Create File
                string sep = CsvBQoolFile.FileDescription.SeparatorChar.ToString();

                // Header line
                fileRecords.Append(CsvBQoolFile.fileHeaderLine);
                fileRecords.AppendLine();
                // Every header name, the last included, is followed by the separator, so the
                // header row ends with a trailing separator just as each data row does below.
                fileRecords.Append(CsvBQoolFile.channelHeader + sep);
                fileRecords.Append(CsvBQoolFile.sellerSkuHeader + sep);
                fileRecords.Append(CsvBQoolFile.costHeader + sep);
                fileRecords.Append(CsvBQoolFile.ruleNameHeader + sep);
                fileRecords.Append(CsvBQoolFile.minPriceHeader + sep); 
                fileRecords.Append(CsvBQoolFile.maxPriceHeader+ sep); 
                fileRecords.Append(CsvBQoolFile.addDeleteHeader + sep); 
                fileRecords.AppendLine();

                foreach (var record in dataRecords)
                {
                    fileRecords.Append(record.Channel + sep);
                    fileRecords.Append(record.SellerSKU + sep);
                    // A null cost is written as an empty field; a present cost uses its default
                    // ToString under the current culture.
                    fileRecords.Append((record.Cost.HasValue ? record.Cost.Value.ToString() : string.Empty) + sep);
                    fileRecords.Append(record.RuleName + sep);
                    fileRecords.Append(record.MinPrice + sep); 
                    fileRecords.Append(record.MaxPrice + sep); 
                    fileRecords.Append(record.AddDelete + sep); 
                    fileRecords.AppendLine();
                }
                // The file is created or overwritten with the whole text in one write.
                using (StreamWriter outfile = new StreamWriter(this.FileExportPathAndName))
                {
                    outfile.Write(fileRecords.ToString());
                }
            }
            catch (Exception ex)
            {
                // Errors are e-mailed and flagged instead of rethrown, so the status is still set
                // in finally.
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, General.SourceApplicationName, this.TaskDescription + " - CreateExportFile", "An error occurred while processing the file.");
                exMsg = GlobalMethods.FormatErrorMessage(ex);
                foundMajorError = true;
            }
            finally
            {
                // A run whose file could not be written is recorded as Failed.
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
