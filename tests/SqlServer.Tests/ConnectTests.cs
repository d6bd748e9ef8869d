using System.Linq;
using Quest.Toad.Exceptions;
using Quest.Toad.Map;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// A connect through the provider: the connection's version, edition and default database come from the server.
	public class ConnectTests
	{
		[Fact]
		public void ConnectReadsTheServersVersionAndDefaultDatabase()
		{
			using (var server = new TestServer(
				"SERVERPROPERTY\\('ProductVersion'\\)\n\n nvarchar\t int\n13.0.5026.0\t4\n",
				"^SELECT DB_NAME\\(\\)$\n\n nvarchar\nSales\n"))
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				Assert.True(connection.Connected);
				Assert.Equal(new Db.DatabaseVersion("13.0.5026"), connection.Version);
				Assert.Equal(Trl.EnumEngineEdition.Express, connection.EngineEdition);
				Assert.Equal("Sales", connection.DefaultSchema);
				Assert.Contains("SELECT DB_NAME()", server.Statements);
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
