// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which no package registry serves:
// reads Microsoft.Data.Sqlite rows; a column declared datetime/int/bit comes back as DateTime/Int32/Boolean, as from SQL CE.
using System;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Passes the typed getters straight to the Sqlite reader; GetValue returns DBNull for a null
    /// column and otherwise picks the returned type from the column's declared type name.
    /// </summary>
    public class SqlCeDataReader
    {
        readonly SqliteDataReader reader;

        internal SqlCeDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public bool Read()
        {
            return reader.Read();
        }

        public int GetOrdinal(string name)
        {
            return reader.GetOrdinal(name);
        }

        public int GetInt32(int ordinal)
        {
            return reader.GetInt32(ordinal);
        }

        public string GetString(int ordinal)
        {
            return reader.GetString(ordinal);
        }

        public DateTime GetDateTime(int ordinal)
        {
            return reader.GetDateTime(ordinal);
        }

        internal static object GetValue(SqliteDataReader reader, int ordinal)
        {
            if (reader.IsDBNull(ordinal))
                return DBNull.Value;
            switch (reader.GetDataTypeName(ordinal).ToLowerInvariant())
            {
                case "datetime": return reader.GetDateTime(ordinal);
                case "int": return reader.GetInt32(ordinal);
                case "bit": return reader.GetBoolean(ordinal);
                default: return reader.GetValue(ordinal);
            }
        }
    }
}
