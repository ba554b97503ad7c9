/*
 * Runs SQL with positional parameters, maps result columns onto result-class properties by name,
 * and bulk-loads delimited files into staging tables. Command builds every command: it opens the
 * connection if needed, enlists the context's current transaction and binds arguments as @p0, @p1
 * and so on, so queries issued during BulkLoad run inside its transaction. ProcedureRow gives
 * result rows value equality over their public properties.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace VaultDbModel
{
    /// <summary>
    /// Runs the SQL that stands for the database's stored procedures: values go in as parameters
    /// @p0, @p1, ...; rows come back as the procedure's result class, columns matched by name.
    /// </summary>
    public partial class VaultDbContext
    {
        /// <summary>
        /// Properties are looked up once per query, by exact and case-sensitive column name. A
        /// column with no property is ignored, and a property with no column keeps its default.
        /// </summary>
        internal List<T> Query<T>(string sql, params object[] args) where T : new()
        {
            List<T> rows = new List<T>();
            using (DbCommand cmd = Command(sql, args))
            using (DbDataReader reader = cmd.ExecuteReader())
            {
                PropertyInfo[] props = new PropertyInfo[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                    props[i] = typeof(T).GetProperty(reader.GetName(i));
                while (reader.Read())
                {
                    T row = new T();
                    for (int i = 0; i < props.Length; i++)
                    {
                        // A NULL column leaves the property at its default, for example 0 for a
                        // non-nullable decimal.
                        if (props[i] == null || reader.IsDBNull(i)) continue;
                        Type type = Nullable.GetUnderlyingType(props[i].PropertyType) ?? props[i].PropertyType;
                        object value = reader.GetValue(i);
                        // Converts to the property's type, unwrapping Nullable, and parses a
                        // DateTime held as text. For example, a 64-bit integer 5 fills an int
                        // property with 5. A value that can't be converted throws.
                        props[i].SetValue(row, type == typeof(DateTime) && value is string ? DateTime.Parse((string)value) : Convert.ChangeType(value, type));
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        internal int Execute(string sql, params object[] args)
        {
            using (DbCommand cmd = Command(sql, args))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The work of a bulk-insert procedure: the delimited file replaces the rows of a staging
        /// table whose columns are the file's fields in order. Returns the rows loaded, or -1.
        /// </summary>
        internal int BulkLoad(string table, string path, char separator, bool skipHeader)
        {
            try
            {
                List<string> columns = new List<string>();
                // Gets the table's column names in declaration order; file fields map to them by
                // position.
                foreach (var c in Query<TableColumn>("SELECT name AS Name FROM pragma_table_info(@p0) ORDER BY cid", table))
                    columns.Add(c.Name);
                // Parameter numbers follow column positions: columns A, B, C give INSERT INTO T
                // (A, B, C) VALUES (@p0, @p1, @p2).
                string insert = "INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (" +
                    string.Join(", ", columns.ConvertAll(c => "@p" + columns.IndexOf(c))) + ")";
                int rows = 0;
                // With the bad-data and missing-field callbacks set to null, malformed quoting or
                // short lines don't throw. The given separator is used as is.
                var config = new CsvHelper.Configuration.CsvConfiguration(System.Globalization.CultureInfo.InvariantCulture)
                {
                    Delimiter = separator.ToString(), BadDataFound = null, MissingFieldFound = null, DetectDelimiter = false
                };
                using (var tx = Database.BeginTransaction())
                using (var reader = new System.IO.StreamReader(path))
                using (var parser = new CsvHelper.CsvParser(reader, config))
                {
                    // The delete runs inside the transaction, so the old rows go only when the
                    // whole file commits.
                    Execute("DELETE FROM " + table);
                    if (skipHeader) parser.Read();
                    while (parser.Read())
                    {
                        string[] fields = parser.Record;
                        // A blank line arrives as one empty field and is skipped rather than
                        // staged as an all-NULL row.
                        if (fields.Length == 1 && fields[0].Trim() == string.Empty) continue;
                        object[] values = new object[columns.Count];
                        for (int i = 0; i < values.Length; i++)
                            values[i] = i < fields.Length && fields[i].Trim() != string.Empty ? fields[i].Trim() : null;
                        Execute(insert, values);
                        rows++;
                    }
                    tx.Commit();
                }
                return rows;
            }
            catch (Exception)
            {
                // Any exception, including a missing file, yields -1. Commit comes after the last
                // insert, so a failure leaves the delete and the inserts uncommitted.
                return -1;
            }
        }

        private class TableColumn
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// Leaves the connection open once opened, so later commands reuse it and the transaction.
        /// </summary>
        private DbCommand Command(string sql, object[] args)
        {
            DbConnection cn = Database.Connection;
            if (cn.State != ConnectionState.Open) cn.Open();
            DbCommand cmd = cn.CreateCommand();
            cmd.CommandText = sql;
            if (Database.CurrentTransaction != null) cmd.Transaction = Database.CurrentTransaction.UnderlyingTransaction;
            for (int i = 0; i < args.Length; i++)
            {
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = "@p" + i;
                p.Value = args[i] ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }
    }

    /// <summary>
    /// A row of an update procedure's result. Rows are equal when all their columns are, so the
    /// feeds' Distinct drops a row that a repeated file line gave twice.
    /// </summary>
    public abstract class ProcedureRow
    {
        /// <summary>
        /// Compares every public property, inherited ones included, with object.Equals; rows of
        /// different result classes are never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != GetType()) return false;
            foreach (PropertyInfo prop in GetType().GetProperties())
                if (!object.Equals(prop.GetValue(this), prop.GetValue(obj))) return false;
            return true;
        }

        public override int GetHashCode()
        {
            // Combines the same property values, with null as 0, so equal rows get equal hashes.
            // Two properties hashing to 2 and 3 give (17 * 31 + 2) * 31 + 3 = 16402.
            int hash = 17;
            foreach (PropertyInfo prop in GetType().GetProperties())
                hash = hash * 31 + (prop.GetValue(this)?.GetHashCode() ?? 0);
            return hash;
        }
    }
}
