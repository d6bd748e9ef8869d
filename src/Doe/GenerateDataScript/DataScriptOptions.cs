/*
 * Holds the options shown in a property grid for scripting table data. Most properties read and
 * write the shared table script settings from SqlServerSettings directly. UseTransactions is kept
 * only in this object, and a nested DDLScriptOptions covers table definitions. Setters that other
 * options depend on call OnPropertiesUpdated. CalculateVisible and CalculateEditable then show or
 * unlock fields from ScriptTables, ScriptAction, IsAzure, UseTransactions and LimitData. File
 * encodings are held as display names and matched against Encoding.GetEncodings when listed,
 * stored and turned into an Encoding for writing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Drawing.Design;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.GenerateDDLScript;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.GenerateDataScript
{
    /// <summary>
    /// Options for generating the script for table data
    /// </summary>
    public class DataScriptOptions : BaseGlobalizedObject
    {
        /// <summary>
        /// Created in the constructor for this Azure flag; the TableDDLScriptOptions setter can
        /// replace it.
        /// </summary>
        private DDLScriptOptions _tableDDLScriptOptions;
        private readonly Toad.SqlServer.ScriptSettings.BaseScriptSettings _scriptSettings;
        private readonly bool _isAzure;
        /// <summary>
        /// Used here only to build the encoding list in EncodingItems.
        /// </summary>
        private readonly IConnection _connection;
        private bool _useTransactions;

        public DataScriptOptions(bool isAzure, IConnection connection)
        {
            _connection = connection;

            _isAzure = isAzure;
            DefaultEditable = true;
            DefaultVisible = true;
            _tableDDLScriptOptions = new DDLScriptOptions(true, isAzure);

            // All getters and setters below but UseTransactions read and write this shared table
            // script settings object, so changes here also change the table script defaults used
            // elsewhere. UseTransactions starts from the USE statement setting.
            _scriptSettings = SqlServerSettings.Instance.GetScriptSettings(ToadObjectType.Table);
            _useTransactions = _scriptSettings.ScriptUseDbStatement;



            // Sets ToStringValue on the nested options; TableDDLScriptOptionsReadonly shows the
            // nested object's ToString() when table scripting is off.
            _tableDDLScriptOptions.ToStringValue = Global.GetString(typeof(DataScriptOptions), "Use this set");
            _tableDDLScriptOptions.ShowCommonOptions = false;
        }

        /// <summary>
        /// Is azure/v12 version
        /// </summary>
        [Browsable(false)]
        public bool IsAzure { get { return _isAzure; } }

        /// <summary>
        /// Whether to disable triggers
        /// </summary>
        [Browsable(true),
        Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(BoolConverter)),
        GlobalizedDescription("Stop any triggers from firing while running the the script"),
        GlobalizedCategory(" Data Script Options"),
        GlobalizedName("Disable triggers"),
        PropertyOrder(10)]
        public bool DisableTriggers
        {
            get { return _scriptSettings.ScriptTriggers; }
            // Stored in the shared ScriptTriggers setting, so the choice carries over to other
            // users of the table script settings.
            set { _scriptSettings.ScriptTriggers = value; }
        }

        /// <summary>
        /// Whether to disable check constraints
        /// </summary>
        [Browsable(true),
        Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(BoolConverter)),
        GlobalizedDescription("Stop any constraints from validating referential integrity while running the script"),
        GlobalizedCategory(" Data Script Options"),
        GlobalizedName("Disable constraints"),
        PropertyOrder(20)
        ]
        public bool DisableConstraints
        {
            get { return _scriptSettings.ScriptCheckConstraints; }
            set { _scriptSettings.ScriptCheckConstraints = value; }
        }

        /// <summary>
        /// Whether to script identity values for columns with identity
        /// </summary>
        [Browsable(true),
        Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(BoolConverter)),
        GlobalizedDescription("Script value for columns with identity"),
        GlobalizedCategory(" Data Script Options"),
        GlobalizedName("Script identity value"),
        PropertyOrder(35)]
        public bool ScriptIdentity
        {
            get { return !_scriptSettings.ScriptNoIdentity; }
            // The stored flag is inverted: choosing true here stores ScriptNoIdentity = false, and
            // the reverse.
            set { _scriptSettings.ScriptNoIdentity = !value; }
        }

        /// <summary>
        /// Whether to use transactions when saving
        /// </summary>
        [Browsable(true),
        Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(BoolConverter)),
        GlobalizedDescription("Generate the script as a separate transaction"),
        GlobalizedCategory(" Data Script Options"),
        GlobalizedName("Use transactions"),
        PropertyOrder(40)]
        public bool UseTransactions
        {
            // Held separately from UseStatementEnabled, so the two can be set independently.
            get { return _useTransactions; }
            // Notifies because CalculateEditable unlocks NumberRecordsPerTransaction only while
            // this is true.
            set { _useTransactions = value; OnPropertiesUpdated(); }
        }

        /// <summary>
        /// Records per transaction
        /// </summary>
        [Browsable(true),
        GlobalizedDescription("Number of statements in the transaction"),
        GlobalizedCategory(" Data Script Options"),
        GlobalizedName("Records per transaction"),
        PropertyOrder(50)]
        public int NumberRecordsPerTransaction
        {
            get { return _scriptSettings.ScriptRecordsPerTransaction; }
            // Values below 1 are raised to 1, e.g. 0 or -5 are stored as 1; larger values are kept
            // as given.
            set { if (value < 1) _scriptSettings.ScriptRecordsPerTransaction = 1; else _scriptSettings.ScriptRecordsPerTransaction = value; }
        }

        /// <summary>
        /// Script the records down to a certain number of records
        /// </summary>
        [Browsable(true),
        Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(BoolConverter)),
        GlobalizedDescription("Turn on limitation for rows to be scripted"),
        GlobalizedCategory(" Data Script Options"),
        GlobalizedName("Limit data"),
        PropertyOrder(60)]
        public bool LimitData
        {
            get { return _scriptSettings.LimitData; }
            // Notifies because CalculateEditable unlocks NumberRecordsScripted only while this is
            // true.
            set { _scriptSettings.LimitData = value; OnPropertiesUpdated(); }
        }

        /// <summary>
        /// Number of records to script
        /// </summary>
        [Browsable(true),
        GlobalizedDescription("Limit number of rows to be scripted for each table"),
        GlobalizedCategory(" Data Script Options"),
        GlobalizedName("Number of rows"),
        PropertyOrder(70)]
        public int NumberRecordsScripted
        {
            get { return _scriptSettings.NumberRecordsScripted; }
            // Negative values are stored as 0, while 0 and positive values pass through unchanged.
            set { if (value < 0) _scriptSettings.NumberRecordsScripted = 0; else _scriptSettings.NumberRecordsScripted = value; }
        }


        #region Script options
        /// <summary>
        /// HeadersEnabled
        /// </summary>
        [Browsable(true),
        Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(BoolConverter)),
        GlobalizedDescription("Generate a descriptive header for each object"),
        GlobalizedCategory("Script Options"),
        GlobalizedName("Headers"),
        PropertyOrder(60)]
        public bool HeadersEnabled
        {
            get { return _scriptSettings.ScriptHeaders; }
            set { _scriptSettings.ScriptHeaders = value; }
        }

        /// <summary>
        /// SchemaQualifyEnabled
        /// </summary>
        [Browsable(true),
        Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(BoolConverter)),
        GlobalizedDescription("Generate prefix object names with the object schema"),
        GlobalizedCategory("Script Options"),
        GlobalizedName("Schema qualify"),
        PropertyOrder(70)]
        public bool SchemaQualifyEnabled
        {
            get { return _scriptSettings.ScriptOwnerQualify; }
            set { _scriptSettings.ScriptOwnerQualify = value; }
        }

        /// <summary>
        /// UseStatementEnabled
        /// </summary>
        [Browsable(true),
        Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(BoolConverter)),
        GlobalizedDescription("Generate a USE <database> statement for each object"),
        GlobalizedCategory("Script Options"),
        GlobalizedName("Generate USE <database>"),
        PropertyOrder(80)]
        public bool UseStatementEnabled
        {
            get
            {
                // On Azure this always reads false whatever is stored, and CalculateVisible also
                // hides it; the setter still writes the shared setting.
                if (IsAzure) return false;
                return _scriptSettings.ScriptUseDbStatement;
            }
            set { _scriptSettings.ScriptUseDbStatement = value; }
        }

        /// <summary>
        /// BatchSeparatorEnabled
        /// </summary>
        [Browsable(true),
        Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(BoolConverter)),
        GlobalizedCategory("Script Options"),
        GlobalizedName("Batch separator"),
        PropertyOrder(90)]
        public bool BatchSeparatorEnabled
        {
            // Passes through to the shared setting although CalculateVisible always hides it from
            // the grid.
            get { return _scriptSettings.ScriptBatchSeparator; }
            set { _scriptSettings.ScriptBatchSeparator = value; }
        }

        #endregion

        #region Table options

        /// <summary>
        /// Whether or not to script the table (or just the data)
        /// </summary>
        [Browsable(true),
        Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter(typeof(BoolConverter)),
        GlobalizedDescription("Script table definition"),
        GlobalizedCategory("Table Script Options"),
        GlobalizedName("Script tables"),
        PropertyOrder(100)
        ]
        public bool ScriptTables
        {
            get { return _scriptSettings.ScriptExistence; }
            set
            {
                // Stored in the ScriptExistence setting; the notification lets CalculateVisible
                // switch between the expandable and the read-only table options.
                _scriptSettings.ScriptExistence = value;
                OnPropertiesUpdated();
            }
        }


        /// <summary>
        /// The DDL Options for the tables to be scripted
        /// </summary>
        [Browsable(true)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [GlobalizedCategory("Table Script Options"),
        GlobalizedName("Options"),
        PropertyOrder(110)]
        public DDLScriptOptions TableDDLScriptOptions
        {
            get { return _tableDDLScriptOptions; }
            // A replacement object does not get the ToStringValue and ShowCommonOptions set in the
            // constructor.
            set { _tableDDLScriptOptions = value; }
        }

        /// <summary>
        /// ddlScriptOprions Value for show in grid
        /// </summary>
        [Browsable(true)]
        [GlobalizedCategory("Table Script Options"),
        GlobalizedName("Options"),
        PropertyOrder(120)]
        public string TableDDLScriptOptionsReadonly
        {
            // Read-only text shown in place of the expandable options when ScriptTables is off;
            // both share the "Options" name.
            get { return TableDDLScriptOptions.ToString(); }
        }
        #endregion

        #region Storing

        [Browsable(true),
        GlobalizedDescription("Script action"),
        GlobalizedCategory("Storing of Script"),
        GlobalizedName("Script action"),
        PropertyOrder(160)]
        public EnumScriptAction ScriptAction
        {
            get { return _scriptSettings.ScriptAction; }
            // Notifies because the FileName, ScriptFileEncoding and FileNameFake visibility all
            // depend on the action.
            set { _scriptSettings.ScriptAction = value; OnPropertiesUpdated(); }
        }

        [
        Editor(typeof(SpecifyFileEditor), typeof(UITypeEditor)),
        Browsable(true),
        GlobalizedDescription("File name for script saving"),
        GlobalizedCategory("Storing of Script"),
        GlobalizedName("File name"),
        PropertyOrder(170)
        ]
        public string FileName
        {
            get { return _scriptSettings.FileName; }
            set { _scriptSettings.FileName = value; }
        }


        [
        Editor(typeof(TrlEditor), typeof(UITypeEditor)),
        Browsable(true),
        TrlEditorAttribute("EncodingItems", TrlDisplayType.Combo),
        GlobalizedDescription("Script file encoding"),
        GlobalizedCategory("Storing of Script"),
        GlobalizedName("File encoding"),
        PropertyOrder(175)
        ]
        public ITrl ScriptFileEncoding
        {
            get
            {
                // Returns the list item whose Tag text equals the stored encoding name, or null
                // when none matches, e.g. a stored name that GetEncodings does not list.
                foreach (VirtualChildTrl trl in EncodingItems.GetTrls())
                {
                    if (trl.Tag.ToString() == _scriptSettings.ScriptFileEncoding)
                        return trl;
                }
                return null;
            }
            set
            {
                // A null choice leaves the stored encoding unchanged.
                if (value == null)
                    return;

                // Expects a VirtualChildTrl with a string Tag; any other item makes the casts
                // throw.
                var selectedEncoding = (string)((VirtualChildTrl)value).Tag;
                foreach (EncodingInfo ei in Encoding.GetEncodings())
                {
                    // Stores the name only when a system encoding's DisplayName matches it exactly
                    // under ordinal comparison; otherwise the previous setting stays.
                    if (String.Compare(ei.DisplayName, selectedEncoding, StringComparison.Ordinal) == 0)
                    {
                        _scriptSettings.ScriptFileEncoding = ei.DisplayName;
                        break;
                    }
                }
                
            }
        }

        [Browsable(false)]
        public Encoding ScriptFileEncodingForScript
        {
            get
            {
                
                // Looks up the stored display name and builds the Encoding from its code page. It
                // falls back to UTF-8 when no name matches, e.g. an empty or unknown stored value.
                foreach (EncodingInfo ei in Encoding.GetEncodings())
                {
                    if (String.Compare(ei.DisplayName, _scriptSettings.ScriptFileEncoding, StringComparison.Ordinal) == 0)
                    {
                        return Encoding.GetEncoding(ei.CodePage);
                    }
                }
                return Encoding.UTF8;
            }
        }


      
        /// <summary>
        /// Cache for EncodingItems, built on first read and then reused for the life of this
        /// object.
        /// </summary>
        ITrl encodingsTrl = null;
        /// <summary>
        /// Named by the TrlEditorAttribute on ScriptFileEncoding as the source of its combo items.
        /// The items are display names in the order Encoding.GetEncodings returns them.
        /// </summary>
        public ITrl EncodingItems
        {
            get
            {
                if (encodingsTrl == null)
                {
                    var items = new List<string>();
                    foreach (EncodingInfo ei in Encoding.GetEncodings())
                    {
                        items.Add(ei.DisplayName);
                    }
                    encodingsTrl = new VirtualListTrl(_connection, items.ToArray());
                }
                return encodingsTrl;
            }
        }



        /// <summary>
        /// Read-only copy of FileName with the same name and order. CalculateVisible shows it for
        /// SendToEditor and shows FileName for WriteToFile, so at most one of them appears.
        /// </summary>
        [Browsable(true),
        GlobalizedDescription("File name for script saving"),
        GlobalizedCategory("Storing of Script"),
        GlobalizedName("File name"),
        PropertyOrder(170)]
        public string FileNameFake
        {
            get { return _scriptSettings.FileName; }
        }
        #endregion

        #region Visibility
        protected override void CalculateVisible()
        {
            // Always hidden, although the property stays readable and writable in code.
            SetVisible("BatchSeparatorEnabled", false);
            // Exactly one of the two table option entries shows, depending on ScriptTables.
            SetVisible("TableDDLScriptOptions", ScriptTables);
            SetVisible("TableDDLScriptOptionsReadonly", !ScriptTables);

            SetVisible("ScriptAction", true);
            // The file name and encoding only appear when the script is written to a file; for
            // other actions they keep their stored values.
            SetVisible("FileName", (ScriptAction == EnumScriptAction.WriteToFile));
            SetVisible("ScriptFileEncoding", (ScriptAction == EnumScriptAction.WriteToFile));
            SetVisible("FileNameFake", ScriptAction == EnumScriptAction.SendToEditor);

            SetVisible("UseStatementEnabled", !IsAzure);
        }

        #endregion

        #region Editability
        protected override void CalculateEditable()
        {
            // The per-transaction count is only editable with transactions on, and the row count
            // only with the data limit on; both setters notify so these are recalculated.
            SetEditable("NumberRecordsPerTransaction", UseTransactions);
            SetEditable("NumberRecordsScripted", LimitData);
        }
        #endregion
    }
}
