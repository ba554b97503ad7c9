/*
 * Maps a headed comma-separated file of product price identifiers, vendor keys, an industry code
 * and an error text column for LINQtoCSV. FileDescription supplies the matching
 * CsvFileDescription.
 */
using LINQtoCSV;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions
{
    class CsvProductPriceUpdatesErrorFile
    {
        /// <summary>
        /// The detail and price identifiers must be non-empty. The remaining four columns are
        /// optional.
        /// </summary>
        [CsvColumn(Name = "ProductDetailId", CanBeNull = false, FieldIndex = 1)]
        public string productDetailId { get; set; }

        [CsvColumn(Name = "ProductPriceId", CanBeNull = false, FieldIndex = 2)]
        public string productPriceId { get; set; }

        [CsvColumn(Name = "VendorId", CanBeNull = true, FieldIndex = 3)]
        public string vendorId { get; set; }

        [CsvColumn(Name = "VendorSku", CanBeNull = true, FieldIndex = 4)]
        public string vendorSku { get; set; }

        [CsvColumn(Name = "IndustryCode", CanBeNull = true, FieldIndex = 5)]
        public string industryCode { get; set; }

        /// <summary>
        /// The header must match this Name exactly, including its spelling, rather than the
        /// property name.
        /// </summary>
        [CsvColumn(Name = "ProcesingError", CanBeNull = true, FieldIndex = 6)]
        public string processingError { get; set; }

        /// <summary>
        /// Each call returns a new description. It expects a header row and sets no limit on
        /// collected row errors.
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
