namespace Quest.Toad.SqlServer.Trl.Rules {
	using System;
	using System.Data.SqlClient;
	using Quest.Toad.Db;
	using Quest.Toad.SqlServer.LiveCache;
	using Quest.Toad.Trl;
    using System.Collections.Generic;
    using Quest.FastData;

    /// <summary>
    /// Return a list of rules owned by a given user in a database.
    /// </summary>
    public sealed class RuleOwnerListTrl : SqlTrl {

		#region Static Fields

        /// <summary>
        /// Internal and static so every instance shares one query; set only by Init.
        /// </summary>
        internal static Sql ListRulesSql;

		#endregion

		#region Public Constructors
		public RuleOwnerListTrl(string trl, string nameOwner, IConnection conn) : base(trl, conn) {
			Sql = ListRulesSql;
			// The database name comes from the Schema part of this trl's location, not from a
			// separate argument.
			SqlParameter paramDatabaseName = new SqlParameter("@DatabaseName", Parser.Schema);
		    SqlParameter paramObjectOwner = new SqlParameter("@OwnerName", nameOwner);
			// Parameter order and names must match what the rule owner list queries expect.
			Parameters = new object[] { paramDatabaseName, paramObjectOwner };
		}

		#endregion

        protected override object EncapsulateData(object data) { return new SqlServerListCache(this, data); }

        protected override ITrl CreateTrl(FastRow row) 
        {
            // Column 0 is taken as the rule name and column 1 as its owner; the owner goes into
            // Extra[1] and Extra[0] stays empty, so the query must keep that column order.
            var trlParser = new TrlParser(this) 
            {
                DatabaseObject = row[0].ToString(),
                Extra = new[] { string.Empty, row[1].ToString() } 
            };

            var rule = new RuleTrl(trlParser.Trl, Connection);
            return rule;
        }

		#region static query initialization
        /// <summary>
        /// Sets up the stored procedure used to return the list of ALL Rules of all users in the
        /// selected database.  Called from the application initialization routine.
        /// </summary>
        public static void Init()
        {
			// Keyed with typeof(RuleListTrl), not this class, so the query is registered under
			// that type.
			ListRulesSql = new Sql(typeof(RuleListTrl), "ListRulesOwner",
                "List Rules With Owner",
				Query.Rules.RuleOwnerList2K, "SqlServer", "8.0");
		    ListRulesSql.Add(Query.Rules.RuleOwnerList2005, "SqlServer", "9.0");

		}
		#endregion

		#region Static Helper functions
        /// <summary>
        /// Creates & Invalidates a RuleOwnerListTrl trl
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="databaseName"></param>        
        /// <returns>A RuleOwnerListTrl.</returns>
		public static RuleOwnerListTrl GetRuleOwnerListTrl(IConnection connection, string databaseName, string ownerName) {
			// The cache is invalidated right after creation, so every caller gets a fresh read
			// instead of a list cached under the same location.
			RuleOwnerListTrl ruleOwnerListTrl = new RuleOwnerListTrl(GetRuleOwnerListTrlLocation(connection, databaseName, ownerName), ownerName, connection);
			ruleOwnerListTrl.InvalidateCache();
			return ruleOwnerListTrl;
		}

        /// <summary>
        /// Builds and returns the trl location for the instance of RuleOwnerListTrl
        /// based on the passed in parameters
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="databaseName"></param>
        /// <returns>The Trl Location.</returns>
        public static string GetRuleOwnerListTrlLocation(IConnection connection, string databaseName, string ownerName)
        {
            // The owner is stored in Extra[1] so that lists for different owners in one database
            // have their own location.
            TrlParser parser = TrlHelper.GetParser(connection, databaseName);
            parser.Type = "RULEOWNERLIST";
            parser.Extra = new[] { string.Empty, ownerName };
            return parser.Trl;
        }
		#endregion
	}
}
