/*
 * Object editor form for Service Broker queues. Initialize creates a QueueProperties from the
 * current Trl and hands it to the single General page control. GetScript checks that control for
 * errors before wrapping the properties' script in a notification.
 */
namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Quest.Toad.Doe;
	using Quest.Toad.Doe.Base;
	using Quest.Toad.Notification;
	using Quest.Toad.SqlServer.Common;
	using Quest.Toad.SqlServer.Doe.Base;
	using Quest.Toad.SqlServer.Doe.Common.Enums;
	using Quest.Toad.SqlServer.Trl.ServiceBroker;
	using Quest.Toad.Trl;
	using Quest.Toad.Util;

	public class QueueEditForm : SqlServerDoeForm
	{
		private DoePageControl pageGeneral;
		private QueueProperties _properties;
		private GeneralEditQueueControl generalEditQueueControl;
		public QueueEditForm()
			: base()
		{
			InitializeComponent();
			helpTopicProvider.SetHelpFile(this, "toad.chm");
			helpTopicProvider.SetHelpTopic(this, "1082");
		}
		private void InitializeComponent()
		{
			this.pageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
			this.generalEditQueueControl = new Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues.GeneralEditQueueControl();
			this.pageGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// globalImageListManager
			// 
			this.globalImageListManager.SetGlobalImages(this.toolTip, null);
			// 
			// pageGeneral
			// 
			this.pageGeneral.BackColor = Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
			this.pageGeneral.Controls.Add(this.generalEditQueueControl);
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
			// generalEditQueueControl
			// 
			this.generalEditQueueControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helpTopicProvider.SetHelpFile(this.generalEditQueueControl, "");
			this.helpTopicProvider.SetHelpTopic(this.generalEditQueueControl, "");
			this.generalEditQueueControl.Location = new System.Drawing.Point(0, 0);
			this.generalEditQueueControl.Name = "generalEditQueueControl";
			this.generalEditQueueControl.Size = new System.Drawing.Size(478, 363);
			this.generalEditQueueControl.TabIndex = 0;
			// 
			// QueueEditForm
			// 
			this.ClientSize = new System.Drawing.Size(622, 427);
			this.Controls.Add(this.pageGeneral);
			this.helpTopicProvider.SetHelpFile(this, "toad.chm");
			this.helpTopicProvider.SetHelpTopic(this, @"Database_Browser\Navigate_Object_Editors.htm");
			this.MinimumSize = new System.Drawing.Size(420, 320);
			this.Name = "QueueEditForm";
			this.Opacity = 1D;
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
			DatabaseType = Utils.TrlTypeNameToToadObjectType(Trl).GlobalizedName();
			// Keeps the form's object name in step with the name typed in the control.
			generalEditQueueControl.ObjectNameChanged += delegate(string name) { DatabaseObject = name; };
			_properties = new QueueProperties(Trl, IsAlter);
			generalEditQueueControl.Init(Trl, ActionType, _properties);
		}
		protected override bool HandleType(ITrl trl)
		{
			if (trl is ServiceBrokerQueueTrl || trl is ServiceBrokerQueueListTrl) {
				return true;
			} else {
				return false;
			}
		}
		public override ScriptInfo GetScript()
		{
			ScriptInfo info = new ScriptInfo();
			// Zero means no activity flag; only Create is marked CreateHead.
			ObjectActivity activity = 0;
			if (ActionType == EnumActionType.Create) {
				activity = ObjectActivity.CreateHead;
			}
			NotificationInfo notificationInfo = new NotificationInfo(
				activity,
				Trl
			);
			// On errors the ScriptInfo is returned without any notification, so no script is
			// produced.
			if (!generalEditQueueControl.CheckForErrors(info)) {
				return info;
			}

			notificationInfo.Append(_properties.GetScript());

			info.NotificationInfo.Add(notificationInfo);
			return info;
		}
	}
}
