/*
 * Builds the permission script of one securable by comparing two PermissionsProperties: the one
 * the page edits and a snapshot taken at construction, which is empty unless the object is
 * altered. GetPermissionsScriptByColumns walks the union of principals and permission types from
 * both. For the object and for each column, ScriptPermission writes a REVOKE of the old state,
 * then a DENY or GRANT of the new one, whenever the grant, with-grant or deny flags differ.
 * AppendStatement renders each statement, with the keyword from BultinPermissions and the ON
 * clause from GetSecurable. GetPermissionsScript joins the pieces and adds a batch separator, plus
 * a leading USE for database-scoped securables.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Permissions
{
    /// <summary>
    /// The permissions page of an object editor: the principals with permissions on the object,
    /// each principal's permissions (with the per-column ones of tables and views), and the
    /// GRANT, DENY and REVOKE statements that give the object these permissions.
    /// <p>The permissions on the server are read when the object exists; for an altered object
    /// only the differences are scripted (what is no longer set is revoked), for a new or copied
    /// object every permission set is scripted.</p>
    /// </summary>
    public sealed class MainPermissionsProperties
    {
        #region Fields

        private readonly ITrl _trl;
        private readonly EnumActionType _actionType;
        private readonly SSSqlPlatforms _ssPlatforms;
        private DBObjectIDStruct _objectId;
        private ScriptOptions _scriptOptions;
        /// <summary>
        /// Column names of a table or view. Filled only when the object already has a name; empty
        /// for every other kind.
        /// </summary>
        private readonly List<string> _permissionsColumns;
        private readonly PermissionsProperties _permissions;
        /// <summary>
        /// The snapshot the edited permissions are compared with. No member of this class changes
        /// it after construction.
        /// </summary>
        private readonly PermissionsProperties _permissionsOriginal;

        #endregion

        #region Constructors

        public MainPermissionsProperties(ITrl trl, EnumActionType actionType)
            : this(trl, DatabaseObjectsLoader.GetDatabaseObject(trl), actionType)
        {
        }

        public MainPermissionsProperties(ITrl trl, DBObjectIDStruct objectId, EnumActionType actionType)
        {
            _trl = trl;
            _objectId = objectId;
            _actionType = actionType;
            _ssPlatforms = new SSSqlPlatforms(trl == null ? null : trl.Connection);

            _permissionsColumns = new List<string>();
            // Columns are read only for a named table or view on a non-null location, so a table
            // not yet named offers no column permissions.
            if (trl != null && (objectId.ObjectType == ToadObjectType.Table || objectId.ObjectType == ToadObjectType.View) &&
                !string.IsNullOrEmpty(objectId.ObjectName))
            {
                _permissionsColumns.AddRange(DoeUtils.GetColumns(trl));
            }

            _permissions = new PermissionsProperties(trl, _permissionsColumns);
            // The permissions read from the server are what an altered object is compared with;
            // a new object has none.
            _permissionsOriginal = actionType == EnumActionType.Alter ? _permissions.Copy() : new PermissionsProperties();
        }

        #endregion

        #region Properties

        public ITrl Trl
        {
            get { return _trl; }
        }

        /// <summary>
        /// The object the permissions are on; a new object gets its name here once it has one.
        /// </summary>
        public DBObjectIDStruct ObjectId
        {
            get { return _objectId; }
            set { _objectId = value; }
        }

        public SSSqlPlatforms SSPlatforms
        {
            get { return _ssPlatforms; }
        }

        public ScriptOptions ScriptOptions
        {
            // Built from the connection on first read and then kept. A value set beforehand is
            // used instead.
            get { return _scriptOptions ?? (_scriptOptions = ScriptOptions.GetScriptOptionsForDOE(_trl == null ? null : _trl.Connection)); }
            set { _scriptOptions = value; }
        }

        /// <summary>
        /// The principals shown on the page.
        /// </summary>
        public List<PrincipalProperties> Permisions_principals
        {
            get { return _permissions.PrincipalList; }
        }

        /// <summary>
        /// The permissions of each principal.
        /// </summary>
        public PermissionsProperties Permissions
        {
            get { return _permissions; }
        }

        /// <summary>
        /// The columns column permissions can be set on (tables and views).
        /// </summary>
        public List<string> Permissions_columns
        {
            get { return _permissionsColumns; }
        }

        #endregion

        #region Scripting

        /// <summary>
        /// The script of the permissions.
        /// </summary>
        public string GetPermissionsScript()
        {
            StringBuilder sb = new StringBuilder();
            foreach (TablePermissionScriptSlice slice in GetPermissionsScriptByColumns())
            {
                sb.AppendLine(slice.ScriptSclice);
            }
            // The GO and the USE are added only when there is at least one statement, so an
            // unchanged object yields an empty string.
            if (sb.Length > 0)
            {
                ScriptUtils.AppendGo(sb, ScriptOptions);
                // The permissions of an object in a database (the database's own too) are set in
                // that database, with a USE as the Securables page writes it.
                if (!BultinPermissions.IsServerPermissions(_trl) && !string.IsNullOrEmpty(_trl.Parser.Schema))
                {
                    StringBuilder use = new StringBuilder();
                    // Doubling ']' keeps the name inside the brackets: a database named a]b
                    // becomes USE [a]]b];.
                    use.AppendFormat("USE [{0}];", _trl.Parser.Schema.Replace("]", "]]"));
                    ScriptUtils.AppendGo(use, ScriptOptions);
                    // The USE, with its own separator and a blank line, goes before all the
                    // statements so they run in that database.
                    sb.Insert(0, use.AppendLine().ToString());
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The statements of the permissions, each with the column it is on (empty for
        /// permissions on the whole object).
        /// </summary>
        public List<TablePermissionScriptSlice> GetPermissionsScriptByColumns()
        {
            List<TablePermissionScriptSlice> result = new List<TablePermissionScriptSlice>();
            // A new object with no name yet has nothing to put after ON, so no script is made. The
            // database and the server need no name because their statements have no ON clause.
            if (string.IsNullOrEmpty(_objectId.ObjectName) && !IsDatabaseOrServer)
            {
                return result;
            }

            // Current principals come first, then those found only in the snapshot, each listed
            // once. A principal removed from the page is still visited so its old permissions can
            // be revoked.
            List<string> principals = new List<string>();
            foreach (PrincipalProperties principal in _permissions.PrincipalList)
            {
                principals.Add(principal.PrincipalName);
            }
            foreach (PrincipalProperties principal in _permissionsOriginal.PrincipalList)
            {
                if (!principals.Contains(principal.PrincipalName))
                {
                    principals.Add(principal.PrincipalName);
                }
            }

            foreach (string principalName in principals)
            {
                bool current = _permissions.PrincipalList.Exists(p => p.PrincipalName == principalName);
                // A removed principal gets null, which ScriptPermission reads as every flag off.
                List<PermissionObjectProperties> permissions = current ? _permissions.GetPermissions(principalName) : null;
                List<PermissionObjectProperties> originals = _permissionsOriginal.GetPermissions(principalName);

                // Types are merged the same way, so a permission cleared since loading is still
                // compared and revoked.
                List<string> types = new List<string>();
                AddTypes(types, permissions);
                AddTypes(types, originals);
                foreach (string type in types)
                {
                    PermissionObjectProperties permission = Find(permissions, type);
                    PermissionObjectProperties original = Find(originals, type);
                    ScriptPermission(result, principalName, type, permission, original);
                }
            }
            return result;
        }

        /// <summary>
        /// Adds each type not yet present, keeping first-seen order. A null list adds nothing.
        /// </summary>
        private static void AddTypes(List<string> types, List<PermissionObjectProperties> permissions)
        {
            if (permissions == null)
            {
                return;
            }
            foreach (PermissionObjectProperties permission in permissions)
            {
                if (!types.Contains(permission.PermissionType))
                {
                    types.Add(permission.PermissionType);
                }
            }
        }

        private static PermissionObjectProperties Find(List<PermissionObjectProperties> permissions, string type)
        {
            // Returns the first entry whose type matches exactly and case-sensitively, or null
            // when the list is null or lacks the type.
            return permissions == null ? null : permissions.Find(p => p.PermissionType == type);
        }

        private void ScriptPermission(List<TablePermissionScriptSlice> result, string principalName, string type,
            PermissionObjectProperties permission, PermissionObjectProperties original)
        {
            bool grant = permission != null && permission.Grant;
            bool withGrant = permission != null && permission.With_Grant;
            bool deny = permission != null && permission.Deny;
            bool originalGrant = original != null && original.Grant;
            bool originalWithGrant = original != null && original.With_Grant;
            bool originalDeny = original != null && original.Deny;

            // Nothing is written at object level when all three flags match the snapshot, but the
            // columns below are still compared.
            if (grant != originalGrant || withGrant != originalWithGrant || deny != originalDeny)
            {
                StringBuilder sb = new StringBuilder();
                // Any earlier state is revoked first so the new state replaces it. CASCADE is
                // added when the old permission carried the grant option, which SQL Server
                // requires to revoke such a permission.
                if (originalGrant || originalWithGrant || originalDeny)
                {
                    AppendStatement(sb, "REVOKE", type, null, "FROM", principalName, originalWithGrant ? " CASCADE" : null);
                }
                // DENY wins over GRANT when both are set, and nothing follows the REVOKE when
                // every new flag is off. For example, a snapshot Grant that is now Deny on SELECT
                // gives REVOKE SELECT ON [dbo].[T] FROM [p]; followed by DENY SELECT ON [dbo].[T]
                // TO [p];.
                if (deny)
                {
                    AppendStatement(sb, "DENY", type, null, "TO", principalName, null);
                }
                else if (grant || withGrant)
                {
                    // With-grant alone is enough for a GRANT, which then carries WITH GRANT
                    // OPTION.
                    AppendStatement(sb, "GRANT", type, null, "TO", principalName, withGrant ? " WITH GRANT OPTION" : null);
                }
                // The empty column name marks an object-level slice. TrimEnd drops the trailing
                // line break of the last statement.
                result.Add(new TablePermissionScriptSlice(string.Empty, sb.ToString().TrimEnd()));
            }

            // Column permissions, compared column by column.
            List<ColumnProperties> columns = permission == null ? null : permission.Columns;
            List<ColumnProperties> originalColumns = original == null ? null : original.Columns;
            // Column names from both states, current ones first, each listed once, so a column
            // whose permission was cleared is still revoked.
            List<string> columnNames = new List<string>();
            if (columns != null)
            {
                foreach (ColumnProperties column in columns)
                {
                    if (!columnNames.Contains(column.ColumnName))
                    {
                        columnNames.Add(column.ColumnName);
                    }
                }
            }
            if (originalColumns != null)
            {
                foreach (ColumnProperties column in originalColumns)
                {
                    if (!columnNames.Contains(column.ColumnName))
                    {
                        columnNames.Add(column.ColumnName);
                    }
                }
            }
            foreach (string columnName in columnNames)
            {
                ColumnProperties column = columns == null ? null : columns.Find(c => c.ColumnName == columnName);
                ColumnProperties originalColumn = originalColumns == null ? null : originalColumns.Find(c => c.ColumnName == columnName);
                bool columnGrant = column != null && column.Grant;
                bool columnWithGrant = column != null && column.With_Grant;
                bool columnDeny = column != null && column.Deny;
                bool originalColumnGrant = originalColumn != null && originalColumn.Grant;
                bool originalColumnWithGrant = originalColumn != null && originalColumn.With_Grant;
                bool originalColumnDeny = originalColumn != null && originalColumn.Deny;
                // Unchanged columns are skipped. Otherwise the same revoke-then-deny-or-grant rule
                // applies, with the column in parentheses.
                if (columnGrant == originalColumnGrant && columnWithGrant == originalColumnWithGrant && columnDeny == originalColumnDeny)
                {
                    continue;
                }
                StringBuilder sb = new StringBuilder();
                if (originalColumnGrant || originalColumnWithGrant || originalColumnDeny)
                {
                    AppendStatement(sb, "REVOKE", type, columnName, "FROM", principalName, originalColumnWithGrant ? " CASCADE" : null);
                }
                if (columnDeny)
                {
                    AppendStatement(sb, "DENY", type, columnName, "TO", principalName, null);
                }
                else if (columnGrant || columnWithGrant)
                {
                    AppendStatement(sb, "GRANT", type, columnName, "TO", principalName, columnWithGrant ? " WITH GRANT OPTION" : null);
                }
                // Each changed column gets its own slice, tagged with its name.
                result.Add(new TablePermissionScriptSlice(columnName, sb.ToString().TrimEnd()));
            }
        }

        /// <summary>
        /// GRANT SELECT ON [dbo].[T] ([c]) TO [p] WITH GRANT OPTION;
        /// </summary>
        private void AppendStatement(StringBuilder sb, string verb, string type, string columnName, string preposition, string principalName, string suffix)
        {
            // On the server the keyword is looked up with onServer set, so CRDB and CL become
            // CREATE ANY DATABASE and CONTROL SERVER.
            sb.Append(verb).Append(' ').Append(BultinPermissions.GetPermissionKeyword(type, IsServer));
            // The database and the server get no ON clause, giving statements like GRANT CREATE
            // TABLE TO [p];.
            string securable = GetSecurable();
            if (!string.IsNullOrEmpty(securable))
            {
                sb.Append(" ON ").Append(securable);
            }
            if (!string.IsNullOrEmpty(columnName))
            {
                sb.Append(" (").Append(DoeUtils.EncloseInSquareBrackets(columnName)).Append(')');
            }
            sb.Append(' ').Append(preposition).Append(' ').Append(DoeUtils.EncloseInSquareBrackets(principalName));
            if (!string.IsNullOrEmpty(suffix))
            {
                sb.Append(suffix);
            }
            // Every statement ends with a semicolon and a line break, which is why each slice is
            // trimmed at the end.
            sb.Append(';').AppendLine();
        }

        private bool IsServer
        {
            get { return _objectId.ObjectType == ToadObjectType.Server; }
        }

        private bool IsDatabaseOrServer
        {
            get
            {
                return _objectId.ObjectType == ToadObjectType.Database || IsServer;
            }
        }

        /// <summary>
        /// The securable of the ON clause: the object by its schema-qualified name, other
        /// securables by their class; none for the database and the server.
        /// </summary>
        private string GetSecurable()
        {
            // Both forms are computed up front. The qualified one falls back to the bare name when
            // SchemaName is empty, and only types, XML schema collections and the default case use
            // it.
            string name = DoeUtils.EncloseInSquareBrackets(_objectId.ObjectName);
            string qualified = string.IsNullOrEmpty(_objectId.SchemaName) ? name : DoeUtils.EncloseInSquareBrackets(_objectId.SchemaName, _objectId.ObjectName);
            switch (_objectId.ObjectType)
            {
                case ToadObjectType.Database:
                case ToadObjectType.Server:
                    return null;
                case ToadObjectType.Schema:
                    return "SCHEMA::" + name;
                case ToadObjectType.Login:
                    return "LOGIN::" + name;
                case ToadObjectType.User:
                    return "USER::" + name;
                case ToadObjectType.DatabaseRole:
                    return "ROLE::" + name;
                case ToadObjectType.ApplicationRole:
                    return "APPLICATION ROLE::" + name;
                case ToadObjectType.ServerRole:
                    return "SERVER ROLE::" + name;
                case ToadObjectType.Endpoint:
                case ToadObjectType.SqlServerServiceBrokerEndpoint:
                    return "ENDPOINT::" + name;
                case ToadObjectType.Assembly:
                    return "ASSEMBLY::" + name;
                case ToadObjectType.UserDefinedType:
                case ToadObjectType.TableUDT:
                    return "TYPE::" + qualified;
                case ToadObjectType.XmlSchemaCollection:
                    return "XML SCHEMA COLLECTION::" + qualified;
                case ToadObjectType.Certificate:
                    return "CERTIFICATE::" + name;
                case ToadObjectType.AsymmetricKey:
                    return "ASYMMETRIC KEY::" + name;
                case ToadObjectType.SymmetricKey:
                    return "SYMMETRIC KEY::" + name;
                case ToadObjectType.FullTextCatalog:
                    return "FULLTEXT CATALOG::" + name;
                case ToadObjectType.MessageType:
                case ToadObjectType.SqlServerSB2005MessageType:
                    return "MESSAGE TYPE::" + name;
                case ToadObjectType.SqlServerSB2005Contract:
                    return "CONTRACT::" + name;
                case ToadObjectType.Service:
                case ToadObjectType.SqlServerSB2005Service:
                    return "SERVICE::" + name;
                case ToadObjectType.Route:
                case ToadObjectType.SqlServerSB2005Route:
                    return "ROUTE::" + name;
                case ToadObjectType.RemoteServiceBinding:
                case ToadObjectType.SqlServerSB2005RemoteServiceBinding:
                    return "REMOTE SERVICE BINDING::" + name;
                default:
                    // Any kind not listed above, such as tables, views, procedures and functions,
                    // is named by its qualified name with no class prefix, as in ON [dbo].[T].
                    return qualified;
            }
        }

        #endregion
    }
}
