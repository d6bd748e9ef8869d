/*
 * Serializable holder of a login's type code and status flags, filled through setters and read
 * back through getters. The connection given to the constructor is used only to make IsSA report
 * false on SqlAzure connections, whatever value was stored. The defaults describe a login of type
 * "S" that has access, is enabled, unlocked and unexpired, is not denied Windows login and is not
 * a sysadmin.
 */
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Trl.Logins
{
    [System.Serializable]
    public sealed class LoginTrlData
    {
        #region class members
        private string loginType = "S";
        private IConnection conn;
        private bool isSA = false;
        private bool _hasAccess = true;
        private bool _denyWindowsLogin = false;
        private bool _enabled = true;
        private bool _isLocked = false;
        private bool _isExpired = false;

        #endregion

        #region properties

        /// <summary>
        /// Login type code ("G" for a group login)
        /// </summary>
        public string LoginType
        {
            get { return loginType; }
            set { loginType = value; }
        }
        public bool IsGroupLogin
        {
            // The comparison ignores case, so "g" also counts as a group login; a null LoginType
            // compares as less than "G" and yields false.
            get { return (string.Compare(LoginType, "G", true) == 0); }
        }
        /// <summary>
        /// IsSA should always be False for Azure connection type since "sysadmin" role is true always
        /// </summary>
        public bool IsSA
        {
            // Needs a non-null connection, since conn.Type is read on every call; on SqlAzure the
            // stored flag is kept but hidden.
            get { if (conn.Type == "SqlAzure") { return false; } else { return isSA; } }
            set { isSA = value; }
        }
        public bool DenyWindowsLogin
        {
            get { return _denyWindowsLogin; }
            set { _denyWindowsLogin = value; }
        }
        public bool HasAccess
        {
            get { return _hasAccess; }
            set { _hasAccess = value; }
        }
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
        public bool IsLocked
        {
            get { return _isLocked; }
            set { _isLocked = value; }
        }
        public bool IsExpired
        {
            get { return _isExpired; }
            set { _isExpired = value; }
        }
        #endregion

        public LoginTrlData(IConnection connection)
        {
            conn = connection;
        }
    }
}
