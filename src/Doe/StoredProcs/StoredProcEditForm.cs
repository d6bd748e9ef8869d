/*
 * Hosts the editor for creating or changing a SQL Server stored procedure. The General page holds
 * a name control and a collapsible parameter grid above the body editor. The Options page holds a
 * property grid, and an extended-properties page is added when the platform is not Azure.
 * Initialize either fills the form straight away for Create or starts an async load whose LoadDone
 * runs OnGeneralActivated, which binds every control to SqlObject.PropertiesTarget. Parameters can
 * be parsed out of a script, which also strips their declarations from the body. GetScript copies
 * the name and body back from the controls, validates them, and builds one notification with the
 * procedure script and the extended-property script.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Editor;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.Parameters;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using DevExpress.XtraEditors;
using Quest.Toad.SqlServer.Common.Events;

namespace Quest.Toad.SqlServer.Doe.StoredProcs
{
    public sealed class StoredProcEditForm : SqlServerDoeForm
    {
        /// <summary>
        /// None means the collation comparison style has not been fetched yet; OnGeneralActivated
        /// fetches it once, and the CreateLike name check in CheckForErrors reuses it.
        /// </summary>
        private EnumCollationComparisonStyle _enumCollationComparisonStyle = EnumCollationComparisonStyle.None;
        /// <summary>
        /// Backing field for SqlObject; created lazily by the getter for Create, replaced in
        /// Initialize for the other actions.
        /// </summary>
        private SPSqlObject _spSqlObject = null;
        private ExtendedPropertiesPage pageExtended;
        /// <summary>
        /// The designer text of lblTitle, kept as a format string; UpdateParametersTitle puts the
        /// parameter list string into it.
        /// </summary>
        private string _sParametersTitleFormat;

        public StoredProcEditForm()
        { 
            InitializeComponent();
            // The parameter panel starts hidden, and the UI stays disabled until
            // OnGeneralActivated has filled it and calls EnableUI.
            this.collapsibleSplitter.Collapse();
            DisableUI();

            this.helpTopicProvider.SetHelpFile(this.SqlPageControl, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this.SqlPageControl, "Database_Browser/SQL_Script.htm");
        }

        /// <summary>
        /// The body editor and the extended page follow Editable; pageExtended is null on Azure,
        /// hence the check.
        /// </summary>
        protected override void OnEditableChanged(object oSender, EventArgs eventArgsUnused)
        {
            base.OnEditableChanged(oSender, eventArgsUnused);

            bool bEditable = Editable;

            this.editorProcBody.ReadOnly = !bEditable;
            if(this.pageExtended != null)
            {
                this.pageExtended.Enabled = bEditable;
            }
        }

        protected override void Initialize()
        {
            // The extended page is added to Controls and Pages before base.Initialize is called,
            // so the base already sees it among the pages.
            if (!SSPlatforms.IsAzure)
            {
                this.pageExtended = new ExtendedPropertiesPage();
                this.Controls.Add(this.pageExtended);
                base.Pages.Add(this.pageExtended);
                this.helpTopicProvider.SetHelpFile(this.pageExtended, "TS20.chm");
                this.helpTopicProvider.SetHelpTopic(this.pageExtended, "Define_Extended_Properties.htm");
            }

            base.Initialize();

            this.DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.Procedure);
            // Create needs no load: touching SqlObject builds the empty object lazily, and the
            // done handler runs synchronously. Other actions replace it with a loading object that
            // raises LoadDone once properties, parameters and parameter extended properties have
            // been read.
            if (this.ActionType == EnumActionType.Create)
            {
                this.SqlObject.PropertiesTarget.SSPlatforms = new SSSqlPlatforms(this.Trl.Connection);
                this.OnDataLoadDone(this, EventArgs.Empty);
            }
            else
            {
                this.SqlObject = new SPSqlObject(this.Trl.Location, this.ActionType);
                this.SqlObject.LoadDone += this.OnDataLoadDone;
                this.SqlObject.StartLoadTrls(SPSqlObject.EnumTrls.StoredProcProperties | SPSqlObject.EnumTrls.StoredProcParameters | SPSqlObject.EnumTrls.ExtendedPropertiesList_Parameters, this.Connection, true);
            }

            this.editorProcBody.FileLoaded += this.OnEditorProcBody_FileLoaded;
        }

        /// <summary>
        /// Runs when a file is loaded into the body editor. With existing parameters the user is
        /// asked first; answering No leaves the parameters and the loaded text untouched. With no
        /// parameters, or on Yes, the list is cleared, re-extracted from the editor text, and the
        /// parameter grid is re-activated with the result.
        /// </summary>
        private void OnEditorProcBody_FileLoaded(object sender, EventArgs e)
        {
            ((Control)this.doePageGeneral).SuspendLayout();
            try
            {
                DialogResult eRes = DialogResult.Yes;
                if(this.SqlObject.PropertiesTarget.Parameters.Count > 0)
                {
                    eRes = ConfirmationForm.Show(ConfirmationButtons.YesNo, Global.ApplicationName, "You have parameters defined already. Would you like to replace them with new parameters from the script?");
                }

                if (eRes == DialogResult.Yes)
                {
                    bool bIsExtracted = false;
                    this.SqlObject.PropertiesTarget.Parameters.Clear();
                    bIsExtracted = this.ExtractSpecification(this.SqlObject.PropertiesTarget, this.editorProcBody.Editor.Text);
                    this.parametersControl.ActivateControl(this.SqlObject.PropertiesTarget.Parameters, this.Connection, this.SqlObject.PropertiesTarget.ObjectId.DatabaseName, bIsExtracted, Common.DataTypes.EnumStandardTypeListType.Procedure | Common.DataTypes.EnumStandardTypeListType.Parameter, false);
                }
            }
            finally
            {
                ((Control)this.doePageGeneral).ResumeLayout();
            }
        }

        protected override Type TrlType
        {
            get { return typeof (Quest.Toad.SqlServer.Trl.StoredProcs.StoredProcTrl); }
        }

        /// <summary>
        /// Both the synchronous Create path and the async LoadDone path end here.
        /// </summary>
        private void OnDataLoadDone(object sender, EventArgs e)
        {
            this.OnGeneralActivated(this, EventArgs.Empty);
        }

        private void OnGeneralActivated(object sender, EventArgs e)
        {
            if(this.pageExtended != null)
            {
                FormClosingBefore += this.pageExtended.OnFormClosingBeforeHandler;
            }

            // The lookup hits the connection, so it runs only while the style is still None.
            if (this._enumCollationComparisonStyle == EnumCollationComparisonStyle.None)
            {
                this._enumCollationComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(this.Trl.Location, this.Connection);
            }
            if(this.pageExtended != null)
            {
                this.pageExtended.ComparisonStyle = this._enumCollationComparisonStyle; // this is a property that should not be set until the Trl of the current db has been loaded
            }

            // Name and database change handlers are wired only when an existing object is edited.
            if (this.ActionType != EnumActionType.Create)
            {
                this.objectNameControl.ObjectNameChanged += this.OnObjectNameChanged;
                this.objectNameControl.DataBaseNameChanged += this.OnDataBaseNameChanged;
            }

            SPProperties properties = this.SqlObject.PropertiesTarget;
            DBObjectIDStruct objectId = properties.ObjectId;
            bool bParametersAreDeclared = false;

            // Captured before UpdateParametersTitle below overwrites the label text.
            this._sParametersTitleFormat = this.lblTitle.Text;

            if (this.ActionType == EnumActionType.Create)
            {
                this.objectNameControl.ActivateControl(this.Trl);
                properties.Parameters.Connection = this.Trl.Connection;

                // In Create mode a custom-mode tag may carry a script; its parameters seed the new
                // procedure, and the flag tells the parameter grid they came from a declaration.
                DoeCustomParamsArgs<string> arg = this.CustomModeTag as DoeCustomParamsArgs<string>;
                if (arg != null)
                {
                    bParametersAreDeclared = this.ExtractSpecification(properties, arg.Parameters);
                }
            }
            else
            {
                // Read-only UI
                if (this.ActionType == EnumActionType.Modify && properties.SystemObject)
                {
                    // System procedures opened for Modify are shown read-only.
                    properties.Editable = false;
                }

                // pristine copy for create-like
                this.SqlObject.PropertiesOriginal = (SPProperties)properties.Clone();

                // The editor gets the loaded body; the clone above keeps the unedited properties,
                // which the CreateLike check compares the new name against.
                this.editorProcBody.Editor.Text = properties.Body;
                this.objectNameControl.ActivateControl(objectId.DatabaseName, objectId.SchemaName, objectId.ObjectName, this.Trl, this.ActionType, true);
                 
                if(this.pageExtended != null)
                {
                    this.pageExtended.Initialize(this.ActionType, 
                        ExtendedPropsObjectInfo.GetProcedureInfo(this.Connection.Version, objectId.DatabaseName, objectId.SchemaName, objectId.ObjectName),
                        new Quest.Toad.SqlServer.Trl.StoredProcs.StoredProcExtendedPropertiesTrl(this.Trl.Location + "/EXTENDEDPROPERTIES", this.Connection));
                }
            }
                    
            this.UpdateParametersTitle(properties);
            properties.RequestTrl += this.OnRequestTrl;

            // With no principal name, the globalized name of the ExecuteContext is shown instead,
            // and the flag passes that choice on to the editor item.
            bool bHack = string.IsNullOrEmpty(properties.ExecutePrincipalName);
            string sValue = (bHack) ? DoeUtils.GetGlobalizedName(properties.ExecuteContext) : properties.ExecutePrincipalName;
            properties.ExecutePrincipalNameBrowsable = properties.GetTrlEditorItem("ExecutePrincipalNameBrowsable_Items", sValue, bHack);
            
            // Writes the database name into ObjectId and points the body editor at that database.
            this.SetCurrentDatabase(this.objectNameControl.DatabaseName);

            this.propGridOptions.SelectedObject = properties;
            this.propGridOptions.SelectedProperty = "Parameters"; // Need to set the selected property when control is about to be shown (next step is initializing the parameters control)

            // Must follow the property grid setup above, as its existing comment notes.
            this.parametersControl.ActivateControl(properties.Parameters, this.Connection, objectId.DatabaseName, bParametersAreDeclared, Quest.Toad.SqlServer.Doe.Common.DataTypes.EnumStandardTypeListType.Procedure | Common.DataTypes.EnumStandardTypeListType.Parameter, false);
            this.parametersControl.ParameterChangedEvent += this.OnParameterChanged;

            this.editorProcBody.Editor.SplitType = ActiproSoftware.SyntaxEditor.SyntaxEditorSplitType.DualHorizontal;
            this.EnableUI();
            this.SetFocus();                      
        }

        /// <summary>
        /// Parses the first chunk of the script into a fresh parser document. Body is set to null
        /// first, as its comment says, to force the parse. An empty or whitespace chunk returns
        /// false, adds no parameters and leaves Body null. Otherwise parsed parameters are appended
        /// to the existing list, so callers clear it first when replacing. RebuildBodyText then
        /// reads SqlObject.PropertiesTarget, so spProperties must be that same object, as it is for
        /// both callers.
        /// </summary>
        private bool ExtractSpecification(SPProperties spProperties, string script)
        {
            spProperties.ScriptDocumentToParse = new Common.QP5Parser.QP5ParserDocument();
            spProperties.Body = null; // trigger the update of SqlObject.ScriptDocumentToParse.Body

            spProperties.ScriptDocumentToParse.Script = Common.QP5Parser.QP5Parser.GetFirstChunkScript(script);
            bool bParamsWereExtracted = !String.IsNullOrWhiteSpace(spProperties.ScriptDocumentToParse.Script);

            if (bParamsWereExtracted)
            {
                // The form's Trl is cast through object to the list Trl type that ParseParameters
                // takes.
                foreach (ParameterProperties item in SPSqlObject.ParseParameters((Quest.Toad.SqlServer.Trl.StoredProcs.StoredProcListTrl)(object)this.Trl, false, spProperties.ScriptDocumentToParse))
                {
                    spProperties.Parameters.Add(item);
                }

                this.RebuildBodyText();
            }

            return bParamsWereExtracted;
        }

        /// <summary>
        /// Fills the captured title format with the parameter collection rendered as one string.
        /// </summary>
        private void UpdateParametersTitle(SPProperties spProperties)
        {
            this.lblTitle.Text = string.Format(_sParametersTitleFormat, ParametersCollection.ConvertToString(spProperties.Parameters));
        }

        /// <summary>
        /// Regenerates the body from the parsed script without the parameter declarations, shows it
        /// in the editor and refreshes the title. It needs ScriptDocumentToParse, which
        /// ExtractSpecification sets; the builder is presized to the script length.
        /// </summary>
        private void RebuildBodyText()
        {
            StringBuilder sb = new StringBuilder(this.SqlObject.PropertiesTarget.ScriptDocumentToParse.Script.Length);
            this.SqlObject.PropertiesTarget.Body = ParameterProperties.RemoveParamsDeclsAndGenerateOthers(sb, this.SqlObject.PropertiesTarget).ToString();
            this.editorProcBody.Editor.Text = this.SqlObject.PropertiesTarget.Body;

            this.UpdateParametersTitle(this.SqlObject.PropertiesTarget);
        }

        /// <summary>
        /// A Description edit changes neither the title nor the body, so it is ignored. Every other
        /// change refreshes the title, and NotUseAsVariableInBody also regenerates the body text.
        /// </summary>
        private void OnParameterChanged(object sender, Quest.Toad.Util.Events.StateChangeEventArgs<ParameterProperties> e)
        {
            if (e.PropertyName != "Description")
            {
                this.UpdateParametersTitle(this.SqlObject.PropertiesTarget);

                if (e.PropertyName == "NotUseAsVariableInBody")
                {
                    this.RebuildBodyText();
                }
            }
        }

        /// <summary>
        /// Only the user list is served, for the procedure's database; any other Trl id leaves the
        /// request unhandled.
        /// </summary>
        private void OnRequestTrl(object sender, TrlEventArgs<SPSqlObject.EnumTrls> e)
        {
            switch (e.TrlId)
            {
                case SPSqlObject.EnumTrls.UserListTrl:
                    Quest.Toad.SqlServer.Trl.Users.UserListTrl trl = Quest.Toad.SqlServer.Trl.Users.UserListTrl.GetUserListTrl(this.Connection, this.SqlObject.PropertiesTarget.ObjectId.DatabaseName);
                    e.Trl = trl;
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// UpdateProperties runs first so validation and scripting see the current name and body.
        /// If validation fails, info returns holding the errors and no notification.
        /// </summary>
        public override ScriptInfo GetScript()
        {
            ScriptInfo info = new ScriptInfo();
            this.UpdateProperties();

            if (!this.CheckForErrors(info))
            {
                return info;
            }

            ObjectActivity operation = ObjectActivity.None;
            Quest.Toad.SqlServer.Trl.StoredProcs.StoredProcTrl objectsTrl = null;
            ScriptOptions scriptOptions = ScriptOptions.GetScriptOptionsForDOE(this.Connection);

            if (this.ActionType == EnumActionType.Create)
            {
                operation = ObjectActivity.Add;
                objectsTrl = (object)this.Trl as Quest.Toad.SqlServer.Trl.StoredProcs.StoredProcTrl;
            }
            else
            {
                // ObjectId here already carries the schema and name copied from the name control
                // by UpdateProperties.
                operation = ObjectActivity.Change;
                DBObjectIDStruct oldId = this.SqlObject.PropertiesTarget.ObjectId;
                objectsTrl = Quest.Toad.SqlServer.Trl.StoredProcs.StoredProcTrl.GetTrl(this.Connection, oldId.DatabaseName, oldId.SchemaName, oldId.ObjectName);

                SSSqlPlatforms plat = scriptOptions.SSPlatforms;
                if(!plat.IsAzure)
                {
                    this.pageExtended.SetObjectInfo(ExtendedPropsObjectInfo.GetProcedureInfo(this.Connection.Version, oldId.DatabaseName, oldId.SchemaName, oldId.ObjectName));
                }
            }

            NotificationInfo msg = new NotificationInfo(operation, objectsTrl);
            // The length is recorded so a line break is appended only if SqlObject actually wrote
            // some script.
            int pos = msg.Statement.Length;
            this.SqlObject.GetScript(msg.Statement, scriptOptions, null);
            if (msg.Statement.Length != pos)
                msg.Statement.AppendLine();

            // On non-Azure the extended-property statements follow the procedure script in the
            // same notification.
            if (!scriptOptions.SSPlatforms.IsAzure)
            {
                msg.Statement.Append(this.pageExtended.GenerateScript());
            }
            info.NotificationInfo.Add(msg);

            return info;
        }

        protected override void NotifySuccess()
        {
            if (this.ActionType == EnumActionType.Create)
            {
                // After a successful create, the object's cached Trl data is invalidated on the
                // connection before the base notification.
                this.SqlObject.InvalidateOwnTrls(this.Connection);
            }

            base.NotifySuccess();
        }

        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();
            // The name control reloads its own data after the base refresh.
            this.objectNameControl.RefreshData();
        }

        /// <summary>
        /// Keeps the base form's object name in step with the name control.
        /// </summary>
        private void OnObjectNameChanged(object sender, EventArgs e)
        {
            base.DatabaseObject = this.objectNameControl.ObjectName;
        }

        private void OnDataBaseNameChanged(object sender, EventArgs e)
        {
            this.SetCurrentDatabase(this.objectNameControl.DatabaseName);
        }

        /// <summary>
        /// Never returns null: the first read builds an object for the current Trl location and
        /// action. Initialize replaces it for every action except Create.
        /// </summary>
        private SPSqlObject SqlObject
        {
            get
            {
                if (this._spSqlObject == null)
                {
                    this._spSqlObject = new SPSqlObject(this.Trl.Location, this.ActionType, this.Trl.Connection, false);
                }
                return this._spSqlObject;
            }
            [DebuggerStepThrough]
            set { this._spSqlObject = value; }
        }

        /// <summary>
        /// Clears earlier error marks and collects every failing check rather than stopping at the
        /// first. The parameter check adds at most one error, for the first unnamed parameter.
        /// Returns true only when no error was added.
        /// </summary>
        private bool CheckForErrors(ScriptInfo script)
        {
            this.errorProvider.Clear();

            // Validate Name Field
            DBObjectIDStruct properties = this.SqlObject.PropertiesTarget.ObjectId;
            if (String.IsNullOrEmpty(properties.ObjectName))
            {
                ScriptError error = new ScriptError(Global.GetString(typeof(StoredProcEditForm), "Missing Name"), Global.GetString(typeof(StoredProcEditForm), "You must specify a stored procedure name"), this.doePageGeneral, this.objectNameControl.MissingNameExceptionPlace, null);
                this.errorProvider.SetError(this.objectNameControl.MissingNameExceptionPlace, error.Description);
                script.Errors.Add(error);
            }

            // CreateLike fails only when schema, object name and database all match the original.
            // Object names compare under the database collation style, database names by their own
            // rule. Example: same schema and database, name differing only in case, under a
            // case-insensitive style gives an error.
            if (this.ActionType == EnumActionType.CreateLike)
            {
                DBObjectIDStruct originPropertiesId = this.SqlObject.PropertiesOriginal.ObjectId;

                if (
                    DoeUtils.CompareDBObjectsNames(properties.ObjectName, originPropertiesId.ObjectName, this._enumCollationComparisonStyle) == 0 && 
                    DoeUtils.CompareDBObjectsNames(properties.SchemaName, originPropertiesId.SchemaName, this._enumCollationComparisonStyle) == 0 &&
                    DoeUtils.CompareDatabaseNames (properties.DatabaseName, originPropertiesId.DatabaseName) == 0
                   )
                {
                    ScriptError error = new ScriptError(Global.GetString(typeof(StoredProcEditForm), "Invalid Name"), Global.GetString(typeof(StoredProcEditForm), "This stored procedure already exists. Please specify a different stored procedure name."), this.doePageGeneral, this.objectNameControl.MissingNameExceptionPlace, null);
                    this.errorProvider.SetError(this.objectNameControl.MissingNameExceptionPlace, error.Description);
                    script.Errors.Add(error);
                }
            }
            
            //Check if body is defined
            if (!this.SqlObject.IsBodyDefined())
            {
                ScriptError error = new ScriptError(Global.GetString(typeof(StoredProcEditForm), "Missing Body"), Global.GetString(typeof(StoredProcEditForm), "You must specify a stored procedure body"),
                                                    this.doePageGeneral, this.lblProcBody, null);
                script.Errors.Add(error);
                this.errorProvider.SetError(this.lblProcBody, error.Description);
            }

            // Validate only missing parameters
            if (this.SqlObject.PropertiesTarget.Parameters != null)
            {
                foreach (ParameterProperties parameter in this.SqlObject.PropertiesTarget.Parameters)
                {
                    if (String.IsNullOrEmpty(parameter.Name))
                    {
                        ScriptError error = new ScriptError(Global.GetString(typeof(StoredProcEditForm), "Missing Parameter Name"),
                                                            Global.GetString(typeof(StoredProcEditForm), "You must specify a parameter name"),
                                                            this.doePageGeneral, this.propGridOptions, "Parameters");
                        script.Errors.Add(error);
                        break;
                    }
                }
            }

            return script.Errors.Count <= 0;
        }

        /// <summary>
        /// ObjectId is read, changed and assigned back as a whole so the new database name reaches
        /// PropertiesTarget. The body editor's connection and database follow it.
        /// </summary>
        private void SetCurrentDatabase(string sDatabaseName)
        {
            DBObjectIDStruct id = this.SqlObject.PropertiesTarget.ObjectId;
            id.DatabaseName = sDatabaseName;
            this.SqlObject.PropertiesTarget.ObjectId = id;

            this.SetEditorOptions();
            this.ContextDatabaseForAzure = sDatabaseName;
        }

        /// <summary>
        /// Copies only schema, name and body; the database name is kept current through
        /// SetCurrentDatabase.
        /// </summary>
        private void UpdateProperties()
        {
            DBObjectIDStruct id = this.SqlObject.PropertiesTarget.ObjectId;
            id.SchemaName = this.objectNameControl.SchemaName;
            id.ObjectName = this.objectNameControl.ObjectName;
            this.SqlObject.PropertiesTarget.ObjectId = id;
            this.SqlObject.PropertiesTarget.Body = this.editorProcBody.Editor.Text;
        }

        private void SetEditorOptions()
        {
            this.editorProcBody.Connection = this.Connection;

            this.editorProcBody.SelectedDatabase = this.SqlObject.PropertiesTarget.ObjectId.DatabaseName;
        }

        /// <summary>
        /// Sets the button image from the splitter state at click time: 52 when collapsed, 51
        /// otherwise.
        /// </summary>
        private void collapsibleSplitter_Click(object sender, EventArgs e)
        {
            BaseSplitterControl splitter = (BaseSplitterControl)sender;
            if (splitter.IsCollapsed)
            {
                this.btnAddParameterTop.ImageIndex = 52;
            }
            else
            {
                this.btnAddParameterTop.ImageIndex = 51;
            }
        }

        /// <summary>
        /// Toggles the parameter panel: expanding sets image 52, collapsing sets 51, then the
        /// splitter is repainted.
        /// </summary>
        private void btnAddParameterTop_Click(object sender, EventArgs e)
        {
            if (this.collapsibleSplitter.IsCollapsed)
            {
                this.collapsibleSplitter.Expand();
                this.btnAddParameterTop.ImageIndex = 52;
            }
            else
            {
                this.collapsibleSplitter.Collapse();
                this.btnAddParameterTop.ImageIndex = 51;
            }

            this.collapsibleSplitter.Refresh();
        }

        #region Methods

        /// <summary>
        /// Uses the field rather than SqlObject so disposing never creates an object. Handlers are
        /// removed before the object is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this._spSqlObject != null)
                {
                    if (this._spSqlObject.PropertiesTarget != null)
                    {
                        this._spSqlObject.PropertiesTarget.RequestTrl -= this.OnRequestTrl;
                    }
                    this._spSqlObject.LoadDone -= this.OnDataLoadDone;

                    this._spSqlObject.Dispose();
                    this._spSqlObject = null;
                }

                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        private IContainer components = null;
        private DoePageControl doePageGeneral;
        private ObjectNameControl objectNameControl;
        private EditorControl editorProcBody;       
        private BasePropertyGrid propGridOptions;
        private ErrorProvider errorProvider;
        private LabelControl lblProcBody;
        private PanelControl pnlGeneral;
        private BaseSplitterControl collapsibleSplitter;
        private System.Windows.Forms.Panel pnlBody;
        private ParametersControl parametersControl;
        private PanelControl panelControl1;
        private Quest.Toad.Controls.ToadLabel lblTitle;
        private SimpleButton btnAddParameterTop;
        private DoePageControl doePageOptions;  

        /// <summary>
        /// The splitter sits between the parameter grid and the body editor and hides the grid when
        /// collapsed. General and Options are registered as the form's pages in that order.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StoredProcEditForm));
            this.doePageGeneral = new DoePageControl();
            this.pnlGeneral = new DevExpress.XtraEditors.PanelControl();
            this.editorProcBody = new EditorControl();
            this.collapsibleSplitter = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this.parametersControl = new Quest.Toad.SqlServer.Doe.Common.Parameters.ParametersControl();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.lblTitle = new Quest.Toad.Controls.ToadLabel();
            this.lblProcBody = new DevExpress.XtraEditors.LabelControl();
            this.propGridOptions = new BasePropertyGrid();
            this.pnlBody = new System.Windows.Forms.Panel();
            this.objectNameControl = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.btnAddParameterTop = new SimpleButton();
            this.doePageOptions = new DoePageControl();
            this.doePageGeneral.SuspendLayout();
            this.doePageOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlGeneral)).BeginInit();
            this.pnlGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // doePageGeneral
            // 
            this.doePageGeneral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.doePageGeneral.Controls.Add(this.pnlGeneral);
            this.doePageGeneral.Controls.Add(this.pnlBody);
            this.doePageGeneral.Controls.Add(this.objectNameControl);
            this.doePageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, "");
            this.doePageGeneral.ImageIndex = 44;
            resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
            this.doePageGeneral.Name = "doePageGeneral";
            this.doePageGeneral.ShowLabel = false;
            this.doePageGeneral.ShowPage = true;
            // 
            // pnlGeneral
            // 
            this.pnlGeneral.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlGeneral.Controls.Add(this.editorProcBody);
            this.pnlGeneral.Controls.Add(this.collapsibleSplitter);
            this.pnlGeneral.Controls.Add(this.parametersControl);
            this.pnlGeneral.Controls.Add(this.panelControl1);
            this.pnlGeneral.Controls.Add(this.lblProcBody);
            resources.ApplyResources(this.pnlGeneral, "pnlGeneral");
            this.helpTopicProvider.SetHelpFile(this.pnlGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlGeneral, "");
            this.pnlGeneral.Name = "pnlGeneral";
            // 
            // editorProcBody
            // 
            this.editorProcBody.AllowDrop = true;
            this.editorProcBody.AutoList = true;
            resources.ApplyResources(this.editorProcBody, "editorProcBody");
            this.editorProcBody.EditorForm = null;
            this.editorProcBody.Encoding = null;
            this.helpTopicProvider.SetHelpFile(this.editorProcBody, "");
            this.helpTopicProvider.SetHelpTopic(this.editorProcBody, "");
            this.editorProcBody.HighPerformanceMode = false;
            this.editorProcBody.Name = "editorProcBody";
            this.editorProcBody.ReadOnly = false;
            // 
            // collapsibleSplitter
            // 
            this.collapsibleSplitter.AnimationDelay = 20;
            this.collapsibleSplitter.AnimationStep = 20;
            this.collapsibleSplitter.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.collapsibleSplitter.CollapseEnabled = true;
            this.collapsibleSplitter.Control1 = this.parametersControl;
            this.collapsibleSplitter.Control2 = this.editorProcBody;
            this.collapsibleSplitter.ControlHost = this.pnlGeneral;
            this.collapsibleSplitter.ControlToHide = this.parametersControl;
            resources.ApplyResources(this.collapsibleSplitter, "collapsibleSplitter");
            this.collapsibleSplitter.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.collapsibleSplitter, "");
            this.helpTopicProvider.SetHelpTopic(this.collapsibleSplitter, "");
            this.collapsibleSplitter.HotColor = System.Drawing.Color.Lavender;
            this.collapsibleSplitter.Name = "collapsibleSplitter";
            this.collapsibleSplitter.TabStop = false;
            this.collapsibleSplitter.UseAnimations = false;
            this.collapsibleSplitter.VisualStyle = NJFLib.Controls.VisualStyles.Office2007;
            this.collapsibleSplitter.Click += new System.EventHandler(this.collapsibleSplitter_Click);
            // 
            // parametersControl
            // 
            resources.ApplyResources(this.parametersControl, "parametersControl");
            this.helpTopicProvider.SetHelpFile(this.parametersControl, "");
            this.helpTopicProvider.SetHelpTopic(this.parametersControl, "");
            this.parametersControl.Name = "parametersControl";
            // 
            // panelControl1
            // 
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.btnAddParameterTop);
            this.panelControl1.Controls.Add(this.lblTitle);
            resources.ApplyResources(this.panelControl1, "panelControl1");
            this.helpTopicProvider.SetHelpFile(this.panelControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.panelControl1, "");
            this.panelControl1.Name = "panelControl1";
            // 
            // lblTitle
            // 
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.GlobalImageIndex = ((int)(resources.GetObject("lblTitle.GlobalImageIndex")));
            this.lblTitle.GlobalImageList = ((Quest.Toad.Providers.GlobalImageList)(resources.GetObject("lblTitle.GlobalImageList")));
            this.helpTopicProvider.SetHelpFile(this.lblTitle, "");
            this.helpTopicProvider.SetHelpTopic(this.lblTitle, "");
            this.lblTitle.Name = "lblTitle";
            // 
            // lblProcBody
            // 
            resources.ApplyResources(this.lblProcBody, "lblProcBody");
            this.helpTopicProvider.SetHelpFile(this.lblProcBody, "");
            this.helpTopicProvider.SetHelpTopic(this.lblProcBody, "");
            this.lblProcBody.Name = "lblProcBody";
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
            // pnlBody
            // 
            this.helpTopicProvider.SetHelpFile(this.pnlBody, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlBody, "");
            resources.ApplyResources(this.pnlBody, "pnlBody");
            this.pnlBody.Name = "pnlBody";
            // 
            // objectNameControl
            // 
            this.objectNameControl.Appearance.Options.UseFont = true;
            this.objectNameControl.CanGiveFocus = false;
            this.objectNameControl.DatabaseName = "";
            resources.ApplyResources(this.objectNameControl, "objectNameControl");
            this.helpTopicProvider.SetHelpFile(this.objectNameControl, "");
            this.helpTopicProvider.SetHelpTopic(this.objectNameControl, "");
            this.objectNameControl.Name = "objectNameControl";
            this.objectNameControl.ObjectName = "";
            this.objectNameControl.SchemaName = "";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // btnAddParameterTop
            // 
            resources.ApplyResources(this.btnAddParameterTop, "btnAddParameterTop");
            this.btnAddParameterTop.GlobalImageList = Quest.Toad.Providers.GlobalImageList.Procedure;
            this.btnAddParameterTop.ImageIndex = 51;
            this.helpTopicProvider.SetHelpFile(this.btnAddParameterTop, "");
            this.helpTopicProvider.SetHelpTopic(this.btnAddParameterTop, "");
            this.btnAddParameterTop.Name = "btnAddParameterTop";
            this.btnAddParameterTop.Click += new System.EventHandler(this.btnAddParameterTop_Click);
            // 
            // doePageOptions
            // 
            this.doePageOptions.Controls.Add(this.propGridOptions);
            this.doePageOptions.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageOptions, "");
            this.helpTopicProvider.SetHelpTopic(this.doePageOptions, "");
            this.doePageOptions.ImageIndex = 44;
            resources.ApplyResources(this.doePageOptions, "doePageOptions");
            this.doePageOptions.Name = "doePageOptions";
            this.doePageOptions.ShowLabel = false;
            this.doePageOptions.ShowPage = true;
            // 
            // StoredProcEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;            
            this.Controls.Add(this.doePageOptions);
            this.Controls.Add(this.doePageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Stored_Procedures\\Define_General_Stored_Procedure_Properties.htm");
            this.Name = "StoredProcEditForm";
            this.Pages.AddRange(new DoePageControl[] {
            this.doePageGeneral,
            this.doePageOptions});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.doePageOptions, 0);
            this.Controls.SetChildIndex(this.doePageGeneral, 0);
            this.doePageGeneral.ResumeLayout(false);
            this.doePageOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlGeneral)).EndInit();
            this.pnlGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }        

        #endregion
    }
}
