/*
 * Lists the securable objects of one login in one database. Init adds the query to the static
 * statement for server version 9.0, and each instance binds the database and login name parsed
 * from its path. GetSecurables turns every result row into a SecurableObjectProperties with name,
 * schema and object type, building a new list on each read.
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
  public sealed class SecurablesLoginListTrl : SqlTrl {
    /// <summary>
    /// Shared by all instances and holds no query until Init adds one.
    /// </summary>
    private static Sql securablesList = new Sql(typeof(SecurablesLoginListTrl), "SecurablesLoginList", "Get list securables for login");

    public SecurablesLoginListTrl(string trl, IConnection conn) : base(trl, conn) {
      SqlParameter dbParam = new SqlParameter("@DatabaseName", Parser.Schema);
      // Parser.Schema holds the database name and Parser.DatabaseObject holds the login name.
      SqlParameter principalNameParam = new SqlParameter("@login_name", Parser.DatabaseObject);
      this.Parameters = new object[] { dbParam, principalNameParam };
      Sql = securablesList;
    }
    public static void Init() {
      // Only version 9.0 is registered for this list.
      securablesList.Add(Query.SecurablesProperties.SecurablesLoginList2005, "SqlServer", "9.0");
    }
    protected override object EncapsulateData(object data) {
      return new DBObjectLiveCache(this, data);
    }

    public List<SecurableObjectProperties> GetSecurables {
      get {
        List<SecurableObjectProperties> securableObjectList = new List<SecurableObjectProperties>();
        SecurableObjectProperties securableObject;
        foreach (FastRow row in FastTable.Rows) {
          // The type comes from the ObjectType text when present; when that is null or empty the
          // numeric ObjectClass is converted instead, so rows without a type string still get one.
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
