/*
 * Defines the Entity Framework 6 context for the Vault database, with one DbSet per mapped table
 * or view. The partial files beside this one add the query methods. A static constructor turns off
 * database initialization, and every instance reads its connection from the configuration entry
 * named VaultDbContext. ObjectState lists the changes a repository can record for an entity.
 */
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;

namespace VaultDbModel
{
    /// <summary>
    /// The Vault database. The schema comes from db/schema.sql, never from the model; the stored
    /// procedures are methods of this class in the partial files beside it.
    /// </summary>
    public partial class VaultDbContext : DbContext
    {
        static VaultDbContext()
        {
            // With a null initializer, Entity Framework neither creates nor checks the database
            // schema for this context.
            Database.SetInitializer<VaultDbContext>(null);
        }

        /// <summary>
        /// The "name=" form requires a connection string of that name in the configuration file,
        /// and Entity Framework throws when there is none.
        /// </summary>
        public VaultDbContext() : base("name=VaultDbContext")
        {
        }

        /// <summary>
        /// Exposes the underlying ObjectContext for the calls that DbContext does not offer.
        /// </summary>
        public ObjectContext ObjectContext { get { return ((IObjectContextAdapter)this).ObjectContext; } }

        public virtual DbSet<Task> Tasks { get; set; }
        public virtual DbSet<TaskRun> TaskRuns { get; set; }
        public virtual DbSet<vIntegrationTask> vIntegrationTasks { get; set; }
        public virtual DbSet<vIntegrationParameter> vIntegrationParameters { get; set; }
        public virtual DbSet<ScheduledExport> ScheduledExports { get; set; }
        public virtual DbSet<SalesChannel> SalesChannels { get; set; }
        public virtual DbSet<RakutenOrder> RakutenOrders { get; set; }
        public virtual DbSet<RakutenOrderLine> RakutenOrderLines { get; set; }
        public virtual DbSet<AmazonOrder> AmazonOrders { get; set; }
        public virtual DbSet<AmazonOrderItem> AmazonOrderItems { get; set; }
        public virtual DbSet<WebServiceErrorLog> WebServiceErrorLogs { get; set; }
        public virtual DbSet<ProductParent> ProductParents { get; set; }
        public virtual DbSet<Product> Products { get; set; }
        public virtual DbSet<ProductDescription> ProductDescriptions { get; set; }
        public virtual DbSet<ProductDimension> ProductDimensions { get; set; }
        public virtual DbSet<ProductInventory> ProductInventories { get; set; }
        public virtual DbSet<ProductPrice> ProductPrices { get; set; }
        public virtual DbSet<VendorProductCategory> VendorProductCategories { get; set; }
    }

    /// <summary>
    /// The change a repository applies for an entity handed to InsertOrUpdate.
    /// </summary>
    public enum ObjectState
    {
        /// <summary>
        /// The explicit values keep each state's number fixed if members are reordered.
        /// </summary>
        Unchanged = 0,
        Added = 1,
        Modified = 2,
        Deleted = 3
    }
}
