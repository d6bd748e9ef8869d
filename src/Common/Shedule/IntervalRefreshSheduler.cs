/*
 * Refresh scheduler that runs on a fixed tick, 5000 ms unless TickInterval is set, bounded by the
 * maximum interval. The next time comes from the base CalculateNextTime_ConstInterval, and the
 * setters keep the order minimum ≤ tick ≤ maximum.
 */
using System;

namespace Quest.Toad.SqlServer.Common.Shedule
{
	public sealed class IntervalRefreshSheduler : RefreshScheduler
	{
		#region Private members

		private int _nMinIntervalMS;

		private int _nTickIntervalMS = 5000;

		#endregion Private members


		public 
		IntervalRefreshSheduler()
		{
			_nMinIntervalMS	= base.MinTimeIntervalMS;
		}

		public override TimeSpan MaxInterval
		{
			get { return base.MaxInterval; }
			set
			{
				int	nValueMS = (int)value.TotalMilliseconds;
				// The maximum is never below the tick: setting 2 s with the 5 s tick stores 5000
				// ms.
				MaxIntervalMS = nValueMS < _nTickIntervalMS ? _nTickIntervalMS : nValueMS;
			}
		}

		public TimeSpan TickInterval
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return TimeSpan.FromMilliseconds(_nTickIntervalMS); }
			set
			{
				// Fractions of a millisecond are dropped. A tick of 10 s with a maximum of 8000 ms
				// lifts the maximum to 10000, and a larger minimum is lowered to the tick.
				_nTickIntervalMS = (int)value.TotalMilliseconds;
				if(_nTickIntervalMS > MaxIntervalMS)
				{
					MaxIntervalMS = _nTickIntervalMS;
				}
				if(_nMinIntervalMS > _nTickIntervalMS)
				{
					_nMinIntervalMS = _nTickIntervalMS;
				}
			}
		}

		public override int
		MinTimeIntervalMS
		{
			get { return _nMinIntervalMS; }
		}

		protected override int
		CalculateNextTime(int nPrevTime)
		{
			int	nNextTime = CalculateNextTime_ConstInterval(nPrevTime, _nTickIntervalMS, MaxIntervalMS);
			return nNextTime;
		} // protected override int CalculateNextTime(int nPrevTime)

	} // public sealed class IntervalRefreshSheduler : RefreshScheduler
} // namespace Quest.Toad.SqlServer.Common.Shedule
