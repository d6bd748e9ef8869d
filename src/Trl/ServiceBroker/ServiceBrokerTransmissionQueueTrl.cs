/*
 * Shows the Service Broker transmission queue of one database. GetTrlLocator builds a locator of
 * type SERVICEBROKERTRANSMISSIONQUEUE that carries the database name as its schema. The
 * constructor reads that name back through Parser, binds it as @DatabaseName and takes the query
 * set up by Init for versions 9.0 and 10.0. When the query finishes, Done hides the Body and
 * Validation columns and then finishes the base processing.
 */
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Cache;
using System.Windows.Forms;
using System;
using Quest.Toad.Processing;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
    public class ServiceBrokerTransmissionQueueTrl : SSSqlTrl
    {
        static Sql sqlQuery;

        public ServiceBrokerTransmissionQueueTrl(string trl, IConnection conn): base(trl, conn)
        {
            // sqlQuery is read when the instance is constructed, so Init must run before any
            // constructor.
            Sql = sqlQuery;
            // Parser.Schema holds the database name that GetTrlLocator stored, so the value
            // round-trips from GetTrl to the query parameter.
            Parameters = new object[] { 
                new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
            };
            Description = Strings.GetLocalizedName("Transmission Queue");
        }

        // Hide certain columns that we need internally but don't need to show
        protected override void Done(object sender, EventArgs args)
        {
            FastUtil.HideColumn(FastTable, "Body");
            FastUtil.HideColumn(FastTable, "Validation");
            // Call base implementation.
            CompletelyDone();
        }

        public static string GetTrlLocator(IConnection iconnection, string databaseName)
        {
            TrlParser parser = new TrlParser(iconnection.TypeTrl);
            parser.Type = "SERVICEBROKERTRANSMISSIONQUEUE";
            parser.Schema = databaseName;
            return parser.Trl;
        }

        /// <summary>
        /// This builds the locator and wraps it in a new trl; nothing is cached or looked up.
        /// </summary>
        public static ServiceBrokerTransmissionQueueTrl GetTrl(IConnection iconnection, string databaseName)
        {
            string strLocator = ServiceBrokerTransmissionQueueTrl.GetTrlLocator(iconnection, databaseName);
            ServiceBrokerTransmissionQueueTrl trl = new ServiceBrokerTransmissionQueueTrl(strLocator, iconnection);
            return trl;
        }

        public static void Init()
        {
            // Each call replaces sqlQuery with a fresh Sql holding the two version entries.
            sqlQuery = new Sql(typeof(ServiceBrokerTransmissionQueueTrl), "ServiceBrokerTransmissionQueueTrl", "transmission queue");
            sqlQuery.Add(Quest.Toad.SqlServer.Query.ServiceBroker.ServiceBrokerTransmissionQueue2005, "SqlServer", "9.0");
            sqlQuery.Add(Quest.Toad.SqlServer.Query.ServiceBroker.ServiceBrokerTransmissionQueue2008, "SqlServer", "10.0");
        }
    }
}
