using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification
{
    /// <summary>
    /// One row of the event notifications grid. The list query returns a row per notification and
    /// event; the rows of one notification are merged into one object whose Events map each event
    /// type to its name.
    /// </summary>
    public class EventNotification
    {
        private string _name;
        private string _owner;
        private string _serviceName;
        private string _brokerInstance;
        private DateTime _createDate;
        private DateTime _modifyDate;
        private string _parentClass;
        private int _objectId;
        private string _schemaQueue;
        private string _queueName;
        private Dictionary<int, string> _events = new Dictionary<int, string>();

        [GlobalizedName("Event Notification Name")]
        public string Name
        {
            [DebuggerStepThrough]
            get { return _name; }
            [DebuggerStepThrough]
            set { _name = value; }
        }

        public string Owner
        {
            [DebuggerStepThrough]
            get { return _owner; }
            [DebuggerStepThrough]
            set { _owner = value; }
        }

        [GlobalizedName("Service Name")]
        public string ServiceName
        {
            [DebuggerStepThrough]
            get { return _serviceName; }
            [DebuggerStepThrough]
            set { _serviceName = value; }
        }

        [GlobalizedName("Broker Instance")]
        public string BrokerInstance
        {
            [DebuggerStepThrough]
            get { return _brokerInstance; }
            [DebuggerStepThrough]
            set { _brokerInstance = value; }
        }

        /// <summary>
        /// The events the notification fires for, as one comma separated text for the grid.
        /// </summary>
        [GlobalizedName("Events")]
        public string EventNames
        {
            get { return string.Join(", ", new List<string>(_events.Values).ToArray()); }
        }

        [GlobalizedName("Create Date")]
        public DateTime CreateDate
        {
            [DebuggerStepThrough]
            get { return _createDate; }
            [DebuggerStepThrough]
            set { _createDate = value; }
        }

        [GlobalizedName("Modify Date")]
        public DateTime ModifyDate
        {
            [DebuggerStepThrough]
            get { return _modifyDate; }
            [DebuggerStepThrough]
            set { _modifyDate = value; }
        }

        /// <summary>
        /// DATABASE, OBJECT_OR_COLUMN (a queue) or SERVER.
        /// </summary>
        [GlobalizedName("Parent Class")]
        public string ParentClass
        {
            [DebuggerStepThrough]
            get { return _parentClass; }
            [DebuggerStepThrough]
            set { _parentClass = value; }
        }

        [Browsable(false)]
        public int ObjectId
        {
            [DebuggerStepThrough]
            get { return _objectId; }
            [DebuggerStepThrough]
            set { _objectId = value; }
        }

        /// <summary>
        /// The schema of the queue of a queue notification.
        /// </summary>
        [Browsable(false)]
        public string SchemaQueue
        {
            [DebuggerStepThrough]
            get { return _schemaQueue; }
            [DebuggerStepThrough]
            set { _schemaQueue = value; }
        }

        [GlobalizedName("Queue Name")]
        public string QueueName
        {
            [DebuggerStepThrough]
            get { return _queueName; }
            [DebuggerStepThrough]
            set { _queueName = value; }
        }

        /// <summary>
        /// Event type to event name.
        /// </summary>
        [Browsable(false)]
        public Dictionary<int, string> Events
        {
            [DebuggerStepThrough]
            get { return _events; }
        }
    }
}
