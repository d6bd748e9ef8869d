/*
 * Wraps a TRL refresh monitor that runs on an interval scheduler, and reads and writes its tick
 * interval straight through to that scheduler.
 */
using System;

using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Common.Shedule
{
    public sealed class IntervalTrlRefreshMonitor : TrlRefreshMonitor<IntervalRefreshSheduler>
    {       
        #region Constructors

        public IntervalTrlRefreshMonitor(ITrl itrl)
            : base(itrl)
        {
        }

        #endregion

        public TimeSpan TickInterval
        {
            get { return this.Scheduler.TickInterval; }
            set { this.Scheduler.TickInterval = value; }
        }
    }
}
