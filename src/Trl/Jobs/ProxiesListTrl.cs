/*
 * Loads the list of agent proxies through a single query registered for version 9.0 and turns its
 * rows into an id-to-name map. Init must run before any instance is built, because the constructor
 * copies the static Sql.
 */
namespace Quest.Toad.SqlServer.Trl.Jobs {
	using System;
	using System.Collections.Generic;
    using Quest.FastData;
    using Quest.Toad.Cache;
    using Quest.Toad.Db;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.Trl;


	/// <summary>
	/// Provides the list of agent proxies
	/// </summary>
	internal sealed class ProxiesListTrl : SqlTrl {
		#region Constructors
		public ProxiesListTrl(string uri, IConnection conn) : base(uri, conn) {
			Sql = sqlStatement;
		}

		#region init
		static Sql sqlStatement = new Sql(typeof(ProxiesListTrl), "ProxiesListTrl", "Loads proxies list.");
		public static new void Init() {
			sqlStatement.Add(Query.Jobs.ProxiesList, "SqlServer", "9.0");
		}
		#endregion
		#endregion

		protected override object EncapsulateData(object data) { return new UncachedCache(this, data); }

		internal Dictionary<int, string> GetProxies()
		{
			// Capacity is sized from the row count, so the map is filled without regrowing.
			// Dictionary.Add throws if two rows share a proxy_id.
			var dict = new Dictionary<int, string>(this.FastTable.Rows.Count);
			foreach(FastRow row in this.FastTable)
			{
				dict.Add(DoeUtils.ReadSqlInt32Field(row, "proxy_id"), DoeUtils.ReadSqlStringField(row, "name"));
			}
			return dict;
		}

		public static ProxiesListTrl GetProxiesListTrl(IConnection con)
		{
			var trl = new TrlParser(con.TypeTrl) { Type = "PROXY" };
			var retTrl = new ProxiesListTrl(trl.ToString(), con);
			return retTrl;
		}

		public static SubSystemProxiesListTrl GetProxiesListTrl(IConnection con, string subsustemName)
		{
			// The subsystem name goes into the Schema part of the location, and a
			// SubSystemProxiesListTrl is returned instead of this class.
			var trl = new TrlParser(con.TypeTrl) { Type = "PROXY", Schema =subsustemName };
			var retTrl = new SubSystemProxiesListTrl(trl.ToString(), con);
			return retTrl;
		}
	}
}
