/*
 * Shows, as a grid, which databases a login can use and the database roles it holds in each, with
 * one row per database and all its roles joined into one cell. The constructor binds the shared
 * query that Init builds and passes the login name, read from the location, as @LoginName. Init
 * must therefore run before any instance is made, or the instance gets a null Sql. CreateAdapter
 * wraps each query run so advanced error handling is turned on for the adapter's connection and
 * off again afterwards. When the query finishes, QueryDone_EventHandler renames captions and folds
 * the rows, and GetRoles then reads the folded table.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Data;

using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.FastData;
using System.Globalization;

namespace Quest.Toad.SqlServer.Trl.Logins
{
    /// <summary>
    /// TRL for Login
    /// </summary>
    internal sealed class LoginDBRolesTrl : ShowTrl
    {
        /// <summary>
        /// Shared by all instances and set only by Init, with one query text registered for server
        /// version 8.0 and another for 9.0.
        /// </summary>
        private static Sql loginDBRolesSql;

        protected override ToadDataAdapter CreateAdapter(IDbConnection connection, Quest.Toad.Filter.FilterInfo filterInfo, bool countOnly)
        {
            ToadDataAdapter result = base.CreateAdapter(connection, filterInfo, countOnly);

            // Both handlers are attached to every adapter this node creates, including count-only
            // ones.
            result.BeforeExecutionSetup += new EventHandler(adapter_BeforeExecutionSetup);
            result.AfterExecutionSetup += new EventHandler(adapter_AfterExecutionSetup);

            return result;
        }

        /// <summary>
        /// Undoes what adapter_BeforeExecutionSetup enabled, on the same connection of the
        /// adapter's select command.
        /// </summary>
        void adapter_AfterExecutionSetup(object sender, EventArgs e)
        {
            ToadDataAdapter adapter = (ToadDataAdapter)sender;

            adapter.Connection.DisableAdvancedErrorHandling(adapter.DbDataAdapter.SelectCommand.Connection);
        }

        void adapter_BeforeExecutionSetup(object sender, EventArgs e)
        {
            ToadDataAdapter adapter = (ToadDataAdapter)sender;

            adapter.Connection.EnableAdvancedErrorHandling(adapter.DbDataAdapter.SelectCommand.Connection);
        }

        /// <summary>
        /// CreateControl is passed to the base as the factory for this node's grid control.
        /// </summary>
        public LoginDBRolesTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl)
        {
			HelpFile = "TS20.chm";
            HelpTopic = @"Logins\Define_Login_Properties.htm";

            Name = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("DB Roles");
            
            Sql = loginDBRolesSql;
            // Parser.Schema holds the login name, because GetTrl and GetTrlLocation put it there.
            Parameters = new object[] { new System.Data.SqlClient.SqlParameter("@LoginName", Parser.Schema) };

            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        /// <summary>
        /// Builds the same location string as GetTrlLocation, the login's location plus
        /// "/DATABASEROLES", so the two must be changed together.
        /// </summary>
        public static LoginDBRolesTrl GetTrl(IConnection iconnection, string loginName)
        {
            TrlParser result = new TrlParser(iconnection.TypeTrl);
            result.Type = "LOGIN";
            result.Schema = loginName;

            return new LoginDBRolesTrl(result.Trl+"/DATABASEROLES", iconnection);
        }

        public static string GetTrlLocation(IConnection iconnection, string loginName)
        {
            TrlParser location = new TrlParser(iconnection.TypeTrl);
            location.Type = "LOGIN";
            location.Schema = loginName;

            return location.Trl + "/DATABASEROLES";
        }
        
        #region Event handling
        
        /// <summary>
        /// Folds one row per database and role into one row per database. Rows (A, public), (A,
        /// db_owner) and (B, public) become A with "public, db_owner" and B with "public" when the
        /// list separator is a comma. The string casts assume that neither column holds a database
        /// null.
        /// </summary>
        private void QueryDone_EventHandler(object sender, EventArgs e)
        {                        
            FastTable dataTable = FastTable;
            if (dataTable != null && dataTable.Columns.Count > 0)
            {
                // Loading stays suspended until EndLoadData below, which runs even when there are
                // no rows to fold.
                dataTable.BeginLoadData();

                FastUtil.RenameCaption(dataTable, "DBName", Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Database"));
                FastUtil.RenameCaption(dataTable, "RoleName", Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("DB Roles"));

                if (dataTable.Rows.Count > 0)
                {
                    Dictionary<string, List<string>> dicDbNamesDbRoles = new Dictionary<string,List<string>>();

                    foreach (FastRow row in dataTable.Rows)
                    {
                        string dbName = (string) row["DBName"];
                        string roleName = (string)row["RoleName"];

                        if (dicDbNamesDbRoles.ContainsKey(dbName) == false)
                        {
                            dicDbNamesDbRoles.Add(dbName, new List<string>());
                        }

                        dicDbNamesDbRoles[dbName].Add(roleName);
                    }

                    if (dicDbNamesDbRoles.Count > 0)
                    {
                        // The original rows are removed only after every one has been read into
                        // the dictionary, and the table is then rebuilt from it.
                        dataTable.Rows.Clear();

                        // The culture's list separator plus a space, for example ", " under en-US.
                        string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator + " ";

                        foreach (KeyValuePair<string, List<string>> item in dicDbNamesDbRoles)
	                    {
                            FastRow row = dataTable.AddRowEmpty();
                            row["DBName"] = item.Key;
                            row["RoleName"] = string.Join(separator, item.Value.ToArray());
	                    }
                    }
                }

                dataTable.EndLoadData();
            }
        }

        #endregion

        /// <summary>
        /// Maps each database name to its joined roles. It relies on the fold in
        /// QueryDone_EventHandler having run, because Dictionary.Add throws on a repeated DBName.
        /// </summary>
        public Dictionary<string, string> GetRoles()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            foreach (FastRow row in FastTable.Rows)
            {
                //DBName - Database
                //RoleName  - DB Roles
                result.Add((string)row["DBName"], (string)row["RoleName"]);
            }

            return result;
        }


        /// <summary>
        /// Lets BaseGridViewControl.CheckControl reuse or replace the previous control, then points
        /// the control at this node.
        /// </summary>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BaseGridViewControl control = BaseGridViewControl.CheckControl(trl, oldControl, null);

            control.Trl = trl;

            return control;
        }

        /// <summary>
        /// Registers the SQL 2000 query text for version 8.0 and adds the SQL 2005 text for 9.0
        /// under the same Sql object.
        /// </summary>
        public static void Init()
        {
            loginDBRolesSql = new Sql(typeof(LoginDBRolesTrl), "LoginDBRoles",
                                "List Login DB Roles",
                                Quest.Toad.SqlServer.Query.Logins.LoginDBRoles2K, 
                                                        "SqlServer", "8.0");

            loginDBRolesSql.Add(Quest.Toad.SqlServer.Query.Logins.LoginDBRoles2005, "SqlServer", "9.0");
        }
    }
}
