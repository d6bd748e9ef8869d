/*
 * Loads the primary key and unique constraint options of one table and exposes them both as a
 * display table and through lookups by constraint name. Init adds three query texts: "SqlServer"
 * 8.0 and 9.0, and "SqlAzure" 10.25. The constructor binds database, owner, table and an optional
 * constraint name from the parsed locator. It also subscribes a handler that runs once the query
 * finishes, hiding raw columns, relabelling captions and adding a derived Clustered column. Each
 * lookup method finds the row whose ConstraintName matches and falls back to a default when none
 * does.
 */
using System;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

using Quest.Toad.Util;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    /// <summary>
    /// Provides support for TRLs for Tables.
    /// </summary>
    public sealed class PKUniqConstraintOptionsTrl : SqlTrlWithListener
    {
        public static void Init()
        {
            sqlStatement.Add(Query.Tables.PKUniqConstraintOptions2K, "SqlServer", "8.0");
            sqlStatement.Add(Query.Tables.PKUniqConstraintOptions2005, "SqlServer", "9.0");
            sqlStatement.Add(Query.Tables.AzurePKUniqConstraintOptions1_0, "SqlAzure", "10.25");
        }

        /// <summary>
        /// Shared by all instances, and Init adds the version-specific texts to it.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(PKUniqConstraintOptionsTrl), "PKUniqConstraintOptions", "Get PK and unique constraint options");
        /// <summary>
        /// Provides support for TRLs for Tables.
        /// </summary>
        public PKUniqConstraintOptionsTrl(string uri, IConnection conn) : base(uri, conn)
        {

            Sql = sqlStatement;

            // Bind parameters
            var DatabaseNameParameter = new SqlParameter("@DatabaseName", Parser.Schema);
            // Reads Extra index 1 as the table owner, so the locator must carry at least two Extra
            // segments.
            var ownerParameter = new SqlParameter("@table_owner", Parser.Extra[1]);
            var tableNameParameter = new SqlParameter("@table_name", Parser.DatabaseObject);
            // The constraint name is the fourth Extra segment. When it is absent or empty,
            // @ConstraintName is sent as DBNull.
            if (Parser.Extra.Length == 4 && !String.IsNullOrEmpty(Parser.Extra[3]))
            {
                Parameters = new object[] { DatabaseNameParameter, ownerParameter, tableNameParameter, new SqlParameter("@ConstraintName", Parser.Extra[3]) };
            }
            else
            {
                Parameters = new object[] { DatabaseNameParameter, ownerParameter, tableNameParameter, new SqlParameter("@ConstraintName", System.DBNull.Value) };
            }
            // The handler is attached here, so the table is reshaped each time the query
            // completes.
            QueryDone += QueryDoneHandler;
        }

        private void QueryDoneHandler(object sender, EventArgs e)
        {
            // Begin data manipulation section
            var table = FastTable;
            // All column changes in this handler happen between BeginLoadData and the EndLoadData
            // call at its end.
            table.BeginLoadData();

            //Hide ContraintName field
            FastUtil.HideColumn(table, "ConstraintName");

            // Hide is_descending_key column
            FastUtil.HideColumn(table, "is_descending_key");

            // FILEGROUP gets a localized caption even though it is hidden on the next line.
            FastUtil.RenameCaption(table, "FILEGROUP", Global.GetString(typeof(PKUniqConstraintOptionsTrl), "Filegroup"));
            FastUtil.HideColumn(table, "FILEGROUP");

            //Rename and hide clustered
            FastUtil.HideColumn(table, "TYPE");
            // Finds the position of the hidden TYPE column. The pre-increment places the new
            // Clustered column directly after it, so TYPE at index 4 puts Clustered at 5.
            var indexOf = table.Columns.IndexOf("TYPE");

            table.Columns.Insert(++indexOf, new FastColumn("Clustered", typeof(string)));
            FastUtil.RenameCaption(table, "Clustered", Global.GetString(typeof(PKUniqConstraintOptionsTrl), "Clustered"));

            FastUtil.RenameCaption(table, "PAD_INDEX", Global.GetString(typeof(PKUniqConstraintOptionsTrl), "Pad index"));
            FastUtil.RenameCaption(table, "FILL_FACTOR", Global.GetString(typeof(PKUniqConstraintOptionsTrl), "Fill factor"));
            FastUtil.RenameCaption(table, "IGNORE_DUP_KEY", Global.GetString(typeof(PKUniqConstraintOptionsTrl), "Ignore duplicate values"));
            FastUtil.RenameCaption(table, "STATISTICS_NORECOMPUTE", Global.GetString(typeof(PKUniqConstraintOptionsTrl), "Do not recompute statistics automatically"));
            FastUtil.RenameCaption(table, "ALLOW_ROW_LOCKS", Global.GetString(typeof(PKUniqConstraintOptionsTrl), "Allow row locks"));
            FastUtil.RenameCaption(table, "ALLOW_PAGE_LOCKS", Global.GetString(typeof(PKUniqConstraintOptionsTrl), "Allow page locks"));

            // Only the first row gets a Clustered value, and only when a fourth Extra segment
            // exists. The value comes from Clustered, so a name that matches no row gives false.
            if (Parser.Extra.Length == 4 && table.Rows.Count > 0)
            {
                var row = table.Rows[0];
                row["Clustered"] = Clustered(Parser.Extra[3]);
            }

            table.EndLoadData();
        }


        /// <summary>
        /// Get PK and unique constraint options trl locator by specify table trl locator and constraint name.
        /// </summary>
        /// <param name="connection">Connection</param>
        /// <param name="database">Database name</param>
        /// <param name="owner">Owner name</param>
        /// <param name="tableName">Table name</param>
        /// <param name="constraintName">Constainer name.</param>
        /// <returns>PK and unique constraint options trl locator</returns>
        public static string GetTablePKUniqConstraintOptionsTrlLocator(IConnection connection, string database, string owner, string tableName, string constraintName)
        {
            // Appends the options segment and the constraint name to the table locator, for
            // example "<table locator>/TABLE-CONSTRAINT-PK-OPTIONS/PK_Orders".
            return TableTrl.GetTableTrlLocation(connection, database, owner, tableName) + "/TABLE-CONSTRAINT-PK-OPTIONS/" + constraintName;
        }

        /// <summary>
        /// Provides support for getting the filegroup for an index
        /// </summary>
        /// <returns>The filegroup</returns>
        public string Filegroup(string constraintName)
        {
            // This default is returned when no row matches the constraint name.
            var value = "PRIMARY";

            var recordByConstraintName = DoeUtils.FindRecord(FastTable, "ConstraintName", constraintName);
            if (recordByConstraintName != null)
            {
                // A matching row replaces the default with its FILEGROUP text, and String.Empty is
                // the fallback passed to ReadField for that read.
                value = DoeUtils.ReadField(recordByConstraintName, "FILEGROUP", String.Empty).ToString();
            }
            return value;
        }

        /// <summary>
        /// provides support for getting whether the index is clustered
        /// </summary>
        /// <returns>True if the index is clustered</returns>
        public bool Clustered(string constraintName)
        {
            var recordByConstraintName = DoeUtils.FindRecord(FastTable, "ConstraintName", constraintName);
            // True only when a row matches and TYPE reads as 1. A missing row or any other value
            // gives false, and the flag lookups below follow the same pattern with their own
            // columns.
            return recordByConstraintName != null && DoeUtils.ReadBoolOrIntField(recordByConstraintName, "TYPE", 0) == 1;
        }

        public bool PadIndex(string constraintName)
        {
            var recordByConstraintName = DoeUtils.FindRecord(FastTable, "ConstraintName", constraintName);
            return recordByConstraintName != null && DoeUtils.ReadBoolOrIntField(recordByConstraintName, "PAD_INDEX", 0) == 1;
        }

        public int Fillfactor(string constraintName)
        {
            var fillFactor = 0;
            var recordByConstraintName = DoeUtils.FindRecord(FastTable, "ConstraintName", constraintName);
            if (recordByConstraintName != null)
            {
                fillFactor = DoeUtils.ReadIntField(recordByConstraintName, "FILL_FACTOR");
            }
            // A stored 0 and a missing row both become 100, so an unknown constraint reports a
            // fill factor of 100.
            if (fillFactor == 0)
            {
                fillFactor = 100;
            }
            return fillFactor;
        }

        public bool IgnoreDupKey(string constraintName)
        {
            var recordByConstraintName = DoeUtils.FindRecord(FastTable, "ConstraintName", constraintName);
            return recordByConstraintName != null && DoeUtils.ReadBoolOrIntField(recordByConstraintName, "IGNORE_DUP_KEY", 0) == 1;
        }

        public bool StatisticsNorecompute(string constraintName)
        {
            var recordByConstraintName = DoeUtils.FindRecord(FastTable, "ConstraintName", constraintName);
            // STATISTICS_NORECOMPUTE counts as set only when it reads exactly 1, and the default
            // of 0 passed here gives false.
            return recordByConstraintName != null && DoeUtils.ReadBoolOrIntField(recordByConstraintName, "STATISTICS_NORECOMPUTE", 0) == 1;
        }

        public bool AllowRowLocks(string constraintName)
        {
            var recordByConstraintName = DoeUtils.FindRecord(FastTable, "ConstraintName", constraintName);
            return recordByConstraintName != null && DoeUtils.ReadBoolOrIntField(recordByConstraintName, "ALLOW_ROW_LOCKS", 0) == 1;
        }

        public bool AllowPageLocks(string constraintName)
        {
            var recordByConstraintName = DoeUtils.FindRecord(FastTable, "ConstraintName", constraintName);
            return recordByConstraintName != null && DoeUtils.ReadBoolOrIntField(recordByConstraintName, "ALLOW_PAGE_LOCKS", 0) == 1;
        }
    }
}
