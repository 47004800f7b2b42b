/*
 * Tests DbData's database helpers on both their success and failure paths: reading into tables and
 * combo boxes, formatting values as SQL literals, inserting rows, reading column lengths and
 * colouring grid rows. Most calls report failure as a false result with a non-empty out error and
 * null outputs, not as an exception; only a connection type with no branch throws. The SQL Server
 * calls are checked only for failure, through a connection string that cannot connect. Non-ASCII
 * names and quotes in the data check that text survives each round trip unchanged.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RaldeRio.MfgCommon;
using RaldeRio.MfgCommon.Forms;
using Xunit;

namespace Tests.MfgCommon
{
    public class DbDataTests
    {
        /// <summary>
        /// Connect Timeout=2 limits each connection attempt to about two seconds, and every test
        /// that uses this string expects the call to return false.
        /// </summary>
        const string NoSqlServer = "Server=localhost,1;Database=x;User Id=u;Password=p;Connect Timeout=2";

        [Fact]
        public void GetDataTable_ReadsThroughOdbc_AndReportsErrors()
        {
            Db.CreateParts("dd_parts");
            Assert.True(DbData.GetDataTable(Db.Open(), "SELECT id, name FROM dd_parts ORDER BY id", out DataTable table, out string err));
            Assert.Equal("", err);
            // The names must come back in id order with the non-ASCII Š intact.
            Assert.Equal(new[] { "Šroub M6", "Matice M6", "Sroubek" }, table.Rows.Cast<DataRow>().Select(r => (string)r["name"]));

            // A failing query gives false, a null table and a non-empty error rather than an
            // exception.
            Assert.False(DbData.GetDataTable(Db.Open(), "SELECT nothing FROM dd_missing", out table, out err));
            Assert.Null(table);
            Assert.NotEqual("", err);
        }

        [Fact]
        public void GetDataTable_DispatchesByConnectionType()
        {
            // A connection type DbData has no branch for throws instead of returning false, and
            // the message names the full type.
            var ex = Assert.Throws<Exception>(() => DbData.GetDataTable(new System.Data.OracleClient.OracleConnection(), "SELECT 1"));
            Assert.Contains("Unimplemented DbConnection type: System.Data.OracleClient.OracleConnection", ex.Message);

            // SQL Server gets its own adapter and fails only where it reaches the server (Mono has no OLE DB)
            Assert.False(DbData.GetDataTable(new SqlConnection(NoSqlServer), "SELECT 1", out _, out string sqlErr));
            Assert.Contains("Sql", sqlErr);
        }

        [Fact]
        public void PopulateCombobox_PreselectsOrAddsTheValue()
        {
            Db.CreateParts("dd_combo");
            var combo = new ComboBox();
            Assert.True(DbData.PopulateCombobox(ref combo, Db.Open(), "SELECT name FROM dd_combo ORDER BY id", "Matice M6", false, out string err));
            Assert.Equal(3, combo.Items.Count);
            Assert.Equal("Matice M6", combo.SelectedItem);

            // The value is not among the three rows, so with the add flag true it is appended and
            // selected; a count of 4 rather than 7 shows the same combo is cleared before each
            // fill.
            Assert.True(DbData.PopulateCombobox(ref combo, Db.Open(), "SELECT name FROM dd_combo ORDER BY id", "Podložka", true, out err));
            Assert.Equal(4, combo.Items.Count);
            Assert.Equal("Podložka", combo.SelectedItem);

            Assert.True(DbData.PopulateCombobox(ref combo, Db.Open(), "SELECT name FROM dd_combo ORDER BY id", "Podložka", false, out err));
            // When the value is absent and not added, the selection falls back to the first row.
            Assert.Equal("Šroub M6", combo.SelectedItem);

            Assert.False(DbData.PopulateCombobox(ref combo, Db.Open(), "SELECT x FROM dd_missing", "a", false, out err));
            Assert.NotEqual("", err);
        }

        [Fact]
        public void GetStringValueForDatabaseInsert_FormatsLiterals()
        {
            // Quotes are doubled, and CR LF is split out as +CHAR(13)+CHAR(10)+ between N'…'
            // literals; the char 'a' passed with false comes out without the N prefix.
            Assert.Equal("N'O''Neil'+CHAR(13)+CHAR(10)+N'x'", DbData.GetStringValueForDatabaseInsert("O'Neil\r\nx", true));
            Assert.Equal("'a'", DbData.GetStringValueForDatabaseInsert('a', false));
            // For MySql, backslash, double quote, CR and LF are each escaped with a backslash
            // inside double quotes.
            string mySql = DbData.GetStringValueForDatabaseInsert("C:\\a \"b\"\r\nc", true, DbData.DbType.MySql);
            Assert.Equal("\"C:\\\\a \\\"b\\\"\\r\\nc\"", mySql);
            using (var con = new System.Data.Odbc.OdbcConnection(Db.ConnectionString.Replace("'MSSQL'", "''")))
            {
                con.Open();
                // Selecting the literal back must give the original text, which proves the
                // database undoes exactly these escapes.
                Assert.Equal("C:\\a \"b\"\r\nc", new System.Data.Odbc.OdbcCommand("SELECT " + mySql, con).ExecuteScalar());
            }
            // null and DBNull.Value both become the bare NULL keyword; bools become 1 and 0, and
            // decimals stay unquoted.
            Assert.Equal("NULL", DbData.GetStringValueForDatabaseInsert(null, true));
            Assert.Equal("NULL", DbData.GetStringValueForDatabaseInsert(DBNull.Value, true));
            Assert.Equal("1", DbData.GetStringValueForDatabaseInsert(true, true));
            Assert.Equal("0", DbData.GetStringValueForDatabaseInsert(false, true));
            Assert.Equal("2.5", DbData.GetStringValueForDatabaseInsert(2.5m, true));
            // Year 1200 lies below the SQL Server datetime minimum, so the value is clamped to
            // 1753-01-01 and written through CONVERT with style 120.
            Assert.Equal("CONVERT (DATETIME, '1753-01-01 00:00:00.000', 120)", DbData.GetStringValueForDatabaseInsert(new DateTime(1200, 5, 5), true));
            // DateTime.MaxValue ends at 23:59:59.9999999 but comes out at midnight, so for MySql
            // the top of the range is a fixed clamp; an ordinary value keeps its time to the
            // second.
            Assert.Equal("'9999-12-31 00:00:00'", DbData.GetStringValueForDatabaseInsert(DateTime.MaxValue, true, DbData.DbType.MySql));
            Assert.Equal("'2024-03-15 08:30:05'", DbData.GetStringValueForDatabaseInsert(new DateTime(2024, 3, 15, 8, 30, 5), true, DbData.DbType.MySql));
        }

        [Fact]
        public void InsertData_WritesRowsWithoutDoubleUnderscoreColumns()
        {
            Db.Exec("DROP TABLE IF EXISTS dd_insert", "CREATE TABLE dd_insert (id INT, name VARCHAR(40), active BIT)");
            var data = new DataTable();
            data.Columns.Add("id", typeof(int));
            data.Columns.Add("name", typeof(string));
            // __ErrLevel sits between real columns, and dd_insert has no such column, so
            // InsertData must skip it for the insert to succeed.
            data.Columns.Add("__ErrLevel", typeof(int));
            data.Columns.Add("active", typeof(bool));
            data.Rows.Add(1, "Čep 'A'", 2, true);
            data.Rows.Add(2, null, 0, false);

            Assert.True(DbData.InsertData(Db.Open(), data, "dd_insert", out int written, out string err), err);
            // Both rows are written: the apostrophes survive, and the null name is stored so that
            // it reads back as DBNull.
            Assert.Equal(2, written);
            DataTable back = DbData.GetDataTable(new System.Data.Odbc.OdbcDataAdapter("SELECT id, name, active FROM dd_insert ORDER BY id", Db.ConnectionString));
            Assert.Equal("Čep 'A'", back.Rows[0]["name"]);
            Assert.Equal(DBNull.Value, back.Rows[1]["name"]);

            // When the table is missing, the insert fails and written is 0.
            Assert.False(DbData.InsertData(Db.Open(), data, "dd_missing", out written, out err));
            Assert.Equal(0, written);
            Assert.NotEqual("", err);
        }

        [Fact]
        public void GetDbFieldCharMaxLength_ReadsTheSchema()
        {
            Db.CreateParts("dd_len");
            Assert.Equal(40, DbData.GetDbFieldCharMaxLength(Db.Open(), "dd_len", "name"));
            // The qty column and a column named nothing both give 0, so 0 means no character
            // length rather than an error.
            Assert.Equal(0, DbData.GetDbFieldCharMaxLength(Db.Open(), "dd_len", "qty"));
            Assert.Equal(0, DbData.GetDbFieldCharMaxLength(Db.Open(), "dd_len", "nothing"));
        }

        [Fact]
        public void UpdateDataGridViewRowsBackColor_ColoursByErrLevel()
        {
            var table = new DataTable();
            table.Columns.Add("name");
            table.Columns.Add("__ErrLevel");
            table.Rows.Add("ok", "0");
            table.Rows.Add("warn", "1");
            table.Rows.Add("err", "2");
            table.Rows.Add("none", null);
            using (var form = new Form())
            {
                var grid = new DataGridView { DataSource = table };
                form.Controls.Add(grid);
                // The form is shown so that the bound grid creates its rows; without that there
                // would be no rows to colour.
                form.Show();
                DbData.UpdateDataGridViewRowsBackColor(grid);
                Color Back(int row) => grid.Rows[row].Cells[0].Style.BackColor;
                // ErrLevel 0 sets the default back colour explicitly, 1 gives pale yellow, 2 gives
                // pale red on both cells, and a null level leaves the style's colour empty.
                Assert.Equal(grid.DefaultCellStyle.BackColor, Back(0));
                Assert.Equal(Color.FromArgb(255, 255, 192), Back(1));
                Assert.Equal(Color.FromArgb(255, 192, 192), Back(2));
                Assert.Equal(Color.FromArgb(255, 192, 192), grid.Rows[2].Cells[1].Style.BackColor);
                Assert.True(Back(3).IsEmpty);
            }
        }

        [Fact]
        public void StoredProcedures_NeedSqlServer()
        {
            // With no reachable server, both calls return false with null outputs and an error
            // text.
            Assert.False(DbData.GetStoredProcedureParameters(new SqlConnection(NoSqlServer), "sp_x", out var parameters, out string msg));
            Assert.Null(parameters);
            Assert.NotNull(msg);

            var paramArray = new[] { new SqlParameter("@a", 1) };
            Assert.False(DbData.StoredProcExecuteReader(new SqlConnection(NoSqlServer), "sp_x", ref paramArray, out var reader, out string err));
            Assert.Null(reader);
            Assert.NotEqual("", err);
        }
    }
}
