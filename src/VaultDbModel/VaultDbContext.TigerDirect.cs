/*
 * Loads TigerDirect's comma-separated price and availability file into one staging table. It then
 * passes TigerDirectStaged, a SELECT that renames the staged columns to the shared product column
 * names, to the generic category, product and price comparisons. TigerDirectStaged derives the
 * flags from the file: Status 'D' or 'DISCONTINUED' in any case sets Discontinued to 'Y', and
 * Refurbish 'Y', '1', 'YES' or 'TRUE' sets Refurbished to 'Y'. Every other flag is fixed. The
 * file's Depth becomes Height, and missing dimensions and quantity become 0.
 */
using System;
using System.Collections.Generic;

namespace VaultDbModel
{
    /// <summary>
    /// TigerDirect: the comma-separated bulk file that the feed writes from the vendor's CSV.
    /// </summary>
    public partial class VaultDbContext
    {
        // The staged rows under the common product column names.
        private const string TigerDirectStaged =
            "SELECT Sku AS VendorSku, Mpn AS MfgPartNo, MfrName AS MfgName, NULL AS Upc, " +
            "ShortDescription AS ShortDescription, Description AS LongDescription, NULL AS TechnicalSpecs, " +
            "NULL AS ImageUrl, ProductCategory AS CategoryCode, NULL AS LevelOneDescription, NULL AS LevelTwoDescription, " +
            "NULL AS LevelThreeDescription, NULL AS UnitOfMeasure, 'Y' AS Authorized, CASE WHEN UPPER(COALESCE(Status, " +
            "'')) IN ('D', 'DISCONTINUED') THEN 'Y' ELSE 'N' END AS Discontinued, 'N' AS SpecialOrder, 'N' AS DropShip, " +
            "CASE WHEN UPPER(COALESCE(Refurbish, '')) IN ('Y', '1', 'YES', 'TRUE') THEN 'Y' ELSE 'N' END AS Refurbished, " +
            "'N' AS VirtualProduct, 'Y' AS Returnable, 'N' AS FreightException, 'N' AS RequiresEndUserInfo, " +
            "COALESCE(Length, 0) AS Length, COALESCE(Width, 0) AS Width, COALESCE(Depth, 0) AS Height, COALESCE(Weight, " +
            "0) AS ShipWeight, COALESCE(TotalQuantity, 0) AS QtyAvail, Price AS UnitCost, " +
            "Msrp AS Msrp FROM TigerDirectPriceAvailabilityStaging";

        public List<int?> spBulkInsertTigerDirectPriceAvailability(string path)
        {
            // BulkLoad's single result is wrapped in a one-item list.
            return new List<int?> { BulkLoad("TigerDirectPriceAvailabilityStaging", path, ',', false) };
        }

        public List<spGetTigerDirectProductCategoryUpdates_Result> spGetTigerDirectProductCategoryUpdates(int vendorId)
        {
            return VendorProductCategoryUpdates<spGetTigerDirectProductCategoryUpdates_Result>(TigerDirectStaged, vendorId);
        }

        public List<spGetTigerDirectProductUpdates_Result> spGetTigerDirectProductUpdates(int vendorId, DateTime fileDate)
        {
            // Only the vendor ID reaches the comparison.
            return VendorProductUpdates<spGetTigerDirectProductUpdates_Result>(TigerDirectStaged, vendorId);
        }

        public List<spGetTigerDirectPriceUpdates_Result> spGetTigerDirectPriceUpdates(int vendorId)
        {
            return VendorPriceUpdates<spGetTigerDirectPriceUpdates_Result>(TigerDirectStaged, vendorId);
        }
    }

    public class spGetTigerDirectProductCategoryUpdates_Result : VendorProductCategoryUpdate
    {
    }

    /// <summary>
    /// The dimensions can be non-nullable decimals because TigerDirectStaged coalesces missing
    /// values to 0.
    /// </summary>
    public class spGetTigerDirectProductUpdates_Result : VendorProductUpdate
    {
        public decimal Length { get; set; }
        public decimal Width { get; set; }
        public decimal Height { get; set; }
        public decimal ShipWeight { get; set; }
    }

    public class spGetTigerDirectPriceUpdates_Result : VendorPriceUpdate
    {
    }
}
