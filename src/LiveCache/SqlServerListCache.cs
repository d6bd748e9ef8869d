/*
 * Live cache for SQL Server object lists. It drops its cached contents when the
 * show-system-objects or show-owner setting no longer matches the value the list was built with.
 */
using System;
using Quest.Toad.Cache;
using Quest.Toad.Notification;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.LiveCache
{
   [ Serializable ]
   public class SqlServerListCache : FilterLiveCache, ISettingsEventSink
   {
      #region Constructors
      public SqlServerListCache( ITrl trl, object data ) : base (trl, data )
      {
      }
      #endregion //Constructors

      #region Overridables
      public void SettingsChanged( object sender, EventArgs args )
      {
         // Each setting is paired with its Showing value, and a mismatch in either pair calls
         // InvalidateCache(true).
         if( SqlServerSettings.Instance.ShowSystemObjects != SqlServerSettings.Instance.ShowingSystemObjects ||
            SqlServerSettings.Instance.ShowOwner != SqlServerSettings.Instance.ShowingOwner )
         {
            InvalidateCache( true );
         }
      }

      public void RevertSettings( object sender, EventArgs args )
      {
      }
      #endregion //*Overridables
   }
}
