using System.Linq;
using VaultIntegrationProcessor.BLL;
using Xunit;

namespace VaultIntegrationProcessor.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void LoadApplication_loads_active_task_with_its_parameters()
        {
            using (var db = new TestDb())
            {
                db.AddTask(1, "ScheduledExports", "Interval", 15, 7, "ExportFilePath", "/tmp/", "ExportNotification", "ops@mail.example");
                db.AddTask(2, "AmazonExportSam", "Daily", 120, null);
                db.Exec("UPDATE Tasks SET Active = 0 WHERE TaskId = 2");

                var workers = db.LoadWorkers();

                var worker = Assert.Single(workers);
                Assert.IsType<Exports.BLL.ScheduledExport>(worker);
                Assert.Equal(FrequencyType.Interval, worker.TaskFrequency);
                Assert.Equal(15, worker.TaskMinutes);
                Assert.Equal(7, worker.TaskVendorId);
                Assert.Equal("ops@mail.example", worker.TaskParams["ExportNotification"]);
            }
        }
    }
}
