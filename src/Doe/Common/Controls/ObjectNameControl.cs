namespace Quest.Toad.SqlServer.Doe.Common.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using Quest.Toad.Db;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Trl.Databases;
    using Quest.Toad.SqlServer.Trl.Schemas;

    /// <summary>
    /// The header of an object editor that names the object: its database, its schema, the object
    /// it belongs to (the table of a column or index) and its name, each on its own line of a
    /// HeaderControl. Which lines are shown depends on the ActivateControl overload the editor
    /// calls. The database and schema lists come from the connection; only the name can be
    /// edited when an object is altered.
    /// <p>Editors add their own lines under the name (AddControlToHeader) and may ask for an extra
    /// drop-down line (ActivateAdditionalDropDown). MissingNameExceptionPlace is the control an
    /// editor points its error at when the name is missing.</p>
    /// </summary>
    public class ObjectNameControl : XtraUserControl
    {
        #region Fields

        private const string HeaderControlName = "DOEHeaderControl";

        private readonly HeaderControl _header;
        private readonly ComboBoxEdit _comboDatabase;
        private readonly ComboBoxEdit _comboSchema;
        private readonly ComboBoxEdit _comboContainer;
        private readonly TextEdit _textName;

        private Control _databaseErrorPlace;
        private Control _schemaErrorPlace;
        private Control _containerErrorPlace;
        private Control _nameErrorPlace;
        private SqlServerTrlComboBoxEdit _additionalDropDown;

        private IConnection _connection;
        private ITrl _trl;
        private EnumActionType _actionType = EnumActionType.Create;
        private bool _showDatabase;
        private bool _showSchema;
        private bool _showContainer;
        private bool _databaseListForcedDisabled;
        private bool _containerListForcedDisabled;
        private bool _canGiveFocus = true;
        private bool _filling;
        private bool _headerBuilt;
        private string _lastDatabaseName;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the object name changes.
        /// </summary>
        public event EventHandler ObjectNameChanged;

        /// <summary>
        /// Raised when another database is chosen.
        /// </summary>
        public event EventHandler DataBaseNameChanged;

        /// <summary>
        /// Raised when another schema is chosen.
        /// </summary>
        public event EventHandler SchemaNameChanged;

        /// <summary>
        /// Raised when the text of any line of the header changes, so editors can reset their
        /// errors.
        /// </summary>
        public event EventHandler TextAnyDataChanged;

        #endregion

        #region Constructor

        public ObjectNameControl()
        {
            _header = new HeaderControl();
            _header.Name = HeaderControlName;
            _header.Dock = DockStyle.Fill;
            _header.TextChanged += delegate(object sender, EventArgs e) { OnTextAnyDataChanged(); };
            _header.MinimalSizeChanged += delegate(object sender, EventArgs e) { Height = _header.MinimumSize.Height; };

            _comboDatabase = new ComboBoxEdit();
            _comboDatabase.Name = "comboDatabase";
            _comboDatabase.EditValueChanged += comboDatabase_EditValueChanged;

            _comboSchema = new ComboBoxEdit();
            _comboSchema.Name = "comboSchema";
            _comboSchema.EditValueChanged += comboSchema_EditValueChanged;

            _comboContainer = new ComboBoxEdit();
            _comboContainer.Name = "comboContainer";

            _textName = new TextEdit();
            _textName.Name = "textName";
            _textName.EditValueChanged += textName_EditValueChanged;

            Name = "ObjectNameControl";
            Controls.Add(_header);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The object's name.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ObjectName
        {
            get { return _textName.Text; }
            set { _textName.Text = value ?? string.Empty; }
        }

        /// <summary>
        /// The object's database.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DatabaseName
        {
            get { return _comboDatabase.Text; }
            set { _comboDatabase.EditValue = value; }
        }

        /// <summary>
        /// The object's schema (owner on SQL Server 2000).
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SchemaName
        {
            get { return _comboSchema.Text; }
            set { _comboSchema.EditValue = value; }
        }

        /// <summary>
        /// The control an error about the name points at.
        /// </summary>
        [Browsable(false)]
        public Control MissingNameExceptionPlace
        {
            get { return _nameErrorPlace ?? _textName; }
        }

        /// <summary>
        /// Whether the control takes the focus when it is given to it (the name editor gets it).
        /// </summary>
        [DefaultValue(true)]
        public bool CanGiveFocus
        {
            get { return _canGiveFocus; }
            set { _canGiveFocus = value; }
        }

        /// <summary>
        /// The extra drop-down line; null until ActivateAdditionalDropDown adds it.
        /// </summary>
        [Browsable(false)]
        public SqlServerTrlComboBoxEdit AdditionalDropDown
        {
            get { return _additionalDropDown; }
        }

        #endregion

        #region Activation

        /// <summary>
        /// For a new object at the location: its database and schema (the user's default schema),
        /// and an empty name.
        /// </summary>
        public void ActivateControl(ITrl trl)
        {
            string databaseName = trl == null || trl.Parser == null ? null : trl.Parser.Schema;
            string schemaName = trl == null || trl.Connection == null ? null : GetDefaultSchemaName(trl);
            Activate(trl, EnumActionType.Create, true, true, false, databaseName, schemaName, null, string.Empty);
        }

        /// <summary>
        /// For a new object of the database, which has no schema (a schema, a user).
        /// </summary>
        public void ActivateControl(ITrl trl, string databaseName)
        {
            Activate(trl, EnumActionType.Create, true, false, false, databaseName, null, null, string.Empty);
        }

        /// <summary>
        /// For an object of the server, known by its name alone.
        /// </summary>
        public void ActivateControl(string objectName, ITrl trl, EnumActionType actionType)
        {
            Activate(trl, actionType, false, false, false, null, null, null, objectName);
        }

        /// <summary>
        /// For an object of a database that has no schema.
        /// </summary>
        public void ActivateControl(string databaseName, string objectName, ITrl trl, EnumActionType actionType)
        {
            Activate(trl, actionType, true, false, false, databaseName, null, null, objectName);
        }

        /// <summary>
        /// For an object of a database and schema; showSchema false hides the schema line (for
        /// objects that have an owner rather than a schema).
        /// </summary>
        public void ActivateControl(string databaseName, string schemaName, string objectName, ITrl trl, EnumActionType actionType, bool showSchema)
        {
            Activate(trl, actionType, true, showSchema, false, databaseName, schemaName, null, objectName);
        }

        /// <summary>
        /// For an object that belongs to another (a column or index of a table or view): database,
        /// schema, the owning object and the name.
        /// </summary>
        public void ActivateControl(string databaseName, string schemaName, string containerName, string objectName, ITrl trl, EnumActionType actionType, ToadObjectType objectType)
        {
            Activate(trl, actionType, true, true, !string.IsNullOrEmpty(containerName), databaseName, schemaName, containerName, objectName);
        }

        private void Activate(ITrl trl, EnumActionType actionType, bool showDatabase, bool showSchema, bool showContainer,
            string databaseName, string schemaName, string containerName, string objectName)
        {
            _trl = trl;
            _connection = trl == null ? null : trl.Connection;
            _actionType = actionType;
            _showDatabase = showDatabase;
            _showSchema = showSchema;
            _showContainer = showContainer;

            BuildHeader();

            _filling = true;
            try
            {
                FillDatabases();
                _comboDatabase.EditValue = databaseName;
                _lastDatabaseName = databaseName;
                FillSchemas();
                _comboSchema.EditValue = schemaName;
                _comboContainer.Properties.Items.Clear();
                if (!string.IsNullOrEmpty(containerName))
                {
                    _comboContainer.Properties.Items.Add(containerName);
                }
                _comboContainer.EditValue = containerName;
                _textName.Text = objectName ?? string.Empty;
            }
            finally
            {
                _filling = false;
            }
            UpdateEditable();
        }

        private void BuildHeader()
        {
            if (_headerBuilt)
            {
                return;
            }
            _headerBuilt = true;
            if (_showDatabase)
            {
                _header.Add(Global.GetString(typeof(ObjectNameControl), "&Database:"), _comboDatabase, out _databaseErrorPlace);
            }
            if (_showSchema)
            {
                _header.Add(Global.GetString(typeof(ObjectNameControl), "&Schema:"), _comboSchema, out _schemaErrorPlace);
            }
            if (_showContainer)
            {
                _header.Add(Global.GetString(typeof(ObjectNameControl), "&Object:"), _comboContainer, out _containerErrorPlace);
            }
            _header.Add(Global.GetString(typeof(ObjectNameControl), "&Name:"), _textName, out _nameErrorPlace);
            Height = _header.MinimumSize.Height;
        }

        private static string GetDefaultSchemaName(ITrl trl)
        {
            try
            {
                return SqlServer.Common.Utils.GetDefaultOrFilteredSchemaName(trl);
            }
            catch (System.Data.Common.DbException)
            {
                return "dbo";
            }
        }

        #endregion

        #region Lists

        /// <summary>
        /// Reads the database and schema lists again (after objects were created elsewhere).
        /// </summary>
        public void RefreshData()
        {
            string databaseName = DatabaseName;
            string schemaName = SchemaName;
            _filling = true;
            try
            {
                FillDatabases();
                _comboDatabase.EditValue = databaseName;
                FillSchemas();
                _comboSchema.EditValue = schemaName;
            }
            finally
            {
                _filling = false;
            }
            UpdateEditable();
        }

        private void FillDatabases()
        {
            _comboDatabase.Properties.Items.Clear();
            if (!_showDatabase || _connection == null)
            {
                return;
            }
            DatabaseListTrl listTrl = DatabaseListTrl.GetDatabaseListTrl(_connection);
            if (listTrl == null)
            {
                return;
            }
            foreach (string name in listTrl.DatabasesList)
            {
                _comboDatabase.Properties.Items.Add(name);
            }
        }

        private void FillSchemas()
        {
            _comboSchema.Properties.Items.Clear();
            if (!_showSchema || _connection == null || string.IsNullOrEmpty(DatabaseName))
            {
                return;
            }
            List<string> schemas = SchemaListTrl.GetSchemaNameList(_connection, DatabaseName);
            if (schemas == null)
            {
                // Servers before 2005 have owners, not schemas; the owner is typed in.
                return;
            }
            foreach (string name in schemas)
            {
                _comboSchema.Properties.Items.Add(name);
            }
        }

        #endregion

        #region Editing state

        /// <summary>
        /// The database line can't be changed any more.
        /// </summary>
        public void ForceDatabaseListDisable()
        {
            _databaseListForcedDisabled = true;
            UpdateEditable();
        }

        /// <summary>
        /// The line of the owning object can't be changed any more.
        /// </summary>
        public void ForceContainerListDisable()
        {
            _containerListForcedDisabled = true;
            UpdateEditable();
        }

        private void UpdateEditable()
        {
            bool creating = _actionType != EnumActionType.Alter;
            _comboDatabase.Properties.ReadOnly = !creating || _databaseListForcedDisabled;
            _comboSchema.Properties.ReadOnly = !creating;
            _comboContainer.Properties.ReadOnly = !creating || _containerListForcedDisabled;
            _textName.Properties.ReadOnly = !creating;
        }

        /// <summary>
        /// The label of the line of the owning object ("&amp;Table:", "&amp;View:").
        /// </summary>
        public void SetObjectContainerLineText(string text)
        {
            Control label = _containerErrorPlace;
            if (label != null)
            {
                label.Text = text;
            }
        }

        /// <summary>
        /// Puts the focus on the name, with its text selected.
        /// </summary>
        public void SelectAndFocusObjectName()
        {
            if (!_canGiveFocus)
            {
                return;
            }
            _textName.Focus();
            _textName.SelectAll();
        }

        #endregion

        #region Extra lines

        /// <summary>
        /// Adds a line with the label and control under the others.
        /// </summary>
        public void AddControlToHeader(string label, Control control)
        {
            _header.Add(label, control);
            Height = _header.MinimumSize.Height;
        }

        /// <summary>
        /// As AddControlToHeader; errorPlace is the control an error about the line points at.
        /// </summary>
        public void AddControlToHeader(string label, Control control, out Control errorPlace)
        {
            _header.Add(label, control, out errorPlace);
            Height = _header.MinimumSize.Height;
        }

        /// <summary>
        /// Adds the extra drop-down line (AdditionalDropDown) with the label.
        /// </summary>
        public void ActivateAdditionalDropDown(string label)
        {
            if (_additionalDropDown != null)
            {
                return;
            }
            _additionalDropDown = new SqlServerTrlComboBoxEdit();
            _additionalDropDown.Name = "additionalDropDown";
            AddControlToHeader(label, _additionalDropDown);
        }

        #endregion

        #region Handlers

        private void comboDatabase_EditValueChanged(object sender, EventArgs e)
        {
            if (_filling)
            {
                return;
            }
            if (string.Equals(_lastDatabaseName, DatabaseName, StringComparison.Ordinal))
            {
                return;
            }
            _lastDatabaseName = DatabaseName;

            string schemaName = SchemaName;
            _filling = true;
            try
            {
                FillSchemas();
                _comboSchema.EditValue = schemaName;
            }
            finally
            {
                _filling = false;
            }

            EventHandler handler = DataBaseNameChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            OnTextAnyDataChanged();
        }

        private void comboSchema_EditValueChanged(object sender, EventArgs e)
        {
            if (_filling)
            {
                return;
            }
            EventHandler handler = SchemaNameChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            OnTextAnyDataChanged();
        }

        private void textName_EditValueChanged(object sender, EventArgs e)
        {
            if (_filling)
            {
                return;
            }
            EventHandler handler = ObjectNameChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            OnTextAnyDataChanged();
        }

        private void OnTextAnyDataChanged()
        {
            EventHandler handler = TextAnyDataChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
