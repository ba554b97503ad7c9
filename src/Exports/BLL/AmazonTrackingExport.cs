/*
 * Builds a delimited shipping-confirmation file of order tracking data for one sales channel and
 * writes it to the export path. Each run first moves any files already in the export folder into
 * its Archive subfolder. A stored procedure then returns the rows, which become a header plus one
 * line per shipped item, written in one call. The outcome sets TaskStatus, and only a successful
 * run sends notifications and keeps the file name. Scheduled runs then copy the run date, result
 * and file details onto the stored task record and save it only if something changed.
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
    class AmazonTrackingExport : BaseExport
    {
        /// <summary>
        /// Key of the sales channel parameter, used both for the database lookup in the constructor
        /// and for the TaskParams check in CreateExportFile.
        /// </summary>
        private const string PARAM_SALESCHANNEL_ID = "SalesChannelId";
        /// <summary>
        /// Channel passed to the stored procedure; set by a constructor and replaced from
        /// TaskParams when any are present at file creation.
        /// </summary>
        private int salesChannelId { get; set; }

        public AmazonTrackingExport() : base() { }

        /// <summary>
        /// Reads the task and its channel parameter in one context; the parameter value must parse
        /// as an integer or Convert.ToInt32 throws, and SingleOrDefault throws if two tasks share
        /// the id. Name, description and the scheduled flag are set only when a task row exists.
        /// </summary>
        public AmazonTrackingExport(int exportTaskId) : base()
        {
            // Get Scheduled Task Info
            VaultDbModel.vIntegrationTask myIntegrationTask = null;
            using (VaultDbContext db = new VaultDbContext())
            {
                myIntegrationTask = db.vIntegrationTasks.SingleOrDefault(t => t.TaskId == exportTaskId);

                var salesChannelParam = db.vIntegrationParameters.Where(p => p.TaskId == exportTaskId && p.ParamName == PARAM_SALESCHANNEL_ID).SingleOrDefault();
                salesChannelId = Convert.ToInt32(salesChannelParam.ParamValue);
            }
            if (myIntegrationTask != null)
            {
                this.ExportTaskId = exportTaskId;
                this.TaskDescription = myIntegrationTask.Description;
                this.TaskName = myIntegrationTask.Name;
                this.ScheduledExport = true;
            }
        }

        /// <summary>
        /// Takes the task details and channel id directly with no database read; the description
        /// serves as both name and description.
        /// </summary>
        public AmazonTrackingExport(int exportTaskId, string exportDescription, int exportSalesChannelId) : base()
        {
            this.ExportTaskId = exportTaskId;
            this.TaskDescription = exportDescription;
            this.TaskName = exportDescription;
            this.ScheduledExport = true;
            this.salesChannelId = exportSalesChannelId;
        }

        /// <summary>
        /// Moves each file directly inside filePath into archiveFilePath, creating that folder when
        /// needed; GetFiles lists no subfolders, so the archive folder itself stays put. Errors are
        /// only reported: a failed move of one file, such as a name already in the archive, is
        /// logged and the loop continues, while an error outside the loop ends archiving with one
        /// message.
        /// </summary>
        public void ArchiveExistingFiles(string filePath, string archiveFilePath)
        {
            ReportStatus(0, "Archiving existing file in " + filePath);
            try
            {
                if (!Directory.Exists(archiveFilePath))
                {
                    Directory.CreateDirectory(archiveFilePath);
                }
                var allfiles = Directory.GetFiles(filePath);
                foreach (var file in allfiles)
                {
                    try
                    {
                        File.Move(file, archiveFilePath + "/" + Path.GetFileName(file));
                    }
                    catch (Exception ex)
                    {
                        ReportStatus(0, "An error occured while trying to archive existing file " + file + ". Error: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportStatus(0, "An error occured while trying to archive existing files in " + filePath + ". Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Archiving runs before the new file is written, so this run's own file is not moved by
        /// it.
        /// </summary>
        public override void CreateExportFile()
        {
            // -----*****Get Export Data*****-----
            ArchiveExistingFiles(FileExportPath, FileExportPath + @"Archive\");

            if (this.TaskParams.Any())
            {
                salesChannelId = Convert.ToInt32(this.TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_SALESCHANNEL_ID)).Value);
            }

            List<VaultDbModel.spGetAmazonOrderTrackingExportData_Result> dataRecords = new List<VaultDbModel.spGetAmazonOrderTrackingExportData_Result>();
            StringBuilder fileRecords = new StringBuilder();

            bool foundMajorError = false;
            string exMsg = string.Empty;

            // The stored procedure gets a 1200-second, that is 20-minute, command timeout, and all
            // rows are read into a list before any text is built.
            using (VaultDbContext db = new VaultDbContext())
            {
                ((IObjectContextAdapter)db).ObjectContext.CommandTimeout = 1200;
                dataRecords = db.spGetAmazonOrderTrackingExportData(this.ExportTaskId, this.salesChannelId).ToList();
            }
            // A zero count still yields a file holding only the header line.
            this.ExportTotalRecords = dataRecords.Count();
            if (!this.ScheduledExport) { ReportStatus(0, "Creating export file of " + this.ExportTotalRecords.ToString() + " records."); }
            try
            {
                // Create File
                string sep = CsvAmazonShippingConfirmation.FileDescription.SeparatorChar.ToString();
                // Ship dates are written as a four-digit year, two-digit month and two-digit day
                // joined by hyphens.
                string dateFormat = "yyyy-MM-dd";

                // Header line
                fileRecords.Append(CsvAmazonShippingConfirmation.amazonOrderIdHeader + sep);
                fileRecords.Append(CsvAmazonShippingConfirmation.amazonOrderItemIdHeader + sep);
                fileRecords.Append(CsvAmazonShippingConfirmation.quantityHeader + sep);
                fileRecords.Append(CsvAmazonShippingConfirmation.shipDateHeader + sep);
                fileRecords.Append(CsvAmazonShippingConfirmation.carrierCodeHeader + sep);
                fileRecords.Append(CsvAmazonShippingConfirmation.carrierNameHeader + sep);
                fileRecords.Append(CsvAmazonShippingConfirmation.trackingNoHeader + sep);
                fileRecords.Append(CsvAmazonShippingConfirmation.shipMethodHeader);
                fileRecords.AppendLine();
                // Each row gives eight fields to match the eight headers: seven values each
                // followed by the separator, then an empty ship-method field, so no row ends with
                // a separator. Null text values become empty fields, since concatenating null with
                // a string yields the string alone.
                foreach (var record in dataRecords)
                {
                    fileRecords.Append(record.AmazonOrderId + sep);
                    fileRecords.Append(record.OrderItemId + sep);
                    fileRecords.Append(record.QtyShipped + sep);
                    // A null ship date becomes DateTime.MinValue in Convert.ToDateTime and is
                    // written as 0001-01-01.
                    fileRecords.Append(Convert.ToDateTime(record.ShipDate).ToString(dateFormat) + sep);
                    fileRecords.Append(record.MarketplaceCarrierCode + sep);
                    fileRecords.Append(record.MarketplaceCarrierName + sep);
                    fileRecords.Append(record.TrackingNo + sep);
                    fileRecords.Append("");
                    fileRecords.AppendLine();
                }
                // StreamWriter with a path creates the file or overwrites an existing one, writing
                // UTF-8.
                using (StreamWriter outfile = new StreamWriter(this.FileExportPathAndName))
                {
                    outfile.Write(fileRecords.ToString());
                }
            }
            catch (Exception ex)
            {
                // Errors while building or writing are e-mailed and flagged rather than rethrown,
                // so the finally block still sets the status.
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, General.SourceApplicationName, this.TaskDescription + " - CreateExportFile", "An error occurred while processing the file.");
                exMsg = GlobalMethods.FormatErrorMessage(ex);
                foundMajorError = true;
            }
            finally
            {
                // A run whose file failed is marked Failed and sends no notifications.
                if (foundMajorError)
                {
                    ReportStatus(0, "Error: " + exMsg);
                    this.TaskStatus = FeedTaskStatus.Failed;
                }
                else
                {
                    this.TaskStatus = FeedTaskStatus.Completed;
                    SendExportEmailNotifications();
                    // LastFileName is set only on success, so after a failure the task record
                    // receives whatever value it already held.
                    LastFileName = FileExportFullName;
                }
                dataRecords = null;
                fileRecords = null;

                if (this.ScheduledExport)
                {
                    VaultDbModel.Task scheduledTaskRecord = null;

                    using (AdminRepository dal = new AdminRepository())
                    {
                        // The run status is written to the export task that was run.
                        scheduledTaskRecord = dal.GetIntegrationTasks().SingleOrDefault(t => t.TaskId == this.ExportTaskId);
                    }

                    if (scheduledTaskRecord != null)
                    {
                        // Each field below is copied only when it differs, and foundChanges
                        // records whether any did, so the save runs only when at least one
                        // changed.
                        bool foundChanges = false;

                        if (scheduledTaskRecord.LastRunDate != DateTime.Now)
                        {
                            scheduledTaskRecord.LastRunDate = DateTime.Now;
                            foundChanges = true;
                        }

                        if (scheduledTaskRecord.LastRunResult != this.TaskStatus.ToString())
                        {
                            scheduledTaskRecord.LastRunResult = this.TaskStatus.ToString();
                            foundChanges = true;
                        }
                        // Details are the fixed text "Scheduled Export" whatever the result.
                        if (scheduledTaskRecord.LastRunDetails != "Scheduled Export")
                        {
                            scheduledTaskRecord.LastRunDetails = "Scheduled Export";
                            foundChanges = true;
                        }

                        if (scheduledTaskRecord.LastFileDate != this.TaskLastRunFileDate)
                        {
                            scheduledTaskRecord.LastFileDate = this.TaskLastRunFileDate;
                            foundChanges = true;
                        }

                        if (scheduledTaskRecord.LastFileName != this.LastFileName)
                        {
                            scheduledTaskRecord.LastFileName = this.LastFileName;
                            foundChanges = true;
                        }


                        // The record was read through a repository already disposed, so once
                        // marked Modified with a new modify date and user it is saved through a
                        // fresh AdminRepository.
                        if (foundChanges)
                        {
                            scheduledTaskRecord.ObjectState = VaultDbModel.ObjectState.Modified;
                            scheduledTaskRecord.ModifyDate = DateTime.Now;
                            scheduledTaskRecord.ModifyUser = 52;

                            using (AdminRepository dal = new AdminRepository())
                            {
                                dal.InsertOrUpdateIntegrationTask(scheduledTaskRecord);
                            }
                        }
                    }
                }
            }
        }
    }
}
