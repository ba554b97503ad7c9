/*
 * Maps a manufacturer name to an Etilize manufacturer ID and offers two LINQtoCSV descriptions.
 * One is comma-separated with a header, for reading, and the other is tab-separated and
 * headerless, for exporting.
 */
using LINQtoCSV;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions {
    /// <summary>
    /// Etilize manufacturer name xref record.
    /// </summary>
    internal class CsvEtilizeMfgNameXrefFile {
        #region Known CSV file fields

        [CsvColumn(Name = "Mfg name", CanBeNull = false, FieldIndex = 1)]
        public string mfgName { get; set; }

        /// <summary>
        /// The ID is optional, and an empty field leaves etilizeMfgId at 0.
        /// </summary>
        [CsvColumn(Name = "Et_mfg_ID", CanBeNull = true, FieldIndex = 2)]
        public int etilizeMfgId { get; set; }

        #endregion

        #region File description

        public static CsvFileDescription FileDescription {
            get {
                return new CsvFileDescription {
                    SeparatorChar = ',',
                    FirstLineHasColumnNames = true,
                    EnforceCsvColumnAttribute = true,
                    MaximumNbrExceptions = -1,
                    QuoteAllFields = true
                };
            }
        }

        #endregion

        #region File description for exporting

        /// <summary>
        /// Export writes each row as name, tab, ID in FieldIndex order, with no header and no
        /// quotes. DetectEncodingFromByteOrderMarks only matters if this description is used to
        /// read a file back.
        /// </summary>
        public static CsvFileDescription FileDescriptionExport {
            get {
                return new CsvFileDescription {
                    SeparatorChar = '\t',
                    FirstLineHasColumnNames = false,
                    EnforceCsvColumnAttribute = true,
                    MaximumNbrExceptions = -1,
                    QuoteAllFields = false,
                    DetectEncodingFromByteOrderMarks = true
                };
            }
        }

        #endregion
    }
}
