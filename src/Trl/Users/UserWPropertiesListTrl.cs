/*
 * Lists the users of one database with their login names, default schemas and access flags. Init
 * registers query text per server type and version in the shared CommonSql.ListUsers object, which
 * the constructor uses with the database name as its parameter. On Azure, a handler hooked into
 * each adapter switches that adapter's connection to the database before the query runs.
 * UserWPropertiesList turns the loaded rows into records: on SQL Server it takes the login name
 * from the row, and otherwise it matches the row's login SID against the server's login list.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Collections.Generic;

using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.Users
{
	/// <summary>
	/// Provides info on specified database users with names of the logins
	/// </summary>
	internal sealed class UserWPropertiesListTrl : BaseSqlTrl
	{
		#region Data
		private string designatedSchema;
		#endregion

		#region Constructor

		public UserWPropertiesListTrl(string trl, IConnection conn):
		base(trl,conn)
		{
			designatedSchema = Parser.Schema;
            Sql = CommonSql.ListUsers;
			Parameters = new object[] {
				new SqlParameter("@DatabaseName", Parser.Schema) };
		}

		#endregion

		#region Properties
		public List<UserWProperties> UserWPropertiesList
		{
			get
			{
				List<UserWProperties> list = new List<UserWProperties>();
				// UserWProperties is a struct, since its fields are set without initialization, so
				// list.Add stores a copy and reusing the local for later rows leaves earlier
				// entries unchanged.
				UserWProperties uwl;
				foreach (FastRow row in FastTable.Rows)
				{
					uwl.ID = Doe.Utils.DoeUtils.ReadIntField(row, "UserID", 0);
					uwl.Name = (string)row["Name"];
					if (Connection.Type == "SqlServer")
					{
						uwl.LoginName = (string)row["Login"];
					}
					else
					{
						uwl.LoginName = string.Empty;
						// The login list is fetched and scanned again for every row, and SIDs are
						// compared as hex strings; when none matches, the login name stays empty.
						foreach (LoginListTrl.LoginRecord lr in LoginListTrl.GetLoginListTrl(Connection).LoginsList)
						{
							if (BitConverter.ToString(lr.LoginSID).Equals(BitConverter.ToString(((SqlBinary)row["LoginSID"]).Value)))
							{
								uwl.LoginName = lr.LoginName;
								break;
							}
						}
					}
					// The default schema is read only for Azure or SQL Server 9 and later, so a
					// SQL Server 8.0 connection gets an empty string.
					uwl.DefaultSchema = ((Connection.Type == "SqlAzure") || (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)) ?
						(string)row["DefaultSchema"] :
						string.Empty;
					uwl.HasDBAccess = (bool)row["HasDBAccess"];
					list.Add(uwl);
				}
				return list;
			}
		}
		#endregion

		#region Methods
		protected override ToadDataAdapter CreateAdapter(IDbConnection dBConn, Quest.Toad.Filter.FilterInfo filterInfo, bool countOnly)
		{
			ToadDataAdapter ad = base.CreateAdapter(dBConn, filterInfo, countOnly);
			ad.BeforeExecutionSetup += BeforeExecutionSetup_EventHandler;
			return ad;
		}

		private void BeforeExecutionSetup_EventHandler(object sender, EventArgs e)
		{
			if (Connection.Type == "SqlAzure")
			{
				IDbConnection innerConnection = ((ToadDataAdapter)sender).DbDataAdapter.SelectCommand.Connection;
				
				// The database is changed only when the connection is on a different one; the
				// comparison is ordinal and case-sensitive.
				if (!innerConnection.Database.Equals(designatedSchema))
				{
					Connection.ChangeSchema(innerConnection, designatedSchema);
				}
			}
		}

		public static void Init()
		{
			CommonSql.ListUsers.Add(Quest.Toad.SqlServer.Query.Users.UserList2K, "SqlServer", "8.0");
			CommonSql.ListUsers.Add(Quest.Toad.SqlServer.Query.Users.UserList2005, "SqlServer", "9.0");
			CommonSql.ListUsers.Add(Quest.Toad.SqlServer.Query.Users.AzureUserList1_0, "SqlAzure", "10.25");
		}

		public static UserWPropertiesListTrl GetUserWLoginListTrl(IConnection connection, string databaseName)
		{
			TrlParser trlParser = new TrlParser(connection.TypeTrl);
			trlParser.Type = "USER";
			trlParser.Schema = databaseName;
			// The locator is the USER locator for the database with "/USERWPROPERTIESLIST"
			// appended.
			return new UserWPropertiesListTrl(trlParser.Trl + "/USERWPROPERTIESLIST", connection);
		}
		#endregion
	}
}
