/*
 * Base handlers for SQL Server object actions. BaseSSActionHandler's Run works out the action's
 * target from a context trl, or from its own Trl when none is passed. It parses that trl into
 * database, owner and object-name fields that subclasses read. Failures are reported through
 * NotificationManager and make Run return false. Prompt, success and error messages come from
 * fields that subclasses fill. BaseSSAdoActionHandler adds static idle callbacks that enable or
 * disable a bar item according to the selected trls.
 */
using System;
using DevExpress.XtraBars;

using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.ActionHandler
{
	/// <summary>
	/// Abstract base action handler for the object model actions
	/// </summary>
	public abstract class BaseSSActionHandler : BaseObjectModelActionHandler
	{
		protected BaseSSActionHandler()
		{
		}


		#region Params and Properties

		#region members
		// Object context memebers
		protected SqlServerConnection sqlConnection	= null;
		/// <summary>
		/// Filled by InitializeActionContext: databaseContext from the parsed Schema, databaseOwner
		/// and objectOwner from the first and second Extra parts, and objectName from
		/// DatabaseObject. A field keeps its previous value, null at first, when its part is
		/// absent.
		/// </summary>
		protected string databaseContext			= null;
		protected string databaseOwner				= null;
		protected string objectName					= null;
		protected string objectOwner				= null;
		/// <summary>
		/// Set only on the ActionObjectTrl path, from that trl's RefObj.
		/// </summary>
		protected string contextTrlString			= null;
		/// <summary>
		/// Set only when Run receives a non-null trl.
		/// </summary>
		protected Toad.Trl.ITrl contextTrl			= null;

		// Message members
		protected string promptMessage	= "";
		/// <summary>
		/// The PromptMessage, SuccessMessage and ErrorMessage overrides return these fields as they
		/// stand; they stay empty until a subclass sets them.
		/// </summary>
		protected string successMessage = "";
		protected string errorMessage	= "";
		#endregion members

		#region overridden overridable properties
		protected override Type TrlType
		{
			get
			{
				return typeof(SqlServer.Trl.ActionObjectTrl);
			}
		}

		protected override string PromptMessage
		{
			get
			{
				return promptMessage;
			}
		}
		protected override string SuccessMessage
		{
			get
			{
				return successMessage;
			}
		}
		protected override string ErrorMessage
		{
			get
			{
				return errorMessage;
			}
		}
		#endregion overridden overridable properties
		#endregion Params and Properties

		#region Overridden methods
		/// <summary>
		/// Passes no context trl, so InitializeActionContext falls back to this handler's own Trl.
		/// </summary>
		public override bool Run()
		{
			return this.Run(null);
		}

		public override void SetObjectModelConnection(Toad.Db.IConnection conn)
		{
			// The as cast leaves sqlConnection null when the connection is not a
			// SqlServerConnection.
			sqlConnection = conn as SqlServerConnection;
		}

		public override bool Run(Toad.Trl.ITrl contextTrl)
		{
			bool runOK = false;
			// The Busy object is disposed when the using block ends, whether initialization
			// succeeded or threw.
			using (Toad.Processing.Busy busy = new Toad.Processing.Busy())
			{
				try
				{
					contextTrl = this.InitializeActionContext(contextTrl);
					// Reached only if initialization did not throw; any exception leaves runOK
					// false.
					runOK = true;
				}
				catch (System.Runtime.InteropServices.COMException comEx)
				{
					// A COM error is rewrapped as a DataException that carries only its message,
					// then passed through PreProcessException before being reported.
					Toad.Notification.NotificationManager.Exception(
						this,
						Toad.Notification.NotificationManager.PreProcessException(
						new System.Data.DataException(comEx.Message)));
				}
				catch (Exception ex)
				{
					Toad.Notification.NotificationManager.Exception(this, ex);
				}
			}
			return runOK;
		}

		/// <summary>
		/// Precedence: a passed-in trl wins, then an ActionObjectTrl's RefObj string, then a
		/// TypeListTrl. For any other Trl type nothing is parsed, and the null argument is
		/// returned.
		/// </summary>
		protected virtual Toad.Trl.ITrl InitializeActionContext(Toad.Trl.ITrl contextTrl)
		{
			// Populate the Object Model Trl if not passed in
			if (contextTrl != null)
			{
				this.contextTrl		= contextTrl;
				Toad.Trl.TrlParser p = new Toad.Trl.TrlParser(contextTrl);
				//{1} {0}: [{2}] -- where Owner / Schema and Package Owner are combined when parsed.
				if (p.Extra != null && p.Extra.Length > 0)
				{
					// Extra[0] is taken as the database owner and Extra[1], when present, as the
					// object owner.
					databaseOwner = p.Extra[0];
					if (p.Extra.Length > 1)
					{
						objectOwner = p.Extra[1];
					}
				}
				databaseContext = p.Schema;
				objectName = p.DatabaseObject;
			}
			else if (this.Trl is SqlServer.Trl.ActionObjectTrl)
			{
				// RefObj is cast straight to string, so it must hold a trl string.
				this.contextTrlString		= (string)((ActionObjectTrl)this.Trl).RefObj;
				Toad.Trl.TrlParser p = new Toad.Trl.TrlParser(contextTrlString);
				//{1} {0}: [{2}]
				if (p.Extra != null && p.Extra.Length > 0)
				{
					databaseOwner = p.Extra[0];
					if (p.Extra.Length > 1)
					{
						objectOwner = p.Extra[1];
					}
				}	
				databaseContext = p.Schema;
				objectName = p.DatabaseObject;
			}
			else if (this.Trl is SqlServer.Trl.TypeListTrl)
			{
				//Work around for creating a new database level e.g. new database role, new user...
				int lastDotPos		= Entry.InvocationClassName.LastIndexOf(".");
				// Example: an invocation class name A.B.RoleCreateAction gives RoleCreateAction
				// after the last dot, Role before Create, and ROLE after upper-casing. The new trl
				// is the Location plus ROLE plus / plus the connection's default schema; it is
				// returned but not stored in the handler's fields.
				string sInovation	= Entry.InvocationClassName.Substring(lastDotPos+1);
				int CreatePos = sInovation.IndexOf("Create");
				sInovation = sInovation.Substring(0,CreatePos);
				sInovation = sInovation.ToUpper();
				contextTrl = new Toad.Trl.BaseTrl(this.Trl.Location+sInovation + "/" + this.Trl.Connection.DefaultSchema, this.Trl.Connection);
			}
			return contextTrl;
		}
		/// <summary>
		/// Empty virtual hook; the base implementation does nothing.
		/// </summary>
		protected virtual void OpenOrCloseConnectionForRestoreDatabase(bool open)
		{
		}
        #endregion Overridden methods
	}

    public abstract class BaseSSAdoActionHandler : BaseSSActionHandler
	{
		protected BaseSSAdoActionHandler(): base()
		{
		}

		#region Member methods

		/// <summary>
		/// Idle callback: the item stays visible, and it is disabled as soon as any selected trl is
		/// an LhsObjectTrl of CLR type or a system object; otherwise it is enabled. When the entry
		/// is null or has no trls, the item is left untouched.
		/// </summary>
		public  static void IdleDelegate(BarItem item)
		{
			Quest.Toad.ActionManagement.UIActionEntry entry = 
				Toad.ActionManagement.UIActionEntry.GetUIActionEntry(item);
			
			if (entry != null)
			{
				Toad.Trl.ITrl [] trls = entry.UIInvocationPoint.GetDataTrls();
				foreach (Toad.Trl.ITrl trl in trls)
				{
					Toad.SqlServer.Trl.LhsObjectTrl obj = trl as Toad.SqlServer.Trl.LhsObjectTrl;
					
					if ((obj != null && (obj.IsCLRType || (obj.SystemObject))))
					{
						item.Visibility = BarItemVisibility.Always;;
						item.Enabled	= false;
						return;
					}
					
					item.Enabled	= true;
					item.Visibility = BarItemVisibility.Always;;
                         
				}
			}
		}

		/// <summary>
		/// Only the first selected trl is checked. The three flags start true, so rename stays
		/// disabled unless that trl is a server or database trigger that is not encrypted, not CLR
		/// and not a system object. The item is visible either way.
		/// </summary>
		public static void IdleDelegateRenameServerTrigger(BarItem item)
		{
			bool enableRename = false;
			Quest.Toad.ActionManagement.UIActionEntry entry =
                Toad.ActionManagement.UIActionEntry.GetUIActionEntry(item);

			if (entry != null)
			{
				Toad.Trl.ITrl[] trls = entry.UIInvocationPoint.GetDataTrls();
				if (trls != null && trls.Length > 0)
				{
					Toad.Trl.ITrl trl = trls[0];
					Toad.SqlServer.Trl.ServerTriggers.ServerTriggerTrl sTrl			= trl as Toad.SqlServer.Trl.ServerTriggers.ServerTriggerTrl;
					Toad.SqlServer.Trl.DatabaseTriggers.DatabaseTriggerTrl dbTrl	= trl as Toad.SqlServer.Trl.DatabaseTriggers.DatabaseTriggerTrl;
					Toad.SqlServer.Trl.ServerTriggers.ServerTriggerPropertiesTrl sPropTrl = null;
					Toad.SqlServer.Trl.DatabaseTriggers.DatabaseTriggerPropertiesTrl dbPropTrl = null;
					bool bIsEncrypted		= true;
					bool bIsCLRTrigger		= true;
					bool bIsSystemObject	= true;
                        
					if (sTrl != null)
					{
						// Encryption and CLR status come from a properties trl at the trigger's
						// location plus /PROPERTIES, while SystemObject is read from the trigger
						// trl itself.
						sPropTrl = new Toad.SqlServer.Trl.ServerTriggers.ServerTriggerPropertiesTrl(sTrl.Location + "/" + "PROPERTIES", sTrl.Connection);
						bIsEncrypted		= sPropTrl.IsEncrypted;
						bIsCLRTrigger		= sPropTrl.IsCLRType;
						bIsSystemObject		= sTrl.SystemObject;
					}
					if(dbTrl != null)
					{
						dbPropTrl = new Toad.SqlServer.Trl.DatabaseTriggers.DatabaseTriggerPropertiesTrl (dbTrl.Location + "/" + "PROPERTIES", dbTrl.Connection);
						bIsEncrypted		= dbPropTrl.IsEncrypted;
						bIsCLRTrigger		= dbPropTrl.IsCLRType;
						bIsSystemObject		= dbTrl.SystemObject;
					}	
					enableRename = !bIsEncrypted && !bIsCLRTrigger && !bIsSystemObject;
				}
			}
            if (enableRename)
			{
				item.Enabled	= true;
				item.Visibility = BarItemVisibility.Always;
			}
			else
			{
				item.Enabled	= false;
				item.Visibility = BarItemVisibility.Always;
			}
		}

		#endregion Member methods
	}
}
