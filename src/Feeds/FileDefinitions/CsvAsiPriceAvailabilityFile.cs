/*
 * Describes a row of the comma-separated ASI price/availability file for LINQtoCSV, together with
 * the description used to read it. Every column is optional, so a row with blanks still loads:
 * empty text fields stay empty, and empty numbers become 0. Columns are found through the header
 * line by their Name values.
 */
using System.Globalization;
using LINQtoCSV;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions {
    #region ASI

    /// <summary>
    /// Price/availability record in format of Asi Price/availability file.
    /// </summary>
    internal class CsvAsiPriceAvailabilityFile {
        #region Known CSV file fields

        /// <summary>
        /// SKU and ITEMID are both optional, so a row may lack either identifier without failing.
        /// </summary>
        [CsvColumn(Name = "SKU", CanBeNull = true, FieldIndex = 1)]
        public string sku { get; set; }

        [CsvColumn(Name = "ITEMID", CanBeNull = true, FieldIndex = 2)]
        public string itemId { get; set; }

        [CsvColumn(Name = "DESCRIPTION", CanBeNull = true, FieldIndex = 3)]
        public string description { get; set; }

        [CsvColumn(Name = "VENDOR", CanBeNull = true, FieldIndex = 4)]
        public string vendor { get; set; }

        [CsvColumn(Name = "CAT", CanBeNull = true, FieldIndex = 5)]
        public string cat { get; set; }

        /// <summary>
        /// Price and weight accept only digits with a decimal point: "12.50" parses, while
        /// "-12.50", "1,250.00" or a value with surrounding spaces causes a row error.
        /// </summary>
        [CsvColumn(Name = "PRICE", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 6)]
        public decimal price { get; set; }

        [CsvColumn(Name = "Weight", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 7)]
        public decimal weight { get; set; }

        /// <summary>
        /// SIZE and UNIT stay as text, and no unit is parsed or converted here.
        /// </summary>
        [CsvColumn(Name = "SIZE", CanBeNull = true, FieldIndex = 8)]
        public string size { get; set; }

        [CsvColumn(Name = "UNIT", CanBeNull = true, FieldIndex = 9)]
        public string unit { get; set; }

        [CsvColumn(Name = "SUB-CATEGORY", CanBeNull = true, FieldIndex = 10)]
        public string subCategory { get; set; }

        [CsvColumn(Name = "STATUS", CanBeNull = true, FieldIndex = 11)]
        public string status { get; set; }

        [CsvColumn(Name = "UPC", CanBeNull = true, FieldIndex = 12)]
        public string upc { get; set; }

        /// <summary>
        /// The twelve two-letter columns FR through MH are read as raw strings with no numeric
        /// parsing, so any content is accepted.
        /// </summary>
        [CsvColumn(Name = "FR", CanBeNull = true, FieldIndex = 13)]
        public string fr { get; set; }

        [CsvColumn(Name = "LA", CanBeNull = true, FieldIndex = 14)]
        public string la { get; set; }

        [CsvColumn(Name = "AT", CanBeNull = true, FieldIndex = 15)]
        public string at { get; set; }

        [CsvColumn(Name = "CH", CanBeNull = true, FieldIndex = 16)]
        public string ch { get; set; }

        [CsvColumn(Name = "DA", CanBeNull = true, FieldIndex = 17)]
        public string da { get; set; }

        [CsvColumn(Name = "HO", CanBeNull = true, FieldIndex = 18)]
        public string ho { get; set; }

        [CsvColumn(Name = "KA", CanBeNull = true, FieldIndex = 19)]
        public string ka { get; set; }

        [CsvColumn(Name = "NJ", CanBeNull = true, FieldIndex = 20)]
        public string nj { get; set; }

        [CsvColumn(Name = "TA", CanBeNull = true, FieldIndex = 21)]
        public string ta { get; set; }

        [CsvColumn(Name = "MI", CanBeNull = true, FieldIndex = 22)]
        public string mi { get; set; }

        [CsvColumn(Name = "PO", CanBeNull = true, FieldIndex = 23)]
        public string po { get; set; }

        [CsvColumn(Name = "MH", CanBeNull = true, FieldIndex = 24)]
        public string mh { get; set; }

        [CsvColumn(Name = "ProcessingError", CanBeNull = true, FieldIndex = 25)]
        public string processingError { get; set; }

        #endregion

        #region File description

        /// <summary>
        /// These are the same settings as the other comma-separated feeds: a header line is
        /// required, only attributed properties are mapped, and there is no cap on collected row
        /// errors. Each read of the property returns a fresh instance.
        /// </summary>
        public static CsvFileDescription FileDescription {
            get {
                return new CsvFileDescription {
                    SeparatorChar = ',',
                    FirstLineHasColumnNames = true,
                    EnforceCsvColumnAttribute = true,
                    MaximumNbrExceptions = -1
                };
            }
        }

        #endregion
    }

    #endregion
}
