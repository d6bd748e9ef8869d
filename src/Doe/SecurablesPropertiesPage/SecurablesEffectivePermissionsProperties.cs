/*
 * Holds the read-only data of the effective-permissions dialog for one principal and one
 * securable. The constructor decides from the Trl whether the principal is a server login or a
 * database principal, and takes its name from the matching parser part. Three ordered properties
 * show the principal, the securable and its type. The list of effective permissions is loaded on
 * first read, through a login or a user list Trl. That query gets the securable's script name and
 * the class name that GetSecurableClass maps its type to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Permissions;
using Quest.Toad.SqlServer.Trl.SecurablesProperties;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage
{
    /// <summary>
    /// What the effective permissions dialog shows: the principal and the securable, and the
    /// permissions the principal has on it through all its memberships, as the server computes
    /// them.
    /// </summary>
    public sealed class SecurablesEffectivePermissionsProperties : BaseGlobalizedObject
    {
        /// <summary>
        /// The editor's Trl; its location and connection are reused for the effective-permissions
        /// query.
        /// </summary>
        private readonly ITrl _trl;
        private readonly SecurableObjectProperties _securable;
        private readonly string _principalName;
        private readonly bool _bIsLogin;
        /// <summary>
        /// Null until ListEffectivePermissions is first read; after that the result is kept for the
        /// life of this object.
        /// </summary>
        private List<SecurablesEffectivePermissionsObjectProperties> _listEffectivePermissions;

        public SecurablesEffectivePermissionsProperties(ITrl trl, SecurableObjectProperties securable)
        {
            // Properties are shown by default and none of them can be edited.
            DefaultVisible = true;
            DefaultEditable = false;

            _trl = trl;
            _securable = securable;
            // Server permissions belong to a login, named by the Schema part; database
            // permissions to a user or role, named by the object part.
            _bIsLogin = BultinPermissions.IsServerPermissions(trl);
            _principalName = _bIsLogin ? trl.Parser.Schema : trl.Parser.DatabaseObject;
        }

        /// <summary>
        /// PropertyOrder 10, 20 and 30 keep Principal, Securable and Type in that order within the
        /// General category.
        /// </summary>
        [GlobalizedCategory("General")]
        [GlobalizedName("Principal")]
        [PropertyOrder(10)]
        public string PrincipalName
        {
            get { return _principalName; }
        }

        [GlobalizedCategory("General")]
        [GlobalizedName("Securable")]
        [PropertyOrder(20)]
        public string SecurableName
        {
            get { return _securable.SecurableName; }
        }

        [GlobalizedCategory("General")]
        [GlobalizedName("Type")]
        [PropertyOrder(30)]
        public string SecurableType
        {
            get { return _securable.TypeObjectToString; }
        }

        /// <summary>
        /// The effective permissions, read from the server the first time they are asked for.
        /// </summary>
        [Browsable(false)]
        public List<SecurablesEffectivePermissionsObjectProperties> ListEffectivePermissions
        {
            get
            {
                // If the query returns null, the field stays null and the next read queries again.
                if (_listEffectivePermissions == null)
                {
                    string location = _trl.Location + "/EFFECTIVEPERMISSIONS";
                    string securable = _securable.GetSecurableNameForScript;
                    // Example: a symmetric key securable is queried with the class SYMMETRIC KEY.
                    string securableClass = GetSecurableClass(_securable.TypeObject);
                    IConnection connection = _trl.Connection;
                    // A login goes through the login list Trl and any other principal through the
                    // user list Trl. Both get the same principal, securable, class, location and
                    // connection.
                    _listEffectivePermissions = _bIsLogin
                        ? new SecurablesEffectivePermissionsLoginListTrl(_principalName, securable, securableClass, location, connection).GetEffectivePermissions
                        : new SecurablesEffectivePermissionsUserListTrl(_principalName, securable, securableClass, location, connection).GetEffectivePermissions;
                }
                return _listEffectivePermissions;
            }
        }

        /// <summary>
        /// The securable class the server's permission functions name the type by.
        /// </summary>
        private static string GetSecurableClass(ToadObjectType objectType)
        {
            // Several object types share one class: AsymmetricKey and AsymmetricKeys both give
            // ASYMMETRIC KEY, and the three user-defined type variants all give TYPE.
            switch (objectType)
            {
                case ToadObjectType.Server:
                    return "SERVER";
                case ToadObjectType.Database:
                    return "DATABASE";
                case ToadObjectType.Schema:
                    return "SCHEMA";
                case ToadObjectType.Login:
                    return "LOGIN";
                case ToadObjectType.User:
                    return "USER";
                case ToadObjectType.DatabaseRole:
                    return "ROLE";
                case ToadObjectType.ApplicationRole:
                    return "APPLICATION ROLE";
                case ToadObjectType.ServerRole:
                    return "SERVER ROLE";
                case ToadObjectType.Endpoint:
                    return "ENDPOINT";
                case ToadObjectType.Assembly:
                    return "ASSEMBLY";
                case ToadObjectType.Certificate:
                    return "CERTIFICATE";
                case ToadObjectType.SymmetricKey:
                    return "SYMMETRIC KEY";
                case ToadObjectType.AsymmetricKey:
                case ToadObjectType.AsymmetricKeys:
                    return "ASYMMETRIC KEY";
                case ToadObjectType.FullTextCatalog:
                    return "FULLTEXT CATALOG";
                case ToadObjectType.XmlSchemaCollection:
                    return "XML SCHEMA COLLECTION";
                case ToadObjectType.UserDefinedType:
                case ToadObjectType.Udt:
                case ToadObjectType.TypeUDT:
                    return "TYPE";
                default:
                    // Any type not listed above is queried as OBJECT.
                    return "OBJECT";
            }
        }
    }
}
