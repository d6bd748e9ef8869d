using System;
using System.Reflection;
using System.Text;
using Quest.Toad.ConnectionManager;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Operators;
using Quest.Toad.Trl;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// The objects an editor scripts live on a connection the provider makes; no server is reached
	// while a script is built.
	static class Editors
	{
		public static readonly string NL = Environment.NewLine;
		static readonly SqlServerProvider Provider = new SqlServerProvider();

		public static ITrl Trl(string type, string database, string name, string owner)
		{
			var connection = Provider.CreateConnection(new SqlServerConnectMediator());
			return Provider.Scheme.ImplementTrl(type, database, name, null, owner, connection);
		}

		// Some editors' properties are internal to the plug-in: they are made and read through reflection.
		public static object Make(string typeName, params object[] args)
		{
			Type type = typeof(SqlServerProvider).Assembly.GetType(typeName, true);
			return (BaseGlobalizedObject)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
		}


		public static void Set(object target, string property, object value)
		{
			target.GetType().GetProperty(property).SetValue(target, value);
		}

		public static string Call(object target, string method, params object[] args)
		{
			return (string)target.GetType().GetMethod(method).Invoke(target, args);
		}
	}

	// ScriptUtils: the name quoting and batch endings every editor's script is built from.
	public class ScriptUtilsTests
	{
		static readonly string NL = Editors.NL;

		[Theory]
		[InlineData("Sales", "dbo", "Orders", true, "[Sales].[dbo].[Orders]")]
		[InlineData("Sales", "", "Orders", true, "[Sales]..[Orders]")]
		[InlineData("Sales", "dbo", "Orders", false, "[Sales]..[Orders]")]
		[InlineData(null, "dbo", "Orders", false, "[Orders]")]
		[InlineData(null, "d]bo", "Or]ders", true, "[d]]bo].[Or]]ders]")]
		[InlineData(null, "dbo", "", true, "[dbo].[]")]
		public void NamesAreBracketedAndQualifiedByTheOptions(string database, string owner, string name, bool schemaQualify, string expected)
		{
			var options = new ScriptOptions { SchemaQualifyEnabled = schemaQualify };
			Assert.Equal(expected, ScriptUtils.EncloseInSquareBrackets(database, owner, name, options));
		}

		[Theory]
		[InlineData("SELECT 1", true, "SELECT 1\nGO\n")]
		[InlineData("SELECT 1\ngo  ", true, "SELECT 1\ngo  \n")]
		[InlineData("EXEC CARGO", true, "EXEC CARGO\nGO\n")]
		[InlineData("GO", true, "GO\n")]
		[InlineData("SELECT 1", false, "SELECT 1")]
		public void BatchSeparatorIsAddedOnceOnItsOwnLine(string script, bool separatorEnabled, string expected)
		{
			var sb = new StringBuilder(script.Replace("\n", NL));
			ScriptUtils.AppendGoCommand(sb, new ScriptOptions { BatchSeparatorEnabled = separatorEnabled });
			Assert.Equal(expected.Replace("\n", NL), sb.ToString());
		}

		[Theory]
		[InlineData(false, "ALTER DATABASE [Sa]]les] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;\nGO\n")]
		[InlineData(true, "IF EXISTS(SELECT DB_ID(N'Sa]les'))\n  ALTER DATABASE [Sa]]les] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;\nGO\n")]
		public void SingleUserStatementRollsBackOthers(bool checkForExists, string expected)
		{
			Assert.Equal(expected.Replace("\n", NL), ScriptUtils.GenerateSetSingleUserDatabaseAndGo("Sa]les", new ScriptOptions(), checkForExists));
		}

		[Fact]
		public void SessionSettingsStandInTheirOwnBatches()
		{
			Assert.Equal("SET ANSI_NULLS ON;" + NL + "GO" + NL + "SET QUOTED_IDENTIFIER OFF;" + NL + "GO",
				ScriptUtils.GetAnsiNullQuotedIdentifierScript(true, false, new ScriptOptions()));
		}

		[Fact]
		public void SqueezedScriptLosesBlankLines()
		{
			Assert.Equal("A\nB;", ScriptUtils.SqueezeScript("\r\n\r\nA\n\n\nB\n;"));
		}

		[Theory]
		[InlineData(EnumActionType.Alter, null, "ALTER CREDENTIAL [Cr]]ed] WITH IDENTITY = N'ac''ct';")]
		[InlineData(EnumActionType.Drop, "pw", "DROP CREDENTIAL [Cr]]ed];")]
		[InlineData(EnumActionType.CreateLike, "pw", "")]
		public void CredentialStatementFollowsTheAction(EnumActionType action, string secret, string expected)
		{
			var sb = ScriptUtils.GetScriptCredential(new StringBuilder(), new ScriptOptions(), action, "Cr]ed", "ac'ct", secret);
			Assert.Equal(expected, sb.ToString());
		}

		[Theory]
		[InlineData("TABLE", "(SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[sa]]les].[Orders]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)")]
		[InlineData("VIEW", "(SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[sa]]les].[Orders]') AND OBJECTPROPERTY(id, N'IsView') = 1)")]
		public void ExistenceCheckNamesTheObjectOfTheLocation(string type, string expected)
		{
			Assert.Equal(expected, ScriptUtils.GetIfExistsClause(Editors.Trl(type, "Shop", "Orders", "sa]les")));
		}
	}

	// Operators: the operator editor's CREATE/ALTER script (sp_add_operator / sp_update_operator).
	public class OperatorScriptTests
	{
		static readonly string NL = Editors.NL;

		static OperatorProperties NewOperator(string name)
		{
			var properties = new OperatorProperties(Editors.Trl("OPERATOR", null, null, null), EnumActionType.Create);
			properties.OperatorName = name;
			return properties;
		}

		[Fact]
		public void NewOperatorIsAddedAndPagedAllDayEveryDay()
		{
			Assert.Equal("EXEC [msdb].[dbo].[sp_add_operator] @name = N'Night Ops'"
				+ ", @weekday_pager_start_time = 0, @weekday_pager_end_time = 235959"
				+ ", @saturday_pager_start_time = 0, @saturday_pager_end_time = 235959"
				+ ", @sunday_pager_start_time = 0, @sunday_pager_end_time = 235959"
				+ ", @pager_days = 127;" + NL + "GO" + NL,
				NewOperator("Night Ops").GetScript((StringBuilder)null));
		}

		[Theory]
		[InlineData("O'Neil", "o'n@example.org", "@name = N'O''Neil'", ", @email_address = N'o''n@example.org'")]
		public void NamesAndAddressesAreQuotedStrings(string name, string email, string namePart, string tail)
		{
			var properties = NewOperator(name);
			properties.EmailAddress = email;
			string script = properties.GetScript((StringBuilder)null);
			Assert.Contains(namePart, script);
			Assert.EndsWith(tail + ";" + NL + "GO" + NL, script);
		}

		[Fact]
		public void ExistenceCheckGuardsTheNewOperator()
		{
			var properties = new OperatorProperties(Editors.Trl("OPERATOR", "Night Ops", null, null), EnumActionType.Create);
			properties.OperatorName = "Night Ops";
			properties.ActiveAlways = false;
			properties.ScriptOptions.CheckForExistenceEnabled = true;
			Assert.Equal("IF NOT EXISTS (SELECT name FROM msdb.dbo.sysoperators WHERE name = N'Night Ops')" + NL
				+ "EXEC [msdb].[dbo].[sp_add_operator] @name = N'Night Ops';" + NL + "GO" + NL, properties.GetScript((StringBuilder)null));
		}

		[Fact]
		public void NewOperatorWithoutActiveAlwaysKeepsItsHours()
		{
			var properties = NewOperator("Ops");
			properties.ActiveAlways = false;
			Assert.Equal("EXEC [msdb].[dbo].[sp_add_operator] @name = N'Ops';" + NL + "GO" + NL, properties.GetScript((StringBuilder)null));
		}
	}

	// Operators: the notifications of alerts the operator editor adds, changes or removes.
	public class OperatorNotificationScriptTests
	{
		static readonly string NL = Editors.NL;

		static AlertUseOperatorPropertiesStruct Use(bool email, bool pager, bool netSend)
		{
			return new AlertUseOperatorPropertiesStruct { AlertName = "Disk O'Full", UseEmail = email, UseEmailPager = pager, UseNetSend = netSend };
		}

		[Theory]
		[InlineData(false, true, true, false, "EXEC [msdb].[dbo].[sp_add_notification] N'Disk O''Full', @operator_name=N'O''Ps', @notification_method=3;\nGO\n")]
		[InlineData(true, false, false, true, "EXEC [msdb].[dbo].[sp_update_notification] N'Disk O''Full', @operator_name=N'O''Ps', @notification_method=4;\nGO\n")]
		[InlineData(true, false, false, false, "EXEC [msdb].[dbo].[sp_delete_notification] @alert_name=N'Disk O''Full', @operator_name=N'O''Ps';\nGO\n")]
		[InlineData(true, true, false, false, "")]
		public void NotificationFollowsTheChangeOfItsMethods(bool emailBefore, bool email, bool pager, bool netSend, string expected)
		{
			var properties = new AlertUseOperatorProperties(EnumActionType.Alter, Use(emailBefore, false, false));
			properties.AlertUseOperatorPropertiesStructVal = Use(email, pager, netSend);
			Assert.Equal(expected.Replace("\n", NL), AlertUseOperatorProperties.GetScript("O'Ps", properties, null));
		}
	}

	// Credentials: the credential editor's CREATE script, run in master.
	public class CredentialScriptTests
	{
		static readonly string NL = Editors.NL;

		static object NewCredential(string name, string identity, string password)
		{
			object properties = Editors.Make("Quest.Toad.SqlServer.Doe.Credentials.CredentialProperties", new object[] { null });
			Editors.Set(properties, "Name", name);
			Editors.Set(properties, "Identity", identity);
			Editors.Set(properties, "Password", password);
			return properties;
		}

		[Fact]
		public void CredentialIsCreatedInMasterWithItsSecretHidden()
		{
			Assert.Equal("USE [master];" + NL + "GO" + NL + "CREATE CREDENTIAL [Backup] WITH IDENTITY = N'svc', SECRET = <pwd>;" + NL + "GO",
				Editors.Call(NewCredential("Backup", "svc", "s3cret"), "GetScript"));
		}

		[Theory]
		[InlineData("s3cret", true, "CREATE CREDENTIAL [Backup] WITH IDENTITY = N'svc', SECRET = N's3cret';\nGO")]
		[InlineData("", false, "CREATE CREDENTIAL [Backup] WITH IDENTITY = N'svc';\nGO")]
		public void SecretIsWrittenOnlyWhenGivenAndShownOnlyWhenAsked(string password, bool showPassword, string expected)
		{
			object properties = NewCredential("Backup", "svc", password);
			ScriptOptions options = ((BaseGlobalizedObject)properties).ScriptOptions;
			options.UseStatementEnabled = false;
			options.ShowPasswordOpenly = showPassword;
			Assert.Equal(expected.Replace("\n", NL), Editors.Call(properties, "GetScript"));
		}
	}

	// Certificates: the certificate editor's CREATE CERTIFICATE script.
	public class CertificateScriptTests
	{
		static readonly string NL = Editors.NL;

		static object NewCertificate(bool useStatement)
		{
			object properties = Editors.Make("Quest.Toad.SqlServer.Doe.Certificates.CertificateProperties", Editors.Trl("CERTIFICATE", "Shop", null, null), EnumActionType.Create);
			Editors.Set(properties, "NameCertificate", "Ce]rt");
			Editors.Set(properties, "SubjectCertificate", "O'Sub");
			((BaseGlobalizedObject)properties).ScriptOptions.UseStatementEnabled = useStatement;
			return properties;
		}

		[Fact]
		public void CertificateIsCreatedInTheDatabaseOfTheList()
		{
			Assert.Equal("USE [Shop];" + NL + NL + "GO" + NL + "CREATE CERTIFICATE [Ce]]rt] \nWITH SUBJECT = N'O''Sub'\nACTIVE FOR BEGIN_DIALOG = ON;" + NL + "GO" + NL,
				Editors.Call(NewCertificate(true), "GetScript", false));
		}

		[Theory]
		[InlineData(false, "CREATE CERTIFICATE [Ce]]rt] \nENCRYPTION BY PASSWORD = <pwd>\nWITH SUBJECT = N'O''Sub'\nACTIVE FOR BEGIN_DIALOG = ON;\n")]
		[InlineData(true, "CREATE CERTIFICATE [Ce]]rt] \nENCRYPTION BY PASSWORD = N'p''w'\nWITH SUBJECT = N'O''Sub'\nACTIVE FOR BEGIN_DIALOG = ON;\n")]
		public void PasswordIsShownOnlyInTheScriptThatRuns(bool execute, string expected)
		{
			object properties = NewCertificate(false);
			Editors.Set(properties, "EncryptionPassword", "p'w");
			Assert.Equal(expected + "GO" + NL, Editors.Call(properties, "GetScript", execute));
		}

		[Fact]
		public void ValidityDatesFollowTheSubject()
		{
			object properties = NewCertificate(false);
			Editors.Set(properties, "StartDateCertificate", (DateTime?)new DateTime(2024, 1, 2, 3, 4, 5));
			Editors.Set(properties, "ExpiryDateCertificate", (DateTime?)new DateTime(2025, 6, 7, 8, 9, 10));
			Assert.Equal("CREATE CERTIFICATE [Ce]]rt] \nWITH SUBJECT = N'O''Sub',\nSTART_DATE ='20240102 03:04:05',\nEXPIRY_DATE ='20250607 08:09:10' \nACTIVE FOR BEGIN_DIALOG = ON;\nGO" + NL,
				Editors.Call(properties, "GetScript", false));
		}

		[Fact]
		public void CertificateFromAnAssemblyNamesIt()
		{
			object properties = NewCertificate(false);
			Editors.Set(properties, "CreateSource", true);
			Editors.Set(properties, "CertificateSource", "As]m");
			Editors.Set(properties, "ActiveForBeginDialog", false);
			Assert.Equal("CREATE CERTIFICATE [Ce]]rt] \nFROM ASSEMBLY [As]]m]\nACTIVE FOR BEGIN_DIALOG = OFF;\nGO" + NL,
				Editors.Call(properties, "GetScript", false));
		}
	}
}
