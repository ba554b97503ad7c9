/*
 * Schedules and runs one integration task on a BackgroundWorker and records what happened.
 * Initialize must run before Process or TimeToRunAgain, since both throw otherwise. TimeToRunAgain
 * reads the daily or interval completion flag, the retry state and the clock to decide whether a
 * run is due. Process reloads the task row, runs the subclass's DoWork, and in its finally block
 * turns the TaskStatus that DoWork left into those flags and that retry state for the next check.
 * Every ReportStatus call adds a timestamped line to the run log, and LogTaskRun saves that log
 * with the times and status after each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;
using VaultDataLayer.Models;
using Calvino.EnterpriseLibrary;
using VaultDbModel;

namespace VaultIntegrationProcessor.BLL
{
    /// <summary>
    /// Subclasses supply DoWork and must set TaskStatus to Completed or CompletedWithErrors for a
    /// non-forced run to count as done; any other status leaves the flags to the retry rules in
    /// Process.
    /// </summary>
    public abstract class BaseWorker
    {
        /// <summary>
        /// Keys both the Tasks lookup in Process and the TaskRun and integration-task rows written
        /// by LogTaskRun.
        /// </summary>
        public int TaskId = 0;
        public string TaskName = string.Empty;
        public string TaskDescription = string.Empty;
        public string TaskType = string.Empty;
        public bool TaskActive = true;
        /// <summary>
        /// Only Daily and Interval are handled below; with any other value TimeToRunAgain returns
        /// false unless ForceRun is set.
        /// </summary>
        public FrequencyType TaskFrequency;
        public bool TaskIsFtp = false;
        /// <summary>
        /// Reference point for the due checks in TimeToRunAgain, and copied into the run log and
        /// the integration-task row.
        /// </summary>
        public DateTime? TaskLastRunFileDate = null;

        /// <summary>
        /// While RetryTask is true and RetryAttempts is below 6, an incomplete run stays pending
        /// and is retried; at 6 or more the run is marked complete, both are reset and an alert
        /// email is sent.
        /// </summary>
        public bool RetryTask = false;
        public int RetryAttempts = 0;

        /// <summary>
        /// Means two things: for Daily it is the minute of the day to run (390 is 06:30), for
        /// Interval the number of minutes between runs.
        /// </summary>
        public int TaskMinutes = 0;
        public int TaskVendorId = 0;

        public Dictionary<string, string> TaskParams = new Dictionary<string, string>();

        public FeedTaskStatus TaskStatus = FeedTaskStatus.Unkown;

        /// <summary>
        /// ForceDisable outranks ForceRun in TimeToRunAgain; a forced run skips the completion and
        /// retry bookkeeping in Process and is cleared after one run.
        /// </summary>
        public bool ForceRun = false;
        public bool ForceDisable = false;
        public bool UseLocalFiles = false;

        public string LastFileName = string.Empty;


        private BackgroundWorker bgWorker = null;
        private bool initialized = false;
        /// <summary>
        /// Set at construction and again at each Process start, so interval elapsed time counts
        /// from the last start, or from creation before the first run.
        /// </summary>
        private DateTime lastStartTime;
        private DateTime lastEndTime;
        private DateTime lastUpdateTime;

        /// <summary>
        /// Cleared by TimeToRunAgain on a new day or after the interval passes, and set by Process
        /// when a run finishes or its retries run out.
        /// </summary>
        private bool dailyRunComplete = false;
        private bool intervalRunComplete = false;

        private ThreadStatus status = new ThreadStatus();

        public DateTime LastRunDate;
        public DateTime RunStartTime { get { return lastStartTime; } }

        /// <summary>
        /// Run log text; Process replaces it at each start so every TaskRun row holds one run's
        /// messages.
        /// </summary>
        private StringBuilder runDetails = null;

        internal BackgroundWorker Worker { get { return bgWorker; } }

        public BaseWorker()
        {
            lastStartTime = DateTime.Now;
        }

        /// <summary>
        /// Safe to call more than once; only the first call creates the worker and seeds the daily
        /// flag.
        /// </summary>
        public void Initialize()
        {
            if (!initialized)
            {
                bgWorker = new BackgroundWorker();
                bgWorker.WorkerSupportsCancellation = true;
                bgWorker.WorkerReportsProgress = true;

                if (this.TaskFrequency == FrequencyType.Daily)
                {
                    // A daily task whose time has already passed today waits for tomorrow: with
                    // TaskMinutes 360, starting at 08:15 gives 495 > 360, so the flag is true;
                    // starting at 05:00 gives 300, so it runs once 06:00 comes.
                    dailyRunComplete = (DateTime.Now.Minute + (DateTime.Now.Hour * 60) > this.TaskMinutes);
                    this.ReportStatus(100, "Initializing - Updating dailyRunComplete =  " + dailyRunComplete.ToString());
                }

                initialized = true;
            }

        }

        public void Process()
        {
            using (VaultDbContext db = new VaultDbContext())
            {
                // The row is reloaded on every run so the Active value reflects the database at
                // run time.
                Task integrationTask = db.Tasks.Where(t => t.TaskId == TaskId).FirstOrDefault();

                if (integrationTask == null)
                {
                    // A missing row still produces a logged run, and this path returns before the
                    // initialized check below.
                    ReportStatus(0, "Task is inactive " + TaskName);
                    lastEndTime = DateTime.Now;
                    this.ReportStatus(100, "Finished processing " + TaskName);
                    this.LogTaskRun();
                    return;
                }
                else
                {
                    this.TaskActive = integrationTask.Active;
                }



                if (!initialized) { throw new Exception("Not initialized"); }
                lastStartTime = DateTime.Now;
                lastUpdateTime = DateTime.Now;
                // A fresh log per run; ReportStatus only creates one when none exists yet.
                runDetails = new StringBuilder();

                // Reset before DoWork, so if DoWork throws before setting a status the finally
                // block sees a not-completed run.
                TaskStatus = FeedTaskStatus.Unkown;

                try
                {
                    ReportStatus(0, "Starting to process " + TaskName);
                    DoWork();
                }
                catch (Exception ex)
                {
                    // Exceptions from DoWork are emailed and swallowed; the finally block still
                    // updates the flags and logs the run.
                    Calvino.EnterpriseLibrary.Email.SendErrorEmail(ex, "VaultIntegratinProcessor", "Process", this.TaskDescription + " - Process: " + TaskDescription);
                }
                finally
                {
                    // Example: a daily run that ends Failed with RetryTask true and RetryAttempts
                    // 2 leaves dailyRunComplete false, so TimeToRunAgain considers a retry.
                    if (!ForceRun && (TaskFrequency == FrequencyType.Daily))
                    {
                        if (this.TaskStatus == FeedTaskStatus.Completed || this.TaskStatus == FeedTaskStatus.CompletedWithErrors)
                        {
                            dailyRunComplete = true;
                            RetryTask = false;
                            RetryAttempts = 0;
                            ReportStatus(0, "Mark run complete.");
                        }
                        else if (RetryTask && (RetryAttempts < 6))
                        {
                            ReportStatus(0, "Retry Task.");
                            dailyRunComplete = false;
                        }
                        else
                        {
                            // Either no retry was requested or attempts reached 6; the task waits
                            // for its next normal schedule.
                            dailyRunComplete = true;
                            if (RetryAttempts > 0)
                            {
                                RetryTask = false;
                                RetryAttempts = 0;
                                ReportStatus(0, "Last retry attempt.  Reset task to run as normally scheduled.");
                                Calvino.EnterpriseLibrary.Email.SendErrorEmail(
                                    "VendorProcessor",
                                    this.TaskDescription + " - NoUpdatedFileFound",
                                    "Attempted to find new file 6 times, but no new file found.  Gotta do something!"
                                    );
                            }
                        }

                    }
                    // Same rules as the daily block, applied to the interval flag.
                    if (!ForceRun && (TaskFrequency == FrequencyType.Interval))
                    {

                        if (this.TaskStatus == FeedTaskStatus.Completed || this.TaskStatus == FeedTaskStatus.CompletedWithErrors)
                        {
                            intervalRunComplete = true;
                            RetryTask = false;
                            RetryAttempts = 0;
                            this.ReportStatus(0, "Mark run complete.");
                        }
                        else if (RetryTask && (RetryAttempts < 6))
                        {
                            intervalRunComplete = false;
                            ReportStatus(0, "Retry task");
                        }
                        else
                        {
                            intervalRunComplete = true;
                            if (RetryAttempts > 0)
                            {
                                ReportStatus(0, "Last retry attempt.  Reset task to run as normally scheduled.");
                                Calvino.EnterpriseLibrary.Email.SendErrorEmail(
                                    null,
                                    this.TaskDescription + " - NoUpdatedFileFound",
                                    "Attempted to find new file 6 times, but no new file found.  Gotta do something!"
                                    );
                                RetryTask = false;
                                RetryAttempts = 0;
                            }
                        }
                    }
                    if (ForceRun)
                        this.ForceRun = false;

                    // The end time set here feeds the retry wait in TimeToRunAgain and the EndDate
                    // of the logged run.
                    lastEndTime = DateTime.Now;
                    this.ReportStatus(100, "Finished processing " + TaskName);
                    this.LogTaskRun();
                }
            }
        }

        /// <summary>
        /// Steps run in order: overrides and busy check, flag resets on a new day or an elapsed
        /// interval, then the due tests. A reset and its due test can therefore fire in the same
        /// call.
        /// </summary>
        internal bool TimeToRunAgain()
        {
            if (!initialized) { throw new Exception("Not initialized"); }

            // Checked before ForceRun, so a disabled task never runs, even when forced.
            if (this.ForceDisable) return false; // task can not be run at this time
            if (ForceRun) return true;

            // Prevents a second run from starting while the worker is still processing.
            if (Worker.IsBusy) return false;

            int minutesNow;
            TimeSpan ts;
            int elapsedMinutes;

            // Minute of the day in the same units as a daily TaskMinutes, for example 14:05 gives
            // 845.
            minutesNow = DateTime.Now.Hour * 60 + DateTime.Now.Minute;

            ts = DateTime.Now - lastStartTime;
            // Truncated to whole minutes: 59.9 minutes counts as 59.
            elapsedMinutes = (int)ts.TotalMinutes;

            if (TaskFrequency == FrequencyType.Daily && dailyRunComplete)
            {
                // Detects day rollover by the date of the last start, so a run started at 00:30
                // or at 23:00 resets the flag on any later day.
                if (lastStartTime.Date < DateTime.Now.Date)
                {
                    ReportStatus(0, "Daily Task last start time (" + lastStartTime.Hour.ToString() + ") earlier than now. Reset DailyRunComplete flag");
                    dailyRunComplete = false;
                }

            }

            // Strictly greater: with TaskMinutes 30, the flag clears only once 31 whole minutes
            // have passed since the last start; the due test below then returns true in the same
            // call.
            if (TaskFrequency == FrequencyType.Interval && intervalRunComplete && (elapsedMinutes > this.TaskMinutes))
            {
                ReportStatus(0, "Interval Task. Elapse Minutes (" + elapsedMinutes.ToString() + ") greater than TaskMinutes (" + this.TaskMinutes.ToString() + "). Reset IntervalRunComplete flag");
                intervalRunComplete = false;
            }


            if (TaskFrequency == FrequencyType.Daily && !dailyRunComplete)
            {
                if (RetryTask && RetryAttempts < 6)
                {
                    ts = DateTime.Now - lastEndTime;
                    // Compares only the minutes component of the time since the last run ended.
                    if (ts.Minutes >= 20)
                    {
                        ReportStatus(0, "Daily Run Complete = FALSE.  Retry Attempt: " + RetryAttempts.ToString());
                        return true;
                    }
                }
                else if (!RetryTask && (minutesNow >= TaskMinutes))
                {
                    // With no file date the elapsed time is counted from midnight, so the run
                    // starts at the scheduled minute of the day.
                    DateTime dt = this.TaskLastRunFileDate.HasValue ? this.TaskLastRunFileDate.Value : DateTime.Today;
                    // Example: TaskMinutes 360 at 07:00 with a file date of yesterday 06:10 gives
                    // about 1490 minutes, so it runs; a file date of today 06:30 gives 30, so it
                    // waits.
                    ts = DateTime.Now - dt;
                    if (ts.TotalMinutes >= this.TaskMinutes)
                    {
                        ReportStatus(0, "Daily Run Complete = FALSE.  Task Last Run File Date (" + this.TaskLastRunFileDate.ToString() + ") Total Minutes (" + ts.TotalMinutes.ToString() + ") >= TaskMinutes (" + this.TaskMinutes.ToString() + "). Run Task.");
                        return true;
                    }
                }
            }

            if (TaskFrequency == FrequencyType.Interval && !intervalRunComplete)
            {
                if (RetryTask && RetryAttempts < 6)
                {
                    ts = DateTime.Now - lastEndTime;
                    if (ts.Minutes >= 20)
                    {
                        ReportStatus(0, "Interval Run Complete = FALSE.  Retry Attempt: " + RetryAttempts.ToString());
                        return true;
                    }
                }
                else if (!RetryTask)
                {
                    // elapsedMinutes is 0 right after construction, when lastStartTime was just set,
                    // so the first check falls back to the last file date.
                    if (elapsedMinutes == 0)
                    {
                        // Without a file date the span is about zero, so only a TaskMinutes of 0
                        // or less passes this test.
                        DateTime dt = this.TaskLastRunFileDate.HasValue ? this.TaskLastRunFileDate.Value : DateTime.Now;
                        ts = DateTime.Now - dt;
                        if (ts.TotalMinutes >= this.TaskMinutes)
                        {
                            ReportStatus(0, "Interval Run Complete = FALSE.  Elapse Minutes = 0.  Task Last Run File Date (" + this.TaskLastRunFileDate.ToString() + ") Total Minutes (" + ts.TotalMinutes.ToString() + ") >= TaskMinutes (" + this.TaskMinutes.ToString() + "). Run Task.");
                            return true;
                        }
                    }
                    else if (elapsedMinutes > this.TaskMinutes)
                    {
                        // Strict comparison, matching the reset condition above.
                        ReportStatus(0, "Interval Run Complete = FALSE. Elapsed Minutes (" + elapsedMinutes.ToString() + ") > TaskMinutes(" + this.TaskMinutes + "). Run Task.");
                        return true;
                    }
                }
            }


            return false;
        }

        /// <summary>
        /// Two independent best-effort writes: a TaskRun history row, then the summary fields on
        /// the integration-task row. A failure in either is swallowed, so logging cannot fail a
        /// run.
        /// </summary>
        private void LogTaskRun()
        {
            // Log to VAUlt Database
            try
            {
                using (VaultDbContext db = new VaultDbContext())
                {
                    // StartDate and EndDate come from the same run's lastStartTime and lastEndTime
                    // set in Process.
                    db.TaskRuns.Add(new TaskRun
                    {
                        CreateDate = DateTime.Now,
                        TaskId = this.TaskId,
                        StartDate = lastStartTime,
                        EndDate = lastEndTime,
                        FileDate = this.TaskLastRunFileDate,
                        Result = this.TaskStatus.ToString(),
                        LogDetails = runDetails.ToString()
                    });
                    db.SaveChanges();
                }
            }
            catch (Exception)
            {
                // Ignore errors for now.
            }

            // Update IntegrationTask Table for Web display

            try
            {
                // Reading and writing use separate repository instances, so the entity is updated
                // through a second repository with ObjectState marked Modified.
                Task integrationTask = null;
                using (AdminRepository repo = new AdminRepository())
                {
                    integrationTask = repo.GetIntegrationTask(this.TaskId);
                }

                if (integrationTask != null)
                {
                    bool taskChanged = false;
                    if (integrationTask.LastRunDate != DateTime.Now)
                    {
                        integrationTask.LastRunDate = DateTime.Now;
                        taskChanged = true;
                    }
                    if (integrationTask.LastRunResult != this.TaskStatus.ToString())
                    {
                        integrationTask.LastRunResult = this.TaskStatus.ToString();
                        taskChanged = true;
                    }
                    if (integrationTask.LastRunDetails != runDetails.ToString())
                    {
                        integrationTask.LastRunDetails = runDetails.ToString();
                        taskChanged = true;
                    }
                    if (integrationTask.LastFileDate != this.TaskLastRunFileDate)
                    {
                        integrationTask.LastFileDate = this.TaskLastRunFileDate;
                        taskChanged = true;
                    }
                    if (integrationTask.LastFileName != this.LastFileName)
                    {
                        integrationTask.LastFileName = this.LastFileName;
                        taskChanged = true;
                    }

                    // The write is skipped only when no compared field has changed.
                    if (taskChanged)
                    {
                        integrationTask.ObjectState = ObjectState.Modified;
                        integrationTask.ModifyDate = DateTime.Now;
                        integrationTask.ModifyUser = 52;
                        using (AdminRepository repo = new AdminRepository())
                        {
                            repo.InsertOrUpdateIntegrationTask(integrationTask);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Ignore errors for now.
            }
        }

        /// <summary>
        /// Never throws: it adds a timestamped line to the run log, then posts a ThreadStatus
        /// through ReportProgress. Any failure, including a null worker before Initialize, is
        /// swallowed after the log line has already been added.
        /// </summary>
        public void ReportStatus(int paramPercentComplete, string paramMessage)
        {
            try
            {
                ThreadStatus status = new ThreadStatus();
                lastUpdateTime = DateTime.Now;

                // Lets status reports made before Process starts a run, such as the one from
                // Initialize, still be recorded.
                if (runDetails == null)
                    runDetails = new StringBuilder();

                runDetails.AppendLine(lastUpdateTime.ToShortDateString() + " " + lastUpdateTime.ToShortTimeString() + " - " + paramMessage);

                status.WorkerDescription = TaskDescription;
                status.WorkerName = TaskName;
                // The managed thread id prefix shows which thread each message came from.
                status.Message = string.Format("({0}) {1}", Thread.CurrentThread.ManagedThreadId, paramMessage);

                // Requires WorkerReportsProgress, which Initialize sets; the ThreadStatus goes out
                // as the UserState of the progress event.
                bgWorker.ReportProgress(paramPercentComplete, status);

                // Every status message adds 50 ms to the calling thread's run.
                Thread.Sleep(50);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Runs inside Process; the TaskStatus it leaves decides whether the run counts as
        /// complete.
        /// </summary>
        public abstract void DoWork();

    }

    
}
