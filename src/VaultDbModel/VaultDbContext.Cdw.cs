/*
 * Stages the vendor's tab-separated price file and compares it, through the shared helpers, with
 * the vendor's categories, products and prices. The SELECT maps the staging columns to the common
 * product column names. Because the file holds prices only, quantity and MSRP are NULL and
 * dimensions are 0.
 */
using System;
using System.Collections.Generic;

namespace VaultDbModel
{
    /// <summary>
    /// CDW: the tab-separated bulk file that the feed writes from the vendor's price file.
    /// </summary>
    public partial class VaultDbContext
    {
        // The staged rows under the common product column names.
        private const string CdwStaged =
            "SELECT CdwPartNo AS VendorSku, MfgPartNo AS MfgPartNo, MfgName AS MfgName, NULL AS Upc, " +
            "Description AS ShortDescription, Description AS LongDescription, NULL AS TechnicalSpecs, " +
            "ImageUrl AS ImageUrl, Category || ' / ' || Class AS CategoryCode, Category AS LevelOneDescription, " +
            "Class AS LevelTwoDescription, NULL AS LevelThreeDescription, NULL AS UnitOfMeasure, 'Y' AS Authorized, " +
            "'N' AS Discontinued, 'N' AS SpecialOrder, 'N' AS DropShip, 'N' AS Refurbished, 'N' AS VirtualProduct, " +
            "'Y' AS Returnable, 'N' AS FreightException, 'N' AS RequiresEndUserInfo, 0 AS Length, 0 AS Width, 0 AS Height, " +
            "COALESCE(Weight, 0) AS ShipWeight, NULL AS QtyAvail, Price AS UnitCost, NULL AS Msrp FROM CdwPriceStaging";

        public List<int?> spBulkInsertCdwPrice(string path)
        {
            // Returns the single BulkLoad result in a one-element list.
            return new List<int?> { BulkLoad("CdwPriceStaging", path, '\t', false) };
        }

        public List<spGetCdwProductCategoryUpdates_Result> spGetCdwProductCategoryUpdates(int vendorId)
        {
            return VendorProductCategoryUpdates<spGetCdwProductCategoryUpdates_Result>(CdwStaged, vendorId);
        }

        public List<spGetCdwProductUpdates_Result> spGetCdwProductUpdates(int vendorId, DateTime fileDate)
        {
            return VendorProductUpdates<spGetCdwProductUpdates_Result>(CdwStaged, vendorId);
        }

        public List<spGetCdwPriceUpdates_Result> spGetCdwPriceUpdates(int vendorId)
        {
            return VendorPriceUpdates<spGetCdwPriceUpdates_Result>(CdwStaged, vendorId);
        }
    }

    public class spGetCdwProductCategoryUpdates_Result : VendorProductCategoryUpdate
    {
    }

    public class spGetCdwProductUpdates_Result : VendorProductUpdate
    {
        public decimal Length { get; set; }
        public decimal Width { get; set; }
        public decimal Height { get; set; }
        public decimal ShipWeight { get; set; }
    }

    public class spGetCdwPriceUpdates_Result : VendorPriceUpdate
    {
    }
}
