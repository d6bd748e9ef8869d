/*
 * Lists the schemas owned by one database user. Init registers the query for SqlServer 9.0 and
 * SqlAzure 10.25 in a static Sql shared by all instances. The constructor picks up that Sql and
 * binds the database and user names from the parsed location. After the query runs, the handler
 * localizes the Name caption. UserSchemasOwned returns the names as plain strings, and
 * CreateControl supplies the grid.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Query;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.Users
{
    internal sealed class UserSchemasOwnedTrl : SSShowTrl
    {
        private static Sql userSchemasOwnedSql;

        public UserSchemasOwnedTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl))
        {
            HelpFile = "TS20.chm";
            HelpTopic = "Users\\Define_User_Properties.htm";

            Name = Strings.GetLocalizedName("Schemas Owned");

            // set the SQL statement and parameters
            Sql = userSchemasOwnedSql;

            Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema), 
										new SqlParameter("@UserName", Parser.DatabaseObject) 
									  };

            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            // At least one row is required, so an empty result keeps its raw caption.
            if (table != null && table.Columns.Count > 0 && table.Rows.Count > 0)
            {
                FastUtil.RenameCaption(table, "Name", Global.GetString(typeof(UserSchemasOwnedTrl), "Name"));
            }
        }

        public List<string> UserSchemasOwned
        {
            get
            {
                // A new list is built on each read, in row order, with each Name cell cast to
                // string.
                List<string> list = new List<string>();
                foreach (FastRow row in FastTable.Rows)
                {
                    list.Add((string)row["Name"]);
                }
                return list;
            }
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // The grid from CheckControl is bound to this node before it is returned.
            BaseGridViewControl EEshowGridView = BaseGridViewControl.CheckControl(trl, oldControl, null);
            EEshowGridView.Trl = trl;
            return EEshowGridView;
        }

        public static void Init()
        {
            UserSchemasOwnedTrl.userSchemasOwnedSql = new Sql(typeof(UserSchemasOwnedTrl),
                        "UserSchemasOwned", "List Schemas Owned By This User", Query.Users.UserSchemasOwned2005,
                        "SqlServer", "9.0");
            UserSchemasOwnedTrl.userSchemasOwnedSql.Add(Query.Users.AzureUserSchemasOwned1_0, "SqlAzure", "10.25");
        }

    }

}
