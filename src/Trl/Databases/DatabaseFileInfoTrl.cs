/*
 * Runs a registered query that looks up a database file by name and exposes the first row's Value
 * column as NameDatabase. Init must register the query text before any instance runs it.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Databases
{
	public sealed class DatabaseFileInfoTrl : SqlTrl
	{
		private static Sql sqlStatement = new Sql( typeof( DatabaseFileInfoTrl ),
			"DatabaseFileInfo", "Get information for database file" );

		public DatabaseFileInfoTrl( string uri, IConnection conn, string prFileName )
			: base( uri, conn )
		{
			Sql = sqlStatement;
			// The file name is passed as the @FileName parameter of the shared query.
			Parameters = new object[] { new SqlParameter( "@FileName", prFileName ) };
		}

		public static void Init()
		{
			sqlStatement.Add( Quest.Toad.SqlServer.Query.Databases.DatabaseFileInfo, SqlServerQueryDomains.SqlServer, "8.0" );
		}

		protected override object EncapsulateData( object data )
		{
			return new DBObjectLiveCache( this, data );
		}

		/// <summary>
		/// Returns an empty string when the query returned no rows.
		/// </summary>
		public string	NameDatabase
		{
			get
			{
				string dbName = String.Empty;
				if( FastTable.Rows.Count > 0 )
				{
					dbName = Doe.Utils.DoeUtils.ReadSqlStringField( FastTable.Rows[0], "Value" );
				}
				return dbName;
			}
		}
		public static DatabaseFileInfoTrl GetDatabaseFileInfoTrl( ITrl trl, string fileName )
		{
			// The lookup sits at the parent's location plus "/FILEINFO". Invalidating the cache
			// makes the next read run the query afresh.
			DatabaseFileInfoTrl fileInfo = new DatabaseFileInfoTrl( trl + "/FILEINFO",
				trl.Connection, fileName );
			fileInfo.InvalidateCache();
			return fileInfo;
		}
	}
}
