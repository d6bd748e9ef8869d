namespace Quest.Toad.SqlServer.Trl.Defaults {
    using System;
    using System.Data.SqlClient;
    using Quest.Toad.Db;
    using Quest.Toad.SqlServer.LiveCache;
    using Quest.Toad.Trl;
    using Quest.FastData;

    /// <summary>
    /// Lists defaults by owner.
    /// </summary>
    public sealed class DefaultOwnerListTrl : SqlTrl {

        #region Static Fields

        /// <summary>
        /// Shared by all instances and set only in Init.
        /// </summary>
        internal static Sql ListDefaultsSql;

        #endregion

        #region Public Constructors

        public DefaultOwnerListTrl(string trl, string nameOwner, IConnection conn)
            : base(trl, conn) {
            Sql = ListDefaultsSql;
            // The database comes from the location's Schema, and the owner is passed in; parameter
            // names must match the queries.
            Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema), new SqlParameter("@OwnerName", nameOwner) };
        }

        #endregion

        protected override object EncapsulateData(object data) { return new SqlServerListCache(this, data); }

        #region Static Initialization Code
        /// <summary>
        /// Sets up the stored procedure used to return the list of defaults and owners
        /// in the selected database.  Called from the application initialization routine.
        /// </summary>
        public static new void Init()
        {
            //To get list of defaults
            ListDefaultsSql = new Sql(typeof(DefaultListTrl), "ListDefaultsOwner",
                "List Defaults with owner", Query.Defaults.DefaultOwnerList2K, "SqlServer", "8.0");
            ListDefaultsSql.Add(Query.Defaults.DefaultOwnerList2005, "SqlServer", "9.0");

        }
        #endregion
        protected override ITrl CreateTrl(FastRow row)
        {
            // Column 0 is taken as the default's name and column 1 as its owner, stored in
            // Extra[1].
            var parser = new TrlParser(this) { DatabaseObject = row[0].ToString(), Extra = new[] { string.Empty, row[1].ToString() } };
            var dso = new DefaultTrl(parser.Trl, this.Connection);
            return dso;
        }
        public static DefaultOwnerListTrl GetDefaultOwnerListTrl(IConnection connection, string databaseName, string ownerName)
        {
            TrlParser parser = TrlHelper.GetParser(connection, databaseName);
            parser.Type = "DEFAULT";
            // The owner is stored in Extra[1] so that lists for different owners have their own
            // location; the cache is invalidated so each call reads again.
            parser.Extra = new[] { string.Empty, ownerName };
            DefaultOwnerListTrl trl = new DefaultOwnerListTrl(parser.Trl + "/DEFAULTOWNERLIST", ownerName, connection);
            trl.InvalidateCache();
            return trl;
        }
    }
}
