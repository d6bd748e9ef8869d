/*
 * Dialog that sends a message on an existing Service Broker conversation. Initialize sets a
 * localized title and passes the Trl to SendMessageControl. GetScript asks that control to
 * validate and, on success, returns its script in one notification.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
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

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations
{
    /// <summary>
    /// Summary description for SendMessageEditForm.
    /// </summary>
    internal class SendMessageEditForm : SqlServerDoeForm
    {
        /// <summary>
        /// Does the validation and script building; the form only wraps its results.
        /// </summary>
        SendMessageControl sendMessageControl;
        private Quest.Toad.Doe.Base.DoePageControl pageGeneral;
            
        public SendMessageEditForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Designer layout; the control fills the General page.
        /// </summary>
        private void InitializeComponent()
        {
            this.pageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.sendMessageControl = new Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations.SendMessageControl();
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
            this.pageGeneral.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(235)), ((System.Byte)(236)), ((System.Byte)(239)));
            this.pageGeneral.Controls.Add(this.sendMessageControl);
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
            // sendMessageControl
            // 
            this.sendMessageControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.sendMessageControl, "");
            this.helpTopicProvider.SetHelpTopic(this.sendMessageControl, "");
            this.sendMessageControl.Location = new System.Drawing.Point(0, 0);
            this.sendMessageControl.Name = "sendMessageControl";
            this.sendMessageControl.Size = new System.Drawing.Size(478, 363);
            this.sendMessageControl.TabIndex = 0;
            // 
            // SendMessageEditForm
            // 
            this.ClientSize = new System.Drawing.Size(622, 427);
            this.Controls.Add(this.pageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, @"Database_Browser\Navigate_Object_Editors.htm");
            this.MinimumSize = new System.Drawing.Size(420, 320);
            this.Name = "SendMessageEditForm";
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

            // The title is looked up by the form's runtime type, so a subclass would use its own
            // resource.
            Text = Global.GetString( this.GetType(), "Send Message to Conversation" );
            this.sendMessageControl.Init(this.Trl);
        }

        /// <summary>
        /// Only a single conversation Trl is accepted; unlike the conversation editor, a list Trl
        /// is not.
        /// </summary>
        protected override bool HandleType(Quest.Toad.Trl.ITrl trl)
        {
            if ( trl is ServiceBrokerConversationTrl)
                return true;

            return false;
        }
        
        public override ScriptInfo GetScript()
        {
            ScriptInfo info = new ScriptInfo();

            // Create a notificationInfo object to send the notifications from
            NotificationInfo notificationInfo = new NotificationInfo( this.ActionType == EnumActionType.Alter ? ObjectActivity.Edit : ObjectActivity.Create, this.Trl);

            // On failed validation the ScriptInfo goes back without any notification.
            if (!sendMessageControl.CheckForErrors(info))
                return info;

            // The script comes from the control itself, not from a properties object.
            notificationInfo.Append(sendMessageControl.GetScript());

            // Add the notification
            info.NotificationInfo.Add(notificationInfo);
  
            return (info);
        }
    }
}
