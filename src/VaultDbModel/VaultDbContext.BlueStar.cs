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

    public class spGetBlueStarProductCategoryUpdates_Result
    {
        public int? ProductCategoryId { get; set; }
        public string Code { get; set; }
        public string CategoryCode { get; set; }
        public string LevelOneDescription { get; set; }
        public string LevelTwoDescription { get; set; }
        public string LevelThreeDescription { get; set; }
    }

    public class spGetBlueStarProductUpdates_Result
    {
        public int? ProductParentId { get; set; }
        public int? ProductId { get; set; }
        public int VendorId { get; set; }
        public string VendorNo { get; set; }
        public string IndustryCode { get; set; }
        public string VendorSku { get; set; }
        public string MfgPartNo { get; set; }
        public string MfgName { get; set; }
        public string Upc { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public string TechnicalSpecs { get; set; }
        public string ImageUrl { get; set; }
        public string CategoryCode { get; set; }
        public string LevelOneDescription { get; set; }
        public string LevelTwoDescription { get; set; }
        public string LevelThreeDescription { get; set; }
        public string UnitOfMeasure { get; set; }
        public string Authorized { get; set; }
        public string Discontinued { get; set; }
        public string SpecialOrder { get; set; }
        public string DropShip { get; set; }
        public string Refurbished { get; set; }
        public string VirtualProduct { get; set; }
        public string Returnable { get; set; }
        public string FreightException { get; set; }
        public string RequiresEndUserInfo { get; set; }
        public decimal Length { get; set; }
        public decimal Width { get; set; }
        public decimal Height { get; set; }
        public decimal ShipWeight { get; set; }
        public int? QtyAvail { get; set; }
        public decimal? UnitCost { get; set; }
        public decimal? Msrp { get; set; }
    }

    public class spGetBlueStarPriceUpdates_Result
    {
        public int? ProductPriceId { get; set; }
        public int ProductId { get; set; }
        public decimal? Msrp { get; set; }
        public decimal? UnitCost { get; set; }
        public string VendorSku { get; set; }
        public string MfgPartNo { get; set; }
    }
}
