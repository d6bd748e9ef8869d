/*
 * Shows the properties of one partition function. The location supplies the database and function
 * name as query parameters, and Init registers one query for server version 9.0 and another for
 * 10.0. After a query, the columns get localized captions, type detail columns are hidden, and the
 * boundary flag is replaced with localized true or false text. The typed properties read from the
 * base class's properties collection, calling getProperties first when it is still null.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Quest.FastData;
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.PartitionFunctions
{
    public sealed class PartitionFunctionPropsTrl : BaseObjPropertiesTrl
    {
        /*Statements are not read-only, because they should be on constructor*/
        private static Sql partitionFunctionPropsSql;

        public PartitionFunctionPropsTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            HelpFile = "Toad.chm";
            HelpTopic = "Database_Browser\\Object_Explorer.htm";
            Name = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Properties");

            Sql = partitionFunctionPropsSql;
            Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema), 
                                        new SqlParameter("@Name", Parser.DatabaseObject) };
        }

        protected override void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable ft = FastTable;
            // The handler, including the call to the base handler, runs only when the result has
            // columns and at least one row.
            if (ft != null && ft.Columns.Count > 0 && ft.Rows.Count > 0)
            {
                ft.BeginLoadData();             
                FastUtil.RenameCaption(ft, "ID", Global.GetString(typeof(PartitionFunctionPropsTrl), "ID"));
                FastUtil.RenameCaption(ft, "Name", Global.GetString(typeof(PartitionFunctionPropsTrl), "Name"));
                FastUtil.RenameCaption(ft, "NOfPrtsCreated", Global.GetString(typeof(PartitionFunctionPropsTrl), "Number of partitions created by the function"));
                FastUtil.RenameCaption(ft, "BoundaryValueOnRight", Global.GetString(typeof(PartitionFunctionPropsTrl), "Boundary value is included in the RIGHT range of the boundary"));
                FastUtil.RenameCaption(ft, "DateCreated", Global.GetString(typeof(PartitionFunctionPropsTrl), "Creation date"));
                FastUtil.RenameCaption(ft, "DateModified", Global.GetString(typeof(PartitionFunctionPropsTrl), "Modification date"));
                FastUtil.RenameCaption(ft, "Collation", Global.GetString(typeof(PartitionFunctionPropsTrl), "Collation"));
                // Length, precision, scale and type are hidden from the grid; the Length,
                // Precision and Scale properties below still read those keys from properties.
                FastUtil.HideColumn(ft, "Length");
                FastUtil.HideColumn(ft, "NumericPrecision");
                FastUtil.HideColumn(ft, "NumericScale");
                FastUtil.HideColumn(ft, "Type");
                FastRow row = ft.Rows[0];
                // The raw value is a string: for example, "1" becomes localizedTrue and "0"
                // becomes localizedFalse. A non-string value makes the cast throw.
                row["BoundaryValueOnRight"] = (((string)ft.Rows[0]["BoundaryValueOnRight"]).Equals("1")) ? localizedTrue : localizedFalse;
               
                // The base handler is called before EndLoadData, after the captions and the
                // boundary value have been rewritten.
                base.QueryDone_EventHandler(sender, e);
                ft.EndLoadData();
            }            
        }

        public int ID
        {
            get
            {
                // properties is filled once on first access and then reused by every property
                // below.
                if (properties == null)
                    getProperties();                

                return (int)properties["ID"];
            }
        }

        public string FunctionName
        {
            get
            {
                if (properties == null)
                    getProperties();

                return (string)properties["Name"];
            }
        }

        public int NOfPrtsCreated
        {
            get
            {
                if (properties == null)
                    getProperties();                

                // The value arrives as SqlInt32; its Value property throws when the column holds
                // SQL NULL.
                return ((System.Data.SqlTypes.SqlInt32)properties["NOfPrtsCreated"]).Value;                
            }
        }

        public bool BoundaryValueOnRight
        {
            get
            {
                if (properties == null)
                    getProperties();

                // Compares against localizedTrue, the text the query handler writes into this
                // column for "1"; a raw "1" would read as false here.
                return ((string)properties["BoundaryValueOnRight"]).Equals(localizedTrue);
            }
        }

        public DateTime DateCreated
        {
            get
            {
                if (properties == null)
                    getProperties();

                return (DateTime)properties["DateCreated"];
            }
        }

        public DateTime DateModified
        {
            get
            {
                if (properties == null)
                    getProperties();

                return (DateTime)properties["DateModified"];
            }
        }

        public int Length
        {
            get
            {
                if (properties == null)
                    getProperties();

                return (int)properties["Length"];
            }
        }

        public int Precision
        {
            get
            {
                if (properties == null)
                    getProperties();

                // The column is unboxed as a byte and widened to int; unboxing fails if the column
                // holds any other type.
                return (byte)properties["NumericPrecision"];
            }
        }

        public int Scale
        {
            get
            {
                if (properties == null)
                    getProperties();

                return (byte)properties["NumericScale"];
            }
        }
    
        public string Collation
        {
            get
            {
                if (properties == null)
                    getProperties();

                return (string)properties["Collation"];
            }
        }

        public string BaseTypeName
        {
            get
            {
                if (properties == null)
                    getProperties();

                // Reads the BaseType column, which the query handler neither renames nor hides.
                return (string)properties["BaseType"];
            }
        }

        public static void Init()
        {
            partitionFunctionPropsSql = new Sql(typeof(PartitionFunctionPropsTrl),
                                            "ListPartitionFunctionProperties",
                                            "List Partition Function Properties",
                                            Toad.SqlServer.Query.PartitionFunctions.PartitionFunctionProps2005,
                                            "SqlServer", "9.0");
            // Adds the 10.0 variant to the same Sql, alongside the 9.0 query passed to the
            // constructor.
            partitionFunctionPropsSql.Add(Toad.SqlServer.Query.PartitionFunctions.PartitionFunctionProps2008, "SqlServer", "10.0");
        }
    }
}
