using System.Diagnostics;
using System.IO;
using System.Linq;
using VaultIntegrationProcessor.BLL;
using Xunit;

namespace VaultIntegrationProcessor.Tests
{
    public class RakutenExportTests
    {
        /// <summary>A local FTP server (pyftpdlib) on port 2121 writing into the given folder.</summary>
        internal static Process StartFtp(string root)
        {
            return TestDb.StartServer("-m pyftpdlib -i 127.0.0.1 -p 2121 -d \"" + root + "\" -u feed -P secret -w", 2121);
        }

        private static string[] FtpParams(string exportDir) => new[] { "ExportFilePath", exportDir, "ExportNotification", "ops@mail.example",
            "FtpUrl", "127.0.0.1:2121", "FtpUserId", "feed", "FtpPassword", "secret", "FtpFileFolder", "/" };

        [Fact]
        public void Inventory_export_uploads_the_file_with_the_default_header_and_archives_it()
        {
            using (var db = new TestDb())
            using (var smtp = new SmtpSink())
            {
                string ftpRoot = db.Folder("ftp"), dir = db.Folder("out");
                db.AddTask(7, "RakutenRenroTixInventoryExport", "Daily", 0, null,
                    FtpParams(dir).Concat(new[] { "ExportFileName", "rakuten", "DefaultHeaderRow", "##Type=Inventory;Version=5.0" }).ToArray());
                ExportTests.AddProduct(db, 1, "V-1", 10m, 4);
                ExportTests.AddListing(db, 7, 1, "RK-1");
                ExportTests.AddListing(db, 7, 1, "RK-2");
                db.Exec("UPDATE ProductListings SET ModifyDate = '2026-01-01 08:00' WHERE Sku = 'RK-2'");
                db.Exec("UPDATE ProductListings SET ListPrice = 1234.5 WHERE Sku = 'RK-1'");

                // With no FTP server the upload fails and the file stays in the export folder.
                Assert.Equal(FeedTaskStatus.Failed, db.Run("RakutenRenroTixInventoryExport").TaskStatus);
                Assert.Single(Directory.GetFiles(dir));

                var ftp = StartFtp(ftpRoot);
                try
                {
                    var worker = db.Run("RakutenRenroTixInventoryExport");

                    Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                    var lines = File.ReadAllLines(Directory.GetFiles(ftpRoot).Single());
                    Assert.Equal("##Type=Inventory;Version=5.0", lines[0]);
                    Assert.StartsWith("B001\t1\t11\t19.99\t", lines.Last());
                    Assert.Contains("\t1234.50\t", lines[lines.Length - 2]);
                    Assert.Contains("\tRK-1", lines[lines.Length - 2]);
                    Assert.Contains("\tRK-2", lines.Last());
                    Assert.Single(Directory.GetFiles(dir + "Archive"));
                    Assert.Contains("successfully written", smtp.All);
                }
                finally { ftp.Kill(); }
            }
        }

        [Fact]
        public void Tracking_export_uploads_the_shipments_and_completes_fully_shipped_orders()
        {
            using (var db = new TestDb())
            using (var smtp = new SmtpSink())
            {
                string ftpRoot = db.Folder("ftp"), dir = db.Folder("out");
                db.AddTask(8, "RakutenRenroTixTrackingExport", "Daily", 0, null, FtpParams(dir).Concat(new[] { "ExportFileName", "rktrack" }).ToArray());
                db.Exec("INSERT INTO RakutenOrders (RakutenOrderId, OrderStatus) VALUES ('R1', 'Open'), ('R2', 'Open')");
                db.Exec("INSERT INTO RakutenOrderLines (RakutenOrderId, OrderItemId, Quantity) VALUES ('R1', 'L1', 2), ('R1', 'L2', 3), ('R2', 'L3', 4)");
                db.Exec("INSERT INTO OrderShipments (MarketplaceOrderId, OrderItemId, QtyShipped, ShipDate, TrackingType, TrackingNo) VALUES " +
                        "('R1', 'L1', 2, '2026-12-01 09:00:00', 'UPS', '1ZA'), ('R1', 'L2', 3, '2026-12-01 09:00:00', 'UPS', '1ZB'), ('R2', 'L3', 1, '2026-12-01 09:00:00', 'USPS', '94C')");

                // With no FTP server the upload fails and no order is completed.
                Assert.Equal(FeedTaskStatus.Failed, db.Run("RakutenRenroTixTrackingExport").TaskStatus);
                Assert.Equal("R1:Open,R2:Open", db.Scalar("SELECT group_concat(RakutenOrderId || ':' || OrderStatus) FROM (SELECT * FROM RakutenOrders ORDER BY 1)"));
                db.Exec("UPDATE Tasks SET LastFileDate = NULL WHERE TaskId = 8");

                var ftp = StartFtp(ftpRoot);
                try
                {
                    var worker = db.Run("RakutenRenroTixTrackingExport");

                    Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                    var lines = File.ReadAllLines(Directory.GetFiles(ftpRoot).Single());
                    Assert.Equal(4, lines.Length);
                    Assert.Contains(lines, l => l.Contains("R2") && l.Contains("94C"));
                    Assert.Equal("R1:Complete,R2:Open", db.Scalar("SELECT group_concat(RakutenOrderId || ':' || OrderStatus) FROM (SELECT * FROM RakutenOrders ORDER BY 1)"));
                }
                finally { ftp.Kill(); }
            }
        }
    }
}
