/*
 * Loads the vendor's '|'-separated price and availability file into a staging table. It then
 * selects the staged rows that need product or price writes for the vendor. Both queries share one
 * join text, which matches each staged row to its product parent, vendor product, description,
 * dimensions, inventory and first price row, so both see the same matches. The product query first
 * stamps unchanged inventory and then selects new or changed products. The price query considers
 * only products that already exist.
 */
using System;
using System.Collections.Generic;

namespace VaultDbModel
{
    /// <summary>
    /// D&amp;H: the '|'-separated price and availability file as the vendor sends it, staged and
    /// compared with the vendor's products.
    /// </summary>
    public partial class VaultDbContext
    {
        /// <summary>
        /// Unlike the other vendor loaders, this returns the BulkLoad result directly instead of
        /// inside a list.
        /// </summary>
        public int? spBulkInsertDAndHPriceAvailability(string path)
        {
            return BulkLoad("DAndHPriceAvailabilityStaging", path, '|', false);
        }

        private const string DAndHRows =
            " FROM DAndHPriceAvailabilityStaging s LEFT JOIN ProductParents pp ON UPPER(pp.MfgPartNo) = UPPER(s.MfgPartNo)" +
            " LEFT JOIN Products p ON p.VendorId = @p0 AND p.VendorSku = s.VendorSku" +
            " LEFT JOIN ProductDescriptions d ON d.ProductId = p.ProductId LEFT JOIN ProductDimensions dm ON dm.ProductId = p.ProductId" +
            " LEFT JOIN ProductInventories i ON i.ProductId = p.ProductId" +
            " LEFT JOIN ProductPrices pr ON pr.ProductPriceId = (SELECT MIN(ProductPriceId) FROM ProductPrices WHERE ProductId = p.ProductId)";

        /// <summary>
        /// Staged products that are new for the vendor, or whose product, description, weight or
        /// quantity differs; products whose quantity is unchanged are stamped with the file date so
        /// that clearing the previous inventory keeps them.
        /// </summary>
        public List<spGetDAndHProductUpdates_Result> spGetDAndHProductUpdates(int vendorId, DateTime fileDate)
        {
            // Takes the staging table, its SKU column and its quantity column by name, and runs
            // before the select below.
            KeepUnchangedInventory("DAndHPriceAvailabilityStaging", "VendorSku", "QtyOnHand", vendorId, fileDate);
            // Dimensions come from the stored row because the file has none, so a new product gets
            // 0 for each. The stored manufacturer name is compared with the upper-cased file name:
            // stored 'Hp' against file 'hp' gives 'HP', which differs, so the row is returned. A
            // missing description, dimension or inventory row also selects the product.
            // ProductParentId is NULL when no parent matches.
            return Query<spGetDAndHProductUpdates_Result>(
                "SELECT pp.ProductParentId, p.ProductId, @p0 AS VendorId, s.MfgName, s.MfgPartNo, s.VendorSku, s.VendorSku AS VendorNo, s.UpcCode AS Upc," +
                " s.ShortDescription, s.LongDescription, NULL AS TechnicalSpecs, NULL AS ImageUrl, s.SubCategoryCode AS CategoryCode, 'Y' AS Authorized," +
                " 'N' AS Discontinued, 'N' AS SpecialOrder, 'N' AS DropShip, 'N' AS Refurbished, 'N' AS VirtualProduct, 'Y' AS Returnable," +
                " 'N' AS FreightException, 'N' AS RequiresEndUserInfo, COALESCE(dm.Height, 0) AS Height, COALESCE(dm.Length, 0) AS Length," +
                " COALESCE(dm.Width, 0) AS Width, COALESCE(s.Weight, 0) AS ShipWeight, COALESCE(s.QtyOnHand, 0) AS QtyAvailable, COALESCE(s.Freight, 0) AS Freight," +
                " COALESCE(s.RebateAmt, 0) AS RebateAmt, COALESCE(s.UnitCost, 0) AS UnitCost, s.RebateFlg, s.RebateEndDt, s.ShipVia, s.StockStatus, s.VendorReserved1" +
                DAndHRows +
                " WHERE p.ProductId IS NULL OR d.ProductId IS NULL OR dm.ProductId IS NULL OR i.ProductId IS NULL OR p.MfgName IS NOT UPPER(s.MfgName)" +
                " OR d.ShortDescription IS NOT s.ShortDescription OR d.LongDescription IS NOT s.LongDescription OR d.Upc IS NOT s.UpcCode" +
                " OR d.CategoryCode IS NOT s.SubCategoryCode OR dm.ShipWeight <> COALESCE(s.Weight, 0) OR i.QtyAvailable <> COALESCE(s.QtyOnHand, 0)" +
                " ORDER BY s.MfgPartNo, s.VendorSku", vendorId);
        }

        /// <summary>
        /// Staged unit costs of the vendor's products that differ from their price row, or that
        /// have none yet; MSRP is the stored one, or 0 for a new price, since the file has none.
        /// </summary>
        public List<spGetDAndHPriceUpdates_Result> spGetDAndHPriceUpdates(int vendorId)
        {
            // Only products the vendor already has are priced. A product with no price row, or
            // whose stored unit cost differs from the file's, is returned: stored 10.00 and file
            // 9.50 gives a row, and equal costs give none. ProductPriceId stays NULL for a new
            // price.
            return Query<spGetDAndHPriceUpdates_Result>(
                "SELECT pr.ProductPriceId, p.ProductId, COALESCE(pr.Msrp, 0) AS Msrp, s.UnitCost, pr.IndustryCode, s.Freight, s.RebateAmt, s.QtyOnHand," +
                " s.Weight, s.LongDescription, s.MfgName, s.MfgPartNo, s.RebateFlg, s.RebateEndDt, s.ShipVia, s.ShortDescription, s.StockStatus," +
                " s.SubCategoryCode, s.UpcCode, s.VendorReserved1, s.VendorSku" + DAndHRows +
                " WHERE p.ProductId IS NOT NULL AND (pr.ProductPriceId IS NULL OR pr.UnitCost IS NOT s.UnitCost) ORDER BY s.VendorSku", vendorId);
        }
    }

    public class spGetDAndHProductUpdates_Result : ProductUpdateColumns
    {
        public int VendorId { get; set; }
        public decimal? Height { get; set; }
        public decimal? Length { get; set; }
        public decimal? Width { get; set; }
        public decimal ShipWeight { get; set; }
        public int QtyAvailable { get; set; }
        public decimal Freight { get; set; }
        public decimal RebateAmt { get; set; }
        public decimal UnitCost { get; set; }
        public string RebateFlg { get; set; }
        public string RebateEndDt { get; set; }
        public string ShipVia { get; set; }
        public string StockStatus { get; set; }
        public string VendorReserved1 { get; set; }
    }

    public class spGetDAndHPriceUpdates_Result
    {
        public int? ProductPriceId { get; set; }
        public int ProductId { get; set; }
        public decimal? Msrp { get; set; }
        public decimal UnitCost { get; set; }
        public string IndustryCode { get; set; }
        public decimal Freight { get; set; }
        public decimal RebateAmt { get; set; }
        public int QtyOnHand { get; set; }
        public decimal Weight { get; set; }
        public string LongDescription { get; set; }
        public string MfgName { get; set; }
        public string MfgPartNo { get; set; }
        public string RebateFlg { get; set; }
        public string RebateEndDt { get; set; }
        public string ShipVia { get; set; }
        public string ShortDescription { get; set; }
        public string StockStatus { get; set; }
        public string SubCategoryCode { get; set; }
        public string UpcCode { get; set; }
        public string VendorReserved1 { get; set; }
        public string VendorSku { get; set; }
    }
}
