/*
 * Shows a database's Service Broker objects as a tabbed view, with one tab per object kind and a
 * ServiceBrokerBaseObjectControl child on each tab. The constructor builds every page at once and
 * hides the tab control. Init takes a DatabaseTrl and keeps its connection and schema name.
 * InitControls then asks each child whether it applies to that connection: children that apply are
 * initialized, the pages of the others are removed, and the tabs are shown. DoRefresh forwards to
 * every child. CreateControl reuses an existing instance of this type when it is given one, so
 * Init can run more than once on the same control.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Conversations;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Queues;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Services;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.RemoteServiceBindings;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Routes;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.MessageTypes;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Contracts;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Priorities;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.TransmissionQueue;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.ServerLevel;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker
{
    public class ServiceBrokerObjectsControl : BaseUserControl
    {
        /// <summary>
        /// Connection and database name that InitControls hands to every child; they are null and
        /// empty when Init receives no DatabaseTrl.
        /// </summary>
        private IConnection _connection;
        private string _databaseName;
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraTab.XtraTabControl tabControl;
        /// <summary>
        /// Holds the children in the same order as their tab pages. InitControls and
        /// RefreshControls walk this list, and it keeps every child even after that child's page is
        /// removed.
        /// </summary>
        private List<ServiceBrokerBaseObjectControl> _controls = new List<ServiceBrokerBaseObjectControl>();

        #region Constructors and Destructor
        public ServiceBrokerObjectsControl()
        {
            InitializeComponent();

            // Tab pages take their ImageIndex from this list, using each child's ObjectIcon in
            // CreateTabPage.
            tabControl.Images = Global.ImageList;

            InitTabPages();
            // Stays hidden until InitControls has dropped the pages that do not apply, so those
            // tabs are not shown before Init.
            tabControl.Visible = false;
        }

        private void InitTabPages()
        {
            // BeginInit and EndInit wrap the page additions so the tab control applies them as one
            // batch.
            tabControl.BeginInit();

            // Each block below follows the same steps: create the child, attach its help topic,
            // add it to _controls, then give it a page. The order of the blocks is the tab order.
            ServiceBrokerEventNotificationsControl eventNotificationsControl = new ServiceBrokerEventNotificationsControl();
            helpTopicProvider.SetHelpTopic(eventNotificationsControl, "1080");
            _controls.Add(eventNotificationsControl);
            eventNotificationsControl.Dock = DockStyle.Fill;
            CreateTabPage(Global.GetString(GetType(), "Database Event Notifications"), eventNotificationsControl);

            ServiceBrokerMessageTypesControl messageTypesControl = new ServiceBrokerMessageTypesControl();
            helpTopicProvider.SetHelpTopic(messageTypesControl, "1081");
            _controls.Add(messageTypesControl);
            messageTypesControl.Dock = DockStyle.Fill;
            CreateTabPage(Global.GetString(GetType(), "Message Types"), messageTypesControl);

            ServiceBrokerContractsControl contractsControl = new ServiceBrokerContractsControl();
            helpTopicProvider.SetHelpTopic(contractsControl, "1070");
            _controls.Add(contractsControl);
            contractsControl.Dock = DockStyle.Fill;
            CreateTabPage(Global.GetString(GetType(), "Contracts"), contractsControl);

            ServiceBrokerQueuesControl queuesControl = new ServiceBrokerQueuesControl();
            helpTopicProvider.SetHelpTopic(queuesControl, "1082");
            _controls.Add(queuesControl);
            queuesControl.Dock = DockStyle.Fill;
            CreateTabPage(Global.GetString(GetType(), "Queues"), queuesControl);

            ServiceBrokerServicesControl servicesControl = new ServiceBrokerServicesControl();
            helpTopicProvider.SetHelpTopic(servicesControl, "1088");
            _controls.Add(servicesControl);
            servicesControl.Dock = DockStyle.Fill;
            CreateTabPage(Global.GetString(GetType(), "Services"), servicesControl);
            
            ServiceBrokerRemoteBindingServicesControl remoteBindingServicesControl = new ServiceBrokerRemoteBindingServicesControl();
            helpTopicProvider.SetHelpTopic(remoteBindingServicesControl, "1085");
            _controls.Add(remoteBindingServicesControl);
            remoteBindingServicesControl.Dock = DockStyle.Fill;
            CreateTabPage(Global.GetString(GetType(), "Remote service bindings"), remoteBindingServicesControl);            

            ServiceBrokerRoutesControl routesControl = new ServiceBrokerRoutesControl();
            helpTopicProvider.SetHelpTopic(routesControl, "1086");
            _controls.Add(routesControl);
            routesControl.Dock = DockStyle.Fill;
            CreateTabPage(Global.GetString(GetType(), "Routes"), routesControl);

            ServiceBrokerConversationsControl conversationsControl = new ServiceBrokerConversationsControl();
            helpTopicProvider.SetHelpTopic(conversationsControl, "1072");
            _controls.Add(conversationsControl);
            conversationsControl.Dock = DockStyle.Fill;
            CreateTabPage(Global.GetString(GetType(), "Conversations"), conversationsControl);

            ServiceBrokerPrioritiesControl prioritiesControl = new ServiceBrokerPrioritiesControl();
            helpTopicProvider.SetHelpTopic(prioritiesControl, "1064");
            _controls.Add(prioritiesControl);
            prioritiesControl.Dock = DockStyle.Fill;
            CreateTabPage(Global.GetString(GetType(), "Priorities"), prioritiesControl);

            ServiceBrokerTransmissionQueueControl transmissionQueueControl = new ServiceBrokerTransmissionQueueControl();
            helpTopicProvider.SetHelpTopic(transmissionQueueControl, "1063");
            _controls.Add(transmissionQueueControl);
            transmissionQueueControl.Dock = DockStyle.Fill;
            CreateTabPage(Global.GetString(GetType(), "Transmission Queue"), transmissionQueueControl);

            // Unlike the other children, this one gets no help topic here; CreateTabPage still
            // docks it to fill its page.
            ServiceBrokerServerEventNotification serverEventNotificationsControl = new ServiceBrokerServerEventNotification();
            _controls.Add(serverEventNotificationsControl);
            CreateTabPage(Global.GetString(GetType(), "Server Event Notifications"), serverEventNotificationsControl);

            tabControl.EndInit();
        }

        private void InitControls()
        {
            tabControl.BeginInit();

            // Visibility is decided against the current connection. A child for which
            // CheckVisibility returns false loses its page and is not initialized, but it stays in
            // _controls.
            foreach (ServiceBrokerBaseObjectControl control in _controls)
            {
                if (control.CheckVisibility(_connection))
                {
                    control.Init(_connection, _databaseName);
                }
                else
                {
                    // Parent is the XtraTabPage that CreateTabPage added the child to, so the cast
                    // holds for children placed by InitTabPages.
                    tabControl.TabPages.Remove((DevExpress.XtraTab.XtraTabPage)control.Parent);
                }
            }
            tabControl.EndInit();

            tabControl.Visible = true;
        }

        private void RefreshControls()
        {
            // Calls DoRefresh on every child in _controls, including any whose page InitControls
            // removed.
            foreach (ServiceBrokerBaseObjectControl control in _controls)
            {
                control.DoRefresh();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Constructors and Destructor

        #region Public methods
        /// <summary>
        /// With a null databaseTrl, InitControls still runs, and each child is checked against a
        /// null connection and an empty database name.
        /// </summary>
        public void Init(DatabaseTrl databaseTrl)
        {
            if (databaseTrl == null)
            {
                _connection = null;
                _databaseName = string.Empty;
            }
            else
            {
                _connection = databaseTrl.Connection;
                // The database name is the parser's Schema, the same value CreateControl uses to
                // look up the DatabaseTrl.
                _databaseName = databaseTrl.Parser.Schema;
            }

            this.InitControls();
        }

        public void DoRefresh()
        {
            this.RefreshControls();
        }

        /// <summary>
        /// The view of a database's Service Broker: the objects of the Trl's database.
        /// </summary>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // The as-cast gives null for null or for a control of another type, and a new instance
            // is built instead. A reused instance goes through Init again.
            ServiceBrokerObjectsControl control = oldControl as ServiceBrokerObjectsControl ?? new ServiceBrokerObjectsControl();
            control.Init(DatabaseTrl.GetDatabaseTrl(trl.Connection, trl.Parser.Schema));
            return control;
        }
        #endregion Public methods

        #region Private Methods

        /// <summary>
        /// Adds a page with the given title and docks the child to fill it. The page icon is the
        /// child's ObjectIcon, used as an index into the image list set in the constructor.
        /// </summary>
        private void CreateTabPage(string title, ServiceBrokerBaseObjectControl control)
        {
            DevExpress.XtraTab.XtraTabPage tabPage = this.tabControl.TabPages.Add(title);
            control.Dock = DockStyle.Fill;
            tabPage.ImageIndex = control.ObjectIcon;
            tabPage.Controls.Add(control);
        }

        /// <summary>
        /// Layout setup: one borderless tab control that fills this user control.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new DevExpress.XtraTab.XtraTabControl();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.tabControl.BorderStylePage = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.tabControl.Dock = DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.tabControl, "");
            this.helpTopicProvider.SetHelpTopic(this.tabControl, "");
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.Size = new System.Drawing.Size(821, 547);
            this.tabControl.TabIndex = 0;
            // 
            // ServiceBrokerObjectsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabControl);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "ServiceBrokerObjectsControl";
            this.Size = new System.Drawing.Size(821, 547);
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion Private Methods


    }
}
