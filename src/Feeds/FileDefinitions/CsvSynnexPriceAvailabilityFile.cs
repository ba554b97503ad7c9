/*
 * Maps each line of a tilde-separated Synnex price and availability feed onto one
 * CsvSynnexPriceAvailabilityFile object for the LINQtoCSV reader. FileDescription supplies the
 * reading options, and the CsvColumn attributes tell the reader which field fills which property
 * and how numbers are parsed. The feed has no header row, so fields are matched only by the order
 * of FieldIndex, and the 71 properties run from 1 to 71 in file order. String properties take the
 * text as it stands, while int and decimal properties are parsed and a value that fails to parse
 * is collected as an error.
 */
using System;
using System.Globalization;
using LINQtoCSV;
using System.Data.SqlClient;
using VaultIntegrationProcessor;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions
{
    /// <summary>
    /// Every column is marked CanBeNull, so an empty field is accepted in any position instead of
    /// being reported as a missing value.
    /// </summary>
    class CsvSynnexPriceAvailabilityFile
    {
        /// <summary>
        /// Reading options for this feed; each get builds a new CsvFileDescription, so a caller
        /// that changes the returned object does not affect the next read.
        /// </summary>
        public static CsvFileDescription FileDescription
        {
            get
            {
                // SeparatorChar '~' splits the fields, FirstLineHasColumnNames false treats the
                // first line as data, EnforceCsvColumnAttribute maps only properties that carry
                // CsvColumn, and MaximumNbrExceptions -1 removes the cap on collected errors so
                // reading goes on past bad rows.
                return new CsvFileDescription
                {
                    SeparatorChar = '~',
                    FirstLineHasColumnNames = false,
                    EnforceCsvColumnAttribute = true,
                    MaximumNbrExceptions = -1
                };

            }
        }

        /// <summary>
        /// With no header, Name plays no part in matching on read; the field position comes from
        /// FieldIndex, so inserting a feed column means raising the FieldIndex of every property
        /// after it.
        /// </summary>
        [CsvColumn(Name = "TradingPartnerCode", CanBeNull = true, FieldIndex = 1)]
        public String tradingPartnerCode { get; set; }

        [CsvColumn(Name = "DetailRecordId", CanBeNull = true, FieldIndex = 2)]
        public String detailRecordId { get; set; }

        /// <summary>
        /// MfgPartNo and VendorPartNo are strings, so leading zeros and letters are kept as
        /// written.
        /// </summary>
        [CsvColumn(Name = "MfgPartNo", CanBeNull = true, FieldIndex = 3)]
        public String mfgPartNo { get; set; }

        [CsvColumn(Name = "VendorPartNo", CanBeNull = true, FieldIndex = 4)]
        public String vendorPartNo { get; set; }

        [CsvColumn(Name = "VendorSku", CanBeNull = true, FieldIndex = 5)]
        public String vendorSku { get; set; }

        [CsvColumn(Name = "Status", CanBeNull = true, FieldIndex = 6)]
        public String status { get; set; }

        [CsvColumn(Name = "Description", CanBeNull = true, FieldIndex = 7)]
        public String description { get; set; }

        [CsvColumn(Name = "MfgName", CanBeNull = true, FieldIndex = 8)]
        public String mfgName { get; set; }

        [CsvColumn(Name = "VendorInternal1", CanBeNull = true, FieldIndex = 9)]
        public String vendorInternal1{ get; set; }

        /// <summary>
        /// QtyAvail and every WarehouseQtyAvail column are ints, so a value outside the int range
        /// fails to parse.
        /// </summary>
        [CsvColumn(Name = "QtyAvail", CanBeNull = true, FieldIndex = 10)]
        public int qtyAvail { get; set; }

        [CsvColumn(Name = "VendorInternal2", CanBeNull = true, FieldIndex = 11)]
        public String vendorInternal2 { get; set; }

        [CsvColumn(Name = "VendorInteranl3", CanBeNull = true, FieldIndex = 12)]
        public String vendorInternal3 { get; set; }

        /// <summary>
        /// AllowDecimalPoint accepts only digits with an optional decimal point: "19.99" parses to
        /// 19.99, while "-1.00" or "1,299.00" fails.
        /// </summary>
        [CsvColumn(Name = "UnitCost", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 13)]
        public decimal unitCost { get; set; }

        [CsvColumn(Name = "Msrp", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 14)]
        public decimal msrp { get; set; }

        /// <summary>
        /// The warehouse quantities sit at non-adjacent indexes, interleaved with flags and codes,
        /// so their FieldIndex values must follow the feed's own order rather than be grouped
        /// together.
        /// </summary>
        [CsvColumn(Name = "WarehouseQtyAvail1", CanBeNull = true, FieldIndex = 15)]
        public int warehouseQtyAvail1 { get; set; }

        [CsvColumn(Name = "WarehouseQtyAvail2", CanBeNull = true, FieldIndex = 16)]
        public int warehouseQtyAvail2 { get; set; }

        [CsvColumn(Name = "Returnable", CanBeNull = true, FieldIndex = 17)]
        public String returnable { get; set; }

        [CsvColumn(Name = "WarehouseQtyAvail3", CanBeNull = true, FieldIndex = 18)]
        public int warehouseQtyAvail3 { get; set; }

        [CsvColumn(Name = "Shippable", CanBeNull = true, FieldIndex = 19)]
        public String shippable { get; set; }

        [CsvColumn(Name = "WarehouseQtyAvail4", CanBeNull = true, FieldIndex = 20)]
        public int warehouseQtyAvail4 { get; set; }

        /// <summary>
        /// UnitCostNoRebate and every later decimal column set no NumberStyle, so they are parsed
        /// with the attribute's default style instead of the digits-and-point rule on UnitCost and
        /// Msrp.
        /// </summary>
        [CsvColumn(Name = "UnitCostNoRebate", CanBeNull = true, FieldIndex = 21)]
        public decimal unitCostNoRebate { get; set; }

        [CsvColumn(Name = "WarehouseQtyAvail5", CanBeNull = true, FieldIndex = 22)]
        public int warehouseQtyAvail5 { get; set; }

        [CsvColumn(Name = "MediaType", CanBeNull = true, FieldIndex = 23)]
        public String mediaType { get; set; }

        [CsvColumn(Name = "WarehouseQtyAvail6", CanBeNull = true, FieldIndex = 24)]
        public int warehouseQtyAvail6 { get; set; }

        [CsvColumn(Name = "CategoryCode", CanBeNull = true, FieldIndex = 25)]
        public String categoryCode { get; set; }

        [CsvColumn(Name = "WarehouseQtyAvail7", CanBeNull = true, FieldIndex = 26)]
        public int warehouseQtyAvail7 { get; set; }

        [CsvColumn(Name = "VendorInternal4", CanBeNull = true, FieldIndex = 27)]
        public String vendorInternal4 { get; set; }

        [CsvColumn(Name = "ShipWeight", CanBeNull = true, FieldIndex = 28)]
        public decimal shipWeight { get; set; }

        [CsvColumn(Name = "Serialized", CanBeNull = true, FieldIndex = 29)]
        public String serialized { get; set; }

        [CsvColumn(Name = "WarehouseQtyAvail8", CanBeNull = true, FieldIndex = 30)]
        public int warehouseQtyAvail8 { get; set; }

        [CsvColumn(Name = "WarehouseQtyAvail9", CanBeNull = true, FieldIndex = 31)]
        public int warehouseQtyAvail9 { get; set; }

        [CsvColumn(Name = "VendorReserved1", CanBeNull = true, FieldIndex = 32)]
        public String vendorReserved1 { get; set; }

        [CsvColumn(Name = "UnitCostHealthcare", CanBeNull = true, FieldIndex = 33)]
        public decimal unitCostHealthcare { get; set; }

        [CsvColumn(Name = "UpcCode", CanBeNull = true, FieldIndex = 34)]
        public String upcCode { get; set; }

        [CsvColumn(Name = "UnspscCode", CanBeNull = true, FieldIndex = 35)]
        public String unspscCode { get; set; }

        [CsvColumn(Name = "VendorInteranl5", CanBeNull = true, FieldIndex = 36)]
        public String vendorInternal5 { get; set; }

        /// <summary>
        /// VendorCreateDate, EtaDate and PromoExpirDate stay raw text, so no date format is checked
        /// while reading.
        /// </summary>
        [CsvColumn(Name = "VendorCreateDate", CanBeNull = true, FieldIndex = 37)]
        public String vendorCreateDate { get; set; }

        [CsvColumn(Name = "SkuAttributes", CanBeNull = true, FieldIndex = 38)]
        public String skuAttributes { get; set; }

        [CsvColumn(Name = "EtaDate", CanBeNull = true, FieldIndex = 39)]
        public String etaDate { get; set; }

        [CsvColumn(Name = "AbcCode", CanBeNull = true, FieldIndex = 40)]
        public String abcCode { get; set; }

        [CsvColumn(Name = "KitStandAloneFlg", CanBeNull = true, FieldIndex = 41)]
        public String kitStandAloneFlg { get; set; }

        [CsvColumn(Name = "UnitCostStateGov", CanBeNull = true, FieldIndex = 42)]
        public decimal unitCostStateGov { get; set; }

        [CsvColumn(Name = "UnitCostFedGov", CanBeNull = true, FieldIndex = 43)]
        public decimal unitCostFedGov { get; set; }

        [CsvColumn(Name = "UnitCostEdu", CanBeNull = true, FieldIndex = 44)]
        public decimal unitCostEdu { get; set; }

        [CsvColumn(Name = "TradeAgreementFlg", CanBeNull = true, FieldIndex = 45)]
        public String tradeAgreementFlg { get; set; }

        [CsvColumn(Name = "UnitCostGsa", CanBeNull = true, FieldIndex = 46)]
        public decimal unitCostGsa { get; set; }

        [CsvColumn(Name = "Promo", CanBeNull = true, FieldIndex = 47)]
        public String promo { get; set; }

        [CsvColumn(Name = "PromoComment", CanBeNull = true, FieldIndex = 48)]
        public String promoComment { get; set; }

        [CsvColumn(Name = "PromoExpirDate", CanBeNull = true, FieldIndex = 49)]
        public String promoExpirDate { get; set; }

        [CsvColumn(Name = "LongDesc1", CanBeNull = true, FieldIndex = 50)]
        public String longDesc1 { get; set; }

        [CsvColumn(Name = "LongDesc2", CanBeNull = true, FieldIndex = 51)]
        public String longDesc2 { get; set; }

        [CsvColumn(Name = "LongDesc3", CanBeNull = true, FieldIndex = 52)]
        public String longDesc3 { get; set; }

        /// <summary>
        /// Length, Width and Height are decimals with the default number style, so they accept the
        /// same text forms as ShipWeight.
        /// </summary>
        [CsvColumn(Name = "Length", CanBeNull = true, FieldIndex = 53)]
        public decimal length { get; set; }

        [CsvColumn(Name = "Width", CanBeNull = true, FieldIndex = 54)]
        public decimal width { get; set; }

        [CsvColumn(Name = "Height", CanBeNull = true, FieldIndex = 55)]
        public decimal height { get; set; }

        [CsvColumn(Name = "WarehouseQtyAvail10", CanBeNull = true, FieldIndex = 56)]
        public int warehouseQtyAvail10 { get; set; }

        [CsvColumn(Name = "MaxGsaUnitCost", CanBeNull = true, FieldIndex = 57)]
        public decimal maxGsaUnitCost { get; set; }

        [CsvColumn(Name = "PlatformType", CanBeNull = true, FieldIndex = 58)]
        public String platformType { get; set; }

        [CsvColumn(Name = "DescFrench", CanBeNull = true, FieldIndex = 59)]
        public String descFrench { get; set; }

        [CsvColumn(Name = "VendorReserved2", CanBeNull = true, FieldIndex = 60)]
        public String vendorReserved2 { get; set; }

        [CsvColumn(Name = "WarehouseQtyAvail11", CanBeNull = true, FieldIndex = 61)]
        public int warehouseQtyAvail11 { get; set; }

        [CsvColumn(Name = "WarehouseQtyAvail12", CanBeNull = true, FieldIndex = 62)]
        public int warehouseQtyAvail12 { get; set; }

        [CsvColumn(Name = "WarehouseQtyAvail13", CanBeNull = true, FieldIndex = 63)]
        public int warehouseQtyAvail13 { get; set; }

        [CsvColumn(Name = "WarehouseQtyAvail14", CanBeNull = true, FieldIndex = 64)]
        public int warehouseQtyAvail14 { get; set; }

        /// <summary>
        /// VendorReplacementSku is parsed as an int, unlike the string SKU and part number columns,
        /// so a value containing letters fails to parse.
        /// </summary>
        [CsvColumn(Name = "VendorReplacementSku", CanBeNull = true, FieldIndex = 65)]
        public int vendorReplacementSku { get; set; }

        [CsvColumn(Name = "MinOrderQty", CanBeNull = true, FieldIndex = 66)]
        public int minOrderQty { get; set; }

        [CsvColumn(Name = "PurchasingReq", CanBeNull = true, FieldIndex = 67)]
        public String purchasingReq { get; set; }

        [CsvColumn(Name = "GovClassCode", CanBeNull = true, FieldIndex = 68)]
        public String govClassCode { get; set; }

        [CsvColumn(Name = "WarehouseQtyAvail15", CanBeNull = true, FieldIndex = 69)]
        public int warehouseQtyAvail15 { get; set; }

        [CsvColumn(Name = "MfgQtyDropShipWarehouse", CanBeNull = true, FieldIndex = 70)]
        public int mfgQtyDropShipWarehouse { get; set; }

        /// <summary>
        /// ProcessingError sits at index 71, after all 70 feed columns.
        /// </summary>
        [CsvColumn(Name = "ProcessingError", CanBeNull = true, FieldIndex = 71)]
        public String processingError { get; set; }
    }
}
