using System;
using System.Data;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues;
using Quest.Toad.SqlServer.Trl.ServiceBroker;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    /// <summary>
    /// Defines a new queue for the wizard's target service, with the queue editor's general page,
    /// and gives its creation script.
    /// </summary>
    public partial class CreateQueueControl : Quest.Toad.Controls.BaseUserControl
    {
        private IConnection _connection;
        private QueueProperties _properties;

        public CreateQueueControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised with true when the queue can be created as defined, false otherwise.
        /// </summary>
        public event Action<bool> Valid;

        /// <summary>
        /// Starts a new queue in the database.
        /// </summary>
        public void Init(IConnection connection, string databaseName)
        {
            _connection = connection;
            ServiceBrokerQueueListTrl trl = ServiceBrokerQueueListTrl.GetTrl(connection, databaseName);
            _properties = new QueueProperties(trl, false);

            generalEditQueueControl.ObjectNameChanged += QueueNameChanged;
            generalEditQueueControl.Init(trl, EnumActionType.Create, _properties);
            RaiseValid();
        }

        /// <summary>
        /// The CREATE QUEUE script, without the editor's USE of the database and batch separator,
        /// so that it runs within the caller's batch.
        /// </summary>
        public string GetCreationScript()
        {
            string script = _properties.GetScript();
            return script.Substring(script.IndexOf("CREATE QUEUE", StringComparison.Ordinal));
        }

        public string QueueName
        {
            get { return _properties == null ? string.Empty : _properties.QueueName; }
        }

        public string QueueSchema
        {
            get { return _properties == null ? string.Empty : _properties.SchemaName; }
        }

        /// <summary>
        /// False while activation is on and no procedure is chosen, as the queue can't be scripted
        /// then.
        /// </summary>
        public bool HasActivationProcedure
        {
            get { return _properties == null || !_properties.UseActivation || _properties.Procedure != null; }
        }

        /// <summary>
        /// The bracketed name of the activation procedure; empty without activation.
        /// </summary>
        public string ProcedureName
        {
            get { return (_properties == null || !_properties.UseActivation) ? string.Empty : _properties.ProcedureName; }
        }

        /// <summary>
        /// The definition of the activation procedure as stored on the server; empty without
        /// activation.
        /// </summary>
        public string ProcedureScript
        {
            get
            {
                string procedureName = ProcedureName;
                if (string.IsNullOrEmpty(procedureName))
                {
                    return string.Empty;
                }

                using (IDbCommand command = _connection.CreateCommand("SELECT OBJECT_DEFINITION(OBJECT_ID(@ProcedureName))"))
                {
                    IDbDataParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@ProcedureName";
                    parameter.DbType = DbType.String;
                    parameter.Value = procedureName;
                    command.Parameters.Add(parameter);

                    object value = command.ExecuteScalar();
                    return (value == null || value is DBNull) ? string.Empty : (string)value;
                }
            }
        }

        /// <summary>
        /// Reports again once shown, since the owner listens only after Init.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            RaiseValid();
        }

        private void QueueNameChanged(string name)
        {
            RaiseValid();
        }

        private void RaiseValid()
        {
            if (Valid != null)
            {
                Valid(!string.IsNullOrEmpty(QueueName));
            }
        }
    }
}
