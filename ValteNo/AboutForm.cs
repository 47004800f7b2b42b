/*
 * Fills an about dialog at run time. The title and icon come from resources, and each fact about
 * the assembly becomes a label pair in the two-column table, which places the pairs row by row in
 * the order added.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ValteNo.Properties;

namespace ValteNo
{
    /// <summary>Shows the product, version, producer, description, file and folder of an assembly.</summary>
    public partial class AboutForm : Form
    {
        public AboutForm(Assembly assembly)
        {
            InitializeComponent();
            Text = Resources.Cmd_AboutBox;
            Icon = Resources.RaldeRio;
            _icon_pictureBox.Image = Resources.RaldeRio.ToBitmap();
            // GetCustomAttribute gives null when the assembly lacks the attribute, and then
            // .Product throws; the company line below behaves the same.
            AddRow(Resources.Dlg_AboutBox_Product_Label, assembly.GetCustomAttribute<AssemblyProductAttribute>().Product);
            AddRow(Resources.Dlg_AboutBox_Version_Label, assembly.GetName().Version.ToString());
            AddRow(Resources.Dlg_AboutBox_Producer_Label, assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company);
            AddRow(Resources.Dlg_AboutBox_Description_Label, Resources.Dlg_AboutBox_Description);
            AddRow(Resources.Dlg_AboutBox_File_Label, Path.GetFileName(assembly.Location));
            AddRow(Resources.Dlg_AboutBox_Folder_Label, Path.GetDirectoryName(assembly.Location));
        }

        private void AddRow(string label, string value)
        {
            _values_table.Controls.Add(new Label { Text = label, AutoSize = true });
            // AutoSize lets long values such as the folder path widen the auto-sized table.
            _values_table.Controls.Add(new Label { Text = value, AutoSize = true });
        }
    }
}
