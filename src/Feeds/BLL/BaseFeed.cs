/*
 * Locates one vendor feed file, prepares it for parsing and tidies up afterwards, and gives
 * concrete feeds helpers that copy file values onto database entities. FileIsReadyToBeProcessed is
 * the entry point. It reads the task parameters, then either downloads the file from FTP when the
 * server timestamp is newer than the stored run date or uses a file already in the intake folder.
 * It unzips when needed and sets FileCsvFullPath to the file to parse. The path and name
 * properties stay empty until that call has run, and FileCleanup and the file-name properties
 * depend on them. TaskLastRunFileDate, TaskStatus, RetryTask and RetryAttempts are shared with the
 * base worker and are written along the way. The Set* helpers compare each field, write only the
 * ones that differ, and stamp ModifyDate with the run start time.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using VaultIntegrationProcessor.BLL;
using Ionic.Zip;
using LINQtoCSV;
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary;
using VaultDbModel;

namespace VaultIntegrationProcessor.Feeds.BLL
{
    /// <summary>
    /// Concrete feeds derive from this and supply ProcessFile; everything else here is shared file
    /// handling and entity-update logic.
    /// </summary>
    public abstract class BaseFeed : BaseWorker
    {
        /// <summary>
        /// Outcome of GetFile and its download and extract steps. None means no step produced a
        /// result, for example a non-FTP task that has neither a zip name nor a local file name.
        /// </summary>
        private enum FeedFileResult
        {
            None,
            Error,
            Success,
            NoNewFile
        }
        /// <summary>
        /// Keys looked up in TaskParams with string.Equals, so they must match the stored keys
        /// exactly, including case.
        /// </summary>
        private const string PARAM_FTP_URL = "FtpUrl";
        private const string PARAM_FTP_USER_ID = "FtpUserId";
        private const string PARAM_FTP_PASSWORD = "FtpPassword";
        private const string PARAM_FTP_FILE_NAME = "FtpFileName";
        private const string PARAM_FTP_FILE_PATH = "FtpFileFolder";
        private const string PARAM_LOCAL_FILE_PATH = "LocalFilePath";
        private const string PARAM_LOCAL_FILE_NAME = "LocalFileName";
        private const string PARAM_LOCAL_FILE_NAME_ZIP = "LocalFileNameZip";

        public int TotalRecords;
        public int TotalErrors;
        public int ProgressMessage = 0;
        /// <summary>
        /// Category rows for this vendor, loaded on the first GetCategoryDescription call and
        /// reused for the rest of this instance's life.
        /// </summary>
        private List<VendorProductCategory> vendorProductCategories;

        //CSV file io variables
        public CsvContext FileCsvContext = new CsvContext();
        /// <summary>
        /// Set by FileIsReadyToBeProcessed to the file that should be parsed. This is either the
        /// located file itself or a .txt copy of it. FileBulkImportFullPath is built from it.
        /// </summary>
        public string FileCsvFullPath = string.Empty;
        public CsvContext ErrorFileCsvContext = new CsvContext();
        public CsvFileDescription FileCsvDescription;
        /// <summary>
        /// Parse step that each concrete feed supplies; nothing in this class calls it.
        /// </summary>
        public abstract void ProcessFile();


        //Processing file variables
        private string ftpUrl = string.Empty;
        /// <summary>
        /// Read-only views of the fields filled by PopulateFeedProperties; each is an empty string
        /// until that has run.
        /// </summary>
        public string FtpUrl { get { return ftpUrl; } }
        private string ftpUserId = string.Empty;
        public string FtpUserId { get { return ftpUserId; } }
        private string ftpPassword = string.Empty;
        public string FtpPassword { get { return ftpPassword; } }
        private string ftpFileName = string.Empty;
        public string FtpFileName { get { return ftpFileName; } }
        private string ftpFilePath = string.Empty;
        public string FtpFilePath { get { return ftpFilePath; } }
        private string localFilePath = string.Empty;
        public string LocalFilePath { get { return localFilePath; } }
        private string localFileName = string.Empty;
        public string LocalFileName { get { return localFileName; } }
        private string localFileNameZip = string.Empty;
        public string LocalFileNameZip { get { return localFileNameZip; } }
        /// <summary>
        /// These alias base-worker values. FileProcessDate is the run start time, so every
        /// ModifyDate and every timestamped archive or error name written in one run shares the
        /// same instant.
        /// </summary>
        public DateTime? LastFileDate { get { return TaskLastRunFileDate; } }
        public DateTime FileProcessDate { get { return RunStartTime; } }
        public int FeedVendorId { get { return TaskVendorId; } }

        public BaseFeed()
        {
            // Sets a process-wide static on the integration library; each new feed writes the same
            // value again.
            Calvino.IntegrationLibrary.General.SourceApplicationName = "VendorProcessor";
        }

        /// <summary>
        /// FTP Information is stored in the database task params (key/values tuples)
        /// </summary>
        /// <returns></returns>
        private void PopulateFeedProperties()
        {
            // FTP tasks read the five FTP parameters and derive the local name from the FTP name.
            // Local tasks read the local file name and an optional zip name instead. Both kinds
            // then read the local folder and make sure it and its Errors subfolder exist.
            if (TaskIsFtp)
            {
                ftpUrl = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_FTP_URL)).Value;
                ftpUserId = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_FTP_USER_ID)).Value;
                ftpPassword = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_FTP_PASSWORD)).Value;
                ftpFileName = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_FTP_FILE_NAME)).Value;
                ftpFilePath = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_FTP_FILE_PATH)).Value;
                // For example, FTP name "INV.ZIP" gives local name "INV.TXT", which is the name
                // used later for archiving, cleanup and error files.
                localFileName = FormatLocalFileName(ftpFileName);
            }else
            {
                localFileName = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_LOCAL_FILE_NAME)).Value;
                localFileNameZip = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_LOCAL_FILE_NAME_ZIP)).Value;
            }

            // Other members join this value directly to file names (LocalFilePath + FtpFileName),
            // so the parameter must already end in a separator. For example, "C:\feeds\" plus
            // "INV.ZIP" gives the expected path.
            localFilePath = TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_LOCAL_FILE_PATH)).Value;

            if (!Directory.Exists(localFilePath))
                Directory.CreateDirectory(localFilePath);

            // ErrorFullFilePath is LocalFilePath plus "Errors/", so it can only be created after
            // localFilePath is set.
            if (!Directory.Exists(ErrorFullFilePath))
                Directory.CreateDirectory(ErrorFullFilePath);
        }

        /// <summary>
        /// The match is case-sensitive: "inv.zip" comes back unchanged. Replace swaps every
        /// occurrence of ".ZIP" in the name, not just the one at the end.
        /// </summary>
        private string FormatLocalFileName(string ftpFileName)
        {
            if (ftpFileName.Contains(".ZIP"))
                return ftpFileName.Replace(".ZIP", ".TXT");

            return ftpFileName;
        }

        private bool FtpCredentialsExist
        {
            get
            {
                if (ftpUrl == null || ftpUserId == null || ftpPassword == null || ftpFileName == null || ftpFilePath == null || 
                    localFilePath == null || localFileName == null)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Attempts to download the file from the FTP server and store it the configured local path.  
        /// </summary>
        /// <returns></returns>
        public bool FileIsReadyToBeProcessed()
        {
            //first populate feed specific properties
            PopulateFeedProperties();

            // Only the base name matters here: the folder scan below compares names without their
            // extension.
            string fileName = string.Empty;

            //if this is an FTP file then the csv file will be named after the ftp file.
            //otherwise it will be the file name from the params.
            if (TaskIsFtp)
                fileName = FtpFileName;
            else
                fileName = LocalFileName;

            // Downloads or extracts as needed; the switch below turns the outcome into task status
            // and retry flags.
            var feedFileResult = GetFile();

            switch (feedFileResult)
            {
                // Success means the file, or the files extracted from it, should now be in
                // LocalFilePath.
                case FeedFileResult.Success:
                    //the file was downloaded to the local directory
                    //find the file locally now and assure it is ready
                    //for processing.
                    
                    //add a trailing slash if not there.
                    var localPath = LocalFilePath;
                    // The trailing separator is only used to build the "Cannot find file" message
                    // text.
                    if (!localPath.EndsWith("\\"))
                    {
                        localPath = localPath + "\\";
                    }
                    
                    //now find the file and process.
                    var dir = new DirectoryInfo(localPath);
                    // Oldest files come first, so when several files match, the earliest-created
                    // usable one is picked.
                    var files = dir.EnumerateFiles().OrderBy(file => file.CreationTime);
                    
                    foreach (var file in files)
                    {
                        // The comparison ignores case and extension, so "INV.ZIP" matches
                        // "inv.txt". Any file whose base name contains the fixed export marker
                        // also matches, whatever the configured name.
                        if (Path.GetFileNameWithoutExtension(fileName.ToUpper()) == Path.GetFileNameWithoutExtension(file.Name.ToUpper()) || Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains("FUZEDATAEXPORT"))
                        {
                            // Zip files are skipped; after extraction, their contents are the
                            // candidates.
                            if (Path.GetExtension(file.Name.ToUpper()) != ".ZIP")
                            {
                                //for some reason the vendors files are sending the files as text,
                                //but the libraries we are using only support CSV.  So we need to change
                                //the file extension to CSV in order to process it.
                                if(Path.GetExtension(file.Name.ToUpper()) == ".TXT" || Path.GetExtension(file.Name.ToUpper()) == ".CSV" ||
                                   Path.GetExtension(file.Name.ToUpper()) == string.Empty)
                                {
                                    FileCsvFullPath = file.FullName;
                                    // FTP tasks have already passed the timestamp check in
                                    // DownloadFileFromFtpServer, so only local tasks are checked
                                    // for newness here.
                                    if (!TaskIsFtp)
                                    {
                                        // For local tasks the file counts as new only when local
                                        // files are forced, no run date is stored yet, or its last
                                        // write time is later than the stored run date. On a new
                                        // file that date becomes the stored run date.
                                        if (UseLocalFiles || !TaskLastRunFileDate.HasValue || TaskLastRunFileDate < file.LastWriteTime)
                                        {
                                            TaskLastRunFileDate = file.LastWriteTime;
                                            // When the match came through the export marker,
                                            // localFileName is replaced with the real name so that
                                            // archiving and cleanup target that file.
                                            if (file.Name.ToUpper().Contains("FUZEDATAEXPORT"))
                                                localFileName = file.Name;
                                            return true;
                                        }
                                        //file wasn't new
                                        else
                                        {
                                            TaskStatus = FeedTaskStatus.FailedNoNewFile;
                                            ReportStatus(0, "No new file exists.");
                                            return false;
                                        }
                                    }
                                    // FTP task: the download already proved the file is new.
                                    return true;
                                }else
                                {
                                    //create a txt file version of the file to process becuase
                                    //our Csv libraries don't much like non-csv file extensions.
                                    var existingFile = file.FullName;
                                    // For example, "INV.DAT" is copied to "INV.txt" in the same
                                    // folder, and FileCsvFullPath points at the copy. File.Copy
                                    // without overwrite throws when that .txt already exists,
                                    // which lands in the catch below.
                                    var newFile = file.DirectoryName + '\\' + Path.GetFileNameWithoutExtension(file.Name) + ".txt";
                                    try
                                    {
                                        File.Copy(existingFile, newFile);
                                        FileCsvFullPath = newFile;
                                        if (!TaskIsFtp)
                                        {
                                            // Here the run date is taken from the creation time,
                                            // with no newness comparison, unlike the branch above,
                                            // which uses the last write time.
                                            TaskLastRunFileDate = file.CreationTime;
                                        }
                                        return true;
                                    }
                                    catch (Exception ex)
                                    {
                                        // A copy failure marks the task Failed but does not set
                                        // RetryTask or touch RetryAttempts.
                                        ReportStatus(0, "Unable to copy from from " + file.FullName + " to " + Path.GetFileNameWithoutExtension(file.FullName) + ".txt for processing");
                                        Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - FileIsReadyToBeProcessed", "Unable to copy from from " + file.FullName + " to " + Path.GetFileNameWithoutExtension(file.FullName) + ".txt for processing.");
                                        TaskStatus = FeedTaskStatus.Failed;
                                        return false;
                                    }
                                }

                            }

                        }
                    }

                    //we're here because we never found the file.
                    ReportStatus(0, "Cannot find file: " + localPath + fileCsvName);
                    Email.SendErrorEmail("VendorProcessor", TaskDescription + " - FileIsReadyToBeProcessed", "Cannot find file: " + localPath + fileCsvName);

                    //either no new file or error.  Schedule to try again.
                    TaskStatus = FeedTaskStatus.Failed;
                    // No matching file in the folder: the task is marked Failed and flagged for
                    // retry, and the attempt counter goes up by one.
                    RetryTask = true;
                    RetryAttempts++;
                    ReportStatus(0, "Failed.  Flag to Retry Task.  Retry Attempt = " + RetryAttempts);
                    return false;

                // NoNewFile only comes from the FTP timestamp check. The FailedNoNewFile status
                // also makes FileCleanup skip archiving.
                case FeedFileResult.NoNewFile:

                    TaskStatus = FeedTaskStatus.FailedNoNewFile;
                    RetryTask = true;
                    RetryAttempts++;
                    ReportStatus(0, "No new File.  Flag to Retry Task.  Retry Attempt = " + RetryAttempts);
                    return false;
                    
                // This covers Error from download or extraction, and None from a local task with
                // neither a zip name nor a file name.
                default:
                        TaskStatus = FeedTaskStatus.Failed;
                        RetryTask = true;
                        RetryAttempts++;
                        ReportStatus(0, "Can't process file for some reason.  Flag to Retry Task.  Retry Attempt = " + RetryAttempts);
                        return false;
            }
        }
        
        /// <summary>
        /// Assumes if the file is a zip file that you have already extracted all of them to a folder and
        /// the path is correct
        /// </summary>
        public void FileCleanup()
        {
            // Archives the processed file, deletes the working files from the intake folder, then
            // prunes old archives. Any exception outside the archive copy stops the remaining
            // deletes and is only reported and emailed.
            try
            {
                ReportStatus(0, "Cleaning up files.");
                
                //one time creation so we don't error out
                if (!Directory.Exists(archiveFilePath))
                    Directory.CreateDirectory(archiveFilePath);
              
                //don't update csv archive file
                if (TaskStatus != FeedTaskStatus.FailedNoNewFile)
                {
                    //save to archive file.
                    try
                    {
                        // For example, "C:\feeds\INV.TXT" is copied to
                        // "C:\feeds\Archive/INV_<yyyyMMddHHmmss>.TXT", overwriting any earlier
                        // copy. A failure here is reported, and cleanup continues.
                        File.Copy(localFullFilePath, archiveFullFilePath, true);
                        ReportStatus(0, "Archived file : " + archiveFullFilePath);
                    }
                    catch (Exception ex)
                    {
                        ReportStatus(0, "Creating archive file failed.  Error: " + GlobalMethods.FormatErrorMessage(ex));
                        Email.SendErrorEmail(ex, "VendorProcessor", "BaseFeed", TaskDescription + " - FileCleanup");

                    }

                }

                //end day processing file
                var dir = new DirectoryInfo(LocalFilePath);
                // EnumerateFiles lists only the top level, so the Archive and Errors subfolders
                // are not touched.
                var files = dir.EnumerateFiles().OrderBy(file => file.CreationTime);

                // A file is deleted when its upper-cased base name contains the FTP base name or
                // the local base name. With "INV.ZIP" this removes INV.ZIP, INV.TXT and
                // BULKINV.TXT. An empty LocalFileName gives an empty base name, which every name
                // contains, so every file in the folder matches.
                foreach (var file in files)
                {
                    //delete zip or csv file
                    if ((!string.IsNullOrEmpty(ftpFileName) && Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(Path.GetFileNameWithoutExtension(ftpFileName.ToUpper()))) || Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(Path.GetFileNameWithoutExtension(LocalFileName.ToUpper())))
                        File.Delete(file.FullName);
                }

                //delete files in archive folder over 8 days old
                var archive = new DirectoryInfo(archiveFilePath);
                // Only archives created at or before eight days ago are considered, and the same
                // name test as above is then applied. Other feeds' archives in a shared folder are
                // kept unless their names contain this feed's base name.
                var archives = from file in archive.EnumerateFiles().OrderBy(file => file.CreationTime) where file.CreationTime <= DateTime.Now.AddDays(-8) select file;

                foreach (var file in archives)
                {
                    if ((!string.IsNullOrEmpty(ftpFileName) && Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(Path.GetFileNameWithoutExtension(ftpFileName.ToUpper()))) || Path.GetFileNameWithoutExtension(file.Name.ToUpper()).Contains(Path.GetFileNameWithoutExtension(LocalFileName.ToUpper())))
                        File.Delete(file.FullName);
                }
            }
            catch (Exception)
            {
                ReportStatus(0, "File cleanup failed.");
                Email.SendErrorEmail("VendorProcessor", "BaseFeed", TaskDescription + " - FileCleanup");
            }
        }

        /// <summary>
        /// Runs the stored procedure only when the availability file ended Completed or
        /// CompletedWithErrors. Any other status leaves inventory untouched and reports nothing.
        /// Database errors are caught, emailed and reported instead of being thrown.
        /// </summary>
        public void ClearPreviousVendorInventory(FeedTaskStatus statusOfAvailabilityFile)
        {
            //we can not just zero out these fields if there is a problem with processing
            //the incoming availability file. Only run this under a certain set of conditions.
            var hasError = false;
            var errorMsg = string.Empty;
            int? productsCleared = 0;

            if (statusOfAvailabilityFile == FeedTaskStatus.Completed || statusOfAvailabilityFile == FeedTaskStatus.CompletedWithErrors)
            {
                using (var dc = new VaultDbContext())
                {
                    try
                    {
                        // get back a recordset count
                        var spResult = dc.spClearPreviousVendorInventory(FeedVendorId, FileProcessDate);
                        // If the procedure returns several rows, the last row's RecordsUpdated is
                        // the count that gets reported.
                        foreach (var row in spResult)
                        {
                            //This recordset is the number of rows updated.
                            productsCleared = row.RecordsUpdated;
                        }
                    }
                    catch (Exception ex)
                    {
                        hasError = true;
                        errorMsg = GlobalMethods.FormatErrorMessage(ex);
                        Email.SendErrorEmail(ex, "VendorProcessor", "BaseFeed", TaskDescription + " - ClearPreviousVendorInventory", "An error occurred while clearing previous inventory for this vendor.");
                    }
                }

                if (hasError)
                {
                    ReportStatus(0, "Error clearing previous inventory: " + errorMsg);
                }
                else
                {
                    ReportStatus(0, productsCleared.Value + " product records had their inventories cleared.");
                }
            }
        }

        /// <summary>
        /// This method will download the specified FTP file if the file is NEW.  If the download does succeed
        /// check to see if the file is a zip file and then extract the files if it is.  It will copy the files
        /// to the local file path configured for the feed.
        /// </summary>
        private FeedFileResult GetFile()
        {
            // isSuccess starts true, so non-FTP tasks skip straight to the zip or local-file
            // decision below.
            var isSuccess = true;
            FeedFileResult result = FeedFileResult.None;
            var msg = string.Empty;

            // Forced local mode skips both download and extraction and treats whatever is already
            // in the folder as ready.
            if (UseLocalFiles)
            {
                ReportStatus(0, "Processing local file.");
                return FeedFileResult.Success;
            }

            if (TaskIsFtp)
            {
                ReportStatus(0, "Checking FTP Server for file...");
                result = DownloadFileFromFtpServer(ref msg);

                switch (result)
                {
                    case FeedFileResult.None:
                        isSuccess = false;
                        break;

                    case FeedFileResult.NoNewFile:
                        isSuccess = false;
                        ReportStatus(0, "No new file exists on FTP server.  " + msg);
                        break;

                    case FeedFileResult.Error:
                        isSuccess = false;
                        ReportStatus(0, "An error occurred while trying to download file from FTP server.  " + msg);
                        break;

                    case FeedFileResult.Success:
                        ReportStatus(0, "Successfully downloaded file from FTP server.");
                        break;
                }
            }

            if (isSuccess)
            {
                // FTP names are checked for ".ZIP" after upper-casing; local tasks unzip only when
                // a zip name parameter is set.
                if ((TaskIsFtp && FtpFileName.ToUpper().Contains(".ZIP")) || (!TaskIsFtp && !string.IsNullOrEmpty(LocalFileNameZip)))
                {
                    ReportStatus(0, "Extracting file(s) from Zip.");
                    // The extraction outcome replaces the download outcome, so an extraction error
                    // is what the caller sees.
                    result = ExtractAllFilesFromZip(ref msg);

                    switch (result)
                    {
                        case FeedFileResult.None:
                            isSuccess = false;
                            break;

                        case FeedFileResult.Error:
                            isSuccess = false;
                            ReportStatus(0, "An error occurred while trying to extract file(s) from Zip.  " + msg);
                            break;

                        case FeedFileResult.Success:
                            ReportStatus(0, "Successfully extracted file(s) from Zip.");
                            break;
                    }

                }
                else
                {
                    // A plain local file needs no copying. An FTP download of a non-zip file falls
                    // through and returns the download's Success.
                    if (!TaskIsFtp && !string.IsNullOrEmpty(LocalFileName))
                    {
                        /* 
                            * copy to primary location = none required
                            * the files were put in the intake directory by another company process.
                            */
                        return FeedFileResult.Success;
                    }
                }
            }

            // Returns the outcome of the last step that ran, or None when no step applied.
            return result;
        }

        private FeedFileResult DownloadFileFromFtpServer(ref string msg)
        {
            // Makes two requests. The first reads the server file's timestamp; the second
            // downloads the file only when there is no stored run date or the server timestamp is
            // later. Any exception on either request becomes Error, with the exception message
            // passed back through msg.
            try
            {
                //first check for a new file, we do this because the task status will be building even if the file was
                //not downloaded because it is not new, unlike if the file doesn't even exist.  Therefore we need to 
                //check for a new file before building this FileCsvFullPath
                var ftpWebRequest = (FtpWebRequest)WebRequest.Create(FtpServerUri);
                ftpWebRequest.Method = WebRequestMethods.Ftp.GetDateTimestamp;
                ftpWebRequest.Credentials = new NetworkCredential(FtpUserId, FtpPassword);
                var ftpWebResponse = (FtpWebResponse)ftpWebRequest.GetResponse();

                DateTime timestamp = ftpWebResponse.LastModified;
                ftpWebResponse.Close();

                ftpWebRequest = null;
                ftpWebResponse = null;

                // For example, a stored date of 10:00 and a server time of 09:00 give NoNewFile,
                // and nothing is downloaded.
                if (!TaskLastRunFileDate.HasValue || timestamp > TaskLastRunFileDate)
                {
                    ReportStatus(0, "Downloading new file from FTP Server");
                    ftpWebRequest = (FtpWebRequest)WebRequest.Create(FtpServerUri);
                    ftpWebRequest.Method = WebRequestMethods.Ftp.DownloadFile;
                    ftpWebRequest.Credentials = new NetworkCredential(FtpUserId, FtpPassword);
                    ftpWebResponse = (FtpWebResponse) ftpWebRequest.GetResponse();
                    
                    // FileMode.Create overwrites any earlier download of the same name in
                    // LocalFilePath.
                    using (ftpWebResponse)
                    using (var responseStream = ftpWebResponse.GetResponseStream())
                    using (var fileStream = new FileStream(LocalFilePath + FtpFileName,FileMode.Create))
                    {
                        //this is a fix for our ftp server.
                        const int bufferSize = 2048;
                        var buffer = new byte[bufferSize];

                        // Copies in 2048-byte chunks until Read returns 0, which marks the end of
                        // the response stream.
                        int bytesRead = responseStream.Read(buffer, 0, bufferSize);
                        while (bytesRead > 0)
                        {
                            fileStream.Write(buffer, 0, bytesRead);
                            bytesRead = responseStream.Read(buffer, 0, bufferSize);
                        }
                    }
       
                    ftpWebRequest = null;
                    ftpWebResponse = null;

                    //only update after successful download
                    TaskLastRunFileDate = timestamp;

                    // This is reached only after the whole stream has been written and the stored
                    // date moved to the server timestamp, so a transfer that throws leaves the
                    // date unchanged and a later run tries again.
                    return FeedFileResult.Success;
                }

                // The message carries the stored run date so the report shows what the server file
                // was compared with.
                msg = "Last file date: " + LastFileDate;
                return FeedFileResult.NoNewFile;
            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, "BaseFeed", TaskDescription + " - DownloadFileFromFtpServer", "Run started: " + RunStartTime);
                msg = ex.Message;
                return FeedFileResult.Error;
            }
        }


        /// <summary>
        /// This method will extract the needed files from the zip to the same folder the zip file is stored in.
        /// </summary>
        /// <returns></returns>
        private FeedFileResult ExtractAllFilesFromZip(ref string msg)
        {
            // Extracts every entry into the intake folder, overwriting existing files. An entry
            // whose path resolves outside that folder throws, and the catch turns that into Error.
            // Entries extracted before it stay on disk.
            try
            {
                using (ZipFile zip = ZipFile.Read(ZipPath))
                {
                    // The trailing separator keeps the prefix test from accepting a sibling
                    // folder; for example, "C:\feedsX\a.txt" does not start with "C:\feeds\".
                    var baseFolder = Path.GetFullPath(LocalFilePath);
                    if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        baseFolder += Path.DirectorySeparatorChar;

                    foreach (ZipEntry entry in zip)
                    {
                        // GetFullPath resolves ".." segments, so an entry named "..\a.txt"
                        // resolves to the parent folder and fails the prefix test.
                        var targetPath = Path.GetFullPath(Path.Combine(baseFolder, entry.FileName));
                        if (!targetPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                            throw new IOException("Zip entry '" + entry.FileName + "' resolves outside the extraction folder.");

                        entry.Extract(LocalFilePath, ExtractExistingFileAction.OverwriteSilently);
                    }
                }

                return FeedFileResult.Success;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                Email.SendErrorEmail(ex, "VendorProcessor", "BaseFeed", TaskDescription + " - ExtractFileFromZip", "Run started: " + RunStartTime);
                return FeedFileResult.Error;
            }
        }

        private string FtpServerUri
        {
            get
            {
                return "ftp://" + FtpUrl + FtpFilePath + FtpFileName;
            }
        }

        /// <summary>
        /// The downloaded zip for FTP tasks, or the configured zip name for local tasks, both
        /// inside LocalFilePath.
        /// </summary>
        private string ZipPath
        {
            get
            {
                if (TaskIsFtp)
                    return LocalFilePath + FtpFileName;

                return LocalFilePath + LocalFileNameZip;
            }
        }

        /// <summary>
        /// The file that FileCleanup copies to the archive.
        /// </summary>
        private string localFullFilePath
        {
            get
            {
                return LocalFilePath + LocalFileName;
            }
        }
        private string archiveFullFilePath
        {
            get
            {
                return LocalFilePath + "Archive/" + ArchiveFileName;
            }
        }
        private string archiveFilePath
        {
            get
            {
                return LocalFilePath + "Archive/";
            }
        }

        /// <summary>
        /// Only an exact upper-case ".ZIP" extension is swapped for ".TXT"; this name appears only
        /// in the not-found message.
        /// </summary>
        private string fileCsvName
        {
            get
            {
                if (Path.GetExtension(ftpFileName) == ".ZIP")
                    return Path.GetFileNameWithoutExtension(ftpFileName) + ".TXT";

                return ftpFileName;
            }
        }
        /// <summary>
        /// For example, "INV.TXT" becomes "INV_&lt;yyyyMMddHHmmss&gt;.TXT", using the run start
        /// time.
        /// </summary>
        public string ArchiveFileName
        {
            get
            {
                return Path.GetFileNameWithoutExtension(LocalFileName) + "_" + FileProcessDate.ToString("yyyyMMddHHmmss") + Path.GetExtension(LocalFileName);
            }
        }
        /// <summary>
        /// Error file names share one pattern: the Errors folder, then the base name with a suffix
        /// such as "Errors_", then the run timestamp and the original extension. For example,
        /// "INV.TXT" gives "Errors/INVErrors_&lt;yyyyMMddHHmmss&gt;.TXT". This class builds the
        /// names but never writes these files.
        /// </summary>
        public string ErrorFileName
        {
            get
            {
                return ErrorFullFilePath + Path.GetFileNameWithoutExtension(LocalFileName) + "Errors_" + FileProcessDate.ToString("yyyyMMddHHmmss") + Path.GetExtension(LocalFileName);
            }
        }
        public string ErrorProductFileName
        {
            get
            {
                return ErrorFullFilePath + Path.GetFileNameWithoutExtension(LocalFileName) + "ProductErrors_" + FileProcessDate.ToString("yyyyMMddHHmmss") + Path.GetExtension(LocalFileName);
            }
        }

        public string ErrorBulkParseFileName
        {
            get
            {
                return ErrorFullFilePath + Path.GetFileNameWithoutExtension(LocalFileName) + "BulkParseErrors_" + FileProcessDate.ToString("yyyyMMddHHmmss") + Path.GetExtension(LocalFileName);
            }
        }
        public string ErrorProductCategoryFileName
        {
            get
            {
                return ErrorFullFilePath + Path.GetFileNameWithoutExtension(LocalFileName) + "ProductCategoryErrors_" + FileProcessDate.ToString("yyyyMMddHHmmss") + Path.GetExtension(LocalFileName);
            }
        }
        public string ErrorPriceFileName
        {
            get
            {
                return ErrorFullFilePath + Path.GetFileNameWithoutExtension(LocalFileName) + "PriceErrors_" + FileProcessDate.ToString("yyyyMMddHHmmss") + Path.GetExtension(LocalFileName);
            }
        }

        /// <summary>
        /// For example, "C:\feeds\INV.TXT" gives "C:\feeds/BULKINV.TXT". Because that name contains
        /// the feed's base name, FileCleanup deletes it.
        /// </summary>
        public string FileBulkImportFullPath
        {
            get
            {
                return Path.GetDirectoryName(FileCsvFullPath) + "/BULK" + Path.GetFileName(FileCsvFullPath);
            }
        }
        
        /// <summary>
        /// Created by PopulateFeedProperties, so it exists before any error file name is used.
        /// </summary>
        public string ErrorFullFilePath
        {
            get
            {
                return LocalFilePath + "Errors/";
            }
        }

        /// <summary>
        /// Copies each file value that differs from the entity, using ordinal string comparison, so
        /// null and "" count as different. The return value reflects field changes only. A new
        /// product is marked Valid and gets a ModifyDate, but it returns false when its fields
        /// already matched.
        /// </summary>
        public bool SetProductData(ref Product prodProduct, bool isNew, string fileMfgName, string fileMfgPartNo, string fileVendorSku, string fileVendorNo)
        {
            var updated = false;
            if (prodProduct.MfgName != fileMfgName)
            {
                prodProduct.MfgName = fileMfgName;
                updated = true;
            }
            if (prodProduct.MfgPartNo != fileMfgPartNo)
            {
                prodProduct.MfgPartNo = fileMfgPartNo;
                updated = true;
            }
            if (prodProduct.VendorSku != fileVendorSku)
            {
                prodProduct.VendorSku = fileVendorSku;
                updated = true;
            }
            if (prodProduct.VendorNo != fileVendorNo)
            {
                prodProduct.VendorNo = fileVendorNo;
                updated = true;
            }
            if (isNew)
            {
                prodProduct.Valid = true;
            }

            if (updated || isNew)
            {
                prodProduct.ModifyDate = FileProcessDate;

            }

            return updated;
        }

        /// <summary>
        /// Same compare-and-copy pattern as SetProductData, applied to the description fields, with
        /// extra rules for the discontinued date and the UPC.
        /// </summary>
        public bool SetProductDescription(ref ProductDescription prodDescription, bool isNew, bool fileAuthorized, bool fileDiscontinued, bool fileSpecialOrder, bool fileDropShip, string fileCategoryCode,
            string fileImageUrl, string fileLongDescription, bool fileRefurbished, string fileShortDescription, string fileTechnicalSpecs, string fileUpc, bool fileVirtualProduct, bool fileReturnable, bool fileFreightException, bool fileRequiresUserInfo)
        {
            
            var updated = false;
            if (prodDescription.Authorized != fileAuthorized)
            {
                prodDescription.Authorized = fileAuthorized;
                updated = true;
            }
            if (prodDescription.Discontinued != fileDiscontinued)
            {
                // Becoming discontinued stamps DiscontinuedDate with the run start time. Coming
                // back clears the date, and counts as a change only when a date was set.
                if (fileDiscontinued) //if file says it is discontinued and 
                {
                    prodDescription.Discontinued = fileDiscontinued;
                    //even before we update, we will set this to FileProcessDate in case the file does
                    //not contain discontinued date info and we want to know when we found it.
                    //however it some does have it, we are defaulting ot use feed provided values later on.
                    if(prodDescription.DiscontinuedDate == null || prodDescription.DiscontinuedDate != FileProcessDate)
                    { 
                        prodDescription.DiscontinuedDate = FileProcessDate;
                        updated = true;
                    }
                }
                else // if it is no longer discontinued.
                {
                    prodDescription.Discontinued = fileDiscontinued;
                    if (prodDescription.DiscontinuedDate != null)
                    {
                        prodDescription.DiscontinuedDate = null;
                        updated = true;
                    }
                }
            }
            if (prodDescription.SpecialOrder != fileSpecialOrder)
            {
                prodDescription.SpecialOrder = fileSpecialOrder;
                updated = true;
            }
            if (prodDescription.DropShip != fileDropShip)
            {
                prodDescription.DropShip = fileDropShip;
                updated = true;
            }
            if (prodDescription.CategoryCode != fileCategoryCode)
            {
                prodDescription.CategoryCode = fileCategoryCode;
                updated = true;
            }
            if (prodDescription.ImageUrl != fileImageUrl)
            {
                prodDescription.ImageUrl = fileImageUrl;
                updated = true;
            }
            if (prodDescription.LongDescription != fileLongDescription)
            {
                prodDescription.LongDescription = fileLongDescription;
                updated = true;
            }
            if (prodDescription.Refurbished != fileRefurbished)
            {
                prodDescription.Refurbished = fileRefurbished;
                updated = true;
            }
            if (prodDescription.ShortDescription != fileShortDescription)
            {
                prodDescription.ShortDescription = fileShortDescription;
                updated = true;
            }
            if (prodDescription.TechnicalSpecs != fileTechnicalSpecs)
            {
                prodDescription.TechnicalSpecs = fileTechnicalSpecs;
                updated = true;
            }
            // The stored UPC is replaced only when StringUtil.ToStringForDatabase returns a
            // non-empty value, so a blank UPC in the file never erases a stored one. The raw file
            // value is what gets compared; the converted value is what gets stored.
            if (prodDescription.Upc != fileUpc && !string.IsNullOrEmpty(Calvino.EnterpriseLibrary.StringUtil.ToStringForDatabase(fileUpc)))
            {
                prodDescription.Upc = Calvino.EnterpriseLibrary.StringUtil.ToStringForDatabase(fileUpc);
                updated = true;
            }
            if (prodDescription.VirtualProduct != fileVirtualProduct)
            {
                prodDescription.VirtualProduct = fileVirtualProduct;
                updated = true;
            }
            if (prodDescription.Returnable != fileReturnable)
            {
                prodDescription.Returnable = fileReturnable;
                updated = true;
            }
            if (prodDescription.FreightException != fileFreightException)
            {
                prodDescription.FreightException = fileFreightException;
                updated = true;
            }
            if (prodDescription.RequiresEndUserInfo != fileRequiresUserInfo)
            {
                prodDescription.RequiresEndUserInfo = fileRequiresUserInfo;
                updated = true;
            }

            
            // ModifyDate moves only on a real change or a new row, so unchanged rows keep their
            // earlier date.
            if (updated || isNew)
            {
                prodDescription.ModifyDate = FileProcessDate;
            }

            return updated;
        }

        /// <summary>
        /// Decimal values are compared exactly, so 1.0 and 1.00 count as equal but any rounding
        /// difference counts as a change.
        /// </summary>
        public bool SetProductDimensionData(ref ProductDimension prodDimension, bool isNew,
                                            decimal fileHeight, decimal fileLength, decimal fileShipWeight,
                                            decimal fileWidth)
        {
            var updated = false;
            if (prodDimension.Height != fileHeight)
            {
                prodDimension.Height = fileHeight;
                updated = true;
            }
            if (prodDimension.Length != fileLength)
            {
                prodDimension.Length = fileLength;
                updated = true;
            }
            if (prodDimension.ShipWeight != fileShipWeight)
            {
                prodDimension.ShipWeight = fileShipWeight;
                updated = true;
            }
            if (prodDimension.Width != fileWidth)
            {
                prodDimension.Width = fileWidth;
                updated = true;
            }

            if (updated || isNew)
            {
                prodDimension.ModifyDate = FileProcessDate;
            }

            return updated;
        }

        /// <summary>
        /// Only the available quantity is compared; the ModifyDate rule is the same as for the
        /// other Set* helpers.
        /// </summary>
        public bool SetProductInventoryData(ref ProductInventory prodInventory, bool isNew, int fileQtyAvailable)
        {
            var updated = false;
            if (prodInventory.QtyAvailable != fileQtyAvailable)
            {
                prodInventory.QtyAvailable = fileQtyAvailable;
                updated = true;
            }


            if (updated || isNew)
            {
                prodInventory.ModifyDate = FileProcessDate;
            }

            return updated;
        }

        public bool SetProductPriceData(ref ProductPrice productPrice, bool isNew, decimal fileMsrp,
                                        string fileProductIndustryCode, decimal fileUnitCost)
        {
            var updated = false;
            // A null Msrp is always overwritten with the file value.
            if (productPrice.Msrp != fileMsrp || productPrice.Msrp == null)
            {
                productPrice.Msrp = fileMsrp;
                updated = true;
            }
            if (productPrice.UnitCost != fileUnitCost)
            {
                productPrice.UnitCost = fileUnitCost;
                updated = true;
            }
            if (productPrice.IndustryCode != fileProductIndustryCode)
            {
                productPrice.IndustryCode = fileProductIndustryCode;
                updated = true;
            }

            if (updated || isNew)
            {
                productPrice.ModifyDate = FileProcessDate;
            }

            return updated;
        }

        /// <summary>
        /// Looks the code up in the cached category list and joins the non-empty level descriptions
        /// directly, in order one, two, three. No match, or duplicate codes that make
        /// SingleOrDefault throw, give an empty string.
        /// </summary>
        private string GetCategoryDescription(string paramCode)
        {
            var description = new StringBuilder();
            // The first call loads this vendor's categories. Later calls reuse the cached list, so
            // rows added through SetCategoryData during the same run are not seen.
            if (vendorProductCategories == null) // do this once per file
            {
                using (var dc = new VaultDbContext())
                {
                    vendorProductCategories =
                    dc.VendorProductCategories.Where(c => c.VendorId == FeedVendorId).
                        ToList();
                }
            }
            try
            {
                //linq to sql costs way to much performance.  this total process speed by 3 times.
                var category = (from p in vendorProductCategories where p.Code == paramCode select p).SingleOrDefault();
                if (category != null)
                {
                    if (!string.IsNullOrEmpty(category.LevelOneDescription))
                        description.Append(category.LevelOneDescription);
                    if (!string.IsNullOrEmpty(category.LevelTwoDescription))
                        description.Append(category.LevelTwoDescription);
                    if (!string.IsNullOrEmpty(category.LevelThreeDescription))
                        description.Append(category.LevelThreeDescription);
                }
            }
            catch (Exception)
            {
                //return empty than error
            }

            return description.ToString();
        }

        /// <summary>
        /// For example, short description "USB Cable" with category levels "Cables" and "USB" gives
        /// "USB Cable CablesUSB". With no category match, the result keeps its trailing space.
        /// </summary>
        public string FormatProductLongDescription(string paramShortDescription, string paramCategoryCode)
        {
            var longDescription = new StringBuilder();
            if (!string.IsNullOrEmpty(paramShortDescription))
                longDescription.Append(paramShortDescription + " ");
            if (!string.IsNullOrEmpty(GetCategoryDescription(paramCategoryCode)))
                longDescription.Append(GetCategoryDescription(paramCategoryCode));
            return longDescription.ToString();
        }

        
        /// <summary>
        /// Same compare-and-copy pattern for a category row; a new row is also flagged for export.
        /// </summary>
        public bool SetCategoryData(ref VendorProductCategory catCategory, bool isNew, string fileCode, string fileLevel1Desc, string fileLevel2Desc, string fileLevel3Desc)
        {
            var updated = false;
            if (catCategory.Code != fileCode)
            {
                catCategory.Code = fileCode;
                updated = true;
            }
            if (catCategory.LevelOneDescription != fileLevel1Desc)
            {
                catCategory.LevelOneDescription = fileLevel1Desc;
                updated = true;
            }
            if (catCategory.LevelTwoDescription != fileLevel2Desc)
            {
                catCategory.LevelTwoDescription = fileLevel2Desc;
                updated = true;
            }
            if (catCategory.LevelThreeDescription != fileLevel3Desc)
            {
                catCategory.LevelThreeDescription = fileLevel3Desc;
                updated = true;
            }
            if (isNew)
            {
                catCategory.Export = true;
            }
            if (updated || isNew)
            {
                catCategory.ModifyDate = FileProcessDate;
            }

            return updated;
        }
    }
}
