/*
 * Describes a comma-separated file with a header row, one vendor product category per line with up
 * to three levels of description and a processing error column, read or written through LINQtoCSV
 * with the options from FileDescription.
 */
using System;
using LINQtoCSV;
using System.Data.SqlClient;
using VaultIntegrationProcessor;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions
{
    class CsvVendorProductCategoryErrorFile
    {
        public static CsvFileDescription FileDescription
        {
            get
            {
                return new CsvFileDescription
                {
                    SeparatorChar = ',',
                    FirstLineHasColumnNames = true,
                    EnforceCsvColumnAttribute = true,
                    MaximumNbrExceptions = -1
                };

            }
        }

        [CsvColumn(Name = "ProductCategoryId", CanBeNull = true, FieldIndex = 1)]
        public String productCategoryId { get; set; }

        /// <summary>
        /// Code is the only required column: an empty Code is reported as an error, while the id
        /// and the descriptions may be empty.
        /// </summary>
        [CsvColumn(Name = "Code", CanBeNull = false, FieldIndex = 2)]
        public String code { get; set; }

        [CsvColumn(Name = "LevelOneDescription", CanBeNull = true, FieldIndex = 3)]
        public String levelOneDescription { get; set; }

        [CsvColumn(Name = "LevelTwoDescription", CanBeNull = true, FieldIndex = 4)]
        public String levelTwoDescription { get; set; }

        [CsvColumn(Name = "LevelThreeDescription", CanBeNull = true, FieldIndex = 5)]
        public String levelThreeDescription { get; set; }

        /// <summary>
        /// The header text matched for this column is the Name given here, not the property name.
        /// </summary>
        [CsvColumn(Name = "ProcesingError", CanBeNull = true, FieldIndex = 6)]
        public String processingError { get; set; }
    }          
}
