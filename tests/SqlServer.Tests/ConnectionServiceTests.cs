using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Exceptions;
using Quest.Toad.ExplainPlan;
using Quest.Toad.Notification;
using Quest.Toad.Parser;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// Execution plans: the estimated plan the host asks the connection for, and the actual plan that comes back with a
	// statement's results, are read from the server's showplan XML into the host's plan tree.
	public class ExecutionPlanTests
	{
		internal const string Plan =
			"<ShowPlanXML xmlns=\"http://schemas.microsoft.com/sqlserver/2004/07/showplan\" Version=\"1.1\" Build=\"10.50.1600.1\"><BatchSequence><Batch><Statements>" +
			"<StmtSimple StatementText=\"SELECT c FROM T WHERE a = @a\" StatementId=\"1\" StatementCompId=\"1\" StatementType=\"SELECT\" StatementSubTreeCost=\"0.5\" StatementEstRows=\"10\">" +
			"<QueryPlan CachedPlanSize=\"16\">" +
			"<MissingIndexes><MissingIndexGroup Impact=\"85.3\"><MissingIndex Database=\"[db]\" Schema=\"[dbo]\" Table=\"[T]\">" +
			"<ColumnGroup Usage=\"INEQUALITY\"><Column Name=\"[b]\" ColumnId=\"2\" /></ColumnGroup>" +
			"<ColumnGroup Usage=\"INCLUDE\"><Column Name=\"[c]\" ColumnId=\"3\" /></ColumnGroup>" +
			"<ColumnGroup Usage=\"EQUALITY\"><Column Name=\"[a]\" ColumnId=\"1\" /></ColumnGroup>" +
			"</MissingIndex></MissingIndexGroup></MissingIndexes>" +
			"<RelOp NodeId=\"0\" PhysicalOp=\"Nested Loops\" LogicalOp=\"Inner Join\" EstimateRows=\"10\" EstimateIO=\"0\" EstimateCPU=\"0.0001\" AvgRowSize=\"11\" EstimatedTotalSubtreeCost=\"0.5\" Parallel=\"0\" EstimateRebinds=\"0\" EstimateRewinds=\"0\">" +
			"<OutputList><ColumnReference Database=\"[db]\" Schema=\"[dbo]\" Table=\"[T]\" Alias=\"[t]\" Column=\"c\" /></OutputList>" +
			"<NestedLoops Optimized=\"0\">" +
			"<RelOp NodeId=\"1\" PhysicalOp=\"Index Seek\" LogicalOp=\"Index Seek\" EstimateRows=\"10\" EstimateIO=\"0.003\" EstimateCPU=\"0.0001\" AvgRowSize=\"11\" EstimatedTotalSubtreeCost=\"0.3\" Parallel=\"0\" EstimateRebinds=\"2\" EstimateRewinds=\"3\">" +
			"<OutputList /><IndexScan Ordered=\"1\"><DefinedValues /><Object Database=\"[db]\" Schema=\"[dbo]\" Table=\"[T]\" Index=\"[IX_T]\" Alias=\"[t]\" />" +
			"<Predicate><ScalarOperator ScalarString=\"[db].[dbo].[T].[a] as [t].[a]=[@a]\" /></Predicate></IndexScan></RelOp>" +
			"<RelOp NodeId=\"2\" PhysicalOp=\"Table Scan\" LogicalOp=\"Table Scan\" EstimateRows=\"1\" EstimateIO=\"0.003\" EstimateCPU=\"0.0001\" AvgRowSize=\"9\" EstimatedTotalSubtreeCost=\"0.1\" Parallel=\"0\" EstimateRebinds=\"0\" EstimateRewinds=\"0\">" +
			"<OutputList /><TableScan Ordered=\"0\"><DefinedValues /><Object Database=\"[db]\" Schema=\"[dbo]\" Table=\"[U]\" /></TableScan></RelOp>" +
			"</NestedLoops></RelOp></QueryPlan></StmtSimple></Statements></Batch></BatchSequence></ShowPlanXML>";

		// The plan's answer: the showplan column after the statement's own rows.
		private const string Showplan = "\n\nMicrosoft SQL Server 2005 XML Showplan nvarchar\n" + Plan + "\n";

		// The host's estimated plan: the connection switches SHOWPLAN_XML on, sends the statement, switches it off and
		// gives the plan tree; the host saves it to a plan file.
		[Fact]
		public void EstimatedPlanIsShownAndSaved()
		{
			using (var server = new TestServer("^SELECT c FROM T WHERE a = 1$" + Showplan))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				Assert.True(connection.CanExplain());
				XElement plan = XElement.Parse(connection.GenerateExplainPlan("SELECT c FROM T WHERE a = 1", "Sales", null));
				Assert.Equal(new[] { "SELECT", "Nested Loops", "Index Seek", "Table Scan" }, plan.Descendants("PlanElement").Select(e => (string)e.Attribute("operation") is string op && op.Length > 0 ? op : (string)e.Element("Type")));
				Assert.Equal(0.5, connection.TotalCost);
				string[] sent = server.Statements.SkipWhile(s => !s.StartsWith("SET SHOWPLAN_XML ON")).ToArray();
				Assert.Equal(new[] { "SET SHOWPLAN_XML ON ", "SELECT c FROM T WHERE a = 1", "SET SHOWPLAN_XML OFF" }, sent.Distinct());

				string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
				try
				{
					connection.SaveExplainPlan(file);
					XElement saved = XElement.Load(file);
					Assert.Equal("SELECT c FROM T WHERE a = 1", (string)saved.Element("Sql"));
					Assert.Equal("SqlServer", (string)saved.Element("Provider"));
					Assert.Equal(4, saved.Element("XPLAN").Descendants("PlanElement").Count());
					Assert.Contains("<ColumnDefs>", (string)saved.Element("ColDefs"));
				}
				finally
				{
					File.Delete(file);
				}
			}
		}

		// A statement the server can't plan gives the plan of its error.
		[Fact]
		public void StatementTheServerRefusesGivesAnErrorPlan()
		{
			using (var server = new TestServer("^SELECT c FROM Nowhere$\nerror 208 16 Invalid object name 'Nowhere'.\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				XElement plan = XElement.Parse(connection.GenerateExplainPlan("SELECT c FROM Nowhere", "Sales", null));
				Assert.StartsWith("Invalid object name &#39;Nowhere&#39;.", (string)Assert.Single(plan.Elements("PlanElement")).Attribute("error_h"));
				Assert.Contains("SET SHOWPLAN_XML OFF", server.Statements);
			}
		}

		// The host runs the statement the connection wraps in SET STATISTICS XML and hands each result set to the
		// connection, which takes the plan's set as the actual plan.
		private static ActualPlanData RunWithActualPlan(string statement)
		{
			using (var server = new TestServer("SET STATISTICS XML ON.*" + statement.Replace("(", "\\(") + "\n\nc int\n1" + Showplan))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				string command = connection.IncludeActualExecutionPlan(statement);
				var plans = new List<bool>();
				using (IDataReader reader = connection.Query(command))
				{
					do
					{
						FastTable table = connection.CreateTable(reader, new FastReadOptions());
						plans.Add(connection.AddActualExecutionPlan(new CommandResult(connection) { Result = table, Command = command }, false));
					}
					while (reader.NextResult());
				}
				Assert.Equal(new[] { false, true }, plans);
				Assert.Contains(command, server.Statements);
				return Assert.Single(connection.PlanDataList);
			}
		}

		// The plan tree: each step with its own cost and share, the recorded statement without the wrapper.
		[Fact]
		public void ActualPlanBecomesTheHostPlanTree()
		{
			ActualPlanData data = RunWithActualPlan("SELECT c FROM T WHERE a = 1");
			Assert.Equal("SELECT c FROM T WHERE a = 1", data.Sql);
			Assert.Equal(0.5, data.TotalCost);
			XElement root = XElement.Parse(data.Xml);
			XElement statement = Assert.Single(root.Elements("PlanElement"));
			Assert.Equal("SELECT c FROM T WHERE a = @a", (string)statement.Element("Text"));
			Assert.Equal("SELECT", (string)statement.Element("Type"));
			XElement join = Assert.Single(statement.Elements("PlanElement"));
			Assert.Equal(new[] { "2", "1", "Nested Loops", "Inner Join", "[db].[dbo].[T] [t].c" },
				new[] { (string)join.Attribute("id"), (string)join.Attribute("pid"), (string)join.Attribute("operation"), (string)join.Element("LogicalOperator_h"), (string)join.Element("OutputList") });
			// 0.5 less the children's 0.3 and 0.1 is this step's own cost, a fifth of the plan.
			Assert.Equal(new[] { "0.100000000", "020.00" }, new[] { (string)join.Attribute("Cost"), (string)join.Attribute("CostPercent") });
			XElement[] steps = join.Elements("PlanElement").ToArray();
			Assert.Equal(new[] { "Index Seek", "Table Scan" }, steps.Select(s => (string)s.Attribute("operation")));
			Assert.Equal(new[] { "3", "2", "6.00", "060.00" },
				new[] { (string)steps[0].Attribute("id"), (string)steps[0].Attribute("pid"), (string)steps[0].Attribute("EstimateExecutions"), (string)steps[0].Attribute("CostPercent") });
			Assert.Equal("[db].[dbo].[T].[a] as [t].[a]=[@a]", (string)steps[0].Element("ArgumentWhere_h"));
			// The object an operator reads is shown with its alias, as column references are.
			Assert.Equal("[db].[dbo].[T] [t].[IX_T]", (string)steps[0].Element("ArgumentObject_h"));
			Assert.Equal("[db].[dbo].[U]", (string)steps[1].Element("ArgumentObject_h"));
			Assert.NotNull(root.Element("MissingIndexes"));
		}

		// The plan's missing index is suggested with its equality columns first, and its impact is told.
		[Fact]
		public void MissingIndexIsSuggestedEqualityColumnsFirst()
		{
			XElement missing = XElement.Parse(RunWithActualPlan("SELECT c FROM T WHERE a = 1").Xml).Element("MissingIndexes").Elements().Single();
			SqlServerExplain explain = new SqlServerExplain();
			ExplainIndexInfo index = Assert.Single(explain.GetMissingIndexesFromXml(missing, null));
			Assert.Equal(new[] { "db", "dbo", "T" }, new[] { index.DatabaseName, index.SchemaName, index.ParentName });
			Assert.Equal("dbo.T (a, b) INCLUDE (c)", index.Description);
			Assert.Equal("Missing index implact is 85.3%", explain.GetMissingIndexesImpactMessageFromXml(missing, null));
		}
	}

	// The results of a statement, read as the host's grids read them: the server's types kept as the plug-in maps them.
	public class ResultReadingTests
	{
		[Fact]
		public void ResultKeepsTheServersTypes()
		{
			using (var server = new TestServer("^SELECT \\* FROM dbo\\.Orders$\n\nId int\tCustomer nvarchar\tPlaced datetime\tTotal decimal(10,2)\tStamp varbinary\tPaid bit\n" +
				"1\tO'Neil\t2024-05-01 10:30:00.000\t12.50\t0x0AFF\t1\n2\tNULL\t2024-05-02 08:00:00.000\tNULL\t0x00\t0\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			using (IDataReader reader = connection.Query("SELECT * FROM dbo.Orders"))
			{
				FastTable table = connection.CreateTable(reader, new FastReadOptions());
				Assert.Equal(new[] { typeof(int), typeof(string), typeof(DateTime), typeof(SqlDecimal), typeof(SqlBinary), typeof(bool) },
					table.Columns.Cast<FastColumn>().Select(c => c.DataType));
				Assert.Equal(new object[] { 1, "O'Neil", new DateTime(2024, 5, 1, 10, 30, 0), new SqlDecimal(12.50m), new SqlBinary(new byte[] { 10, 255 }), true }, table.Rows[0].ItemArray);
				Assert.Equal(SqlDecimal.Null, table.Rows[1]["Total"]);
				Assert.Equal("0x0AFF", SqlServerConnection.ConvertSqlBinaryToString(new System.Data.SqlClient.SqlParameter { Value = table.Rows[0]["Stamp"] }));
				Assert.True(connection.CreateDataTable(table).ExtendedProperties.ContainsKey("HasCustom"));
			}
		}
	}

	// Transactions of a connection that doesn't commit on its own: the server's implicit transactions are switched on,
	// and the host's commit and rollback end every open transaction.
	public class TransactionTests
	{
		[Fact]
		public void ManualCommitUsesImplicitTransactions()
		{
			using (var server = new TestServer("^SELECT @@TRANCOUNT$\n\n int\n1\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				connection.AutoCommit = false;
				IDbConnection session = connection.Db();
				Assert.True(connection.HasExistingTransaction(session));
				connection.RollbackConnection(session);
				connection.Db();
				connection.CommitConnection(session);
				connection.AutoCommit = true;
				connection.Db();
				Assert.Equal(new[] { "SET IMPLICIT_TRANSACTIONS ON", "SELECT @@TRANCOUNT", "WHILE @@TRANCOUNT > 0 ROLLBACK", "WHILE @@TRANCOUNT > 0 COMMIT", "SET IMPLICIT_TRANSACTIONS OFF WHILE @@TRANCOUNT > 0 COMMIT" },
					server.Statements.SkipWhile(s => s != "SELECT DB_NAME()").Skip(1));
			}
		}
	}

	// The connection's current database: changed with USE on the connection's session, read back from the session.
	public class CurrentDatabaseTests
	{
		[Fact]
		public void ConnectionChangesItsDatabase()
		{
			using (var server = new TestServer())
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				IDbConnection session = connection.Db();
				Assert.Equal("Sales", connection.CurrentSchema(session));
				Assert.False(connection.TryChangeConnectionSchema(session, "Sales"));
				Assert.True(connection.TryChangeConnectionSchema(session, "Orders"));
				Assert.Equal("Orders", connection.CurrentSchema(session));
				Assert.Equal("use [Orders]", server.Statements.Last());
				Assert.True(connection.SpecifiedDefault);
			}
		}
	}

	// Errors and messages of the server: the host's advanced error handling queues a statement's errors, messages go to
	// the output pane in the format of the options, and errors reach the host as database errors.
	public class ErrorHandlingTests
	{
		[Fact]
		public void ErrorsAreQueuedAndMessagesGoToTheOutput()
		{
			var output = new List<string>();
			EventHandler<OutputEventArgs> write = (sender, e) => output.Add(e.Category + ": " + e.Text);
			using (var server = new TestServer("^SELECT \\* FROM Nowhere$\nerror 208 16 Invalid object name 'Nowhere'.\n", "^PRINT 'done'$\nerror 0 0 done\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				IDbConnection session = connection.Db();
				connection.EnableAdvancedErrorHandling(session);
				connection.Execute(session, "SELECT * FROM Nowhere");
				DatabaseException queued = Assert.IsType<DatabaseException>(Assert.Single(connection.GetQueuedExceptions(session, null)));
				Assert.Equal(208, queued.ErrorNumber);
				Assert.Contains("Invalid object name 'Nowhere'.", queued.Message);
				Assert.Null(connection.GetQueuedExceptions(session, null));
				connection.DisableAdvancedErrorHandling(session);

				NotificationManager.Output += write;
				try
				{
					connection.Execute(session, "PRINT 'done'");
				}
				finally
				{
					NotificationManager.Output -= write;
				}
				Assert.Equal(new[] { "Connection: done" }, output);

				var error = Assert.ThrowsAny<System.Data.SqlClient.SqlException>(() => connection.Execute(session, "SELECT * FROM Nowhere"));
				var args = new ExceptionEventArgs(error);
				new SqlServerExceptionWrapper().HandleException(connection, args);
				Assert.Equal(208, Assert.IsType<DatabaseException>(args.Exception).ErrorNumber);
				string link;
				Assert.StartsWith("<link> - Invalid object name 'Nowhere'.", connection.EnhanceDbErrorMessage(error, out link));
				Assert.NotNull(link);
			}
		}
	}

	// The connection's parser splits a script into the batches the host runs, on the batch separator of the options.
	public class ParsingTests
	{
		[Fact]
		public void ScriptIsSplitIntoBatches()
		{
			SqlServerConnection connection = StartTests.NewConnection();
			Assert.Equal("GO", connection.BatchTerminator);
			Assert.True(connection.BatchSupported);
			IParserChunk[] chunks = connection.Parser.Chunks("SELECT 1\nGO\nEXEC dbo.GetOrders 5").ToArray();
			Assert.Equal(new[] { "SELECT 1", "EXEC dbo.GetOrders 5" }, chunks.Select(c => c.Text.Trim()));
			Assert.Equal(new[] { 1, 3 }, chunks.Select(c => c.Line));
		}
	}
}
