/*
 * Runs the vendor order status and tracking updates against a local Python web service that serves
 * a fixed JSON list of orders, and checks the order and tracking rows they write. Each test starts
 * the service on port 8089, seeds five orders, runs one task and kills the service in a finally
 * block. The kill is needed because disposing a Process object releases its handle but does not
 * end the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using VaultIntegrationProcessor.BLL;
using Xunit;

namespace VaultIntegrationProcessor.Tests
{
    public class VendorOrderTests
    {
        /// <summary>Starts the vendor web service stand-in on the configured port with the given orders.</summary>
        private static Process StartVendorService(TestDb db, string ordersJson)
        {
            // The order list is written into the test's own folder, so it is removed along with
            // that folder.
            string data = Path.Combine(db.Dir, "vendor-orders.json");
            File.WriteAllText(data, ordersJson);
            // The script path is resolved five levels up from the test binaries' folder; the
            // quotes keep paths with spaces as one argument.
            string script = Path.GetFullPath(Path.Combine(TestDb.BinDir, "../../../../../stubs/VendorWebService/vendor_service.py"));
            // StartServer returns once port 8089 accepts a connection, or after 5 s.
            return TestDb.StartServer("\"" + script + "\" 8089 \"" + data + "\"", 8089);
        }

        private static void AddOrders(TestDb db)
        {
            // Orders 1 to 3 are Open and orders 4 to 5 are Shipped; PO-3 is missing from the
            // service's list.
            db.Exec("INSERT INTO Vendors (VendorId, Name) VALUES (1, 'Ingram'), (2, 'Custom Parts')");
            db.Exec("INSERT INTO VendorOrders (VendorOrderId, VendorId, VendorPurchaseOrderId, PurchaseOrderNo, VendorOrderNo, InternalOrderId, OrderStatus) VALUES " +
                    "(1, 1, 501, 'PO-1', NULL, 9001, 'Open'), (2, 2, NULL, 'PO-2', 'CP-2', 9002, 'Open'), (3, 1, 503, 'PO-3', NULL, 9003, 'Open')," +
                    "(4, 1, 504, 'PO-4', 'IM-4', 9004, 'Shipped'), (5, 2, NULL, 'PO-5', 'CP-5', 9005, 'Shipped')");
        }

        /// <summary>
        /// PO-1 gains vendor order IM-1 and the status Shipped, PO-2 becomes Backordered, PO-4 has
        /// one tracking number and PO-5 has two.
        /// </summary>
        private const string Orders = "{\"orders\": [" +
            "{\"vendor\": \"Ingram\", \"purchaseOrderNo\": \"PO-1\", \"vendorOrderNo\": \"IM-1\", \"status\": \"Shipped\", \"tracking\": []}," +
            "{\"vendor\": \"Custom Parts\", \"purchaseOrderNo\": \"PO-2\", \"vendorOrderNo\": \"CP-2\", \"status\": \"Backordered\", \"tracking\": []}," +
            "{\"vendor\": \"Ingram\", \"purchaseOrderNo\": \"PO-4\", \"status\": \"Shipped\", \"tracking\": [{\"carrier\": \"UPS\", \"trackingNo\": \"1Z4\", \"shipDate\": \"2026-12-10\"}]}," +
            "{\"vendor\": \"Custom Parts\", \"purchaseOrderNo\": \"PO-5\", \"status\": \"Shipped\", \"tracking\": [{\"carrier\": \"FedEx\", \"trackingNo\": \"77\", \"shipDate\": \"2026-12-11\"}, {\"carrier\": \"FedEx\", \"trackingNo\": \"78\", \"shipDate\": \"2026-12-11\"}]}]}";

        [Fact]
        public void Status_update_records_the_vendor_status_and_reports_an_unknown_order()
        {
            using (var db = new TestDb())
            using (var service = StartVendorService(db, Orders))
            {
                try
                {
                    AddOrders(db);
                    db.AddTask(1, "VendorOrdersStatusUpdate", "Interval", 0, null);

                    var worker = db.Run("VendorOrdersStatusUpdate");

                    // The service has no answer for PO-3, so the run is expected to finish with
                    // errors and to name that order in LastRunDetails.
                    Assert.Equal(FeedTaskStatus.CompletedWithErrors, worker.TaskStatus);
                    // Order 3 stays Open with no vendor order number; COALESCE turns that NULL
                    // into an empty tail.
                    Assert.Equal("1:Shipped:IM-1,2:Backordered:CP-2,3:Open:", db.Scalar("SELECT group_concat(VendorOrderId || ':' || OrderStatus || ':' || COALESCE(VendorOrderNo, '')) FROM (SELECT * FROM VendorOrders WHERE VendorOrderId <= 3 ORDER BY 1)"));
                    Assert.Contains("PO-3", (string)db.Scalar("SELECT LastRunDetails FROM Tasks WHERE TaskId = 1"));
                }
                finally { service.Kill(); }
            }
        }

        [Fact]
        public void Tracking_update_records_the_tracking_numbers_of_shipped_orders()
        {
            using (var db = new TestDb())
            using (var service = StartVendorService(db, Orders))
            {
                try
                {
                    AddOrders(db);
                    db.AddTask(1, "VendorOrderTrackingUpdate", "Interval", 0, null);

                    var worker = db.Run("VendorOrderTrackingUpdate");

                    Assert.Equal(FeedTaskStatus.Completed, worker.TaskStatus);
                    // Rows come back ordered by order and tracking number: one for order 4 and two
                    // for order 5.
                    Assert.Equal("4:UPS:1Z4,5:FedEx:77,5:FedEx:78", db.Scalar("SELECT group_concat(VendorOrderId || ':' || Carrier || ':' || TrackingNo) FROM (SELECT * FROM VendorOrderTrackings ORDER BY VendorOrderId, TrackingNo)"));
                }
                finally { service.Kill(); }
            }
        }
    }
}
