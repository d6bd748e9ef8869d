namespace Quest.Toad.SqlServer.Trl.Operators {
    using Quest.Toad.Trl;
    using Quest.Toad.Db;

    using Quest.Toad.SqlServer.Filter;
    using Quest.Toad.SqlServer.LiveCache;

    /// <summary>
    /// Jobs that notify operators (by e-mail, net send or pager), loaded through a filterable SQL
    /// list that is filtered by operator name; the statement is registered only for SqlServer 8.0
    /// in Init.
    /// </summary>
    public sealed class OperatorJobsListTrl : SSFilteredSqlTrl, Quest.Toad.Trl.ITrlHelpTopic {
        public OperatorJobsListTrl(string trl, IConnection conn) : base(trl, conn) {
            // Init must have run first, or the shared statement has no text registered for any
            // server version.
            Sql = SqlStatementsList;
            // The job list query takes no parameters, so an empty array is passed rather than
            // null.
            Parameters = new object[0];
        }

        protected override object EncapsulateData(object data) {
            return new SqlServerListCache(this, data);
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

        /// <summary>
        /// Registers the query text once per process; calling it again adds the same version entry
        /// twice.
        /// </summary>
        public static void Init() {
            SqlStatementsList.Add(Quest.Toad.SqlServer.Query.Operators.OperatorJobsList, "SqlServer", "8.0");
        }

        private static Sql SqlStatementsList = new Sql(typeof(OperatorJobsListTrl), "OperatorJobsListTrl", "Operator jobs list.");

        /// <summary>
        /// OperatorJobsListTrl factory method
        /// </summary>
        /// <param name="connection"> db connection </param>
        /// <returns> OperatorJobsListTrl instance </returns>
        public static OperatorJobsListTrl GetOperatorJobsListTrl(IConnection connection) {
            // The parser's type is switched to JOB so the location reads as a job list under this
            // connection, not as the operator node itself.
            TrlParser parser = TrlHelper.GetParser(connection);
            parser.Type = "JOB";
            return new OperatorJobsListTrl(parser.Trl + "/" + typeof(OperatorJobsListTrl).Name, connection);
        }
    }
}
