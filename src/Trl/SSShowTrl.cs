using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using System.Data;
using Quest.Toad.Filter;

namespace Quest.Toad.SqlServer.Trl {
	/// <summary>
	/// ShowTrl with possible schema switching inside Sql Azure.
	/// </summary>
	public class SSShowTrl:ShowTrl {
		/// <summary>
		/// Only SQL Azure connections change this value; for every other connection type it stays
		/// as set here.
		/// </summary>
		private string designatedSchema = "master";// the master database is default for Sql Azure

		/// <summary>
		/// Create a new SSShowTrl trl.
		/// </summary>
		/// <param name="trl">The location string.</param>
		/// <param name="conn">The connection for the schema.</param>
		public SSShowTrl(string trl, IConnection conn)
			: base(trl, conn) {
			// Only SQL Azure needs the database chosen up front, because each query runs against
			// whichever database the connection currently points at.
			if (conn.Type == "SqlAzure") {
				// Logins, databases, extended stored procedures and firewall rules stay in the
				// default database; other types use their own schema when one is given.
				if (Parser.Type != "LOGIN" && Parser.Type != "DATABASE" && Parser.Type != "EXSTOREDPROC" && Parser.Type != "FIREWALL") {
					designatedSchema = !string.IsNullOrEmpty(Parser.Schema) ? Parser.Schema : designatedSchema;
				}
				// Grants, federation and properties of a database are read inside that database
				// itself, so its schema is taken even if it is null or empty.
				if (Parser.Type == "DATABASE" && Parser.Trl.EndsWith("GRANTS")) {
					designatedSchema = Parser.Schema;
				}
				if (Parser.Type == "DATABASE" && Parser.Trl.EndsWith("FEDERATION")) {
					designatedSchema = Parser.Schema;
				}
				if (Parser.Type == "DATABASE" && Parser.Trl.EndsWith("PROPERTIES")) {
					designatedSchema = Parser.Schema;
				}
			}
		}

		/// <summary>
		/// Create a new SSShowTrl trl.
		/// </summary>
		/// <param name="trl">The location string.</param>
		/// <param name="conn">The connection for the same schema.</param>
		/// <param name="showCallback"></param>
		public SSShowTrl(string trl, IConnection conn, ShowTrlCallback showCallback)
			: base(trl, conn, showCallback) {
			// Same selection as the other constructor; the two must be kept in step.
			if (conn.Type == "SqlAzure") {
				if (Parser.Type != "LOGIN" && Parser.Type != "DATABASE" && Parser.Type != "EXSTOREDPROC" && Parser.Type != "FIREWALL") {
					designatedSchema = !string.IsNullOrEmpty(Parser.Schema) ? Parser.Schema : designatedSchema;
				}
				if (Parser.Type == "DATABASE" && Parser.Trl.EndsWith("GRANTS")) {
					designatedSchema = Parser.Schema;
				}
				if (Parser.Type == "DATABASE" && Parser.Trl.EndsWith("FEDERATION")) {
					designatedSchema = Parser.Schema;
				}
				if (Parser.Type == "DATABASE" && Parser.Trl.EndsWith("PROPERTIES")) {
					designatedSchema = Parser.Schema;
				}
			}
		}

		/// <summary>
		/// Creates a ToadDataAdapter for our ShowTrl object.
		/// </summary>
		/// <param name="dBConn">IDbConnection object</param>
		/// <param name="filterInfo">FilterInfo object, includes filter per column and sort per column info</param>
		/// <param name="countOnly">If CountOnly = true then the count of the rows affected by the query should be returned in the FastTable, otherwise none of the rows will be fetched.</param>
		/// <returns>a new ToadDataAdapter</returns>
		protected override ToadDataAdapter CreateAdapter(IDbConnection dBConn, FilterInfo filterInfo, bool countOnly) {
			// The handler is attached to each new adapter so the database switch happens right
			// before that adapter runs its query.
			ToadDataAdapter a = base.CreateAdapter(dBConn, filterInfo, countOnly);
			a.BeforeExecutionSetup += new EventHandler(BeforeExecutionSetup_EventHandler);
			return a;
		}

		private void BeforeExecutionSetup_EventHandler(object sender, EventArgs e) {
			if (Connection.Type == "SqlAzure") {
				// The switch is made on the adapter's own select connection, not on the shared
				// connection object.
				IDbConnection dCon = (sender as ToadDataAdapter).DbDataAdapter.SelectCommand.Connection;
				// When the switch fails, the database the connection is already on is remembered,
				// so later queries don't keep retrying the failed switch.
				if (!((SqlServerConnection)Connection).TryChangeConnectionSchema(dCon, designatedSchema)) {
					designatedSchema = dCon.Database;
				}
			}
		}
	}
}
