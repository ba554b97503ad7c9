/*
 * Loads a vendor's comma-separated price and availability files into two staging tables and
 * reports the staged rows that differ from stored product, description, dimension, price and
 * inventory data. The bulk loads must run first, because every query reads the staging tables. The
 * product and price queries filter one shared SELECT, which matches staged rows to the vendor's
 * products by SKU, to parents by manufacturer part number, and to the product's lowest-numbered
 * price row. The availability query first stamps unchanged inventory with the file date, then
 * selects the quantities that differ.
 */
using System;
using System.Collections.Generic;

namespace VaultDbModel
{
    /// <summary>
    /// Ingram Micro: the price file (product data with prices) and the availability file, staged
    /// and compared with the vendor's products.
    /// </summary>
    public partial class VaultDbContext
    {
        /// <summary>
        /// Replaces the staging rows with the file's lines and skips no header, so a first line of
        /// column names is staged like any other row. Returns the number of rows loaded, or -1 on
        /// failure, and never null.
        /// </summary>
        public int? spBulkInsertIngramMicroPrice(string path)
        {
            return BulkLoad("IngramMicroPriceStaging", path, ',', false);
        }

        /// <summary>
        /// Loads the availability file into its own staging table the same way, with the same count
        /// or -1 result.
        /// </summary>
        public int? spBulkInsertIngramMicroAvailability(string path)
        {
            return BulkLoad("IngramMicroAvailabilityStaging", path, ',', false);
        }

        // The staged price file joined to the vendor's product, its parent, description, dimension and price.
        private const string IngramRows =
            "SELECT pp.ProductParentId, p.ProductId, pr.ProductPriceId, s.ChangeCode, s.VendorSku, s.VendorNo, s.MfgName, s.MfgPartNo," +
            " s.Desc1, s.Desc2, s.Msrp, s.UnitCost, s.UnitCostChanged, s.SpecialPrice, s.InStock, s.Status, s.Alliance, s.CpuCode, s.MediaCode," +
            " s.CategoryCode, s.CategoryCode AS FileCategoryCode, s.WarehouseHasStock, s.RebateApplied, s.IndustryCode, s.ClassCode," +
            " s.Authorized AS FileAuthorized, COALESCE(s.Authorized, 'N') AS Authorized, CASE WHEN s.Status = 'D' THEN 'Y' ELSE 'N' END AS Discontinued," +
            " 'N' AS SpecialOrder, 'N' AS DropShip, 'N' AS Refurbished, 'N' AS VirtualProduct, 'Y' AS Returnable, 'N' AS FreightException," +
            " 'N' AS RequiresEndUserInfo, s.Desc1 AS ShortDescription, TRIM(s.Desc1 || ' ' || COALESCE(s.Desc2, '')) AS LongDescription," +
            " NULL AS ImageUrl, NULL AS TechnicalSpecs, s.UpcCode AS Upc, COALESCE(s.Height, 0) AS Height, COALESCE(s.Length, 0) AS Length," +
            " COALESCE(s.Weight, 0) AS ShipWeight, COALESCE(s.Width, 0) AS Width" +
            " FROM IngramMicroPriceStaging s" +
            " LEFT JOIN ProductParents pp ON pp.MfgPartNo = s.MfgPartNo" +
            " LEFT JOIN Products p ON p.VendorId = @p0 AND p.VendorSku = s.VendorSku" +
            " LEFT JOIN ProductDescriptions d ON d.ProductId = p.ProductId" +
            " LEFT JOIN ProductDimensions dm ON dm.ProductId = p.ProductId" +
            " LEFT JOIN ProductPrices pr ON pr.ProductPriceId = (SELECT MIN(ProductPriceId) FROM ProductPrices WHERE ProductId = p.ProductId)";

        /// <summary>
        /// Staged rows whose product is new for the vendor, or whose product, description or
        /// dimension data differs from what is stored.
        /// </summary>
        public List<spGetIngramMicroProductUpdates_Result> spGetIngramMicroProductUpdates(int vendorId)
        {
            // Lists a staged row if its SKU has no product for the vendor, if its description or
            // dimension row is missing, or if a stored value differs. IS NOT treats two NULLs as
            // equal, so a UPC that is NULL both stored and staged is no change. Authorized
            // compares the stored flag with a 1 or 0 test: a file value of 'Y' or '1' gives 1, and
            // blank gives 0. Status 'D' gives Discontinued 1. Blank dimensions count as 0.
            return Query<spGetIngramMicroProductUpdates_Result>(IngramRows +
                " WHERE p.ProductId IS NULL OR p.MfgName IS NOT s.MfgName OR p.VendorNo IS NOT s.VendorNo OR d.ProductId IS NULL OR dm.ProductId IS NULL" +
                " OR d.ShortDescription IS NOT s.Desc1 OR d.Upc IS NOT s.UpcCode OR d.CategoryCode IS NOT s.CategoryCode" +
                " OR d.Authorized <> (COALESCE(s.Authorized, 'N') IN ('Y', '1')) OR d.Discontinued <> (s.Status IS 'D')" +
                " OR dm.Height <> COALESCE(s.Height, 0) OR dm.Length <> COALESCE(s.Length, 0) OR dm.Width <> COALESCE(s.Width, 0)" +
                " OR dm.ShipWeight <> COALESCE(s.Weight, 0) ORDER BY s.MfgPartNo, s.VendorSku", vendorId);
        }

        /// <summary>
        /// Staged rows of the vendor's existing products whose unit cost or MSRP differs from
        /// their price row, or that have none yet.
        /// </summary>
        public List<spGetIngramMicroPriceUpdates_Result> spGetIngramMicroPriceUpdates(int vendorId, DateTime fileDate)
        {
            // Covers only the vendor's existing products. Unit cost uses <>, so a NULL on either
            // side does not list the row by that column alone. MSRP and industry code use IS NOT,
            // so NULL against a value counts as a change.
            return Query<spGetIngramMicroPriceUpdates_Result>(IngramRows +
                " WHERE p.ProductId IS NOT NULL AND (pr.ProductPriceId IS NULL OR pr.UnitCost <> s.UnitCost OR pr.Msrp IS NOT s.Msrp" +
                " OR pr.IndustryCode IS NOT s.IndustryCode) ORDER BY s.VendorSku", vendorId);
        }

        /// <summary>
        /// Staged quantities for the vendor's products that differ from their inventory row, or
        /// that have none; inventory rows the file leaves unchanged are stamped with the file date
        /// so that clearing the previous inventory keeps them.
        /// </summary>
        public List<spGetIngramMicroAvailabilityUpdates_Result> spGetIngramMicroAvailabilityUpdates(int vendorId, DateTime fileDate)
        {
            // Runs before the SELECT. spClearPreviousVendorInventory zeroes inventory whose
            // ModifyDate is earlier than the file date, so a quantity the file repeats unchanged
            // must be stamped here to keep it.
            KeepUnchangedInventory("IngramMicroAvailabilityStaging", "VendorSku", "QtyAvailable", vendorId, fileDate);
            // The inner join drops staged SKUs that have no product for the vendor.
            // InventoryProductId is NULL when the product has no inventory row yet.
            return Query<spGetIngramMicroAvailabilityUpdates_Result>(
                "SELECT i.ProductId AS InventoryProductId, p.ProductId, s.QtyAvailable, s.Eta, s.VendorSku FROM IngramMicroAvailabilityStaging s" +
                " JOIN Products p ON p.VendorId = @p0 AND p.VendorSku = s.VendorSku LEFT JOIN ProductInventories i ON i.ProductId = p.ProductId" +
                " WHERE i.ProductId IS NULL OR i.QtyAvailable <> s.QtyAvailable ORDER BY s.VendorSku", vendorId);
        }
    }

    /// <summary>
    /// Filled by column name from the shared SELECT; selected columns with no property here, such
    /// as Authorized or ShortDescription, are dropped.
    /// </summary>
    public class spGetIngramMicroPriceUpdates_Result : ProcedureRow
    {
        public int? ProductParentId { get; set; }
        public int? ProductId { get; set; }
        public int? ProductPriceId { get; set; }
        public string ChangeCode { get; set; }
        public string VendorSku { get; set; }
        public string VendorNo { get; set; }
        public string MfgName { get; set; }
        public string MfgPartNo { get; set; }
        public string Desc1 { get; set; }
        public string Desc2 { get; set; }
        /// <summary>
        /// This property can't hold null, and Query skips NULL columns, so a blank staged MSRP
        /// leaves it at 0.
        /// </summary>
        public decimal Msrp { get; set; }
        public decimal UnitCost { get; set; }
        public string UnitCostChanged { get; set; }
        public string SpecialPrice { get; set; }
        public string InStock { get; set; }
        public string Status { get; set; }
        public string Alliance { get; set; }
        public string CpuCode { get; set; }
        public string MediaCode { get; set; }
        public string FileCategoryCode { get; set; }
        public string WarehouseHasStock { get; set; }
        public string RebateApplied { get; set; }
        public string IndustryCode { get; set; }
        public string ClassCode { get; set; }
        public string FileAuthorized { get; set; }
        public string Upc { get; set; }
        public decimal Height { get; set; }
        public decimal Length { get; set; }
        public decimal ShipWeight { get; set; }
        public decimal Width { get; set; }
    }

    /// <summary>
    /// Filled from the same SELECT as the price rows, but here MSRP and unit cost are nullable, so
    /// a blank file value stays null instead of becoming 0.
    /// </summary>
    public class spGetIngramMicroProductUpdates_Result : ProductUpdateColumns
    {
        public string ChangeCode { get; set; }
        public string Desc1 { get; set; }
        public string Desc2 { get; set; }
        public decimal? Msrp { get; set; }
        public decimal? UnitCost { get; set; }
        public string UnitCostChanged { get; set; }
        public string SpecialPrice { get; set; }
        public string InStock { get; set; }
        public string Status { get; set; }
        public string Alliance { get; set; }
        public string CpuCode { get; set; }
        public string MediaCode { get; set; }
        public string FileCategoryCode { get; set; }
        public string WarehouseHasStock { get; set; }
        public string RebateApplied { get; set; }
        public string IndustryCode { get; set; }
        public string ClassCode { get; set; }
        public string FileAuthorized { get; set; }
        public decimal Height { get; set; }
        public decimal Length { get; set; }
        public decimal ShipWeight { get; set; }
        public decimal Width { get; set; }
    }

    public class spGetIngramMicroAvailabilityUpdates_Result : ProcedureRow
    {
        public int? InventoryProductId { get; set; }
        public int ProductId { get; set; }
        /// <summary>
        /// A blank staged quantity arrives as NULL and leaves this at 0, since Query skips NULL
        /// columns.
        /// </summary>
        public int QtyAvailable { get; set; }
        public string Eta { get; set; }
        public string VendorSku { get; set; }
    }
}
