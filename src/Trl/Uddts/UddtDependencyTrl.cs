/*
 * Supplies the dependency lists for a user-defined data type: it builds the type's locator from
 * the schema, Extra slot 1 and the object name, then asks it what the type uses and what uses it.
 */
using Quest.Toad.Trl;
using Quest.Toad.Db;
using System.Data.SqlClient;
using Quest.Toad.SqlServer.Trl.CommonTrl;

namespace Quest.Toad.SqlServer.Trl.Uddts
{
	public class UddtDependencyTrl : BaseDependencyTrl
	{
		public UddtDependencyTrl(string trl, IConnection conn):
			base(trl,conn)
		{
			HelpFile = "TS20.chm";
			HelpTopic = @"UDDTs\UDDTs.htm";
		}

		protected override TrlCollection GenerateDependUses()
		{
			return UddtTrl.DependUsesTrl.GetDependences();
		}

		protected override TrlCollection GenerateDependUsedBy()
		{
			return UddtTrl.DependUsedByTrl.GetDependences();
		}

		private UddtTrl UddtTrl
		{
			get
			{
				return UddtTrl.GetUddtTrl(Connection,
					Parser.Schema, Parser.Extra[1],
					Parser.DatabaseObject);
			}
		}

	}
}
