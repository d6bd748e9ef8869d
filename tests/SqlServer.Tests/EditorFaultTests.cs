using System.IO;
using System.Linq;
using System.Windows.Forms;
using Quest.Toad.ActionManagement;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Common.Reflection;
using Quest.Toad.SqlServer.Doe.Common.Key;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Xunit;

namespace Quest.Toad.SqlServer.Tests
{
	// Rename: the editor's description names what holds the object and shows the object's source.
	public class RenameDescriptionTests
	{
		[Fact]
		public void RenameEditorDescribesWhatHoldsTheColumn()
		{
			ActionManager.LoadActions(typeof(SqlServerProvider).Assembly);
			ActionEntry rename = ActionManager.GetActionByName("Quest.Toad.SqlServer.Doe.Rename.RenameEditForm.Alter");
			var connection = StartTests.NewConnection();
			var column = new TrlParser(connection.TypeTrlPath) { Type = "TABLE-COLUMN", Schema = "Sales", DatabaseObject = "OrderDate", Extra = new[] { "", "dbo", "dbo", "Orders", "datetime" } };
			ITrl trl = StartTests.Provider.Scheme.ImplementTrl(column.Trl, connection);
			using (BaseDoeForm form = BaseDoeForm.CreateForm(rename, new[] { trl }, false, true, false, null))
			{
				// The rest of Initialize loads the rename properties, which are WPF-based; Mono has no WPF.
				try { form.PreShowInitialize(); } catch (FileNotFoundException) { }
				Assert.Equal("dbo.Orders", form.Controls.Find("toadLabelDescription", true).Single().Text);
				// A column has no source text of its own.
				Assert.Equal("", form.Controls.Find("actiProEditor", true).Single().Text);
			}
		}
	}

	// The writable properties that collection abstractions declare, reflected once for each abstraction.
	public class CollectionPropertiesTests
	{
		[Fact]
		public void CollectionPropertiesComeBackFromTheCache()
		{
			string[] first = CollectionReflectionHelper.GetPropertiesNamesWritable_Collections(typeof(KeyPropertiesCollection)).OrderBy(n => n).ToArray();
			string[] again = CollectionReflectionHelper.GetPropertiesNamesWritable_Collections(typeof(KeyPropertiesCollection)).OrderBy(n => n).ToArray();
			Assert.Equal(new[] { "Capacity", "Item" }, first);
			Assert.Equal(first, again);
		}
	}

	// Extended properties of an object being created (a new filegroup's, a new column's): an edit of them that is cancelled
	// puts back the properties as they were, and they are still scripted.
	public class ExtendedPropertiesCancelTests
	{
		[Fact]
		public void CancelledEditKeepsTheNewObjectsProperties()
		{
			using (var server = new TestServer())
			using (SqlServerConnection connection = server.Connect("Sales"))
			{
				var extendedProperties = new Doe.Common.ExtendedProperties.ExtendedPropertiesPL();
				extendedProperties.InitializeEmpty(Doe.Common.Enums.EnumActionType.Create, Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo.GetFilegroupInfo("Sales", "Archive"), connection);
				extendedProperties.Properties.Add(new Doe.Common.ExtendedProperties.ExtendedProperty { Name = "Owner", Value = "Sales" });
				extendedProperties.BeginUpdate();
				extendedProperties.Properties[0].Value = "Finance";
				extendedProperties.CancelUpdate();
				Assert.Contains("@name = N'Owner', @value = N'Sales'", extendedProperties.GenerateScript(false));
			}
		}
	}

	// Databases: the collations that the database editor refuses on a client OS older than Windows Vista
	// are those of the locales Vista added, not the _100 versions of older collations.
	public class VistaCollationTests
	{
		[Fact]
		public void OnlyTheCollationsOfVistasLocalesAreListed()
		{
			var names = CollationListTrl.VistaAddedCollations.Select(c => c.ObjectName).ToList();
			Assert.Equal(252, names.Count);
			Assert.Contains("Yakut_100_CI_AS", names);
			Assert.Contains("Danish_Greenlandic_100_BIN2", names);
			Assert.DoesNotContain("Latin1_General_100_CI_AS", names);
			Assert.DoesNotContain("Chinese_Traditional_Stroke_Order_100_CS_AS", names);
		}
	}
}
