/*
 * Lists the securable objects of one user or role in one database. Init registers three query
 * versions: two for SqlServer and one for SqlAzure. Each instance binds the database name and
 * principal name from its parsed path. GetSecurables maps every result row to a
 * SecurableObjectProperties and builds a new list on each read.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Norlera;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.SecurablesProperties {
  public sealed class SecurablesRoleAndUserListTrl : SSSqlTrl {
    /// <summary>
    /// Shared by all instances and holds no query until Init adds the versions.
    /// </summary>
    private static Sql securablesList = new Sql(typeof(SecurablesRoleAndUserListTrl), "SecurablesRoleAndUserList", "Get list securables for user and role");

    public SecurablesRoleAndUserListTrl(string trl, IConnection conn) : base(trl, conn) {
      SqlParameter dbParam = new SqlParameter("@DatabaseName", Parser.Schema);
      // Parser.DatabaseObject supplies the principal name, Parser.Schema the database.
      SqlParameter principalNameParam = new SqlParameter("@principal_name", Parser.DatabaseObject);
      this.Parameters = new object[] { dbParam, principalNameParam };
      Sql = securablesList;
    }
    public static void Init() {
      // Versions 9.0 and 8.0 plus SqlAzure 10.25 each get their own query text.
      securablesList.Add(Query.SecurablesProperties.SecurablesRoleAndUserList2005, "SqlServer", "9.0");
      securablesList.Add(Query.SecurablesProperties.SecurablesRoleAndUserList2000, "SqlServer", "8.0");
      securablesList.Add(Query.SecurablesProperties.AzureSecurablesRoleAndUserList1_0, "SqlAzure", "10.25");
    }
    protected override object EncapsulateData(object data) {
      return new DBObjectLiveCache(this, data);
    }

    public List<SecurableObjectProperties> GetSecurables {
      get {
        List<SecurableObjectProperties> securableObjectList = new List<SecurableObjectProperties>();
        SecurableObjectProperties securableObject;
        foreach (FastRow row in FastTable.Rows) {
          // An empty or null ObjectType falls back to converting the numeric ObjectClass;
          // otherwise the ObjectType text decides the type.
          securableObject = new SecurableObjectProperties(DoeUtils.ReadSqlStringField(row, "ObjectName"),
                                                           DoeUtils.ReadSqlStringField(row, "ObjectSchema"),
                                                           string.IsNullOrEmpty(DoeUtils.ReadSqlStringField(row, "ObjectType")) ? DoeUtils.ConvertIntToTypeEnumDBObjectType(DoeUtils.ReadSqlInt32Field(row, "ObjectClass")) : DoeUtils.ConvertStringToToadObjectType(DoeUtils.ReadSqlStringField(row, "ObjectType")));
          securableObjectList.Add(securableObject);
        }

        return securableObjectList;
      }
    }
  }
}
