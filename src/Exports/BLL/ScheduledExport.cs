/*
 * Drains a queue of scheduled export jobs. A stored procedure returns the pending rows, which are
 * loaded into memory before any work starts, and then each row is handled on its own. For each
 * job, a short-lived database context marks the row Processing. TaskType and Marketplace then pick
 * one export class, whose DoWork runs the job. A finally block opens another context to write
 * Error or Complete. The processFailed flag carries each job's outcome from the try or catch into
 * that finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using VaultIntegrationProcessor.Exports.BLL;
using VaultIntegrationProcessor.BLL;

namespace VaultIntegrationProcessor.Exports.BLL
{
    /// <summary>
    /// Runs every queued scheduled export in turn. It moves each job's row through Processing, then
    /// Complete, or Error when the export threw or ended Failed, so one failing job does not stop
    /// the rest.
    /// </summary>
    class ScheduledExport : BaseExport
    {
        public ScheduledExport()
        {

        }

        #region Public File Export methods
        public override void CreateExportFile()
        {
            // Holds the outcome of the current job. It is reset at the top of each loop pass and
            // read only by the per-job finally block.
            bool processFailed = false;
            try
            {
                List<spGetScheduledExportsToProcess_Result> scheduledExportsToProcess = new List<spGetScheduledExportsToProcess_Result>();
                using (VaultDbContext vaultDb = new VaultDbContext())
                {
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)vaultDb).ObjectContext.CommandTimeout = 300;
                    // ToList runs the stored procedure and copies every row while the context,
                    // with its 300-second command timeout, is still open. The loop below then
                    // works on the in-memory list after the context is disposed.
                    scheduledExportsToProcess = vaultDb.spGetScheduledExportsToProcess().ToList();
                }
                this.TotalRecords = scheduledExportsToProcess.Count();
                ReportStatus(0, "Processing " + this.TotalRecords + " total Scheduled Exports.");
                // With no queued rows, only the count message is reported and no row status is
                // touched.
                if (this.TotalRecords > 0)
                {
                    foreach (spGetScheduledExportsToProcess_Result rec in scheduledExportsToProcess)
                    {
                        // Reset per job so that a failure in an earlier job does not cause this
                        // one to be written as Error.
                        processFailed = false;
                        try
                        {
                            //Set flag that we are processing
                            using (VaultDbContext db = new VaultDbContext())
                            {
                                // SingleOrDefault gives null when no row has this id; the status
                                // is then left alone but the export still runs. A second row with
                                // the same id would throw and send the job to the catch.
                                VaultDbModel.ScheduledExport exportInProcess = db.ScheduledExports.Where(e => e.ScheduledExportId == rec.ScheduledExportId).SingleOrDefault();
                                if (exportInProcess != null)
                                {
                                    exportInProcess.Status = "Processing";
                                    db.SaveChanges();
                                }
                            }

                            //Process the seperate scheduled exports
                            switch (rec.TaskType)
                            {
                                // Matching is exact on the string. A TaskType not listed here, or
                                // an InventoryExport whose Marketplace is neither Amazon nor one
                                // of the two Newegg names, runs no export, leaves processFailed
                                // false and so is marked Complete.
                                case ("InventoryExport"):
                                    if (rec.Marketplace == "Amazon")
                                    {
                                        AmazonInventoryExport amazonExport;
                                        ReportStatus(0, "Processing " + rec.Name + " Scheduled Export");
                                        // ZeroQty is read with .Value; if it holds no value this
                                        // throws, and the catch marks the job Error.
                                        amazonExport = new AmazonInventoryExport(rec.ExportTaskId, rec.Name, rec.ZeroQty.Value);
                                        amazonExport.DoWork();
                                        // A job that returns normally but ends with TaskStatus
                                        // Failed counts as a failure; any other status counts as
                                        // success.
                                        processFailed = amazonExport.TaskStatus == FeedTaskStatus.Failed;
                                    }
                                    else if ((rec.Marketplace == "Newegg") || (rec.Marketplace == "Newegg Consumer"))
                                    {
                                        NeweggInventoryExport neweggExport;
                                        ReportStatus(0, "Processing " + rec.Name + " Scheduled Export");
                                        neweggExport = new NeweggInventoryExport(rec.ExportTaskId, rec.Name, rec.ZeroQty.Value);
                                        neweggExport.DoWork();
                                        processFailed = neweggExport.TaskStatus == FeedTaskStatus.Failed;
                                    }
                                    break;
                                case ("CmaxExport"):
                                    AmazonCmaxExport amazonCmaxExport;
                                    ReportStatus(0, "Processing " + rec.Name + " Scheduled Export");
                                    amazonCmaxExport = new AmazonCmaxExport(rec.ExportTaskId, rec.Name, rec.ZeroQty.Value);
                                    amazonCmaxExport.DoWork();
                                    processFailed = amazonCmaxExport.TaskStatus == FeedTaskStatus.Failed;
                                    break;
                                case ("AmazonTracking"):
                                    AmazonTrackingExport amazonTrackingExport;
                                    ReportStatus(0, "Processing " + rec.Name + " Scheduled Export");
                                    // Unlike the other exports, the tracking export is built from
                                    // the task id alone, so ZeroQty is not read for this task
                                    // type.
                                    amazonTrackingExport = new AmazonTrackingExport(rec.ExportTaskId);
                                    amazonTrackingExport.DoWork();
                                    processFailed = amazonTrackingExport.TaskStatus == FeedTaskStatus.Failed;
                                    break;
                                case ("AppEagleExport"):
                                    AppEagleExport appEagleExport;
                                    ReportStatus(0, "Processing " + rec.Name + " Scheduled Export");
                                    appEagleExport = new AppEagleExport(rec.ExportTaskId, rec.Name, rec.ZeroQty.Value);
                                    appEagleExport.DoWork();
                                    processFailed = appEagleExport.TaskStatus == FeedTaskStatus.Failed;
                                    break;
                                case ("BQoolExport"):
                                    BQoolExport bQoolExport;
                                    ReportStatus(0, "Processing " + rec.Name + " Scheduled Export");
                                    bQoolExport = new BQoolExport(rec.ExportTaskId, rec.Name, rec.ZeroQty.Value);
                                    bQoolExport.DoWork();
                                    processFailed = bQoolExport.TaskStatus == FeedTaskStatus.Failed;
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is emailed and reported, and processFailed makes the
                            // finally block write Error; the loop then continues with the next
                            // job.
                            Email.SendErrorEmail(ex, "CalvinoProcessor", TaskDescription + " - ScheduledExportDoWork", "An error occurred while processing the scheduled export.");
                            ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
                            processFailed = true;
                        }
                        finally
                        {
                            // Runs after success or after a caught exception. Each status write
                            // uses a fresh context, and Find looks the row up by key, leaving the
                            // status alone when the row is gone. An exception thrown here is not
                            // caught per job and ends the loop through the outer catch.
                            if (processFailed)
                            {
                                using (VaultDbContext db = new VaultDbContext())
                                {
                                    VaultDbModel.ScheduledExport exportInProcess = db.ScheduledExports.Find(rec.ScheduledExportId);
                                    if (exportInProcess != null)
                                    {
                                        exportInProcess.Status = "Error";
                                        db.SaveChanges();
                                    }
                                }
                            }
                            else
                            {
                                using (VaultDbContext db = new VaultDbContext())
                                {
                                    VaultDbModel.ScheduledExport exportInProcess = db.ScheduledExports.Find(rec.ScheduledExportId);
                                    if (exportInProcess != null)
                                    {
                                        exportInProcess.Status = "Complete";
                                        db.SaveChanges();
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Reached when loading the queue fails or when a status write in the finally block
                // throws; either way, the remaining jobs are not processed in this run.
                Email.SendErrorEmail(ex, "", TaskDescription + " - ScheduledExportDoWork", "An error occurred while processing the scheduled export.");
                ReportStatus(0, "Error: " + GlobalMethods.FormatErrorMessage(ex));
                processFailed = true;
            }
        }
        #endregion
    }
}
