using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.Activity
{
    /// <summary>
    /// Root node of the session browser: it runs no query and lists the session categories, the
    /// server's processes and its locks.
    /// </summary>
    public sealed class SessionCategoriesTrl : BaseTrl, ITrlList
    {
        public SessionCategoriesTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.Name = Strings.GetLocalizedName("Session Browser");
        }

        /// <summary>
        /// The processes list comes first, as the browser opens it expanded.
        /// </summary>
        public TrlCollection GetTrls()
        {
            TrlCollection trls = new TrlCollection();
            trls.Add(new ProcessesListTrl(ProcessesListTrl.GetTrlLocation(Connection), Connection));
            trls.Add(new LocksListTrl(LocksListTrl.GetTrlLocation(Connection), Connection));
            return trls;
        }

        /// <summary>
        /// The location is the connection's TRL with its type set to "SESSION" and no category.
        /// </summary>
        public static string GetTrlLocation(IConnection connection)
        {
            return new TrlParser(connection.TypeTrl) { Type = "SESSION" }.Trl;
        }

        public static SessionCategoriesTrl GetTrl(IConnection connection)
        {
            return new SessionCategoriesTrl(GetTrlLocation(connection), connection);
        }
    }
}
