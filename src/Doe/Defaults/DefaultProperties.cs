/*
 * Holds the editable state of a SQL Server default object and turns it into a T-SQL script.
 * Construction loads the name, database, schema, body text, bound table columns and user-defined
 * types through the object's TRL. For Alter, and for CreateLike built with the two-argument
 * constructor, it deep-clones that state as the original baseline. GetScript compares the current
 * state with that baseline. It emits DROP/CREATE DEFAULT only when something outside the bindings
 * differs, and emits sp_bindefault/sp_unbindefault calls for bindings that changed. Every table it
 * touches is recorded in HashTablesList, which CreateNotifications reads, so notifications reflect
 * the most recent GetScript call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.ComponentModel;
using Quest.FastData;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Doe;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.Notification;
using Quest.Toad.Util;
using Quest.Toad.Cache;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.Db;
using System.Collections.Specialized;

namespace Quest.Toad.SqlServer.Doe.Defaults
{
	/// <summary>
	/// Keeps all the information about a default object.
	/// </summary>
	public sealed class DefaultProperties : BaseGlobalizedObject
	{
		private static string s_sBodyScriptParseError = Global.GetString(typeof(DefaultProperties), "-- Default body loading error.");

		#region Constructors

		/// <summary>
		/// Used for CreateLike when only the loaded state is needed: onlyForRHS is true, so no
		/// baseline is cloned and the original stays DefaultPropertiesStruct.Default.
		/// </summary>
		public DefaultProperties(ITrl itrl)
			: this(itrl, EnumActionType.CreateLike, true) { }

		/// <summary>
		/// With onlyForRHS false, both Alter and CreateLike keep the loaded state as the baseline
		/// for later comparisons.
		/// </summary>
		public DefaultProperties(ITrl itrl, EnumActionType actionType)
			: this(itrl, actionType, false) { }

		#endregion

		#region Fields

		private ITrl _trl;
		/// <summary>
		/// Current, editable state; every public setter writes here.
		/// </summary>
		private DefaultPropertiesStruct _defaultPropertiesStruct = DefaultPropertiesStruct.Default;
		/// <summary>
		/// Baseline that GetScript, IsCreateOrAlterNeed and the Is...Correct checks compare
		/// against. It becomes a deep clone only for Alter, or for CreateLike when not onlyForRHS;
		/// otherwise it stays DefaultPropertiesStruct.Default.
		/// </summary>
		private DefaultPropertiesStruct _defaultPropertiesStructOriginal = DefaultPropertiesStruct.Default;
		private EnumActionType _actionType = EnumActionType.Create;
		/// <summary>
		/// Keys are owner.name strings and values are DBObjectIDStruct entries for tables.
		/// appendHashtable fills it while bind/unbind statements are built, and CreateNotifications
		/// reads it.
		/// </summary>
		private Hashtable _tablesList = new Hashtable();
		/// <summary>
		/// When this is true and ScriptOptions.BindingsEnabled is false, column bind/unbind
		/// scripting is skipped.
		/// </summary>
		private bool _onlyForRhsIndicator;
		/// <summary>
		/// Value handed to ScriptUtils.GetScriptQuotedIdentifier when the quoted-identifier
		/// prologue is scripted.
		/// </summary>
		private bool _qi = true;
		/// <summary>
		/// Set by GetScript only when it emitted DROP DEFAULT followed by CREATE DEFAULT for an
		/// Alter.
		/// </summary>
		private bool isRecreateScriptGenerated = false;

		/// <summary>
		/// Starting capacity for GetScript's StringBuilder.
		/// </summary>
		public static readonly int InitialScriptLength = ScriptUtils.DefaultObjectScriptLength;
		#endregion

		#region Constructors & Dispose

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultProperties"/> class.
		/// </summary>
		/// <param name="itrl">The object TRL, through which full information about the property can be obtained.</param>
		/// <param name="actionType"> Type of the action, defines if it is Create or Alter</param>
		/// <param name="onlyForRHS">If true, the loaded state is not kept as the original one for CreateLike</param>
		private DefaultProperties( ITrl itrl, EnumActionType actionType, bool onlyForRHS)
		{
            _onlyForRhsIndicator = onlyForRHS;
			this.DefaultVisible = true;
			this.DefaultEditable = true;
			_trl = itrl;
			_actionType = actionType;
			// Loads database, schema and name from the TRL before the baseline is cloned; the
			// setters already raise change notifications here.
			this.LoadProperties(false);
			// Deep clone, so later edits to the bound-column dictionary and the UDT list do not
			// reach the baseline.
			if (this.ActionType == EnumActionType.CreateLike && !_onlyForRhsIndicator)
				this._defaultPropertiesStructOriginal = this._defaultPropertiesStruct.CloneDeep();
			if (_actionType == EnumActionType.Alter)
				_defaultPropertiesStructOriginal = _defaultPropertiesStruct.CloneDeep();
		}

		#endregion

		#region Public Properties

		[Browsable(false)]
		public EnumActionType ActionType
		{
			get { return _actionType; }
			set { _actionType = value; }
		}

		[Browsable(false)]
		public Hashtable HashTablesList
		{
			get { return _tablesList; }
		}

		[Browsable(false)]
		public DefaultPropertiesStruct DefaultPropertiesStructOriginal
		{
			get { return _defaultPropertiesStructOriginal; }
		}

		[Browsable(false)]
		public string DefaultName
		{
			get { return _defaultPropertiesStruct.DefaultName; }
			set
			{
				if (_defaultPropertiesStruct.DefaultName != value)
				{
					_defaultPropertiesStruct.DefaultName = value;
					notifyAboutChanges();
				}
			}
		}

		[Browsable(false)]
		public bool IsDefaultDatabaseNameCorrect
		{
            // Under CreateLike the copy must differ from its source. With source database Sales
            // and the copy still on Sales, this is false; any other action type is always
            // accepted. The owner and name checks below follow the same rule.
            get { return this._actionType != EnumActionType.CreateLike || !this._defaultPropertiesStruct.DatabaseName.Equals(this._defaultPropertiesStructOriginal.DatabaseName); }
		}

		[Browsable(false)]
		public bool IsDefaultOwnerCorrect
		{
            get { return this._actionType != EnumActionType.CreateLike || !this._defaultPropertiesStruct.SchemaName.Equals(this._defaultPropertiesStructOriginal.SchemaName); }
		}

		[Browsable(false)]
		public bool IsDefaultNameCorrect
		{
            get { return this._actionType != EnumActionType.CreateLike || !this._defaultPropertiesStruct.DefaultName.Equals(this._defaultPropertiesStructOriginal.DefaultName); }
		}

		[Browsable(false)]
		public string DatabaseName
		{
			get { return _defaultPropertiesStruct.DatabaseName; }
			set
			{
				if (_defaultPropertiesStruct.DatabaseName != value)
				{
					_defaultPropertiesStruct.DatabaseName = value;
					notifyAboutChanges();
				}
			}
		}

		[Browsable(false)]
		public string SchemaName
		{
			get { return _defaultPropertiesStruct.SchemaName; }
			set
			{
				if (_defaultPropertiesStruct.SchemaName != value)
				{
					_defaultPropertiesStruct.SchemaName = value;
					notifyAboutChanges();
				}
			}
		}

		[Browsable(false)]
		public string BodyScript
		{
			get { return _defaultPropertiesStruct.BodyScript; }
			set
			{
                // Trimmed before comparing, so surrounding whitespace alone does not count as a
                // change. A null value throws here, because Trim is called on it.
                value = value.Trim();

				if (_defaultPropertiesStruct.BodyScript != value)
				{
					_defaultPropertiesStruct.BodyScript = value;
					notifyAboutChanges();
				}
			}
		}

		[Browsable(false)]
		public bool QI
		{
			get { return this._qi; }
			set { this._qi = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Dictionary<DBObjectIDStruct, List<DBObjectIDStruct>> BoundColumnsNames
		{
			get { return _defaultPropertiesStruct.BoundColumnsNames; }
			// Unlike the string setters, there is no equality check, so assigning always raises
			// the change notification; the same holds for BoundUDTsProperties.
			set
			{
				_defaultPropertiesStruct.BoundColumnsNames = value;
				notifyAboutChanges();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public List<BoundUDTPropertiesStruct> BoundUDTsProperties
		{
			get { return _defaultPropertiesStruct.BoundUDTsProperties; }
			set
			{
				_defaultPropertiesStruct.BoundUDTsProperties = value;
				notifyAboutChanges();
			}
		}

		/// <summary>
		/// If true - full object script for *existent* object has been generated, else - not
		/// </summary>
		[Browsable(false)]
		public bool IsRecreateScriptGenerated
		{
			get { return isRecreateScriptGenerated; }
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Loads the properties from the database to this object.
		/// </summary>
		public void LoadProperties(bool keepDatabaseAndSchema)
		{
			// Resetting through the setters clears any earlier load, so repeated calls do not
			// accumulate bindings.
			BoundColumnsNames = new Dictionary<DBObjectIDStruct, List<DBObjectIDStruct>>();
			BoundUDTsProperties = new List<BoundUDTPropertiesStruct>();
			TrlParser trlParser = new TrlParser(this._trl);
			if (!keepDatabaseAndSchema)
			{
				// The parser's Schema part is stored as the database name, and the second Extra
				// element, when present, as the schema. With keepDatabaseAndSchema true, both are
				// left as they are and only the name is reloaded.
				this.DatabaseName = trlParser.Schema;
				if (trlParser.Extra != null && trlParser.Extra.Length > 1)
					this.SchemaName = trlParser.Extra[1];
			}
			this.DefaultName = trlParser.DatabaseObject;

			// Body and bound columns are read only for an existing object with a non-empty name;
			// for Create there is nothing in the database to read.
			if (_actionType != EnumActionType.Create && !string.IsNullOrEmpty(DefaultName))
			{
				DefaultPropertiesTrl defaultPropertiesTrl = new DefaultPropertiesTrl(_trl.Location + @"/PROPERTIES", _trl.Connection);
				BodyScript = defaultPropertiesTrl.Text;
				#region Bound columns
				// The bound-columns TRL covers the whole database, and the name/schema filter
				// narrows it to this default. When no filter type exists, the table is read
				// unfiltered.
				DefaultBoundColumnsTrl defaultBoundColumnsTrl = DefaultBoundColumnsTrl.GetDefaultBoundColumnsTrl(_trl.Connection, this.DatabaseName);
				Type typeFilter = ((ITrlFilter)defaultBoundColumnsTrl).FilterInfoType;
				FilterInfo filterInfo = GetDBObjectNameFilter(typeFilter, DefaultName, SchemaName);
				FastTable fastTable = defaultBoundColumnsTrl.GetFastTable(filterInfo != null, filterInfo);
				string sOwnerName = null;
				// Rows are grouped by table, giving each distinct (table, owner) key one list of
				// columns. For example, rows (T, dbo, a) and (T, dbo, b) give T -> [a, b].
				foreach (FastRow row in fastTable.Rows)
				{
					int iOwner = fastTable.Columns.IndexOf("Table_Owner");
					int iTable = fastTable.Columns.IndexOf("Table_Name");
					int iColumn = fastTable.Columns.IndexOf("Column_Name");
					sOwnerName = (string)row[iOwner];
					// A null owner is stored as empty, and CreateNotifications later skips tables
					// whose schema is empty.
					if (sOwnerName == null)
						sOwnerName = string.Empty;
					DBObjectIDStruct structTable = new DBObjectIDStruct((string)row[iTable], sOwnerName, ToadObjectType.Table);
					DBObjectIDStruct structColumn = new DBObjectIDStruct((string)row[iColumn], null, null, null, ToadObjectType.Column);
					if (_defaultPropertiesStruct.BoundColumnsNames.ContainsKey(structTable))
						_defaultPropertiesStruct.BoundColumnsNames[structTable].Add(structColumn);
					else
					{
						List<DBObjectIDStruct> listObjectStruct = new List<DBObjectIDStruct>(1);
						listObjectStruct.Add(structColumn);
						_defaultPropertiesStruct.BoundColumnsNames.Add(structTable, listObjectStruct);
					}
				}
				#endregion
			}
			// UDTs are reloaded for every action type, including Create, where no entry can be
			// marked as bound.
			LoadUDTs(this.DatabaseName);
		}

		/// <summary>
		/// Loads only a list of the User defined types from the database to this object. 
		/// </summary>
		public void LoadUDTs(string sDatabaseName)
		{
			// Replaces the list, so each call starts from empty.
			BoundUDTsProperties = new List<BoundUDTPropertiesStruct>();
			DefaultBoundUddtsTrl defaultBoundUddtsTrl = DefaultBoundUddtsTrl.GetDefaultBoundUddtsTrl(_trl.Connection, sDatabaseName);
			FastTable fastTable = defaultBoundUddtsTrl.FastTable;
			string sDefaultName = null;
			string sDefaultOwner = null;
			BoundUDTPropertiesStruct structBoundUDTPropertiesStruct = BoundUDTPropertiesStruct.Empty;
			object o = null;
			// One entry per row of the bound-UDT table, whether or not that type is bound to this
			// default; IsBoundWith marks the ones that are.
			foreach (FastRow row in fastTable.Rows)
			{
				int iTypeName = fastTable.Columns.IndexOf("Type_Name");
				int iTypeNameOwner = fastTable.Columns.IndexOf("Type_Owner");
				int iBaseTypeName = fastTable.Columns.IndexOf("Base_Type_Name");
				int iDefaultName = fastTable.Columns.IndexOf("Name");
				int iDefaultOwner = fastTable.Columns.IndexOf("Owner");

                structBoundUDTPropertiesStruct = BoundUDTPropertiesStruct.Default;
                structBoundUDTPropertiesStruct.TypeName = (string)row[iTypeName];
                if (structBoundUDTPropertiesStruct.TypeName == null)
                    structBoundUDTPropertiesStruct.TypeName = string.Empty;

                structBoundUDTPropertiesStruct.OwnerName = (string)row[iTypeNameOwner];
                if (structBoundUDTPropertiesStruct.OwnerName == null)
                    structBoundUDTPropertiesStruct.OwnerName = string.Empty;

				// Database nulls for base type, default name and owner all become empty strings.
				structBoundUDTPropertiesStruct.BaseTypeName = DoeUtils.ValueIsNull(row[iBaseTypeName]) ? string.Empty : (string)row[iBaseTypeName];
                if (structBoundUDTPropertiesStruct.BaseTypeName == null)
                    structBoundUDTPropertiesStruct.BaseTypeName = string.Empty;

				o = row[iDefaultName];
				sDefaultName = DoeUtils.ValueIsNull(o) ? string.Empty : (string)o;
				o = row[iDefaultOwner];
				sDefaultOwner = DoeUtils.ValueIsNull(o) ? string.Empty : (string)o;

				// True only for a non-Create action whose DefaultName and SchemaName match the
				// row's default name and owner by CompareDBObjectsNames. A type bound to another
				// default, or to none, gets false.
				structBoundUDTPropertiesStruct.IsBoundWith = _actionType != EnumActionType.Create && DoeUtils.CompareDBObjectsNames(DefaultName, sDefaultName) == 0 && 0 == DoeUtils.CompareDBObjectsNames(SchemaName, sDefaultOwner);
				structBoundUDTPropertiesStruct.FutureOnly = false;

				this.BoundUDTsProperties.Add(structBoundUDTPropertiesStruct);
			}
		}

		/// <summary>
		/// Builds one notification for the default itself at index 0, followed by one Modified
		/// entry per usable table in HashTablesList; two usable tables give an array of three.
		/// HashTablesList is filled by GetScript, so GetScript must run first.
		/// </summary>
		public NotificationInfoCollection CreateNotifications()
		{
			ObjectActivity eObjectActivity = ObjectActivity.Undefined;
			ITrl trlObject;
			// An altered default is reported on its existing TRL; otherwise a TRL is built from
			// the current database, schema and name.
			if (ActionType == EnumActionType.Alter)
			{
				eObjectActivity = ObjectActivity.Modified;
				trlObject = this._trl;
			}
			else
			{
				eObjectActivity = ObjectActivity.Created;
				trlObject = DefaultTrl.GetDefaultTrl(this._trl.Connection, this.DatabaseName, this.SchemaName, this.DefaultName);
			}
			List<TableTrl> listTablesTrls = new List<TableTrl>();
			TableTrl tableTrl;
			foreach (DBObjectIDStruct structTable in HashTablesList.Values)
			{
				// Tables are skipped when the database, schema or table name is empty.
				if (!string.IsNullOrEmpty(this.DatabaseName) && !string.IsNullOrEmpty(structTable.SchemaName)
					&& !string.IsNullOrEmpty(structTable.ObjectName))
				{
					tableTrl = Quest.Toad.SqlServer.Trl.Tables.TableTrl.GetTableTrl(this._trl.Connection, this.DatabaseName, structTable.SchemaName, structTable.ObjectName);
					listTablesTrls.Add(tableTrl);
				}
			}
			NotificationInfo inotificationInfoSelf = new NotificationInfo(eObjectActivity, trlObject);
			NotificationInfo[] arrNotificationInfo = new NotificationInfo[listTablesTrls.Count + 1];
			arrNotificationInfo[0] = inotificationInfoSelf;
			int j = 1;
			foreach (TableTrl tableTrlCurr in listTablesTrls)
			{
				arrNotificationInfo[j] = new NotificationInfo(ObjectActivity.Modified, tableTrlCurr);
				j++;
			}
			return new NotificationInfoCollection(arrNotificationInfo);
		}

		/// <summary>
		/// Drops the cached bound-column and bound-UDT results for the current database, so the
		/// next load queries them again.
		/// </summary>
		public void InvalidateOwnTrls()
		{
			ITrl trlColumns = DefaultBoundColumnsTrl.GetDefaultBoundColumnsTrl(_trl.Connection, this.DatabaseName);
			ITrl trlUDTs = DefaultBoundUddtsTrl.GetDefaultBoundUddtsTrl(_trl.Connection, this.DatabaseName);
			Cache.LiveCache.InvalidateCache(trlColumns.Location, true);
			Cache.LiveCache.InvalidateCache(trlUDTs.Location, true);
		}

		public string GetScript()
		{
			// The table list is rebuilt on each call, so it mirrors only the latest script.
			HashTablesList.Clear();
			Hashtable htListTables = this.HashTablesList;

			ScriptOptions scriptOptions = this.ScriptOptions;
			StringBuilder sbScript = new StringBuilder(InitialScriptLength);
			// The USE statement is written before the length is recorded, so a script holding only
			// USE counts as empty.
			if (scriptOptions.UseStatementEnabled)
				ScriptUtils.GetScriptChangeDB(this.DatabaseName, sbScript, scriptOptions);

			int nInitialLength = sbScript.Length;
			isRecreateScriptGenerated = false;
			ScriptBinding scriptBindingUnbinding = ScriptBinding.None;

			// Records the mode it was called with, then writes column bindings followed by UDT
			// bindings in that mode. The recorded mode decides what happens after the create
			// block.
			EventHandler ehRebindOrUnbind = (oScriptBinding, eventArgsUnused) =>
			{
				scriptBindingUnbinding = (ScriptBinding)oScriptBinding;
				GetScriptBindOrUnbindColumns(scriptBindingUnbinding, sbScript, htListTables);
				GetScriptBindOrUnbindUDTs(scriptBindingUnbinding, sbScript, htListTables);
			};
			// True for every Create and CreateLike, and for Alter only when something other than
			// bindings changed.
			if (IsCreateOrAlterNeed())
			{
				if (ActionType == EnumActionType.Alter)
				{
					// All baseline bindings are removed before DROP DEFAULT, since SQL Server does
					// not drop a default that is still bound.
					ehRebindOrUnbind(ScriptBinding.UnbindAll, null);
					sbScript.Append(string.Format("DROP DEFAULT {0};", GetScriptDefaultNameBracked()));
					ScriptUtils.AppendGo(sbScript, scriptOptions).AppendLine();
					isRecreateScriptGenerated = true;
					if(scriptBindingUnbinding != ScriptBinding.UnbindAll)
						ehRebindOrUnbind(ScriptBinding.Unbind, null);
				}
				// The body is inserted exactly as stored, which is already trimmed by the setter.
				string sScriptBody = string.Format(@"CREATE DEFAULT {0} AS {1}", GetScriptDefaultNameBracked(), BodyScript);
			if (ScriptOptions.QuotedIdentifierEnabled)
				{
					sbScript.AppendLine(this.GetQuotedIdentifierScript());
			}
			// With existence checking, the CREATE text is enclosed as a script string after the
			// wrapper's opening part and then terminated with a semicolon.
			if (ScriptOptions.CheckForExistenceEnabled)
			{
				ScriptUtils.GetScriptIfNotExistsObject_ExecSqlOpen(sbScript, scriptOptions, _trl);
				sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(DoeUtils.EncloseInScriptString(sScriptBody));
				ScriptUtils.AppendSemicolumn(sbScript, scriptOptions);
			}
			else
				{
					sbScript.Append(sScriptBody);
				}
				ScriptUtils.AppendGo(sbScript, scriptOptions).AppendLine();
			}

			// An Alter that did not recreate the default scripts only the binding difference,
			// unbinding first and then binding. For example, baseline T->[a,b] and current
			// T->[b,c] give an unbind of a and a bind of c.
			if (ActionType == EnumActionType.Alter && scriptBindingUnbinding == ScriptBinding.None)
				ehRebindOrUnbind(ScriptBinding.Unbind, null);
			// After a recreate, every current binding is restored with BindAll; otherwise only new
			// bindings are written with Bind. Create and CreateLike always reach this point with
			// Bind.
			ehRebindOrUnbind(scriptBindingUnbinding == ScriptBinding.UnbindAll ? ScriptBinding.BindAll : ScriptBinding.Bind, null);

			string sFinalScript = string.Empty;
			// Returns an empty string when nothing beyond the optional USE statement was produced.
			if (nInitialLength < sbScript.Length)
				sFinalScript = sbScript.ToString();
			return sFinalScript;
		}

		/// <summary>
		/// Writes the quoted-identifier setting taken from QI, a semicolon, and the batch separator
		/// chosen by ScriptOptions.
		/// </summary>
		public string GetQuotedIdentifierScript()
		{
			StringBuilder sbScript = new StringBuilder();
			sbScript.Append(ScriptUtils.GetScriptQuotedIdentifier(this.QI));
			sbScript.Append(";");
			ScriptUtils.AppendGo(sbScript, this.ScriptOptions);
			return sbScript.ToString();
		}

		/// <summary>
		/// Returns the script for the object, which will bind, or unbind specified bound columns. Adds the script to the given StringBuilder, if it is not null; otherwise, returns the script.
		/// </summary>
		/// <param name="scriptBinding">Type of Action: bind, unbind, or both bind and unbind</param>
		/// <param name="sbScript">The StringBuilder to which the script will be added.</param>
		/// <returns></returns>
		string GetScriptBindOrUnbindColumns(ScriptBinding scriptBinding, StringBuilder sbScript, Hashtable tablesList)
		{
			// Each ScriptBinding value is a single bit, so indexing the BitVector32 with a value's
			// int tests whether that mode was requested. GetScript passes exactly one mode per
			// call.
			BitVector32 bv32ScriptBinding = new BitVector32((int)scriptBinding);
			StringBuilder sbScriptLocal = sbScript == null ? new StringBuilder() : sbScript;
			bool bPassed = false;
			// Column bindings are scripted unless this instance is only-for-RHS and bindings are
			// disabled in the options.
			if(!this._onlyForRhsIndicator || ScriptOptions.BindingsEnabled)
			{
				if (scriptBinding != ScriptBinding.None)
				{
					Dictionary<DBObjectIDStruct, List<DBObjectIDStruct>> dicslstDBObjectStructColumns = this.BoundColumnsNames;
					Dictionary<DBObjectIDStruct, List<DBObjectIDStruct>> dicslstDBObjectStructColumnsOriginal = _defaultPropertiesStructOriginal.BoundColumnsNames;

					// Full mode: unbind every baseline column binding and/or bind every current
					// one, depending on the requested bits.
					EventHandler ehBindAll = (oUnused, eventAgsUnused) =>
					{
						if (dicslstDBObjectStructColumnsOriginal != null)
						{
							if (bv32ScriptBinding[(int)ScriptBinding.Unbind] || bv32ScriptBinding[(int)ScriptBinding.UnbindAll])
							{
								foreach (KeyValuePair<DBObjectIDStruct, List<DBObjectIDStruct>> kvPair in dicslstDBObjectStructColumnsOriginal)
									GetScriptUnbindAll(kvPair.Key, kvPair.Value, true, sbScript, ref bPassed, tablesList);
							}
						}
						if (dicslstDBObjectStructColumns != null)
						{
							if (bv32ScriptBinding[(int)ScriptBinding.Bind] || bv32ScriptBinding[(int)ScriptBinding.BindAll])
							{
								foreach (KeyValuePair<DBObjectIDStruct, List<DBObjectIDStruct>> kvPair in dicslstDBObjectStructColumns)
									GetScriptBindAll(kvPair.Key, kvPair.Value, true, sbScript, ref bPassed, tablesList);
							}
						}
					};
                    if(bv32ScriptBinding[(int)ScriptBinding.BindAll] || bv32ScriptBinding[(int)ScriptBinding.UnbindAll])
                        ehBindAll(null, null);
					else
					{

                        // Diff mode. The working struct starts from the baseline, but with a new
                        // dictionary copying the current bindings. Each pass, Compare reports one
                        // table key where the working copy still differs from the baseline. That
                        // key's changes are scripted, then its working entry is set to the
                        // baseline's or removed, so the loop converges and ends when Compare
                        // succeeds.
                        DefaultPropertiesStruct structDefaultPropertiesStructTemp = _defaultPropertiesStructOriginal;
                        structDefaultPropertiesStructTemp.BoundColumnsNames = new Dictionary<DBObjectIDStruct, List<DBObjectIDStruct>>(dicslstDBObjectStructColumns);

						DBObjectIDStruct structKeyObject = DBObjectIDStruct.Empty;
                        BoundUDTPropertiesStruct boundUDTPropertiesStruct = BoundUDTPropertiesStruct.Empty; bool bNotUsed;
                        while (!DefaultPropertiesStruct.Compare(
                            structDefaultPropertiesStructTemp,
                            _defaultPropertiesStructOriginal,
                            out structKeyObject, out boundUDTPropertiesStruct, out bNotUsed) ||
							(ActionType == EnumActionType.CreateLike && ScriptOptions.ScriptForScriptPage && ScriptOptions.BindingsEnabled))
						{
							// A key equal to DBObjectIDStruct.Empty, or a missing dictionary,
							// falls back to full mode once and stops the loop.
							if (structKeyObject == DBObjectIDStruct.Empty || dicslstDBObjectStructColumns == null || dicslstDBObjectStructColumnsOriginal == null)
                            {
                                ehBindAll(null, null); break;
                            }

							if (dicslstDBObjectStructColumns.ContainsKey(structKeyObject))
							{
								if (dicslstDBObjectStructColumnsOriginal.ContainsKey(structKeyObject))
								{
									List<DBObjectIDStruct> lstCurrent = dicslstDBObjectStructColumns[structKeyObject];
									List<DBObjectIDStruct> lstOriginal = dicslstDBObjectStructColumnsOriginal[structKeyObject];
									int nIndexCurr = int.MinValue, nIndexOrig = int.MinValue;
									// Columns present in both lists are left alone; a column found
									// only in the current list is bound when Bind is requested.
									foreach (DBObjectIDStruct structColumn in lstCurrent)
									{
										nIndexCurr = lstCurrent.IndexOf(structColumn);
										nIndexOrig = lstOriginal.IndexOf(structColumn);
										if (nIndexOrig >= 0)
										{
											if (nIndexCurr == -1)
											{
												if (bv32ScriptBinding[(int)ScriptBinding.Unbind])
												{
													GetScriptUnbind(structKeyObject, structColumn, true, sbScript, tablesList);
													bPassed = true;
												}
											}
											else if (lstOriginal[nIndexOrig] != lstCurrent[nIndexCurr] && bv32ScriptBinding[(int)ScriptBinding.Bind])
											{
												GetScriptUnbind(structKeyObject, structColumn, true, sbScript, tablesList);
												bPassed = true;
											}
										}
										if (nIndexCurr >= 0)
										{
											if (nIndexOrig == -1)
											{
												if (bv32ScriptBinding[(int)ScriptBinding.Bind])
												{
													GetScriptBind(structKeyObject, structColumn, true, sbScript, tablesList);
													bPassed = true;
												}
											}
											else if (lstCurrent[nIndexCurr] != lstOriginal[nIndexOrig] && bv32ScriptBinding[(int)ScriptBinding.Unbind])
											{
												GetScriptBind(structKeyObject, structColumn, true, sbScript, tablesList);
												bPassed = true;
											}
										}
									}
									// Columns found only in the baseline list are unbound when
									// Unbind is requested.
									if (bv32ScriptBinding[(int)ScriptBinding.Unbind])
									{
										for (nIndexOrig = 0; nIndexOrig < lstOriginal.Count; nIndexOrig++)
										{
											if (!lstCurrent.Contains(lstOriginal[nIndexOrig]))
											{
												GetScriptUnbind(structKeyObject, lstOriginal[nIndexOrig], true, sbScript, tablesList);
												bPassed = true;
											}
										}
									}
								}
								else if (bv32ScriptBinding[(int)ScriptBinding.Bind])
								{
									// A table bound only in the current state gets all its columns
									// bound.
									GetScriptBindAll(structKeyObject, dicslstDBObjectStructColumns[structKeyObject], true, sbScript, ref bPassed, tablesList);
								}
							}
							else if (bv32ScriptBinding[(int)ScriptBinding.Unbind])
							{
								// A table bound only in the baseline gets all its columns unbound.
								GetScriptUnbindAll(structKeyObject, dicslstDBObjectStructColumnsOriginal[structKeyObject], true, sbScript, ref bPassed, tablesList);
							}

							// Sets the working entry for this key to the baseline value, so the
							// next Compare reports a different key.
							if (structDefaultPropertiesStructTemp.BoundColumnsNames.ContainsKey(structKeyObject))
							{
								if (dicslstDBObjectStructColumnsOriginal.ContainsKey(structKeyObject))
									structDefaultPropertiesStructTemp.BoundColumnsNames[structKeyObject] = dicslstDBObjectStructColumnsOriginal[structKeyObject];
								else
									structDefaultPropertiesStructTemp.BoundColumnsNames.Remove(structKeyObject);
							}
							else if (dicslstDBObjectStructColumnsOriginal.ContainsKey(structKeyObject))
								structDefaultPropertiesStructTemp.BoundColumnsNames.Add(structKeyObject, dicslstDBObjectStructColumnsOriginal[structKeyObject]);
						}
					}
				}
			}
			// Writes one batch separator after all statements of this call, and only if at least
			// one statement was written.
			if (bPassed)
				ScriptUtils.AppendGoCommand(sbScript, ScriptOptions);
			string sOutResult = sbScript == null ? sbScriptLocal.ToString() : null;
			return sOutResult;
		}

		/// <summary>
		/// Returns the script for the object, which will bind, or unbind specified UDTs. Adds the script to the given StringBuilder, if it is not null; otherwise, returns the script.
		/// </summary>
		/// <param name="scriptBinding">Type of Action: bind, unbind, or both bind and unbind</param>
		/// <param name="sbScript">The StringBuilder to which the script will be added.</param>
		/// <returns></returns>
		string GetScriptBindOrUnbindUDTs(ScriptBinding scriptBinding, StringBuilder sbScript, Hashtable tablesList)
		{
			BitVector32 bv32ScriptBinding = new BitVector32((int)scriptBinding);
			StringBuilder sbScriptLocal = sbScript == null ? new StringBuilder() : sbScript;
			bool bPassed = false;

			// Unlike columns, UDT bindings are scripted only when bindings are enabled, regardless
			// of the RHS flag.
			if (ScriptOptions.BindingsEnabled)
			{
				if (scriptBinding != ScriptBinding.None)
				{
					// A server major version of 9 or later turns on owner qualification of the
					// type name.
					bool isSQL2005 = _trl.Connection.Version.Major >= 9;
                    List<BoundUDTPropertiesStruct> lstboundUDTPropertiesStructUDTs = this.BoundUDTsProperties;
                    List<BoundUDTPropertiesStruct> lstboundUDTPropertiesStructUDTsOriginal = this._defaultPropertiesStructOriginal.BoundUDTsProperties;
					// Full mode walks both lists; GetScriptBind and GetScriptUnbind write
					// statements only for entries whose IsBoundWith is true.
					EventHandler ehBindAll = (oUnused, eventAgsUnused) =>
					{
						if (lstboundUDTPropertiesStructUDTsOriginal != null)
						{
							if (bv32ScriptBinding[(int)ScriptBinding.Unbind] || bv32ScriptBinding[(int)ScriptBinding.UnbindAll])
							{
								foreach (BoundUDTPropertiesStruct boundUDTPropertiesStruct in lstboundUDTPropertiesStructUDTsOriginal)
									GetScriptUnbind(boundUDTPropertiesStruct, isSQL2005, false, sbScript, ref bPassed, tablesList);
							}
						}
						if (lstboundUDTPropertiesStructUDTs != null)
						{
							if (bv32ScriptBinding[(int)ScriptBinding.Bind] || bv32ScriptBinding[(int)ScriptBinding.BindAll])
							{
								foreach (BoundUDTPropertiesStruct boundUDTPropertiesStruct in lstboundUDTPropertiesStructUDTs)
									GetScriptBind(boundUDTPropertiesStruct, isSQL2005, sbScript, ref bPassed, tablesList);
							}
						}
					};

					if (bv32ScriptBinding[(int)ScriptBinding.BindAll] || bv32ScriptBinding[(int)ScriptBinding.UnbindAll] ||
						(ActionType == EnumActionType.CreateLike && ScriptOptions.ScriptForScriptPage && ScriptOptions.BindingsEnabled))
						ehBindAll(null, null);
					else
					{
                        // Diff mode converges the working list toward the baseline as the column
                        // loop does. Each pass, Compare yields one differing UDT and bCompareAll,
                        // which tells whether to compare the entry against its baseline match.
                        DefaultPropertiesStruct structDefaultPropertiesStructTemp = this._defaultPropertiesStructOriginal;
                        structDefaultPropertiesStructTemp.BoundUDTsProperties = new List<BoundUDTPropertiesStruct>(lstboundUDTPropertiesStructUDTs);

						DBObjectIDStruct structKeyObject = DBObjectIDStruct.Empty;
						BoundUDTPropertiesStruct structCurrent = BoundUDTPropertiesStruct.Empty, structOriginal = BoundUDTPropertiesStruct.Empty;
						bool bCompareAll = true;
						while (!DefaultPropertiesStruct.Compare(
							structDefaultPropertiesStructTemp, this._defaultPropertiesStructOriginal,
							out structKeyObject, out structCurrent, out bCompareAll))
						{
							if (structCurrent == BoundUDTPropertiesStruct.Empty || lstboundUDTPropertiesStructUDTs == null || lstboundUDTPropertiesStructUDTsOriginal == null)
                            {
                                ehBindAll(null, null); break;
                            }

							// The baseline entry is matched by type name and owner.
							structOriginal = BoundUDTPropertiesStruct.Empty;
							foreach (BoundUDTPropertiesStruct boundUDTPropertiesStruct in lstboundUDTPropertiesStructUDTsOriginal)
							{
								if (boundUDTPropertiesStruct.TypeName == structCurrent.TypeName && boundUDTPropertiesStruct.OwnerName == structCurrent.OwnerName)
								{
									structOriginal = boundUDTPropertiesStruct; break;
								}
							}
							if (bCompareAll)
							{
								if (structOriginal == BoundUDTPropertiesStruct.Empty)
								{
									if (bv32ScriptBinding[(int)ScriptBinding.Bind])
										GetScriptBind(structCurrent, isSQL2005, sbScript, ref bPassed, tablesList);
								}
								else
								{
									// FutureOnly is copied from the baseline before comparing, so
									// a change in FutureOnly alone produces no statement.
									BoundUDTPropertiesStruct localStructCurrentCloned = structCurrent;
									localStructCurrentCloned.FutureOnly = structOriginal.FutureOnly;
									if (localStructCurrentCloned != structOriginal)
									{
										// A type no longer bound is unbound, passing the current
										// FutureOnly, and a type now bound is bound. For example,
										// baseline T bound, current T unbound, with Unbind
										// requested, gives one sp_unbindefault for T.
										if (!structCurrent.IsBoundWith)
										{
											if (bv32ScriptBinding[(int)ScriptBinding.Unbind])
												GetScriptUnbind(structOriginal, isSQL2005, structCurrent.FutureOnly, sbScript, ref bPassed, tablesList);
										}
										else if (bv32ScriptBinding[(int)ScriptBinding.Bind])
											GetScriptBind(structCurrent, isSQL2005, sbScript, ref bPassed, tablesList);
									}
								}
							}
							else
							{
								// Without a full comparison, the baseline entry is unbound when
								// Unbind is requested.
								if(bv32ScriptBinding[(int)ScriptBinding.Unbind])
									GetScriptUnbind(structOriginal, isSQL2005, false, sbScript, ref bPassed, tablesList);
							}

							// Updates the working list for the next Compare: remove an entry that
							// has no baseline, replace it with its baseline, or add the baseline.
							if (structOriginal == BoundUDTPropertiesStruct.Empty)
								structDefaultPropertiesStructTemp.BoundUDTsProperties.Remove(structCurrent);
							else if (bCompareAll)
								structDefaultPropertiesStructTemp.BoundUDTsProperties[structDefaultPropertiesStructTemp.BoundUDTsProperties.IndexOf(structCurrent)] = structOriginal;
							else
								structDefaultPropertiesStructTemp.BoundUDTsProperties.Add(structOriginal);
						}
					}
				}
			}
			if (bPassed)
				ScriptUtils.AppendGoCommand(sbScript, ScriptOptions);
			return sbScript == null ? sbScriptLocal.ToString() : null;
		}

		/// <summary>
		/// Returns the script for the object, which will bind, or unbind specified bound columns. Adds the script to the given StringBuilder, if it is not null; otherwise, returns the script.
		/// </summary>
		/// <param name="scriptBinding">Type of Action: bind, unbind, or both bind and unbind</param>
		/// <param name="lstdbObjectIDStruct">List of dbobject structures</param>
		/// <param name="bUseOwnerName">Indicates whether owner name must be used</param>
		/// <param name="sbScript">The StringBuilder to which the script will be added.</param>
		/// <param name="bNeedSQLCommandEnd">By reference. Set to true, if "GO" command must be appended to the script</param>
		/// <returns></returns>
		public string GetScriptBindAll(DBObjectIDStruct dbObjectIDStructsKeyObject, IList<DBObjectIDStruct> ilstdbObjectIDStruct, bool bUseOwnerName, StringBuilder sbScript, ref bool bNeedSQLCommandEnd, Hashtable tablesList)
		{
			// Writes one sp_bindefault per column and sets the flag only when the list is
			// non-empty. The flag is never cleared here, so callers can accumulate it across
			// calls.
			StringBuilder sbScriptLocal = sbScript == null ? new StringBuilder() : sbScript;
			foreach (DBObjectIDStruct dbObjectIDStruct in ilstdbObjectIDStruct)
				GetScriptBind(dbObjectIDStructsKeyObject, dbObjectIDStruct, bUseOwnerName, sbScript, tablesList);
			if (ilstdbObjectIDStruct.Count > 0)
				bNeedSQLCommandEnd = true;
			string sOutResult = sbScript == null ? sbScriptLocal.ToString() : null;
			return sOutResult;
		}

		/// <summary>
		/// Returns the script for the UDT object, which will bind specified UDT. Adds the script to the given StringBuilder, if it is not null; otherwise, returns the script.
		/// </summary>
		/// <param name="structBoundUDTPropertiesStruct">The struct containing UDT's name and properties,/param>
		/// <param name="bUseOwnerName">Indicates whether owner name must be used</param>
		/// <param name="sbScript">The StringBuilder to which the script will be added.</param>
		/// <param name="bNeedSQLCommandEnd">By reference. Set to true, if "GO" command must be appended to the script</param>
		/// <returns></returns>
		public string GetScriptBind(BoundUDTPropertiesStruct boundUDTPropertiesStruct, bool bUseOwnerName, StringBuilder sbScript, ref bool bNeedSQLCommandEnd, Hashtable tablesList)
		{
			// Types not bound to this default produce nothing and leave the flag untouched.
			if (boundUDTPropertiesStruct.IsBoundWith)
			{
				// The type itself is the bound object, so the column part is
				// DBObjectIDStruct.Empty, and FutureOnly is passed through.
				DBObjectIDStruct structObjectKey = new DBObjectIDStruct(boundUDTPropertiesStruct.TypeName, boundUDTPropertiesStruct.OwnerName, ToadObjectType.TypeUDT);
				string sResult = this.GetScriptBind(structObjectKey, DBObjectIDStruct.Empty, bUseOwnerName, boundUDTPropertiesStruct.FutureOnly, sbScript, tablesList);
				bNeedSQLCommandEnd = true;
				return sResult;
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the script for the object, which will bind specified bound column. Adds the script to the given StringBuilder, if it is not null; otherwise, returns the script.
		/// </summary>
		/// <param name="dbObjectIDStructsKeyObject">Bound object to which give object will be bounded</param>
		/// <param name="dbObjectIDStructObject">Object (column) which will be bounded</param>
		/// <param name="bUseOwnerName">Indicates whether owner name must be used</param>
		/// <param name="sbScript">The StringBuilder to which the script will be added.</param>
		/// <returns></returns>
		public string GetScriptBind(DBObjectIDStruct dbObjectIDStructsKeyObject, DBObjectIDStruct dbObjectIDStructObject, bool bUseOwnerName, StringBuilder sbScript, Hashtable tablesList)
		{
			// Column bindings never use futureonly.
			return this.GetScriptBind(dbObjectIDStructsKeyObject, dbObjectIDStructObject, bUseOwnerName, false, sbScript, tablesList);
		}
		public string GetScriptBind(DBObjectIDStruct dbObjectIDStructsKeyObject, DBObjectIDStruct dbObjectIDStructObject, bool bUseOwnerName, bool bFutureOnly, StringBuilder sbScript, Hashtable tablesList)
		{
			StringBuilder sbScriptLocal = sbScript == null ? new StringBuilder() : sbScript;
			// Builds EXEC [dbo].[sp_bindefault] with @defname and @objname, plus an optional
			// futureonly argument. Both names pass through DoeUtils.DuplicateQuotas before being
			// placed inside N'...' literals. The statement ends with a line break but no batch
			// separator.
			sbScriptLocal.Append("EXEC [dbo].[sp_bindefault] @defname = N'");
			sbScriptLocal.Append(DoeUtils.DuplicateQuotas(this.GetScriptDefaultNameBracked()));
			sbScriptLocal.Append("', @objname = N'");
			sbScriptLocal.Append(DoeUtils.DuplicateQuotas(this.GetScriptBoundObjectNameBracked(dbObjectIDStructsKeyObject, dbObjectIDStructObject, bUseOwnerName, tablesList)));
			sbScriptLocal.Append("'");
			if (bFutureOnly)
				sbScriptLocal.Append(", @futureonly = N'futureonly'");
			sbScriptLocal.AppendLine();
			string sOutResult = sbScript == null ? sbScriptLocal.ToString() : null;
			return sOutResult;
		}

		/// <summary>
		/// Returns the script for the object, which will unbind specified bound columns. Adds the script to the given StringBuilder, if it is not null; otherwise, returns the script.
		/// </summary>
		/// <param name="dbObjectIDStructsKeyObject">Bound object to which give objects is bounded</param>
		/// <param name="lstdbObjectIDStruct">List of dbobject structures</param>
		/// <param name="bUseOwnerName">Indicates whether owner name must be used</param>
		/// <param name="sbScript">The StringBuilder to which the script will be added.</param>
		/// <param name="bNeedSQLCommandEnd">By reference. Set to true, if "GO" command must be appended to the script</param>
		/// <returns></returns>
		public string GetScriptUnbindAll(DBObjectIDStruct dbObjectIDStructsKeyObject, IList<DBObjectIDStruct> ilstdbObjectIDStruct, bool bUseOwnerName, StringBuilder sbScript, ref bool bNeedSQLCommandEnd, Hashtable tablesList)
		{
			// Unbinding counterpart of GetScriptBindAll, with the same flag rule.
			StringBuilder sbScriptLocal = sbScript == null ? new StringBuilder() : sbScript;
			foreach (DBObjectIDStruct dbObjectIDStruct in ilstdbObjectIDStruct)
				this.GetScriptUnbind(dbObjectIDStructsKeyObject, dbObjectIDStruct, bUseOwnerName, sbScript, tablesList);
			if (ilstdbObjectIDStruct.Count > 0)
				bNeedSQLCommandEnd = true;
			string sOutResult = sbScript == null ? sbScriptLocal.ToString() : null;
			return sOutResult;
		}

		/// <summary>
		/// Returns the script for the UDT object, which will unbind specified UDT. Adds the script to the given StringBuilder, if it is not null; otherwise, returns the script.
		/// </summary>
		/// <param name="structBoundUDTPropertiesStruct">The struct containing UDT's name and properties,/param>
		/// <param name="bUseOwnerName">Indicates whether owner name must be used</param>
		/// <param name="sbScript">The StringBuilder to which the script will be added.</param>
		/// <param name="bNeedSQLCommandEnd">By reference. Set to true, if "GO" command must be appended to the script</param>
		/// <returns></returns>
		public string GetScriptUnbind(BoundUDTPropertiesStruct boundUDTPropertiesStruct, bool bUseOwnerName, bool bFutureOnly, StringBuilder sbScript, ref bool bNeedSQLCommandEnd, Hashtable tablesList)
		{
			// Only types flagged as bound to this default are unbound, and a UDT key never adds to
			// the table list.
			if (boundUDTPropertiesStruct.IsBoundWith)
			{
				DBObjectIDStruct structObjectKey = new DBObjectIDStruct(boundUDTPropertiesStruct.TypeName, boundUDTPropertiesStruct.OwnerName, ToadObjectType.TypeUDT);
				string sResult = this.GetScriptUnbind(structObjectKey, DBObjectIDStruct.Empty, bUseOwnerName, bFutureOnly, sbScript, tablesList);
				bNeedSQLCommandEnd = true;
				return sResult;
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the script for the object, which will unbind specified bound colummn. Adds the script to the given StringBuilder, if it is not null; otherwise, returns the script.
		/// </summary>
		/// <param name="dbObjectIDStructsKeyObject">Bound object to which give object will be bounded</param>
		/// <param name="dbObjectIDStructObject">Object (column) which will be bounded</param>
		/// <param name="bUseOwnerName">Indicates whether owner name must be used</param>
		/// <param name="sbScript">The StringBuilder to which the script will be added.</param>
		/// <returns></returns>
		public string GetScriptUnbind(DBObjectIDStruct dbObjectIDStructsKeyObject, DBObjectIDStruct dbObjectIDStructObject, bool bUseOwnerName, StringBuilder sbScript, Hashtable tablesList)
		{
			return this.GetScriptUnbind(dbObjectIDStructsKeyObject, dbObjectIDStructObject, bUseOwnerName, false, sbScript, tablesList);
		}
		public string GetScriptUnbind(DBObjectIDStruct dbObjectIDStructsKeyObject, DBObjectIDStruct dbObjectIDStructObject, bool bUseOwnerName, bool bFutureOnly, StringBuilder sbScript, Hashtable tablesList)
		{
			StringBuilder sbScriptLocal = sbScript == null ? new StringBuilder() : sbScript;
			// sp_unbindefault takes only the bound object, not the default name.
			sbScriptLocal.Append("EXEC [dbo].[sp_unbindefault] @objname = N'");
			sbScriptLocal.Append(DoeUtils.DuplicateQuotas(this.GetScriptBoundObjectNameBracked(dbObjectIDStructsKeyObject, dbObjectIDStructObject, bUseOwnerName, tablesList)));
			sbScriptLocal.Append("'");
			if (bFutureOnly)
				sbScriptLocal.Append(", @futureonly = N'futureonly'");
			sbScriptLocal.AppendLine();
			string sOutResult = sbScript == null ? sbScriptLocal.ToString() : null;
			return sOutResult;
		}
		#endregion

		#region Private methods

		/// <summary>
		/// For Alter, copies the current state with the baseline's bindings substituted, so only
		/// differences outside the bindings require DROP and CREATE. A change in bindings alone
		/// returns false, while every other action type always needs CREATE.
		/// </summary>
		private bool IsCreateOrAlterNeed()
		{
			if (ActionType != EnumActionType.Alter)
				return true;
            bool isNeed = false;
            DefaultPropertiesStruct localStructCurr = this._defaultPropertiesStruct;
            localStructCurr.BoundColumnsNames = this._defaultPropertiesStructOriginal.BoundColumnsNames;
            localStructCurr.BoundUDTsProperties = this._defaultPropertiesStructOriginal.BoundUDTsProperties;
            isNeed = localStructCurr != this._defaultPropertiesStructOriginal;
			return isNeed;
		}

		private void notifyAboutChanges()
		{
			// Raised with this instance as sender and null arguments by every setter that changes
			// a value.
			OnPropertiesUpdated(this, null);
		}

		private string GetScriptDefaultNameBracked()
		{
			// The default name is schema-qualified only when the options ask for it.
			if (ScriptOptions.SchemaQualifyEnabled)
			{
				return DoeUtils.EncloseInSquareBrackets(SchemaName, DefaultName);
			}
			else
			{
				return DoeUtils.EncloseInSquareBrackets(DefaultName);
			}
		}

		private string GetScriptBoundObjectNameBracked(DBObjectIDStruct dbObjectIDStructsKeyObject, DBObjectIDStruct dbObjectIDStructObject, bool bUseOwnerName, Hashtable tablesList)
		{
			// As a side effect, every table named in a bind or unbind statement is recorded for
			// CreateNotifications; UDT keys are not recorded.
			if (dbObjectIDStructsKeyObject.ObjectType == ToadObjectType.Table)
				appendHashtable(tablesList, dbObjectIDStructsKeyObject.SchemaName, dbObjectIDStructsKeyObject.ObjectName);

			// Without the owner, the name is table plus column; with it, schema plus table plus
			// column.
			if (!bUseOwnerName)
				return DoeUtils.EncloseInSquareBrackets(dbObjectIDStructsKeyObject.ObjectName, dbObjectIDStructObject.ChildObjectName);
			return DoeUtils.EncloseInSquareBrackets(dbObjectIDStructsKeyObject.SchemaName, dbObjectIDStructsKeyObject.ObjectName, dbObjectIDStructObject.ChildObjectName);
		}

		private static void appendHashtable(Hashtable tablesList, string tableOwner, string tableName)
		{
			// The key is owner and name joined by a dot, for example dbo.Orders, so a table seen
			// twice is stored once.
			string key = string.Format("{0}.{1}", tableOwner, tableName);
			if (!tablesList.ContainsKey(key))
			{
				DBObjectIDStruct structTable = new DBObjectIDStruct(tableName, tableOwner, ToadObjectType.Table);
				tablesList.Add(key, structTable);
			}
		}

		private FilterInfo GetDBObjectNameFilter(Type typeFilter, string sNameFiltered, string sSchemaNameFiltered)
		{
			// Schema criteria apply only on server major version 9 or later.
			bool is2005 = this._trl.Connection.Version.Major >= 9;
			FilterInfo filterInfo = null;
			// No filter type means no filter, and the caller then reads the table unfiltered.
			if (typeFilter == null)
				return filterInfo;
			filterInfo = (FilterInfo)Activator.CreateInstance(typeFilter);
			if (filterInfo != null)
			{
				// The created filter is either the 2005 kind or, through the cast below, the 2K
				// kind; both get the same equality criteria.
				DBObjectName2005FilterInfo dbo2005Filter = filterInfo as DBObjectName2005FilterInfo;
				if (dbo2005Filter != null)
				{
					dbo2005Filter.ObjectName.CriteriaType = StringCriteriaType.Equal;
					dbo2005Filter.ObjectName.Criteria = sNameFiltered;
					if (is2005 && !string.IsNullOrEmpty(sSchemaNameFiltered))
					{
						dbo2005Filter.SchemaName.CriteriaType = StringCriteriaType.Equal;
						// When the schema criterion is not case sensitive, the value is lower-cased
						// before it is set.
						sSchemaNameFiltered = !dbo2005Filter.SchemaName.CaseSensitive ? sSchemaNameFiltered.ToLower() : sSchemaNameFiltered;
						dbo2005Filter.SchemaName.Criteria = sSchemaNameFiltered;
					}
				}
				else
				{
					DBObjectName2KFilterInfo dboFilter = (DBObjectName2KFilterInfo)filterInfo;
					dboFilter.ObjectName.CriteriaType = StringCriteriaType.Equal;
					dboFilter.ObjectName.Criteria = sNameFiltered;
					if (is2005 && !string.IsNullOrEmpty(sSchemaNameFiltered))
					{
						dboFilter.SchemaName.CriteriaType = StringCriteriaType.Equal;
						sSchemaNameFiltered = !dboFilter.SchemaName.CaseSensitive ? sSchemaNameFiltered.ToLower() : sSchemaNameFiltered;
						dboFilter.SchemaName.Criteria = sSchemaNameFiltered;
					}
				}
			}
			return filterInfo;
		}
		#endregion

        /// <summary>
        /// Distinct bit values let BitVector32 test each mode, and each call in this class passes a
        /// single value.
        /// </summary>
        [Flags]
		private enum ScriptBinding
		{
            None = 0,
            Bind = 1,
            Unbind = 2,
            BindAll = 4,
            UnbindAll = 8
		}

	}
}
