// Stand-in for the host's enumeration of database object kinds.
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.Db
{
	public enum ToadObjectType
	{
		// A kind's display name is its name, but for the Service Broker kinds (their lists are captioned by it, in the plug-in's words), SqlServer2012Sequence, the kind the plug-in maps SEQUENCE to, and ONLY_SQL_AGENT_OPERATOR, the operator editor's kind.
		NONE, Advanced, SqlServerSQLAgentAlert, AppRole, SqlServerAssembly, AssemblyFile, AssemblyProcedure, SqlServerAsymmetricKey, AsymmetricKeys, Backup, BackupDevice, CLRServerTrigger, Category, Certificate, Cluster, Column, ConfiguartionObject, Constraint, Credential, DATABASE, DatabaseCLRTrigger, Role, SqlServerDatabaseTrigger, DbJobSqlOperatingSystem, DbObjectToCollection, Default, DmlTrigger, SqlServerEndpoint, Extend, ExtendedSP, ExtendedStoredProc, FirewallRule, FirewallRules, FullTextCatalog, Functions, IdTrace, Index, IndexClustered, IndexUnique, IndexXML, Invalid, SqlServerSQLAgentJob, Language, LinkedServer, Login, MaintenancePlan, MessageType, MsSql2005QueuesFolder, NoType, [GlobalizedName("Operator")] ONLY_SQL_AGENT_OPERATOR, OPERATOR, PLANG, Pakage, PartitionFunction, PartitionFunctions, PartitionScheme, Prop, Queue, RESOURCE_POOL, RemoteServiceBinding, ResourcePool, Route, Rule, SEQUENCE, SQL, SQLLanguage, SQLServiceState, SQLServicesAutostart, Schedule, SqlServerSchema, Script, Sequence, Server, ServerDatabase, ServerRole, ServerServiceAccount, ServerStartupParams, ServerTrigger, ServerVersion, Service, SqlATypeFunction, SqlAgentSchedule, SqlInlineTableValuedFunction, SqlScalarFunction, [GlobalizedName("Sequence")] SqlServer2012Sequence, SqlServerAgent, SqlServerAgentErrorLog, SqlServerAvailabilityGroup, SqlServerAvailabilityReplica, SqlServerDatabaseSnapshot, SqlServerErrorLog, SqlServerFederation, SqlServerFilegroup, SqlServerIPFirewall, SqlServerIPFirewallRule, SqlServerJobCategory, SqlServerMaintenancePlan, SqlServerOLEDBProvider, SqlServerPartitionFunction, SqlServerPartitionScheme, SqlServerResourcePool, [GlobalizedName("Contracts")] SqlServerSB2005Contract, [GlobalizedName("Event Notifications")] SqlServerSB2005EventNotification, [GlobalizedName("Message Types")] SqlServerSB2005MessageType, [GlobalizedName("Queues")] SqlServerSB2005Queue, [GlobalizedName("Remote service bindings")] SqlServerSB2005RemoteServiceBinding, [GlobalizedName("Routes")] SqlServerSB2005Route, [GlobalizedName("Services")] MsSql2005Service, [GlobalizedName("Conversations")] SqlServerServiceBrokerConversations, [GlobalizedName("Endpoint")] SqlServerServiceBrokerEndpoint, [GlobalizedName("Priorities")] SqlServerServiceBrokerPriorities, SqlServerSystemDataType, SqlServerTableForeignKey, SqlServerTrace, SqlServerViewColumn, SqlServerWorkloadGroup, SqlTableValuedFunction, SqlServerTableStatistics, StoredProc, StoredProcedures, SqlServerSymmetricKey, Synonym, SynonymPrivate, SystemTable, Table, TableTrigger, TableUDT, Trace, TraceImport, Trigger, TypeUDT, UdfCLR, Udt, Undefined, User, UserDefined, UDDT, Variable, View, VirtualTable, VirtualView, WorkloadGroup, XMLSchemaCollection,

		// The spellings of one kind share its value. ToString finds a shared value by a binary search,
		// so each line is ordered to make it give the name in the line's comment.
		Unknown = NONE, None = NONE, // None
		TABLE = Table, UserTable = Table, // Table
		VIEW = View, SQLView = View, Views = View, Materialized_view = View, IndexedView = View, ConstOBJECT_TYPE_VIEW = View, // View
		Procedure = StoredProc, SqlProcedure = StoredProc, SqlStoredProcedure = StoredProc, ConstOBJECT_TYPE_PROCEDURE = StoredProc, StoredProcedure = StoredProc, // StoredProcedure
		UDF = Functions, Udf = Functions, SqlServerUDF = Functions, ConstOBJECT_TYPE_FUNCTION = Functions, Function = Functions, // Function
		Database = DATABASE, SqlDatabase = DATABASE, // Database
		INDEX = Index, SqlServerTableIndex = Index, // Index
		PLSQLTrigger = Trigger, SqlServerTableTrigger = Trigger, // Trigger
		SqlServerLogin = Login, // Login
		SqlServerUser = User, // User
		SqlServerDatabaseRole = Role, DatabaseRole = Role, SQLServerDatabaseRole = Role, // DatabaseRole
		ApplicationRole = AppRole, SqlServerApplicationRole = AppRole, // ApplicationRole
		SqlServerRole = ServerRole, // ServerRole
		Schema = SqlServerSchema, // Schema
		SqlServerSynonym = Synonym, // Synonym
		SqlServerDefault = Default, // Default
		SqlServerRule = Rule, // Rule
		Uddt = UDDT, UserDefinedType = UDDT, SqlServerUDDT = UDDT, UserDefineType = UDDT, DataType = UDDT, Type = UDDT, Tipe = UDDT, // UserDefinedType
		XmlSchemaCollection = XMLSchemaCollection, XmlSchaemaCollection = XMLSchemaCollection, SqlServerXMLSchemaCollection = XMLSchemaCollection, MsSql2005XmlSchemaCollection = XMLSchemaCollection, // XmlSchemaCollection
		SQLAssembly = SqlServerAssembly, Assembly = SqlServerAssembly, SqlAssembly = SqlServerAssembly, MsSql2005Assembly = SqlServerAssembly, // Assembly
		SqlServerCertificate = Certificate, // Certificate
		AsymmetricKey = SqlServerAsymmetricKey, // AsymmetricKey
		SymmetricKey = SqlServerSymmetricKey, // SymmetricKey
		SqlServerFullTextCatalog = FullTextCatalog, // FullTextCatalog
		ExtendedStoredProcedure = ExtendedStoredProc, SqlServerExtendedStoredProcedure = ExtendedStoredProc, // ExtendedStoredProcedure
		Operator = OPERATOR, SqlServerSQLAgentOperator = OPERATOR, // Operator
		Job = SqlServerSQLAgentJob, // Job
		Alert = SqlServerSQLAgentAlert, // Alert
		SqlServerAXASchedule = SqlAgentSchedule, // SqlAgentSchedule
		SqlServerCredential = Credential, // Credential
		Endpoint = SqlServerEndpoint, // Endpoint
		SqlServerLinkedServer = LinkedServer, // LinkedServer
		SqlServerServerTrigger = ServerTrigger, AssemblyServerTrigger = ServerTrigger, // ServerTrigger
		DatabaseTrigger = SqlServerDatabaseTrigger, AssemblyDatabaseTrigger = SqlServerDatabaseTrigger, // DatabaseTrigger
		SqlServerTableColumn = Column, // Column
		SqlServerTableConstraint = Constraint, // Constraint
		Statistics = SqlServerTableStatistics, // Statistics
		SqlQueue = SqlServerSB2005Queue, MsSql2005Queue = SqlServerSB2005Queue, // SqlServerSB2005Queue
		SqlServerSB2005Service = MsSql2005Service, // SqlServerSB2005Service
	}
}
