/*
 * Builds a tab-separated Rakuten inventory file from a listing query, uploads it by FTP, archives
 * it locally and sends status emails. CreateExportFile drives the run. It loads the FTP settings
 * from the task parameters, queries the listings, calls WriteDataToFile and then
 * WriteFileToFtpServer, which calls ArchiveInventoryFile only after a successful upload. The
 * fields filled by PopulateFtpProperties are state shared by these steps, so they must be set
 * before the write or the upload runs. The result lands in TaskStatus: Completed only when rows
 * were found, written and uploaded and nothing threw; otherwise Failed.
 */
using LINQtoCSV;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.IO.Compression;
using VaultIntegrationProcessor.Exports.FileDefinitions;
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary;
using VaultDataLayer.Repositories;
using VaultDbModel;
using VaultIntegrationProcessor.BLL;
using System.Net;
using System.Net.Mail;

namespace VaultIntegrationProcessor.Exports.BLL
{
    internal class RakutenInventoryExport : BaseExport
    {
        #region Parameters

        /// <summary>
        /// Keys looked up in TaskParams by PopulateFtpProperties; the stored task parameters must
        /// use exactly these names.
        /// </summary>
        private const string PARAM_FTP_URL = "FtpUrl";
        private const string PARAM_FTP_USER_ID = "FtpUserId";
        private const string PARAM_FTP_PASSWORD = "FtpPassword";
        private const string PARAM_FTP_FILE_FOLDER = "FtpFileFolder";
        private const string PARAM_DEFAULT_HEADER_ROW = "DefaultHeaderRow";

        /// <summary>
        /// Per-run settings copied from TaskParams at the start of CreateExportFile;
        /// WriteDataToFile and WriteFileToFtpServer read them, so that call has to come first.
        /// </summary>
        private string ftpUrl { get; set; }
        private string ftpUserId { get; set; }
        private string ftpPassword { get; set; }
        private string ftpFileFolder { get; set; }
        private string defaultHeaderRow { get; set; }

        #endregion

        #region ------- Constructor ------

        /// <summary>
        /// Sets nothing itself; ExportTaskId, ZeroQtyExport and the task texts keep whatever values
        /// BaseExport gives them until a caller assigns them.
        /// </summary>
        public RakutenInventoryExport()
        {

        }

        /// <summary>
        /// Marks the run as scheduled, which suppresses the record-count progress message in
        /// CreateExportFile. The one description serves as both task name and task description, and
        /// the description also appears in email subjects and bodies.
        /// </summary>
        public RakutenInventoryExport(int exportTaskId, string exportDescription, bool zeroQty)
        {

            ExportTaskId = exportTaskId;
            ZeroQtyExport = zeroQty;
            TaskDescription = exportDescription;
            TaskName = exportDescription;

            ScheduledExport = true;
        }

        #endregion

        #region ------------ Methods ---------------

        /// <summary>
        /// Runs the whole export. Failures from the query, the file write, the upload or the mail
        /// send are turned into TaskStatus Failed in the finally block instead of being rethrown.
        /// </summary>
        public override void CreateExportFile()
        {
            PopulateFtpProperties();

            // The moment of this run, passed as-is to the listing query together with the task id,
            // the zero-quantity flag and a literal 0.
            DateTime modifiedSinceDate = DateTime.Now;
            bool errorOccured = false;
            List<VaultDbModel.spGetRakutenProductListings_Result> exportData;
            string sError = string.Empty;

            try
            {
                // ------------ Get Export Data -------------
                using (IntegrationRepository repo = new IntegrationRepository())
                {
                    // ToList materializes the rows before the repository is disposed, so the later
                    // steps never touch the disposed repository.
                    exportData = repo.GetRakutenProductListings(ExportTaskId, ZeroQtyExport, modifiedSinceDate, 0).ToList();
                }

                if (exportData.Any())
                {
                    ExportTotalRecords = exportData.Count();

                    // Scheduled runs, such as those made by the parameterized constructor, skip
                    // this status line.
                    if (!ScheduledExport)
                    {
                        ReportStatus(0, "Creating export file of " + ExportTotalRecords.ToString() + " records.");
                    }

                    /********************* Write data to CSV file ***********************/
                    if ((WriteDataToFile(exportData, out errorOccured, out sError) == FeedTaskStatus.Completed))
                    {
                        // Send Email
                        string subject = General.SourceApplicationName + " - " + TaskDescription + " Complete";

                        // The body is filled only after the upload result is known. A successful
                        // upload gets text only when notification addresses exist. A failed upload
                        // always gets text and marks the run as errored, so the finally block
                        // reports Failed even though the file was written.
                        StringBuilder sbEMailBody = new StringBuilder();

                        // A successful upload also archives the file and prunes old copies before
                        // returning.
                        bool fileSentToFtpServer = WriteFileToFtpServer();

                        if(fileSentToFtpServer)
                        {
                            if (!string.IsNullOrEmpty(EmailNotifications))
                            {
                                sbEMailBody.AppendLine("<font face='Tahoma' size='1'>");
                                sbEMailBody.AppendLine("The export: " + TaskDescription + " has completed.  The file was successfully written to Rakuten's server.  " + ExportTotalRecords.ToString() + " total records are on the file.<br /><br />");
                                sbEMailBody.AppendLine("File Name: " + FileExportPathAndName + "<br /><br />");
                                sbEMailBody.AppendLine("No need to do anything!  Just sit back and watch the orders roll in.");
                            }
                        }
                        else
                        {
                            sbEMailBody.AppendLine("<font face='Tahoma' size='1'>");
                            sbEMailBody.AppendLine("The export: " + TaskDescription + " has completed.  The file was NOT successfully written to Rakuten's server.  " + ExportTotalRecords.ToString() + " total records are on the file.<br /><br />");
                            sbEMailBody.AppendLine("File Name: " + FileExportPathAndName + "<br /><br />");
                            sbEMailBody.AppendLine("Contact your tech support (Jordan) for assistance!!!!");
                            errorOccured = true;

                        }


                        using MailMessage msg = new MailMessage();
                        msg.Subject = subject;
                        msg.Body = sbEMailBody.ToString();
                        msg.IsBodyHtml = true;
                        // Notification addresses are one ';'-separated string, and blank pieces
                        // are skipped, so a value ending in ';' such as "one;two;" yields two
                        // recipients.
                        string[] emails = EmailNotifications.Split(';');
                        foreach (var email in emails)
                        {
                            if (!string.IsNullOrWhiteSpace(email))
                                msg.To.Add(email);
                        }
                        msg.From = new MailAddress("VaultIntegrationProcessor@integrations.example");
                        using SmtpClient smtp = new SmtpClient();
                        // The SmtpClient is created without a host or port, so it takes them from
                        // the application's mail configuration. An exception from Send is caught
                        // below and fails the task.
                        smtp.Send(msg);
                    }
                    else
                    { errorOccured = true; }

                }
                else
                {
                    // An empty query result counts as a failure, not as a completed export with
                    // zero rows.
                    ReportStatus(0, "No records to export");
                    sError = "No records to Export";
                    errorOccured = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions not handled further down end up here, and the finally block then
                // marks the run Failed.
                ReportStatus(0, "An error occured while trying to CreateExportFile. Error: " + ex.Message);
                errorOccured = true;
            }
            finally
            {
                // An export with an error, a failed upload among them, is marked Failed and sends
                // no completion notifications.
                if (errorOccured)
                {
                    ReportStatus(0, "Error: " + sError);
                    TaskStatus = FeedTaskStatus.Failed;
                }
                else
                {
                    TaskStatus = FeedTaskStatus.Completed;
                    // Runs only on success, after the mail sent above.
                    SendExportEmailNotifications();
                }

                exportData = null;
            }
        }

        /// <summary>
        /// Writes FileExportPathAndName in three passes: the DefaultHeaderRow parameter as the
        /// first line, a tab-separated column header line, then one line per row. It does not
        /// throw: an exception returns Failed with its message in error, and Completed is returned
        /// only when every line was written.
        /// </summary>
        private FeedTaskStatus WriteDataToFile(List<VaultDbModel.spGetRakutenProductListings_Result> exportData, out bool errorOccured, out string error)
        {
            StringBuilder sbContent = null;
            errorOccured = false;
            error = null;

            FeedTaskStatus writeStatus = FeedTaskStatus.Unkown;
            string sSeparator = "\t";

            try
            {
                sbContent = new StringBuilder();
                // A null DefaultHeaderRow appends nothing, and the file then starts with an empty
                // line.
                sbContent.Append(defaultHeaderRow);
                
                // Opening without the append flag creates the file or truncates an existing one,
                // so each run starts fresh; every later write appends.
                using (TextWriter writer = new StreamWriter(FileExportPathAndName))
                {
                    writer.WriteLine(sbContent.ToString());
                }

                sbContent = new StringBuilder();
                // These fourteen header names must stay in the same order as the fields appended
                // for each row below, because the columns are matched only by position.
                sbContent.Append(CsvRakutenInventoryFile.ProductIdHeader + sSeparator);
                sbContent.Append(CsvRakutenInventoryFile.ProductIdTypeHeader + sSeparator);
                sbContent.Append(CsvRakutenInventoryFile.ItemConditionHeader + sSeparator);
                sbContent.Append(CsvRakutenInventoryFile.PriceHeader + sSeparator);
                sbContent.Append(CsvRakutenInventoryFile.MapHeader + sSeparator);
                sbContent.Append(CsvRakutenInventoryFile.MapTypeHeader + sSeparator);
                sbContent.Append(CsvRakutenInventoryFile.QuantityHeader + sSeparator);
                sbContent.Append(CsvRakutenInventoryFile.OfferExpeditedShippingHeader + sSeparator);
                sbContent.Append(CsvRakutenInventoryFile.DescriptionHeader + sSeparator);
                sbContent.Append(CsvRakutenInventoryFile.OfferTwoDayShippingHeader + sSeparator);
                sbContent.Append(CsvRakutenInventoryFile.OfferOneDayShippingHeader + sSeparator);
                sbContent.Append(CsvRakutenInventoryFile.OfferSameDayShippingHeader + sSeparator);
                sbContent.Append(CsvRakutenInventoryFile.OfferLocalDeliveryShippingRatesHeader + sSeparator);
                sbContent.Append(CsvRakutenInventoryFile.ReferenceIdHeader);

                using (TextWriter writer = new StreamWriter(FileExportPathAndName, true))
                {
                    writer.WriteLine(sbContent.ToString());
                }

                foreach (var item in exportData)
                {
                    sbContent = new StringBuilder();
                    // String fields are joined by concatenation, so a null value writes an empty
                    // cell instead of throwing.
                    sbContent.Append(item.RakutenProductId + sSeparator);
                    sbContent.Append(item.RakutenProductIdType.ToString() + sSeparator);
                    sbContent.Append(item.ItemCondition + sSeparator);
                    // ListPrice and ListQuantity are read with .Value, so a null value throws and
                    // the whole file is reported as Failed. "F2" writes no group separators, so
                    // 1234.5 becomes "1234.50".
                    sbContent.Append(item.ListPrice.Value.ToString("F2") + sSeparator);
                    // A null MAP or MAPType leaves the cell empty, which keeps every row at
                    // fourteen columns.
                    sbContent.Append((item.Map.HasValue ? item.Map.Value.ToString("F2") : "") + sSeparator);
                    sbContent.Append((item.MapType.HasValue ? item.MapType.Value.ToString() : "") + sSeparator);
                    sbContent.Append(item.ListQuantity.Value.ToString() + sSeparator);
                    sbContent.Append(item.OfferExpeditedShipping + sSeparator);
                    sbContent.Append(item.Description + sSeparator);
                    sbContent.Append(item.OfferTwoDayShipping + sSeparator);
                    sbContent.Append(item.OfferOneDayShipping + sSeparator);
                    sbContent.Append(item.OfferSameDayShipping + sSeparator);
                    sbContent.Append(item.OfferLocalDeliveryShippingRates + sSeparator);
                    // The ReferenceId column carries RakutenSku. As in the header line, the last
                    // field has no trailing tab.
                    sbContent.Append(item.RakutenSku);

                    // The file is reopened in append mode for every row, so 1,000 rows mean 1,000
                    // open-write-close cycles. An exception partway through leaves the rows
                    // already written in the file.
                    using (TextWriter writer = new StreamWriter(FileExportPathAndName, true))
                    {
                        writer.WriteLine(sbContent.ToString());
                    }

                }

            }
            catch (Exception fe)
            {
                error = "An error occured while attempting to write data to file. " + fe.Message;
                writeStatus = FeedTaskStatus.Failed;
            }

            // Unknown survives only when no exception occurred, so it becomes Completed.
            if (writeStatus == FeedTaskStatus.Unkown)
            {
                writeStatus = FeedTaskStatus.Completed;
            }

            return writeStatus;
        }

        /// <summary>
        /// Uploads the written file and returns true on success. On failure it reports the reason,
        /// sends an error email, sets TaskStatus to Failed and returns false. ArchiveInventoryFile
        /// handles its own errors, so it cannot change the returned value.
        /// </summary>
        private bool WriteFileToFtpServer()
        {
            bool success = true;
            FtpWebRequest request = null;

            bool submitFtpSuccess = true;

            ReportStatus(0, "Write file " + FileExportPathAndName + " to to FTP server: " + ftpUrl);

            try
            {
                string uri = "ftp://" + ftpUrl + ftpFileFolder + FileExportFullName;
                request = (FtpWebRequest)WebRequest.Create(uri);
                request.UseBinary = true;
                // Active mode: the server opens the data connection back to this machine.
                request.UsePassive = false;
                request.KeepAlive = true;
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(ftpUserId, ftpPassword);
                // The file written above is read back as text, and its UTF-8 bytes are both the
                // upload body and the ContentLength.
                StreamReader reader = new StreamReader(FileExportPathAndName);
                byte[] fileContents = Encoding.UTF8.GetBytes(reader.ReadToEnd());
                reader.Close();
                request.ContentLength = fileContents.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(fileContents, 0, fileContents.Length);
                requestStream.Close();
                // FtpWebRequest raises a WebException when the server replies with an error, so a
                // rejected upload lands in the catch below.
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                FtpStatusCode status = response.StatusCode;
                response.Close();

            }
            catch (Exception ex)
            {
                ReportStatus(0, "Unable to write file to FTP server.  " + (ex.InnerException != null ? ex.InnerException.ToString() : ex.Message));
                Email.SendErrorEmail(ex, General.SourceApplicationName, "RakutenInventoryExport.WriteFileToFtpServer", "An error occured while attempting to write file to server.  FileName: " + FileExportPathAndName);
                TaskStatus = FeedTaskStatus.Failed;
                submitFtpSuccess = false;
                success = false;
            }
            finally
            {

                // Archiving and pruning happen only after a successful upload. After a failed
                // upload the export file stays in place until the next write truncates it.
                if (submitFtpSuccess)
                {
                    ArchiveInventoryFile();
                }

                request = null;
            }

            return success;
        }

        /// <summary>
        /// Copies the export file into an Archive subfolder of FileExportPath. It then deletes
        /// matching files from the export folder and matching archive copies that have aged out.
        /// Errors are reported and emailed but never rethrown.
        /// </summary>
        public void ArchiveInventoryFile()
        {

            // Create archive filename by copying the export file to the archive folder
            string archiveFolder = FileExportPath + "Archive/";
            // FileExportPath is concatenated directly, so it must end with a separator: "out/" and
            // "f.txt" give "out/Archive/f.txt".
            string archiveFileNamePath = FileExportPath + "Archive/" + FileExportFullName;
            string sourceFileNamePath = FileExportPathAndName;

            try
            {
                ReportStatus(0, "Cleaning up files.");

                // Create the archive folder if it doesn't exist
                if (!Directory.Exists(archiveFolder)) Directory.CreateDirectory(archiveFolder);

                // If a new file was not generated due to no inventory updates required, no need to create archive file
                if (TaskStatus != FeedTaskStatus.FailedNoNewFile)
                {
                    try
                    {
                        // An existing archive file with the same name is overwritten.
                        System.IO.File.Copy(sourceFileNamePath, archiveFileNamePath, true);
                        ReportStatus(0, "Archived file : " + archiveFileNamePath);

                    }
                    catch (Exception fe)
                    {
                        ReportStatus(0, "Creating archive file failed.  Error: " + GlobalMethods.FormatErrorMessage(fe));

                        Email.SendErrorEmail(fe, General.SourceApplicationName, TaskDescription + " - ArchiveInventoryFile", "");
                        // The export file is kept when it has no archive copy.
                        return;
                    }
                }

                // Delete older export files

                DirectoryInfo fileExportDirectory = new DirectoryInfo(FileExportPath);
                // A file in the export folder is deleted when its name, without extension and
                // upper-cased, contains the upper-cased stem of FileExportName. With
                // FileExportName "Stock.txt", both "Stock.txt" and "Stock_old.csv" go while
                // "Other.txt" stays, so the just-archived export is removed too.
                var files = from file in fileExportDirectory.EnumerateFiles()
                            orderby file.CreationTime
                            select file;

                foreach (FileInfo file in files)
                {
                    if (((!string.IsNullOrEmpty(FileExportName)) && System.IO.Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(System.IO.Path.GetFileNameWithoutExtension(FileExportName.ToUpper()))))
                    {
                        System.IO.File.Delete(file.FullName);
                    }
                    else if (System.IO.Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(System.IO.Path.GetFileNameWithoutExtension(FileExportName.ToUpper())))
                    {
                        System.IO.File.Delete(file.FullName);
                    }
                }

                // Delete archive files that are older than 1 week
                DirectoryInfo fileArchiveDirectory = new DirectoryInfo(archiveFolder);
                // Find the archive files older than 7 days and delete them
                var filesArchive = from file in fileArchiveDirectory.EnumerateFiles()
                                   orderby file.CreationTime
                                   where file.CreationTime <= DateTime.Now.AddDays(-8)
                                   select file;

                // An archive file is deleted only when it matches the same stem and was created at
                // least eight days before now, through AddDays(-8). A matching copy made nine days
                // ago goes; one made seven days ago stays.
                foreach (var file in filesArchive)
                {
                    if (((!string.IsNullOrEmpty(FileExportName)) && System.IO.Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(System.IO.Path.GetFileNameWithoutExtension(FileExportName.ToUpper()))))
                    {
                        System.IO.File.Delete(file.FullName);
                    }
                    else if (System.IO.Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(System.IO.Path.GetFileNameWithoutExtension(FileExportName.ToUpper())))
                    {
                        System.IO.File.Delete(file.FullName);
                    }

                }

            }
            catch (Exception ex)
            {
                // Errors from creating the folder, listing it or deleting files end here. They are
                // not rethrown, so WriteFileToFtpServer still returns true after a good upload.
                ReportStatus(0, "File cleanup failed.");
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, General.SourceApplicationName, TaskDescription + " - ArchiveInventoryFile", "");

            }


        }


        /// <summary>
        /// Each setting is the Value of the first TaskParams entry whose Key equals the matching
        /// PARAM_ constant. The lookup runs at the start of every CreateExportFile, so changed
        /// parameters take effect on the next run.
        /// </summary>
        private void PopulateFtpProperties()
        {

            ftpUrl = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_FTP_URL)).Value;
            ftpUserId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_FTP_USER_ID)).Value;
            ftpPassword = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_FTP_PASSWORD)).Value;
            ftpFileFolder = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_FTP_FILE_FOLDER)).Value;
            defaultHeaderRow = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_DEFAULT_HEADER_ROW)).Value;
        }


        #endregion

    }
}
