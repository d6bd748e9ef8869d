/*
 * Holds the editable settings of a SQL Server user-defined data type for a property grid and turns
 * them into a DDL script. The settings are the base type, length, precision, scale, nullability
 * and the bound default and rule. When opened for AlterMinimal or CreateLike, the constructor
 * loads the current definition through UddtPropertiesTrl and keeps a Copy as the baseline that the
 * alter paths compare against. The name, length, precision and scale live inside the shared
 * DataTypeClass2 instance, and most setters raise OnPropertiesUpdated when a value really changes.
 * CalculateEditable and CalculateVisible decide which grid rows apply, and GetScript chooses
 * between create, binding-only alter and drop-and-recreate, then prefixes an optional USE
 * statement.
 */
using System;
using System.ComponentModel;
using System.Collections;
using Quest.Toad.Trl;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Doe.UDT
{
	public sealed class UdtProperties : BaseGlobalizedObject
	{
		#region Constants
		/// <summary>
		/// Starting capacity of the result builder in getCreateSQL; the DDL builder takes the same
		/// capacity from it.
		/// </summary>
		const int c_nInitialScriptLength = 1024;
		#endregion

		#region Fields
		private ITrl _trl;
		private EnumActionType _actionType = EnumActionType.Create;
		private IConnection _connection;
		
		private string _udtOwner = "";
		private string _udtDb = "";
		private DataTypeClass2 _baseDatatype;
		private bool _notNull;

		private string _defaultOwner = "";
		private string _defaultName = "";
		private bool _defaultFuture = true;
		
		private string _ruleOwner = "";
		private string _ruleName = "";
		private bool _ruleFuture = true;
		
		/// <summary>
		/// Editor state objects reused across every read of DefaultBrowsable and RuleBrowsable; the
		/// constructor gives them the connection and the None placeholder.
		/// </summary>
		EditorData _edDefault;
		EditorData _edRule;

		/// <summary>
		/// Snapshot of the loaded definition, assigned only in the AlterMinimal/CreateLike
		/// constructor path; getAlterSQL, universalAlter and the Original getters read it, so they
		/// need that path to have run.
		/// </summary>
		UdtProperties _originalUdtProperties;
		private string _udtNameOriginal = string.Empty;
		/// <summary>
		/// Set only from the loaded properties; IsCLRType falls back to it, and getCreateSQL reads
		/// it directly to choose EXTERNAL NAME over FROM.
		/// </summary>
		private bool _isCLRType;
		private DBObjectIDStruct _objectIDReference = DBObjectIDStruct.Empty;
		/// <summary>
		/// Set by callers; when true, GetScript drops and recreates the type whatever the action
		/// type is.
		/// </summary>
		private bool _originalTypeIsTable;

		/// <summary>
		/// Lazy cache filled on the first read of UdtBaseTypes and kept for the life of the object.
		/// </summary>
		List<EnumDataTypeStandard> _udtStandardTypes;

		private EnumActionType _originalActionType = EnumActionType.Create;

		#endregion

		#region <--- Constructors --->
		public UdtProperties(ITrl itrl, IConnection connection, EnumActionType actionType)
		{
			_actionType = actionType;
			// _trl must be assigned before the base type is built below, because passing
			// UdtBaseTypes there runs its getter, which reads _trl.Connection.
			_trl = itrl;
			_connection = connection;
			_edDefault = new EditorData();
			_edDefault.Connection = _connection;
			_edDefault.ObjectValue = ConstStrings.None;
			_edDefault.ToStringValue = ConstStrings.None;
			_edRule = new EditorData();
			_edRule.Connection = _connection;
			_edRule.ObjectValue = ConstStrings.None;
			_edRule.ToStringValue = ConstStrings.None;
			// The base type receives GetDatabaseNameForDataType as a delegate and the filtered
			// UdtBaseTypes list, so its type choices exclude the kinds a UDT cannot be built on.
			_baseDatatype = new DataTypeClass2(_connection, GetDatabaseNameForDataType, UdtBaseTypes,false);
			_baseDatatype.DataTypeStandardIndicator = true;

			// Only these action types load an existing definition; Create keeps the defaults above
			// and leaves _originalUdtProperties null.
			if (_actionType == EnumActionType.AlterMinimal || _actionType == EnumActionType.CreateLike)
			{
				// The properties are read from the PROPERTIES child node under the object's own
				// location.
				UddtPropertiesTrl pTrl = new UddtPropertiesTrl(_trl.Location + "/PROPERTIES", Connection);
				_isCLRType = pTrl.IsCLRType;

				if (_isCLRType)
				{
					// A CLR type keeps only its assembly reference, built from the class and
					// assembly names; base type, sizes and nullability stay at their defaults.
					AssemblyReferenceID = new DBObjectIDStruct(pTrl.AssemblyClass, pTrl.AssemblyName);
				}
				else
				{
					BaseDataType = new DataTypeClass2(Connection, GetDatabaseNameForDataType, UdtBaseTypes, false, pTrl.BaseDatatype);
					Length = pTrl.Length;

					if (BaseDataType.DataTypeStandardIndicator)
					{
						// For time, datetime2 and datetimeoffset the fractional-second digits come
						// from the loaded Scale and are stored as Precision; a datetime2 base with
						// loaded Scale 3 gets Precision 3.
						if (BaseDataType.DataTypeStandard == EnumDataTypeStandard.time_ ||
							BaseDataType.DataTypeStandard == EnumDataTypeStandard.datetime2_ ||
							BaseDataType.DataTypeStandard == EnumDataTypeStandard.datetimeoffset_)
						{
							Precision = pTrl.Scale;
						}
						else Precision = pTrl.Precision;
					}
					else Precision = pTrl.Precision;

					// Scale is assigned after Precision because the Precision setter may lower
					// Scale when the new precision is smaller than it.
					Scale = pTrl.Scale;
					NotNull = pTrl.NotNull;

					// A negative loaded length marks a max-length type; on major version 9 or
					// later varchar, nvarchar and varbinary switch to their Max variants, so
					// nvarchar with length -1 becomes nvarcharMax_. Other kinds keep their type.
					if (pTrl.Length < 0)
					{
						if (Connection.Version.Major >= 9 &&
							BaseDataType.DataTypeStandardIndicator)
						{
							if (BaseDataType.DataTypeStandard == EnumDataTypeStandard.nvarchar_)
							{
								BaseDataType.DataTypeStandard = EnumDataTypeStandard.nvarcharMax_;
							}
							else if (BaseDataType.DataTypeStandard == EnumDataTypeStandard.varbinary_)
							{
								BaseDataType.DataTypeStandard = EnumDataTypeStandard.varbinaryMax_;
							}
							else if (BaseDataType.DataTypeStandard == EnumDataTypeStandard.varchar_)
							{
								BaseDataType.DataTypeStandard = EnumDataTypeStandard.varcharMax_;
							}
						}
					}
				}


				UdtName = pTrl.UddtName;
				UdtOwner = pTrl.Schema;
				// The database name comes from the parser schema of the trl, not from the
				// properties node.
				UdtDb = _trl.Parser.Schema;

				DefaultName = pTrl.DefaultName;
				DefaultOwner = pTrl.DefaultSchema;
				RuleName = pTrl.RuleName;
				RuleOwner = pTrl.RuleSchema;

				// Taken before any edit, so UdtNameOriginal keeps the loaded name even after
				// UdtName changes.
				_udtNameOriginal = UdtName;

				// Copy builds a new instance with action type Create, so this call does not load
				// again; the snapshot is taken only after every loaded value has been set.
				_originalUdtProperties = Copy();
			}
		}
		#endregion

		#region <--- Public Properties --->
        [Browsable(false)]
        public bool OriginalTypeIsTable
        {
            get { return _originalTypeIsTable; }
            set { _originalTypeIsTable = value; }
        }

		[Browsable(false)]
        public EnumActionType OriginalActionType
        {
            get { return _originalActionType; }
            set { _originalActionType = value; }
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

		[Browsable(false)]
		public IConnection Connection
		{
			get { return _connection; }
		}

		[Browsable(false)]
		public bool IsCLRType
		{
			get
			{
				// Returns true if either kind of trl reports a CLR type; otherwise uses the flag
				// read in the constructor, which stays false for Create.
				LhsObjectTrl lhsObjectTrl = Trl as LhsObjectTrl;
				if (null != lhsObjectTrl)
				{
					if (lhsObjectTrl.IsCLRType)
					{
						return true;
					}
				}
				UddtTrl uddtTrl = Trl as UddtTrl;
				if (null != uddtTrl)
				{
					if (uddtTrl.IsCLRType)
					{
						return true;
					}
				}
				return _isCLRType;
			}
		}

		[Browsable(false)]
		public DBObjectIDStruct AssemblyReferenceID
		{
			get { return _objectIDReference; }
			set { _objectIDReference = value; }
		}

		/// <summary>
		/// The name is stored on the base type object, so assigning a new BaseDataType also
		/// replaces the name unless the new instance carries it.
		/// </summary>
		public string UdtName
		{
			get { return _baseDatatype.UdtName; }
			set { _baseDatatype.UdtName = value; }
		}

		[Browsable(false)]
		public string UdtNameOriginal
		{
			get { return _udtNameOriginal; } 		
		}

		[Browsable(false)]
        public string UdtUdtDbOriginal
        {
			// Reads the snapshot, which exists only after the loading constructor path; it is null
			// otherwise.
			get { return _originalUdtProperties.UdtDb; }	
        }
		[Browsable(false)]
		public string UdtOwnerOriginal
		{
			get { return _originalUdtProperties.UdtOwner; }
		}

		public string UdtOwner
		{
			get { return _udtOwner; }
			set { _udtOwner = value; }
		}

		public string UdtDb
		{
			get { return _udtDb; }
			set { _udtDb = value; }
		}

		[PropertyOrder(10), GlobalizedCategory(" General"), GlobalizedName("Base type")]
		[Editor(typeof(DataTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public DataTypeClass2 BaseDataType
		{
			get { return _baseDatatype; }
			set 
			{
				// Null and the same instance are ignored, so listeners are only notified on a real
				// swap.
				if (value != null && _baseDatatype != value)
				{
					_baseDatatype = value;
					notifyAboutChanges();
				}
			}
		}

		[PropertyOrder(19), GlobalizedName("Length"), GlobalizedCategory(" General")]
		public string LengthStr
		{
			// The shown length is the stored length passed through ValidateIntegerSimplify with
			// the base type's MinLength and MaxLength, the same as the Length getter.
			get { return DoeUtils.ValidateIntegerSimplify(_baseDatatype.Length, _baseDatatype.MinLength,
				_baseDatatype.MaxLength).ToString(); }
			set
			{
				// Unchanged text is ignored; otherwise the text is checked against 1..8000 with
				// the current text as both fallbacks, converted with 1 as default, and handed to
				// Length, which validates again against the type's own bounds.
				if (value != LengthStr)
				{
					string strValue = DoeUtils.ValidateInteger(value, 1, 8000, LengthStr, LengthStr);
					Length = DoeUtils.ConvertToInt(strValue, 1);
				}
			}
		}

		[PropertyOrder(20), GlobalizedName("Length"), GlobalizedCategory(" General"), Browsable(false)]
		public int Length
		{
			get { return DoeUtils.ValidateIntegerSimplify(_baseDatatype.Length, _baseDatatype.MinLength,
				_baseDatatype.MaxLength); }
			set
			{
				// The incoming value is run through the type's MinLength and MaxLength first, and
				// listeners are notified only when the result differs from what is stored.
				int nValue = DoeUtils.ValidateIntegerSimplify(value, _baseDatatype.MinLength, 
					_baseDatatype.MaxLength);
				if (nValue != _baseDatatype.Length)
				{
					_baseDatatype.Length = nValue;
					notifyAboutChanges();
				}
			}
		}
		
		[PropertyOrder(39), GlobalizedName("Precision"), GlobalizedCategory(" General")]
		public string PrecisionStr
		{
			get { return Precision.ToString(); }
			set
			{
				if (value != PrecisionStr)
				{
					// Text is checked against 0..38 here before the Precision setter applies the
					// base type's own bounds.
					string strValue = DoeUtils.ValidateInteger(value, 0, 38, PrecisionStr, PrecisionStr);
					Precision = DoeUtils.ConvertToInt(strValue, 0);
				}
			}
		}

		[PropertyOrder(40), GlobalizedName("Precision"), GlobalizedCategory(" General"), Browsable(false)]
		public int Precision
		{
			get { return _baseDatatype.Precision; }
			set
			{
				// The value is validated against MinPrecision and MaxPrecision with
				// DefaultPrecision as fallback, then converted with MinPrecision as default.
				int nValue = DoeUtils.ConvertToInt(DoeUtils.ValidateInteger(value.ToString(), 
					_baseDatatype.MinPrecision, _baseDatatype.MaxPrecision,
					_baseDatatype.DefaultPrecision.ToString(), _baseDatatype.DefaultPrecision.ToString()),
					_baseDatatype.MinPrecision);

				if (_baseDatatype.Precision != nValue)
				{
					_baseDatatype.Precision = nValue;

					// Keeps scale within precision: with precision 10 and scale 4, setting
					// precision 3 also sets Scale to 3 through the Scale setter.
					if (nValue < Scale)
						Scale = nValue;

					notifyAboutChanges();
				}
			}
		}

		[PropertyOrder(49), GlobalizedName("Scale"), GlobalizedCategory(" General")]
		public string ScaleStr
		{
			get { return Scale.ToString(); }
			set
			{
				if (value != ScaleStr)
				{
					// The upper bound is the current Precision, so scale text cannot exceed it on
					// this path.
					string strValue = DoeUtils.ValidateInteger(value, 0, Precision, ScaleStr, ScaleStr);
					Scale = DoeUtils.ConvertToInt(strValue, 1);
				}
			}
		}

		[PropertyOrder(50), GlobalizedName("Scale"), GlobalizedCategory(" General"), Browsable(false)]
		public int Scale
		{
			get { return _baseDatatype.Scale; }
			set
			{
				// Validated against MinScale and MaxScale with DefaultScale as fallback, then
				// converted with 1 as default.
				int nValue = DoeUtils.ConvertToInt(DoeUtils.ValidateInteger(value.ToString(), _baseDatatype.MinScale, _baseDatatype.MaxScale, _baseDatatype.DefaultScale.ToString(), _baseDatatype.DefaultScale.ToString()), 1); 
				if (_baseDatatype.Scale != nValue)
				{
					_baseDatatype.Scale = nValue;
					notifyAboutChanges();
				}
			}
		}

		[GlobalizedName("Not null"), GlobalizedCategory(" General"), Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)), TypeConverter(typeof(BoolConverter))]
		public bool NotNull
		{
			get { return _notNull; }
			set { _notNull = value; }
		}

		[Browsable(false)]
		public string DefaultOwner
		{
			get { return _defaultOwner; }
			set
			{
				if (_defaultOwner != value)
				{
					_defaultOwner = value;
					notifyAboutChanges();
				}
			}
		}

		[Browsable(false)]
		public string DefaultName
		{
			get { return _defaultName; }
			set
			{
				if (_defaultName != value)
				{
					_defaultName = value;
					notifyAboutChanges();
				}
			}
		}

		[Browsable(false)]
		public string DefaultInBracket
		{
			get
			{
				// Both DefaultInBracket and Default return the None placeholder unless owner and
				// name are both non-empty; Default joins them with a plain dot, while this one
				// goes through Schema_Object.
				if (string.IsNullOrEmpty(DefaultOwner) || string.IsNullOrEmpty(DefaultName))
				{
					return ConstStrings.None;
				}
				else return DoeUtils.Schema_Object(DefaultOwner, DefaultName);
			}
		}

		[Browsable(false)]
		public string Default
		{
			get
			{
				if (string.IsNullOrEmpty(DefaultOwner) || string.IsNullOrEmpty(DefaultName))
				{
					return ConstStrings.None;
				}
				else return DefaultOwner + "." + DefaultName;
			}
		}

		
		[PropertyOrder(70)]
		[Editor(typeof(DefaultFieldEditor), typeof(System.Drawing.Design.UITypeEditor)), GlobalizedName("Default"), GlobalizedCategory("Binding")]
		public EditorData DefaultBrowsable
		{
			get
			{
				// Each read refreshes the editor object from the current owner and name; an
				// existing two-item ValuesList is updated in place, otherwise a new one is built
				// with owner at index 0 and name at index 1.
				_edDefault.ToStringValue = Default;
				_edDefault.ObjectValue = Default;

				if (_edDefault.ValuesList != null && _edDefault.ValuesList.Count == 2)
				{
					_edDefault.ValuesList[0] = DefaultOwner;
					_edDefault.ValuesList[1] = DefaultName;
				}
				else
				{
					_edDefault.ValuesList = new ArrayList();
					_edDefault.ValuesList.Add(DefaultOwner);
					_edDefault.ValuesList.Add(DefaultName);
				}

				return _edDefault;
			}
			set
			{
				// The edited value arrives wrapped: value.ObjectValue must itself be an EditorData
				// with exactly two values, owner then name; anything else leaves the binding
				// unchanged.
				EditorData ed = value.ObjectValue as EditorData;

				if (ed != null && ed.ValuesList != null && ed.ValuesList.Count == 2)
				{
					DefaultOwner = ed.ValuesList[0].ToString();
					DefaultName = ed.ValuesList[1].ToString();
				}
			}
		}

		[PropertyOrder(80), GlobalizedName("Default future only"), 
		GlobalizedCategory("Binding"), Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)), TypeConverter(typeof(BoolConverter))]
		public bool DefaultFuture
		{
			get { return _defaultFuture; }
			set
			{
				if (_defaultFuture != value)
				{
					_defaultFuture = value;
					notifyAboutChanges();
				}
			}
		}

		[Browsable(false)]
		public string RuleOwner
		{
			get { return _ruleOwner; }
			set
			{
				if (_ruleOwner != value)
				{
					_ruleOwner = value;
					notifyAboutChanges();
				}
			}
		}

		[Browsable(false)]
		public string RuleName
		{
			get { return _ruleName; }
			set
			{
				if (_ruleName != value)
				{
					_ruleName = value;
					notifyAboutChanges();
				}
			}
		}

		[Browsable(false)]
		public string RuleInBracket
		{
			get
			{
				if (string.IsNullOrEmpty(RuleOwner) || string.IsNullOrEmpty(RuleName))
				{
					return ConstStrings.None;
				}
				else return DoeUtils.Schema_Object(RuleOwner, RuleName);
			}
		}

		[Browsable(false)]
		public string Rule
		{
			get
			{
				if (string.IsNullOrEmpty(RuleOwner) || string.IsNullOrEmpty(RuleName))
				{
					return ConstStrings.None;
				}
				else return RuleOwner + "." + RuleName;
			}
		}

		[PropertyOrder(100)]
		[Editor(typeof(RuleFieldEditor), typeof(System.Drawing.Design.UITypeEditor)), GlobalizedName("Rule"), GlobalizedCategory("Binding")]
		public EditorData RuleBrowsable
		{
			get
			{
				// Same refresh as DefaultBrowsable, for the rule owner and name.
				_edRule.ObjectValue = Rule;
				_edRule.ToStringValue = Rule;

				if (_edRule.ValuesList != null && _edRule.ValuesList.Count == 2)
				{
					_edRule.ValuesList[0] = RuleOwner;
					_edRule.ValuesList[1] = RuleName;
				}
				else
				{
					_edRule.ValuesList = new ArrayList();
					_edRule.ValuesList.Add(RuleOwner);
					_edRule.ValuesList.Add(RuleName);
				}

				return _edRule;
			}
			set
			{
				EditorData ed = value.ObjectValue as EditorData;

				if (ed != null && ed.ValuesList != null && ed.ValuesList.Count == 2)
				{
					RuleOwner = ed.ValuesList[0].ToString();
					RuleName = ed.ValuesList[1].ToString();
				}
			}
		}

		[PropertyOrder(110), GlobalizedName("Rule future only"), 
		GlobalizedCategory("Binding"), Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor)), TypeConverter(typeof(BoolConverter))]
		public bool RuleFuture
		{
			get { return _ruleFuture; }
			set
			{
				if (_ruleFuture != value)
				{
					_ruleFuture = value;
					notifyAboutChanges();
				}
			}
		}
		#endregion

		protected override void CalculateEditable()
		{
			// Default binding is blocked for timestamp, the three max types and xml; the rule rows
			// do not use this flag.
			bool allowDefaultRuleBinding = true;
			if (BaseDataType.DataTypeStandardIndicator)
			{
				if (BaseDataType.DataTypeStandard == EnumDataTypeStandard.timestamp_) allowDefaultRuleBinding = false;
				if (BaseDataType.DataTypeStandard == EnumDataTypeStandard.varcharMax_) allowDefaultRuleBinding = false;
				if (BaseDataType.DataTypeStandard == EnumDataTypeStandard.nvarcharMax_) allowDefaultRuleBinding = false;
				if (BaseDataType.DataTypeStandard == EnumDataTypeStandard.varbinaryMax_) allowDefaultRuleBinding = false;
				if (BaseDataType.DataTypeStandard == EnumDataTypeStandard.xml_) allowDefaultRuleBinding = false;
			}			

			// On major version 8 or below an existing type can only change its bindings, so type,
			// size and nullability rows are locked; universalAlter likewise emits only binding
			// changes there.
			if (ActionType == EnumActionType.AlterMinimal && this.Trl.Connection.Version.Major <= 8)
			{
				//BaseDataType
				SetEditable("BaseDataType", false);
				//LengthStr
				SetEditable("LengthStr", false);
				//PrecisionStr
				SetEditable("PrecisionStr", false);
				//ScaleStr
				SetEditable("ScaleStr", false);
				//DefaultBrowsable
				SetEditable("DefaultBrowsable", true && allowDefaultRuleBinding);
				//RuleBrowsable
				SetEditable("RuleBrowsable", true);
				//DefaultFuture
				SetEditable("DefaultFuture", true && allowDefaultRuleBinding);
				//RuleFuture
				SetEditable("RuleFuture", true);
				//NotNull
				SetEditable("NotNull", false);
			}
			else
			{
				//BaseDataType
				SetEditable("BaseDataType", true);
				//LengthStr
				SetEditable("LengthStr", true);
				//PrecisionStr
				SetEditable("PrecisionStr", BaseDataType.AllowPrecision);
				//ScaleStr
				SetEditable("ScaleStr", BaseDataType.AllowScale);
				//DefaultBrowsable
				SetEditable("DefaultBrowsable", true && allowDefaultRuleBinding);
				//RuleBrowsable
				SetEditable("RuleBrowsable", true);
				//NotNull
				SetEditable("NotNull", true);
				//DefaultFuture
				SetEditable("DefaultFuture", (string.Compare(Default.Trim(), ConstStrings.None) != 0) && allowDefaultRuleBinding);
				//RuleFuture
				SetEditable("RuleFuture", (string.Compare(Rule.Trim(), ConstStrings.None) != 0));
			}
		}

		protected override void CalculateVisible()
		{
			// Same blocked-type test as CalculateEditable; here it hides the default rows only
			// when the action type is AlterMinimal.
			bool allowDefaultRuleBinding = true;
			if (BaseDataType.DataTypeStandardIndicator)
			{
				if (BaseDataType.DataTypeStandard == EnumDataTypeStandard.timestamp_) allowDefaultRuleBinding = false;
				if (BaseDataType.DataTypeStandard == EnumDataTypeStandard.varcharMax_) allowDefaultRuleBinding = false;
				if (BaseDataType.DataTypeStandard == EnumDataTypeStandard.nvarcharMax_) allowDefaultRuleBinding = false;
				if (BaseDataType.DataTypeStandard == EnumDataTypeStandard.varbinaryMax_) allowDefaultRuleBinding = false;
				if (BaseDataType.DataTypeStandard == EnumDataTypeStandard.xml_) allowDefaultRuleBinding = false;
			}

			// On Azure all default and rule rows are hidden; length, precision and scale rows
			// follow what the base type allows.
			bool isAzure = Quest.Toad.SqlServer.Common.Utils.IsAzure(Trl.Connection);

			//BaseDataType
			SetVisible("BaseDataType", true);
			//NotNull
			SetVisible("NotNull", true);
			//LengthStr
			SetVisible("LengthStr", BaseDataType.AllowLength );
			//PrecisionStr
			SetVisible("PrecisionStr", BaseDataType.AllowPrecision );
			//ScaleStr
			SetVisible("ScaleStr", BaseDataType.AllowScale );
			//DefaultBrowsable
			SetVisible("DefaultBrowsable", !isAzure && (true && ((ActionType!=EnumActionType.AlterMinimal) ? true : allowDefaultRuleBinding)));
			//RuleBrowsable
			SetVisible("RuleBrowsable", !isAzure);
			//DefaultFuture
			SetVisible("DefaultFuture", !isAzure && (true && ((ActionType != EnumActionType.AlterMinimal) ? true : allowDefaultRuleBinding)));
			//RuleFuture
			SetVisible("RuleFuture", !isAzure);
		}

		/// <summary>
		/// Raises OnPropertiesUpdated with this object as sender and null arguments.
		/// </summary>
		private void notifyAboutChanges()
		{
			OnPropertiesUpdated(this, null);
		}

		/// <summary>
		/// On major version 9 or later the type name is schema-qualified through NBr; older servers
		/// get the name alone.
		/// </summary>
		private static string N_2ObjectsSmart(string strOwner, string strName, IConnection connection)
		{
			if (connection.Version.Major >= 9)
				return DoeUtils.NBr(strOwner, strName);
			else return DoeUtils.NBr(strName);
		}

		#region <--- Scripting --->
		/// <summary>
		/// OriginalTypeIsTable takes priority and forces drop-and-recreate; otherwise AlterMinimal
		/// goes through universalAlter and every other action type creates.
		/// </summary>
		public ScriptClass GetScript()
		{
			ScriptClass sc;
			if(OriginalTypeIsTable)
			{
				sc = getAlterWithRecreate();
			}
			else if (ActionType == EnumActionType.AlterMinimal)
			{
				sc = universalAlter();
			}
			else
			{
				sc = getCreateSQL();
			}

			if (sc.Length > 5)		// 5 - minimum length of a sql statement. Here we just sure there is some additional text 
			{
				StringBuilder sb = new StringBuilder();

				// The USE line and a batch separator are put in front only when USE statements are
				// enabled and the server is not Azure.
				if (ScriptOptions.UseStatementEnabled && !Quest.Toad.SqlServer.Common.Utils.IsAzure(Trl.Connection))
				{
					sb.AppendFormat("USE {0};", DoeUtils.EncloseInSquareBrackets(UdtDb));
					ScriptUtils.AppendGo(sb, ScriptOptions);
					sb.AppendLine();
				}

				sb.Append(sc.Script);

				sc.Script = sb.ToString();

				return sc;
			}
			else
			{
				// A script that fails the length check is replaced by an empty ScriptClass.
				return new ScriptClass();
			}			
		}

		/// <summary>
		/// Builds the DDL in its own builder so an optional IF NOT EXISTS line can be placed before
		/// it, then appends default and rule bindings when bindings are enabled.
		/// </summary>
		private ScriptClass getCreateSQL()
		{
			ScriptOptions scriptOptions = this.ScriptOptions;
			DatabaseVersion version = Connection.Version;

			StringBuilder sbResult = new StringBuilder(c_nInitialScriptLength);
			StringBuilder sbDDL = new StringBuilder(sbResult.Capacity);
			string strPrincipal;
			// Major version 9 or later uses CREATE TYPE, adding the owner only under schema
			// qualification, with either EXTERNAL NAME or FROM base type plus NULL or NOT NULL.
			// Older servers call sp_addtype with typename, phystype and nulltype, and owner when
			// qualified. The branch also picks sys or dbo as the prefix for the binding
			// procedures.
			if (version.Major >= 9)
			{
				strPrincipal = ConstStrings.SqlPrincipal_sys;
				sbDDL.Append(ConstStrings.SqlKeyWord_CREATE).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_TYPE).Append(ConstStrings.SqlDelimiter_Blank);
				sbDDL.Append(scriptOptions.SchemaQualifyEnabled ? DoeUtils.EncloseInSquareBrackets(UdtOwner, UdtName) : DoeUtils.EncloseInSquareBrackets(UdtName)).Append(ConstStrings.SqlDelimiter_Blank);
				
				if (_isCLRType)
				{
					ScriptUtils.GetScriptExternalName(sbDDL, scriptOptions, version, AssemblyReferenceID);
				}
				else
				{
					sbDDL.Append(ConstStrings.SqlKeyWord_FROM).Append(ConstStrings.SqlDelimiter_Blank).Append(BaseDataType.DataTypeStrForScript).Append(ConstStrings.SqlDelimiter_Blank);
					if (NotNull == true)
						sbDDL.Append(ConstStrings.SqlKeyWord_NOT).Append(ConstStrings.SqlDelimiter_Blank);
					sbDDL.Append(ConstStrings.SqlKeyWord_NULL);
				}
			}
			else
			{
				strPrincipal = ConstStrings.SqlPrincipal_dbo;
				ScriptUtils.GetScriptExecSP(sbDDL, scriptOptions, ConstStrings.SysName_sp_addtype).Append(ConstStrings.SqlDelimiter_Blank);
				sbDDL.Append(ConstStrings.SysNameParam_typename).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_Assignment);
				sbDDL.Append(ConstStrings.SqlDelimiter_Blank).Append(DoeUtils.EncloseInScriptString(UdtName)).Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
				sbDDL.Append(ConstStrings.SysNameParam_phystype).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_Assignment);
				sbDDL.Append(ConstStrings.SqlDelimiter_Blank).Append(DoeUtils.EncloseInScriptString(BaseDataType.DataTypeStrForScript));
				sbDDL.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
				sbDDL.Append(ConstStrings.SysNameParam_nulltype).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_Assignment);
				sbDDL.Append(ConstStrings.SqlDelimiter_Blank).Append(DoeUtils.EncloseInScriptString(NotNull == true ? ConstStrings.SqlKeyWord_NOT + ConstStrings.SqlDelimiter_Blank + ConstStrings.SqlKeyWord_NULL : ConstStrings.SqlKeyWord_NULL));

				if (scriptOptions.SchemaQualifyEnabled)
				{
					sbDDL.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
					sbDDL.Append(ConstStrings.SysNameParam_owner).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_Assignment);
					sbDDL.Append(ConstStrings.SqlDelimiter_Blank).Append(DoeUtils.EncloseInScriptString(UdtOwner));
				}
			}

			// The terminator is added to the DDL alone, before it is copied after the optional
			// existence check.
			ScriptUtils.AppendSemicolumn(sbDDL, scriptOptions);

			if (scriptOptions.CheckForExistenceEnabled)
			{
				sbResult.AppendLine("IF NOT EXISTS " + ScriptUtils.GetIfExistsClause(_trl));
			}

			sbResult.Append(sbDDL.ToString());
			ScriptUtils.AppendGo(sbResult, scriptOptions);
			sbResult.AppendLine();


			if(scriptOptions.BindingsEnabled)
			{
				// Binding names go inside N'...' literals, so single quotes are doubled: a name
				// O'Brien is written O''Brien. The object name carries the owner only on major
				// version 9 or later, and @futureonly is added when DefaultFuture is set.
				if (!string.IsNullOrEmpty(Default) && Default != ConstStrings.None)
				{
					sbResult.AppendFormat("EXEC {0}.sp_bindefault @defname=N'{1}', ", strPrincipal, ScriptUtils.EncloseInSquareBrackets(DefaultOwner, DefaultName, scriptOptions).Replace("'", @"''"));
					if (version.Major >= 9)
					{
						sbResult.AppendFormat("@objname=N'{0}'", ScriptUtils.EncloseInSquareBrackets(UdtOwner, UdtName).Replace("'", @"''"));
					}
					else
					{
						sbResult.AppendFormat("@objname=N'{0}'", ScriptUtils.EncloseInSquareBrackets(UdtName).Replace("'", @"''"));
					}
					if (DefaultFuture)
					{
						sbResult.Append(", @futureonly = 'futureonly'");
					}
					sbResult.Append(";");
					ScriptUtils.AppendGo(sbResult, scriptOptions);
					sbResult.AppendLine();
				}

				// Same steps for the rule, using RuleFuture for @futureonly.
				if (!string.IsNullOrEmpty(Rule) && Rule != ConstStrings.None)
				{
					sbResult.AppendFormat("EXEC {0}.sp_bindrule @rulename=N'{1}', ", strPrincipal, ScriptUtils.EncloseInSquareBrackets(RuleOwner, RuleName, scriptOptions).Replace("'", @"''"));
					if (version.Major >= 9)
					{
						sbResult.AppendFormat("@objname=N'{0}'", ScriptUtils.EncloseInSquareBrackets(UdtOwner, UdtName).Replace("'", @"''"));
					}
					else
					{
						sbResult.AppendFormat("@objname=N'{0}'", ScriptUtils.EncloseInSquareBrackets(UdtName).Replace("'", @"''"));
					}
					if (RuleFuture)
					{
						sbResult.Append(", @futureonly = 'futureonly'");
					}
					sbResult.Append(";");
					ScriptUtils.AppendGo(sbResult, scriptOptions);
					sbResult.AppendLine();
				}
			}

			return new ScriptClass(sbResult);
		}

		/// <summary>
		/// Emits only binding changes against the loaded snapshot: a changed default is unbound
		/// when it is now None or empty, otherwise rebound; the rule section follows the same
		/// steps. The procedure prefix comes from SysOrDbo.
		/// </summary>
		private ScriptClass getAlterSQL()
		{
			StringBuilder sb = new StringBuilder();

			if (Default != _originalUdtProperties.Default)
			{
				sb.AppendLine();
				if (Default == ConstStrings.None || String.IsNullOrEmpty(Default))
				{
					sb.AppendFormat("EXEC {0}.sp_unbindefault {1}", ScriptUtils.SysOrDbo(Connection), 
						N_2ObjectsSmart(UdtOwner, UdtName, Connection));
				}
				else
				{
					sb.AppendFormat("EXEC {0}.sp_bindefault @defname={1}, @objname={2}", ScriptUtils.SysOrDbo(Connection),
							DoeUtils.NBr(DefaultOwner, DefaultName), N_2ObjectsSmart(UdtOwner, UdtName, Connection));
				}

				// @futureonly is appended after both the bind and the unbind form when the flag is
				// set.
				if (DefaultFuture)
					sb.Append(", @futureonly='futureonly'");
				sb.Append(";");

				ScriptUtils.AppendGo(sb, ScriptOptions);
				sb.AppendLine();
			}

			if (Rule != _originalUdtProperties.Rule)
			{
				if (Rule == ConstStrings.None)
				{
					sb.AppendFormat("EXEC {0}.sp_unbindrule {1}", ScriptUtils.SysOrDbo(Connection), 
						N_2ObjectsSmart(UdtOwner, UdtName, Connection));
				}
				else
				{
					sb.AppendFormat("EXEC {0}.sp_bindrule @rulename={1}, @objname={2}", ScriptUtils.SysOrDbo(Connection), 
						DoeUtils.NBr(RuleOwner, RuleName), N_2ObjectsSmart(UdtOwner, UdtName, Connection));
				}

				if (RuleFuture)
					sb.Append(", @futureonly='futureonly'");
				sb.Append(";");

				ScriptUtils.AppendGo(sb, ScriptOptions);
				sb.AppendLine();
			}

			return new ScriptClass(sb);
		}

		/// <summary>
		/// Wraps DROP TYPE in IF EXISTS ... BEGIN ... END using a trl looked up by the current
		/// database, owner and name, then appends the full create script, so the bindings are
		/// reapplied by getCreateSQL.
		/// </summary>
		private ScriptClass getAlterWithRecreate()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("IF EXISTS ");
			UddtTrl pTrl = UddtTrl.GetUddtTrl(this.Trl.Connection, this.UdtDb, this.UdtOwner, this.UdtName);
			sb.AppendLine(ScriptUtils.GetIfExistsClause(pTrl));
			sb.AppendLine("BEGIN");
			sb.Append("DROP TYPE ").Append(DoeUtils.OwnerDotObjectName(UdtOwner, UdtName, ScriptOptions));
			ScriptUtils.AppendSemicolumn(sb, ScriptOptions);
			sb.AppendLine("");
			sb.Append("END");
			ScriptUtils.AppendSemicolumnAndGo(sb, ScriptOptions);
			sb.AppendLine();

			sb.AppendLine(getCreateSQL().Script);

			ScriptClass sc = new ScriptClass(sb.ToString(), true);
			return sc;
		}

		private ScriptClass universalAlter()
		{
			// On major version 8 or below only bindings are scripted. On newer servers any change
			// in the scripted base type text or in nullability needs drop and recreate; otherwise
			// only bindings are altered.
			if (Trl.Connection.Version.Major <= 8)
			{
				return getAlterSQL();
			}
			else
			{
				if (_originalUdtProperties.BaseDataType.DataTypeStrForScript != BaseDataType.DataTypeStrForScript ||
					_originalUdtProperties.NotNull != NotNull)
				{
					return getAlterWithRecreate();
				}
				else
				{
					return getAlterSQL();
				}
			}
		}
		#endregion

		/// <summary>
		/// Fields are copied directly rather than through setters, so no change notifications fire,
		/// and the base type is given Clone() instead of the same reference. UdtName is set first
		/// on the new instance's own base type, then replaced by the clone, which carries the same
		/// name. With action type Create the copy has no snapshot of its own, and its CLR flag and
		/// original name stay at their defaults.
		/// </summary>
		public UdtProperties Copy()
		{
			return new UdtProperties(_trl, _connection, EnumActionType.Create)
			{
				UdtName = UdtName,
				_udtOwner = _udtOwner,
				_udtDb = _udtDb,
				_baseDatatype = (DataTypeClass2)_baseDatatype.Clone(),
				_notNull = _notNull,
				_defaultOwner = _defaultOwner,
				_defaultName = _defaultName,
				_defaultFuture = _defaultFuture,
				_ruleOwner = _ruleOwner,
				_ruleName = _ruleName,
				_ruleFuture = _ruleFuture,
				_objectIDReference = _objectIDReference,
			};
		}

		/// <summary>
		/// Always returns null; it is passed to each DataTypeClass2 this class creates.
		/// </summary>
		public string GetDatabaseNameForDataType()
		{
			return null;
		}

		[Browsable(false)]
		public IEnumerable<EnumDataTypeStandard> UdtBaseTypes
		{
			get
			{
				// Built once from the connection's standard type list; cursor, table, timestamp,
				// xml, sysname, hierarchyid, geography and geometry are left out, and the other
				// types keep their source order.
				if (_udtStandardTypes == null)
				{
					List<EnumDataTypeStandard> list = new List<EnumDataTypeStandard>();
					foreach (EnumDataTypeStandard type in DataTypeClass2.GetStandardTypesListForConnection(_trl.Connection))
					{
						switch (type)
						{
							case EnumDataTypeStandard.cursor_:
							case EnumDataTypeStandard.table_:
								break;
							default:
								{
									switch (type)
									{
										case EnumDataTypeStandard.timestamp_:
										case EnumDataTypeStandard.xml_:
											break;
										default:
											// Not in UDT list
											if (type != EnumDataTypeStandard.sysname_ &&
												type != EnumDataTypeStandard.hierarchyid_ &&
												type != EnumDataTypeStandard.geography_ &&
												type != EnumDataTypeStandard.geometry_)
												list.Add(type);
											break;
									}
									break;
								}
						}
					}
					_udtStandardTypes = list;
				}
				return _udtStandardTypes;
			}
		}
	}
}
