using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Torritix.Common.Attributes;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Uddts;

namespace Quest.Toad.SqlServer.Doe.Common.DataTypes
{
    /// <summary>
    /// The data type of a column, parameter or return value: either one of the server's standard
    /// types with its length, precision and scale, or a user-defined type of the database
    /// (UdtOwner.UdtName, with the standard type it is based on in ParentUdtType), and for xml
    /// the schema collection it is typed by.
    /// <p>The standard types offered are those of StandardTypesList that the server's version has;
    /// GetAllTypesList adds the database's user-defined types, read through the database name
    /// callback. A type written as text ("nvarchar(50)", "decimal(18, 2)", "dbo.Phone") is read by
    /// ChangeType; RecognitionSuccess tells whether it named a known type.</p>
    /// </summary>
    public class DataTypeClass2 : ICloneable
    {
        #region StandardTypeAttrsData

        /// <summary>
        /// What the attributes of a member of EnumDataTypeStandard say about the type.
        /// </summary>
        public sealed class StandardTypeAttrsData
        {
            public StandardTypeAttrsData(EnumDataTypeStandard type)
            {
                Type = type;
                ScriptString = type.GetScriptString();
                GlobalizedName = type.GlobalizedName();
                Id = AttributesUtils.GetIdAttr(type);
                DatabaseVersion = AttributesUtils.GetDbVersionAttr(type);
                Browsable = AttributesUtils.GetBrowsableAttr(type);
                LengthDefault = AttributesUtils.GetLengthDefaultAttr(type);
                LengthMin = AttributesUtils.GetLengthMinAttr(type);
                LengthMax = AttributesUtils.GetLengthMaxAttr(type);
                PrecisionDefault = AttributesUtils.GetPrecisionDefaultAttr(type);
                PrecisionMin = AttributesUtils.GetPrecisionMinAttr(type);
                PrecisionMax = AttributesUtils.GetPrecisionMaxAttr(type);
                ScaleDefault = AttributesUtils.GetScaleDefaultAttr(type);
                ScaleMin = AttributesUtils.GetScaleMinAttr(type);
                ScaleMax = AttributesUtils.GetScaleMaxAttr(type);
            }

            public EnumDataTypeStandard Type { get; private set; }
            public string ScriptString { get; private set; }
            public string GlobalizedName { get; private set; }
            public int Id { get; private set; }

            /// <summary>
            /// The first server version ("major.minor") that has the type.
            /// </summary>
            public string DatabaseVersion { get; private set; }
            public bool Browsable { get; private set; }

            /// <summary>
            /// -1 when the type takes no length.
            /// </summary>
            public int LengthDefault { get; private set; }
            public int LengthMin { get; private set; }
            public int LengthMax { get; private set; }

            /// <summary>
            /// -1 when the type takes no precision.
            /// </summary>
            public int PrecisionDefault { get; private set; }
            public int PrecisionMin { get; private set; }
            public int PrecisionMax { get; private set; }

            /// <summary>
            /// -1 when the type takes no scale.
            /// </summary>
            public int ScaleDefault { get; private set; }
            public int ScaleMin { get; private set; }
            public int ScaleMax { get; private set; }

            /// <summary>
            /// Whether a server of the version has the type.
            /// </summary>
            public bool IsSupportedBy(int major, int minor)
            {
                if (string.IsNullOrEmpty(DatabaseVersion))
                {
                    return true;
                }
                string[] parts = DatabaseVersion.Split('.');
                int typeMajor = DoeUtils.ConvertToInt(parts[0], 0);
                int typeMinor = parts.Length > 1 ? DoeUtils.ConvertToInt(parts[1], 0) : 0;
                return major > typeMajor || (major == typeMajor && minor >= typeMinor);
            }
        }

        #endregion

        #region DataTypeList

        /// <summary>
        /// A list of data types that enumerates as DataTypeClass2.
        /// </summary>
        public sealed class DataTypeList : ArrayList
        {
            public new IEnumerator<DataTypeClass2> GetEnumerator()
            {
                IEnumerator enumerator = base.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    yield return (DataTypeClass2)enumerator.Current;
                }
            }
        }

        #endregion

        #region Static

        private static readonly Dictionary<EnumDataTypeStandard, StandardTypeAttrsData> s_dataTypeStandardList = CreateDataTypeStandardList();

        /// <summary>
        /// The same instance stands for "no type" wherever a type could not be made.
        /// </summary>
        public static readonly DataTypeClass2 Empty = new DataTypeClass2();

        private static Dictionary<EnumDataTypeStandard, StandardTypeAttrsData> CreateDataTypeStandardList()
        {
            Dictionary<EnumDataTypeStandard, StandardTypeAttrsData> list = new Dictionary<EnumDataTypeStandard, StandardTypeAttrsData>();
            foreach (EnumDataTypeStandard type in Enum.GetValues(typeof(EnumDataTypeStandard)))
            {
                if (!list.ContainsKey(type))
                {
                    list.Add(type, new StandardTypeAttrsData(type));
                }
            }
            return list;
        }

        /// <summary>
        /// The attributes of every standard type.
        /// </summary>
        public static Dictionary<EnumDataTypeStandard, StandardTypeAttrsData> DataTypeStandardList
        {
            get { return s_dataTypeStandardList; }
        }

        /// <summary>
        /// The standard types the connection's server has (all of them without a connection),
        /// leaving out the ones editors never offer (the xml column set).
        /// </summary>
        public static IEnumerable<EnumDataTypeStandard> GetStandardTypesListForConnection(IConnection connection)
        {
            List<EnumDataTypeStandard> result = new List<EnumDataTypeStandard>();
            foreach (StandardTypeAttrsData data in s_dataTypeStandardList.Values)
            {
                if (!data.Browsable)
                {
                    continue;
                }
                if (connection != null && !data.IsSupportedBy(connection.Version.Major, connection.Version.Minor))
                {
                    continue;
                }
                result.Add(data.Type);
            }
            return result;
        }

        /// <summary>
        /// The standard types a use allows, of those the server has: cursor only for procedure
        /// output parameters; table only for returned values; text, ntext and image, timestamp
        /// and rowversion not for returned values; CLR routines take none of text, ntext, image,
        /// timestamp, rowversion, cursor or table.
        /// </summary>
        public static IEnumerable<EnumDataTypeStandard> GetAllowedStandardTypes(IConnection connection, EnumStandardTypeListType usage)
        {
            bool returnedValue = (usage & EnumStandardTypeListType.ReturnedValue) != 0;
            bool outputParameter = (usage & EnumStandardTypeListType.Procedure) != 0 &&
                (usage & EnumStandardTypeListType.Parameter) != 0 &&
                (usage & EnumStandardTypeListType.Output) != 0;
            bool clr = (usage & EnumStandardTypeListType.Clr) != 0;
            bool column = (usage & EnumStandardTypeListType.Column) != 0;

            List<EnumDataTypeStandard> result = new List<EnumDataTypeStandard>();
            foreach (EnumDataTypeStandard type in GetStandardTypesListForConnection(connection))
            {
                switch (type)
                {
                    case EnumDataTypeStandard.cursor_:
                        if (!outputParameter || clr)
                        {
                            continue;
                        }
                        break;
                    case EnumDataTypeStandard.table_:
                        if (!returnedValue || column || clr)
                        {
                            continue;
                        }
                        break;
                    case EnumDataTypeStandard.text_:
                    case EnumDataTypeStandard.ntext_:
                    case EnumDataTypeStandard.image_:
                    case EnumDataTypeStandard.timestamp_:
                    case EnumDataTypeStandard.rowversion_:
                        if ((returnedValue && !column) || clr)
                        {
                            continue;
                        }
                        break;
                }
                result.Add(type);
            }
            return result;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// A type with no connection: int, and every standard type offered.
        /// </summary>
        public DataTypeClass2()
            : this(null, null, null, true)
        {
        }

        public DataTypeClass2(IConnection connection, GetDatabaseNameDelegate getDatabaseNameMethod)
            : this(connection, getDatabaseNameMethod, null, true)
        {
        }

        /// <summary>
        /// An int typed value whose editor offers the standard types of the list (all the
        /// server's when null) and the database's user-defined types (table types too when
        /// allowTableType).
        /// </summary>
        public DataTypeClass2(IConnection connection, GetDatabaseNameDelegate getDatabaseNameMethod, IEnumerable<EnumDataTypeStandard> standardTypesList, bool allowTableType)
        {
            _connection = connection;
            _getDatabaseNameMethod = getDatabaseNameMethod;
            _standardTypesList = standardTypesList ?? GetStandardTypesListForConnection(connection);
            _allowTableType = allowTableType;
            _usageObject = ToadObjectType.None;
            SetStandard(EnumDataTypeStandard.int_);
            _recognitionSuccess = true;
        }

        public DataTypeClass2(IConnection connection, GetDatabaseNameDelegate getDatabaseNameMethod, IEnumerable<EnumDataTypeStandard> standardTypesList, bool allowTableType, EnumDataTypeStandard dataTypeStandard)
            : this(connection, getDatabaseNameMethod, standardTypesList, allowTableType)
        {
            SetStandard(dataTypeStandard);
        }

        /// <summary>
        /// The type written as text; see ChangeType.
        /// </summary>
        public DataTypeClass2(IConnection connection, GetDatabaseNameDelegate getDatabaseNameMethod, IEnumerable<EnumDataTypeStandard> standardTypesList, bool allowTableType, string dataType)
            : this(connection, getDatabaseNameMethod, standardTypesList, allowTableType)
        {
            ChangeType(dataType);
        }

        /// <summary>
        /// The type of a name and the schema it is in: a user-defined type when the schema is
        /// given and is not sys, else the type the name reads as.
        /// </summary>
        public DataTypeClass2(IConnection connection, GetDatabaseNameDelegate getDatabaseNameMethod, IEnumerable<EnumDataTypeStandard> standardTypesList, bool allowTableType, string typeName, string typeSchema)
            : this(connection, getDatabaseNameMethod, standardTypesList, allowTableType)
        {
            if (string.IsNullOrEmpty(typeSchema) || string.Equals(typeSchema, "sys", StringComparison.OrdinalIgnoreCase))
            {
                ChangeType(typeName);
            }
            else
            {
                SetUserType(typeSchema, typeName);
            }
        }

        #endregion

        #region Context

        [System.ComponentModel.Browsable(false)]
        public IConnection Connection
        {
            get { return _connection; }
        }

        [System.ComponentModel.Browsable(false)]
        public GetDatabaseNameDelegate GetDatabaseNameMethod
        {
            get { return _getDatabaseNameMethod; }
        }

        /// <summary>
        /// The name of the database the type's user-defined types are read from; null without a
        /// callback.
        /// </summary>
        public string GetDatabaseName()
        {
            return _getDatabaseNameMethod == null ? null : _getDatabaseNameMethod();
        }

        [System.ComponentModel.Browsable(false)]
        public IEnumerable<EnumDataTypeStandard> StandardTypesList
        {
            get { return _standardTypesList; }
        }

        [System.ComponentModel.Browsable(false)]
        public bool AllowTableType
        {
            get { return _allowTableType; }
        }

        /// <summary>
        /// What the type is used for (a column, a parameter, ...).
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public ToadObjectType UsageObject
        {
            get { return _usageObject; }
            set { _usageObject = value; }
        }

        #endregion

        #region The type

        /// <summary>
        /// True for a standard type, false for a user-defined one.
        /// </summary>
        public bool DataTypeStandardIndicator
        {
            get { return _dataTypeStandardIndicator; }
            set { _dataTypeStandardIndicator = value; }
        }

        /// <summary>
        /// The standard type; setting it gives the type's default sizes.
        /// </summary>
        public EnumDataTypeStandard DataTypeStandard
        {
            get { return _dataTypeStandard; }
            set { SetStandard(value); }
        }

        public StandardTypeAttrsData DataTypeStandardAttrs
        {
            get { return s_dataTypeStandardList[_dataTypeStandard]; }
        }

        /// <summary>
        /// The schema of a user-defined type.
        /// </summary>
        public string UdtOwner
        {
            get { return _udtOwner; }
            set { _udtOwner = value; }
        }

        /// <summary>
        /// The name of a user-defined type.
        /// </summary>
        public string UdtName
        {
            get { return _udtName; }
            set { _udtName = value; }
        }

        /// <summary>
        /// Whether the user-defined type is a CLR type (it then has no parent standard type).
        /// </summary>
        public bool IsClrUdt
        {
            get { return _isClrUdt; }
            set { _isClrUdt = value; }
        }

        /// <summary>
        /// Whether the user-defined type is a table type (SQL Server 2008 and later).
        /// </summary>
        public bool IsTableUdt
        {
            get { return !_dataTypeStandardIndicator && _isTableUdt; }
            set { _isTableUdt = value; }
        }

        /// <summary>
        /// The standard type a user-defined data type is based on.
        /// </summary>
        public DataTypeClass2 ParentUdtType
        {
            get { return _parentUdtType; }
            set { _parentUdtType = value; }
        }

        /// <summary>
        /// Whether the last type read (ChangeType, the constructors) named a known type.
        /// </summary>
        public bool RecognitionSuccess
        {
            get { return _recognitionSuccess; }
        }

        /// <summary>
        /// The name of the xml schema collection an xml type is typed by.
        /// </summary>
        public string XmlName
        {
            get { return _xmlName; }
            set { _xmlName = value; }
        }

        public string XmlOwner
        {
            get { return _xmlOwner; }
            set { _xmlOwner = value; }
        }

        public EnumXmlDocumentOrContent XmlDocumentOrContent
        {
            get { return _xmlDocumentOrContent; }
            set { _xmlDocumentOrContent = value; }
        }

        /// <summary>
        /// The image of the type in lists: the user-defined types' one; -1 for standard types.
        /// </summary>
        public int ImageIndex
        {
            get { return _dataTypeStandardIndicator ? -1 : 563; }
        }

        #endregion

        #region Sizes

        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }

        public int Precision
        {
            get { return _precision; }
            set { _precision = value; }
        }

        public int Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        public bool AllowLength
        {
            get { return _dataTypeStandardIndicator && DataTypeStandardAttrs.LengthDefault != -1; }
        }

        public bool AllowPrecision
        {
            get { return _dataTypeStandardIndicator && DataTypeStandardAttrs.PrecisionDefault != -1; }
        }

        public bool AllowScale
        {
            get { return _dataTypeStandardIndicator && DataTypeStandardAttrs.ScaleDefault != -1; }
        }

        public int DefaultLength
        {
            get { return DataTypeStandardAttrs.LengthDefault; }
        }

        public int MinLength
        {
            get { return DataTypeStandardAttrs.LengthMin; }
        }

        public int MaxLength
        {
            get { return DataTypeStandardAttrs.LengthMax; }
        }

        public int DefaultPrecision
        {
            get { return DataTypeStandardAttrs.PrecisionDefault; }
        }

        public int MinPrecision
        {
            get { return DataTypeStandardAttrs.PrecisionMin; }
        }

        public int MaxPrecision
        {
            get { return DataTypeStandardAttrs.PrecisionMax; }
        }

        public int DefaultScale
        {
            get { return DataTypeStandardAttrs.ScaleDefault; }
        }

        public int MinScale
        {
            get { return DataTypeStandardAttrs.ScaleMin; }
        }

        public int MaxScale
        {
            get { return DataTypeStandardAttrs.ScaleMax; }
        }

        /// <summary>
        /// Takes the sizes the catalog gives for the type; the ones the type has no use for are
        /// left. A length of -1 on varchar, nvarchar or varbinary is MAX and makes the type the MAX
        /// one.
        /// </summary>
        public void SetSizes(int length, int precision, int scale)
        {
            if (!_dataTypeStandardIndicator)
            {
                return;
            }
            if (length == -1)
            {
                switch (_dataTypeStandard)
                {
                    case EnumDataTypeStandard.varchar_:
                        SetStandard(EnumDataTypeStandard.varcharMax_);
                        return;
                    case EnumDataTypeStandard.nvarchar_:
                        SetStandard(EnumDataTypeStandard.nvarcharMax_);
                        return;
                    case EnumDataTypeStandard.varbinary_:
                        SetStandard(EnumDataTypeStandard.varbinaryMax_);
                        return;
                }
            }
            if (AllowLength && length >= 0)
            {
                _length = length;
            }
            if (AllowPrecision && precision >= 0)
            {
                _precision = precision;
            }
            if (AllowScale && scale >= 0)
            {
                _scale = scale;
            }
        }

        #endregion

        #region Kinds

        private EnumDataTypeStandard? EffectiveStandard
        {
            get
            {
                if (_dataTypeStandardIndicator)
                {
                    return _dataTypeStandard;
                }
                if (_parentUdtType != null && _parentUdtType._dataTypeStandardIndicator)
                {
                    return _parentUdtType._dataTypeStandard;
                }
                return null;
            }
        }

        private bool IsOneOf(params EnumDataTypeStandard[] types)
        {
            EnumDataTypeStandard? type = EffectiveStandard;
            return type.HasValue && Array.IndexOf(types, type.Value) >= 0;
        }

        public bool IsBinaryTypeIndicator
        {
            get { return IsOneOf(EnumDataTypeStandard.binary_, EnumDataTypeStandard.varbinary_, EnumDataTypeStandard.varbinaryMax_, EnumDataTypeStandard.image_); }
        }

        public bool IsStringTypeIndicator
        {
            get
            {
                return IsOneOf(EnumDataTypeStandard.char_, EnumDataTypeStandard.varchar_, EnumDataTypeStandard.varcharMax_, EnumDataTypeStandard.text_,
                    EnumDataTypeStandard.nchar_, EnumDataTypeStandard.nvarchar_, EnumDataTypeStandard.nvarcharMax_, EnumDataTypeStandard.ntext_,
                    EnumDataTypeStandard.sysname_);
            }
        }

        public bool IsDateTypeIndicator
        {
            get
            {
                return IsOneOf(EnumDataTypeStandard.datetime_, EnumDataTypeStandard.smalldatetime_, EnumDataTypeStandard.date_,
                    EnumDataTypeStandard.time_, EnumDataTypeStandard.datetime2_, EnumDataTypeStandard.datetimeoffset_);
            }
        }

        public bool IsDatetimeoffsetIndicator
        {
            get { return IsOneOf(EnumDataTypeStandard.datetimeoffset_); }
        }

        public bool IsUniqueidentifierIndicator
        {
            get { return IsOneOf(EnumDataTypeStandard.uniqueidentifier_); }
        }

        public bool IsIntegerTypeIndicator
        {
            get { return IsOneOf(EnumDataTypeStandard.int_, EnumDataTypeStandard.bigint_, EnumDataTypeStandard.smallint_, EnumDataTypeStandard.tinyint_, EnumDataTypeStandard.bit_); }
        }

        public bool IsFloatTypeIndicator
        {
            get
            {
                return IsOneOf(EnumDataTypeStandard.decimal_, EnumDataTypeStandard.numeric_, EnumDataTypeStandard.money_,
                    EnumDataTypeStandard.smallmoney_, EnumDataTypeStandard.float_, EnumDataTypeStandard.real_);
            }
        }

        #endregion

        #region Text

        /// <summary>
        /// The type as a script writes it: nvarchar(50), decimal(18, 2), [dbo].[Phone].
        /// </summary>
        public string DataTypeStrForScript
        {
            get
            {
                if (!_dataTypeStandardIndicator)
                {
                    return DoeUtils.EncloseInSquareBrackets(_udtOwner, _udtName);
                }
                if (_dataTypeStandard == EnumDataTypeStandard.xmlColumnSet_)
                {
                    return s_dataTypeStandardList[EnumDataTypeStandard.xml_].ScriptString;
                }
                return DataTypeStandardAttrs.ScriptString + GetSizesText();
            }
        }

        /// <summary>
        /// The type as lists show it, and as ChangeType reads it back: nvarchar(50), dbo.Phone.
        /// </summary>
        public string DataTypeStrBrowsable
        {
            get
            {
                if (!_dataTypeStandardIndicator)
                {
                    return string.IsNullOrEmpty(_udtOwner) ? _udtName : _udtOwner + "." + _udtName;
                }
                return DataTypeStandardAttrs.GlobalizedName + GetSizesText();
            }
        }

        private string GetSizesText()
        {
            if (AllowPrecision && AllowScale)
            {
                return string.Format(CultureInfo.InvariantCulture, "({0}, {1})", _precision, _scale);
            }
            if (AllowPrecision)
            {
                return string.Format(CultureInfo.InvariantCulture, "({0})", _precision);
            }
            if (AllowLength)
            {
                return string.Format(CultureInfo.InvariantCulture, "({0})", _length);
            }
            return string.Empty;
        }

        public override string ToString()
        {
            return DataTypeStrBrowsable ?? string.Empty;
        }

        #endregion

        #region Reading a type

        /// <summary>
        /// Reads the type from its text: a standard type with its sizes ("varchar(20)",
        /// "varchar(max)", "decimal(10,2)", "[nvarchar](50)"), or a user-defined type by
        /// schema.name or by name alone, looked up among the database's types. RecognitionSuccess
        /// tells whether the text named a known type; an unknown one leaves the type as it was.
        /// </summary>
        public void ChangeType(string dataType)
        {
            _recognitionSuccess = false;
            if (string.IsNullOrEmpty(dataType))
            {
                return;
            }

            string text = dataType.Trim();
            string arguments = null;
            int open = text.IndexOf('(');
            if (open > 0 && text.EndsWith(")"))
            {
                arguments = text.Substring(open + 1, text.Length - open - 2).Trim();
                text = text.Substring(0, open).Trim();
            }
            string[] nameParts = SplitName(text);
            if (nameParts.Length == 0)
            {
                return;
            }

            string typeName = nameParts[nameParts.Length - 1];
            string typeSchema = nameParts.Length > 1 ? nameParts[nameParts.Length - 2] : null;

            if (string.IsNullOrEmpty(typeSchema) || string.Equals(typeSchema, "sys", StringComparison.OrdinalIgnoreCase))
            {
                EnumDataTypeStandard? standard = FindStandard(typeName, arguments);
                if (standard.HasValue)
                {
                    SetStandard(standard.Value);
                    ApplyArguments(arguments);
                    _recognitionSuccess = true;
                    return;
                }
            }

            if (arguments == null)
            {
                SetUserType(typeSchema, typeName);
            }
        }

        private static string[] SplitName(string text)
        {
            List<string> parts = new List<string>();
            StringBuilder current = new StringBuilder();
            bool inBrackets = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (inBrackets)
                {
                    if (c == ']')
                    {
                        if (i + 1 < text.Length && text[i + 1] == ']')
                        {
                            current.Append(']');
                            i++;
                        }
                        else
                        {
                            inBrackets = false;
                        }
                    }
                    else
                    {
                        current.Append(c);
                    }
                }
                else if (c == '[')
                {
                    inBrackets = true;
                }
                else if (c == '.')
                {
                    parts.Add(current.ToString().Trim());
                    current.Length = 0;
                }
                else if (c != '"')
                {
                    current.Append(c);
                }
            }
            parts.Add(current.ToString().Trim());
            return parts.Where(part => part.Length > 0).ToArray();
        }

        private static EnumDataTypeStandard? FindStandard(string typeName, string arguments)
        {
            bool max = arguments != null && string.Equals(arguments, "max", StringComparison.OrdinalIgnoreCase);
            string name = max ? typeName + "(MAX)" : typeName;
            foreach (StandardTypeAttrsData data in s_dataTypeStandardList.Values)
            {
                if (string.Equals(data.ScriptString, name, StringComparison.OrdinalIgnoreCase))
                {
                    return data.Type;
                }
            }
            return null;
        }

        private void ApplyArguments(string arguments)
        {
            if (string.IsNullOrEmpty(arguments) || string.Equals(arguments, "max", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            string[] values = arguments.Split(',');
            int first = DoeUtils.ConvertToInt(values[0].Trim(), -1);
            int second = values.Length > 1 ? DoeUtils.ConvertToInt(values[1].Trim(), -1) : -1;
            if (AllowPrecision)
            {
                if (first >= 0)
                {
                    _precision = first;
                }
                if (AllowScale && second >= 0)
                {
                    _scale = second;
                }
            }
            else if (AllowLength && first >= 0)
            {
                _length = first;
            }
        }

        private void SetStandard(EnumDataTypeStandard type)
        {
            _dataTypeStandardIndicator = true;
            _dataTypeStandard = type;
            StandardTypeAttrsData data = s_dataTypeStandardList[type];
            _length = data.LengthDefault;
            _precision = data.PrecisionDefault;
            _scale = data.ScaleDefault;
            _udtOwner = null;
            _udtName = null;
            _isClrUdt = false;
            _isTableUdt = false;
            _parentUdtType = null;
        }

        /// <summary>
        /// Makes the type the user-defined type, looked up among the database's types (by name
        /// alone when no schema is given). Without a database to look in, the names are taken as
        /// given but not counted as recognised.
        /// </summary>
        private void SetUserType(string typeSchema, string typeName)
        {
            FastRow row = FindUserType(typeSchema, typeName);
            if (row == null && (_connection != null && !string.IsNullOrEmpty(GetDatabaseName())))
            {
                return;
            }

            _dataTypeStandardIndicator = false;
            _length = -1;
            _precision = -1;
            _scale = -1;
            _udtName = typeName;
            _udtOwner = typeSchema;
            _isClrUdt = false;
            _isTableUdt = false;
            _parentUdtType = null;
            if (row != null)
            {
                _udtName = DoeUtils.ReadSqlStringField(row, "Name");
                _udtOwner = ReadOwner(row);
                _isClrUdt = DoeUtils.ReadSqlBooleanField(row, "CLRType");
                _isTableUdt = DoeUtils.ReadSqlBooleanField(row, "TableType");
                string baseType = DoeUtils.ReadSqlStringField(row, "BaseType");
                if (!_isClrUdt && !string.IsNullOrEmpty(baseType))
                {
                    _parentUdtType = new DataTypeClass2(_connection, _getDatabaseNameMethod, null, _allowTableType, baseType);
                }
                _recognitionSuccess = true;
            }
        }

        private string ReadOwner(FastRow row)
        {
            return _connection != null && _connection.Version.Major < 9
                ? DoeUtils.ReadSqlStringField(row, "Owner")
                : DoeUtils.ReadSqlStringField(row, "Schema");
        }

        private IEnumerable<FastRow> GetUserTypeRows()
        {
            string databaseName = GetDatabaseName();
            if (_connection == null || string.IsNullOrEmpty(databaseName))
            {
                yield break;
            }
            UddtListTrl listTrl = UddtListTrl.GetUddtListTrl(_connection, databaseName);
            FastTable table = listTrl == null ? null : listTrl.FastTable;
            if (table == null)
            {
                yield break;
            }
            foreach (FastRow row in table.Rows)
            {
                yield return row;
            }
        }

        private FastRow FindUserType(string typeSchema, string typeName)
        {
            foreach (FastRow row in GetUserTypeRows())
            {
                if (DoeUtils.CompareDBObjectsNames(DoeUtils.ReadSqlStringField(row, "Name"), typeName) != 0)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(typeSchema) && DoeUtils.CompareDBObjectsNames(ReadOwner(row), typeSchema) != 0)
                {
                    continue;
                }
                return row;
            }
            return null;
        }

        #endregion

        #region Lists

        /// <summary>
        /// The types offered for the value: the standard types of StandardTypesList, then the
        /// database's user-defined types (table types only when table types are allowed). Each
        /// is a new type with this one's connection and lists.
        /// </summary>
        public DataTypeList GetAllTypesList()
        {
            DataTypeList result = new DataTypeList();
            foreach (EnumDataTypeStandard type in _standardTypesList)
            {
                if (type == EnumDataTypeStandard.table_ && !_allowTableType)
                {
                    continue;
                }
                result.Add(new DataTypeClass2(_connection, _getDatabaseNameMethod, _standardTypesList, _allowTableType, type));
            }
            foreach (FastRow row in GetUserTypeRows())
            {
                if (DoeUtils.ReadSqlBooleanField(row, "TableType") && !_allowTableType)
                {
                    continue;
                }
                DataTypeClass2 userType = new DataTypeClass2(_connection, _getDatabaseNameMethod, _standardTypesList, _allowTableType);
                userType._dataTypeStandardIndicator = false;
                userType._length = -1;
                userType._precision = -1;
                userType._scale = -1;
                userType._udtName = DoeUtils.ReadSqlStringField(row, "Name");
                userType._udtOwner = ReadOwner(row);
                userType._isClrUdt = DoeUtils.ReadSqlBooleanField(row, "CLRType");
                userType._isTableUdt = DoeUtils.ReadSqlBooleanField(row, "TableType");
                result.Add(userType);
            }
            return result;
        }

        #endregion

        #region ICloneable, equality

        public object Clone()
        {
            DataTypeClass2 clone = (DataTypeClass2)MemberwiseClone();
            if (_parentUdtType != null)
            {
                clone._parentUdtType = (DataTypeClass2)_parentUdtType.Clone();
            }
            return clone;
        }

        /// <summary>
        /// Two types are equal when they are the same standard type with the same sizes it takes,
        /// or the same user-defined type (names compared ignoring case).
        /// </summary>
        public override bool Equals(object obj)
        {
            DataTypeClass2 other = obj as DataTypeClass2;
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (_dataTypeStandardIndicator != other._dataTypeStandardIndicator)
            {
                return false;
            }
            if (!_dataTypeStandardIndicator)
            {
                return DoeUtils.CompareDBObjectsNames(_udtName, other._udtName) == 0 &&
                    DoeUtils.CompareDBObjectsNames(_udtOwner ?? string.Empty, other._udtOwner ?? string.Empty) == 0;
            }
            return _dataTypeStandard == other._dataTypeStandard &&
                (!AllowLength || _length == other._length) &&
                (!AllowPrecision || _precision == other._precision) &&
                (!AllowScale || _scale == other._scale);
        }

        public override int GetHashCode()
        {
            if (!_dataTypeStandardIndicator)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(_udtName ?? string.Empty);
            }
            return (int)_dataTypeStandard;
        }

        #endregion

        #region Fields

        private IConnection _connection;
        private GetDatabaseNameDelegate _getDatabaseNameMethod;
        private IEnumerable<EnumDataTypeStandard> _standardTypesList;
        private bool _allowTableType;
        private ToadObjectType _usageObject;

        private bool _dataTypeStandardIndicator;
        private EnumDataTypeStandard _dataTypeStandard;
        private int _length;
        private int _precision;
        private int _scale;
        private string _udtOwner;
        private string _udtName;
        private bool _isClrUdt;
        private bool _isTableUdt;
        private DataTypeClass2 _parentUdtType;
        private bool _recognitionSuccess;

        private string _xmlName;
        private string _xmlOwner;
        private EnumXmlDocumentOrContent _xmlDocumentOrContent;

        #endregion
    }
}
