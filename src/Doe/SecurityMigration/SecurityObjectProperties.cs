/*
 * Specialises the database object tree node for security migration, and adds a factory that builds
 * a node with no parent.
 */
using System.Collections.Generic;
using Quest.Toad.SqlServer.Doe.Base.Tree;
using Quest.Toad.SqlServer.Doe.Common.ScriptMachine;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.SecurityMigration
{
    public sealed class SecurityObjectProperties : DBObjectItem
    {
        /// <summary>
        /// Hides the base enum with one that keeps only the shared keys. It reuses the base numbers
        /// 0 to 3 and 13, so either enum reads the same dictionary entries.
        /// </summary>
        public new enum PropertyID
        {
            CheckState    = 0,
            Name          = 1,
            ID            = 2,
            ParentID      = 3,
            Tag           = 13,
        }

        public SecurityObjectProperties(DBObjectItem dbObjectItemParent, IDictionary<int, object> idicnTPropertyTypeProperties, DBObjectIDStruct dbObjectIDStruct)
            : base(dbObjectItemParent, idicnTPropertyTypeProperties, dbObjectIDStruct)
        {
        }

        public static SecurityObjectProperties CreateFakeItem(DBObjectItem dbObjectItemParent, IDictionary<int, object> idicnTPropertyTypeProperties, DBObjectIDStruct dbObjectIDStruct)
        {
            // A null dictionary is replaced by an empty one, so the base constructor receives a
            // dictionary on this path.
            if (idicnTPropertyTypeProperties == null)
            {
                idicnTPropertyTypeProperties = new Dictionary<int, object>(0);
            }
            // The parent argument is not passed on; null is given instead, so the node is created
            // without a parent.
            SecurityObjectProperties securityObjectProperties = new SecurityObjectProperties(null, idicnTPropertyTypeProperties, dbObjectIDStruct);

            return securityObjectProperties;
        }
    }
}
