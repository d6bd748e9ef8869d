/*
 * Shows the credentials mapped to one login in a grid. The login name comes from the schema part
 * of the location and is passed as @LoginName to a query registered only for version 10.0. When
 * the query finishes, the column captions are replaced with localized text. Init must run first,
 * because the constructor copies the static Sql.
 */
namespace Quest.Toad.SqlServer.Trl.Logins {
    using System;
    using System.Data.SqlClient;
    using System.Windows.Forms;
    using Quest.FastData;
    using Quest.Toad.Db;
    using Quest.Toad.Norlera;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;

    /// <summary>
    /// Lists the credentials mapped to a login.
    /// </summary>
    sealed internal class CredentialsMappedToLoginTrl : ShowTrl {
        private static Sql mappedCredentialsSql;

        public CredentialsMappedToLoginTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl)
        {
            this.HelpFile = "TS20.chm";
            this.HelpTopic = @"Logins\Define_Login_Properties.htm";

            this.Name = Strings.GetLocalizedName("Mapped Credentials");

            Sql = mappedCredentialsSql;
            Parameters = new object[] { new SqlParameter("@LoginName", Parser.Schema) };
            // Subscribing in the constructor means captions are renamed after each completed
            // query.
            QueryDone += QueryDone_EventHandler;
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            // A missing table or one with no columns is left untouched, so captions are only
            // renamed when a result shape exists.
            if (table != null && table.Columns.Count > 0)
            {
                // The renames sit between BeginLoadData and EndLoadData, so the table is updated
                // as one batch.
                table.BeginLoadData();
                FastUtil.RenameCaption(table, "CredentialName", Global.GetString(typeof(CredentialsMappedToLoginTrl), "Credential"));
                FastUtil.RenameCaption(table, "ProviderName", Global.GetString(typeof(CredentialsMappedToLoginTrl), "Provider"));
                table.EndLoadData();
            }
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // CheckControl may hand back the old grid for reuse. Either way, the control is bound
            // to this trl before it is returned.
            BaseGridViewControl retVal = BaseGridViewControl.CheckControl(trl, oldControl, null);
            retVal.Trl = trl;
            return retVal;
        }

        #region Init
        public static void Init() {
            mappedCredentialsSql = new Sql(typeof(CredentialsMappedToLoginTrl), "CredentialsMappedToLogin",
                "List Credentials Mapped To Login",
                Query.Logins.CredentialsMappedToLogin2008, "SqlServer", "10.0");
        }
        #endregion
    }
}
