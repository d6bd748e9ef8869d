/*
 * Evaluates a check expression on the server by wrapping it in a SELECT inside a transaction that
 * is always rolled back, and returns the result through a live cache. Init builds two templates,
 * one that first switches to the named database and one for Azure with no USE, and registers both
 * in a shared static Sql object. Each constructor then overwrites the SQL of every registered
 * version with the template that fits its connection, filled with the database and expression
 * taken from the locator. The static factory returns null when the connection is missing or no
 * locator can be built.
 */
using System;
using System.Text;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using System.Data.SqlTypes;
using Quest.FastData;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Cache;

namespace Quest.Toad.SqlServer.Trl.Tables
{
	public sealed class TableCheckExpressionTrl : SSSqlTrl
	{
		private static Sql sqlStatement = new Sql(typeof(TableCheckExpressionTrl), "TableCheckExpressionTrl", "Check expression");
		private static StringBuilder _sbSql = new StringBuilder();
		private static StringBuilder _sbAzure = new StringBuilder();

		public static void Init()
		{
			// Editable query
			_sbSql.Length = 0;
			_sbSql.AppendLine("USE [{0}];");
			_sbSql.AppendLine("BEGIN TRANSACTION;");
			_sbSql.AppendLine("SELECT {1} AS resultValue");
			_sbSql.AppendLine("ROLLBACK TRANSACTION;");

			// Azure
			_sbAzure.Length = 0;
			_sbAzure.AppendLine("BEGIN TRANSACTION;");
			_sbAzure.AppendLine("SELECT {0} AS resultValue");
			_sbAzure.AppendLine("ROLLBACK TRANSACTION;");

			sqlStatement.Add(_sbSql.ToString(), "SqlServer", "8.0");
			sqlStatement.Add(_sbAzure.ToString(), "SqlAzure", "10.25");
		}

		public TableCheckExpressionTrl(string uri, IConnection conn):
			base(uri, conn)
		{
			// All versions are the same
            string sFinalSql; 
			foreach (Sql.SqlVersion version in sqlStatement.Versions)
			{
				sFinalSql = string.Empty;
				// sqlStatement is static, so these assignments replace the SQL that every instance
				// sharing it sees.
				if (Utils.IsAzure(Connection))
				{
					sFinalSql = string.Format(_sbAzure.ToString(), 
						/*0*/Parser.DatabaseObject);
				}
				else
				{
					// Closing brackets in the database name are doubled so that it stays inside [
					// ], for example my]db becomes [my]]db]; the expression is inserted as given.
					sFinalSql = string.Format(_sbSql.ToString(), 
						/*0*/Parser.Schema.Replace("]", "]]"),
						/*1*/Parser.DatabaseObject);
				}

				version.Sql = sFinalSql;
				version.OriginalSql = sFinalSql;
			}
            
			Sql = sqlStatement;
		}

        protected override object EncapsulateData(object data)
        {
			// Wraps the raw query result in a DBObjectLiveCache bound to this locator.
			object o = new DBObjectLiveCache(this, data);
            return o;
        }

		public static TableCheckExpressionTrl GetTableCheckExpressionTrl(IConnection connection, string database, string expression)
		{
			// 'Connection' maybe be null when local server instance of Toad 'Free'
			if (null == connection)
			{
				return null;
			}

			string trlTrigger = GetTableCheckExpressionTrlLocation(connection, database, expression);
			if (string.IsNullOrEmpty(trlTrigger))
			{
				return null;
			}

			TableCheckExpressionTrl trlObj = new TableCheckExpressionTrl(trlTrigger, connection);
			return trlObj;
		}

		private static string GetTableCheckExpressionTrlLocation(IConnection connection, string database, string expression)
		{
			// 'Connection' maybe be null when local server instance of Toad 'Free'
			if (null == connection)
			{
				return string.Empty;
			}

			// Get TRL-parser with ready to use 'connection.TypeTrl', 'database name' and 'expression'
			TrlParser tp = TrlHelper.GetParser(connection, database, expression);

			// Parser parameters --- begin
			tp.Type = "CheckExpressionTrl";
			// Parser parameters --- end

			return tp.Trl;
		}
	}
}
