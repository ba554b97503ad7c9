/*
 * Checks how task workers are created, scheduled, started, stopped and forced, and that an error
 * email reaches an SMTP server. The tests drive the main window through its private members,
 * reached by reflection with TestDb.Invoke and TestDb.Field, and read results back from the
 * per-test database. SmtpSink listens on loopback and records each SMTP session, so the email test
 * can search the raw transcript.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using VaultIntegrationProcessor.BLL;
using Xunit;

namespace VaultIntegrationProcessor.Tests
{
    public class SchedulingTests
    {
        [Fact]
        public void Every_registered_task_name_gets_its_worker()
        {
            string[] names = { "ScheduledExports", "AmazonTrackingExportRenroTix", "AmazonTrackingExportGadzooks", "AmazonExportSam", "AmazonExportLee",
                "AmazonExportCmax", "AmazonExportCmax2", "AmazonExportGadzooksCmax", "RakutenRenroTixCmaxExport", "NeweggInventoryExport",
                "NeweggBusinessInventoryExport", "AmazonExportGadzooksAppEagle", "AmazonExportGadzooksBQool", "AmazonExportGadzooksFeedvisor",
                "RakutenRenroTixInventoryExport", "RakutenRenroTixTrackingExport", "IngramMicroCategoryFeed", "SynnexCategoryFeed",
                "DAndHCategoryFeed", "IngramMicroPriceFeed", "IngramMicroAvailabilityFeed", "TechDataProductFeed",
                "TechDataPriceFeed", "TechDataAvailabilityFeed", "DAndHPriceAvailabilityFeed", "SynnexPriceAvailFeed", "SynnexInventoryFeed",
                "ArbitechPriceAvailabilityFeed", "BlueStarPriceAvailabilityFeed", "CdwPriceFeed", "TigerDirectPriceAvailabilityFeed",
                "AsiPriceAvailabilityFeed", "SuppliesNetworkPriceAvailabilityFeed", "EtilizeMfgNameXrefFeed",
                "VendorOrdersStatusUpdate", "VendorOrderTrackingUpdate", "AmazonGetOrdersGadzooks" };
            // Only a non-null worker is checked here, not which worker type each name yields.
            foreach (string name in names)
                Assert.NotNull(WorkerFactory.GetWorker(name));
            // The factory is expected to reject this name with an ApplicationException rather than
            // return null.
            Assert.Throws<ApplicationException>(() => WorkerFactory.GetWorker("QuickBooksDataUpdates"));
        }

        [Fact]
        public void A_due_task_runs_on_its_worker_and_logs_its_run()
        {
            using (var db = new TestDb())
            {
                string dir = db.Folder("out");
                // An Interval task with 0 minutes, given as name/value parameter pairs the export
                // folder and file name it writes to.
                db.AddTask(1, "AmazonExportGadzooksCmax", "Interval", 0, null, "ExportFilePath", dir, "ExportFileName", "cmax");
                var form = new frmMain();
                // Invokes the private timer handler directly, so no real timer or message loop is
                // needed; the tick is expected to load the task and start it.
                TestDb.Invoke(form, "timer1_Tick", null, EventArgs.Empty);
                // Single also asserts that the tick loaded exactly one worker.
                var worker = ((BaseWorkers)TestDb.Field(form, "_workers")).Single();

                // The run finishes in the background, so this polls up to 200 × 100 ms = 20 s
                // until some task has a result. SQLite returns COUNT as a boxed long, so it is
                // compared with 0L, because a boxed long never equals an int 0.
                for (int i = 0; i < 200 && db.Scalar("SELECT COUNT(*) FROM Tasks WHERE LastRunResult IS NOT NULL").Equals(0L); i++) Thread.Sleep(100);

                Assert.Equal("Completed", db.Scalar("SELECT Result FROM TaskRuns WHERE TaskId = 1"));
                Assert.Equal("Completed", db.Scalar("SELECT LastRunResult FROM Tasks WHERE TaskId = 1"));
                Assert.Contains("Starting to process", (string)db.Scalar("SELECT LastRunDetails FROM Tasks WHERE TaskId = 1"));
                // Exactly one export file is expected in the folder named by ExportFilePath.
                Assert.Single(Directory.GetFiles(dir));
            }
        }

        [Fact]
        public void Schedule_rules_decide_when_a_task_is_due()
        {
            using (var db = new TestDb())
            {
                // Current minute of the day, from 0 to 1439; at 14:20 it is 860.
                int minuteOfDay = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
                db.AddTask(1, "AmazonExportSam", "Interval", 30, null);
                // Task 1 last produced a file 5 minutes ago, inside its 30-minute interval, so it
                // is expected not to be due.
                db.Exec("UPDATE Tasks SET LastFileDate = @p0 WHERE TaskId = 1", DateTime.Now.AddMinutes(-5));
                db.AddTask(2, "AmazonExportLee", "Interval", 30, null);
                // Task 2's last file is 45 minutes old, past the 30-minute interval, so it is
                // expected to be due.
                db.Exec("UPDATE Tasks SET LastFileDate = @p0 WHERE TaskId = 2", DateTime.Now.AddMinutes(-45));
                // A Daily task set five minutes ahead. Math.Min caps it at 1439, the last minute
                // of the day, so at 14:20 the value is 865.
                db.AddTask(3, "NeweggInventoryExport", "Daily", Math.Min(minuteOfDay + 5, 1439), null);
                var workers = db.LoadWorkers().ToDictionary(w => w.TaskName);

                Assert.False(workers["AmazonExportSam"].TimeToRunAgain());
                Assert.True(workers["AmazonExportLee"].TimeToRunAgain());
                Assert.False(workers["NeweggInventoryExport"].TimeToRunAgain());
                // ForceRun is expected to make a task due even inside its interval.
                workers["AmazonExportSam"].ForceRun = true;
                Assert.True(workers["AmazonExportSam"].TimeToRunAgain());
            }
        }

        [Fact]
        public void A_daily_task_runs_at_its_minute_without_a_file_date_and_again_the_next_day()
        {
            using (var db = new TestDb())
            {
                db.AddTask(1, "AmazonExportSam", "Daily", 1439, null);
                db.AddTask(2, "AmazonExportLee", "Daily", 1439, null);
                var workers = db.LoadWorkers().ToDictionary(w => w.TaskName);
                var first = workers["AmazonExportSam"];
                // The loaded schedule minute is overwritten on the worker itself; 1 means 00:01.
                first.TaskMinutes = 1;
                // The assertion is skipped during minute 0 of the day, before the task's minute
                // has come.
                if (DateTime.Now.Hour * 60 + DateTime.Now.Minute >= 1)
                    Assert.True(first.TimeToRunAgain());

                // Yesterday's run started at 00:30, in hour zero.
                var next = workers["AmazonExportLee"];
                next.TaskMinutes = 0;
                next.TaskLastRunFileDate = DateTime.Today.AddDays(-1);
                // dailyRunComplete and lastStartTime are private, so reflection sets them.
                // Together with yesterday's file date they describe a daily run finished
                // yesterday, which must not block today's run.
                typeof(BaseWorker).GetField("dailyRunComplete", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(next, true);
                typeof(BaseWorker).GetField("lastStartTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(next, DateTime.Today.AddDays(-1).AddMinutes(30));
                Assert.True(next.TimeToRunAgain());
            }
        }

        [Fact]
        public void Stop_disables_every_task_and_Run_All_returns_them_to_their_schedule()
        {
            using (var db = new TestDb())
            {
                db.AddTask(1, "AmazonExportSam", "Interval", 0, null);
                db.AddTask(2, "AmazonExportLee", "Interval", 0, null);
                var form = new frmMain();
                // LoadApplication is invoked by reflection to fill the form's _workers from the
                // active tasks.
                TestDb.Invoke(form, "LoadApplication");
                var workers = (BaseWorkers)TestDb.Field(form, "_workers");

                // After Stop, no worker is expected to be due, not even these Interval-0 tasks.
                TestDb.Invoke(form, "btnStop_Click", null, EventArgs.Empty);
                Assert.All(workers, w => Assert.False(w.TimeToRunAgain()));

                // Run, with no force-run text set by this test, is expected to make every worker
                // due again.
                TestDb.Invoke(form, "btnRun_Click", null, EventArgs.Empty);
                Assert.All(workers, w => Assert.True(w.TimeToRunAgain()));
            }
        }

        [Fact]
        public void Force_run_runs_only_the_chosen_task_after_the_prompt()
        {
            using (var db = new TestDb())
            {
                // A 600-minute interval keeps the unchosen task from being due by schedule, so
                // only the forced task should come out due.
                db.AddTask(1, "AmazonExportSam", "Interval", 600, null);
                db.AddTask(2, "AmazonExportLee", "Interval", 600, null);
                var form = new frmMain();
                TestDb.Invoke(form, "LoadApplication");
                // The next line picks task 2 in the force-run box by its description, which
                // AddTask sets to the task name plus " task".
                var workers = (BaseWorkers)TestDb.Field(form, "_workers");
                ((ComboBox)TestDb.Field(form, "cmbForceTask")).Text = "AmazonExportLee task";
                // Answers the Yes/No prompt as a user would.
                var answer = new Thread(() =>
                {
                    // Polls every 100 ms, for up to 10 s, for any open form other than the main
                    // window; that form is taken to be the Yes/No prompt.
                    for (int i = 0; i < 100; i++)
                    {
                        Thread.Sleep(100);
                        Form prompt = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is frmMain));
                        // DialogResult is set through BeginInvoke so the change runs on the
                        // prompt's own UI thread. Setting it closes the modal dialog and lets
                        // btnRun_Click return.
                        if (prompt != null) { prompt.BeginInvoke((Action)(() => prompt.DialogResult = DialogResult.Yes)); return; }
                    }
                }) { IsBackground = true };
                // Started before the click, because btnRun_Click blocks in the modal prompt until
                // the prompt is answered.
                answer.Start();

                TestDb.Invoke(form, "btnRun_Click", null, EventArgs.Empty);

                // Only the chosen task is expected to be due; the other stays on its 600-minute
                // schedule.
                Assert.True(workers.Single(w => w.TaskName == "AmazonExportLee").TimeToRunAgain());
                Assert.False(workers.Single(w => w.TaskName == "AmazonExportSam").TimeToRunAgain());
            }
        }

        [Fact]
        public void An_error_email_reaches_the_smtp_server()
        {
            using (var smtp = new SmtpSink())
            {
                // The sink is created first, so the email connection finds a listener; the task
                // label and the exception message are then searched for in the raw transcript.
                Calvino.EnterpriseLibrary.Email.SendErrorEmail(new InvalidOperationException("disk full"), "VendorProcessor", "Feed - ProcessFile", "while reading");

                Assert.Contains("Feed - ProcessFile", smtp.All);
                Assert.Contains("disk full", smtp.All);
            }
        }
    }

    /// <summary>A local SMTP server on the configured port that keeps every message it receives.</summary>
    internal class SmtpSink : IDisposable
    {
        /// <summary>
        /// Bound to loopback only, so the sink takes connections from this machine alone.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 2525);
        private readonly Thread thread;
        /// <summary>
        /// One entry per SMTP session: the full text the client sent, commands and message body
        /// together.
        /// </summary>
        public readonly System.Collections.Concurrent.ConcurrentQueue<string> Messages = new System.Collections.Concurrent.ConcurrentQueue<string>();

        public SmtpSink()
        {
            listener.Start();
            thread = new Thread(() =>
            {
                // Handles one session at a time until listener.Stop makes AcceptTcpClient throw;
                // the catch swallows that exception, so the background thread ends quietly.
                try { while (true) Messages.Enqueue(ReceiveOne(listener.AcceptTcpClient())); }
                catch (Exception) { }
            }) { IsBackground = true };
            thread.Start();
        }

        /// <summary>Every message received, once at least one has arrived (or after 5 seconds).</summary>
        public string All
        {
            get
            {
                // Waits up to 50 × 100 ms = 5 s for the first message, then returns what has
                // arrived. Messages still in flight can be missing, and an empty string comes back
                // if none arrive.
                for (int i = 0; i < 50 && Messages.IsEmpty; i++) Thread.Sleep(100);
                return string.Join("\n", Messages);
            }
        }

        /// <summary>
        /// Speaks just enough SMTP for a client: a 220 greeting, 250 to every command, 354 on DATA,
        /// 250 after the lone "." line that ends the body, and 221 on QUIT. Every line, body
        /// included, is recorded.
        /// </summary>
        private static string ReceiveOne(TcpClient client)
        {
            var all = new StringBuilder();
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream))
            using (var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" })
            {
                // The server speaks first. AutoFlush sends each reply at once, which matters
                // because the client waits for a reply before its next command.
                writer.WriteLine("220 localhost");
                bool data = false;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    all.AppendLine(line);
                    if (data)
                    {
                        // In data mode only a line holding a single dot ends the body; other body
                        // lines get no reply.
                        if (line == ".") { data = false; writer.WriteLine("250 OK"); }
                        continue;
                    }
                    // Commands are matched case-insensitively by upper-casing the line.
                    string cmd = line.ToUpperInvariant();
                    if (cmd.StartsWith("DATA")) { data = true; writer.WriteLine("354 go"); }
                    else if (cmd.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                    else writer.WriteLine("250 OK");
                }
            }
            return all.ToString();
        }

        public void Dispose()
        {
            // Stopping the listener breaks the pending AcceptTcpClient, which ends the accept
            // loop; Join then waits at most 2 s for the thread.
            listener.Stop();
            thread.Join(2000);
        }
    }
}
