/*
 * Reads index fragmentation figures for one database at a chosen scan depth. GetTrlLocation
 * encodes the database name as the schema part and the scan mode as Extra[1]. The constructor
 * reads those two parts back into the @DatabaseName and @ScanningMode parameters. After the query
 * runs, IndexesList maps each result row to an IndexDefragmentRecord bound to the same connection,
 * and Init registers query texts for "9.0" and "10.0".
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Norlera.IndexFragmentation;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Indexes
{
    public sealed class IndexesFragmentationTrl : SqlTrl
    {
        /// <summary>
        /// Null until Init runs; each instance copies it in the constructor.
        /// </summary>
        private static Sql sqlQuery = null;
        public static readonly string ScanningModeLimited = "LIMITED";
        public static readonly string ScanningModeSampled = "SAMPLED";
        public static readonly string ScanningModeDetailed = "DETAILED";

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trl">trl string</param>
        /// <param name="conn">Connection object</param>
        public IndexesFragmentationTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Sql = sqlQuery;
            List<SqlParameter> paramCollection = new List<SqlParameter>();
            paramCollection.Add(new SqlParameter("@DatabaseName", Parser.Schema));
            // Extra[1] holds the scan mode because GetTrlLocation places an empty string at index
            // 0.
            paramCollection.Add(new SqlParameter("@ScanningMode", Parser.Extra[1]));
            Parameters = paramCollection.ToArray();
         }
        #endregion

        public List<IndexDefragmentRecord> IndexesList
        {
            get
            {
                // A new list is built on each read, so every call returns separate record objects.
                List<IndexDefragmentRecord> result = new List<IndexDefragmentRecord>();
                var ft = FastTable;

                foreach (FastRow row in ft.Rows)
                {
                    IndexDefragmentRecord record = new IndexDefragmentRecord(Connection);
                    record.IndexName = (string)row["IndexName"];
                    record.SchemaName = (string)row["SchemaName"];
                    record.ObjectName = (string)row["ObjectName"];
                    record.DatabaseName = (string)row["DatabaseName"];
                    record.ObjectType = (string)row["ObjectType"];
                    // Numeric columns fall back to 0 through the DoeUtils conversions, while the
                    // text columns are cast directly.
                    record.IndexType = DoeUtils.ConvertToInt(row["IndexType"], 0);
                    record.DataspaceType = (string)row["DataspaceType"];
                    record.SpatialType = DoeUtils.ConvertToInt(row["SpatialType"], 0);
                    record.AvgFragmentationInPercent = DoeUtils.ConvertToFloat(row["AvgFragmentationInPercent"], 0);
                    record.AvgPageSpaceUsedInPercent = DoeUtils.ConvertToFloat(row["AvgPageSpaceUsedInPercent"], 0);
                    record.PageCount = DoeUtils.ConvertToInt64(row["PageCount"], 0);
                    record.RecordCount = DoeUtils.ConvertToInt64(row["RecordCount"], 0);
                    // FillFactor is kept as text through ToString, whatever its column type.
                    record.FillFactorOriginal = row["FillFactor"].ToString();
                    result.Add(record);
                }
                return result;
            }
        }

        #region GetTrl
        public static string GetTrlLocation(IConnection iconnection, string databaseName, string scanningMode)
        {
            TrlParser parser = new TrlParser(iconnection.TypeTrl);
            parser.Type = "INDEX";
            parser.Schema = databaseName;
            parser.DatabaseObject = "INDEXESFRAGMENTATION";
            // Index 0 is left empty so that the scan mode sits at Extra[1], where the constructor
            // expects it.
            parser.Extra = new[] { string.Empty, scanningMode };
            return parser.Trl;
        }

        public static IndexesFragmentationTrl GetTrl(IConnection iconnection, string databaseName, string scanningMode)
        {
            string trlString = GetTrlLocation(iconnection, databaseName, scanningMode);
            // Builds a new instance on each call; nothing is cached here.
            IndexesFragmentationTrl newTrl = new IndexesFragmentationTrl(trlString, iconnection);
            return newTrl;
        }
        #endregion

        #region Init
        public static void Init()
        {
            // The 2005 text is registered for "9.0", and the 2008 text is added for "10.0".
            sqlQuery = new Sql(typeof(IndexPropertiesTrl), "IndexesFragmentationTrl", "Fragmentation information for indexes", Query.Indexes.IndexesFragmentation2005, "SqlServer", "9.0");
            sqlQuery.Add(Query.Indexes.IndexesFragmentation2008, "SqlServer", "10.0");
        }
        #endregion
    }
}
