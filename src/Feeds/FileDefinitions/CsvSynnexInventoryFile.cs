/*
 * Maps a tilde-separated inventory file with no header row for LINQtoCSV, one instance per line,
 * and supplies its CsvFileDescription. Every column is optional and held as a string, including
 * quantities, prices and dates. The library therefore does no numeric conversion, and any parsing
 * falls to the code that reads these objects. Columns are matched purely by FieldIndex, so the
 * indexes must mirror the file's layout.
 */
using LINQtoCSV;
using VaultIntegrationProcessor.Feeds.Processors;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions
{
    internal class CsvSynnexInventoryFile
    {
        /// <summary>
        /// Even the SKU may be empty, so rows with a blank SKU still load.
        /// </summary>
        [CsvColumn(Name = "VendorSku", CanBeNull = true, FieldIndex = 1)]
        public string vendorSku { get; set; }

        [CsvColumn(Name = "QtyOnHand", CanBeNull = true, FieldIndex = 2)]
        public string qtyOnHand { get; set; }

        [CsvColumn(Name = "QtyOnOrder", CanBeNull = true, FieldIndex = 3)]
        public string qtyOnOrder { get; set; }

        /// <summary>
        /// Warehouses 1 to 9 take indexes 4 to 12. The sequence resumes at warehouse 10 after the
        /// two manufacturer columns.
        /// </summary>
        [CsvColumn(Name = "WarehouseQtyOnAvail1", CanBeNull = true, FieldIndex = 4)]
        public string warehouseQtyOnAvail1 { get; set; }

        [CsvColumn(Name = "WarehouseQtyOnAvail2", CanBeNull = true, FieldIndex = 5)]
        public string warehouseQtyOnAvail2 { get; set; }

        [CsvColumn(Name = "WarehouseQtyOnAvail3", CanBeNull = true, FieldIndex = 6)]
        public string warehouseQtyOnAvail3 { get; set; }

        [CsvColumn(Name = "WarehouseQtyOnAvail4", CanBeNull = true, FieldIndex = 7)]
        public string warehouseQtyOnAvail4 { get; set; }

        [CsvColumn(Name = "WarehouseQtyOnAvail5", CanBeNull = true, FieldIndex = 8)]
        public string warehouseQtyOnAvail5 { get; set; }

        [CsvColumn(Name = "WarehouseQtyOnAvail6", CanBeNull = true, FieldIndex = 9)]
        public string warehouseQtyOnAvail6 { get; set; }

        [CsvColumn(Name = "WarehouseQtyOnAvail7", CanBeNull = true, FieldIndex = 10)]
        public string warehouseQtyOnAvail7 { get; set; }

        [CsvColumn(Name = "WarehouseQtyOnAvail8", CanBeNull = true, FieldIndex = 11)]
        public string warehouseQtyOnAvail8 { get; set; }

        [CsvColumn(Name = "WarehouseQtyOnAvail9", CanBeNull = true, FieldIndex = 12)]
        public string warehouseQtyOnAvail9 { get; set; }

        /// <summary>
        /// Positions 13 and 14 sit between warehouse 9 and warehouse 10. Changing them would shift
        /// which value lands in each later property.
        /// </summary>
        [CsvColumn(Name = "MfgPartNo", CanBeNull = true, FieldIndex = 13)]
        public string mfgPartNo { get; set; }

        [CsvColumn(Name = "MfgName", CanBeNull = true, FieldIndex = 14)]
        public string mfgName { get; set; }

        /// <summary>
        /// Warehouses 10 to 14 occupy indexes 15 to 19.
        /// </summary>
        [CsvColumn(Name = "WarehouseQtyOnAvail10", CanBeNull = true, FieldIndex = 15)]
        public string warehouseQtyOnAvail10 { get; set; }

        [CsvColumn(Name = "WarehouseQtyOnAvail11", CanBeNull = true, FieldIndex = 16)]
        public string warehouseQtyOnAvail11 { get; set; }

        [CsvColumn(Name = "WarehouseQtyOnAvail12", CanBeNull = true, FieldIndex = 17)]
        public string warehouseQtyOnAvail12 { get; set; }

        [CsvColumn(Name = "WarehouseQtyOnAvail13", CanBeNull = true, FieldIndex = 18)]
        public string warehouseQtyOnAvail13 { get; set; }

        [CsvColumn(Name = "WarehouseQtyOnAvail14", CanBeNull = true, FieldIndex = 19)]
        public string warehouseQtyOnAvail14 { get; set; }

        [CsvColumn(Name = "UnspscCode", CanBeNull = true, FieldIndex = 20)]
        public string unspscCode { get; set; }

        [CsvColumn(Name = "ShortDescription", CanBeNull = true, FieldIndex = 21)]
        public string shortDescription { get; set; }

        /// <summary>
        /// Kept as text, so a value such as "12.99" is not converted to a number here.
        /// </summary>
        [CsvColumn(Name = "Msrp", CanBeNull = true, FieldIndex = 22)]
        public string msrp { get; set; }

        [CsvColumn(Name = "QtyAllocated", CanBeNull = true, FieldIndex = 23)]
        public string qtyAllocated { get; set; }

        /// <summary>
        /// Without a header row, the Name is not compared with the file when reading. Only
        /// FieldIndex 24 places this column.
        /// </summary>
        [CsvColumn(Name = "EtaDtae", CanBeNull = true, FieldIndex = 24)]
        public string etaDate { get; set; }
      
        [CsvColumn(Name = "FileQualifier", CanBeNull = true, FieldIndex = 25)]
        public string fileQualifier { get; set; }

        /// <summary>
        /// The separator is '~' rather than a comma. FirstLineHasColumnNames = false makes the
        /// first line data, and -1 removes the limit on collected errors. A new description is
        /// built on every call.
        /// </summary>
        public static CsvFileDescription FileDescription
        {
            get
            {
                return new CsvFileDescription
                {
                    SeparatorChar = '~',
                    FirstLineHasColumnNames = false,
                    EnforceCsvColumnAttribute = true,
                    MaximumNbrExceptions = -1
                };
            }
        }
    }

   
}
