namespace ValteNo
{
    partial class ResultWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region *** Declarations ***

        private System.Windows.Forms.Button _export_button;
        private System.Windows.Forms.Button _end_button;
        private System.Windows.Forms.TextBox _messgeText_textBox;
        private System.Windows.Forms.Button _copyToClipboard_button;

        #endregion

        #region *** Protected methods ***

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

        #endregion

        #region *** Windows methods ***

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResultWindow));
            this._export_button = new System.Windows.Forms.Button();
            this._end_button = new System.Windows.Forms.Button();
            this._messgeText_textBox = new System.Windows.Forms.TextBox();
            this._copyToClipboard_button = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _export_button
            // 
            this._export_button.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this._export_button, "_export_button");
            this._export_button.Name = "_export_button";
            this._export_button.UseVisualStyleBackColor = true;
            this._export_button.Click += new System.EventHandler(this._export_button_Click);
            // 
            // _end_button
            // 
            this._end_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._end_button, "_end_button");
            this._end_button.Name = "_end_button";
            this._end_button.UseVisualStyleBackColor = true;
            // 
            // _messgeText_textBox
            // 
            this._messgeText_textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this._messgeText_textBox, "_messgeText_textBox");
            this._messgeText_textBox.Name = "_messgeText_textBox";
            this._messgeText_textBox.ReadOnly = true;
            // 
            // _copyToClipboard_button
            // 
            resources.ApplyResources(this._copyToClipboard_button, "_copyToClipboard_button");
            this._copyToClipboard_button.Name = "_copyToClipboard_button";
            this._copyToClipboard_button.UseVisualStyleBackColor = true;
            this._copyToClipboard_button.Click += new System.EventHandler(this._copyToClipboard_button_Click);
            // 
            // ResultWindow
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this._copyToClipboard_button);
            this.Controls.Add(this._messgeText_textBox);
            this.Controls.Add(this._end_button);
            this.Controls.Add(this._export_button);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ResultWindow";
            this.Load += new System.EventHandler(this.ResultWindow_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
