using System;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Availability
{
    /// <summary>
    /// Contains data for an AvailabilityObjectTrl
    /// </summary>
    [Serializable]
    public class AvailabilityObjectTrlData
    {
        /// <summary>
        /// Object Id - GUID
        /// </summary>
        public Guid Id;

        /// <summary>
        /// AvailabilityObject Name
        /// </summary>
        public string Name;

        /// <summary>
        /// AvailabilityObject Replica Role
        /// </summary>
        public EnumAvailabilityReplicaRole  ReplicaRole;

        /// <summary>
        /// AvailabilityObject Synch State
        /// </summary>
        public EnumAvailabilityHealthState SynchState;

        /// <summary>
        /// AvailabilityObject Failover
        /// </summary>
        public EnumAvailabilityFailover Failover;

    }


}
