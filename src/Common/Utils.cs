/*
 * Converts between TRL type names, object-type enums and localized labels, decodes permission,
 * status and packed date codes read from SQL Server catalogs, and gathers the connection, login
 * and schema lookups that the SQL Server features share. Most members are independent, stateless
 * mappings built on switch statements. The lookups go through TRL objects such as
 * LoginPropertiesTrl, UserListTrl and LoginListTrl. The registry helpers chain
 * GetKeysSSPlatformSorted, GetKeysSSClientSetupSorted and GetValueOrDefault to list one client
 * setup path per platform. BuildManualParameters pairs a catalog query chosen by server version
 * with parameter creation to describe a routine's parameters, and apart from constants _dbo is the
 * only static field, used as the fallback name by the default user and schema lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Quest.Toad.ActionManagement;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using RawPlatformPointer = Quest.Toad.SqlServer.Doe.Base.SSSqlPlatforms;
using Microsoft.Win32;
using Quest.Toad.SqlServer.Trl.AgentProperties;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.SqlServer.Trl.ServerProperties;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common.Attributes;
using Torritix.Common.Attributes;
using DevExpress.XtraBars;


namespace Quest.Toad.SqlServer.Common {
	/// <summary>
	/// This class defines some methods and constants used globally 
	/// within Toad.NET for SQL Server.
	/// </summary>
	public static class Utils {
		
		/// <summary>
		/// Integer codes for four permission states: grant, grant with the grant option, deny, and
		/// PERM_NOT_SET, which uses zero for no state.
		/// </summary>
		internal const int PERM_GRANT = 71;
		internal const int PERM_GRANT_WITH_GRANT = 87;
		internal const int PERM_DENY = 68;
		internal const int PERM_NOT_SET = 0;

		/// <summary>
		/// Major server version numbers, compared against Connection.Version.Major; VERSION7
		/// through VERSION2014 run from 7 to 12. For example, GetDefaultUserName takes the login
		/// lookup path only when Major &gt;= VERSION2005 (9), and BuildManualParameters makes the
		/// same split with the literal 9.
		/// </summary>
		internal const int VERSION7 = 7;
		public const int VERSION2000 = 8;
		public const int VERSION2005 = 9;
		public const int VERSION2008 = 10;
		public const int VERSION2012 = 11;
		public const int VERSION2014 = 12;

		// indexes for privilege records.
		internal const int GRANTEE_INDEX = 0;
		internal const int GRANTOR_INDEX = 1;
		internal const int PRIVILEGE_INDEX = 2;
		internal const int GRANT_INDEX = 3;
		internal const int WITH_GRANT_INDEX = 4;
		internal const int DENY_INDEX = 5;
		/// <summary>
		/// COLUMN_INDEX at 6 is the last slot, so a privilege record laid out by these indexes has
		/// seven fields, from the grantee at 0 to the column at 6.
		/// </summary>
		internal const int COLUMN_INDEX = 6;

		internal const int DEFAULTLANGUAGEID = 0;

		// sp stored procedure to get the list of parameters for stuff defined in syscomments
		internal const string BuildParametersString80 = @"select
		PROCEDURE_CATALOG 	= db_name(),
		PROCEDURE_SCHEMA 	= user_name(o.uid),
		PROCEDURE_NAME 		= convert(nvarchar(134),o.name +';'+ ltrim(str(c.number,5))),
		PARAMETER_NAME 		= c.name,
		ORDINAL_POSITION 	= convert(smallint, c.colid),
		PARAMETER_TYPE 		= convert(smallint, 1+c.isoutparam),
		PARAMETER_HASDEFAULT	= convert(tinyint, 0),
		PARAMETER_DEFAULT	= convert(nvarchar(255),null),
		IS_NULLABLE		= convert(bit,ColumnProperty(c.id,c.name,'AllowsNull')),
		DATA_TYPE		= d.oledb_data_type,
		CHARACTER_MAXIMUM_LENGTH= convert(int,
						case 
						when d.oledb_data_type = 129 /*DBTYPE_STR*/ 
							or d.oledb_data_type = 128 /*DBTYPE_BYTES*/
						then coalesce(d.column_size,c.length)
						when d.oledb_data_type = 130 /*DBTYPE_WSTR*/
						then coalesce(d.column_size,c.length/2)
						else null 
						end),
		CHARACTER_OCTET_LENGTH	= convert(int,
						case when d.oledb_data_type = 129 /*DBTYPE_STR*/ 
							or d.oledb_data_type = 128 /*DBTYPE_BYTES*/
						then coalesce(d.column_size,c.length)
						when d.oledb_data_type = 130 /*DBTYPE_WSTR*/
						then coalesce(d.column_size*2,c.length)
						else null 
						end),
		NUMERIC_PRECISION	= convert(smallint,
						case when d.oledb_data_type = 131 /*DBTYPE_NUMERIC*/ then c.prec
							when (d.fixed_prec_scale =1  or d.oledb_data_type =5 or d.oledb_data_type =4)
							then d.data_precision else null end),
		NUMERIC_SCALE		= convert(smallint, 
						case when d.oledb_data_type = 131 /*DBTYPE_NUMERIC*/ then c.scale else null end),
		DESCRIPTION		= convert(nvarchar(1),null),
		TYPE_NAME		= d.type_name,
		LOCAL_TYPE_NAME		= d.local_type_name
	
	from
		sysobjects o,
		syscolumns c,
		master.dbo.spt_provider_types d,
		systypes t
	where
		o.name = @procedure_name
	and 	(o.type in ('P', 'TF', 'IF') OR (len(c.name) > 0 and o.type = 'FN'))
	and	(@procedure_schema is null or @procedure_schema = user_name(o.uid))
	and	o.id = c.id
	and	((c.number = @group_number and o.type = 'P') 
			or (c.number = 0 and o.type = 'FN')
			or (c.number = 1 and o.type in ('TF', 'IF')))
	and	c.xtype = d.ss_dtype
	and	c.length = case when d.fixlen > 0 then d.fixlen else c.length end
	and	c.xusertype = t.xusertype
	and	(@parameter_name is null or @parameter_name = c.name)
	UNION ALL
	SELECT		   /* return value row*/
		PROCEDURE_CATALOG 	= db_name(),
		PROCEDURE_SCHEMA 	= user_name(o.uid),
		PROCEDURE_NAME 		= convert(nvarchar(134),o.name +';'+ ltrim(str(c.number,5))),
		PARAMETER_NAME 		= convert(sysname,'@RETURN_VALUE'),
		ORDINAL_POSITION 	= convert(smallint,0),
		PARAMETER_TYPE 		= convert(smallint, 4 /*DBPARAMTYPE_RETURNVALUE*/),
		PARAMETER_HASDEFAULT	= convert(tinyint, 0),
		PARAMETER_DEFAULT	= convert(nvarchar(255),null),
		IS_NULLABLE		= convert(bit,0),
		DATA_TYPE		= convert(smallint, 3 /*DBTYPE_I4*/),
		CHARACTER_MAXIMUM_LENGTH= convert(int,null),
		CHARACTER_OCTET_LENGTH	= convert(int,null),
		NUMERIC_PRECISION	= convert(smallint,10),
		NUMERIC_SCALE		= convert(smallint,null),
		DESCRIPTION		= convert(nvarchar(1),null),
		TYPE_NAME		= convert(sysname,N'int'),
		LOCAL_TYPE_NAME		= convert(sysname,N'int')
	from
		sysobjects o,
		syscomments c
	where
		o.name = @procedure_name
	and	o.id = c.id 
	and	c.number = @group_number
	and	c.colid = 1
	and	o.type = 'P'			/* Just Procedures */
	and 	(@procedure_schema is null or @procedure_schema = user_name(o.uid))
	and	(@parameter_name is null or @parameter_name = '@RETURN_VALUE')
	UNION ALL
	SELECT		   /* UDF return value row*/
		PROCEDURE_CATALOG 		 = db_name(),
		PROCEDURE_SCHEMA 		 = user_name(o.uid),
		PROCEDURE_NAME 			 = convert(nvarchar(134),o.name +';'+ ltrim(str(c.number,5))),
		PARAMETER_NAME 			 = convert(sysname,'@RETURN_VALUE'),
		ORDINAL_POSITION 		 = convert(smallint, 0),
		PARAMETER_TYPE 			 = convert(smallint, 4 /*DBPARAMTYPE_RETURNVALUE*/),
		PARAMETER_HASDEFAULT	 = convert(tinyint, 0),
		PARAMETER_DEFAULT		 = convert(nvarchar(255),null),
		IS_NULLABLE				 = convert(bit, c.isnullable),
		DATA_TYPE				 = d.oledb_data_type,
		CHARACTER_MAXIMUM_LENGTH = convert(int,
						case 
						when d.oledb_data_type = 129 /*DBTYPE_STR*/ 
							or d.oledb_data_type = 128 /*DBTYPE_BYTES*/
						then coalesce(d.column_size,c.length)
						when d.oledb_data_type = 130 /*DBTYPE_WSTR*/
						then coalesce(d.column_size,c.length/2)
						else null 
						end),
		CHARACTER_OCTET_LENGTH	 = convert(int,
						case when d.oledb_data_type = 129 /*DBTYPE_STR*/ 
							or d.oledb_data_type = 128 /*DBTYPE_BYTES*/
						then coalesce(d.column_size,c.length)
						when d.oledb_data_type = 130 /*DBTYPE_WSTR*/
						then coalesce(d.column_size*2,c.length)
						else null 
						end),
		NUMERIC_PRECISION		 = convert(smallint,
						case when d.oledb_data_type = 131 /*DBTYPE_NUMERIC*/ then c.prec
							when (d.fixed_prec_scale =1  or d.oledb_data_type =5 or d.oledb_data_type =4)
							then d.data_precision else null end),
		NUMERIC_SCALE			 = convert(smallint, 
						case when d.oledb_data_type = 131 /*DBTYPE_NUMERIC*/ then c.scale else null end),
		DESCRIPTION				 = convert(nvarchar(1),null),
		TYPE_NAME				 = d.type_name,
		LOCAL_TYPE_NAME			 = d.local_type_name
	FROM
		sysobjects o,
		syscolumns c,
		master.dbo.spt_provider_types d,
		systypes t
	WHERE
		o.name = @procedure_name
	and	o.id = c.id 
	and	c.number = 0
	and	c.colid = 0
	and	o.type = 'FN'			/* UDF scalar functions */
	and	c.xtype = d.ss_dtype
	and	c.length = case when d.fixlen > 0 then d.fixlen else c.length end
	and	c.xusertype = t.xusertype
	and 	(@procedure_schema is null or @procedure_schema = user_name(o.uid))
	and	(@parameter_name is null or @parameter_name = '@RETURN_VALUE')
	UNION ALL
	SELECT		   /* UDF table value row*/
		PROCEDURE_CATALOG 	= db_name(),
		PROCEDURE_SCHEMA 	= user_name(o.uid),
		PROCEDURE_NAME 		= convert(nvarchar(134),o.name +';'+ ltrim(str(c.number,5))),
		PARAMETER_NAME 		= convert(sysname,'@TABLE_RETURN_VALUE'),
		ORDINAL_POSITION 	= convert(smallint, 0),
		PARAMETER_TYPE 		= convert(smallint, 4 /*DBPARAMTYPE_RETURNVALUE*/),
		PARAMETER_HASDEFAULT	= convert(tinyint, 0),
		PARAMETER_DEFAULT	= convert(nvarchar(255),null),
		IS_NULLABLE		= convert(bit,0),
		DATA_TYPE		= convert(smallint, 0),				/*DBTYPE_EMPTY*/
		CHARACTER_MAXIMUM_LENGTH= convert(int,
						case 
						when d.oledb_data_type = 129 		/*DBTYPE_STR*/ 
							or d.oledb_data_type = 128	/*DBTYPE_BYTES*/
						then coalesce(d.column_size,c.length)
						when d.oledb_data_type = 130		/*DBTYPE_WSTR*/
						then coalesce(d.column_size,c.length/2)
						else null 
						end),
		CHARACTER_OCTET_LENGTH	= convert(int,
						case when d.oledb_data_type = 129	/*DBTYPE_STR*/ 
							or d.oledb_data_type = 128	/*DBTYPE_BYTES*/
						then coalesce(d.column_size,c.length)
						when d.oledb_data_type = 130		/*DBTYPE_WSTR*/
						then coalesce(d.column_size*2,c.length)
						else null 
						end),
		NUMERIC_PRECISION	= convert(smallint,
						case when d.oledb_data_type = 131 /*DBTYPE_NUMERIC*/ then c.prec
							when (d.fixed_prec_scale =1  or d.oledb_data_type =5 or d.oledb_data_type =4)
							then d.data_precision else null end),
		NUMERIC_SCALE		= convert(smallint, 
						case when d.oledb_data_type = 131 /*DBTYPE_NUMERIC*/ then c.scale else null end),
		DESCRIPTION		= convert(nvarchar(50), N'Result table returned by table valued function'),
		TYPE_NAME		= N'table',
		LOCAL_TYPE_NAME		= N'table'
	
	from
		sysobjects o,
		syscolumns c,
		master.dbo.spt_provider_types d
	where
		o.name = @procedure_name
	and	o.id = c.id 
	and	c.number = 0
	and	c.colid = 1
	and	o.type in ('TF', 'IF')			/* UDF table functions */
	and	c.xtype = d.ss_dtype
	and	c.length = case when d.fixlen > 0 then d.fixlen else c.length end
	and 	(@procedure_schema is null or @procedure_schema = user_name(o.uid))
	and	(@parameter_name is null or @parameter_name = '@TABLE_RETURN_VALUE')
	order by 2, 3, 5";


		internal const string BuildParametersString90_80Compatible = @"select
		PROCEDURE_CATALOG 	= db_name(),
		PROCEDURE_SCHEMA 	= user_name(o.uid),
		PROCEDURE_NAME 		= convert(nvarchar(134),o.name +''+ ltrim(str(c.number,5))),
		PARAMETER_NAME 		= c.name,
		ORDINAL_POSITION 	= convert(smallint, c.colid),
		
		PARAMETER_TYPE 		= convert(smallint, 1+c.isoutparam),
		PARAMETER_HASDEFAULT	= convert(tinyint, 0),
		PARAMETER_DEFAULT	= convert(nvarchar(255),null),
		IS_NULLABLE		= convert(bit,ColumnProperty(c.id,c.name,'AllowsNull')),
		DATA_TYPE		= null,
		
		CHARACTER_MAXIMUM_LENGTH= c.length,
		CHARACTER_OCTET_LENGTH	= c.length,
		NUMERIC_PRECISION	= c.prec,
		NUMERIC_SCALE		= c.scale, 
		DESCRIPTION		= convert(nvarchar(1),null),
		TYPE_NAME		= t.name,
		LOCAL_TYPE_NAME		= t.name
	
	from
		sysobjects o,
		syscolumns c,
		systypes t
	where
		o.name = @procedure_name
	and (o.type in ('P', 'TF', 'IF') OR (len(c.name) > 0 and o.type = 'FN'))
	and	(@procedure_schema is null or @procedure_schema = user_name(o.uid))
	and	o.id = c.id
	and	((c.number = @group_number and o.type = 'P') 
			or (c.number = 0 and o.type = 'FN')
			or (c.number = 1 and o.type in ('TF', 'IF')))
	and	c.xusertype = t.xusertype
	and	(@parameter_name is null or @parameter_name = c.name)
	UNION ALL
	SELECT		   /* return value row*/
		PROCEDURE_CATALOG 	= db_name(),
		PROCEDURE_SCHEMA 	= user_name(o.uid),
		PROCEDURE_NAME 		= convert(nvarchar(134),o.name +''+ ltrim(str(c.number,5))),
		PARAMETER_NAME 		= convert(sysname,'@RETURN_VALUE'),
		ORDINAL_POSITION 	= convert(smallint,0),
		
		PARAMETER_TYPE 		= convert(smallint, 4 /*DBPARAMTYPE_RETURNVALUE*/),
		PARAMETER_HASDEFAULT	= convert(tinyint, 0),
		PARAMETER_DEFAULT	= convert(nvarchar(255),null),
		IS_NULLABLE		= convert(bit,0),
		DATA_TYPE		= null, --convert(smallint, 3 /*DBTYPE_I4*/),
		
		CHARACTER_MAXIMUM_LENGTH= convert(int,null),
		CHARACTER_OCTET_LENGTH	= convert(int,null),
		NUMERIC_PRECISION	= convert(smallint,10),
		NUMERIC_SCALE		= convert(smallint,null),
		DESCRIPTION		= convert(nvarchar(1),null),
		TYPE_NAME		= convert(sysname,N'int'),
		LOCAL_TYPE_NAME		= convert(sysname,N'int')
	from
		sysobjects o,
		syscomments c
	where
		o.name = @procedure_name
	and	o.id = c.id 
	and	c.number = @group_number
	and	c.colid = 1
	and	o.type = 'P'			/* Just Procedures */
	and 	(@procedure_schema is null or @procedure_schema = user_name(o.uid))
	and	(@parameter_name is null or @parameter_name = '@RETURN_VALUE')
	UNION ALL
	SELECT		   /* UDF return value row*/
		PROCEDURE_CATALOG 		 = db_name(),
		PROCEDURE_SCHEMA 		 = user_name(o.uid),
		PROCEDURE_NAME 			 = convert(nvarchar(134),o.name +''+ ltrim(str(c.number,5))),
		PARAMETER_NAME 			 = convert(sysname,'@RETURN_VALUE'),
		ORDINAL_POSITION 		 = convert(smallint, 0),
		PARAMETER_TYPE 			 = convert(smallint, 4 /*DBPARAMTYPE_RETURNVALUE*/),
		PARAMETER_HASDEFAULT	 = convert(tinyint, 0),
		PARAMETER_DEFAULT		 = convert(nvarchar(255),null),
		IS_NULLABLE				 = convert(bit, c.isnullable),
		DATA_TYPE				 = null,
		CHARACTER_MAXIMUM_LENGTH = c.length,
		CHARACTER_OCTET_LENGTH	 = c.length,
		NUMERIC_PRECISION		 = c.prec,
		NUMERIC_SCALE			 = c.scale,
		DESCRIPTION				 = convert(nvarchar(1),null),
		TYPE_NAME				 = t.name,
		LOCAL_TYPE_NAME			 = t.name
	FROM
		sysobjects o,
		syscolumns c,
		systypes t
	WHERE
		o.name = @procedure_name
	and	o.id = c.id 
	and	c.number = 0
	and	c.colid = 0
	and	o.type = 'FN'			/* UDF scalar functions */
	and	c.xusertype = t.xusertype
	and 	(@procedure_schema is null or @procedure_schema = user_name(o.uid))
	and	(@parameter_name is null or @parameter_name = '@RETURN_VALUE')
	UNION ALL
	SELECT		   /* UDF table value row*/
		PROCEDURE_CATALOG 	= db_name(),
		PROCEDURE_SCHEMA 	= user_name(o.uid),
		PROCEDURE_NAME 		= convert(nvarchar(134),o.name +''+ ltrim(str(c.number,5))),
		PARAMETER_NAME 		= convert(sysname,'@TABLE_RETURN_VALUE'),
		ORDINAL_POSITION 	= convert(smallint, 0),
		PARAMETER_TYPE 		= convert(smallint, 4 /*DBPARAMTYPE_RETURNVALUE*/),
		PARAMETER_HASDEFAULT	= convert(tinyint, 0),
		PARAMETER_DEFAULT	= convert(nvarchar(255),null),
		IS_NULLABLE		= convert(bit,0),
		DATA_TYPE		= convert(smallint, 0),				/*DBTYPE_EMPTY*/
		CHARACTER_MAXIMUM_LENGTH= c.length,
		CHARACTER_OCTET_LENGTH	= c.length,
		NUMERIC_PRECISION	= c.prec,
		NUMERIC_SCALE		= c.scale ,
		DESCRIPTION		= convert(nvarchar(50), N'Result table returned by table valued function'),
		TYPE_NAME		= N'table',
		LOCAL_TYPE_NAME		= N'table'
	from
		sysobjects o,
		syscolumns c
	where
		o.name = @procedure_name
	and		o.id = c.id 
	and	c.number = 0
	and	c.colid = 1
	and	o.type in ('TF', 'IF')			/* UDF table functions */
	and 	(@procedure_schema is null or @procedure_schema = user_name(o.uid))
	and	(@parameter_name is null or @parameter_name = '@TABLE_RETURN_VALUE')
	order by 2, 3, 5";

		#region ConvertingFunctions

		/// <summary>
		/// The parser type alone cannot tell an application role from a database role, because both
		/// arrive as "ROLE". After the string mapping, the TRL instance is checked: only a RoleTrl
		/// whose AppRole flag is set is reclassified, and any other ITrl keeps the database-role
		/// result.
		/// </summary>
		internal static ToadObjectType TrlTypeNameToToadObjectType(ITrl itrl) {
			ToadObjectType result = TrlTypeNameToToadObjectType(itrl.Parser.Type);
			if (result == ToadObjectType.SqlServerDatabaseRole) {
				Quest.Toad.SqlServer.Trl.Roles.RoleTrl rTrl = itrl as Quest.Toad.SqlServer.Trl.Roles.RoleTrl;
				if (rTrl != null && rTrl.AppRole) {
					result = ToadObjectType.SqlServerApplicationRole;
				}
			}
			return result;
		}

		/// <summary>
		/// The match is exact and case-sensitive. A null or empty name counts as the server, as do
		/// "SERVER" and "SERVER-PROPERTIES", and any other name not listed throws BaseException
		/// with the name in the message. The mapping is many-to-one in places, for example three
		/// index names, two database names and three names that all yield ToadObjectType.SQL, so it
		/// cannot be inverted losslessly by ToadObjectTypeToTrlTypeName.
		/// </summary>
		internal static ToadObjectType TrlTypeNameToToadObjectType(string trlTypeName) {
			if (string.IsNullOrEmpty(trlTypeName) || trlTypeName == "SERVER" || trlTypeName == "SERVER-PROPERTIES") {
				return ToadObjectType.Server;
			}
			switch (trlTypeName) {
			case "TABLE-COLUMN":
				return ToadObjectType.SqlServerTableColumn;
			case "VIEW-COLUMN":
				return ToadObjectType.SqlServerViewColumn;
			case "TABLE":
				return ToadObjectType.Table;
			case "VIEW":
				return ToadObjectType.View;
			case "STOREDPROC":
				return ToadObjectType.StoredProc;
			case "EXSTOREDPROC":
				return ToadObjectType.SqlServerExtendedStoredProcedure;
			case "SCHEDULE":
				return ToadObjectType.SqlServerAXASchedule;
			case "UDF":
				return ToadObjectType.UDF;
			case "UDDT":
				return ToadObjectType.SqlServerUDDT;
			case "DEFAULT":
				return ToadObjectType.SqlServerDefault;
			case "RULE":
				return ToadObjectType.SqlServerRule;
			case "FILEGROUP":
				return ToadObjectType.SqlServerFilegroup;
			case "USER":
				return ToadObjectType.SqlServerUser;
			case "LOGIN":
				return ToadObjectType.SqlServerLogin;
			case "ROLE":
				return ToadObjectType.SqlServerDatabaseRole;
			case "SERVERROLE":
				return ToadObjectType.SqlServerRole;
			case "FULLTEXTCATALOG":
				return ToadObjectType.SqlServerFullTextCatalog;
			case "SQLSERVERERRORLOG":
				return ToadObjectType.SqlServerErrorLog;
			case "AGENTERRORLOG":
				return ToadObjectType.SqlServerAgentErrorLog;
			case "DATABASE":
			// Databases inside an availability group are treated as plain databases.
			case "AVAILABILITYDATABASE":
				return ToadObjectType.Database;
			case "ALERT":
				return ToadObjectType.SqlServerSQLAgentAlert;
			case "OPERATOR":
				return ToadObjectType.SqlServerSQLAgentOperator;
			case "JOB":
				return ToadObjectType.SqlServerSQLAgentJob;
			case "SYNONYM":
				return ToadObjectType.SqlServerSynonym;
			case "SCHEMA":
				return ToadObjectType.SqlServerSchema;
			case "TABLE-CONSTRAINT":
				return ToadObjectType.SqlServerTableConstraint;
			case "TABLE-RELATIONSHIP":
				return ToadObjectType.SqlServerTableForeignKey;
			case "TRIGGER":
				return ToadObjectType.SqlServerTableTrigger;
			case "TABLE-INDEX":
				return ToadObjectType.SqlServerTableIndex;
			case "VIEW-INDEX":
				// VIEW-INDEX and the bare INDEX name below both share the table-index type, so
				// callers cannot tell the three apart from the result.
				return ToadObjectType.SqlServerTableIndex;
			case "INDEX":
				return ToadObjectType.SqlServerTableIndex;
			case "TABLE-STATISTICS":
				return ToadObjectType.SqlServerTableStatistics;
			case "JOBCATEGORY":
				return ToadObjectType.SqlServerJobCategory;
			case "CREDENTIAL":
				return ToadObjectType.SqlServerCredential;
			case "ASYMMETRICKEY":
				return ToadObjectType.SqlServerAsymmetricKey;
			case "CERTIFICATE":
				return ToadObjectType.SqlServerCertificate;
			case "SYMMETRICKEY":
				return ToadObjectType.SqlServerSymmetricKey;
			case "ASSEMBLY":
				return ToadObjectType.SqlServerAssembly;
			case "MAINTPLAN":
				return ToadObjectType.SqlServerMaintenancePlan;
			case "SERVER-TRIGGER":
				return ToadObjectType.SqlServerServerTrigger;
			case "DATABASE-TRIGGER":
				return ToadObjectType.SqlServerDatabaseTrigger;
			case "SYSDATATYPE":
				return ToadObjectType.SqlServerSystemDataType;
			case "LINKEDSERVER":
				return ToadObjectType.SqlServerLinkedServer;
			case "PROVIDER":
				return ToadObjectType.SqlServerOLEDBProvider;
			case "XMLSCHEMACOLLECTION":
				return ToadObjectType.SqlServerXMLSchemaCollection;
			case "TRACE":
				return ToadObjectType.SqlServerTrace;
			case "PARTITIONFUNCTION":
				return ToadObjectType.SqlServerPartitionFunction;
			case "PARTITIONSCHEME":
				return ToadObjectType.SqlServerPartitionScheme;
			case "RESOURCEPOOL":
				return ToadObjectType.SqlServerResourcePool;
			case "WORKLOAD":
				return ToadObjectType.SqlServerWorkloadGroup;
			case "FIREWALL":
				return ToadObjectType.SqlServerIPFirewall;
			case "FIREWALL-RULE":
				return ToadObjectType.SqlServerIPFirewallRule;
			case "DBSNAPSHOT":
				return ToadObjectType.SqlServerDatabaseSnapshot;
			case "SEQUENCE":
				return ToadObjectType.SqlServer2012Sequence;
			case "ENDPOINT":
				return ToadObjectType.SqlServerEndpoint;
			case "SQL":
				return ToadObjectType.SQL;
			case "SERVICEBROKERSERVICES":
				return ToadObjectType.SqlServerSB2005Service;
			case "SERVICEBROKERQUEUES":
				return ToadObjectType.SqlServerSB2005Queue;
			case "SERVICEBROKERCONTRACTS":
				return ToadObjectType.SqlServerSB2005Contract;
			case "SERVICEBROKERMESSAGETYPE":
				return ToadObjectType.SqlServerSB2005MessageType;
			case "SERVICEBROKERROUTES":
				return ToadObjectType.SqlServerSB2005Route;
			case "SERVICEBROKERREMOTESERVUCEBINDINGS":
				return ToadObjectType.SqlServerSB2005RemoteServiceBinding;
			case "SERVICEBROKERPRIORITIES":
				return ToadObjectType.SqlServerServiceBrokerPriorities;
			case "SERVICEBROKERSERVEREVENTNOTIFICATIONS":
			// Server-level and database-level event notifications collapse into the same object
			// type.
			case "SERVICEBROKEREVENTNOTIFICATIONS":
				return ToadObjectType.SqlServerSB2005EventNotification;
			case "SERVICEBROKERENDPOINT":
				return ToadObjectType.SqlServerServiceBrokerEndpoint;
			case "AVAILABILITYGROUP":
				return ToadObjectType.SqlServerAvailabilityGroup;
			case "AVAILABILITYREPLICA":
				return ToadObjectType.SqlServerAvailabilityReplica;
			case "SERVICEBROKERCONVERSATIONS":
				return ToadObjectType.SqlServerServiceBrokerConversations;
			case "DATABASEFILEGROUPS":
				// DATABASEFILEGROUPS shares the filegroup type with FILEGROUP; the reverse mapping
				// gives back only "FILEGROUP".
				return ToadObjectType.SqlServerFilegroup;
			case "TEMP":
				// TEMP and VIRTUALLIST both resolve to the SQL type, like the "SQL" name itself.
				return ToadObjectType.SQL;
			case "FEDERATION":
				return ToadObjectType.SqlServerFederation;
			case "AGENT":
				return ToadObjectType.SqlServerAgent;
			case "VIRTUALLIST":
				return ToadObjectType.SQL;

			default:
				throw new Quest.Toad.Exceptions.BaseException(string.Format("Type \"{0}\" is not supported.", trlTypeName));
			}
		}

		/// <summary>
		/// Reverse of TrlTypeNameToToadObjectType for a subset of types only. Each many-to-one
		/// group comes back as a single name, for example SqlServerTableIndex always gives
		/// "TABLE-INDEX" even if it came from "VIEW-INDEX". Types without a case, including Server,
		/// linked servers, endpoints and the service broker types, fall through to null rather than
		/// throwing, so callers must check for null.
		/// </summary>
		internal static string ToadObjectTypeToTrlTypeName(ToadObjectType toadObjectType) {
			switch (toadObjectType) {
			case ToadObjectType.Table:
				return "TABLE";
			case ToadObjectType.View:
				return "VIEW";
			case ToadObjectType.StoredProc:
				return "STOREDPROC";
			case ToadObjectType.SqlServerExtendedStoredProcedure:
				return "EXSTOREDPROC";
			case ToadObjectType.SqlServerAXASchedule:
				return "SCHEDULE";
			case ToadObjectType.UDF:
				return "UDF";
			case ToadObjectType.SqlServerUDDT:
				return "UDDT";
			case ToadObjectType.SqlServerDefault:
				return "DEFAULT";
			case ToadObjectType.SqlServerRule:
				return "RULE";
			case ToadObjectType.SqlServerFilegroup:
				return "FILEGROUP";
			case ToadObjectType.SqlServerUser:
				return "USER";
			case ToadObjectType.SqlServerLogin:
				return "LOGIN";
			case ToadObjectType.SqlServerDatabaseRole:
				return "ROLE";
			case ToadObjectType.SqlServerRole:
				return "SERVERROLE";
			case ToadObjectType.SqlServerFullTextCatalog:
				return "FULLTEXTCATALOG";
			case ToadObjectType.SqlServerErrorLog:
				return "SQLSERVERERRORLOG";
			case ToadObjectType.SqlServerAgentErrorLog:
				return "AGENTERRORLOG";
			case ToadObjectType.Database:
				return "DATABASE";
			case ToadObjectType.SqlServerSQLAgentAlert:
				return "ALERT";
			case ToadObjectType.SqlServerSQLAgentOperator:
				return "OPERATOR";
			case ToadObjectType.SqlServerSQLAgentJob:
				return "JOB";
			case ToadObjectType.SqlServerSynonym:
				return "SYNONYM";
			case ToadObjectType.SqlServerSchema:
				return "SCHEMA";
			case ToadObjectType.SqlServerTableConstraint:
				return "TABLE-CONSTRAINT";
			case ToadObjectType.SqlServerTableForeignKey:
				return "TABLE-RELATIONSHIP";
			case ToadObjectType.SqlServerTableTrigger:
				return "TRIGGER";
			case ToadObjectType.SqlServerTableIndex:
				return "TABLE-INDEX";
			case ToadObjectType.SqlServerTableStatistics:
				return "TABLE-STATISTICS";
			case ToadObjectType.SqlServerJobCategory:
				return "JOBCATEGORY";
			case ToadObjectType.SqlServerCredential:
				return "CREDENTIAL";
			case ToadObjectType.SqlServerAsymmetricKey:
				return "ASYMMETRICKEY";
			case ToadObjectType.SqlServerCertificate:
				return "CERTIFICATE";
			case ToadObjectType.SqlServerSymmetricKey:
				return "SYMMETRICKEY";
			case ToadObjectType.SqlServerAssembly:
				return "ASSEMBLY";
			case ToadObjectType.SqlServerMaintenancePlan:
				return "MAINTPLAN";
			case ToadObjectType.SqlServerServerTrigger:
				return "SERVER-TRIGGER";
			case ToadObjectType.SqlServerDatabaseTrigger:
				return "DATABASE-TRIGGER";
			case ToadObjectType.SqlServerSystemDataType:
				return "SYSDATATYPE";
			case ToadObjectType.SqlServerTrace:
				return "TRACE";
			case ToadObjectType.SqlServerPartitionFunction:
				return "PARTITIONFUNCTION";
			case ToadObjectType.SqlServerPartitionScheme:
				return "PARTITIONSCHEME";
			case ToadObjectType.SqlServerIPFirewall:
				return "FIREWALL";
			case ToadObjectType.SqlServerAvailabilityGroup:
				return "AVAILABILITYGROUP";
			case ToadObjectType.SqlServerAvailabilityReplica:
				return "AVAILABILITYREPLICA";
			case ToadObjectType.SqlServerFederation:
				return "FEDERATION";
			}
			// Use ToadObjectTypeToDisplayName to get the display name
			return null;
		}

		/// <summary>
		/// Despite the parameter name, the input is a TRL type name string. It goes through
		/// TrlTypeNameToToadObjectType, so an unsupported name throws BaseException here too, and
		/// an empty name yields the server's globalized name.
		/// </summary>
		internal static string ToadObjectTypeToDisplayName(string toadObjectType) {
			ToadObjectType t = TrlTypeNameToToadObjectType(toadObjectType);
			return t.GlobalizedName();
		}

		/// <summary>
		/// Each dependency kind maps to a localized label looked up under the Utils resource scope;
		/// any value without a case, including future enum members, gets the localized "Unknown"
		/// label instead of an exception.
		/// </summary>
		internal static string GetObjDependencyName(ObjDependency obj) {
			switch (obj) {
			case ObjDependency.UDF:
				return Global.GetString(typeof(Utils), "UDF");
			case ObjDependency.View:
				return Global.GetString(typeof(Utils), "View");
			case ObjDependency.Table:
				return Global.GetString(typeof(Utils), "Table");
			case ObjDependency.StoredProc:
				return Global.GetString(typeof(Utils), "Stored Proc");
			case ObjDependency.Default:
				return Global.GetString(typeof(Utils), "Default");
			case ObjDependency.Rule:
				return Global.GetString(typeof(Utils), "Rule");
			case ObjDependency.Trigger:
				return Global.GetString(typeof(Utils), "Trigger");
			case ObjDependency.User:
				return Global.GetString(typeof(Utils), "User");
			case ObjDependency.Synonym:
				return Global.GetString(typeof(Utils), "Synonym");
			case ObjDependency.UDDT:
				return Global.GetString(typeof(Utils), "UDDT");
			case ObjDependency.XMLSchemaCollection:
				return Global.GetString(typeof(Utils), "XML Schema Collection");
			case ObjDependency.UDT:
				return Global.GetString(typeof(Utils), "UDT");
			case ObjDependency.Assembly:
				return Global.GetString(typeof(Utils), "Assembly");
			case ObjDependency.PartitionScheme:
				return Global.GetString(typeof(Utils), "Partition Scheme");
			case ObjDependency.PartitionFunction:
				return Global.GetString(typeof(Utils), "Partition Function");
			}
			return Global.GetString(typeof(Utils), "Unknown");
		}

		/// <summary>
		/// Formats "&lt;display name&gt; a.b.c". Parser.Schema is the value that
		/// GetDefaultOrFilteredSchemaName passes as a database name, and Extra[1] is the value
		/// BuildManualParameters uses as the routine schema. For example, a TABLE parser with
		/// Schema "Sales", Extra[1] "dbo" and object "Orders" gives the table display name followed
		/// by "Sales.dbo.Orders". Extra must hold at least two entries.
		/// </summary>
		internal static string GetDbObjectDescription(ITrlParser parser) {
			return Strings.GetLocalizedName("{0} {1}.{2}.{3}", ToadObjectTypeToDisplayName(parser.Type), parser.Schema, parser.Extra[1], parser.DatabaseObject);
		}

		/// <summary>
		/// Maps right-hand-side tab keys to localized captions. Both "CONSTRAINTS" and
		/// "UDTT-CONSTRAINTS" show as "Constraints", and an unknown key throws BaseException rather
		/// than returning a fallback.
		/// </summary>
		internal static string TrlRhsTabNameToDisplayName(string trlRhsTabName) {
			switch (trlRhsTabName) {
			case "COLUMNS":
				return Strings.GetLocalizedName("Columns");
			case "CHECKCONSTRAINTS":
				return Strings.GetLocalizedName("Check Constraints");
			case "UDTT-CONSTRAINTS":
				return Strings.GetLocalizedName("Constraints");
			case "DATATYPES":
				return Strings.GetLocalizedName("Data Types");
			case "DATABASEROLES":
				return Strings.GetLocalizedName("DB Roles");
			case "DEPUSEDBY":
				return Strings.GetLocalizedName("Used By");
			case "DEPUSES":
				return Strings.GetLocalizedName("Uses");
			case "EXTENDEDPROPERTIES":
				return Strings.GetLocalizedName("Extended Properties");
			case "FILEGROUPS":
				return Strings.GetLocalizedName("Filegroups");
			case "FILES":
				return Strings.GetLocalizedName("Files");
			case "GRANTS":
				return Strings.GetLocalizedName("Permissions");
			case "OBJECTS":
				return Strings.GetLocalizedName("Objects");
			case "OBJPERMISSIONS":
				return Strings.GetLocalizedName("Securables");
			case "PARAMS":
				return Strings.GetLocalizedName("Parameters");
			case "PRIVILEGES":
				return Strings.GetLocalizedName("Privileges");
			case "PROPERTIES":
				return Strings.GetLocalizedName("Properties");
			case "CONSTRAINTS":
				return Strings.GetLocalizedName("Constraints");
			case "RELATIONSHIPS":
				return Strings.GetLocalizedName("Foreign Keys");
			case "ROLES":
				return Strings.GetLocalizedName("Roles");
			case "SCRIPT":
				return Strings.GetLocalizedName("Script");
			case "SERVERROLES":
				return Strings.GetLocalizedName("Server Roles");
			case "TRIGGERS":
				return Strings.GetLocalizedName("Triggers");
			case "USERS":
				return Strings.GetLocalizedName("Users");
			case "PARTITIONS":
				return Strings.GetLocalizedName("Partitions");
			case "SQLSERVERLOGCONTENTS":
				return Strings.GetLocalizedName("Contents");
			default:
				throw new Quest.Toad.Exceptions.BaseException(string.Format("RHS Type \"{0}\" is not supported.", trlRhsTabName));
			}
		}

		/// <summary>
		/// Reads the current database with SELECT DB_NAME() and switches conn to dbName only when
		/// the two differ, comparing with case-sensitive string inequality. The reader is closed
		/// before ChangeSchema so the switch does not run while the query's result set is still
		/// open on the same connection. The out value holds the database in use before the call, so
		/// the caller can switch back. If the query returns no row, the out value stays null and
		/// the method returns false.
		/// </summary>
		internal static bool ChangeDefaultDb(IDbConnection conn, IConnection connection, string dbName, out string defaultDbName) {
			bool dbNameChanged = false;
			defaultDbName = null;
			using (IDataReader reader = connection.Query(conn, "SELECT DB_NAME()")) {
				if (reader.Read()) {
					defaultDbName = reader.GetString(0);
					if (defaultDbName != null && defaultDbName != dbName) {
						reader.Close();
						connection.ChangeSchema(conn, dbName);
						dbNameChanged = true;
					}
				}
			}
			return dbNameChanged;
		}

		/// <summary>
		/// Describes a routine's parameters by running a catalog query against the routine named by
		/// the TRL. The query is filtered on the object name and on Extra[1] as schema, with the
		/// group number fixed at 1. It builds one SqlParameter per returned row, in the query's
		/// sort order, with name, type, size text and direction filled in.
		/// </summary>
		internal static IDataParameter[] BuildManualParameters(ITrl trl, SqlConnection sqlConnection) {
			List<IDataParameter> list = new List<IDataParameter>();
			TrlParser parser = new TrlParser(trl);
			
			StringBuilder sb = new StringBuilder();
			// The script prefix declares the four variables the catalog query expects. Name and
			// schema are embedded as literals with single quotes doubled, so O'Brien becomes
			// 'O''Brien'. @parameter_name is declared but never set, so it stays NULL and the
			// "@parameter_name is null" filters keep every parameter.
			sb.AppendFormat(
						@"declare  @procedure_name		sysname
declare	@group_number		int
declare	@procedure_schema 	sysname
declare	@parameter_name		sysname

set @procedure_name = '{0}'
set @procedure_schema = '{1}'
set @group_number = 1
", (parser.DatabaseObject ?? string.Empty).Replace("'", "''"), (parser.Extra[1] ?? string.Empty).Replace("'", "''"));
			// Servers reporting major version 9 or later get the query that reads only sysobjects,
			// syscolumns and systypes. Older servers get the variant that also joins
			// master.dbo.spt_provider_types.
			if (trl.Connection.Version.Major >= 9) {
				sb.Append(BuildParametersString90_80Compatible);
			} else {
				sb.Append(BuildParametersString80);
			}
			using (IDataReader reader = trl.Connection.Query(sb.ToString())) {

				string name = null;
				string typename = null;
				int col_type = 0;
				string columnValue = string.Empty;

				// The per-row variables are reset at the top of each pass, so a NULL in one row
				// never inherits the previous row's type name, direction or size text.
				while (reader.Read()) {
					col_type = 0;
					typename = null;
					columnValue = string.Empty;
					// Column 3 is PARAMETER_NAME, which is also "@RETURN_VALUE" or
					// "@TABLE_RETURN_VALUE" for the return rows.
					name = reader.GetString(3);
					if (!reader.IsDBNull(15)) {
						// Column 15 is TYPE_NAME; if it is NULL, typename stays null when the
						// parameter is created.
						typename = reader.GetString(15);
					}
					if (!reader.IsDBNull(5)) {
						// Column 5 is PARAMETER_TYPE: 1 plus isoutparam for ordinary parameters
						// (so 1 or 2), and 4 for every return-value row.
						col_type = reader.GetInt16(5);
					}
					// Return-value rows are dropped only when the TRL's parser type equals the TRL
					// name that the connection's scheme resolves for StoredProc. Stored procedures
					// therefore get no ReturnValue parameter, while functions keep their
					// @RETURN_VALUE or @TABLE_RETURN_VALUE entry.
					if (col_type == 4 && parser.Type == ((Connection)trl.Connection).Scheme.ResolveTrlName(trl.Connection, ToadObjectType.StoredProc)) {
						continue;
					}
					// The precision/scale text is built incrementally. When column 10 is null, the
					// separators are appended to the empty columnValue set at the start of the row.
					if (!reader.IsDBNull(10)) {
						// Column 10 is CHARACTER_MAXIMUM_LENGTH. When present, the size text is
						// just that number, for example "50" for a 50-character parameter, and
						// precision and scale are not added.
						int precision = reader.GetInt32(10);
						columnValue = precision.ToString();
					} else {
						if (!reader.IsDBNull(12)) {
							// The invariant culture's list separator is ",", so a row with NULL
							// length, precision 10 and NULL scale (column 13) produces ",10,0". A
							// row where length, precision and scale are all NULL leaves the size
							// text empty.
							columnValue += CultureInfo.InvariantCulture.TextInfo.ListSeparator;
							columnValue += reader.GetInt16(12).ToString();

							columnValue += CultureInfo.InvariantCulture.TextInfo.ListSeparator;
							if (!reader.IsDBNull(13)) {
								columnValue += reader.GetByte(13).ToString();
							} else {
								columnValue += "0";
							}
						}
					}
					SqlParameter parameter = trl.Connection.CreateParameter(typename, columnValue) as SqlParameter;
					parameter.ParameterName = name;

					// PARAMETER_TYPE 2 maps to Output, 3 to InputOutput and 4 to ReturnValue. The
					// value 1 and the 0 left by a NULL column both fall to Input.
					switch (col_type) {
					case 2:
						parameter.Direction = ParameterDirection.Output;
						break;
					case 3:
						parameter.Direction = ParameterDirection.InputOutput;
						break;
					case 4:
						parameter.Direction = ParameterDirection.ReturnValue;
						break;
					default:
						parameter.Direction = ParameterDirection.Input;
						break;
					}
					list.Add(parameter);
				}
			}
			// The array order follows the query's ORDER BY on schema, routine name and ordinal
			// position.
			return list.ToArray();
		}

		/// <summary>
		/// Combines a packed yyyymmdd date integer and an hhmmss time integer. Only when both are
		/// zero does it return DateTime.MinValue directly. A zero date with a non-zero time still
		/// adds that time to MinValue, for example date 0 with time 143005 gives MinValue plus
		/// 14:30:05.
		/// </summary>
		internal static DateTime IntDateTimeToDateTime(int date, int time) {
			if (date == 0 && time == 0) {
				return DateTime.MinValue;
			}
			DateTime datePart = IntDateToDateTime(date);
			datePart = datePart.AddTicks(IntTimeToTimeSpan(time).Ticks);
			return datePart;
		}

		internal static DateTime IntDateToDateTime(int date) {
			if (date == 0) {
				return DateTime.MinValue;
			}
			// The integer is split by decimal digit positions: year is date / 10000, month is date
			// % 10000 / 100, and day is date % 100. A value whose month or day falls outside the
			// calendar makes the DateTime constructor throw ArgumentOutOfRangeException.
			return new DateTime(date / 10000, date % 10000 / 100, date % 100);
		}

		/// <summary>
		/// Decodes hhmmss by decimal digits: 143005 gives 14 hours, 30 minutes and 5 seconds. Zero
		/// returns an empty TimeSpan early.
		/// </summary>
		internal static TimeSpan IntTimeToTimeSpan(int time) {
			if (time == 0) {
				return new TimeSpan(0);
			}
			int days = 0;
			int hours = time / 10000;
			int minutes = time % 10000 / 100; ;
			int seconds = time % 100; ;
			// Hour counts of 24 or more roll over into days, so 263000 becomes 1 day, 2 hours and
			// 30 minutes.
			if (hours >= 24) {
				days = hours / 24;
				hours = hours % 24;
			}
			return new TimeSpan(days, hours, minutes, seconds);
		}

		/// <summary>
		/// Only Hours, Minutes and Seconds reach the DateTime, so whole days and fractions of a
		/// second are dropped: 1.02:30:15 formats as 02:30:15 in the current culture's long time
		/// pattern. A negative TimeSpan has negative components, and the DateTime constructor
		/// rejects them.
		/// </summary>
		internal static string TimeSpanToLongTime(TimeSpan timeOfDay) {
			DateTime dateTime = new DateTime(1, 1, 1, timeOfDay.Hours, timeOfDay.Minutes, timeOfDay.Seconds);
			return dateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern);
		}

		internal static TimeSpan MillisecondsToTimeSpan(int milliseconds) {
			// Integer division discards leftover milliseconds: 3725500 ms gives 1 hour (3725500 /
			// 3600000), 2 minutes (125500 / 60000) and 5 seconds (5500 / 1000), with the 500 ms
			// lost. Hour counts above 23 are normalized into days by TimeSpan.
			return new TimeSpan(milliseconds / 3600000, milliseconds % 3600000 / 60000, milliseconds % 60000 / 1000);
		}

		#endregion

		/// <summary>
		/// Sizes are applied only when DataTypeClass2 recognises the type name. An unrecognised
		/// name is returned unchanged, without length, precision or scale, so the caller always
		/// gets a displayable string.
		/// </summary>
		internal static string DatatypeToExtendedName(string datatype, int length, int precision, int scale) {
			DataTypeClass2 datatypeClass = new DataTypeClass2();
			datatypeClass.ChangeType(datatype);
			if (datatypeClass.RecognitionSuccess) {
				datatypeClass.SetSizes(length, precision, scale);
				return datatypeClass.DataTypeStrBrowsable;
			}
			return datatype;
		}

		/// <summary>
		/// Notify levels 0 to 3 map to the localized Never, success, failure and completion
		/// phrases; any other integer, including negatives, gives the localized "Unknown".
		/// </summary>
		internal static string GetNotifyLevelString(int notifyLevel) {
			string notifyLevelName = string.Empty;
			switch (notifyLevel) {
			case 0:
				notifyLevelName = Global.GetString(typeof(Utils), "Never");
				break;
			case 1:
				notifyLevelName = Global.GetString(typeof(Utils), "When a job succeeds");
				break;
			case 2:
				notifyLevelName = Global.GetString(typeof(Utils), "When the job fails");
				break;
			case 3:
				notifyLevelName = Global.GetString(typeof(Utils), "Whenever the job completes");
				break;
			default:
				notifyLevelName = Global.GetString(typeof(Utils), "Unknown");
				break;
			}
			return notifyLevelName;
		}

		/// <summary>
		/// Resolves the object type from the TRL, including the application-role refinement, so
		/// server-level codes are labelled as server permissions.
		/// </summary>
		internal static string GetPermissionName(string type, ITrl trl) {
			ToadObjectType toadObjectType = TrlTypeNameToToadObjectType(trl);
			return GetPermissionName(type, toadObjectType);
		}

		/// <summary>
		/// Accepts a permission code either in numeric form or as its letter abbreviation; both
		/// forms of a pair give the same label, for example "193" and "SL" both give "Select". For
		/// the Server type, CRDB, AUTH and CL first get their server-wide labels, so CRDB reads
		/// "Create Any Database" there and "Create Database" elsewhere. type must not be null,
		/// because the Equals calls dereference it. Codes matched by no branch give "Unknown
		/// Permission Name".
		/// </summary>
		internal static string GetPermissionName(string type, ToadObjectType toadObjectType) {
			if (toadObjectType == ToadObjectType.Server) {
				switch (type) {
				case "CRDB":
					return Global.GetString(typeof(Utils), "Create Any Database");
				case "AUTH":
					return Global.GetString(typeof(Utils), "Authenticate Server");
				case "CL":
					return Global.GetString(typeof(Utils), "Control Server");
				}
			}
			// The paired numeric and letter checks run before the switch, so the codes they handle
			// never reach the switch cases below.
			if (type.Equals("26") || type.Equals("RF")) {
				return Global.GetString(typeof(Utils), "References");
			} else if (type.Equals("178") || type.Equals("CRFN")) {
				return Global.GetString(typeof(Utils), "Create Function");
			} else if (type.Equals("193") || type.Equals("SL")) {
				return Global.GetString(typeof(Utils), "Select");
			} else if (type.Equals("195") || type.Equals("IN")) {
				return Global.GetString(typeof(Utils), "Insert");
			} else if (type.Equals("196") || type.Equals("DL")) {
				return Global.GetString(typeof(Utils), "Delete");
			} else if (type.Equals("197") || type.Equals("UP")) {
				return Global.GetString(typeof(Utils), "Update");
			} else if (type.Equals("198") || type.Equals("CRTB")) {
				return Global.GetString(typeof(Utils), "Create Table");
			} else if (type.Equals("203") || type.Equals("CRDB")) {
				return Global.GetString(typeof(Utils), "Create Database");
			} else if (type.Equals("207") || type.Equals("CRVW")) {
				return Global.GetString(typeof(Utils), "Create View");
			} else if (type.Equals("222") || type.Equals("CRPR")) {
				return Global.GetString(typeof(Utils), "Create Procedure");
			} else if (type.Equals("224") || type.Equals("EX")) {
				return Global.GetString(typeof(Utils), "Execute");
			} else if (type.Equals("228") || type.Equals("BADB")) {
				return Global.GetString(typeof(Utils), "Backup Database");
			} else if (type.Equals("233") || type.Equals("CRDF")) {
				return Global.GetString(typeof(Utils), "Create Default");
			} else if (type.Equals("235") || type.Equals("BALO")) {
				return Global.GetString(typeof(Utils), "Backup Log");
			} else if (type.Equals("236") || type.Equals("CRRU")) {
				return Global.GetString(typeof(Utils), "Create Rule");
			}
			switch (type) {
			case "AL":
				return Global.GetString(typeof(Utils), "Alter");
			case "ALAK":
				return Global.GetString(typeof(Utils), "Alter Any Asymmetric Key");
			case "ALAR":
				return Global.GetString(typeof(Utils), "Alter Any Application Role");
			case "ALAS":
				return Global.GetString(typeof(Utils), "Alter Any Assembly");
			case "ALCF":
				return Global.GetString(typeof(Utils), "Alter Any Certificate");
			case "ALDS":
				return Global.GetString(typeof(Utils), "Alter Any Dataspace");
			case "ALED":
				return Global.GetString(typeof(Utils), "Alter Any Database Event Notification");
			case "ALFT":
				return Global.GetString(typeof(Utils), "Alter Any Fulltext Catalog");
			case "ALMT":
				return Global.GetString(typeof(Utils), "Alter Any Message Type");
			case "ALRL":
				return Global.GetString(typeof(Utils), "Alter Any Role");
			case "ALRT":
				return Global.GetString(typeof(Utils), "Alter Any Route");
			case "ALSB":
				return Global.GetString(typeof(Utils), "Alter Any Remote Service Binding");
			case "ALSC":
				return Global.GetString(typeof(Utils), "Alter Any Contract");
			case "ALSK":
				return Global.GetString(typeof(Utils), "Alter Any Symmetric Key");
			case "ALSM":
				return Global.GetString(typeof(Utils), "Alter Any Schema");
			case "ALSV":
				return Global.GetString(typeof(Utils), "Alter Any Service");
			case "ALTG":
				return Global.GetString(typeof(Utils), "Alter Any Database DDL Trigger");
			case "ALUS":
				return Global.GetString(typeof(Utils), "Alter Any User");
			case "ALDA":
				return Global.GetString(typeof(Utils), "Alter Any Database Audit");
			case "AUTH":
				return Global.GetString(typeof(Utils), "Authenticate");
			case "CL":
				return Global.GetString(typeof(Utils), "Control");
			case "CO":
				return Global.GetString(typeof(Utils), "Connect");
			case "CORP":
				return Global.GetString(typeof(Utils), "Connect Replication");
			case "CP":
				return Global.GetString(typeof(Utils), "Checkpoint");
			case "CRAG":
				return Global.GetString(typeof(Utils), "Create Aggregate");
			case "CRAK":
				return Global.GetString(typeof(Utils), "Create Asymmetric Key");
			case "CRAS":
				return Global.GetString(typeof(Utils), "Create Assembly");
			case "CRCF":
				return Global.GetString(typeof(Utils), "Create Certificate");
			case "CRDB":
				return Global.GetString(typeof(Utils), "Create Database");
			case "CRED":
				return Global.GetString(typeof(Utils), "Create Database DDL Event Notification");
			case "CRFT":
				return Global.GetString(typeof(Utils), "Create Fulltext Catalog");
			case "CRMT":
				return Global.GetString(typeof(Utils), "Create Message Type");
			case "CRQU":
				return Global.GetString(typeof(Utils), "Create Queue");
			case "CRRL":
				return Global.GetString(typeof(Utils), "Create Role");
			case "CRRT":
				return Global.GetString(typeof(Utils), "Create Route");
			case "CRSB":
				return Global.GetString(typeof(Utils), "Create Remote Service Binding");
			case "CRSC":
				return Global.GetString(typeof(Utils), "Create Contract");
			case "CRSK":
				return Global.GetString(typeof(Utils), "Create Symmetric Key");
			case "CRSM":
				return Global.GetString(typeof(Utils), "Create Schema");
			case "CRSN":
				return Global.GetString(typeof(Utils), "Create Synonym");
			case "CRSV":
				return Global.GetString(typeof(Utils), "Create Service");
			case "CRTY":
				return Global.GetString(typeof(Utils), "Create Type");
			case "CRXS":
				return Global.GetString(typeof(Utils), "Create XML Schema Collection");
			case "IM":
				return Global.GetString(typeof(Utils), "Impersonate");
			case "RC":
				return Global.GetString(typeof(Utils), "Receive");
			case "SN":
				return Global.GetString(typeof(Utils), "Send");
			case "SPLN":
				return Global.GetString(typeof(Utils), "Showplan");
			case "SUQN":
				return Global.GetString(typeof(Utils), "Subscribe Query Notifications");
			case "TO":
				return Global.GetString(typeof(Utils), "Take Ownership");
			case "VW":
				return Global.GetString(typeof(Utils), "View Definition");
			case "VWCT":
				return Global.GetString(typeof(Utils), "View Change Tracking");
			case "VWDS":
				return Global.GetString(typeof(Utils), "View Database State");
			case "ADBO":
				return Global.GetString(typeof(Utils), "Administer Bulk Operations");
			case "ALAA":
				return Global.GetString(typeof(Utils), "Alter Any Server Audit");
			case "ALCD":
				return Global.GetString(typeof(Utils), "Alter Any Credential");
			case "ALCO":
				return Global.GetString(typeof(Utils), "Alter Any Connection");
			case "ALDB":
				return Global.GetString(typeof(Utils), "Alter Any Database");
			case "ALES":
				return Global.GetString(typeof(Utils), "Alter Any Event Notification");
			case "ALHE":
				return Global.GetString(typeof(Utils), "Alter Any Endpoint");
			case "ALLG":
				return Global.GetString(typeof(Utils), "Alter Any Login");
			case "ALLS":
				return Global.GetString(typeof(Utils), "Alter Any Linked Server");
			case "ALRS":
				return Global.GetString(typeof(Utils), "Alter Resources");
			case "ALSS":
				return Global.GetString(typeof(Utils), "Alter Server State");
			case "ALST":
				return Global.GetString(typeof(Utils), "Alter Settings");
			case "ALTR":
				return Global.GetString(typeof(Utils), "Alter Trace");
			case "ALAG":
				return Global.GetString(typeof(Utils), "Alter Any Availability Group");
			case "COSQ":
				return Global.GetString(typeof(Utils), "Connect Sql");
			case "CRDE":
				return Global.GetString(typeof(Utils), "Create DDL Event Notification");
			case "CRHE":
				return Global.GetString(typeof(Utils), "Create Endpoint");
			case "CRTE":
				return Global.GetString(typeof(Utils), "Create Trace Event Notification");
			case "CRAC":
				return Global.GetString(typeof(Utils), "Create Availability Group");
			case "SHDN":
				return Global.GetString(typeof(Utils), "Shutdown");
			case "VWAD":
				return Global.GetString(typeof(Utils), "View Any Definition");
			case "VWDB":
				return Global.GetString(typeof(Utils), "View Any Database");
			case "VWSS":
				return Global.GetString(typeof(Utils), "View Server State");
			case "XA":
				return Global.GetString(typeof(Utils), "External Access Assembly");
			case "XU":
				return Global.GetString(typeof(Utils), "Unsafe Assembly");
			}
			return Global.GetString(typeof(Utils), "Unknown Permission Name");
		}

		/// <summary>
		/// Exact-match test: true for "204", "205", "G" or "W". The with-grant codes "204" and "W"
		/// are a subset of these, so any state that passes GetWithGrantState also passes this one.
		/// </summary>
		internal static bool GetGrantState(string state) {
			return state.Equals("204") || state.Equals("205") || state.Equals("G") || state.Equals("W");
		}

		/// <summary>
		/// Column-level variant for a state string that may hold several codes. It uses Contains,
		/// so a grant code anywhere in the string counts, and it returns null rather than true when
		/// one is found. For example, "GD" gives null here and null from GetColumnsDenyState, while
		/// "D" gives false here.
		/// </summary>
		internal static bool? GetColumnsGrantState(string state) {
			if (state.Contains("204") || state.Contains("205") || state.Contains("G") || state.Contains("W")) {
				return null;
			}
			return false;
		}

		/// <summary>
		/// True only for "204" or "W", the codes that also carry the grant option.
		/// </summary>
		internal static bool GetWithGrantState(string state) {
			return state.Equals("204") || state.Equals("W");
		}

		/// <summary>
		/// Returns null when "204" or "W" appears anywhere in the combined state string, and false
		/// otherwise; it never returns true.
		/// </summary>
		internal static bool? GetColumnsWithGrantState(string state) {
			if (state.Contains("204") || state.Contains("W")) {
				return null;
			}
			return false;
		}

		/// <summary>
		/// True only for the exact deny codes "206" and "D".
		/// </summary>
		internal static bool GetDenyState(string state) {
			return state.Equals("206") || state.Equals("D");
		}

		/// <summary>
		/// Substring test like the other column variants. Because "D" alone is enough, any state
		/// string containing that letter yields null.
		/// </summary>
		internal static bool? GetColumnsDenyState(string state) {
			if (state.Contains("206") || state.Contains("D")) {
				return null;
			}
			return false;
		}

		/// <summary>
		/// Maps catalog object type codes to localized names, including the principal codes such as
		/// "P_A" and "P_R" and the column codes "T-C" and "V-C". The match is exact and
		/// case-sensitive, and any unmatched code gives "Unknown Object Type".
		/// </summary>
		internal static string GetObjectTypeLocalizedName(string type) {
			switch (type) {
			case "AF":
				return Global.GetString(typeof(Utils), "CLR Aggregate Function");
			case "ASK":
				return Global.GetString(typeof(Utils), "Asymmetric Key");
			case "ASM":
				return Global.GetString(typeof(Utils), "Assembly");
			case "CRT":
				return Global.GetString(typeof(Utils), "Certificate");
			case "D":
				return Global.GetString(typeof(Utils), "Default");
			case "DB":
				return Global.GetString(typeof(Utils), "Database");
			case "FN":
				return Global.GetString(typeof(Utils), "Scalar Function");
			case "FS":
				return Global.GetString(typeof(Utils), "CLR Scalar Function");
			case "FT":
				return Global.GetString(typeof(Utils), "CLR Table-valued Function");
			case "FTC":
				return Global.GetString(typeof(Utils), "Full-Text Catalog");
			case "IF":
				return Global.GetString(typeof(Utils), "Inlined Table-valued Function");
			case "IT":
				return Global.GetString(typeof(Utils), "Internal Table");
			case "P":
				return Global.GetString(typeof(Utils), "Stored Procedure");
			case "P_A":
				return Global.GetString(typeof(Utils), "Application Role");
			case "P_R":
				return Global.GetString(typeof(Utils), "Database Role");
			case "P_S":
				return Global.GetString(typeof(Utils), "DB User");
			case "P_U":
				return Global.GetString(typeof(Utils), "Windows User");
			case "PC":
				return Global.GetString(typeof(Utils), "CLR Stored Procedure");
			case "R":
				return Global.GetString(typeof(Utils), "Rule");
			case "RF":
				return Global.GetString(typeof(Utils), "Replication Filter Procedure");
			case "S":
				return Global.GetString(typeof(Utils), "System Table");
			case "SCM":
				return Global.GetString(typeof(Utils), "Schema");
			case "SN":
				return Global.GetString(typeof(Utils), "Synonym");
			case "SQ":
				return Global.GetString(typeof(Utils), "Service Queue");
			case "SYK":
				return Global.GetString(typeof(Utils), "Symmetric Key");
			case "TA":
				return Global.GetString(typeof(Utils), "CLR Trigger");
			case "TF":
				return Global.GetString(typeof(Utils), "Table-valued Function");
			case "TR":
				return Global.GetString(typeof(Utils), "Trigger");
			case "TYP":
				return Global.GetString(typeof(Utils), "User-defined Data Type");
			case "U":
				return Global.GetString(typeof(Utils), "Table");
			case "V":
				return Global.GetString(typeof(Utils), "View");
			case "X":
				return Global.GetString(typeof(Utils), "Extended Stored Procedure");
			case "XML":
				return Global.GetString(typeof(Utils), "XML Schema Collection");
			case "LG":
				return Global.GetString(typeof(Utils), "Login");
			case "E":
				return Global.GetString(typeof(Utils), "Endpoint");
			case "SR":
				return Global.GetString(typeof(Utils), "Server");
			case "SRole":
				return Global.GetString(typeof(Utils), "Server Role");
			case "T-C":
				return Global.GetString(typeof(Utils), "Table Column");
			case "V-C":
				return Global.GetString(typeof(Utils), "View Column");
			}
			return Global.GetString(typeof(Utils), "Unknown Object Type");
		}

		/// <summary>
		/// File type codes 0, 1, 2 and 4 have labels. The value 3 and every other value fall
		/// through to "Unknown file type".
		/// </summary>
		internal static string GetFileTypeDescription(int type) {
			switch (type) {
			case 0:
				return Global.GetString(typeof(Utils), "Data");
			case 1:
				return Global.GetString(typeof(Utils), "Log");
			case 2:
				return Global.GetString(typeof(Utils), "Filestream");
			case 4:
				return Global.GetString(typeof(Utils), "Full-text");
			}
			return Global.GetString(typeof(Utils), "Unknown file type");
		}

		/// <summary>
		/// True only for the five codes AF, FS, FT, PC and TA, the same codes that
		/// GetObjectTypeLocalizedName labels as CLR objects. Other codes, and null, give false.
		/// </summary>
		public static bool CheckIfCLRType(string objectTypeName) {
			switch (objectTypeName) {
			case "AF" :
            case "FS" :
            case "FT" :
            case "PC" :
            case "TA" :
				return true;
			}
			return false;
		}

		/// <summary>
		/// Pairs each location with the flag at the same position in iebIsUpdateNeed. Locations
		/// with no flag, or every location when the flag sequence is null, count as not needing an
		/// immediate update. Locations marked false are invalidated first, then the DBList alert is
		/// sent for the object list TRL, and then locations marked true are invalidated with the
		/// immediate argument set. With locations [A, B, C] and flags [true], B and C are
		/// invalidated before the alert and A after it.
		/// </summary>
		public static void Refresh_ObjectListTrl(object oSender, ITrl itrlObectList,
									          System.Collections.Generic.IEnumerable<string> iesLocationsToInvalidate, 
									          System.Collections.Generic.IEnumerable<bool> iebIsUpdateNeed) {
			if (iebIsUpdateNeed == null) {
				iebIsUpdateNeed = Enumerable.Empty<bool>();
			}

			// The result is a lazy query that is enumerated twice below, once per pass. Both input
			// sequences are therefore read again on each pass, and each location scans the whole
			// flag sequence. A null location sequence makes SelectMany throw
			// ArgumentNullException.
			var vTrlLocationsToInvalidate = iesLocationsToInvalidate.SelectMany((sLocationPar, nIndPar) => {
				var vCurLocationsImmediateUpdated = iebIsUpdateNeed.Select((bIsUpdateNeedPar, nIndexPar) => {
					return new { Location = sLocationPar, IsUpdateNeed = bIsUpdateNeedPar, Index = nIndexPar };
				}).Where(vIsUpdateNeedPar => {
					return vIsUpdateNeedPar.Index == nIndPar;
				}).ToArray();
				// Each index appears at most once in the flag sequence, so this holds zero or one
				// entry. When it is empty, a default entry with IsUpdateNeed false keeps the
				// location from being dropped.
				if (vCurLocationsImmediateUpdated.Length > 0) {
					return vCurLocationsImmediateUpdated;
				} else {
					return new[] { new { Location = sLocationPar, IsUpdateNeed = false, Index = nIndPar } };
				}
			});

			//First non-immediate update required trls locations then
			foreach (string sCurLocationNonImmediateUpdated in vTrlLocationsToInvalidate
																.Where(vLocation => {
																	return !vLocation.IsUpdateNeed;
																 })
																.Select(vLocation => {
																	return vLocation.Location;
																})) {
				Quest.Toad.Cache.LiveCache.InvalidateCache(sCurLocationNonImmediateUpdated, false);
			}
			// The alert is placed between the two invalidation passes, so listeners see the
			// deferred locations already invalidated and the immediate ones not yet refreshed.
			Notification.NotificationManager.DBObjectAlert(oSender, itrlObectList, Notification.ObjectActivity.DBList, null);
			//Second immediate update required trls locations then
			foreach (string sCurImmediateUpdatedLocation in vTrlLocationsToInvalidate
																.Where(vLocation => {
																	return vLocation.IsUpdateNeed;
																 })
																.Select(vLocation => {
																	return vLocation.Location;
																})) {
				Quest.Toad.Cache.LiveCache.InvalidateCache(sCurImmediateUpdatedLocation, true);
			}

		}


		/// <summary>
		/// Reads the version of the assembly that contains this class, not the version of the
		/// calling assembly.
		/// </summary>
		public static Version GetAssemblyVersion_ToadSqlServer() {
			return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
		}

		/// <summary>
		/// True only when the connection is a SqlServerConnection whose Type equals "SqlAzure"
		/// exactly. Any other IConnection implementation, or a null reference, returns false
		/// because the as cast yields null.
		/// </summary>
		public static bool IsAzure(this IConnection iconnection) {
			var sqlIConnection = iconnection as SqlServerConnection;
			if (sqlIConnection != null) {
				return sqlIConnection.Type == "SqlAzure";
			}
			return false;
		}

		/// <summary>
		/// Same cast pattern as IsAzure: only a SqlServerConnection reporting
		/// EnumEngineEdition.Express returns true, and anything else returns false.
		/// </summary>
		public static bool IsSqlExpress(IConnection iconnection) {
			var sqlIConnection = iconnection as SqlServerConnection;
			if (sqlIConnection != null) {
				return sqlIConnection.EngineEdition == EnumEngineEdition.Express;
			}
			return false;
		}

		/// <summary>
		/// Builds a DatabaseVersion from the version attribute attached to the platform enum value
		/// by GetDbVersionAttr.
		/// </summary>
		public static DatabaseVersion MinDatabaseVersion(this RawPlatformPointer.EnumSSSqlPlatforms enumSSSqlPlatforms) {
			return new DatabaseVersion(enumSSSqlPlatforms.GetDbVersionAttr());
		}

		#region SortedFoundInstances

		/// <summary>
		/// For each non-Azure platform, reads the path value under its client setup key and keeps
		/// only non-empty results. A platform whose key or value is missing is silently left out.
		/// The SortedDictionary orders entries by the enum's underlying value, so callers enumerate
		/// platforms from lowest to highest.
		/// </summary>
		public static IDictionary<RawPlatformPointer.EnumSSSqlPlatforms, string> GetPathsSSClientSetup_PathSorted() {
			SortedDictionary<RawPlatformPointer.EnumSSSqlPlatforms, string> dictPathsSSClientSetup_PathSorted = new SortedDictionary<RawPlatformPointer.EnumSSSqlPlatforms, string>();

			string curPathCurrentVersion;
			foreach (KeyValuePair<RawPlatformPointer.EnumSSSqlPlatforms, string> kvpSSClientSetupCurSortedKeys in GetKeysSSClientSetupSorted()) {
				// The registry value comes back as object and is cast to string; a missing key or
				// value yields the null default, which the empty check below filters out.
				curPathCurrentVersion = (string)GetValueOrDefault(Key: kvpSSClientSetupCurSortedKeys.Value,
																 ValueName: ConstStrings.RegValue_Path,
																 defValue: null);
				if (!string.IsNullOrEmpty(curPathCurrentVersion)) {
					dictPathsSSClientSetup_PathSorted.Add(kvpSSClientSetupCurSortedKeys.Key, curPathCurrentVersion);
				}
			}
			return dictPathsSSClientSetup_PathSorted;
		}

		/// <summary>
		/// Appends the client setup subkey constant to each platform key from
		/// GetKeysSSPlatformSorted, keeping the same sorted platform keys.
		/// </summary>
		private static IDictionary<RawPlatformPointer.EnumSSSqlPlatforms, string> GetKeysSSClientSetupSorted() {
			SortedDictionary<RawPlatformPointer.EnumSSSqlPlatforms, string> dictSortedKeysSSClientSetup = new SortedDictionary<RawPlatformPointer.EnumSSSqlPlatforms, string>();

			foreach (KeyValuePair<RawPlatformPointer.EnumSSSqlPlatforms, string> kvpSSPlatformCurSortedKeys in GetKeysSSPlatformSorted()) {
				dictSortedKeysSSClientSetup.Add(kvpSSPlatformCurSortedKeys.Key, CombineSubkes(kvpSSPlatformCurSortedKeys.Value,
																							   ConstStrings.RegSubkeyLM_ClientSetup));
			}
			
			return dictSortedKeysSSClientSetup;
		}

		/// <summary>
		/// The loop ORs every defined enum value into one combined flag value, so
		/// GetRegistrySubkeysSorted receives every platform in a single call. The result is then
		/// filtered and re-keyed into a SortedDictionary of the concrete enum type, with each
		/// subkey prefixed by the SQL Server root key constant.
		/// </summary>
		private static IDictionary<RawPlatformPointer.EnumSSSqlPlatforms, string> GetKeysSSPlatformSorted() {
			RawPlatformPointer.EnumSSSqlPlatforms AllPlatformsCombinedEnum = RawPlatformPointer.EnumSSSqlPlatforms.None;
			foreach (RawPlatformPointer.EnumSSSqlPlatforms curEnumPointer in Enum.GetValues(typeof(RawPlatformPointer.EnumSSSqlPlatforms))) {
				AllPlatformsCombinedEnum |= curEnumPointer;
			}
			IDictionary<Enum, string> dictUnsortedKeysSSPlatformServer = AllPlatformsCombinedEnum.GetRegistrySubkeysSorted();
			SortedDictionary<RawPlatformPointer.EnumSSSqlPlatforms, string> dictSortedKeysSSPlatformServer = new SortedDictionary<RawPlatformPointer.EnumSSSqlPlatforms, string>();
			foreach (KeyValuePair<Enum, string> kvpCurPlaformPointerSubkey in dictUnsortedKeysSSPlatformServer) {
				// The cast back from Enum assumes every key returned by GetRegistrySubkeysSorted
				// is an EnumSSSqlPlatforms value.
				RawPlatformPointer.EnumSSSqlPlatforms curPlaformPointer = (RawPlatformPointer.EnumSSSqlPlatforms)kvpCurPlaformPointerSubkey.Key;
				if (curPlaformPointer != RawPlatformPointer.EnumSSSqlPlatforms.None) {//Wrapped matter NULL value
					if (!new Doe.Base.SSSqlPlatforms(curPlaformPointer).IsAzure) { //Remove azure platforms from possible registry wrappers
						dictSortedKeysSSPlatformServer.Add(curPlaformPointer, CombineSubkes(ConstStrings.RegKeyLM_SSRoot,
																							kvpCurPlaformPointerSubkey.Value));
					}
				}
			}
			return dictSortedKeysSSPlatformServer;
		}
		#endregion SortedFoundInstances


		#region SqlInventoryRegistryUtils

		/// <summary>
		/// Splits Key into hive name and subkey path, opens the subkey read-only and returns the
		/// named value, or defValue when the subkey or value is missing. The opened key is closed
		/// in finally even if GetValue throws. An unknown hive name throws ApplicationException
		/// from ConvertStringToRegistryKey, and a Key with no backslash makes Substring throw.
		/// </summary>
		private static object GetValueOrDefault(string Key, string ValueName, object defValue) {
			object Result = defValue;
			RegistryKey ChosenKey = ConvertStringToRegistryKey(baseKey(Key)).OpenSubKey(subKey(Key));

			if (ChosenKey != null) {
				try {
					Result = ChosenKey.GetValue(ValueName, defValue);
				} finally {
					ChosenKey.Close();
				}
			}
			return Result;
		}

		/// <summary>
		/// Joins the parts with ConstStrings.SqlDelimiter_Backslash between them and never before
		/// the first or after the last, so ("A", "B", "C") gives A, delimiter, B, delimiter, C. No
		/// parts gives an empty string.
		/// </summary>
		private static string CombineSubkes(params string[] paths) {
			StringBuilder sbPath = new StringBuilder(256);
			for (int i = 0; i < paths.Length; i++) {
				if (i > 0) {
					sbPath.Append(ConstStrings.SqlDelimiter_Backslash);
				}
				sbPath.Append(paths[i]);
			}
			return sbPath.ToString();
		}

		/// <summary>
		/// Hive names are compared after ToUpperInvariant, so "hkey_local_machine" matches as well.
		/// Only the six full HKEY_ names are accepted, and abbreviations such as HKLM throw.
		/// </summary>
		private static RegistryKey ConvertStringToRegistryKey(string BaseKey) {
			RegistryKey regbasekey;
			switch (BaseKey.ToUpperInvariant()) {
			case "HKEY_CLASSES_ROOT":
				regbasekey = Microsoft.Win32.Registry.ClassesRoot;
				break;
			case "HKEY_CURRENT_CONFIG":
				regbasekey = Microsoft.Win32.Registry.CurrentConfig;
				break;
			case "HKEY_CURRENT_USER":
				regbasekey = Microsoft.Win32.Registry.CurrentUser;
				break;
			case "HKEY_LOCAL_MACHINE":
				regbasekey = Registry.LocalMachine;
				break;
			case "HKEY_PERFORMANCE_DATA":
				regbasekey = Registry.PerformanceData;
				break;
			case "HKEY_USERS":
				regbasekey = Registry.Users;
				break;
			default:
				throw new ApplicationException("Wrong base registry key.");
			}
			return regbasekey;
		}


		/// <summary>
		/// Takes the text before the first backslash: "HKEY_LOCAL_MACHINE\A\B" gives
		/// "HKEY_LOCAL_MACHINE".
		/// </summary>
		private static string baseKey(string Key) {
			return Key.Trim().Substring(0, Key.IndexOf("\\"));
		}


		private static string subKey(string Key) {
			// Skips the hive name and the backslash after it: "HKEY_LOCAL_MACHINE\A\B" gives
			// "A\B".
			string bsk = Key.Trim().Substring(0, Key.IndexOf("\\"));
			return Key.Trim().Substring(bsk.Length + 1);
		}

		#endregion SqlInventoryRegistryUtils

		/// <summary>
		/// Returns the database status, given status and standby inputs
		/// </summary>
		/// <param name="status">
		/// the status value obtained from the database from sys.databases
		/// </param>
		/// <param name="inStandby">
		/// returns info for the database if in standby. Look at
		/// HostConfiguraiton IsInStandbyID query for more info.
		/// </param>
		/// <returns>
		/// If inStandby is true, "Standby". Otherwise, 
		/// when status = "ONLINE",    DatabaseStatus mode "Normal"
		/// when status = "OFFLINE",   DatabaseStatus mode "Offline"
		/// when status = "RESTORING", DatabaseStatus mode "Restoring"
		/// when status = "RECOVERING",DatabaseStatus mode "Recovering"
		/// when status = "SUSPECT",  DatabaseStatus mode "Suspect"
		/// when status = "EMERGENCY", DatabaseStatus mode "EmergencyMode"
		/// when status = "COPYING",	DatabaseStatus mode "Copying"
		/// </returns>
		public static DatabaseStatus GetStatus(string status, bool inStandBy) {
			// The standby flag takes priority over any status text, and the status match is exact
			// and case-sensitive. A null or unlisted status, such as a lowercase "online", gives
			// Inaccessible.
			if (inStandBy) {
				return DatabaseStatus.Standby;
			}
			switch (status) {
			case "ONLINE":
				return DatabaseStatus.Normal;
			case "OFFLINE":
				return DatabaseStatus.Offline;
			case "RESTORING":
				return DatabaseStatus.Restoring;
			case "RECOVERING":
				return DatabaseStatus.Recovering;
			case "SUSPECT":
				return DatabaseStatus.Suspect;
			case "EMERGENCY":
				return DatabaseStatus.EmergencyMode;
			case "COPYING":
				return DatabaseStatus.Copying;
			default:
				return DatabaseStatus.Inaccessible;
			}
		}

		/// <summary>
		/// Also covers AutoClosed, RecoveryPending and Shutdown, which GetStatus never produces, so
		/// those values must come from other sources. Unlisted values show as "Inaccessible".
		/// </summary>
		public static string StatusToString(DatabaseStatus status) {
			switch (status) {
			case DatabaseStatus.Offline:
				return Global.GetString(typeof(Utils), "Offline");
			case DatabaseStatus.AutoClosed:
				return Global.GetString(typeof(Utils), "Auto-closed");
			case DatabaseStatus.EmergencyMode:
				return Global.GetString(typeof(Utils), "Emergency mode initiated");
			case DatabaseStatus.Normal:
				return Global.GetString(typeof(Utils), "Normal");
			case DatabaseStatus.Recovering:
				return Global.GetString(typeof(Utils), "Recovering");
			case DatabaseStatus.RecoveryPending:
				return Global.GetString(typeof(Utils), "Recovery Pending");
			case DatabaseStatus.Restoring:
				return Global.GetString(typeof(Utils), "Restoring");
			case DatabaseStatus.Shutdown:
				return Global.GetString(typeof(Utils), "Shutdown");
			case DatabaseStatus.Standby:
				return Global.GetString(typeof(Utils), "On Standby");
			case DatabaseStatus.Suspect:
				return Global.GetString(typeof(Utils), "Integrity is suspect");
			case DatabaseStatus.Copying:
				return Global.GetString(typeof(Utils), "Copying");
			default:
				return Global.GetString(typeof(Utils), "Inaccessible");
			}
		}

		/// <summary>
		/// Only Single and Restricted have their own labels; every other value, Multiple included,
		/// shows as "Multiple User".
		/// </summary>
		public static string AccessModeToString(DatabaseUserAccess userAccess) {
			switch (userAccess) {
			case DatabaseUserAccess.Single:
				return Global.GetString(typeof(Utils), "Single User");
			case DatabaseUserAccess.Restricted:
				return Global.GetString(typeof(Utils), "Restricted User");
			default:
				return Global.GetString(typeof(Utils), "Multiple User");
			}
		}

		/// <summary>
		/// Exact, case-sensitive match on the catalog text; anything other than "SINGLE_USER" or
		/// "RESTRICTED_USER", including null, is treated as multiple-user access.
		/// </summary>
		public static DatabaseUserAccess GetUserAccess(string userAccess) {
			switch (userAccess) {
			case "SINGLE_USER":
				return DatabaseUserAccess.Single;
			case "RESTRICTED_USER":
				return DatabaseUserAccess.Restricted;
			default:
				return DatabaseUserAccess.Multiple;
			}
		}

		/// <summary>
		/// Fallback user and schema name returned whenever a lookup finds nothing or the server is
		/// older than VERSION2005.
		/// </summary>
		private static string _dbo = "dbo";
		/// <summary>
		/// Returns default user for currently connected user, current DB
		/// </summary>
		/// <param name="_trl">ITrl</param>
		/// <returns>String with default user name</returns>
		public static string GetDefaultUserName(ITrl _trl) {
			// On servers of major version 9 or later, loads the login properties for the
			// connecting login and defers to the two-argument overload with that login's default
			// database. Older servers get "dbo" directly, without any query.
			if (_trl.Connection.Version.Major >= Utils.VERSION2005) {
				string trlLocation = LoginTrl.GetTrlLocation(_trl.Connection, GetUserNameFromTrlConnection(_trl)) + "/PROPERTIES";
				Quest.Toad.SqlServer.Trl.Logins.LoginPropertiesTrl loginPropertiesTrl = new LoginPropertiesTrl(trlLocation, _trl.Connection);
				return GetDefaultUserName(_trl, loginPropertiesTrl.DefaultDatabase);
			}
			return _dbo;
		}

		/// <summary>
		/// Finds the database user in databaseName whose LoginSID equals the connecting login's SID
		/// and returns its Name. With no login properties rows, or no matching user, the result is
		/// "dbo". The SID comparison converts both byte arrays with BitConverter.ToString, so two
		/// SIDs match only when their bytes are identical in order and length.
		/// </summary>
		public static string GetDefaultUserName(ITrl _trl, string databaseName) {
			string defaultUserName = string.Empty;
			if (_trl.Connection.Version.Major >= Utils.VERSION2005) {
				string trlLocation = LoginTrl.GetTrlLocation(_trl.Connection, GetUserNameFromTrlConnection(_trl)) + "/PROPERTIES";
				Quest.Toad.SqlServer.Trl.Logins.LoginPropertiesTrl loginPropertiesTrl = new LoginPropertiesTrl(trlLocation, _trl.Connection);
				if ((loginPropertiesTrl.FastTable.Rows.Count > 0)) {
					UserListTrl users = UserListTrl.GetUserListTrl(_trl.Connection, databaseName);
					byte[] ServerLoginSID = loginPropertiesTrl.SID;
					foreach (Quest.FastData.FastRow row in users.FastTable.Rows) {
						// BitConverter.ToString renders bytes as dash-separated hex pairs, for
						// example 01-05-A0, so equal strings mean equal byte sequences. The first
						// matching row wins.
						if (BitConverter.ToString(ServerLoginSID).Equals(BitConverter.ToString(((SqlBinary)row["LoginSID"]).Value))) {
							defaultUserName = (string)row["Name"];
							break;
						}
					}
				}
				if (string.IsNullOrEmpty(defaultUserName)) {
					defaultUserName = _dbo;
				}
			} else {
				defaultUserName = _dbo;
			}
			if (!string.IsNullOrEmpty(defaultUserName)) {
				return defaultUserName;
			}
			return _dbo;
		}

		/// <summary>
		/// Returns default database schema for currently connected user and current DB
		/// </summary>
		/// <param name="_trl">ITrl</param>
		/// <returns>String with default schema name</returns>
		public static string GetDefaultOrFilteredSchemaName(ITrl _trl) {
			// First finds the connecting login's default schema in the database held in
			// _trl.Parser.Schema, using the same SID match as GetDefaultUserName but reading
			// DefaultSchema. It falls back to "dbo" when nothing is found. The active schema
			// filter for the TRL then takes precedence: a non-empty schema name taken from
			// Extra[1] of a filtered TRL replaces the default.
			string defaultSchemaName = string.Empty;
			if (_trl.Connection.Version.Major >= Utils.VERSION2005) {
				int serverLoginSidLen = 0;
				string trlLocation = LoginTrl.GetTrlLocation(_trl.Connection, GetUserNameFromTrlConnection(_trl)) + "/PROPERTIES";
				Quest.Toad.SqlServer.Trl.Logins.LoginPropertiesTrl loginPropertiesTrl = new LoginPropertiesTrl(trlLocation, _trl.Connection);

				try {
					serverLoginSidLen = loginPropertiesTrl.FastTable.Rows.Count;
				} catch (SqlException ex) {
					// might get an exception "User does not have permission to perform this action."
					NotificationManager.PreProcessException(ex);
					NotificationManager.SendOutput(new object(), NotificationMessageLevel.Warning, new OutputEventArgs.OutputCategory("Default Schema"), Global.GetString(typeof(LoginPropertiesTrl), "Seems like you are missing the permission to fetch logins from database. Original message as following: ") + ex.Message);
				}
				
				// Stays zero when reading the rows threw, so a permission failure skips the user
				// lookup and the result falls back to "dbo" instead of failing.
				if (serverLoginSidLen > 0) {
					UserListTrl users = UserListTrl.GetUserListTrl(_trl.Connection, _trl.Parser.Schema);
					byte[] ServerLoginSID = loginPropertiesTrl.SID;
					foreach (Quest.FastData.FastRow row in users.FastTable.Rows) {
						if (BitConverter.ToString(ServerLoginSID).Equals(BitConverter.ToString(((SqlBinary)row["LoginSID"]).Value))) {
							defaultSchemaName = (string)row["DefaultSchema"];
							break;
						}
					}
				}
				if (string.IsNullOrEmpty(defaultSchemaName)) {
					defaultSchemaName = _dbo;
				}
			} else {
				defaultSchemaName = _dbo;
			}

			string filterName = string.Empty;
			TrlCollection fcTrlCollection = null;
			// The cast to SqlTrl assumes every TRL passed here is an SqlTrl; GetFilteredTrls runs
			// only when a filter is registered for this TRL.
			Quest.Toad.Filter.FilterInfo filterInfo = Global.Settings.FilterContext[_trl];
			if (filterInfo != null) fcTrlCollection = ((SqlTrl)_trl).GetFilteredTrls(filterInfo);
			// With exactly one filtered TRL, its Extra[1] becomes the result whenever Extra has at
			// least two entries.
			if (fcTrlCollection != null && fcTrlCollection.Count == 1) {
				if (fcTrlCollection[0].Parser.Extra != null && fcTrlCollection[0].Parser.Extra.Length > 1) {
					filterName = fcTrlCollection[0].Parser.Extra[1];
				}
			} else if (fcTrlCollection != null && fcTrlCollection.Count > 1) {
				// With several filtered TRLs, the default schema is kept if any of them has it as
				// Parser.Schema. Otherwise the first TRL's Extra[1] is used. For example, filters
				// on "sales" and "hr" with default "dbo" return "sales".
				bool found = false;
				foreach (var fc in fcTrlCollection) {
					if (fc.Parser.Schema == defaultSchemaName) {
						found = true;
						break;
					}
				}
				if (!found && fcTrlCollection != null && fcTrlCollection.Count > 0 
					&& fcTrlCollection[0].Parser.Extra != null 
					&& fcTrlCollection[0].Parser.Extra.Length > 1) {
					filterName = fcTrlCollection[0].Parser.Extra[1];
				}
			}

			if (!(string.IsNullOrEmpty(filterName)))
				return filterName;

			return defaultSchemaName;
		}

		/// <summary>
		/// Windows authentication uses TrueUserName and SQL authentication uses UserName. A null
		/// TRL gives an empty string, which callers then pass on as the login name.
		/// </summary>
		public static string GetUserNameFromTrlConnection(ITrl _trl) {
			string retStr = string.Empty;
			if (_trl != null) {
				if (_trl.Connection.ConnectOptions.WindowsAuthentication) {
					retStr = _trl.Connection.ConnectOptions.TrueUserName;
				} else {
					retStr = _trl.Connection.ConnectOptions.UserName;
				}
			}
			return retStr;
		}

		/// <summary>
		/// Returns the name of the first login flagged IsSA in the list order, or an empty string
		/// when no login has the flag.
		/// </summary>
		public static string GetDefaultLogin(IConnection iconnection) {
			string defaultLoginName = string.Empty;
			List<LoginListTrl.LoginRecord> logins = ReadLogins(iconnection);
			foreach (var login in logins) {
				if (login.IsSA) {
					defaultLoginName = login.LoginName;
					break;
				}
			}
			return defaultLoginName;
		}

		/// <summary>
		/// Builds a probe record with only LoginName set and matches it through
		/// CustomLoginComparer. Enumerable.Contains with a comparer calls only Equals, so the test
		/// is an exact, case-sensitive comparison of login names.
		/// </summary>
		public static bool LoginExists(ITrl itrl, string currentLogin) {
			List<LoginListTrl.LoginRecord> logins = ReadLogins(itrl.Connection);
			LoginListTrl.LoginRecord record = default(LoginListTrl.LoginRecord);
			record.LoginName = currentLogin;
			if (logins.Contains(record, new CustomLoginComparer())) {
				return true;
			}
			return false;
		}
		public static List<LoginListTrl.LoginRecord> GetLoginList(IConnection iconnection) {
			return ReadLogins(iconnection);
		}

		/// <summary>
		/// Every public login helper goes through this method, so they all see the same LoginsList
		/// of the TRL that GetLoginListTrl returns for the connection.
		/// </summary>
		private static List<LoginListTrl.LoginRecord> ReadLogins(IConnection iconnection) {
			LoginListTrl loginListTrl = LoginListTrl.GetLoginListTrl(iconnection);
			return loginListTrl.LoginsList;
		}

		/// <summary>
		/// Compares the text with each enum value's script string in declaration order, and the
		/// first match wins. If nothing matches, the result is default(EnumSessionStatus), the zero
		/// value, which callers cannot tell apart from a genuine match on that value.
		/// </summary>
		public static EnumSessionStatus ConvertToSessionStatus(string sSessionStatus) {
			EnumSessionStatus enumSessionStatus = default(EnumSessionStatus);
			foreach (EnumSessionStatus curEnum in Enum.GetValues(typeof(EnumSessionStatus))) {
				if (sSessionStatus.CompareOrdinalStrings(curEnum.GetScriptString(), true) == 0) {
					enumSessionStatus = curEnum;
					break;
				}
			}
			return enumSessionStatus;
		}

		public static bool IsActiveSession(string sSessionStatus) {
			bool result = IsActiveSession(ConvertToSessionStatus(sSessionStatus));
			return result;
		}

		/// <summary>
		/// Running, Background, Rollback, Runnable and Preconnect count as active; every other
		/// status, including the fallback from an unrecognised string, counts as inactive.
		/// </summary>
		public static bool IsActiveSession(EnumSessionStatus enumSessionStatus) {
			bool result = false;
			switch (enumSessionStatus) {
			case EnumSessionStatus.Running:
			case EnumSessionStatus.Background:
			case EnumSessionStatus.Rollback:
			case EnumSessionStatus.Runnable:
			case EnumSessionStatus.Preconnect:
				result = true;
				break;
			}
			return result;
		}

		/// <summary>
		/// Removes at most one trailing slash, so "a/b/" becomes "a/b" but "a/b//" becomes "a/b/".
		/// The list always holds exactly that one path.
		/// </summary>
		public static List<string> CommonListenPaths(IConnection iconnection) {
			List<string> result = new List<string>();
			string connectionTrlPath = iconnection.TypeTrlPath;
			if (connectionTrlPath.EndsWith("/")) {
				connectionTrlPath = connectionTrlPath.Substring(0, connectionTrlPath.Length - 1);
			}
			result.Add(connectionTrlPath);
			return result;
		}

		/// <summary>
		/// Returns Unknown without querying the agent when the server edition was checked and found
		/// to be Express. When bCheckServerEdition is false, the edition stays Unknown, so the
		/// agent state TRL is queried on every edition. With bForceRefresh set, each TRL's cache is
		/// invalidated before its value is read, so the result reflects the server at call time.
		/// </summary>
		public static EnumServiceState GetAgentStatus(IConnection iconnection, bool bForceRefresh, bool bCheckServerEdition) {
			EnumServiceState result = EnumServiceState.Unknown;
			EnumEngineEdition engineEdition = EnumEngineEdition.Unknown;

			//Using if statement because of speed optimization. Sometimes needs alter agent status without running ServerPropertiesCommonTrl (which is expensive and bad for speed).
			//But ServerPropertiesCommonTrl needed for correct check agent running on SQL Express platforms. Because running agent trl on SQL express causes communication error.
			if (bCheckServerEdition) {
				var serverCommonTrl = ServerPropertiesCommonTrl.GetServerPropertiesCommonTrl(iconnection);
				if (bForceRefresh) {
					serverCommonTrl.InvalidateCache();
				}
				engineEdition = serverCommonTrl.EngineEdition;
			}

			if (engineEdition != EnumEngineEdition.Express) {
				SqlServerAgentStateTrl sqlServerAgentStateTrl = SqlServerAgentStateTrl.GetSqlServerAgentStateTrl(iconnection);
				if (bForceRefresh) {
					sqlServerAgentStateTrl.InvalidateCache();
				}

				result = sqlServerAgentStateTrl.ServiceState;
			}

			return result;
		}

		/// <summary>
		/// Returns the first data TRL of the UI action bound to the bar item, or null when the
		/// item, its action entry or its data TRLs are missing or empty.
		/// </summary>
		public static ITrl GetDataTrl(BarItem item) {
			ITrl trl = null;
			if (item != null) {
				UIActionEntry entry = UIActionEntry.GetUIActionEntry(item);
				if (entry != null) {
                    ITrl[] trls = entry.UIInvocationPoint.GetDataTrls();
					if (trls != null && trls.Length > 0) {
						trl = trls[0];
					}
				}
			}
			return trl;
		}

        /// <summary>
        /// Starts from an empty array so a null item or an item with no action entry never yields
        /// null. Once an entry exists, whatever the invocation point returns is passed through
        /// unchanged.
        /// </summary>
        public static ITrl [] GetDataTrls(BarItem item) {
            ITrl[] result = new ITrl[0];
			if (item != null) {
				UIActionEntry entry = UIActionEntry.GetUIActionEntry(item);
				if (entry != null) {
					result = entry.UIInvocationPoint.GetDataTrls();
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the action entry's context TRL, or null when the item or its entry is missing.
		/// </summary>
		public static ITrl GetContextTrl(BarItem item) {
			ITrl trl = null;
			if (item != null) {
				UIActionEntry entry = UIActionEntry.GetUIActionEntry(item);
				if (entry != null) {
					trl = UIActionEntry.GetContextTrl(entry);
				}
			}
			return trl;
		}


		/// <summary>
		/// Resolution order: the first data TRL, then the context TRL when there are no data TRLs,
		/// and finally Global.CurrentConnection when neither yields a TRL. A non-null connection is
		/// therefore returned whenever the global current connection is set.
		/// </summary>
		public static Quest.Toad.Db.IConnection GetConnection(BarItem item) {
			ITrl trl = null;
			if (item != null) {
				UIActionEntry entry = UIActionEntry.GetUIActionEntry(item);
				if (entry != null) {
                    ITrl[] trls = entry.UIInvocationPoint.GetDataTrls();
					if (trls == null || trls.Length < 1) {
						trl = UIActionEntry.GetContextTrl(entry);
					} else {
						trl = trls[0];
					}
				}
			}
			if (trl == null) {
				return Global.CurrentConnection;
			}
			return trl.Connection;
		}

		/// <summary>
		/// Creates one VirtualChildTrl for each value of the given enum type, in Enum.GetValues
		/// order (ascending underlying value), skipping values listed in excludedValues. A null
		/// exclusion list includes every value. The enumerator argument must be an enum type, or
		/// Enum.GetValues throws.
		/// </summary>
		public static TrlCollection GetTrlCollectionFromEnum(Quest.Toad.Db.IConnection conn, Type enumerator, params Enum[] excludedValues) {
			TrlCollection result = new TrlCollection();

			foreach (Enum overview in Enum.GetValues(enumerator)) {
				if (excludedValues == null || !excludedValues.Contains(overview)) {
					VirtualChildTrl vcTrl = VirtualChildTrl.GetTrl(conn, overview);
					result.Add(vcTrl);
				}
			}
			return result;
		}

		/// <summary>
		/// Wraps each value, in order, in a VirtualChildTrl for the connection; a null or empty
		/// argument list returns an empty collection instead of throwing.
		/// </summary>
		public static TrlCollection GetTrlCollectionByParameters(Quest.Toad.Db.IConnection conn, params object[] values) {
			TrlCollection result = new TrlCollection();
			if (values == null || values.Length < 1) {
				return result;
			}
			foreach (var overview in values) {
				VirtualChildTrl vcTrl = VirtualChildTrl.GetTrl(conn, overview);
				result.Add(vcTrl);
			}
			return result;
		}

		#region CustomLoginComparer
		/// <summary>
		/// Equality comparer used by LoginExists; two login records are equal when their LoginName
		/// strings are equal under the == operator, which is ordinal and case-sensitive.
		/// </summary>
		private class CustomLoginComparer : IEqualityComparer<Quest.Toad.SqlServer.Trl.Logins.LoginListTrl.LoginRecord> {
			public StringComparer myComparer;
			/// <summary>
			/// Constructor
			/// </summary>
			public CustomLoginComparer() {
				myComparer = StringComparer.CurrentCulture;
			}

			public CustomLoginComparer(LoginListTrl.LoginRecord login) {
				myComparer = StringComparer.CurrentCulture;
			}

			public bool Equals(LoginListTrl.LoginRecord x, LoginListTrl.LoginRecord y) {
				if (x.LoginName == y.LoginName) {
					return true;
				} 
				return false;
			}

			public int GetHashCode(LoginListTrl.LoginRecord obj) {
				// The hash comes from the record's ToString text lowercased, not from LoginName,
				// so it is not used by the Contains lookup in LoginExists.
				return obj.ToString().ToLower().GetHashCode();
			}
		}
		#endregion CustomLoginComparer
	}

}
