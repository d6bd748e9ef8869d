using System;
using System.Collections.Generic;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.ServerTriggers
{
    /// <summary>
    /// The data of a CLR (assembly) server or database trigger, as loaded from the server: its
    /// identity, the assembly method it runs, its execution context, its state and the events
    /// that fire it.
    /// </summary>
    public sealed class ServerTriggerCLRPropertiesData : BaseSqlObjectProperties
    {
        private DBObjectIDStruct _objectID;
        private string _sAssemblyName = string.Empty;
        private string _sClassName = string.Empty;
        private string _sMethodName = string.Empty;
        private int _nExecutionContext;
        private string _sExecutionContextPrincipal = string.Empty;
        private bool _bEnabled = true;
        private List<string> _lstEvents = new List<string>();

        /// <summary>
        /// The trigger: ObjectName is its name, DatabaseName its database (empty for a server
        /// trigger), ObjectType tells a database trigger from a server trigger.
        /// </summary>
        [Browsable(false)]
        public DBObjectIDStruct ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        [Browsable(false)]
        public string AssemblyName
        {
            get { return _sAssemblyName; }
            set { _sAssemblyName = value; }
        }

        [Browsable(false)]
        public string ClassName
        {
            get { return _sClassName; }
            set { _sClassName = value; }
        }

        [Browsable(false)]
        public string MethodName
        {
            get { return _sMethodName; }
            set { _sMethodName = value; }
        }

        /// <summary>
        /// 1 for CALLER, 2 for OWNER, anything else for a named principal.
        /// </summary>
        [Browsable(false)]
        public int ExecutionContext
        {
            get { return _nExecutionContext; }
            set { _nExecutionContext = value; }
        }

        [Browsable(false)]
        public string ExecutionContextPrincipal
        {
            get { return _sExecutionContextPrincipal; }
            set { _sExecutionContextPrincipal = value; }
        }

        [Browsable(false)]
        public bool Enabled
        {
            get { return _bEnabled; }
            set { _bEnabled = value; }
        }

        /// <summary>
        /// The event types or groups that fire the trigger.
        /// </summary>
        [Browsable(false)]
        public List<string> Events
        {
            get { return _lstEvents; }
            set { _lstEvents = value; }
        }
    }
}
