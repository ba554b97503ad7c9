/*
 * Maps a headed comma-separated file of product dimension identifiers, vendor keys and an error
 * text column for LINQtoCSV. FileDescription supplies the matching CsvFileDescription.
 */
using LINQtoCSV;


namespace VaultIntegrationProcessor.Feeds.FileDefinitions
{
    internal class CsvProductDimensionUpdatesErrorFile
    {
        /// <summary>
        /// Both identifier columns, at indexes 1 and 2, must hold a value. The vendor columns and
        /// the error column may be blank.
        /// </summary>
        [CsvColumn(Name = "ProductDetailId", CanBeNull = false, FieldIndex = 1)]
        public string productDetailId { get; set; }

        [CsvColumn(Name = "ProductDimensionId", CanBeNull = false, FieldIndex = 2)]
        public string productDimensionId { get; set; }

        [CsvColumn(Name = "VendorId", CanBeNull = true, FieldIndex = 3)]
        public string vendorId { get; set; }

        [CsvColumn(Name = "VendorSku", CanBeNull = true, FieldIndex = 4)]
        public string vendorSku { get; set; }

        /// <summary>
        /// The header text must match this Name exactly, not the property name.
        /// </summary>
        [CsvColumn(Name = "ProcesingError", CanBeNull = true, FieldIndex = 5)]
        public string processingError { get; set; }

        /// <summary>
        /// A fresh description is returned per call. It expects a header line and collects errors
        /// without limit.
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
                    MaximumNbrExceptions = -1
                };
            }
        }
    }
}
