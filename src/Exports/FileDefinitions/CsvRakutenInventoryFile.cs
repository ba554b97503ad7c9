/*
 * Names the columns of the Rakuten inventory feed and supplies a LINQtoCSV description for
 * tab-separated files in that layout. RakutenInventoryExport builds its column header line from
 * fourteen of these names, in the order given by the comment below. Changing a value here
 * therefore changes the header text sent in the uploaded file.
 */
using Calvino.IntegrationLibrary;
using LINQtoCSV;

namespace VaultIntegrationProcessor.Exports.FileDefinitions
{
    class CsvRakutenInventoryFile
    {
        //ProductId ProductIdType Item Condition Price MAP MAPType Quantity OfferExpeditedShipping Description OfferTWoDayShipping OfferOneDayShipping OfferSameDayShipping OfferLocalDeliveryShippingRates ReferenceId

        public static readonly string ListingIdHeader = "ListingId";
        /// <summary>
        /// These strings are written verbatim into the inventory file's second line, in the order
        /// the export appends them rather than the order declared here.
        /// </summary>
        public static readonly string ProductIdHeader = "ProductId";
        public  static readonly string ProductIdTypeHeader = "ProductIdType";
        public  static readonly string ItemConditionHeader = "ItemCondition";
        public  static readonly string PriceHeader = "Price";
        public  static readonly string MapHeader = "MAP";
        public  static readonly string MapTypeHeader = "MAPType";
        public  static readonly string QuantityHeader = "Quantity";
        
        public  static readonly string OfferExpeditedShippingHeader = "OfferExpeditedShipping";
        public  static readonly string DescriptionHeader = "Description";

        public  static readonly string ShippingRateStandardHeader = "ShippingRateStandard";
        public  static readonly string ShippingRateExpeditedHeader = "ShippingRateExpedited";
        public  static readonly string ShippingLeadTimeHeader = "ShippingLeadTime";

        public  static readonly string OfferTwoDayShippingHeader = "OfferTwoDayShipping";
        public  static readonly string ShippingRateTwoDayHeader = "ShippingRateTwoDay";

        public  static readonly string OfferOneDayShippingHeader = "OfferOneDayShipping";
        public  static readonly string ShippingRateOneDayHeader = "ShippingRateOneDay";
        public  static readonly string OfferSameDayShippingHeader = "OfferSameDayShipping";
        public  static readonly string ShippingRateSameDayHeader = "ShippingRateSameDay";
        public  static readonly string OfferLocalDeliveryShippingRatesHeader = "OfferLocalDeliveryShippingRates";
        public  static readonly string ReferenceIdHeader = "ReferenceId";
        public  static readonly string ExportCountryHeader = "ExportCountry";

        /// <summary>
        /// Each get builds a new description. The file is tab-separated, its first line holds the
        /// column names, and only members marked with the CsvColumn attribute map to columns.
        /// Fields are never quoted, and -1 lets LINQtoCSV collect any number of row errors instead
        /// of stopping at a limit.
        /// </summary>
        public static CsvFileDescription FileDescription
		{
			get
			{
				CsvFileDescription description = new CsvFileDescription
				{
					SeparatorChar = '\t',
					FirstLineHasColumnNames = true,
					EnforceCsvColumnAttribute = true,
					QuoteAllFields = false,
					MaximumNbrExceptions = -1
				};
				return description;
			}
		}


    }
}
