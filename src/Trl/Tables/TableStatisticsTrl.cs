using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.Norlera;
using Quest.Toad.Db;
using Quest.Toad.Editor;
using Quest.Toad.Filter;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    /// <summary>
    /// This class provides a Sql Server table statistics trl
    /// </summary>
    public sealed class TableStatisticsTrl: ShowListTrl
    {
        /// <summary>
        /// The query is run per table, using database, owner (Extra[1]) and table name taken from
        /// the trl.
        /// </summary>
        public TableStatisticsTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(TableStatisticsTrl.CreateControl), new CreateTrlCallback(TableStatisticsTrl.CreateChildTrl))
        {
            HelpFile = "TS20.chm";
            HelpTopic = @"Tables\Tables.htm";
            Name = Strings.GetLocalizedName("Statistics");
            Sql = tableStatisticsSql;
            Parameters = new object[]{
                                         new SqlParameter("@DatabaseName", Parser.Schema),
                                         new SqlParameter("@TableOwner", Parser.Extra[1]),
                                         new SqlParameter("@TableName", Parser.DatabaseObject)
                                     };
            QueryDone += new EventHandler(TableStatisticsTrl_QueryDone);
        }
        /// <summary>
        /// QueryDone handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">argument</param>
        private void TableStatisticsTrl_QueryDone(object sender, EventArgs e)
        {
            // Captions are renamed only after a result has columns; an empty or failed query is
            // left alone.
            FastTable table = FastTable;
            if (table != null && table.Columns.Count > 0)
            {
                table.BeginLoadData();
                FastUtil.RenameCaption(table, "Name", Global.GetString(typeof(TableStatisticsTrl), "Name"));
                FastUtil.RenameCaption(table, "IsAutoCreated", Global.GetString(typeof(TableStatisticsTrl), "Auto Created"));
                FastUtil.RenameCaption(table, "IsFromIndexCreation", Global.GetString(typeof(TableStatisticsTrl), "From Index Creation"));
                // LastUpdated exists from version 9 and the filter columns from 10, matching the
                // query used for each version.
                if (Connection.Version.Major >= 9)
                {
                    FastUtil.RenameCaption(table, "LastUpdated", Global.GetString(typeof(TableStatisticsTrl), "Last Updated"));
                    if (Connection.Version.Major >= 10)
                    {
                        FastUtil.RenameCaption(table, "IsFiltered", Global.GetString(typeof(TableStatisticsTrl), "Has a Filter"));
                        FastUtil.RenameCaption(table, "Filter", Global.GetString(typeof(TableStatisticsTrl), "Statistics Filter"));
                    }
                }
                table.EndLoadData();
            }
        }

        /// <summary>
        /// Returns a trl for a table statistics child record
        /// </summary>
        /// <param name="parent">the parent trl</param>
        /// <param name="row">The fast row</param>
        /// <returns>The trl for the selected statistic'</returns>
        private static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            TrlParser parser = new TrlParser(parent);
            // The row's Name column becomes the statistic name in the child location.
            string location = GetTableStatisticsChildTrlLocation(parent.Connection, parser.Schema, parser.Extra[1], 
                parser.DatabaseObject, (string)row["Name"]);
            TableStatisticsChildTrl childTrl = new TableStatisticsChildTrl(location, parent.Connection);
            if (childTrl.Connection.Version.Major >= 10)
            {
                childTrl.IsFiltered = (bool)row["IsFiltered"];
                childTrl.Filter = (string)row["Filter"];
            }
            return childTrl;
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            Control newControl = Quest.Toad.Norlera.BaseStatisticsViewControl.CheckControl(trl, oldControl, new CreateTrlCallback(TableStatisticsTrl.CreateChildTrl));
            ((NorleraUserControl)newControl).Trl = trl;
            return newControl;
        }

        #region Init

        internal static Sql tableStatisticsSql;
        
        public static void Init()
        {
            tableStatisticsSql = new Sql(typeof(TableStatisticsTrl), "TableStatistics", "Table Statistics", Query.Tables.TableStatistics2K, "SqlServer", "8.0");
            tableStatisticsSql.Add(Query.Tables.TableStatistics2005, "SqlServer", "9.0");
            tableStatisticsSql.Add(Query.Tables.TableStatistics2008, "SqlServer", "10.0");
        }

        #endregion

        #region Trl helper methods

        /// <summary>
        /// Get the direct table statistics trl location
        /// </summary>
        /// <param name="conn">The trl connection</param>
        /// <param name="databaseName">The database name the table belongs to</param>
        /// <param name="ownerName">The owner of the table</param>
        /// <param name="tableName">The name of the table</param>
        /// <param name="statisticName">The name of the statistic</param>
        /// <returns>the trl</returns>
        public static string GetTableStatisticsChildTrlLocation(IConnection conn, string databaseName, string ownerName, string tableName, string statisticName)
        {
            TrlParser parser = new TrlParser(conn.TypeTrl);
            parser.Type = "TABLE-STATISTICS";
            parser.Schema = databaseName;
            parser.DatabaseObject = statisticName;
            // The owner is given twice, at positions 1 and 2, with the table name at 3, matching
            // how the index view reads Extra[1] and Extra[3].
            parser.Extra = new string[] { string.Empty, ownerName, ownerName, tableName };
            return parser.Trl;
        }
        /// <summary>
        /// Return a table statistics trl with no object name
        /// </summary>
        /// <param name="conn">The trl connection</param>
        /// <param name="databaseName">The database name the table belongs to</param>
        /// <param name="ownerName">The owner of the table</param>
        /// <param name="tableName">The name of the table</param>
        /// <returns>the trl</returns>
        public static string GetTrlLocation(IConnection conn, string databaseName, string ownerName, string tableName)
        {
            // The list location is the table's own location with "/STATISTICS" appended.
            return TableTrl.GetTableTrlLocation(conn, databaseName, ownerName, tableName) + @"/STATISTICS";
        }
        #endregion
    }
}
