using System;
using System.Data.SqlServerCe;
using System.Linq;
using System.Text.RegularExpressions;

namespace Torridex.Client
{
    /// <summary>
    /// 本地数据库访问: one open connection to the local database for the life of the object.
    /// Tables, columns and the key column "Id" come from the client's code; values go in as parameters.
    /// </summary>
    public class DataAccessEmbeddedDB : IDisposable
    {
        readonly SqlCeConnection cnn;

        public DataAccessEmbeddedDB()
        {
            cnn = Manager.local_connection_setting.getSqlCeConnection();
            cnn.Open();
        }

        SqlCeCommand Command(string sql, SqlParameterEx[] parameters)
        {
            var command = new SqlCeCommand(sql, cnn);
            command.Parameters.AddRange(parameters);
            return command;
        }

        /// <summary>
        /// Runs an INSERT, UPDATE or DELETE; returns the number of rows it touched.
        /// </summary>
        public int Insert(string sql, params SqlParameterEx[] parameters)
        {
            using (var command = Command(sql, parameters))
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// The first column of the first row, or null when there is no row.
        /// </summary>
        public object GetData(string sql, params SqlParameterEx[] parameters)
        {
            using (var command = Command(sql, parameters))
                return command.ExecuteScalar();
        }

        /// <summary>
        /// The highest message number among the table's rows whose keyColumn is keyValue and whose column
        /// named by the parameter (e.g. @createTime) holds its value; 0 when there is none.
        /// </summary>
        public int GetMax(string keyColumn, object keyValue, string table, SqlParameterEx parameter)
        {
            if (Regex.IsMatch(table, @"^CHAT\d+$", RegexOptions.IgnoreCase))
                Manager.local_connection_setting.CreateChatTable(table);
            var max = GetData(string.Format("SELECT MAX(number) FROM {0} WHERE {1} = @keyValue AND {2} = {3}",
                    table, keyColumn, parameter.ParameterName.TrimStart('@'), parameter.ParameterName),
                new SqlParameterEx("@keyValue", keyValue), parameter);
            return max is DBNull ? 0 : Convert.ToInt32(max);
        }

        /// <summary>
        /// Deletes the table's row whose Id is id.
        /// </summary>
        public int Delete(string table, object id)
        {
            return Insert(string.Format("DELETE FROM {0} WHERE Id = @Id", table), new SqlParameterEx("@Id", id));
        }

        /// <summary>
        /// Updates the table's row whose Id is id with the parameters (each names its column), or inserts it.
        /// </summary>
        public int InsertOrUpdate(string table, object id, params SqlParameterEx[] parameters)
        {
            var values = parameters.Where(p => !p.ParameterName.Equals("@Id", StringComparison.OrdinalIgnoreCase)).ToList();
            var columns = values.Select(p => p.ParameterName.TrimStart('@')).ToList();
            var all = values.Concat(new[] { new SqlParameterEx("@Id", id) }).ToArray();
            var updated = Insert(string.Format("UPDATE {0} SET {1} WHERE Id = @Id",
                table, string.Join(", ", columns.Select(c => c + " = @" + c))), all);
            if (updated > 0)
                return updated;
            return Insert(string.Format("INSERT INTO {0} (Id, {1}) VALUES (@Id, {2})",
                table, string.Join(", ", columns), string.Join(", ", columns.Select(c => "@" + c))), all);
        }

        public void Dispose()
        {
            cnn.Dispose();
        }
    }
}
