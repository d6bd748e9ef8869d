/*
 * Runs the SQL Server debugging readiness checks on a server, on this client and on a remote
 * server reached through SqlClient, and installs or registers the debugging libraries. Each check
 * is collected as an InfoItem. Library installers copy files from a DebugLibraries folder beside
 * the executing assembly, then register them with regsvr32 or /regserver and wait at most five
 * seconds. The static m_AdditionalString is a prefix that AddClientServerInfo puts before each
 * item's Steps. CheckSQLServer resets that prefix at its start. The remote check opens a
 * connection, reads @@version and permission bits, and parses the version. The version picks the
 * branch, which runs the registry and file-version checks and returns a CheckClientRemoteResult.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Debugger.Checker.PL
{
    #region FunctionResult

    /// <summary>
    /// Result of function execution
    /// </summary>
    internal sealed class FunctionResult
    {
        /// <summary>
        /// Stays false unless a constructor sets it.
        /// </summary>
        private bool m_Success;
        /// <summary>
        /// Kept as the empty string when the one-argument constructor is used; the three-argument
        /// constructor overwrites it with whatever is passed, null included.
        /// </summary>
        private string m_ErrorInfo = string.Empty;
        /// <summary>
        /// -1 marks that no error number was supplied; only the three-argument constructor replaces
        /// it.
        /// </summary>
        private int m_ErrorNumber = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Success">if <b>true</b> - function executed success</param>
        /// <param name="ErrorInfo">Error infomation, if it happened</param>
        public FunctionResult(bool Success, string ErrorInfo, int ErrorNumber)
        {
            this.m_Success = Success;
            this.m_ErrorInfo = ErrorInfo;
            this.m_ErrorNumber = ErrorNumber;
        }

        /// <summary>
        /// Leaves ErrorInfo empty and ErrorNumber at -1 from the field initializers.
        /// </summary>
        public FunctionResult(bool Success)
        {
            this.m_Success = Success;
        }

        /// <summary>
        /// If <b>true</b> function executed success
        /// </summary>
        public bool Success
        {
            get { return m_Success; }
        }

        /// <summary>
        /// Error infomation, if it happened
        /// </summary>
        public string ErrorInfo
        {
            get { return m_ErrorInfo; }
        }

        public int ErrorNumber
        {
            get { return m_ErrorNumber; }
        }

    }
    #endregion


    /// <summary>
    /// Base class for checking SQL and client computers
    /// </summary>
    internal abstract class CheckPL
    {
        // Dll Import used to convert shortpath to longpath.
        //Converts paths that may contain local MS-DOS-style compact path components, such as FILENA~1.TXT.
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetLongPathName")]
        static extern int m_GetLongPathName(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            string Path, //name of the "short path"
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            StringBuilder LongPath, //name of the string we're creating from the short
            int BufferSize
            );


        #region Variables

        /// <summary>
        /// Do not use this. Use AddClientServerInfo function instead
        /// </summary>
        static private string m_AdditionalString = string.Empty;
        #endregion

        /// <summary>
        /// Checks SQL Server configuration
        /// </summary>
        static public System.Collections.ArrayList CheckSQLServer()
        {
            // The prefix is cleared before any item is built, so every AddClientServerInfo call in
            // this run prepends the same value.
            m_AdditionalString = string.Empty;
            System.Collections.ArrayList Res = new System.Collections.ArrayList();

            try
            {
                Res.Clear();
                // Items are added in a fixed order: server checks, then SQLDBG, then sqldbreg2,
                // and the single DCOM item last. Each passes through AddClientServerInfo to gain
                // the shared prefix.
                foreach (InfoItem Item in RegistryHelper.CheckServer())
                {
                    Res.Add(AddClientServerInfo(Item));
                }
                foreach (InfoItem Item in RegistryHelper.CheckSQLDBG())
                {
                    Res.Add(AddClientServerInfo(Item));
                }
                foreach (InfoItem Item in RegistryHelper.CheckSQLDbreg2(null))
                {
                    Res.Add(AddClientServerInfo(Item));
                }
                Res.Add(AddClientServerInfo(RegistryHelper.CheckDCOM()));
            }
            catch (Exception ex)
            {
                // An exception from any check stops the remaining ones. Items already gathered
                // stay in the list, and one Error item carrying the exception message is appended.
                // Its Steps hold the prefix through CreateInfo.
                Res.Add(CreateInfo(ex.Message, InfoItemResult.Error));
            }

            return Res;
        }

        /// <summary>
        /// Checks client computers configuration
        /// </summary>
        static public List<InfoItem> CheckClient(EnumServerVersion enumServerVersion)
        {
            // Only SQLServer2005 takes the 2005 path. SQLServer2008, SQLServer2K and None all fall
            // through to CheckClient2K.
            if (enumServerVersion == EnumServerVersion.SQLServer2005)
                return CheckClient2005();
            else
                return CheckClient2K();
        }

        /// <summary>
        /// Adds the DCOM item first, then the SSDebugPs dll items, and tags them all as client
        /// results.
        /// </summary>
        public static List<InfoItem> CheckClient2005()
        {
            List<InfoItem> Res = new List<InfoItem>();
            Res.Add(AddClientServerInfo(RegistryHelper.CheckDCOM()));
            foreach (InfoItem Item in RegistryHelper.CheckSSDebugPsDll(null))
            {
                Res.Add(AddClientServerInfo(Item));
            }
            // Tagging runs after the list is complete, so every item, including the DCOM one, gets
            // ComputerType.Client.
            foreach (InfoItem Item in Res)
            {
                Item.Computer = ComputerType.Client;
            }

            return Res;
        }

        /// <summary>
        /// Runs the checks in this order: SQLDBG, SDIClnt, sqldbreg2, DCOM, and finally the
        /// operating system check.
        /// </summary>
        public static List<InfoItem> CheckClient2K()
        {
            List<InfoItem> Res = new List<InfoItem>();
            foreach (InfoItem Item in RegistryHelper.CheckSQLDBG())
            {
                Res.Add(AddClientServerInfo(Item));
            }
            foreach (InfoItem Item in RegistryHelper.CheckSDIClnt())
            {
                Res.Add(AddClientServerInfo(Item));
            }
            foreach (InfoItem Item in RegistryHelper.CheckSQLDbreg2(null))
            {
            Res.Add(AddClientServerInfo(Item));
            }
            Res.Add(AddClientServerInfo(RegistryHelper.CheckDCOM()));
            // CheckOS already applies the prefix itself, through AddClientServerInfo or
            // CreateInfo, so it is not wrapped again.
            Res.Add(CheckOS());

            foreach (InfoItem Item in Res)
            {
                Item.Computer = ComputerType.Client;
            }

            return Res;
        }

        /// <summary>
        /// Check remote computer
        /// </summary>
        static public CheckClientRemoteResult CheckClientRemote(bool Trusted, string Server, string Login, string Password)
        {
            // Assigned only when the registry reports a nonempty install path.
            string NetworkDebudggingLibraryPath;
            List<InfoItem> res = new List<InfoItem>();

            // Declared outside the try so the catch block can still inspect and close the
            // connection.
            System.Data.IDbConnection conn = null;
            bool sqldbregExists = false;
            bool connectionSucceed = false;
            string errorMessage = string.Empty;
            // Stays None if anything fails before the version string is parsed, and is returned
            // that way in the result.
            EnumServerVersion ServerVersion = EnumServerVersion.None;
            try
            {
                string cs = GetConnectionString(Trusted, Server, Login, Password);
                conn = new System.Data.SqlClient.SqlConnection(cs);
                conn.Open();
                System.Data.IDbCommand cmd = conn.CreateCommand();

                // Added right after Open succeeds. If Open throws, the catch block adds a
                // "Connection failed" item instead.
                res.Add(new InfoItem(Global.GetString(typeof(CheckPL),"Connection to the server successful"), InfoItemResult.Success));

                cmd.CommandText = "select @@version";
                // @@version returns text, so the cast to string holds for a normal result.
                object obj = cmd.ExecuteScalar();
                string srvVersion = (string) obj;
                res.Add(new InfoItem(srvVersion, InfoItemResult.Success));

                // Tests bit 32 of PERMISSIONS for xp_regread. This result is cast straight to int
                // with no DBNull test, so a NULL result throws and ends the check in the catch
                // block.
                cmd.CommandText = "declare @sp_id as int select @sp_id = id from sysobjects where name = 'xp_regread' select (PERMISSIONS (@sp_id) & 32)";
                bool permissionsSatisfied = (int)cmd.ExecuteScalar() != 0;

                cmd.CommandText = "declare @sp_id as int select @sp_id = id from sysobjects where name = 'xp_regenumkeys' select (PERMISSIONS (@sp_id) & 32)";
                obj = cmd.ExecuteScalar();
                // A NULL result for xp_regenumkeys is ignored, leaving permissionsSatisfied
                // decided by xp_regread alone.
                if (!(obj is DBNull))
                {
                    int xp_regenumkeys = (int)obj;
                    permissionsSatisfied &= (xp_regenumkeys != 0);
                }

                // Set only after both permission queries succeed. A failure in @@version or in
                // these queries leaves it false even though the connection was opened.
                connectionSucceed = true;
                // Example: "Microsoft SQL Server 2005 - 9.00.1399.06 (Intel X86)" yields
                // "9.00.1399.06" and so SQLServer2005.
                ServerVersion = GetServerVersion(srvVersion);

                // The 2005 and 2008 branch does no file-version checks. When permissions are
                // lacking it adds nothing beyond the connection and version items.
                if (ServerVersion == EnumServerVersion.SQLServer2005 || ServerVersion == EnumServerVersion.SQLServer2008)
                {
                    if (permissionsSatisfied)
                    {
                        string ServerName = GetServerName(Server);

                        string path;
                        // CheckServer returns the install path through its out parameter; the
                        // empty string means no path was found.
                        res.AddRange(RegistryHelper.CheckServer(conn, ServerVersion, out path));
                        res.Add(RegistryHelper.CheckDCOM(conn));
                        if (path != string.Empty)
                        {
                            // Appending a backslash makes the path a directory, which is mapped to
                            // a network path on ServerName. Directory.Exists is checked from this
                            // machine, so an unreachable share also reads as false.
                            NetworkDebudggingLibraryPath = IPDNSHelper.GetNetworkPath(ServerName, path + "\\");
                            sqldbregExists = System.IO.Directory.Exists(NetworkDebudggingLibraryPath);
                        }
                        res.AddRange(RegistryHelper.CheckSSDebugPsDll(conn));
                    }
                }
                else
                {
                    if (permissionsSatisfied)
                    {
                        string ServerName = GetServerName(Server);

                        // Bound to the computer name, not the instance name, for the file-version
                        // checks below.
                        FileVersionCheck fvCheck = new FileVersionCheck(ServerName);
                        string path;
                        res.AddRange(RegistryHelper.CheckServer(conn, ServerVersion, out path));
                        res.Add(RegistryHelper.CheckDCOM(conn));
                        if (path != string.Empty)
                        {
                            NetworkDebudggingLibraryPath = IPDNSHelper.GetNetworkPath(ServerName, path + "\\");
                            sqldbregExists = System.IO.Directory.Exists(NetworkDebudggingLibraryPath);
                        }

                        // LastLibraryPath is static RegistryHelper state, read here after
                        // CheckServer and CheckDCOM. The second read below comes after
                        // CheckSQLDBG, so call order decides which value each file check sees.
                        if (RegistryHelper.LastLibraryPath != string.Empty)
                        {
                            string fname = IPDNSHelper.GetNetworkPath(ServerName, RegistryHelper.LastLibraryPath);
                            // If the file cannot be seen over the network path, a Warning item is
                            // added instead of a version check. It is tagged with the step, the
                            // library path and an error type so later handling can act on it.
                            if (!System.IO.File.Exists(fname))
                            {
                                InfoItem item = new InfoItem(Global.GetString(typeof(CheckPL), "Cannot check {0} file version: {1}", "mssdi98.dll", RegistryHelper.LastLibraryPath), InfoItemResult.Warning, Global.GetString(typeof(CheckPL), "Unable to connect to the server with the supplied login and password."));
                                item.StepInfo = StepTypeInfo.MSSDI98VersionCheck;
                                item.LibraryPath = RegistryHelper.LastLibraryPath;
                                item.ErrorType = ErrorTypes.mssdi98CannotCheckVersion;
                                res.Add(item);
                            }
                            else
                            {
                                res.Add(fvCheck.CheckMSSDI98dll(RegistryHelper.LastLibraryPath));
                            }
                        }

                        res.AddRange(RegistryHelper.CheckSQLDBG(conn));

                        if (RegistryHelper.LastLibraryPath != string.Empty)
                        {
                            // The sqldbg check is gated on sqldbregExists, the directory found
                            // from the CheckServer path. The mssdi98 check above tests the file
                            // itself instead.
                            if (sqldbregExists)
                                res.Add(fvCheck.CheckSQLDBGdll(RegistryHelper.LastLibraryPath));
                            else
                            {
                                string name = "sqldbg.dll";
                                InfoItem item = new InfoItem(Global.GetString(typeof(CheckPL), "Cannot check {0} file version: {1}", name, RegistryHelper.LastLibraryPath), InfoItemResult.Warning, Global.GetString(typeof(CheckPL), "Unable to connect to the server with the supplied login and password."));
                                // Unlike the mssdi98 warning, this item sets no ErrorType.
                                item.StepInfo = StepTypeInfo.SQLDBGVersionCheck;
                                item.LibraryPath = RegistryHelper.LastLibraryPath;
                                res.Add(item);
                            }
                        }
                    }
                    else
                    {
                        // Only this branch reports missing registry-read permission as an Error
                        // item.
                        res.Add(new InfoItem(Global.GetString(typeof(CheckPL), "Specified system administrator password does not have permission to read registry."), InfoItemResult.Error, Global.GetString(typeof(CheckPL), "Please specify another login/password or grant xp_regread and xp_regenumkeys execute permission to the selected user")));
                    }
                }

                conn.Close();
            }
            catch (Exception ex)
            {
                // conn is null only when building the connection string or the SqlConnection
                // itself threw.
                if (conn != null)
                {
                    try
                    {
                        // "Connection failed" is added only when Open did not succeed. Errors
                        // after a successful Open reach the caller only through errorMessage.
                        if (conn.State != System.Data.ConnectionState.Open)
                        {
                            res.Add(new InfoItem(Global.GetString(typeof(CheckPL), "Connection failed"), InfoItemResult.Error, ex.Message));
                        }

                        // Any error while closing is swallowed so the result can still be
                        // returned.
                        conn.Close();
                    }
                    catch
                    {
                    }
                }


                // Recorded for every exception, whatever stage raised it.
                errorMessage = ex.Message;
            }
            // Always returns a result; exceptions inside the try never escape this method.
            return new CheckClientRemoteResult(res, sqldbregExists, connectionSucceed, errorMessage, ServerVersion);
        }

        /// <summary>
        /// Выполняет проверку, есть ли у заданного пользователя достаточно прав на системную процедуру xp_regread
        /// </summary>
        static public bool TestingWhetherClientHasAdminPermission(string Server, bool Trusted, string Login, string Password)
        {
            // Same permission probe as CheckClientRemote, plus a third test on xp_getfiledetails.
            System.Data.IDbConnection conn = null;
            bool permissionsSatisfied = false;
            bool connectionSucceed = false;
            try
            {
                string cs = GetConnectionString(Trusted, Server, Login, Password);
                conn = new System.Data.SqlClient.SqlConnection(cs);
                conn.Open();
                // Set right after Open so the catch block can tell a connection failure from a
                // query failure.
                connectionSucceed = true;
                System.Data.IDbCommand cmd = conn.CreateCommand();

                cmd.CommandText = "declare @sp_id as int select @sp_id = id from sysobjects where name = 'xp_regread' select (PERMISSIONS (@sp_id) & 32)";
                // No DBNull test here, so a NULL result throws and ends in the catch block.
                permissionsSatisfied = (int)cmd.ExecuteScalar() != 0;

                cmd.CommandText = "declare @sp_id as int select @sp_id = id from sysobjects where name = 'xp_regenumkeys' select (PERMISSIONS (@sp_id) & 32)";
                object obj = cmd.ExecuteScalar();
                if (!(obj is DBNull))
                {
                    int xp_regenumkeys = (int)obj;
                    permissionsSatisfied &= (xp_regenumkeys != 0);
                }

                cmd.CommandText = "declare @sp_id as int select @sp_id = id from sysobjects where name = 'xp_getfiledetails' select (PERMISSIONS (@sp_id) & 32)";
                obj = cmd.ExecuteScalar();
                // NULL results for xp_regenumkeys and xp_getfiledetails leave the running value
                // unchanged.
                if (!(obj is DBNull))
                {
                    int xp_getfiledetails = (int)obj;
                    permissionsSatisfied &= (xp_getfiledetails != 0);
                }

                conn.Close();
            }
            catch
            {
                // If the connection opened, a later error is swallowed and the flag is returned as
                // far as it got. If Open failed, the exception is rethrown. If conn was never
                // created, the exception is swallowed and false is returned.
                if (conn != null)
                {
                    if (connectionSucceed)
                    {
                        try
                        {
                            conn.Close();
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            return permissionsSatisfied;
        }

        /// <summary>
        /// Performs installation of Binn\MSSDI98.DLL file on remote server
        /// </summary>
        static public InfoItem RemoteInstallMSSDI(string RemotePath)
        {
            // Appended with no separator, so RemotePath must end in a backslash. For example,
            // \\srv\share\Sql\ becomes \\srv\share\Sql\binn\mssdi98.dll.
            RemotePath += "binn\\mssdi98.dll";
            string sourcePath = GetLibrariesDirectory() + "mssdi98.dll";
            if (!System.IO.File.Exists(sourcePath))
            {
                return new InfoItem(Global.GetString(typeof(CheckPL), "File '{0}' does not exist", sourcePath), InfoItemResult.Error);
            }
            try
            {
                // Overwrites any existing file at the target. Copy errors become an Error item
                // carrying the exception message.
                System.IO.File.Copy(sourcePath, RemotePath, true);
                return new InfoItem(Global.GetString(typeof(CheckPL), "mssdi98.dll was successfully installed."), InfoItemResult.Success);
            }
            catch (Exception ex)
            {
                return new InfoItem(Global.GetString(typeof(CheckPL), "mssdi98.dll installation failed."), InfoItemResult.Error, ex.Message);
            }
        }

        static private string GetLibrariesDirectory()
        {
            // Keeps everything up to and including the last backslash of the assembly path. For
            // example, C:\App\tool.dll gives C:\App\DebugLibraries\.
            string currdir = System.Reflection.Assembly.GetExecutingAssembly().Location;
            return currdir.Substring(0, currdir.LastIndexOf('\\') + 1) + @"DebugLibraries\";
        }

        static private string GetMicrosoftSQLDebuggingDirectory()
        {
            // Builds Common Program Files\Microsoft Shared\SQL Debugging\ and creates each level
            // if it is missing. The result ends in a backslash, and CreateDirectory errors
            // propagate to the caller.
            string CommonProgramFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
            CommonProgramFilesPath += @"\Microsoft Shared\";
            if (!System.IO.Directory.Exists(CommonProgramFilesPath))
            {
                System.IO.Directory.CreateDirectory(CommonProgramFilesPath);
            }
            CommonProgramFilesPath += @"SQL Debugging\";
            if (!System.IO.Directory.Exists(CommonProgramFilesPath))
            {
                System.IO.Directory.CreateDirectory(CommonProgramFilesPath);
            }
            return CommonProgramFilesPath;
        }

        // Client: Register sdiclnt.dll
        static public InfoItem ClientRegisterSDICLNT()
        {
            //(1) Copy DLL to the proper location on the client machine      
            string Destination = GetMicrosoftSQLDebuggingDirectory() + "sdiclnt.dll";
            // Destination is computed first, so the SQL Debugging directory is created even when
            // the source file turns out to be missing.
            string Source = GetLibrariesDirectory() + "sdiclnt.dll";
            if (!System.IO.File.Exists(Source))
            {
                return new InfoItem(Global.GetString(typeof(CheckPL), "File '{0}' does not exist", Source), InfoItemResult.Error);
            }
            try
            {
                // A copy failure returns an Error item before registration is attempted.
                System.IO.File.Copy(Source, Destination, true);
            }
            catch (Exception ex)
            {
                return new InfoItem(Global.GetString(typeof(CheckPL), "sdiclnt.dll COM library registration failed."), InfoItemResult.Error, ex.Message);
            }
            //(2) Run the following. 
            System.Diagnostics.Process prc = new System.Diagnostics.Process();
            // /s suppresses regsvr32 dialogs. The path is quoted because Common Program Files
            // normally contains spaces.
            prc.StartInfo = new System.Diagnostics.ProcessStartInfo("regsvr32.exe", "/s \"" + Destination + "\"");
            prc.Start();

            // Waits up to 5000 ms. If the process has not exited by then, an Error item is
            // returned without reading the exit code.
            bool exited = prc.WaitForExit(5000);
            if (exited)
            {
                // Exit code 0 means success; any other code is placed in the item's details.
                if (prc.ExitCode == 0)
                {
                    return new InfoItem(Global.GetString(typeof(CheckPL), "sdiclnt.dll COM library was successfully registered."), InfoItemResult.Success);
                }
                else
                {
                    return new InfoItem(Global.GetString(typeof(CheckPL), "sdiclnt.dll COM library registration failed."), InfoItemResult.Error, Global.GetString(typeof(CheckPL), "Exit code: {0}", prc.ExitCode));
                }
            }
            else
            {
                return new InfoItem(Global.GetString(typeof(CheckPL), "sdiclnt.dll COM library registration failed."), InfoItemResult.Error, Global.GetString(typeof(CheckPL), "regsvr32 process finshed incorrectly."));
            }
        }

        // Client: Register sqldbg.dll
        static public InfoItem ClientRegisterSQLDBG()
        {
            //(1) Copy DLL to the proper location on the client machine      
            string Destination = GetMicrosoftSQLDebuggingDirectory() + "sqldbg.dll";
            // Follows the same copy, register, wait and exit-code sequence as
            // ClientRegisterSDICLNT, for sqldbg.dll.
            string Source = GetLibrariesDirectory() + "sqldbg.dll";
            if (!System.IO.File.Exists(Source))
            {
                return new InfoItem(Global.GetString(typeof(CheckPL), "File '{0}' does not exist", Source), InfoItemResult.Error);
            }
            try
            {
                System.IO.File.Copy(Source, Destination, true);
            }
            catch (Exception ex)
            {
                return new InfoItem(Global.GetString(typeof(CheckPL), "sqldbg.dll COM library registration failed."), InfoItemResult.Error, ex.Message);
            }
            //(2) Run the following. 
            System.Diagnostics.Process prc = new System.Diagnostics.Process();
            prc.StartInfo = new System.Diagnostics.ProcessStartInfo("regsvr32.exe", "/s \"" + Destination + "\"");
            prc.Start();

            bool exited = prc.WaitForExit(5000);
            if (exited)
            {
                if (prc.ExitCode == 0)
                {
                    return new InfoItem(Global.GetString(typeof(CheckPL), "sqldbg.dll COM library was successfully registered."), InfoItemResult.Success);
                }
                else
                {
                    return new InfoItem(Global.GetString(typeof(CheckPL), "sqldbg.dll COM library registration failed."), InfoItemResult.Error, Global.GetString(typeof(CheckPL), "Exit code: {0}", prc.ExitCode));
                }
            }
            else
            {
                return new InfoItem(Global.GetString(typeof(CheckPL), "sqldbg.dll COM library registration failed."), InfoItemResult.Error, Global.GetString(typeof(CheckPL), "regsvr32 process finshed incorrectly."));
            }
        }
        // Client: Register sqldbreg2.exe
        static public InfoItem ClientRegisterSQLDBREG2EXE()
        {
            //(1) Copy DLL to the proper location on the client machine      
            string Destination = GetMicrosoftSQLDebuggingDirectory() + "sqldbreg2.exe";
            // Copies the executable into the same SQL Debugging directory as the COM libraries.
            string Source = GetLibrariesDirectory() + "sqldbreg2.exe";
            if (!System.IO.File.Exists(Source))
            {
                return new InfoItem(Global.GetString(typeof(CheckPL), "File '{0}' does not exist", Source), InfoItemResult.Error);
            }
            try
            {
                System.IO.File.Copy(Source, Destination, true);
            }
            catch (Exception ex)
            {
                return new InfoItem(Global.GetString(typeof(CheckPL), "sqldbreg2.exe installation failed."), InfoItemResult.Error, ex.Message);
            }
            //(2) Run the following. 
            System.Diagnostics.Process prc = new System.Diagnostics.Process();
            // The copied executable registers itself with /regserver instead of going through
            // regsvr32.
            prc.StartInfo = new System.Diagnostics.ProcessStartInfo(Destination, "/regserver");
            prc.Start();

            bool exited = prc.WaitForExit(5000);
            if (exited)
            {
                if (prc.ExitCode == 0)
                {
                    return new InfoItem(Global.GetString(typeof(CheckPL), "sqldbreg2.exe was successfully installed."), InfoItemResult.Success);
                }
                else
                {
                    return new InfoItem(Global.GetString(typeof(CheckPL), "sqldbreg2.exe installation failed."), InfoItemResult.Error, Global.GetString(typeof(CheckPL), "Exit code: {0}", prc.ExitCode));
                }
            }
            else
            {
                // Same five-second timeout rule as the regsvr32 installs.
                return new InfoItem(Global.GetString(typeof(CheckPL), "sqldbreg2.exe installation failed."), InfoItemResult.Error, Global.GetString(typeof(CheckPL), "sqldbreg2.exe process finshed incorrectly."));
            }
        }

        #region Check client helpers

        static private InfoItem CreateInfo(string Text, InfoItemResult Result)
        {
            // Uses the prefix as the whole Steps text, whereas AddClientServerInfo prepends it to
            // existing Steps.
            return new InfoItem(Text, Result, m_AdditionalString);
        }


        /// <summary>
        /// Returns build SqlConnectionString
        /// </summary>
        static public string GetConnectionString(bool Trusted, string Server, string Login, string Password)
        {
            System.Data.SqlClient.SqlConnectionStringBuilder res = new System.Data.SqlClient.SqlConnectionStringBuilder();
            // A null server becomes an empty DataSource instead of throwing.
            res.DataSource = Server ?? string.Empty;
            // Always connects to master, where the permission queries and sysobjects lookups run.
            res.InitialCatalog = "master";
            // With Trusted set, Login and Password are ignored and Windows authentication is used.
            if (Trusted)
            {
                res.IntegratedSecurity = true;
            }
            else
            {
                res.UserID = Login ?? string.Empty;
                res.Password = Password ?? string.Empty;
                res.IntegratedSecurity = false;
            }
            return res.ConnectionString;
        }

        /// <summary>
        /// Function checks OS version
        /// </summary>
        static private InfoItem CheckOS()
        {
            // Matches Windows NT version 5.1, which the warning text below identifies as Windows
            // XP.
            if ((Environment.OSVersion.Platform == PlatformID.Win32NT) && (Environment.OSVersion.Version.Major == 5) && (Environment.OSVersion.Version.Minor == 1))
            {
                // Only service pack level exactly 2 produces the warning; other levels report
                // success.
                if (GetSPLevel() == 2)
                {
                    InfoItem item = AddClientServerInfo(Global.GetString(typeof(CheckPL), "OS version:") + " " + Global.GetString(typeof(CheckPL), "Microsoft Windows XP with SP2"), InfoItemResult.Warning, Global.GetString(typeof(CheckPL), "In some cases Windows XP with SP2 does not allow to remote SQL debugging."));
                    // Tags the warning with an error type so later handling can recognize this OS
                    // case.
                    item.ErrorType = ErrorTypes.windowsXPInstalled;
                    return item;
                }
                else
                    return CreateInfo(Global.GetString(typeof(CheckPL), "OS version:") + Environment.OSVersion.ToString(), InfoItemResult.Success);
            }

            return CreateInfo(Global.GetString(typeof(CheckPL), "OS version:") + Environment.OSVersion.ToString(), InfoItemResult.Success);
        }

        /// <summary>
        /// Gets operation system Service pack version
        /// </summary>
        public static int GetSPLevel()
        {
            // Queries WMI on the local machine's root\cimv2 namespace for the primary operating
            // system.
            ObjectQuery query = new ObjectQuery("select * from Win32_operatingsystem WHERE Primary=True");
            ConnectionOptions conn = new ConnectionOptions();
            conn.Impersonation = ImpersonationLevel.Impersonate;
            conn.EnablePrivileges = true;
            ManagementScope scope = new ManagementScope("\\\\.\\root\\cimv2", conn);
            // Connect runs outside the try, so WMI connection failures propagate to CheckOS and on
            // to CheckClient2K.
            scope.Connect();
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
            StringBuilder build = new StringBuilder();
            try
            {
                // Returns on the first object found. A missing value leaves the builder empty, and
                // Convert.ToInt32("") throws; that exception, or finding no objects at all, yields
                // 0.
                foreach (ManagementObject oReturn in searcher.Get())
                {
                    build.Append(oReturn["ServicePackMajorVersion"]);
                    return System.Convert.ToInt32(build.ToString());
                }
            }
            catch
            {
            }
            return 0;
        }


        /// <summary>
        /// Adds aditional server info to InfoItem as Steps
        /// </summary>
        static private InfoItem AddClientServerInfo(string Text, InfoItemResult Result, string Steps)
        {
            // Builds the item, then applies the same prefixing as the single-argument overload.
            return AddClientServerInfo(new InfoItem(Text, Result, Steps));
        }

        /// <summary>
        /// Adds aditional server info to InfoItem as Steps
        /// </summary>
        static private InfoItem AddClientServerInfo(InfoItem i)
        {
            // The prefix goes before the existing Steps; when Steps is null the result is just the
            // prefix.
            i.Steps = m_AdditionalString + i.Steps;
            return i;
        }

        public static string GetLongPathName(string ShortPath)
        {
            // The 2048-character buffer size is passed to the API; its return value is ignored.
            StringBuilder longPath = new StringBuilder(2048);
            try
            {
                m_GetLongPathName(ShortPath, longPath, 2048);
            }
            catch
            {
                // If the native call throws, the input is returned unchanged.
                return ShortPath;
            }

            // An empty buffer means the API produced nothing, so the short path is returned as
            // given.
            if (longPath.ToString() == string.Empty)
            {
                return ShortPath;
            }
            return longPath.ToString();
        }

        /// <summary>
        /// Gets computer name by instance name
        /// </summary>
        /// <param name="InstanceName">Target SQL Server instance name</param>
        /// <returns>Computer name</returns>
        static public string GetServerName(string InstanceName)
        {
            // A null InstanceName throws at the IndexOf call below.
            string ServerName;
            // A backslash after the first character separates host from instance, e.g.
            // "HOST\\INST" gives "HOST"; a leading backslash is not split. ".", "(local)" and "(localhost)"
            // map to this machine's name so network paths can be built from it.
            if (InstanceName.IndexOf('\\') > 0)
            {
                ServerName = InstanceName.Substring(0, InstanceName.IndexOf('\\'));
            }
            else
            {
                ServerName = InstanceName;
            }
            // These comparisons are case-sensitive, so "(LOCAL)" is returned as is, not mapped to
            // the machine name.
            if ((ServerName == ".") || (ServerName == "(local)") || (ServerName == "(localhost)"))
            {
                return Environment.MachineName;
            }
            return ServerName;
        }

        /// <summary>
        /// Gets SQL Server version
        /// </summary>
        /// <param name="serverVersion">Target SQL Server version string</param>
        /// <returns>Server version</returns>
        static public EnumServerVersion GetServerVersion(string serverVersion)
        {
            // Captures the first dotted number after a dash. For example, "... 2008 - 10.0.1600.22
            // ..." captures "10.0.1600.22".
            Regex versionRegex = new Regex(@"-\s*(\d+(?:\.\d+)+)", RegexOptions.Multiline | RegexOptions.Compiled);
            Match versionExp = versionRegex.Match(serverVersion);
            if (versionExp.Success)
            {
                // The version is decided from its leading characters. "10..." gives SQLServer2008
                // and a leading '9' gives SQLServer2005; anything else, such as "8.00.194" or
                // "11.0.2100", falls to SQLServer2K.
                if(!string.IsNullOrEmpty(versionExp.Groups[1].Value) && versionExp.Groups[1].Value.Length > 1
                    && versionExp.Groups[1].Value[0] == '1' && versionExp.Groups[1].Value[1] == '0')
                    return EnumServerVersion.SQLServer2008;
                else if (versionExp.Groups[1].Value[0] == '9')
                    return EnumServerVersion.SQLServer2005;
                else
                    return EnumServerVersion.SQLServer2K;
            }
            // When no dash-number pattern is found, None is returned. CheckClientRemote then takes
            // its non-2005/2008 branch.
            return EnumServerVersion.None;
        }

        #endregion

    }
}
