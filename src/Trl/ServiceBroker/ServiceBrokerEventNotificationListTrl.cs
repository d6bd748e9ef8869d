/*
 * Loads the event notifications of one database and turns the rows into tree nodes and into a
 * separate list for a grid. A notification can span several rows, with one event on each, so both
 * paths merge rows. CreateTrl groups rows by ObjectID, returning a node only for the first row of
 * each id and adding the event name from every row. GetDatabaseNotificationList instead groups
 * rows by notification name and collects type and event-name pairs. GetTrls empties the id map
 * before every rebuild, and Init must run before construction, because the constructor copies the
 * shared query.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using System.Linq;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
    public class ServiceBrokerEventNotificationListTrl : SSFilteredSqlTrl, ITrlImages
    {
        static Sql sql;
        /// <summary>
        /// ObjectID to node map filled by CreateTrl. It lets later rows of the same notification
        /// reach the node made by its first row.
        /// </summary>
        private Dictionary<int, ServiceBrokerEventNotificationTrl> _eventNotifications = new Dictionary<int, ServiceBrokerEventNotificationTrl>();
        /// <summary>
        /// Grid entries keyed by notification name. The map is cleared and refilled on each
        /// GetDatabaseNotificationList call.
        /// </summary>
        private Dictionary<string, EventNotification> eventNotificationsForGrid = new Dictionary<string, EventNotification>();

        public ServiceBrokerEventNotificationListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.Sql = sql;

            // The database name parsed from the trl is passed as the query's @DatabaseName
            // parameter.
            SqlParameter dbParam = new SqlParameter("@DatabaseName", this.Parser.Schema);
            this.Parameters = new SqlParameter[] {dbParam};

            this.Description = DoeUtils.GetGlobalizedName(Common.Utils.TrlTypeNameToToadObjectType(this));

        }

        protected override void Done(object sender, EventArgs args)
        {
            // These columns are hidden from display, but CreateTrl and GetDatabaseNotificationList
            // still read them by name.
            FastUtil.HideColumn(this.FastTable, "Owner");
            FastUtil.HideColumn(this.FastTable, "EventName");
            FastUtil.HideColumn(this.FastTable, "Type");
            FastUtil.HideColumn(this.FastTable, "ModifyDate");
            FastUtil.HideColumn(this.FastTable, "ParentClassDesc");
            FastUtil.HideColumn(this.FastTable, "ObjectID");
            

            FastTable.AcceptChanges();

            CompletelyDone();
        }

        public static ServiceBrokerEventNotificationListTrl GetTrl(IConnection connection, string databaseName)
        {
            TrlParser p = TrlHelper.GetParser(connection);
            p.Type = "SERVICEBROKEREVENTNOTIFICATIONS";
            p.Schema = databaseName;

            return new ServiceBrokerEventNotificationListTrl(p.Trl, connection);
        }

        public override TrlCollection GetTrls()
        {
            // Without this clear, a repeat call would find every id already present, return null
            // for every row and add each event again to the old nodes.
            _eventNotifications.Clear();

            return base.GetTrls();
        }

        protected override ITrl CreateTrl(FastRow row)
        {
            bool exists = false;

            string schema = this.Parser.Schema;

            int objectId = DoeUtils.ReadSqlInt32Field(row, "ObjectID");

            ServiceBrokerEventNotificationTrl evNotif;

            if (!_eventNotifications.TryGetValue(objectId, out evNotif))
            {
                // Despite the variable names, these hold the notification's own name and owner.
                string queueName = DoeUtils.ReadSqlStringField(row, "Event Notification Name");
                string queueOwner = DoeUtils.ReadSqlStringField(row, "Owner");

                evNotif = ServiceBrokerEventNotificationTrl.GetTrl(this.Connection, schema, queueOwner, queueName);

                evNotif.TargetService = DoeUtils.ReadSqlStringField(row, "Service Name");
                evNotif.TargetBroker = DoeUtils.ReadSqlStringField(row, "Broker Instance");

                evNotif.SchemaQueue = DoeUtils.ReadSqlStringField(row, "Schema");
                evNotif.QueueName = DoeUtils.ReadSqlStringField(row, "Queue Name");

                evNotif.ParentClass = DoeUtils.ReadSqlStringField(row, "ParentClassDesc");

                // Worked cases: "DATABASE" gives the DATABASE scope and "OBJECT_OR_COLUMN" gives
                // QUEUE. Any other text, including an empty string, gives SERVER.
                if (evNotif.ParentClass == "DATABASE")
                {
                    evNotif.ScopeType = EnumScopeType.DATABASE;
                }
                else if (evNotif.ParentClass == "OBJECT_OR_COLUMN")
                {
                    evNotif.ScopeType = EnumScopeType.QUEUE;
                }
                else
                {
                    evNotif.ScopeType = EnumScopeType.SERVER;
                }

                _eventNotifications.Add(objectId, evNotif);
            }
            else
            {
                exists = true;
            }

            // This runs for new and existing nodes alike. For example, a notification spread over
            // three rows ends up as one node with three events.
            evNotif.Events.Add(DoeUtils.ReadSqlStringField(row, "EventName"));

            // The node is returned only for the first row of its id; every later row of that id
            // returns null.
            return (exists) ? null : evNotif;
        }

        public List<EventNotification> GetDatabaseNotificationList()
        {
            // Rows are grouped here by name rather than ObjectID. The first row of each name
            // supplies all the fields except the events.
            eventNotificationsForGrid.Clear();

            EventNotification evNotification;
            string evNotifName;

            foreach (FastRow r in FastTable.Rows)
            {
                evNotifName = DoeUtils.ReadSqlStringField(r, "Event Notification Name");
                if (!eventNotificationsForGrid.TryGetValue(evNotifName,out evNotification))
                {
                    evNotification = new EventNotification() { Name = evNotifName };
                    evNotification.Owner = DoeUtils.ReadSqlStringField(r, "Owner");
                    evNotification.ServiceName = DoeUtils.ReadSqlStringField(r, "Service Name");
                    evNotification.BrokerInstance = DoeUtils.ReadSqlStringField(r, "Broker Instance");
                    evNotification.CreateDate = DoeUtils.ReadSqlDateTimeField(r, "Create Date");
                    evNotification.ModifyDate = DoeUtils.ReadSqlDateTimeField(r, "ModifyDate");
                    evNotification.ParentClass = DoeUtils.ReadSqlStringField(r, "ParentClassDesc");
                    evNotification.ObjectId = DoeUtils.ReadSqlInt32Field(r, "ObjectID");
                    evNotification.SchemaQueue = DoeUtils.ReadSqlStringField(r, "Schema");
                    evNotification.QueueName = DoeUtils.ReadSqlStringField(r, "Queue Name");

                    eventNotificationsForGrid.Add(evNotifName,evNotification);
                }

                // Every row, including the first, adds its Type number paired with its EventName.
                evNotification.Events.Add(DoeUtils.ReadSqlInt32Field(r, "Type"), DoeUtils.ReadSqlStringField(r, "EventName"));
                
            }

            // A new list is returned each call, while the backing map is reused.
            return eventNotificationsForGrid.Values.ToList();
        }
                
        public static void Init()
        {
            // Registers the list query for this type, with "SqlServer" and "9.0" passed as the
            // last two arguments.
            sql = new Sql(typeof(ServiceBrokerEventNotificationListTrl), "ServiceBrokerEventNotificationListTrl",
            "Gets event notification list", Query.ServiceBroker.ServiceBrokerEventNotifications, "SqlServer", "9.0");
        }

        /// <summary>
        /// `new` hides the inherited members, so a caller typed as the base class gets the base
        /// value. The selected and state images below reuse this icon.
        /// </summary>
        public new int ImageIndex
        {
            get { return (int)Resources16.EV_NT_16; }
        }

        
        public new int SelectedImageIndex
        {
            get { return ImageIndex; }
        }

        public new int StateImageIndex
        {
            get { return ImageIndex; }
        }

    }
}
