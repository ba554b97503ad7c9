using System.Collections.Generic;

namespace VaultDbModel
{
    /// <summary>
    /// The update procedures of the feeds that save through ProductRepository. Each vendor's
    /// staged rows come in under common column names (VendorSku, MfgPartNo, MfgName, Upc, the
    /// descriptions, CategoryCode with its level descriptions, the Y/N flags, dimensions,
    /// QtyAvail, UnitCost, Msrp) and are compared with what the vendor's products hold.
    /// </summary>
    public partial class VaultDbContext
    {
        private static readonly string[] ProductFlags =
            { "Authorized", "Discontinued", "SpecialOrder", "DropShip", "Refurbished", "VirtualProduct", "Returnable", "FreightException", "RequiresEndUserInfo" };

        /// <summary>
        /// Category codes in the staged rows that are new for the vendor, or whose descriptions
        /// (where the file has them) differ.
        /// </summary>
        private List<T> VendorProductCategoryUpdates<T>(string staged, int vendorId) where T : new()
        {
            return Query<T>(
                "SELECT c.ProductCategoryId, s.CategoryCode AS Code, s.CategoryCode, s.LevelOneDescription, s.LevelTwoDescription, s.LevelThreeDescription" +
                " FROM (SELECT CategoryCode, MAX(LevelOneDescription) AS LevelOneDescription, MAX(LevelTwoDescription) AS LevelTwoDescription," +
                " MAX(LevelThreeDescription) AS LevelThreeDescription FROM (" + staged + ") WHERE CategoryCode IS NOT NULL GROUP BY CategoryCode) s" +
                " LEFT JOIN VendorProductCategories c ON c.VendorId = @p0 AND c.Code = s.CategoryCode" +
                " WHERE c.ProductCategoryId IS NULL OR (s.LevelOneDescription IS NOT NULL AND (c.LevelOneDescription IS NOT s.LevelOneDescription" +
                " OR c.LevelTwoDescription IS NOT s.LevelTwoDescription OR c.LevelThreeDescription IS NOT s.LevelThreeDescription))" +
                " ORDER BY s.CategoryCode", vendorId);
        }

        /// <summary>
        /// Staged products that are new for the vendor, or whose product, description, dimension
        /// or quantity differs from what is stored.
        /// </summary>
        private List<T> VendorProductUpdates<T>(string staged, int vendorId) where T : new()
        {
            string flagsDiffer = string.Empty;
            foreach (string flag in ProductFlags)
                flagsDiffer += " OR d." + flag + " <> (s." + flag + " = 'Y')";
            return Query<T>(
                "SELECT pp.ProductParentId, p.ProductId, @p0 AS VendorId, s.VendorSku AS VendorNo, NULL AS IndustryCode, s.* FROM (" + staged + ") s" +
                " LEFT JOIN ProductParents pp ON pp.ProductParentId = (SELECT MIN(ProductParentId) FROM ProductParents WHERE UPPER(MfgPartNo) = UPPER(s.MfgPartNo))" +
                " LEFT JOIN Products p ON p.VendorId = @p0 AND p.VendorSku = s.VendorSku" +
                " LEFT JOIN ProductDescriptions d ON d.ProductId = p.ProductId LEFT JOIN ProductDimensions dm ON dm.ProductId = p.ProductId" +
                " LEFT JOIN ProductInventories i ON i.ProductId = p.ProductId" +
                " WHERE p.ProductId IS NULL OR d.ProductId IS NULL OR dm.ProductId IS NULL OR UPPER(p.MfgName) IS NOT UPPER(s.MfgName)" +
                " OR UPPER(p.MfgPartNo) IS NOT UPPER(s.MfgPartNo) OR d.ShortDescription IS NOT s.ShortDescription OR d.LongDescription IS NOT s.LongDescription" +
                " OR (s.Upc IS NOT NULL AND d.Upc IS NOT s.Upc) OR d.CategoryCode IS NOT s.CategoryCode OR d.ImageUrl IS NOT s.ImageUrl" +
                " OR d.TechnicalSpecs IS NOT s.TechnicalSpecs OR d.UnitOfMeasure IS NOT COALESCE(s.UnitOfMeasure, d.UnitOfMeasure)" + flagsDiffer +
                " OR dm.Length <> s.Length OR dm.Width <> s.Width OR dm.Height <> s.Height OR dm.ShipWeight <> s.ShipWeight" +
                " OR (s.QtyAvail IS NOT NULL AND COALESCE(i.QtyAvailable, -1) <> s.QtyAvail) ORDER BY s.MfgPartNo, s.VendorSku", vendorId);
        }

        /// <summary>
        /// Staged costs (and MSRP, where the file has one) of the vendor's products that differ
        /// from their price row, or that have none yet.
        /// </summary>
        private List<T> VendorPriceUpdates<T>(string staged, int vendorId) where T : new()
        {
            return Query<T>(
                "SELECT pr.ProductPriceId, p.ProductId, s.Msrp, s.UnitCost, s.VendorSku, s.MfgPartNo FROM (" + staged + ") s" +
                " JOIN Products p ON p.VendorId = @p0 AND p.VendorSku = s.VendorSku" +
                " LEFT JOIN ProductPrices pr ON pr.ProductPriceId = (SELECT MIN(ProductPriceId) FROM ProductPrices WHERE ProductId = p.ProductId)" +
                " WHERE pr.ProductPriceId IS NULL OR pr.UnitCost IS NOT s.UnitCost OR (s.Msrp IS NOT NULL AND pr.Msrp IS NOT s.Msrp)" +
                " ORDER BY s.VendorSku", vendorId);
        }
    }

    /// <summary>
    /// A category row of the vendor feeds' category procedures.
    /// </summary>
    public abstract class VendorProductCategoryUpdate
    {
        public int? ProductCategoryId { get; set; }
        public string Code { get; set; }
        public string CategoryCode { get; set; }
        public string LevelOneDescription { get; set; }
        public string LevelTwoDescription { get; set; }
        public string LevelThreeDescription { get; set; }
    }

    /// <summary>
    /// A product row of the vendor feeds' product procedures; each vendor's result adds the
    /// dimensions in the types its feed reads them.
    /// </summary>
    public abstract class VendorProductUpdate : ProductUpdateColumns
    {
        public int VendorId { get; set; }
        public string IndustryCode { get; set; }
        public string LevelOneDescription { get; set; }
        public string LevelTwoDescription { get; set; }
        public string LevelThreeDescription { get; set; }
        public string UnitOfMeasure { get; set; }
        public int? QtyAvail { get; set; }
        public decimal? UnitCost { get; set; }
        public decimal? Msrp { get; set; }
    }

    /// <summary>
    /// A price row of the vendor feeds' price procedures.
    /// </summary>
    public abstract class VendorPriceUpdate : ProcedureRow
    {
        public int? ProductPriceId { get; set; }
        public int ProductId { get; set; }
        public decimal? Msrp { get; set; }
        public decimal? UnitCost { get; set; }
        public string VendorSku { get; set; }
        public string MfgPartNo { get; set; }
    }
}
