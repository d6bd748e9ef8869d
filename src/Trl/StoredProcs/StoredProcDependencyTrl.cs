/*
 * Dependency view trl for a stored procedure. Both dependency lists are produced by looking up the
 * procedure's StoredProcTrl from the parser's Schema, Extra[1] and DatabaseObject, then asking its
 * DependUsesTrl or DependUsedByTrl for their dependences. Display goes through
 * BaseDependencyTrl.Show.
 */
using System.Windows.Forms;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.SqlServer.Trl.CommonTrl;
using Quest.Toad.SqlServer.Trl.StoredProcs;
using Quest.Toad.Trl;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;
namespace Quest.Toad.SqlServer.Trl.StoredProcs
{
    public class StoredProcDependencyTrl : BaseDependencyTrl
    {
        public StoredProcDependencyTrl(string trl, Quest.Toad.Db.IConnection conn)
            : base(trl, conn)
        {
            // Sets the help file and topic shown for the stored procedure dependency view.
            this.HelpFile = "TS20.chm";
            this.HelpTopic = "Stored_Procedures\\Stored_Procs.htm";
        }

        protected override Quest.Toad.Trl.TrlCollection GenerateDependUses()
        {
            StoredProcTrl _trl = StoredProcTrl;
            return _trl.DependUsesTrl.GetDependences();
        }

        protected override Quest.Toad.Trl.TrlCollection GenerateDependUsedBy()
        {
            StoredProcTrl _trl = StoredProcTrl;
            return _trl.DependUsedByTrl.GetDependences();
        }

        /// <summary>
        /// Resolved again on each access, so the uses and used-by lists each do their own lookup of
        /// the procedure trl.
        /// </summary>
        private StoredProcTrl StoredProcTrl
        {
            get
            {
                return StoredProcTrl.GetTrl(this.Connection, Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            }
        }

    }
}
