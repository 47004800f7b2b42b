namespace ValteNo
{
    partial class NumberReservationDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region *** Declarations ***

        private System.Windows.Forms.Label _scheme_label;
        internal System.Windows.Forms.ComboBox _scheme_comboBox;
        private System.Windows.Forms.Label _number_label;
        internal System.Windows.Forms.FlowLayoutPanel _fields_panel;
        private System.Windows.Forms.Label _reservation_label;
        internal System.Windows.Forms.TextBox _count_textBox;
        internal System.Windows.Forms.Button _ok_button;
        private System.Windows.Forms.Button _cancel_button;

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region *** Windows methods ***

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._scheme_label = new System.Windows.Forms.Label();
            this._scheme_comboBox = new System.Windows.Forms.ComboBox();
            this._number_label = new System.Windows.Forms.Label();
            this._fields_panel = new System.Windows.Forms.FlowLayoutPanel();
            this._reservation_label = new System.Windows.Forms.Label();
            this._count_textBox = new System.Windows.Forms.TextBox();
            this._ok_button = new System.Windows.Forms.Button();
            this._cancel_button = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _scheme_label
            // 
            this._scheme_label.Location = new System.Drawing.Point(12, 15);
            this._scheme_label.Name = "_scheme_label";
            this._scheme_label.Size = new System.Drawing.Size(90, 20);
            // 
            // _scheme_comboBox
            // 
            this._scheme_comboBox.DisplayMember = "Name";
            this._scheme_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._scheme_comboBox.Location = new System.Drawing.Point(108, 12);
            this._scheme_comboBox.Name = "_scheme_comboBox";
            this._scheme_comboBox.Size = new System.Drawing.Size(300, 21);
            this._scheme_comboBox.TabIndex = 0;
            this._scheme_comboBox.SelectedIndexChanged += new System.EventHandler(this._scheme_comboBox_SelectedIndexChanged);
            // 
            // _number_label
            // 
            this._number_label.Location = new System.Drawing.Point(12, 48);
            this._number_label.Name = "_number_label";
            this._number_label.Size = new System.Drawing.Size(90, 20);
            // 
            // _fields_panel
            // 
            this._fields_panel.Location = new System.Drawing.Point(108, 42);
            this._fields_panel.Name = "_fields_panel";
            this._fields_panel.Size = new System.Drawing.Size(360, 60);
            this._fields_panel.TabIndex = 1;
            // 
            // _reservation_label
            // 
            this._reservation_label.Location = new System.Drawing.Point(12, 113);
            this._reservation_label.Name = "_reservation_label";
            this._reservation_label.Size = new System.Drawing.Size(90, 20);
            // 
            // _count_textBox
            // 
            this._count_textBox.Location = new System.Drawing.Point(108, 110);
            this._count_textBox.Name = "_count_textBox";
            this._count_textBox.Size = new System.Drawing.Size(60, 20);
            this._count_textBox.TabIndex = 2;
            this._count_textBox.Text = "1";
            // 
            // _ok_button
            // 
            this._ok_button.Location = new System.Drawing.Point(262, 145);
            this._ok_button.Name = "_ok_button";
            this._ok_button.Size = new System.Drawing.Size(100, 28);
            this._ok_button.TabIndex = 3;
            this._ok_button.UseVisualStyleBackColor = true;
            this._ok_button.Click += new System.EventHandler(this._ok_button_Click);
            // 
            // _cancel_button
            // 
            this._cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancel_button.Location = new System.Drawing.Point(368, 145);
            this._cancel_button.Name = "_cancel_button";
            this._cancel_button.Size = new System.Drawing.Size(100, 28);
            this._cancel_button.TabIndex = 4;
            this._cancel_button.UseVisualStyleBackColor = true;
            // 
            // NumberReservationDialog
            // 
            this.AcceptButton = this._ok_button;
            this.CancelButton = this._cancel_button;
            this.ClientSize = new System.Drawing.Size(480, 185);
            this.Controls.Add(this._scheme_label);
            this.Controls.Add(this._scheme_comboBox);
            this.Controls.Add(this._number_label);
            this.Controls.Add(this._fields_panel);
            this.Controls.Add(this._reservation_label);
            this.Controls.Add(this._count_textBox);
            this.Controls.Add(this._ok_button);
            this.Controls.Add(this._cancel_button);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NumberReservationDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
