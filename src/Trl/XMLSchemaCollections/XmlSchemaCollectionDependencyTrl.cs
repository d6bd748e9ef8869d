/*
 * Supplies the dependency lists for an XML schema collection: it builds the collection's locator
 * from the schema, Extra slot 1 and the object name, then asks it what the collection uses and
 * what uses it. Its help topic is the Tables page.
 */
using Quest.Toad.Trl;
using Quest.Toad.Db;
using System.Data.SqlClient;
using Quest.Toad.SqlServer.Trl.CommonTrl;

namespace Quest.Toad.SqlServer.Trl.XMLSchemaCollections
{
	public class XmlSchemaCollectionDependencyTrl : BaseDependencyTrl
	{
		public XmlSchemaCollectionDependencyTrl(string trl, IConnection conn):
			base(trl,conn)
		{
			HelpFile = "TS20.chm";
			HelpTopic = @"Tables\Tables.htm";
		}

		protected override TrlCollection GenerateDependUses()
		{
			return XMLSchemaCollectionTrl.DependUsesTrl.GetDependences();
		}

		protected override TrlCollection GenerateDependUsedBy()
		{
			return XMLSchemaCollectionTrl.DependUsedByTrl.GetDependences();
		}

		private XMLSchemaCollectionTrl XMLSchemaCollectionTrl
		{
			get
			{
				return XMLSchemaCollectionTrl.GetTrl(Connection,
					Parser.Schema, Parser.Extra[1],
					Parser.DatabaseObject);
			}
		}

	}
}
