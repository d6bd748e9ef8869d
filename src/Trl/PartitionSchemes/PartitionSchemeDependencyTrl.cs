/*
 * Supplies the dependency lists of a partition scheme by asking the scheme's own object what it
 * uses and what uses it. Each read of the private PartitionSchemeTrl property fetches that scheme
 * object again through GetTrl. The lookup uses the connection together with the locator's schema
 * and object segments.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.CommonTrl;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.PartitionSchemes
{
    public class PartitionSchemeDependencyTrl:BaseDependencyTrl
    {
        public PartitionSchemeDependencyTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            HelpFile = "TS20.chm";
            HelpTopic = @"Tables\Tables.htm";
        }



        protected override TrlCollection GenerateDependUses()
        {
            return PartitionSchemeTrl.DependUsesTrl.GetDependences();
        }

        protected override TrlCollection GenerateDependUsedBy()
        {
            return PartitionSchemeTrl.DependUsedByTrl.GetDependences();
        }

        #region Subordinate trl
        private PartitionSchemeTrl PartitionSchemeTrl
        {
            get { return PartitionSchemeTrl.GetTrl(Connection, Parser.Schema, Parser.DatabaseObject); }
        }
        #endregion
    }
}
