/*
 * Keeps process-wide records of debug servers, keyed by connection, and of active debug events. A
 * later connection to the same server can then reuse its ServerInfo, and events can be stopped,
 * re-pointed or cleaned up together. Servers go in and out through AddServer and GetServer, and
 * events through AddEvent and RemoveEvent. UpdateProvider, IsolateEvent and StopAllDebugging act
 * on whatever is stored. The server table is locked on itself and the event list on eventLock, and
 * no method holds both at once. When the application exits, every stored server and event gets
 * COMCleanup, both collections are emptied and dropped, and the static YukonDebugClient.COMCache
 * reference is cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.Util.Iterators;

namespace Quest.Toad.SqlServer.Debugger.Yukon {
    internal sealed class COMCache {
        #region Data
        /// <summary>
        /// Guards eventList; the server table is instead locked on the Hashtable object itself.
        /// </summary>
        private object eventLock = new object();
        private List<YukonDebugEvent> eventList = new List<YukonDebugEvent>();
        private Hashtable connectionServerTable = new Hashtable(); 
        #endregion

        /// <summary>
        /// Subscribes to ApplicationExit so the cache cleans up its COM-backed entries at shutdown;
        /// the handler unsubscribes itself.
        /// </summary>
        public COMCache() {
            System.Windows.Forms.Application.ApplicationExit += Application_ApplicationExit;
        }

        /// <summary>
        /// Duplicate keys are ignored, so the first ServerInfo recorded for a connection object
        /// stays until exit.
        /// </summary>
        internal void AddServer(Connection connection, ServerInfo server) {
            lock (connectionServerTable) {
                if (!connectionServerTable.ContainsKey(connection)) {
                    YukonTrace.Write("COMCache Connection Server Added: {0} ... {1}", connection.Name, server);
                    connectionServerTable.Add(connection, server);
                }
            }
        }

        /// <summary>
        /// Each stored connection is tested first for equal connect options and then for the same
        /// host name, compared case-insensitively with the invariant culture. The first key the
        /// Hashtable yields that passes either test wins, so a host-name match can be returned even
        /// when another key has exactly equal options. The found server's client is rebound to the
        /// caller's connection. Returns null when nothing matches.
        /// </summary>
        internal ServerInfo GetServer(Connection connection) {
            lock (connectionServerTable) {
                foreach (Connection existingConnection in connectionServerTable.Keys) {
                    if (existingConnection.ConnectOptions.IsEqual(connection.ConnectOptions, false)) {
                        ServerInfo serverInfo = (ServerInfo)connectionServerTable[existingConnection];
                        YukonTrace.Write("COMCache Connection Server Exists: {0} ... {1}", connection.Description, serverInfo);
                        if (serverInfo.Client != null) {
                            serverInfo.Client.Connection = connection;
                        }
                        return serverInfo;
                    }
                    else if (string.Compare(existingConnection.ConnectOptions.HostName, connection.ConnectOptions.HostName,
                      true, CultureInfo.InvariantCulture) == 0) {
                        ServerInfo serverInfo = (ServerInfo)connectionServerTable[existingConnection];
                        YukonTrace.Write("COMCache Connection Server Exists as different LOGIN: {0} ... {1}", connection.Description, serverInfo);
                        if (serverInfo.Client != null) {
                            serverInfo.Client.Connection = connection;
                        }
                        return serverInfo;
                    }
                }

                return null;
            }
        }

        internal void AddEvent(YukonDebugEvent debugEvent) {
            // Locks eventLock, as the exit, provider and isolate paths do.
            lock (eventLock) {
                // An event already in the list is not added again.
                if (!eventList.Contains(debugEvent)) {
                    YukonTrace.Write("COMCache Event Added: {0}", debugEvent);
                    eventList.Add(debugEvent);
                }
            }
        }

        internal void RemoveEvent(YukonDebugEvent debugEvent) {
            lock (eventLock) {
                // Removing an event that is not in the list does nothing.
                if (eventList.Contains(debugEvent)) {
                    YukonTrace.Write("COMCache Event Removed: {0}", debugEvent);
                    eventList.Remove(debugEvent);
                }
            }
        }

        internal void StopAllDebugging() {
            lock (connectionServerTable) {
                foreach (ServerInfo server in connectionServerTable.Values) {
                    // Each failure is swallowed, so one server that cannot stop does not keep the
                    // rest from being stopped.
                    try {
                        server.Client.StopDebugging();
                    }
                    catch { }
                }
            }
        }

        private void Application_ApplicationExit(object sender, EventArgs e) {
            System.Windows.Forms.Application.ApplicationExit -= Application_ApplicationExit;
            lock (connectionServerTable) {
                foreach (ServerInfo server in connectionServerTable.Values) {
                    server.COMCleanup();
                }
                connectionServerTable.Clear();
            }
            connectionServerTable = null;
            lock (eventLock) {
                foreach (YukonDebugEvent evt in eventList) {
                    evt.COMCleanup();
                }
                eventList.Clear();
            }
            eventList = null;
            YukonDebugClient.COMCache = null;
        }

        internal void UpdateProvider(YukonDebugProvider yukonDebugProvider) {
            lock (connectionServerTable) {
                foreach (ServerInfo server in connectionServerTable.Values) {
                    if (server.Client != null) {
                        server.Client.Provider = yukonDebugProvider;
                    }
                }
            }
            // The events are taken under eventLock but updated outside it: the Provider
            // property takes the event's own lock, which its callbacks hold while removing
            // themselves through RemoveEvent.
            IterIsolate events;
            lock (eventLock) {
                events = new IterIsolate(eventList);
            }
            foreach (YukonDebugEvent evt in events) {
                // A failure while disposing the old provider is swallowed, and the new provider is
                // still assigned below.
                try {
                    if (evt.Provider != null && (evt.Provider != yukonDebugProvider)) {
                        evt.Provider.Dispose();
                    }
                }
                catch { }
                evt.Provider = yukonDebugProvider;
            }
        }

        internal void IsolateEvent(int debugSpid) {
            // A SPID of zero leaves every event untouched.
            if (debugSpid != 0) {
                // Iterates through a copy taken under eventLock because the loop removes entries
                // from eventList; the events are stopped outside the lock, which their callbacks
                // need to remove themselves.
                IterIsolate events;
                lock (eventLock) {
                    events = new IterIsolate(eventList);
                }
                foreach (YukonDebugEvent evt in events) {
                    try {
                        // The signed SPID is compared as unsigned with ServerProcessId, and an
                        // event whose id equals debugSpid is kept; for example, with debugSpid 57
                        // only events of process 57 survive. If StopDebugEvents throws,
                        // RemoveEvent is skipped and that event stays in the list.
                        if ((uint)debugSpid != evt.ServerProcessId) {
                            evt.HostDebug.StopDebugEvents();
                            RemoveEvent(evt);
                        }
                    }
                    catch { }
                }
            }
        }
    }
}
