using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.Availability
{
    /// <summary>
    /// Root node of the availability browser: it runs no query and lists the availability
    /// categories, of which the availability groups node is the one the server offers.
    /// </summary>
    public sealed class AvailabilityCategoriesTrl : BaseTrl, ITrlList
    {
        public AvailabilityCategoriesTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.Name = Strings.GetLocalizedName("Availability Browser");
        }

        public TrlCollection GetTrls()
        {
            TrlCollection trls = new TrlCollection();
            trls.Add(new AvailabiltyTypeListTrl(AvailabiltyTypeListTrl.GetTrlLocation(Connection), Connection));
            return trls;
        }

        /// <summary>
        /// The location is the connection's TRL with its type set to "AVAILABILITY".
        /// </summary>
        public static string GetTrlLocation(IConnection connection)
        {
            return new TrlParser(connection.TypeTrl) { Type = "AVAILABILITY" }.Trl;
        }

        public static AvailabilityCategoriesTrl GetTrl(IConnection connection)
        {
            return new AvailabilityCategoriesTrl(GetTrlLocation(connection), connection);
        }
    }
}
