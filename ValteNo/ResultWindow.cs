/*
 * Shows a result message for the numbers produced from a number scheme, and lets the user export
 * the list to a file, copy it to the clipboard or close the window. The constructor builds the
 * message text and keeps the list and the scheme name in fields that the button handlers read
 * later. The designer gives the export button DialogResult OK and the end button Cancel, so a
 * modal window closes after either one, while the copy button leaves it open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace ValteNo
{
    public partial class ResultWindow : System.Windows.Forms.Form
    {
        #region *** Private data members ***

        /// <summary>
        /// Holds the caller's list itself, not a copy, so changes the caller makes after
        /// construction appear in the export and copy output.
        /// </summary>
        List<string> numbers = new List<string>();
        string schemeName = string.Empty;
        string info = string.Empty;

        #endregion

        #region *** Constructor ***

        public ResultWindow(string resultMessage, List<string> numbers, string schemeName)
        {
            InitializeComponent();
            info = string.Format("{0}\r\n{1}\r\n{2}", Properties.Resources.Msg_ContinueExportButton,
                                         Properties.Resources.Msg_UseCopyButtonForCopyToClipBoard,
                                         Properties.Resources.Msg_ForFinishigUseCancelButton);
            _messgeText_textBox.Text = string.Format("{0}\r\n\r\n{1}", resultMessage, info);
            this.numbers = numbers;
            this.schemeName = schemeName;
        }
        #endregion

        #region *** Events and delegates ***

        private void ResultWindow_Load(object sender, EventArgs e)
        {
            // Runs on Load, after InitializeComponent has applied the resource texts, so these
            // values replace the designer ones.
            Text = Properties.Resources._appName;
            Icon = Properties.Resources.NumResIco;
            _export_button.Text = Properties.Resources.Dlg_Result_Export_Button;
            _copyToClipboard_button.Text = Properties.Resources.Dlg_Result_Copy_Button;
            _end_button.Text = Properties.Resources.Dlg_Result_Cancel_Button;
        }

        private void _export_button_Click(object sender, EventArgs e)
        {
            // Taken before the dialog opens, so the header time marks the button click rather than
            // the moment the user confirmed a file name.
            DateTime now = DateTime.Now;
            string path = string.Empty;

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "CSV|*.csv|Textový soubor|*.txt";
            dlg.Title = "Expot list";
            dlg.InitialDirectory = "C:\\";
            dlg.CheckPathExists = true;
            dlg.CheckFileExists = false;
            dlg.DefaultExt = "csv";
            dlg.FilterIndex = 1;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (dlg.FileName.Length > 0)
                {
                    // Opens in append mode, so exporting to an existing file adds a new header
                    // block below its contents instead of replacing them.
                    // The using closes the file also when a write fails.
                    using (StreamWriter file = new System.IO.StreamWriter(dlg.FileName, true))
                    {
                        file.WriteLine("==========================================================================================");
                        // For scheme X, the header is the time, a colon, the export message, then
                        // X and a period, framed by separator lines and followed by one blank line
                        // before the numbers, one per line.
                        file.WriteLine(string.Format("{0}:  {1} {2}.", now.ToString(), Properties.Resources.Msg_ExportNumbersFromNumberScheme, schemeName));
                        file.WriteLine("==========================================================================================");
                        file.WriteLine();

                        for (int i = 0; i < numbers.Count; i++)
                        {
                            file.WriteLine(numbers[i].ToString());
                        }
                        // Close file.
                        file.Close();
                    }

                }
            }
        }

        private void _copyToClipboard_button_Click(object sender, EventArgs e)
        {
            string numbersToClipBoard = string.Empty;

            for (int i = 0; i < numbers.Count; i++)
            {
                // Each number gets its own CRLF, so ["12","13"] becomes "12\r\n13\r\n" with a
                // trailing line break.
                numbersToClipBoard = numbersToClipBoard + string.Format("{0}\r\n", numbers[i].ToString());
            }

            // An empty list yields an empty string, and then the clipboard keeps its previous
            // content.
            if (!string.IsNullOrEmpty(numbersToClipBoard)) Clipboard.SetText(numbersToClipBoard);
        }

        private void _help_button_Click(object sender, EventArgs e)
        {
            string helpFile = @"ValteNo.pdf";
            // The PDF is looked up in the directory of the executing assembly; if it is missing,
            // an exception naming that directory is thrown and no process is started.
            string dllPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            if (!System.IO.File.Exists(System.IO.Path.Combine(dllPath, helpFile))) throw new Exception(string.Format("{0}: \"{1}\". ", Properties.Resources.Msg_HelpFileIsNotExist, dllPath));

            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = System.IO.Path.Combine(dllPath, helpFile);
            p.Start();
        }

        #endregion

    }
}
