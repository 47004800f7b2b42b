/*
 * Runs the number reservation dialog from start to finish against a vault with three file
 * numbering schemes, and also tests the control factory on its own. Reserve opens the dialog
 * inside TestUi.Answer, and every form that appears goes to one callback. The dialog itself gets
 * the fill action, queued through Later. Every other form goes to the test's answer function, so
 * message boxes, the save dialog and the ResultWindow are answered in the order the command opens
 * them. The tests capture what those forms show into locals and assert on them after Reserve
 * returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Tests.VaultCommon;
using ValteNo;
using VaultSdk.StandIn;
using Xunit;
using File = System.IO.File;

namespace Tests.ValteNo
{
    /// <summary>Behind the licence: the dialog, the numbers and the result window, as the reservation command runs them.</summary>
    public class ReservationTests
    {
        /// <summary>
        /// Uses a FieldType value that GetControl does not handle, so the factory must reject it,
        /// and the expected error message ends with that same value.
        /// </summary>
        private class UnknownField : NumSchmField { public UnknownField() : base((FieldType)99) { } }

        private static NumSchmField[] EveryFieldType() => new NumSchmField[]
        {
            new FixedTxtField { FixedTxtVal = "PRJ" }, new DelimField { DelimVal = "-" }, new FreeTxtField { DfltVal = "A", MaxLen = 3 },
            new DelimField { DelimVal = "-" }, new PredefListField { CodeArray = new[] { new CodeWord { Code = "X" }, new CodeWord { Code = "Y" } } },
            new DelimField { DelimVal = "-" }, new WkgrpLabelField { Val = "WG1" }, new AutogenField { Len = 4 },
        };

        private static Connection VaultWithSchemes()
        {
            VaultServer server = Vlt.NewServer();
            VaultState vault = server["Vault"];
            vault.FileNumSchms.Add(new NumSchm { SchmID = vault.NewId(), Name = "Projekt", FieldArray = EveryFieldType() });
            // This scheme is inactive, so the dialog leaves it out and its combo box holds only
            // Projekt and Výkresy.
            vault.FileNumSchms.Add(new NumSchm { SchmID = vault.NewId(), Name = "Staré", IsAct = false, FieldArray = EveryFieldType() });
            // A short scheme used to show that changing the selection rebuilds the field panel: it
            // displays DWG and ###, one hash per digit of Len 3.
            vault.FileNumSchms.Add(new NumSchm { SchmID = vault.NewId(), Name = "Výkresy", FieldArray = new NumSchmField[] { new FixedTxtField { FixedTxtVal = "DWG" }, new AutogenField { Len = 3 } } });
            return Vlt.SignIn(server);
        }

        /// <summary>What the reservation command does once the licence is granted; fill runs in the open dialog.</summary>
        private static void Reserve(Connection connection, Action<NumberReservationDialog> fill, Func<Form, bool> answer)
        {
            // The reservation dialog gets the fill action, and every other form goes to answer,
            // whose result is handed back to TestUi.Answer.
            TestUi.Answer(f => f is NumberReservationDialog d ? Later(d, () => fill(d)) : answer(f), () =>
            {
                using (var dialog = new NumberReservationDialog(connection))
                {
                    // NumberReservation runs only when the dialog closes with OK; any other result
                    // reserves nothing.
                    if (dialog.ShowDialog() == DialogResult.OK) dialog.NumberReservation();
                }
            });
        }

        /// <summary>Runs the action after the answering timer's tick, so that the dialogs it opens get answered too.</summary>
        private static bool Later(Control control, Action action)
        {
            control.BeginInvoke(action);
            return true;
        }

        /// <summary>
        /// Reads the text of the field panel's controls in order, one control per scheme field.
        /// </summary>
        private static string[] FieldTexts(NumberReservationDialog dialog) => dialog._fields_panel.Controls.Cast<Control>().Select(c => c.Text).ToArray();

        /// <summary>Types the path into Mono's save dialog and saves, if the form is that dialog.</summary>
        private static bool SaveAs(Form form, string path)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // The dialog form holds its FileDialog in a private owner field. A form without one is
            // not the save dialog, and returning false lets the caller treat it as a message box.
            if (!(form.GetType().GetField("owner", flags)?.GetValue(form) is FileDialog dialog)) return false;
            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", flags).GetValue(dialog)).Text = path;
            // The path is typed first, and the Save click is queued so that this answer returns
            // before the save runs.
            return Later(form, () => Vlt.Click(form, "Save"));
        }

        [Fact]
        public void Dialog_ChecksTheCount_ThenReservesSeveralNumbers_AndExportAppends()
        {
            string file = Path.Combine(Vlt.TempDir(), "numbers.csv");
            // The file starts with one line so the test can prove that exporting appends instead
            // of overwriting.
            File.WriteAllText(file, "previous\r\n");
            object[] schemes = null;
            string[] otherFields = null;
            string result = null;
            var messages = new List<string>();
            Reserve(VaultWithSchemes(), d =>
            {
                schemes = d._scheme_comboBox.Items.Cast<NumSchm>().Select(s => s.Name).ToArray();
                // Selecting the second scheme rebuilds the panel, which is read as proof of the
                // switch; index 0 then goes back to Projekt for the actual reservation.
                d._scheme_comboBox.SelectedIndex = 1;
                otherFields = FieldTexts(d);
                d._scheme_comboBox.SelectedIndex = 0;
                // Control 2 is the free text field and control 4 the predefined list; list index 1
                // picks Y, so the numbers start with PRJ-B7-Y-.
                d._fields_panel.Controls[2].Text = "B7";
                ((ComboBox)d._fields_panel.Controls[4]).SelectedIndex = 1;
                // Each OK click checks the count: x is not a number, 0 is too small and 101 is
                // over the limit of 100, and each of these brings up a message box; 3 finally
                // passes.
                foreach (string count in new[] { "x", "0", "101", "3" })
                {
                    d._count_textBox.Text = count;
                    d._ok_button.PerformClick();
                }
            }, f =>
            {
                // The result text is captured before Exportovat is clicked, which opens the save
                // dialog that SaveAs answers.
                if (f is ResultWindow w) return Later(w, () => { result = TestUi.Texts(w); Vlt.Click(w, "Exportovat"); });
                if (SaveAs(f, file)) return true;
                // Any other form is a message box, so its text is recorded and OK closes it.
                messages.Add(Vlt.Text(f));
                return Vlt.Click(f, "OK");
            });

            Assert.Equal(new[] { "Projekt", "Výkresy" }, schemes);
            Assert.Equal(new[] { "DWG", "###" }, otherFields);
            // Only the first three messages come from count validation; boxes shown later are not
            // checked here.
            Assert.Equal(new[] { "Některé hodnoty nejsou správně zadané!", "Hodnota pro rezervaci musí být větší než 0!",
                "Hodnota pro rezervaci nesmí přesáhnout počet 100!" }, messages.Take(3));
            Assert.Contains("Rezervace byla provedena v číselníku: <Projekt>. Rezervovaná čísla jsou od <PRJ-B7-Y-WG10001> do <PRJ-B7-Y-WG10003> včetně", result);
            string[] lines = File.ReadAllLines(file);
            Assert.Equal("previous", lines[0]);
            Assert.EndsWith("Exportovat aktuální čísla do vybrané souboru? Projekt.", lines[2]);
            Assert.Equal(new[] { "PRJ-B7-Y-WG10001", "PRJ-B7-Y-WG10002", "PRJ-B7-Y-WG10003" }, lines.Skip(5));
        }

        [Fact]
        public void Reservation_OfOneNumber_WithTheFieldDefaults_CopiesIt()
        {
            string result = null;
            // Clicking OK without changing anything reserves one number with the defaults: free
            // text A and the first list entry X.
            Reserve(VaultWithSchemes(), d => d._ok_button.PerformClick(),
                f => f is ResultWindow w && Later(w, () => { result = TestUi.Texts(w); Vlt.Click(w, "Kopírovat"); w.Close(); }));
            Assert.Contains("Rezervaci byla provedena v číselníku: <Projekt>. Rezervované číslo je: <PRJ-A-X-WG10001>", result);
            // Kopírovat puts the number on the clipboard followed by CRLF.
            Assert.Equal("PRJ-A-X-WG10001\r\n", Clipboard.GetText());
        }

        [Fact]
        public void ControlFactory_BuildsAControlPerFieldType_AndRefusesAnUnknownType()
        {
            var factory = new ControlFactory();
            Control[] controls = EveryFieldType().Select(factory.GetControl).ToArray();
            Assert.Equal(new[] { "PRJ", "-", "A", "-", "X", "-", "WG1", "####" }, controls.Select(c => c.Text));
            // Only the free text and list controls can be edited.
            Assert.Equal(new[] { false, false, true, false, true, false, false, false }, controls.Select(c => c.Enabled));
            // The free text field's MaxLen becomes the TextBox length limit.
            Assert.Equal(3, ((TextBox)controls[2]).MaxLength);
            Assert.Equal(new object[] { "X", "Y" }, Assert.IsType<ComboBox>(controls[4]).Items.Cast<object>());
            var error = Assert.Throws<ArgumentException>(() => factory.GetControl(new UnknownField()));
            Assert.Equal("Vybrané pole neimplementuje InventorNumberSchemeField!: 99.", error.Message);
        }
    }
}
