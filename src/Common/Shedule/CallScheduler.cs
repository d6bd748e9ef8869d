/*
 * Base for call-rate schedulers. It holds a minimum spacing in milliseconds, a work timeout and a
 * maximum interval, and clamps the last two so they never drop below that spacing, while
 * subclasses compute the next interval.
 */
using System;


namespace Quest.Toad.SqlServer.Common.Shedule
{
  public abstract class CallScheduler
  {
    #region Instance data

		private int _nCallNoMoreFrequentThanMs;

    #endregion Instance data

    #region Constructor

    public CallScheduler(int nNoMoreFrequentThanMS)
    {
      _nCallNoMoreFrequentThanMs = nNoMoreFrequentThanMS;
    }

    #endregion Constructor

    #region Properties

    public int CallNoMoreFrequentThanMs
    {
      get { return _nCallNoMoreFrequentThanMs; }
    }

		private TimeSpan _tsWorkTimeout = TimeSpan.MinValue;
    public TimeSpan WorkTimeout
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return _tsWorkTimeout; }
      set
      {
        TimeSpan l_tsMinVal = System.TimeSpan.FromMilliseconds( CallNoMoreFrequentThanMs );
        // Example: with a 5000 ms spacing, setting 2 seconds stores 5 seconds, while 10 seconds is
        // stored unchanged.
        _tsWorkTimeout = value > l_tsMinVal ? value : l_tsMinVal;
      }
    }

		int _nMaxIntervalMS = int.MaxValue;

    public virtual TimeSpan MaxInterval
    {
			[System.Diagnostics.DebuggerStepThrough]
			get { return TimeSpan.FromMilliseconds( _nMaxIntervalMS ); }
      set 
      {
        int l_nVal = ( int )value.TotalMilliseconds;
        // The same clamp applies here, but MaxIntervalMS below stores whatever it is given.
        _nMaxIntervalMS = (l_nVal > CallNoMoreFrequentThanMs) ? l_nVal : CallNoMoreFrequentThanMs;
      }
    }

		protected int MaxIntervalMS
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _nMaxIntervalMS; }
			[System.Diagnostics.DebuggerStepThrough]
			set { _nMaxIntervalMS = value; }
		}

    #endregion Properties

    #region Methods

    public abstract int GetNextTimeInterval();

    public void SetDoNotCallAgain()
    {
      // default(TimeSpan) is zero, not the TimeSpan.MinValue start value that RefreshScheduler
      // checks for.
      _tsWorkTimeout = default(TimeSpan);
    }

    #endregion Methods
  }
}
