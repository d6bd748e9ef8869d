/*
 * Holds the editable settings of a SQL Server partition function and turns them into T-SQL: a
 * CREATE script, or, for an existing function, the ALTER or DROP/CREATE steps that turn its loaded
 * state into the edited one. For any action other than Create, the constructor reads the existing
 * function's type, boundary side, collation and range values through the Trl classes. It fills
 * both this object and a second instance kept in OriginalProperties with the same values. The
 * property setters then change only this instance, so GetScript can diff the two snapshots.
 * Type-dependent properties all read and write the shared DataTypeClass2 held in _partFuncType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Torritix.Common.Attributes;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.PartitionFunctions;
using Quest.Toad.Trl;
using System.Collections;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Doe.PartitionFunctions
{
    public sealed class PartitionFunctionProperties : BaseGlobalizedObject
    {
        /// <summary>
        /// Connection and parser context; the constructor reads the database name, object name and
        /// connection from it before any other field is set.
        /// </summary>
        private ITrl _trl;
        private EnumActionType _actionType = EnumActionType.Create;

        private string _database = string.Empty;
        private string _collation = string.Empty;
        private string _collationDefault = string.Empty;
        private string _partFuncName = string.Empty;

        /// <summary>
        /// LEFT or RIGHT boundary side; it only reflects the server value once the constructor has
        /// loaded an existing function.
        /// </summary>
        private EnumLeftRight _leftOrRight;

        /// <summary>
        /// Boundary values in display order; GetCreateScript emits them in this order.
        /// </summary>
        private List<RangeValue> _rangeValuesList = new List<RangeValue>();

        /// <summary>
        /// Create builds an empty function with an int type. Every other action loads the named
        /// function from the server and snapshots it into OriginalProperties, so GetAlterScript has
        /// a baseline to compare with.
        /// </summary>
        public PartitionFunctionProperties(ITrl trl, EnumActionType actionType)
        {
            _trl = trl;
            _actionType = actionType;
            _database = _trl.Parser.Schema;
            DatabasePropertiesTrl db = DatabasePropertiesTrl.GetTrl(_trl.Connection, _database);
            _collationDefault = db.Collation;
            // The database collation is the starting point; for existing functions it is replaced
            // by the stored collation further down.
            Collation = _collationDefault;
            if (actionType == EnumActionType.Create)
            {
                _partFuncType = new DataTypeClass2(_trl.Connection, GetDatabaseName, PartitionFunctionTypes,
                                                   false
                                                   ,EnumDataTypeStandard.int_);
                _partFuncName = string.Empty;
            }
            else
            {
                // The baseline is built through the Create path, which also reads the database
                // collation and builds an int type. Its name, database, type, boundary side,
                // collation and values are then overwritten, so both instances start out equal.
                OriginalProperties = new PartitionFunctionProperties(_trl, EnumActionType.Create);
                _partFuncName = _trl.Parser.DatabaseObject;

                OriginalProperties._partFuncName = _partFuncName;
                OriginalProperties._database = _database;

                // The locator for the function is combined with "/PROPERTIES" to reach its stored
                // type and boundary settings. The range values are read through a separate Trl
                // object.
                string trlLocator = PartitionFunctionTrl.GetTrlLocator(_trl.Connection, DatabaseName, PartFuncName);
                PartitionFunctionPropsTrl pfTrl = new PartitionFunctionPropsTrl(trlLocator + "/PROPERTIES",
                                                                               _trl.Connection);
                PartitionFunctionRangeValuesTrl rvTrl = PartitionFunctionRangeValuesTrl.GetTrl(_trl.Connection,
                                                                       DatabaseName,
                                                                       PartFuncName);
                // A stored "boundary on right" flag maps to RIGHT; anything else maps to LEFT.
                LeftOrRight =
                            pfTrl.BoundaryValueOnRight ? EnumLeftRight.RIGHT : EnumLeftRight.LEFT;
                _partFuncType = new DataTypeClass2(_trl.Connection, GetDatabaseName, PartitionFunctionTypes, 
                                                    false
                                                    ,pfTrl.BaseTypeName);
                Collation = pfTrl.Collation;
                // For time, datetime2 and datetimeoffset the fractional-seconds scale is stored in
                // Length and precision is not set. All other types copy length, precision and
                // scale as stored.
                if (_partFuncType.DataTypeStandard == EnumDataTypeStandard.time_ ||
                    _partFuncType.DataTypeStandard == EnumDataTypeStandard.datetime2_ ||
                    _partFuncType.DataTypeStandard  == EnumDataTypeStandard.datetimeoffset_)
                {
                    _partFuncType.Length = pfTrl.Scale;
                }
                else
                {
                    _partFuncType.Length = pfTrl.Length;
                    _partFuncType.Precision = pfTrl.Precision;
                    _partFuncType.Scale = pfTrl.Scale;
                }

                // The baseline gets its own DataTypeClass2 instance rather than a shared
                // reference. Later edits to this object's type therefore leave the baseline
                // unchanged.
                OriginalProperties.LeftOrRight = LeftOrRight;  
                OriginalProperties._partFuncType = new DataTypeClass2(_trl.Connection, GetDatabaseName, PartitionFunctionTypes
                                                                       ,false
                                                                       ,pfTrl.BaseTypeName);
                OriginalProperties._partFuncType.Length = _partFuncType.Length;
                OriginalProperties._partFuncType.Precision = _partFuncType.Precision;
                OriginalProperties._partFuncType.Scale = _partFuncType.Scale;

                OriginalProperties.Collation = Collation;

                // Both lists are cleared before loading, so each server value appears once in each
                // snapshot. Each RangeValue is built against its own owner.
                _rangeValuesList.Clear();
                OriginalProperties._rangeValuesList.Clear();
                foreach (object item in rvTrl.RangeValues)
                {
                    object rvI = item;
                    // Binary boundary values are turned into "0x" text followed by each byte's hex
                    // text. Quote later passes that text through unquoted. An empty byte array
                    // becomes an empty string rather than a bare "0x".
                    if (item is byte[])
                    {
                        rvI = string.Empty;
                        string strHex = "0x";
                        byte[] bytes = (byte[])item;
                        if (bytes.Length > 0)
                        {
                            foreach (byte b in bytes)
                            {
                                strHex += SQLTypesConvert.ByteToHexString(b); 
                            }
                            rvI = strHex;
                        }
                    }
                    // Separate RangeValue objects are created for the two owners, so editing a
                    // value here does not change the baseline.
                    RangeValue rv = new RangeValue(this, rvI);
                    _rangeValuesList.Add(rv);
                    
                    rv = new RangeValue(OriginalProperties, rvI);
                    OriginalProperties._rangeValuesList.Add(rv);
                }
            }
        }



        [Browsable(false)]
        public ITrl Trl
        {
            get { return _trl; }
        }

        [Browsable(false)]
        public EnumActionType ActionType
        {
            get { return _actionType; }
        }

        /// <summary>
        /// Set only by the constructor's non-Create branch. GetAlterScript reads it without a null
        /// check, so it must exist whenever ActionType is not Create or CreateLike.
        /// </summary>
        private PartitionFunctionProperties _originalProperties;
        [Browsable(false)]
        public PartitionFunctionProperties OriginalProperties
        {
            get { return _originalProperties; }
            set { _originalProperties = value; }
        }

        #region camposGeneral

        [Browsable(false)]
        public string DatabaseName
        {
            get { return _database; }
            set
            {
                if (value != _database)
                {
                    _database = value;
                }
            }
        }

        [Browsable(false)]
        public string PartFuncName
        {
            get { return _partFuncName; }
            set
            {
                if (value != _partFuncName)
                {
                    _partFuncName = value;
                }
            }
        }

        #endregion

        #region dataTypes

        [Browsable(false)]
        public List<RangeValue> RangeValuesList {
            get { return _rangeValuesList; }
        }


        /// <summary>
        /// Lists the connection's standard types minus those excluded in the switch below, for the
        /// type editor. The result is cached per instance after the first read. It relies on _trl
        /// being set, which is why the constructor assigns _trl first.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<EnumDataTypeStandard> PartitionFunctionTypes
        {
            get
            {
                if (_partitionFunctionStandardTypes == null)
                {
                    List<EnumDataTypeStandard> res = new List<EnumDataTypeStandard>();
                    foreach (EnumDataTypeStandard iter in DataTypeClass2.GetStandardTypesListForConnection(Trl.Connection))
                    {
                        switch (iter)
                        {
                            case EnumDataTypeStandard.cursor_:
                            case EnumDataTypeStandard.table_:
                            case EnumDataTypeStandard.text_:
                            case EnumDataTypeStandard.ntext_:
                            case EnumDataTypeStandard.image_:
                            case EnumDataTypeStandard.xml_:
                            case EnumDataTypeStandard.timestamp_:
                            case EnumDataTypeStandard.varcharMax_:
                            case EnumDataTypeStandard.nvarcharMax_:
                            case EnumDataTypeStandard.varbinaryMax_:
                            case EnumDataTypeStandard.geometry_:
                            case EnumDataTypeStandard.geography_:
                            case EnumDataTypeStandard.hierarchyid_:
                                break;
                            default:
                                res.Add(iter);
                                break;
                        }
                    }

                    _partitionFunctionStandardTypes = res;
                }
                return _partitionFunctionStandardTypes;
            }
        }


        /// <summary>
        /// Shared type state behind the Length, Precision, Scale and Str properties and the
        /// collation check; those properties dereference it without null checks.
        /// </summary>
        private DataTypeClass2 _partFuncType = null;
        private List<EnumDataTypeStandard> _partitionFunctionStandardTypes = null;

        [GlobalizedCategory("General")]
        [PropertyOrder(10)]
        [GlobalizedName("Type")]
        [Editor(typeof(DataTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public DataTypeClass2 PartFuncType
        {
            get { return _partFuncType; }
            // Null is ignored. Only a different instance counts as a change, so mutating the
            // current instance raises neither OnPropertiesUpdated nor DataTypeChanged.
            set
            {
                if (value != null)
                {
                    if (!ReferenceEquals(_partFuncType, value))
                    {
                        _partFuncType = value;
                        OnPropertiesUpdated();

                        RiseEvent_DataTypeChanged();
                    }

                }
            }
        }


        /// <summary>
        /// Text view of Length for the property grid. Input is first checked against 1..8000, with
        /// the current text as fallback, then passed through the Length setter, which checks it
        /// again against the type's own minimum and maximum.
        /// </summary>
        [GlobalizedCategory("General")]
        [PropertyOrder(20)]
        [GlobalizedName("Length")]
        public string LengthStr
        {
            get
            {
                return DoeUtils.ValidateIntegerSimplify(_partFuncType.Length, _partFuncType.MinLength,
                    _partFuncType.MaxLength).ToString();
            }
            set
            {
                if (value != LengthStr)
                {
                    // the property needs to be updated
                    string newStr = DoeUtils.ValidateInteger(value, 1, 8000,
                                                             LengthStr, LengthStr); ;

                    Length = DoeUtils.ConvertToInt(newStr, 1);
                }
            }
        }


        /// <summary>
        /// Both the getter and the setter pass values through ValidateIntegerSimplify with the
        /// type's MinLength and MaxLength. OnPropertiesUpdated fires only when the stored length
        /// actually changes.
        /// </summary>
        [GlobalizedCategory("General")]
        [PropertyOrder(20)]
        [GlobalizedName("Length")]
        [Browsable(false)]
        public int Length
        {
            get
            {
                return DoeUtils.ValidateIntegerSimplify(_partFuncType.Length, _partFuncType.MinLength,
                                                         _partFuncType.MaxLength);
            }
            set
            {
                int iVal = DoeUtils.ValidateIntegerSimplify(value, _partFuncType.MinLength,
                                                            _partFuncType.MaxLength);
                if (iVal != _partFuncType.Length)
                {
                    _partFuncType.Length = iVal;
                    OnPropertiesUpdated();
                }
            }
        }

        [GlobalizedCategory("General")]
        [PropertyOrder(30)]
        [GlobalizedName("Precision")]
        public string PrecisionStr
        {
            get { return Precision.ToString(); }
            // Grid text is checked against 0..38 before it reaches Precision, which then applies
            // the type's own limits and default.
            set
            {
                // We'll use validateinteger as it works just dandy becuase 0 is a valid value
                if (value != PrecisionStr)
                {
                    // the property needs to be updated
                    string newStr = DoeUtils.ValidateInteger(value, 0, 38,
                                                             PrecisionStr, PrecisionStr); ;

                    Precision = DoeUtils.ConvertToInt(newStr, 0);
                }
            }
        }

        [GlobalizedCategory(" General")]
        [PropertyOrder(30)]
        [GlobalizedName("Precision")]
        [Browsable(false)]
        public int Precision
        {
            get { return _partFuncType.Precision; }
            set
            {
                // The value is validated against the type's MinPrecision..MaxPrecision, with
                // DefaultPrecision as the fallback. ConvertToInt falls back to MinPrecision if the
                // resulting text does not parse.
                int newVal = DoeUtils.ConvertToInt(DoeUtils.ValidateInteger(value.ToString(),
                                                                            _partFuncType.MinPrecision,
                                                                            _partFuncType.MaxPrecision,
                                                                            _partFuncType.DefaultPrecision.ToString(),
                                                                            _partFuncType.DefaultPrecision.ToString()),
                                                   _partFuncType.MinPrecision);
                if (_partFuncType.Precision != newVal)
                {
                    _partFuncType.Precision = newVal;
                    // Keeps scale within precision. For example, decimal(10,5) with precision set
                    // to 3 assigns Scale = 3, which goes through the Scale setter's own validation
                    // before the update notice.
                    if (newVal < Scale)
                        Scale = newVal;
                    OnPropertiesUpdated();
                }
            }
        }


        [GlobalizedCategory("General")]
        [PropertyOrder(40)]
        [GlobalizedName("Scale")]
        public string ScaleStr
        {
            get { return Scale.ToString(); }
            // The upper bound is the current Precision, so scale text above precision is rejected
            // in favour of the current ScaleStr.
            set
            {
                // We'll use validateinteger as it works just dandy becuase 0 is a valid value
                if (value != ScaleStr)
                {
                    // the property needs to be updated
                    string newStr = DoeUtils.ValidateInteger(value, 0, Precision,
                                                             ScaleStr, ScaleStr); ;

                    Scale = DoeUtils.ConvertToInt(newStr, 1);
                }
            }
        }

        [GlobalizedCategory("General")]
        [PropertyOrder(40)]
        [GlobalizedName("Scale")]
        [Browsable(false)]
        public int Scale
        {
            get { return _partFuncType.Scale; }
            set
            {
                // Same pattern as Precision but with MinScale..MaxScale and DefaultScale, and with
                // 1 as the parse fallback.
                int newVal = DoeUtils.ConvertToInt(DoeUtils.ValidateInteger(value.ToString(),
                                                                            _partFuncType.MinScale,
                                                                            _partFuncType.MaxScale,
                                                                            _partFuncType.DefaultScale.ToString(),
                                                                            _partFuncType.DefaultScale.ToString()), 1);
                if (_partFuncType.Scale != newVal)
                {
                    _partFuncType.Scale = newVal;
                    OnPropertiesUpdated();
                }
            }
        }

        #endregion

        #region collation & encryption
        /// <summary>
        /// Raw collation name used for scripting and for the comparison in GetAlterScript.
        /// </summary>
        [Browsable(false)]
        public string Collation
        {
            get
            {
                // An empty or null collation, such as one the server did not return, falls back to
                // the database default captured in the constructor.
                if (string.IsNullOrEmpty(_collation))
                {
                    _collation = _collationDefault;
                }
                return _collation;
            }
            set { _collation = value; }
        }

        [PropertyOrder(50)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Collation")]
        [Browsable(true)]
        [Editor(typeof(CollationEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public EditorData CollationBrowsable
        {
            // A new EditorData is built on every read, so the collation editor always sees the
            // current name and the live connection.
            get
            {
                EditorData rez = new EditorData( Collation);
                rez.ObjectValue = Collation;
                rez.Connection = _trl.Connection;
                return rez;
            }
            set
            {
                // A null editor result is ignored; otherwise the chosen value's text is trimmed
                // before it is stored.
                if (value != null)
                    Collation = value.ObjectValue.ToString().Trim();
            }
        }
        #endregion

        #region constraints

        [PropertyOrder(80)]
        [GlobalizedName("Partition boundary")]
        [Browsable(true)]
        [GlobalizedCategory("General")]
        public EnumLeftRight LeftOrRight  
        {
            get { return _leftOrRight; }
            set
            {
                if (_leftOrRight != value)
                {
                    _leftOrRight = value;
                    OnPropertiesUpdated();
                }
            }
        }

        #endregion

        #region calculate

        /// <summary>
        /// True only for the listed character types, and only when DataTypeStandardIndicator is
        /// set. It decides both whether the collation row is shown and whether a COLLATE clause is
        /// scripted.
        /// </summary>
        [Browsable(false)]
        public bool CollattionAvailability
        {
            get
            {
                return ((_partFuncType.DataTypeStandard == EnumDataTypeStandard.char_) ||
                        (_partFuncType.DataTypeStandard == EnumDataTypeStandard.nchar_) ||
                        (_partFuncType.DataTypeStandard == EnumDataTypeStandard.ntext_) ||
                        (_partFuncType.DataTypeStandard == EnumDataTypeStandard.nvarchar_) ||
                        (_partFuncType.DataTypeStandard == EnumDataTypeStandard.text_)
                        || (_partFuncType.DataTypeStandard == EnumDataTypeStandard.varcharMax_)
                        || (_partFuncType.DataTypeStandard == EnumDataTypeStandard.nvarcharMax_)
                        || (_partFuncType.DataTypeStandard == EnumDataTypeStandard.varchar_))
                    && (_partFuncType.DataTypeStandardIndicator);
            }
        }

        /// <summary>
        /// Every grid row stays editable in every state; only visibility depends on the chosen
        /// type.
        /// </summary>
        protected override void CalculateEditable()
        {
            SetEditable("PartFuncType", true);
            SetEditable("LengthStr", true);
            SetEditable("PrecisionStr", true);
            SetEditable("ScaleStr", true);
            SetEditable("LeftOrRight", true);
            SetEditable("CollationBrowsable", true);
        }
        

        /// <summary>
        /// Length, precision and scale rows follow the current type's Allow flags; collation
        /// follows CollattionAvailability. For example, choosing int hides Length, while nvarchar
        /// shows Length and Collation.
        /// </summary>
        protected override void CalculateVisible()
        {
            SetVisible("PartFuncType", true);
            SetVisible("LengthStr", PartFuncType.AllowLength);
            SetVisible("PrecisionStr", PartFuncType.AllowPrecision);
            SetVisible("ScaleStr", PartFuncType.AllowScale);
            SetVisible("LeftOrRight", true);
            SetVisible("CollationBrowsable", CollattionAvailability);
        }

        #endregion

        #region inline scripts


        /// <summary>
        /// CreateLike loads an existing function in the constructor but is still scripted as a
        /// fresh CREATE. Every other non-Create action goes through the diff.
        /// </summary>
        public string GetScript()
        {
            if (ActionType == EnumActionType.Create || ActionType == EnumActionType.CreateLike)
                return GetCreateScript();
            return GetAlterScript();
        }

        /// <summary>
        /// Returns an empty string when nothing changed. It returns DROP plus CREATE when the type,
        /// boundary side or an applicable collation changed. Otherwise it returns one MERGE per
        /// removed value and one SPLIT per added value.
        /// </summary>
        private string GetAlterScript()
        {
            // Both CREATE scripts are rendered with the same ScriptOptions, so equal text means no
            // difference worth scripting.
            if (OriginalProperties.GetCreateScript() == GetCreateScript())
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            if (ScriptOptions.UseStatementEnabled)
            {
                 sb.AppendFormat("USE [{0}];", DatabaseName.Replace("]", "]]"));
                 sb.AppendLine();
            }
            // These changes cannot be made by altering the ranges, so the function is dropped and
            // recreated. The collation only counts when the current type supports one.
            if (OriginalProperties.PartFuncType.DataTypeStrForScript != PartFuncType.DataTypeStrForScript ||
                OriginalProperties.LeftOrRight != LeftOrRight ||
                (this.CollattionAvailability && OriginalProperties.Collation != this.Collation))
            {
                sb.AppendFormat("DROP PARTITION FUNCTION [{0}];", PartFuncName.Replace("]", "]]"));
                sb.AppendLine();
                // USE was already written above, so it is switched off while the CREATE text is
                // built and then restored. This keeps the CREATE from repeating the USE line.
                bool val = ScriptOptions.UseStatementEnabled;
                ScriptOptions.UseStatementEnabled = false; 
                sb.AppendLine(GetCreateScript());
                ScriptOptions.UseStatementEnabled = val;
                return sb.ToString();
            }

            
            // Values match by their exact text. For example, original 10, 20, 30 and current 20,
            // 30, 40 produce MERGE RANGE (10) here and SPLIT RANGE (40) in the next loop. Text
            // such as "010" counts as a different value from "10".
            bool findIt = false;
            foreach (RangeValue rvOrig in OriginalProperties.RangeValuesList)
            {
                findIt = true;
                foreach (RangeValue rv in RangeValuesList)
                {
                    if (rvOrig.RangeValueBrowsable == rv.RangeValueBrowsable)
                    {
                        findIt = false;
                        break; 
                    }
                }
                if (findIt)
                {
                    sb.AppendFormat("ALTER PARTITION FUNCTION [{0}] () MERGE RANGE ({1});", PartFuncName.Replace("]", "]]")
                                ,Quote(rvOrig.RangeValueBrowsable, OriginalProperties.PartFuncType));
                    sb.AppendLine();
                }
            }
            
            // Added values are quoted with the current type, while the removed values above use
            // the baseline type. The two types are the same here, because a type change has
            // already returned the DROP/CREATE path.
            findIt = false;
            foreach (RangeValue rv in RangeValuesList)
            {
                findIt = true;
                foreach (RangeValue rvOrig in OriginalProperties.RangeValuesList)
                {
                    if (rvOrig.RangeValueBrowsable == rv.RangeValueBrowsable)
                    {
                        findIt = false;
                        break; 
                    }
                }
                if (findIt)
                {
                    sb.AppendFormat("ALTER PARTITION FUNCTION [{0}] () SPLIT RANGE ({1});", PartFuncName.Replace("]", "]]")
                                 , Quote(rv.RangeValueBrowsable, PartFuncType));
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the full CREATE text: an optional USE line, an optional existence guard, then the
        /// name, type with optional COLLATE, boundary side and value list. Closing brackets in
        /// names are doubled, so a name pf]x is written as [pf]]x].
        /// </summary>
        private string GetCreateScript()
        {
            StringBuilder sb = new StringBuilder();

            if (ScriptOptions.UseStatementEnabled)
            {
                sb.AppendFormat("USE [{0}];", DatabaseName.Replace("]", "]]"));
                sb.AppendLine();
            }
            if (ScriptOptions.CheckForExistenceEnabled)
            {
                sb.AppendFormat("IF NOT EXISTS {0}", Quest.Toad.SqlServer.Common.ScriptUtils.GetIfExistsClause(this.Trl));
                sb.AppendLine();
            }

            // The trailing space keeps the collation name apart from the closing parenthesis in
            // the header, e.g. "( varchar(20) COLLATE Latin1_General_CI_AS )".
            string coll = CollattionAvailability ? "COLLATE " + Collation + " " : string.Empty;

            sb.AppendFormat("CREATE PARTITION FUNCTION [{0}] ( {1} {2})", PartFuncName.Replace("]", "]]"),
                                                        PartFuncType.DataTypeStrForScript, coll);
            sb.AppendLine();
            sb.AppendFormat("AS RANGE {0}", Torritix.Common.Attributes.AttributeUtils.GetScriptString(LeftOrRight));
            sb.AppendLine();
            sb.Append("FOR VALUES ( ");
            // The first entry is read only when there is at least one range value; otherwise the
            // list is left empty.
            if (RangeValuesList.Count > 0)
                sb.Append(Quote(RangeValuesList[0].RangeValueBrowsable, PartFuncType));
            // Two values stay on one line, e.g. "FOR VALUES ( 10, 20 );". Three or more go one per
            // line after the first, e.g. "10," then "20," then "30 );".
            if (RangeValuesList.Count == 2)
                sb.AppendFormat(", {0}", Quote(RangeValuesList[1].RangeValueBrowsable, PartFuncType));
            else if (RangeValuesList.Count > 2)
            {
                for (int i = 1; i < RangeValuesList.Count; i++)
                {
                    sb.AppendLine(",");
                    sb.Append(Quote(RangeValuesList[i].RangeValueBrowsable, PartFuncType));
                }
            }

            sb.AppendLine(" );");
            return sb.ToString();
        }



        #endregion

        #region eventos

        /// <summary>
        /// Handlers receive null as the event argument, so they must not read it.
        /// </summary>
        public void RiseEvent_DataTypeChanged()
        {
            if (DataTypeChanged != null)
                DataTypeChanged(this, null);
        }
        #endregion

        /// <summary>
        /// A public delegate field rather than an event, so any caller can replace or invoke it
        /// directly.
        /// </summary>
        public EventHandler DataTypeChanged;


        /// <summary>
        /// Binary values already written as 0x hex are left as they are. Other binary, string, date
        /// and uniqueidentifier values are quoted with embedded single quotes doubled, so O'Neil
        /// becomes 'O''Neil'; values of the Unicode string types take the N prefix.
        /// </summary>
        private string Quote(string str, DataTypeClass2 dtype)
        {
            string rez = string.Empty;
            bool bAddCast = false;
            // The checks run in order, and the first match wins. sql_variant goes to
            // EncloseInScriptStringSmart with the connection and database. Binary text already
            // prefixed 0x is passed through. Types whose enum name starts with "n" are checked
            // before the general string branch. Integers pass unchanged, and float text has commas
            // turned into dots, so "1,5" becomes 1.5.
            if (dtype.DataTypeStandard == EnumDataTypeStandard.sql_variant_)
            {
                rez = DoeUtils.EncloseInScriptStringSmart(str, Trl.Connection, DatabaseName,
                    EnumDataTypeStandard.sql_variant_);
            }
            else if (dtype.IsBinaryTypeIndicator && (str.StartsWith("0x") || str.StartsWith("0X")))
                rez = str;
            else if (dtype.IsStringTypeIndicator && dtype.DataTypeStandard.ToString().StartsWith("n"))
                rez = DoeUtils.EncloseInScriptString(str);
            else if (dtype.IsBinaryTypeIndicator || dtype.IsStringTypeIndicator ||
                     dtype.IsDateTypeIndicator || dtype.IsUniqueidentifierIndicator)
            {
                rez = string.Format("'{0}'", str.Replace("'", "''"));
            }
            else if (dtype.IsIntegerTypeIndicator)
                rez = str;
            else if (dtype.IsFloatTypeIndicator)
                rez = str.Replace(",", ".");
            else
                rez = str;
            if (bAddCast)
                return string.Format("CAST({0} AS {1})", rez, dtype.DataTypeStrForScript);
            return rez;
        }

        /// <summary>
        /// Passed as a method group to each DataTypeClass2 constructor, so the type object reads
        /// the current DatabaseName when it needs it.
        /// </summary>
        public string GetDatabaseName()
        {
            return DatabaseName;
        }
    }
}
