/*
 * Holds the settings of a SQL Server Agent operator for display and editing in a property grid,
 * loads them from the server, and turns them into an msdb stored-procedure call. The constructor
 * stores the connection handle and the action, then runs LoadProperties. For Alter it snapshots
 * the loaded values as the "original", so later scripting emits only parameters that differ from
 * it. For CreateLike only the source name is copied, which lets IsOperatorNameCorrect demand a new
 * name. Changing setters raise OnPropertiesUpdated through notifyAboutChanges, except those for
 * test addresses, alerts and jobs. GetScript builds the operator statement, and the parameterless
 * overload then reloads alert assignments and appends their scripts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Collections.Specialized;
using System.Drawing.Design;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Operators;
using Quest.Toad.SqlServer.Trl;
using Quest.FastData;
using Quest.Toad.Doe;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Filter;
using Quest.Toad.Notification;
using Quest.Toad.Trl;
using System.Windows.Forms;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Operators
{
	/// <summary>
	/// Settings for SQL Server Agent notification system
	/// </summary>
	[RelatedPropertiesPair( "TestEmailPagerAddress", "EmailPagerAddress" )]
	[RelatedPropertiesPair( "TestEmailAddress", "EmailAddress" )]
    public sealed class OperatorProperties : BaseGlobalizedObject
    {
		#region Fields

      /// <summary>
      /// Length of calculations
      /// </summary>
      public const int InitialScriptLength = 1024;

		/// <summary>
		/// Represents link to Itrl, which used by Currently Selected Operator
		/// </summary>
		private ITrl _itrl;

		/// <summary>
		/// The structure, which holds all values of <see cref="OperatorProperties">Operator Properties</see>
		/// </summary>
		private OperatorPropertiesStruct _operatorPropertiesStruct = OperatorPropertiesStruct.Default ;

		/// <summary>
		/// The structure, which holds all original values of <see cref="OperatorProperties">Operator Properties</see>
		/// </summary>
		private OperatorPropertiesStruct _operatorPropertiesStructOriginal = OperatorPropertiesStruct.Default ;

		/// <summary>
		/// Represents Action Type, what to do
		/// </summary>
		private EnumActionType _actionType = EnumActionType.Create ;

		/// <summary>
		/// Represents E-mail address for test Notification
		/// </summary>
		private string _sTestEmailAddress = string.Empty ;

		/// <summary>
		/// Represents pager address for test Notification
		/// </summary>
		private string _sTestEmailPagerAddress = string.Empty ;

		/// <summary>
		/// Represents Net Send address for test Notification
		/// </summary>
		private string _sTestNetSendAddress = string.Empty ;

		/// <summary>
		/// Represnets read-only label for Net Send text box
		/// </summary>
		private string _TestNetSendAddressReadOnly = string.Empty ;

		/// <summary>
		/// Represents read-only label for e-mail address
		/// </summary>
		private string _TestEmailAddressOnly = string.Empty ;

		/// <summary>
		/// Represents read-only label for email pager address
		/// </summary>
		private string _TestEmailPagerAddressOnly = string.Empty ;

		#endregion
		#region Properties

		#region General

		/// <summary>
		/// Returns the handle passed to the constructor. LoadProperties, the Load methods,
		/// CreateNotifications and the script guard all read its Location and Connection from here.
		/// </summary>
		[Browsable( false )]
		public ITrl ITrlVal
		{
			get
			{
				return _itrl ;
			}
		}

		/// <summary>
		/// Set once in the constructor and read-only afterwards. It decides whether LoadProperties
		/// reads from the server, which rows CalculateVisible shows, and whether GetScriptCreate
		/// calls sp_add_operator or sp_update_operator.
		/// </summary>
		[Browsable(false)]
		public EnumActionType ActionType
		{
			get
			{
				return _actionType;
			}
		}

		[Browsable(false)]
		public string OperatorName
		{
			get
			{
				return _operatorPropertiesStruct.OperatorName;
			}
			set
			{
				// Only a real change raises OnPropertiesUpdated, so assigning an unchanged name
				// does not raise the event. The same compare-then-notify pattern is used by every
				// notifying setter below.
				if( _operatorPropertiesStruct.OperatorName != value )
				{
					_operatorPropertiesStruct.OperatorName = value;

					notifyAboutChanges();
				}
			}
		}

		[Browsable( false )]
		public bool IsOperatorNameCorrect
		{
			get
			{
                // Create and Alter always pass. CreateLike passes only when the name differs from
                // the source operator's name, which the constructor copied into the original.
                // String.Equals here is case-sensitive, so "Op1" and "op1" count as different.
                return ( _actionType != EnumActionType.CreateLike ) || ( !_operatorPropertiesStruct.OperatorName.Equals( _operatorPropertiesStructOriginal.OperatorName ) ) ;
			}
		}

		#endregion
		[Browsable(false)]
		public bool ActiveAlways
		{
			get
			{
				// Not loaded from the server directly: LoadProperties derives it from the pager
				// days and windows. When it is true, GetScriptCreate ignores the stored day and
				// time values and writes a full-day window for every day.
				return _operatorPropertiesStruct.ActiveAlways;
			}
			set
			{
				if (_operatorPropertiesStruct.ActiveAlways != value)
				{
					_operatorPropertiesStruct.ActiveAlways = value;

					notifyAboutChanges();
				}
			}
		}
		#region Days

		[Browsable(false)]
		public DateTime WeekdayPagerStartTime
		{
			get
			{
				// Pager times are stored as DateTime values on 1 January of year 1. Only the time
				// of day carries meaning, as LoadProperties shows when it builds them from spans.
				return _operatorPropertiesStruct.WeekdayPagerStartTime;
			}
			set
			{
				if (_operatorPropertiesStruct.WeekdayPagerStartTime != value)
				{
					_operatorPropertiesStruct.WeekdayPagerStartTime = value;

					notifyAboutChanges();
				}
			}
		}

		[Browsable(false)]
		public DateTime WeekdayPagerEndTime
		{
			get
			{
				return _operatorPropertiesStruct.WeekdayPagerEndTime;
			}
			set
			{
				if (_operatorPropertiesStruct.WeekdayPagerEndTime != value)
				{
					_operatorPropertiesStruct.WeekdayPagerEndTime = value;

					notifyAboutChanges();
				}
			}
		}

		[Browsable(false)]
		public DateTime SaturdayPagerStartTime
		{
			get
			{
				return _operatorPropertiesStruct.SaturdayPagerStartTime;
			}
			set
			{
				if (_operatorPropertiesStruct.SaturdayPagerStartTime != value)
				{
					_operatorPropertiesStruct.SaturdayPagerStartTime = value;

					notifyAboutChanges();
				}
			}
		}

		[Browsable(false)]
		public DateTime SaturdayPagerEndTime
		{
			get
			{
				return _operatorPropertiesStruct.SaturdayPagerEndTime;
			}
			set
			{
				if (_operatorPropertiesStruct.SaturdayPagerEndTime != value)
				{
					_operatorPropertiesStruct.SaturdayPagerEndTime = value;

					notifyAboutChanges();
				}
			}
		}

		[Browsable(false)]
		public DateTime SundayPagerStartTime
		{
			get
			{
				return _operatorPropertiesStruct.SundayPagerStartTime;
			}
			set
			{
				if (_operatorPropertiesStruct.SundayPagerStartTime != value)
				{
					_operatorPropertiesStruct.SundayPagerStartTime = value;

					notifyAboutChanges();
				}
			}
		}

		[Browsable(false)]
		public DateTime SundayPagerEndTime
		{
			get
			{
				return _operatorPropertiesStruct.SundayPagerEndTime;
			}
			set
			{
				if (_operatorPropertiesStruct.SundayPagerEndTime != value)
				{
					_operatorPropertiesStruct.SundayPagerEndTime = value;

					notifyAboutChanges();
				}
			}
		}

		[Browsable( false )]
		public EnumDayOfWeek PagerDays
		{
			get
			{
				// GetScriptCreate writes this as its integer value in @pager_days, unless
				// ActiveAlways forces EnumDayOfWeek.EveryDay.
				return _operatorPropertiesStruct.PagerDays;
			}
			set
			{
				if (_operatorPropertiesStruct.PagerDays != value)
				{
					_operatorPropertiesStruct.PagerDays = value;

					notifyAboutChanges();
				}
			}
		}

		#endregion


		#region Settings
		/// <summary>
		/// Name of the property
		/// </summary>
	 
		[GlobalizedCategory( " Settings" ),
		GlobalizedName( "Enabled" ),
		Editor( typeof( BoolEditor ), typeof( UITypeEditor ) ),
		TypeConverter( typeof( BoolConverter ) ),
		PropertyOrder( 10 ) ]
		public bool OperatorEnabled
		{
			get
			{
				return _operatorPropertiesStruct.OperatorEnabled;
			}
			set
			{
				if (_operatorPropertiesStruct.OperatorEnabled != value)
				{
					// Compared against the original in GetScriptCreate. @enabled is written only
					// when this value differs from the baseline.
					_operatorPropertiesStruct.OperatorEnabled = value;

					notifyAboutChanges();
				}
			}
		}
		#endregion


		#region Email

		/// <summary>
		/// Name of the property
		/// </summary>
		[Editor( typeof( SendNotificationEditor ), typeof( UITypeEditor ) ),
		 GlobalizedCategory( "Email" ),
		 GlobalizedName( "Address" ),
		 PropertyOrder( 15 ) ]
		public string EmailAddress
		{
			get
			{
				return _operatorPropertiesStruct.EmailAddress ;
			}
			set
			{
				if( _operatorPropertiesStruct.EmailAddress != value )
				{
					_operatorPropertiesStruct.EmailAddress = value ;

					notifyAboutChanges();
				}
			}
		}

		/// <summary>
		/// Description of the property
		/// </summary>
		[GlobalizedCategory( "Email" ),
		GlobalizedName( "Test" ),
		PropertyOrder( 20 )]
		public string TestEmailAddressOnly
		{
			get
			{
                // This placeholder row takes the place of TestEmailAddress when no e-mail address
                // is set, and CalculateVisible swaps the two. Its text is always empty.
                return string.Empty ;
			}
		}

		/// <summary>
		/// Name of the property
		/// </summary>
	    [Editor(typeof(TestEmailEditor), typeof(UITypeEditor)), PropertyOrder(25)]
	    [GlobalizedCategory( "Email" ),
	    GlobalizedName( "Test" )]
	    public EditorData TestEmailAddress
		{
			get
			{
                // Each read wraps the stored test address in a new EditorData for TestEmailEditor.
                // The setter keeps only the string and raises no update event, because
                // GetScriptCreate never uses test addresses.
                return new EditorData( _sTestEmailAddress ) ;
			}
			set
			{
                if( _sTestEmailAddress != value.ToStringValue )
                {
                    _sTestEmailAddress = value.ToStringValue ;
                }
			}
		}

		/// <summary>
		/// Name of the property
		/// </summary>
	    [PropertyOrder(30)]
	    [GlobalizedCategory( "Email" ),
	    GlobalizedName( "Last Sent" )]
	    public DateTime LastEmail
		{
			get
			{
				// Filled by LoadProperties. CalculateEditable makes it read-only, and
				// CalculateVisible hides it unless the action is Alter. GetScriptCreate never
				// writes it.
				return _operatorPropertiesStruct.LastEmail;
			}
			set
			{
                if( _operatorPropertiesStruct.LastEmail != value )
				{
                    _operatorPropertiesStruct.LastEmail = value ;

                    notifyAboutChanges() ;
				}
			}
		} 
		#endregion


		#region NetSend

		/// <summary>
		/// Name of the property
		/// </summary>
        [PropertyOrder(35),
            GlobalizedCategory( "Net Send" ),
            GlobalizedName( "Address" )]
		public string NetSendAddress
		{
			get
			{
				return _operatorPropertiesStruct.NetSendAddress;
			}
			set
			{
				if (_operatorPropertiesStruct.NetSendAddress != value)
				{
					_operatorPropertiesStruct.NetSendAddress = value;

					notifyAboutChanges();
				}
			}
		}

		/// <summary>
		/// Name of the property
		/// </summary>
		[Editor( typeof( TestNetSendEditor ), typeof( UITypeEditor ) ),
		PropertyOrder( 36 ),
		GlobalizedCategory( "Net Send" ),
		GlobalizedName( "Test" )]
		public EditorData TestNetSendAddress
		{
			get
			{
				// Same wrapping as TestEmailAddress. It is shown only when NetSendAddress is
				// non-empty.
				return new EditorData( _sTestNetSendAddress );
			}
			set
			{
				if( _sTestNetSendAddress != value.ToStringValue )
				{
					_sTestNetSendAddress = value.ToStringValue;
				}
			}
		}

		/// <summary>
		/// Description of the property
		/// </summary>
		[GlobalizedCategory( "Net Send" ),
		GlobalizedName( "Test" ),
		PropertyOrder( 37 )]
		public string TestNetSendAddressReadOnly
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Name of the property
		/// </summary>
	    [PropertyOrder(50)]
	    [GlobalizedCategory( "Net Send" ),
	    GlobalizedName( "Last Sent" )]

		public DateTime LastNetSend
		{
			get
			{
				return _operatorPropertiesStruct.LastNetSend;
			}
			set
			{
                if( _operatorPropertiesStruct.LastNetSend != value )
				{
                    _operatorPropertiesStruct.LastNetSend = value ;

                    notifyAboutChanges() ;
				}
			}
		} 
		#endregion


		#region EmailPagerSend

		/// <summary>
		/// Name of the property
		/// </summary>
        [Editor(typeof(SendNotificationEditor), typeof(UITypeEditor)), 
            GlobalizedCategory( "Pager Email Send" ),
            GlobalizedName( "Address" ),
		PropertyOrder( 55 )]
		public string EmailPagerAddress
		{
			get
			{
				// Scripted as @pager_address. It is written whenever it is non-empty, or when it
				// was cleared relative to the original.
				return _operatorPropertiesStruct.EmailPagerAddress;
			}
			set
			{
				if (_operatorPropertiesStruct.EmailPagerAddress != value)
				{
					_operatorPropertiesStruct.EmailPagerAddress = value;

					notifyAboutChanges();
				}
			}
		}

		/// <summary>
		/// Description of the property
		/// </summary>
		[GlobalizedCategory( "Pager Email Send" ),
		GlobalizedName( "Test" ),
		PropertyOrder( 56 ) ]
		public string TestEmailPagerAddressOnly
		{
			get
			{
                return string.Empty;
			}
		}

		/// <summary>
		/// Name of the property
		/// </summary>
        [GlobalizedCategory( "Pager Email Send" ),
        GlobalizedName( "Test" ),
		Editor(typeof(TestEmailEditor), typeof(UITypeEditor)), PropertyOrder(57)]
		public EditorData TestEmailPagerAddress
		{
			get
			{
                // Wraps the pager test address for TestEmailEditor. The setter stores only the
                // string and notifies nothing.
                return new EditorData( _sTestEmailPagerAddress ) ;
			}
			set
			{
                if( _sTestEmailPagerAddress != value.ToStringValue )
                {
                    _sTestEmailPagerAddress = value.ToStringValue ;
                }
			}
		}

   		/// <summary>
		/// Name of the property
		/// </summary>
        [GlobalizedCategory( "Pager Email Send" ),
        GlobalizedName( "Last Sent" ),
		PropertyOrder( 70 )]
		public DateTime LastEmailPager
		{
			get
			{
				return _operatorPropertiesStruct.LastEmailPager;
			}
			set
			{
				if (_operatorPropertiesStruct.LastEmailPager != value)
				{
                    _operatorPropertiesStruct.LastEmailPager = value ;

                    notifyAboutChanges() ;
				}
			}
		} 
		#endregion


		#region Alerts and Jobs

		/// <summary>
		/// Name of the property
		/// </summary>
		[Browsable( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public List<AlertUseOperatorPropertiesStruct> Alerts
		{
			get
			{
				// Replaced as a whole by LoadAlerts. Its setter does not notify, and
				// IsCreateOrAlterNeed excludes it when checking for changes.
				return _operatorPropertiesStruct.Alerts;
			}
			set
			{
				if( _operatorPropertiesStruct.Alerts != value )
				{
					_operatorPropertiesStruct.Alerts = value;
				}
			}
		}

		/// <summary>
		/// Name of the property
		/// </summary>
		[Browsable( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public List<JobUseOperatorPropertiesStruct> Jobs
		{
			get
			{
				// Replaced as a whole by LoadJobs, which may leave it null. Like Alerts, it raises
				// no event and takes no part in the change check.
				return _operatorPropertiesStruct.Jobs;
			}
			set
			{
				if( _operatorPropertiesStruct.Jobs != value )
				{
					_operatorPropertiesStruct.Jobs = value;
				}
			}
		} 


		#endregion

		#endregion


		#region Constructors

		public OperatorProperties( ITrl itrl, EnumActionType actionType )
		{
			// These base defaults make every row visible and editable until CalculateVisible and
			// CalculateEditable narrow them.
			DefaultVisible = true;
			DefaultEditable = true;
			_itrl = itrl;
			_actionType = actionType;

			// Loading goes through the property setters, so each loaded value raises the update
			// event. For Create nothing is read, and the current values stay at
			// OperatorPropertiesStruct.Default.
			LoadProperties();

			if( ActionType == EnumActionType.CreateLike )
			{
				// For CreateLike only the name is copied. The other original fields keep their
				// defaults, so GetScriptCreate compares the loaded values against defaults and
				// writes whatever differs from them.
				_operatorPropertiesStructOriginal.OperatorName = _operatorPropertiesStruct.OperatorName;
			}

			if( _actionType == EnumActionType.Alter )
			{
				// For Alter the baseline becomes the CloneDeep result of the loaded values.
				// IsCreateOrAlterNeed and GetScriptCreate detect the user's edits by comparing
				// against it.
				_operatorPropertiesStructOriginal = _operatorPropertiesStruct.CloneDeep() ;
			}
		} 
		#endregion


		#region Public methods

		/// <summary>
		/// Implement this method to perform specific initial visibility calculation.
		/// </summary>
		protected override void CalculateVisible()
		{
			// Last-sent timestamps come from an existing operator, so they are hidden for Create
			// and CreateLike.
			if( ActionType != EnumActionType.Alter )
			{
				SetVisible( "LastEmail", false );
				SetVisible( "LastNetSend", false );
				SetVisible( "LastEmailPager", false );
			}

			// Populate the Net Send test fields depending on values present
			if( string.IsNullOrEmpty( NetSendAddress ) )
			{
				// Each channel shows exactly one of its two test rows. With no address, the
				// read-only placeholder is shown and the test editor is hidden.
				SetVisible( "TestNetSendAddressReadOnly", true );
				SetVisible( "TestNetSendAddress", false );
			}
			else
			{
				SetVisible( "TestNetSendAddressReadOnly", false );
				SetVisible( "TestNetSendAddress", true );
			}

			// Populate the E-mail test fields depending on values present
			if( string.IsNullOrEmpty( EmailAddress ) )
			{
				// Same swap for e-mail: the TestEmailEditor row appears only once an e-mail
				// address exists.
				SetVisible( "TestEmailAddressOnly", true );
				SetVisible( "TestEmailAddress", false );
			}
			else
			{
				SetVisible( "TestEmailAddressOnly", false );
				SetVisible( "TestEmailAddress", true );
			}

			// Populate the email pager test fields depending on values present
			if( string.IsNullOrEmpty( EmailPagerAddress ) )
			{
				// Same swap for the pager e-mail address.
				SetVisible( "TestEmailPagerAddressOnly", true );
				SetVisible( "TestEmailPagerAddress", false );
			}
			else
			{
				SetVisible( "TestEmailPagerAddressOnly", false );
				SetVisible( "TestEmailPagerAddress", true );
			}
		}

		/// <summary>
		/// Implement this method to perform specific initial editability calculation.
		/// </summary>
		protected override void CalculateEditable()
		{
			// These are history values read from the server, so they are always read-only,
			// whatever the action.
			SetEditable( "LastEmail", false );
			SetEditable( "LastNetSend", false );
			SetEditable( "LastEmailPager", false );
		}

		/// <summary>
		/// This method is used to load Operator Properties
		/// </summary>
        public void LoadProperties() 
        {
            // Create has nothing on the server to read. The current values keep the defaults set
            // in the field initializer.
            if (_actionType != EnumActionType.Create) 
            {
                // Properties are read from the "/PROPERTIES" child of this operator's location,
                // over the same connection.
                OperatorPropertiesTrl operatorPropertiesTrl = new OperatorPropertiesTrl(_itrl.Location + "/PROPERTIES", _itrl.Connection);

                OperatorName = operatorPropertiesTrl.OperatorName;
				OperatorEnabled = operatorPropertiesTrl.Enabled;
                EmailAddress = operatorPropertiesTrl.EmailAddress;
                EmailPagerAddress = operatorPropertiesTrl.PagerAddress;
                NetSendAddress = operatorPropertiesTrl.NetSendAddress;

                LastEmail = operatorPropertiesTrl.LastEmailed;
                LastEmailPager = operatorPropertiesTrl.LastPaged;
                LastNetSend = operatorPropertiesTrl.LastNetSend;

                PagerDays = operatorPropertiesTrl.PagerDays;

                // The server values are added as time spans to midnight of 1 January of year 1,
                // giving DateTimes whose time of day is the window. For example, a span of 8:30
                // becomes 0001-01-01 08:30.
                WeekdayPagerStartTime = new DateTime( 1, 1, 1, 0, 0, 0 ) + operatorPropertiesTrl.WeekdayPagerStartTime;
                WeekdayPagerEndTime = new DateTime( 1, 1, 1, 0, 0, 0 ) + operatorPropertiesTrl.WeekdayPagerEndTime;
                SaturdayPagerStartTime = new DateTime( 1, 1, 1, 0, 0, 0 ) + operatorPropertiesTrl.SatPagerStartTime;
                SaturdayPagerEndTime = new DateTime( 1, 1, 1, 0, 0, 0 ) + operatorPropertiesTrl.SatPagerEndTime;
                SundayPagerStartTime = new DateTime( 1, 1, 1, 0, 0, 0 ) + operatorPropertiesTrl.SunPagerStartTime;
                SundayPagerEndTime = new DateTime( 1, 1, 1, 0, 0, 0 ) + operatorPropertiesTrl.SunPagerEndTime;

                // This must run after the days and windows are loaded. It is true only when all
                // days are selected and each of the three windows spans exactly
                // DateTimeFormat.Time24Hours. That matches the window GetScriptCreate writes for
                // ActiveAlways: start at TimeZero, end at TimeZero plus Time24Hours.
                ActiveAlways = PagerDays == EnumDayOfWeek.EveryDay 
                    && WeekdayPagerEndTime - WeekdayPagerStartTime == DateTimeFormat.Time24Hours
                    && SaturdayPagerEndTime - SaturdayPagerStartTime == DateTimeFormat.Time24Hours
                    && SundayPagerEndTime - SundayPagerStartTime == DateTimeFormat.Time24Hours
                    ;
            }
        } 

		/// <summary>
		/// This method is used to load Alerts
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000")]
		public void LoadAlerts( string sOperatorNameToCheck )
		{
            // The list is cleared first, so it is rebuilt from nothing on every call.
            Alerts = null;
			// Reads the alert-to-operator rows for the whole connection. It does not filter by the
			// requested operator.
			OperatorAlertsListTrl operatorAlertsListTrl = OperatorAlertsListTrl.GetOperatorAlertsListTrl( _itrl.Connection );

			FastTable fastTable = operatorAlertsListTrl.FastTable;

			string sAlertName = null;
			string sAlertOperatorName = null;

			// Column positions are looked up once by name, then used for every row.
			int nNameColumnId = fastTable.Columns.IndexOf( "Name" );
			int nAlertNameColumnId = fastTable.Columns.IndexOf( "Alert_Name" );
			int nNotificationMethodColumnId = fastTable.Columns.IndexOf( "notification_method" );

			// The capacity is the row count. The final list holds one entry per alert group, so it
			// may be shorter.
			Alerts = new List<AlertUseOperatorPropertiesStruct>( fastTable.Count );
			AlertUseOperatorPropertiesStruct alert = AlertUseOperatorPropertiesStruct.Empty;

			// r advances inside the inner do/while, not in the for header. Consecutive rows with
			// the same Alert_Name fold into one entry. For example, rows (A, op1), (A, op2), (B,
			// op1) yield two entries, A and B.
			for( int r = 0; r < fastTable.Rows.Count; )
			{
				alert = AlertUseOperatorPropertiesStruct.Default;

				FastRow fastRow = fastTable.Rows[r];
				sAlertName = (string) fastRow[nAlertNameColumnId];

				if (sAlertName == null)
					sAlertName = null;

				alert.AlertName = sAlertName;

				do
				{
					// Each row pairs an alert with one operator. Only a row whose operator name
					// matches sOperatorNameToCheck sets the channel flags. If sOperatorNameToCheck
					// is empty, every alert is still added with default flags.
					sAlertOperatorName = fastRow[nNameColumnId].ToString();

					if( !string.IsNullOrEmpty( sOperatorNameToCheck ) &&
						( DoeUtils.CompareDBObjectsNames( sOperatorNameToCheck, sAlertOperatorName ) == 0 ) )
					{
						// A missing notification_method reads as -1 and is treated as 0, so no
						// channel is flagged.
						int n = DoeUtils.ReadIntField( fastRow, nNotificationMethodColumnId,  -1 ) ;

						BitVector32 bitVector32 = n == -1 ? new BitVector32( 0 ) : new BitVector32(n);

                        // The BitVector32 indexer tests masks 1 (e-mail), 2 (pager) and 4 (Net
                        // Send). For example, method 5 sets UseEmail and UseNetSend only.
                        alert.UseEmail = bitVector32[ 0x01 ];
                        alert.UseNetSend = bitVector32[ 0x04 ];
                        alert.UseEmailPager = bitVector32[ 0x02 ];
					}

					// Advancing here moves to the next row. At the end of the table the loop
					// breaks, so the last group still reaches the Add below and the outer loop
					// then ends.
					if( ++r >= fastTable.Rows.Count )
					{
						break;
					}

					fastRow = fastTable.Rows[r];
					sAlertName = (string) fastRow[nAlertNameColumnId];

					// A null name on the next row becomes empty before it is compared with the
					// current group's name.
					if( sAlertName == null )
						sAlertName = string.Empty ;
				}
                    while( sAlertName == alert.AlertName );

				// Runs once per group, after all of that alert's rows have been consumed.
				Alerts.Add( alert );
			}
		}

		/// <summary>
		/// This method is used to load Jobs
		/// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000")]
        public void LoadJobs(string sOperatorNameToCheck)
        {
            // Jobs is reset to null first. An empty operator name then returns with Jobs left
            // null, unlike LoadAlerts, which always builds a list.
            Jobs = null;

            if( string.IsNullOrEmpty( sOperatorNameToCheck ) )
            {
        	    return;
            }
    		
			OperatorJobsListTrl operatorJobsListTrl = OperatorJobsListTrl.GetOperatorJobsListTrl( _itrl.Connection ) ;

            // The server query is filtered by the operator name. When the helper returns no
            // filter, GetFastTable is told not to apply one.
            FilterInfo filter = TrlHelper.GetServerObjectNameFilter(sOperatorNameToCheck);

            FastTable fastTable = operatorJobsListTrl.GetFastTable( filter != null, filter );

              //Job_Name, Email_Level, Net_Send_Level, Pager_Level, Operator_Id, Email_Id, Net_Send_Id, Pager_Id


            int? nEnabled = new int?( -1 );
            SqlInt32 nOperatorId = SqlInt32.Null ;

            int nJobNameColumnId = fastTable.Columns.IndexOf( CommonFieldAliases.JobName );
            int nEmailLevelColumnId = fastTable.Columns.IndexOf( CommonFieldAliases.EmailLevel );
            int nNetSendLevelColumnId = fastTable.Columns.IndexOf( CommonFieldAliases.NetSendLevel );
            int nPagerLevelColumnId = fastTable.Columns.IndexOf( CommonFieldAliases.PagerLevel );
            int nOperatorIdColumnId = fastTable.Columns.IndexOf( CommonFieldAliases.OperatorId );
            int nEmailIdColumndId = fastTable.Columns.IndexOf( CommonFieldAliases.EmailId ) ;
            int nNetSendIdColumnId = fastTable.Columns.IndexOf( CommonFieldAliases.NetSendId );
            int nPagerIdColumnId = fastTable.Columns.IndexOf( CommonFieldAliases.PagerId );

            Jobs = new List<JobUseOperatorPropertiesStruct>( fastTable.Count );
            JobUseOperatorPropertiesStruct job = JobUseOperatorPropertiesStruct.Empty;

			foreach( FastRow row in fastTable.Rows )
			{
                // A missing operator id reads as -1.
                nOperatorId = (SqlInt32)DoeUtils.ReadIntField( row, nOperatorIdColumnId, -1 );

                // Each row starts from the Default value, so channels not assigned to this
                // operator keep their default notify level.
                job = JobUseOperatorPropertiesStruct.Default;
                job.JobName = (string)row[ nJobNameColumnId ];

                if( ( job.JobName == null ) )  
					job.JobName = string.Empty ;

				// A job row carries a separate operator id for each channel. A level is taken only
				// for the channels whose id equals the row's Operator_Id. For example, Operator_Id
				// 7, Email_Id 7 and Pager_Id 3 set only EmailWhen.
				if( nOperatorId == (SqlInt32) DoeUtils.ReadIntField( row, nEmailIdColumndId, -1 ) )
				{
                    // A missing level reads as 0 and is cast directly to EnumNotifyWhen.
                    nEnabled = DoeUtils.ReadIntField( row, nEmailLevelColumnId, 0 );
                    job.EmailWhen = (EnumNotifyWhen)nEnabled.Value;
				}

				if( nOperatorId == (SqlInt32) DoeUtils.ReadIntField( row, nNetSendIdColumnId, -1 ) )
				{
                    nEnabled = DoeUtils.ReadIntField( row, nNetSendLevelColumnId, 0 );
                    job.NetSendWhen = (EnumNotifyWhen)nEnabled.Value;
				}

				if( nOperatorId == (SqlInt32) DoeUtils.ReadIntField( row, nPagerIdColumnId, -1 ) )
				{
                    nEnabled = DoeUtils.ReadIntField( row, nPagerLevelColumnId, 0 );
                    job.EmailPagerWhen = (EnumNotifyWhen)nEnabled.Value;
				}

				Jobs.Add( job );
			}
        } 

        /// <summary>
        /// Creates notification text
        /// </summary>
        /// <returns>The collection of notification info</returns>
        public NotificationInfoCollection CreateNotifications()
        {
            // The constructor's handle is reused when it already is an OperatorTrl. Otherwise a
            // TrlParser builds one of type "OPERATOR", with the current name as Schema when one is
            // set.
            OperatorTrl trl = _itrl as OperatorTrl;

            if ( trl == null )
            {
                TrlParser parser = new TrlParser ( _itrl ) ;

                parser.Type = "OPERATOR";
                if ( !string.IsNullOrEmpty( OperatorName ) )
                {
                    parser.Schema = OperatorName;
                }

                trl = parser.CreateTrl(_itrl.Connection) as OperatorTrl;
            }

            NotificationInfo notify = null;

            if ( trl != null )
            {
                // Alter reports Modified; Create and CreateLike report Created.
                notify = new NotificationInfo(
                    ActionType == EnumActionType.Alter
                    ? ObjectActivity.Modified
                    : ObjectActivity.Created, trl);
            }

            // If no OperatorTrl could be built, the collection holds a single null entry.
            return new NotificationInfoCollection(new[] {notify});
        }

        /// <summary>
        /// This method is used to get the final script
        /// </summary>
        /// <returns>Script for further compilation</returns>
        public string GetScript( StringBuilder sbScript )
        {
            // When the caller passes a buffer, text is appended to it and null is returned.
            // Otherwise a new buffer with InitialScriptLength capacity is used and its text is
            // returned.
            StringBuilder sb = ( sbScript == null ) ? new StringBuilder( InitialScriptLength ) : sbScript ;

            try
            {
                OperatorProperties.GetScript( this, sb ) ;
            }
            catch ( Exception ex )
            {
                // A scripting exception is reported through NotificationManager and not rethrown.
                // Anything already appended stays in the buffer.
                Notification.NotificationManager.Exception( this, ex, true ) ;
            }

            return ( sbScript == null ) ? sb.ToString() : null ;
        }

        /// <summary>
        /// This method is used to get the final script
        /// </summary>
        /// <returns>Script for further compilation</returns>
        public static string GetScript(
            OperatorProperties operatorProperties,
            StringBuilder sbScript )
        {
            StringBuilder sb = ( sbScript == null ) ? new StringBuilder( InitialScriptLength ) : sbScript;

            // Create and CreateLike are always scripted. An Alter with no edited fields appends
            // nothing at all.
            if( operatorProperties.IsCreateOrAlterNeed() )
            {
                if ((operatorProperties.ActionType == EnumActionType.Create) ||
                    (operatorProperties.ActionType == EnumActionType.CreateLike))
                {
                    // Only the create kinds get the IF NOT EXISTS guard, and only when that script
                    // option is on.
                    if (operatorProperties.ScriptOptions.CheckForExistenceEnabled)
                    {
                        sb.Append("IF NOT EXISTS ");
                        sb.AppendLine(ScriptUtils.GetIfExistsClause(operatorProperties._itrl));
                    }
                }

                // Writes into the shared buffer, so GetScriptCreate's return value here is null
                // and is ignored.
                GetScriptCreate(operatorProperties, sb );

                // The batch separator follows the statement when that option is enabled.
                if (operatorProperties.ScriptOptions.BatchSeparatorEnabled)
                {
                    sb.AppendLine (SqlServerSettings.Instance.BatchSeparator);
                }
            }

            return sbScript == null ? sb.ToString() : null;
        }

        /// <summary>
        /// This method is used to get SQL string for create operator
        /// </summary>
        public static string GetScriptCreate( OperatorProperties operatorProperties, StringBuilder sbScript )
        {
            // For a new always-active operator, the stored original's ActiveAlways is set false on
            // the instance itself. This makes every ActiveAlways comparison below differ, so the
            // full-day windows and days are written.
            if ( operatorProperties._actionType == EnumActionType.Create
                && operatorProperties._operatorPropertiesStruct.ActiveAlways )
            {
                operatorProperties._operatorPropertiesStructOriginal.ActiveAlways = false;
            }
			
            StringBuilder sb = ( sbScript == null ) ? new StringBuilder( InitialScriptLength ) : sbScript;
            OperatorPropertiesStruct operatorPropertiesStruct = operatorProperties._operatorPropertiesStruct ;
            OperatorPropertiesStruct operatorPropertiesStructOriginal = operatorProperties._operatorPropertiesStructOriginal ;

		    if ( operatorProperties.ActionType != EnumActionType.Alter )
		    {
		        // Create and CreateLike add the operator under the current name. DuplicateQuotas
		        // doubles quotes inside the N'...' literal.
		        sb.AppendFormat("EXEC [msdb].[dbo].[sp_add_operator] @name = N'{0}'", DoeUtils.DuplicateQuotas(operatorProperties.OperatorName));
		    }
		    else
		    {
		        // Alter addresses the operator by its original name. @new_name is added only when
		        // CompareDBObjectsNames reports a different name.
		        sb.AppendFormat("EXEC [msdb].[dbo].[sp_update_operator] @name = N'{0}'", DoeUtils.DuplicateQuotas(operatorPropertiesStructOriginal.OperatorName));

		        if( DoeUtils.CompareDBObjectsNames( operatorPropertiesStruct.OperatorName, operatorPropertiesStructOriginal.OperatorName ) != 0 )
		        {
		            sb.AppendFormat(", @new_name = N'{0}'", DoeUtils.DuplicateQuotas(operatorProperties.OperatorName));
		        }
		    }

            // @enabled is written only when it differs from the original. With a default original,
            // it is written only when it differs from the default.
            if( operatorPropertiesStruct.OperatorEnabled != operatorPropertiesStructOriginal.OperatorEnabled )
            {
		        sb.Append( ", @enabled = ") ;
				sb.Append( operatorProperties.OperatorEnabled ? "1":"0") ;
            }

		    // This is the end time used for every day while ActiveAlways is set. Start times use
		    // TimeZero.
		    DateTime time24Hours = DateTimeFormat.TimeZero + DateTimeFormat.Time24Hours;
		    // Each pager parameter follows the same rule. It is considered when ActiveAlways or
		    // that field changed; the value is forced to the full-day bound when ActiveAlways is
		    // set; it is written only if it differs from the original. For example, an Alter whose
		    // original weekday start is 08:00 and which turns ActiveAlways on writes TimeZero
		    // through DateTimeToIntTime.
		    if ( operatorPropertiesStruct.ActiveAlways
                != operatorPropertiesStructOriginal.ActiveAlways
            || operatorPropertiesStruct.WeekdayPagerStartTime
                != operatorPropertiesStructOriginal.WeekdayPagerStartTime )
		    {
		        DateTime date = (operatorProperties.ActiveAlways ? DateTimeFormat.TimeZero : operatorProperties.WeekdayPagerStartTime) ;

				if( date != operatorPropertiesStructOriginal.WeekdayPagerStartTime )
				{
			        sb.Append( ", @weekday_pager_start_time = ");
			        sb.Append(DateTimeFormat.DateTimeToIntTime(date));
				}
		    }

		    if ( operatorPropertiesStruct.ActiveAlways
                != operatorPropertiesStructOriginal.ActiveAlways
                || operatorPropertiesStruct.WeekdayPagerEndTime
                != operatorPropertiesStructOriginal.WeekdayPagerEndTime)
		    {
                // Weekday end uses the same rule, with the 24-hour bound in place of TimeZero.
                DateTime date = ( operatorProperties.ActiveAlways ? time24Hours : operatorProperties.WeekdayPagerEndTime ) ;

                if( date != operatorPropertiesStructOriginal.WeekdayPagerEndTime )
				{
			        sb.Append( ", @weekday_pager_end_time = ");
			        sb.Append(DateTimeFormat.DateTimeToIntTime(date));
				}
		    }

		    if ( operatorPropertiesStruct.ActiveAlways
                != operatorPropertiesStructOriginal.ActiveAlways
                || operatorPropertiesStruct.SaturdayPagerStartTime
                != operatorPropertiesStructOriginal.SaturdayPagerStartTime )
		    {
                DateTime date = ( operatorProperties.ActiveAlways ? DateTimeFormat.TimeZero : operatorProperties.SaturdayPagerStartTime );

                if( date != operatorPropertiesStructOriginal.SaturdayPagerStartTime )
				{
			        sb.Append(", @saturday_pager_start_time = ");
			        sb.Append(DateTimeFormat.DateTimeToIntTime( date ) );
				}
		    }

		    if ( operatorPropertiesStruct.ActiveAlways
                != operatorPropertiesStructOriginal.ActiveAlways
                || operatorPropertiesStruct.SaturdayPagerEndTime
                != operatorPropertiesStructOriginal.SaturdayPagerEndTime )
		    {
                DateTime date = ( operatorProperties.ActiveAlways ? time24Hours : operatorProperties.SaturdayPagerEndTime);

                if( date != operatorPropertiesStructOriginal.SaturdayPagerEndTime )
				{
			        sb.Append(", @saturday_pager_end_time = ");
			        sb.Append(DateTimeFormat.DateTimeToIntTime(date));
				}
		    }

		    if ( operatorPropertiesStruct.ActiveAlways
                != operatorPropertiesStructOriginal.ActiveAlways
                || operatorPropertiesStruct.SundayPagerStartTime
                != operatorPropertiesStructOriginal.SundayPagerStartTime )
		    {
                DateTime date = ( operatorProperties.ActiveAlways ? DateTimeFormat.TimeZero : operatorProperties.SundayPagerStartTime );

                if( date != operatorPropertiesStructOriginal.SundayPagerStartTime )
				{
			        sb.Append(", @sunday_pager_start_time = ");
			        sb.Append(DateTimeFormat.DateTimeToIntTime(date));
				}
		    }

		    if ( operatorPropertiesStruct.ActiveAlways
                != operatorPropertiesStructOriginal.ActiveAlways
                || operatorPropertiesStruct.SundayPagerEndTime
                != operatorPropertiesStructOriginal.SundayPagerEndTime )
		    {
                DateTime date = ( operatorProperties.ActiveAlways ? time24Hours : operatorProperties.SundayPagerEndTime );

				if( date != operatorPropertiesStructOriginal.SundayPagerEndTime )
				{
			        sb.Append(", @sunday_pager_end_time = ");
			        sb.Append(DateTimeFormat.DateTimeToIntTime(date));
				}
		    }

		    if ( operatorPropertiesStruct.ActiveAlways
                != operatorPropertiesStructOriginal.ActiveAlways
                || operatorPropertiesStruct.PagerDays
                != operatorPropertiesStructOriginal.PagerDays )
		    {
                // ActiveAlways forces EveryDay. The value is compared as an integer with the
                // original's days before @pager_days is written.
                int day = (int) (operatorProperties.ActiveAlways ? EnumDayOfWeek.EveryDay : operatorProperties.PagerDays);

				if( day != (int) operatorPropertiesStructOriginal.PagerDays )
				{
					sb.Append( ", @pager_days = ") ;
					sb.Append( day ) ;
				}
		    }

            // An address is written whenever it is non-empty, or when CompareEmails finds it
            // differs from the original. So clearing an existing address sends an empty N'' value.
            if( !string.IsNullOrEmpty( operatorProperties.EmailAddress ) || 
                DoeUtils.CompareEmails( operatorPropertiesStruct.EmailAddress, operatorPropertiesStructOriginal.EmailAddress ) != 0 )
            {
		        sb.AppendFormat(", @email_address = N'{0}'", DoeUtils.DuplicateQuotas(operatorProperties.EmailAddress));
            }

            if( !string.IsNullOrEmpty( operatorProperties.EmailPagerAddress) || 
                DoeUtils.CompareEmails( operatorPropertiesStruct.EmailPagerAddress, operatorPropertiesStructOriginal.EmailPagerAddress ) != 0 )
            {
		        sb.AppendFormat(", @pager_address = N'{0}'", DoeUtils.DuplicateQuotas(operatorProperties.EmailPagerAddress));
            }

            if( !string.IsNullOrEmpty( operatorProperties.NetSendAddress ) || 
                DoeUtils.CompareEmails( operatorPropertiesStruct.NetSendAddress, operatorPropertiesStructOriginal.NetSendAddress ) != 0 )
            {
		        sb.AppendFormat(", @netsend_address = N'{0}'", DoeUtils.DuplicateQuotas(operatorProperties.NetSendAddress));
            }

		    // Ends the single EXEC statement.
		    sb.AppendLine( ";" ) ;

            return sbScript == null ? sb.ToString() : null;
        }

        /// <summary>
        /// Generate Script
        /// </summary>
        /// <returns></returns>
        [SuppressMessage( "Microsoft.Reliability", "CA2000" )]
        public string GetScript()
        {
            // Builds a standalone script: the operator statement first, then one script per alert
            // assignment.
            StringBuilder sb = new StringBuilder();

            sb.Append( GetScript( null ) ) ;

            // Replaces Alerts with a fresh server read for the current name, discarding any alert
            // edits held in this object.
            LoadAlerts( _operatorPropertiesStruct.OperatorName );

            // Alerts are turned into grid row objects as CreateLike, and each is passed to
            // AlertUseOperatorProperties.SetUseAsNew before any scripting happens.
            IList<AlertUseOperatorProperties> updatedAlerts = OperatorNotificationsControl.SetGridList<AlertUseOperatorProperties, AlertUseOperatorPropertiesStruct>(_operatorPropertiesStruct.Alerts, EnumActionType.CreateLike);
            foreach(AlertUseOperatorProperties auop in updatedAlerts)
            {
                AlertUseOperatorProperties.SetUseAsNew(auop);
            }

            foreach(AlertUseOperatorProperties auop  in updatedAlerts)
            {
                auop.ScriptOptions = ScriptOptions;
                // Each alert shares this object's ScriptOptions and is scripted against the
                // current operator name.
                sb.Append(auop.GetScript( _operatorPropertiesStruct.OperatorName, null ));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Create and CreateLike always need a statement. For Alter, bound column names, alerts and
        /// jobs are set to the original's before comparing, so only differences in the remaining
        /// fields make the result true.
        /// </summary>
        private bool IsCreateOrAlterNeed()
        {
          bool isCreateOrAlterNeed = false;

          if (ActionType != EnumActionType.Alter )
          {
            isCreateOrAlterNeed = true;
          }

          if (isCreateOrAlterNeed)
            return isCreateOrAlterNeed;

          OperatorPropertiesStruct operatorPropertiesStruct = _operatorPropertiesStruct;

          operatorPropertiesStruct.BoundColumnsNames = _operatorPropertiesStructOriginal.BoundColumnsNames;
          operatorPropertiesStruct.Alerts = _operatorPropertiesStructOriginal.Alerts;
          operatorPropertiesStruct.Jobs = _operatorPropertiesStructOriginal.Jobs;

          isCreateOrAlterNeed = (operatorPropertiesStruct != _operatorPropertiesStructOriginal);

          return isCreateOrAlterNeed;
        }

		private void notifyAboutChanges()
		{
			// OnPropertiesUpdated is raised with this object as sender and null arguments.
			OnPropertiesUpdated( this, null );
		}

        /// <summary>
        /// Default user object to be displayed if body loading have failed.
        /// </summary>
        private static string s_sBodyScriptParseError = Global.GetString(typeof(OperatorProperties), "-- Operator body loading error.");

		/// <summary>
		/// Returns user friendly version of operator by overriding ToString method
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// The operator name serves as display text. It is empty for a new operator until a
			// name is set.
			return OperatorName ;
		}
		#endregion
	} // end of public sealed class OperatorProperties : BaseGlobalizedObject
} // end of namespace Quest.Toad.SqlServer.Doe.Operators
