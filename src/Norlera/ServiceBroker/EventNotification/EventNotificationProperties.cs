/*
 * Holds the editable fields of one event notification and turns them into script. The constructor
 * takes the database from the trl and picks server scope for the server list type. When editing,
 * it also copies the loaded values and saves name, scope and queue as the originals. Pages change
 * the public properties. GetScript then emits a USE when a database is needed, a DROP of the
 * original when there is one, and a CREATE from the current values, with GetScope giving each ON
 * clause.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification
{
    /// <summary>
    /// What the event notification editor edits and the script it builds. An event notification
    /// can't be altered, so an edited one is dropped and created again.
    /// </summary>
    public class EventNotificationProperties
    {
        #region Fields
        private readonly ITrl _trl;
        /// <summary>
        /// The database from the trl's parser, used for the USE line.
        /// </summary>
        private readonly string _databaseName;
        private string _name;
        private string _targetService;
        private string _targetBroker;
        /// <summary>
        /// Stays DATABASE unless the constructor sees the server list type or loads a scope.
        /// </summary>
        private EnumScopeType _scopeType = EnumScopeType.DATABASE;
        private bool _withFanIn;
        private string _queueName;
        /// <summary>
        /// The queue's schema as loaded; GetScope uses it only when the queue name carries no
        /// schema part.
        /// </summary>
        private string _schemaQueue;
        /// <summary>
        /// Starts as an empty list, so a new notification has no events until a page adds them.
        /// </summary>
        private List<string> _events = new List<string>();

        /// <summary>
        /// The loaded notification; null when a new one is created.
        /// </summary>
        private string _origName;
        /// <summary>
        /// These stay unset for a new notification, and GetScript tests _origName alone to decide
        /// whether to emit a DROP.
        /// </summary>
        private EnumScopeType _origScopeType;
        private string _origQueueName;
        private string _origSchemaQueue;
        #endregion

        public EventNotificationProperties(ITrl trl, bool isAlter)
        {
            _trl = trl;
            _databaseName = trl.Parser.Schema;

            // Server-level notifications live under the server; everything else in a database.
            if (trl.Parser.Type == "SERVICEBROKERSERVEREVENTNOTIFICATIONS")
            {
                _scopeType = EnumScopeType.SERVER;
            }

            if (isAlter)
            {
                ServiceBrokerEventNotificationTrl databaseTrl = trl as ServiceBrokerEventNotificationTrl;
                if (databaseTrl != null)
                {
                    _name = databaseTrl.Parser.DatabaseObject;
                    _targetService = databaseTrl.TargetService;
                    _targetBroker = databaseTrl.TargetBroker;
                    _scopeType = databaseTrl.ScopeType;
                    _withFanIn = databaseTrl.WithFanIn;
                    _queueName = databaseTrl.QueueName;
                    _schemaQueue = databaseTrl.SchemaQueue;
                    // The loaded events are copied, so ticking or clearing events edits this list
                    // and not the trl's; a null list becomes empty.
                    _events = new List<string>(databaseTrl.Events ?? new List<string>());
                }

                // A server trl leaves queue name and schema null, since server scope has no queue.
                ServiceBrokerServerEventNotificationTrl serverTrl = trl as ServiceBrokerServerEventNotificationTrl;
                if (serverTrl != null)
                {
                    _name = serverTrl.Parser.DatabaseObject;
                    _targetService = serverTrl.TargetService;
                    _targetBroker = serverTrl.TargetBroker;
                    _scopeType = EnumScopeType.SERVER;
                    _withFanIn = serverTrl.WithFanIn;
                    _events = new List<string>(serverTrl.Events ?? new List<string>());
                }

                // Saved after both branches so the DROP targets the notification as loaded, even
                // after the user renames it or changes its scope.
                _origName = _name;
                _origScopeType = _scopeType;
                _origQueueName = _queueName;
                _origSchemaQueue = _schemaQueue;
            }
        }

        #region Properties

        public string Name
        {
            [DebuggerStepThrough]
            get { return _name; }
            [DebuggerStepThrough]
            set { _name = value; }
        }

        public string TargetService
        {
            [DebuggerStepThrough]
            get { return _targetService; }
            [DebuggerStepThrough]
            set { _targetService = value; }
        }

        /// <summary>
        /// The broker instance of the target service; empty means the current database.
        /// </summary>
        public string TargetBroker
        {
            [DebuggerStepThrough]
            get { return _targetBroker; }
            [DebuggerStepThrough]
            set { _targetBroker = value; }
        }

        public EnumScopeType ScopeType
        {
            [DebuggerStepThrough]
            get { return _scopeType; }
            [DebuggerStepThrough]
            set { _scopeType = value; }
        }

        public bool WithFanIn
        {
            [DebuggerStepThrough]
            get { return _withFanIn; }
            [DebuggerStepThrough]
            set { _withFanIn = value; }
        }

        /// <summary>
        /// The watched queue of a queue notification, as a name or schema.name.
        /// </summary>
        public string QueueName
        {
            [DebuggerStepThrough]
            get { return _queueName; }
            [DebuggerStepThrough]
            set { _queueName = value; }
        }

        public List<string> Events
        {
            [DebuggerStepThrough]
            get { return _events; }
            [DebuggerStepThrough]
            set { _events = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The DROP (when editing) and CREATE EVENT NOTIFICATION script.
        /// </summary>
        public string GetScript()
        {
            StringBuilder sb = new StringBuilder();
            ScriptOptions options = ScriptOptions.GetScriptOptionsForDOE(_trl.Connection);

            bool serverScope = _scopeType == EnumScopeType.SERVER;
            // USE is needed for database or queue scope. It is also needed when a loaded
            // non-server notification must be dropped even though the new one is server-wide:
            // DATABASE to SERVER emits USE, while SERVER to SERVER does not.
            if (!serverScope || (_origName != null && _origScopeType != EnumScopeType.SERVER))
            {
                sb.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(_databaseName));
                Quest.Toad.SqlServer.Common.ScriptUtils.AppendSemicolumnAndGo(sb, options);
                sb.Append(Environment.NewLine);
            }

            if (_origName != null)
            {
                // The DROP uses the original name, scope and queue, so renaming x to y drops [x]
                // and creates [y].
                sb.AppendFormat("DROP EVENT NOTIFICATION {0} ON {1}",
                    DoeUtils.EncloseInSquareBrackets(_origName),
                    GetScope(_origScopeType, _origSchemaQueue, _origQueueName));
                Quest.Toad.SqlServer.Common.ScriptUtils.AppendSemicolumnAndGo(sb, options);
                sb.Append(Environment.NewLine);
            }

            sb.AppendFormat("CREATE EVENT NOTIFICATION {0}", DoeUtils.EncloseInSquareBrackets(_name));
            sb.Append(Environment.NewLine);
            sb.AppendFormat("ON {0}", GetScope(_scopeType, _schemaQueue, _queueName));
            sb.Append(Environment.NewLine);
            if (_withFanIn)
            {
                sb.Append("WITH FAN_IN");
                sb.Append(Environment.NewLine);
            }
            // Events are written as given, unquoted: CREATE_TABLE and ALTER_TABLE give FOR
            // CREATE_TABLE, ALTER_TABLE.
            sb.AppendFormat("FOR {0}", string.Join(", ", _events.ToArray()));
            sb.Append(Environment.NewLine);
            // With no broker, the second argument is the literal 'current database'; otherwise the
            // broker text is quoted as a script string.
            sb.AppendFormat("TO SERVICE {0}, {1}",
                DoeUtils.EncloseInScriptString(_targetService),
                string.IsNullOrEmpty(_targetBroker) ? "'current database'" : DoeUtils.EncloseInScriptString(_targetBroker));
            Quest.Toad.SqlServer.Common.ScriptUtils.AppendSemicolumnAndGo(sb, options);

            return sb.ToString();
        }

        /// <summary>
        /// SERVER, DATABASE or QUEUE [schema].[queue]; a queue typed as schema.name carries its
        /// own schema.
        /// </summary>
        private static string GetScope(EnumScopeType scopeType, string schema, string queue)
        {
            if (scopeType == EnumScopeType.SERVER)
            {
                return "SERVER";
            }
            if (scopeType == EnumScopeType.DATABASE)
            {
                return "DATABASE";
            }

            // A null queue is treated as an empty name.
            string name = queue ?? string.Empty;
            int dot = name.IndexOf('.');
            // The name is split at the first dot only when that dot is not its first character.
            // dbo.Orders gives schema dbo and name Orders, overriding the schema argument; a.b.c
            // gives a and b.c; .Orders stays whole.
            if (dot > 0)
            {
                schema = name.Substring(0, dot);
                name = name.Substring(dot + 1);
            }
            // With no schema from either source, only the queue name is bracketed.
            if (string.IsNullOrEmpty(schema))
            {
                return "QUEUE " + DoeUtils.EncloseInSquareBrackets(name);
            }
            return "QUEUE " + DoeUtils.EncloseInSquareBrackets(schema, name);
        }

        #endregion
    }
}
