/*
 * Tests for several of the plug-in's tools: the SQL 2000 plan-row converter, the binary
 * serializers for server types, the debugger setup checker, the file-move script builder and the
 * server log search. ToolsHost supplies a provider-made connection and hand-built result tables,
 * which each tool reads as it would read server output. Some tests reach non-public members by
 * reflection: the checker class by its full name, and the log view's grid and search fields. Each
 * test builds its own connection and view, so tests share no state except the serializer
 * registration that constructing SqlServerProvider brings about.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.SqlServer.Types;
using Quest.FastData;
using Quest.Toad.ConnectionManager;
using Quest.Toad.Db;
using Quest.Toad.ExplainPlan;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Norlera.SqlServerLogs;
using Quest.Toad.SqlServer.Norlera.StorageManagement.Data;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// What the host hands the plug-in's tools: a connection made by the provider (never opened)
	// and result tables.
	static class ToolsHost
	{
		public static SqlServerConnection Connection()
		{
			return new SqlServerProvider().CreateConnection(new SqlServerConnectMediator { FullInstanceName = "host\\inst", UserName = "u", Database = "db" });
		}

		/// <summary>
		/// Columns and types are paired by index, so types needs at least as many entries as
		/// columns. Each row must give its values in column order.
		/// </summary>
		public static FastTable Table(string[] columns, Type[] types, params object[][] rows)
		{
			FastTable table = new FastTable();
			for (int i = 0; i < columns.Length; i++)
				table.Columns.Add(columns[i], types[i]);
			foreach (object[] row in rows)
				table.AddRow(row);
			return table;
		}
	}

	// A SQL 2000 server returns its plan as rows; the rows are linked into a tree by NodeId and
	// Parent and written as the same plan XML.
	public class PlanRowsTests
	{
		static readonly string[] Columns = { "Rows", "Executes", "StmtText", "StmtId", "NodeId", "Parent", "PhysicalOp", "LogicalOp", "Argument", "TotalSubtreeCost", "Type", "EstimateExecutions" };
		static readonly Type[] Types = { typeof(SqlInt32), typeof(SqlInt32), typeof(SqlString), typeof(SqlInt32), typeof(SqlInt32), typeof(SqlInt32), typeof(SqlString), typeof(SqlString), typeof(SqlString), typeof(SqlDouble), typeof(SqlString), typeof(SqlDouble) };

		/// <summary>
		/// Rows, Executes, StmtId and EstimateExecutions are fixed at 1. A null physical makes both
		/// PhysicalOp and LogicalOp null, which marks a statement row.
		/// </summary>
		static object[] Row(string text, int node, int parent, string physical, string argument, double cost, string type)
		{
			return new object[] { new SqlInt32(1), new SqlInt32(1), new SqlString(text), new SqlInt32(1), new SqlInt32(node), new SqlInt32(parent),
				physical == null ? SqlString.Null : new SqlString(physical), physical == null ? SqlString.Null : new SqlString(physical),
				argument == null ? SqlString.Null : new SqlString(argument), new SqlDouble(cost), new SqlString(type), new SqlDouble(1) };
		}

		/// <summary>
		/// The command wraps the query in SET STATISTICS PROFILE ON/OFF, matching the batch that
		/// produces this row format. The converter must report success and add exactly one plan to
		/// the connection's PlanDataList, whose Xml is parsed here.
		/// </summary>
		static XElement Convert(params object[][] rows)
		{
			SqlServerConnection connection = ToolsHost.Connection();
			CommandResult result = new CommandResult(connection) { Result = ToolsHost.Table(Columns, Types, rows), Command = "SET STATISTICS PROFILE ON; \r\nSELECT a FROM T\r\n SET STATISTICS PROFILE OFF; " };
			Assert.True(new SqlServerExplain2K().AddActualExecutionPlan(result, false));
			return XElement.Parse(Assert.Single(connection.PlanDataList).Xml);
		}

		[Fact]
		public void RowsBecomeThePlanTree()
		{
			// The expected percentages match each operator's own cost (subtree cost minus its
			// child's) over the statement's 0.04. For Filter, 0.04 − 0.03 = 0.01 gives 25; for
			// Table Scan, 0.03 gives 75. The ArgumentWhere_h and ArgumentObject_h values are the
			// text inside the parentheses after "WHERE:" and "OBJECT:".
			XElement root = Convert(
				Row("SELECT a FROM T WHERE a = 1", 1, 0, null, null, 0.04, "SELECT"),
				Row("|--Filter(WHERE:([T].[a]=1))", 2, 1, "Filter", "WHERE:([T].[a]=(1))", 0.04, "PLAN_ROW"),
				Row("|--Table Scan(OBJECT:([db].[dbo].[T]))", 3, 2, "Table Scan", "OBJECT:([db].[dbo].[T])", 0.03, "PLAN_ROW"));
			XElement statement = Assert.Single(root.Elements("PlanElement"));
			// A statement row has no operator of its own and shows its type instead.
			Assert.Equal(new[] { "SELECT", "000.00" }, new[] { (string)statement.Attribute("operation"), (string)statement.Attribute("CostPercent") });
			XElement filter = Assert.Single(statement.Elements("PlanElement"));
			Assert.Equal(new[] { "Filter", "025.00", "[T].[a]=(1)" }, new[] { (string)filter.Attribute("operation"), (string)filter.Attribute("CostPercent"), (string)filter.Element("ArgumentWhere_h") });
			XElement scan = Assert.Single(filter.Elements("PlanElement"));
			Assert.Equal(new[] { "Table Scan", "075.00", "[db].[dbo].[T]" }, new[] { (string)scan.Attribute("operation"), (string)scan.Attribute("CostPercent"), (string)scan.Element("ArgumentObject_h") });
		}

		[Fact]
		public void RowWithUnknownParentGivesAnErrorPlan()
		{
			// Node 3 names parent 2, but no row has NodeId 2, so the tree cannot be linked.
			XElement root = Convert(
				Row("SELECT a FROM T", 1, 0, null, null, 0.03, "SELECT"),
				Row("|--Table Scan(OBJECT:([T]))", 3, 2, "Table Scan", "OBJECT:([T])", 0.03, "PLAN_ROW"));
			Assert.Equal("Parent ID invalid", (string)Assert.Single(root.Elements("PlanElement")).Attribute("error_h"));
		}
	}

	// Values of the server's own types are cached in binary through the serializers the plug-in
	// registers when it loads; each must read back what was written, nulls included.
	public class SerializerTests
	{
		/// <summary>
		/// The edge cases are a negative scaled decimal, a leap day with 997 ms, false, an
		/// apostrophe and a non-ASCII letter, bytes 0 and 255, SqlMoney's minimum, a hierarchyid, a
		/// typed null and DBNull.
		/// </summary>
		public static IEnumerable<object[]> Values()
		{
			yield return new object[] { new SqlDecimal(-12345.678m) };
			yield return new object[] { new SqlDateTime(2024, 2, 29, 23, 59, 59, 997) };
			yield return new object[] { new SqlBoolean(false) };
			yield return new object[] { new SqlString("O'Neil \u00e9") };
			yield return new object[] { new SqlBinary(new byte[] { 0, 255, 7 }) };
			yield return new object[] { new SqlMoney(-922337203685477.5808m) };
			yield return new object[] { new SqlGuid(new Guid("6F9619FF-8B86-D011-B42D-00C04FC964FF")) };
			yield return new object[] { SqlHierarchyId.Parse("/1/3/") };
			yield return new object[] { SqlInt32.Null };
			yield return new object[] { DBNull.Value };
		}

		[Theory]
		[MemberData(nameof(Values))]
		public void ValueReadsBackAsWritten(object value)
		{
			// Constructed only so the serializers are registered before the lookup below.
			new SqlServerProvider();
			// DBNull has no server type of its own, so it goes through the SqlString serializer.
			// This checks that the serializer writes it and reads it back as DBNull.
			Type type = value is DBNull ? typeof(SqlString) : value.GetType();
			FastSerialize serializer = FastSerialize.GetTypeSerializer(type);
			MemoryStream stream = new MemoryStream();
			Assert.True(serializer.Serialize(new BinaryWriter(stream), value));
			stream.Position = 0;
			Assert.Equal(value, serializer.Deserialize(new BinaryReader(stream)));
			// The reader must consume exactly what the writer produced, leaving no trailing bytes.
			Assert.Equal(stream.Length, stream.Position);
		}
	}

	// The debugger setup checker connects to the server's master database with the login the
	// user gives, and reads the server's version from @@VERSION.
	public class DebuggerCheckerTests
	{
		/// <summary>
		/// Looked up by full name; if the type is not found this is null and every Call fails.
		/// </summary>
		static readonly Type Checker = typeof(SqlServerProvider).Assembly.GetType("Quest.Toad.SqlServer.Debugger.Checker.PL.CheckPL");

		static object Call(string name, params object[] args)
		{
			return Checker.GetMethod(name, BindingFlags.Static | BindingFlags.Public).Invoke(null, args);
		}

		/// <summary>
		/// In the first case, trusted login leaves out User ID and Password. In the second, a
		/// password containing ';' is wrapped in double quotes so it stays one value.
		/// </summary>
		[Theory]
		[InlineData(true, "host\\inst", "u", "p", "Data Source=host\\inst;Initial Catalog=master;Integrated Security=True")]
		[InlineData(false, "host", "sa", "p;w", "Data Source=host;Initial Catalog=master;Integrated Security=False;User ID=sa;Password=\"p;w\"")]
		public void ConnectionStringUsesMasterAndTheGivenLogin(bool trusted, string server, string login, string password, string expected)
		{
			Assert.Equal(expected, Call("GetConnectionString", trusted, server, login, password));
		}

		/// <summary>
		/// The 2000 text has a double space, so matching has to tolerate it. Text with no known
		/// version maps to None.
		/// </summary>
		[Theory]
		[InlineData("Microsoft SQL Server 2005 - 9.00.1399.06 (Intel X86)", "SQLServer2005")]
		[InlineData("Microsoft SQL Server 2008 (SP1) - 10.0.2531.0 (X64)", "SQLServer2008")]
		[InlineData("Microsoft SQL Server  2000 - 8.00.2039 (Intel X86)", "SQLServer2K")]
		[InlineData("no version here", "None")]
		public void ServerVersionIsReadFromVersionText(string text, string expected)
		{
			Assert.Equal(expected, Call("GetServerVersion", text).ToString());
		}

		[Fact]
		public void ServerNameDropsTheInstance()
		{
			// A "." server name stands for the local machine, so ".\\inst" yields
			// Environment.MachineName.
			Assert.Equal(new[] { "host", "host", Environment.MachineName },
				new[] { "host\\inst", "host", ".\\inst" }.Select(i => Call("GetServerName", i)));
		}
	}

	// Moving database files in the storage view is scripted as: databases offline (once each),
	// the commented move commands, the new file paths, databases online.
	public class FileMoveScriptTests
	{
		/// <summary>
		/// Cloning makes the two records differ only in FilePath, which is what FileChange treats
		/// as the move.
		/// </summary>
		static FileChange Move(string database, string logical, string from, string to)
		{
			DiskListRecord original = new DiskListRecord { DatabaseName = database, LogicalFileName = logical, FilePath = from };
			DiskListRecord changed = (DiskListRecord)original.Clone();
			changed.FilePath = to;
			return new FileChange { OriginalRecord = original, ChangedRecord = changed };
		}

		[Fact]
		public void MovedFilesAreScriptedInFourSteps()
		{
			// Both files belong to Sales, so the per-database steps should appear once, not once
			// per file.
			FileChangesCollection changes = new FileChangesCollection(ToolsHost.Connection());
			changes.Add(Move("Sales", "Sales_Data", "C:\\Old\\O'Brien.mdf", "D:\\New\\O'Brien.mdf"));
			changes.Add(Move("Sales", "Sales_Log", "C:\\Old\\Sales.ldf", "E:\\Log\\Sales.ldf"));
			string script = changes.GetScript();
			int offline = script.IndexOf("ALTER DATABASE [Sales] SET OFFLINE");
			// Single quotes are doubled inside the SQL string literal, and each path is
			// double-quoted for the MOVE command.
			int move = script.IndexOf("EXEC xp_cmdshell 'MOVE \"C:\\Old\\O''Brien.mdf\" \"D:\\New\\O''Brien.mdf\"'");
			int modify = script.IndexOf("ALTER DATABASE [Sales] MODIFY FILE ( NAME = [Sales_Data], FILENAME = 'D:\\New\\O''Brien.mdf')");
			int online = script.IndexOf("ALTER DATABASE [Sales] SET ONLINE");
			Assert.True(offline >= 0 && offline < move && move < script.IndexOf("*/") && script.IndexOf("*/") < modify && modify < online, script);
			Assert.Contains("ALTER DATABASE [Sales] MODIFY FILE ( NAME = [Sales_Log], FILENAME = 'E:\\Log\\Sales.ldf')", script);
			// The first and last offline statements being at the same index proves it appears
			// exactly once for the two files.
			Assert.Equal(offline, script.LastIndexOf("ALTER DATABASE [Sales] SET OFFLINE"));
			// Single-user mode comes before the database goes offline, and multi-user mode is
			// restored after it comes back online.
			Assert.Contains("ALTER DATABASE [Sales] SET SINGLE_USER WITH ROLLBACK IMMEDIATE", script.Substring(0, offline));
			Assert.Contains("ALTER DATABASE [Sales] SET MULTI_USER WITH ROLLBACK IMMEDIATE", script.Substring(online));
		}

		[Fact]
		public void NoChangesGiveNoScript()
		{
			// An empty collection yields an empty string, not null.
			Assert.Equal(string.Empty, new FileChangesCollection(ToolsHost.Connection()).GetScript());
		}
	}

	// Find in a server log view moves the focus to the next row, after the focused one and then
	// from the top, whose message or date holds the text.
	public class LogSearchTests
	{
		/// <summary>
		/// With Ignore, "LOGIN" from row 0 finds row 1. With Match, "login" skips row 1's capital L
		/// and lands on row 2. The date "01-03" is found in row 2. Searching All for "server" from
		/// row 2 wraps to the top and finds row 0.
		/// </summary>
		[Theory]
		[InlineData(EnumColumnSearch.Message, EnumCaseIgnoreOrMatch.Ignore, "LOGIN", 0, 1)]
		[InlineData(EnumColumnSearch.Message, EnumCaseIgnoreOrMatch.Match, "login", 0, 2)]
		[InlineData(EnumColumnSearch.Date, EnumCaseIgnoreOrMatch.Ignore, "01-03", 0, 2)]
		[InlineData(EnumColumnSearch.All, EnumCaseIgnoreOrMatch.Ignore, "server", 2, 0)]
		public void FocusMovesToTheNextMatch(EnumColumnSearch column, EnumCaseIgnoreOrMatch match, string text, int focused, int expected)
		{
			using (SqlServerLogData view = new SqlServerLogData())
			{
				// The grid is a private field, reached by reflection to feed it a table.
				FieldInfo gridField = typeof(SqlServerLogData).GetField("grid", BindingFlags.Instance | BindingFlags.NonPublic);
				Quest.Toad.Grid.ToadGridControl grid = (Quest.Toad.Grid.ToadGridControl)gridField.GetValue(view);
				grid.DataSource = ToolsHost.Table(new[] { "LogDate", "ProcessInfo", "Text" }, new[] { typeof(string), typeof(string), typeof(string) },
					new object[] { "2024-01-01 10:00", "Server", "Server started" },
					new object[] { "2024-01-02 11:00", "Logon", "Login failed for user 'sa'" },
					new object[] { "2024-01-03 12:00", "Logon", "login succeeded" });
				DevExpress.XtraGrid.Views.Grid.GridView rows = (DevExpress.XtraGrid.Views.Grid.GridView)grid.GridControl.MainView;
				// Focus is set first because the search starts after the focused row.
				rows.FocusedRowHandle = focused;
				SearchProperties search = (SearchProperties)typeof(SqlServerLogData).GetField("_searchProperties", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
				search.SearchStr = text;
				search.EnumCase = match;
				search.EnumColumn = column;
				// A search that finds nothing says so in a dialog; the timer closes it so the test fails instead of waiting.
				using (System.Windows.Forms.Timer close = new System.Windows.Forms.Timer { Interval = 3000 })
				{
					// The tick can only fire while a message loop runs, such as the not-found
					// dialog's own loop. It closes that dialog so ExecuteSearch returns, and the
					// focus check then fails.
					close.Tick += (s, e) => { foreach (var f in System.Windows.Forms.Application.OpenForms.OfType<Quest.Toad.Gui.Confirmations.ConfirmationForm>().ToArray()) f.Close(); };
					close.Start();
					view.ExecuteSearch();
				}
				Assert.Equal(expected, rows.FocusedRowHandle);
			}
		}
	}
}
