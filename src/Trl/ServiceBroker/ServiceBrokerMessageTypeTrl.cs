using System;
using System.Diagnostics;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Norlera.ServiceBroker;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.MessageTypes;


//
// A TRL is a generator of NORLERA's.  Think of it as the object generator in a factory method pattern
//
namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
	/// <summary>
	/// Represents the DOE state for a service broker message type
	/// </summary>
	public class ServiceBrokerMessageTypeTrl : BaseTrl, ITrlImages, ITrlDrop
	{
		private ValidationMessageTypes _validationMessageTypes;
		private string _schemaCollectionName;
		private string _schemaCollectionOwner;
		
		/// <summary>
		/// The message type name is taken from the DatabaseObject part of the TRL.
		/// </summary>
		public ServiceBrokerMessageTypeTrl(string trl, IConnection conn): base(trl, conn)
		{
			TrlReadOnlyParser trlMaker = new TrlReadOnlyParser(trl);
			this.Name = trlMaker.DatabaseObject;
		}

		#region Public Fields

		public string SchemaCollectionName
		{
			[DebuggerStepThrough]
			get { return _schemaCollectionName; }
			[DebuggerStepThrough]
			set { _schemaCollectionName = value; }
		}

		public string SchemaCollectionOwner
		{
			[DebuggerStepThrough]
			get { return _schemaCollectionOwner; }
			[DebuggerStepThrough]
			set { _schemaCollectionOwner = value; }
		}

		public ValidationMessageTypes ValidationMessageTypes
		{
			[DebuggerStepThrough]
			get { return _validationMessageTypes; }
			[DebuggerStepThrough]
			set { _validationMessageTypes = value; }
		}

		#endregion
		
		#region Public Methods

		/// <summary>
		/// Get a TRL locator for the node in the Explorer
		/// </summary>
		/// <param name="iconnection">DB connection context</param>
		/// <param name="databaseName">Database name</param>
		/// <param name="messageTypeName">Name of the message type</param>
		/// <returns></returns>
		public static string GetTrlLocator(IConnection iconnection, string databaseName, string ownerName, string messageTypeName)
		{
			TrlParser trlParser = new TrlParser(iconnection.TypeTrl);
			trlParser.Type = "SERVICEBROKERMESSAGETYPE";
			trlParser.Schema = databaseName;
			trlParser.DatabaseObject = messageTypeName;
			// The owner goes in the second Extra slot and the first is left empty. This matches
			// the layout used for the extended procedure TRLs in this program.
			trlParser.Extra = new string[] { string.Empty, ownerName };
			return trlParser.Trl;
		}

		/// <summary>
		/// Get a Service Broker Message Type TRL for the message type object <paramref name="messageTypeName"/>
		/// </summary>
		/// <param name="iconnection">DB connection context</param>
		/// <param name="databaseName">Database name</param>
		/// <param name="messageTypeName">Name of the message type</param>
		/// <returns></returns>
		public static ServiceBrokerMessageTypeTrl GetTrl(IConnection iconnection, string databaseName, string ownerName, string messageTypeName)
		{
			string trlLocator = GetTrlLocator(iconnection, databaseName, ownerName, messageTypeName);
			ServiceBrokerMessageTypeTrl mtTrl = new ServiceBrokerMessageTypeTrl(trlLocator, iconnection);
			return mtTrl;
		}

		#endregion
	
		#region ITrlImages interface

		public int ImageIndex		{ get { return 834; } }
		public int SelectedImageIndex	{ get { return ImageIndex; } }
		public int StateImageIndex	{ get { return ImageIndex; } }

		#endregion
	
		#region ITrlDrop interface
		
		/// <summary>
		/// The SQL that drops this object
		/// </summary>
		/// <param name="options">Unused</param>
		/// <returns></returns>
		public string GetDropSql(object options)
		{
			// Only the object name is bracketed. The statement runs in the current database
			// context.
			string sql = string.Format("DROP MESSAGE TYPE {0}", DoeUtils.EncloseInSquareBrackets(new string[]{Parser.DatabaseObject}));
			return sql;
		}

		/// <summary>
		/// No other objects need dropping together with a message type.
		/// </summary>
		public ITrl[] GetDropExtraTrls(object options)
		{
			return null;
		}
		
		#endregion
	}
	
}
