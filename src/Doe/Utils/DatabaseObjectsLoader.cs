using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Quest.Toad.ConnectionManager;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.Grouping;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Base.Tree;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Databases;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ScriptMachine;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.Trl.Assemblies;
using Quest.Toad.SqlServer.Trl.AsymmetricKeys;
using Quest.Toad.SqlServer.Trl.Certificates;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.FullTextCatalog;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Trl.Operators;
using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.SqlServer.Trl.Schemas;
using Quest.Toad.SqlServer.Trl.ServerProperties;
using Quest.Toad.SqlServer.Trl.Synonyms;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.SqlServer.Trl.XMLSchemaCollections;
using Quest.Toad.SqlServer.Trl.SymmetricKeys;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Doe.Utils
{
	/// <summary>
	/// Static class to help load database objects
	/// </summary>
	public static class DatabaseObjectsLoader
	{
		/// <summary>
		/// Returns TRL location for defferent types of lists (tables, views, synonyms)
		/// </summary>
		/// <param name="toadObjectType">List type</param>
		/// <param name="sBaseLocation">Base TRL location</param>
		/// <param name="enumTrls">Which object of list</param>
		public static string GetTrlLocation(ToadObjectType toadObjectType, string sBaseLocation, Enum enumTrls)
		{
			return GetTrlLocation(toadObjectType, sBaseLocation, enumTrls, null);
		}
		/// <summary>
		/// Returns TRL location for defferent types of lists (tables, views, synonyms)
		/// </summary>
		/// <param name="toadObjectType">List type</param>
		/// <param name="sBaseLocation">Base TRL location</param>
		/// <param name="enumTrls">Which object of list</param>
		/// <param name="idicOptions">You may specify here addition option values for some lists</param>
		public static string GetTrlLocation(ToadObjectType toadObjectType, string sBaseLocation, Enum enumTrls, IDictionary idicOptions)
		{
			string rez = null;

			switch (toadObjectType)
			{
				case ToadObjectType.Table:
					switch ((Trl.Tables.TableObjectScriptTrl.EnumTasks)enumTrls)
					{
						case Trl.Tables.TableObjectScriptTrl.EnumTasks.TableConstraints:
							rez = sBaseLocation + "/" + "TABLE-CONSTRAINT";
							break;
						case Trl.Tables.TableObjectScriptTrl.EnumTasks.TableIndexes:
							rez = sBaseLocation + "/" + "INDEXES";
							break;
					}
					break;
			}

			return rez;
		}

		/// <summary>
		/// Returns list of server objects all non-system objects of specific type(s)
		/// </summary>
		/// <param name="connection">Database connection</param>
		/// <param name="databaseName">Database name</param>
		/// <param name="objectType">Object type to return</param>
		public static List<DBObjectIDStruct> GetDatabaseObjects(IConnection connection, string databaseName, ToadObjectType objectType)
		{
			return GetDatabaseObjects(connection, databaseName, objectType, false);
		}

		public static List<DBObjectIDStruct> GetDatabaseObjects(IConnection connection, string databaseName, ToadObjectType objectType, bool bRemoveNotAllowed)
		{
			// No schema filter and no cache invalidation are applied here.
			List<DBObjectIDStruct> rez = GetDatabaseObjects(connection, databaseName, objectType, null, false);
			if (bRemoveNotAllowed)
			{
				SSSqlPlatforms sysSqlPlatforms = new SSSqlPlatforms(connection);
				if (!sysSqlPlatforms.Is2000OrEarlier)
				{
					// Dropping sys and INFORMATION_SCHEMA only applies to servers newer than 2000;
					// on 2000 and earlier the list is returned unchanged.
					rez = (from dboObjectIDStruct in rez where IsOwnerAllowed(dboObjectIDStruct.SchemaName) select dboObjectIDStruct).ToList();
				}				
			}
			return rez;
		}

		/// <summary>
		/// Returns list of server objects all non-system objects of specific type(s)
		/// </summary>
		/// <param name="connection">Database connection</param>
		/// <param name="databaseName">Database name</param>
		/// <param name="objectType">Object type to return</param>
		/// <param name="sSchemaName">Only objects for this schema (owner) name will be returned. If null, then ignored!</param>
		/// <param name="invalidateCache">Set to true if we need to recreate cache for list trl (if nocache cache is specified does not have action)</param>
		public static List<DBObjectIDStruct> GetDatabaseObjects(IConnection connection, string databaseName, ToadObjectType objectType, string sSchemaName, bool invalidateCache)
		{
			List<DBObjectIDStruct> rez = null;
			FastTable tableData = null;

			switch (objectType)
			{
				case ToadObjectType.Table:
				case ToadObjectType.View:
					if (string.IsNullOrEmpty(sSchemaName))
					{
						switch (objectType)
						{
							case ToadObjectType.Table:
								if (invalidateCache)
								{
									Trl.Tables.TableListTrl.GetTableListTrl(connection, databaseName).InvalidateCache();
								}
								tableData = Trl.Tables.TableListTrl.GetTableListTrl(connection, databaseName).FastTable;
								break;
							case ToadObjectType.View:
								if (invalidateCache)
								{
									Trl.Views.ViewListTrl.GetViewListTrl(connection, databaseName).InvalidateCache();
								}
								tableData = Trl.Views.ViewListTrl.GetViewListTrl(connection, databaseName).FastTable;
								break;
						}
						break;
					}
					// Table and View fall through to the shared object-list query only when a
					// schema is given; with no schema they are served from their own list and
					// leave the switch by the break above.
					goto case ToadObjectType.StoredProcedure;
				case ToadObjectType.StoredProcedure:
				case ToadObjectType.Function:
					{
						BaseSqlTrl listDbObjects = (BaseSqlTrl)GetDatabaseObjectsList(connection, databaseName, sSchemaName, objectType);

						Version version9 = new Version(9, 0);
						Version curConnectionVersion = new Version(connection.Version.Major, connection.Version.Minor);

						Type filterType = ((ITrlFilter)listDbObjects).FilterInfoType;
						FilterInfo filterInfo = null;
						if (filterType != null)
						{
							filterInfo = (FilterInfo)Activator.CreateInstance(filterType);
						}
						if (filterInfo != null)
						{
							DBObjectType2005FilterInfo objectType2005FilterInfo
								= filterInfo as DBObjectType2005FilterInfo;

							if (objectType2005FilterInfo != null)
							{
								objectType2005FilterInfo.ObjectType.CriteriaType = StringCriteriaType.OneOf;
								// The filter keeps only rows whose type string is one of those
								// mapped from the requested object type for this platform, because
								// the shared list holds tables, views, procedures and functions
								// together.
								objectType2005FilterInfo.ObjectType.Values = DoeUtils.ConvertEnumDBObjectTypeToTypeStrings(objectType, new SSSqlPlatforms(connection));

								// Schema filtering is applied only from version 9.0 upward; on
								// older servers the schema argument is ignored and every object of
								// the type in the database is returned.
								if (curConnectionVersion >= version9 && !string.IsNullOrEmpty(sSchemaName))
								{
									objectType2005FilterInfo.SchemaName.CriteriaType = StringCriteriaType.EqualTo;
									// When the criterion is not case sensitive the schema name is
									// lowered first.
									objectType2005FilterInfo.SchemaName.Criteria = !objectType2005FilterInfo.SchemaName.CaseSensitive ? sSchemaName.ToLower() : sSchemaName;
								}
							}
						}

						// With no filter type the whole unfiltered list is read.
						tableData = listDbObjects.GetFastTable(((filterInfo != null) ? true : false), filterInfo);
					}
					break;
				case ToadObjectType.User:
					tableData = Trl.Users.UserListTrl.GetUserListTrl(connection, databaseName).FastTable;
					break;
				// Only databases the current login can access are listed; a null list leaves the
				// result null.
				case ToadObjectType.Database:
					List<string> lstDatabaseNames = DatabaseListTrl.GetDatabaseListTrl(connection).DatabasesWithAccessList;
					if (lstDatabaseNames != null)
					{
						rez = new List<DBObjectIDStruct>(lstDatabaseNames.Count);
						foreach (string databaseNam in lstDatabaseNames)
						{
							rez.Add(new DBObjectIDStruct(databaseNam));
						}
					}
					break;
				case ToadObjectType.SQLLanguage:
					LanguagesListTrl listLangs = LanguagesListTrl.GetTrl(connection);
					if (invalidateCache)
					{
						listLangs.InvalidateCache();
					}
					tableData = listLangs.FastTable;
					break;
				case ToadObjectType.Operator:
					List<string> lstOperatorsNames = Trl.Operators.OperatorListTrl.GetOperatorListTrl(connection).Names;
					if (lstOperatorsNames != null)
					{
						rez = new List<DBObjectIDStruct>(lstOperatorsNames.Count);
						foreach (string DBAdminMgrsNam in lstOperatorsNames)
						{
							rez.Add(new DBObjectIDStruct(DBAdminMgrsNam));
						}
					}
					break;
				case ToadObjectType.Assembly:
					tableData = Trl.Assemblies.AssemblyListTrl.GetTrl(connection, databaseName).FastTable;
					break;
				case ToadObjectType.AsymmetricKey:
					tableData = Trl.AsymmetricKeys.AsymmetricKeyListTrl.GetAsymmetricKeyListTrl(connection, databaseName).FastTable;
					break;
				case ToadObjectType.Certificate:
					tableData = Trl.Certificates.CertificateListTrl.GetCertificateListTrl(connection, databaseName).FastTable;
					break;
				case ToadObjectType.FullTextCatalog:
					tableData = Trl.FullTextCatalog.FullTextCatalogListTrl.GetFullTextCatalogListTrl(connection, databaseName).FastTable;
					break;
				case ToadObjectType.SymmetricKey:
					tableData = Trl.SymmetricKeys.SymmetricKeyListTrl.GetSymmetricKeyListTrl(connection, databaseName).FastTable;
					break;
				case ToadObjectType.Schema:
					tableData = Trl.Schemas.SchemaListTrl.GetSchemaListTrl(connection, databaseName).FastTable;
					break;
				case ToadObjectType.Synonym:
					tableData = Trl.Synonyms.SynonymListTrl.GetSynonymListTrl(connection, databaseName).FastTable;
					break;
				case ToadObjectType.Tipe:
					tableData = Trl.Uddts.UddtListTrl.GetUddtListTrl(connection, databaseName).FastTable;
					break;
				case ToadObjectType.XMLSchemaCollection:
					TrlParser parser = Trl.TrlHelper.GetParser(connection, databaseName);
					parser.Type = "XMLSCHEMACOLLECTION";
					Trl.XMLSchemaCollections.XMLSchemaCollectionListTrl listXMLSchemaCollectionTrl = new Trl.XMLSchemaCollections.XMLSchemaCollectionListTrl(parser.ToString(), connection);
					tableData = listXMLSchemaCollectionTrl.FastTable;
					break;
				case ToadObjectType.Login:
					tableData = Trl.Logins.LoginListTrl.GetLoginListTrl(connection).FastTable;
					break;
				case ToadObjectType.AppRole:
				case ToadObjectType.Role:
					{
						// Roles are built from role objects with their names and the requested
						// type, so the table step below is skipped.
						List<ITrl> list = null;
						rez = new List<DBObjectIDStruct>();

						switch (objectType)
						{
							case ToadObjectType.Role:
								{
									list = Trl.Roles.RoleListTrl.GetDBRoleList(connection, databaseName);
									
								}
								break;
							case ToadObjectType.AppRole:
								{
									list = Trl.Roles.RoleListTrl.GetAppRoleList(connection, databaseName);
								}
								break;
						}
						// add
						if (list != null)
						{
							foreach (ITrl itrlRle in list)
							{
								rez.Add(new DBObjectIDStruct(itrlRle.Name, objectType));
							}
						}							


						break;
					}
			}

			// If no table was produced for the type, the result stays null unless a case built it
			// directly, so callers must handle null.
			if (tableData != null)
			{
				switch (objectType)
				{
					// Operator and Database results are already built from name lists; if a table
					// were also set for them this resets the result to an empty list.
					case ToadObjectType.Operator:
					case ToadObjectType.Database:
						rez = new List<DBObjectIDStruct>();
						break; 
					default:
						rez = new List<DBObjectIDStruct>(tableData.Rows.Count);
						// The name column is looked up by its constant name first, then by literal
						// "name", since list sources differ in which one they expose.
						int nName = tableData.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Name);
						if (nName < 0)
						{
							nName = tableData.Columns.IndexOf("name");
						}
						int nAlias = tableData.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Alias);
						int nSchema = tableData.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Schema);
						// Sources without a schema column may expose an owner column instead; both
						// give the second part of the identifier.
						if (nSchema < 0)
						{
							nSchema = tableData.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Owner);
						}
						int nType = tableData.Columns.IndexOf("Type");
						int nId = tableData.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Id);

						foreach (FastRow fastRow in tableData)
						{
							switch (objectType)
							{
								case ToadObjectType.Schema:
								case ToadObjectType.Login:
								case ToadObjectType.User:
								case ToadObjectType.FullTextCatalog:
									rez.Add(new DBObjectIDStruct(DoeUtils.ReadSqlStringField(fastRow, nName)));
									break;
								case ToadObjectType.SQLLanguage:
									// Languages are keyed by alias and numeric id, not by name.
									rez.Add(new DBObjectIDStruct(DoeUtils.ReadSqlStringField(fastRow, nAlias), DoeUtils.ReadSqlInt32Field(fastRow, nId)));
									break;
								default:
									DBObjectIDStruct item;

									/* dbo (information_schema) schema is not know for SSql 2000
									 */
									if (nSchema >= 0)
									{
										item = new DBObjectIDStruct(DoeUtils.ReadSqlStringField(fastRow, nName), DoeUtils.ReadSqlStringField(fastRow, nSchema));
									}
									else
									{
										item = new DBObjectIDStruct(DoeUtils.ReadSqlStringField(fastRow, nName));
									}

									// A row's own type column takes priority; the requested type
									// is used only when that column is absent or does not map to a
									// known type.
									if (nType >= 0)
									{
										item.ObjectType = DoeUtils.ConvertStringToToadObjectType(fastRow[nType].ToString());
									}

									if (item.ObjectType == ToadObjectType.Undefined)
									{
										item.ObjectType = objectType;
									}

									rez.Add(item);
									break;
							}
						}
						break;						
				}

			}			

			return rez;
		}


		/// <summary>
		/// Returns specific database object 
		/// </summary>
		/// <param name="connection">Current database connection</param>
		/// <param name="databaseName">Database name</param>
		/// <param name="schemaName">Schema name. May be null!</param>
		/// <param name="objectName">Database object name</param>
		/// <param name="objectType">Type of database object (<see cref="ToadObjectType"/>)</param>
		/// <returns>
		/// Returns <see cref="ITrl"/> object that corresponds to database object. If such object can not found, than returns NULL
		/// </returns>
		public static ITrl GetDatabaseObject(IConnection connection, string databaseName, string schemaName, string objectName, ToadObjectType objectType)
		{
			ITrl rez = null;

			switch (objectType)
			{
				case ToadObjectType.Table:
					rez = Trl.Tables.TableTrl.GetTableTrl(connection, databaseName, schemaName, objectName);
					break;
				case ToadObjectType.View:
					rez = Trl.Views.ViewTrl.GetViewTrl(connection, databaseName, schemaName, objectName);
					break;
			}

			return rez;
		}


		/// <summary>
		/// Convert ITrl to DBObjectIDStruct
		/// </summary>
		public static DBObjectIDStruct GetDatabaseObject(ITrl itrl)
		{
			ToadObjectType objectType = Quest.Toad.SqlServer.Common.Utils.TrlTypeNameToToadObjectType(itrl);
			string sSchemaName = null;
			string sOwnerName = null;
			string sExtraName = null;
			ITrlType itrlType = itrl as ITrlType;
			// Objects that are not in a schema take their owner name from the parser's schema
			// part.
			if (itrlType != null && !itrlType.InSchema)
			{
				sOwnerName = itrl.Parser.Schema;
			}
			else
			{
				// For a database the schema part holds the database name itself; for other objects
				// the schema part is the schema and the object part is the owner name.
				if (objectType == ToadObjectType.Database)
				{
					sOwnerName = itrl.Parser.Schema;
				}
				else
				{
					sSchemaName = itrl.Parser.Schema;
					sOwnerName = itrl.Parser.DatabaseObject;
				}

				// The second extra part, when present, becomes the extra name; a single extra part
				// is ignored.
				if (itrl.Parser.Extra != null && itrl.Parser.Extra.Length > 1)
				{
					sExtraName = itrl.Parser.Extra[1];
				}
			}

			// An empty schema selects the constructor without a schema.
			DBObjectIDStruct rez = string.IsNullOrEmpty(sSchemaName) ?
				new DBObjectIDStruct(sOwnerName, sExtraName, objectType) :
				new DBObjectIDStruct(sOwnerName, sExtraName, sSchemaName, objectType);

			return rez;
		}


		/// <summary>
		/// This method returns database object description for specific DBObjectItem.
		/// </summary>
		/// <param name="connection">Source connection</param>
		/// <param name="dbObjectItem">Database object item which must be filled on the basis of database object trl</param>
		public static bool GetDatabaseObject(IConnection connection, DBObjectItem dbObjectItem)
		{
			bool rez = false;

			switch (dbObjectItem.ItemValue.ObjectType)
			{
				case ToadObjectType.Login:
					rez = GetLogin(connection, dbObjectItem);
					break;
				case ToadObjectType.User:
					rez = GetUser(connection, dbObjectItem);
					break;
				case ToadObjectType.Role:
				case ToadObjectType.AppRole:
					rez = GetRole(connection, dbObjectItem);
					break;
			}

			return rez;
		}


		public static bool GetLogin(IConnection connection, DBObjectItem dbObjectItem)
		{
			bool rez = false;

			string _LoginName = dbObjectItem.ItemValue.ObjectName;

			// An empty login name adds nothing and returns false.
			if (!string.IsNullOrEmpty(_LoginName))
			{
				LoginPropertiesTrl _LPT = new LoginPropertiesTrl(LoginTrl.GetTrlLocation(connection, _LoginName) + "/PROPERTIES", connection);

				EnumAuthenticationType _AuthType = EnumAuthenticationType.WinAuthType;
				// Only login type "S" is treated as SQL Server authentication; every other value,
				// including Windows groups, maps to Windows authentication.
				if (_LPT.LoginType.Equals("S"))
				{
					_AuthType = EnumAuthenticationType.SqlServerAuthType;
				}

				// These use Add, so calling this twice on the same item with the same key fails on
				// the duplicate key.
				dbObjectItem.ItemProperties.Add((int)EnumItemProperties.Login_AuthenticationType, _AuthType);
				dbObjectItem.ItemProperties.Add((int)EnumItemProperties.Login_Password, _LPT.PasswordHash);
				dbObjectItem.ItemProperties.Add((int)EnumItemProperties.Login_SID, _LPT.SID);

				dbObjectItem.ItemProperties.Add((int)EnumItemProperties.Login_DefaultDatabase, _LPT.DefaultDatabase);
				dbObjectItem.ItemProperties.Add((int)EnumItemProperties.Login_Language, _LPT.Language);

				// These password-policy properties are read only on version 9 and later.
				if (connection.Version.Major >= 9)
				{
					dbObjectItem.ItemProperties.Add((int)EnumItemProperties.Login_MustChangePassword, _LPT.MustChangePassword);
					dbObjectItem.ItemProperties.Add((int)EnumItemProperties.Login_PasswordPolicyEnforced, _LPT.PasswordPolicyEnforced);
					dbObjectItem.ItemProperties.Add((int)EnumItemProperties.Login_PasswordExpirationEnabled, _LPT.PasswordExpirationEnabled);
				}

				rez = true;
			}

			return rez;
		}


		public static bool GetUser(IConnection connection, DBObjectItem dbObjectItem)
		{
			bool rez = false;

			string sUserName = dbObjectItem.ItemValue.ObjectName;

			if (!string.IsNullOrEmpty(sUserName))
			{
				string sInDatabase = dbObjectItem.ItemValue.DatabaseName;

				UserPropertiesTrl userPropertiesTrl = new UserPropertiesTrl(UserTrl.GetUserTrlLocation(connection, sInDatabase, sUserName) + "/PROPERTIES", connection);

				// Default schema is only read on version 9 and later; older servers still return
				// true with no properties added.
				if (connection.Version.Major >= 9)
				{
					dbObjectItem.ItemProperties.Add((int)EnumItemProperties.User_DefaultSchema, userPropertiesTrl.DefaultSchema);
				}

				rez = true;
			}

			return rez;
		}

		public static bool GetRole(IConnection connection, DBObjectItem dbObjectItem)
		{
			bool rez = false;


			rez = true;

			return rez;
		}

		/// <summary>
		/// This method returns an array of servers with HostName (and DataSource in case of Profile) properties, if any servers are exist in the system 
		/// </summary>
		/// <param name="iconnection">Current sql-server connection</param>
		/// <returns>
		/// Array of servers with HostName (and DataSource in case of Profile) properties, if any servers are exist in the system. In other cases - null. 
		/// </returns>
		public static List<DBObjectIDStruct> GetServers(IConnection iconnection)
		{
			List<DBObjectIDStruct> lstdbObjectIDStructServers = null;
			ServerOrDBProperties serverOrDBPropertiesRoot = LoadServers(iconnection.ConnectOptions);
			if (serverOrDBPropertiesRoot != null)
			{
				List<DBObjectIDStruct> lstdbObjectIDStructServersTmp = null;
				int cnHELP = 0;
				ExtractServersList(serverOrDBPropertiesRoot, ref lstdbObjectIDStructServersTmp, ref cnHELP);
				// Servers are deduplicated by server name comparison, keeping the first entry
				// found; for example two entries for one host with different logins collapse to
				// one.
				lstdbObjectIDStructServers = new List<DBObjectIDStruct>(lstdbObjectIDStructServersTmp.Count);

				int cnSave, cn;
				for (cnSave = 0; cnSave < lstdbObjectIDStructServersTmp.Count; cnSave++)
				{
					for (cn = 0; cn < lstdbObjectIDStructServers.Count; cn++)
					{
						if (DoeUtils.CompareServerNames(lstdbObjectIDStructServersTmp[cnSave].ServerName, lstdbObjectIDStructServers[cn].ServerName) == 0)
						{
							break;
						}
					}
					// The inner loop ran to the end without a match, so this server name is new.
					if (cn >= lstdbObjectIDStructServers.Count)
					{
						lstdbObjectIDStructServers.Add(lstdbObjectIDStructServersTmp[cnSave]);
					}
				}
			}
			// An empty list is returned rather than null.
			if (lstdbObjectIDStructServers == null)
			{
				lstdbObjectIDStructServers = new List<DBObjectIDStruct>(0);
			}
			return lstdbObjectIDStructServers;
		}


		/// <summary>
		/// Load snapshot of servers which are globaly open in Toad
		/// </summary>
		/// <param name="sourceMediator"></param>
		/// <returns><see cref="ServerOrDBProperties"/> - by default checked items (if exist with same server name)</returns>
		public static ServerOrDBProperties LoadServers(IConnectMediator sourceMediator)
		{
			ServerOrDBProperties serverOrDBPropertiesRoot = new ServerOrDBProperties(null, null, DBObjectIDStruct.Empty);

			ConnectionHierarchy.FindNodeDelegate<IConnectMediator> findMediatorNode = delegate(ConnectMediator mediator, IConnectMediator source)
			{
				// Only mediators of the same connection type as the source are collected.
				if (mediator.GetType() != source.GetType())
				{
					return false;
				}

				DBObjectIDStruct idstructFindServer = DBObjectIDStruct.Empty;

				idstructFindServer.ServerName = mediator.HostName;

				ServerOrDBProperties serverOrDBPropertiesServerFound = null;

				foreach (BaseTreeItem<DBObjectIDStruct, object> b in BaseTreeItem<DBObjectIDStruct, object>.WhereEqual(serverOrDBPropertiesRoot, idstructFindServer))
				{
					serverOrDBPropertiesServerFound = (ServerOrDBProperties)b;

					// An existing server node with the same authentication type and a user ID
					// equal ignoring case is reused, so each host gets one node per distinct
					// credential.
					if ((bool)serverOrDBPropertiesServerFound.ItemProperties[(int)EnumItemProperties.ConnectOptions_isWindowsAuthentication]
							== mediator.WindowsAuthentication
						&& DoeUtils.CompareOrdinalStrings((string)serverOrDBPropertiesServerFound.ItemProperties[(int)EnumItemProperties.ConnectOptions_UserID],
							mediator.UserName, true) == 0
						)
					{
						return false; // we needn't create new item because we found already exist item with same properties
					}
				}

				string sUserName = null;
				string sPassword = null;
				// Credentials are stored only for SQL authentication; Windows authentication keeps
				// them null.
				if (!mediator.WindowsAuthentication)
				{
					sUserName = mediator.UserName;
					sPassword = Encryption.Decrypt(mediator.Password);
				}

				// The display text is the host followed by the user in parentheses, which is empty
				// for Windows authentication.
				serverOrDBPropertiesServerFound = new ServerOrDBProperties(serverOrDBPropertiesRoot, mediator.HostName + " (" + sUserName + ")", mediator.HostName, null, CheckState.Unchecked, sUserName, sPassword, mediator.WindowsAuthentication);

				// that it was for control
				new ServerOrDBProperties(serverOrDBPropertiesServerFound, "Loading . . . . .", serverOrDBPropertiesServerFound.ItemValue.ServerName, BaseTreeList.TreeBranchStubID, CheckState.Unchecked, sUserName, sPassword, mediator.WindowsAuthentication);

				// Returning true marks the node as matched, while the tree itself is built as a
				// side effect of the callback.
				return true;
			};
			Global.ConnHierarchy.FindAll<IConnectMediator>(sourceMediator, findMediatorNode);

			return serverOrDBPropertiesRoot;
		}

		/// <summary>
		/// Listing all DatabaseName and DataSource (in case of Profile connections) from the given node 
		/// </summary>
		/// <param name="serverOrDBProperties">Source node</param>
		/// <param name="lstdbObjectIDStructServers">Output list</param>
		/// <param name="nStepCounter">Step counter. Should be manipulate from the outside of the method</param>
		private static void ExtractServersList(ServerOrDBProperties serverOrDBProperties, ref List<DBObjectIDStruct> lstdbObjectIDStructServers, ref int nStepCounter)
		{
			if (lstdbObjectIDStructServers == null)
			{
				lstdbObjectIDStructServers = new List<DBObjectIDStruct>(16);
			}

			DBObjectIDStruct dboidsFromServerSubtree = serverOrDBProperties.ItemValue;
			// Only nodes with a server name and no database name count as servers, so database
			// children are skipped.
			if  (!string.IsNullOrEmpty(dboidsFromServerSubtree.ServerName) && string.IsNullOrEmpty(dboidsFromServerSubtree.DatabaseName) )
			{
				lstdbObjectIDStructServers.Add(dboidsFromServerSubtree);
			}

			foreach (BaseTreeItem<DBObjectIDStruct, object> baseSrvOrDBProperties in serverOrDBProperties.ChildrenItems)
			{
				// The counter is incremented once for every child visited at every depth.
				nStepCounter++;

				ExtractServersList((ServerOrDBProperties)baseSrvOrDBProperties, ref lstdbObjectIDStructServers, ref nStepCounter);
			}
		}

		/// <summary>
		/// This method returns ITrl object which corresponds the objectType object type. Not used for sinple object (use GetTrlLocation method instead) and mixed objects (Tables and views for Sql Server 2000 for example)
		/// </summary>
		/// <param name="connection">Current sql-server connection</param>
		/// <param name="databaseName">Database name in which object present</param>
		/// <param name="objectType">Object type: "Table", "View", "StoredProcedure", "Function"</param>
		/// <returns>
		/// ITrl object which corresponds the objectType object type in the indicated database.
		/// </returns>
		public static ITrl GetDatabaseObjectsList(IConnection connection, string databaseName, string schemaName, ToadObjectType objectType)
		{
			ITrl rez = null;

			switch (objectType)
			{
				case ToadObjectType.Table:
				case ToadObjectType.View:
				case ToadObjectType.StoredProcedure:
				case ToadObjectType.Function:
					rez = DBObjectListTrl.GetDBObjectListTrl(connection, databaseName);
					break;
			}
			return rez;
		}

		/// <summary>
		/// This method returns TrlCollection collection with Schemas or Users&Roles Lists.
		/// List type depends on the current SQL-Server version (2005 or 2000)
		/// </summary>
		/// <param name="connection">Current sql-server connection</param>
		/// <param name="sDatabaseName">Database name in which list is present </param>
		public static TrlCollection GetObjectOwnerNamesList(IConnection iconnection, string sDatabaseName)
		{
			EnumNecessaryObjects enmNecessaryObjects = EnumNecessaryObjects.Schemas;
			// Versions 8 and earlier have no separate schemas, so owners are users and roles.
			if (iconnection.Version.Major <= 8)
			{
				enmNecessaryObjects = EnumNecessaryObjects.UsersAndRoles;
			}
			return GetObjectOwnerNamesList(iconnection, sDatabaseName, enmNecessaryObjects);
		}
		
		/// <summary>
		/// This method returns TrlCollection collection with Schemas or Users&Roles Lists.
		/// </summary>
		/// <param name="connection">Current sql-server connection</param>
		/// <param name="sDatabaseName">Database name in which list is present </param>
		/// <param name="necessaryObjects">Type of necessary objetcs</param>
		public static TrlCollection GetObjectOwnerNamesList(IConnection iconnection, string sDatabaseName, EnumNecessaryObjects necessaryObjects)
		{
			return GetObjectOwnerNamesList(iconnection, sDatabaseName, necessaryObjects, false);
		}

		/// <summary>
		/// This method returns TrlCollection collection with Schemas or Users&Roles Lists.
		/// </summary>
		/// <param name="connection">Current sql-server connection</param>
		/// <param name="sDatabaseName">Database name in which list is present </param>
		/// <param name="necessaryObjects">Type of necessary objetcs</param>
		/// <param name="bRemoveNotAllowed">If true, then not allowed for pl objects items will be  removed</param>
		public static TrlCollection GetObjectOwnerNamesList(IConnection iconnection, string sDatabaseName, EnumNecessaryObjects necessaryObjects, bool bRemoveNotAllowed)
		{
			TrlCollection lstTrlOwnerNames = new TrlCollection();

			SSSqlPlatforms _V = new SSSqlPlatforms(iconnection);

			// Users and roles are listed on 2000 and earlier or when explicitly asked for;
			// otherwise schemas are listed.
			if (_V.Is2000OrEarlier || necessaryObjects == EnumNecessaryObjects.Roles || necessaryObjects == EnumNecessaryObjects.Users || necessaryObjects == EnumNecessaryObjects.UsersAndRoles)
			{
				if (necessaryObjects == EnumNecessaryObjects.Users || necessaryObjects == EnumNecessaryObjects.UsersAndRoles)
				{
					UserListTrl uList = new UserListTrl(UserListTrl.GetUserListTrlLocation(iconnection, sDatabaseName), iconnection);
					lstTrlOwnerNames.Add(uList);
				}

				// Roles are added only if access to the database can be verified.
				if ((necessaryObjects == EnumNecessaryObjects.Roles || necessaryObjects == EnumNecessaryObjects.UsersAndRoles) && DatabaseAccessVerifyTrl.VerifyAccess(iconnection, sDatabaseName))
				{
					RoleListTrl rList = new RoleListTrl(RoleListTrl.GetRoleListTrlLocation(iconnection, sDatabaseName), iconnection);
					lstTrlOwnerNames.Add(rList);
				}
			}
			else
			{
				SchemaListTrl sList = new SchemaListTrl(SchemaListTrl.GetSchemaListTrlLocation(iconnection, sDatabaseName), iconnection);
				lstTrlOwnerNames.Add(sList);
			}

			return lstTrlOwnerNames;
		}

		private static string[] _notAllowedOwners = new string[]
			{
				ConstStrings.SqlPrincipal_sys
				,ConstStrings.SqlPrincipal_INFORMATION_SCHEMA
			};
		
		/// <summary>
		/// Returns <see cref="_notAllowedOwners"/>
		/// </summary>
		public static string[] NotAllowedOwners
		{
			get { return _notAllowedOwners; }
		}

		/// <summary>
		/// returns true if sOwnerName is not "sys" and not "INFORMATION_SCHEMA".
		/// All objects under this owner is not deletable, and PL will fire warning or even error (error if applicable for exactly these objects)
		/// </summary>
		/// <param name="sOwnerName"></param>
		/// <returns></returns>
		public static bool IsOwnerAllowed(string sOwnerName)
		{
			// comparison ignore case!
			return 0!=DoeUtils.CompareDBObjectsNames(sOwnerName, ConstStrings.SqlPrincipal_sys)
				&& !(0 == DoeUtils.CompareDBObjectsNames(sOwnerName, ConstStrings.SqlPrincipal_INFORMATION_SCHEMA)); 
		}

		/// <summary>
		/// Gets status of SQL Server service
		/// </summary>
		/// <param name="sServiceName">SQL Server service which status must be received</param>
		/// <param name="iconnection">Sql-Server connection</param>
		/// <param name="bInvalidateCashe">if true, then cache cleaned before (you may set false if you call this method constantly and not wait for fresh information)</param>
		/// <returns></returns>
		public static EnumServiceState GetSQLServiceState(IConnection iconnection, string sServiceName, bool bInvalidateCashe)
		{
			EnumServiceState rez = EnumServiceState.Unknown;

			SQLServiceStateTrl trlState = SQLServiceStateTrl.GetTrl(iconnection, EnumServiceControlActions.QueryState, sServiceName);
			if (bInvalidateCashe)
			{
				trlState.InvalidateCache();
			}
			FastTable dtTableState = trlState.FastTable;
			// The state table is expected to hold at least one row; an empty table throws here.
			FastRow fr = dtTableState.Rows[0];

			// Parameter order differs from the documentation: the connection comes first.
			rez = SQLServiceStateTrl.ConvertServiceStateStringToEnumServiceState(DoeUtils.ReadSqlStringField(fr, "Current Service State"));
			return rez;
		}



		/// <summary>
		/// Looks for connection aimed at server serverOrDBPropertiesServer (with AND without bnNotCheckCredentials)
		/// </summary>
		/// <param name="sServerName">Server name</param>
		/// <param name="bnNotCheckCredentials">
		/// If null then not passed (has meen as false).
		/// <para>If true then - Ignore connection's credentials: need only values assignment.</para>
		/// </param>
		/// <param name="sLogin">Server login name (is not used if bnNotCheckCredentials == true)</param>
		/// <param name="bIsWinAuthentication">Server login type. If null and bnNotCheckCredentials==true then means as true (winAuthorization)</param>
		/// <param name="bNotify"><see cref="EffectiveFindAndOpenConnection(ServerOrDBProperties, bool, bool, out bool)"/></param>
		/// <param name="bPromptUI"><see cref="EffectiveFindAndOpenConnection(ServerOrDBProperties, bool, bool, out bool)"/></param>
		/// <param name="bIsInGlobalConnectionList"><see cref="EffectiveFindAndOpenConnection(ServerOrDBProperties, bool, bool, out bool)"/></param>
		/// <returns><see cref="EffectiveFindAndOpenConnection(ServerOrDBProperties, bool, bool, out bool)"/></returns>
		public static IConnection FindAndOpenConnection(string sServerName
			, bool? bnNotCheckCredentials, string sLogin, bool? bIsWinAuthentication
			, bool bNotify, bool bPromptUI, out bool bIsInGlobalConnectionList)
		{  
			// A null authentication flag is stored as SQL authentication here.
			ServerOrDBProperties serverOrDBPropertiesServer = new ServerOrDBProperties(null, null, sServerName, null, CheckState.Checked
				, sLogin, null, bIsWinAuthentication.HasValue && bIsWinAuthentication.Value);

			bIsInGlobalConnectionList = false;
			return FindAndOpenConnection(serverOrDBPropertiesServer, bnNotCheckCredentials, bNotify, bPromptUI, out bIsInGlobalConnectionList);
		}

		/// <summary>
		/// Looks for connection aimed at server serverOrDBPropertiesServer (with AND without bnNotCheckCredentials)
		/// </summary>
		/// <param name="serverOrDBPropertiesServer"></param>
		/// <param name="bNotify"><see cref="EffectiveFindAndOpenConnection(ServerOrDBProperties, bool, bool, out bool)"/></param>
		/// <param name="bPromptUI"><see cref="EffectiveFindAndOpenConnection(ServerOrDBProperties, bool, bool, out bool)"/></param>
		/// <param name="bIsInGlobalConnectionList"><see cref="EffectiveFindAndOpenConnection(ServerOrDBProperties, bool, bool, out bool)"/></param>
		/// <returns><see cref="EffectiveFindAndOpenConnection(ServerOrDBProperties, bool, bool, out bool)"/></returns>
		public static IConnection FindAndOpenConnection(ServerOrDBProperties serverOrDBPropertiesServer
			, bool bNotify, bool bPromptUI, out bool bIsInGlobalConnectionList)
		{
			return FindAndOpenConnection(serverOrDBPropertiesServer, null, bNotify, bPromptUI, out bIsInGlobalConnectionList);
		}

		/// <summary>
		/// Looks for connection aimed at server serverOrDBPropertiesServer (with AND without bnNotCheckCredentials)
		/// </summary>
		/// <param name="serverOrDBPropertiesServer">
		/// <para>.ItemValue must be set</para>
		/// <para>.ItemProperties shoud have items with EnumItemProperties.ConnectOptions_AuthenticationType and - EnumItemProperties.ConnectOptions_UserID in the case if
		/// bnNotCheckCredentials == false (or if bnNotCheckCredentials is not null)</para>
		/// </param>
		/// <param name="bnNotCheckCredentials">
		/// If null then serverOrDBPropertiesServer.ItemProperties will be checked.
		/// <para>If true then - Ignore connection's credentials: need only values assignment.</para>
		/// </param>
		/// <param name="bNotify"><see cref="EffectiveFindAndOpenConnection(ServerOrDBProperties, bool, bool, out bool)"/></param>
		/// <param name="bPromptUI"><see cref="EffectiveFindAndOpenConnection(ServerOrDBProperties, bool, bool, out bool)"/></param>
		/// <param name="bIsInGlobalConnectionList"><see cref="EffectiveFindAndOpenConnection(ServerOrDBProperties, bool, bool, out bool)"/></param>
		/// <returns><see cref="EffectiveFindAndOpenConnection(ServerOrDBProperties, bool, bool, out bool)"/></returns>
		public static IConnection FindAndOpenConnection(ServerOrDBProperties serverOrDBPropertiesServer
			, bool? bnNotCheckCredentials
			, bool bNotify, bool bPromptUI, out bool bIsInGlobalConnectionList)
		{ 
			bIsInGlobalConnectionList = false;
			IConnection rez = null;

			ConnectMediator connectMediator = ConnectMediator.CreateInstance(typeof(SqlServerConnectMediator));
			
			DBObjectIDStruct dboidsServer = serverOrDBPropertiesServer.ItemValue;
			connectMediator.HostName = dboidsServer.ServerName;

			IDictionary<int, object> idicProps = serverOrDBPropertiesServer.ItemProperties;
			object oWindowsAuthentication = null;
			idicProps.TryGetValue((int)EnumItemProperties.ConnectOptions_isWindowsAuthentication, out oWindowsAuthentication);

			object oUserName = null;
			idicProps.TryGetValue((int)EnumItemProperties.ConnectOptions_UserID, out oUserName);

			
			if (!bnNotCheckCredentials.HasValue)
			{
				// When the caller gives no choice, credentials are only checked if both the
				// authentication flag and user ID are stored.
				bnNotCheckCredentials = (null==oWindowsAuthentication || null==oUserName);
			}
			
			if (!bnNotCheckCredentials.Value)
			{
				// This cast requires the authentication flag to be present whenever credentials
				// are checked.
				connectMediator.WindowsAuthentication = (bool)oWindowsAuthentication;
				if (!connectMediator.WindowsAuthentication)
				{
					connectMediator.UserName = (string)oUserName;
				}
			}

			ConnectionHierarchy.FindNodeDelegate<IConnectMediator> findMediatorNode = delegate(ConnectMediator mediator, IConnectMediator source)
			{
				if (mediator.GetType() == source.GetType()
					&& DoeUtils.CompareServerNames(source.HostName, mediator.HostName) == 0
					)
				{
					if (bnNotCheckCredentials.Value)
					{
						return true;
					}

					

					// Two Windows-authenticated connections to one server match regardless of
					// user.
					if (source.WindowsAuthentication
						&& mediator.WindowsAuthentication)
					{
						return true;
					}

					if (!source.WindowsAuthentication
						&& !mediator.WindowsAuthentication
						&& source.UserName == mediator.UserName)
					{
						return true;
					}

					
				}
				return false;
			};

			
			NodeCollection nodeCollection = Global.ConnHierarchy.FindAll<IConnectMediator>(connectMediator, findMediatorNode);
			if (nodeCollection != null && nodeCollection.Count > 0)
			{
				// The first matching connection is taken if several exist.
				Node node = nodeCollection[0];
				// The notify flag is inverted because the callee takes a do-not-notify flag.
				rez = GetConnection(node, out bIsInGlobalConnectionList, !bNotify, bPromptUI);
			}
			
			return rez;			
		}

		/// <summary>
		/// This method does all work on defining the connection the current toad server node conforms to - from connections which is currently open
		/// </summary>
		/// <param name="nodeConnection">Toad server node</param>
		/// <param name="bIsInGlobalConnectionList">Sets to true if nodeConnection is open</param>
		/// <param name="bPromptUIToConnectIfNeed">Is only applicable if node's connection is not open but it is valid. # .Connect method is called</param>
		/// <returns>
		/// Can return null if bIsInGlobalConnectionList is false and bPromptUIToConnectIfNeed is false.
		/// <para>Can show UI connection window if bIsInGlobalConnectionList is false and bPromptUIToConnectIfNeed is true</para>
		/// </returns>
		public static Connection GetConnection(Node nodeConnection, out bool bIsInGlobalConnectionList, bool bNotNotify = false, bool bPromptUIToConnectIfNeed = true, bool? nbCreateDocumentsOnNewConnection = null)
		{
			Connection connectionFound = ConnectionHierarchy.FindConnection(nodeConnection);
			if (connectionFound == null)
			{
				ConnectMediator connectMediator = ConnectionFacade.GetOwnedMediator(nodeConnection.ConnectOptions);
				// A connection not found among open ones is created from the node's own options
				// and may prompt for credentials.
				connectionFound = ConnectionFacade.NewConnection(connectMediator, bPromptUIToConnectIfNeed, nbCreateDocumentsOnNewConnection, false, false, null);
				bIsInGlobalConnectionList = false;
			}
			else
			{
				bIsInGlobalConnectionList = true;
			}
			return connectionFound;
		}

		/// <summary>
		/// Invoke this function in the main ui thread. Busy busy = new Busy()
		/// </summary>
		/// <returns>List of connections: open or connecting</returns>
		public static IList<IConnection> GetConnections()
		{
			List<IConnection> rez = null;
			Quest.Toad.Processing.Busy busy = new Quest.Toad.Processing.Busy();

			try
			{
				ConnectionCollection connectionCollection = Global.Connections;
				rez = new List<IConnection>(connectionCollection.Count);
				foreach (Connection connection in connectionCollection)
				{
					IDbConnection dbConnection = connection.Db();
					// Connections that are neither closed nor broken count as open, including ones
					// still connecting.
					if (dbConnection.State != ConnectionState.Closed 
						& dbConnection.State != ConnectionState.Broken)
					{
						rez.Add(connection);
					}
				}
			}
			finally
			{
				// The busy indicator is disposed even if enumeration throws.
				busy.Dispose();
			}
			return rez;
		}


		public static EnumExecuteAsType GetExecuteContext(int nExecutionContextIndex, ref string sExecutePrincipalName)
		{
			EnumExecuteAsType rez = EnumExecuteAsType.Self;

			// Index 1 means caller and 2 means owner; any other index, including 0, means self.
			switch (nExecutionContextIndex)
			{
				case 1:
					rez = EnumExecuteAsType.Caller;
					break;
				case 2:
					rez = EnumExecuteAsType.Owner;
					break;
			}

			// The principal name is cleared for caller and owner, and left unchanged for self.
			if (rez != EnumExecuteAsType.Self)
			{
				sExecutePrincipalName = null;
			}
			return rez;
		}
	}
}
