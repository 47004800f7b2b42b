/*
 * Builds an empty DataTable whose columns mirror a list of SQL stored-procedure parameters. Each
 * SqlParameterMapping wraps one SqlParameter plus an optional property name, and exposes the
 * column name, type and size read from that parameter. CreateDataTableFromSqlParameterMappings
 * walks the list in order and adds one column per mapping. The class is marked obsolete with error
 * set to true, so any code that references it fails to compile.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace RaldeRio.MfgCommon
{
    [Obsolete("nepoužito/netestováno", true)]
    public class Mapping
    {
        /// <summary>
        /// Vytvoři datovou tabulku z namapovaných parametrů
        /// (kvůli možnosti jejich data-bindingu na CAD objekt s namapovanými properties)
        /// </summary>
        /// <param name="sqlParmMappings"></param>
        /// <returns></returns>
        public static DataTable CreateDataTableFromSqlParameterMappings(List<SqlParameterMapping> sqlParmMappings)
        {
            DataTable dt = new DataTable("SqlStoredProcedureMappableTable");
            DataColumn dc;
            foreach (var item in sqlParmMappings)
            {
                // The DbType name with the System namespace gives the column type (for example
                // System.Int32); names with no such type (AnsiString, ...) keep the default string type.
                dc = new DataColumn(item.DataTableColumnName, Type.GetType("System." + item.DataTableColumnDbType.ToString()) ?? typeof(string));
                // Only string-like types get a MaxLength from the parameter Size; other columns
                // keep the default of -1, meaning no limit.
                switch (item.DataTableColumnDbType)
                {
                    case DbType.String:
                    case DbType.AnsiString:
                    case DbType.StringFixedLength:
                    case DbType.AnsiStringFixedLength:
                        dc.MaxLength = item.DataTableColumnSize;
                        break;
                    default:
                        break;
                }
                // Two mappings that give the same column name make Columns.Add throw
                // DuplicateNameException.
                dt.Columns.Add(dc);
            }
            return dt;
        }

        public class SqlParameterMapping
        {
            private SqlParameter _sqlParameter = null;
            private string _cadPropName = null;

            public SqlParameterMapping(SqlParameter sqlParameter, string cadPropName)
            {
                // Rejecting null here lets every derived property read the parameter without a
                // null check; cadPropName may be null and then means the parameter is not mapped.
                if (null == sqlParameter)
                    throw new Exception("hodnotu null nelze použít jako SqlParameter");
                this._sqlParameter = sqlParameter;
                this._cadPropName = cadPropName;
            }

            /// <summary>
            /// SQL stored procedure parameter
            /// </summary>
            public SqlParameter SqlStoredProcParam
            {
                get
                {
                    return _sqlParameter;
                }
            }

            public DbType DataTableColumnDbType { get { return _sqlParameter.DbType; } }
            public string DataTableColumnName { get { return _sqlParameter.ParameterName.Substring(1); } }
            public int DataTableColumnSize { get { return _sqlParameter.Size; } }
            public bool IsNullable { get { return _sqlParameter.IsNullable; } }
            public bool IsMappedToCadProperty { get { return _cadPropName != null; } }
            public string CadPropertyName { get { return _cadPropName; } }
        }
    }
}
