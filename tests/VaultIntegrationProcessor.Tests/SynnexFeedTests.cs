/*
 * Runs the Synnex price-availability and inventory feeds over small "~"-separated files placed by
 * CategoryFeedTests.AddLocalFeed, and checks the product, price and inventory rows they leave.
 * PriceRecord builds one 70-field price record, so each test sets only the values it checks.
 */
using System.Linq;
using VaultIntegrationProcessor.BLL;
using Xunit;

namespace VaultIntegrationProcessor.Tests
{
    public class SynnexFeedTests
    {
        /// <summary>A '~'-separated price and availability record: 70 fields, numbers 0 unless given.</summary>
        private static string PriceRecord(string sku, string mpn, string description, int qty, string cost, string msrp, string eduCost)
        {
            // All 70 fields start as "0". The list below blanks fields by 1-based position, while
            // the later assignments use 0-based indexes and win where both touch a field; for
            // example, position 6 is blanked and then f[5] becomes "A".
            string[] f = Enumerable.Repeat("0", 70).ToArray();
            foreach (int i in new[] { 1, 2, 4, 6, 9, 11, 12, 23, 25, 27, 29, 32, 35, 36, 37, 38, 39, 40, 41, 45, 47, 48, 49, 50, 51, 52, 58, 59, 60, 67, 68 }) f[i - 1] = "";
            // The assertions read index 33 back as Upc and index 52 as Length 10.0.
            f[2] = mpn; f[4] = sku; f[5] = "A"; f[6] = description; f[7] = "Acme"; f[9] = qty.ToString(); f[12] = cost; f[13] = msrp;
            f[16] = "Y"; f[18] = "Y"; f[24] = "NET"; f[27] = "1.5"; f[33] = "0999"; f[43] = eduCost; f[52] = "10"; f[53] = "5"; f[54] = "3";
            return string.Join("~", f) + "\n";
        }

        [Fact]
        public void Price_availability_feed_adds_products_with_seven_prices_each()
        {
            using (var db = new TestDb())
            {
                // Product 5 of the same vendor is absent from the file, so the run is expected to
                // set its quantity to 0.
                ExportTests.AddProduct(db, 5, "OLD", 1m, 3);
                db.Exec("UPDATE Products SET VendorId = 8");
                CategoryFeedTests.AddLocalFeed(db, 1, "SynnexPriceAvailFeed", 8, "SYNPRICE.TXT",
                    "HDR~SYNNEX~20261213\n" + PriceRecord("S1", "MPN-S1", "Switch 8 port", 12, "40.00", "79.99", "38.00"));

                var worker = db.Run("SynnexPriceAvailFeed");

                Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                // Reads back the new S1 product's description, Upc, Length and quantity as one
                // string.
                Assert.Equal("Switch 8 port|0999|10.0|12", db.Scalar("SELECT d.ShortDescription || '|' || d.Upc || '|' || dm.Length || '|' || i.QtyAvailable FROM Products p JOIN ProductDescriptions d ON d.ProductId = p.ProductId JOIN ProductDimensions dm ON dm.ProductId = p.ProductId JOIN ProductInventories i ON i.ProductId = p.ProductId WHERE p.VendorSku = 'S1'"));
                // SQLite sorts NULL industry codes first, so the base price row comes first as
                // ":40.0". EDH and EDK take the 38.00 from the record, and the other four prices
                // are 0.
                Assert.Equal(":40.0,EDH:38.0,EDK:38.0,GSA:0.0,HC:0.0,PAF:0.0,PAS:0.0", db.Scalar("SELECT group_concat(COALESCE(IndustryCode, '') || ':' || UnitCost) FROM (SELECT pr.* FROM ProductPrices pr JOIN Products p ON p.ProductId = pr.ProductId WHERE p.VendorSku = 'S1' ORDER BY IndustryCode)"));
                Assert.Equal(0L, db.Scalar("SELECT QtyAvailable FROM ProductInventories WHERE ProductId = 5"));

                CategoryFeedTests.AddLocalFeed(db, 2, "SynnexPriceAvailFeed", 8, "SYNPRICE.TXT",
                    "HDR~SYNNEX~20261214\n" + PriceRecord("S1", "MPN-S1", "Switch 8 port", 12, "39.00", "79.99", "38.00"));
                // Run and RunCancelledAt pick the task with Single, so the earlier task of the
                // same name is removed first.
                db.Exec("DELETE FROM Tasks WHERE TaskId = 1");
                // The worker is cancelled when a progress message contains this text, and is
                // expected to end Cancelled.
                Assert.Equal(FeedTaskStatus.Cancelled, db.RunCancelledAt("SynnexPriceAvailFeed", "total Price updates").TaskStatus);
            }
        }

        [Fact]
        public void Inventory_feed_applies_the_file_quantities()
        {
            using (var db = new TestDb())
            {
                ExportTests.AddProduct(db, 1, "S1", 5m, 4);
                ExportTests.AddProduct(db, 2, "S2", 5m, 6);
                // Product 2 has no inventory row, so the run is expected to create one.
                db.Exec("DELETE FROM ProductInventories WHERE ProductId = 2");
                db.Exec("UPDATE Products SET VendorId = 8");
                // Builds one inventory record with the SKU first and the quantity second.
                string Line(string sku, int qty) => sku + "~" + qty + "~0~1~2~3~4~5~6~7~8~9~MPN~Acme~0~0~0~0~0~43222612~Item~9.99~0~20261220~Q~W\n";
                CategoryFeedTests.AddLocalFeed(db, 1, "SynnexInventoryFeed", 8, "SYNINV.TXT", Line("S1", 15) + Line("S2", 2));

                var worker = db.Run("SynnexInventoryFeed");

                Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                Assert.Equal("1:15,2:2", db.Scalar("SELECT group_concat(ProductId || ':' || QtyAvailable) FROM (SELECT * FROM ProductInventories ORDER BY ProductId)"));
            }
        }
    }
}
