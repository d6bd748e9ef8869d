/*
 * A dialog page that renames one database object: Initialize wraps the current Trl in a
 * RenameProperties, fills the name control and an optional options grid, and keeps the UI disabled
 * until the properties report LoadDone. Each edit to the name control is copied into
 * RenameProperties, so GetScript always reads the latest new name and schema. GetScript checks the
 * input, builds the Trl of the renamed object, and returns the rename script along with
 * notifications for the old object, the new one and, for child objects, their parent table or
 * view. When background execution finishes, open object palettes still showing the old location
 * are moved to the renamed Trl.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Util;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.DatabaseBrowser;
using System.Reflection;
using Quest.Toad.SqlServer.Trl.Views;
using DevExpress.XtraBars;
using Quest.Toad.DependencyOnObject;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Triggers;

namespace Quest.Toad.SqlServer.Doe.Rename
{
    /// <summary>
    /// Rename TablePlugin Dialog
    /// </summary>
    public class RenameEditForm : SqlServerDoeForm
    {
        private System.ComponentModel.IContainer components;
        private Quest.Toad.Doe.Base.DoePageControl pageGeneral;
        private Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl objectNameNewData;
        private ErrorProvider errorProvider;
        private Quest.Toad.SqlServer.Doe.Common.Controls.DBDependentObjectControl objectNameNewDataExtended;
        private Panel panel;
        private Quest.Toad.Editor.EditorControl actiProEditor;
        private Panel panelDescription;
        private Quest.Toad.Controls.ToadLabel toadLabelDescription;
        private DevExpress.XtraEditors.PanelControl panelEmpty;
        private BasePropertyGrid propGridOptions;
        /// <summary>
        /// Data source for the description label ("Container") and the editor ("Source") bindings;
        /// it gets its Trl in Initialize, although Initialize also hides the panel that shows these
        /// bindings.
        /// </summary>
        private readonly SchemaObjectControl schemaObjectControl = new SchemaObjectControl();

        #region Fields

        #region private fields

        /// <summary>
        /// Null until Initialize runs, which is why Dispose checks it before unsubscribing.
        /// </summary>
        private RenameProperties _renameProperties;

        #endregion

        #endregion

        /// <summary>
        /// Set by GetScript from the edited name, read by BackgroundExecutionFinished to repoint
        /// object palettes, then cleared there and in Dispose.
        /// </summary>
        private ITrl _renamedTrl;

        #region Overridden methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // property may be not initialized, if ITrl is bad
                if (_renameProperties != null)
                {
                    // Detaches the one-shot LoadDone handler in case loading never finished and
                    // OnProperties_LoadDone never removed it.
                    _renameProperties.LoadDone -= new EventHandler(OnProperties_LoadDone);
                }

                _renamedTrl = null;

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenameEditForm));
            this.pageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.panel = new System.Windows.Forms.Panel();
            this.panelDescription = new System.Windows.Forms.Panel();
            this.toadLabelDescription = new Quest.Toad.Controls.ToadLabel();
            this.actiProEditor = new Quest.Toad.Editor.EditorControl();
            this.objectNameNewData = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
            this.objectNameNewDataExtended = new Quest.Toad.SqlServer.Doe.Common.Controls.DBDependentObjectControl();
            this.panelEmpty = new DevExpress.XtraEditors.PanelControl();
            this.propGridOptions = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.pageGeneral.SuspendLayout();
            this.panel.SuspendLayout();
            this.panelDescription.SuspendLayout();
            this.panelEmpty.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelEmpty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // pageGeneral
            // 
            this.pageGeneral.Controls.Add(this.panel);
            this.pageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.pageGeneral, "");
            this.pageGeneral.ImageIndex = 44;
            resources.ApplyResources(this.pageGeneral, "pageGeneral");
            this.pageGeneral.Name = "pageGeneral";
            this.pageGeneral.ShowLabel = false;
            this.pageGeneral.ShowPage = true;
            // 
            // panel
            //
            resources.ApplyResources(this.panel, "panel");
            this.panel.BackColor = System.Drawing.Color.Transparent;
            this.panel.Controls.Add(this.propGridOptions);
            this.panel.Controls.Add(this.panelEmpty);
            this.panel.Controls.Add(this.objectNameNewDataExtended);
            this.panel.Controls.Add(this.panelDescription);
            this.panel.Controls.Add(this.objectNameNewData);
            this.helpTopicProvider.SetHelpFile(this.panel, "");
            this.helpTopicProvider.SetHelpTopic(this.panel, "");
            this.panel.Name = "panel";
            // 
            // panelDescription
            //
            resources.ApplyResources(this.panelDescription, "panelDescription");
            this.panelDescription.Controls.Add(this.toadLabelDescription);
            this.panelDescription.Controls.Add(this.actiProEditor);
            this.helpTopicProvider.SetHelpFile(this.panelDescription, "");
            this.helpTopicProvider.SetHelpTopic(this.panelDescription, "");
            this.panelDescription.Name = "panelDescription";
            // 
            // toadLabelDescription
            //
            resources.ApplyResources(this.toadLabelDescription, "toadLabelDescription");
            this.toadLabelDescription.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.schemaObjectControl, "Container", true));
            this.globalImageListManager.SetGlobalImages(this.toadLabelDescription, null);
            this.helpTopicProvider.SetHelpFile(this.toadLabelDescription, "");
            this.helpTopicProvider.SetHelpTopic(this.toadLabelDescription, "");
            this.toadLabelDescription.Name = "toadLabelDescription";
            // 
            // actiProEditor
            //
            this.actiProEditor.AllowDrop = true;
            resources.ApplyResources(this.actiProEditor, "actiProEditor");
            this.actiProEditor.AutoList = true;
            this.actiProEditor.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.schemaObjectControl, "Source", true));
            this.actiProEditor.EditorForm = null;
            this.actiProEditor.Encoding = null;
            this.helpTopicProvider.SetHelpFile(this.actiProEditor, "");
            this.helpTopicProvider.SetHelpTopic(this.actiProEditor, "");
            this.actiProEditor.HighPerformanceMode = false;
            this.actiProEditor.Name = "actiProEditor";
            this.actiProEditor.ReadOnly = false;
            // 
            // objectNameNewData
            // 
            this.objectNameNewData.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.objectNameNewData.Appearance.Options.UseBackColor = true;
            this.objectNameNewData.Appearance.Options.UseFont = true;
            this.objectNameNewData.CanGiveFocus = false; // disable focus to prevent exception on headerControl.ForceContainerListDisable()
            this.objectNameNewData.DatabaseName = "";
            resources.ApplyResources(this.objectNameNewData, "objectNameNewData");
            this.helpTopicProvider.SetHelpFile(this.objectNameNewData, "");
            this.helpTopicProvider.SetHelpTopic(this.objectNameNewData, "");
            this.objectNameNewData.Name = "objectNameNewData";
            this.objectNameNewData.ObjectName = "";
            this.objectNameNewData.SchemaName = "";
            // 
            // objectNameNewDataExtended
            // 
            this.objectNameNewDataExtended.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.objectNameNewDataExtended.Appearance.Options.UseBackColor = true;
            this.objectNameNewDataExtended.Appearance.Options.UseFont = true;
            this.objectNameNewDataExtended.CanGiveFocus = true;
            this.objectNameNewDataExtended.DatabaseName = "";
            this.helpTopicProvider.SetHelpFile(this.objectNameNewDataExtended, "");
            this.helpTopicProvider.SetHelpTopic(this.objectNameNewDataExtended, "");
            resources.ApplyResources(this.objectNameNewDataExtended, "objectNameNewDataExtended");
            this.objectNameNewDataExtended.MinimumSize = new System.Drawing.Size(200, 20);
            this.objectNameNewDataExtended.Name = "objectNameNewDataExtended";
            this.objectNameNewDataExtended.ObjectName = "";
            this.objectNameNewDataExtended.SchemaName = "";
            // 
            // panelEmpty
            //
            this.panelEmpty.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(this.panelEmpty, "panelEmpty");
            this.helpTopicProvider.SetHelpFile(this.panelEmpty, "");
            this.helpTopicProvider.SetHelpTopic(this.panelEmpty, "");
            this.panelEmpty.Name = "panelEmpty";
            // 
            // propGridOptions
            // 
            this.propGridOptions.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.propGridOptions, "propGridOptions");
            this.helpTopicProvider.SetHelpFile(this.propGridOptions, "");
            this.helpTopicProvider.SetHelpTopic(this.propGridOptions, "");
            this.propGridOptions.Name = "propGridOptions";
            this.propGridOptions.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propGridOptions.ToolbarVisible = false;
            this.propGridOptions.ToolbarVisibleWithoutFail = false;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // RenameEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "RenameEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.pageGeneral});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.pageGeneral, 0);
            this.panelEmpty.ResumeLayout(false);
            this.pageGeneral.ResumeLayout(false);
            this.panel.ResumeLayout(false);
            this.panelDescription.ResumeLayout(false);
            this.panelDescription.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelEmpty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }


        /// <summary>
        /// Checks type of ITrl.
        /// </summary>
        /// <param name="trl"></param>
        /// <returns></returns>
        protected override bool HandleType(ITrl trl)
        {
            // The form accepts only Trls on its own connection.
            return trl.Connection == Connection;
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Constructor
        /// </summary>
        public RenameEditForm()
            : base()
        {
            InitializeComponent();
            // Lets the script run in the background, so BackgroundExecutionFinished is where work
            // after the run happens.
            AllowBackgroundExecute = true;
            // The UI stays disabled until RenameProperties raises LoadDone and
            // OnProperties_LoadDone calls EnableUI.
            DisableUI();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns Script.
        /// </summary>
        /// <returns></returns>
        public override ScriptInfo GetScript()
        {
            ScriptInfo script = new ScriptInfo();

            // The parser starts from the old Trl; its parts are overwritten below to describe the
            // renamed object's location.
            TrlParser parser = new TrlParser(_renameProperties.Trl);
            ITrlType scheme = TrlScheme.CreateTrl(_renameProperties.Trl.Location, Trl.Connection) as ITrlType;
            // A null scheme is treated like a scheme that is in schema, so only the name (and
            // owner) are replaced.
            if (scheme == null || scheme.InSchema)
            {
                parser.DatabaseObject = _renameProperties.NewNameObject;
                // When Extra has exactly two entries, the second holds the owner and receives the
                // new schema; otherwise only the object name changes.
                if (parser.Extra != null && parser.Extra.Length == 2)
                {
                    parser.Extra[1] = _renameProperties.NewOwnerObject;
                }
            }
            else
            {
                // This is an OLD SCHEME WORKAROUND!!!
                //
                // Due to limitations of the old scheme it's NOT possible to persist the new
                // NAME of the object and keep it's current SCHEMA. To allow us to keep this
                // updated value for the duration of the object's life we are updating the 'Schema'
                // property to hold the new name. The underlying provider classes need to be aware
                // of the old/new scheme system and adjust their behavior accordingly.

                parser.Schema = _renameProperties.NewNameObject;
            }
            // The renamed Trl exists only to tell listeners and palettes where the object lives
            // after the rename.
            _renamedTrl = TrlScheme.CreateTrl(parser.Trl, Trl.Connection);

            // The Alter notice for the old object is added before validation, so a script returned
            // with errors still carries this entry.
            NotificationInfo info = new NotificationInfo(ObjectActivity.Alter, Trl);
            script.NotificationInfo.Add(info);

            info = new NotificationInfo(ObjectActivity.Create, _renamedTrl);
            // The Create notice for the new Trl is built above but added to the script only after
            // validation passes.
            if (!CheckForErrors(script))
            {
                return script;
            }

            // Only a database rename passes the options edited in the grid to the script; every
            // other type passes null.
            DatabaseDropOptions globalizedObject = null;
            if (_renameProperties.ObjectType == ToadObjectType.Database)
            {
                globalizedObject = (DatabaseDropOptions)this.propGridOptions.SelectedObject;
            }

            info.Append(_renameProperties.GetScript(globalizedObject));
            script.NotificationInfo.Add(info);

            // Renaming a child object also changes its parent, so an AlterDependencies notice for
            // the parent table or view is added.
            switch (_renameProperties.ObjectType)
            {
                case ToadObjectType.Statistics:
                case ToadObjectType.Trigger:
                case ToadObjectType.Constraint:
                case ToadObjectType.Index:
                case ToadObjectType.Column:
                    if (Trl.Parser.Type == "TABLE-INDEX" || Trl.Parser.Type == "TABLE-COLUMN" || Trl.Parser.Type == "TABLE-CONSTRAINT")
                    {
                        AddNotificationInfoForTableTrl(script);
                    }

                    if (Trl.Parser.Type == "TRIGGER")
                    {
                        // A trigger's parent can be a table or a view; ParentType decides which
                        // parent notice is sent.
                        DMLTriggerChildTrl trl = Trl as DMLTriggerChildTrl;
                        if (trl.ParentType == ToadObjectType.Table)
                        {
                            AddNotificationInfoForTableTrl(script);
                        }
                        else
                        {
                            AddNotificationInfoForViewTrl(script);
                        }
                    }
                    if (Trl.Parser.Type == "VIEW-INDEX" || Trl.Parser.Type == "VIEW-COLUMN")
                    {
                        AddNotificationInfoForViewTrl(script);
                    }
                    break;
            }
            return script;
        }

        protected override void BackgroundExecutionFinished(object sender, ScriptEngineDoneArgs e)
        {
            // The base handling runs first; the palette update then uses the Trl saved by
            // GetScript and clears it.
            base.BackgroundExecutionFinished(sender, e);
            // Both the active browser document's palette and any open palette tool window are
            // checked, since either may show the old object.
            DatabaseBrowserForm toadForm = Global.MainForm.ActiveDocument as DatabaseBrowserForm;
            if (toadForm != null)
            {
                TrySetObjectPaletteActiveTrl(toadForm.ObjectPalette);
            }

            ObjectPaletteControl objectPalette = Global.MainForm.FindOpenedToolWin(typeof(ObjectPaletteControl)) as ObjectPaletteControl;
            TrySetObjectPaletteActiveTrl(objectPalette);
            _renamedTrl = null;
        }
        private void TrySetObjectPaletteActiveTrl(ObjectPaletteControl objectPalette)
        {
            // The palette is repointed only when it is on the same connection and its last
            // location is exactly the old Trl text, so unrelated palettes keep their selection.
            if (objectPalette != null
                && _renamedTrl != null
                && objectPalette.Connection == _renamedTrl.Connection
                && objectPalette.LastLocation == Trl.ToString())
            {
                objectPalette.SetActiveTrl(_renamedTrl);
            }
        }

        /// <summary>
        /// Add Notification Info For View
        /// </summary>
        /// <param name="scriptInfo"></param>
        private void AddNotificationInfoForViewTrl(ScriptInfo scriptInfo)
        {
            // The parent view is found from the old database, owner and table-or-view names,
            // because renaming the child does not rename its parent.
            ViewTrl viewTrl = ViewTrl.GetViewTrl(Connection, _renameProperties.OldNameDatabase, _renameProperties.OldOwnerObject, _renameProperties.OldTableOrView);
            scriptInfo.NotificationInfo.Add(new NotificationInfo(ObjectActivity.AlterDependencies, viewTrl));
        }
        /// <summary>
        /// Add Notification Info For Table
        /// </summary>
        /// <param name="scriptInfo"></param>
        private void AddNotificationInfoForTableTrl(ScriptInfo scriptInfo)
        {
            // Same lookup as for views, but builds a TableTrl for the parent table.
            TableTrl tableTrl = TableTrl.GetTableTrl(Connection, _renameProperties.OldNameDatabase, _renameProperties.OldOwnerObject, _renameProperties.OldTableOrView);
            scriptInfo.NotificationInfo.Add(new NotificationInfo(ObjectActivity.AlterDependencies, tableTrl));
        }

        #endregion

        #region Properties

        #region Properties overrides

        #region Browsable(false), EditorBrowsableState.Never
        /// <summary>
        /// Handle Multiple Trls.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        protected override bool HandleMultipleTrls
        {
            get
            {
                // One form renames exactly one object.
                return false;
            }
        }
        #endregion

        #endregion

        #region	private
        /// <summary>
        /// Filled with a localized message in Initialize and passed on by NotifySuccess.
        /// </summary>
        private string _successText = string.Empty;
        #endregion

        #endregion

        #region Event handlers

        #region Overridden Event handlers

        /// <summary>
        /// Handles the Load event.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            schemaObjectControl.Trl = Trl;

            // Subscribing before Initialize means the handler is already in place if LoadDone
            // fires during that call.
            _renameProperties = new RenameProperties(Trl);
            _renameProperties.LoadDone += new EventHandler(OnProperties_LoadDone);
            _renameProperties.Initialize();

            // Each group of object types picks the database context and the name-control layout
            // that fits its scope.
            switch (_renameProperties.ObjectType)
            {
                case ToadObjectType.Database:
                case ToadObjectType.ServerRole:
                case ToadObjectType.LinkedServer:
                case ToadObjectType.Endpoint:
                case ToadObjectType.Credential:
                case ToadObjectType.BackupDevice:
                case ToadObjectType.ServerTrigger:
                    {
                        // Server-level objects are renamed with master as the context database.
                        ContextDatabaseForAzure = "master";
                        objectNameNewData.ActivateControl(_renameProperties.NewNameObject, Trl, EnumActionType.CreateLike);

                        if (_renameProperties.ObjectType == ToadObjectType.Database)
                        {
                            // A database rename is run with AutoCommit switched on.
                            AutoCommit = true;
                        }
                    }
                    break;
                case ToadObjectType.Login:
                case ToadObjectType.Role:
                    {
                        ContextDatabaseForAzure = _renameProperties.NewNameDatabase;
                        objectNameNewData.ActivateControl(_renameProperties.NewNameObject, Trl, EnumActionType.CreateLike);
                    }
                    break;
                case ToadObjectType.User:
                    {
                        ContextDatabaseForAzure = _renameProperties.NewNameDatabase;
                        // Users also pass the database name, since they live inside one database.
                        objectNameNewData.ActivateControl(_renameProperties.NewNameDatabase, _renameProperties.NewNameObject, Trl, EnumActionType.CreateLike);
                    }
                    break;
                case ToadObjectType.Statistics:
                case ToadObjectType.Trigger:
                case ToadObjectType.Constraint:
                case ToadObjectType.Index:
                case ToadObjectType.Column:
                    {

                        // The container caption is Table for table-based parser types, including
                        // plain INDEX and TRIGGER, and View for the rest.
                        if (this.Trl.Parser.Type == "TABLE-INDEX"
                            || this.Trl.Parser.Type == "INDEX"
                            || this.Trl.Parser.Type == "TRIGGER"
                            || this.Trl.Parser.Type == "TABLE-COLUMN"
                            || this.Trl.Parser.Type == "TABLE-CONSTRAINT")
                        {
                            objectNameNewData.SetObjectContainerLineText(Global.GetString(typeof(RenameEditForm), "&Table:"));
                        }
                        else
                        {
                            objectNameNewData.SetObjectContainerLineText(Global.GetString(typeof(RenameEditForm), "&View:"));
                        }

                        ContextDatabaseForAzure = _renameProperties.OldNameDatabase;

                        // Statistics take the schema from Extra[2]; triggers, constraints, indexes
                        // and columns take it from Extra[3].
                        string schemaName = this.Trl.Parser.Extra[2];
                        if (_renameProperties.ObjectType == ToadObjectType.Trigger
                            || _renameProperties.ObjectType == ToadObjectType.Constraint
                            || _renameProperties.ObjectType == ToadObjectType.Index
                            || _renameProperties.ObjectType == ToadObjectType.Column)
                        {
                            schemaName = this.Trl.Parser.Extra[3];
                        }


                        objectNameNewData.ActivateControl(_renameProperties.OldNameDatabase, _renameProperties.OldOwnerObject, schemaName, _renameProperties.OldNameObject, Trl, EnumActionType.CreateLike, _renameProperties.ObjectType);

                        // The container list is disabled only when the header control is present;
                        // the designer turns off focus on this control so that
                        // ForceContainerListDisable does not throw.
                        if (this.objectNameNewData.Controls.ContainsKey("DOEHeaderControl"))
                        {
                            this.objectNameNewData.ForceDatabaseListDisable();
                            this.objectNameNewData.ForceContainerListDisable();
                        }
                    }
                    break;
                default:
                    {
                        ContextDatabaseForAzure = _renameProperties.NewNameDatabase;
                        // The final true argument is passed only in this default branch; its
                        // effect depends on ActivateControl.
                        objectNameNewData.ActivateControl(_renameProperties.NewNameDatabase, _renameProperties.NewOwnerObject, _renameProperties.NewNameObject, Trl, EnumActionType.CreateLike, true);
                    }
                    break;
            }

            // Only the simple name control is shown; the extended control and the description
            // panel stay hidden.
            objectNameNewData.Visible = true;
            objectNameNewDataExtended.Visible = false;
            panelDescription.Visible = false;
            objectNameNewData.Dock = DockStyle.Top;

            // Each name edit is copied into RenameProperties right away, so GetScript and
            // CheckForErrors see the current text.
            objectNameNewData.ObjectNameChanged += new EventHandler(objectNameNewData_ObjectNameChanged);
            objectNameNewData.ForceDatabaseListDisable();

            this.Operation = Global.GetString(typeof(RenameEditForm), "Rename");
            this.DatabaseType = DoeUtils.GetGlobalizedName(_renameProperties.ObjectType);
            this.DatabaseObject = _renameProperties.OldNameObject;
            _successText = Global.GetString(typeof(RenameEditForm), "Successfully renamed the object.");

            ITrlDropOption dropOption = Trl as ITrlDropOption;
            // The options grid is hidden when the Trl offers no drop options, and also for backup
            // devices, endpoints, credentials, server roles and columns.
            if (dropOption == null || _renameProperties.ObjectType == ToadObjectType.BackupDevice || _renameProperties.ObjectType == ToadObjectType.Endpoint ||
                _renameProperties.ObjectType == ToadObjectType.Credential || _renameProperties.ObjectType == ToadObjectType.ServerRole || _renameProperties.ObjectType == ToadObjectType.Column)
            {
                this.propGridOptions.Visible = false;
            }
            else
            {
                object newDropOption = dropOption.DropOptions;

                DatabaseDropOptions databaseDropOptions = newDropOption as DatabaseDropOptions;
                if (databaseDropOptions != null)
                {
                    // A deep copy is edited, so changes made in the grid never touch the Trl's own
                    // DropOptions.
                    newDropOption = databaseDropOptions = (DatabaseDropOptions)databaseDropOptions.CloneDeep();
                    databaseDropOptions.DropOrRenameState = EnumDropOrRenameState.Rename;
                    // Copies the database Trl's snapshot flag onto the cloned options.
                    databaseDropOptions.IsSnapshot = ((DatabaseTrl)dropOption).IsSnapshot;
                    // ScriptOptions is cloned too before batch separators are turned on, so the
                    // shared original is left unchanged.
                    ScriptOptions scriptOptions = databaseDropOptions.ScriptOptions.CloneDeep();
                    scriptOptions.BatchSeparatorEnabled = true;
                    databaseDropOptions.ScriptOptions = scriptOptions;
                }

                this.propGridOptions.SelectedObject = newDropOption;
            }

            // Seeds RenameProperties with the name the control starts with, before the user edits
            // anything.
            setNewName();
        }


        protected override void NotifySuccess()
        {
            NotifySuccess(_successText);
        }

        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();
            // Reloads the name control's lists after the base refresh.
            objectNameNewData.RefreshData();
        }

        #endregion

        #region custom Event handlers

        /// <summary>
        /// Handles the ObjectName EditValueChanged event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void objectNameNewData_ObjectNameChanged(object sender, System.EventArgs e)
        {
            setNewName();
        }

        /// <summary>
        /// sets NewName.
        /// </summary>
        private void setNewName()
        {
            // Copies the name and schema from the control into RenameProperties.
            _renameProperties.NewNameObject = objectNameNewData.ObjectName;
            _renameProperties.NewOwnerObject = objectNameNewData.SchemaName;
        }

        /// <summary>
        /// Properties LoadDone.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnProperties_LoadDone(object sender, EventArgs e)
        {
            // LoadDone is handled once: the handler removes itself and then enables the UI.
            _renameProperties.LoadDone -= new EventHandler(OnProperties_LoadDone);
            EnableUI();
        }

        #endregion

        #endregion

        private bool CheckForErrors(ScriptInfo script)
        {
            // Clears marks left by earlier runs, so only current problems are shown.
            errorProvider.Clear();

            // Syncs once more, so the check reads what the control shows now.
            setNewName();

            if (string.IsNullOrEmpty(_renameProperties.NewNameObject))
            {
                ScriptError error = new ScriptError(Global.GetString(typeof(RenameEditForm), "Missing Name"), Strings.GetLocalizedName("You must specify a new name"), pageGeneral, objectNameNewData.MissingNameExceptionPlace, null);
                errorProvider.SetError(objectNameNewData.MissingNameExceptionPlace, error.Description);
                script.Errors.Add(error);
            }
            else if (_renameProperties.OldNameObject == _renameProperties.NewNameObject && _renameProperties.OldOwnerObject == _renameProperties.NewOwnerObject)
            {
                ScriptError error = new ScriptError(Global.GetString(typeof(RenameEditForm), "Invalid Name"), Strings.GetLocalizedName("You must specify a new name"), pageGeneral, objectNameNewData.MissingNameExceptionPlace, null);
                errorProvider.SetError(objectNameNewData.MissingNameExceptionPlace, error.Description);
                script.Errors.Add(error);
            }

            // True only when no error was added by either branch.
            return (script.Errors.Count <= 0);
        }

        public static void RenameIdleDelegate(DevExpress.XtraBars.BarItem item)
        {
            ITrl trl = DoeUtils.GetDataOrContextTrl(item);
            // The rename command is shown and enabled only for server major version 9 or higher;
            // version 8, or no Trl at all, hides and disables it.
            if (trl != null && trl.Connection.Version.Major >= 9)
            {
                item.Enabled = true;
                item.Visibility = BarItemVisibility.Always;
            }
            else
            {
                item.Enabled = false;
                item.Visibility = BarItemVisibility.Never;
            }
        }

    }
}
