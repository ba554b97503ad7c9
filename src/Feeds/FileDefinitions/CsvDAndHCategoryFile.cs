/*
 * Describes a pipe-separated D&H category row with no header line, so fields bind by their
 * FieldIndex position. The order is category code and description, then sub-category code and
 * description, and all four are required.
 */
using LINQtoCSV;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions {
    /// <summary>
    /// D&H category file record.
    /// </summary>
    internal class CsvDAndHCategoryFile {
        #region Known CSV file fields

        [CsvColumn(Name = "CategoryCode", CanBeNull = false, FieldIndex = 1)]
        public string categoryCode { get; set; }

        [CsvColumn(Name = "CategoryDescription", CanBeNull = false, FieldIndex = 2)]
        public string categoryDescription { get; set; }

        [CsvColumn(Name = "SubCategoryCode", CanBeNull = false, FieldIndex = 3)]
        public string subCategoryCode { get; set; }

        [CsvColumn(Name = "SubCategoryDescription", CanBeNull = false, FieldIndex = 4)]
        public string subCategoryDescription { get; set; }

        [CsvColumn(Name = "ProcessingError", CanBeNull = true, FieldIndex = 5)]
        public string processingError { get; set; }

        #endregion

        #region File description

        /// <summary>
        /// QuoteAllFields only affects writing, where every field is wrapped in quotes; reading
        /// still splits on the pipe character. The value -1 removes the cap on collected errors.
        /// </summary>
        public static CsvFileDescription FileDescription {
            get {
                return new CsvFileDescription {
                    SeparatorChar = '|',
                    FirstLineHasColumnNames = false,
                    EnforceCsvColumnAttribute = true,
                    QuoteAllFields = true,
                    MaximumNbrExceptions = -1
                };
            }
        }

        #endregion
    }
}
