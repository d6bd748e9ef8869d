using System;
using System.Diagnostics;

namespace Quest.Toad.SqlServer.Azure
{
    /// <summary>
    /// Opens the Azure management portal, where server firewall rules and databases are managed,
    /// in the user's default web browser.
    /// </summary>
    public static class SqlAzurePortal
    {
        /// <summary>
        /// The address of the management portal.
        /// </summary>
        public const string PortalAddress = "https://portal.azure.com/";

        /// <summary>
        /// Starts the default browser on the portal. The shell picks the browser registered for
        /// the address.
        /// </summary>
        public static void LaunchWebSite()
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(PortalAddress);
            startInfo.UseShellExecute = true;
            Process.Start(startInfo);
        }
    }
}
