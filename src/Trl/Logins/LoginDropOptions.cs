/*
 * Carries the single drop option for a login: whether to also remove all its associated database
 * users, off by default and labelled for a property grid.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Trl.Logins
{
    public sealed class LoginDropOptions : GlobalizedObject
    {
        private bool _allAssociatedDatabase = false;

        [
        GlobalizedName("Remove  all associated database users"),
        GlobalizedCategory("Drop Options"),
        ]
        public bool AllAssociatedDatabase
        {
            get { return _allAssociatedDatabase; }
            set { _allAssociatedDatabase = value; }
        }
        
    }
}
