/*
 * Stages the vendor's comma-separated price and availability file. One SELECT of it, renamed to
 * the common product column names, goes with the vendor id to the shared category, product and
 * price update queries. The SELECT fixes flags such as Authorized 'Y' and Discontinued 'N' and
 * counts blank dimensions as 0. It also sums the four on-hand columns with blanks as 0, so 5,
 * blank, 3 and 0 give a QtyAvail of 8. The load must run before the queries that read the staging
 * table.
 */
using System;
using System.Collections.Generic;

namespace VaultDbModel
{
    /// <summary>
    /// Supplies Network: the comma-separated bulk file that the feed writes, dimensions split into three columns.
    /// </summary>
    public partial class VaultDbContext
    {
        // The staged rows under the common product column names.
        private const string SuppliesNetworkStaged =
            "SELECT ReferenceNumber AS VendorSku, OemNumber AS MfgPartNo, Manufacturer AS MfgName, Upc AS Upc, " +
            "ProductName AS ShortDescription, ProductLongDescription AS LongDescription, ConsumerCopy AS TechnicalSpecs, " +
            "NULL AS ImageUrl, ProductCategory AS CategoryCode, ProductCategory AS LevelOneDescription, " +
            "ProductType AS LevelTwoDescription, NULL AS LevelThreeDescription, Uom AS UnitOfMeasure, 'Y' AS Authorized, " +
            "'N' AS Discontinued, 'N' AS SpecialOrder, 'N' AS DropShip, 'N' AS Refurbished, 'N' AS VirtualProduct, " +
            "'Y' AS Returnable, 'N' AS FreightException, 'N' AS RequiresEndUserInfo, COALESCE(Length, 0) AS Length, " +
            "COALESCE(Width, 0) AS Width, COALESCE(Height, 0) AS Height, COALESCE(SellWeight, 0) AS ShipWeight, " +
            "COALESCE(QohStl, 0) + COALESCE(QohCar, 0) + COALESCE(QohDal, 0) + COALESCE(QohFrn, 0) AS QtyAvail, " +
            "Cost AS UnitCost, Retail AS Msrp FROM SuppliesNetworkPriceAvailabilityStaging";

        /// <summary>
        /// Wraps the loaded row count, or -1 on failure, in a one-item list; no header line is
        /// skipped.
        /// </summary>
        public List<int?> spBulkInsertSuppliesNetworkPriceAvailbility(string path)
        {
            return new List<int?> { BulkLoad("SuppliesNetworkPriceAvailabilityStaging", path, ',', false) };
        }

        /// <summary>
        /// All three queries read the same staged SELECT, so a column renamed there changes each of
        /// them.
        /// </summary>
        public List<spGetSuppliesNetworkProductCategoryUpdates_Result> spGetSuppliesNetworkProductCategoryUpdates(int vendorId)
        {
            return VendorProductCategoryUpdates<spGetSuppliesNetworkProductCategoryUpdates_Result>(SuppliesNetworkStaged, vendorId);
        }

        public List<spGetSuppliesNetworkProductUpdates_Result> spGetSuppliesNetworkProductUpdates(int vendorId, DateTime fileDate)
        {
            return VendorProductUpdates<spGetSuppliesNetworkProductUpdates_Result>(SuppliesNetworkStaged, vendorId);
        }

        public List<spGetSuppliesNetworkPriceUpdates_Result> spGetSuppliesNetworkPriceUpdates(int vendorId)
        {
            return VendorPriceUpdates<spGetSuppliesNetworkPriceUpdates_Result>(SuppliesNetworkStaged, vendorId);
        }
    }

    public class spGetSuppliesNetworkProductCategoryUpdates_Result : VendorProductCategoryUpdate
    {
    }

    public class spGetSuppliesNetworkProductUpdates_Result : VendorProductUpdate
    {
        public decimal? Length { get; set; }
        public decimal? Width { get; set; }
        public decimal? Height { get; set; }
        public decimal? ShipWeight { get; set; }
    }

    public class spGetSuppliesNetworkPriceUpdates_Result : VendorPriceUpdate
    {
    }
}
