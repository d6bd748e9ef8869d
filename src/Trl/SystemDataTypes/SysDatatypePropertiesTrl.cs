/*
 * Fills the property view for one system data type. The constructor binds the type name from the
 * locator's DatabaseObject part as @Name. It uses the per-version query that Init registers for
 * SqlServer 8.0, 9.0 and 10.0 and for SqlAzure 10.25. When the query ends, QueryDone_EventHandler
 * gives the columns localized captions and turns the first row's NotNull flag, and its IsCLR flag
 * on servers above major version 9, into localized true or false words. It then passes control to
 * the base handler. CreateControl supplies the BasePropertyViewControl that displays the trl.
 */
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.SystemDataTypes
{
    public sealed class SysDatatypePropertiesTrl : BaseObjPropertiesTrl
    {
        static Sql sysDatatypePropertiesSql;

        public SysDatatypePropertiesTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl)
        {
            HelpFile = "Toad.chm";
            HelpTopic = "Database_Browser\\Object_Explorer.htm";
            Name = Strings.GetLocalizedName("Properties");
            Sql = sysDatatypePropertiesSql;
            Parameters = new object[]
                                        {
                                            new System.Data.SqlClient.SqlParameter("@Name", Parser.DatabaseObject)
                                        };
        }

        protected override void QueryDone_EventHandler(object sender, System.EventArgs e)
        {
            Quest.FastData.FastTable table = this.FastTable;
            // The base handler is called only inside this check, so a null table or one with no
            // columns or no rows skips it entirely.
            if (table != null && table.Columns.Count > 0 && table.Rows.Count > 0)
            {
                table.BeginLoadData();
                Quest.FastData.FastUtil.RenameCaption(table, "Name", Quest.Toad.Util.Global.GetString(typeof(SysDatatypePropertiesTrl), "Name"));

                Quest.FastData.FastUtil.RenameCaption(table, "MaxLength", Quest.Toad.Util.Global.GetString(typeof(SysDatatypePropertiesTrl), "Max length"));
                Quest.FastData.FastUtil.RenameCaption(table, "Precision", Quest.Toad.Util.Global.GetString(typeof(SysDatatypePropertiesTrl), "Precision"));
                Quest.FastData.FastUtil.RenameCaption(table, "Scale", Quest.Toad.Util.Global.GetString(typeof(SysDatatypePropertiesTrl), "Scale"));
                Quest.FastData.FastUtil.RenameCaption(table, "NotNull", Quest.Toad.Util.Global.GetString(typeof(SysDatatypePropertiesTrl), "Not null"));
                Quest.FastData.FastUtil.RenameCaption(table, "Collation", Quest.Toad.Util.Global.GetString(typeof(SysDatatypePropertiesTrl), "Collation"));
                // The IsCLR column is handled only when the major version is above 9, for example
                // 10. The same test guards its value conversion below, and the two must stay in
                // step.
                if (Connection.Version.Major > 9)
                    Quest.FastData.FastUtil.RenameCaption(table, "IsCLR", Quest.Toad.Util.Global.GetString(typeof(SysDatatypePropertiesTrl), "CLR"));

                table.EndLoadData();
                // Only row 0 is converted, and any further rows keep their raw values.
                Quest.FastData.FastRow firstRow = table.Rows[0];
                // The flag is compared with the string "1", so "1" becomes localizedTrue while
                // "0", null-like values or a non-string 1 all become localizedFalse.
                firstRow["NotNull"] = firstRow["NotNull"].Equals("1") ? localizedTrue : localizedFalse;
                if (Connection.Version.Major > 9)
                    firstRow["IsCLR"] = firstRow["IsCLR"].Equals("1") ? localizedTrue : localizedFalse;

                base.QueryDone_EventHandler(sender, e);
            }
        }

        /// <summary>
        /// This takes whatever control CheckControl returns for the old control and points it at
        /// the given trl before handing it back.
        /// </summary>
        public static System.Windows.Forms.Control CreateControl(ShowTrl trl, System.Windows.Forms.Control oldControl)
        {
            BasePropertyViewControl res = BasePropertyViewControl.CheckControl(trl, oldControl);
            res.Trl = trl;
            return res;
        }

        public static void Init()
        {
            sysDatatypePropertiesSql = new Sql(typeof(SysDatatypePropertiesTrl), "SysDatatypeProperties", "Display System Data Type Properties");
            sysDatatypePropertiesSql.Add(Quest.Toad.SqlServer.Query.SystemDataTypes.SystemDataTypeProperties2K, "SqlServer", "8.0");
            sysDatatypePropertiesSql.Add(Quest.Toad.SqlServer.Query.SystemDataTypes.SystemDataTypeProperties2005, "SqlServer", "9.0");
            sysDatatypePropertiesSql.Add(Quest.Toad.SqlServer.Query.SystemDataTypes.SystemDataTypeProperties2008, "SqlServer", "10.0");
            // Azure at 10.25 reuses the 2008 query text.
            sysDatatypePropertiesSql.Add(Quest.Toad.SqlServer.Query.SystemDataTypes.SystemDataTypeProperties2008, "SqlAzure", "10.25");
        }
    }
}
