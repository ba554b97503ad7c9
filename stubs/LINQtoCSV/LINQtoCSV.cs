// Stand-in for the LINQtoCSV library, which no package registry serves: only the members the program
// calls, reading and writing delimited files through CsvHelper's parser.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using CsvHelper;
using CsvHelper.Configuration;

namespace LINQtoCSV
{
    public class CsvFileDescription
    {
        public char SeparatorChar { get; set; } = ',';
        public bool FirstLineHasColumnNames { get; set; } = true;
        /// <summary>
        /// This stub never reads this setting: only properties marked CsvColumn are mapped. In
        /// LINQtoCSV, a false value also maps public fields and properties that have no CsvColumn
        /// attribute.
        /// </summary>
        public bool EnforceCsvColumnAttribute { get; set; }
        public int MaximumNbrExceptions { get; set; } = 100;
        public bool QuoteAllFields { get; set; }
        public bool DetectEncodingFromByteOrderMarks { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class CsvColumnAttribute : Attribute
    {
        public string Name { get; set; }
        public int FieldIndex { get; set; } = int.MaxValue;
        public bool CanBeNull { get; set; } = true;
        public NumberStyles NumberStyle { get; set; } = NumberStyles.Any;
    }

    /// <summary>
    /// The field errors of one read, raised together once the file has been read.
    /// </summary>
    public class AggregatedException : Exception
    {
        public AggregatedException(string typeName, string fileName, List<Exception> errors)
            : base("There were " + errors.Count + " errors reading " + fileName + " as " + typeName + ".")
        {
            Data["TypeName"] = typeName;
            Data["FileName"] = fileName;
            Data["InnerExceptionsList"] = errors;
        }
    }

    public class CsvContext
    {
        private class Column
        {
            public PropertyInfo Property;
            public CsvColumnAttribute Attribute;
        }

        private static List<Column> Columns(Type t)
        {
            return t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Select(p => new Column { Property = p, Attribute = p.GetCustomAttribute<CsvColumnAttribute>() })
                .Where(c => c.Attribute != null && c.Property.CanWrite)
                .OrderBy(c => c.Attribute.FieldIndex)
                .ToList();
        }

        private static string ColumnName(Column c)
        {
            return c.Attribute.Name ?? c.Property.Name;
        }

        /// <summary>
        /// Reads the file lazily, again on each enumeration; bad fields are collected and raised as
        /// one AggregatedException after the last record.
        /// </summary>
        public IEnumerable<T> Read<T>(string fileName, CsvFileDescription d) where T : class, new()
        {
            List<Column> columns = Columns(typeof(T));
            List<Exception> errors = new List<Exception>();
            var config = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = d.SeparatorChar.ToString(),
                BadDataFound = null,
                DetectDelimiter = false
            };
            using (var reader = new StreamReader(fileName, Encoding.UTF8, d.DetectEncodingFromByteOrderMarks))
            using (var parser = new CsvParser(reader, config))
            {
                Column[] byPosition = columns.ToArray();
                if (d.FirstLineHasColumnNames && parser.Read())
                {
                    // A name that appears twice goes to the next column of that name.
                    List<Column> unused = new List<Column>(columns);
                    byPosition = parser.Record.Select(h =>
                    {
                        // In this stub, a header name that matches no column leaves a null entry,
                        // and that field is skipped. LINQtoCSV instead raises an error for a name
                        // that the type does not have.
                        Column c = unused.FirstOrDefault(u => string.Equals(ColumnName(u).Trim(), h.Trim(), StringComparison.OrdinalIgnoreCase));
                        unused.Remove(c);
                        return c;
                    }).ToArray();
                }
                while (parser.Read())
                {
                    string[] fields = parser.Record;
                    T item = new T();
                    for (int i = 0; i < fields.Length && i < byPosition.Length; i++)
                    {
                        Column c = byPosition[i];
                        if (c == null) continue;
                        try
                        {
                            SetValue(item, c, fields[i]);
                        }
                        catch (Exception ex)
                        {
                            errors.Add(new FormatException("Line " + parser.Row + ", field " + ColumnName(c) + ": " + ex.Message, ex));
                            if (d.MaximumNbrExceptions != -1 && errors.Count >= d.MaximumNbrExceptions)
                                throw new AggregatedException(typeof(T).ToString(), fileName, errors);
                        }
                    }
                    yield return item;
                }
            }
            if (errors.Count > 0)
                throw new AggregatedException(typeof(T).ToString(), fileName, errors);
        }

        private static void SetValue(object item, Column c, string value)
        {
            Type type = Nullable.GetUnderlyingType(c.Property.PropertyType) ?? c.Property.PropertyType;
            if (string.IsNullOrWhiteSpace(value))
            {
                if (!c.Attribute.CanBeNull)
                    throw new FormatException("a value is required");
                return;
            }
            object v;
            if (type == typeof(string)) v = value;
            else if (type == typeof(int)) v = int.Parse(value.Trim(), c.Attribute.NumberStyle == NumberStyles.Any ? NumberStyles.Integer : c.Attribute.NumberStyle, CultureInfo.InvariantCulture);
            else if (type == typeof(decimal)) v = decimal.Parse(value.Trim(), c.Attribute.NumberStyle | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
            else if (type == typeof(float)) v = float.Parse(value.Trim(), c.Attribute.NumberStyle | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
            else v = Convert.ChangeType(value.Trim(), type, CultureInfo.InvariantCulture);
            c.Property.SetValue(item, v);
        }

        /// <summary>
        /// Writes the records in FieldIndex order, with a header line when the description asks
        /// for one, overwriting the file.
        /// </summary>
        public void Write<T>(IEnumerable<T> values, string fileName, CsvFileDescription d)
        {
            List<Column> columns = Columns(typeof(T));
            string sep = d.SeparatorChar.ToString();
            using (var writer = new StreamWriter(fileName, false))
            {
                if (d.FirstLineHasColumnNames)
                    writer.WriteLine(string.Join(sep, columns.Select(c => Quote(ColumnName(c), d))));
                foreach (T value in values)
                    writer.WriteLine(string.Join(sep, columns.Select(c => Quote(Format(c.Property.GetValue(value)), d))));
            }
        }

        private static string Format(object value)
        {
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string Quote(string value, CsvFileDescription d)
        {
            bool needs = d.QuoteAllFields || value.IndexOf(d.SeparatorChar) >= 0 || value.Contains("\"") || value.Contains("\n");
            return needs ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }
    }
}
