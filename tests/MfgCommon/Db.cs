using System;
using System.Data.Odbc;

namespace Tests.MfgCommon
{
    /// <summary>the test database on this machine (MariaDB through ODBC, .ci/run creates it)</summary>
    static class Db
    {
        public static string ConnectionString =>
            Environment.GetEnvironmentVariable("MFGCOMMON_ODBC")
            ?? "Driver={MariaDB Unicode};Server=localhost;Database=mfgcommon;Uid=mfg;Pwd=mfg;InitStmt=SET sql_mode='MSSQL'";

        public static OdbcConnection Open() => new OdbcConnection(ConnectionString);

        /// <summary>runs statements on a fresh connection</summary>
        public static void Exec(params string[] sql)
        {
            using (var con = Open())
            {
                con.Open();
                foreach (string s in sql)
                    using (var cmd = new OdbcCommand(s, con)) cmd.ExecuteNonQuery();
            }
        }

        /// <summary>a table of parts: id, name (varchar 40), qty, active, created</summary>
        public static void CreateParts(string table)
        {
            Exec("DROP TABLE IF EXISTS " + table,
                 "CREATE TABLE " + table + " (id INT, name VARCHAR(40), qty DOUBLE, active BIT, created DATETIME)",
                 "INSERT INTO " + table + " VALUES (1, 'Šroub M6', 10, 1, '2024-01-05'), (2, 'Matice M6', 25, 0, '2024-02-10'), (3, 'Sroubek', 5, 1, '2024-03-15')");
        }
    }
}
