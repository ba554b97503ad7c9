/*
 * Stages three tilde-delimited vendor files (products, prices and inventory), each replacing its
 * own staging table. It then compares or applies them against the vendor's products, matched by
 * SKU. The product query stamps unchanged inventory first, then lists products that are new or
 * differ. The price query pairs each staged price row with its staged product row and the price
 * row of the same industry code. The inventory update writes staged on-hand quantities directly.
 * SynnexFileColumns is both the SQL column list and the base result class, so their names must
 * stay aligned.
 */
using System;
using System.Collections.Generic;

namespace VaultDbModel
{
    /// <summary>
    /// Synnex: the product and price bulk files that the price and availability feed writes, and
    /// the inventory bulk file of the inventory feed, staged and applied to the vendor's products.
    /// </summary>
    public partial class VaultDbContext
    {
        /// <summary>
        /// Loads the product file with '~' as separator and no header skipped; returns the loaded
        /// count or -1.
        /// </summary>
        public int? spBulkInsertSynnexPriceAvailability(string path)
        {
            return BulkLoad("SynnexProductStaging", path, '~', false);
        }

        /// <summary>
        /// Loads the price file into its own table. The price query inner-joins it to the product
        /// staging table by SKU, so a price row is listed only when its SKU was also loaded from
        /// the product file.
        /// </summary>
        public int? spBulkInsertSynnexPrice(string path)
        {
            return BulkLoad("SynnexPriceStaging", path, '~', false);
        }

        /// <summary>
        /// Loads the inventory file, which is read only by spPerformSynnexInventoryUpdate.
        /// </summary>
        public int? spBulkInsertSynnexInventory(string path)
        {
            return BulkLoad("SynnexInventoryStaging", path, '~', false);
        }

        // The staged product row's file columns, under the result's names.
        private const string SynnexFileColumns = "s.AbcCode, s.CategoryCode, s.DescFrench, s.Description, s.DetailRecordId, s.EtaDate, s.GovClassCode, s.KitStandAloneFlg, s.LongDesc1, s.LongDesc2, s.LongDesc3, s.MediaType, s.MfgName, s.MfgPartNo, s.PlatformType, s.Promo, s.PromoComment, s.PromoExpirDate, s.PurchasingReq, s.Serialized, s.SkuAttributes, s.Status, s.TradeAgreementFlg AS TradeAgreement, s.TradingPartnerCode, s.UnspscCode, s.UpcCode AS Upc, s.VendorCreateDate, s.VendorInternal1, s.VendorInternal2, s.VendorInternal3, s.VendorInternal4, s.VendorInternal5, s.VendorPartNo, s.VendorReserved1, s.VendorReserved2, s.VendorSku, COALESCE(s.Height, 0) AS Height, COALESCE(s.Length, 0) AS Length, COALESCE(s.Width, 0) AS Width, COALESCE(s.ShipWeight, 0) AS ShipWeight, COALESCE(s.UnitCostNoRebate, 0) AS UnitCostNoRebate, COALESCE(s.QtyAvail, 0) AS QtyAvail, s.MaxGsaUnitCost, s.UnitCostEdu AS FileUnitCostEdu, s.UnitCostFedGov AS FileUnitCostFedGov, s.UnitCostGsa AS FileUnitCostGsa, s.UnitCostHealthcare AS FileUnitCostHealthare, s.UnitCostStateGov AS FileUnitCostStateGov, s.MfgQtyDropShipWarehouse, s.MinOrderQty, s.VendorReplacementSku, s.WarehouseQtyAvail1, s.WarehouseQtyAvail2, s.WarehouseQtyAvail3, s.WarehouseQtyAvail4, s.WarehouseQtyAvail5, s.WarehouseQtyAvail6, s.WarehouseQtyAvail7, s.WarehouseQtyAvail8, s.WarehouseQtyAvail9, s.WarehouseQtyAvail10, s.WarehouseQtyAvail11, s.WarehouseQtyAvail12, s.WarehouseQtyAvail13, s.WarehouseQtyAvail14, s.WarehouseQtyAvail15";

        /// <summary>
        /// Staged products that are new for the vendor, or whose product, description, dimension
        /// or quantity differs; products whose quantity is unchanged are stamped with the file date
        /// so that clearing the previous inventory keeps them.
        /// </summary>
        public List<spGetSynnexProductUpdates_Result> spGetSynnexProductUpdates(int vendorId, DateTime fileDate)
        {
            // Must come before the SELECT. Clearing previous inventory zeroes rows whose
            // ModifyDate is before the file date, so quantities the file repeats unchanged are
            // stamped here.
            KeepUnchangedInventory("SynnexProductStaging", "VendorSku", "QtyAvail", vendorId, fileDate);
            // Lists a product if it is missing for the vendor, if it lacks its description,
            // dimension or inventory row, or if a compared column differs; blank staged dimensions
            // and quantity count as 0. Prices are returned but are not part of the change test.
            // Returnable is 'N' only when the file says N in either case, so 'n' gives 'N' and
            // blank gives 'Y'. LongDescription joins three parts with spaces and trims the ends,
            // so 'A', blank and 'B' give 'A  B' with the inner double space kept.
            return Query<spGetSynnexProductUpdates_Result>(
                "SELECT pp.ProductParentId, p.ProductId, s.VendorPartNo AS VendorNo, s.Description AS ShortDescription," +
                " TRIM(COALESCE(s.LongDesc1, '') || ' ' || COALESCE(s.LongDesc2, '') || ' ' || COALESCE(s.LongDesc3, '')) AS LongDescription," +
                " NULL AS TechnicalSpecs, NULL AS ImageUrl, 'Y' AS Authorized, CASE WHEN s.Status = 'D' THEN 'Y' ELSE 'N' END AS Discontinued," +
                " 'N' AS SpecialOrder, 'N' AS DropShip, 'N' AS Refurbished, 'N' AS VirtualProduct, CASE WHEN UPPER(COALESCE(s.Returnable, 'Y')) = 'N' THEN 'N' ELSE 'Y' END AS Returnable," +
                " 'N' AS FreightException, 'N' AS RequiresEndUserInfo, COALESCE(s.Msrp, 0) AS Msrp, COALESCE(s.UnitCost, 0) AS FileUnitCost," +
                " s.Returnable AS FileReturnable, s.Shippable AS FileShippable, " + SynnexFileColumns +
                " FROM SynnexProductStaging s LEFT JOIN ProductParents pp ON pp.MfgPartNo = s.MfgPartNo" +
                " LEFT JOIN Products p ON p.VendorId = @p0 AND p.VendorSku = s.VendorSku" +
                " LEFT JOIN ProductDescriptions d ON d.ProductId = p.ProductId LEFT JOIN ProductDimensions dm ON dm.ProductId = p.ProductId" +
                " LEFT JOIN ProductInventories i ON i.ProductId = p.ProductId" +
                " WHERE p.ProductId IS NULL OR d.ProductId IS NULL OR dm.ProductId IS NULL OR i.ProductId IS NULL OR p.MfgName IS NOT s.MfgName" +
                " OR d.ShortDescription IS NOT s.Description OR d.Upc IS NOT s.UpcCode OR d.CategoryCode IS NOT s.CategoryCode" +
                " OR dm.Height <> COALESCE(s.Height, 0) OR dm.Length <> COALESCE(s.Length, 0) OR dm.Width <> COALESCE(s.Width, 0)" +
                " OR dm.ShipWeight <> COALESCE(s.ShipWeight, 0) OR i.QtyAvailable <> COALESCE(s.QtyAvail, 0) ORDER BY s.MfgPartNo, s.VendorSku", vendorId, fileDate);
        }

        /// <summary>
        /// Staged price rows (one per price code) of the vendor's products whose cost or MSRP
        /// differs from the price row with that industry code, or that have none yet.
        /// </summary>
        public List<spGetSynnexPriceUpdates_Result> spGetSynnexPriceUpdates(int vendorId)
        {
            // Each staged price row is matched to the product's lowest-numbered price row with the
            // same industry code, and IS lets NULL match NULL. A row is listed when no such price
            // exists or its unit cost or MSRP differs. A blank staged MSRP counts as 0, and IS NOT
            // counts NULL against a stored cost as a change.
            return Query<spGetSynnexPriceUpdates_Result>(
                "SELECT p.ProductId, pr.ProductPriceId, COALESCE(sp.Msrp, 0) AS Msrp, sp.UnitCost, sp.IndustryCode, s.UnitCost AS FileUnitCost," +
                " s.Returnable, s.Shippable, " + SynnexFileColumns +
                " FROM SynnexPriceStaging sp JOIN SynnexProductStaging s ON s.VendorSku = sp.VendorSku" +
                " JOIN Products p ON p.VendorId = @p0 AND p.VendorSku = sp.VendorSku" +
                " LEFT JOIN ProductPrices pr ON pr.ProductPriceId = (SELECT MIN(ProductPriceId) FROM ProductPrices WHERE ProductId = p.ProductId AND IndustryCode IS sp.IndustryCode)" +
                " WHERE pr.ProductPriceId IS NULL OR pr.UnitCost IS NOT sp.UnitCost OR pr.Msrp IS NOT COALESCE(sp.Msrp, 0) ORDER BY sp.VendorSku, sp.IndustryCode", vendorId);
        }

        /// <summary>
        /// Applies the staged on-hand quantities to the vendor's products by SKU, creating the
        /// inventory rows that are missing, all stamped with the file date.
        /// </summary>
        public int spPerformSynnexInventoryUpdate(int vendorId, DateTime fileDate)
        {
            // Updates the inventory row of each vendor product named in the staging file, even if
            // its quantity did not change. Each row is set to the staged on-hand quantity and
            // stamped with the file date; for example, a blank QtyOnHand sets the row to 0.
            int updated = Execute("UPDATE ProductInventories SET QtyAvailable = (SELECT COALESCE(s.QtyOnHand, 0) FROM SynnexInventoryStaging s" +
                " JOIN Products p ON p.VendorSku = s.VendorSku AND p.VendorId = @p0 WHERE p.ProductId = ProductInventories.ProductId), ModifyDate = @p1" +
                " WHERE ProductId IN (SELECT p.ProductId FROM SynnexInventoryStaging s JOIN Products p ON p.VendorSku = s.VendorSku AND p.VendorId = @p0)",
                vendorId, fileDate);
            // Then creates inventory rows, stamped with the file date, for staged vendor products
            // that have none. The returned count is the rows updated plus the rows inserted.
            return updated + Execute("INSERT INTO ProductInventories (ProductId, QtyAvailable, CreateDate, ModifyDate)" +
                " SELECT p.ProductId, COALESCE(s.QtyOnHand, 0), @p1, @p1 FROM SynnexInventoryStaging s JOIN Products p ON p.VendorSku = s.VendorSku AND p.VendorId = @p0" +
                " WHERE NOT EXISTS (SELECT 1 FROM ProductInventories i WHERE i.ProductId = p.ProductId)", vendorId, fileDate);
        }
    }

    /// <summary>
    /// The result base class, whose property names match the aliases in the SynnexFileColumns SQL
    /// list. Query fills them by name, so renaming only one side leaves the property at its
    /// default.
    /// </summary>
    public class SynnexFileColumns : ProcedureRow
    {
        public string AbcCode { get; set; }
        public string CategoryCode { get; set; }
        public string DescFrench { get; set; }
        public string Description { get; set; }
        public string DetailRecordId { get; set; }
        public string EtaDate { get; set; }
        public string GovClassCode { get; set; }
        public string KitStandAloneFlg { get; set; }
        public string LongDesc1 { get; set; }
        public string LongDesc2 { get; set; }
        public string LongDesc3 { get; set; }
        public string MediaType { get; set; }
        public string MfgName { get; set; }
        public string MfgPartNo { get; set; }
        public string PlatformType { get; set; }
        public string Promo { get; set; }
        public string PromoComment { get; set; }
        public string PromoExpirDate { get; set; }
        public string PurchasingReq { get; set; }
        public string Serialized { get; set; }
        public string SkuAttributes { get; set; }
        public string Status { get; set; }
        public string TradeAgreement { get; set; }
        public string TradingPartnerCode { get; set; }
        public string UnspscCode { get; set; }
        public string Upc { get; set; }
        public string VendorCreateDate { get; set; }
        public string VendorInternal1 { get; set; }
        public string VendorInternal2 { get; set; }
        public string VendorInternal3 { get; set; }
        public string VendorInternal4 { get; set; }
        public string VendorInternal5 { get; set; }
        public string VendorPartNo { get; set; }
        public string VendorReserved1 { get; set; }
        public string VendorReserved2 { get; set; }
        public string VendorSku { get; set; }
        public decimal Height { get; set; }
        public decimal Length { get; set; }
        public decimal Width { get; set; }
        public decimal ShipWeight { get; set; }
        public decimal UnitCostNoRebate { get; set; }
        /// <summary>
        /// This property can't hold null; the SQL gives 0 for a blank staged quantity.
        /// </summary>
        public int QtyAvail { get; set; }
        public decimal? MaxGsaUnitCost { get; set; }
        public decimal? FileUnitCostEdu { get; set; }
        public decimal? FileUnitCostFedGov { get; set; }
        public decimal? FileUnitCostGsa { get; set; }
        public decimal? FileUnitCostHealthare { get; set; }
        public decimal? FileUnitCostStateGov { get; set; }
        public int? MfgQtyDropShipWarehouse { get; set; }
        public int? MinOrderQty { get; set; }
        public int? VendorReplacementSku { get; set; }
        public int? WarehouseQtyAvail1 { get; set; }
        public int? WarehouseQtyAvail2 { get; set; }
        public int? WarehouseQtyAvail3 { get; set; }
        public int? WarehouseQtyAvail4 { get; set; }
        public int? WarehouseQtyAvail5 { get; set; }
        public int? WarehouseQtyAvail6 { get; set; }
        public int? WarehouseQtyAvail7 { get; set; }
        public int? WarehouseQtyAvail8 { get; set; }
        public int? WarehouseQtyAvail9 { get; set; }
        public int? WarehouseQtyAvail10 { get; set; }
        public int? WarehouseQtyAvail11 { get; set; }
        public int? WarehouseQtyAvail12 { get; set; }
        public int? WarehouseQtyAvail13 { get; set; }
        public int? WarehouseQtyAvail14 { get; set; }
        public int? WarehouseQtyAvail15 { get; set; }
    }

    /// <summary>
    /// Adds the product query's derived columns. Msrp and FileUnitCost are 0 when blank in the
    /// file, and FileReturnable keeps the raw value next to the derived Returnable.
    /// </summary>
    public class spGetSynnexProductUpdates_Result : SynnexFileColumns
    {
        public int? ProductParentId { get; set; }
        public int? ProductId { get; set; }
        public string VendorNo { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public string TechnicalSpecs { get; set; }
        public string ImageUrl { get; set; }
        public string Authorized { get; set; }
        public string Discontinued { get; set; }
        public string SpecialOrder { get; set; }
        public string DropShip { get; set; }
        public string Refurbished { get; set; }
        public string VirtualProduct { get; set; }
        public string Returnable { get; set; }
        public string FreightException { get; set; }
        public string RequiresEndUserInfo { get; set; }
        public decimal Msrp { get; set; }
        public decimal FileUnitCost { get; set; }
        public string FileReturnable { get; set; }
        public string FileShippable { get; set; }
    }

    /// <summary>
    /// ProductId can't be null because the price query inner-joins Products. ProductPriceId is null
    /// when the product has no price row with that industry code.
    /// </summary>
    public class spGetSynnexPriceUpdates_Result : SynnexFileColumns
    {
        public int ProductId { get; set; }
        public int? ProductPriceId { get; set; }
        public decimal Msrp { get; set; }
        public decimal? UnitCost { get; set; }
        public string IndustryCode { get; set; }
        public decimal? FileUnitCost { get; set; }
        /// <summary>
        /// Returnable and Shippable hold the raw file values here, not the derived flags.
        /// </summary>
        public string Returnable { get; set; }
        public string Shippable { get; set; }
    }
}
