/*
 * Shows, in a grid, the user data types bound to one default object. The constructor sets help,
 * name and the shared query, binds the database, default name and default owner from the locator,
 * and subscribes to QueryDone. When the query finishes, the handler hides raw columns and relabels
 * others by server version. It also adds an ExtendedType column holding a readable type built from
 * type, length, precision and scale. CreateControl and CreateChildTrl are the callbacks given to
 * the base class to build the grid and to build a child DefaultTypeChildTrl from a row.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Trl;
using System.Windows.Forms;
using Quest.Toad.Norlera;
using Quest.FastData;
using Quest.Toad.Util;
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Filter;

namespace Quest.Toad.SqlServer.Trl.Defaults
{
    public sealed class DefaultTypesTrl : ShowListTrl
    {
        private static Sql defaultTypesSql;

        public DefaultTypesTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl, CreateChildTrl)
        {
            this.HelpFile = "TS20.chm";
            this.HelpTopic = "Defaults\\Defaults.htm";

            this.Name = Common.Strings.GetLocalizedName("Bound Data Types");
            this.Sql = defaultTypesSql;

            // Parser.Extra must hold at least two entries, because the owner comes from index 1.
            this.Parameters = new object[3] {
                new SqlParameter("@DatabaseName", Parser.Schema),
                new SqlParameter("@DefaultName", Parser.DatabaseObject),
                new SqlParameter("@DefaultOwner", Parser.Extra[1])
            };

            this.QueryDone += new EventHandler(QueryDone_EventHandler);
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            //Remove columns 
            FastTable ft = FastTable;
            // Nothing is changed when the table is missing or has no columns yet.
            if (ft != null && ft.Columns.Count > 0)
            {
                // Columns are hidden, renamed and inserted between BeginLoadData and EndLoadData.
                // The new column is filled only after EndLoadData.
                ft.BeginLoadData();

                FastUtil.HideColumn(ft, "Schema");
                FastUtil.HideColumn(ft, "Name");
                // The same column is captioned as a schema from major version 9 onward and as an
                // owner before that.
                if (Connection.Version.Major >= 9)
                {
                    FastUtil.RenameCaption(ft, "UserTypeSchema",
                                                Global.GetString(typeof(DefaultTypesTrl), "User Type Schema"));
                }
                else
                {
                    FastUtil.RenameCaption(ft, "UserTypeSchema",
                                                Global.GetString(typeof(DefaultTypesTrl), "User Type Owner"));
                }

                FastUtil.RenameCaption(ft, "User Type",
                                                Global.GetString(typeof(DefaultTypesTrl), "User Type"));
                FastUtil.HideColumn(ft, "Type");
                FastUtil.HideColumn(ft, "Length");
                FastUtil.HideColumn(ft, "NumericPrecision");
                FastUtil.HideColumn(ft, "NumericScale");

                // Places ExtendedType right after NumericScale. For example, if NumericScale is at
                // index 6, ++i makes it 7 and ExtendedType is inserted there.
                int i = ft.Columns.IndexOf("NumericScale");
                ft.Columns.Insert(++i, new FastColumn("ExtendedType", typeof(string)));
                FastUtil.RenameCaption(ft, "ExtendedType", Global.GetString(typeof(DefaultTypesTrl), "Type"));

                ft.EndLoadData();

                // Gives each row its readable type. Length, precision or scale that cannot be read
                // count as 0, and the Type cell is cast straight to string.
                foreach (FastRow fr in ft.Rows)
                {
                    fr["ExtendedType"] = Common.Utils.DatatypeToExtendedName((string)fr["Type"],
                                                                            Doe.Utils.DoeUtils.ReadIntField(fr, "Length", 0),
                                                                            Doe.Utils.DoeUtils.ReadIntField(fr, "NumericPrecision", 0),
                                                                            Doe.Utils.DoeUtils.ReadIntField(fr, "NumericScale", 0));
                }
            }
        }

        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            // CheckControl supplies the grid control from the old one, and the control is then
            // pointed at this trl.
            BaseGridViewControl ctrl = BaseGridViewControl.CheckControl(trl, oldControl);
            ctrl.Trl = trl;
            return ctrl;
        }
        public static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            // The child locator is this list's locator with type DEFAULT-TYPE and the row's Name
            // as its object. The row's fields are then copied onto the child, including
            // ExtendedType, which exists only after the QueryDone handler has added it.
            ITrl trl = new DefaultTypeChildTrl(new TrlParser(parent) { Type = "DEFAULT-TYPE", DatabaseObject = (string)row["Name"] }.Trl, parent.Connection);
            if (trl != null)
            {
                ((DefaultTypeChildTrl)trl).DefaultSchema = (string)row["Schema"];
                ((DefaultTypeChildTrl)trl).DefaultName = (string)row["Name"];
                ((DefaultTypeChildTrl)trl).UserTypeSchema = (string)row["UserTypeSchema"];
                ((DefaultTypeChildTrl)trl).UserType = (string)row["Type"];
                ((DefaultTypeChildTrl)trl).GenericType = (string)row["BaseType"];
                ((DefaultTypeChildTrl)trl).Length = Doe.Utils.DoeUtils.ReadIntField(row, "Length", 0); 
                ((DefaultTypeChildTrl)trl).NumericPrecision = Doe.Utils.DoeUtils.ReadIntField(row, "NumericPrecision", 0);
                ((DefaultTypeChildTrl)trl).NumericScale = Doe.Utils.DoeUtils.ReadIntField(row, "NumericScale", 0);
                ((DefaultTypeChildTrl)trl).ExtendedType = (string)row["ExtendedType"];
            }
            return trl;
        }

        public static void Init()
        {
            // SqlServer "8.0" gets the 2K text, and the 2005 text is added for "9.0".
            defaultTypesSql = new Sql(typeof(DefaultTypesTrl), "DefaultTypes", "List Types Bound To Default", Query.Defaults.DefaultTypes2K, "SqlServer", "8.0");

            defaultTypesSql.Add(Query.Defaults.DefaultTypes2005, "SqlServer", "9.0");
        }
    }
}
