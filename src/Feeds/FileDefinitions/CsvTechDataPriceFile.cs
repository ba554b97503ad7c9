/*
 * Reads the tab-separated TechData price feed, which starts with a header row, into one
 * CsvTechDataPriceFile per line using the LINQtoCSV options from FileDescription.
 */
using System;
using System.Globalization;
using LINQtoCSV;
using System.Data.SqlClient;
using VaultIntegrationProcessor;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions
{
    class CsvTechDataPriceFile
    {
        public static CsvFileDescription FileDescription
        {
            get
            {
                return new CsvFileDescription
                {
                    SeparatorChar = '\t',
                    FirstLineHasColumnNames = true,
                    EnforceCsvColumnAttribute = true,
                    MaximumNbrExceptions = -1
                };

            }
        }

        [CsvColumn(Name = "MATNR", CanBeNull = false, FieldIndex = 1)]
        public String matnr { get; set; }

        /// <summary>
        /// Currency style lets a price carry a currency symbol, thousands separators, a sign or
        /// parentheses, so "$1,234.50" parses to 1234.50; which symbol is accepted depends on the
        /// culture used for parsing. CanBeNull false makes an empty price an error.
        /// </summary>
        [CsvColumn(Name = "CustBestPrice", CanBeNull = false, NumberStyle = NumberStyles.Currency, FieldIndex = 2)]
        public decimal custBestPrice { get; set; }

        [CsvColumn(Name = "Promotion", CanBeNull = true, FieldIndex = 3)]
        public String promotion { get; set; }

        /// <summary>
        /// ValidTo stays raw text, so no date format is checked.
        /// </summary>
        [CsvColumn(Name = "ValidTo", CanBeNull = true, FieldIndex = 4)]
        public String validTo { get; set; }

        [CsvColumn(Name = "UnpromotedPrice", CanBeNull = true, NumberStyle = NumberStyles.Currency, FieldIndex = 5)]
        public decimal unpromotedPrice { get; set; }

        [CsvColumn(Name = "ProcessingError", CanBeNull = true, FieldIndex = 6)]
        public String processingError { get; set; }
    }
          
}
