/*
 * Finds a SQL Profiler executable under the client setup paths and launches it with connection
 * switches built from MSBuild task items. Run asks GenerateFullPathToTool for a file path, and
 * that method calls Initialize first. Initialize scans the setup paths only while SSPlatforms is
 * Empty, and caches the platform and directory of the first match. Connection values live as
 * dependency properties on a private DependencyObject. TargetType lives in a Hashtable. Run starts
 * the process itself with Process.Start and does not go through the ToolTask execution pipeline.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows;

using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;

using System.IO;
using System.Linq;

namespace Quest.Toad.SqlServer.Common.Processes
{
    public sealed class SSSqlProfilerRunner : ToolTask
    {
        #region Supporting classes
        /// <summary>
        /// Per-instance store for the connection items. Each property is registered once,
        /// statically, and is read and written through GetValue and SetValue on the single bag held
        /// by the runner.
        /// </summary>
        private class TaskItemsBag : DependencyObject
        {
            #region Dependency properties
            public static readonly DependencyProperty ServerProperty = DependencyProperty.Register(
                "Server", typeof(ITaskItem), typeof(SSSqlProfilerRunner));

            public static readonly DependencyProperty LoginProperty = DependencyProperty.Register(
                "Login", typeof(ITaskItem), typeof(SSSqlProfilerRunner));

            public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(
                "Password", typeof(ITaskItem), typeof(SSSqlProfilerRunner));

            public static readonly DependencyProperty DatabaseProperty = DependencyProperty.Register(
                "Database", typeof(ITaskItem), typeof(SSSqlProfilerRunner));

            public static readonly DependencyProperty SchemaProperty = DependencyProperty.Register(
                "Schema", typeof(ITaskItem), typeof(SSSqlProfilerRunner));

            public static readonly DependencyProperty TableProperty = DependencyProperty.Register(
                "Table", typeof(ITaskItem), typeof(SSSqlProfilerRunner));      
            #endregion
        }
        #endregion Supporting classes

        #region Properties Private
        private TaskItemsBag TaskItems
        {
            [DebuggerStepThrough]
            get { return _taskItems; }
            [DebuggerStepThrough]
            set { _taskItems = value; }
        }

        public SSSqlPlatforms SSPlatforms
        {
            [DebuggerStepThrough]
            get { return _ssSqlPlatforms; }
            [DebuggerStepThrough]
            private set { _ssSqlPlatforms = value; }
        }

        /// <summary>
        /// Reading this property runs Initialize first, so it can trigger a directory scan. It
        /// stays null when no setup path holds the profiler file.
        /// </summary>
        public string AbsolutePath
        {
            get
            {
                Initialize();
                return _sAbsolutePath;
            }
            [DebuggerStepThrough]
            private set { _sAbsolutePath = value; }
        }
        #endregion

        #region Properties Public
        /// <summary>
        /// Loose key/value store. TargetType is kept under the key "TargetType".
        /// </summary>
        public Hashtable Bag
        {
            get { return bag; }
        }

        #region For Bag
        #region Required
        /// <summary>
        /// Filed under Required, but GenerateCommandLineCommands simply omits /S when this is null.
        /// </summary>
        public ITaskItem Server
        {
            get { return (ITaskItem)TaskItems.GetValue(TaskItemsBag.ServerProperty); }
            set { TaskItems.SetValue(TaskItemsBag.ServerProperty, value); }
        }
        #endregion

        #region Optional

        public ITaskItem Login
        {
            get { return (ITaskItem)TaskItems.GetValue(TaskItemsBag.LoginProperty); }
            set { TaskItems.SetValue(TaskItemsBag.LoginProperty, value); }
        }

        public ITaskItem Password
        {
            get { return (ITaskItem)TaskItems.GetValue(TaskItemsBag.PasswordProperty); }
            set { TaskItems.SetValue(TaskItemsBag.PasswordProperty, value); }
        }

        public ITaskItem Database
        {
            get { return (ITaskItem)TaskItems.GetValue(TaskItemsBag.DatabaseProperty); }
            set { TaskItems.SetValue(TaskItemsBag.DatabaseProperty, value); }
        }

        public ITaskItem Schema
        {
            get { return (ITaskItem)TaskItems.GetValue(TaskItemsBag.SchemaProperty); }
            set { TaskItems.SetValue(TaskItemsBag.SchemaProperty, value); }
        }

        public ITaskItem Table
        {
            get { return (ITaskItem)TaskItems.GetValue(TaskItemsBag.TableProperty); }
            set { TaskItems.SetValue(TaskItemsBag.TableProperty, value); }
        }
        #endregion

        public string TargetType
        {
            // Returns null when the key is missing or the stored value is not a string.
            get { return Bag["TargetType"] as string; }
            set { Bag["TargetType"] = value; }
        }
        #endregion
        #endregion

        #region Methods Public
        /// <summary>
        /// Does work only while SSPlatforms is Empty. After one successful match, later calls
        /// return at once. If nothing matches, the platform stays Empty and every call rescans.
        /// </summary>
        public void Initialize()
        {
            if (SSPlatforms == SSSqlPlatforms.Empty)
            {
                AbsolutePath = null;
                string sFileSpec = null;
                // Walks the sorted entries in reverse order and stops at the first directory whose
                // profiler file exists.
                foreach (var item in Utils.GetPathsSSClientSetup_PathSorted().Reverse()) //for find more early version
                {
                    // Only the existence result and the entry key are used here; the returned file
                    // spec is recomputed later in GenerateFullPathToTool.
                    if (IsFullPathToToolExist(item.Value,
                        item.Key, out sFileSpec))
                    {
                        SSPlatforms = new SSSqlPlatforms(item.Key);
                        AbsolutePath = item.Value;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as a path was found and Process.Start was called. It does not wait
        /// for or inspect the process, and any exception from Process.Start propagates to the
        /// caller.
        /// </summary>
        public bool Run()
        {
            bool bResult = false;

            string sFullPathToTool = GenerateFullPathToTool();
            if (!string.IsNullOrEmpty(sFullPathToTool))
            {
                var pi = new ProcessStartInfo(sFullPathToTool)
                {
                    Arguments = GenerateCommandLineCommands()
                };

                Process.Start(pi); //Not checked
                bResult = true; // All GOOD!
            }

            return bResult;
        }
        #endregion

        #region Methods Protected

        protected override string ToolName
        {
            get
            {
                // Chooses the 90-suffixed file name for any platform reporting Is2005OrLater.
                return !SSPlatforms.Is2005OrLater
                    ? ConstStrings.FileName_SQLProfiler
                    :
                        ConstStrings.FileName_SQLProfiler90;
            }
        }

        /// <summary>
        /// Returns the full path of an existing profiler file, or null when no platform was found
        /// or the file is gone. Run treats null as nothing to launch.
        /// </summary>
        protected override string GenerateFullPathToTool()
        {
            string sFileSpec = null;

            Initialize();
            if (SSPlatforms != SSSqlPlatforms.Empty)
            {
                // In this method the file name is chosen by comparing the platform with SS2005
                // only, not by Is2005OrLater as in ToolName.
                IsFullPathToToolExist(AbsolutePath,
                    (SSSqlPlatforms.EnumSSSqlPlatforms)SSPlatforms.Data, out sFileSpec);
            }

            return sFileSpec;
        }

        /// <summary>
        /// Emits switches in a fixed order: authentication, then server, database and table.
        /// Example: Login "sa", Password "pw", Server "srv", Database "db" gives "/U sa /P pw /S
        /// srv /D db". Items with spaces are quoted by CommandLineBuilder.
        /// </summary>
        protected override string GenerateCommandLineCommands()
        {
            var cmdLine = new CommandLineBuilder();

            if (Login != null)
            {
                // An empty login spec selects /E in place of a user name. In that case Password is
                // never written.
                if (Login.ItemSpec == string.Empty)
                {
                    cmdLine.AppendSwitch("/E");
                }
                else
                {
                    cmdLine.AppendSwitch("/U");
                    cmdLine.AppendFileNameIfNotNull(Login);

                    // Password is emitted only together with a non-empty login, right after /U.
                    if (Password != null)
                    {
                        cmdLine.AppendSwitch("/P");
                        cmdLine.AppendFileNameIfNotNull(Password);
                    }
                }
            }

            

            if (Server != null)
            {
                cmdLine.AppendSwitch("/S");
                cmdLine.AppendFileNameIfNotNull(Server);
            }

            if (Database != null)
            {
                cmdLine.AppendSwitch("/D");
                cmdLine.AppendFileNameIfNotNull(Database);
            }

            if (Table != null)
            {
                cmdLine.AppendSwitch("/B");
                cmdLine.AppendFileNamesIfNotNull(new ITaskItem[] { Table }, ConstStrings.SqlDelimiter_Dot);
            }

            return cmdLine.ToString();
        }
        #endregion Methods Protected

        #region Methods Static Private
        /// <summary>
        /// Joins sPath with the profiler file name for the platform. Example: "C:\x" with SS2005
        /// yields "C:\x\" plus FileName_SQLProfiler90. If that file is missing, it returns false
        /// and sets sFileSpec to null.
        /// </summary>
        private static bool IsFullPathToToolExist(string sPath,
            SSSqlPlatforms.EnumSSSqlPlatforms enumSSSqlPlatforms,
            out string sFileSpec)
        {
            sFileSpec = Path.Combine(sPath,
                enumSSSqlPlatforms == SSSqlPlatforms.EnumSSSqlPlatforms.SS2005
                    ? ConstStrings.FileName_SQLProfiler90 : ConstStrings.FileName_SQLProfiler);

            bool bExist = File.Exists(sFileSpec);
            if (!bExist)
            {
                sFileSpec = null;
            }
            return bExist;
        }

        #endregion Methods Static Private

        #region Fields
        #region Properties
        private string _sAbsolutePath;

        /// <summary>
        /// Starting as Empty is what makes the first Initialize call perform the scan.
        /// </summary>
        private SSSqlPlatforms _ssSqlPlatforms = SSSqlPlatforms.Empty;
        #endregion Properties

        private TaskItemsBag _taskItems = new TaskItemsBag();

        private Hashtable bag = new Hashtable();
        #endregion Fields
    }
}
