/*
 * Runs a selected set of database health checks and reports progress, per-check state and
 * completion through events. CheckDatabase turns a flags value into a sorted list of
 * DatabaseChecker entries and resets their states. It then marks each entry Processing and starts
 * its loader, which finishes the check at once if its table already has columns, or later when the
 * loader raises Updated. Every completion goes through FinishCheck, which counts a step under a
 * lock, raises a percentage, signals CheckingFinished when the count reaches the number of checks,
 * and marks that checker Success. CancelCheckDatabase sets a flag that the start loop and the step
 * counter both read, and it reports an unsuccessful finish at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls;
using Quest.Toad.Db;
using System.Collections;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck
{
    /// <summary>
    /// Step is a whole-number percentage computed in IncrementProgress as finished steps times 100
    /// divided by the number of checks.
    /// </summary>
    internal sealed class ProgressCheckingChangedArgs : EventArgs
    {
        private readonly int step;

        public ProgressCheckingChangedArgs(int step)
        {
            this.step = step;
        }

        public int Step
        {
            [DebuggerStepThrough]
            get { return step; }
        }
    }

    /// <summary>
    /// Success is true when the step count reaches the number of checks without cancellation, and
    /// false when CancelCheckDatabase ends the run.
    /// </summary>
    internal sealed class CheckingFinishedArgs : EventArgs
    {
        private readonly bool success;

        public CheckingFinishedArgs(bool success)
        {
            this.success = success;
        }

        public bool Success
        {
            [DebuggerStepThrough]
            get { return success; }
        }
    }

    /// <summary>
    /// One selected check in a run: its fixed type, plus a State that DatabaseHealthCheckInfo moves
    /// between None, Processing and Success.
    /// </summary>
    internal sealed class DatabaseChecker
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly DatabaseHealthCheckers _type;

        public DatabaseChecker(DatabaseHealthCheckers type)
        {
            _type = type;
        }

        public DatabaseHealthCheckers Type
        {
            [DebuggerStepThrough]
            get { return _type; }
        }

        public DatabaseCheckerState State { get; set; }
        public string Message { get; set; }
    }

    internal class DatabaseHealthCheckInfo
    {
        public event EventHandler<ProgressCheckingChangedArgs> ProgressCheckingChanged;
        public event EventHandler<CheckingFinishedArgs> CheckingFinished;
        public event EventHandler CheckerCollectionChanged;
        /// <summary>
        /// Raised once each time CheckDatabase rebuilds the checker list, before the new run
        /// changes any state.
        /// </summary>
        private void OnCheckerCollectionChanged()
        {
            if (CheckerCollectionChanged != null) CheckerCollectionChanged(this, EventArgs.Empty);
        }
        public event EventHandler CheckerStateChanged;
        /// <summary>
        /// Raised at most once per reset pass in StartChecking or EndChecking, and once per
        /// finished check in RaiseStepFinished.
        /// </summary>
        private void OnCheckerStateChangedChanged()
        {
            if (CheckerStateChanged != null) CheckerStateChanged(this, EventArgs.Empty);
        }

        private readonly DatabaseTrl _trl;
        /// <summary>
        /// Keyed by check type, so CheckDatabase starts the checks in ascending order of their enum
        /// values.
        /// </summary>
        private readonly SortedList<DatabaseHealthCheckers, DatabaseChecker> _checkers;
        /// <summary>
        /// _cancelling is reset only at the start of CheckDatabase and is read by both the start
        /// loop and IncrementProgress.
        /// </summary>
        private bool _cancelling;
        private bool _processing;

        /// <summary>
        /// Guards currentStep, which FinishCheck increments, either during the start loop or from a
        /// loader's Updated handler.
        /// </summary>
        private readonly object currentStepSyncObject = new object();
        private int currentStep;

        private readonly object currentCheckingStateSyncObject = new object();
        /// <summary>
        /// Holds the bitwise OR of every check type reported finished; CheckDatabase does not clear
        /// it, so it also keeps checks finished in earlier runs on this instance.
        /// </summary>
        private DatabaseHealthCheckers currentCheckingState;

        public DatabaseHealthCheckInfo(DatabaseTrl trl)
        {
            _trl = trl;
            _checkers = new SortedList<DatabaseHealthCheckers, DatabaseChecker>();
        }

        public DatabaseTrl Trl
        {
            [DebuggerStepThrough]
            get { return _trl; }
        }

        public IConnection Connection
        {
            get { return _trl.Connection; }
        }        

        public bool Processing
        {
            get { return _processing; }
        }

        public int CurrentStep
        {
            get
            {
                lock (currentStepSyncObject) return currentStep;
            }
        }
        
        public string DatabaseName
        {
            get { return _trl.Parser.Schema; }
        }

        public DatabaseHealthCheckers CurrentCheckingState
        {
            [DebuggerStepThrough]
            get { return currentCheckingState; }
        }

        public SortedList<DatabaseHealthCheckers, DatabaseChecker> Checkers
        {
            get { return _checkers; }
        }

        /// <summary>
        /// Each enum value other than None whose bits are all set in checkers gets one
        /// DatabaseChecker; for example, Maintenance | MissedIndexes gives two entries. If nothing
        /// matches, no check starts and CheckingFinished is never raised, so Processing stays true.
        /// </summary>
        public void CheckDatabase(DatabaseHealthCheckers checkers)
        {
            _processing = true;
            _cancelling = false;

            _checkers.Clear();
            foreach (var val in Enum.GetValues(typeof(DatabaseHealthCheckers)))
            {
                var checker = (DatabaseHealthCheckers)val;
                if ((checkers & checker) == checker && checker != DatabaseHealthCheckers.None) _checkers.Add(checker, new DatabaseChecker(checker));
            }
            OnCheckerCollectionChanged();
            // Resets every checker whose State is not None and raises a single state change if any
            // were reset.
            StartChecking();

            // This reset happens outside the lock, before any check starts, so a check that
            // finishes synchronously in the loop below counts from zero.
            currentStep = 0;
            foreach (var pair in _checkers)
            {
                // State is set to Processing before the cancel test so that EndChecking also
                // resets this checker; earlier checkers that already reached Success keep that
                // state.
                pair.Value.State = DatabaseCheckerState.Processing;
                if (_cancelling)
                {
                    EndChecking();
                    return;
                }
                // The loop does not wait for any check, since each one finishes either inside its
                // start call or later through the loader's Updated event.
                switch (pair.Key)
                {
                    case DatabaseHealthCheckers.Maintenance:
                        StartCheckingGeneral();
                        break;
                    case DatabaseHealthCheckers.LastIndexStats:
                        StartCheckingLastIndexStats();
                        break;
                    case DatabaseHealthCheckers.MissedIndexes:
                        StartCheckingMissedIndexes();
                        break;
                    case DatabaseHealthCheckers.ForwardedRecords:
                        StartCheckingForwardedRecords();
                        break;
                    case DatabaseHealthCheckers.ImplicitConversions:
                        StartCheckingImplicitConversions();
                        break;
                    default:
                        // Reached for any selected flag that has no start method below.
                        throw new ApplicationException("Wrong logical branch.");
                }
            }
        }

        private void StartChecking()
        {
            bool eventOccured = false;
            foreach (var pair in _checkers)
            {
                if (pair.Value.State != DatabaseCheckerState.None)
                {
                    pair.Value.State = DatabaseCheckerState.None;
                    eventOccured = true;
                }                
            }
            if (eventOccured) OnCheckerStateChangedChanged();
        }

        /// <summary>
        /// Used on cancellation: only checkers still Processing go back to None, so finished checks
        /// keep their Success state.
        /// </summary>
        private void EndChecking()
        {
            bool eventOccured = false;
            foreach (var pair in _checkers)
            {
                if (pair.Value.State == DatabaseCheckerState.Processing)
                {
                    pair.Value.State = DatabaseCheckerState.None;
                    eventOccured = true;
                }
            }
            if (eventOccured) OnCheckerStateChangedChanged();
        }

        /// <summary>
        /// Calls compile only in DEBUG builds, so in other builds the 500 ms sleep never happens.
        /// </summary>
        [Conditional("DEBUG")]
        static void DebugDelay()
        {
            Thread.Sleep(500);
        }

        /// <summary>
        /// The unsuccessful finish is reported at once; checks already running still count steps
        /// and mark checkers Success, but IncrementProgress will not raise CheckingFinished again.
        /// </summary>
        public void CancelCheckDatabase()
        {
            _cancelling = true;
            SetCheckingFinished(false);
        }

        /// <summary>
        /// Each StartChecking method works the same way: it gets the loader for this connection and
        /// database, switches it to background processing, finishes the check on every Updated, and
        /// finishes at once if FastTable already has columns. No handler is removed, so each later
        /// Updated counts one more step.
        /// </summary>
        private void StartCheckingGeneral()
        {
            var trl = DatabaseHCMainTrl.GetTrl(Connection, DatabaseName);
            trl.BackgroundProcessing = true;
            trl.Updated += (sender, args) => FinishCheck(DatabaseHealthCheckers.Maintenance);
            //Check, for data that is already availible:
            if (trl.FastTable.Columns.Count > 0) FinishCheck(DatabaseHealthCheckers.Maintenance);
        }

        private void StartCheckingLastIndexStats()
        {
            var trl = DatabaseHCIndexLastStatsTrl.GetTrl(Connection, DatabaseName);
            trl.BackgroundProcessing = true;
            trl.Updated += (sender, args) => FinishCheck(DatabaseHealthCheckers.LastIndexStats);
            //Check, for data that is already availible:
            if (trl.FastTable.Columns.Count > 0) FinishCheck(DatabaseHealthCheckers.LastIndexStats);
        }

        private void StartCheckingForwardedRecords()
        {
            var trl = DatabaseHCForwardedRecordsTrl.GetTrl(Connection, DatabaseName);
            trl.BackgroundProcessing = true;
            trl.Updated += (sender, args) => FinishCheck(DatabaseHealthCheckers.ForwardedRecords);
            //Check, for data that is already availible:
            if (trl.FastTable.Columns.Count > 0) FinishCheck(DatabaseHealthCheckers.ForwardedRecords);
        }

        private void StartCheckingMissedIndexes()
        {
            var trl = DatabaseHCMissedIndexesTrl.GetTrl(Connection, DatabaseName);
            trl.BackgroundProcessing = true;
            trl.Updated += (sender, args) => FinishCheck(DatabaseHealthCheckers.MissedIndexes);
            //Check, for data that is already availible:
            if (trl.FastTable.Columns.Count > 0) FinishCheck(DatabaseHealthCheckers.MissedIndexes);
        }
        private void StartCheckingImplicitConversions()
        {
            var trl = DatabaseHCImplicitConversionsTrl.GetTrl(Connection, DatabaseName);
            trl.BackgroundProcessing = true;
            trl.Updated += (sender, args) => FinishCheck(DatabaseHealthCheckers.ImplicitConversions);
            //Check, for data that is already availible:
            if (trl.FastTable.Columns.Count > 0) FinishCheck(DatabaseHealthCheckers.ImplicitConversions);
        }

        /// <summary>
        /// The step is counted before the checker is marked Success, so for the last check
        /// CheckingFinished fires while that checker still shows Processing.
        /// </summary>
        private void FinishCheck(DatabaseHealthCheckers check)
        {
            IncrementProgress();
            RaiseStepFinished(check);
        }

        private void IncrementProgress()
        {
            lock (currentStepSyncObject)
            {
                currentStep++;
                // Finished is signalled exactly when the count reaches the number of checks, unless
                // the run was cancelled; extra completions push it past without signalling again.
                if (currentStep == _checkers.Count && !_cancelling) SetCheckingFinished(true);
            }
            // Integer division on a count read after the lock is released: with 3 checks, steps 1,
            // 2 and 3 give 33, 66 and 100, and a fourth completion gives 133.
            if (ProgressCheckingChanged != null) ProgressCheckingChanged(this, new ProgressCheckingChangedArgs(currentStep * 100 / _checkers.Count));
        }

        private void SetCheckingFinished(bool result)
        {
            // Cleared before the event is raised so that handlers see the run as ended.
            _processing = false;
            if (CheckingFinished != null) CheckingFinished(this, new CheckingFinishedArgs(result));
        }

        private void RaiseStepFinished(DatabaseHealthCheckers checker)
        {
            lock (currentCheckingStateSyncObject) currentCheckingState |= checker;
            // The check type must be a key in the current _checkers list, or the SortedList
            // indexer throws KeyNotFoundException.
            _checkers[checker].State = DatabaseCheckerState.Success;
            OnCheckerStateChangedChanged();
        }
    }
}
