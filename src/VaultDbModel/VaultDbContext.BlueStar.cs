/*
 * Stages the vendor's tab-separated file and derives category, product and price changes from it.
 * A single SELECT maps the staging columns onto the shared product column names. Every comparison
 * helper receives that same text with the vendor id, so one column change there affects all three
 * comparisons.
 */
using System;
using System.Collections.Generic;

namespace VaultDbModel
{
    /// <summary>
    /// BlueStar: the tab-separated bulk file that the feed writes from the vendor's file.
    /// </summary>
    public partial class VaultDbContext
    {
        // The staged rows under the common product column names.
        private const string BlueStarStaged =
            "SELECT MfgPartNo AS VendorSku, MfgPartNo AS MfgPartNo, MfgName AS MfgName, NULL AS Upc, " +
            "ProductDescription AS ShortDescription, ProductDescription AS LongDescription, NULL AS TechnicalSpecs, " +
            "NULL AS ImageUrl, MaterialProductCategory AS CategoryCode, NULL AS LevelOneDescription, " +
            "NULL AS LevelTwoDescription, NULL AS LevelThreeDescription, NULL AS UnitOfMeasure, 'Y' AS Authorized, " +
            "'N' AS Discontinued, 'N' AS SpecialOrder, 'N' AS DropShip, 'N' AS Refurbished, " +
            "CASE WHEN UPPER(COALESCE(Tngble, 'Y')) = 'N' THEN 'Y' ELSE 'N' END AS VirtualProduct, 'Y' AS Returnable, " +
            "'N' AS FreightException, 'N' AS RequiresEndUserInfo, 0 AS Length, 0 AS Width, 0 AS Height, COALESCE(Weight, " +
            "0) AS ShipWeight, COALESCE(Qty, 0) AS QtyAvail, Price AS UnitCost, " +
            "Msrp AS Msrp FROM BlueStarPriceAvailabilityStaging";

        public List<int?> spBulkInsertBlueStarPriceAvailability(string path)
        {
            // Returns the single BulkLoad result in a one-element list.
            return new List<int?> { BulkLoad("BlueStarPriceAvailabilityStaging", path, '\t', false) };
        }

        public List<spGetBlueStarProductCategoryUpdates_Result> spGetBlueStarProductCategoryUpdates(int vendorId)
        {
            return VendorProductCategoryUpdates<spGetBlueStarProductCategoryUpdates_Result>(BlueStarStaged, vendorId);
        }

        public List<spGetBlueStarProductUpdates_Result> spGetBlueStarProductUpdates(int vendorId, DateTime fileDate)
        {
            return VendorProductUpdates<spGetBlueStarProductUpdates_Result>(BlueStarStaged, vendorId);
        }

        public List<spGetBlueStarPriceUpdates_Result> spGetBlueStarPriceUpdates(int vendorId)
        {
            return VendorPriceUpdates<spGetBlueStarPriceUpdates_Result>(BlueStarStaged, vendorId);
        }
    }

    public class spGetBlueStarProductCategoryUpdates_Result : VendorProductCategoryUpdate
    {
    }

    public class spGetBlueStarProductUpdates_Result : VendorProductUpdate
    {
        public decimal Length { get; set; }
        public decimal Width { get; set; }
        public decimal Height { get; set; }
        public decimal ShipWeight { get; set; }
    }

    public class spGetBlueStarPriceUpdates_Result : VendorPriceUpdate
    {
    }
}
