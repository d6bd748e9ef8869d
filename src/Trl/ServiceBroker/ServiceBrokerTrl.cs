using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Norlera.ServiceBroker;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
	/// <summary>
	/// The Service Broker of a database: its view is the Service Broker manager of the database; its children are the
	/// lists of the database's Service Broker objects by kind, and the server's event notifications, endpoints and
	/// network connections.
	/// </summary>
	public sealed class ServiceBrokerTrl : SSShowTrl, ITrlList
	{
		public ServiceBrokerTrl(string trl, IConnection conn)
			: base(trl, conn, ServiceBrokerObjectsControl.CreateControl)
		{
			Name = Strings.GetLocalizedName("Service Broker");
		}

		public override TrlCollection GetTrls()
		{
			string database = Parser.Schema;
			TrlCollection trls = new TrlCollection(
				ServiceBrokerEventNotificationListTrl.GetTrl(Connection, database),
				ServiceBrokerMessageTypesListTrl.GetTrl(Connection, database),
				ServiceBrokerContractListTrl.GetTrl(Connection, database),
				ServiceBrokerQueueListTrl.GetTrl(Connection, database),
				ServiceBrokerServiceListTrl.GetTrl(Connection, database),
				ServiceBrokerRemoteBindingServiceListTrl.GetTrl(Connection, database),
				ServiceBrokerRouteListTrl.GetTrl(Connection, database),
				ServiceBrokerConversationListTrl.GetTrl(Connection, database));
			// Conversation priorities came with SQL Server 2008.
			if (Connection.Version.Major >= 10)
			{
				trls.Add(ServiceBrokerPriorityListTrl.GetTrl(Connection, database));
			}
			trls.Add(ServiceBrokerTransmissionQueueTrl.GetTrl(Connection, database));
			trls.Add(ServiceBrokerServerEventNotificationListTrl.GetTrl(Connection));
			trls.Add(ServiceBrokerEndpointTrl.GetTrl(Connection));
			trls.Add(ServiceBrokerNetworkConnectionsTrl.GetTrl(Connection));
			return trls;
		}
	}
}
