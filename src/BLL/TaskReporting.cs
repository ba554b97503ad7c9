using Calvino.EnterpriseLibrary;
using VaultDataLayer;
using VaultDataLayer.Models;
using VaultDbModel;

namespace VaultIntegrationProcessor.BLL
{
    public enum FrequencyType
    {
        None = 0,
        Daily = 1,
        Interval = 2
    }

    public enum FeedTaskStatus
    {
        /// <summary>
        /// Zero is the default, which the task treats as a run whose outcome is not yet set.
        /// </summary>
        Unkown = 0,
        Completed = 1,
        CompletedWithErrors = 2,
        Failed = 3,
        FailedNoNewFile = 4,
        Cancelled = 5
    }

    /// <summary>
    /// Levels that some workers pass as the first argument of ReportStatus, where the other
    /// workers pass 0.
    /// </summary>
    public static class ErrorLevel
    {
        public const int Status = 0;
        public const int Error = 0;
    }

    public static class TaskHelper
    {
        public static class ReportLevel
        {
            public const int Information = 0;
        }
    }
}
