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
                        if (props[i] == null || reader.IsDBNull(i)) continue;
                        Type type = Nullable.GetUnderlyingType(props[i].PropertyType) ?? props[i].PropertyType;
                        object value = reader.GetValue(i);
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
}
