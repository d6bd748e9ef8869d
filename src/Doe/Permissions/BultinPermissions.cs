/*
 * Holds fixed tables of permission codes for each kind of securable and server version, and turns
 * a code into the T-SQL keyword that GRANT, DENY and REVOKE use. GetObjectPermissions picks the
 * list. Servers before major version 9 get the short numeric lists through
 * GetObjectPermissions2000; later servers get the letter codes of their kind, plus the codes added
 * on versions 10 and 11. IsServerPermissions decides, from a location or a kind, whether a
 * securable's permissions belong to the server. GetPermissionKeyword looks up codes of both
 * schemes in one case-insensitive dictionary. All members are static and read-only, built once
 * when the type is first used.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using CommonUtils = Quest.Toad.SqlServer.Common.Utils;

namespace Quest.Toad.SqlServer.Doe.Permissions
{
    /// <summary>
    /// The permissions the server has for each kind of securable, by their codes in
    /// sys.database_permissions and sys.server_permissions (SL, IN, UP, ...); SQL Server 2000
    /// names object and statement permissions by the numeric codes of sysprotects (193, 195,
    /// ...). Also the T-SQL keywords the codes stand for in GRANT, DENY and REVOKE.
    /// </summary>
    public static class BultinPermissions
    {
        #region Lists

        /// <summary>
        /// The permissions that can be set on single columns (SQL Server 2005 and later).
        /// </summary>
        public static readonly string[] ColumnPermissions = new string[] { "SL", "UP", "RF" };

        /// <summary>
        /// The permissions that can be set on single columns on SQL Server 2000.
        /// </summary>
        public static readonly string[] ColumnPermissions2000 = new string[] { "193", "197", "26" };

        /// <summary>
        /// Numeric codes for tables and views. By the keyword dictionary below they read SELECT,
        /// INSERT, UPDATE, DELETE and REFERENCES, so ColumnPermissions2000 is the column-level
        /// subset of this list.
        /// </summary>
        private static readonly string[] s_tablePermissions2000 = new string[] { "193", "195", "197", "196", "26" };
        private static readonly string[] s_procedurePermissions2000 = new string[] { "224" };
        /// <summary>
        /// Functions get the table codes plus 224, which the dictionary maps to EXECUTE.
        /// </summary>
        private static readonly string[] s_functionPermissions2000 = new string[] { "193", "195", "197", "196", "224", "26" };
        /// <summary>
        /// Database-level statement permissions on SQL Server 2000. Each code has an entry in
        /// s_keywords, so scripts name a keyword instead of the bare number.
        /// </summary>
        private static readonly string[] s_databasePermissions2000 = new string[] { "198", "207", "222", "178", "233", "236", "203", "228", "235" };

        /// <summary>
        /// Base database permissions for version 9 and later, 61 codes. GetObjectPermissions copies
        /// them into a new list and adds ALDA and VWCT on version 10 and later, giving 63.
        /// </summary>
        private static readonly string[] s_databasePermissions = new string[]
        {
            "AL", "ALAK", "ALAR", "ALAS", "ALCF", "ALDS", "ALED", "ALFT", "ALMT", "ALRL", "ALRT", "ALSB", "ALSC",
            "ALSK", "ALSM", "ALSV", "ALTG", "ALUS", "AUTH", "BADB", "BALO", "CL", "CO", "CORP", "CP", "CRAG",
            "CRAK", "CRAS", "CRCF", "CRDB", "CRDF", "CRED", "CRFN", "CRFT", "CRMT", "CRPR", "CRQU", "CRRL",
            "CRRT", "CRRU", "CRSB", "CRSC", "CRSK", "CRSM", "CRSN", "CRSV", "CRTB", "CRTY", "CRVW", "CRXS",
            "DL", "EX", "IN", "RF", "SL", "SPLN", "SUQN", "TO", "UP", "VW", "VWDS"
        };

        /// <summary>
        /// Base server permissions, 21 codes. Version 10 adds three more and version 11 two more,
        /// so a version 11 server offers 26.
        /// </summary>
        private static readonly string[] s_serverPermissions = new string[]
        {
            "ALCD", "ALCO", "ALDB", "ALES", "ALHE", "ALLG", "ALLS", "ALRS", "ALSS", "ALST", "ALTR", "AUTH", "CL",
            "COSQ", "CRDB", "CRDE", "CRHE", "SHDN", "VWAD", "VWDB", "VWSS"
        };

        #endregion

        /// <summary>
        /// The permissions of a kind of securable on a server of the version; null for a kind
        /// that has none. The flag tells whether the grantee is a role or server principal; the
        /// permissions offered are the same.
        /// </summary>
        public static string[] GetObjectPermissions(ToadObjectType objectType, DatabaseVersion version, bool forRoleOrServerPrincipal)
        {
            // A missing version is treated as 9, so callers without a version get the letter
            // codes, not the SQL Server 2000 numbers.
            int major = version == null ? 9 : version.Major;
            if (major < 9)
            {
                // These lists are the shared static arrays themselves, so a caller that changes an
                // element changes it for every later call.
                return GetObjectPermissions2000(objectType);
            }

            // From version 9 on, a new list is built on each call, so the returned array belongs
            // to the caller alone.
            List<string> result = new List<string>();
            switch (objectType)
            {
                case ToadObjectType.Table:
                case ToadObjectType.View:
                    result.AddRange(new string[] { "SL", "IN", "UP", "DL", "RF", "AL", "CL", "TO", "VW" });
                    // Version checks only append, so a code's position among the base codes is the
                    // same on every version.
                    if (major >= 10)
                    {
                        result.Add("VWCT");
                    }
                    break;
                case ToadObjectType.StoredProcedure:
                    result.AddRange(new string[] { "EX", "AL", "CL", "TO", "VW" });
                    break;
                case ToadObjectType.ExtendedStoredProcedure:
                    result.AddRange(new string[] { "EX", "CL", "TO", "VW" });
                    break;
                case ToadObjectType.Function:
                    result.AddRange(new string[] { "SL", "IN", "UP", "DL", "EX", "RF", "AL", "CL", "TO", "VW" });
                    break;
                case ToadObjectType.Synonym:
                    result.AddRange(new string[] { "SL", "IN", "UP", "DL", "EX", "CL", "TO", "VW" });
                    break;
                case ToadObjectType.Sequence:
                case ToadObjectType.SqlServer2012Sequence:
                    result.AddRange(new string[] { "AL", "CL", "RF", "TO", "UP", "VW" });
                    break;
                case ToadObjectType.Queue:
                case ToadObjectType.SqlServerSB2005Queue:
                    result.AddRange(new string[] { "AL", "CL", "RC", "SL", "TO", "VW" });
                    break;
                case ToadObjectType.Schema:
                    result.AddRange(new string[] { "SL", "IN", "UP", "DL", "EX", "RF", "AL", "CL", "TO", "VW" });
                    if (major >= 10)
                    {
                        result.Add("VWCT");
                    }
                    break;
                case ToadObjectType.Database:
                    result.AddRange(s_databasePermissions);
                    if (major >= 10)
                    {
                        result.Add("ALDA");
                        result.Add("VWCT");
                    }
                    break;
                case ToadObjectType.Server:
                    result.AddRange(s_serverPermissions);
                    if (major >= 10)
                    {
                        result.Add("ADBO");
                        result.Add("ALAA");
                        result.Add("CRTE");
                    }
                    // The version 10 block also runs for 11, so version 11 gets both sets of
                    // additions.
                    if (major >= 11)
                    {
                        result.Add("ALAG");
                        result.Add("CRAC");
                    }
                    break;
                case ToadObjectType.Login:
                case ToadObjectType.User:
                    result.AddRange(new string[] { "AL", "CL", "IM", "VW" });
                    break;
                case ToadObjectType.DatabaseRole:
                case ToadObjectType.ApplicationRole:
                case ToadObjectType.ServerRole:
                case ToadObjectType.Route:
                case ToadObjectType.SqlServerSB2005Route:
                case ToadObjectType.RemoteServiceBinding:
                case ToadObjectType.SqlServerSB2005RemoteServiceBinding:
                    result.AddRange(new string[] { "AL", "CL", "TO", "VW" });
                    break;
                case ToadObjectType.Endpoint:
                case ToadObjectType.SqlServerServiceBrokerEndpoint:
                    result.AddRange(new string[] { "AL", "CL", "CO", "TO", "VW" });
                    break;
                case ToadObjectType.Service:
                case ToadObjectType.SqlServerSB2005Service:
                    result.AddRange(new string[] { "AL", "CL", "SN", "TO", "VW" });
                    break;
                case ToadObjectType.UserDefinedType:
                case ToadObjectType.TableUDT:
                    result.AddRange(new string[] { "CL", "EX", "RF", "TO", "VW" });
                    break;
                case ToadObjectType.XmlSchemaCollection:
                    result.AddRange(new string[] { "AL", "CL", "EX", "RF", "TO", "VW" });
                    break;
                case ToadObjectType.Assembly:
                case ToadObjectType.Certificate:
                case ToadObjectType.AsymmetricKey:
                case ToadObjectType.SymmetricKey:
                case ToadObjectType.FullTextCatalog:
                case ToadObjectType.MessageType:
                case ToadObjectType.SqlServerSB2005Contract:
                case ToadObjectType.SqlServerSB2005MessageType:
                    result.AddRange(new string[] { "AL", "CL", "RF", "TO", "VW" });
                    break;
                // A kind not listed, such as SqlServerAvailabilityGroup, gets null rather than an
                // empty array, so callers must test for null before iterating.
                default:
                    return null;
            }
            return result.ToArray();
        }

        /// <summary>
        /// Only tables, views, procedures, functions and databases have lists here, and every other
        /// kind yields null. Extended stored procedures share the procedure list.
        /// </summary>
        private static string[] GetObjectPermissions2000(ToadObjectType objectType)
        {
            switch (objectType)
            {
                case ToadObjectType.Table:
                case ToadObjectType.View:
                    return s_tablePermissions2000;
                case ToadObjectType.StoredProcedure:
                case ToadObjectType.ExtendedStoredProcedure:
                    return s_procedurePermissions2000;
                case ToadObjectType.Function:
                    return s_functionPermissions2000;
                case ToadObjectType.Database:
                    return s_databasePermissions2000;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Whether the permissions of the location's securable are server permissions (the
        /// server itself, logins, server roles, endpoints), granted to logins.
        /// </summary>
        public static bool IsServerPermissions(ITrl trl)
        {
            // A location with no parser or type, or of type SERVER, counts as the server itself.
            // The tests run in this order so a null trl or parser is never dereferenced.
            if (trl == null || trl.Parser == null || string.IsNullOrEmpty(trl.Parser.Type) ||
                string.Equals(trl.Parser.Type, "SERVER", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            // Otherwise the type name is mapped to a ToadObjectType and decided by the overload
            // below.
            return IsServerPermissions(CommonUtils.TrlTypeNameToToadObjectType(trl));
        }

        /// <summary>
        /// True only for the server, logins, server roles, endpoints and availability groups.
        /// Database-scoped kinds, the database itself included, give false, which is what makes
        /// GetPermissionsScript prefix their statements with a USE.
        /// </summary>
        public static bool IsServerPermissions(ToadObjectType objectType)
        {
            switch (objectType)
            {
                case ToadObjectType.Server:
                case ToadObjectType.Login:
                case ToadObjectType.ServerRole:
                case ToadObjectType.Endpoint:
                case ToadObjectType.SqlServerServiceBrokerEndpoint:
                case ToadObjectType.SqlServerAvailabilityGroup:
                    return true;
                default:
                    return false;
            }
        }

        #region Keywords

        /// <summary>
        /// Letter codes and numeric codes share one dictionary because they never collide, and the
        /// comparer makes lookups case-insensitive, so "sl" finds SELECT. A duplicate key would
        /// make Add throw while this static field is initialised, so the class would fail on first
        /// use.
        /// </summary>
        private static readonly Dictionary<string, string> s_keywords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "SL", "SELECT" }, { "IN", "INSERT" }, { "UP", "UPDATE" }, { "DL", "DELETE" }, { "RF", "REFERENCES" },
            { "EX", "EXECUTE" }, { "AL", "ALTER" }, { "CL", "CONTROL" }, { "TO", "TAKE OWNERSHIP" }, { "VW", "VIEW DEFINITION" },
            { "VWCT", "VIEW CHANGE TRACKING" }, { "IM", "IMPERSONATE" }, { "RC", "RECEIVE" }, { "SN", "SEND" }, { "CO", "CONNECT" },
            { "ALAK", "ALTER ANY ASYMMETRIC KEY" }, { "ALAR", "ALTER ANY APPLICATION ROLE" }, { "ALAS", "ALTER ANY ASSEMBLY" },
            { "ALCF", "ALTER ANY CERTIFICATE" }, { "ALDS", "ALTER ANY DATASPACE" }, { "ALED", "ALTER ANY DATABASE EVENT NOTIFICATION" },
            { "ALFT", "ALTER ANY FULLTEXT CATALOG" }, { "ALMT", "ALTER ANY MESSAGE TYPE" }, { "ALRL", "ALTER ANY ROLE" },
            { "ALRT", "ALTER ANY ROUTE" }, { "ALSB", "ALTER ANY REMOTE SERVICE BINDING" }, { "ALSC", "ALTER ANY CONTRACT" },
            { "ALSK", "ALTER ANY SYMMETRIC KEY" }, { "ALSM", "ALTER ANY SCHEMA" }, { "ALSV", "ALTER ANY SERVICE" },
            { "ALTG", "ALTER ANY DATABASE DDL TRIGGER" }, { "ALUS", "ALTER ANY USER" }, { "ALDA", "ALTER ANY DATABASE AUDIT" },
            { "AUTH", "AUTHENTICATE" }, { "BADB", "BACKUP DATABASE" }, { "BALO", "BACKUP LOG" }, { "CORP", "CONNECT REPLICATION" },
            { "CP", "CHECKPOINT" }, { "CRAG", "CREATE AGGREGATE" }, { "CRAK", "CREATE ASYMMETRIC KEY" }, { "CRAS", "CREATE ASSEMBLY" },
            { "CRCF", "CREATE CERTIFICATE" }, { "CRDB", "CREATE DATABASE" }, { "CRDF", "CREATE DEFAULT" },
            { "CRED", "CREATE DATABASE DDL EVENT NOTIFICATION" }, { "CRFN", "CREATE FUNCTION" }, { "CRFT", "CREATE FULLTEXT CATALOG" },
            { "CRMT", "CREATE MESSAGE TYPE" }, { "CRPR", "CREATE PROCEDURE" }, { "CRQU", "CREATE QUEUE" }, { "CRRL", "CREATE ROLE" },
            { "CRRT", "CREATE ROUTE" }, { "CRRU", "CREATE RULE" }, { "CRSB", "CREATE REMOTE SERVICE BINDING" },
            { "CRSC", "CREATE CONTRACT" }, { "CRSK", "CREATE SYMMETRIC KEY" }, { "CRSM", "CREATE SCHEMA" }, { "CRSN", "CREATE SYNONYM" },
            { "CRSV", "CREATE SERVICE" }, { "CRTB", "CREATE TABLE" }, { "CRTY", "CREATE TYPE" }, { "CRVW", "CREATE VIEW" },
            { "CRXS", "CREATE XML SCHEMA COLLECTION" }, { "SPLN", "SHOWPLAN" }, { "SUQN", "SUBSCRIBE QUERY NOTIFICATIONS" },
            { "VWDS", "VIEW DATABASE STATE" }, { "ADBO", "ADMINISTER BULK OPERATIONS" }, { "ALAA", "ALTER ANY SERVER AUDIT" },
            { "ALCD", "ALTER ANY CREDENTIAL" }, { "ALCO", "ALTER ANY CONNECTION" }, { "ALDB", "ALTER ANY DATABASE" },
            { "ALES", "ALTER ANY EVENT NOTIFICATION" }, { "ALHE", "ALTER ANY ENDPOINT" }, { "ALLG", "ALTER ANY LOGIN" },
            { "ALLS", "ALTER ANY LINKED SERVER" }, { "ALRS", "ALTER RESOURCES" }, { "ALSS", "ALTER SERVER STATE" },
            { "ALST", "ALTER SETTINGS" }, { "ALTR", "ALTER TRACE" }, { "ALAG", "ALTER ANY AVAILABILITY GROUP" },
            { "COSQ", "CONNECT SQL" }, { "CRDE", "CREATE DDL EVENT NOTIFICATION" }, { "CRHE", "CREATE ENDPOINT" },
            { "CRTE", "CREATE TRACE EVENT NOTIFICATION" }, { "CRAC", "CREATE AVAILABILITY GROUP" }, { "SHDN", "SHUTDOWN" },
            { "VWAD", "VIEW ANY DEFINITION" }, { "VWDB", "VIEW ANY DATABASE" }, { "VWSS", "VIEW SERVER STATE" },
            { "XA", "EXTERNAL ACCESS ASSEMBLY" }, { "XU", "UNSAFE ASSEMBLY" },
            { "26", "REFERENCES" }, { "178", "CREATE FUNCTION" }, { "193", "SELECT" }, { "195", "INSERT" }, { "196", "DELETE" },
            { "197", "UPDATE" }, { "198", "CREATE TABLE" }, { "203", "CREATE DATABASE" }, { "207", "CREATE VIEW" },
            { "222", "CREATE PROCEDURE" }, { "224", "EXECUTE" }, { "228", "BACKUP DATABASE" }, { "233", "CREATE DEFAULT" },
            { "235", "BACKUP LOG" }, { "236", "CREATE RULE" }
        };

        /// <summary>
        /// The permission as GRANT, DENY and REVOKE name it; on a server, CRDB is CREATE ANY
        /// DATABASE. An unknown code is returned as it is.
        /// </summary>
        public static string GetPermissionKeyword(string permissionType, bool onServer)
        {
            // Null or empty input is returned unchanged rather than looked up.
            if (string.IsNullOrEmpty(permissionType))
            {
                return permissionType;
            }
            // The server-only names are checked before the dictionary because the same codes have
            // other meanings elsewhere: ("CRDB", true) gives CREATE ANY DATABASE, while ("CRDB",
            // false) gives CREATE DATABASE.
            if (onServer && string.Equals(permissionType, "CRDB", StringComparison.OrdinalIgnoreCase))
            {
                return "CREATE ANY DATABASE";
            }
            // CL on the server becomes CONTROL SERVER. The test is case-insensitive but untrimmed,
            // so " CL" falls through to the dictionary and gives CONTROL.
            if (onServer && string.Equals(permissionType, "CL", StringComparison.OrdinalIgnoreCase))
            {
                return "CONTROL SERVER";
            }
            string keyword;
            // The code is trimmed only for the lookup. An unknown code is returned exactly as
            // passed, spaces included; "ZZ" gives "ZZ".
            return s_keywords.TryGetValue(permissionType.Trim(), out keyword) ? keyword : permissionType;
        }

        #endregion
    }
}
