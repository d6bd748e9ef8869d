/*
 * Grid node that shows maintenance plan run history, read from the maintenance plan server API
 * instead of from SQL. The registered statement selects no rows, so the base query result is only
 * a placeholder. The Data getter detects that placeholder and replaces it with a table built by
 * readHistory, which it then caches. readHistory picks the plan whose ID matches the parser's
 * Schema field, or falls back to the history of all plans, and fills nine typed columns.
 * CreateControl supplies the grid control to the ShowTrl base.
 */
using System;
using System.Text;
using System.Management;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;

using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.MaintenancePlan.Interfaces;
using Quest.MaintenancePlan.Factory;
using Quest.MaintenancePlan.Interfaces.Enumerations;
using Quest.Toad.SqlServer.Doe.MaintenancePlans;
using Quest.Toad.SqlServer.Doe.Utils;


namespace Quest.Toad.SqlServer.Trl.MaintenancePlans
{
   internal sealed  class MaintPlanHistoryTrl : ShowTrl
   {
      #region Constructor and Destructor
      public MaintPlanHistoryTrl( string trl, IConnection conn )
         : base( trl, conn, CreateControl )
      {
         // set up help topic info first
         HelpFile = "Toad.chm";
         HelpTopic = @"Database_Browser\Object_Explorer.htm";

         Name = Global.GetString( typeof( MaintPlanHistoryTrl ), "History" );

         Sql = sqlStatement;

         QueryDone += new EventHandler( QueryDone_EventHandler );
      }
      #endregion

      #region Properties
      public override object Data
      {
         get
         {
            Quest.FastData.FastTable ft = null;
            Exception ex = null;
            // The lock serializes the check, read and cache sequence. An exception inside it is
            // captured and rethrown after the lock block.
            lock( _myLock )
            {
               try
               {
                  Quest.FastData.FastTable tmp = base.Data as Quest.FastData.FastTable;
                  // The placeholder statement yields a single column, so a table with more than
                  // two columns is taken as the nine-column history table cached earlier. Anything
                  // else, including null, triggers a fresh read.
                  if( tmp != null && tmp.Columns.Count > 2 )
                  {
                     ft = tmp;
                  }
                  else
                  {
                     ft = readHistory();
                     CacheData( ft );
                  }
               }
               catch( Exception e )
               {
                  ex = e;
               }
            }

            if( ex != null )
               throw ex;

            return ft;

         }
      }
      #endregion

      #region Event Handlers
      private void QueryDone_EventHandler( object sender, EventArgs e )
      {
      }
      #endregion

      #region Private Methods
      /// <summary>
      /// Passed to the base constructor as the control factory. BaseGridViewControl.CheckControl
      /// receives the previous control, and the result is bound to this Trl.
      /// </summary>
      public static System.Windows.Forms.Control CreateControl( ShowTrl trl, Control oldControl )
      {
         // default stuff
         BaseGridViewControl ctrl = BaseGridViewControl.CheckControl( trl, oldControl, null );
         ctrl.Trl = trl;
         return ctrl;
      }

      public static void Init()
      {
         // WHERE 2<1 is never true, so this statement returns one column and no rows; the real
         // rows come from readHistory through the Data getter.
         sqlStatement.Add( "SELECT '' WHERE 2<1", "SqlServer", "8.0" );
      }

      private Quest.FastData.FastTable readHistory()
      {
         Quest.FastData.FastTable ft = null;

         IMPServer mpServer = MaintenancePlanEditForm.GetMPServer( Connection );

         IPlan plan = null;
         // Get Plans
         foreach( IPlan p in mpServer.MaintenancePlans )
         {
            // Each plan's ID, as text, is compared with the parser's Schema field, and the first
            // match wins.
            if( DoeUtils.CompareDBObjectsNames( p.ID.ToString(), Parser.Schema, true ) == 0 )
            {
               plan = p;
               break;
            }
         }

         // Get history
         IHistoryItem[] historyItems;
         // With no matching plan, for example when Schema holds no plan ID, the history for every
         // plan on the server is loaded.
         if( plan == null )
            historyItems = mpServer.GetHistory();
         else
            historyItems = mpServer.GetHistory( plan );

         // Load history grid
         ft = new Quest.FastData.FastTable();

         ft.Rows.Clear();
         ft.Columns.Clear();		// removes all rows and columns

         Quest.FastData.FastColumn column = new Quest.FastData.FastColumn( Global.GetString( typeof( MaintPlanHistoryTrl ), "Server" ), typeof( string ) );
         ft.Columns.Add( column );

         column = new Quest.FastData.FastColumn( Global.GetString( typeof( MaintPlanHistoryTrl ), "Plan Name" ), typeof( string ) );
         ft.Columns.Add( column );

         column = new Quest.FastData.FastColumn( Global.GetString( typeof( MaintPlanHistoryTrl ), "Subplan Name" ), typeof( string ) );
         ft.Columns.Add( column );

         column = new Quest.FastData.FastColumn( Global.GetString( typeof( MaintPlanHistoryTrl ), "Duration" ), typeof( TimeSpan ) );
         ft.Columns.Add( column );

         column = new Quest.FastData.FastColumn( Global.GetString( typeof( MaintPlanHistoryTrl ), "Start Time" ), typeof( DateTime ) );
         ft.Columns.Add( column );

         column = new Quest.FastData.FastColumn( Global.GetString( typeof( MaintPlanHistoryTrl ), "Stop Time" ), typeof( DateTime ) );
         ft.Columns.Add( column );

         column = new Quest.FastData.FastColumn( Global.GetString( typeof( MaintPlanHistoryTrl ), "Succeeded" ), typeof( bool ) );
         ft.Columns.Add( column );

         column = new Quest.FastData.FastColumn( Global.GetString( typeof( MaintPlanHistoryTrl ), "Error Number" ), typeof( int ) );
         ft.Columns.Add( column );

         column = new Quest.FastData.FastColumn( Global.GetString( typeof( MaintPlanHistoryTrl ), "Message" ), typeof( string ) );
         ft.Columns.Add( column );

         // A null or empty history array leaves the table with its nine columns and no rows.
         if( historyItems != null && historyItems.Length > 0 )
         {
            foreach( IHistoryItem historyItem in historyItems )
            {
               bool? bResult;
               // Any result other than Succeeded maps to false, so the Succeeded column is never
               // null.
               if( historyItem.Result == RunResult.Succeeded )
                  bResult = true;
               else
                  bResult = false;

               // Values must stay in the same order as the columns added above: server, plan,
               // subplan, duration, start, stop, success, error number, message.
               ft.Rows.Add( new object[] { historyItem.ServerName, historyItem.PlanName, historyItem.SubplanName,
                  historyItem.Duration, historyItem.StartTime, historyItem.FinishTime, bResult, historyItem.ErrorNumber,
                  historyItem.ErrorMessage} );
            }

         }
         return ft;
      }
      #endregion

      // data members

      object _myLock = new object();

      private static Quest.Toad.Db.Sql sqlStatement = new Quest.Toad.Db.Sql( typeof( MaintPlanHistoryTrl ), "HISTORY_MP2005", "MP History" );
   }
}
