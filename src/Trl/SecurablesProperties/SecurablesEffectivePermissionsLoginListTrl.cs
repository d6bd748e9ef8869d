/*
 * Loads the permissions that one login effectively holds on a named securable of a given object
 * type and returns them as property objects. The constructor binds @login_name, @securable_name
 * and @type_object to the shared query, which gets its SQL Server 9.0 text only from Init.
 * GetEffectivePermissions then wraps the Permission column of each fetched row.
 */
using System.Collections.Generic;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using System.Data.SqlClient;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.SecurablesProperties {
    public sealed class SecurablesEffectivePermissionsLoginListTrl : SqlTrl {
        /// <summary>
        /// Static and shared by all instances; has no query text until Init runs.
        /// </summary>
        private static Sql effectivePermissions = new Sql(typeof(SecurablesEffectivePermissionsLoginListTrl), "SecurablesEffectivePermissionsList", "Load effective permissions for login");

        public SecurablesEffectivePermissionsLoginListTrl(string login, string securable, string typeObject, string trl, IConnection conn)
            : base(trl, conn) {
            Parameters = new object[] { new SqlParameter("@login_name", login), 
                                        new SqlParameter("@securable_name", securable),
                                        new SqlParameter("@type_object", typeObject) };

            Sql = effectivePermissions;
        }

        public static void Init() {
            effectivePermissions.Add(Query.SecurablesProperties.SecurablesEffectivePermissionsLoginList2005, "SqlServer", "9.0");
        }


        protected override object EncapsulateData(object data) {
            return new DBObjectLiveCache(this, data);
        }

        public List<SecurablesEffectivePermissionsObjectProperties> GetEffectivePermissions {
            get {
                List<SecurablesEffectivePermissionsObjectProperties> list = new List<SecurablesEffectivePermissionsObjectProperties>();

                foreach (FastRow fr in FastTable.Rows) {

                    // The second constructor argument is always an empty string; only the
                    // permission name comes from the row.
                    list.Add(new SecurablesEffectivePermissionsObjectProperties(DoeUtils.ReadSqlStringField(fr, "Permission"), string.Empty));
                }
                return list;

            }
        }
    }
}
