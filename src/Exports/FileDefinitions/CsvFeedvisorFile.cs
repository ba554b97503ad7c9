/*
 * Defines the header texts and LINQtoCSV settings for this repricing file. It is the only
 * definition here that uses a comma instead of a tab as the separator.
 */
using LINQtoCSV;

namespace VaultIntegrationProcessor.Exports.FileDefinitions
{
    class CsvFeedvisorFile
    {
        //SKU,Amazon Seller SKU,ASIN,Cost($),Amazon Fee(%),Shipping Cost($),Floor Price,Ceiling Price,Reprice(0 / 1),Buy Box Share,Available Quantity,Listed Price on Amazon,Shipping Price on Amazon,
        public static readonly string skuHeader = "SKU";
        public static readonly string amazonSellerSkuHeader = "Amazon Seller SKU";
        public static readonly string asinHeader = "ASIN";
        /// <summary>
        /// Several headers carry spaces and units in parentheses, such as ($) and (%). These
        /// characters are part of the header text itself, so editing them renames the column.
        /// </summary>
        public static readonly string costHeader = "Cost ($)";
        public static readonly string amazonFeeHeader = "Amazon Fee (%)";
        public static readonly string shippingCostHeader = "Shipping Cost ($)";
        public static readonly string floorPriceHeader = "Floor Price";
        public static readonly string ceilingPriceHeader = "Ceiling Price";
        public static readonly string repriceHeader = "Reprice (0/1)";
        public static readonly string buyBoxShareHeader = "Buy Box Share";
        public static readonly string availableQuantityHeader = "Available Quantity";
        public static readonly string listedPriceOnAmazonHeader = "Listed Price on Amazon";
        public static readonly string shippingPriceOnAmazonHeader = "Shipping Price on Amazon";

        public static CsvFileDescription FileDescription
        {
            get
            {
                // With a comma separator and QuoteAllFields set to false, a value containing a
                // comma is quoted by LINQtoCSV, while plain values are written bare.
                return new CsvFileDescription
                {
                    SeparatorChar = ',',
                    FirstLineHasColumnNames = true,
                    EnforceCsvColumnAttribute = true,
                    QuoteAllFields = false,
                    MaximumNbrExceptions = -1,
                };
            }
        }
    }
}
