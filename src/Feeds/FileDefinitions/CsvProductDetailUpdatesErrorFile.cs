/*
 * Maps a comma-separated file with a header row for LINQtoCSV, one instance per row. Each row
 * holds product, detail and vendor identifiers plus an error text column. FileDescription supplies
 * the matching CsvFileDescription.
 */
using LINQtoCSV;


namespace VaultIntegrationProcessor.Feeds.FileDefinitions
{
    internal class CsvProductDetailUpdatesErrorFile
    {
        [CsvColumn(Name = "ProductId", CanBeNull = true, FieldIndex = 1)]
        public string productId { get; set; }

        /// <summary>
        /// This is the only column that must be non-empty. Every other field in the row may be
        /// blank.
        /// </summary>
        [CsvColumn(Name = "ProductDetailId", CanBeNull = false, FieldIndex = 2)]
        public string productDetailId { get; set; }

        [CsvColumn(Name = "VendorId", CanBeNull = true, FieldIndex = 3)]
        public string vendorId { get; set; }

        [CsvColumn(Name = "VendorSku", CanBeNull = true, FieldIndex = 4)]
        public string vendorSku { get; set; }

        [CsvColumn(Name = "MfgPartNo", CanBeNull = true, FieldIndex = 5)]
        public string mfgPartNo { get; set; }

        /// <summary>
        /// With a header row, the header must spell this column exactly as given in Name, which
        /// differs from the property name.
        /// </summary>
        [CsvColumn(Name = "ProcesingError", CanBeNull = true, FieldIndex = 6)]
        public string processingError { get; set; }

        /// <summary>
        /// A new description is built per call. The first line is read as column headers, and -1
        /// removes the limit on collected errors.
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
