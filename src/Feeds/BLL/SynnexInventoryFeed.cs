/*
 * Turns a raw Synnex inventory file into a delimited text file, loads it through a bulk-insert
 * stored procedure, and then runs a second stored procedure that applies the loaded rows.
 * ProcessFile chains the three steps in order. CreateBulkInsertSynnexInventoryFile2 writes the
 * file at FileBulkImportFullPath, BulkInsertSynnexProductInventoryRecords reads that same path,
 * and ProcessSynnexInventory runs only if the import reports Completed. Any failed step stops the
 * later ones and sets TaskStatus. The steps share base-class state (FileCsvFullPath,
 * FileBulkImportFullPath, FeedVendorId, FileProcessDate) rather than passing data between them.
 */
using LINQtoCSV;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VaultIntegrationProcessor.Feeds.FileDefinitions;
using VaultIntegrationProcessor.BLL;
using Calvino.EnterpriseLibrary;
using VaultDbModel;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Text;

/// <summary>
/// Holds one input line as 26 untrimmed-then-trimmed strings, with no numeric or date parsing. The
/// field order matches the index mapping at 386 and the output order at 416, so these three places
/// must change together.
/// </summary>
public class SynnexInventoryRecord
{
    public string VendorSku;
    public string QtyOnHand;
    public string QtyOnOrder;
    public string WarehouseQtyOnAvail1;
    public string WarehouseQtyOnAvail2;
    public string WarehouseQtyOnAvail3;
    public string WarehouseQtyOnAvail4;
    public string WarehouseQtyOnAvail5;
    public string WarehouseQtyOnAvail6;
    public string WarehouseQtyOnAvail7;
    public string WarehouseQtyOnAvail8;
    public string WarehouseQtyOnAvail9;
    public string MfgPartNo;
    public string MfgName;
    public string WarehouseQtyOnAvail10;
    public string WarehouseQtyOnAvail11;
    public string WarehouseQtyOnAvail12;
    public string WarehouseQtyOnAvail13;
    public string WarehouseQtyOnAvail14;
    public string UnspsCode;
    public string ShortDescription;
    public string Msrp;
    public string QtyAllocated;
    public string EtaDate;
    public string FileQualifier;
    public string MfgVendorWarehouse;
}

namespace VaultIntegrationProcessor.Feeds.BLL
{
    /// <summary>
    /// Feed processor for Synnex Product Price and Inventory Updates.
    /// </summary>
    class SynnexInventoryFeed : BaseFeed
    {
        /// <summary>
        /// Set only by CreateBulkInsertSynnexInventoryFile, as FileBulkImportFullPath's directory
        /// plus "/" plus its file name without extension plus "_PRICE.txt". For example,
        /// dir\feed.txt becomes dir/feed_PRICE.txt.
        /// </summary>
        private string FileBulkImportInventoryFullPath = string.Empty;

        /// <summary>
        /// Class Constructor.
        /// </summary>
        public SynnexInventoryFeed() : base() { }

        /// <summary>
        /// Perform the processing logic required for the class.
        /// </summary>
        public override void DoWork()
        {
            // When the base-class readiness check returns false, nothing is read, no status is set
            // and no cleanup runs here.
            if (FileIsReadyToBeProcessed()) // verify that the file to be processed is ready.  If not, don't proceed.
            {
                ProcessFile();
            }
        }

        /// <summary>
        /// Process the Synnex Product Price and Inventory Updates.
        /// </summary>
        public override void ProcessFile()
        {
            // Starts as Unkown and is only read on the path where the bulk file was created.
            FeedTaskStatus processStatus = FeedTaskStatus.Unkown;

            // The creation method has already reported the error and set TaskStatus to Failed.
            // Setting it again here keeps this branch self-contained.
            if (!CreateBulkInsertSynnexInventoryFile2())
            {
                ReportStatus(ProgressMessage, "Creation of Bulk Synnex Price Inventory file failed.  No records will be processed.");

                TaskStatus = FeedTaskStatus.Failed;
            }
            else
            {
                // The import reads the file just written at FileBulkImportFullPath, so it must not
                // run before the creation step succeeds.
                processStatus = BulkInsertSynnexProductInventoryRecords();

                // Only Completed moves on to the update step. Any other import result marks the
                // whole task Failed.
                if (processStatus == FeedTaskStatus.Completed)
                {
                    // This path sets TaskStatus from the outcome of the update step.
                    TaskStatus = this.ProcessSynnexInventory();
                }
                else
                {
                    TaskStatus = FeedTaskStatus.Failed;
                }
            }

            // Reached on all three outcomes, because each step catches its own exceptions instead
            // of letting them escape.
            FileCleanup();
        }

        /// <summary>
        /// Runs the update stored procedure with the feed's vendor id and process date. Returns
        /// Completed on success. Any exception yields CompletedWithErrors rather than Failed,
        /// because the import itself has already succeeded.
        /// </summary>
        private FeedTaskStatus ProcessSynnexInventory()
        {
            ReportStatus(ProgressMessage, "Processing Synnex Inventory updates.");

            try
            {
                // Create a new instance of the Vault dbContext to work with inventory records.
                using (VaultDbContext db_vault = new VaultDbContext())
                {
                    // Increase the database timeout timer.
                    IObjectContextAdapter objectContextAdapter = (IObjectContextAdapter)db_vault;
                    ObjectContext objectContext = objectContextAdapter.ObjectContext;
                    // ObjectContext.CommandTimeout is in seconds, so 900 allows each command from
                    // this context up to 15 minutes. This includes the stored procedure call
                    // below.
                    objectContext.CommandTimeout = 900;

                    // The vendor id and process date come from the base class.
                    db_vault.spPerformSynnexInventoryUpdate(this.FeedVendorId, this.FileProcessDate);

                    ReportStatus(ProgressMessage, "Synnex Inventory updates processed successfully.");

                    return FeedTaskStatus.Completed;
                }
            }
            catch (Exception ex)
            {
                // Send an error email so that the problem can be identified and easily corrected.
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - ProcessSynnexInventory", "An error occurred while processing the file.");

                ReportStatus(ProgressMessage, "An error occured while processing Synnex Product Inventory records");

                // This value becomes TaskStatus in ProcessFile.
                return FeedTaskStatus.CompletedWithErrors;
            }
        }

        /// <summary>
        /// Read the .CSV file and create a file formatted for use with the SQL Bulk Insert function.  This file is saved
        /// to the disk at the path held in the FileBulkImportFullPath class parameter.
        /// </summary>
        /// <returns>Boolean value indicating if the process completed successfully</returns>
        private bool CreateBulkInsertSynnexInventoryFile2()
        {
            // Stays true unless the catch block runs.
            bool success = true;

            List<SynnexInventoryRecord> bulkInventoryRecords = new List<SynnexInventoryRecord>();

            List<SynnexInventoryRecord> validInventoryRecords = new List<SynnexInventoryRecord>();

            // The whole output is built in memory and written in one call at 447, so a failure
            // partway leaves the target file untouched.
            StringBuilder sb = new StringBuilder();

            FileCsvDescription = CsvSynnexInventoryFile.FileDescription;

            // The file is split on this single character (code 126). The output uses the
            // description's separator instead, so input and output delimiters can differ.
            string HeaderField = ((char)126).ToString();

            // This separator is taken from the LINQtoCSV file description, so the bulk file
            // follows whatever that description declares.
            string Delim = FileCsvDescription.SeparatorChar.ToString();

            System.IO.StreamWriter file;

            try
            {
                // File.ReadAllLines loads every line at once. The query is deferred, so splitting
                // happens during the loop at 414, not here.
                var lines =
                    from line in File.ReadAllLines(FileCsvFullPath)
                    let metadata = line.Split(HeaderField.ToArray())
                    select new
                    {
                        line,
                        metadata
                    };

                // Fields are mapped by position 0 to 25, so a line must have at least 26 pieces.
                // Extra pieces are ignored. A shorter line, including a blank one (which splits
                // into a single piece), throws IndexOutOfRangeException during enumeration, and
                // the catch block then fails the whole file.
                var inventoryRecords =
                    from i in lines
                    select new SynnexInventoryRecord()
                    {
                        VendorSku = i.metadata[0].Trim(),
                        QtyOnHand = i.metadata[1].Trim(),
                        QtyOnOrder = i.metadata[2].Trim(),
                        WarehouseQtyOnAvail1 = i.metadata[3].Trim(),
                        WarehouseQtyOnAvail2 = i.metadata[4].Trim(),
                        WarehouseQtyOnAvail3 = i.metadata[5].Trim(),
                        WarehouseQtyOnAvail4 = i.metadata[6].Trim(),
                        WarehouseQtyOnAvail5 = i.metadata[7].Trim(),
                        WarehouseQtyOnAvail6 = i.metadata[8].Trim(),
                        WarehouseQtyOnAvail7 = i.metadata[9].Trim(),
                        WarehouseQtyOnAvail8 = i.metadata[10].Trim(),
                        WarehouseQtyOnAvail9 = i.metadata[11].Trim(),
                        MfgPartNo = i.metadata[12].Trim(),
                        MfgName = i.metadata[13].Trim(),
                        WarehouseQtyOnAvail10 = i.metadata[14].Trim(),
                        WarehouseQtyOnAvail11 = i.metadata[15].Trim(),
                        WarehouseQtyOnAvail12 = i.metadata[16].Trim(),
                        WarehouseQtyOnAvail13 = i.metadata[17].Trim(),
                        WarehouseQtyOnAvail14 = i.metadata[18].Trim(),
                        UnspsCode = i.metadata[19].Trim(),
                        ShortDescription = i.metadata[20].Trim(),
                        Msrp = i.metadata[21].Trim(),
                        QtyAllocated = i.metadata[22].Trim(),
                        EtaDate = i.metadata[23].Trim(),
                        FileQualifier = i.metadata[24].Trim(),
                        MfgVendorWarehouse = i.metadata[25].Trim()
                    };

                // Enumerating here runs the split and mapping for each line in turn. The first
                // malformed line aborts the loop, and nothing is written.
                foreach (SynnexInventoryRecord data in inventoryRecords)
                {
                    // Each output row holds the 26 fields in input order, with a separator between
                    // them and none after the last, followed by a newline. For example, with "|"
                    // as the separator, a row reads SKU|5|0|...|warehouse.
                    sb.Append(data.VendorSku + Delim);
                    sb.Append(data.QtyOnHand + Delim);
                    sb.Append(data.QtyOnOrder + Delim);
                    sb.Append(data.WarehouseQtyOnAvail1 + Delim);
                    sb.Append(data.WarehouseQtyOnAvail2 + Delim);
                    sb.Append(data.WarehouseQtyOnAvail3 + Delim);
                    sb.Append(data.WarehouseQtyOnAvail4 + Delim);
                    sb.Append(data.WarehouseQtyOnAvail5 + Delim);
                    sb.Append(data.WarehouseQtyOnAvail6 + Delim);
                    sb.Append(data.WarehouseQtyOnAvail7 + Delim);
                    sb.Append(data.WarehouseQtyOnAvail8 + Delim);
                    sb.Append(data.WarehouseQtyOnAvail9 + Delim);
                    sb.Append(data.MfgPartNo + Delim);
                    sb.Append(data.MfgName + Delim);
                    sb.Append(data.WarehouseQtyOnAvail10 + Delim);
                    sb.Append(data.WarehouseQtyOnAvail11 + Delim);
                    sb.Append(data.WarehouseQtyOnAvail12 + Delim);
                    sb.Append(data.WarehouseQtyOnAvail13 + Delim);
                    sb.Append(data.WarehouseQtyOnAvail14 + Delim);
                    sb.Append(data.UnspsCode + Delim);
                    sb.Append(data.ShortDescription + Delim);
                    sb.Append(data.Msrp + Delim);
                    sb.Append(data.QtyAllocated + Delim);
                    sb.Append(data.EtaDate + Delim);
                    sb.Append(data.FileQualifier.Trim() + Delim);
                    sb.Append(data.MfgVendorWarehouse.Trim());
                    sb.AppendLine();
                }

                // The StreamWriter overwrites any existing file at this path and is disposed
                // before the import step reads it.
                using (file = new System.IO.StreamWriter(FileBulkImportFullPath))
                {
                    file.Write(sb.ToString());
                }
            }
            catch (Exception ex)
            {
                // Send an error email so that the problem can be identified and easily corrected.
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - CreateBulkInsertSynnexPriceInventoryFile", "An error occurred while proessing the file.");

                ReportStatus(ProgressMessage, "Error: " + GlobalMethods.FormatErrorMessage(ex));

                // TaskStatus is set here as well as by the caller, so the failure is recorded even
                // if the return value were ignored.
                TaskStatus = FeedTaskStatus.Failed;

                success = false;
            }

            return success;
        }

        /// <summary>
        /// Builds the bulk file from typed LINQtoCSV records instead of a manual split. It writes
        /// 25 fields per row (no MfgVendorWarehouse), each followed by the separator, so every row
        /// ends with a trailing separator. It also sets TotalRecords and the _PRICE path field.
        /// </summary>
        private bool CreateBulkInsertSynnexInventoryFile()
        {
            // Method to read the Synnex price / inventory .CSV file and convert it to a delimited file formatted
            // so that it can be imported using a SQL Bulk Insert without error.

            bool success = true;

            StringBuilder sb = new StringBuilder(); // Holds data destined to be written to the bulk import file.

            System.IO.StreamWriter file; // Use a file write stream to quickly write the output to file.

            // Set the LINQCSV class parameters.
            FileCsvDescription = CsvSynnexInventoryFile.FileDescription;
            FileCsvContext = new CsvContext();

            IEnumerable<CsvSynnexInventoryFile> files = null;

            try
            {
                // Setup an enumerable list to iterate through each record in the Synnex file.
                files = FileCsvContext.Read<CsvSynnexInventoryFile>(FileCsvFullPath, FileCsvDescription);

                // Count() enumerates the whole sequence once. The foreach below enumerates it a
                // second time.
                TotalRecords = files.Count(); // Determine the total number of records to process.

                ReportStatus(this.ProgressMessage, "Creating bulk import text file for " + TotalRecords + " records"); // Report initial status information.

                // Create a file based on what we already know the output file name will be.
                this.FileBulkImportInventoryFullPath = System.IO.Path.GetDirectoryName(this.FileBulkImportFullPath) + "/" +  System.IO.Path.GetFileNameWithoutExtension(this.FileBulkImportFullPath) + "_PRICE.txt";

                // Setup a separator character variable to write in between the fields being written to the file.
                string Delim = FileCsvDescription.SeparatorChar.ToString();

                // Iterator through each Synnex Price Inventory record found in the file.
                foreach (CsvSynnexInventoryFile invRecord in files)
                {
                    // Field order here must match what the bulk-insert procedure expects, since
                    // rows are written positionally.
                    sb.Append(invRecord.vendorSku + Delim);
                    sb.Append(invRecord.qtyOnHand + Delim);
                    sb.Append(invRecord.qtyOnOrder + Delim);
                    sb.Append(invRecord.warehouseQtyOnAvail1 + Delim);
                    sb.Append(invRecord.warehouseQtyOnAvail2 + Delim);
                    sb.Append(invRecord.warehouseQtyOnAvail3 + Delim);
                    sb.Append(invRecord.warehouseQtyOnAvail4 + Delim);
                    sb.Append(invRecord.warehouseQtyOnAvail5 + Delim);
                    sb.Append(invRecord.warehouseQtyOnAvail6 + Delim);
                    sb.Append(invRecord.warehouseQtyOnAvail7 + Delim);
                    sb.Append(invRecord.warehouseQtyOnAvail8 + Delim);
                    sb.Append(invRecord.warehouseQtyOnAvail9 + Delim);
                    sb.Append(invRecord.mfgPartNo + Delim);
                    sb.Append(invRecord.mfgName + Delim);
                    sb.Append(invRecord.warehouseQtyOnAvail10 + Delim);
                    sb.Append(invRecord.warehouseQtyOnAvail11 + Delim);
                    sb.Append(invRecord.warehouseQtyOnAvail12 + Delim);
                    sb.Append(invRecord.warehouseQtyOnAvail13 + Delim);
                    sb.Append(invRecord.warehouseQtyOnAvail14 + Delim);
                    sb.Append(invRecord.unspscCode + Delim);
                    sb.Append(invRecord.shortDescription + Delim);
                    sb.Append(invRecord.msrp + Delim);
                    sb.Append(invRecord.qtyAllocated + Delim);
                    sb.Append(invRecord.etaDate + Delim);
                    // Unlike the other method, the last field is also followed by a separator.
                    sb.Append(invRecord.fileQualifier.Trim() + Delim);
                    sb.AppendLine();
                }

                // Writes to FileBulkImportFullPath, not to the _PRICE path computed at 492.
                using (file = new System.IO.StreamWriter(this.FileBulkImportFullPath))
                {
                    file.Write(sb.ToString());
                }
            }
            catch (AggregatedException ex)
            {
                string typeName = ex.Data["TypeName"].ToString();
                string resultFileName = ex.Data["FileName"].ToString();
                string details = string.Empty;

                // LINQtoCSV collects one exception per bad field or row under this key, so a
                // single read can report many data problems.
                List<Exception> innerExList = (List<Exception>)ex.Data["InnerExceptionsList"];

                ReportStatus(ProgressMessage, "File failed to parse due to the following data issues: ");

                foreach (Exception inner in innerExList)
                {
                    details = details + (GlobalMethods.FormatErrorMessage(inner) + "<br />");
                    // Each status message carries every detail collected so far, joined with "<br
                    // />".
                    ReportStatus(ProgressMessage, "Error: " + details);
                }

                // Send an error email so that the problem can be identified and easily corrected.
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - CreateBulkInsertSynnexInventoryFile", "An error occurred while reading the file. " + details);

                TaskStatus = FeedTaskStatus.Failed;

                success = false;
            }
            catch (Exception ex)
            {
                // Send an error email so that the problem can be identified and easily corrected.
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " - CreateBulkInsertSynnexPriceInventoryFile", "An error occurred while proessing the file.");

                ReportStatus(ProgressMessage, "Error: " + GlobalMethods.FormatErrorMessage(ex));

                TaskStatus = FeedTaskStatus.Failed;

                success = false;
            }
            finally
            {
                // Clearing these base-class members means code that runs after this method sees a
                // null FileCsvDescription and FileCsvContext until they are set again.
                sb = null;
                files = null;
                FileCsvDescription = null;
                FileCsvContext = null;
            }

            return success;
        }

        /// <summary>
        /// Calls the bulk-insert stored procedure with the path of the generated file. Returns
        /// Failed when the call throws or reports failure, and Completed otherwise.
        /// </summary>
        private FeedTaskStatus BulkInsertSynnexProductInventoryRecords()
        {
            FeedTaskStatus status = FeedTaskStatus.Unkown;

            ReportStatus(ProgressMessage, "Importing Synnex Product Inventory records");

            try
            {
                // The stored procedure returns a nullable int. Only null and -1 are treated as
                // failure.
                int? result;

                // Create a new instance of the Vault dbContext to work with Synnex Price Inventory records.
                using (VaultDbContext db = new VaultDbContext())
                {
                    // Increase the database timeout timer.
                    IObjectContextAdapter objectContextAdapter = (IObjectContextAdapter)db;
                    ObjectContext objectContext = objectContextAdapter.ObjectContext;
                    objectContext.CommandTimeout = 900;

                    // The path is passed to the database, so it must be reachable from where the
                    // procedure runs, not only from this process.
                    result = db.spBulkInsertSynnexInventory(FileBulkImportFullPath);
                }

                // Any other value, including 0, counts as success.
                if ((result == null) || (result == -1))
                {
                    ReportStatus(ProgressMessage, "Error performing Synnex Product Inventory record Import.  No records will be processed.");

                    // This overload sends the error email without an exception object, because no
                    // exception was thrown here.
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail("VendorProcessor", TaskDescription + " BulkInsertSynnexProductInventoryRecords",
                        "Error performing Synnex Product Inventory record import.<br/><br />File Path: " + FileCsvFullPath);

                    status = FeedTaskStatus.Failed;
                }
            }
            catch (Exception ex)
            {
                ReportStatus(ProgressMessage, "Error performing Bulk Synnex Product Inventory record import: " + GlobalMethods.FormatErrorMessage(ex));

                Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VendorProcessor", TaskDescription + " BulkInsertSynnexProductInventoryRecords",
                    "File Path: " + FileCsvFullPath);

                status = FeedTaskStatus.Failed;
            }
            finally
            {
                // Any path that did not set Failed is promoted to Completed, so the method never
                // returns Unkown.
                if (status == FeedTaskStatus.Unkown) { status = FeedTaskStatus.Completed; }
            }

            return status;
        }


    } // End SynnexInventoryFeed Class
} // End Namespace VaultIntegrationProcessor.Feeds.BLL
