/*
 * Holds the settings of a SQL Server Agent alert for a property grid and turns them into T-SQL
 * that calls msdb's sp_add_alert or sp_update_alert. CreateInstance builds a blank object for a
 * new alert. For any other action it builds one loaded from the alert's properties source, plus a
 * second, untouched copy; the loading constructor also fills an OriginalBasicAlertProperties
 * snapshot. The script methods compare current values with that snapshot, so an update script
 * names only changed parameters, and GetScript drops the script when it equals the untouched
 * copy's. Setters for type, dependence, severity and performance object raise OnPropertiesUpdated,
 * and CalculateVisible and CalculateEditable pick the grid fields for the current alert type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Operators;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Trl.Alerts;

namespace Quest.Toad.SqlServer.Doe.Alerts
{
	#region class AlertProperties

	/// <summary>
	/// Each attribute links a grid property with the list property beside it: DatabaseNameBrowsable
	/// with DatabaseNameBrowsableItems, and AlertTypeBrowsable with AlertTypeItems.
	/// </summary>
	[RelatedPropertiesPair("DatabaseNameBrowsable", "DatabaseNameBrowsableItems")]
	[RelatedPropertiesPair("AlertTypeBrowsable", "AlertTypeItems")]
	public sealed class AlertProperties : BaseGlobalizedObject, IValueEditing, ICloneable
	{	
		#region NotificationState enum
		
		/// <summary>
		/// Bit masks for _bv32NotificationState. BitVector32's int indexer tests or sets every bit
		/// of the mask, so ListsRefreshNeed addresses bit 0x01.
		/// </summary>
		[Flags]
		enum NotificationState
		{
			None				= 0,
			ListsRefreshNeed	= 0x01			
		}		
		
		#endregion

		#region Properties
		/// <summary>
		/// A plain delegate field, not an event. The AlertType setter invokes it with no null check
		/// when the type moves to or from WmiEvent, so it must be assigned before such a change.
		/// </summary>
		public EventHandler AlertTypeChanged;
		
		private bool _isAttachedToPropGrid;
		/// <summary>
		/// Write-once through IsEditableValueDelegate; ActivatePropertiesEditingChecker stores
		/// OnIsEditableValue here.
		/// </summary>
		private IsEditableValue _isEditableValue;
		/// <summary>
		/// The selected database entry. The loading constructor sets it to the ALL_DB entry when
		/// the alert has no database; DatabaseName reads its ObjectName.
		/// </summary>
		private DBObjectIDStruct _dbObjectIDStructDatabase = DBObjectIDStruct.Empty;
		/// <summary>
		/// Cached database choices. Null means the next read of DatabaseNameBrowsableItems reloads
		/// them from the server.
		/// </summary>
		private List<DBObjectIDStruct> _lstDBObjectIDStructDatabaseNameBrowsableItems = null;
		/// <summary>
		/// RefreshData sets ListsRefreshNeed here and nothing in this class clears it, so every
		/// later reload of the database list passes true to the loader.
		/// </summary>
		private BitVector32 _bv32NotificationState = new BitVector32(0);
		
		private Quest.Toad.Db.IConnection _connection;
		/// <summary>
		/// Created on first use by PerformanceConditionsTrlVal, then reused for all performance
		/// drop-downs.
		/// </summary>
		private PerformanceConditionsTrl _perfCondTrl;
		private AlertPropertiesTrl _alertPropertiesTrl;
		private Quest.Toad.Trl.ITrl _trl;
		private Toad.SqlServer.Doe.Common.Enums.EnumActionType _actionType;
		private bool _enabled;
		private EnumAlertDependence _alertDependence;
		private string _name;
		private string _messageText;
		/// <summary>
		/// Error number kept as text. It stays empty while the alert depends on severity.
		/// </summary>
		private string _msgNumberForEditor;
		private EnumAlertType _alertType;
		/// <summary>
		/// Built on first read of AlertTypeItems from the server's major version.
		/// </summary>
		private System.Collections.IList _alertTypesList;
		private EnumSeverityLevel _severityLevel;
		/// <summary>
		/// These three editors are created and filled by the static Initialize* methods through ref
		/// parameters.
		/// </summary>
		private Toad.SqlServer.Doe.Common.Editors.EditorData _perfObjectsEditor;
		private Toad.SqlServer.Doe.Common.Editors.EditorData _perfCountersEditor;
		private Toad.SqlServer.Doe.Common.Editors.EditorData _perfInstancesEditor;
		private EnumCounterConditions _counterConditions;
		private Int32 _value;
		private string _performanceObject;
		private string _performanceCounter;
		private string _performanceInstance;
		private AlertOptions _includeOptions;
		private bool _jobsChecked;
		/// <summary>
		/// Keyed by each job parser's DatabaseObject; see GetJobsList.
		/// </summary>
		private Dictionary<string, Toad.Trl.TrlParser> _jobsList;
		/// <summary>
		/// The job run by the alert. It is null when the stored job id is the empty GUID or no job
		/// was ever chosen.
		/// </summary>
		private Quest.Toad.Trl.TrlParser _jobTrl;
		/// <summary>
		/// Null until OperatorsList is first read; CreateOperatorsStatement treats null as "no
		/// operator touched".
		/// </summary>
		private List<OperatorInfo> _operatorsList;
		private string _wmiNamespace;
		private string _wmiQuery;
		/// <summary>
		/// Values as first loaded, used to find what changed when editing. The new-alert
		/// constructor leaves it null, and every reader checks the action type first.
		/// </summary>
		private OriginalBasicAlertProperties _origBasicAlertProperties;
		
		/// <summary>
		/// Default WMI namespace, given to new alerts and to loaded alerts that are not WMI alerts.
		/// </summary>
		const string WMI_NAMESPACE = @"\\.\root\Microsoft\SqlServer\ServerEvents\MSSQLSERVER";
					
		/// <summary>
		/// Builds a new alert with defaults: a SQL Server event alert, raised by severity
		/// Information2, counter value 1 and empty texts. No properties source or snapshot is set.
		/// </summary>
		public AlertProperties (Quest.Toad.Db.IConnection connection)
		{
			_connection				= connection;
			_actionType				= Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create;			
			this._alertType			= EnumAlertType.SqlServerEvent;
			this._severityLevel		= EnumSeverityLevel.Information2;					
			this._alertDependence	= EnumAlertDependence.Severity;			
			this._msgNumberForEditor= String.Empty;
			
			this._name				= string.Empty;
			this._messageText		= string.Empty;				
			this._performanceObject = string.Empty;  
			this._performanceCounter= string.Empty;  
			this._performanceInstance = string.Empty;   
			// Set through the property, whose setter only stores. 1 also passes the grid rule that
			// Value be greater than 0.
			this.Value				= 1; 			
			this._wmiNamespace		= WMI_NAMESPACE; 
			this._wmiQuery			= string.Empty;
		}
		
		/// <summary>
		/// Loads an existing alert. Each value is copied from the properties source and also
		/// recorded in the snapshot. Event alerts read their dependence, number or severity,
		/// database and keyword. Performance alerts read the five condition parts. WMI alerts read
		/// namespace and query only from major version 9 on.
		/// </summary>
		public AlertProperties(AlertPropertiesTrl alertPropertiesTrl, Toad.SqlServer.Doe.Common.Enums.EnumActionType actionType)
		{									
			// _trl and _alertPropertiesTrl hold the same object. _trl is used for the version
			// check below and for the existence clause in GetCreateScript.
			_trl					= alertPropertiesTrl;
			_origBasicAlertProperties = new OriginalBasicAlertProperties();
			_alertPropertiesTrl		= alertPropertiesTrl;
			_connection				= this._alertPropertiesTrl.Connection;
			_actionType				= actionType;
			
			// Set up the original basic properties values. Used to determine which properties have been changed 
			// when the user applies those changes to the alert.
			if (_actionType != Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create)
			{
				// For CreateLike as well as Edit, the name comes from the parser's Schema, so a
				// copied alert starts with the source alert's name.
				this._name						= this._alertPropertiesTrl.Parser.Schema;
				this._origBasicAlertProperties.Name = this._name;
			}
		
			this._alertType						= this._alertPropertiesTrl.AlertType;
			_origBasicAlertProperties.AlertType	= this._alertType;
			
			this._enabled						= this._alertPropertiesTrl.Enabled;
			_origBasicAlertProperties.Enabled	= this._enabled;
			
			// JobID must parse as a GUID or the constructor throws FormatException. The empty GUID
			// means the alert runs no job.
			Guid guidJobId = new Guid(this._alertPropertiesTrl.JobID);

			if (guidJobId != Guid.Empty)
			{
				// The job location is built from connection, name and id, the same way GetJobsList
				// builds its entries, so the two can be compared by Trl. The job box starts
				// checked.
				this._jobTrl			= new Quest.Toad.Trl.TrlParser(Quest.Toad.SqlServer.Trl.Jobs.JobTrl.GetJobTrlLocation(_alertPropertiesTrl.Connection, _alertPropertiesTrl.JobName, _alertPropertiesTrl.JobID));
				this.IsJobsChecked		= true;				
			}
			else
				this._jobTrl			= null;
			
			// IsJobChanged and AddJob compare against these two values.
			_origBasicAlertProperties.JobTrlLocation = (_jobTrl != null) ? _jobTrl.Trl : null;
			_origBasicAlertProperties.IsJobChecked = _jobTrl != null;
			
			if (this._alertType == EnumAlertType.SqlServerEvent)
			{
				// A nonzero message number selects ErrorNumber. For example, 50001 makes the alert
				// number-based, and 0 makes it severity-based.
				if(this._alertPropertiesTrl.IntMessageNumber != 0)
					this._alertDependence		= EnumAlertDependence.ErrorNumber;
				else
					this._alertDependence		= EnumAlertDependence.Severity;
				_origBasicAlertProperties.AlertDependence = this._alertDependence;
				
				if(this._alertDependence == EnumAlertDependence.ErrorNumber)
				{
					this._msgNumberForEditor	= this._alertPropertiesTrl.MessageNumber;
					// Set up the original basic properties values. Used to determine which properties have been changed 
					// when the user applies those changes to the alert.
					_origBasicAlertProperties.MessageNumber = this._msgNumberForEditor;
				}
				else
					this._msgNumberForEditor	= String.Empty;
				
				if(this._alertDependence == EnumAlertDependence.Severity)
				{
					this._severityLevel		= this._alertPropertiesTrl.SeverityLevel;
					// Set up the original basic properties values. Used to determine which properties have been changed 
					// when the user applies those changes to the alert.
					_origBasicAlertProperties.SeverityLevel = this._severityLevel;
				}
				else
					this._severityLevel		= EnumSeverityLevel.Information2;
				
				// Event alerts reset the performance and WMI fields to the same defaults the
				// new-alert constructor uses.
				this._performanceObject  = this._performanceCounter  = this._performanceInstance   = string.Empty;
				this.Value				= 1;
				this._wmiNamespace		= WMI_NAMESPACE;
				this._wmiQuery			= string.Empty;
			

				String strDatabaseName = this._alertPropertiesTrl.DatabaseName;				
				// A null or empty database name maps to the ALL_DB entry with id 0. That entry is
				// the same one DatabaseNameBrowsableItems puts first.
				DatabaseNameBrowsable	= (String.IsNullOrEmpty(strDatabaseName)) ? 
					new DBObjectIDStruct(ConstStrings.ALL_DB, 0) : new DBObjectIDStruct(strDatabaseName);
				// Records the ObjectName text, so an all-databases alert stores ALL_DB.
				// AddDatabase compares against that text.
				_origBasicAlertProperties.DatabaseName = this.DatabaseName;
				
				this._messageText		= this._alertPropertiesTrl.EventDescriptionKeyword;
				// Set up the original basic properties values. Used to determine which properties have been changed 
				// when the user applies those changes to the alert.
				_origBasicAlertProperties.MessageText = this._messageText;
			}
			else
			{
				// Non-event alerts record ALL_DB and an empty keyword. AddDatabase and
				// AddDescriptionMessage then see a change only if these are edited.
				_origBasicAlertProperties.DatabaseName = ConstStrings.ALL_DB;
				this._messageText = string.Empty;
				_origBasicAlertProperties.MessageText = this._messageText;				
				this._alertDependence	= EnumAlertDependence.Severity;
				this._severityLevel	= EnumSeverityLevel.Information2;				

				// Performance-condition alerts record all five condition parts, so
				// AddPerformanceConditions can detect a change in any one of them.
				if (this._alertType == EnumAlertType.SqlServerPerfomanceConditon)
				{
					this._performanceObject		= this._alertPropertiesTrl.PerformanceObject;
					_origBasicAlertProperties.PerformanceObject = this._performanceObject;
					this._performanceCounter	= this._alertPropertiesTrl.PerformanceCounter;
					_origBasicAlertProperties.PerformanceCounter = this._performanceCounter;
					this._performanceInstance	= this._alertPropertiesTrl.PerformanceInstance;
					_origBasicAlertProperties.PerformanceInstance = this._performanceInstance;
					this.CounterConditions		= this._alertPropertiesTrl.PerformanceCounterCondition;
					_origBasicAlertProperties.CounterConditions = this.CounterConditions;
					this.Value					= this._alertPropertiesTrl.Value;
					_origBasicAlertProperties.Value = this.Value;
					this._wmiNamespace			= WMI_NAMESPACE;
					this._wmiQuery				= string.Empty;
				}
				else
				{
					this._performanceObject = this._performanceCounter = this._performanceInstance = string.Empty;
					this.Value				= 1;
					// AlertTypes.WmiEvent
					if (this._trl.Connection.Version.Major >= 9)
					{					
						// Below major version 9 the WMI fields and their snapshot values are left
						// unset.
						this._wmiNamespace	= _alertPropertiesTrl.WmiNamespace;
						_origBasicAlertProperties.WmiNamespace = this._wmiNamespace;
						this._wmiQuery		= _alertPropertiesTrl.WmiQuery;
						_origBasicAlertProperties.WmiQuery = this._wmiQuery;
					}
				}					

			}						
			
			// Registers the properties source with the base object, as GetJobsList does for the
			// job list when asked.
			base.AddUsedTrl(this._alertPropertiesTrl);
		}
		
		/// <summary>
		/// A second instance loaded from its own properties source, so edits to the returned object
		/// never reach it. Its values equal its snapshot.
		/// </summary>
		private AlertProperties _origProperties;
		
		/// <summary>
		/// For Create, returns a blank object on the given connection. Otherwise both the returned
		/// object and _origProperties are loaded from the alert's location with "/PROPERTIES"
		/// appended.
		/// </summary>
		public static AlertProperties CreateInstance(Quest.Toad.Trl.ITrl trl, Toad.SqlServer.Doe.Common.Enums.EnumActionType actionType)
		{
			AlertProperties alertPropertiesTmp = null;
			
			if (actionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create)
				alertPropertiesTmp = new AlertProperties(trl.Connection);
			else		
			{
				alertPropertiesTmp = new AlertProperties(new Quest.Toad.SqlServer.Trl.Alerts.AlertPropertiesTrl(trl.Location + "/PROPERTIES", trl.Connection), actionType);								
				// Because this copy is unedited, its GetAlterScript shows what an unchanged alert
				// scripts; GetScript compares against it.
				alertPropertiesTmp._origProperties = new AlertProperties(new Quest.Toad.SqlServer.Trl.Alerts.AlertPropertiesTrl(trl.Location + "/PROPERTIES", trl.Connection), actionType);
			}

			return alertPropertiesTmp;
		}
		
		/// <summary>
		/// The property setter keeps only the first delegate, so calling this again has no further
		/// effect.
		/// </summary>
		public void ActivatePropertiesEditingChecker()
		{
			IsEditableValueDelegate = new IsEditableValue(OnIsEditableValue);
		}
		
		/// <summary>
		/// Drops the cached database list and sets the refresh bit, so the next read asks the
		/// loader for fresh data. It then notifies the grid.
		/// </summary>
		public void RefreshData()
		{
			_lstDBObjectIDStructDatabaseNameBrowsableItems = null;
			_bv32NotificationState[(int)NotificationState.ListsRefreshNeed] = true;
			OnPropertiesUpdated(this, null);
		}
		
		[Browsable(false)]
		public IsEditableValue IsEditableValueDelegate
		{
			get  
			{
				return _isEditableValue;
			}
		
			set  
			{
				// Once a delegate is stored, later assignments are ignored.
				if(_isEditableValue == null)
					_isEditableValue = value;
			}			
		}		

		[Browsable(false)]
		public bool IsAttachedToPropGrid
		{
			get  
			{
				return _isAttachedToPropGrid;
			}
		
			set  
			{
				// Notifies only on a real change. Being attached makes the *Browsable performance
				// getters load server lists instead of plain wrappers.
				if(value != _isAttachedToPropGrid)
				{
					_isAttachedToPropGrid = value;
					OnPropertiesUpdated(this, null);
				}
			}			
		}		

		[Browsable(false)]
		public string AlertName
		{
			get  
			{
				return this._name;
			}
		
			set  
			{
				this._name = value;
			}			
		}	
		
		[Browsable(false)]
		public bool IsAlertNameChanged
		{
			get  
			{
				// Edit and CreateLike compare with the loaded name using Equals.
				if(this._actionType != Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create)
					return !_origBasicAlertProperties.Name.Equals(this._name);
				
				// For a new alert, any non-empty name counts as a change; an empty name gives
				// false.
				return this._name.Length > 0;
			}	
		}	
		
		[Browsable(false)]
		public Toad.SqlServer.Doe.Common.Enums.EnumActionType ActionType
		{
			get  
			{
				return this._actionType;
			}
		}
		
		[Browsable(false)]
		public Quest.Toad.Db.IConnection CurrentConnection
		{
			get  
			{
				return this._connection;
			}
		}
				
		[Browsable(false)]
		public AlertOptions IncludeOptions
		{
			get  
			{
				// Built once. A loaded alert takes its notification options and job id from the
				// properties source; a new alert gets default AlertOptions. The Add* script
				// helpers read its *Changed flags.
				if(this._includeOptions == null)
				{
					if(this._actionType != Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create)
						_includeOptions = new AlertOptions((int)this._alertPropertiesTrl.IncludeEventDescription, this._alertPropertiesTrl.NotificationMessage, 
							this._alertPropertiesTrl.DelayBetweenResponses, _alertPropertiesTrl.CategoryName, this._alertPropertiesTrl.JobID, this._actionType);
					else
						_includeOptions = new AlertOptions();
				}
				
				return _includeOptions;
			}
		
		}

		[Browsable(false)]
		public EnumAlertType AlertType
		{
			get  
			{
				return this._alertType;
			}
		
			set  
			{	
				// A real change to PerformanceCondition with no object chosen picks the first
				// server object; the PerformanceObject setter then fills the counter and instance.
				// The grid is notified next. AlertTypeChanged fires with true on entering WmiEvent
				// and with false on leaving it; other changes don't fire it.
				if(value != this._alertType)
				{
					// Captured before the field is overwritten, so leaving WmiEvent can be
					// detected.
					bool oldWmiType = (this._alertType == EnumAlertType.WmiEvent);
					this._alertType = value;
					
					if (this._alertType == EnumAlertType.SqlServerPerfomanceConditon 
						&& PerformanceObject.Length == 0)
					{
						InitializePerformanceObjectsEditor(ref this._perfObjectsEditor, this.PerformanceConditionsTrlVal, string.Empty);
						PerformanceObject = this._perfObjectsEditor.ToStringValue;
					}
					
					OnPropertiesUpdated(this, null);					
					
					if (this._alertType == EnumAlertType.WmiEvent)
						AlertTypeChanged(this, new Quest.Compare.General.SysInterfaces.EventArgsAdv(true));
					else if (oldWmiType)
						AlertTypeChanged(this, new Quest.Compare.General.SysInterfaces.EventArgsAdv(false));
				}	
			}			
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Collections.IList AlertTypeItems
		{
			get 
			{			
				if(this._alertTypesList == null)
				{
					// WmiEvent is offered only from major version 9 on. The version is read once,
					// at the first access.
					if (this._connection.Version.Major >= 9)
						this._alertTypesList = new List<EnumAlertType>(new EnumAlertType[]{EnumAlertType.SqlServerEvent, 
							EnumAlertType.SqlServerPerfomanceConditon, EnumAlertType.WmiEvent});
					else
						this._alertTypesList = new List<EnumAlertType>(new EnumAlertType[]{EnumAlertType.SqlServerEvent, 
							EnumAlertType.SqlServerPerfomanceConditon});
				}
					
				return _alertTypesList;     
			}
			
			set 
			{
				if(_alertTypesList != value)
					_alertTypesList = value;
			}
		}
	
		[GlobalizedCategory(" General Options"), GlobalizedName("Type"), PropertyOrder(10)]
		[TypeConverter(typeof(Quest.Toad.SqlServer.Doe.Common.Converters.EnumThrowIntConverter<EnumAlertType>))]
		public Int32 AlertTypeBrowsable
		{
			get  
			{
				return (int)this.AlertType;
			}
		
			set  
			{
				// Integers that are not defined members of EnumAlertType are ignored, leaving the
				// type unchanged.
				if (Enum.IsDefined(typeof(EnumAlertType), value))
					this.AlertType = (EnumAlertType)value;
			}			
		}
	
		[GlobalizedCategory(" General Options"), GlobalizedName("Enabled"), PropertyOrder(15)]
		[Editor(typeof(Quest.Toad.SqlServer.Doe.Common.Editors.BoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter))]
		public bool Enabled
		{
			get  
			{
				return this._enabled;
			}		
			set  
			{
				// Stores without notifying the grid. AddEnableOption compares it with the snapshot
				// or the action type.
				if(value != this._enabled)
					this._enabled = value;
			}			
		}
	
		[Browsable(false)]
		public string DatabaseName
		{
			get  
			{
				// For the all-databases entry this is the ALL_DB text, which AddDatabase turns
				// into an empty database name.
				return _dbObjectIDStructDatabase.ObjectName;
			}		
		}
		
		[Browsable(false)]
		public System.Collections.IList DatabaseNameBrowsableItems
		{
			get 
			{			
				if (_lstDBObjectIDStructDatabaseNameBrowsableItems == null)  
				{
					// The list stays cached until RefreshData clears it. For example, three loaded
					// databases give four entries, with ALL_DB first.
					IList<DBObjectIDStruct> objList= DatabaseObjectsLoader.GetDatabaseObjects(_connection, null, Quest.Toad.Db.ToadObjectType.Database, null, _bv32NotificationState[(int)NotificationState.ListsRefreshNeed]);
					// One extra slot is reserved for the leading "all databases" entry. A null
					// result from the loader adds no further entries.
					_lstDBObjectIDStructDatabaseNameBrowsableItems = new List<DBObjectIDStruct>(1 + ((objList == null) ? 0 : objList.Count));
					_lstDBObjectIDStructDatabaseNameBrowsableItems.Add(new DBObjectIDStruct(ConstStrings.ALL_DB, 0));
					if (objList != null)
						_lstDBObjectIDStructDatabaseNameBrowsableItems.AddRange(objList);
				}

				return _lstDBObjectIDStructDatabaseNameBrowsableItems;
			}
		}

		[GlobalizedCategory("Event Alert Description"), GlobalizedName("Default database"), PropertyOrder(30)]
		[TypeConverter(typeof(Quest.Toad.SqlServer.Doe.Common.Converters.DBObjectIDStructConverterWValidation))]
		public Quest.Toad.SqlServer.Doe.Utils.DBObjectIDStruct DatabaseNameBrowsable
		{
			get  
			{
				return _dbObjectIDStructDatabase;
			}		
			set  
			{
				_dbObjectIDStructDatabase = value;
			}			
		}

		[GlobalizedCategory("Event Alert Description"), GlobalizedName("Alerts will be raised based on"), PropertyOrder(35)]
		public EnumAlertDependence AlertDependence
		{
			get  
			{
				return this._alertDependence;
			}		
			set  
			{
				// Notifying the grid lets CalculateVisible swap the read-only error number for the
				// editable one, or back.
				if(value != this._alertDependence)
				{
					this._alertDependence = value;
					OnPropertiesUpdated(this, null);
				}
			}			
		}

		[GlobalizedCategory("Event Alert Description"), GlobalizedName("Error number"), PropertyOrder(36)]		
		public string MessageNumberReadOnly
		{
			get  
			{
				// Shown read-only while the alert depends on severity. AddEventAlertOption also
				// reads it as the number to script.
				return this._msgNumberForEditor;
			}			
		}

		[GlobalizedCategory("Event Alert Description"), GlobalizedName("Error number"), PropertyOrder(36)]
		[Editor(typeof(Quest.Toad.SqlServer.Doe.Common.Editors.SqlServerMessagesEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(Quest.Toad.SqlServer.Doe.Common.Converters.EditorDataConverterWValidation))]
		public Toad.SqlServer.Doe.Common.Editors.EditorData MessageNumber
		{
			get  
			{				
				// Each read returns a new EditorData carrying the connection for the messages
				// editor. The setter keeps only ObjectValue, which must be a string or null, and
				// needs a non-null value.
				return new Toad.SqlServer.Doe.Common.Editors.EditorData(_msgNumberForEditor) {Connection = this._connection,  ObjectValue = this._msgNumberForEditor};
			}		
			set  
			{
				this._msgNumberForEditor = (String)value.ObjectValue;
			}			
		}

		[GlobalizedCategory("Event Alert Description"), GlobalizedName("Severity"), PropertyOrder(37)]
		[Editor(typeof(Quest.Toad.SqlServer.Doe.Common.Editors.SmartEnumEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public EnumSeverityLevel SeverityLevel
		{
			get  
			{
				return this._severityLevel;
			}		
			set  
			{
				// Notifies only on change, so CalculateEditable reruns after a new level.
				if(value != this._severityLevel)
				{
					this._severityLevel = value;	
					OnPropertiesUpdated(this, null);							
				}
			}			
		}
		
		[GlobalizedCategory("Event Alert Description"), GlobalizedName("Raise alert when message contains"), PropertyOrder(38)]
		public string MessageText
		{
			get  
			{
				return this._messageText;
			}		
			set  
			{
				// Stores without notifying. AddDescriptionMessage scripts it as
				// @event_description_keyword.
				this._messageText = value;
			}			
		}
	
		[Browsable(false)]
		public string PerformanceObject
		{
			get  
			{
				return this._performanceObject;
			}
		
			set  
			{
				// A new object reloads the counter list and selects its first entry, with no empty
				// check on that list. It then reloads the instances for that counter and selects
				// the first one, or null when there are none, and notifies the grid.
				if(value != this._performanceObject)
				{
					this._performanceObject = value;
					
					InitializePerformanceCountersEditor(ref this._perfCountersEditor, this.PerformanceConditionsTrlVal, this._performanceObject, true, string.Empty);
					this._performanceCounter = this._perfCountersEditor.ToStringValue;
			
					InitializePerformanceInstanceEditor(ref this._perfInstancesEditor, this.PerformanceConditionsTrlVal, this._performanceObject, true, this._perfCountersEditor.ToStringValue, string.Empty);
					this._performanceInstance = this._perfInstancesEditor.ToStringValue;
					
					OnPropertiesUpdated(this, null);
				}
			}			
		}

		[Browsable(false)]
		public string PerformanceCounter
		{
			get  
			{
				return this._performanceCounter;
			}
		
			set  
			{
				// Changing only the counter does not reload or reset the instance.
				if(value != this._performanceCounter)
					this._performanceCounter = value;
			}			
		}

		[Browsable(false)]
		public string PerformanceInstance
		{
			get  
			{
				return this._performanceInstance;
			}
		
			set  
			{
				if(value != this._performanceInstance)
				{
					this._performanceInstance = value;
					OnPropertiesUpdated(this, null);
				}
			}			
		}

		[GlobalizedCategory("Performance Condition Alert Definition"), GlobalizedName("Object"), PropertyOrder(40)]
		[Editor(typeof(Quest.Toad.SqlServer.Doe.Common.Editors.DropDownEditorSimple), typeof(UITypeEditor))]
		public Toad.SqlServer.Doe.Common.Editors.EditorData PerformanceObjectBrowsable
		{
			get  
			{
				// When the object is not attached to a grid, it returns a bare EditorData with the
				// current text and no values list, so no server list is read.
				if (IsAttachedToPropGrid)
					InitializePerformanceObjectsEditor(ref this._perfObjectsEditor, this.PerformanceConditionsTrlVal, this.PerformanceObject);
				else
					this._perfObjectsEditor = new Toad.SqlServer.Doe.Common.Editors.EditorData(this._performanceObject);
				
				return this._perfObjectsEditor;
			}		
			set  
			{
				// Writes the chosen text into the cached editor and then into PerformanceObject,
				// which cascades to counter and instance. The editor field must already exist,
				// which the getter ensures.
				if (value != null)
					this.PerformanceObject = this._perfObjectsEditor.ToStringValue = value.ToString();
			}			
		}
		
		[GlobalizedCategory("Performance Condition Alert Definition"), GlobalizedName("Counter"), PropertyOrder(41)]
		[Editor(typeof(Quest.Toad.SqlServer.Doe.Common.Editors.DropDownEditorSimple), typeof(UITypeEditor))]
		public Toad.SqlServer.Doe.Common.Editors.EditorData PerformanceCounterBrowsable
		{
			get  
			{
				// Passes false, so the counter list loads only once and the current counter stays
				// selected.
				if (IsAttachedToPropGrid)
					InitializePerformanceCountersEditor(ref _perfCountersEditor, this.PerformanceConditionsTrlVal, this.PerformanceObject, false, this.PerformanceCounter);
				else
					_perfCountersEditor = new Toad.SqlServer.Doe.Common.Editors.EditorData(_performanceCounter);

				return this._perfCountersEditor;
			}		
			set  
			{
				// Like the object setter, but the instance is not reset.
				if (value != null)
					this.PerformanceCounter = this._perfCountersEditor.ToStringValue = value.ToString();
			}			
		}	
		
		[GlobalizedCategory("Performance Condition Alert Definition"), GlobalizedName("Instance"), PropertyOrder(42)]
		[Editor(typeof(Quest.Toad.SqlServer.Doe.Common.Editors.DropDownEditorSimple), typeof(UITypeEditor))]
		public Toad.SqlServer.Doe.Common.Editors.EditorData PerformanceInstanceBrowsable
		{
			get  
			{
				// Passes false, so the instance list loads only once and the current instance
				// stays selected.
				if (IsAttachedToPropGrid)
					InitializePerformanceInstanceEditor(ref this._perfInstancesEditor, this.PerformanceConditionsTrlVal, this.PerformanceObject, false, this.PerformanceCounter, this.PerformanceInstance);
				else
					_perfInstancesEditor = new Toad.SqlServer.Doe.Common.Editors.EditorData(this.PerformanceInstance);
				
				return this._perfInstancesEditor;
			}		
			set  
			{
				// A null value is ignored. Otherwise the text goes to both the cached editor and
				// PerformanceInstance, which notifies the grid.
				if (value != null)
					this.PerformanceInstance = this._perfInstancesEditor.ToStringValue = value.ToString();
			}			
		}

		private PerformanceConditionsTrl PerformanceConditionsTrlVal
		{
			get
			{
				// Loaded once from the connection's schema location, then shared by all three
				// performance editors.
				if (this._perfCondTrl == null)
				{
					this._perfCondTrl = PerformanceConditionsTrl.GetPerformanceConditionsTrl(this._connection, this._connection.SchemaTrl.Location);
				}
	
				return this._perfCondTrl;
			}
		}

		[GlobalizedCategory("Performance Condition Alert Definition"), GlobalizedName("Alert if counter"), PropertyOrder(43)]
		public EnumCounterConditions CounterConditions
		{
			get  
			{
				return this._counterConditions;
			}		
			set  
			{
				if(value != this._counterConditions)
					this._counterConditions = value;
			}			
		}

		[GlobalizedCategory("Performance Condition Alert Definition"), GlobalizedName("Value"), PropertyOrder(44)]
		[TypeConverter(typeof(Quest.Toad.SqlServer.Doe.Common.Converters.Int32ConverterWValidation))]
		public Int32 Value
		{
			get  
			{
				return this._value;
			}		
			set  
			{
				// The setter accepts any int. The rule that it be greater than 0 is applied only
				// to grid input, by OnValidateValue.
				this._value = value;
			}			
		}

		[GlobalizedCategory("WMI Event Alert Definition"), GlobalizedName("WMI namespace"), PropertyOrder(50)]
		public string WmiNamespace
		{
			get  
			{
				return this._wmiNamespace;
			}		
			set  
			{
				this._wmiNamespace = value;
			}			
		}	

		[Browsable(false)]
		public string WmiQuery
		{
			get  
			{
				return this._wmiQuery;
			}		
			set  
			{
				// Hidden from the grid, so it changes only through code that sets this property.
				this._wmiQuery = value;
			}			
		}

		[Browsable(false)]
		public bool IsJobsChecked
		{
			get  
			{
				return this._jobsChecked;
			}		
			set  
			{
				this._jobsChecked = value;
			}			
		}
		
		[Browsable(false)]
		public bool IsJobChanged
		{
			get  
			{
				// When editing, the job counts as changed if the chosen job's location differs
				// from the loaded one or the check state flipped. For example, loaded unchecked
				// and now checked gives true.
				if(this._actionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit)  
				{				
					return (this._jobTrl != null && _origBasicAlertProperties.JobTrlLocation != this._jobTrl.Trl) ||
						_origBasicAlertProperties.IsJobChecked != this.IsJobsChecked;
				}
				
				// For Create and CreateLike, a job is scripted only when the box is checked and a
				// job is chosen.
				return this._jobsChecked && this._jobTrl != null;
			}	
		}

		[Browsable(false)]
		public Quest.Toad.Trl.TrlParser JobToRefresh
		{
			get  
			{
				return this._jobTrl;
			}		
		}
		#endregion
		
		#region GetScript		

		public string GetScript()
		{
			string strQuery = string.Empty;
			
			// Edit builds the update script and returns empty when it equals the untouched copy's,
			// so unchanged alerts produce no statement. Create and CreateLike build an add script.
			if(this.ActionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit)
			{
				strQuery = GetAlterScript();
			
				string strQueryBasic = this._origProperties.GetAlterScript();
			
				if(strQuery == strQueryBasic)
					return string.Empty;
			}
			else
				strQuery = GetCreateScript();
		
			return strQuery;
		}		
		
		private string GetCreateScript()
		{
			StringBuilder scriptBuilder = new StringBuilder();
			// Layout: an optional USE msdb with GO, an optional IF NOT EXISTS ... BEGIN wrapper,
			// then EXEC with @name and the options. The statement ends with a semicolon and
			// optional END, followed by GO and the operator statements.
			if (this.ScriptOptions.UseStatementEnabled)
			{
				scriptBuilder.AppendLine("USE [msdb];");
				Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(scriptBuilder, ScriptOptions);
			}

			if (ScriptOptions.CheckForExistenceEnabled)
			{
				scriptBuilder.Append("IF NOT EXISTS ");
				scriptBuilder.AppendLine(Toad.SqlServer.Common.ScriptUtils.GetIfExistsClause(_trl));
				scriptBuilder.AppendLine("BEGIN");
			}

			scriptBuilder.AppendFormat(
				@"EXEC {0} @name = {1}"
				, (this.AlertType == EnumAlertType.SqlServerEvent) ? "msdb.dbo.sp_add_alert" : "msdb.dbo.sp_add_alert"
				, DoeUtils.EncloseInScriptString(this.AlertName));
			
			// Event alerts add severity or error number here, ahead of the shared options.
			// Database and keyword follow after the category.
			if(this.AlertType == EnumAlertType.SqlServerEvent)
				AddEventAlertOption(scriptBuilder, false);							
			
			AddEnableOption(scriptBuilder);
			AddDelayBetweenResponses(scriptBuilder);
			AddNotificationMessage(scriptBuilder);
			AddIncludeEventDescriptionIn(scriptBuilder);

			// For a CreateLike script page, the category comes from the copied alert with quotes
			// doubled; for example O'Neil becomes O''Neil.
			if (this.ScriptOptions.ScriptForScriptPage && ActionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.CreateLike)
			{
				DoeUtils.AddCommaAndNewLineIfNotAdded(scriptBuilder);
				scriptBuilder.AppendFormat("@category_name=N'{0}'", this.IncludeOptions.CategoryName.Replace("'", "''"));				
			}

			if(this.AlertType == EnumAlertType.SqlServerPerfomanceConditon)
				AddPerformanceConditions(scriptBuilder, false);

			if(this.AlertType == EnumAlertType.SqlServerEvent)
			{
				AddDatabase(scriptBuilder, false);
				AddDescriptionMessage(scriptBuilder, false);
			}
			
			if(this.AlertType == EnumAlertType.WmiEvent)			
				AddWmiNamespaceAndQuery(scriptBuilder, false);
			
			// The same case scripts the copied alert's job id directly. Otherwise AddJob decides
			// from the check box and snapshot.
			if (this.ScriptOptions.ScriptForScriptPage && ActionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.CreateLike)
			{
				DoeUtils.AddCommaAndNewLineIfNotAdded(scriptBuilder);
				scriptBuilder.AppendFormat("@job_id=N'{0}'", this.IncludeOptions.JobID.Replace("'", "''"));				
			}
			else
				AddJob(scriptBuilder);
							
			scriptBuilder.AppendLine(";");
			if (ScriptOptions.CheckForExistenceEnabled)
				scriptBuilder.AppendLine("END;");

			Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(scriptBuilder, ScriptOptions);
			scriptBuilder.Append(CreateOperatorsStatement());
						
			return  scriptBuilder.ToString();
		}
		
		private string GetAlterScript()
		{
			string strFirstQuery	= string.Empty;
			string strSecondQuery	= string.Empty;
			
			string strAlerTypeName = "msdb.dbo.sp_update_alert";
			StringBuilder sbAlterScript = new StringBuilder();

			if (this.ScriptOptions.UseStatementEnabled)
			{
				sbAlterScript.AppendLine("USE [msdb];");
				Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(sbAlterScript, ScriptOptions);
			}
			
			Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(sbAlterScript, ScriptOptions);
			sbAlterScript.AppendLine("EXEC {0}\n@name = {1},\n{2}");
			Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(sbAlterScript, ScriptOptions);
			
			string strPattern = sbAlterScript.ToString();
	
			StringBuilder sb = new StringBuilder();
			
			// When the type changed, the old type's parameters are reset to defaults through
			// setToDefault. For example, event to performance condition scripts severity 0,
			// message_id 0, all databases and an empty keyword, plus empty WMI values from version
			// 9 on.
			bool bAlertTypeChanged  = (_origBasicAlertProperties.AlertType != this.AlertType);
			
			if(_origBasicAlertProperties.Name != this.AlertName)				
				strFirstQuery = string.Format(strPattern, strAlerTypeName, DoeUtils.EncloseInScriptString(_origBasicAlertProperties.Name),
					string.Format("@new_name = {0}", DoeUtils.EncloseInScriptString(this.AlertName)));

			AddEnableOption(sb);
			
			if(this.AlertType == EnumAlertType.SqlServerEvent)
			{
				bool bErrNumberAdded = AddEventAlertOption(sb, false);
				bool bDBAdded = AddDatabase(sb, false);
				bool bMessageAdded = AddDescriptionMessage(sb, false);							
							
				// The old type's parameters are reset only if one of the event parameters was
				// actually scripted.
				if(bErrNumberAdded || bDBAdded || bMessageAdded)				
				{					
					if(bAlertTypeChanged)					
					{						
						AddPerformanceConditions(sb, true);
						if (this._connection.Version.Major >= 9)
							AddWmiNamespaceAndQuery(sb, true);
					}
				}
				
			}
			
			AddDelayBetweenResponses(sb);
			AddNotificationMessage(sb);
			AddIncludeEventDescriptionIn(sb);
			
			if(this.AlertType == EnumAlertType.SqlServerPerfomanceConditon)
			{
				// A performance condition is always scripted when the type changed, because every
				// part differs from the defaults in the snapshot, so the event and WMI parameters
				// get reset.
				if(AddPerformanceConditions(sb, false))
				{
					if(bAlertTypeChanged)					
					{
						AddEventAlertOption(sb, true);
						AddDatabase(sb, true);
						AddDescriptionMessage(sb, true);

						if (this._connection.Version.Major >= 9)
							AddWmiNamespaceAndQuery(sb, true);
					}
				}
			}
			if(this.AlertType == EnumAlertType.WmiEvent)
			{
				// For a WMI alert the event and performance parameters are cleared only when a
				// namespace or query was scripted.
				if(AddWmiNamespaceAndQuery(sb, false))
				{
					if(bAlertTypeChanged)					
					{
						AddEventAlertOption(sb, true);
						AddPerformanceConditions(sb, true);
					}
				}
			}
			
			AddJob(sb);
					
			// Without any changed option the second statement is skipped, leaving only the rename
			// and operator statements.
			if(sb.Length > 0)						
				strSecondQuery = string.Format(strPattern, strAlerTypeName, DoeUtils.EncloseInScriptString(this.AlertName), sb.ToString());
			
			return strFirstQuery + strSecondQuery + this.CreateOperatorsStatement();
		}

		private void AddEnableOption(StringBuilder script)
		{
			bool bEnableChanged = false;
			
			if(this._actionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit)	
				bEnableChanged = _origBasicAlertProperties.Enabled != this.Enabled;
			else if(this._actionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create)
				bEnableChanged = !this.Enabled;
			else
				bEnableChanged = true;
			
			if(bEnableChanged)
			{				
				DoeUtils.AddCommaAndNewLineIfNotAdded(script);				
				
				script.AppendFormat("@enabled = {0}", (this.Enabled)? 1 : 0);
			}			
		}
	
		/// <summary>
		/// Severity and error number are written as a pair, with the unused one set to 0. With
		/// setToDefault both are 0. It returns true only when a real severity or number was chosen.
		/// </summary>
		private bool AddEventAlertOption(StringBuilder script, bool setToDefault)
		{
			bool bSeveityChanged = false;
			bool bMessageNumberChanged = false;
			bool bAlertMessageAndAlertSeverity =  (this.AlertType == EnumAlertType.SqlServerEvent) && (this.AlertType != EnumAlertType.WmiEvent);
			bool bAlertDependentOnMessageNumber = bAlertMessageAndAlertSeverity && (this.AlertDependence == EnumAlertDependence.ErrorNumber);
			bool bMessageNumberOptionUpdated = false;
			string messageNumber = null;
			
			// A chosen number is scripted for non-edit event alerts that depend on the error
			// number, or when editing and the number differs from the loaded one. For example,
			// changing 50001 to 50002 yields "@severity = 0, @message_id = 50002".
			if (setToDefault)
			{
				messageNumber = "0";
			}
			else if( bAlertDependentOnMessageNumber && this.ActionType != Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit ||
				bAlertDependentOnMessageNumber && this.ActionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit && 
				this._origBasicAlertProperties.MessageNumber != this.MessageNumberReadOnly)
			{				
				messageNumber = this.MessageNumberReadOnly;
				bMessageNumberOptionUpdated = true;
			}
			
			string severityLevel = null;
			// A scripted error number forces severity 0. Otherwise, for non-edit event alerts, or
			// when editing a severity-based alert whose level differs from the snapshot, the
			// level's script text is used.
			if (bMessageNumberOptionUpdated || setToDefault)
			{
				severityLevel = "0";
			}
			else if( bAlertMessageAndAlertSeverity && this.ActionType != Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit ||
				bAlertMessageAndAlertSeverity && this.ActionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit && 
				this.AlertDependence == EnumAlertDependence.Severity && this._origBasicAlertProperties.SeverityLevel != this.SeverityLevel)
			{							
				severityLevel = Torritix.Common.Attributes.AttributeUtils.GetScriptString(this.SeverityLevel);
				bSeveityChanged = true;
			}
			
			if (severityLevel != null)
			{
				DoeUtils.AddCommaAndNewLineIfNotAdded(script);
				script.AppendFormat("@severity = "); 
				script.Append(severityLevel); 

				// Pairing a new severity with @message_id = 0 clears any earlier error number on
				// the alert.
				if(bSeveityChanged)
					messageNumber = "0";
			}

			if (messageNumber != null)
			{
				DoeUtils.AddCommaAndNewLineIfNotAdded(script);
				script.Append("@message_id = ");
				script.Append(messageNumber);
			}

			return bSeveityChanged || bMessageNumberOptionUpdated;
		}
	
		/// <summary>
		/// With setToDefault it writes an empty condition and returns false. Otherwise it scripts
		/// for any non-edit action, or when any of the five parts differs from the snapshot. In
		/// both of those cases it returns true, even for an empty object.
		/// </summary>
		private bool AddPerformanceConditions(StringBuilder script, bool setToDefault)
		{
			bool bRes = false;
			
			string strAddPerfCondTemplate = "@performance_condition = {0}";
			
			if(setToDefault)
			{
				DoeUtils.AddCommaAndNewLineIfNotAdded(script);
				script.AppendFormat(strAddPerfCondTemplate, "N''");
			}
			else if( this.ActionType != Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit ||
				this.ActionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit && 
				(this._origBasicAlertProperties.PerformanceObject != this.PerformanceObject ||
				this._origBasicAlertProperties.PerformanceCounter != this.PerformanceCounter ||
				this._origBasicAlertProperties.PerformanceInstance != this.PerformanceInstance ||
				this._origBasicAlertProperties.CounterConditions != this.CounterConditions ||
				this._origBasicAlertProperties.Value != this.Value))
			{
				// The condition is object|counter|instance|condition|value. For example, Obj, Ctr,
				// _Total, condition text c and value 10 give "Obj|Ctr|_Total|c|10". With no object
				// it is N''.
				bRes = true;
				
				DoeUtils.AddCommaAndNewLineIfNotAdded(script);
				if(this.PerformanceObject.Length == 0)
				{					
					script.AppendFormat(strAddPerfCondTemplate, "N''");
				}
				else
				{
					string strPerfCondValue = string.Format("{0}|{1}|{2}|{3}|{4}", 
						this.PerformanceObject, this.PerformanceCounter, this.PerformanceInstance,
					    Torritix.Common.Attributes.AttributeUtils.GetScriptString(this.CounterConditions), this.Value);
					string strPerfCond = DoeUtils.EncloseInScriptString(strPerfCondValue);
					script.AppendFormat(strAddPerfCondTemplate, strPerfCond);
				}
					
			}
			
			return bRes;
		}
	
		/// <summary>
		/// These three options are scripted only when AlertOptions reports that the matching value
		/// changed.
		/// </summary>
		private void AddDelayBetweenResponses(StringBuilder script)
		{				
			if(this.IncludeOptions.DelayValueChanged)
			{			
				DoeUtils.AddCommaAndNewLineIfNotAdded(script);
				
				script.AppendFormat("@delay_between_responses = {0}", this.IncludeOptions.DelayBetweenResponsesInSec);
			}			
		}
	
		private void AddNotificationMessage(StringBuilder script)
		{			
			if(this.IncludeOptions.NotificationMessageChanged)			
			{
				DoeUtils.AddCommaAndNewLineIfNotAdded(script);
				script.AppendFormat("@notification_message = {0}", DoeUtils.EncloseInScriptString(this.IncludeOptions.NotificationMessage));
			}			
		}
	
		private void AddIncludeEventDescriptionIn(StringBuilder script)
		{		
			if(this.IncludeOptions.IncludeEventValueChanged)
			{
				DoeUtils.AddCommaAndNewLineIfNotAdded(script);
				script.AppendFormat("@include_event_description_in = {0}", this.IncludeOptions.IncludeEventDescriptionValue);
			}
		}
	
		/// <summary>
		/// Returns true when anything was appended, measured by the builder length before and
		/// after, so setToDefault also returns true.
		/// </summary>
		private bool AddDatabase(StringBuilder script, bool setToDefault)
		{
			bool bUpdated = false;
			int pos = script.Length;
			
			string dbName = null;
			// A non-edit alert scripts its database only when the name is non-empty. An edit
			// scripts it only when it differs from the loaded name.
			if (setToDefault)
			{
				dbName = ConstStrings.ALL_DB;
			}
			else if( this.ActionType != Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit && !String.IsNullOrEmpty(this.DatabaseName) ||
				this.ActionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit && 
				_origBasicAlertProperties.DatabaseName != this.DatabaseName)
			{
				dbName = this.DatabaseName;
			}
			
			if (dbName != null)
			{
				// The ALL_DB text becomes an empty database name, which applies the alert to every
				// database. For example, editing Sales to all databases scripts an empty name.
				if (DoeUtils.CompareDatabaseNames(dbName, ConstStrings.ALL_DB) == 0)
					dbName = string.Empty;
				
				DoeUtils.AddCommaAndNewLineIfNotAdded(script);
				script.Append("@database_name = ");
				script.Append(DoeUtils.EncloseInScriptString(dbName));
			}
			
			bUpdated = pos != script.Length;
			return bUpdated;
		}
	
		private bool AddDescriptionMessage(StringBuilder script, bool setToDefault)
		{
			bool bUpdated = false;
			string messageTextTemlpate = @"@event_description_keyword = {0}";

			// setToDefault writes an empty keyword but still returns false, so callers count only
			// real keyword changes.
			if (setToDefault)
			{
				DoeUtils.AddCommaAndNewLineIfNotAdded(script);
				script.AppendFormat(messageTextTemlpate, "N''");
			}
			else if( this.ActionType != Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit && this.MessageText.Length > 0 ||
				this.ActionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit && 
				_origBasicAlertProperties.MessageText != this.MessageText)
			{
				// A non-edit alert scripts only a non-empty keyword. An edit scripts it whenever
				// it differs from the loaded text, including when it is cleared to empty.
				DoeUtils.AddCommaAndNewLineIfNotAdded(script);
				script.AppendFormat(messageTextTemlpate, DoeUtils.EncloseInScriptString(this.MessageText));
				bUpdated = true;
			}
			
			return bUpdated;
		}	

		/// <summary>
		/// With setToDefault, both values are written empty and false is returned. Otherwise a
		/// non-edit alert always writes both values, and an edit writes each one only when it
		/// differs from the snapshot.
		/// </summary>
		private bool AddWmiNamespaceAndQuery(StringBuilder script, bool setToDefault)
		{
			string strWmiNsTemplate = @"@wmi_namespace = {0}";
			string strWmiQueryTemplate = @"@wmi_query = N'{0}'";
			
			bool bOptionAdded = false;
			if (setToDefault)
			{
				DoeUtils.AddCommaAndNewLineIfNotAdded(script);
				script.AppendFormat(strWmiNsTemplate, "N''");
				DoeUtils.AddCommaAndNewLineIfNotAdded(script);
				script.AppendFormat(strWmiQueryTemplate, string.Empty);
			}
			else
			{
				if( this.ActionType != Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit ||
					this.ActionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit && _origBasicAlertProperties.WmiNamespace != this.WmiNamespace)
				{
					DoeUtils.AddCommaAndNewLineIfNotAdded(script);
					script.AppendFormat(strWmiNsTemplate, DoeUtils.EncloseInScriptString(this.WmiNamespace));
					bOptionAdded = true;
				}
			
				if( this.ActionType != Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit ||
					this.ActionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit && _origBasicAlertProperties.WmiQuery != this.WmiQuery)
				{
					DoeUtils.AddCommaAndNewLineIfNotAdded(script);
					// The query goes inline within N'...', with a null query treated as empty and
					// quotes doubled. For example, A='b' becomes A=''b''.
					script.AppendFormat(strWmiQueryTemplate, (this.WmiQuery ?? string.Empty).Replace("'", "''"));
					bOptionAdded = true;
				}
			}

			return bOptionAdded;
		}
	
		private void AddJob(StringBuilder script)
		{
			string strJobID = string.Empty;
			
			// A job id is scripted for a new alert, for a job switched to another job while it
			// stays checked, or for a job that is newly checked. In every other case strJobID
			// stays empty, and when the job is changed that empty id becomes the empty job id,
			// which detaches the job (a NULL id keeps the alert's job).
			if(this.ActionType != Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit && this.IsJobsChecked)				
				strJobID = this.CurrentJob.Schema;
			else if(this.ActionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit && 
					this.IsJobsChecked == _origBasicAlertProperties.IsJobChecked && this.IsJobsChecked == true && 
					_origBasicAlertProperties.JobTrlLocation != this.CurrentJob.Trl)
				strJobID = this.CurrentJob.Schema;	
			else if(this.ActionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.Edit && 
					this.IsJobsChecked != _origBasicAlertProperties.IsJobChecked && this.IsJobsChecked == true)
				strJobID = this.CurrentJob.Schema;	
			
			// Nothing is written unless IsJobChanged holds. For example, switching from job J1 to
			// J2 while checked scripts J2's Schema as @job_id.
			if(this.IsJobChanged)
			{				
				DoeUtils.AddCommaAndNewLineIfNotAdded(script);
				
				if(strJobID.Length > 0)								
					script.AppendFormat("@job_id = {0}", DoeUtils.EncloseInScriptString(strJobID));
				else
					script.AppendFormat("@job_id = {0}", DoeUtils.EncloseInScriptString(Guid.Empty.ToString()));
			}
		}
		
		/// <summary>
		/// If the operator list was never read, no operator was edited, so nothing is scripted,
		/// except for CreateLike. For CreateLike, reading OperatorsList loads the list and every
		/// operator is scripted. For the other actions only operators flagged as changed are
		/// scripted, under the current alert name.
		/// </summary>
		private string CreateOperatorsStatement()
		{
			if(this._operatorsList == null && this._actionType != Toad.SqlServer.Doe.Common.Enums.EnumActionType.CreateLike)
				return string.Empty; 
			
			StringBuilder strOpertorsStatement = new StringBuilder();
			foreach(OperatorInfo operInfo in this.OperatorsList)
			{
				if(operInfo.IsOperatorChanged || this._actionType == Toad.SqlServer.Doe.Common.Enums.EnumActionType.CreateLike)
				{
					// Script the ignored properties from option page
					operInfo.ScriptOptions = this.ScriptOptions;
					strOpertorsStatement.Append(operInfo.GetScript(this.AlertName, this._connection));
				}
			}

			return strOpertorsStatement.ToString();
		}
		#endregion

		#region Jobs methods
		
		/// <summary>
		/// Reloads the job list without registering it again with the base object.
		/// </summary>
		public void RefreshJobsList()
		{
			this._jobsList = GetJobsList(false);
		}

		[Browsable(false)]
		public Dictionary<string, Toad.Trl.TrlParser> JobsList
		{
			get 
			{
				if(_jobsList == null)
					this._jobsList = GetJobsList(true);
				return _jobsList; 				
			}
		}

		private Dictionary<string, Toad.Trl.TrlParser> GetJobsList(bool addToUsedTrl)
		{
			Quest.Toad.SqlServer.Trl.Jobs.JobListTrl jobsTrl = 
				Quest.Toad.SqlServer.Trl.Jobs.JobListTrl.GetJobListTrl(this._connection);
	
			if(addToUsedTrl)
			{
				this.AddUsedTrl(jobsTrl);			
			}
			
			// Capacity equals the row count. Dictionary.Add throws ArgumentException if two jobs
			// yield the same DatabaseObject key.
			Dictionary<string, Toad.Trl.TrlParser> dictJobs = new Dictionary<string, Quest.Toad.Trl.TrlParser>(jobsTrl.FastTable.Rows.Count);
									
			foreach(FastData.FastRow row in jobsTrl.FastTable.Rows)
			{
				string strJobName = DoeUtils.ReadSqlStringField(row, "Name");
				string strJobId = DoeUtils.ReadSqlGuidField(row, "JobID").ToString();
				// The location is built from name and id as in the loading constructor, so
				// CurrentJob can be matched to the loaded job by Trl.
				string strJobTrl = Quest.Toad.SqlServer.Trl.Jobs.JobTrl.GetJobTrlLocation(this._connection, strJobName, strJobId);
				
				Toad.Trl.TrlParser jobTrl = new Quest.Toad.Trl.TrlParser(strJobTrl);

				dictJobs.Add(jobTrl.DatabaseObject, jobTrl);
			}

			return dictJobs;
		}

		/// <summary>
		/// The same field as JobToRefresh. AddJob scripts its Schema as the job id.
		/// </summary>
		public Quest.Toad.Trl.TrlParser CurrentJob
		{
			get 
			{
				return this._jobTrl;
			}
			set
			{
				if(value != this._jobTrl)
					this._jobTrl = value;
			}
		}
		#endregion Jobs methods
		
		#region Operators methods
		
		[Browsable(false)]
		public List<OperatorInfo> OperatorsList
		{
			get 
			{
				// One OperatorInfo is built per server operator. For a loaded alert, the Email,
				// Netsend and Pager settings are copied from the operators linked to it. For
				// example, server operators A, B and C, with B notified by email, give A default,
				// B with email, and C default. The list is cached until replaced.
				if(this._operatorsList == null)
				{
					Quest.Toad.SqlServer.Trl.Operators.OperatorListTrl operListTrl = 
						Quest.Toad.SqlServer.Trl.Operators.OperatorListTrl.GetOperatorListTrl(this._connection);
		
					List<string> operatorsList = operListTrl.Names;
					this._operatorsList = new List<OperatorInfo>(operatorsList.Count);

					List<OperatorInfo> currentOpersList = null;
					
					if(this._actionType != Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create)
					{	
						// The lookup uses the name stored on the server, because an edited name
						// does not exist there yet.
						string strCurrentAlertName = (this._name.Equals(_origBasicAlertProperties.Name)) ?
							this._name : _origBasicAlertProperties.Name;
						
						Quest.Toad.SqlServer.Trl.Alerts.OperatorsForAlertInfoTrl operForAlertTrl = 
							Quest.Toad.SqlServer.Trl.Alerts.OperatorsForAlertInfoTrl.GetOperatorsForAlertInfoTrl(this._connection, strCurrentAlertName);
						currentOpersList = operForAlertTrl.OperatorInfoList;
					}
				
					foreach(string operName in operatorsList)
					{						
						OperatorInfo operInfo = FindOperatorInList(currentOpersList, operName);

						if(operInfo == null)
							this._operatorsList.Add(new OperatorInfo(operName, this._actionType));
						else
							this._operatorsList.Add(new OperatorInfo(operName, operInfo.Email, operInfo.Netsend, operInfo.Pager, this._actionType));
					}					
				}				
		
				return _operatorsList;
			}
			set
			{
				this._operatorsList = value;
			}
		}
		
		/// <summary>
		/// A linear search by exact, case-sensitive name. A null list, as for a new alert, gives
		/// null.
		/// </summary>
		private OperatorInfo FindOperatorInList(List<OperatorInfo> opersList, string operName)
		{
			OperatorInfo operInfo = null;
			
			if(opersList != null)
				operInfo = opersList.Find(delegate(OperatorInfo operInfo1)
					{
						return operInfo1.OperatorName == operName;
					} );
			
			return operInfo;
		}
		#endregion

		#region IValueEditing Members

		/// <summary>
		/// Removing before adding keeps a single subscription however often this runs.
		/// </summary>
		public override void ActivatePropertiesValidator()
		{
			ValueValidating -= new ValidateValue(OnValidateValue);
			ValueValidating += new ValidateValue(OnValidateValue);
		}

		/// <summary>
		/// For Value, the input must parse as an int greater than 0; "0" or "abc" returns the
		/// localized error, while "5" returns null. DatabaseNameBrowsable is not checked here.
		/// Other names go to SqlServerMessageProperties.OnValidateValue.
		/// </summary>
		static string OnValidateValue(object oSender, string propName, ref object oValueActual, object oValueOld, System.ComponentModel.CancelEventArgs cancelEventArgs)
		{		 
			string strErrorText = null;
			int nRes;
			bool bRes = int.TryParse(Convert.ToString(oValueActual), out nRes);
			
			switch (propName)
			{
				case "Value" :
				if(bRes)				
					bRes = nRes > 0;
				
				if (!bRes)
					strErrorText = Quest.Toad.Util.Global.GetString(typeof(AlertProperties), "Input value is not a valid counter value. Value must be greater than 0.", new object[] {});
				break;
				
				case "DatabaseNameBrowsable" : break;

				default:
					strErrorText = SqlServerMessageProperties.OnValidateValue(oSender, propName, ref oValueActual, oValueOld, cancelEventArgs);
					break;
			}
			return strErrorText;
		}
		#endregion
		#region ICloneable Members

		/// <summary>
		/// Returns a fresh new-alert object on the same connection; none of the current values are
		/// carried over.
		/// </summary>
		public object Clone()
		{
			return new AlertProperties(this._connection);
		}

		#endregion
		protected override void CalculateVisible()
		{
			// Event alerts show database, dependence, severity and keyword, plus the read-only or
			// editable error number chosen by the dependence. Performance alerts show the five
			// condition fields. The WMI namespace appears only when neither applies.
			bool bAlertMessageAndAlertSeverity =  (this._alertType == EnumAlertType.SqlServerEvent) && (_alertType != EnumAlertType.WmiEvent);
			bool bPerfCondition = this.AlertType == EnumAlertType.SqlServerPerfomanceConditon && (this.AlertType != EnumAlertType.WmiEvent);
			
			SetVisible("AlertTypeBrowsable", true);
			SetVisible("Enabled", true);
			SetVisible("DatabaseName", false);
			SetVisible("DatabaseNameBrowsable", bAlertMessageAndAlertSeverity);
			SetVisible("AlertDependence", bAlertMessageAndAlertSeverity);
			SetVisible("MessageNumberReadOnly", bAlertMessageAndAlertSeverity && this._alertDependence == EnumAlertDependence.Severity);
			SetVisible("MessageNumber", bAlertMessageAndAlertSeverity && this._alertDependence == EnumAlertDependence.ErrorNumber);
			SetVisible("SeverityLevel", bAlertMessageAndAlertSeverity);
			SetVisible("MessageText", bAlertMessageAndAlertSeverity);
			SetVisible("PerformanceObjectBrowsable", bPerfCondition);
			SetVisible("PerformanceCounterBrowsable", bPerfCondition);
			SetVisible("PerformanceInstanceBrowsable", bPerfCondition);
			SetVisible("CounterConditions", bPerfCondition);
			SetVisible("Value", bPerfCondition);
			SetVisible("WmiNamespace", !bAlertMessageAndAlertSeverity && !bPerfCondition);			
		}

		protected override void CalculateEditable()
		{
			bool bAlertMessageAndAlertSeverity =  (this.AlertType == EnumAlertType.SqlServerEvent) && (this.AlertType != EnumAlertType.WmiEvent);
			bool bPerfCondition = this.AlertType == EnumAlertType.SqlServerPerfomanceConditon && (this.AlertType != EnumAlertType.WmiEvent);
			
			SetEditable("AlertTypeBrowsable", true);
			SetEditable("Enabled", true);
			SetEditable("SeverityLevel", this._alertDependence == EnumAlertDependence.Severity);
			
			SetEditable("DatabaseName", false);
			SetEditable("DatabaseNameBrowsable", bAlertMessageAndAlertSeverity);
			SetEditable("AlertDependence", bAlertMessageAndAlertSeverity);
			SetEditable("MessageNumber", bAlertMessageAndAlertSeverity && this._alertDependence == EnumAlertDependence.ErrorNumber);
			SetEditable("SeverityLevel", bAlertMessageAndAlertSeverity && this._alertDependence == EnumAlertDependence.Severity);
			SetEditable("MessageText", bAlertMessageAndAlertSeverity);
			SetEditable("PerformanceObjectBrowsable", bPerfCondition);
			SetEditable("PerformanceCounterBrowsable", bPerfCondition);
			// Reading PerformanceInstanceBrowsable here may load the instance list when the object
			// is attached to a grid. A counter with no instances leaves the instance read-only.
			SetEditable("PerformanceInstanceBrowsable", bPerfCondition && PerformanceInstanceBrowsable.ValuesList != null && 
				PerformanceInstanceBrowsable.ValuesList.Count > 0);
			SetEditable("CounterConditions", bPerfCondition);
			SetEditable("Value", bPerfCondition);
			SetEditable("WmiNamespace", !bAlertMessageAndAlertSeverity && !bPerfCondition);			
		}
		
		/// <summary>
		/// Unhooks the validator added by ActivatePropertiesValidator before the base object is
		/// disposed.
		/// </summary>
		protected override void Dispose(bool bDisposing)
		{
			if (bDisposing)
			{
				ValueValidating -= new ValidateValue(OnValidateValue);
			}	
			
			base.Dispose(bDisposing);
		}
		
		/// <summary>
		/// Returns false only for DatabaseNameBrowsable and true for every other property name.
		/// </summary>
		private bool OnIsEditableValue(string propName)
		{
			bool bRes = true;
			string strPropName = propName;			
			switch(strPropName)
			{
				case "DatabaseNameBrowsable" : bRes = false; break;				
			}

			return bRes;
		}		
		
		
		#region Static InitializePerformanceEditor
		
		/// <summary>
		/// The ref parameter lets a new editor be stored in the caller's field. The object list
		/// loads once. An empty object name selects the list's first entry; otherwise the given
		/// name is used.
		/// </summary>
		static void InitializePerformanceObjectsEditor(ref Toad.SqlServer.Doe.Common.Editors.EditorData editorData, PerformanceConditionsTrl perfCondTrl, string performanceObject)
		{
			if (editorData == null)
				editorData = new Toad.SqlServer.Doe.Common.Editors.EditorData();
			
			if (editorData.ValuesList == null)
				editorData.ValuesList = perfCondTrl.GetPerformanceObjectsList();
				
			if (performanceObject.Length > 0) {
				editorData.ObjectValue = editorData.ToStringValue = performanceObject;
			} else {
				editorData.ObjectValue = editorData.ToStringValue = editorData.ValuesList[0].ToString();
			}
		}
		
		/// <summary>
		/// A changed object reloads the counters and selects the first, setting both value and
		/// text. Otherwise the list loads only if missing and the given counter is kept as
		/// ObjectValue.
		/// </summary>
		static void InitializePerformanceCountersEditor(ref Toad.SqlServer.Doe.Common.Editors.EditorData editorData, PerformanceConditionsTrl perfCondTrl, string performanceObject, bool perfObjectChanged,string performanceCounter)
		{
			if (editorData == null)
				editorData = new Toad.SqlServer.Doe.Common.Editors.EditorData();
			
			if(perfObjectChanged)
			{
				editorData.ValuesList = perfCondTrl.GetPerformanceCountersList(performanceObject);
				editorData.ObjectValue = editorData.ValuesList[0];
				editorData.ToStringValue = editorData.ObjectValue.ToString();
			}
			else if (editorData.ValuesList == null)
			{
				editorData.ValuesList = perfCondTrl.GetPerformanceCountersList(performanceObject);
				editorData.ObjectValue = performanceCounter;
			}
		}
	
		/// <summary>
		/// A changed object reloads the instances for the counter and selects the first, or null
		/// when the list is null or empty. Otherwise the list loads only if missing and the given
		/// instance is kept.
		/// </summary>
		static void InitializePerformanceInstanceEditor(ref Toad.SqlServer.Doe.Common.Editors.EditorData editorData, PerformanceConditionsTrl perfCondTrl, string performanceObject, bool perfObjectChanged, string performanceCounter, string performanceInstance)
		{
			if (editorData == null)
				editorData = new Toad.SqlServer.Doe.Common.Editors.EditorData();
			
			if(perfObjectChanged)
			{
				editorData.ValuesList = perfCondTrl.GetPerformanceInstancesList(performanceObject, performanceCounter);
				editorData.ObjectValue = (editorData.ValuesList != null && editorData.ValuesList.Count > 0) ?
					editorData.ValuesList[0] : null;
				editorData.ToStringValue = (editorData.ObjectValue != null) ? 
					editorData.ObjectValue.ToString() : null;
			}
			else if (editorData.ValuesList == null)
			{
				editorData.ValuesList = perfCondTrl.GetPerformanceInstancesList(performanceObject, performanceCounter);
				editorData.ObjectValue = performanceInstance;
			}				
		}
		#endregion
		
	}
	#endregion Class AlertProperties
}
