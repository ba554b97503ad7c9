/*
 * Checks the D&H price and availability feed: one pipe-separated file updates existing products,
 * adds a new one and reports a row it cannot apply, then a second run over a new file must end
 * Cancelled.
 */
using System.IO;
using System.Linq;
using VaultIntegrationProcessor.BLL;
using Xunit;

namespace VaultIntegrationProcessor.Tests
{
    public class DAndHFeedTests
    {
        [Fact]
        public void Price_availability_feed_adds_updates_and_reports_a_bad_row()
        {
            using (var db = new TestDb())
            {
                ExportTests.AddProduct(db, 1, "DH1", 5m, 4);
                ExportTests.AddProduct(db, 2, "DH2", 6m, 7);
                db.Exec("UPDATE Products SET VendorId = 6, MfgName = 'ACME'");
                // DH1 takes quantity 3 and cost 4.50; DH2 carries part number CHANGED, unlike its
                // stored MPN2, and must appear in the Errors file, making the run
                // CompletedWithErrors; DH3 is new and gets a parent, description, stock and price.
                string dir = CategoryFeedTests.AddLocalFeed(db, 1, "DAndHPriceAvailabilityFeed", 6, "DHITEMS.TXT",
                    "A|3|N||DH1|MPN1|00011|SC1|Acme|4.50|0|R|0|UPS|1.2|Widget 1|Widget 1 long\n" +
                    "A|9|N||DH2|CHANGED|00012|SC1|Acme|6.00|0|R|0|UPS|1.2|Widget 2|Widget 2 long\n" +
                    "A|5|N||DH3|NEW-3|00013|SC2|Other|12.00|0|R|0|UPS|2|Gadget|Gadget long\n");

                var worker = db.Run("DAndHPriceAvailabilityFeed");

                Assert.Equal(FeedTaskStatus.CompletedWithErrors, worker.TaskStatus);
                Assert.Equal("DH1:3:4.5", db.Scalar("SELECT p.VendorSku || ':' || i.QtyAvailable || ':' || pr.UnitCost FROM Products p JOIN ProductInventories i ON i.ProductId = p.ProductId JOIN ProductPrices pr ON pr.ProductId = p.ProductId WHERE p.VendorSku = 'DH1'"));
                Assert.Equal("NEW-3:GADGET:5:12.0", db.Scalar("SELECT pp.MfgPartNo || ':' || UPPER(d.ShortDescription) || ':' || i.QtyAvailable || ':' || pr.UnitCost FROM Products p JOIN ProductParents pp ON pp.ProductParentId = p.ProductParentId JOIN ProductDescriptions d ON d.ProductId = p.ProductId JOIN ProductInventories i ON i.ProductId = p.ProductId JOIN ProductPrices pr ON pr.ProductId = p.ProductId WHERE p.VendorSku = 'DH3'"));
                var errors = File.ReadAllText(Directory.GetFiles(dir + "Errors", "*ProductErrors_*").Single());
                Assert.Contains("DH2", errors);

                CategoryFeedTests.AddLocalFeed(db, 2, "DAndHPriceAvailabilityFeed", 6, "DHITEMS.TXT", "A|3|N||DH1|MPN1|00011|SC1|Acme|4.25|0|R|0|UPS|1.2|Widget 1|Widget 1 long\n");
                // Deleting task 1 leaves task 2, added just above with the same name, the only
                // task of that name, so the next run reads its one-row file.
                db.Exec("DELETE FROM Tasks WHERE TaskId = 1");
                Assert.Equal(FeedTaskStatus.Cancelled, db.RunCancelledAt("DAndHPriceAvailabilityFeed", "total Price updates").TaskStatus);
            }
        }
    }
}
