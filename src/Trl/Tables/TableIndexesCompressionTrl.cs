/*
 * Reads per-partition compression settings for a table's indexes from SQL Server. A static factory
 * builds the locator by appending /OBJECTCOMPRESSIONTYPE to the table's locator. The constructor
 * binds the parsed locator parts as query parameters, and PartitionCompression turns each returned
 * row into a PartitionCompressionRecord. Init must run before any instance is created, because the
 * constructor takes its query from the static field that Init fills.
 */
using System.Collections.Generic;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Storage;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Tables
{
	sealed class TableIndexesCompressionTrl : SqlTrl
	{
		public TableIndexesCompressionTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			Sql = tableIndexesCompressionSql;
			// The database comes from Parser.Schema, the table name from Parser.DatabaseObject,
			// and the owner from the second Extra slot.
			Parameters = new object[] { new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema),
										new System.Data.SqlClient.SqlParameter("@Name", Parser.DatabaseObject),
										new System.Data.SqlClient.SqlParameter("@Owner", Parser.Extra[1]) };
		}

		public static string GetTableIndexesCompressionTrlLocator(IConnection connection, string database, string owner, string table)
		{
			return TableTrl.GetTableTrlLocation(connection, database, owner, table) + "/OBJECTCOMPRESSIONTYPE";
		}

		public static TableIndexesCompressionTrl GetTableIndexesCompressionTrl(IConnection connection, string database, string owner, string table)
		{
			string strTrlLocation = GetTableIndexesCompressionTrlLocator(connection, database, owner, table);
			TableIndexesCompressionTrl trl = new TableIndexesCompressionTrl(strTrlLocation, connection);
			return trl;
		}

		/// <summary>
		/// The list is rebuilt by walking the query result on every read of this property.
		/// </summary>
		public List<PartitionCompressionRecord> PartitionCompression
		{
			get
			{
				List<PartitionCompressionRecord> lstPartitionCopmpr = new List<PartitionCompressionRecord>();
				PartitionCompressionRecord rec;
				int ctype;
                int iRBType;
				foreach (FastRow row in FastTable.Rows)
				{
					rec = new PartitionCompressionRecord();
					rec.IndexName = (string)row["index_name"];
					rec.PartitionNumber = DoeUtils.ReadIntField(row, "partition_number", 1);
					// Codes 1 and 2 map to Row and Page; any other value, such as 0 or 3, gives
					// None.
					ctype = DoeUtils.ReadIntField(row, "compression_type", 0);
					if (ctype == 1)
					{
						rec.CompressionType = EnumCompression.Row;
					}
					else if (ctype == 2)
					{
						rec.CompressionType = EnumCompression.Page;
					}
					else
					{
						rec.CompressionType = EnumCompression.None;
					}
					rec.Filegroup = (string)row["filegroup"];
					rec.FilegroupFilestream = (string)row["filestream_filegroup"];
					rec.RightBoundary = (string)row["right_boundary_value"];
					rec.Rows = DoeUtils.ReadLongIntField(row["rows"], 0);
                    // One value drives two flags: 1 gives a right-boundary partitioned entry, 0
                    // gives a left-boundary partitioned one, and any negative value, for example
                    // -1, marks the index as not partitioned.
                    iRBType = DoeUtils.ReadIntField(row, "boundary_value_on_right", 0);
					rec.IsRightBoundary = (iRBType == 1 ? 1 : 0) != 0;
					rec.IsPartitioned = (iRBType < 0 ? 0 : 1) != 0;
					lstPartitionCopmpr.Add(rec);
				}

				return lstPartitionCopmpr;
			}
		}

		public static void Init()
		{
			// Only a SQL Server 2008 query is registered, tagged with version 10.0.
			tableIndexesCompressionSql = new Sql(typeof(TableIndexesCompressionTrl), "TableIndexesCompression", "Table indexes compression", Quest.Toad.SqlServer.Query.Tables.TableIndexesCompression2008, "SqlServer", "10.0");
		}

		private static Sql tableIndexesCompressionSql;
	}
}
