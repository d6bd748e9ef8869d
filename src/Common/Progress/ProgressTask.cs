namespace Quest.Toad.SqlServer.Common.Progress {
    using Quest.Toad.Processing;
    using System;

    /// <summary>
    /// Extends the simple background task to provide
    /// an event that indicates when the task progress
    /// has changed.
    /// </summary>
    public sealed class ProgressTask : SimpleBackgroundTask {
        /// <summary>
        /// Event that indicates that the task progress has changed
        /// </summary>
        public event EventHandler ProgressChanged;

        /// <summary>
        /// Create a new simple background task with the supplied
        /// description.
        /// </summary>
        /// <param name="description"></param>
        public ProgressTask(string description, int totalSteps) : base(description, totalSteps) {
        }

        /// <summary>
        /// Create a new simple background task with the supplied
        /// description.
        /// </summary>
        /// <param name="description"></param>
        public ProgressTask(string description) : base (description) {
        }

        /// <summary>
        /// Each setter below stores the value first and then raises ProgressChanged, so handlers
        /// read the new state. The event sends null EventArgs, and it fires even when the value did
        /// not change.
        /// </summary>
        public override string Description {
            get {
                return base.Description;
            }
            set {
                base.Description = value;

                // Generate an event to indicate to listeners that
                // the task progress has changed
                if (ProgressChanged != null) {
                    // The handler is called on whichever thread sets the property; this class does
                    // no marshalling.
                    ProgressChanged(this, null);
                }
            }
        }

        public override int TotalSteps {
            get {
                return base.TotalSteps;
            }
            set {
                base.TotalSteps = value;
                // Generate an event to indicate to listeners that
                // the task progress has changed
                if (ProgressChanged != null) {
                    ProgressChanged(this, null);
                }
            }
        }

        public override int FinishedSteps {
            get {
                return base.FinishedSteps;
            }
            set {
                base.FinishedSteps = value;
                // Generate an event to indicate to listeners that
                // the task progress has changed
                if (ProgressChanged != null) {
                    ProgressChanged(this, null);
                }
            }
        }

        public override void Dispose() {
            // Drop subscribers before base disposal so nothing holds listeners alive or is
            // notified during teardown.
            ProgressChanged = null;
            base.Dispose();
        }
    }
}
