/*
 * Loads the active integration tasks from the database into background workers, starts each one
 * when it is due, and writes their progress into per-task log boxes. frmMain_Load starts a
 * one-second timer. Each tick calls LoadApplication, which rebuilds the worker list when it is
 * empty or more than 24 hours old and no worker is busy. The tick then starts every idle worker
 * whose TimeToRunAgain allows it, passing the worker itself as the BackgroundWorker argument. All
 * workers share the same three BackgroundWorker handlers. The Run and Stop buttons only change the
 * ForceRun and ForceDisable flags and request cancellation; the timer loop then acts on those
 * flags.
 */
using VaultIntegrationProcessor.BLL;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Configuration;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using Calvino.IntegrationLibrary;
using System.Net.Mail;
using System.Net;

namespace VaultIntegrationProcessor
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Holds the live worker set. LoadApplication clears and refills it, and the tick, the
        /// buttons and the closing handler all iterate it.
        /// </summary>
        private BaseWorkers _workers = new BaseWorkers();
        /// <summary>
        /// Starts in 1900 so the first tick sees a span far over ten minutes; the tick moves it to
        /// now whenever ten or more minutes have passed.
        /// </summary>
        private DateTime lastHeartBeat = new DateTime(1900, 1, 1);
        /// <summary>
        /// Starts in 1900 so the age check in LoadApplication reads as over 24 hours until a load
        /// succeeds at least once.
        /// </summary>
        private DateTime lastWorkerLoad = new DateTime(1900, 1, 1);

        /// <summary>
        /// Set by the Stop button and cleared on a tick once AnyWorkerBusy reports no busy worker.
        /// </summary>
        public bool TryingToStop;
        private bool reloadTasks;

        public frmMain()
        {
            InitializeComponent();
            // After these removals only the Exports and TEST pages remain visible. The hidden
            // pages' text boxes still exist, so messages routed to them are still written, just
            // not shown.
            tabPages.TabPages.Remove(tabTechData);
            tabPages.TabPages.Remove(tabAsi);
            tabPages.TabPages.Remove(tabIngramMicro);
            tabPages.TabPages.Remove(tabSynnexFeeds);
            tabPages.TabPages.Remove(tabTechData);
            tabPages.TabPages.Remove(tabDAndH);
            tabPages.TabPages.Remove(tabArbitech);
            tabPages.TabPages.Remove(tabBlueStar);
            tabPages.TabPages.Remove(tabTigerDirect);
            tabPages.TabPages.Remove(tabCdw);
            tabPages.TabPages.Remove(tabSuppliesNetwork);
            tabPages.TabPages.Remove(tabWebService);
            tabPages.TabPages.Remove(tabCdw);
            tabPages.TabPages.Remove(tabCdw);

        }
        /// <summary>
        /// Attaches the form's DoWork, ProgressChanged and RunWorkerCompleted handlers to each
        /// worker's BackgroundWorker; it runs after every reload. An exception ends the loop and is
        /// discarded, so workers after the failing one are left without handlers.
        /// </summary>
        private void LinkWorkersToUI()
        {
            try
            {
                foreach (var worker in _workers)
                {

                    // DoWork gets the worker object through e.Argument, which the tick supplies
                    // through RunWorkerAsync(worker).
                    worker.Worker.DoWork += bgWorker_DoWork;
                    worker.Worker.ProgressChanged += bgWorker_ProgressChanged;
                    worker.Worker.RunWorkerCompleted += bgWorker_RunWorkerCompleted;

                }
            }
            catch (Exception)
            {
            }

        }


        /// <summary>
        /// Builds one "&lt;description&gt; is busy" line per busy worker and returns true when the
        /// text is non-empty. For example, two busy workers give two lines and true. If iteration
        /// throws, an error email is sent and the result reflects only the lines built so far.
        /// </summary>
        private bool AnyWorkerBusy(out string paramList)
        {
            paramList = string.Empty;
            try
            {
                foreach (var worker in _workers)
                    if (worker.Worker.IsBusy)
                        paramList = paramList + worker.TaskDescription + " is busy" + Environment.NewLine;

            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, "", "FormMain - AnyWorkerBusy", "");


            }
            return (paramList != string.Empty);

        }

        /// <summary>
        /// Requests cancellation of busy workers and sets ForceDisable on every worker. CancelAsync
        /// only raises CancellationPending, so a running Process stops only if it checks that flag.
        /// CancelAsync throws when WorkerSupportsCancellation is false; the catch then emails the
        /// error, and the remaining workers stay enabled.
        /// </summary>
        private void StopTheWorkers()
        {
            try
            {
                foreach (var worker in _workers)
                {
                    if (worker.Worker.IsBusy)
                        worker.Worker.CancelAsync();
                    worker.ForceDisable = true;
                }
            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, "", "FormMain - StopTheWorkers", "");
            }

        }


        #region BackgroundWorker methods

        /// <summary>
        /// Runs on a pool thread. Catching here means RunWorkerCompleted never sees an Error from
        /// Process; failures are reported only by the error email.
        /// </summary>
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var worker = e.Argument as BaseWorker;
                if (worker != null)
                    worker.Process();

            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, "", "FormMain", "");
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the context that called RunWorkerAsync, which is the
        /// timer tick on the UI thread, so text boxes are updated directly without Invoke.
        /// </summary>
        private void bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                var threadStatus = e.UserState as ThreadStatus;
                if (threadStatus != null)
                {
                    // WorkerName chooses the target box; names not in the mapping fall back to
                    // txtMsgLog.
                    TextToDisplay(GetReportStatusTextbox(threadStatus.WorkerName),
                        $"{threadStatus.WorkerDescription} {threadStatus.Message}");
                    // Only the start and finish messages are copied to the main log, so it stays a
                    // short summary while the detail goes to the per-task box.
                    if (threadStatus.Message.Contains("Starting to process")
                        || threadStatus.Message.Contains("Finished processing"))
                        TextToDisplay(txtMsgLog,
                            $"{threadStatus.WorkerDescription} {threadStatus.Message}");
                }
            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, "", "FormMain", "");
            }
        }

        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Logs only when the completion arguments carry a ThreadStatus; otherwise nothing
                // is written.
                var threadStatus = e.UserState as ThreadStatus;
                if (threadStatus != null)
                    TextToDisplay(txtMsgLog,
                        $"{threadStatus.WorkerDescription} {threadStatus.Message}");
            }
            catch (Exception ex)
            {
                Email.SendErrorEmail(ex, "", "FormMain error", "");
            }
        }

        #endregion
        private void frmMain_Load(object sender, EventArgs e)
        {
            // The first tick, and so the first task load, comes one second after the form loads;
            // the tick then switches the timer to a 30-second interval.
            timer1.Interval = 1000;
            timer1.Enabled = true;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer stays off while the tick works, and the finally block turns it back on
                // at 30 seconds even if loading or starting throws.
                timer1.Enabled = false;
                LoadApplication();
                var span = DateTime.Now - lastHeartBeat;
                if (span.TotalMinutes >= 10)
                    lastHeartBeat = DateTime.Now;
                string busyList;
                // Stop mode ends only once every worker is idle.
                if (TryingToStop && !AnyWorkerBusy(out busyList))
                    TryingToStop = false;

                foreach (var worker in _workers)
                {
                    if (worker.Worker.IsBusy || !worker.TimeToRunAgain()) continue;

                    // The checkbox is read at each start, so changing it affects the next run of
                    // each worker rather than runs already in progress.
                    worker.UseLocalFiles = chkUseLocalFiles.Checked;
                    worker.Worker.RunWorkerAsync(worker);
                }
            }
            catch (Exception ex)
            {
                TextToDisplay(txtMsgLog, GlobalMethods.FormatErrorMessage(ex));
            }
            finally
            {
                timer1.Interval = 30000;
                timer1.Enabled = true;
            }
        }


        #region Control Management

        /// <summary>
        /// Disables every worker and cancels the busy ones. Workers stay disabled until a later Run
        /// click clears ForceDisable.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            TextToDisplay(txtMsgLog, string.Format("{0} {1}", "Attempting to stop task(s).", cmbForceTask.Text));
            TryingToStop = true;
            StopTheWorkers();
            SetProcessThreadLabel("None");
        }

        /// <summary>
        /// Both branches first stop everything and then reset the flags. With "Run All", every
        /// worker ends with ForceRun and ForceDisable false and resumes its normal schedule on a
        /// later tick once idle.
        /// </summary>
        private void btnRun_Click(object sender, EventArgs e)
        {
            if (cmbForceTask.Text == "Run All")
            {
                TextToDisplay(txtMsgLog, string.Format("{0} {1}", "Forcing Run of Task: ", cmbForceTask.Text));
                SetProcessThreadLabel(cmbForceTask.Text);

                StopTheWorkers();
                foreach (var worker in _workers)
                {
                    worker.ForceRun = false;
                    worker.ForceDisable = false;
                }
            }
            else
            {
                // Only workers whose TaskDescription equals the selected text get ForceRun and
                // stay enabled; all others are disabled. If several tasks share a description, all
                // of them are forced.
                if (MessageBox.Show("Are you sure you want to stop all threads and only perform " + cmbForceTask.Text + "?", "Force a Run", MessageBoxButtons.YesNo) ==
                    DialogResult.Yes)
                {
                    TextToDisplay(txtMsgLog, string.Format("{0} {1}", "Forcing Run of Task: ", cmbForceTask.Text));
                    SetProcessThreadLabel(cmbForceTask.Text);

                    StopTheWorkers();
                    foreach (var worker in _workers)
                    {
                        if (cmbForceTask.Text == worker.TaskDescription)
                        {
                            worker.ForceRun = true;
                            worker.ForceDisable = false;
                        }
                        else
                        {
                            worker.ForceRun = false;
                            worker.ForceDisable = true;
                        }
                    }
                }
            }
        }
        #endregion

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {

            try
            {
                string busyList;
                if (AnyWorkerBusy(out busyList))
                    switch (e.CloseReason)
                    {
                        // A user close is refused while any worker is busy, and the busy list is
                        // shown.
                        case CloseReason.UserClosing:
                            MessageBox.Show(busyList + "Cannot close while tasks are processing.  Stop threads first.");
                            e.Cancel = true;
                            break;
                        // For other close reasons, such as a system shutdown, cancellation is
                        // requested and the UI thread then blocks for 20 seconds. Worker progress
                        // and completion events cannot be handled during that wait.
                        default:
                            // stop all threads and wait.
                            StopTheWorkers();

                            // wait for 20 seconds
                            System.Threading.Thread.Sleep(1000 * 20);

                            break;
                    }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Rebuilds the worker list from the active tasks in vIntegrationTasks, attaching each
        /// task's parameters from vIntegrationParameters.
        /// </summary>
        private void LoadApplication()
        {
            var span = DateTime.Now - lastWorkerLoad;
            string busyList;

            // && binds before ||, so this returns when the list is non-empty and under 24 hours
            // old, or when any worker is busy. For example, a list loaded 3 hours ago is kept, and
            // one loaded 25 hours ago is rebuilt unless a worker is running.
            if (_workers.Count != 0 && span.TotalHours < 24 || AnyWorkerBusy(out busyList)) return;

            // Clear values from the controls

            TextToDisplay(txtMsgLog, "Loading tasks...");


            _workers.Clear();


            ClearTextBoxes();


            using (var context = new VaultDbContext())
            {
                // The context only reads, so change tracking is switched off.
                context.Configuration.AutoDetectChangesEnabled = false;
                // The listed names are always excluded. The rows are fetched first and then sorted
                // by Name in memory, which sets the order of the workers and of the force-task
                // combo box.
                var tasks = (from t in context.vIntegrationTasks
                             where t.EntityActive == true
                                   && t.TaskActive == true
                                   && t.Name != "AmazonGetOrdersRenroTix"
                                   && t.Name != "AmazonGetProductCategoriesRenroTix"
                                   && t.Name != "ChannelAdvisorGetOrders"
                                   && t.Name != "ChannelAdvisorListingAllUpdates"
                                   && t.Name != "QuickBooksDataUpdates"
                                   && t.Name != "CnetGetDataUpdates"
                             select t).ToList().OrderBy(t => t.Name);

                foreach (var objTask in tasks)
                {
                    try
                    {
                        // Task names the factory does not recognise return null and are skipped
                        // without any message.
                        var tempWorker = WorkerFactory.GetWorker(objTask.Name);
                        if (tempWorker != null)
                        {
                            tempWorker.TaskId = objTask.TaskId;
                            tempWorker.TaskName = objTask.Name;
                            tempWorker.TaskDescription = objTask.Description;
                            tempWorker.TaskType = objTask.Type;
                            tempWorker.TaskIsFtp = objTask.IsFtp;
                            // Enum.Parse throws when the stored Frequency text names no
                            // FrequencyType member. The catch below then logs the message and that
                            // task gets no worker.
                            tempWorker.TaskFrequency = (FrequencyType)Enum.Parse(typeof(FrequencyType), objTask.Frequency);
                            tempWorker.TaskMinutes = Convert.ToInt32(objTask.Minutes);
                            tempWorker.TaskLastRunFileDate = objTask.LastRunFileDate;
                            tempWorker.LastFileName = objTask.LastFileName;

                            // With no VendorId, TaskVendorId keeps the worker's default value.
                            if (objTask.VendorId != null)
                                tempWorker.TaskVendorId = (int)objTask.VendorId;

                            // fill parameters collection
                            var paramList = (from p in context.vIntegrationParameters
                                             where p.TaskId == objTask.TaskId
                                             select p).ToList();

                            foreach (var param in paramList)
                            {
                                tempWorker.TaskParams.Add(param.ParamName, param.ParamValue);
                            }

                            // Initialize runs after all task fields and parameters are set and
                            // before the worker joins the list, so a worker that fails to
                            // initialise is never scheduled.
                            tempWorker.Initialize();

                            _workers.Add(tempWorker);
                        }

                        // Updated after each task that completes without an exception, including
                        // skipped unknown names. If there are no tasks, the list stays empty and
                        // the next tick reloads again.
                        lastWorkerLoad = DateTime.Now;
                    }
                    catch (Exception ex)
                    {
                        TextToDisplay(txtMsgLog, ex.Message);
                    }
                }
            }


            // The combo box is rebuilt from the new workers, so a forced-task selection does not
            // survive a reload.
            PopulateFeedComboBox();

            // link UI events and the event control loading
            LinkWorkersToUI();

            // start processing...
            TextToDisplay(txtMsgLog, "Starting timer...");

            // The timer is re-enabled here as well as in the tick's finally block, at the same
            // 30-second interval.
            timer1.Enabled = true;
            reloadTasks = false;
            timer1.Interval = 30000;
        }



        // Logging FUNCTIONS

        private void ClearTextBoxes()
        {
            // Wipes every per-task log, including boxes on hidden pages, before a reload.
            txtIngramMicroAvail.Clear();
            txtIngramMicroPrice.Clear();
            txtIngramMicroCat.Clear();
            txtSynnexPriceAvail.Clear();
            txtSynnexCat.Clear();
            txtTechDataProduct.Clear();
            txtTechDataPrice.Clear();
            txtTechDataAvail.Clear();
            txtDAndHProdAvail.Clear();
            txtDAndHCategory.Clear();
            txtAmazonInventory.Clear();
            txtAmazonCmax.Clear();
            txtNewegg.Clear();
            txtScheduledExports.Clear();
            txtSynnexInventory.Clear();
            txtAmazonGetOrders.Clear();
            txtGetVendorOrderDetails.Clear();
            txtGetVendorOrderTracking.Clear();
            txtAmazonTracking.Clear();
            txtArbitechPriceAvail.Clear();
            txtBlueStar.Clear();
            txtAppEagleExport.Clear();
            txtCdwPriceAvailability.Clear();
            txtTigerDirectPriceAvailability.Clear();
            txtFeedvisorExport.Clear();
            txtRakutenInventory.Clear();
            txtRakutenTracking.Clear();
            txtRakutenCmax.Clear();
            txtTigerDirectPriceAvailability.Clear();
            txtAsiPriceAvailability.Clear();
            txtSuppliesNetworkPriceAvailability.Clear();
        }



        /// <summary>
        /// Maps a worker name to its log box; several related names share one box. Any unlisted
        /// name, including an empty one, gets txtMsgLog.
        /// </summary>
        private TextBox GetReportStatusTextbox(string taskName)
        {
            switch (taskName)
            {
                case "IngramMicroAvailabilityFeed":
                    return txtIngramMicroAvail;
                case "IngramMicroPriceFeed":
                    return txtIngramMicroPrice;
                case "IngramMicroCategoryFeed":
                    return txtIngramMicroCat;
                case "SynnexPriceAvailFeed":
                    return txtSynnexPriceAvail;
                case "SynnexCategoryFeed":
                    return txtSynnexCat;
                case "TechDataProductFeed":
                    return txtTechDataProduct;
                case "TechDataPriceFeed":
                    return txtTechDataPrice;
                case "TechDataAvailabilityFeed":
                    return txtTechDataAvail;
                case "DAndHPriceAvailabilityFeed":
                    return txtDAndHProdAvail;
                case "DAndHCategoryFeed":
                    return txtDAndHCategory;
                case "AmazonExportSam":
                case "AmazonExportLee":
                    return txtAmazonInventory;
                case "AmazonExportCmax":
                case "AmazonExportCmax2":
                case "AmazonExportGadzooksCmax":
                    return txtAmazonCmax;
                case "NeweggInventoryExport":
                case "NeweggBusinessInventoryExport":
                    return txtNewegg;
                case "ScheduledExports":
                    return txtScheduledExports;
                case "SynnexInventoryFeed":
                    return txtSynnexInventory;
                case "AmazonGetOrdersRenroTix":
                case "AmazonGetOrdersGadzooks":
                    return txtAmazonGetOrders;
                case "VendorOrdersStatusUpdate":
                    return txtGetVendorOrderDetails;
                case "VendorOrderTrackingUpdate":
                    return txtGetVendorOrderTracking;
                case "AmazonTrackingExportRenroTix":
                case "AmazonTrackingExportGadzooks":
                    return txtAmazonTracking;
                case "ArbitechPriceAvailabilityFeed":
                    return txtArbitechPriceAvail;
                case "BlueStarPriceAvailabilityFeed":
                    return txtBlueStar;
                case "AmazonExportGadzooksAppEagle":
                case "AmazonExportGadzooksBQool":
                    return txtAppEagleExport;
                case "TigerDirectPriceAvailabilityFeed":
                    return txtTigerDirectPriceAvailability;
                case "CdwPriceFeed":
                    return txtCdwPriceAvailability;
                case "AmazonExportGadzooksFeedvisor":
                    return txtFeedvisorExport;
                case "RakutenRenroTixInventoryExport":
                    return txtRakutenInventory;
                case "RakutenRenroTixCmaxExport":
                    return txtRakutenCmax;
                case "RakutenRenroTixTrackingExport":
                    return txtRakutenTracking;
                case "AsiPriceAvailabilityFeed":
                    return txtAsiPriceAvailability;
                case "SuppliesNetworkPriceAvailabilityFeed":
                    return txtSuppliesNetworkPriceAvailability;
                default:
                    return txtMsgLog;
            }
        }

        /// <summary>
        /// The suffix is appended without a separator, so "Run All" with local files checked shows
        /// "Run AllLocal File(s)". The label is only refreshed by the buttons and by
        /// PopulateFeedComboBox, not when the checkbox changes.
        /// </summary>
        private void SetProcessThreadLabel(string paramThreadName)
        {
            var tempName = paramThreadName;
            if (chkUseLocalFiles.Checked)
                tempName += "Local File(s)";
            lblSetToProcess.Text = tempName;

        }


        /// <summary>
        /// Prepends a timestamped line, so the newest entry is on top. Keeping the first 8000
        /// characters drops the oldest text at the bottom; for example, a 7990-character log plus a
        /// 30-character entry is cut back to 8000. Any exception, such as a null box, is discarded.
        /// </summary>
        private void TextToDisplay(TextBox paramTextBox, string paramMsg)
        {
            try
            {
                var logText = Environment.NewLine + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString() + " " +
                           paramMsg + paramTextBox.Text;
                if (logText.Length > 8000)
                    logText = logText.Substring(0, 8000);

                paramTextBox.Text = logText;
            }
            catch (Exception)
            {
            }
        }

        private void PopulateFeedComboBox()
        {
            cmbForceTask.Items.Clear();
            foreach (var worker in _workers)
            {
                cmbForceTask.Items.Add(worker.TaskDescription);
            }
            // "Run All" is put in slot 0 and selected. btnRun_Click compares the selected text
            // with this exact string to choose between forcing one task and resuming all tasks.
            cmbForceTask.Items.Insert(0, "Run All");
            cmbForceTask.SelectedIndex = 0;
            SetProcessThreadLabel("Run All");
        }

        /// <summary>
        /// Runs several email tests in turn: three GlobalMethods sends keyed by processor name, a
        /// direct SmtpClient send, and a GlobalMethods send with the entered settings. Each test
        /// has its own try, so a failure is recorded and the next test still runs.
        /// </summary>
        private void btnSendEmail_Click(object sender, EventArgs e)
        {
            var emailStatus = new StringBuilder();
            try
            { GlobalMethods.SendErrorEmail("VendorProcessor", "Testing Email", "Testing Email"); }
            catch (Exception ex)
            { emailStatus.AppendLine("Error sending VendorProcessor: " + ex.ToString()); }
            try
            { GlobalMethods.SendErrorEmail("MarketplaceProcessor", "Testing Email", "Testing Email"); }
            catch (Exception ex)
            { emailStatus.AppendLine("Error sending MarketplaceProcessor: " + ex.ToString()); }
            try
            { GlobalMethods.SendErrorEmail("VpcProcessor", "Testing Email", "Testing Email"); }
            catch (Exception ex)
            { emailStatus.AppendLine("Error sending VpcProcessor: " + ex.ToString()); }

            var to = txtTestEmailTo.Text.Trim();
            var from = txtTestEmailFrom.Text.Trim();
            var emailServer = txtEmailServer.Text.Trim();
            var credUserName = txtTestEmailCredUserName.Text.Trim();
            var credUserPassword = txtTestEmailCredUserPassword.Text.Trim();
            // An empty From or To field makes the MailMessage constructor throw, and this line is
            // outside any try block in this handler.
            var msg = new MailMessage(from, to, "Test Email - SQL Server", "Test Email from Vault IntegrationProcesser/SQL Server");
            var smtp = new SmtpClient();
            // If no server is entered, the SmtpClient keeps whatever host the application's mail
            // configuration supplies. Credentials are set only when both the user name and the
            // password are given.
            if (!string.IsNullOrEmpty(emailServer)) smtp.Host = emailServer;
            if (!string.IsNullOrEmpty(credUserName) && !string.IsNullOrEmpty(credUserPassword))
                smtp.Credentials = new NetworkCredential(credUserName, credUserPassword);
            try
            {
                smtp.Send(msg);
                emailStatus.AppendLine("Button Email - No errors");
            }
            catch (Exception ex)
            {
                emailStatus.AppendLine("Button Email - Errors: " + ex.ToString());
            }
            smtp.Dispose();
            msg.Dispose();
            try
            {
                // The value returned by this GlobalMethods.SendErrorEmail overload is written into
                // the report as-is.
                emailStatus.AppendLine("GlobalMethods: " + GlobalMethods.SendErrorEmail(to, from, "", emailServer, credUserName, credUserPassword));
            }
            catch (Exception ex)
            {
                emailStatus.AppendLine("Globalmethods Error: " + ex.ToString());
            }



            // Replaces the earlier report with the collected results of all the tests.
            txtTestResponse.Text = emailStatus.ToString();
        }

    }

}
