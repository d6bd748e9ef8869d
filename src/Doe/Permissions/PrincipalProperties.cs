using System;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Permissions
{
    /// <summary>
    /// A principal permissions are granted to: a login or server role (server principals) or a
    /// database user or role, with its type code as the catalog gives it (S SQL user or login,
    /// U Windows user, G Windows group, R role, A application role, C certificate, K asymmetric
    /// key, E external). Trl is the principal's node when it came from one.
    /// </summary>
    public sealed class PrincipalProperties
    {
        private readonly string _principalName;
        private readonly string _principalType;
        private readonly bool _isServerPrincipal;
        private readonly ITrl _trl;
        private bool _isSelected;

        public PrincipalProperties(string principalName, string principalType, bool isServerPrincipal, ITrl trl)
        {
            _principalName = principalName;
            _principalType = principalType == null ? null : principalType.Trim();
            _isServerPrincipal = isServerPrincipal;
            _trl = trl;
        }

        public string PrincipalName
        {
            get { return _principalName; }
        }

        public string PrincipalType
        {
            get { return _principalType; }
        }

        public bool IsServerPrincipal
        {
            get { return _isServerPrincipal; }
        }

        public ITrl Trl
        {
            get { return _trl; }
        }

        /// <summary>
        /// Whether the principal is a role (a server role, a database role or an application
        /// role).
        /// </summary>
        public bool IsRole
        {
            get { return _principalType == "R" || _principalType == "A"; }
        }

        /// <summary>
        /// Whether the principal is ticked in a principal list.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        /// <summary>
        /// The kind of principal in words.
        /// </summary>
        public string PrincipalTypeDesc
        {
            get
            {
                switch (_principalType)
                {
                    case "S":
                        return _isServerPrincipal
                            ? Global.GetString(typeof(PrincipalProperties), "SQL login")
                            : Global.GetString(typeof(PrincipalProperties), "SQL user");
                    case "U":
                        return _isServerPrincipal
                            ? Global.GetString(typeof(PrincipalProperties), "Windows login")
                            : Global.GetString(typeof(PrincipalProperties), "Windows user");
                    case "G":
                        return Global.GetString(typeof(PrincipalProperties), "Windows group");
                    case "R":
                        return _isServerPrincipal
                            ? Global.GetString(typeof(PrincipalProperties), "Server role")
                            : Global.GetString(typeof(PrincipalProperties), "Database role");
                    case "A":
                        return Global.GetString(typeof(PrincipalProperties), "Application role");
                    case "C":
                        return Global.GetString(typeof(PrincipalProperties), "Certificate mapped");
                    case "K":
                        return Global.GetString(typeof(PrincipalProperties), "Asymmetric key mapped");
                    case "E":
                        return Global.GetString(typeof(PrincipalProperties), "External");
                    default:
                        return _principalType;
                }
            }
        }

        public override string ToString()
        {
            return _principalName;
        }
    }
}
