/*
 * A dialog that creates, creates-like or alters a SQL Server database user. It combines a General
 * page with Permissions, Securables and Extended Properties pages. Pages load lazily: on each page
 * change, ActivatePage maps the index to a flag, runs that page's one-time setup recorded in a bit
 * vector, and disables the other pages. General's setup builds the UserProperties that the other
 * handlers, validation and script building dereference. GetScript validates with CheckForErrors
 * and brings unvisited pages up to date. It then joins the user, extended-property, permission and
 * securable scripts into change notifications, including one for each schema touched.
 */
namespace Quest.Toad.SqlServer.Doe.Users
{
    using Quest.Toad;
    using Quest.Toad.ActionManagement;
    using Quest.Toad.Db;
    using Quest.Toad.Doe;
    using Quest.Toad.Doe.Base;
    using Quest.Toad.Notification;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Common.DoePages;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
    using Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Trl;
    using Quest.Toad.SqlServer.Trl.Schemas;
    using Quest.Toad.SqlServer.Trl.Users;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    public sealed class UserEditForm : SqlServerDoeForm
    {
        /// <summary>
        /// Holds one bit per PageIndexIDFlags value and records which pages have run their setup.
        /// The int indexer tests whether all bits of the mask are set. With None (0) the test is
        /// always true, so None never triggers a handler, and setting it changes nothing.
        /// </summary>
        private BitVector32 _bv32PagesActivated = new BitVector32(0);
        private IContainer components;        
        private DoePageControl doePage1;
        private UserEditControl userEditControl;                
        private ErrorProvider errorProvider;        
        private UserProperties _userProperties;
        private PermissionsPageControl _permissionsPageControl;        
        private SecurablesPropertiesPage _securablesPropertiesPage;
        private ExtendedPropertiesPage pageExtended;

        /// <summary>
        /// ActivatePage uses these values as positions in SelectPageList.Items. General through
        /// ExtProperties follow the order in which pages are added here: doePage1 in
        /// InitializeComponent, then permissions, securables and extended properties in
        /// InitializeComponentOwn.
        /// </summary>
        private enum PageIndexID
        {
            None = -1,
            General = 0,
            Permissions,
            Securables,
            ExtProperties,
            Schedule,
            GroupExecution,
            Script,
        }

        /// <summary>
        /// Each page has one bit so the value can serve directly as a BitVector32 mask.
        /// </summary>
        [Flags]
        enum PageIndexIDFlags
        {
            None = 0x0000,
            General = 0x0001,
            Permissions = 0x0002,
            Securables = 0x0004,
            ExtProperties = 0x0008,
            Schedule = 0x0010,
            GroupExecution = 0x0020,
            Script = 0x0040,
        }

        /// <summary>
        /// InitializeComponent must run first so doePage1 is the first page before the other three
        /// are appended.
        /// </summary>
        public UserEditForm()
        {
            InitializeComponent();
            InitializeComponentOwn();
        }

        /// <summary>
        /// Starts with the UI disabled; OnGeneralActivated enables it once the user properties
        /// exist.
        /// </summary>
        private void InitializeComponentOwn()
        {
            DisableUI();

            _permissionsPageControl = new PermissionsPageControl();
            Controls.Add(_permissionsPageControl);
            Pages.Add(_permissionsPageControl);

            _securablesPropertiesPage = new SecurablesPropertiesPage();
            Controls.Add(_securablesPropertiesPage);
            Pages.Add(_securablesPropertiesPage);

            this.pageExtended = new ExtendedPropertiesPage();
            this.Controls.Add(this.pageExtended);
            this.Pages.Add(this.pageExtended);

            // The extended properties page and the SQL page each get their own help file and
            // topic, separate from the form's.
            this.helpTopicProvider.SetHelpFile(this.pageExtended, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.pageExtended, "Define_Extended_Properties.htm");

            this.helpTopicProvider.SetHelpFile(this.SqlPageControl, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this.SqlPageControl, @"Database_Browser/SQL_Script.htm");

            ScriptCashing = false;
        }

        #region Initialize and UI events

        /// <summary>
        /// AutoCommit is on only for servers below major version 9: version 8 gives true, 9 or
        /// later gives false.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            AutoCommit = Connection.Version.Major < 9;
        }

        protected override System.Type TrlType
        {
            get { return typeof(UserTrl); }
        }

        /// <summary>
        /// The handlers are attached after base.OnLoad. The extended page's closing handler runs on
        /// FormClosingBefore, and page switches go to ActivatePage.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.FormClosingBefore += this.pageExtended.OnFormClosingBeforeHandler;
            this.ActivePageChanged += OnActivePageChanged_NotInherited;
        }

        /// <summary>
        /// This is a internal setting which leads to activate Schedule and GroupExecutuion pages with first activating General page
        /// </summary>
        /// <returns></returns>
        protected override bool LoadOrNotGroupExecutionPage()
        {
            return true;
        }

        /// <summary>
        /// Only the four pages with setup handlers map to a flag. Schedule, GroupExecution, Script
        /// and None all become None, which OnPageActivated ignores.
        /// </summary>
        static PageIndexIDFlags ConvertFrom(PageIndexID pageIndexID)
        {
            PageIndexIDFlags pageIndexIDFlags = PageIndexIDFlags.None;

            switch (pageIndexID)
            {
                case PageIndexID.General:
                    pageIndexIDFlags = PageIndexIDFlags.General;
                    break;

                case PageIndexID.Permissions:
                    pageIndexIDFlags = PageIndexIDFlags.Permissions;
                    break;

                case PageIndexID.Securables:
                    pageIndexIDFlags = PageIndexIDFlags.Securables;
                    break;

                case PageIndexID.ExtProperties:
                    pageIndexIDFlags = PageIndexIDFlags.ExtProperties;
                    break;

                default:
                    break;
            }

            return pageIndexIDFlags;
        }

        /// <summary>
        /// Runs once per form, guarded by the bit vector. It builds a fresh UserProperties from Trl
        /// and ActionType, which every later step shares.
        /// </summary>
        private void OnGeneralActivated(Object oSender, EventArgs eventArgsUnused)
        {
            _userProperties = new UserProperties(Trl, ActionType); ;
            this.DatabaseObject = _userProperties.UserName;
            this.DatabaseType = ToadObjectType.User.GlobalizedName();
            // Azure users get no extended properties page.
            pageExtended.ShowPage = !_userProperties.IsAzure;
            userEditControl.ActivateControl(_userProperties);

            // From here on, renames on the General page reach the form title object and the
            // permissions page.
            _userProperties.UserNameChanged += OnUserNameChanged;
            EnableUI();
        }

        /// <summary>
        /// Initializes permissions for this Trl. It then pushes the current user name in case it
        /// was edited on General before this page was opened.
        /// </summary>
        private void OnPermissionsActivated(Object oSender, EventArgs eventArgsUnused)
        {
            _permissionsPageControl.Initialize(Trl, ActionType);
            SetUserNameToPermissionsPage();
        }

        private void OnSecurablesActivated(Object oSender, EventArgs eventArgsUnused)
        {
            _securablesPropertiesPage.Initialize(Trl, ActionType);
        }

        /// <summary>
        /// The comparison style is always set, but the page is only initialized for non-Azure
        /// Create and CreateLike. It reads _userProperties, so General's setup must have run first.
        /// </summary>
        private void OnExtPropertiesActivated(Object oSender, EventArgs eventArgsUnused)
        {
            this.pageExtended.ComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(Trl.Location, this.Connection);

            if (!_userProperties.IsAzure)
            {
                if (ActionType == EnumActionType.Create || ActionType == EnumActionType.CreateLike)
                {
                    this.pageExtended.Initialize(this.ActionType, ExtendedPropsObjectInfo.GetUserObjectInfo(_userProperties.Database, _userProperties.UserName), new UserExtendedPropertiesTrl(Trl.Location + "/EXTENDEDPROPERTIES", this.Connection));
                }
            }
        }

        private void OnActivePageChanged_NotInherited(object sender, EventArgs e)
        {
            this.ActivatePage((PageIndexID)PageIndex);
        }

        /// <summary>
        /// Example: Permissions (1) is enabled, becomes flag 0x0002 and runs OnPermissionsActivated
        /// if bit 0x0002 is clear. Then items 0, 2, 3 and any others are disabled. An index such as
        /// Schedule (4) is enabled and the others disabled, but no setup runs, because its flag is
        /// None.
        /// </summary>
        private void ActivatePage(PageIndexID pageIndexID)
        {
            DoePageControl dpc = (DoePageControl)SelectPageList.Items[(int)pageIndexID].Value;

            dpc.Enabled = true;

            // Activate the page
            //
            PageIndexIDFlags pageIndexIDFlags = UserEditForm.ConvertFrom(pageIndexID);

            OnPageActivated(pageIndexIDFlags);

            // Deactivate other pages - in order to keep updated only at the current state
            //
            for (int i = 0; i < SelectPageList.Items.Count; ++i)
            {
                if (i != (int)pageIndexID)
                    ((DoePageControl)SelectPageList.Items[i].Value).Enabled = false;
            }
        }

        /// <summary>
        /// The bit is set only after the handler returns. If a handler throws, the bit stays clear
        /// and the next activation tries again.
        /// </summary>
        private void OnPageActivated(PageIndexIDFlags pageIndexIDFlags)
        {
            if (!_bv32PagesActivated[(int)pageIndexIDFlags])
            {
                switch (pageIndexIDFlags)
                {
                    case PageIndexIDFlags.General:
                        OnGeneralActivated(this, new EventArgs());
                        break;

                    case PageIndexIDFlags.Permissions:
                        OnPermissionsActivated(this, new EventArgs());
                        break;

                    case PageIndexIDFlags.Securables:
                        OnSecurablesActivated(this, new EventArgs());
                        break;

                    case PageIndexIDFlags.ExtProperties:
                        OnExtPropertiesActivated(this, new EventArgs());
                        break;

                    case (PageIndexIDFlags.General | PageIndexIDFlags.Permissions):
                        break;
                }

                _bv32PagesActivated[(int)pageIndexIDFlags] = true;            
            }
        }

        /// <summary>
        /// Keeps the form's DatabaseObject and the permissions page's object name equal to the name
        /// typed on General.
        /// </summary>
        private void OnUserNameChanged(Object sender, EventArgs eventArgsUnused)
        {
            DatabaseObject = _userProperties.UserName;
            SetUserNameToPermissionsPage();
        }

        /// <summary>
        /// For every action except Create, the pages never visited are set up now, so their scripts
        /// can be generated. Under Create, unvisited pages stay uninitialized.
        /// </summary>
        private void RefreshDataFromUI()
        {
            if (ActionType != EnumActionType.Create)
            {
                OnPageActivated(PageIndexIDFlags.Permissions);
                OnPageActivated(PageIndexIDFlags.Securables);
                OnPageActivated(PageIndexIDFlags.ExtProperties);
            }

            if (!_userProperties.IsAzure)
            {
                // The object info is set (again) because the user name or database may have been
                // given or changed on the General page.
                this.pageExtended.SetObjectInfo(ExtendedPropsObjectInfo.GetUserObjectInfo(_userProperties.Database, _userProperties.UserName));
            }
        }
        #endregion

        /// <summary>
        /// Does nothing until the permissions page is initialized. The id is read, its ObjectName
        /// changed, then assigned back, so the page receives the new name. The write is skipped
        /// when the name already matches.
        /// </summary>
        private void SetUserNameToPermissionsPage()
        {
            if (_permissionsPageControl.IsInitialized)
            {
                DBObjectIDStruct dbObjectIDStruct = _permissionsPageControl.ObjectId;

                if (dbObjectIDStruct.ObjectName != DatabaseObject)
                {
                    dbObjectIDStruct.ObjectName = DatabaseObject;
                    _permissionsPageControl.ObjectId = dbObjectIDStruct;
                }
            }
        }

        /// <summary>
        /// Supplies the properties reader the base form uses to check whether a user already exists
        /// at a location.
        /// </summary>
        protected override BaseObjPropertiesTrl GetPropertiesTrlToCheckObjectExistence(string propertiesTrlLocation, IConnection connection)
        {
            return new UserPropertiesTrl(propertiesTrlLocation, connection);
        }

        /// <summary>
        /// Clears old error marks, then runs every check in turn. Each failure both marks its
        /// control and adds a ScriptError, so several errors can be reported at once. Returns true
        /// only when none were added. The "dbo" and CreateLike same-name checks form an if/else-if,
        /// so at most one "Invalid Name" error appears.
        /// </summary>
        private bool CheckForErrors(ScriptInfo script)
        {
            errorProvider.Clear();
            if (string.IsNullOrEmpty(_userProperties.UserName))
            {
                string errorHeader = Global.GetString(typeof(UserEditForm), "Missing Name");
                string errorMessage = Global.GetString(typeof(UserEditForm), "You must specify a user name");
                ScriptError error = new ScriptError(errorHeader, errorMessage, doePage1, this.userEditControl.UserNameControl, this.userEditControl.UserNameControl);

                this.errorProvider.SetError(userEditControl.UserNameControl, error.Description);
                script.Errors.Add(error);
            }
            // Any letter case of "dbo" is rejected for a new user (Create or CreateLike).
            if ((_userProperties.ActionType != EnumActionType.Alter) && string.Compare(_userProperties.UserName, "dbo", true) == 0)
            {
                string errorHeader = Global.GetString(typeof(UserEditForm), "Invalid Name");
                string errorMessage = Global.GetString(typeof(UserEditForm), "This user already exists. Please specify a different user name.");
                ScriptError error = new ScriptError(errorHeader, errorMessage, doePage1, this.userEditControl, this.userEditControl.UserNameControl);

                this.errorProvider.SetError(userEditControl.UserNameControl, error.Description);
                script.Errors.Add(error);
            }
            else if (_userProperties.ActionType == EnumActionType.CreateLike &&
                _userProperties.UserName == _userProperties.OldUser && _userProperties.OldDatabase == _userProperties.Database)
            {
                // A CreateLike copy that keeps the source user's name in the same database would
                // collide with the source user.
                string errorHeader = Global.GetString(typeof(UserEditForm), "Invalid Name");
                string errorMessage = Global.GetString(typeof(UserEditForm), "This user already exists. Please specify a different user name.");
                ScriptError error = new ScriptError(errorHeader, errorMessage, doePage1, this.userEditControl, this.userEditControl.UserNameControl);

                this.errorProvider.SetError(userEditControl.UserNameControl, error.Description);
                script.Errors.Add(error);
            }
            // The confirmation only matters for password users; other login kinds ignore both
            // fields.
            if (_userProperties.For == EnumUseLogin.WithPassword && _userProperties.Password != _userProperties.PasswordConfirm)
            {
                string errorHeader = Global.GetString(typeof(UserEditForm), "Incorrect Password");
                string errorMessage = Global.GetString(typeof(UserEditForm), "The password and confirm password fields do not match");
                ScriptError error = new ScriptError(errorHeader, errorMessage, doePage1, this.userEditControl, this.userEditControl.PasswordControl);

                this.errorProvider.SetError(userEditControl.PasswordControl, error.Description);
                script.Errors.Add(error);
            }
            // On version 9 and later, non-Azure, the required source depends on For: a login, a
            // Windows principal, a certificate or an asymmetric key. A login equal to
            // UserProperties.NoLoginStub counts as missing, like an empty one.
            if (Connection.Version.Major >= 9 && !_userProperties.IsAzure)
            {
                if (_userProperties.For == EnumUseLogin.SqlServerLogin)
                {
                    if (string.IsNullOrEmpty(_userProperties.LoginName) || _userProperties.LoginName == UserProperties.NoLoginStub )
                    {
                        string errorHeader = Global.GetString(typeof(UserEditForm), "Missing Login");
                        string errorMessage = Global.GetString(typeof(UserEditForm), "You must specify a login name");
                        ScriptError error = new ScriptError(errorHeader, errorMessage, doePage1, this.userEditControl, this.userEditControl.SqlLoginControl);

                        this.errorProvider.SetError(userEditControl.SqlLoginControl, error.Description);
                        script.Errors.Add(error);
                    }
                }
                if (_userProperties.For == EnumUseLogin.FromWinPrincipal)
                {
                    if (string.IsNullOrEmpty(_userProperties.LoginName) || _userProperties.LoginName == UserProperties.NoLoginStub)
                    {
                        string errorHeader = Global.GetString(typeof(UserEditForm), "Missing Principal");
                        string errorMessage = Global.GetString(typeof(UserEditForm), "You must specify Windows principal name");
                        ScriptError error = new ScriptError(errorHeader, errorMessage, doePage1, this.userEditControl, this.userEditControl.WinPrincipalControl);

                        this.errorProvider.SetError(userEditControl.WinPrincipalControl, error.Description);
                        script.Errors.Add(error);
                    }
                }
                if (_userProperties.For == EnumUseLogin.Certificate)
                {
                    if (_userProperties.CertificateTrl == null || string.IsNullOrEmpty(_userProperties.CertificateTrl.Name))
                    {
                        string errorHeader = Global.GetString(typeof(UserEditForm), "Missing Certificate");
                        string errorMessage = Global.GetString(typeof(UserEditForm), "You must specify a certificate");
                        ScriptError error = new ScriptError(errorHeader, errorMessage, doePage1, this.userEditControl, this.userEditControl.CertificateControl);

                        this.errorProvider.SetError(userEditControl.CertificateControl, error.Description);
                        script.Errors.Add(error);
                    }
                }
                if (_userProperties.For == EnumUseLogin.AsymmetricKey)
                {
                    if (_userProperties.AsymmetricKeyTrl == null || string.IsNullOrEmpty(_userProperties.AsymmetricKeyTrl.Name))
                    {
                        string errorHeader = Global.GetString(typeof(UserEditForm), "Missing Asymmetric Key");
                        string errorMessage = Global.GetString(typeof(UserEditForm), "You must specify an asymmetric key");
                        ScriptError error = new ScriptError(errorHeader, errorMessage, doePage1, this.userEditControl, this.userEditControl.AKeyControl);

                        this.errorProvider.SetError(userEditControl.AKeyControl, error.Description);
                        script.Errors.Add(error);
                    }
                }
            }
            else if (string.IsNullOrEmpty(_userProperties.LoginName) && _userProperties.ActionType != EnumActionType.Create && 
                     string.Compare(_userProperties.UserName, "guest", true) != 0 && !_userProperties.IsAzure)
            {
                // Reached for servers below version 9, or for Azure, where the Azure test here
                // always fails. So in practice it applies to older servers. Example: version 8,
                // Alter of user "Bob" with an empty login gives "Missing Login". User "GUEST" in
                // any case is exempt, and Create skips it.
                string errorHeader = string.Empty;
                string errorMessage = string.Empty;

                if (_userProperties.For == EnumUseLogin.FromWinPrincipal)
                {
                    errorHeader = Global.GetString(typeof(UserEditForm), "Missing Principal");
                    errorMessage = Global.GetString(typeof(UserEditForm), "You must specify a principal name");
                }
                else
                {
                    errorHeader = Global.GetString(typeof(UserEditForm), "Missing Login");
                    errorMessage = Global.GetString(typeof(UserEditForm), "You must specify a login name");
                }

                ScriptError error = new ScriptError(errorHeader, errorMessage, doePage1, this.userEditControl, _userProperties.For == EnumUseLogin.FromWinPrincipal ?
                    this.userEditControl.WinPrincipalControl : this.userEditControl.SqlLoginControl);

                this.errorProvider.SetError(_userProperties.For == EnumUseLogin.FromWinPrincipal ?
                    this.userEditControl.WinPrincipalControl : this.userEditControl.SqlLoginControl, error.Description);
                script.Errors.Add(error);
            }
            // In CreateLike, reusing the source user's login or principal in the same database is
            // rejected, with the source user's name in the message. Certificate and key users are
            // not checked here.
            if (_userProperties.ActionType == EnumActionType.CreateLike && _userProperties.LoginName == _userProperties.OldLogin &&
                _userProperties.OldDatabase == _userProperties.Database)
            {
                if (_userProperties.For == EnumUseLogin.SqlServerLogin || _userProperties.For == EnumUseLogin.FromWinPrincipal)
                {
                    string errorHeader = string.Empty;
                    string errorMessage = string.Empty;

                    if (_userProperties.For == EnumUseLogin.FromWinPrincipal)
                    {
                        errorHeader = Global.GetString(typeof(UserEditForm), "Invalid Principal");
                        errorMessage = Global.GetString(typeof(UserEditForm), "The given principal is appointed for user '{0}'. Please specify other name of a principal", _userProperties.OldUser);
                    }
                    else
                    {
                        errorHeader = Global.GetString(typeof(UserEditForm), "Invalid Login");
                        errorMessage = Global.GetString(typeof(UserEditForm), "The given login is appointed for user '{0}'. Please specify other name of a login", _userProperties.OldUser);
                    }

                    ScriptError error = new ScriptError(errorHeader, errorMessage, doePage1, userEditControl, _userProperties.For == EnumUseLogin.FromWinPrincipal ?
                        this.userEditControl.WinPrincipalControl : this.userEditControl.SqlLoginControl);

                    errorProvider.SetError(_userProperties.For == EnumUseLogin.FromWinPrincipal ?
                        this.userEditControl.WinPrincipalControl : this.userEditControl.SqlLoginControl, error.Description);
                    script.Errors.Add(error);
                }
            }
            return script.Errors.Count <= 0;
        }

        #region IDBBrowser Members
        /// <summary>
        /// If validation fails, the returned ScriptInfo carries only the errors and no
        /// notifications. Otherwise the pages are refreshed and the user script is built, with
        /// passwords shown in plain text only when FlagExecution is set.
        /// </summary>
        public override ScriptInfo GetScript()
        {
            ScriptInfo script = new ScriptInfo();

            if (CheckForErrors(script))
            {
                RefreshDataFromUI();

                if (FlagExecution)
                {
                    _userProperties.ScriptOptions.ShowPasswordOpenly = true;
                }
                else
                {
                    _userProperties.ScriptOptions.ShowPasswordOpenly = false;
                }

                string userScript = _userProperties.GetScript();
                ObjectActivity activity = ObjectActivity.Modified;
                if (ActionType == EnumActionType.Create)
                {
                    activity = ObjectActivity.Created;
                };

                StringBuilder sb = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
                string scriptExtended = string.Empty;
                if (!_userProperties.IsAzure)
                {
                    scriptExtended = this.pageExtended.GenerateScript(false);
                }

                // The builder is borrowed by the permissions page. Its text is copied to a string
                // before Length is reset below, so clearing it loses nothing.
                string permissionsScript = _permissionsPageControl.GetScript(sb, _userProperties.ScriptOptions).ToString();
                string securablesScript = _securablesPropertiesPage.GenerateScript(string.Empty, _userProperties.UserName, _userProperties.Database);

                sb.Length = 0;

                // When every part is empty nothing is reported, so an unchanged user produces no
                // notification.
                if (!string.IsNullOrEmpty(userScript) || !string.IsNullOrEmpty(scriptExtended) || !string.IsNullOrEmpty(permissionsScript) || !string.IsNullOrEmpty(securablesScript))
                {
                    ContextDatabaseForAzure = _userProperties.Database;

                    // Resolves the user's Trl from the current database and name, which may differ
                    // from the form's Trl after a rename.
                    UserTrl userTrl = UserTrl.GetUserTrl(_userProperties.Connection, _userProperties.Database, _userProperties.UserName);
                    NotificationInfo nInfo;

                    // When an altered user's resolved location differs from the form's original
                    // Trl, the original is reported as dropped and the new one as modified. This
                    // way, listeners see a rename and not a new object.
                    if (ActionType == EnumActionType.Alter && userTrl.Location != Trl.Location)
                    {
                        nInfo = new NotificationInfo(ObjectActivity.Dropped, Trl);
                        nInfo.Append(string.Format("-- Renamed to {0}\r\n", TrlScheme.ObjectName(userTrl)));

                        script.NotificationInfo.Add(nInfo);
                        activity = ObjectActivity.Modified;
                    }

                    nInfo = new NotificationInfo(activity, userTrl);

                    if (!_userProperties.IsAzure)
                    {
                        if (!string.IsNullOrEmpty(userScript) || !string.IsNullOrEmpty(scriptExtended))
                        {
                            // The USE line and batch separator are added only when user or
                            // extended-property text follows. Permissions and securables text is
                            // appended after this block without it.
                            sb.AppendLine(string.Format("USE {0};", DoeUtils.EncloseInSquareBrackets(_userProperties.Database)));
                            sb.AppendLine(SqlServerSettings.Instance.BatchSeparator);
                        }
                    }

                    if (!string.IsNullOrEmpty(userScript))
                    {
                        sb.AppendLine(userScript);
                    }
                    // A user script ending with the batch separator gets an extra line break, so
                    // the extended properties text starts on its own line.
                    if (userScript.EndsWith(SqlServerSettings.Instance.BatchSeparator))
                    {
                        sb.AppendLine();
                    }
                    if (!string.IsNullOrEmpty(scriptExtended))
                    {
                        sb.Append(scriptExtended);
                    }

                    // Final order: USE and separator, user script, extended properties,
                    // permissions, securables.
                    nInfo.Append(sb.ToString());
                    nInfo.Append(permissionsScript);
                    nInfo.Append(securablesScript);

                    script.NotificationInfo.Add(nInfo);

                    // Add the schemas which could have been touched in the Securables page
                    foreach (string schemaName in _userProperties.TouchedSchemas)
                    {
                        // Each touched schema gets its own notification with the same activity as
                        // the user.
                        SchemaTrl schemaTrl = SchemaTrl.GetSchemaTrl(Connection, _userProperties.Database, schemaName);

                        script.NotificationInfo.Add(new NotificationInfo(activity, schemaTrl));
                    }
                }
            }

            return script;
        }
        #endregion

        /// <summary>
        /// For Create and CreateLike, the name box is selected and focused once the form is
        /// visible.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (ActionType == EnumActionType.CreateLike || ActionType == EnumActionType.Create)
            {
                this.userEditControl.SelectAndFocusObjectName();
            }

        }

        /// <summary>
        /// After the base refresh, the cached data in both the user properties and the edit control
        /// is dropped. This needs _userProperties, so it follows General's setup.
        /// </summary>
        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();

            _userProperties.InvalidateCache();
            userEditControl.InvalidateCache();            
        }

        #region Static Methods
        /// <summary>
        /// Sets whether the drop-user menu item is enabled from the first selected Trl. With no
        /// selection it is disabled. A "USER" entry is enabled unless its name is "dbo" in any
        /// case. For any other type, Enabled is left as it was.
        /// </summary>
        public static void DropUserIdle(DevExpress.XtraBars.BarItem item) 
        {
            UIActionEntry ae = UIActionEntry.GetUIActionEntry(item);
            ITrl[] dataTrls = ae.UIInvocationPoint.GetDataTrls();

            if (dataTrls == null || dataTrls.Length < 1)
            {
                item.Enabled = false;
                return;
            }
            ITrl trl = dataTrls[0];

            if(trl.Parser.Type == "USER")
            {
                item.Enabled = true;

                if(string.Compare(trl.Parser.DatabaseObject, "dbo", true) == 0)
                {
                    item.Enabled = false;
                }
            }
        }
        #endregion

        #region Dispose & InitializeComponent

        /// <summary>
        /// Disposes the designer container, which owns the error provider, before the base form
        /// cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the General page: doePage1 holds userEditControl, is registered as the form's
        /// first page and has its own help topic. The error provider is attached to this form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UserEditForm));
            this.doePage1 = new DoePageControl();
            this.userEditControl = new UserEditControl();
            this.errorProvider = new ErrorProvider(this.components);
            this.doePage1.SuspendLayout();
            ((ISupportInitialize)(this.errorProvider)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // userEditControl
            // 
            this.userEditControl.Appearance.BackColor = Color.Transparent;
            this.userEditControl.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.userEditControl, "userEditControl");
            this.helpTopicProvider.SetHelpFile(this.userEditControl, "");
            this.helpTopicProvider.SetHelpTopic(this.userEditControl, "");
            this.userEditControl.Name = "userEditControl";
            // 
            // doePage1
            // 
            this.doePage1.BackColor = System.Drawing.Color.Transparent;
            this.doePage1.Controls.Add(this.userEditControl);
            this.doePage1.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePage1, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.doePage1, "Users\\Define_User_Properties.htm");
            this.doePage1.ImageIndex = 44;
            resources.ApplyResources(this.doePage1, "doePage1");
            this.doePage1.Name = "doePage1";
            this.doePage1.ShowLabel = false;
            this.doePage1.ShowPage = true;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // $this
            // 
            this.Appearance.BackColor = SystemColors.Control;
            this.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.doePage1);
            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Users\\Define_User_Properties.htm");
            base.Name = "UserEditForm";
            this.Pages.AddRange(new DoePageControl[] {
            this.doePage1});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.doePage1, 0);
            this.doePage1.ResumeLayout(false);
            ((ISupportInitialize)(this.errorProvider)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
