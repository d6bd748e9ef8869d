/*
 * Asks the server whether a backup add-on is installed and which version it has. CreateAdapter
 * attaches two handlers that switch advanced error handling on before execution and off again
 * after it. Installed and ProductVersion both read the table through the shared install check.
 * ProductVersion then searches the first column for one of three row labels and parses the second
 * column of the matching row as a Version.
 */
using System;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase
{
    public class RestoreDatabaseLiteSpeedInfoTrl : SqlTrl
    {
        private static Sql sqlStatement = new Sql(typeof(RestoreDatabaseLiteSpeedInfoTrl), "RestoreDatabaseLiteSpeedInfoTrl",
                                                   "Load info about installed LiteSpeed");

        public RestoreDatabaseLiteSpeedInfoTrl(String uri, IConnection conn)
            : base(uri, conn)
        {
            Sql = sqlStatement;
        }

        /// <summary>
        /// True only when the shared install check passes on the current table.
        /// </summary>
        public bool Installed
        {
            get
            {
                var fastTable = FastTable;
                return IsLiteSpeedInstalled(fastTable);
            }
        }

        public Version ProductVersion
        {
            get
            {
                var fastTable = FastTable;
                if (IsLiteSpeedInstalled(fastTable))
                {
                    // Three labels are tried in order: xpsls.dll, then Product Version, then
                    // xpSLS.dll. The first row found is used.
                    var ftr = DoeUtils.FindRecord(fastTable, 0, "xpsls.dll");
                    if (ftr == null)
                        ftr = DoeUtils.FindRecord(fastTable, 0, "Product Version");
                    if (ftr == null)
                        ftr = DoeUtils.FindRecord(fastTable, 0, "xpSLS.dll");

                    if (ftr != null)
                        return new Version(DoeUtils.ReadSqlStringField(ftr, 1));

                }
                // Null when the add-on is not installed or none of the three labels is found.
                return null;
            }
        }

        protected override object EncapsulateData(object data)
        {
            return new Quest.Toad.Cache.DBObjectLiveCache(this, data);
        }

        public static RestoreDatabaseLiteSpeedInfoTrl GetRestoreDatabaseLiteSpeedInfoTrl(IConnection connection)
        {
            var parser = TrlHelper.GetParser(connection);
            parser.Type = "DATABASE";
            return new RestoreDatabaseLiteSpeedInfoTrl(parser.Trl + "/" + "RESTOREDATABASELSORXPRESTOREINSTALLINFO", connection);
        }

        protected override ToadDataAdapter CreateAdapter(System.Data.IDbConnection connection, Quest.Toad.Filter.FilterInfo filterInfo, bool countOnly)
        {
            var adapter = base.CreateAdapter(connection, filterInfo, countOnly);
            // The handlers are attached to each new adapter, so every execution is bracketed by
            // enabling and disabling advanced error handling.
            adapter.BeforeExecutionSetup += adapter_BeforeExecutionSetup;
            adapter.AfterExecutionSetup += adapter_AfterExecutionSetup;
            return adapter;
        }

        void adapter_AfterExecutionSetup(object sender, EventArgs e)
        {
            var adapter = (ToadDataAdapter)sender;
            // Undoes what the before handler turned on, on the select command's connection.
            adapter.Connection.DisableAdvancedErrorHandling(adapter.DbDataAdapter.SelectCommand.Connection);
        }

        void adapter_BeforeExecutionSetup(object sender, EventArgs e)
        {
            var adapter = (ToadDataAdapter)sender;
            adapter.Connection.EnableAdvancedErrorHandling(adapter.DbDataAdapter.SelectCommand.Connection);
        }

        public static void Init()
        {
            sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseLiteSpeedInfo, "SqlServer", "8.0");
        }

        private static bool IsLiteSpeedInstalled(FastTable fastTable)
        {
            bool installed = false;
            // No rows means not installed. With rows, an LSInstall column decides through its
            // first row, cast to bool. Without that column, having any row counts as installed.
            if (fastTable.Rows.Count > 0)
                installed = fastTable.Columns.Contains("LSInstall") ? (bool)fastTable.Rows[0]["LSInstall"] : true;
            return installed;
        }
    }
}
