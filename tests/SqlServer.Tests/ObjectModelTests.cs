using System;
using System.Data.SqlClient;
using System.Linq;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.ConnectionManager;
using Quest.Toad.SqlServer.Common.Shedule;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Trl.SqlServerLogs;
using Quest.Toad.Util;
using Quest.Toad.Trl;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	static class ObjectModel
	{
		public static readonly SqlServerProvider Provider = new SqlServerProvider();

		public static SqlServerConnection Connect()
		{
			return Provider.CreateConnection(new SqlServerConnectMediator { FullInstanceName = "server1", Database = "Sales" });
		}

		/// <summary>The scheme's Trl for an object: type, database, object and owner in the browser's layout.</summary>
		public static ITrl Object(SqlServerConnection conn, string type, string database, string name, string owner)
		{
			TrlParser parser = new TrlParser(conn.TypeTrlPath) { Type = type, Schema = database, DatabaseObject = name };
			if (owner != null)
				parser.Extra = new[] { string.Empty, owner };
			return Provider.Scheme.ImplementTrl(parser.Trl, conn);
		}

		public static string Drop(ITrl trl, object options = null)
		{
			return ((ITrlDrop)trl).GetDropSql(options);
		}
	}

	// Drop Trls give the DROP statement of their object, with the options scripts take (the drop dialog: BrowserDropTests).
	public class DropStatementTests
	{
		[Fact]
		public void UseStatementOptionSelectsTheDatabaseFirst()
		{
			var conn = ObjectModel.Connect();
			var trl = ObjectModel.Object(conn, "VIEW", "Sa]les", "Orders", "dbo");
			Assert.Equal("USE [Sa]]les];\nDROP VIEW [dbo].[Orders];", ObjectModel.Drop(trl, new ScriptOptions { UseStatementEnabled = true }));
		}

		[Theory]
		[InlineData("RULE", "DROP RULE [Zip];")]
		[InlineData("DEFAULT", "DROP DEFAULT [Zip];")]
		[InlineData("SEQUENCE", "DROP SEQUENCE [Zip]")]
		public void WithoutSchemaQualifyingOnlyTheNameIsDropped(string type, string expected)
		{
			var conn = ObjectModel.Connect();
			var trl = ObjectModel.Object(conn, type, "Sales", "Zip", "dbo");
			Assert.Equal(expected, ObjectModel.Drop(trl, new ScriptOptions { SchemaQualifyEnabled = false }));
		}

		// Before a version is known (no server answered), users are dropped the pre-2005 way.
		[Theory]
		[InlineData("guest", "EXEC sp_revokedbaccess guest;\n")]
		[InlineData("O'Neil", "EXEC sp_revokedbaccess @name_in_db = N'O''Neil';\n")]
		public void UserDropBeforeVersion9RevokesAccess(string user, string expected)
		{
			var conn = ObjectModel.Connect();
			Assert.Equal(expected, ObjectModel.Drop(ObjectModel.Object(conn, "USER", "Sales", user, null)));
		}
	}

	// Locations: the scheme builds one from an object's parts (unquoted, owner dbo by default), turns a sub-object's into
	// its parent's, and the editors' parsers move a parent between slots by action.
	public class TrlLocationTests
	{
		[Theory]
		[InlineData("[Or]]ders]", null, "DROP VIEW [dbo].[Or]]ders];")]
		[InlineData("\"Orders\"", "[Ops]", "DROP VIEW [Ops].[Orders];")]
		public void PartsAreUnquotedAndOwnerDefaultsToDbo(string name, string owner, string expected)
		{
			var conn = ObjectModel.Connect();
			var trl = ObjectModel.Provider.Scheme.ImplementTrl("VIEW", "Sales", name, null, owner, conn);
			Assert.Equal(expected, ObjectModel.Drop(trl));
		}

		[Fact]
		public void SubObjectConvertsToItsParentForVersionControl()
		{
			var conn = ObjectModel.Connect();
			var index = ObjectModel.Provider.Scheme.ImplementTrl(new TrlParser(conn.TypeTrlPath)
				{ Type = "VIEW-INDEX", Schema = "Sales", DatabaseObject = "IX1", Extra = new[] { "", "dbo", "Ops", "Orders" } }.Trl, conn);
			var view = ObjectModel.Provider.Scheme.VersionControlConvertTrl(index);
			Assert.Equal("DROP VIEW [Ops].[Orders];", ObjectModel.Drop(view));
		}

		[Fact]
		public void ConvertingToCreateMovesTheParentIntoTheObjectSlot()
		{
			var conn = ObjectModel.Connect();
			var location = new TrlParser(conn.TypeTrlPath) { Type = "TRIGGER", Schema = "Sales", DatabaseObject = "trg1", Extra = new[] { "", "dbo", "x", "Orders" } };
			var parser = new DependentObjectTrlParser(location, EnumActionType.Alter);
			Assert.Equal("Orders", parser.ParentName);
			Assert.True(DependentObjectTrlParser.ConvertTo(parser, EnumActionType.Create));
			Assert.Equal("Orders", parser.DatabaseObject);
		}
	}

	// A list Trl's filter becomes the SQL condition its query takes at {{Filter}}.
	public class ListFilterTests
	{
		[Fact]
		public void ErrorLogFilterIsPutAtThePlaceholder()
		{
			var conn = ObjectModel.Connect();
			var log = (SqlServerLogTrl)ObjectModel.Provider.Scheme.ImplementTrl(new TrlParser(conn.TypeTrlPath) { Type = "SQLSERVERERRORLOG", Schema = "0" }.Trl, conn);
			var contents = log.CreateSqlServerLogDataTrl();
			Global.Settings.FilterContext[contents] = new StringFilterInfo { Criteria = "*Fail*" };
			// The statement is prepared before the connection opens; there is no server to open.
			Assert.ThrowsAny<Exception>(() => contents.CreateAdapter(new SqlConnection()));
			foreach (Sql.SqlVersion version in contents.Sql.Versions)
			{
				Assert.Contains("\nWHERE CAST ( [LogDate] AS nvarchar ) LIKE '%fail%' OR [Text] LIKE '%fail%'", version.Sql.Replace("\r\n", "\n"));
				Assert.DoesNotContain("{{Filter}}", version.Sql);
			}
		}
	}

	// Refresh monitors time the refreshes of a live view by their scheduler's intervals.
	public class RefreshScheduleTests
	{
		// The database monitor's scheduler, with the monitor's limits: each refresh waits twice as long as the one before.
		[Fact]
		public void GeometricSchedulerDoublesUpToThreeMinutes()
		{
			var scheduler = new GeometricProgressionRefreshSheduler
				{ WorkTimeout = TimeSpan.FromSeconds(GeometricProgressionRefreshMonitor.WorkTimeoutLimitSec), MaxInterval = TimeSpan.FromSeconds(GeometricProgressionRefreshMonitor.MaximumTimeoutSec) };
			Assert.Equal(new[] { 5000, 10000, 20000, 40000, 80000, 160000, 180000, 180000 }, Enumerable.Range(0, 8).Select(i => scheduler.GetNextTimeInterval()).ToArray());
		}

		[Theory]
		[InlineData(10, 10000)]
		[InlineData(2, 2000)]
		public void IntervalSchedulerTicksAtItsInterval(int tickSeconds, int expected)
		{
			var scheduler = new IntervalRefreshSheduler { WorkTimeout = TimeSpan.MaxValue, TickInterval = TimeSpan.FromSeconds(tickSeconds) };
			Assert.Equal(expected, scheduler.GetNextTimeInterval());
			Assert.Equal(expected, scheduler.GetNextTimeInterval());
		}

		[Fact]
		public void WithoutWorkTimeoutOneCallIsScheduled()
		{
			var scheduler = new IntervalRefreshSheduler();
			Assert.Equal(5000, scheduler.GetNextTimeInterval());
			Assert.Equal(int.MinValue, scheduler.GetNextTimeInterval());
		}

		[Fact]
		public void IntervalIsCutAtTheEndOfTheWorkTimeout()
		{
			var scheduler = new IntervalRefreshSheduler { WorkTimeout = TimeSpan.FromSeconds(8), TickInterval = TimeSpan.FromSeconds(10) };
			Assert.InRange(scheduler.GetNextTimeInterval(), 7000, 8000);
		}
	}

	// List caches drop their data when the system-object or owner display setting changes.
	[Collection(TestSettings.Collection)]
	public class LiveCacheTests
	{
		[Theory]
		[InlineData(true, false)]
		[InlineData(false, true)]
		public void ListCacheFollowsDisplaySettings(bool flipSystemObjects, bool expectedValid)
		{
			var conn = ObjectModel.Connect();
			var settings = SqlServerSettings.Instance;
			bool system = settings.ShowSystemObjects;
			settings.SyncShowing(null, EventArgs.Empty);
			var cache = new SqlServerListCache(ObjectModel.Object(conn, "DEFAULT", "Sales", null, null), new object());
			try
			{
				if (flipSystemObjects) settings.ShowSystemObjects = !system;
				cache.SettingsChanged(settings, EventArgs.Empty);
				Assert.Equal(expectedValid, cache.Valid);
			}
			finally
			{
				settings.ShowSystemObjects = system;
				settings.SyncShowing(null, EventArgs.Empty);
			}
		}
	}
}
