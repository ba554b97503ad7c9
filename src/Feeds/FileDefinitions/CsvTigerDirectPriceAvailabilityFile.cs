/*
 * Describes the comma-separated TigerDirect price and availability feed for LINQtoCSV, plus a
 * plain record type for the same data. CsvTigerDirectPriceAvailabilityFile carries the CsvColumn
 * attributes and the FileDescription used to read each line after the header, matching columns by
 * Name. CsvTigerDirectPriceAvailabilityRecord has no attributes, only public fields named after
 * the same columns.
 */
using System;
using System.Globalization;
using LINQtoCSV;
using System.Data.SqlClient;
using VaultIntegrationProcessor;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions
{
    class CsvTigerDirectPriceAvailabilityFile
    {
        public static CsvFileDescription FileDescription
        {
            get
            {
                // With a comma separator, a value that contains a comma must be quoted in the file
                // so it is not split into two fields; the header row is matched against each Name.
                return new CsvFileDescription
                {
                    SeparatorChar = ',',
                    FirstLineHasColumnNames = true,
                    EnforceCsvColumnAttribute = true,
                    MaximumNbrExceptions = -1
                };

            }
        }

        /// <summary>
        /// Sku, EdpNo and TotalQuantity are CanBeNull false, so an empty value in any of them is
        /// reported as an error.
        /// </summary>
        [CsvColumn(Name = "Sku", CanBeNull = false, FieldIndex = 1)]
        public String sku { get; set; }

        [CsvColumn(Name = "EdpNo", CanBeNull = false, FieldIndex = 2)]
        public String edpNo { get; set; }

        [CsvColumn(Name = "TotalQuantity", CanBeNull = false, FieldIndex = 3)]
        public int totalQuantity { get; set; }

        [CsvColumn(Name = "MPN", CanBeNull = true, FieldIndex = 4)]
        public String mpn { get; set; }

        [CsvColumn(Name = "ShortDescription", CanBeNull = true, FieldIndex = 5)]
        public String shortDescription { get; set; }

        [CsvColumn(Name = "Description", CanBeNull = true, FieldIndex = 6)]
        public String description { get; set; }

        [CsvColumn(Name = "MfrName", CanBeNull = true, FieldIndex = 7)]
        public String mfrName { get; set; }

        [CsvColumn(Name = "Stock", CanBeNull = true, FieldIndex = 8)]
        public String stock { get; set; }

        [CsvColumn(Name = "MaxOrderQuantity", CanBeNull = true, FieldIndex = 9)]
        public int maxOrderQuantity { get; set; }

        /// <summary>
        /// Price and MSRP accept only digits with a decimal point: "49.99" parses, while "$49.99"
        /// or "1,049.99" fails.
        /// </summary>
        [CsvColumn(Name = "Price", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 10)]
        public decimal price { get; set; }

        [CsvColumn(Name = "Status", CanBeNull = true, FieldIndex = 11)]
        public String status { get; set; }

        [CsvColumn(Name = "MSRP", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 12)]
        public decimal msrp { get; set; }

        [CsvColumn(Name = "Refurbish", CanBeNull = true, FieldIndex = 13)]
        public String refubish { get; set; }

        [CsvColumn(Name = "ProductCategory", CanBeNull = true, FieldIndex = 14)]
        public String productCategory { get; set; }

        [CsvColumn(Name = "LeadTime", CanBeNull = true, FieldIndex = 15)]
        public int leadTime { get; set; }

        [CsvColumn(Name = "Weight", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 16)]
        public decimal weight { get; set; }

        [CsvColumn(Name = "Length", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 17)]
        public decimal length { get; set; }

        [CsvColumn(Name = "Width", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 18)]
        public decimal width { get; set; }

        [CsvColumn(Name = "Depth", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 19)]
        public decimal depth { get; set; }

        [CsvColumn(Name = "PriceEndDate", CanBeNull = true, FieldIndex = 20)]
        public String priceEndDate { get; set; }

        [CsvColumn(Name = "ProcessingError", CanBeNull = true, FieldIndex = 21)]
        public String processingError { get; set; }
    }

    /// <summary>
    /// MaxOrderQuantity and LeadTime are held as strings here, while the CSV class parses them as
    /// int, so copying values between the two types needs a conversion in one direction.
    /// </summary>
    public class CsvTigerDirectPriceAvailabilityRecord
    {
        /// <summary>
        /// Holds the same text as the Name on the sku column, so it can be compared with a header
        /// field to find that column.
        /// </summary>
        static public String SkuHeader = "Sku";

        public String Sku;
        public String EpdNo;
        public int TotalQuantity;
        public String Mpn;
        public String ShortDescription;
        public String Description;
        public String MfgName;
        public String Stock;
        public String MaxOrderQuantity;
        public decimal Price;
        public String Status;
        public decimal Msrp;
        public String Refurbished;
        public String ProductCategory;
        public String LeadTime;
        public decimal Weight;
        public decimal Length;
        public decimal Width;
        public decimal Depth;
        public String PriceEndDate;
    }          
}
