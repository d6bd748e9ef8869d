/*
 * Wraps one SQL Server instance for the copy/move database wizard, reading server facts and
 * managing SQL Server Agent jobs. Connection settings live in m_cntParams. Most members open a new
 * SqlConnection through connectionOpen, run one or more commands and close it in a finally block
 * through connectionClose, so m_sqlConnection is normally null once such a call ends. Reads cover
 * the version, default file folders, databases and their files, logins, DTS packages and proxies.
 * Writes create, start, stop and delete jobs and steps, toggle xp_cmdshell and save a test DTS
 * package. m_version is filled only by IsTestOK, which IsSQL2000 calls lazily while the version is
 * still 0.
 */
namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Data.SqlTypes;
    using System.IO;
    using System.Text;
    using Quest.Toad.Gui.Confirmations;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.Util;

    internal sealed class Server
    {
        /// <summary>
        /// Connection settings behind ServerName, User, Password and NTAuth; every connection
        /// string is built from it, and each constructor assigns it, so it is never null.
        /// </summary>
        private ConnectParams m_cntParams;
        /// <summary>
        /// Holds a connection only while a call is in progress: connectionOpen replaces it with a
        /// newly opened connection, and connectionClose or a failed open sets it back to null.
        /// Members that call m_sqlConnection.CreateCommand directly rely on connectionOpen having
        /// just succeeded.
        /// </summary>
        private SqlConnection m_sqlConnection;
        /// <summary>
        /// Major version parsed by IsTestOK; 0 means it is not yet known or the last test failed.
        /// For example, "10.50.1600.1" is stored as 10.
        /// </summary>
        private int m_version;

        public Server()
        {
            this.m_cntParams = new ConnectParams();
        }

        /// <summary>
        /// Unlike the ServerName setter, this stores the name without trimming it.
        /// </summary>
        public Server(string serverName)
        {
            this.m_cntParams = new ConnectParams();
            this.m_cntParams.Server = serverName;
        }

        public Server(ConnectParams cntParams)
        {
            this.m_cntParams = new ConnectParams(cntParams);
        }

        public string ServerName
        {
            get
            {
                return this.m_cntParams.Server;
            }

            // Trims surrounding spaces; a null value throws here because Trim is called on it.
            set
            {
                this.m_cntParams.Server = value.Trim();
            }
        }

        public string User
        {
            get
            {
                return this.m_cntParams.Login;
            }

            // Trimmed like ServerName, so a null login throws here.
            set
            {
                this.m_cntParams.Login = value.Trim();
            }
        }

        public string Password
        {
            get
            {
                return this.m_cntParams.Password;
            }

            // Stored exactly as given, without the trimming that ServerName and User apply.
            set
            {
                this.m_cntParams.Password = value;
            }
        }

        /// <summary>
        /// When true, the DTS test connection in GetResultConnectionToSoursceServer uses a trusted
        /// connection and skips User and Password, and SaveToSQLServer gets the trusted-connection
        /// flag.
        /// </summary>
        public bool NTAuth
        {
            get
            {
                return this.m_cntParams.NTAuth;
            }

            set
            {
                this.m_cntParams.NTAuth = value;
            }
        }

        /// <summary>
        /// Clears m_version, opens a connection and runs xp_msver for ProductVersion. The text of
        /// Character_Value before its first dot becomes m_version, so "9.00.5000.00" gives 9. Any
        /// exception (open, query, or int.Parse on a non-numeric part) is swallowed, and the method
        /// then returns false. The connection is closed in every case.
        /// </summary>
        public bool IsTestOK()
        {
            bool ret = false;
            this.m_version = 0;
            try
            {
                if (this.connectionOpen())
                {
                    SqlCommand cmd = this.Connection.CreateCommand();
                    cmd.CommandText = "master..xp_msver 'ProductVersion'"; //// For get info servers (SQL2000 or SQLserver2005)
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    if (dt.Rows.Count > 0)
                    {
                        string[] noarmas_version = dt.Rows[0]["Character_Value"].ToString().Split(new char[] { '.' });
                        if (noarmas_version.Length > 0)
                        {
                            this.m_version = int.Parse(noarmas_version[0]);
                        }
                    }

                    // True as soon as the connection opened and the query ran, even when no row
                    // came back; m_version then stays 0, and the next IsSQL2000 read runs this
                    // test again.
                    ret = true;
                }
            }
            catch
            {
            }
            finally
            {
                this.connectionClose();
            }

            return ret;
        }

        /// <summary>
        /// Returns false without touching the server when Version is below 10, which includes
        /// Version 0 before IsTestOK has run. Otherwise it reads the run_value of the 'filestream
        /// access level' option from sp_configure and reports true only when that value equals 2.
        /// Errors give false.
        /// </summary>
        public bool IsFileStreamServer()
        {
            if (this.Version < 10)
            {
                return false;
            }

            bool ret = false;
            try
            {
                if (this.connectionOpen())
                {
                    SqlCommand cmd = this.Connection.CreateCommand();
                    cmd.CommandText = "exec master..sp_configure 'filestream access level'";
                    SqlDataReader rd = cmd.ExecuteReader();
                    while (rd.Read())
                    {
                        // The (int) cast needs an int column; any other type throws
                        // InvalidCastException, which the empty catch turns into a false result.
                        int val = (int)rd["run_value"];
                        if (val == 2)
                        {
                            ret = true;
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                this.connectionClose();
            }

            return ret;
        }

        /// <summary>
        /// Creates a connection from the current settings without opening it, and only when the
        /// field is null. Callers use it right after connectionOpen, so at that point it returns
        /// the connection that connectionOpen just opened. Read at any other time, it yields an
        /// unopened object that the next connectionOpen replaces.
        /// </summary>
        public SqlConnection Connection
        {
            get
            {
                if (this.m_sqlConnection == null)
                {
                    this.m_sqlConnection = new SqlConnection(this.m_cntParams.GetConnectionString());
                }

                return this.m_sqlConnection;
            }
        }

        /// <summary>
        /// Opens its own connection and returns the first row of SERVERPROPERTY(N'MachineName') as
        /// text. It returns an empty string when the connection fails, the query fails or no row
        /// comes back. The finally block closes the connection on every path, including the early
        /// return from inside the read loop.
        /// </summary>
        public string ComputerName
        {
            get
            {
                try
                {
                    if (this.connectionOpen())
                    {
                        SqlCommand cmd = this.Connection.CreateCommand();
                        cmd.CommandText = "USE master; SELECT SERVERPROPERTY(N'MachineName');";
                        SqlDataReader rd = cmd.ExecuteReader();
                        while (rd.Read())
                        {
                            return rd[0].ToString();
                        }

                        rd.Close();
                    }
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Same pattern as ComputerName for SERVERPROPERTY('InstanceName'). A NULL result converts
        /// through DBNull.ToString to an empty string, so an unnamed instance and a failure give
        /// the same empty result.
        /// </summary>
        public string InstanceName
        {
            get
            {
                try
                {
                    if (this.connectionOpen())
                    {
                        SqlCommand cmd = this.Connection.CreateCommand();
                        cmd.CommandText = "USE master; SELECT SERVERPROPERTY ('InstanceName');";
                        SqlDataReader rd = cmd.ExecuteReader();
                        while (rd.Read())
                        {
                            return rd[0].ToString();
                        }

                        rd.Close();
                    }
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Replaces the local aliases "(local)", "." and ".\" with the machine name reported by the
        /// server, so the name can be used from another machine, for example as the DTS DataSource
        /// or the dtsRun /S argument. Each ComputerName read opens its own connection, so this can
        /// query the server twice.
        /// </summary>
        public string TrueServerName
        {
            get
            {
                // A name that is exactly "." stands for the local default instance and is replaced
                // with the machine name.
                string serverName = this.ServerName.Replace("(local)", this.ComputerName);
                if (serverName == ".")
                {
                    serverName = this.ComputerName;
                }
                else if (serverName.StartsWith(".\\"))
                {
                    // Substring(1) keeps the backslash. For example, ".\SQLEXPRESS" on a machine
                    // reported as HOST1 becomes "HOST1\SQLEXPRESS".
                    serverName = this.ComputerName + serverName.Substring(1);
                }

                return serverName;
            }
        }

        /// <summary>
        /// Stays 0 until IsTestOK parses a version, directly or through IsSQL2000. Checks such as
        /// Version &lt; 9 in GetXpCmdshell therefore treat an unknown version as an old one.
        /// </summary>
        public int Version
        {
            get
            {
                return this.m_version;
            }
        }

        /// <summary>
        /// Returns the folder for new data files, or null when nothing is found or an error occurs.
        /// The first batch reads the instance's DefaultData registry value; failing that, it reads
        /// the master data folder from the startup parameters. If that gives nothing, master's own
        /// file list is searched for the first name ending in "mdf".
        /// </summary>
        public string PathForDatabaseDataFiles
        {
            get
            {
                try
                {
                    if (this.connectionOpen())
                    {
                        // The batch reads SqlArg0, SqlArg1 and so on until one is missing, and
                        // keeps the parameter starting with -d. For "-dC:\Data\master.mdf",
                        // substring from position 3 gives "C:\Data\master.mdf" (length 18). The
                        // last backslash is 11th from the end, so the first 18 - 11 = 7
                        // characters, "C:\Data", remain. ISNULL prefers the registry default.
                        SqlCommand cmd2000 = this.Connection.CreateCommand();

                        // For SQL 2005 only
                        cmd2000.CommandText =
                            @"declare @SmoDefaultFile nvarchar(512)
            exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer', N'DefaultData', @SmoDefaultFile OUTPUT
                           
            declare @Param nvarchar(256)
            declare @Arg sysname
            declare @MasterPath nvarchar(256)
            declare @n int

            select @n=0
            select @Param='temp'
            while(not @Param is null)
            begin
	            select @Param=null
                select @Arg='SqlArg'+convert(nvarchar(256),@n)

	            exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer\Parameters', @Arg, @Param OUTPUT
	            if(@Param like '-d%')
		            begin
			            select @Param=substring(@Param, 3, 255)
			            select @MasterPath=substring(@Param, 1, len(@Param) - charindex('\', reverse(@Param)))
		            end			
	            select @n=@n+1
            end			
            SELECT
            ISNULL(@SmoDefaultFile, @MasterPath) AS [DBPath]";

                        SqlDataReader rd = cmd2000.ExecuteReader();

                        while (rd.Read())
                        {
                            // A row is returned unless its text, trimmed and lower-cased, equals
                            // "null". The returned value is the untrimmed text.
                            if (rd[0].ToString().Trim().ToLower() != "null")
                            {
                                return rd[0].ToString();
                            }
                        }

                        // Fallback: list master's files, from sys.database_files or, when
                        // IsSQL2000 is true, from dbo.sysfiles, whose column is named filename.
                        cmd2000 = this.Connection.CreateCommand();
                        cmd2000.CommandText = "USE master; SELECT [physical_name] FROM sys.database_files;";

                        // For SQL 2000 only
                        if (this.IsSQL2000)
                        {
                            cmd2000.CommandText = "USE master; SELECT [filename] FROM dbo.sysfiles;";
                        }

                        rd = cmd2000.ExecuteReader();
                        while (rd.Read())
                        {
                            // The match is on the lower-cased path ending, so "C:\Data\MASTER.MDF"
                            // qualifies, and Path.GetDirectoryName turns it into "C:\Data".
                            if (rd[0].ToString().ToLower().EndsWith("mdf"))
                            {
                                return Path.GetDirectoryName(rd[0].ToString());
                            }
                        }

                        rd.Close();
                    }
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }

                return null;
            }
        }

        /// <summary>
        /// Same lookup as PathForDatabaseDataFiles, for log files. It reads the DefaultLog registry
        /// value, then the folder of the -l startup parameter, then the folder of the first master
        /// file whose name ends in "ldf". It returns null when none is found or on error.
        /// </summary>
        public string PathForDatabaseLogFiles
        {
            get
            {
                try
                {
                    if (this.connectionOpen())
                    {
                        SqlCommand cmd2000 = this.Connection.CreateCommand();

                        // For SQL 2005 only
                        cmd2000.CommandText =
                            @"declare @SmoDefaultLog nvarchar(512)
            exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer', N'DefaultLog', @SmoDefaultLog OUTPUT

            declare @Param nvarchar(256)
            declare @Arg sysname
            declare @LogPath nvarchar(256)
            declare @n int

            select @n=0
            select @Param='temp'

            while(not @Param is null)
            begin
	            select @Param=null
	            select @Arg='SqlArg'+convert(nvarchar(256),@n)

	            exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer\Parameters', @Arg, @Param OUTPUT
	            if(@Param like '-l%')
		            begin
			            select @Param=substring(@Param, 3, 255)
			            select @LogPath=substring(@Param, 1, len(@Param) - charindex('\', reverse(@Param)))
		            end
            		
	            select @n=@n+1
            end
            			
            SELECT ISNULL(@SmoDefaultLog, @LogPath) AS [LogPath]";

                        SqlDataReader rd = cmd2000.ExecuteReader();
                        // The same "null" text test as for data files; for "-lC:\Logs\mastlog.ldf"
                        // the batch yields "C:\Logs".
                        while (rd.Read())
                        {
                            if (rd[0].ToString().Trim().ToLower() != "null")
                            {
                                return rd[0].ToString();
                            }
                        }

                        // Fallback for log files: the same two catalog queries as the data-file
                        // lookup, keyed on IsSQL2000.
                        cmd2000 = this.Connection.CreateCommand();
                        cmd2000.CommandText = "USE master; SELECT [physical_name] FROM sys.database_files;";

                        // For SQL 2000 only
                        if (this.IsSQL2000)
                        {
                            cmd2000.CommandText = "USE master; SELECT [filename] FROM dbo.sysfiles;";
                        }

                        rd = cmd2000.ExecuteReader();
                        while (rd.Read())
                        {
                            if (rd[0].ToString().ToLower().EndsWith("ldf"))
                            {
                                return Path.GetDirectoryName(rd[0].ToString());
                            }
                        }

                        rd.Close();
                    }
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }

                return null;
            }
        }

        /// <summary>
        /// Picks the first name TestConnectionAgentJob_N not yet used, starting at N = 1, by
        /// rereading every job name from msdb.dbo.sysjobs_view for each candidate. If _1 and _2
        /// exist, the third pass finds no match and the name is _3. If the connection cannot open,
        /// N stays 0. The job is then created through ServerAddJob, whose result is not checked.
        /// Query exceptions propagate because there is no catch.
        /// </summary>
        internal JobPropertiesCopyMoveDB getTestConnectionJob()
        {
            JobPropertiesCopyMoveDB job = new JobPropertiesCopyMoveDB();
            string jobNameFormat = "TestConnectionAgentJob_{0}";
            ushort nameIndex = 0;
            bool jobExists = true;
            try
            {
                if (this.connectionOpen())
                {
                    while (jobExists)
                    {
                        nameIndex++;
                        jobExists = false;
                        SqlCommand cmd = this.m_sqlConnection.CreateCommand();
                        cmd.CommandText =
                            "select name " + 
                            "from msdb.dbo.sysjobs_view";
                        SqlDataReader rd = cmd.ExecuteReader();
                        while (rd.Read())
                        {
                            // GetSqlString gives a SqlString, so == yields a SqlBoolean; a NULL
                            // job name compares as Null, which the if treats as false.
                            if (rd.GetSqlString(0) == string.Format(jobNameFormat, nameIndex))
                            {
                                jobExists = true;
                            }
                        }

                        rd.Close();
                    }
                }
            }
            finally
            {
                this.connectionClose();
            }

            job.Name = string.Format(jobNameFormat, nameIndex);
            this.ServerAddJob(job);
            return job;
        }

        /// <summary>
        /// Returns the DTS package names stored in msdb.dbo.sysdtspackages. It returns an empty
        /// array when the connection cannot open. On a query error, any names read before the error
        /// are still returned.
        /// </summary>
        public string[] GetPackages()
        {
            ArrayList ret = new ArrayList();
            if (!this.connectionOpen())
            {
                return new string[] { };
            }

            try
            {
                SqlCommand cmd = this.m_sqlConnection.CreateCommand();
                cmd.CommandText = "USE msdb; SELECT [name] FROM msdb.dbo.sysdtspackages;";
                SqlDataReader rd = cmd.ExecuteReader();
                while (rd.Read())
                {
                    ret.Add(rd["name"].ToString());
                }

                rd.Close();
            }
            catch
            {
            }
            finally
            {
                this.connectionClose();
            }

            return (string[])ret.ToArray(typeof(string));
        }

        /// <summary>
        /// Works in two passes over one connection. First it reads each database's name, dbid and
        /// status from master..sysdatabases, localizes the status and keeps databases that are not
        /// system databases. Then, for each kept database, it reads its files and classifies each
        /// one. It returns an empty collection when the connection cannot open, and whatever was
        /// gathered before an error.
        /// </summary>
        public DatabaseCollection GetListDatabases(bool includeSystem)
        {
            DatabaseCollection ret = new DatabaseCollection();
            if (this.connectionOpen())
            {
                try
                {
                    SqlCommand cmdDatabases = this.Connection.CreateCommand();
                    cmdDatabases.CommandText = "SELECT " +
                                                      " sd.name AS [Name], " +
                                                      " sd.dbid, " +
                                                      " CASE CAST(DATABASEPROPERTYEX(name, 'IsInStandBy') AS char(1)) WHEN '1' THEN 'STANDBY' ELSE " +
                                                      " DATABASEPROPERTYEX(sd.name, 'Status') END " +
                                                      " as [Status] FROM master..sysdatabases as sd ";

                    SqlDataReader rdDatabases = cmdDatabases.ExecuteReader();
                    while (rdDatabases.Read())
                    {
                        Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects.Database db =
                            new Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects.Database(rdDatabases["Name"].ToString(), Convert.ToInt32(rdDatabases["dbid"]));
                        string rdDBStatus = rdDatabases["Status"].ToString();
                        // ToUpper makes the match case-insensitive, and known states are replaced
                        // by resource strings. Any other value, such as the 'STANDBY' produced by
                        // the query's CASE, is kept as the server returned it.
                        switch (rdDBStatus.ToUpper())
                        {
                            case "ONLINE": { db.Status = Quest.Toad.Util.Global.GetString(typeof(Server), "ONLINE"); break; }
                            case "OFFLINE": { db.Status = Quest.Toad.Util.Global.GetString(typeof(Server), "OFFLINE"); break; }
                            case "RESTORING": { db.Status = Quest.Toad.Util.Global.GetString(typeof(Server), "RESTORING"); break; }
                            case "RECOVERING": { db.Status = Quest.Toad.Util.Global.GetString(typeof(Server), "RECOVERING"); break; }
                            case "SUSPECT": { db.Status = Quest.Toad.Util.Global.GetString(typeof(Server), "SUSPECT"); break; }
                            case "EMERGENCY": { db.Status = Quest.Toad.Util.Global.GetString(typeof(Server), "EMERGENCY"); break; }
                            default: { db.Status = rdDBStatus; break; }
                        }

                        // Databases whose IsSystem is true are dropped here, so the second pass
                        // never queries their files.
                        if (!db.IsSystem)
                        {
                            ret.Add(new DatabaseWrapper(db));
                        }
                    }

                    // The reader must be closed before cmdDatabases runs again on the same
                    // connection; ADO.NET allows only one open reader per connection unless
                    // multiple active result sets are enabled.
                    rdDatabases.Close();
                    foreach (DatabaseWrapper database in ret)
                    {
                        // Prefixing the USE statement runs the file query inside that database in
                        // the same batch. A name such as a]b becomes "USE [a]]b];".
                        cmdDatabases.CommandText = this.getUseStatement(database.DatabaseName);
                        if (this.IsSQL2000)
                        {
                            // On version 8, sp_helpfile lists the current database's files; its
                            // usage column separates log files from data files.
                            cmdDatabases.CommandText +=
                            string.Format("EXEC sp_helpfile;", database.DatabaseName.Replace("]", "]]"));
                        }
                        else
                        {
                            cmdDatabases.CommandText +=
                              "SELECT [physical_name] as [filename], [type_desc] FROM sys.database_files;";
                        }

                        // Errors are caught per database, so one database that cannot be opened
                        // (for example, offline) leaves its file list empty while the others are
                        // still read.
                        try
                        {
                            rdDatabases = cmdDatabases.ExecuteReader();
                            while (rdDatabases.Read())
                            {
                                FileType tp = FileType.Data;
                                if (this.IsSQL2000)
                                {
                                    // Only the usage text "log only" marks a log file; every other
                                    // row counts as data.
                                    if (rdDatabases["usage"].ToString() == "log only")
                                    {
                                        tp = FileType.Log;
                                    }
                                }
                                else
                                {
                                    // Column 1 is type_desc: LOG becomes Log, FILESTREAM becomes
                                    // Filestream, and any other type falls back to Data.
                                    if (rdDatabases[1].ToString().ToLower() == "log")
                                    {
                                        tp = FileType.Log;
                                    }
                                    else if (rdDatabases[1].ToString().ToLower() == "filestream")
                                    {
                                        tp = FileType.Filestream;
                                    }
                                }

                                DatabaseFile file = new DatabaseFile(rdDatabases["filename"].ToString(), tp);
                                database.DatabaseFiles.Add(new DatabaseFileWrapper(file));
                            }

                            rdDatabases.Close();
                        }
                        catch
                        {
                            // If ExecuteReader itself threw, rdDatabases still refers to the
                            // previous reader, which is already closed, so IsClosed guards the
                            // Close call.
                            if (!rdDatabases.IsClosed)
                            {
                                rdDatabases.Close();
                            }
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }
            }

            return ret;
        }

        /// <summary>
        /// Concatenates every schedule's script for this job name into one batch and runs it,
        /// returning true only when it executes without an exception. With no schedules the command
        /// text is empty, ExecuteNonQuery throws, and the result is false. It also returns false
        /// when the connection cannot open.
        /// </summary>
        public bool JobAddSchedule(JobPropertiesCopyMoveDB job)
        {
            if (this.connectionOpen())
            {
                SqlCommand command = this.Connection.CreateCommand();
                string script = string.Empty;
                foreach (SchedulePropertiesCopyMoveDB schedule in job.Schedules)
                {
                    script += schedule.GenerateScript(job.Name);
                }

                command.CommandText = script;

                try
                {
                    command.ExecuteNonQuery();
                    return true;
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the job's start script and returns true when it executes without an exception;
        /// false when the connection cannot open or the script fails.
        /// </summary>
        public bool StartJob(JobPropertiesCopyMoveDB job)
        {
            if (this.connectionOpen())
            {
                SqlCommand command = this.Connection.CreateCommand();
                command.CommandText = job.GenerateScriptStartJob();

                try
                {
                    command.ExecuteNonQuery();
                    return true;
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the job's stop script with the same true/false rules as StartJob.
        /// </summary>
        public bool StopJob(JobPropertiesCopyMoveDB job)
        {
            if (this.connectionOpen())
            {
                SqlCommand command = this.Connection.CreateCommand();
                command.CommandText = job.GenerateScriptStopJob();

                try
                {
                    command.ExecuteNonQuery();
                    return true;
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the job's creation script; true only when it executes without an exception. Callers
        /// such as getTestConnectionJob rely on the job name already being set.
        /// </summary>
        public bool ServerAddJob(JobPropertiesCopyMoveDB job)
        {
            if (this.connectionOpen())
            {
                SqlCommand command = this.Connection.CreateCommand();
                command.CommandText = job.GenerateScriptAddJob();

                try
                {
                    command.ExecuteNonQuery();
                    return true;
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }
            }

            return false;
        }

        /// <summary>
        /// Searches for a free TestConnectionAgentJob_N name exactly as getTestConnectionJob does,
        /// then returns ServerAddJob's result for the job object created at the top of the method.
        /// Exceptions from the name search propagate after the connection is closed.
        /// </summary>
        public bool ServerAddTestJob()
        {
            JobPropertiesCopyMoveDB job = new JobPropertiesCopyMoveDB();
            string jobNameFormat = "TestConnectionAgentJob_{0}";
            ushort nameIndex = 0;
            bool jobExists = true;


            try
            {
                if (this.connectionOpen())
                {
                    while (jobExists)
                    {
                        nameIndex++;
                        jobExists = false;
                        SqlCommand cmd = this.m_sqlConnection.CreateCommand();
                        cmd.CommandText = "select name from  msdb.dbo.sysjobs_view";
                        SqlDataReader rd = cmd.ExecuteReader();
                        while (rd.Read())
                        {
                            if (rd.GetSqlString(0) == string.Format(jobNameFormat, nameIndex))
                            {
                                jobExists = true;
                            }
                        }

                        rd.Close();
                    }
                }
            }
            finally
            {
                this.connectionClose();
            }

            return this.ServerAddJob(job);
        }

        /// <summary>
        /// Deletes the job and returns true when the delete script runs without an exception. The
        /// status check and StopJob each open and close their own connection through
        /// connectionOpen. The delete command keeps using the connection it was created on.
        /// </summary>
        public bool ServerRemoveJob(JobPropertiesCopyMoveDB job)
        {
            if (this.connectionOpen())
            {
                SqlCommand command = this.Connection.CreateCommand();
                command.CommandText = job.GenerateScriptRemoveJob();

                try
                {
                    ////////If task perform status = Execution (1)
                    if (this.GetCurrentRunStatusJob(job) == 1)
                    {
                        this.StopJob(job);
                    }
                    command.ExecuteNonQuery();
                    return true;
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }
            }

            return false;
        }

        /// <summary>
        /// Asks xp_fileexist about a server-side path. It returns 2 for a directory, 1 for an
        /// existing file, 0 when nothing is there, and -1 when the connection fails, the call fails
        /// or no row comes back. A null path is sent as an empty string, and quotes are doubled, so
        /// C:\O'Brien is sent as 'C:\O''Brien'.
        /// </summary>
        public int TestFileType(string path)
        {
            int ret = -1;
            if (!this.connectionOpen())
            {
                return ret;
            }

            try
            {
                SqlCommand cmd = this.m_sqlConnection.CreateCommand();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                cmd.CommandText = "master.dbo.xp_fileexist '" + (path ?? string.Empty).Replace("'", "''") + "'";
                dt.Clear();
                da.Fill(dt);
                foreach (DataRow row in dt.Rows)
                {
                    int isExists = Convert.ToInt32(row["File Exists"]);
                    int isDir = Convert.ToInt32(row["File is a Directory"]);
                    // The directory flag is checked first, so a directory row yields 2 whatever
                    // File Exists says. Every branch breaks, so only the first row counts.
                    if (isDir == 1)
                    {
                        ret = 2;
                        break;
                    }

                    if (isExists == 1)
                    {
                        ret = 1;
                        break;
                    }
                    else
                    {
                        ret = 0;
                        break;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                this.connectionClose();
            }

            return ret;
        }

        /// <summary>
        /// Compares trimmed, lower-cased names against every package from GetPackages. A null name
        /// throws once at least one package exists. When the package list cannot be read, the
        /// result is false.
        /// </summary>
        public bool TestPackageExists(string name)
        {
            string[] pcksNames = this.GetPackages();
            foreach (string pack in pcksNames)
            {
                if (pack.Trim().ToLower() == name.Trim().ToLower())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Opens a connection and leaves it open, doing nothing when m_sqlConnection already holds
        /// an object, even an unopened one created by the Connection getter. A failed open leaves
        /// the field null. Any later member that calls connectionOpen replaces this connection.
        /// </summary>
        public void Connect()
        {
            if (this.m_sqlConnection == null)
            {
                this.connectionOpen();
            }
        }

        /// <summary>
        /// Closes and clears the connection left by Connect; when the field is already null it does
        /// nothing.
        /// </summary>
        public void Disconnect()
        {
            if (this.m_sqlConnection != null)
            {
                this.connectionClose();
            }
        }

        /// <summary>
        /// For Version below 9, including an unknown version of 0, it returns true without
        /// querying. Otherwise it reads value_in_use for xp_cmdshell from
        /// master.sys.configurations. When no row exists, ExecuteScalar returns null and
        /// Convert.ToInt32 gives 0, so the result is false, as it is on any error.
        /// </summary>
        public bool GetXpCmdshell()
        {
            if (this.Version < 9)
            {
                // For sql 2000
                return true;
            }

            bool ret = false;
            if (!this.connectionOpen())
            {
                return ret;
            }

            try
            {
                SqlCommand cmd = this.m_sqlConnection.CreateCommand();
                cmd.CommandText =
                  "SELECT value_in_use FROM master.sys.configurations WHERE name = 'xp_cmdshell'";
                int i = Convert.ToInt32(cmd.ExecuteScalar());
                ret = i != 0;
            }
            catch
            {
            }
            finally
            {
                this.connectionClose();
            }

            return ret;
        }

        /// <summary>
        /// For Version below 9 it returns false without changes. xp_cmdshell is an advanced option,
        /// so sp_configure only accepts it while 'show advanced options' is on. The method switches
        /// that option on if needed, sets xp_cmdshell, and switches it back off only when it was
        /// off before. Each sp_configure is followed by RECONFIGURE so it takes effect. It returns
        /// true once every step has run.
        /// </summary>
        public bool SetXpCmdshell(bool value)
        {
            if (this.Version < 9)
            {
                return false;
            }

            bool ret = false;
            if (!this.connectionOpen())
            {
                return ret;
            }

            try
            {
                SqlCommand cmd = this.m_sqlConnection.CreateCommand();
                cmd.CommandText =
                  "SELECT value_in_use FROM master.sys.configurations WHERE name = 'show advanced options'";
                bool valOld = Convert.ToInt32(cmd.ExecuteScalar()) != 0;

                if (!valOld)
                {
                    cmd.CommandText = "master.sys.sp_configure 'show advanced options', 1";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "RECONFIGURE";
                    cmd.ExecuteNonQuery();
                }

                // Only the two literals 1 or 0 are ever appended, so the setting value cannot
                // carry other text.
                cmd.CommandText = "master.sys.sp_configure 'xp_cmdshell', " + (value ? "1" : "0");
                cmd.ExecuteNonQuery();
                cmd.CommandText = "RECONFIGURE";
                cmd.ExecuteNonQuery();

                if (!valOld)
                {
                    cmd.CommandText = "master.sys.sp_configure 'show advanced options', 0";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "RECONFIGURE";
                    cmd.ExecuteNonQuery();
                }

                ret = true;
            }
            catch
            {
            }
            finally
            {
                this.connectionClose();
            }

            return ret;
        }

        public int CmdShell(string command)
        {
            int ret = -1;
            if (!this.connectionOpen())
            {
                return ret;
            }

            try
            {
                SqlCommand cmd = this.m_sqlConnection.CreateCommand();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                cmd.CommandText = "DECLARE @RETCODE int" + Environment.NewLine +
                                  "EXEC @RETCODE = master.dbo.xp_cmdshell '" + (command ?? string.Empty).Replace("'", "''") + "', no_output" + Environment.NewLine +
                                  "SELECT @RETCODE";
                ret = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch
            {
            }
            finally
            {
                this.connectionClose();
            }

            return ret;
        }

        /// <summary>
        /// Returns the Agent proxy names from msdb.dbo.sysproxies, or an empty list when the
        /// connection cannot open. There is no catch, so query errors propagate after the
        /// connection is closed.
        /// </summary>
        public List<string> GetListProxies()
        {
            List<string> ret = new List<string>();
            if (!this.connectionOpen())
            {
                return ret;
            }

            try
            {
                SqlCommand cmd = this.m_sqlConnection.CreateCommand();
                cmd.CommandText = "USE msdb; SELECT [name] FROM msdb.dbo.sysproxies;";

                SqlDataReader rd = cmd.ExecuteReader();
                while (rd.Read())
                {
                    ret.Add(rd["name"].ToString());
                }

                rd.Close();
            }
            finally
            {
                this.connectionClose();
            }

            return ret;
        }

        /// <summary>
        /// Returns false when creating a DTS package or an ExecuteSQL task throws, and true
        /// otherwise. It never opens a server connection.
        /// </summary>
        public bool CheckDTSPackagesInstalled()
        {
            DTS.Task t = null;
            DTS.Package p = null;
            try
            {
                p = new DTS.Package();
                t = p.Tasks.New("DTSExecuteSQLTask"); // last init
                DTS.Task testingTask = t.CustomTask as DTS.Task;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a DTS package with one connection to the source server and one ExecuteSQL task
        /// running "USE [master]", then saves it to the target server. It creates a test Agent job
        /// on this server whose CMDEXEC step runs dtsRun for that package, starts the job, waits
        /// until it is idle and judges the last outcome. COM errors while building or saving are
        /// logged and rethrown.
        /// </summary>
        public bool GetResultConnectionToSoursceServer(WizardParams options)
        {
            DTS.Package p = null;
            try
            {
                p = new DTS.Package(); ////Create DTS package for testing package exists
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                WriteToLog(string.Format("{0} ({1})", "Error, creating test DTS for target server.", exc.Message));
                throw;
            }

            p.AutoCommitTransaction = true;
            // The GUID makes each test package name unique; the same name later goes into the
            // dtsRun /N argument of the job step.
            p.Name = string.Format("TestConnection_{0}", Guid.NewGuid());
            p.FailOnError = false;
            DTS.Connection c = null;
            try
            {
                c = p.Connections.New("SQLOLEDB.1"); ////1
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                WriteToLog(string.Format("{0} ({1})", "Error, creating connection test DTS for target server.", exc.Message));
                throw;
            }

            // The ID 1 is what qsql.ConnectionID refers to below, so the task runs over this
            // connection; the two values must change together.
            c.ID = 1;
            c.Name = "SourceConnection"; ////2
            c.DataSource = options.SourceServer.TrueServerName; ////3
            c.UseTrustedConnection = options.SourceServer.NTAuth; ////4

            if (!c.UseTrustedConnection)
            {
                c.UserID = options.SourceServer.User;
                c.Password = options.SourceServer.Password;
            }

            try
            {
                p.Connections.Add(c);
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                WriteToLog(string.Format("{0} ({1})", "Error, addition connection test DTS for target server.", exc.Message));
                throw;
            }

            Guid gtid = Guid.NewGuid();     ////8
            DTS.Task q = null;
            try
            {
                q = p.Tasks.New("DTSExecuteSQLTask"); ///// Create query package
                DTS.Task testingTask = q.CustomTask as DTS.Task; // last initialize
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                WriteToLog(string.Format("{0} ({1})", "Error, creating Task test DTS for target server.", exc.Message));
                throw;
            }
            catch
            {
                string message = "DTS Packages are not installed on this computer";
                ConfirmationForm.Show(Quest.Toad.Util.Global.ApplicationTitle, message);
                return false;
            }

            q.Name = string.Format("bases_0");
            DTS.ExecuteSQLTask qsql; ////13
            try
            {
                qsql = q.CustomTask as DTS.ExecuteSQLTask; ////12
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                WriteToLog(string.Format("{0} ({1})", "Error, creating ExecuteSQLTask test DTS for target server.", exc.Message));
                throw;
            }

            qsql.Name = string.Format("bases_0");
            qsql.ConnectionID = 1; ////18
            qsql.SQLStatement = "USE [master]"; ////20
            try
            {
                p.Tasks.Add(q);
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                WriteToLog(string.Format("{0} ({1})", "Error, addition ExecuteSQLTask test DTS for target server.", exc.Message));
                throw;
            }

            DTS.Step st = null;
            try
            {
                st = p.Steps.New();  ////21   
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                WriteToLog(string.Format("{0} ({1})", "Error, creating Step - test DTS for target server.", exc.Message));
                throw;
            }

            // A step runs the task whose name it carries, so TaskName must equal the "bases_0"
            // given to the task.
            st.TaskName = q.Name;
            st.Name = string.Format("StepBases_0");
            try
            {
                p.Steps.Add(st);
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                WriteToLog(string.Format("{0} ({1})", "Error, addition Step - test DTS for target server.", exc.Message));
                throw;
            }

            object uObject = new object();
            try
            {
                // Saves the package to the target server with the target's own credentials. The
                // trusted-connection flag is used when NTAuth is set, otherwise 0 with the user
                // and password.
                p.SaveToSQLServer(
                options.TargetServer.ServerName,
                options.TargetServer.User,
                options.TargetServer.Password,
                options.TargetServer.NTAuth ? DTS.DTSSQLServerStorageFlags.DTSSQLStgFlag_UseTrustedConnection : 0,
                string.Empty,
                string.Empty,
                string.Empty,
                ref uObject,
                true);
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                WriteToLog(string.Format("{0} ({1})", "Error, Save test DTS for target server.", exc.Message));
                throw;
            }

            ////Create and start job for test connection
            JobPropertiesCopyMoveDB job = this.getTestConnectionJob();
            // The step ends the job with success or failure, and failureStepID 0 is unused because
            // GoToStepID is not chosen. If the step cannot be created, the method returns false
            // and the removal in the later finally block is not reached.
            if (!this.CreateJobStepEx(job.Name, p.Name, options.JobProxyAccount, StepFinishAction.Success, StepFinishAction.Failure, 0))
            {
                return false;
            }

            try
            {
                this.StartJob(job);
                // The first poll comes one second after the start request; after that the status
                // is read every 300 ms, and the first Idle reading ends the loop.
                System.Threading.Thread.Sleep(1000);
                bool isWorking = true;
                // Polls until run status 4 ("Idle") is reached, with no timeout. If the status
                // query fails, it returns int.MinValue and the test counts as failed.
                while (isWorking)
                {
                    int runStatus = this.GetCurrentRunStatusJob(job);
                    if (runStatus == int.MinValue)
                    {
                        return false;
                    }

                    if (runStatus == (int)EnumJobExecutionStatus.Idle)
                    {
                        isWorking = false;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(300);
                    }
                }

                // Only 0 from GetLastRunOutcome counts as failure. Any other value, including
                // int.MinValue from a failed history query, lets the method return true.
                int endRunStatus = this.GetLastRunOutcome(job);
                if (endRunStatus == 0)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns and the catch, so
                // the test job is deleted whether the test passed or failed.
                this.ServerRemoveJob(job);
            }

            return true;
        }

        /// <summary>
        /// Finds a free TestAgentJob_N name as getTestConnectionJob does, creates a job from
        /// GenerateScriptTestJob, and returns whether StartJob succeeded. The job is always removed
        /// afterwards. StartJob and ServerRemoveJob open and close their own connections.
        /// Exceptions from the name search propagate, and false is returned when the second
        /// connection cannot open.
        /// </summary>
        public bool GetAgentActive()
        {
            string jobNameFormat = "TestAgentJob_{0}";
            ushort nameIndex = 0;
            bool jobExists = true;
            try
            {
                if (this.connectionOpen())
                {
                    while (jobExists)
                    {
                        nameIndex++;
                        jobExists = false;
                        SqlCommand cmd = this.m_sqlConnection.CreateCommand();
                        cmd.CommandText =
                            "select name " +
                            "from msdb.dbo.sysjobs_view";
                        SqlDataReader rd = cmd.ExecuteReader();
                        while (rd.Read())
                        {
                            if (rd.GetSqlString(0) == string.Format(jobNameFormat, nameIndex))
                            {
                                jobExists = true;
                            }
                        }

                        rd.Close();
                    }
                }
            }
            finally
            {
                this.connectionClose();
            }

            bool ret = false;
            JobPropertiesCopyMoveDB job = new JobPropertiesCopyMoveDB();
            job.Name = string.Format(jobNameFormat, nameIndex);
            if (this.connectionOpen())
            {
                SqlCommand command = this.Connection.CreateCommand();
                command.CommandText = job.GenerateScriptTestJob();
                try
                {
                    command.ExecuteNonQuery();
                    ret = this.StartJob(job);
                }
                catch
                {
                    ret = false;
                }
                finally
                {
                    this.ServerRemoveJob(job);
                    this.connectionClose();
                }
            }

            return ret;
        }

        /// <summary>
        /// True when is_srvrolemember('sysadmin') returns 1 for the current login, and false when
        /// the connection cannot open. A NULL result makes Convert.ToBoolean throw, and because
        /// there is no catch, the exception reaches the caller after the connection is closed.
        /// </summary>
        public bool UsedCorrectLogin
        {
            get
            {
                bool ret = false;
                try
                {
                    if (this.connectionOpen())
                    {
                        SqlCommand cmd = this.m_sqlConnection.CreateCommand();
                        cmd.CommandText = "USE master; select is_srvrolemember('sysadmin');";
                        SqlDataReader rd = cmd.ExecuteReader();
                        while (rd.Read())
                        {
                            ret = Convert.ToBoolean(rd[0]);
                        }

                        rd.Close();
                    }
                }
                finally
                {
                    this.connectionClose();
                }

                return ret;
            }
        }

        /// <summary>
        /// Two servers are equal when their TrueServerName strings match exactly, with case
        /// sensitivity. For names with local aliases, this reads ComputerName from both servers. A
        /// null argument falls through to base.Equals, which returns false.
        /// </summary>
        public bool Equals(Server obj)
        {
            if (obj != null)
            {
                return obj.TrueServerName == this.TrueServerName;
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Wraps the name in brackets and doubles any closing bracket, so "a]b" gives "USE
        /// [a]]b];".
        /// </summary>
        private string getUseStatement(string name)
        {
            if (name.Contains("]"))
            {
                name = name.Replace("]", "]]");
            }

            return string.Format("USE [{0}];", name);
        }

        /// <summary>
        /// Each call builds a new SqlConnection from the current settings and stores it in
        /// m_sqlConnection, replacing whatever the field held. A nested call made while a command
        /// is still open therefore switches the field to a different connection. On a failed open
        /// it sets the field to null and returns false instead of throwing.
        /// </summary>
        private bool connectionOpen()
        {
            this.m_sqlConnection = new SqlConnection(this.m_cntParams.GetConnectionString());
            try
            {
                this.m_sqlConnection.Open();
            }
            catch
            {
                this.m_sqlConnection = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes the current connection unless it is already closed, then clears the field. If
        /// Close throws, it returns false and the field keeps the connection; otherwise it returns
        /// true, also when the field was already null.
        /// </summary>
        private bool connectionClose()
        {
            if (this.m_sqlConnection != null)
            {
                if (this.m_sqlConnection.State != ConnectionState.Closed)
                {
                    try
                    {
                        this.m_sqlConnection.Close();
                    }
                    catch
                    {
                        return false;
                    }
                }
            }

            this.m_sqlConnection = null;
            return true;
        }

        ////  Load all logins of selected database in List<Login>
        private List<Login> getLogins(string databaseName)
        {
            // Builds one batch that switches to the database and joins server logins to the
            // database's principals on sid. Version 8 uses master.dbo.syslogins and
            // [db].dbo.sysusers; later versions use master.sys.syslogins and
            // sys.database_principals of the current database. Rows with sid 0x00 or 0x01 are
            // excluded. Errors return what was read so far.
            List<Login> ret = new List<Login>();
            try
            {
                if (this.connectionOpen())
                {
                    SqlCommand cmd = this.Connection.CreateCommand();
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat(this.getUseStatement(databaseName));
                    sb.AppendLine("SELECT [dblogins].[loginname], [dblogins].[isntuser], [dblogins].[isntgroup], [dblogins].[sid]");

                    ////  for SQL2000
                    if (this.IsSQL2000)
                    {
                        sb.AppendLine("FROM master.dbo.syslogins AS [dblogins]");
                        sb.AppendFormat("INNER JOIN  [{0}].dbo.sysusers AS [dbprin] ON", databaseName.Replace("]", "]]"));
                        sb.AppendLine();
                    }
                    else
                    {
                        sb.AppendLine("FROM master.sys.syslogins AS [dblogins]");
                        ////  for SQL2005
                        sb.AppendFormat("INNER JOIN  sys.database_principals AS [dbprin] ON", databaseName);
                        sb.AppendLine();
                    }

                    sb.AppendLine("[dblogins].[sid] = [dbprin].[sid] WHERE");
                    sb.AppendLine("[dblogins].[sid] != 0x00 AND");
                    sb.AppendLine("[dblogins].[sid] != 0x01 AND");
                    sb.AppendLine("[dblogins].[sid] != 'null';");

                    cmd.CommandText = sb.ToString();
                    SqlDataReader rd = cmd.ExecuteReader();

                    Login l = null;
                    while (rd.Read())
                    {
                        try
                        {
                            string name = rd[0].ToString();
                            bool isNTUser = Convert.ToBoolean(rd[1]);
                            bool isNTGroup = Convert.ToBoolean(rd[2]);
                            // A NULL sid cannot be cast to byte[]; the inner catch skips just that
                            // row and reading continues.
                            byte[] sid = (byte[])rd[3];
                            l = new Login(name, isNTUser, isNTGroup, sid);
                            ret.Add(l);
                        }
                        catch
                        {
                        }
                    }

                    rd.Close();
                }
            }
            catch
            {
            }
            finally
            {
                this.connectionClose();
            }

            return ret;
        }

        /// <summary>
        /// True only when the major version is 8. While m_version is 0 it calls IsTestOK, which
        /// opens and closes its own connection and leaves m_sqlConnection null. Callers that
        /// already created their SqlCommand keep using that command's connection. If the test
        /// fails, every later read retries it.
        /// </summary>
        private bool IsSQL2000
        {
            get
            {
                if (this.m_version == 0)
                {
                    this.IsTestOK();
                }

                if (this.m_version == 8)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Scripts each login of the database except sa, matched case-insensitively. When nothing
        /// was scripted, it returns "USE master;" instead, so the result is never empty.
        /// </summary>
        public string GenerateMoveLoginsScript(string database)
        {
            StringBuilder sb = new StringBuilder();
            List<Login> logins = this.getLogins(database);
            foreach (Login l in logins)
            {
                if (l.Name.ToLower() == "sa")
                {
                    continue;
                }

                this.scriptLogin(l, sb);
            }

            if (sb.ToString() != null && sb.ToString().Trim() != string.Empty)
            {
                return sb.ToString();
            }

            return "USE master;";
        }

        /// <summary>
        /// Appends one guarded block per login. The block creates the login only if
        /// master.dbo.syslogins lacks that name, and disables it when the CREATE reports an error.
        /// Names are escaped for each context: ' is doubled inside N'...' literals and ] is doubled
        /// inside brackets, so o'b]x appears as N'o''b]x' and [o'b]]x]. Each block ends with the
        /// configured batch separator.
        /// </summary>
        private void scriptLogin(Login login, StringBuilder script)
        {
            script.AppendFormat("IF NOT EXISTS (SELECT * FROM master.dbo.syslogins WHERE name = N'{0}')" + Environment.NewLine, login.Name.Replace("'", "''"));
            script.AppendFormat("BEGIN" + Environment.NewLine);
            if (!login.IsNTUser && !login.IsNTGroup)
            {
                script.AppendFormat("	CREATE LOGIN [{0}] WITH" + Environment.NewLine, login.Name.Replace("]", "]]"));
                // SQL logins get a new random 20-character password, with CHECK_POLICY ON. They
                // keep the source SID so that database users, which map to logins by SID, still
                // match after the move.
                script.AppendFormat("		PASSWORD = N'{0}'," + Environment.NewLine, ToStringHelper.GetRandomString(20));
                script.AppendFormat("		CHECK_POLICY = ON," + Environment.NewLine);
                script.AppendFormat("		SID = {0}" + Environment.NewLine, ToStringHelper.ToString(login.Sid));
            }
            else
            {
                script.AppendFormat("	CREATE LOGIN [{0}] FROM WINDOWS" + Environment.NewLine, login.Name.Replace("]", "]]"));
            }

            script.AppendFormat("	IF @@ERROR != 0" + Environment.NewLine, login.Name.Replace("'", "''"));
            script.AppendFormat("		ALTER LOGIN [{0}] DISABLE" + Environment.NewLine, login.Name.Replace("]", "]]"));
            script.AppendFormat("END" + Environment.NewLine);
            script.AppendFormat(SqlServerSettings.Instance.BatchSeparator + Environment.NewLine);
        }

        /// <summary>
        /// Appends the message and a blank line, in UTF-8, to ExceptionTrace.log in the application
        /// data directory. The writer is closed in finally; if the file cannot be opened, the
        /// constructor throws before the try.
        /// </summary>
        private void WriteToLog(string message)
        {
            StreamWriter wr = new StreamWriter(Path.Combine(Global.ApplicationDataDirectory, "ExceptionTrace.log"), true, Encoding.UTF8);
            try
            {
                wr.WriteLine(message);
                wr.WriteLine();
            }
            finally
            {
                wr.Close();
            }
        }

        /// <summary>
        /// Returns name unchanged when no job uses it. In the loop, jobExists is set true before
        /// each scan and false on a match, so the loop ends once a scan finds no match. Each retry
        /// appends "_" and a number from Random seeded with 10, which gives the same number on
        /// every call, so "Copy" becomes "Copy_N", then "Copy_N_N". Errors propagate, and a failed
        /// connection returns the name as given.
        /// </summary>
        internal string GenerateJobName(string name)
        {
            bool jobExists = false;
            try
            {
                if (this.connectionOpen())
                {
                    while (!jobExists)
                    {
                        SqlCommand cmd = this.m_sqlConnection.CreateCommand();
                        cmd.CommandText = "select name from msdb.dbo.sysjobs_view";
                        SqlDataReader rd = cmd.ExecuteReader();
                        jobExists = true;
                        while (rd.Read())
                        {
                            if (rd.GetSqlString(0) == name)
                            {
                                jobExists = false;
                            }
                        }

                        rd.Close();
                        if (!jobExists)
                        {
                            name = string.Format("{0}_{1}", name, new Random(10).Next());
                        }
                    }
                }
            }
            finally
            {
                this.connectionClose();
            }

            return name;
        }

        /// <summary>
        /// Adds a CMDEXEC step that runs dtsRun.exe with /S set to this server's TrueServerName, /N
        /// set to the package and /E. The values pass through DoeUtils.DuplicateQuotas before going
        /// inside N'...' literals, and the step is named "Execute package" plus the package name.
        /// It returns true only when sp_add_jobstep runs without an exception.
        /// </summary>
        internal bool CreateJobStepEx(string jobName, string packageName, string proxyName, StepFinishAction successAction, StepFinishAction failureAction, int failureStepID)
        {
            StringBuilder cmdText = new StringBuilder();
            cmdText.Append("USE msdb;");
            cmdText.AppendFormat("EXEC sp_add_jobstep @job_name = N'{0}',", DoeUtils.DuplicateQuotas(jobName));
            cmdText.AppendFormat("@step_name = N'{0}',", string.Format("Execute package {0}", DoeUtils.DuplicateQuotas(packageName)));

            cmdText.Append("@subsystem = N'CMDEXEC',");

            ////StepFinishAction.QuitWithSuccess
            cmdText.AppendFormat("@on_success_action = {0},", (int)successAction);

            ////StepFinishAction.QuitWithFailure
            cmdText.AppendFormat("@on_fail_action = {0},", (int)failureAction);
            // sp_add_jobstep takes @on_fail_step_id only when the failure action jumps to another
            // step, so it is emitted just for GoToStepID.
            if (failureAction == StepFinishAction.GoToStepID)
            {
                cmdText.AppendFormat("@on_fail_step_id = {0},", failureStepID);
            }

            cmdText.AppendFormat("@command = N'dtsRun.exe /S{0} /N{1} /E'", DoeUtils.DuplicateQuotas(this.TrueServerName), DoeUtils.DuplicateQuotas(packageName));

            // The proxy is added only when IsSQL2000 is false and a name is given. IsSQL2000 is
            // read before the connection opens, so it may run a version test on its own connection
            // first.
            if (!this.IsSQL2000 && proxyName != string.Empty)
            {
                cmdText.AppendFormat(",@proxy_name = N'{0}';", DoeUtils.DuplicateQuotas(proxyName));
            }
            else
            {
                cmdText.Append(";");
            }

            if (this.connectionOpen())
            {
                SqlCommand command = this.Connection.CreateCommand();
                command.CommandText = cmdText.ToString();
                try
                {
                    command.ExecuteNonQuery();
                    return true;
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }
            }

            return false;
        }

        /// <summary>
        /// Same sp_add_jobstep batch as CreateJobStepEx, but with a caller-supplied step name and
        /// command line instead of the dtsRun call. It returns true only when the batch executes
        /// without an exception.
        /// </summary>
        internal bool CreateJobStep(string jobName, string stepName, string cmdText, string proxyName, StepFinishAction successAction, StepFinishAction failureAction, int failureStepID)
        {
            StringBuilder cmd = new StringBuilder();
            cmd.Append("USE msdb;");
            cmd.AppendFormat("EXEC sp_add_jobstep @job_name = N'{0}',", DoeUtils.DuplicateQuotas(jobName));
            cmd.AppendFormat("@step_name = N'{0}',", DoeUtils.DuplicateQuotas(stepName));
            cmd.Append("@subsystem = N'CMDEXEC',");

            ////StepFinishAction.QuitWithSuccess
            cmd.AppendFormat("@on_success_action = {0},", (int)successAction);

            ////StepFinishAction.QuitWithFailure
            cmd.AppendFormat("@on_fail_action = {0},", (int)failureAction);

            if (failureAction == StepFinishAction.GoToStepID)
            {
                cmd.AppendFormat("@on_fail_step_id = {0},", failureStepID);
            }

            cmd.AppendFormat("@command = N'{0}'", DoeUtils.DuplicateQuotas(cmdText));

            if (!this.IsSQL2000 && proxyName != string.Empty)
            {
                cmd.AppendFormat(",@proxy_name = N'{0}';", DoeUtils.DuplicateQuotas(proxyName));
            }
            else
            {
                cmd.Append(";");
            }

            if (this.connectionOpen())
            {
                SqlCommand command = this.Connection.CreateCommand();
                command.CommandText = cmd.ToString();
                try
                {
                    command.ExecuteNonQuery();
                    return true;
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps appending a random number from 0 to 99 to baseName and checking db_id, so "Tmp"
        /// may become "Tmp42", then "Tmp4217". The first name for which db_id returns NULL, read as
        /// empty text, is returned. When the connection fails or a query throws, it returns the
        /// name wrapped in double underscores, with any suffixes already appended.
        /// </summary>
        internal string GenerateDatabaseName(string baseName)
        {
            if (this.connectionOpen())
            {
                try
                {
                    while (true)
                    {
                        baseName += new Random().Next(100).ToString();
                        SqlCommand cmd = this.Connection.CreateCommand();
                        cmd.CommandText = string.Format("USE master; SELECT db_id('{0}');", baseName.Replace("'", "''"));
                        SqlDataReader rd = cmd.ExecuteReader();
                        while (rd.Read())
                        {
                            if (rd[0].ToString() == string.Empty)
                            {
                                return baseName;
                            }
                        }

                        rd.Close();
                    }
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }
            }

            return string.Format("__{0}__", baseName);
        }

        /// <summary>
        /// Fills a table from the job's outcome script. It examines the only row when there is one;
        /// otherwise every row except the last, so with 3 rows it checks rows 0 and 1. It returns 0
        /// as soon as an examined row holds 0 or 5 in column index 17. In every other case,
        /// including errors, it returns int.MinValue.
        /// </summary>
        internal int GetLastRunOutcome(JobPropertiesCopyMoveDB job)
        {
            int result = int.MinValue;
            if (this.connectionOpen())
            {
                try
                {
                    SqlCommand command = this.Connection.CreateCommand();
                    command.CommandText = job.GenerateScriptLastRunOutcome();
                    DataTable dt = new DataTable();
                    SqlDataAdapter da = new SqlDataAdapter(command);
                    da.Fill(dt);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dt.Rows.Count == 1 || (dt.Rows.Count != 1 && i != dt.Rows.Count - 1))
                        {
                            ////  for SQL2000
                            ////  for step of Success = 0 or of step of Success = 5 only
                            if ((int)dt.Rows[i][17] == 0 || (int)dt.Rows[i][17] == 5)
                            {
                                return 0;
                            }
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the int in column index 25 of each row of the job's status script and keeps the
        /// value from the last row. It returns int.MinValue when the connection fails, no row comes
        /// back, or the first read throws. A non-int column makes GetInt32 throw, which the empty
        /// catch absorbs.
        /// </summary>
        internal int GetCurrentRunStatusJob(JobPropertiesCopyMoveDB job)
        {
            int result = int.MinValue;
            if (this.connectionOpen())
            {
                try
                {
                    SqlCommand command = this.Connection.CreateCommand();
                    command.CommandText = job.GenerateScriptGetStatusJob();
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        result = reader.GetInt32(25);
                    }

                    reader.Close();
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }
            }

            return result;
        }

        /// <summary>
        /// Collects column index 2 of every row of the job's history script as text; a NULL value
        /// becomes the text "Null" through SqlString.ToString. It returns an empty list when the
        /// connection cannot open, and the rows read so far on error.
        /// </summary>
        internal List<string> GetQueryResults(JobPropertiesCopyMoveDB job)
        {
            List<string> result = new List<string>();
            if (this.connectionOpen())
            {
                try
                {
                    SqlCommand command = this.Connection.CreateCommand();
                    command.CommandText = job.GenerateScriptJobHistory();
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        result.Add(reader.GetSqlString(2).ToString());
                    }

                    reader.Close();
                }
                catch
                {
                }
                finally
                {
                    this.connectionClose();
                }
            }

            return result;
        }
    }
}
