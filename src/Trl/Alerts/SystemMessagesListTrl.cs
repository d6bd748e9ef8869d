/*
 * Node that lists SQL Server system messages through a filtered SQL query, outside any schema.
 * Init registers one statement for version 8.0 and one for 9.0 on the shared static Sql object,
 * which every instance's constructor assigns. Results are wrapped in a FilterLiveCache and
 * filtered with SystemMessagesFilterInfo.
 */
using System;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Cache;

namespace Quest.Toad.SqlServer.Trl.Alerts
{
   public sealed class SystemMessagesListTrl : Quest.Toad.Trl.FilteredSqlTrl
   {
      #region Constructors and Destructor
      public SystemMessagesListTrl( string trl, IConnection conn )
         : base( trl, conn )
      {
          Sql = SqlStatementsList;
         // An empty array is used because neither registered statement takes parameters.
         Parameters = new object[ 0 ];
      }
      #endregion

      #region *Encapsulations
      protected override object EncapsulateData( object data )
      {
         return new FilterLiveCache( this, data );
      }

      public override bool InSchema { get { return false; } }
      #endregion

      #region *Information
      public override System.Type FilterInfoType
      {
         get
         {
            return typeof( SystemMessagesFilterInfo );
         }
      }
      #endregion

      #region *StaticMethods
      public static void Init()
      {
         SqlStatementsList.Add( Query.Alerts.SystemMessagesInfo2k, "SqlServer", "8.0" );
         SqlStatementsList.Add( Query.Alerts.SystemMessagesInfo2005, "SqlServer", "9.0" );
      }

      public static SystemMessagesListTrl GetSystemMessagesListTrl( IConnection connection )
      {
         TrlParser parser = TrlHelper.GetParser( connection );
         // The location is the connection parser's path with /SYSTEMESSAGES appended.
         return new SystemMessagesListTrl( parser.ToString() + "/SYSTEMESSAGES", connection );
      }
       #endregion //Static Methods

      #region Data Members
      private static Sql SqlStatementsList = new Sql( typeof( SystemMessagesListTrl ),
          "SystemMessagesList", "Display system messsages list" );
      #endregion
   }
}
