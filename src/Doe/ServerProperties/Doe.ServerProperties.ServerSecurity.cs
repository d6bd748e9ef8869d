using System;
using System.Diagnostics;
using System.Text;
using System.ComponentModel;
using Quest.Toad.Db;
using Quest.Toad.Exceptions;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Utils.ADPicker;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
     /// <summary>
    /// Class that contains Server Security Options.
	/// </summary>
    public sealed class ServerSecurity : BaseGlobalizedObject, ICloneable
    {
        #region constants
        /// <summary>
        /// Initialization script length
        /// </summary>
        public const Int32 InitialScriptLength = 1 * 1024;

        /// <summary>
        /// Property name -  CommonCriteriaComplianceEnabled.
        /// </summary>
        public const string CommonCriteriaComplianceEnabled_PropertyName = "CommonCriteriaComplianceEnabled";

        /// <summary>
        /// Property name - CrossDBOwnershipChainingEnabled.
        /// </summary>
        public const string CrossDBOwnershipChainingEnabled_PropertyName = "CrossDBOwnershipChainingEnabled";

        /// <summary>
        /// Property name - AllowUpdates.
        /// </summary>
        public const string AllowUpdates_PropertyName = "AllowUpdates";

        /// <summary>
        /// Property name - UseProxy.
        /// </summary>
        public const string UseProxy_PropertyName = "UseProxy";

        /// <summary>
        /// Property name - ProxyName.
        /// </summary>
        public const string ProxyName_PropertyName = "ProxyName";

        /// <summary>
        /// Property name - ProxyNameReadOnly.
        /// </summary>
        public const string ProxyNameReadOnly_PropertyName = "ProxyNameReadOnly";

        /// <summary>
        /// Property name - UseProxyPassword.
        /// </summary>
        public const string UseProxyPassword_PropertyName = "UseProxyPassword";

        /// <summary>
        /// Property name -  ProxyPassword.
        /// </summary>
        public const string ProxyPassword_PropertyName = "ProxyPassword";

        /// <summary>
        /// Property name -  ProxyPasswordConfirmation.
        /// </summary>
        public const string ProxyPasswordConfirmation_PropertyName = "ProxyPasswordConfirmation";

        /// <summary>
        /// Property name -  AllowC2AuditMode.
        /// </summary>
        public const string AllowC2AuditMode_PropertyName = "AllowC2AuditMode";
        #endregion

        #region private fields
        /// <summary>
        /// Server Security Structure - holds all server security state.
        /// </summary>
        private ServerSecurityStruct _serverSecurityStruct = ServerSecurityStruct.Default;

        /// <summary>
        /// Database version object.
        /// </summary>
        private DatabaseVersion _databaseVersion;


        /// <summary>
        /// Action type.
        /// </summary>
        private EnumActionType _actionType = EnumActionType.Create;

        /// <summary>
        /// Connection associated with this object.
        /// </summary>
        private IConnection _iconnection;

        /// <summary>
        /// Is Enterprise Edition
        /// </summary>
        private Boolean _bIsEnterpriseEdition;

        /// <summary>
        /// Xp_cmdshell stored procedure proxy - 'Password confirmation' field.
        /// </summary>
        private string _sProxyPasswordConfirmation;

        /// <summary>
        /// Flag that is TRUE until the proxy password or its confirmation
        /// is modified for the first time
        /// </summary>
        private Boolean _bIsFirstTimeProxyPwdChanging = true;
        #endregion

        #region constructor(s)
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serverSecurityStruct">
        /// Server security structure
        /// </param>
        /// <param name="actionType">
        /// The action type for the dialog: EnumActionType.Create or  EnumActionType.Alter
        /// </param>
        /// <param name="iconnection">
        /// SQL Server connection
        /// </param>
        /// <param name="bIsEnterpriseEdition">
        /// Is Enterprise Edition
        /// </param>
        public ServerSecurity(ServerSecurityStruct serverSecurityStruct,
            EnumActionType actionType, IConnection iconnection,Boolean bIsEnterpriseEdition)
        {

            // Both defaults must be set before any visibility or editability is calculated.
            DefaultVisible = true; // Specifies that globalized properties ARE visible by default.
            DefaultEditable = true;// Specifies that globalized properties ARE editable.
            _actionType = actionType;
            // The struct is copied by value; edits made here do not reach the caller's copy until
            // ServerSecurityStructVal is read back.
            _serverSecurityStruct = serverSecurityStruct;
            _iconnection = iconnection;
            // _iconnection must not be null, because Version is read here.
            _databaseVersion = _iconnection.Version;
            _bIsEnterpriseEdition = bIsEnterpriseEdition;

            // Seeding the confirmation from the stored password makes the pair match when the
            // object is opened. This assignment also clears the first-change flag and blanks
            // ProxyPassword through its setter. The same value is then written back into the
            // struct.
            ProxyPasswordConfirmation = _serverSecurityStruct.ProxyPassword;
            _serverSecurityStruct.ProxyPassword = _sProxyPasswordConfirmation;
		}
		#endregion

        #region Properties

        /// <summary>
        /// Accessor for the server security structure.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ServerSecurityStruct ServerSecurityStructVal
        {
            // Returns a copy of the struct. Setters therefore write to _serverSecurityStruct
            // directly, since assigning through this getter would change only the copy.
            get { return _serverSecurityStruct; }
        }

        /// <summary>
        /// Get Action type.
        /// </summary>
        [Browsable(false)]
        public EnumActionType ActionType
        {
            get { return _actionType; }
        }
        #endregion

        #region Browsable Properties

        /// <summary>
        /// Gets or sets Authentication Type for Sql server.
        /// Mode-dependt property.
        /// </summary>
        [Browsable(false)]
        public EnumAuthenticationTypeSS AuthenticationType
        {
			get { return ServerSecurityStructVal.AuthenticationType; }
            set
            {
                if (ServerSecurityStructVal.AuthenticationType != value)
                    _serverSecurityStruct.AuthenticationType = value;
            }
        }


        /// <summary>
        /// Gets or sets Security audit level.
        /// Mode-dependt property.
        /// </summary>
        [Browsable(false)]
        public EnumServiceAuditLevelType AuditLevel
        {
			get { return ServerSecurityStructVal.AuditLevel; }
            set
            {
                if (ServerSecurityStructVal.AuditLevel != value)
                    _serverSecurityStruct.AuditLevel = value;
            }
        }


        /// <summary>
        /// Gets Arguments, that will be applied to the ChooseProxyName modal dialog.
        /// Mode-dependt property.
        /// </summary>
        [Browsable(false)]
        public object[] ChooseProxyNameArgs
        {
            get
            {
                // Argument order is connection, main window handle, current proxy name. It must
                // match what the RunDialog target expects for ChooseProxyNameArgs.
                object[] args = new object[3] {Connection, Global.MainForm.Handle,
             ProxyName};

                return args;
            }
        }


        /// <summary>
        /// Gets or sets Authentication Type for Sql server.
        /// The value is not Enum, but it's integer
        /// analog, because TypeConverters are not implemented
        /// (EnumConvertners are implemented as converters with Integer, not Enum base).
        /// </summary>
        [PropertyOrder(10)]
        [GlobalizedCategory("Security")]
        [GlobalizedName("Authentication")]
        [TypeConverter(typeof(EnumThrowIntConverter<EnumAuthenticationTypeSS>))]
        public Int32 AuthenticationTypeBrowsable
        {
			get { return (Int32)AuthenticationType; }
            set
            {
                // Integers that are not defined enum members are silently ignored, so the old
                // value stays.
                if (Enum.IsDefined(typeof(EnumAuthenticationTypeSS), value))
                {
                    EnumAuthenticationTypeSS authType = (EnumAuthenticationTypeSS)value;
                    if (AuthenticationType != authType)
                        AuthenticationType = authType;
                }
            }
        }


        /// <summary>
        /// Gets or sets Security audit level
        /// The value is not Enum, but it's integer analog,
        /// because TypeConverters are not implemented
        /// (EnumConvertners are implemented as converters with
        /// Integer, not Enum base).
        /// </summary>
        [PropertyOrder(20)]
        [GlobalizedCategory("Security")]
        [GlobalizedName("Audit level")]
        [TypeConverter(typeof(EnumThrowIntConverter<EnumServiceAuditLevelType>))]
        public Int32 AuditLevelBrowsable
        {
			get { return (Int32)AuditLevel; }
            set
            {
                // Integers that are not defined enum members are silently ignored, so the old
                // value stays.
                if (Enum.IsDefined(typeof(EnumServiceAuditLevelType), value))
                {
                    EnumServiceAuditLevelType auditLevel =
                        (EnumServiceAuditLevelType)value;
                    if (AuditLevel != auditLevel)
                        AuditLevel = auditLevel;
                }
            }
        }


        /// <summary>
        /// Gets or sets 'Common Criteria Compliance Enabled' value of the server security.
        /// </summary>
        [PropertyOrder(30)]
        [GlobalizedCategory("Security")]
        [GlobalizedName("Enable common criteria compliance")]
        [GlobalizedDescription("Description: Enables elements that are required for the Common Criteria such as: \r\n" +
            "Residual Information Protection, Login Statistics, GRANT/DENY Intersection")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Boolean CommonCriteriaComplianceEnabled
        {
			get { return ServerSecurityStructVal.CommonCriteriaComplianceEnabled; }
            set
            {
                if (ServerSecurityStructVal.CommonCriteriaComplianceEnabled != value)
                    _serverSecurityStruct.CommonCriteriaComplianceEnabled = value;
            }
        }



        /// <summary>
        /// Gets or sets 'C2 Audit Mode' value of the server security.
        /// </summary>
        [PropertyOrder(40)]
        [GlobalizedCategory("Security")]
        [GlobalizedName("C2 audit mode")]
        [GlobalizedDescription("Configures the server to record both failed and successful attempts to access statements and objects. This information can help you profile system activity and track possible security policy violations.\r\n" +
            "The C2 security standard has been superseded by Common Criteria.\r\n" +
            "C2 Audit Mode saves a large amount of event information to the log file, which can grow quickly. If the data directory in which logs are being saved runs out of space, SQL Server will shut itself down. If auditing is set to start automatically, you must either restart the instance with the -f flag (which bypasses auditing), or free up additional disk space for the audit log.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Boolean AllowC2AuditMode
        {
			get { return ServerSecurityStructVal.AllowC2AuditMode; }
            set
            {
                if (ServerSecurityStructVal.AllowC2AuditMode != value)
                    _serverSecurityStruct.AllowC2AuditMode = value;
            }
        }




        /// <summary>
        /// Gets or sets 'CrossDBOwnershipChainingEnabled' value of the server security.
        /// </summary>
        [PropertyOrder(50)]
        [GlobalizedCategory("Security")]
        [GlobalizedName("Cross-database ownership chaining")]
        [GlobalizedDescription("Configures cross-database ownership chaining for an instance of Microsoft SQL Server.\r\n" +
            "When it is off for the instance, cross-database ownership chaining is disabled for all databases. \r\n" +
            "When it is on for the instance, cross-database ownership chaining is on for all databases.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Boolean CrossDBOwnershipChainingEnabled
        {
            get { return ServerSecurityStructVal.CrossDBOwnershipChainingEnabled; }
            set
            {
                if (ServerSecurityStructVal.CrossDBOwnershipChainingEnabled != value)
                    _serverSecurityStruct.CrossDBOwnershipChainingEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets 'AllowUpdates' value of the server security.
        /// </summary>
        [PropertyOrder(60)]
        [GlobalizedCategory("Security")]
        [GlobalizedName("Allow updates")]
        [GlobalizedDescription("Specifies whether direct updates can be made to system tables. By default, allow updates is disabled, so users cannot update system tables through ad hoc updates. Users can update system tables using system stored procedures only. When allow updates is disabled, updates are not allowed, even if you have the appropriate permissions (assigned using the GRANT statement).\r\n" +
            "Caution  Updating fields in system tables can prevent an instance of Microsoft® SQL Server™ from running or can cause data loss. If you create stored procedures while the allow updates option is enabled, those stored procedures always have the ability to update system tables even after you disable allow updates. On production systems, you should not enable allow updates except under the direction of Microsoft Product Support Services.\r\n" +
            "This option is still present in the sp_configure stored procedure, although its functionality is unavailable in Microsoft SQL Server 2005 (the setting has no effect). In SQL Server 2005, direct updates to the system tables are not supported.")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Boolean AllowUpdates
        {
			get { return ServerSecurityStructVal.AllowUpdates; }
            set
            {
                if (ServerSecurityStructVal.AllowUpdates != value)
                    _serverSecurityStruct.AllowUpdates = value;
            }
        }

        /// <summary>
        /// Gets or sets 'AcountName' value of the server security.
        /// </summary>
        [PropertyOrder(70)]
        [GlobalizedCategory("Service")]
        [GlobalizedName("Service account")]
        [ReadOnly(true)]
        public String AcountName
        {
			get { return ServerSecurityStructVal.AcountName; }
            set
            {
                if (ServerSecurityStructVal.AcountName != value)
                    _serverSecurityStruct.AcountName = value;
            }
        }

        /// <summary>
        /// Gets or sets 'UseProxy' value of the server security.
        /// </summary>
        [PropertyOrder(90)]
        [GlobalizedCategory("Server Proxy")]
        [GlobalizedName("Use proxy")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Boolean UseProxy
        {
			get { return ServerSecurityStructVal.UseProxy; }
            set
            {
                if (ServerSecurityStructVal.UseProxy != value)
                {
                    // The refresh fires only on a real change. Visibility of ProxyName against
                    // ProxyNameReadOnly, and editability of the password fields, depend on this
                    // value.
                    _serverSecurityStruct.UseProxy = value;
                    
                    //  Update visibility of properties 
                    //  ProxyName, ProxyNameReadOnly and UseProxyPassword
                    OnPropertiesUpdated(this, null);
                }
            }
        }
        /// <summary>
        /// Gets or sets 'ProxyName' value of the server security.
        /// Used, when the proxy name is editable
        /// </summary>
        [PropertyOrder(100)]
        [GlobalizedCategory("Server Proxy")]
        [GlobalizedName("Name")]
        [ModalTypeEditorArgs("ChooseProxyNameArgs", "RunDialog", EnumModalTypeEditorBehavior.RequireArguments)]
        [Editor(typeof(ActionCallTypeEditor<Utils.ADPicker.ADPicker>), typeof(System.Drawing.Design.UITypeEditor))]
        public String ProxyName
        {
			get { return ServerSecurityStructVal.ProxyName; }
            set
            {
                if (ServerSecurityStructVal.ProxyName != value)
                    _serverSecurityStruct.ProxyName = value;
            }
        }

        /// <summary>
        /// Gets 'ProxyName' value of the server security.
        /// Used, when the proxy name is not editable
        /// </summary>
        [ReadOnly(true)]
        [PropertyOrder(100)]
        [GlobalizedCategory("Server Proxy")]
        [GlobalizedName("Name")]
        public String ProxyNameReadOnly
        {
            get
            {
                return ProxyName;
            }
        }



        /// <summary>
        /// Gets or sets 'UseProxyPassword' value of the server security.
        /// </summary>
        [PropertyOrder(105)]
        [GlobalizedCategory("Server Proxy")]
        [GlobalizedName("Use password")]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Boolean UseProxyPassword
        {
			get { return ServerSecurityStructVal.UseProxyPassword; }
            set
            {
                if (ServerSecurityStructVal.UseProxyPassword != value)
                {
                    _serverSecurityStruct.UseProxyPassword = value;
                    
                    //  Update editability of properties 
                    //  ProxyPassword and ProxyPasswordConfirmation
                    OnPropertiesUpdated(this, null);
                }
            }
        }


        /// <summary>
        /// Gets or sets 'ProxyPassword' value of the server proxy.
        /// </summary>
        [PropertyOrder(110)]
        [GlobalizedCategory("Server Proxy")]
        [GlobalizedName("Password"),PasswordPropertyText(true)]
        public String ProxyPassword
        {
			get { return ServerSecurityStructVal.ProxyPassword; }
            set
            {
                if (ServerSecurityStructVal.ProxyPassword != value)
                {
                    // The first edit of either password field blanks the other one, so a stale
                    // pre-filled value can never count as a confirmation. The nested setter call
                    // clears the flag before it recurses, so the recursion stops after one level.
                    if (_bIsFirstTimeProxyPwdChanging)
                    {
                        _bIsFirstTimeProxyPwdChanging = false;
                        // This is set before the new password is stored, so the confirmation
                        // setter's own reset sees the flag already cleared.
                        ProxyPasswordConfirmation = string.Empty;
                    }
                    _serverSecurityStruct.ProxyPassword = value;
                    OnPropertiesUpdated(this, null);
                } // if
            }
        }
        /// <summary>
        /// Gets or sets 'ProxyPasswordConfirmation' value of the server proxy
        /// </summary>
        [PasswordPropertyText(true)]
        [PropertyOrder(120)]
        [GlobalizedCategory("Server Proxy")]
        [GlobalizedName("Password confirmation")]
        public String ProxyPasswordConfirmation
        {
            get { return _sProxyPasswordConfirmation; }
            set
            {
                // Uses the same first-change rule as ProxyPassword. The constructor's seeding call
                // consumes the flag, so edits made after construction do not blank the other
                // field.
                if (_sProxyPasswordConfirmation != value)
                {
                    if (_bIsFirstTimeProxyPwdChanging)
                    {
                        _bIsFirstTimeProxyPwdChanging = false;
                        ProxyPassword = string.Empty;
                    }
                    _sProxyPasswordConfirmation = value;
                    OnPropertiesUpdated(this, null);
                } // if
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Calculates which properties should be enabled.
        /// </summary>
        protected override void CalculateVisible()
        {
            // Major version 9 and above counts as the newer server; every version-specific row
            // keys off this one flag.
            bool isSQL2005 = _databaseVersion.Major >= 9;

            SetVisible(CommonCriteriaComplianceEnabled_PropertyName, (isSQL2005 && _bIsEnterpriseEdition));
			SetVisible(CrossDBOwnershipChainingEnabled_PropertyName, isSQL2005);
			SetVisible(AllowUpdates_PropertyName, (!isSQL2005));
            SetVisible(UseProxy_PropertyName, isSQL2005);
            // ProxyName and ProxyNameReadOnly share order 100 and display name. Exactly one of
            // them is visible at a time, selected by editability and UseProxy.
            Boolean bIsLocalProxyName = DefaultEditable && UseProxy;
            SetVisible(ProxyName_PropertyName, (isSQL2005 && bIsLocalProxyName));
            SetVisible(ProxyNameReadOnly_PropertyName, (isSQL2005 && !bIsLocalProxyName));
			SetVisible(UseProxyPassword_PropertyName, isSQL2005);
            SetVisible(ProxyPassword_PropertyName, isSQL2005);
            SetVisible(ProxyPasswordConfirmation_PropertyName, isSQL2005);
        }

		/// <summary>
		/// Calculates properties that should be editable.
		/// </summary>
		protected override void CalculateEditable()
		{
			// The password rows stay visible on newer servers but are editable only when both
			// UseProxy and UseProxyPassword are on.
			SetEditable(UseProxyPassword_PropertyName, 
                (DefaultEditable && UseProxy));
			Boolean bIsLocalProxyPassword = DefaultEditable && UseProxy && UseProxyPassword;
            SetEditable(ProxyPassword_PropertyName, bIsLocalProxyPassword);
			SetEditable(ProxyPasswordConfirmation_PropertyName, bIsLocalProxyPassword);
		}
     
        #region ICloneable Members
        
        /// <summary>
        /// Makes the ICloneable's implementation member.
        /// </summary>
        /// <returns>The cloned member</returns>
		public Object Clone()
		{
			return CloneDeep();
		}

		/// <summary>
		/// Clones this instance deep.
		/// </summary>
		/// <returns>Clonned instance.</returns>
		public override BaseGlobalizedObject CloneDeep()
		{
            // The clone is built through the constructor, so the struct is copied and the
            // confirmation is reset to the stored password. An unsaved confirmation and the
            // first-change state are not carried over.
            ServerSecurity serverSecurity =
                new ServerSecurity(ServerSecurityStructVal, _actionType, _iconnection,
                    _bIsEnterpriseEdition);
			return serverSecurity;
		} 
        #endregion

        #region check methods
        /// <summary>
        /// Checks proxy password and confirmation
        /// </summary>
        /// <param name="bForceCheck">
        /// Set to true to check if passwors and confirmation equals
        /// </param>
        /// <returns>Boolean</returns>
        public Boolean CheckPasswordAndConfirmation(Boolean bForceCheck)
        {
            string[] confirmationProperties = new string[] { ProxyPassword_PropertyName, ProxyPasswordConfirmation_PropertyName };
            // When the proxy or the proxy password is off, the check passes and no field is marked
            // invalid.
            Boolean bRslt = !(UseProxy && UseProxyPassword);

            if (!bRslt)
            {
                // Ordinal comparison, so the match is case-sensitive and culture-independent.
                bRslt = 0 == string.CompareOrdinal(ProxyPassword, ProxyPasswordConfirmation);

                // Without bForceCheck, an empty confirmation is accepted so that an unfinished
                // edit is not flagged. With bForceCheck the two must match exactly. A null
                // confirmation throws here.
                if (!bForceCheck)
			        bRslt |= (0 == ProxyPasswordConfirmation.Length);

                IgnoredException sqlConfEx = (bRslt) ? null
                    : new IgnoredException(Global.GetString(typeof(ServerSecurity),
                        "The server proxy password and confirm password fields do not match."));

			    // Both fields are marked with the same result. A null exception clears a previous
			    // error from them.
			    foreach (string property in confirmationProperties)
				    InvalidValue(property,sqlConfEx);
            }

            return bRslt;
        }

        #endregion check methods

        #endregion

        #region Private Members and Methods

        /// <summary>
        /// Gets the database connection.
        /// </summary>
        /// <value>The connection.</value>
        private IConnection Connection
        {
            [DebuggerStepThrough]
            get { return _iconnection; }
        }

        #endregion // Private Members

    }
}
