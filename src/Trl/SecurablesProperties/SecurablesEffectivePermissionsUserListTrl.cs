/*
 * Lists the effective permissions a principal holds on one securable. The constructor binds the
 * principal name, securable name and object type to the shared statement, whose query Init
 * registers for SqlServer 9.0 and later. The results are wrapped in a live cache.
 * GetEffectivePermissions turns each loaded row into a pair of permission and column values.
 */
using System.Collections.Generic;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.SecurablesProperties
{
    public sealed class SecurablesEffectivePermissionsUserListTrl : SqlTrl
    {
        /// <summary>
        /// Created when the type initializes; Init only adds the versioned query text.
        /// </summary>
        private static Sql effectivePermissions = new Sql(typeof(SecurablesEffectivePermissionsUserListTrl),
                "SecurablesEffectivePermissionsList", "Load effective permissions for securable Table View");

        public SecurablesEffectivePermissionsUserListTrl(string principalName, string securable, string typeObject, string trl, IConnection conn)
            : base(trl, conn)
        {
            SqlParameter principalNameParam = new SqlParameter("@principal_name", principalName);
            SqlParameter securableParam = new SqlParameter("@securable_name", securable);
            SqlParameter securableTypeTable = new SqlParameter("@type_object", typeObject);
            
            // The parameter names must match the ones the registered query text refers to.
            Parameters = new object[] { principalNameParam, securableParam, securableTypeTable };
            Sql = effectivePermissions;
        }

        public static void Init()
        {
            effectivePermissions.Add(Quest.Toad.SqlServer.Query.SecurablesProperties.SecurablesEffectivePermissionsUserList2005, "SqlServer", "9.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        /// <summary>
        /// Builds a new list on every read, with one entry per loaded row, so an empty result gives
        /// an empty list; both fields are read through ReadSqlStringField.
        /// </summary>
        public List<SecurablesEffectivePermissionsObjectProperties> GetEffectivePermissions
        {
            get
            {
                List<SecurablesEffectivePermissionsObjectProperties> result = new List<SecurablesEffectivePermissionsObjectProperties>();
                foreach (FastData.FastRow row in FastTable.Rows)
                {
                    result.Add(new SecurablesEffectivePermissionsObjectProperties
                    (
                        DoeUtils.ReadSqlStringField(row, "Permission"),
                        DoeUtils.ReadSqlStringField(row, "Column")
                    ));
                }
                return result;
            }
        }
    }
}
