/*
 * Supplies an assembly's dependency lists to the base class. Both the "uses" and "used by" lists
 * come from the AssemblyTrl found by connection, schema and object name in this node's path.
 */
using Quest.Toad.SqlServer.Trl.Assemblies;
using Quest.Toad.SqlServer.Trl.CommonTrl;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Assemblies
{

    public class AssemblyDependencyTrl : BaseDependencyTrl
    {
        public AssemblyDependencyTrl(string trl, IConnection conn) : base(trl, conn)
		{
            HelpFile = "TS20.chm";
            HelpTopic = "Assemblies\\Assemblies.htm";
        }

        protected override TrlCollection GenerateDependUses()
        {
            return AssemblyTrl.DependUsesTrl.GetDependences();
        }

        protected override TrlCollection GenerateDependUsedBy()
        {
            return AssemblyTrl.DependUsedByTrl.GetDependences();
        }

        /// <summary>
        /// Looked up anew on each read, so each generator resolves the assembly separately.
        /// </summary>
        private AssemblyTrl AssemblyTrl
        {
            get { return AssemblyTrl.GetTrl(Connection, Parser.Schema, Parser.DatabaseObject); }
        }

    }

}
