/*
 * Reads a Windows service's start mode, state and logon account over WMI and maps them onto
 * startup-type, service-state and account-type enums. When DoeUtils.ElevationIsNeed reports true,
 * ReadData hands ElevationReadData to Elevation.Elevate as a callback. That callback writes the
 * three values as lines of a temporary file, which ReadData then reads back and deletes. Otherwise
 * ReadData queries WMI directly, building a ManagementScope and returning it through the ref
 * parameter when the caller passed none. Both paths connect through GetMS and read through
 * ReadDataFromWmi. A MessagePumpException from Elevate shows an error dialog and sets
 * elevationCancel.
 */
using System;
using System.Text;
using Torritix.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using System.Management;
using System.IO;
using System.Security.Principal;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;
using Quest.Elevation;
using Torritix.NamedPipeRPC;
using Quest.Toad.Gui.Confirmations;
using System.Drawing;

namespace Quest.Toad.SqlServer.Doe.AgentProperties
{
    public static class ReadDataWithElevation
    {
        public static void ReadData(string machineName, string serviceName, ref ManagementScope MS, string infoFile, out EnumStartupType startupType, out EnumServiceState currentServiceState, out EnumAccountType accountType, out string login, out bool elevationCancel)
        {
            // These are the results returned when nothing is read, but accountType is always
            // reassigned below, so an empty account name ends as SpecifiedManually rather than
            // System.
            elevationCancel = false;
            startupType = EnumStartupType.Automatic;
            currentServiceState = EnumServiceState.Unknown;
            accountType = EnumAccountType.System;
            login = String.Empty;

            string startMode = String.Empty;
            string serviceState = String.Empty;
            string startNameAccount = String.Empty;

            if (DoeUtils.ElevationIsNeed())
            {
                // GetTempFileName creates an empty file whose name is passed to the callback as
                // resultFile, so the result comes back through this file.
                string tempFileName = System.IO.Path.GetTempFileName();

                try
                {
                    Elevation.Elevation.Elevate(new ElevationReadDataHandler(ElevationReadData), machineName, serviceName, tempFileName, infoFile);

                    string[] data = System.IO.File.ReadAllLines(tempFileName);

                    // Exactly three lines are required; any other count leaves all three strings
                    // empty, so the fallbacks below apply.
                    if (data != null && data.Length == 3)
                    {
                        startMode = data[0];
                        serviceState = data[1];
                        startNameAccount = data[2];
                    }
                }
                catch (MessagePumpException m)
                {
                    // Only MessagePumpException is caught here; any other exception still runs the
                    // finally block and then propagates to the caller.
                    elevationCancel = true;

                    ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Error,
                        Global.GetString(typeof(ReadDataWithElevation), "Quest Elevation"),
                        m.Message, null);
                }
                finally
                {
                    // The temporary file is removed whether the read succeeded or threw;
                    // DeleteFile ignores failures.
                    DeleteFile(tempFileName);
                }
            }
            else
            {
                // The scope is kept by the caller through ref and reused, so credentials are read
                // from infoFile and a connection is made only on the first call.
                if (MS == null)
                {
                    string login1 = string.Empty;
                    string pwd = string.Empty;
                    
                    WmiHelper.ReadCredential(infoFile, ref login1, ref pwd);

                    MS = GetMS(machineName, serviceName, login1, pwd, infoFile);
                }

                // GetMS returns null when every attempt fails or the user cancels; the strings
                // then stay empty.
                if (MS != null)
                {
                    ReadDataFromWmi(MS, machineName, serviceName, out startMode, out serviceState, out startNameAccount);
                }
            }

            // Matching ignores case, and any other mode, including an empty string, leaves
            // startupType as Automatic.
            if (string.Compare(startMode, "Auto", true) == 0)
            {
                startupType = EnumStartupType.Automatic;
            }
            else if (string.Compare(startMode, "Manual", true) == 0)
            {
                startupType = EnumStartupType.Manual;
            }
            else if (string.Compare(startMode, "Disabled", true) == 0)
            {
                startupType = EnumStartupType.Disabled;
            }

            currentServiceState = EnumServiceState.Unknown;
            // The first enum value whose script-string attribute equals serviceState, ignoring
            // case, is chosen; with no match the state stays Unknown.
            foreach (EnumServiceState val in Enum.GetValues(typeof(EnumServiceState)))
            {
                String att = AttributeUtils.GetScriptString(val);
                if (String.Compare(att, serviceState, true) == 0)
                {
                    currentServiceState = val;
                    break;
                }
            }

            if (string.Compare(startNameAccount, "LocalSystem", true) == 0)
            {
                accountType = EnumAccountType.System;
            }
            else
            {
                accountType = EnumAccountType.SpecifiedManually;
            }
            // login receives the raw account name even when it is LocalSystem.
            login = startNameAccount;
        }

        /// <summary>
        /// Signature matching ElevationReadData so it can be passed to Elevation.Elevate.
        /// </summary>
        private delegate System.Windows.Forms.DialogResult ElevationReadDataHandler(string machineName, string serviceName, string resultFile, string infoFile);

        /// <summary>
        /// Runs as the elevated callback. It returns OK once the result file exists after writing,
        /// and None when no scope could be obtained, in which case nothing is written.
        /// </summary>
        private static System.Windows.Forms.DialogResult ElevationReadData(string machineName, string serviceName, string resultFile, string infoFile)
        {
            System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;

            string login = string.Empty;
            string pwd = string.Empty;

            // No scope crosses into this callback, so credentials are read again from infoFile and
            // a fresh connection is made.
            WmiHelper.ReadCredential(infoFile, ref login, ref pwd);

            ManagementScope MS = GetMS(machineName, serviceName, login, pwd, infoFile);

            if (MS != null)
            {
                string startMode;
                string serviceState;
                string startNameAccount;

                ReadDataFromWmi(MS, machineName, serviceName, out startMode, out serviceState, out startNameAccount);

                // The line order must match the indexes ReadData reads: 0 start mode, 1 state, 2
                // account. Empty values are still written even when ReadDataFromWmi returned
                // false.
                File.WriteAllLines(resultFile, new string[] 
                { 
                    startMode,
                    serviceState,
                    startNameAccount
                });

                if (File.Exists(resultFile))
                {
                    result = System.Windows.Forms.DialogResult.OK;
                }
            }
            return result;
        }

        /// <summary>
        /// Best-effort delete; any exception from File.Delete is swallowed.
        /// </summary>
        private static void DeleteFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch { }
            }
        }

        private static ManagementScope GetMS(string machineName, string serviceName, string login, string pwd, string infoFile)
        {
            ManagementScope msLocal = null;
                
            // Up to four attempts, each given its index i; the loop stops early on success or
            // cancel and returns null after four failures.
            for (int i = 0; i < 4; i++)
            {
                bool cancel = false;
                bool isClosed = false;

                msLocal = WmiHelper.GetOms(machineName, login, pwd, out cancel, out isClosed, i, infoFile);

                if (cancel || msLocal != null)
                {
                    break;
                }
            }

            return msLocal;
        }

        /// <summary>
        /// Returns true only when all three values are non-empty; a missing service object gives
        /// false with three empty strings.
        /// </summary>
        private static bool ReadDataFromWmi(ManagementScope ms, string machineName, string serviceName, out string startMode, out string serviceState, out string startNameAccount)
        {
            startMode = String.Empty;
            serviceState = String.Empty;
            startNameAccount = String.Empty;

            ManagementObject msObject = WmiHelper.GetManagementObject(ms, serviceName);

            if (msObject == null)
            {
                return false;
            }

            startMode = WmiHelper.GetServiceProperty(msObject, "StartMode").ToString();
            serviceState = WmiHelper.GetServiceProperty(msObject, "State").ToString();
            startNameAccount = WmiHelper.GetServiceProperty(msObject, "StartName").ToString();

            if (!string.IsNullOrEmpty(startMode) && !string.IsNullOrEmpty(serviceState) && !string.IsNullOrEmpty(startNameAccount))
            {
                return true;
            }
            return false;
        }
    }
}
