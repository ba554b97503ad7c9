/*
 * Loads the tab-separated Tech Data product, price and availability files into staging tables
 * through BulkLoad, then compares the staged rows with the stored data to list what has changed.
 * Each spGet method runs one SQL query through Query<T>, with the vendor ID bound as @p0. Query<T>
 * maps the columns by alias onto the result class declared below that method. Staged rows are
 * matched to the vendor's Products by VendorSku = Matnr, and sub-classes are matched to
 * VendorProductCategories by Code. The spGet methods read only the staging tables and stored
 * tables, so each file's bulk insert has to run before the update query that reads it.
 */
using System;
using System.Collections.Generic;

namespace VaultDbModel
{
    /// <summary>
    /// Tech Data: the product file (as the vendor sends it), and the price and availability bulk
    /// files that the feeds write, staged and compared with the vendor's products.
    /// </summary>
    public partial class VaultDbContext
    {
        public int? spBulkInsertTechDataProduct(string path)
        {
            // The product load is the only one of the three that passes true as BulkLoad's last
            // argument; the price and availability loads pass false.
            return BulkLoad("TechDataProductStaging", path, '\t', true);
        }

        public int? spBulkInsertTechDataPrice(string path)
        {
            return BulkLoad("TechDataPriceStaging", path, '\t', false);
        }

        public int? spBulkInsertTechDataAvailability(string path)
        {
            return BulkLoad("TechDataAvailabilityStaging", path, '\t', false);
        }

        /// <summary>
        /// The product file's sub-classes (family, class, sub-class) that are new for the vendor or
        /// whose descriptions changed.
        /// </summary>
        public List<spGetTechDataProductCategoryUpdates_Result> spGetTechDataProductCategoryUpdates(int vendorId)
        {
            // The inner query yields one row per ProdSubClassID, and this query does not choose
            // which file row supplies the descriptions when an ID appears with more than one. IS
            // NOT compares with NULL treated as a value, so a null description against a null
            // stored one is no change. A null ProductCategoryId in the result marks a sub-class
            // that the vendor does not have yet.
            return Query<spGetTechDataProductCategoryUpdates_Result>(
                "SELECT c.ProductCategoryId, s.ProdSubClassID AS Code, s.ProdFamily AS LevelOneDescription, s.ProdClass AS LevelTwoDescription," +
                " s.ProdSubClass AS LevelThreeDescription FROM (SELECT DISTINCT ProdSubClassID, ProdFamily, ProdClass, ProdSubClass FROM TechDataProductStaging" +
                " WHERE ProdSubClassID IS NOT NULL GROUP BY ProdSubClassID) s LEFT JOIN VendorProductCategories c ON c.VendorId = @p0 AND c.Code = s.ProdSubClassID" +
                " WHERE c.ProductCategoryId IS NULL OR c.LevelOneDescription IS NOT s.ProdFamily OR c.LevelTwoDescription IS NOT s.ProdClass" +
                " OR c.LevelThreeDescription IS NOT s.ProdSubClass ORDER BY s.ProdSubClassID", vendorId);
        }

        /// <summary>
        /// A format string whose {0} takes a SQL expression. For example,
        /// string.Format(TechDataFlag, "COALESCE(s.EndUserInformation, '')") gives CASE WHEN
        /// UPPER(COALESCE(s.EndUserInformation, '')) IN ('Y', 'X', '1') THEN 'Y' ELSE 'N' END, so
        /// 'x' becomes 'Y' and 'N', '' or NULL become 'N'.
        /// </summary>
        private const string TechDataFlag = "CASE WHEN UPPER({0}) IN ('Y', 'X', '1') THEN 'Y' ELSE 'N' END";

        /// <summary>
        /// Staged products that are new for the vendor or whose product, description, dimension or
        /// MSRP differs from what is stored.
        /// </summary>
        public List<spGetTechDataProductUpdates_Result> spGetTechDataProductUpdates(int vendorId)
        {
            // A row is returned when the product, its description, its dimension row or its price
            // row (the lowest ProductPriceId with no IndustryCode) is missing, or when a compared
            // value differs. Returnable inverts NoReturn: 'X' gives 'N' and an empty value gives
            // 'Y'. Missing staged dimensions and ListPrice are compared as 0, so a null Height
            // against a stored 0 is not a change, but the result carries the raw null. Parents are
            // matched by exact MfgPartNo, and the raw file columns are passed through under their
            // own names as well.
            return Query<spGetTechDataProductUpdates_Result>(
                "SELECT pp.ProductParentId, p.ProductId, @p0 AS VendorId, s.Manufacturer AS MfgName, s.ManufPartNo AS MfgPartNo, s.Matnr AS VendorSku," +
                " s.Matnr AS VendorNo, NULL AS IndustryCode, s.GTIN AS Upc, s.ShortDescription, s.LongDescription, NULL AS TechnicalSpecs, NULL AS ImageUrl," +
                " s.ProdSubClassID AS CategoryCode, " + "'Y' AS Authorized, 'N' AS Discontinued, 'N' AS SpecialOrder, 'N' AS DropShip, 'N' AS Refurbished," +
                " 'N' AS VirtualProduct, CASE WHEN UPPER(COALESCE(s.NoReturn, '')) IN ('Y', 'X', '1') THEN 'N' ELSE 'Y' END AS Returnable," +
                " " + string.Format(TechDataFlag, "COALESCE(s.FreightPolicyException, '')") + " AS FreightException," +
                " " + string.Format(TechDataFlag, "COALESCE(s.EndUserInformation, '')") + " AS RequiresEndUserInfo," +
                " s.Height, s.Length, s.Weight AS ShipWeight, s.Width, s.ListPrice AS Msrp, s.ArticleCreationDate, s.CNETavailable, s.CNETid," +
                " s.EndUserInformation, s.FreightPolicyException, s.GTIN, s.LongDescription AS FileLongDescription, s.ShortDescription AS FileShortDescription," +
                " s.ManufacturerGlobalDescr, s.MAT_GRP, s.Matnr, s.MayRequireAuthorization, s.NoReturn, s.ProdClass, s.ProdClassID, s.ProdFamily," +
                " s.ProdFamilyID AS ProdFamilyId, s.ProdHierDescr, s.ProdSubClass, s.ProdSubClassID" +
                " FROM TechDataProductStaging s LEFT JOIN ProductParents pp ON pp.MfgPartNo = s.ManufPartNo" +
                " LEFT JOIN Products p ON p.VendorId = @p0 AND p.VendorSku = s.Matnr" +
                " LEFT JOIN ProductDescriptions d ON d.ProductId = p.ProductId LEFT JOIN ProductDimensions dm ON dm.ProductId = p.ProductId" +
                " LEFT JOIN ProductPrices pr ON pr.ProductPriceId = (SELECT MIN(ProductPriceId) FROM ProductPrices WHERE ProductId = p.ProductId AND IndustryCode IS NULL)" +
                " WHERE p.ProductId IS NULL OR d.ProductId IS NULL OR dm.ProductId IS NULL OR pr.ProductPriceId IS NULL OR p.MfgName IS NOT s.Manufacturer" +
                " OR p.MfgPartNo IS NOT s.ManufPartNo OR d.ShortDescription IS NOT s.ShortDescription OR d.LongDescription IS NOT s.LongDescription" +
                " OR d.Upc IS NOT s.GTIN OR d.CategoryCode IS NOT s.ProdSubClassID OR dm.Height <> COALESCE(s.Height, 0) OR dm.Length <> COALESCE(s.Length, 0)" +
                " OR dm.Width <> COALESCE(s.Width, 0) OR dm.ShipWeight <> COALESCE(s.Weight, 0) OR pr.Msrp IS NOT COALESCE(s.ListPrice, 0)" +
                " ORDER BY s.ManufPartNo, s.Matnr", vendorId);
        }

        /// <summary>
        /// Staged unit costs of the vendor's products that differ from their price row, or that
        /// have none yet.
        /// </summary>
        public List<spGetTechDataPriceUpdates_Result> spGetTechDataPriceUpdates(int vendorId)
        {
            // The inner join drops staged SKUs that the vendor has no product for, and rows
            // without a UnitCost are skipped. Unlike the product query, the price row chosen here
            // is the lowest ProductPriceId of any IndustryCode. A null ProductPriceId in the
            // result means that the product has no price row yet.
            return Query<spGetTechDataPriceUpdates_Result>(
                "SELECT pr.ProductPriceId, p.ProductId, s.UnitCost, s.Matnr AS VendorSku, s.Promotion FROM TechDataPriceStaging s" +
                " JOIN Products p ON p.VendorId = @p0 AND p.VendorSku = s.Matnr" +
                " LEFT JOIN ProductPrices pr ON pr.ProductPriceId = (SELECT MIN(ProductPriceId) FROM ProductPrices WHERE ProductId = p.ProductId)" +
                " WHERE s.UnitCost IS NOT NULL AND (pr.ProductPriceId IS NULL OR pr.UnitCost <> s.UnitCost) ORDER BY s.Matnr", vendorId);
        }

        /// <summary>
        /// Staged quantities of the vendor's products that differ from their inventory row, or that
        /// have none; unchanged rows are stamped with the file date so that clearing the previous
        /// inventory keeps them.
        /// </summary>
        public List<spGetTechDataAvailabilityUpdates_Result> spGetTechDataAvailabilityUpdates(int vendorId, DateTime fileDate)
        {
            // Runs before the query, and names this feed's staging table and its SKU and quantity
            // columns.
            KeepUnchangedInventory("TechDataAvailabilityStaging", "Matnr", "Qty", vendorId, fileDate);
            // Staged SKUs without a product are dropped by the inner join. For example, stored 5
            // and staged 5 gives no row, while stored 5 and staged 7 gives a row with QtyAvailable
            // 7. A product with no inventory row is always returned.
            return Query<spGetTechDataAvailabilityUpdates_Result>(
                "SELECT p.ProductId, s.Qty AS QtyAvailable, s.Gtin, s.ManufPartNo AS MfgPartNo, s.Matnr AS VendorSku FROM TechDataAvailabilityStaging s" +
                " JOIN Products p ON p.VendorId = @p0 AND p.VendorSku = s.Matnr LEFT JOIN ProductInventories i ON i.ProductId = p.ProductId" +
                " WHERE i.ProductId IS NULL OR i.QtyAvailable <> s.Qty ORDER BY s.Matnr", vendorId);
        }
    }

    /// <summary>
    /// ProductCategoryId is null for a sub-class that is new for the vendor.
    /// </summary>
    public class spGetTechDataProductCategoryUpdates_Result
    {
        public int? ProductCategoryId { get; set; }
        public string Code { get; set; }
        public string LevelOneDescription { get; set; }
        public string LevelTwoDescription { get; set; }
        public string LevelThreeDescription { get; set; }
    }

    /// <summary>
    /// The dimensions and Msrp are nullable because the query returns the staged values without the
    /// COALESCE it uses for comparing.
    /// </summary>
    public class spGetTechDataProductUpdates_Result : ProductUpdateColumns
    {
        public int VendorId { get; set; }
        public string IndustryCode { get; set; }
        public decimal? Height { get; set; }
        public decimal? Length { get; set; }
        public decimal? ShipWeight { get; set; }
        public decimal? Width { get; set; }
        public decimal? Msrp { get; set; }
        public string ArticleCreationDate { get; set; }
        public string CNETavailable { get; set; }
        public string CNETid { get; set; }
        public string EndUserInformation { get; set; }
        public string FreightPolicyException { get; set; }
        public string GTIN { get; set; }
        public string FileLongDescription { get; set; }
        public string FileShortDescription { get; set; }
        public string ManufacturerGlobalDescr { get; set; }
        public string MAT_GRP { get; set; }
        public string Matnr { get; set; }
        public string MayRequireAuthorization { get; set; }
        public string NoReturn { get; set; }
        public string ProdClass { get; set; }
        public string ProdClassID { get; set; }
        public string ProdFamily { get; set; }
        public string ProdFamilyId { get; set; }
        public string ProdHierDescr { get; set; }
        public string ProdSubClass { get; set; }
        public string ProdSubClassID { get; set; }
    }

    /// <summary>
    /// UnitCost can be non-nullable because the query excludes staged rows whose UnitCost is null.
    /// </summary>
    public class spGetTechDataPriceUpdates_Result
    {
        public int? ProductPriceId { get; set; }
        public int ProductId { get; set; }
        public decimal UnitCost { get; set; }
        public string VendorSku { get; set; }
        public string Promotion { get; set; }
    }

    public class spGetTechDataAvailabilityUpdates_Result
    {
        public int ProductId { get; set; }
        public int QtyAvailable { get; set; }
        public string Gtin { get; set; }
        public string MfgPartNo { get; set; }
        public string VendorSku { get; set; }
    }
}
