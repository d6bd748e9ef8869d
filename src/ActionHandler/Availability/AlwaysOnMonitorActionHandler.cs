/*
 * Shows and enables the bar item that launches the AlwaysOn monitor, except in beta builds, where
 * the item is hidden and disabled and the method returns early.
 */
using DevExpress.XtraBars;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.ActionHandler.Availability
{
    public static class AlwaysOnMonitorActionHandler
    {
        public static void LaunchAlwaysOnMonitorIdleDelegate(BarItem item)
        {
            if (Global.IsBeta)
            {
                item.Visibility = BarItemVisibility.Never;
                item.Enabled = false;
                return;
            }

			item.Visibility = BarItemVisibility.Always;
			item.Enabled = true;
        }
    }
}
