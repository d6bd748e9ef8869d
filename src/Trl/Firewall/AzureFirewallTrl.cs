/*
 * Server-level Firewall node outside any schema, shown under Server Security. Its only child is an
 * AzureFirewallListTrl for the firewall rules. Its location is the connection's TypeTrlPath with
 * FIREWALL appended directly, and the rules list sits at that location plus /RULE. Help lookups go
 * to TS20.chm.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Firewall
{
   public sealed class AzureFirewallTrl : ObjectTrl, ITrlHelpTopic
   {
      public AzureFirewallTrl( string trl, IConnection connection )
         : base( trl, connection )
      {
         Name = Strings.GetLocalizedName( "Firewall" );
         ImageIndex = 686;
      }

      public override TrlCollection GetTrls()
      {
         try
         {
            TrlCollection collection = new TrlCollection();
            collection.Add( new AzureFirewallListTrl( this.Location + "/RULE", Connection ) );
            return collection;
         }
         catch( Exception exception )
         {
            // Any failure while building the child is reported through NotificationManager, and
            // the method then returns null rather than an empty collection, so callers must handle
            // null.
            NotificationManager.Exception( this, exception );
            return null;
         }
      }

      public override bool InSchema { get { return false; } }

      public override string ParentDescription
      {
         get { return SqlServer.Common.Strings.GetLocalizedName( "Server Security" ); }
      }

      public static string GetTrlLocation( IConnection connection )
      {
         return connection.TypeTrlPath + "FIREWALL";
      }

      public static AzureFirewallTrl GetTrl( IConnection connection )
      {
         string loc = GetTrlLocation( connection );
         return new AzureFirewallTrl( loc, connection );
      }

      string ITrlHelpTopic.HelpFile
      {
         get
         {
            return "TS20.chm";
         }
      }

      string ITrlHelpTopic.HelpTopic
      {
         get
         {
            return "";
         }
      }
   }
}
