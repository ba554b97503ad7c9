/*
 * Loads the vendor's comma-separated file, which has no header line, into a staging table. The
 * staged rows are then compared with the vendor's products and prices. The SELECT renames the
 * staging columns to the shared product column names, and that one text goes to the common product
 * and price comparison helpers. Dimensions are fixed at 0 because the file carries none.
 */
using System;
using System.Collections.Generic;

namespace VaultDbModel
{
    /// <summary>
    /// ASI: the comma-separated bulk file that the feed prepares (no header line).
    /// </summary>
    public partial class VaultDbContext
    {
        // The staged rows under the common product column names.
        private const string AsiStaged =
            "SELECT Sku AS VendorSku, ItemId AS MfgPartNo, Vendor AS MfgName, Upc AS Upc, Description AS ShortDescription, " +
            "Description AS LongDescription, NULL AS TechnicalSpecs, NULL AS ImageUrl, Cat AS CategoryCode, " +
            "NULL AS LevelOneDescription, NULL AS LevelTwoDescription, NULL AS LevelThreeDescription, " +
            "Unit AS UnitOfMeasure, 'Y' AS Authorized, CASE WHEN UPPER(COALESCE(Status, '')) IN ('D', 'DISC', " +
            "'DISCONTINUED') THEN 'Y' ELSE 'N' END AS Discontinued, 'N' AS SpecialOrder, 'N' AS DropShip, " +
            "'N' AS Refurbished, 'N' AS VirtualProduct, 'Y' AS Returnable, 'N' AS FreightException, " +
            "'N' AS RequiresEndUserInfo, 0 AS Length, 0 AS Width, 0 AS Height, COALESCE(Weight, 0) AS ShipWeight, " +
            "COALESCE(Fr, 0) + COALESCE(La, 0) + COALESCE(At, 0) + COALESCE(Ch, 0) + COALESCE(Da, 0) + COALESCE(Ho, " +
            "0) + COALESCE(Ka, 0) + COALESCE(Nj, 0) + COALESCE(Ta, 0) + COALESCE(Mi, 0) + COALESCE(Po, 0) + COALESCE(Mh, " +
            "0) AS QtyAvail, Price AS UnitCost, NULL AS Msrp FROM AsiPriceAvailabilityStaging";

        public List<int?> spBulkInsertAsiPriceAvailability(string path)
        {
            // Returns the single BulkLoad result in a one-element list.
            return new List<int?> { BulkLoad("AsiPriceAvailabilityStaging", path, ',', false) };
        }

        public List<spGetAsiProductUpdates_Result> spGetAsiProductUpdates(int vendorId, DateTime fileDate)
        {
            return VendorProductUpdates<spGetAsiProductUpdates_Result>(AsiStaged, vendorId);
        }

        public List<spGetAsiPriceUpdates_Result> spGetAsiPriceUpdates(int vendorId)
        {
            return VendorPriceUpdates<spGetAsiPriceUpdates_Result>(AsiStaged, vendorId);
        }
    }

    public class spGetAsiProductUpdates_Result : VendorProductUpdate
    {
        public decimal Length { get; set; }
        public decimal Width { get; set; }
        public decimal Height { get; set; }
        public decimal? ShipWeight { get; set; }
    }

    public class spGetAsiPriceUpdates_Result : VendorPriceUpdate
    {
    }
}
