/*
 * Supplies a table's dependency lists by resolving the table's own TRL from this TRL's parts and
 * handing off to its "uses" and "used by" dependency TRLs.
 */
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.Trl.Rules;
using Quest.Toad.SqlServer.Trl.CommonTrl;
using Quest.Toad.Trl;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    public class TableDependencyTrl : BaseDependencyTrl
    {
        #region Private Properties

        /// <summary>
        /// Rebuilt on every read from Schema, Extra[1] and DatabaseObject, so each Generate call
        /// resolves the table again.
        /// </summary>
        private TableTrl TableTrl
        {
            get { return TableTrl.GetTableTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.DatabaseObject); }
        }

        #endregion

        #region Constructor

        public TableDependencyTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.HelpFile = "TS20.chm";
            this.HelpTopic = "Tables\\Tables.htm";
        }


        protected override TrlCollection GenerateDependUses()
        {
            return TableTrl.DependUsesTrl.GetDependences();
        }

        protected override TrlCollection GenerateDependUsedBy()
        {
            return TableTrl.DependUsedByTrl.GetDependences();
        }

        #endregion
    }
}
