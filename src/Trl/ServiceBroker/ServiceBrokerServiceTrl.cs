/*
 * Represents one Service Broker service in a database. Its locator's Schema part is the database,
 * DatabaseObject is the service name and the second Extra entry is the owner. Both the displayed
 * name and the drop statement come from the parsed service name. Contracts, QueueName and IsSystem
 * are plain holders that this class only stores; callers fill them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.Services;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
	public class ServiceBrokerServiceTrl : BaseTrl, ITrlDrop, ITrlImages
	{
		/// <summary>
		/// Starts as an empty list, so Contracts is non-null unless a caller assigns null.
		/// </summary>
		List<Contract> _contracts = new List<Contract>();
		private string _queueName;
		private bool _isSystem;

		public ServiceBrokerServiceTrl(string trl, IConnection conn): base(trl, conn)
		{
		}


		public override string Name
		{
			get
			{
				return Parser.DatabaseObject;
			}
		}

		public List<Contract> Contracts
		{
			[DebuggerStepThrough]
			get { return _contracts; }
			[DebuggerStepThrough]
			set { _contracts = value; }
		}

	
		public string QueueName
		{
			[DebuggerStepThrough]
			get { return _queueName; }
			[DebuggerStepThrough]
			set { _queueName = value; }
		}

		public bool IsSystem
		{
			get { return _isSystem; }
			set { _isSystem = value; }
		}


		#region Constructor Hooks
		public static string GetTrlLocator(IConnection iconnection, string databaseName, string ownerName, string serviceName)
		{
			TrlParser p = new TrlParser(iconnection.TypeTrl);
			p.Type = "SERVICEBROKERSERVICES";
			p.Schema = databaseName;
			p.DatabaseObject = serviceName;
			// The first Extra slot is left empty and the owner goes in the second, which is the
			// same layout UddtTrl uses.
			p.Extra = new string[] { string.Empty, ownerName };
			return p.Trl;
		}

		public static ServiceBrokerServiceTrl GetTrl(IConnection iconnection, string databaseName, string ownerName, string serviceName)
		{
			string trl = GetTrlLocator(iconnection, databaseName, ownerName, serviceName);
			ServiceBrokerServiceTrl t = new ServiceBrokerServiceTrl(trl, iconnection);
			return t;
		}
				
		#endregion

		#region ITrlDrop Members
		public string GetDropSql(object options)
		{
			// Only the service name is bracketed, so the statement acts on the current database.
			// The options argument is not read.
			return string.Format("DROP SERVICE {0}", DoeUtils.EncloseInSquareBrackets(Parser.DatabaseObject));
		}

		public ITrl[] GetDropExtraTrls(object options)
		{
			return null;
		}
		#endregion



		#region ITrlImages Members

		public int ImageIndex
		{
			get
			{
				return 334;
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
				return ImageIndex;
			}
		}

		#endregion
	}
}
