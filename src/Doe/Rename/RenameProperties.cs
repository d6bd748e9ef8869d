/*
 * Builds the T-SQL that renames or moves a database object chosen by a tree location, and reports
 * when the data for that script is ready. The constructor fixes the object kind from the
 * location's parser. Initialize fills the old (and for some kinds the new) database, owner and
 * name from parser parts. It then either raises LoadDone at once or starts an asynchronous load of
 * a view or CLR trigger object and raises LoadDone from that load's callback. Callers set the New*
 * properties and call GetScript, which picks a statement shape per kind; it uses the loaded object
 * for views and CLR triggers, and GetOwnerChangeScript when the owner differs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Alerts;
using Quest.Toad.SqlServer.Trl.Alerts;
using Quest.Toad.SqlServer.Trl.Views;
using System.Text;
using Quest.Toad.SqlServer.Trl.DatabaseTriggers;
using Quest.Toad.SqlServer.Doe.ServerTriggers;
using Quest.Toad.SqlServer.Trl.ServerTriggers;
using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Doe.Views;
using Quest.Toad.Doe;
using Quest.Toad.Notification;
using Quest.Toad.Util;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Torritix.Common.Attributes;
using Quest.Toad.SqlServer.Trl.Indexes;

namespace Quest.Toad.SqlServer.Doe.Rename {
    /// <summary>
    /// Holds one rename request: the identity parts of the object before and after the rename, plus
    /// any loaded object the script needs. GetScript reads state that Initialize sets, so
    /// Initialize must run first.
    /// </summary>
    public sealed class RenameProperties {
        #region Member Variables        

        /// <summary>
        /// _trl
        /// </summary>
        private ITrl _trl;

        /// <summary>
        /// Parser type string of the location, set in the constructor; the trigger branches of
        /// GetScript compare the live parser type instead of this field.
        /// </summary>
        private string _trlType = String.Empty;
        /// <summary>
        /// Object kind derived from the parser type; it selects the branch taken in Initialize and
        /// GetScript.
        /// </summary>
        private Quest.Toad.Db.ToadObjectType _objectType;
        /// <summary>
        /// When false, both owner getters return an empty string whatever the stored owner is, so
        /// owner-less kinds never count as an owner change in GetScript's first equality test.
        /// </summary>
        private bool _ownerCanBeForThatObject = true;
        /// <summary>
        /// _oldTableOrView
        /// </summary>
        private string _oldTableOrView = String.Empty;
        /// <summary>
        /// _oldNameDatabase
        /// </summary>
        private string _oldNameDatabase = String.Empty;
        /// <summary>
        /// _oldOwnerObject
        /// </summary>
        private string _oldOwnerObject = String.Empty;
        /// <summary>
        /// _oldNameObject
        /// </summary>
        private string _oldNameObject = String.Empty;

        /// <summary>
        /// _newNameDatabase
        /// </summary>
        private string _newNameDatabase = String.Empty;
        /// <summary>
        /// _newOwnerObject
        /// </summary>
        private string _newOwnerObject = String.Empty;
        /// <summary>
        /// _newNameObject
        /// </summary>
        private string _newNameObject = String.Empty;

        /// <summary>
        /// Loaded helper for kinds whose script needs more than names: a ViewSqlObject for views or
        /// a ServerTriggerCLRProperties for CLR triggers, otherwise null. GetScript casts it
        /// without a null check, so those paths need Initialize and its load to have finished.
        /// </summary>
        private object _baseSqlObject;

        #endregion

        #region Constructor        

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trl"></param>
        public RenameProperties(ITrl trl) {
            // Keeps the location; Initialize and GetScript read its parser and connection again.
            this._trl = trl;
            this._trlType = trl.Parser.Type;
            // Maps the parser type string to the object kind once; changing TrlType later through
            // its setter does not recompute ObjectType.
            this._objectType = Quest.Toad.SqlServer.Common.Utils.TrlTypeNameToToadObjectType(this._trlType);
        }

        #endregion

        #region Public Methods        

        /// <summary>
        /// Initialize
        /// </summary>
        public void Initialize() {
            // Each case fills the Old* parts from fixed parser slots. Most kinds raise LoadDone
            // synchronously before Initialize returns, so handlers must be attached before calling
            // it.
            switch (_objectType) {
                // User data types start with New* equal to Old*, so GetScript returns an empty
                // string until a caller changes the name or owner.
                case ToadObjectType.DataType:
                    NewNameDatabase =
                    OldNameDatabase = _trl.Parser.Schema;
                    NewOwnerObject =
                    OldOwnerObject = _trl.Parser.Extra[1];
                    NewNameObject =
                    OldNameObject = _trl.Parser.DatabaseObject;
                    this.OnProperties_LoadDone(this, new RoutedEventArgs());
                    break;

                // For these kinds only Old* is filled and New* keep their empty defaults, so the
                // caller must supply every New* part, owner included, before GetScript compares
                // them. Extra[3] holds the parent table or view.
                case ToadObjectType.IndexClustered:
                case ToadObjectType.SynonymPrivate:
                    OldNameDatabase = _trl.Parser.Schema;
                    OldOwnerObject = _trl.Parser.Extra[1];                    
                    OldTableOrView = _trl.Parser.Extra[3];
                    OldNameObject = _trl.Parser.DatabaseObject;
                    this.OnProperties_LoadDone(this, new RoutedEventArgs());
                    break;

                // Unique indexes take the parent table from Extra[2] rather than Extra[3].
                case ToadObjectType.IndexUnique:
                    OldNameDatabase = _trl.Parser.Schema;
                    OldOwnerObject = _trl.Parser.Extra[1];
                    OldTableOrView = _trl.Parser.Extra[2];
                    OldNameObject = _trl.Parser.DatabaseObject;
                    this.OnProperties_LoadDone(this, new RoutedEventArgs());
                    break;

                // Cluster parts come from the same slots as clustered indexes; GetScript renames
                // this kind with sp_rename type COLUMN against owner.table.name.
                case ToadObjectType.Cluster:
                    OldNameDatabase = _trl.Parser.Schema;
                    OldOwnerObject = _trl.Parser.Extra[1];
                    OldTableOrView = _trl.Parser.Extra[3];
                    OldNameObject = _trl.Parser.DatabaseObject;
                    this.OnProperties_LoadDone(this, new RoutedEventArgs());
                    break;


                // For views the renamed item is a column: OldTableOrView names the view, whose
                // properties and columns are loaded asynchronously so GetScript can rewrite a
                // column alias. LoadDone is raised only when that load completes.
                case ToadObjectType.View:
                    OldNameDatabase = _trl.Parser.Schema;
                    OldOwnerObject = _trl.Parser.Extra[1];
                    OldTableOrView = _trl.Parser.Extra[3];
                    OldNameObject = _trl.Parser.DatabaseObject;
                    Quest.Toad.SqlServer.Trl.Views.ViewTrl basicConstraintTrl = ViewTrl.GetViewTrl(this.Trl.Connection, this._oldNameDatabase, this._oldOwnerObject, this._oldTableOrView);
                    ViewSqlObject view = new ViewSqlObject(basicConstraintTrl.Location, EnumActionType.Alter);
                    this._baseSqlObject = view;
                    // The handler is attached before StartLoadTrls so that a load finishing during
                    // the call still reaches OnProperties_LoadDone.
                    view.LoadDone += new RoutedEventHandler(this.OnProperties_LoadDone);
                    view.StartLoadTrls(ViewSqlObject.EnumTrls.ViewProperties | ViewSqlObject.EnumTrls.ViewColumns, this.Trl.Connection, true);
                    break;

                // Schedules have no database or owner; the name comes from Extra[1], while
                // GetScript uses Parser.Schema as the schedule id.
                case ToadObjectType.SqlAgentSchedule:
                    NewNameDatabase =
                    OldNameDatabase = String.Empty;
                    NewOwnerObject =
                    OldOwnerObject = String.Empty;
                    this._ownerCanBeForThatObject = false;
                    NewNameObject =
                    OldNameObject = this._trl.Parser.Extra[1];
                    this.OnProperties_LoadDone(this, new RoutedEventArgs());
                    break;

                // Jobs take their name from DatabaseObject; GetScript passes Parser.Schema as the
                // job id to sp_update_job.
                case ToadObjectType.Job:
                    NewNameDatabase =
                    OldNameDatabase = String.Empty;
                    NewOwnerObject =
                    OldOwnerObject = String.Empty;
                    this._ownerCanBeForThatObject = false;
                    NewNameObject =
                    OldNameObject = _trl.Parser.DatabaseObject;
                    this.OnProperties_LoadDone(this, new RoutedEventArgs());
                    break;

                // Server-level kinds: the name sits in Parser.Schema and there is no database or
                // owner part.
                case ToadObjectType.Alert:
                case ToadObjectType.Operator:
                case ToadObjectType.Database:
                case ToadObjectType.Login:
                    NewNameDatabase =
                    OldNameDatabase = String.Empty;
                    NewOwnerObject =
                    OldOwnerObject = String.Empty;
                    this._ownerCanBeForThatObject = false;
                    NewNameObject =
                    OldNameObject = _trl.Parser.Schema;
                    this.OnProperties_LoadDone(this, new RoutedEventArgs());
                    break;

                // Users and roles belong to a database (Parser.Schema) but have no owner part, so
                // the flag blanks both owner getters.
                case ToadObjectType.User:
                case ToadObjectType.Role:
                    NewNameDatabase =
                    OldNameDatabase = _trl.Parser.Schema;
                    NewOwnerObject =
                    OldOwnerObject = String.Empty;
                    this._ownerCanBeForThatObject = false;
                    NewNameObject =
                    OldNameObject = _trl.Parser.DatabaseObject;
                    this.OnProperties_LoadDone(this, new RoutedEventArgs());
                    break;

                // The trigger's properties are read to learn whether it is a CLR trigger. Only
                // then is a full properties object loaded, because GetScript drops and recreates a
                // CLR trigger instead of altering it. A non-CLR trigger signals completion at
                // once.
                case ToadObjectType.AssemblyDatabaseTrigger:
                    NewNameDatabase =
                    OldNameDatabase = _trl.Parser.Schema;
                    NewOwnerObject =
                    OldOwnerObject = String.Empty;
                    this._ownerCanBeForThatObject = false;
                    NewNameObject =
                    OldNameObject = _trl.Parser.DatabaseObject;
                    // The properties location is the trigger location with /PROPERTIES appended.
                    DatabaseTriggerPropertiesTrl trl = new DatabaseTriggerPropertiesTrl(_trl + "/PROPERTIES", _trl.Connection);
                    if (trl.IsCLRType) {
                        // The constructor's last argument is true here and false in the server
                        // trigger case below; the trls loaded are the database trigger properties
                        // and events.
                        ServerTriggerCLRProperties propertiesDoe = new ServerTriggerCLRProperties(_trl.Location, EnumActionType.CreateLike, _trl.Connection, true, true);
                        propertiesDoe.LoadDone += new RoutedEventHandler(OnProperties_LoadDone);
                        propertiesDoe.StartLoadTrls(ServerTriggerCLRProperties.EnumTrls.DatabaseTriggerProperties | ServerTriggerCLRProperties.EnumTrls.DatabaseTriggerEvents, _trl.Connection, true);
                        _baseSqlObject = propertiesDoe;
                    }
                    else {
                        this.OnProperties_LoadDone(this, new RoutedEventArgs());
                    }
                    break;

                // Server triggers are server-scoped: no database or owner, and the name comes from
                // Parser.Schema.
                case ToadObjectType.AssemblyServerTrigger:
                    NewNameDatabase =
                    OldNameDatabase = String.Empty;
                    NewOwnerObject =
                    OldOwnerObject = String.Empty;
                    this._ownerCanBeForThatObject = false;
                    NewNameObject =
                    OldNameObject = _trl.Parser.Schema;
                    ServerTriggerPropertiesTrl serverTriggerPropertiesTrl = new ServerTriggerPropertiesTrl(_trl + "/PROPERTIES", _trl.Connection);
                    if (serverTriggerPropertiesTrl.IsCLRType) {
                        ServerTriggerCLRProperties propertiesDoe = new ServerTriggerCLRProperties(_trl.Location, EnumActionType.CreateLike, _trl.Connection, true, false);
                        propertiesDoe.LoadDone += new RoutedEventHandler(OnProperties_LoadDone);
                        propertiesDoe.StartLoadTrls(ServerTriggerCLRProperties.EnumTrls.ServerTriggerProperties | ServerTriggerCLRProperties.EnumTrls.ServerTriggerEvents, _trl.Connection, true);
                        _baseSqlObject = propertiesDoe;
                    }
                    else {
                        this.OnProperties_LoadDone(this, new RoutedEventArgs());
                    }
                    break;

                // Any other kind copies schema, owner (Extra[1]) and name into both Old* and New*,
                // so an unchanged request yields an empty script.
                default:                
                    OldNameDatabase = 
                    NewNameDatabase = _trl.Parser.Schema;
                    OldOwnerObject =
                    NewOwnerObject = _trl.Parser.Extra[1];
                    OldNameObject =
                    NewNameObject= _trl.Parser.DatabaseObject;                    
                    this.OnProperties_LoadDone(this, new RoutedEventArgs());                    
                    break;
            }
        }

        #endregion

        #region Public Properties        

        /// <summary>
        /// Trl
        /// </summary>
        public ITrl Trl { get { return this._trl; } }        
        #endregion

        #region Public Events

        /// <summary>
        /// LoadDone
        /// </summary>
        public event EventHandler LoadDone;

        #endregion

        #region Public properties
        /// <summary>
        /// OldNameDatabase
        /// </summary>
        public string OldNameDatabase { get { return this._oldNameDatabase; } set { this._oldNameDatabase = value; } }
        /// <summary>
        /// OldNameOwner
        /// </summary>
        public string OldOwnerObject { 
            // Returns empty for owner-less kinds even when the field holds a value; the generic
            // branch of GetScript compares the raw fields, not this getter.
            get {
                if (!_ownerCanBeForThatObject)
                    return string.Empty;
                else
                return this._oldOwnerObject; } set { this._oldOwnerObject = value; } }
        /// <summary>
        /// OldTableOrView
        /// </summary>
        public string OldTableOrView { get { return this._oldTableOrView; } set { this._oldTableOrView = value; } }
        /// <summary>
        /// OldNameObject
        /// </summary>
        public string OldNameObject { get { return this._oldNameObject; } set { this._oldNameObject = value; } }
        /// <summary>
        /// NewNameDatabase
        /// </summary>
        public string NewNameDatabase { get { return this._newNameDatabase; } set { this._newNameDatabase = value; } }

        /// <summary>
        /// NewNameOwner
        /// </summary>
        public string NewOwnerObject { 
            // Mirrors OldOwnerObject: empty whenever the kind has no owner.
            get {
                if (!_ownerCanBeForThatObject)
                    return string.Empty;
                else
                return this._newOwnerObject; } set { this._newOwnerObject = value; } }

        /// <summary>
        /// NewNameObject
        /// </summary>
        public string NewNameObject { get { return this._newNameObject; } set { this._newNameObject = value; } }
        /// <summary>
        /// TrlType
        /// </summary>
        public string TrlType { get { return this._trlType; } set { this._trlType = value; } }
        /// <summary>
        /// ObjectType
        /// </summary>
        public ToadObjectType ObjectType { get { return this._objectType; } set { this._objectType = value; } }
        #endregion

        #region Private Methods        
        /// <summary>
        /// Overload without drop options; for databases this skips the connection-closing and
        /// options block.
        /// </summary>
        public string GetScript() {
            return GetScript(null);
        }

        /// <summary>
        /// Returns an empty string when neither name nor owner changed; owners are compared through
        /// the getters, so owner-less kinds compare the name only. Otherwise each branch returns
        /// its own complete script, ending batches with the configured batch separator.
        /// </summary>
        public string GetScript(BaseGlobalizedObject dropOptions) {
            StringBuilder sb = new StringBuilder();
            bool nameChangedToOwner = false;
            if (OldNameObject == NewNameObject && OldOwnerObject == NewOwnerObject) return string.Empty;

            // The trigger branches test the live parser type string, not _objectType.
            if (_trl.Parser.Type == "SERVER-TRIGGER") {
                ServerTriggerPropertiesTrl sqlTrl = new ServerTriggerPropertiesTrl(_trl + "/PROPERTIES", _trl.Connection);
                // For a CLR server trigger the script switches to master, drops the trigger under
                // its old name and recreates it from the loaded properties under the new name. The
                // cast relies on Initialize having loaded that object.
                if (sqlTrl.IsCLRType) {
                    ServerTriggerCLRProperties propertiesDoe = (ServerTriggerCLRProperties)_baseSqlObject;
                    DBObjectIDStruct objectID = propertiesDoe.ServerTriggerCLRPropertiesDataTarget.ObjectID;
                    // The new name is written into the loaded object's ID and assigned back before
                    // scripting, so the create statement carries it.
                    objectID.ObjectName = NewNameObject;
                    propertiesDoe.ServerTriggerCLRPropertiesDataTarget.ObjectID = objectID;
                    sb.AppendFormat("USE {0};\n", DoeUtils.EncloseInSquareBrackets("master"));
                    sb.Append(SqlServerSettings.Instance.BatchSeparator);
                    sb.AppendLine();
                    sb.Append(((ITrlDrop)_trl).GetDropSql(null));
                    ScriptOptions scriptOptions = new ScriptOptions();
                    ScriptUtils.AppendGo(sb, scriptOptions).AppendLine().AppendLine();
                    // USE has already been written at the top, so the recreate part must not emit
                    // its own.
                    scriptOptions.UseStatementEnabled = false;
                    propertiesDoe.GetScript(sb, scriptOptions, null);
                    return sb.ToString();
                }
                // Non-CLR triggers are renamed through an Alter properties object whose trigger
                // name is set to the new one.
                ServerTriggerProperties properties = new ServerTriggerProperties(this._trl, EnumActionType.Alter);
                properties.TriggerName = this._newNameObject;
                return properties.GetScript();
            }
            else if (_trl.Parser.Type == "DATABASE-TRIGGER") {
                DatabaseTriggerPropertiesTrl sqlTrl = new DatabaseTriggerPropertiesTrl(_trl + "/PROPERTIES", _trl.Connection);
                if (sqlTrl.IsCLRType) {
                    ServerTriggerCLRProperties propertiesDoe = (ServerTriggerCLRProperties)_baseSqlObject;
                    DBObjectIDStruct objectID = propertiesDoe.ServerTriggerCLRPropertiesDataTarget.ObjectID;
                    objectID.ObjectName = NewNameObject;
                    propertiesDoe.ServerTriggerCLRPropertiesDataTarget.ObjectID = objectID;
                    // Database CLR triggers first switch to the old database, except on Azure
                    // connections, where no USE is written.
                    if (!Quest.Toad.SqlServer.Common.Utils.IsAzure(_trl.Connection)) {
                        sb.AppendFormat("USE {0};\n", DoeUtils.EncloseInSquareBrackets(_oldNameDatabase));
                        sb.Append(SqlServerSettings.Instance.BatchSeparator);
                        sb.AppendLine();
                    }
                    sb.Append(((ITrlDrop)_trl).GetDropSql(null));
                    ScriptOptions scriptOptions = new ScriptOptions();
                    ScriptUtils.AppendGo(sb, scriptOptions).AppendLine().AppendLine();
                    scriptOptions.UseStatementEnabled = false;
                    propertiesDoe.GetScript(sb, scriptOptions, null);
                    return sb.ToString();
                }
                ServerTriggerProperties properties = new ServerTriggerProperties(this._trl, EnumActionType.Alter);
                properties.TriggerName = this._newNameObject;
                return properties.GetScript();
            }
            else if (ObjectType == ToadObjectType.View) {
                // Requires the view loaded by Initialize.
                ViewSqlObject view = (ViewSqlObject)_baseSqlObject;
                NotificationInfo notify = new Quest.Toad.Doe.NotificationInfo(ObjectActivity.ScriptObject, view.PropertiesTarget.Trl);
                ScriptOptions scriptOptions = ScriptOptions.GetScriptOptionsForDOE(this.Trl.Connection);
                string aliasName;
                // Finds the first column whose effective name (alias if set, else column name)
                // equals the old name and sets its alias to the new name. Example: column Qty with
                // alias Amount matches old name Amount. If no column matches, the view is scripted
                // unchanged.
                foreach (ViewColumnProperties column in view.PropertiesTarget.Columns) {
                    aliasName = string.IsNullOrEmpty(column.AliasName) ? column.ColumnName : column.AliasName;
                    if (aliasName == _oldNameObject) {
                        column.AliasName = _newNameObject;
                        break;
                    }
                }
                // The whole view is scripted as an alter, so the rename takes effect by redefining
                // the view.
                view.GetScript(notify.Statement, scriptOptions, null);
                return notify.Statement.ToString();
            }
            else if (this._objectType == ToadObjectType.Job) {
                // The job is addressed by the id taken from Parser.Schema rather than by its name.
                sb.AppendLine("DECLARE @id uniqueidentifier;");
                sb.AppendFormat("SET @id = {0}", DoeUtils.EncloseInScriptStringWithoutN(this._trl.Parser.Schema)); sb.AppendLine();
                sb.AppendFormat("EXEC msdb.dbo.sp_update_job @job_id = @id, @new_name = {0};", DoeUtils.EncloseInScriptString(this._newNameObject)); sb.AppendLine();
                sb.Append(SqlServerSettings.Instance.BatchSeparator); sb.AppendLine();
                return sb.ToString();
            }
            else if (this._objectType == ToadObjectType.Alert) {
                sb.AppendFormat("EXEC msdb.dbo.sp_update_alert @name={0}, @new_name={1};\n", DoeUtils.EncloseInScriptString(this._oldNameObject), DoeUtils.EncloseInScriptString(this._newNameObject));
                sb.Append(SqlServerSettings.Instance.BatchSeparator); sb.AppendLine();
                return sb.ToString();
            }
            else if (this._objectType == ToadObjectType.Operator) {
                sb.AppendFormat("EXEC msdb.dbo.sp_update_operator @name={0}, @new_name={1};\n", DoeUtils.EncloseInScriptString(this._oldNameObject), DoeUtils.EncloseInScriptString(this._newNameObject));
                sb.Append(SqlServerSettings.Instance.BatchSeparator); sb.AppendLine();
                return sb.ToString();
            }
            else if (this._objectType == ToadObjectType.SqlAgentSchedule) {
                // The schedule id is inserted without quoting, so it must already be a valid
                // literal.
                sb.AppendFormat("EXEC msdb.dbo.sp_update_schedule @schedule_id={0}, @new_name={1};\n", this._trl.Parser.Schema, DoeUtils.EncloseInScriptString(this._newNameObject));
                sb.Append(SqlServerSettings.Instance.BatchSeparator); sb.AppendLine();
                return sb.ToString();
            }
            else if (this._objectType == ToadObjectType.Login) {
                // Logins are renamed in place; both names are bracket-quoted.
                sb.AppendFormat("ALTER LOGIN {0} WITH NAME = {1};\n", DoeUtils.EncloseInSquareBrackets(this._oldNameObject), DoeUtils.EncloseInSquareBrackets(this._newNameObject));
                sb.Append(SqlServerSettings.Instance.BatchSeparator); sb.AppendLine();
                return sb.ToString();
            }
            else if (this._objectType == ToadObjectType.Database) {
                // Database renames expect a DatabaseTrl location and, when given,
                // DatabaseDropOptions; a null dropOptions skips the options block entirely.
                DatabaseTrl tr = (DatabaseTrl)_trl;
                DatabaseDropOptions dropOptionsDB = (DatabaseDropOptions)dropOptions;
                IConnection conn = this._trl.Connection;
                SSSqlPlatforms platform = new SSSqlPlatforms(conn);
                DatabaseUserAccess? oldUserAccess = null;
                if (dropOptionsDB != null) {
                    // When connections are to be closed, the current access mode is saved so it
                    // can be restored after the rename; single-user mode is not saved, so it is
                    // not restored.
                    if (dropOptionsDB.CloseConnections) {
                        oldUserAccess = tr.AccessMode;
                        if (oldUserAccess.Value == DatabaseUserAccess.Single)//SET MULTI_USER is ignored in  SINGLE_USE because only a single connection is permitted to use the database.
                            oldUserAccess = null;
                    }
                    // The length is recorded so that a line break is added only if the options
                    // helper actually wrote something.
                    int lenOld = sb.Length;
                    ScriptUtils.GetScriptDropOrRenameOptions(sb, new DBObjectIDStruct(_oldNameObject, ToadObjectType.Database), conn, dropOptions);
                    if (sb.Length != lenOld) {
                        sb.AppendLine();
                    }
                }
                // SQL Server 2005 and later use ALTER DATABASE ... MODIFY NAME; older servers use
                // sp_renamedb. Example: old Sales, new Sales2 gives ALTER DATABASE [Sales] MODIFY
                // NAME = [Sales2].
                if (platform.Is2005OrLater) {
                    // rename database
                    sb.AppendBlank(ConstStrings.SqlKeyWord_ALTER_DATABASE).AppendBlank(DoeUtils.EncloseInSquareBrackets(this._oldNameObject));
                    sb.AppendBlank("MODIFY NAME =").Append(DoeUtils.EncloseInSquareBrackets(this._newNameObject));
                }
                else
                // rename database
                    sb.AppendFormat("EXEC sp_renamedb {0}, {1}", DoeUtils.EncloseInScriptString(this._oldNameObject), DoeUtils.EncloseInScriptString(this._newNameObject));
                // The terminator and GO follow the drop options' script options, or defaults when
                // none are given.
                ScriptUtils.AppendSemicolumnAndGo(sb, dropOptionsDB != null ? dropOptionsDB.ScriptOptions : new ScriptOptions());
                // The saved access mode is set on the database under its new name, since the old
                // name no longer exists once the rename has run.
                if (oldUserAccess != null) {
                    ScriptUtils.GenerateSetrDatabaseOptionAndGo(sb.AppendLine(),
                        this._newNameObject,
                    oldUserAccess.Value.GetScriptString(), dropOptionsDB.ScriptOptions);
                }
                return sb.ToString();
            }
            else {
                // All remaining kinds run inside the old database, except on Azure connections.
                if (!Quest.Toad.SqlServer.Common.Utils.IsAzure(_trl.Connection)) {
                    sb.AppendFormat("USE {0};\n", DoeUtils.EncloseInSquareBrackets(this._oldNameDatabase));
                    sb.Append(SqlServerSettings.Instance.BatchSeparator); sb.AppendLine();
                }
                // User and role names are bracketed here by hand, doubling any closing bracket, so
                // a name a]b becomes [a]]b].
                if (this._objectType == ToadObjectType.User) {
                    sb.AppendFormat("ALTER USER [{0}] WITH NAME = [{1}];", this._trl.Parser.DatabaseObject.Replace("]", "]]"), this._newNameObject.Replace("]", "]]"));
                    sb.AppendLine();
                    sb.Append(SqlServerSettings.Instance.BatchSeparator); sb.AppendLine();
                    return sb.ToString();
                }
                else if (this._objectType == ToadObjectType.Role) {
                    string roleType = string.Empty;
                    // Role properties are read to tell application roles apart, since those need
                    // ALTER APPLICATION ROLE.
                    RolePropertiesTrl roletrl = new RolePropertiesTrl(_trl.Location + "/PROPERTIES", _trl.Connection);
                    if (roletrl.RoleType == EnumRoleType.ApplicationRole) {
                        roleType = "APPLICATION ";
                    }
                    sb.AppendFormat("ALTER {0} ROLE [{1}] WITH NAME = [{2}];", roleType, this._trl.Parser.DatabaseObject.Replace("]", "]]"), this._newNameObject.Replace("]", "]]"));
                    sb.AppendLine();
                    sb.Append(SqlServerSettings.Instance.BatchSeparator); sb.AppendLine();
                    return sb.ToString();
                }
                else {
                    // The owner move is scripted first; the raw fields are compared here, not the
                    // getters.
                    if (string.Compare(_oldOwnerObject, _newOwnerObject) != 0) {
                        nameChangedToOwner = true;
                        sb.Append(this.GetOwnerChangeScript());
                    }

                    // The owner move already precedes this in the script, so sp_rename addresses
                    // the object by its new owner. Example: dbo.T1 to sales.T2 gives ALTER SCHEMA
                    // [sales] TRANSFER [dbo].[T1], then sp_rename on [sales].[T1] with new name
                    // [T2].
                    if (string.Compare(_oldNameObject, _newNameObject) != 0) {
                        string type = string.Empty;
                        string oldName = string.Empty;
                        if (this.ObjectType == Quest.Toad.Db.ToadObjectType.DataType) {
                            type = "USERDATATYPE";
                            oldName = DoeUtils.EncloseInScriptString(
                                string.Format("{0}.{1}",
                                DoeUtils.EncloseInSquareBrackets(nameChangedToOwner ? _newOwnerObject : _oldOwnerObject),
                                DoeUtils.EncloseInSquareBrackets(_oldNameObject)));
                        }
                        else if (this.ObjectType == Quest.Toad.Db.ToadObjectType.IndexUnique) {
                            // Unique indexes are named owner.table.index with type INDEX;
                            // GetOwnerChangeScript writes nothing for them, so the old owner is
                            // used.
                            type = "INDEX";
                            oldName = DoeUtils.EncloseInScriptString(
                                string.Format("{0}.{1}.{2}", DoeUtils.EncloseInSquareBrackets(this._oldOwnerObject),
                                DoeUtils.EncloseInSquareBrackets(this._oldTableOrView),
                                DoeUtils.EncloseInSquareBrackets(this._oldNameObject)));
                        }
                        else if (this.ObjectType == Quest.Toad.Db.ToadObjectType.SynonymPrivate) {
                            // Synonyms get no owner move either, so the old owner is used.
                            type = "OBJECT";
                            oldName = DoeUtils.EncloseInScriptString(
                                string.Format("{0}.{1}", DoeUtils.EncloseInSquareBrackets(this._oldOwnerObject),// Synonum is part of that owner
                                DoeUtils.EncloseInSquareBrackets(this._oldNameObject)));
                        }
                        else if (this.ObjectType == ToadObjectType.Cluster) {
                            // The Cluster kind is renamed as a column of OldTableOrView.
                            type = "COLUMN";
                            oldName = DoeUtils.EncloseInScriptString(
                                string.Format("{0}.{1}.{2}", DoeUtils.EncloseInSquareBrackets(this._oldOwnerObject),
                                DoeUtils.EncloseInSquareBrackets(this._oldTableOrView),
                                DoeUtils.EncloseInSquareBrackets(this._oldNameObject)));
                        }
                        else {
                            // Every other kind, clustered indexes included, uses type OBJECT with
                            // owner.name.
                            type = "OBJECT";
                            oldName = DoeUtils.EncloseInScriptString(
                                string.Format("{0}.{1}",
                                DoeUtils.EncloseInSquareBrackets(nameChangedToOwner ? _newOwnerObject : _oldOwnerObject),
                                DoeUtils.EncloseInSquareBrackets(_oldNameObject)));
                        }
                        if (string.Compare(_oldNameObject, _newNameObject) != 0) {
                            // On Azure sp_rename is called unqualified; elsewhere it is prefixed
                            // with whatever ScriptUtils.SysOrDbo returns for this location.
                            if (Quest.Toad.SqlServer.Common.Utils.IsAzure(_trl.Connection)) {
                                sb.AppendFormat("EXEC sp_rename @objname = {0}, @newname = {1}, @objtype = N'{2}';", oldName, DoeUtils.EncloseInSquareBrackets(this._newNameObject), type);
                            }
                            else {
                                sb.AppendFormat("EXEC {0}.sp_rename @objname = {1}, @newname = {2}, @objtype = N'{3}';", ScriptUtils.SysOrDbo(_trl), oldName, DoeUtils.EncloseInSquareBrackets(this._newNameObject), type);
                            }
                            sb.AppendLine();
                            sb.Append(SqlServerSettings.Instance.BatchSeparator);
                            sb.AppendLine();
                        }
                    }
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Builds one owner-transfer statement followed by a terminator and the batch separator; it
        /// returns empty for unique indexes and synonyms, whose owner is not moved.
        /// </summary>
        private string GetOwnerChangeScript() {
            if (this.ObjectType == Quest.Toad.Db.ToadObjectType.IndexUnique || this.ObjectType == Quest.Toad.Db.ToadObjectType.SynonymPrivate)
                return string.Empty;
            StringBuilder sb = new StringBuilder();

            // Databases change owner through sp_changedbowner, with the new owner passed as the
            // login.
            if (this._objectType == ToadObjectType.Database) {
                sb.AppendFormat("EXEC sp_changedbowner @loginame = {0}, @map = false;", DoeUtils.EncloseInScriptString(this._newOwnerObject)); sb.AppendLine(";");
                sb.Append(SqlServerSettings.Instance.BatchSeparator); sb.AppendLine();
            }
            else if (this._trl.Connection.Version.Major >= 9) {
                // The kind is derived again from the location; data types need the TYPE:: class
                // prefix in TRANSFER.
                ToadObjectType objType = Quest.Toad.SqlServer.Common.Utils.TrlTypeNameToToadObjectType(this._trl);
                if (objType == ToadObjectType.DataType) {
                    sb.AppendFormat("ALTER SCHEMA {0} TRANSFER TYPE::{1}", DoeUtils.EncloseInSquareBrackets(this._newOwnerObject), string.Format("{0}.{1}", DoeUtils.EncloseInSquareBrackets(this._oldOwnerObject), DoeUtils.EncloseInSquareBrackets(this._oldNameObject)));
                }
                else {
                    sb.AppendFormat("ALTER SCHEMA {0} TRANSFER {1}", DoeUtils.EncloseInSquareBrackets(this._newOwnerObject), string.Format("{0}.{1}", DoeUtils.EncloseInSquareBrackets(this._oldOwnerObject), DoeUtils.EncloseInSquareBrackets(this._oldNameObject)));
                }
            }
            else {
                sb.AppendFormat("EXEC sp_changeobjectowner @objname = {0}, @newowner = {1}", DoeUtils.EncloseInScriptString(string.Format("{0}.{1}", DoeUtils.EncloseInSquareBrackets(this._oldOwnerObject), DoeUtils.EncloseInSquareBrackets(this._oldNameObject))), DoeUtils.EncloseInScriptString(this._newOwnerObject));
            }
            // The terminator and batch separator are appended after whichever branch ran.
            sb.AppendLine(";");
            sb.Append(SqlServerSettings.Instance.BatchSeparator); sb.AppendLine();

            return sb.ToString();
        }
        #endregion

        #region Events

        /// <summary>
        /// Shared completion handler. Synchronous cases call it directly with this as sender;
        /// loaded objects call it when their load ends. When the sender is a
        /// BaseSqlObject&lt;BaseSqlObjectProperties&gt;, the handler detaches from it so a later
        /// load on that object does not signal again. LoadDone is then raised with empty arguments.
        /// </summary>
        void OnProperties_LoadDone(object sender, RoutedEventArgs e) {
            BaseSqlObject<BaseSqlObjectProperties> ctl = sender as BaseSqlObject<BaseSqlObjectProperties>;
            if (ctl != null) {
                ctl.LoadDone -= this.OnProperties_LoadDone;
            }
            // With no subscribers the notification is dropped.
            if (LoadDone != null)
                LoadDone(this, EventArgs.Empty);
        }

        #endregion
    }
}
