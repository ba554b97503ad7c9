/*
 * Exports Rakuten shipment tracking and closes orders that are fully shipped. CreateExportFile
 * loads the FTP settings from the task parameters, runs a stored procedure for the tracking rows,
 * writes them as a delimited file and uploads that file by FTP. A successful upload archives the
 * file and prunes old copies. Only after the upload succeeds are the shipped quantities summed per
 * receipt and compared with each order's ordered quantities, and matching orders are marked
 * Complete. The finally block sets the task status from the upload result and mails a warning when
 * records existed but the upload failed.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

using VaultDataLayer.Models;
using VaultIntegrationProcessor.Exports.FileDefinitions;
using Calvino.IntegrationLibrary;
using   Calvino.EnterpriseLibrary;
using VaultDbModel;
using VaultIntegrationProcessor.BLL;
using System.Net.Mail;
namespace VaultIntegrationProcessor.Exports.BLL
{
    #region RakutenTrackingExport

    internal class RakutenTrackingExport : BaseExport
    {
        /// <summary>
        /// These are the keys that PopulateFtpProperties looks up in TaskParams; the lookup uses
        /// string Equals, so the case must match exactly.
        /// </summary>
        private const string PARAM_FTP_URL = "FtpUrl";
        private const string PARAM_FTP_USER_ID = "FtpUserId";
        private const string PARAM_FTP_PASSWORD = "FtpPassword";
        private const string PARAM_FTP_FILE_FOLDER = "FtpFileFolder";

        /// <summary>
        /// Filled by PopulateFtpProperties at the start of CreateExportFile and read only by
        /// WriteFileToFtpServer, so an upload depends on that call having run first.
        /// </summary>
        private string ftpUrl { get; set; }
        private string ftpUserId { get; set; }
        private string ftpPassword { get; set; }
        private string ftpFileFolder { get; set; }

        #region constructor

        public RakutenTrackingExport()
        { }

        /// <summary>
        /// Setting ScheduledExport to true suppresses the record-count status message in
        /// CreateExportFile.
        /// </summary>
        public RakutenTrackingExport(int exportTaskId, string exportDescription)
        {
            this.ExportTaskId = exportTaskId;
            this.TaskDescription = exportDescription;
            this.TaskName = exportDescription;
            this.ScheduledExport = true;
        }
        #endregion


        public override void CreateExportFile()
        {
            // Runs outside the try block, so a failure while reading the parameters propagates to
            // the caller without setting TaskStatus.
            PopulateFtpProperties();

            List<spGetRakutenOrderTrackingExportData_Result> records = new List<spGetRakutenOrderTrackingExportData_Result>();
            StringBuilder contents = new StringBuilder();
            bool isError = false;
            // Stays false unless the upload succeeds. It gates the order updates and decides
            // between Completed and Failed in the finally block.
            bool sentOk = false;
            string errMessage = string.Empty;

            try
            {
                using (VaultDbContext entity = new VaultDbContext())
                {
                    ((IObjectContextAdapter)entity).ObjectContext.CommandTimeout = 1200;
                    records = entity.spGetRakutenOrderTrackingExportData(this.ExportTaskId).ToList();
                }

                this.ExportTotalRecords = records.Count();

                // An empty result writes no file and uploads nothing. It reports a status line,
                // and because ExportTotalRecords is zero, the finally block marks the task
                // Completed and sends no mail.
                if (records.Any())
                {
                    if (!this.ScheduledExport) { this.ReportStatus(0, "Creating export file of " + this.ExportTotalRecords.ToString() + " records."); }

                    string sep = CsvRakutenTrackingFile.FileDescription.SeparatorChar.ToString();
                    contents.Append(CsvRakutenTrackingFile.ReceiptIdHeader + sep);
                    contents.Append(CsvRakutenTrackingFile.ReceiptItemIdHeader + sep);
                    contents.Append(CsvRakutenTrackingFile.QuantityHeader + sep);
                    contents.Append(CsvRakutenTrackingFile.TrackingTypeHeader + sep);
                    contents.Append(CsvRakutenTrackingFile.TrackingNumberHeader + sep);
                    contents.Append(CsvRakutenTrackingFile.ShipDateHeader);
                    contents.AppendLine();

                    foreach (spGetRakutenOrderTrackingExportData_Result record in records)
                    {
                        //add detail
                        contents.Append(record.ReceiptId + sep);
                        contents.Append(record.OrderItemId.ToString() + sep);
                        contents.Append(record.QtyShipped.ToString() + sep);
                        contents.Append(record.TrackingType.ToString() + sep);
                        contents.Append(record.TrackingNo.ToString() + sep);
                        // The ship date uses the current culture's short date format. A row with a
                        // null ShipDate throws at .Value before any file is written, and the outer
                        // catch turns that into a Failed task.
                        contents.Append(record.ShipDate.Value.ToShortDateString());
                        contents.AppendLine();
                    }
                    // fileWritten is set only after Write returns inside the using block, so an
                    // exception while writing skips the upload and goes straight to the outer
                    // catch.
                    bool fileWritten = false;
                    //Write the File.
                    using (StreamWriter outfile = new StreamWriter(this.FileExportPathAndName))
                    {
                        outfile.Write(contents.ToString());
                        fileWritten = true;
                    }

                    if (fileWritten)
                    {
                        // The order updates below run only when the upload succeeded, so no
                        // order is marked Complete before the marketplace has the file.
                        sentOk = WriteFileToFtpServer();
                    }

                    // Tracking rows are grouped by receipt and their shipped quantities are
                    // summed. For example, rows for one receipt with QtyShipped 1 and 2 give
                    // TotalQtyShipped 3. A null QtyShipped throws here, and the grouping runs
                    // whether or not the upload succeeded.
                    var shippingDetails = records.GroupBy(d => new { d.ReceiptId })
                                                 .Select(g => new { RakutenOrderId = g.Key.ReceiptId, TotalQtyShipped = g.Sum(d => d.QtyShipped.Value) })
                                                 .ToList();
                    // This if has no braces, so it governs the entire foreach loop below.
                    if (sentOk)
                    foreach(var receipt in shippingDetails)
                    {
                        RakutenOrder order =null;
                        // Each read and each save uses its own short-lived repository. A null
                        // order is skipped without any status message.
                        using (OrderRepository or = new OrderRepository())
                        {
                            order = or.GetRakutenOrder(receipt.RakutenOrderId);
                        }


                        if(order!=null)
                        {
                            // An order is completed only when the shipped total from this run's
                            // rows equals the sum of all its line quantities. For example, 3
                            // shipped against lines of 2 and 1 marks it Complete, while 2 shipped
                            // against the same lines only logs both totals. A line with a null
                            // Quantity throws, which ends the loop and sends the run to the outer
                            // catch.
                            int totalItemsOrdered = order.RakutenOrderLines.Sum(l => l.Quantity.Value);
                            if (receipt.TotalQtyShipped == totalItemsOrdered)
                            {
                                order.OrderStatus = "Complete";
                                order.ModifyDate = DateTime.Now;

                                order.ObjectState = VaultDbModel.ObjectState.Modified;

                                // A failed save is caught per order: it is reported and emailed,
                                // the loop continues with the next receipt, and the task status is
                                // left unchanged.
                                try
                                {
                                    using (OrderRepository or = new OrderRepository())
                                    {
                                        or.InsertOrUpdateRakutenOrder(order);
                                    }
            
                                
                                }
                                catch (Exception ex)
                                {
                                    ReportStatus(0, "An error occured trying to save update to Rakuten Order " + order.RakutenOrderId);
                                    Email.SendErrorEmail(ex, General.SourceApplicationName, this.TaskDescription + " - CreateExportFile", "An error occurred while saving updates to Rakuten Order " + order.RakutenOrderId);

                                }


                                
                            }
                            else
                            {
                                ReportStatus(0, "Rakuten Order " + order.RakutenOrderId + " - TotalQtyOrdered: " + totalItemsOrdered + "  TotalQtyShipped: " + receipt.TotalQtyShipped);
                            }

                        

                        }


                    }

                }
                else
                {
                    ReportStatus(0, "No tracking to export.");
                }

            }
            catch (Exception ex)
            {
                // Any exception not caught further in, from the query through the order loop,
                // lands here. The error is emailed, and its formatted message is kept for the
                // finally block.
                Email.SendErrorEmail(ex, General.SourceApplicationName, this.TaskDescription + " - CreateExportFile", "An error occurred while processing the file.");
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
                    // A file that was written but not uploaded leaves the run Failed.
                    this.TaskStatus = (sentOk || this.ExportTotalRecords == 0) ? FeedTaskStatus.Completed : FeedTaskStatus.Failed;

                    // The warning mail below is sent only when the upload did not succeed and
                    // ExportTotalRecords is above zero. A successful upload sends no notification from
                    // here.
                    if (this.ExportTotalRecords > 0)
                    {
                        //send notifications
                        string emailSubject = "VaultIntegrationProcessor - " + TaskDescription + " Complete";
                        // The body is HTML, matching IsBodyHtml set below, and states the task,
                        // the record count and the local file path.
                        StringBuilder message = new StringBuilder();
                        if (ExportTotalRecords > 0)
                        {
                            if(!sentOk)
                            {
                            
                            message.AppendLine("<font face='Tahoma' size='1'>");
                            message.AppendLine("The export: " + this.TaskDescription + " has completed.  The file was NOT successfully written to Rakuten's server.  " + this.ExportTotalRecords.ToString() + " total records are on the file.<br /><br />");
                            message.AppendLine("File Name: " + this.FileExportPathAndName + "<br /><br />");
                            message.AppendLine("Contact your tech support (Jordan) for assistance!!!!");

                            

                            using MailMessage MyMail = new MailMessage();

                            MyMail.Subject = emailSubject;
                            MyMail.Body = message.ToString();
                            MyMail.IsBodyHtml = true;
                            // Recipients are taken from a semicolon-separated list. An empty
                            // entry, for example from a trailing semicolon, is skipped.
                            string[] addresses = this.EmailNotifications.Split(';');
                            foreach (string addy in addresses)
                            {
                                if (!string.IsNullOrWhiteSpace(addy))
                                    MyMail.To.Add(addy);
                            }


                            MyMail.From = new MailAddress("VaultIntegrationProcessor@integration.example");
                            using SmtpClient SmtpMail = new SmtpClient();

                            // The client is created without arguments, so the host and port come
                            // from the application's SMTP configuration.
                            SmtpMail.Send(MyMail);
                            }
               

                        }
                    }
                

                }





                //perform explicit cleanup
                records = null;
                contents = null;
            }
        }


        private bool WriteFileToFtpServer()
        {
            FtpWebRequest ftpClient = null;
            bool ok = true;
            this.ReportStatus(0, "Write file " + FileExportPathAndName + " to to FTP server: " + ftpUrl);

            try
            {
                //Create FtpWebRequest object
                string url = "ftp://" + ftpUrl + ftpFileFolder + FileExportFullName;
                ftpClient = (FtpWebRequest)FtpWebRequest.Create(url);
                ftpClient.UseBinary = true;
                // Active mode is used, so the server opens the data connection back to this
                // machine.
                ftpClient.UsePassive = false;
                ftpClient.KeepAlive = true;
                ftpClient.Method = WebRequestMethods.Ftp.UploadFile;
                ftpClient.Credentials = new NetworkCredential(ftpUserId, ftpPassword);

                //Load  Content of file to be uploaded
                StreamReader sourceStream = new StreamReader(FileExportPathAndName);
                // The written file is read back as text and re-encoded as UTF-8, and ContentLength
                // is set to that byte count before the request stream is opened.
                byte[] fileContents = System.Text.Encoding.UTF8.GetBytes(sourceStream.ReadToEnd());
                sourceStream.Close();
                ftpClient.ContentLength = fileContents.Length;

                //Upload file
                Stream requestStream = ftpClient.GetRequestStream();
                requestStream.Write(fileContents, 0, fileContents.Length);
                requestStream.Close();
                // GetResponse completes the transfer. A rejected upload or a network error throws
                // and is caught below, which sets ok to false.
                FtpWebResponse response = (FtpWebResponse)ftpClient.GetResponse();

                //Check Response
                FtpStatusCode statusCode = response.StatusCode;
                response.Close();

            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, General.SourceApplicationName, "RakutenOrderTrackingExport.WriteFileToFtpServer",
                    "An error occured while attempting to write file to server.  FileName: " + this.FileExportPathAndName);
                // The finally block of CreateExportFile sets the status again from the returned
                // value, which is false on this path.
                this.TaskStatus = FeedTaskStatus.Failed;
                ok = false;
            }
            finally
            {
                if (ok)
                {
                    // Archiving and cleanup run only after a successful upload, so a file that was
                    // not sent stays in the export folder.
                    this.ArchiveTrackingFile();
                }

                ftpClient = null;
            }
            return ok;
        }

        /// <summary>
        /// Copies the export file into an Archive subfolder of FileExportPath, then deletes
        /// matching files from the export folder and archive copies older than eight days. The
        /// paths are built by concatenation, so FileExportPath must end with a directory separator.
        /// A failure outside the copy is reported and emailed but not rethrown.
        /// </summary>
        public void ArchiveTrackingFile()
        {
            string archivePath = this.FileExportPath + "Archive/";
            string archiveFileNameWithPath = this.FileExportPath + "Archive/" + FileExportFullName;
            string sourceFile = this.FileExportPathAndName;
            try
            {

                this.ReportStatus(0, "Cleaning up files.");

                //****************File Archiving**************************
                if (!Directory.Exists(archivePath)) { Directory.CreateDirectory(archivePath); }

                // A task already marked FailedNoNewFile skips the copy but still runs the cleanup
                // below.
                if (this.TaskStatus != FeedTaskStatus.FailedNoNewFile)
                {
                    try
                    {

                        File.Copy(sourceFile, archiveFileNameWithPath, true);
                        this.ReportStatus(0, "Archived file : " + archiveFileNameWithPath);
                    }
                    catch (Exception ex)
                    {
                        this.ReportStatus(0, "Creating archive file failed.  Error: " + GlobalMethods.FormatErrorMessage(ex));
                        Email.SendErrorEmail(ex, General.SourceApplicationName, this.TaskDescription + " - ArchiveOrderTrackingFile", "");
                        // The export file is kept when it has no archive copy.
                        return;
                    }
                }

                //****************File Cleanup**************************
                DirectoryInfo currentDirInfo = new DirectoryInfo(this.FileExportPath);
                // A file is deleted when its upper-cased name without extension contains the
                // export name without extension, also upper-cased. Matching is therefore
                // case-insensitive and by substring: for export name track.csv, both TRACK.csv and
                // old_track_1.txt match.
                var filesToDelete = currentDirInfo.EnumerateFiles()
                                     .OrderBy(file => file.CreationTime);
                foreach (FileInfo file in filesToDelete)
                {
                    if ((!string.IsNullOrEmpty(this.FileExportName) && Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(Path.GetFileNameWithoutExtension(this.FileExportName.ToUpper()))) ||
                        Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(Path.GetFileNameWithoutExtension(this.FileExportName.ToUpper())))
                    {
                           File.Delete(file.FullName);
                    }
                }

                DirectoryInfo archiveDirInfo = new DirectoryInfo(archivePath);
                // Archive files are pruned by creation time under the same name match. A copy
                // created nine days ago is deleted, while one created seven days ago is kept.
                var archiveFilesToDelete = archiveDirInfo.EnumerateFiles()
                                     .OrderBy(file => file.CreationTime)
                                     .Where(file => file.CreationTime <= DateTime.Now.AddDays(-8));
                foreach (FileInfo file in archiveFilesToDelete)
                {
                    if ((!string.IsNullOrEmpty(this.FileExportName) && Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(Path.GetFileNameWithoutExtension(this.FileExportName.ToUpper()))) ||
                        Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(Path.GetFileNameWithoutExtension(this.FileExportName.ToUpper())))
                    {
                        File.Delete(file.FullName);
                    }
                }
            }
            catch (Exception ex)
            {
                this.ReportStatus(0, "File cleanup failed.");
                Email.SendErrorEmail(ex, General.SourceApplicationName, this.TaskDescription + " - ArchiveOrderTrackingFile", "");
            }
        }

        /// <summary>
        /// Each FTP setting is read as the value of the first task parameter with that exact key.
        /// </summary>
        private void PopulateFtpProperties()
        {
            ftpUrl = TaskParams.Where(p => p.Key.Equals(PARAM_FTP_URL)).FirstOrDefault().Value;
            ftpUserId = TaskParams.Where(p => p.Key.Equals(PARAM_FTP_USER_ID)).FirstOrDefault().Value;
            ftpPassword = TaskParams.Where(p => p.Key.Equals(PARAM_FTP_PASSWORD)).FirstOrDefault().Value;
            ftpFileFolder = TaskParams.Where(p => p.Key.Equals(PARAM_FTP_FILE_FOLDER)).FirstOrDefault().Value;
        }
    }
    #endregion
}
