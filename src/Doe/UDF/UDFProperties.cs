/*
 * Holds the editable state of a SQL Server user-defined function for a property grid and turns
 * that state into CREATE, ALTER or DROP script. The Trl-based constructor reads the function's
 * properties, parameters, check constraints, return columns and indexes from the server, then
 * stores a clone in `old` as the baseline. After that, IsChanged and IsTypeChanged compare the
 * current values against `old` to decide what GetScript emits. CalculateVisible and
 * CalculateEditable show, hide and lock grid rows according to server version, platform and the
 * kind of return value. LoadingIndicator stays true while a constructor runs, and the execute-as
 * editor returns an empty value during that time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Parameters;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Common.Key;
using Quest.Toad.SqlServer.Doe.Common.CheckConstraints;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Doe.Common.QP5Parser;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Common;
using System.Collections.Specialized;
using System.Linq;
using Torritix.Common.Attributes;
using BoolConverter = Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter;


namespace Quest.Toad.SqlServer.Doe.UDF
{
	/// <summary>
	/// Sealed property container for one function. Most return-value properties forward to the
	/// UDFReturnValue in `returnValue`, so that object must exist before any of them is read.
	/// </summary>
	public sealed class UDFProperties : BaseSqlObjectProperties, IToadObjectTyped, ICloneable
	{
		/// <summary>
		/// These constants name properties of this class for SetVisible and SetEditable. Each value
		/// must match its property name exactly, or the visibility and edit rules silently apply to
		/// nothing.
		/// </summary>
		public const string CheckConstraints_PropertyName = "CheckConstraints";
		public const string CheckConstraintsReadonly_PropertyName = "CheckConstraintsReadonly";
		public const string Keys_PropertyName = "Keys";
		public const string KeysReadonly_PropertyName = "KeysReadonly";
		public const string Length_PropertyName = "Length";
		public const string Precision_PropertyName = "Precision";
		public const string Scale_PropertyName = "Scale";
		public const string OnNullCall_PropertyName = "OnNullCall";
		public const string ExecuteAsUserEditorData_PropertyName = "ExecuteAsUserEditorData";
		public const string ColumnProperties_PropertyName = "ColumnProperties";
		public const string ColumnPropertiesReadonly_PropertyName = "ColumnPropertiesReadonly";
		public const string TableName_PropertyName = "TableName";
		public const string IsEncrypted_PropertyName = "IsEncrypted";
		public const string DataType_PropertyName = "DataType";
		public const string SchemaBinding_PropertyName = "SchemaBinding";

		#region private fields

		/// <summary>
		/// Used to build data types, load user lists and read the server version in
		/// CalculateVisible and GetScript.
		/// </summary>
		private IConnection connection;
		/// <summary>
		/// Picks the branch in GetScript. It is Create after the connection constructor and the
		/// caller's value after the Trl constructor.
		/// </summary>
		private EnumActionType actionType;
		/// <summary>
		/// Baseline snapshot taken at the end of the Trl constructor. It stays null for the
		/// connection constructor and for clones, so the Is*Changed helpers return true when there
		/// is no baseline.
		/// </summary>
		private UDFProperties old;
		/// <summary>
		/// True means the execute-as target is `_executeAsUserEnum`. False means it is the
		/// principal in `_executeAsUserUserName`.
		/// </summary>
		private bool _executeAsUserSpecial = true;
		private string _executeAsUserUserName = "";
		private EnumExecuteAsType _executeAsUserEnum;

		/// <summary>
		/// Parsed copy of the loaded definition. This instance owns it: AssignFrom clones it and
		/// Dispose releases it. Body and GetScriptCreateOrAlter slice text out of it.
		/// </summary>
		private QP5ParserDocument _qp5ParserDocument;
		/// <summary>
		/// Lazily filled body text. Once it is set, the Body getter returns it without looking at
		/// IsEncrypted or the parser document again.
		/// </summary>
		private string _sBody;
		private bool isResourceGovernorFunction;
		private bool _bIsEncrypted;
		private bool _bSchemaBinding;


		#endregion

		[Browsable(false)]
		public bool IsResourceGovernorFunction
		{
			get
			{
				return isResourceGovernorFunction;
			}
			// Setting true replaces the return type with a sysname data type whose database
			// delegate always yields "master", and forces SchemaBinding on. Setting false leaves
			// both as they are. CalculateEditable then locks these two rows, and GetScript wraps
			// the output in classifier detach and reattach statements.
			set
			{
				this.isResourceGovernorFunction = value;
				// Set a specific data type back in the data type external represeentation in the general area
				if (value)
				{
					const EnumStandardTypeListType availableTypes = EnumStandardTypeListType.Function | EnumStandardTypeListType.ReturnedValue;
					this.DataType = new DataTypeClass2(
                        connection,
						 delegate { return "master"; },
						DataTypeClass2.GetAllowedStandardTypes(connection, availableTypes),
                        true,
                        EnumDataTypeStandard.sysname_);

					this.SchemaBinding = true;
				}
			}
		}

		/// <summary>
		/// Starts true so that any property read during field initialisation already sees the
		/// loading state. Both constructors set it true at entry and false at exit.
		/// </summary>
		private bool _loading = true;

		[Browsable(false)]
		public bool LoadingIndicator
		{
			get
			{
				return _loading;
			}
			set
			{
				_loading = value;
			}
		}

		/// <summary>
		/// Changes three things: whether Body defaults to the encrypted placeholder, whether
		/// ENCRYPTION is added to the WITH clause, and whether IsNonStubScript may report a stub.
		/// </summary>
		[GlobalizedCategory("Options"),
		GlobalizedName("Encryption"),
		PropertyOrder(10)]
		[TypeConverter(typeof(BoolConverter))]
		[Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		[Browsable(true)]
		public bool IsEncrypted
		{
			get { return this._bIsEncrypted; }
			set
			{
				this._bIsEncrypted = value;
			}
		}

		[GlobalizedCategory("Options"),
		GlobalizedName("Schema bound"),
		PropertyOrder(15)]
		[TypeConverter(typeof(BoolConverter))]
		[Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		[Browsable(true)]
		public bool SchemaBinding
		{
			get { return this._bSchemaBinding; }
			set
			{
				this._bSchemaBinding = value;
			}
		}

		/*------------------------------------ Options ------------------------------------------- */
		private bool ansiNulls = true;
		/// <summary>
		/// Together with QuotedIdentifier, feeds GetAnsiNullsQuotedIdentifierScript. It also counts
		/// as a change in IsChanged.
		/// </summary>
		[GlobalizedCategory("Options"),
		GlobalizedName("SET ANSI_NULLS ON"),
		PropertyOrder(40)]
		[TypeConverter(typeof(BoolConverter))]
		[Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		[Browsable(true)]
		public bool AnsiNulls
		{
			get { return this.ansiNulls; }
			set
			{
				this.ansiNulls = value;
			}
		}


		private bool quotedIdentifiers = true;
		[GlobalizedCategory("Options"),
		GlobalizedName("SET QUOTED_IDENTIFIER ON"),
		PropertyOrder(45)]
		[TypeConverter(typeof(BoolConverter))]
		[Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		[Browsable(true)]
		public bool QuotedIdentifier
		{
			get { return this.quotedIdentifiers; }
			set
			{
				this.quotedIdentifiers = value;
			}
		}


		private string dbname;
		[Browsable(false)]
		public string DatabaseName
		{
			get
			{
				return this.dbname;
			}
			// Raises OnPropertiesUpdated only when the value really changes. The Trl constructor
			// assigns it while LoadingIndicator is still true.
			set
			{
				if (this.dbname != value)
				{
					this.dbname = value;
					OnPropertiesUpdated(this, null);
				}
			}
		}

        /// <summary>
        /// Passed as a delegate to the parameters collection and the data types, so they read the
        /// current database name each time they need it instead of a copy taken at construction.
        /// </summary>
        public string GetDatabaseName()
        {
            return DatabaseName;
        }

		private string _sOwner;
		[Browsable(false)]
		public string Owner
		{
			get
			{
				return _sOwner;
			}
			set
			{
				_sOwner = value;
			}
		}

		private string _sName;
		[Browsable(false)]
		public string Name
		{
			get
			{
				return _sName;
			}
			set
			{
				_sName = value;
			}
		}

		/// <summary>
		/// Created by both constructors before anything reads DataType, Length, Precision, Scale,
		/// TableName or the collections.
		/// </summary>
		private UDFReturnValue returnValue;
		private ParametersCollectionOld parameters;
		#region Parameters
		[GlobalizedCategory(" General"),
		GlobalizedName("Parameters"),
		PropertyOrder(10)]
		[TypeConverter(typeof(ParametersCollectionConverterOld))]
		[Editor(typeof(ParametersCollectionEditor), typeof(UITypeEditor))]
		[Browsable(true)]
		public ParametersCollectionOld Parameters
		{
			// Get-only, yet not fixed: the Trl constructor replaces the backing collection with
			// the one returned by UDFSqlObject.LoadParameters.
			get
			{
				return this.parameters;
			}
		}
		#endregion

		#region Body
		[Browsable(false)]
		[Script]
		public string Body
		{
			// Computed on first read and cached. Encrypted functions get the placeholder string.
			// With no parser document the body is empty. Otherwise the parser's body offsets are
			// used, with Width as the start and Height as the end: Width 40 and Height 120 give
			// Substring(40, 80).
			get
			{
				if (this._sBody == null)
				{
					if (this.IsEncrypted)
					{
						this._sBody = DoeUtils.EncryptedTextString;
					}
					else
					{
						if (this._qp5ParserDocument == null)
						{
							this._sBody = string.Empty;
						}
						else
						{
							Size bodyRange = QP5Parser.GetSQLObjectBodyOffsets(this._qp5ParserDocument, ToadObjectType.UDF);
							this._sBody = this._qp5ParserDocument.Script.Substring(bodyRange.Width, bodyRange.Height - bodyRange.Width);
						}
					}
				}
				return this._sBody;
			}
			// Assigning here overrides the lazy computation. IsChanged then compares this text
			// against old.Body.
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				this._sBody = value;
			}
		}
		#endregion


		#region ReturnValue
		[Browsable(false)]
		public UDFReturnValue ReturnValue
		{
			get
			{
				return this.returnValue;
			}
			private set
			{
				this.returnValue = value;
			}
		}

		/// <summary>
		/// Defaults to CALLED_ON_NULL_INPUT. GetScriptCreateOrAlter writes a clause only for
		/// RETURNS_NULL_ON_NULL_INPUT on a non-table-valued function.
		/// </summary>
		private EnumOnNullCall onNullCall = EnumOnNullCall.CALLED_ON_NULL_INPUT;
		[GlobalizedCategory("Options"),
		GlobalizedName("Null on null input"),
		PropertyOrder(60)]
		[Browsable(true)]
		public EnumOnNullCall OnNullCall
		{
			get
			{
				return this.onNullCall;
			}
			set
			{
				this.onNullCall = value;
			}
		}


		[Browsable(false)]
		public bool NotCallerIndicator
		{
			get { return !ExecuteAsUserSpecial || ExecuteAsUserSpecial; }
		}

		[GlobalizedCategory("Options"),
		GlobalizedName("User"),
		PropertyOrder(70)]
		[Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
		public EditorData ExecuteAsUserEditorData
		{
			// Builds the dropdown shown in the grid: every EnumExecuteAsType value first, then
			// each database user name. The entry matching the stored state is the selected one. If
			// nothing matches, the getter resets the stored state to Caller, which raises
			// OnPropertiesUpdated, so reading this property can change the object.
			get
			{
				EditorData edata = new EditorData();

                // LoadingIndicator will be true in order to prevent entity-copying, 
                //    among other things.
                if (LoadingIndicator)
                {
                    return edata;
                }

				edata.ObjectValue = null;
				//  BELOW: Even with our edata.ObjectValue being "Owner" for a Table-Valued Function, 
				//         we still return the edata with the structure intact to trigger
				//         a refresh in order to reflect the correct edit states.
				//-----------------------------------------------------------------------
				edata.ValuesList = new System.Collections.ArrayList();

				// An enum entry is selected only while ExecuteAsUserSpecial is true and its value
				// equals ExecuteAsUserEnum.
				foreach (EnumExecuteAsType ntType in Enum.GetValues(typeof(EnumExecuteAsType)))
				{
					EditorData ntEData = new EditorData();
					ntEData.ToStringValue = DoeUtils.GetGlobalizedName(ntType);
					ntEData.ObjectValue = ntType;
					edata.ValuesList.Add(ntEData);
					if (this.ExecuteAsUserSpecial && ntType == this.ExecuteAsUserEnum)
					{
						edata.ObjectValue = ntEData;
					}
				}

				// A null list adds no user entries. A stored user name then matches nothing and
				// falls back to Caller below.
				List<string> userList = Quest.Toad.SqlServer.Trl.Users.UserListTrl.GetUserNameList(this.connection, GetDatabaseName());
				if (userList != null)
				{
					foreach (string userName in userList)
					{
						EditorData userEData = new EditorData();
						userEData.ToStringValue = userName;
						userEData.ObjectValue = userName;
						edata.ValuesList.Add(userEData);
						// A user entry is selected only when not in special mode and its name
						// equals ExecuteAsUserUserName exactly, case included.
						if (!this.ExecuteAsUserSpecial)
						{
							if (userName == this.ExecuteAsUserUserName)
							{
								edata.ObjectValue = userEData;
							}
						}
					}
				}

				// ExecuteAsUserSpecial is set true just before the branch, so the default entry
				// built here is always the Caller enum entry.
				if ( edata.ObjectValue == null)
				{
                    ExecuteAsUserSpecial = true;
                    ExecuteAsUserEnum = EnumExecuteAsType.Caller;
					EditorData defaultEData = new EditorData();
					if (ExecuteAsUserSpecial)
					{
						defaultEData.ObjectValue = ExecuteAsUserEnum;
						defaultEData.ToStringValue = DoeUtils.GetGlobalizedName(ExecuteAsUserEnum);
					}
					else
					{
						defaultEData.ObjectValue = ExecuteAsUserUserName;
						defaultEData.ToStringValue = ExecuteAsUserUserName;
					}
					edata.ObjectValue = defaultEData;
				}

                // In the event the user chooses one of the standard item (CALLER, OWNER, etc.), 
                // just save it as a simple string.
				if (ExecuteAsUserSpecial)
				{
					edata.ToStringValue = DoeUtils.GetGlobalizedName(ExecuteAsUserEnum);
				}
				else
				{
					edata.ToStringValue = ExecuteAsUserUserName;
				}

				return edata;
			}
			// Accepts either the outer EditorData, whose ObjectValue holds the chosen entry, or
			// the entry itself. An enum payload switches to special mode. Anything else is stored
			// as a user name through ToString on the entry.
			set
			{
				EditorData userValuedEdata = value.ObjectValue as EditorData;
				if (userValuedEdata == null)
				{
					userValuedEdata = value;
				}
				if (userValuedEdata.ObjectValue is EnumExecuteAsType)
				{
					ExecuteAsUserSpecial = true;
					ExecuteAsUserEnum = (EnumExecuteAsType)userValuedEdata.ObjectValue;
				}
				else
				{
					ExecuteAsUserSpecial = false;
					ExecuteAsUserUserName = userValuedEdata.ToString();
				}
			}
		}

		/// <summary>
		/// Like the other two execute-as properties, it notifies only on a real change. AssignFrom
		/// writes their fields directly, so copying state raises no events.
		/// </summary>
		[Browsable(false)]
		public EnumExecuteAsType ExecuteAsUserEnum
		{
			get
			{
				return this._executeAsUserEnum;
			}
			set
			{
				if (value != this._executeAsUserEnum)
				{
					this._executeAsUserEnum = value;
					OnPropertiesUpdated(this, null);
				}
			}
		}
		[Browsable(false)]
		public bool ExecuteAsUserSpecial
		{
			get
			{
				return this._executeAsUserSpecial;
			}
			set
			{
				if (value != this._executeAsUserSpecial)
				{
					this._executeAsUserSpecial = value;
					OnPropertiesUpdated(this, null);
				}
			}
		}

		[Browsable(false)]
		public string ExecuteAsUserUserName
		{
			get
			{
				return this._executeAsUserUserName;
			}
			set
			{
				if (value != this._executeAsUserUserName)
				{
					this._executeAsUserUserName = value;
					OnPropertiesUpdated(this, null);
				}
			}
		}

        /// <summary>
        /// DataTypeClass2.Equals is used instead of reference comparison, so assigning an equal
        /// type raises no update.
        /// </summary>
        [GlobalizedCategory(" Return value"),
        GlobalizedName("Data type"),
        PropertyOrder(40)]
        [Editor(typeof(DataTypeEditor), typeof(UITypeEditor))]
        public DataTypeClass2 DataType
        {
            get
            {
                return this.ReturnValue.DataType;
            }
            set
            {
                if (!DataTypeClass2.Equals(this.ReturnValue.DataType, value))
                {
                    this.ReturnValue.DataType = value;
                    OnPropertiesUpdated(this, null);
                }
            }
        }


		/// <summary>
		/// Shown and editable only when the current data type allows a length. CalculateVisible and
		/// CalculateEditable apply the same rule to Precision and Scale.
		/// </summary>
		[GlobalizedCategory(" Return value"),
		GlobalizedName("Length"),
		PropertyOrder(50)]
		[TypeConverter(typeof(Int32SmartConverter))]
		public int Length
		{
			get
			{
				return this.ReturnValue.Length;
			}
			set
			{
				if (this.ReturnValue.Length != value)
				{
					this.ReturnValue.Length = value;
					OnPropertiesUpdated(this, null);
				}
			}
		}

		[GlobalizedCategory(" Return value"),
		GlobalizedName("Precision"),
		PropertyOrder(60)]
		[TypeConverter(typeof(Int32SmartConverter))]
		public int Precision
		{
			get
			{
				return this.ReturnValue.Precision;
			}
			set
			{
				if (this.ReturnValue.Precision != value)
				{
					this.ReturnValue.Precision = value;
					OnPropertiesUpdated(this, null);
				}
			}
		}

		/// <summary>
		/// Unlike Length and Precision, it raises OnPropertiesUpdated on every assignment, whether
		/// or not the value changed.
		/// </summary>
		[GlobalizedCategory(" Return value"),
		GlobalizedName("Scale"),
		PropertyOrder(70)]
		[TypeConverter(typeof(Int32SmartConverter))]
		public int Scale
		{
			get
			{
				return this.ReturnValue.Scale;
			}
			set
			{
				if (this.ReturnValue.Scale != value)
				{
					this.ReturnValue.Scale = value;
				}
				OnPropertiesUpdated(this, null);
			}
		}

        /// <summary>
        /// A SQL2000 Table-Valued UDF related property
        /// </summary>
        [GlobalizedCategory(" Return value"),
        GlobalizedName("Table Name"),
        PropertyOrder(80),
        Browsable(true)]
		public string TableName
		{
			get
			{
				return this.ReturnValue.TableName;
			}
			set
			{
				if (this.ReturnValue.TableName != value)
				{
					this.ReturnValue.TableName = value;
					OnPropertiesUpdated(this, null);
				}
			}
		}

		/// <summary>
		/// A String-representation only VALUE for Inline Table-Valued UDFs
		/// </summary>
        [GlobalizedName("Columns"),
        GlobalizedCategory(" Return value"),
        PropertyOrder(90),
        Browsable(true)]
		public string ColumnPropertiesReadonly
		{
			get
			{
				string s = ColumnPropertiesCollectionConverter.ConvertToString(this.ReturnValue.ColumnProperties);
				return s;
			}
		}

		[GlobalizedCategory(" Return value"),
		GlobalizedName("Columns"),
		PropertyOrder(90)]
		[TypeConverter(typeof(ColumnPropertiesCollectionConverter))]
		[Editor(typeof(ColumnPropertiesCollectionEditor), typeof(UITypeEditor))]
		[Browsable(true)]
		public ColumnPropertiesCollection ColumnProperties
		{
			get
			{
				return this.ReturnValue.ColumnProperties;
			}
		}


		/// <summary>
		/// A String-representation ONLY VALUE for the Constraints collection in an Inline Table-Valued UDF
		/// </summary>
		[GlobalizedCategory(" Return value"),
		GlobalizedName("Check Constraints"),
		PropertyOrder(100),
		Browsable(true)]
		public string CheckConstraintsReadonly
		{
			get
			{
				string s = CheckConstraintValueConverter.ConvertToString(this.ReturnValue.CheckConstraints);
				return s;
			}
		}

		// A standard Collection for the Constraints Collections of SQL2000 M-S Table-Valued UDFs
		[GlobalizedCategory(" Return value"),
		GlobalizedName("Check Constraints"),
		PropertyOrder(100)]
		[TypeConverter(typeof(CheckConstraintValueConverter))]
		[Editor(typeof(CheckConstraintCollectionEditor), typeof(UITypeEditor))]
		[Browsable(true)]
		public List<Quest.Toad.SqlServer.Doe.Common.CheckConstraints.CheckConstraint> CheckConstraints
		{
			get
			{
				return this.ReturnValue.CheckConstraints;
			}
		}

		/// <summary>
		/// A String-representation ONLY VALUE for the Keys and Indexes in an Inline Table-Valued UDF
		/// </summary>
		[GlobalizedCategory(" Return value"),
		GlobalizedName("Index/Keys"),
		PropertyOrder(110),
		Browsable(true)]
		public string KeysReadonly
		{
			get
			{
				return KeyPropertiesCollectionConverter.ConvertToString(this.ReturnValue.Keys);
			}
		}

		// A standard Collection for the Keys/indexes of SQL M-S Table-Valued UDFs
		[GlobalizedCategory(" Return value"),
		GlobalizedName("Index/Keys"),
		PropertyOrder(110),
		Browsable(true)]
		[TypeConverter(typeof(KeyPropertiesCollectionConverter))]
		[Editor(typeof(KeyPropertiesCollectionEditor), typeof(UITypeEditor))]
		public Common.Key.KeyPropertiesCollection Keys
		{
			get
			{
				return this.ReturnValue.Keys;
			}
		}

		#endregion

		[Browsable(false)]
		public ToadObjectType ObjectType
		{
			get
			{
				return ToadObjectType.UDF;
			}
		}
		#region ICloneable Members
		/// <summary>
		/// Builds a fresh instance through the connection constructor and copies state into it with
		/// AssignFrom. The clone keeps actionType Create and a null `old`, which is how the Trl
		/// constructor's baseline is made.
		/// </summary>
		public object Clone()
		{
			UDFProperties up = new UDFProperties(connection);
			up.AssignFrom(this);
			return up;
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Releases the owned parser document only when disposing from managed code. The field is
		/// nulled so that Body later falls back to empty text instead of using a disposed document.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_qp5ParserDocument != null)
				{
					_qp5ParserDocument.Dispose();
					_qp5ParserDocument = null;
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// Copies this class's state once the base copy succeeds. A source that is not a
		/// UDFProperties makes the cast throw. Collections are appended to, not cleared, so a
		/// target that already holds parameters, constraints, columns or keys keeps them and gets
		/// the source's entries after them.
		/// </summary>
		public override bool AssignFrom(GlobalizedObject globalizedObject)
		{
			bool success = base.AssignFrom(globalizedObject);
			if (success)
			{
				UDFProperties up = (UDFProperties)globalizedObject;
				this.AnsiNulls = up.AnsiNulls;
				this.DatabaseName = up.DatabaseName;
				this.IsEncrypted = up.IsEncrypted;
				this.Name = up.Name;
				this.OnNullCall = up.OnNullCall;
				this.Owner = up.Owner;
				// The parser document is cloned so that source and copy can each be disposed on
				// their own.
				if (up._qp5ParserDocument != null)
				{
					this._qp5ParserDocument = (QP5ParserDocument)up._qp5ParserDocument.Clone();
				}
				this._sBody = up._sBody;
				foreach (ParameterPropertiesOld p in up.Parameters)
				{
					this.Parameters.Add((ParameterPropertiesOld)p.Clone());
				}
				this.QuotedIdentifier = up.QuotedIdentifier;
				foreach (Common.CheckConstraints.CheckConstraint s in up.ReturnValue.CheckConstraints)
				{
					this.ReturnValue.CheckConstraints.Add((Common.CheckConstraints.CheckConstraint)s.Clone());
				}
				foreach (Quest.Toad.SqlServer.Doe.Common.Columns.ColumnProperties2 column in up.ReturnValue.ColumnProperties)
				{
					this.ReturnValue.ColumnProperties.Add(new Quest.Toad.SqlServer.Doe.Common.Columns.ColumnProperties2(column));
				}
				foreach (Quest.Toad.SqlServer.Doe.Common.Key.KeyProperties key in up.ReturnValue.Keys)
				{
					this.ReturnValue.Keys.Add((Quest.Toad.SqlServer.Doe.Common.Key.KeyProperties)key.Clone());
				}

				// The data type is cloned, not shared. Editing the copy's type therefore leaves
				// the source, which may be the `old` baseline, unchanged.
				this.ReturnValue.DataType = up.ReturnValue.DataType.Clone() as DataTypeClass2;

				this.ReturnValue.TableName = up.ReturnValue.TableName;
				this.SchemaBinding = up.SchemaBinding;
				// Written straight into fields, so the setters' change notifications are skipped.
				this._executeAsUserSpecial = up._executeAsUserSpecial;
				this._executeAsUserUserName = up._executeAsUserUserName;
				this._executeAsUserEnum = up._executeAsUserEnum;
			}
			return success;
		}

		/// <summary>
		/// Servers with major version 8 or below hide OnNullCall and the execute-as row. Each
		/// table-valued kind shows one form of each collection: for an inline function
		/// ColumnPropertiesReadonly is visible and ColumnProperties hidden, and the reverse holds
		/// for a multi-statement one.
		/// </summary>
		protected override void CalculateVisible()
		{
			base.CalculateVisible();

			// OnNullCall and ExecuteAs are only available in SQL Server 2005 and above
			if (connection.Version.Major <= 8)
			{
				this.SetVisible(OnNullCall_PropertyName, false);
				this.SetVisible(ExecuteAsUserEditorData_PropertyName, false);
			}
			else
			{
				this.SetVisible(OnNullCall_PropertyName, true);
				this.SetVisible(ExecuteAsUserEditorData_PropertyName, true);
			}

			// Is only visible for Multistatment Table Valued types
			this.SetVisible(ColumnProperties_PropertyName, this.ReturnValue.IsMultistatementTableValued);

			// Readonly version of above. Is only visible for Inline Table Valued types
			this.SetVisible(ColumnPropertiesReadonly_PropertyName, this.ReturnValue.IsInlineTableValued);

			// Is only visible for M-S/Inline Table Valued types
			this.SetVisible(TableName_PropertyName, this.ReturnValue.IsTableValued);

			// Is only visible for Multistatment Table Valued types
			this.SetVisible(CheckConstraints_PropertyName, this.ReturnValue.IsMultistatementTableValued);

			// Readonly version of above. Is only visible for Inline Table Valued types
			this.SetVisible(CheckConstraintsReadonly_PropertyName, this.ReturnValue.IsInlineTableValued);

			// Is only visible for Multistatment Table Valued types
			this.SetVisible(Keys_PropertyName, this.ReturnValue.IsMultistatementTableValued);

			// Readonly version of above. Is only visible for Inline Table Valued types
			this.SetVisible(KeysReadonly_PropertyName, this.ReturnValue.IsInlineTableValued);

			// Length, Precision, Scale are only visible when the DataType dropdown indicates a valid data type
			// (i.e. Length does NOT appear when the DataTypeListItemStandard is a nCHAR, etc.
			this.SetVisible(Length_PropertyName, this.DataType != null && this.ReturnValue.DataType.AllowLength);
			// Precision and Scale follow the same rule as Length: they are hidden when there is no
			// data type or it does not allow that size part.
			this.SetVisible(Precision_PropertyName, this.DataType != null && this.ReturnValue.DataType.AllowPrecision);
			this.SetVisible(Scale_PropertyName, this.DataType != null && this.ReturnValue.DataType.AllowScale);

			// SSPlatforms is set in the connection constructor. The Trl constructor does not
			// assign it here, so its value then comes from elsewhere.
			bool bIsAzure = SSPlatforms.IsAzure;

            // Encrypt option is not visible if MSSQL Azure platform.
			SetVisible(IsEncrypted_PropertyName, !bIsAzure);
		}

		/// <summary>
		/// Runs after CalculateVisible's rules. Visibility and editability are decided separately,
		/// so a row can be visible yet locked.
		/// </summary>
		protected override void CalculateEditable()
		{
			base.CalculateEditable();
			// The ExecuteAs is only editable if the ReturnValue "is NOT Inline Table-Valued".
			this.SetEditable(ExecuteAsUserEditorData_PropertyName, !this.ReturnValue.IsInlineTableValued);

			// NullOnNull is only editable if the UDF is not Table-Valued. (Refer to the OnNullCall User property)
			this.SetEditable(OnNullCall_PropertyName, !this.ReturnValue.IsTableValued);

			// TableName is editable exactly when it is visible, that is, for table-valued returns.
			this.SetEditable(TableName_PropertyName, this.ReturnValue.IsTableValued);

			this.SetEditable(Length_PropertyName, this.ReturnValue.DataType != null && this.ReturnValue.DataType.AllowLength);
			this.SetEditable(Precision_PropertyName, this.ReturnValue.DataType != null && this.ReturnValue.DataType.AllowPrecision);
			this.SetEditable(Scale_PropertyName, this.ReturnValue.DataType != null && this.ReturnValue.DataType.AllowScale);

			// Should be not editable in case of SQL Server 2005 Resource Governor functions
			if (isResourceGovernorFunction)
			{
				// These locks match what the IsResourceGovernorFunction setter forces: a sysname
				// return type and schema binding.
				this.SetEditable(DataType_PropertyName, false);
				this.SetEditable(SchemaBinding_PropertyName, false);
			}
		}


		#region Constructors
		/// <summary>
		/// Starts a new function for a Create action with empty parameters, a default return type
		/// and no `old` baseline.
		/// </summary>
		public UDFProperties(IConnection connection)
		{
			this.LoadingIndicator = true;

			DefaultVisible = true;
			DefaultEditable = true;

			this.connection = connection;
            // Needed by CalculateVisible to hide the encryption row on Azure.
            SSPlatforms = new SSSqlPlatforms(this.connection);

			EnumStandardTypeListType availableTypes = EnumStandardTypeListType.Function | EnumStandardTypeListType.Parameter;
			// Parameters may use types allowed for function parameters. The return type below uses
			// types allowed for returned values.
			this.parameters = new ParametersCollectionOld(ToadObjectType.UDF, connection, availableTypes, GetDatabaseName);

			availableTypes = EnumStandardTypeListType.Function | EnumStandardTypeListType.ReturnedValue;
			// No standard type is passed here, unlike the resource governor and Trl paths, which
			// name sysname_, table_ or the loaded user type.
			DataTypeClass2 dataType = new DataTypeClass2(connection, GetDatabaseName, DataTypeClass2.GetAllowedStandardTypes(this.connection, availableTypes), true);

			this.ReturnValue = new UDFReturnValue(dataType, false);

			this.actionType = EnumActionType.Create;

			this.LoadingIndicator = false;
		}

		/// <summary>
		/// Loads an existing function. It reads identity from the parser first, then the return
		/// type, because the IsTableValued checks later in the constructor depend on it. Then come
		/// the options, parameters and, for table-valued functions, columns and indexes. The
		/// baseline snapshot is taken last, so it reflects everything loaded.
		/// </summary>
		public UDFProperties(Quest.Toad.SqlServer.Trl.Udfs.UdfTrl trl, EnumActionType actionType)
		{
            this.LoadingIndicator = true;

			this.Trl = trl;
			DefaultVisible = true;
			DefaultEditable = true;

			this.ScriptOptions = new Quest.Toad.SqlServer.Doe.Base.ScriptOptions();

			connection = trl.Connection;

			// Schema becomes DatabaseName, Extra[1] becomes Owner and DatabaseObject becomes Name.
			// The index column lookup further down reads the same three parser values.
			this.DatabaseName = trl.Parser.Schema;
			this.Owner = trl.Parser.Extra[1];
			this.Name = trl.Parser.DatabaseObject;
		
                // Build the returned value first...
            EnumStandardTypeListType availableTypes = EnumStandardTypeListType.Function | EnumStandardTypeListType.ReturnedValue;
            // Each sub-loader is addressed by appending a suffix such as "/PROPERTIES" or
            // "/PARAMS" to the parser's path string.
            Quest.Toad.SqlServer.Trl.Udfs.UdfPropertiesTrl udfTrl = new Quest.Toad.SqlServer.Trl.Udfs.UdfPropertiesTrl(trl.Parser.ToString() + "/PROPERTIES", trl.Connection);
            Quest.Toad.SqlServer.Trl.Udfs.UdfParametersTrl udfParamTrl = new Quest.Toad.SqlServer.Trl.Udfs.UdfParametersTrl(trl.Parser.ToString() + "/PARAMS", trl.Connection);
            ParameterData returnParam = udfParamTrl.ReturnParam;
            DataTypeClass2 dataType = null;
            // A table-valued function gets the table_ standard type with no sizes. Otherwise the
            // loaded user type and schema are used, and length, precision and scale are copied
            // from the return parameter.
            if (returnParam.IsTableValuedUDF)
            {
                dataType = new DataTypeClass2(connection, GetDatabaseName, DataTypeClass2.GetAllowedStandardTypes(connection, availableTypes), true, EnumDataTypeStandard.table_);
            }
            else
            {
                dataType = new DataTypeClass2(connection, GetDatabaseName, DataTypeClass2.GetAllowedStandardTypes(connection, availableTypes), true, returnParam.UserDataType, returnParam.UserDataTypeSchema);
                dataType.SetSizes(returnParam.Length, returnParam.Precision, returnParam.Scale);
            }

            this.ReturnValue = new UDFReturnValue(dataType, false);
		
            // Bind any constraints...
            Quest.Toad.SqlServer.Trl.Udfs.UdfCheckConstraintsTrl udfConstraintsTrl = new Quest.Toad.SqlServer.Trl.Udfs.UdfCheckConstraintsTrl(trl.Parser.ToString() + "/UDFCHECKCONSTRAINTS", trl.Connection);
            // Constraints are added before `old` is cloned, so the baseline holds copies of them.
            this.ReturnValue.CheckConstraints.AddRange(udfConstraintsTrl.CheckConstraints);

            // A null status from the server is treated as OFF.
            this.AnsiNulls      = udfTrl.AnsiNullsStatus.HasValue ? udfTrl.AnsiNullsStatus.Value : false;
            this.IsEncrypted    = udfTrl.IsEncrypted;
            // Execute-as is read only from major version 9 onward. GetExecuteContext returns the
            // enum and may rewrite the principal name through the ref argument. Only Caller and
            // Owner count as special, so every other result keeps the principal name as the
            // target.
            if (trl.Connection.Version.Major >= 9)
            {
				string tempString = udfTrl.ExecutionContextPrincipal;
				ExecuteAsUserEnum = DatabaseObjectsLoader.GetExecuteContext(udfTrl.ExecutionContext, ref tempString);
				ExecuteAsUserUserName = tempString;
				ExecuteAsUserSpecial = ExecuteAsUserEnum == EnumExecuteAsType.Caller || ExecuteAsUserEnum == EnumExecuteAsType.Owner;
			}
			this.QuotedIdentifier   = udfTrl.QuotedIdentifierStatus.HasValue ? udfTrl.QuotedIdentifierStatus.Value : false;
			// On major version 9 and above, NullOnNullInput true maps to enum value 0 and false to
			// 1. Older servers always get 1.
			this.OnNullCall         = (EnumOnNullCall)(trl.Connection.Version.Major > 8 ? (udfTrl.NullOnNullInput ? 0 : 1) : 1);
            this.SchemaBinding      = udfTrl.IsSchemaBound.HasValue ? udfTrl.IsSchemaBound.Value : false;
            // The document wraps the server definition. LoadParameters and the lazy Body getter
            // both read from it.
            this._qp5ParserDocument = new QP5ParserDocument { Script = udfTrl.Definition };
			this.parameters = UDFSqlObject.LoadParameters(udfParamTrl, false, this._qp5ParserDocument, this.GetDatabaseName);

            // Pull Extended properties for the Parameters
            if (!Quest.Toad.SqlServer.Common.Utils.IsAzure(connection))
            {
                // Parameter extended properties are skipped for Azure connections.
                Common.Parameters.ParametersCollectionOld.LoadExtendedProperties(actionType, this.Parameters, ExtendedPropsObjectInfo.GetFunctionParameterInfo, connection, DatabaseName, Owner, Name, true);
            }

            // Pull Columns if we are table-valued...
            if (this.ReturnValue.IsTableValued)
            {
                // Loads the declared return-table columns and the table name for the function.
                Quest.Toad.SqlServer.Trl.Udfs.UdfTableParameterColumnsTrl paramTrl = Quest.Toad.SqlServer.Trl.Udfs.UdfTableParameterColumnsTrl.GetTrl(trl.Connection, DatabaseName, Owner, Name);
                
                // Column data types may also use types allowed for table columns, in addition to
                // those for returned values.
                availableTypes = EnumStandardTypeListType.Function | EnumStandardTypeListType.ReturnedValue | EnumStandardTypeListType.Column;

                IEnumerable<EnumDataTypeStandard> listTypes = DataTypeClass2.GetAllowedStandardTypes(connection, availableTypes);

                foreach (Quest.Toad.SqlServer.Trl.Udfs.ParamColumn paramColumn in paramTrl.ParamColumns)
                {
                    // Each column gets its own data type instance, built with the Alter action and
                    // then filled from the loaded column.
                    DataTypeClass2 columnDataType = new DataTypeClass2(connection, GetDatabaseName, listTypes, true);
                    Common.Columns.ColumnProperties2 columnProperties = new Common.Columns.ColumnProperties2(connection, GetDatabaseName, listTypes, true, EnumActionType.Alter, columnDataType);
					columnProperties.AssignFrom(paramColumn, false);
                    this.ReturnValue.ColumnProperties.Add(columnProperties);
                }

                this.ReturnValue.TableName = paramTrl.TableName;

                // Extended Props for the columns
                if (!Quest.Toad.SqlServer.Common.Utils.IsAzure(connection))
                {
                    Common.Columns.ColumnPropertiesCollection.LoadExtendedProperties(actionType, this.ReturnValue.ColumnProperties, ExtendedPropsObjectInfo.GetFunctionColumnInfo, connection, DatabaseName, Owner, Name, true);
                }

                // Finally, get any Indexes we have...!
                Quest.Toad.SqlServer.Trl.Indexes.IndexesListTrl indexesTrl = new Toad.SqlServer.Trl.Indexes.IndexesListTrl(trl.Parser.ToString() + "/UDFINDEXLIST", "TF", trl.Connection);
                // Each index becomes a KeyProperties whose options know the server major version
                // before the validator is switched on.
                foreach (Quest.Toad.SqlServer.Doe.Common.Key.KeyIndexProperties indexData in indexesTrl.Indexes())
                {
                    // This allows the IndexOptions property page to be sensitive to the "Smart" enumstring tables.
                    indexData.IndexOptions.MajorVersion = this.connection.Version.Major;

                    Quest.Toad.SqlServer.Doe.Common.Key.KeyProperties keyProps = new Toad.SqlServer.Doe.Common.Key.KeyProperties(this.ReturnValue.ColumnProperties, indexData.Name, indexData.IndexOptions);
                    keyProps.IndexType = indexData.IndexType;
                    keyProps.Type = indexData.KeyType;
                    indexData.IndexOptions.ActivatePropertiesValidator();

                    // Pull the columns for the key (if any)...
                    Quest.Toad.SqlServer.Trl.Indexes.IndexColumnsInfoTrl indexColumnTrl = Quest.Toad.SqlServer.Trl.Indexes.IndexColumnsInfoTrl.GetTrl(trl.Connection,
                        trl.Parser.Schema, trl.Parser.Extra[1], trl.Parser.DatabaseObject, indexData.Name);

                    // Index columns are matched to loaded return columns by exact name. The first
                    // match wins, and a name with no matching column is skipped.
                    foreach (Quest.Toad.SqlServer.Doe.Indexes.IndexColumnProperties iColProp in indexColumnTrl.IndexColumnsList)
                    {
                        foreach(Quest.Toad.SqlServer.Doe.Common.Columns.ColumnProperties2 cp in this.ReturnValue.ColumnProperties)
                        {
                            if (iColProp.ColumnName == cp.ColumnName)
                            {
                                Quest.Toad.SqlServer.Doe.Common.Key.KeyColumn keyCol = new Quest.Toad.SqlServer.Doe.Common.Key.KeyColumn(cp, iColProp.ColumnSortDirection);
                                keyProps.KeyColumns.Add(keyCol);
                                break;
                            }
                        }
                    }

                    this.ReturnValue.Keys.Add(keyProps);
                }
            }

            // Assigned only after loading, so the Create action from field initialisation does not
            // remain.
            this.actionType = actionType;
			// The snapshot is taken while LoadingIndicator is still true.
			this.old = (UDFProperties)this.Clone();
                
            this.LoadingIndicator = false;
        }


		#endregion


		/// <summary>
		/// Appends one CREATE or ALTER statement and a GO to sbScript. With Create and an existence
		/// check, the statement is built separately and wrapped as a script string after the exec
		/// opener. Either the original definition is reused, when the body is not a stub and bit 0
		/// of ScriptFormatType is set, or the text is generated from properties.
		/// </summary>
		private void GetScriptCreateOrAlter( StringBuilder sbScript, bool Create )
		{
			ScriptOptions scriptOptions = this.ScriptOptions;
			bool isChildScript = false;

			if (Create && scriptOptions.CheckForExistenceEnabled)
			{
				isChildScript = true;
				ScriptUtils.GetScriptIfNotExistsObject_ExecSqlOpen(sbScript, scriptOptions, this.Trl);
				sbScript.Append(ConstStrings.SqlDelimiter_Blank);
			}

			StringBuilder script = null;
			// If body script is encrypted, need to use some bogus T-SQL script.
			BitVector32 bv = new BitVector32((int)scriptOptions.ScriptFormatType);
			// False only for an unchanged encrypted body under CreateLike or an Alter with
			// AlterBodyScript set. The original-definition path is then ruled out.
			bool isNonStubScript = IsNonStubScript(this, scriptOptions);
			// If needed to alter not encrypted part of body, use original external definition.
			if (isNonStubScript &&
				(bv[1]))
			{
				// This path reads _qp5ParserDocument.Script, which only exists on instances loaded
				// through the Trl constructor or copied from one.
				script = new StringBuilder(this._qp5ParserDocument.Script.Length);
				ScriptUtils.GetScriptObjectOriginal(new DBObjectIDStruct(this.Name, this.Owner, this.DatabaseName, ToadObjectType.UDF), this._qp5ParserDocument, script, scriptOptions);
			}
			else
			{
				int commandStartOffset;
				script = new StringBuilder(sbScript.Capacity);
				commandStartOffset = 0;
				// If needed to alter not encrypted part of body, but use original external definition -- use any comments before object creatiion operator.
				if (isNonStubScript &&
					this._qp5ParserDocument != null &&
					!string.IsNullOrEmpty(this._qp5ParserDocument.Script))
				{
					// Text before the command start is kept. For example, an offset of 25 copies
					// the first 25 characters, such as leading comments, ahead of CREATE or ALTER.
					commandStartOffset = QP5Parser.GetSQLCommandStartOffset(this._qp5ParserDocument);
					if (commandStartOffset > 0)
						script.Append(this._qp5ParserDocument.Script.Substring(0, commandStartOffset));
				}

				script.Append(Create ? ConstStrings.SqlKeyWord_CREATE : ConstStrings.SqlKeyWord_ALTER).Append(ConstStrings.SqlDelimiter_Blank);

				// The name is schema-qualified only when an owner exists and SchemaQualifyEnabled
				// is on, for example [dbo].[f] rather than [f].
				string fileName = (string.IsNullOrEmpty(this.Owner) || (!scriptOptions.SchemaQualifyEnabled)) ?
					DoeUtils.EncloseInSquareBrackets(this.Name) :
					DoeUtils.EncloseInSquareBrackets(this.Owner, this.Name);

				script.Append(ConstStrings.SqlKeyWord_FUNCTION).Append(ConstStrings.SqlDelimiter_Blank).Append(fileName);
				// With parameters the list starts on a new line after the name. Without any, a
				// blank separates the name from "()".
				if (this.Parameters.Count > 0)
					script.AppendLine();
				else
					script.Append(ConstStrings.SqlDelimiter_Blank);
				script.Append(ConstStrings.SqlDelimiter_RoundOpen);
				script.Append(ParametersCollectionOld.ConvertToString(this.Parameters));
				script.AppendLine(ConstStrings.SqlDelimiter_RoundClose);

				// No need to change delimiter for return type. It can not contain it.
				this.ReturnValue.GetScript(script, scriptOptions).AppendLine();
                // Despite its name, this builder collects WITH options, not function parameters.
                // Each option after the first is preceded by a comma and a blank, so SchemaBinding
                // plus encryption gives the SCHEMABINDING and ENCRYPTION keywords joined by ", ".
                StringBuilder parameters = new StringBuilder(UDFProperties.InitialScriptLength);

                if (this.SchemaBinding)
                {
                    parameters.Append(ConstStrings.SqlKeyWord_SCHEMABINDING);
                }
                if (this._bIsEncrypted)
                {
                    if (parameters.Length > 0)
                    {
                        parameters.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
                    }
                    parameters.Append(ConstStrings.SqlKeyWord_ENCRYPTION);
                }
                // The null-input clause applies only to non-table-valued functions and only when
                // RETURNS_NULL_ON_NULL_INPUT is chosen.
                if (!this.ReturnValue.IsTableValued && OnNullCall == EnumOnNullCall.RETURNS_NULL_ON_NULL_INPUT)
                {
                    if (parameters.Length > 0)
                    {
                        parameters.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
                    }
                    parameters.Append(AttributeUtils.GetScriptString(OnNullCall));
                }
                // Checks the target version from the script options, not the connection, and skips
                // inline table-valued functions. A user name is passed only when the target is not
                // a special enum value.
                if (scriptOptions.Versions.ServerVersion.Major >= 9 && !this.ReturnValue.IsInlineTableValued)
                {
                    if (parameters.Length > 0)
                    {
                        parameters.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
                    }
                    ScriptUtils.GetScriptExecAs(parameters, scriptOptions, connection.Version, ExecuteAsUserEnum, ExecuteAsUserSpecial ? null : ExecuteAsUserUserName);
                }

                // WITH is written only when at least one option was collected.
                if (parameters.Length > 0)
                {
                    script.Append(ConstStrings.SqlKeyWord_WITH).Append(ConstStrings.SqlDelimiter_Blank).AppendLine(parameters.ToString());
                }

                // Inline table-valued functions get a bare body after AS. The other kinds get the
                // body inside BEGIN and END.
                script.AppendLine(ConstStrings.SqlKeyWord_AS);
                if (!ReturnValue.IsInlineTableValued)
                    script.AppendLine(ConstStrings.SqlKeyWord_BEGIN);
                script.Append(Body);

                if (!ReturnValue.IsInlineTableValued)
                    script.AppendLine().Append(ConstStrings.SqlKeyWord_END);
            }

			// A wrapped statement also gets the configured statement terminator before the GO.
			if (isChildScript)
			{
				sbScript.Append(DoeUtils.EncloseInScriptString(script.ToString()));
				ScriptUtils.AppendSemicolumn(sbScript, scriptOptions);
			}
			else
			{
				sbScript.Append(script.ToString());
			}

			ScriptUtils.AppendGo(sbScript, scriptOptions);
		}

		/// <summary>
		/// Names come from the baseline rather than current values, so the DROP targets the object
		/// as it was loaded even after a rename. It needs `old` set, which holds on the Alter path
		/// that calls it.
		/// </summary>
		private string GetScriptDrop() 
		{
			// The object is named with old.Owner and old.Name;
			// without an owner it uses old.Name alone.
			string name = DoeUtils.EncloseInSquareBrackets(string.IsNullOrEmpty(old.Owner) ? 
					new string[] {old.Name} : new string[] {old.Owner, old.Name});
			StringBuilder script = new StringBuilder();
			script.AppendFormat("DROP FUNCTION {0};", name);
			script.AppendLine();
			ScriptUtils.AppendGoCommand(script, this.ScriptOptions);
			return script.ToString(); 
		}
		
		/// <summary>
		/// Main entry point. When sbScript is given, the script is appended to it and null is
		/// returned. Otherwise the script string is returned. A non-null scriptOptions replaces the
		/// stored ScriptOptions, so GetScriptCreateOrAlter, which reads the stored options, uses
		/// the same ones.
		/// </summary>
		internal string GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
		{
			StringBuilder result = (sbScript != null) ? sbScript : new StringBuilder(InitialScriptLength);

			#region for Dependencies popup to provide proper script
			if (scriptOptions == null)
			{
				scriptOptions = ScriptOptions;
			}
			else
			{
				ScriptOptions = scriptOptions;
			}
			#endregion

			// False only for an encrypted stub body. The output is then kept only as commented
			// text under the encrypted-object header.
			bool outputAlterScript = scriptOptions.AlterBodyScript || IsNonStubScript(this, scriptOptions);
			// An empty owner is passed to extended-property calls as the NULL keyword instead of
			// an empty name.
			string ownerName = string.IsNullOrEmpty(this.Owner) ? ConstStrings.SqlKeyWord_NULL : this.Owner;
			ExtendedPropsObjectInfo objectInfo = null;

			#region create/alter function
			// Kept separate from `result` so the emptiness check below ignores the USE and SET
			// lines added later.
			StringBuilder maincode = new StringBuilder(result.Capacity);

            // CreateLike follows the same path as Create. For column extended properties, only
            // those that are set are scripted, with nothing compared against a baseline.
            if ( actionType == EnumActionType.Create || actionType == EnumActionType.CreateLike )
			{
				GetScriptCreateOrAlter(maincode, true);
				#region Extended Properties

				if(outputAlterScript && scriptOptions.ExtendedPropertiesEnabled)
				{
					SSSqlPlatforms ssPlatform = scriptOptions.SSPlatforms;
					// No extended properties are supported by Azure.
					if (!ssPlatform.IsAzure)
					{
						ParameterPropertiesOld.GetScriptParametersExtendedProperties(
							maincode, this.Parameters.Cast<ParameterPropertiesOld>(), null,
							this.ObjectType, Name, ownerName, this.DatabaseName, actionType,
							connection, scriptOptions);
						if (this.ReturnValue.IsTableValued)
						{
							foreach (Quest.Toad.SqlServer.Doe.Common.Columns.ColumnProperties2 cp in this.ReturnValue.ColumnProperties)
							{
								objectInfo = ExtendedPropsObjectInfo.GetFunctionColumnInfo(this.connection.Version, this.DatabaseName,
														ownerName, this.Name, cp.ColumnName);
								objectInfo.ScriptOptions = scriptOptions;
								if(!string.IsNullOrEmpty(cp.Description))
								{
									maincode.AppendLine().Append(objectInfo.AddScript(ExtendedPropertiesPL.DescriptionKeyName, cp.Description, this.connection));
								}
								cp.ExtendedProperties.ObjInfo = objectInfo;
								string props = cp.ExtendedProperties.GenerateScript(false);
								if( !string.IsNullOrEmpty( props ) )
								{
									maincode.AppendLine().Append( props );
								}
							}
						}
					}
				}
				#endregion
			}
			else if (actionType == EnumActionType.Alter)
			{
				// AlterBodyScript forces a change even when nothing differs from `old`.
				bool isChanged = IsChanged() || scriptOptions.AlterBodyScript;
				// A drop and re-create happens when the return kind changes, for example scalar to
				// table or inline to multi-statement. It also happens when anything changed on a
				// server below major version 9 while the loaded function had check constraints.
				if (IsTypeChanged() || (isChanged && 
					connection.Version.Major < 9 && old.ReturnValue.CheckConstraints.Count > 0))
				{
					maincode.Append(GetScriptDrop());
					GetScriptCreateOrAlter(maincode, true);
					#region Extended Properties

					if (outputAlterScript && scriptOptions.ExtendedPropertiesEnabled)
					{
						SSSqlPlatforms ssPlatform = scriptOptions.SSPlatforms;
						// No extended properties are supported by Azure.
						if (!ssPlatform.IsAzure)
						{
							ParameterPropertiesOld.GetScriptParametersExtendedProperties(
								maincode, this.Parameters.Cast<ParameterPropertiesOld>(), null,
								this.ObjectType, Name, ownerName, this.DatabaseName, actionType,
								connection, scriptOptions);
							if (this.ReturnValue.IsTableValued)
							{
								foreach (Quest.Toad.SqlServer.Doe.Common.Columns.ColumnProperties2 cp in this.ReturnValue.ColumnProperties)
								{
									objectInfo = ExtendedPropsObjectInfo.GetFunctionColumnInfo(this.connection.Version, this.DatabaseName,
															ownerName, this.Name, cp.ColumnName);
									objectInfo.ScriptOptions = scriptOptions;
									if (!string.IsNullOrEmpty(cp.Description))
									{
										maincode.AppendLine().Append(objectInfo.AddScript(ExtendedPropertiesPL.DescriptionKeyName, cp.Description, this.connection));
									}
                                    cp.ExtendedProperties.ObjInfo = objectInfo;
                                    // After a drop, every extended property of the column is added
                                    // again instead of diffed.
                                    foreach (Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedProperty props in cp.ExtendedProperties.Properties)
                                    {
                                        maincode.AppendLine().Append(objectInfo.AddScript(props, connection));
                                    }
								}
							}
						}
					}
					#endregion
				}
				else
				{
					// No ALTER is emitted when nothing changed, yet extended-property differences
					// can still produce output.
					if (isChanged)
						GetScriptCreateOrAlter(maincode, false);
					#region Extended Properties

					if(outputAlterScript && scriptOptions.ExtendedPropertiesEnabled)
					{
						SSSqlPlatforms ssPlatform = scriptOptions.SSPlatforms;
						// No extended properties are supported by Azure.
						if (!ssPlatform.IsAzure)
						{
							ParameterPropertiesOld.GetScriptParametersExtendedProperties(
								maincode, this.Parameters.Cast<ParameterPropertiesOld>(), old.Parameters.Cast<ParameterPropertiesOld>(),
								this.ObjectType, Name, ownerName, this.DatabaseName, actionType,
								connection, scriptOptions);
							if (this.ReturnValue.IsTableValued)
							{
                                // Each column's description is compared with the old column of the
                                // same name. It is added when the old column had none defined,
                                // updated when the text differs (old "a", new "b"), and dropped
                                // when the new description is empty.
                                bool descriptionDefinedState = false;
                                string oldDescriptionString = string.Empty;
								foreach (Quest.Toad.SqlServer.Doe.Common.Columns.ColumnProperties2 cp in this.ReturnValue.ColumnProperties)
								{
                                    descriptionDefinedState = false;
                                    oldDescriptionString = string.Empty;
                                    foreach (Quest.Toad.SqlServer.Doe.Common.Columns.ColumnProperties2 oldCp in old.ReturnValue.ColumnProperties)
                                    {
                                        if (oldCp.ColumnName == cp.ColumnName)
                                        {
                                            descriptionDefinedState = oldCp.DescriptionDefined;
                                            oldDescriptionString = oldCp.Description;
                                            break;
                                        }
                                    }

									objectInfo = ExtendedPropsObjectInfo.GetFunctionColumnInfo(this.connection.Version, this.DatabaseName,
														ownerName, this.Name, cp.ColumnName);
									objectInfo.ScriptOptions = scriptOptions;
									if (!string.IsNullOrEmpty(cp.Description) && !descriptionDefinedState)
									{
										maincode.AppendLine().Append(objectInfo.AddScript(ExtendedPropertiesPL.DescriptionKeyName, cp.Description, this.connection));
									}
                                    if (descriptionDefinedState && !string.IsNullOrEmpty(cp.Description) && string.Compare(cp.Description, oldDescriptionString) != 0)
                                    {
                                        maincode.AppendLine().Append(objectInfo.UpdateScript(ExtendedPropertiesPL.DescriptionKeyName, cp.Description, this.connection));
                                    }
                                    if (descriptionDefinedState && string.IsNullOrEmpty(cp.Description))
                                    {
                                        maincode.AppendLine().Append(objectInfo.DropScript(ExtendedPropertiesPL.DescriptionKeyName, this.connection));
                                    }

									// Treated as recreated when the column has no earlier object
									// info or its name differs from the stored level-2 name, so
									// GenerateScript does not diff against stale data.
									bool isRecreated = (
											cp.ExtendedProperties.ObjInfo == null ||
											cp.ColumnName != cp.ExtendedProperties.ObjInfo.Level2name
										);
                                    cp.ExtendedProperties.ObjInfo = objectInfo;
                                    // Although we're using the form that does not return a script
                                    // any time, we're doing all the actual script building here.
                                    string props = cp.ExtendedProperties.GenerateScript(
                                        isRecreated);
                                    if( !string.IsNullOrEmpty( props ) )
                                    {
                                        maincode.AppendLine().Append( props );
                                    }
								}
							}
						}
					}
					#endregion
				}
			}
			#endregion

			// An empty result means nothing changed, and the caller gets an empty string with no
			// USE or SET lines.
			string maincodestring = maincode.ToString();
			if (string.IsNullOrEmpty(maincodestring))
			{
				return string.Empty;
			}

			// Additional statements.
			if (!scriptOptions.SSPlatforms.IsAzure &&
				scriptOptions.UseStatementEnabled)
			{
				// USE is skipped on Azure.
				ScriptUtils.GetScriptChangeDB(this.DatabaseName, result, scriptOptions);
			}
			if (scriptOptions.AnsiNullsEnabled &&
				scriptOptions.QuotedIdentifierEnabled)
			{
				// The ANSI_NULLS and QUOTED_IDENTIFIER lines are written only when both options
				// are enabled.
				result.AppendLine(GetAnsiNullsQuotedIdentifierScript());
			}

			result.Append(maincodestring);

			string finalScript = null;

			// The finished text is turned into comments under the encrypted-object header. When
			// the caller supplied sbScript, anything it already held is cleared and commented out
			// too.
			if (!outputAlterScript)
			{
				finalScript = result.ToString();
				result.Length = 0;
				result.AppendLine(ConstStrings.EncryptedObject);
				ScriptUtils.GetScriptConvertToComments(
					result,
					ScriptUtils.ConvertToScriptingOptions(scriptOptions),
					new string[] { Environment.NewLine, finalScript, Environment.NewLine });
			}

			// The resource governor wrapping below runs only when a string is returned, never when
			// the caller passed a builder.
			finalScript = (sbScript == null) ? result.ToString() : null;
			
            // Sequence: switch to master, detach the classifier and reconfigure, run the function
            // script, reattach [Owner].[Name] as classifier and reconfigure. Each step is followed
            // by the configured batch separator.
            if (IsResourceGovernorFunction && !string.IsNullOrEmpty(finalScript))
            {
                StringBuilder hReGovConv = new StringBuilder();

                hReGovConv.AppendLine("USE [master]");
                hReGovConv.AppendLine(SqlServerSettings.Instance.BatchSeparator);
                hReGovConv.AppendLine("ALTER RESOURCE GOVERNOR WITH (CLASSIFIER_FUNCTION = null)");
                hReGovConv.AppendLine(SqlServerSettings.Instance.BatchSeparator);
                hReGovConv.AppendLine("ALTER RESOURCE GOVERNOR RECONFIGURE");
                hReGovConv.AppendLine(SqlServerSettings.Instance.BatchSeparator);
                hReGovConv.Append(finalScript);
                hReGovConv.AppendLine();
                hReGovConv.AppendFormat("ALTER RESOURCE GOVERNOR WITH (CLASSIFIER_FUNCTION = [{0}].[{1}])", Owner, Name);
                hReGovConv.AppendLine();
                hReGovConv.AppendLine(SqlServerSettings.Instance.BatchSeparator);
                hReGovConv.AppendLine("ALTER RESOURCE GOVERNOR RECONFIGURE");
                hReGovConv.AppendLine(SqlServerSettings.Instance.BatchSeparator);

                finalScript = hReGovConv.ToString();
            }
			return finalScript;
		}
		/// <summary>
		/// Returns false only under CreateLike, or under Alter with AlterBodyScript, when both the
		/// current and the old state are encrypted and the bodies compare equal. Two loaded
		/// encrypted bodies that both still hold the placeholder therefore count as a stub.
		/// </summary>
		private static bool IsNonStubScript(UDFProperties udfProperties, ScriptOptions scriptOptions)
		{
			bool retVal = true;
			if (udfProperties.actionType == EnumActionType.CreateLike ||
				          (udfProperties.actionType == EnumActionType.Alter && scriptOptions.AlterBodyScript))
			{
				if (udfProperties.IsEncrypted && udfProperties.old.IsEncrypted &&
					DoeUtils.CompareOrdinalStrings(udfProperties.Body, udfProperties.old.Body, false) == 0)
				{
					retVal = false;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Uses the stored ScriptOptions, not the ones passed to GetScript, unless GetScript has
		/// already replaced them.
		/// </summary>
		public string GetAnsiNullsQuotedIdentifierScript()
		{
			return ScriptUtils.GetAnsiNullQuotedIdentifierScript(this.AnsiNulls, this.QuotedIdentifier, ScriptOptions); 
		}
		/// <summary>
		/// These three helpers return true when there is no baseline, so a fresh object counts as
		/// renamed or moved.
		/// </summary>
		public bool IsdbNameChanged()
		{
			if (this.old == null)
			{
				return true;
			}
			return this.old.dbname != this.dbname;
		}
		public bool IsOwnerChanged()
		{
			if (this.old == null)
			{
				return true;
			}
			return this.old.Owner != this.Owner;
		}
		public bool IsNameChanged()
		{
			if (this.old == null)
			{
				return true;
			}
			return this.old.Name != this.Name;
		}

		#region Source Changes Detector
		/// <summary>
		/// Only a switch between scalar and table-valued, or between inline and multi-statement
		/// table-valued, counts as a type change. Two scalar states or two table-valued states of
		/// the same kind count as unchanged.
		/// </summary>
		private bool IsTypeChanged()
		{
			bool bTypeChanged = false;
			if (this.old.ReturnValue.IsTableValued && this.ReturnValue.IsTableValued)
			{
				if ((this.old.ReturnValue.IsInlineTableValued && this.ReturnValue.IsInlineTableValued) ||
					(this.old.ReturnValue.IsMultistatementTableValued && this.ReturnValue.IsMultistatementTableValued))
				{
					bTypeChanged = false;
				}
				else
					bTypeChanged = true;
			}
			else if (!this.old.ReturnValue.IsTableValued && !this.ReturnValue.IsTableValued)
				bTypeChanged = false;
			else
				bTypeChanged = true;

			return bTypeChanged;
		}
		/// <summary>
		/// Returns true at the first difference from `old`, checking options, name, owner,
		/// execute-as and parameters first. It then checks return type kind, table parts, data
		/// type, schema binding and finally the body. It dereferences `old` directly, so it needs
		/// the Trl-loaded baseline.
		/// </summary>
		public bool IsChanged()
		{
			if (this.old.AnsiNulls != this.AnsiNulls)
			{
				return true;
			}
			if (this.old.QuotedIdentifier != this.QuotedIdentifier)
			{
				return true;
			}
			if (this.IsdbNameChanged())
			{
				return true;
			}
			if (this.old.IsEncrypted != this.IsEncrypted)
			{
				return true;
			}
			if (this.IsNameChanged())
			{
				return true;
			}
			if (this.old.ExecuteAsUserSpecial != this.ExecuteAsUserSpecial)
			{
				return true;
			}
			// In special mode only the enum is compared, and in user mode only the name, so a
			// leftover value in the unused field does not count.
			if (this.ExecuteAsUserSpecial && this.old.ExecuteAsUserEnum != this.ExecuteAsUserEnum)
			{
				return true;
			}
			if (!this.ExecuteAsUserSpecial && this.old.ExecuteAsUserUserName != this.ExecuteAsUserUserName)
			{
				return true;
			}
			if (this.old.OnNullCall != this.OnNullCall)
			{
				return true;
			}
			if (this.IsOwnerChanged())
			{
				return true;
			}

			//Order of parameters counts only.
			#region Parameters
			if (this.Parameters.Count != this.old.Parameters.Count)
			{
				return true;
			}
			// Parameters are compared index by index, so reordering them counts as a change even
			// when the set is the same.
			for (int i = 0; i < this.Parameters.Count; i++)
			{
				ParameterPropertiesOld param = this.Parameters[ i ];
				if (this.old.Parameters[ i ].CompareTo(param) != 0)
				{
					return true;
				}
			}
			#endregion Parameters

			if (IsTypeChanged())
			{
				return true;
			}

			// No constraints indexes or keys for Inline Table-Value UDFs nor for Scalar UDFs
			// so just attempt a validation here.
			if (this.ReturnValue.DataType.DataTypeStandard == EnumDataTypeStandard.table_)
			{
				//Order of constraint counts only.
				#region Constraints
				if (this.ReturnValue.CheckConstraints.Count != this.old.ReturnValue.CheckConstraints.Count)
				{
					return true;
				}
				// Constraints, columns and keys are compared only for the table_ type, each by
				// count first and then by position.
				for (int i = 0; i < this.ReturnValue.CheckConstraints.Count; i++)
				{
					Common.CheckConstraints.CheckConstraint constraint = this.ReturnValue.CheckConstraints[ i ];
					if (this.old.ReturnValue.CheckConstraints[ i ].CompareTo(constraint) != 0)
					{
						return true;
					}
				}
				#endregion Constraints
				//Order of column counts only.
				#region Columns
				if (this.ReturnValue.ColumnProperties.Count != this.old.ReturnValue.ColumnProperties.Count)
				{
					return true;
				}
				for (int i = 0; i < this.ReturnValue.ColumnProperties.Count; i++)
				{
					Quest.Toad.SqlServer.Doe.Common.Columns.ColumnProperties2 column = this.ReturnValue.ColumnProperties[ i ];
					if (this.old.ReturnValue.ColumnProperties[ i ].CompareTo(column) != 0)
					{
						return true;
					}
				}
				if (this.old.ReturnValue.TableName != this.ReturnValue.TableName)
				{
					return true;
				}
				#endregion Columns
				//Order of keys counts only.
				#region Keys
				if (this.ReturnValue.Keys.Count != this.old.ReturnValue.Keys.Count)
				{
					return true;
				}
				for (int i = 0; i < this.ReturnValue.Keys.Count; i++)
				{
					Quest.Toad.SqlServer.Doe.Common.Key.KeyProperties key = this.ReturnValue.Keys[i];

                    int compareState = this.old.ReturnValue.Keys[i].CompareTo(key);

                    if (compareState != 0)
					{
						return true;
					}
				}
				#endregion Keys

			}

			//Change of returned value params (other properties) at all mean only one enabled params col
			//may have been changed, so analyzing is equvivalent.

			if (!DataTypeClass2.Equals(this.old.ReturnValue.DataType, this.ReturnValue.DataType))
			{
				return true;
			}

			if (this.old.SchemaBinding != this.SchemaBinding)
			{
				return true;
			}

			// The final body comparison ignores caret symbols, so body texts that differ only in
			// those characters count as unchanged.
			if (DoeUtils.CompareOrdinalStringsWithRemoveCarretSymbol( old.Body, Body, false ) != 0)
			{
				return true;
			}

			return false;
		}
		#endregion


		/// <summary>
		/// Returns false for a blank body, and for an encrypted function whose body is still the
		/// encrypted placeholder. Any other text returns true.
		/// </summary>
		public bool IsBodyDefined()
		{
			bool bResult = DoeUtils.IsBlankOrEmptyString(this.Body);
			if (!bResult && this.IsEncrypted)
			{
				bResult = 0 == DoeUtils.CompareOrdinalStrings(this.Body, DoeUtils.EncryptedTextString, false);
			}

			return !bResult;
		}

		/// <summary>
		/// Starting capacity for script builders, taken from the shared default object script
		/// length.
		/// </summary>
		public static readonly int InitialScriptLength = ScriptUtils.DefaultObjectScriptLength;
	}

}
