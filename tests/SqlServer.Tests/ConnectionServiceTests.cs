/*
 * Tests the SQL Server connection as the host drives it. Most tests start a TestServer with
 * scripts, each pairing a pattern for a statement with the answer it gets, connect through it and
 * then check two things: what the connection returns, and the statements the server recorded in
 * server.Statements. A few tests build a connection with no server, through StartTests, when only
 * local work is checked. Tests that change static edition flags join the Edition collection, so
 * they run apart from the others. Every flag or culture a test changes is set back in a finally
 * block.
 */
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
		/// <summary>
		/// Showplan XML shared by the plan tests. One SELECT costing 0.5 holds a Nested Loops join
		/// costing 0.5. The join sits over an Index Seek costing 0.3, with 2 rebinds and 3 rewinds,
		/// and a Table Scan costing 0.1. One missing index group of impact 85.3 lists its columns
		/// in inequality, include, equality order, so a test can see whether the reader reorders
		/// them.
		/// </summary>
		private const string Plan =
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
			// The pattern is anchored at both ends, so only the plain statement gets the showplan
			// answer. The SET statements around it match nothing here.
			using (var server = new TestServer("^SELECT c FROM T WHERE a = 1$" + Showplan))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// CanExplain is checked first, because the host asks it before it offers the
				// estimated plan.
				Assert.True(connection.CanExplain());
				// The plan comes back as the host's plan XML, a tree of PlanElement nodes, not the
				// server's showplan.
				XElement plan = XElement.Parse(connection.GenerateExplainPlan("SELECT c FROM T WHERE a = 1", "Sales", null));
				// Operator steps carry an operation attribute. The statement's element has none or
				// an empty one, so its Type element ("SELECT") names it instead. That gives the
				// four names in document order.
				Assert.Equal(new[] { "SELECT", "Nested Loops", "Index Seek", "Table Scan" }, plan.Descendants("PlanElement").Select(e => (string)e.Attribute("operation") is string op && op.Length > 0 ? op : (string)e.Element("Type")));
				// TotalCost comes from the statement's StatementSubTreeCost of 0.5, which matches
				// the root operator's subtree cost.
				Assert.Equal(0.5, connection.TotalCost);
				// Statements sent while connecting are dropped, so only the plan's own exchange is
				// compared.
				string[] sent = server.Statements.SkipWhile(s => !s.StartsWith("SET SHOWPLAN_XML ON")).ToArray();
				// The exact sequence, including the trailing space after ON, shows SHOWPLAN_XML
				// switched on, the statement sent and the option switched off. Distinct keeps the
				// check true even if one of them was sent more than once.
				Assert.Equal(new[] { "SET SHOWPLAN_XML ON ", "SELECT c FROM T WHERE a = 1", "SET SHOWPLAN_XML OFF" }, sent.Distinct());

				// A unique name in the temp folder keeps parallel runs from writing the same plan
				// file.
				string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
				try
				{
					// SaveExplainPlan writes the plan last generated on this connection, so it
					// must follow GenerateExplainPlan.
					connection.SaveExplainPlan(file);
					XElement saved = XElement.Load(file);
					// The saved file keeps the statement, the provider's name and the plan tree
					// under XPLAN, with the same four steps as the shown plan.
					Assert.Equal("SELECT c FROM T WHERE a = 1", (string)saved.Element("Sql"));
					Assert.Equal("SqlServer", (string)saved.Element("Provider"));
					Assert.Equal(4, saved.Element("XPLAN").Descendants("PlanElement").Count());
					// ColDefs holds the column definitions as text, so the markup appears escaped
					// inside the element's string value.
					Assert.Contains("<ColumnDefs>", (string)saved.Element("ColDefs"));
				}
				finally
				{
					// The file is deleted even when an assertion fails, so no plan files pile up
					// in the temp folder.
					File.Delete(file);
				}
			}
		}

		// A statement's parameters are declared and set before it for the plan; their markers take the values.
		[Fact]
		public void StatementParametersAreDeclaredForThePlan()
		{
			// The answer is keyed on the script's first line. The plan statement must therefore
			// start with the declaration of @a, which shows the declaration comes before the
			// statement in one batch.
			using (var server = new TestServer("^declare @a NVarChar\n" + Showplan))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The statement uses the host's colon marker. The connection turns :a into the @a
				// variable for the plan and puts the value in the statement text.
				const string statement = "SELECT c FROM T WHERE a = :a";
				// StatementParameters finds one parameter for the single marker.
				object[] parameters = Util.Global.StatementParameters(connection, statement);
				((IDataParameter)parameters[0]).Value = "O'Neil";
				// The IDataParameter array is what GenerateExplainPlan takes. The values set on
				// the objects above are what end up in the batch.
				connection.GenerateExplainPlan(statement, "Sales", parameters.Cast<IDataParameter>().ToArray());
				Assert.Equal(0.5, connection.TotalCost);
				// The value O'Neil is written as a quoted literal with its quote doubled. It
				// appears both in the SET of the declared variable and in place of the marker in
				// the statement.
				Assert.Contains("declare @a NVarChar\nset @a = 'O''Neil'\nSELECT c FROM T WHERE a = 'O''Neil'", server.Statements);
			}
		}

		// A statement the server can't plan gives the plan of its error.
		[Fact]
		public void StatementTheServerRefusesGivesAnErrorPlan()
		{
			// The pattern answers only the statement itself, with error 208 at severity 16. The
			// SET statements get the default answer.
			using (var server = new TestServer("^SELECT c FROM Nowhere$\nerror 208 16 Invalid object name 'Nowhere'.\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// GenerateExplainPlan doesn't throw here. The server's error becomes the plan
				// instead.
				XElement plan = XElement.Parse(connection.GenerateExplainPlan("SELECT c FROM Nowhere", "Sales", null));
				// The plan has a single PlanElement, whose error_h attribute starts with the
				// server's message. Its apostrophes are written as &#39; character references.
				Assert.StartsWith("Invalid object name &#39;Nowhere&#39;.", (string)Assert.Single(plan.Elements("PlanElement")).Attribute("error_h"));
				// SHOWPLAN_XML is still switched off after the failure, so the session doesn't go
				// on planning instead of running later statements.
				Assert.Contains("SET SHOWPLAN_XML OFF", server.Statements);
			}
		}

		// The host runs the statement the connection wraps in SET STATISTICS XML and hands each result set to the
		// connection, which takes the plan's set as the actual plan.
		private static ActualPlanData RunWithActualPlan(string statement)
		{
			// The script answers the wrapped statement with two result sets: one int column c with
			// the row 1, then the showplan column. Only "(" is escaped, because the statement is
			// placed in a regular expression and the callers' statements contain no other special
			// characters.
			using (var server = new TestServer("SET STATISTICS XML ON.*" + statement.Replace("(", "\\(") + "\n\nc int\n1" + Showplan))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// IncludeActualExecutionPlan returns the statement wrapped in SET STATISTICS XML,
				// which is what the server pattern expects.
				string command = connection.IncludeActualExecutionPlan(statement);
				var plans = new List<bool>();
				// Query runs the wrapped command and returns a reader over all its result sets.
				// The do/while visits each set, including the first, before moving on with
				// NextResult.
				using (IDataReader reader = connection.Query(command))
				{
					do
					{
						// Each result set is read into its own FastTable before the connection is
						// asked whether it is a plan.
						FastTable table = connection.CreateTable(reader, new FastReadOptions());
						// AddActualExecutionPlan returns true only for a set it takes as the plan.
						// The list records the answer for each set in order.
						plans.Add(connection.AddActualExecutionPlan(new CommandResult(connection) { Result = table, Command = command }, false));
					}
					while (reader.NextResult());
				}
				// The statement's own rows (false) come first, then the plan (true).
				Assert.Equal(new[] { false, true }, plans);
				Assert.Contains(command, server.Statements);
				// Only one plan is kept for the one statement. It is returned after the server and
				// connection are disposed, so the caller reads plain data only.
				return Assert.Single(connection.PlanDataList);
			}
		}

		// The plan tree: each step with its own cost and share, the recorded statement without the wrapper.
		[Fact]
		public void ActualPlanBecomesTheHostPlanTree()
		{
			// The helper asserts the plan was found, so this test only checks the tree built from
			// it.
			ActualPlanData data = RunWithActualPlan("SELECT c FROM T WHERE a = 1");
			// Sql is the statement as the user gave it, without the SET STATISTICS XML wrapper.
			Assert.Equal("SELECT c FROM T WHERE a = 1", data.Sql);
			Assert.Equal(0.5, data.TotalCost);
			// Xml is the host's plan tree, not the server's showplan. Its root holds one statement
			// element.
			XElement root = XElement.Parse(data.Xml);
			XElement statement = Assert.Single(root.Elements("PlanElement"));
			// Text is the statement as the server compiled it, with @a in place of the literal 1.
			// It comes from the showplan's StatementText.
			Assert.Equal("SELECT c FROM T WHERE a = @a", (string)statement.Element("Text"));
			Assert.Equal("SELECT", (string)statement.Element("Type"));
			XElement join = Assert.Single(statement.Elements("PlanElement"));
			// Node ids are moved up by two: the join's NodeId 0 becomes id 2 and points to parent
			// 1, the statement. The output list joins the column reference's table and alias parts
			// with the column name.
			Assert.Equal(new[] { "2", "1", "Nested Loops", "Inner Join", "[db].[dbo].[T] [t].c" },
				new[] { (string)join.Attribute("id"), (string)join.Attribute("pid"), (string)join.Attribute("operation"), (string)join.Element("LogicalOperator_h"), (string)join.Element("OutputList") });
			// 0.5 less the children's 0.3 and 0.1 is this step's own cost, a fifth of the plan.
			Assert.Equal(new[] { "0.100000000", "020.00" }, new[] { (string)join.Attribute("Cost"), (string)join.Attribute("CostPercent") });
			// Two steps under the join, in the showplan's order.
			XElement[] steps = join.Elements("PlanElement").ToArray();
			Assert.Equal(new[] { "Index Seek", "Table Scan" }, steps.Select(s => (string)s.Attribute("operation")));
			// The seek's NodeId 1 becomes id 3 under parent 2. Its executions are 1 plus 2 rebinds
			// plus 3 rewinds, so 6. It has no children, so its own cost is its full 0.3 of the
			// plan's 0.5, which is 60 per cent, written with three integer digits.
			Assert.Equal(new[] { "3", "2", "6.00", "060.00" },
				new[] { (string)steps[0].Attribute("id"), (string)steps[0].Attribute("pid"), (string)steps[0].Attribute("EstimateExecutions"), (string)steps[0].Attribute("CostPercent") });
			// The predicate's ScalarString is copied unchanged into the where argument.
			Assert.Equal("[db].[dbo].[T].[a] as [t].[a]=[@a]", (string)steps[0].Element("ArgumentWhere_h"));
			// The object an operator reads is shown with its alias, as column references are.
			Assert.Equal("[db].[dbo].[T] [t].[IX_T]", (string)steps[0].Element("ArgumentObject_h"));
			// The scan's object has no alias, so only the three name parts are shown.
			Assert.Equal("[db].[dbo].[U]", (string)steps[1].Element("ArgumentObject_h"));
			// The missing index block is carried over into the host's tree, where the next test
			// reads it.
			Assert.NotNull(root.Element("MissingIndexes"));
		}

		// The plan's missing index is suggested with its equality columns first, and its impact is told.
		[Fact]
		public void MissingIndexIsSuggestedEqualityColumnsFirst()
		{
			// The missing index group is read from the tree of an actual plan run, not from the
			// raw showplan.
			XElement missing = XElement.Parse(RunWithActualPlan("SELECT c FROM T WHERE a = 1").Xml).Element("MissingIndexes").Elements().Single();
			// SqlServerExplain is built directly, with no connection: reading missing indexes
			// works from the XML alone.
			SqlServerExplain explain = new SqlServerExplain();
			// One missing index comes from the one group. The null second argument is accepted.
			ExplainIndexInfo index = Assert.Single(explain.GetMissingIndexesFromXml(missing, null));
			// The names come without their square brackets.
			Assert.Equal(new[] { "db", "dbo", "T" }, new[] { index.DatabaseName, index.SchemaName, index.ParentName });
			// The showplan lists b (inequality), c (include), a (equality). The key is written as
			// a then b, with c in INCLUDE, so equality columns lead and inequality columns follow.
			Assert.Equal("dbo.T (a, b) INCLUDE (c)", index.Description);
			// The impact is written with the showplan's one decimal and a per cent sign.
			Assert.Equal("Missing index implact is 85.3%", explain.GetMissingIndexesImpactMessageFromXml(missing, null));
		}

		// A date parameter is set from a quoted literal, a parameter without a value to null.
		[Fact]
		public void DateAndNullParametersAreSetForThePlan()
		{
			// Keying the answer on the declaration of @b means @b's declaration must open the
			// batch, ahead of @a's, even though :a comes first in the statement.
			using (var server = new TestServer("^declare @b NVarChar\n" + Showplan))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Two markers give two parameters, in statement order.
				object[] parameters = Util.Global.StatementParameters(connection, "SELECT c FROM T WHERE a = :a AND b = :b");
				((IDataParameter)parameters[0]).DbType = DbType.DateTime;
				((IDataParameter)parameters[0]).Value = new DateTime(2024, 5, 1, 10, 30, 0);
				((IDataParameter)parameters[1]).Value = DBNull.Value;
				connection.GenerateExplainPlan("SELECT c FROM T WHERE a = :a AND b = :b", "Sales", parameters.Cast<IDataParameter>().ToArray());
				// A DBNull value is set to null with no quotes. The DateTime parameter is declared
				// DateTime and set from an ISO 8601 literal with milliseconds, so it doesn't
				// depend on the server's date format.
				Assert.Contains(server.Statements, s => s.StartsWith("declare @b NVarChar\nset @b = null\ndeclare @a DateTime\nset @a = '2024-05-01T10:30:00.000'\n"));
			}
		}

		// The plan's costs are read as the server writes them, whatever the user's culture.
		[Fact]
		public void PlanCostsAreReadUnderACommaCulture()
		{
			// The culture is kept so it can be restored. Other tests in the same process must not
			// see de-DE.
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
			// The culture is switched only after connecting, so only the plan's reading runs under
			// it.
			using (var server = new TestServer("^SELECT c FROM T WHERE a = 1$" + Showplan))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// de-DE uses a comma as its decimal separator. A culture-dependent parse of the
				// showplan's "0.5" would not give 0.5.
				System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
				try
				{
					connection.GenerateExplainPlan("SELECT c FROM T WHERE a = 1", "Sales", null);
					// 0.5 shows the cost was read with the invariant format the server writes.
					Assert.Equal(0.5, connection.TotalCost);
				}
				finally
				{
					// The culture is restored in finally, even when the assertion fails.
					System.Globalization.CultureInfo.CurrentCulture = culture;
				}
			}
		}
	}

	// The results of a statement, read as the host's grids read them: the server's types kept as the plug-in maps them.
	public class ResultReadingTests
	{
		/// <summary>
		/// One test covers each column kind the grid shows: int, nvarchar, datetime, decimal,
		/// varbinary and bit. Its second row has NULLs.
		/// </summary>
		[Fact]
		public void ResultKeepsTheServersTypes()
		{
			// The script's header gives each column's name and server type. The values follow as
			// tab-separated rows, with NULL for a null value.
			using (var server = new TestServer("^SELECT \\* FROM dbo\\.Orders$\n\nId int\tCustomer nvarchar\tPlaced datetime\tTotal decimal(10,2)\tStamp varbinary\tPaid bit\n" +
				"1\tO'Neil\t2024-05-01 10:30:00.000\t12.50\t0x0AFF\t1\n2\tNULL\t2024-05-02 08:00:00.000\tNULL\t0x00\t0\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			using (IDataReader reader = connection.Query("SELECT * FROM dbo.Orders"))
			{
				// CreateTable reads the reader into the grid's FastTable, with the mapping of the
				// plug-in.
				FastTable table = connection.CreateTable(reader, new FastReadOptions());
				// decimal and varbinary keep their SqlTypes (SqlDecimal, SqlBinary), while int,
				// nvarchar, datetime and bit become plain CLR types.
				Assert.Equal(new[] { typeof(int), typeof(string), typeof(DateTime), typeof(SqlDecimal), typeof(SqlBinary), typeof(bool) },
					table.Columns.Cast<FastColumn>().Select(c => c.DataType));
				// The hex 0x0AFF becomes the bytes 10 and 255, and the bit 1 becomes true.
				Assert.Equal(new object[] { 1, "O'Neil", new DateTime(2024, 5, 1, 10, 30, 0), new SqlDecimal(12.50m), new SqlBinary(new byte[] { 10, 255 }), true }, table.Rows[0].ItemArray);
				// A NULL decimal is SqlDecimal.Null in the row, not DBNull, because the column
				// keeps its SqlDecimal type.
				Assert.Equal(SqlDecimal.Null, table.Rows[1]["Total"]);
				// The reverse turn: the SqlBinary read above is written back as "0x" and two
				// upper-case hex digits per byte.
				Assert.Equal("0x0AFF", SqlServerConnection.ConvertSqlBinaryToString(new System.Data.SqlClient.SqlParameter { Value = table.Rows[0]["Stamp"] }));
				// CreateDataTable turns the FastTable into a DataTable marked with the HasCustom
				// extended property.
				Assert.True(connection.CreateDataTable(table).ExtendedProperties.ContainsKey("HasCustom"));
			}
		}
	}

	// Transactions of a connection that doesn't commit on its own: the server's implicit transactions are switched on,
	// and the host's commit and rollback end every open transaction.
	public class TransactionTests
	{
		/// <summary>
		/// The sequence below covers switching implicit transactions on, checking for an open
		/// transaction, rolling back, committing and switching back to auto-commit.
		/// </summary>
		[Fact]
		public void ManualCommitUsesImplicitTransactions()
		{
			// The server reports one open transaction, so HasExistingTransaction has something to
			// find.
			using (var server = new TestServer("^SELECT @@TRANCOUNT$\n\n int\n1\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// AutoCommit is set before the session is taken. The session is then opened in the
				// manual mode, with implicit transactions on.
				connection.AutoCommit = false;
				IDbConnection session = connection.Db();
				// The check asks the server with SELECT @@TRANCOUNT. The scripted 1 makes it true.
				Assert.True(connection.HasExistingTransaction(session));
				// Rollback and commit loop until @@TRANCOUNT is zero, so nested transactions are
				// ended too.
				connection.RollbackConnection(session);
				// Taking the session again sends nothing new: the expected sequence has only one
				// SET IMPLICIT_TRANSACTIONS ON.
				connection.Db();
				connection.CommitConnection(session);
				// Turning AutoCommit back on takes effect when the session is next taken.
				connection.AutoCommit = true;
				// Implicit transactions are switched off and any open transaction is committed in
				// the same batch, so nothing from the manual mode stays open.
				connection.Db();
				// Everything after the connect's SELECT DB_NAME() is compared. These five
				// statements are all the steps above send, in this order.
				Assert.Equal(new[] { "SET IMPLICIT_TRANSACTIONS ON", "SELECT @@TRANCOUNT", "WHILE @@TRANCOUNT > 0 ROLLBACK", "WHILE @@TRANCOUNT > 0 COMMIT", "SET IMPLICIT_TRANSACTIONS OFF WHILE @@TRANCOUNT > 0 COMMIT" },
					server.Statements.SkipWhile(s => s != "SELECT DB_NAME()").Skip(1));
			}
		}
	}

	// The connection's current database: changed with USE on the connection's session, read back from the session.
	public class CurrentDatabaseTests
	{
		/// <summary>
		/// One session is checked both when its database stays the same and when it changes.
		/// </summary>
		[Fact]
		public void ConnectionChangesItsDatabase()
		{
			using (var server = new TestServer())
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The session opens in Sales, the database given to Connect.
				IDbConnection session = connection.Db();
				Assert.Equal("Sales", connection.CurrentSchema(session));
				// Asking for the database the session is already in returns false and sends no
				// USE.
				Assert.False(connection.TryChangeConnectionSchema(session, "Sales"));
				// A different database returns true. The change is sent as USE with the name in
				// square brackets.
				Assert.True(connection.TryChangeConnectionSchema(session, "Orders"));
				Assert.Equal("Orders", connection.CurrentSchema(session));
				// The USE is the last statement sent, so CurrentSchema above read the new database
				// without asking the server.
				Assert.Equal("use [Orders]", server.Statements.Last());
				// SpecifiedDefault is true after an explicit change of database.
				Assert.True(connection.SpecifiedDefault);
			}
		}
	}

	// On Azure the database can't be changed in place: the session is opened again on the other database.
	[Collection(EditionCollection.Name)]
	public class AzureCurrentDatabaseTests
	{
		/// <summary>
		/// The test runs in the Edition collection because it changes the static AppFreeware flag.
		/// </summary>
		[Fact]
		public void AzureSessionIsOpenedAgainOnTheDatabase()
		{
			// AppFreeware is switched off for this run and restored in finally.
			Map.MapValidation.AppFreeware = false;
			try
			{
				// Version 12 with edition 5 is what the connection takes as Azure. It becomes
				// SqlAzure.
				using (var server = new TestServer("SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n12.0.2000.8\t5\n"))
				using (SqlServerConnection connection = server.Connect("Sales"))
				{
					// The connection's Type shows the server was recognised as Azure before the
					// database change is tried.
					Assert.Equal("SqlAzure", connection.Type);
					IDbConnection session = connection.Db();
					// The change still reports success, though no USE is sent.
					Assert.True(connection.TryChangeConnectionSchema(session, "Orders"));
					Assert.Equal("Orders", connection.CurrentSchema(session));
					// The session is open again on Orders after being reopened on it.
					Assert.Equal(ConnectionState.Open, session.State);
					// No USE of any case was sent. The change is made by reopening the session
					// instead.
					Assert.DoesNotContain(server.Statements, s => s.StartsWith("use [", StringComparison.OrdinalIgnoreCase));
				}
			}
			finally
			{
				// Restored even when an assertion fails, so later tests in the collection see the
				// default.
				Map.MapValidation.AppFreeware = true;
			}
		}
	}

	// Errors and messages of the server: the host's advanced error handling queues a statement's errors, messages go to
	// the output pane in the format of the options, and errors reach the host as database errors.
	public class ErrorHandlingTests
	{
		/// <summary>
		/// The same failing statement is run twice, once with advanced error handling and once
		/// without, to compare the two paths. A PRINT between them checks where messages go.
		/// </summary>
		[Fact]
		public void ErrorsAreQueuedAndMessagesGoToTheOutput()
		{
			// The output pane is stood in for by a list of "category: text" lines, collected from
			// NotificationManager.Output.
			var output = new List<string>();
			EventHandler<OutputEventArgs> write = (sender, e) => output.Add(e.Category + ": " + e.Text);
			// An error numbered 0 at severity 0 is how the script sends a message: the PRINT's
			// text comes back as an informational message, not an error.
			using (var server = new TestServer("^SELECT \\* FROM Nowhere$\nerror 208 16 Invalid object name 'Nowhere'.\n", "^PRINT 'done'$\nerror 0 0 done\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				IDbConnection session = connection.Db();
				// With advanced error handling on, Execute doesn't throw. The server's errors are
				// queued on the session.
				connection.EnableAdvancedErrorHandling(session);
				connection.Execute(session, "SELECT * FROM Nowhere");
				// The queue holds one DatabaseException with the server's number and text.
				DatabaseException queued = Assert.IsType<DatabaseException>(Assert.Single(connection.GetQueuedExceptions(session, null)));
				Assert.Equal(208, queued.ErrorNumber);
				Assert.Contains("Invalid object name 'Nowhere'.", queued.Message);
				// Reading the queue empties it. A second read returns null, not an empty list.
				Assert.Null(connection.GetQueuedExceptions(session, null));
				// Handling is switched off before the PRINT and the second failing statement, so
				// they take the ordinary path.
				connection.DisableAdvancedErrorHandling(session);

				// The handler is attached only around the PRINT and removed in finally. No other
				// test's output reaches this list.
				NotificationManager.Output += write;
				try
				{
					connection.Execute(session, "PRINT 'done'");
				}
				finally
				{
					NotificationManager.Output -= write;
				}
				// The message reaches the output pane once, under the Connection category.
				Assert.Equal(new[] { "Connection: done" }, output);

				// Without advanced handling, the server's error is thrown as the provider's
				// SqlException.
				var error = Assert.ThrowsAny<System.Data.SqlClient.SqlException>(() => connection.Execute(session, "SELECT * FROM Nowhere"));
				var args = new ExceptionEventArgs(error);
				// The wrapper replaces the event's exception with a DatabaseException that keeps
				// the server's error number.
				new SqlServerExceptionWrapper().HandleException(connection, args);
				Assert.Equal(208, Assert.IsType<DatabaseException>(args.Exception).ErrorNumber);
				string link;
				// The enhanced message puts a "<link>" marker before the server's text and gives
				// the link through the out argument.
				Assert.StartsWith("<link> - Invalid object name 'Nowhere'.", connection.EnhanceDbErrorMessage(error, out link));
				Assert.NotNull(link);
			}
		}
	}

	// The connection's parser splits a script into the batches the host runs, on the batch separator of the options.
	public class ParsingTests
	{
		/// <summary>
		/// A connection made without a server is enough, because splitting a script needs no round
		/// trip.
		/// </summary>
		[Fact]
		public void ScriptIsSplitIntoBatches()
		{
			SqlServerConnection connection = StartTests.NewConnection();
			// GO is the separator from the default options, and batches are supported.
			Assert.Equal("GO", connection.BatchTerminator);
			Assert.True(connection.BatchSupported);
			// The script has GO alone on its second line, between two statements.
			IParserChunk[] chunks = connection.Parser.Chunks("SELECT 1\nGO\nEXEC dbo.GetOrders 5").ToArray();
			Assert.Equal(new[] { "SELECT 1", "EXEC dbo.GetOrders 5" }, chunks.Select(c => c.Text.Trim()));
			// Each chunk keeps the line it starts on in the script: 1 and 3, with the GO line
			// between them.
			Assert.Equal(new[] { 1, 3 }, chunks.Select(c => c.Line));
		}
	}

	// Run (or debug) a procedure: the host asks the connection for the procedure's parameters, the user gives their
	// values, and the connection writes the block that runs it.
	public class RunParametersTests
	{
		/// <summary>
		/// The script answers the two catalog queries the connection makes for a procedure's
		/// parameters: the managed parameter list and the sys.all_parameters rows.
		/// </summary>
		[Fact]
		public void ProcedureRunsWithTheValuesGiven()
		{
			// In the first answer, PARAMETER_TYPE 4 is the return value, 1 an input and 2 an
			// input-output. @Note's CHARACTER_MAXIMUM_LENGTH 50 is in characters, while its Length
			// in the second answer is 100 bytes.
			using (var server = new TestServer(
				"^exec \\[Sales\\]\\.\\[sys\\]\\.\\[sp_procedure_params_100_managed\\]\n\nPARAMETER_NAME nvarchar\tPARAMETER_TYPE smallint\tMANAGED_DATA_TYPE smallint\tCHARACTER_MAXIMUM_LENGTH int\tNUMERIC_PRECISION smallint\tNUMERIC_SCALE smallint\n" +
					"@RETURN_VALUE\t4\t8\tNULL\t10\t0\n@CustomerId\t1\t8\tNULL\t10\t0\n@Since\t1\t4\tNULL\t23\t3\n@Note\t2\t12\t50\tNULL\tNULL\n",
				"FROM sys\\.all_parameters\n\nPos int\tName nvarchar\tTypeSchema nvarchar\tType nvarchar\tCLRType bit\tUserDefined bit\tLength int\tNumericPrecision int\tNumericScale int\tBaseType nvarchar\tIsTableType bit\tIsOutput bit\tIsCursor bit\tCLRHasDefaultValue bit\tCLRDefaultValue nvarchar\tIsReadOnly bit\tDescription nvarchar\n" +
					"1\t@CustomerId\tsys\tint\t0\t0\t4\t10\t0\tint\t0\t0\t0\t0\t\t0\t\n2\t@Since\tsys\tdatetime\t0\t0\t8\t23\t3\tdatetime\t0\t0\t0\t0\t\t0\t\n3\t@Note\tsys\tnvarchar\t0\t0\t100\t0\t0\tnvarchar\t0\t1\t0\t0\t\t0\t\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The procedure is looked up as a STOREDPROC object in Sales, owned by dbo.
				Quest.Toad.Trl.ITrl procedure = ObjectModel.Object(connection, "STOREDPROC", "Sales", "GetOrders", "dbo");
				// The return value is left out. The three arguments come in the procedure's order.
				var parameters = connection.GetRunParameters(procedure).Select(p => p.Parameter).ToArray();
				Assert.Equal(new[] { "@CustomerId", "@Since", "@Note" }, parameters.Select(p => p.ParameterName));
				// @Note's IsOutput 1 makes it InputOutput. The others stay Input.
				Assert.Equal(new[] { "Input", "Input", "InputOutput" }, parameters.Select(p => p.Direction.ToString()));
				parameters[0].Value = 7;
				parameters[1].Value = new DateTime(2024, 5, 1);
				parameters[2].Value = "O'Neil";
				// Line ends are made \n so the comparison doesn't depend on the platform's
				// newline.
				string block = connection.GetRunBlock(procedure, parameters).Replace("\r\n", "\n");
				// @CustomerId's int value is written inline as 7. The datetime and the output
				// argument are declared as variables and set first. The date is written with
				// CONVERT style 121, the string as an N literal with its quote doubled and
				// nvarchar(50) taken from the character length. The output argument is passed with
				// out.
				Assert.Equal("DECLARE @Since DateTime;\nDECLARE @Note nvarchar(50);\n\n\nSET @Since = CONVERT(DATETIME, '2024-05-01 00:00:00.000', 121);\nSET @Note = N'O''Neil';\n\n" +
					"EXEC Sales.dbo.GetOrders \n    @CustomerId = 7,\n    @Since = @Since,\n    @Note = @Note out;", block);
			}
		}

		// A procedure's table-valued argument is passed as a variable of its table type, even when the user gave no rows.
		[Fact]
		public void ProcedureRunsWithATableValue()
		{
			// Type 30 with a table type's catalog, schema and name marks @Ids as table-valued. In
			// the second answer it is the row with IsTableType 1 and IsReadOnly 1.
			using (var server = new TestServer(
				"^exec \\[Sales\\]\\.\\[sys\\]\\.\\[sp_procedure_params_100_managed\\]\n\nPARAMETER_NAME nvarchar\tPARAMETER_TYPE smallint\tMANAGED_DATA_TYPE smallint\tCHARACTER_MAXIMUM_LENGTH int\tNUMERIC_PRECISION smallint\tNUMERIC_SCALE smallint\tTYPE_CATALOG_NAME nvarchar\tTYPE_SCHEMA_NAME nvarchar\tTYPE_NAME nvarchar\n" +
					"@RETURN_VALUE\t4\t8\tNULL\t10\t0\tNULL\tNULL\tNULL\n@CustomerId\t1\t8\tNULL\t10\t0\tNULL\tNULL\tNULL\n@Ids\t1\t30\tNULL\tNULL\tNULL\tSales\tdbo\tIdList\n",
				"FROM sys\\.all_parameters\n\nPos int\tName nvarchar\tTypeSchema nvarchar\tType nvarchar\tCLRType bit\tUserDefined bit\tLength int\tNumericPrecision int\tNumericScale int\tBaseType nvarchar\tIsTableType bit\tIsOutput bit\tIsCursor bit\tCLRHasDefaultValue bit\tCLRDefaultValue nvarchar\tIsReadOnly bit\tDescription nvarchar\n" +
					"1\t@CustomerId\tsys\tint\t0\t0\t4\t10\t0\tint\t0\t0\t0\t0\t\t0\t\n2\t@Ids\tdbo\tIdList\t0\t1\t-1\t0\t0\tIdList\t1\t0\t0\t0\t\t1\t\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Only the first two columns of the parameter row differ from the procedure test
				// above.
				Quest.Toad.Trl.ITrl procedure = ObjectModel.Object(connection, "STOREDPROC", "Sales", "GetOrders", "dbo");
				var parameters = connection.GetRunParameters(procedure).Select(p => p.Parameter).ToArray();
				parameters[0].Value = 7;
				// A DBNull table value still gives a declared variable of dbo.IdList, and no SET.
				parameters[1].Value = DBNull.Value;
				// The table variable is passed by name. It is declared with the schema-qualified
				// table type and stays empty.
				Assert.Equal("DECLARE @Ids dbo.IdList;\n\n\n\nEXEC Sales.dbo.GetOrders \n    @CustomerId = 7,\n    @Ids = @Ids;", connection.GetRunBlock(procedure, parameters).Replace("\r\n", "\n"));
			}
		}

		// A table-valued argument with a value is passed as a declared variable of its table type too.
		[Fact]
		public void ProcedureRunsWithAGivenTableValue()
		{
			// The same table type as above, now as the procedure's only argument.
			using (var server = new TestServer(
				"^exec \\[Sales\\]\\.\\[sys\\]\\.\\[sp_procedure_params_100_managed\\]\n\nPARAMETER_NAME nvarchar\tPARAMETER_TYPE smallint\tMANAGED_DATA_TYPE smallint\tCHARACTER_MAXIMUM_LENGTH int\tNUMERIC_PRECISION smallint\tNUMERIC_SCALE smallint\tTYPE_CATALOG_NAME nvarchar\tTYPE_SCHEMA_NAME nvarchar\tTYPE_NAME nvarchar\n" +
					"@RETURN_VALUE\t4\t8\tNULL\t10\t0\tNULL\tNULL\tNULL\n@Ids\t1\t30\tNULL\tNULL\tNULL\tSales\tdbo\tIdList\n",
				"FROM sys\\.all_parameters\n\nPos int\tName nvarchar\tTypeSchema nvarchar\tType nvarchar\tCLRType bit\tUserDefined bit\tLength int\tNumericPrecision int\tNumericScale int\tBaseType nvarchar\tIsTableType bit\tIsOutput bit\tIsCursor bit\tCLRHasDefaultValue bit\tCLRDefaultValue nvarchar\tIsReadOnly bit\tDescription nvarchar\n" +
					"1\t@Ids\tdbo\tIdList\t0\t1\t-1\t0\t0\tIdList\t1\t0\t0\t0\t\t1\t\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				Quest.Toad.Trl.ITrl procedure = ObjectModel.Object(connection, "STOREDPROC", "Sales", "GetOrders", "dbo");
				var parameters = connection.GetRunParameters(procedure).Select(p => p.Parameter).ToArray();
				// An empty DataTable is given as the value.
				parameters[0].Value = new DataTable();
				// The block matches the null case: the variable is declared and passed with no
				// rows inserted, and no comma follows the single argument.
				Assert.Equal("DECLARE @Ids dbo.IdList;\n\n\n\nEXEC Sales.dbo.GetOrders \n    @Ids = @Ids;", connection.GetRunBlock(procedure, parameters).Replace("\r\n", "\n"));
			}
		}

		// A procedure's hierarchyid arguments, an input and an output, are passed as variables declared and set from the values given.
		[Fact]
		public void ProcedureRunsWithAHierarchyIdValue()
		{
			// Type 29 with the sys hierarchyid type and CLRType 1 marks both arguments as
			// hierarchyid. @Parent is also an output.
			using (var server = new TestServer(
				"^exec \\[Sales\\]\\.\\[sys\\]\\.\\[sp_procedure_params_100_managed\\]\n\nPARAMETER_NAME nvarchar\tPARAMETER_TYPE smallint\tMANAGED_DATA_TYPE smallint\tCHARACTER_MAXIMUM_LENGTH int\tNUMERIC_PRECISION smallint\tNUMERIC_SCALE smallint\tTYPE_CATALOG_NAME nvarchar\tTYPE_SCHEMA_NAME nvarchar\tTYPE_NAME nvarchar\n" +
					"@RETURN_VALUE\t4\t8\tNULL\t10\t0\tNULL\tNULL\tNULL\n@Node\t1\t29\t892\tNULL\tNULL\tSales\tsys\thierarchyid\n@Parent\t2\t29\t892\tNULL\tNULL\tSales\tsys\thierarchyid\n",
				"FROM sys\\.all_parameters\n\nPos int\tName nvarchar\tTypeSchema nvarchar\tType nvarchar\tCLRType bit\tUserDefined bit\tLength int\tNumericPrecision int\tNumericScale int\tBaseType nvarchar\tIsTableType bit\tIsOutput bit\tIsCursor bit\tCLRHasDefaultValue bit\tCLRDefaultValue nvarchar\tIsReadOnly bit\tDescription nvarchar\n" +
					"1\t@Node\tsys\thierarchyid\t1\t0\t892\t0\t0\thierarchyid\t0\t0\t0\t0\t\t0\t\n2\t@Parent\tsys\thierarchyid\t1\t0\t892\t0\t0\thierarchyid\t0\t1\t0\t0\t\t0\t\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Both values are given in the path form the server parses.
				Quest.Toad.Trl.ITrl procedure = ObjectModel.Object(connection, "STOREDPROC", "Sales", "GetOrders", "dbo");
				var parameters = connection.GetRunParameters(procedure).Select(p => p.Parameter).ToArray();
				parameters[0].Value = "/1/3/";
				parameters[1].Value = "/1/";
				// Each hierarchyid value is set through hierarchyid::Parse of its quoted path. The
				// output argument is passed with out.
				Assert.Equal("DECLARE @Node hierarchyid;\nDECLARE @Parent hierarchyid;\n\n\nSET @Node = hierarchyid::Parse('/1/3/');\nSET @Parent = hierarchyid::Parse('/1/');\n\nEXEC Sales.dbo.GetOrders \n    @Node = @Node,\n    @Parent = @Parent out;", connection.GetRunBlock(procedure, parameters).Replace("\r\n", "\n"));
			}
		}

		// Output arguments of max and binary types are declared with their sizes: varbinary(16) and nvarchar(max) (-1 from the server).
		[Fact]
		public void ProcedureRunsWithMaxAndBinaryOutputs()
		{
			// @Hash is varbinary with length 16. @Note has length -1 in both answers, which is the
			// server's mark for max.
			using (var server = new TestServer(
				"^exec \\[Sales\\]\\.\\[sys\\]\\.\\[sp_procedure_params_100_managed\\]\n\nPARAMETER_NAME nvarchar\tPARAMETER_TYPE smallint\tMANAGED_DATA_TYPE smallint\tCHARACTER_MAXIMUM_LENGTH int\tNUMERIC_PRECISION smallint\tNUMERIC_SCALE smallint\n" +
					"@RETURN_VALUE\t4\t8\tNULL\t10\t0\n@Hash\t2\t21\t16\tNULL\tNULL\n@Note\t2\t12\t-1\tNULL\tNULL\n",
				"FROM sys\\.all_parameters\n\nPos int\tName nvarchar\tTypeSchema nvarchar\tType nvarchar\tCLRType bit\tUserDefined bit\tLength int\tNumericPrecision int\tNumericScale int\tBaseType nvarchar\tIsTableType bit\tIsOutput bit\tIsCursor bit\tCLRHasDefaultValue bit\tCLRDefaultValue nvarchar\tIsReadOnly bit\tDescription nvarchar\n" +
					"1\t@Hash\tsys\tvarbinary\t0\t0\t16\t0\t0\tvarbinary\t0\t1\t0\t0\t\t0\t\n2\t@Note\tsys\tnvarchar\t0\t0\t-1\t0\t0\tnvarchar\t0\t1\t0\t0\t\t0\t\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				Quest.Toad.Trl.ITrl procedure = ObjectModel.Object(connection, "STOREDPROC", "Sales", "GetOrders", "dbo");
				var parameters = connection.GetRunParameters(procedure).Select(p => p.Parameter).ToArray();
				// The SqlBinary with bytes 1 and 0xAB should be written as the hex literal 0x01AB.
				parameters[0].Value = new SqlBinary(new byte[] { 1, 0xAB });
				parameters[1].Value = "Hello";
				// The declared sizes come from the lengths: varbinary(16) and nvarchar(max). The
				// binary is set as an unquoted hex literal, the string as an N literal, and both
				// outputs are passed with out.
				Assert.Equal("DECLARE @Hash varbinary(16);\nDECLARE @Note nvarchar(max);\n\nSET @Hash = 0x01AB;\nSET @Note = N'Hello';\n\nEXEC Sales.dbo.GetOrders \n    @Hash = @Hash out,\n    @Note = @Note out;", connection.GetRunBlock(procedure, parameters).Replace("\r\n", "\n"));
			}
		}

		// A function's binary argument is written as a literal in the SELECT that calls it, a table-valued one as a variable of its table type.
		[Fact]
		public void FunctionRunsWithBinaryAndTableValues()
		{
			// Three answers: the managed parameter list, the function's parameters, where position
			// 0 with no name is the int return value and FnType is FN, and the object's type, FN,
			// which tells the connection it is a scalar function.
			using (var server = new TestServer(
				"^exec \\[Sales\\]\\.\\[sys\\]\\.\\[sp_procedure_params_100_managed\\]\n\nPARAMETER_NAME nvarchar\tPARAMETER_TYPE smallint\tMANAGED_DATA_TYPE smallint\tCHARACTER_MAXIMUM_LENGTH int\tNUMERIC_PRECISION smallint\tNUMERIC_SCALE smallint\tTYPE_CATALOG_NAME nvarchar\tTYPE_SCHEMA_NAME nvarchar\tTYPE_NAME nvarchar\tXML_CATALOGNAME nvarchar\tXML_SCHEMANAME nvarchar\tXML_SCHEMACOLLECTIONNAME nvarchar\tSS_DATETIME_PRECISION smallint\n" +
					"@RETURN_VALUE\t4\t8\tNULL\t10\t0\tNULL\tNULL\tNULL\tNULL\tNULL\tNULL\tNULL\n@Data\t1\t21\t16\tNULL\tNULL\tNULL\tNULL\tNULL\tNULL\tNULL\tNULL\tNULL\n@Ids\t1\t30\tNULL\tNULL\tNULL\tSales\tdbo\tIdList\tNULL\tNULL\tNULL\tNULL\n",
				"FROM sys\\.all_parameters\n\nPos int\tName nvarchar\tTypeSchema nvarchar\tType nvarchar\tCLRType bit\tUserDefined bit\tLength int\tNumericPrecision int\tNumericScale int\tBaseType nvarchar\tIsOutput bit\tFnType nvarchar\tIsTableType bit\tCLRHasDefaultValue bit\tCLRDefaultValue nvarchar\tIsReadOnly bit\tDescription nvarchar\n" +
					"0\t\tsys\tint\t0\t0\t4\t10\t0\t\t1\tFN\t0\t0\t\t0\t\n1\t@Data\tsys\tvarbinary\t0\t0\t16\t0\t0\t\t0\tFN\t0\t0\t\t0\t\n2\t@Ids\tdbo\tIdList\t0\t1\t-1\t0\t0\t\t0\tFN\t1\t0\t\t1\t\n",
				"RTRIM\\(o\\.type\\) AS \\[Type\\]\n\nType nvarchar\tIsSystemObject bit\tIsEncrypted bit\tSchemaBinding nvarchar\nFN\t0\t0\t0\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The function is looked up as a UDF object, so its run block is a SELECT rather
				// than an EXEC.
				Quest.Toad.Trl.ITrl function = ObjectModel.Object(connection, "UDF", "Sales", "Checksum", "dbo");
				var parameters = connection.GetRunParameters(function).Select(p => p.Parameter).ToArray();
				// The binary value goes into the call itself as 0x01AB.
				parameters[0].Value = new SqlBinary(new byte[] { 1, 0xAB });
				parameters[1].Value = DBNull.Value;
				// Only the table-valued argument is declared. The function is called with its
				// arguments in parentheses, the binary literal first and the table variable
				// second.
				Assert.Equal("DECLARE @Ids dbo.IdList;\n\n\n\nSELECT Sales.dbo.Checksum ( \n    0x01AB,\n    @Ids);", connection.GetRunBlock(function, parameters).Replace("\r\n", "\n"));
			}
		}
	}

	// Debugging a procedure: the debugger opens the procedure's text as the server gives it, in the procedure's database.
	public class DebugTextTests
	{
		/// <summary>
		/// The procedure's database is Sales while the connection opens in master.
		/// </summary>
		[Fact]
		public void ProcedureTextIsReadFromTheServer()
		{
			// The text comes back as two rows, which are joined into the procedure's text with a
			// single line break between them.
			using (var server = new TestServer("^exec sp_helptext N'Sales\\.dbo\\.GetOrders'$\n\nText nvarchar\nCREATE PROCEDURE dbo.GetOrders AS\\n\nSELECT 1\n"))
			using (SqlServerConnection connection = server.Connect())
			{
				// BatchDebugSupported is checked first, as the host checks it before it opens the
				// debugger.
				Assert.True(connection.BatchDebugSupported);
				Quest.Toad.Trl.ITrl procedure = ObjectModel.Object(connection, "STOREDPROC", "Sales", "GetOrders", "dbo");
				// GetEditorDebugText reads the text through sp_helptext with the three-part name.
				Assert.Equal("CREATE PROCEDURE dbo.GetOrders AS\nSELECT 1", Connection.GetEditorDebugText(connection, procedure));
				// The session is moved to the procedure's database with USE before the text is
				// read.
				Assert.Contains("use [Sales]", server.Statements);
			}
		}
	}

	// Object search for columns: the tables' columns whose names match, found with the server's catalog of its version
	// (owners from SCHEMA_NAME, or USER_NAME before SQL Server 2005).
	public class ObjectSearchTests
	{
		// The table's columns as the column list reads them (SQL Server 2000 has fewer): a name, then the other columns'
		// plain values.
		internal static string TableColumns(string table, bool sql2000, params string[] names)
		{
			// name:type:value
			string[][] columns = new[] { "ColumnID:int:1", "Column Name:nvarchar:", "TypeSchema:nvarchar:sys", "Type:nvarchar:int", "CLRType:bit:0", "UserDefined:bit:0", "Length:int:4", "NumericPrecision:int:10",
				"NumericScale:int:0", "BaseType:nvarchar:", "PrimaryKey:bit:0", "PosInPKey:int:0", "OrderInPKey:nvarchar:", "UniqueKey:bit:0", "ForeignKey:bit:0", "Not Null:bit:1",
				"Identity:bit:0", "Seed:bigint:NULL", "Increment:bigint:NULL", "IdentityIsNotForReplication:bit:0", "RowGuidCol:bit:0", "Computed:bit:0", "ComputedText:nvarchar:",
				"Deterministic:bit:0", "Collation:nvarchar:", "DefaultOwner:nvarchar:", "DefaultName:nvarchar:", "DefaultCnstr:nvarchar:", "DefaultCnstrName:nvarchar:",
				"RuleOwner:nvarchar:", "RuleName:nvarchar:", "Description:nvarchar:", "UsesDatabaseCollation:bit:1", "Persisted:bit:0", "XmlSchemaNamespaceSchema:nvarchar:",
				"XmlSchemaNamespace:nvarchar:", "XmlDocumentConstraint:int:0", "Filestream:bit:0", "Sparse:bit:0", "ColumnSet:bit:0" }.Select(c => c.Split(':'))
				.Where(c => !sql2000 || !"CLRType UsesDatabaseCollation Persisted XmlSchemaNamespaceSchema XmlSchemaNamespace XmlDocumentConstraint Filestream Sparse ColumnSet".Split(' ').Contains(c[0])).ToArray();
			// Builds one script: a pattern matching the column query of either catalog for the
			// named table, a header of "name type" pairs joined by tabs, then one row for each
			// given name. The name fills "Column Name" and every other column takes its plain
			// value. For TableColumns("Orders", false, "OrderId", "Placed") that is 40 columns and
			// two rows; with sql2000 true, nine columns are dropped, leaving 31.
			return "FROM (sys\\.all_columns|syscolumns).*@ObjectName = N'" + table + "'\n\n" + string.Join("\t", columns.Select(c => c[0] + " " + c[1])) + "\n" +
				string.Join("\n", names.Select(n => string.Join("\t", columns.Select(c => c[0] == "Column Name" ? n : c[2])))) + "\n";
		}

		/// <summary>
		/// Version 15 reads owners with SCHEMA_NAME, version 8 (SQL Server 2000) with USER_NAME.
		/// </summary>
		[Theory]
		[InlineData("15.0.2000.5", "SCHEMA_NAME(o.schema_id)")]
		[InlineData("8.0.2039", "USER_NAME(o.uid)")]
		public void ColumnsOfTablesAreFound(string version, string owner)
		{
			// The search answers with two columns whose names contain Id, in two tables of
			// different schemas. Each table then gets its own column list, shaped for the version,
			// so the connection can read the columns it found.
			using (var server = new TestServer(
				"SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n" + version + "\t3\n",
				"^EXEC \\[Sales\\]\\.\\.sp_executesql.*@Pattern = N'%Id%'\n\nName nvarchar\tschema nvarchar\ttype nvarchar\tparentName nvarchar\tparentSchema nvarchar\nOrderId\tdbo\tU \tOrders\tdbo\nCustomerId\tOps\tU \tOrderLines\tOps\n",
				TableColumns("Orders", version.StartsWith("8"), "OrderId", "Placed"), TableColumns("OrderLines", version.StartsWith("8"), "LineId", "CustomerId")))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Contains makes the pattern %Id%, which is what the script's pattern waits for.
				var criteria = new ObjectSearch.SearchCriteria { Text = "Id", SearchType = ObjectSearch.ComparisonType.Contains };
				// Only table columns are searched, in the Sales database.
				criteria.SearchColumns.Add(StartTests.Provider.Scheme.ImplementTrl(connection.TypeTrlPath + "TABLE", connection));
				criteria.SearchSchemas.Add("Sales");
				var found = new List<ObjectSearch.ObjectSearchResultItem>();
				// The returned list is empty when the search succeeded. The found columns come
				// back through the ref list.
				Assert.Empty(connection.SearchColumnQuery(criteria, ref found));
				// Parser.Schema is the database and Extra[1] the owner, so each hit is named
				// database, owner, table, column.
				Assert.Equal(new[] { "Sales.dbo.Orders.OrderId", "Sales.Ops.OrderLines.CustomerId" }, found.Select(f => f.Trl.Parser.Schema + "." + f.Trl.Parser.Extra[1] + "." + f.Trl.Name + "." + f.Column.Name));
				// The one search statement picks the owner function for the server's version,
				// aliased as [schema].
				Assert.Contains(owner + " AS [schema]", server.Statements.Single(s => s.Contains("@Pattern = N'%Id%'")));
			}
		}
	}

	// What the host asks the connection about objects: an object's type, the owners of a database (its schemas, or its
	// users before SQL Server 2005) and the owner new objects get.
	public class ObjectLookupTests
	{
		/// <summary>
		/// The login row for tester, the login the test connects with: SQL login S, default
		/// database Sales, enabled.
		/// </summary>
		private const string Login = "WHERE p\\.name = @LoginName\n\nSID varbinary\tName nvarchar\tLanguage nvarchar\tLanguageName nvarchar\tDefaultDatabase nvarchar\tDenyWindowsLogin nvarchar\t" +
			"WindowsLoginAccessType int\tHasAccess nvarchar\tDateCreated datetime\tDateModified datetime\tLoginType nvarchar\tEnabled nvarchar\tIsSystemObject nvarchar\t" +
			"PasswordHash varbinary\tPasswordPolicyEnforced nvarchar\tPasswordExpirationEnabled nvarchar\tIsLocked nvarchar\tIsExpired nvarchar\tMustChangePassword nvarchar\t" +
			"Credential nvarchar\tCertificate nvarchar\tCertificateOwner nvarchar\tAsymmetricKey nvarchar\tAsymmetricKeyOwner nvarchar\n" +
			"0x0A0B\ttester\tus_english\tEnglish\tSales\t0\t0\t1\t2024-01-01 00:00:00.000\t2024-01-01 00:00:00.000\tS\t1\t0\t0x00\t1\t0\t0\t0\t0\t\t\t\t\t\n";
		/// <summary>
		/// Two users in Sales: dbo and tester. tester's default schema is Ops.
		/// </summary>
		private const string Users = "FROM sys\\.database_principals\\) obj\n\nName nvarchar\tUserID int\tLogin nvarchar\tLoginSID varbinary\tDefaultSchema nvarchar\tHasDBAccess bit\tType nvarchar\n" +
			"dbo\t1\tsa\t0x01\tdbo\t1\tSQL_USER\ntester\t5\ttester\t0x0A0B\tOps\t1\tSQL_USER\n";

		/// <summary>
		/// From SQL Server 2005 the owners are schemas and a new object's owner is the user's
		/// default schema, Ops. On SQL Server 2000 they are users and the default owner is dbo.
		/// </summary>
		[Theory]
		[InlineData("15.0.2000.5", "SCHEMA", "Ops")]
		[InlineData("8.0.2039", "USER", "dbo")]
		public void ObjectsAndOwnersAreLookedUp(string version, string owners, string defaultOwner)
		{
			// The type query is matched for either catalog, sys.objects with RTRIM(o.type) or
			// sysobjects with o.xtype, and answers U for Orders.
			using (var server = new TestServer(
				"SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n" + version + "\t3\n",
				"(RTRIM\\(o\\.type\\)|o\\.xtype) AS \\[Type\\].*@ObjectName = N'Orders'\n\nType nvarchar\tIsSystemObject bit\nU\t0\n",
				Login, Users))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The server's type code U is returned as the word Table.
				Assert.Equal("Table", connection.GetDbObjectType("Sales", "dbo", "Orders"));
				// The owner list's type shows whether the version's owners are schemas or users.
				Assert.Equal(owners, connection.GetOwnerList("Sales").Parser.Type);
				Quest.Toad.Trl.ITrl table = ObjectModel.Object(connection, "TABLE", "Sales", "Orders", "dbo");
				// The default owner is read for the table's database, through the login and user
				// rows above.
				Assert.Equal(defaultOwner, connection.GetDefaultOwner(table));
			}
		}
	}

	// The debugger asks for the ids of the databases: SQL Server 2000 gives DB_ID as smallint, later versions as int.
	public class DatabaseIdTests
	{
		/// <summary>
		/// The answer's type is the only difference between the versions. Both versions must yield
		/// the same ids.
		/// </summary>
		[Theory]
		[InlineData("8.0.2039", "smallint")]
		[InlineData("15.0.2000.5", "int")]
		public void DatabasesAreFoundByTheirIds(string version, string type)
		{
			// The permissions query gets an empty answer. The database list matches both catalogs.
			// Each DB_ID query gets its own id: 1 for master, 5 for Sales.
			using (var server = new TestServer(
				"SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n" + version + "\t3\n",
				"FROM sys\\.server_permissions\n\nPrivilege nvarchar\tPermissionName nvarchar\tPermissionState nvarchar\n",
				"FROM (sys\\.databases|.*sysdatabases)\n\nName nvarchar\tHasAccess bit\tLastBackupDate datetime\tOwner nvarchar\tSourceDbId int\tIsBrokerEnabled bit\tStatus nvarchar\tInStandBy bit\tAccessMode nvarchar\tReadOnly bit\tIsSystemDatabase bit\tContainment int\n" +
					"master\t1\tNULL\tsa\tNULL\t0\tONLINE\t0\tMULTI_USER\t0\t1\t0\nSales\t1\t2024-05-01 00:00:00.000\tsa\tNULL\t1\tONLINE\t0\tMULTI_USER\t0\t0\t0\n",
				"^select DB_ID\\(N'master'\\)$\n\n " + type + "\n1\n",
				"^select DB_ID\\(N'Sales'\\)$\n\n " + type + "\n5\n"))
			using (SqlServerConnection connection = server.Connect())
			{
				// GetDatabaseIDs asks DB_ID for every database listed and keys them by id.
				var ids = connection.GetDatabaseIDs();
				// Sorting by id makes the check independent of the order in which the databases
				// were asked.
				Assert.Equal(new[] { "1 master", "5 Sales" }, ids.OrderBy(i => i.Key).Select(i => i.Key + " " + i.Value.Name));
			}
		}
	}

	// The data types the host offers for parameters and casts follow the server's version.
	public class DataTypeTests
	{
		/// <summary>
		/// Version 10.50 (SQL Server 2008 R2) has DATE and the spatial types. Version 9.0 has
		/// neither.
		/// </summary>
		[Theory]
		[InlineData("10.50.1600.1", "DATE", true)]
		[InlineData("9.0.1399", "DATETIME", false)]
		public void TypesFollowTheServersVersion(string version, string date, bool spatial)
		{
			// Only the version and edition query is scripted. The type lists come from the version
			// alone.
			using (var server = new TestServer("SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n" + version + "\t3\n"))
			using (SqlServerConnection connection = server.Connect())
			{
				// The date type offered for parameters is DATE from 10.50 on and DATETIME before.
				Assert.Equal(date, connection.GetDateDatatype());
				// The geography type is in the type list only when the version has spatial types.
				Assert.Equal(spatial, connection.GetDataTypeNames().Contains(SqlServerConnection.SqlGeographyTypeName));
				// The second argument is the parameter's extra information, given and read back as
				// the same string.
				var parameter = connection.CreateParameter("Decimal", "0,12,3");
				Assert.Equal("Decimal", connection.GetDataTypeName(parameter));
				Assert.Equal("0,12,3", connection.GetOtherInformation(parameter));
				// A simple string type of length 20 is NVARCHAR(20).
				Assert.Equal("NVARCHAR(20)", connection.GetSimpleStringDatatype(20));
			}
		}
	}

	// The debugger asks the scheme for an object's id; procedures' ids are kept until the cache is reset.
	public class ObjectIdTests
	{
		/// <summary>
		/// The cache is static and shared by all connections, so the test clears it before and
		/// between its checks.
		/// </summary>
		[Fact]
		public void ProcedureIdIsAskedOnce()
		{
			// The script answers the object_id query with 1237579447.
			using (var server = new TestServer("^select object_id\\(N'Sales\\.dbo\\.GetOrders'\\)$\n\n int\n1237579447\n"))
			using (SqlServerConnection connection = server.Connect()) // in master: the procedure's database is changed to
			{
				// Clearing first keeps an id cached by another test from making the first call
				// skip the server.
				SqlServerScheme.ResetObjectIDResolveCache();
				Quest.Toad.Trl.ITrl procedure = ObjectModel.Object(connection, "STOREDPROC", "Sales", "GetOrders", "dbo");
				// The first call asks the server. The second is answered from the cache.
				Assert.Equal(1237579447, SqlServerScheme.ResolveObjectID(procedure));
				Assert.Equal(1237579447, SqlServerScheme.ResolveObjectID(procedure));
				// Exactly one object_id query was sent for the two calls.
				Assert.Single(server.Statements, s => s.StartsWith("select object_id"));
				// The query ran in the procedure's database, reached with USE from master.
				Assert.Contains("USE [Sales]", server.Statements);
				SqlServerScheme.ResetObjectIDResolveCache();
				// After a reset the id is asked again, so the count of object_id queries becomes
				// two.
				Assert.Equal(1237579447, SqlServerScheme.ResolveObjectID(procedure));
				Assert.Equal(2, server.Statements.Count(s => s.StartsWith("select object_id")));
			}
		}
	}

	// The object palette shows the columns of the object selected, through the scheme's column list controller.
	public class PaletteTests
	{
		/// <summary>
		/// The same column script the search tests use gives the table two int columns.
		/// </summary>
		[Fact]
		public void PaletteListsTheTablesColumns()
		{
			using (var server = new TestServer(ObjectSearchTests.TableColumns("Orders", false, "OrderId", "Placed")))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// ObjectModel returns the table as a TableTrl, whose column trls fill the palette.
				var table = (Trl.Tables.TableTrl)ObjectModel.Object(connection, "TABLE", "Sales", "Orders", "dbo");
				// The palette's controller comes from the scheme and is not tied to a connection.
				// Fill gives it the table and its columns.
				var palette = StartTests.Provider.Scheme.ColumnListController;
				palette.Fill(table, table.GetColumnTrls().Cast<Quest.Toad.Trl.ITrl>());
				// Five columns, for name, type, comment, nullability and default, with their
				// internal names.
				Assert.Equal(new[] { "ssNameColumn", "ssDatatypeColumn", "ssCommentColumn", "ssTableAllowNullColumn", "ssTableDefaultColumn" }, palette.Columns.Select(c => c.Name));
				Assert.Equal(new[] { "OrderId", "Placed" }, palette.Nodes.Select(n => n.Values[0]));
				// The first node's values are the name, the type, an empty comment and true.
				Assert.Equal(new object[] { "OrderId", "int", "", true }, palette.Nodes[0].Values);
			}
		}
	}

	// Code insight: the host's editor lists the tables of the database whose names start with what was typed, through
	// the dialect the scheme builds from the insight templates. Owners the session uses by default (its schema, or its
	// user before SQL Server 2005) are not written; the others are.
	public class CodeInsightTests
	{
		/// <summary>
		/// On version 15 the session's owner is its schema, Ops, so OrderLines is written without
		/// owner. On version 8 the session's owner is the user tester, who owns no table, so
		/// OrderLines keeps Ops. dbo's Orders is unqualified in both.
		/// </summary>
		[Theory]
		[InlineData("15.0.2000.5", "select schema_name()", "Ops", "OrderLines|[OrderLines]")]
		[InlineData("8.0.2039", "select user_name()", "tester", "Ops.OrderLines|[Ops].[OrderLines]")]
		public void TablesAreListedWithTheirOwners(string version, string sessionOwner, string owner, string orderLines)
		{
			// The session owner query is matched whole, with its parentheses escaped. The table
			// list matches both catalogs and has four tables, one of which doesn't start with Or.
			using (var server = new TestServer(
				"SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n" + version + "\t3\n",
				"^" + sessionOwner.Replace("(", "\\(").Replace(")", "\\)") + "$\n\n nvarchar\n" + owner + "\n",
				"FROM (sys\\.tables|sysobjects) obj\n\nName nvarchar\tSchema nvarchar\tType nvarchar\tIsFileTable int\tPartitioned bit\n" +
					"Orders\tdbo\tU\t0\t0\nOrderLines\tOps\tU\t0\t0\nOrder Notes\tHr\tU\t0\t0\nAudit\tdbo\tU\t0\t0\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// CodeInsight builds the dialect for this connection.
				var dialect = StartTests.Provider.Scheme.CodeInsight(connection);
				// GetDefaultOwner and ReadObjectList are not public, so they are called through
				// reflection on the dialect.
				Func<string, object[], object> call = (name, args) => typeof(SqlServerLanguageDialect).GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(dialect, args);
				// The default owners read for Sales decide which names drop their owner below.
				var defaultOwners = (List<string>)call("GetDefaultOwner", new object[] { connection, "Sales" });
				var include = new CodeInsight.IncludeInsight("TABLE", CodeInsight.IncludeTypeEnum.Object, false, false, false, CodeInsight.IncludeCombine.And, false);
				// The typed text "Or" selects tables whose names start with it. Audit is left out,
				// Order Notes is kept.
				var items = (List<CodeInsight.IInsightItem>)call("ReadObjectList", new object[] { connection, include, "Sales", null, "Or", false, "Sales", defaultOwners, false });
				// Each item gives a name and the text inserted. Parts are bracketed in the text,
				// so Order Notes' space is kept. Ordinal sorting puts Hr first, then
				// Ops.OrderLines or OrderLines before Orders, because 'p' and 'L' sort before 's'.
				Assert.Equal(new[] { "Hr.Order Notes|[Hr].[Order Notes]", orderLines, "Orders|[Orders]" }, items.Select(i => i.Name + "|" + i.Text).OrderBy(n => n, StringComparer.Ordinal));
			}
		}

		// The editor's database is the one the script's last USE before the caret names, as the server spells it.
		[Fact]
		public void ScriptsUseGivesTheContextDatabase()
		{
			// The server's database list spells the name Sales. The script's USE names it sales.
			using (var server = new TestServer(
				"FROM sys\\.server_permissions\n\nPrivilege nvarchar\tPermissionName nvarchar\tPermissionState nvarchar\n",
				"FROM sys\\.databases\n\nName nvarchar\tHasAccess bit\tLastBackupDate datetime\tOwner nvarchar\tSourceDbId int\tIsBrokerEnabled bit\tStatus nvarchar\tInStandBy bit\tAccessMode nvarchar\tReadOnly bit\tIsSystemDatabase bit\tContainment int\n" +
					"master\t1\tNULL\tsa\tNULL\t0\tONLINE\t0\tMULTI_USER\t0\t1\t0\nSales\t1\tNULL\tsa\tNULL\t1\tONLINE\t0\tMULTI_USER\t0\t0\t0\n"))
			using (SqlServerConnection connection = server.Connect("master"))
			{
				// The caret is at the end of the script, after the USE and GO.
				string script = "USE [sales]\nGO\nSELECT * FROM ";
				// The database found is spelled as in the server's list, not as typed in the USE.
				Assert.Equal("Sales", StartTests.Provider.Scheme.CodeInsight(connection).GetContextDatabase(script, script.Length, connection));
			}
		}

		// The temporary tables, variables and table variables the script declares or uses before the caret are offered, from the
		// parse of its statements (a DECLARE ends with its last declaration, with no ';'); a table variable's columns are read past
		// their types' own parentheses.
		[Fact]
		public void ScriptsTempTablesAndVariablesAreOffered()
		{
			// The declared types are looked up among the database's user-defined types: it has none.
			using (var server = new TestServer("FROM sys\\.types obj\\s+WHERE obj\\.is_user_defined = 1\n\nName nvarchar\tSchema nvarchar\tCLRType bit\tTableType bit\tBaseType nvarchar\tLength int\tPrecision int\tScale int\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The dialect's private parse and list methods are called through reflection, as
				// in the test above.
				var dialect = StartTests.Provider.Scheme.CodeInsight(connection);
				Func<string, object[], object> call = (name, args) => typeof(SqlServerLanguageDialect).GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(dialect, args);
				// Two DECLAREs without semicolons, a SELECT INTO a temporary table and a SET at
				// the end where the caret is.
				string script = "DECLARE @Count int, @Name nvarchar(50)\nDECLARE @Lines TABLE (Id int, Qty int)\nSELECT Id INTO #Big FROM dbo.Orders WHERE Total > @Count\nSET @";
				// Builds an insight for the typed prefix and lets the dialect parse each piece of
				// each chunk of the script into its extra context, with the caret at the script's
				// end.
				Func<string, string, CodeInsight.Insight> parsedIn = (text, typed) =>
				{
					var insight = new CodeInsight.Insight(typed);
					foreach (IParserChunk chunk in connection.Parser.Chunks(text))
						foreach (Quest.QP5.IParsable piece in chunk.Pieces)
							call("ParseExtraContext", new object[] { connection, piece, text.Length, "Sales", insight.ExtraContext });
					return insight;
				};
				// The script is parsed again for each prefix, so each insight starts with its own
				// empty context.
				Func<string, CodeInsight.Insight> parsed = typed => parsedIn(script, typed);
				// The extra context's TypeTables entry holds the one table variable. Its real trl
				// lists the variable's columns by name.
				Func<CodeInsight.Insight, string[]> columns = insight => ((Quest.Toad.Trl.ITrlColumnList)((Quest.Toad.Trl.ITrlSynonym)((System.Collections.IEnumerable)insight.ExtraContext["TypeTables"]).Cast<object>().Single()).GetRealTrl()).GetColumnTrls().Select(c => c.Name).ToArray();
				Func<string, CodeInsight.Insight, List<CodeInsight.IInsightItem>> offered = (list, insight) => (List<CodeInsight.IInsightItem>)call("ReadVirtualList",
					new object[] { connection, insight, new CodeInsight.IncludeInsight(list, CodeInsight.IncludeTypeEnum.Insight, false, false, false, CodeInsight.IncludeCombine.Or, false), false, "Sales", false });
				// Variables are offered for the @ prefix, together with the server's @@ system
				// variables.
				var variables = offered("VARIABLE", parsed("@")).Select(i => i.Name).ToList();
				// @Lines is a table variable and is listed among the variables too. Both
				// declarations of the first DECLARE are found.
				Assert.Equal(new[] { "@Count", "@Lines", "@Name" }, variables.Where(v => !v.StartsWith("@@")));
				Assert.Contains("@@ROWCOUNT", variables);
				// #Big is found from the SELECT INTO, not from a CREATE TABLE.
				Assert.Equal(new[] { "#Big" }, offered("TEMPTABLE", parsed("#")).Select(i => i.Name));
				var tables = parsed("@");
				// The table variable's description repeats its TABLE definition after the name.
				Assert.Equal("@Lines -- TABLE (Id int, Qty int)", offered("VARTABLE", tables).Single().Description);
				Assert.Equal(new[] { "Id", "Qty" }, columns(tables));
				// decimal(10, 2) holds a comma inside its own parentheses. The three columns show
				// that the comma doesn't split the column list.
				Assert.Equal(new[] { "Id", "Price", "Qty" }, columns(parsedIn("DECLARE @Lines TABLE (Id int, Price decimal(10, 2), Qty int)\nSELECT * FROM ", "@")));
			}
		}
	}

	// Version control asks for the objects of a schema and when each was last changed, in the schema's database (the
	// connection is in master).
	public class VersionControlTests
	{
		/// <summary>
		/// The connection opens in master while the schema is in Sales.
		/// </summary>
		[Fact]
		public void SchemasObjectsComeWithTheirChangeDates()
		{
			// Four objects: a table, a procedure, a trigger and a user-defined type without a
			// change date.
			using (var server = new TestServer("SELECT type, schema_name, name, modify_date.*@schema = N'Ops'\n\ntype nvarchar\tschema_name nvarchar\tname nvarchar\tmodify_date datetime\n" +
				"U \tOps\tOrders\t2024-05-01 10:30:00.000\nP \tOps\tGetOrders\t2024-05-02 08:00:00.000\nTR\tOps\tOrdersAudit\t2024-05-02 09:00:00.000\nUDDT\tOps\tPhone\tNULL\n"))
			using (SqlServerConnection connection = server.Connect())
			{
				var vc = connection.VersionControlExtension;
				var schema = StartTests.Provider.Scheme.ImplementTrl(connection.TypeTrlPath + "SCHEMA/Sales/Ops", connection);
				// The stamps map each object's trl to its change date. A missing date has no
				// value.
				var stamps = vc.GetLastModificationStamps(schema);
				// The trigger TR is not among the stamps. U becomes TABLE, P STOREDPROC and UDDT
				// keeps its code. The UDDT has no date, so its line ends with the space.
				Assert.Equal(new[] { "TABLE Sales.Ops.Orders 2024-05-01", "STOREDPROC Sales.Ops.GetOrders 2024-05-02", "UDDT Sales.Ops.Phone " },
					stamps.Select(p => p.Key.Parser.Type + " " + QualifiedName(p.Key) + " " + (p.Value.HasValue ? p.Value.Value.ToString("yyyy-MM-dd") : "")));
				// The first object is supported by version control.
				Assert.True(vc.GetVCSupported(stamps.Keys.First()));
				// TABLE.CHANGE is one of the types version control lists.
				Assert.Contains("TABLE.CHANGE", vc.GetVCTypes().Cast<string>());
			}
		}

		private static string QualifiedName(Quest.Toad.Trl.ITrl trl)
		{
			// Parser.Schema is the database and Extra[1] the owner, giving database.owner.object.
			return trl.Parser.Schema + "." + trl.Parser.Extra[1] + "." + trl.Parser.DatabaseObject;
		}
	}

	// The host's feature security lists what administrators may restrict for the platform: the browser's types and
	// their tabs, fewer in the analysts' edition. The host makes the provider and asks it.
	[Collection(EditionCollection.Name)]
	public class SecurityClassTests
	{
		/// <summary>
		/// With the analysts' flag off, the statistics tab is listed. With it on, it isn't.
		/// </summary>
		[Theory]
		[InlineData(false, true)]
		[InlineData(true, false)]
		public void BrowserTypesAndTabsAreListed(bool analysts, bool statistics)
		{
			// AnalystsApp is static, which is why the class runs in the Edition collection and
			// restores the flag in finally.
			Map.MapValidation.AnalystsApp = analysts;
			try
			{
				// The provider is built directly, as the host does. A connection with no server is
				// enough.
				var classes = new SqlServerSecurityProvider().GetSecurityClasses("SqlServer", StartTests.NewConnection());
				// The list starts with the browser's table type, then its constraints tab.
				Assert.Equal(new[] { "Browser.TABLE", "Browser.TABLE.CONSTRAINTS" }, classes.Take(2).Select(c => c.ToString()));
				Assert.Equal(statistics, classes.Any(c => c.Name == "TABLE.STATISTICS"));
				// Procedures fall under the Programmability group.
				Assert.Equal("Programmability", classes.Single(c => c.Name == "STOREDPROC").Group);
				// No name is listed twice.
				Assert.Equal(classes.Count, classes.Select(c => c.Name).Distinct().Count());
			}
			finally
			{
				// Restored to false, even when an assertion fails.
				Map.MapValidation.AnalystsApp = false;
			}
		}
	}

	// The query builder's SQL for SQL Server, from the engine the host makes: its functions, the names of the tables
	// put in, and the statement that saves a query's rows into a new table, which runs on the server.
	public class QueryBuilderTests
	{
		/// <summary>
		/// The default server answer is enough: only the final statement's text is checked.
		/// </summary>
		[Fact]
		public void QueryIsSavedIntoANewTable()
		{
			using (var server = new TestServer())
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The engine is built directly, as the host makes it, and is given the connection
				// on each call.
				var engine = new SqlEngineSqlServer();
				Assert.Contains("Stdev", engine.AggregateFunctions(connection, false).Cast<string>());
				// The display name Stdev maps to the SQL template STDEV({0}).
				Assert.Equal("STDEV({0})", engine.AggregateFunctionDisplayToSql(connection, "Stdev"));
				// Scalar function templates keep their $...$ fields for the builder to fill.
				Assert.Contains("SUBSTRING($Fieldname$, $StartPos$, $Length$)", engine.ScalarFunctions(connection).Cast<string>());
				var orders = new ModelerDrawing.DrawingControls.TableObject { Name = "Orders", Tag = ObjectModel.Object(connection, "TABLE", "Sales", "Orders", "dbo") };
				// The table's name comes from the object in the drawing's Tag, written as
				// database.owner.table.
				string table = engine.BuildTableName(orders, StartTests.Provider.Scheme);
				Assert.Equal("Sales.dbo.Orders", table);
				Assert.True(engine.IsCreateTableAsSupported(connection));
				// The clauses are given as the builder would produce them, with the WHERE keyword
				// part of WhereClause.
				var clauses = new QueryBuilder.SelectClauses { ColumnsClause = "Id, Total", TablesClause = table, WhereClause = "WHERE Total > 10" };
				// The new table's name is given to Execute, not to the engine. It shows up after
				// INTO in the statement the server gets.
				connection.Execute(engine.GetCreateTableAsStatement(clauses, connection), "BigOrders");
				// The exact text, with its double space after SELECT, its line break before FROM
				// and its trailing spaces, is what the server received.
				Assert.Equal("SELECT  Id, Total INTO BigOrders \nFROM Sales.dbo.Orders WHERE Total > 10   ", server.Statements.Last());
			}
		}
	}

	// Data grid edit: the table's Data tab reads the rows; a row the user changes is written back with the statement the
	// connection's command builder makes from the table's key.
	public class DataEditTests
	{
		/// <summary>
		/// Three answers: the key query run with NO_BROWSETABLE ON, whose answer names Id as the
		/// key of Sales.dbo.Orders; the rows of the Data tab; and one row updated. The column list
		/// answers the table's column query.
		/// </summary>
		[Fact]
		public void ChangedRowIsWrittenBack()
		{
			using (var server = new TestServer(
				"NO_BROWSETABLE ON.*FROM \\[Sales\\]\\.\\[dbo\\]\\.\\[Orders\\]\ntable Sales.dbo.Orders Id\nId int\tCustomer nvarchar\n",
				"^SELECT \\* FROM \\[Sales\\]\\.\\[dbo\\]\\.\\[Orders\\]$\n\nId int\tCustomer nvarchar\n1\tO'Neil\n2\tSmith\n",
				"^UPDATE \\[Sales\\]\\.\\[dbo\\]\\.\\[Orders\\]\nrows 1\n",
				ObjectSearchTests.TableColumns("Orders", false, "Id", "Customer")))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The Data tab's trl is the table's location with /DATA added.
				var data = new Trl.Tables.TableDataTrl(ObjectModel.Object(connection, "TABLE", "Sales", "Orders", "dbo").Location + "/DATA", connection);
				IDbConnection session = connection.Db();
				// The adapter is made for the session. Its fill reads the rows, and its update
				// uses the command builder.
				using (ToadDataAdapter adapter = data.CreateAdapter(session))
				{
					var rows = new FastTable();
					adapter.Fill(rows);
					// Rows come in the server's order. The second row is Smith.
					Assert.Equal(new object[] { 2, "Smith" }, rows.Rows[1].ItemArray);
					// AcceptChanges marks the filled rows as unchanged, so only the edit below is
					// written back.
					rows.AcceptChanges();
					rows.Rows[1]["Customer"] = "Smyth";
					// Update returns the rows the server reports, 1 here.
					Assert.Equal(1, adapter.Update(rows));
				}
				string update = server.Statements.Single(s => s.StartsWith("UPDATE"));
				// Every column is set and every original value is compared, each with its own NULL
				// check. The new Customer is @p2 and its original is @p6. The Id is the same
				// before and after, 2. @p3 and @p5 are NULL because the original values are not
				// null.
				Assert.Equal("UPDATE [Sales].[dbo].[Orders] SET [Id] = @p1, [Customer] = @p2 WHERE (((@p3 = 1 AND [Id] IS NULL) OR ([Id] = @p4)) AND ((@p5 = 1 AND [Customer] IS NULL) OR ([Customer] = @p6)))\n" +
					"@p1 = 2\n@p2 = N'Smyth'\n@p3 = NULL\n@p4 = 2\n@p5 = NULL\n@p6 = N'Smith'", update);
			}
		}

		// A row read by a query that takes a parameter is written back too.
		[Fact]
		public void ChangedRowOfAQueryWithAParameterIsWrittenBack()
		{
			// Same as above, but the rows come from a query that takes @Min.
			using (var server = new TestServer(
				"NO_BROWSETABLE ON.*FROM \\[Sales\\]\\.\\[dbo\\]\\.\\[Orders\\]\ntable Sales.dbo.Orders Id\nId int\tCustomer nvarchar\n",
				"^SELECT \\* FROM \\[Sales\\]\\.\\[dbo\\]\\.\\[Orders\\] WHERE Id > @Min\n\nId int\tCustomer nvarchar\n2\tSmith\n",
				"^UPDATE \\[Sales\\]\\.\\[dbo\\]\\.\\[Orders\\]\nrows 1\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			using (ToadDataAdapter adapter = connection.Adapter("SELECT * FROM [Sales].[dbo].[Orders] WHERE Id > :Min", 1))
			{
				// The rows are read through the parameterised query.
				var rows = new FastTable();
				adapter.Fill(rows);
				// AcceptChanges again, so only the edit counts as changed.
				rows.AcceptChanges();
				rows.Rows[0]["Customer"] = "Smyth";
				// The one changed row is written back, as the scripted rows 1 reports.
				Assert.Equal(1, adapter.Update(rows));
			}
		}
	}

	// Import of rows into a table: the host hands the connection the rows read; the connection inserts them in blocks.
	public class ImportTests
	{
		[Fact]
		public void RowsAreInsertedIntoTheTable()
		{
			// The server answers the insert batch with two rows.
			using (var server = new TestServer("^insert into \\[dbo\\]\\.\\[Orders\\]\nrows 2\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				var rows = new FastTable();
				rows.Columns.Add("Id", typeof(int));
				// The UNICODE extended property makes the string column written as an N literal.
				rows.Columns.Add("Customer", typeof(string)).ExtendedProperties["UNICODE"] = true;
				rows.Columns.Add("Placed", typeof(DateTime));
				rows.AddRow(new object[] { 1, "O'Neil", new DateTime(2024, 5, 1) });
				// The second row's Customer is null, to check how a null is written.
				rows.AddRow(new object[] { 2, null, new DateTime(2024, 5, 2) });
				// ImportDataAllowed is the host's check before it hands rows over.
				Assert.True(connection.ImportDataAllowed);
				// Import returns the row count the server reported, 2.
				Assert.Equal(2, connection.Import("[dbo].[Orders]", rows, null));
				// Both rows go in one batch, each insert ending with a semicolon. The null is
				// written as null, the string as N'O''Neil' with its quote doubled and the dates
				// in yyyy-MM-dd HH:mm:ss.fff.
				Assert.Equal("insert into [dbo].[Orders] ([Id], [Customer], [Placed]) values (1,N'O''Neil','2024-05-01 00:00:00.000'); insert into [dbo].[Orders] ([Id], [Customer], [Placed]) values (2,null,'2024-05-02 00:00:00.000');",
					server.Statements.Last());
			}
		}
	}

	// The monitoring console: the host starts the installed console the scheme picks, on the connection's server, with
	// the connect string the scheme gives.
	public class MonitoringConsoleTests
	{
		[Fact]
		public void ConsoleIsStartedOnTheConnectionsServer()
		{
			// A unique folder under the temp path holds a console file for the scheme to find.
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "Console");
			// The console's file name is a private static field of the scheme, read through
			// reflection so the test uses the same name.
			string file = (string)typeof(SqlServerScheme).GetField("c_sSpotlightConsoleFilename", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
			Directory.CreateDirectory(folder);
			try
			{
				// An empty file is enough for the console to count as installed.
				File.WriteAllText(Path.Combine(folder, file), "");
				// The password is stored encrypted, as the connection keeps it. The instance name
				// holds a space and a backslash.
				var connection = StartTests.Provider.CreateConnection(new Quest.Toad.ConnectionManager.SqlServerConnectMediator { FullInstanceName = "db host\\inst", UserName = "tester", Password = Util.Encryption.Encrypt("secret") });
				var scheme = StartTests.Provider.Scheme;
				string commands = null;
				// With one candidate given, it is picked, and the command line is returned through
				// the ref argument.
				string console = scheme.ShowSpotlightSelectorIfNeed(connection, null, null, new[] { Path.Combine(folder, file) }, ref commands);
				Assert.Equal(Path.Combine(folder, file), console);
				// The command line names the instance with the space taken out of the host.
				Assert.Equal("/openSQL:dbhost\\inst", commands);
				// The connect string gives the password decrypted. Its database part comes last
				// and is not checked.
				Assert.StartsWith("address=db host\\inst,user=tester,password=secret,database=", scheme.GetSpotlightConnectString(connection));
			}
			finally
			{
				// The unique folder's parent, the Guid folder, is deleted with everything under
				// it.
				Directory.Delete(Path.GetDirectoryName(folder), true);
			}
		}
	}

	// Change password: the user types the new password, the server takes it, and the connection keeps it.
	public class ChangePasswordTests
	{
		[Fact]
		public void NewPasswordIsKept()
		{
			// A Windows Forms timer ticks on the thread's message loop, which keeps running while
			// ChangePassword shows its dialog. That lets the timer answer the dialog.
			using (var server = new TestServer())
			using (SqlServerConnection connection = server.Connect("Sales"))
			using (var type = new System.Windows.Forms.Timer { Interval = 200 })
			{
				// CanChangePassword is the host's check before it offers the command.
				Assert.True(connection.CanChangePassword);
				// On each tick, every open password form gets the new password in each text box
				// and is accepted. The ToArray keeps the loop safe when a form closes while the
				// open forms are enumerated.
				type.Tick += (sender, e) =>
				{
					foreach (var form in System.Windows.Forms.Application.OpenForms.OfType<Gui.Dialogs.PasswordInputForm>().ToArray())
					{
						foreach (var box in form.Controls.OfType<System.Windows.Forms.TextBox>()) box.Text = "n3w!";
						form.AcceptButton.PerformClick();
					}
				};
				type.Start();
				// ChangePassword returns true once the server took the new password.
				Assert.True(connection.ChangePassword());
				// The kept connect string now holds the new password.
				Assert.Equal("n3w!", new System.Data.SqlClient.SqlConnectionStringBuilder(connection.ConnectString).Password);
				// A thread-safe session is taken and handed back after the change.
				connection.Release(connection.Db(ConnectionType.ThreadSafe));
			}
		}
	}
}
