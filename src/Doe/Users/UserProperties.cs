/*
 * Holds the editable settings of one SQL Server database user for a property grid and turns them
 * into a CREATE or ALTER script. The constructor reads the user's current mapping, default schema,
 * default language, roles and owned schemas from Trl objects. It then snapshots them into the
 * _old* fields so that getAlterSQL can emit only what changed. Setters fire notifyAboutChanges,
 * and CalculateEditable and CalculateVisible decide which grid rows apply for the server version,
 * Azure and the chosen For mode. Roles and Schemas are shared lists of NameRecord, where Label
 * means checked and LabelOriginal means checked at load time. GetScript picks the create or alter
 * builder and then normalises its line breaks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.SqlServer.Doe.Users;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Users
{
    public sealed partial class UserProperties : BaseGlobalizedObject
    {
        /// <summary>
        /// Raised by the UserName setter after notifyAboutChanges, but only when the name actually
        /// changes; sender is this object and the event args are null.
        /// </summary>
        public EventHandler UserNameChanged;
        /// <summary>
        /// Raised the first time either Password or PasswordConfirm is edited, after the other
        /// field has been cleared, so the grid can refresh both rows.
        /// </summary>
        public EventHandler PasswordReseted;

        private ITrl _loginTrl;
        /// <summary>
        /// True while the constructor runs; loadSchemasAndRoles reads it to skip restoring checked
        /// states, because there is nothing yet to restore during the first load.
        /// </summary>
        private bool _loadingIndicator;
        private IConnection _connection;
        private ITrl _trl;

        /// <summary>
        /// Overwritten by the constructor; it decides whether GetScript builds a CREATE or an ALTER
        /// script and whether many rows are editable.
        /// </summary>
        private EnumActionType _actionType=EnumActionType.Create;

        private string _database="";
        private string _userName="";
        private string _loginName=string.Empty;
        private EnumUseLogin _for;
        
        //Certificate
        private ITrl _certificateTrl;
        //AsymmetricKeys
        private ITrl _assymmetricKeyTrl;
        //Password
        private string _password=string.Empty;
        private string _passwordConfirmation=string.Empty;
        /// <summary>
        /// Set by the first edit of Password or PasswordConfirm and never cleared in this class;
        /// getAlterSQL emits a PASSWORD option only when it is true, so the placeholder loaded by
        /// the constructor is never scripted.
        /// </summary>
        private bool _pwdTouched;

        /// <summary>
        /// Starts as a "not specified" virtual trl and is replaced only when a real default
        /// language is found or chosen; DefaultLanguage reads its Name.
        /// </summary>
        private ITrl _languageTrlDefaultLanguage;

        private ITrl _schemaTrlDefaultSchema;
        /// <summary>
        /// Only read by CalculateVisible, where true hides the default schema row on version 9 and
        /// later.
        /// </summary>
        private bool _defSchemaIsDeny;

        /// <summary>
        /// Schema candidates for ownership in the current database, rebuilt by loadSchemasAndRoles;
        /// Label marks a schema the user should own.
        /// </summary>
        private List<NameRecord> _ownedSchemasList=new List<NameRecord>();
        /// <summary>
        /// Database roles of the current database, rebuilt by loadSchemasAndRoles; Label marks
        /// membership and LabelOriginal marks membership at load time.
        /// </summary>
        private List<NameRecord> _rolesList=new List<NameRecord>();

        /// <summary>
        /// The _old* fields are a snapshot taken at the end of the constructor; getAlterSQL
        /// compares current values against them and addresses the user by the old name.
        /// </summary>
        private string _oldUserName="";
        private string _oldDatabase="";
        private string _oldLoginName="";
        private string _oldDefaultSchema="";
        private string _oldDefaultLanguage="";
        /// <summary>
        /// Cleared at the start of every GetScript call and filled with each schema whose ownership
        /// the generated script transfers to this user.
        /// </summary>
        private List<string> _touchedSchemas = new List<string>();

        /// <summary>
        /// Uses a fresh ScriptOptions, so existence checks, GO separators and password scripting
        /// follow that object's defaults.
        /// </summary>
        public UserProperties(ITrl itrl, EnumActionType actionType)
            : this(itrl,actionType,new ScriptOptions())
        {

        }
        
        /// <summary>
        /// Initialisation order matters: LoadingIndicator goes on first so Database setter calls
        /// during loading do not restore stale checks, and the _old* snapshot is taken last so it
        /// reflects the loaded state.
        /// </summary>
        public UserProperties(ITrl itrl, EnumActionType actionType, ScriptOptions scriptOptions)
        {
            _loadingIndicator=true;

            ScriptOptions=scriptOptions;

            DefaultEditable=true;
            DefaultVisible=true;
            
            this._trl = itrl;
            this._connection = this._trl.Connection;
            

            this._actionType = actionType;
            // Goes through the LoginName setter, which also clears _loginTrl because the name is
            // empty.
            LoginName=string.Empty;

            // When opened from a login, the parser's schema part holds the login name, which
            // becomes both the user name and the mapped login. The database comes from the
            // connection's DefaultSchema value.
            if (this._trl is Trl.Logins.LoginTrl)
            {
                this.Database = this._connection.DefaultSchema;
                // Assigned to the field directly, so UserNameChanged is not raised during
                // construction.
                this._userName=this._trl.Parser.Schema;
                LoginName=this._trl.Parser.Schema;
                For=EnumUseLogin.Login;     
            }
            else
            {
                // For a user trl, the parser's schema part is taken as the database; setting
                // Database loads its roles and schemas.
                this.Database = this._trl.Parser.Schema;
            }
            
            // VirtualNotSpecified builds a new object on each call, so later code compares these
            // placeholders by Name, not by reference.
            _schemaTrlDefaultSchema = this.VirtualNotSpecified;
            _languageTrlDefaultLanguage = this.VirtualNotSpecified;
            
            // Alter and CreateLike both start from an existing user; the cast requires _trl to be
            // a UserTrl and throws InvalidCastException otherwise.
            if (this._actionType == EnumActionType.Alter || this._actionType == EnumActionType.CreateLike)
            {
                UserTrl trl = (UserTrl) this._trl;

                UserName = trl.UserName;
                Database = trl.DbName;

                UserPropertiesTrl up;
                // User properties are fetched from the "/PROPERTIES" child of the user's location
                // on the same connection.
                up = new UserPropertiesTrl(_trl.Location + "/PROPERTIES", _trl.Connection);

                // Version 9 and later expose a principal type code and an authentication type;
                // older servers give only a login name.
                if (_trl.Connection.Version.Major >= 9)
                {
                    // For type "S", AuthType decides the mode: 0 gives WithoutLogin, 1 gives Login
                    // with its name, 2 gives WithPassword, and any other value gives
                    // FromWinPrincipal.
                    if (up.UserType == "S")
                    {
                        switch (up.AuthType)
                        {
                            case 0:
                                For = EnumUseLogin.WithoutLogin;
                                break;
                            case 1:
                                LoginName = up.Login;
                                For = EnumUseLogin.Login;
                                break;
                            case 2:
                                For = EnumUseLogin.WithPassword;
                                // A UI placeholder is written straight to the fields, bypassing
                                // the Password setter, so _pwdTouched stays false and no PASSWORD
                                // option is scripted unless the user edits it.
                                _password = ConstStrings.PWD_FOR_UI;
                                _passwordConfirmation = _password;
                                break;

                            default:
                                For= EnumUseLogin.FromWinPrincipal;
                                break;
                        }
                    }
                    else if (up.UserType == "C")
                    {
                        For = EnumUseLogin.Certificate;
                        // The certificate is matched by a case-sensitive name compare in the
                        // user's database; if none matches, CertificateTrl stays null and the grid
                        // shows no selection.
                        Quest.Toad.SqlServer.Trl.Certificates.CertificateListTrl csetList = Quest.Toad.SqlServer.Trl.Certificates.CertificateListTrl.GetCertificateListTrl(_trl.Connection, this.Database);
                        foreach (ITrl trll in csetList.GetTrls())
                        {
                            if (String.Compare(trll.Name, up.Certificate) == 0)
                            {
                                CertificateTrl = trll;
                                break;
                            }
                        }
                    }
                    else if (up.UserType == "K")
                    {
                        For = EnumUseLogin.AsymmetricKey;
                        // Same lookup as for certificates, run against the asymmetric keys of the
                        // user's database.
                        Quest.Toad.SqlServer.Trl.AsymmetricKeys.AsymmetricKeyListTrl akeyList = Quest.Toad.SqlServer.Trl.AsymmetricKeys.AsymmetricKeyListTrl.GetAsymmetricKeyListTrl(_trl.Connection, this.Database);
                        foreach (ITrl trll in akeyList.GetTrls())
                        {
                            if (String.Compare(trll.Name, up.AsymmetricKey) == 0)
                            {
                                AsymmetricKeyTrl = trll;
                                break;
                            }
                        }
                    }
                    else if (up.UserType == "U")
                    {
                        // Types "U" and "G" are handled the same way: both become FromWinPrincipal
                        // with the login name taken from the properties.
                        LoginName = up.Login;
                        For= EnumUseLogin.FromWinPrincipal;
                    }
                    else if (up.UserType == "G")
                    {
                        LoginName = up.Login;
                        For= EnumUseLogin.FromWinPrincipal;
                    }

                    // An empty default schema leaves the "not specified" placeholder in place, so
                    // DefaultSchema then reads as its Name.
                    if (!String.IsNullOrEmpty(up.DefaultSchema))
                    {
                        DefaultSchemaTrl = Quest.Toad.SqlServer.Trl.Schemas.SchemaTrl.GetSchemaTrl(this.Connection, Database,up.DefaultSchema);
                    }
                }
                else
                    LoginName = up.Login;


                // Rebuilds both lists for the final database without restoring checks; the
                // Database setter above reloads only when the value actually changed.
                loadSchemasAndRoles(false);

                UserRolesTrl roletrl = new UserRolesTrl(_trl.Location + "/ROLES", _trl.Connection);
                NameRecord found;
                
                // Marks each current role membership as both checked and originally checked, so
                // getAlterSQL can diff the two flags. Names are matched case-insensitively, and a
                // name with no matching record is skipped.
                foreach (string roleName in roletrl.RoleNames)
                {
                    found = findRecordByName(Roles, roleName, true);

                    if (found != null)
                    {
                        found.Label = true;
                        found.LabelOriginal = true;
                    }
                }

                if (_connection.Version.Major >= 9)
                {
                    // Owned schemas are read only on version 9 and later, matching the version
                    // check in getAlterSQL that scripts schema ownership.
                    UserSchemasOwnedTrl schemasTrl = new UserSchemasOwnedTrl(_trl.Location + "/USERSCHEMASOWNED", _trl.Connection);
                    foreach (string sho in schemasTrl.UserSchemasOwned)
                    {
                        found = findRecordByName(Schemas, sho, true);

                        if (found != null)
                        {
                            found.Label = true;
                            found.LabelOriginal = true;
                            // In Alter mode an owned schema is marked permanent, because the alter
                            // script only transfers ownership to the user and never takes it away.
                            found.IsPermanent = this.ActionType == EnumActionType.Alter;
                        }
                    }
                }

                Quest.Toad.SqlServer.Trl.Logins.LanguagesListTrl ltrl;
                ITrl languageTrl;
                // The language lookup runs for any server version; if the id is not found, the
                // "not specified" placeholder is kept.
                if (up.DefaultLanguageId != null)
                {
                    ltrl = Quest.Toad.SqlServer.Trl.Logins.LanguagesListTrl.GetTrl(Trl.Connection);
                    languageTrl = ltrl.GetLanguageTrl(up.DefaultLanguageId.Value, true);
                    if (languageTrl != null)
                        _languageTrlDefaultLanguage = languageTrl;
                }

            }

            // Snapshot of the loaded state. For example, an altered user with no default schema
            // stores the placeholder's Name here, and getAlterSQL skips an unchanged or
            // placeholder schema.
            _oldUserName=UserName;
            _oldLoginName=LoginName;
            _oldDatabase=Database;
            _oldDefaultSchema=DefaultSchema;
            _oldDefaultLanguage=DefaultLanguage;
            
            // Ends the loading phase; later Database changes restore checked roles and schemas by
            // name.
            LoadingIndicator=false;
           
        }

        [Browsable(false)]
        public ITrl Trl
        {
            get
            {
                return this._trl;
            }
        }

        [Browsable(false)]
        public bool IsAzure
        {
            get
            {
                // False when no trl is set; otherwise the connection decides.
                return this._trl != null && Quest.Toad.SqlServer.Common.Utils.IsAzure(this._trl.Connection);
            }
        }

        [Browsable(false)]
        public ITrl VirtualNotSpecified
        {
            get
            {
                // Returns a new placeholder each time, named with ConstStrings.NotSpecified, so
                // callers must compare by Name.
                return new Trl.VirtualChildTrl(this.Connection, ConstStrings.NotSpecified);
            }
        }
        
        [Browsable(false)]
        public EnumActionType ActionType
        {
            get
            {
                return this._actionType;
            }
        }

        [Browsable(false)]
        public IConnection Connection
        {
            get
            {
                return this._connection;
            }
        }

        [Browsable(false)]
        public string Database
        {
            get
            {
                return this._database;
            }
            set
            {
                // A database change rebuilds Roles and Schemas from the new database, keeping
                // checks by name where the same role or schema exists there, then notifies the
                // grid.
                if (this._database != value)
                {
                    this._database = value;
                    loadSchemasAndRoles(true);
                    notifyAboutChanges();
                }
            }
        }
        
        [Browsable(false)]
        public string UserName
        {
            get
            {
                return this._userName;
            }
            set
            {
                // Only a real change notifies and raises UserNameChanged; setting the same name
                // again does nothing.
                if (this._userName != value)
                {
                    this._userName = value;
                    notifyAboutChanges();
                    if (UserNameChanged!=null)
                        UserNameChanged(this,null);
                }
            }
        }

        [Browsable(false)]
        public List<string> TouchedSchemas
        {
            get
            {
                // Returns the live list, which GetScript clears and refills on each call.
                return _touchedSchemas;
            }
        }

        [Browsable(false)]
        public List<NameRecord> Roles
        {
            get
            {
                return this._rolesList;
            }
        }

        [Browsable(false)]
        public List<NameRecord> Schemas
        {
            get
            {
                return this._ownedSchemasList;
            }
        }

        #region Switchers

        [Browsable(false)]
        public string OldUser
        {
            get
            {
                return this._oldUserName;
            }
            set
            {
                this._oldUserName=value;
            }
        }

        
        [Browsable(false)]
        public string OldDatabase
        {
            get
            {
                return this._oldDatabase;
            }
            set
            {
                this._oldDatabase=value;
            }
        }

        [Browsable(false)]
        public string OldLogin
        {
            get
            {
                return this._oldLoginName;
            }
            set
            {
                this._oldLoginName=value;
            }
        }



        [Browsable(false)]
        public bool LoadingIndicator
        {
            get
            {
                return _loadingIndicator;
            }
            set
            {
                _loadingIndicator = value;
            }
        }
        
        [Browsable(false)]
        public bool IsMapped
        {
            get
            {
                // Every mode except WithoutLogin counts as mapped; CalculateEditable uses this to
                // lock the login, For and certificate or key rows.
                return !(this.For == EnumUseLogin.WithoutLogin);
            }
        }

        [Browsable(false)]
        public EnumUseLogin For
        {
            get
            {
                return this._for;
            }
            set
            {
                // Changing the mode notifies the grid so that editable and visible rows are
                // recalculated.
                if (value != this._for)
                {
                    this._for = value;
                    notifyAboutChanges();
                }
            }
        }

        [PropertyOrder(30)]
        [GlobalizedName("Login")]
        [GlobalizedCategory("General")]
        [Editor(typeof(RequiredEditor), typeof(UITypeEditor))] // Obligatory editor.
        [TrlEditor("ExistingLoginList",TrlDisplayType.ChildrenName,false,"LoginStopList")] // Dropdown list.
        [Required(typeof(TrlEditor))]
        public ITrl LoginBrowsable
        {
            get
            {
                return this._loginTrl;
            }
            set
            {
                _loginTrl = value;
                // Writes _loginName directly, bypassing the LoginName setter's handling of the
                // "not specified" text; a null trl gives an empty name.
                _loginName = (_loginTrl == null) ? string.Empty : _loginTrl.Name;
                this.notifyAboutChanges();
            }
        }

        [Browsable(false)]
        public ITrl ExistingLoginList
        {
            get
            {
                // The login dropdown source named by the TrlEditor attribute on LoginBrowsable.
                return Quest.Toad.SqlServer.Trl.Logins.LoginListTrl.GetLoginListTrl(this._trl.Connection);
            }
        }
        [Browsable(false)]
        public List<string> ExistingLoginListStr
        {
            get
            {
                // Names of all logins on the server, in the order the login list returns them.
                List<string> accList = new List<string>();
                foreach (ITrl trl in Quest.Toad.SqlServer.Trl.Logins.LoginListTrl.GetLoginListTrl(this._trl.Connection).GetTrls())
                {
                    accList.Add(trl.Name);
                }
                return accList;
            }
        }

        [Browsable(false)]
        public List<string> LoginStopList
        {
            get
            {
                // Logins already used in the current database, named as the stop list of the
                // LoginBrowsable editor so the dropdown can leave them out.
                return Quest.Toad.SqlServer.Doe.Logins.LoginProperties.GetOccupiedLoginList(this._trl.Connection, this._database);
            }
        }
        
        [Browsable(false)]
        public string LoginName
        {
            get
            {
                return this._loginName;
            }
            set
            {
                // The value must not be null, since ToLower is called on it. The "not specified"
                // text in any letter case is stored as an empty login, which also clears
                // _loginTrl.
                if (value.ToLower() == ConstStrings.NotSpecified.ToLower())
                    _loginName = string.Empty;
                else
                {
                    _loginName = value;
                }
                if (String.IsNullOrEmpty(_loginName))
                {
                    _loginTrl = null;
                }
                else
                    _loginTrl = Quest.Toad.SqlServer.Trl.Logins.LoginTrl.GetTrl(Trl.Connection, value);
            }
        }

        [PropertyOrder(40)]
        [GlobalizedName("Certificate")]
        [GlobalizedCategory("General")]
        [Editor(typeof(RequiredEditor), typeof(UITypeEditor))] // Obligatory editor.
        [TrlEditor("CertificatesList",TrlDisplayType.ChildrenName)] // Dropdown list.
        [Required(typeof(TrlEditor))]
        public ITrl CertificateTrl
        {
            get
            {
                return this._certificateTrl;
            }
            set
            {
                // Plain assignment with no notification; getCreateSQL reads this trl's Name for
                // the FOR CERTIFICATE clause.
                this._certificateTrl = value;
            }
        }
        [Browsable(false)]
        public ITrl CertificatesList
        {
            get
            {
                return Quest.Toad.SqlServer.Trl.Certificates.CertificateListTrl.GetCertificateListTrl(this._trl.Connection, this.Database);
            }
        }
        
        
        [PropertyOrder(50)]
        [GlobalizedName("Asymmetric key")]
        [GlobalizedCategory("General")]
        [Editor(typeof(RequiredEditor), typeof(UITypeEditor))] // Obligatory editor.
        [TrlEditor("AsymmetricKeysList",TrlDisplayType.ChildrenName)] // Dropdown list.
        [Required(typeof(TrlEditor))]
        public ITrl AsymmetricKeyTrl
        {
            get
            {
                return this._assymmetricKeyTrl;
            }
            set
            {
                // Plain assignment with no notification; getCreateSQL reads this trl's Name for
                // the FOR ASYMMETRIC KEY clause.
                this._assymmetricKeyTrl = value;
            }
        }
        [Browsable(false)]
        public ITrl AsymmetricKeysList
        {
            get
            {
                return Quest.Toad.SqlServer.Trl.AsymmetricKeys.AsymmetricKeyListTrl.GetAsymmetricKeyListTrl(this._trl.Connection, this.Database);
            }
        }
        
        #endregion

        [PropertyOrder(66)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Password")]
        [PasswordPropertyText(true)]
        public string Password
        {
            get
            {
                return this._password;
            }
            set
            {
                // The first edit clears the confirmation and raises PasswordReseted. For example,
                // editing the loaded placeholder to "abc" leaves Password "abc" and
                // PasswordConfirm empty, so both must be retyped. Later edits only store the
                // value.
                if (value != this._password)
                {
                    if (!this._pwdTouched)
                    {
                        this._pwdTouched = true;
                        this._passwordConfirmation = string.Empty;
                        this._password = value;

                        if (PasswordReseted != null)
                            PasswordReseted(this, null);
                    }
                    else
                    {
                        this._password = value;
                    }
                }
            }
        }

        [PropertyOrder(67)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Confirm password")]
        [PasswordPropertyText(true)]
        public string PasswordConfirm
        {
            get
            {
                return this._passwordConfirmation;
            }
            set
            {
                // Mirrors the Password setter: the first edit here clears Password instead, so a
                // placeholder never pairs with a typed confirmation.
                if (value != this._passwordConfirmation)
                {
                    if (!this._pwdTouched)
                    {
                        this._pwdTouched = true;
                        this._password = string.Empty;
                        this._passwordConfirmation = value;

                        if (PasswordReseted != null)
                            PasswordReseted(this, null);
                    }
                    else
                    {
                        this._passwordConfirmation = value;
                    }
                }
            }
        }

        [Browsable(false)]
        public TrlCollection DefaultSchemasList
        {
            get
            {
                TrlCollection trls = new TrlCollection();

                // The "not specified" entry is offered when creating, or when altering a user that
                // has no default schema yet; an altered user with a real schema can only switch to
                // another schema.
                if (this._actionType == EnumActionType.Create || this._actionType == EnumActionType.CreateLike || (this._actionType==EnumActionType.Alter && this.DefaultSchema==this.VirtualNotSpecified.Name))
                {
                    trls.Add(new Quest.Toad.SqlServer.Trl.VirtualListTrl (this.Connection, ConstStrings.NotSpecified));
                }

                trls.Add(Quest.Toad.SqlServer.Trl.Schemas.SchemaListTrl.GetSchemaListTrl(this.Trl.Connection, this.Database));

                return trls;
            }
        }

        [Browsable(false)]
        public TrlCollection DefaultLanguagesList
        {
            get
            {
                TrlCollection trls = new TrlCollection();

                if (this._actionType == EnumActionType.Create || this._actionType == EnumActionType.CreateLike || (this._actionType == EnumActionType.Alter && this.DefaultLanguage == this.VirtualNotSpecified.Name))
                {
                    trls.Add(new Quest.Toad.SqlServer.Trl.VirtualListTrl(this.Connection, ConstStrings.NotSpecified));
                }

                // Languages are listed only when the connection type is "SqlServer"; otherwise
                // only the optional placeholder entry is offered.
                if (Connection.Type == "SqlServer")
                {
                    trls.Add(Quest.Toad.SqlServer.Trl.Logins.LanguagesListTrl.GetTrl(this.Trl.Connection));
                }

                return trls;
            }
        }

        [PropertyOrder(101)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Default schema")]
        public ITrl DefaultSchemaTrl
        {
            get
            {
                return this._schemaTrlDefaultSchema;
            }
            set
            {
                this._schemaTrlDefaultSchema = value;
            }
        }
        [Browsable(false)]
        public string DefaultSchema
        {
            get
            {
                // Empty when the trl is null; otherwise the name, which may be the placeholder's
                // "not specified" name.
                return this._schemaTrlDefaultSchema == null ? string.Empty : this._schemaTrlDefaultSchema.Name;
            }
        }

        [PropertyOrder(111)]
        [GlobalizedCategory("General")]
        [GlobalizedName("Default language")]
        public ITrl DefaultLanguageTrl
        {
            get
            {
                return this._languageTrlDefaultLanguage;
            }
            set
            {
                // The value must be a LanguageTrl or null, or the cast throws; the constructor
                // sets the placeholder through the field instead.
                this._languageTrlDefaultLanguage = (Trl.Logins.LanguageTrl)value;
            }
        }
        [Browsable(false)]
        public string DefaultLanguage
        {
            get
            {
                return this._languageTrlDefaultLanguage == null ? string.Empty : this._languageTrlDefaultLanguage.Name;
            }
        }
        #region Calculation

        /// <summary>
        /// Enables grid rows by key. editLogin is true only for a new user that is mapped, and
        /// either on a server before version 9 or in Login mode; for example, version 10 in Create
        /// mode with Certificate gives false.
        /// </summary>
        protected override void CalculateEditable()
        {
            bool isAzure = Quest.Toad.SqlServer.Common.Utils.IsAzure(this._trl.Connection);
            bool is9 = this._trl != null && this._trl.Connection.Version.Major >= 9;
            bool is11 = this._trl != null && this._trl.Connection.Version.Major >= 11;

            bool isNewUser = this.ActionType != EnumActionType.Alter;

            // On version 9 and later the login is editable only in Login mode; before version 9
            // any mapped new user can pick a login.
            bool editLogin = (!is9 || this.For == EnumUseLogin.Login) && IsMapped && isNewUser;
            
            // On Azure only WithoutLogin, the login and the default schema can ever be edited.
            if (isAzure)
            {
                SetEditable("WithoutLogin", isNewUser);
                SetEditable("MappedUser", false);
                SetEditable("For", false);
                SetEditable("LoginBrowsable", editLogin);
                SetEditable("CertificateTrl", false);
                SetEditable("AsymmetricKeyTrl", false);
                SetEditable("DefaultSchemaBrowsable", true);
                SetEditable("DefaultLanguage", false);
            }
            else
            {
                // On version 8, the guest user's login is locked even when creating.
                if (this.Trl.Connection.Version.Major == 8 && String.Compare(this.UserName, "guest", true) == 0)
                    editLogin = false;

                SetEditable("WithoutLogin", false);
                SetEditable("MappedUser", is9 && isNewUser);
                SetEditable("For", is9 && IsMapped && isNewUser);
                SetEditable("LoginBrowsable", editLogin);
                SetEditable("CertificateTrl", is9 && this.For == EnumUseLogin.Certificate && IsMapped && isNewUser);
                SetEditable("AsymmetricKeyTrl", is9 && this.For == EnumUseLogin.AsymmetricKey && IsMapped && isNewUser);
                SetEditable("DefaultSchemaBrowsable", is9 && this.For != EnumUseLogin.AsymmetricKey && this.For != EnumUseLogin.Certificate);
                SetEditable("DefaultLanguage", is11 && this.For != EnumUseLogin.AsymmetricKey && this.For != EnumUseLogin.Certificate);
            }
        }
        /// <summary>
        /// Shows grid rows for the current server and mode. Password, confirmation and default
        /// language appear only on version 11 and later with WithPassword.
        /// </summary>
        protected override void CalculateVisible()
        {
            bool is9 = this._trl != null && this._trl.Connection.Version.Major >= 9;
            bool is11 = this._trl != null && this._trl.Connection.Version.Major >= 11;
            bool isAzure = Quest.Toad.SqlServer.Common.Utils.IsAzure(this._trl.Connection);

            if (isAzure)
            {
                SetVisible("LoginBrowsable", true);
                SetVisible("CertificateTrl", false);
                SetVisible("AsymmetricKeyTrl", false);
                SetVisible("Password", false);
                SetVisible("PasswordConfirm", false);
                SetVisible("DefaultSchemaTrl", this.For != EnumUseLogin.Certificate && this.For != EnumUseLogin.AsymmetricKey );
                SetVisible("DefaultLanguageTrl", false);
            }
            else
            {
                // Before version 9 the login row is always shown, since there is no For choice;
                // later it shows only for Login and SameNameLogin.
                SetVisible("LoginBrowsable", !is9 || this.For == EnumUseLogin.Login || this.For == EnumUseLogin.SameNameLogin);
                SetVisible("CertificateTrl", is9 && For == EnumUseLogin.Certificate);
                SetVisible("AsymmetricKeyTrl", is9 && For == EnumUseLogin.AsymmetricKey);
                // Certificate and asymmetric key users have no default schema row, and
                // _defSchemaIsDeny can hide it for other modes as well.
                SetVisible("DefaultSchemaTrl", is9 && !this._defSchemaIsDeny && this.For != EnumUseLogin.Certificate && this.For != EnumUseLogin.AsymmetricKey);
                SetVisible("DefaultLanguageTrl", is11 && For == EnumUseLogin.WithPassword);
                SetVisible("Password", is11 && this.For == EnumUseLogin.WithPassword);
                SetVisible("PasswordConfirm", is11 && this.For == EnumUseLogin.WithPassword);
            }
        }

        #endregion



        #region Utility functions

        /// <summary>
        /// Linear scan that returns the first record whose Text matches, or null when none does;
        /// ignoreCase selects a case-insensitive compare.
        /// </summary>
        internal static NameRecord findRecordByName(List<NameRecord> list, string strKey, bool ignoreCase)
        {
            foreach (NameRecord rec in list)
            {
                if (String.Compare(rec.Text, strKey, ignoreCase) == 0)
                {
                    return rec;
                }
            }
            return null;
        }
        /// <summary>
        /// To place the input string in the square brackets without any trimmings
        /// </summary>
        /// <param name="str"></param>
        private string br(string str)
        {
            return Toad.SqlServer.Doe.Utils.DoeUtils.EncloseInSquareBrackets(str);
        }
        /// <summary>
        /// To place the input string in the quote marks, represent if it is null and change all qoute chars to double quote chars
        /// </summary>
        /// <param name="str"></param>
        private string N(string str)
        {
            return Toad.SqlServer.Doe.Utils.DoeUtils.EncloseInScriptString(str);
        }
        /// <summary>
        /// Raises the base class update event with null args; the setters and InvalidateCache route
        /// all notifications through here.
        /// </summary>
        private void notifyAboutChanges()
        {
            OnPropertiesUpdated(this, null);
        }
        
        #region DB retrievers

        /// <summary>
        /// Rebuilds Roles and Schemas for the current Database. With withRestore, each Label is
        /// saved by Text first and reapplied to records with the same Text. For example,
        /// db_datareader checked before a database switch stays checked if the new database has it.
        /// LabelOriginal is not carried over.
        /// </summary>
        void loadSchemasAndRoles(bool withRestore)
        {
            // During construction there are no user choices yet, so restoring is turned off
            // whatever the caller asked.
            if (LoadingIndicator)
                withRestore = false;

            Hashtable htRoles=null;
            Hashtable htSchemas=null;
            
            if (withRestore)
            {
                if (Roles != null)
                {
                    htRoles = new Hashtable();
                    foreach (NameRecord rec in Roles)
                    {
                        // Only the first record with a given Text is kept; the Hashtable keys
                        // compare case-sensitively.
                        if (!htRoles.ContainsKey(rec.Text))
                            htRoles.Add(rec.Text, rec.Label);
                    }
                }
                if (Schemas != null)
                {
                    htSchemas = new Hashtable();
                    foreach (NameRecord rec in Schemas)
                    {
                        if (!htSchemas.ContainsKey(rec.Text))
                            htSchemas.Add(rec.Text, rec.Label);
                    }
                }
            }
            
            Roles.Clear();

            TrlCollection rList = Quest.Toad.SqlServer.Trl.Roles.RoleListTrl.GetDBRoleList(Connection,Database);
            if (rList != null)
            {
                foreach (Trl.Roles.RoleTrl rtrl in rList)
                {
                    NameRecord nr=new NameRecord(false, false, rtrl.Parser.DatabaseObject);
                    // The public role is always checked and marked permanent; both script builders
                    // skip it when adding or dropping members.
                    if (String.Compare(nr.Text,ConstStrings.SqlPrincipal_public,true)==0)
                    {
                        nr.IsPermanent=true;
                        nr.Label=true;
                    }
                    Roles.Add(nr);
                }
            }

            Schemas.Clear();
            
            Trl.Schemas.SchemaListTrl schemaList = Quest.Toad.SqlServer.Trl.Schemas.SchemaListTrl.GetSchemaListTrl(this.Connection, Database);
            
            if (schemaList != null)
            {
                string nameSchema;
                foreach (ITrl schemaTrl in schemaList.GetTrls())
                {
                    nameSchema = schemaTrl.Parser.DatabaseObject;
                    // dbo, guest, sys and INFORMATION_SCHEMA are left out, so they can never be
                    // checked for an ownership transfer.
                    if (String.Compare(nameSchema, ConstStrings.SqlPrincipal_dbo, true) != 0
                        && String.Compare(nameSchema, ConstStrings.SqlPrincipal_guest, true) != 0
                        && String.Compare(nameSchema, ConstStrings.SqlPrincipal_sys, true) != 0
                        && String.Compare(nameSchema, ConstStrings.SqlPrincipal_INFORMATION_SCHEMA, true) != 0)
                        Schemas.Add(new NameRecord(false, false, nameSchema));
                }
            }

            // Names absent from the new database lose their check; names only in the new database
            // start unchecked.
            if (withRestore)
            {
                if (Roles != null && htRoles != null)
                {
                    foreach (NameRecord rec in Roles)
                    {
                        if (htRoles.ContainsKey(rec.Text))
                        {
                            rec.Label = (bool)htRoles[rec.Text];
                        }
                    }
                }
                if (Schemas != null && htSchemas != null)
                {
                    foreach (NameRecord rec in Schemas)
                    {
                        if (htSchemas.ContainsKey(rec.Text))
                        {
                            rec.Label = (bool)htSchemas[rec.Text];
                        }
                    }
                }
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Returns the create or alter script for ActionType with line breaks normalised; any other
        /// action type gives an empty string. It refills TouchedSchemas as a side effect.
        /// </summary>
        public string GetScript()
        {
            string sql = "";
            
            TouchedSchemas.Clear();

            if (ActionType == EnumActionType.Create || ActionType == EnumActionType.CreateLike)
            {
                sql = getCreateSQL();
            }
            else if (ActionType == EnumActionType.Alter)
            {
                sql = getAlterSQL();
            }
            // Carriage returns are removed so only "\n" breaks remain before blank lines are
            // collapsed.
            sql = sql.Replace("\r", "");

            string t = "";
            
            // Repeats until stable, because one Replace pass on "\n\n\n" yields "\n\n", and only a
            // second pass yields "\n"; the result has no empty lines.
            do
            {
                t = sql;
                sql = t.Replace("\n\n", "\n");
            }
            while (t != sql);

            // Removes a single leading break, such as one left when the alter script starts with
            // AppendLine.
            if (sql.Length > 0 && sql[0]=='\n')
            {
                sql = sql.Substring(1);
            }

            return sql;
        }

        /// <summary>
        /// Builds CREATE USER on version 9 and later or on Azure, and sp_grantdbaccess on older
        /// servers; ownership and role statements follow. The last step is SqueezeScript.
        /// </summary>
        private string getCreateSQL()
        {
            StringBuilder sBuilder = new StringBuilder();

            if (ScriptOptions.CheckForExistenceEnabled)
            {
                // In T-SQL this IF guards only the statement that follows it, here the CREATE USER
                // or EXEC.
                sBuilder.AppendLine("IF NOT EXISTS " + Quest.Toad.SqlServer.Common.ScriptUtils.GetIfExistsClause(_trl));
            }

            if (Connection.Version.Major >= 9 || IsAzure)
            {
                // The name is bracketed, then the mapping clause goes on its own line.
                sBuilder.AppendFormat("CREATE USER {0}", br(UserName));

                string login = LoginName;
                bool withPresent = false;

                sBuilder.AppendLine();
                
                switch (this.For)
                {
                    case EnumUseLogin.Login:
                    case EnumUseLogin.SameNameLogin:
                        // The keyword comes from the script-string attribute of the For value,
                        // followed by the bracketed login name.
                        sBuilder.AppendFormat("FOR {0} {1}", AttributeUtils.GetScriptString(this.For), br(login));
                        break;

                    case EnumUseLogin.AsymmetricKey:
                        // A null key or certificate trl gives an empty name inside the brackets.
                        if (AsymmetricKeyTrl != null)
                            login = AsymmetricKeyTrl.Name;
                        else
                            login = string.Empty;
                        sBuilder.AppendFormat("FOR {0} {1}", AttributeUtils.GetScriptString(this.For), br(login));
                        break;
                    
                    case EnumUseLogin.Certificate:
                        if (CertificateTrl != null)
                            login = CertificateTrl.Name;
                        else
                            login = string.Empty;
                        sBuilder.AppendFormat("FOR {0} {1}", AttributeUtils.GetScriptString(this.For), br(login));
                        break;
                    
                    case EnumUseLogin.WithoutLogin:
                        sBuilder.AppendFormat("{0}", AttributeUtils.GetScriptString(this.For));
                        break;

                    case EnumUseLogin.WithPassword:
                        // withPresent records that the password clause already opened the option
                        // list, so later options are joined with a comma instead of a new WITH.
                        withPresent = true;
                        sBuilder.AppendFormat("{0}={1}", AttributeUtils.GetScriptString(this.For), Toad.SqlServer.Doe.Utils.DoeUtils.PasswordToScriptString(this.Password, ScriptOptions));
                        break;
                    case EnumUseLogin.FromWinPrincipal:
                        sBuilder.AppendFormat("{0} {1}", AttributeUtils.GetScriptString(this.For), br(login));
                        break;
                }
                
                StringBuilder sbLoc = new StringBuilder();

                switch (this.For)
                {
                    case EnumUseLogin.Login:
                    case EnumUseLogin.SameNameLogin:
                    case EnumUseLogin.WithoutLogin:
                        // A default schema is scripted only when set and not None or "not
                        // specified". In these modes withPresent is still false, so the option
                        // starts with " WITH ".
                        if (!string.IsNullOrEmpty(DefaultSchema) && DefaultSchema != ConstStrings.None && DefaultSchema != ConstStrings.NotSpecified)
                        {
                            if (withPresent)
                            {
                                sbLoc.AppendFormat(", ");
                            }
                            else
                            {
                                sbLoc.AppendFormat(" WITH ");
                            }
                            sbLoc.AppendLine();
                            sbLoc.AppendFormat("DEFAULT_SCHEMA={0}", br(this.DefaultSchema));
                        }
                        break;
                    case EnumUseLogin.WithPassword:
                        if (!string.IsNullOrEmpty(DefaultSchema) && DefaultSchema != ConstStrings.None && DefaultSchema != ConstStrings.NotSpecified)
                        {
                            if (withPresent)
                            {
                                sbLoc.AppendFormat(", ");
                            }
                            else
                            {
                                sbLoc.AppendFormat(" WITH ");
                            }
                            sbLoc.AppendLine();
                            sbLoc.AppendFormat("DEFAULT_SCHEMA={0}", br(this.DefaultSchema));
                        }

                        // Always preceded by a comma, which relies on the password clause having
                        // opened the option list in this mode.
                        if (!string.IsNullOrEmpty(DefaultLanguage) && DefaultLanguage != ConstStrings.None && DefaultLanguage != ConstStrings.NotSpecified)
                        {
                            sbLoc.AppendFormat(", ");
                            sbLoc.AppendLine();
                            sbLoc.AppendFormat("DEFAULT_LANGUAGE={0}", br(this.DefaultLanguage));
                        }
                        break;
                    case EnumUseLogin.FromWinPrincipal:
                        // Queries the database's containment status; DEFAULT_LANGUAGE is added for
                        // a Windows principal only when containment is Partial.
                        EnumDatabaseContainmentStatus databaseContainmentStatus = Quest.Toad.SqlServer.Trl.Databases.DatabaseTrl.GetDatabaseTrl(Connection, Database).ContainmentStatus;
 
                        sbLoc = new StringBuilder();
                        if (!string.IsNullOrEmpty(DefaultSchema) && DefaultSchema != ConstStrings.None && DefaultSchema != ConstStrings.NotSpecified)
                        {
                            sbLoc.AppendFormat(" WITH ");
                            sbLoc.AppendLine();
                            sbLoc.AppendFormat("DEFAULT_SCHEMA={0}", br(this.DefaultSchema));
                        }
                        if (databaseContainmentStatus == EnumDatabaseContainmentStatus.Partial
                              && !string.IsNullOrEmpty(DefaultLanguage) && DefaultLanguage != ConstStrings.None && DefaultLanguage != ConstStrings.NotSpecified)
                        {
                            // The sbLoc length tells whether DEFAULT_SCHEMA already opened the
                            // WITH list: empty means this option starts it, otherwise it is joined
                            // by a comma.
                            if (sbLoc.Length == 0)
                            {
                                sbLoc.AppendFormat(" WITH ");
                            }
                            else
                            {
                                sbLoc.AppendFormat(", ");
                            }
                            sbLoc.AppendFormat("DEFAULT_LANGUAGE={0}", br(this.DefaultLanguage));
                        }
                        break;

                }

                // Options are written after the mapping clause, then a terminator and a GO per
                // ScriptOptions.
                sBuilder.AppendLine(sbLoc.ToString());
                
                Quest.Toad.SqlServer.Common.ScriptUtils.AppendSemicolumnAndGo(sBuilder, ScriptOptions);
                
                sBuilder.AppendLine();

                // Each checked schema gets an ownership transfer to the new user and is recorded
                // in TouchedSchemas; in Create mode nothing is originally checked, so all checks
                // count.
                foreach (NameRecord rec in Schemas)
                {
                    if (rec.Label)
	                {
                        sBuilder.AppendLine();

                        TouchedSchemas.Add(rec.Text);

                        sBuilder.AppendFormat("ALTER AUTHORIZATION ON SCHEMA::{0} TO {1}", br(rec.Text), br(UserName));
                        sBuilder.AppendLine(";");
                        Quest.Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(sBuilder, ScriptOptions);
	                }
                }
            }
            else
            {
                // Before version 9, guest is granted access by its fixed name with no login; other
                // users pass both login and user name as quoted strings.
                if (String.Compare(UserName, "guest", true) == 0)
                {
                    sBuilder.Append("EXEC dbo.sp_grantdbaccess guest");
                }
                else
                {
                    sBuilder.AppendFormat("EXEC dbo.sp_grantdbaccess @loginame = {0}, @name_in_db = {1}", N(LoginName), N(UserName));
                }
                sBuilder.AppendLine(";");
                Quest.Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(sBuilder, ScriptOptions);
            }

            // Runs for both server branches; every checked role except public gets
            // sp_addrolemember, each followed by a GO per ScriptOptions.
            foreach (NameRecord rec in Roles)
            {
                if (rec.Label && String.Compare(rec.Text, ConstStrings.SqlPrincipal_public, true) != 0)
	            {
                    sBuilder.AppendLine();
                    sBuilder.AppendFormat("EXEC sp_addrolemember {0}, {1}", N(rec.Text), N(UserName));
                    sBuilder.AppendLine(";");
                    Quest.Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(sBuilder, ScriptOptions);
	            }
            }

            return Quest.Toad.SqlServer.Common.ScriptUtils.SqueezeScript(sBuilder.ToString());
        }


        /// <summary>
        /// The first call writes " WITH" and sets the flag, later calls write ","; for example, a
        /// rename plus a password gives " WITH NAME = [x], PASSWORD = ...".
        /// </summary>
        private void AddWithOrComma(StringBuilder sBuilder, ref bool withAdded)
        {
            if (!withAdded)
            {
                sBuilder.Append(" WITH");
                withAdded = true;
            }
            else
                sBuilder.Append(",");
        }

        /// <summary>
        /// Scripts only differences from the constructor snapshot and the original flags. Role
        /// changes run on every version; ALTER USER options and schema ownership are scripted only
        /// on version 9 and later.
        /// </summary>
        private string getAlterSQL()
        {
            bool schOrRol=false;

            StringBuilder sbMain = new StringBuilder();

            if (Connection.Version.Major >= 9)
            {
                bool withPresent = false;

                if (UserName != _oldUserName)
                {
                    AddWithOrComma(sbMain, ref withPresent);
                    sbMain.AppendFormat(" NAME = {0}", br(UserName));
                }

                if (_pwdTouched)
                {
                    AddWithOrComma(sbMain, ref withPresent);
                    sbMain.AppendFormat(" PASSWORD = {0}", Toad.SqlServer.Doe.Utils.DoeUtils.PasswordToScriptString(this.Password, ScriptOptions));
                }

                // A default schema is scripted only when it changed to a real name; switching back
                // to "not specified" or to empty produces nothing.
                if (DefaultSchema != _oldDefaultSchema && DefaultSchema != VirtualNotSpecified.Name && !String.IsNullOrEmpty(DefaultSchema))
                {
                    AddWithOrComma(sbMain, ref withPresent);

                    sbMain.AppendFormat(" DEFAULT_SCHEMA = {0}", br(this.DefaultSchema));
                }

                if (DefaultLanguage != _oldDefaultLanguage && DefaultLanguage != VirtualNotSpecified.Name && !string.IsNullOrEmpty(DefaultLanguage))
                {
                    AddWithOrComma(sbMain, ref withPresent);
                    sbMain.AppendFormat(" DEFAULT_LANGUAGE = {0}", br(this.DefaultLanguage));
                }

                // The ALTER USER head is added only when an option was written; a rename always
                // writes NAME, so the second test adds no extra case.
                if (withPresent || (UserName != _oldUserName))
                {
                    // The old name is used because the rename is not applied until this statement
                    // runs.
                    sbMain.Insert(0, String.Format("ALTER USER {0}", br(this._oldUserName)));
                    Quest.Toad.SqlServer.Common.ScriptUtils.AppendSemicolumnAndGo(sbMain, ScriptOptions);
                    sbMain.AppendLine();
                }

                foreach (NameRecord rec in Schemas)
                {
                    // Only schemas checked now but not at load time are transferred; schemas owned
                    // at load time were made permanent by the constructor.
                    if (rec.Label && !rec.LabelOriginal)
                    {
                        sbMain.AppendLine();

                        TouchedSchemas.Add(rec.Text);

                        sbMain.AppendFormat("ALTER AUTHORIZATION ON SCHEMA::{0} TO {1};", br(rec.Text), br(UserName));
                        schOrRol = true;
                    }
                }
            }

            // FIND THE ROLES THAT WERE UNCHECKED
            
            foreach (NameRecord rec in Roles)
            {
                // Drops run before adds, and both use the new UserName, which exists by then
                // because the ALTER USER rename comes earlier in the script.
                if (!rec.Label && String.Compare(rec.Text, ConstStrings.SqlPrincipal_public, true) != 0 && rec.LabelOriginal)
                {
                    sbMain.AppendLine();
                    
                    sbMain.AppendFormat("EXEC sp_droprolemember {0}, {1};", N(rec.Text), N(UserName));
                    
                    schOrRol = true;
                }
            }

            // FIND THE ROLES THAT WERE CHECKED

            foreach (NameRecord rec in Roles)
            {
                if (rec.Label && String.Compare(rec.Text, ConstStrings.SqlPrincipal_public, true) != 0 && !rec.LabelOriginal)
                {
                    sbMain.AppendLine();
                    
                    sbMain.AppendFormat("EXEC sp_addrolemember {0}, {1};", N(rec.Text), N(UserName));
                    
                    schOrRol = true;
                }
            }


            // A trailing GO is added only after schema or role statements; the ALTER USER part
            // already received its terminator and GO above.
            if (sbMain.Length > 0)
            {

                if (schOrRol)
                {
                    Quest.Toad.SqlServer.Common.ScriptUtils.AppendGo(sbMain, ScriptOptions);
                    sbMain.AppendLine();
                }
            }

            // May be empty when nothing changed; GetScript then returns an empty string.
            return sbMain.ToString();
        }
        /// <summary>
        /// Clears the cached certificate, asymmetric key, database and schema lists, then rebuilds
        /// Roles and Schemas with checks restored by name and notifies the grid.
        /// </summary>
        public void InvalidateCache()
        {
            Quest.Toad.SqlServer.Trl.Certificates.CertificateListTrl.GetCertificateListTrl(_trl.Connection, Database).InvalidateCache();
            Quest.Toad.SqlServer.Trl.AsymmetricKeys.AsymmetricKeyListTrl.GetAsymmetricKeyListTrl(_trl.Connection, Database).InvalidateCache();
            Quest.Toad.SqlServer.Trl.Databases.DatabaseListTrl.GetDatabaseListTrl(_trl.Connection).InvalidateCache();
            Doe.Utils.DoeUtils.RefreshSchemaListTrl(Connection, this.Database);
            this.loadSchemasAndRoles(true);
            // Set notification events.
            this.notifyAboutChanges();
        }

        public static readonly string NoLoginStub = "<WindowsLoginIsNotFound>";

        #region ICloneable Members

        /// <summary>
        /// Returns a fresh Create-mode object over the same trl; none of this object's edits,
        /// checks or passwords are copied, and the constructor reloads everything from the trl.
        /// </summary>
        public UserProperties Copy()
        {
            UserProperties up = new UserProperties(this._trl, EnumActionType.Create);

            return up;
        }

        #endregion
    }
}
