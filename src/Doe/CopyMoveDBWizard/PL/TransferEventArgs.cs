using System;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL
{
    /// <summary>
    /// State of a copy/move transfer: the step it is at, a message for the user and whether the
    /// step went well. The engine keeps one instance as its current state and changes it as it goes.
    /// </summary>
    internal sealed class TransferEventArgs : EventArgs
    {
        private string m_message;
        private TransferSteps m_step;
        private bool m_success;

        public TransferEventArgs()
            : this(string.Empty, TransferSteps.AddConnectionParamsToPackage, true)
        {
        }

        public TransferEventArgs(string message, TransferSteps step, bool success)
        {
            m_message = message;
            m_step = step;
            m_success = success;
        }

        public string Message
        {
            get { return m_message; }
            set { m_message = value; }
        }

        public TransferSteps Step
        {
            get { return m_step; }
            set { m_step = value; }
        }

        public bool Success
        {
            get { return m_success; }
            set { m_success = value; }
        }
    }
}
