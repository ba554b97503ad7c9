/*
 * Base for workers that write an export file. DoWork stamps the run time, fills the export path,
 * name and notification list, checks that path and name are set, then hands off to the subclass's
 * CreateExportFile. FileExportDate, set by SetTaskLastRunDate, feeds the dated file-name
 * properties, so those names are only meaningful after DoWork has started.
 * SendExportEmailNotifications and FileCleanup are public helpers; DoWork does not call them.
 */
using System;
using System.Linq;
using System.Text;

using System.Data;
using System.Data.SqlClient;
using System.IO;
using VaultIntegrationProcessor.BLL;
using System.Net.Mail;
using LINQtoCSV;
using Calvino.EnterpriseLibrary;
using VaultDbModel;
using Calvino.IntegrationLibrary;

namespace VaultIntegrationProcessor.Exports.BLL
{
    public abstract class BaseExport : BaseWorker
    {
        /// <summary>
        /// Parameter names looked up in both sources PopulateExportProperties reads from.
        /// </summary>
        const string PARAM_EXPORT_FILE_PATH = "ExportFilePath";
        const string PARAM_EXPORT_FILE_NAME = "ExportFileName";
        const string PARAM_EMAIL_NOTIFICATION = "ExportNotification";

        public int TotalRecords = 0;
        public string EmailNotifications = string.Empty;

        /// <summary>
        /// Task id used to query the parameter view for scheduled exports; for other exports DoWork
        /// copies TaskId into it.
        /// </summary>
        public int ExportTaskId = 0;
        public int ExportTotalRecords = 0;
        public bool ZeroQtyExport = false;
        public bool ScheduledExport = false;
        public LINQtoCSV.CsvFileDescription FileCsvDescription = null;
        public LINQtoCSV.CsvContext FileCsvContext = new CsvContext();
       

        public string FileExportPath = string.Empty;
        public string FileExportName = string.Empty;

        public string FileExportExtension = ".txt";

        /// <summary>
        /// Default until SetTaskLastRunDate runs; before that, the name properties would show a
        /// date of 00010101.
        /// </summary>
        private DateTime FileExportDate;

        public BaseExport()
        {
             General.SourceApplicationName = "CalvinoProcessor";
        }

        public string FileExportFullName
        {
            get
            {
                // Example: name "Inventory" with ZeroQtyExport true gives
                // "Inventory_yyyyMMdd_Zero_HHmm.txt", with the run's date and time in place of
                // those patterns.
                string exportName = FileExportName + "_" + FileExportDate.ToString("yyyyMMdd");
                if (ZeroQtyExport) { exportName = exportName + "_Zero"; }
                exportName = exportName + "_" + FileExportDate.ToString("HHmm") + FileExportExtension;

                return exportName;
            }
        }

        public string FileExportPathAndName
        {
            get
            {
                // The path is joined directly with no separator added, so FileExportPath must end
                // with one.
                string exportName = FileExportPath + FileExportName + "_" + FileExportDate.ToString("yyyyMMdd");
                if (ZeroQtyExport) { exportName = exportName + "_Zero"; }
                exportName = exportName + "_" + FileExportDate.ToString("HHmm") + FileExportExtension;

                return exportName;
            }
        }

        /// <summary>
        /// Uses the same clock for both values, so the logged file date and the file name stamp
        /// agree.
        /// </summary>
        public void SetTaskLastRunDate()
        {
            this.TaskLastRunFileDate = DateTime.Now;
            FileExportDate = DateTime.Now;
        }

        /// <summary>
        /// Scheduled exports read rows from the integration parameter view; other exports read
        /// TaskParams. The two sources behave differently when a parameter is missing.
        /// </summary>
        private void PopulateExportProperties()
        {
            if (this.ScheduledExport)
            {
                // get data from IntegrationParameters table in Vault Database


                using (VaultDbContext ctx = new VaultDbContext())
                {
                    var qry = from p in ctx.vIntegrationParameters
                              where p.TaskId == ExportTaskId
                              select p;

                    var items = qry.ToList();

                    // A parameter that appears more than once ends with its last row's value; a
                    // parameter with no row keeps its earlier value.
                    foreach (var param in items)
                    {
                        if (param.ParamName == PARAM_EXPORT_FILE_PATH)
                        {
                            FileExportPath = param.ParamValue;
                        }
                        else if (param.ParamName == PARAM_EXPORT_FILE_NAME)
                        {
                            FileExportName = param.ParamValue;
                        }
                        else if (param.ParamName == PARAM_EMAIL_NOTIFICATION)
                        {
                            EmailNotifications = param.ParamValue;
                        }
                    }
                }


            }
            else
            {
                // get data from object properties to retrieve data from Parameters table in Vault Integration Database
                FileExportPath = this.TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_EXPORT_FILE_PATH)).Value;
                // FirstOrDefault on a dictionary returns a default pair when the key is missing,
                // so the field becomes null; the key match is case-sensitive.
                FileExportName = this.TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_EXPORT_FILE_NAME)).Value;
                EmailNotifications = this.TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_EMAIL_NOTIFICATION)).Value;
            }

        }

        public abstract void CreateExportFile();

        public override void DoWork()
        {
            //Creation Date of the File
            SetTaskLastRunDate();

            // Non-scheduled exports use their own task id for the parameter lookup.
            if (!this.ScheduledExport)
            {
                ExportTaskId = this.TaskId;
            }

            PopulateExportProperties();

            // The "ScheduledExports" task skips the path and name check.
            if (!(TaskName == "ScheduledExports"))
            {
                // Missing settings fail the run: an email is always sent, the status report
                // happens only for non-scheduled exports, and Failed lets Process apply its retry
                // rules.
                if (string.IsNullOrEmpty(FileExportName) || string.IsNullOrEmpty(FileExportPath))
                {
                    if (!this.ScheduledExport)
                    {
                        ReportStatus(0, "Error: File export path or name is not defined.");
                    }
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail("CalvinoProcessor", this.TaskDescription + " - DoWork", "File export path or name is not defined.");
                    TaskStatus = FeedTaskStatus.Failed;
                    return;
                }
            }



            // Reached only when the settings are present, or for the "ScheduledExports" task.
            CreateExportFile();
        }

        public void SendExportEmailNotifications()
        {
            // Sends nothing when no recipients are set, so an unset notification list is harmless.
            if (!string.IsNullOrEmpty(EmailNotifications))
            {
                string subject = General.SourceApplicationName + " - " + this.TaskDescription + " Complete";
                string fromAddress = General.SourceApplicationName + "@processor.example";

                StringBuilder body = new StringBuilder();
                body.AppendLine("<font face='Tahoma' size='1'>");
                // ExportTotalRecords must be set by the subclass before calling this method, or
                // the email reports 0.
                body.AppendLine("The export: " + this.TaskDescription + " has completed.  " + this.ExportTotalRecords.ToString() + " total records are on the file.<br /><br />");
                body.AppendLine("File Name: " + FileExportPathAndName + "<br /><br />");
                body.AppendLine("Ready to export!");



                using MailMessage message = new MailMessage();
                message.Subject = subject;
                message.Body = body.ToString();
                message.IsBodyHtml = true;

                // Recipients are separated by semicolons; an empty entry such as one from a
                // trailing ';' is skipped.
                string[] list = EmailNotifications.Split(';');
                foreach (string email in list)
                {
                    if (!string.IsNullOrWhiteSpace(email))
                        message.To.Add(email);
                }

                // A malformed recipient or sender throws here or in To.Add, and the exception
                // reaches the caller because this method has no catch.
                message.From = new MailAddress(fromAddress);

                using SmtpClient smtp = new SmtpClient();
                smtp.Send(message);
            }
        }

        #region File Copy and cleanup

        /// <summary>
        /// The archive copy goes in an "Archive/" subfolder of the export path, stamped down to the
        /// second so copies from runs in the same minute stay distinct.
        /// </summary>
        private string archiveFullFilePath { get { return FileExportPath + "Archive/" + this.ArchiveFileName; } }
        private string archiveFilePath { get { return FileExportPath + "Archive/"; } }
        /// <summary>
        /// The undated name; FileCleanup archives this file, not the dated names built above.
        /// </summary>
        private string localFullFilePath { get { return FileExportPath + FileExportName; } }

        public string ArchiveFileName { get { return Path.GetFileNameWithoutExtension(FileExportName) + "_" + FileExportDate.ToString("yyyyMMddHHmmss") + System.IO.Path.GetExtension(FileExportName); } }
        
        /// <summary>
        /// Archives the current file unless the run ended FailedNoNewFile, then deletes export
        /// files whose names match, and archived copies at least 8 days old. An error in the copy
        /// is reported and emailed without stopping the cleanup; any later error ends the cleanup
        /// with a status message.
        /// </summary>
        public void FileCleanup()
        {
            try
            {
                ReportStatus(0, "Cleaning up files.");

                if (!Directory.Exists(archiveFilePath))
                    Directory.CreateDirectory(archiveFilePath);

                if (this.TaskStatus != FeedTaskStatus.FailedNoNewFile)
                {
                    try
                    {
                        // Overwrites an existing archive file with the same name.
                        File.Copy(localFullFilePath, archiveFullFilePath, true);
                        ReportStatus(0, "Archived file : " + archiveFullFilePath);
                    }
                    catch (Exception ex)
                    {
                        ReportStatus(0, "Creating archive file failed.  Error: " + GlobalMethods.FormatErrorMessage(ex));
                        Email.SendErrorEmail(ex, "", this.TaskDescription + " - FileCleanup", "");
                    }
                }


                System.IO.DirectoryInfo directoryInfo;

                directoryInfo = new DirectoryInfo(this.FileExportPath);
                // EnumerateFiles lists only the top folder, so the Archive subfolder is left alone
                // here; names are compared without extension and upper-cased, so the match ignores
                // case.
                foreach (var file in directoryInfo.EnumerateFiles().OrderBy(file => file.CreationTime))
                {
                    if ((!string.IsNullOrEmpty(FileExportName) && Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(Path.GetFileNameWithoutExtension(FileExportName.ToUpper())))
                        || Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(Path.GetFileNameWithoutExtension(FileExportName.ToUpper()))
                        )
                        System.IO.File.Delete(file.FullName);

                }

                directoryInfo = new DirectoryInfo(archiveFilePath);
                // Only archived copies created at least 8 days before now are eligible for
                // deletion.
                foreach (var file in directoryInfo.EnumerateFiles().OrderBy(file => file.CreationTime).Where(file => file.CreationTime <= DateTime.Now.AddDays(-8)))
                {
                    if ((!string.IsNullOrEmpty(FileExportName) && Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(Path.GetFileNameWithoutExtension(FileExportName.ToUpper())))
                        || Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(Path.GetFileNameWithoutExtension(FileExportName.ToUpper()))
                        )
                        System.IO.File.Delete(file.FullName);

                }

            }
            catch (Exception)
            {
                ReportStatus(0, "File cleanup failed.");
            }
        }
        #endregion

       
    }
}
