using System;
using Quest.Toad.Db;
using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Cache;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Utils;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
	/// <summary>
	/// Lists the remote service bindings of the database named in Parser.Schema, as child TRLs.
	/// </summary>
	public class ServiceBrokerRemoteBindingServiceListTrl : SSFilteredSqlTrl, ITrlImages
	{
		// 'Remote service bindings' query
		//
		private static Sql sqlQuery;

		#region Constructors

		public ServiceBrokerRemoteBindingServiceListTrl(string trl, IConnection conn): base(trl, conn)
		{
			Sql = sqlQuery;
			Parameters = new SqlParameter[] {
												new SqlParameter("@DatabaseName", Parser.Schema) };
			// Description comes from the globalized name of this TRL's object type, not from the
			// database name.
			Description = DoeUtils.GetGlobalizedName(Common.Utils.TrlTypeNameToToadObjectType(this));
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Contract is hidden from the grid but is still read into each child TRL by CreateTrl.
		/// CompletelyDone hands finishing back to the base class.
		/// </summary>
		protected override void Done(object sender, EventArgs args)
		{
			FastUtil.HideColumn(FastTable, "Contract");
			FastUtil.RenameCaption(FastTable, "is_anonymous_on", "Anonymous");

			// let the base class do its job
			CompletelyDone();
		}

		/// <summary>
		/// Override that provides a method to create Service Broker Remote Service Binding TRL's
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		protected override ITrl CreateTrl(FastRow row)
		{
			// Column names here must match the aliases returned by the
			// ServiceBrokerRemoteBindingServices query.
			string databaseName = Parser.Schema;
			string owner = DoeUtils.ReadSqlStringField(row, "Owner");
			string name = DoeUtils.ReadSqlStringField(row, "Remote Service Binding Name");
			ServiceBrokerRemoteBindingServiceTrl bindingTrl = ServiceBrokerRemoteBindingServiceTrl.GetTrl(Connection, databaseName, owner, name);
			bindingTrl.RemoteServiceName = DoeUtils.ReadSqlStringField(row, "Service Name");
			bindingTrl.IsAnonymous = DoeUtils.ReadSqlBooleanField(row, "is_anonymous_on");
			bindingTrl.UserName = DoeUtils.ReadSqlStringField(row, "User");
			bindingTrl.Contract = DoeUtils.ReadSqlStringField(row, "Contract");
			return bindingTrl;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Get a TRL locator for the node in the Explorer
		/// </summary>
		/// <param name="iconnection">DB connection context</param>
		/// <param name="databaseName">Database name</param>
		/// <returns></returns>
		public static string GetTrlLocator(IConnection iconnection, string databaseName)
		{
			TrlParser trlParser = new TrlParser(iconnection.TypeTrl);
			// The type string must match, as spelled, the one the TRL parser maps back to this
			// class. Correcting its spelling would break the lookup.
			trlParser.Type = "SERVICEBROKERREMOTESERVUCEBINDINGS";
			trlParser.Schema = databaseName;
			return trlParser.Trl;
		}

		/// <summary>
		/// Get the Service Broker Remote Service Bindings list TRL for the database <paramref name="databaseName"/>
		/// </summary>
		/// <param name="iconnection">DB connection context</param>
		/// <param name="databaseName">Database name</param>
		/// <returns></returns>
		public static ServiceBrokerRemoteBindingServiceListTrl GetTrl(IConnection iconnection, string databaseName)
		{
			string trlLocator = GetTrlLocator(iconnection, databaseName);
			ServiceBrokerRemoteBindingServiceListTrl bindingsTrl = new ServiceBrokerRemoteBindingServiceListTrl(trlLocator, iconnection);
			return bindingsTrl;
		}

		#endregion

		#region Public Static Methods

		/// <summary>
		/// The query is registered only for SqlServer from 9.0, so older servers get no query for
		/// this list.
		/// </summary>
		public static void Init()
		{
			sqlQuery = new Sql(typeof(ServiceBrokerRemoteBindingServiceListTrl), "ServiceBrokerRemoteBindingServicesTrl",
                "Remote service bindings", 
				Query.ServiceBroker.ServiceBrokerRemoteBindingServices, 
				"SqlServer", "9.0");
		}

		#endregion

		#region ITrlImages interface

		/// <summary>
		/// All three image indexes return the same icon, so the node looks the same when selected.
		/// </summary>
		public int ImageIndex		{ get { return 836; } }
		public int SelectedImageIndex	{ get { return ImageIndex; } }
		public int StateImageIndex	{ get { return ImageIndex; } }

		#endregion


	}
}
