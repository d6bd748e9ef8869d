/*
 * Edits a Service Broker contract. The form hands an edit control a ContractProperties object
 * built from the current Trl, and on scripting turns that object into a notification that carries
 * the T-SQL. When altering, ContractProperties copies the contract's message types, name and owner
 * and keeps a deep clone as the baseline. Its GetScript returns an empty string while the state
 * still equals that baseline; otherwise it emits USE, a DROP of the original contract when a
 * baseline exists, and a CREATE. Initialize must run before GetScript, because it creates
 * _properties and gives the control the same instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Quest.Toad.Doe;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Util;
using Quest.Toad.Notification;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Contracts
{
    public class ContractsEditForm : SqlServerDoeForm
    {
        #region Properties
        /// <summary>
        /// Created in Initialize and given to editContractControl; GetScript later reads this same
        /// instance.
        /// </summary>
        private ContractProperties _properties;
        #endregion

        public ContractsEditForm()
            : base()
        {
            InitializeComponent();
            helpTopicProvider.SetHelpFile(this, "toad.chm");
            helpTopicProvider.SetHelpTopic(this, "1070");
        }

        #region Initialize


        protected override void Initialize()
        {
            base.Initialize();
            DatabaseType = Quest.Toad.SqlServer.Common.Utils.TrlTypeNameToToadObjectType(Trl).GlobalizedName();
            // Keeps DatabaseObject in step with the object name reported by the control.
            editContractControl.ObjectNameChanged += delegate(string objectName)
            {
                DatabaseObject = objectName;
            };

            // IsAlter decides whether the existing contract's values and baseline are loaded; in
            // add mode only the database name is filled in.
            _properties = new ContractProperties(Trl, IsAlter);
            editContractControl.Init(Trl, ActionType, _properties);
        }

        /// <summary>
        /// Only the contract list node and the single contract node are handled by this form; any
        /// other Trl returns false.
        /// </summary>
        protected override bool HandleType(ITrl trl)
        {
            if (trl is ServiceBrokerContractListTrl || trl is ServiceBrokerContractTrl)
                return true;

            return false;
        }

        #endregion

        #region Script pareser

        public override ScriptInfo GetScript()
        {
            ScriptInfo scriptInfo = new ScriptInfo();

            ObjectActivity activity = ObjectActivity.Add;

            // Only Alter maps to an Alter activity; every other action type keeps Add.
            if (ActionType == Doe.Common.Enums.EnumActionType.Alter)
            {
                activity = ObjectActivity.Alter;
            }

            NotificationInfo notificationInfo = new NotificationInfo(activity, Trl);

            // The control adds its errors to scriptInfo; returning here leaves the notification
            // unattached, so no script is produced.
            if (!editContractControl.CheckForErrors(scriptInfo))
                return scriptInfo;

            // In alter mode with no changes this appends an empty string.
            notificationInfo.Append(_properties.GetScript());
            scriptInfo.NotificationInfo.Add(notificationInfo);


            return scriptInfo;
        }

        #endregion

        #region Components

        private System.ComponentModel.IContainer components;
        private Quest.Toad.Doe.Base.DoePageControl pageGeneral;
        private EditContractControl editContractControl;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.editContractControl = new Quest.Toad.SqlServer.Norlera.ServiceBroker.Contracts.EditContractControl();
            this.pageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, (string[])null);
            // 
            // pageGeneral
            // 
            this.pageGeneral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.pageGeneral.Controls.Add(this.editContractControl);
            this.pageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.pageGeneral, "");
            this.pageGeneral.ImageIndex = 44;
            this.pageGeneral.Location = new System.Drawing.Point(144, 31);
            this.pageGeneral.Name = "pageGeneral";
            this.pageGeneral.ShowLabel = false;
            this.pageGeneral.ShowPage = true;
            this.pageGeneral.Size = new System.Drawing.Size(478, 363);
            this.pageGeneral.TabIndex = 0;
            this.pageGeneral.Text = "General";
            // 
            // editContractControl
            // 
            this.editContractControl.BackColor = System.Drawing.Color.Transparent;
            this.editContractControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.editContractControl, "");
            this.helpTopicProvider.SetHelpTopic(this.editContractControl, "");
            this.editContractControl.Location = new System.Drawing.Point(0, 0);
            this.editContractControl.Name = "editContractControl";
            this.editContractControl.Size = new System.Drawing.Size(478, 363);
            this.editContractControl.TabIndex = 10;
            // 
            // ContractsEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(622, 427);
            this.Controls.Add(this.pageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.MinimumSize = new System.Drawing.Size(420, 320);
            this.Name = "ContractsEditForm";
            this.Opacity = 1D;
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.pageGeneral});
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.pageGeneral, 0);
            this.pageGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }


    /// <summary>
    /// Holds the editable state of a contract and builds its DDL. An instance built with isAlter
    /// and a contract Trl also keeps a deep copy taken at load time, which later decides between no
    /// script and drop-and-recreate.
    /// </summary>
    public class ContractProperties : ICloneable, IEquatable<ContractProperties>
    {
        #region Properties
        private string _databaseName;
        public string DatabaseName
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _databaseName; }
            [System.Diagnostics.DebuggerStepThrough]
            set { _databaseName = value; }
        }

        private List<MessageType> _messageTypes = new List<MessageType>();
        public List<MessageType> MessageTypes
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _messageTypes; }
            [System.Diagnostics.DebuggerStepThrough]
            set { _messageTypes = value; }
        }

        private string _contractName;
        public string ContractName
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _contractName; }
            [System.Diagnostics.DebuggerStepThrough]
            set { _contractName = value; }
        }

        private string _ownerName;
        public string OwnerName
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _ownerName; }
            [System.Diagnostics.DebuggerStepThrough]
            set { _ownerName = value; }
        }

        /// <summary>
        /// Null in add mode and on clones, so GetScript then emits only CREATE; when non-null, the
        /// original contract is dropped and recreated.
        /// </summary>
        private ContractProperties _origProperties;

        #endregion

        public ContractProperties()
        {
        }

        private ITrl _trl;

        public ContractProperties(ITrl trl, bool isAlter)
        {
            _trl = trl;
            // Parser.Schema supplies the database named in the USE statement.
            DatabaseName = trl.Parser.Schema;
            if (isAlter)
            {
                ServiceBrokerContractTrl contractTrl = trl as ServiceBrokerContractTrl;
                if(contractTrl != null)
                {
                    _messageTypes = new List<MessageType>();
                    foreach(var type in contractTrl.MessageTypes)
                    {
                        _messageTypes.Add((MessageType)type.Clone());
                    }
                    _contractName = contractTrl.Parser.DatabaseObject;
                    // The owner comes from the parser's Extra entry at index 1.
                    _ownerName = contractTrl.Parser.Extra[1];                         
                    // Cloned after every field is set, so the baseline matches the loaded state;
                    // the clone's own _origProperties stays null.
                    _origProperties = (ContractProperties)Clone();
                }
            }
        }

        /// <summary>
        /// Deep copy: each MessageType becomes a new instance with IsSelected, MessageTypeName and
        /// SendBy copied, so edits to one list do not reach the other. _trl and _origProperties are
        /// not copied.
        /// </summary>
        public object Clone()
        {
            ContractProperties props = new ContractProperties();
            props.OwnerName = OwnerName;
            props.DatabaseName = DatabaseName;
            props.ContractName = ContractName;
            
            props.MessageTypes = new List<MessageType>();
            foreach (MessageType msgType in MessageTypes)
            {
                MessageType newMsgType = new MessageType();
                newMsgType.IsSelected = msgType.IsSelected;
                newMsgType.MessageTypeName = msgType.MessageTypeName;
                newMsgType.SendBy = msgType.SendBy;
                
                props.MessageTypes.Add(newMsgType);
            }

            return props;
        }

        public string GetScript()
        {
            StringBuilder sb = new StringBuilder();
            // An unchanged alter state produces no script at all, not even the USE line.
            if (_origProperties != null && _origProperties.Equals(this))
                return string.Empty;
            if (_origProperties != null && Equals(_origProperties))
                return string.Empty;
            Doe.Base.ScriptOptions options = Doe.Base.ScriptOptions.GetScriptOptionsForDOE(_trl.Connection);
            sb.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(_databaseName));
            Quest.Toad.SqlServer.Common.ScriptUtils.AppendSemicolumnAndGo(sb, options);
            sb.Append(System.Environment.NewLine);

            // When a baseline exists, the contract is not altered in place: the original name is
            // dropped and the contract is recreated with the current values, which also covers a
            // rename.
            if(_origProperties != null)
            {
                sb.AppendFormat("DROP CONTRACT {0}",
                    DoeUtils.EncloseInSquareBrackets(_origProperties.ContractName));
                sb.Append(System.Environment.NewLine);
            }
            sb.AppendFormat("CREATE CONTRACT {0}",
                DoeUtils.EncloseInSquareBrackets(ContractName));
            sb.Append(System.Environment.NewLine);
            if (!string.IsNullOrEmpty(OwnerName))
            {
                sb.AppendFormat("AUTHORIZATION {0}",
                    DoeUtils.EncloseInSquareBrackets(OwnerName));
                sb.Append(System.Environment.NewLine);
            }
            sb.Append("(");
            bool first = true;
            // The comma goes before each entry after the first. With types A and B, the list reads
            // "(" then A SENT BY its SendBy, a newline, ", " then B SENT BY its SendBy, a newline,
            // and ")".
            foreach(MessageType msgType in MessageTypes)
            {
                if (!first)
                    sb.Append(", ");
                sb.AppendFormat("{0} SENT BY {1}",
                    DoeUtils.EncloseInSquareBrackets(msgType.MessageTypeName),
                    msgType.SendBy);
                sb.Append(System.Environment.NewLine);
                first = false;
            }
            sb.Append(")");

            return sb.ToString();
        }

        /// <summary>
        /// Message types are matched by name in both directions, so a type present in only one
        /// list, or one that differs in IsSelected or SendBy, counts as modified; DatabaseName is
        /// not compared. Example: if this holds {A} and other holds {A, B}, the first loop cannot
        /// find B and the result is false even though the names match.
        /// </summary>
        public bool Equals(ContractProperties other)
        {
            bool modified = false;
            foreach (MessageType otherType in other.MessageTypes)
            {
                MessageType type = MessageTypes.Find(t => t.MessageTypeName == otherType.MessageTypeName);
                if (type == null)
                {
                    modified = true;
                    break;
                }
                if (type.IsSelected != otherType.IsSelected ||
                    type.SendBy != otherType.SendBy)
                {
                    modified = true;
                    break;
                }
            }
            foreach (MessageType type in MessageTypes)
            {
                MessageType otherType = other.MessageTypes.Find(t => t.MessageTypeName == type.MessageTypeName);
                if (otherType == null)
                {
                    modified = true;
                    break;
                }
                if (type.IsSelected != otherType.IsSelected ||
                    type.SendBy != otherType.SendBy)
                {
                    modified = true;
                    break;
                }
            }
            return other.OwnerName == OwnerName &&
                other.ContractName == ContractName &&
                !modified;
        }
    }
}
