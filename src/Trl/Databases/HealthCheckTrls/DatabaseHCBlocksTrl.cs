/*
 * Server-level node whose query returns database health-check block data. GetTrlLocator starts
 * from the connection's type Trl, sets the type to SERVER, clears schema and object, and stores
 * DATABASEHCBLOCKS as the second Extra entry. GetTrl wraps that location in a new instance.
 */
using System;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using System.Windows.Forms;
using System.Data.SqlClient;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.Cache;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls
{
   public class DatabaseHCBlocksTrl : SqlTrl
   {
      /// <summary>
      /// Assigned only by Init, with a single statement for version 9.0; an instance built before
      /// Init runs gets a null Sql.
      /// </summary>
      private static Sql sqlQuery;

      public DatabaseHCBlocksTrl( string trl, IConnection conn )
         : base( trl, conn )
      {
         TrlParser parser = new TrlParser( trl );

         // No parameters are set, so the query runs without arguments.
         Sql = sqlQuery;
      }

      public static string GetTrlLocator( IConnection iconnection )
      {
         TrlParser parser = new TrlParser( iconnection.TypeTrl );

         parser.Type = "SERVER";
         parser.Schema = string.Empty;
         parser.DatabaseObject = string.Empty;
         parser.Extra = new string[] { string.Empty, "DATABASEHCBLOCKS" };

         return parser.Trl;
      }

      public static DatabaseHCBlocksTrl GetTrl( IConnection iconnection )
      {
         string trlLocation = DatabaseHCBlocksTrl.GetTrlLocator( iconnection );

         DatabaseHCBlocksTrl trl = new DatabaseHCBlocksTrl( trlLocation, iconnection );

         return trl;
      }

      public static void Init()
      {
         sqlQuery = new Sql( typeof( DatabaseHCBlocksTrl ), "DatabaseHCBlocksTrl",
            "Database health check blocks ", Query.Databases.DatabaseHCBlocks, "SqlServer", "9.0" );
      }
   }
}
