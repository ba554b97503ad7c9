/*
 * Reads a headerless comma-separated Ingram Micro availability row by position and exposes cleaned
 * values: the vendor SKU with surrounding whitespace removed, and a quantity that is never
 * negative. The raw properties keep exactly what the file held.
 */
using System;
using System.Globalization;
using LINQtoCSV;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions {
    internal class CsvIngramMicroAvailabilityFile {
        #region Known CSV file fields

        [CsvColumn(Name = "VendorSku", CanBeNull = false, FieldIndex = 1)]
        public string vendorSku { get; set; }

        /// <summary>
        /// NumberStyles.Integer allows a sign and surrounding spaces, so a negative quantity
        /// parses and is clamped below; a decimal point makes the row fail to parse.
        /// </summary>
        [CsvColumn(Name = "QtyAvailable", CanBeNull = false, NumberStyle = NumberStyles.Integer, FieldIndex = 2)]
        public int qtyAvailable { get; set; }

        /// <summary>
        /// eta stays as free text and may be empty.
        /// </summary>
        [CsvColumn(Name = "eta", CanBeNull = true, FieldIndex = 3)]
        public string eta { get; set; }

        [CsvColumn(Name = "PROCESSING-ERROR", CanBeNull = true, FieldIndex = 4)]
        public string ProcessingError { get; set; }

        #endregion

        #region CSV conversion

        /// <summary>
        /// Trim is called on vendorSku directly, so this relies on the required field being filled;
        /// " SKU123 " becomes "SKU123".
        /// </summary>
        public string ProductVendorSku {
            get { return vendorSku.Trim(); }
        }

        /// <summary>
        /// Zero and negative stock both report 0: -4 gives 0, and 15 gives 15.
        /// </summary>
        public int ProductQtyAvailable {
            get {
                if (qtyAvailable > 0) {
                    return qtyAvailable;
                }
                return 0;
            }
        }

        #endregion

        #region File description

        public static CsvFileDescription FileDescription {
            get {
                return new CsvFileDescription {
                    SeparatorChar = ',',
                    FirstLineHasColumnNames = false,
                    EnforceCsvColumnAttribute = true,
                    MaximumNbrExceptions = -1
                };
            }
        }

        #endregion
    }
}
