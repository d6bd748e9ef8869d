/*
 * Invalidates one live cache entry whenever a database object is dropped, created or altered. All
 * three notifications go through InvalidateTrl, which acts only once TrlLocatorForInvalidate holds
 * a non-empty locator; until then they do nothing. ListenPaths is stored as given and handed back
 * unchanged as object[], null until it is set.
 */
using Quest.Toad.Cache;
using Quest.Toad.Notification;
using System;

namespace Quest.Toad.SqlServer.Common.TrlNotification
{
    public sealed class DBObjectEventSink : IDBObjectEventSink
    {
        private string[] _listenPaths;
        #region IDBObjectEventSink Members

        public void DBObjectDropNotification(object sender, DBObjectEventArgs args)
        {
            InvalidateTrl();
        }

        public void DBObjectCreateNotification(object sender, DBObjectEventArgs args)
        {
            InvalidateTrl();
        }

        public void DBObjectAlterNotification(object sender, DBObjectEventArgs args)
        {
            InvalidateTrl();
        }

        public object[] GetListenPaths()
        {
            return ListenPaths;
        }

        #endregion

        public string[] ListenPaths { get { return _listenPaths; } set { _listenPaths = value; } }

        private void InvalidateTrl()
        {
            // Null and empty locators are both skipped, and the field starts as an empty string,
            // so a sink with no locator set does nothing on any notification.
            if (!String.IsNullOrEmpty(_trlLocatorForInvalidate))
            {
                Quest.Toad.Cache.LiveCache.InvalidateCache(_trlLocatorForInvalidate, true);
            }
        }

        private string _trlLocatorForInvalidate = String.Empty;
        public string TrlLocatorForInvalidate
        {
            get
            {
                return _trlLocatorForInvalidate;
            }
            set
            {
                _trlLocatorForInvalidate = value;
            }
        }
    }
}
