using System;
using System.Data.Odbc;
using System.Linq;
using System.Windows.Forms;
using RaldeRio.MfgCommon.Forms;

namespace MfgCommonExample
{
    /// <summary>
    /// The library's example: a Lookup grid over an ODBC query; a row picked by double-click or
    /// Enter is shown in a message box. Arguments: [connection string] [select query].
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string connectionString = args.Length > 0 ? args[0]
                : "Driver={MariaDB Unicode};Server=localhost;Database=mfgcommon;Uid=mfg;Pwd=mfg;InitStmt=SET sql_mode='MSSQL'";
            string query = args.Length > 1 ? args[1]
                : "SELECT CHARACTER_SET_NAME, DEFAULT_COLLATE_NAME, DESCRIPTION, MAXLEN FROM information_schema.CHARACTER_SETS";

            Application.EnableVisualStyles();
            var form = new Form { Text = "Lookup", Width = 800, Height = 500 };
            var lookup = new Lookup { Dock = DockStyle.Fill };
            form.Controls.Add(lookup);
            lookup.OnDataRowDoubleClick += (sender, e) =>
                MessageBox.Show(string.Join(Environment.NewLine, e.Row.Select(c => c.Key + ": " + c.Value)), "Vybraný řádek");
            form.Load += (sender, e) => lookup._PopulateByDataAdapter(new OdbcDataAdapter(query, connectionString), false, "MfgCommonExample");
            Application.Run(form);
        }
    }
}
