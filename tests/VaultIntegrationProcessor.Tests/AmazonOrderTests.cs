/*
 * Checks the Amazon order download task against the Orders client, which reads a local XML data
 * file: each test writes the file, registers the task, runs it through TestDb and checks the saved
 * orders, their items and the task's next window start. The task's ServiceUrl setting names the
 * data file, so the client filters and pages those orders by marketplace and update time. The
 * start of the download window comes from the task's LastFileDate, which each test sets before a
 * run.
 */
using System;
using System.IO;
using System.Text;
using VaultIntegrationProcessor.BLL;
using Xunit;

namespace VaultIntegrationProcessor.Tests
{
    public class AmazonOrderTests
    {
        /// <summary>
        /// Builds one Order element whose PurchaseDate is an hour before its LastUpdateDate, with
        /// one OrderItem of quantity 2 per id given; the "s" format writes the ISO date form that
        /// XML deserialization reads.
        /// </summary>
        private static string OrderXml(string id, string marketplace, DateTime updated, params string[] items)
        {
            var xml = new StringBuilder("<Order><AmazonOrderId>" + id + "</AmazonOrderId><MarketplaceId>" + marketplace + "</MarketplaceId><OrderStatus>Unshipped</OrderStatus>" +
                "<PurchaseDate>" + updated.AddHours(-1).ToString("s") + "</PurchaseDate><LastUpdateDate>" + updated.ToString("s") + "</LastUpdateDate><BuyerName>Buyer " + id + "</BuyerName><OrderTotal>25.50</OrderTotal>");
            foreach (string item in items)
                xml.Append("<OrderItem><OrderItemId>" + item + "</OrderItemId><SellerSKU>SKU-" + item + "</SellerSKU><ASIN>B0" + item + "</ASIN><Title>Item</Title><QuantityOrdered>2</QuantityOrdered><QuantityShipped>0</QuantityShipped><ItemPrice>12.75</ItemPrice></OrderItem>");
            return xml.Append("</Order>").ToString();
        }

        /// <summary>
        /// Writes the orders file, adds sales channel 4 with automated order processing on, adds
        /// task 1 whose settings carry the keys, seller, marketplace and file path, then sets
        /// LastFileDate as the window start; an empty sellerId reaches the client as a missing
        /// SellerId.
        /// </summary>
        private static string AddTask(TestDb db, string sellerId, DateTime lastFileDate, string ordersXml)
        {
            string file = Path.Combine(db.Dir, "mws-orders.xml");
            File.WriteAllText(file, "<Orders>" + ordersXml + "</Orders>");
            db.Exec("INSERT INTO SalesChannels (SalesChannelId, Name, AutomateOrderProcessing) VALUES (4, 'Gadzooks Amazon', 1)");
            db.AddTask(1, "AmazonGetOrdersGadzooks", "Interval", 0, null, "AccessKeyId", "AK", "SecretAccessKey", "SK", "MerchantId", sellerId,
                "MarketplaceId", "ATVPDKIKX0DER", "ServiceUrl", file, "SalesChannelId", "4");
            db.Exec("UPDATE Tasks SET LastFileDate = @p0 WHERE TaskId = 1", lastFileDate);
            return file;
        }

        /// <summary>
        /// The 105 orders in the window exceed the 100-order page, so the rest must come by
        /// NextToken; 222-1 is in another marketplace, 333-1 precedes the window and 444-1, two
        /// minutes old, falls after its end, so 105 + 1 = 106 orders and 105 + 2 = 107 items are
        /// saved.
        /// </summary>
        [Fact]
        public void Orders_in_the_window_are_downloaded_page_by_page_with_their_items()
        {
            using (var db = new TestDb())
            {
                DateTime start = DateTime.Now.AddHours(-2);
                var orders = new StringBuilder();
                for (int i = 1; i <= 105; i++) orders.Append(OrderXml("111-" + i, "ATVPDKIKX0DER", start.AddSeconds(i * 30), "I" + i));
                orders.Append(OrderXml("222-1", "A1PA6795UKMFR9", start.AddMinutes(5), "X1"));
                orders.Append(OrderXml("333-1", "ATVPDKIKX0DER", start.AddMinutes(-5), "X2"));
                orders.Append(OrderXml("444-1", "ATVPDKIKX0DER", DateTime.Now.AddMinutes(-2), "X3"));
                orders.Append(OrderXml("555-1", "ATVPDKIKX0DER", start.AddMinutes(30), "A", "B"));
                string file = AddTask(db, "SELLER1", start, orders.ToString());

                var worker = db.Run("AmazonGetOrdersGadzooks");

                Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                Assert.Equal(106L, db.Scalar("SELECT COUNT(*) FROM AmazonOrders WHERE SalesChannelId = 4 AND LockForAutomatedOrderProcessing = 1"));
                Assert.Equal(107L, db.Scalar("SELECT COUNT(*) FROM AmazonOrderItems"));
                Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM AmazonOrders WHERE AmazonOrderId IN ('222-1', '333-1', '444-1')"));
                Assert.InRange((DateTime.Now - worker.TaskLastRunFileDate.Value).TotalMinutes, 6.9, 7.5);

                // The second run covers roughly nine to seven minutes ago: the new 555-1 copy, put
                // first so the client's lookup by id finds its three items, lies inside that span
                // and 111-1 outside, so 555-1 ends with three items rather than five and the
                // deleted 111-1 stays gone.
                File.WriteAllText(file, File.ReadAllText(file).Replace("<Orders>", "<Orders>" + OrderXml("555-1", "ATVPDKIKX0DER", DateTime.Now.AddMinutes(-8), "A", "B", "C")));
                db.Exec("DELETE FROM AmazonOrders WHERE AmazonOrderId = '111-1'");
                db.Exec("UPDATE Tasks SET LastFileDate = @p0", DateTime.Now.AddMinutes(-9));
                db.Run("AmazonGetOrdersGadzooks");

                Assert.Equal(3L, db.Scalar("SELECT COUNT(*) FROM AmazonOrderItems WHERE AmazonOrderId = '555-1'"));
                Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM AmazonOrders WHERE AmazonOrderId = '111-1'"));
            }
        }

        /// <summary>
        /// An empty MerchantId makes the client raise MissingParameter; the run must log that code,
        /// keep the window start where it was and save no order.
        /// </summary>
        [Fact]
        public void A_service_error_fails_the_run_logs_it_and_keeps_the_window_start()
        {
            using (var db = new TestDb())
            {
                DateTime start = DateTime.Now.AddHours(-1);
                AddTask(db, "", start, OrderXml("111-1", "ATVPDKIKX0DER", start.AddMinutes(1), "I1"));

                var worker = db.Run("AmazonGetOrdersGadzooks");

                Assert.Equal(FeedTaskStatus.Failed, worker.TaskStatus);
                Assert.Equal("MissingParameter", db.Scalar("SELECT ErrorCode FROM WebServiceErrorLogs"));
                Assert.Equal(start, worker.TaskLastRunFileDate.Value, TimeSpan.FromSeconds(1));
                Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM AmazonOrders"));
            }
        }

        /// <summary>
        /// A trigger aborts only the insert of 111-2; the run must fail without moving the window
        /// start, and once the trigger is dropped the next run over the same window leaves two item
        /// rows in all.
        /// </summary>
        [Fact]
        public void An_order_that_fails_to_save_fails_the_run_and_is_saved_by_the_next()
        {
            using (var db = new TestDb())
            {
                DateTime start = DateTime.Now.AddHours(-1);
                AddTask(db, "SELLER1", start, OrderXml("111-1", "ATVPDKIKX0DER", start.AddMinutes(1), "I1") + OrderXml("111-2", "ATVPDKIKX0DER", start.AddMinutes(2), "I2"));
                db.Exec("CREATE TRIGGER busy BEFORE INSERT ON AmazonOrders WHEN NEW.AmazonOrderId = '111-2' BEGIN SELECT RAISE(ABORT, 'database busy'); END");

                var worker = db.Run("AmazonGetOrdersGadzooks");

                Assert.Equal(FeedTaskStatus.Failed, worker.TaskStatus);
                Assert.Equal(start, worker.TaskLastRunFileDate.Value, TimeSpan.FromSeconds(1));
                db.Exec("DROP TRIGGER busy");
                Assert.Equal(FeedTaskStatus.Completed, db.Run("AmazonGetOrdersGadzooks").TaskStatus);
                Assert.Equal(2L, db.Scalar("SELECT COUNT(*) FROM AmazonOrderItems"));
            }
        }
    }
}
