/*
 * Lists the databases of a server connection as a filtered, SQL-backed browser node and turns each
 * result row into a DatabaseTrl. Init fills the shared base list queries per server version and
 * prepares four SQL Server 2012 query texts that differ only in whether backup-date and AlwaysOn
 * joins and columns are included. CreateAdapter then picks one of these for each run, based on the
 * extra columns chosen in browser settings, the backup-checking setting and the VIEW SERVER STATE
 * permission. It also imposes a system-database filter when no filter is given. Three static
 * extra-column definitions are created by the first constructor and shared by every instance. On
 * Azure, a QueryDone handler drops the master row when the connection lacks master access.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Filter;
using Quest.Toad.Util;
using Quest.Toad.DatabaseBrowser;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl.ServerProperties;
using Quest.Toad.Trl;
using Quest.FastData;
using Queries = Quest.Toad.SqlServer.Query.Databases;


namespace Quest.Toad.SqlServer.Trl.Databases
{
	public sealed class DatabaseListTrl : SSFilteredSqlTrl, ITrlType, ITrlHelpTopic, ITrlImages, ITrlExtraColumnsAvailable, Quest.Toad.Util.IPrerequisite<object, object>
	{
		#region Constants
		public int ImageIndex {get {return imageIndex;}}
		public int SelectedImageIndex {get {return imageIndex;}}
		public int StateImageIndex { get { return -1; } }
		private int imageIndex = 206; 
		#endregion

		#region Fields
		/// <summary>
		/// Show all databases by default. If false, then in any case only databases with accessing rights will be appear in list
		/// </summary>
		private bool showAll = true;
		#endregion

		#region Pseudoattributes
		public bool InSchema { get { return false; } }
		public string ParentDescription { get { return null; } }
		public string SubFolder { get { return null; } }
		public string HelpTopic { get { return @"Databases\Databases.htm"; } }
		public string HelpFile { get { return "TS20.chm"; } }

		#region static Sql variables

		/// <summary>
		/// Built once, with thread-safe initialization, on first use: the 8.0 and 9.0 list queries
		/// with the backup placeholders replaced by a LEFT OUTER JOIN on the latest
		/// backup_finish_date per database from msdb.dbo.backupset. CreateAdapter may add an 11.0
		/// text to this same shared object.
		/// </summary>
		private static Lazy<Sql> s_lzsqlListDatabasesWBackupSql = new Lazy<Sql>(
			() =>
			{
				string sDbasesSql = string.Empty;
				sDbasesSql = Queries.DatabaseList2K.Replace("{{DATABASEBACKUPFILEDS}}", "bs.backup_finish_date AS [LastBackupDate],").Replace("{{DATABASEBACKUPJOIN}}", " LEFT OUTER JOIN (SELECT database_name, MAX(backup_finish_date) AS [backup_finish_date] FROM msdb.dbo.backupset GROUP BY database_name) bs ON sd.name = bs.database_name");
				Sql lzsqlListDatabasesWBackupSql = new Sql(typeof(DatabaseListTrl), "DatabaseListWBackupData", "Get a list of databases with backup date information", sDbasesSql, "SqlServer", "8.0");

				sDbasesSql = Queries.DatabaseList2005.Replace("{{DATABASEBACKUPFILEDS}}", "bs.backup_finish_date AS [LastBackupDate],").Replace("{{DATABASEBACKUPJOIN}}", " LEFT OUTER JOIN (SELECT database_name, MAX(backup_finish_date) AS [backup_finish_date] FROM msdb.dbo.backupset GROUP BY database_name) bs ON sd.name = bs.database_name");
				lzsqlListDatabasesWBackupSql.Add(sDbasesSql, "SqlServer", "9.0");
				return lzsqlListDatabasesWBackupSql;

			}, true);

		private static Lazy<Sql> s_lzsqlListDatabasesWAlwaysOnSql = new Lazy<Sql>(
			() =>
			{
				return new Sql(typeof(DatabaseListTrl), "DatabaseListWAlwaysOnData", "Get a list of databases with AlwaysOn information", Queries.DatabaseListWithAlwaysOn2012, "SqlServer", "11.0");
			}, true);

		#endregion



		#endregion

		/// <summary>
		/// Last Backup Date appear only when dbo has connection to msdb
		/// </summary>
		private bool EnableDbBackupChecking
		{
			// Both conditions must hold: the connection reports msdb access and the global setting
			// is on.
			get { return (Connection as SqlServerConnection).HasMsdbAccess && SqlServerSettings.Instance.EnableDbBackupChecking; }
		}
		/// <summary>
		/// Shared by all instances and created by the first constructor; ExtraColumnsAvailable
		/// offers these exact objects and CreateAdapter looks them up with Contains in the columns
		/// chosen in settings.
		/// </summary>
		private static SimpleExtraColumn
			lastbackupdatecolumn
			, alwaysonsynchstatecolumn
			, alwaysonrolecolumn
			;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="trl">location string</param>
		/// <param name="conn">'am database' for which this trl belongs</param>
		public DatabaseListTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			// Each of the three columns is built only while its static is still null, so later
			// instances reuse the first objects.
			if (lastbackupdatecolumn == null)
			{
				lastbackupdatecolumn = new SimpleExtraColumn
					(
						Global.GetString(typeof(DatabaseListTrl), "Last Backup")
						, @"bs.backup_finish_date as lst_bckup_date"
						, false
					);
			}

			if (alwaysonsynchstatecolumn == null)
			{
				// The expression maps synchronization_state codes to text, for example 2 gives
				// Synchronized, and yields an empty string for databases with no local replica
				// row; it uses the dbr alias, which is joined only in the AlwaysOn query variants.
				alwaysonsynchstatecolumn = new SimpleExtraColumn
					(
						Global.GetString(typeof(DatabaseListTrl), "Synchronization State")
						, @"CASE WHEN ISNULL(dbr.is_local, 0) <> 1 THEN N''
           WHEN synchronization_state = 0 THEN N'Not synchronized'
           WHEN synchronization_state = 1 THEN N'Synchronizing'
           WHEN synchronization_state = 2 THEN N'Synchronized'
           WHEN synchronization_state = 3 THEN N'Reverting'
           WHEN synchronization_state = 4 THEN N'Initializing'
	       ELSE N'Unknown' END AS [SynchronizationStateDesc]"
						, false
					);
			}
			if (alwaysonrolecolumn == null)
			{
				// Same pattern for the replica role: 1 gives Primary and 2 gives Secondary, and
				// databases without a local replica row get an empty string.
				alwaysonrolecolumn = new SimpleExtraColumn
					(
						Global.GetString(typeof(DatabaseListTrl), "Availability Role")
						, @"CASE WHEN ISNULL(dbr.is_local, 0) <> 1 THEN N''
         WHEN role = 0 THEN N'Resolving' 
         WHEN role = 1 THEN N'Primary'
         WHEN role = 2 THEN N'Secondary'
         ELSE 'Unknown' END AS [AvailabilityRoleDesc]"
						, false
					);
			}

			if (Connection != null && Connection.Type == "SqlAzure")
			{
				// Only Azure connections attach the handler, so only their result tables can lose
				// the master row.
				QueryDone += QueryDone_EventHandler;
			}

		}

		private void QueryDone_EventHandler(object sender, EventArgs e)
		{
			var userConnection = Connection as SqlServerConnection;
			if (userConnection.HasMasterAccess == false)
			{ // remove the master database only when there is no access to it

				var tbl = FastTable;
				// Only the first row whose Name equals "master" exactly (case-sensitive) is
				// removed, and the loop stops there; an empty or column-less table is left as is.
				if (tbl != null && tbl.Columns.Count > 0)
				{
					foreach (FastRow row in tbl.Rows)
					{
						if (((string)row["Name"]).Equals("master"))
						{
							tbl.Rows.Remove(row);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Setting this to false makes CreateTrl return null for rows whose HasAccess is false, so
		/// such databases get no node.
		/// </summary>
		public bool ShowAll { get { return showAll; } set { showAll = value; } }

		#region Properties
		public override string Name
		{
			get { return Strings.GetLocalizedName("Databases"); }
		}


		/// <summary>
		/// Определение есть ли доступ VIEW SERVER STATE.
		/// </summary>
		private bool IsViewServerStateGranted
		{
			// The value is read from the server permissions node on each access;
			// OnPrerequisiteCall fills that same node in the background on 2012 and later.
			get { return ServerPermissionsTrl.GetTrl(Connection).IsViewServerState; }
		}
		#endregion


		#region Overrides

		protected override object EncapsulateData(object data)
		{
			return new SqlServerListCache(this, data);
		}

		protected override ITrl CreateTrl(FastRow row)
		{
			// The inverted ShowAll becomes bCreateOnlyForAccessible, so the default ShowAll of
			// true creates nodes for all databases.
			return CreateTrl(row, this.Connection, !this.showAll);
		} 

		/// <summary>
		/// Выполняет построение DatabaseTrl используя пришедшую в parameter строку распарсенных входных данных
		/// </summary>
		/// <param name="row"></param>
		/// <param name="iconnection"></param>
		/// <param name="bCreateOnlyForAccessible">true-создавать только для тех используя в которых имеется какой-то доступ; false-всегда создавать</param>
		/// <returns></returns>
		public static DatabaseTrl CreateTrl(FastRow row, IConnection iconnection, bool bCreateOnlyForAccessible)
		{
			DatabaseTrl dbTrl = null;
			// A row is skipped (null returned) only on an Azure connection without master access
			// when its name is "master"; otherwise the locator is the connection's schema locator
			// with the database name in the Schema slot.
			if (iconnection.Type != @"SqlAzure"
				|| (iconnection as SqlServerConnection).HasMasterAccess
				|| !(row[ConstStrings.SqlTrlColumnName_Name] as string).Equals("master")
				)
			{

				var parser = new TrlParser(DatabaseListTrl.GetDatabaseListTrlLocation(iconnection));
				parser.Schema = (string)row[ConstStrings.SqlTrlColumnName_Name];
				dbTrl = CreateTrl(row, iconnection, parser.Trl, bCreateOnlyForAccessible);
			}
			return dbTrl;
		}

		/// <summary>
		/// Выполняет построение DatabaseTrl
		/// </summary>
		/// <param name="row">строка входных данных с которых надо производить парсинг</param>
		/// <param name="iconnection"></param>
		/// <param name="bCreateOnlyForAccessible">true-создавать только для тех используя в которых имеется какой-то доступ; false-создавать всегда</param>
		/// <param name="sLocation">путь к TRL</param>
		/// <returns></returns>
		public static DatabaseTrl CreateTrl(FastRow row, IConnection iconnection, string sLocation, bool bCreateOnlyForAccessible)
		{
			// Fields read depend on the platform: non-Azure rows supply HasAccess, LastBackupDate,
			// Owner and SourceDbId, plus IsBrokerEnabled on 2005 and later, while Azure rows
			// supply FederationMember instead; status, access mode, read-only and system flags are
			// read on every platform.
			DatabaseTrlData dbTrlData = new DatabaseTrlData(iconnection);
			SSSqlPlatforms sqlplatform = new SSSqlPlatforms(iconnection);
			if (sqlplatform.IsAzure == false)
			{
				//3  HasAccess
				bool bHasAccess = row.ReadSqlBooleanField("HasAccess");
				
				if (bHasAccess == false)
				{ //у нас нет доступа??
					// The early null return happens before any other field is read; when
					// bCreateOnlyForAccessible is false, an inaccessible database still gets a
					// node with HasAccess false.
					if (bCreateOnlyForAccessible)
					{
						return null;
					}
				}

				// If the column does not hold a DateTime, for instance when the query selects NULL
				// AS [LastBackupDate], the date stays at the default DateTime value.
				DateTime dtLastBackUpDate = new DateTime();
				if (row["LastBackupDate"] is DateTime)
				{
					dtLastBackUpDate = (DateTime)row["LastBackupDate"];
				}


				dbTrlData.HasAccess = bHasAccess;
				dbTrlData.LastBackupDate = dtLastBackUpDate;
				dbTrlData.Owner = (string)row["Owner"];
				// The as-cast gives null when the column holds no int, for example a database
				// value of NULL.
				dbTrlData.SourceDbId = row["SourceDbId"] as int?;
				if (sqlplatform.Is2005OrLater)
				{ // 8-BrokerEnabled
					dbTrlData.IsServiceBrokerEnabled = row.ReadSqlBooleanField("IsBrokerEnabled");
				}
			}
			else // if (sqlplatform.IsAzure == false)
			{
				dbTrlData.IsFederated = row.ReadSqlBooleanField("FederationMember");
			}

			//4  Status
			dbTrlData.DbStatus = Quest.Toad.SqlServer.Common.Utils.GetStatus((string)row[ConstStrings.SqlTrlColumnName_Status]
				, row.ReadSqlBooleanField("InStandBy")
				);

			//5  AccessMode
			dbTrlData.AccessMode = Quest.Toad.SqlServer.Common.Utils.GetUserAccess((string)row["AccessMode"]);

			//6  ReadOnly
			dbTrlData.ReadOnly = row.ReadSqlBooleanField("ReadOnly");
			//7  IsSystemDatabase
			dbTrlData.IsSystemDatabase = row.ReadSqlBooleanField("IsSystemDatabase");

			if (sqlplatform.Is2012OrLater)
			{
				// A missing or -1 Containment value leaves ContainmentStatus at whatever
				// DatabaseTrlData sets by default.
				int intContainment = row.ReadIntField("Containment", -1);
				if (intContainment != -1)
				{
					dbTrlData.ContainmentStatus = ((EnumDatabaseContainmentStatus)intContainment);
				}
			}
			return new DatabaseTrl(sLocation, iconnection, dbTrlData);
		}

		protected override string ReplaceCount(string currentSql)
		{
			// Connection types other than "SqlServer", such as "SqlAzure", fall through to the
			// Azure count query.
			if (this.Connection.Type == "SqlServer")
			{
				// If this is SQL Server 2005, we must exclude the real time snapshots, returning
				// counts that are congruent with what the user sees. Luckily for performance,
				// everything is indexed on the master database; to get the count, we don't have to
				// join against anything. Also, we skip FULLTEXT here because it only 
				// applies to SQL Server 2008 or later.
				if (this.Connection.Version.Major >= 9)
				{
					return Queries.DatabaseListCount2005;
				}

				return Queries.DatabaseListCount;
			}

			// We don't filter out the system databases either
			return Queries.AzureDatabaseListCount1_0;
		}


		/// <summary>
		/// This trl has a count that can be calculated without retrieving all of the objects.
		/// </summary>
		protected override bool HasCount { get { return true; } }


		/// <summary>
		/// Return a list of extra columns that can be added when retrieving databases.
		/// </summary>
		public List<TrlExtraColumn> ExtraColumnsAvailable
		{
			get
			{
				// The offered columns depend on the platform: 2000 or earlier gets crdate as the
				// creation date; later versions get create_date, and non-Azure servers also get
				// recovery model and compatibility level. The backup column requires non-Azure
				// plus backup checking, and the two AlwaysOn columns require 2012 or later with
				// VIEW SERVER STATE. The first three column objects are new on each read, while
				// the last three are the shared statics.
				var platform = new SSSqlPlatforms(this.Connection);
				List<TrlExtraColumn> columns = new List<TrlExtraColumn>();
				// Azure only supports create_date.
				if (platform.Is2000OrEarlier)
				{
					columns.Add(
						new SimpleExtraColumn(Global.GetString(typeof(DatabaseListTrl), "Creation Date")
							, "crdate"
							, false
							)
						);
				}
				else
				{
					columns.Add(
						new SimpleExtraColumn(Global.GetString(typeof(DatabaseListTrl), "Creation Date")
							, "create_date"
							, false
							)
						);


					if (platform.IsAzure == false)
					{
						columns.Add(
							new SimpleExtraColumn(Global.GetString(typeof(DatabaseListTrl), "Recovery Model")
								, "recovery_model_desc"
								, false
								)
							);
						columns.Add(
							new SimpleExtraColumn(Global.GetString(typeof(DatabaseListTrl), "Compatibility")
								, "compatibility_level"
								, false
								)
							);

					}

				}

				if (platform.IsAzure == false && this.EnableDbBackupChecking == true)
				{
					columns.Add(lastbackupdatecolumn);
				}

				if (platform.Is2012OrLater == true && this.IsViewServerStateGranted == true)
				{
					columns.Add(alwaysonsynchstatecolumn);
					columns.Add(alwaysonrolecolumn);
				}

				return columns;
			}
		}



		public Func<ITrlParser, object, object> PrerequisiteCall
		{
			get { return OnPrerequisiteCall; }
		}

		/// <summary>
		/// Rejects a call meant for a different locator. On 2012 or later it starts a background
		/// fill of the server permissions node, ignores the table it returns, and returns null in
		/// every case.
		/// </summary>
		private object OnPrerequisiteCall(ITrlParser itrlParser, object oParametersUnused)
		{

			if (base.Parser.Equals(itrlParser) == false)
			{
				throw new ArgumentException(string.Format("The caller expects other TRL with location: '{0}'",
					itrlParser.ToString()
				));
			}

			SSSqlPlatforms sqlplatform = new SSSqlPlatforms(this.Connection);
			if (sqlplatform.Is2012OrLater == true)
			{
				var permstrl = ServerPermissionsTrl.GetTrl(this.Connection);
				permstrl.BackgroundProcessing = true;

				FastTable ftbl;
				permstrl.TryGetFastTableFilled(out ftbl);
			}


			return null;
		}

		protected override ToadDataAdapter CreateAdapter(IDbConnection connection, FilterInfo filterInfo, Boolean countOnly)
		{
			// Grab the correct platform sql to use
			SSSqlPlatforms sqlpltfrm = new SSSqlPlatforms(this.Connection);


			// Each run starts from the shared base query set and switches to the backup query set
			// below when backup data is needed.
			Sql = CommonSql.ListDatabases;

			if (countOnly == false)
			{
				var irts = this as ITrlExtraColumnsAvailable;
				if (irts != null)
				{
					// extraColumns is refreshed from browser settings only for full queries;
					// count-only runs leave the previously stored value untouched.
					extraColumns = BrowserSettings.Instance.GetExtraColumns(irts, false);
				}

				string sSql = string.Empty;
				// Choosing the backup column in settings is enough to use the backup query, and it
				// also turns the global backup-checking setting on, which EnableDbBackupChecking
				// reads from then on.
				if (EnableDbBackupChecking == true || (extraColumns != null && extraColumns.Contains(lastbackupdatecolumn)))
				{ // get all attributes
					Sql = s_lzsqlListDatabasesWBackupSql.Value;
					SqlServerSettings.Instance.EnableDbBackupChecking = true;

					if (sqlpltfrm.Is2012OrLater)
					{
						// The AlwaysOn variant needs the permission and at least one AlwaysOn
						// column: on a 2012 server with backup checking, the role column chosen
						// and VIEW SERVER STATE granted, databaselist2012withbackupandalwayson is
						// used.
						if (IsViewServerStateGranted && extraColumns != null && (extraColumns.Contains(alwaysonsynchstatecolumn) || extraColumns.Contains(alwaysonrolecolumn)))
						{
							sSql = databaselist2012withbackupandalwayson;
						}
						else
						{
							sSql = databaselist2012withbackup;
						}
					}
				}
				else if (sqlpltfrm.Is2012OrLater)
				{
					if (IsViewServerStateGranted && extraColumns != null && (extraColumns.Contains(alwaysonsynchstatecolumn) || extraColumns.Contains(alwaysonrolecolumn)))
					{
						sSql = databaselist2012withalwayson;
					}
					else
					{
						sSql = databaselist2012;
					}
				}

				// An empty text, as on pre-2012 servers or when Init has not filled the 2012
				// strings, adds nothing; otherwise the text is registered for SqlServer 11.0 on
				// the current Sql object and the cached SQL is dropped so the next run picks it
				// up.
				if (string.IsNullOrEmpty(sSql) == false)
				{
					Sql.Add(sSql, "SqlServer", "11.0");
					DropSqlCache();
				}
			}

			// Filter out system databases if not set in options.
			if (filterInfo == null || filterInfo.Unfiltered)
			{
				if (!SqlServerSettings.Instance.ShowSystemObjects)
				{
					SimpleFilterInfo sfilterInfo = null;
					if (this.Connection.Version.Major >= 9)
					{
						sfilterInfo = new Database2005FilterInfo() { ShowSystemObjects = false };
					}
					else
					{
						sfilterInfo = new Database2KFilterInfo() { ShowSystemObjects = false };
					}

					sfilterInfo.CriteriaType = FilterCriteriaType.Contains;
					filterInfo = new FixedFilterInfo(sfilterInfo);
				}
			}

			return base.CreateAdapter(connection, filterInfo, countOnly);
		}



		public override Type FilterInfoType
		{
			get
			{
				// Major version 9 or higher selects the 2005 filter type, the same split
				// CreateAdapter uses when it builds the system-object filter.
				if (this.Connection.Version.Major >= 9)
				{
					return typeof(Database2005FilterInfo);
				}
				return typeof(Database2KFilterInfo);
			}
		}


		protected override string FilterString
		{
			get { return "WHERE"; }
		}


		/// <summary>
		/// Set only by Init and read by CreateAdapter; while null, no 2012 text is added.
		/// </summary>
		private static string databaselist2012 = null;
		private static string databaselist2012withalwayson = null;
		private static string databaselist2012withbackup = null;
		private static string databaselist2012withbackupandalwayson = null;

		public static void Init()
		{
			// The base queries get no backup join and a NULL LastBackupDate column, so rows still
			// carry that column and CreateTrl leaves the date at its default.
			string sSql = Queries.DatabaseList2K.Replace("{{DATABASEBACKUPJOIN}}", string.Empty).Replace("{{DATABASEBACKUPFILEDS}}", "NULL AS [LastBackupDate],");
			CommonSql.ListDatabases.Add(sSql, "SqlServer", "8.0");

			sSql = Queries.DatabaseList2005.Replace("{{DATABASEBACKUPJOIN}}", string.Empty).Replace("{{DATABASEBACKUPFILEDS}}", "NULL AS [LastBackupDate],");
			CommonSql.ListDatabases.Add(sSql, "SqlServer", "9.0");
			// Azure is registered under its own type "SqlAzure" with its own list query.
			CommonSql.ListDatabases.Add(Queries.AzureDatabaseList1_0, "SqlAzure", "10.25");

			// Each 2012 variant fills two placeholder pairs: either the msdb backup join plus
			// backup_finish_date, or nothing plus NULL; and either the AlwaysOn joins limited to
			// local replicas (is_local = 1) plus IsAvailability, SynchronizationState and
			// AvailabilityRole, or nothing.
			databaselist2012 = Queries.DatabaseList2012.Replace("{{DATABASEBACKUPJOIN}}", string.Empty).Replace("{{DATABASEBACKUPFILEDS}}", "NULL AS [LastBackupDate],");
			databaselist2012 = databaselist2012.Replace("{{ALWAYSONJOIN}}", string.Empty).Replace("{{ALWAYSONCOLUMNS}}", string.Empty);

			databaselist2012withbackup = Queries.DatabaseList2012.Replace("{{DATABASEBACKUPFILEDS}}", "bs.backup_finish_date AS [LastBackupDate],").Replace("{{DATABASEBACKUPJOIN}}", " LEFT OUTER JOIN (SELECT database_name, MAX(backup_finish_date) AS [backup_finish_date] FROM msdb.dbo.backupset GROUP BY database_name) bs ON sd.name = bs.database_name");
			databaselist2012withbackup = databaselist2012withbackup.Replace("{{ALWAYSONJOIN}}", string.Empty).Replace("{{ALWAYSONCOLUMNS}}", string.Empty);

			databaselist2012withalwayson = Queries.DatabaseList2012.Replace("{{DATABASEBACKUPJOIN}}", string.Empty).Replace("{{DATABASEBACKUPFILEDS}}", "NULL AS [LastBackupDate],");
			databaselist2012withalwayson = databaselist2012withalwayson.Replace("{{ALWAYSONJOIN}}", " LEFT OUTER JOIN sys.dm_hadr_database_replica_states dbr on sd.database_id = dbr.database_id AND dbr.is_local = 1 LEFT OUTER JOIN sys.dm_hadr_availability_replica_states r on dbr.replica_id = r.replica_id AND r.is_local = 1");
			databaselist2012withalwayson = databaselist2012withalwayson.Replace("{{ALWAYSONCOLUMNS}}", ", ISNULL(dbr.is_local, 0) AS [IsAvailability], synchronization_state AS [SynchronizationState], role AS [AvailabilityRole]");

			databaselist2012withbackupandalwayson = Queries.DatabaseList2012.Replace("{{DATABASEBACKUPFILEDS}}", "bs.backup_finish_date AS [LastBackupDate],").Replace("{{DATABASEBACKUPJOIN}}", " LEFT OUTER JOIN (SELECT database_name, MAX(backup_finish_date) AS [backup_finish_date] FROM msdb.dbo.backupset GROUP BY database_name) bs ON sd.name = bs.database_name");
			databaselist2012withbackupandalwayson = databaselist2012withbackupandalwayson.Replace("{{ALWAYSONJOIN}}", " LEFT OUTER JOIN sys.dm_hadr_database_replica_states dbr on sd.database_id = dbr.database_id AND dbr.is_local = 1 LEFT OUTER JOIN sys.dm_hadr_availability_replica_states r on dbr.replica_id = r.replica_id AND r.is_local = 1");
			databaselist2012withbackupandalwayson = databaselist2012withbackupandalwayson.Replace("{{ALWAYSONCOLUMNS}}", ", ISNULL(dbr.is_local, 0) AS [IsAvailability], synchronization_state AS [SynchronizationState], role AS [AvailabilityRole]");

		}

		/// <summary>
		/// Возвращает список имен ВСЕХ БД как находимых в списке
		/// </summary>
		/// <returns></returns>
		public List<string> DatabasesList
		{
			get
			{
				// Each child node's Schema holds the database name set in CreateTrl; on an
				// instance with ShowAll false, inaccessible databases do not appear.
				var lst = new List<string>();
				var lstTrls = GetTrls();

				foreach (ITrl trl in lstTrls)
				{
					lst.Add(trl.Parser.Schema);
				}
				return lst;
			}
		}


		/// <summary>
		/// Возвращает список имен ВСЕХ доступных database: с доступом. 
		/// </summary>
		/// <returns></returns>
		public List<string> DatabasesWithAccessList
		{
			get
			{
				var lst = new List<string>();

				var lstTrls = GetTrls();

				// Each child node is cast to DatabaseTrl, and only those reporting HasAccess are
				// kept.
				foreach (DatabaseTrl trl in lstTrls)
				{
					if (trl.HasAccess)
					{
						lst.Add(trl.Parser.Schema);
					}
				}
				return lst;
			}
		}

		[DoNotUse("Temporarally hotfix only for patch 5.0.2. only")]
		public DatabaseTrl GetDatabaseTrl(string sDatabaseName)
		{
			DatabaseTrl dbTrl = null;

			var fstTbl = this.FastTable;
			// Only already loaded rows are searched: null is returned while a query is running or
			// when no table exists. Names are matched exactly and case-sensitively, and the found
			// row still goes through CreateTrl, so ShowAll false or the Azure master rule can
			// yield null.
			if (fstTbl != null && this.Processing == false)
			{
				int _iindex = fstTbl.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Name);
				FastRow _rowSystem = null;
				foreach (FastRow row in fstTbl.Rows)
				{
					if (sDatabaseName == (string)row[_iindex])
					{
						_rowSystem = row;
						break;
					}
				}
				if (_rowSystem != null)
				{
					dbTrl = (DatabaseTrl)this.CreateTrl(_rowSystem);
				}
			}
			return dbTrl;
		}

		public static DatabaseListTrl GetDatabaseListTrl(IConnection connection)
		{
			// Yields null when the connection's schema node is of another type.
			return connection.SchemaTrl as DatabaseListTrl;
		}

		public static string GetDatabaseListTrlLocation(IConnection connection)
		{
			return connection.SchemaTrl.Location;
		}
		public static DatabaseListTrl GetDatabaseWithAccessListTrl(IConnection connection)
		{
			// A null connection gives null instead of a list node.
			if (connection != null)
			{
				DatabaseListTrl dblsttrl = new DatabaseListTrl(GetDatabaseListTrlLocation(connection), connection);
				// A separate instance is used, so the shared SchemaTrl instance keeps listing all
				// databases.
				dblsttrl.ShowAll = false;
				return dblsttrl;
			}
			return null;
		}
		#endregion


	}
}
