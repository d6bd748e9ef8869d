using System.Linq;
using Quest.Toad.ConnectionManager;
using Quest.Toad.Exceptions;
using Quest.Toad.Map;
using Quest.Toad.Trl;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// A connect through the provider, as File > Connect does: the connection reads its details from the server and shows
	// its object types under the root; Disconnect closes it.
	public class ConnectTests
	{
		private const string Express2016 = "SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n13.0.5026.0\t4\n";

		[Fact]
		public void ConnectReadsTheServersDetails()
		{
			using (var server = new TestServer(Express2016, "^SELECT DB_NAME\\(\\)$\n\n nvarchar\nSales\n", "has_dbaccess\\('msdb'\\)\n\n int\n0\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				Assert.True(connection.Connected);
				Assert.Equal(new Db.DatabaseVersion("13.0.5026"), connection.Version);
				Assert.Equal(Trl.EnumEngineEdition.Express, connection.EngineEdition);
				Assert.False(connection.HasMsdbAccess);
				Assert.Equal("Sales", connection.DefaultSchema);
				Assert.Equal(server.Options().DescriptionShort + ", Sales", connection.Description);
				Assert.Equal("51", connection.ConnectionIdentifier(connection.Db()));
			}
		}

		// The root lists the object types the server's version and edition have: Express has no Agent.
		[Theory]
		[InlineData("15.0.2000.5\t3", true)]
		[InlineData("13.0.5026.0\t4", false)]
		public void RootListsTheServersObjectTypes(string version, bool agent)
		{
			using (var server = new TestServer("SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n" + version + "\n"))
			using (SqlServerConnection connection = server.Connect())
			{
				string[] types = ((ITrlList)connection.TypeTrl).GetTrls().Cast<ITrl>().Select(t => t.Parser.Type).ToArray();
				Assert.Equal(new[] { "TABLE", "VIEW", "INDEX", "DATABASE" }, types.Take(4));
				Assert.Contains("SEQUENCE", types);
				Assert.DoesNotContain("FIREWALL", types);
				Assert.Equal(agent, types.Contains("JOB"));
			}
		}

		// Servers before SQL Server 2000 are refused, and the connection is closed.
		[Fact]
		public void ConnectToSqlServer7IsRefused()
		{
			using (var server = new TestServer("SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n7.0.623\t3\n"))
			{
				SqlServerConnection connection = StartTests.Provider.CreateConnection(server.Options());
				MapResolver.Load(new[] { "Feature:FullSqlServer" });
				var refused = Assert.Throws<InformationException>(() => connection.Connect());
				Assert.Contains("SQL Server 7.0", refused.Message);
				Assert.False(connection.Connected);
			}
		}

		// Disconnect: the connection and its sessions close; the session id is no longer known.
		[Fact]
		public void DisconnectClosesTheConnection()
		{
			using (var server = new TestServer())
			{
				SqlServerConnection connection = server.Connect();
				var session = connection.Db();
				TrlScheme.UnregisterConnection(connection);
				connection.Dispose();
				Assert.False(connection.Connected);
				Assert.Equal(System.Data.ConnectionState.Closed, session.State);
				Assert.Null(connection.ConnectionIdentifier(session));
				Assert.DoesNotContain(connection, Util.Global.Connections);
			}
		}

		// A reconnect with the same options: the example host lists a connect's options among the saved connections
		// unless the connection manager finds them there, so the connection is listed once, and its node gives the new
		// connection.
		[Fact]
		public void ReconnectIsListedOnce()
		{
			using (var server = new TestServer())
			using (SqlServerConnection first = server.Connect())
			{
				ConnListNode node = new ConnListNode(first.ConnectOptions.Name, first.ConnectOptions);
				ConnectionHierarchy.Instance.Root.Add(node);
				try
				{
					using (SqlServerConnection second = server.Connect())
					{
						Assert.Same(node, ConnectionHierarchy.Instance.Find(second.ConnectOptions));
						first.Dispose();
						Assert.Same(second, ConnectionHierarchy.FindConnection(node));
					}
				}
				finally
				{
					ConnectionHierarchy.Instance.Root.Remove(node);
				}
			}
		}
	}

	// Tests that change the edition's map run apart from the others, which load the full edition's entry when they connect.
	[CollectionDefinition(Name, DisableParallelization = true)]
	public class EditionCollection
	{
		public const string Name = "Edition";
	}

	// The edition check stays in force: without the edition's entry a connect is refused.
	[Collection(EditionCollection.Name)]
	public class EditionTests
	{
		[Fact]
		public void ConnectWithoutTheEditionsEntryIsRefused()
		{
			MapResolver.Load(new string[0]);
			using (var server = new TestServer())
			{
				SqlServerConnection connection = StartTests.Provider.CreateConnection(server.Options());
				var refused = Assert.Throws<InformationException>(() => connection.Connect());
				Assert.Equal("Connecting to SQL Server is not supported in this edition of the product.", refused.Message);
				Assert.False(connection.Connected);
				Assert.DoesNotContain("SELECT DB_NAME()", server.Statements);
			}
		}
	}
}
