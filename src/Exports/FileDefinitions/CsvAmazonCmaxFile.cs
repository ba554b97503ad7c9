/*
 * Holds the column header names for a tab-separated CMAX export file, and the LINQtoCSV settings
 * that read or write it with a header row.
 */
using LINQtoCSV;

namespace VaultIntegrationProcessor.Exports.FileDefinitions
{
    class CsvAmazonCmaxFile
    {
        public static readonly string skuHeader = "SKU";
        public static readonly string upcHeader = "UPC";
        public static readonly string asinHeader = "ASIN";
        public static readonly string costHeader = "Cost";
        public static readonly string maxPriceHeader = "MaxPrice";
        public static readonly string mapHeader = "MAP";
        public static readonly string repricingModelHeader = "RepricingModelId";
        public static readonly string quantityHeader = "Quantity";

        /// <summary>
        /// Each read builds a new description, so a caller that changes its settings does not
        /// affect other callers. EnforceCsvColumnAttribute limits the columns to members marked
        /// with CsvColumn.
        /// </summary>
        public static CsvFileDescription FileDescription
        {
            get
            {
                return new CsvFileDescription
                {
                    SeparatorChar = '\t',
                    FirstLineHasColumnNames = true,
                    EnforceCsvColumnAttribute = true,
                    QuoteAllFields = false,
                    MaximumNbrExceptions = -1,
                };
            }
        }
    }
}
