/*
 * Holds the editable model of one SQL Server table or table type and turns it into T-SQL for
 * create, create-like and alter. The public constructor reads server metadata through Trl objects
 * for properties, columns, extended properties, constraints and indexes. With SaveOriginalData it
 * also builds a second TableProperties as the unedited snapshot, and links each loaded column and
 * constraint to a copy bound to it. GetScript picks getCreateSQL or getAlterSQL, and the alter
 * path compares the current model against that snapshot. TestForExtendedAlter reports edits that
 * plain ALTER statements cannot express. Storage setters call AwfulTest, which may ask the user to
 * confirm, while LoadingIndicator suppresses prompts and name events during loading and scripting.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using Torritix.Common.Attributes;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Doe.Testing.Changes;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Permissions;
using Quest.Toad.SqlServer.Doe.Storage;
using Quest.Toad.SqlServer.Doe.Tables.Columns;
using Quest.Toad.SqlServer.Doe.Tables.Constraints;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Trl.Rules;
using Quest.Toad.SqlServer.Trl.Schemas;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.Trl;

#endregion

namespace Quest.Toad.SqlServer.Doe.Tables
{
	/// <summary>
	/// The snapshot instance has IsOriginalObjectCopy set, so it always reports itself as loading.
	/// Alter scripting, IsChanged and TestForExtendedAlter all read from it through
	/// _tablePropertiesOriginal.
	/// </summary>
	public sealed class TableProperties : BaseSqlObjectProperties, IObjectStorage, ITableOrViewGeneral, IToadObjectTyped
	{
		#region delegates

		/// <summary>
		/// The TableName setter raises this only when the value changes and LoadingIndicator is
		/// false. The owner and database events below fire on any change, even while loading.
		/// </summary>
		public EventHandler TableNameChanged;
		public EventHandler TableOwnerChanged;
		public EventHandler TableDatabaseChanged;
		/// <summary>
		/// Raised only through RiseEvent_ConstraintTypeChanged. The class itself never calls that
		/// method.
		/// </summary>
		public EventHandler ConstraintTypeChanged;
		/// <summary>
		/// Raised only through RiseEvent_NeedRefreshColumnGrid.
		/// </summary>
		public EventHandler NeedRefreshColumnGrid;

		/// <summary>
		///   Event for the form when something changed
		///   and the form must hide some control (PK Columns)
		///   and show some control (Ok button) and so on
		/// </summary>
		public EventHandler AwfulMessageAfter;

		/// <summary>
		///   Event for the form when something changed
		///   and the form must hide some control (PK Columns)
		///   and show some control (Ok button) and so on
		/// </summary>
		public EventHandler AwfulMessageBefore;

		#endregion

		/// <summary>
		/// Optional column cache keyed by Trl.Location. OnColumnsLoaded reads columns from it
		/// before querying the server, and stores freshly read columns back into it.
		/// </summary>
		private ColumnsIndexer _columnsIndexer;

		/// <summary>
		/// Created in OnColumnsLoaded when that method finds it null and reads columns from the
		/// server.
		/// </summary>
		private DataTypeClass2 _dtcDefault;
		private FileTableProperties _fileTableProperties;
		private bool _ansiNull = true;
		private EnumActionType _actionType = EnumActionType.Create;
		/// <summary>
		/// Becomes true once the user accepts an AwfulTest prompt. After that, further alter-mode
		/// edits on a non-system database are accepted without asking again.
		/// </summary>
		private bool _bUseScripter;
		/// <summary>
		/// Holds TableColumnProperties items. Their ArrayList index is compared with each column's
		/// ColumnPosition to detect reordering.
		/// </summary>
		private System.Collections.ArrayList _columnsList = new System.Collections.ArrayList();
		/// <summary>
		/// Columns removed in the editor. TestForExtendedAlter and ColumnIsDeletedOnlyForScripter
		/// compare its entries with the snapshot's columns.
		/// </summary>
		private System.Collections.ArrayList _columnsListDeleted = new System.Collections.ArrayList();
		private List<ConstraintProperties> _constraintList = new List<ConstraintProperties>();
		private List<ConstraintProperties> _constraintListDeleted = new List<ConstraintProperties>();
		private Quest.Toad.Db.IConnection _connection;
		private List<PartitionCompressionRecord> _compression = new List<PartitionCompressionRecord>();
		private List<PartitionCompressionRecord> _compressionByPartitions = new List<PartitionCompressionRecord>();
		/// <summary>
		/// Database of the object as it was loaded. Both the constructor and
		/// OnTablePropertiesLoaded set it, and DatabaseOriginal exposes it.
		/// </summary>
		private string _databaseOriginal = string.Empty;
		private string _defaultCollation = string.Empty;
		private string _defaultFG = string.Empty;
		/// <summary>
		/// Filled together with _defaultFG by ReadDefaultFG, so one read of the filegroup list
		/// serves both.
		/// </summary>
		private string _defultFilestreamFG = string.Empty;
		private bool _descriptionDefined;
		private bool _doNotLoadData;
		private string _filestreamFG = string.Empty;
		private string _filestreamPS = string.Empty;
		/// <summary>
		/// Points at AllowableConstraintTypesList and is passed into every ConstraintTypeClass that
		/// list creates.
		/// </summary>
		private GetConstraintTypesListDelegate _getConstraintTypesListMethod;
		private IList _ilstExtendedPropertiesCollection;
		private bool _isFileTable;
		/// <summary>
		/// True only for the snapshot. It forces LoadingIndicator to true and makes the Trl
		/// property rebuild a table Trl from the current names.
		/// </summary>
		private bool _isOriginalObjectCopy;
		private bool _isPartitioned;
		/// <summary>
		/// Partitioning state captured once in OnTablePropertiesLoaded. Later edits to
		/// IsPartitioned do not change it.
		/// </summary>
		private bool _isPartitionedOriginal;
		private bool _isSystemTable;
		private bool _isUdt;
		private bool _keepData = true;
		private bool _loading;
		/// <summary>
		/// When true, IsPartitioned reports false regardless of _isPartitioned.
		/// </summary>
		private bool _notPartitionedForever;
		/// <summary>
		/// AllowFGTxt as it stood when initialization finished. TestForExtendedAlter uses it to
		/// tell whether the table already allowed a text filegroup before the edit.
		/// </summary>
		private bool _oldOriginalAllowTextFileGroup;
		/// <summary>
		/// Stores the partition column by column Id rather than by name, so renaming the column
		/// keeps the link.
		/// </summary>
		private string _partitionColumnID = string.Empty;
		private string _partitionScheme = string.Empty;
		private bool _quotedIdentifier = true;
		private bool _saveOriginalData = true;
		private bool _scripting;
		private List<EnumDataTypeStandard> _tableColumnStandardTypes;
		private string _tableDatabase = string.Empty;
		private long _tableRowCount;
		private string _tableStorageFG = string.Empty;
		private TableProperties _tablePropertiesOriginal;
		/// <summary>
		/// Maps a Trl location to the Trl registered for cache invalidation. Only the first Trl per
		/// location is kept.
		/// </summary>
		private Dictionary<string, ITrl> _trlsForInvalidate = new Dictionary<string, ITrl>();
		private EnumActionType _udtActionType = EnumActionType.Create;
		/// <summary>
		/// Maps "owner.name" of each user-defined column type to a DBObjectIDStruct. Entries are
		/// added and never removed.
		/// </summary>
		private Hashtable _uddtHeap = new Hashtable();
		private StorageProperties _storage;
		/// <summary>
		/// Only ever incremented, so temporary rename names never repeat within one instance.
		/// </summary>
		private int _tempNameCounter;
		/// <summary>
		/// Names of table indexes that do not belong to a PK or unique constraint. It is filled
		/// only for Alter.
		/// </summary>
		private List<string> _trueIndexesList;
		private string _description = "";
		private EnumTableLockEscalation _lockEscalation;
		private string _tUdtName = string.Empty;
		private string _tUdtOwner = string.Empty;
		private string _tableName = string.Empty;
		private string _tableNameOriginal = string.Empty;
		private string _tableOwner = string.Empty;
		private string _tableOwnerOriginal = string.Empty;
		private string _textfilegroup = string.Empty;

		/// <summary>
		/// Builds only the snapshot. _saveOriginalData is false so the snapshot never builds its
		/// own snapshot. Its stored Trl is a table list Trl for the database, which the Trl getter
		/// bypasses once IsOriginalObjectCopy is set.
		/// </summary>
		private TableProperties(ITrl itrl, IConnection connection)
		{
			LoadingIndicator = true;
			ScriptOptions = new ScriptOptions();
			_connection = connection;
			_actionType = EnumActionType.Create;
			_saveOriginalData = false;
			// The parser's Schema part is used throughout this class as the database name; see
			// TableDatabase on the next lines.
			Trl = TableListTrl.GetTableListTrl(connection, itrl.Parser.Schema);
			_columnsList = new ArrayList();
			_getConstraintTypesListMethod = AllowableConstraintTypesList;
			TableDatabase = Trl.Parser.Schema;
		}

		public TableProperties(String locator, IConnection connection, EnumActionType actionType,
				EnumInitialOptions enumInitialOptions)
			: this(locator, connection, actionType, enumInitialOptions, null)
		{
		}

		/// <summary>
		/// Loads the object named by the locator. For Create it only prepares defaults. For Alter
		/// and CreateLike it reads properties, columns, extended properties, constraints and
		/// indexes, and mirrors them into the snapshot when one is kept. OnInitializationDone
		/// finishes unless DoNotLoadData is set.
		/// </summary>
		public TableProperties(String locator, IConnection connection, EnumActionType actionType,
				EnumInitialOptions enumInitialOptions, ColumnsIndexer columnsIndexer)
		{
			LoadingIndicator = true;
			_connection = connection;
			_actionType = actionType;
			_columnsIndexer = columnsIndexer;
			// BitVector32's int indexer treats its argument as a bit mask. bva[1] therefore tests
			// SaveOriginalData and bva[4] tests DoNotLoadData; options value 5 sets both to true.
			var bva = new BitVector32((int)enumInitialOptions);
			_saveOriginalData = bva[(int)EnumInitialOptions.SaveOriginalData];
			_doNotLoadData = bva[(int)EnumInitialOptions.DoNotLoadData];
			var parser = new TrlParser(locator);
			// A locator of type "UDDT" marks a user-defined table type, and that choice decides
			// which Trl classes are used below.
			IsUdt = parser.Type == "UDDT";
			if (IsUdt)
			{
				// A new object does not exist yet, so Create uses the list Trl for the database.
				// Otherwise the Trl is built from the owner in Extra[1] and the object name.
				if (actionType == EnumActionType.Create)
				{
					Trl = UddtListTrl.GetUddtListTrl(connection, parser.Schema);
				}
				else
				{
					Trl = UddtTrl.GetUddtTrl(connection, parser.Schema, parser.Extra[1], parser.DatabaseObject);
				}
			}
			else
			{
				if (actionType == EnumActionType.Create)
				{
					Trl = TableListTrl.GetTableListTrl(connection, parser.Schema);
				}
				else
				{
					Trl = TableTrl.GetTableTrl(connection, parser.Schema, parser.Extra[1], parser.DatabaseObject);
				}
			}
			_columnsList = new ArrayList();
			_getConstraintTypesListMethod = AllowableConstraintTypesList;
			TableDatabase = Trl.Parser.Schema;
			// FileTable properties are created only when the server major version is 11 or later
			// and the connection is not Azure. For Create, the file name collation starts as the
			// database collation.
			if (_connection.Version.Major >= 11 && !Quest.Toad.SqlServer.Common.Utils.IsAzure(_connection))
			{
				FileTableProps = new FileTableProperties(this);
				if (ActionType == EnumActionType.Create)
				{
					var dbTrl = DatabasePropertiesTrl.GetTrl(_connection, TableDatabase);
					FileTableProps.FileNameCollation = dbTrl.Collation;
				}
			}
			// CreateLike loads the existing object exactly like Alter. The difference comes later,
			// in OnInitializationDone and in which script path runs.
			if (ActionType == EnumActionType.Alter || ActionType == EnumActionType.CreateLike)
			{
				if (_saveOriginalData)
				{
					// The snapshot is created before any loading, so every On*Loaded method below
					// can copy values into it as they arrive.
					_tablePropertiesOriginal = new TableProperties(Trl, Connection);
					_tablePropertiesOriginal.IsOriginalObjectCopy = true;
				}
				TablePropertiesTrl tpTrl = null;
				if (IsUdt)
				{
					// For a table type, TUdtName and TUdtOwner hold the type's names, and
					// TableName and TableOwner briefly hold the backing system table's names.
					// OnInitializationDone later copies the type names back into TableName and
					// TableOwner.
					TUdtName = Trl.Parser.DatabaseObject;
					TUdtOwner = Trl.Parser.Extra[1];
					var udtPropertiesTrl = UddtPropertiesTrl.GetUddtPropertiesTrl(Connection, TableDatabase, TUdtOwner, TUdtName);
					TableName = udtPropertiesTrl.SysTableObjectName;
					TableOwner = udtPropertiesTrl.SysTableObjectSchema;
				}
				else
				{
					TableName = Trl.Parser.DatabaseObject;
					TableOwner = Trl.Parser.Extra[1];
					// For a plain table the TUdt fields mirror the table names, so the copy back
					// in OnInitializationDone leaves the names unchanged.
					TUdtName = TableName;
					TUdtOwner = TableOwner;
					// Only tables read the PROPERTIES Trl here. For table types and for
					// DoNotLoadData, tpTrl stays null and that null is passed on to
					// OnColumnsLoaded.
					if (!_doNotLoadData)
					{
						tpTrl = new TablePropertiesTrl(Trl.Location + "/PROPERTIES", Trl.Connection);
						OnTablePropertiesLoaded(tpTrl);
					}
				}
				_databaseOriginal = Trl.Parser.Schema;
				BaseExtendedPropertiesTrl userEPTrl = null;
				// Extended properties are not read on Azure, so Description stays empty there.
				if (!_doNotLoadData && !Quest.Toad.SqlServer.Common.Utils.IsAzure(Trl.Connection))
				{
					if (IsUdt)
					{
						userEPTrl = new UddtExtendedPropertiesTrl(Trl.Location + "/EXTENDEDPROPERTIES", Trl.Connection);
					}
					else
					{
						userEPTrl = new TableExtendedPropertiesTrl(Trl.Location + "/EXTENDEDPROPERTIES", Trl.Connection);
					}
					OnExtPropertiesLoaded(userEPTrl);
				}
				// The StorageFG getters return empty while partitioned, but the backing fields are
				// seeded with the database defaults. Switching partitioning off later then shows a
				// default filegroup. The snapshot's fields are cleared instead.
				if (IsPartitioned)
				{
					StorageFG = DefaultFG;
					StorageFGTxt = DefaultFG;
					StorageFGFilestream = DefaultFilestreamFG;
					if (_tablePropertiesOriginal != null)
					{
						_tablePropertiesOriginal.StorageFG = string.Empty;
						_tablePropertiesOriginal.StorageFGTxt = string.Empty;
						_tablePropertiesOriginal.StorageFGFilestream = string.Empty;
					}
				}
				// Deep copies of the compression records go into the snapshot, with the snapshot
				// passed as both CloneDeep arguments. The snapshot therefore never shares record
				// objects with the current model.
				if (_tablePropertiesOriginal != null)
				{
					_tablePropertiesOriginal.CompressionByPartitions.Clear();
					_tablePropertiesOriginal.Compression.Clear();
					foreach (var tpCompPartition in CompressionByPartitions)
					{
						_tablePropertiesOriginal.CompressionByPartitions.Add(tpCompPartition.CloneDeep(_tablePropertiesOriginal,
								_tablePropertiesOriginal));
					}
					foreach (var tpCompPartition in Compression)
					{
						_tablePropertiesOriginal.Compression.Add(tpCompPartition.CloneDeep(_tablePropertiesOriginal, _tablePropertiesOriginal));
					}
				}
				// The columns Trl is registered for invalidation even when DoNotLoadData skips
				// reading it.
				var tableLocation = TableTrl.GetTableTrlLocation(Connection, TableDatabase, TableOwner, TableName);
				var tableColumnTrl = new TableColumnTrl(tableLocation + "/COLUMNS", Trl.Connection);
				addTrlForInvalidateList(tableColumnTrl);
				if (!DoNotLoadData)
				{
					OnColumnsLoaded(tpTrl, tableColumnTrl);
				}
				TablePropertiesTrl tableProperties;
				// The partition column is set again here because the PartitionColumn setter maps
				// the name to a column Id. That mapping only works once ColumnsList has been
				// filled by OnColumnsLoaded.
				if (!IsUdt)
				{
					tableProperties = new TablePropertiesTrl(Trl.Location + "/PROPERTIES", Trl.Connection);
					if (IsPartitioned)
					{
						PartitionColumn = tableProperties.PartitionColumn;
						if (_tablePropertiesOriginal != null)
						{
							_tablePropertiesOriginal.PartitionColumn = tableProperties.PartitionColumn;
						}
					}
					// The row count is read only for Alter. CreateLike keeps zero.
					if (ActionType == EnumActionType.Alter)
					{
						TableRowCount = tableProperties.RowCount;
					}
				}
				var tableTrlLocation = TableTrl.GetTableTrlLocation(Connection, TableDatabase, TableOwner, TableName);
				var constrTrl = new TableConstraintsListTrl(tableTrlLocation + "/TABLE-CONSTRAINT", Trl.Connection);
				var tableIndexesTrl = new TableIndexesTrl(tableTrlLocation + "/INDEXES", Connection);
				PKUniqConstraintColumnsTrl constraintColumnsTrl = null;
				PKUniqConstraintOptionsTrl constraintOptionsTrl = null;
				TableCheckConstraintsTrl tableCheckConstraintsTrl = null;
				TableForeignConstraintOptionsTrl foreignConstraintTrl = null;
				TableForeignConstraintColumnsTrl tableForeignConstraintColumnsTrl = null;
				addTrlForInvalidateList(constrTrl);
				// The detail Trls for PK/UQ, check and FK constraints are created only when the
				// constraint list contains a row of that type. Otherwise they stay null, and
				// OnConstraintsAndIndexesLoaded skips that constraint type.
				if (constrTrl != null && constrTrl.FastTable != null)
				{
					if (constrTrl.FastTable.Rows != null && constrTrl.FastTable.Rows.Count > 0)
					{
						if (!DoNotLoadData)
						{
							if (CheckIsPKOrUniquePresent(constrTrl))
							{
								constraintColumnsTrl = new PKUniqConstraintColumnsTrl(tableTrlLocation + "/TABLE-CONSTRAINT-PK-COLUMNS", Connection);
								addTrlForInvalidateList(constraintColumnsTrl);
								constraintOptionsTrl = new PKUniqConstraintOptionsTrl(tableTrlLocation + "/TABLE-CONSTRAINT-PK-OPTIONS", Connection);
								addTrlForInvalidateList(constraintOptionsTrl);
							}
							if (CheckIsCheckPresent(constrTrl))
							{
								tableCheckConstraintsTrl = TableCheckConstraintsTrl.GetTableCheckConstraintsTrl(Connection, TableDatabase,
										TableOwner, TableName);
								addTrlForInvalidateList(tableCheckConstraintsTrl);
							}
							if (CheckIsFKPresent(constrTrl))
							{
								foreignConstraintTrl = TableForeignConstraintOptionsTrl.GetForeignConstraintOptionsTrl(Connection,
										TableDatabase, TableOwner, TableName);
								addTrlForInvalidateList(foreignConstraintTrl);
								tableForeignConstraintColumnsTrl = TableForeignConstraintColumnsTrl.GetTableForeignConstraintColumnsTrl(
										Connection, TableDatabase, TableOwner, TableName);
								addTrlForInvalidateList(tableForeignConstraintColumnsTrl);
							}
						}
					}
				}
				if (!DoNotLoadData)
				{
					OnConstraintsAndIndexesLoaded(constrTrl, tableIndexesTrl, constraintOptionsTrl, constraintColumnsTrl, tableCheckConstraintsTrl,
							foreignConstraintTrl, tableForeignConstraintColumnsTrl);
				}
				// On major version 10 or later, the snapshot's compression settings are copied
				// from the current StorageProperties. This expects StorageProperties.Compression
				// to hold at least one record. The per-partition list is recopied only when the
				// two counts differ.
				if (_saveOriginalData && _tablePropertiesOriginal != null && Connection.Version.Major >= 10)
				{
					if (_tablePropertiesOriginal.StorageProperties.Compression == null)
					{
						_tablePropertiesOriginal.StorageProperties.Compression = new List<PartitionCompressionRecord>();
					}
					if (_tablePropertiesOriginal.StorageProperties.Compression.Count < 1)
					{
						_tablePropertiesOriginal.StorageProperties.Compression.Add(StorageProperties.Compression[0].
								CloneDeep(_tablePropertiesOriginal, _tablePropertiesOriginal));
					}
					else
					{
						_tablePropertiesOriginal.StorageProperties.Compression[0] = StorageProperties.Compression[0].
								CloneDeep(_tablePropertiesOriginal, _tablePropertiesOriginal);
					}
					if (_tablePropertiesOriginal.StorageProperties.CompressionByPartitions == null)
					{
						_tablePropertiesOriginal.StorageProperties.CompressionByPartitions = new List<PartitionCompressionRecord>();
					}
					if (_tablePropertiesOriginal.StorageProperties.CompressionByPartitions.Count != StorageProperties.CompressionByPartitions.Count)
					{
						_tablePropertiesOriginal.StorageProperties.CompressionByPartitions.Clear();
						foreach (var partitionCompressionRecord in StorageProperties.CompressionByPartitions)
						{
							_tablePropertiesOriginal.StorageProperties.CompressionByPartitions.Add(partitionCompressionRecord.
									CloneDeep(_tablePropertiesOriginal, _tablePropertiesOriginal));
						}
					}
				}
				// For Alter, NotNullOriginal is recorded both on each column's original copy and
				// on the snapshot's columns. Later edits to NotNull can then be told apart from
				// the loaded value.
				if (ActionType == EnumActionType.Alter)
				{
					foreach (TableColumnProperties colProp in ColumnsList)
					{
						if (colProp.OrigTableColumnProp != null)
						{
							colProp.OrigTableColumnProp.NotNullOriginal = colProp.OrigTableColumnProp.NotNull;
						}
					}
					if (TablePropertiesOriginal != null)
					{
						foreach (TableColumnProperties colProp in TablePropertiesOriginal.ColumnsList)
						{
							colProp.NotNullOriginal = colProp.NotNull;
						}
					}
				}
				// The snapshot's column and constraint extended properties are initialized here.
				// Because the snapshot is an original copy, they are initialized as Alter.
				if (_tablePropertiesOriginal != null && !IsAzure)
				{
					_tablePropertiesOriginal.OnColumnsExtPropertiesLoaded();
					foreach (var constraintProperties in _tablePropertiesOriginal.ConstraintsList)
					{
						var slice = ExtendedPropsObjectInfo.GetTableConstraintInfo(Connection, TableDatabase, TableOwner, TableName,
								constraintProperties.ConstraintName);
						constraintProperties.ExtendedProperties.Initialize(EnumActionType.Alter, slice, Connection, false);
					}
					_tablePropertiesOriginal.StoragePSFilestream = StoragePSFilestream;
				}
				// A final sync runs after partition column and storage values may have changed
				// during loading. This leaves the snapshot's scalar settings equal to the freshly
				// loaded ones.
				if (_tablePropertiesOriginal != null)
				{
					_tablePropertiesOriginal.TableDatabase = TableDatabase;
					_tablePropertiesOriginal.TableOwner = TableOwner;
					_tablePropertiesOriginal.TableName = TableName;
					_tablePropertiesOriginal.Description = Description;
					_tablePropertiesOriginal.StorageFG = StorageFG;
					_tablePropertiesOriginal.StorageFGTxt = StorageFGTxt;
					_tablePropertiesOriginal.AnsiNulls = AnsiNulls;
					_tablePropertiesOriginal.QuotedIdentifier = QuotedIdentifier;
					_tablePropertiesOriginal.LockEscalation = LockEscalation;
					_tablePropertiesOriginal.PartitionColumn = PartitionColumn;
					_tablePropertiesOriginal.StoragePS = StoragePS;
					_tablePropertiesOriginal.IsPartitioned = IsPartitioned;
					_tablePropertiesOriginal.StorageFGFilestream = StorageFGFilestream;
					_tablePropertiesOriginal.StoragePSFilestream = StoragePSFilestream;
				}
			}
			// With DoNotLoadData, LoadingIndicator stays true until the caller loads the data
			// itself and calls OnInitializationDone.
			if (!DoNotLoadData)
			{
				OnInitializationDone(enumInitialOptions);
			}
		}

		/// <summary>
		/// Ends loading. For CreateLike with ReplaceUniqueNames it blanks constraint names and the
		/// FileTable directory, so the copy does not reuse names that must be unique. It then fills
		/// UddtHeap, records whether a text filegroup is allowed, and restores the object names
		/// from the TUdt fields.
		/// </summary>
		public void OnInitializationDone(EnumInitialOptions enumInitialOptions)
		{
			var bva = new BitVector32((int)enumInitialOptions);
			if (ActionType == EnumActionType.CreateLike)
			{
				var blankName = bva[(int)EnumInitialOptions.ReplaceUniqueNames];
				if (ConstraintsList != null)
				{
					if (blankName)
					{
						foreach (ConstraintProperties constrProp in ConstraintsList)
						{
							constrProp.ConstraintName = "";
						}
					}
				}
				if (FileTableProps != null)
				{
					if (blankName)
					{
						FileTableProps.FiletableDirectory = string.Empty;
					}
				}
			}
			// Registers every user-defined column type so later scripting knows which types the
			// table depends on.
			fillupUddtHeap();
			_oldOriginalAllowTextFileGroup = AllowFGTxt;
			// These names are set while LoadingIndicator is still true, so TableNameChanged does
			// not fire. LoadingIndicator is cleared only on the following line.
			TableName = TUdtName;
			TableOwner = TUdtOwner;
			LoadingIndicator = false;
		}

		/// <summary>
		/// Copies the server's table-level settings into this model, captures the original names,
		/// and mirrors everything into the snapshot. PartitionColumn set here cannot resolve yet
		/// because columns are not loaded, which is why the constructor sets it again later.
		/// </summary>
		public void OnTablePropertiesLoaded(TablePropertiesTrl tablePropertiesTrl)
		{
			_databaseOriginal = TableDatabase;
			_tableOwnerOriginal = TableOwner;
			_tableNameOriginal = TableName;
			_isSystemTable = tablePropertiesTrl.SystemTable;
			// A table counts as partitioned only on major version 9 or later, and only when both a
			// partition scheme and a partition column are reported.
			IsPartitioned = Connection.Version.Major >= 9 && !String.IsNullOrEmpty(tablePropertiesTrl.PartitionScheme)
					&& !String.IsNullOrEmpty(tablePropertiesTrl.PartitionColumn);
			_isPartitionedOriginal = IsPartitioned;
			StorageFG = tablePropertiesTrl.Filegroup;
			StorageFGTxt = tablePropertiesTrl.TextFilegroup;
			StoragePS = tablePropertiesTrl.PartitionScheme;
			AnsiNulls = tablePropertiesTrl.AnsiNullsStatus;
			// Only an explicit False turns QUOTED_IDENTIFIER off. An unavailable status is treated
			// as on.
			QuotedIdentifier = tablePropertiesTrl.QuotedIdentifierStatus == EnumBoolUnavailable.False ? false : true;
			PartitionColumn = tablePropertiesTrl.PartitionColumn;
			StorageFGFilestream = tablePropertiesTrl.FStreamFilegroup;
			StoragePSFilestream = tablePropertiesTrl.FStreamPartitionScheme;
			IsFileTable = tablePropertiesTrl.IsFileTable;
			LockEscalation = tablePropertiesTrl.LockEscalation;
			// StorageProperties is rebuilt so that it reads the settings just loaded. The model is
			// passed as both arguments.
			_storage = new StorageProperties(this, this);
			if (FileTableProps != null)
			{
				FileTableProps.FiletableDirectory = tablePropertiesTrl.FileTableDirectory;
				FileTableProps.FileNameCollation = tablePropertiesTrl.FileTableCollation;
			}
			if (_tablePropertiesOriginal != null)
			{
				_tablePropertiesOriginal.TableDatabase = TableDatabase;
				_tablePropertiesOriginal.TableOwner = TableOwner;
				_tablePropertiesOriginal.TableName = TableName;
				_tablePropertiesOriginal.Description = Description;
				_tablePropertiesOriginal.StorageFG = StorageFG;
				_tablePropertiesOriginal.StorageFGTxt = StorageFGTxt;
				_tablePropertiesOriginal.AnsiNulls = AnsiNulls;
				_tablePropertiesOriginal.QuotedIdentifier = QuotedIdentifier;
				_tablePropertiesOriginal.PartitionColumn = PartitionColumn;
				_tablePropertiesOriginal.StoragePS = StoragePS;
				_tablePropertiesOriginal.IsPartitioned = IsPartitioned;
				_tablePropertiesOriginal.StorageFGFilestream = StorageFGFilestream;
				_tablePropertiesOriginal.StoragePSFilestream = StoragePSFilestream;
				_tablePropertiesOriginal.IsFileTable = IsFileTable;
				if (FileTableProps != null)
				{
					// The snapshot gets its own FileTableProperties instance, so editing the
					// current directory or collation never changes the snapshot's values.
					_tablePropertiesOriginal.FileTableProps = new FileTableProperties(_tablePropertiesOriginal);
					_tablePropertiesOriginal.FileTableProps.FiletableDirectory = FileTableProps.FiletableDirectory;
					_tablePropertiesOriginal.FileTableProps.FileNameCollation = FileTableProps.FileNameCollation;
				}
			}
		}

		/// <summary>
		/// Fills ColumnsList from the column cache when it has entries, otherwise from the server.
		/// Columns read from the server get a copy bound to the snapshot. Afterwards it sets the
		/// partition column from the properties Trl when given, and loads column extended
		/// properties unless on Azure.
		/// </summary>
		public void OnColumnsLoaded(TablePropertiesTrl tablePropertiesTrl, TableColumnTrl tableColumnTrl)
		{
			TrlCollection colTrls = tableColumnTrl.GetTrls();
			var colIndex = 0;
			ArrayList columnList = null;
			if (_columnsIndexer != null)
			{
				columnList = _columnsIndexer.GetColumnList(Trl.Location);
			}
			if (columnList != null && columnList.Count > 0)
			{
				// Cached columns are copied and re-parented to this model, and their original link
				// is cleared. The snapshot's ColumnsList is not filled on this path.
				foreach (TableColumnProperties colPropTemp in columnList)
				{
					var colProp = colPropTemp.Copy();
					colProp.ParentTableProperties = this;
					colProp.OrigTableColumnProp = null;
					ColumnsList.Add(colProp);
				}
			}
			else
			{
				if (DtcDefault == null)
				{
					DtcDefault = new DataTypeClass2(Connection, GetDatabaseName, TableColumnStandardTypes, false);
				}
				foreach (ColumnTrl colTrl in colTrls)
				{
					var colProp = new TableColumnProperties(this);
					colProp.ColumnName = colTrl.Name;
					// 'geography', 'geometry' and 'hierarchyid' columns are not treated as user-defined types
					var origDataType = colTrl.Datatype;
					// hierarchyid, geometry and geography are compared case-insensitively and are
					// never treated as user-defined types, even when the column Trl flags them as
					// UDDT.
					var sysTypeDataType = string.Compare(origDataType, "hierarchyid", true) == 0
							|| string.Compare(origDataType, "geometry", true) == 0
							|| string.Compare(origDataType, "geography", true) == 0;
					var isUDDT = sysTypeDataType ? false : colTrl.IsUDDT;
					colProp.DataType = new DataTypeClass2(_connection, GetDatabaseName, TableColumnStandardTypes, false, origDataType);
					if (isUDDT)
					{
						// When the type name did not yield both an owner and a name, the type is
						// rebuilt as a table_ placeholder with DataTypeStandardIndicator false.
						// The owner comes from the column's type schema and the name from its
						// datatype.
						if (string.IsNullOrEmpty(colProp.DataType.UdtOwner) || string.IsNullOrEmpty(colProp.DataType.UdtName))
						{
							colProp.DataType = new DataTypeClass2(Connection, GetDatabaseName, TableColumnStandardTypes, false,
									EnumDataTypeStandard.table_);
							colProp.DataType.DataTypeStandardIndicator = false;
							colProp.DataType.UdtOwner = colTrl.TypeSchema;
							colProp.DataType.UdtName = colTrl.Datatype;
						}
					}
					if (isUDDT)
					{
						// For a user-defined type, the type's properties are read to learn whether
						// it is a CLR type. Only non-CLR types get a ParentUdtType built from
						// their base datatype.
						var uddtTrlLoc = UddtTrl.GetUddtTrlLocation(_connection, TableDatabase, colProp.DataType.UdtOwner,
								colProp.DataType.UdtName);
						var uddtTrl = new UddtPropertiesTrl(uddtTrlLoc + "/PROPERTIES", _connection);
						colProp.DataType.IsClrUdt = uddtTrl.IsCLRType;
						if (!colProp.DataType.IsClrUdt)
						{
							colProp.DataType.ParentUdtType = new DataTypeClass2(_connection, GetDatabaseName, TableColumnStandardTypes, false,
									uddtTrl.BaseDatatype);
						}
					}
					colProp.InitializeFrom(colTrl);
					// The default's name and owner as loaded are kept. Later scripting can then
					// compare them with edited values.
					colProp.DefaultObjectNameOrig = colProp.GetDefaultName();
					colProp.DefaultObjectOwnerOrig = colProp.GetDefaultOwner();
					// The original copy is bound to the snapshot, and its own OrigTableColumnProp
					// points to itself. The same object sits in the snapshot's ColumnsList, so the
					// snapshot column and the current column's original link are one instance.
					if (_tablePropertiesOriginal != null)
					{
						var colPropOrig = colProp.Copy();
						colProp.OrigTableColumnProp = colPropOrig;
						colProp.OrigTableColumnProp.ParentTableProperties = _tablePropertiesOriginal;
						colProp.OrigTableColumnProp.OrigTableColumnProp = colProp.OrigTableColumnProp;
						_tablePropertiesOriginal.ColumnsList.Add(colPropOrig);
					}
					ColumnsList.Add(colProp);
					// ColumnPosition is the zero-based load order. TestForExtendedAlter treats any
					// later mismatch with the list index as a reorder.
					colProp.ColumnPosition = colIndex;
					colIndex++;
				}
				if (_columnsIndexer != null)
				{
					_columnsIndexer.SaveColumns(Trl.Location, ColumnsList);
				}
			}
			if (tablePropertiesTrl != null)
			{
				PartitionColumn = tablePropertiesTrl.PartitionColumn;
			}
			if (!Quest.Toad.SqlServer.Common.Utils.IsAzure(Connection))
			{
				OnColumnsExtPropertiesLoaded();
			}
		}

		/// <summary>
		/// Reads the table description from the MS_Description extended property.
		/// DescriptionDefined records whether the property existed, and that decides between update
		/// and add when scripting.
		/// </summary>
		public void OnExtPropertiesLoaded(BaseExtendedPropertiesTrl baseExtendedPropertiesTrl)
		{
			DescriptionDefined = baseExtendedPropertiesTrl.ExtendedProperties.ContainsKey("MS_Description") ? true : false;
			Description = DescriptionDefined ? baseExtendedPropertiesTrl.ExtendedProperties["MS_Description"].ToString() : string.Empty;
		}

		/// <summary>
		/// Initializes each column's extended properties from a slice keyed by database, owner,
		/// table and column name. Table types use the table type column slice.
		/// </summary>
		public void OnColumnsExtPropertiesLoaded()
		{
			ExtendedPropsObjectInfo slice = null;
			foreach (TableColumnProperties tcp in ColumnsList)
			{
				if (IsUdt)
				{
					slice = ExtendedPropsObjectInfo.GetTableTypeColumnInfo(Connection, TableDatabase, TableOwner, TableName, tcp.ColumnName);
				}
				else
				{
					slice = ExtendedPropsObjectInfo.GetTableColumnInfo(Connection, TableDatabase, TableOwner, TableName, tcp.ColumnName);
				}
				// The snapshot always initializes as Alter, whatever ActionType it carries.
				var actionType = IsOriginalObjectCopy ? EnumActionType.Alter : ActionType;
				tcp.ExtendedProperties.Initialize(actionType, slice, Connection, true);
			}
		}

		/// <summary>
		/// Scans the constraint rows for a type code of "PK" or "UQ" after trimming and
		/// upper-casing. A missing Type field reads as "" and matches nothing.
		/// </summary>
		public bool CheckIsPKOrUniquePresent(TableConstraintsListTrl constrTrl)
		{
			var result = false;
			foreach (FastRow fr in constrTrl.FastTable.Rows)
			{
				var constrType = DoeUtils.ReadField(fr, "Type", "").ToString().Trim().ToUpper();
				if (string.Compare(constrType, "PK") == 0 || string.Compare(constrType, "UQ") == 0)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Same scan as CheckIsPKOrUniquePresent, looking for the check constraint code "C".
		/// </summary>
		public bool CheckIsCheckPresent(TableConstraintsListTrl constrTrl)
		{
			bool result = false;
			foreach (FastRow fr in constrTrl.FastTable.Rows)
			{
				var constrType = DoeUtils.ReadField(fr, "Type", "").ToString().Trim().ToUpper();
				if (string.Compare(constrType, "C") == 0)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Same scan, looking for the foreign key code "F".
		/// </summary>
		public bool CheckIsFKPresent(TableConstraintsListTrl constrTrl)
		{
			bool result = false;
			foreach (FastRow fr in constrTrl.FastTable.Rows)
			{
				var constrType = DoeUtils.ReadField(fr, "Type", "").ToString().Trim().ToUpper();
				if (string.Compare(constrType, "F") == 0)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Builds one ConstraintProperties per constraint row, filling type-specific details from
		/// whichever detail Trls are non-null. For Alter it keeps an original copy and mirrors one
		/// into the snapshot. Finally it records the table's indexes that are not PK/UQ
		/// constraints.
		/// </summary>
		public void OnConstraintsAndIndexesLoaded(TableConstraintsListTrl constrTrl, TableIndexesTrl tableIndexesTrl,
				PKUniqConstraintOptionsTrl constraintOptionsTrl, PKUniqConstraintColumnsTrl constraintColumnsTrl,
				TableCheckConstraintsTrl tableCheckConstraintsTrl, TableForeignConstraintOptionsTrl foreignConstraintTrl,
				TableForeignConstraintColumnsTrl tableForeignConstraintColumnsTrl)
		{
			// Indexes are keyed by name so each PK/UQ constraint can find the index of the same
			// name. Dictionary.Add throws ArgumentException if two indexes share a name.
			var dicIndexes = new Dictionary<string, IndexTrl>();
			if (tableIndexesTrl != null)
			{
				var tableIndexes = tableIndexesTrl.GetTrls();
				if (tableIndexes != null && tableIndexes.Count > 0)
				{
					foreach (IndexTrl indexTrl in tableIndexes)
					{
						dicIndexes.Add(indexTrl.Parser.DatabaseObject, indexTrl);
					}
				}
			}
			if (constrTrl != null)
			{
				if (constrTrl.FastTable.Rows != null && constrTrl.FastTable.Rows.Count > 0)
				{
					foreach (FastRow constrRow in constrTrl.FastTable.Rows)
					{
						// ItIsOldConstraint and ConstraintNameOriginal mark the constraint as
						// loaded from the server rather than added in the editor.
						var constrProp = new ConstraintProperties(this);
						constrProp.ItIsOldConstraint = true;
						constrProp.ConstraintNameOriginal = DoeUtils.ReadField(constrRow, "Name", "").ToString();
						var constrType = DoeUtils.ReadField(constrRow, "Type", "").ToString().Trim().ToUpper();
						// PK and UQ rows get details only when both the options and the columns
						// Trl exist. Otherwise the row is added with its type left unset.
						if (constraintOptionsTrl != null && constraintColumnsTrl != null &&
								(string.Compare(constrType, "PK") == 0 || string.Compare(constrType, "UQ") == 0))
						{
							if (string.Compare(constrType, "PK") == 0)
							{
								constrProp.ConstraintType = EnumConstraintType.PK;
							}
							else
							{
								constrProp.ConstraintType = EnumConstraintType.Uniq;
							}
							// -- Get Constraint's Columns --
							if (constraintColumnsTrl != null && constraintColumnsTrl.FastTable != null &&
									constraintColumnsTrl.FastTable.Rows != null && constraintColumnsTrl.FastTable.Rows.Count > 0 &&
									constraintColumnsTrl.RowCount(constrProp.ConstraintNameOriginal) > 0)
							{
								// ColumnName takes a one-based position, hence i + 1. Names that
								// do not match a column in ColumnsList are skipped.
								for (var i = 0; i < constraintColumnsTrl.RowCount(constrProp.ConstraintNameOriginal); i++)
								{
									var colName = constraintColumnsTrl.ColumnName(constrProp.ConstraintNameOriginal, i + 1);
									var direction = constraintColumnsTrl.SortDirection(constrProp.ConstraintNameOriginal, colName);
									var colId = string.Empty;
									if (!string.IsNullOrEmpty(colName))
									{
										colId = GetColumnIDByName(colName);
									}
									if (!string.IsNullOrEmpty(colId))
									{
										var constrColumnClass = new ConstraintColumnClass(this, colId);
										constrColumnClass.SortDirectionEnum = direction;
										constrProp.ConstrColumnsListOwn.Add(constrColumnClass);
									}
								}
								// -- Set Constraint's Options --
								constrProp.StorageFG = constraintOptionsTrl.Filegroup(constrProp.ConstraintNameOriginal);
								constrProp.Clustered = constraintOptionsTrl.Clustered(constrProp.ConstraintNameOriginal).ConvertToEnumBoolTriplicate();
								constrProp.PadIndex = constraintOptionsTrl.PadIndex(constrProp.ConstraintNameOriginal).ConvertToEnumBoolTriplicate();
								constrProp.Fillfactor = (EnumFillfactor)constraintOptionsTrl.Fillfactor(constrProp.ConstraintNameOriginal);
								constrProp.IgnoreDupKey = constraintOptionsTrl.IgnoreDupKey(constrProp.ConstraintNameOriginal).ConvertToEnumBoolTriplicate();
								constrProp.StatisticsNorecompute = constraintOptionsTrl.StatisticsNorecompute(constrProp.ConstraintNameOriginal).
										ConvertToEnumBoolTriplicate();
								constrProp.AllowRowLocks = constraintOptionsTrl.AllowRowLocks(constrProp.ConstraintNameOriginal).ConvertToEnumBoolTriplicate();
								constrProp.AllowPageLocks = constraintOptionsTrl.AllowPageLocks(constrProp.ConstraintNameOriginal).ConvertToEnumBoolTriplicate();
								// Storage comes from the index that shares the constraint's name.
								// A partitioned index puts its storage name into StoragePS and
								// clears StorageFG; otherwise the name goes into StorageFG. With
								// no matching index, the table's own storage is used.
								if (dicIndexes.ContainsKey(constrProp.ConstraintNameOriginal))
								{
									var indexTrl = dicIndexes[constrProp.ConstraintNameOriginal];
									constrProp.IsPartitioned = indexTrl.IsPartitioned;
									if (constrProp.IsPartitioned)
									{
										constrProp.StorageFG = string.Empty;
										constrProp.StoragePS = indexTrl.StorageName;
									}
									else
									{
										constrProp.StorageFG = indexTrl.StorageName;
										constrProp.StoragePS = string.Empty;
									}
									constrProp.PartitionColumn = indexTrl.PartitionColumn;
									constrProp.StorageFGFilestream = indexTrl.FStreamFilegroup;
									constrProp.StoragePSFilestream = indexTrl.FStreamPartitionScheme;
								}
								else
								{
									constrProp.IsPartitioned = IsPartitioned;
									constrProp.StorageFG = StorageFG;
									constrProp.StoragePS = StoragePS;
									constrProp.StorageFGFilestream = StorageFGFilestream;
									constrProp.StoragePSFilestream = StoragePSFilestream;
								}
								// A fresh StorageProperties reads the storage values just set,
								// with the constraint passed as both arguments.
								constrProp.StorageProperties = new StorageProperties(constrProp, constrProp);
							}
						}
						else if (tableCheckConstraintsTrl != null && string.Compare(constrType, "C") == 0)
						{
							constrProp.ConstraintType = EnumConstraintType.Check;
							constrProp.CheckExpression = tableCheckConstraintsTrl.CheckClause(constrProp.ConstraintNameOriginal);
							constrProp.ApplyForReplication = tableCheckConstraintsTrl.ApplyForReplication(constrProp.ConstraintNameOriginal);
							constrProp.IsEnabled = tableCheckConstraintsTrl.Enabled(constrProp.ConstraintNameOriginal);
							constrProp.IsTrusted = tableCheckConstraintsTrl.Trusted(constrProp.ConstraintNameOriginal);
						}
						else if (foreignConstraintTrl != null && tableForeignConstraintColumnsTrl != null && string.Compare(constrType, "F") == 0)
						{
							constrProp.ConstraintType = EnumConstraintType.FK;
							var foreignTblList = tableForeignConstraintColumnsTrl.GetConstraintColumns(constrProp.ConstraintNameOriginal);
							constrProp.ApplyForReplication = foreignConstraintTrl.ApplyForReplication(constrProp.ConstraintNameOriginal);
							constrProp.IsEnabled = foreignConstraintTrl.Enabled(constrProp.ConstraintNameOriginal);
							constrProp.IsTrusted = foreignConstraintTrl.Trusted(constrProp.ConstraintNameOriginal);
							constrProp.OnDelete = foreignConstraintTrl.OnDeleteAction(constrProp.ConstraintNameOriginal);
							constrProp.OnUpdate = foreignConstraintTrl.OnUpdateAction(constrProp.ConstraintNameOriginal);
							if (foreignTblList != null && foreignTblList.Count > 0)
							{
								var fr = foreignTblList[0];
								constrProp.ForeignTableNameReal = DoeUtils.ReadField(fr, "ForeignTableName", "").ToString();
								constrProp.ForeignTableOwnerReal = DoeUtils.ReadField(fr, "ForeignTableOwner", "").ToString();
								if (!string.IsNullOrEmpty(constrProp.ForeignTableNameReal) && !string.IsNullOrEmpty(constrProp.ForeignTableOwnerReal) &&
										constrProp.ForeignTableNameReal == TableName && constrProp.ForeignTableOwnerReal == TableOwner)
								{
									constrProp.FKToSelf = true;
								}
								if (!string.IsNullOrEmpty(constrProp.ForeignTableNameReal) && !string.IsNullOrEmpty(constrProp.ForeignTableOwnerReal))
								{
									foreach (FastRow fctRow in foreignTblList)
									{
										var foreignColumn = DoeUtils.ReadField(fctRow, "ForeignColumn", "").ToString();
										var ownColumn = DoeUtils.ReadField(fctRow, "OwnColumn", "").ToString();
										if (!string.IsNullOrEmpty(foreignColumn) && !string.IsNullOrEmpty(ownColumn))
										{
											constrProp.ConstrColumnsListOwn.Add(new ConstraintColumnClass(this, GetColumnIDByName(ownColumn)));
											// Self-referencing keys store the referenced columns
											// as column Ids, so renames in this table follow them.
											// Other keys store plain column names of the other
											// table.
											if (constrProp.FKToSelf)
											{
												constrProp.ForeignColumnsListAsIs.Add(GetColumnIDByName(foreignColumn));
											}
											else
											{
												constrProp.ForeignColumnsListAsIs.Add(foreignColumn);
											}
										}
									}
								}
							}
						}
						// ConstraintName starts equal to the original name. Editing it later is
						// what createConstraints detects as a rename.
						constrProp.ConstraintName = constrProp.ConstraintNameOriginal;
						ConstraintsList.Add(constrProp);
						// For Alter, the constraint keeps one copy bound to the snapshot as
						// ConstraintPropertiesOriginal, and the snapshot gets a second, separate
						// copy.
						if (ActionType == EnumActionType.Alter)
						{
							constrProp.ConstraintPropertiesOriginal = constrProp.Copy(_tablePropertiesOriginal);
							if (_tablePropertiesOriginal != null)
							{
								_tablePropertiesOriginal.ConstraintsList.Add(constrProp.Copy(_tablePropertiesOriginal));
							}
						}
						if (!Quest.Toad.SqlServer.Common.Utils.IsAzure(Connection))
						{
							var actionType = IsOriginalObjectCopy ? EnumActionType.Alter : ActionType;
							constrProp.ExtendedProperties.Initialize(actionType, ExtendedPropsObjectInfo.GetTableConstraintInfo(Connection,
									TableDatabase, TableOwner, TableName, constrProp.ConstraintNameOriginal), Connection, false);
						}
					}
				}
			}
			// Names of PK and UQ constraints are gathered so the index list can exclude the
			// indexes that back those constraints.
			var pkUniqConstrNames = new List<string>();
			foreach (var cp in ConstraintsList)
			{
				if (cp.ConstraintType == EnumConstraintType.PK || cp.ConstraintType == EnumConstraintType.Uniq)
				{
					pkUniqConstrNames.Add(cp.ConstraintName);
				}
			}
			// -- Get Table's real Indexes (without constraints) --
			if (ActionType == EnumActionType.Alter)
			{
				TrueIndexes.Clear();
				foreach (ITrl itrl in tableIndexesTrl.GetTrls())
				{
					if (!pkUniqConstrNames.Contains(itrl.Parser.DatabaseObject))
					{
						TrueIndexes.Add(itrl.Parser.DatabaseObject);
					}
				}
				if (_tablePropertiesOriginal != null)
				{
					_tablePropertiesOriginal.TrueIndexes.Clear();
					_tablePropertiesOriginal.TrueIndexes.AddRange(TrueIndexes);
				}
			}
		}

		/// <summary>
		/// Lazily creates the list so callers can always Clear or Add on it.
		/// </summary>
		public List<string> TrueIndexes
		{
			get
			{
				if (_trueIndexesList == null)
				{
					_trueIndexesList = new List<string>();
				}
				return _trueIndexesList;
			}
		}

		public bool SaveOriginalData
		{
			get
			{
				return _saveOriginalData;
			}
		}

		public bool DoNotLoadData
		{
			get
			{
				return _doNotLoadData;
			}
		}


		#region table common properties
		[Browsable(false)]
		public TableProperties TablePropertiesOriginal
		{
			get
			{
				return _tablePropertiesOriginal;
			}
		}

		[Browsable(false)]
		public DataTypeClass2 DtcDefault
		{
			get
			{
				return _dtcDefault;
			}
			set
			{
				_dtcDefault = value;
			}
		}

		/// <summary>
		/// Lazily created with the model as both arguments. OnTablePropertiesLoaded replaces it
		/// after loading.
		/// </summary>
		[Browsable(false)]
		public StorageProperties StorageProperties
		{
			get
			{
				if (_storage == null)
				{
					_storage = new StorageProperties(this, this);
				}
				return _storage;
			}
			private set
			{
				_storage = value;
			}
		}

		[Testing]
		public bool IsUdt
		{
			get
			{
				return _isUdt;
			}
			set
			{
				_isUdt = value;
			}
		}

		[Testing]
		public bool KeepData
		{
			get
			{
				return _keepData;
			}
			set
			{
				_keepData = value;
			}
		}

		public long TableRowCount
		{
			get
			{
				return _tableRowCount;
			}
			set
			{
				_tableRowCount = value;
			}
		}

		[Testing]
		public string DefaultFG
		{
			get
			{
				// ReadDefaultFG fills both default filegroups in one read. While the value stays
				// empty, for example on Azure, each access reads again.
				if (string.IsNullOrEmpty(_defaultFG))
				{
					ReadDefaultFG(ref _defaultFG, ref _defultFilestreamFG);
				}
				return _defaultFG;
			}
		}

		public string DefaultFilestreamFG
		{
			get
			{
				// Filestream defaults are read only on major version 10 or later. Earlier versions
				// keep the empty string.
				if (string.IsNullOrEmpty(_defultFilestreamFG))
				{
					if (Connection.Version.Major >= 10)
					{
						ReadDefaultFG(ref _defaultFG, ref _defultFilestreamFG);
					}
				}
				return _defultFilestreamFG;
			}
		}

        /// <summary>
        /// This property shows whether all properties of table are loading
        /// </summary>
        public bool LoadingIndicator
        {
            get
            {
                // The snapshot always reports loading, so its setters never prompt through
                // AwfulTest and never raise TableNameChanged.
                return _loading || IsOriginalObjectCopy;
            }
            set
            {
                _loading = value;
            }
        }


		#endregion

		#region table columns

		/// <summary>
		///   List of table columns
		///   every item is type TableColumnProperties class
		/// </summary>
		 [Testing]
		[TestingCollection("CreateColumn")]
		public System.Collections.ArrayList ColumnsList
		{
			get
			{
				return _columnsList;
			}
			set
			{
				_columnsList = value;
			}
		}
		#endregion

		#region constraints

		/// <summary>
		///   List of table constraints
		///   every item is type ConstraintProperties class
		/// </summary>
		[Testing]
		[TestingCollection("CreateConstraint")]
		public List<ConstraintProperties> ConstraintsList
		{
			get
			{
				return _constraintList;
			}
			set
			{
				_constraintList = value;
			}
		}

		public List<ConstraintProperties> ConstraintsListDeleted
		{
			get
			{
				return _constraintListDeleted;
			}
			set
			{
				_constraintListDeleted = value;
			}
		}
		#endregion

		public System.Collections.ArrayList ColumnsListDeleted
		{
			get
			{
				return _columnsListDeleted;
			}
			set
			{
				_columnsListDeleted = value;
			}
		}

		public IConnection Connection
		{
			get
			{
				return _connection;
			}
		}

		public override ITrl Trl
		{
			get
			{
				// The snapshot's stored Trl is the list Trl from the private constructor. Its
				// getter therefore resolves a table Trl from the current Database, TableOwner and
				// TableName on every call.
				if (IsOriginalObjectCopy)
				{
					return Quest.Toad.SqlServer.Trl.Tables.TableTrl.
							GetTableTrl(base.Trl.Connection, Database, TableOwner, TableName);
				}
				else
				{
					return base.Trl;
				}
			}
			protected set
			{
				base.Trl = value;
			}
		}

		public bool IsAzure
		{
			get
			{
				// Returns false when there is no connection.
				bool res = false;
				if (Connection != null)
				{
					res = Quest.Toad.SqlServer.Common.Utils.IsAzure(Connection);
				}
				return res;
			}
		}

		public EnumActionType UdtActionType
		{
			get
			{
				return _udtActionType;
			}
			set
			{
				_udtActionType = value;
			}
		}

		public bool IsOriginalObjectCopy
		{
			get
			{
				return _isOriginalObjectCopy;
			}
			set
			{
				_isOriginalObjectCopy = value;
			}
		}

		public bool Scripting
		{
			get
			{
				return _scripting;
			}
			set
			{
				_scripting = value;
			}
		}

		public bool IsSystemTable
		{
			get
			{
				return _isSystemTable;
			}
		}

		public bool IsFileTable
		{
			get
			{
				return _isFileTable;
			}
			set
			{
				_isFileTable = value;
			}
		}

		public EnumActionType ActionType
		{
			get
			{
				return _actionType;
			}
			set
			{
				_actionType = value;
			}
		}

		public Hashtable UddtHeap
		{
			get
			{
				return _uddtHeap;
			}
		}

		public string TUdtName
		{
			get
			{
				return _tUdtName;
			}
			set
			{
				_tUdtName = value;
			}
		}

		public string TUdtOwner
		{
			get
			{
				return _tUdtOwner;
			}
			set
			{
				_tUdtOwner = value;
			}
		}

		[Testing]
		public string TableName
		{
			get
			{
				return _tableName;
			}
			set
			{
				// Assigning the same value raises no event.
				if (_tableName != value)
				{
					_tableName = value;
					if (TableNameChanged != null && !LoadingIndicator)
					{
						TableNameChanged(this, null);
					}
				}
			}
		}

		public string TableNameOriginal
		{
			get
			{
				// Reads the name from the snapshot, and returns empty when no snapshot is kept.
				// This is separate from ObjectNameOriginal, which reads _tableNameOriginal.
				if (_tablePropertiesOriginal != null)
				{
					return _tablePropertiesOriginal.TableName;
				}
				return string.Empty;
			}
		}

		[Testing]
		public string TableOwner
		{
			get
			{
				return _tableOwner;
			}
			set
			{
				if (_tableOwner != value)
				{
					_tableOwner = value;
					// Unlike TableName, this fires even while loading.
					if (TableOwnerChanged != null)
					{
						TableOwnerChanged(this, null);
					}
				}
			}
		}

		[Testing]
		public string TableDatabase
		{
			get
			{
				return _tableDatabase;
			}
			set
			{
				if (_tableDatabase != value)
				{
					_tableDatabase = value;
					if (TableDatabaseChanged != null)
					{
						TableDatabaseChanged(this, null);
					}
				}
			}
		}

		public IEnumerable<EnumDataTypeStandard> TableColumnStandardTypes
		{
			get
			{
				// Computed once per instance from the connection, then reused for every
				// DataTypeClass2 this model creates.
				if (_tableColumnStandardTypes == null)
				{
					_tableColumnStandardTypes = GetTableColumnStandardTypes(Connection);
				}
				return _tableColumnStandardTypes;
			}
		}

		/// <summary>
		/// Returns the connection's standard types except cursor_ and table_. The remaining list is
		/// what columns are offered.
		/// </summary>
		public static List<EnumDataTypeStandard> GetTableColumnStandardTypes(IConnection iconnection)
		{
			var result = new List<EnumDataTypeStandard>();
			var dataTypesStandard = DataTypeClass2.GetStandardTypesListForConnection(iconnection);
			foreach (var dbType in dataTypesStandard)
			{
				switch (dbType)
				{
					case EnumDataTypeStandard.cursor_:
					case EnumDataTypeStandard.table_:
						continue;
					default:
						result.Add(dbType);
						break;
				}
			}
			return result;
		}

		public Dictionary<string, ITrl> TrlsForInvalidate
		{
			get
			{
				return _trlsForInvalidate;
			}
		}
		/// <summary>
		/// Keyed by location. A second Trl with the same location is ignored, so the first
		/// registration wins.
		/// </summary>
		private void addTrlForInvalidateList(ITrl trl)
		{
			if (!TrlsForInvalidate.ContainsKey(trl.Location))
			{
				TrlsForInvalidate.Add(trl.Location, trl);
			}
		}

		[Testing]
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}

		[Testing]
		public bool DescriptionDefined
		{
			get
			{
				return _descriptionDefined;
			}
			set
			{
				_descriptionDefined = value;
			}
		}

		[Testing]
		public string StorageFG
		{
			get
			{
				// An empty backing value is replaced by the database default on first read. While
				// partitioned, the getter returns empty but keeps the backing value.
				if (string.IsNullOrEmpty(_tableStorageFG))
				{
					_tableStorageFG = DefaultFG;
				}
				if (IsPartitioned)
				{
					return string.Empty;
				}
				return _tableStorageFG;
			}
			set
			{
				// A changed value asks for confirmation only when there is no clustered constraint
				// or the table is a filestream object. Otherwise it is stored without a prompt.
				// Declining the prompt keeps the old value.
				var awfulness = true;
				if (value != StorageFG)
				{
					if (!HasClusteredConstraint || IsFilestreamObject)
					{
						awfulness = AwfulTest();
					}
				}
				if (awfulness)
				{
					_tableStorageFG = value;
				}
			}
		}

		[Testing]
		public string StoragePS
		{
			get
			{
				// The stored scheme is reported only while partitioned. Otherwise the getter
				// returns empty and keeps the stored value.
				if (!IsPartitioned)
				{
					return string.Empty;
				}
				return _partitionScheme;
			}
			set
			{
				_partitionScheme = value;
			}
		}

		[Testing]
		public string StorageFGFilestream
		{
			get
			{
				// Like StorageFG, it is seeded from the database default. It is reported only for
				// a filestream object that is not partitioned.
				if (string.IsNullOrEmpty(_filestreamFG))
				{
					_filestreamFG = DefaultFilestreamFG;
				}
				if (!IsFilestreamObject || IsPartitioned)
				{
					return string.Empty;
				}
				return _filestreamFG;
			}
			set
			{
				var awfulness = true;
				// The prompt is shown only when an effective value already exists and differs.
				// Setting the first value is never confirmed.
				if (value != StorageFGFilestream && !String.IsNullOrEmpty(StorageFGFilestream))
				{
					awfulness = AwfulTest();
				}
				if (awfulness)
				{
					_filestreamFG = value;
				}
			}
		}

		/// <summary>
		/// Returns the raw filestream filegroup, ignoring partitioning and filestream state, for
		/// IsFilestreamForExtAlter.
		/// </summary>
		[Testing]
		public string FilestreamFGForExAlter
		{
			get
			{
				if (string.IsNullOrEmpty(_filestreamFG))
				{
					_filestreamFG = DefaultFilestreamFG;
				}
				return _filestreamFG;
			}
		}

		[Testing]
		public string StoragePSFilestream
		{
			get
			{
				if (!IsFilestreamObject || !IsPartitioned)
				{
					return string.Empty;
				}
				return _filestreamPS;
			}
			set
			{
				_filestreamPS = value;
			}
		}

		public string FilestreamPSForExAlter
		{
			get
			{
				return _filestreamPS;
			}
		}

		[Testing]
		public string StorageFGTxt
		{
			get
			{
				if (IsPartitioned)
				{
					return string.Empty;
				}
				return _textfilegroup;
			}
			// Any change to the text filegroup goes through AwfulTest. A declined prompt keeps the
			// old value.
			set
			{
				bool awfulness = true;
				if (_textfilegroup != value)
				{
					awfulness = AwfulTest();
				}
				if (awfulness)
				{
					_textfilegroup = value;
				}
			}
		}

		public bool HasClusteredConstraint
		{
			get
			{
				return ClusteredConstraint != null;
			}
		}

		/// <summary>
		/// Returns the first constraint whose Clustered is True, or null. HasClusteredConstraint is
		/// just a null check on this.
		/// </summary>
		public ConstraintProperties ClusteredConstraint
		{
			get
			{
				ConstraintProperties res = null;
				foreach (ConstraintProperties cp in ConstraintsList)
				{
					if (cp.Clustered == EnumBoolTriplicate.True)
					{
						res = cp;
						break;
					}
				}
				return res;
			}
		}

		[Testing]
		public string PartitionColumn
		{
			// Resolves the stored column Id to the current column name, so renames show through.
			// If that gives nothing while partitioned, the name is read from the server's
			// properties Trl and its Id is cached.
			get
			{
				string res = string.Empty;
				if (IsPartitioned)
				{
					if (!string.IsNullOrEmpty(_partitionColumnID))
					{
						TableColumnProperties tcp = GetColumnByID(_partitionColumnID);
						if (tcp != null)
						{
							res = tcp.ColumnName;
						}
					}
				}
				if (string.IsNullOrEmpty(res) && IsPartitioned)
				{
					var location = TableTrl.GetTableTrlLocation(Connection, TableDatabase, TableOwner, TableName);
					var tableProperties = new TablePropertiesTrl(location + "/PROPERTIES", Connection);
					res = tableProperties.PartitionColumn;
					_partitionColumnID = GetColumnIDByName(res);
				}
				return res;
			}
			set
			{
				// A name that matches no column leaves an empty Id, as if no partition column were
				// set.
				if (string.IsNullOrEmpty(value))
				{
					_partitionColumnID = string.Empty;
				}
				else
				{
					_partitionColumnID = GetColumnIDByName(value);
				}
			}
		}

		[Testing]
		public string PartitionColumnID
		{
			get { return _partitionColumnID; }
			set { _partitionColumnID = value; }
		}

		[Testing]
		public bool IsPartitioned
		{
			get
			{
				if (NotPartitionedForever)
				{
					return false;
				}
				return _isPartitioned;
			}
			set
			{
				// Turning partitioning on or off goes through AwfulTest. A declined prompt leaves
				// _isPartitioned unchanged.
				var awfulness = true;
				if (value != IsPartitioned)
				{
					awfulness = AwfulTest();
				}
				if (awfulness)
				{
					_isPartitioned = value;
				}
			}
		}

		[Testing]
		public bool NotPartitionedForever
		{
			get
			{
				return _notPartitionedForever;
			}
			set
			{
				_notPartitionedForever = value;
			}
		}

		[Testing]
		public bool AllowFGTxt
		{
			// True when any column has a standard large type: text, ntext, image, xml,
			// nvarchar(max), varchar(max), or a varbinary(max) that is not FILESTREAM. Only these
			// types make TEXTIMAGE_ON meaningful.
			get
			{
				var res = false;
				if (ColumnsList != null && ColumnsList.Count > 0)
				{
					foreach (TableColumnProperties tcp in ColumnsList)
					{
						if (tcp.DataType.DataTypeStandardIndicator == true)
						{
							if (tcp.DataType.DataTypeStandard == EnumDataTypeStandard.text_ ||
									tcp.DataType.DataTypeStandard == EnumDataTypeStandard.ntext_ ||
									tcp.DataType.DataTypeStandard == EnumDataTypeStandard.image_ ||
									tcp.DataType.DataTypeStandard == EnumDataTypeStandard.xml_ ||
									tcp.DataType.DataTypeStandard == EnumDataTypeStandard.nvarcharMax_ ||
									tcp.DataType.DataTypeStandard == EnumDataTypeStandard.varcharMax_ ||
									(tcp.DataType.DataTypeStandard == EnumDataTypeStandard.varbinaryMax_ && !tcp.FileStream))
							{
								res = true;
								break;
							}
						}
					}
				}
				return res;
			}
		}

		[Testing]
		public bool IsPartitionedEditable
		{
			get
			{
				// Partitioning counts as editable only for an existing object whose snapshot is
				// partitioned and which is not forced unpartitioned.
				return ActionType != EnumActionType.Create &&
						TablePropertiesOriginal.IsPartitioned && !NotPartitionedForever;
			}
		}

		public bool OriginalObjectIsPartitioned
		{
			get
			{
				return _isPartitionedOriginal;
			}
		}

		public List<PartitionCompressionRecord> Compression
		{
			get
			{
				return _compression;
			}
			set
			{
				_compression = value;
			}
		}

		public List<PartitionCompressionRecord> CompressionByPartitions
		{
			get
			{
				return _compressionByPartitions;
			}
			set
			{
				_compressionByPartitions = value;
			}
		}

		public Int64 TotalRows
		{
			get
			{
				// Row totals come from StorageProperties.CountRows over both compression lists.
				return StorageProperties.CountRows(Compression, CompressionByPartitions);
			}
		}

		[Testing]
		public bool AnsiNulls
		{
			get
			{
				return _ansiNull;
			}
			set
			{
				_ansiNull = value;
			}
		}

		[Testing]
		public bool QuotedIdentifier
		{
			get
			{
				return _quotedIdentifier;
			}
			set
			{
				_quotedIdentifier = value;
			}
		}

		public EnumTableLockEscalation LockEscalation
		{
			[DebuggerStepThrough]
			get
			{
				return _lockEscalation;
			}
			[DebuggerStepThrough]
			set
			{
				_lockEscalation = value;
			}
		}

		public bool IsFilestreamObject
		{
			get
			{
				// False before major version 10. Otherwise true when any column is a standard
				// varbinary(max) marked FILESTREAM.
				if (Connection.Version.Major < 10)
				{
					return false;
				}
				foreach (TableColumnProperties tcp in ColumnsList)
				{
					if (tcp.DataType.DataTypeStandardIndicator == true &&
							tcp.DataType.DataTypeStandard == EnumDataTypeStandard.varbinaryMax_ && tcp.FileStream == true)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsFilestreamForExtAlter
		{
			get
			{
				// Also true when a filestream filegroup or scheme is still stored, even after the
				// FILESTREAM columns are gone.
				var res = IsFilestreamObject ||
						!string.IsNullOrEmpty(FilestreamFGForExAlter) || !string.IsNullOrEmpty(FilestreamPSForExAlter);
				return res;
			}
		}

		public IList<DataTypeClass2> DataTypesAll
		{
			get
			{
				// The int_ instance exists only to reach GetAllTypesList, and the result is copied
				// into a new list.
				var dtc = new DataTypeClass2(Connection, GetDatabaseName, TableColumnStandardTypes, false, EnumDataTypeStandard.int_);
				var resList = new List<DataTypeClass2>();
				foreach (var dt in dtc.GetAllTypesList())
				{
					resList.Add(dt);
				}
				return resList;
			}
		}
		

		public IList ExtendedPropertiesCollection
		{
			get
			{
				return _ilstExtendedPropertiesCollection;
			}
			set
			{
				_ilstExtendedPropertiesCollection = value;
			}
		}

		public bool UseScripter
		{
			get
			{
				return _bUseScripter;
			}
			set
			{
				_bUseScripter = value;
			}
		}

		public FileTableProperties FileTableProps
		{
			get
			{
				return _fileTableProperties;
			}
			set
			{
				_fileTableProperties = value;
			}
		}


		/// <summary>
		/// Returns the first column whose name matches under SqlServerNamesCompare, or null. Static
		/// so it can search any column list, such as the deleted or snapshot lists.
		/// </summary>
		public static TableColumnProperties FindColumnByName(ArrayList columnsList, string columnName)
		{
			TableColumnProperties res = null;
			foreach (TableColumnProperties tcp in columnsList)
			{
				if (tcp.ColumnName.SqlServerNamesCompare(columnName) == 0)
				{
					res = tcp;
					break;
				}
			}
			return res;
		}

		/// <summary>
		/// Same match as FindColumnByName, returning the list index or -1.
		/// </summary>
		public static int FindColumnIndexByName(ArrayList columnsList, string columnName)
		{
			var res = -1;
			for (var i = 0; i < columnsList.Count; i++)
			{
				var tcp = (TableColumnProperties)columnsList[i];
				if (tcp.ColumnName.SqlServerNamesCompare(columnName) == 0)
				{
					res = i;
					break;
				}
			}
			return res;
		}

		/// <summary>
		/// For Alter, compares the create scripts of this model and the snapshot. _actionType is
		/// switched to Create directly, bypassing the setter, and switched back afterwards.
		/// GetScript clears LoadingIndicator when it ends, so the saved loading state is restored
		/// at the end. Any other action type always counts as changed.
		/// </summary>
		public bool IsChanged()
		{
			if (ActionType == EnumActionType.Alter)
			{
				var loading = LoadingIndicator;
				LoadingIndicator = true;
				_actionType = EnumActionType.Create;
				var myScript = GetScript();
				var origScript = _tablePropertiesOriginal.GetScript();
				var res = (myScript == origScript);
				// A FileTable create script lists no columns. Equal scripts are therefore compared
				// again with IsFileTable turned off on both, which brings the column lists into
				// the comparison.
				if (res && IsFileTable)
				{
					var origIsFileTable = _tablePropertiesOriginal.IsFileTable;
					_tablePropertiesOriginal.IsFileTable = false;
					IsFileTable = false;
					myScript = GetScript();
					origScript = _tablePropertiesOriginal.GetScript();
					res = (myScript == origScript);
					_tablePropertiesOriginal.IsFileTable = origIsFileTable;
					IsFileTable = true;
				}
				_actionType = EnumActionType.Alter;
				LoadingIndicator = loading;
				return !res;
			}
			return true;
		}

		/// <summary>
		/// The current list goes to this model and the original list to the snapshot, when one
		/// exists.
		/// </summary>
		public void InitializeExtendedProperties(IList ilstExtendedProperitiesCurrent, IList ilstExtendedPropertiesOriginal)
		{
			_ilstExtendedPropertiesCollection = ilstExtendedProperitiesCurrent;
			if (_tablePropertiesOriginal != null)
			{
				_tablePropertiesOriginal.ExtendedPropertiesCollection = ilstExtendedPropertiesOriginal;
			}
		}

		public string GetDatabaseName()
		{
			return _tableDatabase;
		}

		/// <summary>
		/// Numbering starts after the column count and skips taken names. With three columns and
		/// Column_4 taken, the result is Column_5.
		/// </summary>
		public string GetNewColumnName()
		{
			string res;
			int i;
			i = ColumnsList.Count;
			do
			{
				i++;
				res = "Column_" + i;
			} while (FindColumnByName(ColumnsList, res) != null);
			return res;
		}

		/// <summary>
		/// The database collation is read once and cached. An empty result is read again on the
		/// next call.
		/// </summary>
		public string GetCollationDefault()
		{
			if (string.IsNullOrEmpty(_defaultCollation))
			{
				var locDb = Quest.Toad.SqlServer.Trl.Databases.DatabaseTrl.GetDatabaseTrlLocation(_connection, Trl.Parser.Schema);
				var tpTrl = new DatabasePropertiesTrl(locDb + "/PROPERTIES", _connection);
				_defaultCollation = tpTrl.Collation;
			}
			return _defaultCollation;
		}

		public string GetAnsiNullsQuotedIdentifierScript()
		{
			return ScriptUtils.GetAnsiNullQuotedIdentifierScript(AnsiNulls, QuotedIdentifier, ScriptOptions);
		}

		/// <summary>
		/// Table types are scripted through GetUdttScript. Tables are scripted with
		/// LoadingIndicator and Scripting set, so prompts and name events stay quiet. Unnamed new
		/// constraints that later statements must reference get temporary names, which are cleared
		/// after the script is built.
		/// </summary>
		public string GetScript()
		{
			if (IsUdt)
			{
				var scrCls = GetUdttScript();
				return scrCls.Script;
			}
			LoadingIndicator = true;
			Scripting = true;
			if (IsFilestreamObject)
			{
				var m = new TableGeneralProperties(this);
				m.SetupFStreamFG();
			}
			var mainScript = "";
			var tempColumnsList = new List<string>();
			bool isComplete, isNoCheckNoTrust;
			try
			{
				if (ConstraintsList != null && ConstraintsList.Count > 0 && !IsAzure)
				{
					foreach (ConstraintProperties cp in ConstraintsList)
					{
						// A constraint needs a name when it has extended properties, or when it is
						// a check or FK that is disabled or untrusted, because later ALTER or
						// extended property statements refer to it by name.
						isComplete = cp.ExtendedProperties.Properties != null && cp.ExtendedProperties.Properties.Count > 0;
						isNoCheckNoTrust = EnumSqlServerExtensions.ContainsAny(cp.ConstraintType,
								new[] { EnumConstraintType.Check, EnumConstraintType.FK }) && (!cp.IsEnabled || !cp.IsTrusted);
						if (isComplete || isNoCheckNoTrust)
						{
							if (cp.ConstraintPropertiesOriginal == null && string.IsNullOrEmpty(cp.ConstraintName))
							{
								// Constraint Ids are recorded so the suggested names can be
								// blanked again after scripting, even when scripting threw.
								tempColumnsList.Add(cp.Id);
								cp.ConstraintName = cp.ConstraintNameSuggested;
							}
						}
					}
				}
				fillupUddtHeap();
				if (ActionType == EnumActionType.Create || ActionType == EnumActionType.CreateLike)
				{
					mainScript = getCreateSQL();
				}
				else if (ActionType == EnumActionType.Alter)
				{
					mainScript = getAlterSQL();
				}
				var sb = new StringBuilder();
				// The USE prefix is added only when the main script is longer than three
				// characters. An alter that needs the extended path yields an empty main script
				// and gets no USE line.
				if (!IsAzure && mainScript.Length > 3 && ScriptOptions.UseStatementEnabled)
				{
					sb = new StringBuilder();
					sb.AppendFormat("USE {0};", DoeUtils.EncloseInSquareBrackets(TableDatabase));
					sb.AppendLine();
					ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
				}
				sb.AppendLine(mainScript);
				mainScript = sb.ToString();
			}
			catch (Exception e)
			{
				NotificationManager.Exception(this, e, true);
			}
			foreach (var tempId in tempColumnsList)
			{
				var cp = GetConstraintByID(tempId);
				cp.ConstraintName = String.Empty;
			}
			LoadingIndicator = false;
			Scripting = false;
			return mainScript;
		}

		/// <summary>
		/// Builds a full create script in this order: SET options, existence guard, CREATE TABLE
		/// with columns and inline constraints, storage clauses, compression, lock escalation, then
		/// per-column bindings, rules and descriptions, constraint and table extended properties,
		/// and finally ALTER statements for disabled or untrusted checks and FKs.
		/// </summary>
		private string getCreateSQL()
		{
			var sb = new StringBuilder();
			if (ScriptOptions.AnsiNullsEnabled && ScriptOptions.QuotedIdentifierEnabled)
			{
				sb.AppendLine(GetAnsiNullsQuotedIdentifierScript());
			}
			if (ScriptOptions.CheckForExistenceEnabled)
			{
				ScriptUtils.GetScriptIfNotExistsObjectOpen(sb, ScriptOptions, Trl).
						AppendLine();
			}
			// A FileTable has a fixed schema, so its CREATE takes no column list. Its constraints
			// are added afterwards through createConstraints.
			var ctSql = IsFileTable ? "CREATE TABLE {0} AS FileTable" : "CREATE TABLE {0} (";
			sb.AppendFormat(ctSql, DoeUtils.OwnerDotObjectName(TableOwner, TableName, ScriptOptions));
			sb.AppendLine();
			if (!IsFileTable)
			{
				var arLst = ColumnsList;
				for (var i = 0; i < arLst.Count; i++)
				{
					var tpc = (TableColumnProperties)arLst[i];
					sb.Append(writeColumnInfo(tpc));
					if (i < arLst.Count - 1)
					{
						sb.AppendLine(",");
					}
				}
				// Inline constraints are joined to the column list with a comma only when at least
				// one constraint produced script.
				var cons = createConstraintsClause();
				if (!string.IsNullOrEmpty(cons))
				{
					sb.AppendLine(",");
					sb.AppendLine(cons);
				}
				sb.Append(")");
			}

			if (IsFileTable)
			{
				var withClause = GetWithClauseFileTable();
				if (!string.IsNullOrEmpty(withClause))
				{
					sb.AppendLine("WITH (");
					sb.AppendLine(withClause);
					sb.AppendLine(");");
				}
				if (ScriptOptions.CheckForExistenceEnabled)
				{
					sb.AppendLine().Append("END;");
				}
				ScriptUtils.AppendGo(sb, ScriptOptions);
				sb.AppendLine();
				sb.AppendLine(createConstraints());
			}
			else
			{
				if (IsPartitioned)
				{
					sb.AppendLine();
					// Closing brackets in the scheme and column names are doubled before
					// bracketing. A scheme named ps]1 becomes [ps]]1].
					sb.AppendFormat("ON [{0}]([{1}])", StoragePS.Replace("]", "]]"), PartitionColumn.Replace("]", "]]"));
				}
				else if (!string.IsNullOrEmpty(StorageFG))
				{
					sb.AppendLine();
					sb.AppendFormat("ON {0}", br(StorageFG));
				}
				if (!IsPartitioned)
				{
					// TEXTIMAGE_ON is written only when a column type allows it and the filegroup
					// is neither empty nor the None constant.
					if (AllowFGTxt && !string.IsNullOrEmpty(StorageFGTxt) && string.Compare(StorageFGTxt, ConstStrings.None) != 0)
					{
						sb.AppendLine();
						sb.AppendFormat("TEXTIMAGE_ON {0}", br(StorageFGTxt));
					}
				}
				if (Connection.Version.Major >= 10)
				{
					if (IsFilestreamObject)
					{
						if (IsPartitioned)
						{
							if (!string.IsNullOrEmpty(StoragePSFilestream))
							{
								sb.AppendLine();
								sb.AppendFormat("FILESTREAM_ON {0}", br(StoragePSFilestream));
							}
						}
						else
						{
							if (!string.IsNullOrEmpty(StorageFGFilestream))
							{
								sb.AppendLine();
								sb.AppendFormat("FILESTREAM_ON {0}", br(StorageFGFilestream));
							}
						}
					}
				}
				if (Connection.Version.Major >= 10)
				{
					// The table-level WITH (compression) clause is left out when a clustered PK or
					// unique constraint is itself scripted inline. It is kept when there is no
					// clustered constraint, or when the clustered constraint's type is disabled in
					// the script options. Azure and sparse tables never get it.
					var isWithKeyWord = !HasClusteredConstraint;
					if (HasClusteredConstraint)
					{
						isWithKeyWord = true;
						if (ClusteredConstraint.ConstraintType == EnumConstraintType.PK && ScriptOptions.PrimaryKeysEnabled)
						{
							isWithKeyWord = false;
						}
						if (ClusteredConstraint.ConstraintType == EnumConstraintType.Uniq && ScriptOptions.UniqueKeysEnabled)
						{
							isWithKeyWord = false;
						}
					}
					if (IsAzure || IsSparseTable)
					{
						isWithKeyWord = false;
					}
					if (isWithKeyWord)
					{
						sb.AppendLine();
						sb.Append("WITH (");
						sb.Append(StorageProperties.GetScript());
						sb.Append(")");
					}
				}
				sb.Append(";");
				if (ScriptOptions.CheckForExistenceEnabled)
				{
					sb.AppendLine().Append("END;");
				}
				ScriptUtils.AppendGo(sb, ScriptOptions);
				sb.AppendLine();
			}
			// Lock escalation is appended only when GetScriptLockEscalation wrote something, and a
			// line break follows only in that case.
			var lengthOnStart = sb.Length;
			GetScriptLockEscalation(sb);
			if (sb.Length != lengthOnStart)
			{
				sb.AppendLine();
			}
			if (!IsFileTable && !IsAzure)
			{
				// The options are cloned with schema qualification forced on. Default and rule
				// object names are then always written as owner.name, while the column target
				// follows the caller's setting.
				var scriptOptionsSQ = ScriptOptions.CloneDeep();
				scriptOptionsSQ.SchemaQualifyEnabled = true;
				foreach (TableColumnProperties tableColumn in ColumnsList)
				{
					if (ScriptOptions.ExtendedPropertiesEnabled && !string.IsNullOrEmpty(tableColumn.Description))
					{
						sb.Append(msDescriptionScript(TableName, TableOwner, tableColumn.ColumnName, tableColumn.Description,
								Connection, EnumActionType.Create, ScriptOptions));
						ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
					}
					tableColumn.ExtendedProperties.ObjInfo = ExtendedPropsObjectInfo.GetTableColumnInfo(Connection, TableDatabase,
							TableOwner, TableName, tableColumn.ColumnName);
					if (tableColumn.NeedBindDefault && ScriptOptions.BindingsEnabled)
					{
						sb.AppendFormat("EXEC {0}.sp_bindefault @defname={1}, @objname={2}",
								ScriptUtils.SysOrDbo(Connection), N_2Objects(tableColumn.GetDefaultOwner(),
										tableColumn.GetDefaultName(), scriptOptionsSQ),
								N_3Objects(TableOwner, TableName, tableColumn.ColumnName, ScriptOptions));
						sb.Append(";");
						ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
					}
					// A column whose user-defined type has a default bound, but which has no
					// default of its own, gets sp_unbindefault. The type's default then does not
					// stay on the new column.
					if (!tableColumn.DataType.DataTypeStandardIndicator && !string.IsNullOrEmpty(tableColumn.DataType.UdtOwner) &&
							!string.IsNullOrEmpty(tableColumn.DataType.UdtName) && string.IsNullOrEmpty(tableColumn.GetDefaultName())
							&& string.IsNullOrEmpty(tableColumn.GetDefaultOwner()) &&
							UdtIsOK(tableColumn.DataType.UdtName, tableColumn.DataType.UdtOwner))
					{
						var uddtTrl = UddtPropertiesTrl.GetUddtPropertiesTrl(Connection, GetDatabaseName(),
								tableColumn.DataType.UdtOwner, tableColumn.DataType.UdtName);
						if (!string.IsNullOrEmpty(uddtTrl.DefaultName) && !string.IsNullOrEmpty(uddtTrl.DefaultSchema))
						{
							sb.AppendFormat("EXEC {0}.sp_unbindefault {1};", ScriptUtils.SysOrDbo(Connection), N_3Objects(TableOwner, TableName,
									tableColumn.ColumnName, ScriptOptions));
							ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
						}
					}
					// A column rule is bound unless it is the same rule its user-defined type
					// already carries.
					if (!string.IsNullOrEmpty(tableColumn.RuleOwner) && !string.IsNullOrEmpty(tableColumn.RuleName) && tableColumn.AllowRule
							&& ScriptOptions.BindingsEnabled)
					{
						var needSetup = true;
						if (!tableColumn.DataType.DataTypeStandardIndicator && !string.IsNullOrEmpty(tableColumn.DataType.UdtOwner) &&
								!string.IsNullOrEmpty(tableColumn.DataType.UdtName) && UdtIsOK(tableColumn.DataType.UdtName,
										tableColumn.DataType.UdtOwner))
						{
							var uddtTrl = UddtPropertiesTrl.GetUddtPropertiesTrl(Connection, GetDatabaseName(),
									tableColumn.DataType.UdtOwner, tableColumn.DataType.UdtName);
							if (tableColumn.RuleOwner == uddtTrl.RuleSchema && tableColumn.RuleName == uddtTrl.RuleName)
							{
								needSetup = false;
							}
						}
						if (needSetup)
						{
							sb.Append(setRule(TableOwner, TableName, tableColumn.ColumnName, tableColumn.RuleOwner, tableColumn.RuleName,
									ScriptOptions, Connection));
							sb.Append(";");
							ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
						}
					}
					// A column without its own rule, whose type has one, gets setRule with an
					// empty rule name. That emits sp_unbindrule for the column.
					if (string.IsNullOrEmpty(tableColumn.RuleOwner) || string.IsNullOrEmpty(tableColumn.RuleName))
					{
						if (tableColumn.AllowRule && ScriptOptions.BindingsEnabled)
						{
							var catchIt = false;
							if (!tableColumn.DataType.DataTypeStandardIndicator && !string.IsNullOrEmpty(tableColumn.DataType.UdtOwner) &&
									!string.IsNullOrEmpty(tableColumn.DataType.UdtName) &&
									UdtIsOK(tableColumn.DataType.UdtName, tableColumn.DataType.UdtOwner))
							{
								var uddtTrl = UddtPropertiesTrl.GetUddtPropertiesTrl(Connection, GetDatabaseName(),
										tableColumn.DataType.UdtOwner, tableColumn.DataType.UdtName);
								if (!string.IsNullOrEmpty(uddtTrl.RuleName) && !string.IsNullOrEmpty(uddtTrl.RuleSchema))
								{
									catchIt = true;
								}
							}
							if (catchIt)
							{
								sb.Append(setRule(TableOwner, TableName, tableColumn.ColumnName, tableColumn.RuleOwner, tableColumn.RuleName,
										ScriptOptions, Connection));
								sb.Append(";");
								ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
							}
						}
					}
					if (ScriptOptions.ExtendedPropertiesEnabled)
					{
						tableColumn.ExtendedProperties.ObjInfo.ScriptOptions = ScriptOptions;
						var epScr = tableColumn.ExtendedProperties.GenerateScript(false);
						if (epScr.Length > 0)
						{
							sb.AppendLine(epScr);
						}
					}
				}
				// * ExtendedProperties * Constraints
				if (ScriptOptions.ExtendedPropertiesEnabled)
				{
					// Constraint extended properties are scripted only for constraint types
					// enabled in the script options. ObjInfo is rebuilt with the current names
					// first.
					foreach (ConstraintProperties tableConstr in ConstraintsList)
					{
						if ((tableConstr.ConstraintType == EnumConstraintType.Check && ScriptOptions.ChecksEnabled) ||
								(tableConstr.ConstraintType == EnumConstraintType.FK && ScriptOptions.ForeignKeysEnabled) ||
								(tableConstr.ConstraintType == EnumConstraintType.PK && ScriptOptions.PrimaryKeysEnabled) ||
								(tableConstr.ConstraintType == EnumConstraintType.Uniq && ScriptOptions.UniqueKeysEnabled))
						{
							tableConstr.ExtendedProperties.IConnection = Connection;
							tableConstr.ExtendedProperties.ObjInfo = ExtendedPropsObjectInfo.GetTableConstraintInfo(Connection, TableDatabase,
									TableOwner, TableName, tableConstr.ConstraintName);
							tableConstr.ExtendedProperties.ObjInfo.ScriptOptions = ScriptOptions;
							var epScr = tableConstr.ExtendedProperties.GenerateScript(false);
							if (epScr.Length > 0)
							{
								sb.AppendLine(epScr);
							}
						}
					}
				}
				// * ExtendedProperties * Table
				if (ScriptOptions.ExtendedPropertiesEnabled && !string.IsNullOrEmpty(Description))
				{
					sb.AppendLine();
					sb.Append(msDescriptionScript(TableName, TableOwner, null, Description, Connection, EnumActionType.Create, ScriptOptions));
					ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
				}
			}
			// On major version 9 or later, each disabled or untrusted check or FK gets an ALTER
			// TABLE statement after creation. For example, enabled but untrusted yields WITH
			// NOCHECK CHECK CONSTRAINT [name]. A single GO follows all of them.
			if (Trl.Connection.Version.Major >= 9)
			{
				int nChecks = 0;
				foreach (ConstraintProperties constraint in ConstraintsList)
				{
					if (((constraint.ConstraintType == EnumConstraintType.Check) && ScriptOptions.ChecksEnabled) ||
							((constraint.ConstraintType == EnumConstraintType.FK) && ScriptOptions.ForeignKeysEnabled))
					{
						if (!constraint.IsEnabled || !constraint.IsTrusted)
						{
							nChecks++;
							sb.AppendLine();
							var ownerMark = ScriptOptions.SchemaQualifyEnabled ? TableOwner : string.Empty;
							sb.AppendBlank(ConstStrings.SqlKeyWord_ALTER_TABLE).AppendBlank(DoeUtils.EncloseInSquareBrackets(ownerMark,
									TableName)).AppendBlank(constraint.IsTrusted ? ConstStrings.SqlKeyWord_WITH_CHECK : ConstStrings.SqlKeyWord_WITH_NOCHECK).
									AppendBlank(constraint.IsEnabled ? ConstStrings.SqlKeyWord_CHECK : ConstStrings.SqlKeyWord_NOCHECK).
									AppendBlank(ConstStrings.SqlKeyWord_CONSTRAINT).
									Append(DoeUtils.EncloseInSquareBrackets(constraint.ConstraintName));
						}
					}
				}
				if (nChecks > 0)
				{
					ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Joins the FileTable options that have values into the body of a WITH clause. The result
		/// is empty when none are set.
		/// </summary>
		private string GetWithClauseFileTable()
		{
			var sbWithClause = new StringBuilder();
			if (FileTableProps != null)
			{
				AppendWithClause(sbWithClause, "FILETABLE_DIRECTORY", FileTableProps.FiletableDirectory, "'");
				AppendWithClause(sbWithClause, "FILETABLE_COLLATE_FILENAME", FileTableProps.FileNameCollation, string.Empty);
				AppendWithClause(sbWithClause, "FILETABLE_PRIMARY_KEY_CONSTRAINT_NAME", FileTableProps.PrKeyConstraintName, "]");
				AppendWithClause(sbWithClause, "FILETABLE_STREAMID_UNIQUE_CONSTRAINT_NAME", FileTableProps.StreamIdUniqueConstraintName, "]");
				AppendWithClause(sbWithClause, "FILETABLE_FULLPATH_UNIQUE_CONSTRAINT_NAME", FileTableProps.FiletableFullpathUniqueConstraintName, "]");
			}
			return sbWithClause.ToString();
		}

		/// <summary>
		/// Writes name = value only when a value is present, with a comma line before every entry
		/// except the first. repeatSymbol is doubled inside the value. With "'" the value becomes
		/// an N'' literal, so Docs'1 becomes N'Docs''1'; with "]" it becomes a bracketed name;
		/// otherwise it is written as is.
		/// </summary>
		private void AppendWithClause(StringBuilder sb, string name, string value, string repeatSymbol)
		{
			if (!string.IsNullOrEmpty(value))
			{
				if (sb.Length > 1)
				{
					sb.AppendLine(",");
				}
				var str2 = value;
				if (!string.IsNullOrEmpty(repeatSymbol))
				{
					str2 = value.Replace(repeatSymbol, repeatSymbol + repeatSymbol);
				}
				if (repeatSymbol == "'")
				{
					sb.AppendFormat("{0} = N'{1}'", name, str2);
				}
				else if (repeatSymbol == "]")
				{
					sb.AppendFormat("{0} = [{1}]", name, str2);
				}
				else
				{
					sb.AppendFormat("{0} = {1}", name, str2);
				}
			}
		}

		/// <summary>
		/// Builds the alter script in order: drop changed or removed constraints, lock escalation,
		/// column renames, new columns, compression, default changes, column descriptions, new or
		/// changed constraints, FileTable directory, table description, check/nocheck switches,
		/// then extended properties. Dropping comes first so the later steps never meet a stale
		/// constraint.
		/// </summary>
		private string getAlterSQL()
		{
			var sb = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
			// DROP CONSTRAINTS
			var temp = "";
			bool needExtendedAlter;
			temp = dropConstraints(out needExtendedAlter);
			// When dropConstraints reports that an extended alter is needed, the whole alter
			// script is empty. The caller is left to use the extended path.
			if (needExtendedAlter)
			{
				return string.Empty;
			}
			if (temp.Length > 3)
			{
				sb.AppendLine(temp);
			}
			var lengthOnStart = sb.Length;
			GetScriptLockEscalation(sb);
			if (sb.Length != lengthOnStart)
			{
				sb.AppendLine();
			}
			// Rename columns
			temp = GetRenameColumnsScript();
			if (temp.Length > 3)
			{
				sb.AppendLine(temp);
			}
			// ADD NEW COLUMNS
			temp = sqlAddColumns();
			if (temp.Length > 3)
			{
				sb.AppendLine(temp);
			}
			// Compression changes are scripted only on non-Azure servers at major version 10 or
			// later, with a snapshot present. They are scripted only when there is no clustered
			// constraint, or when it is unchanged, since a changed clustered constraint is rebuilt
			// with its own options.
			if (!Quest.Toad.SqlServer.Common.Utils.IsAzure(Connection) && _tablePropertiesOriginal != null && Connection.Version.Major >= 10)
			{
				if (StorageProperties.CompressionIsDifferent(_tablePropertiesOriginal.StorageProperties))
				{
					if (ClusteredConstraint == null || (ClusteredConstraint.ConstraintPropertiesOriginal != null
							&& !ClusteredConstraint.IsDifferent(ClusteredConstraint.ConstraintPropertiesOriginal, false, true)))
					{
						if (string.IsNullOrEmpty(StorageProperties.ClustIndexName))
						{
							var sb1 = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
							sb1.AppendBlank(ConstStrings.SqlKeyWord_ALTER_TABLE);
							sb1.Append(DoeUtils.EncloseInSquareBrackets(TableOwner, TableName));
							// Without a clustered index name, a non-partitioned table is rebuilt
							// with StorageProperties.GetScript and an ALTER TABLE prefix. A
							// partitioned table instead gets a temporary clustered index that
							// carries the per-partition compression, which is then dropped.
							if (!IsPartitioned)
							{
								sb.AppendLine(StorageProperties.GetScript(sb1.ToString()));
							}
							else
							{
								// The temporary index name is "index_" plus the table name and the
								// current year, month, day, hour, minute, second and millisecond,
								// joined without separators.
								var indexName = string.Format("index_{0}{1}{2}{3}{4}{5}{6}{7}", TableName, System.DateTime.Now.Year,
										System.DateTime.Now.Month, System.DateTime.Now.Day, System.DateTime.Now.Hour,
										System.DateTime.Now.Minute, System.DateTime.Now.Second, System.DateTime.Now.Millisecond);
								sb.AppendFormat("CREATE CLUSTERED INDEX [{0}] ON [{1}].[{2}] ( [{3}] )",
										indexName.Replace("]", "]]"), TableOwner.Replace("]", "]]"), TableName.Replace("]", "]]"), PartitionColumn.Replace("]", "]]"));
								sb.AppendLine();
								sb.Append("WITH (");
								// The first partition record is written outside the loop so that
								// commas fall only between entries. This needs at least one
								// CompressionByPartitions record.
								sb.Append(StorageProperties.GetSingleCompressionScript(StorageProperties.CompressionByPartitions[0].CompressionType,
										StorageProperties.CompressionByPartitions[0].PartitionNumber, string.Empty));
								for (var i = 1; i < StorageProperties.CompressionByPartitions.Count; i++)
								{
									sb.AppendLine(",");
									sb.Append(StorageProperties.GetSingleCompressionScript(StorageProperties.CompressionByPartitions[i].
											CompressionType, StorageProperties.CompressionByPartitions[i].PartitionNumber, string.Empty));
								}
								sb.AppendLine(")");
								sb.AppendFormat("ON [{0}] ([{1}])", StoragePS.Replace("]", "]]"), PartitionColumn.Replace("]", "]]"));
								if (IsFilestreamObject)
								{
									sb.AppendLine();
									sb.AppendFormat("FILESTREAM_ON [{0}]", StoragePSFilestream.Replace("]", "]]"));
								}
								sb.Append(";");
								ScriptUtils.AppendGo(sb, ScriptOptions);
								sb.AppendLine();
								sb.AppendFormat("DROP INDEX [{0}].[{1}].[{2}]",
										TableOwner.Replace("]", "]]"), TableName.Replace("]", "]]"), indexName.Replace("]", "]]"));
								ScriptUtils.AppendGo(sb, ScriptOptions);
								sb.AppendLine();
							}
						}
						else
						{
							// With an existing clustered index, only that index's compression is
							// altered.
							sb.AppendLine(StorageProperties.GetScriptAlterCompressionIndex(StorageProperties.ClustIndexName,
									this.TableName, TableOwner, ScriptOptions));
						}
					}
				}
			}
			// CHANGE DEFAULT VALUES
			temp = sqlChangeColumnsDefaultValue();
			if (temp.Length > 3)
			{
				sb.AppendLine(temp);
			}
			// CREATE COMMENTS
			temp = sqlDescriptionColumns();
			if (temp.Length > 3)
			{
				sb.AppendLine(temp);
			}
			temp = createConstraints();
			if (temp.Length > 3)
			{
				sb.AppendLine(temp);
			}
			sb.AppendLine();
			sb.Append(GetChangeFileTableDirScript());
			// CHECK PROPERTIES
			if (!IsAzure && DescriptionDefined && Description != _tablePropertiesOriginal.Description.Replace("\n", "\r\n"))
			{
				sb.AppendLine(msDescriptionScript(TableName, TableOwner, null, Description, Connection, EnumActionType.Alter, ScriptOptions));
			}
			else if (!IsAzure && !DescriptionDefined && !string.IsNullOrEmpty(Description))
			{
				sb.AppendLine(msDescriptionScript(TableName, TableOwner, null, Description, Connection, EnumActionType.Create, ScriptOptions));
			}
			if (Trl.Connection.Version.Major >= 9)
			{
				var nChecks = 0;
				foreach (ConstraintProperties constraint in ConstraintsList)
				{
					if (EnumSqlServerExtensions.ContainsAny(constraint.ConstraintType, new[] { EnumConstraintType.Check, EnumConstraintType.FK }))
					{
						// New checks and FKs that are disabled or untrusted get a switch
						// statement. Existing ones get one only when their enabled or trusted flag
						// changed.
						var needTestWithNoCheck = constraint.ConstraintPropertiesOriginal == null && (!constraint.IsEnabled || !constraint.IsTrusted);
						var needTestSwitchers = constraint.ConstraintPropertiesOriginal != null &&
								(constraint.IsEnabled !=
										constraint.ConstraintPropertiesOriginal.IsEnabled ||
										constraint.IsTrusted !=
										constraint.ConstraintPropertiesOriginal.
												IsTrusted);
						if (needTestWithNoCheck || needTestSwitchers)
						{
							nChecks++;
							if (nChecks > 1)
							{
								sb.AppendLine();
							}
							sb.AppendBlank(ConstStrings.SqlKeyWord_ALTER_TABLE).AppendBlank(DoeUtils.EncloseInSquareBrackets(TableOwner, TableName)).
									AppendBlank(constraint.IsTrusted ? ConstStrings.SqlKeyWord_WITH_CHECK : ConstStrings.SqlKeyWord_WITH_NOCHECK).
									AppendBlank(constraint.IsEnabled ? ConstStrings.SqlKeyWord_CHECK : ConstStrings.SqlKeyWord_NOCHECK).
									AppendBlank(ConstStrings.SqlKeyWord_CONSTRAINT).Append(DoeUtils.EncloseInSquareBrackets(constraint.ConstraintName));
						}
					}
				}
				if (nChecks > 0)
				{
					ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
				}
			}
			// ADD COMMENTS
			if (!IsAzure)
			{
				foreach (TableColumnProperties colProp in ColumnsList)
				{
					// A column counts as new for extended properties when it has no ObjInfo yet,
					// or when it was added and renamed since ObjInfo was built. ObjInfo is then
					// refreshed to the current names before the script is generated.
					bool isNew = colProp.ExtendedProperties.ObjInfo == null
							|| (colProp.ColumnName != colProp.ExtendedProperties.ObjInfo.Level2name && colProp.OrigTableColumnProp == null);
					colProp.ExtendedProperties.ObjInfo = ExtendedPropsObjectInfo.GetTableColumnInfo(Connection, TableDatabase, TableOwner, TableName,
							colProp.ColumnName);
					string s = colProp.ExtendedProperties.GenerateScript(isNew);
					if (!string.IsNullOrEmpty(s))
					{
						sb.AppendLine(s);
					}
				}
				foreach (var cp in ConstraintsList)
				{
					// A constraint counts as new when it has no ObjInfo or its name no longer
					// matches ObjInfo's level-2 name.
					var isnew = (cp.ExtendedProperties.ObjInfo == null || cp.ConstraintName != cp.ExtendedProperties.ObjInfo.Level2name);
					cp.ExtendedProperties.ObjInfo = ExtendedPropsObjectInfo.GetTableConstraintInfo(Connection, TableDatabase, TableOwner, TableName,
							cp.ConstraintName);
					var s = cp.ExtendedProperties.GenerateScript(isnew);
					if (!string.IsNullOrEmpty(s))
					{
						sb.AppendLine(s);
					}
				}
			}
			// SET ANSI_NULLS/QUOTED_IDENTIFIER is put in front only when the script has more than
			// five characters, so an unchanged table still yields an empty script.
			if (sb.Length > 5)
			{
				if (ScriptOptions.AnsiNullsEnabled && ScriptOptions.QuotedIdentifierEnabled)
				{
					var temp1 = sb.ToString();
					sb.Length = 0;
					sb.AppendLine(GetAnsiNullsQuotedIdentifierScript());
					sb.Append(temp1);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Drops every snapshot constraint that is gone from the current model or differs from it.
		/// It returns empty and sets needExtAlter instead when a dropped PK or unique constraint
		/// belongs to a filestream table, or covers a column that some FK depends on.
		/// </summary>
		private string dropConstraints(out bool needExtAlter)
		{
			needExtAlter = false;
			if (_tablePropertiesOriginal == null)
			{
				return string.Empty;
			}
			var sb = new StringBuilder();
			var arrConstrIds = new List<ConstraintProperties>();
			foreach (var cpOrig in _tablePropertiesOriginal.ConstraintsList)
			{
				var cpCur = GetConstraintByID(cpOrig.Id);
				if (cpCur == null)
				{
					arrConstrIds.Add(cpOrig);
				}
				else if (cpCur.IsDifferent(cpOrig, true, true))
				{
					arrConstrIds.Add(cpOrig);
				}
			}
			var hashColumns = new Hashtable();
			foreach (var constrId in arrConstrIds)
			{
				if (constrId.ConstraintType == EnumConstraintType.PK ||
						constrId.ConstraintType == EnumConstraintType.Uniq)
				{
					if (IsFilestreamObject)
					{
						needExtAlter = true;
						return string.Empty;
					}
					// Columns of dropped PK/UQ constraints are gathered once each by column Id, so
					// each column's FK dependencies are queried only once.
					foreach (ConstraintColumnClass ccc in constrId.ConstrColumnsListOwnReal)
					{
						var tcp = GetColumnByID(ccc.ColumnID);
						if (tcp != null && !hashColumns.ContainsKey(tcp.Id))
						{
							hashColumns.Add(tcp.Id, tcp);
						}
					}
				}
			}
			foreach (TableColumnProperties tcp in hashColumns.Values)
			{
				var ctrlProperties = FKDependencesForColumn(tcp.ColumnName);
				// A non-null result from FKDependencesForColumn counts as a dependency and stops
				// the plain drop.
				if (ctrlProperties != null)
				{
					needExtAlter = true;
					return string.Empty;
				}
			}
			foreach (var cotrRecSet in arrConstrIds)
			{
				sb.AppendLine();
				// The drop uses the snapshot constraint's name, which is the name the server
				// knows.
				sb.AppendBlank(ConstStrings.SqlKeyWord_ALTER_TABLE).
						AppendLine(DoeUtils.Schema_Object(TableOwner, TableName));
				sb.AppendBlank(ConstStrings.SqlKeyWord_DROP).AppendBlank(ConstStrings.SqlKeyWord_CONSTRAINT).
						AppendLine(DoeUtils.EncloseInSquareBrackets(cotrRecSet.ConstraintName));
				ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
			}
			return sb.ToString();
		}

		/// <summary>
		/// Writes ALTER TABLE ... SET (LOCK_ESCALATION = ...) on 2008-or-later platforms. Create
		/// and CreateLike always write it, and Alter writes it only when the value differs from the
		/// snapshot's. It returns the same builder so calls can chain.
		/// </summary>
		private StringBuilder GetScriptLockEscalation(StringBuilder sbScript)
		{
			if (SSPlatforms.Is2008OrLater)
			{
				if (ActionType != EnumActionType.Alter || LockEscalation != TablePropertiesOriginal.LockEscalation)
				{
					sbScript.AppendBlank(ConstStrings.SqlKeyWord_ALTER_TABLE).AppendBlank(DoeUtils.EncloseInSquareBrackets(TableOwner, TableName)).
							AppendBlank(ConstStrings.SqlKeyWord_SET).Append(ConstStrings.SqlDelimiter_RoundOpen).
							AppendBlank("LOCK_ESCALATION").AppendBlank(ConstStrings.SqlDelimiter_Assignment);
					sbScript.Append(Torritix.Common.Attributes.AttributeUtils.GetScriptString(LockEscalation)).Append(ConstStrings.SqlDelimiter_RoundClose);
					ScriptUtils.AppendSemicolumnAndGo(sbScript, ScriptOptions);
				}
			}
			return sbScript;
		}

		/// <summary>
		/// A single rename goes straight from the old name to the new one. Several renames go
		/// through temporary names first, so swapped names never collide: A→B and B→A become
		/// A→Tmp1, B→Tmp2, Tmp1→B, Tmp2→A.
		/// </summary>
		public string GetRenameColumnsScript()
		{
			var sb = new StringBuilder();
			var arRenames = new List<RenameParam>();
			RenameParam reNameParam;
			foreach (TableColumnProperties tableColumnProp in ColumnsList)
			{
				if (tableColumnProp.OrigTableColumnProp != null && tableColumnProp.OrigTableColumnProp.ColumnName.
						SqlServerNamesCompare(tableColumnProp.ColumnName) != 0)
				{
					reNameParam = new RenameParam();
					reNameParam.OldName = tableColumnProp.OrigTableColumnProp.ColumnName;
					reNameParam.NewName = tableColumnProp.ColumnName;
					// A temporary name is drawn for every rename, even when only one rename ends
					// up not using it.
					reNameParam.TmpName = getUniqColumnName();
					arRenames.Add(reNameParam);
				}
			}
			if (arRenames.Count < 1)
			{
				return string.Empty;
			}
			if (arRenames.Count == 1)
			{
				var renameParam = arRenames[0];
				// The old name is qualified with owner and table, as sp_rename needs to find the
				// column. The new name is a bare column name.
				var olbName = DoeUtils.Db_Schema_Object(TableOwner, TableName, renameParam.OldName);
				var newName = renameParam.NewName;
				sb.AppendLine();
				sb.Append(GetRenameColScript(olbName, newName));
				ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
				return sb.ToString();
			}
			foreach (RenameParam renameParam in arRenames)
			{
				var oldName = DoeUtils.Db_Schema_Object(TableOwner, TableName, renameParam.OldName);
				var tmpName = renameParam.TmpName;
				sb.AppendLine();
				sb.Append(GetRenameColScript(oldName, tmpName));
				ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
			}
			foreach (RenameParam renameParam in arRenames)
			{
				var tmpName = DoeUtils.Db_Schema_Object(TableOwner, TableName, renameParam.TmpName);
				var newName = renameParam.NewName;
				sb.Append(GetRenameColScript(tmpName, newName));
				ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
			}
			return sb.ToString();
		}

		/// <summary>
		/// N wraps both names as script string literals for sp_rename, with an object type of
		/// COLUMN.
		/// </summary>
		private string GetRenameColScript(string oldName, string newName)
		{
			return string.Format("EXECUTE {0}.sp_rename @objname = {1}, @newname = {2}, @objtype = 'COLUMN'",
					ScriptUtils.SysOrDbo(Connection), N(oldName), N(newName));
		}

		/// <summary>
		/// Emits ALTER TABLE ... SET (FILETABLE_DIRECTORY = N'...') only for an altered FileTable
		/// whose directory differs from the snapshot's. The builder is reused after the clause is
		/// taken out of it.
		/// </summary>
		public string GetChangeFileTableDirScript()
		{
			if (IsFileTable && ActionType == EnumActionType.Alter && FileTableProps != null && TablePropertiesOriginal != null &&
					TablePropertiesOriginal.FileTableProps != null && FileTableProps.FiletableDirectory != TablePropertiesOriginal.FileTableProps.
					FiletableDirectory)
			{
				var sb = new StringBuilder();
				AppendWithClause(sb, "FILETABLE_DIRECTORY", FileTableProps.FiletableDirectory, "'");
				var withClause = sb.ToString();
				sb.Length = 0;
				sb.AppendBlank(ConstStrings.SqlKeyWord_ALTER_TABLE);
				sb.AppendLine(DoeUtils.OwnerDotObjectName(TableOwner, TableName, ScriptOptions));
				sb.AppendFormat("SET ( {0} );", withClause);
				sb.AppendLine();
				return sb.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Adds every column with no original link. On major versions below 9, a NOT NULL column
		/// without formula, default, identity, timestamp, image or text type is added as nullable
		/// first and then altered to NOT NULL. Bound defaults use futureonly, and rules are bound
		/// for non-computed columns or on older servers.
		/// </summary>
		private string sqlAddColumns()
		{
			var sb = new StringBuilder();
			var sq = ScriptOptions.CloneDeep();
			sq.SchemaQualifyEnabled = true;
			foreach (TableColumnProperties tableColumnProperties in ColumnsList)
			{
				if (tableColumnProperties.OrigTableColumnProp == null)
				{
					sb.AppendLine();
					bool hasDataTypeStandard = false;
					if (tableColumnProperties.DataType.DataTypeStandardIndicator && tableColumnProperties.DataType.DataTypeStandard ==
							EnumDataTypeStandard.timestamp_)
					{
						hasDataTypeStandard = true;
					}
					bool imageDataTypeStandard = false;
					if (tableColumnProperties.DataType.DataTypeStandardIndicator && tableColumnProperties.DataType.DataTypeStandard ==
							EnumDataTypeStandard.image_)
					{
						imageDataTypeStandard = true;
					}
					bool hasTextDataTypeStandard = false;
					if (tableColumnProperties.DataType.DataTypeStandardIndicator)
					{
						if (tableColumnProperties.DataType.DataTypeStandard == EnumDataTypeStandard.text_
								|| tableColumnProperties.DataType.DataTypeStandard == EnumDataTypeStandard.ntext_)
						{
							hasTextDataTypeStandard = true;
						}
					}
					if (Connection.Version.Major < 9 && tableColumnProperties.NotNull && string.IsNullOrEmpty(tableColumnProperties.Formula) &&
							string.IsNullOrEmpty(tableColumnProperties.DefaultValueOrBinding) && !tableColumnProperties.Identity && !hasDataTypeStandard &&
							!imageDataTypeStandard && !hasTextDataTypeStandard)
					{
						sb.AppendBlank(ConstStrings.SqlKeyWord_ALTER_TABLE).AppendBlank(DoeUtils.Schema_Object(TableOwner, TableName)).
								AppendBlank("ADD").AppendLine(writeColumnInfo(tableColumnProperties, false));
						ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
						sb.AppendBlank(ConstStrings.SqlKeyWord_ALTER_TABLE);
						sb.AppendBlank(DoeUtils.Schema_Object(TableOwner, TableName));
						sb.Append(alterColumnClauseSql2000(tableColumnProperties, true));
						ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
					}
					else
					{
						sb.AppendBlank(ConstStrings.SqlKeyWord_ALTER_TABLE).AppendBlank(DoeUtils.Schema_Object(TableOwner, TableName)).
								AppendBlank("ADD").Append(writeColumnInfo(tableColumnProperties));
						ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
					}
					if (tableColumnProperties.NeedBindDefault)
					{
						sb.AppendFormat("EXEC {0}.sp_bindefault @defname={1}, @objname={2}, @futureonly='futureonly'",
								ScriptUtils.SysOrDbo(Connection), N_2Objects(tableColumnProperties.GetDefaultOwner(),
										tableColumnProperties.GetDefaultName(), sq),
								N_3Objects(TableOwner, TableName, tableColumnProperties.ColumnName, ScriptOptions));
						ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
					}
					if (!string.IsNullOrEmpty(tableColumnProperties.RuleName))
					{
						if (string.IsNullOrEmpty(tableColumnProperties.Formula) || Connection.Version.Major < 9)
						{
							sb.Append(setRule(TableOwner, TableName, tableColumnProperties.ColumnName, tableColumnProperties.RuleOwner,
									tableColumnProperties.RuleName, ScriptOptions, Connection));
							sb.Append(";");
							ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
						}
					}
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// For existing columns whose default changed, drops the old default and adds the new one
		/// if present. New columns of a user-defined type without their own default unbind the
		/// type's default. Rule changes are applied for non-computed columns, or on servers below
		/// major version 9.
		/// </summary>
		private string sqlChangeColumnsDefaultValue()
		{
			var sb = new StringBuilder();
			foreach (TableColumnProperties tableColumnProperties in ColumnsList)
			{
				if (tableColumnProperties.OrigTableColumnProp != null)
				{
					if (tableColumnProperties.DefaultValueOrBinding != tableColumnProperties.OrigTableColumnProp.DefaultValueOrBinding)
					{
						sb.AppendLine();
						sb.AppendLine(dropColumnDefault(tableColumnProperties));
						if (!string.IsNullOrEmpty(tableColumnProperties.DefaultValueOrBinding))
						{
							sb.AppendLine(createColumnDefault(tableColumnProperties));
						}
					}
				}
				if (tableColumnProperties.OrigTableColumnProp == null && !tableColumnProperties.DataType.DataTypeStandardIndicator &&
						!string.IsNullOrEmpty(tableColumnProperties.DataType.UdtOwner) && !string.IsNullOrEmpty(tableColumnProperties.DataType.UdtName))
				{
					if (string.IsNullOrEmpty(tableColumnProperties.GetDefaultName())
							&& string.IsNullOrEmpty(tableColumnProperties.GetDefaultOwner()))
					{
						if (UdtIsOK(tableColumnProperties.DataType.UdtName, tableColumnProperties.DataType.UdtOwner))
						{
							var uddtTrl = UddtPropertiesTrl.GetUddtPropertiesTrl(Connection, GetDatabaseName(), tableColumnProperties.DataType.UdtOwner,
									tableColumnProperties.DataType.UdtName);
							if (!string.IsNullOrEmpty(uddtTrl.DefaultName) && !string.IsNullOrEmpty(uddtTrl.DefaultSchema))
							{
								sb.AppendFormat("EXEC {0}.sp_unbindefault {1};", ScriptUtils.SysOrDbo(Connection), N_3Objects(TableOwner, TableName,
										tableColumnProperties.ColumnName, ScriptOptions));
								ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
							}
						}
					}
				}
				if (Connection.Version.Major < 9 || string.IsNullOrEmpty(tableColumnProperties.Formula))
				{
					if (tableColumnProperties.OrigTableColumnProp != null)
					{
						if (tableColumnProperties.RuleOwner != tableColumnProperties.OrigTableColumnProp.RuleOwner
								|| tableColumnProperties.RuleName != tableColumnProperties.OrigTableColumnProp.RuleName)
						{
							// An existing rule is replaced or removed: setRule with an empty name
							// emits sp_unbindrule. A rule on a column that had none is bound.
							if (!string.IsNullOrEmpty(tableColumnProperties.OrigTableColumnProp.RuleName))
							{
								sb.Append(setRule(TableOwner, TableName, tableColumnProperties.ColumnName, tableColumnProperties.RuleOwner,
										tableColumnProperties.RuleName, ScriptOptions, Connection));
								sb.AppendLine(";");
							}
							else if (!string.IsNullOrEmpty(tableColumnProperties.RuleName))
							{
								sb.Append(setRule(TableOwner, TableName, tableColumnProperties.ColumnName, tableColumnProperties.RuleOwner,
										tableColumnProperties.RuleName, ScriptOptions, Connection));
								sb.AppendLine(";");
							}
						}
					}
					if (tableColumnProperties.OrigTableColumnProp == null)
					{
						// There are rules for user defined data type ( uddt )
						if (!tableColumnProperties.DataType.DataTypeStandardIndicator)
						{
							// A new column of a user-defined type without its own rule passes its
							// empty rule name to setRule. When the type has a rule, that emits
							// sp_unbindrule.
							if (string.IsNullOrEmpty(tableColumnProperties.RuleName))
							{
								if (UdtIsOK(tableColumnProperties.DataType.UdtName, tableColumnProperties.DataType.UdtOwner))
								{
									var uddtTrl = UddtPropertiesTrl.GetUddtPropertiesTrl(Connection, GetDatabaseName(), tableColumnProperties.
											DataType.UdtOwner, tableColumnProperties.DataType.UdtName);
									if (!string.IsNullOrEmpty(uddtTrl.RuleName))
									{
										sb.Append(setRule(TableOwner, TableName, tableColumnProperties.ColumnName, tableColumnProperties.RuleOwner,
												tableColumnProperties.RuleName, ScriptOptions, Connection));
										sb.AppendLine(";");
									}
								}
							}
						}
					}
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// An empty rule name yields sp_unbindrule for the column. Otherwise it yields sp_bindrule
		/// with the rule name always schema-qualified and the column qualified per the options.
		/// </summary>
		private static string setRule(string tableOwner, string tableName, string columnName, string ruleOwner, string ruleName, ScriptOptions scriptOptions, IConnection iconnection)
		{
			var sb = new StringBuilder();
			var sq = scriptOptions.CloneDeep();
			sq.SchemaQualifyEnabled = true;
			if (string.IsNullOrEmpty(ruleName))
			{
				sb.AppendFormat("EXEC {0}.sp_unbindrule {1}", ScriptUtils.SysOrDbo(iconnection), N_3Objects(tableOwner, tableName, columnName, scriptOptions));
			}
			else
			{
				sb.AppendFormat("EXEC {0}.sp_bindrule @rulename={1}, @objname={2}", ScriptUtils.SysOrDbo(iconnection),
						N_2Objects(ruleOwner, ruleName, sq), N_3Objects(tableOwner, tableName, columnName, scriptOptions));
			}
			return sb.ToString();
		}

		/// <summary>
		/// A bound default is removed with sp_unbindefault. Otherwise, when the column had a
		/// default constraint, it is dropped with ALTER TABLE ... DROP CONSTRAINT using the
		/// original column's constraint name. Callers pass only columns with an original link.
		/// </summary>
		private string dropColumnDefault(TableColumnProperties col)
		{
			var sb = new StringBuilder();
			if (col.OrigTableColumnProp.NeedBindDefault)
			{
				sb.AppendFormat("EXEC {0}.sp_unbindefault {1}", ScriptUtils.SysOrDbo(Connection), N_3Objects(TableOwner, TableName, col.ColumnName, ScriptOptions));
				ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
			}
			else if (!string.IsNullOrEmpty(col.DefaultConstraintNameOrig))
			{
				sb.AppendBlank(ConstStrings.SqlKeyWord_ALTER_TABLE).AppendLine(DoeUtils.Schema_Object(TableOwner, TableName, ScriptOptions.SchemaQualifyEnabled));
				sb.AppendBlank(ConstStrings.SqlKeyWord_DROP).AppendBlank(ConstStrings.SqlKeyWord_CONSTRAINT);
				sb.Append(col.OrigTableColumnProp.DefaultConstraintName);
				ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
			}
			return sb.ToString();
		}

		/// <summary>
		/// A bound default is attached with sp_bindefault. Otherwise an ALTER TABLE ... ADD
		/// CONSTRAINT ... DEFAULT ... FOR ... is written with the bracketed constraint and column
		/// names.
		/// </summary>
		private string createColumnDefault(TableColumnProperties col)
		{
			var sb = new StringBuilder();
			var sq = ScriptOptions.CloneDeep();
			sq.SchemaQualifyEnabled = true;
			if (!string.IsNullOrEmpty(col.DefaultValueOrBinding))
			{
				sb.AppendLine();
				if (col.NeedBindDefault)
				{
					sb.AppendFormat("EXEC {0}.sp_bindefault @defname={1}, @objname={2}",
							ScriptUtils.SysOrDbo(Connection), N_2Objects(col.GetDefaultOwner(), col.GetDefaultName(), sq),
							N_3Objects(TableOwner, TableName, col.ColumnName, ScriptOptions));
				}
				else
				{
					sb.AppendBlank(ConstStrings.SqlKeyWord_ALTER_TABLE).AppendBlank(DoeUtils.Schema_Object(TableOwner, TableName)).
							AppendFormat("ADD CONSTRAINT {0} DEFAULT {1} FOR {2}", br(col.DefaultConstraintName), quote_smart(col.DefaultValueOrBinding,
									col.DataType.DataTypeStandard),
							br(col.ColumnName));
				}
				ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
			}
			return sb.ToString();
		}

		/// <summary>
		/// Handles each constraint in one of three cases. An unchanged constraint that only has a
		/// new name is renamed with sp_rename. A changed existing constraint is added again in
		/// full. A new constraint is added when it produces script. FileTable system-defined
		/// constraints are skipped, and unchanged ones produce nothing.
		/// </summary>
		private string createConstraints()
		{
			var sb = new StringBuilder();
			var arConstr = ConstraintsList;
			string scriptAddConsCommonPart;
			string scriptAdd;
			foreach (ConstraintProperties constraintProp in arConstr)
			{
				var origInfo = constraintProp.ConstraintPropertiesOriginal;
				if (!constraintProp.IsFileTableSystemDefinedConstraint)
				{
					if (origInfo != null && !constraintProp.IsDifferent(origInfo, true, false)
							&& origInfo.ConstraintName != constraintProp.ConstraintName)
					{
						sb.AppendLine();
						// The owner and old name sit inside a bracketed N'' literal, so both ] and
						// ' are doubled. The new name is a plain literal, so only ' is doubled.
						sb.AppendFormat("EXEC {0}.sp_rename N'[{1}].[{2}]', N'{3}', N'OBJECT'", ScriptUtils.SysOrDbo(Trl),
								TableOwner.Replace("]", "]]").Replace("'", "''"), origInfo.ConstraintName.Replace("]", "]]").
										Replace("'", "''"), constraintProp.ConstraintName.Replace("'", "''"));
						ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
						continue;
					}
					if (origInfo != null && constraintProp.IsDifferent(origInfo, false, true))
					{
						sb.AppendLine();
						sb.AppendFormat("{0} {1}", addConstraintCommonPart(), constraintProp.SqlScript(ScriptOptions));
						ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
						continue;
					}
					if (origInfo == null)
					{
						scriptAddConsCommonPart = addConstraintCommonPart();
						scriptAdd = constraintProp.SqlScript(ScriptOptions);
						if (!string.IsNullOrEmpty(scriptAddConsCommonPart) && !string.IsNullOrEmpty(scriptAdd))
						{
							sb.AppendLine();
							sb.AppendFormat("{0} {1}", addConstraintCommonPart(), scriptAdd);
							ScriptUtils.AppendGo(sb, ScriptOptions).AppendLine();
						}
						continue;
					}
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// The shared prefix for adding a constraint: ALTER TABLE owner.table, a line break, then
		/// ADD.
		/// </summary>
		private string addConstraintCommonPart()
		{
			var sb = new StringBuilder();
			sb.AppendBlank(ConstStrings.SqlKeyWord_ALTER_TABLE).
					AppendBlank(DoeUtils.Schema_Object(TableOwner, TableName)).AppendLine();
			sb.AppendBlank("ADD");
			return sb.ToString();
		}

		private static string N(string str)
		{
			return DoeUtils.EncloseInScriptString(str);
		}

		/// <summary>
		/// Builds an N'' literal of bracketed names. With schema qualification, owner dbo and name
		/// r1 give N'[dbo].[r1]'; without it, the result is N'[r1]'.
		/// </summary>
		private static string N_2Objects(string str1, string str2, ScriptOptions scriptOption)
		{
			if (scriptOption.SchemaQualifyEnabled)
			{
				return string.Format("N'{0}.{1}'", brq(str1), brq(str2));
			}
			return string.Format("N'{0}'", brq(str2));
		}

		/// <summary>
		/// Without schema qualification the owner is dropped: table T, column C gives N'[T].[C]'.
		/// </summary>
		private static string N_3Objects(string str1, string str2, string str3, ScriptOptions scriptOption)
		{
			if (scriptOption.SchemaQualifyEnabled)
			{
				return string.Format("N'{0}.{1}.{2}'", brq(str1), brq(str2), brq(str3));
			}
			return string.Format("N'{0}.{1}'", brq(str2), brq(str3));
		}

		private static string br(string str)
		{
			return DoeUtils.EncloseInSquareBrackets(str);
		}

		/// <summary>
		/// Applies DoeUtils.DuplicateQuotas before bracketing, because the result is placed inside
		/// an N'' literal.
		/// </summary>
		private static string brq(string str)
		{
			return br(DoeUtils.DuplicateQuotas(str));
		}

		private static string quote_smart(string str, EnumDataTypeStandard dataType)
		{
			return str;
		}

		private static string strProc(string str)
		{
			if (string.IsNullOrEmpty(str))
			{
				return "";
			}
			bool q = false;
			int cn = 0;
			foreach (char c in str.ToCharArray())
			{
				if (c == '\'')
				{
					cn++;
				}
				else
				{
					if (cn > 0 && cn % 2 != 0)
					{
						q = true;
						cn = 0;
						break;
					}
					cn = 0;
				}
			}
			if (cn > 0 && cn % 2 != 0)
			{
				q = true;
			}
			if (q)
			{
				return DoeUtils.DuplicateQuotas(str);
			}
			return str;
		}

		/// <summary>
		/// In Alter, a column description that already existed is updated when it differs from the
		/// original, using an ordinal comparison. A description that did not exist is added
		/// whenever it is non-empty.
		/// </summary>
		private string sqlDescriptionColumns()
		{
			var sb = new StringBuilder();
			foreach (TableColumnProperties colProp in ColumnsList)
			{
				if (colProp.DescriptionDefined && colProp.OrigTableColumnProp != null && ActionType == EnumActionType.Alter &&
						string.Compare(colProp.Description, colProp.OrigTableColumnProp.Description) != 0)
				{
					sb.AppendLine();
					sb.AppendLine(msDescriptionScript(TableName, TableOwner, colProp.ColumnName, colProp.Description, Connection,
							EnumActionType.Alter, ScriptOptions));
				}
				else if (!colProp.DescriptionDefined && !string.IsNullOrEmpty(colProp.Description))
				{
					sb.AppendLine();
					sb.AppendLine(msDescriptionScript(TableName, TableOwner, colProp.ColumnName, colProp.Description, Connection,
							EnumActionType.Create, ScriptOptions));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Scripts of five characters or fewer are treated as no change and give an empty
		/// ScriptClass. Otherwise the script gets the USE prefix unless on Azure.
		/// </summary>
		public ScriptClass GetUdttScript()
		{
			var tpTemp = getUdttScript();
			if (tpTemp.Length > 5)
			{
				var sbRes = new StringBuilder();
				if (ScriptOptions.UseStatementEnabled && !IsAzure)
				{
					sbRes.AppendFormat("USE {0};", DoeUtils.EncloseInSquareBrackets(TableDatabase));
					ScriptUtils.AppendGo(sbRes, ScriptOptions);
					sbRes.AppendLine();
				}
				sbRes.AppendLine(tpTemp.ToString());
				tpTemp.Script = sbRes.ToString();
				return tpTemp;
			}
			return new ScriptClass();
		}

		/// <summary>
		/// Altering a table type is done by dropping and recreating it. Either action type being
		/// Alter selects that path.
		/// </summary>
		private ScriptClass getUdttScript()
		{
			if (UdtActionType == EnumActionType.Alter || ActionType == EnumActionType.Alter)
			{
				return getUdtScriptWithRecreate();
			}
			return GetCreateUDTT();
		}

		/// <summary>
		/// Recreates the type only when TestForExtendedAlter reports a change, or getAlterSQL would
		/// produce more than five characters. That alter text is built only to measure its length.
		/// </summary>
		private ScriptClass getUdtScriptWithRecreate()
		{
			var hasExtended = TestForExtendedAlter();
			var hasCommonAlter = getAlterSQL().Length > 5;
			if (hasExtended || hasCommonAlter)
			{
				var sb = new StringBuilder();
				sb.Append("IF EXISTS ");
				// The drop is guarded by IF EXISTS and uses the type's own owner and name from the
				// TUdt fields.
				var uddttrl = UddtTrl.GetUddtTrl(Connection, TableDatabase, TUdtOwner, TUdtName);
				sb.AppendLine(ScriptUtils.GetIfExistsClause(uddttrl));
				sb.AppendLine("BEGIN");
				sb.AppendFormat("DROP TYPE {0};", DoeUtils.OwnerDotObjectName(TUdtOwner, TUdtName, ScriptOptions));
				sb.AppendLine();
				sb.Append("END;");
				ScriptUtils.AppendGo(sb, ScriptOptions);
				sb.AppendLine();
				sb.AppendLine(GetCreateUDTT().Script);
				var rv = new ScriptClass(sb.ToString(), true);
				return rv;
			}
			return new ScriptClass();
		}

		/// <summary>
		/// Writes CREATE TYPE ... AS TABLE with the columns and inline constraints. It uses
		/// TableOwner and TableName, which OnInitializationDone set to the type's names.
		/// </summary>
		public ScriptClass GetCreateUDTT()
		{
			var sb = new StringBuilder();
			if (ScriptOptions.CheckForExistenceEnabled)
			{
				sb.Append("IF NOT EXISTS ");
				sb.AppendLine(ScriptUtils.GetIfExistsClause(Trl));
				sb.AppendLine("BEGIN");
			}
			sb.AppendFormat("CREATE TYPE {0}", DoeUtils.OwnerDotObjectName(TableOwner, TableName, ScriptOptions));
			sb.AppendLine();
			sb.AppendFormat("AS TABLE (");
			sb.AppendLine();
			var arLst = ColumnsList;
			for (var i = 0; i < arLst.Count; i++)
			{
				var tpc = (TableColumnProperties)arLst[i];
				sb.Append(writeColumnInfo(tpc));
				if (i < arLst.Count - 1)
				{
					sb.AppendLine(",");
				}
			}
			var cons = createConstraintsClause();
			if (!string.IsNullOrEmpty(cons))
			{
				sb.AppendLine(",");
				sb.AppendLine(cons);
			}
			sb.Append(");");
			if (ScriptOptions.CheckForExistenceEnabled)
			{
				sb.AppendLine();
				sb.Append("END;");
			}
			ScriptUtils.AppendGo(sb, ScriptOptions);
			sb.AppendLine();
			return new ScriptClass(sb);
		}

		/// <summary>
		/// Writes sp_updateextendedproperty for Alter and sp_addextendedproperty otherwise, for the
		/// MS_Description property of a table or column. Level 0 is SCHEMA on major version 9 or
		/// later and USER before that. With existence checks on, a create is guarded by IF NOT
		/// EXISTS over fn_listextendedproperty.
		/// </summary>
		private static string msDescriptionScript(string tableName, string tableOwner, string columnName, string descriptionText,
				IConnection connection, EnumActionType actionType, ScriptOptions scriptOptions)
		{
			var sb = new StringBuilder();
			string funcName;
			if (actionType == EnumActionType.Alter)
			{
				funcName = "sp_updateextendedproperty";
			}
			else
			{
				funcName = "sp_addextendedproperty";
			}
			string const1;
			if (connection.Version.Major >= 9)
			{
				const1 = "SCHEMA";
			}
			else
			{
				const1 = "USER";
			}
			if (scriptOptions.CheckForExistenceEnabled)
			{
				if (actionType == EnumActionType.CreateLike || actionType == EnumActionType.Create)
				{
					sb.AppendFormat("IF NOT EXISTS (SELECT * FROM ::fn_listextendedproperty(N'MS_Description', {0}, {1}, N'TABLE', {2}, N'COLUMN', {3}))", N(const1), N(tableOwner),
							N(tableName), N(columnName));
					sb.AppendLine();
				}
			}
			var tmpl = "EXEC [{0}].[{1}] @name = N'MS_Description', @value = {2}, @level0type = N'{3}', @level0name = {4}, @level1type = N'TABLE', @level1name = {5}";
			object[] parameters;
			// A table-level description fills placeholders {0} to {5}. A column adds {6} and the
			// level-2 COLUMN clause.
			if (string.IsNullOrEmpty(columnName))
			{
				parameters = new object[6];
			}
			else
			{
				parameters = new object[7];
				parameters[6] = N(columnName);
				tmpl += ", @level2type = N'COLUMN', @level2name = {6}";
			}
			tmpl += ";";
			parameters[0] = ScriptUtils.SysOrDbo(connection);
			parameters[1] = funcName;
			parameters[2] = N(descriptionText);
			parameters[3] = const1;
			parameters[4] = N(tableOwner);
			parameters[5] = N(tableName);
			sb.AppendFormat(tmpl, parameters);
			return sb.ToString();
		}

		/// <summary>
		/// Check and Unique are always offered, and FK is offered only for tables, not table types.
		/// PK is offered when no PK exists yet or forcePK is set; an empty column or constraint
		/// list counts as having no PK.
		/// </summary>
		public List<ConstraintTypeClass> AllowableConstraintTypesList(bool forcePK)
		{
			var retVal = new List<ConstraintTypeClass>();
			retVal.Add(new ConstraintTypeClass(EnumConstraintType.Check, _getConstraintTypesListMethod));
			retVal.Add(new ConstraintTypeClass(EnumConstraintType.Uniq, _getConstraintTypesListMethod));
			if (!IsUdt)
			{
				retVal.Add(new ConstraintTypeClass(EnumConstraintType.FK, _getConstraintTypesListMethod));
			}
			bool hasPK = false;
			if (ColumnsList == null || ConstraintsList == null || ColumnsList.Count < 1 || ConstraintsList.Count < 1)
			{
				hasPK = false;
			}
			else
			{
				foreach (ConstraintProperties constraintProp in ConstraintsList)
				{
					if (constraintProp.ConstraintType == EnumConstraintType.PK)
					{
						hasPK = true;
						break;
					}
				}
			}
			if (!hasPK || forcePK)
			{
				retVal.Add(new ConstraintTypeClass(EnumConstraintType.PK, _getConstraintTypesListMethod));
			}
			return retVal;
		}

		/// <summary>
		/// Returns the Id of the first column whose name matches under SqlServerNamesCompare. The
		/// result is empty when nothing matches or the list is empty.
		/// </summary>
		public string GetColumnIDByName(string columnName)
		{
			var retVal = string.Empty;
			if (ColumnsList == null || ColumnsList.Count < 1)
			{
				return retVal;
			}
			foreach (TableColumnProperties colProp in ColumnsList)
			{
				if (colProp.ColumnName.SqlServerNamesCompare(columnName) == 0)
				{
					retVal = colProp.Id;
					break;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Ids are compared ordinally, and the result is null when no column has the Id.
		/// </summary>
		public TableColumnProperties GetColumnByID(string id)
		{
			TableColumnProperties retVal = null;
			foreach (TableColumnProperties colProp in ColumnsList)
			{
				if (string.Compare(colProp.Id, id) == 0)
				{
					retVal = colProp;
					break;
				}
			}
			return retVal;
		}

		public int GetColumnIndexByID(string id)
		{
			var retVal = -1;
			for (var i = 0; i < ColumnsList.Count; i++)
			{
				// Entries that are not TableColumnProperties are skipped rather than cast.
				var tcp = ColumnsList[i] as TableColumnProperties;
				if (tcp != null && string.Compare(tcp.Id, id) == 0)
				{
					retVal = i;
					break;
				}
			}
			return retVal;
		}

		public ConstraintProperties GetConstraintByID(string id)
		{
			ConstraintProperties retVal = null;
			foreach (ConstraintProperties conProp in ConstraintsList)
			{
				if (string.Compare(conProp.Id, id) == 0)
				{
					retVal = conProp;
					break;
				}
			}
			return retVal;
		}

		public string GetConstraintIDByName(string constraintName)
		{
			var retVal = "";
			if (ConstraintsList == null || ConstraintsList.Count < 1)
			{
				return retVal;
			}
			foreach (ConstraintProperties constraintProperties in ConstraintsList)
			{
				if (constraintProperties.ConstraintName.SqlServerNamesCompare(constraintName) == 0)
				{
					retVal = constraintProperties.Id;
					break;
				}
			}
			return retVal;
		}

		public ConstraintProperties GetConstraintPK()
		{
			ConstraintProperties retVal = null;
			foreach (ConstraintProperties conProp in ConstraintsList)
			{
				if (conProp.ConstraintType == EnumConstraintType.PK)
				{
					retVal = conProp;
					break;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Checks the real own-column list of the first PK constraint for the column Id. The result
		/// is false when there is no PK.
		/// </summary>
		public bool ColumnBelongToPK(string columnID)
		{
			bool retVal = false;
			ConstraintProperties conProp = GetConstraintPK();
			if (conProp != null)
			{
				foreach (ConstraintColumnClass constrColumn in conProp.ConstrColumnsListOwnReal)
				{
					if (string.Compare(constrColumn.ColumnID, columnID) == 0)
					{
						retVal = true;
						break;
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Returns an empty list when the connection or any name is missing. Otherwise it returns
		/// the column names from the table's column Trl.
		/// </summary>
		public static List<string> GetColumnsList(IConnection connection, string database, string owner, string tableName)
		{
			var retVal = new List<string>();
			if (connection == null || string.IsNullOrEmpty(database) || string.IsNullOrEmpty(owner) || string.IsNullOrEmpty(tableName))
			{
				return retVal;
			}
			var colTmpl = TableColumnTrl.GetTrl(connection, database, owner, tableName);
			retVal.AddRange(colTmpl.ColumnNames);
			return retVal;
		}

		public void RiseEvent_ConstraintTypeChanged()
		{
			if (ConstraintTypeChanged != null)
			{
				ConstraintTypeChanged(this, null);
			}
		}

		public void RiseEvent_NeedRefreshColumnGrid()
		{
			if (NeedRefreshColumnGrid != null)
			{
				NeedRefreshColumnGrid(this, null);
			}
		}

		public void RiseEvent_AwfulMessageAfter()
		{
			if (AwfulMessageAfter != null)
			{
				AwfulMessageAfter(this, null);
			}
		}

		/// <summary>
		///   Event for the form when something changed
		///   and the form must show some control
		///   (PK Columns)
		///   and some message (Warnings, exclamations, and so on)
		///   and so forth
		///   but hide the Ok button
		///   and all what else needs to be hide
		/// </summary>
		public void RiseEvent_AwfulMessageBefore()
		{
			if (AwfulMessageBefore != null)
			{
				AwfulMessageBefore(this, null);
			}
		}

		public ColumnFKDependencesTrl FKDependencesForColumn(string columnName)
		{
			return Quest.Toad.SqlServer.Trl.Tables.ColumnFKDependencesTrl.GetColumnFKDependencesTrl(Connection, TableDatabase, TableOwner, TableName, columnName);
		}

		/// <summary>
		/// Reports whether the edit needs the extended path rather than plain ALTER statements.
		/// That includes sparse, ANSI_NULLS or storage changes, deleted or reordered columns,
		/// FILESTREAM changes, type, formula, identity or rowguid changes, and other definition
		/// differences. It also includes adding a clustered constraint to a table with a clustered
		/// index, and any constraint drop that dropConstraints refuses. Without a snapshot it
		/// always answers true.
		/// </summary>
		public bool TestForExtendedAlter()
		{
			if (_tablePropertiesOriginal == null)
			{
				return true;
			}
			if (IsSparseTable != _tablePropertiesOriginal.IsSparseTable)
			{
				return true;
			}
			if (AnsiNulls != _tablePropertiesOriginal.AnsiNulls)
			{
				return true;
			}
			// Partitioning and storage changes count here only without a clustered constraint,
			// since that constraint otherwise carries the table's storage.
			if (IsPartitioned != _tablePropertiesOriginal.IsPartitioned && !HasClusteredConstraint)
			{
				return true;
			}
			if (!HasClusteredConstraint)
			{
				if (IsPartitioned)
				{
					if (StoragePS != _tablePropertiesOriginal.StoragePS)
					{
						return true;
					}
				}
				else
				{
					if (StorageFG != _tablePropertiesOriginal.StorageFG)
					{
						return true;
					}
				}
			}
			if (!IsPartitioned)
			{
				// A text filegroup change counts when the table allowed one both before and after.
				// When the table did not allow one before, only a real non-None filegroup counts.
				if (AllowFGTxt && _oldOriginalAllowTextFileGroup)
				{
					if (StorageFGTxt != _tablePropertiesOriginal.StorageFGTxt)
					{
						return true;
					}
				}
				if (!_oldOriginalAllowTextFileGroup && AllowFGTxt)
				{
					if (string.Compare(StorageFGTxt, ConstStrings.None) != 0 && StorageFGTxt != _tablePropertiesOriginal.StorageFGTxt)
					{
						return true;
					}
				}
			}
			if (IsFilestreamObject && !HasClusteredConstraint)
			{
				if (IsPartitioned)
				{
					if (StoragePSFilestream != _tablePropertiesOriginal.StoragePSFilestream)
					{
						return true;
					}
				}
				else
				{
					if (StorageFGFilestream != _tablePropertiesOriginal.StorageFGFilestream)
					{
						return true;
					}
				}
			}
			if (_tablePropertiesOriginal != null && _tablePropertiesOriginal.ColumnsList != null && ColumnsListDeleted != null)
			{
				foreach (TableColumnProperties osp in _tablePropertiesOriginal.ColumnsList)
				{
					foreach (TableColumnProperties dp in ColumnsListDeleted)
					{
						if (osp.Id == dp.Id)
						{
							return true;
						}
					}
				}
			}
			if (!_tablePropertiesOriginal.IsFilestreamObject && IsFilestreamObject)
			{
				return true;
			}
			// Toggling FILESTREAM on an existing varbinary(max) column cannot be done in place, so
			// it counts.
			for (var i = 0; i < ColumnsList.Count; i++)
			{
				var colProp = (TableColumnProperties)ColumnsList[i];
				if (colProp.OrigTableColumnProp != null)
				{
					if (colProp.DataType.DataTypeStandardIndicator == true &&
							colProp.DataType.DataTypeStandard == EnumDataTypeStandard.varbinaryMax_ &&
							colProp.FileStream != colProp.OrigTableColumnProp.FileStream)
					{
						return true;
					}
				}
			}
			for (var i = 0; i < ColumnsList.Count; i++)
			{
				var colProp = (TableColumnProperties)ColumnsList[i];
				if (colProp.OrigTableColumnProp == null)
				{
					bool imageDataTypeStandard = false;
					if (colProp.DataType.DataTypeStandardIndicator && colProp.DataType.DataTypeStandard == EnumDataTypeStandard.image_)
					{
						imageDataTypeStandard = true;
					}
					bool hasTextDataTypeStandard = false;
					if (colProp.DataType.DataTypeStandardIndicator)
					{
						if (colProp.DataType.DataTypeStandard == EnumDataTypeStandard.text_ || colProp.DataType.DataTypeStandard == EnumDataTypeStandard.ntext_)
						{
							hasTextDataTypeStandard = true;
						}
					}
					// Adding a NOT NULL image, text or ntext column with no formula or default
					// counts only on servers below major version 9.
					if (colProp.NotNull && (imageDataTypeStandard || hasTextDataTypeStandard) && (Connection.Version.Major < 9 && string.IsNullOrEmpty(colProp.Formula) && string.IsNullOrEmpty(colProp.DefaultValueOrBinding)))
					{
						return true;
					}
					continue;
				}
				// Positions are compared with the current list index. Swapping columns A(0) and
				// B(1) leaves B at index 0 with position 1, which counts as a reorder.
				if (colProp.ColumnPosition != i)
				{
					return true;
				}
				// && binds tighter than ||. This is true when the column became uniqueidentifier
				// from another type, or stopped being a standard uniqueidentifier.
				if (colProp.DataType.DataTypeStandardIndicator == true && colProp.DataType.DataTypeStandard == EnumDataTypeStandard.uniqueidentifier_ &&
						colProp.OrigTableColumnProp.DataType.DataTypeStandard != EnumDataTypeStandard.uniqueidentifier_ ||
						colProp.OrigTableColumnProp.DataType.DataTypeStandardIndicator == true && colProp.OrigTableColumnProp.DataType.DataTypeStandard ==
						EnumDataTypeStandard.uniqueidentifier_ && (colProp.DataType.DataTypeStandard != EnumDataTypeStandard.uniqueidentifier_ ||
								!colProp.DataType.DataTypeStandardIndicator))
				{
					return true;
				}
				if (colProp.Formula != colProp.OrigTableColumnProp.Formula)
				{
					return true;
				}
				if (!string.IsNullOrEmpty(colProp.Formula) && colProp.ColumnName != colProp.OrigTableColumnProp.ColumnName)
				{
					return true;
				}
				if (colProp.Identity != colProp.OrigTableColumnProp.Identity)
				{
					return true;
				}
				if (colProp.Identity)
				{
					if (colProp.IdentityIncrement != colProp.OrigTableColumnProp.IdentityIncrement ||
							colProp.IdentitySeed != colProp.OrigTableColumnProp.IdentitySeed ||
							colProp.IdentityApplyForReplication != colProp.OrigTableColumnProp.IdentityApplyForReplication)
					{
						return true;
					}
				}
				if (colProp.IsRowGuid != colProp.OrigTableColumnProp.IsRowGuid)
				{
					return true;
				}
				// isDifferent catches any other difference in the written column definition,
				// ignoring the name and the default.
				if (isDifferent(colProp, colProp.OrigTableColumnProp))
				{
					return true;
				}
			}
			// When a clustered constraint is added and the snapshot had none, the server's indexes
			// are checked. Any clustered index already present forces the extended path.
			if (HasClusteredConstraint && !_tablePropertiesOriginal.HasClusteredConstraint)
			{
				// The table may already have a clustered index that is not a constraint
				var currentTableIndexes = Quest.Toad.SqlServer.Trl.Tables.TableIndexesTrl.GetTrl(Connection, Database, TableOwner, TableName);
				foreach (IndexTrl itrl in currentTableIndexes.GetTrls())
				{
					if (itrl.IsClustered)
					{
						return true;
					}
				}
			}
			bool retVal;
			// dropConstraints runs here only for its flag, and its script is discarded.
			dropConstraints(out retVal);
			return retVal;
		}

		/// <summary>
		/// Returns true at once while loading. In Alter mode it asks when the user has not yet
		/// agreed, or always on a system database, and raises the Before and After events around
		/// the dialog. OK or Yes sets UseScripter and returns true. wasShowed tells callers whether
		/// a prompt appeared.
		/// </summary>
		public bool AwfulTest(ref bool wasShowed)
		{
			wasShowed = false;
			if (LoadingIndicator)
			{
				return true;
			}
			bool isSystemDatabase = IsSystemDatabase();
			if (ActionType == EnumActionType.Alter)
			{
				if (!UseScripter || isSystemDatabase)
				{
					DialogResult res = DialogResult.Cancel;
					RiseEvent_AwfulMessageBefore();
					wasShowed = true;
					if (isSystemDatabase)
					{
						res = TableEditForm.AwfulSuperConfirm(IsUdt);
					}
					else
					{
						res = TableEditForm.AwfulConfirm(IsUdt);
					}
					RiseEvent_AwfulMessageAfter();
					if (res == DialogResult.OK || res == DialogResult.Yes)
					{
						UseScripter = true;
						return true;
					}
					else
					{
						return false;
					}
				}
			}
			// Reaching this line means either a non-Alter action, or Alter with UseScripter set on
			// a non-system database. Both give true.
			return !isSystemDatabase || ActionType != EnumActionType.Alter;
		}

		/// <summary>
		/// The same check, discarding whether a prompt was shown.
		/// </summary>
		public bool AwfulTest()
		{
			var bb = false;
			return AwfulTest(ref bb);
		}

		/// <summary>
		/// Invalidates the cached lists this editor reads for the database: schemas, users, types,
		/// defaults, rules, filegroups and tables. The table's columns are also invalidated when
		/// both the owner and the name are set.
		/// </summary>
		public void InvalidateCache()
		{
			Cache.LiveCache.InvalidateCache(SchemaListTrl.GetSchemaListTrlLocation(Connection, TableDatabase), false);
			Cache.LiveCache.InvalidateCache(UserListTrl.GetUserListTrl(Connection, TableDatabase).Location, false);
			Cache.LiveCache.InvalidateCache(UddtListTrl.GetUddtListTrl(Connection, TableDatabase).Location, false);
			Cache.LiveCache.InvalidateCache(DefaultListTrl.GetDefaultListTrl(Connection, TableDatabase).Location, false);
			Cache.LiveCache.InvalidateCache(RuleListTrl.GetRuleListTrl(Connection, TableDatabase).Location, false);
			Cache.LiveCache.InvalidateCache(DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrlLocation(Connection, TableDatabase), false);
			Cache.LiveCache.InvalidateCache(TableListTrl.GetTableListTrl(Connection, TableDatabase).Location, false);
			if (!string.IsNullOrEmpty(TableOwner) && !string.IsNullOrEmpty(TableName))
			{
				var columnsLocation = TableTrl.GetTableTrlLocation(Connection, TableDatabase, TableOwner, TableName) + "/COLUMNS";
				Cache.LiveCache.InvalidateCache(columnsLocation, false);
			}
		}

		/// <summary>
		/// Finds the table's database in the database list by location and returns its SystemObject
		/// flag. A database missing from the list counts as not a system database.
		/// </summary>
		public bool IsSystemDatabase()
		{
			var res = false;
			var databasesList = DatabaseListTrl.GetDatabaseListTrl(Connection).GetTrls();
			var index = -1;
			if (databasesList != null)
			{
				index = databasesList.IndexOf(DatabaseTrl.GetDatabaseTrlLocation(Connection, TableDatabase));
			}
			if (index >= 0)
			{
				res = ((DatabaseTrl)databasesList[index]).SystemObject;
			}
			return res;
		}

		/// <summary>
		/// Collects the tables whose foreign keys depend on columns of the snapshot's PK and unique
		/// constraints. Columns are resolved to current columns by Id, and dependencies are queried
		/// with the original database, owner and table name. Each table appears once, keyed by Trl
		/// location.
		/// </summary>
		public List<TableTrl> GetOldDependedTables()
		{
			var res = new List<TableTrl>();
			var uColumns = new Hashtable();
			if (TablePropertiesOriginal != null && TablePropertiesOriginal.ConstraintsList != null)
			{
				foreach (ConstraintProperties constrProp in TablePropertiesOriginal.ConstraintsList)
				{
					if (constrProp.ConstraintType == EnumConstraintType.PK || constrProp.ConstraintType == EnumConstraintType.Uniq)
					{
						foreach (ConstraintColumnClass ccc in constrProp.ConstrColumnsListOwnReal)
						{
							var tcp = GetColumnByID(ccc.ColumnID);
							if (tcp != null)
							{
								if (!uColumns.ContainsKey(tcp.Id))
								{
									uColumns.Add(tcp.Id, tcp);
								}
							}
						}
					}
				}
			}
			if (uColumns.Count > 0)
			{
				var ht = new Hashtable();
				foreach (TableColumnProperties tcp in uColumns.Values)
				{
					var ftct = ColumnFKDependencesTrl.GetColumnFKDependencesTrl(Connection, TablePropertiesOriginal.TableDatabase,
							TablePropertiesOriginal.TableOwner, TableNameOriginal, tcp.ColumnName);
					if (ftct != null)
					{
						foreach (var fr in ftct.Rows)
						{
							var tt = TableTrl.GetTableTrl(Connection, TablePropertiesOriginal.TableDatabase, (string)fr["FKTableSchema"], (string)fr["FKTableName"]);
							if (!ht.ContainsKey(tt.Location))
							{
								ht.Add(tt.Location, tt);
							}
						}
					}
				}
				foreach (TableTrl tablTrl in ht.Values)
				{
					res.Add(tablTrl);
				}
				return res;
			}
			return res;
		}

		// table restore permissions script
		public string GetRestorePermissionScript()
		{
			if (ActionType != EnumActionType.Alter)
			{
				return string.Empty;
			}
			var sb = new StringBuilder();
			var origColumns = new List<string>();
			foreach (TableColumnProperties tableColumnProperties in ColumnsList)
			{
				if (tableColumnProperties.OrigTableColumnProp != null)
				{
					origColumns.Add(tableColumnProperties.OrigTableColumnProp.ColumnName);
				}
			}
			var mpp = new MainPermissionsProperties(Trl, EnumActionType.CreateLike);
			mpp.ScriptOptions = ScriptOptions;
			var ss = mpp.GetPermissionsScriptByColumns();
			foreach (TablePermissionScriptSlice tpss in ss)
			{
				// Table-level slices, which have an empty ColumnName, are always kept. Column
				// slices are kept only for columns that existed originally, matched by original
				// name.
				if (string.IsNullOrEmpty(tpss.ColumnName) || origColumns.Contains(tpss.ColumnName))
				{
					sb.AppendLine(tpss.ScriptSclice);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Stashes each current name in NewColumnName and reverts existing columns to their
		/// original names. RestoreColumnNames must follow, because it copies NewColumnName back
		/// into every column.
		/// </summary>
		public void SetOriginalColumnNames()
		{
			foreach (TableColumnProperties tableColumnProperties in ColumnsList)
			{
				tableColumnProperties.NewColumnName = tableColumnProperties.ColumnName;
				if (tableColumnProperties.OrigTableColumnProp != null)
				{
					tableColumnProperties.ColumnName = tableColumnProperties.OrigTableColumnProp.ColumnName;
				}
			}
		}

		public void RestoreColumnNames()
		{
			foreach (TableColumnProperties tableColumnProperties in ColumnsList)
			{
				tableColumnProperties.ColumnName = tableColumnProperties.NewColumnName;
			}
		}

		/// <summary>
		/// Tries first to match columns by original name with unchanged type, and falls back to
		/// matching by current name as well.
		/// </summary>
		public string GetPKOrUniqConstrID(List<string> columns)
		{
			var constrID = GetPKOrUniqConstrID(columns, true);
			if (string.IsNullOrEmpty(constrID))
			{
				constrID = GetPKOrUniqConstrID(columns, false);
			}
			return constrID;
		}

		/// <summary>
		/// A PK or unique constraint matches when its column count equals the requested count and
		/// every requested name is found. A column renamed from Id to Key with the same
		/// DataTypeWithLength still matches "Id" in the type-checked pass. Duplicate names in the
		/// request make Dictionary.Add throw.
		/// </summary>
		private string GetPKOrUniqConstrID(List<string> columns, bool typeCheck)
		{
			string retVal = null;
			foreach (ConstraintProperties cp in ConstraintsList)
			{
				if (cp.ConstraintType == EnumConstraintType.PK || cp.ConstraintType == EnumConstraintType.Uniq)
				{
					if (cp.ConstrColumnsListOwnReal.Count == columns.Count)
					{
						var dicCols = new Dictionary<string, bool>();
						foreach (var colName in columns)
						{
							dicCols.Add(colName, false);
						}
						foreach (ConstraintColumnClass ccc in cp.ConstrColumnsListOwnReal)
						{
							var tcp = GetColumnByID(ccc.ColumnID);
							if (tcp != null)
							{
								if (tcp.OrigTableColumnProp != null)
								{
									if (dicCols.ContainsKey(tcp.OrigTableColumnProp.ColumnName) && tcp.DataTypeWithLength == tcp.OrigTableColumnProp.DataTypeWithLength)
									{
										dicCols[tcp.OrigTableColumnProp.ColumnName] = true;
									}
								}
								if (!typeCheck && dicCols.ContainsKey(tcp.ColumnName))
								{
									dicCols[tcp.ColumnName] = true;
								}
							}
						}
						var isTotalOK = true;
						foreach (var colName in columns)
						{
							if (dicCols[colName] == false)
							{
								isTotalOK = false;
								break;
							}
						}
						if (isTotalOK)
						{
							retVal = cp.Id;
							break;
						}
					}
				}
			}
			return retVal;
		}

		public bool IsSparseTable
		{
			get
			{
				// Azure and servers below major version 10 never count as sparse. Otherwise any
				// SPARSE column or an xml column set makes the table sparse.
				if (IsAzure || Connection.Version.Major < 10)
				{
					return false;
				}
				bool retVal = false;
				foreach (TableColumnProperties tableColumnProperties in ColumnsList)
				{
					if (tableColumnProperties.Sparse || (tableColumnProperties.DataType.DataTypeStandardIndicator &&
							tableColumnProperties.DataType.DataTypeStandard == EnumDataTypeStandard.xmlColumnSet_))
					{
						retVal = true;
						break;
					}
				}
				return retVal;
			}
		}

		/// <summary>
		/// Replaces all columns with the 17 fixed FileTable columns, each with its type and
		/// nullability. The existing column list is cleared first.
		/// </summary>
		public void SetFileTableColumns()
		{
			this.ColumnsList.Clear();
			this.ColumnsList.Add(GetNewColumn("stream_id", "uniqueidentifier", true));
			this.ColumnsList.Add(GetNewColumn("file_stream", "varbinary(MAX)", false));
			this.ColumnsList.Add(GetNewColumn("name", "nvarchar(255)", true));
			this.ColumnsList.Add(GetNewColumn("path_locator", "hierarchyid", true));
			this.ColumnsList.Add(GetNewColumn("parent_path_locator", "hierarchyid", false));
			this.ColumnsList.Add(GetNewColumn("file_type", "nvarchar(255)", false));
			this.ColumnsList.Add(GetNewColumn("cached_file_size", "bigint", false));
			this.ColumnsList.Add(GetNewColumn("creation_time", "datetimeoffset(7)", true));
			this.ColumnsList.Add(GetNewColumn("last_write_time", "datetimeoffset(7)", true));
			this.ColumnsList.Add(GetNewColumn("last_access_time", "datetimeoffset(7)", false));
			this.ColumnsList.Add(GetNewColumn("is_directory", "bit", true));
			this.ColumnsList.Add(GetNewColumn("is_offline", "bit", true));
			this.ColumnsList.Add(GetNewColumn("is_hidden", "bit", true));
			this.ColumnsList.Add(GetNewColumn("is_readonly", "bit", true));
			this.ColumnsList.Add(GetNewColumn("is_archive", "bit", true));
			this.ColumnsList.Add(GetNewColumn("is_system", "bit", true));
			this.ColumnsList.Add(GetNewColumn("is_temporary", "bit", true));
		}

		/// <summary>
		/// Creates a column bound to this model without adding it to ColumnsList.
		/// </summary>
		internal TableColumnProperties GetNewColumn(string colName, string colType, bool notNull)
		{
			return new TableColumnProperties(this)
			{
				ColumnName = colName
						,
				DataType = new DataTypeClass2(Connection, GetDatabaseName, TableColumnStandardTypes, false, colType)
						,
				NotNull = notNull
			};
		}

		private string squeezeScript(object script)
		{
			var retVal = script.ToString();
			retVal = retVal.Replace("\r", "");
			string retVal1 = "";
			do
			{
				retVal1 = retVal;
				retVal = retVal1.Replace("\n\n", "\n");
			} while (retVal1 != retVal);
			return retVal;
		}

		/// <summary>
		/// Writes one column definition and, when allowed, its inline DEFAULT. When a table type is
		/// being recreated, an Alter is scripted as Create. An inline default is skipped for
		/// computed and identity columns, for bound defaults and for israilded columns.
		/// </summary>
		private string writeColumnInfo(TableColumnProperties column, bool? bnNotNull)
		{
			var retVal = new StringBuilder();
			var actionType = ActionType;
			if (ActionType == EnumActionType.Alter && UdtActionType == EnumActionType.Alter)
			{
				actionType = EnumActionType.Create;
			}
			GetScriptColumn(retVal, actionType, column, bnNotNull);
			if (string.IsNullOrEmpty(column.Formula))
			{
				bool israilded;
				bool needBindDefault = column.GetNeedBindDefault(out israilded);
				if (ScriptOptions.DefaultsEnabled && !string.IsNullOrEmpty(column.DefaultValueOrBinding) && !column.Identity && !needBindDefault && !israilded)
				{
					// Plain Alter of an existing column adds no inline default, because
					// sqlChangeColumnsDefaultValue handles default changes separately.
					if ((column.OrigTableColumnProp == null || ActionType != EnumActionType.Alter || UdtActionType == EnumActionType.Alter))
					{
						// For CreateLike on the script page, a column of a user-defined type also
						// gets its named default constraint.
						if (ActionType == EnumActionType.CreateLike && ScriptOptions.ScriptForScriptPage && !string.IsNullOrEmpty(column.DefaultConstraintName) && !column.DataType.DataTypeStandardIndicator)
						{
							retVal.AppendFormat(" CONSTRAINT {0}", ScriptUtils.EncloseInSquareBrackets(column.DefaultConstraintName));
						}
						retVal.Append(" DEFAULT " + quote_smart(column.DefaultValueOrBinding, column.DataType.DataTypeStandard));
					}
				}
			}
			return retVal.ToString();
		}

		private string writeColumnInfo(TableColumnProperties column)
		{
			return writeColumnInfo(column, null);
		}

		/// <summary>
		/// Writes the column clauses in order: name, type, FILESTREAM, xml schema, COLLATE,
		/// IDENTITY, ROWGUIDCOL, SPARSE, then NULL or NOT NULL. bnNotNull overrides the column's
		/// own nullability when not null. A computed column writes only name AS formula, plus
		/// PERSISTED and optionally NOT NULL.
		/// </summary>
		private void GetScriptColumn(StringBuilder retVal, EnumActionType enumActionType, TableColumnProperties column, bool? bnNotNull)
		{
			if (column.DataType.DataTypeStandardIndicator && column.DataType.DataTypeStandard == EnumDataTypeStandard.xmlColumnSet_)
			{
				// An xml column set is written as a fixed clause, and no other column clauses are
				// added.
				retVal.Append(string.Format("{0} XML COLUMN_SET FOR ALL_SPARSE_COLUMNS", br(column.ColumnName)));
				return;
			}
			if (string.IsNullOrEmpty(column.Formula))
			{
				if (!string.IsNullOrEmpty(column.ColumnName))
				{
					retVal.Append(DoeUtils.EncloseInSquareBrackets(column.ColumnName)).Append(" ");
				}
				retVal.Append(column.DataType.DataTypeStrForScript);
				if (Connection.Version.Major >= 10)
				{
					if (column.DataType.DataTypeStandardIndicator && column.DataType.DataTypeStandard == EnumDataTypeStandard.varbinaryMax_ && column.FileStream)
					{
						retVal.Append(" " + ConstStrings.SqlKeyWord_FILESTREAM);
					}
				}
				if (column.DataType.DataTypeStandardIndicator && column.DataType.DataTypeStandard == EnumDataTypeStandard.xml_ &&
						!string.IsNullOrEmpty(column.XmlDocOwner) && !string.IsNullOrEmpty(column.XmlDocName))
				{
					var sdoc = "DOCUMENT";
					if (column.XmlDocumentOrContent == EnumXmlDocumentOrContent.Content)
					{
						sdoc = "CONTENT";
					}
					retVal.AppendFormat(" ({0} {1}.{2})", sdoc, br(column.XmlDocOwner), br(column.XmlDocName));
				}
				if (ScriptOptions.ScriptCollationEnabled)
				{
					// Collation is written when the column allows one, or for sysname columns in
					// CreateLike on the script page. An empty collation falls back to the database
					// default.
					if (column.CollattionAvailability ||
							(column.DataType.DataTypeStandardIndicator && column.DataType.DataTypeStandard == EnumDataTypeStandard.sysname_ &&
									enumActionType == EnumActionType.CreateLike && ScriptOptions.ScriptForScriptPage))
					{
						var collation = column.Collation;
						if (string.IsNullOrEmpty(collation))
						{
							collation = GetCollationDefault();
						}
						retVal.Append(" COLLATE " + collation);
					}
				}
				if (column.Identity && column.IdentityAllow && !ScriptOptions.NoIdentityInfoEnabled)
				{
					// IDENTITY is written only for new columns, or outside plain Alter.
					if (column.OrigTableColumnProp == null || enumActionType != EnumActionType.Alter)
					{
						retVal.Append(string.Format(" IDENTITY({0}, {1})", column.IdentitySeed, column.IdentityIncrement));
						if (!column.IdentityApplyForReplication)
						{
							retVal.Append(" NOT FOR REPLICATION");
						}
					}
				}
				if (column.DataType.DataTypeStandardIndicator == true && column.DataType.DataTypeStandard == EnumDataTypeStandard.uniqueidentifier_)
				{
					if (column.IsRowGuid)
					{
						retVal.Append(" ROWGUIDCOL");
					}
				}
				if (column.Sparse)
				{
					retVal.Append(" SPARSE");
				}
				if (bnNotNull ?? column.NotNull)
				{
					retVal.Append(" NOT NULL");
				}
				else
				{
					retVal.Append(" NULL");
				}
			}
			else
			{
				retVal.Append(string.Format("{0} AS {1}", br(column.ColumnName), column.Formula));
				if (column.Persisted)
				{
					retVal.Append(" PERSISTED");
					if (bnNotNull ?? column.NotNull)
					{
						retVal.Append(" NOT NULL");
					}
				}
			}
		}

		/// <summary>
		/// Writes ALTER COLUMN with type, collation and the requested nullability. sqlAddColumns
		/// uses it to turn a column it added as nullable into NOT NULL.
		/// </summary>
		private string alterColumnClauseSql2000(TableColumnProperties column, bool notNull)
		{
			var sb = new StringBuilder();
			sb.Append("ALTER COLUMN ");
			var dataTypeString = column.DataType.DataTypeStrForScript;
			if (string.IsNullOrEmpty(column.ColumnName))
			{
				sb.Append(dataTypeString);
			}
			else
			{
				sb.Append(string.Format("{0} {1}", DoeUtils.EncloseInSquareBrackets(column.ColumnName), dataTypeString));
			}
			if (column.CollattionAvailability)
			{
				var collation = column.Collation;
				if (string.IsNullOrEmpty(collation))
				{
					collation = GetCollationDefault();
				}
				sb.Append(" COLLATE " + collation);
			}
			if (notNull)
			{
				sb.Append(" NOT NULL");
			}
			else
			{
				sb.Append(" NULL");
			}
			sb.AppendLine();
			return sb.ToString();
		}

		/// <summary>
		/// Compares two column definitions as writeColumnInfo would script them, with the name and
		/// default blanked and timestamp treated as rowversion. Both columns are changed
		/// temporarily and restored afterwards. An original timestamp and a current rowversion
		/// therefore compare as equal.
		/// </summary>
		private bool isDifferent(TableColumnProperties colProp1, TableColumnProperties colProp2)
		{
			var oldLoading = LoadingIndicator;
			var bChangedDataTypeStandard1 = false;
			var bChangedDataTypeStandard2 = false;
			EnumDataTypeStandard dataTypeStandard1 = EnumDataTypeStandard.int_;
			EnumDataTypeStandard dataTypeStandard2 = EnumDataTypeStandard.int_;
			LoadingIndicator = true;
			var orCN1 = colProp1.Name;
			var orCN2 = colProp2.Name;
			var s1 = colProp1.DefaultValueOrBindingWithoutDropDown;
			var s2 = colProp2.DefaultValueOrBindingWithoutDropDown;
			colProp1.ColumnName = "Name";
			colProp2.ColumnName = "Name";
			colProp1.DefaultValueOrBindingWithoutDropDown = "";
			colProp2.DefaultValueOrBindingWithoutDropDown = "";
			if (colProp1.DataType.DataTypeStandardIndicator && colProp1.DataType.DataTypeStandard == EnumDataTypeStandard.timestamp_)
			{
				bChangedDataTypeStandard1 = true;
				dataTypeStandard1 = colProp1.DataType.DataTypeStandard;
				colProp1.DataType.DataTypeStandard = EnumDataTypeStandard.rowversion_;
			}
			if (colProp2.DataType.DataTypeStandardIndicator && colProp2.DataType.DataTypeStandard == EnumDataTypeStandard.timestamp_)
			{
				bChangedDataTypeStandard2 = true;
				dataTypeStandard2 = colProp2.DataType.DataTypeStandard;
				colProp2.DataType.DataTypeStandard = EnumDataTypeStandard.rowversion_;
			}
			var str1 = writeColumnInfo(colProp1);
			var str2 = writeColumnInfo(colProp2);
			var bRetVal = false;
			if (string.Compare(str1, str2) == 0)
			{
				bRetVal = false;
			}
			else
			{
				bRetVal = true;
			}
			colProp1.ColumnName = orCN1;
			colProp2.ColumnName = orCN2;
			colProp1.DefaultValueOrBindingWithoutDropDown = s1;
			colProp2.DefaultValueOrBindingWithoutDropDown = s2;
			if (bChangedDataTypeStandard1)
			{
				colProp1.DataType.DataTypeStandard = dataTypeStandard1;
			}
			if (bChangedDataTypeStandard2)
			{
				colProp2.DataType.DataTypeStandard = dataTypeStandard2;
			}
			LoadingIndicator = oldLoading;
			return bRetVal;
		}

		/// <summary>
		/// Draws names TemporaryColumnName1, TemporaryColumnName2 and so on until one matches
		/// neither a current nor an original column name. If TemporaryColumnName1 exists, the
		/// counter moves on to 2.
		/// </summary>
		private string getUniqColumnName()
		{
			var isAgain = false;
			string retVal = "";
			do
			{
				var isThereSuchName = false;
				_tempNameCounter++;
				retVal = "TemporaryColumnName" + _tempNameCounter;
				foreach (TableColumnProperties tableColumnProperties in ColumnsList)
				{
					if (tableColumnProperties.ColumnName.SqlServerNamesCompare(retVal) == 0)
					{
						isThereSuchName = true;
					}
					if (!isThereSuchName && tableColumnProperties.OrigTableColumnProp != null)
					{
						if (tableColumnProperties.OrigTableColumnProp.ColumnName.SqlServerNamesCompare(retVal) == 0)
						{
							isThereSuchName = true;
						}
					}
					if (isThereSuchName)
					{
						break;
					}
				}
				if (isThereSuchName)
				{
					isAgain = true;
				}
				else
				{
					isAgain = false;
				}
			} while (isAgain == true);
			return retVal;
		}

		/// <summary>
		/// True when the name is in the deleted list and in the snapshot, and the current list
		/// either lacks it or holds a different column under that name. A new column, or one
		/// renamed from another original, both count as different.
		/// </summary>
		public bool ColumnIsDeletedOnlyForScripter(string columnName)
		{
			var deletedCol = FindColumnByName(ColumnsListDeleted, columnName);
			if (deletedCol == null)
			{
				return false;
			}
			var isDelForScripter = false;
			var origCol = FindColumnByName(_tablePropertiesOriginal.ColumnsList, columnName);
			if (origCol == null)
			{
				return false;
			}
			var newCol = FindColumnByName(ColumnsList, columnName);
			if (newCol == null)
			{
				isDelForScripter = true;
			}
			if (!isDelForScripter && newCol != null)
			{
				if (newCol.OrigTableColumnProp == null || newCol.OrigTableColumnProp.ColumnName.SqlServerNamesCompare(columnName) != 0)
				{
					isDelForScripter = true;
				}
			}
			return isDelForScripter;
		}

		public bool ConstraintIsDeleted(string constraintID)
		{
			return GetConstraintByID(constraintID) == null;
		}

		/// <summary>
		/// Joins the constraints' inline scripts with commas, skipping constraints that produce no
		/// script.
		/// </summary>
		private string createConstraintsClause()
		{
			var sb = new StringBuilder();
			var n = 0;
			foreach (ConstraintProperties cp in ConstraintsList)
			{
				var ts = cp.SqlScript(ScriptOptions);
				if (!string.IsNullOrEmpty(ts))
				{
					n++;
					if (n > 1)
					{
						sb.AppendLine(",");
					}
					sb.Append(ts);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Saves each constraint name and fills empty names with the suggested one.
		/// RestoreConstraintNames puts the saved names back, including empty ones.
		/// </summary>
		public void SetConstraintNames()
		{
			if (ConstraintsList != null)
			{
				foreach (ConstraintProperties constrProp in ConstraintsList)
				{
					constrProp.ConstraintNameSave = constrProp.ConstraintName;
					if (string.IsNullOrEmpty(constrProp.ConstraintName))
					{
						constrProp.ConstraintName = constrProp.ConstraintNameSuggested;
					}
				}
			}
		}

		public void RestoreConstraintNames()
		{
			if (ConstraintsList != null)
			{
				foreach (ConstraintProperties constrProp in ConstraintsList)
				{
					constrProp.ConstraintName = constrProp.ConstraintNameSave;
				}
			}
		}

		/// <summary>
		/// Keyed by "owner.name", so a type used by several columns is stored once.
		/// </summary>
		private void appendUddtHeap(string uddtName, string uddtOwner)
		{
			var id = string.Format("{0}.{1}", uddtOwner, uddtName);
			if (!_uddtHeap.ContainsKey(id))
			{
				var uddtRec = new DBObjectIDStruct(uddtName, uddtOwner);
				_uddtHeap.Add(id, uddtRec);
			}
		}

		private void fillupUddtHeap()
		{
			foreach (TableColumnProperties colProp in ColumnsList)
			{
				if (!colProp.DataType.DataTypeStandardIndicator)
				{
					appendUddtHeap(colProp.DataType.UdtName, colProp.DataType.UdtOwner);
				}
			}
		}

		/// <summary>
		/// Resets both outputs to empty and leaves them so on Azure. Otherwise it takes the default
		/// filestream and default non-filestream filegroups from the database's filegroup list. If
		/// several defaults of one kind appear, the last one wins.
		/// </summary>
		private void ReadDefaultFG(ref string filegroup, ref string filestreamFilegroup)
		{
			filegroup = string.Empty;
			filestreamFilegroup = string.Empty;
			if (Quest.Toad.SqlServer.Common.Utils.IsAzure(Connection))
			{
				return;
			}
			var tableDBLocation = DatabaseTrl.GetDatabaseTrlLocation(Connection, TableDatabase);
			var tableDBFG = new DBFilegroupsTrl(tableDBLocation + "/FILEGROUPS", Connection);
			if (tableDBFG.Filegroups != null && tableDBFG.Filegroups.Count > 0)
			{
				foreach (DBFilegroupsTrl.Filegroup fg in tableDBFG.Filegroups)
				{
					if (fg.IsDefault && fg.IsFilestream)
					{
						filestreamFilegroup = fg.Name;
					}
					else if (fg.IsDefault && !fg.IsFilestream)
					{
						filegroup = fg.Name;
					}
				}
			}
		}

		/// <summary>
		/// True when the database's type list holds the name and owner, compared exactly.
		/// </summary>
		private bool UdtIsOK(string udtName, string udtOwner)
		{
			var uddtTrl = UddtListTrl.GetUddtListTrl(Connection, GetDatabaseName());
			return ObjectIsOk(uddtTrl, udtName, udtOwner);
		}

		private bool RuleIsOK(string ruleName, string ruleOwner)
		{
			var ruleTrl = RuleListTrl.GetRuleListTrl(Connection, GetDatabaseName());
			return ObjectIsOk(ruleTrl, ruleName, ruleOwner);
		}

		private bool DefaultIsOK(string defaultName, string defaultOwner)
		{
			var defaultTrl = DefaultListTrl.GetDefaultListTrl(Connection, GetDatabaseName());
			return ObjectIsOk(defaultTrl, defaultName, defaultOwner);
		}

		/// <summary>
		/// Matches the object name and the owner in Extra[1] ordinally, stopping at the first
		/// match.
		/// </summary>
		private bool ObjectIsOk(ITrl trl, string objName, string objOwner)
		{
			bool retVal = false;
			foreach (ITrl ucol in trl.GetTrls())
			{
				if (ucol.Parser.DatabaseObject == objName && ucol.Parser.Extra[1] == objOwner)
				{
					retVal = true;
					break;
				}
			}
			return retVal;
		}

		public EnumActionType ActionTypeObject
		{
			get
			{
				return _actionType;
			}
		}

		public ToadObjectType ObjectType
		{
			get
			{
				return ToadObjectType.Table;
			}
		}

		public string ObjectSchema
		{
			get
			{
				return TableOwner;
			}
		}

		public string ObjectName
		{
			get
			{
				return TableName;
			}
		}

		public string IndexName
		{
			get
			{
				return string.Empty;
			}
		}

		public string Database
		{
			get
			{
				return GetDatabaseName();
			}
		}

		/// <summary>
		/// Set only in OnTablePropertiesLoaded, so it stays empty for Create and for table types.
		/// </summary>
		public string ObjectSchemaOriginal
		{
			get
			{
				return _tableOwnerOriginal;
			}
		}

		public string ObjectNameOriginal
		{
			get
			{
				return _tableNameOriginal;
			}
		}

		public string IndexNameOriginal
		{
			get
			{
				return string.Empty;
			}
		}

		public string DatabaseOriginal
		{
			get
			{
				return _databaseOriginal;
			}
		}

		/// <summary>
		/// Unlike CreateColumn, this returns the constraint without adding it to ConstraintsList.
		/// </summary>
		public ConstraintProperties CreateConstraint()
		{
			return new ConstraintProperties(this);
		}

		public TableColumnProperties CreateColumn()
		{
			var colProp = new TableColumnProperties(this);
			ColumnsList.Add(colProp);
			return colProp;
		}

		#region RenameParam

		/// <summary>
		/// One planned rename: the original name, the wanted name, and the unique temporary name
		/// used when several columns are renamed together.
		/// </summary>
		private sealed class RenameParam
		{
			public string NewName = "";
			public string OldName = "";
			public string TmpName = "";
		}

		#endregion

		/// <summary>
		/// Bit flags read through BitVector32 masks, so the values must stay distinct powers of
		/// two. The two aliases map onto SaveOriginalData and None.
		/// </summary>
		[Flags]
		public enum EnumInitialOptions
		{
			None = 0,
			SaveOriginalData = 1,
			ReplaceUniqueNames = 2,
			DoNotLoadData = 4,
			/// <summary>
			/// For an editor tab: the data is loaded and kept as the original, so changes can be
			/// scripted as an alteration.
			/// </summary>
			EnhancedTab = SaveOriginalData,
			/// <summary>
			/// For the script page: the data is loaded only to be scripted, with no original kept.
			/// </summary>
			EnhancedTabForScriptPage = None
		}
	}
}
