/*
 * Holds SQL Server connection settings and turns them into connection strings with pooling turned
 * off. Setters for server, database and login trim their input, and the Server getter maps "." or
 * an empty value to "(local)". A copy can come from the copy constructor, which reads the raw
 * fields, or from Clone, which goes through the properties.
 */
using System;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard
{
    internal sealed class ConnectParams : ICloneable
    {
        #region Constructors
        public ConnectParams() : this(null) { }
        /// <summary>
        /// A null source keeps the field defaults, so ConnectParams() yields server "(local)",
        /// empty database, login and password, and Windows authentication.
        /// </summary>
        public ConnectParams(ConnectParams source)    {
            if (source != null)  {
                this.m_server = source.m_server;
                this.m_database = source.m_database;
                this.m_login = source.m_login;
                this.m_pwd = source.m_pwd;
                this.m_ntAuth = source.m_ntAuth;
            }
        }
        #endregion Constructors

        #region Fileds
        string m_server = "(local)";
        string m_database = string.Empty;
        string m_login = string.Empty;
        string m_pwd = string.Empty;
        bool m_ntAuth = true;
        #endregion Fildes

        #region Properties
        public string Password {
            get { return m_pwd; }
            set { m_pwd = value; }
        }
        public string Server {
            get   {
	            // A stored "." or empty server reads back as "(local)", while any other value such
	            // as "SRV1" is returned as stored.
	            if (m_server == "." || m_server == string.Empty)
                    return "(local)";
                return m_server;
            }
            set   {
                if (value != null)
                    m_server = value.Trim();
        	    else 
                    m_server = value;
            }
        }
        internal string Database {
            get { return m_database; }
            set {
                if (value != null)
                    m_database = value.Trim();
        	    else 
                    m_database = value;
            }
        }
        public string Login {
            get { return m_login; }
            set {
                if (value != null)
                    m_login = value.Trim();
        	    else 
                    m_login = value;
            }
        }
        public bool NTAuth {
            get { return m_ntAuth; }
            set { m_ntAuth = value; }
        }
        #endregion Properties
        #region Methodes
        public string GetConnectionString() {
            string sTmp = "server=" + Server + ";";
            if (this.NTAuth)
                sTmp += "integrated security=SSPI;";
            else {
                sTmp += "user id=" + Login + ";";
                // Single quotes are doubled and the value is wrapped in quotes, so ab'c becomes
                // password='ab''c'; and the inner quote cannot end the value early.
                sTmp += "password='" + Password.Replace("'", "''") + "';";
            }
            sTmp += "pooling=false;";
            return sTmp;
        }
        /// <summary>
        /// Builds the same string as the parameterless overload and then appends the timeout, e.g.
        /// 30 gives "...pooling=false;Connect Timeout=30;".
        /// </summary>
        public string GetConnectionString(int ConnectionTimeOut)
        {
            string sTmp = "server=" + Server + ";";
            if (this.NTAuth)
                sTmp += "integrated security=SSPI;";
            else
            {
                sTmp += "user id=" + Login + ";";
                sTmp += "password='" + Password.Replace("'", "''") + "';";
            }
            sTmp += "pooling=false;";
            sTmp += "Connect Timeout=" + ConnectionTimeOut.ToString() + ";";
            return sTmp;
        }
        #endregion Methodes
        #region  ICloneable Members
        public object Clone() {
            // Values pass through the property setters, so Server is copied in its normalized form
            // ("." becomes "(local)") and the strings are trimmed again.
            return new ConnectParams()
            {
                Database = (string)this.Database.Clone(),
                Login = (string)this.Login.Clone(),
                NTAuth = this.NTAuth,
                Password = (string)this.Password.Clone(),
                Server = (string)this.Server.Clone()
            };
        }
        #endregion
    }
}
