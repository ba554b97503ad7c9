using VaultIntegrationProcessor.BLL;
using Xunit;

namespace VaultIntegrationProcessor.Tests
{
    public class IngramMicroFeedTests
    {
        private const string PriceFile =
            "A,IM100,VN100,Acme,Widget One,Blue,29.99,MPN-1,1.5,0001111,10,5,2,N,19.50,N,Y,A,N,,,CAT1,Y,N,,C,Y\n" +
            "A,IM200,VN200,Acme,Widget Two,,39.99,MPN-2,2,0002222,10,5,2,N,24.00,N,Y,A,N,,,CAT1,Y,N,,C,Y\n";

        [Fact]
        public void Price_feed_adds_products_with_prices_and_a_rerun_changes_nothing()
        {
            using (var db = new TestDb())
            {
                CategoryFeedTests.AddLocalFeed(db, 1, "IngramMicroPriceFeed", 9, "PRICE.TXT", PriceFile);

                var worker = db.Run("IngramMicroPriceFeed");

                Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM ProductParents"));
                Assert.Equal("Widget One|0001111|2.0|19.5|29.99", db.Scalar("SELECT d.ShortDescription || '|' || d.Upc || '|' || dm.Height || '|' || pr.UnitCost || '|' || pr.Msrp FROM Products p JOIN ProductDescriptions d ON d.ProductId = p.ProductId JOIN ProductDimensions dm ON dm.ProductId = p.ProductId JOIN ProductPrices pr ON pr.ProductId = p.ProductId WHERE p.VendorId = 9 AND p.VendorSku = 'IM100'"));

                CategoryFeedTests.AddLocalFeed(db, 2, "IngramMicroPriceFeed", 9, "PRICE.TXT", PriceFile.Replace("19.50", "18.00"));
                db.Exec("DELETE FROM Tasks WHERE TaskId = 1");
                db.Run("IngramMicroPriceFeed");

                Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM Products"));
                Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM ProductPrices"));
                Assert.Equal(18.0, db.Scalar("SELECT UnitCost FROM ProductPrices pr JOIN Products p ON p.ProductId = pr.ProductId WHERE p.VendorSku = 'IM100'"));

                // A price that the database refuses is a row error.
                CategoryFeedTests.AddLocalFeed(db, 3, "IngramMicroPriceFeed", 9, "PRICE.TXT", PriceFile.Replace("19.50", "17.00"));
                db.Exec("DELETE FROM Tasks WHERE TaskId = 2");
                db.Exec("CREATE TRIGGER busy BEFORE UPDATE ON ProductPrices BEGIN SELECT RAISE(ABORT, 'database busy'); END");
                Assert.Equal(FeedTaskStatus.CompletedWithErrors, db.Run("IngramMicroPriceFeed").TaskStatus);
            }
        }

        [Fact]
        public void Availability_feed_updates_quantities_and_clears_products_missing_from_the_file()
        {
            using (var db = new TestDb())
            {
                ExportTests.AddProduct(db, 1, "V-1", 5m, 4);
                ExportTests.AddProduct(db, 2, "V-2", 5m, 6);
                ExportTests.AddProduct(db, 3, "V-3", 5m, 8);
                CategoryFeedTests.AddLocalFeed(db, 1, "IngramMicroAvailabilityFeed", 1, "AVAIL.TXT", "V-1,7,20261220\nV-3,8,\n");

                var worker = db.Run("IngramMicroAvailabilityFeed");

                Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                Assert.Equal("1:7,2:0,3:8", db.Scalar("SELECT group_concat(ProductId || ':' || QtyAvailable) FROM (SELECT * FROM ProductInventories ORDER BY ProductId)"));
            }
        }
    }
}
