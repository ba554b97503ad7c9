-- The Vault database, SQLite dialect. Applied to a new database file by the start command and by the tests.
-- Dates are stored as text, decimals as REAL, flags as integers.

CREATE TABLE Entities (
    EntityId INTEGER PRIMARY KEY,
    Name TEXT NOT NULL,
    Active INTEGER NOT NULL DEFAULT 1
);

CREATE TABLE Tasks (
    TaskId INTEGER PRIMARY KEY,
    EntityId INTEGER NOT NULL REFERENCES Entities(EntityId),
    Name TEXT NOT NULL,
    Description TEXT,
    Type TEXT,
    IsFtp INTEGER NOT NULL DEFAULT 0,
    Frequency TEXT NOT NULL DEFAULT 'None',
    Minutes INTEGER,
    VendorId INTEGER,
    Active INTEGER NOT NULL DEFAULT 1,
    LastRunDate TEXT,
    LastRunResult TEXT,
    LastRunDetails TEXT,
    LastFileDate TEXT,
    LastFileName TEXT,
    ModifyDate TEXT,
    ModifyUser INTEGER
);

CREATE TABLE TaskParameters (
    TaskParameterId INTEGER PRIMARY KEY,
    TaskId INTEGER NOT NULL REFERENCES Tasks(TaskId),
    ParamName TEXT NOT NULL,
    ParamValue TEXT
);

CREATE TABLE TaskRuns (
    TaskRunId INTEGER PRIMARY KEY,
    TaskId INTEGER NOT NULL,
    CreateDate TEXT NOT NULL,
    StartDate TEXT NOT NULL,
    EndDate TEXT NOT NULL,
    FileDate TEXT,
    Result TEXT,
    LogDetails TEXT
);

CREATE VIEW vIntegrationTasks AS
SELECT t.TaskId, t.Name, t.Description, t.Type, t.IsFtp, t.Frequency, t.Minutes,
       t.LastFileDate AS LastRunFileDate, t.LastFileName, t.VendorId,
       e.Active AS EntityActive, t.Active AS TaskActive
FROM Tasks t JOIN Entities e ON e.EntityId = t.EntityId;

CREATE VIEW vIntegrationParameters AS
SELECT TaskId, ParamName, ParamValue FROM TaskParameters;

-- Products, as the vendor feeds load them.
CREATE TABLE ProductParents (
    ProductParentId INTEGER PRIMARY KEY,
    MfgPartNo TEXT,
    CreateVendorId INTEGER NOT NULL,
    CreateDate TEXT NOT NULL
);

CREATE TABLE Products (
    ProductId INTEGER PRIMARY KEY,
    ProductParentId INTEGER NOT NULL REFERENCES ProductParents(ProductParentId),
    VendorId INTEGER NOT NULL,
    MfgName TEXT,
    MfgPartNo TEXT,
    VendorSku TEXT,
    VendorNo TEXT,
    Valid INTEGER NOT NULL DEFAULT 1,
    CreateDate TEXT NOT NULL,
    ModifyDate TEXT NOT NULL
);
CREATE UNIQUE INDEX UX_Products_VendorSku ON Products(VendorId, VendorSku);

CREATE TABLE ProductDescriptions (
    ProductId INTEGER PRIMARY KEY REFERENCES Products(ProductId),
    Authorized INTEGER NOT NULL DEFAULT 0,
    Discontinued INTEGER NOT NULL DEFAULT 0,
    DiscontinuedDate TEXT,
    SpecialOrder INTEGER NOT NULL DEFAULT 0,
    DropShip INTEGER NOT NULL DEFAULT 0,
    Refurbished INTEGER NOT NULL DEFAULT 0,
    VirtualProduct INTEGER NOT NULL DEFAULT 0,
    Returnable INTEGER NOT NULL DEFAULT 0,
    FreightException INTEGER NOT NULL DEFAULT 0,
    RequiresEndUserInfo INTEGER NOT NULL DEFAULT 0,
    CategoryCode TEXT,
    ImageUrl TEXT,
    LongDescription TEXT,
    ShortDescription TEXT,
    TechnicalSpecs TEXT,
    Upc TEXT,
    UnitOfMeasure TEXT,
    CreateUser INTEGER NOT NULL DEFAULT 0,
    ModifyUser INTEGER NOT NULL DEFAULT 0,
    CreateDate TEXT NOT NULL,
    ModifyDate TEXT NOT NULL
);

CREATE TABLE ProductDimensions (
    ProductId INTEGER PRIMARY KEY REFERENCES Products(ProductId),
    Height REAL NOT NULL DEFAULT 0,
    Length REAL NOT NULL DEFAULT 0,
    Width REAL NOT NULL DEFAULT 0,
    ShipWeight REAL NOT NULL DEFAULT 0,
    CreateDate TEXT NOT NULL,
    ModifyDate TEXT NOT NULL
);

CREATE TABLE ProductInventories (
    ProductId INTEGER PRIMARY KEY REFERENCES Products(ProductId),
    QtyAvailable INTEGER NOT NULL DEFAULT 0,
    CreateDate TEXT NOT NULL,
    ModifyDate TEXT NOT NULL
);

CREATE TABLE ProductPrices (
    ProductPriceId INTEGER PRIMARY KEY,
    ProductId INTEGER NOT NULL REFERENCES Products(ProductId),
    Msrp REAL,
    UnitCost REAL NOT NULL DEFAULT 0,
    IndustryCode TEXT,
    CreateDate TEXT NOT NULL,
    ModifyDate TEXT NOT NULL
);

CREATE TABLE VendorProductCategories (
    ProductCategoryId INTEGER PRIMARY KEY,
    VendorId INTEGER NOT NULL,
    Code TEXT,
    LevelOneDescription TEXT,
    LevelTwoDescription TEXT,
    LevelThreeDescription TEXT,
    Export INTEGER NOT NULL DEFAULT 0,
    CreateDate TEXT NOT NULL,
    ModifyDate TEXT NOT NULL
);

-- Exports: the queue, and each export task's marketplace listings.
CREATE TABLE ScheduledExports (
    ScheduledExportId INTEGER PRIMARY KEY,
    ExportTaskId INTEGER NOT NULL REFERENCES Tasks(TaskId),
    ZeroQty INTEGER,
    Status TEXT,
    CreateDate TEXT NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE ProductListings (
    ProductListingId INTEGER PRIMARY KEY,
    ExportTaskId INTEGER NOT NULL,
    ProductId INTEGER NOT NULL REFERENCES Products(ProductId),
    Sku TEXT NOT NULL,
    MarketplaceItemId TEXT,
    MarketplaceItemIdType INTEGER,
    ItemCondition INTEGER,
    ListPrice REAL,
    MinPrice REAL,
    MaxPrice REAL,
    Map REAL,
    RepricingModelId INTEGER,
    LeadTimeToShip INTEGER,
    ShippingGroupName TEXT,
    GroupName TEXT,
    Title TEXT,
    Active INTEGER NOT NULL DEFAULT 1,
    ModifyDate TEXT
);

-- Orders and their shipments.
CREATE TABLE SalesChannels (
    SalesChannelId INTEGER PRIMARY KEY,
    Name TEXT NOT NULL,
    AutomateOrderProcessing INTEGER
);

CREATE TABLE AmazonOrders (
    AmazonOrderId TEXT PRIMARY KEY,
    SalesChannelId INTEGER NOT NULL,
    OrderStatus TEXT,
    PurchaseDate TEXT,
    LastUpdateDate TEXT,
    BuyerName TEXT,
    OrderTotal REAL,
    LockForAutomatedOrderProcessing INTEGER NOT NULL DEFAULT 0,
    CreateDate TEXT NOT NULL,
    ModifyDate TEXT NOT NULL
);

CREATE TABLE AmazonOrderItems (
    AmazonOrderItemId INTEGER PRIMARY KEY,
    AmazonOrderId TEXT NOT NULL REFERENCES AmazonOrders(AmazonOrderId),
    OrderItemId TEXT NOT NULL,
    SellerSku TEXT,
    Asin TEXT,
    Title TEXT,
    QuantityOrdered INTEGER NOT NULL DEFAULT 0,
    QuantityShipped INTEGER NOT NULL DEFAULT 0,
    ItemPrice REAL NOT NULL DEFAULT 0
);

CREATE TABLE WebServiceErrorLogs (
    WebServiceErrorLogId INTEGER PRIMARY KEY,
    CreateDate TEXT NOT NULL,
    ApplicationName TEXT,
    ErrorCode TEXT,
    RequestId TEXT,
    Message TEXT
);

CREATE TABLE RakutenOrders (
    RakutenOrderId TEXT PRIMARY KEY,
    OrderStatus TEXT,
    ModifyDate TEXT
);

CREATE TABLE RakutenOrderLines (
    RakutenOrderLineId INTEGER PRIMARY KEY,
    RakutenOrderId TEXT NOT NULL REFERENCES RakutenOrders(RakutenOrderId),
    OrderItemId TEXT,
    Quantity INTEGER
);

CREATE TABLE OrderShipments (
    OrderShipmentId INTEGER PRIMARY KEY,
    MarketplaceOrderId TEXT NOT NULL,
    OrderItemId TEXT,
    QtyShipped INTEGER,
    ShipDate TEXT,
    CarrierCode TEXT,
    CarrierName TEXT,
    TrackingType TEXT,
    TrackingNo TEXT
);

-- Ingram Micro staging tables: the vendor's files as they come, fields in file order.
CREATE TABLE IngramMicroPriceStaging (
    ChangeCode TEXT, VendorSku TEXT, VendorNo TEXT, MfgName TEXT, Desc1 TEXT, Desc2 TEXT, Msrp REAL, MfgPartNo TEXT,
    Weight REAL, UpcCode TEXT, Length REAL, Width REAL, Height REAL, UnitCostChanged TEXT, UnitCost REAL, SpecialPrice TEXT,
    InStock TEXT, Status TEXT, Alliance TEXT, CpuCode TEXT, MediaCode TEXT, CategoryCode TEXT, WarehouseHasStock TEXT,
    RebateApplied TEXT, IndustryCode TEXT, ClassCode TEXT, Authorized TEXT
);

CREATE TABLE IngramMicroAvailabilityStaging (
    VendorSku TEXT, QtyAvailable INTEGER, Eta TEXT
);

-- Tech Data staging tables: the product file as it comes, and the feeds' price and availability bulk files.
CREATE TABLE TechDataProductStaging (
    Matnr TEXT, ShortDescription TEXT, LongDescription TEXT, ManufPartNo TEXT, Manufacturer TEXT, ManufacturerGlobalDescr TEXT,
    GTIN TEXT, ProdFamilyID TEXT, ProdFamily TEXT, ProdClassID TEXT, ProdClass TEXT, ProdSubClassID TEXT, ProdSubClass TEXT,
    ArticleCreationDate TEXT, CNETavailable TEXT, CNETid TEXT, ListPrice REAL, Weight REAL, Length REAL, Width REAL, Height REAL,
    NoReturn TEXT, MayRequireAuthorization TEXT, EndUserInformation TEXT, FreightPolicyException TEXT, MAT_GRP TEXT, ProdHierDescr TEXT
);

CREATE TABLE TechDataPriceStaging (
    Matnr TEXT, UnitCost REAL, Promotion TEXT, Unused TEXT
);

CREATE TABLE TechDataAvailabilityStaging (
    Matnr TEXT, ManufPartNo TEXT, Gtin TEXT, Qty INTEGER, Unused TEXT
);

-- D&H staging table: the '|'-separated price and availability file as it comes.
CREATE TABLE DAndHPriceAvailabilityStaging (
    StockStatus TEXT, QtyOnHand INTEGER, RebateFlg TEXT, RebateEndDt TEXT, VendorSku TEXT, MfgPartNo TEXT, UpcCode TEXT,
    SubCategoryCode TEXT, MfgName TEXT, UnitCost REAL, RebateAmt REAL, VendorReserved1 TEXT, Freight REAL, ShipVia TEXT,
    Weight REAL, ShortDescription TEXT, LongDescription TEXT
);

-- Synnex staging tables: the feed's product bulk file (the price file's 70 fields) and its price bulk file (seven rows per record).
CREATE TABLE SynnexProductStaging (
    TradingPartnerCode TEXT, DetailRecordId TEXT, MfgPartNo TEXT, VendorPartNo TEXT, VendorSku TEXT, Status TEXT,
    Description TEXT, MfgName TEXT, VendorInternal1 TEXT, QtyAvail INTEGER, VendorInternal2 TEXT, VendorInternal3 TEXT,
    UnitCost REAL, Msrp REAL, WarehouseQtyAvail1 INTEGER, WarehouseQtyAvail2 INTEGER, Returnable TEXT,
    WarehouseQtyAvail3 INTEGER, Shippable TEXT, WarehouseQtyAvail4 INTEGER, UnitCostNoRebate REAL,
    WarehouseQtyAvail5 INTEGER, MediaType TEXT, WarehouseQtyAvail6 INTEGER, CategoryCode TEXT,
    WarehouseQtyAvail7 INTEGER, VendorInternal4 TEXT, ShipWeight REAL, Serialized TEXT, WarehouseQtyAvail8 INTEGER,
    WarehouseQtyAvail9 INTEGER, VendorReserved1 TEXT, UnitCostHealthcare REAL, UpcCode TEXT, UnspscCode TEXT,
    VendorInternal5 TEXT, VendorCreateDate TEXT, SkuAttributes TEXT, EtaDate TEXT, AbcCode TEXT, KitStandAloneFlg TEXT,
    UnitCostStateGov REAL, UnitCostFedGov REAL, UnitCostEdu REAL, TradeAgreementFlg TEXT, UnitCostGsa REAL, Promo TEXT,
    PromoComment TEXT, PromoExpirDate TEXT, LongDesc1 TEXT, LongDesc2 TEXT, LongDesc3 TEXT, Length REAL, Width REAL,
    Height REAL, WarehouseQtyAvail10 INTEGER, MaxGsaUnitCost REAL, PlatformType TEXT, DescFrench TEXT,
    VendorReserved2 TEXT, WarehouseQtyAvail11 INTEGER, WarehouseQtyAvail12 INTEGER, WarehouseQtyAvail13 INTEGER,
    WarehouseQtyAvail14 INTEGER, VendorReplacementSku INTEGER, MinOrderQty INTEGER, PurchasingReq TEXT,
    GovClassCode TEXT, WarehouseQtyAvail15 INTEGER, MfgQtyDropShipWarehouse INTEGER
);

CREATE TABLE SynnexPriceStaging (
    VendorSku TEXT, UnitCost REAL, Msrp REAL, IndustryCode TEXT
);

CREATE TABLE SynnexInventoryStaging (
    VendorSku TEXT, QtyOnHand INTEGER, QtyOnOrder INTEGER, WarehouseQtyOnAvail1 INTEGER, WarehouseQtyOnAvail2 INTEGER,
    WarehouseQtyOnAvail3 INTEGER, WarehouseQtyOnAvail4 INTEGER, WarehouseQtyOnAvail5 INTEGER, WarehouseQtyOnAvail6 INTEGER,
    WarehouseQtyOnAvail7 INTEGER, WarehouseQtyOnAvail8 INTEGER, WarehouseQtyOnAvail9 INTEGER, MfgPartNo TEXT, MfgName TEXT,
    WarehouseQtyOnAvail10 INTEGER, WarehouseQtyOnAvail11 INTEGER, WarehouseQtyOnAvail12 INTEGER, WarehouseQtyOnAvail13 INTEGER,
    WarehouseQtyOnAvail14 INTEGER, UnspsCode TEXT, ShortDescription TEXT, Msrp REAL, QtyAllocated INTEGER, EtaDate TEXT,
    FileQualifier TEXT, MfgVendorWarehouse TEXT
);

-- Staging tables of the feeds that save through ProductRepository, columns in bulk file order.
CREATE TABLE ArbitechPriceAvailabilityStaging (
    Mfg TEXT, MfgPn TEXT, ArbitechPn TEXT, PartDesc TEXT, ListPrice REAL, LiquidationPrice REAL, MapPrice REAL,
    MsrpPrice REAL, Upc TEXT, MarketingDesc TEXT, MasterCat TEXT, SubCat TEXT, Eol TEXT, PartWeight REAL,
    ShipWeight REAL, PartLength REAL, PartWidth REAL, PartHeight REAL, ShipVia TEXT, InvAts INTEGER, InvIb INTEGER,
    InvIbDate TEXT, Unused TEXT
);

CREATE TABLE BlueStarPriceAvailabilityStaging (
    RecordType TEXT, MfgName TEXT, MfgPartNo TEXT, Serial TEXT, Tngble TEXT, ProductDescription TEXT, Price REAL,
    Msrp REAL, Qty INTEGER, Weight REAL, CntryOrg TEXT, MaterialProductCategory TEXT, MfgCode TEXT, Unused TEXT
);

CREATE TABLE CdwPriceStaging (
    CdwPartNo TEXT, Description TEXT, Price REAL, MfgPartNo TEXT, MfgName TEXT, Category TEXT, Class TEXT,
    ImageUrl TEXT, Unspsc TEXT, Weight REAL
);

CREATE TABLE TigerDirectPriceAvailabilityStaging (
    Sku TEXT, EdpNo TEXT, TotalQuantity INTEGER, Mpn TEXT, ShortDescription TEXT, Description TEXT, MfrName TEXT,
    Stock TEXT, MaxOrderQuantity INTEGER, Price REAL, Status TEXT, Msrp REAL, Refurbish TEXT, ProductCategory TEXT,
    LeadTime INTEGER, Weight REAL, Length REAL, Width REAL, Depth REAL, PriceEndDate TEXT
);

CREATE TABLE AsiPriceAvailabilityStaging (
    Sku TEXT, ItemId TEXT, Description TEXT, Vendor TEXT, Cat TEXT, Price REAL, Weight REAL, Size TEXT, Unit TEXT,
    SubCategory TEXT, Status TEXT, Upc TEXT, Fr INTEGER, La INTEGER, At INTEGER, Ch INTEGER, Da INTEGER, Ho INTEGER,
    Ka INTEGER, Nj INTEGER, Ta INTEGER, Mi INTEGER, Po INTEGER, Mh INTEGER
);

CREATE TABLE SuppliesNetworkPriceAvailabilityStaging (
    ReferenceNumber TEXT, OemNumber TEXT, Retail REAL, Cost REAL, ConsumerCopy TEXT, ProductName TEXT,
    ProductLongDescription TEXT, Manufacturer TEXT, Mac TEXT, Uom TEXT, Dimensions TEXT, Length REAL, Width REAL,
    Height REAL, SellWeight REAL, ProductCategory TEXT, ProductType TEXT, QohStl INTEGER, QohCar INTEGER,
    QohDal INTEGER, QohFrn INTEGER, Upc TEXT, CountryOfOrigin TEXT
);
CREATE UNIQUE INDEX UX_VendorProductCategories_Code ON VendorProductCategories(VendorId, Code);

-- Etilize manufacturer names: the feed's bulk file, and the cross-reference rows.
CREATE TABLE EtilizeMfgNameXrefStaging (
    MfgName TEXT, EtilizeMfgId INTEGER
);

CREATE TABLE EtilizeMfgNameXrefs (
    EtilizeMfgNameXrefId INTEGER PRIMARY KEY,
    MfgName TEXT NOT NULL,
    EtilizeMfgId INTEGER NOT NULL,
    "Default" INTEGER NOT NULL DEFAULT 0,
    CreateDate TEXT NOT NULL,
    CreateUser INTEGER NOT NULL DEFAULT 0,
    ModifyDate TEXT NOT NULL,
    ModifyUser INTEGER NOT NULL DEFAULT 0
);

-- Vendors, the orders placed with them and the tracking numbers they ship under.
CREATE TABLE Vendors (
    VendorId INTEGER PRIMARY KEY,
    Name TEXT NOT NULL
);

CREATE TABLE VendorOrders (
    VendorOrderId INTEGER PRIMARY KEY,
    VendorId INTEGER NOT NULL REFERENCES Vendors(VendorId),
    VendorPurchaseOrderId INTEGER,
    PurchaseOrderNo TEXT,
    VendorOrderNo TEXT,
    InternalOrderId INTEGER NOT NULL,
    OrderStatus TEXT,
    ModifyDate TEXT
);

CREATE TABLE VendorOrderTrackings (
    VendorOrderTrackingId INTEGER PRIMARY KEY,
    VendorOrderId INTEGER NOT NULL REFERENCES VendorOrders(VendorOrderId),
    Carrier TEXT,
    TrackingNo TEXT,
    ShipDate TEXT,
    CreateDate TEXT NOT NULL
);
