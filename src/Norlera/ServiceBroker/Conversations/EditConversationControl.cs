/*
 * Edits a Service Broker conversation by keeping a ConversationProperties object in step with a
 * set of editors. Init loads the properties into the editors, or sets defaults for a new
 * conversation, and only then attaches the change handlers, so loading never writes back. After
 * that, each handler copies one editor's value into the shared properties. CheckForErrors later
 * reads only those properties and marks the offending editors.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations
{
    /// <summary>
    /// General page of the conversation editor. A new conversation (BEGIN DIALOG) takes its
    /// services, contract and options; an existing one can only be moved to another conversation
    /// group.
    /// </summary>
    public partial class EditConversationControl : Quest.Toad.Controls.BaseUserControl
    {
        private ConversationProperties _properties;
        private ErrorProvider _errorProvider;
        /// <summary>
        /// The three error places come from headerControl.Add and are where the ErrorProvider icon
        /// and each ScriptError point.
        /// </summary>
        private Control _cbInitiatorErrorPlace;
        private Control _beTargetErrorPlace;
        private Control _teGroupErrorPlace;

        public EditConversationControl()
        {
            InitializeComponent();

            // Labels and editors are laid out by headerControl in the order added here, and only
            // fields that can fail validation ask for an error place.
            _errorProvider = new ErrorProvider();
            headerControl.Add(Global.GetString(GetType(), "Initiator service:"), cbInitiatorService, out _cbInitiatorErrorPlace);
            headerControl.Add(Global.GetString(GetType(), "Target service:"), beTargetService, out _beTargetErrorPlace);
            headerControl.Add(Global.GetString(GetType(), "Broker instance:"), teBrokerInstance);
            headerControl.Add(Global.GetString(GetType(), "Contract:"), cbContract);
            headerControl.Add(Global.GetString(GetType(), "Conversation group:"), teConversationGroup, out _teGroupErrorPlace);
            headerControl.Add(Global.GetString(GetType(), "Lifetime:"), dtLifeTime);
            headerControl.Add(Global.GetString(GetType(), "Encryption:"), ceEncryption);
        }

        /// <summary>
        /// Must run before any editing, since every handler writes into the _properties stored
        /// here.
        /// </summary>
        public void Init(ITrl trl, EnumActionType actionType, ConversationProperties properties)
        {
            _properties = properties;

            // Both lists are limited to services and contracts of the conversation's own database.
            cbInitiatorService.Trl = ServiceBrokerServiceListTrl.GetTrl(trl.Connection, properties.DatabaseName);
            cbContract.Trl = ServiceBrokerContractListTrl.GetTrl(trl.Connection, properties.DatabaseName);

            if (actionType == EnumActionType.Alter)
            {
                cbInitiatorService.Text = properties.InitiatorServiceName;
                beTargetService.Text = properties.TargetServiceName;
                teBrokerInstance.Text = properties.ServiceBrokerInstance;
                cbContract.Text = properties.ContractName;
                teConversationGroup.Text = properties.RelatedConversationGroupId;
                ceEncryption.Checked = properties.Encryption;
                // DateTime.MaxValue marks "no lifetime", so it shows as an unchecked picker rather
                // than as a date.
                if (properties.LifeTime != DateTime.MaxValue)
                {
                    dtLifeTime.Checked = true;
                    dtLifeTime.Value = properties.LifeTime;
                }
                else
                {
                    dtLifeTime.Checked = false;
                }

                // Only MOVE CONVERSATION changes an existing conversation.
                cbInitiatorService.Enabled = false;
                // The conversation group editor stays enabled because it is the only value an
                // existing conversation can change.
                beTargetService.Enabled = false;
                teBrokerInstance.Enabled = false;
                cbContract.Enabled = false;
                dtLifeTime.Enabled = false;
                ceEncryption.Enabled = false;
            }
            else
            {
                // A new conversation has no lifetime until one is chosen, and is encrypted.
                dtLifeTime.Checked = false;
                ceEncryption.Checked = true;
                // Set directly because the CheckedChanged handler is not attached yet, so checking
                // the box above does not reach the properties.
                properties.Encryption = true;
            }

            // Attached last so the values loaded above do not fire the handlers and rewrite the
            // properties.
            cbInitiatorService.EditValueChanged += InitiatorServiceEditValueChanged;
            beTargetService.EditValueChanged += TargetServiceEditValueChanged;
            teBrokerInstance.EditValueChanged += BrokerInstanceEditValueChanged;
            cbContract.EditValueChanged += ContractEditValueChanged;
            teConversationGroup.EditValueChanged += ConversationGroupEditValueChanged;
            dtLifeTime.ValueChanged += LifeTimeValueChanged;
            ceEncryption.CheckedChanged += EncryptionCheckedChanged;
        }

        private void InitiatorServiceEditValueChanged(object sender, EventArgs e)
        {
            // A picked list entry supplies its parsed object name, while typed text is stored as
            // typed.
            _properties.InitiatorServiceName = cbInitiatorService.SelectedTrl != null
                ? cbInitiatorService.SelectedTrl.Parser.DatabaseObject
                : cbInitiatorService.Text;
        }

        private void TargetServiceEditValueChanged(object sender, EventArgs e)
        {
            _properties.TargetServiceName = beTargetService.Text;
        }

        /// <summary>
        /// Picking a service also fills in its broker instance.
        /// </summary>
        private void TargetServiceButtonClick(object sender, ButtonPressedEventArgs e)
        {
            ChooseRemoteServiceForm form = new ChooseRemoteServiceForm(ChooseObjectControl.TargetObject.Services);
            if (form.ShowDialog() == DialogResult.OK)
            {
                // Setting these texts fires their EditValueChanged handlers, which store the
                // target service and broker instance in the properties.
                beTargetService.Text = form.SelectedObject;
                teBrokerInstance.Text = form.ServiceBrokerGuid;
            }
        }

        private void BrokerInstanceEditValueChanged(object sender, EventArgs e)
        {
            _properties.ServiceBrokerInstance = teBrokerInstance.Text;
        }

        private void ContractEditValueChanged(object sender, EventArgs e)
        {
            // A picked contract gives both name and owner, but a typed name has no owner, so the
            // owner is cleared rather than left from an earlier pick.
            if (cbContract.SelectedTrl != null)
            {
                _properties.ContractName = cbContract.SelectedTrl.Parser.DatabaseObject;
                _properties.ContractOwner = cbContract.SelectedTrl.Parser.Extra[1];
            }
            else
            {
                _properties.ContractName = cbContract.Text;
                _properties.ContractOwner = string.Empty;
            }
        }

        private void ConversationGroupEditValueChanged(object sender, EventArgs e)
        {
            _properties.RelatedConversationGroupId = teConversationGroup.Text;
        }

        private void LifeTimeValueChanged(object sender, EventArgs e)
        {
            // An unchecked lifetime means none.
            _properties.LifeTime = dtLifeTime.Checked ? dtLifeTime.Value : DateTime.MaxValue;
        }

        /// <summary>
        /// Checking or unchecking the picker also raises ValueChanged, so the lifetime handler
        /// resets LifeTime to DateTime.MaxValue when it is unchecked.
        /// </summary>
        private void EncryptionCheckedChanged(object sender, EventArgs e)
        {
            _properties.Encryption = ceEncryption.Checked;
        }

        /// <summary>
        /// A new conversation needs both services; a group must be a GUID.
        /// </summary>
        public bool CheckForErrors(ScriptInfo scriptInfo)
        {
            // Marks left by an earlier check are removed first, so only the current problems show.
            _errorProvider.Clear();

            // Testing Enabled skips these checks when altering, where the service editors are
            // locked and only the group can change.
            if (cbInitiatorService.Enabled && string.IsNullOrEmpty(_properties.InitiatorServiceName))
            {
                // The parent is cast to DoePageControl, so this control must sit directly on such
                // a page or the cast throws.
                var se = new ScriptError(
                    Global.GetString(GetType(), "Missing Initiator Service"),
                    Global.GetString(GetType(), "You must specify the initiator service"), (DoePageControl)(object)Parent, _cbInitiatorErrorPlace);
                _errorProvider.SetError(_cbInitiatorErrorPlace, se.Description);
                scriptInfo.Errors.Add(se);
            }

            if (beTargetService.Enabled && string.IsNullOrEmpty(_properties.TargetServiceName))
            {
                var se = new ScriptError(
                    Global.GetString(GetType(), "Missing Target Service"),
                    Global.GetString(GetType(), "You must specify the target service"), (DoePageControl)(object)Parent, _beTargetErrorPlace);
                _errorProvider.SetError(_beTargetErrorPlace, se.Description);
                scriptInfo.Errors.Add(se);
            }

            Guid group;
            // An empty group passes and is treated as none, while text such as "abc" fails
            // Guid.TryParse and is reported in both modes.
            if (!string.IsNullOrEmpty(_properties.RelatedConversationGroupId) && !Guid.TryParse(_properties.RelatedConversationGroupId, out group))
            {
                var se = new ScriptError(
                    Global.GetString(GetType(), "Wrong Conversation Group"),
                    Global.GetString(GetType(), "The conversation group must be a GUID"), (DoePageControl)(object)Parent, _teGroupErrorPlace);
                _errorProvider.SetError(_teGroupErrorPlace, se.Description);
                scriptInfo.Errors.Add(se);
            }

            // This counts every error in scriptInfo, including any added before this call, so it
            // returns true only if none exist at all.
            return scriptInfo.Errors.Count == 0;
        }
    }
}
