/*
 * Defines a tree node for database objects whose properties live in a dictionary keyed by
 * integers, with an enum that names those integer keys. The constructor hands the parent, the
 * property dictionary and the identifier straight to the base tree item.
 */
using System.Collections.Generic;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Common.ScriptMachine
{
    public class DBObjectItem : Quest.Toad.SqlServer.Doe.Base.Tree.BaseTreeItem<Quest.Toad.SqlServer.Doe.Utils.DBObjectIDStruct, object>
    {
        /// <summary>
        /// Each value is set explicitly so it matches the integer keys stored in the property
        /// dictionary. Keys 4 to 11 hold login settings and 12 holds a default schema name.
        /// </summary>
        public enum PropertyID
        {
            CheckState     = 0,
            Name           = 1,
            ID             = 2,
            ParentID       = 3,

            AuthenticationType          = 4,
            PasswordHash                = 5,
            SID                         = 6,
            DefaultDatabaseName         = 7,
            DefaultLanguageNameNational = 8,
            MustChangePassword          = 9,
            PasswordPolicyEnforced      = 10,
            PasswordExpirationEnabled   = 11,
            
            DefaultSchemaName = 12,
            
            Tag                         = 13,
        }

        public DBObjectItem(DBObjectItem dbObjectItemParent, IDictionary<int, object> idicnTPropertyTypeProperties, DBObjectIDStruct dbObjectIDStruct)
            : base(dbObjectItemParent, idicnTPropertyTypeProperties, dbObjectIDStruct)
        {
        }
    }
}
