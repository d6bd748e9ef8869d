/*
 * Runs one SQL Server maintenance action (enable, disable, check, unbind, start, stop, truncate
 * and similar) against a set of selected objects, and holds the static menu handlers that open the
 * form and the idle handlers that enable or hide those menu items. A click handler gathers the
 * selected trls, resolves a connection and builds the form with an EnumActionRHSType. The
 * constructor fills the list with one ActionListItem per trl. Initialize picks icon, success text
 * and commit mode, GetScript asks each item's ActionProperties for its script, and NotifySuccess
 * reports the stored text and refreshes caches or lists for some actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;


using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;


using Quest.FastData;
using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.ActionHandler.Activity;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.FullTextCatalog;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Trl.Jobs;
using Quest.Toad.SqlServer.Trl.Operators;
using Quest.Toad.SqlServer.Trl.ResourceGovernor;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Traces;
using Quest.Toad.Trl;
using Quest.Toad.Util;

using FriendlyNameData = System.Collections.Specialized.NameValueCollection;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Trl.Activity;
using Quest.Toad.SqlServer.Trl.Alerts;
using Quest.Toad.Notification;
using Quest.Toad.Controls;
using System.Linq;


namespace Quest.Toad.SqlServer.Doe.Action
{
    public partial class ActionEditForm : SqlServerDoeForm
    {
        #region fields

        /// <summary>
        /// Action chosen by the launching handler and fixed for the form's life. Each list item's
        /// ActionProperties receives it in the constructor, and Initialize and NotifySuccess branch
        /// on it.
        /// </summary>
        private EnumActionRHSType _actionRHSType;
        /// <summary>
        /// Message reported on success. Initialize's switch sets it. Any action type the switch
        /// does not list keeps the empty string, and NotifySuccess then passes that empty text on.
        /// </summary>
        private string _successText = string.Empty;

        /// <summary>
        /// Becomes true once any list item exposes an Options object. Initialize then adds a hint
        /// to the page label and opens the objects page instead of the SQL page.
        /// </summary>
        private bool _hasOptions;

        #endregion

        #region ctor

        
        /// <summary>
        /// Builds the list from trlCollection: one item per trl, each tagged with its own
        /// ActionProperties for the chosen action. The property grid and splitter appear only when
        /// at least one item has options. The first item added ends up selected.
        /// </summary>
        public ActionEditForm(TrlCollection trlCollection, IConnection connection, EnumActionRHSType actionRHSType)
        {
            // Designer setup has to run first, so that the list, grid, splitter and help provider
            // exist before the lines below use them.
            InitializeComponent();
            helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
            helpTopicProvider.SetHelpTopic(SqlPageControl, "Database_Browser/SQL_Script.htm");

            // Trls has to be set before the label text is read and before the loop, because both
            // read it.
            this.Connection = connection;
            Trls = trlCollection;
            _actionRHSType = actionRHSType;

            // Splitter and grid start hidden and are shown again only by the loop below. An action
            // whose items have no options therefore shows just the list and the label.
            collapsibleSplitter.Hide();
            this.propertyGrid.Hide();

            imageListBoxControl.BorderStyle = BorderStyles.NoBorder;
            collapsibleSplitter.Visible = false;

            // One trl gives the singular message and any other count gives the plural one, so a
            // two-object selection reads "All of these objects will be processed."
            this.pageLabel.Text = this.ActionFormDescription;


            foreach (ITrl t in this.Trls)
            {
                // Tag must hold an ActionProperties, because GetScript and TraceOperate cast it
                // back without checking. Each trl gets its own instance, so options and tags stay
                // separate per object.
                ActionListItem item = CreateActionListItem(t, actionRHSType.ToString());
                item.Tag = new ActionProperties(t, _actionRHSType);
                this.imageListBoxControl.Items.Add(item);

                // A single item with options is enough to show the grid for the whole form. The
                // splitter is expanded as well, so the grid is not left collapsed behind it.
                if (item.Options != null)
                {
                    _hasOptions = true;
                    collapsibleSplitter.Expand();
                    collapsibleSplitter.Show();
                    this.propertyGrid.Show();
                }

                // Only the first item added gets selected, because later items see a non-null
                // SelectedItem. The designer wires SelectedIndexChanged to SelectionChanged, so
                // this selection loads that item's options into the grid.
                if (this.imageListBoxControl.SelectedItem == null)
                {
                    this.imageListBoxControl.SelectedItem = item;
                }

            }
        }

        #endregion

        #region SqlDocForm

        /// <summary>
        /// Sets the header data and per-action settings after the base initialization. The form is
        /// named after the object only when there is exactly one trl; otherwise the object name is
        /// flagged as empty. The switch then chooses the success text, icon and commit mode, and
        /// the start page depends on whether any item has options.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            bool isTrace = false;

            // With a single trl the header shows that trl parser's DatabaseObject. With several
            // trls no single name fits, so IsDatabaseObjectNameEmpty is set instead.
            if (this.Trls.Count == 1)
            {
                ITrlParser parser = this.Trls[0].Parser;
                this.DatabaseObject = isTrace ? parser.Schema : parser.DatabaseObject;
            }
            else
            {
                this.IsDatabaseObjectNameEmpty = true;
            }

            // Operation is cleared and DatabaseType gets the globalized name of the action. Only
            // the TraceStart and TraceCreate branch below replaces that text.
            this.Operation = string.Empty;
            this.DatabaseType = DoeUtils.GetGlobalizedName(_actionRHSType);

            // Each case pairs a localized success message with an icon index. Cases that set
            // AutoCommit run their script committed. RestoreDbFromSnapshot, ResetSequence and
            // TruncateTable also turn on the job page. An action type that is not listed sets no
            // icon here and keeps the empty success text.
            switch (_actionRHSType)
            {
                case EnumActionRHSType.CheckTable:
                    _successText = Global.GetString(typeof(ActionEditForm), "No errors or messages.");
                    this.SetIcon(159);
                    break;
                case EnumActionRHSType.TableIndexRebuild:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully rebuilt indexes.");
                    this.SetIcon(188);
                    break;
                case EnumActionRHSType.FileGroupCheckDataOnly:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully checked data-only filegroup.");
                    this.SetIcon(203);
                    break;
                case EnumActionRHSType.TableForeignKeyEnable:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully enabled foreign keys.");
                    this.SetIcon(215);
                    break;
                case EnumActionRHSType.TableForeignKeyDisable:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully disabled foreign keys.");
                    this.SetIcon(214);
                    break;
                case EnumActionRHSType.FileGroupCheck:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully checked the filegroup.");
                    this.SetIcon(202);
                    break;
                case EnumActionRHSType.TableIndexUpdateStatistics:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully updated statistics.");
                    this.SetIcon(218);
                    break;
                case EnumActionRHSType.TableIndexCheck:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully checked indexes.");
                    this.SetIcon(213);
                    break;
                case EnumActionRHSType.TableColumnUnbindFromDefault:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully unbound the column from the default.");
                    this.SetIcon(216);
                    break;
                case EnumActionRHSType.TableConstraintEnable:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully enabled constraints.");
                    this.SetIcon(215);
                    break;
                case EnumActionRHSType.TableConstraintDisable:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully disabled constraints.");
                    this.SetIcon(214);
                    break;
                case EnumActionRHSType.TableConstraintsEnableAll:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully enabled constraints.");
                    this.SetIcon(215);
                    break;
                case EnumActionRHSType.TableConstraintsDisableAll:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully disabled constraints.");
                    this.SetIcon(214);
                    break;
                case EnumActionRHSType.TableCompileDependencies:
                    _successText = Global.GetString(typeof(ActionEditForm), "Dependencies will be recompiled before their next execution.");
                    this.SetIcon(175);
                    break;
                case EnumActionRHSType.TableColumnUnbindFromRule:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully unbound the column from the rule.");
                    this.SetIcon(217);
                    break;
                case EnumActionRHSType.JobStart:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully started the job.");
                    this.SetIcon(90);
                    break;
                case EnumActionRHSType.StopStart:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully stopped the job.");
                    this.SetIcon(90);
                    break;
                case EnumActionRHSType.CheckDatabase:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully checked.");
                    // CheckDatabase's icon is a composite index that CompositeImageManager builds
                    // from two image indices, not a single index like most cases.
                    this.SetIcon(CompositeImageManager.CompositeImageIndex(493, 206));
                    break;
                case EnumActionRHSType.JobEnable:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully enabled the job.");
                    this.SetIcon(90);
                    break;
                case EnumActionRHSType.JobDisable:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully disabled the job.");
                    this.SetIcon(90);
                    break;
                case EnumActionRHSType.RuleColumnUnbind:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully unbound the rule from the column.");
                    this.SetIcon(228);
                    break;
                case EnumActionRHSType.RuleDatatypeUnbind:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully unbound the rule from the data type.");
                    this.SetIcon(230);
                    break;
                case EnumActionRHSType.SQLMailEnable:
                    AutoCommit = true;
                    this.SetIcon(207);
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully enabled SQL Mail.");
                    break;
                case EnumActionRHSType.SQLMailDisable:
                    AutoCommit = true;
                    this.SetIcon(207);
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully disabled SQL Mail.");
                    break;
                case EnumActionRHSType.OperatorEnable:
                    AutoCommit = true;
                    this.SetIcon(125);
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully enabled the operator.");
                    break;
                case EnumActionRHSType.OperatorDisable:
                    AutoCommit = true;
                    this.SetIcon(125);
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully disabled the operator.");
                    break;
                case EnumActionRHSType.AlertEnable:
                    AutoCommit = true;
                    this.SetIcon(129);
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully enabled the alert.");
                    break;
                case EnumActionRHSType.AlertDisable:
                    AutoCommit = true;
                    this.SetIcon(129);
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully disabled the alert.");
                    break;
                case EnumActionRHSType.UDDTUnbindFromDefault:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully unbound the user defined data type from the default.");
                    this.SetIcon(216);
                    break;
                case EnumActionRHSType.UDDTUnbindFromRule:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully unbound the user defined data type from the rule.");
                    this.SetIcon(217);
                    break;
                case EnumActionRHSType.FullTextIndexingEnable:
                    AutoCommit = true;
                    this.SetIcon(215);
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully enabled the full-text indexing.");
                    break;
                case EnumActionRHSType.FullTextIndexingDisable:
                    AutoCommit = true;
                    this.SetIcon(214);
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully disabled the full-text indexing.");
                    break;
                case EnumActionRHSType.TriggerEnable:
                    AutoCommit = true;
                    this.SetIcon(215);
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully enabled the trigger(s).");
                    break;
                case EnumActionRHSType.TriggerDisable:
                    AutoCommit = true;
                    this.SetIcon(214);
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully disabled the trigger(s).");
                    break;
                // TraceStart and TraceCreate share one branch, so a trace created from the process
                // list is titled "Start Trace" and reported as started.
                case EnumActionRHSType.TraceStart:
                case EnumActionRHSType.TraceCreate:
                    AutoCommit = true;
                    this.DatabaseType = Global.GetString(typeof(ActionEditForm), "Start Trace");
                    this.SetIcon(653);
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully started the trace.");
                    isTrace = true;
                    break;
                case EnumActionRHSType.TraceStop:
                    AutoCommit = true;
                    this.SetIcon(653);
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully stopped the trace.");
                    isTrace = true;
                    break;
                case EnumActionRHSType.ResourceGovernorEnable:
                    AutoCommit = true;
                    this.SetIcon(673);
                    _successText = Global.GetString(typeof(ActionEditForm), "Resource Governor is enabled.");
                    isTrace = true;
                    break;
                case EnumActionRHSType.ResourceGovernorDisable:
                    AutoCommit = true;
                    this.SetIcon(673);
                    _successText = Global.GetString(typeof(ActionEditForm), "Resource Governor is disabled.");
                    isTrace = true;
                    break;
                case EnumActionRHSType.ResourceGovernorResetStatistics:
                    AutoCommit = true;
                    this.SetIcon(673);
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully reset statistics.");
                    isTrace = true;
                    break;
                // UpdateStatistics is the only listed case that also clears isTrace. Like the
                // others, it sets AutoCommit and its own icon.
                case EnumActionRHSType.UpdateStatistics:
                    AutoCommit = true;
                    this.SetIcon(446);
                    _successText = Global.GetString(typeof(ActionEditForm), "Statistics is updated.");
                    isTrace = false;
                    break;
                case EnumActionRHSType.IndexEnable:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully enabled indexes.");
                    this.SetIcon(215);
                    break;
                case EnumActionRHSType.IndexDisable:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully disabled indexes.");
                    this.SetIcon(214);
                    break;
                // The three cases below turn AutoCommit and the job page on in the same way, and
                // differ only in their text and icon.
                case EnumActionRHSType.RestoreDbFromSnapshot:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully reverted database to snapshot.");
                    this.SetIcon(CompositeImageManager.CompositeImageIndex(760, 219));
                    this.AutoCommit = true;
                    this.ShowJobPage = true;
                    break;              
                case EnumActionRHSType.ResetSequence:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully reseted the sequence.");
                    this.SetIcon(CompositeImageManager.CompositeImageIndex(136, 106));
                    this.AutoCommit = true;
                    this.ShowJobPage = true;
                    break;
                case EnumActionRHSType.TruncateTable:
                    _successText = Global.GetString(typeof(ActionEditForm), "Successfully truncated the table.");
                    this.SetIcon(144);
                    this.AutoCommit = true;
                    this.ShowJobPage = true;
                    break;
            }

            // These run after the switch, so every action type ends with the refresh button hidden
            // and the SQL page shown, whatever a case set.
            this.ShowRefresh = false;
            this.ShowSqlPage = true;

            // When there are options the user first sees the objects page to adjust them before
            // the script. Otherwise the form opens straight on the generated SQL page.
            if (_hasOptions)
            {
                pageLabel.Text += Environment.NewLine + Global.GetString(typeof(ActionEditForm), "Define possible options below.");
                this.ActivePage = this.objectsPageControl;
            }
            else
            {
                this.ActivePage = this.SqlPageControl;
            }
        }

        #endregion

        #region On Activation

        /// <summary>
        /// Collects the Options object of every selected list item and gives them all to the
        /// property grid at once. Items without options are skipped. When no selected item has
        /// options, the grid keeps the objects it showed before and is not cleared. Example: items
        /// 0 and 2 are selected and only item 2 has options, so the grid gets a one-element array
        /// holding item 2's options.
        /// </summary>
        protected void SelectionChanged(object sender, EventArgs e)
        {
            ArrayList propGridObjects = new ArrayList();

            foreach (int selectedIndex in this.imageListBoxControl.SelectedIndices)
            {
                ActionListItem item = this.imageListBoxControl.Items[selectedIndex] as ActionListItem;

                if (item.Options != null)
                {
                    propGridObjects.Add(item.Options);
                }
            }

            if (propGridObjects.Count > 0)
            {
                // ArrayList.ToArray returns an object array, which is the form SelectedObjects
                // takes for several objects at once.
                this.propertyGrid.SelectedObjects = propGridObjects.ToArray();
            }
        }

        #endregion

        #region create object list item

        /// <summary>
        /// Factory for list items. The constructor calls it once per trl and passes the enum's
        /// ToString text as the action name.
        /// </summary>
        protected ActionListItem CreateActionListItem(ITrl trl, string actionName)
        {
            return new ActionListItem(trl, actionName);
        }

        #endregion

        #region Misc Properties

        /// <summary>
        /// Label text for the objects page, computed on each read from Trls.Count. Both strings are
        /// looked up with DropEditForm as the resource type.
        /// </summary>
        private string ActionFormDescription
        {
            get
            {
                string msg = this.Trls.Count == 1
                    ? Global.GetString(typeof(DropEditForm), "This object will be processed.")
                    : Global.GetString(typeof(DropEditForm), "All of these objects will be processed.");

                return msg;
            }
        }

        #endregion
        #region Handle Notification

        /// <summary>
        /// Reports _successText through the base overload first, then does follow-up work for a few
        /// actions. For full-text indexing enable or disable it invalidates the cached PROPERTIES
        /// of the first trl's schema location and returns early. For trace create or stop it asks
        /// the session browser to refresh its process list on this connection.
        /// </summary>
        protected override void NotifySuccess()
        {
            this.NotifySuccess(_successText);

            if (_actionRHSType == EnumActionRHSType.FullTextIndexingEnable ||
                _actionRHSType == EnumActionRHSType.FullTextIndexingDisable)
            {
                // The cache location is built from the first trl's connection and schema only.
                // With an empty Trls nothing is invalidated, and control falls through to the
                // trace check, which does not match these actions.
                if (this.Trls.Count > 0)
                {
                    TrlParser trlParser = TrlHelper.GetParser(Trls[0].Connection, Trls[0].Parser.Schema);
                    // The key is the parser's Trl text with "/PROPERTIES" appended, which is the
                    // same suffix the idle handlers use to build their properties trls.
                    Cache.LiveCache.InvalidateCache(trlParser.Trl + "/PROPERTIES", true);
                    return;
                }
            }

            // TraceStart is not listed here, so only a created trace or a stopped one triggers a
            // process list refresh.
            if (_actionRHSType == EnumActionRHSType.TraceCreate ||
                _actionRHSType == EnumActionRHSType.TraceStop)
            {
                SessionBrowserActionHandler.Refresh_ProcessList(this, Connection);
            }
        }

        #endregion

        #region DOE  script

        /// <summary>
        /// Builds the script from every list item, not only the selected ones; selection only
        /// decides which options the grid edits. Each item's ActionProperties returns a list of
        /// NotificationInfo, and these are appended in list order. contextDatabase is passed by ref
        /// to every item in turn, and whatever it holds after the last item is what is stored.
        /// </summary>
        public override ScriptInfo GetScript()
        {
            string contextDatabase = string.Empty;
            var scriptInfo = new ScriptInfo();

            // No trls or no list items gives back an empty ScriptInfo rather than failing.
            if (this.Trls.Count == 0)
            {
                return scriptInfo;
            }

            if (this.imageListBoxControl.Items.Count == 0)
            {
                return scriptInfo;
            }

            foreach (ActionListItem item in this.imageListBoxControl.Items)
            {
                // Tag was set to an ActionProperties in the constructor; the direct cast relies on
                // that.
                ActionProperties properties = (ActionProperties)item.Tag;

                // Trls that implement ITrlActionOption also get their item's Options, so values
                // edited in the property grid reach the script. Every other trl uses the overload
                // without options.
                List<NotificationInfo> notificationInfoList = (item.Trl is ITrlActionOption)
                    ? properties.GetScript(item.Options, ref contextDatabase)
                    : properties.GetScript(ref contextDatabase);

                foreach (NotificationInfo notificationInfo in notificationInfoList)
                {
                    scriptInfo.NotificationInfo.Add(notificationInfo);
                }
            }

            //Set Context for Statistics or INDEX REBUILD for AZURE            
            if (!string.IsNullOrEmpty(contextDatabase))
            {
                ContextDatabaseForAzure = contextDatabase;
            }

            return scriptInfo;
        }
        #endregion

        #region Actions

        #region Update Statistics

        /// <summary>
        /// Menu click handler for the update statistics action. The trls come from the clicked
        /// item's data selection, or its context trl when nothing is selected. The handler returns
        /// without a form when no connection is found or the collection is empty.
        /// </summary>
        public static void UpdateStatistics(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            // GetCurrentConnection is called again here. For a non-empty collection it returns the
            // first trl's connection, the same one just checked.
            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.UpdateStatistics);
            form.Show();
        }

        #endregion

        #region Table TRUNCATE

        /// <summary>
        /// Opens the truncate form. Initialize marks this action auto-committed and shows the job
        /// page for it.
        /// </summary>
        public static void TableTruncate(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.TruncateTable);
            form.Show();
        }

        #endregion

        #region Table INDEX REBUILD

        /// <summary>
        /// Opens the index rebuild form. If the items' scripts report a context database, GetScript
        /// stores it in ContextDatabaseForAzure.
        /// </summary>
        public static void TableIndexRebuild(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.TableIndexRebuild);
            form.Show();
        }

        #endregion

        #region FileGroup CHECKDATAONLY

        /// <summary>
        /// Same launch pattern as the other handlers, for the data-only filegroup check.
        /// </summary>
        public static void FileGroupCheckDataOnly(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.FileGroupCheckDataOnly);
            form.Show();
        }

        #endregion

        #region Table FOREIGNKEY DISABLE

        /// <summary>
        /// Opens the foreign key disable form. Unlike TableForeignKeyEnable, this handler does no
        /// TABLE-RELATIONSHIP type check of its own.
        /// </summary>
        public static void TableForeignKeyDisable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.TableForeignKeyDisable);
            form.Show();
        }

        #endregion

        #region Index DISABLE/ENABLE

        /// <summary>
        /// Sets the state of the index enable item. For an INDEX, TABLE or VIEW selection, the item
        /// is hidden when the server's major version is below 9 and enabled only when at least one
        /// selected IndexTrl is disabled. For any other selection it is disabled and its visibility
        /// is left unchanged. Example: two indexes, one enabled and one disabled, give enabled 1
        /// and disabled 1, so both the enable and disable items are usable.
        /// </summary>
        public static void EnableIndexIdle(BarItem item)
        {
            if (IsIndexTrlType(item))
            {
                int enabled = 0, disabled = 0;
                bool visible = false;
                EnableDisableIndexesCount(item, ref enabled, ref disabled, ref visible);

                item.Visibility = visible ? BarItemVisibility.Always : BarItemVisibility.Never;
                item.Enabled = (disabled > 0);
            }
            else
            {
                item.Enabled = false;
            }
        }

        /// <summary>
        /// Mirror of EnableIndexIdle: the disable item is enabled when at least one selected
        /// IndexTrl is currently enabled.
        /// </summary>
        public static void DisableIndexIdle(BarItem item)
        {
            if (IsIndexTrlType(item))
            {
                int enabled = 0, disabled = 0;
                bool visible = false;
                EnableDisableIndexesCount(item, ref enabled, ref disabled, ref visible);

                item.Visibility = visible ? BarItemVisibility.Always : BarItemVisibility.Never;
                item.Enabled = (enabled > 0);
            }
            else
            {
                item.Enabled = false;
            }
        }

        /// <summary>
        /// Null-safe type check shared by the index idle handlers and the index launchers. TABLE
        /// and VIEW pass too, but EnableDisableIndexesCount counts only IndexTrl entries. A
        /// table-only selection therefore gives zero counts and leaves both items disabled, though
        /// visible.
        /// </summary>
        private static bool IsIndexTrlType(BarItem item)
        {
            if (item == null)
            {
                return false;
            }

            if (item.IsValidTrlType("INDEX"))
            {
                return true;
            }

            if (item.IsValidTrlType("TABLE"))
            {
                return true;
            }

            if (item.IsValidTrlType("VIEW"))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region FOREIGNKEY ENABLE

        /// <summary>
        /// The enable item is usable only for a table relationship selection that contains at least
        /// one disabled check or FK constraint, as counted by EnableDisableTableConstraintCount.
        /// </summary>
        public static void TableForeignKeyEnableIdle(BarItem item)
        {
            if (!item.IsValidTrlType("TABLE-RELATIONSHIP"))
            {
                item.Enabled = false;
                return;
            }

            if (item != null)
            {
                int enabled = 0, disabled = 0;
                EnableDisableTableConstraintCount(item, ref enabled, ref disabled);
                item.Enabled = (disabled > 0);
            }
        }

        /// <summary>
        /// Mirror of TableForeignKeyEnableIdle: usable when at least one selected check or FK
        /// constraint is enabled.
        /// </summary>
        public static void TableForeignKeyDisableIdle(BarItem item)
        {
            if (!item.IsValidTrlType("TABLE-RELATIONSHIP"))
            {
                item.Enabled = false;
                return;
            }

            if (item != null)
            {
                int enabled = 0, disabled = 0;
                EnableDisableTableConstraintCount(item, ref enabled, ref disabled);
                item.Enabled = (enabled > 0);
            }
        }
        /// <summary>
        /// Checks the clicked item's type before anything else and ignores clicks on anything that
        /// is not a table relationship. The trl lookup and connection checks follow only after
        /// that.
        /// </summary>
        public static void TableForeignKeyEnable(object sender, ItemClickEventArgs e)
        {
            if (!e.Item.IsValidTrlType("TABLE-RELATIONSHIP"))
            {
                return;
            }

            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.TableForeignKeyEnable);
            form.Show();
        }

        #endregion

        #region FileGroup CHECK

        /// <summary>
        /// Same launch pattern, for the full filegroup check.
        /// </summary>
        public static void FileGroupCheck(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.FileGroupCheck);
            form.Show();
        }

        #endregion

        #region Table INDEX UPDATSTATISTICS

        /// <summary>
        /// Same launch pattern, for updating index statistics on the selected tables.
        /// </summary>
        public static void TableIndexUpdateStatistics(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.TableIndexUpdateStatistics);
            form.Show();
        }

        #endregion

        #region Table INDEX CHECK

        /// <summary>
        /// Same launch pattern, for the index check action.
        /// </summary>
        public static void TableIndexCheck(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.TableIndexCheck);
            form.Show();
        }

        #endregion

        #region Index ENABLE/DISABLE

        /// <summary>
        /// The connection and count checks run first, and the form opens only when the clicked item
        /// also passes IsIndexTrlType. A selection of another type does the lookups and is then
        /// ignored.
        /// </summary>
        public static void TableIndexEnable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            if (IsIndexTrlType(e.Item))
            {
                ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.IndexEnable);
                form.Show();
            }
        }
        /// <summary>
        /// Mirror of TableIndexEnable for the disable action.
        /// </summary>
        public static void TableIndexDisable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            if (IsIndexTrlType(e.Item))
            {
                ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.IndexDisable);
                form.Show();
            }
        }
        #endregion

        #region Table CONSTRAINT DISABLE

        /// <summary>
        /// Same launch pattern, for disabling the selected constraints.
        /// </summary>
        public static void TableConstraintDisable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.TableConstraintDisable);
            form.Show();
        }

        #endregion

        #region Table CONSTRAINT ENABLE

        /// <summary>
        /// Same launch pattern, for enabling the selected constraints.
        /// </summary>
        public static void TableConstraintEnable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.TableConstraintEnable);
            form.Show();
        }

        #endregion

        #region Table CONSTRAINT DISABLE ALL

        /// <summary>
        /// Passes the plural TableConstraintsDisableAll value, which Initialize handles with the
        /// same text and icon as the single disable case.
        /// </summary>
        public static void TableConstraintDisableAll(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.TableConstraintsDisableAll);
            form.Show();
        }

        #endregion

        #region Table CONSTRAINT ENABLE ALL

        /// <summary>
        /// Passes TableConstraintsEnableAll, which shares its success text and icon with
        /// TableConstraintEnable in Initialize.
        /// </summary>
        public static void TableConstraintEnableAll(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.TableConstraintsEnableAll);
            form.Show();
        }

        #endregion

        #region Trigger ENABLE/DISABLE
        /// <summary>
        /// Before Show, this turns the job page off and calls PreShowInitialize on the new form.
        /// The trigger handlers are the only launchers here that call PreShowInitialize.
        /// </summary>
        public static void TriggerDisable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.TriggerDisable);
            form.ShowJobPage = false;
            form.PreShowInitialize();
            form.Show();
        }
        /// <summary>
        /// Same sequence as TriggerDisable, with the enable action.
        /// </summary>
        public static void TriggerEnable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.TriggerEnable);
            form.ShowJobPage = false; ;
            form.PreShowInitialize();
            form.Show();
        }
        #endregion

        #region Table CONSTRAINT DISABLE 
        /// <summary>
        /// Enabled only when the disabled count equals the number of trls returned by the
        /// TABLE-CONSTRAINT check, so every selected entry must be a disabled check or FK
        /// constraint. Example: three selected, two disabled and one enabled gives 2 against 3, so
        /// the item stays disabled. Any other constraint type in the selection is never counted, so
        /// it also keeps the item disabled.
        /// </summary>
        public static void TableConstraintEnableIdle(BarItem item)
        {
            ITrl[] trls = null;
            if (!item.IsValidTrlType("TABLE-CONSTRAINT", out trls))
            {
                item.Enabled = false;
                return;
            }
            int enabled = 0, disabled = 0;
            EnableDisableTableConstraintCount(item, ref enabled, ref disabled);
            item.Enabled = (disabled == trls.Length);
        }
        #endregion

        #region Table CONSTRAINT ENABLE

        /// <summary>
        /// Mirror of TableConstraintEnableIdle: every selected entry must be an enabled check or FK
        /// constraint. One disabled constraint, or one of another type, disables the item.
        /// </summary>
        public static void TableConstraintDisableIdle(BarItem item)
        {
            ITrl[] trls = null;
            if (!item.IsValidTrlType("TABLE-CONSTRAINT", out trls))
            {
                item.Enabled = false;
                return;
            }

            if (item != null)
            {
                int enabled = 0, disabled = 0;
                EnableDisableTableConstraintCount(item, ref enabled, ref disabled);
                item.Enabled = (enabled == trls.Length);
            }
        }
        #endregion

        /// <summary>
        /// Resets both counters, then counts the item's data trls that are TableConstraintChildTrl
        /// of Check or FK type, by their Enabled flag. Other constraint types and other trl kinds
        /// add to neither counter. Without a UIActionEntry, or with no data trls, both counters
        /// stay zero.
        /// </summary>
        private static void EnableDisableTableConstraintCount(BarItem item, ref int enabled, ref int disabled)
        {
            enabled = 0;
            disabled = 0;
            UIActionEntry uiActionEntry = UIActionEntry.GetUIActionEntry(item);

            if (uiActionEntry != null)
            {
                ITrl[] trls = uiActionEntry.UIInvocationPoint.GetDataTrls();

                if (trls != null && trls.Length > 0)
                {
                    foreach (ITrl trl in trls)
                    {
                        TableConstraintChildTrl constraintTrl = trl as TableConstraintChildTrl;
                        if (constraintTrl != null)
                        {
                            if (constraintTrl.ConstraintType == EnumConstraintType.Check || constraintTrl.ConstraintType == EnumConstraintType.FK)
                            {
                                if (constraintTrl.Enabled)
                                {
                                    ++enabled;
                                }
                                else
                                {
                                    ++disabled;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts IndexTrl entries by EnabledIndex; other trl kinds are skipped. visible starts
        /// true and turns false only when the first trl's SqlServerConnection reports a major
        /// version below 9. Counting then stops at once and both counters stay zero. Example: a
        /// version 8 connection gives visible false, and the idle handlers hide both index items.
        /// </summary>
        private static void EnableDisableIndexesCount(BarItem item, ref int enabled, ref int disabled, ref bool visible)
        {
            enabled = 0;
            disabled = 0;
            visible = true;
            UIActionEntry uiActionEntry = UIActionEntry.GetUIActionEntry(item);

            if (uiActionEntry != null)
            {
                ITrl[] trls = uiActionEntry.UIInvocationPoint.GetDataTrls();

                if (trls != null && trls.Length > 0)
                {
                    if (((SqlServerConnection)trls[0].Connection).Version.Major < 9)
                    {
                        visible = false;
                        return;
                    }

                    foreach (ITrl trl in trls)
                    {
                        IndexTrl indexTrl = trl as IndexTrl;
                        if (indexTrl != null)
                        {
                            if (indexTrl.EnabledIndex)
                            {
                                ++enabled;
                            }
                            else
                            {
                                ++disabled;
                            }
                        }
                    }
                }
            }
        }

        #region Compile Dependencies

        /// <summary>
        /// Opens the compile dependencies form. Its success text says dependencies are recompiled
        /// before their next execution, not at once.
        /// </summary>
        public static void TableCompileDependencies(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.TableCompileDependencies);
            form.Show();
        }
        #endregion

        #region Table CheckTable

        /// <summary>
        /// Opens the table check form. Its success text reports that no errors or messages came
        /// back.
        /// </summary>
        public static void TableCheck(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.CheckTable);
            form.Show();
        }

        #endregion

        #region Table Unbind from Definition

        /// <summary>
        /// Same launch pattern, for unbinding the selected columns from their default.
        /// </summary>
        public static void TableColumnUnbindFromDefault(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.TableColumnUnbindFromDefault);
            form.Show();
        }

        /// <summary>
        /// Starts disabled. Each ColumnTrl sets Enabled to whether it has a DefaultName, and the
        /// loop stops at the first column without one. The item therefore ends enabled only when at
        /// least one column has a default and none checked before the stop lacks one. Example: A
        /// with a default, then B without, gives true and then false, so the item is disabled.
        /// </summary>
        public static void TableColumnUnbindFromDefaultIdle(BarItem item)
        {
            if (!(item.IsValidTrlType("TABLE-COLUMN")))
            {
                item.Enabled = false;
                return;
            }

            item.Enabled = false;
            UIActionEntry uiActionEntry = UIActionEntry.GetUIActionEntry(item);
            // There is no null check on uiActionEntry here, unlike the counting helpers.
            ITrl[] trls = uiActionEntry.UIInvocationPoint.GetDataTrls();
#pragma warning disable 168
            // Warning 168 is turned off around the loop because the catch declares ex without
            // using it.
            foreach (ITrl trl in trls)
            {
                if (trl is ColumnTrl)
                {
                    // A column whose data comes back empty throws TrlHasEmptyResultSetException.
                    // It is skipped, and Enabled keeps the value from the previous column.
                    try
                    {
                        item.Enabled = (!string.IsNullOrEmpty(((ColumnTrl)trl).DefaultName));

                        if (!item.Enabled)
                        {
                            break;
                        }
                    }
                    catch (TrlHasEmptyResultSetException ex)
                    {
                    }
                }
            }
#pragma warning restore 168
        }

        #endregion

        #region Table Unbind from Rule

        /// <summary>
        /// Same launch pattern, for unbinding the selected columns from their rule.
        /// </summary>
        public static void TableColumnUnbindFromRule(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.TableColumnUnbindFromRule);
            form.Show();
        }

        /// <summary>
        /// Same rule as TableColumnUnbindFromDefaultIdle, but tested on RuleName: the first column
        /// without a rule disables the item and stops the loop.
        /// </summary>
        public static void TableColumnUnbindFromRuleIdle(BarItem item)
        {
            if (!(item.IsValidTrlType("TABLE-COLUMN")))
            {
                item.Enabled = false;
                return;
            }

            item.Enabled = false;
            UIActionEntry uiActionEntry = UIActionEntry.GetUIActionEntry(item);
            ITrl[] trls = uiActionEntry.UIInvocationPoint.GetDataTrls();
#pragma warning disable 168
            foreach (ITrl trl in trls)
            {
                if (trl is ColumnTrl)
                {
                    try
                    {
                        item.Enabled = (!string.IsNullOrEmpty(((ColumnTrl)trl).RuleName));

                        if (!item.Enabled)
                        {
                            break;
                        }
                    }
                    catch (TrlHasEmptyResultSetException ex)
                    {
                    }
                }
            }
#pragma warning restore 168
        }

        #endregion

        #region UDDT Unbind from Definition

        /// <summary>
        /// Same launch pattern, for unbinding a user defined data type from its default.
        /// </summary>
        public static void UDDTUnbindFromDefault(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.UDDTUnbindFromDefault);
            form.Show();
        }

        #endregion

        #region UDDT Unbind from Rule

        /// <summary>
        /// Same launch pattern, for unbinding a user defined data type from its rule.
        /// </summary>
        public static void UDDTUnbindFromRule(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.UDDTUnbindFromRule);
            form.Show();
        }

        #endregion

        #region JOB Start

        /// <summary>
        /// Click handler that passes the gathered trls to the overload below. That overload can
        /// also be called directly with a collection.
        /// </summary>
        public static void JobStart(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlLlist = GetTrlCollection(e);
            JobStart(trlLlist);
        }

        /// <summary>
        /// Takes the connection once and passes that same object to the form, instead of looking it
        /// up twice like the older handlers.
        /// </summary>
        public static void JobStart(TrlCollection trls)
        {
            IConnection connection = GetCurrentConnection(trls);

            if (connection == null || (trls.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trls, connection, EnumActionRHSType.JobStart);
            form.Show();
        }

        /// <summary>
        /// Three-second cache shared by JobStartIdle and JobStopIdle through GetJobStatus. Because
        /// this starts in 1970, the first call never passes the age test.
        /// </summary>
        private static DateTime idleStartedLast = new DateTime(1970, 1, 1);
        /// <summary>
        /// -1 until a query succeeds. GetJobStatus stores -2 when the server reports the job id as
        /// missing.
        /// </summary>
        private static int lastStatus = -1;
        /// <summary>
        /// Trl whose Location the cached status belongs to. It is still null before the first
        /// query.
        /// </summary>
        private static ITrl lastStatusTrlLocation = null;

        /// <summary>
        /// Returns the job's current_execution_status. A status under three seconds old for the
        /// same location is reused instead of querying again. On the first call the age test fails,
        /// so &amp;&amp; never reads lastStatusTrlLocation while it is still null.
        /// </summary>
        private static int GetJobStatus(ITrl trl)
        {
            //Check elapsed time. If only few seconds have elapsed, the last status is assumed as valid.
            if (DateTime.Now.Subtract(idleStartedLast).TotalSeconds < 3.0 && trl.Location == lastStatusTrlLocation.Location)
            {
                return lastStatus;
            }

            // Time and location are recorded before the query. A query that throws, or that
            // returns no row, still counts as fresh for three seconds, and lastStatus keeps its
            // previous value.
            idleStartedLast = DateTime.Now;
            lastStatusTrlLocation = trl;

            try
            {
                // The job is looked up by the parser's Schema text, with "JOB" as the second
                // argument.
                using (var reader = trl.Connection.Query(Quest.Toad.SqlServer.Query.Jobs.JobProperties, trl.Parser.Schema, "JOB"))
                {
                    if (reader.Read())
                    {
                        lastStatus = reader.GetInt32(reader.GetOrdinal("current_execution_status"));
                    }
                }
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // A message naming this job's schema as an unknown @job_id stores -2, which both
                // idle handlers treat as disabled. One specific error code returns the cached
                // status without a report. Any other SQL error is reported through
                // NotificationManager without rethrowing, and the cached value is still returned.
                if (ex.Message.Equals(string.Format("The specified @job_id ('{0}') does not exist.", trl.Parser.Schema)))
                {
                    lastStatus = -2;
                }
                else if (ex.ErrorCode == -2146232060)
                {
                    return lastStatus;
                }
                else
                {
                    NotificationManager.Exception(trl, ex, false);
                }
            }

            return lastStatus;
        }

        /// <summary>
        /// Enabled when the job is known (status not -2) and its status equals
        /// EnumJobExecutionStatus.Idle or 0. Only the first data trl is checked, so a
        /// multi-selection is judged by its first job.
        /// </summary>
        public static void JobStartIdle(BarItem item)
        {
            if (!(item.IsValidTrlType("JOB")))
            {
                item.Enabled = false;
                return;
            }

            item.Enabled = false;
            ITrl trl = getDataTrl(item);

            if (trl is JobTrl)
            {
                int status = GetJobStatus(trl);
                item.Enabled = (status != -2
                        && (status == (int)EnumJobExecutionStatus.Idle || status == 0));
            }
        }

        #endregion

        #region JOB Stop

        /// <summary>
        /// Opposite of JobStartIdle, except for -2. Any known status other than Idle or 0 enables
        /// Stop, and a missing job disables both Start and Stop.
        /// </summary>
        public static void JobStopIdle(BarItem item)
        {
            if (!(item.IsValidTrlType("JOB")))
            {
                item.Enabled = false;
                return;
            }

            item.Enabled = false;
            ITrl trl = getDataTrl(item);

            if (trl is JobTrl)
            {
                int status = GetJobStatus(trl);
                item.Enabled = (status != -2
                        && (status != (int)EnumJobExecutionStatus.Idle && status != 0));
            }
        }

        /// <summary>
        /// Click handler that forwards to the collection overload.
        /// </summary>
        public static void JobStop(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlLlist = GetTrlCollection(e);
            JobStop(trlLlist);
        }

        /// <summary>
        /// The form is built with EnumActionRHSType.StopStart, which Initialize reports as stopping
        /// the job.
        /// </summary>
        public static void JobStop(TrlCollection trls)
        {
            IConnection connection = GetCurrentConnection(trls);

            if (connection == null || (trls.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trls, connection, EnumActionRHSType.StopStart);
            form.Show();
        }

        #endregion

        #region JOB Disable

        /// <summary>
        /// Click handler that forwards to the collection overload.
        /// </summary>
        public static void JobDisable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlLlist = GetTrlCollection(e);
            JobDisable(trlLlist);
        }

        /// <summary>
        /// Same checks as JobStart, with the job disable action.
        /// </summary>
        public static void JobDisable(TrlCollection trls)
        {
            IConnection connection = GetCurrentConnection(trls);

            if (connection == null || (trls.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trls, connection, EnumActionRHSType.JobDisable);
            form.Show();
        }

        #endregion

        #region JOB Enable

        /// <summary>
        /// Click handler that forwards to the collection overload.
        /// </summary>
        public static void JobEnable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlLlist = GetTrlCollection(e);
            JobEnable(trlLlist);
        }

        /// <summary>
        /// Same checks as JobStart, with the job enable action.
        /// </summary>
        public static void JobEnable(TrlCollection trls)
        {
            IConnection connection = GetCurrentConnection(trls);

            if (connection == null || (trls.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trls, connection, EnumActionRHSType.JobEnable);
            form.Show();
        }

        #endregion

        #region JOB Enable (DataTrl)

        /// <summary>
        /// Enabled when the first selected job's InternalData says it is disabled. Any exception
        /// while reading that data disables the item instead of escaping.
        /// </summary>
        public static void JobEnableIdle(BarItem item)
        {
            if (!(item.IsValidTrlType("JOB")))
            {
                item.Enabled = false;
                return;
            }

            ITrl trl = getDataTrl(item);
            try
            {
                item.Enabled = (trl is JobTrl) ? !((JobTrl)trl).InternalData.Enabled : false;
            }
            catch
            {
                item.Enabled = false;
            }
        }

        #endregion

        #region JOB Disable (DataTrl)

        /// <summary>
        /// Mirror of JobEnableIdle: enabled when the first job is currently enabled, and disabled
        /// on any exception.
        /// </summary>
        public static void JobDisableIdle(BarItem item)
        {
            if (!(item.IsValidTrlType("JOB")))
            {
                item.Enabled = false;
                return;
            }

            ITrl trl = getDataTrl(item);
            try
            {
                item.Enabled = (trl is JobTrl) ? ((JobTrl)trl).InternalData.Enabled : false;
            }
            catch
            {
                item.Enabled = false;
            }
        }

        #endregion

        #region Alert Enable (DataTrl)

        /// <summary>
        /// Also guards against a null collection, which GetTrlCollection returns when the item has
        /// no UIActionEntry.
        /// </summary>
        public static void AlertEnable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlList = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlList);

            if (connection == null || trlList == null || trlList.Count < 1)
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlList, connection, EnumActionRHSType.AlertEnable);
            form.Show();
        }

        /// <summary>
        /// Enabled for an alert that is currently disabled, judged by the first data trl only. Any
        /// other trl type leaves it disabled.
        /// </summary>
        public static void AlertEnableIdle(BarItem item)
        {
            if (!(item.IsValidTrlType("ALERT")))
            {
                item.Enabled = false;
                return;
            }
            item.Enabled = false;
            ITrl trl = getDataTrl(item);

            if (trl is AlertTrl)
            {
                item.Enabled = !((AlertTrl)trl).InternalData.Enabled;
            }
        }

        #endregion

        #region Alert Disable (DataTrl)

        /// <summary>
        /// Same guards as AlertEnable, with the disable action.
        /// </summary>
        public static void AlertDisable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlList = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlList);

            if (connection == null || trlList == null || trlList.Count < 1)
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlList, connection, EnumActionRHSType.AlertDisable);
            form.Show();
        }

        /// <summary>
        /// Enabled for an alert that is currently enabled.
        /// </summary>
        public static void AlertDisableIdle(BarItem item)
        {
            if (!(item.IsValidTrlType("ALERT")))
            {
                item.Enabled = false;
                return;
            }

            item.Enabled = false;
            ITrl trl = getDataTrl(item);

            if (trl is AlertTrl)
            {
                item.Enabled = ((AlertTrl)trl).InternalData.Enabled;
            }
        }

        #endregion

        #region Resource Governor REMOVE FUNCTION

        /// <summary>
        /// Disabled for a trl without a parser and for a PoolTrl. Otherwise the item is enabled
        /// only when the resource pool status trl reports a non-empty FunctionName. Any exception
        /// leaves the name empty, and finally makes sure Enabled is set even then.
        /// </summary>
        public static void ResourceGovernorRemoveFunctionIdle(BarItem item)
        {
            ITrl trl = getDataTrl(item);
            if (trl.Parser == null)
            {
                item.Enabled = false;
                return;
            }

            if (trl is PoolTrl)
            {
                item.Enabled = false;
                return;
            }

            string functionName = string.Empty;
            try
            {
                // The status trl is built anew from the connection on every call, not taken from
                // the clicked trl.
                string rgPropertiesLocation = ResourcePoolStatusTrl.GetResourcePoolStatusTrlLocation(trl.Connection);

                ResourcePoolStatusTrl rgTrl = new ResourcePoolStatusTrl(rgPropertiesLocation, trl.Connection);
                functionName = rgTrl.FunctionName;
            }
            catch
            {
            }
            finally
            {
                item.Enabled = !String.IsNullOrEmpty(functionName);
            }
        }

        #endregion

        #region Resource Governor CREATE FUNCTION

        /// <summary>
        /// Inverse of ResourceGovernorRemoveFunctionIdle, but without the PoolTrl check: enabled
        /// when no function name is reported. An exception leaves the name empty and so enables the
        /// item.
        /// </summary>
        public static void ResourceGovernorCreateFunctionIdle(BarItem item)
        {
            ITrl trl = getDataTrl(item);
            if (trl.Parser == null)
            {
                item.Enabled = false;
                return;
            }

            string functionName = string.Empty;
            try
            {
                string rgPropertiesLocation = ResourcePoolStatusTrl.GetResourcePoolStatusTrlLocation(trl.Connection);

                ResourcePoolStatusTrl rgTrl = new ResourcePoolStatusTrl(rgPropertiesLocation, trl.Connection);
                functionName = rgTrl.FunctionName;
            }
            catch
            {
            }
            finally
            {
                item.Enabled = string.IsNullOrEmpty(functionName);
            }
        }

        #endregion

        #region Resource Governor DISABLE

        /// <summary>
        /// AutoCommit is set here, and Initialize sets it again for this action.
        /// </summary>
        public static void ResourceGovernorDisable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlList = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlList);

            if (connection == null || trlList == null || trlList.Count < 1)
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlList, connection, EnumActionRHSType.ResourceGovernorDisable);
            form.AutoCommit = true;
            form.Show();
        }

        #endregion

        #region Resource Governor RESET STATISTICS FUNTION

        /// <summary>
        /// Also hides the job page, which the resource governor enable and disable handlers do not
        /// do.
        /// </summary>
        public static void ResourceGovernorResetStatisticsFunction(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlList = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlList);

            if (connection == null || trlList == null || trlList.Count < 1)
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlList, connection, EnumActionRHSType.ResourceGovernorResetStatistics);
            form.AutoCommit = true;
            form.ShowJobPage = false;
            form.Show();
        }

        #endregion

        #region Resource Governor DISABLE IDLE

        /// <summary>
        /// Only a trl whose parser Schema is empty qualifies; any schema value disables the item.
        /// The item is then enabled only when the resource pool status trl reports the governor as
        /// enabled. Any failure leaves isEnabled false.
        /// </summary>
        public static void ResourceGovernorDisableIdle(BarItem item)
        {
            ITrl trl = getDataTrl(item);
            if (!string.IsNullOrEmpty(trl.Parser.Schema))
            {
                item.Enabled = false;
                return;
            }

            bool isEnabled = false;
            try
            {
                string rgPropertiesLocation = ResourcePoolStatusTrl.GetResourcePoolStatusTrlLocation(trl.Connection);

                ResourcePoolStatusTrl rgTrl = new ResourcePoolStatusTrl(rgPropertiesLocation, trl.Connection);
                isEnabled = rgTrl.IsEnabled;
            }
            catch
            {

            }
            finally
            {
                item.Enabled = isEnabled;
            }
        }

        #endregion

        #region Resource Governor ENABLE

        /// <summary>
        /// Same pattern as ResourceGovernorDisable, with the enable action.
        /// </summary>
        public static void ResourceGovernorEnable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlList = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlList);

            if (connection == null || trlList == null || trlList.Count < 1)
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlList, connection, EnumActionRHSType.ResourceGovernorEnable);
            form.AutoCommit = true;
            form.Show();
        }

        #endregion

        #region Resource Governor ENABLE IDLE

        /// <summary>
        /// Mirror of ResourceGovernorDisableIdle: enabled only when the status trl reports the
        /// governor as not enabled. A failure still disables the item, because isEnabled keeps its
        /// initial false.
        /// </summary>
        public static void ResourceGovernorEnableIdle(BarItem item)
        {
            ITrl trl = getDataTrl(item);
            if (!string.IsNullOrEmpty(trl.Parser.Schema))
            {
                item.Enabled = false;
                return;
            }

            bool isEnabled = false;
            try
            {
                string rgPropertiesLocation = ResourcePoolStatusTrl.GetResourcePoolStatusTrlLocation(trl.Connection);

                ResourcePoolStatusTrl rgTrl = new ResourcePoolStatusTrl(rgPropertiesLocation, trl.Connection);
                isEnabled = !rgTrl.IsEnabled;
            }
            catch
            {

            }
            finally
            {
                item.Enabled = isEnabled;
            }
        }

        #endregion

        #region Resource Governor POOL DROP IDLE

        /// <summary>
        /// Acts only on trls with a non-empty Schema; for the others Enabled is left as it was. A
        /// PoolTrl with loaded data can be dropped unless it is a system pool. Any exception
        /// disables the item.
        /// </summary>
        public static void ResourceGovernorPoolDropIdle(BarItem item)
        {
            try
            {
                ITrl trl = getDataTrl(item);
                if (!string.IsNullOrEmpty(trl.Parser.Schema))
                {
                    PoolTrl pooTrl = trl as PoolTrl;

                    if (pooTrl == null || pooTrl.InternalData == null)
                    {
                        item.Enabled = false;
                        return;
                    }

                    item.Enabled = !pooTrl.InternalData.IsSystem;
                }
            }
            catch
            {
                item.Enabled = false;
            }
        }

        #endregion

        #region Operator Enable

        /// <summary>
        /// Same launch pattern, for enabling the selected operator.
        /// </summary>
        public static void OperatorEnable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlList = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlList);

            if (connection == null || trlList == null || trlList.Count < 1)
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlList, connection, EnumActionRHSType.OperatorEnable);
            form.Show();
        }

        /// <summary>
        /// Builds a properties trl at the operator's Location plus "/PROPERTIES" on every call, and
        /// enables the item when that operator is disabled.
        /// </summary>
        public static void OperatorEnableIdle(BarItem item)
        {
            item.Enabled = false;
            ITrl trl = getDataTrl(item);
            if (trl is OperatorTrl)
            {
                OperatorPropertiesTrl operatorTrl = new OperatorPropertiesTrl(trl.Location + "/PROPERTIES", trl.Connection);
                item.Enabled = !operatorTrl.Enabled;
            }
        }
        #endregion

        #region Operator Disable

        /// <summary>
        /// Same launch pattern, for disabling the selected operator.
        /// </summary>
        public static void OperatorDisable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlList = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlList);

            if (connection == null || trlList == null || trlList.Count < 1)
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlList, connection, EnumActionRHSType.OperatorDisable);
            form.Show();
        }

        /// <summary>
        /// Mirror of OperatorEnableIdle: enabled when the operator's properties trl reports it
        /// enabled.
        /// </summary>
        public static void OperatorDisableIdle(BarItem item)
        {
            item.Enabled = false;
            ITrl trl = getDataTrl(item);
            if (trl is OperatorTrl)
            {
                OperatorPropertiesTrl operatorTrl = new OperatorPropertiesTrl(trl.Location + "/PROPERTIES", trl.Connection);
                item.Enabled = operatorTrl.Enabled;
            }
        }

        #endregion
        #region Reset Sequence

        /// <summary>
        /// Opens the reset sequence form. AutoCommit is set here and again by Initialize, which
        /// also turns on the job page.
        /// </summary>
        public static void ResetSequence(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlList = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlList);

            if (connection == null || trlList == null || trlList.Count < 1)
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlList, connection, EnumActionRHSType.ResetSequence);
            form.AutoCommit = true;
            form.Show();
        }
        #endregion
        #region Agent Start IDLE
        /// <summary>
        /// Enabled when the agent service is Stopped or Paused. Any failure to read the status
        /// disables the item.
        /// </summary>
        public static void AgentStartIdle(BarItem item)
        {
            try
            {
                EnumServiceState state = Quest.Toad.SqlServer.Common.Utils.GetAgentStatus(getDataTrl(item).Connection, false, false);
                item.Enabled = (state == EnumServiceState.Stopped || state == EnumServiceState.Paused);
            }
            catch
            {
                item.Enabled = false;
            }
        }
        #endregion
        #region Agent Stop IDLE
        /// <summary>
        /// Enabled only when the agent service is Running. A failure disables the item.
        /// </summary>
        public static void AgentStopIdle(BarItem item)
        {
            try
            {
                EnumServiceState state = Quest.Toad.SqlServer.Common.Utils.GetAgentStatus(getDataTrl(item).Connection, false, false);
                item.Enabled = (state == EnumServiceState.Running);
            }
            catch
            {
                item.Enabled = false;
            }
        }

        #endregion

        #region Full Text Indexing Enable

        /// <summary>
        /// Same launch pattern, for enabling full-text indexing. NotifySuccess later invalidates
        /// the cached database properties.
        /// </summary>
        public static void FullTextIndexingEnable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlList = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlList);

            if (connection == null || trlList == null || trlList.Count < 1)
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlList, connection, EnumActionRHSType.FullTextIndexingEnable);
            form.Show();
        }

        /// <summary>
        /// Applies to a full-text catalog or catalog list. The database properties trl for the
        /// parser's schema decides: the item is enabled when full-text is off. Empty result sets or
        /// missing data leave the item disabled.
        /// </summary>
        public static void FullTextIndexingEnableIdle(BarItem item)
        {
            item.Enabled = false;
            ITrl trl = getDataTrl(item);
            if ((trl is FullTextCatalogTrl) || (trl is FullTextCatalogListTrl))
            {
                string dbPropertyTrl = DatabaseTrl.GetDatabaseTrlLocation(trl.Connection, trl.Parser.Schema) + "/PROPERTIES";
                DatabasePropertiesTrl databaseTrl = new DatabasePropertiesTrl(dbPropertyTrl, trl.Connection);

                if (databaseTrl != null)
                {
                    try
                    {
                        item.Enabled = !databaseTrl.FullTextEnabled;
                    }
                    catch (TrlHasEmptyResultSetException)
                    {
                    }
                    catch (TrlHasNoDataException)
                    {
                    }
                }
            }
        }
        #endregion
        #region Full Text Indexing Disable

        /// <summary>
        /// Same launch pattern, for disabling full-text indexing.
        /// </summary>
        public static void FullTextIndexingDisable(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlList = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlList);

            if (connection == null || trlList == null || (trlList.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlList, connection, EnumActionRHSType.FullTextIndexingDisable);
            form.Show();
        }

        /// <summary>
        /// Mirror of FullTextIndexingEnableIdle: enabled when the database reports full-text as on.
        /// </summary>
        public static void FullTextIndexingDisableIdle(BarItem item)
        {
            item.Enabled = false;
            ITrl trl = getDataTrl(item);
            if ((trl is FullTextCatalogTrl) || (trl is FullTextCatalogListTrl))
            {
                string dbPropertyTrl = DatabaseTrl.GetDatabaseTrlLocation(trl.Connection, trl.Parser.Schema) + "/PROPERTIES"; 
                DatabasePropertiesTrl databaseTrl = new DatabasePropertiesTrl(dbPropertyTrl, trl.Connection);
                if (databaseTrl != null)
                {
                    try
                    {
                        item.Enabled = databaseTrl.FullTextEnabled;
                    }
                    catch (TrlHasEmptyResultSetException)
                    {
                    }
                    catch (TrlHasNoDataException)
                    {

                    }
                }
            }
        }
        #endregion
        #region Rule Column Unbind
        /// <summary>
        /// Same launch pattern, for unbinding the rule from its columns.
        /// </summary>
        public static void RuleColumnUnbind(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.RuleColumnUnbind);
            form.Show();
        }
        #endregion

        #region Rule Unbind from Datatype

        /// <summary>
        /// Same launch pattern, for unbinding the rule from a data type.
        /// </summary>
        public static void RuleUnbindDatatype(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlCollection = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlCollection);

            if (connection == null || (trlCollection.Count < 1))
            {
                return;
            }

            ActionEditForm form = new ActionEditForm(trlCollection, GetCurrentConnection(trlCollection), EnumActionRHSType.RuleDatatypeUnbind);
            form.Show();
        }

        #endregion

        #region SQL Mail Enable/Disable

        /// <summary>
        /// One handler serves both directions. It builds a one-trl collection from the clicked
        /// item's context trl. It opens SQLMailDisable when GetActionStatusForSQLMail returns true,
        /// and SQLMailEnable otherwise. Nothing happens unless Global.CurrentConnection is a
        /// SqlServerConnection and the item has a UIActionEntry.
        /// </summary>
        public static void SQLMailEnableAndDisable(object sender, ItemClickEventArgs e)
        {
            var sqlServerConnection = Global.CurrentConnection as SqlServerConnection;

            if (sqlServerConnection != null)
            {
                UIActionEntry uiActionEntry = UIActionEntry.GetUIActionEntry(e.Item);

                if (uiActionEntry != null)
                {
                    ITrl serverTrl = UIActionEntry.GetContextTrl(uiActionEntry);

                    TrlCollection tableCollection = new TrlCollection();
                    tableCollection.Add(serverTrl);

                    ActionEditForm form = new ActionEditForm(tableCollection, GetCurrentConnection(tableCollection), ActionProperties.GetActionStatusForSQLMail(serverTrl) ? EnumActionRHSType.SQLMailDisable : EnumActionRHSType.SQLMailEnable);
                    
                    form.Show();
                }
            }
        }

        #endregion

        #region SQL Profiler
        /// <summary>
        /// Set once the profiler cannot be started. No code here clears it, so OpenSqlProfilerIdle
        /// keeps the item disabled for the rest of the process.
        /// </summary>
        private static bool _bSSSqlProfilerNotFound = false;
        /// <summary>
        /// Tries to start SQL Server Profiler through ActionProperties. On failure it records the
        /// miss and shows a single-button warning.
        /// </summary>
        public static void OpenSqlProfiler(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (!ActionProperties.RunSSSqlProfiler())
            {
                _bSSSqlProfilerNotFound = true;
                ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Exclamation, Global.ApplicationTitle, Global.ApplicationName + Global.GetString(typeof(ActionEditForm), " could not find SQL Server Profiler"), null, null);
            }
        }

        /// <summary>
        /// Enabled until the profiler launch has failed once.
        /// </summary>
        public static void OpenSqlProfilerIdle(BarItem item)
        {
            item.Enabled = (!ActionEditForm._bSSSqlProfilerNotFound);
        }

        #endregion

        #region Trace

        #region Trace START

        /// <summary>
        /// Starts a trace through TraceOperate, which may first show the default trace or audit
        /// prompts.
        /// </summary>
        public static void TraceStart(object sender, ItemClickEventArgs e)
        {
            TraceOperate(sender, e, EnumActionRHSType.TraceStart);
        }

        /// <summary>
        /// Passing false enables Start only while the trace is not running.
        /// </summary>
        public static void TraceStartIdle(BarItem item)
        {
            SetEnabledIfTraceRunning(item, false);
        }
        #endregion
        #region Trace STOP

        /// <summary>
        /// Stops a trace through the same path as TraceStart.
        /// </summary>
        public static void TraceStop(object sender, ItemClickEventArgs e)
        {
            TraceOperate(sender, e, EnumActionRHSType.TraceStop);
        }

        /// <summary>
        /// Passing true enables Stop only while the trace is running.
        /// </summary>
        public static void TraceStopIdle(BarItem item)
        {
            SetEnabledIfTraceRunning(item, true);
        }

        #endregion

        #region Common function
        /// <summary>
        /// Does nothing when the item has no UIActionEntry. A plain start or stop passes no tag.
        /// </summary>
        private static void TraceOperate(object sender, ItemClickEventArgs e, EnumActionRHSType enumActionRHSType)
        {
            TrlCollection trlList = GetTrlCollection(e);
            if (trlList != null)
            {
                TraceOperate(sender, trlList, enumActionRHSType, null);
            }
        }
        /// <summary>
        /// Routes a trace action through up to two prompts before opening the form. Only the first
        /// trl is examined, and nothing happens unless it is a TraceTrl. A default trace or a
        /// possible audit trace can send the user to a server properties action instead. When oTag
        /// is given, the trace is renamed and every item's ActionProperties gets the tag.
        /// </summary>
        private static void TraceOperate(object sender, TrlCollection trls, EnumActionRHSType enumActionRHSType, object oTag)
        {
            IConnection connection = GetCurrentConnection(trls);

            if (connection == null || (trls.Count < 1))
            {
                return;
            }
            TraceTrl trl = trls[0] as TraceTrl;
            if (trl != null)
            {
                // result starts as OK, so an ordinary trace skips both prompts and goes straight
                // to the form below.
                DialogResult result = DialogResult.OK;
                Quest.Toad.ActionManagement.ActionEntry actionEntry = null;
                // For the default trace the user chooses between opening server properties and
                // cancelling. If the named action cannot be found, OK is turned into Cancel, so
                // neither the action nor the form runs.
                if (trl.InternalData.IsDefault)
                {
                    ConfButtons buttons = new ConfButtons(new ConfirmationButton(Global.GetString(typeof(ActionEditForm), "&Open Server Properties..."), DialogResult.OK, false), new ConfirmationButton(Global.GetString(typeof(ActionEditForm), "&Cancel"), DialogResult.Cancel, true));
                    result = ConfirmationForm.Show(buttons, SystemIcons.Exclamation, Global.ApplicationTitle, Global.GetString(typeof(ActionEditForm), "Selected trace is Default Trace.\r\nServer Properties dialog is designed to manage Default Trace parameters.\r\n\r\nWould you like to open it now?"), string.Empty);

                    if (result == DialogResult.OK)
                    {
                        actionEntry = ActionManager.GetActionByName("SqlServer.OpenServerProperies_Advanced");
                        if (actionEntry == null)
                            result = DialogResult.Cancel;
                    }
                }
                else if (trl.PossiblyAudit)
                {
                    // For a possible audit trace there are three choices: Yes opens the security
                    // server properties action, No means stop it normally, and Cancel does
                    // nothing.
                    ConfButtons buttons = new ConfButtons(new ConfirmationButton(Global.GetString(typeof(ActionEditForm), "&Open Server Properties..."), DialogResult.Yes, false), new ConfirmationButton(Global.GetString(typeof(ActionEditForm), "Sto&p Trace..."), DialogResult.No, false), new ConfirmationButton(Global.GetString(typeof(ActionEditForm), "&Cancel"), DialogResult.Cancel, true));
                    result = ConfirmationForm.Show(buttons, SystemIcons.Exclamation, Global.ApplicationTitle, Global.GetString(typeof(ActionEditForm), "The selected trace seems to be a C2 Audit trace.\r\nServer Properties dialog is designed to manage C2 Audit Mode.\r\n\r\nStop Trace if you are absolutely sure it is NOT a C2 Audit trace and want to stop it normally.\r\n\r\nCaution: If the server cannot write to the C2 Audit trace file, the server will shut down."), string.Empty);

                    if (result == DialogResult.Yes)
                    {
                        actionEntry = ActionManager.GetActionByName("SqlServer.OpenServerProperies_Security");
                        if (actionEntry == null)
                            result = DialogResult.Cancel;
                    }
                    else if (result == DialogResult.No)
                    {
                        // Stop Trace is mapped to Yes while actionEntry stays null, so it falls
                        // through to the normal form below.
                        result = DialogResult.Yes;
                    }
                }
                // Only OK or Yes continue. A found action entry takes over from the form, which
                // then is not opened.
                if (result == DialogResult.OK || result == DialogResult.Yes)
                {
                    if (actionEntry != null)
                    {
                        actionEntry.Invoker.Invoke(actionEntry, trl);
                    }
                    else
                    {
                        // With a tag, the first trl is renamed to the tag's text before the form
                        // is built, so the constructor's list items see the new name.
                        if (oTag != null)
                        {
                            ((Quest.Toad.Trl.BaseTrl)trls[0]).Name = oTag.ToString();
                        }
                        ActionEditForm form = new ActionEditForm(trls, connection, enumActionRHSType);
                        // The tag is copied into each item's ActionProperties after construction,
                        // so GetScript can use it.
                        if (oTag != null)
                        {
                            foreach (ActionListItem item in form.imageListBoxControl.Items)
                            {
                                ActionProperties properties = (ActionProperties)item.Tag;
                                properties.Tag = oTag;
                            }
                        }
                        form.Show();
                    }
                }
            }
        }
        #endregion
        #region Create and Start the trace

        /// <summary>
        /// Starts one trace for each selected process. For each ProcessTrl whose row is found in
        /// the process list, it reads the application name and host into a DBObjectIDStruct. It
        /// calls TraceOperate with TraceCreate and that struct as the tag.
        /// </summary>
        public static void TraceCreateAndStart(object sender, ItemClickEventArgs e)
        {
            TrlCollection trlList = GetTrlCollection(e);
            if (trlList != null && trlList.Count > 0)
            {
                IConnection connection = trlList[0].Connection;
                // One trace trl is obtained before the loop and shared by every qualifying
                // process, so each call renames that same trl.
                TraceTrl traceTrl = TraceTrl.GetTrl(connection, string.Empty);
                FastTable fastTable = ProcessesListTrl.GetTrl(connection).FastTable;
                //Get selected process in process list
                foreach (ITrl trl in trlList)
                {
                    ProcessTrl pTrl = trl as ProcessTrl;
                    if (pTrl != null)
                    {
                        IFastRow fastRow = ProcessesListTrl.GetRow(ProcessesListTrl.GetTrl(pTrl.Connection), pTrl);
                        if (fastRow != null)
                        {
                            DBObjectIDStruct objectIDStruct = new DBObjectIDStruct((string)fastRow[Common.ConstStrings.SqlTrlColumnName_ApplicationName]
                                , (string)fastRow[Common.ConstStrings.SqlTrlColumnName_Host]);
                            // A process whose struct has an empty ObjectName or SchemaName is
                            // skipped without any message.
                            if (!string.IsNullOrEmpty(objectIDStruct.ObjectName) && !string.IsNullOrEmpty(objectIDStruct.SchemaName))
                            {
                                // Each qualifying process opens its own form, so selecting three
                                // processes can open three forms.
                                TraceOperate(sender, new TrlCollection(traceTrl), EnumActionRHSType.TraceCreate, objectIDStruct);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Sets Enabled to bEnabledValue while the trace runs and to its inverse otherwise.
        /// Example: TraceStopIdle passes true, so a running trace enables Stop and a stopped one
        /// disables it. Any trl that is not a TraceTrl leaves the item disabled.
        /// </summary>
        private static void SetEnabledIfTraceRunning(BarItem item, bool bEnabledValue)
        {
            item.Enabled = false;
            ITrl trl = getDataTrl(item);
            if (trl != null && (trl is TraceTrl))
            {
                item.Enabled = (((TraceTrl)trl).InternalData.IsRunning ? bEnabledValue : !bEnabledValue);
            }
        }

        /// <summary>
        /// A trace can be dropped unless it is the default trace.
        /// </summary>
        public static void TraceDropIdle(BarItem item)
        {
            item.Enabled = false;
            ITrl trl = getDataTrl(item);
            if (trl != null && (trl is TraceTrl))
            {
                item.Enabled = !((TraceTrl)trl).InternalData.IsDefault;
            }
        }
        #endregion

        #endregion

        #region Helper Methods

        #region connection

        /// <summary>
        /// Returns the first trl's connection, or Global.CurrentConnection when the collection is
        /// empty. The launchers treat a null result as "do nothing".
        /// </summary>
        internal static IConnection GetCurrentConnection(TrlCollection trllCollection)
        {
            IConnection connection;

            ITrl[] trls = trllCollection.ToArray();

            if (trls != null && trls.Length > 0)
            {
                connection = trls[0].Connection;
            }
            else
            {
                connection = Global.CurrentConnection;
                trls = new ITrl[] { connection.SchemaTrl };
            }
            return connection;
        }

        #endregion

        #region helpers

        /// <summary>
        /// Returns null when the item has no UIActionEntry. An empty data selection is replaced by
        /// the context trl, so a non-null result always has at least one entry.
        /// </summary>
        internal static TrlCollection GetTrlCollection(ItemClickEventArgs e)
        {
            UIActionEntry uiActionEntry = UIActionEntry.GetUIActionEntry(e.Item);
            TrlCollection trlCollection = null;

            if (uiActionEntry != null)
            {
                ITrl[] trls = uiActionEntry.UIInvocationPoint.GetDataTrls();

                if (trls.Length == 0)
                {
                    trls = new ITrl[] { UIActionEntry.GetContextTrl(uiActionEntry) };
                }

                trlCollection = new TrlCollection(trls);
            }

            return trlCollection;
        }

        /// <summary>
        /// Returns the first data trl, or the context trl when there are none. The idle handlers
        /// therefore judge a multi-selection by this one trl.
        /// </summary>
        private static ITrl getDataTrl(BarItem item)
        {
            UIActionEntry uiActionEntry = UIActionEntry.GetUIActionEntry(item);
            ITrl[] trls = uiActionEntry.UIInvocationPoint.GetDataTrls();

            if (trls == null || trls.Length < 1)
            {
                return UIActionEntry.GetContextTrl(uiActionEntry);
            }

            return trls[0];
        }

        #endregion

        #region Restore Database from Snapshot
        /// <summary>
        /// Opens the revert-to-snapshot form only for a DATABASE selection in which every selected
        /// database is a snapshot. Initialize sets AutoCommit and shows the job page for this
        /// action.
        /// </summary>
        public static void RestoreDbFromSnapshot(object sender, ItemClickEventArgs e)
        {
            ITrl[] trls = null;
            if (!e.Item.IsValidTrlType("DATABASE", out trls))
            {
                return;
            }
            TrlCollection trlList = GetTrlCollection(e);
            IConnection connection = GetCurrentConnection(trlList);

            if (connection == null || (trlList.Count < 1))
            {
                return;
            }
            // The first flag is true when any selected database is a snapshot, and the second when
            // any is not. Together they require at least one snapshot and no ordinary database.
            // Example: one snapshot plus one ordinary database gives true and true, so no form
            // opens. The casts assume every trl from the type check is a DatabaseTrl.
            bool bAllSelectedAreSnapshots = trls.Select(itrl => (DatabaseTrl)itrl).Any(databaseTrlPar => databaseTrlPar.IsSnapshot);
            bool bAnySelectedIsNotSnapshot = trls.Select(itrl => (DatabaseTrl)itrl).Any(databaseTrlPar => databaseTrlPar.IsSnapshot == false);
            if (bAllSelectedAreSnapshots && bAnySelectedIsNotSnapshot == false )
            {
                ActionEditForm form = new ActionEditForm(trlList, GetCurrentConnection(trlList), EnumActionRHSType.RestoreDbFromSnapshot);           
                form.Show();
            }
        }
        #endregion
        #endregion
    }
}
