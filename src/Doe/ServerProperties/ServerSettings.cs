/*
 * Exposes SQL Server instance-wide settings as editable properties for a property grid, whose
 * labels, descriptions, categories and order come from the Globalized and PropertyOrder
 * attributes. All values live in one settings record held in _serverSettingsStruct: getters read
 * it through ServerSettingsStructVal, and setters write the field only when the new value differs.
 * The default language is edited by name but stored by ID, so the name is resolved against the
 * Languages list, which the caller fills, for instance from LoadLanguages. CalculateVisible hides
 * options by server major version and edition and swaps editable and read-only path properties,
 * and CloneDeep gives an independent copy.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Common.Attributes;
using System.Collections;
using System.Collections.Generic;
using System;

using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using System.Windows.Forms;
using System.ComponentModel;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
	/// <summary>
	/// This class contains server settings for Transact-SQL language
	/// </summary>
	[RelatedPropertiesPair("DefaultLanguageName", "DefaultLanguageNameItems")]
	public sealed class ServerSettings : BaseGlobalizedObject, IValueEditing, ICloneable
	{
		/// <summary>
		/// Cache of the name matching DefaultLanguageID in Languages; null means not resolved yet,
		/// and the DefaultLanguageName getter retries the lookup on every read while it stays null.
		/// </summary>
		private string _sDefaultLanguageName = null;
		#region Private fields
		/// <summary>
		/// Captured once from the connection in the constructor; CalculateVisible compares its
		/// Major number to decide which options appear.
		/// </summary>
		private DatabaseVersion _databaseVersion = null;
		private ServerSettingsStruct _serverSettingsStruct =
			ServerSettingsStruct.Default;
		/// <summary>
		/// Set only by the constructor and copied by CloneDeep; nothing in this class changes it
		/// afterwards.
		/// </summary>
		private EnumActionType _actionType = EnumActionType.Create;
		private IConnection _iconnection = null;
		/// <summary>
		/// Together with the server major version, gates the CompressBackups property in
		/// CalculateVisible.
		/// </summary>
		private bool _bIsEnterpriseEdition = false;
		/// <summary>
		/// List of all languages currently defined on server
		/// </summary>
		private IList<DBObjectIDStruct> _ilstDBObjectIDStructLanguages = null;
		/// <summary>
		/// Created lazily by IsEditableValueDelegate and reused after that.
		/// </summary>
		private IsEditableValue _bIsEditableValueDelegate = null;

		/// <summary>
		/// Used to preserve previous value while changing related TapeLoadWaitType
		/// </summary>
		private int _nTapeLoadWaitTimeoutPrev = 1;

		#endregion
		#region Public methods
		/// <summary>
		/// Constructor for new object
		/// </summary>
		public ServerSettings(
			ServerSettingsStruct serverSettingsStruct,
			EnumActionType actionType,
			IConnection iconnection,
			bool bIsEnterpriseEdition)
		{
			// Every property starts visible and editable; DefaultEditable later decides between
			// the editable and read-only path properties.
			DefaultVisible = DefaultEditable = true;
			_actionType = actionType;
			_serverSettingsStruct = serverSettingsStruct;
			_iconnection = iconnection;
			// Version is read right away, so the connection must not be null; the stored version
			// is not refreshed afterwards.
			_databaseVersion = _iconnection.Version;
			_bIsEnterpriseEdition = bIsEnterpriseEdition;
		}
		#endregion
		#region Public properties
		/// <summary>
		/// Hidden from the grid so the record itself is not shown as a property; callers read the
		/// edited values from here once editing is done.
		/// </summary>
		[BrowsableAttribute(false)] // To supress adding generic ServerSettingsStructVal
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public ServerSettingsStruct ServerSettingsStructVal
		{
			get { return _serverSettingsStruct; }
		}
		/// <summary>
		/// Creating or alteration
		/// </summary>
		[Browsable(false)]
		public EnumActionType ActionType
		{
			get { return _actionType; }
		}
		[Browsable(false)]
		public int DefaultLanguageID
		{
			// Stored by ID; the grid edits it through DefaultLanguageName instead.
			get { return ServerSettingsStructVal.DefaultLanguageID; }
			set
			{
				if (ServerSettingsStructVal.DefaultLanguageID != value)
				{
					_serverSettingsStruct.DefaultLanguageID = value;
					// Clearing the cached name only when the ID really changes forces the next
					// DefaultLanguageName read to look the name up again.
					_sDefaultLanguageName = null; // Invalidate name stored in cache
				}
			}
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IList<DBObjectIDStruct> Languages
		{
			get { return _ilstDBObjectIDStructLanguages; }
			set { _ilstDBObjectIDStructLanguages = value; }
		}

		/// <summary>
		/// Kept in the record but hidden from the grid, so only code sets it.
		/// </summary>
		[Browsable(false)]
		public bool ShowAdvancedOptions
		{
			get { return ServerSettingsStructVal.ShowAdvancedOptions; }
			set
			{
				if (ServerSettingsStructVal.ShowAdvancedOptions != value)
				{
					_serverSettingsStruct.ShowAdvancedOptions = value;
				}
			}
		}
		#region Languages

		[TypeConverter(typeof(EditCollectionStringConverter))]
		#region Global properties
		[GlobalizedName("Default language name")]
		[GlobalizedDescription(
			@"Specifies the name of the default language to use when creating new logins.")]
		[GlobalizedCategory(" Server Settings")]
		[PropertyOrder(10)]
		#endregion
		public string DefaultLanguageName
		{
			get
			{
				#region _sDefaultLanguageName == null
				// Lazily resolves the name by walking Languages for the first entry whose ObjectID
				// equals DefaultLanguageID. With Languages null or no match, the cache stays null
				// and null is returned.
				if (_sDefaultLanguageName == null)
				{
					#region Languages != null
					if (Languages != null)
					{
						foreach (DBObjectIDStruct dboidTemp in Languages)
						{
							if (dboidTemp.ObjectID == DefaultLanguageID)
							{
								_sDefaultLanguageName = dboidTemp.ObjectName;
								break;
							}
						}
					}
					#endregion
				}
				#endregion

				return _sDefaultLanguageName;
			}
			set
			{
				#region _sDefaultLanguageName != value
				// A name that matches no entry, or a null Languages list, leaves both the ID and
				// the cached name unchanged.
				if (_sDefaultLanguageName != value)
				{
					#region Languages != null
					if (Languages != null)
					{
						foreach (DBObjectIDStruct dboidTemp in Languages)
						{
							// Matching goes through DoeUtils.CompareOrdinalStrings with its flag
							// set to true, and the first hit wins.
							if (DoeUtils.CompareOrdinalStrings(dboidTemp.ObjectName, value, true) == 0)
							{
								// Order matters: setting the ID clears the cache when the ID
								// changes, so the name must be stored after it or it would be
								// lost. The stored name takes the list's spelling, not the passed
								// value.
								DefaultLanguageID = dboidTemp.ObjectID;
								_sDefaultLanguageName = dboidTemp.ObjectName;

								break;
							}
						}
					}
					#endregion
				}
				#endregion
			}
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IList DefaultLanguageNameItems
		{
			get
			{
				// Feeds the drop-down that the RelatedPropertiesPair attribute pairs with
				// DefaultLanguageName; returns null, not an empty list, while Languages is unset.
				List<string> listResult = null;
				#region Languages != null
				if (Languages != null)
				{
					listResult = new List<string>(Languages.Count);
					foreach (DBObjectIDStruct dboidTemp in Languages)
					{
						// Each entry becomes text through DBObjectIDStruct's explicit string
						// conversion, kept in list order.
						listResult.Add((string)dboidTemp);
					}
				}
				#endregion

				return listResult;
			}
		}
		#endregion

		[TypeConverter(typeof(Common.Converters.BoolConverter))]
		[Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		#region Global properties
		[GlobalizedName("Allow triggers to cascade")]
		[GlobalizedDescription(
			@"Specifies whether an AFTER trigger cascades (executes an action that fires a trigger, that trigger then fires another trigger, etc., up to a maximum of 32 levels of nesting if this option is set to True (default). If this option is set to False, AFTER triggers cannot cascade. This option does not have an effect on INSTEAD OF triggers.")]
		[GlobalizedCategory(" Server Settings")]
		[PropertyOrder(30)]
		#endregion
		public bool AllowNestedTriggers
		{
			// Like most settings here, the setter writes through the _serverSettingsStruct field
			// only on a real change and raises no notification.
			get { return ServerSettingsStructVal.AllowNestedTriggers; }
			set
			{
				if (ServerSettingsStructVal.AllowNestedTriggers != value)
				{
					_serverSettingsStruct.AllowNestedTriggers = value;
				}
			}
		}
		#region Global properties
		[GlobalizedName("Upper limit on the query time period (sec)")]
		[GlobalizedDescription(
			@"Enter the maximum number of seconds a query can run. If you enter a value of 0 (default), all queries execute without any time limitation.")]
		[GlobalizedCategory(" Server Settings")]
		[PropertyOrder(50)]
		#endregion
		public int QueryGovernorCostLimit
		{
			get { return ServerSettingsStructVal.QueryGovernorCostLimit; }
			set
			{
				if (ServerSettingsStructVal.QueryGovernorCostLimit != value)
				{
					_serverSettingsStruct.QueryGovernorCostLimit = value;
				}
			}
		}

		[TypeConverter(typeof(Common.Converters.BoolConverter))]
		[Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		#region Global properties
		[GlobalizedName("Enable SQL Mail")]
		[GlobalizedDescription(
			@"Select True to enable SQL Mail on this server. Microsoft plans to drop support for this feature in a future SQL Server release. Do not use this feature for any new development. If you are using SQL Server 2005 or later, use the Database Mail feature instead.")]
		[GlobalizedCategory(" Server Settings")]
		[PropertyOrder(60)]
		#endregion
		public bool EnableSQLMail
		{
			get { return ServerSettingsStructVal.EnableSQLMail; }
			set
			{
				if (ServerSettingsStructVal.EnableSQLMail != value)
				{
					_serverSettingsStruct.EnableSQLMail = value;
				}
			}
		}

		#region Global properties
		[GlobalizedName("MAPI profile name")]
		[GlobalizedDescription(
			"If you selected True in the “Enable SQL Mail” field, enter a valid MAPI profile name that works with the startup account for the SQL Server service. Extended MAPI is required for SQL Mail.\r\n" +
			"Microsoft plans to drop support for this feature in a future SQL Server release. Do not use this feature for any new development. If you are using SQL Server 2005 or later, use the Database Mail feature.")]

		[GlobalizedCategory(" Server Settings")]
		[PropertyOrder(70)]
		#endregion
		public string SQLMailProfileName
		{
			get { return ServerSettingsStructVal.SQLMailProfileName; }
			set
			{
				if (ServerSettingsStructVal.SQLMailProfileName != value)
				{
					_serverSettingsStruct.SQLMailProfileName = value;
				}
			}
		}

		#region Global properties
		[GlobalizedName("Cutoff year for interpreting two-digit years")]
		[GlobalizedDescription(
			"Enter the four-digit cutoff year to use when only the last two-digits of a year are specified. For example, if you enter 20 as the year using the default 2049 as the cutoff year, the  year will be translated as 2020. If you enter 55 as the year, it will be translated as 1950.\r\n" +
			"The default cutoff year for SQL Server is 2049 while the default for OLE Automation objects is 2030. \r\n" +
			"Tip: Use four-digit years for data to avoid ambiguity with dates.")]
		[GlobalizedCategory(" Server Settings")]
		[PropertyOrder(80)]
		#endregion
		public int TwoDigitYearCutoffBase
		{
			get { return ServerSettingsStructVal.TwoDigitYearCutoffBase; }
			set
			{
				if (ServerSettingsStructVal.TwoDigitYearCutoffBase != value)
				{
					_serverSettingsStruct.TwoDigitYearCutoffBase = value;
				}
			}
		}

		[Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		#region Global properties
		[GlobalizedName("Enable CLR")]
		[GlobalizedDescription(@"Configures the server to run the user’s assemblies")]
		[GlobalizedCategory(" Server Settings")]
		[PropertyOrder(85)]
		#endregion
		[TypeConverter(typeof(Common.Converters.BoolConverter))]
		public bool CLREnabled
		{
			get { return ServerSettingsStructVal.CLREnabled; }
			set
			{
				if (ServerSettingsStructVal.CLREnabled != value)
				{
					_serverSettingsStruct.CLREnabled = value;
				}
			}
		}

		#region Global properties
		[GlobalizedName("Default index fill factor")]
		[GlobalizedDescription(
			"Enter a percentage between 0 (default) and 100 that each page should be filled when creating a new index using existing data. This can impact performance since it takes time to split pages that are full. \r\n" +
			"If the  fill factor is set to 0 or 100, the leaf level maintains enough space to add an extra index row. This allows some expansion before splitting the page. \r\n" +
			"Note: You must restart the server to apply this setting.")]
		[GlobalizedCategory("Database Settings")]
		[PropertyOrder(90)]
		#endregion
		public int FillFactor
		{
			get { return ServerSettingsStructVal.FillFactor; }
			set
			{
				if (ServerSettingsStructVal.FillFactor != value)
				{
					_serverSettingsStruct.FillFactor = value;
				}
			}
		}

		#region Global properties
		[GlobalizedName("Wait for backup media to load")]
		[GlobalizedDescription(
			@"Select True to allow the backup media to time out if loading takes too long.")]
		[GlobalizedCategory("Database Settings")]
		[PropertyOrder(100)]
		#endregion
		public EnumTapeLoadWaitType TapeLoadWaitType
		{
			get
			{
				// Derived from TapeLoadWaitTime rather than stored: the sign of the minutes
				// decides the mode.
				return ConvertInt32ToTapeLoadWaitType(_serverSettingsStruct.TapeLoadWaitTime);
			}
			set
			{
				#region TapeLoadWaitType != value
				if (TapeLoadWaitType != value)
				{
					// Switching modes rewrites the minutes: TryForInterval takes
					// _nTapeLoadWaitTimeoutPrev (1 as initialised), TryOnce stores 0, and any
					// other mode stores -1.
					_serverSettingsStruct.TapeLoadWaitTime =
						ConvertTapeLoadWaitTypeToInt32(value, _nTapeLoadWaitTimeoutPrev);
				}
				#endregion
			}
		}

		#region Global properties
		[GlobalizedName("Time to wait for backup media to load (min)")]
		[GlobalizedDescription(
			@"Enter the number of minutes to wait for the backup media to load before the operation times out.")]
		[GlobalizedCategory("Database Settings")]
		[PropertyOrder(110)]
		#endregion
		public int TapeLoadWaitTime
		{
			get { return ServerSettingsStructVal.TapeLoadWaitTime; }
			set
			{
				if (ServerSettingsStructVal.TapeLoadWaitTime != value)
				{
					_serverSettingsStruct.TapeLoadWaitTime = value;
					// Raises OnPropertiesUpdated because changing the minutes can change the
					// derived TapeLoadWaitType; going from 0 to 5, for instance, moves it from the
					// value cast from 1 to the value cast from 2.
					notifyAboutChanges();
				}
			}
		}

		#region Global properties
		[GlobalizedName("Time to retain each backup set (day)")]
		[GlobalizedDescription(
			"Enter the number of days to store a backup set before it is overwritten. If you specify the backup retention in this field, you do not have to specify retention options when performing a backup. \r\n" +
			"If you change the retention to a value other than 0 (default), a warning message displays if you attempt to backup before the set number of days has passed.")]
		[GlobalizedCategory("Database Settings")]
		[PropertyOrder(120)]
		#endregion
		public int MediaRetentionDays
		{
			get { return ServerSettingsStructVal.MediaRetentionDays; }
			set
			{
				if (ServerSettingsStructVal.MediaRetentionDays != value)
				{
					_serverSettingsStruct.MediaRetentionDays = value;
				}
			}
		}

		#region Global properties
		[GlobalizedName("Compress database backup")]
		[GlobalizedDescription(
			"Specifies whether to compress new database backups by default, if selected. \r\n" +
			"Note: CPU usage can dramatically increase during compression. Additional CPU usage can also impact any concurrent operations.")]
		[GlobalizedCategory("Database Settings")]
		[PropertyOrder(125)]
		#endregion
		[TypeConverter(typeof(Common.Converters.BoolConverter))]
		[Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		public bool CompressBackups
		{
			get { return ServerSettingsStructVal.CompressBackups; }
			set
			{
				if (ServerSettingsStructVal.CompressBackups != value)
				{
					_serverSettingsStruct.CompressBackups = value;
				}
			}
		}

		#region Global properties
		[GlobalizedName("Database recovery interval (min)")]
		[GlobalizedDescription(
			@"Enter the amount of time that can elapse when recovering each database. When an instance starts, each database is recovered by rolling back uncommitted transactions and rolling forward transactions that were committed but changes were not written to disk when the instance stopped. The default is 0, which allows SQL Server to automatically configure the recovery time. In general, the recovery time is less than a minute and a checkpoint occurs at one minute. Do not change this setting from 0 unless checkpoints impact performance because of their frequency. If a change is needed, increase the value in small increments.")]
		[GlobalizedCategory("Database Settings")]
		[PropertyOrder(130)]
		#endregion
		public int RecoveryIntervalTime
		{
			get { return ServerSettingsStructVal.RecoveryIntervalTime; }
			set
			{
				if (ServerSettingsStructVal.RecoveryIntervalTime != value)
				{
					_serverSettingsStruct.RecoveryIntervalTime = value;
				}
			}
		}

		[Common.Editors.FileSystemBrowseEditor(EnumBrowseType.FoldersOnly)]
		[Editor(typeof(Common.Columns.FileSystemBrowseEditor), typeof(UITypeEditor))]
		#region Global properties
		[GlobalizedName("Default data directory")]
		[GlobalizedDescription(
			@"Enter a default directory to use when adding new data files.")]
		[GlobalizedCategory("Database Settings")]
		[PropertyOrder(140)]
		#endregion
		public EditorData DefaultDataPath
		{
			get
			{
				// A new EditorData is built on each read, carrying the connection for the
				// folder-browse editor and the path as both the object and the display value.
				return new EditorData()
				{
					Connection = Connection,
					ObjectValue = ServerSettingsStructVal.DefaultDataPath,
					ToStringValue = ServerSettingsStructVal.DefaultDataPath
				};
			}
			set
			{
				// Expects a non-null value, since ToString is called on it; the editor's text
				// becomes the stored path.
				string sStringValue = value.ToString();
				#region ServerSettingsStructVal.DefaultDataPath != sStringValue
				if (ServerSettingsStructVal.DefaultDataPath != sStringValue)
				{
					_serverSettingsStruct.DefaultDataPath = sStringValue;
				}
				#endregion
			}
		}

		/// <summary>
		/// Same display name, category and order as DefaultDataPath; CalculateVisible shows exactly
		/// one of the two depending on DefaultEditable.
		/// </summary>
		[ReadOnly(true)]
		#region Global properties
		[GlobalizedName("Default data directory")]
		[GlobalizedDescription(
			@"Enter a default directory to use when adding new data files.")]
		[GlobalizedCategory("Database Settings")]
		[PropertyOrder(140)]
		#endregion
		public EditorData DefaultDataPathReadOnly
		{
			get
			{
				return DefaultDataPath;
			}
		}

		[Common.Editors.FileSystemBrowseEditor(EnumBrowseType.FoldersOnly)]
		[Editor(typeof(Common.Columns.FileSystemBrowseEditor), typeof(UITypeEditor))]
		#region Global properties
		[GlobalizedName("Default log directory")]
		[GlobalizedDescription(
			@"Enter a default directory to use when adding new log files.")]
		[GlobalizedCategory("Database Settings")]
		[PropertyOrder(150)]
		#endregion
		public EditorData DefaultLogPath
		{
			get
			{
				return new EditorData()
				{
					Connection = Connection,
					ObjectValue = ServerSettingsStructVal.DefaultLogPath,
					ToStringValue = ServerSettingsStructVal.DefaultLogPath
				};
			}
			set
			{
				string sStringValue = value.ToString();
				#region ServerSettingsStructVal.DefaultLogPath != sStringValue
				if (ServerSettingsStructVal.DefaultLogPath != sStringValue)
				{
					_serverSettingsStruct.DefaultLogPath = sStringValue;
				}
				#endregion
			}
		}

		[ReadOnly(true)]
		#region Global properties
		[GlobalizedName("Default log directory")]
		[GlobalizedDescription(
			@"Enter a default directory to use when adding new log files.")]
		[GlobalizedCategory("Database Settings")]
		[PropertyOrder(150)]
		#endregion
		public EditorData DefaultLogPathReadOnly
		{
			get
			{
				return DefaultLogPath;
			}
		}
		#region IPropertyPages methods
		protected override void CalculateVisible()
		{
			// Major 9 or higher counts as SQL Server 2005 or later. For example, Major 9 on an
			// Enterprise edition shows SQL Mail and CLR but still hides CompressBackups, which
			// needs Major 10 or higher plus Enterprise.
			bool bIsSql2005 = _databaseVersion.Major >= 9;

			SetVisible(EnableSQLMail_PropertyName, bIsSql2005);
			SetVisible(CLREnabled_PropertyName, bIsSql2005);
			// Compress Backups appears only for Enterprise Edition of SQL Server
			SetVisible(
				CompressBackups_PropertyName,
				_databaseVersion.Major >= 10 && _bIsEnterpriseEdition);
			// Each path pair toggles on DefaultEditable, so the grid shows either the editable
			// folder browser or its read-only twin, never both.
			SetVisible(DefaultDataPath_PropertyName, DefaultEditable);
			SetVisible(DefaultDataPathReadOnly_PropertyName, !DefaultEditable);
			SetVisible(DefaultLogPath_PropertyName, DefaultEditable);
			SetVisible(DefaultLogPathReadOnly_PropertyName, !DefaultEditable);
		}
		#endregion
		#endregion
		#region IValueEditing methods

		[Browsable(false)]
		public IsEditableValue IsEditableValueDelegate
		{
			get
			{
				// Built on first read; the default answers false for every property name, and the
				// same instance is returned on later reads.
				if (_bIsEditableValueDelegate == null)
				{
					_bIsEditableValueDelegate = delegate(string propName) { return false; };
				}

				return _bIsEditableValueDelegate;
			}
		}
		#endregion
		#region IClonable methods

		public object Clone()
		{
			// Clone and CloneDeep return the same deep copy.
			return CloneDeep();
		}

		#endregion
		#region Public static methods
		public static EnumTapeLoadWaitType ConvertInt32ToTapeLoadWaitType(int nTapeLoadWaitTime)
		{
			int nTemp;
			// Maps minutes to the enum by sign, casting 0, 1 or 2: a negative time gives 0,
			// exactly 0 gives 1, and a positive time gives 2, so 15 gives the value cast from 2.
			if (nTapeLoadWaitTime <= 0)
			{
				if (nTapeLoadWaitTime != 0)
					nTemp = 0;
				else
					nTemp = 1;
			}
			else
				nTemp = 2;

			EnumTapeLoadWaitType enumTapeLoadWaitType = (EnumTapeLoadWaitType)nTemp;

			return enumTapeLoadWaitType;
		}
		public static int ConvertTapeLoadWaitTypeToInt32(EnumTapeLoadWaitType enumTapeLoadWaitType, int nDefaultTimeout)
		{
			// Reverse direction: TryForInterval returns nDefaultTimeout, TryOnce returns 0 and
			// anything else -1, so a -1 written here reads back through
			// ConvertInt32ToTapeLoadWaitType as the value cast from 0.
			int nTapeLoadWaitTime =
				(enumTapeLoadWaitType == EnumTapeLoadWaitType.TryForInterval) ?
				nDefaultTimeout :
				((enumTapeLoadWaitType == EnumTapeLoadWaitType.TryOnce) ? 0 : -1);

			return nTapeLoadWaitTime;
		}
		/// <summary>
		/// Load all languages from current server
		/// </summary>
		public static IList<DBObjectIDStruct> LoadLanguages(IConnection connection, bool invalidateCache)
		{
			// Returns the language list without storing it; assign the result to Languages so
			// DefaultLanguageName can resolve names. invalidateCache is passed straight to
			// DatabaseObjectsLoader.
			IList<DBObjectIDStruct> ilstDBObjectIDStructTemp =
				DatabaseObjectsLoader.GetDatabaseObjects(
				connection, null, ToadObjectType.SQLLanguage,
				null, invalidateCache);

			return ilstDBObjectIDStructTemp;
		}
		#endregion
		#region BaseGlobalizedObject methods
		public override BaseGlobalizedObject CloneDeep()
		{
			// Rebuilds through the constructor, so the version is read from the connection again
			// and DefaultVisible and DefaultEditable start at true instead of being copied. The
			// cached name, the previous timeout and a new List holding the same language entries
			// are then copied across, so adding to or removing from either list leaves the other
			// alone.
			return new ServerSettings(ServerSettingsStructVal,
				_actionType, Connection, _bIsEnterpriseEdition)
			{
				_sDefaultLanguageName = _sDefaultLanguageName,
				_nTapeLoadWaitTimeoutPrev = _nTapeLoadWaitTimeoutPrev,
				Languages = (Languages != null) ? new List<DBObjectIDStruct>(Languages) : null
            };
		}
		#endregion

		#region Private properties
		private IConnection Connection
		{
			[DebuggerStepThrough]
			get { return _iconnection; }
		}
		#endregion

		#region Private methods
		private void notifyAboutChanges()
		{
			// Passes this as the sender and null as the second argument to the base class's
			// OnPropertiesUpdated.
			OnPropertiesUpdated(this, null);
		}

		#endregion

		public const int InitialScriptLength = 1024;
		/// <summary>
		/// These strings must equal the property names used in the SetVisible calls of
		/// CalculateVisible; renaming a property without updating its constant breaks that
		/// visibility switch.
		/// </summary>
		public const string DefaultDataPath_PropertyName = "DefaultDataPath";
		public const string DefaultDataPathReadOnly_PropertyName = "DefaultDataPathReadOnly";
		public const string DefaultLogPath_PropertyName = "DefaultLogPath";
		public const string DefaultLogPathReadOnly_PropertyName = "DefaultLogPathReadOnly";
		public const string EnableSQLMail_PropertyName = "EnableSQLMail";
		public const string CLREnabled_PropertyName = "CLREnabled";
		public const string CompressBackups_PropertyName = "CompressBackups";
	}
}
