using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.Defaults
{
    /// <summary>
    /// Summary description for DefaultExtendedPropertiesTrl
    /// </summary>
    public sealed class DefaultExtendedPropertiesTrl : BaseExtendedPropertiesTrl
    {
        /// <summary>
        /// Create new instance of DefaultExtendedPropertiesTrl
        /// </summary>
        /// <param name="trl"></param>
        /// <param name="conn"></param>
        public DefaultExtendedPropertiesTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // Help points at the same topic as the default list.
            HelpFile = "TS20.chm";
            HelpTopic = @"Defaults\Defaults.htm";
            // Init must have run first, or Sql is set to null here.
            Sql = extendedPropertiesSql;
        }

        private static Sql extendedPropertiesSql;

        /// <summary>
        /// Initializes all new SQL statements.
        /// </summary>
        public static void Init()
        {
            // Here the 9.0 statement is registered first and 8.0 is added after it; each server
            // version still gets its own text.
            extendedPropertiesSql = new Sql(typeof(DefaultExtendedPropertiesTrl), "DefaultExtendedProperties",
                "List Default Extended Properties", Quest.Toad.SqlServer.Query.Defaults.DefaultExtProperties2005, "SqlServer", "9.0");
            extendedPropertiesSql.Add(Quest.Toad.SqlServer.Query.Defaults.DefaultExtProperties2K, "SqlServer", "8.0");
        }
    }
}
