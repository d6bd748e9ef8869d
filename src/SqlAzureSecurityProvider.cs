/*
 * Builds the list of access-control entries for the object browser on SQL Azure connections, one
 * entry per object type and one per tab of that type. Each entry's key is either a bare type name,
 * such as "TABLE", or the type name plus a dot and a tab name, such as "TABLE.COLUMNS". Its
 * display texts are fetched through Global.GetString using this class's type and a descriptive
 * key. The whole list is built in one method call. The only input that changes its contents is the
 * result of MapValidation.IsAnalystsApp, which drops the database trigger and user-defined data
 * type groups.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;

using Quest.Toad.Gui;
using Quest.Toad.Security;
using Quest.Toad.Map;
using Quest.Toad.Util;

using Quest.Toad.Db;

namespace Quest.Toad.SqlServer {
  /// <summary>
  /// Provides user privileges.
  /// </summary>
  public sealed class SqlAzureSecurityProvider : ISecurityProvider {
    /// <summary>
    /// The class holds no fields, so construction sets up nothing, and any instance behaves the
    /// same as any other.
    /// </summary>
    public SqlAzureSecurityProvider() {
    }

    /// <summary>
    /// Appends entries in the order written: 75 when IsAnalystsApp is false, and 67 when it is
    /// true, since the skipped block adds 4 database trigger and 4 UDDT entries.
    /// </summary>
    public SecurityClassCollection GetSecurityClasses(string type, Quest.Toad.Db.IConnection connection) {
      // A new collection is created on every call, so a caller that edits the result does not
      // affect later calls.
      SecurityClassCollection securityclasses = new SecurityClassCollection();

      // Read once before any entry is added, so the whole list is built against the same answer.
      bool isAnalysts = MapValidation.IsAnalystsApp();

      // Adding the specific combinations of types and tabs for SQL Azure.

      //BROWSER.

      // Table.
      securityclasses.Add(new SecurityClass("Browser", "TABLE", Global.GetString(GetType(), "Tables browser type"), Global.GetString(GetType(), "Tables")));
      // Tab entries use the four-argument form: the "Browser" category, the "TYPE.TAB" key, a
      // descriptive text and a short tab label. Only some type-level entries pass a fifth text.
      securityclasses.Add(new SecurityClass("Browser", "TABLE.PROPERTIES", Global.GetString(GetType(), "Tables browser tab Properties"), Global.GetString(GetType(), "Properties")));
      securityclasses.Add(new SecurityClass("Browser", "TABLE.COLUMNS", Global.GetString(GetType(), "Tables browser tab Columns"), Global.GetString(GetType(), "Columns")));
      // The key ends in DATA and the label is "Data"; in most places the tab suffix and its label
      // match, but not everywhere.
      securityclasses.Add(new SecurityClass("Browser", "TABLE.DATA", Global.GetString(GetType(), "Tables browser tab Data"), Global.GetString(GetType(), "Data")));
      securityclasses.Add(new SecurityClass("Browser", "TABLE.INDEXES", Global.GetString(GetType(), "Tables browser tab Indexes"), Global.GetString(GetType(), "Indexes")));
      securityclasses.Add(new SecurityClass("Browser", "TABLE.CONSTRAINTS", Global.GetString(GetType(), "Tables browser tab Constraints"), Global.GetString(GetType(), "Constraints")));
      securityclasses.Add(new SecurityClass("Browser", "TABLE.TRIGGERS", Global.GetString(GetType(), "Tables browser tab Triggers"), Global.GetString(GetType(), "Triggers")));
      // The key suffix is GRANTS while the texts say "Permissions"; other types follow the same
      // GRANTS-to-Permissions pairing.
      securityclasses.Add(new SecurityClass("Browser", "TABLE.GRANTS", Global.GetString(GetType(), "Tables browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
      securityclasses.Add(new SecurityClass("Browser", "TABLE.SCRIPT", Global.GetString(GetType(), "Tables browser tab Script"), Global.GetString(GetType(), "Script")));

      // View.
      securityclasses.Add(new SecurityClass("Browser", "VIEW", Global.GetString(GetType(), "Views browser type"), Global.GetString(GetType(), "Views")));
      // Views get the same tabs as tables except Constraints, giving 8 view entries against 9 for
      // tables.
      securityclasses.Add(new SecurityClass("Browser", "VIEW.PROPERTIES", Global.GetString(GetType(), "Views browser tab Properties"), Global.GetString(GetType(), "Properties")));
      securityclasses.Add(new SecurityClass("Browser", "VIEW.COLUMNS", Global.GetString(GetType(), "Views browser tab Columns"), Global.GetString(GetType(), "Columns")));
      securityclasses.Add(new SecurityClass("Browser", "VIEW.DATA", Global.GetString(GetType(), "Views browser tab Data"), Global.GetString(GetType(), "Data")));
      // Views also get their own Indexes and Triggers tab entries, separate from the TABLE.INDEXES
      // and TABLE.TRIGGERS keys.
      securityclasses.Add(new SecurityClass("Browser", "VIEW.INDEXES", Global.GetString(GetType(), "Views browser tab Indexes"), Global.GetString(GetType(), "Indexes")));
      securityclasses.Add(new SecurityClass("Browser", "VIEW.TRIGGERS", Global.GetString(GetType(), "Views browser tab Triggers"), Global.GetString(GetType(), "Triggers")));
      securityclasses.Add(new SecurityClass("Browser", "VIEW.GRANTS", Global.GetString(GetType(), "Views browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
      securityclasses.Add(new SecurityClass("Browser", "VIEW.SCRIPT", Global.GetString(GetType(), "Views browser tab Script"), Global.GetString(GetType(), "Script")));

      // Index.
      securityclasses.Add(new SecurityClass("Browser", "INDEX", Global.GetString(GetType(), "Indexes browser type"), Global.GetString(GetType(), "Indexes")));
      // Indexes have Properties, Extended Properties and Script tabs but no Permissions tab.
      securityclasses.Add(new SecurityClass("Browser", "INDEX.PROPERTIES", Global.GetString(GetType(), "Indexes browser tab Properties"), Global.GetString(GetType(), "Properties")));
      // This is the only tab in the method whose key suffix is EXTENDEDPROPERTIES.
      securityclasses.Add(new SecurityClass("Browser", "INDEX.EXTENDEDPROPERTIES", Global.GetString(GetType(), "Indexes browser tab Extended Properties"), Global.GetString(GetType(), "Extended Properties")));
      securityclasses.Add(new SecurityClass("Browser", "INDEX.SCRIPT", Global.GetString(GetType(), "Indexes browser tab Script"), Global.GetString(GetType(), "Script")));

      // Database.
      securityclasses.Add(new SecurityClass("Browser", "DATABASE", Global.GetString(GetType(), "Databases browser type"), Global.GetString(GetType(), "Databases")));
      // The type-level DATABASE entry above uses the four-argument form, so no group text is
      // passed for it.
      securityclasses.Add(new SecurityClass("Browser", "DATABASE.PROPERTIES", Global.GetString(GetType(), "Databases browser tab Properties"), Global.GetString(GetType(), "Properties")));
      // Options is a tab that only the database type gets in this list.
      securityclasses.Add(new SecurityClass("Browser", "DATABASE.OPTIONS", Global.GetString(GetType(), "Databases browser tab Options"), Global.GetString(GetType(), "Options")));
      securityclasses.Add(new SecurityClass("Browser", "DATABASE.GRANTS", Global.GetString(GetType(), "Databases browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
      securityclasses.Add(new SecurityClass("Browser", "DATABASE.SCRIPT", Global.GetString(GetType(), "Databases browser tab Script"), Global.GetString(GetType(), "Script")));

      // Stored Procedure.
      securityclasses.Add(new SecurityClass("Browser", "STOREDPROC", Global.GetString(GetType(), "Stored Procedures browser type"), Global.GetString(GetType(), "Stored Procedures"),
        Global.GetString(GetType(), "Programmability")));
      // STOREDPROC is one of the types whose type-level entry passes "Programmability" as a fifth
      // text; its tab entries pass only four.
      securityclasses.Add(new SecurityClass("Browser", "STOREDPROC.PROPERTIES", Global.GetString(GetType(), "Stored Procedures browser tab Properties"), Global.GetString(GetType(), "Properties")));
      // The key suffix is PARAMS and the label is "Parameters"; UDF uses the same pairing.
      securityclasses.Add(new SecurityClass("Browser", "STOREDPROC.PARAMS", Global.GetString(GetType(), "Stored Procedures browser tab Parameters"), Global.GetString(GetType(), "Parameters")));
      securityclasses.Add(new SecurityClass("Browser", "STOREDPROC.GRANTS", Global.GetString(GetType(), "Stored Procedures browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
      securityclasses.Add(new SecurityClass("Browser", "STOREDPROC.SCRIPT", Global.GetString(GetType(), "Stored Procedures browser tab Script"), Global.GetString(GetType(), "Script")));

      // Extended Stored Procedure.
      securityclasses.Add(new SecurityClass("Browser", "EXSTOREDPROC", Global.GetString(GetType(), "Extended Stored Procedures browser type"), Global.GetString(GetType(), "Extended Stored Procedures"),
        Global.GetString(GetType(), "Programmability")));
      // Extended stored procedures get just Properties and Permissions tabs, with no Script tab,
      // giving 3 entries including the type entry.
      securityclasses.Add(new SecurityClass("Browser", "EXSTOREDPROC.PROPERTIES", Global.GetString(GetType(), "Extended Stored Procedures browser tab Properties"), Global.GetString(GetType(), "Properties")));
      securityclasses.Add(new SecurityClass("Browser", "EXSTOREDPROC.GRANTS", Global.GetString(GetType(), "Extended Stored Procedures browser tab Permissions"), Global.GetString(GetType(), "Permissions")));

      // User Defined Function.
      securityclasses.Add(new SecurityClass("Browser", "UDF", Global.GetString(GetType(), "Functions browser type"), Global.GetString(GetType(), "Functions"), Global.GetString(GetType(), "Programmability")));
      // UDF tabs match the stored procedure tabs one for one: Properties, Parameters, Permissions
      // and Script.
      securityclasses.Add(new SecurityClass("Browser", "UDF.PROPERTIES", Global.GetString(GetType(), "Functions browser tab Properties"), Global.GetString(GetType(), "Properties")));
      securityclasses.Add(new SecurityClass("Browser", "UDF.PARAMS", Global.GetString(GetType(), "Functions browser tab Parameters"), Global.GetString(GetType(), "Parameters")));
      securityclasses.Add(new SecurityClass("Browser", "UDF.GRANTS", Global.GetString(GetType(), "Functions browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
      securityclasses.Add(new SecurityClass("Browser", "UDF.SCRIPT", Global.GetString(GetType(), "Functions browser tab Script"), Global.GetString(GetType(), "Script")));

      // When IsAnalystsApp returns true, this block is skipped. Database triggers and user-defined
      // data types then get no entries at all, neither at type level nor for their tabs.
      if (!isAnalysts) {
        // Database Trigger.
        securityclasses.Add(new SecurityClass("Browser", "DATABASE-TRIGGER", Global.GetString(GetType(), "Database Triggers browser type"), Global.GetString(GetType(), "Database Triggers"),
          Global.GetString(GetType(), "Programmability")));
        // The hyphen in DATABASE-TRIGGER keeps these keys apart from the DATABASE keys. For
        // example, DATABASE-TRIGGER.PROPERTIES and DATABASE.PROPERTIES stay distinct strings.
        securityclasses.Add(new SecurityClass("Browser", "DATABASE-TRIGGER.PROPERTIES", Global.GetString(GetType(), "Database Triggers browser tab Properties"), Global.GetString(GetType(), "Properties")));
        // The key suffix is DDLTRIGGEREVENTS while the label reads only "Events".
        securityclasses.Add(new SecurityClass("Browser", "DATABASE-TRIGGER.DDLTRIGGEREVENTS", Global.GetString(GetType(), "Database Triggers browser tab Events"), Global.GetString(GetType(), "Events")));
        securityclasses.Add(new SecurityClass("Browser", "DATABASE-TRIGGER.SCRIPT", Global.GetString(GetType(), "Database Triggers browser tab Script"), Global.GetString(GetType(), "Script")));

        // UDDT (User Defined Data Type).
        securityclasses.Add(new SecurityClass("Browser", "UDDT", Global.GetString(GetType(), "UDDTs browser type"), Global.GetString(GetType(), "UDDTs"),
          Global.GetString(GetType(), "Programmability")));
        // UDDT tabs are Properties, Permissions and Script, so this type adds 4 entries counting
        // the type entry.
        securityclasses.Add(new SecurityClass("Browser", "UDDT.PROPERTIES", Global.GetString(GetType(), "UDDTs browser tab Properties"), Global.GetString(GetType(), "Properties")));
        securityclasses.Add(new SecurityClass("Browser", "UDDT.GRANTS", Global.GetString(GetType(), "UDDTs browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
        securityclasses.Add(new SecurityClass("Browser", "UDDT.SCRIPT", Global.GetString(GetType(), "UDDTs browser tab Script"), Global.GetString(GetType(), "Script")));
      }

      // System Data Type.
      securityclasses.Add(new SecurityClass("Browser", "SYSDATATYPE", Global.GetString(GetType(), "System Data Types browser type"), Global.GetString(GetType(), "System Data Types"),
        Global.GetString(GetType(), "Programmability")));
      // System data types have only a Properties tab, so this group adds 2 entries.
      securityclasses.Add(new SecurityClass("Browser", "SYSDATATYPE.PROPERTIES", Global.GetString(GetType(), "System Data Types browser tab Properties"), Global.GetString(GetType(), "Properties")));

      // Synonym.
      securityclasses.Add(new SecurityClass("Browser", "SYNONYM", Global.GetString(GetType(), "Synonyms browser type"), Global.GetString(GetType(), "Synonyms")));
      // Synonyms use the four-argument form at type level, and their tabs are Properties,
      // Permissions and Script.
      securityclasses.Add(new SecurityClass("Browser", "SYNONYM.PROPERTIES", Global.GetString(GetType(), "Synonyms browser tab Properties"), Global.GetString(GetType(), "Properties")));
      securityclasses.Add(new SecurityClass("Browser", "SYNONYM.GRANTS", Global.GetString(GetType(), "Synonyms browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
      securityclasses.Add(new SecurityClass("Browser", "SYNONYM.SCRIPT", Global.GetString(GetType(), "Synonyms browser tab Script"), Global.GetString(GetType(), "Script")));

      // User.
      securityclasses.Add(new SecurityClass("Browser", "USER", Global.GetString(GetType(), "Users browser type"), Global.GetString(GetType(), "Users"), Global.GetString(GetType(), "Security")));
      // User entries come after the "Security" group text given on the USER type entry; ROLE and
      // SCHEMA pass the same text.
      securityclasses.Add(new SecurityClass("Browser", "USER.PROPERTIES", Global.GetString(GetType(), "Users browser tab Properties"), Global.GetString(GetType(), "Properties")));
      securityclasses.Add(new SecurityClass("Browser", "USER.ROLES", Global.GetString(GetType(), "Users browser tab Roles"), Global.GetString(GetType(), "Roles")));
      // The key suffix is USERSCHEMASOWNED here but ROLESCHEMASOWNED for roles, though both tabs
      // are labelled "Schemas Owned".
      securityclasses.Add(new SecurityClass("Browser", "USER.USERSCHEMASOWNED", Global.GetString(GetType(), "Users browser tab Schemas Owned"), Global.GetString(GetType(), "Schemas Owned")));
      // OBJPERMISSIONS is shown as "Securables", separate from the GRANTS tab shown as
      // "Permissions"; roles use the same pair.
      securityclasses.Add(new SecurityClass("Browser", "USER.OBJPERMISSIONS", Global.GetString(GetType(), "Users browser tab Securables"), Global.GetString(GetType(), "Securables")));
      securityclasses.Add(new SecurityClass("Browser", "USER.GRANTS", Global.GetString(GetType(), "Users browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
      securityclasses.Add(new SecurityClass("Browser", "USER.SCRIPT", Global.GetString(GetType(), "Users browser tab Script"), Global.GetString(GetType(), "Script")));

      // Role.
      securityclasses.Add(new SecurityClass("Browser", "ROLE", Global.GetString(GetType(), "Roles browser type"), Global.GetString(GetType(), "Roles"), Global.GetString(GetType(), "Security")));
      // Roles get 7 entries like users. ROLEMEMBERS takes the place of the user's ROLES tab.
      securityclasses.Add(new SecurityClass("Browser", "ROLE.PROPERTIES", Global.GetString(GetType(), "Roles browser tab Properties"), Global.GetString(GetType(), "Properties")));
      // The key suffix is ROLEMEMBERS and the label is "Role Members".
      securityclasses.Add(new SecurityClass("Browser", "ROLE.ROLEMEMBERS", Global.GetString(GetType(), "Roles browser tab Role Members"), Global.GetString(GetType(), "Role Members")));
      securityclasses.Add(new SecurityClass("Browser", "ROLE.ROLESCHEMASOWNED", Global.GetString(GetType(), "Roles browser tab Schemas Owned"), Global.GetString(GetType(), "Schemas Owned")));
      securityclasses.Add(new SecurityClass("Browser", "ROLE.OBJPERMISSIONS", Global.GetString(GetType(), "Roles browser tab Securables"), Global.GetString(GetType(), "Securables")));
      securityclasses.Add(new SecurityClass("Browser", "ROLE.GRANTS", Global.GetString(GetType(), "Roles browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
      securityclasses.Add(new SecurityClass("Browser", "ROLE.SCRIPT", Global.GetString(GetType(), "Roles browser tab Script"), Global.GetString(GetType(), "Script")));

      // Schema.
      securityclasses.Add(new SecurityClass("Browser", "SCHEMA", Global.GetString(GetType(), "Schemas browser type"), Global.GetString(GetType(), "Schemas"), Global.GetString(GetType(), "Security")));
      // Schemas have Properties, Permissions and Script tabs, giving 4 entries with the type
      // entry.
      securityclasses.Add(new SecurityClass("Browser", "SCHEMA.PROPERTIES", Global.GetString(GetType(), "Schemas browser tab Properties"), Global.GetString(GetType(), "Properties")));
      securityclasses.Add(new SecurityClass("Browser", "SCHEMA.GRANTS", Global.GetString(GetType(), "Schemas browser tab Permissions"), Global.GetString(GetType(), "Permissions")));
      securityclasses.Add(new SecurityClass("Browser", "SCHEMA.SCRIPT", Global.GetString(GetType(), "Schemas browser tab Script"), Global.GetString(GetType(), "Script")));

      // Login.
      securityclasses.Add(new SecurityClass("Browser", "LOGIN", Global.GetString(GetType(), "Logins browser type"), Global.GetString(GetType(), "Logins"), Global.GetString(GetType(), "Server Security")));
      // LOGIN passes "Server Security" as its fifth text rather than "Security", and has only
      // Properties and Script tabs.
      securityclasses.Add(new SecurityClass("Browser", "LOGIN.PROPERTIES", Global.GetString(GetType(), "Logins browser tab Properties"), Global.GetString(GetType(), "Properties")));
      securityclasses.Add(new SecurityClass("Browser", "LOGIN.SCRIPT", Global.GetString(GetType(), "Logins browser tab Script"), Global.GetString(GetType(), "Script")));

      // Firewall rule.
      securityclasses.Add(new SecurityClass("Browser", "FIREWALL", Global.GetString(GetType(), "Firewall browser type"), Global.GetString(GetType(), "Firewall"), Global.GetString(GetType(), "Server Security")));

      // The last entry added is the single FIREWALL entry, which has no tab entries, so the
      // collection ends with it.
      return securityclasses;
    }

  }
}
