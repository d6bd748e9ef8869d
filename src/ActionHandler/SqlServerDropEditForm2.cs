/*
 * Provides the SQL Server and SQL Azure version of the drop dialog on top of DropEditForm.
 * Initialize picks one representative Trl and uses the set of Trls to set the operation, type
 * label and icon. While a drop script is built, the Begin and End hooks add a USE batch whenever
 * the database changes and a GO after each object; the cycle-finished hook then clears the
 * remembered database. Execute runs pre-checks for maintenance plans, Azure and tables before
 * calling base.Execute. The static menu handlers send trace drops through Alter.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Controls;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Trl.Traces;
using Quest.Toad.SqlServer.Trl.Activity;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.FastData;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Doe.Base;
using System.Collections.Generic;
using System.Linq;
using Quest.Toad.SqlServer.ActionHandler.Activity;
using Quest.Toad.Doe.Components;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.ResourceGovernor;
using Quest.Toad.SqlServer.Doe.MaintenancePlans;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Norlera.Activity;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Common;


namespace Quest.Toad.SqlServer.ActionHandler
{
    public sealed class SqlServerDropEditForm2 : DropEditForm
    {
        #region Members

        /// <summary>
        /// Holds the database, taken from Parser.Schema, named by the last USE written during a
        /// script cycle. It is compared in GetScriptObjectScriptBegin and cleared in
        /// OnGetScriptObjectCycleFinished, so each new script opens with its own USE.
        /// </summary>
        private string _lastDatabaseInUSE = string.Empty;
        /// <summary>
        /// Holds the representative Trl chosen in Initialize. That is the single Trl when one is
        /// set, otherwise the first entry of Trls. Its type and connection drive the labels.
        /// </summary>
        private ITrl _itrl;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Is set to false only when DropPlans throws in Execute, so NotifySuccess skips the base
        /// success notice for a failed maintenance plan drop.
        /// </summary>
        bool _showNotifySuccess = true;

        #endregion


        #region Constructor

        public SqlServerDropEditForm2()
        {
            InitializeComponent();
            // These help settings match what ActivePageChanged sets for the object page. The SQL
            // page, when present, is given its own script topic.
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\dropping_objects.htm");
            if (this.SqlPageControl != null)
            {
                this.helpTopicProvider.SetHelpFile(this.SqlPageControl, "Toad.chm");
                this.helpTopicProvider.SetHelpTopic(this.SqlPageControl, "Database_Browser/SQL_Script.htm");
            }

            // drop & alter restrictions
            this.AllowBackgroundExecute = false;
        }
        #endregion


        #region Public Properties

        /// <summary>
        /// Reads through the overridden Trls getter. For a resource pool it therefore returns the
        /// synthesized one-item collection and triggers that getter's label changes.
        /// </summary>
        public TrlCollection FormTrls
        {
            get { return Trls; }
        }

        #endregion


        #region Icon

        public void SetIcon(int iconID)
        {
            // When no image is found at iconID nothing changes, and the form keeps its default
            // icon.
            Image image = Global.ImageList.Images[iconID];
            if (image != null)
            {
                Bitmap bitmap = new Bitmap(image);
                ((Form)this).Icon = System.Drawing.Icon.FromHandle(bitmap.GetHicon());
                this.UseDefaultIcon = false;
            }
        }

        public void SetIcon(int[] IconIDs)
        {
            // Merges several image indices into one composite index and passes it to the
            // single-index overload.
            SetIcon(CompositeImageManager.CompositeImageIndex(IconIDs));
        }

        #endregion


        #region Overrides
        /// <summary>
        /// OnActivePageChanged.
        /// </summary>
        void SqlServerDropEditForm2_ActivePageChanged(Object sender, EventArgs e)
        {
            // Pages are compared by Name. Only the object page gets the dropping topic; any other
            // page gets the SQL script topic.
            if (this.ActivePage.Name == this.doePageControl.Name)
            {
                this.helpTopicProvider.SetHelpFile(this, "toad.chm");
                this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\dropping_objects.htm");
            }
            else
            {
                this.helpTopicProvider.SetHelpFile(this, "toad.chm");
                this.helpTopicProvider.SetHelpTopic(this, "Database_Browser/SQL_Script.htm");
            }
        }


        protected override bool HandleType(ITrl itrl)
        {
            // Accepts only Trls whose Connection equals this form's Connection.
            return itrl.Connection == this.Connection;
        }

        protected override DropListItem CreateDropListItem(ITrl itrl)
        {
            return new SqlServerDropListItem(itrl);
        }

        protected override ScriptEngine CreateScriptEngine()
        {
            ScriptEngine scriptEngine = new ScriptEngine((IConnection)this.Connection, this.Connection.Db(ConnectionType.NonPlugin));
            
            // Only with a single Trl on SqlAzure is a default schema set. Server-level types
            // (LOGIN, DATABASE, EXSTOREDPROC, FIREWALL-RULE) run against master, and every other
            // type uses the Trl's own schema. Otherwise the engine's default is left as created.
            if (Trl != null && Trl.Connection.Type == "SqlAzure")
            {
                if(Trl.Parser.Type == "LOGIN" ||
                    Trl.Parser.Type == "DATABASE" ||
                    Trl.Parser.Type == "EXSTOREDPROC" ||
                    Trl.Parser.Type == "FIREWALL-RULE")
                {
                    scriptEngine.DefaultSchema = "master";
                }
                else
                {
                    scriptEngine.DefaultSchema = this.Trl.Parser.Schema;
                }
            }

            // With autocommit on, each executed statement commits on its own.
            scriptEngine.AutoCommit = AutoCommitEnum.On;

            return scriptEngine;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // With neither a Trl nor any Trls there is nothing to label, so the method returns and
            // leaves the labels as base.Initialize set them.
            if (Trl != null)
            {
                this._itrl = this.Trl;
            }
            else if (Trls != null && Trls.Count > 0)
            {
                this._itrl = Trls[0];
            }
            else
            {
                return;
            }

            // The SQL page is hidden only for maintenance plans on major version 9 and above.
            // Those plans are dropped through DropPlans in Execute, and GetScript gives only a
            // placeholder script for them.
            this.ShowSqlPage = !((this.Trl != null && this.Trl.Parser.Type == "MAINTPLAN") && this.Connection.Version.Major >= 9);

            string type = this._itrl.Parser.Type;
            Boolean usingType = true;
            // usingType stays true only if every Trl has the same parser type as _itrl. With mixed
            // types, Operation and DatabaseType keep their base values.
            foreach (ITrl itrl in this.Trls)
            {
                if (itrl.Parser.Type != type)
                    usingType = false;
            }

            if (usingType)
            {
                // Snapshots are detected only when the first Trl is a DatabaseTrl. Because
                // usingType already holds, every entry shares that type, so the casts hold. A mix
                // such as one snapshot and one ordinary database counts as mixed and clears
                // usingType.
                Boolean containsSnapshots = Trls.Count > 0 && Trls[0] as DatabaseTrl != null && Trls.Select(itrl => (DatabaseTrl)itrl).Any(databaseTrlPar => databaseTrlPar.IsSnapshot);
                if (containsSnapshots && Trls.Select(itrl => (DatabaseTrl)itrl).Any(databaseTrlPar => !databaseTrlPar.IsSnapshot))
                {
                    usingType = false;
                }

                if (usingType)
                {
                    this.Operation = Global.GetString(typeof(SqlServerDropEditForm2), "Drop");
                    // Several objects get a plural type label. Example: three snapshots give the
                    // localized "Snapshots"; three tables give the description of the type-level
                    // Trl built in the else branch.
                    if (Trls.Count > 1)
                    {
                        String text = null; 
                        if (containsSnapshots)
                        {
                            text = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Snapshots");
                        }
                        else
                        {
                            // For several objects, the label is the description of the Trl with
                            // its schema, object and extra parts removed (the type's list), which
                            // names the object type rather than one object.
                            text = TrlScheme.CreateTrl(new TrlParser(this._itrl) { Schema = null, DatabaseObject = null, Extra = null }.Trl, this._itrl.Connection).Description;
                        }
                        this.DatabaseType = text;
                    }
                    else
                    {
                        // A single snapshot resolves the display name of "DBSNAPSHOT". Any other
                        // single object resolves its own parser type, e.g. "TABLE".
                        String scriptName = null;
                        if (containsSnapshots)
                        {
                            scriptName = "DBSNAPSHOT";
                        }
                        else
                        {
                            scriptName = this._itrl.Parser.Type;
                        }
                        this.DatabaseType = this._itrl.Connection.Scheme.ResolveDisplayName(this._itrl.Connection, scriptName);
                    }
                }
            }
            if (this.Trl is ITrlImages)
            {
                    // Builds the window icon from index 138 combined with the Trl's own image
                    // index.
                    SetIcon(CompositeImageManager.CompositeImageIndex(new int[] { 138, ((ITrlImages)this.Trl).ImageIndex }));
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // The drop impact tab is turned on only when at least one Trl supports dependencies
            // and the connection type is SqlServer. It is set before base.OnLoad runs.
            if (Trls.Any(itrlPar => itrlPar is ITrlDependencies) && Connection.Type == "SqlServer") 
            {
                ShowDropImpactCocntrolOnTab = true;
            }
            base.OnLoad(e);
        }

        protected override DropImpactController GetDropImpactController()
        {
            // Returns the SQL Server drop impact controller used for the impact tab.
            return new SSDropImpactController();                   
        }
    
        protected override TrlCollection Trls
        {
            get
            {
                // For a resource pool with an empty base collection, the getter builds a one-item
                // collection holding the Trl. Each read reloads the classifier status and rewrites
                // the page label, the Trl description, Operation, DatabaseObject and DatabaseType.
                if ((this.Trl != null) &&
                    (this.Trl.Parser.Type == "RESOURCEPOOL") &&
                    (base.Trls.Count == 0))
                {
                    var resourcePoolStatusTrl = ResourcePoolStatusTrl.GetResourcePoolStatusTrl(this.Connection);
                    pageLabel.Text = Global.GetString(typeof(SqlServerDropEditForm2), "Resource Governor classifier function will be detached.");
                    string classifierDescription = Global.GetString(typeof(SqlServerDropEditForm2), "Resource Governor classifier function [{0}].[{1}]");
                    // The description is filled from the classifier function's owner and name.
                    // Example: owner dbo and name fn_class give the "[dbo].[fn_class]" form of the
                    // template.
                    this.Trl.Description = string.Format(classifierDescription, resourcePoolStatusTrl.FunctionOwner, resourcePoolStatusTrl.FunctionName);
                    TrlCollection tempTrls = new TrlCollection();
                    tempTrls.Add(this.Trl);

                    this.Operation = Global.GetString(typeof(SqlServerDropEditForm2), "Detach Classifier Function");
                    this.DatabaseObject = "Resource Governor";
                    this.DatabaseType = String.Empty;
                    return tempTrls;
                }

                return base.Trls;
            }
            set { base.Trls = value; }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// GetScript.
        /// </summary>
        public override ScriptInfo GetScript()
        {
            // For maintenance plans on version 9 and above, the script is never a real DROP. Each
            // listed plan gets a Dropped notification whose statement returns no rows, so running
            // it changes nothing while notifications still fire. The Trl itself gets an Alter
            // notification.
            if ((Trl != null && Trl.Parser.Type == "MAINTPLAN") && Connection.Version.Major >= 9)
            {
                var info = new ScriptInfo();
                foreach (DropListItem item in this.imageListBoxControl.Items)
                {
                    NotificationInfo notifInfo = new NotificationInfo(ObjectActivity.Dropped, item.Trl);
                    notifInfo.Append("SELECT 1 WHERE 1>2\n");
                    info.NotificationInfo.Add(notifInfo);
                }
                if (Trl != null) {
                    info.NotificationInfo.Add(new NotificationInfo(ObjectActivity.Alter, Trl));
                }
                return info;
            }
            return base.GetScript();
        }

        protected override void GetScriptObjectScriptEnd(NotificationInfo info, ITrlDrop itrlDrop, int nIndex, object objectDropOptions)
        {
            base.GetScriptObjectScriptEnd(info, itrlDrop, nIndex, objectDropOptions);

            // append "GO" after the script of each dropped object
            if (info.Statement.Length > 0)
            {
                ScriptUtils.AppendGo(info.Statement, ScriptOptions.GetScriptOptionsForDOE(Connection));
            }
        }

        protected override void OnGetScriptObjectCycleFinished(ScriptInfo scriptInfo, int nOjectsCount)
        {
            base.OnGetScriptObjectCycleFinished(scriptInfo, nOjectsCount);
            // Clearing the remembered database makes the next generated script begin with a USE
            // again, even for the same database.
            this._lastDatabaseInUSE = string.Empty;
        }

        protected override void GetScriptObjectScriptBegin(NotificationInfo info, ITrlDrop itrlDrop, int nIndex, bool bAddLine, object objectDropOptions)
        {
            base.GetScriptObjectScriptBegin(info, itrlDrop, nIndex, bAddLine, objectDropOptions);

            // A USE batch is written before the first object and whenever the database changes
            // from the previous object. Objects outside a schema and Azure connections get none.
            // Example: databases A, A, B give USE [A] before the first object and USE [B] before
            // the third. A, B, A gives three USE batches.
            string newDatabase = ((ITrl)itrlDrop).Parser.Schema;
            if ((this._lastDatabaseInUSE != newDatabase) && ((ITrl)itrlDrop).InSchema() && (!Utils.IsAzure(this.Connection)))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("USE {0};", ScriptUtils.EncloseInSquareBrackets(newDatabase));
                ScriptUtils.AppendGo(sb, ScriptOptions.GetScriptOptionsForDrop(((ITrl)itrlDrop).Connection));
                sb.AppendLine();
                info.Append(sb.ToString());

                this._lastDatabaseInUSE = newDatabase;
            }
        }

        #endregion



        #region Public Static QPM Methods

        /// <summary>
        /// Menu handler: for every selected Trl that is a ProcessTrl, drops that process's traces.
        /// Other Trls are ignored, and nothing happens when the item has no action entry.
        /// </summary>
        public static void DropTracesOfProcess(object oSender, ItemClickEventArgs e)
        {
            UIActionEntry actionEntry = UIActionEntry.GetUIActionEntry(e.Item);
            if (actionEntry != null)
            {
                ITrl[] trls = actionEntry.UIInvocationPoint.GetDataTrls();
                foreach (ITrl trl in trls)
                {
                    ProcessTrl processTrl = trl as ProcessTrl;
                    if (processTrl != null)
                    {
                        SqlServerDropEditForm2.DropTracesOfProcess(oSender, e, processTrl);
                    }
                }
            }

        }

        /// <summary>
        /// DropTracesOfProcess.
        /// </summary>
        public static void DropTracesOfProcess(object oSender, ItemClickEventArgs e, ProcessTrl processTrl)
        {
            // Finds the process in the process list and reads its ProcessTraces from the trace id
            // column. Every trace is turned into a TraceTrl, and all of them go to Alter in one
            // call. With no row or no traces, nothing happens.
            IFastRow row = ProcessesListTrl.GetRow(ProcessesListTrl.GetTrl(processTrl.Connection), processTrl);
            if (row != null)
            {
                ProcessTraces traces = (ProcessTraces)row[ConstStrings.SqlTrlColumnName_TraceId];
                if (traces != null && traces.Count > 0)
                {                    
                    ITrl[] tempArray = (from dbObjectIDStruct in traces select TraceTrl.GetTrl(processTrl.Connection, dbObjectIDStruct.ObjectID.ToString())).ToArray();
                    Alter(oSender, e, tempArray, null);
                }
            }
        }

        public static void Alter(object sender, ItemClickEventArgs e, ITrl[] trls, DoeCustomTagArgs customModeTagArgs)
        {
            // Resolves the action entry from the clicked item and hands it, with the Trls and the
            // custom tag arguments, to BaseDoeForm.Alter.
            UIActionEntry actionEntry = UIActionEntry.GetUIActionEntry(e.Item);
            BaseDoeForm.Alter(sender, actionEntry, trls, customModeTagArgs);
        }

        /// <summary>
        /// TraceDrop.
        /// </summary>
        public static void TraceDrop(object sender, ItemClickEventArgs e)
        {
            ActionEntry audit = null;
            UIActionEntry actionEntry = UIActionEntry.GetUIActionEntry(e.Item);
            // Only the first selected Trl is checked. If it is not a TraceTrl, trace stays null
            // and neither branch runs.
            TraceTrl trace = actionEntry.UIInvocationPoint.GetDataTrls()[0] as TraceTrl;

            ConfirmationButton[] buttons = new ConfirmationButton[]
            { 
                new ConfirmationButton(Global.GetString(typeof(SqlServerDropEditForm2), "&Open Server Properties..."), DialogResult.Yes, false),
                new ConfirmationButton(Global.GetString(typeof(SqlServerDropEditForm2), "&Drop Trace"), DialogResult.OK, false),
                new ConfirmationButton(Global.GetString(typeof(SqlServerDropEditForm2), "&Cancel"), DialogResult.Cancel, true)
            };                        
            // A trace flagged as a possible C2 audit trace gets a three-button confirmation, with
            // Cancel as the default. For major version 8 and below, the message also adds the
            // server shutdown caution.
            if (trace != null && trace.PossiblyAudit)
            {
                StringBuilder message = new StringBuilder();
                message.AppendLine(Global.GetString(typeof(SqlServerDropEditForm2), "The selected trace seems to be a C2 Audit trace."));
                message.AppendLine();
                message.AppendLine(Global.GetString(typeof(SqlServerDropEditForm2), "C2 Audit trace cannot be dropped. You can manage C2 Audit Mode with using Server Properties."));
                if (trace.Connection.Version.Major <= 8)
                {
                    message.AppendLine(Global.GetString(typeof(SqlServerDropEditForm2), "Drop Trace if you are absolutely sure this is NOT a C2 Audit trace."));
                    message.AppendLine();
                    message.Append(Global.GetString(typeof(SqlServerDropEditForm2), "Caution: If you drop a C2 Audit trace, the server will shut down."));
                }
                else
                {
                    message.Append(Global.GetString(typeof(SqlServerDropEditForm2), "Drop Trace if you are absolutely sure this is NOT a C2 Audit trace."));
                }
                DialogResult result = ConfirmationForm.Show(new ConfButtons(buttons), SystemIcons.Exclamation,
                    Global.ApplicationTitle, message.ToString(), string.Empty);
                // OK proceeds with the drop; Yes opens the server security properties for the
                // trace; Cancel does nothing.
                if (result == DialogResult.OK)
                {
                    BaseDoeForm.Alter(sender, e);
                }
                else if (result == DialogResult.Yes)
                {
                    // The action is looked up by the exact name
                    // "SqlServer.OpenServerProperies_Security" and invoked with the trace as its
                    // only Trl.
                    audit = ActionManager.GetActionByName("SqlServer" + ".OpenServerProperies_Security");
                    audit.Invoker.Invoke(audit, new ITrl[] { trace });
                }
            }
            else if (trace != null)
            {
                BaseDoeForm.Alter(sender, e);
            }
        }

        #endregion

        #region Script Execution

        public override Boolean Execute()
        {
            Boolean result = false;
            Exception ex = null;

            // For maintenance plans on SQL Server version 9 and above, DropPlans drops the listed
            // plans first. An exception from it is held, base.Execute still runs the placeholder
            // script and its notifications, and the exception is rethrown afterwards.
            if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9 && (Trl != null && Trl.Parser.Type == "MAINTPLAN"))
            {
                try
                {
                    _showNotifySuccess = true;
                    List<ITrl> planList = new List<ITrl>();
                    foreach (DropListItem item in this.imageListBoxControl.Items)
                    {
                        planList.Add(item.Trl);
                    }

                    Quest.Toad.SqlServer.Doe.MaintenancePlans.MaintenancePlanEditForm.DropPlans(planList);
                }
                catch (Exception exc)
                {                    
                    ex = exc;
                    _showNotifySuccess = false;
                }
            }
            // We cannot drop multiple objects in different databases in AZURE using single "DROP" command
            else if (Connection.Type == "SqlAzure" && Trl != null)
            {
                // On Azure the first list item sets the reference schema, so the list is expected
                // to hold at least one item. For types other than Pakage and View, any in-schema
                // item with a different schema stops the drop. Example: tables in db1 and db2 show
                // the warning, close the form and return false without executing.
                ToadObjectType toadObjectType = Utils.TrlTypeNameToToadObjectType(((DropListItem)this.imageListBoxControl.Items[0]).Trl.Parser.Type);
                string schema = ((DropListItem)this.imageListBoxControl.Items[0]).Trl.Parser.Schema;
                if (toadObjectType != ToadObjectType.Pakage && toadObjectType != ToadObjectType.View)
                {
                    foreach (DropListItem dli in this.imageListBoxControl.Items)
                    {
                        ITrl trl = dli.Trl;
                        if (trl != null && trl.InSchema() && !trl.Parser.Schema.Equals(schema))
                        {
                            ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Exclamation,
                                            Global.ApplicationTitle, Global.GetString(typeof(SqlServerDropEditForm2), "Cannot drop objects in different databases at the same time"));
                            this.Close();
                            return false;
                        }
                    }      
                }
            }
            // We cannot drop system tables
            else if (Trl != null && Trl.Parser.Type == "TABLE")
            {
                // A single system table in the list blocks the whole drop. The message names it
                // from Schema, Extra[1] and DatabaseObject; then the form closes and false is
                // returned.
                foreach (DropListItem dli in this.imageListBoxControl.Items)
                {
                    TableTrl trl = dli.Trl as TableTrl;
                    if (trl != null && trl.SystemObject)
                    {
                        ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Exclamation,
                                        Global.ApplicationTitle, Global.GetString(typeof(SqlServerDropEditForm2), "Cannot drop the table '{0}.{1}.{2}' because it is a system table", trl.Parser.Schema, trl.Parser.Extra[1], trl.Parser.DatabaseObject));
                        this.Close();
                        return false;
                    }
                }           
            }

            // Every path that did not return early reaches base.Execute, including the maintenance
            // plan path after DropPlans.
            result = base.Execute();
            if (ex != null)
            {
                throw ex;
            }
            return result;
        }

        protected override void NotifySuccess()
        {
            // The base success notice is skipped after a failed plan drop. The process list is
            // still refreshed whenever any Trl is a TraceTrl, whatever the outcome.
            if (_showNotifySuccess)
            {
                base.NotifySuccess();
            }
            if (Trls.Any(itrl => itrl is TraceTrl))
            {
                SessionBrowserActionHandler.Refresh_ProcessList(this, base.Connection);
            }
        }

        #endregion


        #region Designer

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only when it exists and disposal is explicit, then
            // lets the base form release the rest.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: clears help and super tips on the inherited child controls, applies
        /// localized resources, sets the form's help topic and wires ActivePageChanged to switch
        /// help topics.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlServerDropEditForm2));
            this.doePageControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageListBoxControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // doePageControl
            // 
            this.helpTopicProvider.SetHelpFile(this.doePageControl, "");
            this.helpTopicProvider.SetHelpTopic(this.doePageControl, "");
            this.toolTip.SetSuperTip(this.doePageControl, null);
            // 
            // collapsibleSplitter
            // 
            this.helpTopicProvider.SetHelpFile(this.collapsibleSplitter, "");
            this.helpTopicProvider.SetHelpTopic(this.collapsibleSplitter, "");
            this.toolTip.SetSuperTip(this.collapsibleSplitter, null);
            resources.ApplyResources(this.collapsibleSplitter, "collapsibleSplitter");
            // 
            // propertyGrid
            // 
            this.helpTopicProvider.SetHelpFile(this.propertyGrid, "");
            this.helpTopicProvider.SetHelpTopic(this.propertyGrid, "");
            this.toolTip.SetSuperTip(this.propertyGrid, null);
            // 
            // imageListBoxControl
            // 
            this.helpTopicProvider.SetHelpFile(this.imageListBoxControl, "");
            this.helpTopicProvider.SetHelpTopic(this.imageListBoxControl, "");
            resources.ApplyResources(this.imageListBoxControl, "imageListBoxControl");
            // 
            // pageLabel
            // 
            this.helpTopicProvider.SetHelpFile(this.pageLabel, "");
            this.helpTopicProvider.SetHelpTopic(this.pageLabel, "");
            this.toolTip.SetSuperTip(this.pageLabel, null);
            // 
            // SqlServerDropEditForm2
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\dropping_objects.htm");
            this.Name = "SqlServerDropEditForm2";
            this.toolTip.SetSuperTip(this, null);
            this.ActivePageChanged += new System.EventHandler(this.SqlServerDropEditForm2_ActivePageChanged);
            this.doePageControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imageListBoxControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
