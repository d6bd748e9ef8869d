/*
 * Represents one Service Broker priority in a database. The trl identifies it, with the database
 * in Schema and the priority name in DatabaseObject, as GetTrl builds it. The contract, service,
 * user, owner, remote service and priority values are plain stored fields that nothing here fills,
 * so they stay null or zero until a caller sets them. For dropping, it produces one DROP BROKER
 * PRIORITY statement from the parsed name and lists no extra objects. It shows a single fixed
 * image in every state.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
    public class ServiceBrokerPriorityTrl : BaseTrl, ITrlDrop, ITrlImages
    {
        private string _contractName;
        private string _serviceName;
        private string _serviceUser;
        private string _contractOwner;
        private string _remoteServiceName;
        /// <summary>
        /// A byte, so the range is 0 to 255; it reads 0 until set.
        /// </summary>
        private byte _priority;

        public ServiceBrokerPriorityTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
        }

        public string RemoteServiceName
        {
            get { return _remoteServiceName; }
            set { _remoteServiceName = value; }
        }

        public string ContractName
        {
            get { return _contractName; }
            set { _contractName = value; }
        }

        public string ContractOwner
        {
            get { return _contractOwner; }
            set { _contractOwner = value; }
        }

        public byte Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        public string ServiceName
        {
            get { return _serviceName; }
            set { _serviceName = value; }
        }

        public string ServiceUser
        {
            get { return _serviceUser; }
            set { _serviceUser = value; }
        }

        /// <summary>
        /// A fixed index into the shared image list; the selected and state images reuse it.
        /// </summary>
        public int ImageIndex
        {
            get { return 870; }
        }

        public int SelectedImageIndex
        {
            get { return ImageIndex; }
        }

        public int StateImageIndex
        {
            get { return ImageIndex; }
        }

        /// <summary>
        /// Only the database and priority name go into the trl, so the stored contract, service and
        /// priority fields of the new instance are unset.
        /// </summary>
        public static ServiceBrokerPriorityTrl GetTrl(IConnection connection, string databaseName, string priorityName)
        {
            var parser = new TrlParser(connection.TypeTrl)
            {
                Type = "SERVICEBROKERPRIORITIES",
                Schema = databaseName,
                DatabaseObject = priorityName
            };
            return new ServiceBrokerPriorityTrl(parser.Trl, connection);
        }

        /// <summary>
        /// The options argument is ignored. The statement names only the priority, passed through
        /// DoeUtils.EncloseInSquareBrackets, and carries no database name.
        /// </summary>
        public string GetDropSql(object options)
        {
            var sql = string.Format("DROP BROKER PRIORITY {0}", DoeUtils.EncloseInSquareBrackets(Parser.DatabaseObject));
            return sql;
        }

        /// <summary>
        /// Returns null rather than an empty array, so callers must check for null before
        /// iterating.
        /// </summary>
        public ITrl[] GetDropExtraTrls(object options)
        {
            return null;
        }
    }
}
