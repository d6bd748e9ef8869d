/*
 * Runs a periodic callback from a Windows Forms timer whose intervals come from a
 * RefreshScheduler. Start stores the handler and asks the scheduler, created lazily with an
 * unbounded work timeout, for the first interval, and each tick reschedules before running the
 * handler. A non-positive interval or a refused CanProcessTick leaves the timer disabled, and the
 * tick handler then disposes the monitor, clearing the timer, handler and scheduler.
 * TrlRefreshMonitor applies each interval to the timer and runs its action only while the
 * connection reports it is connected.
 */
using System;

using System.Windows.Forms;

using Torritix.Common.LiveTime;
using Quest.Toad.Trl;
using Quest.Toad.GlobalizedProperties;


namespace Quest.Toad.SqlServer.Common.Shedule
{
  public class WinTimerMonitor<TScheduler> : IDisposableExt
		where TScheduler : RefreshScheduler, new()
  {
		private readonly IDisposingHelper<WinTimerMonitor<TScheduler>> _idisposingHelper
		= DisposingHelper<WinTimerMonitor<TScheduler>>.CreateInstance(
				true
			 , Dispose
			);

    #region Instance data

		private TScheduler _callScheduler = null;
		private System.Windows.Forms.Timer _timer = null;

    private DateTime _dtPrevCallTick = DateTime.MinValue;

    #endregion Instance data

    #region Ctor

		public WinTimerMonitor() : this(null)
		{ }

    public WinTimerMonitor(TScheduler tscheduler)
    {
			_callScheduler = tscheduler;
    }

    #endregion Ctor

    #region Properties

		public bool Enabled
		{
			get
			{
				return _timer != null && _timer.Enabled;
			}
			protected set
			{
				if (_timer != null)
				{
					_timer.Enabled = value;
				}
			}
		}

		protected System.Windows.Forms.Timer CallTimer
		{
			get
			{
				if (_timer == null)
				{
					// The timer starts disabled and is wired to OnTick only once; the first
					// access, usually through Enable, creates it.
					_timer = new System.Windows.Forms.Timer() { Enabled = false };
					_timer.Tick += OnTick;
				}
				return _timer;
			}
		}

		protected TScheduler Scheduler
		{
			get
			{
				if (_callScheduler == null)
				{
					_callScheduler = new TScheduler();
					// With TimeSpan.MaxValue the base RefreshScheduler never reaches its timeout,
					// so every interval it returns stays positive.
					_callScheduler.WorkTimeout = TimeSpan.MaxValue;
					OnSchedulerInitiation(_callScheduler);
				}
				return _callScheduler;
			}
		}
    #endregion Properties

    #region Virtual functions

		protected virtual void OnSchedulerInitiation(TScheduler tscheduler)
		{
			// do something initial to _callScheduler
		}

    #endregion Virtual functions

    #region Methods

    public void Pause()
    {
      this.Enabled = false;
    }

    public void Close()
    {
      this.Dispose();
    }

    #endregion Methods

		#region IDisposable Members

		public bool IsDisposed
		{
			get { return _idisposingHelper.IsDisposing; }
		}

		public void Dispose()
		{
			_idisposingHelper.Dispose(this, true);
		}

		private static void Dispose(WinTimerMonitor<TScheduler> winTimerMonitorThis, bool bNotFromFinalizer)
		{
			winTimerMonitorThis.Dispose(bNotFromFinalizer);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The initial check should be done using IDisposingHelper.IsDisposing (see above) to avoid recursive loops
			if (disposing)
			{
				if (_timer != null)
				{
					_timer.Dispose();
					_timer = null;
				}

				_eventHandlerOnTick = null;
				_callScheduler = null;
			}
		}

		#endregion

		EventHandler _eventHandlerOnTick;
		protected void Start(EventHandler eventHandlerOnTick)
		{
			_eventHandlerOnTick = eventHandlerOnTick;
			ScheduleNextCall();
		}

    private void OnTick(object sender, EventArgs e)
    {
      DateTime l_dtNow = DateTime.Now;
      double l_dTimeIntervalMs = (l_dtNow - _dtPrevCallTick).TotalMilliseconds;

      TScheduler l_tscheduler = this.Scheduler;
      // Ticks that come sooner than MinTimeIntervalMS after the last processed tick are dropped;
      // the first tick always passes because the previous time starts at DateTime.MinValue.
      if (l_dTimeIntervalMs >= l_tscheduler.MinTimeIntervalMS)
      {
        try
        {
					if(CanProcessTick())
					{
            // Rescheduling before the handler means the next interval is already set even if the
            // handler throws.
            ScheduleNextCall();
						_eventHandlerOnTick(sender, e);
					}
					else
					{
						Enabled = false;
					}
        }
        finally
        {
          _dtPrevCallTick = l_dtNow;

          // Whether the tick ran, was refused or threw, a disabled timer ends the monitor here.
          if (!Enabled)
          {
            Close();
          }
        }
      }
    }

		protected virtual bool CanProcessTick()
		{
			return true;
		}

		private void ScheduleNextCall()
		{
      int nInterval = this.Scheduler.GetNextTimeInterval();
      // A zero or negative interval, such as int.MinValue from an expired scheduler, disables the
      // timer and never reaches OnScheduleNextCall.
      bool bEnabled = nInterval > 0;

      if(bEnabled)
      {
        bEnabled = OnScheduleNextCall(nInterval);
      }
			Enable(bEnabled);
		}
		
		protected virtual bool OnScheduleNextCall(int nIntervalMS)
    {
      // do necessary thing to plan timer tick
      return true;
    }

		protected bool Enable(bool bEnabled)
    {
			bool bOldValue = CallTimer.Enabled;

			Enabled = bEnabled;

			// Returns the enabled state from before the change.
			return bOldValue;
    }
	}

  public class TrlRefreshMonitor<TScheduler> : WinTimerMonitor<TScheduler>
    where TScheduler : RefreshScheduler, new()
  {
    #region Ctor

    public TrlRefreshMonitor(ITrl itrl)
      : base()
    {
			_itrl = itrl;
    }

    public TrlRefreshMonitor(TScheduler tscheduler, ITrl itrl)
      : base(tscheduler)
    {
			_itrl = itrl;
    }

    #endregion Ctor

    #region Instance data

    private ITrl _itrl = null;
    private Action<object, ITrl> _actOnProcessTick;

    #endregion Instance data

    #region Methods

    public void Start(Action<object, ITrl> actOnProcessTick)
    {
      _actOnProcessTick = actOnProcessTick;
			Start(ProcessTick);
    }
    #endregion Methods

    protected override void Dispose(bool disposing)
    {
      if(disposing)
      {
        _actOnProcessTick = null;
        _itrl = null;
      }

      base.Dispose(disposing);
    }

    private void ProcessTick(object sender, EventArgs e)
    {
      // If the connection exists but is not connected, the action is skipped and the timer keeps
      // running.
      if(_itrl.Connection.Connected)
      {
        OnProcessTick(this, _itrl);
      }
    }

    protected virtual void OnProcessTick(object sender, ITrl itrl)
    {
      _actOnProcessTick(sender, itrl);
    }

		protected override bool CanProcessTick()
		{
			Quest.Toad.Db.IConnection l_ic = _itrl.Connection;

      // A missing connection refuses the tick, which disables the timer and closes the monitor.
      return l_ic != null;
		}

		protected override bool OnScheduleNextCall(int nIntervalMS)
		{
			// A Forms timer needs a positive interval, and ScheduleNextCall calls this only with
			// values above zero.
			this.CallTimer.Interval = nIntervalMS;

      return true;
		}
  }
}
