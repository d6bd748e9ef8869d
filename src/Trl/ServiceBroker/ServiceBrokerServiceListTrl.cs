/*
 * Lists the Service Broker services of one database, turning query rows into service TRLs. The
 * query can return several rows per service, each with one contract. CreateTrl merges these by Id:
 * a per-listing dictionary keeps the first TRL and later rows only add contracts to it.
 * GetServiceList flattens the merged TRLs into simple ServiceBrokerService objects for property
 * display.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Common;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Services;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
    /// <summary>
    /// Provides a way to Browse Service Broker objects in  MS SQL Server 2005
    /// </summary>
    public class ServiceBrokerServiceListTrl : SSFilteredSqlTrl, ITrlImages
    {
        /// <summary>
        /// Shared statement that Init builds; instances created before Init get a null Sql.
        /// </summary>
        static Sql sqlQuery;
        /// <summary>
        /// Maps a service Id to the TRL built for it during the current listing; cleared before
        /// each listing so contracts are not added to TRLs from an earlier one.
        /// </summary>
        Dictionary<int, ServiceBrokerServiceTrl> _services = new Dictionary<int, ServiceBrokerServiceTrl>();
		
		/// <summary>
        /// Constructor that sets up Db Specific Headers
        /// </summary>
        /// <param name="trl">the TRL </param>
        /// <param name="conn">the TrlConnection</param>
        public ServiceBrokerServiceListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            
            // Require these statements to handle the TRL configuration
            Sql = sqlQuery;
            
            // The database to list comes from the Schema part of the TRL, which GetTrlLocator
            // sets.
            Parameters = new object[]
                         {
                             new SqlParameter("@DatabaseName", Parser.Schema)
                         };
            
            Description = DoeUtils.GetGlobalizedName(Utils.TrlTypeNameToToadObjectType(this));
        } //ServiceBrokerServiceListTrl
        
        protected override void Done(object sender, System.EventArgs args)
        {
            // The Id column is needed by CreateTrl but is hidden from display; changes are
            // accepted before CompletelyDone signals completion.
            FastUtil.HideColumn(FastTable, "Id");
            FastTable.AcceptChanges();
            CompletelyDone();
        }

        /// <summary>
        /// Clearing before the base listing makes every call build fresh TRLs with fresh contract
        /// lists.
        /// </summary>
        public override TrlCollection GetTrls()
        {
            _services.Clear();
            return base.GetTrls();
        }

        public override TrlCollection GetFilteredTrls(FilterInfo info)
        {
            _services.Clear();
            return base.GetFilteredTrls(info);
        }

        /// <summary>
        /// Called once per row. The first row for an Id creates and records the TRL. Each later row
        /// with that Id returns null, and its contract is added to the recorded TRL.
        /// </summary>
        protected override ITrl CreateTrl(FastRow row)
        {
            bool duplicate = false;
            string databaseName = Parser.Schema;
            string serviceOwner = DoeUtils.ReadSqlStringField(row, "Schema");
            string serviceName = DoeUtils.ReadSqlStringField(row, "Service Name");
            int id = DoeUtils.ReadSqlInt32Field(row, "Id");
            ServiceBrokerServiceTrl serviceTrl;
            // Example: rows with Id 5 and contracts A then B give one TRL holding contracts A and
            // B; the second call returns null.
            if (!_services.TryGetValue(id, out serviceTrl))
            {
                serviceTrl = ServiceBrokerServiceTrl.GetTrl(Connection, databaseName, serviceOwner, serviceName);
                _services.Add(id, serviceTrl);
            }
            else
            {
                duplicate = true;
            }
            // An Id of 3 or lower marks the service as system; Id 4 is not marked.
            serviceTrl.IsSystem = id <= 3;
            // Set on every row, so the queue name of the last row read for an Id is the one kept.
            serviceTrl.QueueName = DoeUtils.ReadSqlStringField(row, "Queue Name");
            string contractName = DoeUtils.ReadSqlStringField(row, "Contract Name");
            string ownerName = DoeUtils.ReadSqlStringField(row, "Contract owner");
            serviceTrl.Contracts.Add(new Contract{ContractName=contractName, OwnerName=ownerName, IsSelected=true});
            return duplicate ? null : serviceTrl;
        }

        /// <summary>
        /// Builds a SERVICEBROKERSERVICES TRL with the database name in Schema.
        /// </summary>
        public static string GetTrlLocator(IConnection iconnection, string databaseName)
        {
	        var parser = new TrlParser(iconnection.TypeTrl)
	                     {
		                     Type = "SERVICEBROKERSERVICES",
		                     Schema = databaseName,
	                     };
	        return parser.Trl;
        }

        /// <summary>
        /// Get a ServiceBroker Trl from the passed TrlConnection and Database name
        /// </summary>
        /// <param name="iconnection"></param>
        /// <param name="databaseName"></param>
        /// <returns></returns>
        public static ServiceBrokerServiceListTrl GetTrl(IConnection iconnection, string databaseName)
        {
	        string locator = GetTrlLocator(iconnection, databaseName);
            var trl = new ServiceBrokerServiceListTrl(locator, iconnection);
            return trl;
        } // GetTrl

        /// <summary>
        /// Fires When Toad is Initialized
        /// </summary>
        public static void Init()
        {
            sqlQuery = new Sql(typeof(ServiceBrokerServiceListTrl), "ServiceBrokerServiceListTrl", "Services",
                               Quest.Toad.SqlServer.Query.ServiceBroker.ServiceBrokerServices,
                               "SqlServer", "9.0");
        } // Init

        #region ITrlImages Members

        public int ImageIndex
        {
            get
            {
                // The same fixed image index is used for the normal, selected and state images.
                return 334;
            }
        }

        public int SelectedImageIndex
        {
            get
            {
                return ImageIndex;
            }
        }

        public int StateImageIndex
        {
            get
            {
                return ImageIndex;
            }
        }

        #endregion

        /// <summary>
        /// Calls GetTrls, which clears the dictionary and reruns the listing, then casts each
        /// result to ServiceBrokerServiceTrl.
        /// </summary>
        public List<ServiceBrokerService> GetServiceList()
        {
            List<ServiceBrokerService> list = new List<ServiceBrokerService>();
            foreach (ServiceBrokerServiceTrl trl in GetTrls())
            {
                ServiceBrokerService s = new ServiceBrokerService();
                // The service name comes from the TRL's DatabaseObject part and the owner from
                // Extra[1]; Schema is filled from the same Extra[1] value.
                s.ServiceName = trl.Parser.DatabaseObject;
                s.ServiceOwner = trl.Parser.Extra[1];
                s.QueueName = trl.QueueName;
                s.Schema = trl.Parser.Extra[1];
                list.Add(s);
            }
            return list;
        }

    }

    /// <summary>
    /// Plain holder for one service's display values; the PropertyOrder values 0, 10, 20 and 30
    /// place the properties in the order they are declared.
    /// </summary>
    public class ServiceBrokerService
    {
        private string _serviceName;
        private string _serviceOwner;
        private string _queueName;
        private string _schema;

        [PropertyOrder(0)]
        [GlobalizedName("Service Name")]
        public string ServiceName
        {
            get { return _serviceName; }
            set { _serviceName = value; }
        }

        [GlobalizedName("Owner")]
        [PropertyOrder(10)]
        public string ServiceOwner
        {
            get { return _serviceOwner; }
            set { _serviceOwner = value; }
        }

        [GlobalizedName("Queue Name")]
        [PropertyOrder(20)]
        public string QueueName
        {
            get { return _queueName; }
            set { _queueName = value; }
        }

        /// <summary>
        /// Unlike the other properties, Schema has no GlobalizedName attribute.
        /// </summary>
        [PropertyOrder(30)]
        public string Schema
        {
            get { return _schema; }
            set { _schema = value; }
        }

    }
}
