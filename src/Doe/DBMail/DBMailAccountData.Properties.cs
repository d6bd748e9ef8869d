/*
 * Holds a mail account's settings as property-grid properties with display names, categories and
 * ordering. The authentication type decides, through CalculateEditable, whether the user name and
 * both password fields can be edited. Password and its confirmation are linked: the first real
 * change to either one clears the other, and CheckPasswordAndConfirmation compares the pair and
 * reports a mismatch on both properties. Equality, both operators and the hash code work on
 * property values rather than references; the ignore list used for equality is built once per type
 * and shared by every instance. Clone returns a deep copy.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.Util;
using Quest.Toad.Exceptions;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.DBMail
{
	public partial class DBMailAccountData
	{
		/// <summary>
		/// These names must match the property names exactly, because CalculateEditable and
		/// CheckPasswordAndConfirmation address the properties by string.
		/// </summary>
		public const string UserName_PropertyName = "UserName";
		public const string Password_PropertyName = "Password";
		public const string PasswordConfirmation_PropertyName = "PasswordConfirmation";

		#region Properties
		

		#region DBMailAccount
		// ------ General Tab ------
		private string sDisplayName;

		[GlobalizedName("Display name"),
        GlobalizedCategory("General"),
        PropertyOrder(20)]
		public string DisplayName
		{
			get
			{
				return sDisplayName;
			}
			set
			{
				sDisplayName = value;
			}
		}

		private string sEmailReplyTo;

		[GlobalizedName("Reply email"),
        GlobalizedCategory("General"),
        PropertyOrder(30)]
		public string EmailReplyTo
		{
			get
			{
				return sEmailReplyTo;
			}
			set
			{
				sEmailReplyTo = value;
			}
		}

		private string sSMTPServerName;

		[GlobalizedName("Server name"),
        GlobalizedCategory("General"),
        PropertyOrder(40)]
		public string SMTPServerName
		{
			get
			{
				return sSMTPServerName;
			}
			set
			{
				sSMTPServerName = value;
			}
		}

		private int nSMTPPort;

		[GlobalizedName("Port number"),
        GlobalizedCategory("General"),
        PropertyOrder(50)]
		public int SMTPPort
		{
			get
			{
				return nSMTPPort;
			}
			set
			{
				nSMTPPort = value;
			}
		}


		private bool bRequireSSL;

		[GlobalizedName("Sever requires a security connection (SSL)"),
        GlobalizedCategory("General"),
        PropertyOrder(60)]
		public bool RequireSSL
		{
			get
			{
				return bRequireSSL;
			}
			set
			{
				bRequireSSL = value;
			}
		}

		/// <summary>
		/// CalculateEditable reads this value to decide whether the credential fields can be
		/// edited.
		/// </summary>
		private EnumAuthenticationTypeSMTP _enumAuthenticationTypeSMTP;
		
		[GlobalizedName("Authentication type"),
		GlobalizedCategory("SMTP Authentication"),
		PropertyOrder(70)]
		public EnumAuthenticationTypeSMTP AuthenticationType
		{
			get
			{
				return _enumAuthenticationTypeSMTP;
			}
			set
			{
				// Assigning the current value again does nothing, so OnPropertiesUpdated runs only
				// on a real change.
				if (_enumAuthenticationTypeSMTP != value)
				{
					_enumAuthenticationTypeSMTP = value;
					OnPropertiesUpdated(this, null);
				}
			}
		}

		private string _sUserName;

		[GlobalizedName("User name"),
		GlobalizedCategory("SMTP Authentication"),
		PropertyOrder(80)]
		public string UserName
		{
			get
			{
				return _sUserName;
			}
			set
			{
				_sUserName = value;
			}
		}

		private string _sPassword;

		[GlobalizedName("Password"),
		GlobalizedCategory("SMTP Authentication"),
		PropertyOrder(90),
		PasswordPropertyText(true)]
		public string Password
		{
			get
			{
				return _sPassword;
			}
			set
			{
				// Only a different value counts as a change, so reassigning the same password
				// neither clears the confirmation nor raises an update.
				if (_sPassword != value)
				{
					// On the first real change, the confirmation is emptied so that an old pair
					// cannot look matched. Example: loaded with both fields "a", setting Password
					// to "b" first clears the confirmation and then stores "b".
					if (_bIsFirstTimePwdChanging)
					{
						// The flag is cleared before the nested assignment, so the confirmation
						// setter sees it as false and does not clear Password in return.
						_bIsFirstTimePwdChanging = false;
						PasswordConfirmation = string.Empty;
					}
					_sPassword = value;
					OnPropertiesUpdated(this, null);
				}
			}
		}

		private string _sPasswordConfirmation;
		
		[GlobalizedName("Password confirmation"),
		GlobalizedCategory("SMTP Authentication"),
		PropertyOrder(100),
		PasswordPropertyText(true)]
		public string PasswordConfirmation
		{
			get
			{
				return _sPasswordConfirmation;
			}
			set
			{
				// Mirrors the Password setter: the first real change here empties Password
				// instead.
				if (_sPasswordConfirmation != value)
				{
					if (_bIsFirstTimePwdChanging)
					{
						_bIsFirstTimePwdChanging = false;
						Password = string.Empty;
					}
					_sPasswordConfirmation = value;
					OnPropertiesUpdated(this, null);
				}
			}
		}

		/// <summary>
		/// Starts true and is cleared by whichever password setter changes first; after that, the
		/// two fields change independently.
		/// </summary>
		private bool _bIsFirstTimePwdChanging = true;
		#endregion DBMail
	
		#endregion Properties

		#region Event Handles

		#endregion Event Handles

		#region Checking
		
		#endregion Checking

		#region Editables And Visibles Handlers
        /// <summary>
        /// Only BasicAuth enables the three credential properties; any other authentication type
        /// makes all three read-only.
        /// </summary>
        protected override void CalculateEditable()
		{
			bool bIsAuth = AuthenticationType == EnumAuthenticationTypeSMTP.BasicAuth;
			SetEditable(UserName_PropertyName, bIsAuth);
			SetEditable(Password_PropertyName, bIsAuth);
			SetEditable(PasswordConfirmation_PropertyName, bIsAuth);
		}

		#endregion Editables And Visibles Handlers

        #region Compare Object

        private IList<string> _ilstCompareIgnorePropertiesNames;

        #region overrided CompareIgnorePropertiesNames
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        [CompareIgnore]
        public override IList<string> CompareIgnorePropertiesNames
        {
            get
            {
                // Each instance takes its reference from the shared type-level list on first read.
                if (_ilstCompareIgnorePropertiesNames == null)
                {
                    _ilstCompareIgnorePropertiesNames = CompareIgnorePropertiesNames_DBMailAccountData;
                }

                return _ilstCompareIgnorePropertiesNames;
            }
        }
        #endregion

        private static IList<string> s_ilstCompareIgnorePropertiesNames_DBMailAccountData;

        #region CompareIgnorePropertiesNames at the type
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        private static IList<string> CompareIgnorePropertiesNames_DBMailAccountData
        {
            get
            {
                // Filled on first access from AttributesUtils.GetIgnoredPropertyNames for this
                // type and reused afterwards.
                if (s_ilstCompareIgnorePropertiesNames_DBMailAccountData == null)
                {
                    s_ilstCompareIgnorePropertiesNames_DBMailAccountData = AttributesUtils.GetIgnoredPropertyNames(typeof(DBMailAccountData));
                }

                return s_ilstCompareIgnorePropertiesNames_DBMailAccountData;
            }
        }
        #endregion

        #region Compare
        #region compare dbMailAccountData1 with dbMailAccountData2
        public static bool Compare(DBMailAccountData dbMailAccountData1, DBMailAccountData dbMailAccountData2)
        {
            // Property-by-property comparison through DoeUtils that skips the ignored names.
            bool bResult = DoeUtils.EqualsByProperties(dbMailAccountData1, dbMailAccountData2, CompareIgnorePropertiesNames_DBMailAccountData);
            return bResult;
        }
        #endregion


        #region dbMailAccountDataSource == dbMailAccountDataTarget
        public static bool Equals(DBMailAccountData dbMailAccountDataSource,
            DBMailAccountData dbMailAccountDataTarget)
        {
            return Compare(dbMailAccountDataSource, dbMailAccountDataTarget);
        }
        #endregion

        #region this == dbMailAccountData
        public bool Equals(DBMailAccountData dbMailAccountData)
        {
            return Compare(this, dbMailAccountData);
        }
        #endregion

        #region this == anyObj
        /// <summary>
        /// Null or any object that is not a DBMailAccountData gives false without a property
        /// comparison.
        /// </summary>
        public override bool Equals(object odbMailAccountData)
        {
            bool bEquals = false;
            DBMailAccountData dbMailAccountData = (odbMailAccountData as DBMailAccountData);
            bEquals = (null != dbMailAccountData);
            if (bEquals)
            {
                bEquals = this.Equals(dbMailAccountData);
            }

            return bEquals;
        }
        #endregion

        #region GetHashCode
        #region for this
        /// <summary>
        /// The hash is computed from property values through DoeUtils, matching the value-based
        /// Equals rather than object identity.
        /// </summary>
        public override int GetHashCode()
        {
            int nResult = DoeUtils.GetHashCodeByProperties(this);
            return nResult;
        }
        #endregion
        #endregion

        #region operator ==
        /// <summary>
        /// Compares contents through the static Equals, so two separate instances with the same
        /// settings are equal.
        /// </summary>
        public static bool operator ==(DBMailAccountData dbMailAccountDataSource,
            DBMailAccountData dbMailAccountDataTarget)
        {
            return Equals(dbMailAccountDataSource, dbMailAccountDataTarget);
        }
        #endregion

        #region operator !=
        public static bool operator !=(DBMailAccountData dbMailAccountDataSource,
            DBMailAccountData dbMailAccountDataTarget)
        {
            return !(dbMailAccountDataSource == dbMailAccountDataTarget);
        }
        #endregion
        #endregion Compare
        #endregion Compare Object

        #region --- Clone ---
        #region ICloneable Members

        /// <summary>
        /// The ICloneable result is whatever CloneDeep produces.
        /// </summary>
        public object Clone()
        {
            return CloneDeep();
        }

        #endregion
        #endregion --- Clone ---



        #region Properties Utils
        /// <summary>
        /// Without bForceCheck, an empty confirmation also passes, so a password typed before its
        /// confirmation is not flagged yet. Example: Password "x" with confirmation "" returns true
        /// unforced and false forced. The same outcome goes to both properties: null when they
        /// pass, otherwise one shared exception.
        /// </summary>
        public bool CheckPasswordAndConfirmation(bool bForceCheck)
        {
            string[] arProperties = new string[] { Password_PropertyName, PasswordConfirmation_PropertyName };
            // Ordinal comparison is case-sensitive; two nulls compare equal, but null and an empty
            // string do not.
            bool bCheckPasswordAndConfirmation = (0 == string.CompareOrdinal(Password, PasswordConfirmation));
            if (!bForceCheck)
            {
                bCheckPasswordAndConfirmation = bCheckPasswordAndConfirmation || string.IsNullOrEmpty(PasswordConfirmation);
            }
            IgnoredException ex = bCheckPasswordAndConfirmation ? null : new IgnoredException(Global.GetString(typeof(DBMailAccountData), "The password and confirm password fields do not match.", new object[0]));
            foreach (string sProperty in arProperties)
            {
                InvalidValue(sProperty, ex);
            }
            return bCheckPasswordAndConfirmation;
        }
        #endregion Properties Utils
	}
}
