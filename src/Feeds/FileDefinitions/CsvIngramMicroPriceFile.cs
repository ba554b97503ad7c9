/*
 * Describes one comma-separated price row for the LINQtoCSV library and supplies the matching
 * CsvFileDescription through FileDescription. Callers pass both to the library, which fills one
 * instance per line by column position. The attributes decide which columns must hold a value and
 * how the numeric columns are parsed. Row failures are gathered without a cap instead of stopping
 * at a fixed count.
 */
using System.Globalization;
using LINQtoCSV;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions
{
    public class CsvIngramMicroPriceFile
    {
        [CsvColumn(Name = "ChangeCode", CanBeNull = false, FieldIndex = 1)]
        public string changeCode { get; set; }

        [CsvColumn(Name = "VendorSku", CanBeNull = false, FieldIndex = 2)]
        public string vendorSku { get; set; }

        [CsvColumn(Name = "VendorNo", CanBeNull = false, FieldIndex = 3)]
        public string vendorPartNo { get; set; }

        [CsvColumn(Name = "MfgName", CanBeNull = false, FieldIndex = 4)]
        public string mfgName { get; set; }

        [CsvColumn(Name = "Desc1", CanBeNull = false, FieldIndex = 5)]
        public string desc1 { get; set; }

        [CsvColumn(Name = "DescC2", CanBeNull = true, FieldIndex = 6)]
        public string desc2 { get; set; }

        /// <summary>
        /// The Currency style accepts the culture's currency symbol, thousands separators, a
        /// leading sign or parentheses, and a decimal point. For example, "1,299.00" parses to
        /// 1299.00.
        /// </summary>
        [CsvColumn(Name = "Msrp", CanBeNull = false, NumberStyle = NumberStyles.Currency, FieldIndex = 7)]
        public decimal msrp { get; set; }

        [CsvColumn(Name = "MfgPartNo", CanBeNull = true, FieldIndex = 8)]
        public string mfgPartNo { get; set; }

        /// <summary>
        /// AllowDecimalPoint on its own permits only digits and one decimal point. So "2.5" parses,
        /// but a sign, a thousands separator or surrounding spaces make the row fail. Length, width
        /// and height below follow the same rule.
        /// </summary>
        [CsvColumn(Name = "Weight", CanBeNull = false, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 9)]
        public decimal weight { get; set; }

        [CsvColumn(Name = "upcCode", CanBeNull = true, FieldIndex = 10)]
        public string upcCode { get; set; }

        [CsvColumn(Name = "Length", CanBeNull = false, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 11)]
        public decimal length { get; set; }

        [CsvColumn(Name = "Width", CanBeNull = false, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 12)]
        public decimal width { get; set; }

        [CsvColumn(Name = "Height", CanBeNull = false, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 13)]
        public decimal height { get; set; }

        [CsvColumn(Name = "UnitCostChanged", CanBeNull = true, FieldIndex = 14)]
        public string unitCostChanged { get; set; }

        /// <summary>
        /// No NumberStyle is set here, so the attribute's default style applies. Because CanBeNull
        /// is false, an empty cost is reported as an error for that row.
        /// </summary>
        [CsvColumn(Name = "UnitCost", CanBeNull = false, FieldIndex = 15)]
        public decimal unitCost { get; set; }

        /// <summary>
        /// Held as text, so any content passes conversion. An empty field is still an error because
        /// CanBeNull is false.
        /// </summary>
        [CsvColumn(Name = "SpecialPrice", CanBeNull = false, FieldIndex = 16)]
        public string specialPrice { get; set; }

        [CsvColumn(Name = "InStock", CanBeNull = true, FieldIndex = 17)]
        public string inStock { get; set; }

        [CsvColumn(Name = "Status", CanBeNull = true, FieldIndex = 18)]
        public string status { get; set; }

        [CsvColumn(Name = "Alliance", CanBeNull = true, FieldIndex = 19)]
        public string alliance { get; set; }

        [CsvColumn(Name = "CpuCode", CanBeNull = true, FieldIndex = 20)]
        public string cpuCode { get; set; }

        [CsvColumn(Name = "MediaCode", CanBeNull = true, FieldIndex = 21)]
        public string mediaCode { get; set; }

        [CsvColumn(Name = "CategoryCode", CanBeNull = true, FieldIndex = 22)]
        public string categoryCode { get; set; }

        [CsvColumn(Name = "WarehouseHasStock", CanBeNull = true, FieldIndex = 23)]
        public string warehouseHasStock { get; set; }

        [CsvColumn(Name = "RebateApplied", CanBeNull = true, FieldIndex = 24)]
        public string rebateApplied { get; set; }

        [CsvColumn(Name = "IndustryCode", CanBeNull = true, FieldIndex = 25)]
        public string industryCode { get; set; }

        [CsvColumn(Name = "ClassCode", CanBeNull = true, FieldIndex = 26)]
        public string classCode { get; set; }

        [CsvColumn(Name = "Authorized", CanBeNull = true, FieldIndex = 27)]
        public string authorized { get; set; }


        /// <summary>
        /// This is the last position, 28. It is optional, so rows with nothing there still read.
        /// </summary>
        [CsvColumn(Name = "ProcessingError", CanBeNull = true, FieldIndex = 28)]
        public string processingError { get; set; }

        /// <summary>
        /// A new description is built on each read, so a caller that changes one instance does not
        /// affect others. FirstLineHasColumnNames = false means the first line is data and columns
        /// are matched purely by FieldIndex. The indexes above must therefore follow the file's
        /// column order. MaximumNbrExceptions = -1 removes the limit on collected row errors.
        /// </summary>
        public static CsvFileDescription FileDescription
        {
            get
            {
                return new CsvFileDescription
                {
                    SeparatorChar = ',',
                    FirstLineHasColumnNames = false,
                    EnforceCsvColumnAttribute = true,
                    MaximumNbrExceptions = -1
                };
            }
        }
    }
}
