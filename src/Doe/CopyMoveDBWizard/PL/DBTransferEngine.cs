using System;
using System.Threading;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL
{
    /// <summary>
    /// Runs a copy/move transfer away from the UI thread. The packages and the agent job are
    /// built by the DTS engine; its progress, failures and completions are passed on as
    /// TransferStart, TransferError and TransferCompleted, raised on the worker thread.
    /// </summary>
    internal sealed class DBTransferEngine
    {
        #region Fields
        private readonly WizardParams m_options;
        private Thread m_thread;
        #endregion Fields

        public DBTransferEngine(WizardParams options)
        {
            m_options = options;
        }

        #region Methods
        /// <summary>
        /// Starts the transfer and returns at once; TransferFinish is raised when it is over,
        /// whether it went well or not.
        /// </summary>
        public void Start()
        {
            m_thread = new Thread(Run);
            m_thread.Name = "Copy/Move database transfer";
            m_thread.IsBackground = true;
            m_thread.SetApartmentState(ApartmentState.STA);
            m_thread.Start();
        }

        private void Run()
        {
            DBTransferEngineDTS engine = new DBTransferEngineDTS(m_options);
            engine.TransferProgress += delegate(object sender, TransferEventArgs e) { OnTransferStart(e); };
            engine.TransferFailed += delegate(object sender, TransferEventArgs e) { OnTransferError(e); };
            engine.TransferCompleted += delegate(object sender, TransferEventArgs e) { OnTransferCompleted(e); };
            engine.TransferFinish += delegate(object sender, EventArgs e) { OnTransferFinish(); };
            engine.Start();
        }
        #endregion Methods

        #region Events
        public event TransferEventHandler TransferStart;
        public event TransferEventHandler TransferError;
        public event TransferEventHandler TransferCompleted;
        public event EventHandler TransferFinish;

        private void OnTransferStart(TransferEventArgs e)
        {
            if (TransferStart != null)
                TransferStart(this, e);
        }
        private void OnTransferError(TransferEventArgs e)
        {
            if (TransferError != null)
                TransferError(this, e);
        }
        private void OnTransferCompleted(TransferEventArgs e)
        {
            if (TransferCompleted != null)
                TransferCompleted(this, e);
        }
        private void OnTransferFinish()
        {
            if (TransferFinish != null)
                TransferFinish(this, EventArgs.Empty);
        }
        #endregion Events
    }
}
