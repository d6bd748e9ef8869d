// Stand-in for the host's query builder: the SQL engine a platform adapts, the clauses of a built query, and SQL text evaluation.
using System;
using System.Collections;
using Quest.Toad.Db;
using Quest.Toad.ModelerDrawing.DrawingControls;
using Quest.Toad.Trl;

namespace Quest.Toad.QueryBuilder
{
	public static class SqlBuilder
	{
		/// <summary>The statement as it is sent to the server: the host's {{...}} macros expanded with the connection's scheme.</summary>
		public static string EvaluateSql(IConnection connection, string sql)
		{
			Connection c = connection as Connection;
			if (c == null || sql == null) return sql;
			using (System.Data.IDbCommand cmd = c.CreateCommand(c.DbWithoutTransaction(), null))
			{
				c.PrepareMacros(cmd, sql);
				return cmd.CommandText;
			}
		}
	}

	/// <summary>The clauses of a query the builder made.</summary>
	[Serializable]
	public class SelectClauses
	{
		public string DistinctClause { get; set; } = string.Empty;
		public string ColumnsClause { get; set; } = string.Empty;
		public string TablesClause { get; set; } = string.Empty;
		public string WhereClause { get; set; } = string.Empty;
		public string GroupByClause { get; set; } = string.Empty;
		public string HavingClause { get; set; } = string.Empty;
		public string OrderByClause { get; set; } = string.Empty;
	}

	/// <summary>
	/// The SQL the query builder writes: function lists, table names and "create table as" text.
	/// A platform's engine adjusts them.
	/// </summary>
	[Serializable]
	public class SqlEngine
	{
		public SqlEngine() { }

		/// <summary>The aggregate functions offered, by display name.</summary>
		public virtual ArrayList AggregateFunctions(IConnection connection, bool stringFunctions)
		{
			ArrayList list = new ArrayList { "Count", "Min", "Max" };
			if (!stringFunctions) list.AddRange(new[] { "Sum", "Avg", "Stddev", "Variance" });
			return list;
		}

		/// <summary>The SQL of an aggregate, with {0} for its argument.</summary>
		public virtual string AggregateFunctionDisplayToSql(IConnection connection, string function)
		{
			return function.ToUpperInvariant() + "({0})";
		}

		/// <summary>The scalar functions offered; $Fieldname$ and the like are filled in by the user.</summary>
		public virtual ArrayList ScalarFunctions(IConnection connection)
		{
			return new ArrayList
			{
				"ABS($Fieldname$)", "LOWER($Fieldname$)", "UPPER($Fieldname$)", "TRIM($Fieldname$)",
				"STDDEV($Fieldname$)", "SUBSTR($Fieldname$ FROM $StartPos$ FOR $Length$)", "COALESCE($Fieldname$, $Value$)"
			};
		}

		/// <summary>Whether table names are written with their schema (owner).</summary>
		protected virtual bool IncludeSchema(ITrlScheme quotingScheme) { return true; }

		/// <summary>The schema (owner) part of an object's location.</summary>
		protected virtual string SchemaName(ITrl trl)
		{
			return BaseTrl.OwnerOf(trl.Parser);
		}

		public virtual string BuildTableName(TableObject table, ITrlScheme quotingScheme)
		{
			ITrl trl = table.Tag as ITrl;
			if (trl == null || quotingScheme == null) return table.Name;
			return quotingScheme.GetObjectName(trl, quotingScheme);
		}

		public virtual bool IsCreateTableAsSupported(IConnection connection) { return false; }

		public virtual string GetCreateTableAsStatement(SelectClauses selectClause, IConnection connection)
		{
			return string.Format("CREATE TABLE {{{{Unquote(:Table_Name)}}}} AS SELECT {0} {1} FROM {2} {3} {4} {5} {6}",
				selectClause.DistinctClause, selectClause.ColumnsClause, selectClause.TablesClause, selectClause.WhereClause,
				selectClause.GroupByClause, selectClause.HavingClause, selectClause.OrderByClause);
		}

		public virtual string GetCreateTableAsStatement(IConnection connection, string query)
		{
			return string.Format("CREATE TABLE {{{{Unquote(:Table_Name)}}}} AS {0}", query);
		}
	}
}
