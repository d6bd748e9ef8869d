/*
 * Shows the dependency lists of a user-defined function by delegating to the UdfTrl that the
 * location describes. Both lists come from that function's uses and used-by nodes.
 */
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.CommonTrl;

namespace Quest.Toad.SqlServer.Trl.Udfs
{
    public class UdfDependencyTrl : BaseDependencyTrl
    {
        public UdfDependencyTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            HelpFile = "TS20.chm";
            HelpTopic = "UDFs\\UDFs.htm";
        }

        protected override TrlCollection GenerateDependUses()
        {
            return UdfTrl.DependUsesTrl.GetDependences();
        }

        protected override TrlCollection GenerateDependUsedBy()
        {
            return UdfTrl.DependUsedByTrl.GetDependences();
        }

        private UdfTrl UdfTrl
        {
            get
            {
                // A new UdfTrl is looked up on every access, from the schema, the second extra
                // part and the object name of this location.
                return UdfTrl.GetTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            }
        }
    }
}
