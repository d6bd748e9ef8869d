/*
 * Computes the next refresh delay in milliseconds, never shorter than MinTimeIntervalMS. Once the
 * time since construction reaches the work timeout, it returns int.MinValue.
 */
using System;

namespace Quest.Toad.SqlServer.Common.Shedule
{
  public class RefreshScheduler : CallScheduler
  {
    #region Constants

    public const int CallNoMoreFrequentThanMS = 5 * 1000; //5 seconds

    #endregion Constants

    #region Ctor

    public RefreshScheduler() : base( RefreshScheduler.CallNoMoreFrequentThanMS )
    {
    }

    #endregion Ctor

    #region Instance data

    private DateTime _dtStart = DateTime.Now;
		private int _nLastNextTime = int.MinValue;

    #endregion Instance data
    #region Methods
    public override int GetNextTimeInterval()
    {
			int nInterval = int.MinValue;

      // A timeout still at TimeSpan.MinValue is reset to zero, so this call returns one
      // MinTimeIntervalMS delay and every later call returns int.MinValue.
      bool bDoNotCallAgain = WorkTimeout == TimeSpan.MinValue;

      if(bDoNotCallAgain)
      {
        SetDoNotCallAgain();
      }

			DateTime dtNow = System.DateTime.Now;
      TimeSpan tsTimeAlreadyInWork = dtNow - _dtStart;
      if(bDoNotCallAgain || tsTimeAlreadyInWork < this.WorkTimeout)
      {
				_nLastNextTime = CalculateNextTime(_nLastNextTime);

        // The delay is cut so it ends at the timeout: 2 s elapsed, a 10 s timeout and a 10 s step
        // give 8 s, and the floor below raises anything shorter to the minimum.
        if(tsTimeAlreadyInWork + TimeSpan.FromMilliseconds(_nLastNextTime) > this.WorkTimeout)
        {
          _nLastNextTime = (int)(this.WorkTimeout - tsTimeAlreadyInWork).TotalMilliseconds;
        }
        if(_nLastNextTime < this.MinTimeIntervalMS)
        {
          _nLastNextTime = this.MinTimeIntervalMS;
        }

				nInterval = _nLastNextTime;
      }

      return nInterval;
    }

		public virtual int MinTimeIntervalMS
		{
			get { return CallNoMoreFrequentThanMS; }
		}
		#endregion Methods


		protected virtual int CalculateNextTime(int nPrevTime)
    {
			// The default step is constant: CalculateNextTime_ConstInterval returns its interval
			// argument and ignores the previous value and the maximum.
			int nResult = CalculateNextTime_ConstInterval(nPrevTime, RefreshScheduler.CallNoMoreFrequentThanMS, this.MaxIntervalMS);
      return nResult;
    }

		protected static int CalculateNextTime_GeometricProgression(int nPrevTime, int nGeometricProgressionCoefficient, int nMaxTime)
		{
			// Example: previous 5000, coefficient 2 and maximum 30000 give 10000; a previous value
			// above the maximum returns the maximum, and zero or less restarts at 5000.
			int nResult = nPrevTime > nMaxTime ? nMaxTime :
				nPrevTime > 0 ? nPrevTime * nGeometricProgressionCoefficient : RefreshScheduler.CallNoMoreFrequentThanMS;
			if (nResult > nMaxTime)
				nResult = nMaxTime;

			return nResult;
		}

    protected static int CalculateNextTime_ConstInterval(int nPrevTime, int nInterval, int nMaxTime)
    {
      return nInterval;
    }
  }
}
