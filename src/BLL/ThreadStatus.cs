/*
 * Carries a worker's name, description and message in each progress report.
 */
namespace VaultIntegrationProcessor.BLL
{
    internal class ThreadStatus
    {
        public string WorkerDescription = string.Empty;
        public string WorkerName = string.Empty;
        public string Message = string.Empty;
    }
}
