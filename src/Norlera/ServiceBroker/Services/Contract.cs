/*
 * Holds one Service Broker contract row: its name, owner and a selection flag that the service
 * editor binds to a grid checkbox. Clone makes a member-wise copy; every field is a string or
 * bool, so the copy shares no mutable state with the source.
 */
using System;
using System.Diagnostics;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Services
{
    public class Contract : ICloneable
    {
        private bool _isSelected;
        private string _contractName;
        private string _ownerName;

        public string ContractName
        {
            [DebuggerStepThrough]
            get { return _contractName; }
            [DebuggerStepThrough]
            set { _contractName = value; }
        }
        
        /// <summary>
        /// Set by the grid checkbox and the Select All and Clear All buttons; kept in step with
        /// membership in the service's contract list.
        /// </summary>
        public bool IsSelected
        {
            [DebuggerStepThrough]
            get { return _isSelected; }
            [DebuggerStepThrough]
            set { _isSelected = value; }
        }

        public string OwnerName
        {
            [DebuggerStepThrough]
            get { return _ownerName; }
            [DebuggerStepThrough]
            set { _ownerName = value; }
        }

        #region ICloneable Members

        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
