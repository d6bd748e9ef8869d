/*
 * Edits SQL Server instance properties on seven pages (General, Startup, Resources, Security,
 * Settings, Connections and Advanced) plus a script page. Static entry points take the connection
 * of the first selected node and open the form on a chosen page through BaseDoeForm.Alter. Each
 * page's contents load lazily, once, when that page first becomes active; a BitVector32 records
 * which pages have loaded. The General loader creates the configured and running ServerProperties
 * objects that the other loaders and grids read. Script generation first validates the configured
 * values, then builds the script and stores how many changed options need an engine restart, so
 * that execution can ask the user to confirm.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Util;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Trl;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.ServerProperties;
using Quest.Toad.ActionManagement;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
    /// <summary>
    /// Every edit goes into _serverPropertiesConfigured; _serverPropertiesRunning is only shown
    /// when a page's Configured/Running choice is set to Running.
    /// </summary>
    public sealed class ServerPropertiesEditForm : SqlServerDoeForm
    {
        #region	Are stored in serverless repository

        /// <summary>
        /// Holds the values the user edits and the script is built from; its
        /// OriginalServerProperties is the snapshot that CheckForErrors compares against. It stays
        /// null until the General loader runs.
        /// </summary>
        private ServerProperties		_serverPropertiesConfigured;

        /// <summary>
        /// Loaded together with the configured object by ServerProperties.LoadProperties and shown
        /// in a grid when the user picks Running.
        /// </summary>
        private ServerProperties		_serverPropertiesRunning;

        /// <summary>
        /// Set by GetScript from the configured object and read by CheckOnExecute. A value of 0
        /// means no restart prompt; it keeps the value from the last GetScript call.
        /// </summary>
        private int		                _nServerRestartOptionsCount;

        #endregion

        private System.ComponentModel.IContainer components;
        private DoePageControl _doePageControlGeneral;
        private ServerPropertiesEditorControl _serverPropertiesEditControl;
        private DoePageControl _doePageControlStartup;
        private StartupParametersControl _startupParametersControl;
        private DoePageControl _doePageControlResources;
        private ServerResourcesControl _serverResourcesControl;
        private DoePageControl _doePageControlSecurity;
        private ServerSecurityControl _serverSecurityControl;
        private DoePageControl _doePageControlSettings;
        private ServerSettingsControl _serverSettingsControl;
        private DoePageControl _doePageControlConnections;
        private ServerConnectionsControl _serverConnectionsControl;
        private DoePageControl _doePageControlAdvanced;
        private ServerPropertiesAdvancedControl _serverPropertiesAdvancedControl;
        private System.Windows.Forms.ErrorProvider errorProvider;

        /// <summary>
        /// Values double as indexes into SelectPageList and as the initial page index passed to
        /// Alter. Their order matches the Pages.AddRange order, so General is 0 and Advanced is 6.
        /// </summary>
        public enum PageIndexID
        {
            General = 0,
            Startup,
            Resources,
            Security,
            Settings,
            Connections,
            Advanced,
            Script
        }

        /// <summary>
        /// One bit per page, used as masks into _vb32PagesActivated. ConvertFrom never yields
        /// Script, so its bit is never set.
        /// </summary>
        [Flags]
        private enum PageIndexIDFlags
        {
            None        = 0x00000000,
            General     = 0x00000001,
            Startup     = 0x00000002,
            Resources   = 0x00000004,
            Security    = 0x00000008,
            Settings    = 0x00000010,
            Connections = 0x00000020,
            Advanced    = 0x00000040,
            Script      = 0x00000080
        }

        /// <summary>
        /// Each set bit means that page's loader has already run, so later visits skip reloading
        /// and keep the user's edits. For example, after Security loads, mask 0x08 is set.
        /// </summary>
        private BitVector32 _vb32PagesActivated = new BitVector32();

        public ServerPropertiesEditForm()
        {
            InitializeComponent();

            // Runs after the designer code so the caption fields set here are not overwritten.
            InitializeComponentOwn();

            this.helpTopicProvider.SetHelpFile(this.SqlPageControl, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this.SqlPageControl, "Database_Browser/SQL_Script.htm");

            AutoCommit = true;
        }

        public static void OpenServerProperies_Advanced(object sender, ITrl[] itrls)
        {
            // Only the first node is used; a null or empty array opens nothing.
            if(itrls == null || itrls.Length < 1) return;
            ITrl itrl = itrls[ 0 ];

            // Opens on page 6; Show turns the page into DoeCustomTagArgs.PageIndexInitial.
            Show(sender, PageIndexID.Advanced, itrl.Connection);
        }
        public static void OpenServerProperies_Security(object sender, ITrl[] itrls)
        {
            if(itrls == null || itrls.Length < 1) return;
            ITrl itrl = itrls[ 0 ];

            Show(sender, PageIndexID.Security, itrl.Connection);
        }
        /// <summary>
        /// Handler for a bar item click. It resolves the action entry behind the clicked item and
        /// that entry's context node, and returns silently if either is null. The invoking action,
        /// not the bar item, is passed on as the sender.
        /// </summary>
        public static void OpenServerProperies_General(object oSenderUnused, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            UIActionEntry entry = UIActionEntry.GetUIActionEntry(e.Item);
            if(entry == null) return;

            ITrl itrl = UIActionEntry.GetContextTrl(entry);
            if(itrl == null) return;

            Show(entry.InvocationPoint.Action, PageIndexID.General, itrl.Connection);
        }
        public static void OpenServerProperies(object sender, ITrl[] itrls)
        {
            if(itrls == null || itrls.Length < 1) return;
            ITrl itrl = itrls[ 0 ];

            Show(sender, PageIndexID.General, itrl.Connection);
        }
        /// <summary>
        /// Shared by all the entry points above. It always opens the connection's TypeListTrl node,
        /// whatever node was clicked, so the form edits the server as a whole.
        /// </summary>
        public static void Show(object sender, PageIndexID pageIndexID, IConnection iconnection)
        {
            TypeListTrl trl = (TypeListTrl)iconnection.TypeTrl;

            DoeCustomTagArgs args    = new DoeCustomTagArgs();
            // For example, PageIndexID.Security gives 3, and the form opens on the fourth page.
            args.PageIndexInitial    = (int)pageIndexID;


			Quest.Toad.Doe.BaseDoeForm.Alter(sender, new ITrl[]{trl}, args);
        }
        /// <summary>
        /// The node type the form is built for; HandleType below also accepts server nodes.
        /// </summary>
        protected override Type TrlType {
            get { return typeof(TypeListTrl); }
        }
        protected override bool HandleType(ITrl trl)
        {
            // Accepts anything the base accepts, and ServerTrl nodes as well.
            bool bResult
                = base.HandleType(trl) || trl is ServerTrl;

            return bResult;
        }
        /// <summary>
        /// Returns errors only when validation fails; otherwise it returns the scripting
        /// notifications, with the script text attached to the first one.
        /// </summary>
        public override ScriptInfo GetScript()
        {
            ScriptInfo result = new ScriptInfo();

            // CheckForErrors fills result.Errors, so a failed check leaves no notifications and no
            // script in the result.
            if(this.CheckForErrors(result))
            {
                //Do not pass the reference to StringBuilder to enable return of information:
                string strScript = _serverPropertiesConfigured.GetScript(null);
                // Stored for CheckOnExecute, which prompts when this is above zero.
                _nServerRestartOptionsCount = _serverPropertiesConfigured.ServerRestartOptionsCount;

                NotificationInfoCollection col = _serverPropertiesConfigured.GetLastScriptingNotifications();
                // The script text is attached to the first notification, so the two are reported
                // together.
                if(col != null && col.Count > 0)
                {
                    //Append remaining script:
                    col[ 0 ].Append(strScript);
                }

                result.NotificationInfo.AddRange(col);
            }
            return result;
        }
        /// <summary>
        /// The password is shown openly only while base.Execute runs. The finally block masks it
        /// again even if execution throws, so script text built elsewhere keeps the password
        /// hidden.
        /// </summary>
        public override bool Execute()
        {
            bool bResult = false;
            try
            {
                _serverPropertiesConfigured.ScriptOptions.ShowPasswordOpenly = true;
                bResult = base.Execute();
            }
            finally
            {
                _serverPropertiesConfigured.ScriptOptions.ShowPasswordOpenly = false;
            }
            return bResult;
        }
        /// <summary>
        /// On Azure every page but General is hidden and the form becomes read-only; this happens
        /// before base.Initialize runs.
        /// </summary>
        protected override void Initialize()
		{
            if(SSPlatforms.IsAzure)
            {
                _doePageControlStartup.ShowPage = false;
                _doePageControlResources.ShowPage = false;
                _doePageControlSecurity.ShowPage = false;
                _doePageControlSettings.ShowPage = false;
                _doePageControlConnections.ShowPage = false;
                _doePageControlAdvanced.ShowPage = false;
                this.Editable = false; 
            }
            
			base.Initialize();

			// Without a node the form returns here, and no change or page handlers are attached.
			if (this.Trl == null)
				return;

            //to disable script cashing for this form since layout of the pages is modified after page activation
            //so data members are reset when pages are activated. That causes malfunction for hashtag processor which intend to rely on cashed values.
            //The solution is to disable cashing of the script
            base.ScriptCashing = false;
            // Each control raises TextAnyDataChanged when its Configured/Running choice changes;
            // the handlers rebind the grid to the matching object.
            _serverResourcesControl.TextAnyDataChanged += this.OnResourcesChanged;
            _serverSecurityControl.TextAnyDataChanged += this.OnSecurityChanged;
            _serverSettingsControl.TextAnyDataChanged += this.OnSettingsChanged;
            _serverConnectionsControl.TextAnyDataChanged += this.OnConnectionsChanged;
            _serverPropertiesAdvancedControl.TextAnyDataChanged += this.OnPropertiesAdvancedChanged;

            // Page changes drive the lazy loading and the enabling of pages in ActivatePage.
            base.ActivePageChanged += this.OnActivePageChanged_NotInherited;
		}
        /// <summary>
        /// Runs the base check first and prompts only if it passes and the last script needs a
        /// restart. The singular message is used when the count is exactly 1; any answer other than
        /// Yes blocks execution.
        /// </summary>
        protected override bool CheckOnExecute(ScriptInfo info)
        {
            bool bResult = base.CheckOnExecute(info);

            if(bResult && _nServerRestartOptionsCount > 0)
            {
                DialogResult dlgResult = 
                    ConfirmationForm.Show(
                        SQLServerConfirmations.ServerConfigNeedRestartServerWarning, 
                        ConfirmationButtons.YesNo,
                        Global.ApplicationTitle,
                        _nServerRestartOptionsCount == 1 
                        ? 
                        Util.Global.GetString(typeof(ServerPropertiesEditForm),"Changed option is requiring a restart of the Database Engine to apply. You can restart Database Engine from Service Manager. Do you want to continue?") 
                        : 
                        Util.Global.GetString(typeof(ServerPropertiesEditForm),"Some options are requiring a restart of the Database Engine to apply. You can restart Database Engine from Service Manager. Do you want to continue?")
                    );

                // Any result other than Yes cancels execution.
                if(dlgResult != DialogResult.Yes)
                {
                    bResult = false;
                }
            }
            return bResult;
        }


        private void InitializeComponentOwn()
		{
            // Server properties have no object name or operation, so the caption shows only this
            // type text.
            base.DatabaseType           = Util.Global.GetString(typeof(ServerPropertiesEditForm),"Server Properties");
			base.Operation               = string.Empty;
            base.IsDatabaseObjectNameEmpty = true;
        }

        /// <summary>
        /// Enables the target page, runs its one-time loader, then disables every other page, so
        /// only the active page is enabled. For example, Security (3) maps to flag 0x08.
        /// </summary>
        private void ActivatePage(PageIndexID pageIndexID)
        {
            // The PageIndexID value is used directly as a list position, which relies on the page
            // order in InitializeComponent.
            DoePageControl pageToActivate = (DoePageControl)this.SelectPageList.Items[(int)pageIndexID].Value;

            pageToActivate.Enabled = true;

            //Activate page contents:
            PageIndexIDFlags pageIndexIDFlags = ConvertFrom(pageIndexID);
            OnPageActivated(pageIndexIDFlags);

            // Runs after loading, so the page being loaded is already enabled while its loader
            // runs.
            for(int i = 0; i < this.SelectPageList.Items.Count; ++i)
            {
                if(i != (int)pageIndexID)
                {
                    ((DoePageControl)this.SelectPageList.Items[i].Value).Enabled = false;
                }
            }
        }

        /// <summary>
        /// Runs a page's loader only if its bit is unset. For Script, ConvertFrom gives None (0),
        /// and the BitVector32 indexer with mask 0 returns true, so nothing loads.
        /// </summary>
        private void OnPageActivated(PageIndexIDFlags pageIndexIDFlags)
        {
            //Activate page:
            if(!_vb32PagesActivated[(int)pageIndexIDFlags])
            {
                switch(pageIndexIDFlags)
                {
                    case PageIndexIDFlags.General:
                        OnGeneralActivated(this, new EventArgs());
                        break;
                    case PageIndexIDFlags.Startup:
                        OnStartupActivated(this, new EventArgs());
                        break;
                    case PageIndexIDFlags.Resources:
                        OnResourcesActivated(this, new EventArgs());
                        break;
                    case PageIndexIDFlags.Security:
                        OnSecurityActivated(this, new EventArgs());
                        break;
                    case PageIndexIDFlags.Connections:
                        OnConnectionsActivated(this, new EventArgs());
                        break;
                    case PageIndexIDFlags.Settings:
                        OnSettingsActivated(this, new EventArgs());
                        break;
                    case PageIndexIDFlags.Advanced:
                        OnAdvancedActivated(this, new EventArgs());
                        break;
                }
                // The bit is set after the loader; if the loader throws, the bit stays unset and
                // the next visit tries again.
                _vb32PagesActivated[(int)pageIndexIDFlags] = true;
            }
        }

        /// <summary>
        /// Builds both ServerProperties objects from the connection's server node and fills them in
        /// one LoadProperties call. The General grid then edits the configured object.
        /// </summary>
        private void OnGeneralActivated(object sender, EventArgs e)
        {
            ITrl itrl = ServerTrl.GetTrl(this.Connection);
            ITrlParser itrlParser = itrl.Parser;

            // Only existing objects take the parser's DatabaseObject; Create leaves it unset.
            if(base.ActionType != EnumActionType.Create)
            {
                base.DatabaseObject = itrlParser.DatabaseObject;
            }

            //Load values:
            _serverPropertiesConfigured = new ServerProperties(itrl, base.ActionType);
            _serverPropertiesRunning = new ServerProperties(itrl, base.ActionType);
            ServerProperties.LoadProperties(_serverPropertiesConfigured, _serverPropertiesRunning);

            _serverPropertiesEditControl.ServerFullDescription = _serverPropertiesConfigured.ServerFullDescription;
            _serverPropertiesEditControl.SelectedObject = _serverPropertiesConfigured;
        }
        /// <summary>
        /// Loads the startup parameters into the configured object and replaces a null result with
        /// an empty list, so the control always gets a list to edit.
        /// </summary>
        private void OnStartupActivated(object sender, EventArgs e)
        {
            //Load startup parameters:
            ServerProperties.LoadStartupParameters(_serverPropertiesConfigured);
            if(_serverPropertiesConfigured.StartupParameters == null)
            {
                _serverPropertiesConfigured.StartupParameters = new List<ServerStarupParamsStruct>();
            }

            _startupParametersControl.ActivateControl(
                base.ActionType,
                _serverPropertiesConfigured.StartupParameters);
        }

        /// <summary>
        /// The Resources, Connections and Settings loaders only bind their grid, because their data
        /// came with LoadProperties.
        /// </summary>
        private void OnResourcesActivated(object sender, EventArgs e)
        {
            OnResourcesChanged(sender, e);
        }
        /// <summary>
        /// Loads the proxy account into both objects, then sets UseProxyPassword to true and every
        /// password and confirmation field (configured, its original snapshot and running) to the
        /// PWD_FOR_UI placeholder. CheckForErrors treats a password still equal to that placeholder
        /// as not entered.
        /// </summary>
        private void OnSecurityActivated(object sender, EventArgs e)
        {
            ServerProperties.LoadServerAccountProxy(_serverPropertiesConfigured, _serverPropertiesRunning);

            _serverPropertiesConfigured.ServerSecurityVal.UseProxyPassword 
               = _serverPropertiesConfigured.OriginalServerProperties.ServerSecurityVal.UseProxyPassword = _serverPropertiesRunning.ServerSecurityVal.UseProxyPassword = true;
            _serverPropertiesConfigured.ServerSecurityVal.ProxyPasswordConfirmation 
                = _serverPropertiesConfigured.OriginalServerProperties.ServerSecurityVal.ProxyPasswordConfirmation 
                = _serverPropertiesConfigured.ServerSecurityVal.ProxyPassword 
                = _serverPropertiesConfigured.OriginalServerProperties.ServerSecurityVal.ProxyPassword
                = _serverPropertiesRunning.ServerSecurityVal.ProxyPasswordConfirmation 
                = _serverPropertiesRunning.ServerSecurityVal.ProxyPassword = ConstStrings.PWD_FOR_UI;

            // Bound after the placeholders are set, so the control displays them rather than
            // loaded values.
            _serverSecurityControl.ActivateControl(
                base.ActionType,
                _serverPropertiesConfigured);

            // Picks the configured or running section to match the control's current choice.
            OnSecurityChanged(sender, e);
        }
        private void OnConnectionsActivated(object sender, EventArgs e)
        {
            OnConnectionsChanged(sender, e);
        }
        private void OnSettingsActivated(object sender, EventArgs e)
        {
            OnSettingsChanged(sender, e);
        }
        private void OnAdvancedActivated(object sender, EventArgs e)
        {
            // The validator is activated before the grid is bound to the advanced section.
            _serverPropertiesConfigured.ServerPropertiesAdvancedVal.ActivatePropertiesValidator();
            OnPropertiesAdvancedChanged(sender, e);
        }
        /// <summary>
        /// Shows the running section when the choice is Running and the configured section
        /// otherwise, then refreshes the grid. The four handlers below follow the same pattern for
        /// their own sections.
        /// </summary>
        private void OnResourcesChanged(object sender, EventArgs e)
        {
            _serverResourcesControl.SelectedObject 
                = _serverResourcesControl.EditValue == ConfiguredOrRunningControl.Choices.Running ? _serverPropertiesRunning.ServerResourcesVal : _serverPropertiesConfigured.ServerResourcesVal;

            _serverResourcesControl.Refresh();
        }
        private void OnSecurityChanged(object sender, EventArgs e)
        {
            _serverSecurityControl.SelectedObject 
                = _serverSecurityControl.EditValue == ConfiguredOrRunningControl.Choices.Running ? _serverPropertiesRunning.ServerSecurityVal : _serverPropertiesConfigured.ServerSecurityVal;

            _serverSecurityControl.Refresh();
        }
        private void OnSettingsChanged(object sender, EventArgs e)
        {
            _serverSettingsControl.SelectedObject 
                = _serverSettingsControl.EditValue == ConfiguredOrRunningControl.Choices.Running ? _serverPropertiesRunning.ServerSettingsVal : _serverPropertiesConfigured.ServerSettingsVal;

            _serverSettingsControl.Refresh();
        }

        private void OnConnectionsChanged(object sender, EventArgs e)
        {
            _serverConnectionsControl.SelectedObject 
                = _serverConnectionsControl.EditValue == ConfiguredOrRunningControl.Choices.Running ? _serverPropertiesRunning.ServerConnectionsVal : _serverPropertiesConfigured.ServerConnectionsVal;

            _serverConnectionsControl.Refresh();
        }
        private void OnPropertiesAdvancedChanged(object sender, EventArgs e)
        {
            _serverPropertiesAdvancedControl.SelectedObject 
                = _serverPropertiesAdvancedControl.EditValue == ConfiguredOrRunningControl.Choices.Running ? _serverPropertiesRunning.ServerPropertiesAdvancedVal : _serverPropertiesConfigured.ServerPropertiesAdvancedVal;

            _serverPropertiesAdvancedControl.Refresh();
        }
        
        /// <summary>
        /// Attached in Initialize; it casts the base page index to PageIndexID, so index 5 becomes
        /// Connections.
        /// </summary>
        private void OnActivePageChanged_NotInherited(object sender, EventArgs e)
        {
            this.ActivatePage((PageIndexID)base.PageIndex);
        }

        /// <summary>
        /// Check required properties
        /// </summary>
        /// <returns>True - ok</returns>
        private bool CheckForErrors(ScriptInfo scriptInfo)
        {
            // Clears earlier indicators and errors, so each call reports only the current
            // problems.
            this.errorProvider.Clear();
            scriptInfo.Errors.Clear();
            //Check Resources:
            if(_serverPropertiesConfigured.ServerResourcesVal != null)
            {
                // Invalid when automatic worker threads is off and the maximum is 0. For example,
                // UseWorkerThreadsAuto=false with MaxWorkerThreads=0 adds an error that points at
                // the MaxWorkerThreads row of the Resources grid.
                if(!_serverPropertiesConfigured.ServerResourcesVal.UseWorkerThreadsAuto && _serverPropertiesConfigured.ServerResourcesVal.MaxWorkerThreads == 0)
                {
                    ScriptError error 
                       = new ScriptError(
                             Util.Global.GetString(typeof(ServerPropertiesEditForm),"Invalid value for 'The Number of Threads to Use' option"), 
                             Util.Global.GetString(typeof(ServerPropertiesEditForm),"Specify value for 'The Number of Threads to Use' or set 'Allows SQL Server to Automatically Configure the Number of Worker Threads' to True"),
                             _doePageControlResources,
                             _serverResourcesControl.PropertyGrid,
                             "MaxWorkerThreads");

                    scriptInfo.Errors.Add(error);
                }
                // The same rule for parallelism: UseAllParallelism off with MaxDegreeParallelism 0
                // is an error.
                if(!_serverPropertiesConfigured.ServerResourcesVal.UseAllParallelism && _serverPropertiesConfigured.ServerResourcesVal.MaxDegreeParallelism == 0)
                {
                    ScriptError error 
                        = new ScriptError(
                             Util.Global.GetString(typeof(ServerPropertiesEditForm),"Invalid value for 'The Number of Processors to Use in Parallel Plan Execution' option"), 
                             Util.Global.GetString(typeof(ServerPropertiesEditForm),"Specify value for 'The Number of Processors to Use in Parallel Plan Execution' or set 'Use All Processors in Parallel Plan Execution' to True"),
                             _doePageControlResources,
                             _serverResourcesControl.PropertyGrid,
                             "MaxDegreeParallelism");

                    scriptInfo.Errors.Add(error);
                }
            }

            //Check Security:
            if(_serverPropertiesConfigured.ServerSecurityVal != null && _serverPropertiesConfigured.ServerSecurityVal.UseProxy)
            {
                // A proxy in use needs a non-blank name; a blank name skips the password-change
                // check below.
                if(DoeUtils.IsBlankOrEmptyString(_serverPropertiesConfigured.ServerSecurityVal.ProxyName))
                {
                    ScriptError error 
                        = new ScriptError(
                                Util.Global.GetString(typeof(ServerPropertiesEditForm),"Missing Name"), 
                                Util.Global.GetString(typeof(ServerPropertiesEditForm),"You must specify an server proxy name"),
                                _doePageControlSecurity,
                                _serverSecurityControl.PropertyGrid,
                                "ProxyName");

                    scriptInfo.Errors.Add(error);
                }
                else
                {
                    // A new password is required only when the proxy name differs from the
                    // originally loaded one (CompareNetworkAccountNames is not 0) and the password
                    // is still the PWD_FOR_UI placeholder that the Security loader set.
                    if(_serverPropertiesConfigured.ServerSecurityVal.UseProxyPassword == true 
                        && DoeUtils.CompareNetworkAccountNames(_serverPropertiesConfigured.ServerSecurityVal.ProxyName, _serverPropertiesConfigured.OriginalServerProperties.ServerSecurityVal.ProxyName) != 0)
                    {
                        if(_serverPropertiesConfigured.ServerSecurityVal.ProxyPassword == ConstStrings.PWD_FOR_UI)
                        {
                            ScriptError error 
                                = new ScriptError(
                                        Util.Global.GetString(typeof(ServerPropertiesEditForm),"Wrong Password"), 
                                        Util.Global.GetString(typeof(ServerPropertiesEditForm),"You must specify a server proxy password if a proxy name is changed"),
                                        _doePageControlSecurity,
                                        _serverSecurityControl.PropertyGrid,
                                        "ProxyPassword");
                        
                            scriptInfo.Errors.Add(error);
                        }
                    }
                }
                // Runs whenever the proxy is used, even when the name is missing, so one call can
                // add several security errors.
                if(!_serverPropertiesConfigured.ServerSecurityVal.CheckPasswordAndConfirmation(true))
                {
                    ScriptError error 
                        = new ScriptError(
                                Util.Global.GetString(typeof(ServerPropertiesEditForm),"Wrong Confirm Password"), 
                                Util.Global.GetString(typeof(ServerPropertiesEditForm),"The server proxy password and confirm password fields do not match."),
                                _doePageControlSecurity,
                                _serverSecurityControl.PropertyGrid,
                                "ProxyPasswordConfirmation");

                    scriptInfo.Errors.Add(error);
                }
            }

            // True only when no rule added an error.
            return scriptInfo.Errors.Count > 0 ? false : true;
        }
        
        #region	Services
        /// <summary>
        /// Maps each data page to its flag bit. Script, and any other value, maps to None, which
        /// OnPageActivated treats as already loaded.
        /// </summary>
        private static PageIndexIDFlags ConvertFrom(PageIndexID pageIndexID)
        {
            PageIndexIDFlags pageIndexIDFlags = PageIndexIDFlags.None;
            switch(pageIndexID)
            {
                case PageIndexID.General:
                    pageIndexIDFlags = PageIndexIDFlags.General;
                    break;
                case PageIndexID.Startup:
                    pageIndexIDFlags = PageIndexIDFlags.Startup;
                    break;
                case PageIndexID.Resources:
                    pageIndexIDFlags = PageIndexIDFlags.Resources;
                    break;
                case PageIndexID.Security:
                    pageIndexIDFlags = PageIndexIDFlags.Security;
                    break;
                case PageIndexID.Settings:
                    pageIndexIDFlags = PageIndexIDFlags.Settings;
                    break;
                case PageIndexID.Connections:
                    pageIndexIDFlags = PageIndexIDFlags.Connections;
                    break;
                case PageIndexID.Advanced:
                    pageIndexIDFlags = PageIndexIDFlags.Advanced;
                    break;
            }
           return pageIndexIDFlags;
        }
        #endregion


        protected override void Dispose(bool disposing)
		{
			// Components are disposed only when called from Dispose(); the base class is disposed
			// in every case.
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerPropertiesEditForm));
            Quest.Toad.Doe.Base.DoeLinedPageInfo doeLinedPageInfo1 = new Quest.Toad.Doe.Base.DoeLinedPageInfo();
            Quest.Toad.Doe.Base.DoeLinedPageInfo doeLinedPageInfo2 = new Quest.Toad.Doe.Base.DoeLinedPageInfo();
            Quest.Toad.Doe.Base.DoeLinedPageInfo doeLinedPageInfo3 = new Quest.Toad.Doe.Base.DoeLinedPageInfo();
            Quest.Toad.Doe.Base.DoeLinedPageInfo doeLinedPageInfo4 = new Quest.Toad.Doe.Base.DoeLinedPageInfo();
            Quest.Toad.Doe.Base.DoeLinedPageInfo doeLinedPageInfo5 = new Quest.Toad.Doe.Base.DoeLinedPageInfo();
            Quest.Toad.Doe.Base.DoeLinedPageInfo doeLinedPageInfo6 = new Quest.Toad.Doe.Base.DoeLinedPageInfo();
            this._doePageControlGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this._serverPropertiesEditControl = new ServerPropertiesEditorControl();
            this._doePageControlStartup = new Quest.Toad.Doe.Base.DoePageControl();
            this._startupParametersControl = new StartupParametersControl();
            this._doePageControlResources = new Quest.Toad.Doe.Base.DoePageControl();
            this._serverResourcesControl = new ServerResourcesControl();
            this._doePageControlSecurity = new Quest.Toad.Doe.Base.DoePageControl();
            this._serverSecurityControl = new ServerSecurityControl();
            this._doePageControlSettings = new Quest.Toad.Doe.Base.DoePageControl();
            this._serverSettingsControl = new ServerSettingsControl();
            this._doePageControlConnections = new Quest.Toad.Doe.Base.DoePageControl();
            this._serverConnectionsControl = new ServerConnectionsControl();
            this._doePageControlAdvanced = new Quest.Toad.Doe.Base.DoePageControl();
            this._serverPropertiesAdvancedControl = new ServerPropertiesAdvancedControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._doePageControlGeneral.SuspendLayout();
            this._doePageControlStartup.SuspendLayout();
            this._doePageControlResources.SuspendLayout();
            this._doePageControlSecurity.SuspendLayout();
            this._doePageControlSettings.SuspendLayout();
            this._doePageControlConnections.SuspendLayout();
            this._doePageControlAdvanced.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // _doePageControlGeneral
            // 
            resources.ApplyResources(this._doePageControlGeneral, "_doePageControlGeneral");
            this._doePageControlGeneral.Controls.Add(this._serverPropertiesEditControl);
            this._doePageControlGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this._doePageControlGeneral, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlGeneral, "Database_Browser\\Navigate_Object_Editors.htm");
            this._doePageControlGeneral.ImageIndex = 44;
            this._doePageControlGeneral.Name = "_doePageControlGeneral";
            this._doePageControlGeneral.ShowLabel = false;
            this._doePageControlGeneral.ShowPage = true;
            this.toolTip.SetSuperTip(this._doePageControlGeneral, null);
            // 
            // _serverPropertiesEditControl
            // 
            resources.ApplyResources(this._serverPropertiesEditControl, "_serverPropertiesEditControl");
            this.helpTopicProvider.SetHelpFile(this._serverPropertiesEditControl, "");
            this.helpTopicProvider.SetHelpTopic(this._serverPropertiesEditControl, "");
            this._serverPropertiesEditControl.Name = "_serverPropertiesEditControl";
            this._serverPropertiesEditControl.SelectedObject = null;
            this.toolTip.SetSuperTip(this._serverPropertiesEditControl, null);
            // 
            // _doePageControlStartup
            // 
            resources.ApplyResources(this._doePageControlStartup, "_doePageControlStartup");
            this._doePageControlStartup.Controls.Add(this._startupParametersControl);
            doeLinedPageInfo1.UpdateLines = true;
            this._doePageControlStartup.CustomData = doeLinedPageInfo1;
            this._doePageControlStartup.Description = null;
            this.helpTopicProvider.SetHelpFile(this._doePageControlStartup, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlStartup, "Database_Browser\\Navigate_Object_Editors.htm");
            this._doePageControlStartup.ImageIndex = 44;
            this._doePageControlStartup.Name = "_doePageControlStartup";
            this._doePageControlStartup.ShowLabel = false;
            this._doePageControlStartup.ShowPage = true;
            this.toolTip.SetSuperTip(this._doePageControlStartup, null);
            // 
            // _startupParametersControl
            // 
            resources.ApplyResources(this._startupParametersControl, "_startupParametersControl");
            this.helpTopicProvider.SetHelpFile(this._startupParametersControl, "");
            this.helpTopicProvider.SetHelpTopic(this._startupParametersControl, "");
            this._startupParametersControl.Name = "_startupParametersControl";
            this.toolTip.SetSuperTip(this._startupParametersControl, null);
            this._startupParametersControl.TabStop = false;
            // 
            // _doePageControlResources
            // 
            resources.ApplyResources(this._doePageControlResources, "_doePageControlResources");
            this._doePageControlResources.Controls.Add(this._serverResourcesControl);
            doeLinedPageInfo2.UpdateLines = true;
            this._doePageControlResources.CustomData = doeLinedPageInfo2;
            this._doePageControlResources.Description = null;
            this.helpTopicProvider.SetHelpFile(this._doePageControlResources, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlResources, "Database_Browser\\Navigate_Object_Editors.htm");
            this._doePageControlResources.ImageIndex = 44;
            this._doePageControlResources.Name = "_doePageControlResources";
            this._doePageControlResources.ShowLabel = false;
            this._doePageControlResources.ShowPage = true;
            this.toolTip.SetSuperTip(this._doePageControlResources, null);
            // 
            // _serverResourcesControl
            // 
            resources.ApplyResources(this._serverResourcesControl, "_serverResourcesControl");
            this.helpTopicProvider.SetHelpFile(this._serverResourcesControl, "");
            this.helpTopicProvider.SetHelpTopic(this._serverResourcesControl, "");
            this._serverResourcesControl.Name = "_serverResourcesControl";
            this._serverResourcesControl.SelectedObject = null;
            this.toolTip.SetSuperTip(this._serverResourcesControl, null);
            this._serverResourcesControl.TabStop = false;
            // 
            // _doePageControlSecurity
            // 
            resources.ApplyResources(this._doePageControlSecurity, "_doePageControlSecurity");
            this._doePageControlSecurity.Controls.Add(this._serverSecurityControl);
            doeLinedPageInfo3.UpdateLines = true;
            this._doePageControlSecurity.CustomData = doeLinedPageInfo3;
            this._doePageControlSecurity.Description = null;
            this.helpTopicProvider.SetHelpFile(this._doePageControlSecurity, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlSecurity, "Database_Browser\\Navigate_Object_Editors.htm");
            this._doePageControlSecurity.ImageIndex = 44;
            this._doePageControlSecurity.Name = "_doePageControlSecurity";
            this._doePageControlSecurity.ShowLabel = false;
            this._doePageControlSecurity.ShowPage = true;
            this.toolTip.SetSuperTip(this._doePageControlSecurity, null);
            // 
            // _serverSecurityControl
            // 
            resources.ApplyResources(this._serverSecurityControl, "_serverSecurityControl");
            this.helpTopicProvider.SetHelpFile(this._serverSecurityControl, "");
            this.helpTopicProvider.SetHelpTopic(this._serverSecurityControl, "");
            this._serverSecurityControl.Name = "_serverSecurityControl";
            this._serverSecurityControl.SelectedObject = null;
            this.toolTip.SetSuperTip(this._serverSecurityControl, null);
            this._serverSecurityControl.TabStop = false;
            // 
            // _doePageControlSettings
            // 
            resources.ApplyResources(this._doePageControlSettings, "_doePageControlSettings");
            this._doePageControlSettings.Controls.Add(this._serverSettingsControl);
            doeLinedPageInfo4.UpdateLines = true;
            this._doePageControlSettings.CustomData = doeLinedPageInfo4;
            this._doePageControlSettings.Description = null;
            this.helpTopicProvider.SetHelpFile(this._doePageControlSettings, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlSettings, "Database_Browser\\Navigate_Object_Editors.htm");
            this._doePageControlSettings.ImageIndex = 44;
            this._doePageControlSettings.Name = "_doePageControlSettings";
            this._doePageControlSettings.ShowLabel = false;
            this._doePageControlSettings.ShowPage = true;
            this.toolTip.SetSuperTip(this._doePageControlSettings, null);
            // 
            // _serverSettingsControl
            // 
            resources.ApplyResources(this._serverSettingsControl, "_serverSettingsControl");
            this.helpTopicProvider.SetHelpFile(this._serverSettingsControl, "");
            this.helpTopicProvider.SetHelpTopic(this._serverSettingsControl, "");
            this._serverSettingsControl.Name = "_serverSettingsControl";
            this._serverSettingsControl.SelectedObject = null;
            this.toolTip.SetSuperTip(this._serverSettingsControl, null);
            this._serverSettingsControl.TabStop = false;
            // 
            // _doePageControlConnections
            // 
            resources.ApplyResources(this._doePageControlConnections, "_doePageControlConnections");
            this._doePageControlConnections.Controls.Add(this._serverConnectionsControl);
            doeLinedPageInfo5.UpdateLines = true;
            this._doePageControlConnections.CustomData = doeLinedPageInfo5;
            this._doePageControlConnections.Description = null;
            this.helpTopicProvider.SetHelpFile(this._doePageControlConnections, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlConnections, "Database_Browser\\Navigate_Object_Editors.htm");
            this._doePageControlConnections.ImageIndex = 44;
            this._doePageControlConnections.Name = "_doePageControlConnections";
            this._doePageControlConnections.ShowLabel = false;
            this._doePageControlConnections.ShowPage = true;
            this.toolTip.SetSuperTip(this._doePageControlConnections, null);
            // 
            // _serverConnectionsControl
            // 
            resources.ApplyResources(this._serverConnectionsControl, "_serverConnectionsControl");
            this.helpTopicProvider.SetHelpFile(this._serverConnectionsControl, "");
            this.helpTopicProvider.SetHelpTopic(this._serverConnectionsControl, "");
            this._serverConnectionsControl.Name = "_serverConnectionsControl";
            this._serverConnectionsControl.SelectedObject = null;
            this.toolTip.SetSuperTip(this._serverConnectionsControl, null);
            this._serverConnectionsControl.TabStop = false;
            // 
            // _doePageControlAdvanced
            // 
            resources.ApplyResources(this._doePageControlAdvanced, "_doePageControlAdvanced");
            this._doePageControlAdvanced.Controls.Add(this._serverPropertiesAdvancedControl);
            doeLinedPageInfo6.UpdateLines = true;
            this._doePageControlAdvanced.CustomData = doeLinedPageInfo6;
            this._doePageControlAdvanced.Description = null;
            this.helpTopicProvider.SetHelpFile(this._doePageControlAdvanced, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this._doePageControlAdvanced, "Database_Browser\\Navigate_Object_Editors.htm");
            this._doePageControlAdvanced.ImageIndex = 44;
            this._doePageControlAdvanced.Name = "_doePageControlAdvanced";
            this._doePageControlAdvanced.ShowLabel = false;
            this._doePageControlAdvanced.ShowPage = true;
            this.toolTip.SetSuperTip(this._doePageControlAdvanced, null);
            // 
            // _serverPropertiesAdvancedControl
            // 
            resources.ApplyResources(this._serverPropertiesAdvancedControl, "_serverPropertiesAdvancedControl");
            this.helpTopicProvider.SetHelpFile(this._serverPropertiesAdvancedControl, "");
            this.helpTopicProvider.SetHelpTopic(this._serverPropertiesAdvancedControl, "");
            this._serverPropertiesAdvancedControl.Name = "_serverPropertiesAdvancedControl";
            this._serverPropertiesAdvancedControl.SelectedObject = null;
            this.toolTip.SetSuperTip(this._serverPropertiesAdvancedControl, null);
            this._serverPropertiesAdvancedControl.TabStop = false;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // ServerPropertiesEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._doePageControlGeneral);
            this.Controls.Add(this._doePageControlStartup);
            this.Controls.Add(this._doePageControlAdvanced);
            this.Controls.Add(this._doePageControlConnections);
            this.Controls.Add(this._doePageControlSettings);
            this.Controls.Add(this._doePageControlSecurity);
            this.Controls.Add(this._doePageControlResources);
            this.helpTopicProvider.SetHelpFile(this, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "ServerPropertiesEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this._doePageControlGeneral,
            this._doePageControlStartup,
            this._doePageControlResources,
            this._doePageControlSecurity,
            this._doePageControlSettings,
            this._doePageControlConnections,
            this._doePageControlAdvanced});
            this.ShowRefresh = false;
            this.ShowSqlPage = true;
            this.toolTip.SetSuperTip(this, null);
            this.Controls.SetChildIndex(this._doePageControlAdvanced, 6);
            this.Controls.SetChildIndex(this._doePageControlConnections, 5);
            this.Controls.SetChildIndex(this._doePageControlSettings, 4);
            this.Controls.SetChildIndex(this._doePageControlSecurity, 3);
            this.Controls.SetChildIndex(this._doePageControlResources, 2);
            this.Controls.SetChildIndex(this._doePageControlStartup, 1);
            this.Controls.SetChildIndex(this._doePageControlGeneral, 0);
            this._doePageControlGeneral.ResumeLayout(false);
            this._doePageControlStartup.ResumeLayout(false);
            this._doePageControlResources.ResumeLayout(false);
            this._doePageControlSecurity.ResumeLayout(false);
            this._doePageControlSettings.ResumeLayout(false);
            this._doePageControlConnections.ResumeLayout(false);
            this._doePageControlAdvanced.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
