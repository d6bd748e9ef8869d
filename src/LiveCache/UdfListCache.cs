using System;
using Quest.Toad.Cache;
using Quest.Toad.Notification;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.LiveCache
{
    /// <summary>
    /// The function list cache also invalidates the parent DBOBJECT node so its counter is updated.
    /// </summary>
    [Serializable]
    public sealed class UdfListCache : SqlServerListCache
    {
       #region Constructors
        public UdfListCache( ITrl trl, Object data )
          : base( trl, data ) { }
        #endregion //Constructors

        #region Invalidation Methods
        //classes can override this to implement different behaviors
        public override void InvalidateCache( bool update )
        {
           // update the counter
           Quest.Toad.Cache.LiveCache.InvalidateCache( new TrlParser( TrlPath ) { Type = "DBOBJECT"}.Trl, update );

           // then do our own invalidation
           base.InvalidateCache( update );
        }   
        
        #endregion //*Invalidation Members
    }
}
