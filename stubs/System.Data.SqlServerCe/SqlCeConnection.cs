// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which no package registry serves:
// the connection hands the work on to Microsoft.Data.Sqlite and supplies the SQL CE functions the client's SQL uses.
using System;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : IDisposable
    {
        internal readonly SqliteConnection Connection;

        public SqlCeConnection(string connectionString)
        {
            Connection = new SqliteConnection(connectionString);
        }

        public void Open()
        {
            Connection.Open();
            // SQL CE's getdate(): the local date and time, stored as Microsoft.Data.Sqlite stores a DateTime
            Connection.CreateFunction("getdate", () => DateTime.Now);
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }
}
