using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Quest.FastData;
using Quest.Toad.Norlera;
using Quest.Toad.Grid;
using Quest.Toad.Settings;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Db;
using Quest.Toad.Cache;

using Quest.Toad.SqlServer.Doe.Utils;


namespace Quest.Toad.SqlServer.Trl.AgentProperties
{
   /// <summary>
   /// Reads the number of rows in msdb.dbo.sysjobhistory, which is the agent's job history log
   /// size.
   /// </summary>
   public sealed class SysJobHistoryLogSizeTrl : SqlTrl
   {
      private static Sql sqlStatement = new Sql(typeof(SysJobHistoryLogSizeTrl), "JobHistoryLogSize", "Display Job History Log Size");
      private static string queryText = "SELECT COUNT(*) FROM msdb.dbo.sysjobhistory";

      public static void Init()
      {
         // A single query with no parameters serves SQL Server 8.0 and later.
         sqlStatement.Add(queryText, "SqlServer", "8.0");
      }

      /// <summary>
      /// Constructor that is passed in information from another 
      /// location in the NetPlane, such as the tree.
      /// </summary>
      /// <param name="uri">A string/ITrl that represents uri</param>
      /// <param name="conn">An Iconnection that represents the associated Database we are associated with</param>
      /// <returns>An instance of a SysJobHistoryLogSizeTrl</returns>
      public SysJobHistoryLogSizeTrl(string uri, IConnection conn)
         : base(uri, conn)
      {
         Sql = sqlStatement;

         Parameters = new object[] {};
      }

      
      // Must override this to make specific to interactive use
      protected override object EncapsulateData(object data)
      {
         return new DBObjectLiveCache(this, data);
      }

      #region JobHistoryLogSize Properties
      /// <summary>
      /// Returns 0 when nothing has been loaded, when there are no rows, or when the count cannot
      /// be read, so 0 does not prove the log is empty.
      /// </summary>
      public int SysJobHistoryLogSize
      {
         get
         {
            int jobHistoryLogSize = 0;

            if (FastTable != null && FastTable.Rows.Count > 0)
            {
               jobHistoryLogSize = DoeUtils.ReadIntField(FastTable.Rows[0], 0, 0);
            }

            return jobHistoryLogSize;
         }
      }
      #endregion

      #region SysJobHistoryLogSizeHelper Functions

      /// <summary>
      /// Returns null when the connection is null, because the location is then empty; callers must
      /// check for it.
      /// </summary>
      public static SysJobHistoryLogSizeTrl GetSysJobHistoryLogSizeTrl(IConnection connection)
      {
         // We must initialize this property at the Provider level.  It is not defined at the avesql level, since it is specific to some providers.

         string location = GetSysJobHistoryLogSizeTrlLocation(connection);

         SysJobHistoryLogSizeTrl trlObj = null;

         if (!String.IsNullOrEmpty(location) && connection != null)
            trlObj = new SysJobHistoryLogSizeTrl(location, connection);

         return trlObj;
      }

      public static string GetSysJobHistoryLogSizeTrlLocation(IConnection connection)
      {
         if (connection == null)
            return String.Empty;

         TrlParser parser = TrlHelper.GetParser(connection);
         parser.Type = "SYSJOBHISTORYLOGSIZE";

         string location = parser.Trl;

         return location;
      }
      #endregion
   }
}
