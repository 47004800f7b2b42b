using System;
using System.Collections.Generic;
using System.Linq;
using ValteNo.Properties;
using Autodesk.Connectivity.WebServices;
using System.Windows.Forms;

namespace ValteNo
{
    internal class ControlFactory
    {

        // Create Field Control by Field Type
        public System.Windows.Forms.Control GetControl(NumSchmField numSchmField)
        {
            // Every case returns its own control directly, so this null starting value is never
            // returned.
            System.Windows.Forms.Control control = null;
            switch (numSchmField.FieldTyp)
            {
                case FieldType.kAutogenField:
                    AutogenField autogenField = numSchmField as AutogenField;
                    TextBox tbxAutogenField = new TextBox();
                    tbxAutogenField.Text= "".PadRight(autogenField.Len, '#');
                    tbxAutogenField.Enabled = false;
                    control = tbxAutogenField;
                    
                    // Width and height come from measuring the text in the box's own font, so the
                    // box is exactly as wide as what it shows.
                    System.Drawing.Size autogenSz = TextRenderer.MeasureText(control.Text, control.Font);
                    control.Width = autogenSz.Width;
                    control.Height = autogenSz.Height;

                    return control;
                case FieldType.kDelimField:
                    DelimField delimField = numSchmField as DelimField;
                    TextBox tbxDelim = new TextBox();
                    // The delimiter value is shown as text, and the box is disabled because this
                    // part of the number cannot be changed.
                    tbxDelim.Text = delimField.DelimVal.ToString();
                    tbxDelim.Enabled = false;
                    control = tbxDelim;
                    System.Drawing.Size delimeterSz = TextRenderer.MeasureText(control.Text, control.Font);
                    control.Width = delimeterSz.Width;
                    control.Height = delimeterSz.Height; 
                    
                    return control;
                case FieldType.kFixTextField:
                    FixedTxtField fixedTxtField = numSchmField as FixedTxtField;
                    TextBox tbxFixedTxtField = new TextBox();
                    tbxFixedTxtField.Text = fixedTxtField.FixedTxtVal.ToString();
                    tbxFixedTxtField.Enabled = false;
                    control = tbxFixedTxtField;
                    System.Drawing.Size fixedTextSz = TextRenderer.MeasureText(control.Text, control.Font);
                    control.Width = fixedTextSz.Width;
                    control.Height = fixedTextSz.Height;
                    return control;
                case FieldType.kFreeTextField:
                    FreeTxtField freeTxtField = numSchmField as FreeTxtField;
                    TextBox tbxFreeTxtField = new TextBox();
                    tbxFreeTxtField.Text = freeTxtField.DfltVal.ToString();
                    // Free text is the only field the user can type into; MaxLength caps the input
                    // at the field's MaxLen, and this box keeps its default size.
                    tbxFreeTxtField.Enabled = true;
                    tbxFreeTxtField.MaxLength = freeTxtField.MaxLen;
                    control = tbxFreeTxtField;
                    return control;
                case FieldType.kPredefListField:
                    PredefListField predefListField = numSchmField as PredefListField;
                    ComboBox cbxPredefListField = new ComboBox();
                    cbxPredefListField.DropDownStyle = ComboBoxStyle.DropDownList;
                    // The drop-down list style lets the user pick only one of the scheme's codes,
                    // never type a value of their own.
                    cbxPredefListField.Items.AddRange(GetCodeArray(predefListField));
                    // Selecting index 0 needs at least one code in the list, because an empty list
                    // makes this assignment throw.
                    cbxPredefListField.SelectedIndex = 0;
                    control = cbxPredefListField;
                    // Only the selected first code is measured, and 20 pixels are added, so a
                    // longer code further down the list can be wider than the box.
                    System.Drawing.Size predefSz = TextRenderer.MeasureText(control.Text, control.Font);
                    control.Width = predefSz.Width + 20;
                    control.Height = predefSz.Height;

                    return control;
                case FieldType.kWrkgruopLabelField:
                    WkgrpLabelField wkgrpLabelField = numSchmField as WkgrpLabelField;
                    TextBox tbxWkgrpLabelField = new TextBox();
                    tbxWkgrpLabelField.Text = wkgrpLabelField.Val.ToString();
                    tbxWkgrpLabelField.Enabled = false;
                    control = tbxWkgrpLabelField;
                    System.Drawing.Size wkgrpSz = TextRenderer.MeasureText(control.Text, control.Font);
                    control.Width = wkgrpSz.Width;
                    control.Height = wkgrpSz.Height;
                    return control;
                default:
                    // The message puts the resource text in front of the unhandled field type,
                    // e.g. "<text>: kSomeType.".
                    throw new ArgumentException(string.Format("{0}: {1}.", Resources.Msg_DoesNotImplementationTypeOfNumberSchemeField, numSchmField.FieldTyp.ToString()));
            }

        }

        /// <summary>
        /// Turns each CodeWord's Code into a string in CodeArray order, so index 0 of the drop-down
        /// is the scheme's first code.
        /// </summary>
        private string[] GetCodeArray(PredefListField predefListField)
        {
            List<string> code = new List<string>();
            foreach (CodeWord codeWord in predefListField.CodeArray)
            {
                code.Add(codeWord.Code.ToString());
            }
            return code.ToArray();
        }

    }
}
