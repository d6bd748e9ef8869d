/*
 * Loads the properties row of one database schema and presents it with localized captions and a
 * localized yes/no value for whether the schema is built in. Init creates the shared Sql object
 * with one SQL Server and one Azure variant. The constructor copies that reference, which stays
 * null until Init runs, so Init has to come first. After the query finishes, the handler rewrites
 * the first row in place. Because of that rewrite, the SystemObject getter compares against the
 * localized true text rather than the raw value.
 */
using System;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Schemas
{
    internal sealed class SchemaPropertiesTrl : BaseObjPropertiesTrl 
    {
       private static Sql schemaPropertiesSql;

        public SchemaPropertiesTrl(string trl, IConnection conn) : base(trl, conn)
        {
            HelpFile = "TS20.chm";
            HelpTopic = @"Schemas\Define_Schema_Properties.htm";
            Name = Common.Strings.GetLocalizedName("Properties");
            Sql = schemaPropertiesSql;
            Parameters = new Object[]{
                new SqlParameter("@DatabaseName", Parser.Schema), 
                new SqlParameter("@Name", Parser.DatabaseObject) 
            };
        }

        /// <summary>
        /// The rewrite and the base handler run only when the result has columns and at least one
        /// row; for a missing or empty table neither runs.
        /// </summary>
        protected override void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = FastTable;
            if (table != null && table.Columns.Count > 0 && table.Rows.Count > 0)
            {
                table.BeginLoadData();
                table.RenameCaption("Name", Global.GetString(typeof(SchemaPropertiesTrl), "Name"));
                table.RenameCaption("Owner", Global.GetString(typeof(SchemaPropertiesTrl), "Owner"));
                table.RenameCaption("SystemObject", Global.GetString(typeof(SchemaPropertiesTrl), "Built-in schema"));
                FastRow row = table.Rows[0];
                // Only the first row is converted. The column must hold a string: "1" becomes
                // localizedTrue and any other text, for example "0", becomes localizedFalse.
                row["SystemObject"] = ((string)row["SystemObject"]).Equals("1") ? localizedTrue : localizedFalse;
                table.EndLoadData();
                base.QueryDone_EventHandler(sender, e);
            }
        }

        public String SchemaName
        {
            get
            {
                if (properties == null)  getProperties();
                
                return (String)properties["Name"];
            }
        }

        public String Owner
        {
            get
            {
                if (properties == null)  getProperties();
                
                return (String)properties["Owner"];
            }
        }

        public Boolean SystemObject
        {
            get
            {
                // With no rows the getter answers false before loading properties.
                if (FastTable.Rows.Count < 1)
                    return false;
                
                if (properties == null)  getProperties();
                
                // The stored value is the localized text written by the query handler, so it is
                // compared with localizedTrue, not with "1".
                return ((String)properties["SystemObject"]).Equals(localizedTrue);
            }
        }

        public static void Init()
        {
            // The SQL Server text applies from version 9.0 and the Azure text from version 10.25.
            schemaPropertiesSql = new Sql(typeof(SchemaPropertiesTrl), "SchemaProperties", "List Schema Properties", Query.Schemas.SchemaProperties2005, "SqlServer", "9.0");
            schemaPropertiesSql.Add(Query.Schemas.AzureSchemaProperties1_0, "SqlAzure", "10.25");
        }
    }
}
