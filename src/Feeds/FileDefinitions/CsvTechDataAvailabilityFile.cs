/*
 * Describes the tab-separated TechData availability feed for LINQtoCSV: FileDescription sets the
 * reading options and each CsvColumn property takes one column. The first line is a header, so
 * columns are matched by their Name text rather than by FieldIndex position.
 */
using System;
using LINQtoCSV;
using System.Data.SqlClient;
using VaultIntegrationProcessor;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions
{
    class CsvTechDataAvailabilityFile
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
        /// Matnr, ManufPartNo and Qty are CanBeNull false, so an empty value in any of them is
        /// reported as an error.
        /// </summary>
        [CsvColumn(Name = "Matnr", CanBeNull = false, FieldIndex = 1)]
        public String matnr { get; set; }

        [CsvColumn(Name = "ManufPartNo", CanBeNull = false, FieldIndex = 2)]
        public String manufPartNo { get; set; }

        [CsvColumn(Name = "GTIN", CanBeNull = true, FieldIndex = 3)]
        public String gtin { get; set; }

        [CsvColumn(Name = "Qty", CanBeNull = false, FieldIndex = 4)]
        public int qty { get; set; }

        [CsvColumn(Name = "VSIqty", CanBeNull = true, FieldIndex = 5)]
        public int vsiQty{ get; set; }

        [CsvColumn(Name = "ProcessingError", CanBeNull = true, FieldIndex = 6)]
        public String processingError { get; set; }
    }          
}
