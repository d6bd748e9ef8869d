/*
 * Lists the indexes of a user-defined table type and links each index to a detail list of its
 * columns. Init builds the shared query first, and the constructor binds the database, owner and
 * type name from the parsed location and subscribes the caption handler. UDTTIndexes turns the
 * result rows into UDTTIndex values. DetailTrl builds the column-list location for a selected row.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using static Quest.Toad.SqlServer.Query.Uddts;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Uddts
{
    public sealed class UDTTIndexesTrl : SSShowTrl, ITrlDetail
    {
        private static Sql uDTTIndexesSql = null;

        public UDTTIndexesTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl))
        {
            HelpFile = "TS20.chm";
            HelpTopic = @"UDDTs\UDDTs.htm";
            this.Name = Strings.GetLocalizedName("Constraints");

            Sql = uDTTIndexesSql;
            // Schema supplies the database name, Extra[1] the owner and DatabaseObject the type
            // name; DetailTrl relies on the same Extra layout.
            Parameters = new object[] { 
				new SqlParameter("@DatabaseName", Parser.Schema),
				new SqlParameter("@UDTTOwner", Parser.Extra[1]),
                new SqlParameter("@UDTTName", Parser.DatabaseObject) 
			};

            QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        /// <summary>
        /// Relabels the six columns whenever the table has columns, even when there are no rows.
        /// </summary>
        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            if (table != null && table.Columns.Count > 0)
            {
                table.BeginLoadData();
                FastUtil.RenameCaption(table, "ID", Global.GetString(typeof(UDTTIndexesTrl), "ID"));
                FastUtil.RenameCaption(table, "Name", Global.GetString(typeof(UDTTIndexesTrl), "Name"));
                FastUtil.RenameCaption(table, "Clustered", Global.GetString(typeof(UDTTIndexesTrl), "Clustered"));
                FastUtil.RenameCaption(table, "IgnoreDupKey", Global.GetString(typeof(UDTTIndexesTrl), "Ignore Duplicates"));
                FastUtil.RenameCaption(table, "PrimaryKey", Global.GetString(typeof(UDTTIndexesTrl), "Primary Key"));
                FastUtil.RenameCaption(table, "UniqueConstr", Global.GetString(typeof(UDTTIndexesTrl), "Unique"));
                table.EndLoadData();
            }
        }

        public List<UDTTIndex> UDTTIndexes
        {
            get
            {
                // Reads every row of FastTable. UDTTIndex is assigned field by field without new,
                // so it is a value type and each Add stores a copy.
                List<UDTTIndex> udttIndexes = new List<UDTTIndex>();
                UDTTIndex index;

                foreach (FastRow row in FastTable.Rows)
                {
                    index.ID = row.ReadIntField("ID", 0);
                    index.Name = (string)row["Name"];

                    // Each flag column is cast to SqlBoolean and read through Value, which throws
                    // for a SQL NULL.
                    SqlBoolean clustered = (SqlBoolean)row["Clustered"];
                    index.Clustered = clustered.Value;

                    SqlBoolean ignoredupkey = (SqlBoolean)row["IgnoreDupKey"];
                    index.IgnoreDupKey = ignoredupkey.Value;

                    SqlBoolean primarykey = (SqlBoolean)row["PrimaryKey"];
                    index.PrimaryKey = primarykey.Value;

                    index.UniqueConstr = ((SqlBoolean)row["UniqueConstr"]).Value;

                    udttIndexes.Add(index);
                }

                return udttIndexes;
            }
        }

		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			// Reuses oldControl where possible and labels the detail pane that shows the lists
			// returned by DetailTrl.
			MasterDetailGridViewControl view = MasterDetailGridViewControl.CheckControl(trl, oldControl, null);
			view.DetailsCaption = Global.GetString(typeof(UDTTIndexesTrl), "Index Columns:");
			view.Trl = trl;
			return view;
		}

		public static void Init()
		{
			// SqlServer "10.0" and SqlAzure "10.25" each get their own query text.
			uDTTIndexesSql = new Sql(typeof(UDTTIndexesTrl), "ListUDTTIndexes", "List UDTT Indexes", UDTTIndexes2008, "SqlServer", "10.0");
            uDTTIndexesSql.Add(AzureUDTTIndexes1_0, "SqlAzure", "10.25");
		}

        public ITrl DetailTrl(FastRow row)
        {
            UDTTIndexColumnsTrl dTrl;
            // Starts from this list's own location so that Extra[0] and the owner in Extra[1]
            // carry over; the selected row's Name is added as the third Extra entry.
            TrlParser parser = new TrlParser(Location);

            parser.Type = "UDDT-INDEX-COLUMNS";
            parser.Extra = new string[] 
			{ 
				parser.Extra[0],
                parser.Extra[1], //Owner Name
				(string)row["Name"] //Index Name
			};

            dTrl = new UDTTIndexColumnsTrl(parser.ToString(), Connection);
            dTrl.InvalidateCache();

            return dTrl;
        }
    }
}
