/*
 * Defines the same six tracking column names and the same tab-separated LINQtoCSV settings as
 * CsvRakutenShippingConfirmation, inside a region named for shipping confirmation files.
 */
using LINQtoCSV;

namespace VaultIntegrationProcessor.Exports.FileDefinitions
{
    class CsvRakutenTrackingFile
    {
        #region Shipping Confirmation File Definition
        /// <summary>
        /// Returns a new description on each get: tab separator, first line as column names, only
        /// CsvColumn-attributed members mapped, no quoting and no cap on collected errors.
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

        /// <summary>
        /// Lower-case, hyphenated names such as "receipt-id" and "ship-date", with values identical
        /// to those in CsvRakutenShippingConfirmation.
        /// </summary>
        public static readonly string ReceiptIdHeader = "receipt-id";
        public static readonly string ReceiptItemIdHeader = "receipt-item-id";
        public static readonly string QuantityHeader = "quantity";
        public static readonly string TrackingTypeHeader = "tracking-type";
        public static readonly string TrackingNumberHeader = "tracking-number";
        public static readonly string ShipDateHeader = "ship-date";
        #endregion
    }
}
