using System.Windows.Forms;

namespace RaldeRio.MfgCommon.Forms
{
    /// <summary>
    /// modální okno s víceřádkovým textem jen pro čtení a tlačítkem OK
    /// </summary>
    public partial class MsgBoxMultiLine : Form
    {
        public MsgBoxMultiLine(string text, string caption)
        {
            InitializeComponent();
            Text = caption;
            txtMessage.Text = text;
        }
    }
}
