/*
 * Holds the editable properties of a SQL Server DML trigger for a property grid and turns them
 * into CREATE or ALTER and ENABLE or DISABLE scripts. The constructor fills a live property struct
 * from the trigger's ITrl through LoadProperties, then keeps a snapshot of it as the original.
 * Later comparisons between the live struct and that snapshot decide which statements GetScript
 * emits. Most setters report changes through notifyAboutChanges to OnPropertiesUpdated, which pins
 * view-parent triggers to INSTEAD OF. Static handlers use the same class to enable or disable
 * selected triggers from menu items and to enable or hide those items.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Security.Permissions;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Collections.Specialized;
using Microsoft.SqlServer.Types;

using DevExpress.XtraBars;	// for BarItem
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer;
using Quest.Toad.ActionManagement;
using Quest.Toad.Doe;
using Quest.Toad.Notification;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.QP5Parser;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.ObjectProperties.Triggers;
using Quest.Toad.SqlServer.Trl.Users;
using Quest.Toad.SqlServer.Trl.Triggers;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;
using Quest.Toad.Cache;
using Torritix.Common.Attributes;
using System.Collections;
using Quest.Toad.GlobalizedProperties;		// for globalization
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Doe.Triggers
{
	/// <summary>
	/// Summary description for TriggerProperties.
	/// </summary>
	internal sealed class TriggerProperties: BaseGlobalizedObject
    {
// property names
		public const string Insert_PropertyName			= "Insert";
		public const string Update_PropertyName		= "Update";
		public const string Delete_PropertyName			= "Delete";
        /// <summary>
        /// These names are the keys that CalculateVisible and CalculateEditable pass to SetVisible
        /// and SetEditable, so they must match the property names exactly.
        /// </summary>
        public const string ExecutionTypeBrowsable_PropertyName = "ExecutionTypeBrowsable";
        public const string ExecutionTypeItems_PropertyName = "ExecutionTypeItems";
        public const string IsEncrypted_PropertyName        = "IsEncrypted";
// execute as property names
        public const string ExecuteAsUse_PropertyName		= "ExecuteAsUse";
        public const string ExecuteAs_PropertyName		= "ExecuteAs";
//
        public const string EnabledBrowsable_PropertyName   = "EnabledBrowsable";
//
        public const string QuotedIdentifier_PropertyName = "QuotedIdentifier";
        public const string AnsiNulls_PropertyName = "AnsiNulls";
// consts

    /// <summary>
    /// Sql Sqript initial length. 
    /// </summary>
        public static readonly int InitialScriptLength = ScriptUtils.DefaultObjectScriptLength;
        static private string s_sBodyScriptParseError = Global.GetString(typeof(TriggerProperties), "-- Trigger body loading error.");

        /// <summary>
        /// Live values that nearly every public property reads and writes; the scripting methods
        /// compare them against _triggerPropertiesStructOriginal.
        /// </summary>
        private TriggerPropertiesStruct _triggerPropertiesStruct = TriggerPropertiesStruct.Default;
        /// <summary>
        /// Baseline taken at the end of the constructor. IsCreateOrAlterNeed,
        /// IsEnableAfterAlterNeed, IsDisableAfterNeed and IsNonStubScript compare against it, and
        /// EnableTrigger edits its Enabled value on purpose.
        /// </summary>
        private TriggerPropertiesStruct _triggerPropertiesStructOriginal = TriggerPropertiesStruct.Default;
        /// <summary>
        /// LoadProperties branches on this value, so the constructor sets it before loading.
        /// </summary>
        private EnumActionType _actionType = EnumActionType.Create;
		private IConnection connection;
		/// <summary>
		/// Parsed full script of an existing trigger. It is set only on the Alter path for triggers
		/// that are neither CLR nor encrypted. GetScript uses it for original-text output, and
		/// Dispose releases it.
		/// </summary>
		private QP5ParserDocument	_qp5ParserDocument = null;
		/// <summary>
		/// User list for the execute-as drop-down, filled in LoadProperties. The ExecuteAs setter
		/// selects into it and copies its value into the struct.
		/// </summary>
		private ExecuteAsData		_executeAsDataExecuteAs = null;
		private ITrl _itrl = null;
        private bool _bCLRObject = false;
        /// <summary>
        /// Choices for the execution type. LoadProperties fills them only for existing triggers
        /// whose parent is not a view.
        /// </summary>
        IList _ilstObjectTypeItems = null;

        // execute as properties
        private EnumExecuteAsType  _executeAsUserEnum = EnumExecuteAsType.Caller;
        private bool _executeAsUserSpecial = true;
        private string _executeAsUserUserName = "";
		private bool m_bLoading = true;
        
		public TriggerProperties(ITrl itrl, EnumActionType actionType):
			base()
		{
			// Cached so that the ExecuteAs getter, InvalidateOwnTrls and the CLR branch of
			// GetScriptHeaderEnd can reach the server without going through _itrl.
			connection = itrl.Connection;
            // Cleared first, so the ExecuteAs getter builds its full list instead of returning an
            // empty EditorData.
            LoadingIndicator = false;
// Globalization
			DefaultVisible = true;
			DefaultEditable = true;
// Globalization
            _itrl = itrl;
			// The order matters. ActionType must be set before LoadProperties, and the snapshot is
			// taken only after loading, so freshly loaded values count as unchanged.
			this.ActionType = actionType;
			LoadProperties();
		    _triggerPropertiesStructOriginal = _triggerPropertiesStruct;
		}

	// common properties

// Localization
// Global properties.
        [Browsable(false)]
		public bool LoadingIndicator
		{
			get { return m_bLoading; }
			set { m_bLoading = value; }
		}

		[Browsable(false)]
		public EnumActionType ActionType
		{
			get { return _actionType; }
			set
			{
				_actionType = value;
			}
		}

        [Browsable(false)]
		public TriggerPropertiesStruct TriggerPropertiesStructVal
		{
			get {return _triggerPropertiesStruct;}
			// Assigns without notification, so no OnPropertiesUpdated side effects run when a
			// whole struct is swapped in.
			set
			{
				// Overview Grid requires this because the datacontainer list contains only one object,
				// which has to be put into the trl after the properties are filled. Normally the trl is
				// already set before the properties are filled
				_triggerPropertiesStruct = value;
			}
		}

		/// <summary>
		/// Trigger Name
		/// </summary>
        [Browsable(false)]
        public string ObjectName
		{
			get { return _triggerPropertiesStruct.TriggerName; }
			set
			{
				// Notifies only on a real change. Assigning the same value therefore does not
				// rerun OnPropertiesUpdated.
				if ( _triggerPropertiesStruct.TriggerName != value )
				{
					_triggerPropertiesStruct.TriggerName = value;
					notifyAboutChanges();
				}
			}
		}

		/// <summary>
		/// Is this trigger is CLR trigger (user-defined function).
		/// </summary>
		[Browsable(false)]
		public bool CLRObject
		{
			[DebuggerStepThrough]
			get { return _bCLRObject; }
			[DebuggerStepThrough]
			set { _bCLRObject = value; }
		}

        [Browsable(false)]
		public bool IsTriggerDatabaseNameChanged
		{
			get
			{
				// True once the live database name differs from the one loaded at construction.
				return (_triggerPropertiesStruct.DatabaseName != _triggerPropertiesStructOriginal.DatabaseName);
			}
		}
        [Browsable(false)]
        public bool IsTableNameChanged
		{
			get
			{
				// Compares schema and parent joined with a dot. For example, schema dbo with
				// parent Orders gives "dbo.Orders" on each side.
				return (_triggerPropertiesStruct.SchemaName + "." + _triggerPropertiesStruct.ParentName != _triggerPropertiesStructOriginal.SchemaName + "." + _triggerPropertiesStructOriginal.ParentName);
			}
		}
        [Browsable(false)]
		public bool IsTriggerNameChanged
		{
			get
			{
				return (_triggerPropertiesStruct.TriggerName != _triggerPropertiesStructOriginal.TriggerName);
			}
		}
		/// <summary>
		/// 
		/// </summary>
        [Browsable(false)]
        public string DatabaseName
		{
			get { return _triggerPropertiesStruct.DatabaseName; }
			set
			{
				if ( _triggerPropertiesStruct.DatabaseName!= value )
				{
					_triggerPropertiesStruct.DatabaseName = value;
					notifyAboutChanges();
				}
			}
		}
		/// <summary>
		///  Table schema.
		/// </summary>
        [Browsable(false)]
		public string SchemaName
		{
			get { return _triggerPropertiesStruct.SchemaName; }
			set
			{
				if ( _triggerPropertiesStruct.SchemaName != value )
				{
					_triggerPropertiesStruct.SchemaName = value;
					notifyAboutChanges();
				}
			}
		}

		/// <summary>
		/// Table or View name which has current trigger
		/// </summary>
        [Browsable(false)]
		public string ParentName
		{
			get { return _triggerPropertiesStruct.ParentName; }
			set
			{
				if ( _triggerPropertiesStruct.ParentName != value )
				{
					_triggerPropertiesStruct.ParentName = value;
					notifyAboutChanges();
				}
			}
		}

        [Browsable(false)]
		public ToadObjectType ParentType
		{
			get { return _triggerPropertiesStruct.ParentType; }
			set
			{
				if ( _triggerPropertiesStruct.ParentType != value )
				{
					_triggerPropertiesStruct.ParentType= value;
					notifyAboutChanges();
				}
			}
		}
		[Browsable(false)]
		public string Body
		{
			get { return _triggerPropertiesStruct.Body; }

			// Writes straight into the struct without notification. A changed body is still
			// detected later by the struct comparison in IsCreateOrAlterNeed.
			set { _triggerPropertiesStruct.Body = value; }
		}

		/// <summary>
		/// Major version of DB.
		/// </summary>
        [Browsable(false)]
		public int DBVersionMajor
		{
			get { return _triggerPropertiesStruct.DBVersionMajor; }
			set
			{
				if ( _triggerPropertiesStruct.DBVersionMajor != value )
				{
					_triggerPropertiesStruct.DBVersionMajor = value;
					notifyAboutChanges();
				}
			}
		}

		/// <summary>
		/// Minor version of DB.
		/// </summary>
        [Browsable(false)]
		public int DBVersionMinor
		{
			get { return _triggerPropertiesStruct.DBVersionMinor; }
			set
			{
				if ( _triggerPropertiesStruct.DBVersionMinor != value )
				{
					_triggerPropertiesStruct.DBVersionMinor = value;
					notifyAboutChanges();
				}
			}
		}

        [Browsable(false)]
		public EnumTriggerExecType ExecutionType
		{
			get { return _triggerPropertiesStruct.ExecutionType; }
			set
			{
				if ( _triggerPropertiesStruct.ExecutionType != value )
				{
					_triggerPropertiesStruct.ExecutionType= value;
					notifyAboutChanges();
				}
			}
		}

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IList ExecutionTypeItems 
		{
			// Stored without notification; only the grid reads this list.
			get { return _ilstObjectTypeItems; }
			set
			{
				if (_ilstObjectTypeItems != value)
				{
					_ilstObjectTypeItems = value;
				}
			}
		}

		/// <summary>
		/// True - if definition of trigger object is enabled.
		/// </summary>
		[Browsable(false)]
		public EnumBoolTriplicate Enabled
		{
			get { return  _triggerPropertiesStruct.Enabled; }
			set
			{

				if ( _triggerPropertiesStruct.Enabled != value )
				{
					_triggerPropertiesStruct.Enabled = value;
					notifyAboutChanges();
				}
			}
		}

		/// <summary>
		/// Execute trigger. EnumTriggerExecType.After | EnumTriggerExecType.InsteadOf.
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint),
		TypeConverter(typeof(EnumThrowIntWDefaultConverter<EnumTriggerExecType>)),
		PropertyOrder(10),
		GlobalizedCategory(" General"),
		GlobalizedName("Execute Trigger")]
		public int ExecutionTypeBrowsable
		{
			// Integer view of ExecutionType for the grid's enum converter. The setter casts back,
			// writes the struct directly and then notifies.
			get { return (int) ExecutionType ; }
			set
			{
				EnumTriggerExecType exectype = (EnumTriggerExecType)value;
				if (_triggerPropertiesStruct.ExecutionType != exectype)
				{
					_triggerPropertiesStruct.ExecutionType= exectype;
					notifyAboutChanges();
				}
			}
		}

		/// <summary>
		/// True - if definition of trigger object is enabled or disabled.
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint),
         TypeConverter(typeof(EnumThrowIntWDefaultConverter<EnumBoolTriplicate>)),
		PropertyOrder(20),
		GlobalizedCategory("Settings"),
		GlobalizedName("Enabled")]
		public int EnabledBrowsable
		{
			get { return  (int) Enabled; }
			set
			{
				EnumBoolTriplicate enabled = (EnumBoolTriplicate)value;
				if (_triggerPropertiesStruct.Enabled != enabled )
				{
					// Goes through the Enabled property, which notifies on the change itself.
					this.Enabled = enabled;
					notifyAboutChanges();
				}
			}
		}

		/// <summary>
		/// True - if trigger code is encrytped (need for recompile).
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint),
		PropertyOrder(30),
		GlobalizedCategory("Settings"),
		GlobalizedName("Encryption")]
		[TypeConverter(typeof(BoolConverter))]
		public bool IsEncrypted
		{
			get
			{
				// On an Azure connection this reports false whatever is stored. Scripts built
				// there never get WITH ENCRYPTION, and IsNonStubScript never picks the stub form.
				// The setter still stores the flag, without notification.
				if (Quest.Toad.SqlServer.Common.Utils.IsAzure(_itrl.Connection))
					return false;

				return _triggerPropertiesStruct.IsEncrypted;
			}
			set
			{
				if (_triggerPropertiesStruct.IsEncrypted != value)
				{
					_triggerPropertiesStruct.IsEncrypted = value;
				}
			}
		}

		[Browsable(false)]
		public EnumBoolTriplicate EnumNotForReplication
		{
			get { return _triggerPropertiesStruct.NotForReplication; }
			set
			{
				if (_triggerPropertiesStruct.NotForReplication != value)
				{
					_triggerPropertiesStruct.NotForReplication = value;
					notifyAboutChanges();
				}
			}
		}

		[RefreshProperties(RefreshProperties.Repaint),
		TypeConverter(typeof(EnumThrowIntWDefaultConverter<EnumBoolTriplicate>)),
		PropertyOrder(40),
		GlobalizedCategory("Settings"),
		GlobalizedName("Not for replication")]
		public int NotForReplication
		{
			// Integer form of the triplicate. LoadProperties stores 1 when the loaded trigger is
			// not-for-replication and 2 otherwise, and GetScriptHeaderEnd emits NOT FOR
			// REPLICATION only for 1.
			get { return  (int) EnumNotForReplication; }
			set { EnumNotForReplication = (EnumBoolTriplicate) value; }
		}

		/// <summary>
		/// True if insert trigger
		/// </summary>
		[PropertyOrder(50),
		TypeConverter(typeof(BoolConverter)),
		GlobalizedCategory("DML Events"),
		GlobalizedName("Insert"),
		RefreshProperties(RefreshProperties.Repaint),
		Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		public bool Insert
		{
			get { return _triggerPropertiesStruct.Insert; }
			set
			{
				if ( _triggerPropertiesStruct.Insert != value )
				{
					_triggerPropertiesStruct.Insert = value;
					notifyAboutChanges();
				}
			}
		}


		/// <summary>
		/// True if Update trigger
		/// </summary>
		[TypeConverter(typeof(BoolConverter)),
		PropertyOrder(60),
		GlobalizedCategory("DML Events"),
		GlobalizedName("Update"),
		RefreshProperties(RefreshProperties.Repaint),
		Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		public bool Update
		{
			get { return _triggerPropertiesStruct.Update; }
			set
			{
				if ( _triggerPropertiesStruct.Update != value )
				{
					 _triggerPropertiesStruct.Update = value;
					notifyAboutChanges();
				}
			}
		}

		/// <summary>
		/// True if Delete trigger
		/// </summary>
        [GlobalizedCategory("DML Events"),
		TypeConverter(typeof(BoolConverter)),
		PropertyOrder(70),
		GlobalizedName("Delete"),
		RefreshProperties(RefreshProperties.Repaint),
		Editor(typeof(BoolEditor), typeof(UITypeEditor))]
		public bool Delete
		{
			get { return _triggerPropertiesStruct.Delete; }
			set
			{
				if ( _triggerPropertiesStruct.Delete != value )
				{
					_triggerPropertiesStruct.Delete = value;
					notifyAboutChanges();
				}
			}
		}

		/// <summary>
		/// True if apply "ExecuteAs" statement.
		/// </summary>
        [GlobalizedCategory("Execution Context"),
		Editor(typeof(BoolEditor), typeof(UITypeEditor)),
		TypeConverter(typeof(BoolConverter)),
		PropertyOrder(80),
		GlobalizedName("Use"),
		RefreshProperties(RefreshProperties.All)]
		public bool ExecuteAsUse
		{
			get { return _triggerPropertiesStruct.UseExecuteAs; }
			set
			{
				if ( _triggerPropertiesStruct.UseExecuteAs != value )
				{
					_triggerPropertiesStruct.UseExecuteAs = value;
					notifyAboutChanges();
				}
			}
		}


		/// <summary>
		/// ExecuteAs user.
		/// </summary>
        [GlobalizedCategory("Execution Context"),
		Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor)),
		PropertyOrder(90),
		GlobalizedName("User")]
		public EditorData ExecuteAs
		{
			get
			{
				EditorData ed = new EditorData();
				// While loading is flagged, the grid gets an empty EditorData and no user lookup
				// is made.
				if (LoadingIndicator)
					return ed;
	// create list of users
				ed.ObjectValue = null;
				ed.ValuesList = new ArrayList();
		// special user
				EditorData ed1;
				// Adds one entry for each execute-as enum value. An entry becomes the selection
				// when the special flag is set and it matches ExecuteAsUserEnum.
				foreach( EnumExecuteAsType item in Enum.GetValues(typeof(EnumExecuteAsType)) )
				{
					ed1 = new EditorData();
					ed1.ToStringValue = DoeUtils.GetGlobalizedName(item);
					ed1.ObjectValue = item;
					ed.ValuesList.Add(ed1);
					if (ExecuteAsUserSpecial && item == ExecuteAsUserEnum)
						ed.ObjectValue = ed1;
				}

// if USER exists set it as VALUE in Editor
				string strUserName;
				EditorData ed2;
				// Then adds each user of the trigger's database. A user becomes the selection when
				// the special flag is clear and the name matches ExecuteAsUserUserName.
				UserListTrl userlisttrl = UserListTrl.GetUserListTrl(this.connection, GetDatabaseName());
				if (userlisttrl != null)
				{
					foreach( ITrl trl in userlisttrl.GetTrls() )
					{
						strUserName = trl.Parser.DatabaseObject;
						ed2 = new EditorData();
						ed2.ToStringValue = strUserName;
						ed2.ObjectValue = strUserName;
						ed.ValuesList.Add(ed2);
						if (!ExecuteAsUserSpecial && strUserName == ExecuteAsUserUserName)
							ed.ObjectValue = ed2;
					}
				}
				// When nothing matched, for example a stored user name not in the list, the state
				// falls back to Caller with the special flag set. These setters also raise
				// OnPropertiesUpdated.
				if (ed.ObjectValue == null)
				{
					this.ExecuteAsUserSpecial = true;
					this.ExecuteAsUserEnum = EnumExecuteAsType.Caller;
					EditorData ed3 = new EditorData();
					if (this.ExecuteAsUserSpecial)
					{
						ed3.ObjectValue = this.ExecuteAsUserEnum;
						ed3.ToStringValue = DoeUtils.GetGlobalizedName(this.ExecuteAsUserEnum);
					}
					else
					{
						ed3.ObjectValue = this.ExecuteAsUserUserName;
						ed3.ToStringValue = this.ExecuteAsUserUserName;
					}
					ed.ObjectValue = ed3;
				}
				// The displayed text follows the final state, not the selected entry object.
				if (this.ExecuteAsUserSpecial)
					ed.ToStringValue = DoeUtils.GetGlobalizedName(this.ExecuteAsUserEnum);
				else
					ed.ToStringValue = this.ExecuteAsUserUserName;
				return ed;
			}
			set
			{
				// Keeps the ExecuteAsData selection and struct.ExecuteAs in step with the grid
				// choice, so the struct comparison sees an execute-as change.
				this._executeAsDataExecuteAs.SelectItem(value.ObjectValue.ToString());
				_triggerPropertiesStruct.ExecuteAs = (string)this._executeAsDataExecuteAs.ObjectValue;
		// yet another type: a user selected from the pulldown
				EditorData ed = value.ObjectValue as EditorData;
				if (ed == null)
					ed = value;
				// An enum value marks a special context. Any other value is taken as a user name
				// from its string form.
				if (ed.ObjectValue is EnumExecuteAsType)
				{
					this.ExecuteAsUserSpecial = true;
					this.ExecuteAsUserEnum = (EnumExecuteAsType)ed.ObjectValue;
				}
				else
				{
					this.ExecuteAsUserSpecial = false;
					this.ExecuteAsUserUserName = ed.ToString();
				}
			    notifyAboutChanges();
			}
		}

		//=======================================================================
		public string GetDatabaseName()
		{
			// Used by the ExecuteAs getter to pick which database's users to list.
			return this.DatabaseName;
		}


        [PropertyOrder(0),
        GlobalizedName("Quoted identifier"),
        GlobalizedCategory("Options")]
        public bool QuotedIdentifier
        {
            get
            {
                // QuotedIdentifier and AnsiNulls live only in the struct and do not notify. A
                // change still makes IsCreateOrAlterNeed true through the struct comparison.
                return _triggerPropertiesStruct.QI;
            }
            set
            {
                if (value != _triggerPropertiesStruct.QI)
                {
                    _triggerPropertiesStruct.QI = value;
                }
            }
        }

        [GlobalizedCategory("Options"), GlobalizedName("ANSI NULLs"), PropertyOrder(10)]
        public bool AnsiNulls
        {
            get
            {
                return _triggerPropertiesStruct.AnsiNulls;
            }
            set
            {
                if (value != _triggerPropertiesStruct.AnsiNulls)
                {
                    _triggerPropertiesStruct.AnsiNulls = value;
                }
            }
        }

		[Browsable(false)]
		public EnumExecuteAsType ExecuteAsUserEnum
		{
			get{ return _executeAsUserEnum;}
			set
			{
				// These execute-as setters call OnPropertiesUpdated directly instead of going
				// through notifyAboutChanges, with the same effect.
				if (value != _executeAsUserEnum)
				{
					_executeAsUserEnum = value;
					OnPropertiesUpdated(this, null);
				}
			}
		}

		[Browsable(false)]
		public string ExecuteAsUserUserName
		{
			get{return _executeAsUserUserName;}
			set
			{
				if (value != _executeAsUserUserName)
				{
					_executeAsUserUserName = value;
					OnPropertiesUpdated(this, null);
				}
			}
		} 

		/// <summary>
		/// Test whether "value == special constant"
		/// </summary>
		[Browsable(false)]
		private bool ExecuteAsUserSpecial
		{
			get{return _executeAsUserSpecial;}
			set
			{
				if (value != _executeAsUserSpecial)
				{
					_executeAsUserSpecial = value;
					OnPropertiesUpdated(this, null);
				}
			}
		}


		[Browsable(false)]
        public DBObjectIDStruct AssemblyReferenceID
        {
			get { return _triggerPropertiesStruct.AssemblyReferenceID; }
			set { _triggerPropertiesStruct.AssemblyReferenceID = value; }
		}

	// override base methods
		public override void OnPropertiesUpdated(object sender, EventArgs args)
		{
			// After the base handling, triggers on views are pinned to INSTEAD OF. The
			// ExecutionType setter notifies only on a change, so this re-entry stops after one
			// round.
			base.OnPropertiesUpdated(sender, args);

            if (ParentType == ToadObjectType.View)
            {
                ExecutionType = EnumTriggerExecType.InsteadOf;
            }
		}

		#region Persistent fields

		/// <summary>
		/// When true, IsCreateOrAlterNeed returns true without comparing against the snapshot.
		/// </summary>
		private bool _changed = false;
		
		[Browsable(false)]
		public bool Changed
		{
			get { return _changed;}
			set { _changed = value; }
		}
		#endregion

		#region Obrerrides

        /// <summary>
		/// Gets the information of trigger
		/// </summary>
		/// <returns></returns>
        public override string ToString() 
        {
            // Each dot is added when the text built so far is non-empty, not when the next part
            // is. Database Sales, schema dbo, parent Orders and trigger trg give
            // "Sales.dbo.Orders.trg". An empty database with schema dbo gives "dbo.Orders.trg".
            string sb = this.DatabaseName;
            if( sb != string.Empty) sb = sb + ".";
            sb = sb + this.SchemaName;
            if( sb != string.Empty) sb = sb + ".";
            sb = sb + this.ParentName;
            if( sb != string.Empty) sb = sb + ".";
            sb = sb + this.ObjectName;
            
            return sb ;
        }
		#endregion

		#region Static methods

		/// <summary>
		/// Menu click handlers that map to EnableTrigger with the requested state.
		/// </summary>
		public static void EnableTriggerHandler(object sender, ItemClickEventArgs e)
		{
			EnableTrigger(true, sender, e);
		}

		public static void DisableTriggerHandler(object sender, ItemClickEventArgs e)
		{
			EnableTrigger(false, sender, e);
		}

		public static void EnableTrigger(bool bEnable, object sender, ItemClickEventArgs e)
		{
			// Finds the UI action behind the clicked item. Nothing happens when there is none or
			// when it has no data trls.
			UIActionEntry entry = UIActionEntry.GetUIActionEntry(e.Item);
			if (entry != null)
			{
			    if (entry.InvocationPoint.Action == null)
			    {
                    //Happens if gets disabled and then enabled from the Daemon Manager, someone else can reinit proper Action after runtime has been created
			    }

				ITrl[] dataTrls = entry.UIInvocationPoint.GetDataTrls();
			    if (dataTrls == null)
			        return;

			    foreach (ITrl trlFileInfo in dataTrls)
			    {
                    // get the object trl in case our data trls are linked trls
                    ITrlObjectLink trlLinked = trlFileInfo as ITrlObjectLink;
                    // Linked trls are replaced by the object they point to, so the trigger itself
                    // is loaded.
                    ITrl trl = (trlLinked != null) ? trlLinked.GetLinkObjectTrl() : trlFileInfo;
					EnableTrigger(bEnable, trl);
                }
			}
		}

		public static void EnableTrigger(bool bEnable, ITrl itrl)
		{
			// Loads the current state of the trigger in Alter mode for each click.
			TriggerProperties properties = new TriggerProperties(itrl, EnumActionType.Alter);
			// Returns when the trigger is already in the requested state. For example, enable with
			// Enabled True gives true XOR false, which returns; enable with Enabled False gives
			// true XOR true, which proceeds. Any value other than False counts as enabled here.
			if (bEnable ^ (properties.Enabled == EnumBoolTriplicate.False))
				return;
			properties.Enabled = bEnable ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
			// Sets the snapshot's Enabled to the opposite of the new value. IsEnableAfterAlterNeed
			// or IsDisableAfterNeed then fire. Since IsCreateOrAlterNeed ignores Enabled, the
			// script holds only the ENABLE or DISABLE statement, unless Changed is set.
			properties._triggerPropertiesStructOriginal.Enabled = properties.Enabled == EnumBoolTriplicate.False ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
			string strScript = properties.GetScript(null, null);
			ScriptInfo scriptInfo = new ScriptInfo();
			// The notification points at the parent table or view, looked up by database, schema,
			// parent name and parent type. The script then runs on the trigger's connection.
			ITrl dbTrl = DatabaseObjectsLoader.GetDatabaseObject(itrl.Connection, 
				properties.DatabaseName, 
				properties.SchemaName, 
				properties.ParentName, 
				GetTriggerParentObjectType(itrl));
			scriptInfo.NotificationInfo.Add(new NotificationInfo(ObjectActivity.Renamed, dbTrl, strScript));
			DoeFormExecuteScript.ExecuteScript(scriptInfo, itrl.Connection, null);
		}

		#endregion

		#region Virtual functions

		protected override void CalculateVisible()
		{
			// Execute-as rows are hidden below major version 9; otherwise they keep the default
			// visibility set in the constructor. Encryption and not-for-replication rows are
			// hidden on Azure.
			bool bAzure = Quest.Toad.SqlServer.Common.Utils.IsAzure(this._itrl.Connection);
			bool bSupported = (DBVersionMajor >= 9);
			if (!bSupported)
			{
				SetVisible(ExecuteAsUse_PropertyName, false);
				SetVisible(ExecuteAs_PropertyName, false);
			}

			SetVisible(AnsiNulls_PropertyName, true);
			SetVisible(QuotedIdentifier_PropertyName, true);
			SetVisible(IsEncrypted_PropertyName, !bAzure);
			SetVisible("NotForReplication", !bAzure);
		}

		protected override void CalculateEditable()
		{
            ToadObjectType triggerParentType = ParentType;
            // Execution type is read-only for view parents, matching OnPropertiesUpdated, which
            // forces INSTEAD OF there.
            if (triggerParentType == ToadObjectType.View)
            {
                SetEditable(ExecutionTypeBrowsable_PropertyName, false);
            }
            else
            {
                SetEditable(ExecutionTypeBrowsable_PropertyName, true);
            }
			// The user row is editable only while Use is checked. The Use property refreshes all
			// grid rows when it changes, so this is recalculated.
			SetEditable(ExecuteAs_PropertyName, ExecuteAsUse);
			// Enabled is read-only only for views on servers below major 9, the case for which
			// GetScriptEnable writes nothing.
			SetEditable(EnabledBrowsable_PropertyName, DBVersionMajor >= 9 || !(triggerParentType == ToadObjectType.View));

            SetEditable(QuotedIdentifier_PropertyName, true);
		    SetEditable(AnsiNulls_PropertyName, true);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads a DML-trigger and extends the trigger properties object to hold the properties
		/// </summary>
		private void LoadProperties()
		{
			this._executeAsDataExecuteAs = new ExecuteAsData();

		    TrlParser parser = new TrlParser(_itrl);
			// For Create, the trl is the parent object, so its object name becomes ParentName and
			// the trigger name starts empty. For Alter, the trl is the trigger, with the schema in
			// Extra[1] and the parent in Extra[3].
			this.ObjectName = (ActionType == EnumActionType.Create) ? String.Empty : parser.DatabaseObject;		// no name for "create trigger"

            // The parser's Schema value is used as the database name here and again when loading
            // users.
            this.DatabaseName = parser.Schema;
			this.SchemaName = parser.Extra[1];
            this.ParentName = (ActionType == EnumActionType.Create) ? parser.DatabaseObject : parser.Extra[3];
			
			// Only major and minor are kept; the major number gates execute-as, enable syntax and
			// grid rows.
			this.DBVersionMajor = _itrl.Connection.Version.Major;	// n.n.n.n --> n.n i.e. only major and minor version
			this.DBVersionMinor = _itrl.Connection.Version.Minor;

			if (ActionType == EnumActionType.Create)
			{
				// A new trigger on a view starts as INSTEAD OF.
				this.ParentType = GetTriggerParentObjectType(this._itrl);
                if (parser.Type == "VIEW")
                {
                    ExecutionType = EnumTriggerExecType.InsteadOf;
                }
			}
			else
			{
// Load options.
				DMLTriggerChildTrl trl = _itrl as DMLTriggerChildTrl;
				this.ParentType = trl.ParentType;

	            if (ParentType != ToadObjectType.View)
	            {
	                // Execution type choices are offered only when the parent is not a view.
	                ExecutionTypeItems = new List<EnumTriggerExecType>((EnumTriggerExecType[])Enum.GetValues(typeof(EnumTriggerExecType)));
	            }
				if (trl != null)
				{
					// Case-insensitive match against the script text of InsteadOf; any other type
					// string loads as After.
					this.ExecutionType = trl.Type.Equals(AttributeUtils.GetScriptString(EnumTriggerExecType.InsteadOf), StringComparison.OrdinalIgnoreCase) ? EnumTriggerExecType.InsteadOf : EnumTriggerExecType.After;
					this.Enabled = trl.Enabled ? EnumBoolTriplicate.True : EnumBoolTriplicate.False;
					this.CLRObject = trl.IsCLR;
					// The encryption flag is read only for non-CLR triggers.
					if (!this.CLRObject)
						this.IsEncrypted = trl.IsEncrypted;
					// 1 when the trigger is not-for-replication and 2 otherwise, the values that
					// the NotForReplication property expects.
					this.NotForReplication = trl.NotForReplication ? 1 : 2;
					this.Insert = trl.Insert;
					this.Update = trl.Update;
					this.Delete = trl.Delete;

					this.AnsiNulls = trl.AnsiNull;

					this.QuotedIdentifier = trl.QuotedIdentifier;

	                // The body source depends on the trigger kind. CLR triggers keep the method,
	                // class and assembly reference and no body. Encrypted ones get placeholder
	                // text. Others have their script parsed and the body cut out.
	                if (CLRObject)
	                {
	                    AssemblyReferenceID = new DBObjectIDStruct(trl.MethodName, trl.ClassName, trl.AssemblyName, null);
	                }
	                else if (IsEncrypted)
	                {
	                    Body = DoeUtils.EncryptedTextString;
	                }
					else
					{
						this._qp5ParserDocument = new QP5ParserDocument { Script = trl.Script };
						// The Size holds a start and end offset rather than dimensions. Width 40
						// and Height 120 take the 80 characters starting at index 40.
						Size bodyOffsets = QP5Parser.GetSQLObjectBodyOffsets(this._qp5ParserDocument, ToadObjectType.PLSQLTrigger);
						this._triggerPropertiesStruct.Body = this._qp5ParserDocument.Script.Substring(bodyOffsets.Width,
							bodyOffsets.Height - bodyOffsets.Width);
					}
					if (this.DBVersionMajor >= 9)
					{
						string strExecuteAsUserUserName = trl.ExecuteName;
						// The principal id is mapped to an execute-as kind, and the call may
						// replace the user name through the ref argument.
						this.ExecuteAsUserEnum = DatabaseObjectsLoader.GetExecuteContext(trl.ExecuteAsPrincipalID.Value, ref strExecuteAsUserUserName);
						this.ExecuteAsUserUserName = strExecuteAsUserUserName;

						// Caller and Owner are scripted from the enum alone; any other kind uses
						// the user name.
						this.ExecuteAsUserSpecial =
							this.ExecuteAsUserEnum == EnumExecuteAsType.Caller || this.ExecuteAsUserEnum == EnumExecuteAsType.Owner;

						// On version 9 and up, every loaded existing trigger has Use execute-as
						// switched on.
						this.ExecuteAsUse = true;
					}
					else
						this.ExecuteAsUserSpecial = true;
				}
			}

			// Load users
			ExecuteAsData.LoadUsers(this._executeAsDataExecuteAs, this._itrl.Connection, parser.Schema);

			// Restore oldvalue from  trigger property.
			this._executeAsDataExecuteAs.SelectItem(this._executeAsDataExecuteAs.ToStringValue);
		}

        /// <summary>
        /// For Alter, clears the cached entry at the trigger's location. It then clears the
        /// extended-properties list of the trigger under its view or table parent, so both reload
        /// on the next read.
        /// </summary>
        public void InvalidateOwnTrls()
        {
	// Invalidate the trigger itself
            if (ActionType == EnumActionType.Alter)
            {
                Cache.LiveCache.InvalidateCache(this._itrl.Location, true);
            }

	// Invalidate probable ExtectedProperties
            ExtendedPropsObjectInfo objInfoParent;
            if (GetTriggerParentObjectType(this._itrl) == ToadObjectType.View)
            {
                objInfoParent = ExtendedPropsObjectInfo.GetViewTriggerInfo(connection, DatabaseName, SchemaName, ParentName, ObjectName);
            }
            else
            {
                objInfoParent = ExtendedPropsObjectInfo.GetTableTriggerInfo(connection, DatabaseName, SchemaName, ParentName, ObjectName);
            }
            string strParentExtendedPropertiesLocation = ExtendedPropertiesListTrl.GetExtendedPropertiesListTrlLocation(connection, objInfoParent);
            Cache.LiveCache.InvalidateCache(strParentExtendedPropertiesLocation, true);
        }
        
		public string GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
		{
			// When the caller supplies a builder, the script is appended to it and null is
			// returned; otherwise the new text is returned.
			StringBuilder sbTrgiggerScript = sbScript == null ? new StringBuilder(TriggerProperties.InitialScriptLength) : sbScript;

			// Null options fall back to the stored ScriptOptions; passed options are stored first.
			// This matters because GetAnsiNullsQuotedIdentifierScript and the existence check read
			// the stored options.
			if (scriptOptions == null)
				scriptOptions = ScriptOptions;
			else
				ScriptOptions = scriptOptions;

			GetScript(this, sbTrgiggerScript, ScriptOptions);

			return (sbScript == null ? sbTrgiggerScript.ToString(): null);
		}

		public string GetAnsiNullsQuotedIdentifierScript()
		{
			return ScriptUtils.GetAnsiNullQuotedIdentifierScript(this.AnsiNulls, this.QuotedIdentifier, this.ScriptOptions);
		}

		public static string GetScript(TriggerProperties triggerProperties, StringBuilder sbScript, ScriptOptions scriptOptions)
		{
			// For the stub form, everything is built in a scratch builder and then written to
			// sbScript as comments under the encrypted-object marker.
			bool bNonStubScript = IsNonStubScript(triggerProperties, scriptOptions);
			StringBuilder sbScriptPart = bNonStubScript ? sbScript : new StringBuilder(TriggerProperties.InitialScriptLength);

            bool bCreateOrAlterNeed = triggerProperties.IsCreateOrAlterNeed();
            bool bDisableNeed = triggerProperties.IsDisableAfterNeed();
            bool bEnableNeed = triggerProperties.IsEnableAfterAlterNeed();
            if (bCreateOrAlterNeed || bDisableNeed || bEnableNeed)
            {
                // The database-change statement is added only when some statement follows, the
                // option is on and the connection is not Azure.
                if (scriptOptions.UseStatementEnabled && !Quest.Toad.SqlServer.Common.Utils.IsAzure(triggerProperties._itrl.Connection))
                {
                    ScriptUtils.GetScriptChangeDB(triggerProperties.DatabaseName, sbScriptPart, scriptOptions);
                }
            }

            // Records the length so the enable or disable section can tell whether anything was
            // written before it.
            int nLength = sbScriptPart.Length;

            if (bCreateOrAlterNeed)
            {
                // With the existence check, the CREATE or ALTER text is built separately, then
                // enclosed as a string inside the if-not-exists execution opener.
                StringBuilder sbScriptBody = scriptOptions.CheckForExistenceEnabled ? (new StringBuilder(TriggerProperties.InitialScriptLength)) : sbScriptPart;
                // The SET lines are written only when both the ANSI NULLs and quoted-identifier
                // options are enabled.
                if (scriptOptions.AnsiNullsEnabled && scriptOptions.QuotedIdentifierEnabled)
                {
                    sbScriptPart.AppendLine(triggerProperties.GetAnsiNullsQuotedIdentifierScript());
                }
                if (scriptOptions.CheckForExistenceEnabled)
                {
                    ScriptUtils.GetScriptIfNotExistsObject_ExecSqlOpen(sbScriptPart, triggerProperties.ScriptOptions, triggerProperties._itrl);
                    sbScriptPart.Append(ConstStrings.SqlDelimiter_Blank);
                }

                // The format type is read as bit flags. Original text is used only for non-stub
                // scripts that have a parsed document, which means loaded triggers that are
                // neither encrypted nor CLR.
                BitVector32 bvScriptFormatType = new BitVector32((int)scriptOptions.ScriptFormatType);
                if (bNonStubScript && bvScriptFormatType[(int)ScriptFormatType.UseOriginalText] && triggerProperties._qp5ParserDocument != null)
                {
                    ScriptUtils.GetScriptObjectOriginal(new DBObjectIDStruct(
                        triggerProperties.ObjectName,
                        triggerProperties.ParentName,
                        triggerProperties.SchemaName,
                        triggerProperties.DatabaseName,
                        ToadObjectType.PLSQLTrigger),
                        triggerProperties._qp5ParserDocument,
                        sbScriptBody,
                        scriptOptions);
                }
                else
                {
                    // Otherwise the keyword comes from ActionType and is followed by the generated
                    // header and body.
                    sbScriptBody.Append(AttributeUtils.GetScriptString(triggerProperties.ActionType));
                    sbScriptBody.Append(ConstStrings.SqlDelimiter_Blank);
                    GetScriptHeaderEnd(triggerProperties, sbScriptBody, scriptOptions);
                }
                if (scriptOptions.CheckForExistenceEnabled)
                {
                    sbScriptPart.Append(DoeUtils.EncloseInScriptString(sbScriptBody.ToString()));
                    ScriptUtils.AppendSemicolumn(sbScriptPart, scriptOptions);
                }

                ScriptUtils.AppendGo(sbScriptPart, scriptOptions);
            }
            // Enable or disable goes in its own batch. A blank line separates it only when a
            // create or alter section was written.
            if (bDisableNeed || bEnableNeed)
            {
                if (sbScriptPart.Length - nLength > 0)
                    sbScriptPart.AppendLine();
                GetScriptEnable(triggerProperties, sbScriptPart, scriptOptions);

                ScriptUtils.AppendGo(sbScriptPart, scriptOptions);
            }

			if (!bNonStubScript)
			{
				sbScript.AppendLine(ConstStrings.EncryptedObject);
				ScriptUtils.GetScriptConvertToComments(sbScript, ScriptUtils.ConvertToScriptingOptions(scriptOptions), Environment.NewLine, sbScriptPart.ToString(), Environment.NewLine);
			}

			// Returns the whole builder content, including any text the caller's builder already
			// held.
			return sbScript.ToString();
		}

		public static string GetScriptHeaderEnd(TriggerProperties triggerProperties, StringBuilder sbScript, ScriptOptions scriptOptions)
		{
			StringBuilder sbScriptPart = sbScript == null ? (new StringBuilder(TriggerProperties.InitialScriptLength)) : sbScript;

			// Writes TRIGGER, the schema-qualified trigger name, then ON and the schema-qualified
			// parent, all with the same schema.
			sbScriptPart.AppendFormat(ConstStrings.SqlKeyWord_TRIGGER).Append(ConstStrings.SqlDelimiter_Blank);
			sbScriptPart.Append(DoeUtils.OwnerDotObjectName(triggerProperties.SchemaName, triggerProperties.ObjectName, scriptOptions)).Append(ConstStrings.SqlDelimiter_Blank);
			sbScriptPart.Append(ConstStrings.SqlKeyWord_ON).Append(ConstStrings.SqlDelimiter_Blank);
			sbScriptPart.Append(DoeUtils.OwnerDotObjectName(triggerProperties.SchemaName, triggerProperties.ParentName, scriptOptions));

			sbScriptPart.AppendLine(String.Empty);

			// Builds the WITH clause. ENCRYPTION and the execute-as part are joined by a comma
			// when both are set.
			if (triggerProperties.IsEncrypted || triggerProperties.ExecuteAsUse)
			{
				sbScriptPart.Append(ConstStrings.SqlKeyWord_WITH).Append(ConstStrings.SqlDelimiter_Blank);
				if (triggerProperties.IsEncrypted)
					sbScriptPart.Append(ConstStrings.SqlKeyWord_ENCRYPTION);
				if (triggerProperties.ExecuteAsUse)
				{
					if (triggerProperties.IsEncrypted)
						sbScriptPart.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
                    DatabaseVersion databaseVersion = new DatabaseVersion(triggerProperties.DBVersionMajor, triggerProperties.DBVersionMinor);
					ScriptUtils.GetScriptExecAs(sbScriptPart, scriptOptions, databaseVersion, triggerProperties.ExecuteAsUserEnum,
						triggerProperties.ExecuteAsUserSpecial ? null : triggerProperties.ExecuteAsUserUserName);
				}
				sbScriptPart.AppendLine();
			}
			// For view parents the keyword is always INSTEAD OF, whatever ExecutionType holds.
			ToadObjectType tableParentType = GetTriggerParentObjectType(triggerProperties._itrl);
			if(tableParentType == ToadObjectType.View)
				sbScriptPart.Append(AttributeUtils.GetScriptString(EnumTriggerExecType.InsteadOf));
			else
				sbScriptPart.Append(AttributeUtils.GetScriptString(triggerProperties.ExecutionType));

            // Events are joined with commas. Insert and Delete give " INSERT, DELETE"; Update
            // alone gives " UPDATE"; with none set nothing follows the execution type.
            if (triggerProperties.Insert)
                sbScriptPart.Append(" INSERT");
            if (triggerProperties.Update)
            {
                if (triggerProperties.Insert)
                    sbScriptPart.Append(", ");
                else
                    sbScriptPart.Append(" ");
                sbScriptPart.Append("UPDATE");
            }
            if (triggerProperties.Delete)
            {
                if (triggerProperties.Insert || triggerProperties.Update)
                    sbScriptPart.Append(", ");
                else
                    sbScriptPart.Append(" ");
                sbScriptPart.Append("DELETE");
            }
            if (triggerProperties.NotForReplication == 1 && !Quest.Toad.SqlServer.Common.Utils.IsAzure(triggerProperties._itrl.Connection))
            {
				sbScriptPart.Append(" NOT FOR REPLICATION");
			}
			sbScriptPart.AppendLine(String.Empty);

			sbScriptPart.AppendLine("AS");

			// CLR triggers get an external-name clause built from the assembly reference; others
			// get the stored Body verbatim.
			if (triggerProperties.CLRObject)
				ScriptUtils.GetScriptExternalName(sbScriptPart, scriptOptions, triggerProperties.connection.Version, triggerProperties.AssemblyReferenceID);
			else
				sbScriptPart.Append(triggerProperties.Body);

			return sbScript == null ? sbScriptPart.ToString(): null;
		}

		/// <summary>
		/// A trigger child trl knows its parent type. Any other trl, such as the parent itself when
		/// creating, is mapped from its type name.
		/// </summary>
		public static ToadObjectType GetTriggerParentObjectType(ITrl itrl)
		{
			DMLTriggerChildTrl trl = itrl as DMLTriggerChildTrl;
			if (trl == null)
				return Quest.Toad.SqlServer.Common.Utils.TrlTypeNameToToadObjectType(itrl);

			return trl.ParentType;
		}

		public static string GetScriptEnable(TriggerProperties triggerProperties, StringBuilder sbScript, ScriptOptions scriptOptions)
		{
			StringBuilder sbScriptPart = sbScript == null ? new StringBuilder(TriggerProperties.InitialScriptLength) : sbScript;

			// From version 9 the statement is ENABLE or DISABLE TRIGGER schema.trigger ON
			// schema.parent. Earlier servers use ALTER TABLE with the bracketed trigger name for
			// tables only, and view parents get nothing. Any value other than False scripts
			// ENABLE.
			if (triggerProperties.DBVersionMajor >= 9)
			{
				if (triggerProperties.Enabled != EnumBoolTriplicate.False)
				{
					sbScriptPart.AppendBlank("ENABLE");
				}
				else
				{
					sbScriptPart.AppendBlank("DISABLE");
				}
				sbScriptPart.AppendBlank("TRIGGER").AppendBlank(
					DoeUtils.OwnerDotObjectName(triggerProperties.SchemaName, triggerProperties.ObjectName, scriptOptions));
				sbScriptPart.AppendBlank("ON").Append(DoeUtils.OwnerDotObjectName(triggerProperties.SchemaName, triggerProperties.ParentName, scriptOptions));
			}
			else
			{
				if (GetTriggerParentObjectType(triggerProperties._itrl) == ToadObjectType.Table)
				{
					sbScriptPart.AppendBlank(ConstStrings.SqlKeyWord_ALTER_TABLE);
					sbScriptPart.AppendBlank(DoeUtils.OwnerDotObjectName(triggerProperties.SchemaName, triggerProperties.ParentName, scriptOptions));

					if (triggerProperties.Enabled != EnumBoolTriplicate.False)
					{
						sbScriptPart.AppendBlank("ENABLE");
					}
					else
					{
						sbScriptPart.AppendBlank("DISABLE");
					}
					sbScriptPart.AppendBlank("TRIGGER").Append(DoeUtils.EncloseInSquareBrackets(triggerProperties.ObjectName));
				}
			}

			return sbScript == null ? sbScriptPart.ToString() : null;
		}

		public bool IsCreateOrAlterNeed()
		{
			// Changed short-circuits all comparisons.
			if (this.Changed)
				return true;

		    TriggerPropertiesStruct triggerPropertiesStuct = this._triggerPropertiesStruct;
            // The working copy takes the snapshot's Enabled, so an enable-only change does not
            // count; the enable or disable statements script it. Any action other than Alter
            // always needs the full statement.
            triggerPropertiesStuct.Enabled = _triggerPropertiesStructOriginal.Enabled;
		    return this.ActionType != EnumActionType.Alter || triggerPropertiesStuct != this._triggerPropertiesStructOriginal;
		}

		public bool IsBodyDefined()
		{
			// A blank body counts as undefined. For an encrypted trigger, a body equal to the
			// placeholder text also counts as undefined.
			bool bBodyDefined = !DoeUtils.IsBlankOrEmptyString(Body);
			if (bBodyDefined && this.IsEncrypted)
			{
				bBodyDefined = 0 != DoeUtils.CompareOrdinalStrings(this.Body, DoeUtils.EncryptedTextString, false);
			}

			return bBodyDefined;
		}

        /// <summary>
        /// This method can be used to control visibility of the UIAction objects in the GUI. This particular
        /// method enables the BarItem if the selected trigger is disabled.
        /// </summary>
		public static void ActionEntryIdleHandler_CheckIsDisabled(BarItem barItem)
		{
			// Passing true inverts the check, so the item is enabled while the trigger is
			// disabled.
			CheckIsEnabled(barItem, true);
		}

		/// <summary>
		/// This method can be used to control visibility of the UIAction objects in the GUI. This particular
		/// method enables the BarItem if the selected trigger is enabled.
		/// </summary>
		public static void ActionEntryIdleHandler_CheckIsEnabled(BarItem barItem)
		{
			CheckIsEnabled(barItem, false);
		}

		public static void CheckIsEnabled(BarItem barItem, bool bInvertCheck)
		{
			UIActionEntry entry = UIActionEntry.GetUIActionEntry(barItem);
			if (entry != null)
			{
			    if (entry.InvocationPoint.Action == null)
			    {
			    }

				ITrl[] dataTrls = entry.UIInvocationPoint.GetDataTrls();
			    if (dataTrls == null)
			        return;

                if (dataTrls.Length > 0)
                {
                    // Only the first selected trl decides the state, after a linked trl is
                    // resolved to its object.
                    ITrl itrl = dataTrls[0];

                    // get the object trl in case our data trls are linked trls
                    ITrlObjectLink trlLinked = itrl as ITrlObjectLink;
                    if (trlLinked != null)
                    {
                        itrl = trlLinked.GetLinkObjectTrl();
                    }

                    TrlParser parser = new TrlParser(itrl);
                    ToadObjectType parentType = ToadObjectType.NoType;
                    if (parser.Type == "TRIGGER")
                    {
                        DMLTriggerChildTrl TriggerChildTrl = itrl as DMLTriggerChildTrl;
                        parentType = TriggerChildTrl.ParentType;
                    }
                    // Returns without change when no parent type was found at zero, or when the
                    // parser lacks the fourth Extra entry that holds the parent name.
                    if ((int)parentType == 0 || parser.Extra == null || parser.Extra.Length <= 3)
                        return;

                    SSSqlPlatforms SqlVersion = new SSSqlPlatforms(itrl.Connection);
                    // View triggers on servers at major version 8 or lower cannot be toggled, so
                    // the item is hidden.
                    if (parentType == ToadObjectType.View && (itrl.Connection.Version.Major <= 8))
                    {
                        barItem.Visibility = BarItemVisibility.Never;
                        return;
                    }

                    // Looks the trigger up again by database, schema, parent and name to read its
                    // current enabled flag.
                    ITrl trigger = DMLTriggersTrl.GetDMLTriggerChildTrl(itrl.Connection,
                        parser.Schema,
                        parser.Extra[1],
                        parser.Extra[3],
                        parser.DatabaseObject);
                    if (trigger == null)
                        return;

                    bool bEnabled = ((DMLTriggerChildTrl)trigger).Enabled;
                    // XOR with the invert flag. For the disable action, invert is false, so the
                    // item is enabled when the trigger is enabled.
                    barItem.Enabled = bInvertCheck ^ bEnabled;
                }
			}
		}

		#endregion

		#region Private methods

		private bool IsEnableAfterAlterNeed()
		{
			bool bNeed = false;

			// An explicit ENABLE is needed only for an Alter that emits no CREATE or ALTER, and
			// only when Enabled moved to True from the snapshot.
			if (this.ActionType == EnumActionType.Alter && !IsCreateOrAlterNeed())
			{
				bNeed = Enabled != _triggerPropertiesStructOriginal.Enabled
					&& Enabled == EnumBoolTriplicate.True;
			}

			return bNeed;
		}

		private bool IsDisableAfterNeed()
		{
			bool bNeed = false;
			// DISABLE is scripted only when the target state is False. For Create and CreateLike
			// it is always added, since the new trigger starts enabled. For Alter it is added when
			// Enabled changed or a full ALTER is emitted.
			if (this.Enabled == EnumBoolTriplicate.False)
			{
				bNeed = ActionType == EnumActionType.Alter
				        	? Enabled != _triggerPropertiesStructOriginal.Enabled || IsCreateOrAlterNeed()
				        	: true;
			}

			return bNeed;
		}

		private void notifyAboutChanges()
		{
			OnPropertiesUpdated(this, null);
		}

		private static bool IsNonStubScript(TriggerProperties triggerProperties, ScriptOptions scriptOptions)
		{
			bool bNonStubScript = true;

			// The stub form applies only to CreateLike, or to Alter with body scripting, when the
			// trigger is and was encrypted and the body still equals the loaded text, so the real
			// body is unknown.
			if (triggerProperties.ActionType == EnumActionType.CreateLike ||
				(triggerProperties.ActionType == EnumActionType.Alter && scriptOptions.AlterBodyScript))
			{
				if ((triggerProperties.IsEncrypted && triggerProperties._triggerPropertiesStructOriginal.IsEncrypted &&
					DoeUtils.CompareOrdinalStrings(triggerProperties._triggerPropertiesStruct.Body, triggerProperties._triggerPropertiesStructOriginal.Body,
					false) == 0))
				{
					bNonStubScript = false;
				}
			}

			return bNonStubScript;
		}

		#endregion

		protected override void Dispose(bool disposing)
    	{
            // The parsed document is released once; clearing the field keeps a second call from
            // disposing it again.
            if (disposing && this._qp5ParserDocument != null)
	        {
                this._qp5ParserDocument.Dispose();
	            this._qp5ParserDocument = null;
			}

			base.Dispose(disposing);
    	}
    }
}
