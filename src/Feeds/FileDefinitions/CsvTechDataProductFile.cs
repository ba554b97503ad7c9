/*
 * Reads the tab-separated TechData product feed, one product per line after a header row, into
 * CsvTechDataProductFile objects with LINQtoCSV. FileDescription gives the reading options and
 * each CsvColumn property is found by the header text in its Name. The product identity,
 * manufacturer and family, class and subclass columns are required, while descriptions, dimensions
 * and flags may be empty.
 */
using System;
using System.Globalization;
using LINQtoCSV;
using System.Data.SqlClient;
using VaultIntegrationProcessor;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions
{
    class CsvTechDataProductFile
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

        /// <summary>
        /// Matnr, ShortDescription, ManufPartNo, Manufacturer and the six family, class and
        /// subclass columns are CanBeNull false, so an empty value in any of them is reported as an
        /// error.
        /// </summary>
        [CsvColumn(Name = "Matnr", CanBeNull = false, FieldIndex = 1)]
        public String matnr { get; set; }

        [CsvColumn(Name = "ShortDescription", CanBeNull = false, FieldIndex = 2)]
        public String shortDescription { get; set; }

        [CsvColumn(Name = "LongDescription", CanBeNull = true, FieldIndex = 3)]
        public String longDescription { get; set; }

        [CsvColumn(Name = "ManufPartNo", CanBeNull = false, FieldIndex = 4)]
        public String manufPartNo { get; set; }

        [CsvColumn(Name = "Manufacturer", CanBeNull = false, FieldIndex = 5)]
        public String manufacturer { get; set; }

        [CsvColumn(Name = "ManufacturerGlobalDescr", CanBeNull = true, FieldIndex = 6)]
        public String manufacturerGlobalDescr { get; set; }

        [CsvColumn(Name = "GTIN", CanBeNull = true, FieldIndex = 7)]
        public String gtin { get; set; }

        [CsvColumn(Name = "ProdFamilyID", CanBeNull = false, FieldIndex = 8)]
        public String prodFamilyId { get; set; }

        [CsvColumn(Name = "ProdFamily", CanBeNull = false, FieldIndex = 9)]
        public String prodFamily { get; set; }

        [CsvColumn(Name = "ProdClassID", CanBeNull = false, FieldIndex = 10)]
        public String prodClassId { get; set; }

        [CsvColumn(Name = "ProdClass", CanBeNull = false, FieldIndex = 11)]
        public String prodClass { get; set; }

        [CsvColumn(Name = "ProdSubClassID", CanBeNull = false, FieldIndex = 12)]
        public String prodSubClassId { get; set; }

        [CsvColumn(Name = "ProdSubClass", CanBeNull = false, FieldIndex = 13)]
        public String prodSubClass { get; set; }

        /// <summary>
        /// ArticleCreationDate stays raw text, so no date format is checked while reading.
        /// </summary>
        [CsvColumn(Name = "ArticleCreationDate", CanBeNull = true, FieldIndex = 14)]
        public String articleCreationDate { get; set; }

        [CsvColumn(Name = "CNETavailable", CanBeNull = true, FieldIndex = 15)]
        public String cnetAvailable { get; set; }

        [CsvColumn(Name = "CNETid", CanBeNull = true, FieldIndex = 16)]
        public String cnetId { get; set; }

        /// <summary>
        /// ListPrice has no NumberStyle and is parsed with the attribute's default style, unlike
        /// the weight and dimension columns below, which accept only digits and a decimal point:
        /// "2.5" parses while "-2.5" or "1,200" fails.
        /// </summary>
        [CsvColumn(Name = "ListPrice", CanBeNull = true, FieldIndex = 17)]
        public decimal listPrice { get; set; }

        [CsvColumn(Name = "Weight", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 18)]
        public decimal weight { get; set; }

        [CsvColumn(Name = "Length", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 19)]
        public decimal length { get; set; }

        [CsvColumn(Name = "Width", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 20)]
        public decimal width { get; set; }

        /// <summary>
        /// Columns are found by the header text in Name, so this one is read only from a header
        /// spelled exactly "Heigth"; the property name takes no part in matching.
        /// </summary>
        [CsvColumn(Name = "Heigth", CanBeNull = true, NumberStyle = NumberStyles.AllowDecimalPoint, FieldIndex = 21)]
        public decimal height { get; set; }

        [CsvColumn(Name = "NoReturn", CanBeNull = true, FieldIndex = 22)]
        public String noReturn { get; set; }

        [CsvColumn(Name = "MayRequireAuthorization", CanBeNull = true, FieldIndex = 23)]
        public String mayRequireAuthorization { get; set; }

        [CsvColumn(Name = "EndUserInformation", CanBeNull = true, FieldIndex = 24)]
        public String endUserInformation { get; set; }

        [CsvColumn(Name = "FreightPolicyException", CanBeNull = true, FieldIndex = 25)]
        public String freightPolicyException { get; set; }

        [CsvColumn(Name = "MAT_GRP", CanBeNull = true, FieldIndex = 26)]
        public String mat_grp { get; set; }

        [CsvColumn(Name = "ProdHierDescr", CanBeNull = true, FieldIndex = 27)]
        public String prodHierDescr { get; set; }

        /// <summary>
        /// ProcessingError takes index 28, after all 27 feed columns.
        /// </summary>
        [CsvColumn(Name = "ProcessingError", CanBeNull = true, FieldIndex = 28)]
        public String processingError { get; set; }
    }
          
}
