/*
 * Lists Service Broker conversation priorities for one database. GetTrl puts the database name
 * into the trl's Schema. The constructor passes that Schema as the @DatabaseName parameter of the
 * static query, which Init builds for version 10.0. Each result row becomes a
 * ServiceBrokerPriorityTrl filled from its named columns. The same image index serves the normal,
 * selected and state images.
 */
using System;
using System.Data.SqlClient;

using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;

using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.Util;
using Quest.Toad.Notification;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
    /// <summary>
    /// Summary description for ServiceBrokerPriorityListTrl.
    /// </summary>
    public class ServiceBrokerPriorityListTrl : SSFilteredSqlTrl, ITrlImages
    {
        static private Sql sql;

        public ServiceBrokerPriorityListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Sql = sql;
            SqlParameter p_DBName = new SqlParameter("@DatabaseName", this.Parser.Schema);
            Parameters = new SqlParameter[] { p_DBName };
            // The description is the localized name of the object type that this trl's type name
            // maps to.
            Description = Doe.Utils.DoeUtils.GetGlobalizedName(Common.Utils.TrlTypeNameToToadObjectType(this));
        }

        public static ServiceBrokerPriorityListTrl GetTrl(IConnection connection, string databaseName)
        {
            TrlParser parser = TrlHelper.GetParser(connection);
            parser.Type = "SERVICEBROKERPRIORITIES";
            parser.Schema = databaseName;
            return new ServiceBrokerPriorityListTrl(parser.Trl, connection);
        }

        public int ImageIndex
        {
			get { return 870; }
        }

        public int SelectedImageIndex
        {
            get { return this.ImageIndex; }
        }

        public int StateImageIndex
        {
            get { return this.ImageIndex; }
        }

        protected override ITrl CreateTrl(FastRow row)
        {
            string name = DoeUtils.ReadSqlStringField(row, "Priority Name");
            // The child trl is built from the connection, this list's database and the priority
            // name; its other fields are copied straight from the row.
            ServiceBrokerPriorityTrl trl = ServiceBrokerPriorityTrl.GetTrl(Connection, Parser.Schema, name);
            // The value read from the Priority column is narrowed to a byte.
            trl.Priority = (byte)Doe.Utils.DoeUtils.ReadSqlByteField(row, "Priority");
            trl.ServiceName = DoeUtils.ReadSqlStringField(row, "Service Name");
            trl.ServiceUser = DoeUtils.ReadSqlStringField(row, "Service Owner");
            trl.RemoteServiceName = DoeUtils.ReadSqlStringField(row, "Remote Service Name");
            trl.ContractName = DoeUtils.ReadSqlStringField(row, "Contract Name");
            trl.ContractOwner = DoeUtils.ReadSqlStringField(row, "Contract Owner");

            return trl;
        }

        public static void Init()
        {
            // Must run before any instance is built, because the constructor assigns this static
            // field as its Sql.
            sql = new Sql(
                typeof(ServiceBrokerPriorityListTrl),
                "ServiceBrokerPriorityListTrl",
                "Gets conversation priorities list",
                Query.ServiceBroker.ServiceBrokerPriorities,
                "SqlServer",
                "10.0"
            );
        }
    }
}
