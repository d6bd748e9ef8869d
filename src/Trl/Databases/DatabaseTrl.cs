/*
 * Represents one database in the object tree and produces its cached state, child folders, icon,
 * tooltip, drop script and description notes. GenerateData reads status, access and backup details
 * with the query registered in Init, so Init must run before any data is loaded. The result is
 * wrapped by EncapsulateData and read back through InternalData, which every state property,
 * GetListOfTrls, GetImageIndex and Comment use. SQL Azure and SQL Server take separate paths
 * throughout, and SQL Server features are also gated on the major version.
 */
using System;
using System.Data;
using System.Text;
using Quest.Toad.Cache;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Assemblies;
using Quest.Toad.SqlServer.Trl.FullTextCatalog;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.SqlServer.Trl.Synonyms;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.SqlServer.Trl.Schemas;
using Quest.Toad.SqlServer.Trl.DatabaseTriggers;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.SqlServer.Trl.Rules;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.Trl.Certificates;
using Quest.Toad.SqlServer.Trl.StoredProcs;
using Quest.Toad.SqlServer.Trl.ExtendedStoredProcs;
using Quest.Toad.SqlServer.Trl.AsymmetricKeys;
using Quest.Toad.SqlServer.Trl.SymmetricKeys;
using Quest.Toad.SqlServer.Trl.PartitionFunctions;
using Quest.Toad.SqlServer.Trl.PartitionSchemes;
using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.SqlServer.Trl.XMLSchemaCollections;
using Quest.Toad.SqlServer.Trl.SystemDataTypes;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Processing;


namespace Quest.Toad.SqlServer.Trl.Databases
{
	/// <summary>
	/// Tree node for a single database, built from a trl string whose schema part holds the
	/// database name.
	/// </summary>
	public sealed class DatabaseTrl : LhsObjectTrl, ITrlSource, ITrlAccess, ITrlComment, ICloneable, ITrlDrop,
		ITrlDropOption, ITrlActionOption, ITrlExtraNotes
	{
		/// <summary>
		/// Shared across all instances and set only by Init; GenerateData calls String on it with
		/// the current connection, so it is null until Init has run.
		/// </summary>
		private static Sql databaseSql;

		/// <summary>
		/// Default drop options, created in the Drop state. ITrlDropOption hands out this instance,
		/// and GetDropSql falls back to it when it is not given a DatabaseDropOptions.
		/// </summary>
		private DatabaseDropOptions dropOptions = new DatabaseDropOptions(EnumDropOrRenameState.Drop);
		/// <summary>
		/// One instance per node, so repeated requests for the snapshot revert action get the same
		/// options object.
		/// </summary>
		private DatabaseSnapshotRevertOptions snapshotOptions = new DatabaseSnapshotRevertOptions();

		public DatabaseTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			// The database name is the schema part of the trl, so Name and Parser.Schema agree for
			// every instance.
			Name = Parser.Schema;
			SystemFolder = Global.GetString(typeof (DatabaseTrl), "System Databases");
		}

		public override string SubFolder
		{
			get
			{
				// Federated Azure databases are filed under their own folder. Reading IsFederated
				// goes through InternalData, so it needs the cached data.
				if (Connection.Type == "SqlAzure" && InternalData.IsFederated)
					return Global.GetString(typeof (DatabaseTrl), "Federation Members");
				
				return base.SubFolder;
			}
			// The setter only passes the value to the base class; the Azure override above still
			// wins when it applies.
			set { base.SubFolder = value; }
		}


		/// <summary>
		/// Used when the database list has already fetched the row data, so the node gets its data
		/// and system flag without running its own query.
		/// </summary>
		public DatabaseTrl(string trl, IConnection conn, DatabaseTrlData data) : this(trl, conn)
		{
			SystemObject = data.IsSystemDatabase;

			// store the cache data
			CacheData(data);
		}

		/// <summary>
		/// Builds a fresh DatabaseTrlData for this database by running the query chosen in Init.
		/// The Azure and SQL Server queries return different column layouts, so each branch reads
		/// its own ordinals.
		/// </summary>
		protected override Object GenerateData
		{
			get
			{
				// create the new cache
				Object liveCache;
				// Keeps the busy indicator up for the whole load, including the query round trip.
				using (Busy busy = new Busy())
				{
					// load all the other data
					DatabaseTrlData data = new DatabaseTrlData(Connection);

					if (Connection.Type == "SqlAzure")
					{
						// need a connection that is never part of the pool
						IDbConnection conn = Connection.Db();
						// Order matters: take the lock, switch this connection to the database,
						// then query, so no other user of the sync object changes the session's
						// database in between.
						try
						{
							// the GRANT api does not allow maintainance of the session state
							// we need to syncronize the DB list maintainance and the GRANT api
							// nested connections always fail
							lock (((Connection)Connection).SyncObject(conn))
							{
								// use the same database we used to generate the data
								Connection.ChangeSchema(conn, Parser.Schema);
								// get the data
								using (IDataReader rs = Connection.Query(conn, databaseSql.String(Connection), Parser.Schema))
								{
									// Azure rows carry status text and flag in columns 1 and 2,
									// access mode in 3, then read-only, system and federated flags
									// in 4 to 6. Owner, HasAccess and backup date are not read on
									// this path.
									if (rs.Read())
									{
										// set sql data
										data.DbStatus = Utils.GetStatus((string)rs[1], (bool)rs[2]);
										data.AccessMode = Utils.GetUserAccess((string)rs[3]);
										data.ReadOnly = (bool)rs[4];
										data.IsSystemDatabase = (bool)rs[5];
										// If the query returns no row, every field keeps the value
										// set by the DatabaseTrlData constructor.
										data.IsFederated = (bool) rs[6];
									}
								}
							}
						}
						finally
						{
							// release the connection
							Connection.Release(conn);
						}
					}
					else
					{
						// get sql 2005 data
						IDataReader rs = Connection.Query(databaseSql.String(Connection), Parser.Schema);
						// The reader is disposed in the finally block even when a cast fails
						// partway through the row.
						try
						{
							SSSqlPlatforms sslPlatformHelper = new SSSqlPlatforms(Connection);

							if (rs.Read())
							{
								// SQL Server layout: owner, access flag, status text and flag,
								// access mode, read-only and system flags, then backup date,
								// source database id, containment and Service Broker from column 8
								// onward.
								data.Owner = (string) rs[1];
								data.HasAccess = (bool) rs[2];
								data.DbStatus = Utils.GetStatus((string) rs[3], (bool) rs[4]);
								data.AccessMode = Utils.GetUserAccess((string) rs[5]);
								data.ReadOnly = (bool) rs[6];
								data.IsSystemDatabase = (bool) rs[7];
								// Columns 8 to 11 can be DBNull, so each one is checked before it
								// is cast. A null last backup leaves LastBackupDate at whatever
								// DatabaseTrlData already holds.
								if (!rs.IsDBNull(8))
									data.LastBackupDate = (DateTime) rs[8];
								// A null source database id is kept as a null int?, not as zero.
								data.SourceDbId = rs.IsDBNull(9) ? (int?) null : (int) rs[9];
								if (!rs.IsDBNull(10))
									data.ContainmentStatus = (EnumDatabaseContainmentStatus) ((byte) rs[10]);
								// Column 11 is read only when the platform is newer than SQL
								// Server 2000; on older servers IsServiceBrokerEnabled keeps its
								// default.
								if (!sslPlatformHelper.Is2000OrEarlier && !rs.IsDBNull(11))
									data.IsServiceBrokerEnabled = (bool)rs[11];
							}
						}
						finally
						{
							//dispose
							if (rs != null)
								rs.Dispose();
						}
					}


					// capture the cache
					liveCache = data;
				}

				// Returned unwrapped; EncapsulateData wraps it later.
				return liveCache;
			}
		}

		/// <summary>
		/// Typed view of Data. Every state property below reads through it, so reading one may
		/// trigger a data load.
		/// </summary>
		private DatabaseTrlData InternalData
		{
			get { return (DatabaseTrlData) Data; }
		}

		/// <summary>
		/// Databases sit above schemas, so they are never reported as schema-bound.
		/// </summary>
		public override bool InSchema
		{
			get { return false; }
		}

		/// <summary>
		/// True only when backup checking is enabled, the database is not a snapshot and its status
		/// is Normal. The deadline is the last backup plus the configured days and hours; for
		/// example, a backup at 09:00 with 2 days and 3 hours set gives a deadline two days later
		/// at 12:00, and the result is true once the current time passes it.
		/// </summary>
		private static bool DoesDbNeedBackup(DatabaseTrlData data)
		{
			if (SqlServerSettings.Instance.EnableDbBackupChecking && !data.IsSnapshot &&
				data.DbStatus == DatabaseStatus.Normal)
			{
				DateTime dbNeedBackup = data.LastBackupDate;
				dbNeedBackup = dbNeedBackup.AddDays(SqlServerSettings.Instance.BackupDaysCheck.CurrentValue);
				dbNeedBackup = dbNeedBackup.AddHours(SqlServerSettings.Instance.BackupHoursCheck.CurrentValue);
				return dbNeedBackup < DateTime.Now;
			}
			return false;
		}

		/// <summary>
		/// Child folders appear only when the database can be opened: SQL Server needs HasAccess,
		/// the other connection types skip that test, and on every type the status must be Normal
		/// or Standby. Otherwise the list is empty.
		/// </summary>
		protected override TrlCollection GetListOfTrls()
		{
			TrlCollection trlList = new TrlCollection();
			DatabaseTrlData data = InternalData;
			if (Connection.Type != "SqlServer" || data.HasAccess)
			{
				// don't give child items when not logged in
				if (data.DbStatus == DatabaseStatus.Normal || data.DbStatus == DatabaseStatus.Standby)
				{
					// One parser is reused for every child. Each child takes this node's trl with
					// only Type changed, so every folder points at the same database.
					TrlParser trlParser = new TrlParser(this);

					if (trlParser.DatabaseObject == null)
					{
						trlParser.DatabaseObject = trlParser.Schema;
						trlParser.Extra = new[] {string.Empty, string.Empty};
					}
					trlParser.DatabaseObject = null;
					trlParser.Extra = null;

					// Tables, views, indexes, stored procedures, functions, users, roles, user
					// types and system data types are added for every connection type that passes
					// the checks above.
					trlParser.Type = "TABLE";
					trlList.Add(new TableListTrl(trlParser.ToString(), this.Connection));

					trlParser.Type = "VIEW";
					trlList.Add(new ViewListTrl(trlParser.ToString(), this.Connection));

					trlParser.Type = "INDEX";
					trlList.Add(new IndexListTrl(trlParser.ToString(), this.Connection));

					trlParser.Type = "STOREDPROC";
					trlList.Add(new StoredProcListTrl(trlParser.ToString(), this.Connection));

					// Extended stored procedures are listed only under master.
					if (trlParser.Schema == "master")
					{
						trlParser.Type = "EXSTOREDPROC";
						trlList.Add(new ExtendedStoredProcListTrl(trlParser.ToString(), this.Connection));
					}

					trlParser.Type = "UDF";
					trlList.Add(new UdfListTrl(trlParser.ToString(), this.Connection));

					// Synonyms, schemas and database triggers need Azure or SQL Server 2005 (major
					// version 9) or later.
					if (Connection.Type == "SqlAzure" || (Connection.Type == "SqlServer" && Connection.Version.Major >= 9))
					{
						trlParser.Type = "SYNONYM";
						trlList.Add(new SynonymListTrl(trlParser.ToString(), this.Connection));
					}

					trlParser.Type = "USER";
					trlList.Add(new UserListTrl(trlParser.ToString(), this.Connection));

					trlParser.Type = "ROLE";
					trlList.Add(new RoleListTrl(trlParser.ToString(), this.Connection));
				
					if (Connection.Type == "SqlAzure" || (Connection.Type == "SqlServer" && Connection.Version.Major >= 9))
					{
						trlParser.Type = "SCHEMA";
						trlList.Add(new SchemaListTrl(trlParser.ToString(), this.Connection));
					}

					// Assemblies, keys, certificates and XML schema collections are SQL
					// Server-only, from major version 9.
					if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
					{
						trlParser.Type = "ASSEMBLY";
						trlList.Add(new AssemblyListTrl(trlParser.ToString(), this.Connection));

						trlParser.Type = "ASYMMETRICKEY";
						trlList.Add(new AsymmetricKeyListTrl(trlParser.ToString(), this.Connection));

						trlParser.Type = "CERTIFICATE";
						trlList.Add(new CertificateListTrl(trlParser.ToString(), this.Connection));

						trlParser.Type = "SYMMETRICKEY";
						trlList.Add(new SymmetricKeyListTrl(trlParser.ToString(), this.Connection));

						trlParser.Type = "XMLSCHEMACOLLECTION";
						trlList.Add(new XMLSchemaCollectionListTrl(trlParser.ToString(), this.Connection));
					}

					if (Connection.Type == "SqlAzure" || (Connection.Type == "SqlServer" && Connection.Version.Major >= 9))
					{
						trlParser.Type = "DATABASE-TRIGGER";
						trlList.Add(new DatabaseTriggerListTrl(trlParser.ToString(), this.Connection));
					}

					trlParser.Type = "UDDT";
					trlList.Add(new UddtListTrl(trlParser.ToString(), this.Connection));
					
					// Rules, defaults and full-text catalogs are never offered on Azure.
					if (Connection.Type == "SqlServer")
					{
						trlParser.Type = "RULE";
						trlList.Add(new RuleListTrl(trlParser.ToString(), this.Connection));

						trlParser.Type = "DEFAULT";
						trlList.Add(new DefaultListTrl(trlParser.ToString(), this.Connection));						

						trlParser.Type = "FULLTEXTCATALOG";
						trlList.Add(new FullTextCatalogListTrl(trlParser.ToString(), this.Connection));
					}

					// Sequences require SQL Server major version 11 or later.
					if (Connection.Type == "SqlServer" && Connection.Version.Major >= 11)
					{
						trlParser.Type = "SEQUENCE";
						trlList.Add(new Quest.Toad.SqlServer.Trl.Sequences.SequenceListTrl(trlParser.ToString(), this.Connection));
					}

					if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
					{
						trlParser.Type = "PARTITIONSCHEME";
						trlList.Add(new PartitionSchemeListTrl(trlParser.ToString(), this.Connection));

						trlParser.Type = "PARTITIONFUNCTION";
						trlList.Add(new PartitionFunctionListTrl(trlParser.ToString(), this.Connection));
					}

					trlParser.Type = "SYSDATATYPE";
					trlList.Add(new SysDatatypeListTrl(trlParser.ToString(), this.Connection));

					// These children are addressed by appending a fixed suffix to this node's
					// Location rather than through the parser type.
					trlList.Add(new DatabasePropertiesTrl(Location + "/PROPERTIES", this.Connection));
					trlList.Add(new DatabaseOptionsTrl(Location + "/OPTIONS", this.Connection));

					if (Connection.Type == "SqlServer")
					{
						trlList.Add(new DBFilegroupsTrl(Location + "/FILEGROUPS", this.Connection));
						trlList.Add(new DBFilesTrl(Location + "/FILES", this.Connection));
					}
					trlList.Add(new DatabaseGrantsTrl(Location + "/GRANTS", this.Connection));
					if (Connection.Type == "SqlServer")
						trlList.Add(new DatabaseExtendedPropertiesTrl(Location + "/EXTENDEDPROPERTIES", this.Connection));
					if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
						trlList.Add(new ServiceBroker.ServiceBrokerTrl(Location + "/SERVICEBROKER", this.Connection));

					// On Azure, federation members get neither the federation list nor the script
					// node; every other connection type always gets the script node.
					if (Connection.Type == "SqlAzure")
					{
						if (!InternalData.IsFederated)
						{
							trlList.Add(new DatabaseFederationListTrl(Location + "/FEDERATION", this.Connection));
							trlList.Add(new DatabaseObjectScriptTrl(Location + "/SCRIPT", Connection));
						}
					}
					else
						trlList.Add(new DatabaseObjectScriptTrl(Location + "/SCRIPT", Connection));
				}
			}
			return trlList;
		}


		/// <summary>
		/// Starts from a base image, then either replaces it or layers overlays on it through
		/// CompositeImageManager. Each composite call wraps the current index, so later overlays
		/// sit on earlier ones.
		/// </summary>
		protected override int GetImageIndex()
		{
			int index = 0xCE; // Normal Sql database

			DatabaseTrlData data = InternalData;
			// mark containment databases
			if (data.ContainmentStatus != EnumDatabaseContainmentStatus.ContainmentNone)
				index = 0x30D;

			// Backup, access-mode, snapshot and read-only marks apply only to Normal SQL Server
			// databases the user can open; a Normal database without access gets one overlay
			// instead.
			if (data.DbStatus == DatabaseStatus.Normal)
			{
				if (Connection.Type == "SqlServer")
				{
					if (data.HasAccess)
					{
						// When a backup is due, the base image is swapped, with a separate image
						// for contained databases, before any overlay is added.
						if (DoesDbNeedBackup(data))
						{
							if (data.ContainmentStatus != EnumDatabaseContainmentStatus.ContainmentNone)
								index = 0x37B;
							else
								index = 0x354;
						}

						if (data.AccessMode == DatabaseUserAccess.Single)
							index = CompositeImageManager.CompositeImageIndex(0x1C0, index);
						else if (data.AccessMode == DatabaseUserAccess.Restricted)
							index = CompositeImageManager.CompositeImageIndex(0x1C1, index);

						// Snapshot and read-only are exclusive here: a snapshot never also gets
						// the read-only overlay.
						if (data.IsSnapshot)
							index = CompositeImageManager.CompositeImageIndex(0x2F8, index);
						else if (data.ReadOnly)
							index = CompositeImageManager.CompositeImageIndex(0x1A6, index);
					}
					else
						index = CompositeImageManager.CompositeImageIndex(0x163, index);
				}
				else
				{
					// Azure
					if (data.IsFederated)
						index = CompositeImageManager.CompositeImageIndex(0x26E, index);
				}
			}
			else
			{
				// Offline replaces the image entirely, so it also drops the containment base.
				// Every other non-Normal status keeps the base and adds one overlay, and an
				// unlisted status falls to the default overlay.
				switch (data.DbStatus)
				{
					case DatabaseStatus.Offline:
						index = 0x160;
						break;
					case DatabaseStatus.Restoring:
					case DatabaseStatus.RecoveryPending:
					case DatabaseStatus.Recovering:
						index = CompositeImageManager.CompositeImageIndex(0x1BF, index);
						break;
					case DatabaseStatus.EmergencyMode:
						index = CompositeImageManager.CompositeImageIndex(0x339, index);
						break;
					case DatabaseStatus.Standby:
						index = CompositeImageManager.CompositeImageIndex(0x1C2, index);
						break;
					case DatabaseStatus.Copying:
						index = CompositeImageManager.CompositeImageIndex(0xAC, index);
						break;
					default:
						index = CompositeImageManager.CompositeImageIndex(0x1C3, index);
						break;
				}
			}

			return index;
		}

		/// <summary>
		/// Wraps the loaded data in a DatabaseCache tied to this node.
		/// </summary>
		protected override object EncapsulateData(object data)
		{
			return new DatabaseCache(this, data);
		}

		/// <summary>
		/// Reads "Snapshot" or "Database" followed by the name, both localized. The setter ignores
		/// assignments.
		/// </summary>
		public override string Description
		{
			get
			{
				return Strings.GetLocalizedName(
					"{0} {1}",
					Strings.GetLocalizedName(IsSnapshot ? "Snapshot" : "Database"), Parser.Schema);
			}
			set { }
		}

		public DatabaseStatus Status
		{
			get { return InternalData.DbStatus; }
		}

		public bool ReadOnly
		{
			get { return InternalData.ReadOnly; }
		}

		public bool IsServiceBrokerEnabled
		{
			get { return InternalData.IsServiceBrokerEnabled; }
		}

		public DatabaseUserAccess AccessMode
		{
			get { return InternalData.AccessMode; }
		}

		public bool IsSnapshot
		{
			get { return InternalData.IsSnapshot; }
		}

		public bool IsFederated
		{
			get { return InternalData.IsFederated; }
		}

		public EnumDatabaseContainmentStatus ContainmentStatus
		{
			get { return InternalData.ContainmentStatus; }
		}

		/// <summary>
		/// Builds the script through a script node found by Location, using the options for viewing
		/// source; RecreateSource uses the recreate options instead.
		/// </summary>
		public string Source
		{
			get
			{
				DatabaseObjectScriptTrl scriptTrl = DatabaseObjectScriptTrl.GetDatabaseObjectScriptTrl(Location, this.Connection);
				return scriptTrl.GetScript(ScriptOptions.GetScriptOptionsForSource(this));
			}
		}

		public string RecreateSource
		{
			get
			{
				DatabaseObjectScriptTrl scriptTrl = DatabaseObjectScriptTrl.GetDatabaseObjectScriptTrl(Location, this.Connection);
				return scriptTrl.GetScript(ScriptOptions.ScriptOptionsForRecreateSource);
			}
		}

		/// <summary>
		/// Returns true without loading data when the connection is not connected. Otherwise it
		/// needs the access flag and a Normal or Standby status, the same rule GetListOfTrls uses.
		/// </summary>
		public bool HasAccess
		{
			get
			{
				if (!Connection.Connected)
					return true;

				DatabaseTrlData data = InternalData;
				return data.HasAccess &&
					(data.DbStatus == DatabaseStatus.Normal ||
					data.DbStatus == DatabaseStatus.Standby);
			}
		}

		/// <summary>
		/// The tooltip is built once and then served from CachedComment, so later changes in the
		/// data do not show until that cache is reset. Lines are joined with CRLF: the name first,
		/// then status if not Normal, access mode if known, read-only, then either the no-access
		/// message or the backup warning, and finally the federation mark.
		/// </summary>
		public string Comment
		{
			get
			{
				if (!HasCachedComment)
				{
					string comment = Name;

					DatabaseTrlData data = InternalData;
					if (data.DbStatus != DatabaseStatus.Normal)
					{
						comment += "\r\n" + Utils.StatusToString(data.DbStatus);
					}
					if (data.AccessMode != DatabaseUserAccess.Unknown)
					{
						comment += "\r\n" + Utils.AccessModeToString(data.AccessMode);
					}
					if (data.ReadOnly)
					{
						comment += "\r\n" + Global.GetString(typeof (DatabaseTrl), "Read Only");
					}
					if (data.DbStatus == DatabaseStatus.Normal)
					{
						if (!data.HasAccess)
						{
							// The message shows the connection's real login name and the database
							// name.
							comment += "\r\n" + Global.GetString(typeof(DatabaseTrl), "Server user '{0}' is not a valid user in database '{1}'.", Connection.ConnectOptions.TrueUserName, Name);
						}
						else if (Connection.Type != "SqlAzure" && DoesDbNeedBackup(data))
						{
							comment += "\r\n" + Global.GetString(typeof (DatabaseTrl), "Needs backup");
						}
					}

					if (Connection.Type == "SqlAzure" && data.IsFederated)
					{
						comment += "\r\n" + Global.GetString(typeof(DatabaseTrl), "Federation member");
					}

					CachedComment = comment;
				}
				return CachedComment;
			}
		}

		/// <summary>
		/// Looks for live cached data for this node and releases the cache lock before using what
		/// it found. If there is none, or it yields no clone, a bare node is built from Location
		/// and loads its data on demand.
		/// </summary>
		object ICloneable.Clone()
		{
			DatabaseTrl clone = null;

			// find the existing created object
			ILiveCache cache = null;
			Object liveCache = null;
			try
			{
				cache = Quest.Toad.Cache.LiveCache.FindAndLockCache(this);
				if (cache != null)
					liveCache = cache.Data;
			}
			finally
			{
				// release the cache
				if (cache != null)
					cache.Release();
			}

			if (liveCache != null)
			{
				// The cache holds either a DatabaseTrlData or a FastTable row set from the
				// database list, so both shapes are handled.
				DatabaseTrlData data = liveCache as DatabaseTrlData;

				if (data != null)
				{
					// clone the cached data
					data.AccessMode = InternalData.AccessMode;
					// These fields are copied from this node's data onto the cached object before
					// it is passed to the new node.
					data.DbStatus = InternalData.DbStatus;
					data.HasAccess = InternalData.HasAccess;
					data.IsSystemDatabase = InternalData.IsSystemDatabase;
					data.LastBackupDate = InternalData.LastBackupDate;
					data.Owner = InternalData.Owner;
					data.ReadOnly = InternalData.ReadOnly;
					data.SourceDbId = InternalData.SourceDbId;
					clone = new DatabaseTrl(Parser.Trl, Connection, data);
				}
				else
				{
					// use other procedure to load cache
					FastData.FastTable table = (FastData.FastTable) liveCache;
					// A cached table without columns or rows gives no clone, and the fallback below is
					// used.
					if (table.Columns.Count > 0 && table.Rows.Count > 0)
						clone = DatabaseListTrl.CreateTrl(table.Rows[0], Connection, false);
				}

				// The clone keeps this node's system flag whichever path built it.
				if (clone != null)
					clone.SystemObject = SystemObject;
			}

			return clone ?? new DatabaseTrl(Location, Connection);
		}

		/// <summary>
		/// The result is assembled in this order: option statements, then the USE master statement,
		/// then the DROP. Azure gets neither the options nor USE, and no GO separator.
		/// </summary>
		string ITrlDrop.GetDropSql(object options)
		{
			// Any options object that is not DatabaseDropOptions, including null, falls back to
			// this node's default drop options.
			DatabaseDropOptions dbOptions = options as DatabaseDropOptions;
			if (dbOptions == null)
				dbOptions = dropOptions;

			StringBuilder sBuilder = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
			StringBuilder sSetDBInSingleUserMode = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
			StringBuilder sUseDBStatement = new StringBuilder();

			if (!Utils.IsAzure(Connection))
			{
				// use master DB should be first line in file
				if (dbOptions.ScriptOptions.UseStatementEnabled)
				{
					ScriptUtils.GetScriptChangeDB("master", sUseDBStatement, dbOptions.ScriptOptions);
				}

				// The length is recorded first so a line break is added only if the options call
				// actually wrote something.
				int initialSetDbStmtLen = sSetDBInSingleUserMode.Length;

				//Get the script for altering database options
				ScriptUtils.GetScriptDropOrRenameOptions(sSetDBInSingleUserMode,
					new DBObjectIDStruct(Parser.Schema, ToadObjectType.Database), Connection, dbOptions);

				if (sSetDBInSingleUserMode.Length != initialSetDbStmtLen)
					sSetDBInSingleUserMode.AppendLine();
			}

			// Snapshot drops are guarded by a DB_ID check; quotes in the name are doubled, so a'b
			// becomes a''b inside the literal.
			if (dbOptions.IsSnapshot)
			{
				sBuilder.AppendFormat("IF (DB_ID('{0}') IS NOT NULL){1}",
					Parser.Schema.Replace("'", "''"), Environment.NewLine);
				sBuilder.Append("  ");
			}

			// Marks where the DROP text starts, after any snapshot guard, so the code below can
			// tell whether anything was appended.
			int lenSBuilderMark = sBuilder.Length;

			sBuilder.AppendBlank(ConstStrings.SqlKeyWord_DROP)
				.AppendBlank(ConstStrings.SqlKeyWord_DATABASE)
				.Append(DoeUtils.EncloseInSquareBrackets(Parser.Schema));

			ScriptUtils.AppendSemicolumn(sBuilder, dbOptions.ScriptOptions);

			if (!Utils.IsAzure(Connection))
			{
				//End the script as per given options
				ScriptUtils.AppendGo(sBuilder, dbOptions.ScriptOptions);
			}

			//Append the drop statement
			StringBuilder sBuildFinal = new StringBuilder();
			//Append the start statement
			if (lenSBuilderMark != sBuilder.Length)
			{
				sBuildFinal.Append(sSetDBInSingleUserMode);
				sBuildFinal.Append(sUseDBStatement);
				sBuildFinal.Append(sBuilder);
			}
			else
			{
				sBuildFinal.Append(sSetDBInSingleUserMode);
				sBuildFinal.Append(sBuilder);
			}
			return sBuildFinal.AppendLine().ToString();
		}

		//Suppress as interface method not used here
		public ITrl[] GetDropExtraTrls(object options)
		{
			// Returns null instead of an empty array, so callers must check for null.
			return null;
		}
		
		/// <summary>
		/// Registers the query text for each connection type and minimum version. GenerateData
		/// looks it up on the connection, so this must run once before any database data is loaded.
		/// </summary>
		public static void Init()
		{
			databaseSql = new Sql(typeof (DatabaseTrl), "DatabaseData", "Get additional database data",
				Quest.Toad.SqlServer.Query.Databases.Database2K, "SqlServer", "8.0");
			databaseSql.Add(Quest.Toad.SqlServer.Query.Databases.Database2005, "SqlServer", "9.0");
			databaseSql.Add(Quest.Toad.SqlServer.Query.Databases.AzureDatabase1_0, "SqlAzure", "10.25");
			databaseSql.Add(Quest.Toad.SqlServer.Query.Databases.Database2012, "SqlServer", "11.0");
		}

		/// <summary>
		/// Get Database trl location
		/// </summary>
		public static string GetDatabaseTrlLocation(IConnection connection, string databaseName)
		{
			// The location starts from the connection's own trl, so it names the database on that
			// connection.
			TrlParser trlParser = new TrlParser(connection.TypeTrl);
			trlParser.Type = "DATABASE";
			trlParser.Schema = databaseName;
			return trlParser.Trl;
		}

		/// <summary>
		/// Get Database TRL
		/// </summary>
		public static DatabaseTrl GetDatabaseTrl(IConnection connection, string databaseName)
		{
			return new DatabaseTrl(GetDatabaseTrlLocation(connection, databaseName), connection);
		}

		public static DatabaseTrl GetModelDBTrl(IConnection connection)
		{
			return GetDatabaseTrl(connection, "model");
		}

		public static bool HasAccessToModelDB(IConnection connection)
		{
			// Builds a new node for model each time. On a connected connection, reading HasAccess
			// goes through InternalData to that node's data.
			return GetModelDBTrl(connection).HasAccess;
		}

		object ITrlDropOption.DropOptions
		{
			get
			{
				// Drop options exist only for SQL Server; other connection types get null.
				if (Connection.Type != "SqlServer")
					return null;
				else
					return dropOptions;
			}
		}

		object ITrlDropOption.GenerateSqlDropOptions
		{
			// Returns the same object as DropOptions, so changes made through either property
			// affect both.
			get { return ((ITrlDropOption)this).DropOptions; }
		}

		object ITrlActionOption.ActionOptions(string actionName)
		{
		   // On SqlServer, the CheckDatabase action gets a new options object, and the snapshot
		   // revert shares the single snapshot revert options instance.
		   if (Connection.Type == "SqlServer")
		   {
		    	// Action names are matched as text against the enum member names; any other name,
		    	// or any non-SQL Server connection, gets null.
		    	if(actionName.CompareTo(EnumActionRHSType.CheckDatabase.ToString())==0)
		    	{
		    		return new CheckDatabaseOptions(Connection);
		    	}
		    	else if(actionName.CompareTo(EnumActionRHSType.RestoreDbFromSnapshot.ToString())==0)
		    	{
		    		return snapshotOptions;
		    	}
		   }
		   return null;
		}
		
       #region ITrlExtraNotes implementation
		/// <summary>
		/// Returns the value of the database's MS_Description extended property. When no property
		/// with that name exists, it returns the value of a newly constructed, empty
		/// ExtendedProperty.
		/// </summary>
		public string Read()
		{
			ExtendedPropertiesPL objExtendedPropertiesPl = new ExtendedPropertiesPL();
			ExtendedProperty objExtendedProperty = new ExtendedProperty();
			ExtendedPropsObjectInfo extendedPropObjInfo = ExtendedPropsObjectInfo.GetDatabaseInfo(Parser.Schema);
			objExtendedPropertiesPl.Initialize(EnumActionType.Alter, extendedPropObjInfo, Connection, false);
			if (objExtendedPropertiesPl.Properties.Count > 0)
			{
				foreach (ExtendedProperty objProps in objExtendedPropertiesPl.Properties)
				{
					// The loop stops at the first property with the description name.
					if (objProps.Name == ConstStrings.SqlPrincipal_MS_Description)
					{
						objExtendedProperty = objProps;
						break;
					}
				}
			}
			return objExtendedProperty.Value;
		}

		/// <summary>
		/// Builds a USE for this database with batch separators turned off, then appends the
		/// drop-and-create script for the description property, and runs both as one statement.
		/// </summary>
		public void Write(string notes)
		{
			StringBuilder builder = new StringBuilder();
			ExtendedPropsObjectInfo extendedPropInfo = ExtendedPropsObjectInfo.GetDatabaseInfo(Parser.Schema);

			ScriptOptions scriptOptions = new ScriptOptions();
			scriptOptions.BatchSeparatorEnabled = false;
			ScriptUtils.GetScriptChangeDB(Parser.Schema, builder, scriptOptions);
			builder.Append(extendedPropInfo.DropCreateScript(ConstStrings.SqlPrincipal_MS_Description, notes, Connection));

			string sqlStatement = builder.ToString();
			CommandResult command = ScriptEngineHelper.ExecuteStatement(ref sqlStatement, (Connection)Connection);
			// A failure is reported in the command result rather than thrown, so it is rethrown
			// here to reach the caller.
			if (command.Exception != null)
			{
				throw command.Exception;
			}
		}

		public string NotesDescription(ITrl trl)
		{
			// Joins the description property name, a localized "of" and the given node's
			// Description, separated by spaces.
			return Quest.Toad.SqlServer.Doe.Common.ConstStrings.SqlPrincipal_MS_Description
				+ " " + Global.GetString(typeof(DatabaseTrl), "of") + " " + trl.Description;
		}

		public bool NotesSupported
		{
			get
			{
				// Notes are offered on every connection type except Azure.
				return (Connection.Type != "SqlAzure");
			}
		}

		public string NotesMenuCaption
		{
			get { return Quest.Toad.SqlServer.Doe.Common.ConstStrings.SqlPrincipal_MS_Description; }
		}
		#endregion
	}
}
