/*
 * Presents SQL Server DDL scripting choices as a globalized property-grid object, backed by the
 * script settings returned from SqlServerSettings for either databases or tables. Most boolean
 * properties read and write straight through to that settings object, and some of them are forced
 * to false when the target is Azure. Visibility and editability of grid rows are driven by two
 * flags fixed at construction, by ShowCommonOptions and by ScriptAction, through the SetVisible
 * and SetEditable calls. GetScriptOptions snapshots the current property values into a
 * ScriptOptions instance tagged with the connection's server version.
 */
using System;
using System.Drawing.Design;
using System.Text;
using System.ComponentModel;

using Quest.Toad.Gui.Confirmations;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.ScriptSettings;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;

namespace Quest.Toad.SqlServer.Doe.GenerateDDLScript
{
    /// <summary>
    /// Grid model for DDL script generation; the grid metadata comes from the Globalized
    /// attributes, PropertyOrder, Editor and TypeConverter on each property.
    /// </summary>
    public class DDLScriptOptions : BaseGlobalizedObject
    {
        #region Variables

        /// <summary>
        /// Settings object every scripting property reads and writes; the accessors use it
        /// directly, so they need it to be non-null after construction.
        /// </summary>
        private BaseScriptSettings _scriptSettings;
        /// <summary>
        /// Optional display text returned by ToString; while null, ToString falls back to the base
        /// implementation.
        /// </summary>
        private string _toStringValue;
        /// <summary>
        /// Chosen destination for the generated script; CalculateVisible and visualizeFields
        /// compare it with WriteToFile and SendToEditor to pick which file-name row to show.
        /// </summary>
        private EnumScriptAction _scriptAction;
        /// <summary>
        /// Starts as an empty string rather than null, so FileName and FileNameFake never return
        /// null unless a caller assigns null.
        /// </summary>
        private string _fileName = string.Empty;
        /// <summary>
        /// Fixed at construction; when true, the settings come from the Database entry and the
        /// ScriptAction and file-name rows are hidden.
        /// </summary>
        private Boolean _isDataScriptOptions;
        /// <summary>
        /// Fixed at construction; when true, the USE-statement and extended-property getters report
        /// false and their rows are hidden.
        /// </summary>
        private Boolean _isAzure;
        /// <summary>
        /// Starts true, so headers, schema qualification, USE statements and batch separators are
        /// editable until ShowCommonOptions is turned off.
        /// </summary>
        private Boolean _showCommonOptions = true;
        #endregion

        #region Constructors

        /// <summary>
        /// Takes the data-script and Azure flags and loads the matching script settings, showing a
        /// confirmation message if none could be read.
        /// </summary>
        public DDLScriptOptions(Boolean isDataScriptOptions, Boolean isAzure)
        {
            _isDataScriptOptions = isDataScriptOptions;
            _isAzure = isAzure;
            // Runs before _scriptSettings is assigned; this works because visualizeFields reads
            // only _isAzure, _isDataScriptOptions, _showCommonOptions and _scriptAction, so those
            // two flags must already be set above.
            visualizeFields();
            // Data scripts use the settings stored for ToadObjectType.Database, and every other
            // case uses the settings for ToadObjectType.Table.
            if (isDataScriptOptions)
            {
                _scriptSettings = SqlServerSettings.Instance.GetScriptSettings(ToadObjectType.Database);
            }
            else
            {
                _scriptSettings = SqlServerSettings.Instance.GetScriptSettings(ToadObjectType.Table);
            }
            // A missing settings object only produces a message; construction still completes, and
            // any later scripting property access would then dereference null.
            if (_scriptSettings == null)
            {
                ConfirmationForm.Show(Global.GetString(typeof(DDLScriptOptions), "Could not read script options from the Toad's profile."));
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Hidden from the grid; callers set it to control the text that ToString returns.
        /// </summary>
        [Browsable(false)]
        public String ToStringValue
        {
            get { return _toStringValue; }
            set { _toStringValue = value; }
        }

        [Browsable(false)]
        public Boolean IsAzure
        {
            get { return _isAzure; }
        }

        /// <summary>
        /// Hidden from the grid; toggling it changes which common options can be seen and edited.
        /// </summary>
        [Browsable(false)]
        public Boolean ShowCommonOptions
        {
            get { return _showCommonOptions; }
            set 
            {
                // Only an actual change reapplies the field states and raises OnPropertiesUpdated,
                // so assigning the current value again does nothing.
                if (value != _showCommonOptions)
                {
                    _showCommonOptions = value;
                    visualizeFields();
                    OnPropertiesUpdated();
                }
            }
        }

        /// <summary>
        /// Each of the following boolean options maps one grid row onto one flag of
        /// _scriptSettings, so an edit changes that settings object immediately rather than a local
        /// copy held here.
        /// </summary>
        [Browsable(true)]
        [GlobalizedDescription("Generate a descriptive header for each object")]
        [GlobalizedName("Headers")]
        [GlobalizedCategory(" Script Options")]
        [PropertyOrder(10)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean HeadersEnabled
        {
            get { return _scriptSettings.ScriptHeaders; }
            set { _scriptSettings.ScriptHeaders = value; }
        }
        
        [Browsable(true)]
        [GlobalizedDescription("Generate drop statements for each object")]
        [GlobalizedName("Drops")]
        [GlobalizedCategory(" Script Options")]
        [PropertyOrder(20)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean DropsEnabled
        {
            get { return _scriptSettings.ScriptDrops; }
            set {_scriptSettings.ScriptDrops = value;}
        }

        [Browsable(true)]
        [GlobalizedDescription("Generate an IF NOT EXISTS statement for each object")]
        [GlobalizedName("Check for existence")]
        [GlobalizedCategory(" Script Options")]
        [PropertyOrder(30)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean CheckForExistenceEnabled
        {
            get { return _scriptSettings.ScriptExistence; }
            set { _scriptSettings.ScriptExistence = value; }
        }

        [Browsable(true)]
        [GlobalizedDescription("Generate prefix object names with the object schema")]
        [GlobalizedName("Schema qualify")]
        [GlobalizedCategory(" Script Options")]
        [PropertyOrder(40)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean SchemaQualifyEnabled
        {
            get { return _scriptSettings.ScriptOwnerQualify; }
            set { _scriptSettings.ScriptOwnerQualify = value; }
        }

        [Browsable(true)]
        [GlobalizedDescription("Generate a USE <database> statement for each object")]
        [GlobalizedName("Generate USE <database>")]
        [GlobalizedCategory(" Script Options")]
        [PropertyOrder(50)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean UseStatementEnabled
        {
            get 
            {
                // On Azure the getter reports false whatever is stored, while the setter still
                // writes the stored flag. For example, a stored true reads as false here and
                // reaches GetScriptOptions as false.
                if (IsAzure)
                {
                    return false;
                }
                return _scriptSettings.ScriptUseDbStatement; 
            }
            set { _scriptSettings.ScriptUseDbStatement = value; }
        }

        [Browsable(true)]
        [GlobalizedDescription("Script object-level permissions")]
        [GlobalizedName("Script object  permissions")]
        [GlobalizedCategory(" Script Options")]
        [PropertyOrder(60)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean ObjectPermissionsEnabled
        {
            get { return _scriptSettings.ScriptObjPermissions; }
            set { _scriptSettings.ScriptObjPermissions = value; }
        }

        [Browsable(true)]
        [GlobalizedDescription("Script the extended properties for each object")]
        [GlobalizedName("Script extended properties")]
        [GlobalizedCategory(" Script Options")]
        [PropertyOrder(70)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean ExtendedPropertiesEnabled
        {
            get 
            {
                // Same Azure override as UseStatementEnabled: the getter reports false on Azure,
                // but the stored ScriptExtendedProps value is left unchanged.
                if (IsAzure)
                {
                    return false;
                }
                return _scriptSettings.ScriptExtendedProps; 
            }
            set { _scriptSettings.ScriptExtendedProps = value; }
        }

        /// <summary>
        /// Kept in settings but always hidden and read-only through visualizeFields, and
        /// GetScriptOptions does not copy it.
        /// </summary>
        [Browsable(true)]
        [GlobalizedDescription("Include dependent objects in the script generation process")]
        [GlobalizedName("Script dependent objects")]
        [GlobalizedCategory(" Script Options")]
        [PropertyOrder(75)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean AllDependedObjectsEnabled
        {
            get { return _scriptSettings.ScriptAlldependencies; }
            set {_scriptSettings.ScriptAlldependencies = value;}
        }

        [Browsable(true)]
        [GlobalizedDescription("Script option to set binding option")]
        [GlobalizedName("Script bindings")]
        [GlobalizedCategory(" Script Options")]
        [PropertyOrder(80)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean BindingsEnabled
        {
            get { return _scriptSettings.ScriptBindings; }
            set { _scriptSettings.ScriptBindings = value; }
        }

        /// <summary>
        /// Presented as a positive option over the negative ScriptNoIdentity flag. A stored
        /// ScriptNoIdentity of true shows here as false, and setting this property to true stores
        /// false.
        /// </summary>
        [Browsable(true)]
        [GlobalizedDescription("Script identity column attribute")]
        [GlobalizedName("Script identity column attribute")]
        [GlobalizedCategory(" Table Script Options")]
        [PropertyOrder(81)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean ScriptIdentityEnabled
        {
            get { return !_scriptSettings.ScriptNoIdentity; }
            set { _scriptSettings.ScriptNoIdentity = !value; }
        }

        [Browsable(true)]
        [GlobalizedDescription("Generate a batch separator for each statement")]
        [GlobalizedName("Batch separator")]
        [GlobalizedCategory(" Script Options")]
        [PropertyOrder(85)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean BatchSeparatorEnabled
        {
            get { return _scriptSettings.ScriptBatchSeparator; }
            set { _scriptSettings.ScriptBatchSeparator = value; }
        }

        [Browsable(true)]
        [GlobalizedDescription("Script collation option for each table/view")]
        [GlobalizedName("Script collation")]
        [GlobalizedCategory(" Table Script Options")]
        [PropertyOrder(87)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean ScriptCollationEnabled
        {
            get { return _scriptSettings.ScriptCollations; }
            set { _scriptSettings.ScriptCollations = value; }
        }

        [Browsable(true)]
        [GlobalizedDescription("Script the indexes (including non-clustered, clustered, xml and spatial) for each table and indexed view")]
        [GlobalizedName("Script indexes")]
        [GlobalizedCategory(" Table Script Options")]
        [PropertyOrder(90)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean IndexesEnabled
        {
            get { return _scriptSettings.ScriptIndexes; }
            set { _scriptSettings.ScriptIndexes = value; }
        }

        [Browsable(true)]
        [GlobalizedDescription("Script the triggers for each table and view")]
        [GlobalizedName("Script triggers")]
        [GlobalizedCategory(" Table Script Options")]
        [PropertyOrder(100)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean TriggersEnabled
        {
            get { return _scriptSettings.ScriptTriggers; }
            set { _scriptSettings.ScriptTriggers = value; }
        }

        [Browsable(true)]
        [GlobalizedDescription("Script the check constraints for each table and view")]
        [GlobalizedName("Script check constraints")]
        [GlobalizedCategory(" Table Script Options")]
        [PropertyOrder(110)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean ChecksEnabled
        {
            get { return _scriptSettings.ScriptCheckConstraints; }
            set { _scriptSettings.ScriptCheckConstraints = value; }
        }

        [Browsable(true)]
        [GlobalizedDescription("Script the default constraints for each table")]
        [GlobalizedName("Script default constraints")]
        [GlobalizedCategory(" Table Script Options")]
        [PropertyOrder(120)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean DefaultsEnabled
        {
            get { return _scriptSettings.ScriptDefaults; }
            set { _scriptSettings.ScriptDefaults = value; }
        }

        [Browsable(true)]
        [GlobalizedDescription("Script the foreign keys for each table")]
        [GlobalizedName("Script foreign key constraints")]
        [GlobalizedCategory(" Table Script Options")]
        [PropertyOrder(130)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean ForeignKeysEnabled
        {
            get { return _scriptSettings.ScriptForeignKeys; }
            set { _scriptSettings.ScriptForeignKeys = value; }
        }

        [Browsable(true)]
        [GlobalizedDescription("Script the primary keys for each table and view")]
        [GlobalizedName("Script primary key constraints")]
        [GlobalizedCategory(" Table Script Options")]
        [PropertyOrder(140)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean PrimaryKeysEnabled
        {
            get { return _scriptSettings.ScriptPrimaryKeys; }
            set { _scriptSettings.ScriptPrimaryKeys = value; }
        }

        [Browsable(true)]
        [GlobalizedDescription("Script the unique keys for each table and view")]
        [GlobalizedName("Script unique key constraints")]
        [GlobalizedCategory(" Table Script Options")]
        [PropertyOrder(150)]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        public Boolean UniqueKeysEnabled
        {
            get { return _scriptSettings.ScriptUniqueKeys; }
            set { _scriptSettings.ScriptUniqueKeys = value; }
        }

        /// <summary>
        /// Unlike FileName, this setter always raises OnPropertiesUpdated, because the choice of
        /// action decides which file-name row is visible.
        /// </summary>
        [Browsable(true)]
        [GlobalizedDescription("Script action")]
        [GlobalizedName("Script action")]
        [GlobalizedCategory("Storing of Script")]
        [PropertyOrder(160)]
        public EnumScriptAction ScriptAction
        {
            get { return _scriptAction; }
            set 
            { 
                _scriptAction = value;
                OnPropertiesUpdated();
            }
        }

        /// <summary>
        /// Editable file path shown only when the action is WriteToFile for a non-data script; it
        /// uses SpecifyFileEditor for picking the file.
        /// </summary>
        [Browsable(true)]
        [GlobalizedDescription("File name for script saving")]
        [GlobalizedName("File name")]
        [GlobalizedCategory("Storing of Script")]
        [PropertyOrder(170)]
        [Editor(typeof(SpecifyFileEditor), typeof(UITypeEditor))]
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// Read-only twin of FileName that has the same label and order value 170. It is shown only
        /// for SendToEditor, and because the two visibility conditions exclude each other, at most
        /// one of these rows appears at a time.
        /// </summary>
        [Browsable(true)]
        [GlobalizedDescription("File name for script saving")]
        [GlobalizedName("File name")]
        [GlobalizedCategory("Storing of Script")]
        [PropertyOrder(170)]
        public string FileNameFake
        {
            get { return _fileName; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns ToStringValue when it has been set, so the owner can control how this object is
        /// labelled.
        /// </summary>
        public override String ToString()
        {
            if (_toStringValue == null)
            {
                return base.ToString();
            }
            return _toStringValue;
        }

        /// <summary>
        /// Builds a new ScriptOptions from the current property getters, so the Azure overrides
        /// apply. NoIdentityInfoEnabled is inverted back, which makes it equal to the stored
        /// ScriptNoIdentity. The nested Versions initializer sets ServerVersion on the Versions
        /// object that ScriptOptions already holds, so connection must be non-null.
        /// </summary>
        public ScriptOptions GetScriptOptions(IConnection connection)
        {
            return new ScriptOptions() 
            { 
                HeadersEnabled = HeadersEnabled, 
                DropsEnabled = DropsEnabled,
                CheckForExistenceEnabled = CheckForExistenceEnabled,
                SchemaQualifyEnabled = SchemaQualifyEnabled,
                UseStatementEnabled = UseStatementEnabled,
                ObjectPermissionsEnabled = ObjectPermissionsEnabled,
                ExtendedPropertiesEnabled = ExtendedPropertiesEnabled,
                BindingsEnabled = BindingsEnabled,
                NoIdentityInfoEnabled = !ScriptIdentityEnabled,
                BatchSeparatorEnabled = BatchSeparatorEnabled,
                ScriptCollationEnabled = ScriptCollationEnabled,
                ScriptIndexesEnabled  = IndexesEnabled,
                ScriptTriggersEnabled = TriggersEnabled,
                ChecksEnabled = ChecksEnabled,
                DefaultsEnabled = DefaultsEnabled,
                ForeignKeysEnabled = ForeignKeysEnabled,
                PrimaryKeysEnabled = PrimaryKeysEnabled,
                UniqueKeysEnabled = UniqueKeysEnabled,
                ScriptForScriptPage = true,
                Versions =
                {
                    ServerVersion = connection.Version
                }
            };
        }

        /// <summary>
        /// Convenience overload that passes the connection of the given ITrl to the overload above.
        /// </summary>
        public ScriptOptions GetScriptOptions(ITrl itrl)
        {
            return GetScriptOptions(itrl.Connection);
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// Recomputes only the rows that depend on ScriptAction and the data-script flag. For a
        /// table script with ScriptAction WriteToFile, FileName is shown and FileNameFake is
        /// hidden. For any action other than WriteToFile or SendToEditor, both are hidden.
        /// </summary>
        protected override void CalculateVisible()
        {
            SetVisible("ScriptAction", !_isDataScriptOptions);
            SetVisible("FileName", !_isDataScriptOptions && ScriptAction == EnumScriptAction.WriteToFile);
            SetVisible("FileNameFake", !_isDataScriptOptions && ScriptAction == EnumScriptAction.SendToEditor);
        }
        
        /// <summary>
        /// Applies every row's editable and visible state from the construction flags,
        /// _showCommonOptions and ScriptAction; the constructor calls it, and ShowCommonOptions
        /// calls it again after a change.
        /// </summary>
        private void visualizeFields()
        {
            // Common options follow _showCommonOptions, and other rows are fixed. Turning common
            // options off locks headers, schema qualify, USE and batch separator.
            SetEditable("HeadersEnabled", _showCommonOptions);
            SetEditable("DropsEnabled", true);
            SetEditable("CheckForExistenceEnabled", true);
            SetEditable("SchemaQualifyEnabled", _showCommonOptions);
            SetEditable("UseStatementEnabled", _showCommonOptions);
            SetEditable("ObjectPermissionsEnabled", true);
            SetEditable("ExtendedPropertiesEnabled", true);
            SetEditable("AllDependedObjectsEnabled", false);
            SetEditable("BindingsEnabled", true);
            SetEditable("ScriptIdentityEnabled", true);
            SetEditable("BatchSeparatorEnabled", _showCommonOptions);
            SetEditable("ScriptCollationEnabled", true);
            SetEditable("IndexesEnabled", true);
            SetEditable("TriggersEnabled", true);
            SetEditable("ChecksEnabled", true);
            SetEditable("DefaultsEnabled", true);
            SetEditable("ForeignKeysEnabled", true);
            SetEditable("PrimaryKeysEnabled", true);
            SetEditable("UniqueKeysEnabled", true);
            SetEditable("ScriptAction", true);
            SetEditable("FileName", true);
            // FileNameFake only displays the file name, so its row is never editable.
            SetEditable("FileNameFake", false);
    
            // Visibility pass; hiding a row does not change its stored setting, and
            // GetScriptOptions still copies hidden values such as headers.
            SetVisible("HeadersEnabled", _showCommonOptions);
            SetVisible("DropsEnabled", true);
            SetVisible("CheckForExistenceEnabled", true);
            SetVisible("SchemaQualifyEnabled", _showCommonOptions);
            // The USE row needs both common options on and a non-Azure target. For example, on
            // Azure with common options on, the row stays hidden, matching the getter forced to
            // false.
            SetVisible("UseStatementEnabled", _showCommonOptions && !IsAzure);
            SetVisible("ObjectPermissionsEnabled", true);
            SetVisible("ExtendedPropertiesEnabled", !IsAzure);
            SetVisible("AllDependedObjectsEnabled", false);
            SetVisible("BindingsEnabled", true);
            SetVisible("ScriptIdentityEnabled", true);
            SetVisible("ScriptCollationEnabled", true);
            SetVisible("IndexesEnabled", true);
            SetVisible("TriggersEnabled", true);
            SetVisible("ChecksEnabled", true);
            SetVisible("DefaultsEnabled", true);
            SetVisible("ForeignKeysEnabled", true);
            SetVisible("PrimaryKeysEnabled", true);
            SetVisible("UniqueKeysEnabled", true);
            // Same conditions as CalculateVisible, so the file-name rows are correct straight
            // after construction as well.
            SetVisible("ScriptAction", !_isDataScriptOptions);
            SetVisible("FileName", !_isDataScriptOptions && ScriptAction == EnumScriptAction.WriteToFile);
            SetVisible("FileNameFake", !_isDataScriptOptions && ScriptAction == EnumScriptAction.SendToEditor);
        }
        #endregion
    }
}
