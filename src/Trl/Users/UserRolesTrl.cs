/*
 * Lists the database roles a user belongs to and shows them in a grid view. The location's schema
 * part is the database and its object part is the user name; these are bound as @DatabaseName and
 * @UserName to a query that Init registers for each server version. After each query the RoleName
 * column caption is localized, and RoleNames reads that column back from the loaded rows.
 */
namespace Quest.Toad.SqlServer.Trl.Users
{
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Windows.Forms;

    using Quest.FastData;
    using Quest.Toad.Db;
    using Quest.Toad.Norlera;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;

    /// <summary>
    /// Roles information for a given user
    /// </summary>
    public sealed class UserRolesTrl : SSShowTrl
    {
        /// <summary>
        /// Static and assigned only in Init, so an instance constructed before Init runs gets a
        /// null Sql.
        /// </summary>
        private static Sql userRolesSql;
        public UserRolesTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl)
        {
            HelpFile = "TS20.chm";
            HelpTopic = @"Users\Define_User_Properties.htm";
            this.Name = Common.Strings.GetLocalizedName("Roles");
            Sql = userRolesSql;
            this.Parameters = new object[]
            {
                new SqlParameter("@DatabaseName",   this.Parser.Schema),
                new SqlParameter("@UserName",   this.Parser.DatabaseObject),
            };

            QueryDone += QueryDone_EventHandler;
        }

        private void QueryDone_EventHandler(object sender, System.EventArgs e)
        {
            var wTable = this.FastTable;
            // Renaming is skipped when the result has no rows, so an empty grid keeps the raw
            // column caption.
            if (wTable != null && wTable.Columns.Count > 0 && wTable.Rows.Count > 0)
            {
                FastUtil.RenameCaption(wTable, "RoleName", Global.GetString(typeof(UserRolesTrl), "Database Role"));
            }
        }
        public List<string> RoleNames
        {
            get
            {
                var result = new List<string>();
                foreach (FastRow wRow in FastTable.Rows)
                {
                    // Reads every loaded row in table order and casts its RoleName value to
                    // string.
                    result.Add((string)wRow["RoleName"]);
                }
                return result;
            }
        }
        #region CreateControl
        /// <summary>
        /// Create FastControl object for XperViewControl.
        /// </summary>
        /// <param name="trl">The instance of Trl.</param>
        /// <param name="oldControl">The control is going to be reuselse for showing Trl.If it is null then create new control.</param>
        /// <returns>Control</returns>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // CheckControl reuses or creates the grid control, which is then pointed at this TRL.
            BaseGridViewControl wCtrl = BaseGridViewControl.CheckControl(trl, oldControl, null);
            wCtrl.Trl = trl;
            return wCtrl;
        }

        #endregion

        public static void Init()
        {
            userRolesSql = new Sql(typeof(UserRolesTrl), "User Roles", "List User Roles", Quest.Toad.SqlServer.Query.Users.UserRoles2K, "SqlServer", "8.0");
            userRolesSql.Add(Quest.Toad.SqlServer.Query.Users.UserRoles2005, "SqlServer", "9.0");
            userRolesSql.Add(Quest.Toad.SqlServer.Query.Users.AzureUserRoles1_0, "SqlAzure", "10.25");
        }

        public static UserRolesTrl GetUserRolesTrl(IConnection conn, string databaseName, string userName)
        {
            TrlParser wParser = new TrlParser(conn.SchemaTrl);
            wParser.Schema = databaseName;
            wParser.DatabaseObject = userName;
            // The location is the user's TRL, built from the connection's schema TRL, with /ROLES
            // appended.
            return new UserRolesTrl(wParser.ToString() + @"/" + "ROLES", conn);
        }
    }
}
