using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Tables
{
	/// <summary>
	/// Defines the constraint.
	/// </summary>
	public sealed class TableForeignConstraintOptionsTrl : SqlServer.Trl.SqlTrlWithListener
   {

		#region data members
		/// <summary>
		/// One shared statement holds a query per platform and version. Init must run before any
		/// instance executes.
		/// </summary>
		private static Sql sqlStatement = new Sql(typeof(TableForeignConstraintOptionsTrl),
			"ForeignConstraintOptionsTrl",
			"Trl for retrieve foreign constraint information");

		/// <summary>
		/// Initializes SQL queries for foreign constraint using version parameter.
		/// </summary>
		public static void Init()
		{
			//When making changes in queries, please don't forget to change them in trl and doe layer
			sqlStatement.Add(Quest.Toad.SqlServer.Query.Tables.TableForeignConstraintOptions2K, "SqlServer", "8.0");
			// Instances at version 9.0 and above use this query. Version 8.0 falls back to the 2K
			// query.
			sqlStatement.Add(Quest.Toad.SqlServer.Query.Tables.TableForeignConstraintOptions2005, "SqlServer", "9.0");
			sqlStatement.Add(Quest.Toad.SqlServer.Query.Tables.AzureTableForeignConstraintOptions1_0, "SqlAzure", "10.25");
		}
		#endregion

        public TableForeignConstraintOptionsTrl(string uri, IConnection conn)
            : base(uri, conn)
        {
            // The parameter order must match the placeholders used in the registered queries. The
            // owner comes from the second Extra path segment.
            SqlParameter schemaName = new SqlParameter("@DatabaseName", Parser.Schema);
            SqlParameter tableOwner = new SqlParameter("@tableOwner", Parser.Extra[1]);
            SqlParameter tableName = new SqlParameter("@tableName", Parser.DatabaseObject);
            Sql = TableForeignConstraintOptionsTrl.sqlStatement;
            Parameters = new object[] { schemaName, tableOwner, tableName };
        }

        /// <summary>
		/// ApplyForReplication and IsNotForReplication mean the same thing. However, in scripting, we
		/// want to use the ApllyForReplication word.
		/// </summary>
		/// <param name="constraintName"></param>
		/// <returns></returns>
        public bool ApplyForReplication(string constraintName)
		{
			// If no row matches the constraint name, the default is true.
			bool isApp = true;

			foreach (FastRow fRow in FastTable.Rows)
			{
				if (fRow["CONSTRAINT_NAME"].ToString() == constraintName)
				{
					// A missing field reads as 1 (not for replication), which gives false. The
					// flag is stored inverted, so 0 means apply for replication.
					int intValue = DoeUtils.ReadBoolOrIntField(fRow, "is_not_for_replication", 1);
					isApp = (intValue == 0);
					break;
				}
			}

			return isApp;
		}

		public bool Enabled(string constraintName)
		{
			bool isEnabled = true;

			foreach (FastRow fRow in FastTable.Rows)
			{
				if (fRow["CONSTRAINT_NAME"].ToString() == constraintName)
				{
					int intValue = DoeUtils.ReadBoolOrIntField(fRow, "Enabled", 1);
					// Any positive value counts as enabled. A missing field defaults to 1, which
					// also gives enabled.
					isEnabled = (intValue > 0);
					break;
				}
			}

			return isEnabled;
		}
        public bool Trusted(string constraintName)
        {
            bool isTrusted = true;

            foreach (FastRow fRow in FastTable.Rows)
            {
                if (fRow["CONSTRAINT_NAME"].ToString() == constraintName)
                {
                    int value = DoeUtils.ReadBoolOrIntField(fRow, "withnocheck", 1);
                    // withnocheck set means the constraint is untrusted. A missing field defaults
                    // to 1 and so gives untrusted, while a missing row gives trusted.
                    isTrusted = (value <= 0);
                    break;
                }
            }

            return isTrusted;
        }

        public EnumOnDeleteOrUpdate OnDeleteAction(string constraintName)
		{
			// If the constraint name is not found, NoAction is returned.
			EnumOnDeleteOrUpdate eODisAction = EnumOnDeleteOrUpdate.NoAction;

			foreach (FastRow fRow in FastTable.Rows)
			{
				if (fRow["CONSTRAINT_NAME"].ToString() == constraintName)
				{
					eODisAction = update_delete_referential_action(fRow, "delete_referential_action");
					break;
				}
			}

			return eODisAction;
		}

		public EnumOnDeleteOrUpdate OnUpdateAction(string constraintName)
		{
			EnumOnDeleteOrUpdate eOUdAction = EnumOnDeleteOrUpdate.NoAction;

			foreach (FastRow fRow in FastTable.Rows)
			{
				if (fRow["CONSTRAINT_NAME"].ToString() == constraintName)
				{
					eOUdAction = update_delete_referential_action(fRow, "update_referential_action");
					break;
				}
			}

			return eOUdAction;

		}

		private EnumOnDeleteOrUpdate update_delete_referential_action(FastRow fRow, string fieldName)
		{
			EnumOnDeleteOrUpdate eODUaction = EnumOnDeleteOrUpdate.NoAction;
			// Codes map as 1 Cascade, 2 SetNull and 3 SetDefault. A missing field, or any other
			// value, gives NoAction.
			int action = DoeUtils.ReadBoolOrIntField(fRow, fieldName, 0);
			if (action == 3)	//Set default
				eODUaction  = EnumOnDeleteOrUpdate.SetDefault;
			else if (action == 2)	//Set null
				eODUaction  = EnumOnDeleteOrUpdate.SetNull;
			else if (action == 1)	//Cascade 
				eODUaction  = EnumOnDeleteOrUpdate.Cascade;
			else	//No Action
				eODUaction  = EnumOnDeleteOrUpdate.NoAction;
			return eODUaction;
		}


		#region Trl support functions
		/// <summary>
		/// Found a foreign constraint stored by executing the trl.  This is the replacement of
		/// CurrentSession.Connection.Provider.LoadTableForeignConstraintOptions. This is done to
		/// clean up after the rennovation of the trl actions that we did.  They were done in an
		/// incorrect way.
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="database"></param>
		/// <param name="owner"></param>
		/// <param name="tableName"></param>
		/// <returns></returns>
		public static TableForeignConstraintOptionsTrl GetForeignConstraintOptionsTrl(IConnection connection,
			string database, string owner, string tableName)
		{
			// The options trl is addressed as a child path under the table's trl location.
			string constraintTrlLocation = TableTrl.GetTableTrlLocation(connection,  database, owner, tableName) + @"/TABLE-CONSTRAINT-FK-OPTIONS";
			TableForeignConstraintOptionsTrl constraintTrl = new TableForeignConstraintOptionsTrl(constraintTrlLocation, connection);
			return constraintTrl;
		}
		#endregion
	}
}
