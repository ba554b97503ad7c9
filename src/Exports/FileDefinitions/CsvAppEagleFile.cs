/*
 * Defines the header texts, all uppercase with underscores, and the tab-separated LINQtoCSV
 * settings with a header row for a file of per-SKU price limits, manual and MAP prices, and
 * profile ids.
 */
using LINQtoCSV;

namespace VaultIntegrationProcessor.Exports.FileDefinitions
{
    class CsvAppEagleFile
    {
        public static readonly string skuHeader = "SKU";
        public static readonly string itemIdHeader = "ITEM_ID";
        public static readonly string memoHeader = "MEMO";
        public static readonly string groupNameHeader = "GROUP_NAME";
        public static readonly string marketplaceIdHeader = "MARKETPLACE_ID";
        public static readonly string minPriceHeader = "MIN_PRICE";
        public static readonly string maxPriceHeader = "MAX_PRICE";
        public static readonly string manualPriceHeader = "MANUAL_PRICE";
        public static readonly string mapPriceHeader = "MAP_PRICE";
        public static readonly string profileIdHeader = "PROFILE_ID";

        /// <summary>
        /// Setting QuoteAllFields to false means a field is quoted only when its content requires
        /// it, such as a value containing a tab or a quote.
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
