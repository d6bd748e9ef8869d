using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    /// <summary>
    /// Holds the choices of the event notification wizard and builds its two scripts: the target
    /// script creates the queue and the service that receive the notifications, the source script
    /// creates the event notification itself.
    /// </summary>
    public class EventNotificationContext
    {
        /// <summary>
        /// The contract every event notification service must accept.
        /// </summary>
        private const string PostEventNotificationContract = "http://schemas.microsoft.com/SQL/Notifications/PostEventNotification";

        public EventNotificationContext()
        {
            Events = new List<string>();
            InitiatingQueue = string.Empty;
            ScopeType = EnumScopeType.DATABASE;
        }

        /// <summary>
        /// The connection and database the notification is created in.
        /// </summary>
        public IConnection Connection { get; set; }
        public string Database { get; set; }

        /// <summary>
        /// The connection the target service is created on; the source connection when not set.
        /// </summary>
        public IConnection TargetConnection
        {
            get { return _targetConnection ?? Connection; }
            set { _targetConnection = value; }
        }
        private IConnection _targetConnection;

        /// <summary>
        /// The database of the target service; the source database when not set.
        /// </summary>
        public string TargetDatabase
        {
            get { return string.IsNullOrEmpty(_targetDatabase) ? Database : _targetDatabase; }
            set { _targetDatabase = value; }
        }
        private string _targetDatabase;

        public bool AutoCreateTargetService { get; set; }

        public EnumScopeType ScopeType { get; set; }

        /// <summary>
        /// The queue whose events are notified; empty for database scope.
        /// </summary>
        public string InitiatingQueue { get; set; }

        public List<string> Events { get; set; }

        public ScriptAction ScriptAction { get; set; }

        public Exception Exception { get; set; }

        /// <summary>
        /// The name of the event notification; made up from the database name when not set.
        /// </summary>
        public string NotificationName
        {
            get { return string.IsNullOrEmpty(_notificationName) ? GeneratedName("EventNotification") : _notificationName; }
            set { _notificationName = value; }
        }
        private string _notificationName;

        /// <summary>
        /// The service that receives the notifications; made up from the database name when not set.
        /// </summary>
        public string TargetService
        {
            get { return string.IsNullOrEmpty(_targetService) ? GeneratedName("EventNotificationService") : _targetService; }
            set { _targetService = value; }
        }
        private string _targetService;

        /// <summary>
        /// The queue of the target service; made up from the database name when not set.
        /// </summary>
        public string TargetQueue
        {
            get { return string.IsNullOrEmpty(_targetQueue) ? GeneratedName("EventNotificationQueue") : _targetQueue; }
            set { _targetQueue = value; }
        }
        private string _targetQueue;

        /// <summary>
        /// The schema of the queue the user defined for a service defined manually; empty when none was.
        /// </summary>
        public string TargetQueueSchema { get; set; }

        /// <summary>
        /// The script of the queue the user defined for a service defined manually; empty when none was.
        /// </summary>
        public string TargetQueueScript { get; set; }

        /// <summary>
        /// The script that creates the target queue (as the user defined it, when the service is
        /// defined manually) and the service on it. Empty when no queue was defined manually.
        /// </summary>
        public string GetTargetScriptForExecution()
        {
            if (!AutoCreateTargetService && string.IsNullOrEmpty(TargetQueueScript))
            {
                return string.Empty;
            }

            StringBuilder script = new StringBuilder();
            script.AppendLine(UseDatabaseScript(TargetDatabase));
            if (AutoCreateTargetService)
            {
                script.AppendFormat("CREATE QUEUE {0};", DoeUtils.EncloseInSquareBrackets(TargetQueue));
            }
            else
            {
                script.Append(TargetQueueScript);
            }
            script.AppendLine();
            script.AppendFormat("CREATE SERVICE {0} ON QUEUE {1} ({2});",
                DoeUtils.EncloseInSquareBrackets(TargetService),
                DoeUtils.EncloseInSquareBrackets(TargetQueueSchema, TargetQueue),
                DoeUtils.EncloseInSquareBrackets(PostEventNotificationContract));
            script.AppendLine();
            return script.ToString();
        }

        /// <summary>
        /// The script that creates the event notification on the database or on the initiating
        /// queue, for the selected events, sent to the target service.
        /// </summary>
        public string GetSourceScriptForExecution()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine(UseDatabaseScript(Database));
            script.AppendFormat("CREATE EVENT NOTIFICATION {0}", DoeUtils.EncloseInSquareBrackets(NotificationName));
            script.AppendLine();

            if (ScopeType == EnumScopeType.QUEUE)
            {
                script.AppendFormat("ON QUEUE {0}", DoeUtils.EncloseInSquareBrackets(InitiatingQueue));
            }
            else if (ScopeType == EnumScopeType.SERVER)
            {
                script.Append("ON SERVER");
            }
            else
            {
                script.Append("ON DATABASE");
            }
            script.AppendLine();

            script.AppendFormat("FOR {0}", string.Join(", ", Events.ToArray()));
            script.AppendLine();

            // A target in the same database is addressed as the current database; otherwise the
            // broker instance of the target database is looked up when the script runs.
            script.AppendFormat("TO SERVICE {0}, {1};", DoeUtils.EncloseInScriptString(TargetService), TargetBrokerInstance());
            script.AppendLine();
            return script.ToString();
        }

        private string TargetBrokerInstance()
        {
            if (TargetConnection == Connection && string.Compare(TargetDatabase, Database, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return "'current database'";
            }
            return DoeUtils.EncloseInScriptString(GetBrokerInstance(TargetConnection, TargetDatabase));
        }

        /// <summary>
        /// Reads the broker instance of a database.
        /// </summary>
        private static string GetBrokerInstance(IConnection connection, string database)
        {
            using (System.Data.IDbCommand command = connection.CreateCommand("SELECT CONVERT(nvarchar(128), service_broker_guid) FROM sys.databases WHERE name = @DatabaseName"))
            {
                System.Data.IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@DatabaseName";
                parameter.DbType = System.Data.DbType.String;
                parameter.Value = database;
                command.Parameters.Add(parameter);

                object value = command.ExecuteScalar();
                return (value == null || value is DBNull) ? string.Empty : (string)value;
            }
        }

        private static string UseDatabaseScript(string database)
        {
            return string.Format("USE {0};", DoeUtils.EncloseInSquareBrackets(database));
        }

        private string GeneratedName(string prefix)
        {
            return prefix + "_" + Database;
        }
    }
}
