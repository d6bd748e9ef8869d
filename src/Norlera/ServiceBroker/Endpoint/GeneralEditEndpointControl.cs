/*
 * Edits the general settings of a Service Broker endpoint (owner, name, state, port and listen
 * address) by writing each editor change straight into the EndpointProperties object passed to
 * Init. Init must run before any editor changes, since every handler writes through that stored
 * object. In Alter mode, Init also loads the editors from the same object. CheckForErrors later
 * validates the editors and marks faulty fields through the ErrorProvider, using the error anchors
 * that the header rows hand back in the constructor.
 */
using System;
using System.Windows.Forms;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Endpoint
{
    public partial class GeneralEditEndpointControl : UserControl
    {
        /// <summary>
        /// Occurs when endpoint name changed.
        /// </summary>
        public event Action<string> ObjectNameChanged = delegate { };

        private Control _cbOwnerErrorPlace;
        private Control _teNameErrorPlace;
        private Control _cbStateErrorPlace;
        private ErrorProvider _errorProvider;
        private EndpointProperties _properties;

        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralEditEndpointControl"/> class.
        /// </summary>
        public GeneralEditEndpointControl()
        {
            InitializeComponent();
            _errorProvider = new ErrorProvider();
            // Header rows appear in the order Owner, Name, State, TCP protocol. Each out argument
            // receives the control that CheckForErrors anchors its error markers to.
            headerControl.Add(Global.GetString(GetType(), "Owner:"), cbOwner, out _cbOwnerErrorPlace);
            headerControl.Add(Global.GetString(GetType(), "Name:"), teName, out _teNameErrorPlace);
            headerControl.Add(Global.GetString(GetType(), "State:"), cbState, out _cbStateErrorPlace);
            headerControl.Add(Global.GetString(GetType(), "TCP protocol:"), panelIpAddress, out _cbStateErrorPlace);
        }

        /// <summary>
        /// Initializes the control for creating or editing.
        /// </summary>
        /// <param name="trl"></param>
        /// <param name="actionType"></param>
        /// <param name="properties"></param>
        public void Init(ITrl trl, EnumActionType actionType, EndpointProperties properties)
        {
            _properties = properties;

            cbOwner.Trl = LoginListTrl.GetLoginListTrl(trl.Connection);
            cbState.Trl = new Trl.VirtualListTrl(trl.Connection, typeof(EndpointStates), null);

            // The handler is attached before Alter mode sets teName.Text, so loading an existing
            // name also copies it back into the properties and raises ObjectNameChanged with it.
            teName.TextChanged += (sender, e) =>
                                      {
                                          _properties.Name = teName.Text;
                                          ObjectNameChanged(_properties.Name);
                                      };

            if (actionType == EnumActionType.Alter)
            {
                teName.Text = properties.Name;
                // An existing endpoint's name is locked, but an empty loaded name stays editable.
                if (!string.IsNullOrEmpty(properties.Name))
                {
                    teName.Properties.ReadOnly = true;
                }
                cbOwner.Text = properties.Owner;
                cbState.Text = properties.State.ToString();
                sePort.EditValue = Convert.ToDecimal(properties.Port);

                if (properties.ListenIpAddress)
                {
                    ceListenAddress.Checked = true;
                    ipAddress.Text = properties.IpAddress;
                }
            }
        }

        private void ListenAddressCheckedChanged(object sender, EventArgs e)
        {
            // The checkbox state flows to the IP label, the IP editor and the ListenIpAddress flag
            // in one chained assignment, so all three stay in step. The designer starts the IP
            // editor disabled.
            _properties.ListenIpAddress = lblIpAddress.Enabled = ipAddress.Enabled = ceListenAddress.Checked;
        }

        private void OwnerEditValueChanged(object sender, EventArgs e)
        {
            // Without a selected login, the owner keeps its previous value.
            if (cbOwner.SelectedTrl != null)
            {
                _properties.Owner = cbOwner.SelectedTrl.Name;
            }
        }

        private void StateEditValueChanged(object sender, EventArgs e)
        {
            EndpointStates state;
            // Parsing ignores case, and text that names no EndpointStates member leaves the state
            // unchanged.
            if (Enum.TryParse<EndpointStates>(cbState.Text, true, out state))
            {
                _properties.State = state;
            }
        }

        private void PortEditValueChanged(object sender, EventArgs e)
        {
            _properties.Port = Convert.ToInt32(sePort.EditValue);
        }

        private void IpAddressEditValueChanged(object sender, EventArgs e)
        {
            _properties.IpAddress = ipAddress.Text;
        }

        public bool CheckForErrors(ScriptInfo scriptInfo)
        {
            // Markers from a previous check are removed first, so only current problems show.
            _errorProvider.Clear();

            if (string.IsNullOrEmpty(teName.Text))
            {
                var se = new ScriptError(
                    Global.GetString(GetType(), "Missing Name"),
                    Global.GetString(GetType(), "You must specify a name"), (DoePageControl)(object)Parent, _teNameErrorPlace);
                _errorProvider.SetError(_teNameErrorPlace, se.Description);
                scriptInfo.Errors.Add(se);
            }

            if (string.IsNullOrEmpty(cbOwner.Text))
            {
                var se = new ScriptError(
                    Global.GetString(GetType(), "Missing Owner"),
                    Global.GetString(GetType(), "You must specify an owner"), (DoePageControl)(object)Parent, _cbOwnerErrorPlace);
                _errorProvider.SetError(_cbOwnerErrorPlace, se.Description);
                scriptInfo.Errors.Add(se);
            }

            // The IP address is required only while listening on an address is checked. Here the
            // editor itself serves as the error anchor.
            if (ceListenAddress.Checked)
            {
                if (string.IsNullOrEmpty(ipAddress.Text))
                {
                    var se = new ScriptError(
                        Global.GetString(GetType(), "Missing Address"),
                        Global.GetString(GetType(), "You must specify an IP address"), (DoePageControl)(object)Parent, ipAddress);
                    _errorProvider.SetError(ipAddress, se.Description);
                    scriptInfo.Errors.Add(se);
                }
            }

            // The result counts every error in scriptInfo, so errors added before this call also
            // make it return false.
            return scriptInfo.Errors.Count == 0;
        }
    }
}
