using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Models
{
    /// <summary>
    /// Reads products, prices and vendor categories detached from the database, and saves them back
    /// following each entity's ObjectState.
    /// </summary>
    public class ProductRepository : IDisposable
    {
        private readonly VaultDbContext db = new VaultDbContext();

        public ProductRepository()
        {
            db.Configuration.ProxyCreationEnabled = false;
        }

        public ProductPrice GetProductPriceById(int productPriceId)
        {
            return db.ProductPrices.AsNoTracking().FirstOrDefault(p => p.ProductPriceId == productPriceId);
        }

        public void InsertOrUpdateProductPriceNew(ProductPrice price)
        {
            db.SetState(price, price.ObjectState);
            db.SaveChanges();
        }

        /// <summary>
        /// The parent with its products, and each product's description, dimension and inventory.
        /// </summary>
        public ProductParent GetProductParentByMfgPartNo(string mfgPartNo)
        {
            string key = mfgPartNo.ToUpper();
            return db.ProductParents.AsNoTracking()
                .Include(pp => pp.Products.Select(p => p.ProductDescription))
                .Include(pp => pp.Products.Select(p => p.ProductDimension))
                .Include(pp => pp.Products.Select(p => p.ProductInventory))
                .FirstOrDefault(pp => pp.MfgPartNo.ToUpper() == key);
        }

        /// <summary>
        /// Saves the parent and its products with their description, dimension and inventory, each
        /// as its own ObjectState says: Added rows are inserted, Modified rows updated, the rest left.
        /// </summary>
        public void InsertOrUpdateProductParent(ProductParent parent)
        {
            List<Product> products = parent.Products.ToList();
            parent.Products = new List<Product>();
            db.SetState(parent, parent.ObjectState);
            foreach (Product product in products)
            {
                // Each dependent is attached on its own, after the product, so that each keeps its
                // own state rather than taking the product's.
                ProductDescription description = product.ProductDescription;
                ProductDimension dimension = product.ProductDimension;
                ProductInventory inventory = product.ProductInventory;
                product.ProductDescription = null;
                product.ProductDimension = null;
                product.ProductInventory = null;
                product.ProductParent = parent;
                db.SetState(product, product.ObjectState);
                if (description != null) { description.Product = product; db.SetState(description, description.ObjectState); }
                if (dimension != null) { dimension.Product = product; db.SetState(dimension, dimension.ObjectState); }
                if (inventory != null) { inventory.Product = product; db.SetState(inventory, inventory.ObjectState); }
            }
            db.SaveChanges();
        }

        public VendorProductCategory GetVendorProductCategory(int productCategoryId)
        {
            return db.VendorProductCategories.AsNoTracking().FirstOrDefault(c => c.ProductCategoryId == productCategoryId);
        }

        /// <summary>
        /// A new category whose code the vendor already has updates that row instead.
        /// </summary>
        public void InsertOrUpdateVendorProductCategory(VendorProductCategory category)
        {
            if (category.ObjectState == ObjectState.Added)
            {
                VendorProductCategory existing = db.VendorProductCategories.FirstOrDefault(c => c.VendorId == category.VendorId && c.Code == category.Code);
                if (existing != null)
                {
                    existing.LevelOneDescription = category.LevelOneDescription;
                    existing.LevelTwoDescription = category.LevelTwoDescription;
                    existing.LevelThreeDescription = category.LevelThreeDescription;
                    existing.Export = category.Export;
                    existing.ModifyDate = category.ModifyDate;
                    db.SaveChanges();
                    return;
                }
            }
            db.SetState(category, category.ObjectState);
            db.SaveChanges();
        }

        public void Dispose()
        {
            db.Dispose();
        }
    }
}
