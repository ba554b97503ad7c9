/*
 * Binds a tab-separated CDW price file row to typed fields through LINQtoCSV attributes, and gives
 * the description for reading it. A second class holds the same ten columns as plain strings, with
 * no attributes or parsing. The header line supplies the column names, and six of the ten vendor
 * columns are required.
 */
using System.Globalization;
using LINQtoCSV;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions {
    /// <summary>
    /// Price/cost/availability record in format of CDW price file.
    /// </summary>
    internal class CsvCdwPriceFile {
        #region Known CSV file fields

        /// <summary>
        /// The trailing space is part of the Name, so the header cell must contain it for this
        /// column to match; the same holds for "Manufacturer Part ".
        /// </summary>
        [CsvColumn(Name = "CDW Part ", CanBeNull = false, FieldIndex = 1)]
        public string cdwPart { get; set; }

        [CsvColumn(Name = "Description", CanBeNull = false, FieldIndex = 2)]
        public string description { get; set; }

        [CsvColumn(Name = "Price", CanBeNull = false, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 3)]
        public decimal price { get; set; }

        [CsvColumn(Name = "Manufacturer Part ", CanBeNull = false, FieldIndex = 4)]
        public string manufacturerPart { get; set; }

        [CsvColumn(Name = "Manufacturer", CanBeNull = false, FieldIndex = 5)]
        public string manufacturer { get; set; }

        [CsvColumn(Name = "Category", CanBeNull = false, FieldIndex = 6)]
        public string category { get; set; }

        [CsvColumn(Name = "Class", CanBeNull = true, FieldIndex = 7)]
        public string productClass { get; set; }

        [CsvColumn(Name = "Image URL", CanBeNull = true, FieldIndex = 8)]
        public string imageUrl { get; set; }

        [CsvColumn(Name = "UNSPSC", CanBeNull = true, FieldIndex = 9)]
        public string unspsc { get; set; }

        /// <summary>
        /// WEIGHT is optional and uses the default number style, while Price allows only a decimal
        /// point, so "1,099.00" fails for Price.
        /// </summary>
        [CsvColumn(Name = "WEIGHT", CanBeNull = true, FieldIndex = 10)]
        public decimal weight { get; set; }

        [CsvColumn(Name = "ProcessingError", CanBeNull = true, FieldIndex = 11)]
        public string processingError { get; set; }

        #endregion

        #region File description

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
}

/// <summary>
/// Every value is kept as text, so nothing is validated or converted. This class has no
/// ProcessingError field and is declared outside the namespace.
/// </summary>
public class CdwPriceFileRecord {
    #region Known CSV file fields

    public string CdwPartNo;
    public string Description;
    public string Price;
    public string MfgPartNo;
    public string MfgName;
    public string Category;
    public string Class;
    public string ImageUrl;
    public string Unspsc;
    public string Weight;

    #endregion
}
