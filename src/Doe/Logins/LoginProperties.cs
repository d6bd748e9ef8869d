/*
 * Holds the editable settings of one server login for a property-grid form and turns them into
 * T-SQL script. For existing logins, the constructor reads the current settings, database user
 * mappings, server roles and credentials through Trl objects. For new logins it sets creation
 * defaults. Unless the action is Create, it then stores a Clone of itself in
 * OriginalLoginProperties. CalculateEditable and CalculateVisible switch grid rows on and off from
 * the authentication type, the server's major version and the server's Windows version. GetScript
 * builds either an alter script, which compares the live values with that snapshot, or a create
 * script split by server version; both record the database users and roles they touch in UserHash
 * and RoleHash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.Certificates;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Trl.AsymmetricKeys;
using Quest.Toad.SqlServer.Trl.Credentials;
using System.ComponentModel;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.SqlServer.Doe.Users;
using Quest.FastData;
using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Attributes;
using BoolConverter = Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter;

namespace Quest.Toad.SqlServer.Doe.Logins
{
    /// <summary>
    /// The first name in this pair is also the string CalculateEditable passes to SetEditable, so
    /// the two must stay in step if either property is renamed.
    /// </summary>
    [RelatedPropertiesPair("AuthenticationTypeBrowsable", "AuthenticationTypeItems")]
    public class LoginProperties : LoginPropertiesBase
    {
        #region User Mapping

        /// <summary>
        /// Holds UserMapClass entries for database users that the last GetScript run creates,
        /// renames or drops. Keys come from AddObjectToTreat. GetScript clears the table at the
        /// start of each run.
        /// </summary>
        private Hashtable _userHash = new Hashtable();
        /// <summary>
        /// Holds database roles that the last GetScript run adds members to or removes members
        /// from. Keys are built the same way as in _userHash.
        /// </summary>
        private Hashtable _roleHash = new Hashtable();
        /// <summary>
        /// Has one entry per database the connection can access. makeDbList fills it and
        /// RefreshUserMapping reconciles it. Checked marks a database where the login has, or will
        /// get, a user.
        /// </summary>
        private List<UserMapClass> _databasesList = new List<UserMapClass>();

        #endregion

        private ITrl _defaultDatabaseTrl;
        private ITrl _defaultLanguageTrl;
        /// <summary>
        /// These values are read from the server only on the full constructor path. On the
        /// fast-password or Azure path they stay 0, so AllowPasswordOptions and
        /// AllowUserMustChangePassword both return false there.
        /// </summary>
        private int _winMajorVersion = 0, _winMinorVersion = 0;
        /// <summary>
        /// Set the first time either password field changes, or up front on the fast path. It gates
        /// the password clauses of the alter script and whether UserMustChangePwd and the policy
        /// options can be edited.
        /// </summary>
        private bool _pwdTouched = false;
        private string _password;
        private string _passwordConfirm;
        private bool _enforcePwdPolicy;
        private bool _enforcePwdExpiration;
        private bool _userMustChangePwd;

        #region VISIBLE properties on form

        /// <summary>
        /// Filled by the constructor with two authentication types, or four when the platform is
        /// 2005 or later or Azure.
        /// </summary>
        private IList _authenticationTypeItems;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList AuthenticationTypeItems { get { return _authenticationTypeItems; } set { if (_authenticationTypeItems != value) _authenticationTypeItems = value; } }

        private EnumAuthenticationType _authenticationType = EnumAuthenticationType.WinAuthType;
        [Browsable(false)]
        public EnumAuthenticationType AuthenticationType
        {
            get { return _authenticationType; }
            // The setter raises OnPropertiesUpdated only on a real change. The constructor also
            // loads the stored type through this setter.
            set
            {
                if (value != _authenticationType)
                {
                    _authenticationType = value;
                    OnPropertiesUpdated();
                }
            }
        }

        [Browsable(false)]
        public bool PwdTouched
        {
            get { return _pwdTouched; }
        }

        /// <summary>
        /// An empty string means no credential. CredentialBrowsable maps its "(none)" entry to this
        /// empty value and back.
        /// </summary>
        string _credential = String.Empty;
        [Browsable(false)]
        public string Credential
        {
            get { return _credential; }
            set
            {
                _credential = value;
            }
        }

        private EditorData _credetialBrowsableED;
        [GlobalizedCategory(" SQL Server Authentication")]
        [GlobalizedName("Credential")]
        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        [PropertyOrder(65)]
        public EditorData CredentialBrowsable
        {
            // Rebuilds the drop-down on every read, so each read queries the server's credential
            // list. The selected value is the current Credential, or the shared "(none)" entry
            // when Credential is empty. The list holds "(none)" followed by every credential name
            // the server returns.
            get
            {
                if (_credetialBrowsableED == null)
                    _credetialBrowsableED = new EditorData();

                if (string.IsNullOrEmpty(Credential))
                {
                    _credetialBrowsableED.ToStringValue = _noCredetialED.ToString();
                    _credetialBrowsableED.ObjectValue = _noCredetialED;
                }
                else
                {
                    _credetialBrowsableED.ToStringValue = Credential;
                    _credetialBrowsableED.ObjectValue = Credential;
                }

                if (_credetialBrowsableED.ValuesList == null)
                {
                    _credetialBrowsableED.ValuesList = new ArrayList();
                }

                _credetialBrowsableED.ValuesList.Clear();
                _credetialBrowsableED.ValuesList.Add(_noCredetialED);

                CredentialListTrl crTrl = CredentialListTrl.GetCredentialListTrl(Trl.Connection);
                foreach (CredentialListTrl.Credential cr in crTrl.Credentials)
                {
                    EditorData ed = new EditorData();
                    ed.ToStringValue = cr.Name;
                    ed.ObjectValue = cr.Name;
                    _credetialBrowsableED.ValuesList.Add(ed);
                }

                return _credetialBrowsableED;
            }
            // Accepts three shapes. An entry whose ObjectValue is null, as the "(none)" entry has,
            // clears Credential. A wrapper whose ObjectValue is another EditorData uses the inner
            // one: null clears, otherwise its ToString becomes the name. Any other value uses its
            // own ToString. A null value leaves Credential unchanged.
            set
            {
                EditorData ewd = value;
                if (ewd != null)
                {
                    if (ewd.ObjectValue == null)
                    {
                        Credential = string.Empty;
                        return;
                    }

                    EditorData ed = ewd.ObjectValue as EditorData;
                    if (ed != null)
                    {
                        if (ed.ObjectValue == null)
                        {
                            Credential = string.Empty;
                            return;
                        }
                        else
                        {
                            Credential = ed.ToString();
                            return;
                        }
                    }

                    Credential = ewd.ToString();
                }
            }
        }


        private string _certificate = String.Empty;
        [Browsable(false)]
        public string Certificate
        {
            get { return _certificate; }
            set
            {
                _certificate = value;
            }
        }

        /// <summary>
        /// This is the shared "(none)" entry. Its null ObjectValue is how the CredentialBrowsable
        /// setter recognises it.
        /// </summary>
        private EditorData _noCredetialED;
        private bool _loadingIndicator;
        /// <summary>
        /// Set when the constructor receives a new password. That choice skips all the settings,
        /// user and role loading.
        /// </summary>
        private bool _fastPasswordScriptOnly;

        [GlobalizedCategory(" Authentication associated with the login")]
        [GlobalizedName("Certificate")]
        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        [PropertyOrder(11)]
        public EditorData CertificateBrowsable
        {
            // Builds a fresh EditorData on every read. On major version 9 or later, when not on
            // Azure, it lists the certificates in master whose names do not begin with '#' and
            // then a None entry whose ObjectValue is empty. Otherwise it returns an empty
            // EditorData with no list.
            get
            {
                if (Trl.Connection.Version.Major >= 9 && !Quest.Toad.SqlServer.Common.Utils.IsAzure(Trl.Connection))
                {
                    ITrl certTrl = CertificateListTrl.GetCertificateListTrl(Trl.Connection, "master");

                    EditorData retEd = new EditorData();

                    if (string.IsNullOrEmpty(Certificate))
                        retEd.ToStringValue = ConstStrings.None;
                    else
                        retEd.ToStringValue = Certificate;

                    if (retEd.ValuesList == null)
                        retEd.ValuesList = new ArrayList();

                    EditorData EDNone = new EditorData();
                    EDNone.ToStringValue = ConstStrings.None;
                    EDNone.ObjectValue = string.Empty;

                    foreach (ITrl trl in ((SqlTrl)certTrl).GetTrls())
                    {
                        string cert = trl.Parser.DatabaseObject;

                        if (!cert.StartsWith("#"))
                        {
                            EditorData ed = new EditorData();
                            ed.ToStringValue = cert;
                            ed.ObjectValue = cert;
                            retEd.ValuesList.Add(ed);
                        }
                    }
                    retEd.ValuesList.Add(EDNone);
                    return retEd;
                }
                else
                {
                    return new EditorData();
                }
            }
            // Unwraps one level of nesting. A null or empty ObjectValue, which the None entry
            // carries, clears Certificate; any other value's ToString becomes the certificate
            // name. A null value changes nothing.
            set
            {
                if (value != null)
                {
                    EditorData iEd = value;
                    if (iEd != null)
                    {
                        if (iEd.ObjectValue is EditorData)
                            iEd = (EditorData)iEd.ObjectValue;
                    }

                    if (iEd != null)
                    {
                        if (iEd.ObjectValue == null || string.IsNullOrEmpty(iEd.ObjectValue.ToString()))
                            Certificate = String.Empty;
                        else
                            Certificate = iEd.ToString();
                    }
                }
            }
        }


        /// <summary>
        /// Holds the selected asymmetric key Trl. GetCreateScript2005And2008 reads its Name for a
        /// MappedAsymmetricKey login, so it must be set for that type.
        /// </summary>
        private ITrl _listAsymmetricKeys;
        [TrlEditor("ListAsymmetricKeys", TrlDisplayType.Custom, false, false)]
        [GlobalizedCategory(" Authentication associated with the login")]
        [GlobalizedName("Asymmetric key")]
        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        [PropertyOrder(12)]
        public ITrl AsymmetricKeysBrowsable
        {
            get { return _listAsymmetricKeys; }
            set { _listAsymmetricKeys = value; }
        }

        [PasswordPropertyText(true)]
        [GlobalizedCategory(" SQL Server Authentication")]
        [GlobalizedName("Password")]
        [PropertyOrder(20)]
        public string Password
        {
            get { return _password; }
            // The first edit of either password field clears the other one. Otherwise a loaded
            // confirmation, such as the ten-asterisk placeholder in DefaultAction, could pair with
            // a new password. Example: after loading, typing "abc" here sets _pwdTouched, then
            // PasswordConfirm becomes empty, then _password becomes "abc".
            set
            {
                if (value != _password)
                {
                    if (!_pwdTouched)
                    {
                        _pwdTouched = true;
                        PasswordConfirm = string.Empty;
                    }

                    _password = value;
                    OnPropertiesUpdated();
                }
            }
        }

        [GlobalizedCategory(" SQL Server Authentication")]
        [GlobalizedName("Confirm password")]
        [PasswordPropertyText(true)]
        [PropertyOrder(30)]
        public string PasswordConfirm
        {
            get { return _passwordConfirm; }
            set
            {
                if (value != _passwordConfirm)
                {
                    // This mirrors Password. Because _pwdTouched is set before the other setter
                    // runs, that setter sees the flag already set and does not clear this field
                    // back, so the two never loop.
                    if (!_pwdTouched)
                    {
                        _pwdTouched = true;
                        Password = string.Empty;
                    }

                    _passwordConfirm = value;
                    OnPropertiesUpdated();
                }
            }
        }

        [GlobalizedCategory(" SQL Server Authentication")]
        [GlobalizedName("Enforce password policy")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [PropertyOrder(40)]
        public bool EnforcePwdPolicy
        {
            get { return _enforcePwdPolicy; }
            // As with every bool option here, assigning the value it already has raises no
            // OnPropertiesUpdated.
            set
            {
                if (_enforcePwdPolicy != value)
                {
                    _enforcePwdPolicy = value;
                    OnPropertiesUpdated();
                }
            }
        }

        [GlobalizedCategory(" SQL Server Authentication")]
        [GlobalizedName("Enforce password expiration")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [PropertyOrder(50)]
        public bool EnforcePwdExpiration
        {
            get { return _enforcePwdExpiration; }
            set
            {
                if (_enforcePwdExpiration != value)
                {
                    _enforcePwdExpiration = value;
                    OnPropertiesUpdated();
                }
            }
        }

        [GlobalizedCategory(" SQL Server Authentication")]
        [GlobalizedName("User must change password")]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(BoolConverter))]
        [PropertyOrder(60)]
        public bool UserMustChangePwd
        {
            get { return _userMustChangePwd; }
            set
            {
                if (_userMustChangePwd != value)
                {
                    _userMustChangePwd = value;
                    OnPropertiesUpdated();
                }
            }
        }

        #region Options

        [GlobalizedCategory("Options")]
        [GlobalizedName("Default database")]
        [TrlEditor("DatabaseList", TrlDisplayType.Custom)]
        [Required(typeof(TrlEditor))]
        [Editor(typeof(RequiredEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [PropertyOrder(70)]
        public ITrl DefaultDatabase
        {
            // Holds a database Trl. Scripts never use the object itself; they compare and emit
            // DefaultDatabaseName, which is its Name.
            get
            {
                return _defaultDatabaseTrl;
            }
            set
            {
                _defaultDatabaseTrl = value;
            }
        }
        [Browsable(false)]
        public ITrl DatabaseList
        {
            // Source list named in the TrlEditor attribute on DefaultDatabase. It returns null
            // while no Trl is set.
            get
            {
                if (Trl == null) return null;
                return Trl.Connection.SchemaTrl;
            }
        }
        [Browsable(false)]
        public string DefaultDatabaseName
        {
            get { return _defaultDatabaseTrl == null ? string.Empty : _defaultDatabaseTrl.Name; }
            // Builds a DatabaseTrl from the connection's schema Trl with the given name as its
            // Schema, without checking that the database exists. The value is ignored while Trl is
            // null.
            set
            {
                if (Trl != null)
                {
                    TrlParser parserDb = new TrlParser(Trl.Connection.SchemaTrl);
                    parserDb.Schema = value;
                    _defaultDatabaseTrl = new DatabaseTrl(parserDb.Trl, Trl.Connection);
                }
            }
        }
        [GlobalizedCategory("Options")]
        [GlobalizedName("Default language")]
        [Editor(typeof(TrlEditor), typeof(UITypeEditor))]
        [TrlEditor("DefaultLanguagesList", TrlDisplayType.Custom, true, false)]
        [PropertyOrder(80)]
        public ITrl DefaultLanguage
        {
            get
            {
                return _defaultLanguageTrl;
            }
            set
            {
                _defaultLanguageTrl = value;
            }
        }
        [Browsable(false)]
        public ITrl DefaultLanguagesList
        {
            // Source list named in the TrlEditor attribute on DefaultLanguage. Each read asks
            // LanguagesListTrl for the connection's languages.
            get
            {
                if (Trl == null) return null;
                return LanguagesListTrl.GetTrl(Trl.Connection);
            }
        }
        [Browsable(false)]
        public string DefaultLanguageName
        {
            // Returns an empty string when no language Trl is set. Create and alter scripts embed
            // and compare this name.
            get { return _defaultLanguageTrl == null ? string.Empty : _defaultLanguageTrl.Name; }
        }

        /// <summary>
        /// Defaults to true. The 2005+ create script always emits GRANT or DENY CONNECT SQL from
        /// this value.
        /// </summary>
        private bool _grantToConnect = true;
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [GlobalizedCategory(" State")]
        [GlobalizedName("Grant to connect")]
        [PropertyOrder(90)]
        public bool GrantToConnect
        {
            get { return _grantToConnect; }
            set
            {
                if (_grantToConnect != value)
                {
                    _grantToConnect = value;
                    OnPropertiesUpdated();
                }
            }
        }

        /// <summary>
        /// Defaults to true. The 2005+ create script adds DISABLE only when this is false.
        /// </summary>
        private bool _enabled = true;
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [GlobalizedCategory(" State")]
        [GlobalizedName("Enabled")]
        [PropertyOrder(91)]
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    OnPropertiesUpdated();
                }
            }
        }

        /// <summary>
        /// Set from the server on load. CalculateEditable lets it change only when the login was
        /// locked at load.
        /// </summary>
        private bool _isLocked;
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [GlobalizedCategory(" State")]
        [GlobalizedName("Locked")]
        [PropertyOrder(92)]
        public bool Locked
        {
            get { return _isLocked; }
            set
            {
                if (_isLocked != value)
                {
                    _isLocked = value;
                    OnPropertiesUpdated();
                }
            }
        }

        /// <summary>
        /// Shown but never editable: CalculateEditable always passes false for it.
        /// </summary>
        private bool _isExpired = false;
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        [GlobalizedCategory(" State")]
        [GlobalizedName("Expired")]
        [PropertyOrder(93)]
        public bool Expired
        {
            get { return _isExpired; }
            set { if (_isExpired != value)
                { 
                    _isExpired = value;
                    OnPropertiesUpdated();
                }
            }
        }


        #endregion

        [Browsable(false)]
        public bool AllowPasswordOptions
        {
            // Windows major above 5 gives true and below 5 gives false. At major 5 the minor check
            // is >= 0, so any non-negative minor passes: 5.0 gives true, 4.9 gives false.
            get {
                if (_winMajorVersion > 5)
                    return true;

                if (_winMajorVersion < 5)
                    return false;

                if (_winMinorVersion >= 0)
                    return true;

                return false;
            }
        }

        [Browsable(false)]
        public bool AllowUserMustChangePassword
        {
            // Same shape as AllowPasswordOptions, but at major 5 the minor must be at least 2: 5.1
            // gives false, 5.2 gives true, 6.0 gives true.
            get
            {
                if (_winMajorVersion > 5)
                    return true;

                if (_winMajorVersion < 5)
                    return false;

                if (_winMinorVersion >= 2)
                    return true;

                return false;
            }
        }

        #endregion // VISIBLE properties on form

        #region BROWSABLE properties for editing

        [Browsable(false)]
        public ITrl ListCertificates
        {
            // Each read queries the certificates in master again.
            get { return CertificateListTrl.GetCertificateListTrl(Trl.Connection, "master"); }
        }

        [Browsable(false)]
        public ITrl ListAsymmetricKeys
        {
            // Source named in the TrlEditor attribute on AsymmetricKeysBrowsable. Each read
            // queries master.
            get { return AsymmetricKeyListTrl.GetAsymmetricKeyListTrl(Trl.Connection, "master"); }
        }

        /// <summary>
        /// Every server credential with a Use flag for this login. GetAlterScript matches these
        /// entries to the snapshot's list by credential name.
        /// </summary>
        private List<MappedCredentialsProperties> _listCredentials;
        [Browsable(false)]
        public List<MappedCredentialsProperties> ListCredentials
        {
            get { return _listCredentials; }
            set { _listCredentials = value; }
        }

        [Browsable(false)]
        private string PwdForScript
        {
            // With ShowPasswordOpenly, returns an N-quoted literal with single quotes doubled, so
            // "it's" becomes N'it''s'. Otherwise returns the ConstStrings.PWD_FOR_SCRIPT text in
            // place of the password.
            get
            {
                if (ScriptOptions.ShowPasswordOpenly)
                    return String.Format("N'{0}'", Password.Replace("'", "''"));
                else
                    return ConstStrings.PWD_FOR_SCRIPT;
            }
        }
        
        [Browsable(false)]
        public List<UserMapClass> DatabasesList { get { return _databasesList; } }
        [Browsable(false)]
        public Hashtable UserHash { get { return _userHash; } }
        [Browsable(false)]
        public Hashtable RoleHash { get { return _roleHash; } }

        #endregion

        #region Scriptable section

        /// <summary>
        /// Taken at the end of the constructor for every action except Create. GetAlterScript, and
        /// GetScriptServerRolesScript when called with false, read it without a null check.
        /// </summary>
        private LoginProperties _originalLoginProperties;
        [Browsable(false)]
        public LoginProperties OriginalLoginProperties { get { return _originalLoginProperties; } }

        #endregion // Scriptable section

        #region Constructor

        /// <summary>
        /// Constructor for login properties
        /// </summary>
        /// <param name="itrl"></param>
        /// <param name="actionType">specify either: this is creation or modification of the login</param>
        public LoginProperties(ITrl itrl, EnumActionType actionType, string newPassword)
        {
            // Stays true for the whole construction, while properties are loaded through their
            // public setters. It is reset at the end.
            LoadingIndicator = true;

            // Any non-null newPassword, even an empty one, selects the fast path.
            if (newPassword != null)
            {
                _fastPasswordScriptOnly = true;
            }

            // The fast path, also taken on Azure, sets only the Trl, action, login name (from the
            // parser's Schema) and password fields. It runs no queries for settings, users, roles
            // or credentials.
            if (_fastPasswordScriptOnly || Quest.Toad.SqlServer.Common.Utils.IsAzure(itrl.Connection))
            {
                Trl = itrl;
                _actionType = actionType;

                LoginName = Trl.Parser.Schema;
                // The snapshot taken below copies this value. It is then replaced with the real
                // password, so the snapshot differs from the live one: for newPassword "x" the
                // snapshot holds "x_" and the live value is "x". On Azure without a new password
                // both stay empty.
                _password = newPassword == null ? String.Empty : newPassword + "_";
                _passwordConfirm = _password;
                _pwdTouched = true;
            }
            else
            {
                // Common variables

                _noCredetialED = new EditorData(Global.GetString(typeof(LoginProperties),
                        "(none)"));
                // A null ObjectValue is what the CredentialBrowsable setter uses to recognise
                // "(none)".
                _noCredetialED.ObjectValue = null;
                DefaultEditable = true;
                DefaultVisible = true;

                Trl = itrl;

                //-----Environments-----
                List<EnumAuthenticationType> authList = new List<EnumAuthenticationType>();
                authList.Add(EnumAuthenticationType.WinAuthType);
                authList.Add(EnumAuthenticationType.SqlServerAuthType);

                // Certificate and asymmetric key logins are offered only where the platform is
                // 2005 or later or Azure.
                if (SSPlatforms.Is2005OrLater || SSPlatforms.IsAzure)
                {
                    authList.Add(EnumAuthenticationType.MappedCertificate);
                    authList.Add(EnumAuthenticationType.MappedAsymmetricKey);
                }

                AuthenticationTypeItems = authList;

                _actionType = actionType;

                IConnection con = Trl.Connection;

                /// Get windows version:
                WindowsVersionTrl WintrlVersion = WindowsVersionTrl.GetWindowsVersionTrl(con);
                _winMajorVersion = WintrlVersion.WinMajorVersion;
                _winMinorVersion = WintrlVersion.WinMinorVersion;

                // Creation defaults: Windows authentication, empty passwords, all three password
                // options on, master as default database, and the server default language
                // (GetLanguageTrl with a null name).
                LoginName = string.Empty;
                _authenticationType = EnumAuthenticationType.WinAuthType;
                _password = String.Empty;
                _passwordConfirm = String.Empty;
                _enforcePwdPolicy = true;
                _enforcePwdExpiration = true;
                _userMustChangePwd = true;
                _listAsymmetricKeys = null;
                _listCredentials = new List<MappedCredentialsProperties>();
                DefaultDatabaseName = "master";
                DefaultLanguage = GetLanguageTrl(con, null);

                // CreateLike and DefaultAction both start from an existing login and load its
                // stored settings from the PROPERTIES location under the login's Trl.
                if (ActionType == EnumActionType.CreateLike || ActionType == EnumActionType.DefaultAction)
                {
                    LoginPropertiesTrl loginPropTrl = new LoginPropertiesTrl(Trl.Location + "/PROPERTIES", con);

                    LoginName = loginPropTrl.LoginName;
                    Enabled = loginPropTrl.Enabled;

                    // Maps the stored login type letter, case-insensitively: S to SQL Server
                    // authentication, U to Windows, C to certificate, K to asymmetric key. Any
                    // other letter keeps the Windows default.
                    if (string.Compare(loginPropTrl.LoginType, "S", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        AuthenticationType = EnumAuthenticationType.SqlServerAuthType;

                    }
                    else if (string.Compare(loginPropTrl.LoginType, "U", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        AuthenticationType = EnumAuthenticationType.WinAuthType;
                    }
                    else if (string.Compare(loginPropTrl.LoginType, "C", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        AuthenticationType = EnumAuthenticationType.MappedCertificate;
                    }
                    else if (string.Compare(loginPropTrl.LoginType, "K", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        AuthenticationType = EnumAuthenticationType.MappedAsymmetricKey;
                    }

                    // The real password is never read. Editing an existing login shows a
                    // ten-asterisk placeholder in both fields, while CreateLike keeps them empty.
                    if (actionType == EnumActionType.DefaultAction)
                    {
                        _password = "**********";
                        _passwordConfirm = "**********";
                    }

                    // A null flag from the server leaves the matching default true. The flags are
                    // read only when Windows allows password options on 2005 or later, or on
                    // Azure.
                    if ((AllowPasswordOptions && SSPlatforms.Is2005OrLater) || SSPlatforms.IsAzure)
                    {
                        if (loginPropTrl.PasswordPolicyEnforced != null)
                            EnforcePwdPolicy = (bool)loginPropTrl.PasswordPolicyEnforced;

                        if (loginPropTrl.PasswordExpirationEnabled != null)
                            EnforcePwdExpiration = (bool)loginPropTrl.PasswordExpirationEnabled;

                        if (loginPropTrl.MustChangePassword != null)
                            UserMustChangePwd = (bool)loginPropTrl.MustChangePassword;
                    }

                    if (ActionType == EnumActionType.DefaultAction || ActionType == EnumActionType.CreateLike)
                    {
                        if (SSPlatforms.Is2005OrLater || SSPlatforms.IsAzure)
                        {
                            Credential = loginPropTrl.Credential;
                            // GrantToConnect is true only when DenyWindowsLogin compares equal to
                            // false.
                            GrantToConnect = loginPropTrl.DenyWindowsLogin == false ? true : false;

                            // A null lock state or expiry state from the server is read as false.
                            if (loginPropTrl.IsLocked != null)
                                Locked = (bool)loginPropTrl.IsLocked;
                            else
                                Locked = false;

                            if (loginPropTrl.IsExpired != null)
                                Expired = (bool)loginPropTrl.IsExpired;
                            else
                                Expired = false;
                        }

                        DefaultDatabaseName = loginPropTrl.DefaultDatabase;
                        DefaultLanguage = GetLanguageTrl(con, loginPropTrl.Language);

                        // ServerRoles receives the server roles the login belongs to, as picked by
                        // LoadServerRoles.
                        LoadServerRoles(ServerRoleListTrl.GetTrl(con), LoginServerRolesTrl.GetTrl(con, LoginName));

                        // The order matters. makeDbList creates one entry per accessible database,
                        // selectMapUser then checks the entries where the login has a user, and
                        // readRoles loads roles only for checked entries.
                        makeDbList();
                        selectMapUser();
                        readRoles();
                        // For CreateLike outside the script page, checked entries keep Checked and
                        // their roles. Their lowercase name field is emptied and Touched is reset.
                        if (!ScriptOptions.ScriptForScriptPage && ActionType == EnumActionType.CreateLike)
                        {
                            foreach (UserMapClass umc in DatabasesList)
                                if (umc.Checked)
                                {
                                    umc.name = string.Empty;
                                    umc.Touched = false;
                                }
                        }

                        if (SSPlatforms.Is2005OrLater || SSPlatforms.IsAzure)
                        {
                            if (AuthenticationType == EnumAuthenticationType.MappedCertificate)
                            {
                                Certificate = loginPropTrl.Certificate;
                            }
                            else if (AuthenticationType == EnumAuthenticationType.MappedAsymmetricKey)
                            {
                                // The key Trl is built from the type Trl, with type ASYMMETRICKEY,
                                // schema master and the stored key name, so the grid and the
                                // create script have a Trl to read.
                                TrlParser tkTrlParser = new TrlParser(con.TypeTrl);
                                tkTrlParser.Type = "ASYMMETRICKEY";
                                tkTrlParser.Schema = "master";
                                tkTrlParser.DatabaseObject = loginPropTrl.AsymmetricKey;
                                AsymmetricKeyTrl tkTrl = new AsymmetricKeyTrl(tkTrlParser.Trl, con);
                                _listAsymmetricKeys = tkTrl;
                            }
                        }
                    }
                }

                // Runs for every action, including Create. _listCredentials was just reset to an
                // empty list, so LoadMappedCredentials has no earlier Use flags to carry over
                // here.
                if (SSPlatforms.Is2008OrLater || SSPlatforms.IsAzure)
                    _listCredentials = LoadMappedCredentials();

                // A new login gets the full database list. No entry is checked yet, so readRoles
                // loads nothing.
                if (ActionType == EnumActionType.Create)
                {
                    makeDbList();
                    readRoles();
                }
            }

            // Clone builds another instance with EnumActionType.Create, which reruns the Create
            // branch and its server queries before copying values across.
            if (ActionType != EnumActionType.Create)
                _originalLoginProperties = (LoginProperties)this.Clone();

            // This restores the real new password after the snapshot took the "_"-suffixed one.
            if (_fastPasswordScriptOnly)
            {
                _password = newPassword;
                _passwordConfirm = newPassword;
            }

            LoadingIndicator = false;
        }

        /// <summary>
        /// Passes a null password, so this constructor never takes the fast path.
        /// </summary>
        public LoginProperties(ITrl itrl, EnumActionType actionType)
            : this(itrl, actionType, null)
        {
        }

        #endregion // Constructor

        [Browsable(false)]
        public bool LoadingIndicator { get { return _loadingIndicator; } set { _loadingIndicator = value; } }

        #region CalculateEditable/Visible

        /// <summary>
        /// True only for SQL Server authentication on major version 9 or later when
        /// AllowPasswordOptions holds. Create and alter scripts use it to decide whether
        /// MUST_CHANGE and the CHECK_ clauses appear.
        /// </summary>
        private bool securityOptionsVisibility
        {
            get
            {
                bool is2005OrHigher = Trl.Connection.Version.Major >= 9;
                bool isSQLServerAuth = AuthenticationType == EnumAuthenticationType.SqlServerAuthType;
                if (is2005OrHigher && AllowPasswordOptions)
                    return isSQLServerAuth;
                return false;
            }
        }

        /// <summary>
        /// Properties are named as strings, so renaming one means changing it here too. The options
        /// form a chain: expiration needs policy, and must-change needs both. Example: SQL auth on
        /// 2005 with policy on and expiration off makes UserMustChangePwd read-only.
        /// </summary>
        protected override void CalculateEditable()
        {
            if (Trl == null) return;

            bool is2005OrHigher = Trl.Connection.Version.Major >= 9;
            bool isCert = AuthenticationType == EnumAuthenticationType.MappedCertificate;
            bool isAsymKey = AuthenticationType == EnumAuthenticationType.MappedAsymmetricKey;
            bool isSQLServerAuth = AuthenticationType == EnumAuthenticationType.SqlServerAuthType;

            SetEditable("AuthenticationTypeBrowsable", ActionType != EnumActionType.Alter);
            SetEditable("Password", isSQLServerAuth);
            SetEditable("PasswordConfirm", isSQLServerAuth);
            SetEditable("EnforcePwdPolicy", securityOptionsVisibility);
            SetEditable("EnforcePwdExpiration", securityOptionsVisibility && EnforcePwdPolicy);
            SetEditable("UserMustChangePwd", securityOptionsVisibility && EnforcePwdPolicy && EnforcePwdExpiration);
            // While editing an existing login with an untouched password, must-change stays
            // read-only. If must-change is also set, policy and expiration are locked below as
            // well.
            if (ActionType == EnumActionType.DefaultAction && !_pwdTouched)
                SetEditable("UserMustChangePwd", false);
            SetEditable("CertificateBrowsable", is2005OrHigher && isCert && ActionType != EnumActionType.Alter);
            SetEditable("AsymmetricKeysBrowsable", is2005OrHigher && isAsymKey && ActionType != EnumActionType.Alter);
            SetEditable("DefaultDatabase", !is2005OrHigher || (!isCert && !isAsymKey));
            SetEditable("DefaultLanguage", !is2005OrHigher || (!isCert && !isAsymKey));
            if (ActionType == EnumActionType.DefaultAction
                && UserMustChangePwd
                && !_pwdTouched)
            {
                SetEditable("EnforcePwdPolicy", false);
                SetEditable("EnforcePwdExpiration", false);
            }
            SetEditable("CredentialBrowsable", isSQLServerAuth);
            SetEditable("GrantToConnect", is2005OrHigher);
            SetEditable("Enabled", is2005OrHigher);
            // Editable only when editing a login that was locked when loaded, which lets it go
            // from true to false. GetAlterScript turns that change into an UNLOCK statement.
            SetEditable("Locked", is2005OrHigher && ActionType == EnumActionType.DefaultAction && OriginalLoginProperties.Locked);
            SetEditable("Expired", false);
        }
        
        protected override void CalculateVisible()
        {
            if (Trl == null) return;

            bool is2005OrHigher = Trl.Connection.Version.Major >= 9;
            bool isSQLServerAuth = AuthenticationType == EnumAuthenticationType.SqlServerAuthType;

            SetVisible("Password", isSQLServerAuth);
            SetVisible("PasswordConfirm", isSQLServerAuth);
            SetVisible("CertificateBrowsable", is2005OrHigher && AuthenticationType == EnumAuthenticationType.MappedCertificate);
            SetVisible("AsymmetricKeysBrowsable", is2005OrHigher && AuthenticationType == EnumAuthenticationType.MappedAsymmetricKey);
            // Shown only on major version 9. From 10 on, credentials go through ListCredentials
            // and ADD or DROP CREDENTIAL statements instead.
            SetVisible("CredentialBrowsable", is2005OrHigher && Trl.Connection.Version.Major < 10 && AuthenticationType == EnumAuthenticationType.SqlServerAuthType); // for 2008 credentials are available on login Alter
            SetVisible("EnforcePwdPolicy", (!is2005OrHigher || !AllowPasswordOptions) ? false : isSQLServerAuth);
            SetVisible("EnforcePwdExpiration", (!is2005OrHigher || !AllowPasswordOptions) ? false : isSQLServerAuth);
            SetVisible("UserMustChangePwd", (!is2005OrHigher || !AllowUserMustChangePassword) ? false : isSQLServerAuth);
            SetVisible("Enabled", is2005OrHigher);
            SetVisible("GrantToConnect", is2005OrHigher);
            SetVisible("Enabled", is2005OrHigher);
            SetVisible("Locked", is2005OrHigher);
            SetVisible("Expired", is2005OrHigher);
        }

        #endregion

        /// <summary>
        /// Looks up the language by name when one is given. A null or empty name, or a lookup that
        /// returns null, falls back to the server's default language Trl.
        /// </summary>
        public static LanguageTrl GetLanguageTrl(IConnection iconnection, string languageName)
        {
            LanguageTrl retVal = null;

            LanguagesListTrl langTrl = LanguagesListTrl.GetTrl(iconnection);
            if (!String.IsNullOrEmpty(languageName))            
                retVal = langTrl.GetLanguageTrl(languageName);

            if (retVal == null)
                retVal = LanguageTrl.GetServerDefaultLanguageTrl(iconnection);
            return retVal; 
        }

        #region Script

        /// <summary>
        /// Both hashes are cleared first, so they list only what this run touches. DefaultAction
        /// produces an alter script and every other action a create script. A USE [master] prefix
        /// and separator are added when UseStatementEnabled is on and the script does not already
        /// start with "USE ". An empty script returns an empty string with no prefix.
        /// </summary>
        public string GetScript()
        {
            UserHash.Clear();
            RoleHash.Clear();
            
            string retVal;
            if (ActionType == EnumActionType.DefaultAction)
                retVal = GetAlterScript();
            else
                retVal = GetCreateScript();
            if (!string.IsNullOrEmpty(retVal))
            {
                StringBuilder sb = new StringBuilder();
                if (ScriptOptions.UseStatementEnabled && !retVal.StartsWith("USE "))
                {
                    sb.Append("USE [master];");
                    ScriptUtils.AppendGo(sb, ScriptOptions);
                    sb.AppendLine();
                }
                sb.AppendLine(retVal);
                return sb.ToString();
            }
            return string.Empty;
        }

        private string GetCreateScript()
        {
            // Major version 9 or later uses CREATE LOGIN syntax. Older servers use system stored
            // procedures.
            if (Trl.Connection.Version.Major >= 9)
                return GetCreateScript2005And2008();
            else
                return GetCreateScript2000();
        }

        // 2000
        private string GetCreateScript2000()
        {
            // A Windows login uses sp_grantlogin, followed by separate sp_defaultdb and
            // sp_defaultlanguage calls. Other types use one sp_addlogin call with password,
            // database and language. With CheckForExistenceEnabled the calls sit in IF NOT EXISTS
            // ... BEGIN/END with no batch separator inside, because a GO would cut the IF from its
            // body.
            StringBuilder sb = new StringBuilder();
            string loginName = LoginName.Replace("'", "''");

            if (AuthenticationType == EnumAuthenticationType.WinAuthType)
            {
                if (ScriptOptions.CheckForExistenceEnabled)
                {
                    sb.Append("IF NOT EXISTS ");
                    sb.AppendLine(ScriptUtils.GetIfExistsClause(Trl));
                    sb.AppendLine("BEGIN");
                }

                sb.AppendFormat(@"EXEC dbo.sp_grantlogin @loginame = N'{0}';", loginName);
                sb.AppendLine();
                if (!ScriptOptions.CheckForExistenceEnabled)
                    ScriptUtils.AppendGoCommand(sb, ScriptOptions);

                sb.AppendFormat(@"EXEC dbo.sp_defaultdb @loginame = N'{0}', @defdb = N'{1}';", loginName, DefaultDatabaseName.Replace("'", "''"));
                sb.AppendLine();
                if (!ScriptOptions.CheckForExistenceEnabled)
                    ScriptUtils.AppendGoCommand(sb, ScriptOptions);
                
                sb.AppendFormat(@"EXEC dbo.sp_defaultlanguage @loginame = N'{0}', @language = N'{1}';", loginName, DefaultLanguageName.Replace("'", "''"));
                sb.AppendLine();

                if (ScriptOptions.CheckForExistenceEnabled)
                    sb.AppendLine("END;");

                ScriptUtils.AppendGoCommand(sb, ScriptOptions);
            }
            else
            {
                if (ScriptOptions.CheckForExistenceEnabled)
                {
                    sb.Append("IF NOT EXISTS ");
                    sb.AppendLine(ScriptUtils.GetIfExistsClause(Trl));
                    sb.AppendLine("BEGIN");
                }
                sb.AppendFormat(@"EXEC dbo.sp_addlogin @loginame = N'{0}', @passwd = {1}, @defdb = N'{2}', @deflanguage = N'{3}';" 
                    , LoginName.Replace("'", "''")
                    , PwdForScript
                    , DefaultDatabaseName.Replace("'", "''")
                    , DefaultLanguageName.Replace("'", "''")
                    );
                sb.AppendLine();

                if (ScriptOptions.CheckForExistenceEnabled)
                    sb.AppendLine("END;");

                ScriptUtils.AppendGoCommand(sb, ScriptOptions);
            }

            // Passing true adds every role in ServerRoles and drops none.
            GetScriptServerRolesScript(sb, true);

            // Only checked database mappings produce user script.
            foreach (UserMapClass dbClass in DatabasesList)
            {
                if (dbClass.Checked)
                {
                    addNewUserAndRolemember(sb, dbClass);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Appends grant login, rolemember and newuser scripts if they are necessary.
        /// </summary>
        private void addNewUserAndRolemember(StringBuilder sb, UserMapClass dbUserClass)
        {
            // On the script page, the existing user's own script is fetched from its Trl under
            // NameOriginal. A deep-cloned options object turns USE on and headers off without
            // changing the shared ScriptOptions. Any failure appends two comment lines starting
            // with ConstStrings.MINUSx2 instead of throwing.
            if (ScriptOptions.ScriptForScriptPage)
            {
                try
                {
                    string sLocation = UserTrl.GetUserTrlLocation(Trl.Connection, dbUserClass.DatabaseName, dbUserClass.NameOriginal);
                    UserObjectScriptTrl trl = new UserObjectScriptTrl(sLocation + ConstStrings.SCRIPT, Trl.Connection);

                    ScriptOptions opt = (ScriptOptions)ScriptOptions.CloneDeep();
                    opt.UseStatementEnabled = true;
                    opt.HeadersEnabled = false;
                    sb.Append(trl.GetScript(opt));
                }
                catch
                {
                    string sm = Global.GetString(typeof(LoginProperties),
                         "Failed script generation for mapped user '{0}', database '{1}'.", dbUserClass.NameOriginal, dbUserClass.DatabaseName);
                    string sr = Global.GetString(typeof(LoginProperties),
                         "The possible reason it is the database compatibility level less than 80.");
                    sb.AppendLine(ConstStrings.MINUSx2 + " " + sm);
                    sb.AppendLine(ConstStrings.MINUSx2 + " " + sr);
                }
            }
            else
            {
                appendUseDB(sb, dbUserClass.DatabaseName);

                // An entry with no original user name is scripted as a new user. Otherwise it is a
                // copy of the original user, whose Trl is looked up under NameOriginal.
                EnumActionType actionType = String.IsNullOrEmpty(dbUserClass.NameOriginal) ? EnumActionType.Create : EnumActionType.CreateLike;

                ITrl foundRec = UserTrl.GetUserTrl(Trl.Connection, dbUserClass.DatabaseName, actionType == EnumActionType.CreateLike ? dbUserClass.NameOriginal : dbUserClass.Name);
                UserProperties curDBU = new UserProperties(foundRec, actionType, this.ScriptOptions);

                // The user script is built from the found Trl, but under this entry's user name
                // and tied to this login.
                curDBU.UserName = dbUserClass.Name;
                curDBU.LoginName = this.LoginName;
                curDBU.For = EnumUseLogin.Login;

                // The user and each checked role are recorded in the hashes before the user script
                // is generated.
                AddRoleMemberToTreat(dbUserClass);

                string scriptSR = curDBU.GetScript();

                sb.Append(scriptSR);
                ScriptUtils.AppendGoCommand(sb, ScriptOptions);
                // A copied user takes its roles in its own script; a new one joins the roles ticked.
                if (actionType == EnumActionType.Create)
                    AddRolemember(sb, dbUserClass);

                // Grants are scripted from the found object, with its name set to the new user
                // name so they target the user this script creates.
                DBObjectIDStruct dbObject = DatabaseObjectsLoader.GetDatabaseObject(foundRec);
                dbObject.ObjectName = curDBU.UserName;
                ScriptUtils.GetScriptObjectGrants(sb, (ITrlObject)foundRec, dbObject, ScriptOptions);
            }

            // This records the lowercase name field. The CreateLike path may have emptied that
            // field, and AddObjectToTreat skips empty names.
            AddUserToTreat(dbUserClass.DatabaseName, dbUserClass.name);
        }

        /// <summary>
        /// Records the user and every checked role except public. Nothing is recorded when the user
        /// is dbo.
        /// </summary>
        private void AddRoleMemberToTreat(UserMapClass dbUserClass)
        {
            if (dbUserClass.RolesList != null && dbUserClass.RolesList.Count > 0)
            {
                foreach (UserMapClass umc in dbUserClass.RolesList)
                {
                    if (umc.Checked
                        && umc.Name != ConstStrings.PUBLIC_ROLE
                        && dbUserClass.Name != ConstStrings.SqlPrincipal_dbo)
                    {
                        AddUserToTreat(dbUserClass.DatabaseName, dbUserClass.Name);
                        AddRoleToTreat(dbUserClass.DatabaseName, umc.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Emits sp_addrolemember, under the SysOrDbo schema prefix, for the same roles
        /// AddRoleMemberToTreat records, with quotes doubled. It then records them in the hashes.
        /// </summary>
        private void AddRolemember(StringBuilder sb, UserMapClass dbUserClass)
        {
            if (dbUserClass.RolesList != null && dbUserClass.RolesList.Count > 0)
            {
                foreach (UserMapClass umc in dbUserClass.RolesList)
                {
                    if (umc.Checked
                        && umc.Name != ConstStrings.PUBLIC_ROLE
                        && dbUserClass.Name != ConstStrings.SqlPrincipal_dbo)
                    {
                        sb.AppendFormat(@"EXEC {0}.sp_addrolemember @rolename = N'{1}', @membername = N'{2}';"
                            , ScriptUtils.SysOrDbo(Trl)
                            , umc.Name.Replace("'", "''")
                            , dbUserClass.Name.Replace("'", "''")
                            );
                        sb.AppendLine();
                    }
                }
                AddRoleMemberToTreat(dbUserClass);
            }
        }

        private void appendServerRoleScript(StringBuilder sb, string dboOrSys, string login, string sRole, bool Checked)
        {
            // Emits sp_addsrvrolemember only when Checked is true; otherwise it appends nothing.
            if (Checked)
            {
                sb.AppendFormat(@"EXEC {0}.sp_addsrvrolemember @loginame = N'{1}', @rolename = N'{2}';"
                    , dboOrSys
                    , login
                    , sRole
                    );
                sb.AppendLine();
                ScriptUtils.AppendGoCommand(sb, ScriptOptions);
            }
        }

        private void appendUseDB(StringBuilder sb, string db)
        {
            // The database name is bracketed by ScriptUtils and followed by the batch separator
            // and a newline.
            sb.AppendFormat(@"USE {0};", ScriptUtils.EncloseInSquareBrackets(db));
            ScriptUtils.AppendGo(sb, ScriptOptions);
            sb.AppendLine();
        }

       

        // 2005, 2008
        private string GetCreateScript2005And2008()
        {
            // Builds a single CREATE LOGIN statement, so an existence check needs only an IF NOT
            // EXISTS prefix, with no BEGIN/END.
            StringBuilder sb = new StringBuilder();

            if (ScriptOptions.CheckForExistenceEnabled)
            {
                sb.Append("IF NOT EXISTS ");
                sb.AppendLine(ScriptUtils.GetIfExistsClause(Trl));
            }

            sb.AppendFormat("CREATE LOGIN {0}", ScriptUtils.EncloseInSquareBrackets(LoginName));

            switch (AuthenticationType)
            {
                // Windows logins open the WITH list at once; only the default database and
                // language clauses follow.
                case EnumAuthenticationType.WinAuthType:
                    sb.AppendFormat(" FROM WINDOWS");
                    sb.AppendLine(" WITH");
                    break;
                case EnumAuthenticationType.SqlServerAuthType:
                    sb.AppendLine(" WITH");
                    sb.AppendFormat("PASSWORD = {0}", PwdForScript);

                    // MUST_CHANGE needs all three flags plus both allow checks. Example: policy on
                    // and expiration off gives no MUST_CHANGE, CHECK_EXPIRATION = OFF and
                    // CHECK_POLICY = ON.
                    if ( EnforcePwdPolicy
                        && EnforcePwdExpiration
                        && UserMustChangePwd
                        && AllowUserMustChangePassword
                        && securityOptionsVisibility)
                    {
                        sb.Append(" MUST_CHANGE");
                    }
                    sb.AppendLine(",");

                    if (EnforcePwdPolicy
                        && securityOptionsVisibility)
                    {
                        sb.AppendFormat("CHECK_EXPIRATION = {0},", on_off(EnforcePwdExpiration));
                        sb.AppendLine();
                        sb.AppendFormat("CHECK_POLICY = {0},", on_off(EnforcePwdPolicy));
                        sb.AppendLine();
                    }
                    else if (securityOptionsVisibility)
                    {
                        sb.AppendLine("CHECK_EXPIRATION = OFF,");
                        sb.AppendLine("CHECK_POLICY = OFF,");
                    }

                    // The CREDENTIAL clause appears only below major version 10, with any ']'
                    // doubled. Version 10 and later use ADD CREDENTIAL below.
                    if (!String.IsNullOrEmpty(Credential) && Trl.Connection.Version.Major < 10)
                    {
                        sb.AppendFormat("CREDENTIAL = [{0}],", Credential.Replace("]", "]]"));
                        sb.AppendLine();
                    }

                    break;
                // Certificate and key logins end the statement here. The block below, limited to
                // SQL and Windows authentication, adds no options to them.
                case EnumAuthenticationType.MappedCertificate:
                    sb.AppendFormat(" FROM CERTIFICATE {0}", DoeUtils.EncloseInSquareBrackets(Certificate));
                    ScriptUtils.AppendGo(sb, ScriptOptions);
                    sb.AppendLine();
                    break;
                case EnumAuthenticationType.MappedAsymmetricKey:
                    sb.AppendFormat(" FROM ASYMMETRIC KEY {0}", DoeUtils.EncloseInSquareBrackets(AsymmetricKeysBrowsable.Name));
                    ScriptUtils.AppendGo(sb, ScriptOptions);
                    sb.AppendLine();
                    break;
            }


            // Every clause above ends in a comma, so DEFAULT_DATABASE and then DEFAULT_LANGUAGE
            // close the WITH list, the last one ending in a semicolon.
            if (AuthenticationType == EnumAuthenticationType.SqlServerAuthType || AuthenticationType == EnumAuthenticationType.WinAuthType)
            {
                sb.AppendFormat("DEFAULT_DATABASE = {0},", ScriptUtils.EncloseInSquareBrackets(DefaultDatabaseName));
                sb.AppendLine();
                sb.AppendFormat("DEFAULT_LANGUAGE = {0};", ScriptUtils.EncloseInSquareBrackets(DefaultLanguageName));
                ScriptUtils.AppendGo(sb, ScriptOptions);
                sb.AppendLine();
            }

            if (Trl.Connection.Version.Major >= 10)
            {
                // Each credential marked Use becomes its own ALTER LOGIN ... ADD CREDENTIAL
                // statement.
                foreach (MappedCredentialsProperties cr in _listCredentials)
                    if (cr.Use)
                    {
                        sb.AppendFormat("ALTER LOGIN {0} ADD CREDENTIAL {1}"
                        , DoeUtils.EncloseInSquareBrackets(LoginName)
                        , DoeUtils.EncloseInSquareBrackets(cr.Credential)
                        );
                        ScriptUtils.AppendGo(sb, ScriptOptions);
                        sb.AppendLine();
                    }
            }

            GetScriptServerRolesScript(sb, true);

            foreach (UserMapClass dbClass in DatabasesList)
            {
                if (dbClass.Checked)
                {
                    addNewUserAndRolemember(sb, dbClass);
                }
            }

            // Login state statements run in master. Exactly one of GRANT or DENY CONNECT SQL is
            // always emitted, and DISABLE only when Enabled is false.
            appendUseDB(sb, "master");
            if (!Enabled)
            {
                sb.AppendFormat("ALTER LOGIN [{0}] DISABLE;", LoginName.Replace("]", "]]"));
                ScriptUtils.AppendGo(sb, ScriptOptions);
                sb.AppendLine();
            }
            if (GrantToConnect)
            {
                sb.AppendFormat("GRANT CONNECT SQL TO [{0}];", LoginName.Replace("]", "]]"));
                ScriptUtils.AppendGo(sb, ScriptOptions);
                sb.AppendLine();
            }
            else
            {
                sb.AppendFormat("DENY CONNECT SQL TO [{0}];", LoginName.Replace("]", "]]"));
                ScriptUtils.AppendGo(sb, ScriptOptions);
                sb.AppendLine();
            }

            return sb.ToString();
        }

        private string on_off(bool onOff)
        {
            return onOff ? "ON" : "OFF";
        }

        private string GetAlterScript()
        {
            // Changed login options are collected in scriptStar. Each one is preceded by a newline
            // and ends with a comma. They are then wrapped in one ALTER LOGIN ... WITH, so no
            // statement is emitted when nothing changed.
            StringBuilder sb = new StringBuilder();
            StringBuilder scriptStar = new StringBuilder();

            if (Trl.Connection.Version.Major >= 9)
            {
                // Needs _pwdTouched. The last pair is false only when the login was locked and is
                // now unlocked; that case then needs a flag change to get here. The unlock is
                // scripted separately with its own PASSWORD. When the login was not locked,
                // touching the password is enough.
                if (_pwdTouched
                    && (EnforcePwdPolicy != _originalLoginProperties.EnforcePwdPolicy
                    || EnforcePwdExpiration != _originalLoginProperties.EnforcePwdExpiration
                    || UserMustChangePwd != _originalLoginProperties.UserMustChangePwd
                    || Locked || !_originalLoginProperties.Locked))
                {
                    {
                        scriptStar.AppendLine();
                        scriptStar.AppendFormat("PASSWORD = {0}", PwdForScript);
                        // MUST_CHANGE needs all three flags and securityOptionsVisibility.
                        if (EnforcePwdPolicy &&
                            EnforcePwdExpiration &&
                            UserMustChangePwd
                            && securityOptionsVisibility)
                        {
                            scriptStar.Append(" MUST_CHANGE");
                        }
                        scriptStar.Append(",");
                    }
                }

                // CHECK_ clauses appear only when policy or expiration changed and policy is on
                // before or after. Example: policy off both times with expiration switched off
                // gives no clause; switching policy off writes both checks as OFF.
                if (EnforcePwdPolicy != _originalLoginProperties.EnforcePwdPolicy
                    || EnforcePwdExpiration != _originalLoginProperties.EnforcePwdExpiration)
                {
                    if (EnforcePwdPolicy || _originalLoginProperties.EnforcePwdPolicy)
                    {
                        if (EnforcePwdPolicy)
                        {
                            scriptStar.AppendLine();
                            scriptStar.AppendFormat("CHECK_EXPIRATION = {0},", on_off(EnforcePwdExpiration));
                            scriptStar.AppendLine();
                            scriptStar.AppendFormat("CHECK_POLICY = {0},", on_off(EnforcePwdPolicy));
                        }
                        else
                        {
                            scriptStar.AppendLine();
                            scriptStar.Append("CHECK_EXPIRATION = OFF,");
                            scriptStar.AppendLine();
                            scriptStar.Append("CHECK_POLICY = OFF,");
                        }
                    }
                }

                // A credential cleared to empty becomes NO CREDENTIAL; a changed name becomes
                // CREDENTIAL = [...] with ']' doubled.
                if (Credential != _originalLoginProperties.Credential)
                {
                    scriptStar.AppendLine();
                    if (string.IsNullOrEmpty(Credential))
                        scriptStar.Append("NO CREDENTIAL,");
                    else
                        scriptStar.AppendFormat("CREDENTIAL = [{0}],", Credential.Replace("]", "]]"));
                }

                // Default database and language are compared by name against the snapshot.
                if (DefaultDatabaseName != _originalLoginProperties.DefaultDatabaseName)
                {
                    scriptStar.AppendLine();
                    scriptStar.AppendFormat("DEFAULT_DATABASE = {0},", ScriptUtils.EncloseInSquareBrackets(DefaultDatabaseName));
                }

                if (DefaultLanguageName != _originalLoginProperties.DefaultLanguageName)
                {
                    scriptStar.AppendLine();
                    scriptStar.AppendFormat("DEFAULT_LANGUAGE = {0},", ScriptUtils.EncloseInSquareBrackets(DefaultLanguageName));
                }
                
                // The collected text goes through DoeUtils.CutTailIfEqual with a comma. An empty
                // result means no option changed, so no ALTER LOGIN is written.
                string scriptStar1 = DoeUtils.CutTailIfEqual(scriptStar.ToString(), ",");
                if (!String.IsNullOrEmpty(scriptStar1))
                {
                    sb.AppendFormat("ALTER LOGIN {0} WITH ", ScriptUtils.EncloseInSquareBrackets(LoginName));
                    sb.Append(scriptStar1);
                    sb.AppendLine(";");
                    ScriptUtils.AppendGoCommand(sb, ScriptOptions);
                }
            }
            else
            {
                // Before 2005, each change is its own procedure call followed by a separator. The
                // password is sent only for SQL Server authentication after it was touched.
                string loginName = LoginName.Replace("'", "''");

                if (AuthenticationType == EnumAuthenticationType.SqlServerAuthType && _pwdTouched)
                {
                    scriptStar.AppendFormat(@"EXEC dbo.sp_password @new = {0}, @loginame = N'{1}';", PwdForScript, loginName);
                    scriptStar.AppendLine();
                    ScriptUtils.AppendGoCommand(scriptStar, ScriptOptions);
                }
                if (DefaultDatabaseName != _originalLoginProperties.DefaultDatabaseName)
                {
                    scriptStar.AppendFormat(@"EXEC dbo.sp_defaultdb @loginame = N'{0}', @defdb = N'{1}';", loginName, DefaultDatabaseName.Replace("'", "''"));
                    scriptStar.AppendLine();
                    ScriptUtils.AppendGoCommand(scriptStar, ScriptOptions);
                }
                if (DefaultLanguageName != _originalLoginProperties.DefaultLanguageName)
                {
                    scriptStar.AppendFormat(@"EXEC dbo.sp_defaultlanguage @loginame = N'{0}', @language = N'{1}';", loginName, DefaultLanguageName.Replace("'", "''"));
                    scriptStar.AppendLine();
                    ScriptUtils.AppendGoCommand(scriptStar, ScriptOptions);
                }

                sb.Append(scriptStar.ToString());
            }

            if (Trl.Connection.Version.Major >= 10)
            {
                // Credentials are matched to the snapshot by name. ADD is emitted when one became
                // used and DROP when it stopped being used. A credential present in only one of
                // the two lists produces nothing.
                foreach (MappedCredentialsProperties cr in _listCredentials)
                    foreach (MappedCredentialsProperties crOr in _originalLoginProperties.ListCredentials)
                        if (cr.Credential == crOr.Credential)
                        {
                            if (cr.Use && !crOr.Use)
                            {
                                sb.AppendFormat("ALTER LOGIN {0} ADD CREDENTIAL {1}"
                                , DoeUtils.EncloseInSquareBrackets(LoginName)
                                , DoeUtils.EncloseInSquareBrackets(cr.Credential)
                                );
                                ScriptUtils.AppendGo(sb, ScriptOptions);
                                sb.AppendLine();
                            }
                            if (!cr.Use && crOr.Use)
                            {
                                sb.AppendFormat("ALTER LOGIN {0} DROP CREDENTIAL {1}"
                                , DoeUtils.EncloseInSquareBrackets(LoginName)
                                , DoeUtils.EncloseInSquareBrackets(cr.Credential)
                                );
                                ScriptUtils.AppendGo(sb, ScriptOptions);
                                sb.AppendLine();
                            }
                        }
            }

            // Passing false makes the roles script drop removed roles and add new ones, both
            // measured against the snapshot.
            GetScriptServerRolesScript(sb, false);

            foreach (UserMapClass dbClass in DatabasesList)
            {
                // There are four cases. A database not in the snapshot, or newly checked, gets a
                // full new user. One checked in both with a different user name gets a rename. One
                // now unchecked gets a drop. Anything else gets only its role differences.
                UserMapClass dbClassOriginal = _originalLoginProperties.GetUserMapByDatabaseName(dbClass.DatabaseName);

                if (dbClassOriginal == null || (!dbClassOriginal.Checked && dbClass.Checked))
                    addNewUserAndRolemember(sb, dbClass);
                else if (dbClassOriginal.Checked && dbClass.Checked && dbClassOriginal.Name != dbClass.Name)
                {
                    appendUseDB(sb, dbClass.DatabaseName);

                    // From 2005 on, the user is renamed in place and then its role differences are
                    // scripted. Older servers revoke database access and grant it again under the
                    // new name, then add every checked role, since revoking access removes the old
                    // user and its memberships.
                    if (Trl.Connection.Version.Major >= 9)
                    {
                        sb.AppendFormat("ALTER USER {0} WITH NAME = {1};"
                            , ScriptUtils.EncloseInSquareBrackets(dbClassOriginal.Name)
                            , ScriptUtils.EncloseInSquareBrackets(dbClass.Name)
                            );
                        sb.AppendLine();
                        alterRoles(sb, dbClass, dbClassOriginal);
                    }
                    else
                    {
                        sb.AppendFormat(@"EXEC dbo.sp_revokedbaccess N'{0}';", dbClassOriginal.Name.Replace("'", "''"));
                        sb.AppendLine();
                        ScriptUtils.AppendGoCommand(sb, ScriptOptions);

                        sb.AppendFormat(@"EXEC dbo.sp_grantdbaccess @loginame = N'{0}', @name_in_db = N'{1}';",
                            LoginName.Replace("'", "''"), dbClass.Name.Replace("'", "''"));
                        sb.AppendLine();
                        ScriptUtils.AppendGoCommand(sb, ScriptOptions);

                        AddRolemember(sb, dbClass);
                        ScriptUtils.AppendGoCommand(sb, ScriptOptions);
                    }

                    // Both the old and the new user names are recorded.
                    AddUserToTreat(dbClassOriginal.DatabaseName, dbClassOriginal.Name);
                    AddUserToTreat(dbClass.DatabaseName, dbClass.Name);
                }
                else if (dbClassOriginal.Checked && !dbClass.Checked)
                {
                    appendUseDB(sb, dbClass.DatabaseName);
                    if (Trl.Connection.Version.Major >= 9)
                    {
                        sb.AppendFormat(@"DROP USER {0};", ScriptUtils.EncloseInSquareBrackets(dbClassOriginal.Name));
                    }
                    else
                    {
                        sb.AppendFormat(@"EXEC dbo.sp_revokedbaccess N'{0}';", dbClassOriginal.Name.Replace("'", "''"));
                    }
                    sb.AppendLine();
                    ScriptUtils.AppendGoCommand(sb, ScriptOptions);

                    AddUserToTreat(dbClassOriginal.DatabaseName, dbClassOriginal.Name);
                }
                else
                {
                    // scriptStar is emptied and reused as a scratch buffer. USE and the separator
                    // are written only when role differences produced text.
                    scriptStar.Length = 0;
                    alterRoles(scriptStar, dbClass, dbClassOriginal);
                    if (scriptStar.ToString().Length > 1)
                    {
                        appendUseDB(sb, dbClass.DatabaseName);
                        sb.Append(scriptStar.ToString());
                        ScriptUtils.AppendGoCommand(sb, ScriptOptions);
                    }
                }
            }

            // The state changes run in master. bMasterWasSet makes sure USE [master] is written at
            // most once.
            if (_originalLoginProperties != null && Trl.Connection.Version.Major >= 9)
            {
                bool bMasterWasSet = false;

                if (GrantToConnect != _originalLoginProperties.GrantToConnect)
                {
                    if (!bMasterWasSet)
                    {
                        this.appendUseDB(sb, "master");
                        bMasterWasSet = true;
                    }

                    string grantOrDeny = GrantToConnect ? "GRANT" : "DENY";
                    sb.AppendFormat("{0} CONNECT SQL TO [{1}];", grantOrDeny, LoginName.Replace("]", "]]"));
                    ScriptUtils.AppendGo(sb, ScriptOptions);
                    sb.AppendLine();
                }

                if (Enabled != _originalLoginProperties.Enabled)
                {
                    if (!bMasterWasSet)
                    {
                        this.appendUseDB(sb, "master");
                        bMasterWasSet = true;
                    }

                    string enableOrDisable = Enabled ? "ENABLE" : "DISABLE";
                    sb.AppendFormat("ALTER LOGIN [{0}] {1};", LoginName.Replace("]", "]]"), enableOrDisable);
                    ScriptUtils.AppendGo(sb, ScriptOptions);
                    sb.AppendLine();
                }

                // Unlocking is written with a PASSWORD clause from PwdForScript, which is the
                // placeholder text unless ShowPasswordOpenly is set.
                if (!Locked && _originalLoginProperties.Locked)
                {
                    if (!bMasterWasSet)
                    {
                        this.appendUseDB(sb, "master");
                        bMasterWasSet = true;
                    }

                    sb.AppendFormat("ALTER LOGIN [{0}] WITH PASSWORD = {1} UNLOCK;", LoginName.Replace("]", "]]"), PwdForScript);
                    ScriptUtils.AppendGo(sb, ScriptOptions);
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }

        private void GetScriptServerRolesScript(StringBuilder sb, bool bAppendRolesOnly)
        {
            // A left outer join of the snapshot's roles with the current ones emits a drop for
            // each role no longer present; roles in both give no change. Except then yields the
            // newly added roles. Example: original {a, b} and current {b, c} drop a and add c.
            // With true, every current role is added.
            if (ServerRoles != null)
            {
                //Deassigned Roles
                if (!bAppendRolesOnly && _originalLoginProperties.ServerRoles != null)
                {
                    var sqlQuery = from sRoleNameOriginal in _originalLoginProperties.ServerRoles
                                   join sRoleNameTarget in this.ServerRoles on sRoleNameOriginal equals sRoleNameTarget into leftOuterJoinGroup
                                   from item in leftOuterJoinGroup.DefaultIfEmpty()
                                   select new { NameOriginal = sRoleNameOriginal, NameTarget = (string)item };

                    foreach (var item in sqlQuery)
                    {
                        changeServerRoleScript(sb, item.NameOriginal, item.NameTarget != null, true);
                    }
                }

                IEnumerable<string> assR = ServerRoles;

                if (!bAppendRolesOnly && _originalLoginProperties.ServerRoles != null)
                    assR = assR.Except(_originalLoginProperties.ServerRoles);

                //Assigned Roles
                foreach (string s in assR)
                {
                    changeServerRoleScript(sb, s, true, false);
                }
            }
        }

        private void alterRoles(StringBuilder sb, UserMapClass dbClass, UserMapClass oldDbClass)
        {
            // Only roles in the new list are compared with their old state from ReadRoleState:
            // newly checked roles are added and unchecked ones that were checked are dropped.
            // Public and dbo are skipped, and each change is recorded in RoleHash.
            if (dbClass != null &&
                oldDbClass != null &&
                dbClass.RolesList != null &&
                oldDbClass.RolesList != null)
            {
                foreach (UserMapClass umc in dbClass.RolesList)
                {
                    if (umc.Name != ConstStrings.PUBLIC_ROLE && dbClass.Name != ConstStrings.SqlPrincipal_dbo)
                    {
                        bool newValue = umc.Checked;
                        bool oldValue = oldDbClass.ReadRoleState(umc.Name);

                        if (newValue && !oldValue)
                        {
                            sb.AppendFormat(@"EXEC {0}.sp_addrolemember @rolename = N'{1}', @membername = N'{2}';"
                                    , ScriptUtils.SysOrDbo(Trl)
                                    , umc.Name.Replace("'", "''")
                                    , dbClass.Name.Replace("'", "''")
                                    );
                            sb.AppendLine();
                            AddRoleToTreat(dbClass.DatabaseName, umc.Name);
                        }
                        else if (!newValue)
                        {
                            if (oldValue)
                            {
                                sb.AppendFormat(@"EXEC {0}.sp_droprolemember @rolename = N'{1}', @membername = N'{2}';"
                                    , ScriptUtils.SysOrDbo(Trl)
                                    , umc.Name.Replace("'", "''")
                                    , dbClass.Name.Replace("'", "''")
                                    );
                                sb.AppendLine();
                                AddRoleToTreat(dbClass.DatabaseName, umc.Name);
                            }
                        }


                    }
                }
            }
        }
        private void changeServerRoleScript(StringBuilder sb, string sRole, bool newValue, bool oldValue)
        {
            // Writes nothing when the values are equal. Otherwise it adds or drops the login's
            // server role membership, with quotes doubled and a separator after.
            if (newValue != oldValue)
            {
                string addOrDrop;
                if (newValue)
                    addOrDrop = "sp_addsrvrolemember";
                else
                    addOrDrop = "sp_dropsrvrolemember";

                sb.AppendFormat(@"EXEC {0}.{1} @loginame = N'{2}', @rolename = N'{3}';"
                     , ScriptUtils.SysOrDbo(Trl)
                     , addOrDrop
                     , this.LoginName.Replace("'", "''")
                     , sRole.Replace("'", "''")
                     );
                sb.AppendLine();
                ScriptUtils.AppendGoCommand(sb, ScriptOptions);
            }

        }


        #endregion // Scriptable Section

        #region Mapping users to databases

        public void RefreshUserMapping()
        {
            // Reconciles DatabasesList with the databases now accessible, while keeping edits on
            // existing entries. New databases are added, and checked with their roles loaded when
            // the login has a user there. Databases no longer accessible are removed. Entries
            // whose roles were loaded get them refreshed. Name comparisons are case-sensitive.
            LoginUsersMappingTrl lumt = new LoginUsersMappingTrl(Trl.Location + "/USERMAPPING", Trl.Connection);

            List<string> accessList = DatabaseListTrl.GetDatabaseListTrl(Trl.Connection).DatabasesWithAccessList;
            List<string> scanDbs = new List<string>();

            foreach (UserMapClass filteredClass in DatabasesList)
                scanDbs.Add(filteredClass.DatabaseName);

            foreach (string existingAccessDbName in accessList)
                if (!scanDbs.Contains(existingAccessDbName))
                {
                    UserMapClass umc = new UserMapClass(existingAccessDbName, this);
                    DatabasesList.Add(umc);

                    foreach (MappedUser mu in lumt.Users)
                    {
                        if (string.Compare(mu.DBName, existingAccessDbName) == 0)
                        {
                            umc.Touched = true;
                            umc.Name = mu.UserName;
                            umc.NameOriginal = mu.UserName;
                            umc.Checked = true;
                            umc.ReadRoles();
                        }
                    }
                }

            foreach (string scanDBName in scanDbs)
                if (!accessList.Contains(scanDBName))
                {
                    // Only the first entry with a matching name is removed.
                    int iIndxToRemove = -1;
                    for (int i = 0; i < DatabasesList.Count; i++)
                        if (string.Compare(DatabasesList[i].DatabaseName, scanDBName) == 0)
                        {
                            iIndxToRemove = i;
                            break;
                        }
                    if (iIndxToRemove >= 0)
                        DatabasesList.RemoveAt(iIndxToRemove);
                }

            foreach (UserMapClass umc in DatabasesList)
                if (umc.RolesList != null && umc.RolesList.Count > 0)
                {
                    umc.RefreshRoles();
                }
        }

        private void makeDbList()
        {
            // The list is cleared first. A null access list leaves it empty.
            DatabasesList.Clear();
            List<string> accessList = DatabaseListTrl.GetDatabaseListTrl(Trl.Connection).DatabasesWithAccessList;
            if (accessList != null)
                foreach (string db in accessList)
                    DatabasesList.Add(new UserMapClass(db, this));


        }

        private void selectMapUser()
        {
            LoginUsersMappingTrl lumt = new LoginUsersMappingTrl(Trl.Location + "/USERMAPPING", Trl.Connection);
            // Checks the entries where the login has a user and sets both the current and original
            // user names. Users in databases missing from the list are ignored.
            foreach (MappedUser mu in lumt.Users)
            {
                string dbName = mu.DBName;
                string userName = mu.UserName;
                UserMapClass umc = GetUserMapByDatabaseName(dbName);
                if (umc != null)
                {
                    umc.Touched = true;
                    umc.Name = userName;
                    umc.NameOriginal = userName;
                    umc.Checked = true;
                }
            }
        }

        private void readRoles()
        {
            // Roles are loaded only for checked entries.
            foreach (UserMapClass umc in DatabasesList)
                if (umc.Checked)
                {
                        umc.ReadRoles();
                    
                }
        }

        public void LoadServerRoles(ServerRoleListTrl serverRoleListTrl, LoginServerRolesTrl loginServerRolesTrl)
        {
            FastTable ft = serverRoleListTrl.FastTable;

            // An inner join keeps the order of the server role list. Login roles not in that list
            // are dropped, and a role listed twice for the login appears twice.
            var sqlQuery = from FastRow fastRow in ft.Rows
                           join string sRoleName in loginServerRolesTrl.ServerRoles on (string)fastRow[ConstStrings.SqlTrlColumnName_Name] equals sRoleName
                           select (string)fastRow[ConstStrings.SqlTrlColumnName_Name];

            ServerRoles = sqlQuery.ToArray();
        }

        private List<MappedCredentialsProperties> LoadMappedCredentials()
        {
            // Lists every server credential with Use false. It then copies Use from
            // _listCredentials by name, and for any action but Create overwrites it with the
            // login's stored mapping, which has the last word.
            List<MappedCredentialsProperties> lmcp = new List<MappedCredentialsProperties>();

            TrlParser credTrlParser = new TrlParser(Trl.Connection.TypeTrl);
            credTrlParser.Type = "CREDENTIAL";
            lmcp = new List<MappedCredentialsProperties>();

            CredentialListTrl crlt = new CredentialListTrl(credTrlParser.Trl, Trl.Connection);
            foreach (CredentialListTrl.Credential crr in crlt.Credentials)
            {
                lmcp.Add(new MappedCredentialsProperties(false, crr.Name, crr.Provider));
            }

            foreach (MappedCredentialsProperties lmcpWithNewUse in lmcp)
                foreach (MappedCredentialsProperties cr in _listCredentials)
                {
                    if (lmcpWithNewUse.Credential == cr.Credential)
                        lmcpWithNewUse.Use = cr.Use;
                }

            if (ActionType != EnumActionType.Create)
            {
                LoginCredentialsMappingTrl credMapTrl = LoginCredentialsMappingTrl.GetLoginCredentialsMappingTrl(Trl.Connection);

                foreach (MappedCredentialsProperties mcp in credMapTrl.GetCredentails(LoginName))
                    foreach (MappedCredentialsProperties cr in lmcp)
                    {
                        if (cr.Credential == mcp.Credential)
                            cr.Use = mcp.Use;
                    }
            }
            
            return lmcp;
        }

        #endregion

        public UserMapClass GetUserMapByDatabaseName(string databaseName)
        {
            // Returns the first entry with a case-sensitive name match, or null when there is
            // none.
            foreach (UserMapClass umc in DatabasesList)
                if (string.Compare(umc.DatabaseName, databaseName) == 0)
                    return umc;
            return null;
        }

        #region User and role hash table

        /// <summary>
        /// Adds user to treat hash table - hash users that will be created or dropped BEFORE properties saving.
        /// </summary>
        private void AddUserToTreat(string dbName, string userName)
        {
            AddObjectToTreat(UserHash, dbName, userName);
        }

        /// <summary>
        /// Adds user to treat hash table - hash roles that will be created or dropped BEFORE properties saving.
        /// </summary>
        private void AddRoleToTreat(string dbName, string roleName)
        {
            AddObjectToTreat(RoleHash, dbName, roleName);
        }

        /// <summary>
        /// Adds user to treat hash table - hash roles/users that will be created or dropped BEFORE properties saving.
        /// </summary>
        private void AddObjectToTreat(Hashtable hashTable, string dbName, string userName)
        {
            // An empty database or name records nothing. A key already present keeps its first
            // entry, so repeated calls are harmless.
            if (String.IsNullOrEmpty(dbName) || String.IsNullOrEmpty(userName)) return;

            string userKey = ScriptUtils.EncloseInSquareBrackets(dbName, userName);
            if (!hashTable.ContainsKey(userKey))
            {
                UserMapClass user = new UserMapClass(this);
                user.DatabaseName = dbName;
                user.Name = userName;
                user.name = userName;
                user.Touched = true;
                hashTable.Add(userKey, user);
            }
        }
        #endregion // User and role hash table

        #region ICloneable

        public override object Clone()
        {
            // The copy starts as a new Create-mode instance on the same Trl. That reruns the
            // Create branch queries, gives no snapshot of its own, and supplies a fresh database
            // list.
            LoginProperties retVal = new LoginProperties(Trl, EnumActionType.Create);

            retVal._authenticationType = this._authenticationType;

            retVal.AsymmetricKeysBrowsable = AsymmetricKeysBrowsable;
            retVal.CertificateBrowsable = CertificateBrowsable;

            retVal.Credential = Credential;
            retVal._password = _password;
            retVal._passwordConfirm = _passwordConfirm;
            retVal._enforcePwdPolicy = _enforcePwdPolicy;
            retVal._enforcePwdExpiration = _enforcePwdExpiration;
            retVal._userMustChangePwd = _userMustChangePwd;
            // The default database Trl and the asymmetric key Trl are assigned by reference, not
            // copied.
            retVal._defaultDatabaseTrl = _defaultDatabaseTrl;
            retVal.DefaultLanguage = DefaultLanguage;
            retVal.Enabled = Enabled;
            retVal.GrantToConnect = GrantToConnect;
            retVal.Locked = Locked;
            retVal.Expired = Expired;

            // ToArray gives the copy its own role array, so later edits to ServerRoles leave the
            // snapshot as it was.
            if (this.ServerRoles != null)
                retVal.ServerRoles = this.ServerRoles.ToArray();

            // Mapping state is copied only into databases present in the copy's own fresh list,
            // matched by name: Checked, user name and each role's state. Databases found only in
            // the source are not carried over.
            foreach (UserMapClass umc in retVal.DatabasesList)
            {
                UserMapClass umcOr = GetUserMapByDatabaseName(umc.DatabaseName);
                if (umcOr != null)
                {
                    umc.Checked = umcOr.Checked;
                    umc.Name = umcOr.Name;
                    if (umcOr.Checked)
                    {
                        umc.ReadRoles();
                        if (umcOr.RolesList != null && umcOr.RolesList.Count > 0)
                        {
                            foreach (UserMapClass roleMapOrigin in umcOr.RolesList)
                            {
                                umc.SetRoleState(roleMapOrigin.Name, roleMapOrigin.Checked);
                            }
                        }
                    }
                }
            }

            // Credentials are copied into new objects, so later changes to Use flags on the live
            // list leave the snapshot's values as they were.
            if (retVal.ListCredentials == null)
                retVal.ListCredentials = new List<MappedCredentialsProperties>();

            if (_listCredentials == null)
                _listCredentials = new List<MappedCredentialsProperties>();

            retVal.ListCredentials.Clear();
            foreach (MappedCredentialsProperties cr in _listCredentials)
                retVal.ListCredentials.Add(new MappedCredentialsProperties(cr.Use, cr.Credential, cr.Provider));

            return retVal;
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Getting list of occupied logins. Occupied logins - is logins wich has users in the current user database.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="database"></param>
        /// <returns>List of occupied logins</returns>
        public static List<string> GetOccupiedLoginList(IConnection connection, string database)
        {
            // Collects each login whose SID, compared as a BitConverter hex string, equals the
            // LoginSID of a user other than dbo in the given database. Logins without a SID are
            // skipped, and break adds each login at most once.
            List<string> retValue = new List<string>();
            LoginListTrl lgListTrl = LoginListTrl.GetLoginListTrl(connection);
            UserListTrl userListTrl = UserListTrl.GetUserListTrl(connection, database);
            
            List<LoginListTrl.LoginRecord> loginList = lgListTrl.LoginsList;

            foreach (LoginListTrl.LoginRecord login in loginList)
                if (login.LoginSID != null)
                {
                    foreach (FastRow r in userListTrl.FastTable.Rows)
                    {
                        if (!DoeUtils.ValueIsNull(r["LoginSID"]))
                            if (BitConverter.ToString(login.LoginSID).Equals(BitConverter.ToString(((System.Data.SqlTypes.SqlBinary)r["LoginSID"]).Value)) &&
                                (string)r["Name"] != "dbo")
                            {
                                retValue.Add(login.LoginName);
                                break;
                            }
                    }
                }

            return retValue;
        }
        #endregion
    }
}
