/*
 * Exposes a role's extended properties through the shared extended-properties base class, using a
 * query that Init creates for "SqlServer" "9.0".
 */
using System.Collections.Generic;

using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Roles
{
    public sealed class RoleExtendedPropertiesTrl : BaseExtendedPropertiesTrl
    {
        /// <summary>
        /// Null until Init runs, so an instance constructed before Init gets a null base.Sql.
        /// </summary>
        static Sql extendedPropertiesSql = null;

        public static void Init()
        {
            extendedPropertiesSql = new Sql(typeof(RoleExtendedPropertiesTrl), "RoleExtendedProperties", "List Role Extended Properties", Query.Roles.RoleExtProperties2005, "SqlServer", "9.0");
        }

        #region Constructor

        public RoleExtendedPropertiesTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.HelpFile = "TS20.chm";
            this.HelpTopic = "2051"; // Extended Properties

            base.Sql = extendedPropertiesSql;
        }

        #endregion

    }
}
