/*
 * Loads the columns of one table statistic and turns each result row into a property object for
 * callers. The constructor parses its own location to fill four parameters. The database comes
 * from the schema part, the owner and table name from extra slots 1 and 3, and the statistic name
 * from the object part. The static factory builds that location by appending a fixed segment to a
 * parent location, so the parent must already carry those parts. Init registers one query text per
 * server version on the shared statement that every instance uses.
 */
using System.Collections;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Indexes
{
    public sealed class TableStatisticsColumnsInfoTrl : SqlTrl
    {
        #region === Constructors and Page Methods ===

        public TableStatisticsColumnsInfoTrl(string uri, IConnection conn) : base(uri, conn)
        {
            Sql = CommonSql.DescribeIndexColumns;
            TrlParser parser = new TrlParser(uri);
            SqlParameter parameter1 = new SqlParameter("@DatabaseName", parser.Schema);
            // Extra must hold at least four entries, otherwise indexing slot 3 throws before any
            // query runs.
            SqlParameter parameter2 = new SqlParameter("@ObjectOwner", parser.Extra[1]);
            SqlParameter parameter3 = new SqlParameter("@TableName", parser.Extra[3]);
            SqlParameter parameter4 = new SqlParameter("@StatisticName", parser.DatabaseObject);
            Sql = sqlStatement;
            Parameters = new[] { parameter1, parameter2, parameter3, parameter4 };
        }

        #endregion === Constructors and Page Methods ===

        #region === Static ===

        private static Sql sqlStatement = new Sql(
            typeof (TableStatisticsColumnsInfoTrl), "StatisticsColumns", "Describe statistics columns");

        public static void Init()
        {
            // Versions 9.0 and 8.0 each get their own text on the same statement.
            sqlStatement.Add(Query.Tables.TableStatisticsColumnList2005, "SqlServer", "9.0");

            sqlStatement.Add(Query.Tables.TableStatisticsColumnList2000, "SqlServer", "8.0");
        }
        #endregion === Static ===

        #region === overrides ===

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }
        #endregion === overrides ===

        #region === Propeties ===

        public ArrayList StatisticsColumnsArrayList
        {
            get
            {
                ArrayList list = new ArrayList();
                // FastTable is read on every get, so call this after the query has completed; each
                // access builds a new list.
                foreach (FastRow row in FastTable)
                {
                   
                    StatisticColumnProperties prop = new StatisticColumnProperties();
                    prop.Name = DoeUtils.ReadSqlStringField(row, "Name");
                    // Column 1 is the base type name, and columns 2 to 4 are read as integers with
                    // -1 passed as the default. These four values combine into the display type.
                    prop.Type = Utils.DatatypeToExtendedName((string)row[1],
                                                             DoeUtils.ReadIntField(row, 2, -1),
                                                             DoeUtils.ReadIntField(row, 3, -1),
                                                             DoeUtils.ReadIntField(row, 4, -1));
                    // Length is read as a SQL integer and stored as text in Size.
                    prop.Size = DoeUtils.ReadSqlInt32Field(row, "Length").ToString();
                    prop.Identity = DoeUtils.ReadSqlBooleanField(row, "Identity");
                    prop.AllowNull = DoeUtils.ReadSqlBooleanField(row, "Nullable");
                    prop.ReadOnly = false;
                    list.Add(prop);
                }
                return list;
            }
        }

        #endregion === Propeties ===

        #region === Public Methods ===

        public static TableStatisticsColumnsInfoTrl GetStatisticsColumnsInfoTrl(ITrl baseTrl)
        {
            // The new location is the parent's location plus a fixed segment, and the connection
            // is shared with the parent.
            return
                new TableStatisticsColumnsInfoTrl( baseTrl.Location + "/STATISTICCOLUMNSINFO",
                                                  baseTrl.Connection);
        }
        #endregion
    }
}
