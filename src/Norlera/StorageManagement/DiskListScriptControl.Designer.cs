namespace Quest.Toad.SqlServer.Norlera.StorageManagement
{
    partial class DiskListScriptControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.MemoEdit memoScript;
        private DevExpress.XtraEditors.PanelControl panelButtons;
        private DevExpress.XtraEditors.LabelControl labelStep;
        private DevExpress.XtraEditors.SimpleButton buttonOffline;
        private DevExpress.XtraEditors.SimpleButton buttonFilesMoved;
        private DevExpress.XtraEditors.SimpleButton buttonModifyFiles;
        private DevExpress.XtraEditors.SimpleButton buttonOnline;
        private DevExpress.XtraEditors.SimpleButton buttonCancelAll;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.memoScript = new DevExpress.XtraEditors.MemoEdit();
            this.panelButtons = new DevExpress.XtraEditors.PanelControl();
            this.labelStep = new DevExpress.XtraEditors.LabelControl();
            this.buttonOffline = new DevExpress.XtraEditors.SimpleButton();
            this.buttonFilesMoved = new DevExpress.XtraEditors.SimpleButton();
            this.buttonModifyFiles = new DevExpress.XtraEditors.SimpleButton();
            this.buttonOnline = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCancelAll = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.memoScript.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons)).BeginInit();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // memoScript
            // 
            this.memoScript.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.memoScript, "");
            this.helpTopicProvider.SetHelpTopic(this.memoScript, "");
            this.memoScript.Location = new System.Drawing.Point(0, 0);
            this.memoScript.Name = "memoScript";
            this.memoScript.Properties.Appearance.Font = new System.Drawing.Font("Courier New", 9F);
            this.memoScript.Properties.Appearance.Options.UseFont = true;
            this.memoScript.Properties.ReadOnly = true;
            this.memoScript.Size = new System.Drawing.Size(813, 158);
            this.memoScript.TabIndex = 0;
            // 
            // panelButtons
            // 
            this.panelButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelButtons.Controls.Add(this.labelStep);
            this.panelButtons.Controls.Add(this.buttonOffline);
            this.panelButtons.Controls.Add(this.buttonFilesMoved);
            this.panelButtons.Controls.Add(this.buttonModifyFiles);
            this.panelButtons.Controls.Add(this.buttonOnline);
            this.panelButtons.Controls.Add(this.buttonCancelAll);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.helpTopicProvider.SetHelpFile(this.panelButtons, "");
            this.helpTopicProvider.SetHelpTopic(this.panelButtons, "");
            this.panelButtons.Location = new System.Drawing.Point(0, 158);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(813, 34);
            this.panelButtons.TabIndex = 1;
            // 
            // buttonOffline
            // 
            this.helpTopicProvider.SetHelpFile(this.buttonOffline, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonOffline, "");
            this.buttonOffline.Location = new System.Drawing.Point(6, 6);
            this.buttonOffline.Name = "buttonOffline";
            this.buttonOffline.Size = new System.Drawing.Size(110, 23);
            this.buttonOffline.TabIndex = 0;
            this.buttonOffline.Text = "Take Offline";
            this.buttonOffline.Click += new System.EventHandler(this.ButtonOfflineClick);
            // 
            // buttonFilesMoved
            // 
            this.helpTopicProvider.SetHelpFile(this.buttonFilesMoved, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonFilesMoved, "");
            this.buttonFilesMoved.Location = new System.Drawing.Point(122, 6);
            this.buttonFilesMoved.Name = "buttonFilesMoved";
            this.buttonFilesMoved.Size = new System.Drawing.Size(100, 23);
            this.buttonFilesMoved.TabIndex = 1;
            this.buttonFilesMoved.Text = "Files Moved";
            this.buttonFilesMoved.Click += new System.EventHandler(this.ButtonFilesMovedClick);
            // 
            // buttonModifyFiles
            // 
            this.helpTopicProvider.SetHelpFile(this.buttonModifyFiles, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonModifyFiles, "");
            this.buttonModifyFiles.Location = new System.Drawing.Point(228, 6);
            this.buttonModifyFiles.Name = "buttonModifyFiles";
            this.buttonModifyFiles.Size = new System.Drawing.Size(100, 23);
            this.buttonModifyFiles.TabIndex = 2;
            this.buttonModifyFiles.Text = "Modify Files";
            this.buttonModifyFiles.Click += new System.EventHandler(this.ButtonModifyFilesClick);
            // 
            // buttonOnline
            // 
            this.helpTopicProvider.SetHelpFile(this.buttonOnline, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonOnline, "");
            this.buttonOnline.Location = new System.Drawing.Point(334, 6);
            this.buttonOnline.Name = "buttonOnline";
            this.buttonOnline.Size = new System.Drawing.Size(100, 23);
            this.buttonOnline.TabIndex = 3;
            this.buttonOnline.Text = "Bring Online";
            this.buttonOnline.Click += new System.EventHandler(this.ButtonOnlineClick);
            // 
            // buttonCancelAll
            // 
            this.helpTopicProvider.SetHelpFile(this.buttonCancelAll, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonCancelAll, "");
            this.buttonCancelAll.Location = new System.Drawing.Point(440, 6);
            this.buttonCancelAll.Name = "buttonCancelAll";
            this.buttonCancelAll.Size = new System.Drawing.Size(90, 23);
            this.buttonCancelAll.TabIndex = 4;
            this.buttonCancelAll.Text = "Cancel All";
            this.buttonCancelAll.Click += new System.EventHandler(this.ButtonCancelAllClick);
            // 
            // labelStep
            // 
            this.helpTopicProvider.SetHelpFile(this.labelStep, "");
            this.helpTopicProvider.SetHelpTopic(this.labelStep, "");
            this.labelStep.Location = new System.Drawing.Point(542, 11);
            this.labelStep.Name = "labelStep";
            this.labelStep.Size = new System.Drawing.Size(0, 13);
            this.labelStep.TabIndex = 5;
            // 
            // DiskListScriptControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.memoScript);
            this.Controls.Add(this.panelButtons);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "DiskListScriptControl";
            this.Size = new System.Drawing.Size(813, 192);
            ((System.ComponentModel.ISupportInitialize)(this.memoScript.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelButtons)).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.panelButtons.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
