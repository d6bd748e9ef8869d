/*
 * Builds type-prefixed keys for securable objects. InSchema decides which object kinds are
 * schema-scoped, and only those kinds keep the schema in the key.
 */
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage {
   public static class SecurableUtils {
      /// <summary>
      /// The enum name leads the key. A Table named Orders in schema dbo gives "Table.dbo.Orders".
      /// An Index named IX1 gives "Index.IX1", and any schema passed in is ignored.
      /// </summary>
      public static string CompoundName(string schema, string name, ToadObjectType objectType) {
         if (InSchema(objectType)) {
            return $"{objectType}.{schema}.{name}";
         }

         return $"{objectType}.{name}";
      }

      public static bool InSchema(ToadObjectType objectType) {
         if ((objectType == ToadObjectType.Table) ||
             (objectType == ToadObjectType.View) ||
             (objectType == ToadObjectType.Procedure) ||
             (objectType == ToadObjectType.Function) ||
             (objectType == ToadObjectType.Type) ||
             (objectType == ToadObjectType.Assembly) ||
             (objectType == ToadObjectType.Synonym) ||
             (objectType == ToadObjectType.XmlSchemaCollection)) {
            return true;
         }

         return false;
      }
   }
}
