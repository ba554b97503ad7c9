/*
 * Builds a Newegg inventory feed. A stored procedure is run for the export task, and each result
 * row becomes a separator-delimited line under a version line and a header row. The whole text is
 * written to the export path in one write, and then the task status is set. A failure while
 * building or writing is emailed and reported, and the run ends Failed. Otherwise the run ends
 * Completed and the base class's export notifications are sent.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VaultDbModel;
using VaultIntegrationProcessor.BLL;
using VaultIntegrationProcessor.Exports.FileDefinitions;
using Calvino.IntegrationLibrary;

namespace VaultIntegrationProcessor.Exports.BLL
{
    #region NeweggInventoryExport

    internal class NeweggInventoryExport : BaseExport
    {
        #region constructor

        public NeweggInventoryExport()
        { }

        /// <summary>
        /// Setting ScheduledExport to true suppresses the record-count status message in
        /// CreateExportFile; the parameterless constructor leaves it at its default. TaskName and
        /// TaskDescription both take the description.
        /// </summary>
        public NeweggInventoryExport(int exportTaskId, string exportDescription, bool zeroQty)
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
            List<spGetNeweggInventoryExportData_Result> records = new List<spGetNeweggInventoryExportData_Result>();
            StringBuilder contents = new StringBuilder();
            bool isError = false;
            string errMessage = string.Empty;

            using (VaultDbContext entity = new VaultDbContext())
            {
                ((IObjectContextAdapter)entity).ObjectContext.CommandTimeout = 1200;
                // The query runs before the try block. A database failure, or a run past the
                // 1200-second command timeout set above, therefore propagates to the caller
                // instead of ending in the Failed status set in the finally block.
                records = entity.spGetNeweggInventoryExportData(this.ExportTaskId, this.ZeroQtyExport).ToList();
            }

            this.ExportTotalRecords = records.Count();

            if (!this.ScheduledExport) { this.ReportStatus(0, "Creating export file of " + this.ExportTotalRecords.ToString() + " records."); }

            try
            {
                // The separator comes from the file definition, so the header and the rows use the
                // same character. Fields are appended as they are, with no quoting, and a null
                // field becomes an empty field because string concatenation treats null as empty.
                string sep = CsvNeweggInventoryFile.FileDescription.SeparatorChar.ToString();

                //build header
                contents.Append("Version=2.0");
                // The version line comes first and the column header row second, so with two
                // records the file has four lines.
                contents.AppendLine();
                contents.Append(CsvNeweggInventoryFile.sellerPartNbrHeader + sep);
                contents.Append(CsvNeweggInventoryFile.mfgNameHeader + sep);
                contents.Append(CsvNeweggInventoryFile.mfgPartNoHeader + sep);
                contents.Append(CsvNeweggInventoryFile.upcHeader + sep);
                contents.Append(CsvNeweggInventoryFile.newEggItemNbrHeader + sep);
                contents.Append(CsvNeweggInventoryFile.currencyHeader + sep);
                contents.Append(CsvNeweggInventoryFile.msrpHeader + sep);
                contents.Append(CsvNeweggInventoryFile.mapHeader + sep);
                contents.Append(CsvNeweggInventoryFile.checkoutMapHeader + sep);
                contents.Append(CsvNeweggInventoryFile.sellingPriceHeader + sep);
                contents.Append(CsvNeweggInventoryFile.shippingHeader + sep);
                contents.Append(CsvNeweggInventoryFile.itemConditionHeader + sep);
                contents.Append(CsvNeweggInventoryFile.inventoryHeader + sep);
                contents.Append(CsvNeweggInventoryFile.activationMarkHeader);
                contents.AppendLine();

                //build content
                foreach (spGetNeweggInventoryExportData_Result record in records)
                {
                    // Each row writes its fourteen fields in the header's order, with a separator
                    // after every field except the last, which gives thirteen separators per line.
                    contents.Append(record.SellerPartNbr + sep);
                    contents.Append(record.MfgName + sep);
                    contents.Append(record.MfgPartNo + sep);
                    contents.Append(record.UPC + sep);
                    contents.Append(record.NewEggItemNbr + sep);
                    contents.Append(record.Currency + sep);
                    contents.Append(record.Msrp + sep);
                    contents.Append(record.Map + sep);
                    contents.Append(record.CheckoutMap + sep);
                    contents.Append(record.SellingPrice + sep);
                    contents.Append(record.Shipping + sep);
                    contents.Append(record.ItemCondition + sep);
                    contents.Append(record.Inventory + sep);
                    contents.Append(record.ActivationMark);
                    contents.AppendLine();
                }

                //Write the File.
                using (StreamWriter outfile = new StreamWriter(this.FileExportPathAndName))
                {
                    // The whole file is built in memory and written in one call, and the
                    // StreamWriter replaces any existing file at that path.
                    outfile.Write(contents.ToString());
                }
            }
            catch (Exception ex)
            {
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, General.SourceApplicationName, this.TaskDescription + " - CreateExportFile", "An error occurred while processing the file.");
                errMessage = GlobalMethods.FormatErrorMessage(ex);
                isError = true;
            }
            finally
            {
                //finalize
                if (isError)
                {
                    this.ReportStatus(0, "Error: " + errMessage);
                    this.TaskStatus = FeedTaskStatus.Failed;
                }
                else
                {
                    // Notifications go out only on this branch; the error branch has already
                    // emailed from the catch block.
                    this.TaskStatus = FeedTaskStatus.Completed;
                    this.SendExportEmailNotifications();
                }

                //perform explicit cleanup
                records = null;
                contents = null;
            }
        }
    }
    #endregion
}
