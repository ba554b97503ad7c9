/*
 * Entity Framework classes for the product catalogue: a parent keyed by manufacturer part number
 * holds products, each with an optional description, dimension and inventory row sharing its key,
 * alongside prices and vendor categories. Every entity carries an unstored ObjectState that
 * ProductRepository reads to insert, update or leave each row, and ProductUpdateColumns is the
 * base for the feeds' procedure rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VaultDbModel
{
    public class ProductParent
    {
        /// <summary>
        /// An empty list from the start, so InsertOrUpdateProductParent can read Products even on a
        /// new parent.
        /// </summary>
        public ProductParent() { Products = new List<Product>(); }
        public int ProductParentId { get; set; }
        /// <summary>
        /// GetProductParentByMfgPartNo compares this in upper case, so "ab-1" and "AB-1" find the
        /// same parent.
        /// </summary>
        public string MfgPartNo { get; set; }
        public int CreateVendorId { get; set; }
        public DateTime CreateDate { get; set; }
        public virtual ICollection<Product> Products { get; set; }
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    public class Product
    {
        /// <summary>
        /// Only the price list is created here; description, dimension and inventory stay null
        /// until set, and InsertOrUpdateProductParent skips the null ones.
        /// </summary>
        public Product() { ProductPrices = new List<ProductPrice>(); }
        public int ProductId { get; set; }
        public int ProductParentId { get; set; }
        public int VendorId { get; set; }
        public string MfgName { get; set; }
        public string MfgPartNo { get; set; }
        public string VendorSku { get; set; }
        public string VendorNo { get; set; }
        public bool Valid { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        /// <summary>
        /// InsertOrUpdateProductParent points this at the parent it is saving.
        /// </summary>
        public virtual ProductParent ProductParent { get; set; }
        public virtual ProductDescription ProductDescription { get; set; }
        public virtual ProductDimension ProductDimension { get; set; }
        public virtual ProductInventory ProductInventory { get; set; }
        public virtual ICollection<ProductPrice> ProductPrices { get; set; }
        /// <summary>
        /// Not stored; SetState maps Added, Modified and Deleted to the same entity states and any
        /// other value to Unchanged.
        /// </summary>
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    public class ProductDescription
    {
        /// <summary>
        /// Key and foreign key at once: the row shares its product's id, so there is at most one
        /// per product.
        /// </summary>
        [Key, ForeignKey("Product")]
        public int ProductId { get; set; }
        public bool Authorized { get; set; }
        public bool Discontinued { get; set; }
        public DateTime? DiscontinuedDate { get; set; }
        public bool SpecialOrder { get; set; }
        public bool DropShip { get; set; }
        public bool Refurbished { get; set; }
        public bool VirtualProduct { get; set; }
        public bool Returnable { get; set; }
        public bool FreightException { get; set; }
        public bool RequiresEndUserInfo { get; set; }
        public string CategoryCode { get; set; }
        public string ImageUrl { get; set; }
        public string LongDescription { get; set; }
        public string ShortDescription { get; set; }
        public string TechnicalSpecs { get; set; }
        public string Upc { get; set; }
        public string UnitOfMeasure { get; set; }
        public int CreateUser { get; set; }
        public int ModifyUser { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public virtual Product Product { get; set; }
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    public class ProductDimension
    {
        /// <summary>
        /// Shares the product's id in the same way as ProductDescription.
        /// </summary>
        [Key, ForeignKey("Product")]
        public int ProductId { get; set; }
        public decimal Height { get; set; }
        public decimal Length { get; set; }
        public decimal Width { get; set; }
        public decimal ShipWeight { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public virtual Product Product { get; set; }
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    public class ProductInventory
    {
        /// <summary>
        /// Shares the product's id too, giving one inventory row per product.
        /// </summary>
        [Key, ForeignKey("Product")]
        public int ProductId { get; set; }
        public int QtyAvailable { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public virtual Product Product { get; set; }
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    public class ProductPrice
    {
        public int ProductPriceId { get; set; }
        public int ProductId { get; set; }
        /// <summary>
        /// Nullable, unlike UnitCost, which always holds a value.
        /// </summary>
        public decimal? Msrp { get; set; }
        public decimal UnitCost { get; set; }
        public string IndustryCode { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    public class VendorProductCategory
    {
        [Key]
        public int ProductCategoryId { get; set; }
        public int VendorId { get; set; }
        /// <summary>
        /// With VendorId, the lookup InsertOrUpdateVendorProductCategory uses to turn a duplicate
        /// new category into an update of the stored one.
        /// </summary>
        public string Code { get; set; }
        public string LevelOneDescription { get; set; }
        public string LevelTwoDescription { get; set; }
        public string LevelThreeDescription { get; set; }
        public bool Export { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        [NotMapped]
        public ObjectState ObjectState { get; set; }
    }

    /// <summary>
    /// The product, description and Y/N flag columns that the feeds' product-update procedures
    /// return, with the ids of the product and its parent where they exist.
    /// </summary>
    public abstract class ProductUpdateColumns : ProcedureRow
    {
        /// <summary>
        /// Null where the procedure found no parent or product for the row.
        /// </summary>
        public int? ProductParentId { get; set; }
        public int? ProductId { get; set; }
        public string VendorNo { get; set; }
        public string MfgName { get; set; }
        public string MfgPartNo { get; set; }
        public string VendorSku { get; set; }
        public string Upc { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public string TechnicalSpecs { get; set; }
        public string ImageUrl { get; set; }
        public string CategoryCode { get; set; }
        /// <summary>
        /// The flags arrive as strings; StringUtil.ToBoolean reads "Y" or "1" as true and null or
        /// anything else as false.
        /// </summary>
        public string Authorized { get; set; }
        public string Discontinued { get; set; }
        public string SpecialOrder { get; set; }
        public string DropShip { get; set; }
        public string Refurbished { get; set; }
        public string VirtualProduct { get; set; }
        public string Returnable { get; set; }
        public string FreightException { get; set; }
        public string RequiresEndUserInfo { get; set; }
    }
}
