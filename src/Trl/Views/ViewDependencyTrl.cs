/*
 * Dependency view trl for a view. Both dependency lists come from looking up the view's ViewTrl by
 * the parser's Schema, Extra[1] and DatabaseObject, then asking its DependUsesTrl or
 * DependUsedByTrl for their dependences. Display goes through BaseDependencyTrl.Show.
 */
using System.Windows.Forms;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.SqlServer.Trl.CommonTrl;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Filter;

namespace Quest.Toad.SqlServer.Trl.Views
{
    public class ViewDependencyTrl : BaseDependencyTrl
    {
        public ViewDependencyTrl(string trl, Quest.Toad.Db.IConnection conn)
            : base(trl, conn)
        {
            // Sets the help file and topic for the view dependency screen.
            this.HelpFile = "TS20.chm";
            this.HelpTopic = "Views\\Define_View_Properties.htm";
        }

        protected override Quest.Toad.Trl.TrlCollection GenerateDependUses()
        {
            ViewTrl _trl = ViewTrl;
            return _trl.DependUsesTrl.GetDependences();
        }

        protected override Quest.Toad.Trl.TrlCollection GenerateDependUsedBy()
        {
            ViewTrl _trl = ViewTrl;
            return _trl.DependUsedByTrl.GetDependences();
        }

        /// <summary>
        /// Looked up again through ViewTrl.GetViewTrl on every access, so each dependency list does
        /// its own lookup.
        /// </summary>
        private ViewTrl ViewTrl
        {
            get
            {
                return ViewTrl.GetViewTrl(this.Connection, Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            }
        }
    }
}
