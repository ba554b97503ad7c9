/*
 * Defines the column headers and the tab-separated LINQtoCSV settings for a shipping confirmation
 * file carrying order and item ids, quantity, ship date, carrier details and tracking number.
 */
using LINQtoCSV;

namespace VaultIntegrationProcessor.Exports.FileDefinitions
{
    class CsvAmazonShippingConfirmation
    {
        public static readonly string amazonOrderIdHeader = "order-id";             
        public static readonly string amazonOrderItemIdHeader = "order-item-id";    
        public static readonly string quantityHeader = "quantity";                  
        public static readonly string shipDateHeader = "ship-date";                 
        public static readonly string carrierCodeHeader = "carrier-code";           
        public static readonly string carrierNameHeader = "carrier-name";
        public static readonly string trackingNoHeader = "tracking-number";         
        public static readonly string shipMethodHeader = "ship-method";

        /// <summary>
        /// A new description is returned on each read. A MaximumNbrExceptions of -1 lifts
        /// LINQtoCSV's cap on how many row errors it gathers before giving up.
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
