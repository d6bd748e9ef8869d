/*
 * Shows a checked list of object types and turns the checked ones into one flat list of securable
 * objects read through the editor's connection. Initialize must run first: it stores the ITrl and
 * fills _types and the list box side by side, so a checked index is also a position in _types.
 * SelectDBObjects walks SelectTypes and calls LoadObjects only the first time a type is needed,
 * keeping each type's result in _objectsByType until the next Initialize. Changes to the check
 * marks reach listeners through OnSelectTypeObject only after the list box has applied them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.ConnectionManager;
using Quest.Toad.Db;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Permissions;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage
{
    /// <summary>
    /// The object types a securable can be of, each with a check box; the objects of the checked
    /// types are read from the server of the editor's connection.
    /// </summary>
    public class SecureblesSelectObjectsTypesControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
    {
        private System.ComponentModel.IContainer components = null;
        private CheckedListBox _listTypes;

        private ITrl _trl;
        /// <summary>
        /// Holds the types in the same order as the list box items, which is what lets SelectTypes
        /// turn a checked index back into its type.
        /// </summary>
        private readonly List<ToadObjectType> _types = new List<ToadObjectType>();
        /// <summary>
        /// Objects read per type, so checking a type again does not query again.
        /// </summary>
        private readonly Dictionary<ToadObjectType, List<SecurableObjectProperties>> _objectsByType = new Dictionary<ToadObjectType, List<SecurableObjectProperties>>();

        /// <summary>
        /// Raised after a type is checked or unchecked.
        /// </summary>
        public event EventHandler OnSelectTypeObject;

        public SecureblesSelectObjectsTypesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lists the given object types, none checked.
        /// </summary>
        public void Initialize(ITrl trl, List<ToadObjectType> listTypesObjects)
        {
            _trl = trl;
            // The three collections are cleared together so indices stay aligned and no objects
            // cached under the previous ITrl are reused.
            _types.Clear();
            _objectsByType.Clear();
            _listTypes.Items.Clear();
            // A null list leaves the control empty, so SelectTypes and SelectDBObjects both return
            // empty lists.
            if (listTypesObjects == null)
                return;
            foreach (ToadObjectType type in listTypesObjects)
            {
                _types.Add(type);
                _listTypes.Items.Add(DoeUtils.GetGlobalizedName(type), false);
            }
        }

        /// <summary>
        /// The checked object types.
        /// </summary>
        [Browsable(false)]
        public List<ToadObjectType> SelectTypes
        {
            get
            {
                List<ToadObjectType> types = new List<ToadObjectType>();
                // CheckedIndices runs in list order, so the result follows the order given to
                // Initialize, not the order in which boxes were checked.
                foreach (int index in _listTypes.CheckedIndices)
                    types.Add(_types[index]);
                return types;
            }
        }

        /// <summary>
        /// All the objects of the checked types.
        /// </summary>
        [Browsable(false)]
        public List<SecurableObjectProperties> SelectDBObjects
        {
            get
            {
                List<SecurableObjectProperties> objects = new List<SecurableObjectProperties>();
                foreach (ToadObjectType type in SelectTypes)
                {
                    List<SecurableObjectProperties> objectsOfType;
                    // Reading this property is what runs the queries. Example: check Table and
                    // View and read it, so both are loaded. Then uncheck View and read again:
                    // Table comes from the cache and nothing is queried. Empty results are cached
                    // too, so a type with no objects is never queried twice.
                    if (!_objectsByType.TryGetValue(type, out objectsOfType))
                    {
                        objectsOfType = LoadObjects(type);
                        _objectsByType.Add(type, objectsOfType);
                    }
                    objects.AddRange(objectsOfType);
                }
                return objects;
            }
        }

        /// <summary>
        /// The objects of one type: server-level types from the server, the others from the
        /// database of the principal.
        /// </summary>
        private List<SecurableObjectProperties> LoadObjects(ToadObjectType type)
        {
            List<SecurableObjectProperties> result = new List<SecurableObjectProperties>();
            // Without an ITrl every type gives an empty list, and the caller caches that empty
            // list like any other result.
            if (_trl == null)
                return result;

            IConnection connection = _trl.Connection;
            // For server permissions the database argument is null. Otherwise the parser's Schema
            // value is passed as the database.
            string database = BultinPermissions.IsServerPermissions(_trl) ? null : _trl.Parser.Schema;
            // The Server type needs no query. It gives one entry named after the upper-cased
            // instance name with an empty schema. The cast throws InvalidCastException if
            // ConnectOptions is not a SqlServerConnectMediator.
            if (type == ToadObjectType.Server)
            {
                result.Add(new SecurableObjectProperties(((SqlServerConnectMediator)connection.ConnectOptions).FullInstanceName.ToUpper(), string.Empty, ToadObjectType.Server));
                return result;
            }

            List<DBObjectIDStruct> objects;
            // Endpoints and server roles are read without a database. Any type not named here
            // falls through to DatabaseObjectsLoader.
            switch (type)
            {
                case ToadObjectType.Table:
                    objects = SecurablesAddObjectProperties.GetTablesList(connection, database);
                    break;
                case ToadObjectType.View:
                    objects = SecurablesAddObjectProperties.GetViewsList(connection, database);
                    break;
                case ToadObjectType.Procedure:
                    objects = SecurablesAddObjectProperties.GetProceduresList(connection, database);
                    break;
                case ToadObjectType.Udf:
                    objects = SecurablesAddObjectProperties.GetFunctionsList(connection, database);
                    break;
                case ToadObjectType.Endpoint:
                    objects = SecurablesAddObjectProperties.GetEndpointsList(connection);
                    break;
                case ToadObjectType.ServerRole:
                    objects = SecurablesAddObjectProperties.GetServerRolesList(connection);
                    break;
                default:
                    objects = DatabaseObjectsLoader.GetDatabaseObjects(connection, database, type);
                    break;
            }

            // A null list from a loader counts as no objects.
            if (objects != null)
            {
                foreach (DBObjectIDStruct objectIdStruct in objects)
                {
                    result.Add(new SecurableObjectProperties(objectIdStruct.ObjectName, objectIdStruct.SchemaName, type));
                }
            }
            return result;
        }

        private void _listTypes_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // The check state changes after this event, so the listeners are told once it has.
            BeginInvoke(new MethodInvoker(delegate
            {
                // An exception thrown by a listener is reported through NotificationManager, so it
                // does not escape the posted callback.
                try
                {
                    if (OnSelectTypeObject != null)
                        OnSelectTypeObject(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    NotificationManager.Exception(this, ex);
                }
            }));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// CheckOnClick makes one click toggle an item, so each click raises ItemCheck once.
        /// </summary>
        private void InitializeComponent()
        {
            this._listTypes = new System.Windows.Forms.CheckedListBox();
            this.SuspendLayout();
            // 
            // _listTypes
            // 
            this._listTypes.CheckOnClick = true;
            this._listTypes.Dock = System.Windows.Forms.DockStyle.Fill;
            this._listTypes.IntegralHeight = false;
            this._listTypes.Name = "_listTypes";
            this._listTypes.TabIndex = 0;
            this._listTypes.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this._listTypes_ItemCheck);
            // 
            // SecureblesSelectObjectsTypesControl
            // 
            this.Controls.Add(this._listTypes);
            this.Name = "SecureblesSelectObjectsTypesControl";
            this.Size = new System.Drawing.Size(300, 160);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
