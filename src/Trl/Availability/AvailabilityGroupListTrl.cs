/*
 * Lists availability groups for one connection and turns each result row into an
 * AvailabilityGroupTrl node. The query comes from a static Sql that Init builds for the SqlServer
 * provider with version string 11.0. Init must run before any instance is constructed, because the
 * constructor copies that static field. Fetched data is wrapped in a SqlServerListCache. The
 * extra-column definitions are SQL expressions over the same group and replica-state aliases.
 * GetTrlLocation and GetTrl build the node path from the connection's type TRL.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Quest.FastData;

using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Availability
{
    public sealed class AvailabilityGroupListTrl :
        SSFilteredSqlTrl,
        ITrlExtraColumnsAvailable,
        ITrlImages,
        ITrlType,
        ITrlHelpTopic
    {
        #region Static

        /// <summary>
        /// Shared by every instance and null until Init assigns it.
        /// </summary>
        static Sql availGroupsListSql = null;

        #endregion //Static

        #region Constructors
        public AvailabilityGroupListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // Copies the current static value, so an instance built before Init keeps a null
            // query.
            Sql = availGroupsListSql;
        }
        #endregion //Constructors

        #region Properties

        public override string Name
        {
            get
            {
                return Strings.GetLocalizedName("Groups");
            }
        }

        /// <summary>
        /// This method encapsulates the data in a live cache
        /// subclass and returns it back.
        /// </summary>
        /// <param name="data">The data to be encapsulated</param>
        /// <returns>The encapsulated data</returns>
        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }

        /// <summary>
        /// Creates a TRL for the item represented by the current row
        /// </summary>
        /// <param name="row">The data from which to draw information</param>
        /// <returns>A Self-describing TRL</returns>
        protected override ITrl CreateTrl(FastRow row)
        {
            // The group id is read as a SqlGuid and formatted with "N", which gives 32 hex digits
            // with no hyphens. Health and role fall back to -1 when ReadIntField supplies its
            // default, and that value is cast straight to the enums.
            AvailabilityGroupTrl ret = AvailabilityGroupTrl.GetTrl(Connection,
                ((System.Data.SqlTypes.SqlGuid)row[ConstStrings.SqlTrlColumnName_Id]).Value.ToString("N"),
                (string)row[ConstStrings.SqlTrlColumnName_Name],
                (EnumAvailabilityHealthState)DoeUtils.ReadIntField(row, "SynchronizationHealth", -1),
                (EnumAvailabilityReplicaRole)DoeUtils.ReadIntField(row, "LocalReplicaRole", -1),
                (string)row["PrimaryReplicaServerName"]);

            return ret;
        }

        protected override bool HasCount
        {
            get
            {
                return true;
            }
        }

        protected override string FilterString
        {
            get
            {
                return "WHERE";
            }
        }

        #region ITRL Interface Implementation

        public List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                List<TrlExtraColumn> ret = new List<TrlExtraColumn>();
                ret.Add(new SimpleExtraColumn(Global.GetString(typeof(AvailabilityGroupListTrl), "Group ID"), "ag.group_id", false));
                // ISNULL maps a missing replica role to 3; this is the only extra column built
                // with true as its third argument.
                ret.Add(new SimpleExtraColumn(Global.GetString(typeof(AvailabilityGroupListTrl), "Role"), "ISNULL(arst.role, 3)", true));
                // Health is shown only when the role is 1, otherwise -1. For example, a NULL role
                // becomes 3 through ISNULL, so Health is -1.
                ret.Add(new SimpleExtraColumn(Global.GetString(typeof(AvailabilityGroupListTrl), "Health"), 
                    "CAST(CASE WHEN ISNULL(arst.role, 3) = 1 -- Primary role\r\n   THEN agst.synchronization_health \r\n   ELSE -1\r\n   END AS int)", false));
                ret.Add(new SimpleExtraColumn(Global.GetString(typeof(AvailabilityGroupListTrl), "Primary Instance"), "agst.primary_replica", false));
                return ret;
            }
        }

        public int ImageIndex
        {
            get
            {
                return 50;
            }
        }

        public int SelectedImageIndex
        {
            get
            {
                // Uses the same image whether selected or not.
                return ImageIndex;
            }
        }

        public int StateImageIndex
        {
            get
            {
                return -1;
            }
        }

        public bool InSchema
        {
            get
            {
                return false;
            }
        }

        public string ParentDescription
        {
            get
            {
                return Strings.GetLocalizedName("Availability");
            }
        }

        public string SubFolder
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region IHelpTopic Members

        public string HelpTopic
        {
            get
            {
                return "Database_Browser\\Object_Explorer.htm";
            }
        }

        public string HelpFile
        {
            get
            {
                return "Toad.chm";
            }
        }

        #endregion

        #endregion //Properties

        #region Methods
        public static void Init()
        {
            // Only the query text, provider name and version string are fixed here; the resulting
            // object is stored for all later constructions.
            availGroupsListSql = new Sql(
                typeof(AvailabilityGroupListTrl),
                "ListAvailabilityGroups",
                "List SQL Server Availability Groups",
                Quest.Toad.SqlServer.Query.Availability.AvailabilityGroupList2012,
                "SqlServer",
                "11.0"
                );
        }

        public static string GetTrlLocation(IConnection connection)
        {
            // Only the Type segment of the connection's type TRL is replaced; every other part is
            // kept.
            TrlParser parser = new TrlParser(connection.TypeTrl);
            parser.Type = "AVAILABILITYGROUP";

            return parser.Trl;
        }

        public static AvailabilityGroupListTrl GetTrl(IConnection connection)
        {
            string trl = GetTrlLocation(connection);

            // A new instance is created on each call; nothing is reused.
            AvailabilityGroupListTrl ret = new AvailabilityGroupListTrl(trl, connection);

            return ret;
        }
        #endregion //Methods

    }
}
