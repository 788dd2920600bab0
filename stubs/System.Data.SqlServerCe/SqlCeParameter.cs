// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which no package registry serves:
// a named value that SqlCeCommand hands on to Microsoft.Data.Sqlite.
namespace System.Data.SqlServerCe
{
    public class SqlCeParameter
    {
        public SqlCeParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }
}
