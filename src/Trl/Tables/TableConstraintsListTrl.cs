/*
 * Lists the constraints of one table. The constructor reads the database, owner and table name
 * from the parser and binds them as the three query parameters. It uses one shared statement that
 * Init fills with SQL Server 2000, 2005 and Azure texts. ConstraintNames then reads the names back
 * from the filled result table, and EncapsulateData wraps raw results in a live cache.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    using Quest.Toad.Cache;
    using Query = global::Quest.Toad.SqlServer.Query;


    public sealed class TableConstraintsListTrl: SSSqlTrl
    {
        string databaseName;
        string tableOwner;
        string tableName;

        /// <summary>
        /// Created with no query text. Init must run before any instance queries, because that is
        /// where the per-platform texts are added.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(TableConstraintsListTrl), "TableConstraintsListTrl", "Trl for retrieve table constraints list");

        public static void Init()
        {
            sqlStatement.Add(Query.Tables.TableConstraintsList2K, "SqlServer", "8.0");
            sqlStatement.Add(Query.Tables.TableConstraintsList2005, "SqlServer", "9.0");
            sqlStatement.Add(Query.Tables.AzureTableConstraintsList1_0, "SqlAzure", "10.25");
        }

        public TableConstraintsListTrl(string uri, IConnection conn)
            : base(uri, conn)
        {
            databaseName = this.Parser.Schema;
            // The owner is taken from the second Extra slot, so the parsed location must carry at
            // least two Extra parts.
            tableOwner = this.Parser.Extra[1].ToString();
            tableName = this.Parser.DatabaseObject;

            SqlParameter dbParam         = new SqlParameter("@DatabaseName", databaseName);
            SqlParameter tableNameParam  = new SqlParameter("@table_name", tableName);
            SqlParameter tableOwnerParam = new SqlParameter("@table_owner", tableOwner);


            Sql = sqlStatement;
            this.Parameters = new object[] { dbParam, tableNameParam, tableOwnerParam };
        }

        /// <summary>
        /// For containing trls like PublicationTrl, they need to know the 
        /// constraint names behind each constraint trl so they can hook
        /// these up to their equivalent constraints.
        /// </summary>
        public List<string> ConstraintNames
        {
            // Reads FastTable directly, so the query must already have run. Gives one entry per
            // row, in row order. A null Name becomes an empty string, so list positions always
            // line up with rows.
            get
            {
                List<string> names = new List<string>(FastTable.Rows.Count);
                object o;
                foreach (FastRow row in FastTable)
                {
                    o = DoeUtils.ReadField(row, "Name", "");
                    if (o != null)
                        names.Add(o.ToString().Trim());
                    else
                        names.Add(string.Empty);
                }
                return names;
            }
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }
    }
}
