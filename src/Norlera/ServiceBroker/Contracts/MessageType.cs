using System;
using System.Diagnostics;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Contracts
{
    /// <summary>
    /// One row of the message types grid of a contract; a message type is identified by
    /// MessageTypeName, SendBy says which side may send it, and IsSelected is only UI state.
    /// </summary>
    public class MessageType : ICloneable
    {
        private bool _isSelected;
        private string _messageTypeName;
        private MessageSendBy _sendBy = MessageSendBy.ANY;

        public string MessageTypeName
        {
            [DebuggerStepThrough]
            get { return _messageTypeName; }
            [DebuggerStepThrough]
            set { _messageTypeName = value; }
        }

        public bool IsSelected
        {
            [DebuggerStepThrough]
            get { return _isSelected; }
            [DebuggerStepThrough]
            set { _isSelected = value; }
        }

        public MessageSendBy SendBy
        {
            [DebuggerStepThrough]
            get { return _sendBy; }
            [DebuggerStepThrough]
            set { _sendBy = value; }
        }

        #region ICloneable Members

        /// <summary>
        /// Shallow copy; every field is a string, bool or enum, so the copy shares no mutable state
        /// with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
