using System;
using System.Reflection;
using System.Text;
using Quest.Toad.ConnectionManager;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Operators;
using Quest.Toad.Trl;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// The objects an editor scripts live on a connection the provider makes; no server is reached
	// while a script is built.
	static class Editors
	{
		public static readonly string NL = Environment.NewLine;
		static readonly SqlServerProvider Provider = new SqlServerProvider();

		public static ITrl Trl(string type, string database, string name, string owner)
		{
			var connection = Provider.CreateConnection(new SqlServerConnectMediator());
			return Provider.Scheme.ImplementTrl(type, database, name, null, owner, connection);
		}

		public static void Set(object target, string property, object value)
		{
			target.GetType().GetProperty(property).SetValue(target, value);
		}
	}

	// ScriptUtils: the name quoting and batch endings every editor's script is built from.
	public class ScriptUtilsTests
	{
		static readonly string NL = Editors.NL;

		[Theory]
		[InlineData("Sales", "dbo", "Orders", true, "[Sales].[dbo].[Orders]")]
		[InlineData("Sales", "", "Orders", true, "[Sales]..[Orders]")]
		[InlineData("Sales", "dbo", "Orders", false, "[Sales]..[Orders]")]
		[InlineData(null, "dbo", "Orders", false, "[Orders]")]
		[InlineData(null, "d]bo", "Or]ders", true, "[d]]bo].[Or]]ders]")]
		[InlineData(null, "dbo", "", true, "[dbo].[]")]
		public void NamesAreBracketedAndQualifiedByTheOptions(string database, string owner, string name, bool schemaQualify, string expected)
		{
			var options = new ScriptOptions { SchemaQualifyEnabled = schemaQualify };
			Assert.Equal(expected, ScriptUtils.EncloseInSquareBrackets(database, owner, name, options));
		}

		[Theory]
		[InlineData("SELECT 1", true, "SELECT 1\nGO\n")]
		[InlineData("SELECT 1\ngo  ", true, "SELECT 1\ngo  \n")]
		[InlineData("EXEC CARGO", true, "EXEC CARGO\nGO\n")]
		[InlineData("GO", true, "GO\n")]
		[InlineData("SELECT 1", false, "SELECT 1")]
		public void BatchSeparatorIsAddedOnceOnItsOwnLine(string script, bool separatorEnabled, string expected)
		{
			var sb = new StringBuilder(script.Replace("\n", NL));
			ScriptUtils.AppendGoCommand(sb, new ScriptOptions { BatchSeparatorEnabled = separatorEnabled });
			Assert.Equal(expected.Replace("\n", NL), sb.ToString());
		}

		[Theory]
		[InlineData(false, "ALTER DATABASE [Sa]]les] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;\nGO\n")]
		[InlineData(true, "IF DB_ID(N'Sa]les') IS NOT NULL\n  ALTER DATABASE [Sa]]les] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;\nGO\n")]
		public void SingleUserStatementRollsBackOthers(bool checkForExists, string expected)
		{
			Assert.Equal(expected.Replace("\n", NL), ScriptUtils.GenerateSetSingleUserDatabaseAndGo("Sa]les", new ScriptOptions(), checkForExists));
		}

		[Fact]
		public void SessionSettingsStandInTheirOwnBatches()
		{
			Assert.Equal("SET ANSI_NULLS ON;" + NL + "GO" + NL + "SET QUOTED_IDENTIFIER OFF;" + NL + "GO",
				ScriptUtils.GetAnsiNullQuotedIdentifierScript(true, false, new ScriptOptions()));
		}

		[Fact]
		public void SqueezedScriptLosesBlankLines()
		{
			Assert.Equal("A\nB;", ScriptUtils.SqueezeScript("\r\n\r\nA\n\n\nB\n;"));
		}

		[Theory]
		[InlineData("TABLE", "(SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[sa]]les].[Orders]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)")]
		[InlineData("VIEW", "(SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[sa]]les].[Orders]') AND OBJECTPROPERTY(id, N'IsView') = 1)")]
		public void ExistenceCheckNamesTheObjectOfTheLocation(string type, string expected)
		{
			Assert.Equal(expected, ScriptUtils.GetIfExistsClause(Editors.Trl(type, "Shop", "Orders", "sa]les")));
		}
	}

	// Column scripts: a column's line in the definition of a function's returned table.
	public class ColumnScriptTests
	{
		// A column made without the script form of its default (as the columns of a returned table loaded from the server are)
		// is scripted with its default as it is held.
		[Fact]
		public void DefaultOfAReturnedTablesColumnIsScripted()
		{
			var connection = StartTests.NewConnection();
			var column = new Doe.Common.Columns.ColumnProperties2(connection, () => "Sales", null, true, EnumActionType.Alter,
				new Doe.Common.DataTypes.DataTypeClass2(connection, () => "Sales", null, true, EnumDataTypeStandard.int_));
			column.ColumnName = "Qty";
			column.DefaultValueOrBinding = "((0))";
			string script = Doe.Common.Columns.ColumnProperties2.GetScriptColumn(column, new StringBuilder(), new ScriptOptions()).ToString();
			Assert.Equal("[Qty] int DEFAULT ((0)) NULL", script);
		}
	}
}
