/*
 * Shows a server role's members and the roles it belongs to in a dependency view. The uses side is
 * filled from the role's MembersTrl and the used-by side from its MembershipsTrl. Both are reached
 * through a ServerRoleTrl looked up from the connection and the parser's Schema. Show lets the
 * base build the view, then renames its two nodes.
 */
using System.Windows.Forms;
using System.Text;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Norlera;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Trl.CommonTrl;
using Quest.Toad.SqlServer.Doe.Utils;
namespace Quest.Toad.SqlServer.Trl.Roles
{
    /// <summary>
    /// Summary description for ServerRoleDependencyTrl.
    /// </summary>
    public class ServerRoleDependencyTrl : BaseDependencyTrl
    {
        public ServerRoleDependencyTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            HelpFile = "TS20.chm";
            HelpTopic = @"2051";

            Name = Global.GetString(typeof(ServerRoleDependencyTrl), "Members");
        }

        #region BaseDependencyTrl methods
        protected override TrlCollection GenerateDependUses() // server role members
        {
            return ServerRoleTrl.MembersTrl.GetDependences();
        }

        protected override TrlCollection GenerateDependUsedBy() // server memberships
        {
            return ServerRoleTrl.MembershipsTrl.GetDependences();
        }
        #endregion

        /// <summary>
        /// Only the parser's Schema is passed, so it alone picks the role. Each read calls GetTrl
        /// again, and both dependency lists go through it.
        /// </summary>
        private ServerRoleTrl ServerRoleTrl
        {
            get { return ServerRoleTrl.GetTrl(Connection, Parser.Schema); }
        }

        #region ITrl methods
        public override Control Show(Control previous)
        {
            Control refRes = base.Show(previous);
            // Node names are relabelled only when the base returns its dependency view; any other
            // control is passed back unchanged.
            Norlera.DependencyViewControl res = refRes as Norlera.DependencyViewControl;
            if (res == null)
            {
                return refRes;
            }
            else
            {
                // The used-by side holds the role's own memberships, hence "Members Of". The uses
                // side keeps "Members", the same text as Name.
                res.UsedByNodeName = Global.GetString(typeof(ServerRoleDependencyTrl), "Members Of");
                res.UsesNodeName = Global.GetString(typeof(ServerRoleDependencyTrl), "Members");
                return res;
            }
        }
        #endregion ITrl methods
    }
}
