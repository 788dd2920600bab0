// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which no package registry serves:
// runs the SQL as given through Microsoft.Data.Sqlite; values come back in SQL CE's types (see SqlCeDataReader).
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Each Execute call builds a new Sqlite command from the stored text and parameters;
    /// ExecuteScalar maps the first column through SqlCeDataReader.GetValue and returns null when
    /// no row comes back.
    /// </summary>
    public class SqlCeCommand : IDisposable
    {
        readonly string commandText;
        readonly SqlCeConnection connection;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            this.commandText = commandText;
            this.connection = connection;
            Parameters = new List<SqlCeParameter>();
        }

        public List<SqlCeParameter> Parameters { get; private set; }

        SqliteCommand Create()
        {
            var command = connection.Connection.CreateCommand();
            command.CommandText = commandText;
            foreach (var p in Parameters)
                command.Parameters.AddWithValue(p.ParameterName, p.Value);
            return command;
        }

        public int ExecuteNonQuery()
        {
            using (var command = Create())
                return command.ExecuteNonQuery();
        }

        public SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(Create().ExecuteReader(CommandBehavior.Default));
        }

        public object ExecuteScalar()
        {
            using (var command = Create())
            using (var reader = command.ExecuteReader())
                return reader.Read() ? SqlCeDataReader.GetValue(reader, 0) : null;
        }

        public void Dispose()
        {
        }
    }
}
