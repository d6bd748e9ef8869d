/*
 * Keeps one principal's permissions on a set of securables and turns the edits made to them into a
 * GRANT, DENY and REVOKE script. The principal is given by ObjectName. The TRL constructor reads
 * the principal's stored permission rows. For each securable it seeds the full built-in permission
 * list for that type and then sets the stored flags. In edit mode it deep-clones itself into a
 * baseline. Callers add or remove securables and change flags on the lists returned by
 * GetPermissions. GetPermissionsScript then compares baseline and current state and emits
 * statements, adding a USE line only when the target database changes, as tracked in
 * _lastScriptedDB.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Permissions;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.FullTextCatalog;
using Quest.Toad.SqlServer.Trl.XMLSchemaCollections;
using Quest.Toad.SqlServer.Trl.Assemblies;
using Quest.Toad.SqlServer.Trl.AsymmetricKeys;
using Quest.Toad.SqlServer.Trl.SymmetricKeys;
using Quest.Toad.SqlServer.Trl.Certificates;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.StoredProcs;
using Quest.Toad.SqlServer.Trl.ExtendedStoredProcs;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.Trl.Rules;
using Quest.Toad.SqlServer.Trl.Synonyms;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.SqlServer.Trl.Schemas;
using Quest.Toad.SqlServer.Trl.Logins;
using System.Collections;
using Quest.Toad.SqlServer.Trl.ServerProperties;
using System.Data.SqlClient;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;
using PermObjProps = Quest.Toad.SqlServer.Doe.Permissions.PermissionObjectProperties;

namespace Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage
{
    /// <summary>
    /// Two instances take part in an edit: the live one built from a TRL, and a baseline with no
    /// TRL that is built by the string constructor or by Clone.
    /// </summary>
    public class SecurablesProperties : BaseGlobalizedObject, ICloneable
    {
        #region Finals Variables

        /// <summary>
        /// TRL of the principal being edited. Its Parser gives the database and principal names,
        /// and its Connection is used for every query and version check. It is null in instances
        /// made by the string constructor.
        /// </summary>
        private ITrl _trl;
        /// <summary>
        /// Holds the action type passed to the TRL constructor. That constructor bases its load and
        /// snapshot decisions on the same value.
        /// </summary>
        EnumActionType _actionType;
        /// <summary>
        /// Database that the script starts in: "master" for server-level principals, otherwise the
        /// principal's own database. GetUseScript emits it, and each script run resets
        /// _lastScriptedDB to it.
        /// </summary>
        private string _initialDB = string.Empty;
        /// <summary>
        /// Database named by the last USE that was emitted. GetScriptUseForSecurableObject compares
        /// against it so that consecutive statements in the same database share a single USE.
        /// </summary>
        private string _lastScriptedDB = string.Empty;


        /// <summary>
        /// Database used as Schema in the parsers built by CreateTrlForSecurableObject, and as the
        /// USE target for database-scoped securables.
        /// </summary>
        private string _databaseName;
        private string _schemaName;
        /// <summary>
        /// Grantee principal: every generated statement ends with TO and this name in brackets.
        /// </summary>
        private string _objectName;
        private ToadObjectType _objectType;

        /// <summary>
        /// Maps each securable's Key to the full built-in permission list for that securable's
        /// type, not only to the permissions that are set. Each entry carries its grant, with grant
        /// and deny flags. AddSecurables and RemoveSecurables keep this map in step with
        /// _securablesList.
        /// </summary>
        private Dictionary<string, List<PermissionObjectProperties>> _permissionsList;

        //List of all columns for securable object
        private List<string> _permissions_columns;

        /// <summary>
        /// Securables currently shown for the principal. After loading, it is re-filled in sorted
        /// order.
        /// </summary>
        private List<SecurableObjectProperties> _securablesList;

        /// <summary>
        /// Baseline for diffing. In Create mode it stays the empty instance made at construction,
        /// so every current securable is scripted as newly added. In Edit mode it is replaced by a
        /// deep clone taken right after loading.
        /// </summary>
        SecurablesProperties _originalSecurablesProperties;
        #endregion

        #region Constructors

        /// <summary>
        /// Builds the live instance from the principal's TRL. For server-level permissions,
        /// Parser.Schema holds the principal name and the database is "master". Otherwise
        /// Parser.Schema is the database, DatabaseObject is the principal and Scheme is its schema.
        /// </summary>
        public SecurablesProperties(ITrl trl, EnumActionType actionType)
        {
            _trl = trl;
            _actionType = actionType; 

            if (BultinPermissions.IsServerPermissions(trl))
            {                
                _initialDB = "master";
                // HACK: specificaly needed for _securablesList to be generated corectly.
                _databaseName = string.Empty;
                ObjectName = _trl.Parser.Schema;
                _schemaName = string.Empty;
            }
            else
            {
                _initialDB = trl.Parser.Schema;
                _databaseName = _trl.Parser.Schema;
                ObjectName = _trl.Parser.DatabaseObject;
                _schemaName = _trl.Parser.Scheme;
            }
            
            // Starting equal to _initialDB means a first statement aimed at the initial database
            // gets no extra USE line.
            _lastScriptedDB = _initialDB;

            _objectType = SqlServer.Common.Utils.TrlTypeNameToToadObjectType(trl);
            _securablesList = new List<SecurableObjectProperties>();
            // This empty baseline is kept for Create. For Edit it is overwritten below only after
            // the load, so the snapshot holds the stored permissions.
            _originalSecurablesProperties = new SecurablesProperties(ObjectName);
            _permissionsList = new Dictionary<string, List<PermissionObjectProperties>>();

            // A principal being created has no stored permissions, so nothing is read from the
            // server.
            if (actionType != EnumActionType.Create)
            {
                LoadSecrurablesObjects();
            }

            if (actionType == EnumActionType.Edit)
            {
                // Clone copies every permission object, so later flag edits on the live lists do
                // not reach the baseline that GetPermissionsScript diffs against.
                _originalSecurablesProperties = Clone() as SecurablesProperties;
            }
        }

        /// <summary>
        /// Lightweight instance with no TRL, used as the empty baseline and as the Clone target.
        /// Because _trl stays null, only the data members are usable. Loading, adding securables
        /// and scripting database or server permissions all dereference _trl.
        /// </summary>
        public SecurablesProperties(string objectName)
        {
            _databaseName = string.Empty;
            _schemaName = string.Empty;
            ObjectName = objectName;
            _objectType = ToadObjectType.Unknown;
            _permissionsList = new Dictionary<string, List<PermissionObjectProperties>>();
            _permissions_columns = new List<string>();
            _securablesList = new List<SecurableObjectProperties>();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Database named by GetUseScript. It is empty for instances built by the string
        /// constructor.
        /// </summary>
        public string InitialDB
        {
            get { return _initialDB; }
        }
        
        public List<SecurableObjectProperties> SecurablesList
        {
            get { return _securablesList; }
            set { _securablesList = value; }
        }

        public ToadObjectType ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        /// <summary>
        /// These flags test the principal's own type, not the type of any securable.
        /// </summary>
        public bool IsLogin
        {
            get { return _objectType == ToadObjectType.Login; }
        }

        public bool IsUser
        {
            get { return _objectType == ToadObjectType.User; }
        }

        public bool IsRole
        {
            get { return _objectType == ToadObjectType.Role; }
        }

        /// <summary>
        /// Builds the key from name, owner and type and returns the stored list itself, so flag
        /// edits made on it change this object's state. A missing key gives a new empty list that
        /// is not stored, so the result is never null and edits to it are lost.
        /// </summary>
        public List<PermissionObjectProperties> GetPermissions(string objectName, string owner, ToadObjectType objType)
        {
            string key = SecurableObjectProperties.GetKey(objectName, owner, objType);

            if (_permissionsList.ContainsKey(key))
            {
                return _permissionsList[key];
            }

            return new List<PermissionObjectProperties>();
        }

        /// <summary>
        /// Same lookup, using the Key already computed on the securable.
        /// </summary>
        public List<PermissionObjectProperties> GetPermissions(SecurableObjectProperties securableProp)
        {
            if (_permissionsList.ContainsKey(securableProp.Key))
            {
                return _permissionsList[securableProp.Key];
            }

            return new List<PermissionObjectProperties>();
        }

        /// <summary>
        /// Lookup by a raw key, as used when iterating PermissionsList.Keys in Clone and when
        /// scripting.
        /// </summary>
        public List<PermissionObjectProperties> GetPermissions(string key)
        {
            if (_permissionsList.ContainsKey(key))
            {
                return _permissionsList[key];
            }

            return new List<PermissionObjectProperties>();
        }

        /// <summary>
        /// Replacing the dictionary does not touch SecurablesList, so the caller must keep the two
        /// in step.
        /// </summary>
        public Dictionary<string, List<PermissionObjectProperties>> PermissionsList
        {
            get { return _permissionsList; }
            set { _permissionsList = value; }

        }
        
        /// <summary>
        /// Read-only view of the same list that PermissionsColumns exposes with a setter.
        /// </summary>
        public List<string> Permissions_columns
        {
            get { return _permissions_columns; }
        }

        
        /// <summary>
        /// The setter assigns only when the value differs and has no other effect. SchemaName and
        /// ObjectName below follow the same pattern.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                return _databaseName;
            }
            set
            {
                if (_databaseName != value)
                {
                    _databaseName = value;
                }
            }
        }

        public string SchemaName
        {
            get
            {
                return _schemaName;
            }
            set
            {
                if (_schemaName != value)
                {
                    _schemaName = value;
                }
            }
        }

        /// <summary>
        /// Principal name. GetPermissionsScript overwrites it before scripting, and every statement
        /// targets it.
        /// </summary>
        public string ObjectName
        {
            get
            {
                return _objectName;
            }
            set
            {
                if (_objectName != value)
                {
                    _objectName = value;
                }
            }
        }

        public List<string> PermissionsColumns
        {
            get { return _permissions_columns; }
            set { _permissions_columns = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Each OBJPERMISSIONS row holds one privilege on one securable. The first row for a
        /// securable creates it and seeds its built-in permission list. Every row then sets the
        /// flags on the permission whose type code matches the row's privilege. Privileges missing
        /// from the built-in list are ignored.
        /// </summary>
        void LoadSecrurablesObjects()
        {
            _securablesList = new List<SecurableObjectProperties>();

            // The query location is the principal's own location, so the rows describe what this
            // principal was granted or denied.
            ObjectPermissionsTrl objPermTrl = new ObjectPermissionsTrl(_trl.Location + "/OBJPERMISSIONS", _trl.Connection, string.Empty, string.Empty);

            SecurableObjectProperties securable = new SecurableObjectProperties();
            foreach (Quest.FastData.FastRow row in objPermTrl.FastTable.Rows)
            {
                string obj_name = ((string)row["ObjectName"]);
                string schema_obj_name = ((string)row["SchemaName"]);
                string perm_name = ((string)row[Common.ConstStrings.SqlTrlColumnName_Privilege]);
                ToadObjectType type_obj = DoeUtils.ConvertStringToToadObjectType((string)row["ObjectType"]);
                // Virtual table and view types are folded into Table and View, so their rows share
                // a key and a permission list with the plain object.
                if (type_obj == ToadObjectType.VirtualTable)
                {
                    type_obj = ToadObjectType.Table;
                }
                else if (type_obj == ToadObjectType.VirtualView)
                {
                    type_obj = ToadObjectType.View;
                }
                string securableOwner = string.Empty;

                // For major version 8 or lower, the row's schema is always the owner. For later
                // versions it is kept only for types that SecurableUtils.InSchema reports as
                // schema-scoped. For example, a Login on version 9 gets an empty owner, so its key
                // depends on name and type only.
                if (_trl.Connection.Version.Major <= 8)
                {//old databases
                    securableOwner = schema_obj_name;
                }
                else
                {
                    securableOwner = SecurableUtils.InSchema(type_obj) ? schema_obj_name : string.Empty;
                }

                securable = new SecurableObjectProperties();
                securable.Schema = securableOwner;
                securable.Name = obj_name;
                securable.TypeObject = type_obj;

                // Built-in permissions for server-level principals are looked up against "master",
                // which affects the database-level "CRDB" filter in GetBuiltinPermissions.
                string target_database = _trl.Parser.Schema;
                if (BultinPermissions.IsServerPermissions(_trl))
                {
                    target_database = "master";
                }

                // Deduplication by key: three rows for SELECT, INSERT and UPDATE on one table add
                // one securable and one list. The later rows' fresh securable objects are used
                // only to look that list up.
                if (!_permissionsList.ContainsKey(securable.Key))
                {
                    List<PermissionObjectProperties> tempPerms = GetBuiltinPermissions(securable.TypeObject, _trl.Connection, target_database, securable.Schema, securable.Name);

                    _securablesList.Add(securable);
                    _permissionsList.Add(securable.Key, tempPerms);
                }

                List<PermissionObjectProperties> perms = GetPermissions(securable);

                if (perms != null)
                {
                    foreach (PermissionObjectProperties property in perms)
                    {
                        // Matching is by permission type code, the same code that
                        // GetBuiltinPermissions stored in PermissionType.
                        if (property.PermissionType == perm_name)
                        {
                            property.SetValue((bool)row["Grant"], (bool)row["With Grant"], (bool)row["Deny"]);
                            property.PermissionGrantor = (string)row["Grantor"];

                            // For tables and views, the column names are read through a TRL for
                            // the securable itself, and then per-column flags are loaded for this
                            // permission.
                            if (securable.TypeObject == ToadObjectType.Table || securable.TypeObject == ToadObjectType.View)
                            {
                                _permissions_columns = new List<string>();

                                // CreateTrlForSecurableObject puts the owner schema in Extra[1]
                                // for tables and views, which is why the column location reads it
                                // from there.
                                ITrl trl = CreateTrlForSecurableObject(securable);

                                if (securable.TypeObject == ToadObjectType.Table)
                                {
                                    string tableColumnTrlLoc = TableTrl.GetTableTrlLocation(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[1], trl.Parser.DatabaseObject);
                                    TableColumnTrl tableColumnTrl = new TableColumnTrl(tableColumnTrlLoc + "/COLUMNS", trl.Connection);
                                        
                                    securable.ListColumns.AddRange(tableColumnTrl.ColumnNames);
                                }
                                else
                                {
                                    string viewColumnTrlLoc = ViewTrl.GetViewTrlLocation(trl.Connection, trl.Parser.Schema, trl.Parser.Extra[1], trl.Parser.DatabaseObject);
                                    Quest.Toad.SqlServer.Trl.Views.ViewColumnTrl viewColumnsTrl = new Quest.Toad.SqlServer.Trl.Views.ViewColumnTrl(viewColumnTrlLoc + "/COLUMNS", trl.Connection);

                                    securable.ListColumns.AddRange(viewColumnsTrl.ColumnNames);
                                }
                                // The source TRL is the principal's, so the column permissions are
                                // the principal's permissions on this securable's columns.
                                LoadColumnsPermissions(_trl, property, securable);
                            }
                        }

                    }
                }
            }
            // Sorting goes through an ArrayList with DoeUtils.SortArrayList. The results are then
            // copied back into the same list instance with Clear and AddRange.
            ArrayList list = new ArrayList();
            list.AddRange(_securablesList);
            DoeUtils.SortArrayList(list);
            _securablesList.Clear();
            _securablesList.AddRange(list.ToArray(typeof(SecurableObjectProperties)) as SecurableObjectProperties[]);
        }

        /// <summary>
        /// Returns one fresh entry for each code that BultinPermissions lists for the type and
        /// server version, with its display name and no flags set. For functions, procedures, views
        /// and tables it first reads the object's properties so that it can hide codes per type
        /// below.
        /// </summary>
        List<PermObjProps> GetBuiltinPermissions(ToadObjectType objectType, IConnection conn, string dbName, string objectOwner, string objectName)
        {
            bool bFun = false;
            bool isSystemObject = false;
            string location = string.Empty;
            if (objectType == ToadObjectType.Function)
            {
                location = UdfTrl.GetTrlLocation(conn, dbName, objectOwner, objectName);

                UdfPropertiesTrl trl = new UdfPropertiesTrl(location + "/PROPERTIES", conn);
                // bFun is true only for table-valued functions, and drives the "EX" and "SL"
                // filtering in the Function case.
                bFun = UdfListTrl.SqlObjectTypeAcronymToFunctionType(trl.FunctionType) == UdfType.Table;
                isSystemObject = trl.IsSystemObject;
            }
            else if (objectType == ToadObjectType.StoredProc)
            {
                location = StoredProcTrl.GetTrlLocation(conn, dbName, objectOwner, objectName);

                StoredProcPropertiesTrl trl = new StoredProcPropertiesTrl(location + "/PROPERTIES", conn);
                isSystemObject = trl.IsSystemObject;
            }
            else if (objectType == ToadObjectType.View)
            {
                location = ViewTrl.GetViewTrlLocation(conn, dbName, objectOwner, objectName);

                ViewPropertiesTrl trl = new ViewPropertiesTrl(location + "/PROPERTIES", conn);
                isSystemObject = trl.SystemView;
            }
            else if (objectType == ToadObjectType.Table)
            {
                location = TableTrl.GetTableTrlLocation(conn, dbName, objectOwner, objectName);

                TablePropertiesTrl trl = new TablePropertiesTrl(location + "/PROPERTIES", conn);
                isSystemObject = trl.SystemTable;
            }
            // Tested against the principal's type, not the securable's: server-role principals get
            // their own permission set from BultinPermissions.
            bool isServerLogin = _objectType == ToadObjectType.ServerRole;
            List<PermObjProps> tempPerms = new List<PermObjProps>();
            string[] tempPermissions = new string[0];
            string objStr = objectType.GetGlobalizedName();
            // The version comes from the principal's connection. Every caller shown passes that
            // same connection as conn.
            tempPermissions = BultinPermissions.GetObjectPermissions(objectType, _trl.Connection.Version, isServerLogin);

            if (tempPermissions != null)
            {
                foreach (string perm in tempPermissions)
                {
                    PermObjProps tempPerm = new PermObjProps();
                    tempPerm.PermissionType = perm;
                    tempPerm.PermissionName = SqlServer.Common.Utils.GetPermissionName(perm, objectType);
                    bool displayPermission = true;
                    switch (objectType)
                    {
                        // Table-valued functions hide "EX", and the others hide "SL". On major
                        // version 9 or later, system functions keep only "EX". So a system
                        // table-valued function on version 9 ends with an empty list, because "EX"
                        // is removed by the first rule and everything else by the third.
                        case ToadObjectType.Function:
                            if (bFun && string.Compare(tempPerm.PermissionType, "EX", true) == 0)
                                displayPermission = false;
                            if (!bFun && string.Compare(tempPerm.PermissionType, "SL", true) == 0)
                                displayPermission = false;
                            if (conn.Version.Major >= 9)
                            {
                                if (isSystemObject && string.Compare(tempPerm.PermissionType, "EX", true) != 0)
                                    displayPermission = false;
                            }

                            break;
                        // From major version 9, a system procedure keeps only "EX".
                        case ToadObjectType.StoredProc:
                            if (conn.Version.Major >= 9)
                            {
                                if (isSystemObject && string.Compare(tempPerm.PermissionType, "EX", true) != 0)
                                    displayPermission = false;
                            }
                            break;
                        // From major version 9, a system view keeps only "SL".
                        case ToadObjectType.View:
                            if (conn.Version.Major >= 9)
                            {
                                if (isSystemObject && string.Compare(tempPerm.PermissionType, "SL", true) != 0)
                                    displayPermission = false;
                            }
                            break;
                        case ToadObjectType.Table:
                            // Only on major version 8, a system table drops "RF".
                            if (conn.Version.Major == 8)
                            {
                                if (isSystemObject && string.Compare(tempPerm.PermissionType, "RF", true) == 0)
                                    displayPermission = false;
                            }
                            break;
                        case ToadObjectType.Database:
                            // "CRDB" is kept only when dbName equals "master" under a
                            // case-sensitive comparison, so "Master" would hide it.
                            if ((string.Compare(tempPerm.PermissionType, "CRDB", true) == 0) && (string.Compare(dbName, "master") != 0))
                            {
                                displayPermission = false;
                            }
                            break;
                        default:
                            break;
                    }
                    if (displayPermission)
                    {
                        tempPerms.Add(tempPerm);
                    }
                }
            }
            return tempPerms;
        }

        /// <summary>
        /// Builds a TRL for the securable from a parser location. Most types use _databaseName as
        /// the parser Schema and the securable name as DatabaseObject, and schema-scoped types
        /// carry the owner in Extra[1]. Types without a case, for example ServerRole or Endpoint,
        /// return null. The callers shown use it only for tables and views.
        /// </summary>
        ITrl CreateTrlForSecurableObject(SecurableObjectProperties securable)
        {
            switch (securable.TypeObject)
            {
                case ToadObjectType.XMLSchemaCollection:
                    return new XMLSchemaCollectionTrl(new TrlParser(_trl.Connection.TypeTrl) 
                                                                    { Type = "XMLSCHEMACOLLECTION", 
                                                                      Schema = _databaseName, 
                                                                      DatabaseObject = securable.Name, 
                                                                      Extra = new string[] { String.Empty, securable.Schema } }.ToString(),
                                                                    _trl.Connection);

                case ToadObjectType.Type:
                    TrlParser parser = TrlHelper.GetParser(_trl.Connection, _databaseName, securable.Schema, securable.Name);
                    parser.Type = "UDF";
                    return new UdfTrl(parser.ToString(), _trl.Connection);
                case ToadObjectType.User:
                    return new UserTrl(new TrlParser(_trl.Connection.TypeTrl) { Type = "USER", Schema = _databaseName, DatabaseObject = securable.Name }.ToString(), _trl.Connection);
                case ToadObjectType.SymmetricKey:
                    return new SymmetricKeyTrl(new TrlParser(_trl.Connection.TypeTrl) { Type = "SYMMETRICKEY", Schema = _databaseName, DatabaseObject = securable.Name}.Trl, _trl.Connection);
                case ToadObjectType.Schema:
                    return new SchemaTrl(new TrlParser(_trl.Connection.TypeTrl) { Type = "SCHEMA", Schema = _databaseName, DatabaseObject = securable.Name }.ToString(), _trl.Connection);
                case ToadObjectType.FullTextCatalog:
                    return new FullTextCatalogTrl(new TrlParser(_trl.Connection.SchemaTrl) { Type = "FULLTEXTCATALOG", Schema = _databaseName, DatabaseObject = securable.Name }.ToString(), _trl.Connection);
                case ToadObjectType.Assembly:
                    return new AssemblyTrl(new TrlParser(_trl.Connection.TypeTrl) { Type = "ASSEMBLY", Schema = _databaseName, DatabaseObject = securable.Name, Extra = new string[] { String.Empty, securable.Schema } }.ToString(), _trl.Connection);
                case ToadObjectType.AsymmetricKey:
                    return new AsymmetricKeyTrl(new TrlParser(_trl.Connection.TypeTrl) { Type = "ASYMMETRICKEY", Schema = _databaseName, DatabaseObject = securable.Name }.Trl, _trl.Connection);
                case ToadObjectType.Certificate:
                    return new CertificateTrl(new TrlParser(_trl.Connection.TypeTrl) { Type = "CERTIFICATE", Schema = _databaseName, DatabaseObject = securable.Name }.Trl, _trl.Connection);
                case ToadObjectType.Database:
                    // The database case ignores the securable's name and uses the principal's
                    // database from its own parser.
                    return new DatabaseTrl(new TrlParser(_trl.Connection.SchemaTrl) { Schema = _trl.Parser.Schema }.ToString(), _trl.Connection);
                case ToadObjectType.Table:
                    return new TableTrl(new TrlParser(_trl.Connection.TypeTrl) { Type = "TABLE", Schema = _databaseName, DatabaseObject = securable.Name, Extra = new string[] { String.Empty, securable.Schema } }.ToString(), _trl.Connection);
                case ToadObjectType.StoredProc:
                    parser = TrlHelper.GetParser(_trl.Connection, _databaseName, securable.Schema, securable.Name);
                    parser.Type = "STOREDPROC";
                    return new StoredProcTrl(parser.Trl, _trl.Connection);
                case ToadObjectType.ExtendedStoredProc:
                    parser = TrlHelper.GetParser(_trl.Connection, _databaseName, securable.Schema, securable.Name);
                    parser.Type = "EXSTOREDPROC";
                    parser.Schema = _databaseName;
                    parser.DatabaseObject = securable.Name;
                    parser.Extra = new string[] { String.Empty, securable.Schema };
                    return new ExtendedStoredProcTrl(parser.Trl, _trl.Connection);
                case ToadObjectType.View:
                    return new Quest.Toad.SqlServer.Trl.Views.ViewTrl(new TrlParser(_trl.Connection.TypeTrl) { Type = "VIEW", Schema = _databaseName, DatabaseObject = securable.Name, Extra = new string[] { string.Empty, securable.Schema } }.Trl, _trl.Connection);

                case ToadObjectType.Function:
                    parser = TrlHelper.GetParser(_trl.Connection, _databaseName, securable.Schema, securable.Name);
                    parser.Type = "UDF";
                    return new UdfTrl(parser.Trl, _trl.Connection);
                case ToadObjectType.Default:
                    TrlParser pc = TrlHelper.GetParser(_trl.Connection, _databaseName, securable.Schema, securable.Name);
                    pc.Type = "DEFAULT";
                    return new DefaultTrl(pc.Trl, _trl.Connection);
                case ToadObjectType.Rule:
                    return new RuleTrl(new TrlParser(_trl.Connection.TypeTrl) { Type = "RULE", Schema = _databaseName, DatabaseObject = securable.Name, Extra = new string[] { string.Empty, securable.Schema } }.Trl, _trl.Connection);
                case ToadObjectType.Synonym:
                    TrlParser synParser = TrlHelper.GetParser(_trl.Connection, _databaseName, securable.Schema, securable.Name);
                    synParser.Type = "SYNONYM";
                    return new SynonymTrl(synParser.Trl, _trl.Connection);
                case ToadObjectType.Login:
                    // Logins are server-scoped, so the login name goes in Schema and no database
                    // is involved.
                    return new LoginTrl(new TrlParser(_trl.Connection.TypeTrl) { Type = "LOGIN", Schema = securable.Name }.Trl, _trl.Connection);
                case ToadObjectType.Server:
                    return ServerTrl.GetTrl(_trl.Connection);
                
                case ToadObjectType.Role:
                case ToadObjectType.AppRole:
                    return new RoleTrl(new TrlParser(_trl.Connection.TypeTrl) { Type = "ROLE", Schema = _databaseName, DatabaseObject = securable.Name }.Trl, _trl.Connection);
                
                default:
                    return null;
            }
        }

        /// <summary>
        /// Appends every object of each listed type from the principal's database. There is no
        /// duplicate check and no _permissionsList entry, so GetPermissions returns a fresh empty
        /// list for these securables until one is added.
        /// </summary>
        void LoadObjects(List<ToadObjectType> listTypesObjects)
        {
            foreach (ToadObjectType type in listTypesObjects)
            {
                List<DBObjectIDStruct> objects = DatabaseObjectsLoader.GetDatabaseObjects(_trl.Connection, _trl.Parser.Schema, type);

                if (objects != null)
                {
                    foreach (DBObjectIDStruct obj in objects)
                    {
                        _securablesList.Add(new SecurableObjectProperties(obj.ObjectName, obj.SchemaName, type));
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds prop.Columns with one entry per column in securable.ListColumns, each tagged
        /// with prop's permission type. Flags are copied from the first column record whose column
        /// name and privilege code match. Columns with no record keep the defaults of a new
        /// ColumnProperties.
        /// </summary>
        void LoadColumnsPermissions(ITrl sourceTrl, PermObjProps prop, SecurableObjectProperties securable)
        {
            if (prop.Columns == null)
            {
                prop.Columns = new List<ColumnProperties>();
            }

            // Clearing first lets a repeated load replace the column entries instead of appending
            // duplicates.
            prop.Columns.Clear();

            ObjectPermissionsTrl objPermTrl = new ObjectPermissionsTrl(sourceTrl.Location + "/OBJPERMISSIONS", _trl.Connection, string.Empty, string.Empty);

            // Column-level records are queried under the virtual type: VirtualView for views, and
            // VirtualTable otherwise.
            ToadObjectType columnObjectType = ToadObjectType.VirtualTable;
            if (securable.TypeObject == ToadObjectType.View || securable.TypeObject == ToadObjectType.VirtualView)
            {
                columnObjectType = ToadObjectType.VirtualView;
            }

            List<ObjectPermissionsTrl.PermissionRecord> columnPermissions = objPermTrl.GetPermissions(columnObjectType, securable.Schema, securable.Name);

            foreach (string column in securable.ListColumns)
            {
                ColumnProperties columnProp = new ColumnProperties();
                columnProp.ColumnName = column;
                columnProp.PermissionType = prop.PermissionType;

                foreach (ObjectPermissionsTrl.PermissionRecord columnPermission in columnPermissions)
                {
                    if (columnPermission.ColumnName == column && columnPermission.PrivilegeAcronym == prop.PermissionType)
                    {
                        columnProp.Grant = columnPermission.Grant;
                        columnProp.With_Grant = columnPermission.WithGrant;
                        columnProp.Deny = columnPermission.Deny;
                        break;
                    }
                }

                prop.Columns.Add(columnProp);
            }
        }

        /// <summary>
        /// Adds only securables whose key is not already listed, and returns just those. Each one
        /// gets its columns for tables and views, and a built-in permission list for the
        /// principal's database. procDelegate runs once per input item, except for a Server item
        /// rejected because a server securable already exists, since continue skips it. For
        /// example, input of an existing table, a new view and a second Server returns only the
        /// view, with two delegate calls.
        /// </summary>
        public List<SecurableObjectProperties> AddSecurables(List<SecurableObjectProperties> listSecurablesObjects, ProcessingDelegate procDelegate)
        {
            List<SecurableObjectProperties> addedSecurables = new List<SecurableObjectProperties>();
            foreach (SecurableObjectProperties securale in listSecurablesObjects)
            {
                if (!SecurableObjectProperties.ListContain(_securablesList, securale.Key))
                {
                    // At most one Server securable can be in the list, whatever its key.
                    if (securale.TypeObject == ToadObjectType.Server)
                    {
                        bool bServerPresent = false;
                        foreach (SecurableObjectProperties sop in _securablesList)
                        {
                            if (sop.TypeObject == ToadObjectType.Server)
                            {
                                bServerPresent = true;
                                break;
                            }
                        }
                        if (bServerPresent)
                        {
                            continue;
                        }
                    }
                    if (securale.TypeObject == ToadObjectType.Table || securale.TypeObject == ToadObjectType.View)
                    {
                        ITrl trl = CreateTrlForSecurableObject(securale);
                        securale.ListColumns.AddRange(DoeUtils.GetColumns(trl));
                    }

                    _securablesList.Add(securale);
                    addedSecurables.Add(securale);

                    if (!_permissionsList.ContainsKey(securale.Key))
                    {
                        // The built-in list uses _trl.Parser.Schema as the database here, unlike
                        // the load path, which switches to "master" for server-level principals.
                        List<PermissionObjectProperties> tempPerms = GetBuiltinPermissions(securale.TypeObject, _trl.Connection, _trl.Parser.Schema, securale.Schema, securale.Name);
                        _permissionsList.Add(securale.Key, tempPerms);
                    }
                }
                if (procDelegate != null)
                {
                    procDelegate();
                }
            }
            return addedSecurables;
        }

        /// <summary>
        /// Removes the securable and its permission list by key. Either part may be absent, and a
        /// missing key is a no-op.
        /// </summary>
        public void RemoveSecurables(SecurableObjectProperties securablesObject)
        {
            SecurableObjectProperties securable = SecurableObjectProperties.FindSecurableObject(_securablesList, securablesObject.Key);

            if (securable != null)
            {
                _securablesList.Remove(securable);
            }

            if (_permissionsList.ContainsKey(securablesObject.Key))
            {
                _permissionsList.Remove(securablesObject.Key);
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Makes a deep copy for use as a baseline. It copies securables with their column names,
        /// and every permission with its name, type, flags and full column details. The clone is
        /// built by the string constructor, so it has no TRL and an empty _initialDB. The
        /// permission-level PermissionGrantor and the baseline reference are not copied.
        /// </summary>
        public object Clone()
        {
            SecurablesProperties clone = new SecurablesProperties(string.Empty);

            clone.DatabaseName = this.DatabaseName;
            clone.SchemaName = this._schemaName;
            clone.ObjectName = this.ObjectName;
            clone.ObjectType = this._objectType;

            foreach (SecurableObjectProperties securable in _securablesList)
            {
                SecurableObjectProperties cloneSecurable = new SecurableObjectProperties(securable.Name, securable.Schema, securable.TypeObject);
                foreach (string column in securable.ListColumns)
                {
                    cloneSecurable.ListColumns.Add(column);
                }
                clone.SecurablesList.Add(cloneSecurable);
            }

            foreach (string key in PermissionsList.Keys)
            {
                List<PermissionObjectProperties> tempPerms = new List<PermissionObjectProperties>();
                List<PermissionObjectProperties> perms = GetPermissions(key);
                foreach (PermissionObjectProperties perm in perms)
                {
                    PermissionObjectProperties tempPerm = new PermissionObjectProperties();
                    tempPerm.PermissionName = perm.PermissionName;
                    tempPerm.PermissionType = perm.PermissionType;
                    // Flags are copied through SetValue in the same grant, with grant, deny order
                    // that the load path uses.
                    tempPerm.SetValue(perm.Grant, perm.With_Grant, perm.Deny);
                    if (perm.Columns != null)
                    {
                        tempPerm.Columns = new List<ColumnProperties>();
                        foreach (ColumnProperties colProp in perm.Columns)
                        {
                            ColumnProperties tempColProp = new ColumnProperties();
                            tempColProp.ColumnName = colProp.ColumnName;
                            tempColProp.Grant = colProp.Grant;
                            tempColProp.With_Grant = colProp.With_Grant;
                            tempColProp.Deny = colProp.Deny;
                            tempColProp.Grantor = colProp.Grantor;
                            tempColProp.PermissionName = colProp.PermissionName;
                            tempColProp.PermissionType = colProp.PermissionType;
                            tempColProp.PrincipalName = colProp.PrincipalName;
                            tempColProp.TableName = colProp.TableName;
                            tempPerm.Columns.Add(tempColProp);
                        }
                    }
                    tempPerms.Add(tempPerm);
                }
                clone.PermissionsList.Add(key, tempPerms);
            }
            return clone;
        }

        #endregion

        /// <summary>
        /// Scripts with the names currently stored on this instance.
        /// </summary>
        public string GetPermissionsScript()
        {
            return GetPermissionsScript(this.SchemaName, this.ObjectName, this.DatabaseName);
        }

        /// <summary>
        /// Emits USE for _initialDB, doubling any ']' so the name stays inside the brackets: "a]b"
        /// becomes "USE [a]]b];". It returns empty when no initial database is set.
        /// </summary>
        public string GetUseScript()
        {
            if (!String.IsNullOrEmpty(this._initialDB))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("USE [{0}];", this._initialDB.Replace("]","]]"));
                ScriptUtils.AppendGo(sb, this.ScriptOptions);
                sb.AppendLine();
                return sb.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Stores the names, resets the USE tracking and diffs in three passes. First come
        /// securables in the baseline, compared permission by permission. Next come securables only
        /// in the current list, compared against blank permissions. Last come securables only in
        /// the baseline, scripted as full removal. The first pass matches lists by Key, while the
        /// other two match securables by SecurableName.
        /// </summary>
        public string GetPermissionsScript(string schema, string objectName, string databaseName)
        {
            this.DatabaseName = databaseName;
            this.SchemaName = schema;
            this.ObjectName = objectName;
            this._lastScriptedDB = this._initialDB;

            StringBuilder sb = new StringBuilder();
                // A baseline securable that was removed from the current list gets an empty list
                // from GetPermissions, so it yields nothing here and is handled by the third pass.
                foreach (SecurableObjectProperties sop in _originalSecurablesProperties.SecurablesList)
                {
                    List<PermissionObjectProperties> perms = _originalSecurablesProperties.GetPermissions(sop.Key);
                    List<PermissionObjectProperties> newPerms = GetPermissions(sop.Key);
                    if (perms != null && newPerms != null)
                    {
                        foreach (PermissionObjectProperties perm in perms)
                        {
                            foreach (PermissionObjectProperties newPerm in newPerms)
                            {
                                // Each baseline permission is compared with every current
                                // permission of the same name, ignoring case.
                                if (string.Compare(perm.PermissionName, newPerm.PermissionName, true) == 0 ) // Permission Names are strings that are not to be translated
                                {
                                    // Only this pass uppercases the permission name before
                                    // scripting.
                                    string script = GetScriptForPermission(sop, perm.PermissionName.ToUpper(), perm, newPerm);
                                    if (!string.IsNullOrEmpty(script))
                                    {
                                        sb.Append(script);
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (SecurableObjectProperties sop in _securablesList)
                {
                    bool bFound = false;
                    foreach (SecurableObjectProperties osop in _originalSecurablesProperties.SecurablesList)
                    {
                        if (osop.SecurableName == sop.SecurableName)
                        {
                            bFound = true;
                        }
                    }
                    if (!bFound)
                    {
                        foreach (PermissionObjectProperties perm in GetPermissions(sop.Key))
                        {
                            // A new PermissionObjectProperties serves as the old state, so only
                            // flags set on the added securable produce GRANT or DENY statements.
                            string script = GetScriptForPermission(sop, perm.PermissionName, new PermissionObjectProperties(), perm);
                            if (!string.IsNullOrEmpty(script))
                            {
                                sb.Append(script);
                            }
                        }
                    }
                }
                
                foreach (SecurableObjectProperties sop in _originalSecurablesProperties._securablesList)
                {
                    bool bFound = false;
                    foreach (SecurableObjectProperties nsop in _securablesList)
                    {
                        if (nsop.SecurableName == sop.SecurableName)
                        {
                            bFound = true;
                        }
                    }
                    if (!bFound)
                    {
                        foreach (PermissionObjectProperties perm in _originalSecurablesProperties.GetPermissions(sop.Key))
                        {
                            // The blank new state plus removeAllPermissions makes the normal path
                            // script a revoke even when it sees no change, and also revoke each
                            // old column.
                            string script = GetScriptForPermission(sop, perm.PermissionName, perm, new PermissionObjectProperties(), true);
                            if (!string.IsNullOrEmpty(script))
                            {
                                sb.Append(script);
                            }
                        }
                    }
                }

            // A result of three characters or fewer gives an empty script. Otherwise a GO is
            // appended and ScriptUtils.SqueezeScript post-processes the text.
            if (sb.ToString().Length > 3)
            {
                ScriptUtils.AppendGoCommand(sb, this.ScriptOptions);
                return ScriptUtils.SqueezeScript(sb.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// Chooses the database a statement must run in: "master" for logins and the server, the
        /// securable's own name for a database, and DatabaseName for database-scoped types.
        /// Default, Rule, ServerRole and unlisted types get none. It returns empty when there is no
        /// target or the target is unchanged, and otherwise records the target. With initial
        /// "Sales", a table, a login and then a table give no USE, then USE [master], then USE
        /// [Sales].
        /// </summary>
        string GetScriptUseForSecurableObject(SecurableObjectProperties securable)
        {
            StringBuilder sb = new StringBuilder();
            string strUse = string.Empty;
            switch (securable.TypeObject)
            {
                case ToadObjectType.Login:
                case ToadObjectType.Server:
                    strUse = "master";
                    break;
                case ToadObjectType.Database:
                    strUse = securable.Name;
                    break;
                case ToadObjectType.Assembly:
                case ToadObjectType.ExtendedStoredProc:
                case ToadObjectType.Function:
                case ToadObjectType.FullTextCatalog:
                case ToadObjectType.Schema:
                case ToadObjectType.Type:
                case ToadObjectType.StoredProc:
                case ToadObjectType.Synonym:
                case ToadObjectType.Table:
                case ToadObjectType.User:
                case ToadObjectType.View:
                case ToadObjectType.XMLSchemaCollection:                
                case ToadObjectType.SymmetricKey:
                case ToadObjectType.Certificate:
                case ToadObjectType.AsymmetricKey:
                case ToadObjectType.Role:
                case ToadObjectType.AppRole:
                    strUse = this.DatabaseName;
                    break;

                case ToadObjectType.Default:
                case ToadObjectType.Rule:
                case ToadObjectType.ServerRole:
                    break;
                default:
                    break;
            }
            if (string.IsNullOrEmpty(strUse)) return string.Empty;
            if (strUse == this._lastScriptedDB) return string.Empty;
            this._lastScriptedDB = strUse;
            sb.AppendFormat("USE {0};", DoeUtils.EncloseInSquareBrackets(strUse));            
            sb.AppendLine();
            ScriptUtils.AppendGoCommand(sb, this.ScriptOptions);
            return sb.ToString();
        }

        /// <summary>
        /// Shortcut used by the first two passes, which do not remove every permission.
        /// </summary>
        string GetScriptForPermission(SecurableObjectProperties securable, string name, PermissionObjectProperties old_perm, PermissionObjectProperties new_perm)
        {
            return GetScriptForPermission(securable, name, old_perm, new_perm, false);
        }

        /// <summary>
        /// Routes by securable type. Classes written as "CLASS :: name" go to the rare-object path.
        /// Server and database permissions go to a path without an ON clause. Type and XML schema
        /// collection use the normal path with a class prefix, and everything else uses it without
        /// one. Only the normal path receives removeAllPermissions.
        /// </summary>
        string GetScriptForPermission(SecurableObjectProperties securable, string name, PermissionObjectProperties old_perm, PermissionObjectProperties new_perm, bool removeAllPermissions)
        {
            string script = "";
            switch (securable.TypeObject)
            {
                case ToadObjectType.Login:
                    script = GetScriptForPermissionRareObject("LOGIN", securable, name, old_perm, new_perm);

                    break;
                case ToadObjectType.User:
                    script = GetScriptForPermissionRareObject("USER", securable, name, old_perm, new_perm);
                    break;
                case ToadObjectType.Role:
                    script = GetScriptForPermissionRareObject("ROLE", securable, name, old_perm, new_perm);
                    break;
                case ToadObjectType.AppRole:
                    script = GetScriptForPermissionRareObject("APPLICATION ROLE", securable, name, old_perm, new_perm);
                    break;
                case ToadObjectType.Assembly:
                    script = GetScriptForPermissionRareObject("ASSEMBLY", securable, name, old_perm, new_perm);
                    break;
                case ToadObjectType.AsymmetricKey:
                    script = GetScriptForPermissionRareObject("ASYMMETRIC KEY", securable, name, old_perm, new_perm);
                    break;
                case ToadObjectType.SymmetricKey:
                    script = GetScriptForPermissionRareObject("SYMMETRIC KEY", securable, name, old_perm, new_perm);
                    break;
                case ToadObjectType.Certificate:
                    script = GetScriptForPermissionRareObject("CERTIFICATE", securable, name, old_perm, new_perm);
                    break;
                case ToadObjectType.FullTextCatalog:
                    script = GetScriptForPermissionRareObject("FULLTEXT CATALOG", securable, name, old_perm, new_perm);
                    break;
                case ToadObjectType.Server:
                    script = GetScriptForPermissionDatabaseServer(securable, name, old_perm, new_perm);
                    break;
                case ToadObjectType.Schema:
                    script = GetScriptForPermissionRareObject("SCHEMA ", securable, name, old_perm, new_perm);
                    break;
                case ToadObjectType.Type:
                    script = GetScriptForPermissionNormal(securable, name, old_perm, new_perm, "TYPE :: ", removeAllPermissions);
                    break;
                case ToadObjectType.Database:
                    script = GetScriptForPermissionDatabaseServer(securable, name, old_perm, new_perm);
                    break;
                case ToadObjectType.ServerRole:
                    script = GetScriptForPermissionRareObject("SERVER ROLE", securable, name, old_perm, new_perm);
                    break;
                case ToadObjectType.XMLSchemaCollection:
                    script = GetScriptForPermissionNormal(securable, name, old_perm, new_perm, "XML SCHEMA COLLECTION :: ", removeAllPermissions);
                    break;
                case ToadObjectType.Endpoint:
                    script = GetScriptForPermissionRareObject("ENDPOINT", securable, name, old_perm, new_perm);
                    break;
                default:
                    script = GetScriptForPermissionNormal(securable, name, old_perm, new_perm, string.Empty, removeAllPermissions);
                    break;
            }
            return script;
        }

        /// <summary>
        /// Returns empty when all three flags are unchanged. Otherwise it writes USE if needed,
        /// then the statement for the transition, and ends with one line break. For example, old
        /// grant and new grant with grant option give "GRANT p ON CERTIFICATE :: c TO [x] WITH
        /// GRANT OPTION". Old grant with grant option and new plain grant give "REVOKE GRANT OPTION
        /// FOR ... CASCADE".
        /// </summary>
        string GetScriptForPermissionRareObject(string objectName, SecurableObjectProperties securable, string name, PermissionObjectProperties old_perm, PermissionObjectProperties new_perm)
        {
            if (old_perm.Grant == new_perm.Grant && old_perm.With_Grant == new_perm.With_Grant && old_perm.Deny == new_perm.Deny)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(GetScriptUseForSecurableObject(securable));

            if (!old_perm.With_Grant && new_perm.With_Grant)
            {
                sb.AppendFormat("GRANT {0} ON {1} :: {2} TO {3} WITH GRANT OPTION", name, objectName, securable.GetSecurableNameForScript, br(ObjectName));
            }

            if (new_perm.Grant && !new_perm.With_Grant)
            {
                if (old_perm.With_Grant)
                {
                    sb.AppendFormat("REVOKE GRANT OPTION FOR {0} ON {1} :: {2} TO {3} CASCADE", name, objectName, securable.GetSecurableNameForScript, br(ObjectName));
                }
                else
                {
                    sb.AppendFormat("GRANT {0} ON {1} :: {2} TO {3}", name, objectName, securable.GetSecurableNameForScript, br(ObjectName));
                }
            }

            if (!old_perm.Deny && new_perm.Deny)
            {
                sb.AppendFormat("DENY {0} ON {1} :: {2} TO {3} CASCADE", name, objectName, securable.GetSecurableNameForScript, br(ObjectName));
            }

            // Clearing every flag of a permission that had any flag set revokes it with CASCADE.
            if (!new_perm.Grant && !new_perm.With_Grant && !new_perm.Deny)
            {
                if (old_perm.Grant || old_perm.With_Grant || old_perm.Deny)
                {
                    sb.AppendFormat("REVOKE {0} ON {1} :: {2} TO {3} CASCADE", name, objectName, securable.GetSecurableNameForScript, br(ObjectName));
                }
            }

            sb.AppendLine();
                        
            return sb.ToString();
        }

        /// <summary>
        /// The object-level lookup reads the permission's Sub* tri-state values instead of its
        /// plain Grant, With_Grant and Deny flags.
        /// </summary>
        private static string getSqlGrantPatternStr(PermObjProps oldPermisstion, PermObjProps newPermission)
        {
            return getSqlGrantPatternStr(oldPermisstion.SubGrant, oldPermisstion.Sub_With_Grant, oldPermisstion.SubDeny, newPermission.SubGrant, newPermission.Sub_With_Grant, newPermission.SubDeny);
        }
        /// <summary>
        /// Column flags are booleans, so they are converted to the check-edit enum before the same
        /// table lookup.
        /// </summary>
        private static string getSqlGrantPatternStr(ColumnProperties oldColumnPermission, ColumnProperties newColumnPermission)
        {
            return getSqlGrantPatternStr(oldColumnPermission.Grant.ConvertToEnumCheckEditValue(), oldColumnPermission.With_Grant.ConvertToEnumCheckEditValue(), oldColumnPermission.Deny.ConvertToEnumCheckEditValue(),
                newColumnPermission.Grant.ConvertToEnumCheckEditValue(), newColumnPermission.With_Grant.ConvertToEnumCheckEditValue(), newColumnPermission.Deny.ConvertToEnumCheckEditValue());
        }
        /// <summary>
        /// Encodes old and new states as grant, with grant and deny digits and looks up a format
        /// pattern whose {0} takes "perm ON object TO principal". For example, old "110" and new
        /// "001" give "DENY {0} CASCADE". Unlisted transitions, such as an unchanged state or any
        /// state with two flags besides grant and with grant, return empty and produce no
        /// statement.
        /// </summary>
        private static string getSqlGrantPatternStr(EnumCheckEditValue oldGrant, EnumCheckEditValue oldWithGrant, EnumCheckEditValue oldDeny, EnumCheckEditValue newGrant, EnumCheckEditValue newWithGrant, EnumCheckEditValue newDeny)
        {
            // False means any value that is neither Checked nor Unchecked is encoded as "0".
            bool defaultInterpretAs = false;
            Hashtable hash = new Hashtable();
            hash.Add("000->001", "DENY {0}");
            hash.Add("000->100", "GRANT {0}");
            hash.Add("000->110", "GRANT {0} WITH GRANT OPTION");

            hash.Add("001->000", "REVOKE {0} CASCADE");
            hash.Add("001->100", "GRANT {0}");
            hash.Add("001->110", "GRANT {0} WITH GRANT OPTION");

            hash.Add("100->000", "REVOKE {0} CASCADE");
            hash.Add("100->001", "DENY {0}");
            hash.Add("100->110", "GRANT {0} WITH GRANT OPTION");

            hash.Add("110->000", "REVOKE {0} CASCADE");
            hash.Add("110->001", "DENY {0} CASCADE");
            hash.Add("110->100", "REVOKE GRANT OPTION FOR {0} CASCADE");

            string key1 = prepareKeyPropStr(oldGrant, oldWithGrant, oldDeny, newGrant, newWithGrant, newDeny, defaultInterpretAs);

            if (hash.ContainsKey(key1)) return hash[key1].ToString();

            return string.Empty;
        }

        private static string prepareKeyPropStr(EnumCheckEditValue oldGrant, EnumCheckEditValue oldWithGrant, EnumCheckEditValue oldDeny, EnumCheckEditValue newGrant, EnumCheckEditValue newWithGrant, EnumCheckEditValue newDeny, bool defaultInterpretAs)
        {
            // Produces keys of the form "100->110": three old digits, an arrow, then three new
            // digits.
            return string.Format("{0}{1}{2}->{3}{4}{5}", prepare1Symbol(oldGrant, defaultInterpretAs), prepare1Symbol(oldWithGrant, defaultInterpretAs), prepare1Symbol(oldDeny, defaultInterpretAs),
            prepare1Symbol(newGrant, defaultInterpretAs), prepare1Symbol(newWithGrant, defaultInterpretAs), prepare1Symbol(newDeny, defaultInterpretAs));
        }
        private static string prepare1Symbol(EnumCheckEditValue val, bool defaultInterpretAs)
        {
            if (val == EnumCheckEditValue.Unchecked) return "0";
            if (val == EnumCheckEditValue.Checked) return "1";
            if (defaultInterpretAs) return "1";
            return "0";
        }


        /// <summary>
        /// Returns empty when flags and columns are unchanged, unless removing everything. It
        /// builds the object-level statement from the pattern table, with additionalStr between ON
        /// and the name. When columns differ, it adds one statement per column transition, drops
        /// duplicates and orders the output: column REVOKEs first, then, if the object statement is
        /// a REVOKE, it comes before the column GRANTs and DENYs. Otherwise it comes after them.
        /// </summary>
        string GetScriptForPermissionNormal(SecurableObjectProperties securable, string name, PermissionObjectProperties old_perm, PermissionObjectProperties new_perm, string additionalStr, bool removeAllPermissions)
        {
            bool bEqualColumns = IsColumnsEqual(old_perm.Columns, new_perm.Columns);
            if (!removeAllPermissions && old_perm.Grant == new_perm.Grant && old_perm.With_Grant == new_perm.With_Grant && old_perm.Deny == new_perm.Deny && bEqualColumns) 
            {
                //not changed
                return string.Empty; 
            }
            
            //generate script
            StringBuilder script = new StringBuilder();

            
            //preapare outputs
            string patternMainStr = string.Empty;
            string sqlGrantPatternStr = getSqlGrantPatternStr(old_perm, new_perm);
            List<string> listOutput = new List<string>();

            if (!string.IsNullOrEmpty(sqlGrantPatternStr))
            {
                // USE is written only when an object-level statement exists. The second call below
                // returns empty if this one already switched to the same database.
                string useStr = GetScriptUseForSecurableObject(securable);
                script.Append(useStr);
                string str1 = string.Format("{0} ON {1}{2} TO {3}", name, additionalStr, securable.GetSecurableNameForScript,
                    br(ObjectName));
                patternMainStr = string.Format(sqlGrantPatternStr, str1);
            }

            
            if (!bEqualColumns)
            {
                if (new_perm.Columns != null)
                {

                    string useStr1 = GetScriptUseForSecurableObject(securable);
                    script.Append(useStr1);
                    foreach (ColumnProperties column in new_perm.Columns)
                    {
                        // A column absent from the old list is compared against a freshly
                        // constructed ColumnProperties.
                        ColumnProperties oldColumnPermission = new ColumnProperties();
                        if (old_perm.Columns != null)
                        {
                            foreach (ColumnProperties tempColumn in old_perm.Columns)
                            {
                                if (tempColumn.ColumnName == column.ColumnName)
                                {
                                    // No break is used, so if a name appears twice in the old
                                    // list, the last match wins.
                                    oldColumnPermission = tempColumn;
                                }
                            }
                        }

                        sqlGrantPatternStr = getSqlGrantPatternStr(oldColumnPermission, column);
                        
                        if (!string.IsNullOrEmpty(sqlGrantPatternStr))
                        {
                            // Column statements name the column in brackets after the object and
                            // never use the additionalStr class prefix.
                            string str = string.Format("{0} ON {1} ({2}) TO {3}", name, securable.GetSecurableNameForScript, br(column.ColumnName),
                                br(ObjectName));
                            string strFinal = string.Format(sqlGrantPatternStr, str);
                            listOutput.Add(strFinal);
                        }
                    }
                }

            }
            
            //prepare script
            List<string> commonOutput = new List<string>();
            List<string> elements1 = new List<string>();
            List<string> elements2 = new List<string>();
            List<string> elements3 = new List<string>();
            
            foreach (string strCurrent in listOutput)
            {
                if(commonOutput.Contains(strCurrent)) continue;
                commonOutput.Add(strCurrent);
                if (strCurrent.StartsWith("REVOKE", true, System.Globalization.CultureInfo.InvariantCulture))
                    elements2.Add(strCurrent);
                else 
                    elements1.Add(strCurrent);
            }
            foreach (string el in elements2)
            {
                script.AppendLine(el);     
            }
            // Example: old table grant "100" to new "000", with column c newly granted. The object
            // REVOKE is written first and "GRANT ... ([c]) TO ..." after it, so the column grant
            // follows the object-level revoke.
            if (patternMainStr.StartsWith("REVOKE", true, System.Globalization.CultureInfo.InvariantCulture) )
            {
                script.AppendLine(patternMainStr);
                foreach (string el in elements1)
                {
                    script.AppendLine(el);
                }
            }
            else
            {
                foreach (string el in elements1)
                {
                    script.AppendLine(el);
                }
                script.AppendLine(patternMainStr); 
            }
            //removing all permissions

            if (removeAllPermissions && old_perm != null && old_perm.Columns!=null)
            {
                // With removeAllPermissions, every old column is also diffed against a blank
                // column, whether or not the columns compared equal, so column grants and denies
                // are revoked as well.
                foreach (ColumnProperties column in old_perm.Columns)
                {
                    ColumnProperties new_Column = new ColumnProperties();

                    sqlGrantPatternStr = getSqlGrantPatternStr(column, new_Column);

                    if (!string.IsNullOrEmpty(sqlGrantPatternStr))
                    {
                        string str = string.Format("{0} ON {1} ({2}) TO {3}", name, securable.GetSecurableNameForScript, br(column.ColumnName),
                            br(ObjectName));
                        script.AppendFormat(sqlGrantPatternStr, str);
                        script.AppendLine();
                    }
                }
            } 

            return script.ToString();
        }

        /// <summary>
        /// Uses the same transitions as the rare-object path but without an ON clause, because the
        /// permission applies to the current database or to the server. CASCADE is added to DENY
        /// and REVOKE only for major version 9 or later, while REVOKE GRANT OPTION always carries
        /// it. On version 8, clearing a grant gives "REVOKE p TO [x]".
        /// </summary>
        string GetScriptForPermissionDatabaseServer(SecurableObjectProperties securable, string name, PermissionObjectProperties old_perm, PermissionObjectProperties new_perm)
        {
            string cascade = "";

            if (_trl.Connection.Version.Major >= 9) cascade = " CASCADE";

            if (old_perm.Grant == new_perm.Grant && old_perm.With_Grant == new_perm.With_Grant && old_perm.Deny == new_perm.Deny)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(GetScriptUseForSecurableObject(securable));

            if (!old_perm.With_Grant && new_perm.With_Grant)
            {
                sb.AppendFormat("GRANT {0} TO {1} WITH GRANT OPTION", name, br(ObjectName));
            }

            if (new_perm.Grant && !new_perm.With_Grant)
            {
                if (old_perm.With_Grant)
                {
                    sb.AppendFormat("REVOKE GRANT OPTION FOR {0} TO {1} CASCADE", name, br(ObjectName));
                }
                else
                {
                    sb.AppendFormat("GRANT {0} TO {1}", name, br(ObjectName));
                }
            }

            if (!old_perm.Deny && new_perm.Deny)
            {
                sb.AppendFormat("DENY {0} TO {1}{2}", name, br(ObjectName), cascade);
            }

            if (!new_perm.Grant && !new_perm.With_Grant && !new_perm.Deny)
            {
                if (old_perm.Grant || old_perm.With_Grant || old_perm.Deny)
                {
                    sb.AppendFormat("REVOKE {0} TO {1}{2}", name, br(ObjectName), cascade);
                }
            }

            sb.AppendLine();
            
            return sb.ToString();
        }

        /// <summary>
        /// Brackets a name with DoeUtils.EncloseInSquareBrackets for use as a principal or column
        /// identifier.
        /// </summary>
        private static string br(string str)
        {
            return DoeUtils.EncloseInSquareBrackets(str);
        }
        /// <summary>
        /// Two null lists are equal, and a single null list is not. When the counts differ, the
        /// result is false if a new column with any flag set has a name different from some old
        /// column. For example, old [a] and new [a, b] with b granted give false. Otherwise,
        /// columns with the same name are compared on all three flags, and any difference gives
        /// false.
        /// </summary>
        bool IsColumnsEqual(List<ColumnProperties> old_columns, List<ColumnProperties> new_columns)
        {
            if (old_columns == null && new_columns == null) return true;
            if (old_columns == null && new_columns != null) return false;
            if (old_columns != null && new_columns == null) return false;
            if (old_columns.Count != new_columns.Count)
            {
                foreach (ColumnProperties old_column in old_columns)
                {
                    foreach (ColumnProperties new_column in new_columns)
                    {
                        if (new_column.ColumnName != old_column.ColumnName)
                        {
                            if (new_column.Grant || new_column.With_Grant || new_column.Deny)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            bool result = true;
            foreach (ColumnProperties old_column in old_columns)
            {
                foreach (ColumnProperties new_column in new_columns)
                {
                    if (new_column.ColumnName == old_column.ColumnName)
                    {
                        if (new_column.Grant != old_column.Grant || new_column.With_Grant != old_column.With_Grant ||
                            new_column.Deny != old_column.Deny)
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
