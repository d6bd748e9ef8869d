using System;
using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;

using Quest.Toad.Filter;
using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe;

using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl
{
	public class SSFilteredSqlTrl : FilteredSqlTrl
	{
        /// <summary>
        /// On Azure each connection is bound to one database, so the connection is switched to this
        /// database before each query runs.
        /// </summary>
        private string designatedSchema = "master";

		public SSFilteredSqlTrl(string trl, IConnection conn) : base(trl, conn)
		{
            if (conn.IsAzure())
            {
                var myParser = new TrlReadOnlyParser(trl);
                string type = myParser.Type;
                // Logins, databases and extended stored procedures stay on master. Other object
                // types use the Trl's schema when one is set.
                if (type != "LOGIN" &&
                    type != "DATABASE" && 
                    type != "EXSTOREDPROC")
                {
                    designatedSchema = !String.IsNullOrEmpty(this.Parser.Schema) ? 
                        this.Parser.Schema : designatedSchema;
                }
            }
		}

		/// <summary>
		/// Creates the SQL data adapter
		/// </summary>
		/// <param name="dbConn">Database connection</param>
		/// <param name="filterInfo">Filter info</param>
		/// <param name="countOnly">Determines whether to execute the query that returns the number of records (<b>count</b>) or the query that returns the records themselves (<b>select</b>)</param> 
		/// <returns>The data adapter</returns>
		protected override ToadDataAdapter CreateAdapter(IDbConnection dBConn, FilterInfo filterInfo, bool countOnly)
		{
			ToadDataAdapter
				adapter = base.CreateAdapter(dBConn, filterInfo, countOnly);
			adapter.BeforeExecutionSetup +=
				new EventHandler(BeforeExecutionSetup_EventHandler);
			return adapter;
		}

		private void BeforeExecutionSetup_EventHandler(object sender, System.EventArgs e)
		{
            //avoid folders requesting through BaseTrlWithConnection.
            if (this.Connection.Type == "SqlAzure")
            {
                IDbConnection con = ((ToadDataAdapter)sender).DbDataAdapter.SelectCommand.Connection;
                // If the switch fails, the current database of the connection is adopted, so later
                // runs do not try the same switch again.
                if (!((SqlServerConnection)Connection).TryChangeConnectionSchema(con, designatedSchema))
                {
                    //check if <designatedSchema> is valid database.
                    designatedSchema = con.Database;
                }
            }
		}

		public override Type FilterInfoType
		{
			get
			{ 
				// Servers at major version 9 and later get the 2005 filter type; older servers get
				// the 2000 filter type.
				return 
					this.Connection.Version.Major >= 9 ? 
						typeof(Toad.SqlServer.Filter.SqlServer2005FilterInfo) 
						:
						typeof(Toad.SqlServer.Filter.SqlServer2KFilterInfo);
			}
		}
	}
}
