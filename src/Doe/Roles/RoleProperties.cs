/*
 * Holds the editable state of one database role for a property grid and turns it into a T-SQL
 * create or alter script. The constructor reads the role's current settings, owned schemas and
 * members through Trl objects. The Database setter rebuilds the owner choices, schema list and
 * member list for the chosen database. Grid edits go through property setters that raise a
 * properties-updated notification, while CalculateEditable and CalculateVisible decide which
 * fields the grid offers from the role type, action and server version. GetScript compares current
 * values with the recorded originals to emit only the needed statements, and a constructor
 * overload taking a password builds a password-only script.
 */
namespace Quest.Toad.SqlServer.Doe.Roles
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing.Design;
    using System.Text;
    using System.Windows;
    using Quest.Toad.Db;
    using Quest.Toad.GlobalizedProperties;
    using Quest.Toad.Notification;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Common;
    using Quest.Toad.SqlServer.Doe.Common.Editors;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Users;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Trl.Databases;
    using Quest.Toad.SqlServer.Trl.Roles;
    using Quest.Toad.SqlServer.Trl.Schemas;
    using Quest.Toad.SqlServer.Trl.Users;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;

    /// <summary>
    /// Extends BaseGlobalizedObject, whose SetEditable, SetVisible and OnPropertiesUpdated hooks
    /// the grid logic below uses.
    /// </summary>
    public sealed class RoleProperties : BaseGlobalizedObject
    {
        private IConnection _connection;
        private ITrl _trl;
        /// <summary>
        /// Starts empty, so the constructor's first assignment of a non-empty schema name counts as
        /// a change and loads the lists.
        /// </summary>
        private string _database = "";
        /// <summary>
        /// Built lazily by prepareDefaultSchemaED and set to null whenever the database changes or
        /// caches are invalidated, so the next read rebuilds its values for the current database.
        /// </summary>
        private EditorData _defaultSchemaED = null;
        /// <summary>
        /// Owner drop-down data; a new instance replaces it each time reloadRoleOwnerList runs.
        /// </summary>
        private EditorData _roleOwnerED = null;

        private EnumActionType _actionType = EnumActionType.Create;
        private EnumRoleType _roleType;
        private string _roleName = "";
        /// <summary>
        /// Name read at construction for Alter and CreateLike; it keeps that value even if RoleName
        /// is edited later.
        /// </summary>
        private string _roleNameOriginal = "";
        private string _roleDataBaseOriginal = "";
        /// <summary>
        /// Default owner for a new role. reloadRoleOwnerList replaces it with an empty string or
        /// the first listed principal if it matches none of the loaded principals.
        /// </summary>
        private string _roleOwner = ConstStrings.SqlPrincipal_dbo;
        private string _defaultSchema = ConstStrings.NotSpecified;
        /// <summary>
        /// Owner and default schema as loaded; getAlterSQL emits a change statement only when the
        /// current value differs from these.
        /// </summary>
        private string _roleOwnerOrig = "";
        private string _defaultSchemaOrig = "";
        private string _password = "";
        /// <summary>
        /// Confirmation field; its setter shares the change counter with Password.
        /// </summary>
        private string _password2 = "";

        /// <summary>
        /// Each NameRecord's Label marks a checked entry: for schemas, one the role owns or should
        /// own; for members, a principal in the role. LabelOriginal keeps the loaded state so alter
        /// scripts can diff against it.
        /// </summary>
        private List<NameRecord> _schemasList = new List<NameRecord>();
        private List<NameRecord> _membersList = new List<NameRecord>();

        /// <summary>
        /// Read by Pwd. GetScript sets it before building SQL, so the real password is scripted
        /// only when asked.
        /// </summary>
        private bool _pwdToScript = false;
        /// <summary>
        /// Counts Password and Password2 edits. It starts at -100 so setter increments during
        /// construction stay far below 1, the value that clears the partner field, and is then
        /// reset to 0. A value above 1 makes getAlterSQL script a password change; the
        /// password-only path sets it to 4 so that statement is emitted.
        /// </summary>
        private int _pwdChanged = -100;

        /// <summary>
        /// While true, databaseChangedProc skips saving and restoring check marks, since the lists
        /// are being loaded for the first time.
        /// </summary>
        private bool _loadingIndicator = false;

        public bool LoadingIndicator
        {
            get { return _loadingIndicator; }
            set { _loadingIndicator = value; }
        }

        public EventHandler RoleNameChanged;

        /// <summary>
        /// Raised by both the RoleType and RoleName setters when their value changes.
        /// </summary>
        public EventHandler RoleTypeChanged;

        /// <summary>
        /// Set when a password is passed to the constructor; the object then only scripts an
        /// application role password change, and GetScript squeezes the result.
        /// </summary>
        private bool _fastPasswordScriptOnly = false;

        /// <summary>
        /// With a non-null newPassword, fills both password fields, forces the counter to 4, marks
        /// the role as an application role and names it from the parser, skipping owner, schema and
        /// member loading. Otherwise it reads the existing role for Alter and CreateLike, or keeps
        /// the defaults for Create.
        /// </summary>
        public RoleProperties(ITrl itrl, EnumActionType actionType, string newPassword)
        {
            // Keeps the Database assignment below from restoring check marks out of lists that are
            // still empty.
            this.LoadingIndicator = true;
            if (newPassword != null) _fastPasswordScriptOnly = true;

            _trl = itrl;
            _connection = itrl.Connection;
            _actionType = actionType;
            // Assigning Database runs databaseChangedProc, which fills the owner, schema and
            // member lists before any role data is matched against them.
            this.Database = _trl.Parser.Schema;
            this.RoleDatabaseOriginal = _trl.Parser.Schema;
            if (_fastPasswordScriptOnly)
            {
                Password = newPassword;
                Password2 = newPassword;
                this._pwdChanged = 4;
                RoleType = EnumRoleType.ApplicationRole;
                RoleName = this.Trl.Parser.DatabaseObject;
            }
            else
            {

                // Ensures the owner drop-down exists even when the Database assignment above
                // changed nothing and so loaded no lists.
                _roleOwnerED = new EditorData();
                reloadRoleOwnerList();

                if (ActionType == EnumActionType.Alter || ActionType == EnumActionType.CreateLike)
                {
                    // For Alter and CreateLike the Trl must be a RoleTrl; any other ITrl type
                    // makes this cast throw.
                    RoleTrl trl = (RoleTrl)itrl;
                    this.Database = trl.Parser.Schema;
                    RoleName = trl.Parser.DatabaseObject;
                    _roleNameOriginal = RoleName;
                    // Role properties come from a child Trl whose location is the role's location
                    // with "/PROPERTIES" appended; owned schemas and members are reached the same
                    // way below.
                    RolePropertiesTrl trl2 = new RolePropertiesTrl(trl.Location + "/PROPERTIES", trl.Connection);
                    this.RoleType = trl2.RoleType;
                    // Default schemas are read only on major version 9 and later; on older servers
                    // DefaultSchema keeps its NotSpecified default.
                    if (Connection.Version.Major >= 9)
                    {
                        DefaultSchema = trl2.DefaultSchema;
                        DefaultSchemaOrig = DefaultSchema;
                    }
                    Owner = trl2.Owner;
                    OwnerOrig = Owner;
                    if (ActionType == EnumActionType.Alter)
                    {
                        // Alter shows a masked value of ten asterisks in both fields, since no
                        // stored password is read here; CreateLike starts empty so a new password
                        // must be typed.
                        Password = "**********";
                        Password2 = "**********";
                    }
                    else
                    {
                        Password = "";
                        Password2 = "";
                    }
                    if (_connection.Version.Major >= 9)
                    {
                        RoleSchemasOwnedTrl trl3 = new RoleSchemasOwnedTrl(trl.Location + "/ROLESCHEMASOWNED", _connection);
                        // Invalidated so the owned schemas are read fresh rather than from an
                        // earlier load.
                        trl3.InvalidateCache();
                        if (trl3 != null && trl3.RoleSchemasOwned.Count > 0)
                        {
                            // Checks each schema the role owns. For Alter these become permanent,
                            // and getAlterSQL never emits a statement for an unchecked schema, so
                            // existing ownership is never dropped; for CreateLike they are only
                            // pre-checked, so getCreateSQL transfers them to the new role.
                            foreach (string str in trl3.RoleSchemasOwned)
                            {
                                foreach (NameRecord record in this.SchemasList)
                                {
                                    if (string.Compare(record.Text, str) == 0)
                                    {
                                        record.Label = true;
                                        record.IsPermanent = ActionType == EnumActionType.Alter;
                                        record.LabelOriginal = record.Label;
                                    }
                                }
                            }
                        }
                    }
                    // Members are loaded only for database roles. Matching here and for schemas is
                    // by exact, case-sensitive name through string.Compare.
                    if (trl2.RoleType == EnumRoleType.DatabaseRole)
                    {
                        RoleMembersTrl trl4 = new RoleMembersTrl(trl.Location + "/ROLEMEMBERS", _connection);
                        if (trl4 != null && trl4.RoleMemberNames.Count > 0)
                        {
                            foreach (string str2 in trl4.RoleMemberNames)
                            {
                                foreach (NameRecord record2 in this.MembersList)
                                {
                                    if (string.Compare(record2.Text, str2) == 0)
                                    {
                                        record2.Label = true;
                                        record2.LabelOriginal = record2.Label;
                                    }
                                }
                            }
                        }
                    }
                }
                // Resets the counter after the constructor's own password assignments so only
                // later edits count.
                this._pwdChanged = 0;
            }
            this.LoadingIndicator = false;
        }

        public RoleProperties(ITrl itrl, EnumActionType actionType)
            : this(itrl, actionType, null)
        {

        }

        [Browsable(false)]
        public ITrl Trl
        {
            get
            {
                return _trl;
            }
        }

        [Browsable(false)]
        public EnumActionType ActionType
        {
            get
            {
                return _actionType;
            }
        }

        [Browsable(false)]
        public IConnection Connection
        {
            get
            {
                return _connection;
            }
        }

        /// <summary>
        /// Changing the database drops the default schema editor data and rebuilds all lists,
        /// keeping check marks for names present in both databases.
        /// </summary>
        [Browsable(false)]
        public string Database
        {
            get
            {
                return _database;
            }
            set
            {
                if (_database != value)
                {
                    _database = value;
                    _defaultSchemaED = null;
                    databaseChangedProc(true);
                }
            }
        }

        [Browsable(false)]
        public string RoleName
        {
            get
            {
                return _roleName;
            }
            set
            {
                if (_roleName != value)
                {
                    _roleName = value;
                    notifyAboutChanges();
                    if (RoleTypeChanged != null)
                        RoleTypeChanged(this, null);
                }
            }
        }

        [Browsable(false)]
        public string RoleDatabaseOriginal
        {
            get
            {
                return _roleDataBaseOriginal;
            }
            set
            {
                if (_roleDataBaseOriginal != value)
                {
                    _roleDataBaseOriginal = value;
                }
            }
        }

        [Browsable(false)]
        public string RoleNameOriginal
        {
            get
            {
                return _roleNameOriginal;
            }
        }

        public string Owner
        {
            get
            {
                return _roleOwner;
            }
            set
            {
                if (_roleOwner != value)
                {
                    _roleOwner = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Set by the constructor in Alter and CreateLike; stays empty on Create.
        /// </summary>
        public string OwnerOrig
        {
            get
            {
                return _roleOwnerOrig;
            }
            set
            {
                _roleOwnerOrig = value;
            }
        }

        public string DefaultSchema
        {
            get
            {
                return _defaultSchema;
            }
            set
            {
                if (_defaultSchema != value)
                {
                    _defaultSchema = value;
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Returns the password as an N-prefixed Unicode literal with each single quote doubled, so
        /// it's becomes N'it''s'. Otherwise it returns ConstStrings.PWD_FOR_SCRIPT, which does not
        /// depend on the password.
        /// </summary>
        public string Pwd
        {
            get
            {
                if (this._pwdToScript)
                    return string.Format("N'{0}'", this.Password.Replace("'", "''"));
                else
                    return ConstStrings.PWD_FOR_SCRIPT;
            }
        }

        /// <summary>
        /// Set by the constructor only on major version 9 and later.
        /// </summary>
        public string DefaultSchemaOrig
        {
            get
            {
                return _defaultSchemaOrig;
            }
            set
            {
                _defaultSchemaOrig = value;
            }
        }

        public List<NameRecord> SchemasList
        {
            get
            {
                return _schemasList;
            }
        }

        public List<NameRecord> MembersList
        {
            get
            {
                return _membersList;
            }
        }

        [GlobalizedName("Role type")]
        [GlobalizedCategory("General")]
        [PropertyOrder(10)]
        public EnumRoleType RoleType
        {
            // On Azure the type is always reported as DatabaseRole whatever was stored, so scripts
            // and grid rules treat the role as a database role there.
            get
            {
                if (SqlServer.Common.Utils.IsAzure(this.Trl.Connection))
                    return EnumRoleType.DatabaseRole;

                return _roleType;
            }
            set
            {
                if (_roleType != value)
                {
                    _roleType = value;
                    notifyAboutChanges();
                    if (RoleTypeChanged != null)
                        RoleTypeChanged(this, null);
                }
            }
        }

        [GlobalizedName("Owner")]
        [GlobalizedCategory("General")]
        [Editor(typeof(DropDownGridEditor), typeof(UITypeEditor))]
        [PropertyOrder(20)]
        public EditorData RoleOwnerBrowsable
        {
            // Copies Owner into the editor data on every read so the grid shows the current owner
            // even after it changed through the Owner property.
            get
            {
                _roleOwnerED.ToStringValue = Owner;
                return _roleOwnerED;
            }
            set
            {
                // value and its ObjectValue must be non-null; the chosen object's ToString()
                // becomes the owner name.
                _roleOwnerED.ObjectValue = value.ObjectValue;
                Owner = value.ObjectValue.ToString();
            }
        }

        [GlobalizedName("Default schema")]
        [GlobalizedCategory("General")]
        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        [PropertyOrder(30)]
        public EditorData DefaultSchemaBrowsable
        {
            // Refreshes the schema choices on each read. Below major version 9
            // prepareDefaultSchemaED returns at once, so this returns null there.
            get
            {
                this.prepareDefaultSchemaED();
                return _defaultSchemaED;
            }
            set
            {
                // value and its ObjectValue must be non-null; the editor text is synced only when
                // the editor data has been built.
                DefaultSchema = value.ObjectValue.ToString();
                if (_defaultSchemaED != null)
                    _defaultSchemaED.ToStringValue = DefaultSchema;
            }
        }

        [GlobalizedName("Password")]
        [GlobalizedCategory("General")]
        [PasswordPropertyText(true)]
        [PropertyOrder(40)]
        public string Password
        {
            get
            {
                return _password;
            }
            // Trace for Alter: after construction both fields hold the mask and the counter is 0.
            // Typing a new Password raises it to 1, which clears Password2; that change raises it
            // to 2, so the Password2 setter sees 2 and does not clear Password. The counter is now
            // above 1, and getAlterSQL scripts the new password.
            set
            {
                if (_password != value)
                {
                    _password = value;
                    _pwdChanged++;
                    if (_pwdChanged == 1 && ActionType == EnumActionType.Alter)
                        Password2 = "";
                    notifyAboutChanges();
                }
            }
        }

        [GlobalizedName("Confirm password")]
        [GlobalizedCategory("General")]
        [PasswordPropertyText(true)]
        [PropertyOrder(50)]
        public string Password2
        {
            get
            {
                return _password2;
            }
            // Mirror of the Password setter: a first edit here in Alter clears the masked
            // Password, so both fields must be typed.
            set
            {
                if (_password2 != value)
                {
                    _password2 = value;
                    _pwdChanged++;
                    if (_pwdChanged == 1 && ActionType == EnumActionType.Alter)
                        Password = "";
                    notifyAboutChanges();
                }
            }
        }

        /// <summary>
        /// Role type is fixed for an existing role and on Azure. Owner is editable only for
        /// database roles, and not in Alter below version 9, where getAlterSQL has no owner
        /// statement. Default schema needs an application role and version 9 or later; passwords
        /// need an application role.
        /// </summary>
        protected override void CalculateEditable()
        {
            SetEditable("RoleType", ActionType != EnumActionType.Alter && !SqlServer.Common.Utils.IsAzure(this.Trl.Connection));

            bool ownerEditable = RoleType == EnumRoleType.DatabaseRole;
            if (Connection.Version.Major < 9 && ActionType == EnumActionType.Alter)
                ownerEditable = false;

            SetEditable("RoleOwnerBrowsable", ownerEditable);
            SetEditable("DefaultSchemaBrowsable", RoleType == EnumRoleType.ApplicationRole && !(Connection.Version.Major < 9));
            SetEditable("Password", RoleType == EnumRoleType.ApplicationRole);
            SetEditable("Password2", RoleType == EnumRoleType.ApplicationRole);
        }

        /// <summary>
        /// Follows the same role-type rules as editability, except that in Alter below version 9
        /// the owner field stays visible while read-only.
        /// </summary>
        protected override void CalculateVisible()
        {
            SetVisible("RoleType", true);
            SetVisible("RoleOwnerBrowsable", RoleType == EnumRoleType.DatabaseRole);
            SetVisible("DefaultSchemaBrowsable", RoleType == EnumRoleType.ApplicationRole && !(Connection.Version.Major < 9));
            SetVisible("Password", RoleType == EnumRoleType.ApplicationRole);
            SetVisible("Password2", RoleType == EnumRoleType.ApplicationRole);
        }

        /// <summary>
        /// Setters that change a value route through here so listeners can refresh the grid and
        /// script.
        /// </summary>
        private void notifyAboutChanges()
        {
            OnPropertiesUpdated(this, null);
        }

        /// <summary>
        /// Rebuilds the owner, schema and member lists for the current Database. With withRestore,
        /// check marks are saved by name before the rebuild and put back on records whose names
        /// still exist: a member Sales checked in the old list is checked again if Sales also
        /// exists in the new database.
        /// </summary>
        private void databaseChangedProc(bool withRestore)
        {

            // During construction nothing is checked yet, so saving is skipped.
            if (this.LoadingIndicator)
            {
                withRestore = false;
            }

            Hashtable hashSchemasLabel = null;
            Hashtable hashMembersLabel = null;
            if (withRestore)
            {
                if (SchemasList != null)
                {
                    hashSchemasLabel = new Hashtable();
                    foreach (NameRecord record in SchemasList)
                    {
                        // If two records share a name, only the first one's mark is kept.
                        if (!(hashSchemasLabel.ContainsKey(record.Text)))
                            hashSchemasLabel.Add(record.Text, record.Label);
                    }
                }
                if (MembersList != null)
                {
                    hashMembersLabel = new Hashtable();
                    foreach (NameRecord record2 in MembersList)
                    {
                        if (!(hashMembersLabel.ContainsKey(record2.Text)))
                            hashMembersLabel.Add(record2.Text, record2.Label);
                    }
                }
            }

            // May reset Owner when the current owner is not among the new database's principals.
            reloadRoleOwnerList();

            SchemasList.Clear();
            SchemaListTrl schemaList = SchemaListTrl.GetSchemaListTrl(Connection, Database);
            if (schemaList != null)
            {
                foreach (ITrl trl in schemaList.GetTrls())
                {
                    string databaseObject = trl.Parser.DatabaseObject;
                    // Schemas matching the SqlPrincipal_dbo, SqlPrincipal_INFORMATION_SCHEMA,
                    // SqlPrincipal_sys and SqlPrincipal_guest constants are left out, so they are
                    // never offered for ownership transfer.
                    if ((!databaseObject.Equals(ConstStrings.SqlPrincipal_dbo) && !databaseObject.Equals(ConstStrings.SqlPrincipal_INFORMATION_SCHEMA)) && (!databaseObject.Equals(ConstStrings.SqlPrincipal_sys) && !databaseObject.Equals(ConstStrings.SqlPrincipal_guest)))
                    {
                        SchemasList.Add(new NameRecord(false, false, databaseObject));
                    }
                }
            }

            MembersList.Clear();
            UserListTrl userList = UserListTrl.GetUserListTrl(Connection, Database);
            if (userList != null)
            {
                foreach (ITrl trl2 in userList.GetTrls())
                {
                    string name = trl2.Parser.DatabaseObject;
                    // Users matching the dbo, INFORMATION_SCHEMA, sys and public constants are
                    // left out; each user kept gets the localized "User" detail.
                    if ((!name.Equals(ConstStrings.SqlPrincipal_dbo) && !name.Equals(ConstStrings.SqlPrincipal_INFORMATION_SCHEMA)) && (!name.Equals(ConstStrings.SqlPrincipal_sys) && !name.Equals(ConstStrings.SqlPrincipal_public)))
                    {
                        NameRecord record3 = new NameRecord(false, false, name);
                        record3.Detail = Global.GetString(typeof(RoleProperties), "User");
                        MembersList.Add(record3);
                    }
                }
            }

            TrlCollection allRoleList = RoleListTrl.GetDBRoleList(Connection, Database);
            if (allRoleList != null)
            {
                // The collection is cast to List<ITrl> and each element to RoleTrl, so every
                // element must be a RoleTrl.
                foreach (RoleTrl trl3 in (List<ITrl>)allRoleList)
                {
                    string item = trl3.Parser.DatabaseObject;
                    bool fixedRole = trl3.FixedRole;
                    // Fixed roles and the special principals are excluded, and in Alter so is the
                    // role being edited, so it cannot be made a member of itself. A public role
                    // that passes the filter is added as permanent, so it is never scripted as an
                    // added or dropped member.
                    if ((((!fixedRole && !item.Equals(ConstStrings.SqlPrincipal_dbo)) && (!item.Equals(ConstStrings.SqlPrincipal_INFORMATION_SCHEMA) &&
                                                                                                             !item.Equals(ConstStrings.SqlPrincipal_sys) && !item.Equals(ConstStrings.SqlPrincipal_guest)))  ) &&
                          !(this.ActionType == EnumActionType.Alter && item == this.Trl.Parser.DatabaseObject))
                    {
                        NameRecord record4 = new NameRecord(false, false, item);
                        record4.Detail = Global.GetString(typeof(RoleProperties), "Database Role");
                        if (item.Equals(ConstStrings.SqlPrincipal_public))
                            record4.IsPermanent = true;
                        MembersList.Add(record4);
                    }
                }
            }

            if (withRestore)
            {
                // In Alter, schemas the role already owns are marked permanent again after the
                // restore, matching the constructor's rule.
                RoleSchemasOwnedTrl trl6 = null;
                if (ActionType == EnumActionType.Alter)
                {
                    trl6 = new RoleSchemasOwnedTrl(_trl.Location + "/ROLESCHEMASOWNED", _trl.Connection);
                }
                if (SchemasList != null && hashSchemasLabel != null)
                {
                    foreach (NameRecord item in SchemasList)
                    {
                        if (hashSchemasLabel.ContainsKey(item.Text))
                        {
                            item.Label = (bool)hashSchemasLabel[item.Text];
                            if (ActionType == EnumActionType.Alter && trl6 != null && trl6.RoleSchemasOwned.Count > 0 && trl6.RoleSchemasOwned.Contains(item.Text))
                            {
                                item.IsPermanent = true;
                            }
                        }
                    }
                }
                if (MembersList != null && hashMembersLabel != null)
                {
                    foreach (NameRecord item in MembersList)
                    {
                        if (hashMembersLabel.ContainsKey(item.Text))
                            item.Label = (bool)hashMembersLabel[item.Text];
                    }
                }
            }
        }

        /// <summary>
        /// Fills the owner choices with users, then database roles, then application roles of the
        /// current database, each tagged with a localized kind. If Owner matches no entry's
        /// ToString(), Alter falls back to the first entry and Create and CreateLike clear the
        /// owner; an empty owner makes getCreateSQL omit AUTHORIZATION on version 9 and later.
        /// </summary>
        private void reloadRoleOwnerList()
        {
            _roleOwnerED = new EditorData();
            _roleOwnerED.ValuesList = new ArrayList();
            _roleOwnerED.ToStringValue = Owner;

            // The user list result is used without a null check, so GetUserListTrl must return a
            // list for the current database.
            appendArrayList(_roleOwnerED.ValuesList, UserListTrl.GetUserListTrl(Connection, Database).GetTrls(), Global.GetString(typeof(RoleProperties), "User"));
            appendArrayList(_roleOwnerED.ValuesList, RoleListTrl.GetDBRoleList(Connection, Database), Global.GetString(typeof(RoleProperties), "Database Role"));
            appendArrayList(_roleOwnerED.ValuesList, RoleListTrl.GetAppRoleList(Connection, Database), Global.GetString(typeof(RoleProperties), "Application Role"));

            bool ownerIncludedInList = false;
            foreach (object ro in _roleOwnerED.ValuesList)
            {
                if (ro.ToString() == Owner)
                {
                    ownerIncludedInList = true;
                    break;
                }
            }

            if (!ownerIncludedInList)
            {
                if (ActionType == EnumActionType.Alter && _roleOwnerED != null && _roleOwnerED.ValuesList != null && _roleOwnerED.ValuesList.Count > 0)
                {
                    Owner = _roleOwnerED.ValuesList[0].ToString();
                }
                else
                {
                    Owner = String.Empty;
                }
            }
        }

        /// <summary>
        /// Does nothing below major version 9. The values list is built only while empty, so later
        /// reads reuse it until Database or InvalidateCache nulls the editor data. Create and
        /// CreateLike get NotSpecified as the first choice, Alter does not. Unlike SchemasList, no
        /// built-in schemas are filtered out here.
        /// </summary>
        private void prepareDefaultSchemaED()
        {
            if (Connection.Version.Major < 9)
                return;

            if (_defaultSchemaED == null)
                _defaultSchemaED = new EditorData(DefaultSchema);

            // Synced on each read so a DefaultSchema set elsewhere shows in the grid.
            _defaultSchemaED.ObjectValue = DefaultSchema;
            _defaultSchemaED.ToStringValue = DefaultSchema;
            if (_defaultSchemaED.ValuesList == null || _defaultSchemaED.ValuesList.Count < 1)
            {
                _defaultSchemaED.ValuesList = new ArrayList();
                if (!String.IsNullOrEmpty(Database))
                {
                    SchemaListTrl trl = SchemaListTrl.GetSchemaListTrl(Connection, Database);
                    if (trl != null)
                    {
                        bool currentFound = false;
                        if (_actionType == EnumActionType.Create || _actionType == EnumActionType.CreateLike)
                            _defaultSchemaED.ValuesList.Add(ConstStrings.NotSpecified);

                        foreach (ITrl trl6 in trl.GetTrls())
                        {
                            string databaseObject = trl6.Parser.DatabaseObject;
                            _defaultSchemaED.ValuesList.Add(databaseObject);

                            if (DefaultSchema == databaseObject)
                                currentFound = true;
                        }

                        // If the current default schema is not listed, Alter takes the first
                        // schema and the other actions take NotSpecified.
                        if (!currentFound)
                        {
                            if (ActionType == EnumActionType.Alter && _defaultSchemaED != null && _defaultSchemaED.ValuesList != null && _defaultSchemaED.ValuesList.Count > 0)
                            {
                                DefaultSchema = _defaultSchemaED.ValuesList[0].ToString();
                            }
                            else
                            {
                                DefaultSchema = ConstStrings.NotSpecified;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one RoleOwnerDropDownRecord per Trl with the given kind label; a null collection
        /// adds nothing. In Alter the role being edited is skipped so it cannot own itself.
        /// </summary>
        private void appendArrayList(ArrayList array, TrlCollection trlCollection, string type)
        {
            if (trlCollection != null)
            {
                foreach (ITrl trl in (List<ITrl>)trlCollection)
                {
                    if (!(this.ActionType == EnumActionType.Alter && trl.Parser.DatabaseObject == this.Trl.Parser.DatabaseObject))
                        array.Add(new RoleOwnerDropDownRecord(trl.Parser.DatabaseObject, type));
                }
            }
        }

        /// <summary>
        /// Used for arguments to the system stored procedures, where names are passed as string
        /// literals.
        /// </summary>
        static string N(string str)
        {
            return DoeUtils.EncloseInScriptString(str);
        }

        /// <summary>
        /// Used where names appear as identifiers in CREATE and ALTER statements.
        /// </summary>
        static string br(string str)
        {
            return DoeUtils.EncloseInSquareBrackets(str);
        }

        /// <summary>
        /// Picks the create or alter builder from ActionType; any other action leaves sql empty.
        /// _pwdToScript must be set first because Pwd reads it while the SQL is built.
        /// </summary>
        public string GetScript(bool withPwd)
        {
            _pwdToScript = withPwd;
            string sql = "";

            StringBuilder script = new StringBuilder();

            try
            {
                if (ActionType == EnumActionType.Create || ActionType == EnumActionType.CreateLike)
                {
                    sql = getCreateSQL();
                }
                else if (ActionType == EnumActionType.Alter)
                {
                    sql = getAlterSQL();
                }
                // A USE statement and batch separator go in front only when the builder produced
                // more than three characters, the script option asks for it and the server is not
                // Azure.
                if (sql.Length > 3)
                {
                    if (ScriptOptions.UseStatementEnabled && !SqlServer.Common.Utils.IsAzure(this.Trl.Connection))
                    {
                        script.AppendFormat("USE {0};", DoeUtils.EncloseInSquareBrackets(Database));
                        ScriptUtils.AppendGoCommand(script, ScriptOptions);
                        script.AppendLine();
                    }
                }
                script.AppendLine(sql);
            }
            catch (Exception ex)
            {
                NotificationManager.Exception(this, ex, true);
            }
            if (_fastPasswordScriptOnly)
                return ScriptUtils.SqueezeScript(script.ToString());
            else
                return script.ToString();
        }

        /// <summary>
        /// On version 9 and later it writes CREATE ROLE or CREATE APPLICATION ROLE, ended with a
        /// semicolon and batch separator, then one ALTER AUTHORIZATION per checked schema; older
        /// servers use sp_addapprole or sp_addrole. Example: a database role Sales with owner dbo
        /// and member u1 checked gives CREATE ROLE with AUTHORIZATION for dbo, then
        /// sp_addrolemember with N(Sales) and N(u1).
        /// </summary>
        string getCreateSQL()
        {
            StringBuilder sbSql = new StringBuilder();


            if (Connection.Version.Major >= 9)
            {
                // The existence guard from ScriptUtils.GetIfExistsClause governs only the single
                // statement that follows it.
                if (ScriptOptions.CheckForExistenceEnabled)
                {
                    sbSql.AppendLine(
                        "IF NOT EXISTS " +
                        ScriptUtils.GetIfExistsClause(_trl)
                        );
                }


                if (RoleType == EnumRoleType.ApplicationRole)
                {
                    // A default schema clause is added only when one was chosen; empty, Default
                    // and NotSpecified all mean none.
                    if (DefaultSchema != "" && DefaultSchema != ConstStrings.Default &&
                       DefaultSchema != ConstStrings.NotSpecified)
                    {
                        sbSql.AppendFormat("CREATE APPLICATION ROLE {0} WITH DEFAULT_SCHEMA = {1}, PASSWORD = {2}",
                            br(RoleName), br(DefaultSchema), Pwd);
                    }
                    else
                    {
                        sbSql.AppendFormat("CREATE APPLICATION ROLE {0} WITH PASSWORD = {1}",
                            br(RoleName), Pwd);
                    }
                }
                else
                {
                    if (String.IsNullOrEmpty(Owner))
                    {
                        sbSql.AppendFormat("CREATE ROLE {0}", br(RoleName));
                    }
                    else
                    {
                        sbSql.AppendFormat("CREATE ROLE {0} AUTHORIZATION {1}", br(RoleName), br(Owner));
                    }
                }
                sbSql.AppendLine(";");

                ScriptUtils.AppendGoCommand(sbSql, ScriptOptions);

                // On Create only schemas the user checked are transferred; on CreateLike the
                // source role's owned schemas arrive pre-checked.
                foreach (NameRecord rec in SchemasList)
                {
                    if (rec.Label)
                    {
                        sbSql.AppendLine();
                        sbSql.AppendFormat("ALTER AUTHORIZATION ON SCHEMA::{0} TO {1}",
                             br(rec.Text), br(RoleName));
                        sbSql.AppendLine(";");

                        ScriptUtils.AppendGoCommand(sbSql, ScriptOptions);
                    }
                }
            }
            else
            {
                if (ScriptOptions.CheckForExistenceEnabled)
                {
                    sbSql.AppendLine(
                        "IF NOT EXISTS " +
                        ScriptUtils.GetIfExistsClause(_trl)
                        );
                }


                if (RoleType == EnumRoleType.ApplicationRole)
                {
                    sbSql.AppendFormat("EXEC dbo.sp_addapprole @rolename = {0}, @password = {1}",
                        N(RoleName), Pwd);
                }
                else
                {
                    // "N/A" is the owner the 2000 properties give: none known.
                    if (Owner != "" && Owner != ConstStrings.Default &&
                        Owner != ConstStrings.NotSpecified && Owner != "N/A")
                    {
                        sbSql.AppendFormat("EXEC dbo.sp_addrole @rolename = {0}, @ownername = {1}",
                                                N(RoleName), N(Owner));
                    }
                    else
                    {
                        sbSql.AppendFormat("EXEC dbo.sp_addrole @rolename = {0}",
                                                N(RoleName));
                    }
                }
                sbSql.AppendLine(";");

                ScriptUtils.AppendGoCommand(sbSql, ScriptOptions);
            }

            // Members are scripted for database roles only; permanent records such as public are
            // skipped.
            if (RoleType == EnumRoleType.DatabaseRole)
            {
                sbSql.AppendLine();
                foreach (NameRecord rec in MembersList)
                {
                    if (rec.Label && !rec.IsPermanent)
                    {
                        sbSql.AppendFormat("EXEC sp_addrolemember {0}, {1}",
                            N(RoleName), N(rec.Text));
                        sbSql.AppendLine(";");

                        ScriptUtils.AppendGoCommand(sbSql, ScriptOptions);
                    }
                }
            }

            return sbSql.ToString();
        }

        /// <summary>
        /// Emits only differences from the loaded state: owner, default schema, password, newly
        /// checked schemas and changed members. Statements are separated by line breaks only,
        /// without semicolons or batch separators. In the password-only path on version 9 and later
        /// it returns right after the password statement.
        /// </summary>
        string getAlterSQL()
        {
            StringBuilder sbSql = new StringBuilder();

            if (Connection.Version.Major >= 9)
            {
                if (!_fastPasswordScriptOnly)
                {
                    // Owner and default schema statements are skipped in the password-only path,
                    // where those originals were never loaded.
                    if (Owner != OwnerOrig)
                    {
                        sbSql.AppendLine();
                        sbSql.AppendFormat("ALTER AUTHORIZATION ON ROLE::{0} TO {1}",
                            br(RoleName), br(Owner));
                    }

                    if (DefaultSchema != DefaultSchemaOrig)
                    {
                        sbSql.AppendLine();
                        sbSql.AppendFormat("ALTER APPLICATION ROLE {0} WITH DEFAULT_SCHEMA = {1}",
                        br(RoleName), br(DefaultSchema));
                    }
                }

                // More than 1 means an edit after construction, such as 2 after a first Password
                // edit in Alter clears Password2, or 4 on the password-only path.
                if (_pwdChanged > 1)
                {
                    sbSql.AppendLine();
                    sbSql.AppendFormat("ALTER APPLICATION ROLE {0} WITH PASSWORD = {1}",
                            br(RoleName), Pwd);
                    if (_fastPasswordScriptOnly)
                        return sbSql.ToString();
                }

                foreach (NameRecord rec in SchemasList)
                {
                    // Only newly checked schemas are transferred; unchecking a schema produces no
                    // statement.
                    if (rec.Label != rec.LabelOriginal && rec.Label)
                    {
                        sbSql.AppendLine();
                        sbSql.AppendFormat("ALTER AUTHORIZATION ON SCHEMA::{0} TO {1}",
                            br(rec.Text), br(RoleName));
                    }
                }
            }
            else
            {
                // Below version 9 only the password statement is scripted here; owner, default
                // schema and schema changes are not.
                if (_pwdChanged > 1)
                {
                    sbSql.AppendLine();
                    sbSql.AppendFormat("EXEC sp_approlepassword @rolename = {0}, @newpwd = {1}",
                        N(RoleName), Pwd);
                }
            }

            // Each non-permanent member whose check mark differs from the loaded state gives
            // sp_addrolemember when now checked and sp_droprolemember when now unchecked.
            foreach (NameRecord rec in MembersList)
            {
                if (!rec.IsPermanent && rec.Label != rec.LabelOriginal)
                {
                    if (rec.Label)
                    {
                        sbSql.AppendLine();
                        sbSql.AppendFormat("EXEC sp_addrolemember {0}, {1}",
                            N(RoleName), N(rec.Text));
                    }
                    else
                    {
                        sbSql.AppendLine();
                        sbSql.AppendFormat("EXEC sp_droprolemember {0}, {1}",
                            N(RoleName), N(rec.Text));
                    }
                }
            }

            return sbSql.ToString();
        }

        /// <summary>
        /// Clears the cached database and user lists and refreshes the schema list, drops both
        /// editor data objects, then rebuilds the lists keeping check marks by name and notifies
        /// listeners. reloadRoleOwnerList recreates _roleOwnerED during the rebuild;
        /// _defaultSchemaED is rebuilt on the next read of DefaultSchemaBrowsable.
        /// </summary>
        public void InvalidateCache()
        {
            DatabaseListTrl.GetDatabaseListTrl(_trl.Connection).InvalidateCache();
            UserListTrl.GetUserListTrl(Connection, Database).InvalidateCache();
            DoeUtils.RefreshSchemaListTrl(Connection, Database);

            _defaultSchemaED = null;
            _roleOwnerED = null;

            databaseChangedProc(true);
            notifyAboutChanges();
        }
    }
}
