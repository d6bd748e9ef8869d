using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.Trl;

// ReSharper disable once CheckNamespace
namespace Quest.Toad.SqlServer.Trl.ServerProperties
{
    /// <summary>
    /// Server Properties base TRL class
    /// </summary>
	public sealed class ServerPropertiesTrl : SqlTrl, IBaseTrlCreator<ServerPropertiesTrl>
    {
        /// <summary>
        /// Server Properties SQL definition
        /// </summary>
        private static Sql _serverPropertiesPropsSql;

        /// <summary>
        /// Convert data into cache
        /// </summary>
        /// <param name="data">filtered result set converted to FastTable type</param>
        /// <returns>converted result set</returns>
        protected override object EncapsulateData(object data)
        {
            // Results are wrapped in a live cache bound to this trl.
            return new Cache.DBObjectLiveCache(this, data);
        }

		/// <summary>
		/// Creates a new trl
		/// </summary>
		/// <param name="iconnection">a connection</param>
		/// <returns>a new trl </returns>
		public static ServerPropertiesTrl GetTrl( IConnection iconnection )
		{
			string trl = GetTrlLocation( iconnection );
			ServerPropertiesTrl serverTrl = new ServerPropertiesTrl( trl, iconnection );
		    return serverTrl;
		}

        /// <summary>
        /// Gets the trl location.
        /// </summary>
        /// <param name="iconnection">The iconnection.</param>
        /// <returns>the trl location of the server properties</returns>
        public static string GetTrlLocation(IConnection iconnection)
        {
            TrlParser trlParser = new TrlParser(iconnection.TypeTrl);
            // The type is switched to SERVER on the connection's trl so the location points at the
            // server node, then "/PROPERTIES" is added.
            trlParser.Type = "SERVER";

            return trlParser.Trl + "/PROPERTIES";
        }

        /// <summary>
        /// Standard Construcor
        /// </summary>
        /// <param name="trl">trl object</param>
        /// <param name="conn">connection object</param>
        public ServerPropertiesTrl(string trl, IConnection conn) : base(trl, conn)
        {
            // Takes the query registered by Init; it is null if Init has not run.
            Sql = _serverPropertiesPropsSql;
        }

        /// <summary>
        /// Init method
        /// </summary>
		public static void Init()
		{
			_serverPropertiesPropsSql = new Sql(typeof (ServerPropertiesTrl), "ServerProperties", 
				"Server Properties", Query.ServerProperties.ServerProperties2K, "SqlServer", "8.0");
			// The 9.0 query is added to the same Sql so the version picks which text runs.
			_serverPropertiesPropsSql.Add(Query.ServerProperties.ServerProperties2005, "SqlServer", "9.0");
		}
    }
}
