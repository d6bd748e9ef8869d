#region Using Directives

using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;

#endregion

namespace Quest.Toad.SqlServer.Doe.DBMail
{
    partial class DBMailEditForm
    {
        private Quest.Toad.Doe.Base.DoePageControl doePageControlGeneral;
        private Quest.Toad.SqlServer.Doe.DBMail.DBMailPropertiesEditorControl dbMailPropertiesEditControl;

        private Quest.Toad.Doe.Base.DoePageControl doePageControlSecurity;
        private Quest.Toad.SqlServer.Doe.DBMail.DBMailSecurityControl dbMailSecurityControl;

        private System.Windows.Forms.ErrorProvider errorProvider;

        private Quest.Toad.Doe.Base.DoePageControl doePageControlProfiles;
        private Quest.Toad.SqlServer.Doe.DBMail.DBMailProfilesControl dbMailProfilesControl;

        private Quest.Toad.Doe.Base.DoePageControl doePageControlAccounts;
        private Quest.Toad.SqlServer.Doe.DBMail.DBMailAccountsControl dbMailAccountsControl;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if (disposing)
            {
                if (dbMailProperties != null)
                {
                    if (dbMailProfilesControl != null)
                    {
                        dbMailProfilesControl.ProfileAccountChanged -= new DataTableCellChangedHandler (dbMailProperties.OnProfileAccountChanged);
                    }
                }
                if (components != null)
                {
                    components.Dispose ();
                }
            }
            base.Dispose (disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent ()
        {
            this.components = new System.ComponentModel.Container ();
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (DBMailEditForm));
            this.doePageControlGeneral = new Quest.Toad.Doe.Base.DoePageControl ();
            this.dbMailPropertiesEditControl = new Quest.Toad.SqlServer.Doe.DBMail.DBMailPropertiesEditorControl ();
            this.doePageControlSecurity = new Quest.Toad.Doe.Base.DoePageControl ();
            this.dbMailSecurityControl = new Quest.Toad.SqlServer.Doe.DBMail.DBMailSecurityControl ();
            this.errorProvider = new System.Windows.Forms.ErrorProvider (this.components);
            this.doePageControlProfiles = new Quest.Toad.Doe.Base.DoePageControl ();
            this.dbMailProfilesControl = new Quest.Toad.SqlServer.Doe.DBMail.DBMailProfilesControl ();
            this.doePageControlAccounts = new Quest.Toad.Doe.Base.DoePageControl ();
            this.dbMailAccountsControl = new Quest.Toad.SqlServer.Doe.DBMail.DBMailAccountsControl ();
            this.doePageControlGeneral.SuspendLayout ();
            this.doePageControlSecurity.SuspendLayout ();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit ();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit ();
            this.SuspendLayout ();
            // 
            // doePageControlGeneral
            // 
            this.doePageControlGeneral.Controls.Add (this.dbMailPropertiesEditControl);
            this.doePageControlGeneral.Description = null;
            helpTopicProvider.SetHelpFile (this.doePageControlGeneral, "Toad.chm");
            helpTopicProvider.SetHelpTopic (this.doePageControlGeneral, "Database_Browser\\Navigate_Object_Editors.htm");
            this.doePageControlGeneral.ImageIndex = 44;
            resources.ApplyResources (this.doePageControlGeneral, "doePageControlGeneral");
            this.doePageControlGeneral.Name = "doePageControlGeneral";
            this.doePageControlGeneral.ShowLabel = false;
            this.doePageControlGeneral.ShowPage = true;
            toolTip.SetSuperTip (this.doePageControlGeneral, null);
            // 
            // dbMailPropertiesEditControl
            // 
            resources.ApplyResources (this.dbMailPropertiesEditControl, "dbMailPropertiesEditControl");
            helpTopicProvider.SetHelpFile (this.dbMailPropertiesEditControl, "");
            helpTopicProvider.SetHelpTopic (this.dbMailPropertiesEditControl, "");
            this.dbMailPropertiesEditControl.MinimumSize = new System.Drawing.Size (498, 538);
            this.dbMailPropertiesEditControl.Name = "dbMailPropertiesEditControl";
            this.dbMailPropertiesEditControl.SelectedObject = null;
            toolTip.SetSuperTip (this.dbMailPropertiesEditControl, null);
            // 
            // doePageControlSecurity
            // 
            this.doePageControlSecurity.Controls.Add (this.dbMailSecurityControl);
            this.doePageControlSecurity.Description = null;
            resources.ApplyResources (this.doePageControlSecurity, "doePageControlSecurity");
            helpTopicProvider.SetHelpFile (this.doePageControlSecurity, "Toad.chm");
            helpTopicProvider.SetHelpTopic (this.doePageControlSecurity, "Database_Browser\\Navigate_Object_Editors.htm");
            this.doePageControlSecurity.ImageIndex = 44;
            this.doePageControlSecurity.Name = "doePageControlSecurity";
            this.doePageControlSecurity.ShowLabel = false;
            this.doePageControlSecurity.ShowPage = true;
            toolTip.SetSuperTip (this.doePageControlSecurity, null);
            // 
            // dbMailSecurityControl
            // 
            resources.ApplyResources (this.dbMailSecurityControl, "dbMailSecurityControl");
            helpTopicProvider.SetHelpFile (this.dbMailSecurityControl, "");
            helpTopicProvider.SetHelpTopic (this.dbMailSecurityControl, "");
            this.dbMailSecurityControl.MinimumSize = new System.Drawing.Size (498, 434);
            this.dbMailSecurityControl.Name = "dbMailSecurityControl";
            toolTip.SetSuperTip (this.dbMailSecurityControl, null);
            this.dbMailSecurityControl.TabStop = false;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // doePageControlProfiles
            // 
            this.doePageControlProfiles.Controls.Add (this.dbMailProfilesControl);
            this.doePageControlProfiles.Description = null;
            helpTopicProvider.SetHelpFile (this.doePageControlProfiles, "Toad.chm");
            helpTopicProvider.SetHelpTopic (this.doePageControlProfiles, "Database_Browser\\Navigate_Object_Editors.htm");
            this.doePageControlProfiles.ImageIndex = 44;
            resources.ApplyResources (this.doePageControlProfiles, "doePageControlProfiles");
            this.doePageControlProfiles.Name = "doePageControlProfiles";
            this.doePageControlProfiles.ShowLabel = false;
            this.doePageControlProfiles.ShowPage = true;
            toolTip.SetSuperTip (this.doePageControlProfiles, null);
            // 
            // dbMailProfilesControl
            // 
            resources.ApplyResources (this.dbMailProfilesControl, "dbMailProfilesControl");
            helpTopicProvider.SetHelpFile (this.dbMailProfilesControl, "");
            helpTopicProvider.SetHelpTopic (this.dbMailProfilesControl, "");
            this.dbMailProfilesControl.MinimumSize = new System.Drawing.Size (498, 434);
            this.dbMailProfilesControl.Name = "dbMailProfilesControl";
            toolTip.SetSuperTip (this.dbMailProfilesControl, null);
            this.dbMailProfilesControl.TabStop = false;
            // 
            // doePageControlAccounts
            // 
            this.doePageControlAccounts.Controls.Add (this.dbMailAccountsControl);
            this.doePageControlAccounts.Description = null;
            helpTopicProvider.SetHelpFile (this.doePageControlAccounts, "Toad.chm");
            helpTopicProvider.SetHelpTopic (this.doePageControlAccounts, "Database_Browser\\Navigate_Object_Editors.htm");
            this.doePageControlAccounts.ImageIndex = 44;
            resources.ApplyResources (this.doePageControlAccounts, "doePageControlAccounts");
            this.doePageControlAccounts.Name = "doePageControlAccounts";
            this.doePageControlAccounts.ShowLabel = false;
            this.doePageControlAccounts.ShowPage = true;
            toolTip.SetSuperTip (this.doePageControlAccounts, null);
            // 
            // dbMailAccountsControl
            // 
            resources.ApplyResources (this.dbMailAccountsControl, "dbMailAccountsControl");
            helpTopicProvider.SetHelpFile (this.dbMailAccountsControl, "");
            helpTopicProvider.SetHelpTopic (this.dbMailAccountsControl, "");
            this.dbMailAccountsControl.MinimumSize = new System.Drawing.Size (498, 434);
            this.dbMailAccountsControl.Name = "dbMailAccountsControl";
            toolTip.SetSuperTip (this.dbMailAccountsControl, null);
            this.dbMailAccountsControl.TabStop = false;
            // 
            // $this
            // 
            resources.ApplyResources (this, "$this");
            this.Controls.Add (this.doePageControlGeneral);
            this.Controls.Add (this.doePageControlProfiles);
            this.Controls.Add (this.doePageControlAccounts);
            this.Controls.Add (this.doePageControlSecurity);
            helpTopicProvider.SetHelpFile (this, "Toad.chm");
            helpTopicProvider.SetHelpTopic (this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "DBMailEditForm";
            this.Pages.AddRange (new Quest.Toad.Doe.Base.DoePageControl[] {
            this.doePageControlGeneral,
            this.doePageControlAccounts,
            this.doePageControlProfiles,
            this.doePageControlSecurity});
            this.ShowRefresh = false;
            this.ShowSqlPage = true;
            toolTip.SetSuperTip (this, null);
            this.Controls.SetChildIndex (this.doePageControlSecurity, 3);
            this.Controls.SetChildIndex (this.doePageControlProfiles, 2);
            this.Controls.SetChildIndex (this.doePageControlAccounts, 1);
            this.Controls.SetChildIndex (this.doePageControlGeneral, 0);
            this.doePageControlGeneral.ResumeLayout (false);
            this.doePageControlSecurity.ResumeLayout (false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit ();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit ();
            this.ResumeLayout (false);

        }
        #endregion
    }
}
