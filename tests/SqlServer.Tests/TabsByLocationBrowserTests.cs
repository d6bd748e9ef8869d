/*
 * Checks the browser tabs of tables, views, indexes, stored procedures, functions and DDL triggers
 * against a scripted TestServer. Each answer string is a regular expression for the statement it
 * answers, then a blank line, then a header of column names with their SQL types, then
 * tab-separated rows. Each test builds a server from such answers, connects to Sales, and reaches
 * a tab by its location (BrowserTabs.At) or by its type name and location (BrowserTabs.Tab). It
 * then compares the flattened cells from BrowserTabs.Shown, the tab's child nodes from GetTrls, or
 * script text. Most asserts jump to a label with SkipWhile and take the cells after it, so they
 * still hold if other rows or properties are added around it.
 */
using System.Linq;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.Trl;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// A table's tabs. Under Mono the table node's child list can't be made (its script tab is built on Workflow and WPF),
	// so each tab is reached by its location through the scheme, as the host does, or, where the scheme has no location
	// for it, made as the table's child list makes it.
	public class TableBrowserTests
	{
		/// <summary>
		/// The Orders fixture. It holds the Sales database row and the table's properties: 42 rows,
		/// partitioned on Qty by scheme psQty and function pfQty with a LEFT boundary. It also
		/// holds four columns, two indexes, four constraints, two data rows, three partitions, two
		/// statistics, one outgoing and one incoming foreign key, one trigger, dependencies,
		/// permissions, a user, and type and view lookups. The patterns are regexes, which is why
		/// brackets, dots and parentheses are escaped.
		/// </summary>
		static readonly string[] Answers = { "AS \\[RecoveryModelDescription\\].*FROM sys\\.databases d\n\nName nvarchar\tDateCreated datetime\tCollation nvarchar\tCompatibilityLevel int\tRecoveryModelDescription nvarchar\tTotalSize float\tLogSize float\tDataSize float\tIndexSize float\tUnusedSize float\tUnallocatedSpace float\tLastFullBackupDate datetime\tLastDiffBackupDate datetime\tLastLogBackupDate datetime\tDefaultFileGroup nvarchar\tFullTextEnabled nvarchar\tIsBrokerEnabled nvarchar\tIsDbChainingOn nvarchar\tIsTrustworthyOn nvarchar\tLoginSID varbinary\tOriginalDbName nvarchar\tPrimaryFilePath nvarchar\tSystemObject nvarchar\tFederationMember bit\tDefaultLanguageId int\tDefaultLanguageName nvarchar\tDefaultFulltextLanguageId int\tDefaultFulltextLanguageName nvarchar\tIsNestedTriggersOn nvarchar\tIsTransformNoiseWordsOn nvarchar\tTwoDigitYearCutoff int\tRecoveryTimeInSeconds int\tNonTransactedAccess tinyint\tNonTransactedDirectoryName nvarchar\nSales\t2024-01-02 09:00:00.000\tSQL_Latin1_General_CP1_CI_AS\t150\tFULL\t24\t8\t10\t2\t1\t3\tNULL\tNULL\tNULL\tPRIMARY\t1\t0\t0\t0\t0x01\t\t/var/opt/mssql/data/Sales.mdf\t0\t0\t0\t\t0\t\t1\t0\t2049\t60\t0\t\n", "AS \\[FilestreamColumnsCount\\]\n\nTableID int\tName nvarchar\tSchema nvarchar\tDateCreated datetime\tDateModified datetime\tSystemObject nvarchar\tFilestreamColumnsCount int\tAnsiNullsStatus nvarchar\tQuotedIdentifierStatus nvarchar\tIndexable nvarchar\tHasIndex nvarchar\tHasClusteredIndex nvarchar\tReplicated nvarchar\tIsFileTable int\tFileTableDirectory nvarchar\tFileTableCollation nvarchar\tDataSpaceUsed float\tFilegroup nvarchar\tIndexSpaceUsed float\tTextFilegroup nvarchar\tRowCount bigint\tPartitioned nvarchar\tPartitionScheme nvarchar\tPartitionFunction nvarchar\tPartitionBoundary nvarchar\tPartitionColumn nvarchar\tVarDecimalStorageFormatEnabled nvarchar\tFStreamFilegroup nvarchar\tFStreamPartitionScheme nvarchar\tLockEscalation tinyint\n581577110\tOrders\tdbo\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t0\t0\t1\t1\t1\t1\t1\t0\t0\t\t\t0.0625\tPRIMARY\t0.015625\tPRIMARY\t42\t1\tpsQty\tpfQty\tLEFT\tQty\t0\t\t\t0\n", "AS \\[IdentityIsNotForReplication\\]\n\nColumnID int\tColumn Name nvarchar\tTypeSchema nvarchar\tType nvarchar\tCLRType bit\tUserDefined bit\tLength int\tNumericPrecision int\tNumericScale int\tBaseType nvarchar\tPrimaryKey bit\tPosInPKey int\tOrderInPKey nvarchar\tUniqueKey bit\tForeignKey bit\tNot Null bit\tIdentity bit\tSeed bigint\tIncrement bigint\tIdentityIsNotForReplication bit\tRowGuidCol bit\tComputed bit\tComputedText nvarchar\tDeterministic bit\tCollation nvarchar\tDefaultOwner nvarchar\tDefaultName nvarchar\tDefaultCnstr nvarchar\tDefaultCnstrName nvarchar\tRuleOwner nvarchar\tRuleName nvarchar\tDescription nvarchar\tUsesDatabaseCollation bit\tPersisted bit\tXmlSchemaNamespaceSchema nvarchar\tXmlSchemaNamespace nvarchar\tXmlDocumentConstraint int\tFilestream bit\tSparse bit\tColumnSet bit\n1\tOrderID\tsys\tint\t0\t0\t4\t10\t0\t\t1\t1\tA\t0\t0\t1\t1\t1\t1\t0\t0\t0\t\t0\t\t\t\t\t\t\t\tOrder number\t1\t0\t\t\t0\t0\t0\t0\n2\tCustomer\tsys\tnvarchar\t0\t0\t100\t0\t0\t\t0\t0\t\t0\t1\t1\t0\tNULL\tNULL\t0\t0\t0\t\t0\tSQL_Latin1_General_CP1_CI_AS\t\t\t\t\t\t\t\t1\t0\t\t\t0\t0\t0\t0\n3\tQty\tsys\tint\t0\t0\t4\t10\t0\t\t0\t0\t\t0\t0\t0\t0\tNULL\tNULL\t0\t0\t0\t\t0\t\t\t\t((1))\tDF_Orders_Qty\t\t\t\t1\t0\t\t\t0\t0\t0\t0\n4\tTotal\tsys\tint\t0\t0\t4\t10\t0\t\t0\t0\t\t0\t0\t0\t0\tNULL\tNULL\t0\t0\t1\t([Qty]*(2))\t1\t\t\t\t\t\t\t\t\t1\t0\t\t\t0\t0\t0\t0\n", "AS \\[IgnoreDuplKeys\\].*AS \\[SpatialType\\]\n\nIndexID int\tPK bit\tName nvarchar\tCreateDate datetime\tModifyDate datetime\tUnique bit\tIsUniqueConstraint bit\tType int\tColumnList nvarchar\tPadIndex bit\tFillFactor int\tIgnoreDuplKeys bit\tStatsNorecompute bit\tAllowPageLocks bit\tAllowRowLocks bit\tIndexType int\tSpatialType int\tObjectType nvarchar\tDataspaceType nvarchar\tStorageType nvarchar\tStorageName nvarchar\tDescription nvarchar\tPartitionColumn nvarchar\tPartitionFunction nvarchar\tPartitionBoundary nvarchar\tDisabled bit\tFStreamFilegroup nvarchar\tFStreamPartitionScheme nvarchar\tFilterDefinition nvarchar\n1\t1\tPK_Orders\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t1\t0\t1\t[OrderID]\t0\t0\t0\t0\t1\t1\t1\t0\tU\tFG\tFG\tPRIMARY\t\t\t\t\t0\t\t\t\n2\t0\tIX_Orders_Customer\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t0\t0\t2\t[Customer] DESC\t1\t80\t0\t0\t1\t1\t2\t0\tU\tFG\tFG\tPRIMARY\tCustomer lookup\t\t\t\t0\t\t\t([Qty]>(0))\n", "AS \\[EnumConstraintType\\]\n\nEnumConstraintType int\tName nvarchar\tEnabled bit\tcreate_date datetime\tmodify_date datetime\tColumnList nvarchar\tDescription nvarchar\tSortOrderField int\tTableQualifier nvarchar\tTableSchema nvarchar\tTableName nvarchar\tTableColumnName nvarchar\tKeySequence int\tRelativeName nvarchar\tRelativeTableQualifier nvarchar\tRelativeTableSchema nvarchar\tRelativeTableName nvarchar\tRelativeTableColumnName nvarchar\tRelativeKeySequence int\tNotForReplication bit\tTrustedFK bit\tUpdateRule int\tDeleteRule int\n4\tPK_Orders\t1\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t[OrderID]\t\t1\tSales\tdbo\tOrders\t\t0\t\t\t\t\t\t0\t0\t1\t-1\t-1\n8\tFK_Orders_Customers\t1\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t[Customer]\tWho ordered\t3\tSales\tdbo\tOrders\t\t0\tPK_Customers\tSales\tdbo\tCustomers\t\t0\t0\t1\t0\t1\n1\tCK_Orders_Qty\t1\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\tQty\t\t4\tSales\tdbo\tOrders\t\t0\t\t\t\t\t\t0\t0\t1\t-1\t-1\n16\tDF_Orders_Qty\t1\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\tQty\t\t5\tSales\tdbo\tOrders\t\t0\t\t\t\t\t\t0\t0\t1\t-1\t-1\n", "N'TABLE', @Name, NULL, NULL\\)\n\nName nvarchar\tValue nvarchar\nMS_Description\tCustomer orders\n", "AS \\[withnocheck\\]\n\nName nvarchar\tEnabled bit\tText nvarchar\tNotForReplication int\twithnocheck bit\nCK_Orders_Qty\t1\t([Qty]>(0))\t0\t0\n", "^SELECT \\* FROM \\[Sales\\]\\.\\[dbo\\]\\.\\[Orders\\]\n\nOrderID int\tCustomer nvarchar\tQty int\tTotal int\n1\tContoso\t3\t6\n2\tFabrikam\t1\t2\n", "AS \\[RowsInPartition\\]\n\nID int\tPartitionNumber int\tFilegroup nvarchar\tRange nvarchar\tFilestreamFilegroup nvarchar\tDataCompressionDesc nvarchar\tDataSpaceID int\tBoundaryValueOnRight bit\tFSDataSpaceID int\tRowsInPartition bigint\n1\t1\tPRIMARY\t100\t\tNONE\t1\t0\t0\t30\n2\t2\tFG2\t100,200\t\tPAGE\t2\t0\t0\t10\n3\t3\tFG3\t200,\t\tNONE\t3\t0\t0\t2\n",
			"AS \\[IsFromIndexCreation\\]\n\nName nvarchar\tIsAutoCreated bit\tIsFromIndexCreation bit\tLastUpdated datetime\tIsFiltered bit\tFilter nvarchar\nPK_Orders\t0\t1\t2024-05-03 08:00:00.000\t0\t\nST_Orders_Qty\t0\t0\t2024-05-03 08:05:00.000\t1\t([Qty]>(1))\n", "AS \\[FKForReplication\\].*WHERE ft\\.name = @Name\n\nFKName nvarchar\tFKEnabled bit\tPKTableQualifier nvarchar\tPKTableSchema nvarchar\tPKTableName nvarchar\tPKName nvarchar\tPKTableColumnName nvarchar\tKeySequence int\tFKTableQualifier nvarchar\tFKTableSchema nvarchar\tFKTableName nvarchar\tFKTableColumnName nvarchar\tFKForReplication bit\tTrustedFK bit\tUpdateRule int\tDeleteRule int\nFK_Orders_Customers\t1\tSales\tdbo\tCustomers\tPK_Customers\tName\t1\tSales\tdbo\tOrders\tCustomer\t1\t1\t0\t1\n", "AS \\[FKForReplication\\].*WHERE pt\\.name = @Name\n\nFKName nvarchar\tFKEnabled bit\tPKTableQualifier nvarchar\tPKTableSchema nvarchar\tPKTableName nvarchar\tPKName nvarchar\tPKTableColumnName nvarchar\tKeySequence int\tFKTableQualifier nvarchar\tFKTableSchema nvarchar\tFKTableName nvarchar\tFKTableColumnName nvarchar\tFKForReplication bit\tTrustedFK bit\tUpdateRule int\tDeleteRule int\nFK_Items_Orders\t0\tSales\tdbo\tOrders\tPK_Orders\tOrderID\t1\tSales\tdbo\tItems\tOrderID\t0\t0\t2\t3\n", "AS \\[ExecutionContextPrincipal\\].*WHERE tr\\.parent_class = 1\n\nName nvarchar\tDateCreated datetime\tDateModified datetime\tEnabled bit\tType nvarchar\tInsert bit\tUpdate bit\tDelete bit\tParentType nvarchar\tNotForReplication bit\tAnsiNullsStatus bit\tQuotedIdentifierStatus bit\tIsEncrypted bit\tDefinition nvarchar\tTriggerType nvarchar\tExecutionContext int\tExecutionContextPrincipal nvarchar\tAssemblyName nvarchar\tClassName nvarchar\tMethodName nvarchar\ntrOrdersAudit\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t1\tAFTER\t1\t1\t0\tU \t0\t1\t1\t0\tCREATE TRIGGER dbo.trOrdersAudit ON dbo.Orders AFTER INSERT, UPDATE AS SET NOCOUNT ON\tTR\t1\tNULL\t\t\t\n", "@deps TABLE.*@Name = N'Orders'.*@DependencyType = 1\n\nObjectType smallint\tType nvarchar\tName nvarchar\tOwner nvarchar\n2\t\tOrderTotals\tdbo\n8\t\ttrOrdersAudit\tdbo\n", "@deps TABLE.*@Name = N'Orders'.*@DependencyType = 0\n\nObjectType smallint\tType nvarchar\tName nvarchar\tOwner nvarchar\n101\t\tPhone\tdbo\n", "AS \\[ColumnPermissions\\].*FROM sys\\.database_permissions\n\nGrantor nvarchar\tGrantee nvarchar\tGranteeType nvarchar\tPrivilege nvarchar\tPermissionState nvarchar\tColumnPermissions bit\ndbo\tclerk\tS\tSL\tG\t0\ndbo\tclerk\tS\tUP\tG\t1\ndbo\tauditors\tR\tDL\tD\t0\n", "AS \\[TriggerName\\].*WHERE obj\\.parent_class = 1\n\nTriggerName nvarchar\tObjectName nvarchar\tSchemaName nvarchar\tDateCreated datetime\tDateModified datetime\tEnabled bit\ntrOrdersAudit\tOrders\tdbo\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t1\n", "FROM sys\\.database_principals\\) obj.*WHERE obj\\.type IN \\('S', 'U'\n\nName nvarchar\tUserID int\tLogin nvarchar\tLoginSID varbinary\tDefaultSchema nvarchar\tHasDBAccess bit\tType nvarchar\tCreated datetime\tModified datetime\nu1\t5\tl1\t0x0105\tOps\t1\tSQL_USER\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\n", "@Level0Type, @Level0Name, @Level1Type, @Level1Name, @Level2Type, NULL.*@Level2Type = N'TRIGGER'\n\nObjectName nvarchar\tName nvarchar\tValue nvarchar\ntrOrdersAudit\tMS_Description\tAudits order changes\n", "AS \\[CLRType\\].*AS \\[TableType\\].*AS \\[BaseType\\]\\s+FROM sys\\.types t\\s+WHERE\n\nCLRType bit\tTableType bit\tBaseType nvarchar\n0\t0\tint\n", "AS \\[IsSystemObject\\].*AS \\[SchemaBinding\\]\\s+FROM sys\\.all_views v\n\nIsSystemObject bit\tIsEncrypted bit\tSchemaBinding nvarchar\n0\t0\t0\n" };

		/// <summary>
		/// A table location is kind, database, name, an empty segment, then schema. Each tab
		/// location adds one more segment to it, such as /PROPERTIES or /COLUMNS.
		/// </summary>
		const string Orders = "TABLE/Sales/Orders//dbo";

		[Fact]
		public void PropertiesShowTheTableItsStorageAndPartitioning()
		{
			// The server and connection are disposed in reverse order when the block ends, so
			// every test leaves nothing open even when an assert throws.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The tab is reached through the scheme at the table's location plus /PROPERTIES.
				// Its Name is the caption the host shows, Properties.
				ITrl tab = BrowserTabs.At(connection, Orders + "/PROPERTIES");
				Assert.Equal("Properties", tab.Name);
				// Shown flattens the tab's view into strings; for a property list each property
				// becomes a label cell followed by its value cell.
				string[] properties = BrowserTabs.Shown(tab);
				// ID shows the TableID cell 581577110. Name and Schema follow it as the next
				// pairs, so these six cells pin both the labels and their order.
				Assert.Equal(new[] { "ID", "581577110", "Name", "Orders", "Schema", "dbo" }, properties.SkipWhile(p => p != "ID").Take(6));
				// Row count is the RowCount cell 42, and the Partitioned cell 1 shows as True.
				// Scheme and column come from PartitionScheme psQty and PartitionColumn Qty, and
				// no partition function property sits between them in this list.
				Assert.Equal(new[] { "Row count", "42", "Partitioned", "True", "Partition scheme", "psQty", "Partition column", "Qty" },
					properties.SkipWhile(p => p != "Row count").Take(8));
			}
		}

		[Fact]
		public void ColumnsShowTypesIdentityDefaultsAndFormulasAndAreColumnNodes()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The columns tab lists one row per column of the IdentityIsNotForReplication
				// answer, in that answer's row order.
				ITrl tab = BrowserTabs.At(connection, Orders + "/COLUMNS");
				string[] shown = BrowserTabs.Shown(tab);
				// OrderID's row gives its type and flags, then the identity as (seed, increment)
				// built from its Seed and Increment cells, both 1, so (1, 1). Last comes its
				// Description, Order number.
				Assert.Equal(new[] { "OrderID", "int", "True", "False", "False", "True", "(1, 1)", "Order number" }, shown.SkipWhile(s => s != "OrderID").Take(8));
				// nvarchar takes its length from the Length cell, so Customer's 100 shows as
				// nvarchar(100).
				Assert.Equal(new[] { "Customer", "nvarchar(100)" }, shown.SkipWhile(s => s != "Customer").Take(2));
				// Qty's default ((1)) comes from its DefaultCnstr cell, and Total's formula
				// ([Qty]*(2)) from its ComputedText cell. Their place in the grid is not checked,
				// only that they appear.
				Assert.Contains("((1))", shown);
				Assert.Contains("([Qty]*(2))", shown);
				// The tab's children are its columns, one node per answer row. Column scripts and
				// relations elsewhere rely on them being ColumnTrl nodes.
				TrlCollection columns = tab.GetTrls();
				Assert.Equal(new[] { "OrderID", "Customer", "Qty", "Total" }, columns.Select(c => c.Name));
				Assert.All(columns, c => Assert.IsType<ColumnTrl>(c));
			}
		}

		// A datetime2(3) column's type shows its fractional digits (the catalog's scale), not its size in bytes (7).
		[Fact]
		public void ColumnsShowADatetime2sDigits()
		{
			// Two answers go ahead of the fixture. The first answers only the statement that
			// chooses c.scale over c.max_length; the second answers any statement its own header
			// matches. They differ only in the third field, 3 against 7, so the shown datetime2(3)
			// proves the tab used the first statement's value.
			using (var server = new TestServer(new[] { "THEN c\\.scale ELSE c\\.max_length.*" + Database.TableColumns("Placed|datetime2|3|1"), Database.TableColumns("Placed|datetime2|7|1") }.Concat(Answers).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				Assert.Equal(new[] { "Placed", "datetime2(3)" }, BrowserTabs.Shown(BrowserTabs.At(connection, Orders + "/COLUMNS")).SkipWhile(s => s != "Placed").Take(2));
			}
		}

		[Fact]
		public void DataShowsTheTablesRows()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The data tab has no location in the scheme, so it is made by its type name with
				// the DATA location, as the table's child list makes it.
				ITrl tab = BrowserTabs.Tab(connection, "Tables.TableDataTrl", Orders + "/DATA");
				// The view is the four header cells of the SELECT * answer followed by each row's
				// cells in order: 1 Contoso 3 6, then 2 Fabrikam 1 2.
				Assert.Equal(new[] { "OrderID", "Customer", "Qty", "Total", "1", "Contoso", "3", "6", "2", "Fabrikam", "1", "2" }, BrowserTabs.Shown(tab));
			}
		}

		[Fact]
		public void StatisticsShowEachStatisticAndAreStatisticNodes()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Statistics come from the IsFromIndexCreation answer, one row per statistic.
				ITrl tab = BrowserTabs.Tab(connection, "Tables.TableStatisticsTrl", Orders + "/STATISTICS");
				// For ST_Orders_Qty, IsAutoCreated 0 and IsFromIndexCreation 0 show False and
				// LastUpdated shows as 05/03/2024 08:05:00. IsFiltered 1 shows True, followed by
				// its filter text.
				Assert.Equal(new[] { "ST_Orders_Qty", "False", "False", "05/03/2024 08:05:00", "True", "([Qty]>(1))" },
					BrowserTabs.Shown(tab).SkipWhile(s => s != "ST_Orders_Qty").Take(6));
				// One child node per statistic, in the answer's order, including PK_Orders, which
				// came from an index.
				Assert.Equal(new[] { "PK_Orders", "ST_Orders_Qty" }, tab.GetTrls().Select(s => s.Name));
			}
		}

		[Fact]
		public void IndexesShowKindKeysAndTheFocusedIndexsOptionsAndAreIndexNodes()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The indexes grid is filled from the IgnoreDuplKeys/SpatialType answer, and its
				// first row, PK_Orders, is the focused one.
				ITrl tab = BrowserTabs.At(connection, Orders + "/INDEXES");
				string[] shown = BrowserTabs.Shown(tab);
				// Each index row shows name, create date, modify date, a description and the
				// ColumnList. PK_Orders has Type 1, Unique 1 and storage FG on PRIMARY, which
				// gives Clustered, unique, on PRIMARY filegroup.
				Assert.Equal(new[] { "PK_Orders", "05/01/2024 10:30:00", "05/02/2024 11:00:00", "Clustered, unique, on PRIMARY filegroup", "[OrderID]" },
					shown.SkipWhile(s => s != "PK_Orders").Take(5));
				// IX_Orders_Customer has Type 2 and Unique 0, which gives Nonclustered, on PRIMARY
				// filegroup. Its key list keeps the DESC order as given.
				Assert.Equal(new[] { "IX_Orders_Customer", "05/01/2024 10:30:00", "05/02/2024 11:00:00", "Nonclustered, on PRIMARY filegroup", "[Customer] DESC" },
					shown.SkipWhile(s => s != "IX_Orders_Customer").Take(5));
				// The focused index is enabled (the server gives it as not disabled).
				Assert.Equal(new[] { "Unique", "True", "Enabled", "True" }, shown.SkipWhile(s => s != "Unique").Take(4));
				// One IndexTrl child per row, in answer order. IsClustered must be true for
				// exactly one of them, or Single throws.
				TrlCollection indexes = tab.GetTrls();
				Assert.Equal(new[] { "PK_Orders", "IX_Orders_Customer" }, indexes.Select(i => i.Name));
				// The storage page of a table's script takes its clustered index from these nodes.
				Assert.Equal("PK_Orders", indexes.Cast<IndexTrl>().Single(i => i.IsClustered).Name);
			}
		}

		// The detail pane shows the columns of the index in the focused row (the first).
		[Fact]
		public void IndexesShowTheFocusedIndexsColumns()
		{
			// An answer for the column detail of PK_Orders is put first. Its pattern needs
			// @IndexName = N'PK_Orders', so it only answers the detail query for the focused first
			// row.
			using (var server = new TestServer(new[] { "AS \\[Included\\].*AS \\[AllowNulls\\].*@IndexName = N'PK_Orders'\n\nName nvarchar\tColumnID int\tTypeSchema nvarchar\tType nvarchar\tLength int\tNumericPrecision int\tNumericScale int\tBaseType nvarchar\tPosInPKey int\tOrderInPKey nvarchar\tIncluded bit\tAllowNulls bit\nOrderID\t1\tsys\tint\t4\t10\t0\t\t1\tA\t0\t0\n" }.Concat(Answers).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				string[] shown = BrowserTabs.Shown(BrowserTabs.At(connection, Orders + "/INDEXES"));
				// The detail row for OrderID shows its type int, its key position 1 and its order
				// cell A as Asc.
				Assert.Equal(new[] { "OrderID", "int", "1", "Asc" }, shown.SkipWhile(s => s != "OrderID").Take(4));
				// Statements records what the connection sent. This proves the detail was asked
				// for by the focused index's name and not filled from elsewhere.
				Assert.Contains(server.Statements, s => s.Contains("@IndexName = N'PK_Orders'"));
			}
		}

		[Fact]
		public void ConstraintsShowEveryKindAndAreConstraintNodes()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The constraints tab groups every kind from the EnumConstraintType answer under
				// one location.
				ITrl tab = BrowserTabs.At(connection, Orders + "/CONSTRAINTS");
				string[] shown = BrowserTabs.Shown(tab);
				// Each row's EnumConstraintType picks the kind label shown before its name.
				// PK_Orders's row expects Primary Key, then its name, then Enabled 1 as True.
				Assert.Equal(new[] { "Primary Key", "PK_Orders", "True" }, shown.SkipWhile(s => s != "Primary Key").Take(3));
				// The rows of FK_Orders_Customers, CK_Orders_Qty and DF_Orders_Qty expect Foreign
				// Key, Check and Default before their names.
				Assert.Equal(new[] { "Foreign Key", "FK_Orders_Customers" }, shown.SkipWhile(s => s != "Foreign Key").Take(2));
				Assert.Equal(new[] { "Check", "CK_Orders_Qty" }, shown.SkipWhile(s => s != "Check").Take(2));
				Assert.Equal(new[] { "Default", "DF_Orders_Qty" }, shown.SkipWhile(s => s != "Default").Take(2));
				// One child node per constraint, in the answer's row order, whatever its kind.
				Assert.Equal(new[] { "PK_Orders", "FK_Orders_Customers", "CK_Orders_Qty", "DF_Orders_Qty" }, tab.GetTrls().Select(c => c.Name));
			}
		}

		// Servers before version 9 have these three tabs instead of Constraints.
		[Fact]
		public void OlderServersTabsShowForeignKeysReferencesAndChecks()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The relationships tab has no scheme location, so it is made by type name. Its
				// rows come from the answer filtered on ft.name, this table's outgoing keys.
				ITrl relationships = BrowserTabs.Tab(connection, "Tables.TableRelationshipsTrl", Orders + "/RELATIONSHIPS");
				// FK_Orders_Customers: FKEnabled 1 shows True, and the referenced table shows as
				// [dbo].[Customers] from PKTableSchema and PKTableName. Then come the key
				// PK_Customers, its column Name, FKForReplication and TrustedFK as True, and
				// UpdateRule 0 and DeleteRule 1 as No action and Cascade. Nothing follows, so no
				// extra cells may be added after it.
				Assert.Equal(new[] { "FK_Orders_Customers", "True", "[dbo].[Customers]", "PK_Customers", "Name", "True", "True", "No action", "Cascade" },
					BrowserTabs.Shown(relationships).SkipWhile(s => s != "FK_Orders_Customers"));
				// Only the outgoing key becomes a node here.
				Assert.Equal(new[] { "FK_Orders_Customers" }, relationships.GetTrls().Select(c => c.Name));
				// Referenced-by reads the answer filtered on pt.name, the keys of other tables
				// that point at Orders.
				ITrl referencedBy = BrowserTabs.Tab(connection, "Tables.TableReferencedByTrl", Orders + "/REFERENCEDBY");
				// FK_Items_Orders has FKEnabled 0, shown False, then the referencing table
				// [dbo].[Items] and its column OrderID.
				Assert.Equal(new[] { "FK_Items_Orders", "False", "[dbo].[Items]", "OrderID" }, BrowserTabs.Shown(referencedBy).SkipWhile(s => s != "FK_Items_Orders").Take(4));
				// Unlike the other two, the check constraints tab does have a scheme location.
				ITrl checks = BrowserTabs.At(connection, Orders + "/CHECKCONSTRAINTS");
				// CK_Orders_Qty shows Enabled 1 as True, then its check text ([Qty]>(0)).
				Assert.Equal(new[] { "CK_Orders_Qty", "True", "([Qty]>(0))" }, BrowserTabs.Shown(checks).SkipWhile(s => s != "CK_Orders_Qty").Take(3));
				Assert.Equal(new[] { "CK_Orders_Qty" }, checks.GetTrls().Select(c => c.Name));
			}
		}

		[Fact]
		public void TriggersShowTheFocusedTriggersScriptAndAreTriggerNodes()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Triggers come from the answer filtered on tr.parent_class = 1, and the first row
				// is focused.
				ITrl tab = BrowserTabs.Tab(connection, "Tables.TableTriggersTrl", Orders + "/TRIGGERS");
				string[] shown = BrowserTabs.Shown(tab);
				// The first shown cell holds the focused trigger's script, which contains its
				// Definition text.
				Assert.Contains("CREATE TRIGGER dbo.trOrdersAudit ON dbo.Orders AFTER INSERT, UPDATE AS SET NOCOUNT ON", shown[0]);
				// trOrdersAudit shows Enabled True, AFTER, then Insert and Update True and Delete
				// False. The following flags are False, and ExecutionContext 1 with a NULL
				// principal shows as CALLER.
				Assert.Equal(new[] { "trOrdersAudit", "True", "AFTER", "True", "True", "False", "False", "False", "CALLER" }, shown.SkipWhile(s => s != "trOrdersAudit"));
				Assert.Equal(new[] { "trOrdersAudit" }, tab.GetTrls().Select(t => t.Name));
			}
		}

		[Fact]
		public void TriggerScriptDropsAndCreatesTheTriggerWithItsDescription()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The trigger node is the tab's only child.
				ITrl trigger = BrowserTabs.Tab(connection, "Tables.TableTriggersTrl", Orders + "/TRIGGERS").GetTrls().Single();
				// RecreateSource is compared in full with TriggerScript, so any change to spacing
				// or statement order fails this test.
				Assert.Equal(TriggerScript, ((ITrlSource)trigger).RecreateSource);
			}
		}

		const string TriggerScript = "USE [Sales];\nGO\nIF EXISTS (SELECT * FROM sys.triggers WHERE object_id = OBJECT_ID(N'[dbo].[trOrdersAudit]'))\nBEGIN\nUSE [Sales];\nDROP TRIGGER [dbo].[trOrdersAudit];\nEND\nGO\n\nSET ANSI_NULLS ON;\nGO\nSET QUOTED_IDENTIFIER ON;\nGO\nIF NOT EXISTS (SELECT * FROM sys.triggers WHERE object_id = OBJECT_ID(N'[dbo].[trOrdersAudit]'))\nEXEC [sys].[sp_executesql] @statement = N'CREATE TRIGGER dbo.trOrdersAudit ON dbo.Orders AFTER INSERT, UPDATE AS SET NOCOUNT ON';\nGO\nIF NOT EXISTS (SELECT * FROM ::fn_listextendedproperty(N'MS_Description', N'SCHEMA', N'dbo', N'TABLE', N'Orders', N'TRIGGER', N'trOrdersAudit'))\nEXEC [sys].[sp_addextendedproperty] @name = N'MS_Description', @value = N'Audits order changes', @level0type = N'SCHEMA', @level0name = N'dbo', @level1type = N'TABLE', @level1name = N'Orders', @level2type = N'TRIGGER', @level2name = N'trOrdersAudit';\nGO\n";

		[Fact]
		public void PartitionsShowEachRangeAndThePartitioning()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Partitions come from the RowsInPartition answer, three rows for the psQty
				// scheme.
				ITrl tab = BrowserTabs.Tab(connection, "Tables.TablePartitionsTrl", Orders + "/PARTITIONS");
				string[] shown = BrowserTabs.Shown(tab);
				// After the Rows header each partition shows number, filegroup, range, compression
				// and row count. With BoundaryValueOnRight 0, Range 100 becomes -∞ < value <= 100
				// and 100,200 becomes 100 < value <= 200. The open-ended 200, becomes 200 < value
				// < ∞, and the row counts 30, 10 and 2 follow their rows.
				Assert.Equal(new[] { "1", "PRIMARY", "-∞ < value <= 100", "NONE", "30", "2", "FG2", "100 < value <= 200", "PAGE", "10", "3", "FG3", "200 < value < ∞", "NONE", "2" },
					shown.SkipWhile(s => s != "Rows").Skip(1).Take(15));
				// The summary under the grid repeats the table's Partitioned, PartitionColumn,
				// PartitionScheme and PartitionFunction cells. Its LEFT PartitionBoundary shows as
				// Left boundary, and nothing may follow it.
				Assert.Equal(new[] { "Partitioned", "True", "Partition column", "Qty", "Partition scheme", "psQty", "Partition function", "pfQty", "Range", "Left boundary" },
					shown.SkipWhile(s => s != "Partitioned"));
			}
		}

		[Fact]
		public void DependenciesShowWhatUsesTheTableAndWhatItUses()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Dependencies read two answers on @Name = N'Orders', one per DependencyType.
				ITrl tab = BrowserTabs.Tab(connection, "Tables.TableDependencyTrl", Orders + "/FULLDEPENDENCES");
				// The DependencyType = 1 names, OrderTotals and trOrdersAudit, come before the
				// DependencyType = 0 name, Phone. The view and routine tests below show the same
				// order.
				Assert.Equal(new[] { "OrderTotals", "trOrdersAudit", "Phone" }, BrowserTabs.Shown(tab));
			}
		}

		[Fact]
		public void GrantsShowTableAndColumnPermissionsAndExtendedPropertiesTheDescription()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// Grants read the ColumnPermissions answer from sys.database_permissions.
				ITrl grants = BrowserTabs.Tab(connection, "Tables.TableGrantsTrl", Orders + "/GRANTS");
				string[] shown = BrowserTabs.Shown(grants);
				// The first dbo row is clerk's SL privilege, shown as Select. Its state G gives
				// True in the first of the three flags and False in the other two.
				Assert.Equal(new[] { "dbo", "clerk", "Select", "True", "False", "False" }, shown.SkipWhile(s => s != "dbo").Take(6));
				// auditors' DL privilege shows as Delete. Its state D gives True only in the third
				// flag.
				Assert.Equal(new[] { "auditors", "Delete", "False", "False", "True" }, shown.SkipWhile(s => s != "auditors").Take(5));
				ITrl extended = BrowserTabs.At(connection, Orders + "/EXTENDEDPROPERTIES");
				// The extended properties view is its Name and Value header, then each property's
				// pair, here only the table's MS_Description.
				Assert.Equal(new[] { "Name", "Value", "MS_Description", "Customer orders" }, BrowserTabs.Shown(extended));
			}
		}

		// A view of Orders, its materializing index and an INSTEAD OF trigger; answered before the table's answers.
		static readonly string[] ViewAnswers = { "AS \\[ReturnsViewMetadata\\]\n\nViewID int\tName nvarchar\tSchema nvarchar\tDateCreated datetime\tDateModified datetime\tSystemObject nvarchar\tAnsiNullsStatus nvarchar\tQuotedIdentifierStatus nvarchar\tIsSchemaBound nvarchar\tIsEncrypted nvarchar\tIndexable nvarchar\tHasIndex nvarchar\tWithCheckOption nvarchar\tReplicated nvarchar\tReturnsViewMetadata nvarchar\tHasReplicationFilter nvarchar\tDefinition nvarchar\n733\tBigOrders\tdbo\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t0\t1\t1\t1\t0\t1\t1\t0\t0\t0\t0\tCREATE VIEW dbo.BigOrders WITH SCHEMABINDING AS SELECT OrderID, Customer FROM dbo.Orders WHERE Qty > 10\n",
			"AS \\[XmlDocumentConstraint\\].*FROM sys\\.all_columns\n\nColumnID int\tColumn Name nvarchar\tTypeSchema nvarchar\tType nvarchar\tCLRType bit\tUserDefined bit\tLength int\tNumericPrecision int\tNumericScale int\tBaseType nvarchar\tNot Null bit\tCollation nvarchar\tDescription nvarchar\tXmlSchemaNamespaceSchema nvarchar\tXmlSchemaNamespace nvarchar\tXmlDocumentConstraint bit\tFilestream bit\n1\tOrderID\tsys\tint\t0\t0\t4\t10\t0\t\t1\tNULL\tOrder number\t\t\t0\t0\n2\tCustomer\tsys\tnvarchar\t0\t0\t100\t0\t0\t\t0\tSQL_Latin1_General_CP1_CI_AS\t\t\t\t0\t0\n",
			"WHERE o\\.name = @ViewName\n\nName nvarchar\tType int\tUnique bit\tColumnList nvarchar\tPadIndex bit\tFillFactor int\tIgnoreDuplKeys bit\tStatsNorecompute bit\tAllowPageLocks bit\tAllowRowLocks bit\tStorageType nvarchar\tStorageName nvarchar\tDescription nvarchar\tPartitionColumn nvarchar\tPartitionFunction nvarchar\tPartitionBoundary nvarchar\tDisabled bit\nCIX_BigOrders\t1\t1\t[OrderID]\t0\t0\t0\t0\t1\t1\tFG\tPRIMARY\tMaterialized\t\t\t\t0\n",
			"@ObjName = N'BigOrders'\n\nName nvarchar\tDateCreated datetime\tDateModified datetime\tEnabled bit\tType nvarchar\tInsert bit\tUpdate bit\tDelete bit\tParentType nvarchar\tNotForReplication bit\tAnsiNullsStatus bit\tQuotedIdentifierStatus bit\tIsEncrypted bit\tDefinition nvarchar\tTriggerType nvarchar\tExecutionContext int\tExecutionContextPrincipal nvarchar\tAssemblyName nvarchar\tClassName nvarchar\tMethodName nvarchar\ntrBigOrders\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t1\tINSTEAD OF\t1\t0\t0\tV \t0\t1\t1\t0\tCREATE TRIGGER dbo.trOrdersAudit ON dbo.BigOrders INSTEAD OF INSERT AS SET NOCOUNT ON\tTR\t1\tNULL\t\t\t\n",
			"^SELECT \\* FROM \\[Sales\\]\\.\\[dbo\\]\\.\\[BigOrders\\]\n\nOrderID int\tCustomer nvarchar\n7\tContoso\n9\tNorthwind\n", "@deps TABLE.*@Name = N'BigOrders'.*@DependencyType = 0\n\nObjectType smallint\tType nvarchar\tName nvarchar\tOwner nvarchar\n3\t\tOrders\tdbo\n", "@deps TABLE.*@Name = N'BigOrders'.*@DependencyType = 1\n\nObjectType smallint\tType nvarchar\tName nvarchar\tOwner nvarchar\n", "N'VIEW', @Name\n\nName nvarchar\tValue nvarchar\nMS_Description\tOrders over ten\n" };

		/// <summary>
		/// Most view tabs are made by type name. Only properties and columns are reached through
		/// the scheme.
		/// </summary>
		[Fact]
		public void ViewTabsShowItsPropertiesColumnsDataIndexesTriggersDependenciesGrantsAndDescription()
		{
			// The view answers come first so they answer the view's statements. The shared Answers
			// still answer the rest, such as the database row and the grants.
			using (var server = new TestServer(ViewAnswers.Concat(Answers).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The view location has the same shape as a table's, with the VIEW kind.
				const string view = "VIEW/Sales/BigOrders//dbo";
				// ID shows ViewID 733, then Name BigOrders.
				Assert.Equal(new[] { "ID", "733", "Name", "BigOrders" }, BrowserTabs.Shown(BrowserTabs.At(connection, view + "/PROPERTIES")).SkipWhile(s => s != "ID").Take(4));
				ITrl columns = BrowserTabs.At(connection, view + "/COLUMNS");
				// The second column row shows ColumnID 2, the name, nvarchar(100) from Length 100,
				// Not Null 0 as False, and its collation.
				Assert.Equal(new[] { "2", "Customer", "nvarchar(100)", "False", "SQL_Latin1_General_CP1_CI_AS" }, BrowserTabs.Shown(columns).SkipWhile(s => s != "2").Take(5));
				Assert.All(columns.GetTrls(), c => Assert.IsType<ColumnTrl>(c));
				// The data view is the SELECT * answer's header followed by its two rows.
				Assert.Equal(new[] { "OrderID", "Customer", "7", "Contoso", "9", "Northwind" }, BrowserTabs.Shown(BrowserTabs.Tab(connection, "Views.ViewDataTrl", view + "/DATA")));
				ITrl indexes = BrowserTabs.Tab(connection, "Views.ViewIndexesTrl", view + "/INDEXES");
				string[] index = BrowserTabs.Shown(indexes);
				// The view's index answer has no date columns, so CIX_BigOrders shows only its
				// description and its key list. Type 1, Unique 1 and FG on PRIMARY give Clustered,
				// unique, on PRIMARY filegroup.
				Assert.Equal(new[] { "CIX_BigOrders", "Clustered, unique, on PRIMARY filegroup", "[OrderID]" }, index.SkipWhile(s => s != "CIX_BigOrders"));
				// Disabled 0 shows as Enabled True, the same as for a table's focused index.
				Assert.Equal(new[] { "Unique", "True", "Enabled", "True" }, index.SkipWhile(s => s != "Unique").Take(4));
				Assert.IsType<IndexTrl>(Assert.Single(indexes.GetTrls()));
				ITrl triggers = BrowserTabs.Tab(connection, "Views.ViewTriggersTrl", view + "/TRIGGERS");
				string[] shown = BrowserTabs.Shown(triggers);
				// The answer's Definition names trOrdersAudit, but the expected script names
				// [dbo].[trBigOrders]. The script therefore takes the schema and the row's Name
				// for the trigger's name, in brackets, rather than the definition's own.
				Assert.Contains("CREATE TRIGGER [dbo].[trBigOrders] ON dbo.BigOrders INSTEAD OF INSERT", shown[0]);
				// trBigOrders shows Enabled True, INSTEAD OF, then Insert 1 as True and Update and
				// Delete as False.
				Assert.Equal(new[] { "trBigOrders", "True", "INSTEAD OF", "True", "False", "False" }, shown.SkipWhile(s => s != "trBigOrders").Take(6));
				// The DependencyType = 1 answer for BigOrders has no rows, so its list shows
				// (none). After it comes Orders, from DependencyType = 0.
				Assert.Equal(new[] { "(none)", "Orders" }, BrowserTabs.Shown(BrowserTabs.Tab(connection, "Views.ViewDependencyTrl", view + "/FULLDEPENDENCES")));
				// The view's grants come from the shared permissions answer, so clerk's Select
				// appears here as it does for the table.
				Assert.Equal(new[] { "dbo", "clerk", "Select", "True", "False", "False" }, BrowserTabs.Shown(BrowserTabs.Tab(connection, "Views.ViewGrantsTrl", view + "/GRANTS")).SkipWhile(s => s != "dbo").Take(6));
				// The description comes from the answer keyed on N'VIEW', @Name.
				Assert.Contains("Orders over ten", BrowserTabs.Shown(BrowserTabs.Tab(connection, "Views.ViewExtendedPropertiesTrl", view + "/EXTENDEDPROPERTIES")));
			}
		}

		// The tables that reference this one: each relation pairs this table with its own key columns and the other with its
		// foreign key's columns.
		[Fact]
		public void ReferencingRelationsPairEachTableWithItsColumns()
		{
			// GetReferedTo builds its relations from the answer filtered on pt.name, the one
			// incoming key FK_Items_Orders.
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// The table node itself is reached at its bare location, without a tab segment.
				var orders = (Trl.Tables.TableTrl)BrowserTabs.At(connection, Orders);
				TrlRelation relation = Assert.Single(orders.GetReferedTo());
				// This side's column is Orders' OrderID, so its location is the table's location
				// plus /COLUMNS/OrderID, from PKTableColumnName.
				Assert.Equal(orders.Location + "/COLUMNS/OrderID", Assert.Single(relation.ThisColumns).Location);
				// The other side is Items, and its column OrderID comes from FKTableColumnName
				// under Items' own location.
				Assert.Equal(relation.OtherTrl.Location + "/COLUMNS/OrderID", Assert.Single(relation.OtherColumns).Location);
			}
		}
	}

	// An index's tabs (its columns with the index's properties, spatial settings, extended properties) and its script.
	public class IndexBrowserTests
	{
		internal static readonly string[] Answers = { "AS \\[RecoveryModelDescription\\].*FROM sys\\.databases d\n\nName nvarchar\tDateCreated datetime\tCollation nvarchar\tCompatibilityLevel int\tRecoveryModelDescription nvarchar\tTotalSize float\tLogSize float\tDataSize float\tIndexSize float\tUnusedSize float\tUnallocatedSpace float\tLastFullBackupDate datetime\tLastDiffBackupDate datetime\tLastLogBackupDate datetime\tDefaultFileGroup nvarchar\tFullTextEnabled nvarchar\tIsBrokerEnabled nvarchar\tIsDbChainingOn nvarchar\tIsTrustworthyOn nvarchar\tLoginSID varbinary\tOriginalDbName nvarchar\tPrimaryFilePath nvarchar\tSystemObject nvarchar\tFederationMember bit\tDefaultLanguageId int\tDefaultLanguageName nvarchar\tDefaultFulltextLanguageId int\tDefaultFulltextLanguageName nvarchar\tIsNestedTriggersOn nvarchar\tIsTransformNoiseWordsOn nvarchar\tTwoDigitYearCutoff int\tRecoveryTimeInSeconds int\tNonTransactedAccess tinyint\tNonTransactedDirectoryName nvarchar\nSales\t2024-01-02 09:00:00.000\tSQL_Latin1_General_CP1_CI_AS\t150\tFULL\t24\t8\t10\t2\t1\t3\tNULL\tNULL\tNULL\tPRIMARY\t1\t0\t0\t0\t0x01\t\t/var/opt/mssql/data/Sales.mdf\t0\t0\t0\t\t0\t\t1\t0\t2049\t60\t0\t\n", "AS \\[FilestreamColumnsCount\\]\n\nTableID int\tName nvarchar\tSchema nvarchar\tDateCreated datetime\tDateModified datetime\tSystemObject nvarchar\tFilestreamColumnsCount int\tAnsiNullsStatus nvarchar\tQuotedIdentifierStatus nvarchar\tIndexable nvarchar\tHasIndex nvarchar\tHasClusteredIndex nvarchar\tReplicated nvarchar\tIsFileTable int\tFileTableDirectory nvarchar\tFileTableCollation nvarchar\tDataSpaceUsed float\tFilegroup nvarchar\tIndexSpaceUsed float\tTextFilegroup nvarchar\tRowCount bigint\tPartitioned nvarchar\tPartitionScheme nvarchar\tPartitionFunction nvarchar\tPartitionBoundary nvarchar\tPartitionColumn nvarchar\tVarDecimalStorageFormatEnabled nvarchar\tFStreamFilegroup nvarchar\tFStreamPartitionScheme nvarchar\tLockEscalation tinyint\n581577110\tOrders\tdbo\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t0\t0\t1\t1\t1\t1\t1\t0\t0\t\t\t0.0625\tPRIMARY\t0.015625\tPRIMARY\t42\t1\tpsQty\tpfQty\tLEFT\tQty\t0\t\t\t0\n", "AS \\[IdentityIsNotForReplication\\]\n\nColumnID int\tColumn Name nvarchar\tTypeSchema nvarchar\tType nvarchar\tCLRType bit\tUserDefined bit\tLength int\tNumericPrecision int\tNumericScale int\tBaseType nvarchar\tPrimaryKey bit\tPosInPKey int\tOrderInPKey nvarchar\tUniqueKey bit\tForeignKey bit\tNot Null bit\tIdentity bit\tSeed bigint\tIncrement bigint\tIdentityIsNotForReplication bit\tRowGuidCol bit\tComputed bit\tComputedText nvarchar\tDeterministic bit\tCollation nvarchar\tDefaultOwner nvarchar\tDefaultName nvarchar\tDefaultCnstr nvarchar\tDefaultCnstrName nvarchar\tRuleOwner nvarchar\tRuleName nvarchar\tDescription nvarchar\tUsesDatabaseCollation bit\tPersisted bit\tXmlSchemaNamespaceSchema nvarchar\tXmlSchemaNamespace nvarchar\tXmlDocumentConstraint int\tFilestream bit\tSparse bit\tColumnSet bit\n1\tOrderID\tsys\tint\t0\t0\t4\t10\t0\t\t1\t1\tA\t0\t0\t1\t1\t1\t1\t0\t0\t0\t\t0\t\t\t\t\t\t\t\tOrder number\t1\t0\t\t\t0\t0\t0\t0\n2\tCustomer\tsys\tnvarchar\t0\t0\t100\t0\t0\t\t0\t0\t\t0\t1\t1\t0\tNULL\tNULL\t0\t0\t0\t\t0\tSQL_Latin1_General_CP1_CI_AS\t\t\t\t\t\t\t\t1\t0\t\t\t0\t0\t0\t0\n3\tQty\tsys\tint\t0\t0\t4\t10\t0\t\t0\t0\t\t0\t0\t0\t0\tNULL\tNULL\t0\t0\t0\t\t0\t\t\t\t((1))\tDF_Orders_Qty\t\t\t\t1\t0\t\t\t0\t0\t0\t0\n4\tTotal\tsys\tint\t0\t0\t4\t10\t0\t\t0\t0\t\t0\t0\t0\t0\tNULL\tNULL\t0\t0\t1\t([Qty]*(2))\t1\t\t\t\t\t\t\t\t\t1\t0\t\t\t0\t0\t0\t0\n", "AS \\[FilterDefinition\\]\\s+FROM sys\\.indexes i.*@IndexName = N'IX_Orders_Customer'\n\nIndexID int\tPK bit\tName nvarchar\tUnique bit\tIsUniqueConstraint bit\tType int\tIndexType int\tPadIndex bit\tFillFactor int\tIgnoreDuplKeys bit\tStatsNorecompute bit\tAllowPageLocks bit\tAllowRowLocks bit\tStorageType nvarchar\tStorageName nvarchar\tPartitionColumn nvarchar\tPartitionFunction nvarchar\tPartitionBoundary bit\tEnabled bit\tFStreamFilegroup nvarchar\tFStreamPartitionScheme nvarchar\tIndexSize bigint\tFilterDefinition nvarchar\n2\t0\tIX_Orders_Customer\t0\t0\t2\t2\t1\t80\t0\t0\t1\t1\tFG\tPRIMARY\t\t\t0\t1\t\t\t16\t([Qty]>(0))\n", "AS \\[SchemaName\\].*AS \\[IndexName\\].*@IndexName = N'IX_Orders_Customer'\n\nSchemaName nvarchar\tObjectName nvarchar\tIndexName nvarchar\tIndexType int\tObjectType nvarchar\tDataspaceType nvarchar\tSpatialType int\tEnabled bit\tStorageName nvarchar\tPartitionColumn nvarchar\tFStreamFilegroup nvarchar\tFStreamPartitionScheme nvarchar\ndbo\tOrders\tIX_Orders_Customer\t2\tU\tFG\t0\t1\tPRIMARY\t\t\t\n", "AS \\[Included\\].*AS \\[AllowNulls\\].*@IndexName = N'IX_Orders_Customer'\n\nName nvarchar\tColumnID int\tTypeSchema nvarchar\tType nvarchar\tLength int\tNumericPrecision int\tNumericScale int\tBaseType nvarchar\tPosInPKey int\tOrderInPKey nvarchar\tIncluded bit\tAllowNulls bit\nCustomer\t2\tsys\tnvarchar\t100\t0\t0\t\t1\tD\t0\t0\nQty\t3\tsys\tint\t4\t10\t0\t\t0\t\t1\t1\n", "FROM sys\\.spatial_index_tessellations st.*@ObjectName = N'SIX_Area'\n\nName nvarchar\tIndexType int\tTessellationScheme nvarchar\tXMIN float\tYMIN float\tXMAX float\tYMAX float\tLevel1 smallint\tLevel2 smallint\tLevel3 smallint\tLevel4 smallint\tCellsPerObject int\nSIX_Area\t4\tGEOMETRY_GRID\t0\t0\t500\t200\t64\t64\t16\t256\t16\n", "FROM sys\\.spatial_index_tessellations st\n\nName nvarchar\tIndexType int\tTessellationScheme nvarchar\tXMIN float\tYMIN float\tXMAX float\tYMAX float\tLevel1 nvarchar\tLevel2 nvarchar\tLevel3 nvarchar\tLevel4 nvarchar\tCellsPerObject int\n", "WHERE ep\\.class = 7 AND SCHEMA_NAME\\(o\\.schema_id\\) = @Owner\n\nName nvarchar\tValue nvarchar\nMS_Description\tCustomer lookup\n", "AS \\[right_boundary_value\\]\n\nindex_name nvarchar\tpartition_number int\tcompression_type int\tfilegroup nvarchar\tfilestream_filegroup nvarchar\tright_boundary_value nvarchar\trows bigint\tboundary_value_on_right int\nPK_Orders\t1\t0\tPRIMARY\t\t100\t30\t0\nPK_Orders\t2\t2\tFG2\t\t200\t10\t0\nPK_Orders\t3\t0\tFG3\t\t\t2\t0\nIX_Orders_Customer\t1\t0\tPRIMARY\t\t\t42\t-1\n", "FROM sys\\.data_spaces ds\\s+LEFT JOIN sys\\.filegroups fg\n\nID int\tName nvarchar\tIsDefault bit\tIsReadOnly bit\tIsFileStream bit\tFiles int\n1\tPRIMARY\t1\t0\t0\t1\n2\tFG2023\t0\t0\t0\t1\n3\tFG2024\t0\t0\t0\t1\n" };

		[Fact]
		public void TabsShowTheIndexsColumnsAndPropertiesAndItsDescription()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// An index location adds the owning table after the schema. The index node's
				// children are its tabs.
				TrlCollection tabs = BrowserTabs.At(connection, "INDEX/Sales/IX_Orders_Customer//dbo/Orders").GetTrls();
				// The tabs come in this order, with the script last.
				Assert.Equal(new[] { "Properties", "Spatial", "Extended Properties", "Script" }, tabs.Select(t => t.Name));
				// The first tab shows the index's column grid followed by its property list.
				string[] shown = BrowserTabs.Shown(tabs[0]);
				// Customer shows nvarchar(100), key position 1, order D as Desc, and Included and
				// AllowNulls 0 as False. Qty, an included column with no key position, expects 0
				// and then Included and AllowNulls 1 as True, with no order cell between them.
				Assert.Equal(new[] { "Customer", "nvarchar(100)", "1", "Desc", "False", "False", "Qty", "int", "0", "True", "True" },
					shown.SkipWhile(s => s != "Customer").Take(11));
				// The first Type is the column grid's header. After skipping it, the second Type
				// is the property: IndexType 2 shows Nonclustered, PadIndex 1 shows True, and
				// FillFactor shows 80.
				Assert.Equal(new[] { "Type", "Nonclustered", "Pad index", "True", "Fill factor", "80" }, shown.SkipWhile(s => s != "Type").Skip(1).SkipWhile(s => s != "Type").Take(6));
				Assert.Equal(new[] { "Filter definition", "([Qty]>(0))" }, shown.SkipWhile(s => s != "Filter definition").Take(2));
				// The properties the tab hides (the partition boundary, read only for scripts) are not lines of its view.
				Assert.DoesNotContain("PartitionBoundary", shown);
				// The columns of the index, in answer order, are the properties tab's child nodes.
				Assert.Equal(new[] { "Customer", "Qty" }, tabs[0].GetTrls().Select(c => c.Name));
				// The third tab is the extended properties, with the description Customer lookup.
				Assert.Equal(new[] { "Name", "Value", "MS_Description", "Customer lookup" }, BrowserTabs.Shown(tabs[2]));
			}
		}

		[Fact]
		public void SpatialTabShowsTheBoundingBoxAndGridDensities()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// SIX_Area has no properties answer, but its tabs are still made and its Spatial
				// tab reads the tessellation answer for that name.
				ITrl spatial = BrowserTabs.At(connection, "INDEX/Sales/SIX_Area//dbo/Orders").GetTrls().Single(t => t.Name == "Spatial");
				string[] shown = BrowserTabs.Shown(spatial);
				// The tessellation scheme and CellsPerObject 16 are shown as given.
				Assert.Equal(new[] { "Tessellation scheme", "GEOMETRY_GRID", "Cells per object", "16" }, shown.SkipWhile(s => s != "Tessellation scheme").Take(4));
				// X-max and Y-max come from XMAX 500 and YMAX 200. The grid levels 64, 64, 16 and
				// 256 show as Medium, Medium, Low and High, and nothing follows Level 4.
				Assert.Equal(new[] { "X-max", "500", "Y-max", "200", "Grids", "Level 1", "Medium", "Level 2", "Medium", "Level 3", "Low", "Level 4", "High" },
					shown.SkipWhile(s => s != "X-max"));
			}
		}

		[Fact]
		public void ScriptCreatesTheIndexWithItsKeysIncludedColumnsFilterOptionsAndFilegroup()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl index = BrowserTabs.At(connection, "INDEX/Sales/IX_Orders_Customer//dbo/Orders");
				// DESC comes from the D order and INCLUDE from the Qty row marked Included. The
				// filter gets an extra pair of parentheses, PAD_INDEX and FILLFACTOR come from
				// PadIndex 1 and FillFactor 80, and the trailing ON [PRIMARY] comes from
				// StorageName.
				const string create = "USE [Sales];\nGO\n\nCREATE NONCLUSTERED INDEX [IX_Orders_Customer]\nON [dbo].[Orders]\n([Customer] DESC)\nINCLUDE ([Qty])\nWHERE (([Qty]>(0)))\n"
					+ "WITH\n(\nPAD_INDEX = ON,\nFILLFACTOR = 80,\nIGNORE_DUP_KEY = OFF,\nSTATISTICS_NORECOMPUTE = OFF,\nONLINE = OFF,\nALLOW_ROW_LOCKS = ON,\nALLOW_PAGE_LOCKS = ON,\nDATA_COMPRESSION = NONE\n)\nON [PRIMARY];\nGO\n";
				// The script tab is the last child. Trailing newlines are cut and one is put back,
				// so the test does not depend on how many the script ends with.
				Assert.EndsWith(create, BrowserTabs.Script(index.GetTrls().Last()).TrimEnd('\n') + "\n");
				// The index node's own Source must end the same way as the script tab.
				Assert.EndsWith(create, ((ITrlSource)index).Source.TrimEnd('\n') + "\n");
			}
		}

		// A partitioned index is placed on its partition scheme by its partition column, both names in brackets.
		[Fact]
		public void ScriptPlacesAPartitionedIndexOnItsSchemeByItsColumn()
		{
			// Both edits turn filegroup storage into partition-scheme storage. In the properties
			// row FG PRIMARY with empty partition cells becomes PS psQty Qty pfQty, and in the
			// storage row FG with StorageName PRIMARY becomes PS with psQty and column Qty. Every
			// other answer is left unchanged.
			using (var server = new TestServer(Answers.Select(a => a.Replace("FG\tPRIMARY\t\t\t0\t1", "PS\tpsQty\tQty\tpfQty\t0\t1").Replace("U\tFG\t0\t1\tPRIMARY\t", "U\tPS\t0\t1\tpsQty\tQty")).ToArray()))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl index = BrowserTabs.At(connection, "INDEX/Sales/IX_Orders_Customer//dbo/Orders");
				// Placement moves from ON [PRIMARY] to the scheme with the column in brackets.
				Assert.EndsWith("\n)\nON [psQty] ([Qty]);\nGO\n", BrowserTabs.Script(index.GetTrls().Last()));
			}
		}
	}

	// A stored procedure's and a function's tabs, reached by their locations (their nodes' child lists hold the script Trl).
	public class RoutineBrowserTests
	{
		const string Parameters = "AS \\[IsReadOnly\\].*FROM sys\\.all_parameters\n\nPos int\tName nvarchar\tTypeSchema nvarchar\tType nvarchar\tCLRType bit\tUserDefined bit\tLength int\tNumericPrecision int\tNumericScale int\tBaseType nvarchar\tIsTableType bit\tIsOutput bit\tIsCursor bit\tCLRHasDefaultValue bit\tCLRDefaultValue nvarchar\tIsReadOnly bit\tDescription nvarchar\n1\t@Customer\tsys\tnvarchar\t0\t0\t100\t0\t0\tnvarchar\t0\t0\t0\t0\t\t0\tWho orders\n2\t@Qty\tsys\tint\t0\t0\t4\t10\t0\tint\t0\t1\t0\t0\t\t0\t\n";
		// It uses the table Orders, and the procedure NightlyLoad uses it.
		const string Uses = "@deps TABLE.*@DependencyType = 0\n\nObjectType smallint\tType nvarchar\tName nvarchar\tOwner nvarchar\n3\t\tOrders\tdbo\n";
		/// <summary>
		/// The pattern matches any dependency query with DependencyType = 1, whatever the object's
		/// name.
		/// </summary>
		const string UsedBy = "@deps TABLE.*@DependencyType = 1\n\nObjectType smallint\tType nvarchar\tName nvarchar\tOwner nvarchar\n4\t\tNightlyLoad\tops\n";

		[Fact]
		public void ProcedureTabsShowItsPropertiesParametersDependenciesGrantsAndDescription()
		{
			// BrowserTabs.Grants is a shared permissions answer. It is the only answer not written
			// out here.
			using (var server = new TestServer(Parameters, Uses, UsedBy, BrowserTabs.Grants,
				"AS \\[ProcID\\]\n\nProcID int\tName nvarchar\tSchema nvarchar\tDateCreated datetime\tDateModified datetime\tIsSystemObject nvarchar\tProcType nvarchar\tAnsiNullsStatus nvarchar\tQuotedIdentifierStatus nvarchar\tIsEncrypted nvarchar\tForReplication nvarchar\tRecompile nvarchar\tAssemblyName nvarchar\tClassName nvarchar\tMethodName nvarchar\tExecutionContext int\tExecutionContextPrincipal nvarchar\tDefinition nvarchar\n901\tAddOrder\tdbo\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t0\tP\t1\t1\t0\t0\t0\tNULL\tNULL\tNULL\t3\tclerk\tCREATE PROCEDURE dbo.AddOrder @Customer nvarchar(50), @Qty int = 1 OUTPUT AS INSERT INTO dbo.Orders (Customer, Qty) VALUES (@Customer, @Qty)\n",
				"fn_listextendedproperty\\(NULL, N.SCHEMA., @Owner, N.PROCEDURE.\n\nName nvarchar\tValue nvarchar\nMS_Description\tAdds an order\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// A procedure location has the same shape as a table's, with the STOREDPROC kind.
				const string procedure = "STOREDPROC/Sales/AddOrder//dbo";
				// ID shows ProcID 901.
				Assert.Equal(new[] { "ID", "901", "Name", "AddOrder" }, BrowserTabs.Shown(BrowserTabs.At(connection, procedure + "/PROPERTIES")).SkipWhile(s => s != "ID").Take(4));
				ITrl parameters = BrowserTabs.At(connection, procedure + "/PARAMS");
				// The type is built from the parameter row, not the definition, so @Customer shows
				// nvarchar(100) though the definition says nvarchar(50). Next come the BaseType
				// and Input, and IsOutput 1 turns @Qty into Output.
				Assert.Equal(new[] { "1", "@Customer", "nvarchar(100)", "nvarchar", "Input", "Who orders", "2", "@Qty", "int", "int", "Output" }, BrowserTabs.Shown(parameters).SkipWhile(s => s != "1"));
				// Each parameter becomes a child node named as in the row.
				Assert.Equal(new[] { "@Customer", "@Qty" }, parameters.GetTrls().Select(p => p.Name));
				// NightlyLoad, from DependencyType = 1, precedes Orders, from DependencyType = 0.
				Assert.Equal(new[] { "NightlyLoad", "Orders" }, BrowserTabs.Shown(BrowserTabs.Tab(connection, "StoredProcs.StoredProcDependencyTrl", procedure + "/FULLDEPENDENCES")));
				Assert.Equal(new[] { "dbo", "clerk", "Execute", "True", "False", "False" }, BrowserTabs.Shown(BrowserTabs.Tab(connection, "StoredProcs.StoredProcGrantsTrl", procedure + "/GRANTS")).SkipWhile(s => s != "dbo").Take(6));
				Assert.Contains("Adds an order", BrowserTabs.Shown(BrowserTabs.Tab(connection, "StoredProcs.StoredProcExtendedPropertiesTrl", procedure + "/EXTENDEDPROPERTIES")));
			}
		}

		[Fact]
		public void FunctionTabsShowItsPropertiesParametersDependenciesGrantsAndDescription()
		{
			// The same answers as the procedure test, with a UdfID properties answer and a
			// FUNCTION description in place of the procedure ones.
			using (var server = new TestServer(Parameters, Uses, UsedBy, BrowserTabs.Grants,
				"AS \\[UdfID\\]\n\nUdfID int\tName nvarchar\tSchema nvarchar\tDateCreated datetime\tDateModified datetime\tIsSystemObject nvarchar\tFunctionType nvarchar\tAnsiNullsStatus nvarchar\tQuotedIdentifierStatus nvarchar\tIsSchemaBound nvarchar\tIsEncrypted nvarchar\tIsDeterministic nvarchar\tAssemblyName nvarchar\tClassName nvarchar\tMethodName nvarchar\tNullOnNullInput nvarchar\tExecutionContext int\tExecutionContextPrincipal nvarchar\tDefinition nvarchar\n902\tTax\tdbo\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t0\tFN\t1\t1\t1\t0\t1\tNULL\tNULL\tNULL\t0\t1\tNULL\tCREATE FUNCTION dbo.Tax (@Amount money) RETURNS money WITH SCHEMABINDING AS BEGIN RETURN @Amount * 0.2 END\n",
				"fn_listextendedproperty\\(NULL, N.SCHEMA., @Owner, N.FUNCTION.\n\nName nvarchar\tValue nvarchar\nMS_Description\tSales tax\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				const string function = "UDF/Sales/Tax//dbo";
				// The function's properties are read once and checked twice.
				string[] properties = BrowserTabs.Shown(BrowserTabs.At(connection, function + "/PROPERTIES"));
				Assert.Equal(new[] { "ID", "902", "Name", "Tax" }, properties.SkipWhile(s => s != "ID").Take(4));
				// IsDeterministic 1 shows as True.
				Assert.Equal(new[] { "Deterministic", "True" }, properties.SkipWhile(s => s != "Deterministic").Take(2));
				ITrl parameters = BrowserTabs.At(connection, function + "/PARAMS");
				// Unlike the procedure grid, the function grid shows the type with its schema,
				// sys.nvarchar, and a flag cell before the direction.
				Assert.Equal(new[] { "1", "@Customer", "sys.nvarchar", "nvarchar", "False", "Input", "Who orders" }, BrowserTabs.Shown(parameters).SkipWhile(s => s != "1").Take(7));
				Assert.Equal(new[] { "@Customer", "@Qty" }, parameters.GetTrls().Select(p => p.Name));
				Assert.Equal(new[] { "NightlyLoad", "Orders" }, BrowserTabs.Shown(BrowserTabs.Tab(connection, "Udfs.UdfDependencyTrl", function + "/FULLDEPENDENCES")));
				// Skip(12) passes over the cells before the grid's last row, the auditors row,
				// which shows View Definition with only its third flag True.
				Assert.Equal(new[] { "dbo", "auditors", "View Definition", "False", "False", "True" }, BrowserTabs.Shown(BrowserTabs.Tab(connection, "Udfs.UdfGrantsTrl", function + "/GRANTS")).Skip(12));
				Assert.Contains("Sales tax", BrowserTabs.Shown(BrowserTabs.Tab(connection, "Udfs.UdfExtendedPropertiesTrl", function + "/EXTENDEDPROPERTIES")));
			}
		}

		// A table function's parameters: the row of the table it returns, focused first, shows with the rest.
		[Fact]
		public void TableFunctionsParametersShowTheReturnedTable()
		{
			// A row with Pos 0, no name, type table type and IsOutput 1 is inserted ahead of
			// @Customer. It stands for the returned table's row.
			string returned = Parameters.Replace("\n1\t@Customer", "\n0\t\t\ttable type\t0\t0\t0\t0\t0\t\t0\t1\t0\t0\t\t0\t\n1\t@Customer");
			using (var server = new TestServer(returned))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// No properties answer is needed, because only the parameters tab of Split is
				// read.
				Assert.Equal(new[] { "0", "table type" }, BrowserTabs.Shown(BrowserTabs.At(connection, "UDF/Sales/Split//ops/PARAMS")).SkipWhile(s => s != "0").Take(2));
			}
		}

		// On SQL Server 2000 a function made with ANSI_NULLS on shows the setting on.
		[Fact]
		public void FunctionPropertiesOn2000ShowAnsiNullsOn()
		{
			// The first answer reports a product version of 8.0, which puts the connection on its
			// SQL Server 2000 path. On that path function properties are read from sysobjects, as
			// the second pattern expects.
			using (var server = new TestServer("SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n8.0.2039.0\t3\n",
				"AS \\[UdfID\\].*FROM sysobjects o\n\nUdfID int\tName nvarchar\tSchema nvarchar\tDateCreated datetime\tIsSystemObject nvarchar\tFunctionType nvarchar\tAnsiNullsStatus nvarchar\tQuotedIdentifierStatus nvarchar\tIsSchemaBound nvarchar\tIsEncrypted nvarchar\tIsDeterministic nvarchar\tSortColumn int\tNumber int\tStatus int\tDefinition nvarchar\n"
				+ "902\tTax\tdbo\t2024-05-01 10:30:00.000\t0\tFN\t1\t1\t0\t0\t1\t-1\t0\t0\tCREATE FUNCTION dbo.Tax (@Amount money) RETURNS money AS BEGIN RETURN @Amount * 0.2 END\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				string[] properties = BrowserTabs.Shown(BrowserTabs.At(connection, "UDF/Sales/Tax//dbo/PROPERTIES"));
				// The AnsiNullsStatus cell 1 shows True under the label used for this setting.
				Assert.Equal(new[] { "Setting of ANSI_NULLS at creation time", "True" }, properties.SkipWhile(s => s != "Setting of ANSI_NULLS at creation time").Take(2));
			}
		}
	}

	// A database trigger's and a server trigger's tabs, reached as their nodes make them (the nodes' child lists hold
	// the CLR script Trl).
	public class DdlTriggerBrowserTests
	{
		/// <summary>
		/// AuditDdl is enabled, runs under ExecutionContext 3 as auditor, and fires on CREATE_TABLE
		/// and DROP_TABLE.
		/// </summary>
		const string AuditDdl = "AS \\[TriggerID\\].*WHERE t\\.parent_class = 0\n\nTriggerID int\tName nvarchar\tDateCreated datetime\tDateModified datetime\tEnabled nvarchar\tAssemblyName nvarchar\tClassName nvarchar\tMethodName nvarchar\tAnsiNullsStatus nvarchar\tQuotedIdentifierStatus nvarchar\tIsEncrypted nvarchar\tExecutionContext int\tExecutionContextPrincipal nvarchar\tTriggerType nvarchar\tDefinition nvarchar\n811\tAuditDdl\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t1\tNULL\tNULL\tNULL\t1\t1\t0\t3\tauditor\tTR\tCREATE TRIGGER AuditDdl ON DATABASE FOR CREATE_TABLE, DROP_TABLE AS PRINT 1\n";
		/// <summary>
		/// LogonAudit has Enabled 0, ExecutionContext 1 with an empty principal, and a LOGON
		/// definition.
		/// </summary>
		const string LogonAudit = "AS \\[TriggerID\\].*FROM sys\\.server_triggers\n\nTriggerID int\tName nvarchar\tDateCreated datetime\tDateModified datetime\tEnabled nvarchar\tTriggerType nvarchar\tClassName nvarchar\tMethodName nvarchar\tAssemblyName nvarchar\tAnsiNullsStatus nvarchar\tQuotedIdentifierStatus nvarchar\tIsEncrypted nvarchar\tExecutionContext int\tExecutionContextPrincipal nvarchar\tDefinition nvarchar\n812\tLogonAudit\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\t0\tTR\t\t\t\t1\t1\t0\t1\t\tCREATE TRIGGER LogonAudit ON ALL SERVER FOR LOGON AS PRINT 1\n";
		// The server's event groups, as the trigger scripts read them.
		const string EventTree = "WITH EventTree\n\nevent_level_0 nvarchar\tevent_level_1 nvarchar\tevent_level_2 nvarchar\tevent_level_3 nvarchar\tevent_level_4 nvarchar\tevent_level_5 nvarchar\tevent_level_6 nvarchar\tevent_level_7 nvarchar\nDDL_EVENTS\t\t\t\t\t\t\t\nDDL_EVENTS\tDDL_DATABASE_LEVEL_EVENTS\t\t\t\t\t\t\nDDL_EVENTS\tDDL_DATABASE_LEVEL_EVENTS\tDDL_TABLE_VIEW_EVENTS\t\t\t\t\t\nDDL_EVENTS\tDDL_DATABASE_LEVEL_EVENTS\tDDL_TABLE_VIEW_EVENTS\tDDL_TABLE_EVENTS\t\t\t\t\nDDL_EVENTS\tDDL_DATABASE_LEVEL_EVENTS\tDDL_TABLE_VIEW_EVENTS\tDDL_TABLE_EVENTS\tCREATE_TABLE\t\t\t\nDDL_EVENTS\tDDL_DATABASE_LEVEL_EVENTS\tDDL_TABLE_VIEW_EVENTS\tDDL_TABLE_EVENTS\tDROP_TABLE\t\t\t\nLOGON\t\t\t\t\t\t\t\n";

		[Fact]
		public void DatabaseTriggerTabsShowItsPropertiesEventsAndDescription()
		{
			// The events answer lists the trigger's two event types, and the description is keyed
			// on N'TRIGGER', @Name.
			using (var server = new TestServer(AuditDdl,
				"FROM sys\\.trigger_events te\n\nEventType nvarchar\nCREATE_TABLE\nDROP_TABLE\n", "fn_listextendedproperty\\(NULL, N'TRIGGER', @Name\n\nName nvarchar\tValue nvarchar\nMS_Description\tLogs schema changes\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// A database trigger's location has no schema segment.
				const string trigger = "DATABASE-TRIGGER/Sales/AuditDdl";
				string[] properties = BrowserTabs.Shown(BrowserTabs.Tab(connection, "DatabaseTriggers.DatabaseTriggerPropertiesTrl", trigger + "/PROPERTIES"));
				Assert.Equal(new[] { "ID", "811", "Name", "AuditDdl" }, properties.SkipWhile(s => s != "ID").Take(4));
				// Enabled 1 shows True, and the execution context shows its principal, auditor.
				Assert.Equal(new[] { "Enabled", "True", "Execution context", "auditor" }, properties.SkipWhile(s => s != "Enabled").Take(4));
				// The events view is the Event header and then one cell per event, in answer
				// order.
				Assert.Equal(new[] { "Event", "CREATE_TABLE", "DROP_TABLE" }, BrowserTabs.Shown(BrowserTabs.Tab(connection, "DatabaseTriggers.DatabaseTriggerEventsTrl", trigger + "/DDLTRIGGEREVENTS")));
				Assert.Contains("Logs schema changes", BrowserTabs.Shown(BrowserTabs.Tab(connection, "DatabaseTriggers.DatabaseTriggerExtendedPropertiesTrl", trigger + "/EXTENDEDPROPERTIES")));
			}
		}

		[Fact]
		public void ServerTriggerTabsShowItsPropertiesAndEvents()
		{
			// A server trigger needs only its row and its events, with no description answer.
			using (var server = new TestServer(LogonAudit,
				"FROM sys\\.server_trigger_events e\n\nEventType nvarchar\nLOGON\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				// A server trigger's location has no database segment.
				string[] properties = BrowserTabs.Shown(BrowserTabs.Tab(connection, "ServerTriggers.ServerTriggerPropertiesTrl", "SERVER-TRIGGER/LogonAudit/PROPERTIES"));
				Assert.Equal(new[] { "ID", "812", "Name", "LogonAudit" }, properties.SkipWhile(s => s != "ID").Take(4));
				// Enabled 0 shows False. ExecutionContext 1 with an empty principal shows CALLER,
				// as for the table trigger's NULL principal.
				Assert.Equal(new[] { "Enabled", "False", "Execution context", "CALLER" }, properties.SkipWhile(s => s != "Enabled").Take(4));
				Assert.Equal(new[] { "Event", "LOGON" }, BrowserTabs.Shown(BrowserTabs.Tab(connection, "ServerTriggers.ServerTriggerEventsTrl", "SERVER-TRIGGER/LogonAudit/DDLTRIGGEREVENTS")));
			}
		}

		[Fact]
		public void DatabaseTriggerScriptCreatesTheTriggerAndEnablesIt()
		{
			// EventTree answers the event-group lookup the script makes alongside the trigger row.
			using (var server = new TestServer(AuditDdl, EventTree))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl script = BrowserTabs.Tab(connection, "DatabaseTriggers.DatabaseTriggerObjectScriptTrl", "DATABASE-TRIGGER/Sales/AuditDdl/SCRIPT");
				// Only the end of the script is checked, after its header comment. The SET lines
				// follow the status cells 1, the definition is copied as is, and Enabled 1 adds
				// ENABLE TRIGGER ON DATABASE.
				Assert.EndsWith("******/\nUSE [Sales];\nGO\nSET ANSI_NULLS ON;\nGO\nSET QUOTED_IDENTIFIER ON;\nGO\nCREATE TRIGGER AuditDdl ON DATABASE FOR CREATE_TABLE, DROP_TABLE AS PRINT 1\nGO\nENABLE TRIGGER [AuditDdl] ON DATABASE;\nGO\n",
					BrowserTabs.Script(script));
			}
		}

		[Fact]
		public void ServerTriggerScriptCreatesTheTriggerAndDisablesIt()
		{
			using (var server = new TestServer(LogonAudit, EventTree))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl script = BrowserTabs.Tab(connection, "ServerTriggers.ServerTriggerObjectScriptTrl", "SERVER-TRIGGER/LogonAudit/SCRIPT");
				// A server trigger is scripted in master. Enabled 0 adds DISABLE TRIGGER ON ALL
				// SERVER after the create.
				Assert.EndsWith("******/\nUSE [master];\nGO\nSET ANSI_NULLS ON;\nGO\nSET QUOTED_IDENTIFIER ON;\nGO\nCREATE TRIGGER LogonAudit ON ALL SERVER FOR LOGON AS PRINT 1\nGO\nDISABLE TRIGGER [LogonAudit] ON ALL SERVER;\nGO\n",
					BrowserTabs.Script(script));
			}
		}
	}
}
