/*
 * Builds the rows for scheduled marketplace and repricing exports with plain SQL over listings,
 * products, descriptions, inventories, prices and shipments. The listing queries share one join
 * text, which keeps only a task's active listings whose product exists. They also share one
 * quantity expression that reports either the stored inventory or 0. Parameters are positional: in
 * every query that takes any, @p0 is the export task id. The tracking queries share a tail that
 * keeps only shipments after the task's last file date.
 */
using System;
using System.Collections.Generic;

namespace VaultDbModel
{
    /// <summary>
    /// The export procedures: the rows of one export task's listings, computed from the listing and
    /// the product, price and inventory rows they point at.
    /// </summary>
    public partial class VaultDbContext
    {
        // A listing's product with its lowest unit cost, highest MSRP and quantity; @p0 is the
        // export task id and @p1 the zero-quantity flag.
        private const string ListingRows =
            " FROM ProductListings l JOIN Products p ON p.ProductId = l.ProductId" +
            " LEFT JOIN ProductDescriptions d ON d.ProductId = p.ProductId" +
            " LEFT JOIN ProductInventories i ON i.ProductId = p.ProductId" +
            " LEFT JOIN (SELECT ProductId, MIN(UnitCost) AS UnitCost, MAX(Msrp) AS Msrp FROM ProductPrices GROUP BY ProductId) pr ON pr.ProductId = p.ProductId" +
            " WHERE l.ExportTaskId = @p0 AND l.Active = 1";
        private const string Quantity = "(CASE WHEN @p1 = 1 THEN 0 ELSE COALESCE(i.QtyAvailable, 0) END)";

        public List<spGetScheduledExportsToProcess_Result> spGetScheduledExportsToProcess()
        {
            // A NULL status counts as Queued, so schedules with no status are picked up. The
            // marketplace comes from the task's 'Marketplace' parameter and is NULL when the task
            // has none. Name carries the task's description, not its name.
            return Query<spGetScheduledExportsToProcess_Result>(
                "SELECT s.ScheduledExportId, t.Type AS TaskType, m.ParamValue AS Marketplace, t.Description AS Name, s.ExportTaskId, s.ZeroQty" +
                " FROM ScheduledExports s JOIN Tasks t ON t.TaskId = s.ExportTaskId" +
                " LEFT JOIN TaskParameters m ON m.TaskId = t.TaskId AND m.ParamName = 'Marketplace'" +
                " WHERE COALESCE(s.Status, 'Queued') = 'Queued' ORDER BY s.ScheduledExportId");
        }

        public List<spGetAmazonProductListings_Result> spGetAmazonProductListings(int exportTaskId, bool zeroQty, DateTime filterDate)
        {
            // Listings modified after @p2 are left out, while listings never modified are kept.
            // The five quantity tiers have fixed lower bounds of 2, 5, 10, 25 and 50, all priced
            // at the list price. Every row is flagged 'a'.
            return Query<spGetAmazonProductListings_Result>(
                "SELECT l.Sku AS AmazonSku, l.MarketplaceItemId AS AmazonProductId, l.MarketplaceItemIdType AS AmazonProductIdType," +
                " l.ListPrice, l.MinPrice, l.MaxPrice, l.ItemCondition, " + Quantity + " AS ListQuantity, 'a' AS AddDeleteFlag," +
                " 'n' AS WillShipInternationally, 'N' AS ExpeditedShipping, 'N' AS StandardPlus, '' AS ItemNote, '' AS FulfillmentCenterId," +
                " '' AS ProductTaxCode, l.LeadTimeToShip," +
                " 2 AS Qty1LowerBound, l.ListPrice AS Qty1Price, 5 AS Qty2LowerBound, l.ListPrice AS Qty2Price, 10 AS Qty3LowerBound, l.ListPrice AS Qty3Price," +
                " 25 AS Qty4LowerBound, l.ListPrice AS Qty4Price, 50 AS Qty5LowerBound, l.ListPrice AS Qty5Price, l.ShippingGroupName" +
                ListingRows + " AND (l.ModifyDate IS NULL OR l.ModifyDate <= @p2) ORDER BY l.Sku", exportTaskId, zeroQty, filterDate);
        }

        public List<spGetRakutenProductListings_Result> spGetRakutenProductListings(int exportTaskId, bool zeroQty, DateTime modifiedSinceDate)
        {
            // As in the Amazon feed, listings modified after @p2 are left out. MapType is 1 only
            // when a MAP is set and NULL otherwise. The description falls back to the product's
            // short description when the listing has no title.
            return Query<spGetRakutenProductListings_Result>(
                "SELECT l.Sku AS RakutenSku, l.MarketplaceItemId AS RakutenProductId, l.MarketplaceItemIdType AS RakutenProductIdType," +
                " l.ItemCondition, l.ListPrice, l.Map, CASE WHEN l.Map IS NULL THEN NULL ELSE 1 END AS MapType, " + Quantity + " AS ListQuantity," +
                " COALESCE(l.Title, d.ShortDescription) AS Description, 'N' AS OfferExpeditedShipping, 'N' AS OfferTwoDayShipping," +
                " 'N' AS OfferOneDayShipping, 'N' AS OfferSameDayShipping, 'N' AS OfferLocalDeliveryShippingRates" +
                ListingRows + " AND (l.ModifyDate IS NULL OR l.ModifyDate <= @p2) ORDER BY l.Sku", exportTaskId, zeroQty, modifiedSinceDate);
        }

        public List<spGetAmazonCmaxExportData_Result> spGetAmazonCmaxExportData(int exportTaskId)
        {
            // Passes false as the zero-quantity flag, so the stored quantity is always reported.
            // Cost is the lowest unit cost among the product's prices.
            return Query<spGetAmazonCmaxExportData_Result>(
                "SELECT l.Sku AS SKU, d.Upc AS UPC, l.MarketplaceItemId AS ASIN, pr.UnitCost AS Cost, l.MaxPrice, l.Map AS MAP, l.RepricingModelId, " + Quantity + " AS Quantity" +
                ListingRows + " ORDER BY l.Sku", exportTaskId, false);
        }

        public List<spGetRakutenCmaxExportData_Result> spGetRakutenCmaxExportData(int exportTaskId)
        {
            // Same columns as the Amazon variant without the ASIN, plus a title that falls back to
            // the short description. Quantity is always the stored one.
            return Query<spGetRakutenCmaxExportData_Result>(
                "SELECT l.Sku AS SKU, d.Upc AS UPC, pr.UnitCost AS Cost, l.MaxPrice, l.Map AS MAP, l.RepricingModelId, " + Quantity + " AS Quantity," +
                " COALESCE(l.Title, d.ShortDescription) AS Title" + ListingRows + " ORDER BY l.Sku", exportTaskId, false);
        }

        /// <summary>
        /// Unlike the repricing exports, this one lets the caller zero the inventory column.
        /// </summary>
        public List<spGetNeweggInventoryExportData_Result> spGetNeweggInventoryExportData(int exportTaskId, bool zeroQty)
        {
            // MSRP is the highest among the product's prices. Currency, shipping, condition and
            // activation are fixed text, and the seller part number is the listing's SKU.
            return Query<spGetNeweggInventoryExportData_Result>(
                "SELECT l.Sku AS SellerPartNbr, p.MfgName, p.MfgPartNo, d.Upc AS UPC, l.MarketplaceItemId AS NewEggItemNbr, 'USD' AS Currency," +
                " pr.Msrp, l.Map, 'False' AS CheckoutMap, l.ListPrice AS SellingPrice, 'default' AS Shipping, 'New' AS ItemCondition," +
                " " + Quantity + " AS Inventory, 'True' AS ActivationMark" + ListingRows + " ORDER BY l.Sku", exportTaskId, zeroQty);
        }

        public List<spGetAmazonAppEagleExportData_Result> spGetAmazonAppEagleExportData(int exportTaskId)
        {
            // Only listing fields are read, though the shared joins still drop listings whose
            // product is missing. Memo and manual price are empty text. The group name and
            // repricing model id fill the group and profile columns.
            return Query<spGetAmazonAppEagleExportData_Result>(
                "SELECT l.Sku AS SKU, l.MarketplaceItemId AS ITEM_ID, '' AS MEMO, l.GroupName AS GROUP_NAME, 'ATVPDKIKX0DER' AS MARKETPLACE_ID," +
                " l.MinPrice AS MIN_PRICE, l.MaxPrice AS MAX_PRICE, '' AS MANUAL_PRICE, l.Map AS MAP_PRICE, l.RepricingModelId AS PROFILE_ID" +
                ListingRows + " ORDER BY l.Sku", exportTaskId, false);
        }

        public List<spGetAmazonBQoolExportData_Result> spGetAmazonBQoolExportData(int exportTaskId)
        {
            // Every row is an add on the Amazon channel, with the listing group as the rule name
            // and the product's lowest unit cost as the cost.
            return Query<spGetAmazonBQoolExportData_Result>(
                "SELECT 'Amazon' AS Channel, l.Sku AS SellerSKU, l.GroupName AS RuleName, l.MinPrice, l.MaxPrice, 'a' AS AddDelete, pr.UnitCost AS Cost" +
                ListingRows + " ORDER BY l.Sku", exportTaskId, false);
        }

        public List<spGetAmazonFeedvisorExportData_Result> spGetAmazonFeedvisorExportData(int exportTaskId)
        {
            // Sku here is the product's vendor SKU, while AmazonSellerSku is the listing's SKU.
            // Reprice is '1' when the listing has a repricing model and '0' otherwise. The fee and
            // shipping values are fixed, and quantity is the stored one because @p1 is false.
            return Query<spGetAmazonFeedvisorExportData_Result>(
                "SELECT p.VendorSku AS Sku, l.Sku AS AmazonSellerSku, l.MarketplaceItemId AS Asin, '' AS BuyBoxShare, l.MinPrice AS FloorPrice," +
                " l.MaxPrice AS CeilingPrice, CASE WHEN l.RepricingModelId IS NULL THEN '0' ELSE '1' END AS Reprice, pr.UnitCost AS Cost, 15 AS AmazonFee, 0 AS ShippingCost," +
                " l.ListPrice AS ListedPriceOnAmazon, 0 AS ShippingPriceOnAmazon, " + Quantity + " AS AvailableQuantity" +
                ListingRows + " ORDER BY l.Sku", exportTaskId, false);
        }

        // Shipments made since the export task's last file, for orders of one marketplace.
        private const string ShipmentsSince =
            " AND s.ShipDate > COALESCE((SELECT LastFileDate FROM Tasks WHERE TaskId = @p0), '0001-01-01') ORDER BY s.MarketplaceOrderId, s.OrderItemId";

        /// <summary>
        /// Shipments of one sales channel's Amazon orders made after the export task's last file.
        /// </summary>
        public List<spGetAmazonOrderTrackingExportData_Result> spGetAmazonOrderTrackingExportData(int exportTaskId, int salesChannelId)
        {
            // Shipments join Amazon orders on the marketplace order id and are limited to sales
            // channel @p1. The shared tail keeps shipments strictly after the task's LastFileDate,
            // or from the earliest date when it is NULL. A shipment dated exactly at the last file
            // date is therefore not sent again.
            return Query<spGetAmazonOrderTrackingExportData_Result>(
                "SELECT s.MarketplaceOrderId AS AmazonOrderId, s.OrderItemId, s.QtyShipped, s.ShipDate, s.CarrierCode AS MarketplaceCarrierCode," +
                " s.CarrierName AS MarketplaceCarrierName, s.TrackingNo FROM OrderShipments s JOIN AmazonOrders o ON o.AmazonOrderId = s.MarketplaceOrderId" +
                " WHERE o.SalesChannelId = @p1" + ShipmentsSince, exportTaskId, salesChannelId);
        }

        public List<spGetRakutenOrderTrackingExportData_Result> spGetRakutenOrderTrackingExportData(int exportTaskId)
        {
            // WHERE 1 = 1 lets the shared tail begin with AND. Rakuten orders are not limited by
            // channel. A shipment on the last file date itself is excluded, and with no last file
            // date every shipped Rakuten order item is returned.
            return Query<spGetRakutenOrderTrackingExportData_Result>(
                "SELECT s.MarketplaceOrderId AS ReceiptId, s.OrderItemId, s.TrackingType, s.TrackingNo, s.QtyShipped, s.ShipDate" +
                " FROM OrderShipments s JOIN RakutenOrders r ON r.RakutenOrderId = s.MarketplaceOrderId WHERE 1 = 1" + ShipmentsSince, exportTaskId);
        }
    }

    /// <summary>
    /// ZeroQty is nullable, so a caller that passes it on as the zero-quantity flag has to choose a
    /// value for NULL.
    /// </summary>
    public class spGetScheduledExportsToProcess_Result
    {
        public int ScheduledExportId { get; set; }
        public string TaskType { get; set; }
        public string Marketplace { get; set; }
        public string Name { get; set; }
        public int ExportTaskId { get; set; }
        public bool? ZeroQty { get; set; }
    }

    public class spGetAmazonProductListings_Result
    {
        public string AmazonSku { get; set; }
        public string AmazonProductId { get; set; }
        public int? AmazonProductIdType { get; set; }
        public decimal? ListPrice { get; set; }
        public decimal? MinPrice { get; set; }
        public decimal? MaxPrice { get; set; }
        public int? ItemCondition { get; set; }
        public int? ListQuantity { get; set; }
        public string AddDeleteFlag { get; set; }
        public string WillShipInternationally { get; set; }
        public string ExpeditedShipping { get; set; }
        public string StandardPlus { get; set; }
        public string ItemNote { get; set; }
        public string FulfillmentCenterId { get; set; }
        public string ProductTaxCode { get; set; }
        public int? LeadTimeToShip { get; set; }
        /// <summary>
        /// The tier bounds and prices are constants in the query and are not read from the listing.
        /// </summary>
        public int? Qty1LowerBound { get; set; }
        public decimal? Qty1Price { get; set; }
        public int? Qty2LowerBound { get; set; }
        public decimal? Qty2Price { get; set; }
        public int? Qty3LowerBound { get; set; }
        public decimal? Qty3Price { get; set; }
        public int? Qty4LowerBound { get; set; }
        public decimal? Qty4Price { get; set; }
        public int? Qty5LowerBound { get; set; }
        public decimal? Qty5Price { get; set; }
        public string ShippingGroupName { get; set; }
    }

    public class spGetRakutenProductListings_Result
    {
        public string RakutenSku { get; set; }
        public string RakutenProductId { get; set; }
        public int? RakutenProductIdType { get; set; }
        public int? ItemCondition { get; set; }
        public decimal? ListPrice { get; set; }
        public decimal? Map { get; set; }
        /// <summary>
        /// 1 when the listing has a MAP, otherwise NULL.
        /// </summary>
        public int? MapType { get; set; }
        public int? ListQuantity { get; set; }
        public string Description { get; set; }
        public string OfferExpeditedShipping { get; set; }
        public string OfferTwoDayShipping { get; set; }
        public string OfferOneDayShipping { get; set; }
        public string OfferSameDayShipping { get; set; }
        public string OfferLocalDeliveryShippingRates { get; set; }
    }

    public class spGetAmazonCmaxExportData_Result
    {
        public string SKU { get; set; }
        public string UPC { get; set; }
        public string ASIN { get; set; }
        public decimal? Cost { get; set; }
        public decimal? MaxPrice { get; set; }
        public decimal? MAP { get; set; }
        public int? RepricingModelId { get; set; }
        public int? Quantity { get; set; }
    }

    public class spGetRakutenCmaxExportData_Result
    {
        public string SKU { get; set; }
        public string UPC { get; set; }
        public decimal? Cost { get; set; }
        public decimal? MaxPrice { get; set; }
        public decimal? MAP { get; set; }
        public int? RepricingModelId { get; set; }
        public int? Quantity { get; set; }
        public string Title { get; set; }
    }

    public class spGetNeweggInventoryExportData_Result
    {
        public string SellerPartNbr { get; set; }
        public string MfgName { get; set; }
        public string MfgPartNo { get; set; }
        public string UPC { get; set; }
        public string NewEggItemNbr { get; set; }
        public string Currency { get; set; }
        public decimal? Msrp { get; set; }
        public decimal? Map { get; set; }
        public string CheckoutMap { get; set; }
        public decimal? SellingPrice { get; set; }
        public string Shipping { get; set; }
        public string ItemCondition { get; set; }
        public int? Inventory { get; set; }
        public string ActivationMark { get; set; }
    }

    public class spGetAmazonAppEagleExportData_Result
    {
        public string SKU { get; set; }
        public string ITEM_ID { get; set; }
        public string MEMO { get; set; }
        public string GROUP_NAME { get; set; }
        public string MARKETPLACE_ID { get; set; }
        public decimal? MIN_PRICE { get; set; }
        public decimal? MAX_PRICE { get; set; }
        public string MANUAL_PRICE { get; set; }
        public decimal? MAP_PRICE { get; set; }
        public int? PROFILE_ID { get; set; }
    }

    public class spGetAmazonBQoolExportData_Result
    {
        public string Channel { get; set; }
        public string SellerSKU { get; set; }
        public string RuleName { get; set; }
        public decimal? MinPrice { get; set; }
        public decimal? MaxPrice { get; set; }
        public string AddDelete { get; set; }
        public decimal? Cost { get; set; }
    }

    public class spGetAmazonFeedvisorExportData_Result
    {
        public string Sku { get; set; }
        public string AmazonSellerSku { get; set; }
        public string Asin { get; set; }
        public string BuyBoxShare { get; set; }
        public decimal? FloorPrice { get; set; }
        public decimal? CeilingPrice { get; set; }
        /// <summary>
        /// The text '1' or '0', not a number.
        /// </summary>
        public string Reprice { get; set; }
        public decimal? Cost { get; set; }
        /// <summary>
        /// Filled with a fixed 15 by the query.
        /// </summary>
        public decimal? AmazonFee { get; set; }
        public decimal? ShippingCost { get; set; }
        public decimal? ListedPriceOnAmazon { get; set; }
        public decimal? ShippingPriceOnAmazon { get; set; }
        public int? AvailableQuantity { get; set; }
    }

    public class spGetAmazonOrderTrackingExportData_Result
    {
        public string AmazonOrderId { get; set; }
        public string OrderItemId { get; set; }
        public int? QtyShipped { get; set; }
        public DateTime? ShipDate { get; set; }
        public string MarketplaceCarrierCode { get; set; }
        public string MarketplaceCarrierName { get; set; }
        public string TrackingNo { get; set; }
    }

    public class spGetRakutenOrderTrackingExportData_Result
    {
        public string ReceiptId { get; set; }
        public string OrderItemId { get; set; }
        public string TrackingType { get; set; }
        public string TrackingNo { get; set; }
        public int? QtyShipped { get; set; }
        public DateTime? ShipDate { get; set; }
    }
}
