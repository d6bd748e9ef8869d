namespace Quest.Toad.SqlServer.Norlera.IndexFragmentation
{
    partial class ErrorViewerForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView listErrors;
        private System.Windows.Forms.ColumnHeader columnDatabase;
        private System.Windows.Forms.ColumnHeader columnError;
        private DevExpress.XtraEditors.MemoEdit memoError;
        private DevExpress.XtraEditors.PanelControl panelButtons;
        private DevExpress.XtraEditors.SimpleButton btnClose;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.listErrors = new System.Windows.Forms.ListView();
            this.columnDatabase = new System.Windows.Forms.ColumnHeader();
            this.columnError = new System.Windows.Forms.ColumnHeader();
            this.memoError = new DevExpress.XtraEditors.MemoEdit();
            this.panelButtons = new DevExpress.XtraEditors.PanelControl();
            this.btnClose = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.memoError.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons)).BeginInit();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // listErrors
            // 
            this.listErrors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnDatabase,
            this.columnError});
            this.listErrors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listErrors.FullRowSelect = true;
            this.helpTopicProvider.SetHelpFile(this.listErrors, "");
            this.helpTopicProvider.SetHelpTopic(this.listErrors, "");
            this.listErrors.HideSelection = false;
            this.listErrors.Location = new System.Drawing.Point(0, 0);
            this.listErrors.MultiSelect = false;
            this.listErrors.Name = "listErrors";
            this.listErrors.Size = new System.Drawing.Size(584, 220);
            this.listErrors.TabIndex = 0;
            this.listErrors.View = System.Windows.Forms.View.Details;
            this.listErrors.SelectedIndexChanged += new System.EventHandler(this.ListErrorsSelectedIndexChanged);
            // 
            // columnDatabase
            // 
            this.columnDatabase.Text = "Database";
            this.columnDatabase.Width = 160;
            // 
            // columnError
            // 
            this.columnError.Text = "Error";
            this.columnError.Width = 400;
            // 
            // memoError
            // 
            this.memoError.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.helpTopicProvider.SetHelpFile(this.memoError, "");
            this.helpTopicProvider.SetHelpTopic(this.memoError, "");
            this.memoError.Location = new System.Drawing.Point(0, 220);
            this.memoError.Name = "memoError";
            this.memoError.Properties.ReadOnly = true;
            this.memoError.Size = new System.Drawing.Size(584, 100);
            this.memoError.TabIndex = 1;
            // 
            // panelButtons
            // 
            this.panelButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelButtons.Controls.Add(this.btnClose);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.helpTopicProvider.SetHelpFile(this.panelButtons, "");
            this.helpTopicProvider.SetHelpTopic(this.panelButtons, "");
            this.panelButtons.Location = new System.Drawing.Point(0, 320);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(584, 36);
            this.panelButtons.TabIndex = 2;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.helpTopicProvider.SetHelpFile(this.btnClose, "");
            this.helpTopicProvider.SetHelpTopic(this.btnClose, "");
            this.btnClose.Location = new System.Drawing.Point(497, 7);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Close";
            // 
            // ErrorViewerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(584, 356);
            this.Controls.Add(this.listErrors);
            this.Controls.Add(this.memoError);
            this.Controls.Add(this.panelButtons);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "ErrorViewerForm";
            this.ShowIcon = false;
            this.Text = "Errors";
            ((System.ComponentModel.ISupportInitialize)(this.memoError.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons)).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
