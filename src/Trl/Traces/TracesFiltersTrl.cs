/*
 * Provides the trace filter query. Init registers one shared Sql text per server version,
 * GetTrlLocation builds a TRACE-FILTERS locator from the connection, and GetTrl creates an
 * instance bound to that locator and a data connection.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Trl;
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Trl.Traces
{
   public class TracesFiltersTrl : SqlTrl
   {
      private static Sql _trlTracesFiltersTrl;
      protected TracesFiltersTrl(string trl, IConnection conn, System.Data.IDbConnection idbConnection) : base(trl, conn, idbConnection)
      {
         // The static Sql is read at construction, so Init must run before any instance is
         // created.
         this.Sql = _trlTracesFiltersTrl;
      }

      public static void Init()
      {
         _trlTracesFiltersTrl = new Sql(typeof(TracesFiltersTrl), "TracesFilters", "List Traces Filters Information",

            Query.Traces.TracesFilters2K,"SqlServer","8.0");
        _trlTracesFiltersTrl.Add(Quest.Toad.SqlServer.Query.Traces.TracesFilters2005, "SqlServer", "9.0");
      }

      public static string GetTrlLocation(IConnection conn)
      {
         TrlParser parser;
         parser = new TrlParser(conn.TypeTrl);
         parser.Type = @"TRACE-FILTERS";
         return parser.Trl;
      }

      public static TracesFiltersTrl GetTrl(IConnection conn, System.Data.IDbConnection idbConnection)
      {
         string l_s = GetTrlLocation(conn);
         return new TracesFiltersTrl(l_s, conn, idbConnection);
      }
   }
}
