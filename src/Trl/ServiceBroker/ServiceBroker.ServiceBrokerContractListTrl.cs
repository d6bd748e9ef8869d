/*
 * Lists the Service Broker contracts of one database. The query's rows each pair a contract Id
 * with one message type, and rows that share an Id are folded into a single contract node.
 * CreateTrl keeps a map from Id to node for the current load: the first row of an Id returns a new
 * node, and every later row adds its message type to that node. GetTrls and GetFilteredTrls clear
 * the map so each reload starts empty. Init must run before construction because it creates the
 * shared query. GetContractsForServices and GetContractList reload the list and copy each node
 * into a plain record.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data.Common;
using System.Data.SqlClient;
using System.ComponentModel;

using Quest.Toad.Util;
using Quest.Toad.Db;
using Quest.Toad.Cache;
using Quest.Toad.Trl;
using Quest.Toad.Filter;

using Quest.Toad.SqlServer.Norlera.ServiceBroker.Services;
using Quest.Toad.SqlServer.LiveCache;
using Quest.FastData;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Contracts;
using Quest.Toad.SqlServer.Norlera.ServiceBroker;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
    public class ServiceBrokerContractListTrl : SSFilteredSqlTrl, ITrlImages
    {
        //query mapping definition
        private static Sql sqlQuery;
        /// <summary>
        /// Maps contract Id to node for the current load. It is cleared at the start of each
        /// GetTrls and GetFilteredTrls call, so nodes from an earlier load never collect message
        /// types from a new one.
        /// </summary>
        private Dictionary<int, ServiceBrokerContractTrl> _contracts = new Dictionary<int, ServiceBrokerContractTrl>();

        public ServiceBrokerContractListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Sql = sqlQuery;
            Parameters = new object[]{
                new SqlParameter("@DatabaseName", Parser.Schema) };
            // The description is the globalized name of this node's object type.
            Description = DoeUtils.GetGlobalizedName(Quest.Toad.SqlServer.Common.Utils.TrlTypeNameToToadObjectType(this));
        }

        protected override void Done(object sender, EventArgs args)
        {
            // remove uneeded columns
            FastUtil.HideColumn(FastTable, "MessageType");
            // CreateTrl reads these columns, but they are hidden from the displayed table.
            // AcceptChanges then commits the table, and CompletelyDone finishes the load.
            FastUtil.HideColumn(FastTable, "IsInitiator");
            FastUtil.HideColumn(FastTable, "IsTarget");
            FastUtil.HideColumn(FastTable, "Id");
            FastTable.AcceptChanges();

            base.CompletelyDone();
        }

        protected override ITrl CreateTrl(FastRow row)
        {
            bool bExist = false;

            //Reading row data
            string contractName = DoeUtils.ReadSqlStringField(row, "Contract Name");
            string owner = DoeUtils.ReadSqlStringField(row, "Owner");
            string databaseName = Parser.Schema;
            int id = DoeUtils.ReadSqlInt32Field(row, "Id");
            
            //creating trl object
            ServiceBrokerContractTrl trl;
            // The first row for an Id creates the node and stores the Id on it; later rows reuse
            // that node and set bExist.
            if (!_contracts.TryGetValue(id, out trl))
            {
                trl = ServiceBrokerContractTrl.GetTrl(Connection, databaseName, owner, contractName);
                _contracts.Add(id, trl);
                trl.Id = id;
            }
            else
                bExist = true;

            //Parsing row data
            //Read content
            bool isInitiator = DoeUtils.ReadSqlBooleanField(row , "IsInitiator");
            bool isTarget = DoeUtils.ReadSqlBooleanField(row, "IsTarget");
            string messageType = DoeUtils.ReadSqlStringField(row, "MessageType");

            Norlera.ServiceBroker.Contracts.MessageType iSBMessageType = new Norlera.ServiceBroker.Contracts.MessageType() { MessageTypeName = messageType };
            // Both flags true gives ANY, only initiator gives INITIATOR, and only target gives
            // TARGET. With neither flag set, SendBy keeps the value a new MessageType starts with.
            if (isInitiator && isTarget != false) iSBMessageType.SendBy = MessageSendBy.ANY;
            else if (isInitiator) iSBMessageType.SendBy = MessageSendBy.INITIATOR;
            else if (isTarget) iSBMessageType.SendBy = MessageSendBy.TARGET;

            iSBMessageType.IsSelected = true;

            trl.MessageTypes.Add(iSBMessageType);
            // Rows (Id 5, A) and (Id 5, B) return the node from the first row and null from the
            // second, leaving that node with message types A and B.
            if (!bExist)
                return trl;

            return null;        
        }

        public List<Contract> GetContractsForServices()
        {
            List<Contract> contracts = new List<Contract>();

            // GetTrls clears the Id map and reloads, so every call reflects a fresh query. The
            // owner is read from Extra[1] of each node's locator.
            foreach (ServiceBrokerContractTrl trl in GetTrls())
            {
                Contract contract = new Contract() {
                    ContractName = trl.Parser.DatabaseObject,
                    OwnerName = trl.Parser.Extra[1]
                };
                contracts.Add(contract);
            }

            return contracts;
        }

        public override TrlCollection GetTrls()
        {
            _contracts.Clear();
            return base.GetTrls();
        }

        public override TrlCollection GetFilteredTrls(FilterInfo info)
        {
            _contracts.Clear();
            return base.GetFilteredTrls(info);
        }

        /// <summary>
        /// Static method for creating ISB Tree Trl object.
        /// </summary>
        /// <param name="iconnection"></param>
        public static string GetTrlLocator(IConnection iconnection, string databaseName)
        {
            TrlParser trlParser =
                new TrlParser(iconnection.TypeTrl);
            // The locator holds only the list type and the database, with no object name.
            trlParser.Type = "SERVICEBROKERCONTRACTS";
            trlParser.Schema = databaseName;
            
            return trlParser.Trl;
        }

        public static ServiceBrokerContractListTrl GetTrl(IConnection iconnection, string databaseName)
        {
            string trlLocator = GetTrlLocator(iconnection, databaseName);
            ServiceBrokerContractListTrl ccbMonitorTrl = new ServiceBrokerContractListTrl(trlLocator, iconnection);
            return ccbMonitorTrl;
        }

        public static void Init()
        {
            sqlQuery = new Sql(typeof(ServiceBrokerContractListTrl), "ServiceBrokerContractListTrl", "Contracts",
                Quest.Toad.SqlServer.Query.ServiceBroker.ServiceBrokerContracts,
                "SqlServer", "9.0");
        }

        #region ITrlImages Members

        public int ImageIndex
        {
            get
            {
                // The selected and state image indexes reuse this value.
                int imageIndex = 832;
                return imageIndex;
            }
        }

        public int SelectedImageIndex
        {
            get { return this.ImageIndex; }
        }

        public int StateImageIndex
        {
            get { return this.ImageIndex; }
        }

        #endregion

        public List<ServiceBrokerContract> GetContractList()
        {
            List<ServiceBrokerContract> contracts = new List<ServiceBrokerContract>();

            // Performs the same reload as GetContractsForServices, but also copies the Id that
            // CreateTrl stored on each node.
            foreach (ServiceBrokerContractTrl trl in GetTrls())
            {
                ServiceBrokerContract contract = new ServiceBrokerContract();
                contract.ContractName = trl.Parser.DatabaseObject;
                contract.Owner = trl.Parser.Extra[1];
                contract.Id = trl.Id;
                contracts.Add(contract);
            }

            return contracts;
        }

    }

    /// <summary>
    /// A plain record for display. Id is kept out of property browsing by Browsable(false), and
    /// ContractName is shown under a globalized display name.
    /// </summary>
    public class ServiceBrokerContract
    {
        private string _contractName;
        private string _owner;
        private int _id;

        [Browsable(false)]
        public int Id
        {
            [DebuggerStepThrough]
            get
            {
                return _id;
            }
            [DebuggerStepThrough]
            set
            {
                _id = value;
            }
        }
        [GlobalizedProperties.GlobalizedName("Contract Name")]
        public string ContractName
        {
            [DebuggerStepThrough]
            get
            {
                return _contractName;
            }
            [DebuggerStepThrough]
            set
            {
                _contractName = value;
            }
        }
        public string Owner
        {
            [DebuggerStepThrough]
            get
            {
                return _owner;
            }
            [DebuggerStepThrough]
            set
            {
                _owner = value;
            }
        }
    }
}
