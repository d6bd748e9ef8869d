/*
 * Lists the tables of one database for data-script generation. The locator stores only the
 * database name in Schema, under type TABLELISTGENERATEDATASCRIPT, and the constructor binds that
 * name as @DatabaseName. Because the constructor is private, instances come from
 * GetTableListGenerateDataScriptTrl. Init must run before that, so m_sql holds the Azure and SQL
 * Server query texts.
 */
using System;
using Quest.Toad.Norlera;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using System.Data.SqlClient;
using Quest.Toad.Cache;
using Quest.FastData;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Tables;

namespace Quest.Toad.SqlServer.Trl.Tables
{
	public class TableListGenerateDataScriptTrl : SSFilteredSqlTrl
	{
		private static Sql m_sql;
		private TableListGenerateDataScriptTrl(string location, IConnection connection)
			: base(location, connection)
		{

			this.Sql = m_sql;
			this.Parameters = new object[] { new SqlParameter("@DatabaseName", this.Parser.Schema) };
		}

        public static void Init()
        {
            // Both texts are registered at "8.0" and differ only in server type: the Azure text
            // under STR_SqlAzure and the other under STR_SqlServer.
            m_sql = new Sql(typeof(TableListGenerateDataScriptTrl), "TableListGenerateDataScriptTrl", "Gets table list for Azure for Generate Data Script", Query.Tables.AzureTableListGenerateDataScript, SQLServerConstants.STR_SqlAzure, "8.0");
            m_sql.Add(Query.Tables.TableListGenerateDataScript, SQLServerConstants.STR_SqlServer, "8.0");
        }

		#region Static Trl methods
		public static string GetTrlLocation(string databaseName, IConnection connection)
		{
			TrlParser trlParser = new TrlParser(connection.TypeTrl);
			trlParser.Schema = databaseName;
			trlParser.Type = "TABLELISTGENERATEDATASCRIPT";

			return trlParser.Trl;
		}

		public static TableListGenerateDataScriptTrl GetTableListGenerateDataScriptTrl(string databaseName, IConnection connection)
		{
			return new TableListGenerateDataScriptTrl(GetTrlLocation(databaseName, connection), connection);
		}
		#endregion
	}
}
