/*
 * Hosts the editor for creating or altering a SQL Server user-defined function. Control values
 * (database, schema, name, body text) are copied into the UDFProperties object pl, which feeds the
 * property grid, validation and script generation. Initialize creates pl and then runs the General
 * page setup that binds pl to the controls, so pl must exist before any handler that reads it. A
 * custom mode tag of "RESOURCEPOOL", set by the two static menu handlers, switches the form into
 * Resource Governor mode. That mode turns off the USE statement, turns on AutoCommit and adds a
 * resource pool notification to the script. The extended properties page exists only off Azure,
 * which is why pageExtended is checked for null.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Editor;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.CheckConstraints;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.Key;
using Quest.Toad.SqlServer.Doe.Common.Parameters;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.ResourceGovernor;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.UDF

{
    public sealed partial class UDFEditForm : SqlServerDoeForm
    {

        #region Fields

        /// <summary>
        /// None means the comparison style has not been read yet; Initialize queries the database
        /// only while the field is still None, and keeps any other value on later calls.
        /// </summary>
        private EnumCollationComparisonStyle _enumCollationComparisonStyle = EnumCollationComparisonStyle.None;

        #endregion Fields


        #region Constructor
                
        /// <summary>
        /// Subscribes to the name control's events before anything else runs, so later database or
        /// name edits stay in step with pl and the form.
        /// </summary>
        public UDFEditForm()
        {
            InitializeComponent();
            objectNameControl.DataBaseNameChanged += objectNameControl_DataBaseNameChanged;
            objectNameControl.ObjectNameChanged += objectNameControl_ObjectNameChanged;

            //New help topics
            this.helpTopicProvider.SetHelpFile(doePageGeneral, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(doePageGeneral, @"UDFs\Define_General_UDF_Properties.htm");

            this.helpTopicProvider.SetHelpFile(this.SqlPageControl, "Toad.chm");
            this.helpTopicProvider.SetHelpTopic(this.SqlPageControl, @"Database_Browser/SQL_Script.htm");
        }

   
        /// <summary>
        /// Keeps the form's DatabaseObject equal to whatever object name the user has typed.
        /// </summary>
        private void objectNameControl_ObjectNameChanged(object sender, EventArgs e)
        {
            DatabaseObject = objectNameControl.ObjectName;
        }
        /// <summary>
        /// UpdateProperties runs first so pl.DatabaseName already holds the new database when
        /// SetOptionsEditor and the Azure context read it; in the reverse order the editor would
        /// point at the old database.
        /// </summary>
        private void objectNameControl_DataBaseNameChanged(object sender, EventArgs e)
        {
            UpdateProperties();
            SetOptionsEditor();
            ContextDatabaseForAzure = pl.DatabaseName;
        }
        /// <summary>
        /// Read-only mode is applied to the body editor and, when it exists, the extended
        /// properties page; pageExtended stays null on Azure because Initialize only creates it
        /// elsewhere.
        /// </summary>
        protected override void OnEditableChanged(object oSender, EventArgs eventArgsUnused)
        {
            base.OnEditableChanged(oSender, eventArgsUnused);
            bool modeEditable = Editable;
            editor.ReadOnly = !modeEditable;

            //add conditional to provide a pageExtended
            if (pageExtended != null)        
                this.pageExtended.Enabled = modeEditable;
        }
        /// <summary>
        /// Invalidating the cached UDDT and user lists for the current database makes their next
        /// read fetch fresh data after the refresh.
        /// </summary>
        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();
            objectNameControl.RefreshData();

            //We want to set DbNames in case of new UDF. so force a reload
            UddtListTrl.GetUddtListTrl(Connection, objectNameControl.DatabaseName).InvalidateCache();
            UserListTrl.GetUserListTrl(Connection, objectNameControl.DatabaseName).InvalidateCache();
        }
        /// <summary>
        /// The extended properties page is created and added to Pages before base.Initialize runs;
        /// on Azure it is never created and pageExtended stays null.
        /// </summary>
        protected override void Initialize()
        {
            if (!SSPlatforms.IsAzure)
            {
                this.pageExtended = new ExtendedPropertiesPage();
                this.Controls.Add(pageExtended);
                Pages.Add(pageExtended);

                //New help topics
                this.helpTopicProvider.SetHelpFile(pageExtended, "TS20.chm");
                this.helpTopicProvider.SetHelpTopic(pageExtended, @"Define_Extended_Properties.htm");
            }
            base.Initialize();

            //Set DatabaseType
            DatabaseType = DoeUtils.GetGlobalizedName(ToadObjectType.Udf);

            //_enumCollationComparisonStyle initialization
            if (_enumCollationComparisonStyle == EnumCollationComparisonStyle.None)
                _enumCollationComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(Trl.Location, Connection);

            if (pageExtended != null)
                this.pageExtended.ComparisonStyle = _enumCollationComparisonStyle;

            //UDFProperties initialization
            if (ActionType == EnumActionType.Create)
            {
                // A new function starts from the connection alone; every other action loads from
                // the existing function's UdfTrl, and the as-cast yields null if Trl is some other
                // type.
                pl = new UDFProperties(Connection);
            }
            else
            {
                pl = new UDFProperties((Trl as UdfTrl), ActionType);
            }

            // pl now exists, so the General page setup can run immediately rather than waiting for
            // a page change.
            OnActivePageChanged_NotInherited(this, EventArgs.Empty);
        }

        #endregion Constructor


        #region Properties

        protected override Type TrlType { get { return typeof(UdfTrl); } }

        #endregion Properties

        #region Events

        /// <summary>
        /// Forwards to the General page setup; Dispose also detaches this method from the SQL
        /// object's LoadDone event.
        /// </summary>
        private void OnActivePageChanged_NotInherited(object sender, EventArgs e)
        {
            OnGeneralActivated(this, EventArgs.Empty);
        }
        /// <summary>
        /// Binds pl to the General page controls. For Create the controls drive pl, since only the
        /// database name is copied in. For other actions pl drives the controls, supplying name,
        /// owner, database and body.
        /// </summary>
        private void OnGeneralActivated(object sender, EventArgs e)
        {
            //General
            if (ActionType == EnumActionType.Create)
            {
                objectNameControl.ActivateControl(Trl);

                pl.DatabaseName = objectNameControl.DatabaseName;
            }
            else
            {
                //'Grant Execute on UDF set permissions make the UDF read only activity
                if (ActionType == EnumActionType.AlterProperties && pl.SystemObject)
                    pl.Editable = false;

                objectNameControl.ActivateControl(pl.DatabaseName, pl.Owner, pl.Name, Trl, ActionType, true);

                editor.Editor.Text = pl.Body;

                if (pageExtended != null)
                {
                    // The extended properties source is located under the function's Trl location
                    // with "/EXTENDEDPROPERTIES" appended.
                    pageExtended.Initialize(ActionType,
                        ExtendedPropsObjectInfo.GetFunctionInfo(Connection.Version,
                                                                pl.DatabaseName,
                                                                pl.Owner,
                                                                pl.Name),
                        new UdfExtendedPropertiesTrl(Trl.Location + @"/EXTENDEDPROPERTIES", Connection));
                }
            }

            //7731 - Flag it that it is a resource governor function 
            pl.IsResourceGovernorFunction = IsResourceGovernorFunction;
            pl.ScriptOptions.UseStatementEnabled = !IsResourceGovernorFunction;

            SetOptionsEditor();

            //General:
            gridOptions.SelectedObject = pl;
            gridOptions.SelectedProperty = "Parameters";

            //Body
            editor.Editor.SplitType = SyntaxEditorSplitType.NoSplit;

            if (pageExtended != null)
            {
                // Lets the extended properties page run its own handler before the form closes.
                FormClosingBefore += pageExtended.OnFormClosingBeforeHandler;
            }

            //7731
            AutoCommit = this.IsResourceGovernorFunction;
        }
        /// <summary>
        /// Is this UDF used by Resource Governor
        /// </summary>
        public bool IsResourceGovernorFunction
        {
            // True only when CustomModeTag is a DoeCustomTagArgs whose Tag converts to the string
            // "RESOURCEPOOL"; any other tag or a null tag gives false.
            get
            {
                if ((CustomModeTag != null) && CustomModeTag is DoeCustomTagArgs &&
                    (CustomModeTag as DoeCustomTagArgs).Tag.ToString() == "RESOURCEPOOL")
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }


        /// <summary>
        /// Menu handler that opens a new-function form in Resource Governor mode. The data Trl only
        /// gates the call; the form is created against the UDF list of the context connection's
        /// master database.
        /// </summary>
        public static void CreateFunctionResourceGovernor(object sender, ItemClickEventArgs e)
        {
            ITrl contextTrl = getDataTrl(e);
            if (contextTrl != null)
            {
                //Setting this to  DOE the New UDF that help creating Resource Pool functions
                var customModeTag = new DoeCustomTagArgs();
                customModeTag.Tag = "RESOURCEPOOL";

                UIActionEntry e_uifunction = UIActionEntry.GetUIActionEntry(e.Item);
            
                ITrl contextTrl1 = UIActionEntry.GetContextTrl(e_uifunction);
                // The function list is always taken from master, so a new Resource Governor
                // function is created there.
                UdfListTrl functionListTrl = UdfListTrl.GetUdfListTrl(contextTrl1.Connection, "master");
                var action = e_uifunction.InvocationPoint.Action;

                //calls UDFEditForm via the NewUDF action menu option.
                BaseDoeForm.Create(action, functionListTrl, customModeTag);
            }
        }
        /// <summary>
        /// Menu handler that finds the server's resource pool status, reads the classifier
        /// function's owner and name from it, and opens that function in master for altering with
        /// the "RESOURCEPOOL" tag.
        /// </summary>
        public static void EditFunctionResourceGovernor(object sender, ItemClickEventArgs e)
        {
            ITrl contextTrl = getDataTrl(e);
            if (contextTrl != null)
            {
                //Get the location of the function, get the function name and open DOE to view/edit the function information
                string resourcePoolStatusTrlLocation = ResourcePoolStatusTrl.GetResourcePoolStatusTrlLocation(contextTrl.Connection);
                ResourcePoolStatusTrl resPool = new ResourcePoolStatusTrl(resourcePoolStatusTrlLocation, contextTrl.Connection);
                UdfTrl trlFunction = UdfTrl.GetTrl(contextTrl.Connection, "master", resPool.FunctionOwner, resPool.FunctionName);

                var contextArgs = new ITrl[] { trlFunction };
                //Setting this to  DOE the Edit UDF that help creating Resource Pool functions
                DoeCustomTagArgs customModeTag = new DoeCustomTagArgs();
                customModeTag.Tag = "RESOURCEPOOL";

                SqlServerDoeForm.Alter(sender, e, contextArgs, customModeTag);
            }
        }

        /// <summary>
        /// Delegates to the BarItem overload using the clicked item.
        /// </summary>
        private static ITrl getDataTrl(ItemClickEventArgs e)
        {
            return getDataTrl(e.Item);
        }
        /// <summary>
        /// Returns the first data Trl of the invocation point; when there are none (null or a
        /// zero-length array) it falls back to the entry's context Trl.
        /// </summary>
        private static ITrl getDataTrl(BarItem item)
        {
            UIActionEntry entry = UIActionEntry.GetUIActionEntry(item);
            ITrl[] trls = entry.UIInvocationPoint.GetDataTrls();
            if (trls == null || trls.Length < 1)
            {
                return UIActionEntry.GetContextTrl(entry);
            }
            return trls[0];
        }
        #endregion Events

        #region Methods

        /// <summary>
        /// Clears earlier markers and then collects every failed rule into script.Errors, each tied
        /// to its page and control, so several problems are reported together; returns true only
        /// when no error was added.
        /// </summary>
        private bool CheckForErrors(ScriptInfo script)
        {
            errorProvider.Clear();

            if (string.IsNullOrEmpty(pl.Name))
            {
                ScriptError error = new ScriptError(Global.GetString(typeof(UDFEditForm), "Missing Name"),
                                                    Global.GetString(typeof(UDFEditForm), "You must specify a function name"),
                                                    doePageGeneral,
                                                    objectNameControl.MissingNameExceptionPlace,null);

                errorProvider.SetError(objectNameControl.MissingNameExceptionPlace, error.Description);
                script.Errors.Add(error);
            }
            else
            {
                //If  UDF name already exist in database
                if (ActionType == EnumActionType.CreateLike && !pl.IsNameChanged() && !pl.IsOwnerChanged() && !pl.IsdbNameChanged())
                {
                    ScriptError error = new ScriptError(Global.GetString(typeof(UDFEditForm), "Invalid Name"),
                                                        Global.GetString(typeof(UDFEditForm), "This function already exists. Please specify a different function name."),
                                                        doePageGeneral,
                                                        objectNameControl.MissingNameExceptionPlace, null);

                    errorProvider.SetError(objectNameControl.MissingNameExceptionPlace, error.Description);
                    script.Errors.Add(error);
                }
            }

            if (!pl.IsBodyDefined())
            {
                ScriptError error = new ScriptError(Global.GetString(typeof(UDFEditForm), "Missing Body"),
                                                    Global.GetString(typeof(UDFEditForm), "You must specify a function body"),
                                                    doePageGeneral,
                                                    labelFunctionBody, null);

                errorProvider.SetError(labelFunctionBody, error.Description);
                script.Errors.Add(error);
            }
            
            // The break means at most one missing-parameter-name error is added, however many
            // parameters lack names.
            foreach (ParameterPropertiesOld param in pl.Parameters)
            {
                if (string.IsNullOrEmpty(param.Name))
                {
                    ScriptError error = new ScriptError(Global.GetString(typeof(UDFEditForm), "Missing Parameter Name"),
                                                        Global.GetString(typeof(UDFEditForm), "You must specify a parameter name"),
                                                        doePageGeneral,
                                                        gridOptions,
                                                        "Parameters");

                    errorProvider.SetError(gridOptions, error.Description);
                    script.Errors.Add(error);

                    break;
                }
            }

            if (pl.ReturnValue.IsTableValued)
            {
                bool hasKeyWithNoColumns = false;
                bool hasKeyWithWrongColumns = false;

                // Only multistatement table-valued functions must declare columns; an inline
                // table-valued function with zero columns passes this check.
                if (pl.ReturnValue.ColumnProperties.Count <= 0 && pl.ReturnValue.IsMultistatementTableValued)
				{
					var error = new ScriptError(Global.GetString(typeof(UDFEditForm), "Table Columns are not Specified"),
					                            Global.GetString(
					                                             typeof(UDFEditForm),
					                                             "You must specify table columns for a multistatement table-valued function"),
					                            doePageGeneral,
					                            gridOptions,
					                            "ColumnProperties");
					errorProvider.SetError(gridOptions, error.Description);
					script.Errors.Add(error);
				}

                // Stops at the first check constraint with an empty expression, so at most one
                // such error is reported.
                foreach (CheckConstraint propertiesCheckConstraint in pl.ReturnValue.CheckConstraints)
                {
                    if (string.IsNullOrEmpty(propertiesCheckConstraint.Expression))
                    {
                        ScriptError error = new ScriptError(Global.GetString(typeof(UDFEditForm), "One or More Checks with Empty Expression"),
                                                            Global.GetString(typeof(UDFEditForm), "You must specify expression in check constrints"),
                                                            doePageGeneral,
                                                            gridOptions,
                                                            "CheckConstraints");

                        errorProvider.SetError(gridOptions, error.Description);
                        script.Errors.Add(error);
                        break;
                    }
                }

                // The two flags gather results across all keys, so each kind of key problem yields
                // at most one error; the inner break ends only the current key's column scan, and
                // the outer loop goes on to the next key.
                foreach (KeyProperties key in pl.ReturnValue.Keys)
                {
                    if (key.KeyColumns.Count == 0)
                        hasKeyWithNoColumns = true;

                    foreach (KeyColumn keyColumn in key.KeyColumns)
                    {
                        // A key column that is no longer in ColumnProperties, for example one
                        // deleted after the key was defined, sets the wrong-columns flag.
                        if (!pl.ReturnValue.ColumnProperties.Contains(keyColumn.Column))
                        {
                            hasKeyWithWrongColumns = true;
                            break;
                        }
                    }
                }

                if (hasKeyWithNoColumns)
                {
                    ScriptError error = new ScriptError(Global.GetString(typeof(UDFEditForm), "One or More Keys with no Column Defined"),
                                                        Global.GetString(typeof(UDFEditForm), "You must specify at least one column in key"),
                                                        doePageGeneral,
                                                        gridOptions,
                                                        "Keys");

                    errorProvider.SetError(gridOptions, error.Description);
                    script.Errors.Add(error);
                }

                if (hasKeyWithWrongColumns)
                {
                    ScriptError error = new ScriptError(Global.GetString(typeof(UDFEditForm), "One or More Keys References Deleted Column"),
                                                        Global.GetString(typeof(UDFEditForm), "Key can reference only existing columns"),
                                                        doePageGeneral,
                                                        gridOptions,
                                                        "Keys");

                    errorProvider.SetError(gridOptions, error.Description);
                    script.Errors.Add(error);
                }
            }

            return script.Errors.Count == 0;
        }
        
        /// <summary>
        /// UpdateProperties runs first so validation and scripting see the current control values;
        /// on any error the script is returned with errors and no notification info.
        /// </summary>
        public override ScriptInfo GetScript()
        {
            UpdateProperties();

            ScriptInfo script = new ScriptInfo();
            if (!CheckForErrors(script))
            {
                return script;
            }

            ObjectActivity activity;
            UdfTrl trl;
            ScriptOptions scriptOptions = ScriptOptions.GetScriptOptionsForDOE(Connection);

            if (IsCreate || IsCreateLike)
            {
                // New functions get a Trl built from the entered database, owner and name, and the
                // extended properties page is retargeted to that identity so its script refers to
                // the new function.
                trl = UdfTrl.GetTrl(Connection, pl.DatabaseName, pl.Owner, pl.Name);
                activity = ObjectActivity.Create;

                var platforms = scriptOptions.SSPlatforms;
                if (!platforms.IsAzure)
                {
                    pageExtended.SetObjectInfo(ExtendedPropsObjectInfo.GetFunctionInfo(Connection.Version,
                                                                                       pl.DatabaseName,
                                                                                       pl.Owner,
                                                                                       pl.Name));
                }
            }
            else
            {
                // Altering reuses the form's existing Trl.
                activity = ObjectActivity.Alter;
                trl = Trl as UdfTrl;
            }

            var notificationInfo = new NotificationInfo(activity, trl);

            
            string udfScript = pl.GetScript(null,scriptOptions);
            // A non-empty Resource Governor script also adds an Alter notification for the
            // resource pool status, placed before the function's own notification in the list.
            if (IsResourceGovernorFunction && udfScript.Length > 0)
            {
                string resPoolTrlLocation = ResourcePoolStatusTrl.GetResourcePoolStatusTrlLocation(trl.Connection);
                ResourcePoolStatusTrl rpt = new ResourcePoolStatusTrl(resPoolTrlLocation, trl.Connection);
                //RG functions need to be function for Resource pool Notification event
                script.NotificationInfo.Add(new NotificationInfo(ObjectActivity.Alter, rpt)); 
            }

            // Comparing lengths before and after Append means a line break is added only if the
            // UDF script actually added text, so an empty script leaves no blank line ahead of the
            // extended properties script.
            int length = notificationInfo.Statement.Length;
            
            notificationInfo.Append(udfScript);
            if (notificationInfo.Statement.Length != length)
            {
                notificationInfo.Statement.AppendLine();
            }

            var platforms1 = scriptOptions.SSPlatforms;
            if (!platforms1.IsAzure)
            {
                // Off Azure, the extended properties script follows the function script in the
                // same notification statement.
                notificationInfo.Statement.Append(pageExtended.GenerateScript());
            }

            script.NotificationInfo.Add(notificationInfo);

            return script;
        }

        /// <summary>
        /// Copies the current database, schema, object name and body text from the controls into
        /// pl; GetScript and the database-change handler both depend on it to refresh pl.
        /// </summary>
        private void UpdateProperties()
        {
            pl.DatabaseName = objectNameControl.DatabaseName;
            pl.Owner = objectNameControl.SchemaName;
            pl.Name = objectNameControl.ObjectName;
            pl.Body = editor.Editor.Text;
        }

        /// <summary>
        /// Points the body editor at the form's connection and pl's database, so pl.DatabaseName
        /// should be current before this call.
        /// </summary>
        private void SetOptionsEditor()
        {
            this.editor.Connection = this.Connection;
            this.editor.SelectedDatabase = pl.DatabaseName;
        }

        /// <summary>
        /// UDFSqlObject
        /// </summary>
        private UDFSqlObject SqlObject
        {
            // Created lazily on first read from the Trl location and action type; the setter
            // replaces it, and the form's Dispose unsubscribes and disposes whatever instance is
            // held.
            get
            {
                if (_udfSqlObject == null)
                {
                    _udfSqlObject = new UDFSqlObject(Trl.Location, ActionType);
                }
                return _udfSqlObject;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set { _udfSqlObject = value; }
        }
        #endregion Methods
    }
}
