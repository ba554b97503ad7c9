/*
 * Reads a pipe-separated D&H price/cost/availability row with no header line, so each field binds
 * only by its FieldIndex position. All seventeen vendor fields are required, so an empty one
 * raises an error for that row. With MaximumNbrExceptions at -1, those errors are collected across
 * the whole file. Costs, rebate, freight and weight parse as decimals, and quantity parses as an
 * int.
 */
using LINQtoCSV;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions {
    /// <summary>
    /// D&H price/cost/availability file record.
    /// </summary>
    internal class CsvDAndHPriceAvailability {
        #region Known CSV file fields

        [CsvColumn(Name = "StockStatus", CanBeNull = false, FieldIndex = 1)]
        public string stockStatus { get; set; }

        /// <summary>
        /// A non-numeric value such as "n/a" cannot parse into the int and is reported as a row
        /// error.
        /// </summary>
        [CsvColumn(Name = "QtyOnHand", CanBeNull = false, FieldIndex = 2)]
        public int qtyOnHand { get; set; }

        [CsvColumn(Name = "RebateFlg", CanBeNull = false, FieldIndex = 3)]
        public string rebateFlg { get; set; }

        /// <summary>
        /// The rebate end date stays as text, so no date format is enforced.
        /// </summary>
        [CsvColumn(Name = "RebateEndDt", CanBeNull = false, FieldIndex = 4)]
        public string rebateEndDt { get; set; }

        [CsvColumn(Name = "VendorSku", CanBeNull = false, FieldIndex = 5)]
        public string vendorSku { get; set; }

        [CsvColumn(Name = "MfgPartNo", CanBeNull = false, FieldIndex = 6)]
        public string mfgPartNo { get; set; }

        [CsvColumn(Name = "UpcCode", CanBeNull = false, FieldIndex = 7)]
        public string upcCode { get; set; }

        [CsvColumn(Name = "SubCategoryCode", CanBeNull = false, FieldIndex = 8)]
        public string subCategoryCode { get; set; }

        [CsvColumn(Name = "MfgName", CanBeNull = false, FieldIndex = 9)]
        public string mfgName { get; set; }

        /// <summary>
        /// UnitCost, RebateAmt, Freight and Weight set no NumberStyle, so they follow the library
        /// default rather than the decimal-point-only rule used by other feeds.
        /// </summary>
        [CsvColumn(Name = "UnitCost", CanBeNull = false, FieldIndex = 10)]
        public decimal unitCost { get; set; }

        [CsvColumn(Name = "RebateAmt", CanBeNull = false, FieldIndex = 11)]
        public decimal rebateAmt { get; set; }

        /// <summary>
        /// VendorReserved1 is required too, so even this field must be non-empty.
        /// </summary>
        [CsvColumn(Name = "VendorReserved1", CanBeNull = false, FieldIndex = 12)]
        public string vendorReserved1 { get; set; }

        [CsvColumn(Name = "Freight", CanBeNull = false, FieldIndex = 13)]
        public decimal freight { get; set; }

        [CsvColumn(Name = "ShipVia", CanBeNull = false, FieldIndex = 14)]
        public string shipVia { get; set; }

        [CsvColumn(Name = "Weight", CanBeNull = false, FieldIndex = 15)]
        public decimal weight { get; set; }

        [CsvColumn(Name = "ShortDescription", CanBeNull = false, FieldIndex = 16)]
        public string shortDescription { get; set; }

        [CsvColumn(Name = "LongDescription", CanBeNull = false, FieldIndex = 17)]
        public string longDescription { get; set; }

        /// <summary>
        /// Nullable as in other feeds: vendor rows have only 17 fields, and only error rows fill
        /// this one.
        /// </summary>
        [CsvColumn(Name = "ProcessingError", CanBeNull = true, FieldIndex = 18)]
        public string processingError { get; set; }

        #endregion

        #region File description

        /// <summary>
        /// The separator is a pipe and there is no header, and a new description is built on each
        /// access.
        /// </summary>
        public static CsvFileDescription FileDescription {
            get {
                return new CsvFileDescription {
                    SeparatorChar = '|',
                    FirstLineHasColumnNames = false,
                    EnforceCsvColumnAttribute = true,
                    MaximumNbrExceptions = -1
                };
            }
        }

        #endregion
    }
}
