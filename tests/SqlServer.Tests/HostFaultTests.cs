using System.Linq;
using Quest.Toad.SqlServer.Doe.Action;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Tables.Constraints;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// Jobs that rest on the host's data and utilities: the SQL language's reserved words, enum captions.
	public class HostFaultTests
	{
		// A table named by a reserved word is quoted in the check-table statement.
		[Fact]
		public void CheckTableQuotesReservedWords()
		{
			var conn = ObjectModel.Connect();
			string database = null;
			var script = new ActionProperties(ObjectModel.Object(conn, "TABLE", "Sales", "Order", "dbo"), EnumActionRHSType.CheckTable).GetScript(ref database);
			Assert.Contains("DBCC CHECKTABLE(N'dbo.[Order]')", script.Last().Statement.ToString());
		}

		// Uniq shares its value with the alias UK; the constraint editor's type shows the member's caption.
		[Fact]
		public void AliasedEnumValueShowsItsMembersCaption()
		{
			Assert.Equal("Unique", new ConstraintTypeClass(EnumConstraintType.Uniq, null).ToString());
		}
	}
}
