/*
 * Refresh monitor base that sets its scheduler's work timeout to 20 hours and its maximum interval
 * to 3 minutes, and applies each interval the scheduler picks to CallTimer.
 */
using System;

using Quest.Toad.Trl;


namespace  Quest.Toad.SqlServer.Common.Shedule
{
	public class GeometricProgressionRefreshMonitor : TrlRefreshMonitor<GeometricProgressionRefreshSheduler>
	{
		/// <summary>
		/// 20 * 60 * 60 = 72000 seconds; 3 * 60 = 180 seconds.
		/// </summary>
		public const long			WorkTimeoutLimitSec = 20 * 60 * 60;
		public const long			MaximumTimeoutSec = 3 * 60;
		public GeometricProgressionRefreshMonitor(ITrl itrl) : base(itrl)
		{
		}

		protected override void OnSchedulerInitiation(GeometricProgressionRefreshSheduler tscheduler)
		{
			tscheduler.WorkTimeout = TimeSpan.FromSeconds(WorkTimeoutLimitSec);
			tscheduler.MaxInterval = TimeSpan.FromSeconds(MaximumTimeoutSec);
		}

		protected override bool OnScheduleNextCall(int nIntervalMS)
		{
			CallTimer.Interval = nIntervalMS;
			return (true);
		}
	}
}
