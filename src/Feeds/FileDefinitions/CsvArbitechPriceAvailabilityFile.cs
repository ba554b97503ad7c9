/*
 * Maps one row of a comma-separated Arbitech price/availability file to a typed record through
 * LINQtoCSV attributes, and supplies the file description a CsvContext needs to read or write it.
 * Because the description says the first line holds column names, columns are located by the Name
 * in each CsvColumn attribute, while FieldIndex fixes the column order used when writing. The
 * manufacturer, both part numbers, the description and the list price must be filled in every row.
 * The other prices, weights and dimensions fall back to zero when their field is empty, and the
 * trailing processing-error column is optional.
 */
using System.Globalization;
using LINQtoCSV;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions {
    #region Arbitech

    /// <summary>
    /// Price/availability record in format of Arbitech price/availability file.
    /// </summary>
    internal class CsvArbitechPriceAvailabilityFile {
        #region Known CSV file fields

        [CsvColumn(Name = "mfg", CanBeNull = false, FieldIndex = 1)]
        public string mfg { get; set; }

        [CsvColumn(Name = "mfg_pn", CanBeNull = false, FieldIndex = 2)]
        public string mfgPn { get; set; }

        [CsvColumn(Name = "arbitech_pn", CanBeNull = false, FieldIndex = 3)]
        public string arbitechPn { get; set; }

        [CsvColumn(Name = "part_desc", CanBeNull = false, FieldIndex = 4)]
        public string partDesc { get; set; }

        /// <summary>
        /// AllowDecimalPoint permits only digits and a point: "149.99" parses, but a sign,
        /// thousands separator, currency symbol or surrounding space (for example "1,149.99") makes
        /// the row fail.
        /// </summary>
        [CsvColumn(Name = "list", CanBeNull = false, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 5)]
        public decimal listPrice { get; set; }

        /// <summary>
        /// An optional price: an empty field leaves the decimal at 0, so a zero price cannot be
        /// told apart from a missing one.
        /// </summary>
        [CsvColumn(Name = "liquidation", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint,
                   FieldIndex = 6)]
        public decimal liquidationPrice { get; set; }

        [CsvColumn(Name = "map", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 7)]
        public decimal mapPrice { get; set; }

        [CsvColumn(Name = "msrp", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 8)]
        public decimal msrpPrice { get; set; }

        [CsvColumn(Name = "upc", CanBeNull = true, FieldIndex = 9)]
        public string upc { get; set; }

        [CsvColumn(Name = "marketing_desc", CanBeNull = true, FieldIndex = 10)]
        public string marketingDesc { get; set; }

        [CsvColumn(Name = "master_cat", CanBeNull = true, FieldIndex = 11)]
        public string masterCat { get; set; }

        [CsvColumn(Name = "sub_cat", CanBeNull = true, FieldIndex = 12)]
        public string subCat { get; set; }

        [CsvColumn(Name = "eol", CanBeNull = true, FieldIndex = 13)]
        public string eol { get; set; }

        [CsvColumn(Name = "part_weight", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint,
                   FieldIndex = 14)]
        public decimal partWeight { get; set; }

        [CsvColumn(Name = "ship_weight", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint,
                   FieldIndex = 15)]
        public decimal shipWeight { get; set; }

        [CsvColumn(Name = "part_length", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint,
                   FieldIndex = 16)]
        public decimal partLength { get; set; }

        [CsvColumn(Name = "part_width", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 17)]
        public decimal partWidth { get; set; }

        [CsvColumn(Name = "part_height", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint,
                   FieldIndex = 18)]
        public decimal partHeight { get; set; }

        [CsvColumn(Name = "ship_via", CanBeNull = true, FieldIndex = 19)]
        public string shipVia { get; set; }

        /// <summary>
        /// inv_ats and inv_ib set no NumberStyle, so they parse with the library's default style,
        /// and an empty field gives 0.
        /// </summary>
        [CsvColumn(Name = "inv_ats", CanBeNull = true, FieldIndex = 20)]
        public int invAts { get; set; }

        [CsvColumn(Name = "inv_ib", CanBeNull = true, FieldIndex = 21)]
        public int invIb { get; set; }

        /// <summary>
        /// The date is kept as raw text, so no date format is imposed when reading.
        /// </summary>
        [CsvColumn(Name = "inv_ib_date", CanBeNull = true, FieldIndex = 22)]
        public string invIbDate { get; set; }

        [CsvColumn(Name = "ProcessingError", CanBeNull = true, FieldIndex = 23)]
        public string processingError { get; set; }

        #endregion

        #region File description

        /// <summary>
        /// Each access builds a new description, so a caller that changes one instance does not
        /// change the settings other readers get. MaximumNbrExceptions = -1 lets LINQtoCSV collect
        /// errors from the whole file instead of stopping after a fixed count.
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
