/*
 * Models one availability replica as a TRL node whose location encodes the group GUID, the replica
 * GUID and the replica name. GetTrl builds that location with GetTrlLocation and passes the state
 * values to the private constructor, which parses the GUIDs back out and caches them, with the
 * mode and local flag, in an AvailabilityReplicaTrlData. That cached data drives IsLocal, the
 * health overlay on the tree image and the memo lines. The single child node lists the replica's
 * availability databases, which GetAvailabilityDatabases unwraps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Availability
{
    public sealed class AvailabilityReplicaTrl : AvailabilityObjectTrl
    {
        /// <summary>
        /// The replica id handed to the base is parsed from the DatabaseObject segment and the
        /// group id from the Schema segment; Guid.Parse throws FormatException if either is not a
        /// GUID, which the "N" form written by GetTrlLocation satisfies.
        /// </summary>
        private AvailabilityReplicaTrl(string trl, IConnection conn, string sName,
            EnumAvailabilityHealthState enumAvailabilityHealthState, EnumAvailabilityReplicaRole enumAvailabilityReplicaRole, EnumAvailabilityFailover enumAvailabilityFailover, EnumAvailabilityMode enumAvailabilityMode, bool bIsLocalReplica)
            : base(trl, conn, new AvailabilityReplicaTrlData(), Guid.Parse(new TrlReadOnlyParser(trl).DatabaseObject), sName, enumAvailabilityHealthState, enumAvailabilityReplicaRole, enumAvailabilityFailover)
        {
            TrlReadOnlyParser parser = new TrlReadOnlyParser(trl);

            // fill cache data and save it
            AvailabilityReplicaTrlData databaseData = (AvailabilityReplicaTrlData)InternalData;
            databaseData.GroupId = Guid.Parse(parser.Schema);
            databaseData.AvailabilityMode = enumAvailabilityMode;
            databaseData.IsLocal = bIsLocalReplica;

            // Caching comes last, so the stored data already holds the group id, mode and local
            // flag.
            CacheData(databaseData);
        }

        #region Public Properties

        public bool IsLocal
        {
            get { return ((AvailabilityReplicaTrlData)InternalData).IsLocal; }
        }

        public override Boolean InSchema
        {
            get { return false; }
        }
        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Gets the image index type used by tree views when using this TOAD Response Library object.
        /// </summary>
        /// <returns>The Index of an image on the TIM image list.</returns>
        protected override int GetImageIndex()
        {
            // Starts from a base image and, when replica data is present, composes it with a
            // health overlay chosen for Healthy, for None, or for any other state; with no data
            // the plain base image is returned.
            int imageIndex = 84;
            AvailabilityReplicaTrlData adata = (AvailabilityReplicaTrlData)InternalData;
            if (adata != null)
            {
                imageIndex = CompositeImageManager.CompositeImageIndex(adata.SynchState == EnumAvailabilityHealthState.Healthy ? 636 :
                    adata.SynchState == EnumAvailabilityHealthState.None ? 388 : 635, imageIndex);
            }
            return imageIndex;
        }

        /// <summary>
        /// Gets list of TRLs under this object 
        /// </summary>
        /// <returns>TRL list.</returns>
        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection trls = new TrlCollection();
            // The only child is the database list for this group and replica, both GUIDs re-read
            // from this node's own location.
            trls.Add(AvailabilityDatabaseListTrl.GetTrl(Connection,
                                                        Guid.Parse(((SqlTrl)this).Parser.Schema),
                                                        Guid.Parse(((SqlTrl)this).Parser.DatabaseObject)));
            return trls;
        }

        public override string Description
        {
            get { return Strings.GetLocalizedName(Strings.GetLocalizedName("Replica"), ConstStrings.SqlDelimiter_Blank, Name); }
            set { }
        }

        public override IEnumerable<string> DescriptionMemoLines
        {
            get
            {
                string sLine;
                sLine = string.Concat(Strings.GetLocalizedName("Replica"), ConstStrings.SqlDelimiter_Blank, base.Name);
                yield return sLine;
                // After the name line, primary and non-primary replicas yield the same number of
                // lines: a primary gets a role line before the inherited lines, and any other role
                // gets a blank line after them.
                if (SynchState != EnumAvailabilityHealthState.None)   
                {
                    bool bPrimary = ReplicaRole == EnumAvailabilityReplicaRole.Primary;
                    if (bPrimary)
                    {
                        sLine = EnumExtensions.GlobalizedName(EnumAvailabilityReplicaRole.Primary);
                        yield return sLine;
                    }
                    foreach (string line in base.DescriptionMemoLines)
                    {
                        sLine = line;
                        yield return sLine;
                    }
                    if (!bPrimary)
                    {
                        sLine = ConstStrings.SqlDelimiter_Blank;
                        yield return sLine;
                    }
                }
                else
                {
                    // With no health state, the name line is followed by three blank lines instead
                    // of the role and inherited lines.
                    for (int i = 0; i < 3; ++i)
                    {
                        sLine = ConstStrings.SqlDelimiter_Blank;
                        yield return sLine;
                    }
                }
            }
        }

        #endregion Protected Methods
        #region Public Methods

        public IEnumerable<AvailabilityDatabaseTrl> GetAvailabilityDatabases()
        {
            // Relies on the database list being the first child, as GetListOfTrls builds it; Cast
            // is applied lazily and throws InvalidCastException during enumeration if a child is
            // not an AvailabilityDatabaseTrl.
            AvailabilityDatabaseListTrl databaseListTrl = (AvailabilityDatabaseListTrl)GetTrls().First();
            return databaseListTrl.GetTrls().AsEnumerable().Cast<AvailabilityDatabaseTrl>();
        }

        #endregion Public Methods

        #region static methods

        public static string GetTrlLocation(IConnection conn, Guid guidGroupId, Guid guidReplicaId, string sReplicaName)
        {
            // GUIDs are written in the "N" form, 32 hex digits without hyphens, and the replica
            // name becomes the sole Extra entry.
            return new TrlParser(conn.TypeTrl)
            {
                Type = "AVAILABILITYREPLICA",
                Schema = guidGroupId.ToString("N"),
                DatabaseObject = guidReplicaId.ToString("N"),
                Extra = new string[] { sReplicaName }
            }.Trl;
        }

        public static AvailabilityReplicaTrl GetTrl(IConnection conn, Guid guidGroupId, Guid guidReplicaId, string sName,
            EnumAvailabilityHealthState enumAvailabilityHealthState, EnumAvailabilityReplicaRole enumAvailabilityReplicaRole, EnumAvailabilityFailover enumAvailabilityFailover, EnumAvailabilityMode enumAvailabilityMode, bool bIsLocalReplica)
        {
            return new AvailabilityReplicaTrl(GetTrlLocation(conn, guidGroupId, guidReplicaId, sName), conn, sName,
                enumAvailabilityHealthState, enumAvailabilityReplicaRole, enumAvailabilityFailover, enumAvailabilityMode, bIsLocalReplica);
        }

        #endregion static methods

        #region data class
        [Serializable]
        public sealed class AvailabilityReplicaTrlData : AvailabilityObjectTrlData
        {
            /// <summary>
            /// Constructor
            /// </summary>
            public AvailabilityReplicaTrlData()
            {
            }

            #region Public Properties

            /// <summary>
            /// Filled from the location's Schema segment by the replica constructor, alongside
            /// AvailabilityMode and IsLocal, before the data is cached.
            /// </summary>
            public Guid GroupId;

            public EnumAvailabilityMode AvailabilityMode;

            public bool IsLocal;

            #endregion Public Properties
        }

        #endregion data class
    }
}
