/*
 * Holds the property-grid state for adding securables to a principal: the object types that apply,
 * the chosen selection mode, and the schema or owner to draw objects from. The constructor fixes
 * the type list and the mode list from the principal type and the server's major version, then
 * picks a default schema. CalculateEditable and CalculateVisible switch the schema and owner
 * fields on and off by mode and version. LoadObjectWithCurrentScheme fills the securables list by
 * querying each schema-scoped type through the static list helpers and keeping objects in the
 * chosen schema. CreateSecurableOnBasisCurrentServer appends an entry for the server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.ConnectionManager;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.StoredProcs;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Endpoints;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Schemas;
using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.SqlServer.Common.Attributes;
using System.Collections;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Permissions;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage
{
    /// <summary>
    /// OptioneSecurablesAddObjectProperties.
    /// </summary>
    /// <remarks>This class handle the properties of the object list.</remarks>
    [RelatedPropertiesPair("ObjectTypeBrowsable", "TypeObjectItems")]
    public sealed class SecurablesAddObjectProperties : BaseGlobalizedObject
    {
        /// <summary>
        /// Supplies the connection and, through Parser.Schema, the database name that every lookup
        /// here passes on; CalculateVisible and ListSchema read its connection on every call.
        /// </summary>
        private ITrl _trl = null;

        #region private variables-Properties Grid

        /// <summary>
        /// Modes offered for the Objects field; the class attribute pairs ObjectTypeBrowsable with
        /// this list through TypeObjectItems.
        /// </summary>
        private IList _listTypeObjectItems;

        /// <summary>
        /// Principal type whose permissions are edited; it decides the type list, the mode list and
        /// whether the schema fields are visible.
        /// </summary>
        private ToadObjectType _dbObjectType;
        /// <summary>
        /// Object types the principal can receive rights on; LoadObjectWithCurrentScheme walks it
        /// in insertion order.
        /// </summary>
        private List<ToadObjectType> _listObjectsTypes;

        /// <summary>
        /// Result list that LoadObjectWithCurrentScheme replaces and
        /// CreateSecurableOnBasisCurrentServer appends to.
        /// </summary>
        private List<SecurableObjectProperties> _listSecurablesObjects = null;

        private EnumSecurablesTypeObject _selectedObjectMode;

        /// <summary>
        /// One field backs both SchemaBrowsableS and SchemaBrowsableO, so a value set through
        /// either one is read back through the other.
        /// </summary>
        private ITrl _listSchema;

        #endregion

        /// <summary>
        /// Initializes a new instance of the SecurablesAddObjectProperties class.
        /// </summary>
        /// <param name="trl">The TRL.</param>
        /// <param name="dbObjectType">Type of the database object.</param>
        public SecurablesAddObjectProperties(ITrl trl, ToadObjectType dbObjectType)
        {
            _trl = trl;

            _listSecurablesObjects = new List<SecurableObjectProperties>();

            List<EnumSecurablesTypeObject> listTypeObject = new List<EnumSecurablesTypeObject>();
            
            _dbObjectType = dbObjectType;
            _listObjectsTypes = new List<ToadObjectType>();
            // Database principals (user, database role, application role) get database-level types
            // and server principals (login, server role) get server-level ones; any other type
            // leaves the list empty.
            switch (_dbObjectType)
            {
                case ToadObjectType.User:
                case ToadObjectType.DatabaseRole:
                case ToadObjectType.ApplicationRole:
                    _listObjectsTypes.Add(ToadObjectType.Database);
                    _listObjectsTypes.Add(ToadObjectType.Procedure);
                    _listObjectsTypes.Add(ToadObjectType.Table);
                    _listObjectsTypes.Add(ToadObjectType.View);
                    _listObjectsTypes.Add(ToadObjectType.Udf);
                    // Major version 9 or later adds the newer types after the first five; on
                    // version 8 the list stays Database, Procedure, Table, View, Udf.
                    if (_trl.Connection.Version.Major >= 9)
                    {
                        _listObjectsTypes.Add(ToadObjectType.ApplicationRole);
                        // On an Azure connection the user-defined type, XML schema collection,
                        // message type, route, remote service binding and assembly entries are
                        // skipped, while the others keep their relative order.
                        if (!Quest.Toad.SqlServer.Common.Utils.IsAzure(_trl.Connection))
                        {
                            _listObjectsTypes.Add(ToadObjectType.UserDefinedType);
                        }
                        if (!Quest.Toad.SqlServer.Common.Utils.IsAzure(_trl.Connection))
                        {
                            _listObjectsTypes.Add(ToadObjectType.XmlSchemaCollection);
                        }
                        if (!Quest.Toad.SqlServer.Common.Utils.IsAzure(_trl.Connection))
                        {
                            _listObjectsTypes.Add(ToadObjectType.MessageType);
                        }
                        _listObjectsTypes.Add(ToadObjectType.DatabaseRole);
                        if (!Quest.Toad.SqlServer.Common.Utils.IsAzure(_trl.Connection))
                        {
                            _listObjectsTypes.Add(ToadObjectType.Route);
                        }
                        _listObjectsTypes.Add(ToadObjectType.Queue);
                        if (!Quest.Toad.SqlServer.Common.Utils.IsAzure(_trl.Connection))
                        {
                            _listObjectsTypes.Add(ToadObjectType.RemoteServiceBinding);
                        }
                        _listObjectsTypes.Add(ToadObjectType.Service);
                        _listObjectsTypes.Add(ToadObjectType.User);
                        _listObjectsTypes.Add(ToadObjectType.Schema);
                        if (!Quest.Toad.SqlServer.Common.Utils.IsAzure(_trl.Connection))
                        {
                            _listObjectsTypes.Add(ToadObjectType.SQLAssembly);
                        }
                    }
                    break;
                // Server principals get the server itself and three server-level types, whatever
                // the version.
                case ToadObjectType.Login:
                case ToadObjectType.ServerRole:
                    _listObjectsTypes.Add(ToadObjectType.Server);
                    _listObjectsTypes.Add(ToadObjectType.Login);
                    _listObjectsTypes.Add(ToadObjectType.Endpoint);
                    _listObjectsTypes.Add(ToadObjectType.ServerRole);
                    break;
            }

            // Specific objects and all objects of the types are always offered; the third mode
            // depends on principal and version.
            listTypeObject.Add(EnumSecurablesTypeObject.SpecificObjects);
            listTypeObject.Add(EnumSecurablesTypeObject.AllObjectsOfTheTypes);
            // Database principals get a by-schema mode from version 9 on and a by-owner mode
            // before it; every other type gets the current-server mode. Example: a User on version
            // 8 gets SpecificObjects, AllObjectsOfTheTypes, AllObjectsBelongingOwner.
            if (_dbObjectType == ToadObjectType.DatabaseRole ||
                _dbObjectType == ToadObjectType.ApplicationRole ||
                _dbObjectType == ToadObjectType.User)
            {
                if (_trl.Connection.Version.Major >= 9)
                {
                    listTypeObject.Add(EnumSecurablesTypeObject.AllObjectsBelongingSchema);
                }
                else
                {
                    listTypeObject.Add(EnumSecurablesTypeObject.AllObjectsBelongingOwner);
                }
            }
            else
            {
                listTypeObject.Add(EnumSecurablesTypeObject.CurrentServer);
            }
            // Stored as IList so TypeObjectItems can expose it to the paired property.
            _listTypeObjectItems = listTypeObject;

            // A default schema is chosen only for types that are not server-permission types;
            // getSchema stores its pick in _listSchema, which is what the grid then shows.
            if (!BultinPermissions.IsServerPermissions(dbObjectType))
            {
            getSchema();
        }
        }

        #region Properties

        #region ObjectTypeBrowsable

        /// <summary>
        /// Gets or sets the selected object mode as an integer.
        /// </summary>
        /// <value>The selected object mode.</value>
        [GlobalizedName("Objects"), PropertyOrder(0)]
        [GlobalizedCategory("Properties")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(EnumThrowIntConverter<EnumSecurablesTypeObject>))]
        public int ObjectTypeBrowsable
        {
            get
            {
                return (int)SelectedObjectMode;
            }
            set
            {
                // Integers that are not members of EnumSecurablesTypeObject are ignored, leaving
                // the mode unchanged.
                if (Enum.IsDefined(typeof(EnumSecurablesTypeObject), value))
                {
                    EnumSecurablesTypeObject mode = (EnumSecurablesTypeObject)value;
                    // OnPropertiesUpdated fires only on a real change, so picking the current mode
                    // again raises nothing.
                    if (SelectedObjectMode != mode)
                    {
                        SelectedObjectMode = mode;
                        this.OnPropertiesUpdated(this, new EventArgs());
                    }
                }
            }
        }

        #endregion

        #region Schema
        /// <summary>
        /// Gets or sets the selected schema.
        /// </summary>
        /// <value>The selected schema.</value>
        [GlobalizedName("Schema"), PropertyOrder(10)]
        [GlobalizedCategory("Properties")]
        [TrlEditor("ListSchema", TrlDisplayType.FullName)]
        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]

        public ITrl SchemaBrowsableS
        {
            get
            {
                return _listSchema;
            }
            set
            {
                // Writes the same field as SchemaBrowsableO, so the choice holds whichever of the
                // two is visible.
                _listSchema = value;
            }
        }

        /// <summary>
        /// Gets or sets the selected owner.
        /// </summary>
        /// <value>The selected owner.</value>
        [GlobalizedName("Owner"), PropertyOrder(10)]
        [GlobalizedCategory("Properties")]
        [TrlEditor("ListSchema", TrlDisplayType.FullName)]
        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]

        public ITrl SchemaBrowsableO
        {
            get
            {
                return _listSchema;
            }
            set
            {
                _listSchema = value;
            }
        }
        #endregion

        /// <summary>
        /// Picks a default: an existing choice, else the entry named dbo, else the first entry; it
        /// returns null when ListSchema is not a SqlTrl or has no entries.
        /// </summary>
        private ITrl getSchema()
        {
            // An existing choice wins, so calling this again does not reset the user's pick.
            if (_listSchema != null) return _listSchema;
            // On version 9 and later this is a schema list; before it, a user list, so the same
            // dbo-or-first rule picks an owner.
            SqlTrl schemasList = ListSchema as SqlTrl;
            if (schemasList != null)
            {
                foreach (ITrl trl in schemasList.GetTrls())
                {
                    // The string comparison is exact and case-sensitive, so an entry named DBO
                    // would not match.
                    if (trl.Name == "dbo")
                    {
                        _listSchema = trl;
                        break;
                    }
                }
                // With no dbo entry and an empty list the field stays null.
                if (_listSchema == null && schemasList.GetTrls().Count > 0)
                {
                    _listSchema = schemasList.GetTrls()[0];
                }
            }
            return _listSchema;
        }

        /// <summary>
        /// Gets or sets the type object items. The content of the list is a collection of EnumSecurablesTypeObject.
        /// </summary>
        /// <value>The type object items.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IList TypeObjectItems
        {
            get
            {
                return _listTypeObjectItems;
            }
            set
            {
                if (_listTypeObjectItems != value)
                {
                    _listTypeObjectItems = value;
                }
            }
        }

        /// <summary>
        /// Gets the list schema.
        /// </summary>
        /// <value>The list schema.</value>
        [Browsable(false)]
        public ITrl ListSchema
        {
            get
            {
                // Each read calls the list factory again for the database named by
                // _trl.Parser.Schema; version 9 and later list schemas, older servers list users,
                // who act as owners.
                if (_trl.Connection.Version.Major >= 9)
                {
                    return SchemaListTrl.GetSchemaListTrl(_trl.Connection, _trl.Parser.Schema);
                }
                else
                {
                    return Quest.Toad.SqlServer.Trl.Users.UserListTrl.GetUserListTrl(_trl.Connection, _trl.Parser.Schema);
                }
            }
        }

        /// <summary>
        /// Gets or sets the list securables objects.
        /// </summary>
        /// <value>The list securables objects.</value>
        [Browsable(false)]
        public List<SecurableObjectProperties> ListSecurablesObjects
        {
            get
            {
                return _listSecurablesObjects;
            }
            set
            {
                _listSecurablesObjects = value;
            }
        }

        /// <summary>
        /// Gets or sets the list objects types.
        /// </summary>
        /// <value>The list objects types.</value>
        [Browsable(false)]
        public List<ToadObjectType> ListObjectsTypes
        {
            get
            {
                return _listObjectsTypes;
            }
            set
            {
                _listObjectsTypes = value;
            }
        }

        /// <summary>
        /// Gets or sets the selected object mode.
        /// </summary>
        /// <value>The selected object mode.</value>
        [Browsable(false)]
        public EnumSecurablesTypeObject SelectedObjectMode
        {
            get
            {
                return _selectedObjectMode;
            }
            set
            {
                // Setting this directly skips the change event that ObjectTypeBrowsable raises.
                _selectedObjectMode = value;
            }
        } 

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Calculates the editable.
        /// </summary>
        protected override void CalculateEditable()
        {
            SetEditable("ObjectTypeBrowsable", true);
            // Only the field matching the current mode is editable; in the other modes both schema
            // fields are read-only.
            SetEditable("SchemaBrowsableS", SelectedObjectMode == EnumSecurablesTypeObject.AllObjectsBelongingSchema);
            SetEditable("SchemaBrowsableO", SelectedObjectMode == EnumSecurablesTypeObject.AllObjectsBelongingOwner);
        }

        /// <summary>
        /// Calculates the visible.
        /// </summary>
        protected override void CalculateVisible()
        {
            // Version 8 and below counts as old: the owner field is shown there and the schema
            // field from version 9 on, matching the constructor's by-owner and by-schema modes.
            bool IsOldVersion = (_trl.Connection.Version.Major <= 8);
            SetVisible("ObjectTypeBrowsable", true);
            // Logins never see either field; every other principal type, server roles included,
            // sees one of them.
            SetVisible("SchemaBrowsableS", (_dbObjectType != ToadObjectType.Login && !IsOldVersion));
            SetVisible("SchemaBrowsableO", (_dbObjectType != ToadObjectType.Login && IsOldVersion));
        } 

        #endregion

        #region Public Methods
        /// <summary>
        /// Loads the object with current scheme.
        /// </summary>
        /// <returns></returns>
        public int LoadObjectWithCurrentScheme()
        {
            // Rebuilds the securables list with every object of the listed types whose schema name
            // equals the chosen schema, and returns how many were added.
            int count = 0;
            // The old list is dropped first, so with no schema chosen the result is an empty list
            // and 0.
            _listSecurablesObjects = new List<SecurableObjectProperties>();
            // SchemaBrowsableS shares its field with SchemaBrowsableO, so on older servers this is
            // the chosen owner.
            if (SchemaBrowsableS != null && !string.IsNullOrEmpty(SchemaBrowsableS.Name))
            {
                System.Collections.ArrayList list = new System.Collections.ArrayList();
                foreach (ToadObjectType it in ListObjectsTypes)
                {
                    // Database is passed over, and SecurableUtils.InSchema then drops each type
                    // for which it returns false.
                    if (it == ToadObjectType.Database) continue;

                    if (!SecurableUtils.InSchema(it)) continue;

                    List<DBObjectIDStruct> objects = null;
                    // Tables, views, procedures and functions go through the static helpers below,
                    // which apply the system-object rules; other types go through
                    // DatabaseObjectsLoader.
                    if (it == ToadObjectType.Table)
                    {
                        objects = GetTablesList(_trl.Connection, _trl.Parser.Schema);
                    }
                    else if (it == ToadObjectType.View)
                    {
                        objects = GetViewsList(_trl.Connection, _trl.Parser.Schema);
                    }
                    else if (it == ToadObjectType.Procedure)
                    {
                        objects = GetProceduresList(_trl.Connection, _trl.Parser.Schema);
                    }
                    else if (it == ToadObjectType.Udf)
                    {
                        objects = GetFunctionsList(_trl.Connection, _trl.Parser.Schema);
                    }
                    else
                    {
                        objects = DatabaseObjectsLoader.GetDatabaseObjects(
                            _trl.Connection, 
                            _trl.Parser.Schema,
                            it
                            );
                    }

                    if (objects != null)
                    {
                        foreach (DBObjectIDStruct objectIdStruct in objects)
                        {
                            // Schema and type must both match. Example: with schema Sales chosen,
                            // table dbo.Orders is dropped and view Sales.V is kept.
                            if (objectIdStruct.SchemaName == SchemaBrowsableS.Name && objectIdStruct.ObjectType == it)
                            {
                                SecurableObjectProperties objectProperties =
                                    new SecurableObjectProperties(
                                        objectIdStruct.ObjectName,
                                        objectIdStruct.SchemaName,
                                        it);
                                list.Add(objectProperties);
                                // The count rises once per item added, so it equals the final
                                // list's length.
                                count++;
                            }
                        }
                    }
                }
                if (list != null && list.Count > 0)
                {
                    // The items are sorted before they are copied, so the final order follows that
                    // sort rather than the order of the types.
                    DoeUtils.SortArrayList(list);
                    foreach (SecurableObjectProperties objectProperties in list)
                    {
                        _listSecurablesObjects.Add(objectProperties);
                    }
                }
            }
            return count;
        }

        #region Object lists
        /// <summary>
        /// Gets the tables list.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="database">The database.</param>
        /// <returns></returns>
        public static List<DBObjectIDStruct> GetTablesList(IConnection connection, string database)
        {
            // The database argument is a database name; each kept table records its schema from
            // Parser.Extra[1] and its database from Parser.Schema.
            List<DBObjectIDStruct> temp = new List<DBObjectIDStruct>();
            TableListTrl tableTrlList = TableListTrl.GetTableListTrl(connection, database);
            
            foreach (TableTrl sp in tableTrlList.GetTrls())
            {
                // System tables are kept only when listing master; non-system tables are always
                // kept.
                if (allowSystem(connection, database, (bool)sp.SystemObject))
                {
                    DBObjectIDStruct idStruct = new DBObjectIDStruct(sp.Parser.DatabaseObject, ToadObjectType.Table);
                    idStruct.SchemaName = sp.Parser.Extra[1];
                    idStruct.DatabaseName = sp.Parser.Schema;
                    idStruct.Tag = new DBObjectAdditionalInfoStruct() { IsSystem = sp.SystemObject, IsClr = false };
                    temp.Add(idStruct);
                }
            }
            return (temp);
        }
        /// <summary>
        /// Gets the views list.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="database">The database.</param>
        /// <returns></returns>
        public static List<DBObjectIDStruct> GetViewsList(IConnection connection, string database)
        {
            // Same steps as GetTablesList, applied to views.
            List<DBObjectIDStruct> temp = new List<DBObjectIDStruct>();
            ViewListTrl viewTrlList = ViewListTrl.GetViewListTrl(connection, database);

            foreach (ViewTrl sp in viewTrlList.GetTrls())
            {
                if (allowSystem(connection, database, (bool)sp.SystemObject))
                {
                    DBObjectIDStruct idStruct = new DBObjectIDStruct(sp.Parser.DatabaseObject, ToadObjectType.View);
                    idStruct.SchemaName = sp.Parser.Extra[1];
                    idStruct.DatabaseName = sp.Parser.Schema;
                    idStruct.Tag = new DBObjectAdditionalInfoStruct() { IsSystem = sp.SystemObject, IsClr = false };
                    temp.Add(idStruct);
                }
            }
            return (temp);
        }

        /// <summary>
        /// Gets the procedures list.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="database">The database.</param>
        /// <returns></returns>
        public static List<DBObjectIDStruct> GetProceduresList(IConnection connection, string database)
        {
            List<DBObjectIDStruct> temp = new List<DBObjectIDStruct>();
            StoredProcListTrl spTrlList = StoredProcListTrl.GetStoredProcListTrl(connection, database);
            
            foreach (StoredProcTrl sp in spTrlList.GetTrls())
            {
                // allowClr returns true, so CLR procedures are kept, and their CLR flag is still
                // recorded in Tag.
                if (allowSystem(connection, database, (bool) sp.SystemObject) &&
                    allowClr(connection, database, (bool) sp.IsCLRType))
                {
                    DBObjectIDStruct idStruct = new DBObjectIDStruct(sp.Parser.DatabaseObject, ToadObjectType.Procedure);
                    idStruct.SchemaName = sp.Parser.Extra[1];
                    idStruct.DatabaseName = sp.Parser.Schema;
                    idStruct.Tag = new DBObjectAdditionalInfoStruct() { IsSystem = sp.SystemObject, IsClr = sp.IsCLRType };
                    temp.Add(idStruct);
                }
            }
            return (temp);
        }

        /// <summary>
        /// Gets the functions list.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="database">The database.</param>
        /// <returns></returns>
        public static List<DBObjectIDStruct> GetFunctionsList(IConnection connection, string database)
        {
            List<DBObjectIDStruct> temp = new List<DBObjectIDStruct>();
            UdfListTrl udfTrlList = UdfListTrl.GetUdfListTrl(connection, database);
            
            foreach (UdfTrl sp in udfTrlList.GetTrls())
            {
                // A third check drops system functions owned by system_function_schema in master
                // on a version 8 server, and keeps the same function on version 9.
                if (allowSystem(connection, database, (bool) sp.SystemObject) &&
                    allowClr(connection, database, (bool) sp.IsCLRType) &&
                    allowSystemFunction(connection, database, sp.Parser.Extra[1], (bool)sp.SystemObject))
                {
                    DBObjectIDStruct idStruct = new DBObjectIDStruct(sp.Parser.DatabaseObject, ToadObjectType.Udf);
                    idStruct.SchemaName = sp.Parser.Extra[1];
                    idStruct.DatabaseName = sp.Parser.Schema;
                    idStruct.Tag = new DBObjectAdditionalInfoStruct() { IsSystem = sp.SystemObject, IsClr = sp.IsCLRType };
                    temp.Add(idStruct);
                }
            }
            return (temp);
        }
        /// <summary>
        /// Gets the endpoints list.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns></returns>
        public static List<DBObjectIDStruct> GetEndpointsList(IConnection connection)
        {
            // Endpoints are server-level, so schema and database names are empty strings and no
            // system filter applies.
            List<DBObjectIDStruct> temp = new List<DBObjectIDStruct>();
            EndpointListTrl endpointTrlList = EndpointListTrl.GetTrl(connection);
            
            foreach (string sp in endpointTrlList.EndpointsList)
            {
                DBObjectIDStruct idStruct = new DBObjectIDStruct(sp, ToadObjectType.Endpoint);
                idStruct.SchemaName = string.Empty;
                idStruct.DatabaseName = string.Empty;
                idStruct.Tag = new DBObjectAdditionalInfoStruct() { IsSystem = false, IsClr = false };
                temp.Add(idStruct);
            }
            return (temp);
        }

        /// <summary>
        /// Gets the server roles list.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns></returns>
        public static List<DBObjectIDStruct> GetServerRolesList(IConnection connection)
        {
            List<DBObjectIDStruct> temp = new List<DBObjectIDStruct>();
            ServerRoleListTrl tsqlServerRoleTrl = ServerRoleListTrl.GetTrl(connection);
            
            foreach (ServerRoleTrl sp in tsqlServerRoleTrl.GetTrls())
            {
                // Only roles whose IsFixedRole is false are listed, with empty schema and database
                // names.
                if (!sp.IsFixedRole)
                {
                    DBObjectIDStruct idStruct = new DBObjectIDStruct(sp.Name, ToadObjectType.ServerRole);
                    idStruct.SchemaName = string.Empty;
                    idStruct.DatabaseName = string.Empty;
                    idStruct.Tag = new DBObjectAdditionalInfoStruct() { IsSystem = false, IsClr = false };
                    temp.Add(idStruct);
                }
            }
            return (temp);
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Non-system objects always pass; system objects pass only when currentDb is exactly
        /// master. Example: a system view in msdb returns false. The connection argument is not
        /// read.
        /// </summary>
        private static bool allowSystem(IConnection connection, string currentDb, bool isSystem)
        {
            bool allow = !isSystem;
            if (isSystem)
            {
                allow = (currentDb == "master");
            }
            return allow;
        }

        /// <summary>
        /// Returns false in exactly one case: master, version 8, owner system_function_schema and a
        /// system object. Every other combination returns true.
        /// </summary>
        private static bool allowSystemFunction(IConnection connection, string currentDb, string owner, bool isSystem)
        {
            bool allow = currentDb == "master" &&
                            connection.Version.Major == 8 && owner == "system_function_schema"
                            && isSystem;
            return !allow;
        }

        /// <summary>
        /// Returns true for every input, so no object is excluded for being CLR.
        /// </summary>
        private static bool allowClr(IConnection connection, string currentDb, bool isClr)
        {
            return true;
        }
        #endregion

        #endregion

        /// <summary>
        /// Creates the securable on basis current server.
        /// </summary>
        public void CreateSecurableOnBasisCurrentServer()
        {
            // Names the server securable by the connect options' full instance name in upper case,
            // with an empty schema; the cast requires the connect options to be a
            // SqlServerConnectMediator.
            SecurableObjectProperties objectProperties =
                            new SecurableObjectProperties(
                                ((SqlServerConnectMediator)_trl.Connection.ConnectOptions).FullInstanceName.ToUpper(),
                                string.Empty, 
                                ToadObjectType.Server
                                );
            // Appends without clearing, so each call adds another server entry.
            _listSecurablesObjects.Add(objectProperties);
        }
    }
}
