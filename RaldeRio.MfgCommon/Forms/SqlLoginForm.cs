using System.Windows.Forms;

namespace RaldeRio.MfgCommon.Forms
{
    /// <summary>
    /// přihlašovací dialog k SQL serveru (DbData.SqlConnect)
    /// </summary>
    public partial class SqlLoginForm : Form
    {
        public SqlLoginForm(string caption, bool allowToEnterServerNameAndDatabase)
        {
            InitializeComponent();
            Text = caption;
            // server a databázi lze měnit jen je-li to povoleno
            txtSrv.ReadOnly = !allowToEnterServerNameAndDatabase;
            txtDb.ReadOnly = !allowToEnterServerNameAndDatabase;
        }
    }
}
