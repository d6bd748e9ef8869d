/*
 * Adapts the generic query-builder engine to the SQL Server dialect. Each function-list override
 * takes the base engine's output and patches the entries whose spelling differs in SQL Server,
 * such as Stddev to Stdev and SUBSTR with FROM and FOR to SUBSTRING with commas. BuildTableName
 * resolves the name of a diagram table from the ITrl kept in its Tag. The create-table-as methods
 * build SELECT INTO statements, which IsCreateTableAsSupported switches off for SqlAzure
 * connections.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Quest.Toad.Db;
using Quest.Toad.QueryBuilder;
using Quest.Toad.ModelerDrawing.DrawingControls;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer
{
	[ Serializable() ]
	public sealed class SqlEngineSqlServer : SqlEngine
	{
		public SqlEngineSqlServer() : base()
		{
		}

		/// <summary>
		/// Replaces the base list's Stddev entry in place; the list is left unchanged when that
		/// entry is missing.
		/// </summary>
		public override ArrayList AggregateFunctions(IConnection connection, bool stringFunctions)
		{
			var result = base.AggregateFunctions(connection, stringFunctions);
			int pos = result.IndexOf("Stddev");
			if( pos >= 0 )
				result[pos] = "Stdev";
			return result;
		}

		/// <summary>
		/// Pairs with AggregateFunctions, mapping the renamed display entry Stdev to STDEV with a
		/// {0} column placeholder; every other name falls back to the base mapping.
		/// </summary>
		public override string AggregateFunctionDisplayToSql(IConnection connection, string function)
		{
			if (function == "Stdev")
				return "STDEV({0})";
			return base.AggregateFunctionDisplayToSql(connection, function);
		}

		/// <summary>
		/// The $...$ tokens are template placeholders; the final Sort puts the appended entries
		/// into alphabetical order.
		/// </summary>
		public override ArrayList ScalarFunctions(IConnection connection)
		{
			var result = base.ScalarFunctions(connection);
			
			result.Add("CONVERT($Datatype$, $Fieldname$)");
			int pos = result.IndexOf("STDDEV($Fieldname$)");
			if ( pos >= 0 )
				result[pos] = "STDEV($Fieldname$)";
			pos = result.IndexOf("SUBSTR($Fieldname$ FROM $StartPos$ FOR $Length$)");
			if (pos >= 0)
				result[pos] = "SUBSTRING($Fieldname$, $StartPos$, $Length$)";
			//	SQL Server does not support LTRIM or RTRIM with parameters
			result.Remove("TRIM($Fieldname$)");
			result.Add("LTRIM($Fieldname$)");
			result.Add("RTRIM($Fieldname$)");
			//	SQL Server LEN ignores trailing spaces.  Good for some things, bad for others.
			//	We have DATALENGTH anyway so I'm not going to introduce a new function for this one weird case.
			result.Add("LEN($Fieldname$)");

			result.Sort();
			return result;
		}

		public override string BuildTableName(TableObject table, ITrlScheme quotingScheme)
		{
			// Tag must hold an ITrl or null, because any other type makes this cast throw.
			ITrl trl = (ITrl)(table.Tag);

			if (trl == null)
				return table.Name;

			// Toad views supply their own quoted name and skip the scheme logic entirely.
			if (trl is Quest.Toad.VirtualViews.ToadView.ToadViewTrl)
			{
				return ((Quest.Toad.VirtualViews.ToadView.ToadViewTrl)(trl)).QuotedName;
			}
			else
			{

				// A non-null quoting scheme that asks for the schema formats the whole name
				// itself.
				if (quotingScheme != null && this.IncludeSchema(quotingScheme))
					return quotingScheme.GetObjectName(trl, quotingScheme);

				TrlScheme scheme = TrlScheme.SchemeHandler(trl.Parser.Scheme);

				string name = table.Name;
				// With the schema included and Parser.Extra set, Extra[1] adds a database part;
				// for example, owner dbo, Extra[1] Sales and table Orders give dbo.Sales.Orders,
				// each part as GetSqlName returns it.
				if (IncludeSchema(quotingScheme))
				{
					string owner = scheme.GetSqlName(trl.Connection, SchemaName(trl));

					if (trl.Parser.Extra != null)
					{
						string db = trl.Parser.Extra[1];
						name = scheme.GetSqlName(trl.Connection, db) + "." + scheme.GetSqlName(trl.Connection, name);
					}

					return owner + "." + name;
				}
				return scheme.GetSqlName(trl.Connection, name);
			}
		}

		public override string GetCreateTableAsStatement(SelectClauses selectClause, IConnection connection)
		{
			// The doubled braces come out of String.Format as {{Unquote(:Table_Name)}}, which
			// stays in the text as a placeholder; empty clauses leave only extra spaces.
			return string.Format( "SELECT {0} {1} INTO {{{{Unquote(:Table_Name)}}}} \nFROM {2} {3} {4} {5} {6}",
					selectClause.DistinctClause, 
					selectClause.ColumnsClause,
					selectClause.TablesClause, 
					selectClause.WhereClause, 
					selectClause.GroupByClause, 
					selectClause.HavingClause, 
					selectClause.OrderByClause);
		}

		public override string GetCreateTableAsStatement(IConnection connection, string query)
		{
			// The query is wrapped as a derived table aliased SUBQUERY, since a derived table in
			// FROM needs an alias.
			return string.Format("SELECT * INTO {{{{Unquote(:Table_Name)}}}} \nFROM (\n{0}) SUBQUERY", query);
		}

		public override bool IsCreateTableAsSupported(IConnection connection)
		{
			// The check compares the connection type name, ignoring case; every other type returns
			// true.
			if (connection.Type.Equals("SqlAzure", StringComparison.InvariantCultureIgnoreCase))
			{
				/* 'CREATE  TABLE..AS SELECT' statement not supported in SQL Azure
				 * http://www.microsoft.com/en-in/download/details.aspx?id=11652
				 */
				return false;
			}
			else
			{
				return true;
			}
		}
	
	}
}
