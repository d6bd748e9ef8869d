/*
 * Edits a broker priority: its name, contract, local service, remote service and a level from 1 to
 * 10, each written into a shared PriorityProperties object as the user edits. The constructor
 * places each editor under a localized caption in the header. Init then fills the contract and
 * service combos with an "any" value plus the lists for the trl's schema, sets the track bar, and
 * for Alter loads the existing values and locks the name. Change handlers copy each editor into
 * the properties object, and name changes also raise ObjectNameChanged. CheckForErrors checks only
 * that a name is present.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Priorities {
    public partial class EditPriorityControl : UserControl {
        /// <summary>
        /// Set by Init; every change handler writes to it, so editors must not change before Init
        /// runs.
        /// </summary>
        private PriorityProperties _properties;

        private ErrorProvider _errorProvider;
        /// <summary>
        /// Filled through the out argument of headerControl.Add; the error icon is placed on it
        /// rather than on teName.
        /// </summary>
        private Control _teNameErrorPlace;

        /// <summary>
        /// Raised with the new name on every name text change, including the Alter preload in Init.
        /// </summary>
        public event Action<string> ObjectNameChanged;

        public EditPriorityControl() {
            InitializeComponent();

            _errorProvider = new ErrorProvider();

            // The order of these Add calls sets the order of the captions in the header.
            headerControl.Add(Global.GetString(GetType(), "Priority Name:"), teName, out _teNameErrorPlace);
            headerControl.Add(Global.GetString(GetType(), "Contract:"), cbContract);
            headerControl.Add(Global.GetString(GetType(), "Local Service:"), cbServices);
            headerControl.Add(Global.GetString(GetType(), "Remote Service:"), beRemoteService);
            headerControl.Add(Global.GetString(GetType(), "Priority:"), pnlPriorityContainer);
        }

        public void Init(ITrl trl, EnumActionType actionType, PriorityProperties properties) {
            _properties = properties;

            // Each combo lists the GenerateAnyValue entry first, followed by the contracts (or
            // services) in trl.Parser.Schema on the same connection.
            cbContract.Trls = new TrlCollection(PriorityProperties.GenerateAnyValue(trl.Connection),
                                                                 ServiceBrokerContractListTrl.GetTrl(trl.Connection, trl.Parser.Schema));
            cbServices.Trls = new TrlCollection(PriorityProperties.GenerateAnyValue(trl.Connection),
                                                                 ServiceBrokerServiceListTrl.GetTrl(trl.Connection, trl.Parser.Schema));

            // Only 1 to 10, the range shown by the labels, is kept. Setting EditValue fires
            // tbPriority_EditValueChanged, so a stored 0 becomes 5 on the bar and then 5 in
            // Priority as well.
            if (_properties.Priority > 0 && _properties.Priority < 11) {
                tbPriority.EditValue = (int) _properties.Priority;
            }
            else {
                tbPriority.EditValue = 5;
            }

            if (actionType == EnumActionType.Alter) {
                teName.Enabled = false;
                teName.Text = _properties.PriorityName;

                // The handler is detached while Text is set so that it cannot rewrite ContractName
                // and ContractOwner from whatever SelectedTrl the text yields, which would lose
                // the loaded owner or clear both.
                cbContract.EditValueChanged -= ContractEditValueChanged;
                cbContract.Text = _properties.ContractName;
                cbContract.EditValueChanged += ContractEditValueChanged;

                cbServices.EditValueChanged -= ServicesEditValueChanged;
                cbServices.Text = _properties.ServiceName;
                cbServices.EditValueChanged += ServicesEditValueChanged;

                // The remote service handler stays attached, so this writes RemoteServiceName back
                // with the same value.
                beRemoteService.Text = _properties.RemoteServiceName;
            }
        }

        private void RemoteServiceButtonClick(object sender, ButtonPressedEventArgs e) {
            // The text changes only when the dialog returns OK; RemoteServiceEditValueChanged then
            // copies it into RemoteServiceName.
            ChooseRemoteServiceForm form = new ChooseRemoteServiceForm(ChooseObjectControl.TargetObject.Services);

            if (form.ShowDialog() == DialogResult.OK) {
                beRemoteService.Text = form.SelectedObject;
            }
        }

        private void NameEditValueChanged(object sender, EventArgs e) {
            _properties.PriorityName = teName.Text;

            if (ObjectNameChanged != null) {
                ObjectNameChanged(_properties.PriorityName);
            }
        }

        private void ContractEditValueChanged(object sender, EventArgs e) {
            if (cbContract.SelectedTrl != null) {
                // A VirtualChildTrl has its Name stored and an empty owner. A real contract is
                // stored by Parser.DatabaseObject, with Parser.Extra[1] as the owner.
                if (cbContract.SelectedTrl is VirtualChildTrl) {
                    _properties.ContractName = cbContract.SelectedTrl.Name;
                    _properties.ContractOwner = string.Empty;
                }
                else {
                    _properties.ContractName = cbContract.SelectedTrl.Parser.DatabaseObject;
                    _properties.ContractOwner = cbContract.SelectedTrl.Parser.Extra[1];
                }
            }
            else {
                // Clearing the combo stores empty strings in both values, not null.
                _properties.ContractName = _properties.ContractOwner = string.Empty;
            }
        }

        private void ServicesEditValueChanged(object sender, EventArgs e) {
            if (cbServices.SelectedTrl != null) {
                // Same rule as for contracts: a VirtualChildTrl has its Name stored and an empty
                // user, and a real service uses Parser.DatabaseObject and Parser.Extra[1].
                if (cbServices.SelectedTrl is VirtualChildTrl) {
                    _properties.ServiceName = cbServices.SelectedTrl.Name;
                    _properties.ServiceUser = string.Empty;
                }
                else {
                    _properties.ServiceName = cbServices.SelectedTrl.Parser.DatabaseObject;
                    _properties.ServiceUser = cbServices.SelectedTrl.Parser.Extra[1];
                }
            }
            else {
                _properties.ServiceName = _properties.ServiceUser = string.Empty;
            }
        }

        private void RemoteServiceEditValueChanged(object sender, EventArgs e) {
            _properties.RemoteServiceName = beRemoteService.Text;
        }

        /// <summary>
        /// Only the name is checked; an empty contract or service passes. The result counts every
        /// error already in scriptInfo.
        /// </summary>
        public bool CheckForErrors(ScriptInfo scriptInfo) {
            _errorProvider.Clear();

            if (string.IsNullOrEmpty(teName.Text)) {
                ScriptError scriptError = new ScriptError(Global.GetString(GetType(), "Missing Name"),
                                                          Global.GetString(GetType(), "You must specify an name"), (DoePageControl) (object) Parent,
                                                          _teNameErrorPlace, null);
                // The icon is placed on the header's placeholder for the name row.
                _errorProvider.SetError(_teNameErrorPlace, scriptError.Description);

                scriptInfo.Errors.Add(scriptError);
            }

            return scriptInfo.Errors.Count == 0;
        }

        private void tbPriority_EditValueChanged(object sender, EventArgs e) {
            // The track bar runs from 1 to 10, so the value always fits in a byte.
            _properties.Priority = Convert.ToByte(tbPriority.EditValue);
        }
    }
}
