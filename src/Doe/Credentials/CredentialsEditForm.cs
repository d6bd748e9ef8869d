/*
 * Drives a dialog that creates or alters a SQL Server credential. Initialize builds the
 * CredentialProperties object for the chosen action and binds it to the property grid, while the
 * name and identity are typed into CredentialsEditControl. GetScript copies those two values into
 * the properties, validates them, and wraps the properties' script in a notification. Execute asks
 * for confirmation when the password is blank and turns ShowPasswordOpenly on only while
 * base.Execute runs.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.ADPicker;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Credentials;
using Quest.Toad.Notification;
using Quest.Toad.Gui.Confirmations;

namespace Quest.Toad.SqlServer.Doe.Credentials
{
    public sealed class CredentialsEditForm : SqlServerDoeForm
    {
        #region Private Fields

        private IContainer components;
        private CredentialsEditControl CredentialsEdit;
        private BasePropertyGrid credentialsGrid;
        private ErrorProvider errorProvider;

        private DoePageControl dpGeneral;
        private DevExpress.XtraEditors.PanelControl securityPanel;

        private CredentialProperties _credentialproperties;

        #endregion Private Fields

        #region Protected Methods

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CredentialsEditForm));
            this.CredentialsEdit = new Quest.Toad.SqlServer.Doe.Credentials.CredentialsEditControl();
            this.credentialsGrid = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.dpGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.securityPanel = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.dpGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.securityPanel)).BeginInit();
            this.securityPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // CredentialsEdit
            // 
            resources.ApplyResources(this.CredentialsEdit, "CredentialsEdit");
            this.helpTopicProvider.SetHelpFile(this.CredentialsEdit, "");
            this.helpTopicProvider.SetHelpTopic(this.CredentialsEdit, "");
            this.CredentialsEdit.Identity = "";
            this.CredentialsEdit.Name = "CredentialsEdit";
            this.CredentialsEdit.NameCredential = "";
            this.CredentialsEdit.Height = 30;
            // 
            // credentialsGrid
            // 
            this.credentialsGrid.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.credentialsGrid, "credentialsGrid");
            this.helpTopicProvider.SetHelpFile(this.credentialsGrid, "");
            this.helpTopicProvider.SetHelpTopic(this.credentialsGrid, "");
            this.credentialsGrid.Name = "credentialsGrid";
            this.credentialsGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.credentialsGrid.ToolbarVisible = false;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // dpGeneral
            // 
            this.dpGeneral.Controls.Add(this.securityPanel);
            this.dpGeneral.Controls.Add(this.CredentialsEdit);
            this.dpGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.dpGeneral, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.dpGeneral, "Credentials\\Define_Credential_Properties.htm");
            this.dpGeneral.ImageIndex = 44;
            resources.ApplyResources(this.dpGeneral, "dpGeneral");
            this.dpGeneral.Name = "dpGeneral";
            this.dpGeneral.ShowLabel = false;
            this.dpGeneral.ShowPage = true;
            // 
            // securityPanel
            // 
            this.securityPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.securityPanel.Controls.Add(this.credentialsGrid);
            resources.ApplyResources(this.securityPanel, "securityPanel");
            this.helpTopicProvider.SetHelpFile(this.securityPanel, "");
            this.helpTopicProvider.SetHelpTopic(this.securityPanel, "");
            this.securityPanel.Name = "securityPanel";
            // 
            // CredentialsEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dpGeneral);
            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Credentials\\Define_Credential_Properties.htm");
            this.Name = "CredentialsEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.dpGeneral});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.dpGeneral, 0);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.dpGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.securityPanel)).EndInit();
            this.securityPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        protected override Boolean HandleType(ITrl trl)
        {
            // The form handles a change only when it comes from its own connection and refers to a
            // credential object.
            return trl.Connection == Connection && trl is CredentialTrl;
        }

        #endregion Protected Methods

        #region Constructors

        public CredentialsEditForm()
            : base()
        {
            InitializeComponent();
            // Every name edit is pushed to DatabaseObject through SetNameCredentials.
            this.CredentialsEdit.NameChange += new EventHandler(SetNameCredentials);
            // Set here in the constructor, before Initialize binds SelectedObject to the grid.
            credentialsGrid.SelectedProperty = "Authentication";

            helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
            helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");
        }

        #endregion Constructors

        #region Protected Methods

        protected override void Initialize()
        {
            base.Initialize();
            DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.Credential);
            ScriptCashing = false;
            // Only Alter loads an existing credential; Create, CreateLike and any other action
            // start from a fresh CredentialProperties on the connection.
            if (this.ActionType == EnumActionType.Alter)
            {
                InitializeAlterCredentialDialog();
            }
            else
            {
                InitializeNewCredentialDialog();
            }
            
            // This has to follow the if/else, because _credentialproperties is only created inside
            // one of its branches.
            credentialsGrid.SelectedObject = _credentialproperties;
            CredentialsEdit.Browseidentity += new EventHandler(OnBrowseButton);
        }

        /// <summary>
        /// Initialize parameters for new credential.
        /// </summary>
        private void InitializeNewCredentialDialog()
        {
            _credentialproperties = new CredentialProperties(Connection);
        }

        /// <summary>
        /// Initialize of the credential properties for altering.
        /// </summary>
        private void InitializeAlterCredentialDialog()
        {
            _credentialproperties = new CredentialProperties(Trl as CredentialTrl, ActionType);
            // Fills the edit control with the name and identity the existing credential was loaded
            // with.
            this.CredentialsEdit.ActivateControl(_credentialproperties.Name, _credentialproperties.Identity);
        }

        /// <summary>
        /// Click handler for Browse button. Show the additional dialog for specifying the security context.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBrowseButton(object sender, EventArgs e)
        {
            // The current identity goes into the picker, and whatever the picker returns replaces
            // it.
            this.CredentialsEdit.Identity = ADPicker.RunDialog(Connection, Handle, this.CredentialsEdit.Identity);
        }

        /// <summary>
        /// Set the database object name from the credential name.
        /// </summary>
        private void SetNameCredentials(object sender, EventArgs e)
        {
            DatabaseObject = this.CredentialsEdit.NameCredential;
        }

        /// <summary>
        /// Retrieve the script for the dialog.
        /// </summary>
        /// <returns>The script.</returns>
        public override ScriptInfo GetScript()
        {
            ScriptInfo script = new ScriptInfo();

            // This must run before CheckForErrors, which reads Name and Identity from
            // _credentialproperties while the user typed them into the edit control; the password
            // fields are edited straight on the bound grid object.
            UpdateCredentialsProperties();
            // Error processing
            if (!CheckForErrors(script))
            {
                // On validation failure the script carries only its Errors list and no
                // notification.
                return script;
            }

            ObjectActivity curActivity;
            ITrl thisTrl;
            if (IsCreate)
            {
                // For a create, a new trl string is derived from the current Trl, with the
                // credential name as DatabaseObject and the identity as the single Extra item, so
                // the notification points at the new object.
                thisTrl = new CredentialTrl(new TrlParser(Trl) { DatabaseObject = _credentialproperties.Name, Extra = new[] { _credentialproperties.Identity } }.ToString(), Connection); // Create
                curActivity = ObjectActivity.Created;
            }
            else
            {
                curActivity = ObjectActivity.Modified;
                // For an alter, the notification reuses the trl the form was opened with.
                thisTrl = Trl as CredentialTrl; // Alter
            }

            NotificationInfo info = new NotificationInfo(curActivity, thisTrl);
            info.Append(_credentialproperties.GetScript());
            script.NotificationInfo.Add(info);

            return script;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (this.ActionType == EnumActionType.CreateLike || this.ActionType == EnumActionType.Create)
            {
                CredentialsEdit.SetFocus();
            }
        }

        protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(String propertiesTrlLocation, IConnection connection)
        {
            return new CredentialPropertiesTrl(propertiesTrlLocation, connection);
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Collects every problem instead of stopping at the first one and returns true only when
        /// no error was added. Name is required unless altering, identity is always required, and
        /// the password pair is compared only when both name and identity are present. Example:
        /// altering with an empty name and mismatched passwords adds no error, because the name
        /// check is skipped and the password check needs a non-empty name.
        /// </summary>
        private bool CheckForErrors(ScriptInfo script)
        {
            // Clears markers from the previous attempt so fields that are now valid lose their
            // error icon.
            errorProvider.Clear();
            // Name
            if (string.IsNullOrEmpty(_credentialproperties.Name) && this.ActionType != EnumActionType.Alter)
            {
                ScriptError scriptError = new ScriptError(Global.GetString(typeof(CredentialsEditForm), "Missing Name"), Global.GetString(typeof(CredentialsEditForm), "You must specify a credential name"), dpGeneral, CredentialsEdit.MissingNameExceptionPlace, null);
                errorProvider.SetError(CredentialsEdit.MissingNameExceptionPlace, scriptError.Description);
                script.Errors.Add(scriptError);
            }
            // Identity
            if (string.IsNullOrEmpty(_credentialproperties.Identity))
            {
                ScriptError scriptError = new ScriptError(Global.GetString(typeof(CredentialsEditForm), "Missing Identity"), Global.GetString(typeof(CredentialsEditForm), "You must specify a identity"), dpGeneral, CredentialsEdit.MissingIdentityExceptionPlace, null);
                errorProvider.SetError(CredentialsEdit.MissingIdentityExceptionPlace, scriptError.Description);
                script.Errors.Add(scriptError);
            }
            // Comfirm password
            if (!string.IsNullOrEmpty(_credentialproperties.Name) && !string.IsNullOrEmpty(_credentialproperties.Identity)
                && (_credentialproperties.ConfirmPassword != _credentialproperties.Password))
            {
                ScriptError scriptError = new ScriptError(Global.GetString(typeof(CredentialsEditForm), "Invalid Password"), 
                    Global.GetString(typeof(CredentialsEditForm), "Password and confirm password do not match"), dpGeneral, credentialsGrid, "ConfirmPassword");
                errorProvider.SetError(credentialsGrid, scriptError.Description);
                script.Errors.Add(scriptError); 
            }
            return script.Errors.Count <= 0;
        }

        private void UpdateCredentialsProperties()
        {
            _credentialproperties.Name = CredentialsEdit.NameCredential;
            _credentialproperties.Identity = CredentialsEdit.Identity;
        }

        public override Boolean Execute()
        {
            bool ok = false;
            try
            {
                // Starts as OK so that a non-empty password skips the prompt and goes straight to
                // execution.
                DialogResult dr = DialogResult.OK;
                if (string.IsNullOrEmpty(_credentialproperties.Password))
                {
                        dr = ConfirmationForm.Show(ConfirmationButtons.OkCancelYesNo, Global.GetString(typeof(CredentialsEditForm), "Warning"), Global.GetString(typeof(CredentialsEditForm), "The password is not specified. Do you want to assign a blank password for the credential?"));
                        // On any other answer the general page is shown and the method returns
                        // false.
                        if (dr != DialogResult.Yes && dr != DialogResult.OK)
                            ActivePage = dpGeneral;
				}
                if (dr == DialogResult.OK || dr == DialogResult.Yes)
                {
                    // Lets the generated script contain the password in readable form for this
                    // execution only.
                    _credentialproperties.ScriptOptions.ShowPasswordOpenly = true;
                    ok = base.Execute();
                }
                else
                    ok = false;
            }
            finally
            {
                // Reset in finally so the flag does not stay on after base.Execute, even if it
                // throws.
                _credentialproperties.ScriptOptions.ShowPasswordOpenly = false;
            }
            return ok;
        }
        #endregion Private Methods
    }
}
