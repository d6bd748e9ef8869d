using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Quest.Toad.Cache;
using Quest.Toad.ConnectionManager;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// The host's part: the provider makes the connections the tests use (never opened).
	static class StartTests
	{
		internal static readonly SqlServerProvider Provider = new SqlServerProvider();

		internal static SqlServerConnection NewConnection()
		{
			return Provider.CreateConnection(new SqlServerConnectMediator { FullInstanceName = "srv", WindowsAuthentication = true });
		}
	}

	// The provider's connect string, from the connect options of either authentication.
	public class ConnectStringTests
	{
		[Theory]
		[InlineData(true, "Sales", true, "", "")]
		[InlineData(false, null, false, "tester", "secret")]
		public void OptionsBecomeTheConnectString(bool windows, string database, bool encrypt, string user, string password)
		{
			var mediator = new SqlServerConnectMediator { FullInstanceName = @"srv\inst", Database = database, WindowsAuthentication = windows, EncryptConnection = encrypt, UserName = "tester", Password = Encryption.Encrypt("secret") };
			var built = new SqlConnectionStringBuilder(StartTests.Provider.CreateConnection(mediator).ConnectString);
			Assert.Equal(@"srv\inst", built.DataSource);
			Assert.Equal(database ?? "", built.InitialCatalog);
			Assert.Equal(windows, built.IntegratedSecurity);
			Assert.Equal(user, built.UserID);
			Assert.Equal(password, built.Password);
			Assert.Equal(encrypt, built.Encrypt);
		}
	}

	// The plug-in's settings: the script the options name runs on each new connection, the options page stores what it
	// shows, a settings folder carried over from an earlier installation keeps the script, and a change of what the
	// browser lists clears the lists.
	[Collection(TestSettings.Collection)]
	public class SettingsTests : IDisposable
	{
		private readonly SqlServerSettings settings = SqlServerSettings.Instance;
		private readonly string script = SqlServerSettings.Instance.NewConnectionScript, separator = SqlServerSettings.Instance.BatchSeparator;
		private readonly bool enabled = SqlServerSettings.Instance.NewConnectionScriptEnabled, system = SqlServerSettings.Instance.ShowSystemObjects, nested = SqlServerSettings.Instance.ShowNestedDependencies;
		private readonly int minimumClass = SqlServerSettings.Instance.OutputMinClass;

		public void Dispose()
		{
			settings.NewConnectionScript = script;
			settings.NewConnectionScriptEnabled = enabled;
			settings.BatchSeparator = separator;
			settings.ShowSystemObjects = system;
			settings.ShowNestedDependencies = nested;
			settings.OutputMinClass = minimumClass;
			settings.SyncShowing(null, EventArgs.Empty);
		}

		private static string WriteScript()
		{
			File.WriteAllText(Path.Combine(Global.ApplicationDataDirectory, "startup.sql"), "SET DATEFORMAT ymd\nGO\nSET ANSI_WARNINGS ON\n");
			return Path.Combine(Global.ApplicationDataDirectory, "startup.sql");
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void NewConnectionRunsTheScriptWhenEnabled(bool enabled)
		{
			settings.NewConnectionScript = WriteScript();
			settings.NewConnectionScriptEnabled = enabled;
			using (var server = new TestServer())
			using (server.Connect())
			{
				Assert.Equal(enabled ? new[] { "SET DATEFORMAT ymd", "SET ANSI_WARNINGS ON" } : new string[0], server.Statements.Where(s => s.StartsWith("SET DATEFORMAT") || s.StartsWith("SET ANSI")));
			}
		}

		// The host carries the settings over from an earlier installation's folder: the script's path then stands
		// for the new settings folder, where the script is found.
		[Fact]
		public void MigratedScriptRunsFromTheNewSettingsFolder()
		{
			WriteScript();
			settings.NewConnectionScript = Path.Combine("/old/settings", "startup.sql");
			settings.NewConnectionScriptEnabled = true;
			new SqlServerMigration().PerformMigration(new MigrationCandidate("/old/settings"));
			using (var server = new TestServer())
			using (server.Connect())
			{
				Assert.Equal(Path.Combine("%APPDATADIR%", "startup.sql"), settings.NewConnectionScript);
				Assert.Contains("SET DATEFORMAT ymd", server.Statements);
			}
		}

		// Tools > Options: the page shows the settings and OK stores what was typed; the connection splits batches on
		// the separator stored.
		[Fact]
		public void OptionsPageStoresTheBatchSeparator()
		{
			using (var page = new SqlServerConfigControl())
			{
				var field = page.Controls.Find("txtBatchSeparator", true).Single();
				Assert.Equal(settings.BatchSeparator, field.Text);
				field.Text = "RUN";
				page.SaveConfig();
			}
			Assert.Equal("RUN", StartTests.NewConnection().BatchTerminator);
		}

		// The nested dependencies box: the page shows the setting and OK stores what the box shows.
		[Fact]
		public void OptionsPageStoresTheNestedDependencies()
		{
			settings.ShowNestedDependencies = false;
			foreach (bool on in new[] { true, false })
			{
				using (var page = new SqlServerConfigControl())
				{
					var box = (DevExpress.XtraEditors.CheckEdit)page.Controls.Find("cedShowNestedDeps", true).Single();
					Assert.Equal(!on, box.Checked);
					box.Checked = on;
					page.SaveConfig();
				}
				Assert.Equal(on, settings.ShowNestedDependencies);
			}
		}

		// The output's minimum class emptied on the page: OK keeps the number the spin edit holds.
		[Fact]
		public void OptionsPageKeepsTheMinimumClassWhenEmptied()
		{
			settings.OutputMinClass = 10;
			using (var page = new SqlServerConfigControl())
			{
				page.Controls.Find("outputMinimumClass", true).Single().Controls.OfType<System.Windows.Forms.TextBox>().Single().Text = "";
				page.SaveConfig();
			}
			Assert.Equal(10, settings.OutputMinClass);
		}

		// Showing system objects is changed in the options: the host tells the scheme, which clears the cached lists and
		// takes the new setting as the one shown; the tables are listed again with the system tables.
		[Fact]
		public void ShowingSystemObjectsListsTheTablesAgain()
		{
			settings.ShowSystemObjects = false;
			settings.SyncShowing(null, EventArgs.Empty);
			using (var server = new TestServer("FROM sys\\.tables\n\nName nvarchar\tSchema nvarchar\tType nvarchar\tIsFileTable int\nOrders\tdbo\tU\t0\n"))
			using (SqlServerConnection connection = server.Connect())
			{
				Func<TrlCollection> list = () => ((ITrlList)StartTests.Provider.Scheme.ImplementTrl(connection.TypeTrlPath + "TABLE/Sales", connection)).GetTrls();
				list();
				settings.ShowSystemObjects = true;
				((SqlServerScheme)StartTests.Provider.Scheme).SettingsChanged(settings, EventArgs.Empty);
				list();
				string[] lists = server.Statements.Where(s => s.Contains("FROM sys.tables")).ToArray();
				Assert.Equal(2, lists.Length);
				Assert.Contains("is_ms_shipped = 0", lists[0]);
				Assert.DoesNotContain("is_ms_shipped = 0", lists[1]);
				Tasks.Wait(() => settings.ShowingSystemObjects); // synced later, on this thread
			}
		}

		// Showing system objects lists the indexes of the tables shipped with the server (msdb's jobs), as the tables list
		// lists those tables: only the filter the option adds when off hides them, on SQL Server 2000 as from 2005.
		[Theory]
		[InlineData("8.0.2039.0", "^(?!.*IsMSShipped).*\\.\\.sysindexes i")]
		[InlineData("9.0.5000.0", "^(?!.*is_ms_shipped = 0).*FROM .*sys\\.indexes i")]
		[InlineData("15.0.2000.5", "^(?!.*is_ms_shipped = 0).*FROM .*sys\\.indexes i")]
		public void ShowingSystemObjectsListsTheirIndexes(string version, string expression)
		{
			settings.ShowSystemObjects = true;
			using (var server = new TestServer("SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n" + version + "\t3\n", Browser.Answer(expression,
				"SchemaName nvarchar\tObjectName nvarchar\tIndexName nvarchar\tIndexType int\tObjectType nvarchar\tDataspaceType nvarchar\tSpatialType int\tEnabled bit", "dbo\tsysjobs\tclust\t1\tU\tFG\t0\t1")))
			using (SqlServerConnection connection = server.Connect("msdb"))
			{
				Assert.Equal(new[] { "clust" }, Browser.Rows(Browser.List(connection, "INDEX/msdb")).Select(t => t.Name));
			}
		}
	}

	// The scheme maps a location's type to the Trl class the browser shows.
	public class SchemeTrlTests
	{
		[Theory]
		[InlineData("", typeof(TypeListTrl))]
		[InlineData("DATABASE", typeof(Trl.Databases.DatabaseListTrl))]
		[InlineData("TABLE/Sales", typeof(Trl.Tables.TableListTrl))]
		[InlineData("VIEW/Sales/Orders//dbo", typeof(Trl.Views.ViewTrl))]
		[InlineData("LOGIN/tester", typeof(Trl.Logins.LoginTrl))]
		public void TypeGivesItsTrl(string path, Type expected)
		{
			var connection = StartTests.NewConnection();
			ITrl trl = StartTests.Provider.Scheme.ImplementTrl("SqlServer://srv/" + path, connection);
			Assert.IsType(expected, trl);
			Assert.Same(connection, trl.Connection);
		}

		[Theory]
		[InlineData("NOSUCHTYPE/Sales", true)]
		[InlineData("TABLE-RELATIONSHIP/Sales/Orders//dbo", false)]
		public void OtherLocationsGetAPlainTrl(string path, bool bound)
		{
			var connection = StartTests.NewConnection();
			ITrl trl = StartTests.Provider.Scheme.ImplementTrl("SqlServer://srv/" + path, connection);
			Assert.IsType<BaseTrl>(trl);
			Assert.Equal("SqlServer://srv/" + path, trl.Location);
			Assert.Same(bound ? connection : null, trl.Connection);
		}
	}
}
