/*
 * Pairs a login-task action with its ITrl array, wrapping the array in a TrlCollection once at
 * construction; callers read both through get-only properties, so the pairing cannot change after
 * creation.
 */
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.Logins
{
    public class LoginTasksParameters
    {
        private EnumLoginTasksAction _actionType;
        private ITrl[] _trls;
        private TrlCollection _trlCollection;
        public LoginTasksParameters(EnumLoginTasksAction actionType, ITrl[] trls)
        {
            _actionType = actionType;
            _trls = trls;
            _trlCollection = new TrlCollection(trls);
        }
        public EnumLoginTasksAction ActionType
        {
            get { return _actionType; }
        }

        public TrlCollection Trls
        {
            get { return _trlCollection; }
        }
    }
}
