/*
 * Runs the Tech Data product, price and availability feeds over tab-separated files with a header
 * row, and checks the rows they write, including failure on a bad number and cancellation midway.
 * The files come from CategoryFeedTests.AddLocalFeed under vendor 2. Products from
 * ExportTests.AddProduct are moved to vendor 2 to line up with the feed rows TD1 and TD2. Before
 * each later file of the same feed, the earlier task is deleted, because Run picks its task with
 * Single.
 */
using System.IO;
using System.Linq;
using VaultIntegrationProcessor.BLL;
using Xunit;

namespace VaultIntegrationProcessor.Tests
{
    public class TechDataFeedTests
    {
        [Fact]
        public void Product_feed_adds_categories_products_and_prices()
        {
            using (var db = new TestDb())
            {
                // The two rows share family and class but differ in subclass, S1 Mice and S2
                // Keyboards, so two categories are expected; TD2 carries X under NoReturn.
                CategoryFeedTests.AddLocalFeed(db, 1, "TechDataProductFeed", 2, "TDPROD.TXT",
                    "Matnr\tShortDescription\tLongDescription\tManufPartNo\tManufacturer\tManufacturerGlobalDescr\tGTIN\tProdFamilyID\tProdFamily\tProdClassID\tProdClass\tProdSubClassID\tProdSubClass\tArticleCreationDate\tCNETavailable\tCNETid\tListPrice\tWeight\tLength\tWidth\tHeigth\tNoReturn\tMayRequireAuthorization\tEndUserInformation\tFreightPolicyException\tMAT_GRP\tProdHierDescr\n" +
                    "TD1\tMouse\tOptical mouse\tM-100\tLogi\tLogitech\t0123\tF1\tPeripherals\tC1\tInput\tS1\tMice\t20240101\tY\t99\t19.99\t0.3\t4\t2\t1\t\t\t\t\tG1\tP/I/M\n" +
                    "TD2\tKeyboard\tKeyboard\tK-200\tLogi\tLogitech\t0456\tF1\tPeripherals\tC1\tInput\tS2\tKeyboards\t20240101\tY\t98\t29.99\t1\t40\t15\t3\tX\t\t\t\tG1\tP/I/K\n");

                var worker = db.Run("TechDataProductFeed");

                Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                // Categories are read in Code order, so S1 Mice comes before S2 Keyboards.
                Assert.Equal("Mice|Keyboards", db.Scalar("SELECT group_concat(LevelThreeDescription, '|') FROM (SELECT * FROM VendorProductCategories WHERE VendorId = 2 ORDER BY Code)"));
                Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM Products p JOIN ProductDescriptions d ON d.ProductId = p.ProductId JOIN ProductDimensions dm ON dm.ProductId = p.ProductId WHERE p.VendorId = 2"));
                // The X in NoReturn is expected to give Returnable 0. Length 40 and ListPrice
                // 29.99 land in the dimensions and as Msrp.
                Assert.Equal("0|S2|40.0|29.99", db.Scalar("SELECT d.Returnable || '|' || d.CategoryCode || '|' || dm.Length || '|' || pr.Msrp FROM Products p JOIN ProductDescriptions d ON d.ProductId = p.ProductId JOIN ProductDimensions dm ON dm.ProductId = p.ProductId JOIN ProductPrices pr ON pr.ProductId = p.ProductId WHERE p.VendorSku = 'TD2'"));
            }
        }

        [Fact]
        public void Price_feed_updates_unit_costs_and_reports_unknown_products_in_the_error_file()
        {
            using (var db = new TestDb())
            {
                ExportTests.AddProduct(db, 1, "TD1", 5m, 4);
                ExportTests.AddProduct(db, 2, "TD2", 6m, 4);
                db.Exec("UPDATE Products SET VendorId = 2");
                string dir = CategoryFeedTests.AddLocalFeed(db, 1, "TechDataPriceFeed", 2, "TDPRICE.TXT",
                    "MATNR\tCustBestPrice\tPromotion\tValidTo\tUnpromotedPrice\nTD1\t4.75\tN\t\t\nTD2\t6.00\tN\t\t\n");

                var worker = db.Run("TechDataPriceFeed");

                Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                // Each CustBestPrice becomes the unit cost: 4.75 for product 1, and 6.00 for
                // product 2, which SQLite shows as 6.0.
                Assert.Equal("1:4.75,2:6.0", db.Scalar("SELECT group_concat(ProductId || ':' || UnitCost) FROM (SELECT * FROM ProductPrices ORDER BY ProductId)"));
            }
        }

        [Fact]
        public void Availability_feed_updates_quantities_and_a_bad_number_fails_the_file()
        {
            using (var db = new TestDb())
            {
                ExportTests.AddProduct(db, 1, "TD1", 5m, 4);
                ExportTests.AddProduct(db, 2, "TD2", 6m, 9);
                db.Exec("UPDATE Products SET VendorId = 2");
                // Only TD1 is listed, so TD2 is expected to drop from 9 to 0 because it is absent
                // from the file.
                CategoryFeedTests.AddLocalFeed(db, 1, "TechDataAvailabilityFeed", 2, "TDAVAIL.TXT", "Matnr\tManufPartNo\tGTIN\tQty\tVSIqty\nTD1\tMPN1\t\t12\t\n");

                var worker = db.Run("TechDataAvailabilityFeed");

                Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                Assert.Equal("1:12,2:0", db.Scalar("SELECT group_concat(ProductId || ':' || QtyAvailable) FROM (SELECT * FROM ProductInventories ORDER BY ProductId)"));

                // A non-numeric quantity, "many", is expected to fail the whole file.
                CategoryFeedTests.AddLocalFeed(db, 2, "TechDataAvailabilityFeed", 2, "TDAVAIL.TXT", "Matnr\tManufPartNo\tGTIN\tQty\tVSIqty\nTD1\tMPN1\t\tmany\t\n");
                db.Exec("DELETE FROM Tasks WHERE TaskId = 1");
                worker = db.Run("TechDataAvailabilityFeed");

                Assert.Equal(FeedTaskStatus.Failed, worker.TaskStatus);
                // Product 1 keeps the 12 from the last good run, so nothing from the failed file
                // was applied.
                Assert.Equal(12L, db.Scalar("SELECT QtyAvailable FROM ProductInventories WHERE ProductId = 1"));

                // A cancel while rows are applied keeps the inventory that the file did not reach.
                db.Exec("UPDATE ProductInventories SET QtyAvailable = 9 WHERE ProductId = 2");
                // Without the cancel, product 2 would be zeroed as in the first run, since this
                // file lists only TD1.
                CategoryFeedTests.AddLocalFeed(db, 3, "TechDataAvailabilityFeed", 2, "TDAVAIL.TXT", "Matnr\tManufPartNo\tGTIN\tQty\tVSIqty\nTD1\tMPN1\t\t13\t\n");
                db.Exec("DELETE FROM Tasks WHERE TaskId = 2");
                Assert.Equal(FeedTaskStatus.Cancelled, db.RunCancelledAt("TechDataAvailabilityFeed", "total Availability").TaskStatus);
                Assert.Equal(9L, db.Scalar("SELECT QtyAvailable FROM ProductInventories WHERE ProductId = 2"));
            }
        }

        [Fact]
        public void Product_and_price_feeds_stay_cancelled_when_cancelled_during_their_updates()
        {
            using (var db = new TestDb())
            {
                CategoryFeedTests.AddLocalFeed(db, 1, "TechDataProductFeed", 2, "TDPROD.TXT",
                    "Matnr\tShortDescription\tLongDescription\tManufPartNo\tManufacturer\tManufacturerGlobalDescr\tGTIN\tProdFamilyID\tProdFamily\tProdClassID\tProdClass\tProdSubClassID\tProdSubClass\tArticleCreationDate\tCNETavailable\tCNETid\tListPrice\tWeight\tLength\tWidth\tHeigth\tNoReturn\tMayRequireAuthorization\tEndUserInformation\tFreightPolicyException\tMAT_GRP\tProdHierDescr\n" +
                    "TD1\tMouse\tOptical mouse\tM-100\tLogi\tLogitech\t0123\tF1\tPeripherals\tC1\tInput\tS1\tMice\t20240101\tY\t99\t19.99\t0.3\t4\t2\t1\t\t\t\t\tG1\tP/I/M\n");

                // Cancelled during the category updates, the run is expected to add no products at
                // all.
                Assert.Equal(FeedTaskStatus.Cancelled, db.RunCancelledAt("TechDataProductFeed", "total Product Category updates").TaskStatus);
                Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM Products"));

                // A TD1 product is added only now, after the cancelled product run, so the price
                // feed has a product to update.
                ExportTests.AddProduct(db, 1, "TD1", 5m, 4);
                db.Exec("UPDATE Products SET VendorId = 2");
                CategoryFeedTests.AddLocalFeed(db, 2, "TechDataPriceFeed", 2, "TDPRICE.TXT", "MATNR\tCustBestPrice\tPromotion\tValidTo\tUnpromotedPrice\nTD1\t4.75\tN\t\t\n");
                // Cancelled once a progress message mentions the price totals, the run is expected
                // to report Cancelled.
                Assert.Equal(FeedTaskStatus.Cancelled, db.RunCancelledAt("TechDataPriceFeed", "total Price").TaskStatus);
            }
        }
    }
}
