/*
 * Edits a database, queue or server event notification through a General page and one events page,
 * and all of them work on one shared EventNotificationProperties. Initialize wires the General
 * page's name and scope events to the form, builds the properties, hands them to all three
 * controls, and shows the events page that fits the scope. GetScript validates the General page
 * and the visible events page. Only when both pass does it ask the properties for the DROP/CREATE
 * text and wrap it in a NotificationInfo marked Add or Alter.
 */
using Quest.Toad.Doe;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification
{
    /// <summary>
    /// Editor of database, queue and server event notifications: a general page and an events
    /// page, which lists SQL events or, for a queue notification, queue events.
    /// </summary>
    public class EventNotificationEditForm : SqlServerDoeForm
    {
        #region Properties
        /// <summary>
        /// The one model that every page writes to; it is null until Initialize runs.
        /// </summary>
        private EventNotificationProperties _properties;
        #endregion

        public EventNotificationEditForm()
            : base()
        {
            InitializeComponent();
            // This runs after InitializeComponent has set its own help topic for the form, so
            // these values replace the designer's.
            helpTopicProvider.SetHelpFile(this, "toad.chm");
            helpTopicProvider.SetHelpTopic(this, "1080");
        }

        #region Initialize

        protected override void Initialize()
        {
            base.Initialize();
            // DatabaseType shows the globalized name of the object type mapped from the trl.
            DatabaseType = Quest.Toad.SqlServer.Common.Utils.TrlTypeNameToToadObjectType(Trl).GlobalizedName();
            // Keeps the form's DatabaseObject in step with the name typed on the General page.
            generalEditEventNotificationControl.ObjectNameChanged += delegate(string objectName)
            {
                DatabaseObject = objectName;
            };
            // Changing scope on the General page swaps the events page; for example, choosing
            // QUEUE hides SQL Events and shows Queue Events.
            generalEditEventNotificationControl.ScopeTypeChanged += ShowEventsPage;

            // Properties are built before the controls are initialised so all pages edit this
            // same instance, which GetScript later reads.
            _properties = new EventNotificationProperties(Trl, IsAlter);
            sqlEventsEditControl.Init(Trl, ActionType, _properties);
            queueEventsEditControl.Init(Trl, ActionType, _properties);
            generalEditEventNotificationControl.Init(Trl, ActionType, _properties);
            // Sets the starting page from the loaded or default scope, because the designer always
            // starts with SQL Events shown and Queue Events hidden.
            ShowEventsPage(_properties.ScopeType);
        }

        protected override bool HandleType(ITrl trl)
        {
            // Both list and single-object trls, for database-level and server-level notifications,
            // open this form.
            return trl is ServiceBrokerEventNotificationListTrl || trl is ServiceBrokerEventNotificationTrl ||
                trl is ServiceBrokerServerEventNotificationListTrl || trl is ServiceBrokerServerEventNotificationTrl;
        }

        /// <summary>
        /// A queue notification fires for queue events, any other for SQL events; only the
        /// matching events page is shown.
        /// </summary>
        private void ShowEventsPage(EnumScopeType scopeType)
        {
            bool queue = scopeType == EnumScopeType.QUEUE;
            pageQueueEvents.ShowPage = queue;
            pageSqlEvents.ShowPage = !queue;
        }

        #endregion

        #region Script parser

        public override ScriptInfo GetScript()
        {
            ScriptInfo scriptInfo = new ScriptInfo();

            // Any action type other than Alter is reported as Add.
            ObjectActivity activity = ObjectActivity.Add;
            if (ActionType == EnumActionType.Alter)
            {
                activity = ObjectActivity.Alter;
            }

            NotificationInfo notificationInfo = new NotificationInfo(activity, Trl);

            // On validation errors the script is not built and the returned ScriptInfo carries
            // only the errors; only the shown events page is checked.
            if (!generalEditEventNotificationControl.CheckForErrors(scriptInfo))
                return scriptInfo;
            if (_properties.ScopeType == EnumScopeType.QUEUE)
            {
                if (!queueEventsEditControl.CheckForErrors(scriptInfo))
                    return scriptInfo;
            }
            else if (!sqlEventsEditControl.CheckForErrors(scriptInfo))
            {
                return scriptInfo;
            }

            // Reached only when every check has passed; by then the properties hold the values all
            // pages have written.
            notificationInfo.Append(_properties.GetScript());
            scriptInfo.NotificationInfo.Add(notificationInfo);

            return scriptInfo;
        }

        #endregion

        #region Components

        private System.ComponentModel.IContainer components;
        private Quest.Toad.Doe.Base.DoePageControl pageGeneral;
        private Quest.Toad.Doe.Base.DoePageControl pageSqlEvents;
        private Quest.Toad.Doe.Base.DoePageControl pageQueueEvents;
        private GeneralEditEventNotificationControl generalEditEventNotificationControl;
        private SqlEventsEditControl sqlEventsEditControl;
        private QueueEventsEditControl queueEventsEditControl;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The three pages share one location and size, and Pages lists them as General, SQL
        /// Events, Queue Events. Queue Events starts hidden until ShowEventsPage runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.pageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.pageSqlEvents = new Quest.Toad.Doe.Base.DoePageControl();
            this.pageQueueEvents = new Quest.Toad.Doe.Base.DoePageControl();
            this.generalEditEventNotificationControl = new Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification.GeneralEditEventNotificationControl();
            this.sqlEventsEditControl = new Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification.SqlEventsEditControl();
            this.queueEventsEditControl = new Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification.QueueEventsEditControl();
            this.pageGeneral.SuspendLayout();
            this.pageSqlEvents.SuspendLayout();
            this.pageQueueEvents.SuspendLayout();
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
            this.pageGeneral.Controls.Add(this.generalEditEventNotificationControl);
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
            // generalEditEventNotificationControl
            // 
            this.generalEditEventNotificationControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.generalEditEventNotificationControl, "");
            this.helpTopicProvider.SetHelpTopic(this.generalEditEventNotificationControl, "");
            this.generalEditEventNotificationControl.Location = new System.Drawing.Point(0, 0);
            this.generalEditEventNotificationControl.Name = "generalEditEventNotificationControl";
            this.generalEditEventNotificationControl.Size = new System.Drawing.Size(478, 363);
            this.generalEditEventNotificationControl.TabIndex = 0;
            // 
            // pageSqlEvents
            // 
            this.pageSqlEvents.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.pageSqlEvents.Controls.Add(this.sqlEventsEditControl);
            this.pageSqlEvents.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageSqlEvents, "");
            this.helpTopicProvider.SetHelpTopic(this.pageSqlEvents, "");
            this.pageSqlEvents.ImageIndex = 44;
            this.pageSqlEvents.Location = new System.Drawing.Point(144, 31);
            this.pageSqlEvents.Name = "pageSqlEvents";
            this.pageSqlEvents.ShowLabel = false;
            this.pageSqlEvents.ShowPage = true;
            this.pageSqlEvents.Size = new System.Drawing.Size(478, 363);
            this.pageSqlEvents.TabIndex = 1;
            this.pageSqlEvents.Text = "SQL Events";
            // 
            // sqlEventsEditControl
            // 
            this.sqlEventsEditControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.sqlEventsEditControl, "");
            this.helpTopicProvider.SetHelpTopic(this.sqlEventsEditControl, "");
            this.sqlEventsEditControl.Location = new System.Drawing.Point(0, 0);
            this.sqlEventsEditControl.Name = "sqlEventsEditControl";
            this.sqlEventsEditControl.Size = new System.Drawing.Size(478, 363);
            this.sqlEventsEditControl.TabIndex = 0;
            // 
            // pageQueueEvents
            // 
            this.pageQueueEvents.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.pageQueueEvents.Controls.Add(this.queueEventsEditControl);
            this.pageQueueEvents.Description = null;
            this.helpTopicProvider.SetHelpFile(this.pageQueueEvents, "");
            this.helpTopicProvider.SetHelpTopic(this.pageQueueEvents, "");
            this.pageQueueEvents.ImageIndex = 44;
            this.pageQueueEvents.Location = new System.Drawing.Point(144, 31);
            this.pageQueueEvents.Name = "pageQueueEvents";
            this.pageQueueEvents.ShowLabel = false;
            this.pageQueueEvents.ShowPage = false;
            this.pageQueueEvents.Size = new System.Drawing.Size(478, 363);
            this.pageQueueEvents.TabIndex = 2;
            this.pageQueueEvents.Text = "Queue Events";
            // 
            // queueEventsEditControl
            // 
            this.queueEventsEditControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.queueEventsEditControl, "");
            this.helpTopicProvider.SetHelpTopic(this.queueEventsEditControl, "");
            this.queueEventsEditControl.Location = new System.Drawing.Point(0, 0);
            this.queueEventsEditControl.Name = "queueEventsEditControl";
            this.queueEventsEditControl.Size = new System.Drawing.Size(478, 363);
            this.queueEventsEditControl.TabIndex = 0;
            // 
            // EventNotificationEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(622, 427);
            this.Controls.Add(this.pageGeneral);
            this.Controls.Add(this.pageSqlEvents);
            this.Controls.Add(this.pageQueueEvents);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.MinimumSize = new System.Drawing.Size(420, 320);
            this.Name = "EventNotificationEditForm";
            this.Opacity = 1D;
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.pageGeneral,
            this.pageSqlEvents,
            this.pageQueueEvents});
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.pageGeneral, 0);
            this.pageGeneral.ResumeLayout(false);
            this.pageSqlEvents.ResumeLayout(false);
            this.pageQueueEvents.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
