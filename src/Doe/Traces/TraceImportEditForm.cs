/*
 * Edits the settings for importing a trace file into a table. A TraceImportSqlObject holds the
 * settings in PropertiesTarget, and the General page shows them in a property grid. In Create
 * mode, page activation is wired at once. In other modes it waits until the object reports
 * LoadDone, unless the object is already ready. Each page's one-time setup runs on its first
 * activation, tracked in a BitVector32, and every other page is then disabled. GetScript reads the
 * where clause and column lists, validates, then scripts; NotifySuccess either runs a profiler
 * runner or reports the import.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors.Controls;
using DevExpress.XtraBars;

using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Doe.Base;
using QuestConstStrings = Quest.Toad.SqlServer.Doe.Common.ConstStrings;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Traces;
using Quest.Toad.SqlServer.Trl.Traces;
using Quest.Toad.Util;


namespace Quest.Toad.SqlServer.Doe.Traces
{
    /// <summary>
    /// Summary description for TraceImportEditForm.
    /// </summary>
    public sealed class TraceImportEditForm : SqlServerDoeForm
    {
        #region Fields

        /// <summary>
        /// Owns the errorProvider created in InitializeComponent, and Dispose releases it through
        /// this container.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Quest.Toad.Doe.Base.DoePageControl doePageControlGeneral;
        private TraceImportEditControl traceImportEditControl;
        private System.Windows.Forms.ErrorProvider errorProvider;

        /// <summary>
        /// Bits are addressed by PageIndexIDFlags masks; a set bit means that page's one-time
        /// activation handler has already run. It starts at 0, so each page runs its handler once.
        /// </summary>
        private BitVector32 _bv32PagesActivated = new BitVector32(0);
        #endregion

        #region Constructors

        public TraceImportEditForm()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // Runs after the designer code, so these settings override anything it set. It leaves
            // the UI disabled until the General page activates.
            InitializeComponentOwn();
        }

        #endregion


        #region Editor Page Index ID

        /// <summary>
        /// Values are positions in SelectPageList: ActivatePage casts them to int to index the
        /// list, and OnActivePageChanged_NotInherited casts PageIndex back.
        /// </summary>
        private enum PageIndexID : int
        {
            None = -1,
            General = 0,
            Script = 1
        }
        /// <summary>
        /// Each flag is 1 shifted left by its page index (General = 1, Script = 2), so each page
        /// gets its own BitVector32 mask.
        /// </summary>
        [Flags]
        private enum PageIndexIDFlags
        {
            None = 0,
            General = 0x1 << (int)PageIndexID.General,
            Script = 0x1 << (int)PageIndexID.Script
        }
        #endregion

        #region Overrides
 
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Idle Delegates

        /// <summary>
        /// Every loop pass overwrites Enabled, so the item ends up enabled only if the last data
        /// TRL is a TraceTrl with a non-empty TraceFileFull. With no entry or no TRLs, Enabled is
        /// left unchanged.
        /// </summary>
        public static void IdleDelegate(BarItem item)
        {
            UIActionEntry uiActionEntry = UIActionEntry.GetUIActionEntry(item);
            if (uiActionEntry != null)
            {
                foreach (Quest.Toad.Trl.ITrl trl in uiActionEntry.UIInvocationPoint.GetDataTrls())
                {
                    //Nodes selected for this command can be only of type Trace
                    TraceTrl traceTrl = trl as TraceTrl;
                    item.Enabled = (traceTrl != null) && !string.IsNullOrEmpty(traceTrl.TraceFileFull);
                }
            }
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TraceImportEditForm));
            this.doePageControlGeneral = new Toad.Doe.Base.DoePageControl();
            this.traceImportEditControl = new Quest.Toad.SqlServer.Doe.Traces.TraceImportEditControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.doePageControlGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // doePageControlGeneral
            // 
            this.doePageControlGeneral.Controls.Add(this.traceImportEditControl);
            this.doePageControlGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageControlGeneral, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this.doePageControlGeneral, "Database_Browser\\Navigate_Object_Editors.htm");
            this.doePageControlGeneral.ImageIndex = 44;
            resources.ApplyResources(this.doePageControlGeneral, "doePageControlGeneral");
            this.doePageControlGeneral.Name = "doePageControlGeneral";
            this.doePageControlGeneral.ShowLabel = false;
            this.doePageControlGeneral.ShowPage = true;
            this.toolTip.SetSuperTip(this.doePageControlGeneral, null);
            // 
            // traceImportEditControl
            // 
            resources.ApplyResources(this.traceImportEditControl, "traceImportEditControl");
            this.helpTopicProvider.SetHelpFile(this.traceImportEditControl, "");
            this.helpTopicProvider.SetHelpTopic(this.traceImportEditControl, "");
            this.traceImportEditControl.Name = "traceImportEditControl";
            this.traceImportEditControl.SelectedObject = null;
            this.toolTip.SetSuperTip(this.traceImportEditControl, null);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // TraceImportEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.doePageControlGeneral);
            this.helpTopicProvider.SetHelpFile(this, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "TraceImportEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.doePageControlGeneral});
            this.ShowRefresh = false;
            this.ShowSqlPage = true;
            this.toolTip.SetSuperTip(this, null);
            this.Controls.SetChildIndex(this.doePageControlGeneral, 0);
            this.doePageControlGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private void InitializeComponentOwn()
        {
            // Paired with EnableUI in OnGeneralActivated, so the form stays inert until the
            // General page's first activation has bound the properties.
            DisableUI();

            SetFormHeader(null);

            helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
            helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");

            ContextDatabaseForAzure = "master";
        }

        #region Validation, Script Generation and Linking

        /// <summary>
        /// RefreshDataFromUI must run first, because CheckForErrors joins the column lists it
        /// loads. Scripting happens only when validation adds no errors. It then takes the last
        /// scripting notifications for Trl, scripts the first one's statement with the target's
        /// options, and copies every notification into the result. At least one notification must
        /// exist.
        /// </summary>
        public override ScriptInfo GetScript()
        {
            RefreshDataFromUI();

            ScriptInfo scriptInfo = new ScriptInfo();

            if (CheckForErrors(scriptInfo))
            {
                ScriptOptions scriptOptions = SqlObject.PropertiesTarget.ScriptOptions;
                NotificationInfoCollection generatedNotifications = SqlObject.GetLastScriptingNotifications(Trl);
                SqlObject.GetScript(generatedNotifications[0].Statement, scriptOptions);
                scriptInfo.NotificationInfo.AddRange(generatedNotifications);
            }
            return scriptInfo;
        }

        #endregion

        #region SqlServerDoeForm interface

        /// <summary>
        /// Create mode wires page activation immediately. Other modes first replace the object
        /// through the SqlObject setter and wait for its load.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            this.ShowJobPage = false;

            this.DatabaseType = DoeUtils.GetGlobalizedName(Quest.Toad.Db.ToadObjectType.IdTrace);

            if (this.ActionType == EnumActionType.Create)
            {
                base.ActivePageChanged += new EventHandler(OnActivePageChanged_NotInherited);
            }

            else
            {
                // Built with true as the last argument, unlike the false used by the lazy getter,
                // and assigned so the getter never builds its own.
                SqlObject = new TraceImportSqlObject(this.Trl.Location, ActionType, this.Connection, true);

                SqlObject.LoadDone += new System.Windows.RoutedEventHandler(OnLoadDone);

                // If loading has already finished, the handler is removed again and page changes
                // are wired now. Unlike OnLoadDone, this path does not activate the current page
                // itself.
                if (SqlObject.IsReady)
                {
                    SqlObject.LoadDone -= new System.Windows.RoutedEventHandler(OnLoadDone);
                    base.ActivePageChanged += new EventHandler(OnActivePageChanged_NotInherited);
                }
            }
        }

        protected override Type TrlType
        {
            get { return typeof(TraceTrl); }
        }

        /// <summary>
        /// With UseSqlProfiler, a profiler runner is initialized on the object and run. Otherwise a
        /// message names the file and the bracketed server.database.schema.table target.
        /// </summary>
        protected override void NotifySuccess()
        {
            TraceImportProperties traceImportProperties = SqlObject.PropertiesTarget;

            if (traceImportProperties.UseSqlProfiler)
            {
                TraceImportSqlObject.InitializeProfilerRunner(SqlObject);
                SqlObject.ProfilerRunner.Run();
            }

            else
            {
                NotifySuccess(Global.GetString(typeof(TraceImportEditForm), "Trace {0}\r\nsuccessfully imported into table {1}", traceImportProperties.FileName, 
                    DoeUtils.EncloseInSquareBrackets(traceImportProperties.TableServerName, traceImportProperties.TableDatabaseName, 
                    traceImportProperties.TableSchemaName, traceImportProperties.TableName)));
            }

        }

        protected override ScriptEngine CreateScriptEngine()
        {
            // Not processed on the server gives true; processed gives null, leaving the choice
            // unset. It is assigned before the base call so the new engine sees it.
            AutoCommit = !SqlObject.PropertiesTarget.IsProcessedServer ? true : default(Nullable<bool>);
            return base.CreateScriptEngine();
        }
        
		protected override void RefreshButtonExecute()
        {
			base.RefreshButtonExecute();
            // Reloads the object's data on the current connection after the base refresh.
            SqlObject.RefreshData(Connection);
		}

        #endregion

        #region Event Handlers

        #region General

        /// <summary>
        /// Runs only on the first General activation. It binds the grid to PropertiesTarget after
        /// activating its validator. It then sets the target database to master and the schema to
        /// the dbo constant, overwriting any earlier values, and finally re-enables the UI.
        /// </summary>
        private void OnGeneralActivated(object sender, EventArgs e)
        {
            SetFormHeader(SqlObject.PropertiesTarget.ObjectId.ObjectName);
            SqlObject.PropertiesTarget.ActivatePropertiesValidator();
            traceImportEditControl.Activate();
            traceImportEditControl.SelectedObject = SqlObject.PropertiesTarget;
            SqlObject.PropertiesTarget.TableDatabaseName = "master";
            SqlObject.PropertiesTarget.TableSchemaName = QuestConstStrings.SqlPrincipal_dbo;
            EnableUI();
        }

        #endregion

        #region Script

        /// <summary>
        /// Kept so the Script flag has a handler; it does nothing.
        /// </summary>
        private void OnScriptActivated(object sender, EventArgs e)
        {
        }

        #endregion

        #endregion

        #region Event Dispatchers

        /// <summary>
        /// Maps the base PageIndex to the enum, for example 0 to General.
        /// </summary>
        private void OnActivePageChanged_NotInherited(object sender, EventArgs e)
        {
            ActivatePage((PageIndexID)PageIndex);
        }

        #endregion

        #region Utility methods

        /// <summary>
        /// The chosen page is enabled before its one-time handler runs. Only afterwards are all
        /// other entries in SelectPageList disabled, so just one page stays usable.
        /// </summary>
        private void ActivatePage(PageIndexID pageIndexID)
        {
            DoePageControl doePageControl = (DoePageControl)SelectPageList.Items[(int)pageIndexID].Value;
            doePageControl.Enabled = true;

            PageIndexIDFlags pageIndexIDFlags = ConvertFrom(pageIndexID);

            OnPageActivated(pageIndexIDFlags);

            for (int index = 0; index < SelectPageList.Items.Count; index++)
            {
                if (index != (int)pageIndexID)
                {
                    ((DoePageControl)SelectPageList.Items[index].Value).Enabled = false;
                }
            }
        }

        private void OnPageActivated(PageIndexIDFlags pageIndexIDFlags)
        {
            // BitVector32 with an int mask is true when all masked bits are set. For General, mask
            // 1 is clear at first, so the handler runs. For None, mask 0 always reads true, so
            // nothing runs.
            if (!_bv32PagesActivated[(int)pageIndexIDFlags])
            {
                switch (pageIndexIDFlags)
                {
                    case PageIndexIDFlags.General:
                        OnGeneralActivated(this, new EventArgs());
                        break;
                    case PageIndexIDFlags.Script:
                        OnScriptActivated(this, new EventArgs());
                        break;
                }
                // Set only after the handler returns; if the handler throws, the bit stays clear
                // and it runs again next activation.
                _bv32PagesActivated[(int)pageIndexIDFlags] = true;
            }
        }

        /// <summary>
        /// Any value without a matching case, None included, gives PageIndexIDFlags.None.
        /// </summary>
        private static PageIndexIDFlags ConvertFrom(PageIndexID pageIndexID)
        {
            PageIndexIDFlags pageIndexIDFlags = PageIndexIDFlags.None;
            switch (pageIndexID)
            {
                case PageIndexID.General:
                    pageIndexIDFlags = PageIndexIDFlags.General;
                    break;
                case PageIndexID.Script:
                    pageIndexIDFlags = PageIndexIDFlags.Script;
                    break;
            }

            return pageIndexIDFlags;
        }

        #endregion

        /// <summary>
        /// Unsubscribes so it fires once, wires page changes, and calls the dispatcher directly so
        /// the current page activates without waiting for a page switch.
        /// </summary>
        private void OnLoadDone(System.Object oSender, System.Windows.RoutedEventArgs routedEventArgs)
        {
            SqlObject.LoadDone -= new System.Windows.RoutedEventHandler(OnLoadDone);
            base.ActivePageChanged += new EventHandler(OnActivePageChanged_NotInherited);
            OnActivePageChanged_NotInherited(oSender, routedEventArgs);
            
        }

        /// <summary>
        /// The where clause is copied on every call. The two column lists are loaded only while
        /// null, so later GetScript calls reuse them.
        /// </summary>
        private void RefreshDataFromUI()
        {
            SqlObject.PropertiesTarget.WhereClauseText = traceImportEditControl.WhereClauseText;

            if (SqlObject.TraceTableColumns == null)
            {
                SqlObject.LoadTraceTableColumns(this.Connection);
            }

            if (SqlObject.TableColumns == null)
            {
                SqlObject.LoadTableColumns(this.Connection);
            }
        }

        /// <summary>
        /// Collects every failing rule, not just the first. Each error names the General page, the
        /// grid and the property to focus. Returns true only when no errors were added.
        /// </summary>
        private bool CheckForErrors(ScriptInfo scriptInfo)
        {
            errorProvider.Clear();

            TraceImportProperties tableProps = SqlObject.PropertiesTarget;
            
            if (string.IsNullOrEmpty(tableProps.TableName))
            {
                ScriptError scriptError = new ScriptError(Global.GetString(typeof(TraceImportEditForm), "Invalid Table"), 
                    Global.GetString(typeof(TraceImportEditForm), "You must specify a table name"), doePageControlGeneral, 
                    traceImportEditControl.PropertyGrid, "TableName");
                scriptInfo.Errors.Add(scriptError);
            }
            else if (tableProps.IsProcessedServer && TraceImportSqlObject.IsTableExistent(SqlObject))
            {
                // Joins on names normalized by the table's collation style, so every match yields
                // one element. For example, trace columns A, B, C against a case-insensitive table
                // with a and b give 2 matches against 3, which is an error. Extra table columns do
                // not matter.
                IEnumerable<string> colInBoth = SqlObject.TraceTableColumns.Join(
                    SqlObject.TableColumns,
                    sName1 => DoeUtils.GetDBObjectNameKey(sName1, SqlObject.TableCollationComparisonStyle),
                    sName2 => DoeUtils.GetDBObjectNameKey(sName2, SqlObject.TableCollationComparisonStyle),
                    (sName1, sName2) => string.Empty);
                
                if (colInBoth.Count() != SqlObject.TraceTableColumns.Count()) 
                {
                    ScriptError scriptErrorColNamesDiff = new ScriptError(Global.GetString(typeof(TraceImportEditForm), "Invalid Table"),
                        Global.GetString(typeof(TraceImportEditForm), "Selected table does not have columns with the same names as all trace columns"), doePageControlGeneral,
                        traceImportEditControl.PropertyGrid, "TableName");
                   scriptInfo.Errors.Add(scriptErrorColNamesDiff);                    
                }
            }

            if (string.IsNullOrEmpty(tableProps.TableSchemaName))
            {
                ScriptError scriptError = new ScriptError(Global.GetString(typeof(TraceImportEditForm), "Invalid Schema or Owner"), 
                    Global.GetString(typeof(TraceImportEditForm), "You must specify a schema or owner name"), doePageControlGeneral, 
                    traceImportEditControl.PropertyGrid, "TableSchemaName");
                scriptInfo.Errors.Add(scriptError);
            }

            if (DoeUtils.IsBlankOrEmptyString(tableProps.TableDatabaseName))
            {
                ScriptError scriptError = new ScriptError(Global.GetString(typeof(TraceImportEditForm), "Invalid Database"), 
                    Global.GetString(typeof(TraceImportEditForm), "You must specify a database name"), doePageControlGeneral, 
                    traceImportEditControl.PropertyGrid, "TableDatabaseName");
                scriptInfo.Errors.Add(scriptError);
            }

            // A server name is required only when the import is not processed on the server.
            if (!tableProps.IsProcessedServer && DoeUtils.IsBlankOrEmptyString(tableProps.TableServerName))
            {
                ScriptError scriptError = new ScriptError(Global.GetString(typeof(TraceImportEditForm), "Invalid Server"), 
                    Global.GetString(typeof(TraceImportEditForm), "You must specify a server name"), doePageControlGeneral, 
                    traceImportEditControl.PropertyGrid, "TableServerName");
                scriptInfo.Errors.Add(scriptError);
            }

            // A login is demanded only when the profiler path uses SQL Server authentication.
            if (tableProps.UseSqlProfiler && (tableProps.AuthenticationTypeSqlProfiler == EnumAuthenticationType.SqlServerAuthType) && string.IsNullOrEmpty(tableProps.LoginNameSqlProfiler))
            {
                ScriptError scriptError = new ScriptError(Global.GetString(typeof(TraceImportEditForm), "Invalid Login"), 
                    Global.GetString(typeof(TraceImportEditForm), "You must specify a login name"), doePageControlGeneral, 
                    traceImportEditControl.PropertyGrid, "LoginNameSqlProfiler");
                scriptInfo.Errors.Add(scriptError);
            }

            // Reports a mismatch on PasswordConfirmationSqlProfiler whenever the properties'
            // password check fails.
            if (!tableProps.CheckPasswordAndConfirmation(true))
            {
                ScriptError scriptError = new ScriptError(Global.GetString(typeof(TraceImportEditForm), "Wrong Confirm Password"), 
                    Global.GetString(typeof(TraceImportEditForm), "The password and confirm password fields do not match"), doePageControlGeneral, 
                    traceImportEditControl.PropertyGrid, "PasswordConfirmationSqlProfiler");
                scriptInfo.Errors.Add(scriptError);
            }

            return scriptInfo.Errors.Count <= 0;
        }

        /// <summary>
        /// The title is built from localized parts. For example, "T1" gives "Import Trace T1 to
        /// Table", and null or empty omits the id. The operation is cleared and the object name is
        /// marked empty.
        /// </summary>
        private void SetFormHeader(string sTraceId)
        {
            // Set Form title bar
            this.DatabaseType = Global.GetString(typeof(TraceImportEditForm), "Import Trace ") + (string.IsNullOrEmpty(sTraceId) ? string.Empty : sTraceId + " ") +
                                Global.GetString(typeof(TraceImportEditForm), "to Table");
            this.Operation = string.Empty;
            this.IsDatabaseObjectNameEmpty = true;
        }

        #region Properties
        /// <summary>
        /// The getter reads Trl, ActionType and Connection, so they must be set before the first
        /// access. Non-Create modes replace the lazily built object through the setter in
        /// Initialize.
        /// </summary>
        private TraceImportSqlObject SqlObject 
        { 
            get 
            {
                // Created on first access from the current location, action type and connection.
                if (_traceImportSqlObject == null)
                {
                    _traceImportSqlObject = new TraceImportSqlObject(this.Trl.Location, this.ActionType, this.Connection, false);
                }
                return _traceImportSqlObject; 
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                _traceImportSqlObject = value;
            }
        }
        /// <summary>
        /// Backing field that stays null until the getter or Initialize assigns an object.
        /// </summary>
        private TraceImportSqlObject _traceImportSqlObject = null;
        #endregion

    }
}
