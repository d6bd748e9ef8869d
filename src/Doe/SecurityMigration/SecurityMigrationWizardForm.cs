using System;
using DevExpress.XtraTreeList;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Databases;
using Quest.Toad.SqlServer.Doe.SecurityMigration.Sheets;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.SecurityMigration
{
    /// <summary>
    /// The security migration wizard: the security objects it is started on are migrated to the
    /// databases chosen on the Target Databases page, with the settings of the Options page.
    /// The targets are the servers open in the host; the databases of a server are read when its
    /// branch is first expanded.
    /// </summary>
    public sealed class SecurityMigrationWizardForm : BaseDoeWizardForm
    {
        #region Fields

        private Quest.Toad.Controls.Wizard.WizardPage pageTargets;
        private Quest.Toad.Controls.Wizard.WizardPage pageOptions;
        private TargetDBsSheet targetDBsSheet;
        private OptionsSheet optionsSheet;

        private ServerOrDBProperties _servers;

        #endregion

        #region Constructors

        public SecurityMigrationWizardForm()
        {
            InitializeComponent();
        }

        #endregion

        #region Designer generated code

        private void InitializeComponent()
        {
            this.pageTargets = new Quest.Toad.Controls.Wizard.WizardPage();
            this.pageOptions = new Quest.Toad.Controls.Wizard.WizardPage();
            this.targetDBsSheet = new TargetDBsSheet();
            this.optionsSheet = new OptionsSheet();
            this.wizard1.SuspendLayout();
            this.pageTargets.SuspendLayout();
            this.pageOptions.SuspendLayout();
            this.SuspendLayout();
            //
            // wizard1
            //
            this.wizard1.Controls.Add(this.pageTargets);
            this.wizard1.Controls.Add(this.pageOptions);
            this.wizard1.Pages.AddRange(new Quest.Toad.Controls.Wizard.WizardPage[] {
                this.pageTargets,
                this.pageOptions});
            //
            // pageTargets
            //
            this.pageTargets.Controls.Add(this.targetDBsSheet);
            this.helpTopicProvider.SetHelpFile(this.pageTargets, "");
            this.helpTopicProvider.SetHelpTopic(this.pageTargets, "");
            this.pageTargets.Name = "pageTargets";
            this.pageTargets.PageTitle = Global.GetString(typeof(SecurityMigrationWizardForm), "Target Databases");
            this.pageTargets.Description = Global.GetString(typeof(SecurityMigrationWizardForm), "Check the servers and databases the security objects are migrated to.");
            //
            // targetDBsSheet
            //
            this.targetDBsSheet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.targetDBsSheet, "");
            this.helpTopicProvider.SetHelpTopic(this.targetDBsSheet, "");
            this.targetDBsSheet.Name = "targetDBsSheet";
            this.targetDBsSheet.TabIndex = 0;
            //
            // pageOptions
            //
            this.pageOptions.Controls.Add(this.optionsSheet);
            this.helpTopicProvider.SetHelpFile(this.pageOptions, "");
            this.helpTopicProvider.SetHelpTopic(this.pageOptions, "");
            this.pageOptions.Name = "pageOptions";
            this.pageOptions.PageTitle = Global.GetString(typeof(SecurityMigrationWizardForm), "Options");
            this.pageOptions.Description = Global.GetString(typeof(SecurityMigrationWizardForm), "Set the migration options.");
            //
            // optionsSheet
            //
            this.optionsSheet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.optionsSheet, "");
            this.helpTopicProvider.SetHelpTopic(this.optionsSheet, "");
            this.optionsSheet.Name = "optionsSheet";
            this.optionsSheet.TabIndex = 0;
            //
            // SecurityMigrationWizardForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 420);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "SecurityMigrationWizardForm";
            this.Text = Global.GetString(typeof(SecurityMigrationWizardForm), "Security Migration Wizard");
            this.wizard1.ResumeLayout(false);
            this.pageTargets.ResumeLayout(false);
            this.pageOptions.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The wizard starts on the selected security objects (logins, users, roles) of a
        /// connection.
        /// </summary>
        protected override Type TrlType
        {
            get { return typeof(ITrl); }
        }

        protected override bool HandleMultipleTrls
        {
            get { return true; }
        }

        /// <summary>
        /// Runs once the wizard's connection is set, before the form is shown: the target tree is
        /// filled with the open servers, those of the wizard's own server checked.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            _servers = DatabaseObjectsLoader.LoadServers(Connection != null ? Connection.ConnectOptions : null);
            targetDBsSheet.NeedLoadBranch += targetDBsSheet_NeedLoadBranch;
            targetDBsSheet.ActivateControl(Connection, _servers);
            optionsSheet.ActivateControl();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// A server branch is filled with the server's databases when first expanded.
        /// </summary>
        private void targetDBsSheet_NeedLoadBranch(object sender, BeforeExpandEventArgs e)
        {
            if (e.Node != null)
                SecurityMigrator.LoadDatabases(e.Node);
        }

        #endregion
    }
}
