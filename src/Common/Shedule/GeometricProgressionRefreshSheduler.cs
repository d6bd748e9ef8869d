using System;

namespace Quest.Toad.SqlServer.Common.Shedule
{
	/// <summary>
	/// Scheduler whose intervals grow in a geometric progression: each refresh waits twice as long
	/// as the one before, starting from the minimum spacing and capped by the maximum interval.
	/// </summary>
	public sealed class GeometricProgressionRefreshSheduler : RefreshScheduler
	{
		#region Constants

		/// <summary>
		/// Each interval is the previous one multiplied by this value.
		/// </summary>
		public const int GeometricProgressionCoefficient = 2;

		#endregion Constants

		public
		GeometricProgressionRefreshSheduler()
		{
		}

		protected override int
		CalculateNextTime(int nPrevTime)
		{
			// 5000, 10000, 20000 ms and so on, never above the maximum interval.
			return CalculateNextTime_GeometricProgression(nPrevTime, GeometricProgressionCoefficient, MaxIntervalMS);
		} // protected override int CalculateNextTime(int nPrevTime)

	} // public sealed class GeometricProgressionRefreshSheduler : RefreshScheduler
} // namespace Quest.Toad.SqlServer.Common.Shedule
