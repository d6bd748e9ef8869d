/*
 * Builds the full list of security classes for SQL Server object browsers, one entry per browser
 * object type and one per tab within that type. A single public method creates a new collection on
 * each call and adds entries in the order they are written. It checks once whether the Analysts
 * application is running, and that flag decides which conditional groups of entries are added.
 * Each entry gets the category "Browser", a key, and display strings looked up through
 * Global.GetString scoped to this class. Object types with no tabs in their key space still get
 * their top-level entry.
 */
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.Security;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer
{
	/// <summary>
	/// Holds no fields. Everything it returns is built inside GetSecurityClasses, so separate calls
	/// share no state and each caller gets its own collection. Because the class is sealed, every
	/// GetType() call below returns exactly SqlServerSecurityProvider, so all string lookups are
	/// scoped to this one type.
	/// </summary>
	public sealed class SqlServerSecurityProvider : ISecurityProvider
	{
		/// <summary>
		/// Does nothing because the provider keeps no state. An instance can be created and used at
		/// once, with no setup calls needed before GetSecurityClasses.
		/// </summary>
		public SqlServerSecurityProvider()
		{
		}

		#region ISecurityProvider Members

		/// <summary>
		/// Returns a newly built collection of every browser object type and tab this provider
		/// exposes. Top-level keys such as "TABLE" are bare object type names. Tab keys join that
		/// name, a dot and a tab name, such as "TABLE.COLUMNS". Each tab entry is added right after
		/// its type's entry and that type's other tabs, so each type's entries stay together. When
		/// the Analysts check is true, the many entries guarded by the isAnalysts tests are left
		/// out.
		/// </summary>
		public SecurityClassCollection GetSecurityClasses(
			string type,
			IConnection connection)
		{
			// Created fresh on every call and filled only by the Add calls below. Changing the
			// returned collection cannot affect later calls, because each call builds a new one
			// from scratch.
			SecurityClassCollection items = new SecurityClassCollection();

			// Read once and kept in a local, so every conditional block in this call sees the same
			// answer. If the check were repeated at each branch and its result changed partway
			// through, the method could return a mix of the two sets of entries.
			var isAnalysts = Quest.Toad.Map.MapValidation.IsAnalystsApp();

			// First the browsers
            items.Add(new SecurityClass("Browser", "TABLE", Global.GetString(GetType(), "Tables browser type"), Global.GetString(GetType(), "Tables")));
            // The TABLE tab keys all use the "TABLE." prefix of the type entry added just above.
            // Each entry's first display string is a descriptive lookup key, and its second is the
            // short tab caption, such as "Constraints". Keys are plain strings, so a spelling
            // change here changes the key that is produced.
            items.Add(new SecurityClass("Browser", "TABLE.CONSTRAINTS", Global.GetString(GetType(), "Tables browser tab Constraints"), Global.GetString(GetType(), "Constraints")));
            items.Add(new SecurityClass("Browser", "TABLE.PROPERTIES", Global.GetString(GetType(), "Tables browser tab Properties"), Global.GetString(GetType(), "Properties")));
            items.Add(new SecurityClass("Browser", "TABLE.COLUMNS", Global.GetString(GetType(), "Tables browser tab Columns"), Global.GetString(GetType(), "Columns")));
            items.Add(new SecurityClass("Browser", "TABLE.DATA", Global.GetString(GetType(), "Tables browser tab Data"), Global.GetString(GetType(), "Data")));
            // The TABLE section has 13 entries when the check is false. When it is true,
            // Statistics, Partitions, Dependencies and Permissions are dropped, which leaves 9:
            // the type entry plus Constraints, Properties, Columns, Data, Indexes, Triggers,
            // Extended Properties and Script.
            if (!isAnalysts)
            {
                items.Add(new SecurityClass("Browser", "TABLE.STATISTICS", Global.GetString(GetType(), "Tables browser tab Statistics"), Global.GetString(GetType(), "Statistics")));
            }
            // Indexes and Triggers are added whether or not the check is true. They sit between
            // the two conditional blocks, so the tab order in the collection is the same in both
            // cases, with some tabs skipped.
            items.Add(new SecurityClass("Browser", "TABLE.INDEXES", Global.GetString(GetType(), "Tables browser tab Indexes"), Global.GetString(GetType(), "Indexes")));
            items.Add(new SecurityClass("Browser", "TABLE.TRIGGERS", Global.GetString(GetType(), "Tables browser tab Triggers"), Global.GetString(GetType(), "Triggers")));
            // Partitions, Dependencies and Permissions for tables are grouped under one test.
            // Removing this test or moving an entry out of it changes which table tabs Analysts
            // users see listed.
            if (!isAnalysts)
            {
                items.Add(new SecurityClass("Browser", "TABLE.PARTITIONS", Global.GetString(GetType(), "Tables browser tab Partitions"), Global.GetString(GetType(), "Partitions")));
                items.Add(new SecurityClass("Browser", "TABLE.FULLDEPENDENCES", Global.GetString(GetType(), "Tables browser tab Dependencies"), Global.GetString(GetType(), "Dependencies")));
                items.Add(new SecurityClass("Browser", "TABLE.GRANTS", Global.GetString(GetType(), "Tables browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
            }
            // Extended Properties and Script close the TABLE section in both cases, so they are
            // the last two table entries whatever the Analysts flag is.
            items.Add(new SecurityClass("Browser", "TABLE.EXTENDEDPROPERTIES", Global.GetString(GetType(), "Tables browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
            items.Add(new SecurityClass("Browser", "TABLE.SCRIPT", Global.GetString(GetType(), "Tables browser tab Script"), Global.GetString(GetType(), "Script")));
            // The VIEW type entry, like TABLE, INDEX, DATABASE and SYNONYM, is built with four
            // arguments. Unlike the Programmability or Security types further down, it gets no
            // group string.
            items.Add(new SecurityClass("Browser", "VIEW", Global.GetString(GetType(), "Views browser type"), Global.GetString(GetType(), "Views")));
            items.Add(new SecurityClass("Browser", "VIEW.PROPERTIES", Global.GetString(GetType(), "Views browser tab Properties"), Global.GetString(GetType(), "Properties")));
            items.Add(new SecurityClass("Browser", "VIEW.COLUMNS", Global.GetString(GetType(), "Views browser tab Columns"), Global.GetString(GetType(), "Columns")));
            items.Add(new SecurityClass("Browser", "VIEW.DATA", Global.GetString(GetType(), "Views browser tab Data"), Global.GetString(GetType(), "Data")));
            items.Add(new SecurityClass("Browser", "VIEW.INDEXES", Global.GetString(GetType(), "Views browser tab Indexes"), Global.GetString(GetType(), "Indexes")));
            items.Add(new SecurityClass("Browser", "VIEW.TRIGGERS", Global.GetString(GetType(), "Views browser tab Triggers"), Global.GetString(GetType(), "Triggers")));
            // Only the Permissions tab is conditional for views. The VIEW section has 10 entries
            // normally and 9 when the Analysts check is true.
            if (!isAnalysts)
            {
                items.Add(new SecurityClass("Browser", "VIEW.GRANTS", Global.GetString(GetType(), "Views browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
            }
            // VIEW.FULLDEPENDENCES is added in both cases. TABLE.FULLDEPENDENCES is inside the
            // conditional block, so in Analysts mode a view keeps its Dependencies tab while a
            // table loses it.
            items.Add(new SecurityClass("Browser", "VIEW.FULLDEPENDENCES", Global.GetString(GetType(), "Views browser tab Dependencies"), Global.GetString(GetType(), "Dependencies")));
            items.Add(new SecurityClass("Browser", "VIEW.EXTENDEDPROPERTIES", Global.GetString(GetType(), "Views browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
            items.Add(new SecurityClass("Browser", "VIEW.SCRIPT", Global.GetString(GetType(), "Views browser tab Script"), Global.GetString(GetType(), "Script")));
            // The INDEX section has four entries: the type, Properties, Extended Properties and
            // Script. None of them is conditional, so the section is the same in both modes.
            items.Add(new SecurityClass("Browser", "INDEX", Global.GetString(GetType(), "Indexes browser type"), Global.GetString(GetType(), "Indexes")));
            items.Add(new SecurityClass("Browser", "INDEX.PROPERTIES", Global.GetString(GetType(), "Indexes browser tab Properties"), Global.GetString(GetType(), "Properties")));
            items.Add(new SecurityClass("Browser", "INDEX.EXTENDEDPROPERTIES", Global.GetString(GetType(), "Indexes browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
            items.Add(new SecurityClass("Browser", "INDEX.SCRIPT", Global.GetString(GetType(), "Indexes browser tab Script"), Global.GetString(GetType(), "Script")));
            // The DATABASE section has 9 entries normally. The Analysts check removes Options,
            // Filegroups, Files and Permissions, which leaves 5.
            items.Add(new SecurityClass("Browser", "DATABASE", Global.GetString(GetType(), "Databases browser type"), Global.GetString(GetType(), "Databases")));
            items.Add(new SecurityClass("Browser", "DATABASE.PROPERTIES", Global.GetString(GetType(), "Databases browser tab Properties"), Global.GetString(GetType(), "Properties")));
            // Both the lookup key and the caption for the Federations tab begin with an
            // underscore. This is the only tab here whose strings have that leading character, and
            // it is passed through as written.
            items.Add(new SecurityClass("Browser", "DATABASE.FEDERATION", Global.GetString(GetType(), "Databases browser tab _Federations"), Global.GetString(GetType(), "_Federations")));
            if (!isAnalysts)
            {
                items.Add(new SecurityClass("Browser", "DATABASE.OPTIONS", Global.GetString(GetType(), "Databases browser tab Options"), Global.GetString(GetType(), "Options")));
                items.Add(new SecurityClass("Browser", "DATABASE.FILEGROUPS", Global.GetString(GetType(), "Databases browser tab Filegroups"), Global.GetString(GetType(), "Filegroups")));
                items.Add(new SecurityClass("Browser", "DATABASE.FILES", Global.GetString(GetType(), "Databases browser tab Files"), Global.GetString(GetType(), "Files")));
                items.Add(new SecurityClass("Browser", "DATABASE.GRANTS", Global.GetString(GetType(), "Databases browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
            }
            items.Add(new SecurityClass("Browser", "DATABASE.EXTENDEDPROPERTIES", Global.GetString(GetType(), "Databases browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
            items.Add(new SecurityClass("Browser", "DATABASE.SCRIPT", Global.GetString(GetType(), "Databases browser tab Script"), Global.GetString(GetType(), "Script")));
            // From here on, type entries pass a fifth string, looked up the same way. For stored
            // procedures it is "Programmability". Tab entries keep the four-argument form.
            items.Add(new SecurityClass("Browser", "STOREDPROC", Global.GetString(GetType(), "Stored Procedures browser type"), Global.GetString(GetType(), "Stored Procedures"), Global.GetString(GetType(), "Programmability")));
            items.Add(new SecurityClass("Browser", "STOREDPROC.PROPERTIES", Global.GetString(GetType(), "Stored Procedures browser tab Properties"), Global.GetString(GetType(), "Properties")));
            items.Add(new SecurityClass("Browser", "STOREDPROC.PARAMS", Global.GetString(GetType(), "Stored Procedures browser tab Parameters"), Global.GetString(GetType(), "Parameters")));
            // Dependencies and Permissions for stored procedures are conditional. The section has
            // 7 entries normally and 5 under the Analysts check.
            if (!isAnalysts)
            {
                items.Add(new SecurityClass("Browser", "STOREDPROC.FULLDEPENDENCES", Global.GetString(GetType(), "Stored Procedures browser tab Dependencies"), Global.GetString(GetType(), "Dependencies")));
                items.Add(new SecurityClass("Browser", "STOREDPROC.GRANTS", Global.GetString(GetType(), "Stored Procedures browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
            }
            items.Add(new SecurityClass("Browser", "STOREDPROC.EXTENDEDPROPERTIES", Global.GetString(GetType(), "Stored Procedures browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
            items.Add(new SecurityClass("Browser", "STOREDPROC.SCRIPT", Global.GetString(GetType(), "Stored Procedures browser tab Script"), Global.GetString(GetType(), "Script")));
            // The four extended stored procedure entries are unconditional. That includes
            // EXSTOREDPROC.GRANTS, so this Permissions tab is listed in Analysts mode, while those
            // of tables, views, procedures and functions are not.
            items.Add(new SecurityClass("Browser", "EXSTOREDPROC", Global.GetString(GetType(), "Extended Stored Procedures browser type"), Global.GetString(GetType(), "Extended Stored Procedures"), Global.GetString(GetType(), "Programmability")));
            items.Add(new SecurityClass("Browser", "EXSTOREDPROC.PROPERTIES", Global.GetString(GetType(), "Extended Stored Procedures browser tab Properties"), Global.GetString(GetType(), "Properties")));
            items.Add(new SecurityClass("Browser", "EXSTOREDPROC.GRANTS", Global.GetString(GetType(), "Extended Stored Procedures browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
            items.Add(new SecurityClass("Browser", "EXSTOREDPROC.SCRIPT", Global.GetString(GetType(), "Extended Stored Procedures browser tab Script"), Global.GetString(GetType(), "Script")));
            // The UDF section follows the same pattern as STOREDPROC, with Properties, Parameters,
            // conditional Dependencies and Permissions, Extended Properties and Script. It has 7
            // entries, or 5 under the Analysts check.
            items.Add(new SecurityClass("Browser", "UDF", Global.GetString(GetType(), "Functions browser type"), Global.GetString(GetType(), "Functions"), Global.GetString(GetType(), "Programmability")));
            items.Add(new SecurityClass("Browser", "UDF.PROPERTIES", Global.GetString(GetType(), "Functions browser tab Properties"), Global.GetString(GetType(), "Properties")));
            items.Add(new SecurityClass("Browser", "UDF.PARAMS", Global.GetString(GetType(), "Functions browser tab Parameters"), Global.GetString(GetType(), "Parameters")));
            if (!isAnalysts)
            {
                items.Add(new SecurityClass("Browser", "UDF.FULLDEPENDENCES", Global.GetString(GetType(), "Functions browser tab Dependencies"), Global.GetString(GetType(), "Dependencies")));
                items.Add(new SecurityClass("Browser", "UDF.GRANTS", Global.GetString(GetType(), "Functions browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
            }
            items.Add(new SecurityClass("Browser", "UDF.EXTENDEDPROPERTIES", Global.GetString(GetType(), "Functions browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
            items.Add(new SecurityClass("Browser", "UDF.SCRIPT", Global.GetString(GetType(), "Functions browser tab Script"), Global.GetString(GetType(), "Script")));
            // All six XML schema collection entries, including Permissions and Dependencies, are
            // added in both modes. No isAnalysts test guards any of them.
            items.Add(new SecurityClass("Browser", "XMLSCHEMACOLLECTION", Global.GetString(GetType(), "XML Schema Collections browser type"), Global.GetString(GetType(), "XML Schema Collections"), Global.GetString(GetType(), "Programmability")));
            items.Add(new SecurityClass("Browser", "XMLSCHEMACOLLECTION.PROPERTIES", Global.GetString(GetType(), "XML Schema Collections browser tab Properties"), Global.GetString(GetType(), "Properties")));
            items.Add(new SecurityClass("Browser", "XMLSCHEMACOLLECTION.NAMESPACES", Global.GetString(GetType(), "XML Schema Collections browser tab Namespaces"), Global.GetString(GetType(), "Namespaces")));
            items.Add(new SecurityClass("Browser", "XMLSCHEMACOLLECTION.GRANTS", Global.GetString(GetType(), "XML Schema Collections browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
            items.Add(new SecurityClass("Browser", "XMLSCHEMACOLLECTION.FULLDEPENDENCES", Global.GetString(GetType(), "XML Schema Collections browser tab Dependencies"), Global.GetString(GetType(), "Dependencies")));
            items.Add(new SecurityClass("Browser", "XMLSCHEMACOLLECTION.SCRIPT", Global.GetString(GetType(), "XML Schema Collections browser tab Script"), Global.GetString(GetType(), "Script")));
            // System data types get only a type entry and a Properties tab, both unconditional,
            // under the "Programmability" group string.
            items.Add(new SecurityClass("Browser", "SYSDATATYPE", Global.GetString(GetType(), "System Data Types browser type"), Global.GetString(GetType(), "System Data Types"), Global.GetString(GetType(), "Programmability")));
            items.Add(new SecurityClass("Browser", "SYSDATATYPE.PROPERTIES", Global.GetString(GetType(), "System Data Types browser tab Properties"), Global.GetString(GetType(), "Properties")));
            // The SYNONYM type entry uses the four-argument form with no group string. Its section
            // has 5 entries, or 4 when Permissions is dropped for Analysts.
            items.Add(new SecurityClass("Browser", "SYNONYM", Global.GetString(GetType(), "Synonyms browser type"), Global.GetString(GetType(), "Synonyms")));
            items.Add(new SecurityClass("Browser", "SYNONYM.PROPERTIES", Global.GetString(GetType(), "Synonyms browser tab Properties"), Global.GetString(GetType(), "Properties")));
            if (!isAnalysts)
            {
                items.Add(new SecurityClass("Browser", "SYNONYM.GRANTS", Global.GetString(GetType(), "Synonyms browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
            }
            items.Add(new SecurityClass("Browser", "SYNONYM.EXTENDEDPROPERTIES", Global.GetString(GetType(), "Synonyms browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
            items.Add(new SecurityClass("Browser", "SYNONYM.SCRIPT", Global.GetString(GetType(), "Synonyms browser tab Script"), Global.GetString(GetType(), "Script")));
            // This block holds every Security, Storage, Server Security, Server Objects and
            // Assemblies section, from USER through ASSEMBLY. In Analysts mode none of these types
            // appears at all, not even its top-level entry.
            if (!isAnalysts)
            {
                // USER, ROLE, SCHEMA and the three key and certificate types all pass "Security"
                // as their fifth string. Their tabs follow right after each type entry.
                items.Add(new SecurityClass("Browser", "USER", Global.GetString(GetType(), "Users browser type"), Global.GetString(GetType(), "Users"), Global.GetString(GetType(), "Security")));
                items.Add(new SecurityClass("Browser", "USER.PROPERTIES", Global.GetString(GetType(), "Users browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "USER.ROLES", Global.GetString(GetType(), "Users browser tab Roles"), Global.GetString(GetType(), "Roles")));
                items.Add(new SecurityClass("Browser", "USER.USERSCHEMASOWNED", Global.GetString(GetType(), "Users browser tab Schemas Owned"), Global.GetString(GetType(), "Schemas Owned")));
                // Users and roles both have a Securables tab under the key suffix OBJPERMISSIONS,
                // separate from the GRANTS suffix that is captioned Permissions.
                items.Add(new SecurityClass("Browser", "USER.OBJPERMISSIONS", Global.GetString(GetType(), "Users browser tab Securables"), Global.GetString(GetType(), "Securables")));
                items.Add(new SecurityClass("Browser", "USER.GRANTS", Global.GetString(GetType(), "Users browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
                items.Add(new SecurityClass("Browser", "USER.EXTENDEDPROPERTIES", Global.GetString(GetType(), "Users browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
                items.Add(new SecurityClass("Browser", "USER.SCRIPT", Global.GetString(GetType(), "Users browser tab Script"), Global.GetString(GetType(), "Script")));
                // ROLE has more tabs than most types: Properties, Role Members, Schemas Owned,
                // Privileges, Securables, Permissions, Extended Properties and Script, for 9
                // entries counting the type.
                items.Add(new SecurityClass("Browser", "ROLE", Global.GetString(GetType(), "Roles browser type"), Global.GetString(GetType(), "Roles"), Global.GetString(GetType(), "Security")));
                items.Add(new SecurityClass("Browser", "ROLE.PROPERTIES", Global.GetString(GetType(), "Roles browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "ROLE.ROLEMEMBERS", Global.GetString(GetType(), "Roles browser tab Role Members"), Global.GetString(GetType(), "Role Members")));
                items.Add(new SecurityClass("Browser", "ROLE.ROLESCHEMASOWNED", Global.GetString(GetType(), "Roles browser tab Schemas Owned"), Global.GetString(GetType(), "Schemas Owned")));
                items.Add(new SecurityClass("Browser", "ROLE.PRIVILEGES", Global.GetString(GetType(), "Roles browser tab Privileges"), Global.GetString(GetType(), "Privileges")));
                items.Add(new SecurityClass("Browser", "ROLE.OBJPERMISSIONS", Global.GetString(GetType(), "Roles browser tab Securables"), Global.GetString(GetType(), "Securables")));
                items.Add(new SecurityClass("Browser", "ROLE.GRANTS", Global.GetString(GetType(), "Roles browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
                items.Add(new SecurityClass("Browser", "ROLE.EXTENDEDPROPERTIES", Global.GetString(GetType(), "Roles browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
                items.Add(new SecurityClass("Browser", "ROLE.SCRIPT", Global.GetString(GetType(), "Roles browser tab Script"), Global.GetString(GetType(), "Script")));
                // SCHEMA has Properties, Permissions, Extended Properties and Script, so 5 entries
                // in all, and all of them are skipped in Analysts mode.
                items.Add(new SecurityClass("Browser", "SCHEMA", Global.GetString(GetType(), "Schemas browser type"), Global.GetString(GetType(), "Schemas"), Global.GetString(GetType(), "Security")));
                items.Add(new SecurityClass("Browser", "SCHEMA.PROPERTIES", Global.GetString(GetType(), "Schemas browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "SCHEMA.GRANTS", Global.GetString(GetType(), "Schemas browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
                items.Add(new SecurityClass("Browser", "SCHEMA.EXTENDEDPROPERTIES", Global.GetString(GetType(), "Schemas browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
                items.Add(new SecurityClass("Browser", "SCHEMA.SCRIPT", Global.GetString(GetType(), "Schemas browser tab Script"), Global.GetString(GetType(), "Script")));
                // The asymmetric key and certificate sections each have 4 entries. The symmetric
                // key section adds an Encryptions tab and has 5.
                items.Add(new SecurityClass("Browser", "ASYMMETRICKEY", Global.GetString(GetType(), "Asymmetric Keys browser type"), Global.GetString(GetType(), "Asymmetric Keys"), Global.GetString(GetType(), "Security")));
                items.Add(new SecurityClass("Browser", "ASYMMETRICKEY.PROPERTIES", Global.GetString(GetType(), "Asymmetric Keys browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "ASYMMETRICKEY.GRANTS", Global.GetString(GetType(), "Asymmetric Keys browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
                items.Add(new SecurityClass("Browser", "ASYMMETRICKEY.SCRIPT", Global.GetString(GetType(), "Asymmetric Keys browser tab Script"), Global.GetString(GetType(), "Script")));
                items.Add(new SecurityClass("Browser", "CERTIFICATE", Global.GetString(GetType(), "Certificates browser type"), Global.GetString(GetType(), "Certificates"), Global.GetString(GetType(), "Security")));
                items.Add(new SecurityClass("Browser", "CERTIFICATE.PROPERTIES", Global.GetString(GetType(), "Certificates browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "CERTIFICATE.GRANTS", Global.GetString(GetType(), "Certificates browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
                items.Add(new SecurityClass("Browser", "CERTIFICATE.SCRIPT", Global.GetString(GetType(), "Certificates browser tab Script"), Global.GetString(GetType(), "Script")));
                items.Add(new SecurityClass("Browser", "SYMMETRICKEY", Global.GetString(GetType(), "Symmetric Keys browser type"), Global.GetString(GetType(), "Symmetric Keys"), Global.GetString(GetType(), "Security")));
                items.Add(new SecurityClass("Browser", "SYMMETRICKEY.PROPERTIES", Global.GetString(GetType(), "Symmetric Keys browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "SYMMETRICKEY.ENCRYPTIONS", Global.GetString(GetType(), "Symmetric Keys browser tab Encryptions"), Global.GetString(GetType(), "Encryptions")));
                items.Add(new SecurityClass("Browser", "SYMMETRICKEY.GRANTS", Global.GetString(GetType(), "Symmetric Keys browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
                items.Add(new SecurityClass("Browser", "SYMMETRICKEY.SCRIPT", Global.GetString(GetType(), "Symmetric Keys browser tab Script"), Global.GetString(GetType(), "Script")));
                // Full-text catalogs, partition schemes and partition functions pass "Storage" as
                // the group string. Partition functions have only Properties and Script tabs.
                items.Add(new SecurityClass("Browser", "FULLTEXTCATALOG", Global.GetString(GetType(), "Full-Text Catalogs browser type"), Global.GetString(GetType(), "Full-Text Catalogs"), Global.GetString(GetType(), "Storage")));
                items.Add(new SecurityClass("Browser", "FULLTEXTCATALOG.PROPERTIES", Global.GetString(GetType(), "Full-Text Catalogs browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "FULLTEXTCATALOG.GRANTS", Global.GetString(GetType(), "Full-Text Catalogs browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
                items.Add(new SecurityClass("Browser", "FULLTEXTCATALOG.SCRIPT", Global.GetString(GetType(), "Full-Text Catalogs browser tab Script"), Global.GetString(GetType(), "Script")));
                items.Add(new SecurityClass("Browser", "PARTITIONSCHEME", Global.GetString(GetType(), "Partition Schemes browser type"), Global.GetString(GetType(), "Partition Schemes"), Global.GetString(GetType(), "Storage")));
                items.Add(new SecurityClass("Browser", "PARTITIONSCHEME.PROPERTIES", Global.GetString(GetType(), "Partition Schemes browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "PARTITIONSCHEME.FULLDEPENDENCES", Global.GetString(GetType(), "Partition Schemes browser tab Dependencies"), Global.GetString(GetType(), "Dependencies")));
                items.Add(new SecurityClass("Browser", "PARTITIONSCHEME.SCRIPT", Global.GetString(GetType(), "Partition Schemes browser tab Script"), Global.GetString(GetType(), "Script")));
                items.Add(new SecurityClass("Browser", "PARTITIONFUNCTION", Global.GetString(GetType(), "Partition Functions browser type"), Global.GetString(GetType(), "Partition Functions"), Global.GetString(GetType(), "Storage")));
                items.Add(new SecurityClass("Browser", "PARTITIONFUNCTION.PROPERTIES", Global.GetString(GetType(), "Partition Functions browser tab Properties"), Global.GetString(GetType(), "Properties")));
				items.Add(new SecurityClass("Browser", "PARTITIONFUNCTION.SCRIPT", Global.GetString(GetType(), "Partition Functions browser tab Script"), Global.GetString(GetType(), "Script")));
                // Logins, server roles and credentials pass "Server Security" as their group
                // string. The LOGIN section has 9 entries, including separate Server Roles, DB
                // Roles and User Mapping tabs.
                items.Add(new SecurityClass("Browser", "LOGIN", Global.GetString(GetType(), "Logins browser type"), Global.GetString(GetType(), "Logins"), Global.GetString(GetType(), "Server Security")));
                items.Add(new SecurityClass("Browser", "LOGIN.PROPERTIES", Global.GetString(GetType(), "Logins browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "LOGIN.MAPPEDCREDENTIALS", Global.GetString(GetType(), "Logins browser tab Mapped Credentials"), Global.GetString(GetType(), "Mapped Credentials")));
                items.Add(new SecurityClass("Browser", "LOGIN.SERVERROLES", Global.GetString(GetType(), "Logins browser tab Server Roles"), Global.GetString(GetType(), "Server Roles")));
                items.Add(new SecurityClass("Browser", "LOGIN.DATABASEROLES", Global.GetString(GetType(), "Logins browser tab DB Roles"), Global.GetString(GetType(), "DB Roles")));
                items.Add(new SecurityClass("Browser", "LOGIN.USERMAPPING", Global.GetString(GetType(), "Logins browser tab User Mapping"), Global.GetString(GetType(), "User Mapping")));
                items.Add(new SecurityClass("Browser", "LOGIN.OBJPERMISSIONS", Global.GetString(GetType(), "Logins browser tab Securables"), Global.GetString(GetType(), "Securables")));
                items.Add(new SecurityClass("Browser", "LOGIN.GRANTS", Global.GetString(GetType(), "Logins browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
                items.Add(new SecurityClass("Browser", "LOGIN.SCRIPT", Global.GetString(GetType(), "Logins browser tab Script"), Global.GetString(GetType(), "Script")));
                items.Add(new SecurityClass("Browser", "SERVERROLE", Global.GetString(GetType(), "Server Roles browser type"), Global.GetString(GetType(), "Server Roles"), Global.GetString(GetType(), "Server Security")));
                items.Add(new SecurityClass("Browser", "SERVERROLE.PROPERTIES", Global.GetString(GetType(), "Server Roles browser tab Properties"), Global.GetString(GetType(), "Properties")));
                // The key suffix here is FULLDEPENDENCES, but both strings passed say Members. The
                // key and the caption are set separately, so changing one does not change the
                // other.
                items.Add(new SecurityClass("Browser", "SERVERROLE.FULLDEPENDENCES", Global.GetString(GetType(), "Server Roles browser tab Members"), Global.GetString(GetType(), "Members")));
                items.Add(new SecurityClass("Browser", "SERVERROLE.OBJPERMISSIONS", Global.GetString(GetType(), "Server Roles browser tab Securables"), Global.GetString(GetType(), "Securables")));
                items.Add(new SecurityClass("Browser", "SERVERROLE.GRANTS", Global.GetString(GetType(), "Server Roles browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
                items.Add(new SecurityClass("Browser", "CREDENTIAL", Global.GetString(GetType(), "Credentials browser type"), Global.GetString(GetType(), "Credentials"), Global.GetString(GetType(), "Server Security")));
                items.Add(new SecurityClass("Browser", "CREDENTIAL.PROPERTIES", Global.GetString(GetType(), "Credentials browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "CREDENTIAL.SCRIPT", Global.GetString(GetType(), "Credentials browser tab Script"), Global.GetString(GetType(), "Script")));
                // The key has a hyphen, "SERVER-TRIGGER", and the tab keys repeat it before the
                // dot, for example "SERVER-TRIGGER.DDLTRIGGEREVENTS". The group string is "Server
                // Objects".
                items.Add(new SecurityClass("Browser", "SERVER-TRIGGER", Global.GetString(GetType(), "Server Triggers browser type"), Global.GetString(GetType(), "Server Triggers"), Global.GetString(GetType(), "Server Objects")));
                items.Add(new SecurityClass("Browser", "SERVER-TRIGGER.PROPERTIES", Global.GetString(GetType(), "Server Triggers browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "SERVER-TRIGGER.DDLTRIGGEREVENTS", Global.GetString(GetType(), "Server Triggers browser tab Events"), Global.GetString(GetType(), "Events")));
                items.Add(new SecurityClass("Browser", "SERVER-TRIGGER.SCRIPT", Global.GetString(GetType(), "Server Triggers browser tab Script"), Global.GetString(GetType(), "Script")));
                // Assemblies use the "Programmability" group string, like procedures and
                // functions. They are placed inside the Analysts-excluded block, not next to the
                // other Programmability types.
                items.Add(new SecurityClass("Browser", "ASSEMBLY", Global.GetString(GetType(), "Assemblies browser type"), Global.GetString(GetType(), "Assemblies"), Global.GetString(GetType(), "Programmability")));
                items.Add(new SecurityClass("Browser", "ASSEMBLY.PROPERTIES", Global.GetString(GetType(), "Assemblies browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "ASSEMBLY.FULLDEPENDENCES", Global.GetString(GetType(), "Assemblies browser tab Dependencies"), Global.GetString(GetType(), "Dependencies")));
                items.Add(new SecurityClass("Browser", "ASSEMBLY.GRANTS", Global.GetString(GetType(), "Assemblies browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
                items.Add(new SecurityClass("Browser", "ASSEMBLY.EXTENDEDPROPERTIES", Global.GetString(GetType(), "Assemblies browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
                items.Add(new SecurityClass("Browser", "ASSEMBLY.SCRIPT", Global.GetString(GetType(), "Assemblies browser tab Script"), Global.GetString(GetType(), "Script")));
            }
			// SEQUENCE is added in both modes, right after the excluded block closes. This shows
			// that the blocks are cut by the isAnalysts test and not by group string.
			items.Add(new SecurityClass("Browser", "SEQUENCE", Global.GetString(GetType(), "Sequences browser type"), Global.GetString(GetType(), "Sequences"), Global.GetString(GetType(), "Programmability")));
            // string.Format places "SEQUENCE" into "{0}.PROPERTIES", which gives
            // "SEQUENCE.PROPERTIES". This is the same key shape as the literal keys elsewhere. The
            // lookup key passed is "Sequence Properties" and does not follow the "browser tab"
            // wording used by the other entries.
            items.Add(new SecurityClass("Browser", string.Format("{0}.PROPERTIES", "SEQUENCE"), Global.GetString(GetType(), "Sequence Properties"), Global.GetString(GetType(), "Sequences")));
            // Formats to "SEQUENCE.SCRIPT" in the same way. The SEQUENCE section has 3 entries in
            // both modes.
            items.Add(new SecurityClass("Browser", string.Format("{0}.SCRIPT", "SEQUENCE"), Global.GetString(GetType(), "Sequence Script"), Global.GetString(GetType(), "Script")));
            // The LINKEDSERVER section has 4 entries, including an Objects tab, and is added in
            // both modes under the "Server Objects" group string. SERVER-TRIGGER and CREDENTIAL
            // sit inside the excluded block.
            items.Add(new SecurityClass("Browser", "LINKEDSERVER", Global.GetString(GetType(), "Linked Servers browser type"), Global.GetString(GetType(), "Linked Servers"), Global.GetString(GetType(), "Server Objects")));
            items.Add(new SecurityClass("Browser", "LINKEDSERVER.PROPERTIES", Global.GetString(GetType(), "Linked Servers browser tab Properties"), Global.GetString(GetType(), "Properties")));
            items.Add(new SecurityClass("Browser", "LINKEDSERVER.OBJECTS", Global.GetString(GetType(), "Linked Servers browser tab Objects"), Global.GetString(GetType(), "Objects")));
            items.Add(new SecurityClass("Browser", "LINKEDSERVER.SCRIPT", Global.GetString(GetType(), "Linked Servers browser tab Script"), Global.GetString(GetType(), "Script")));
            // The second large excluded block covers database triggers, user data types, rules,
            // defaults and all Management types. None of them is listed when the Analysts check is
            // true.
            if (!isAnalysts)
            {
                // Like SERVER-TRIGGER, this key uses a hyphen, "DATABASE-TRIGGER". Its Events tab
                // uses the same DDLTRIGGEREVENTS suffix as server triggers.
                items.Add(new SecurityClass("Browser", "DATABASE-TRIGGER", Global.GetString(GetType(), "Database Triggers browser type"), Global.GetString(GetType(), "Database Triggers"), Global.GetString(GetType(), "Programmability")));
                items.Add(new SecurityClass("Browser", "DATABASE-TRIGGER.PROPERTIES", Global.GetString(GetType(), "Database Triggers browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "DATABASE-TRIGGER.DDLTRIGGEREVENTS", Global.GetString(GetType(), "Database Triggers browser tab Events"), Global.GetString(GetType(), "Events")));
                items.Add(new SecurityClass("Browser", "DATABASE-TRIGGER.EXTENDEDPROPERTIES", Global.GetString(GetType(), "Database Triggers browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
                items.Add(new SecurityClass("Browser", "DATABASE-TRIGGER.SCRIPT", Global.GetString(GetType(), "Database Triggers browser tab Script"), Global.GetString(GetType(), "Script")));
                // The UDDT section has 6 entries: Properties, Dependencies, Permissions, Extended
                // Properties and Script after the type entry.
                items.Add(new SecurityClass("Browser", "UDDT", Global.GetString(GetType(), "UDDTs browser type"), Global.GetString(GetType(), "UDDTs"), Global.GetString(GetType(), "Programmability")));
                items.Add(new SecurityClass("Browser", "UDDT.PROPERTIES", Global.GetString(GetType(), "UDDTs browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "UDDT.FULLDEPENDENCES", Global.GetString(GetType(), "UDDTs browser tab Dependencies"), Global.GetString(GetType(), "Dependencies")));
                items.Add(new SecurityClass("Browser", "UDDT.GRANTS", Global.GetString(GetType(), "UDDTs browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
                items.Add(new SecurityClass("Browser", "UDDT.EXTENDEDPROPERTIES", Global.GetString(GetType(), "UDDTs browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
                items.Add(new SecurityClass("Browser", "UDDT.SCRIPT", Global.GetString(GetType(), "UDDTs browser tab Script"), Global.GetString(GetType(), "Script")));
                // The rule tab for bound columns uses the suffix COLUMNS. The matching default tab
                // further down uses BOUNDCOLUMNS, even though both have the caption "Bound
                // Columns", so the two keys are not parallel.
                items.Add(new SecurityClass("Browser", "RULE", Global.GetString(GetType(), "Rules browser type"), Global.GetString(GetType(), "Rules"), Global.GetString(GetType(), "Programmability")));
                items.Add(new SecurityClass("Browser", "RULE.PROPERTIES", Global.GetString(GetType(), "Rules browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "RULE.COLUMNS", Global.GetString(GetType(), "Rules browser tab Bound Columns"), Global.GetString(GetType(), "Bound Columns")));
                items.Add(new SecurityClass("Browser", "RULE.DATATYPES", Global.GetString(GetType(), "Rules browser tab Bound Data Types"), Global.GetString(GetType(), "Bound Data Types")));
                items.Add(new SecurityClass("Browser", "RULE.EXTENDEDPROPERTIES", Global.GetString(GetType(), "Rules browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
                items.Add(new SecurityClass("Browser", "RULE.SCRIPT", Global.GetString(GetType(), "Rules browser tab Script"), Global.GetString(GetType(), "Script")));
                // The DEFAULT section has 6 entries. Its bound data types tab uses the suffix
                // DATATYPES, the same as the one for rules.
                items.Add(new SecurityClass("Browser", "DEFAULT", Global.GetString(GetType(), "Defaults browser type"), Global.GetString(GetType(), "Defaults"), Global.GetString(GetType(), "Programmability")));
                items.Add(new SecurityClass("Browser", "DEFAULT.PROPERTIES", Global.GetString(GetType(), "Defaults browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "DEFAULT.BOUNDCOLUMNS", Global.GetString(GetType(), "Defaults browser tab Bound Columns"), Global.GetString(GetType(), "Bound Columns")));
                items.Add(new SecurityClass("Browser", "DEFAULT.DATATYPES", Global.GetString(GetType(), "Defaults browser tab Bound Data Types"), Global.GetString(GetType(), "Bound Data Types")));
                items.Add(new SecurityClass("Browser", "DEFAULT.EXTENDEDPROPERTIES", Global.GetString(GetType(), "Defaults browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
                items.Add(new SecurityClass("Browser", "DEFAULT.SCRIPT", Global.GetString(GetType(), "Defaults browser tab Script"), Global.GetString(GetType(), "Script")));
                // The Management types start here, each passing "Management" as the group string.
                // Maintenance plans have Properties, History, Databases and Jobs tabs.
                items.Add(new SecurityClass("Browser", "MAINTPLAN", Global.GetString(GetType(), "Maintenance Plans browser type"), Global.GetString(GetType(), "Maintenance Plans"), Global.GetString(GetType(), "Management")));
                items.Add(new SecurityClass("Browser", "MAINTPLAN.PROPERTIES", Global.GetString(GetType(), "Maintenance Plans browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "MAINTPLAN.HISTORY", Global.GetString(GetType(), "Maintenance Plans browser tab History"), Global.GetString(GetType(), "History")));
                items.Add(new SecurityClass("Browser", "MAINTPLAN.DATABASES", Global.GetString(GetType(), "Maintenance Plans browser tab Databases"), Global.GetString(GetType(), "Databases")));
                items.Add(new SecurityClass("Browser", "MAINTPLAN.JOBS", Global.GetString(GetType(), "Maintenance Plans browser tab Jobs"), Global.GetString(GetType(), "Jobs")));
                // The single tab key for SQL Server logs ends in "0" rather than a word, and its
                // caption is "Contents". The exact string is produced as written.
                items.Add(new SecurityClass("Browser", "SQLSERVERERRORLOG", Global.GetString(GetType(), "SQL Server Logs browser type"), Global.GetString(GetType(), "SQL Server Logs"), Global.GetString(GetType(), "Management")));
                items.Add(new SecurityClass("Browser", "SQLSERVERERRORLOG.0", Global.GetString(GetType(), "SQL Server Logs browser tab Contents"), Global.GetString(GetType(), "Contents")));
                // The Events tab key suffix is spelled TRACEVENTS, without the second E that
                // appears in DDLTRIGGEREVENTS. Any key comparison against it has to use this exact
                // spelling.
                items.Add(new SecurityClass("Browser", "TRACE", Global.GetString(GetType(), "Traces browser type"), Global.GetString(GetType(), "Traces"), Global.GetString(GetType(), "Management")));
                items.Add(new SecurityClass("Browser", "TRACE.PROPERTIES", Global.GetString(GetType(), "Traces browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "TRACE.TRACEVENTS", Global.GetString(GetType(), "Traces browser tab Events"), Global.GetString(GetType(), "Events")));
                items.Add(new SecurityClass("Browser", "TRACE.DATA", Global.GetString(GetType(), "Traces browser tab Data"), Global.GetString(GetType(), "Data")));
                // SQL Mail and DB Mail each get only a type entry, with no tab entries under their
                // names.
                items.Add(new SecurityClass("Browser", "SQLMAIL", Global.GetString(GetType(), "SQL Mail browser type"), Global.GetString(GetType(), "SQL Mail"), Global.GetString(GetType(), "Management")));
				items.Add(new SecurityClass("Browser", "DBMAIL", Global.GetString(GetType(), "DB Mail browser type"), Global.GetString(GetType(), "DB Mail"), Global.GetString(GetType(), "Management")));
                // The resource governor type uses the key RESOURCEPOOL, while its strings say
                // Resource Governor. It has Properties, Workloads and Script tabs, so 4 entries in
                // all.
                items.Add(new SecurityClass("Browser", "RESOURCEPOOL", Global.GetString(GetType(), "Resource Governor browser type"), Global.GetString(GetType(), "Resource Governor"), Global.GetString(GetType(), "Management")));
                items.Add(new SecurityClass("Browser", "RESOURCEPOOL.PROPERTIES", Global.GetString(GetType(), "Resource Governor browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "RESOURCEPOOL.WORKLOAD", Global.GetString(GetType(), "Resource Governor browser tab Workloads"), Global.GetString(GetType(), "Workloads")));
                items.Add(new SecurityClass("Browser", "RESOURCEPOOL.SCRIPT", Global.GetString(GetType(), "Resource Governor browser tab Script"), Global.GetString(GetType(), "Script")));
            }
            // The AGENT type entry sits between two conditional blocks and is added in both modes.
            // In Analysts mode it is the only entry with the "Agent" group string, and it has no
            // tabs.
            items.Add(new SecurityClass("Browser", "AGENT", Global.GetString(GetType(), "SQL Server Agent browser type"), Global.GetString(GetType(), "SQL Server Agent"), Global.GetString(GetType(), "Agent")));
            // Alerts, operators, jobs and agent error logs are all excluded together, so Analysts
            // mode lists none of the Agent child types.
            if (!isAnalysts)
            {
                items.Add(new SecurityClass("Browser", "ALERT", Global.GetString(GetType(), "Alerts browser type"), Global.GetString(GetType(), "Alerts"), Global.GetString(GetType(), "Agent")));
                items.Add(new SecurityClass("Browser", "ALERT.PROPERTIES", Global.GetString(GetType(), "Alerts browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "ALERT.SCRIPT", Global.GetString(GetType(), "Alerts browser tab Script"), Global.GetString(GetType(), "Script")));
                items.Add(new SecurityClass("Browser", "OPERATOR", Global.GetString(GetType(), "Operators browser type"), Global.GetString(GetType(), "Operators"), Global.GetString(GetType(), "Agent")));
                items.Add(new SecurityClass("Browser", "OPERATOR.PROPERTIES", Global.GetString(GetType(), "Operators browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "OPERATOR.SCRIPT", Global.GetString(GetType(), "Operators browser tab Script"), Global.GetString(GetType(), "Script")));
                // The JOB section has 7 entries. Its tab suffixes carry a JOB prefix, such as
                // JOBSTEPS and JOBHISTORY, unlike the plain suffixes used elsewhere.
                items.Add(new SecurityClass("Browser", "JOB", Global.GetString(GetType(), "Jobs browser type"), Global.GetString(GetType(), "Jobs"), Global.GetString(GetType(), "Agent")));
                items.Add(new SecurityClass("Browser", "JOB.PROPERTIES", Global.GetString(GetType(), "Jobs browser tab Properties"), Global.GetString(GetType(), "Properties")));
                items.Add(new SecurityClass("Browser", "JOB.JOBSTEPS", Global.GetString(GetType(), "Jobs browser tab Steps"), Global.GetString(GetType(), "Steps")));
                items.Add(new SecurityClass("Browser", "JOB.JOBSCHEDULES", Global.GetString(GetType(), "Jobs browser tab Schedules"), Global.GetString(GetType(), "Schedules")));
                items.Add(new SecurityClass("Browser", "JOB.JOBALERTS", Global.GetString(GetType(), "Jobs browser tab Alerts"), Global.GetString(GetType(), "Alerts")));
                items.Add(new SecurityClass("Browser", "JOB.JOBHISTORY", Global.GetString(GetType(), "Jobs browser tab History"), Global.GetString(GetType(), "History")));
                items.Add(new SecurityClass("Browser", "JOB.SCRIPT", Global.GetString(GetType(), "Jobs browser tab Script"), Global.GetString(GetType(), "Script")));
                // Like SQLSERVERERRORLOG, the agent error log's single tab key ends in "0" with
                // the caption "Contents".
                items.Add(new SecurityClass("Browser", "AGENTERRORLOG", Global.GetString(GetType(), "Error Logs browser type"), Global.GetString(GetType(), "Error Logs"), Global.GetString(GetType(), "Agent")));
                items.Add(new SecurityClass("Browser", "AGENTERRORLOG.0", Global.GetString(GetType(), "Error Logs browser tab Contents"), Global.GetString(GetType(), "Contents")));
            }
			
			// Returns the collection as built, with entries in the order they were added. It is
			// never null, because it is created at the start of the method and nothing reassigns
			// it.
			return items;
		}

		#endregion
	}
}
