/*
 * Represents one server login in a browse tree and gathers its state as a LoginTrlData. That data
 * is read from the login query by GenerateData, or converted from a FastTable row by InternalData
 * when the data arrived as a table. Every public flag, the tree image and the drop SQL go through
 * InternalData. GetListOfTrls builds the child nodes according to connection type and major
 * version. Init must fill the static loginSql before GenerateData runs.
 */
#region

using System;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Processing;
using Quest.Toad.Cache;
using Quest.Toad.Common;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.Util;

#endregion

namespace Quest.Toad.SqlServer.Trl.Logins
{
    /// <summary>
    /// Provides a way to Browse a Login in  MS SQL Server
    /// </summary>
    public sealed class LoginTrl : LhsObjectTrl, ITrlDrop, ITrlDropOption, ITrlSource, ICloneable, ITrlDependencies
    {
        /// <summary>
        /// Stays null until Init builds it; GenerateData dereferences it, so loading data before
        /// Init would fail.
        /// </summary>
        static Sql loginSql;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trl">the TRL to base this object from</param>
        /// <param name="conn">the TrlConnection to use</param>
        public LoginTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // The login name is carried in the Schema part of the TRL, which is what
            // GetTrlLocation writes when building the locator.
            Name = Parser.Schema;
        } // LoginTrl


        public LoginTrl(string trl, IConnection conn, LoginTrlData data) : this(trl, conn)
        {
            // Seeds the cache with already known data, so the login query does not have to run for
            // this instance.
            CacheData(data);
        }

        /// <summary>
        /// The order of additions is the display order of the children, and the properties node and
        /// the script node are added for every connection. For a SqlServer connection with major
        /// version 10, the list is properties, mapped credentials, server roles, database roles,
        /// user mapping, object permissions, grants and script. A SqlAzure connection gets only
        /// properties and script.
        /// </summary>
        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection childTrls = new TrlCollection();
            childTrls.Add(new LoginPropertiesTrl(Location + @"/PROPERTIES", Connection));

            if (Connection.Type == "SqlServer")
            {
                if (Connection.Version.Major >= 10)
                {
                    childTrls.Add(new CredentialsMappedToLoginTrl(Location + @"/MAPPEDCREDENTIALS", Connection));
                }

                childTrls.Add(LoginServerRolesTrl.GetTrl(Connection, Parser.Schema));
                childTrls.Add(new LoginDBRolesTrl(Location + @"/DATABASEROLES", Connection));
                childTrls.Add(new LoginUsersMappingTrl(Location + @"/USERMAPPING", Connection));
            }


            // Object permissions are created with an empty owner and an empty object name.
            if (Connection.Type == "SqlServer" && Connection.Version.Major >= 9)
            {
                childTrls.Add(new ObjectPermissionsTrl(Location + @"/OBJPERMISSIONS", Connection, string.Empty,
                    string.Empty));

                childTrls.Add(new LoginGrantsTrl(Location + @"/GRANTS", Connection));
            }
            childTrls.Add(new LoginObjectScriptTrl(Location + @"/SCRIPT", Connection));
            
            return childTrls;
        } // GetListOfTrls

        protected override int GetImageIndex()
        {
            LoginTrlData logindata = InternalData;

            // The base image is 429 for a group login and 428 otherwise; an overlay is then chosen
            // from the state flags, with the deny flag checked first.
            int imageIndex = logindata.IsGroupLogin ? 429 : 428;
            int overlayIndex = -1;
           
             if(logindata.DenyWindowsLogin)
            {
                overlayIndex = 708;
            }
            else if (logindata.Enabled && logindata.HasAccess)
            {
            if (logindata.IsLocked)
            {
                overlayIndex = 422;
                    
            }
            else if (logindata.IsExpired)
            {
                overlayIndex = 459;
                }
            }
            else
            {
                // A login that is disabled or has no access (and is not denied) returns the
                // desaturated base image at once, with no overlay.
                return CompositeImageManager.CompositeImageIndex(EnumBWConversionMode.DesaturateBackground, imageIndex);
            } 

            // Example: a non-group login that is enabled, has access and is expired gives base 428
            // with overlay 459 combined into one composite index.
            imageIndex = overlayIndex >= 0 ? CompositeImageManager.CompositeImageIndex(overlayIndex, imageIndex) : CompositeImageManager.CompositeImageIndex(imageIndex);
            return imageIndex;

        } // GetImageIndex

        #region ITrl Members

        /// <summary>
        /// Trl object encapsulates the current object within a cache.
        /// </summary>
        /// <param name="data">Object to be encapsulated.</param>
        /// <returns>encapsulated object</returns>
        protected override object EncapsulateData(object data)
        {
            return new LoginCache(this, data);
        }

        #endregion

        #region ICloneable members

        /// <summary>
        /// Copies the cached login flags into a fresh LoginTrlData, so the clone starts with data
        /// and does not have to query the server again.
        /// </summary>
        object ICloneable.Clone()
        {
            LoginTrl logincln = null;
                
            // The cache is locked while the flags are read, and the finally block releases it even
            // if copying throws.
            ILiveCache loginCache = Quest.Toad.Cache.LiveCache.FindAndLockCache(this);
            
            try
            {
                if (loginCache != null)
                {
                    if (loginCache.Data != null)
                    {
                        LoginTrlData logindata = new LoginTrlData(Connection);

                        // Reading InternalData each time may rebuild the object from the FastTable
                        // row; the values copied stay the same.
                        logindata.LoginType = InternalData.LoginType;
                        logindata.IsSA= InternalData.IsSA;
                        logindata.DenyWindowsLogin = InternalData.DenyWindowsLogin;
                        logindata.HasAccess = InternalData.HasAccess;
                        logindata.Enabled = InternalData.Enabled;
                        logindata.IsLocked = InternalData.IsLocked;
                        logindata.IsExpired = InternalData.IsExpired;

                        logincln = new LoginTrl(Parser.Trl, Connection, logindata);
                    }
                }
            }
            finally 
            {
                if (loginCache != null)
                {
                    loginCache.Release();
                }
            }
     
            // With no cache entry or no cached data, a bare TRL for the same location is returned,
            // and it loads its own data when asked.
            if (logincln == null)
            {
                return new LoginTrl(Location, Connection);
            }
           
            return logincln;
        }

        #endregion

        /// <summary>
        /// Each read of this property builds a new LoginTrlData when Data is a FastTable, so every
        /// public flag getter repeats the conversion.
        /// </summary>
        private LoginTrlData InternalData
        {
            get
            {
                //A Login TRL can be opened from the browser, where the data is a LoginTrlData, or
                //it can be opened as a child of LoginSecurityTrl, where the data is a FastTable

                if (Data is FastTable)
                {
                    LoginTrlData ltd = new LoginTrlData(Connection);

                    FastTable ft = (FastTable)Data;
                    // An empty table yields a LoginTrlData whose fields this code never sets.
                    if (ft.Rows.Count > 0)
                    {
                        // set the values
                        FastRow row = ft.Rows[0];

                        // Type is cast directly, so a null in that column would throw; the boolean
                        // columns go through ReadBoolField with a fallback value.
                        ltd.LoginType = (string)row["Type"];
                        ltd.IsSA = DoeUtils.ReadBoolField(row, "IsSA", false);
                        ltd.DenyWindowsLogin = DoeUtils.ReadBoolField(row, "DenyWindowsLogin", false);
                        // HasAccess and Enabled fall back to true, and the other flags to false,
                        // which leaves a login with missing columns shown as enabled and
                        // accessible.
                        ltd.HasAccess = DoeUtils.ReadBoolField(row, "HasAccess", true);
                        ltd.Enabled = DoeUtils.ReadBoolField(row, "Enabled", true);
                        ltd.IsLocked = DoeUtils.ReadBoolField(row, "IsLocked", false);
                        ltd.IsExpired = DoeUtils.ReadBoolField(row, "IsExpired", false);
                    }

                    return ltd;
                }
                else
                {
                    return (LoginTrlData) Data;
                }

            }
        }



        /// <summary>
        /// Support for Generate Data
        /// </summary>
        protected override object GenerateData
        {
            
            get
            {
                // The Busy object stays alive for the whole query and is disposed on every return
                // path, including the early return on SqlAzure.
                using (var busy = new Busy())
                {
                    LoginTrlData logincln = new LoginTrlData(Connection);

                    // On SqlAzure the query runs on a dedicated connection switched to master,
                    // under that connection's sync object, so the schema change and the query are
                    // not interleaved with other users of it.
                    if (Connection.Type == "SqlAzure")
                    {
                        IDbConnection cnSql = Connection.Db();
                        try
                        {
                            lock (((Connection) Connection).SyncObject(cnSql))
                            {
                                Connection.ChangeSchema(cnSql, "master");
                                using (
                                    IDataReader reader = Connection.Query(cnSql, LoginTrl.loginSql.String(Connection),
                                                                          Name))
                                {
                                    if (reader.Read())
                                    {
                                        logincln.LoginType = (string) reader[1];
                                        // IsSA is not read from the result on SqlAzure; it is
                                        // always set to false there, while the other path reads
                                        // column 2.
                                        logincln.IsSA = false;
                                        logincln.DenyWindowsLogin = DoeUtils.ReadBoolField(reader[4], false);
                                        logincln.HasAccess = DoeUtils.ReadBoolField(reader[5], true);
                                        logincln.Enabled = DoeUtils.ReadBoolField(reader[6], true);
                                        logincln.IsLocked = DoeUtils.ReadBoolField(reader[7], false);
                                        logincln.IsExpired = DoeUtils.ReadBoolField(reader[8], false);
                                    }
                                }
                            }
                            // Returning inside the try still runs the finally block, so the
                            // dedicated connection is released before the value leaves.
                            return logincln;
                        }
                        finally
                        {
                            Connection.Release(cnSql);
                        }
                    }

                    // The non-Azure path queries through the connection directly; column 3 is
                    // skipped on both paths, and no matching row leaves the fields unset.
                    using (IDataReader reader = Connection.Query(LoginTrl.loginSql.String(Connection), Name))
                    {
                        if (reader.Read())
                        {
                            logincln.LoginType = (string) reader[1];
                            // A direct cast, so a null IsSA column throws here, unlike the other
                            // flags.
                            logincln.IsSA = (bool) reader[2];
                            logincln.DenyWindowsLogin = DoeUtils.ReadBoolField(reader[4], false);
                            logincln.HasAccess = DoeUtils.ReadBoolField(reader[5], true);
                            logincln.Enabled = DoeUtils.ReadBoolField(reader[6], true);
                            logincln.IsLocked = DoeUtils.ReadBoolField(reader[7], false);
                            logincln.IsExpired = DoeUtils.ReadBoolField(reader[8], false);
                        }
                    }
                    return logincln;
                }
            }     
        }

        public override bool InSchema
        {
            get
            {
                // Logins are server-level objects, so they are never reported as belonging to a
                // schema.
                return false;
            }
        }

        #region Properties


        public override string Description
        {
            // Produces a localized "Login" label followed by the login name.
            get { return Strings.GetLocalizedName("{0} {1}", Strings.GetLocalizedName("Login"), Name); }
            // Assignments are ignored; the description is always computed from Name.
            set { }
        }


        #endregion

        #region ITreeObject Members

        public static void Init()
        {
            // The first variant is passed to the constructor and two more are added, one for each
            // connection type and version pair.
            loginSql = new Sql(typeof(LoginTrl), "LoginSql", "Get additional information about login",
                   Quest.Toad.SqlServer.Query.Logins.Login2K, 
                   "SqlServer", "8.0");
            loginSql.Add(Quest.Toad.SqlServer.Query.Logins.Login2005, "SqlServer", "9.0");
            loginSql.Add(Quest.Toad.SqlServer.Query.Logins.AzureLogin1_0, "SqlAzure", "10.25");
        }

        #endregion

       #region ITrlDrop members

        

        object ITrlDropOption.DropOptions
        {
            get
            {
                // From major version 9 on there are no drop options, and GetDropSql ignores the
                // options on that path.
                if (Connection.Version.Major >= 9)
                {
                    return null;
                }

                return new LoginDropOptions();
            }
        }

        object ITrlDropOption.GenerateSqlDropOptions
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    return null;
                }

                // Below version 9 this returns a new LoginDropOptions from DropOptions, so each
                // call yields a separate object.
                return ((ITrlDropOption)this).DropOptions;
            }
        }

        string ITrlDrop.GetDropSql(object options)
        {
            if (Connection.Version.Major >= 9)
            {
                // Closing brackets are doubled for the bracketed name, so a login named a]b
                // becomes DROP LOGIN [a]]b];.
                return string.Format("DROP LOGIN [{0}];", Parser.Schema.Replace("]", "]]"));
            }
            
            StringBuilder sql = new StringBuilder();
            // Below version 9 the procedure depends on the login type: SQL-authenticated logins
            // are dropped and the others are revoked.
            if (IsSqlAuthentication)
            {
                // Single quotes are doubled inside the N'' literal, so x'y becomes N'x''y'.
                sql.AppendFormat("exec master.dbo.sp_droplogin @loginame = N'{0}';", Parser.Schema.Replace("'", "''"));
            }
            else
            {
                sql.AppendFormat("exec master.dbo.sp_revokelogin  @loginame = N'{0}';", Parser.Schema.Replace("'", "''"));
            }
            return sql.ToString();
        }

        /// <summary>
        /// No other objects have to be dropped along with a login.
        /// </summary>
        public ITrl[] GetDropExtraTrls(object options)
        {
            return null;
        }

        #endregion

        #region ITrlDependencies Members

        public TrlCollection GetDependUses()
        {
            // a login uses 0 other objects
            return new TrlCollection();
        }

        public TrlCollection GetDependUsedBy()
        {
            TrlCollection trlUseMe = new TrlCollection();

            // The same user-mapping child that GetListOfTrls adds; its rows list databases and the
            // user each one maps to.
            LoginUsersMappingTrl usersMapping = new LoginUsersMappingTrl
                (Location + @"/USERMAPPING", Connection);

            foreach(FastRow row in usersMapping.FastTable.Rows)
            {
                string user = (string) row["UserName"];
                // Rows with no mapped user are skipped, so only databases where the login has a
                // user add a dependent.
                if (!(string.IsNullOrEmpty(user)))
                {
                    string dbName = (string) row["DBName"];

                    trlUseMe.Add(Users.UserTrl.GetUserTrl(Connection, dbName, user));
                }
            }

            return trlUseMe;
        }

        #endregion

        /// <summary>
        /// Get a Login Trl from the passed TrlConnection and Login name
        /// </summary>
        /// <param name="iconnection"></param>
        /// <param name="loginName"></param>
        /// <returns></returns>
        public static LoginTrl GetTrl(IConnection iconnection, string loginName)
        {
            // Builds the locator first; the constructor then reads the login name back out of the
            // TRL's Schema part.
            string locator = GetTrlLocation(iconnection, loginName);
	        return new LoginTrl(locator, iconnection);
        } // GetTrl

        public static string GetTrlLocation(IConnection iconnection, string loginName)
        {
            // The TRL is typed LOGIN and keeps the login name in Schema, which the constructor
            // reads back as Name.
            TrlParser parser = new TrlParser(iconnection.TypeTrl);
            parser.Type = "LOGIN";
            parser.Schema = loginName;
            return parser.Trl;
        }


        #region ITrlSource Members

        public string Source
        {
            get
            {
                // A script TRL for this login's location produces the text with the options that
                // ScriptOptions supplies for this object.
                LoginObjectScriptTrl logScrTrl = LoginObjectScriptTrl.GetLoginObjectScriptTrl(Location, Connection);

                // Use GetScriptOptionsForSource from ScriptOptions and get the script options
                // That function populates the script as needed and returns the object populate
                // with the options settings.
                return logScrTrl.GetScript(ScriptOptions.GetScriptOptionsForSource(this));
            }
        }

        public string RecreateSource
        {
            get
            {
                LoginObjectScriptTrl logScrTrl = LoginObjectScriptTrl.GetLoginObjectScriptTrl(Location, Connection);
                // Same script source as Source, but with the fixed recreate options in place of
                // the per-object ones.
                return logScrTrl.GetScript(ScriptOptions.ScriptOptionsForRecreateSource);
            }
        }

        #endregion

        #region Public Properties
        public bool IsSqlAuthentication
        {
            get
            {
                // Case-insensitive, so a type of "s" or "S" both count as SQL authentication.
                return String.Compare(InternalData.LoginType, "S", true) == 0;
            }
        }

        public bool IsGroupLogin
        {
            get
            {
                // Like every flag below, this re-reads InternalData on each access.
                return InternalData.IsGroupLogin;
            }
        }

        public bool IsSA
        {
            get
            {
                return InternalData.IsSA;
            }
        }

        public bool DenyWindowsLogin
        {
            get
            {
                return InternalData.DenyWindowsLogin;
            }
        }

        public bool HasAccess
        {
            get
            {
                return InternalData.HasAccess;
            }
        }

        public bool Enabled
        {
            get
            {
                return InternalData.Enabled;
            }
        }

        public bool IsLocked
        {
            get
            {
                return InternalData.IsLocked;
            }
        }

        public bool IsExpired
        {
            get
            {
                return InternalData.IsExpired;
            }
        }

        public string LoginType
        {
            get
            {
                return InternalData.LoginType;
            }
        }

        #endregion
    }
}
