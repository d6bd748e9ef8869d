/*
 * Reads the largest user message number for a connection and returns it as an integer taken from
 * the first result row. Init registers one query text for server version 8.0 and one for 9.0 on a
 * static Sql that every instance shares. GetMaxUserMessageNumberTrl builds instances from the
 * connection's parser.
 */
using Quest.Toad.Trl;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Alerts
{
   /// <summary>
   /// Get the maximal user message number for the current session.
   /// </summary>
   public sealed class MaxUserMessageNumberTrl : SqlTrl
      {
      private static Sql sqlStatement = new Sql(typeof(MaxUserMessageNumberTrl), "MaxUserMessageNumber", "Loads the maximal user message number");

      public MaxUserMessageNumberTrl
         (
         string uri,
         IConnection conn
         ) : base(uri, conn)
         {
         // Every instance points at the same static statement, so queries registered by Init apply
         // to all instances.
         Sql = sqlStatement;
         }

      public static void Init()
         {
         sqlStatement.Add(Quest.Toad.SqlServer.Query.Alerts.MaxUserMessageNumber2k, "SqlServer", "8.0");
         sqlStatement.Add(Quest.Toad.SqlServer.Query.Alerts.MaxUserMessageNumber2005, "SqlServer", "9.0");
         }

      protected override object EncapsulateData(object data)
         {
         return new DBObjectLiveCache(this, data);
         }

      public override bool InSchema { get { return false; } }

      public int MaxUserMessageNumber
         {
         get
            {
            // An empty result gives 0 rather than an error.
            int row = 0;
            if (FastTable.Rows.Count > 0)
               {
               row = DoeUtils.ReadSqlInt32Field(FastTable.Rows[0], "MaxUserMessage");
               }
            return row;
            }
         }

      /// <summary>
      /// Create the TRL with no knowledge of the server version used with this connection.
      /// </summary>
      public static MaxUserMessageNumberTrl GetMaxUserMessageNumberTrl(IConnection connection)
         {
         TrlParser parser = TrlHelper.GetParser(connection);
         // The URI is the parser's string form with "/MAXMESSAGENUMBER" appended.
         var trl = new MaxUserMessageNumberTrl(parser.ToString() + "/MAXMESSAGENUMBER", connection);
         return trl;
         }
      }
   }
