/*
 * Maps a tab-separated BlueStar price/availability row to typed fields for LINQtoCSV. The header
 * line names the columns, including HDR, which binds to recordType. The first six text columns are
 * required, while price, quantity, weight and the remaining text are optional.
 */
using System.Globalization;
using LINQtoCSV;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions {
    #region BlueStar

    /// <summary>
    /// Price/availability record in format of BlueStar price/availability file.
    /// </summary>
    internal class CsvBlueStarPriceAvailabilityFile {
        #region Known CSV file fields

        [CsvColumn(Name = "HDR", CanBeNull = false, FieldIndex = 1)]
        public string recordType { get; set; }

        [CsvColumn(Name = "MANUFACTURER NAME", CanBeNull = false, FieldIndex = 2)]
        public string mfgName { get; set; }

        [CsvColumn(Name = "MFG PART NUMBER", CanBeNull = false, FieldIndex = 3)]
        public string mfgPartNo { get; set; }

        [CsvColumn(Name = "SERIAL", CanBeNull = false, FieldIndex = 4)]
        public string serial { get; set; }

        [CsvColumn(Name = "TNGBLE", CanBeNull = false, FieldIndex = 5)]
        public string tngble { get; set; }

        [CsvColumn(Name = "PRODUCT DESCRIPTION", CanBeNull = false, FieldIndex = 6)]
        public string productDescription { get; set; }

        /// <summary>
        /// The Currency style differs from the decimal-point-only style of other feeds. It accepts
        /// a currency symbol, thousands separators, a sign and surrounding spaces as the parsing
        /// culture defines them, so "$1,299.00" parses.
        /// </summary>
        [CsvColumn(Name = "PRICE", CanBeNull = true, NumberStyle = NumberStyles.Currency, FieldIndex = 7)]
        public decimal price { get; set; }

        [CsvColumn(Name = "MSRP", CanBeNull = true, NumberStyle = NumberStyles.Currency, FieldIndex = 8)]
        public decimal msrp { get; set; }

        /// <summary>
        /// An empty QTY field leaves qty at 0.
        /// </summary>
        [CsvColumn(Name = "QTY", CanBeNull = true, FieldIndex = 9)]
        public int qty { get; set; }

        /// <summary>
        /// Weight is a float with the default number style, so it holds less precision than the
        /// decimal prices.
        /// </summary>
        [CsvColumn(Name = "WEIGHT", CanBeNull = true, FieldIndex = 10)]
        public float weight { get; set; }

        [CsvColumn(Name = "CNTRY ORG", CanBeNull = true, FieldIndex = 11)]
        public string cntryOrg { get; set; }

        [CsvColumn(Name = "MATERIAL PRODUCT CATEGORY", CanBeNull = true, FieldIndex = 12)]
        public string materialProductCategory { get; set; }

        [CsvColumn(Name = "MFG_CODE", CanBeNull = true, FieldIndex = 13)]
        public string mfgCode { get; set; }

        [CsvColumn(Name = "ProcessingError", CanBeNull = true, FieldIndex = 14)]
        public string processingError { get; set; }

        #endregion

        #region File description

        /// <summary>
        /// Tab is the separator here, so commas inside descriptions need no quoting.
        /// </summary>
        public static CsvFileDescription FileDescription {
            get {
                return new CsvFileDescription {
                    SeparatorChar = '\t',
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
