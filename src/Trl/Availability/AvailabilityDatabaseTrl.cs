using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using System;

namespace Quest.Toad.SqlServer.Trl.Availability
{
    /// <summary>
    /// Manages the availability database connection
    /// </summary>
    public sealed class AvailabilityDatabaseTrl : AvailabilityObjectTrl, ITrlExpandable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trl"></param>
        /// <param name="conn"></param>
        /// <param name="sName"></param>
        /// <param name="enumAvailabilityHealthState"></param>
        /// <param name="enumAvailabilityReplicaRole"></param>
        /// <param name="enumAvailabilityFailover"></param>
        private AvailabilityDatabaseTrl(string trl, IConnection conn, string sName, EnumAvailabilityHealthState enumAvailabilityHealthState, EnumAvailabilityReplicaRole enumAvailabilityReplicaRole, EnumAvailabilityFailover enumAvailabilityFailover)
            : base(trl, conn, new AvailabilityDatabaseTrlData(), Guid.Parse(new TrlReadOnlyParser(trl).Schema), sName, enumAvailabilityHealthState, enumAvailabilityReplicaRole, enumAvailabilityFailover)
        {
            // The base constructor receives a fresh AvailabilityDatabaseTrlData as InternalData;
            // this cast recovers that same object so it can be cached.
            AvailabilityDatabaseTrlData ci = (AvailabilityDatabaseTrlData)InternalData;
            CacheData(ci);
        }

        /// <summary>
        /// Availability databases cannot be in a schema
        /// </summary>
        public override bool InSchema
        {
            get { return false; }
        }

        /// <summary>
        /// Determines and returns the image index for the object
        /// </summary>
        /// <returns></returns>
        protected override int GetImageIndex()
        {
            // Base icon used when there is no internal data; otherwise it is combined with a
            // health overlay.
            int nImage = 206;

            AvailabilityDatabaseTrlData idi = (AvailabilityDatabaseTrlData)InternalData;
            if (idi != null)
            {
                // Overlay choice: 636 when Healthy, 388 when None, and 635 for every other state,
                // so any unlisted health value shows the same overlay as an unhealthy one.
                nImage = CompositeImageManager.CompositeImageIndex(
                    idi.SynchState == EnumAvailabilityHealthState.Healthy ? 636 :
                    idi.SynchState == EnumAvailabilityHealthState.None ? 388 :
                    635,
                    nImage);
            }

            return nImage;
        }

        /// <summary>
        /// Returns a TrlCollection of the available methods we have available
        /// </summary>
        /// <returns></returns>
        protected override TrlCollection GetListOfTrls()
        {
            // An empty collection is returned because an availability database has no child
            // entries, matching IsExpandable.
            TrlCollection listOfTrls = new TrlCollection();
            return listOfTrls;
        }


        /// <summary>
        /// Returns our object description
        /// </summary>
        public override string Description
        {
            get
            {
                // The description is always built from the localized word for database and the
                // current Name, so the setter below ignores assigned values.
                return Strings.GetLocalizedName(Strings.GetLocalizedName("Database"), ConstStrings.SqlDelimiter_Blank, Name);
            }
            set { }
        }

        /// <summary>
        /// A single database has no children
        /// </summary>
        public bool IsExpandable { get { return false; } }

        /// <summary>
        /// Internal Data
        /// </summary>
        [Serializable]
        internal sealed class AvailabilityDatabaseTrlData : AvailabilityObjectTrlData
        {
            /// <summary>
            /// Constructor
            /// </summary>
            public AvailabilityDatabaseTrlData()
            {
            }
        }

#region Static Methods
        /// <summary>
        /// Returns the trl location for the trl type
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="guidReplicaId"></param>
        /// <param name="guidDatabaseId"></param>
        /// <param name="sDatabaseName"></param>
        /// <returns></returns>
        public static string GetTrlLocation(IConnection conn, Guid guidReplicaId, Guid guidDatabaseId, string sDatabaseName)
        {
            // Schema holds the replica id and DatabaseObject the database id, both as 32 hex
            // digits with no hyphens ("N" format); the constructor parses Schema back into a Guid,
            // so the two must stay in this segment.
            TrlParser parser = new TrlParser(conn.TypeTrl);
            parser.Type = "AVAILABILITYDATABASE";
            parser.Schema = guidReplicaId.ToString("N");
            parser.DatabaseObject = guidDatabaseId.ToString("N");
            // The database name goes in Extra because the schema and object segments are already
            // taken by the two ids.
            parser.Extra = new string[] { sDatabaseName };

            return parser.Trl;
        }

        /// <summary>
        /// Gets an availability database trl from the connection
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="guidReplicaId"></param>
        /// <param name="guidDatabaseId"></param>
        /// <param name="sName"></param>
        /// <param name="enumAvailabilityHealthState"></param>
        /// <param name="enumAvailabilityReplicaRole"></param>
        /// <param name="enumAvailabilityFailover"></param>
        /// <returns></returns>
        public static AvailabilityDatabaseTrl GetTrl(IConnection conn, Guid guidReplicaId, Guid guidDatabaseId, string sName, EnumAvailabilityHealthState enumAvailabilityHealthState, EnumAvailabilityReplicaRole enumAvailabilityReplicaRole, EnumAvailabilityFailover enumAvailabilityFailover)
        {
            string trl = GetTrlLocation(conn, guidReplicaId, guidDatabaseId, sName);
            // The health state, role and failover mode passed here are fixed for the lifetime of
            // this instance, so a changed synchronization state needs a new instance to update the
            // icon.
            return new AvailabilityDatabaseTrl(trl, conn, sName, enumAvailabilityHealthState, enumAvailabilityReplicaRole, enumAvailabilityFailover);
        }
#endregion
    }
}
