/*
 * Builds a delimited repricing file of SKU cost, fee, price bounds and listing data for one export
 * task and writes it to the export path. CreateExportFile forces a .csv extension and loads the
 * stored procedure's rows into a list. It builds a header plus one line per row in a StringBuilder
 * and writes the text in one call. Success sets TaskStatus to Completed and sends notifications; a
 * caught failure sends an error e-mail and sets Failed.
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
    class FeedvisorExport : BaseExport
    {
        public FeedvisorExport() : base() { }

        /// <summary>
        /// Scheduled-run setup; the description doubles as the name, and zeroQty goes to
        /// ZeroQtyExport.
        /// </summary>
        public FeedvisorExport(int exportTaskId, string exportDescription, bool zeroQty) : base()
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
            List<VaultDbModel.spGetAmazonFeedvisorExportData_Result> dataRecords = new List<VaultDbModel.spGetAmazonFeedvisorExportData_Result>();
            StringBuilder fileRecords = new StringBuilder();

            bool foundMajorError = false;
            string exMsg = string.Empty;

            // The extension is set at the start of each run, before FileExportPathAndName is read
            // for the writer below.
            this.FileExportExtension = ".csv";
            // A 1200-second command timeout applies, and all rows are loaded before any text is
            // built.
            using (VaultDbContext db = new VaultDbContext())
            {
                ((IObjectContextAdapter)db).ObjectContext.CommandTimeout = 1200;
                dataRecords = db.spGetAmazonFeedvisorExportData(this.ExportTaskId).ToList();
            }
            // With zero rows the file still gets its header line.
            this.ExportTotalRecords = dataRecords.Count();
            if (!this.ScheduledExport) { ReportStatus(0, "Creating export file of " + this.ExportTotalRecords.ToString() + " records."); }
            try
            {
                // Create File
                string sep = CsvFeedvisorFile.FileDescription.SeparatorChar.ToString();

                // Header line
                fileRecords.Append(CsvFeedvisorFile.skuHeader + sep);
                fileRecords.Append(CsvFeedvisorFile.amazonSellerSkuHeader + sep);
                fileRecords.Append(CsvFeedvisorFile.asinHeader + sep);
                fileRecords.Append(CsvFeedvisorFile.costHeader + sep);
                fileRecords.Append(CsvFeedvisorFile.amazonFeeHeader + sep); 
                fileRecords.Append(CsvFeedvisorFile.shippingCostHeader+ sep); 
                fileRecords.Append(CsvFeedvisorFile.floorPriceHeader + sep); 
                fileRecords.Append(CsvFeedvisorFile.ceilingPriceHeader + sep);
                fileRecords.Append(CsvFeedvisorFile.repriceHeader + sep);
                fileRecords.Append(CsvFeedvisorFile.buyBoxShareHeader + sep);
                fileRecords.Append(CsvFeedvisorFile.availableQuantityHeader + sep);
                fileRecords.Append(CsvFeedvisorFile.listedPriceOnAmazonHeader + sep);
                fileRecords.Append(CsvFeedvisorFile.shippingPriceOnAmazonHeader);
                fileRecords.AppendLine();

                // Each row writes thirteen values in header order, with twelve separators and none
                // after the last, matching the header row.
                foreach (var record in dataRecords)
                {
                    fileRecords.Append(record.Sku + sep);
                    fileRecords.Append(record.AmazonSellerSku + sep);
                    fileRecords.Append(record.Asin + sep);
                    // Nullable amounts are written as empty fields when null, otherwise with their
                    // default ToString in the current culture, so a cost of 12.5 gives "12.5"
                    // where the culture uses a dot as decimal mark.
                    fileRecords.Append((record.Cost.HasValue ? record.Cost.ToString() : string.Empty) + sep);
                    fileRecords.Append((record.AmazonFee.HasValue ? record.AmazonFee.ToString() : string.Empty) + sep);
                    fileRecords.Append((record.ShippingCost.HasValue ? record.ShippingCost.ToString() : string.Empty) + sep);
                    fileRecords.Append(record.FloorPrice.ToString() + sep);
                    fileRecords.Append(record.CeilingPrice.ToString() + sep);
                    fileRecords.Append(record.Reprice.ToString() + sep);
                    // BuyBoxShare is joined by concatenation, so a null value gives an empty
                    // field.
                    fileRecords.Append(record.BuyBoxShare + sep); 
                    fileRecords.Append((record.AvailableQuantity.HasValue ? record.AvailableQuantity.ToString() : string.Empty) + sep);
                    fileRecords.Append((record.ListedPriceOnAmazon.HasValue ? record.ListedPriceOnAmazon.ToString() : string.Empty) + sep);
                    fileRecords.Append((record.ShippingPriceOnAmazon.HasValue ? record.ShippingPriceOnAmazon.ToString() : string.Empty));
                    fileRecords.AppendLine();
                }
                // StreamWriter creates or overwrites the file and writes the whole text at once.
                using (StreamWriter outfile = new StreamWriter(this.FileExportPathAndName))
                {
                    outfile.Write(fileRecords.ToString());
                }
            }
            catch (Exception ex)
            {
                // Failures are e-mailed and flagged rather than rethrown, leaving the status to
                // the finally block.
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, General.SourceApplicationName, this.TaskDescription + " - CreateExportFile", "An error occurred while processing the file.");
                exMsg = GlobalMethods.FormatErrorMessage(ex);
                foundMajorError = true;
            }
            finally
            {
                // A run with an error ends Failed and sends no notifications.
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
