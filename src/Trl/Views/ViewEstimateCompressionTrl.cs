/*
 * Estimates how much storage a view's indexes would use under compression and turns the result
 * rows into records. The node's location is the view's location with "/ESTIMATECOMPRESSION"
 * appended; GetTrlLocation builds it and GetTrl uses it. Init registers the query only for
 * SqlServer 10.0. The constructor binds the database, view name and owner from the parsed
 * location. Estimation reads the result table into one TrlEstimateCompressionRecord per row.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.LiveCache;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.FastData;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Storage;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.Views
{
    internal sealed class ViewEstimateCompressionTrl : SqlTrl
    {
        /// <summary>
        /// Stays null until Init runs, and every instance reads the same value.
        /// </summary>
        private static Sql estimateCompressionSql;

        public ViewEstimateCompressionTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Sql = estimateCompressionSql;

            // Extra must hold at least two entries, because index 1 supplies the owner.
            Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema),
                                        new SqlParameter("@Name", Parser.DatabaseObject),
                                        new SqlParameter("@Owner", Parser.Extra[1])
                                      };
        }

        public static void Init()
        {
            ViewEstimateCompressionTrl.estimateCompressionSql = new Sql(typeof(ViewEstimateCompressionTrl),
                        "EstimateStorageSize", "Estimate storage size", Query.Views.ViewEstimateCompression2008,
                        "SqlServer", "10.0");
        }

        public static string GetTrlLocation(IConnection connection, string database, string owner, string objectName)
        {
            // The result is the view's own location plus the fixed segment, for example a view
            // location followed by /ESTIMATECOMPRESSION.
            return ViewTrl.GetViewTrlLocation(connection, database, owner, objectName) + "/ESTIMATECOMPRESSION";
        }

        public static ViewEstimateCompressionTrl GetTrl(IConnection connection, string database, string owner, string objectName)
        {
            string location = ViewEstimateCompressionTrl.GetTrlLocation(connection, database, owner, objectName);
            ViewEstimateCompressionTrl trl = new ViewEstimateCompressionTrl(location, connection);
            return trl;
        }

        public List<TrlEstimateCompressionRecord> Estimation
        {
            get
            {
                // A new list is built on each read, with one record per row in row order.
                List<TrlEstimateCompressionRecord> list = new List<TrlEstimateCompressionRecord>();

                TrlEstimateCompressionRecord element;
                int compressionType;

                foreach (FastRow row in FastTable.Rows)
                {
                    element = new TrlEstimateCompressionRecord();

                    element.IndexName = (string)row["index_name"];
                    // Missing integer fields fall back to 0. Sizes are read as long values taken
                    // straight from the cells.
                    element.PartitionNumber = DoeUtils.ReadIntField(row, "partition_number", 0);
                    element.CurrentSize = DoeUtils.ReadLongIntField(row["current_size"], 0);
                    element.EstimatedSize = DoeUtils.ReadLongIntField(row["estimated_size"], 0);
                    element.CurrentSizeSample = DoeUtils.ReadLongIntField(row["curret_size_sample"], 0);
                    element.EstimatedSizeSample = DoeUtils.ReadLongIntField(row["estimated_size_sample"], 0);

                    compressionType = DoeUtils.ReadIntField(row, "compression_type", 0);

                    // Code 1 maps to Row and 2 to Page. Any other value, including the 0 returned
                    // for a missing field, maps to None.
                    if (compressionType == 1)
                    {
                        element.CompressionType = EnumCompression.Row;
                    }
                    else if (compressionType == 2)
                    {
                        element.CompressionType = EnumCompression.Page;
                    }
                    else
                    {
                        element.CompressionType = EnumCompression.None;
                    }

                    list.Add(element);
                }

                return list;
            }
        }
    }

}
