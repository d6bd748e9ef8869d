/*
 * Lists the extended properties of one index. Four named parameters, drawn from the parsed
 * locator, go to a query chosen from the versions registered by Init.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.Indexes
{
    public sealed class IndexExtendedPropertiesTrl : BaseExtendedPropertiesTrl
    {
        private static Sql extendedPropertiesSql;
        

        public IndexExtendedPropertiesTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            HelpFile = "TS20.chm";
            HelpTopic = "Define_Extended_Properties.htm";
            Sql = extendedPropertiesSql;
            
            // The locator must carry at least three Extra entries: index 1 is read as the owner
            // and index 2 as the table. Schema gives the database and DatabaseObject gives the
            // index.
            Parameters = new object[]{
                new SqlParameter("@DatabaseName", Parser.Schema),
                new SqlParameter("@TableName", Parser.Extra[2]),
                new SqlParameter("@Owner", Parser.Extra[1]),
                new SqlParameter("@IndexName", Parser.DatabaseObject)
            };
        }

        public static void Init()
        {
            extendedPropertiesSql = new Sql(typeof(IndexExtendedPropertiesTrl),
                "IndexExtendedProperties",
                "List Index Extended Properties",
                Query.Indexes.IndexExtendedProperties2005, // SS 2005   
                "SqlServer",
                "9.0");
            // The same Sql object holds a second text, for version 8.0, beside the 9.0 one.
            extendedPropertiesSql.Add(Query.Indexes.IndexExtendedProperties2K /* SS2000 */, "SqlServer", "8.0");
        }
    }
}
