/*
 * Defines the header texts and the tab-separated LINQtoCSV settings with a header row for an
 * inventory file holding part numbers, UPC, prices, shipping, condition, stock and activation.
 */
using LINQtoCSV;

namespace VaultIntegrationProcessor.Exports.FileDefinitions
{
    class CsvNeweggInventoryFile
    {
        /// <summary>
        /// Headers include '#', '/' and spaces, as in Manufacturer Part # / ISBN; these characters
        /// are part of the header text as written.
        /// </summary>
        public static readonly string sellerPartNbrHeader = "Seller Part #";
        public static readonly string mfgNameHeader = "Manufacturer";
        public static readonly string mfgPartNoHeader = "Manufacturer Part # / ISBN";
        public static readonly string upcHeader = "UPC";
        public static readonly string newEggItemNbrHeader = "Newegg Item #";
        public static readonly string currencyHeader = "Currency";
        public static readonly string msrpHeader = "MSRP";
        public static readonly string mapHeader = "MAP";
        public static readonly string checkoutMapHeader = "Checkout MAP";
        public static readonly string sellingPriceHeader = "Selling Price";
        public static readonly string shippingHeader = "Shipping";
        public static readonly string itemConditionHeader = "Item Condition";
        public static readonly string inventoryHeader = "Inventory";
        public static readonly string activationMarkHeader = "Activation Mark";

        /// <summary>
        /// A fresh description is built on every read, so changes a caller makes to it stay local
        /// to that caller.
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
