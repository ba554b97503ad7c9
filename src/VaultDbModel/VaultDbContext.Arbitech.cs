/*
 * Reads the vendor's tab-separated price and availability file into a staging table. The staged
 * rows then become category, product and price changes. One SELECT renames the staging columns to
 * the shared product column names and fills the columns the file lacks with fixed values. That
 * same text goes, with the vendor id, to each of the shared category, product and price comparison
 * helpers. The comparison methods read the staging table that the bulk insert fills.
 */
using System;
using System.Collections.Generic;

namespace VaultDbModel
{
    /// <summary>
    /// Arbitech: the tab-separated bulk file that the feed writes from the vendor's CSV.
    /// </summary>
    public partial class VaultDbContext
    {
        // The staged rows under the common product column names.
        private const string ArbitechStaged =
            "SELECT ArbitechPn AS VendorSku, MfgPn AS MfgPartNo, Mfg AS MfgName, Upc AS Upc, PartDesc AS ShortDescription, " +
            "MarketingDesc AS LongDescription, NULL AS TechnicalSpecs, NULL AS ImageUrl, SubCat AS CategoryCode, " +
            "MasterCat AS LevelOneDescription, SubCat AS LevelTwoDescription, NULL AS LevelThreeDescription, " +
            "NULL AS UnitOfMeasure, 'Y' AS Authorized, CASE WHEN UPPER(COALESCE(Eol, '')) IN ('Y', '1', 'YES', " +
            "'TRUE') THEN 'Y' ELSE 'N' END AS Discontinued, 'N' AS SpecialOrder, 'N' AS DropShip, 'N' AS Refurbished, " +
            "'N' AS VirtualProduct, 'Y' AS Returnable, 'N' AS FreightException, 'N' AS RequiresEndUserInfo, " +
            "COALESCE(PartLength, 0) AS Length, COALESCE(PartWidth, 0) AS Width, COALESCE(PartHeight, 0) AS Height, " +
            "COALESCE(ShipWeight, 0) AS ShipWeight, COALESCE(InvAts, 0) AS QtyAvail, ListPrice AS UnitCost, " +
            "MsrpPrice AS Msrp FROM ArbitechPriceAvailabilityStaging";

        public List<int?> spBulkInsertArbitechPriceAvailability(string path)
        {
            // Wraps the single BulkLoad result in a one-element list.
            return new List<int?> { BulkLoad("ArbitechPriceAvailabilityStaging", path, '\t', false) };
        }

        public List<spGetArbitechProductCategoryUpdates_Result> spGetArbitechProductCategoryUpdates(int vendorId)
        {
            return VendorProductCategoryUpdates<spGetArbitechProductCategoryUpdates_Result>(ArbitechStaged, vendorId);
        }

        public List<spGetArbitechProductUpdates_Result> spGetArbitechProductUpdates(int vendorId, DateTime fileDate)
        {
            return VendorProductUpdates<spGetArbitechProductUpdates_Result>(ArbitechStaged, vendorId);
        }

        public List<spGetArbitechPriceUpdates_Result> spGetArbitechPriceUpdates(int vendorId)
        {
            return VendorPriceUpdates<spGetArbitechPriceUpdates_Result>(ArbitechStaged, vendorId);
        }
    }

    public class spGetArbitechProductCategoryUpdates_Result : VendorProductCategoryUpdate
    {
    }

    public class spGetArbitechProductUpdates_Result : VendorProductUpdate
    {
        public decimal Length { get; set; }
        public decimal Width { get; set; }
        public decimal Height { get; set; }
        public decimal ShipWeight { get; set; }
    }

    public class spGetArbitechPriceUpdates_Result : VendorPriceUpdate
    {
    }
}
