/*
 * Loads the list of indexes on a table or view through a query chosen by server type and version,
 * then turns each result row into a KeyIndexProperties. Init must run before the query is used,
 * because the static Sql is created without text and Init registers the SQL Server 8.0 and 9.0
 * texts and the SQL Azure text. Results are cached in a DBObjectLiveCache.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Doe.Common.Key;
using Quest.Toad.SqlServer.Doe.Utils;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.Indexes
{
	public sealed class IndexesListTrl : Quest.Toad.SqlServer.Trl.SSSqlTrl
	{
		private static Quest.Toad.Db.Sql sqlStatement = new Quest.Toad.Db.Sql (
			System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType,
			"LoadIndexesList", 
			"Load list of indexes");

		public IndexesListTrl (string uri,string objectTypeName, IConnection conn) : base (uri, conn)
		{
			// Database, owner and object name come from the schema, Extra[1] and object parts of
			// the TRL. The object type is passed in by the caller.
			SqlParameter databaseName = new SqlParameter("@DatabaseName", Parser.Schema);
			SqlParameter  ownerName = new SqlParameter("@ObjectOwner", Parser.Extra[1]);
			SqlParameter  tableName = new SqlParameter("@ObjectName", Parser.DatabaseObject);
			SqlParameter typeName = new SqlParameter("@ObjectType", objectTypeName);

			
			Sql = sqlStatement;
			// The parameters are passed in this order: database, object type, owner, object name.
			Parameters = new Object [] {databaseName, typeName, ownerName, tableName};
		}

		public static void Init() 
		{
			sqlStatement.Add(Quest.Toad.SqlServer.Query.Indexes.IndexesList2k, "SqlServer", "8.0");
			sqlStatement.Add(Quest.Toad.SqlServer.Query.Indexes.IndexesList2005, "SqlServer", "9.0");
            sqlStatement.Add(Quest.Toad.SqlServer.Query.Indexes.AzureIndexesList1_0, "SqlAzure", "10.25");
		}

		/// <summary>
		/// Reads the loaded FastTable by column position, so the query's column order must match
		/// these indexes.
		/// </summary>
		public List<KeyIndexProperties> Indexes()
		{
			List<KeyIndexProperties> resultEntity = new List<KeyIndexProperties>(FastTable.Rows.Count);
			KeyIndexProperties tmpKeyIndexProperties;
			int fillFactor;
			foreach(FastRow tmpRow in FastTable.Rows)
			{
				tmpKeyIndexProperties = new KeyIndexProperties();
				tmpKeyIndexProperties.Name = (string)tmpRow[0] ?? string.Empty;
				// A true value in column 2 is cast to KeyTypes value 1 and false to 0. Column 3
				// maps the other way: true gives IndexType 0 and false gives 1.
				tmpKeyIndexProperties.KeyType = (KeyTypes)(DoeUtils.ReadSqlBooleanField(tmpRow, 2) ? 1 : 0);
				tmpKeyIndexProperties.IndexType = (IndexType) (DoeUtils.ReadSqlBooleanField(tmpRow, 3) ? 0 : 1);
				tmpKeyIndexProperties.IndexOptions.PadIndex = DoeUtils.ReadSqlBooleanField(tmpRow, 4);
				// A missing fill factor is read as -1, and in that case FillFactor is left at its
				// existing value.
				fillFactor = DoeUtils.ReadIntField(tmpRow, 5, -1);
				if (fillFactor != -1)
				{
					tmpKeyIndexProperties.IndexOptions.FillFactor = fillFactor;
				}
				tmpKeyIndexProperties.IndexOptions.IgnoreDupKeys = DoeUtils.ReadSqlBooleanField(tmpRow, 6);
				tmpKeyIndexProperties.IndexOptions.StatisticsNoRecompute = DoeUtils.ReadSqlBooleanField(tmpRow, 7);
				// Column 8 is stored inverted, so true here means page locks are not allowed.
				tmpKeyIndexProperties.IndexOptions.AllowPageLocks = !DoeUtils.ReadSqlBooleanField(tmpRow, 8);
				tmpKeyIndexProperties.IndexOptions.AllowRowLocks = !DoeUtils.ReadSqlBooleanField(tmpRow, 8); 

				resultEntity.Add(tmpKeyIndexProperties);
			}

			return resultEntity;
		}

		protected override object EncapsulateData (object data)
		{
			return new DBObjectLiveCache(this, data);
		}
	}
}
