/*
 * Describes one server-scoped event notification and builds its DROP statement. GetTrl fixes the
 * path's schema part to master, sets the name as the object and puts the owner in the second Extra
 * slot. ScopeType is fixed to SERVER and goes straight into the ON clause. The other properties
 * only store settings and do not affect the drop script.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards;
using EventNotificationWizard = Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
	public class ServiceBrokerServerEventNotificationTrl : BaseTrl, ITrlDrop, ITrlImages
	{
		private string _targetService;
		private string _targetBroker;
		private bool _withFanIn;
		private List<string> _events = new List<string>();

		public ServiceBrokerServerEventNotificationTrl(string trl, IConnection conn) : base(trl, conn)
		{
		}

		public static ServiceBrokerServerEventNotificationTrl GetTrl(IConnection connection, string ownerName, string notificationName)
		{
			TrlParser parser = TrlHelper.GetParser(connection);
			// Server-level items are always placed under master, whatever database the caller is
			// in.
			parser.Schema = "master";
			parser.DatabaseObject = notificationName;
			parser.Type = "SERVICEBROKERSERVEREVENTNOTIFICATIONS";
			parser.Extra = new string[] { String.Empty, ownerName };
			return new ServiceBrokerServerEventNotificationTrl(parser.Trl, connection);
		}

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

		public EventNotificationWizard.EnumScopeType ScopeType
		{
			get
			{
				// Has no setter, so the scope cannot change.
				return EventNotificationWizard.EnumScopeType.SERVER;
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

		#endregion

		#region ITrlImages Members

		public int ImageIndex
		{
			get
			{
				return (int)SqlServerImageListIndex.EVENT_NOTIFICATION;
			}
		}

		public int SelectedImageIndex
		{
			get
			{
				return this.ImageIndex;
			}
		}

		public int StateImageIndex
		{
			get
			{
				return this.ImageIndex;
			}
		}

		#endregion

		#region ITrlDrop Members

		public string GetDropSql(object options)
		{
			// The enum is formatted by its member name, so name N gives DROP EVENT NOTIFICATION,
			// the bracketed N, then ON SERVER;
			return String.Format("DROP EVENT NOTIFICATION {0} ON {1};",
				DoeUtils.EncloseInSquareBrackets(Parser.DatabaseObject), ScopeType);
		}

		public ITrl[] GetDropExtraTrls(object options)
		{
			// Returns null: nothing else is dropped with the notification.
			return null;
		}

		#endregion

	}
}
