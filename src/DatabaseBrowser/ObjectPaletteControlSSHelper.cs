/*
 * Opens the session, activity monitor and availability views for the current connection in a
 * separate object viewer window. Each view has two entry points. One takes a bar item click and
 * resolves the action entry and its context trl. The other takes an action entry and a trl array,
 * whose first trl supplies the connection. Both call an OpenExternalNorlera overload. That
 * overload builds a new trl from the location the given function returns for the connection, opens
 * it through ObjectPaletteControl, and can hook a handler to the window's Closed event.
 */
using System;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.Db;
using Quest.Toad.DatabaseBrowser;
using Quest.Toad.SqlServer.Trl.Activity;
using Quest.Toad.SqlServer.Trl.Availability;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.DatabaseBrowser
{
    public static class ObjectPaletteControlSSHelper
    {
        public static void OpenExternalSessionBrowser(object oSenderUnused, ItemClickEventArgs e)
        {
            OpenExternalNorlera(oSenderUnused, e,
                    delegate(Quest.Toad.Db.IConnection conn) { return SessionCategoriesTrl.GetTrlLocation(conn); }
              );
        }

        public static void OpenExternalSessionBrowser(object oSender, ITrl[] aitrls)
        {
            OpenExternalNorlera(oSender, aitrls,
                    delegate(Quest.Toad.Db.IConnection conn) { return SessionCategoriesTrl.GetTrlLocation(conn); }
              );
        }

        public static void OpenExternalActivityMonitor(object oSenderUnused, ItemClickEventArgs e)
        {
            Quest.Toad.DatabaseBrowser.ObjectViewerForm objectViewerForm = null;
            // The close handler captures objectViewerForm, which is assigned when
            // OpenExternalNorlera returns, so the variable already holds the form when the window
            // closes. The handler casts the first child control to PerformanceControl so its
            // counter settings are saved on close.
            objectViewerForm = (Quest.Toad.DatabaseBrowser.ObjectViewerForm)OpenExternalNorlera(oSenderUnused, e,
                    delegate (Quest.Toad.Db.IConnection conn) { return LaunchActivityMonitorTrl.GetTrlLocation(conn); },
                    delegate(object sender, EventArgs args)
                    {
                        ((Quest.Toad.PerformanceMonitor.PerformanceControl)objectViewerForm.Controls[0]).SaveCounterProperties();
                    }
              );
            // OpenExternalNorlera returns null if it found no action entry or
            // context trl; the click is then ignored.
            if (objectViewerForm != null)
                objectViewerForm.SetCanHandleConnection(false);
        }

        public static void OpenExternalActivityMonitor(object oSender, ITrl[] aitrls)
        {
            Quest.Toad.DatabaseBrowser.ObjectViewerForm objectViewerForm = null;
            // The close handler captures the variable in the same way as in the click overload,
            // and it casts Controls[0] to PerformanceControl on close.
            objectViewerForm = (Quest.Toad.DatabaseBrowser.ObjectViewerForm)OpenExternalNorlera(oSender, aitrls,
                    delegate (Quest.Toad.Db.IConnection conn) { return LaunchActivityMonitorTrl.GetTrlLocation(conn); },
                    delegate(object sender, EventArgs args)
                    {
                        ((Quest.Toad.PerformanceMonitor.PerformanceControl)objectViewerForm.Controls[0]).SaveCounterProperties();
                    }
              );
            objectViewerForm.SetCanHandleConnection(false);
        }

        public static void OpenExternalAvailabilityBrowser(object oSenderUnused, ItemClickEventArgs e)
        {
            OpenExternalNorlera(oSenderUnused, e,
                    delegate(Quest.Toad.Db.IConnection conn) { return AvailabilityCategoriesTrl.GetTrlLocation(conn); }
              );
        }

        public static void OpenExternalAvailabilityBrowser(object oSender, ITrl[] aitrls)
        {
            OpenExternalNorlera(oSender, aitrls,
                    delegate(Quest.Toad.Db.IConnection conn) { return AvailabilityCategoriesTrl.GetTrlLocation(conn); }
              );
        }

        /// <summary>
        /// Returns null when the clicked item has no action entry or the entry has no context trl;
        /// otherwise it returns the opened form. Busy covers both the lookup and the opening.
        /// </summary>
        public static ObjectViewerForm OpenExternalNorlera(object oSenderUnused, ItemClickEventArgs e, Func<Quest.Toad.Db.IConnection, String> funcGetTrlLocationByConnection, EventHandler onFormCloseEventHandler = null)
        {
            //-----
            ObjectViewerForm objectViewerForm = null;
            //-----
            using (new Quest.Toad.Processing.Busy())
            {
                //-----
                UIActionEntry actionEntry = UIActionEntry.GetUIActionEntry(e.Item);
                if (actionEntry != null)
                {
                    //-----
                    ITrl istrl = UIActionEntry.GetContextTrl(actionEntry);
                    if(istrl != null)
                    {
                        //-----
                        Quest.Toad.Db.IConnection conn = istrl.Connection;
                        // The function maps the connection to a location, for example through
                        // SessionCategoriesTrl.GetTrlLocation(conn). The connection's scheme then
                        // turns that location into a trl bound to the same connection.
                        ITrl newTrl = conn.Scheme.ImplementTrl(funcGetTrlLocationByConnection(conn), conn);
                        // The caption is passed empty, and the clicked item's image index is
                        // reused for the window.
                        objectViewerForm = ObjectPaletteControl.OpenExternalNorlera(oSenderUnused, new ITrl[] {newTrl}, String.Empty, e.Item.ImageIndex);
                        if (onFormCloseEventHandler != null)
                            objectViewerForm.Closed += onFormCloseEventHandler;
                        //-----
                    }                    
                }
                //-----
            }
            return objectViewerForm;
        }
        /// <summary>
        /// oSender must be an ActionEntry, or the cast throws, and aitrls must hold at least one
        /// trl. Only the connection of the first trl is used.
        /// </summary>
        public static ObjectViewerForm OpenExternalNorlera(object oSender, ITrl[] aitrls, Func<Quest.Toad.Db.IConnection, String> funcGetTrlLocationByConnection, EventHandler onFormCloseEventHandler = null)
        {
            //-----
            ObjectViewerForm objectViewerForm = null;
            //-----
            using (new Quest.Toad.Processing.Busy())
            {
                //-----
                ActionEntry actionEntry = (ActionEntry)oSender;
                Quest.Toad.Db.IConnection conn = aitrls[0].Connection;
                ITrl newTrl = conn.Scheme.ImplementTrl(funcGetTrlLocationByConnection(conn), conn);
                // The image index comes from the action entry, since this overload has no bar
                // item.
                objectViewerForm = ObjectPaletteControl.OpenExternalNorlera(oSender, new ITrl[] {newTrl}, String.Empty, actionEntry.ImageIndex);
                if (onFormCloseEventHandler != null)
                    objectViewerForm.Closed += onFormCloseEventHandler;
                //-----
            }
            //-----
            return objectViewerForm;
        }
    }
}
