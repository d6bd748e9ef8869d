/*
 * Shows a database's last backup date and last database-check date on a health-check tab. It plugs
 * into BaseHealthCheckControl in three steps: GetTrl supplies a DatabaseHCMainTrl, PrepareGetData
 * shows placeholder text, and SetData fills in the two value labels.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck
{
    class GeneralTabHealthCheckControl : BaseHealthCheckControl
    {
        private DevExpress.XtraEditors.LabelControl lblLastBackupCaption;
        private DevExpress.XtraEditors.PictureEdit peMain;
        private DevExpress.XtraEditors.LabelControl lblCheckDatabaseCaption;
        private DevExpress.XtraEditors.LabelControl lblLastCheckDatabase;
        private DevExpress.XtraEditors.LabelControl lblLastBackup;
        private DevExpress.XtraEditors.PanelControl mainPanel;

        public GeneralTabHealthCheckControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is the same factory DatabaseHealthCheckInfo calls for its Maintenance check.
        /// </summary>
        protected override SqlTrl GetTrl(IConnection connection, string databaseName)
        {
            return DatabaseHCMainTrl.GetTrl(connection, databaseName);
        }

        protected override void SetData()
        {
            // The is test also rejects null, so the null comparison before it adds nothing, and
            // any other loader type leaves the labels unchanged.
            if (sqlTrl != null && sqlTrl is DatabaseHCMainTrl)
            {
                DateTime? lastBackupDate =
                    ((DatabaseHCMainTrl)sqlTrl).GetLastBackup();
                // A missing date shows the localized Never text; otherwise the nullable's ToString
                // gives the date's default string form in the current culture.
                if (lastBackupDate == null)
                    lblLastBackup.Text = Global.GetString(typeof(GeneralTabHealthCheckControl), "Never");
                else
                    lblLastBackup.Text = lastBackupDate.ToString();

                DateTime? lastCheckDatabaseDate =
                    ((DatabaseHCMainTrl)sqlTrl).GetLastCheck();
                if (lastCheckDatabaseDate == null)
                    lblLastCheckDatabase.Text = Global.GetString(typeof(GeneralTabHealthCheckControl), "Never");
                else
                    lblLastCheckDatabase.Text = lastCheckDatabaseDate.ToString();
            }
        }

        protected override void PrepareGetData()
        {
            // Unlike the Never text in SetData, this placeholder is a literal string and is not
            // localized.
            lblLastBackup.Text = "Reading...";
            lblLastCheckDatabase.Text = "Reading...";
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralTabHealthCheckControl));
            this.mainPanel = new DevExpress.XtraEditors.PanelControl();
            this.lblLastBackupCaption = new DevExpress.XtraEditors.LabelControl();
            this.peMain = new DevExpress.XtraEditors.PictureEdit();
            this.lblCheckDatabaseCaption = new DevExpress.XtraEditors.LabelControl();
            this.lblLastBackup = new DevExpress.XtraEditors.LabelControl();
            this.lblLastCheckDatabase = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.mainPanel)).BeginInit();
            this.mainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.peMain.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.mainPanel.Controls.Add(this.lblLastCheckDatabase);
            this.mainPanel.Controls.Add(this.lblLastBackup);
            this.mainPanel.Controls.Add(this.lblCheckDatabaseCaption);
            this.mainPanel.Controls.Add(this.lblLastBackupCaption);
            this.mainPanel.Controls.Add(this.peMain);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.mainPanel, "");
            this.helpTopicProvider.SetHelpTopic(this.mainPanel, "");
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(493, 209);
            this.mainPanel.TabIndex = 0;
            // 
            // lblLastBackupCaption
            // 
            this.lblLastBackupCaption.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.helpTopicProvider.SetHelpFile(this.lblLastBackupCaption, "");
            this.helpTopicProvider.SetHelpTopic(this.lblLastBackupCaption, "");
            this.lblLastBackupCaption.Location = new System.Drawing.Point(189, 56);
            this.lblLastBackupCaption.Name = "lblLastBackupCaption";
            this.lblLastBackupCaption.Size = new System.Drawing.Size(72, 16);
            this.lblLastBackupCaption.TabIndex = 1;
            this.lblLastBackupCaption.Text = "Last backup:";
            // 
            // peMain
            // 
            this.peMain.EditValue = ((object)(resources.GetObject("peMain.EditValue")));
            this.helpTopicProvider.SetHelpFile(this.peMain, "");
            this.helpTopicProvider.SetHelpTopic(this.peMain, "");
            this.peMain.Location = new System.Drawing.Point(31, 33);
            this.peMain.Name = "peMain";
            this.peMain.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.peMain.Size = new System.Drawing.Size(124, 115);
            this.peMain.TabIndex = 0;
            // 
            // lblCheckDatabaseCaption
            // 
            this.lblCheckDatabaseCaption.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.helpTopicProvider.SetHelpFile(this.lblCheckDatabaseCaption, "");
            this.helpTopicProvider.SetHelpTopic(this.lblCheckDatabaseCaption, "");
            this.lblCheckDatabaseCaption.Location = new System.Drawing.Point(189, 93);
            this.lblCheckDatabaseCaption.Name = "lblCheckDatabaseCaption";
            this.lblCheckDatabaseCaption.Size = new System.Drawing.Size(120, 16);
            this.lblCheckDatabaseCaption.TabIndex = 2;
            this.lblCheckDatabaseCaption.Text = "Last database check:";
            // 
            // lblLastBackup
            // 
            this.lblLastBackup.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.helpTopicProvider.SetHelpFile(this.lblLastBackup, "");
            this.helpTopicProvider.SetHelpTopic(this.lblLastBackup, "");
            this.lblLastBackup.Location = new System.Drawing.Point(326, 56);
            this.lblLastBackup.Name = "lblLastBackup";
            this.lblLastBackup.Size = new System.Drawing.Size(0, 16);
            this.lblLastBackup.TabIndex = 3;
            // 
            // lblLastCheckDatabase
            // 
            this.lblLastCheckDatabase.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.helpTopicProvider.SetHelpFile(this.lblLastCheckDatabase, "");
            this.helpTopicProvider.SetHelpTopic(this.lblLastCheckDatabase, "");
            this.lblLastCheckDatabase.Location = new System.Drawing.Point(326, 93);
            this.lblLastCheckDatabase.Name = "lblLastCheckDatabase";
            this.lblLastCheckDatabase.Size = new System.Drawing.Size(0, 16);
            this.lblLastCheckDatabase.TabIndex = 4;
            // 
            // GeneralTabHealthCheckControl
            // 
            this.Controls.Add(this.mainPanel);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "GeneralTabHealthCheckControl";
            this.Size = new System.Drawing.Size(493, 209);
            ((System.ComponentModel.ISupportInitialize)(this.mainPanel)).EndInit();
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.peMain.Properties)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
