using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.ServerProperties
{
	/// <summary>
	/// Represent retrieving of SQL Server services properties 
	/// </summary>
	public sealed class SQLServicesAutostartTrl : SqlTrl, IBaseTrlCreator<SQLServicesAutostartTrl>
	{
		/// <summary>
		/// Initializes the kernel.
		/// </summary>
		public static void Init()
		{
			// Unlike the other classes here, the Sql object is created inside Init, so the field
			// is null until Init runs and constructing an instance before that leaves Sql unset.
			_sqlServicesAutostartPropsSql = new Sql(typeof(SQLServicesAutostartTrl), "SqlServicesAutostart", "MS SQL Server Services Starup Information", Query.ServerProperties.SqlServicesAutostart2K, "SqlServer", "8.0");
			_sqlServicesAutostartPropsSql.Add(Query.ServerProperties.SqlServicesAutostart2005, "SqlServer", "9.0");
		}

		/// <summary>
		/// Encapsulated data in the kernel.
		/// </summary>
		/// <param name="data">Data</param>
		/// <returns>Encapsulated data</returns>
		protected override object EncapsulateData(object data)
		{
			return new DBObjectLiveCache(this, data);
		}

		/// <summary>
		/// Gets the Sql Server services Autostart Trl
		/// </summary>
		public static SQLServicesAutostartTrl GetTrl(ITrl baseTrl)
		{
			// Obtained through the shared helper as a server-level object of type
			// SQLServicesAutostart; CreateTrl is used only when the helper needs a new instance.
			SQLServicesAutostartTrl result = TrlHelperWTrlType<SQLServicesAutostartTrl>.GetIndependentObjectTrl(baseTrl, ToadObjectType.SQLServicesAutostart, CreateTrl);
			return result;
		}

		/// <summary>
		/// Creates the SQLServicesAutostartTrl.
		/// </summary>
		/// <param name="sURI"></param>
		/// <param name="iconnection"></param>
		/// <returns></returns>
		private static SQLServicesAutostartTrl CreateTrl(string sURI, IConnection iconnection)
		{
			SQLServicesAutostartTrl trl = new SQLServicesAutostartTrl(sURI, iconnection);
			return trl;
		}

		/// <summary>
		/// Construct the SQLServicesAutostartTrl.
		/// Parameters: 
		///  trl - trl string
		///  conn - server connection
		/// </summary>
		private SQLServicesAutostartTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			// Takes whatever Sql object exists when the instance is built, so Init must have run
			// first.
			Sql = _sqlServicesAutostartPropsSql;
		}
		private static Sql _sqlServicesAutostartPropsSql;
	}
}
