/*
 * Lists alerts through a query registered for SQL Server 8.0 that takes no parameters, with
 * filtering described by ServerObjectNameFilterInfo and results wrapped in SqlServerListCache. Two
 * factories build the location: CreateTrl appends the segment to an existing node's Location, and
 * GetOperatorAlertsListTrl appends it to a parser for the connection with type ALERT.
 */
namespace Quest.Toad.SqlServer.Trl.Operators {
    using System;
    using System.Net.Configuration;

    using Quest.Toad;
    using Quest.Toad.Trl;
    using Quest.Toad.Db;
    using Quest.Toad.Util;
    using Quest.Toad.Cache;
    using Quest.Toad.Controls;

    using Quest.Toad.SqlServer;
    using Quest.Toad.SqlServer.Query;
    using Quest.Toad.SqlServer.Filter;
    using Quest.Toad.SqlServer.LiveCache;
    using Quest.Toad.SqlServer.Common;


    using Quest.FastData;

    public sealed class OperatorAlertsListTrl : SSFilteredSqlTrl, Quest.Toad.Trl.ITrlHelpTopic {
        public OperatorAlertsListTrl(string trl, IConnection conn) : base(trl, conn) {
            Sql = SqlStatementsList;
            // The query takes no parameters, so an empty array is passed.
            Parameters = new object[0];
        }

        protected override object EncapsulateData(object data) {
            return new SqlServerListCache(this, data);
        }

        public static ITrl CreateTrl(ITrl itrl) {
            // Places the list under the given node and reuses that node's connection.
            return new OperatorAlertsListTrl(itrl.Location + "/OperatorAlertsListTrl", itrl.Connection);
        }

        /// <summary>
        /// Override this property if your TRL supports filtering
        /// </summary>
        public override System.Type FilterInfoType { get { return typeof(ServerObjectNameFilterInfo); } }

        public string HelpTopic {
            get {
                return @"Operators\Define_Operator_Properties.htm";
            }
        }

        public string HelpFile {
            get {
                return @"TS20.chm";
            }
        }

        public static void Init() {
            // Only the 8.0 variant is added, to the statement created by the field initializer
            // below.
            SqlStatementsList.Add(Quest.Toad.SqlServer.Query.Operators.OperatorAlertsList, "SqlServer", "8.0");
        }

        private static Sql SqlStatementsList = new Sql(typeof(OperatorAlertsListTrl), "OperatorAlertsListTrl", "Operator alerts list.");

        /// <summary>
        /// OperatorAlertsListTrl factory method
        /// </summary>
        /// <param name="connection"> db connection </param>
        /// <returns> OperatorAlertsListTrl instance </returns>
        public static OperatorAlertsListTrl GetOperatorAlertsListTrl(IConnection connection) {
            TrlParser parser = TrlHelper.GetParser(connection);
            parser.Type = "ALERT";
            // The segment is the class name, the same text CreateTrl appends literally.
            OperatorAlertsListTrl trl = new OperatorAlertsListTrl(parser.Trl + "/" + typeof(OperatorAlertsListTrl).Name, connection);
            return trl;
        }
    }
}
