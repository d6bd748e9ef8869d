/*
 * Binds the general page of an event notification editor to a shared EventNotificationProperties
 * object. Each edit handler copies its control's value straight into that object, so the object
 * tracks the UI as the user types. Init has to run before any user edit, because it stores the
 * object that every handler writes to. Init also disables the scope radios that do not fit the
 * parser type. CheckForErrors checks the name and target service and marks empty fields. Name and
 * scope changes are raised as events for the hosting page.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification
{
    public partial class GeneralEditEventNotificationControl : Quest.Toad.Controls.BaseUserControl
    {
        /// <summary>
        /// Set only by Init; the designer-wired handlers dereference it directly.
        /// </summary>
        private EventNotificationProperties _properties;
        /// <summary>
        /// Returned by headerControl.Add and used as both the ScriptError location and the
        /// ErrorProvider anchor.
        /// </summary>
        private Control _teNameErrorPlace;
        private Control _beTargetServiceErrorPlace;
        private ErrorProvider _errorProvider;

        /// <summary>
        /// Raised on every text change of the name box, with the new name.
        /// </summary>
        public event Action<string> ObjectNameChanged;
        public event Action<EnumScopeType> ScopeTypeChanged;      

        public GeneralEditEventNotificationControl()
        {
            InitializeComponent();

            _errorProvider = new ErrorProvider();

            // The Add calls lay out the header rows top to bottom in this order; only the two
            // validated rows ask for an error place.
            headerControl.Add(Global.GetString(GetType(), "Name:"), teName, out _teNameErrorPlace);
            headerControl.Add(Global.GetString(GetType(), "Target service:"), beTargetService, out _beTargetServiceErrorPlace);
            headerControl.Add(string.Empty, lblTargetServiceDescription);
            headerControl.Add(Global.GetString(GetType(), "GUID target SB:"), beTargetBroker);
            headerControl.Add(string.Empty, lblTargetBrokerDescription);
            headerControl.Add(Global.GetString(GetType(), "Scope:"), panelScopeType);
            headerControl.Add(string.Empty, ceWithFanIn);
            headerControl.Add(string.Empty, lblWithFanInDescription);
        }

        public void Init(ITrl trl, EnumActionType actionType, EventNotificationProperties properties)
        {
            _properties = properties;
            // Attached here rather than in the designer, so _properties is set before it can fire;
            // calling Init twice would attach a second handler.
            teName.TextChanged += delegate { _properties.Name = teName.Text; if (ObjectNameChanged != null) { ObjectNameChanged(_properties.Name); } };

            // Server-level notifications allow only Server scope; any other type loads the queue
            // list for the parser's schema and allows Database or Queue.
            if (trl.Parser.Type == "SERVICEBROKERSERVEREVENTNOTIFICATIONS")
            {
                ceDatabase.Enabled = false;
                ceQueue.Enabled = false;
            }
            else
            {
                cbQueues.Trl = ServiceBrokerQueueListTrl.GetTrl(trl.Connection, trl.Parser.Schema);
                ceServer.Enabled = false;
            }

            // Because the TextChanged handler is already attached, setting the text writes the
            // same name back and raises ObjectNameChanged.
            if (actionType == EnumActionType.EDIT)
            {
                teName.Enabled = false;
                teName.Text = _properties.Name;
                beTargetService.Text = _properties.TargetService;
                beTargetBroker.Text = _properties.TargetBroker;
            }
            
            // Checking a radio fires RadioGroupCheckedChanged, which writes the scope back and
            // raises ScopeTypeChanged; a scope matching none of these leaves every radio
            // unchecked.
            if (_properties.ScopeType == EnumScopeType.DATABASE)
            {
                ceDatabase.Checked = true;
            }
            else if(_properties.ScopeType == EnumScopeType.QUEUE)
            {
                ceQueue.Checked = true;
            }
            else if (_properties.ScopeType == EnumScopeType.SERVER)
            {
                ceServer.Checked = true;
            }
        }

        private void TargetServiceButtonClick(object sender, ButtonPressedEventArgs e)
        {
            var form = new ChooseRemoteServiceForm(ChooseObjectControl.TargetObject.Services);
            if (form.ShowDialog() == DialogResult.OK)
            {
                // Choosing a service also fills the broker GUID from the same dialog, replacing
                // any GUID typed earlier.
                beTargetService.Text = form.SelectedObject;
                beTargetBroker.Text = form.ServiceBrokerGuid;
            }      
        }

        private void TargetBrokerButtonClick(object sender, ButtonPressedEventArgs e)
        {
            var form = new ChooseRemoteServiceForm(ChooseObjectControl.TargetObject.ServiceBrokerGuid);
            if (form.ShowDialog() == DialogResult.OK)
            {
                beTargetBroker.Text = form.SelectedObject;
            } 
        }

        private void TargetBrokerEditValueChanged(object sender, EventArgs e)
        {
            _properties.TargetBroker = beTargetBroker.Text;
        }

        private void TargetServiceEditValueChanged(object sender, EventArgs e)
        {
            _properties.TargetService = beTargetService.Text;
        }

        /// <summary>
        /// Returns false if scriptInfo already holds errors from elsewhere, since it counts the
        /// whole list. Parent must be a DoePageControl or the cast throws when an error is built.
        /// </summary>
        public bool CheckForErrors(ScriptInfo scriptInfo)
        {
            _errorProvider.Clear();
            ScriptError error;
            if (string.IsNullOrEmpty(_properties.Name))
            {
                error = new ScriptError(
                    Global.GetString(GetType(), "Missing Name"),
                    Global.GetString(GetType(), "You must specify a name"),
                    (DoePageControl)Parent, _teNameErrorPlace, null);
                _errorProvider.SetError(_teNameErrorPlace, error.Description);
                scriptInfo.Errors.Add(error);
            }

            if (string.IsNullOrEmpty(_properties.TargetService))
            {
                error = new ScriptError(
                    Global.GetString(GetType(), "Missing service"),
                    Global.GetString(GetType(), "You must specify a target service"),
                    (DoePageControl)Parent, _beTargetServiceErrorPlace, null);
                _errorProvider.SetError(_beTargetServiceErrorPlace, error.Description);
                scriptInfo.Errors.Add(error);
            }
            return scriptInfo.Errors.Count == 0;
        }

        private void RadioGroupCheckedChanged(object sender, EventArgs e)
        {
            // The queue list is usable only under Queue scope; any state other than Database or
            // Queue checked, including none checked, is stored as SERVER.
            cbQueues.Enabled = ceQueue.Checked;
            if (ceDatabase.Checked)
            {
                _properties.ScopeType = EnumScopeType.DATABASE;
            }
            else if (ceQueue.Checked)
            {
                _properties.ScopeType = EnumScopeType.QUEUE;
            }
            else
            {
                _properties.ScopeType = EnumScopeType.SERVER;
            }

            if (ScopeTypeChanged != null)
            {
                ScopeTypeChanged(_properties.ScopeType);
            }
        }

        private void WithFanInCheckedChanged(object sender, EventArgs e)
        {
            _properties.WithFanIn = ceWithFanIn.Checked;
        }

        private void QueuesEditValueChanged(object sender, EventArgs e)
        {
            // Stores the displayed text of the combo, not its edit value.
            _properties.QueueName = cbQueues.Text;
        }
    }
}
