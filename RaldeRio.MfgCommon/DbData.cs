/*
 * Wraps ADO.NET data access for a WinForms application: it reads query results into DataTables or
 * a ComboBox, opens a SQL Server connection through a login dialog with credentials remembered in
 * user settings, writes DataTable rows as literal INSERT statements, and reads column and
 * stored-procedure metadata. Most helpers open the passed connection when needed, turn exceptions
 * into a false return plus an out message, and close the connection in finally. A caller's open
 * connection can therefore end up closed after a call. SqlConnect is different: on success it
 * leaves the connection open. SqlConnect stores values through StringEncode and reads them back
 * through StringDecode, so those two must stay exact inverses. InsertData renders every cell
 * through GetStringValueForDatabaseInsert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Drawing;

namespace RaldeRio.MfgCommon
{
    public class DbData
    {
        /// <summary>
        /// Selects only the literal syntax produced by GetStringValueForDatabaseInsert; it plays no
        /// part in choosing a connection or adapter class.
        /// </summary>
        public enum DbType
        {
            MsSql = 0,
            MySql = 1
        }

        /// <summary>
        /// ziska DataTable z DataAdapter (tento typ zahrnuje SqlDataAdapter, OdbcDataAdapter, OleDbDataAdapter)
        /// </summary>
        /// <param name="mTable">vystupni DataTable</param>
        /// <param name="sErrMsg">vystupni error</param>
        public static bool GetDataTable(IDbConnection iDbCnn, string selectQuery, out DataTable mTable, out string sErrMsg)
        {
            bool ret = true;
            sErrMsg = "";
            mTable = null;
            try
            {
                // The connection is opened here if needed but closed in finally whatever its state
                // on entry, so a caller's open connection comes back closed.
                if (iDbCnn.State != ConnectionState.Open) iDbCnn.Open();
                mTable = DbData.GetDataTable(iDbCnn, selectQuery);
            }
            catch (Exception ex)
            {
                // ToString() keeps the exception type and stack trace, not just the message;
                // mTable stays null on any failure.
                sErrMsg = ex.ToString();
                Logger.WriteLog(Filer.eFileLocation.TempFolder, Logger.eLogLevel.Error, "DbData.GetDataTable", ex);
                ret = false;
            }
            finally
            {
                // Errors from Close are swallowed so they cannot replace the result already
                // decided above.
                try { iDbCnn.Close(); }
                catch { }
            }
            return ret;
        }


        /// <summary>
        /// Picks the adapter class from the runtime type of the connection: SqlConnection, OleDb
        /// and Odbc are supported, and any other type throws. The connection is not opened here;
        /// adapter Fill opens a closed connection itself and closes it again afterwards, but leaves
        /// an already open one open.
        /// </summary>
        public static DataTable GetDataTable(IDbConnection iDbCnn, string selectQuery)
        {

            IDbDataAdapter dataAdapter = null;

            if (iDbCnn is SqlConnection)
                dataAdapter = new SqlDataAdapter(selectQuery, iDbCnn as SqlConnection);
            else if (iDbCnn is System.Data.OleDb.OleDbConnection)
                dataAdapter = new System.Data.OleDb.OleDbDataAdapter(selectQuery, iDbCnn as System.Data.OleDb.OleDbConnection);
            else if (iDbCnn is System.Data.Odbc.OdbcConnection)
                dataAdapter = new System.Data.Odbc.OdbcDataAdapter(selectQuery, iDbCnn as System.Data.Odbc.OdbcConnection);
            else
                throw new Exception("DbData.GetDataTable-Unimplemented DbConnection type: " + iDbCnn.GetType().FullName);

            return DbData.GetDataTable(dataAdapter);
        }


        /// <summary>
        /// Fills a new DataSet and returns its first table, so a multi-statement query yields only
        /// its first result set.
        /// </summary>
        public static DataTable GetDataTable(IDbDataAdapter iDbDataAdapter)
        {
            DataTable dt = null;
            DataSet ds = new DataSet();
            iDbDataAdapter.Fill(ds);
            dt = ds.Tables[0];
            return dt;
        }

        /// <summary>
        /// vlozi polozky do comboboxu, ukazovatelem se nastavi bud preselektovana polozka
        /// nebo se seznamu prida nova asi taky preselektovana polozka.
        /// </summary>
        public static bool PopulateCombobox(ref ComboBox comboBox, IDbConnection idbConnection, string selectQry, string preselectedValue, bool addPreselectedValueToListIfMissing, out string errMsg)
        {
            errMsg = "";
            bool ret = true;
            bool preselectedValueFound = false;

            // Items are cleared before any database work, so after a failure the combobox is empty
            // or holds only the rows read before the error.
            comboBox.Items.Clear();
            IDataReader idReader = null;

            try
            {
                if (idbConnection.State != ConnectionState.Open)
                {
                    idbConnection.Open();
                }

                IDbCommand idbCmd = idbConnection.CreateCommand();
                idbCmd.CommandText = selectQry;
                idReader = idbCmd.ExecuteReader();

                // Only the first column of each row is used, compared as text through ToString();
                // if the preselected value occurs several times, the last match stays selected.
                while (idReader.Read())
                {
                    comboBox.Items.Add(idReader[0].ToString());

                    if (idReader[0].ToString() == preselectedValue)
                    {
                        comboBox.SelectedIndex = comboBox.Items.Count - 1;
                        preselectedValueFound = true;
                    }
                }

                // When no row matched, preselectedValue is optionally inserted at the top, then
                // index 0 is selected if any items exist. Example: rows A, B with preselected X
                // and the flag on give items X, A, B with X selected; with the flag off, A is
                // selected.
                if (!preselectedValueFound)
                {
                    if (addPreselectedValueToListIfMissing)
                    {
                        comboBox.Items.Insert(0, preselectedValue);
                    }
                    if (comboBox.Items.Count > 0)
                        comboBox.SelectedIndex = 0;
                }

            }
            catch (Exception ex)
            {
                errMsg += ex.ToString();
                ret = false;
            }
            finally
            {
                // Only the reader is closed; the connection is left open for the caller, whether
                // it was opened here or before.
                if (idReader != null && !idReader.IsClosed)
                {
                    idReader.Close();
                }
            }

            return ret;
        }


        /// <summary>
        /// Reads Server and SystemDB from the SQLServer section of the ini file, each defaulting to
        /// an empty string, and passes them on to the main overload.
        /// </summary>
        public static bool SqlConnect(Form parentForm, ref IDbConnection con, string sIniFfn, bool allowToEnterServerNameAndDatabaseDuringLogin, bool loginValidOnlyForOneDay, out string errMsg)
        {
            string Server = IniFile.ReadIniValue(sIniFfn, "SQLServer", "Server", "");
            string SystemDB = IniFile.ReadIniValue(sIniFfn, "SQLServer", "SystemDB", "");

            return DbData.SqlConnect(parentForm, ref con, Server, SystemDB, allowToEnterServerNameAndDatabaseDuringLogin, loginValidOnlyForOneDay, out errMsg);
        }

        /// <summary>
        /// pripoji se k SQL serveru, pri uspechu vrati True
        /// </summary>
        public static bool SqlConnect(Form parentForm, ref IDbConnection con, string server, string database, bool allowToEnterServerNameAndDatabaseDuringLogin, bool loginValidOnlyForOneDay, out string errMsg)
        {

            bool ret = false;
            errMsg = "";
            // An already open connection returns true at once, with no prompt and no change to
            // stored settings.
            if (con != null && con.State==ConnectionState.Open) return true;

            // The stamp is built only from day, month and year parts, so it changes once per
            // calendar day; it is compared with the stored stamp to decide whether a one-day login
            // is still valid.
            string timeStamp = System.DateTime.Now.ToString("dd-yyyy_MMM:ddd/yy-MM");

            // nactu login z registry
            string sQ_SqlUsername = StringDecode(Registry.GetUserSetting("DbDataConnect", "setting_u", DbData.StringEncode(Gadgets.GetUserLoginName(false))));
            // The username defaults to the encoded result of Gadgets.GetUserLoginName. The
            // password defaults to the sentinel text, which the loop below treats as meaning no
            // password is known.
            string sQ_SqlPwd = StringDecode(Registry.GetUserSetting("DbDataConnect", "setting_p", DbData.StringEncode("\\heslo nebylo nikdy zadáno\\")));

            if (loginValidOnlyForOneDay)
            {
                // The stored stamp is decoded before comparison. On a different day it is cleared
                // and the password is forced back to the sentinel, so the first connect of each
                // day shows the dialog.
                string timeStampReg = StringDecode(Registry.GetUserSetting("DbDataConnect", "setting_d", ""));
                if (!timeStamp.Equals(timeStampReg))
                {
                    Registry.SetUserSetting("DbDataConnect", "setting_d", "");
                    sQ_SqlPwd = "\\heslo nebylo nikdy zadáno\\";
                }
            }

            // At most three attempts are made; the fourth pass sets the error text and leaves with
            // false.
            int iSqlLoginCount = 0;
            while (true)
            {
                iSqlLoginCount++;
                if (iSqlLoginCount > 3)
                {
                    errMsg = "Překročen počet pokusů o přihlášení";
                    break;
                }

                // The dialog appears when no username or no real password is known. Because the
                // password is reset to the sentinel after each failed attempt, attempts two and
                // three always prompt again.
                if ((sQ_SqlUsername.Length == 0) || (sQ_SqlPwd.Equals("\\heslo nebylo nikdy zadáno\\")))
                {
                    RaldeRio.MfgCommon.Forms.SqlLoginForm loginForm = new RaldeRio.MfgCommon.Forms.SqlLoginForm("SQL login", allowToEnterServerNameAndDatabaseDuringLogin);
                    loginForm.txtSrv.Text = server;
                    loginForm.txtDb.Text = database;
                    loginForm.txtUser.Text = sQ_SqlUsername;
                    loginForm.ShowDialog(parentForm);
                    // Cancelling ends the loop with false and leaves server, database and con
                    // unchanged.
                    if (loginForm.DialogResult != DialogResult.OK)
                    {  // neni zadano heslo
                        errMsg = "přihlášení zrušeno uživatelem";
                        loginForm.Dispose();
                        break;
                    }
                    server = loginForm.txtSrv.Text;
                    database = loginForm.txtDb.Text;
                    sQ_SqlUsername = loginForm.txtUser.Text;
                    sQ_SqlPwd = loginForm.txtPwd.Text;
                    loginForm.Dispose();
                }

                // The entered values are placed into the string as typed; APP gives the session a
                // fixed application name on the server.
                string sCon = String.Format("SERVER={0}; DATABASE={1}; UID={2}; PWD={3}; APP={4}", server, database, sQ_SqlUsername, sQ_SqlPwd, "CADS link");
                // A borderless, centred form sized to its label stays visible while Open blocks,
                // and is closed and disposed in finally on every outcome.
                Form fMsg = new Form();
                fMsg.ControlBox = false;
                fMsg.FormBorderStyle = FormBorderStyle.None;
                fMsg.StartPosition = FormStartPosition.CenterScreen;
                Label lblMsg = new Label();
                lblMsg.AutoSize = true;
                lblMsg.Text = "připojení k serveru ...";
                fMsg.Controls.Add(lblMsg);
                lblMsg.Location = new Point(0, 0);  // kvuli nastaveni velikosti okna
                fMsg.Size = new System.Drawing.Size(lblMsg.Size.Width, lblMsg.Height);

                try
                {
                    // An existing closed connection object is reused with its own connection
                    // string. After a SqlException, con is set to null, so the next attempt builds
                    // a new connection from the dialog values.
                    if (con == null)
                    {
                        con = new System.Data.SqlClient.SqlConnection(sCon);
                    }
                    fMsg.Show();
                    con.Open();
                    ret = true;
                    // Username, password and today's stamp are stored, each passed through
                    // StringEncode, only after Open succeeds. This lets the next call connect
                    // without the dialog.
                    Registry.SetUserSetting("DbDataConnect", "setting_u", StringEncode(sQ_SqlUsername));
                    Registry.SetUserSetting("DbDataConnect", "setting_p", StringEncode(sQ_SqlPwd));
                    Registry.SetUserSetting("DbDataConnect", "setting_d", StringEncode(timeStamp));
                    break;
                }
                catch (Exception ex)
                {
                    // A SqlException, matched by type name, shows the server message with server,
                    // database and user, then lets the loop retry. Any other exception shows its
                    // message and ends the loop with false, leaving errMsg empty.
                    if (ex.GetType().Name == "SqlException")
                    {
                        string loginInfo = String.Format("\r\n\r\nServer: {0}\r\nDatabáze: {1}\r\nJméno: {2}", server, database, sQ_SqlUsername);
                        SqlException sqlEx = (SqlException)ex;
                        MessageBox.Show(sqlEx.Message + loginInfo, "Chyba přihlášení k serveru");
                    }
                    else
                    {
                        MessageBox.Show(ex.Message, "Chyba");
                        break;
                    }
                    con = null;
                }
                finally
                {
                    fMsg.Close();
                    fMsg.Dispose();
                }

                sQ_SqlPwd = "\\heslo nebylo nikdy zadáno\\";
            }
            return ret;
        }


        /// <summary>
        /// Each character becomes its code plus one, written as three decimal digits in reversed
        /// digit order. Each group is prepended, so the output holds three digits per character in
        /// reverse character order. Example: "AB" gives 'A' 65→66→"066"→"660", then 'B'
        /// 66→67→"067"→"760" prepended, for "760660". Null or empty input gives an empty string.
        /// </summary>
        internal static string StringEncode(string sIn)
        {
            string sOut = "";
            try
            {
                if (sIn == null || sIn.Length == 0) return sOut; // bez hesla
                char[] pIn = sIn.ToCharArray();
                for (int i = 0; i < pIn.Length; i++)
                {
                    char c = pIn[i];
                    string s = String.Format("{0:D3}", ((int)c) + 1);
                    sOut = s.Substring(2, 1) + s.Substring(1, 1) + s.Substring(0, 1) + sOut;

                }
            }
            catch { }
            return sOut;
        }


        /// <summary>
        /// This is the inverse of StringEncode. It walks three-digit groups from the end, restores
        /// each group's digit order and subtracts one. Example: "760660" gives i=3→"066"→65 'A',
        /// then i=0→"067"→66 'B', for "AB". With a length not divisible by three, the leading
        /// leftover digits are never read. Non-digit text makes Convert throw inside the try, and
        /// the characters decoded so far are returned.
        /// </summary>
        internal static string StringDecode(string sIn)
        {
            string sOut = "";
            try
            {
                if (sIn == null || sIn.Length == 0) return sOut; // bez hesla
                for (int i = sIn.Length - 3; i > -1; i -= 3)
                {
                    string s = sIn.Substring(i + 2, 1) + sIn.Substring(i + 1, 1) + sIn.Substring(i, 1);
                    sOut += (char)(Convert.ToInt32(s) - 1);
                }

            }
            catch { }
            return sOut;
        }


        /// <summary>
        /// Returns SQL literal text chosen by the lower-cased runtime type name of the value, not
        /// by any column type.
        /// </summary>
        public static string GetStringValueForDatabaseInsert(object dataFieldValue, bool setUnicodeNprefix, DbType dbType)
        {
            string ret = "";
            string sN = setUnicodeNprefix ? "N" : "";

            // Both C# null and DBNull become the bare keyword NULL.
            if (dataFieldValue == null) return "NULL";

            switch (dataFieldValue.GetType().Name.ToLower())
            {
                case "dbnull":
                case "null":
                    ret = "NULL";
                    break;
                // For MS SQL, text is wrapped in single quotes with an optional N prefix, and
                // quotes are doubled. Each CR LF pair is cut out into a CHAR(13)+CHAR(10)
                // concatenation. Example: O'Neil, CR LF, x with N gives
                // N'O''Neil'+CHAR(13)+CHAR(10)+N'x'. A lone CR or LF stays inside the literal.
                case "char":
                case "string":
                    //******************************************
                    //  POZOR !!! Nevhodny treatment prevodu vstupnich hodnot
                    //  k zapisu do databaze je jedna z nejcastejsich boll
                    //******************************************
                    if (dbType == DbType.MsSql)
                        ret = sN + "'" + dataFieldValue.ToString().Replace("'", "''").Replace("\r\n", "'+CHAR(13)+CHAR(10)+" + sN + "'") + "'";
                    // For MySQL, text goes in double quotes and the N prefix is ignored.
                    // Backslashes are doubled before quotes and CR LF get their backslash escapes,
                    // or the escape backslashes just added would be doubled as well.
                    if (dbType == DbType.MySql)
                        ret = String.Format("\"{0}\"", dataFieldValue.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r\n", "\\r\\n"));
                    //********************************************
                    break;
                case "boolean":
                    // Booleans become the digits 1 and 0, with no quotes.
                    ret = ((Boolean)dataFieldValue) ? "1" : "0";
                    break;
                case "datetime":
                    DateTime dt = (DateTime)dataFieldValue;

                    // datumy pred 1.1.1753 nebo po 31.12.9999 SQL Server nepozna
                    DateTime dMin = new DateTime(1753, 1, 1);
                    DateTime dMax = new DateTime(9999, 12, 31);

                    // datetime values range from 1753-1-1 through 9999-12-31
                    if (dt < dMin) dt = dMin;
                    // Dates are clamped into 1753-01-01 through 9999-12-31; the upper bound is
                    // midnight, so any later time on the last day becomes midnight.
                    if (dt > dMax) dt = dMax;

                    // MySQL receives a quoted literal to the second; MS SQL receives a CONVERT
                    // with style 120, which keeps milliseconds.
                    if (dbType == DbType.MySql)
                        ret = String.Format("'{0:yyyy-MM-dd HH:mm:ss}'", dt);
                    else
                        ret = String.Format("CONVERT (DATETIME, '{0:yyyy-MM-dd HH:mm:ss.fff}', 120)", dt);
                    break;
                default:
                    // Every other type is written unquoted from ToString() with each comma turned
                    // into a dot. For example, a decimal printed as 3,5 under a comma culture
                    // becomes 3.5.
                    ret = dataFieldValue.ToString().Replace(",", ".");  // asi je to cislo a setslo by bez uvozovek
                    break;
            }

            return ret;
        }

        public static string GetStringValueForDatabaseInsert(object dataFieldValue, bool setUnicodeNprefix)
        {
            // Fixes the dialect to MsSql; InsertData calls this with the N prefix on.
            return DbData.GetStringValueForDatabaseInsert(dataFieldValue, setUnicodeNprefix, DbType.MsSql);
        }


        /// <summary>
        /// Describes one table column. Name and SqlDbType are fixed at construction; all other
        /// properties can be set. Every constructor sets DisplayName to Name and IsBomNodeType to
        /// false, and uses 0 for Size and Decimals unless given. TableName is left null. Mapping,
        /// Tag and MapVal, and their second variants, are untyped holders for caller data.
        /// </summary>
        public class SqlTableField
        {
            private string _name = null;
            private SqlDbType _dbType = SqlDbType.Variant;

            /// <summary>
            /// Only this constructor makes CanBeNull true by default; the others take it as an
            /// argument.
            /// </summary>
            public SqlTableField(string Name, SqlDbType DbType)
            {
                _name = Name;
                _dbType = DbType;
                CanBeNull = true;
                Size = 0;
                Decimals = 0;
                Comment = "";
                IsBomNodeType = false;
                DisplayName = Name;
            }

            public SqlTableField(string Name, SqlDbType DbType, bool CanBeNull, string Comment)
            {
                _name = Name;
                _dbType = DbType;
                this.CanBeNull = CanBeNull;
                Size = 0;
                Decimals = 0;
                this.Comment = Comment;
                IsBomNodeType = false;
                DisplayName = Name;
            }

            public SqlTableField(string Name, SqlDbType DbType, bool CanBeNull, int Size, string Comment)
            {
                _name = Name;
                _dbType = DbType;
                this.CanBeNull = CanBeNull;
                this.Size = Size;
                Decimals = 0;
                this.Comment = Comment;
                IsBomNodeType = false;
                DisplayName = Name;
            }

            public SqlTableField(string Name, SqlDbType DbType, bool CanBeNull, int Size, int Decimals, string Comment)
            {
                _name = Name;
                _dbType = DbType;
                this.CanBeNull = CanBeNull;
                this.Size = Size;
                this.Decimals = Decimals;
                this.Comment = Comment;
                IsBomNodeType = false;
                DisplayName = Name;
            }

            public string Name
            {
                get { return _name; }
            }

            private string _DisplayName;

            public string DisplayName
            {
                get { return _DisplayName; }
                set { _DisplayName = value; }
            }

            private string _TableName;

            public string TableName
            {
                get { return _TableName; }
                set { _TableName = value; }
            }

            public SqlDbType DbType
            {
                get { return this._dbType; }
            }

            private bool _CanBeNull;

            public bool CanBeNull
            {
                get { return _CanBeNull; }
                set { _CanBeNull = value; }
            }

            private int _size;

            public int Size
            {
                get { return _size; }
                set { _size = value; }
            }

            private int _decimals;

            public int Decimals
            {
                get { return _decimals; }
                set { _decimals = value; }
            }

            private string _comment;

            public string Comment
            {
                get { return _comment; }
                set { _comment = value; }
            }

            private object _mapping;

            public object Mapping
            {
                get { return _mapping; }
                set { _mapping = value; }
            }

            private object _Mapping2;

            public object Mapping2
            {
                get { return _Mapping2; }
                set { _Mapping2 = value; }
            }

            private object _Tag;

            public object Tag
            {
                get { return _Tag; }
                set { _Tag = value; }
            }

            private object _Tag2;

            public object Tag2
            {
                get { return _Tag2; }
                set { _Tag2 = value; }
            }

            private object _MapVal;

            public object MapVal
            {
                get { return _MapVal; }
                set { _MapVal = value; }
            }

            private object _MapVal2;

            public object MapVal2
            {
                get { return _MapVal2; }
                set { _MapVal2 = value; }
            }

            private object _value;

            public object Value
            {
                get { return _value; }
                set { _value = value; }
            }

            private bool _IsBomNodeType;

            public bool IsBomNodeType
            {
                get { return _IsBomNodeType; }
                set { _IsBomNodeType = value; }
            }

            public override string ToString()
            {
                // Returning Name lets list controls such as ComboBox show the field by its column
                // name.
                return this.Name;
            }
        }


        /// <summary>
        /// Sends one INSERT per DataTable row through a single reused command, with values rendered
        /// as MsSql literals with the N prefix. There is no transaction: if a row fails, earlier
        /// rows stay written, and writtenRecCount tells how many.
        /// </summary>
        public static bool InsertData(IDbConnection con, DataTable dtData, string sqlTableName, out int writtenRecCount, out string errMsg)
        {
            bool ret = true;
            errMsg = "";
            writtenRecCount = 0;
            try
            {
                // The connection is opened if needed and, as in the other helpers, closed in
                // finally even when the caller passed it open.
                if (con.State != ConnectionState.Open) con.Open();

                // zalozit INSERT INTO QUERY
                IDbCommand cmd = con.CreateCommand();

                // data se z datatable vkladaji do db po radcich
                for (int i = 0; i < dtData.Rows.Count; i++)
                {

                    // pokracovat v postupu pridamvani sloupcu do query
                    string sSqlCols = "";
                    string sSqlValues = "";
                    // Columns whose name starts with two underscores are left out of both lists.
                    // Column names are written as they stand, without quoting.
                    for (int c = 0; c < dtData.Columns.Count; c++)
                    {
                        // zacina se '__' (dva podtrzitka) tak zapisovat do db netreba
                        if (dtData.Columns[c].ColumnName.StartsWith("__")) continue;
                        sSqlCols += (sSqlCols.Length > 0 ? ", " : "") + dtData.Columns[c].ColumnName;
                        sSqlValues += (sSqlValues.Length > 0 ? ", " : "") + DbData.GetStringValueForDatabaseInsert(dtData.Rows[i][c], true);
                    }

                    // pridat values staci ukoncit
                    cmd.CommandText = String.Format("INSERT INTO {0} ({1}) VALUES ({2})", sqlTableName, sSqlCols, sSqlValues);

                    // vykonat INSERT INTO
                    int affected = cmd.ExecuteNonQuery();
                    // Counts executed statements, not the affected-row count from ExecuteNonQuery.
                    // An empty table runs nothing and returns true with 0.
                    writtenRecCount = writtenRecCount + 1;
                }

                cmd.Dispose();

            }
            catch (Exception ex)
            {
                Logger.WriteLog(Filer.eFileLocation.TempFolder, Logger.eLogLevel.Error, "InsertData", ex);
                errMsg = ex.Message;
                ret = false;
            }
            finally
            {
                if (con != null && con.State != ConnectionState.Closed) con.Close();
            }
            return ret;
        }




        /// <summary>
        /// Reads character_maximum_length from information_schema.COLUMNS for the table and column,
        /// doubling apostrophes in both names. It returns 0 when no row matches or the length is
        /// NULL, as it is for non-character types. Only the first returned row is read, so a table
        /// name present in several schemas gives whichever row comes first. Exceptions are not
        /// caught here.
        /// </summary>
        public static Int32 GetDbFieldCharMaxLength(IDbConnection con, string tableName, string fieldName)
        {
            Int32 ret = 0;
            if (con.State != ConnectionState.Open) con.Open();
            IDbCommand cmd = con.CreateCommand();

            // vypsat nazvy fieldu v dane tabulce
            string sCmdText =
              "SELECT data_type, is_nullable,character_maximum_length FROM information_schema.COLUMNS " +
                   "WHERE table_name = '{0}' AND column_name = '{1}'";

            cmd.CommandText = String.Format(sCmdText, (tableName ?? "").Replace("'", "''"), (fieldName ?? "").Replace("'", "''"));
            using (IDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    Object o = reader["character_maximum_length"];
                    if (o != null && o != DBNull.Value) ret = Convert.ToInt32(o);
                    break;
                }
                reader.Close();
            }
            con.Close();
            return ret;
        }


        /// <summary>
        /// Colours whole rows by the integer in their __ErrLevel cell: 2 or more is red, 1 is
        /// yellow and 0 restores the grid default. A null or non-integer cell and any negative
        /// level leave the row untouched; for example "1" gives yellow while "abc" and "-1" are
        /// skipped. The grid must have a column named __ErrLevel, or the cell lookup throws.
        /// </summary>
        public static void UpdateDataGridViewRowsBackColor(DataGridView dataGridView)
        {
            Color defaultColor = dataGridView.DefaultCellStyle.BackColor;

            for (int i = dataGridView.Rows.Count - 1; i >= 0; i--)
            {

                // je nastavena bunka __ErrLevel?
                Object o = dataGridView.Rows[i].Cells["__ErrLevel"].Value;
                int iErrLevel = 0;
                if (o == null || !int.TryParse(o.ToString(), out iErrLevel)) continue;

                Color clr = Color.FromArgb(255, 192, 192); // RED
                if (iErrLevel < 2) clr = Color.FromArgb(255, 255, 192); // YELLOW
                if (iErrLevel < 1) clr = defaultColor; // bez chyby zpet na vychozi barvu
                if (iErrLevel >= 0)
                {
                    for (int iCol = 0; iCol < dataGridView.Columns.Count; iCol++)
                        dataGridView.Rows[i].Cells[iCol].Style.BackColor = clr;
                }
            }
        }


        /// <summary>
        /// ziska parametry pro ulozenou proceduru
        /// </summary>
        /// <param name="storedProcedureName">musi to bejt presny nazev ulozene procedury na serveru</param>
        static public bool GetStoredProcedureParameters(
            SqlConnection conn, string storedProcedureName,
            out Dictionary<string, SqlParameter> procParameters, out string msg)
        {
            // First counts stored procedures with exactly this name in sys.objects, passing the
            // name as a parameter, and throws a message when the count is 0. It then has
            // DeriveParameters fetch the parameter list from the server and copies it into a
            // dictionary keyed by ParameterName. On failure the dictionary stays null and msg
            // holds the message.
            bool ret = true;
            msg = null;
            procParameters = null;
            try
            {
                // proc existuje?
                string sExecQry = "select COUNT(name) from sys.objects where type_desc = 'SQL_STORED_PROCEDURE' AND name = @name";
                SqlCommand sqlCmd = new SqlCommand(sExecQry, conn);
                sqlCmd.Parameters.AddWithValue("@name", storedProcedureName ?? "");
                // Opens only a fully Closed connection; finally closes it again in every case.
                if (conn.State == ConnectionState.Closed) conn.Open();
                if ("0" == sqlCmd.ExecuteScalar().ToString()) throw new Exception(String.Format("procedura [{0}] na serveru neexistuje", storedProcedureName));
                sqlCmd.Dispose();

                // proc existuje, vytahnout parametry
                sqlCmd = new SqlCommand(storedProcedureName, conn);
                sqlCmd.CommandType = CommandType.StoredProcedure;
                SqlCommandBuilder.DeriveParameters(sqlCmd);

                // ziskat list parametru
                procParameters = new Dictionary<string, SqlParameter>();
                foreach (SqlParameter p in sqlCmd.Parameters)
                    procParameters.Add(p.ParameterName, p);

            }
            catch (Exception ex)
            {
                ret = false;
                msg = ex.Message;
            }
            finally
            {
                try { conn.Close(); }
                catch { }
            }
            return ret;
        }

        /// <summary>
        /// Runs a stored procedure with new parameters carrying each given parameter's name and
        /// value, and returns an open reader. CommandBehavior.CloseConnection ties the connection
        /// to the reader, so on success the caller owns the reader and closing it closes the
        /// connection. The connection is closed here only when the call fails.
        /// </summary>
        [Obsolete("not used/ready for testing")]
        public static bool StoredProcExecuteReader(
            SqlConnection cnn, string storedProcName, ref SqlParameter[] paramArray,
            out SqlDataReader executeResult, out string errMsg)
        {
            bool ret = false;
            executeResult = null;
            errMsg = "";
            try
            {
                if (cnn.State != ConnectionState.Open) cnn.Open();

                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = storedProcName;
                foreach (SqlParameter p in paramArray)
                {
                    cmd.Parameters.AddWithValue(p.ParameterName, p.Value);
                }

                // spojeni zustava otevrene pro reader a zavre se s nim
                executeResult = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // Overwrites the caller's array elements with the command's own parameter objects.
                cmd.Parameters.CopyTo(paramArray, 0);

                ret = true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            finally
            {
                if (!ret)
                    try { cnn.Close(); }
                    catch { }
            }

            return ret;
        }
    }
}
