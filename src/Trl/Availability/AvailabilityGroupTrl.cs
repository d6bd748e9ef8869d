/*
 * Represents one availability group as a node in the object tree. Its location string carries the
 * group id in the Schema part and the group name in DatabaseObject. The private constructor parses
 * that id into a Guid for the base class and caches the primary replica server name in the node
 * data. GetTrl is the public way to build a node. GetImageIndex overlays a health-dependent image
 * on a fixed base icon, and GetListOfTrls gives the node one child: the replica list for the same
 * group id.
 */
using System;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Controls;

namespace Quest.Toad.SqlServer.Trl.Availability
{
    public sealed class AvailabilityGroupTrl : AvailabilityObjectTrl
    {
        /// <summary>
        /// The group id text must be something Guid.Parse accepts, or construction throws
        /// FormatException; the failover mode passed for groups is always None.
        /// </summary>
        private AvailabilityGroupTrl(string trl, IConnection conn, string sName, EnumAvailabilityHealthState enumAvailabilityHealthState, EnumAvailabilityReplicaRole enumAvailabilityReplicaRole, string primaryReplicaServerName)
            : base(trl, conn, new AvailabilityGroupTrlData(), Guid.Parse(new TrlReadOnlyParser(trl).Schema), sName, enumAvailabilityHealthState, enumAvailabilityReplicaRole, EnumAvailabilityFailover.None)
        {
            var data = (AvailabilityGroupTrlData)this.InternalData;
            data.PrimaryReplicaServerName = primaryReplicaServerName;
            // CacheData runs after the field is set, so what gets cached already holds the primary
            // replica name.
            this.CacheData(data);
        }

        public string PrimaryReplicaServerName
        {
            get { return ((AvailabilityGroupTrlData)this.InternalData).PrimaryReplicaServerName; }
        }

        public override bool InSchema
        {
            get { return false; }
        }

        /// <summary>
        /// With no data the base index comes back unchanged; otherwise one overlay is picked for
        /// Healthy, another for None and a third for any other state.
        /// </summary>
        protected override int GetImageIndex()
        {
            int imgIndex = 0x32;
            var data = (AvailabilityGroupTrlData)this.InternalData;

            if (data != null)
            {
                imgIndex = CompositeImageManager.CompositeImageIndex(((data.SynchState == EnumAvailabilityHealthState.Healthy) ? 636 : ((data.SynchState == EnumAvailabilityHealthState.None) ? 388 : 635)), imgIndex);
            }

            return imgIndex;
        }

        protected override TrlCollection GetListOfTrls()
        {
            var list = new TrlCollection();
            // Reuses the Schema part, which holds the group id, so the child list queries the
            // replicas of this group.
            list.Add(AvailabilityReplicaListTrl.GetTrl(this.Connection, Guid.Parse(this.Parser.Schema)));
            return list;
        }

        public override string Description
        {
            get { return SqlServer.Common.Strings.GetLocalizedName("{0} {1}", SqlServer.Common.Strings.GetLocalizedName("Replica"), this.Name); }
            set { }
        }

        /// <summary>
        /// sGroupId is stored as given, so it must be a Guid string for the constructor to parse
        /// it.
        /// </summary>
        public static string GetTrlLocation(IConnection conn, string sGroupId, string sGroupName)
        {
            var parser = new TrlParser(conn.TypeTrl);
            parser.Type = "AVAILABILITYGROUP";
            parser.Schema = sGroupId;
            parser.DatabaseObject = sGroupName;

            return parser.Trl;
        }

        public static AvailabilityGroupTrl GetTrl(IConnection conn, string sGroupId, string sName, EnumAvailabilityHealthState enumAvailabilityHealthState, EnumAvailabilityReplicaRole enumAvailabilityReplicaRole, string primaryReplicaServerName)
        {
            return new AvailabilityGroupTrl(AvailabilityGroupTrl.GetTrlLocation(conn, sGroupId, sName), conn, sName, enumAvailabilityHealthState, enumAvailabilityReplicaRole, primaryReplicaServerName);
        }

        [Serializable]
        public sealed class AvailabilityGroupTrlData : AvailabilityObjectTrlData
        {
            public string PrimaryReplicaServerName;
        }
    }
}
