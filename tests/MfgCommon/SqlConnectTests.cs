/*
 * Checks the login flow of DbData.SqlConnect by answering its dialogs in code: a login form gets a
 * password and an OK result, and every other form is left unanswered. The remembered login is kept
 * in the current user's registry, so each test removes that key first and does not depend on an
 * earlier run. The cases cover the first prompt, reuse of a stored login, a stored login that is
 * too old, cancelling, three refused attempts, and a failure that ends the attempts at once.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RaldeRio.MfgCommon.Forms;
using Xunit;
using DbData = RaldeRio.MfgCommon.DbData;

namespace Tests.MfgCommon
{
    public class SqlConnectTests
    {
        static void ForgetLogin() =>
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\RaldeRio\RaldeRio.MfgCommon\DbDataConnect", false);

        /// <summary>
        /// Fills in the password and closes the form with OK; it returns true so it can serve as
        /// the answer for a login form.
        /// </summary>
        static bool LogIn(SqlLoginForm login, string password)
        {
            login.txtPwd.Text = password;
            login.DialogResult = DialogResult.OK;
            return true;
        }

        [Fact]
        public void SqlConnect_AsksOnce_ThenKeepsTheLoginForTheDay()
        {
            ForgetLogin();
            IDbConnection con = Db.Open();
            bool ok = false;
            string err = null;
            var shown = TestUi.Answer(f => f is SqlLoginForm l && LogIn(l, "secret"),
                () => ok = DbData.SqlConnect(null, ref con, "srv", "db", false, true, out err));
            Assert.True(ok, err);
            Assert.Equal(ConnectionState.Open, con.State);
            var login = Assert.IsType<SqlLoginForm>(Assert.Single(shown));
            Assert.Equal("srv", login.txtSrv.Text);
            // The server passed in is shown read-only, and the user field is filled with the
            // Windows user name.
            Assert.True(login.txtSrv.ReadOnly);
            Assert.Equal(System.Environment.UserName, login.txtUser.Text);
            con.Close();

            // the stored login is used again without a dialog on the same day
            IDbConnection again = Db.Open();
            // No login form may appear here, even though every shown form is captured.
            shown = TestUi.Answer(f => false, () => ok = DbData.SqlConnect(null, ref again, "srv", "db", true, true, out err));
            Assert.True(ok, err);
            Assert.DoesNotContain(shown, f => f is SqlLoginForm);
            again.Close();

            // a login stored on another day asks for the password again
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\RaldeRio\RaldeRio.MfgCommon\DbDataConnect"))
                key.SetValue("setting_d", "");
            again = Db.Open();
            shown = TestUi.Answer(f => f is SqlLoginForm l && LogIn(l, "secret"), () => ok = DbData.SqlConnect(null, ref again, "srv", "db", true, true, out err));
            Assert.Single(shown, f => f is SqlLoginForm);
            again.Close();
        }

        [Fact]
        public void SqlConnect_CancelledLogin_GivesUp()
        {
            ForgetLogin();
            IDbConnection con = Db.Open();
            bool ok = true;
            string err = null;
            // No form is answered, so the login dialog never gets OK, and the call returns false
            // with the cancel message.
            TestUi.Answer(f => false, () => ok = DbData.SqlConnect(null, ref con, "srv", "db", true, false, out err));
            Assert.False(ok);
            Assert.Equal("přihlášení zrušeno uživatelem", err);
        }

        [Fact]
        public void SqlConnect_SqlServerRefusing_EndsAfterThreeTries()
        {
            ForgetLogin();
            IDbConnection con = null;
            bool ok = true;
            string err = null;
            var shown = TestUi.Answer(f => f is SqlLoginForm l ? LogIn(l, "bad") : false,
                () => ok = DbData.SqlConnect(null, ref con, "localhost,1", "db", true, false, out err));
            Assert.False(ok);
            Assert.Equal("Překročen počet pokusů o přihlášení", err);
            Assert.Equal(3, shown.Count(f => f is SqlLoginForm));
            Assert.Null(con);
        }

        [Fact]
        public void SqlConnect_OtherFailure_StopsAtOnce()
        {
            ForgetLogin();
            // This ODBC connection cannot open, and its failure is not a refused login, so after
            // one login form the call shows an error form and makes no further attempt.
            IDbConnection con = new System.Data.Odbc.OdbcConnection("Driver={MariaDB Unicode};Server=localhost;Database=none;Uid=nobody;Pwd=x");
            bool ok = true;
            var shown = TestUi.Answer(f => f is SqlLoginForm l ? LogIn(l, "x") : false,
                () => ok = DbData.SqlConnect(null, ref con, "srv", "db", false, false, out _));
            Assert.False(ok);
            Assert.Single(shown, f => f is SqlLoginForm);
            Assert.Contains(shown, f => f.Text == "Chyba");
        }
    }
}
