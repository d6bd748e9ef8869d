/*
 * Holds the fixed text the SQL Server code relies on, as compile-time constants in one static
 * class. The constants fall into three groups: upper-case keys prefixed trl, SQL Server names
 * (system databases, key descriptors, Agent job-step subsystems), and English labels, messages and
 * composite format strings prefixed display. Every field is a const, so its value is copied into
 * each use site at compile time and can serve as a switch case label or an attribute argument. The
 * single method, GetLocalizedName, prepends an underscore to a name and passes it, with this
 * class's Type and any format arguments, to Global.GetStringForce, returning that call's result
 * unchanged.
 */
namespace Quest.Toad.SqlServer.Common {
    using System;
    using System.Diagnostics;
    using Quest.Toad.Util;

    /// <summary>
    /// Static, so it cannot be instantiated or inherited. Internal, so its members are reachable
    /// only inside this assembly or its friend assemblies. The public modifier on GetLocalizedName
    /// does not widen that reach, because a member's accessibility is capped by its containing
    /// type.
    /// </summary>
    internal static class Strings {



		/// <summary>
		/// The trl values are exact upper-case strings. C# == and String.Equals without options
		/// compare ordinally and case-sensitively, so "SQL" and "Sql" differ. Any edit must keep a
		/// value's casing and separators exactly as written.
		/// </summary>
		internal const string trlSQL = "SQL";
		internal const string trlCommon = "COMMONTRL";
		/// <summary>
		/// VIRTUALLIST and VIRTUALCHILD are distinct keys that share the VIRTUAL start. Only a
		/// whole-value comparison tells them apart; a StartsWith("VIRTUAL") test accepts both.
		/// </summary>
		internal const string trlVirtualListName = "VIRTUALLIST";
		internal const string trlVirtualChildName = "VIRTUALCHILD";

		/// <summary>
		/// The two keys differ only in LOGIN versus USER in the middle of the value. Both are run
		/// together with no separators, the same style as the securables keys a few lines below.
		/// </summary>
		internal const string trlSecurablesEffectivePermissionsLoginList = "SECURABLESEFFECTIVEPERMISSIONSLOGINLIST";
		internal const string trlSecurablesEffectivePermissionsUserList = "SECURABLESEFFECTIVEPERMISSIONSUSERLIST";

		internal const string trlDrivesSpaceInfo = "DRIVESSPACEINFO";
		internal const string trlSecurablesLoginList = "SECURABLESLOGINLIST";
		internal const string trlSecurablesRoleAndUserList = "SECURABLESROLEANDUSERLIST";

		internal const string trlFullTextSearch = "FULLTEXTSEARCH";
		internal const string trlSQLMail = "SQLMAIL";
		internal const string trlDBMail = "DBMAIL";
		internal const string trlSQLMailProfiles = "SQLMAILPROFILES";

		internal const string trlBackupDatabaseBackupDevicesList = "BACKUPDATABASEBACKUPDEVICESLIST";

		/// <summary>
		/// Object kinds use a single word here (TABLE, VIEW, UDF, UDDT). Many detail keys further
		/// down append a hyphen and a suffix, so TABLE-INDEX begins with this value. A
		/// StartsWith("TABLE") test would therefore also accept TABLE-COLUMN, TABLE-GRANT and
		/// TABLELISTGENERATEDATASCRIPT.
		/// </summary>
		internal const string trlTableName = "TABLE";
		internal const string trlViewName = "VIEW";
		internal const string trlStoredProcName = "STOREDPROC";
		internal const string trlExtStoredProcName = "EXSTOREDPROC";
		internal const string trlUdfName = "UDF";
		/// <summary>
		/// The value uses hyphens, UDF-PARAMETER-COLUMNS, while the constant name carries different
		/// wording. Search by the value when tracing where this key is consumed.
		/// </summary>
		internal const string trlUdfTableParameterColumnsName = "UDF-PARAMETER-COLUMNS";
		internal const string trlUDTTIndexColumnsName = "UDDT-INDEX-COLUMNS";
		internal const string trlUddtName = "UDDT";

		/// <summary>
		/// DEFAULT, DEFAULT-TYPE and DEFAULT-COLUMN follow the kind-plus-hyphen-suffix pattern.
		/// DEFAULTOWNERLIST joins its words with no hyphen, so both styles coexist and neither form
		/// can be derived from the other.
		/// </summary>
		internal const string trlDefaultName = "DEFAULT";
		internal const string trlDefaultTypeName = "DEFAULT-TYPE";
		internal const string trlDefaultColumnName = "DEFAULT-COLUMN";
		internal const string trlDefaultOwnerList = "DEFAULTOWNERLIST";

		/// <summary>
		/// Same layout as the DEFAULT group above: RULE, then two hyphenated suffixes, then a
		/// run-together owner-list key.
		/// </summary>
		internal const string trlRuleName = "RULE";
		internal const string trlRuleColumnName = "RULE-COLUMN";
		internal const string trlRuleDatatypeName = "RULE-DATATYPE";
		internal const string trlRuleOwnerList = "RULEOWNERLIST";

		internal const string trlFilegroupName = "FILEGROUP";

		internal const string trlUserName = "USER";

		internal const string trlRoleMembers = "ROLEMEMBERS";

		/// <summary>
		/// SERVERROLE-MEMBERSHIP begins with the whole of SERVERROLE-MEMBER. Only a whole-value
		/// comparison separates them, and both also begin with SERVERROLE, the value of
		/// trlServerRoleName further down.
		/// </summary>
		internal const string trlServerRoleMemberName = "SERVERROLE-MEMBER";
		internal const string trlServerRoleMembershipName = "SERVERROLE-MEMBERSHIP";

		internal const string trlRoleSchemasOwnedName = "ROLESCHEMASOWNED";
		internal const string trlUserSchemasOwnedName = "USERSCHEMASOWNED";

		internal const string trlLoginCredentials = "LOGINCREDENTIALS";
		internal const string trlCredentialsMapping = "CREDENTIALSMAPPING";

		internal const string trlLoginName = "LOGIN";
		internal const string trlEndpointName = "ENDPOINT";
		internal const string trlRoleName = "ROLE";
		internal const string trlDbRolesName = "DATABASEROLES";
		internal const string trlServerRoleName = "SERVERROLE";
		internal const string trlFullTextCatalogName = "FULLTEXTCATALOG";

		internal const string trlCollationsList = "COLLATIONSLIST";

		/// <summary>
		/// DATABASE-FILE extends DATABASE with a hyphen. DATABASEFILES, held by trlDatabaseFiles
		/// further down, joins the words without one. These are three different keys.
		/// </summary>
		internal const string trlDatabaseName = "DATABASE";
		internal const string trlDatabaseFileName = "DATABASE-FILE";

		internal const string trlAlertName = "ALERT";

		internal const string trlOperatorName = "OPERATOR";

		internal const string trlJobName = "JOB";

		/// <summary>
		/// The trace detail keys add hyphenated suffixes to TRACE. TRACEVENTS, held by
		/// trlTraceEventsName further down, is a separate unhyphenated value and does not start
		/// with TRACE-EVENT.
		/// </summary>
		internal const string trlTraceName = "TRACE";
		internal const string trlTraceEventName = "TRACE-EVENT";
		internal const string trlTraceEventColumnsName = "TRACE-EVENT-COLUMNS";
		internal const string trlTraceTableColumnsName = "TRACE-TABLE-COLUMNS";
		internal const string trlTracesFiltersName = "TRACE-FILTERS";

		/// <summary>
		/// These keys are run together, so PARTITIONFUNCTIONRANGEVALUES begins with
		/// PARTITIONFUNCTION, and PARTITIONSCHEMEFILEGROUPS begins with PARTITIONSCHEME.
		/// </summary>
		internal const string trlPartitionFunctionName = "PARTITIONFUNCTION";
		internal const string trlPartitionFunctionRangeValues = "PARTITIONFUNCTIONRANGEVALUES";
		internal const string trlPartitionSchemeName = "PARTITIONSCHEME";
		internal const string trlPartitionSchemeFilegroups = "PARTITIONSCHEMEFILEGROUPS";

		internal const string trlScheduleName = "SCHEDULE";


		internal const string trlProxy = "PROXY";

		internal const string trlTargetServers = "TARGETSERVERS";
		internal const string trlJobServers = "JOBSERVERS";


		internal const string trlSynonymName = "SYNONYM";

		/// <summary>
		/// The constraint detail keys put PK or FK between TABLE-CONSTRAINT and the final suffix.
		/// CONSTRAINT alone (trlContraintName) and CONSTRAINTS (trlConstraintsName) are separate
		/// keys further on.
		/// </summary>
		internal const string trlTableConstraintName = "TABLE-CONSTRAINT";
		internal const string trlTableConstraintPKColumnListName = "TABLE-CONSTRAINT-PK-COLUMNS";
		internal const string trlTableConstraintPKOptionsName = "TABLE-CONSTRAINT-PK-OPTIONS";
		internal const string trlTableConstraintFKColumnsName = "TABLE-CONSTRAINT-FK-COLUMNS";
		internal const string trlTableConstraintFKOptionsName = "TABLE-CONSTRAINT-FK-OPTIONS";
		internal const string trlTableConstraintCheckInfoName = "TABLE-CONSTRAINT-CHECK-INFO";
        /// <summary>
        /// Unlike the hyphenated TABLE-* values around it, this value has no separators at all.
        /// </summary>
        internal const string trlTableListAzureGenerateDataScript = "TABLELISTGENERATEDATASCRIPT";
        internal const string trlTableRelationshipName = "TABLE-RELATIONSHIP";
		internal const string trlContraintName = "CONSTRAINT";

		/// <summary>
		/// Words here are joined by underscores, a third separator style alongside hyphens and
		/// run-together words.
		/// </summary>
		internal const string trlTableSystemDefinedObjectsForFileTable = "SYSTEM_DEFINED_OBJECTS_FOR_FILETABLE";
		internal const string trlTableIndexName = "TABLE-INDEX";
		internal const string trlTableColumnName = "TABLE-COLUMN";
		internal const string trlTableGrantName = "TABLE-GRANT";
		internal const string trlTableColumnGrantsName = "TABLE-COLUMN-GRANTS";

		internal const string trlViewIndexName = "VIEW-INDEX";
		internal const string trlViewColumnGrantsName = "VIEW-COLUMN-GRANTS";
		internal const string trlViewColumnName = "VIEW-COLUMN";
        /// <summary>
        /// A hyphen and an underscore appear in one value. Copy it exactly: swapping either
        /// separator yields a different string.
        /// </summary>
        internal const string trlViewColumnsAliasesName = "VIEW-COLUMNS_ALIASES";
        internal const string trlViewGrantName = "VIEW-GRANT";

		internal const string trlTableStatisticsName = "TABLE-STATISTICS";

		internal const string trlSystemDataTypeName = "SYSDATATYPE";

		internal const string trlSessionName = "SESSION";
		internal const string trlProcessName = "PROCESSES";
		internal const string trlLocksName = "LOCKS";
		internal const string trlActivityName = "ACTIVITY";
		internal const string trlCPUMonitoringName = "CPUMONITORING";
		internal const string trlBatchRequestsMonitoringName = "BATCHREQUESTSMONITORING";
		internal const string trlIOMonitoringName = "IOMONITORING";
		internal const string trlWaitsMonitoringName = "WAITSMONITORING";

		internal const string trlSchemaName = "SCHEMA";
		internal const string trlSequenceName = "SEQUENCE";

		internal const string trlAssemblyName = "ASSEMBLY";
		internal const string trlAsymmetricKeyName = "ASYMMETRICKEY";
		internal const string trlCertificateName = "CERTIFICATE";
		internal const string trlSymmetricKeyName = "SYMMETRICKEY";

		internal const string trlDbObjectName = "DBOBJECT";

		/// <summary>
		/// These three values share the STATISTICOPTIMIZATION start and differ only in their last
		/// word. Their constant names begin with upper-case Trl rather than trl.
		/// </summary>
		internal const string TrlCurrentQueryOptimizationStatisticsDensity =
			"STATISTICOPTIMIZATIONDENSITY";
		internal const string TrlCurrentQueryOptimizationStatisticsHeader =
			"STATISTICOPTIMIZATIONHEADER";
		internal const string TrlCurrentQueryOptimizationStatisticsHistogram =
			"STATISTICOPTIMIZATIONHISTOGRAM";

		internal const string trlStatisticUpdateInfo = "STATISTICUPDATEINFO";
		internal const string trlStatisticColumnsInfo = "STATISTICCOLUMNSINFO";

		internal const string trlFullTextCatalogLanguageList =
			"FULLTEXTCATALOGLANGUAGELIST";
		internal const string trlFullTextCatalogJobInfo = "FULLTEXTCATALOGJOBINFO";

		/// <summary>
		/// The full-text catalog keys come as table and view variants that differ only in TABLE or
		/// VIEW inside the value, for example FULLTEXTCATALOGTABLEUNIQUEINDEXLIST and
		/// FULLTEXTCATALOGVIEWUNIQUEINDEXLIST.
		/// </summary>
		internal const string trlFullTextCatalogTablesListHasFullTextIndexed =
			"FULLTEXTCATALOGTABLELISTHASFULLTEXTINDEXED";
		internal const string trlFullTextCatalogTableUniqueIndexList =
			"FULLTEXTCATALOGTABLEUNIQUEINDEXLIST";
		internal const string trlFullTextCatalogViewUniqueIndexList =
			"FULLTEXTCATALOGVIEWUNIQUEINDEXLIST";
		internal const string trlFullTextCatalogTableList = "FULLTEXTCATALOGTABLELIST";
		internal const string trlFullTextCatalogViewsList = "FULLTEXTCATALOGVIEWSLIST";
		internal const string trlFullTextCatalogTableEligibleColumnsList =
			"FULLTEXTCATALOGTABLEELIGIBLECOLUMNSLIST";
		internal const string trlFullTextCatalogViewEligibleColumnsList =
			"FULLTEXTCATALOGVIEWELIGIBLECOLUMNSLIST";
		internal const string trlFullTextCatalogShedulesList =
			"FULLTEXTCATALOGSHEDULESLIST";

		internal const string trlCredentialName = "CREDENTIAL";
		internal const string trlJobCategory = "JOBCATEGORY";

		internal const string trlLanguageName = "LANGUAGE";

		internal const string trlServerPropertiesName = "SERVER-PROPERTIES";
		internal const string trlUserWPropertiesListName = "USERWPROPERTIESLIST";
		internal const string trlEstimateCompression = "ESTIMATECOMPRESSION";
		internal const string trlObjectCompressionType = "OBJECTCOMPRESSIONTYPE";

		internal const string trlResourcePoolName = "RESOURCEPOOL";
		internal const string trlWorkLoadName = "WORKLOAD";

		/// <summary>
		/// AVAILABILITY is the start of each of the next four values. A StartsWith test on it
		/// accepts all five keys.
		/// </summary>
		internal const string trlAvailabilityName = "AVAILABILITY";
		internal const string trlAvailabilityTypeName = "AVAILABILITYTYPE";
		internal const string trlAvailabilityGroupName = "AVAILABILITYGROUP";
		internal const string trlAvailabilityReplicaName = "AVAILABILITYREPLICA";
		internal const string trlAvailabilityDatabaseName = "AVAILABILITYDATABASE";


		internal const string trlSBackupDevice = "BACKUPDEVICE";

		internal const string trlSProcParamDescription = "SPROCPARAMDESCRIPTION";

		/// <summary>
		/// These UDF keys are run together (UDFCOLUMNS, UDFINDEXLIST). The UDF-PARAMETER-COLUMNS
		/// key higher up uses hyphens, so both forms are in use for UDF details.
		/// </summary>
		internal const string trlUDFCheckConstraints = "UDFCHECKCONSTRAINTS";
		internal const string trlUDFColumnsInfo = "UDFCOLUMNS";
		internal const string trlUDFIndexListInfo = "UDFINDEXLIST";
		internal const string trlUDFIndexColumnsInfo = "UDFINDEXCOLUMNS";

		internal const string trlOperatorsForAlertInfo = "OPERATORSFORALERT";
		internal const string trlJobCategoryInfo = "JOBCATEGORYINFO";

		internal const string trlBackupDatabaseBackupDirectory =
			"BACKUPDATABASEBACKUPDIRECTORY";

		internal const string trlBrowseMediaList = "BROWSEMEDIALIST";
		internal const string trlBrowseDir = "BROWSEDIRECTORY";
		internal const string trlDatabaseDefaultParams = "DATABASEDEFAULTPARAMETERS";
		internal const string trlDatabaseFiles = "DATABASEFILES";
		internal const string trlDatabaseFilegroups = "DATABASEFILEGROUPS";
		internal const string trlServer = "SERVER";

		internal const string trlRoleAppList = "ROLEAPPLIST";
		internal const string trlRoleDbList = "ROLEDBLIST";

		/// <summary>
		/// SQLSERVERERRORLOG and AGENTERRORLOG are the log keys. The SQLSERVERLOGCONTENTS and
		/// AGENTLOGCONTENTS keys further down are separate values.
		/// </summary>
		internal const string trlSqlServerLog = "SQLSERVERERRORLOG";
		internal const string trlAgentLog = "AGENTERRORLOG";
		internal const string trlAgent = "AGENT";
		internal const string trlAgentState = "SQLSERVERAGENTSTATE";

		internal const string trlMaintPlanName = "MAINTPLAN";

		internal const string trlLinkedServerName = "LINKEDSERVER";
		internal const string trlLinkedServerDatabasesName = "LINKEDSERVERDATABASES";
		internal const string trlLinkedServerObjectsName = "LINKEDSERVEROBJECTS";
		internal const string trlLinkedServerColumnsName = "LINKEDSERVERCOLUMNS";
		internal const string trlProviderName = "PROVIDER";
		internal const string trlXMLSchemaCollection = "XMLSCHEMACOLLECTION";

		internal const string trlServerTriggerName = "SERVER-TRIGGER";
		internal const string trlDatabaseTriggerName = "DATABASE-TRIGGER";

		internal const string trlUserVacantLoginListName = "USERVACANTLOGINLIST";

		internal const string trlFirewall = "FIREWALL";
		internal const string trlFirewallRule = "FIREWALL-RULE";

		internal const string trlCMSGroups = "CMSGROUPS";
		internal const string trlCMSConnections = "CMSCONNECTIONS";

		internal const string trlDbSnapshot = "DBSNAPSHOT";

		/// <summary>
		/// COLUMNS is also the value of trlUDTTColumnsName two lines down. Identical string
		/// literals in an assembly are interned to one object, so neither equality nor reference
		/// comparison can tell which constant produced a given string.
		/// </summary>
		internal const string trlColumnsName = "COLUMNS";
		internal const string trlBoundColumnsName = "BOUNDCOLUMNS";
		/// <summary>
		/// Shares its value with trlColumnsName. A switch listing both constants as case labels
		/// does not compile, because C# rejects duplicate case values.
		/// </summary>
		internal const string trlUDTTColumnsName = "COLUMNS";
		internal const string trlColumnInfoName = "COLUMNINFO";
		internal const string trlColumnDependences = "COLUMNDEPEND";
		internal const string trlUDTTConstraintsName = "UDTT-CONSTRAINTS";
		internal const string trlConstraintsName = "CONSTRAINTS";
		internal const string trlCheckConstraintsName = "CHECKCONSTRAINTS";
		internal const string trlDataName = "DATA";
		internal const string trlDatabaseCapacityName = "DATABASECAPACITY";
		internal const string trlDatabaseCapacityDiskFileListName = "DATABASECAPACITYDISKFILELIST";
		internal const string trlDatabaseCapacityObjectListName = "DATABASECAPACITYOBJECTLIST";

		/// <summary>
		/// The health-check keys share the DATABASEHC start. The last three constant names say
		/// Health or HealthChec, but their values keep the same DATABASEHC prefix.
		/// </summary>
		internal const string trlDatabaseHealthCheckMain = "DATABASEHCMAIN";
		internal const string trlDatabaseHealthCheckIndexesLastStats = "DATABASEHCINDEXESLASTSTATS";
		internal const string trlDatabaseHealthCheckLastDBCC = "DATABASEHCLASTDBCC";
		internal const string trlDatabaseHealthCheckBlocks = "DATABASEHCBLOCKS";
		internal const string trlDatabaseHealthCheckLastBackup = "DATABASEHCLASTBACKUP";
		internal const string trlDatabaseHealthMissedIndexes = "DATABASEHCMISSEDINDEXES";
		internal const string trlDatabaseHealthChecForwardedRecords = "DATABASEHCFORWARDEDRECORDS";
		internal const string trlDatabaseHealthChecImplicitConversions = "DATABASEHCIMPLICITCONVERSIONS";

		internal const string trlDatatypesName = "DATATYPES";
		internal const string trlDepUsedByName = "DEPUSEDBY";
		internal const string trlDepUsesName = "DEPUSES";
		internal const string trlFullDependencesName = "FULLDEPENDENCES";
		internal const string trlEncryptionsName = "ENCRYPTIONS";

		internal const string trlExtPropertiesName = "EXTENDEDPROPERTIES";
		/// <summary>
		/// Ends with an underscore, so it is not a prefix of EXTENDEDPROPERTIES on the line above.
		/// Joining it with a suffix such as X gives EXTENDED_X with no extra separator.
		/// </summary>
		internal const string trlExtPropertiesPrefixName = "EXTENDED_";
		internal const string trlFilegroupsName = "FILEGROUPS";
		internal const string trlFilesName = "FILES";
		internal const string trlFederationsName = "FEDERATION";
		internal const string trlGrantsName = "GRANTS";
		internal const string trlIndexesName = "INDEXES";
		internal const string trlIndexName = "INDEX";
		/// <summary>
		/// INDEX-COLUMNS here and INDEX_COLUMNS on the next line differ only in the separator. Any
		/// step that replaced underscores with hyphens would merge the two keys.
		/// </summary>
		internal const string trlIndexColumnsName = "INDEX-COLUMNS";
		internal const string trlIndexColumnsInfo = "INDEX_COLUMNS";
		internal const string trlIndexSpatialInfo = "INDEX-SPATIAL";
		internal const string trlIndexXmlInfo = "INDEXES-XML-INFO";
		internal const string trlObjectsName = "OBJECTS";
		internal const string trlObjPermissionsName = "OBJPERMISSIONS";
		internal const string trlOptionsName = "OPTIONS";
		internal const string trlParametersName = "PARAMS";
		internal const string trlAggregateParametersName = "AGGREGATE-PARAMS";
		internal const string trlPrivilegesName = "PRIVILEGES";
		internal const string trlPropertiesName = "PROPERTIES";
		internal const string trlMainName = "MAIN";
		internal const string trlIndexesFragmentationName = "INDEXESFRAGMENTATION";
		internal const string trlDDLTriggersEventsName = "DDLTRIGGEREVENTS";
		internal const string trlDDLTriggersEventTypes = "DDLTRIGGEREVENTTYPES";
		internal const string trlCLRPropertiesName = "CLRPROPERTIES";
		internal const string trlRelationshipsName = "RELATIONSHIPS";
		internal const string trlReferencedByName = "REFERENCEDBY";
		internal const string trlRolesName = "ROLES";
        internal const string trlScriptName = "SCRIPT";
		internal const string trlServerRolesName = "SERVERROLES";
		internal const string trlServerRolesShowName = "SERVERROLESSHOW";
		internal const string trlServiceBrokerMessageType = "SERVICEBROKERMESSAGETYPE";
		internal const string trlServiceBrokerContracts = "SERVICEBROKERCONTRACTS";
		internal const string trlServiceBrokerTransmissionQueue = "SERVICEBROKERTRANSMISSIONQUEUE";
		internal const string trlEventTypes = "EVENTTYPES";
		internal const string trlServiceBrokerServices = "SERVICEBROKERSERVICES";
		internal const string trlServiceBrokerConversations = "SERVICEBROKERCONVERSATIONS";
		internal const string trlServiceBrokerRemoteServiceBindings = "SERVICEBROKERREMOTESERVUCEBINDINGS";
		internal const string trlServiceBrokerRoutes = "SERVICEBROKERROUTES";
		internal const string trlServiceBrokerQueues = "SERVICEBROKERQUEUES";
		internal const string trlServiceBrokerQueueMessages = "SERVICEBROKERQUEUEMESSAGES";
		internal const string trlServiceBrokerEventNotifications = "SERVICEBROKEREVENTNOTIFICATIONS";
		internal const string trlServiceBrokerServerEventNotifications = "SERVICEBROKERSERVEREVENTNOTIFICATIONS";
		internal const string trlServiceBrokerEndpoint = "SERVICEBROKERENDPOINT";
		internal const string trlServiceBrokerNetworkConnections = "SERVICEBROKERNETWORKCONNECTIONS";
		internal const string trlServiceBrokerPriorities = "SERVICEBROKERPRIORITIES";
		internal const string trlServiceBrokerConversationMessages = "SERVICEBROKERCONVERSATIONMESSAGES";

		internal const string trlMappedCredentialsName = "MAPPEDCREDENTIALS";
		internal const string trlStatisticsName = "STATISTICS";
		internal const string trlTriggerName = "TRIGGER";
		internal const string trlTriggersName = "TRIGGERS";
		internal const string trlUsersName = "USERS";
		internal const string trlPartitionsName = "PARTITIONS";

		internal const string trlSqlServerLogContentsName = "SQLSERVERLOGCONTENTS";
		internal const string trlAgentLogContentsName = "AGENTLOGCONTENTS";

		internal const string trlHistoryName = "HISTORY";
		/// <summary>
		/// Begins with the HISTORY value above and adds an underscore-joined suffix. The two stay
		/// distinct only under whole-value comparison.
		/// </summary>
		internal const string trlHistoryMP2005Name = "HISTORY_MP2005";
		internal const string trlDatabasesName = "DATABASES";
		internal const string trlMaintPlanJobsName = "MAINTPLANJOBS";

		internal const string trlJobStepsName = "JOBSTEPS";
		internal const string trlJobSchedulesName = "JOBSCHEDULES";
		internal const string trlJobAlertsName = "JOBALERTS";
		internal const string trlJobHistoryName = "JOBHISTORY";

		internal const string trlLoginUserMappingName = "USERMAPPING";
		internal const string trlLoginMappedUserInfoName = "USERMAPPINGFORLOGIN";

		/// <summary>
		/// Several restore keys come in pairs with and without a trailing LS, for example
		/// RESTOREDATABASESOURCEFILELIST and RESTOREDATABASESOURCEFILELISTLS. The suffix is the
		/// only difference, so a StartsWith test on the shorter value accepts both.
		/// </summary>
		internal const string trlRestoreDatabaseSourceDatabasesList =
			"RESTOREDATABASESOURCEDATABASESLIST";
		internal const string trlRestoreDatabaseSourceFileList =
			"RESTOREDATABASESOURCEFILELIST";
		internal const string trlRestoreDatabaseSourceFileListLS =
			"RESTOREDATABASESOURCEFILELISTLS";
		internal const string trlRestoreDatabaseSourceDeviceList =
			"RESTOREDATABASESOURCEDEVICELIST";

		internal const string trlNamepaces = "NAMESPACES";

		internal const string trlDBMailPropertiesName = "DBMAILPROPERTIES";
		internal const string trlDBMailProfiles = "DBMAILPROFILES";
		internal const string trlDBMailUsers = "DBMAILUSERS";
		internal const string trlDBMailAccountList = "DBMAILACCOUNTLIST";

		internal const string trlTraceEventsName = "TRACEVENTS";

		internal const string trlRestoreDatabaseSourceDatabaseInfo =
			"RESTOREDATABASESOURCEDATABASEINFO";
		internal const string trlRestoreDatabaseSourceDeviceInfo =
			"RESTOREDATABASESOURCEDEVICEINFO";
		internal const string trlRestoreDatabaseSourceFileInfo =
			"RESTOREDATABASESOURCEFILEINFO";
		internal const string trlRestoreDatabaseSourceFileInfoLS =
			"RESTOREDATABASESOURCEFILEINFOLS";

		internal const string trlRestoreDatabaseServerInfo = "RESTOREDATABASESERVERINFO";
		internal const string trlRestoreDatabaseDevicesList =
			"RESTOREDATABASEDEVICESLIST";

		internal const string trlDatabasesShowList = "DATABASESSHOW";

		internal const string trlRestoreDatabaseSourceFileDeviceInfoLS =
			"RESTOREDATABASESOURCEFILEDEVICEINFOLS";
		internal const string trlRestoreDatabaseLSLSOrXPRestoreInstallInfo =
			"RESTOREDATABASELSORXPRESTOREINSTALLINFO";

		internal const string trlRestoreDatabaseFilesSourceDatabaseList =
			"RESTOREDATABASEFILESSOURCEDATABASELIST";
		internal const string trlRestoreDatabaseFilesSourceDeviceList =
			"RESTOREDATABASEFILESSOURCEDEVICELIST";

		internal const string trlRestoreDatabaseFileGroupsListFileInfo =
			"RESTOREDATABASEFILEGROUPLISTFILEINFO";
		internal const string trlRestoreDatabaseFileGroupsListDatabaseInfo =
			"RESTOREDATABASEFILEGROUPSLISTDATABASEINFO";
		internal const string trlRestoreDatabaseFileGroupsListDeviceInfo =
			"RESTOREDATABASEFILEGROUPSLISTDEVICEINFO";
		internal const string trlRestoreDatabaseSourceFileDeviceInfo =
			"RESTOREDATABASESOURCEFILEDEVICEINFO";

		internal const string trlRestoreDatabaseDeviceInfo =
			"RESTOREDATABASEDEVICEINFO";

		internal const string trlRestoreDatabaseFileInfo =
			"RESTOREDATABASEFILEINFO";
		internal const string trlRestoreDatabaseAttachedFilesInfo =
			"RESTOREDATABASEATTACHEDFILESINFO";
		internal const string trlRestoreDatabaseActiveJobList =
			"RESTOREDATABASEACTIVEJOBLIST";
		internal const string trlRestoreDatabaseBackupMediaList =
			"RESTOREDATABASEBACKUPMEDIALIST";

		internal const string trlRestoreDatabaseSourceTranDatabaseInfo =
			"RESTOREDATABASESOURCETRANDATABASEINFO";

		internal const string trlRestoreDatabaseMarkTransactionsList =
			"RESTOREDATABASEMARKTRANSACTIONSLIST";

		internal const string trlBackupDatabaseFilesAndFileGroupsList =
			"BACKUPDATABASEFILESANDFILEGROUPSLIST";
		internal const string trlBackupDevicesTapeList =
			"BACKUPDEVICESTAPELIST";

		/// <summary>
		/// These are SQL Server's system database names in lower case. Ordinal .NET comparison is
		/// case-sensitive, so "Master" would not equal masterDb unless an ignore-case comparison is
		/// used.
		/// </summary>
		internal const string masterDb = "master";
		internal const string tempDb = "tempdb";
		internal const string modelDb = "model";
		internal const string msDb = "msdb";
		/// <summary>
		/// Capitalised, unlike the four names above. Under ordinal comparison only this exact
		/// casing matches.
		/// </summary>
		internal const string ResourceDb = "Resource";
		internal const string primaryFG = "PRIMARY";
		internal const string noColumnName = "No column name";
		/// <summary>
		/// Ends with an underscore, so appending an index such as 2 gives Column_2 with no added
		/// separator.
		/// </summary>
		internal const string AutoColumnNamePrefix = "Column_";
		internal const string ProcessorCount = "ProcessorCount";

		/// <summary>
		/// Names of extended stored procedures, kept in their lower-case xp_ form.
		/// </summary>
		internal const string xpRestoreDatabase = "xp_restore_database";
		internal const string xpSqlLiteSpeed = "xp_sqllitespeed_version";

		/// <summary>
		/// Upper-case, underscore-joined descriptors. An equality test against them matches only
		/// this exact text unless the caller picks an ignore-case comparison.
		/// </summary>
		internal const string NoPrivateKey = "NO_PRIVATE_KEY";
		internal const string EncryptedByMasterKey = "ENCRYPTED_BY_MASTER_KEY";
		internal const string EncryptedByPassword = "ENCRYPTED_BY_PASSWORD";
		internal const string EncryptedByServiceMasterKey = "ENCRYPTED_BY_SERVICE_MASTER_KEY";
		/// <summary>
		/// RSA_512, RSA_1024 and RSA_2048 are spelled as the RSA algorithm names accepted by
		/// T-SQL's CREATE ASYMMETRIC KEY ALGORITHM clause.
		/// </summary>
		internal const string RSA_512 = "RSA_512";
		internal const string RSA_1024 = "RSA_1024";
		internal const string RSA_2048 = "RSA_2048";
		/// <summary>
		/// These are five distinct four-letter upper-case codes, stored exactly as written. Because
		/// the values are distinct, all five can appear together as switch case labels.
		/// </summary>
		internal const string ESKS = "ESKS";
		internal const string ESKP = "ESKP";
		internal const string EPUC = "EPUC";
		internal const string EPUA = "EPUA";
		internal const string ESKM = "ESKM";

		internal const string SqlServerActionModuleName = "SqlServer";

		internal const string SubSystemTSQLName = "TSQL";
		internal const string SubSystemActiveScriptingName = "ActiveScripting";
		internal const string SubSystemCmdExecName = "CmdExec";
		internal const string SubSystemQueueReaderName = "QueueReader";
		internal const string SubSystemDistributionName = "Distribution";
		internal const string SubSystemLogReaderName = "LogReader";
		/// <summary>
		/// Snapshot is also the value of displayDbSnapshot, so the two constants produce the same
		/// interned string.
		/// </summary>
		internal const string SubSystemSnapshotName = "Snapshot";
		internal const string SubSystemMergeName = "Merge";
		internal const string SubSystemAnalysisQueryName = "ANALYSISQUERY";
		internal const string SubSystemAnalysisCommandName = "ANALYSISCOMMAND";
		internal const string SubSystemSSISName = "SSIS";
		internal const string SubSystemDtsName = "Dts";

		/// <summary>
		/// Script language names, with casing kept exactly as written.
		/// </summary>
		internal const string ActiveScriptLanguageVBScript = "VBScript";
		internal const string ActiveScriptLanguageJScript = "JScript";

		/// <summary>
		/// The display constants are fixed English text for showing to users, separate from
		/// whatever GetLocalizedName obtains through Global.GetStringForce. Most come in singular
		/// and plural pairs.
		/// </summary>
		internal const string displayFullTextSearch = "Full-Text Search";
		internal const string displaySQLMail = "SQL Mail";
		internal const string displayDBMail = "DB Mail";
		/// <summary>
		/// The group label is the short "Agent". displayAgent on the next line holds the full "SQL
		/// Server Agent".
		/// </summary>
		internal const string displayAgentGroup = "Agent";
		internal const string displayAgent = "SQL Server Agent";
		internal const string displayAlert = "Alert";
		internal const string displayAlerts = "Alerts";
		internal const string displayAssembly = "Assembly";
		internal const string displayAssemblies = "Assemblies";
		internal const string displayAsymmetricKey = "Asymmetric Key";
		internal const string displayAsymmetricKeys = "Asymmetric Keys";
		internal const string displayCertificate = "Certificate";
		internal const string displayCertificates = "Certificates";
		internal const string displayCredential = "Credential";
		internal const string displayCredentials = "Credentials";
		internal const string displayDatabase = "Database";
		internal const string displayDatabases = "Databases";
		internal const string displayDbRole = "DB Role";
		internal const string displayDbRoles = "DB Roles";
		internal const string displayDefault = "Default";
		internal const string displayDefaults = "Defaults";
		internal const string displayEncryptions = "Encryptions";
		internal const string displayExtendedSP = "Extended Stored Proc";
		internal const string displayExtendedSPs = "Extended Stored Procedures";
		internal const string displayEndpoint = "Endpoint";
		internal const string displayEndpoints = "Endpoints";
		internal const string displayFilegroup = "Filegroup";
		internal const string displayFilegroups = "Filegroups";
		internal const string displayFullTextCatalog = "Full-Text Catalog";
		internal const string displayFullTextCatalogs = "Full-Text Catalogs";
		internal const string displayJob = "Job";
		internal const string displayJobs = "Jobs";
		internal const string displayTrace = "Trace";
		internal const string displayTraces = "Traces";
		internal const string displayLogFile = "Log File";
		internal const string displayLogFiles = "Log Files";
		internal const string displayLogin = "Login";
		internal const string displayLogins = "Logins";
		internal const string displayMaintPlan = "Maintenance Plan";
		internal const string displayMaintPlans = "Maintenance Plans";
		internal const string displayOperator = "Operator";
		internal const string displayOperators = "Operators";
		internal const string displaySchema = "Schema";
		internal const string displaySchemas = "Schemas";
		internal const string displaySequence = "Sequence";
		internal const string displaySequences = "Sequences";
		internal const string displayServerRole = "Server Role";
		internal const string displayServerRoles = "Server Roles";
		internal const string displayMappedCredentials = "Mapped Credentials";
		internal const string displaySymmetricKey = "Symmetric Key";
		internal const string displaySymmetricKeys = "Symmetric Keys";
		internal const string displaySynonym = "Synonym";
		internal const string displaySynonyms = "Synonyms";
		internal const string displayTypes = "Types";
		internal const string displayRule = "Rule";
		internal const string displayRules = "Rules";
		internal const string displaySchedule = "Schedule";
		internal const string displaySchedules = "Schedules";
		internal const string displayStoredProc = "Stored Proc";
		internal const string displayStoredProcs = "Stored Procedures";
		internal const string displaySystemDatatype = "System Data Type";
		internal const string displaySystemDatatypes = "System Data Types";
		internal const string displayTable = "Table";
		internal const string displayTables = "Tables";
		internal const string displayTableTriggers = "Table Triggers";
		internal const string displayUDDT = "UDDT";
		internal const string displayUDDTs = "UDDTs";
		internal const string displayUDT = "UDT";
		internal const string displayUDTs = "UDTs";
		internal const string displayUDF = "UDF";
		internal const string displayUDFs = "UDFs";
		internal const string displayUser = "User";
		internal const string displayUsers = "Users";
		internal const string displayPartitionFunction = "Partition Function";
		internal const string displayPartitionFunctions = "Partition Functions";
		internal const string displayPartitionScheme = "Partition Scheme";
		internal const string displayPartitionSchemes = "Partition Schemes";
		internal const string displayView = "View";
		internal const string displayViews = "Views";
		internal const string displayViewTriggers = "View Triggers";
		internal const string displayXML = "XML";
		internal const string displayConstraint = "Constraint";
		internal const string displayForeignKey = "Foreign Key";
		internal const string displayServerTrigger = "Server Trigger";
		internal const string displayDatabaseTrigger = "Database Trigger";
		internal const string displayTrigger = "Trigger";
		internal const string displayIndex = "Index";
		internal const string displayIndexes = "Indexes";
		/// <summary>
		/// The shown text is just Statistics, without the Table that the constant name carries.
		/// </summary>
		internal const string displayTableStatistics = "Statistics";
		internal const string displaySessionBrowser = "Session Browser";
		internal const string displayProcesses = "Processes";
		internal const string displayLocks = "Locks";
		internal const string displayActivityMonitor = "Activity Monitor";
		internal const string displayCharts = "Charts";
		internal const string displaySqlServerLogs = "SQL Server Logs";
		internal const string displaySqlServerLog = "SQL Server Log";
		/// <summary>
		/// The Agent log labels read Error Logs and Error Log, while the SQL Server log labels
		/// above include the server name.
		/// </summary>
		internal const string displayAgentLogs = "Error Logs";
		internal const string displayAgentLog = "Error Log";
		internal const string displayTapeBackupsDevice = "Tape Backup Device";
		internal const string displayLinkedServers = "Linked Servers";
		internal const string displayLinkedServer = "Linked Server";
		internal const string displayProvider = "Provider";
		internal const string displayProviders = "Providers";
		internal const string displayServer = "Server";
		internal const string displayServers = "Servers";
		internal const string displayXMLSchemaCollection = "XML Schema Collection";
		internal const string displayXMLSchemaCollections = "XML Schema Collections";
		internal const string displayNamespaces = "Namespaces";
		internal const string displayServerObjects = "Server Objects";
		internal const string displayDTSPackages = "Data Transformation Services";
		internal const string displayProgrammability = "Programmability";
		internal const string displaySecurity = "Security";
		internal const string displayStorage = "Storage";
		internal const string displayServerTriggers = "Server Triggers";
		internal const string displayDatabaseTriggers = "Database Triggers";
		internal const string displayManagement = "Management";
		internal const string displayServerSecurity = "Server Security";
		internal const string displayResourceGovernor = "Resource Governor";
		internal const string displayResourceGovernorPool = "Resource Pool";
		internal const string displayResourceGovernorPools = "Resource Pools";
		internal const string displayWorkloads = "Workloads";
		internal const string displayFirewall = "Firewall";
		internal const string displayCMSGroups = "Central Management Server Connection Groups";
		internal const string displayCMSConnections = "Central Management Server Connections";
		/// <summary>
		/// Snapshot and Snapshots match other values in this class: displayDbSnapshot equals
		/// SubSystemSnapshotName. Likewise the availability Databases and Database labels below
		/// equal displayDatabases and displayDatabase.
		/// </summary>
		internal const string displayDbSnapshot = "Snapshot";
		internal const string displayDbSnapshots = "Snapshots";
		internal const string displayAlwaysOnMonitor = "AlwaysOn Monitor";
		internal const string displayAvailability = "Availability";
		internal const string displayAvailabilityGroups = "Groups";
		internal const string displayAvailabilityGroup = "Group";
		internal const string displayAvailabilityReplicas = "Replicas";
		internal const string displayAvailabilityReplica = "Replica";
		internal const string displayAvailabilityDatabases = "Databases";
		internal const string displayAvailabilityDatabase = "Database";

		internal const string displayColumn = "Column";
		internal const string displayColumns = "Columns";
		internal const string displayBoundColumns = "Bound Columns";
		internal const string displayCheckConstraints = "Check Constraints";
		internal const string displayConstraints = "Constraints";
		internal const string displayDatatypes = "Data Types";
		internal const string displayBoundTypes = "Bound Data Types";
		internal const string displayDepUsedBy = "Used By";
		internal const string displayDepUses = "Uses";
		internal const string displayExtProperties = "Extended Properties";
		internal const string displayFiles = "Files";
		internal const string displayPermissions = "Permissions";
		internal const string displayEvents = "Events";
		internal const string displayObjects = "Objects";
		/// <summary>
		/// The shown text is Securables, not Permissions. displayPermissions further down holds
		/// Permissions.
		/// </summary>
		internal const string displayObjPermissions = "Securables";
		internal const string displayOptions = "Options";
		internal const string displayParameters = "Parameters";
		internal const string displayPrivileges = "Privileges";
		internal const string displayProperties = "Properties";
		/// <summary>
		/// The shown text is Foreign Keys, the plural of displayForeignKey's Foreign Key, although
		/// the constant name says Relationships.
		/// </summary>
		internal const string displayRelationships = "Foreign Keys";
		internal const string displayReferencedBy = "Referenced By";
		internal const string displayRole = "Role";
		internal const string displayRoles = "Roles";
		internal const string displayRoleMembers = "Role Members";
		internal const string displayRoleMemberships = "Role Memberships";
		internal const string displaySchemasOwned = "Schemas Owned";
		internal const string displayScript = "Script";
		internal const string displayTriggers = "Triggers";
		internal const string displayPartitions = "Partitions";
		internal const string displayContents = "Contents";
		internal const string displayHistory = "History";
		internal const string displayUserMapping = "User Mapping";
		internal const string displayFederation = "Federation";
		internal const string displayFederations = "Federations";
		internal const string displaySteps = "Steps";

		/// <summary>
		/// A composite format string with placeholders 0 and 1. String.Format with arguments a and
		/// b gives "a b", and supplying fewer than two arguments throws FormatException.
		/// </summary>
		internal const string displayServerObjectFormat = "{0} {1}";
		/// <summary>
		/// Three placeholders: arguments a, b and c give "a b.c". Fewer than three arguments makes
		/// String.Format throw FormatException.
		/// </summary>
		internal const string displayDbObjectFormatNoOwner = "{0} {1}.{2}";
		/// <summary>
		/// Four placeholders: arguments a, b, c and d give "a b.c.d". Fewer than four arguments
		/// throws FormatException.
		/// </summary>
		internal const string displayDbObjectFormat = "{0} {1}.{2}.{3}";

		/// <summary>
		/// Has no placeholders, so String.Format returns it unchanged even when extra arguments are
		/// passed.
		/// </summary>
		internal const string displayCapacityMgrErrorMsg =
			"Unable to invoke the Capacity Manager. Please check that this functionality is installed.";
		internal const string displayKillProcess = "Kill Process";
		/// <summary>
		/// Each \r\n is a carriage return plus line feed, so the question is followed by one blank
		/// line and then the value for {0}. Formatting with "52, 61" puts "52, 61" on its own line
		/// after the blank line.
		/// </summary>
		internal const string displayConfirmKillProcess =
			"Are you sure you wish to kill the following process IDs?\r\n\r\n{0}";
		internal const string displayApplicationName = "Toad";
		internal const string displayOwner = "Owner";
		internal const string displayNoObjectDetailsToShow = "No object details to show";
		/// <summary>
		/// One placeholder: formatting with "system" gives "Information not available for system
		/// views."
		/// </summary>
		internal const string displayNoViewInfo = "Information not available for {0} views.";

        /// <summary>
        /// Builds the lookup key by prefixing the name with an underscore, so "Table" becomes
        /// "_Table". It passes that key, typeof(Strings) and the params array on to
        /// Global.GetStringForce. Called with no extra arguments, par is an empty array, not null.
        /// </summary>
        public static string GetLocalizedName(string name, params object[] par) {
			// C# concatenation treats a null string as empty, so a null name produces the key "_"
			// rather than throwing here. The result of GetStringForce is returned as is.
			return Global.GetStringForce(typeof(Strings),"_"+name,	par);
		}
	}
}
