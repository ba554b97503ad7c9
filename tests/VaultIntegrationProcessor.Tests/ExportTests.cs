/*
 * Checks the export tasks, which write tab- or comma-separated listing files for marketplaces and
 * repricing tools, and the ScheduledExports task that runs queued exports and marks each one.
 * AddProduct and AddListing seed a product and a listing with fixed values, so each expected line
 * can be traced back to them. RunExport runs one export task over that data and returns the lines
 * of its file.
 */
using System.IO;
using System.Linq;
using VaultIntegrationProcessor.BLL;
using Xunit;

namespace VaultIntegrationProcessor.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Product n gets parent n, part number MPNn, UPC 0001 followed by n (00011 for product 1),
        /// description Widget n and an MSRP of twice the cost; decimals are passed as doubles, and
        /// INSERT OR IGNORE keeps a parent id that already exists from failing.
        /// </summary>
        internal static void AddProduct(TestDb db, int productId, string sku, decimal cost, int qty)
        {
            db.Exec("INSERT OR IGNORE INTO ProductParents (ProductParentId, MfgPartNo, CreateVendorId, CreateDate) VALUES (@p0, @p1, 1, '2026-01-01')", productId, "MPN" + productId);
            db.Exec("INSERT INTO Products (ProductId, ProductParentId, VendorId, MfgName, MfgPartNo, VendorSku, Valid, CreateDate, ModifyDate) VALUES (@p0, @p0, 1, 'Acme', @p1, @p2, 1, '2026-01-01', '2026-01-01')", productId, "MPN" + productId, sku);
            db.Exec("INSERT INTO ProductDescriptions (ProductId, Upc, ShortDescription, CreateDate, ModifyDate) VALUES (@p0, @p1, @p2, '2026-01-01', '2026-01-01')", productId, "0001" + productId, "Widget " + productId);
            db.Exec("INSERT INTO ProductInventories (ProductId, QtyAvailable, CreateDate, ModifyDate) VALUES (@p0, @p1, '2026-01-01', '2026-01-01')", productId, qty);
            db.Exec("INSERT INTO ProductPrices (ProductId, Msrp, UnitCost, CreateDate, ModifyDate) VALUES (@p0, @p1, @p2, '2026-01-01', '2026-01-01')", productId, (double)cost * 2, (double)cost);
        }

        /// <summary>
        /// Every listing has list price 19.99, min 15.5, max 25, MAP 18, condition 11, repricing
        /// model 3, lead time 2 and group Default; its item id is B00 followed by the product id,
        /// so B001 for product 1.
        /// </summary>
        internal static void AddListing(TestDb db, int exportTaskId, int productId, string sku)
        {
            db.Exec("INSERT INTO ProductListings (ExportTaskId, ProductId, Sku, MarketplaceItemId, MarketplaceItemIdType, ItemCondition, ListPrice, MinPrice, MaxPrice, Map, RepricingModelId, LeadTimeToShip, GroupName) " +
                    "VALUES (@p0, @p1, @p2, 'B00' || @p1, 1, 11, 19.99, 15.5, 25, 18, 3, 2, 'Default')", exportTaskId, productId, sku);
        }

        /// <summary>
        /// The data line traces to the seed: AMZ-1, UPC 00011, ASIN B001, cost 10.25, max 25, MAP
        /// 18, model 3 and quantity 4; the run must also be recorded as Completed in TaskRuns.
        /// </summary>
        [Fact]
        public void Cmax_export_writes_one_line_per_listing()
        {
            using (var db = new TestDb())
            {
                string dir = db.Folder("out");
                db.AddTask(5, "AmazonExportGadzooksCmax", "Daily", 0, null, "ExportFilePath", dir, "ExportFileName", "cmax");
                AddProduct(db, 1, "V-1", 10.25m, 4);
                AddListing(db, 5, 1, "AMZ-1");

                var worker = db.Run("AmazonExportGadzooksCmax");

                Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                var lines = File.ReadAllLines(Directory.GetFiles(dir, "cmax_*.txt").Single());
                Assert.Equal("SKU\tUPC\tASIN\tCost\tMaxPrice\tMAP\tRepricingModelId\tQuantity", lines[0]);
                Assert.Equal("AMZ-1\t00011\tB001\t10.25\t25\t18\t3\t4", lines[1]);
                Assert.Equal("Completed", db.Scalar("SELECT Result FROM TaskRuns WHERE TaskId = 5"));
            }
        }
    
        /// <summary>
        /// Queue row 1 sets ZeroQty, so its Amazon file is named with Zero and shows quantity 0;
        /// row 2, an inventory export with no ZeroQty, fails while row 6, a tracking export,
        /// completes without one; row 4's task has no listings and fails; rows 5, 7 and 8 write
        /// under the bad path and fail.
        /// </summary>
        [Fact]
        public void Scheduled_exports_run_the_queue_and_mark_each_job()
        {
            using (var db = new TestDb())
            using (var smtp = new SmtpSink())
            {
                string dir = db.Folder("out");
                db.AddTask(1, "ScheduledExports", "Interval", 0, null);
                // Export paths under a plain file cannot be written.
                string bad = db.Folder("bad") + "file/";
                File.WriteAllText(bad.TrimEnd('/'), "");
                db.AddTask(20, "AmazonExportDaily", "None", 0, null, "ExportFilePath", dir, "ExportFileName", "amazon", "Marketplace", "Amazon", "ExportNotification", "ops@mail.example;");
                db.AddTask(21, "NeweggExport", "None", 0, null, "ExportFilePath", dir, "ExportFileName", "newegg", "Marketplace", "Newegg");
                db.AddTask(22, "AmazonExportEmpty", "None", 0, null, "ExportFilePath", db.Folder("empty"), "ExportFileName", "empty", "Marketplace", "Amazon", "ExportNotification", "ops@mail.example");
                db.AddTask(23, "AppEagleExport", "None", 0, null, "ExportFilePath", bad, "ExportFileName", "appeagle", "ExportNotification", "ops@mail.example");
                db.AddTask(24, "AmazonTrackingExportDaily", "None", 0, null, "ExportFilePath", db.Folder("track"), "ExportFileName", "tracking", "SalesChannelId", "2");
                db.AddTask(25, "BQoolExport", "None", 0, null, "ExportFilePath", bad, "ExportFileName", "bqool");
                db.AddTask(26, "CmaxExport", "None", 0, null, "ExportFilePath", bad, "ExportFileName", "cmax");
                db.Exec("UPDATE Tasks SET Type = 'InventoryExport', Active = 0 WHERE TaskId IN (20, 21, 22)");
                db.Exec("UPDATE Tasks SET Type = Name, Active = 0 WHERE TaskId IN (23, 25, 26)");
                db.Exec("UPDATE Tasks SET Type = 'AmazonTracking', Active = 0 WHERE TaskId = 24");
                AddProduct(db, 1, "V-1", 10m, 4);
                AddListing(db, 20, 1, "AMZ-1");
                AddListing(db, 21, 1, "NE-1");
                AddListing(db, 23, 1, "AE-1");
                db.Exec("INSERT INTO ScheduledExports (ScheduledExportId, ExportTaskId, ZeroQty) VALUES (1, 20, 1), (2, 21, NULL), (3, 21, 0), (4, 22, 0), (5, 23, 0), (6, 24, NULL), (7, 25, 0), (8, 26, 0)");

                db.Run("ScheduledExports");

                Assert.Equal("1:Complete,2:Error,3:Complete,4:Error,5:Error,6:Complete,7:Error,8:Error", db.Scalar("SELECT group_concat(ScheduledExportId || ':' || Status) FROM (SELECT * FROM ScheduledExports ORDER BY 1)"));
                Assert.Equal("Failed", db.Scalar("SELECT LastRunResult FROM Tasks WHERE TaskId = 22"));
                Assert.Equal("Completed", db.Scalar("SELECT LastRunResult FROM Tasks WHERE TaskId = 24"));
                // The Newegg file opens with a Version=2.0 line before its header, and its row
                // shows 20, the seeded MSRP of twice the cost 10, then the MAP 18.
                var amazon = File.ReadAllLines(Directory.GetFiles(dir, "amazon_*_Zero_*.txt").Single());
                Assert.StartsWith("AMZ-1\tB001\t1\t19.99\t15.5\t25\t11\t0\ta\t", amazon[1]);
                var newegg = File.ReadAllLines(Directory.GetFiles(dir, "newegg_*.txt").Single());
                Assert.Equal("Version=2.0", newegg[0]);
                Assert.StartsWith("NE-1\tAcme\tMPN1\t00011\tB001\tUSD\t20\t18\t", newegg[2]);
                Assert.Equal("Completed", db.Scalar("SELECT LastRunResult FROM Tasks WHERE TaskId = 20"));
                // The mail for task 20 states the record count, and task 22, whose export failed,
                // sends no mail naming an empty_ file.
                Assert.Contains("1 total records are on the file", smtp.All);
                Assert.DoesNotContain("empty_", smtp.All);
            }
        }

        /// <summary>
        /// Only shipments of orders on sales channel 2 are written: 222-2 belongs to channel 5, so
        /// the file holds the header and one line.
        /// </summary>
        [Fact]
        public void Tracking_export_writes_the_sales_channel_shipments()
        {
            using (var db = new TestDb())
            {
                string dir = db.Folder("out");
                db.AddTask(3, "AmazonTrackingExportGadzooks", "Daily", 0, null, "ExportFilePath", dir, "ExportFileName", "tracking", "SalesChannelId", "2");
                db.Exec("INSERT INTO AmazonOrders (AmazonOrderId, SalesChannelId, CreateDate, ModifyDate) VALUES ('111-1', 2, '2026-01-01', '2026-01-01'), ('222-2', 5, '2026-01-01', '2026-01-01')");
                db.Exec("INSERT INTO OrderShipments (MarketplaceOrderId, OrderItemId, QtyShipped, ShipDate, CarrierCode, CarrierName, TrackingNo) VALUES " +
                        "('111-1', 'I1', 2, '2026-12-01 10:00:00', 'UPS', 'UPS Ground', '1Z999'), ('222-2', 'I2', 1, '2026-12-01 10:00:00', 'USPS', 'USPS', '9400')");

                db.Run("AmazonTrackingExportGadzooks");

                var lines = File.ReadAllLines(Directory.GetFiles(dir, "tracking_*.txt").Single());
                Assert.Equal(2, lines.Length);
                Assert.StartsWith("111-1\tI1\t2\t", lines[1]);
                Assert.Contains("1Z999", lines[1]);
            }
        }
    
        /// <summary>Runs an export task for one listing and returns the lines of the file it wrote.</summary>
        private static string[] RunExport(TestDb db, string taskName)
        {
            // Task 6 and listing SKU-1 use product 1 (cost 10.25, quantity 4); Single makes the
            // call fail if the task writes more than one export_ file.
            string dir = db.Folder("out");
            db.AddTask(6, taskName, "Daily", 0, null, "ExportFilePath", dir, "ExportFileName", "export", "ExportNotification", "ops@mail.example");
            AddProduct(db, 1, "V-1", 10.25m, 4);
            AddListing(db, 6, 1, "SKU-1");
            Assert.Equal(FeedTaskStatus.Completed, db.Run(taskName).TaskStatus);
            return File.ReadAllLines(Directory.GetFiles(dir, "export_*").Single());
        }

        /// <summary>
        /// The header has 29 tab-separated columns; the row carries the listing's ASIN, prices and
        /// condition, quantity 4, and ends with quantity tiers 2, 5, 10, 25 and 50, each priced at
        /// the list price 19.99.
        /// </summary>
        [Fact]
        public void Amazon_inventory_export_writes_the_listing()
        {
            using (var db = new TestDb())
            {
                var lines = RunExport(db, "AmazonExportSam");

                Assert.Equal(29, lines[0].Split('\t').Length);
                Assert.Equal("SKU-1\tB001\t1\t19.99\t15.5\t25\t11\t4\ta\tn\tN\tN\t\t\t\t2\t19.99\tFIXED\t2\t19.99\t5\t19.99\t10\t19.99\t25\t19.99\t50\t19.99\t", lines[1]);
            }
        }

        /// <summary>
        /// Unlike the Cmax line, this one has no ASIN: it opens with SKU, UPC 00011, cost, max,
        /// MAP, model and quantity, and also holds the Buy.com venue and the Widget 1 description.
        /// </summary>
        [Fact]
        public void Rakuten_cmax_export_adds_the_venue_and_title()
        {
            using (var db = new TestDb())
            {
                var lines = RunExport(db, "RakutenRenroTixCmaxExport");

                Assert.Equal(2, lines.Length);
                Assert.Contains("Buy.com", lines[1]);
                Assert.Contains("Widget 1", lines[1]);
                Assert.StartsWith("SKU-1\t00011\t10.25\t25\t18\t3\t4", lines[1]);
            }
        }

        /// <summary>
        /// The min 15.5, max 25, MAP 18 and model 3 come from the listing, the group Default from
        /// its GroupName, and the marketplace id sits between group and min.
        /// </summary>
        [Fact]
        public void AppEagle_export_writes_the_repricing_row()
        {
            using (var db = new TestDb())
            {
                var lines = RunExport(db, "AmazonExportGadzooksAppEagle");

                Assert.Equal("SKU-1\tB001\t\tDefault\tATVPDKIKX0DER\t15.5\t25\t\t18\t3", lines[1]);
            }
        }

        /// <summary>
        /// The data row is the third line, after two header lines, and pairs the product's cost
        /// 10.25 with the listing's group, min and max.
        /// </summary>
        [Fact]
        public void BQool_export_writes_the_rule_row_with_its_cost()
        {
            using (var db = new TestDb())
            {
                var lines = RunExport(db, "AmazonExportGadzooksBQool");

                Assert.Equal("Amazon\tSKU-1\t10.25\tDefault\t15.5\t25\ta\t", lines[2]);
            }
        }

        /// <summary>
        /// Comma-separated, with the vendor SKU V-1 first, then the listing SKU, ASIN, cost 10.25,
        /// min 15.5, max 25, quantity 4 and list price 19.99.
        /// </summary>
        [Fact]
        public void Feedvisor_export_writes_a_csv_row_per_listing()
        {
            using (var db = new TestDb())
            {
                var lines = RunExport(db, "AmazonExportGadzooksFeedvisor");

                Assert.Equal(2, lines.Length);
                Assert.Equal("V-1,SKU-1,B001,10.25,15,0,15.5,25,1,,4,19.99,0", lines[1]);
            }
        }
    }
}
