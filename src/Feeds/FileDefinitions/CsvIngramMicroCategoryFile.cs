/*
 * Reads a headerless comma-separated Ingram Micro category row and turns its three level codes
 * into one category code and a level. Each level code is trimmed, and a "*" or blank value is
 * dropped. The three results are concatenated, and the length of that string decides the level.
 * Because there is no header line, the Name values are not matched against the file, and fields
 * bind by FieldIndex.
 */
using System;
using LINQtoCSV;

namespace VaultIntegrationProcessor.Feeds.FileDefinitions {
    /// <summary>
    /// Ingram Micro category file record.
    /// </summary>
    internal class CsvIngramMicroCategoryFile {
        #region Known CSV file fields

        [CsvColumn(Name = "CategoryName", CanBeNull = false, FieldIndex = 1)]
        public string categoryName { get; set; }

        [CsvColumn(Name = "FirtLevelCode", CanBeNull = false, FieldIndex = 2)]
        public string firstLevelCode { get; set; }

        [CsvColumn(Name = "SecondLevelCode", CanBeNull = false, FieldIndex = 3)]
        public string secondLevelCode { get; set; }

        [CsvColumn(Name = "ThirdLevelCode", CanBeNull = false, FieldIndex = 4)]
        public string thirdLevelCode { get; set; }

        [CsvColumn(Name = "ProcessingError", CanBeNull = true, FieldIndex = 5)]
        public string ProcessingError { get; set; }

        #endregion

        #region Auxiliary definitions

        /// <summary>
        /// Returned by ProductCategoryLevel; Unknown covers combined codes of length 0, 1 or 3.
        /// </summary>
        public enum CategoryLevel {
            Unknown = 0,
            First = 1,
            Second = 2,
            Third = 3
        }

        #endregion

        #region Auxiliary funtions

        /// <summary>
        /// This cleanup is shared by all three level getters: trim, then turn "*" or an all-blank
        /// code into an empty string so it adds nothing to the combined code. For example, " 10 "
        /// becomes "10" and " * " becomes "".
        /// </summary>
        private string FirstLevelCode {
            get {
                if (firstLevelCode.Trim() == "*" || firstLevelCode.Trim() == string.Empty) {
                    return string.Empty;
                }
                return firstLevelCode.Trim();
            }
        }

        private string SecondLevelCode {
            get {
                if (secondLevelCode.Trim() == "*" || secondLevelCode.Trim() == string.Empty) {
                    return string.Empty;
                }
                return secondLevelCode.Trim();
            }
        }

        private string ThirdLevelCode {
            get {
                if (thirdLevelCode.Trim() == "*" || thirdLevelCode.Trim() == string.Empty) {
                    return string.Empty;
                }
                return thirdLevelCode.Trim();
            }
        }

        #endregion

        #region CSV conversion

        /// <summary>
        /// Concatenates the cleaned levels: "10", "*", "" gives "10"; "10", "05", "*" gives "1005";
        /// and "10", "05", "12" gives "100512". A dropped middle level still shortens the code, so
        /// "10", "*", "12" yields "1012".
        /// </summary>
        public string ProductCategoryCode {
            get { return FirstLevelCode + SecondLevelCode + ThirdLevelCode; }
        }


        /// <summary>
        /// A whitespace-only name comes back as null rather than empty. Trim runs on categoryName
        /// directly, so the field must not be null.
        /// </summary>
        public string ProductCategoryDescription {
            get {
                if (string.IsNullOrEmpty(categoryName.Trim())) {
                    return null;
                }
                return categoryName.Trim();
            }
        }

        /// <summary>
        /// The three Is...LevelCode checks test exact lengths 2, 4 and 6, so a combined code of
        /// length 5 or 8 matches none of them.
        /// </summary>
        public bool IsFirstLevelCode {
            get {
                if ((FirstLevelCode + SecondLevelCode + ThirdLevelCode).Length == 2) {
                    return true;
                }
                return false;
            }
        }

        public bool IsSecondLevelCode {
            get {
                if ((FirstLevelCode + SecondLevelCode + ThirdLevelCode).Length == 4) {
                    return true;
                }
                return false;
            }
        }

        public bool IsThirdLevelCode {
            get {
                if ((FirstLevelCode + SecondLevelCode + ThirdLevelCode).Length == 6) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Unlike IsThirdLevelCode, any length above 4 counts as Third here: "10051" (length 5)
        /// returns Third, while a length of 3 returns Unknown.
        /// </summary>
        public CategoryLevel ProductCategoryLevel {
            get {
                if ((FirstLevelCode + SecondLevelCode + ThirdLevelCode).Length == 2) {
                    return CategoryLevel.First;
                }
                if ((FirstLevelCode + SecondLevelCode + ThirdLevelCode).Length == 4) {
                    return CategoryLevel.Second;
                }
                if ((FirstLevelCode + SecondLevelCode + ThirdLevelCode).Length > 4) {
                    return CategoryLevel.Third;
                }
                return CategoryLevel.Unknown;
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
