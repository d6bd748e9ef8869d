namespace Quest.Toad.SqlServer.Doe.Common.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using Quest.Toad.Db;
    using Quest.Toad.Doe.Components;
    using Quest.Toad.Filter;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Trl.Databases;

    /// <summary>
    /// The header of an object editor that names the object: its database, its schema (owner on
    /// SQL Server 2000), the object it belongs to (the table of a column or index) and its name,
    /// each on its own line of a HeaderControl. Which lines are shown depends on the
    /// ActivateControl overload the editor calls. The databases, schemas and owning objects are
    /// picked from lists read through the connection; an object that is altered keeps its
    /// database, schema and name (an owner, see OwnerLineTypes, may change).
    /// <p>Editors add their own lines under the name (AddControlToHeader) and may ask for an extra
    /// drop-down line (ActivateAdditionalDropDown). MissingNameExceptionPlace is the control an
    /// editor points its error at when the name is missing. A derived control can build its own
    /// lines from the protected editors and load methods.</p>
    /// </summary>
    public class ObjectNameControl : XtraUserControl
    {
        #region Fields

        private const string HeaderControlName = "DOEHeaderControl";

        /// <summary>
        /// The header that holds the lines.
        /// </summary>
        protected readonly HeaderControl DOEHeaderControl;

        protected SqlServerTrlComboBoxEdit comboBoxDatabase;
        protected SqlServerTrlComboBoxEdit cmbSchema;
        protected SqlServerTrlComboBoxEdit cmbEditContainerName;
        protected TextEdit textEditName;

        /// <summary>
        /// The line of the owning object: its list and, on the right, the buttons that choose
        /// between tables and views (hidden unless a derived control shows them).
        /// </summary>
        protected Panel pnlContainerObjectLine;
        protected Panel pnlButtonsForContainerCombo;
        protected Button btnTable;
        protected Button btnView;

        protected Control _MissingNameExceptionPlace;
        protected Control _MissingContainerNameExceptionPlace;
        private Control _containerLabel;

        /// <summary>
        /// The location the control was activated for.
        /// </summary>
        protected ITrl _trl;

        /// <summary>
        /// True while the control is being activated; changes then raise no reloads.
        /// </summary>
        protected bool _loading;

        /// <summary>
        /// The database the schema list was read for.
        /// </summary>
        protected string _currentDataBase;

        /// <summary>
        /// What the schema line lists: schemas, or owners (users and roles) on SQL Server 2000 and
        /// for the objects of OwnerLineTypes.
        /// </summary>
        protected EnumNecessaryObjects _WhatToShowField = EnumNecessaryObjects.Schemas;

        /// <summary>
        /// The location types of the objects whose line above the name is their owner (a user or
        /// role of the database, which their editors write as AUTHORIZATION and alter), not a schema.
        /// </summary>
        private static readonly string[] OwnerLineTypes = { "SCHEMA", "ASSEMBLY", "ASYMMETRICKEY", "CERTIFICATE", "SYMMETRICKEY", "FULLTEXTCATALOG" };

        /// <summary>
        /// The schema line is the owner of an object of OwnerLineTypes.
        /// </summary>
        private bool _ownerLine;

        private SqlServerTrlComboBoxEdit _additionalDropDown;
        private EnumActionType _actionType = EnumActionType.Create;
        private bool _headerBuilt;
        private bool _databaseListForcedDisabled;
        private bool _containerListForcedDisabled;
        private bool _canGiveFocus = true;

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

        /// <summary>
        /// Another owning object was chosen (or its name typed) in the parent combo box, the sender.
        /// </summary>
        public event EventHandler ContainerNameChanged;

        #endregion

        #region Constructor

        public ObjectNameControl()
        {
            DOEHeaderControl = new HeaderControl();
            DOEHeaderControl.Name = HeaderControlName;
            DOEHeaderControl.Dock = DockStyle.Fill;
            DOEHeaderControl.TextChanged += delegate(object sender, EventArgs e) { OnTextAnyDataChanged(); };
            DOEHeaderControl.MinimalSizeChanged += delegate(object sender, EventArgs e) { Height = DOEHeaderControl.MinimumSize.Height; };

            comboBoxDatabase = new SqlServerTrlComboBoxEdit();
            comboBoxDatabase.Name = "comboBoxDatabase";
            comboBoxDatabase.EditValueChanged += delegate(object sender, EventArgs e) { comboBoxDatabase_TextChanged(sender, e); };

            cmbSchema = new SqlServerTrlComboBoxEdit();
            cmbSchema.Name = "cmbSchema";
            cmbSchema.EditValueChanged += cmbSchema_EditValueChanged;

            cmbEditContainerName = new SqlServerTrlComboBoxEdit();
            cmbEditContainerName.Name = "cmbEditContainerName";
            cmbEditContainerName.Dock = DockStyle.Fill;
            cmbEditContainerName.EditValueChanged += cmbEditContainerName_EditValueChanged;

            btnTable = new Button();
            btnTable.Name = "btnTable";
            btnTable.Text = Global.GetString(typeof(ObjectNameControl), "Table");
            btnTable.Dock = DockStyle.Left;
            btnTable.Width = 50;
            btnView = new Button();
            btnView.Name = "btnView";
            btnView.Text = Global.GetString(typeof(ObjectNameControl), "View");
            btnView.Dock = DockStyle.Left;
            btnView.Width = 50;

            pnlButtonsForContainerCombo = new Panel();
            pnlButtonsForContainerCombo.Name = "pnlButtonsForContainerCombo";
            pnlButtonsForContainerCombo.Dock = DockStyle.Right;
            pnlButtonsForContainerCombo.Width = 104;
            pnlButtonsForContainerCombo.Visible = false;
            pnlButtonsForContainerCombo.Controls.Add(btnView);
            pnlButtonsForContainerCombo.Controls.Add(btnTable);

            pnlContainerObjectLine = new Panel();
            pnlContainerObjectLine.Name = "pnlContainerObjectLine";
            pnlContainerObjectLine.Height = 24;
            pnlContainerObjectLine.Width = 200;
            pnlContainerObjectLine.Controls.Add(cmbEditContainerName);
            pnlContainerObjectLine.Controls.Add(pnlButtonsForContainerCombo);

            textEditName = new TextEdit();
            textEditName.Name = "textEditName";
            textEditName.EditValueChanged += textEditName_EditValueChanged;

            Name = "ObjectNameControl";
            Controls.Add(DOEHeaderControl);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The object's name.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ObjectName
        {
            get { return textEditName.Text; }
            set { textEditName.Text = value ?? string.Empty; }
        }

        /// <summary>
        /// The object's database.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DatabaseName
        {
            get { return GetComboText(comboBoxDatabase); }
            set { SelectByName(comboBoxDatabase, value); }
        }

        /// <summary>
        /// The object's schema (its owner on SQL Server 2000 and for the objects of OwnerLineTypes).
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SchemaName
        {
            get { return GetComboText(cmbSchema); }
            set { SelectByName(cmbSchema, value); }
        }

        /// <summary>
        /// The control an error about the name points at.
        /// </summary>
        [Browsable(false)]
        public Control MissingNameExceptionPlace
        {
            get { return _MissingNameExceptionPlace ?? textEditName; }
        }

        /// <summary>
        /// The control an error about the owning object (the parent line) points at.
        /// </summary>
        [Browsable(false)]
        public Control MissingContainerNameExceptionPlace
        {
            get { return _MissingContainerNameExceptionPlace ?? pnlContainerObjectLine; }
        }

        /// <summary>
        /// The name of the owning object (the table or view of an index or trigger); the text
        /// typed when no listed object is selected.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ContainerName
        {
            get { return GetComboText(cmbEditContainerName); }
            set { SelectByName(cmbEditContainerName, value); }
        }

        /// <summary>
        /// The owning object selected from the list; null when none is.
        /// </summary>
        [Browsable(false)]
        public ITrl ContainerTrl
        {
            get { return cmbEditContainerName.SelectedTrl; }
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
            Activate(trl, EnumActionType.Create, true, true, false, databaseName, schemaName, null, ToadObjectType.Table, string.Empty);
        }

        /// <summary>
        /// For a new object of the database, which has no schema (a schema, a user).
        /// </summary>
        public void ActivateControl(ITrl trl, string databaseName)
        {
            Activate(trl, EnumActionType.Create, true, false, false, databaseName, null, null, ToadObjectType.Table, string.Empty);
        }

        /// <summary>
        /// For an object of the server, known by its name alone.
        /// </summary>
        public void ActivateControl(string objectName, ITrl trl, EnumActionType actionType)
        {
            Activate(trl, actionType, false, false, false, null, null, null, ToadObjectType.Table, objectName);
        }

        /// <summary>
        /// For an object of a database that has no schema.
        /// </summary>
        public void ActivateControl(string databaseName, string objectName, ITrl trl, EnumActionType actionType)
        {
            Activate(trl, actionType, true, false, false, databaseName, null, null, ToadObjectType.Table, objectName);
        }

        /// <summary>
        /// For an object of a database and schema (or owner); showSchema false hides the schema
        /// line.
        /// </summary>
        public void ActivateControl(string databaseName, string schemaName, string objectName, ITrl trl, EnumActionType actionType, bool showSchema)
        {
            Activate(trl, actionType, true, showSchema, false, databaseName, schemaName, null, ToadObjectType.Table, objectName);
        }

        /// <summary>
        /// For an object that belongs to another (a column or index of a table or view): database,
        /// schema, the owning object of the given kind and the name.
        /// </summary>
        public void ActivateControl(string databaseName, string schemaName, string containerName, string objectName, ITrl trl, EnumActionType actionType, ToadObjectType containerType)
        {
            Activate(trl, actionType, true, true, !string.IsNullOrEmpty(containerName), databaseName, schemaName, containerName, containerType, objectName);
        }

        private void Activate(ITrl trl, EnumActionType actionType, bool showDatabase, bool showSchema, bool showContainer,
            string databaseName, string schemaName, string containerName, ToadObjectType containerType, string objectName)
        {
            _trl = trl;
            _actionType = actionType;
            _loading = true;
            try
            {
                WhatToShow();
                BuildHeader(showDatabase, showSchema, showContainer);

                if (showDatabase)
                {
                    LoadDatabases(databaseName);
                }
                if (showSchema)
                {
                    LoadSchemas(trl, databaseName, false);
                    SchemaName = schemaName;
                }
                if (showContainer)
                {
                    ContainerNameInitialize(containerType, containerName);
                }
                ObjectName = objectName;
            }
            finally
            {
                _loading = false;
            }
            UpdateEditable();
            OnAcivated(actionType);
        }

        private void BuildHeader(bool showDatabase, bool showSchema, bool showContainer)
        {
            if (_headerBuilt)
            {
                return;
            }
            _headerBuilt = true;
            Control errorPlace;
            if (showDatabase)
            {
                DOEHeaderControl.Add(Global.GetString(typeof(ObjectNameControl), "&Database:"), comboBoxDatabase, out errorPlace);
            }
            if (showSchema)
            {
                string label = _WhatToShowField == EnumNecessaryObjects.Schemas
                    ? Global.GetString(typeof(ObjectNameControl), "&Schema:")
                    : Global.GetString(typeof(ObjectNameControl), "&Owner:");
                DOEHeaderControl.Add(label, cmbSchema, out errorPlace);
            }
            if (showContainer)
            {
                DOEHeaderControl.Add(Global.GetString(typeof(ObjectNameControl), "&Parent:"), pnlContainerObjectLine, out _MissingContainerNameExceptionPlace);
                _containerLabel = _MissingContainerNameExceptionPlace;
            }
            DOEHeaderControl.Add(Global.GetString(typeof(ObjectNameControl), "&Name:"), textEditName, out _MissingNameExceptionPlace);
            Height = DOEHeaderControl.MinimumSize.Height;
        }

        /// <summary>
        /// Called at the end of an activation; a new object's name gets the focus.
        /// </summary>
        protected virtual void OnAcivated(EnumActionType action)
        {
            if (action == EnumActionType.Create || action == EnumActionType.CreateLike)
            {
                DoFocus(textEditName);
            }
            _loading = false;
        }

        /// <summary>
        /// Decides what the schema line lists for the connection and object: owners (users and
        /// roles) on SQL Server 2000 and for the objects of OwnerLineTypes, schemas otherwise.
        /// </summary>
        protected void WhatToShow()
        {
            IConnection connection = _trl == null ? null : _trl.Connection;
            _ownerLine = _trl != null && _trl.Parser != null && Array.IndexOf(OwnerLineTypes, _trl.Parser.Type) >= 0;
            _WhatToShowField = connection != null && (connection.Version.Major <= 8 || _ownerLine)
                ? EnumNecessaryObjects.UsersAndRoles
                : EnumNecessaryObjects.Schemas;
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
        public virtual void RefreshData()
        {
            string databaseName = DatabaseName;
            string schemaName = SchemaName;
            bool loading = _loading;
            _loading = true;
            try
            {
                if (_trl != null && _trl.Connection != null)
                {
                    DatabaseListTrl listTrl = DatabaseListTrl.GetDatabaseListTrl(_trl.Connection);
                    if (listTrl != null)
                    {
                        listTrl.InvalidateCache();
                    }
                    DoeUtils.RefreshSchemaListTrl(_trl.Connection, databaseName);
                }
                LoadDatabases(databaseName);
                LoadSchemas(_trl, databaseName, false);
                SchemaName = schemaName;
            }
            finally
            {
                _loading = loading;
            }
        }

        /// <summary>
        /// Fills the database list and selects the database.
        /// </summary>
        protected void LoadDatabases(string databaseName)
        {
            if (_trl != null && _trl.Connection != null)
            {
                comboBoxDatabase.Trl = DatabaseListTrl.GetDatabaseListTrl(_trl.Connection);
            }
            DatabaseName = databaseName;
        }

        /// <summary>
        /// Fills the schema (owner) list of the database; with selectFirst the first one is
        /// chosen when none is.
        /// </summary>
        protected void LoadSchemas(ITrl trl, string databaseName, bool selectFirst)
        {
            _currentDataBase = databaseName;
            if (trl == null || trl.Connection == null || string.IsNullOrEmpty(databaseName))
            {
                cmbSchema.Trls = new TrlCollection();
                return;
            }
            string schemaName = SchemaName;
            cmbSchema.Trls = OnLoadSchemas();
            SchemaName = schemaName;
            if (selectFirst && cmbSchema.SelectedTrl == null && cmbSchema.Properties.Items.Count > 0)
            {
                cmbSchema.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The lists whose children fill the schema line.
        /// </summary>
        protected virtual TrlCollection OnLoadSchemas()
        {
            return DatabaseObjectsLoader.GetObjectOwnerNamesList(_trl.Connection, _currentDataBase, _WhatToShowField);
        }

        /// <summary>
        /// Selects the owning object by its kind and name in the current database and schema.
        /// </summary>
        protected void ContainerNameInitialize(ToadObjectType containerType, string containerName)
        {
            if (string.IsNullOrEmpty(containerName))
            {
                return;
            }
            ITrl container = _trl == null || _trl.Connection == null ? null :
                DatabaseObjectsLoader.GetDatabaseObject(_trl.Connection, DatabaseName, SchemaName, containerName, containerType);
            if (container != null)
            {
                cmbEditContainerName.SelectedTrl = container;
            }
            else
            {
                cmbEditContainerName.EditValue = containerName;
            }
        }

        /// <summary>
        /// Selects the owning object.
        /// </summary>
        public void ContainerNameAssign(ITrl container)
        {
            cmbEditContainerName.SelectedTrl = container;
        }

        /// <summary>
        /// Filters the list of owning objects.
        /// </summary>
        protected void ContainerFilter(FilterInfo filterInfo)
        {
            cmbEditContainerName.LocalFilterinfo = filterInfo;
        }

        private static string GetComboText(TrlComboBoxEdit combo)
        {
            ITrl selected = combo.SelectedTrl;
            if (selected != null)
            {
                return selected.Name;
            }
            object value = combo.EditValue;
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// Selects the entry of the list whose name is the name; a name not in the list is kept
        /// as the combo's text.
        /// </summary>
        private static void SelectByName(TrlComboBoxEdit combo, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                combo.EditValue = null;
                return;
            }
            foreach (object entry in combo.Properties.Items)
            {
                ImageComboBoxItem comboItem = entry as ImageComboBoxItem;
                TrlComboBoxRepositoryItem item = comboItem == null ? entry as TrlComboBoxRepositoryItem : comboItem.Value as TrlComboBoxRepositoryItem;
                if (item != null && item.Trl != null && string.Equals(item.Trl.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    combo.EditValue = item;
                    return;
                }
            }
            combo.EditValue = name;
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
            comboBoxDatabase.Properties.ReadOnly = !creating || _databaseListForcedDisabled;
            cmbSchema.Properties.ReadOnly = !creating && !_ownerLine;
            cmbEditContainerName.Properties.ReadOnly = !creating || _containerListForcedDisabled;
            textEditName.Properties.ReadOnly = !creating;
        }

        /// <summary>
        /// The label of the line of the owning object ("&amp;Table:", "&amp;View:").
        /// </summary>
        public void SetObjectContainerLineText(string text)
        {
            if (_containerLabel != null)
            {
                _containerLabel.Text = text;
            }
        }

        /// <summary>
        /// Puts the focus on the name, with its text selected.
        /// </summary>
        public void SelectAndFocusObjectName()
        {
            DoFocus(textEditName);
        }

        /// <summary>
        /// Gives the control the focus (a text editor with its text selected), unless the control
        /// may not take it.
        /// </summary>
        protected void DoFocus(Control control)
        {
            if (!_canGiveFocus || control == null)
            {
                return;
            }
            control.Focus();
            TextEdit textEdit = control as TextEdit;
            if (textEdit != null)
            {
                textEdit.SelectAll();
            }
        }

        #endregion

        #region Extra lines

        /// <summary>
        /// Adds a line with the label and control under the others.
        /// </summary>
        public void AddControlToHeader(string label, Control control)
        {
            DOEHeaderControl.Add(label, control);
            Height = DOEHeaderControl.MinimumSize.Height;
        }

        /// <summary>
        /// As AddControlToHeader; errorPlace is the control an error about the line points at.
        /// </summary>
        public void AddControlToHeader(string label, Control control, out Control errorPlace)
        {
            DOEHeaderControl.Add(label, control, out errorPlace);
            Height = DOEHeaderControl.MinimumSize.Height;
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

        /// <summary>
        /// Another database was chosen: its schemas are read and the change is told.
        /// </summary>
        protected virtual void comboBoxDatabase_TextChanged(object sender, EventArgs e)
        {
            if (_loading)
            {
                return;
            }
            string databaseName = DatabaseName;
            if (string.Equals(_currentDataBase, databaseName, StringComparison.Ordinal))
            {
                return;
            }
            _loading = true;
            try
            {
                LoadSchemas(_trl, databaseName, false);
            }
            finally
            {
                _loading = false;
            }

            EventHandler handler = DataBaseNameChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            OnTextAnyDataChanged();
        }

        private void cmbSchema_EditValueChanged(object sender, EventArgs e)
        {
            if (_loading)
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

        private void cmbEditContainerName_EditValueChanged(object sender, EventArgs e)
        {
            if (_loading)
            {
                return;
            }
            EventHandler handler = ContainerNameChanged;
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
            OnTextAnyDataChanged();
        }

        private void textEditName_EditValueChanged(object sender, EventArgs e)
        {
            if (_loading)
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
            // Lines filled while the control is activated are no edits.
            if (_loading)
            {
                return;
            }
            EventHandler handler = TextAnyDataChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
