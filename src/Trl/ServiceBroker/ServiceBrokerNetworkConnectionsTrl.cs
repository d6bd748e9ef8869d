using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Common;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
    /// <summary>
    /// Provides a way to Browse Service Broker objects in  MS SQL Server 2005
    /// </summary>
    public class ServiceBrokerNetworkConnectionsTrl : SSFilteredSqlTrl
    {
        static Sql sql;
		
		/// <summary>
        /// Constructor that sets up Db Specific Headers
        /// </summary>
        /// <param name="trl">the TRL </param>
        /// <param name="conn">the TrlConnection</param>
        public ServiceBrokerNetworkConnectionsTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            
            // Require these statements to handle the TRL configuration
            Sql = sql;
            Description = Strings.GetLocalizedName("Network Connections");
        } //ServiceBrokerNetworkConnectionsTrl 

	    /// <summary>
        /// Get a ServiceBroker network connections Trl from the passed TrlConnection
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static ServiceBrokerNetworkConnectionsTrl GetTrl(IConnection connection)
        {
            // The locator carries only the connection and the type, since network connections are
            // listed for the whole server.
            TrlParser parser = TrlHelper.GetParser(connection);
	        parser.Type = "SERVICEBROKERNETWORKCONNECTIONS";
            return new ServiceBrokerNetworkConnectionsTrl(parser.Trl, connection);
        } // GetTrl

        /// <summary>
        /// Fires When Toad is Initialized
        /// </summary>
        public static void Init()
        {
            // Registered only for SqlServer 9.0, so no text is defined for SqlAzure.
            sql = new Sql(typeof(ServiceBrokerNetworkConnectionsTrl), "ServiceBrokerNetworkConnectionsTrl",
                          "Gets service broker network connections",
                          Quest.Toad.SqlServer.Query.ServiceBroker.ServiceBrokerNetworkConnections,
                          "SqlServer", "9.0");
        } // Init
   }
}
