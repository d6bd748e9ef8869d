/*
 * Describes one database-scoped event notification and builds its DROP statement. GetTrl builds
 * the path from the database (Schema), the notification name (object part) and the owner (second
 * Extra slot). The properties only store settings for callers to fill and read. Of these, just
 * QueueName and SchemaQueue feed the drop script, through GetScope, which chooses between DATABASE
 * and a QUEUE target.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards;
using EventNotificationWizard = Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
	public class ServiceBrokerEventNotificationTrl : BaseTrl, ITrlImages, ITrlDrop
	{
		private string _targetService;
		private string _targetBroker;
		private string _notificationName;
		private EventNotificationWizard.EnumScopeType _scopeType;
		private string _queueName;
		private bool _withFanIn;
		private string _schemaQueue;
		private string _parentClass;
		/// <summary>
		/// Starts empty; the setter may replace it with any list, null included.
		/// </summary>
		private List<string> _events = new List<string>();

		public ServiceBrokerEventNotificationTrl(string trl, IConnection conn) : base(trl, conn)
		{
		}

		public static ServiceBrokerEventNotificationTrl GetTrl(IConnection connection, string databaseName, string ownerName, string notificationName)
		{
			TrlParser parser = TrlHelper.GetParser(connection);
			parser.Schema = databaseName;
			parser.DatabaseObject = notificationName;
			parser.Type = "SERVICEBROKEREVENTNOTIFICATIONS";
			// Slot 0 stays empty and slot 1 holds the owner.
			parser.Extra = new string[] { String.Empty, ownerName };
			return new ServiceBrokerEventNotificationTrl(parser.Trl, connection);
		}

		#region ITrlImages Members

		public int ImageIndex
		{
			get
			{
				return (int) SqlServerImageListIndex.EVENT_NOTIFICATION;
			}
		}

		public int SelectedImageIndex
		{
			get
			{
				return ImageIndex;
			}
		}

		public int StateImageIndex
		{
			get
			{
				// All three image indexes return the same event notification icon.
				return ImageIndex;
			}
		}

		#endregion

		#region Public properties

		public List<string> Events
		{
			get
			{
				return _events;
			}
			set
			{
				_events = value;
			}
		}

		public string NotificationName
		{
			get
			{
				return _notificationName;
			}
			set
			{
				_notificationName = value;
			}
		}

		public string QueueName
		{
			get
			{
				return _queueName;
			}
			set
			{
				_queueName = value;
			}
		}

		/// <summary>
		/// Stored only; GetScope decides the scope from QueueName, not from this value.
		/// </summary>
		public EventNotificationWizard.EnumScopeType ScopeType
		{
			get
			{
				return _scopeType;
			}
			set
			{
				_scopeType = value;
			}
		}

		public string TargetBroker
		{
			get
			{
				return _targetBroker;
			}
			set
			{
				_targetBroker = value;
			}
		}

		public string TargetService
		{
			get
			{
				return _targetService;
			}
			set
			{
				_targetService = value;
			}
		}

		public bool WithFanIn
		{
			get
			{
				return _withFanIn;
			}
			set
			{
				_withFanIn = value;
			}
		}

		/// <summary>
		/// Schema of the queue, combined with QueueName into a two-part name in GetScope.
		/// </summary>
		public string SchemaQueue
		{
			get
			{
				return _schemaQueue;
			}
			set
			{
				_schemaQueue = value;
			}
		}

		public string ParentClass
		{
			get
			{
				return _parentClass;
			}
			set
			{
				_parentClass = value;
			}
		}

		#endregion

		#region ITrlDrop Members

		public string GetDropSql(object options)
		{
			// The name comes from the parsed path, not from NotificationName; e.g. with QueueName
			// empty the result is DROP EVENT NOTIFICATION, the bracketed name, then ON DATABASE;
			return String.Format("DROP EVENT NOTIFICATION {0} ON {1};",
				DoeUtils.EncloseInSquareBrackets(Parser.DatabaseObject), GetScope());
		}

		/// <summary>
		/// A null or empty QueueName means DATABASE scope. Any other value gives QUEUE
		/// [schema].[queue].
		/// </summary>
		private string GetScope()
		{
			// A null QueueName is treated like String.Empty, so it takes the DATABASE branch.
			if (!String.IsNullOrEmpty(this.QueueName))
			{
				return "QUEUE " + 
					DoeUtils.EncloseInSquareBrackets(this.SchemaQueue, this.QueueName);
			}
			else
			{
				return "DATABASE";
			}
		}

		public ITrl[] GetDropExtraTrls(object options)
		{
			// Returns null: nothing else is dropped with the notification.
			return null;
		}

		#endregion
	}
}
