/*
 * Builds the list of object-type child locations shown under a SQL Server or SQL Azure connection.
 * Each entry is a list location formed by appending a type key to this location. An entry is added
 * only when the connection type, server major version, engine edition and the analysts-app check
 * allow it. The order of the Add calls is the order of the returned collection, and any exception
 * is reported through NotificationManager, with null returned.
 */
using System;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Doe = Quest.Toad.SqlServer.Doe;
using DoeBase = Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Map;

namespace Quest.Toad.SqlServer.Trl
{   
	/// <summary>
	/// A TRL handled that returns all the SQL Server object types
	/// </summary>
	public sealed class TypeListTrl: BaseTrl, ITrlList
	{
		public TypeListTrl(ITrlParser trlParser, Connection conn)
			: base(trlParser, conn)
		{
		}


		public TrlCollection GetTrls()
		{
			try
			{
				// platforms is used only for the Azure check at the end.
				DoeBase.SSSqlPlatforms platforms = new DoeBase.SSSqlPlatforms(Connection);
				TrlCollection trls = new TrlCollection();
                // Evaluated once. When true, assemblies, database triggers, UDDTs, rules,
                // defaults, maintenance plans, traces and DB mail are left out.
                bool isAnalystsApp = MapValidation.IsAnalystsApp();
                    
                trls.Add(new Trl.Tables.TableListTrl(Location + "TABLE", Connection));

                trls.Add(new Trl.Views.ViewListTrl(Location + "VIEW", Connection));
				trls.Add(new Trl.Indexes.IndexListTrl(Location + "INDEX", Connection));

                trls.Add(new Trl.Databases.DatabaseListTrl(Location + "DATABASE", Connection));
				trls.Add(new Trl.StoredProcs.StoredProcListTrl(Location + "STOREDPROC", Connection));
				trls.Add(new Trl.ExtendedStoredProcs.ExtendedStoredProcListTrl(Location + "EXSTOREDPROC", Connection));
				trls.Add(new Trl.Udfs.UdfListTrl(Location + "UDF", Connection));

                // For example, SqlServer at major version 9 or above adds assemblies (unless the
                // analysts app is running), XML schema collections and service broker; SqlAzure
                // gets none of these.
                if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
                {
                    if (!isAnalystsApp)
                    {
                        trls.Add(new Trl.Assemblies.AssemblyListTrl(Location + "ASSEMBLY", Connection));
                    }
                    trls.Add(new Trl.XMLSchemaCollections.XMLSchemaCollectionListTrl(Location + "XMLSCHEMACOLLECTION", Connection));
                    // The service broker location is built from the connection's type location,
                    // with type SERVICEBROKER and the default schema, rather than from Location.
                    trls.Add(new Trl.ServiceBroker.ServiceBrokerTrl(new TrlParser(Connection.TypeTrl) { Type = "SERVICEBROKER", Schema = Connection.DefaultSchema }.Trl, Connection));
                }

                // The same condition, SqlAzure at any version or SqlServer from major version 9,
                // also gates synonyms and schemas.
                if (Connection.Type == "SqlAzure" || (Connection.Type == "SqlServer" && Connection.Version.Major >= 9))
                {
                    if (!isAnalystsApp)
                    {
                        trls.Add(new Trl.DatabaseTriggers.DatabaseTriggerListTrl(Location + "DATABASE-TRIGGER", Connection));
                    }
                }

                if (!isAnalystsApp)
                {
                    trls.Add(new Trl.Uddts.UddtListTrl(Location + "UDDT", Connection));
                    if (Connection.Type == "SqlServer")
                    {              
                        trls.Add(new Trl.Rules.RuleListTrl(Location + "RULE", Connection));
                        trls.Add(new Trl.Defaults.DefaultListTrl(Location + "DEFAULT", Connection));
                    }
                }
				
				if (Connection.Type == "SqlServer")
				{
					if (Connection.Version.Major >= 11)
					{
						// Sequences need SqlServer at major version 11 or higher.
						trls.Add(new Sequences.SequenceListTrl(Location + "SEQUENCE", Connection));
					}
				}

				// System data types, users, roles and logins are added for every connection type.
				trls.Add(new Trl.SystemDataTypes.SysDatatypeListTrl(Location + "SYSDATATYPE", Connection));

                if (Connection.Type == "SqlAzure" || (Connection.Type == "SqlServer" && Connection.Version.Major >= 9))
                {
                    trls.Add(new Trl.Synonyms.SynonymListTrl(Location + "SYNONYM", Connection));
                }
				trls.Add(new Trl.Users.UserListTrl(Location + "USER", Connection));
				trls.Add(new Trl.Roles.RoleListTrl(Location + "ROLE", Connection));
                if (Connection.Type == "SqlAzure" || (Connection.Type == "SqlServer" && Connection.Version.Major >= 9))
                {
                    trls.Add(new Trl.Schemas.SchemaListTrl(Location + "SCHEMA", Connection));
                }
				if (Connection.Type == "SqlServer")
				{
					if (Connection.Version.Major >= 9)
					{
						trls.Add(new Trl.AsymmetricKeys.AsymmetricKeyListTrl(Location + "ASYMMETRICKEY", Connection));
						trls.Add(new Trl.Certificates.CertificateListTrl(Location + "CERTIFICATE", Connection));
						trls.Add(new Trl.SymmetricKeys.SymmetricKeyListTrl(Location + "SYMMETRICKEY", Connection));
					}
				}

				if (Connection.Type == "SqlServer")
				{
					trls.Add(new Trl.FullTextCatalog.FullTextCatalogListTrl(Location + "FULLTEXTCATALOG", Connection));
					if (Connection.Version.Major >= 9)
					{
						trls.Add(new Trl.PartitionSchemes.PartitionSchemeListTrl(Location + "PARTITIONSCHEME", Connection));
						trls.Add(new Trl.PartitionFunctions.PartitionFunctionListTrl(Location + "PARTITIONFUNCTION", Connection));
					}
				}

				trls.Add(new Trl.Logins.LoginListTrl(Location + "LOGIN", Connection));
				// Everything in this block is server-level and is added only for SqlServer.
				if (Connection.Type == "SqlServer")
				{
					trls.Add(new Trl.Roles.ServerRoleListTrl(Location + "SERVERROLE", Connection));
					if (Connection.Version.Major >= 9)
					{
						trls.Add(new Trl.Credentials.CredentialListTrl(Location + "CREDENTIAL", Connection));
						trls.Add(new Trl.ServerTriggers.ServerTriggerListTrl(Location + "SERVER-TRIGGER", Connection));
					}
					trls.Add(new Trl.LinkedServers.LinkedServersListTrl(Location + "LINKEDSERVER", Connection));
					if (!isAnalystsApp)
					{
                        trls.Add(new Trl.MaintenancePlans.MaintPlanListTrl(Location + "MAINTPLAN", Connection));
                    }
					
					// The log list takes its location from a static helper rather than from
					// Location.
					Trl.SqlServerLogs.SqlServerLogListTrl sqlServerLogsTrl = new Quest.Toad.SqlServer.Trl.SqlServerLogs.SqlServerLogListTrl(
						Quest.Toad.SqlServer.Trl.SqlServerLogs.SqlServerLogListTrl.GetSqlServerLogListTrlLocation(Connection), Connection);

					trls.Add(sqlServerLogsTrl);
					if (!isAnalystsApp)
					{
                        trls.Add(new Trl.Traces.TraceListTrl(Location + "TRACE", Connection));
                    }

					// Full-text search is listed only at exactly major version 9; versions 10 and
					// above skip it.
					if (Connection.Version.Major == 9)
					{
						trls.Add(new Trl.FullTextSearch.FullTextSearchListTrl(Location + "FULLTEXTSEARCH", Connection));
					}
					trls.Add(new Trl.SQLMail.SQLMailListTrl(Location + "SQLMAIL", Connection));
					if (Connection.Version.Major >= 9 && !isAnalystsApp)
					{
						trls.Add(new Trl.DBMail.DBMailListTrl(Location + "DBMAIL", Connection));
					}
                    if (Connection.Version.Major >= 10)
                    {
                        trls.Add(new Trl.ResourceGovernor.PoolListTrl(Location + "RESOURCEPOOL", Connection));
                    }
					// The cast expects a SqlServerConnection. Express editions skip agent
					// properties, alerts, operators, jobs and agent logs.
					if (((SqlServerConnection)Connection).EngineEdition != EnumEngineEdition.Express)
					{
						trls.Add(new Trl.AgentProperties.SqlAgentPropertiesTrl(Location + "AGENT", Connection));
						trls.Add(new Trl.Alerts.AlertListTrl(Location + "ALERT", Connection));
						trls.Add(new Trl.Operators.OperatorListTrl(Location + "OPERATOR", Connection));
						trls.Add(new Trl.Jobs.JobListTrl(Location + "JOB", Connection));
						trls.Add(new Trl.AgentLogs.AgentLogListTrl(Location + "AGENTERRORLOG", Connection));
					}
				}

                // The firewall entry depends on the platforms check, not on Connection.Type.
                if (platforms.IsAzure)
                {
                    trls.Add(new Trl.Firewall.AzureFirewallTrl(Location + "FIREWALL", Connection));
                }

				return trls;
			}
			catch (Exception e)
			{
				NotificationManager.Exception(this, e);
				// On failure the caller receives null rather than a partial list.
				return null;
			}
		}
        public override string Name
        {
            get { return Common.Strings.GetLocalizedName("Types"); }
        }
	}
}
