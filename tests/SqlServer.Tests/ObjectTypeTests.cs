using System;
using Quest.Toad.Debugger;
using Quest.Toad.SqlServer.Debugger.Yukon;
using Quest.Toad.SqlServer.Doe.Common.QP5Parser;
using Quest.Toad.SqlServer.Doe.UDF;
using Quest.Toad.SqlServer.Doe.Views;
using Quest.Toad.Trl;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// Jobs where the code names one kind of object in two spellings: the object type a location maps to
	// must meet the spelling the job compares it with.
	public class ObjectTypeTests
	{
		// The debugger asks for a trigger's input parameters: it has none, so the server is not asked.
		[Fact]
		public void DebuggedTriggerTakesNoParameters()
		{
			var conn = ObjectModel.Connect();
			ITrl trigger = ObjectModel.Provider.Scheme.ImplementTrl("SqlServer://server1/TRIGGER/Sales/Orders//dbo/TR1", conn);
			Assert.Empty(new YukonDebugProvider().CallbackParameters(new CodeLocation(trigger, 0)));
		}

		// The view and function editors cut the object's body out of its script.
		[Theory]
		[InlineData(typeof(ViewProperties), "CREATE VIEW dbo.v AS SELECT 1 AS a", "SELECT 1 AS a")]
		[InlineData(typeof(UDFCLRPropertiesData), "CREATE FUNCTION dbo.f() RETURNS int AS BEGIN RETURN 1 END", "RETURN 1")]
		public void EditorTakesTheBodyFromTheScript(Type properties, string script, string body)
		{
			object editor = Activator.CreateInstance(properties);
			properties.GetProperty("ScriptDocument").SetValue(editor, new QP5ParserDocument { Script = script });
			Assert.Equal(body, properties.GetProperty("Body").GetValue(editor));
		}

		// The view editor reads the columns of a view's body: each body's read runs that body, though another was read after it.
		[Fact]
		public void ViewColumnsReadRunsItsOwnBody()
		{
			var conn = ObjectModel.Connect();
			var first = Trl.Views.ViewQueryAliasColumnsTrl.GetTrl(conn, "Sales", "SELECT 1 AS a");
			Trl.Views.ViewQueryAliasColumnsTrl.GetTrl(conn, "Sales", "SELECT 2 AS b");
			Assert.Contains("SELECT 1 AS a", first.Statement);
		}
	}
}
