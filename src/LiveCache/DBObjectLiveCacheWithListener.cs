/*
 * A serializable live cache that owns at most one DBObjectEventSink registered with
 * NotificationManager. Each StartListen call first unsubscribes the previous sink, then creates a
 * new one, gives it the paths to listen on and the Trl locator to invalidate, and subscribes it.
 * The single-path overload wraps its path in a one-element array. The sink is exposed read-only
 * and stays null until the first StartListen.
 */
using System;

using Quest.Toad.SqlServer.Common.TrlNotification;
using Quest.Toad.Cache;
using Quest.Toad.Notification;
using Quest.Toad.Trl;


namespace Quest.Toad.SqlServer.LiveCache
{
    [Serializable]
    public class DBObjectLiveCacheWithListener : DBObjectLiveCache
    {
        public DBObjectLiveCacheWithListener(ITrl trl, object data) : base(trl, data)
        { }

        public void StartListen(string[] listenPaths, string trlForInvalidate)
        {
            //Try to kill the previous listener
            stopListen();

            _dbObjectEventSink = new DBObjectEventSink();
            _dbObjectEventSink.ListenPaths = listenPaths;
            _dbObjectEventSink.TrlLocatorForInvalidate = trlForInvalidate;
            // Tell the notification manager about this event sink that gives us
            // notifications when the DBObject changes.
            NotificationManager.AddSubscriber(_dbObjectEventSink);
        }

        public void StartListen(string listenPath, string trlForInvalidate)
        {
            string[] listenPathsArray = new string[] { listenPath };
            this.StartListen(listenPathsArray, trlForInvalidate);
        }


        public DBObjectEventSink DBObjectEventSink
        {
            get { return this._dbObjectEventSink; }
        }

        /// <summary>
        /// Does nothing when no sink exists; otherwise it unsubscribes the sink and clears the
        /// field, so a repeat call does nothing.
        /// </summary>
        private void stopListen()
        {
            if (_dbObjectEventSink != null)
            {
                NotificationManager.RemoveSubscriber(_dbObjectEventSink);
                _dbObjectEventSink = null;
            }
        }


        private DBObjectEventSink _dbObjectEventSink;

    }
}
