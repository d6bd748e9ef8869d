/*
 * Property-grid model of Database Mail settings. It holds six general settings, such as retry
 * attempts and logging level, plus hidden tables and dictionaries of profiles, accounts and users.
 * Equality is value-based, all of it through Compare. Compare first checks properties by
 * reflection, skipping names marked CompareIgnore, then checks each hidden collection in turn and
 * stops at the first difference. CloneDeep builds on the base copy by copying every table and
 * cloning each account entry. Default and ResetToToadDefaultValues provide two different starting
 * sets of values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using SM = System.Windows.Forms;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.GlobalizedProperties;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.DBMail
{
	/// <summary>
	/// Contains data for Database Mail.
	/// </summary>
	public sealed class DBMailData : BaseGlobalizedObject , ICloneable
	{
		/// <summary>
		/// Creates an instance of the DBMailData.
		/// </summary>
		public DBMailData()
		{
			// Tells the base class to treat every property as visible and editable unless
			// overridden.
			DefaultVisible= true;
			DefaultEditable= true;
		}

		#region Properties
        /// <summary>
        /// Defaults properties
        /// </summary>
        [Browsable(false)]
        public static DBMailData Default
        {
            // Returns a new instance on each read. Only the logging level moves from the field
            // default Normal to Extended, and the numeric settings stay 0.
            get 
            {
                return new DBMailData   { 
                                            LogginLevel = EnumLoggingLevelDBMail.Extended
                                        }; 
            }
        }


		/// <summary>
		/// Shared across all instances and filled on first access by reflecting over DBMailData. It
		/// lists the public instance properties whose CompareIgnore value is true, such as the
		/// hidden tables marked below.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        private static IList<string> CompareIgnorePropertiesNames_DBMailData
        {
            get 
            {
                if (s_ilstCompareIgnorePropertiesNames_DBMailData == null)
    			{
    				s_ilstCompareIgnorePropertiesNames_DBMailData = AttributesUtils.GetIgnoredPropertyNames(typeof(DBMailData));
    			}

    			return s_ilstCompareIgnorePropertiesNames_DBMailData;
            }
        }
        private static IList<string> s_ilstCompareIgnorePropertiesNames_DBMailData = null;

        /// <summary>
        /// Each instance points at the shared static list instead of reflecting again.
        /// </summary>
        private IList<string> _ilstCompareIgnorePropertiesNames = null;
		/// <summary>
		/// The names of the properties that should be ignored during properties comparison.
		/// </summary>
		[CompareIgnore]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override IList<string> CompareIgnorePropertiesNames
		{
			get
			{
				if (_ilstCompareIgnorePropertiesNames == null)
					_ilstCompareIgnorePropertiesNames = CompareIgnorePropertiesNames_DBMailData;

				return _ilstCompareIgnorePropertiesNames;
			}
		} // CompareIgnorePropertiesNames

        #region HideByDefaultProperties

        [Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[CompareIgnore]
		public System.Data.DataTable Profiles
		{
			get{return dtProfiles;}
			set{dtProfiles=value;}
		}private DataTable dtProfiles;

        [Browsable(false)]
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [CompareIgnore]
        public Dictionary<Int32, System.Data.DataTable> ProfilesAccounts
        {
            get { return dicndtProfilesAccounts; }
            set { dicndtProfilesAccounts = value; }
        }
        private Dictionary<Int32, System.Data.DataTable> dicndtProfilesAccounts;

		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[CompareIgnore]
		public System.Data.DataTable Accounts
		{
			get{return dtAccounts;}
			set{dtAccounts=value;}
		}private DataTable dtAccounts;

        [Browsable(false)]
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [CompareIgnore]
        public Dictionary<Int32, DBMailAccountData> AccountsData
        {
            get { return dicndtAccountsData; }
            set { dicndtAccountsData = value; }
        }
        private Dictionary<Int32, DBMailAccountData> dicndtAccountsData;

		#endregion

		#region HideProperties

		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[CompareIgnore]
		public System.Data.DataTable Users
		{
			get{return dtUsers;}
			set{dtUsers=value;}
		}private DataTable dtUsers;

		/// <summary>
		/// Not marked [CompareIgnore], so its name is not in the ignore list that Compare passes to
		/// EqualsByProperties.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public Dictionary<SqlBinary,DataTable> UsersProfiles
		{
			get{return dicsqlbindtUsersProfiles;}
			set{dicsqlbindtUsersProfiles=value;}
		}
        private Dictionary<SqlBinary, System.Data.DataTable> dicsqlbindtUsersProfiles;

		#endregion

		#region Visible/Browsable

        private Int32 nRetryAttemptsNumber;
        [GlobalizedCategory(" General")]
		[PropertyOrder(10)]
        [GlobalizedName("Account retry attempts")]
		public Int32 RetryAttemptsNumber
		{
			get{return nRetryAttemptsNumber;}
			set{nRetryAttemptsNumber=value;}
		}

        private Int32 nRetryDelay;
        [GlobalizedName("Account retry delay (sec)")]
		[PropertyOrder(20)]
        [GlobalizedCategory(" General")]
		public Int32 RetryDelay
		{
			get{return nRetryDelay;}
			set{nRetryDelay=value;}
		}

        private Int32 nMaxFileSize;
        [GlobalizedName("Maximum file size (bytes)")]
        [GlobalizedCategory(" General")]
		[PropertyOrder(30)]
		public Int32 MaxFileSize
		{
			get{return nMaxFileSize;}
			set{nMaxFileSize=value;}
		}

        private String sProhibitedFileExtentions;
		[PropertyOrder(40)]
        [GlobalizedName("Prohibited attachment file extentions")]
        [GlobalizedCategory(" General")]
		public String ProhibitedFileExtentions
		{
			get{return sProhibitedFileExtentions;}
			set{sProhibitedFileExtentions=value;}
		}

        private Int32 nMinExecuteLifetime;
        [GlobalizedName("Database mail executable minimum lifetime (sec)")]
		[PropertyOrder(50)]
        [GlobalizedCategory(" General")]
		public Int32 MinExecuteLifetime
		{
			get{ return nMinExecuteLifetime;}
			set{nMinExecuteLifetime=value;}
		}

        /// <summary>
        /// The field starts at Normal, while Default and ResetToToadDefaultValues both set
        /// Extended.
        /// </summary>
        private EnumLoggingLevelDBMail enumLoggingLevelDBMail = EnumLoggingLevelDBMail.Normal;
        [GlobalizedName("Logging level")]
        [GlobalizedCategory(" General")]
		[PropertyOrder(60)]
		public EnumLoggingLevelDBMail LogginLevel
		{
			get {return enumLoggingLevelDBMail;}
			set {enumLoggingLevelDBMail=value;}
		}

		#endregion

		#endregion

		#region Methods

        /// <summary>
        /// Set to default value
        /// </summary>
        public void ResetToToadDefaultValues()
        {
            // Overwrites only the six general settings and leaves the tables and dictionaries
            // untouched.
            this.RetryAttemptsNumber = 1;
            this.RetryDelay = 5000;
            this.MaxFileSize = 1000000;
            this.ProhibitedFileExtentions = "exe,dll,vbs,js";
            this.MinExecuteLifetime = 600;
            this.LogginLevel = EnumLoggingLevelDBMail.Extended;
        }

        /// <summary>
        /// Each stage returns as soon as equality fails, so later collections are read only when
        /// earlier ones match. Profiles and Accounts must compare as 0. For example, two instances
        /// with identical settings still differ when one Users table holds a modified row.
        /// </summary>
        public static bool Compare(DBMailData dbMailData1, DBMailData dbMailData2)
        {
            //Check all properties except : 
            //CompareIgnorePropertiesNames
            bool bEqual= DoeUtils.EqualsByProperties(dbMailData1, dbMailData2, CompareIgnorePropertiesNames_DBMailData);

            //Compare dtProfiles
            if (!bEqual)
                return bEqual;
            bEqual = (0 == DoeUtils.Compare(dbMailData1.Profiles, dbMailData2.Profiles));

            //Compare dtAccounts
            if (!bEqual)
                return bEqual;
            bEqual= (0 == DoeUtils.Compare(dbMailData1.Accounts, dbMailData2.Accounts) );

            
            //Compare dtUsers 
            if (!bEqual)
                return bEqual;
            // Users content is not compared. Equality here needs both tables to report no row in
            // the combined Added, Deleted or Modified state mask.
            bEqual = (true != DoeUtils.HasRowWState(dbMailData1.Users, DataRowState.Added | DataRowState.Deleted | DataRowState.Modified)) && 
                     (true != DoeUtils.HasRowWState(dbMailData2.Users, DataRowState.Added | DataRowState.Deleted | DataRowState.Modified));
            
            //Compare dicProfilesAccounts
            int nDiffrValue;
            if (!bEqual)
                return bEqual;
            // Each pair of profile-account tables counts as equal when DoeUtils.Compare returns 0.
            bEqual= DoeUtils.Compare(dbMailData1.ProfilesAccounts, dbMailData2.ProfilesAccounts,
                                                                  (DataTable tvalue1Par, DataTable tvalue2Par) => 
                                                                  (0==DoeUtils.Compare(tvalue1Par, tvalue2Par) ), out nDiffrValue);

            //Compare dicAccountsData
            if (!bEqual)
                return bEqual;
            // Account entries are matched by key and compared with DoeUtils.Compare, with 0
            // meaning equal.
            bEqual = DoeUtils.Compare(dbMailData1.AccountsData, dbMailData2.AccountsData,
                                                                  (DBMailAccountData tvalue1Par, DBMailAccountData tvalue2Par) =>
                                                                  (0 == DoeUtils.Compare(tvalue1Par, tvalue2Par)), out nDiffrValue);
            
            return bEqual;
        }

		/// <summary>
		/// A static overload with DBMailData parameters, used by operator ==, that simply forwards
		/// to Compare.
		/// </summary>
		public static bool Equals(DBMailData dbMailDataSource, DBMailData dbMailDataTarget)
		{	
			return Compare(dbMailDataSource,dbMailDataTarget);
		}
		
		public bool Equals(DBMailData dbMailData)
		{	
			return Compare(this,dbMailData);
		}
				
		/// <summary>
		/// A null argument or an object of any other type gives false before Compare is reached.
		/// </summary>
		public override bool Equals (object odbMailData)
		{
			bool bEqual= false;
			DBMailData dbMailData= odbMailData as DBMailData ;
			bEqual= (null != dbMailData);
			if(bEqual)
				bEqual= Equals(dbMailData);
			
			return bEqual;
		}
		public override int GetHashCode()
		{
			// The hash is derived from property values, which keeps it in line with the
			// property-based equality.
			int nHashCode= DoeUtils.GetHashCodeByProperties(this);
			return nHashCode;
		}

		/// <summary>
		/// With two DBMailData operands, Equals binds to the static overload above, so == always
		/// ends up in Compare.
		/// </summary>
		public static bool operator ==(DBMailData dbMailDataSource, DBMailData dbMailDataTarget)
		{
			return Equals(dbMailDataSource,dbMailDataTarget);
		}
		public static bool operator !=(DBMailData dbMailDataSource, DBMailData dbMailDataTarget)
		{
			// Uses the overloaded == above, so != is exactly the negation of Compare.
			return !(dbMailDataSource==dbMailDataTarget);
		}

		/// <summary>
		/// Creates a clone of the current instance.
		/// </summary>
		/// <returns></returns>
		public object Clone () 
		{
			// ICloneable callers get the same deep copy as CloneDeep, typed as object.
			return CloneDeep();
		}

		public override BaseGlobalizedObject CloneDeep()
		{
			// The base copy comes first, and then each table is replaced with DataTable.Copy,
			// which copies structure and rows.
			DBMailData clone= (DBMailData)base.CloneDeep();
        	clone.Profiles = this.Profiles==null ? null : this.Profiles.Copy();
        	
        	if(ProfilesAccounts==null)
				clone.ProfilesAccounts=null;
			else
			{
				// Each value table is copied, so every ProfilesAccounts value must be non-null.
				clone.ProfilesAccounts= new Dictionary<Int32, System.Data.DataTable>(this.ProfilesAccounts.Count);
				foreach(KeyValuePair<Int32, System.Data.DataTable> kvpProfileAccounts in this.ProfilesAccounts)
				{
					clone.ProfilesAccounts.Add(kvpProfileAccounts.Key, kvpProfileAccounts.Value.Copy());
				}
			}
            
            clone.Accounts = this.Accounts==null ? null : this.Accounts.Copy();
            if(AccountsData==null)
				clone.AccountsData=null;
			else
			{
				clone.AccountsData= new Dictionary<Int32, DBMailAccountData>(this.AccountsData.Count);
				foreach(KeyValuePair<Int32, DBMailAccountData> kvpAccountData in this.AccountsData)
				{
                    // Each account is deep-cloned through its own CloneDeep and cast back to
                    // DBMailAccountData.
                    clone.AccountsData.Add(kvpAccountData.Key, (DBMailAccountData)kvpAccountData.Value.CloneDeep());
				}
			}

            clone.Users = this.Users == null ? null : this.Users.Copy();
			return clone;
		}

		#endregion
	}

}
