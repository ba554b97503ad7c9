using LINQtoCSV;

namespace VaultIntegrationProcessor.Exports.FileDefinitions
{
    class CsvBQoolFile
    {
        public static readonly string channelHeader = "Channel";
        public static readonly string sellerSkuHeader = "SellerSKU";
        public static readonly string costHeader = "Cost";
        public static readonly string ruleNameHeader = "Rule Name";
        public static readonly string minPriceHeader = "Min Price";
        public static readonly string maxPriceHeader = "Max Price";
        public static readonly string addDeleteHeader = "add-delete";
        public static readonly string fileHeaderLine = "FileType = repricing,  Version = 1.2.0 (Please do not edit this line or this will result in error when uploading)";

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
