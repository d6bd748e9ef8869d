/*
 * Locates and launches an external Spotlight.exe as an MSBuild ToolTask, optionally pointing it at
 * a server with an /openSQL: switch. A caller sets AbsolutePath to the folder that should hold the
 * executable and sets Server to the target. Initialize checks that folder, recording a platform
 * value when the file exists or clearing the path when it does not. The AbsolutePath getter and
 * GenerateFullPathToTool both run Initialize first, so the check happens on first use. Run builds
 * the path and arguments through the overridden ToolTask methods and starts the process without
 * waiting for it.
 */
using System.Collections;
using System.Windows;

using System.Diagnostics;
using System.IO;

using Quest.Toad.SqlServer.Doe.Base;

using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;

namespace Quest.Toad.SqlServer.Common.Processes
{
    public sealed class SSSpotlightRunner : ToolTask
    {
        #region Private fields

        /// <summary>
        /// Stays Empty until the executable has been found; Initialize treats Empty as "not yet
        /// found", so after a successful check it never checks again.
        /// </summary>
        private SSSqlPlatforms _ssSqlPlatforms = SSSqlPlatforms.Empty;

        private string _sAbsolutePath;

        /// <summary>
        /// Holds the Server value as a dependency property rather than in a plain field.
        /// </summary>
        private TaskItemsBag _taskItems = new TaskItemsBag();

        private Hashtable _htBag = new Hashtable();

        #endregion

        #region Private task items bag

        private class TaskItemsBag : DependencyObject
        {
            public static readonly DependencyProperty ServerProperty = DependencyProperty.Register("Server", typeof(ITaskItem), typeof(SSSpotlightRunner));
        }

        #endregion

        #region Properties

        private TaskItemsBag TaskItems
        {
            get { return this._taskItems; }
            set { this._taskItems = value; }
        }

        public SSSqlPlatforms SSPlatforms
        {
            get { return this._ssSqlPlatforms; }
            private set { this._ssSqlPlatforms = value; }
        }

        /// <summary>
        /// Reading runs Initialize, so after a failed check the getter returns null even though a
        /// path had been set. Setting does not check; the next read does, unless an earlier check
        /// already succeeded.
        /// </summary>
        public string AbsolutePath
        {
            get
            {
                this.Initialize();

                return this._sAbsolutePath;
            }
            set { this._sAbsolutePath = value; }
        }

        public Hashtable Bag
        {
            get { return this._htBag; }
        }

        #endregion

        /// <summary>
        /// Returns null until a value is set, because the property is registered without a default
        /// value.
        /// </summary>
        public ITaskItem Server
        {
            get { return (ITaskItem)TaskItems.GetValue(TaskItemsBag.ServerProperty); }
            set { TaskItems.SetValue(TaskItemsBag.ServerProperty, value); }
        }

        /// <summary>
        /// Reads the _sAbsolutePath field directly because reading AbsolutePath would call
        /// Initialize again.
        /// </summary>
        public void Initialize()
        {
            if (this.SSPlatforms == SSSqlPlatforms.Empty)
            {
                string str = null;

                // A null path counts as not found, so AbsolutePath must be set before the tool can
                // be found.
                if (IsFullPathToToolExist(this._sAbsolutePath, out str))
                {
                    // Any non-Empty value marks the tool as found; GenerateFullPathToTool looks up
                    // the path only when this is set.
                    this.SSPlatforms = new SSSqlPlatforms(SSSqlPlatforms.EnumSSSqlPlatforms.SS2005);
                }
                else
                {
                    // Clearing the path means later checks report the tool as missing instead of
                    // probing a wrong folder.
                    this.AbsolutePath = null;
                }
            }
        }

        /// <summary>
        /// Returns false without starting anything when the executable is not found. With
        /// AbsolutePath "C:\Tools" holding Spotlight.exe and Server "srv1", it starts
        /// C:\Tools\Spotlight.exe with arguments "/openSQL:srv1" and returns true.
        /// </summary>
        public bool Run()
        {
            bool bRes = false;

            string strFullPath = GenerateFullPathToTool();

            if (!string.IsNullOrEmpty(strFullPath))
            {
                ProcessStartInfo oPsi   = new ProcessStartInfo(GenerateFullPathToTool());
                                 oPsi.Arguments = GenerateCommandLineCommands();

                Process.Start(oPsi);

                bRes = true;
            }

            return bRes;
        }

        public string GetFullPath()
        {
            return this.GenerateFullPathToTool();
        }

        public string GetCommandLineCommands()
        {
            return GenerateCommandLineCommands();
        }

        #region Override methods

        protected override string ToolName
        {
            get { return "Spotlight.exe"; }
        }

        /// <summary>
        /// The file's existence is checked again here, so the result is null both after a failed
        /// check and when the file has since been removed.
        /// </summary>
        protected override string GenerateFullPathToTool()
        {
            string strRes = null;

            this.Initialize();

            if (this.SSPlatforms != SSSqlPlatforms.Empty)
            {
                IsFullPathToToolExist(this.AbsolutePath, out strRes);
            }

            return strRes;
        }

        /// <summary>
        /// When Server is null the switch is skipped and the result is an empty string; otherwise
        /// the item's spec follows the switch.
        /// </summary>
        protected override string GenerateCommandLineCommands()
        {
            CommandLineBuilder oCLB = new CommandLineBuilder();
                              
            oCLB.AppendSwitchIfNotNull("/openSQL:", Server);

            return oCLB.ToString();
        }

        #endregion
        
        #region Static methods

        /// <summary>
        /// Combines the folder with the fixed executable name; sFileSpec receives the full path
        /// only when the file exists, and null otherwise, including when sPath is null.
        /// </summary>
        private static bool IsFullPathToToolExist(string sPath, out string sFileSpec)
        {
            if (sPath == null)
            {
                sFileSpec = null;

                return false;
            }

            sFileSpec = Path.Combine(sPath, "Spotlight.exe");

            bool bRes = File.Exists(sFileSpec);

            if (!bRes)
            {
                sFileSpec = null;
            }

            return bRes;
        }

        #endregion
    }
}
