using System.IO;
using System.Linq;
using VaultIntegrationProcessor.BLL;
using Xunit;

namespace VaultIntegrationProcessor.Tests
{
    public class ExportTests
    {
        internal static void AddProduct(TestDb db, int productId, string sku, decimal cost, int qty)
        {
            db.Exec("INSERT OR IGNORE INTO ProductParents (ProductParentId, MfgPartNo, CreateVendorId, CreateDate) VALUES (@p0, @p1, 1, '2026-01-01')", productId, "MPN" + productId);
            db.Exec("INSERT INTO Products (ProductId, ProductParentId, VendorId, MfgName, MfgPartNo, VendorSku, Valid, CreateDate, ModifyDate) VALUES (@p0, @p0, 1, 'Acme', @p1, @p2, 1, '2026-01-01', '2026-01-01')", productId, "MPN" + productId, sku);
            db.Exec("INSERT INTO ProductDescriptions (ProductId, Upc, ShortDescription, CreateDate, ModifyDate) VALUES (@p0, @p1, @p2, '2026-01-01', '2026-01-01')", productId, "0001" + productId, "Widget " + productId);
            db.Exec("INSERT INTO ProductInventories (ProductId, QtyAvailable, CreateDate, ModifyDate) VALUES (@p0, @p1, '2026-01-01', '2026-01-01')", productId, qty);
            db.Exec("INSERT INTO ProductPrices (ProductId, Msrp, UnitCost, CreateDate, ModifyDate) VALUES (@p0, @p1, @p2, '2026-01-01', '2026-01-01')", productId, (double)cost * 2, (double)cost);
        }

        internal static void AddListing(TestDb db, int exportTaskId, int productId, string sku)
        {
            db.Exec("INSERT INTO ProductListings (ExportTaskId, ProductId, Sku, MarketplaceItemId, MarketplaceItemIdType, ItemCondition, ListPrice, MinPrice, MaxPrice, Map, RepricingModelId, LeadTimeToShip, GroupName) " +
                    "VALUES (@p0, @p1, @p2, 'B00' || @p1, 1, 11, 19.99, 15.5, 25, 18, 3, 2, 'Default')", exportTaskId, productId, sku);
        }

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
    }
}
