using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using ValteNo.Properties;

namespace ValteNo
{
    /// <summary>
    /// Lets the user pick an activated numbering scheme, fill its fields and say how many numbers to
    /// reserve; NumberReservation then asks the vault for them and shows them in a ResultWindow.
    /// </summary>
    public partial class NumberReservationDialog : Form
    {
        private readonly NumberReservationLibrary library;
        private readonly ControlFactory controlFactory = new ControlFactory();

        public NumberReservationDialog(Connection connection)
        {
            InitializeComponent();
            Text = Resources._appName;
            Icon = Resources.NumResIco;
            _scheme_label.Text = Resources.Dlg_NumReservation_Scheme_Label;
            _number_label.Text = Resources.Dlg_NumReservation_Number_Label;
            _reservation_label.Text = Resources.Dlg_NumReservation_Reservation_Label;
            _ok_button.Text = Resources.Dlg_NumReservation_OK_Button;
            _cancel_button.Text = Resources.Dlg_NumReservation_Cancel_Button;
            library = new NumberReservationLibrary(connection);
            _scheme_comboBox.Items.AddRange(library.GetNumberScheme());
            if (_scheme_comboBox.Items.Count > 0) _scheme_comboBox.SelectedIndex = 0;
        }

        private NumSchm Scheme => (NumSchm)_scheme_comboBox.SelectedItem;

        private void _scheme_comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            while (_fields_panel.Controls.Count > 0) _fields_panel.Controls[0].Dispose();
            foreach (NumSchmField field in Scheme.FieldArray) _fields_panel.Controls.Add(controlFactory.GetControl(field));
        }

        /// <summary>Closes with OK only for a scheme and a count from 1 to 100; otherwise says what is wrong and stays open.</summary>
        private void _ok_button_Click(object sender, EventArgs e)
        {
            string error = Scheme == null || !int.TryParse(_count_textBox.Text, out int count) ? Resources.Msg_SomeValuesHasNotCorrect
                : count < 1 ? Resources.Msg_ValueForReservationMustBeBiggerThanZero
                : count > 100 ? Resources.Msg_ValueForReservationMustBeSmallerThanOneHundert
                : null;
            if (error == null) DialogResult = DialogResult.OK;
            else MessageBox.Show(error, Resources._appName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>Reserves the numbers, with the field controls' texts as the scheme's inputs, and shows them.</summary>
        internal void NumberReservation()
        {
            List<string> numbers = library.GenerateNumber(library.GetSchmID(Scheme),
                _fields_panel.Controls.Cast<Control>().Select(c => c.Text).ToArray(), int.Parse(_count_textBox.Text));
            string message = numbers.Count == 1
                ? string.Format(Resources.Msg_WasReservedNumberFromNumberScheme, Scheme.Name, numbers[0])
                : string.Format(Resources.Msg_WasReservedNumbersFromNumberScheme, Scheme.Name, numbers[0], numbers[numbers.Count - 1]);
            using (ResultWindow resultWindow = new ResultWindow(message, numbers, Scheme.Name))
            {
                resultWindow.ShowDialog();
            }
        }
    }
}
