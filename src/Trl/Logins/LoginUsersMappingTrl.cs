namespace Quest.Toad.SqlServer.Trl.Logins {
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Windows.Forms;
    using Quest.FastData;
    using Quest.Toad.Db;
    using Quest.Toad.Norlera;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.LiveCache;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;


    /// <summary>
    /// Performs the data retrieval and control creation
    /// for the Login User Mapping folder.
    /// 
    /// The login user mapping folder shows the databases 
    /// that this login has access to
    /// </summary>
    sealed internal class LoginUsersMappingTrl : SSShowListTrl {
        private static Sql loginUsersMappingSql;

        /// <summary>
        /// Each adapter gets hooks that turn advanced error handling on just before the query runs
        /// and off after it.
        /// </summary>
        protected override ToadDataAdapter CreateAdapter(System.Data.IDbConnection connection, Quest.Toad.Filter.FilterInfo filterInfo, bool countOnly) {
            ToadDataAdapter retVal = base.CreateAdapter(connection, filterInfo, countOnly);

            retVal.BeforeExecutionSetup += adapter_BeforeExecutionSetup;
            retVal.AfterExecutionSetup += adapter_AfterExecutionSetup;

            return retVal;
        }

        private void adapter_AfterExecutionSetup(object sender, EventArgs e)
        {
            var adapter = (ToadDataAdapter)sender;
            // Undoes the setting made in adapter_BeforeExecutionSetup on the same underlying
            // connection.
            adapter.Connection.DisableAdvancedErrorHandling(adapter.DbDataAdapter.SelectCommand.Connection);
        }

        private void adapter_BeforeExecutionSetup(object sender, EventArgs e)
        {
            var adapter = (ToadDataAdapter)sender;
            adapter.Connection.EnableAdvancedErrorHandling(adapter.DbDataAdapter.SelectCommand.Connection);
        }

        /// <summary>
        /// Ctor - Sets up the Help information for this tab.
        /// </summary>
        public LoginUsersMappingTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl, CreateChildTrl) 
        {
            this.HelpFile = "TS20.chm";
            this.HelpTopic = @"Logins\Define_Login_Properties.htm";

            this.Name = Strings.GetLocalizedName("User Mapping");

			// Sql is taken from the static field, so Init must run before any instance is built;
			// the login name comes from the Schema part of the location.
			Sql = loginUsersMappingSql;
			Parameters = new object[] { new SqlParameter("@LoginName", Parser.Schema) };
        }

        /// <summary>
        /// By overriding this method we can do some post processing on the result set before
        /// returning it to the caller.  Perfect place to have a checkbox column named 
        /// "map" with the value preselected based on the value of the Username column
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="table"></param>
        protected override void OnQueryDone(object sender, FastTable table)
        {
            //Call the base class so it can do what ever it needs to do
            base.OnQueryDone(sender, FastTable);
            //start loading our data
            table.BeginLoadData();

            //Insert a new column named 'map' with type bool (checkbox) at the first column position
            table.Columns.Insert(0, new FastColumn("Map", typeof(bool)));

            //Localize some columns names,			
            FastUtil.RenameCaption(table, "Map", Global.GetString(typeof(LoginUsersMappingTrl), "Map"));
            // DefaultSchema is renamed only on version 9 and later, since only that query is
            // expected to return it.
            FastUtil.RenameCaption(table, "DBName", Global.GetString(typeof(LoginUsersMappingTrl), "Database"));
            FastUtil.RenameCaption(table, "UserName", Global.GetString(typeof(LoginUsersMappingTrl), "User"));
            if (this.Connection.Version.Major >= 9)
            {
                FastUtil.RenameCaption(table, "DefaultSchema", Global.GetString(typeof(LoginUsersMappingTrl), "Default Schema"));
            }
            FastUtil.RenameCaption(table, "HasDBAccess", Global.GetString(typeof(LoginUsersMappingTrl), "Has DB Access"));
            
            // A row counts as mapped when UserName is non-empty; a DBNull there would make the
            // string cast throw.
            foreach (FastRow row in table.Rows)
            {
                row["Map"] = !string.IsNullOrEmpty((string)row["UserName"]);
            }
            table.EndLoadData();
        }

        protected override object EncapsulateData(object data) { return new LoginUsersMappingCache(this, data); }

        public IEnumerable<MappedUser> Users {
            get { 
                // Reads the current FastTable, so it reflects the last query and any edits to the
                // Map column.
                IEnumerable<MappedUser> retval = GetMappedUsers(FastTable);
                return retval;
            }
        }

        /// <summary>
        /// Only rows with Map set to true are returned; the table must already have the Map column
        /// added in OnQueryDone.
        /// </summary>
        public static IEnumerable<MappedUser> GetMappedUsers(FastTable fastTableData) {
            List<MappedUser> retVal = new List<MappedUser>();
            // MappedUser is assigned field by field before each Add, which needs it to be a struct
            // so every Add stores its own values.
            MappedUser o;
            foreach(FastRow row in fastTableData.Rows) {
                //if user is mapped to this login get those values.
                if((bool)row["Map"]) {
                    o.DBName = (string)row["DBName"];
                    o.UserName = (string)row["UserName"];
                    retVal.Add(o);
                }

            }
            return retVal;
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            //see if we can utilize the existing control
            BaseGridViewControl retVal = BaseGridViewControl.CheckControl(trl, oldControl, null) as BaseGridViewControl;

            // The result of the "as" cast is used without a null check.
            retVal.Trl = trl;
            //Return new or reused control back to the caller
            return retVal;
        }

		private static ITrl CreateChildTrl(ITrl parent, FastRow row) {
			// Child locations end in the database name, so each database row gets its own child.
			return new BaseTrl(parent.Location + "/" + row["DBName"], parent.Connection);
		}

		#region Init
		public static new void Init() {
			// The 8.0 query is the base and the 9.0 one adds the default schema column.
			loginUsersMappingSql = new Sql(typeof(LoginUsersMappingTrl), "LoginUsersMapping",
				"List Users Mapped to Login",
				Query.Logins.LoginUsersMapping2K, "SqlServer", "8.0");
			loginUsersMappingSql.Add(Query.Logins.LoginUsersMapping2005, "SqlServer", "9.0");
		}
		#endregion
	}
}
