/*
 * Holds the lower-case, hyphenated column names of a Rakuten shipping confirmation file. It also
 * provides a LINQtoCSV description for handling that file as tab-separated text with a header
 * line.
 */
using LINQtoCSV;

namespace VaultIntegrationProcessor.Exports.FileDefinitions
{
    class CsvRakutenShippingConfirmation
    {
        /// <summary>
        /// Returns a fresh description on each get, with the same settings as the inventory file's:
        /// tab separator, header line, attribute-mapped columns, no quoting and no cap on errors.
        /// </summary>
        public static CsvFileDescription FileDescription
        {
            get
            {
                CsvFileDescription description = new CsvFileDescription();
                description.SeparatorChar = '\t';
                description.FirstLineHasColumnNames = true;
                description.EnforceCsvColumnAttribute = true;
                description.QuoteAllFields = false;
                description.MaximumNbrExceptions = -1;

                return description;
            }
        }

        public static readonly string ReceiptIdHeader = "receipt-id";
        public static readonly string ReceiptItemIdHeader = "receipt-item-id";
        public static readonly string QuantityHeader = "quantity";
        public static readonly string TrackingTypeHeader = "tracking-type";
        public static readonly string TrackingNumberHeader = "tracking-number";
        public static readonly string ShipDateHeader = "ship-date";
    }
}
