/*
 * Lets a live cache be invalidated by path as well as by its own object. CheckTrl and
 * GetListenPaths both merge the base class's paths with those from GetListenPathsAdditional, which
 * is empty here and which subclasses override to add more paths. Create, alter and drop
 * notifications all clear the cached entry at the notifying object's location.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Quest.Toad.Cache;
using Quest.Toad.Notification;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.LiveCache
{
    [Serializable]
    public class InvalidationByPathCache : DBObjectLiveCache
    {
        public InvalidationByPathCache(ITrl trl, object data):base(trl, data)
        {
            
        }

        #region LiveCache members

        /// <summary>
        /// The base match is tried first, and the additional paths are checked only when it fails.
        /// </summary>
        public override bool CheckTrl(ITrl trl)
        {
            bool result = base.CheckTrl(trl);
            if (result == true)
            {
                return result;
            }

            result = CheckPathesAdditional(trl);

            return result;
        }

        public virtual bool CheckPathesAdditional(ITrl trl)
        {
            // Each entry is turned into a string with ToString before matching, so subclasses may
            // return parser objects instead of strings.
            object[] oPath = GetListenPathsAdditional();
            if (oPath == null)
            {
                return false;
            }

            bool result = Quest.Toad.Cache.LiveCache.IsLocationInPaths(trl.Location, oPath.Select(p => p.ToString()));
            return result;
        }

        public virtual object[] GetListenPathsAdditional()
        {
            return new object[]{};
        }

        public override void AlterNotification(DBObjectEventArgs args)
        {
            // Create, alter and drop are handled the same way: the cache at the changed object's
            // location is invalidated with update set to true.
            InvalidateCache(args.Trl.Location, true, false);
        }

        public override void CreateNotification(DBObjectEventArgs args)
        {
            InvalidateCache(args.Trl.Location, true, false);
        }

        public override void DropNotification(DBObjectEventArgs args)
        {
            InvalidateCache(args.Trl.Location, true, false);
        }

        private void InvalidateCache(string sTrlPath, bool update, bool bUnused)
        {
            Quest.Toad.Cache.LiveCache.InvalidateCache(sTrlPath, update);
        }

        /// <summary>
        /// Appends the additional paths after the base ones. For example, with two base paths and
        /// one additional path, the result has three entries and the additional one is at index 2.
        /// </summary>
        public override object[] GetListenPaths()
        {
            object[] oPath = base.GetListenPaths();
            int nLen = oPath.Length;

            object[] oPathAdd = GetListenPathsAdditional();

            object[] oPathGen = new object[nLen + oPathAdd.Length];

            oPath.CopyTo(oPathGen, 0);
            oPathAdd.CopyTo(oPathGen, nLen);
            
            return oPathGen;
        }

        #endregion

    }
}
