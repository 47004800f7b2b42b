namespace ValteNo
{
    partial class AboutForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region *** Declarations ***

        private System.Windows.Forms.PictureBox _icon_pictureBox;
        private System.Windows.Forms.TableLayoutPanel _values_table;
        private System.Windows.Forms.Button _ok_button;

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
            this._icon_pictureBox = new System.Windows.Forms.PictureBox();
            this._values_table = new System.Windows.Forms.TableLayoutPanel();
            this._ok_button = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _icon_pictureBox
            // 
            this._icon_pictureBox.Location = new System.Drawing.Point(12, 12);
            this._icon_pictureBox.Name = "_icon_pictureBox";
            this._icon_pictureBox.Size = new System.Drawing.Size(32, 32);
            this._icon_pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // _values_table
            // 
            this._values_table.AutoSize = true;
            this._values_table.ColumnCount = 2;
            this._values_table.Location = new System.Drawing.Point(56, 12);
            this._values_table.Name = "_values_table";
            this._values_table.Size = new System.Drawing.Size(392, 150);
            // 
            // _ok_button
            // 
            this._ok_button.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._ok_button.Location = new System.Drawing.Point(348, 175);
            this._ok_button.Name = "_ok_button";
            this._ok_button.Size = new System.Drawing.Size(100, 28);
            this._ok_button.TabIndex = 0;
            this._ok_button.Text = "OK";
            this._ok_button.UseVisualStyleBackColor = true;
            // 
            // AboutForm
            // 
            this.AcceptButton = this._ok_button;
            this.AutoSize = true;
            this.CancelButton = this._ok_button;
            this.ClientSize = new System.Drawing.Size(460, 215);
            this.Controls.Add(this._icon_pictureBox);
            this.Controls.Add(this._values_table);
            this.Controls.Add(this._ok_button);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
