using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Quest.Toad.Trl;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	/// <summary>
	/// The browser's part of the example host: an object's Trl at its location, its detail tabs (its child Trls), and each
	/// tab's view shown in a window and filled from the server's rows.
	/// </summary>
	static class BrowserTabs
	{
		/// <summary>Grants of an object in a database, as each grants tab reads them.</summary>
		public const string Grants = "AS \\[Grantor\\].*FROM sys\\.database_permissions\n\nGrantor nvarchar\tGrantee nvarchar\tGranteeType nvarchar\tPrivilege nvarchar\tPermissionState nvarchar\ndbo\tclerk\tS\tEX\tG\ndbo\tauditors\tR\tVW\tD\n";

		/// <summary>An object that uses nothing (after the answers of what it uses, if any).</summary>
		public const string UsesNothing = "@deps TABLE.*@DependencyType = 0\n\nObjectType smallint\tType nvarchar\tName nvarchar\tOwner nvarchar\n";

		/// <summary>The properties of the database Sales, which scripts read for its collation.</summary>
		public const string DatabaseProperties = "AS \\[RecoveryModelDescription\\].*FROM sys\\.databases d\n\nName nvarchar\tDateCreated datetime\tCollation nvarchar\tCompatibilityLevel int\tRecoveryModelDescription nvarchar\tTotalSize float\tLogSize float\tDataSize float\tIndexSize float\tUnusedSize float\tUnallocatedSpace float\tLastFullBackupDate datetime\tLastDiffBackupDate datetime\tLastLogBackupDate datetime\tDefaultFileGroup nvarchar\tFullTextEnabled nvarchar\tIsBrokerEnabled nvarchar\tIsDbChainingOn nvarchar\tIsTrustworthyOn nvarchar\tLoginSID varbinary\tOriginalDbName nvarchar\tPrimaryFilePath nvarchar\tSystemObject nvarchar\tFederationMember bit\tDefaultLanguageId int\tDefaultLanguageName nvarchar\tDefaultFulltextLanguageId int\tDefaultFulltextLanguageName nvarchar\tIsNestedTriggersOn nvarchar\tIsTransformNoiseWordsOn nvarchar\tTwoDigitYearCutoff int\tRecoveryTimeInSeconds int\tNonTransactedAccess tinyint\tNonTransactedDirectoryName nvarchar\nSales\t2024-01-02 09:00:00.000\tSQL_Latin1_General_CP1_CI_AS\t150\tFULL\t24\t8\t10\t2\t1\t3\tNULL\tNULL\tNULL\tPRIMARY\t1\t0\t0\t0\t0x01\t\t/var/opt/mssql/data/Sales.mdf\t0\t0\t0\t\t0\t\t1\t0\t2049\t60\t0\t\n";

		/// <summary>The Trl the scheme makes for a location on the connection, as the host resolves a location.</summary>
		public static ITrl At(SqlServerConnection connection, string path)
		{
			return StartTests.Provider.Scheme.ImplementTrl(connection.TypeTrlPath + path, connection);
		}

		/// <summary>
		/// A tab made as its object's Trl makes it, for a tab the scheme has no location for (under Mono the object's own
		/// child list can't be made): the Trl type under Quest.Toad.SqlServer.Trl, at the object's location and the tab's part.
		/// </summary>
		public static ITrl Tab(SqlServerConnection connection, string type, string path)
		{
			System.Type tab = typeof(SqlServerConnection).Assembly.GetType("Quest.Toad.SqlServer.Trl." + type, true);
			const System.Reflection.BindingFlags constructors = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
			return (ITrl)System.Activator.CreateInstance(tab, constructors, null, new object[] { connection.TypeTrlPath + path, connection }, null);
		}

		/// <summary>What a tab's view shows once filled (grid captions and cells, property lines, tree nodes, text); the host hands it the view it showed before, if any.</summary>
		public static string[] Shown(ITrl tab, Control previous = null)
		{
			using (Form window = new Form())
			{
				// A tab loading its rows in the background tells its view, and this, when they are in.
				BaseSqlTrl loading = tab as BaseSqlTrl;
				bool updated = false;
				Control view = ((ITrlShow)tab).Show(previous);
				// Heard after the view, so the view has taken the rows when this hears of them.
				if (loading != null) loading.Updated += (s, e) => updated = true;
				bool background = loading != null && loading.Processing;
				view.Dock = DockStyle.Fill;
				window.Controls.Add(view);
				window.Show();
				Application.DoEvents();
				// Views that load in the background show nothing, or "Loading...", until their rows come.
				for (int i = 0; i < 1000 && ((background && !updated) || Read(view).Contains("Loading...") || !Read(view).Any(t => t.Length > 0)); i++)
				{
					Thread.Sleep(20);
					Application.DoEvents();
				}
				// The news of a finished load comes to the view's thread just after the load ends: the view is read once it stays the same.
				string[] shown = null;
				for (int i = 0, same = 0; i < 500 && same < 10; i++)
				{
					Thread.Sleep(20);
					Application.DoEvents();
					string[] now = Read(view).Where(t => !string.IsNullOrEmpty(t)).ToArray();
					same = shown != null && now.SequenceEqual(shown) ? same + 1 : 0;
					shown = now;
				}
				return shown;
			}
		}

		/// <summary>The script a script tab's view shows.</summary>
		public static string Script(ITrl tab, Control previous = null)
		{
			return Assert.Single(Shown(tab, previous));
		}

		// A view whose rows a load is changing while it is read is read again on the next round.
		private static string[] Read(Control view)
		{
			try { return Texts(view).ToArray(); }
			catch (System.ArgumentOutOfRangeException) { return new string[0]; }
			catch (System.InvalidOperationException) { return new string[0]; }
		}

		private static IEnumerable<string> Texts(Control control)
		{
			if (!control.Visible) yield break;
			DataGridView grid = control as DataGridView;
			if (grid != null)
			{
				foreach (DataGridViewColumn column in grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible)) yield return column.HeaderText;
				foreach (DataGridViewRow row in grid.Rows)
					foreach (DataGridViewCell cell in row.Cells)
						if (cell.Visible) yield return "" + cell.FormattedValue;
				yield break;
			}
			if (control is TextBoxBase || control is Label) yield return control.Text.Replace("\r\n", "\n");
			TreeView tree = control as TreeView;
			if (tree != null)
				foreach (TreeNode node in tree.Nodes) yield return node.Text;
			foreach (Control child in control.Controls)
				foreach (string text in Texts(child)) yield return text;
		}
	}

	// A rule's tabs: its properties, the columns and data types bound to it (rows of the browser's own types), extended
	// properties and its script.
	public class RuleBrowserTests
	{
		static readonly string[] Answers =
		{
			"AS \\[RuleID\\]\n\nRuleID int\tName nvarchar\tSchema nvarchar\tDateCreated datetime\tDateModified datetime\tText nvarchar\n7\tr1\tdbo\t2024-05-01 10:30:00.000\t2024-05-02 11:00:00.000\tCREATE RULE dbo.r1 AS @v > 0\n",
			"AS \\[ColumnName\\].*rule_object_id\n\nColumnName nvarchar\tSchemaName nvarchar\tTableName nvarchar\tType nvarchar\tLength int\tNumericPrecision int\tNumericScale int\nQty\tdbo\tOrders\tint\t4\t10\t0\nPrice\tSales\tItems\tdecimal\t9\t18\t2\n",
			"AS \\[TypeName\\].*rule_object_id\n\nTypeName nvarchar\tSchemaName nvarchar\tBaseType nvarchar\nPositive\tdbo\tint\n",
			"FROM sys\\.extended_properties ep.*sys\\.objects r\n\nName nvarchar\tValue nvarchar\nMS_Description\tPositive values only\n",
			"FROM sys\\.types obj\\s+WHERE obj\\.is_user_defined = 1\n\nName nvarchar\tSchema nvarchar\tCLRType bit\tTableType bit\tBaseType nvarchar\tLength int\tPrecision int\tScale int\nPositive\tdbo\t0\t0\tint\t4\t10\t0\n",
		};

		[Fact]
		public void TabsShowTheRuleAndWhatIsBoundToIt()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				TrlCollection tabs = BrowserTabs.At(connection, "RULE/Sales/r1//dbo").GetTrls();
				Assert.Equal(new[] { "Properties", "Bound Columns", "Bound Data Types", "Extended Properties", "Script" }, tabs.Select(t => t.Name));
				Assert.Contains("@v > 0", BrowserTabs.Shown(tabs[0]));
				Assert.Equal(new[] { "Column", "Schema", "Table", "Type" }, BrowserTabs.Shown(tabs[1]).Take(4));
				Assert.Contains("decimal(18, 2)", BrowserTabs.Shown(tabs[1]));
				Assert.Equal(new[] { "Qty", "Price" }, tabs[1].GetTrls().Select(t => t.Name));
				Assert.Equal(new[] { "Positive" }, tabs[2].GetTrls().Select(t => t.Name));
				Assert.Contains("Positive values only", BrowserTabs.Shown(tabs[3]));
			}
		}

		[Fact]
		public void ScriptCreatesTheRule()
		{
			using (var server = new TestServer(Answers))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				ITrl rule = BrowserTabs.At(connection, "RULE/Sales/r1//dbo");
				Assert.EndsWith("******/\nUSE [Sales];\nGO\nCREATE RULE [dbo].[r1] AS\n@v > 0\nGO\n", BrowserTabs.Script(rule.GetTrls().Last()));
				Assert.Equal("CREATE RULE [dbo].[r1] AS\n@v > 0\nGO\n", ((ITrlSource)rule).Source);
			}
		}
	}
}
