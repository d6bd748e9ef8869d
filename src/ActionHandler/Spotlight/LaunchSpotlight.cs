/*
 * Click handlers that start the external tool through
 * SpotlightLauncherActionHandler.LaunchSpotlight. Each passes a fixed comma-separated navigation
 * string. The process handler can also append the name of the first data TRL from the clicked
 * item's invocation point.
 */
using System.ComponentModel.Design;
using Quest.Toad.ActionManagement;
using Quest.Toad.Trl;
using DevExpress.XtraBars;

namespace Quest.Toad.SqlServer.ActionHandler.Spotlight
{
    public static class LaunchSpotlight
    {
        /// <summary>
        /// Open Spotlight on SQL Server into Database view
        /// </summary>
        public static void ExecuteIntoDatabase(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SpotlightLauncherActionHandler.LaunchSpotlight("SoSSExternalNavigation,410");
        }
        /// <summary>
        /// Open Spotlight on SQL Server into the process dashboard.
        /// </summary>
        public static void ExecuteIntoProcesses(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string argString = "SoSSExternalNavigation,230";

            // If there is no action entry, no context TRL or no data TRL, the base argument is
            // left unchanged and the launch still happens.
            UIActionEntry entry = UIActionEntry.GetUIActionEntry(e.Item);
            if (entry != null)
            {
                ITrl activeTrl = UIActionEntry.GetContextTrl(entry);
                if (activeTrl != null)
                {
                    ITrl[] dataTrls = entry.UIInvocationPoint.GetDataTrls();
                    if (dataTrls.Length > 0)
                    {
                        argString += string.Format("1,{0}", dataTrls[0].Name);
                    }
                }
            }
            SpotlightLauncherActionHandler.LaunchSpotlight(argString);
        }
    }
}
