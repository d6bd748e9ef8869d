using System;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Databases
{
	/// <summary>
	/// This class will check if a database is accessible.
	/// </summary>
	public sealed class DatabaseAccessTrl : SqlTrl
	{
		private static Sql sqlStatement = new Sql(typeof(DatabaseAccessTrl), "CheckDatabaseAccess", "Check if database is accessible");
		/// <summary>
		/// HAS_DBACCESS returns NULL for a name that does not resolve. ISNULL turns that into 0, so
		/// IsAccessible is always 0 or 1.
		/// </summary>
		static string query = "SELECT ISNULL(HAS_DBACCESS(:DatabaseName), 0) as [IsAccessible]";
		
		#region Constructors
		
		public DatabaseAccessTrl(string uri, IConnection conn): base(uri, conn)
		{
			Sql = sqlStatement;
			Parameters = new SqlParameter[] {
				new SqlParameter("@DatabaseName", Parser.Schema),
			};
		}
		
		#endregion
		
		
		#region Public Static Methods
		
		public static void Init()
		{
			// Init adds the query to the Sql created in the field initializer. Calling it more
			// than once would add the query again.
			sqlStatement.Add(query, "SqlServer","8.0" );
		}
		#endregion
		
		#region SqlTrl overrides
		
		protected override object EncapsulateData(object data)
		{
			return new DBObjectLiveCache(this, data);
		}
		#endregion		
			
		#region Public Properties
		public bool IsAccessible 
		{
			get 
			{
				// An empty result counts as not accessible.
				return FastTable.Rows.Count > 0  
							&& DoeUtils.ReadSqlInt32Field(FastTable.Rows[0], "IsAccessible") == 1;
			}
		}
		
		#endregion
		
		/// <summary>
		/// Get the TRL that will check if a database is accessible
		/// </summary>
		/// <param name="connection">Database connection object</param>
		/// <param name="databaseName">Database name</param>
		/// <returns></returns>
		public static DatabaseAccessTrl GetDatabaseAccessTrl(IConnection connection, string databaseName)
		{
			TrlParser parser = TrlHelper.GetParser(connection, databaseName);
			parser.Type = "DATABASE";
			// The "/CHECKHASDBACCESS" suffix keeps this TRL's cache key apart from the DATABASE
			// TRL it is built from.
			DatabaseAccessTrl trl = new DatabaseAccessTrl(parser.Trl + "/CHECKHASDBACCESS", connection);
			
			// clear the cache, things can change
			trl.InvalidateCache();
			return trl;
		}
	}
}
