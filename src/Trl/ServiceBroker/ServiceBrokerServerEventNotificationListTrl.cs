/*
 * Lists server-level event notifications, where the query yields one row per notification and
 * event. CreateTrl merges rows that share an ObjectID into one
 * ServiceBrokerServerEventNotificationTrl kept in _eventNotifications. It returns that trl for the
 * first row and null for later rows, while adding each row's event name to the trl's Events.
 * GetTrls empties that cache before each rebuild. GetEventNotificationList groups the loaded rows
 * by name into EventNotification objects for a grid.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;

using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;

using Quest.FastData;

using Quest.Toad.Filter;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.Notification;

using Quest.Toad.SqlServer.Norlera.ServiceBroker.EventNotification;

using System.Windows.Forms;


namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
	/// <summary>
	/// Summary description for ServiceBrokerServerEventNotificationListTrl.
	/// </summary>
	public class ServiceBrokerServerEventNotificationListTrl : SSFilteredSqlTrl
	{
		static private Sql sql;
        /// <summary>
        /// Keyed by ObjectID; its contents last for one GetTrls pass.
        /// </summary>
        private Dictionary<int, ServiceBrokerServerEventNotificationTrl> _eventNotifications = 
            new Dictionary<int, ServiceBrokerServerEventNotificationTrl>();
        /// <summary>
        /// Keyed by notification name and refilled on every GetEventNotificationList call.
        /// </summary>
        private Dictionary<string, EventNotification> _eventNotificationsForGrid =
            new Dictionary<string, EventNotification>();

        public ServiceBrokerServerEventNotificationListTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			Sql = sql;
			Description = Doe.Utils.DoeUtils.GetGlobalizedName(Common.Utils.TrlTypeNameToToadObjectType(this));
		}

		protected override void Done(object sender, EventArgs args)
		{
			// Owner, EventName, Type, ModifyDate and ObjectID stay in the table for CreateTrl and
			// GetEventNotificationList but are hidden. AcceptChanges runs before CompletelyDone.
			FastUtil.HideColumn(FastTable, "Owner");
			FastUtil.HideColumn(FastTable, "EventName");
			FastUtil.HideColumn(FastTable, "Type");
			FastUtil.HideColumn(FastTable, "ModifyDate");
            FastUtil.HideColumn(FastTable, "ObjectID");
            FastTable.AcceptChanges();
			CompletelyDone();
		}

        public override TrlCollection GetTrls()
        {
            // Without this clearing, a second call would find the old trls, append events to them
            // again and return null for every row.
            _eventNotifications.Clear();
            return base.GetTrls();
        }

		protected override ITrl CreateTrl(FastRow row)
		{
            bool returnNull = false;

            int objectID = DoeUtils.ReadSqlInt32Field(row, "ObjectID");
            ServiceBrokerServerEventNotificationTrl trl;
            // Example: rows (ObjectID 5, CREATE_DATABASE) and then (5, DROP_DATABASE) yield one
            // trl holding both events. The first call returns that trl and the second returns
            // null.
            if (!_eventNotifications.TryGetValue(objectID, out trl))
            {
                string eventNotificationName = DoeUtils.ReadSqlStringField(row, "Event Notification Name");
                string eventNotificationOwner = DoeUtils.ReadSqlStringField(row, "Owner");

                // The owner and name identify the child trl; its target service and broker come
                // from the first row seen for that ObjectID.
                trl = ServiceBrokerServerEventNotificationTrl.GetTrl(Connection, eventNotificationOwner, eventNotificationName);
                trl.TargetService = DoeUtils.ReadSqlStringField(row, "Service Name");
                trl.TargetBroker = DoeUtils.ReadSqlStringField(row, "Broker Instance");

                _eventNotifications.Add(objectID, trl);
            }
            else returnNull = true;

            // Runs on both paths, so every row adds its event to the shared trl.
            trl.Events.Add(DoeUtils.ReadSqlStringField(row, "EventName"));
            return returnNull ? null : trl;
		}

        public static ServiceBrokerServerEventNotificationListTrl GetTrl(IConnection connection)
        {
            TrlParser parser = TrlHelper.GetParser(connection);
            parser.Type = "SERVICEBROKERSERVEREVENTNOTIFICATIONS";
            return new ServiceBrokerServerEventNotificationListTrl(parser.Trl, connection);
        }


        public List<EventNotification> GetEventNotificationList()
        {
            // Cleared first so that objects from an earlier call are not extended a second time.
            _eventNotificationsForGrid.Clear();

            foreach (FastRow row in FastTable.Rows)
            {
                string eventNotificationName = DoeUtils.ReadSqlStringField(row, "Event Notification Name");

                EventNotification en;
                if (!_eventNotificationsForGrid.TryGetValue(eventNotificationName, out en))
                {
                    en = new EventNotification();
                    en.Name = eventNotificationName;
                    en.Owner = DoeUtils.ReadSqlStringField(row, "Owner");
                    en.ServiceName = DoeUtils.ReadSqlStringField(row, "Service Name");
                    en.BrokerInstance = DoeUtils.ReadSqlStringField(row, "Broker Instance");
                    en.CreateDate = DoeUtils.ReadSqlDateTimeField(row, "Create Date");
                    en.ModifyDate = DoeUtils.ReadSqlDateTimeField(row, "ModifyDate");
                    en.ObjectId = DoeUtils.ReadSqlInt32Field(row, "ObjectID");
                    _eventNotificationsForGrid.Add(eventNotificationName, en);
                }
                //a different event may have already been added under this event notification name
                en.Events.Add(DoeUtils.ReadSqlInt32Field(row, "Type"), DoeUtils.ReadSqlStringField(row, "EventName"));
            }

            return _eventNotificationsForGrid.Values.ToList();
        }

        public static void Init()
        {
            // The query is registered for version 9.0. Init must run before construction, because
            // the constructor copies this field into Sql.
            sql = new Sql(
                typeof(ServiceBrokerServerEventNotificationListTrl),
                "ServiceBrokerServerEventNotificationListTrl",
                "Gets event notification list for server",
                Query.ServiceBroker.ServiceBrokerServerEventNotifications,
                "SqlServer",
                "9.0"
            );
        }

	}
}
