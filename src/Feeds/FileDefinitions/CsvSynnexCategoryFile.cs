/*
 * Maps a headed comma-separated category list for LINQtoCSV and supplies its CsvFileDescription.
 * Each row holds a code, up to three description levels, a classification code and an error
 * column.
 */
using LINQtoCSV;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions
{
    internal class CsvSynnexCategoryFile
    {
        /// <summary>
        /// The code and the first-level description are required. The second and third levels may
        /// be blank.
        /// </summary>
        [CsvColumn(Name = "CatCode", CanBeNull = false, FieldIndex = 1)]
        public string catCode { get; set; }

        [CsvColumn(Name = "Level1Description", CanBeNull = false, FieldIndex = 2)]
        public string level1Description { get; set; }

        [CsvColumn(Name = "Level2Description", CanBeNull = true, FieldIndex = 3)]
        public string level2Description { get; set; }

        [CsvColumn(Name = "Level3Description", CanBeNull = true, FieldIndex = 4)]
        public string Level3Description { get; set; }

        [CsvColumn(Name = "UNSPSC", CanBeNull = true, FieldIndex = 5)]
        public string unspsc { get; set; }

        [CsvColumn(Name = "ProcessingError", CanBeNull = true, FieldIndex = 6)]
        public string ProcessingError { get; set; }


        /// <summary>
        /// A new description is built per call. QuoteAllFields = true wraps every field in quotes
        /// when the library writes this type; it does not change reading.
        /// </summary>
        public static CsvFileDescription FileDescription
        {
            get
            {
                return new CsvFileDescription
                {
                    SeparatorChar = ',',
                    FirstLineHasColumnNames = true,
                    EnforceCsvColumnAttribute = true,
                    QuoteAllFields = true,
                    MaximumNbrExceptions = -1
                };
            }
        }
    }
}
