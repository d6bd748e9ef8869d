/*
 * Database-level node whose query returns forwarded-record health-check data for one database.
 * GetTrlLocator stores the database name in the parser's Schema field, with type DATABASE and
 * DATABASEHCFORWARDEDRECORDS as the second Extra entry. The constructor parses the location again
 * and passes that Schema value as the only query parameter, so the name travels through the
 * location string. Init registers a single statement for version 9.0.
 */
using System;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using System.Windows.Forms;
using System.Data.SqlClient;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.Filter;

namespace Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls
{
   public class DatabaseHCForwardedRecordsTrl : SqlTrl
   {
      private static Sql sqlQuery;

      public DatabaseHCForwardedRecordsTrl( string trl, IConnection conn )
         : base( trl, conn )
      {
         TrlParser parser = new TrlParser( trl );

         Sql = sqlQuery;
         // For example, GetTrl(conn, "Sales") yields a location whose Schema is Sales, and the
         // query receives the parameter array { "Sales" }.
         Parameters = new string[] { parser.Schema };
      }

      public static string GetTrlLocator( IConnection iconnection, string databaseName )
      {
         TrlParser parser = new TrlParser( iconnection.TypeTrl );

         parser.Type = "DATABASE";
         parser.Schema = databaseName;
         parser.DatabaseObject = string.Empty;
         parser.Extra = new string[] { string.Empty, "DATABASEHCFORWARDEDRECORDS" };

         return parser.Trl;
      }

      public static DatabaseHCForwardedRecordsTrl GetTrl( IConnection iconnection, string databaseName )
      {
         string trlLocation = DatabaseHCForwardedRecordsTrl.GetTrlLocator( iconnection, databaseName );

         DatabaseHCForwardedRecordsTrl trl = new DatabaseHCForwardedRecordsTrl( trlLocation, iconnection );

         return trl;
      }

      public static void Init()
      {
         sqlQuery = new Sql( typeof( DatabaseHCForwardedRecordsTrl ), "DatabaseHCForwardedRecordsTrl",
            "Database health check forwarded records", Query.Databases.DatabaseHCForwardedRecords2005, "SqlServer", "9.0" );
      }
   }

}
