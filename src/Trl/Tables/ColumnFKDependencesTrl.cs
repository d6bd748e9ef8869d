/*
 * Groups foreign key dependency rows of one table by column name. The nested list node runs the
 * shared query for a database, owner and table. It buckets the result rows by their first column,
 * and each bucket becomes one ColumnFKDependencesTrl carrying that column's rows.
 * GetColumnFKDependencesTrl builds the list node for a table, keeps only the requested column, and
 * returns that column's node or null. Init registers one query text per server family and version.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    public sealed class ColumnFKDependencesTrl : BaseTrl
    {
		private static Sql sqlStatement = new Sql(typeof(ColumnFKDependencesTrl), "ColumnFKDependences", "List column foreign key dependences");
		/// <summary>
		/// The result rows whose first column matches this node's name, in the order the query
		/// returned them.
		/// </summary>
		private List<FastRow> rows;

		internal sealed class ColumnFKDependencesListTrl : SqlTrlWithListener
		{
			public ColumnFKDependencesListTrl(string uri, IConnection conn) : base(uri, conn)
			{
				// The constructor reads the shared Sql object, so Init must have added its texts
				// first.
				Sql = sqlStatement;
				Parameters = new object[]{
					new SqlParameter("@DatabaseName", Parser.Schema), 
					new SqlParameter("@owner", Parser.Extra[1]),
					new SqlParameter("@table", Parser.DatabaseObject) 
				};
			}

			public override TrlCollection GetTrls()
			{
				return GetTrls(null);
			}

			public TrlCollection GetTrls(string justName)
			{
				FastTable table = FastTable;
				TrlCollection trls = new TrlCollection();
				if (table != null)
				{
					// A sorted dictionary keys the groups, so children come out in name order. For
					// example, rows named "B", "A", "B" give child "A" with one row, then "B" with
					// two. A null first-column value would make the dictionary lookup throw.
					SortedDictionary<string, List<FastRow>> dic = new SortedDictionary<string, List<FastRow>>();
					foreach (FastRow row in FastTable)
					{
						string name = row[0] as string;
						// A null justName keeps every row; otherwise only rows whose name equals
						// it exactly, case-sensitively, are kept.
						if (justName == null || name == justName)
						{
							List<FastRow> rowsList;
							if (dic.ContainsKey(name))
							{
								rowsList = dic[name];
							}
							else
							{
								rowsList = dic[name] = new List<FastRow>();
							}
							rowsList.Add(row);
						}
					}
					foreach (KeyValuePair<string, List<FastRow>> pair in dic)
					{
						// The column name is encoded before it is appended, so it forms a single
						// path segment below the list location.
						trls.Add(new ColumnFKDependencesTrl(Location + "/" + TrlParser.Encode(pair.Key), Connection, pair.Value));
					}
				}
				return trls;
			}
		}

        private ColumnFKDependencesTrl(string location, IConnection connection, List<FastRow> rows)
            : base(location, connection)
        {
			this.rows = rows;
        }

		public static void Init()
		{
			// The 2K text applies from SQL Server 8.0, the 2005 text from 9.0 and the Azure text
			// from SqlAzure 10.25.
			sqlStatement.Add(Query.Tables.ColumnFKDependences2K, "SqlServer", "8.0");
			sqlStatement.Add(Query.Tables.ColumnFKDependences2005, "SqlServer", "9.0");
			sqlStatement.Add(Query.Tables.AzureColumnFKDependences1_0, "SqlAzure", "10.25");
		}

		public List<FastRow> Rows
		{
			get
			{
				return rows;
			}
		}

		public static ColumnFKDependencesTrl GetColumnFKDependencesTrl(IConnection connection, string database, string owner, string tableName, string columnName)
		{
			ColumnFKDependencesListTrl listTrl = new ColumnFKDependencesListTrl(GetColumnFKDependencesListTrlLocation(connection, database, owner, tableName, columnName), connection);
			// Filtering by columnName leaves at most one group, so the first child is the only
			// one; with none, null is returned.
			foreach (ColumnFKDependencesTrl trl in listTrl.GetTrls(columnName))
			{
				return trl;
			}
			return null;
		}

		public static string GetColumnFKDependencesListTrlLocation(IConnection connection, string database, string owner, string tableName, string columnName)
		{
			TrlParser parser = TrlHelper.GetParser(connection, database, owner, tableName);
			parser.Type = "TABLE";
			// The list location is the table location with type "TABLE" plus "/COLUMNDEPEND".
			return parser.Trl + "/COLUMNDEPEND";
		}
    }
}
