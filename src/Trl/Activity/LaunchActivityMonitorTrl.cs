/*
 * Opens the performance monitor as a shown TRL. The constructor gives ShowTrl a callback that
 * creates a PerformanceControl for the TRL, and it sets a localized display name. GetTrl derives
 * the location from the connection and builds the object, and the IPerformanceMonitorTrl member
 * supplies a SQL Server performance controller.
 */
using System;
using System.Text;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.PerformanceMonitor;

namespace Quest.Toad.SqlServer.Trl.Activity
{
    public class LaunchActivityMonitorTrl : ShowTrl, IPerformanceMonitorTrl
    {
        public LaunchActivityMonitorTrl(String trl, Db.IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl))
        {
            this.Name = Global.GetString(typeof(LaunchActivityMonitorTrl), "Performance Monitor");
        }

        /// <summary>
        /// The previous control is ignored; each call builds a new control.
        /// </summary>
        public static System.Windows.Forms.Control CreateControl(ShowTrl trl, System.Windows.Forms.Control oldControl)
        {
            return new Quest.Toad.PerformanceMonitor.PerformanceControl(trl);
        }

        public static String GetTrlLocation(Db.IConnection iconnection)
        {
            // Parses the connection's TRL type, sets its type to ACTIVITY and returns the rebuilt
            // TRL string.
            return new TrlParser(
                iconnection.TypeTrl) { Type = "ACTIVITY" }.Trl;
        }

        public static LaunchActivityMonitorTrl GetTrl(Db.IConnection iconnection)
        {
            String TRL = GetTrlLocation(iconnection);
            LaunchActivityMonitorTrl trlActivity = new LaunchActivityMonitorTrl(TRL, iconnection);
            return trlActivity;
        }

        public PerformanceController GetPermormanceMonitorController()
        {
            // A new controller is created on each call.
            return new Quest.Toad.SqlServer.Norlera.Activity.SqlServerPerformanceController();
        }
    }
}
