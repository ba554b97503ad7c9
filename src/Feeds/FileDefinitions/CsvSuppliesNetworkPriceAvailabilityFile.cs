/*
 * Maps a headed comma-separated price and availability file for LINQtoCSV, one instance per row,
 * and supplies its CsvFileDescription. Only the reference number is required; every other column
 * may be empty. Cost and sell weight are parsed to decimal and the four per-site quantities to
 * int. Retail, dimensions and the remaining columns stay as text.
 */
using LINQtoCSV;
using System.Globalization;



namespace VaultIntegrationProcessor.Feeds.FileDefinitions
{
    internal class CsvSuppliesNetworkPriceAvailabilityFile
    {
        /// <summary>
        /// This is the only column that must hold a value. An empty one is reported as an error for
        /// that row.
        /// </summary>
        [CsvColumn(Name = "Reference Number", CanBeNull = false, FieldIndex = 1)]
        public string referenceNumber { get; set; }

        [CsvColumn(Name = "OEM Number", CanBeNull = true, FieldIndex = 2)]
        public string oemNumber { get; set; }

        [CsvColumn(Name = "Retail", CanBeNull = true, FieldIndex = 3)]
        public string retail { get; set; }

        /// <summary>
        /// AllowDecimalPoint alone is used here. So "12.50" parses, but a currency symbol,
        /// thousands separator, minus sign or surrounding spaces do not.
        /// </summary>
        [CsvColumn(Name = "Cost", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 4)]
        public decimal cost { get; set; }

        [CsvColumn(Name = "Consumer Copy", CanBeNull = true, FieldIndex = 5)]
        public string consumerCopy { get; set; }

        /// <summary>
        /// Index 6 and index 14 both carry the Name "Product Type". They map to two different
        /// properties, productTypeNew and productType.
        /// </summary>
        [CsvColumn(Name = "Product Type", CanBeNull = true, FieldIndex = 6)]
        public string productTypeNew { get; set; }

        [CsvColumn(Name = "Product Long Description", CanBeNull = true, FieldIndex = 7)]
        public string productLongDescription { get; set; }

        [CsvColumn(Name = "Manufacturer", CanBeNull = true, FieldIndex = 8)]
        public string manufacturer { get; set; }

        [CsvColumn(Name = "MAC", CanBeNull = true, FieldIndex = 9)]
        public string mac { get; set; }

        [CsvColumn(Name = "UOM", CanBeNull = true, FieldIndex = 10)]
        public string uom { get; set; }

        [CsvColumn(Name = "Dimensions", CanBeNull = true, FieldIndex = 11)]
        public string dimensions { get; set; }

        /// <summary>
        /// This uses the same digits-and-decimal-point rule as cost: "3.75" parses, while "1,200.5"
        /// does not.
        /// </summary>
        [CsvColumn(Name = "Sell Weight", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 12)]
        public decimal sellWeight { get; set; }

        [CsvColumn(Name = "Product Category", CanBeNull = true, FieldIndex = 13)]
        public string productCategory { get; set; }

        [CsvColumn(Name = "Product Type", CanBeNull = true, FieldIndex = 14)]
        public string productType { get; set; }

        /// <summary>
        /// No NumberStyle is set, so these four site counts use the attribute's default parsing
        /// into int.
        /// </summary>
        [CsvColumn(Name = "QOH STL", CanBeNull = true, FieldIndex = 15)]
        public int qohStl { get; set; }

        [CsvColumn(Name = "QOH CAR", CanBeNull = true, FieldIndex = 16)]
        public int qohCar { get; set; }

        [CsvColumn(Name = "QOH DAL", CanBeNull = true, FieldIndex = 17)]
        public int qohDal { get; set; }

        [CsvColumn(Name = "QOH FRN", CanBeNull = true, FieldIndex = 18)]
        public int qohFrn { get; set; }

        [CsvColumn(Name = "UPC", CanBeNull = true, FieldIndex = 19)]
        public string upc { get; set; }

        [CsvColumn(Name = "Country Of Origin", CanBeNull = true, FieldIndex = 20)]
        public string countryOfOrigin { get; set; }

        [CsvColumn(Name = "Product Name", CanBeNull = true, FieldIndex = 21)]
        public string productName { get; set; }

        [CsvColumn(Name = "ProcessingError", CanBeNull = true, FieldIndex = 22)]
        public string processingError { get; set; }

        /// <summary>
        /// A new description is built per call. The first line names the columns, and -1 removes
        /// the limit on collected row errors.
        /// </summary>
        public static CsvFileDescription FileDescription
        {
            get
            {
                return new CsvFileDescription
                {
                    SeparatorChar = ',',
                    FirstLineHasColumnNames = true,
                    EnforceCsvColumnAttribute = true,
                    MaximumNbrExceptions = -1
                };
            }
        }
    }
}
