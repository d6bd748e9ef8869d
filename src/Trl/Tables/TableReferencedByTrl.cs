/*
 * Lists the foreign keys in other tables that reference one table. Each row shows the referencing
 * table as a bracket-quoted schema and name, the key name and the referencing column. Init
 * registers queries for versions 8.0 and 9.0 and an Azure variant, and the constructor binds
 * database, owner and table name from its parsed location. The QueryDone handler hides the raw key
 * and table columns, inserts the combined name column after FKTableName and fills it for each row.
 * GetFKTablesTrl reads the same result rows to build a distinct list of the referencing tables'
 * locations.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    public sealed class TableReferencedByTrl : SSShowTrl
    {
        #region === Static ===

        private static Sql tableReferencedBySql;

        public static void Init()
        {
            tableReferencedBySql = new Sql(typeof(TableReferencedByTrl), "ListTableReferences", "List Foreign Keys Referencing This Table", Query.Tables.TableReferencedBy2K, "SqlServer", "8.0");
            tableReferencedBySql.Add(Query.Tables.TableReferencedBy2005, "SqlServer", "9.0");
            tableReferencedBySql.Add(Query.Tables.AzureTableReferencedBy1_0, "SqlAzure", "10.25");
        }

        #endregion

        #region === Constructors and Page Methods ===

        public TableReferencedByTrl(string trl, IConnection conn) : base(trl, conn, CreateControl)
        {
            HelpFile = "TS20.chm";
            HelpTopic = @"Tables\Tables.htm";
            Name = Strings.GetLocalizedName("Referenced By");
            Sql = tableReferencedBySql;
            Parameters = new SqlParameter[]
            {
                new SqlParameter("@DatabaseName", Parser.Schema),
                new SqlParameter("@Owner", Parser.Extra[1]),
                new SqlParameter("@Name", Parser.DatabaseObject)
            };
            QueryDone += QueryDone_EventHandler;
        }
        #endregion === Constructors and Page Methods ===

        #region === Event Handlers ===

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            // An empty result with no columns leaves the table untouched.
            if (table != null && table.Columns.Count > 0)
            {
                table.BeginLoadData();
                FastUtil.HideColumn(table, "PKName");
                FastUtil.HideColumn(table, "FKTableQualifier");
                FastUtil.HideColumn(table, "FKTableSchema");
                FastUtil.HideColumn(table, "FKTableName");
                int index = table.Columns.IndexOf("FKTableName");
                // ReferencingTable goes straight after the hidden FKTableName, and hiding keeps
                // the columns in place so IndexOf still finds them.
                table.Columns.Insert(++index, new FastColumn("ReferencingTable", typeof(string)));
                FastUtil.RenameCaption(table, "ReferencingTable", Global.GetString(typeof(TableReferencedByTrl), "Referencing Table"));
                FastUtil.RenameCaption(table, "FKName", Global.GetString(typeof(TableReferencedByTrl), "Referencing Key"));
                FastUtil.RenameCaption(table, "FKTableColumnName", Global.GetString(typeof(TableReferencedByTrl), "Referencing Column"));

                FastUtil.HideColumn(table, "KeySequence");

                FastUtil.HideColumn(table, "PKTableQualifier");
                FastUtil.HideColumn(table, "PKTableSchema");
                FastUtil.HideColumn(table, "PKTableName");
                FastUtil.HideColumn(table, "PKTableColumnName");

                table.EndLoadData();
                // FKTableSchema and FKTableName stay in the table though hidden, so each row can
                // still read them here.
                foreach (FastRow row in table.Rows)
                {
                    // Any ] inside a name is doubled before the name is wrapped in brackets, so
                    // schema dbo and table a]b become [dbo].[a]]b].
                    row["ReferencingTable"] = string.Format("[{0}].[{1}]",
                                                            ((string)row["FKTableSchema"]).Replace("]", "]]"),
                                                            ((string)row["FKTableName"]).Replace("]", "]]"));
                }
            }
        }
        #endregion === Event Handlers ===

        #region === statics ===

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BaseGridViewControl ctx = BaseGridViewControl.CheckControl(trl, oldControl, null);
            ctx.Trl = trl;
            return ctx;
        }

        /// <summary>
        /// Returns the locations of the tables whose foreign keys reference this table.
        /// </summary>
        public List<string> GetFKTablesTrl()
        {
            List<string> strlList = new List<string>();
            // An empty list is returned when nothing has been loaded yet or when no key references
            // the table.
            if (this.FastTable != null && this.FastTable.Rows.Count > 0)
            {
                foreach (FastRow row in this.FastTable.Rows)
                {
                    string schema = (string)row["FKTableSchema"];
                    string table = (string)row["FKTableName"];
                    // Each location is built against this object's database, using the referencing
                    // table's own schema and name.
                    string trlStr = TableTrl.GetTableTrlLocation(Connection, Parser.Schema, schema, table);
                    // A table with several referencing keys, or with multi-column keys, gives
                    // several rows, but its location is added once and first-seen order is kept.
                    if (!strlList.Contains(trlStr))
                    {
                        strlList.Add(trlStr);
                    }
                }
            }
            return strlList;
        }
        #endregion === statics ===
    }
}
