using System;
using System.Data.SqlServerCe;

namespace Torridex.Client
{
    /// <summary>
    /// A named value for the local database; a null value is stored as NULL.
    /// </summary>
    public class SqlParameterEx : SqlCeParameter
    {
        public SqlParameterEx(string name, object value)
            : base(name, value ?? DBNull.Value)
        {
        }
    }
}
