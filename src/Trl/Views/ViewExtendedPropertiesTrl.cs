using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.Views
{
    /// <summary>
    /// Fetches the Extended Properties of a View for SQL Server.
    /// </summary>
    public sealed class ViewExtendedPropertiesTrl : BaseExtendedPropertiesTrl
    {
        #region Variables
        /// <summary>
        /// Stays null until Init runs, so any instance built before Init gets a null Sql.
        /// </summary>
        static Sql extendedPropertiesSql = null;
        #endregion Variables

        #region Initialization

        public ViewExtendedPropertiesTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            HelpFile = "TS20.chm";
            HelpTopic = @"Define_Extended_Properties.htm";
            // Copies the shared static query, so calling Init again later does not update
            // instances that already exist.
            Sql = extendedPropertiesSql;
        }

        /// <summary>
        /// The static Init method is used to statically define the Sql used to
        /// define Extended Properties.
        /// </summary>
        public static void Init()
        {
            // Registers the 2005 query for server version 9.0 and the 2000 query for 8.0, so the
            // text is chosen by the connected server's version.
            extendedPropertiesSql = new Sql(typeof(ViewExtendedPropertiesTrl), "ViewExtendedProperties",
                "List View Extended Properties", Query.Views.ViewExtProperties2005, "SqlServer", "9.0");
            extendedPropertiesSql.Add(Query.Views.ViewExtProperties2K, "SqlServer", "8.0");
        }
        #endregion Initialization

    }
}
