/*
 * Edits a trigger defined on a table or view, for creating, altering or creating a copy of one.
 * Initialize parses the form's Trl, fills the name control, builds a TriggerProperties model bound
 * to the properties editor, and sets up the extended-properties page unless the platform is Azure.
 * GetScript copies the controls back into that model, validates it, and only when nothing fails
 * emits notifications: the parent object replaced with the trigger script (plus any
 * extended-properties script), the parent's trigger list invalidated, and, on Create, the form's
 * own Trl replaced. A change handler on the name control keeps the model's database, parent and
 * name in step while the user edits. Two static members serve a menu action that scripts ALTER
 * statements for the selected triggers into an editor.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;

using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Triggers;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.Util;


namespace Quest.Toad.SqlServer.Doe.Triggers
{
    public sealed partial class TriggerEditForm : SqlServerDoeForm
    {
        #region Constructors

        /// <summary>
        /// InitializeComponent must run first because the designer code adds the General page to
        /// Pages; InitializeComponentOwn then creates pageExtended and appends it, so it becomes
        /// the second page. The help calls below act on that page, so they can only follow
        /// InitializeComponentOwn.
        /// </summary>
        public TriggerEditForm()
        {
            InitializeComponent();
            InitializeComponentOwn();

            helpTopicProvider.SetHelpFile(pageExtended,
                                          "TS20.chm");
            helpTopicProvider.SetHelpTopic(pageExtended,
                                           "Define_Extended_Properties.htm");

            helpTopicProvider.SetHelpFile(this.SqlPageControl,
                                          "Toad.chm");
            helpTopicProvider.SetHelpTopic(this.SqlPageControl,
                                           "Database_Browser/SQL_Script.htm");
        }

        #endregion

        #region Members

        /// <summary>
        /// Cached collation comparison style for the trigger's database. None means it has not been
        /// fetched yet; Initialize fetches it once for non-Create actions and hands it to the
        /// extended-properties page.
        /// </summary>
        private Quest.Toad.SqlServer.Doe.Common.Enums.EnumCollationComparisonStyle
            _enumCollationComparisonStyle = 
                Quest.Toad.SqlServer.Doe.Common.Enums.
                EnumCollationComparisonStyle.None;

        /// <summary>
        /// Model behind the whole form, created in Initialize only when a Trl is present;
        /// GetScript, RefreshUIData, the name-change handler and SetOptionsEditor all read or write
        /// it.
        /// </summary>
        private TriggerProperties _triggerProperties;

        protected override Type TrlType
        {
            get { return typeof(BaseTrl); }
        }
        #endregion
        #region Overrided methods
        /// <summary>
        /// The steps run in a fixed order: the name control is activated, the model is built, the
        /// change handler is attached, the model is pushed into the controls, and then the editor
        /// gets its connection and database.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // Without a Trl nothing below runs, so the model, handlers and pages stay unset.
            if (Trl == null)
                return;

            TrlParser parser = new TrlParser(Trl);
            ToadObjectType triggerParentType;
            SSSqlPlatforms platform = SSPlatforms;
            // Azure hides the extended-properties page here for every action, Create included; the
            // non-Create branch below repeats the check.
            if (platform.IsAzure)
            {
                pageExtended.ShowPage = false;
            }
            DatabaseObject = parser.DatabaseObject;
            // The parent type (table or view) decides which extended-properties lookup is used
            // below and is passed on to the name control.
            triggerParentType = TriggerProperties.GetTriggerParentObjectType(Trl);

            // The arguments depend on the action: for Create, the parsed object goes in the third
            // slot and the fourth is empty; otherwise Extra[3] goes third and the parsed object
            // fourth.
            tableObjectNameControl.ActivateControl(parser.Schema,
                                                   parser.Extra[1],
                                                   (ActionType == EnumActionType.Create ? parser.DatabaseObject : parser.Extra[3]),
                                                   (ActionType == EnumActionType.Create ? string.Empty : parser.DatabaseObject),
                                                   Trl, ActionType, triggerParentType);

            if (ActionType != EnumActionType.Create)
            {
                // Fetched from the database only once; later calls to Initialize reuse the cached
                // value.
                if (_enumCollationComparisonStyle == EnumCollationComparisonStyle.None)
                {
                    _enumCollationComparisonStyle=DoeUtils.GetDatabaseComparisonStyle(Trl.Location,
                                                                                          Connection);
                }
                if (SSPlatforms.IsAzure)
                {
                    pageExtended.ShowPage = false;
                }
                else
                {
                    pageExtended.ComparisonStyle = _enumCollationComparisonStyle;

                    // Only Table and View parents initialize the extended page; any other parent
                    // type leaves it uninitialized.
                    if (triggerParentType == ToadObjectType.Table)
                    {
                        pageExtended.Initialize(Trl.ToString(),
                                                ActionType,
                                                ExtendedPropsObjectInfo.GetTableTriggerInfo(Connection,
                                                                                            parser.Schema,
                                                                                            parser.Extra[1],
                                                                                            parser.Extra[3],
                                                                                            parser.DatabaseObject),
                                                Connection);
                    }
                    else if (triggerParentType == ToadObjectType.View)
                    {
                        pageExtended.Initialize(Trl.ToString(),
                                                ActionType,
                                                ExtendedPropsObjectInfo.GetViewTriggerInfo(Connection,
                                                                                           parser.Schema,
                                                                                           parser.Extra[1],
                                                                                           parser.Extra[3],
                                                                                           parser.DatabaseObject),
                                                Connection);
                    }
                }
             }

            // The model is built from the Trl and action, then handed to the property editor so
            // that its fields edit the same instance that GetScript later reads.
            _triggerProperties  = new TriggerProperties(Trl, ActionType);
            triggerPropertiesEditorControl.SelectedObject = _triggerProperties;

            // Attached only after the model exists, because the handler reads and writes
            // _triggerProperties.
            this.tableObjectNameControl.TextAnyDataChanged +=objectNameControl_TextAnyDataChanged;

            RefreshUIData();

            SetOptionsEditor();
            // Lets the extended-properties page run its own logic before the form closes.
            FormClosingBefore += this.pageExtended.OnFormClosingBeforeHandler;
            
        }
        #endregion
        #region override methods

        /// <summary>
        /// Marks the form's object type as Trigger and creates the extended-properties page in
        /// code, adding it both as a child control and as a form page.
        /// </summary>
        private void InitializeComponentOwn()
        {
            DatabaseType = ToadObjectType.Trigger.ToString();

            pageExtended = new ExtendedPropertiesPage();
            helpTopicProvider.SetHelpFile(
                                          pageExtended,
                                          "TS20.chm");
            helpTopicProvider.SetHelpTopic(
                                          pageExtended, 
                                          "Define_Extended_Properties.htm");
            Controls.Add(pageExtended);
            this.Pages.Add(pageExtended);
        }

        /// <summary>
        /// RefreshTriggerProperties must come first so that validation and scripting see what the
        /// user typed, not the values loaded in Initialize.
        /// </summary>
        public override ScriptInfo GetScript()
        {
            RefreshTriggerProperties();

            ScriptInfo retVal = new ScriptInfo();
            // When any check fails, the returned ScriptInfo holds only the errors and no
            // notifications.
            if (CheckForErrors(retVal))
            {
                ToadObjectType triggerParentType = TriggerProperties.
                    GetTriggerParentObjectType(Trl);
                SSSqlPlatforms platform = SSPlatforms;
                // The extended page's object info is reset from the current model names, so a
                // trigger or parent renamed on the form is scripted under its new names.
                if (!platform.IsAzure)
                {
                    switch (triggerParentType)
                    {
                        case ToadObjectType.Table:
                            pageExtended.SetObjectInfo(ExtendedPropsObjectInfo.
                                                       GetTableTriggerInfo(Connection,
                                                                           _triggerProperties.DatabaseName,
                                                                           _triggerProperties.SchemaName,
                                                                           _triggerProperties.ParentName,
                                                                           _triggerProperties.ObjectName));
                            break;

                        case ToadObjectType.View:
                            pageExtended.SetObjectInfo(ExtendedPropsObjectInfo.
                                                       GetViewTriggerInfo(Connection,
                                                                          _triggerProperties.DatabaseName,
                                                                          _triggerProperties.SchemaName,
                                                                          _triggerProperties.ParentName,
                                                                          _triggerProperties.ObjectName));
                            break;
                    }
                }
                string triggerScript = _triggerProperties.GetScript(null,
                                                                    null);
                string extendedScript = string.Empty;

                // The parent is loaded with the parent type taken from the form's original Trl,
                // not from whatever container the name control now holds.
                ITrl triggerParentTrl = DatabaseObjectsLoader.GetDatabaseObject
                    (Connection, _triggerProperties.DatabaseName,
                     _triggerProperties.SchemaName, _triggerProperties.ParentName,
                     TriggerProperties.GetTriggerParentObjectType(Trl));

                // The trigger script is carried by a replace notification on the parent object
                // rather than on the trigger itself.
                NotificationInfo notificationInfo = new NotificationInfo(ObjectActivity.ReplaceObject,
                                                                         triggerParentTrl);
                notificationInfo.Append(triggerScript);
                if (!SSPlatforms.IsAzure)
                {
                    extendedScript = pageExtended.GenerateScript();
                }
                // The extended script is appended after a newline only when it is non-empty, which
                // is always the case on Azure, where it stays empty.
                if (!string.IsNullOrEmpty(extendedScript))
                {
                    notificationInfo.Append(Environment.NewLine);
                    notificationInfo.Append(extendedScript);
                }
                retVal.NotificationInfo.Add(notificationInfo);

                // The trigger list under the parent is invalidated so that any view of it reloads
                // and shows the new or changed trigger.
                DMLTriggersTrl allTriggers =
                    new DMLTriggersTrl(DMLTriggersTrl.
                                           GetLocation(Connection,
                                                       _triggerProperties.DatabaseName,
                                                       _triggerProperties.SchemaName,
                                                       _triggerProperties.ParentName), Connection);
                
                NotificationInfo invalidateTriggersNotification = new NotificationInfo(ObjectActivity.Invalidated,
                                                                                        allTriggers);


                retVal.NotificationInfo.Add(invalidateTriggersNotification);


                // On Create, the form's own Trl is also replaced, in addition to the parent and
                // list notifications above.
                if (ActionType == EnumActionType.Create)
                {
                    retVal.NotificationInfo.Add(new NotificationInfo(ObjectActivity.ReplaceObject, Trl));
                }
            } //if(CheckForErrors(retVal))
            return retVal;
        }

        /// <summary>
        /// The model's own Trls are invalidated before the base class sends its success
        /// notification.
        /// </summary>
        protected override void NotifySuccess()
        {
            _triggerProperties.InvalidateOwnTrls();
            base.NotifySuccess();
        }

        /// <summary>
        /// After the base refresh, the name control reloads its own data, such as its database,
        /// schema and container lists.
        /// </summary>
        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();
            tableObjectNameControl.RefreshData();
        }

        #endregion
        #region private methods

        /// <summary>
        /// Pushes the model into the controls, the reverse of RefreshTriggerProperties.
        /// </summary>
        private void RefreshUIData()
        {
            tableObjectNameControl.ObjectName = _triggerProperties.ObjectName;
            tableObjectNameControl.SchemaName = _triggerProperties.SchemaName;

            // Any parent type other than Table is resolved as a view, so the container is always a
            // TableTrl or a ViewTrl.
            if (_triggerProperties.ParentType == ToadObjectType.Table)
                tableObjectNameControl.ContainerNameAssign
                    (TableTrl.GetTableTrl
                     (Trl.Connection, _triggerProperties.DatabaseName,
                     _triggerProperties.SchemaName, _triggerProperties.ParentName));
            else
                tableObjectNameControl.ContainerNameAssign
                    (ViewTrl.GetViewTrl
                     (Trl.Connection, _triggerProperties.DatabaseName,
                     _triggerProperties.SchemaName, _triggerProperties.ParentName));

            triggerPropertiesEditorControl.BodyScript = _triggerProperties.Body;
        }

        /// <summary>
        /// Copies the control values into the model; the control's ContainerName becomes the
        /// model's ParentName.
        /// </summary>
        private void RefreshTriggerProperties()
        {
            _triggerProperties.ObjectName = tableObjectNameControl.ObjectName;
            _triggerProperties.ParentName = tableObjectNameControl.ContainerName;
            _triggerProperties.SchemaName = tableObjectNameControl.SchemaName;
            _triggerProperties.DatabaseName = tableObjectNameControl.DatabaseName;

            _triggerProperties.Body = triggerPropertiesEditorControl.BodyScript;
        }

        /// <summary>
        /// Every check runs, even after one has failed, so all problems are reported together; for
        /// example, an empty parent and an empty body give two errors. Clearing the error provider
        /// first removes marks left from an earlier attempt.
        /// </summary>
        private bool CheckForErrors(ScriptInfo scriptInfo)
        {
            errorProvider.Clear();

            // An empty or null parent fails here, but a parent made only of spaces passes this
            // test; the name check below uses IsBlankOrEmptyString instead.
            if (string.IsNullOrEmpty(_triggerProperties.ParentName))
            {
                string caption = Global.GetString(typeof (TriggerEditForm), "Missing Parent Name");
                string description = Global.GetString(typeof (TriggerEditForm), "You must specify a parent name");

                ScriptError error = new ScriptError(caption,
                                                    description,
                                                    doePageControlGeneral, 
                                                    tableObjectNameControl.MissingContainerNameExceptionPlace);

                errorProvider.SetError(tableObjectNameControl.MissingContainerNameExceptionPlace, error.Description);
                scriptInfo.Errors.Add(error);
            }

            if (DoeUtils.IsBlankOrEmptyString(_triggerProperties.ObjectName))
            {
                string caption = Global.GetString(typeof (TriggerEditForm), "Missing Name");
                string description = Global.GetString(typeof (TriggerEditForm), "You must specify a trigger name");

                ScriptError error = new ScriptError(caption, description, doePageControlGeneral,
                                                    tableObjectNameControl.MissingNameExceptionPlace);
                errorProvider.SetError(tableObjectNameControl.MissingNameExceptionPlace, error.Description);
                scriptInfo.Errors.Add(error);
            }

            // In CreateLike, an unchanged trigger name, table and database would script an object
            // that already exists, so at least one of them must differ.
            if (ActionType == EnumActionType.CreateLike &&
                !_triggerProperties.IsTriggerNameChanged &&
                !_triggerProperties.IsTableNameChanged && !_triggerProperties.IsTriggerDatabaseNameChanged)
            {
                ScriptError error = new ScriptError(Global.GetString(typeof (TriggerEditForm), "Invalid Name"),
                                                    Global.GetString(typeof (TriggerEditForm),
                                                                     "This trigger already exists. Please specify a different trigger name."),
                                                    doePageControlGeneral, tableObjectNameControl.MissingNameExceptionPlace);
                errorProvider.SetError(tableObjectNameControl.MissingNameExceptionPlace, error.Description);
                scriptInfo.Errors.Add(error);
            }

            // Needs at least one of Insert, Update or Delete. This error is listed in the
            // ScriptInfo and points at the event controls, but sets no error-provider mark.
            if (!_triggerProperties.Insert && !_triggerProperties.Update && !_triggerProperties.Delete)
            {
                string caption = Global.GetString(typeof (TriggerEditForm), "DML Events Required");
                string description = Global.GetString(typeof (TriggerEditForm),
                                                      "At least one of DML events must be specified");
                ScriptError error = new ScriptError(caption, description, doePageControlGeneral,
                                                    triggerPropertiesEditorControl.MissingDMLEventExceptionPlace,
                                                    triggerPropertiesEditorControl.MissingDMLInsertEventExceptionPlace);

                scriptInfo.Errors.Add(error);
            }

            if (!_triggerProperties.IsBodyDefined())
            {
                string caption = Global.GetString(typeof (TriggerEditForm), "Missing Body");
                string description = Global.GetString(typeof (TriggerEditForm), "You must specify a trigger body");
                ScriptError error = new ScriptError(caption, description, doePageControlGeneral,
                                                    triggerPropertiesEditorControl.MissingBodyExceptionPlace);
                errorProvider.SetError(triggerPropertiesEditorControl.MissingBodyExceptionPlace, error.Description);
                scriptInfo.Errors.Add(error);
            }


            // True only when the list is empty; this includes any errors that were already in
            // scriptInfo before the call.
            return scriptInfo.Errors.Count <= 0;
        }

        #endregion
        #region Event handlers
        /// <summary>
        /// Keeps the model in step with the name control as the user types, so that the editor
        /// options and the form's DatabaseObject follow at once.
        /// </summary>
        private void objectNameControl_TextAnyDataChanged(object sender, EventArgs e)
        {
            if (_triggerProperties.DatabaseName != tableObjectNameControl.DatabaseName)
            {
                _triggerProperties.DatabaseName = tableObjectNameControl.DatabaseName;
                // A new database changes which database the body editor works against, so the
                // editor options are refreshed.
                SetOptionsEditor();
            }
            if (_triggerProperties.ParentName != tableObjectNameControl.ContainerName)
            {
                _triggerProperties.ParentName = tableObjectNameControl.ContainerName;
                // When no container Trl is resolved, ParentType keeps its previous value while
                // ParentName changes.
                if (tableObjectNameControl.ContainerTrl != null)
                {
                    _triggerProperties.ParentType = TriggerProperties.GetTriggerParentObjectType(tableObjectNameControl.ContainerTrl);
                }
            }
            
            _triggerProperties.ObjectName = tableObjectNameControl.ObjectName;
            DatabaseObject = _triggerProperties.ObjectName;
            
            ContextDatabaseForAzure = tableObjectNameControl.DatabaseName;
        }
        #endregion

		#region Triggers
		/// <summary>
		/// Enables the menu item only when the context Trl is a TABLE, VIEW or TRIGGER. Among the
		/// selected data Trls, the first DML trigger child that is CLR disables it, and any Trls
		/// that are not trigger children are ignored. When there is no action entry, the item stays
		/// enabled.
		/// </summary>
		public static void TriggerAlterIdleDelegate(DevExpress.XtraBars.BarItem item)
        {
            ITrl trl = DoeUtils.GetDataOrContextTrl(item);

            if (trl == null || (trl.Parser.Type != "TABLE" && trl.Parser.Type != "VIEW" && trl.Parser.Type != "TRIGGER"))
                item.Enabled = false;
            else
            {
                bool enable = true;
                ActionManagement.UIActionEntry actionEntry = ActionManagement.UIActionEntry.GetUIActionEntry(item);
                if (actionEntry != null)
                {
                    ITrl[] itrls = actionEntry.UIInvocationPoint.GetDataTrls();

                    if (itrls != null && itrls.Length > 0)
                        foreach (ITrl itrl in itrls)
                        {
                            DMLTriggerChildTrl t = itrl as DMLTriggerChildTrl;
                            if (t != null)
                            {
                                enable = !t.IsCLR;
                                if (!enable)
                                    break;
                            }

                        }

                }
                item.Enabled = enable;
            }

        }

        /// <summary>
        /// Scripts an ALTER for every selected trigger into one buffer and opens it in an editor,
        /// using script options and the target taken from the first selected Trl. With a null
        /// selection it does nothing.
        /// </summary>
        public static void AlterInEditor(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Quest.Toad.ActionManagement.UIActionEntry actionEntry = Quest.Toad.ActionManagement.UIActionEntry.GetUIActionEntry(e.Item);
            ITrl[] ibases = actionEntry.UIInvocationPoint.GetDataTrls();

            if (ibases == null)
                return;

            if (ibases.Length > 0)
            {
                ITrl _trl = ibases[0];
                StringBuilder res = new StringBuilder();

                ScriptOptions _ohelper = ScriptOptions.GetScriptOptionsAlterInEditor(_trl.Connection);


                foreach (ITrl t in ibases)
                {
                    // Each trigger gets its own Alter model, all sharing the one options object,
                    // and is marked Changed before scripting.
                    TriggerProperties _fMgr = new TriggerProperties(t, EnumActionType.Alter);

                    _fMgr.ScriptOptions = _ohelper;

                    _fMgr.Changed = true;
                    // A header per trigger is added only when several are selected; for two
                    // triggers the buffer holds header, script and blank line, then the same again
                    // for the second.
                    if (ibases.Length > 1)
                    {
                        res.AppendLine(ScriptUtils.GetScriptHeader(
                            _fMgr.SchemaName, _fMgr.ObjectName, null,
                            ToadObjectType.Trigger, _ohelper));
                    }
                    _fMgr.GetScript(res, _ohelper);
                    res.AppendLine();
                }
                ScriptUtils.OpenScriptInEditor(res, _ohelper, _trl);
            }
        }
        #endregion

        /// <summary>
        /// Gives the body editor the form's connection and the model's database name. It is called
        /// in Initialize and again whenever the name control reports a database change.
        /// </summary>
        private void SetOptionsEditor()
        {
            triggerPropertiesEditorControl.Connection = Connection;
            triggerPropertiesEditorControl.SelectedDatabase = _triggerProperties.DatabaseName;
        }
    }
}
