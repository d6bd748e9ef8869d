/*
 * Editor for a Service Broker conversation. Initialize builds a ConversationProperties object for
 * the form's Trl and hands it to the embedded EditConversationControl. GetScript asks the control
 * to validate and then reads the script from that same properties object, so Initialize must run
 * before GetScript.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Doe.Base;
using Quest.Toad.Doe;
using Quest.Toad.Util;
using Quest.Toad.Gui;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations
{
    /// <summary>
    /// Summary description for ConversationEditForm.
    /// </summary>
    public class ConversationEditForm : SqlServerDoeForm
    {
        /// <summary>
        /// The only control on the General page; both it and the form work on _properties.
        /// </summary>
        EditConversationControl editConversationControl;
        private Quest.Toad.Doe.Base.DoePageControl pageGeneral;
        ConversationProperties _properties;
            
        /// <summary>
        /// Builds the controls first, then sets the form's help values.
        /// </summary>
        public ConversationEditForm()
        {
            this.InitializeComponent();

            //set help
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            // These run after InitializeComponent, so they replace the help file and topic that
            // InitializeComponent gave the form.
            this.helpTopicProvider.SetHelpTopic(this, "1072");
        }

        private void InitializeComponent()
        {
            this.pageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.editConversationControl = new Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations.EditConversationControl();
            this.pageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // pageGeneral
            // 
            this.pageGeneral.BackColor = Color.FromArgb(((System.Byte)(235)), ((System.Byte)(236)), ((System.Byte)(239)));
            this.pageGeneral.Controls.Add(this.editConversationControl);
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
            // editConversationControl
            // 
            this.editConversationControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.editConversationControl, "");
            this.helpTopicProvider.SetHelpTopic(this.editConversationControl, "");
            this.editConversationControl.Location = new System.Drawing.Point(0, 0);
            this.editConversationControl.Name = "editConversationControl";
            this.editConversationControl.Size = new System.Drawing.Size(478, 363);
            this.editConversationControl.TabIndex = 0;
            // 
            // ConversationEditForm
            // 
            this.ClientSize = new System.Drawing.Size(622, 427);
            this.Controls.Add(this.pageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, @"Database_Browser\Navigate_Object_Editors.htm");
            this.MinimumSize = new System.Drawing.Size(420, 320);
            this.Name = "ConversationEditForm";
            this.Opacity = 1;
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.pageGeneral});
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.pageGeneral, 0);
            this.pageGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        protected override void Initialize()
        {
            base.Initialize();

            // The displayed type name is the globalized name of the object type derived from the
            // Trl.
            this.DatabaseType = Quest.Toad.SqlServer.Common.Utils.TrlTypeNameToToadObjectType(this.Trl).GlobalizedName();
            IsDatabaseObjectNameEmpty = true;

            // The IsAlter flag tells the properties object whether it describes an existing
            // conversation or a new one.
            _properties = new ConversationProperties(this.Trl, IsAlter);
                
            this.editConversationControl.Init( this.Trl, this.ActionType, _properties);
        }

        /// <summary>
        /// Accepts either a single conversation Trl or a conversation list Trl.
        /// </summary>
        protected override bool HandleType(Quest.Toad.Trl.ITrl trl)
        {
            if ( trl is ServiceBrokerConversationTrl || trl is ServiceBrokerConversationListTrl)
                return true;

            return false;
        }
        
        public override ScriptInfo GetScript()
        {
            ScriptInfo info = new ScriptInfo();

            // Create a notificationInfo object to send the notifications from
            NotificationInfo notificationInfo = new NotificationInfo( this.ActionType == EnumActionType.Alter ? ObjectActivity.Edit : ObjectActivity.Create, this.Trl);

            // On failed validation the ScriptInfo goes back without any notification.
            if (!editConversationControl.CheckForErrors(info))
                return info;

            // Reads the script from the shared properties object that the control was given in
            // Initialize.
            notificationInfo.Append(_properties.GetScript());

            // Add the notification
            info.NotificationInfo.Add(notificationInfo);
  
            return (info);
        }
    }
}
