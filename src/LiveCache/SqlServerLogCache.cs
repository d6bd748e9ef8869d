/*
 * Caches the data for one server log entry and refreshes it when settings or the log change. A
 * settings change invalidates the cache only if the system-object visibility being requested is
 * not the one on display. Invalidating also reaches the server log data TRL for the same log
 * number, which is taken from the schema part of this cache's TRL path.
 */
#region Imports

using System;
using Quest.Toad.Cache;
using Quest.Toad.Filter;
using Quest.Toad.Trl;
using Db = Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Notification;

#endregion

namespace Quest.Toad.SqlServer.LiveCache
{
    [Serializable]
    public sealed class SqlServerLogCache : FilterLiveCache, ISettingsEventSink
    {
        #region Constructors

        public SqlServerLogCache(ITrl trl, object data)
            : base(trl, data)
        {
        }

        #endregion

        #region ISettingsEventSink Members

        /// <summary>
        /// Handles ThisAssembly.SettingsEvents.SettingsChanged event
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="args">Arguments of the event</param>
        public void SettingsChanged(object sender, EventArgs args)
        {
            // The cache is left as it is when the requested and current system-object visibility
            // already match.
            if (SqlServerSettings.Instance.ShowSystemObjects != SqlServerSettings.Instance.ShowingSystemObjects)
            {
                this.InvalidateCache(true);
            }
        }

        /// <summary>
        /// Handles ThisAssembly.SettingsEvents.SettingsReverted event
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="args">Arguments of the event</param>
        public void RevertSettings(object sender, EventArgs args)
        {
        }  
        
        #endregion

        public override void InvalidateCache(bool update)
        {
            Db.IConnection conn = TrlScheme.ResolveConnection(TrlPath, false);
            if (conn != null)
            {
                TrlParser trlp = new TrlParser(TrlPath);
                // Turns the schema part into a log number, with -1 as the default when it cannot
                // be converted; a negative number skips the data-cache step.
                int logNo = DoeUtils.ConvertToInt(trlp.Schema, -1);
                if (logNo >= 0)
                {
                    // Invalidates the server log data location built from this connection and log
                    // number.
                    InvalidateCache(Quest.Toad.SqlServer.Trl.SqlServerLogs.SqlServerLogDataTrl.GetSqlServerLogDataTrlLocation(conn, logNo), update);
                }
            }
            // Always invalidates this cache itself, whether or not a connection resolves.
            base.InvalidateCache(update);
        }
    }
}
