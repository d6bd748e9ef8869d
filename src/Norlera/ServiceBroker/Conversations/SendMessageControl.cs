/*
 * Builds a Service Broker SEND script from three inputs: a conversation handle shown read-only, a
 * message type picked from the database's message types, and an optional body. Init must run
 * first, because it stores the conversation object that CheckForErrors and GetScript both read,
 * and it loads the combo's list from that object's connection and database. CheckForErrors marks
 * empty fields with error icons and adds ScriptErrors to the caller's ScriptInfo. GetScript then
 * emits a USE for that database followed by the SEND statement.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations
{
    /// <summary>
    /// Sends a message on a conversation: the message type and the message body give a
    /// SEND ON CONVERSATION statement.
    /// </summary>
    public partial class SendMessageControl : Quest.Toad.Controls.BaseUserControl
    {
        private ServiceBrokerConversationTrl _trl;
        private ErrorProvider _errorProvider;
        /// <summary>
        /// The control that headerControl.Add hands back for the message-type row; errors for that
        /// row are set on it, and its ScriptError points to it, rather than to cbMessageType.
        /// </summary>
        private Control _cbMessageTypeErrorPlace;

        public SendMessageControl()
        {
            InitializeComponent();

            _errorProvider = new ErrorProvider();
            // The conversation and message-type editors go into the header with localized
            // captions, so this must follow InitializeComponent, which creates them.
            headerControl.Add(Global.GetString(GetType(), "Conversation:"), teConversation);
            headerControl.Add(Global.GetString(GetType(), "Message type:"), cbMessageType, out _cbMessageTypeErrorPlace);
        }

        /// <summary>
        /// Binds the control to the conversation the message is sent on.
        /// </summary>
        public void Init(ITrl trl)
        {
            _trl = trl as ServiceBrokerConversationTrl;
            // A trl of another type leaves _trl null and the box empty, which CheckForErrors then
            // reports as a missing conversation.
            teConversation.Text = _trl != null ? _trl.RelatedConversationHandle : string.Empty;
            // The list is read from the same connection and database that GetScript later switches
            // to with USE.
            cbMessageType.Trl = ServiceBrokerMessageTypesListTrl.GetTrl(trl.Connection, trl.Parser.Schema);
        }

        /// <summary>
        /// A message is sent on a known conversation handle, with a message type.
        /// </summary>
        public bool CheckForErrors(ScriptInfo scriptInfo)
        {
            // Icons from an earlier check are cleared so only the current errors show.
            _errorProvider.Clear();

            if (_trl == null || string.IsNullOrEmpty(_trl.RelatedConversationHandle))
            {
                var se = new ScriptError(
                    Global.GetString(GetType(), "Missing Conversation"),
                    Global.GetString(GetType(), "The conversation handle is unknown"), (DoePageControl)(object)Parent, teConversation);
                _errorProvider.SetError(teConversation, se.Description);
                scriptInfo.Errors.Add(se);
            }

            if (string.IsNullOrEmpty(cbMessageType.Text))
            {
                var se = new ScriptError(
                    Global.GetString(GetType(), "Missing Message Type"),
                    Global.GetString(GetType(), "You must specify a message type"), (DoePageControl)(object)Parent, _cbMessageTypeErrorPlace);
                _errorProvider.SetError(_cbMessageTypeErrorPlace, se.Description);
                scriptInfo.Errors.Add(se);
            }

            // This counts every error in scriptInfo, including any added before this call, so
            // earlier errors also make it return false.
            return scriptInfo.Errors.Count == 0;
        }

        /// <summary>
        /// The SEND script, run in the conversation's database; an empty body sends no body.
        /// </summary>
        public string GetScript()
        {
            StringBuilder sb = new StringBuilder();
            ScriptOptions options = ScriptOptions.GetScriptOptionsForDOE(_trl.Connection);

            // USE comes first so that SEND and the message type name are resolved in the
            // conversation's database.
            sb.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(_trl.Parser.Schema));
            ScriptUtils.AppendSemicolumnAndGo(sb, options);
            sb.Append(Environment.NewLine);

            sb.AppendFormat("SEND ON CONVERSATION {0}", DoeUtils.EncloseInScriptString(_trl.RelatedConversationHandle));
            sb.Append(Environment.NewLine);
            // A selected list entry gives its object name; text typed without a match is used as
            // it stands.
            string messageType = cbMessageType.SelectedTrl != null ? cbMessageType.SelectedTrl.Parser.DatabaseObject : cbMessageType.Text;
            sb.AppendFormat("MESSAGE TYPE {0}", DoeUtils.EncloseInSquareBrackets(messageType));
            // An empty body adds no parenthesized line, so the statement ends right after MESSAGE
            // TYPE.
            if (!string.IsNullOrEmpty(meBody.Text))
            {
                sb.Append(Environment.NewLine);
                sb.AppendFormat("({0})", DoeUtils.EncloseInScriptString(meBody.Text));
            }
            ScriptUtils.AppendSemicolumnAndGo(sb, options);

            return sb.ToString();
        }
    }
}
