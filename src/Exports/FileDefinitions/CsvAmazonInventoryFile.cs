/*
 * Supplies the header texts for an inventory file's columns as static strings. Unlike its sibling
 * definitions, it carries no LINQtoCSV file description, so separator and quoting are not set
 * here.
 */
using LINQtoCSV;

namespace VaultIntegrationProcessor.Exports.FileDefinitions
{
    class CsvAmazonInventoryFile
    {
        /// <summary>
        /// Headers here are lowercase and hyphenated. Since they are text values, not identifiers,
        /// any change to a string changes the column name itself.
        /// </summary>
        public static readonly string skuHeader = "sku";
        public static readonly string productIdHeader = "product-id";
        public static readonly string productIdTypeHeader = "product-id-type";
        public static readonly string priceHeader = "price";
        public static readonly string minPriceAllowedHeader = "minimum-seller-allowed-price";
        public static readonly string maxPriceAllowedHeader = "maximum-seller-allowed-price";
        public static readonly string itemConditionHeader = "item-condition";
        public static readonly string quantityHeader = "quantity";
        public static readonly string addDeleteHeader = "add-delete";
        public static readonly string willShipInternationallyHeader = "will-ship-internationally";
        public static readonly string expeditedShippingHeader = "expedited-shipping";
        public static readonly string standardPlusHeader = "standard-plus";
        public static readonly string itemNoteHeader = "item-note";
        public static readonly string fulfillmentCenterIdHeader = "fulfillment-center-id";
        public static readonly string productTaxCodeHeader = "product-tax-code";
        public static readonly string leadtimeToShipHeader = "leadtime-to-ship";
        public static readonly string businessPriceHeader = "business-price";
        public static readonly string quantityPriceTypeHeader = "quantity-price-type";
        /// <summary>
        /// Five tier pairs follow, each a lower bound and a price. The tier number sits mid-name in
        /// the field (quantity1LowerBoundHeader) but at the end of the header text
        /// (quantity-lower-bound1).
        /// </summary>
        public static readonly string quantity1LowerBoundHeader = "quantity-lower-bound1";
        public static readonly string quantity1PriceHeader = "quantity-price1";
        public static readonly string quantity2LowerBoundHeader = "quantity-lower-bound2";
        public static readonly string quantity2PriceHeader = "quantity-price2";
        public static readonly string quantity3LowerBoundHeader = "quantity-lower-bound3";
        public static readonly string quantity3PriceHeader = "quantity-price3";
        public static readonly string quantity4LowerBoundHeader = "quantity-lower-bound4";
        public static readonly string quantity4PriceHeader = "quantity-price4";
        public static readonly string quantity5LowerBoundHeader = "quantity-lower-bound5";
        public static readonly string quantity5PriceHeader = "quantity-price5";
        /// <summary>
        /// This is the only header here that uses underscores instead of hyphens, so its text does
        /// not follow the pattern the other fields share.
        /// </summary>
        public static readonly string merchantShippingGroupNameHeader = "merchant_shipping_group_name";
    }
}
