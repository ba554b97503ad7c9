namespace Calvino.EnterpriseLibrary
{
    public static class StringUtil
    {
        /// <summary>
        /// As GlobalMethods.FormatStringForDatabase: trimmed, and blank becomes null.
        /// </summary>
        public static string ToStringForDatabase(this string value)
        {
            return VaultIntegrationProcessor.GlobalMethods.FormatStringForDatabase(value);
        }

        /// <summary>
        /// Y/1 are true, as GlobalMethods.ReturnStringAsBoolean; null or anything else is false.
        /// </summary>
        public static bool ToBoolean(this string value)
        {
            return value != null && VaultIntegrationProcessor.GlobalMethods.ReturnStringAsBoolean(value.Trim(), false);
        }

        /// <summary>
        /// A field for a delimited file: null becomes empty, and a value holding a tab, comma,
        /// quote or line break is quoted with its quotes doubled.
        /// </summary>
        public static string ToStringForCsvFile(this string value)
        {
            if (value == null) return string.Empty;
            if (value.IndexOfAny(new[] { '\t', ',', '"', '\r', '\n' }) < 0) return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
