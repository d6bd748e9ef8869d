using System;
using System.Data.SqlClient;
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

	// A new connection, before it connects: the settings' new-connection script becomes a startup script.
	[Collection(TestSettings.Collection)]
	public class NewConnectionTests
	{
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void NewConnectionScriptIsAddedWhenEnabled(bool enabled)
		{
			var settings = SqlServerSettings.Instance;
			bool oldEnabled = settings.NewConnectionScriptEnabled;
			string oldScript = settings.NewConnectionScript;
			try
			{
				settings.NewConnectionScript = "startup.sql";
				settings.NewConnectionScriptEnabled = enabled;
				var connection = StartTests.NewConnection();
				Assert.Equal(enabled ? new[] { "startup.sql" } : new string[0], connection.StartupScripts);
			}
			finally
			{
				settings.NewConnectionScript = oldScript;
				settings.NewConnectionScriptEnabled = oldEnabled;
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
		[InlineData("TRIGGER/Sales/Orders//dbo/TR1", true)]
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
