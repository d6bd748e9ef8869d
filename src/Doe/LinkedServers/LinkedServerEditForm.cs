/*
 * Object editor for creating or changing a linked server. It has a General page for properties, a
 * Security page for login mappings and a script page. Pages are set up lazily: Initialize
 * activates General, which builds the LinkedServerProperties model that both pages share and
 * subscribes to page switches. Security is set up on its first visit. Edits reach the model
 * through change handlers and page switches. GetScript checks the name, loads logins and turns the
 * model's script into notifications, and Execute asks for confirmation on a blank remote password
 * before running.
 */
namespace Quest.Toad.SqlServer.Doe.LinkedServers
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    using Quest.Toad.Db;
    using Quest.Toad.Doe;
    using Quest.Toad.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Common;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Trl;
    using Quest.Toad.SqlServer.Trl.LinkedServers;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;


    using Strings = Quest.Toad.SqlServer.Common.Strings;

    /// <summary>
    /// 	Summary description for LinkedServerEditForm.
    /// </summary>
    public sealed class LinkedServerEditForm : SqlServerDoeForm
    {
        private System.ComponentModel.IContainer components = null;
        private DoePageControl _doePageControlGeneral;
        private LinkedServerPropertiesEditorControl _linkedServerPropertiesEditControl;
        private DoePageControl _doePageControlSecurity;
        private LinkedServerSecurityControl _linkedServerSecurityControl;
        private ErrorProvider errorProvider;

        /// <summary>
        /// Created in ActivatePageGeneral and null until then. GetScript, Execute and the change
        /// handlers dereference it, so they depend on General having been activated.
        /// </summary>
        private LinkedServerProperties _linkedServerProperties = null;

        /// <summary>
        /// These three flags make each one-time step run at most once per form, however often pages
        /// are switched.
        /// </summary>
        private bool _bPageActivatedGeneral = false;
        private bool _bPageActivatedSecurity = false;
        private bool _bLoginsLoaded = false;

        #region Scope: Infrastructure ///////////////////////////////////////////////////////////////

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkedServerEditForm));
            LoginMappedProperties loginMappedProperties1 = new LoginMappedProperties();
            this._doePageControlGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this._linkedServerPropertiesEditControl = new LinkedServerPropertiesEditorControl();
            this._doePageControlSecurity = new Quest.Toad.Doe.Base.DoePageControl();
            this._linkedServerSecurityControl = new LinkedServerSecurityControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._doePageControlGeneral.SuspendLayout();
            this._doePageControlSecurity.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // _doePageControlGeneral
            // 
            this._doePageControlGeneral.Controls.Add(this._linkedServerPropertiesEditControl);
            this._doePageControlGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this._doePageControlGeneral, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlGeneral, "Database_Browser\\Navigate_Object_Editors.htm");
            this._doePageControlGeneral.ImageIndex = 44;
            resources.ApplyResources(this._doePageControlGeneral, "_doePageControlGeneral");
            this._doePageControlGeneral.Name = "_doePageControlGeneral";
            this._doePageControlGeneral.ShowLabel = false;
            this._doePageControlGeneral.ShowPage = true;
            // 
            // _linkedServerPropertiesEditControl
            // 
            resources.ApplyResources(this._linkedServerPropertiesEditControl, "_linkedServerPropertiesEditControl");
            this.helpTopicProvider.SetHelpFile(this._linkedServerPropertiesEditControl, "");
            this.helpTopicProvider.SetHelpTopic(this._linkedServerPropertiesEditControl, "");
            this._linkedServerPropertiesEditControl.LinkedServerName = "";
            this._linkedServerPropertiesEditControl.MinimumSize = new System.Drawing.Size(200, 200);
            this._linkedServerPropertiesEditControl.Name = "_linkedServerPropertiesEditControl";
            this._linkedServerPropertiesEditControl.SelectedObject = null;
            // 
            // _doePageControlSecurity
            // 
            this._doePageControlSecurity.Controls.Add(this._linkedServerSecurityControl);
            this._doePageControlSecurity.Description = null;
            resources.ApplyResources(this._doePageControlSecurity, "_doePageControlSecurity");
            this.helpTopicProvider.SetHelpFile(this._doePageControlSecurity, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlSecurity, "Database_Browser\\Navigate_Object_Editors.htm");
            this._doePageControlSecurity.ImageIndex = 44;
            this._doePageControlSecurity.Name = "_doePageControlSecurity";
            this._doePageControlSecurity.ShowLabel = false;
            this._doePageControlSecurity.ShowPage = true;
            // 
            // _linkedServerSecurityControl
            // 
            resources.ApplyResources(this._linkedServerSecurityControl, "_linkedServerSecurityControl");
            this.helpTopicProvider.SetHelpFile(this._linkedServerSecurityControl, "");
            this.helpTopicProvider.SetHelpTopic(this._linkedServerSecurityControl, "");
            this._linkedServerSecurityControl.MinimumSize = new System.Drawing.Size(498, 434);
            this._linkedServerSecurityControl.Name = "_linkedServerSecurityControl";
            this._linkedServerSecurityControl.TabStop = false;
            loginMappedProperties1.IsImpersonate = false;
            loginMappedProperties1.Name = "";
            loginMappedProperties1.RemoteLoginName = "";
            loginMappedProperties1.RemoteLoginPassword = "";
            this._linkedServerSecurityControl.UnmappedLoginProperties = loginMappedProperties1;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._doePageControlGeneral);
            this.Controls.Add(this._doePageControlSecurity);
            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "LinkedServers\\Define_LinkedServer_Properties.htm");
            this.Name = "LinkedServerEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this._doePageControlGeneral,
            this._doePageControlSecurity});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this._doePageControlSecurity, 0);
            this.Controls.SetChildIndex(this._doePageControlGeneral, 0);
            this._doePageControlGeneral.ResumeLayout(false);
            this._doePageControlSecurity.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion ///////////////////////////////////////////////////////////////////////////////

        #region Scope: Interface ////////////////////////////////////////////////////////////////

        public LinkedServerEditForm()
        {
            InitializeComponent();
            InitializeComponentOwn();

            // SqlPageControl comes from the base form, so its help topic is set here after
            // InitializeComponent rather than in the designer code.
            helpTopicProvider.SetHelpFile(this.SqlPageControl, "Toad.chm");
            helpTopicProvider.SetHelpTopic(this.SqlPageControl, "Database_Browser/SQL_Script.htm");
        }

        public override ScriptInfo GetScript()
        {
            ScriptInfo sciInfo = new ScriptInfo();

            // A script is built only when CheckForErrors adds no errors. Otherwise sciInfo goes
            // back carrying only the errors.
            if (this.CheckForErrors(sciInfo))
            {
                // Logins are loaded here because the Security page may never have been opened, and
                // LoadLogins only acts on its first call.
                this.LoadLogins();

                //generate script
                string strScript = _linkedServerProperties.GetScript(null);

                NotificationInfoCollection nic = _linkedServerProperties.CreateNotifications();
                foreach (NotificationInfo ni in nic)
                {
                    // Every notification gets the same script text appended.
                    ni.Append(strScript);
                }

                sciInfo.NotificationInfo.AddRange(nic);

            }
            return sciInfo;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Without a Trl, General is never activated and _linkedServerProperties stays null.
            if (Trl == null)
            {
                return;
            }

            this.ActivatePageGeneral();
        }

        protected override void NotifySuccess()
        {
            base.NotifySuccess();
        }

        #endregion ///////////////////////////////////////////////////////////////////////////////

        protected override Type TrlType
        {
            get { return typeof(LinkedServerTrl); }
        }

        protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
        {
            return new LinkedServerPropertiesTrl(propertiesTrlLocation, connection);
        }

        #region Scope: Initialization ///////////////////////////////////////////////////////////////

        private void InitializeComponentOwn()
        {
            this.ScriptCashing = false;
            this.DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.LinkedServer);
        }

        #endregion ///////////////////////////////////////////////////////////////////////////////

        #region Scope: Appearance - Controls activation /////////////////////////////////////////////

        private void ActivatePageGeneral()
        {
            if (_bPageActivatedGeneral)
            {
                return;
            }

            // The edit control is activated with the Trl before the model is built. For Create,
            // DatabaseObject is not taken from the parser; the name handler sets it later from the
            // typed name.
            _linkedServerPropertiesEditControl.Activate(Trl, this.ActionType);

            ITrlParser parser = Trl.Parser;
            if (this.ActionType != EnumActionType.Create)
            {
                this.DatabaseObject = parser.DatabaseObject;
            }

            _linkedServerProperties = new LinkedServerProperties(Trl, this.ActionType);

            _linkedServerPropertiesEditControl.SelectedObject = _linkedServerProperties;

            // The flag is set before the subscriptions below, and later calls return at the top,
            // so handlers are never attached twice.
            _bPageActivatedGeneral = true;

            _linkedServerPropertiesEditControl.TextAnyDataChanged += this.OnLinkedServerName_TextAnyDataChanged;
            _linkedServerSecurityControl.TextAnyDataChanged += this.OnSecurity_TextAnyDataChanged;

            this.RefreshUIData();
            // Page switches are handled only from here on, so a switch before General is activated
            // does not touch the null model.
            this.ActivePageChanged += this.OnActivePageChanged_NotInherited;
        }

        private void ActivatePageSecurity()
        {
            if (!_bPageActivatedSecurity)
            {
                // Loaded first because the security control receives the model's Logins and
                // LoginsUnmappedDefault.
                this.LoadLogins();

                _linkedServerSecurityControl.ActivateControl(this.ActionType,
                    _linkedServerProperties.Logins, _linkedServerProperties.LoginsUnmappedDefault);
                _bPageActivatedSecurity = true;
            }
        }

        /// <summary>
        /// Returns true on every call, since the flag is set before the return on the first call.
        /// </summary>
        private bool LoadLogins()
        {
            if (!_bLoginsLoaded)
            {
                _linkedServerProperties.LoadLogins(ActionType);
                _bLoginsLoaded = true;
            }

            return _bLoginsLoaded;
        }

        #endregion ///////////////////////////////////////////////////////////////////////////////

        #region Scope: Controls events handlers /////////////////////////////////////////////////////

        private void OnActivePageChanged_NotInherited(object sender, EventArgs e)
        {
            // Copies the name from the control into the model before any page logic, so the model
            // holds the latest name whichever page is shown.
            RefreshLinkedServerProperties();

            // The page being shown is enabled and the other is disabled. For example, index 1
            // enables Security and disables General. Any other index, such as the script page,
            // disables both but still activates Security, so logins are loaded before scripting.
            switch ((PageIndexID) this.PageIndex)
            {
                case PageIndexID.General:
                    if (!_doePageControlGeneral.Enabled)
                    {
                        _doePageControlGeneral.Enabled = true;
                    }
                    this.ActivatePageGeneral();
                    if (_doePageControlSecurity.Enabled)
                    {
                        _doePageControlSecurity.Enabled = false;
                    }
                    break;
                case PageIndexID.BoundSecurity:
                    if (!_doePageControlSecurity.Enabled)
                    {
                        _doePageControlSecurity.Enabled = true;
                    }
                    this.ActivatePageSecurity();
                    if (_doePageControlGeneral.Enabled)
                    {
                        _doePageControlGeneral.Enabled = false;
                    }
                    break;
                default:
                    if (_doePageControlSecurity.Enabled)
                    {
                        _doePageControlSecurity.Enabled = false;
                    }
                    this.ActivatePageSecurity();
                    if (_doePageControlGeneral.Enabled)
                    {
                        _doePageControlGeneral.Enabled = false;
                    }
                    break;
            }
        }

        #endregion ///////////////////////////////////////////////////////////////////////////////

        private void RefreshUIData()
        {
            _linkedServerPropertiesEditControl.LinkedServerName = _linkedServerProperties.LinkedServerName;
        }

        private void RefreshLinkedServerProperties()
        {
            _linkedServerProperties.LinkedServerName = _linkedServerPropertiesEditControl.LinkedServerName;
        }

        private bool CheckForErrors(ScriptInfo scriptInfo)
        {
            errorProvider.Clear();

            // The two checks are independent and target the same control. When both fail, both
            // errors are added, but the second SetError replaces the first message shown by
            // errorProvider.
            if (DoeUtils.IsBlankOrEmptyString(_linkedServerProperties.LinkedServerName))
            {
                string strTitle = Global.GetString(typeof(LinkedServerEditForm), "Missing Name");
                string strDescription = Global.GetString(typeof(LinkedServerEditForm), "You must specify a linked server name");
                ScriptError scrErr = new ScriptError(strTitle, strDescription, _doePageControlGeneral, this._linkedServerPropertiesEditControl.LinkedServerNameControl.MissingNameExceptionPlace, null);

                scriptInfo.Errors.Add(scrErr);
                errorProvider.SetError(this._linkedServerPropertiesEditControl.LinkedServerNameControl.MissingNameExceptionPlace, scrErr.Description);
            }

            // Reports an invalid name whenever the model's IsLinkedServerNameCorrect check fails;
            // this check is separate from the blank-name check above.
            if (!_linkedServerProperties.IsLinkedServerNameCorrect)
            {
                ScriptError scrErr = new ScriptError(Global.GetString(typeof(LinkedServerEditForm), "Invalid Name"), Global.GetString(typeof(LinkedServerEditForm), "This linked server already exists. Please specify a different name."), _doePageControlGeneral, this._linkedServerPropertiesEditControl.LinkedServerNameControl.MissingNameExceptionPlace, null);

                scriptInfo.Errors.Add(scrErr);
                errorProvider.SetError(this._linkedServerPropertiesEditControl.LinkedServerNameControl.MissingNameExceptionPlace, scrErr.Description);
            }

            // True when no error was added by either check.
            return scriptInfo.Errors.Count <= 0;
        }

        #region Scope: Appearance - Controls events handlers ////////////////////////////////////////

        private void OnLinkedServerName_TextAnyDataChanged(object sender, EventArgs e)
        {
            // Chained assignment: the typed name goes to the model and then to DatabaseObject.
            this.DatabaseObject = _linkedServerProperties.LinkedServerName = _linkedServerPropertiesEditControl.LinkedServerName;
        }

        private void OnSecurity_TextAnyDataChanged(object sender, EventArgs e)
        {
            // Replaces the model's default unmapped login with the control's current settings on
            // every change.
            _linkedServerProperties.LoginsUnmappedDefault = _linkedServerSecurityControl.UnmappedLoginProperties;
        }

        #endregion ///////////////////////////////////////////////////////////////////////////////

        #region Scope: Script appearance ////////////////////////////////////////////////////////////

        public override bool Execute()
        {
            bool bResult = false;

            DialogResult confirmationResults = DialogResult.OK;

            // Confirmation is asked only for Create or CreateLike, when a remote login name is set
            // but its password is empty.
            if (_linkedServerProperties.ActionType == EnumActionType.Create || _linkedServerProperties.ActionType == EnumActionType.CreateLike)
            {
                if (_linkedServerProperties.LoginsUnmappedDefault != null && 
                    !string.IsNullOrEmpty(_linkedServerProperties.LoginsUnmappedDefault.RemoteLoginName) && 
                    string.IsNullOrEmpty(_linkedServerProperties.LoginsUnmappedDefault.RemoteLoginPassword))
                {
                    confirmationResults = Gui.Confirmations.ConfirmationForm.Show(Gui.Confirmations.ConfirmationButtons.YesNo,
                        Strings.GetLocalizedName("Warning"),
                        Strings.GetLocalizedName("Using a blank password is a security risk. Are you sure you want to continue?"));
                    switch (confirmationResults)
                    {
                        case DialogResult.OK:
                        case DialogResult.Yes:
                            break;
                        default:
                            // On any answer other than Yes or OK, the form moves to the Security
                            // page. confirmationResults then fails the check below, so Execute
                            // returns false without running.
                            this.PageIndex = (int)PageIndexID.BoundSecurity;
                            break;
                    }
                }
            }

            if (confirmationResults == DialogResult.OK || confirmationResults == DialogResult.Yes)
            {
                // The password is shown openly only while base.Execute runs. The finally block
                // turns it off again even when Execute throws.
                _linkedServerProperties.ScriptOptions.ShowPasswordOpenly = true;
                try
                {
                    bResult = base.Execute();
                }
                finally
                {
                    _linkedServerProperties.ScriptOptions.ShowPasswordOpenly = false;
                }
            }
            return bResult;
        }

        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();
        }

        #endregion ///////////////////////////////////////////////////////////////////////////////

        #region Scope: Nested ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Values are compared with PageIndex. General and Security follow the order of
        /// Pages.AddRange in InitializeComponent.
        /// </summary>
        private enum PageIndexID
        {
            General = 0,
            BoundSecurity = 1,
            Script = 2,
        }

        #endregion ///////////////////////////////////////////////////////////////////////////////
    }
}
