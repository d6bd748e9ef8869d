using System;
using System.Windows.Forms;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Schemas;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues
{
    /// <summary>
    /// General page of the queue editor: the queue's name and schema in the header, its status,
    /// retention and activation settings in a property grid.
    /// </summary>
    public partial class GeneralEditQueueControl : Quest.Toad.Controls.BaseUserControl
    {
        /// <summary>
        /// Occurs when the queue name changes.
        /// </summary>
        public event Action<string> ObjectNameChanged;

        private QueueProperties _properties;
        private ErrorProvider _errorProvider;
        private Control _teNameErrorPlace;
        private Control _cbSchemaErrorPlace;

        public GeneralEditQueueControl()
        {
            InitializeComponent();

            _errorProvider = new ErrorProvider();
            headerControl.Add(Global.GetString(GetType(), "Name:"), teName, out _teNameErrorPlace);
            headerControl.Add(Global.GetString(GetType(), "Schema:"), cbSchema, out _cbSchemaErrorPlace);
        }

        /// <summary>
        /// Initializes the control for creating or editing.
        /// </summary>
        public void Init(ITrl trl, EnumActionType actionType, QueueProperties properties)
        {
            _properties = properties;

            cbSchema.Trl = SchemaListTrl.GetSchemaListTrl(trl.Connection, properties.DatabaseName);

            // Attached before the alter branch fills the editors, so loading the name already
            // raises ObjectNameChanged with it.
            teName.TextChanged += NameTextChanged;
            cbSchema.EditValueChanged += SchemaEditValueChanged;

            if (actionType == EnumActionType.Alter)
            {
                teName.Text = properties.QueueName;
                cbSchema.Text = properties.SchemaName;
                // A queue can't be renamed or moved to another schema by ALTER QUEUE.
                teName.Properties.ReadOnly = true;
                cbSchema.Enabled = false;
            }

            propertyGrid.SelectedObject = properties;
        }

        private void NameTextChanged(object sender, EventArgs e)
        {
            _properties.QueueName = teName.Text;
            if (ObjectNameChanged != null)
            {
                ObjectNameChanged(_properties.QueueName);
            }
        }

        private void SchemaEditValueChanged(object sender, EventArgs e)
        {
            // A text that matches no listed schema keeps the schema as typed.
            _properties.SchemaName = cbSchema.SelectedTrl != null ? cbSchema.SelectedTrl.Parser.DatabaseObject : cbSchema.Text;
        }

        /// <summary>
        /// Checks the name, the schema and, with activation on, the procedure and its user.
        /// </summary>
        public bool CheckForErrors(ScriptInfo scriptInfo)
        {
            _errorProvider.Clear();

            if (string.IsNullOrEmpty(teName.Text))
            {
                var se = new ScriptError(
                    Global.GetString(GetType(), "Missing Name"),
                    Global.GetString(GetType(), "You must specify a name"), (DoePageControl)(object)Parent, _teNameErrorPlace);
                _errorProvider.SetError(_teNameErrorPlace, se.Description);
                scriptInfo.Errors.Add(se);
            }

            if (string.IsNullOrEmpty(_properties.SchemaName))
            {
                var se = new ScriptError(
                    Global.GetString(GetType(), "Missing Schema"),
                    Global.GetString(GetType(), "You must specify a schema"), (DoePageControl)(object)Parent, _cbSchemaErrorPlace);
                _errorProvider.SetError(_cbSchemaErrorPlace, se.Description);
                scriptInfo.Errors.Add(se);
            }

            if (_properties.UseActivation)
            {
                if (_properties.Procedure == null)
                {
                    var se = new ScriptError(
                        Global.GetString(GetType(), "Missing Procedure"),
                        Global.GetString(GetType(), "You must specify the activation procedure"), (DoePageControl)(object)Parent, propertyGrid);
                    _errorProvider.SetError(propertyGrid, se.Description);
                    scriptInfo.Errors.Add(se);
                }
                else if (_properties.ExecuteAs == ExecuteQueueActivationProcedure.User && _properties.OwnerProcedure == null)
                {
                    var se = new ScriptError(
                        Global.GetString(GetType(), "Missing User"),
                        Global.GetString(GetType(), "You must specify the user the procedure executes as"), (DoePageControl)(object)Parent, propertyGrid);
                    _errorProvider.SetError(propertyGrid, se.Description);
                    scriptInfo.Errors.Add(se);
                }
            }

            return scriptInfo.Errors.Count == 0;
        }
    }
}
