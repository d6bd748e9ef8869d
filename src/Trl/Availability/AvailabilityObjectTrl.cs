/*
 * Wraps an availability item's health state, replica role and failover mode in a shared
 * AvailabilityObjectTrlData for tree nodes built on it. The full constructor writes the supplied
 * values into that data object, while the short constructor leaves it null so that InternalData
 * loads it from GetLiveCache().Data on first use. All state getters read through InternalData, so
 * the first read can trigger that load. DescriptionMemo joins whatever DescriptionMemoLines
 * yields, which subclasses can override, and GetAvailabilityObjecs turns a locator sequence into a
 * binding list for display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Trl.Availability
{
    public abstract class AvailabilityObjectTrl : LhsObjectTrl
    {
        /// <summary>
        /// Null until the full constructor assigns it or InternalData loads it from the live cache.
        /// </summary>
        private AvailabilityObjectTrlData _availObjectTrlData;

        /// <summary>
        /// The caller's data object is changed in place: its Id, Name, role, health and failover
        /// fields are overwritten, and a null object throws at the first assignment.
        /// </summary>
        protected AvailabilityObjectTrl(string trl, IConnection conn, AvailabilityObjectTrlData availabilityObjectTrlData,
                                        Guid guidId,
                                        string sName,
                                        EnumAvailabilityHealthState enumAvailabilityHealthState,
                                        EnumAvailabilityReplicaRole enumAvailabilityReplicaRole,
                                        EnumAvailabilityFailover enumAvailabilityFailover
            )
            : base(trl, conn)
        {
            _availObjectTrlData = availabilityObjectTrlData;
            _availObjectTrlData.Id = guidId;
            _availObjectTrlData.Name = sName;
            _availObjectTrlData.ReplicaRole = enumAvailabilityReplicaRole;
            _availObjectTrlData.SynchState = enumAvailabilityHealthState;
            _availObjectTrlData.Failover = enumAvailabilityFailover;
            // The locator holds the object's id; the node shows its name.
            Name = sName;
        }


        /// <summary>
        /// Leaves the data object null, so the first InternalData read fetches it from the live
        /// cache.
        /// </summary>
        protected AvailabilityObjectTrl(string trl, IConnection conn) : base(trl, conn)
        {
        }

        public virtual EnumAvailabilityHealthState SynchState
        {
            get
            {
                return InternalData.SynchState;
            }
        }

        public virtual EnumAvailabilityReplicaRole ReplicaRole
        {
            get
            {
                return InternalData.ReplicaRole;
            }
        }

        public virtual EnumAvailabilityFailover Failover
        {
            get
            {
                return InternalData.Failover;
            }
        }

        /// <summary>
        /// Assignments are discarded; with the base lines the text is the localized health-state
        /// name, a newline, then the localized failover name.
        /// </summary>
        public virtual string DescriptionMemo
        {
            get
            {
                return string.Join(Environment.NewLine, DescriptionMemoLines);
            }
            set { }
        }

        /// <summary>
        /// An iterator, so InternalData is read again on every enumeration; the replica role is not
        /// part of the memo.
        /// </summary>
        public virtual IEnumerable<string> DescriptionMemoLines
        {
            get
            {
                yield return SynchState.GlobalizedName();
                yield return Failover.GlobalizedName();
            }
        }
        #region Data Properties and Operations

        public AvailabilityObjectTrlData InternalData
        {
            get
            {
                if (_availObjectTrlData == null)
                {
                    // The cast throws if the cached data is of another type; once loaded, later
                    // reads reuse the field.
                    _availObjectTrlData = (AvailabilityObjectTrlData)GetLiveCache().Data;
                }
                return _availObjectTrlData;
            }
        }

        /// <summary>
        /// ToList forces the cast at once, so any element that is not an AvailabilityObjectTrl
        /// throws here. The list allows edits but not adding or removing, and raises no ListChanged
        /// events.
        /// </summary>
        public static BindingList<AvailabilityObjectTrl> GetAvailabilityObjecs(IEnumerable<ITrl> ieITrls)
        {
            BindingList<AvailabilityObjectTrl> availabilityObjectBindingList =
                new BindingList<AvailabilityObjectTrl>(ieITrls.Cast<AvailabilityObjectTrl>().ToList())
                {
                    AllowEdit = true,
                    AllowNew = false,
                    AllowRemove = false,
                    RaiseListChangedEvents = false
                };

            return availabilityObjectBindingList;
        }

        #endregion Data Properties and Operations
    }
}
