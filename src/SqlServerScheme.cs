/*
 * Maps tree-path strings (Trl) for SQL Server objects to the ITrl node classes that list or
 * describe them. It also supplies the SQL Server rules for quoting, unquoting and building object
 * names. ImplementTrl parses a Trl with TrlParser and walks a long chain of type tests. It uses
 * Schema, DatabaseObject and the Extra array to pick a list node, a single object node or a
 * sub-node, and falls back to BaseTrl. ResolveObjectID turns routine Trls into server object ids
 * through a static cache, guarded by a lock and emptied by ResetObjectIDResolveCache. The rest
 * loads code-completion templates, clears the cache when display settings change, and finds an
 * installed console executable from config files, then the registry, then Windows services.
 */
using System;
using System.ServiceProcess;
using System.Management;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Quest.Toad.CodeInsight;
using System.IO;
using Quest.Toad.DatabaseBrowser;
using Quest.Toad.Editor;
using System.Collections;
using System.Xml;
using Quest.Toad.Cache;
using System.Runtime.InteropServices;
using Quest.Toad.Trl;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quest.Toad.Notification;
using Quest.Toad.Util;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.ProjectLucy;
using Quest.Toad.Exceptions;
using Quest.Toad.ConnectionManager;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Processes;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.SqlServer.Trl.Tables;
using Microsoft.Build.Utilities;
using Databases = Quest.Toad.SqlServer.Trl.Databases;
using Triggers = Quest.Toad.SqlServer.Trl.Triggers;
using Views = Quest.Toad.SqlServer.Trl.Views;
using Indexes = Quest.Toad.SqlServer.Trl.Indexes;
using StoredProcs = Quest.Toad.SqlServer.Trl.StoredProcs;
using ExtendedStoredProcs = Quest.Toad.SqlServer.Trl.ExtendedStoredProcs;
using ExtendedProperties = Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Udfs = Quest.Toad.SqlServer.Trl.Udfs;
using Uddts = Quest.Toad.SqlServer.Trl.Uddts;
using Defaults = Quest.Toad.SqlServer.Trl.Defaults;
using Rules = Quest.Toad.SqlServer.Trl.Rules;
using Sequences = Quest.Toad.SqlServer.Trl.Sequences;
using CMServer = Quest.Toad.SqlServer.Trl.CMServer;
using Assemblies = Quest.Toad.SqlServer.Trl.Assemblies;
using AsymmetricKeys = Quest.Toad.SqlServer.Trl.AsymmetricKeys;
using Certificates = Quest.Toad.SqlServer.Trl.Certificates;
using SymmetricKeys = Quest.Toad.SqlServer.Trl.SymmetricKeys;
using Users = Quest.Toad.SqlServer.Trl.Users;
using PartitionFunctions = Quest.Toad.SqlServer.Trl.PartitionFunctions;
using PartitionSchemes = Quest.Toad.SqlServer.Trl.PartitionSchemes;
using Logins = Quest.Toad.SqlServer.Trl.Logins;
using Roles = Quest.Toad.SqlServer.Trl.Roles;
using FullTextCatalog = Quest.Toad.SqlServer.Trl.FullTextCatalog;
using SystemDataTypes = Quest.Toad.SqlServer.Trl.SystemDataTypes;
using AgentProperties = Quest.Toad.SqlServer.Trl.AgentProperties;
using Alerts = Quest.Toad.SqlServer.Trl.Alerts;
using Operators = Quest.Toad.SqlServer.Trl.Operators;
using Jobs = Quest.Toad.SqlServer.Trl.Jobs;
using Traces = Quest.Toad.SqlServer.Trl.Traces;
using ResourceGovernor = Quest.Toad.SqlServer.Trl.ResourceGovernor;
using SqlServerLogs = Quest.Toad.SqlServer.Trl.SqlServerLogs;
using AgentLogs = Quest.Toad.SqlServer.Trl.AgentLogs;
using Synonyms = Quest.Toad.SqlServer.Trl.Synonyms;
using Activity = Quest.Toad.SqlServer.Trl.Activity;
using FullTextSearch = Quest.Toad.SqlServer.Trl.FullTextSearch;
using SQLMail = Quest.Toad.SqlServer.Trl.SQLMail;
using DBMail = Quest.Toad.SqlServer.Trl.DBMail;
using Schemas = Quest.Toad.SqlServer.Trl.Schemas;
using Credentials = Quest.Toad.SqlServer.Trl.Credentials;
using MaintenancePlans = Quest.Toad.SqlServer.Trl.MaintenancePlans;
using LinkedServers = Quest.Toad.SqlServer.Trl.LinkedServers;
using XMLSchemaCollections = Quest.Toad.SqlServer.Trl.XMLSchemaCollections;
using ServerTriggers = Quest.Toad.SqlServer.Trl.ServerTriggers;
using DatabaseTriggers = Quest.Toad.SqlServer.Trl.DatabaseTriggers;
using Firewall = Quest.Toad.SqlServer.Trl.Firewall;
using Availability = Quest.Toad.SqlServer.Trl.Availability;

namespace Quest.Toad.SqlServer
{
	/// <summary>
	/// Implementation of Toad for SqlServer Trl Scheme
	/// </summary>
	public sealed class SqlServerScheme : TrlScheme, ISettingsEventSink
	{
		#region Construction
		/// <summary>
		/// Folder under the common application data directory; each of its subfolders is read by
		/// GetSpotlightInstallations as one candidate installation holding the config file named
		/// below.
		/// </summary>
		private const string c_sSpotlightConfigDir = @"Quest Software\Spotlight";
		private const string c_sSpotlightConfigFilename = "config.xml";
		/// <summary>
		/// Folder and executable name appended to an installation folder to form the console path,
		/// so folder D:\App gives D:\App\Console\Spotlight.exe.
		/// </summary>
		private const string c_sSpotlightConsoleDir = "Console";
		private const string c_sSpotlightConsoleFilename = "Spotlight.exe";
		#endregion
		#region ITrlScheme Members

		/// <summary>
		/// Return an implementation of an Trl -- if the command is one we don't recognize we return a BaseTrl
		/// </summary>
		/// <param name="type"></param>
		/// <param name="dbName"></param>
		/// <param name="objName"></param>
		/// <param name="dbOwnerUnused"></param>
		/// <param name="objOwner"></param>
		/// <param name="conn"></param>
		/// <returns>Trl</returns>
		public override ITrl ImplementTrl(string type, string dbName, string objName, string dbOwnerUnused, string objOwner, IConnection conn)
		{
			// Builds a Trl string from separate parts, then hands it to the string overload, so
			// both entry points share one dispatch. The database name goes into the parser's
			// Schema slot and the owner into Extra[1], which is the layout the rest of this class
			// reads.
			TrlParser parser = new TrlParser(conn.TypeTrl);
			parser.Type = type;
			// A null dbName leaves Schema unset, while an empty one is replaced by the
			// connection's default database.
			if (dbName != null)
			{
				// Names arrive possibly quoted; they are unquoted as object names, so [My DB] is
				// stored as My DB.
				parser.Schema = dbName == String.Empty ? conn.DefaultSchema : Unquote(conn, dbName, true);
			}
			if (objName != null)
			{
				// An object always gets an owner slot; with no owner given, dbo is used, so object
				// Orders without an owner yields Extra { "", "dbo" }.
				parser.DatabaseObject = Unquote(conn, objName, true);
				if (String.IsNullOrEmpty(objOwner))
				{
					objOwner = "dbo";
				}
				// Extra[0] stays empty and Extra[1] holds the unquoted owner, the index that
				// GetObjectName and ResolveObjectID read.
				parser.Extra = new string[] { String.Empty, Unquote(conn, objOwner, true) };
			}
			return ImplementTrl(parser.ToString(), conn);
		}

		/// <summary>
		/// Return an implementation of an Trl -- if the command is one we don't recognize we return a BaseTrl
		/// </summary>
		/// <param name="trl"></param>
		/// <param name="connection"></param>
		/// <returns>Trl</returns>
		public override ITrl ImplementTrl(string trl, IConnection connection)
		{
			// The as cast means a connection of any other class reaches the node constructors
			// below as null.
			SqlServerConnection conn = connection as SqlServerConnection;
			// Branches are tested in order and the first match wins, so a specific test such as
			// INDEX with INDEXESFRAGMENTATION must stay above the general INDEX branch. A branch
			// that ends without returning drops through to the BaseTrl at the bottom.
			TrlParser parser = new TrlParser(trl);

			// first we look at the known Types (e.g. TABLE, VIEW, INDEX-COLUMNS, etc)
			if (parser.Type == null)
			{
				// A Trl with no type at all is the root, which lists the object types.
				return new TypeListTrl(parser, conn);
			}
			else if (parser.Type == "DATABASECAPACITYOBJECTLIST")
			{
				// Capacity objects are fetched through a factory keyed by the database in Schema,
				// not by the raw Trl string.
				return Databases.DatabaseCapacityObjectListTrl.GetTrl(conn,parser.Schema);
			}
			else if (parser.Type == "DATABASE")
			{
				// For DATABASE the Schema slot is the database name; without one the database list
				// is returned. DatabaseObject then holds a keyword naming a sub-view, such as
				// DATABASESSHOW, DBSNAPSHOT or PROPERTIES, instead of an object.
				if (parser.Schema == null)
				{
					return new Databases.DatabaseListTrl(trl, conn);
				}
				else if (parser.DatabaseObject == "DATABASESSHOW")
				{
					return new Databases.DatabaseShowListTrl(trl, conn);
				}
				else if (parser.DatabaseObject == "DBSNAPSHOT")
				{
					return new Databases.DatabaseSnapshotsTrl(trl, conn);
				}
				else if (parser.DatabaseObject == "PROPERTIES")
				{
					return new Databases.DatabasePropertiesTrl(trl, conn);
				}
				else if (parser.Extra != null && parser.Extra[1] == "DATABASEHCMAIN")
				{
					// The health-check node is chosen by a keyword in Extra[1], the slot that
					// elsewhere holds an owner; any other database Trl becomes a plain
					// DatabaseTrl.
					return Databases.HealthCheckTrls.DatabaseHCMainTrl.GetTrl(conn, parser.Schema);
				}
				else
				{
					return new Databases.DatabaseTrl(trl, conn);
				}
			}
			else if (parser.Type == "FEDERATION")
			{
				if (parser.DatabaseObject == null)
				{
					// Without an object the federation list for the database in Schema is
					// returned; with one, the federation node.
					return Databases.DatabaseFederationListTrl.GetTrl(conn, parser.Schema);
				}
				else
				{
					return new Databases.DatabaseFederationsTrl(trl, conn);
				}
			}
			else if (parser.Type == "SERVICEBROKERTRANSMISSIONQUEUE")
			{
				// Each service broker type maps to one factory, most keyed by the database in
				// Schema and a few by the connection alone.
				return ServiceBrokerTransmissionQueueTrl.GetTrl(conn, parser.Schema);
			}
			else if (parser.Type == "SERVICEBROKERMESSAGETYPE")
			{
				return ServiceBrokerMessageTypesListTrl.GetTrl(conn, parser.Schema);
			}
			else if (parser.Type == "SERVICEBROKERNETWORKCONNECTIONS")
			{
				return ServiceBrokerNetworkConnectionsTrl.GetTrl(conn);
			}
			else if (parser.Type == "SERVICEBROKERENDPOINT")
			{
				return ServiceBrokerEndpointTrl.GetTrl(conn);
			}
			else if (parser.Type == "SERVICEBROKERSERVEREVENTNOTIFICATIONS")
			{
				return ServiceBrokerServerEventNotificationListTrl.GetTrl(conn);
			}
			else if (parser.Type == "SERVICEBROKEREVENTNOTIFICATIONS")
			{
				return ServiceBrokerEventNotificationListTrl.GetTrl(conn, parser.Schema);
			}
			else if (parser.Type == "SERVICEBROKERCONTRACTS")
			{
				return ServiceBrokerContractListTrl.GetTrl(conn, parser.Schema);
			}
			else if (parser.Type == "SERVICEBROKERQUEUES")
			{
				return ServiceBrokerQueueListTrl.GetTrl(conn, parser.Schema);
			}
			else if (parser.Type == "SERVICEBROKERSERVICES")
			{
				return ServiceBrokerServiceListTrl.GetTrl(conn, parser.Schema);
			}
			else if (parser.Type == "SERVICEBROKERROUTES")
			{
				return ServiceBrokerRouteListTrl.GetTrl(conn, parser.Schema);
			}
			else if (parser.Type == "SERVICEBROKERCONVERSATIONS")
			{
				return ServiceBrokerConversationListTrl.GetTrl(conn, parser.Schema);
			}
            else if (parser.Type == "SERVICEBROKERREMOTESERVUCEBINDINGS")
			{
                return ServiceBrokerRemoteBindingServiceListTrl.GetTrl(conn, parser.Schema);
			}
			else if (parser.Type == "SERVICEBROKERQUEUEMESSAGES")
			{
				// Queue messages need the database, owner and queue name from Schema, Extra[1] and
				// DatabaseObject, so this Trl must carry at least two Extra entries.
				return ServiceBrokerQueueMessagesTrl.GetTrl(parser.Schema, parser.Extra[1], parser.DatabaseObject, conn);
			}
			else if (parser.Type == "EVENTTYPES")
			{
				return EventTypesTrl.GetTrl(conn, parser.Schema);
			}
			else if (parser.Type == "SERVICEBROKERPRIORITIES")
			{
				return ServiceBrokerPriorityListTrl.GetTrl(conn, parser.Schema);
			}
			else if (parser.Type == "SERVICEBROKERCONVERSATIONMESSAGES")
			{
				// Conversation messages also read Extra[2], so this Trl must carry at least three
				// Extra entries.
				return ServiceBrokerConversationMessagesTrl.GetTrl(parser.Schema, parser.Extra[1], parser.DatabaseObject, parser.Extra[2], conn);
			}
			else if (parser.Type == "SERVER" && parser.Extra != null && parser.Extra[1] == "DATABASEHCBLOCKS")
			{
                // Only a SERVER Trl whose Extra[1] is DATABASEHCBLOCKS lands here; other SERVER
                // Trls fall to the final BaseTrl. This factory takes the original connection
                // rather than the cast one.
                return Databases.HealthCheckTrls.DatabaseHCBlocksTrl.GetTrl(connection);
				
			}
			else if (parser.Type == "TABLE-RELATIONSHIP" || parser.Type == "TABLE-CONSTRAINT" ||
				parser.Type == "DEFAULT-COLUMN" || parser.Type == "DEFAULT-DATATYPE" ||
				parser.Type == "RULE-COLUMN"	|| parser.Type == "RULE-DATATYPE" ||
				parser.Type == "LOGIN-SERVERROLE" || parser.Type == "LOGIN-DATABASEROLE" ||
				parser.Type == "ROLE-USER")
			{
				// These relationship types get a BaseTrl built without a connection, unlike the
				// BaseTrl(trl, conn) fallback at the end.
				return new Quest.Toad.Trl.BaseTrl(trl);
			}
			else if (parser.Type == "TABLE-STATISTICS")
			{
				// Statistics sub-nodes need exactly five Extra entries, with Extra[4] naming the
				// view; five entries with any other keyword fall through to the final BaseTrl.
				if (parser.Extra != null && parser.Extra.Length == 5)
				{
					if (parser.Extra[4] == "STATISTICOPTIMIZATIONDENSITY")
					{
						return new Quest.Toad.SqlServer.Trl.Tables.CurrentQueryOptimizationStatisticsDensityTrl(trl, conn);
					}
					else if (parser.Extra[4] == "STATISTICOPTIMIZATIONHEADER")
					{
						return new Quest.Toad.SqlServer.Trl.Tables.CurrentQueryOptimizationStatisticsHeaderTrl(trl, conn);
					}
					else if (parser.Extra[4] == "STATISTICOPTIMIZATIONHISTOGRAM")
					{
						return new Quest.Toad.SqlServer.Trl.Tables.CurrentQueryOptimizationStatisticsHistogramTrl(trl, conn);
					}
				}
				else return new Quest.Toad.Trl.BaseTrl(trl);
			}
			else if (parser.Type == "TABLE-INDEX")
			{
				// Table indexes reached by this type get a plain BaseTrl; the TABLE type with
				// Extra[2] INDEXES builds the real index list.
				return new Quest.Toad.Trl.BaseTrl(trl);
			}
			else if (parser.Type == "TABLELISTGENERATEDATASCRIPT")
			{
				//ColumnPallete
				return Quest.Toad.SqlServer.Trl.Tables.TableListGenerateDataScriptTrl.GetTableListGenerateDataScriptTrl(parser.Schema, connection);
			}
			else if (parser.Type == "INDEX" && parser.DatabaseObject == "INDEXESFRAGMENTATION")
			{
				//Fragmentation
				return Quest.Toad.SqlServer.Trl.Indexes.IndexesFragmentationTrl.GetTrl(conn, parser.Schema, parser.Extra[1]);
			}
			else if (parser.Type == "INDEX-COLUMNS")
			{
				// Index columns need exactly four Extra entries; other shapes get a bare BaseTrl.
				if (parser.Extra != null && parser.Extra.Length == 4)
				{
					return new Quest.Toad.SqlServer.Trl.Tables.TableIndexColumnsTrl(trl, conn);
				}
				else return new Quest.Toad.Trl.BaseTrl(trl);
			}
			else if (parser.Type == "TABLE-COLUMN" || parser.Type == "VIEW-COLUMN")
			{
				// implementation of a column for a table or view.
				return new Quest.Toad.SqlServer.Trl.ColumnTrl(trl, null, parser.Extra[4],parser.Extra[4],parser.Extra[4],false, false, conn, null);
			}
			else if (parser.Type == "TRIGGER")
			{
				// A TRIGGER Trl with no Extra or fewer than three entries lists triggers; longer
				// ones fall through to the final BaseTrl.
				if (parser.Extra == null || parser.Extra.Length < 3)
				{
					return new Triggers.DMLTriggerListTrl(trl, conn);
				}
			}
			else if (parser.Type == "TABLE")
			{
				// Table Trls have many sub-node shapes and are split out into GetITrlForTable.
				return GetITrlForTable(parser, trl, conn);
			}
			else if (parser.Type == "VIEW")
			{
				// No object gives the view list for the database. With more than two Extra entries
				// Extra[2] picks the sub-node, and an unknown keyword falls through to the final
				// BaseTrl.
				if (parser.DatabaseObject == null)
				{
					return new Views.ViewListTrl(trl, conn);
				}
				else if (parser.Extra != null && parser.Extra.Length > 2)
				{
					String option = parser.Extra[2];
					if (option == "PROPERTIES")
					{
						return new Views.ViewPropertiesTrl(trl, conn);
					}
					else if (option == "COLUMNS")
					{
						return new Views.ViewColumnTrl(trl, conn);
					}
				}
				else
				{
					// A view Trl without a sub-node keyword becomes a ViewTrl.
					if (parser.Extra != null && parser.Extra.Length >= 3)
					{
						if (parser.Extra[2] == "COLUMNS")
						{
							if (parser.Extra.Length > 3)
							{
								if (parser.Extra.Length >= 5)
								{
									return new ColumnTrl(trl, null, string.Empty, parser.Extra[4], parser.Extra[4], false, false, conn, null);
								}
								else
								{
									return new ColumnTrl(trl, null, string.Empty, string.Empty, null, false, false, conn, null);
								}
							}
							else return new Views.ViewColumnTrl(trl, conn);
						}
						else return new Views.ViewTrl(trl, conn);
					}
					else return new Views.ViewTrl(trl, conn);

				}
			}
			else if (parser.Type == "INDEX")
			{
				// INDEX with no object gives the list. Four Extra entries ending in INDEX_COLUMNS
				// give column info, three give the index itself, and any other shape falls to the
				// final BaseTrl.
				if (parser.DatabaseObject == null)
				{
					return new Indexes.IndexListTrl(trl, conn);
				}
				else if (parser.Extra != null && parser.Extra.Length == 4 && parser.Extra[3] == "INDEX_COLUMNS")
				{
					return new Indexes.IndexColumnsInfoTrl(trl, conn);
				}
				else if (parser.Extra != null && parser.Extra.Length == 3)
				{
					return new Indexes.IndexTrl(trl, conn);
				}
			}
			else if (parser.Type == "STOREDPROC")
			{
				// STOREDPROC with no object lists procedures; otherwise Extra[2], when present,
				// names a sub-node.
				if (parser.DatabaseObject == null)
				{
					return new StoredProcs.StoredProcListTrl(trl, conn);
				}
				else if (parser.Extra != null && parser.Extra.Length > 2)
				{
					String option = parser.Extra[2];
					if (option == "PROPERTIES")
					{
						return new StoredProcs.StoredProcPropertiesTrl(trl, conn);
					}
					else if (option == "PARAMS")
					{
						return new StoredProcs.StoredProcParametersTrl(trl, conn);
					}
					else if (option.StartsWith("EXTENDED_"))
					{
						// Options with the EXTENDED_ prefix ask for extended properties of a part
						// of the procedure. The prefix is cut off, so EXTENDED_PARAMS (15
						// characters) gives Substring(9, 6) = PARAMS.
						ExtendedPropsObjectInfo objectInfo = null;
						String optionSubtype = option.Substring("EXTENDED_".Length, option.Length - "EXTENDED_".Length);


						switch (optionSubtype)
						{

							case "PARAMS":
								{
									objectInfo = ExtendedPropsObjectInfo.GetProcedureParameterInfo(conn.Version, parser.Schema, parser.Extra[1], parser.DatabaseObject, null);
								}
								break;

						}
						// An unknown subtype leaves objectInfo null, and the plain procedure node
						// below is returned.
						if (objectInfo != null)
						{
							return ExtendedProperties.ExtendedPropertiesListTrl.GetExtendedPropertiesListTrl(conn, objectInfo);
						}
					}
				}

				// Reached for every named procedure that no option above matched, including Trls
				// with two or fewer Extra entries.
				return new StoredProcs.StoredProcTrl(trl, conn);
			}
			else if (parser.Type == "EXSTOREDPROC")
			{
				if (parser.DatabaseObject == null)
				{
					return new ExtendedStoredProcs.ExtendedStoredProcListTrl(trl, conn);
				}
				else
				{
					return new ExtendedStoredProcs.ExtendedStoredProcTrl(trl, conn);
				}
			}
			else if (parser.Type == "UDF")
			{
				// UDF follows the procedure layout, with one more sub-node for the columns of a
				// table-valued parameter.
				if (parser.DatabaseObject == null)
				{
					return new Udfs.UdfListTrl(trl, conn);
				}
				else if (parser.Extra != null && parser.Extra.Length > 2)
				{
					String option = parser.Extra[2];
					if (option == "PROPERTIES")
					{
						return new Udfs.UdfPropertiesTrl(trl, conn);
					}
					else if (option == "PARAMS")
					{
						return new Udfs.UdfParametersTrl(trl, conn);
					}
					else if (option == "UDF-PARAMETER-COLUMNS")
					{
						return new Udfs.UdfTableParameterColumnsTrl(trl, conn);
					}
					else if (option.StartsWith("EXTENDED_"))
					{
						// Same EXTENDED_ scheme as for procedures, with three subtypes: function
						// parameters, aggregate parameters and columns of a table parameter.
						ExtendedPropsObjectInfo objectInfo = null;
						String optionSubtype = option.Substring("EXTENDED_".Length, option.Length - "EXTENDED_".Length);


						switch (optionSubtype)
						{
							case "PARAMS":
								{
									objectInfo = ExtendedPropsObjectInfo.GetFunctionParameterInfo(conn.Version, parser.Schema, parser.Extra[1], parser.DatabaseObject, null);
								}
								break;
							case "AGGREGATE-PARAMS":
								{
									objectInfo = ExtendedPropsObjectInfo.GetAggregateParameterInfo(conn.Version, parser.Schema, parser.Extra[1], parser.DatabaseObject, null);
								}
								break;
							case "UDF-PARAMETER-COLUMNS":
								{
									objectInfo = ExtendedPropsObjectInfo.GetFunctionColumnInfo(conn.Version, parser.Schema, parser.Extra[1], parser.DatabaseObject, null);
								}
								break;
						}
						if (objectInfo != null)
						{
							return ExtendedProperties.ExtendedPropertiesListTrl.GetExtendedPropertiesListTrl(conn, objectInfo);
						}
					}
				}
				// Any named function not matched above becomes the function node itself.
				return new Udfs.UdfTrl(trl, conn);

			}
			else if (parser.Type == "UDDT")
			{
				if (parser.DatabaseObject == null)
				{
					// UDDT, DEFAULT, RULE and the key, certificate, user and partition types below
					// share one shape: no object gives the list, any object gives the single node.
					return new Uddts.UddtListTrl(trl, conn);
				}
				else
				{
					return new Uddts.UddtTrl(trl, conn);
				}

			}
			else if (parser.Type == "DEFAULT")
			{
				if (parser.DatabaseObject == null)
				{
					return new Defaults.DefaultListTrl(trl, conn);
				}
				else
				{
					return new Defaults.DefaultTrl(trl, conn);
				}

			}
			else if (parser.Type == "RULE")
			{
				if (parser.DatabaseObject == null)
				{
					return new Rules.RuleListTrl(trl, conn);
				}
				else
				{
					return new Rules.RuleTrl(trl, conn);
				}
			}
			else if (parser.Type == "SEQUENCE")
			{
				// IsNullOrEmpty lets an empty object name also mean the list. A named sequence is
				// built from the database, the owner in Extra[1] and the name.
				if (String.IsNullOrEmpty(parser.DatabaseObject))
				{
					return new Sequences.SequenceListTrl(trl, conn);
				}
				else
				{
					return Sequences.SequenceTrl.GetSequenceTrl(conn, parser.Schema, parser.Extra[1], parser.DatabaseObject);
				}
			}
			else if (parser.Type == "CMSGROUPS")
			{
				// Central management server groups and connections have no per-object form; the
				// whole Trl goes to the list node.
				return new CMServer.CMSGroupListTrl(trl, conn);
			}
			else if (parser.Type == "CMSCONNECTIONS")
			{
				return new CMServer.CMSConnectionListTrl(trl, conn);
			}
			else if (parser.Type == "ASSEMBLY")
			{
				if (parser.DatabaseObject == null)
				{
					return new Assemblies.AssemblyListTrl(trl, conn);
				}
				else
				{
					return new Assemblies.AssemblyTrl(trl, conn);
				}
			}
			else if (parser.Type == "ASYMMETRICKEY")
			{
				if (parser.DatabaseObject == null)
				{
					return new AsymmetricKeys.AsymmetricKeyListTrl(trl, conn);
				}
				else
				{
					return new AsymmetricKeys.AsymmetricKeyTrl(trl, conn);
				}
			}
			else if (parser.Type == "CERTIFICATE")
			{
				if (parser.DatabaseObject == null)
				{
					return new Certificates.CertificateListTrl(trl, conn);
				}
				else
				{
					return new Certificates.CertificateTrl(trl, conn);
				}
			}
			else if (parser.Type == "SYMMETRICKEY")
			{
				if (parser.DatabaseObject == null)
				{
					return new SymmetricKeys.SymmetricKeyListTrl(trl, conn);
				}
				else
				{
					return new SymmetricKeys.SymmetricKeyTrl(trl, conn);
				}
			}
			else if (parser.Type == "USER")
			{
				if (parser.DatabaseObject == null)
				{
					return new Users.UserListTrl(trl, conn);
				}
				else
				{
					return new Users.UserTrl(trl, conn);
				}
			}
			else if (parser.Type == "PARTITIONFUNCTION")
			{
				if (parser.DatabaseObject == null)
				{
					return new PartitionFunctions.PartitionFunctionListTrl(trl, conn);
				}
				else
				{
					return new PartitionFunctions.PartitionFunctionTrl(trl, conn);
				}
			}
			else if (parser.Type == "PARTITIONSCHEME")
			{
				if (parser.DatabaseObject == null)
				{
					return new PartitionSchemes.PartitionSchemeListTrl(trl, conn);
				}
				else
				{
					return new PartitionSchemes.PartitionSchemeTrl(trl, conn);
				}
			}
			else if (parser.Type == "LOGIN")
			{
				// LOGIN and the server-level types below key on Schema rather than DatabaseObject,
				// and a null Schema gives the list.
				if (parser.Schema == null)
				{
					return new Logins.LoginListTrl(trl, conn);
				}
				else
				{
					return new Logins.LoginTrl(trl, conn);
				}
			}
			else if (parser.Type == "SERVERROLE")
			{
                // The SERVERROLESSHOW keyword in DatabaseObject selects a display variant built by
                // a class in the Logins namespace.
                if (parser.Schema == null)
                {
                    return new Roles.ServerRoleListTrl(trl, conn);
                }
                else if (parser.DatabaseObject == "SERVERROLESSHOW")
                {
                    return new Logins.ServerRoleListShowTrl(trl, conn);
                }
                else
                {
                    return new Roles.ServerRoleTrl(trl, conn);
                }
			}
			else if (parser.Type == "ROLE")
			{
				if (parser.DatabaseObject == null)
				{
					return new Roles.RoleListTrl(trl, conn);
				}
				else
				{
					return new Roles.RoleTrl(trl, conn);
				}
			}
			else if (parser.Type == "FULLTEXTCATALOG")
			{
				if (parser.DatabaseObject == null)
				{
					return new FullTextCatalog.FullTextCatalogListTrl(trl, conn);
				}
				else
				{
					return new FullTextCatalog.FullTextCatalogTrl(trl, conn);
				}
			}
			else if (parser.Type == "SYSDATATYPE")
			{
				// A single system data type needs both Schema and DatabaseObject; missing either
				// gives the list. parser.Trl is passed instead of the incoming string.
				if (parser.Schema == null || parser.DatabaseObject == null)
				{
					return new SystemDataTypes.SysDatatypeListTrl(parser.Trl, conn);
				}
				else
				{
					return new SystemDataTypes.SysDatatypeTrl(parser.Trl, conn);
				}
			}
			else if (parser.Type == "AGENT" && parser.Schema == null)
			{
				// Only the bare AGENT Trl maps here; AGENT with a Schema falls to the final
				// BaseTrl.
				return new AgentProperties.SqlAgentPropertiesTrl(trl, conn);
			}
			else if (parser.Type == "ALERT")
			{
				if (parser.Schema == null)
				{
					return new Alerts.AlertListTrl(trl, conn);
				}
				else
				{
					return new Alerts.AlertTrl(trl, conn);
				}
			}
			else if (parser.Type == "OPERATOR")
			{
				if (parser.Schema == null)
				{
					return new Operators.OperatorListTrl(trl, conn);
				}
				else
				{
					return new Operators.OperatorTrl(trl, conn);
				}
			}
			else if (parser.Type == "JOB")
			{
				if (parser.Schema == null)
				{
					return new Jobs.JobListTrl(trl, conn);
				}
				else
				{
					return new Jobs.JobTrl(trl, conn);
				}
			}
			else if (parser.Type == "TRACE")
			{
				if (parser.Schema == null)
				{
					return new Traces.TraceListTrl(trl, conn);
				}
				else if (parser.Extra != null && parser.Extra.Length > 0 && parser.Extra[0] == "DATA")
				{
					// Extra[0] equal to DATA selects the captured rows of a trace instead of the
					// trace node.
					return new Traces.TraceDataTrl(trl, conn);
				}
				else
				{
					return new Traces.TraceTrl(trl, conn);
				}
			}
			else if (parser.Type == "TRACE-TABLE-COLUMNS")
			{
				return new Traces.TraceTableColumnsTrl(trl, conn);
			}
			else if (parser.Type == "RESOURCEPOOL")
			{
				if (parser.Schema == null)
				{
					return new ResourceGovernor.PoolListTrl(trl, conn);
				}
				else
				{
					return new ResourceGovernor.PoolTrl(trl, conn);
				}
			}
			else if (parser.Type == "SCHEDULE")
			{
				if (parser.Schema == null)
				{
					return new Jobs.ScheduleListTrl(trl, conn);
				}
				else
				{
					// A single schedule is looked up by the owner slot Extra[1] and
					// DatabaseObject.
					return Jobs.ScheduleTrl.GetScheduleTrl(conn, parser.Extra[1], parser.DatabaseObject);
				}
			}
			else if (parser.Type == "SQLSERVERERRORLOG")
			{
				if (parser.Schema == null)
				{
					// The log list is built from a location computed from the connection, not from
					// the incoming Trl.
					return new SqlServerLogs.SqlServerLogListTrl(SqlServerLogs.SqlServerLogListTrl.GetSqlServerLogListTrlLocation(conn), conn);
				}
				else if (DoeUtils.ConvertToInt(parser.Schema, -1) >= 0)
				{
					// A log number is read from Schema with -1 as the default. So 0 or 3 select
					// that log, while text such as abc gives -1 and falls to the final BaseTrl.
					return new SqlServerLogs.SqlServerLogTrl(trl, conn);
				}
			}
			else if (parser.Type == "AGENTERRORLOG")
			{
				if (parser.Schema == null)
				{
					return new AgentLogs.AgentLogListTrl(trl, conn);
				}
				else if (DoeUtils.ConvertToInt(parser.Schema, -1) >= 0)
				{
					return new AgentLogs.AgentLogTrl(trl, conn);
				}
			}
			else if (parser.Type == "SYNONYM")
			{
				if (String.IsNullOrEmpty(parser.DatabaseObject))
				{
					// Synonym lists need a server major version of 9 or later; below that null is
					// returned instead of a node.
					if (connection.Version.Major >= 9)
					{
						return new Synonyms.SynonymListTrl(trl, conn);
					}
					else return null;
				}
				else
				{
					return new Synonyms.SynonymTrl(trl, conn);
				}
			}
			else if (parser.Type == "SESSION")
			{
				// SESSION with no Schema gives the activity categories. The PROCESSES and LOCKS
				// categories match only when there is no Extra; other session Trls fall to the
				// final BaseTrl.
				if (parser.Schema == null)
				{
					return new Activity.SessionCategoriesTrl(trl, conn);
				}
				// DM201202017 now want the Processes node on activity monitor expanded by default
				else if (parser.Extra == null && parser.Schema == "PROCESSES")
				{
					return new Activity.ProcessesListTrl(trl, conn);
				}
				else if (parser.Extra == null && parser.Schema == "LOCKS")
				{
					return new Activity.LocksListTrl(trl, conn);
				}
			}
			else if (parser.Type == "FULLTEXTSEARCH")
			{
				// Full-text search, mail and database mail each map to a single list node whatever
				// the rest of the Trl holds.
				return new FullTextSearch.FullTextSearchListTrl(trl, conn);
			}
			else if (parser.Type == "SQLMAIL")
			{
				//http://support.microsoft.com/kb/2000098
				//More information: SQL Mail is considered as a deprecated feature of SQL Server 2005 and has been removed in SQL Server 2008, 
				//which means that it is not available for new features of the Database engine when you are working against SQL Server 2008. 
				//However, SQL Mail is forward compatible, so you should still be able to connect to an instance of SQL Server 2005 by using SQL Mail.
				return new SQLMail.SQLMailListTrl(trl, conn);
			}
			else if (parser.Type == "DBMAIL")
			{
				return new DBMail.DBMailListTrl(trl, conn);
			}
			else if (parser.Type == "SCHEMA")
			{
				if (parser.DatabaseObject == null)
				{
					return new Schemas.SchemaListTrl(trl, conn);
				}
				else
				{
					return new Schemas.SchemaTrl(trl, conn);
				}
			}
			else if (parser.Type == "CREDENTIAL")
			{
				if (parser.Schema == null)
				{
					return new Credentials.CredentialListTrl(trl, conn);
				}
				else
				{
					return new Credentials.CredentialTrl(trl, conn);
				}
			}
			else if (parser.Type == "MAINTPLAN")
			{
				if (parser.Schema == null)
				{
					return new MaintenancePlans.MaintPlanListTrl(trl, conn);
				}
				else
				{
					return new MaintenancePlans.MaintPlanTrl(trl, conn);
				}
			}
			else if (parser.Type == "LINKEDSERVER")
			{
				if (parser.Schema == null)
				{
					return new LinkedServers.LinkedServersListTrl(trl, conn);
				}
				else
				{
					return new LinkedServers.LinkedServerTrl(trl, conn);
				}
			}
			else if (parser.Type == "PROVIDER")
			{
				if (parser.Schema == null)
				{
					return new LinkedServers.ProvidersListTrl(trl, conn);
				}
				else
				{
					return new LinkedServers.ProviderTrl(trl, conn);
				}
			}
			else if (parser.Type == "XMLSCHEMACOLLECTION")
			{
				if (parser.DatabaseObject == null)
				{
					return new XMLSchemaCollections.XMLSchemaCollectionListTrl(trl, conn);
				}
				else
				{
					return new XMLSchemaCollections.XMLSchemaCollectionTrl(trl, conn);
				}
			}
			else if (parser.Type == "SERVER-TRIGGER")
			{
				if (parser.Schema == null)
				{
					return new ServerTriggers.ServerTriggerListTrl(trl, conn);
				}
				else
				{
					return new ServerTriggers.ServerTriggerTrl(trl, conn);
				}
			}
			else if (parser.Type == "DATABASE-TRIGGER")
			{
				if (parser.DatabaseObject == null)
				{
					return new DatabaseTriggers.DatabaseTriggerListTrl(trl, conn);
				}
				else
				{
					return new DatabaseTriggers.DatabaseTriggerTrl(trl, conn);
				}
			}
			else if (parser.Type == "FIREWALL")
			{
				// The keyword RULE in Schema gives the firewall rule list; any other Schema, null
				// included, gives a single rule node.
				if (parser.Schema == "RULE")
				{
					return new Firewall.AzureFirewallListTrl(trl, conn);
				}
				else
				{
					return new Firewall.AzureFirewallTrl(trl, conn);
				}
			}
			else if (parser.Type == "ACTIVITY")
			{
				return new Activity.LaunchActivityMonitorTrl(trl, conn);
			}
			else if (parser.Type == "AVAILABILITY")
			{
				// Availability categories and types each map to one list node whatever the rest of
				// the Trl holds.
				return new Availability.AvailabilityCategoriesTrl(trl, conn);
			}
			else if (parser.Type == "AVAILABILITYTYPE")
			{
				return new Availability.AvailabiltyTypeListTrl(trl, conn);
			}
			else if (parser.Type == "AVAILABILITYGROUP")
			{
				// Availability groups, replicas and databases only provide list nodes; with a
				// Schema they fall to the final BaseTrl.
				if (parser.Schema == null)
				{
					return new Availability.AvailabilityGroupListTrl(trl, conn);
				}
			}
			else if (parser.Type == "AVAILABILITYREPLICA")
			{
				if (parser.Schema == null)
				{
					return new Availability.AvailabilityReplicaListTrl(trl, conn);
				}
			}
			else if (parser.Type == "AVAILABILITYDATABASE")
			{
				if (parser.Schema == null)
				{
					return new Availability.AvailabilityDatabaseListTrl(trl, conn);
				}
			}
			// Fallback for every type not handled above and for each branch that ended without a
			// return.
			return new BaseTrl(trl, conn);
		}
		#endregion

		#region private methods
		/// <summary>
		/// Picks the node for a TABLE Trl from the Extra array, where Extra[1] is the owner and
		/// Extra[2], when present, names a sub-node. It returns null for a named table whose Extra
		/// is null or has one entry, or has two entries with an empty owner.
		/// </summary>
		private static ITrl GetITrlForTable(TrlParser parser, string trl, Connection connection)
		{
			SqlServerConnection conn = connection as SqlServerConnection;
			if (parser.DatabaseObject == null)
			{
				// No object means the table list for the database in Schema.
				return new TableListTrl(trl, conn);
			}
			else if (parser.Extra != null && parser.Extra.Length >= 3)
			{
				if (parser.Extra[2] == "COLUMNS")
				{
					// Column nodes depend on Extra's length. Three entries give the column list,
					// four give a ColumnTrl with empty strings, and five or more pass Extra[4] to
					// ColumnTrl.
					if (parser.Extra.Length > 3)
					{
						if (parser.Extra.Length >= 5)
						{
							return new ColumnTrl(trl, null, string.Empty, parser.Extra[4], parser.Extra[4], false, false, conn, null);
						}
						else
						{
							return new ColumnTrl(trl, null, string.Empty, string.Empty, null, false, false, conn, null);
						}
					}
					else return new TableColumnTrl(trl, conn);
					
				}
				else if (parser.Extra[2] == "INDEXES")
				{
					// Extra[2] keywords are compared one by one, and the first match returns its
					// node.
					return new TableIndexesTrl(trl, conn);
				}
				else if (parser.Extra[2] == "CHECKCONSTRAINTS")
				{
					return new TableCheckConstraintsTrl(trl, conn);
				}
				else if (parser.Extra[2] == "TRIGGERS" && parser.Extra.Length >= 3)
				{
					return new Triggers.DMLTriggersTrl(trl, conn);
				}
				else if (parser.Extra[2] == "PROPERTIES")
				{
					return new TablePropertiesTrl(trl, conn);
				}
				else if (parser.Extra[2] == "CONSTRAINTS" && conn.Version.Major >= 9)
				{
					// The constraints node exists only for major version 9 or later; older servers
					// fall through to the TableTrl below.
					return new TableConstraintsTrl(trl, conn);
				}
				else if (parser.Extra[2] == "TABLE-CONSTRAINT")
				{
					return new TableConstraintsListTrl(trl, conn);
				}
				else if (parser.Extra[2] == "INDEXES")
				{
					return new TableIndexesTrl(trl, conn);
				}
					//(all code below manages sub-nodes for table constraints, generated in routine TableConstraintsTrl, properties 'LastExtraValue' and 'Trl').
				else if (parser.Extra[2].ToString() == "TABLE-CONSTRAINT-PK-OPTIONS")
				{
					// Primary key/unique and foreign key constraints each get separate options and
					// columns nodes.
					return new PKUniqConstraintOptionsTrl(trl, conn);
				}
				else if (parser.Extra[2].ToString() == "TABLE-CONSTRAINT-PK-COLUMNS")
				{
					return new PKUniqConstraintColumnsTrl(trl, conn);
				}
				else if (parser.Extra[2].ToString() == "TABLE-CONSTRAINT-FK-OPTIONS")
				{
					return new TableForeignConstraintOptionsTrl(trl, conn);
				}
				else if (parser.Extra[2].ToString() == "TABLE-CONSTRAINT-FK-COLUMNS")
				{
					return new TableForeignConstraintColumnsTrl(trl, conn);
				}
				else if (parser.Extra[2] == "EXTENDEDPROPERTIES")
				{
					return new TableExtendedPropertiesTrl(trl, conn);
				}
// Any other keyword in Extra[2] gives the table node itself.
return new TableTrl(trl, conn);
			}
			else if (parser.Extra != null && parser.Extra.Length == 2 && !string.IsNullOrEmpty(parser.Extra[1]))
			{
				{
					// A table Trl with just a non-empty owner and no sub-node is the table itself.
					return new TableTrl(trl, conn);
				}
			}
			return null;
		}

		/// <summary>
		/// Empties the object id cache under the same lock ResolveObjectID holds, so a clear never
		/// interleaves with a lookup or insert.
		/// </summary>
		public static void ResetObjectIDResolveCache()
		{
			lock (resolvedTrls)
			{
				resolvedTrls.Clear();
			}
		}

		/// <summary>
		/// Localized message looked up once, when the class is initialized.
		/// </summary>
		private static string UNABLE_TO_RESOLVE_OBJECTID = Global.GetString(typeof(SqlServerScheme), "Unable to retrieve object id for object to use in debug session");
		/// <summary>
		/// Shared by all instances and guarded by locking on itself. It maps a Trl's Location to
		/// its object id and also holds reduced Trl strings whose value is null.
		/// </summary>
		private static Hashtable resolvedTrls = new Hashtable();

		/// <summary>
		/// Resolve the string Trl to an integer id from sql server (used in debug.
		/// table-trigger trl contains the type of the trigger on the last element, which should be
		/// removed for resolution.
		/// </summary>
		/// <param name="trl"></param>
		/// <returns></returns>
		public static int ResolveObjectID(ITrl trl)
		{
			// Holds the Trl reduced to type and database, which serves as a second cache key.
			string Trl;
			lock (resolvedTrls)
			{
				// A cached id is returned without touching the server. Only procedure, function
				// and table-trigger lookups are ever stored, so other types query again on every
				// call.
				if (resolvedTrls.Contains(trl.Location))
				{
					return (int)resolvedTrls[trl.Location];
				}

				TrlParser parser = new TrlParser(trl);

				string schemaOwner = parser.Extra[1];
				string objName = parser.DatabaseObject;
				// For every type except TABLE-TRIGGER the object part is dropped, so Trl becomes
				// just type and database; a table trigger keeps its full path.
				if (parser.Type != "TABLE-TRIGGER")
				{
					parser.Extra = null;
					parser.DatabaseObject = null;
				}
				Trl = parser.ToString();
				// Block code has no server object, so -1 is returned before any query and is not
				// cached.
				if (parser.Type == "BLOCKCODE")
					return -1;
				try
				{
					if (trl != null)
					{
						// The adapter's command starts out as the change-database statement for
						// the database in Schema, so executing it once switches the session's
						// database.
						using (ToadDataAdapter adapter =
							((Connection)trl.Connection).Adapter(ConnectionType.ExecuteSql, string.Format(CommonSql.ChangeCurrentDatabase.String(trl.Connection), parser.Schema)))
						{
							// Both statements on this command time out after 15 seconds.
							adapter.DbDataAdapter.SelectCommand.CommandTimeout = 15;

							// The switch runs if the target database is not the connection's
							// default or differs from the session's current database; otherwise
							// the name resolves in place.
							if (parser.Schema != trl.Connection.DefaultSchema || string.Compare(parser.Schema, trl.Connection.CurrentSchema(adapter.DbDataAdapter.SelectCommand.Connection)) != 0)
							{
								adapter.DbDataAdapter.SelectCommand.ExecuteNonQuery();
							}

							// The same command is reused for object_id, with single quotes in the
							// name doubled, so a name containing O'Neil is sent as O''Neil inside
							// N'...'.
							adapter.DbDataAdapter.SelectCommand.CommandText =
								string.Format("select object_id(N'{0}')", ObjectName(trl).Replace("'", "''"));
							object value = adapter.DbDataAdapter.SelectCommand.ExecuteScalar();
							// A null or DBNull result, which object_id gives for a name it cannot
							// find, leaves the result at -1.
							int result = -1;
							if (value != null && value != DBNull.Value)
							{
								result = Convert.ToInt32(value);
							}

							switch (parser.Type)
							{
								case "STOREDPROC":
								case "UDF":
								case "TABLE-TRIGGER":
									// The reduced key is added once with a null value, and the id
									// itself is stored under the full Location; a -1 result is
									// cached the same way.
									if (!resolvedTrls.Contains(Trl))
									{
										// this is done to ensure that we don't need to hash on the entire list of parameters or return value
										resolvedTrls[Trl] = null;
									}
									resolvedTrls[trl.Location] = result;
									break;
							}
							// Every other type returns its id without caching it.
							return result;
						}
					}
					
				}
				catch
				{
				}
				// Any exception from the server calls is swallowed and reported as -1, and nothing
				// is cached.
				return -1;
			}
		}
		#endregion

		#region ISettingsEventSink Members

		/// <summary>
		/// This will be called whenever some configuration settings are updated -- we should then update
		/// any internal workings that are based on these settings
		/// </summary>
		public void SettingsChanged(object sender, EventArgs args)
		{
			// The cache is cleared only when either show setting differs from its Showing
			// counterpart. Both the system-object and the owner pair are compared on each event.
			if (SqlServerSettings.Instance.ShowSystemObjects !=
				SqlServerSettings.Instance.ShowingSystemObjects ||
				SqlServerSettings.Instance.ShowOwner !=
				SqlServerSettings.Instance.ShowingOwner)
			{
				//Clear the cache because the different settings yield different objects
				//This fix resolves the issue when changing settings and not seeing the objects affected by
				//the changes
				CacheManager.Instance.ClearCache(true);
				// SyncShowing is queued through Global.BeginInvoke with a null sender and null
				// arguments instead of being called directly.
				Global.BeginInvoke(new EventHandler(SqlServerSettings.Instance.SyncShowing), new object[] { null, null });
			}
		}

		/// <summary>
		/// This will be called whenever the cancel button is pressed to revert settings to their state when loaded... typically this is a no op
		/// </summary>
		public void RevertSettings(object sender, EventArgs args)
		{
		}

		#endregion

		#region IScheme Members
		/// <summary>
		/// Maps a ToadObjectType enum to a string that represents the Database Object Type in Trl.
		/// </summary>
		/// <param name="conn">The connection for which to perform the mapping.</param>
		/// <param name="type"></param>
		/// <returns>The Trl for the object type or NULL if there is no mapping for it.</returns>
		public override string ResolveTrlName(IConnection conn, ToadObjectType type)
		{
			// The mapping ignores the connection and is a plain lookup in Utils.
			return Utils.ToadObjectTypeToTrlTypeName(type);
		}

		/// <summary>
		/// This will return a string describing what should be displayed for the specified trl type
		/// </summary>
		/// <param name="type"></param>
		public override string ResolveDisplayName(IConnection conn, string type)
		{
			try
			{
				// A BaseException from the lookup becomes null; other exceptions propagate.
				return Utils.ToadObjectTypeToDisplayName(type);
			}
			catch (BaseException)
			{
				return null;
			}
		}

		#endregion

		#region TrlParser Related

		/// <summary>
		/// SqlServer uses the type of column node ("SYSDATATYPE") as the schema part of the trl string,
		/// so for those trls the name of the trl is returned.
		/// </summary>
		/// <param name="trl"></param>
		/// <returns></returns>
		public override string GetObjectNameUnquoted(ITrl trl)
		{
			// SYSDATATYPE Trls keep the data type under Name, so the name comes from the Trl
			// itself rather than its object part.
			if (trl.Parser.Type == "SYSDATATYPE")
			{
				return trl.Name;
			}
			// Every other type takes the base class's unquoted name.
			return base.GetObjectNameUnquoted(trl);
		}

		/// <summary>
		/// Quote the name provided if it is appropriate to do so.
		/// </summary>
		/// <param name="trl"></param>
		/// <param name="quotingSchema">The object to do the quoting.</param>
		/// <returns>The quoted string.</returns>
		public override string GetObjectName(ITrl trl, ITrlScheme quotingSchema)
		{
			// Builds database.owner.object, quoting each part only when NeedsQuoteInSql says so.
			// For example, database Sales DB, owner dbo and object Orders give [Sales
			// DB].dbo.Orders.
			ITrlParser parser = trl.Parser;

			StringBuilder sb = new StringBuilder();
			// The database part is written only for connections whose Type is SqlServer.
			if (trl.Connection.Type == "SqlServer")
			{
				if (quotingSchema.NeedsQuoteInSql(trl.Connection, parser.Schema))
				{
					sb.Append(quotingSchema.Quote(trl.Connection, parser.Schema, true));
				}
				else
				{
					sb.Append(parser.Schema);
				}
			}

			// Checked after the database part is built, but returns Name alone and discards it.
			if (trl.Parser.Type == "SYSDATATYPE")
			{
				//DM20070223 Using SYSDATATYPE as dummy for MSSQL schema in order to cache 
				//the complete list of sys column datatype objects
				//DM20090430 Return name instead of index, for actual column type resolution.
				return trl.Name;
			}

			ITrlType tipo = trl as ITrlType;
			// Nodes reporting InSchema false get only the database part; a Trl that is not an
			// ITrlType is treated as in-schema.
			if (tipo == null || tipo.InSchema)
			{

				// The owner part needs at least two Extra entries, and its dot is added only if a
				// database part was written.
				if (parser.Extra != null && parser.Extra.Length > 1)
				{
					if (!String.IsNullOrEmpty(sb.ToString()))
					{
						sb.Append(".");
					}
					if (quotingSchema.NeedsQuoteInSql(trl.Connection, parser.Extra[1]))
					{
						sb.Append(quotingSchema.Quote(trl.Connection, parser.Extra[1], true));
					}
					else
					{
						sb.Append(parser.Extra[1]);
					}
				}

				if (parser.DatabaseObject != null)
				{
					// The object's dot is added whenever anything precedes it, so an object with
					// no database or owner comes back bare.
					if (sb.Length > 0)
					{
						sb.Append(".");
					}
					if (quotingSchema.NeedsQuoteInSql(trl.Connection, parser.DatabaseObject))
					{
						sb.Append(quotingSchema.Quote(trl.Connection, parser.DatabaseObject, true));
					}
					else
					{
						sb.Append(parser.DatabaseObject);
					}
				}
			}

			return sb.ToString();
		}
		#endregion

		#region IPlatform Members
		/// <summary>
		/// Quote a string appropriately.
		/// </summary>
		/// <param name="conn">The connection for which to perform the quoting.</param>
		/// <param name="name">The string to quote.</param>
		/// <param name="objectName">A boolean value that is true if the string is to represent an object name.</param>
		/// <returns>The quoted string.</returns>
		public override string Quote(IConnection conn, string name, bool objectName)
		{
			// Null or empty names give an empty string, never empty brackets or quotes.
			if (string.IsNullOrEmpty(name))
			{
				return string.Empty;
			}
			if (objectName)
			{
				// Object names go in brackets with each ] doubled, so a]b becomes [a]]b].
				return "[" + name.Replace("]", "]]") + "]";
			}
			else
			{
				// Other strings become literals with ' doubled and then backslashes doubled, so
				// O'Neil\x becomes 'O''Neil\\x'.
				return "'" + name.Replace("'", "''").Replace("\\", "\\\\") + "'";
			}
		}

		/// <summary>
		/// Unquote a string appropriately.
		/// </summary>
		/// <param name="conn">The connection for which to perform the quoting.</param>
		/// <param name="name">The string to unquote.</param>
		/// <param name="objectName">A boolean value that is true if the string is to represent an object name.</param>
		/// <returns>The unquoted string.</returns>
		public override string Unquote(IConnection conn, string name, bool objectName)
		{
			// Reverses Quote. Names shorter than two characters, and names without matching
			// delimiters at both ends, come back unchanged.
			if (name.Length > 1)
			{
				if (objectName)
				{
					if (name.StartsWith("[") && name.EndsWith("]"))
					{
						// Brackets are stripped and ]] collapsed, so [a]]b] gives a]b;
						// double-quoted identifiers are accepted the same way.
						return name.Substring(1, name.Length - 2).Replace("]]", "]");
					}
					else if (name.StartsWith("\"") && name.EndsWith("\""))
					{
						return name.Substring(1, name.Length - 2).Replace("\"\"", "\"");
					}
				}
				else
				{
					if (name.StartsWith("'") && name.EndsWith("'"))
					{
						// For literals '' and doubled backslashes are undone, so 'O''Neil' gives
						// O'Neil; double quotes also work as delimiters here.
						return name.Substring(1, name.Length - 2).Replace("''", "'").Replace("\\\\", "\\");
					}
					else if (name.StartsWith("\"") && name.EndsWith("\""))
					{
						return name.Substring(1, name.Length - 2).Replace("\"\"", "\"").Replace("\\\\", "\\");
					}
				}
			}
			return name;
		}

		/// <summary>
		/// Built on first use from the editor's lexical patterns and then kept for the life of the
		/// process, for every connection.
		/// </summary>
		private static List<string> reservedWords = null;
		/// <summary>
		/// Matches a bare identifier: a letter, _, # or @ first, then letters, digits, $, _, # or
		/// @. IgnoreCase lets the lowercase first range admit capitals too.
		/// </summary>
		private static Regex notNeedQuotes = new Regex(@"^[a-z_#@][a-zA-Z0-9$_#@]*$", RegexOptions.IgnoreCase);

		/// <summary>
		/// Return a boolean that indicates whether a particular string needs to be quoted - that is does it 
		/// represent an identifier that is legal as is.
		/// </summary>
		/// <param name="conn">The connection for which to determine this.</param>
		/// <param name="name">The string to check</param>
		/// <returns>True if this string needs to be quoted.</returns>
		public override bool NeedsQuoteInSql(IConnection conn, string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				// Empty and null names are reported as not needing quotes, matching Quote's empty
				// result for them.
				return false;
			}
			// reserved words must always be quoted
			lock (notNeedQuotes)
			{
				// Locking on the regex object serializes the one-time build; the patterns come
				// from the connection of whichever caller gets there first.
				if (reservedWords == null)
				{
					reservedWords = new List<string>();

					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "ReservedWordKey"))
					{
						reservedWords.Add(value);
					}
					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "ReservedWordIdx"))
					{
						reservedWords.Add(value);
					}

					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "ReservedWordUnq"))
					{
						reservedWords.Add(value);
					}

					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "ReservedWordRPool"))
					{
						reservedWords.Add(value);
					}

					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "ReservedWordMbr"))
					{
						reservedWords.Add(value);
					}

					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "ReservedWordPartition"))
					{
						reservedWords.Add(value);
					}

					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "ReservedWordDb"))
					{
						reservedWords.Add(value);
					}

					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "ReservedWordTrg"))
					{
						reservedWords.Add(value);
					}

					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "ReservedWordRole"))
					{
						reservedWords.Add(value);
					}

					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "ReservedWordDCA"))
					{
						reservedWords.Add(value);
					}

					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "ReservedWordTypeXML"))
					{
						reservedWords.Add(value);
					}

					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "ReservedWordTime"))
					{
						reservedWords.Add(value);
					}

					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "DataTypeToken"))
					{
						reservedWords.Add(value);
					}

					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "ReservedWordToken"))
					{
						reservedWords.Add(value);
					}

					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "OperatorToken"))
					{
						reservedWords.Add(value);
					}

					foreach (string value in EditorLanguages.GetLexicalPatterns(conn, "FunctionToken"))
					{
						reservedWords.Add(value);
					}

					// The list is sorted with the same comparer the BinarySearch below uses, which
					// the search needs to find entries.
					reservedWords.Sort(StringComparer.InvariantCultureIgnoreCase);
				}
			}
			// Reserved words are checked first, so select or SELECT need quotes even though they
			// match the identifier pattern.
			if (reservedWords.BinarySearch(name, StringComparer.InvariantCultureIgnoreCase) >= 0)
			{
				return true;
			}
			// Order_1 or #temp pass and stay bare, while Order Details (space) or 1abc (leading
			// digit) fail and need quotes.
			if (notNeedQuotes.IsMatch(name))
			{
				return false;
			}
			return true;
		}
		#endregion

		#region TrlScheme members
		/// <summary>
		/// Template documents for connections whose engine edition is not Azure; CodeInsight loads
		/// both together.
		/// </summary>
		private XmlDocument sqlServerDoc;
		private XmlDocument doc;
		/// <summary>
		/// Names of the ANSI INFORMATION_SCHEMA views.
		/// </summary>
		private string[] infoSchemaViews = new string[] {"CHECK_CONSTRAINTS", "COLUMN_DOMAIN_USAGE", "COLUMN_PRIVILEGES", "COLUMNS","CONSTRAINT_COLUMN_USAGE", "CONSTRAINT_TABLE_USAGE",
"DOMAIN_CONSTRAINTS", "DOMAINS", "KEY_COLUMN_USAGE", "PARAMETERS", "REFERENTIAL_CONSTRAINTS", "ROUTINE_COLUMNS", "ROUTINES"
, "SCHEMATA", "TABLE_CONSTRAINTS", "TABLE_PRIVILEGES", "TABLES", "VIEW_COLUMN_USAGE", "VIEW_TABLE_USAGE", "VIEWS"};

		/// <summary>
		/// A separate pair of template documents for Azure connections, loaded from the same two
		/// files.
		/// </summary>
		private XmlDocument sqlServerDocAzure;
		private XmlDocument docAzure;
        /// <summary>
        /// Create the CodeInsight style to apply to text
        /// </summary>
        /// <returns></returns>
        public override LanguageDialect CodeInsight(IConnection conn)
		{
            // Templates load on first use for each edition and are reused afterwards; the edition
            // also sets the flag passed to SqlServerLanguageDialect.
            if (((SqlServerConnection)conn).EngineEdition == EnumEngineEdition.SQLAzure)
            {
                if (this.docAzure == null || this.sqlServerDocAzure == null)
                {
                    try
                    {
                        this.docAzure = new XmlDocument();
                        this.docAzure.Load(Path.Combine(Global.ApplicationDirectory, @"Templates\Insight\Default.xml"));

                        this.sqlServerDocAzure = new XmlDocument();
                        this.sqlServerDocAzure.Load(Path.Combine(Global.ApplicationDirectory, @"Templates\Insight\SqlServer.xml"));
                    }
                    catch
                    {
                        // On any load failure both fields are reset so the next call reloads both
                        // files, and the error is rethrown.
                        this.docAzure = null;
                        this.sqlServerDocAzure = null;
                        throw;
                    }
                }
                return new SqlServerLanguageDialect(true, this.docAzure, this.sqlServerDocAzure);
            }
            else
            {
                if (this.doc == null || this.sqlServerDoc == null)
                {
                    try
                    {
                        this.doc = new XmlDocument();
                        this.doc.Load(Path.Combine(Global.ApplicationDirectory, @"Templates\Insight\Default.xml"));

                        this.sqlServerDoc = new XmlDocument();
                        this.sqlServerDoc.Load(Path.Combine(Global.ApplicationDirectory, @"Templates\Insight\SqlServer.xml"));
                    }
                    catch
                    {
                        // Same reset-and-rethrow as the Azure pair, so a half-loaded pair is never
                        // kept.
                        this.doc = null;
                        this.sqlServerDoc = null;
                        throw;
                    }
                }
                return new SqlServerLanguageDialect(false, this.doc, this.sqlServerDoc);
            }
		}

		/// <summary>
		/// DM20080101
		/// Retrieves al installed Spotlight instances (Full or Light)
		/// </summary>
		/// <returns></returns>
		public override string[] GetSpotlightInstallations()
		{
			// Stays null when nothing is found, which triggers the registry and service fallbacks
			// below.
			string[] asFullFileSpecSpotlightConsoles = null;

			string sInstallConfigDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), c_sSpotlightConfigDir);
			if (Directory.Exists(sInstallConfigDir))
			{
				// Each subfolder of this common application data folder is a candidate
				// installation.
				string[] asSpotlightInstallationsCandidates = Directory.GetDirectories(sInstallConfigDir);

				List<KeyValuePair<string, bool>> lstkvpSpotlightInstallations
					= new List<KeyValuePair<string, bool>>(asSpotlightInstallationsCandidates.Length);

				string sConfigFileFullSpec;
				bool bIsLightInstallation;

				foreach (string sCandidateInstallationDir in asSpotlightInstallationsCandidates)
				{
					// GetDirectories returns full paths, so Path.Combine with the base folder
					// gives back the subfolder path unchanged before config.xml is appended.
					sConfigFileFullSpec = Path.Combine(Path.Combine(sInstallConfigDir, sCandidateInstallationDir), c_sSpotlightConfigFilename);

					// The same variable is reused: it now holds the installation folder, or null
					// for a missing or old-format config.
					sConfigFileFullSpec = GetSpotlightInstallFolder(sConfigFileFullSpec, out bIsLightInstallation);

					if (!String.IsNullOrEmpty(sConfigFileFullSpec))
					{
						sConfigFileFullSpec = Path.Combine(Path.Combine(sConfigFileFullSpec, c_sSpotlightConsoleDir), c_sSpotlightConsoleFilename);

						// Each console path is stored with its light flag, in the order
						// GetDirectories returned the folders.
						lstkvpSpotlightInstallations.Add(new KeyValuePair<string, bool>(sConfigFileFullSpec, bIsLightInstallation));
					}
				}

				// Give priority to non-light console installations
				if (lstkvpSpotlightInstallations.Count > 0)
				{
					// If any non-light installations exist only they are returned; otherwise all
					// light ones are. A folder that exists but yields no valid config leaves the
					// list empty and the result null.
					IEnumerable<KeyValuePair<string, bool>> fullInstallations = from lstkvp in lstkvpSpotlightInstallations
																				where lstkvp.Value == false
																				select lstkvp;
					asFullFileSpecSpotlightConsoles = (from lstkvp in fullInstallations.Count() > 0 ? fullInstallations : lstkvpSpotlightInstallations
													   select lstkvp.Key).ToArray();
				}
			}

			// Revert to service and registry only if no config installations found
			if (asFullFileSpecSpotlightConsoles == null)
			{
				// The registry and then the service lookups run only while no result exists, so
				// the first source that yields a path wins.
				asFullFileSpecSpotlightConsoles = GetSpotlightInstallationFromRegistry();
			}
			if (asFullFileSpecSpotlightConsoles == null)
			{
				asFullFileSpecSpotlightConsoles = GetSpotlightInstallationFromService();
            }

			// Null when no source found anything; otherwise an array of full console executable
			// paths.
			return asFullFileSpecSpotlightConsoles;
		}

        private string[] GetSpotlightInstallationFromService()
        {
            // Two service name prefixes are tried in turn, the second only if the first finds no
            // path.
            string pathToService = GetPathOfService(@"SpotlightDiagnosticServer");
            if (String.IsNullOrEmpty(pathToService))
            {
                pathToService = GetPathOfService(@"QuestDiagnosticServer");
            }
            if (!String.IsNullOrEmpty(pathToService))
            {
                // The service executable is expected under a root followed by \Agent\Bin. The path
                // is cut there and the console path appended, so C:\App\Agent\Bin\svc.exe becomes
                // C:\App\Console\Spotlight.exe, and a path without \Agent\Bin gives null.
                int pos = pathToService.IndexOf("\\Agent\\Bin", StringComparison.InvariantCultureIgnoreCase);
                if (pos >= 0)
                {
                    pathToService = pathToService.Remove(pos);
                    pathToService += "\\Console\\Spotlight.exe";
                    return new[] { pathToService };
                }
            }
            return null;
        }

        private string GetPathOfService(string serviceName)
        {

            // use WMI to search for the service - avoids some security problems of ServiceController
            WqlObjectQuery wmiQuery = new WqlObjectQuery(
                string.Format(@"SELECT * FROM Win32_Service WHERE Name LIKE '{0}%'", serviceName));
            // LIKE with a trailing % matches any service whose name starts with serviceName.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiQuery);
            ManagementObjectCollection services = searcher.Get();
            foreach (ManagementObject service in services)
            {
                // Returns PathName of the first service the query yields; the loop never continues
                // past it.
                return service.GetPropertyValue("PathName").ToString();
            }

            // Null when no service name matches the prefix.
            return null;
        }

	    private string[] GetSpotlightInstallationFromRegistry()
	    {
	        //check 64 bit system
	        RegistryKey registryKey =
	            Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Quest Software\Spotlight");
	        // The Wow6432Node key is tried first and the native key only if that one is absent.
	        if (registryKey == null)
	        {
                //if null, check 32 bit system
	            registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Quest Software\Spotlight");
	        }
	        if (registryKey != null)
	        {
	            // Only a non-empty string Path value counts; it is returned as given, with no
	            // console folder appended.
	            string value = registryKey.GetValue("Path") as string;
	            if (!String.IsNullOrEmpty(value))
	            {
	                return new[] { value };
	            }
	        }
	        return null;
	    }

	    /// <summary>
		/// Uso interno, por la rutina GetSpotlightInstallations
		/// </summary>
		/// <param name="sConfigFileFullSpec">
		/// Ruta completa al archivo Spotlight de configuración
		/// </param>
		/// <param name="bIsLightInstallation">reference to indicate if is the Light installation</param>
		/// <returns>
		/// Null si no encuentra el archivo o si la instalación es antigua.
		/// En caso contrario la carpeta de instalación de Spotlight.
		/// </returns>
		private string GetSpotlightInstallFolder(string sConfigFileFullSpec, out bool bIsLightInstallation)
		{
			string sInstallationDir = null;
			bIsLightInstallation = false;

			// A missing file gives null with the light flag false.
			if (File.Exists(sConfigFileFullSpec))
			{
				SpotlightConfigParser spotlightConfig;

				// The file is opened read-only with read sharing and closed as soon as
				// SpotlightConfigParser has been built from it.
				using (var srConfigFile = File.Open(sConfigFileFullSpec, FileMode.Open, FileAccess.Read, FileShare.Read))
					spotlightConfig = new SpotlightConfigParser(srConfigFile);

				// Configs reported as the old format give null, so the caller skips them.
				if (!spotlightConfig.IsOldSpotlight())
				{
					sInstallationDir = spotlightConfig.GetSpotlightInstallFolder();
					bIsLightInstallation = spotlightConfig.IsLightSpotlight();
				}
			}

			return sInstallationDir;
		}

		/// <summary>
		/// 20100818: Rutina que controla una limitación del llamado AddSpotlightConsole
		/// </summary>
		/// <param name="iconnection"></param>
		/// <param name="sDefaultRunnerFullSpec"></param>
		/// <param name="sDefaultSpotlightDisplayName"></param>
		/// <param name="asFullFileSpecSpotlightConsoles"></param>
		/// <param name="sRunnerCommnandLineCommands"></param>
		/// <returns></returns>
		public override string ShowSpotlightSelectorIfNeed(IConnection iconnection, string sDefaultRunnerFullSpec,
														   string sDefaultSpotlightDisplayName,
														   String[] asFullFileSpecSpotlightConsoles,
														   ref string sRunnerCommnandLineCommands)
		{
			string fileCosoleRunner = null;

			// With no consoles found, selection is left to the base class.
			if (asFullFileSpecSpotlightConsoles == null || asFullFileSpecSpotlightConsoles.Length <= 0)
			{
				fileCosoleRunner = base.ShowSpotlightSelectorIfNeed(iconnection, sDefaultRunnerFullSpec, sDefaultSpotlightDisplayName, asFullFileSpecSpotlightConsoles, ref sRunnerCommnandLineCommands);
			}
			else
			{
                SSSpotlightRunner runner = new SSSpotlightRunner();
				// Only the first console is used, and its folder becomes the runner's path.
				runner.AbsolutePath = System.IO.Path.GetDirectoryName(asFullFileSpecSpotlightConsoles[0]);

				// ConnectOptions must be a SqlServerConnectMediator here; the cast throws
				// otherwise.
				string hostName = ((SqlServerConnectMediator)iconnection.ConnectOptions).FullInstanceName;
				if (!String.IsNullOrEmpty(hostName))
				{
					// All whitespace is removed, so HOST \ INST becomes HOST\INST, before it is
					// passed as the server argument.
					System.Text.RegularExpressions.Regex stripSpace = new System.Text.RegularExpressions.Regex(@"\s+", RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);
					hostName = stripSpace.Replace(hostName, String.Empty);
					runner.Server = new TaskItem(hostName);
				}

				// The command line goes back through the ref parameter, while the runner's full
				// path is the return value.
				sRunnerCommnandLineCommands = runner.GetCommandLineCommands();
				fileCosoleRunner = runner.GetFullPath();
			}

			return fileCosoleRunner;
		}

	    /// <summary>
		/// Create the connect string to use when launching spotlight
		/// </summary>
		/// <param name="connection"></param>
		/// <returns></returns>
		public override string GetSpotlightConnectString(Connection connection)
		{
			string cnString = null;
			if (connection != null)
			{
			    // Produces address=<HostName>, then for Windows authentication a flag and a fixed
			    // database name, otherwise the user, the decrypted password and the same database
			    // name. A null connection gives null.
			    var mediator = (connection.ConnectOptions as SqlServerConnectMediator);
                
                //we no longer need to port as it is available in the host name and the QP cannot work with it
                cnString = string.Format("address={0}", mediator.HostName);


				if (((SqlServerConnectMediator)connection.ConnectOptions).WindowsAuthentication)
				{
					cnString += ",\"Windows Authentication\"=true,database=QuestSoftware";
				}
				else
				{
					cnString += String.Format(",user={0},password={1},database=QuestSoftware", 
						((SqlServerConnectMediator)connection.ConnectOptions).UserName, 
						Encryption.Decrypt(((SqlServerConnectMediator)connection.ConnectOptions).Password)
						);

				}
			}
			return cnString;
		}

        /// <summary>
        /// Fixed identifier string reported by this scheme.
        /// </summary>
        public override string SpotlightProductId
        {
            get
            {
                return "SQLServer";
            }
        }

        /// <summary>
        /// This scheme supplies no URL.
        /// </summary>
        public override string SpotlightUrl
        {
            get
            {
                return null;
            }
        }

		#endregion

		#region IPluginScheme Members


		public override ProjectLucyAdapter ProjectLucyAdapter
		{
			get { return m_projetcLucyAdapter; }
		}


		/// <summary>
		/// One adapter instance per scheme, created with it and returned by the property above.
		/// </summary>
		private readonly SqlServerProjectLucyAdapter m_projetcLucyAdapter = new SqlServerProjectLucyAdapter();
		#endregion




		public override ITrl VersionControlConvertTrl(ITrl trl)
		{
			// Converts a child Trl with four Extra entries and a hyphenated type back to its
			// parent object. Type TABLE-INDEX with Extra { a, b, dbo, Orders } becomes TABLE with
			// object Orders and Extra { "", dbo }. Trls without a hyphen or with another Extra
			// length are returned unchanged.
			if (trl.Parser.Extra != null)
			{
				if (trl.Parser.Extra.Length == 4)
				{
					TrlParser parser;
					int indx = trl.Parser.Type.IndexOf('-');
					if (indx >= 0)
					{
						parser = new TrlParser(trl);
						parser.Type = trl.Parser.Type.Substring(0, indx);
						parser.Extra = new String[2];
						parser.DatabaseObject = trl.Parser.Extra[3];
						parser.Extra[0] = String.Empty;
						parser.Extra[1] = trl.Parser.Extra[2];

						// The rebuilt Trl goes through ImplementTrl again, so the result is the
						// node for the parent path.
						trl = ImplementTrl(parser.Trl, trl.Connection);
					}
				}
			}
			return trl;
		}

		protected override ColumnListController CreateColumnListController()
		{
			// Column list controller created for this scheme.
			return new SSObjectPalleteColumnListController();
		}
	}
}
