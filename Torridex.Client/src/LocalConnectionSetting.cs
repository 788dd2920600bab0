/*
 * Hands out connections to a local SQL Server Compact database file, creating its folder and
 * running the embedded LocalDatabase.sql script on the first request. Chat tables are created on
 * demand through CreateChatTable. Both creation paths share one lock and the Execute helper, which
 * runs a script statement by statement on its own short-lived connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;

namespace Torridex.Client
{
    /// <summary>
    /// 本地数据库连接设置: the database file in the client's local data folder,
    /// created with its tables (LocalDatabase.sql) on first use.
    /// </summary>
    public partial class LocalConnectionSetting
    {
        readonly string dataSource;
        /// <summary>
        /// Set only after the schema script has run without throwing, so a failed first attempt is
        /// retried on the next call.
        /// </summary>
        bool created;
        /// <summary>
        /// Holds the names of chat tables created in this process, compared case-insensitively, and
        /// is also the lock object for both creation paths.
        /// </summary>
        readonly HashSet<string> chatTables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public LocalConnectionSetting(string dataSource)
        {
            this.dataSource = dataSource;
        }

        /// <summary>
        /// A new, closed connection to the local database.
        /// </summary>
        public SqlCeConnection getSqlCeConnection()
        {
            lock (chatTables)
            {
                if (!created)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dataSource)));
                    Execute(ReadSchema("LocalDatabase.sql"));
                    created = true;
                }
            }
            return new SqlCeConnection("Data Source=" + dataSource);
        }

        /// <summary>
        /// Creates the table CHAT&lt;account id&gt; the first time it is needed.
        /// </summary>
        internal void CreateChatTable(string table)
        {
            lock (chatTables)
            {
                if (chatTables.Contains(table))
                    return;
                // The table name goes to string.Format as argument 0 of the embedded script's
                // text.
                Execute(string.Format(ReadSchema("LocalDatabase.CHAT.sql"), table));
                chatTables.Add(table);
            }
        }

        void Execute(string script)
        {
            using (var cnn = new SqlCeConnection("Data Source=" + dataSource))
            {
                cnn.Open();
                // Empty pieces, such as the one after a final semicolon, are skipped by the check
                // below.
                foreach (var statement in script.Split(';'))
                {
                    if (statement.Trim().Length == 0)
                        continue;
                    using (var command = new SqlCeCommand(statement, cnn))
                        command.ExecuteNonQuery();
                }
            }
        }

        static string ReadSchema(string name)
        {
            using (var stream = typeof(LocalConnectionSetting).Assembly.GetManifestResourceStream(name))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }
}
