/*
 * Runs a multi-page Windows Forms wizard that copies or moves SQL Server databases. It collects
 * the source and target server connections, the databases to transfer, file share locations, DTS
 * package settings and a run mode, then hands everything to a DBTransferEngine and shows its
 * progress. Each page's ShowFromNext handler loads its controls from the single WizardParams
 * object. Its CloseFromNext handler writes the user's choices back, validates them, and sets
 * e.Page to its own page to keep the user there when a check fails. Later pages depend on values
 * stored by earlier ones, so the page order built in InitializeComponent matters. Transfer events
 * update a step list and gather messages, and the final page reports success or the gathered error
 * text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Management;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using Quest.Toad.Cache;
using Quest.Toad.Controls.Wizard;
using Quest.Toad.Db;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Notification;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.AgentProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Controls;
using Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects;
using Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.PL;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Quest.Toad.TreeList;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard
{

    /// <summary>
    /// Wizard form built on BaseDoeWizardForm that accepts several selected DatabaseTrl objects as
    /// its starting selection.
    /// </summary>
    public sealed class CopyMoveDBWizard : BaseDoeWizardForm
    {
        /// <summary>
        /// Image indices assigned to StepListItem.ImageIndex by setItemState to mark each transfer
        /// step as pending, completed, failed or running.
        /// </summary>
        private const int ImagePending = 484;
        private const int ImageCompleted = 485;
        private const int ImageFailed = 486;
        private const int ImageCurrent = 487;

        /// <summary>
        /// Holds every choice made across the pages, and its values are read back by later pages
        /// and by DBTransferEngine. Pages must fill it in order: for example, the target-database
        /// page needs both SourceServer and TargetServer set.
        /// </summary>
        WizardParams wizardParams = new WizardParams();

        /// <summary>
        /// Computer name of the source server, taken when the source credentials page closes and
        /// passed to the file-location control.
        /// </summary>
        string nameSourceServer = string.Empty;
        /// <summary>
        /// Engine created anew each time the execute page is shown from Next; its events drive the
        /// progress list.
        /// </summary>
        DBTransferEngine dbTransfer = null;
        /// <summary>
        /// Data source of listViewRun, rebuilt before each run so that it holds only the steps that
        /// apply to the chosen run mode.
        /// </summary>
        List<StepListItem> stepsToRun = new List<StepListItem>();
        #region Controls
        private IContainer components;
        private WizardPage wizardWelcomePage;
        private WizardPage pageSourceCredentials;
        private WizardPage pageTargetCredentials;
        private WizardPage pageSelectSourceDatabases;
        private WizardPage pageTargetDatabases;
        private SQLServerCredentialsControl sourceServerCredentialsControl;
        private SQLServerCredentialsControl targetServerCredentialsControl;
        private DatabaseViewControl sourceDatabasesControl;
        private DatabaseChangeControl targetDatabaseControl;
        private Panel m_pnlControl;
        private CheckEdit m_chkOverrideOnExists;
        private CheckEdit m_chkStopOnExists;
        private WizardPage pageFileMove;
        private WizardPage pageConfigureDTSPackages;
        private WizardPage pageFinal;
        private SourceFilesLocationControl sourceFilesLocationControl;
        private PackagePropertiesControl packagePropertiesControl;
        private ComboBoxEdit comboProxy;
        private Label lblProxyAccount;
        private Label lblSplitter;
        private Label lblMessage;
        private WizardPage pageRunMode;
        private RunModeControl runModeControl;
        private WizardPage pageReady;
        private RichTextBox richTextBoxReview;
        private WizardPage pageExecute;
        private Label lblWizardCloseInfo;
        private MemoEdit memoSummary;
        private ToadTreeList listViewRun;
        private TreeListColumn treeListColumnIcon;
        private TreeListColumn treeListColumnStepName;
        private RepositoryItemPictureEdit repositoryItemPictureEdit1;
        private CheckEdit checkShowNextTime;
        private Panel pnlPackageProperties;
        #endregion Controls

        /// <summary>
        /// Registers for the credential controls' NameChecked events so that the Next button
        /// follows the result of each server-name check.
        /// </summary>
        public CopyMoveDBWizard()
        {
            InitializeComponent();
            sourceServerCredentialsControl.NameChecked += SourceServerNameChecked;
            targetServerCredentialsControl.NameChecked += TargetServerNameChecked;
            
            // The welcome page is dropped from the page list when the user asked to hide it, a
            // setting that wizardWelcomePage_CloseFromNext stores.
            if (SqlServerSettings.Instance.HideWelcomePageCopyMoveDatabaseWizard)
			{
				wizard1.Pages.Remove(wizardWelcomePage);
			}
        }


        /// <summary>
        /// Initiates the Copy/Move database wizard.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        public static void RunCopyMoveWizard(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The wizard is opened only when DTS objects can be created on this machine; otherwise
            // a warning is shown and nothing else happens.
            if (CheckDTSPackagesInstalled())
                StartWizard(sender, e);
            else
            {
                ConfirmationForm.Show(ConfirmationButtons.Close, SystemIcons.Warning, Global.GetString(typeof(CopyMoveDBWizard), "Copy/Move Database Wizard Error"), Global.GetString(typeof(CopyMoveDBWizard), "The SQL Server Backward Compatibility package is not installed on this machine."));
            }
        }


        /// <summary>
        /// Probes for the DTS COM library by creating a package and an Execute SQL task, then
        /// reading its CustomTask. Any exception from these steps counts as "not installed" and
        /// returns false; the created objects are not otherwise used.
        /// </summary>
        public static bool CheckDTSPackagesInstalled()
        {
            DTS.Task task = null;
            DTS.Package package = null;
            try
            {
                package = new DTS.PackageClass();
                task = package.Tasks.New("DTSExecuteSQLTask") as DTS.Task;
                // Reading CustomTask is part of the probe: a task that cannot supply it throws
                // here and leads to false.
                DTS.CustomTask customTask = task.CustomTask;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes the default databases and the source server from the selected objects.
        /// </summary>
        protected override void Initialize()
        {
            // conn ends up as the connection of the last selected object, so when several
            // databases are selected, the source server comes from the last one.
            IConnection conn = null;
            ConnectParams connectParams;
            Busy busy = new Busy();

            try
            {
                foreach (ITrl trl in Trls)
                {
                    // Each selected object's schema name becomes a default database, and
                    // pageSelectSourceDatabases_ShowFromNext later preselects these.
                    wizardParams.DefaultDatabases.Add(trl.Parser.Schema);
                    conn = trl.Connection;
                }

                if (conn != null)
                {
                    connectParams = new ConnectParams();
                    connectParams.Server = conn.ConnectOptions.HostName;
                    connectParams.Login = conn.ConnectOptions.UserName;
                    connectParams.NTAuth = conn.ConnectOptions.WindowsAuthentication;
                    // The stored password is decrypted before ConnectParams is built, so that
                    // Server receives it in plain form.
                    connectParams.Password = Encryption.Decrypt(conn.ConnectOptions.Password);

                    wizardParams.SourceServer = new Server(connectParams);
                    // Prefills the source credentials page with the server taken from the
                    // selection.
                    sourceServerCredentialsControl.SetConnectionData(wizardParams.SourceServer);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported to the user instead of being thrown, so the wizard still
                // opens, with empty source credentials.
                NotificationManager.Exception(this, ex);
            }
            finally
            {
                busy.Dispose();
                // The finally block reconnects the last connection if it is closed, whether or not
                // building the source server succeeded.
                if (conn != null)
                {
                    if (!conn.Connected)
                    { conn.Connect(); }
                }
            }
        }

        /// <summary>
        /// Returning true lets the base wizard accept a selection of several database objects at
        /// once.
        /// </summary>
        protected override bool HandleMultipleTrls
        {
            get { return true; }
        }

        /// <summary>
        /// Exposes the shared parameter object to code inside this assembly.
        /// </summary>
        internal WizardParams WizardParam
        {
            get { return wizardParams; }
        }

        protected override Type TrlType
        {
            get { return typeof(DatabaseTrl); }
        }

        #region Wizard Pages Event Handlers

        /// <summary>
        /// Validates the target server before leaving the page. A failed connection test or a
        /// target whose version is lower than the source's keeps the user on this page.
        /// </summary>
        private void pageTargetCredentials_CloseFromNext(object sender, PageEventArgs e)
        {
            // A source at version 10 makes the target control check for that version as well.
            targetServerCredentialsControl.CheckWhetherServerIs2008 = wizardParams.SourceServer.Version == 10;
            if (targetServerCredentialsControl.TestConnection())
            { wizardParams.TargetServer = targetServerCredentialsControl.SelectedServer; }
            else
            { e.Page = pageTargetCredentials; }

            // Compares major versions, so a source at 10 with a target at 9 shows the error and
            // stays on the page, while equal versions pass.
            if (sourceServerCredentialsControl.SelectedServer.Version > targetServerCredentialsControl.SelectedServer.Version)
            {
                    ConfirmationForm.Show(ConfirmationButtons.Close, SystemIcons.Error, FindForm().Text, Global.GetString(typeof(CopyMoveDBWizard), "Target SQL Server version should be same version or higher than source."), null, null);
                e.Page = pageTargetCredentials;
            }
        }

        /// <summary>
        /// Only a server that passes the connection test is stored as the source. Its computer name
        /// is also kept for the file-location page.
        /// </summary>
        private void pageSourceCredentials_CloseFromNext(object sender, PageEventArgs e)
        {
            if (sourceServerCredentialsControl.TestConnection())
            {
                wizardParams.SourceServer = sourceServerCredentialsControl.SelectedServer;
                nameSourceServer = sourceServerCredentialsControl.SelectedServer.ComputerName;
            }
            else
            { e.Page = pageSourceCredentials; }
        }

        /// <summary>
        /// Loads the source server's databases and restores the selection. Choices from an earlier
        /// visit take precedence over the defaults from the selected objects, and each database
        /// keeps its own copy or move flag.
        /// </summary>
        private void pageSelectSourceDatabases_ShowFromNext(object sender, EventArgs e)
        {
            sourceDatabasesControl.Init(wizardParams.SourceServer, this);

            if (wizardParams.Databases != null)
            {
                foreach (DatabaseWrapper database in wizardParams.Databases)
                { sourceDatabasesControl.SelectDatabase(database.DatabaseName, database.Copy); }
            }
            else if (wizardParams.DefaultDatabases != null)
            {
                if (wizardParams.DefaultDatabases.Count > 0)
                {
                    foreach (string str in wizardParams.DefaultDatabases)
                    { sourceDatabasesControl.SelectDatabase(str, true); }
                }
            }

            // Called directly so that the Next button matches the restored selection even if the
            // control raises no event.
            sourceDatabasesControl_SelectionChanged(sender, e);
        }

        /// <summary>
        /// Stores the selected databases. In attach/detach mode with both servers on one computer,
        /// each file's local source path is used as its shared path.
        /// </summary>
        private void pageSelectSourceDatabases_CloseFromNext(object sender, PageEventArgs e)
        {
            wizardParams.Databases = sourceDatabasesControl.SelectedDatabases;

            if (wizardParams.WizardMode == WizardMode.AttachDetach)
            {
                // The computer names are compared without regard to case, so "HOST" and "host"
                // count as one machine.
                if (wizardParams.SourceServer.ComputerName.ToLower() == wizardParams.TargetServer.ComputerName.ToLower())
                {
                    foreach (DatabaseWrapper dbWrapper in wizardParams.Databases)
                    {
                        foreach (DatabaseFileWrapper file in dbWrapper.DatabaseFiles)
                        {
                            file.SharedFilePath = file.SourceFilePath;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Next is enabled only while at least one source database is selected.
        /// </summary>
        private void sourceDatabasesControl_SelectionChanged(object sender, EventArgs e)
        {
            wizard1.NextEnabled = (sourceDatabasesControl.SelectedDatabases.Count > 0);
        }

        /// <summary>
        /// Sets the static WizardParams.IdenticalServers flag by comparing the true server names,
        /// then fills the target-database control. The two radio buttons show the saved overwrite
        /// choice.
        /// </summary>
        private void pageTargetDatabases_ShowFromNext(object sender, EventArgs e)
        {
            WizardParams.IdenticalServers = DoeUtils.CompareServerNames(wizardParams.SourceServer.TrueServerName, wizardParams.TargetServer.TrueServerName) == 0;
            targetDatabaseControl.Init(wizardParams.Databases, wizardParams.TargetServer);
            m_chkOverrideOnExists.Checked = wizardParams.OverrideIfExists;
            m_chkStopOnExists.Checked = !wizardParams.OverrideIfExists;
        }

        /// <summary>
        /// Case- and whitespace-insensitive test for the four SQL Server system database names; for
        /// example, " MSDB " returns true.
        /// </summary>
        private bool isSystemName(string name)
        {
            name = name.ToLower().Trim();
            return name == "master" || name == "msdb" || name == "model" || name == "tempdb";
        }

        /// <summary>
        /// Validates every target mapping before moving on. System database names and empty file
        /// names or paths block the user. Existing databases or files, when overwriting is off, and
        /// same-server copies that would collide ask for confirmation, and Cancel returns the user
        /// to the offending database.
        /// </summary>
        private void pageTargetDatabases_CloseFromNext(object sender, PageEventArgs e)
        {
            wizardParams.OverrideIfExists = m_chkOverrideOnExists.Checked;
            // From here on, the target control shows its validation errors.
            targetDatabaseControl.ShowErrors = true;

            // The list of existing target databases is fetched once and reused for every mapping
            // checked below.
            DatabaseCollection databases = wizardParams.TargetServer.GetListDatabases(true);
            string error;
            int type;

            foreach (DatabaseWrapper database in wizardParams.Databases)
            {
                // SaveData is called on each pass of the loop; if it fails, the page stays open
                // without any of the further checks.
                if (!targetDatabaseControl.SaveData())
                {
                    e.Page = pageTargetDatabases;
                    return;
                }

                if (isSystemName(database.DatabaseMappedName))
                {
                    ConfirmationForm.Show(ConfirmationButtons.Close, SystemIcons.Warning, Text, string.Format(Global.GetString(typeof(CopyMoveDBWizard), "The database '{0}' is a system database."), database.DatabaseMappedName));
                    targetDatabaseControl.SelectDatabase(database);
                    e.Page = pageTargetDatabases;
                    return;
                }

                error = string.Empty;

                // Name and file clashes are looked for only when the user chose to stop on
                // existing objects; in overwrite mode they are expected.
                if (!wizardParams.OverrideIfExists)
                {
                    foreach (DatabaseWrapper wrapper in databases)
                    {
                        // A case-insensitive match of the mapped name against an existing database
                        // name records a warning message.
                        if (database.DatabaseMappedName.ToLower() == wrapper.DatabaseName.ToLower())
                        {
                            error = string.Format(Global.GetString(typeof(CopyMoveDBWizard), "The database '{0}' already exists on target server."), wrapper.DatabaseName) + Environment.NewLine;
                        }
                    }
                }

                foreach (DatabaseFileWrapper file in database.DatabaseFiles)
                {
                    // Every file needs both a name and a target folder; either one empty stops
                    // validation at the first such file.
                    if (file.TargetFileName == string.Empty)
                    {
                        ConfirmationForm.Show(ConfirmationButtons.Close, SystemIcons.Error, Text, Strings.GetLocalizedName("Database file name is empty."));
                        targetDatabaseControl.SelectDatabase(database);
                        e.Page = pageTargetDatabases;
                        return;
                    }

                    if (file.TargetFilePath == string.Empty)
                    {
                        ConfirmationForm.Show(ConfirmationButtons.Close, SystemIcons.Error, Text, string.Format(Global.GetString(typeof(CopyMoveDBWizard), "There is not set destination path for file '{0}'."), file.TargetFileName));
                        targetDatabaseControl.SelectDatabase(database);
                        e.Page = pageTargetDatabases;
                        return;
                    }

                    if (!wizardParams.OverrideIfExists)
                    {
                        // The target path is built as folder + "\" + name. Any positive result
                        // from TestFileType counts as an existing file and adds a line to the
                        // warning.
                        type = wizardParams.TargetServer.TestFileType(file.TargetFilePath + "\\" + file.TargetFileName);
                        if (type > 0)
                        {
                            error = error + string.Format(Global.GetString(typeof(CopyMoveDBWizard), "The file '{0}' already exists on target server."), file.TargetFilePath + "\\" + file.TargetFileName) + Environment.NewLine;
                        }
                    }
                }

                if (error != string.Empty)
                {
                    // One dialog lists all clashes for the database; OK accepts them and carries
                    // on with the next checks.
                    if (ConfirmationForm.Show(ConfirmationButtons.OKCancel, SystemIcons.Warning, Text, error) == DialogResult.Cancel)
                    {
                        targetDatabaseControl.SelectDatabase(database);
                        e.Page = pageTargetDatabases;
                        return;
                    }
                }

                error = string.Empty;
                // A copy that overwrites on the same server under an unchanged database name would
                // replace its own source, so this case gets a separate warning.
                if (database.Copy && wizardParams.OverrideIfExists && wizardParams.TargetServer.Equals(wizardParams.SourceServer))
                {
                    if (database.DatabaseMappedName.ToLower() == database.DatabaseName.ToLower())
                    {
                        error = error + string.Format(Global.GetString(typeof(CopyMoveDBWizard), "The database '{0}' already exists on target server.", database.DatabaseMappedName)) + Global.GetString(typeof(CopyMoveDBWizard), " You must change target database name.") + Environment.NewLine;
                        foreach (DatabaseFileWrapper file in database.DatabaseFiles)
                        {
                         // Paths are trimmed and compared without regard to case, so "D:\Data "
                         // and "d:\data" count as the same location.
                         if(file.SourceFilePath.Trim().ToLower()==file.TargetFilePath.Trim().ToLower())
                             error = error +  string.Format(Global.GetString(typeof(CopyMoveDBWizard), "You must change target file location or name for {0} file."), file.TargetFileName) + Environment.NewLine;
                        }
                    }
                }

                if (error != string.Empty)
                {
                    if (ConfirmationForm.Show(ConfirmationButtons.OKCancel, SystemIcons.Warning, Text, error) == DialogResult.Cancel)
                    {
                        targetDatabaseControl.SelectDatabase(database);
                        e.Page = pageTargetDatabases;
                        return;
                    }
                }

            }
        }

        /// <summary>
        /// Empty handler that is wired to ShowFromBack.
        /// </summary>
        private void pageFileMove_ShowFromBack(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// When going back, stores the shared paths typed so far into the file wrappers so that
        /// they are kept. The first location with a matching database name and local path wins, and
        /// both are compared without regard to case.
        /// </summary>
        private void pageFileMove_CloseFromBack(object sender, PageEventArgs e)
        {
            foreach (DatabaseWrapper dbWrapper in wizardParams.Databases)
            {
                foreach (DatabaseFileWrapper file in dbWrapper.DatabaseFiles)
                {
                    foreach (FileLocation location in sourceFilesLocationControl.m_locations)
                    {
                        if (location.DatabaseName.ToLower() == dbWrapper.DatabaseName.ToLower() &&
                            location.LocalPath.ToLower() == file.SourceFilePath.ToLower())
                        {
                            file.SharedFilePath = location.SharedPath;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requires a shared path for every source file location. When the two servers are on
        /// different computers, each path must also be in UNC form. The first bad row is focused
        /// and the page stays open; after that, the paths are copied into the file wrappers as on
        /// going back.
        /// </summary>
        private void pageFileMove_CloseFromNext(object sender, PageEventArgs e)
        {
            try
            {
                try
                {   
                    // The wait cursor is reset in the finally block, so it is restored on the
                    // early returns too.
                    Cursor.Current = Cursors.WaitCursor;
                    for (int i = 0; i < sourceFilesLocationControl.m_locations.Count; i++)
                    { 
                        FileLocation file = sourceFilesLocationControl.m_locations[i]; 
                        if (file.SharedPath == string.Empty)
                        {
                           ConfirmationForm.Show(ConfirmationButtons.Close, SystemIcons.Error, Text, Global.GetString(typeof(CopyMoveDBWizard), "Type the shared folder name"), null, null);
                            sourceFilesLocationControl.m_gridView.FocusedRowHandle = i;
                            e.Page = pageFileMove;
                            return;
                        }
                        // The two servers' computer names are compared exactly, without ignoring
                        // case.
                        if (WizardParam.SourceServer.ComputerName != WizardParam.TargetServer.ComputerName)
                        {
                            // A path passes only if it starts with two backslashes and has no
                            // forward slash: "\\machine\shared\" passes, while "C:\data" or
                            // "//machine/shared" fail.
                            if (!file.SharedPath.StartsWith("\\\\") || file.SharedPath.Contains("/"))
                            {
                                ConfirmationForm.Show(ConfirmationButtons.Close, SystemIcons.Error, Text, Global.GetString(typeof(CopyMoveDBWizard), "Type the shared folder name in UNC format. (e.g. '\\\\machine\\shared\\')"), null, null);
                                sourceFilesLocationControl.m_gridView.FocusedRowHandle = i;
                                e.Page = pageFileMove;
                                return;
                            }
                        }
                    }
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }

                foreach (DatabaseWrapper dbWrapper in wizardParams.Databases)
                {
                    foreach (DatabaseFileWrapper file in dbWrapper.DatabaseFiles)
                    {
                        foreach (FileLocation location in sourceFilesLocationControl.m_locations)
                        {
                            if (location.DatabaseName.ToLower() == dbWrapper.DatabaseName.ToLower() &&
                                location.LocalPath.ToLower() == file.SourceFilePath.ToLower())
                            {
                                file.SharedFilePath = location.SharedPath;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ConfirmationForm.Show(ConfirmationButtons.Close, SystemIcons.Error, Text, ex.Message);
                e.Page = pageFileMove;
            }
        }

        private void pageFileMove_ShowFromNext(object sender, EventArgs e)
        {
            // Reinitialises the location grid from both servers, the selected databases and the
            // source computer name each time the page is entered from Next.
            sourceFilesLocationControl.init(wizardParams.SourceServer, wizardParams.TargetServer, wizardParams.Databases, nameSourceServer);
            sourceFilesLocationControl.SetFocusToGrid();
        }

        /// <summary>
        /// Sets up the package properties and the proxy list. Item 0 is always the agent service
        /// account name, followed by the target's proxies in sorted order. The saved proxy is
        /// reselected when it is still listed; otherwise item 0 is chosen.
        /// </summary>
        private void pageConfigureDTSPackages_ShowFromNext(object sender, EventArgs e)
        {
            packagePropertiesControl.Init(wizardParams);

            comboProxy.Properties.Items.Clear();
            comboProxy.Properties.Items.Add(ToStringHelper.ServerAgentProxyName);

            List<string> proxies = wizardParams.TargetServer.GetListProxies();
            proxies.Sort();
            comboProxy.Properties.Items.AddRange(proxies.ToArray());

            if (comboProxy.Properties.Items.IndexOf(wizardParams.JobProxyAccount) < 0)
            { comboProxy.SelectedIndex = 0; }
            else
            { comboProxy.SelectedIndex = comboProxy.Properties.Items.IndexOf(wizardParams.JobProxyAccount); }
        }

        /// <summary>
        /// Stores the package settings and the proxy, then checks the target's agent and its access
        /// to the source. Any failure keeps this page open.
        /// </summary>
        private void pageConfigureDTSPackages_CloseFromNext(object sender, PageEventArgs e)
        {
            wizardParams.PkgName = packagePropertiesControl.PackageName;
            wizardParams.PkgLogFile = packagePropertiesControl.LogFile;
            wizardParams.PkgLogMode = packagePropertiesControl.LoggingMode;

            // Index 0, the service account entry, or no selection is stored as an empty proxy. The
            // summary and the error message below read an empty value as the agent service
            // account.
            if (comboProxy.SelectedIndex <= 0)
            { wizardParams.JobProxyAccount = string.Empty; }
            else
            { wizardParams.JobProxyAccount = comboProxy.SelectedItem.ToString(); }

            if (!packagePropertiesControl.IsValid())
            {
                e.Page = pageConfigureDTSPackages;
                return;
            }
            bool isSucceded = true;
            // When the agent is stopped, the user may start it, but the page stays open either
            // way. The next press of Next repeats these checks against the agent's state at that
            // time.
            if (!wizardParams.TargetServer.GetAgentActive())
            {
                isSucceded = false;
                if (DialogResult.Yes == ConfirmationForm.Show(ConfirmationButtons.YesNo, SystemIcons.Question, Text, Global.GetString(typeof(CopyMoveDBWizard), "The SQL Server Agent is stopped.") + Environment.NewLine + Global.GetString(typeof(CopyMoveDBWizard), "Do you want to start it?")))
                { StartAgentService(); }
            }

            if (isSucceded)
            {
                // Asks the target server whether it can reach the source with the chosen account.
                // A negative answer names the proxy, or the service account when no proxy is set.
                if (!wizardParams.TargetServer.GetResultConnectionToSoursceServer(wizardParams))
                {
                    ConfirmationForm.Show(ConfirmationButtons.Close, SystemIcons.Warning, Text, string.Format("{0} '{1}' {2}", Global.GetString(typeof(CopyMoveDBWizard), "DTS runtime is not installed on target server or"), string.IsNullOrEmpty(wizardParams.JobProxyAccount) ? "SQL Agent Service Account" : wizardParams.JobProxyAccount, Global.GetString(typeof(CopyMoveDBWizard), "has no access to source server") + Environment.NewLine));
                    e.Page = pageConfigureDTSPackages;
                }
            }
            else
            {
                e.Page = pageConfigureDTSPackages;
            }
        }

        /// <summary>
        /// Copies the run-mode choices into the parameters. A schedule whose start time is not
        /// later than now needs confirmation, and Cancel focuses the date and stays on the page.
        /// </summary>
        private void pageRunMode_CloseFromNext(object sender, PageEventArgs e)
        {
            wizardParams.ExecuteImmediate = runModeControl.ExecuteImmediate;
            wizardParams.ExecuteSchedule = runModeControl.ExecuteSchedule;
            wizardParams.JobName = runModeControl.JobName;
            wizardParams.JobScheduleName = runModeControl.ScheduleName;
            wizardParams.AutoDeleteJob = runModeControl.AutoDeleteJob;
            wizardParams.StartTime = runModeControl.StartTime;

            // The comparison uses <=, so a start time equal to the current time also triggers the
            // warning.
            if (wizardParams.ExecuteSchedule && wizardParams.StartTime <= DateTime.Now)
            {
                if (ConfirmationForm.Show(ConfirmationButtons.OKCancel, SystemIcons.Warning, Text, Global.GetString(typeof(CopyMoveDBWizard), "The schedule start time is less then current time.") + Environment.NewLine + Global.GetString(typeof(CopyMoveDBWizard), "The schedule will never be executed.")) == DialogResult.Cancel)
                {
                    runModeControl.FocusDate();
                    e.Page = pageRunMode;
                }
            }
        }

        /// <summary>
        /// Restores the run mode and start time. The job name is generated again from the package
        /// name each time the page is entered from Next, and the schedule name is set to the
        /// package name.
        /// </summary>
        private void pageRunMode_ShowFromNext(object sender, EventArgs e)
        {
            runModeControl.ExecuteImmediate = wizardParams.ExecuteImmediate;
            runModeControl.ExecuteSchedule = wizardParams.ExecuteSchedule;
            runModeControl.JobName = wizardParams.TargetServer.GenerateJobName(wizardParams.PkgName);
            runModeControl.ScheduleName = wizardParams.PkgName;
            runModeControl.StartTime = wizardParams.StartTime;
        }

        /// <summary>
        /// Rebuilds the read-only review text from the parameters: the job and package names, a
        /// bulleted copy or move line per database with its target files, the overwrite policy,
        /// when the run starts and under which account.
        /// </summary>
        private void pageReady_ShowFromNext(object sender, EventArgs e)
        {
            richTextBoxReview.Text = string.Empty;

            addLine(Global.GetString(typeof(CopyMoveDBWizard), "SQL Server job '{0}' will be created.", wizardParams.JobName) + Environment.NewLine, FontStyle.Bold, false);
            addLine(string.Format(Global.GetString(typeof(CopyMoveDBWizard), "The wizard will create packages: '{0}', '{1}_target' for execute following actions:", wizardParams.PkgName, wizardParams.PkgName)), FontStyle.Bold, false);

            string strFormat;
            foreach (DatabaseWrapper database in wizardParams.Databases)
            {
                addLine(string.Empty);
                if (database.Copy)
                { strFormat = Global.GetString(typeof(CopyMoveDBWizard), "Copy "); }
                else
                { strFormat = Global.GetString(typeof(CopyMoveDBWizard), "Move "); }

                // Each bullet reads like "Copy SRC.db into TGT.dbmapped", using the server names
                // and the source and mapped database names.
                strFormat += wizardParams.SourceServer.ServerName + '.' + database.DatabaseName;
                strFormat += Global.GetString(typeof(CopyMoveDBWizard), " into ");
                strFormat += wizardParams.TargetServer.ServerName + '.' + database.DatabaseMappedName;
                addLine(strFormat, FontStyle.Bold, true);
                addLine(Global.GetString(typeof(CopyMoveDBWizard), "The database files on target server:"));
                foreach (DatabaseFileWrapper file in database.DatabaseFiles)
                { addLine("- " + file.TargetFilePath + "\\" + file.TargetFileName); }
            }

            addLine(string.Empty);

            if (wizardParams.OverrideIfExists)
                addLine(Global.GetString(typeof(CopyMoveDBWizard), "The existing databases and files on target server will be overwrited."), FontStyle.Bold, false);
            else
                addLine(Global.GetString(typeof(CopyMoveDBWizard), "The transfer process will be terminated if database or file already exists on target server."), FontStyle.Bold, false);

            addLine(string.Empty);

            strFormat = Global.GetString(typeof(CopyMoveDBWizard), "The transfer process will be ");

            if (wizardParams.ExecuteImmediate)
            { strFormat += Global.GetString(typeof(CopyMoveDBWizard), "executed immediate"); }
            else
            {
                strFormat += Global.GetString(typeof(CopyMoveDBWizard), "started at ");
                // The "G" format gives the general date and long time pattern of the current
                // culture.
                strFormat += wizardParams.StartTime.ToString("G");
            }

            strFormat += Global.GetString(typeof(CopyMoveDBWizard), " under proxy account ");
            if (wizardParams.JobProxyAccount != string.Empty)
            { strFormat += string.Format("'{0}'", wizardParams.JobProxyAccount); }
            else
            { strFormat += string.Format("'{0}'", ToStringHelper.ServerAgentProxyName); }

            strFormat += ".";
            addLine(strFormat, FontStyle.Bold, false);
            
            addLine(string.Empty);
            addLine(Global.GetString(typeof(CopyMoveDBWizard), "Please, click Next to continue."));
            // Moves the caret back to the start after all the appends.
            richTextBoxReview.Select(0, 0);
        }

        private void addLine(string text)
        {
            addLine(text, FontStyle.Regular, false);
        }

        /// <summary>
        /// Appends one line at the end of the review box in the given style, with or without a
        /// bullet. The caret is moved to the end before and after the append, so each call adds its
        /// text after the previous one.
        /// </summary>
        private void addLine(string text, FontStyle fontStyle, bool bullet)
        {
            richTextBoxReview.Select(richTextBoxReview.Text.Length, 0);
            // The font is derived from the form's font with the requested style, so only the
            // weight changes.
            richTextBoxReview.SelectionFont = new Font(Font, fontStyle);
            richTextBoxReview.SelectionBullet = bullet;
            richTextBoxReview.SelectedText = text + Environment.NewLine;
            richTextBoxReview.Select(richTextBoxReview.Text.Length, 0);
        }

        /// <summary>
        /// Shown when coming back from the final page: Back is disabled and Next is enabled so the
        /// user cannot go back through the run.
        /// </summary>
        private void pageExecute_ShowFromBack(object sender, EventArgs e)
        {
            listViewRun.OptionsSelection.EnableAppearanceFocusedRow = false;
            listViewRun.OptionsView.ShowVertLines = false;
            wizard1.BackEnabled = false;
            wizard1.NextEnabled = true;
        }

        /// <summary>
        /// Locks all navigation, then builds the step list. It takes every TransferSteps value in
        /// enum order but skips ExecuteAgentJob unless the run is immediate and ScheduleAgentJob
        /// unless it is scheduled. Each step starts as pending. It then starts a new engine with
        /// this form's handlers attached.
        /// </summary>
        private void pageExecute_ShowFromNext(object sender, EventArgs e)
        {
            wizard1.BackEnabled = false;
            wizard1.NextEnabled = false;
            wizard1.CancelEnabled = false;

            try
            {
                // Messages from the previous run are cleared, because setWizardMessage appends to
                // this text.
                wizardParams.ErrorText = string.Empty;
                listViewRun.BeginUpdate();

                stepsToRun.Clear();

                StepListItem list;
                foreach (TransferSteps step in (TransferSteps[])Enum.GetValues(typeof(TransferSteps)))
                {
                    if (step == TransferSteps.ExecuteAgentJob)
                    {
                        if (!wizardParams.ExecuteImmediate)
                            continue;
                    }
                    else if (step == TransferSteps.ScheduleAgentJob)
                    {
                        if (!wizardParams.ExecuteSchedule)
                            continue;
                    }

                    list = new StepListItem(step, ImagePending);
                    stepsToRun.Add(list);
                }

                // The list is bound after it has been built between BeginUpdate and EndUpdate.
                listViewRun.DataSource = stepsToRun;

                listViewRun.EndUpdate();

                dbTransfer = new DBTransferEngine(wizardParams);
                dbTransfer.TransferStart += new TransferEventHandler(dbTransferStart);
                dbTransfer.TransferError += new TransferEventHandler(dbTransferError);
                dbTransfer.TransferCompleted += new TransferEventHandler(dbTransferCompleted);
                dbTransfer.TransferFinish += new EventHandler(dbTransferFinish);
                dbTransfer.Start();
            }
            catch (Exception ex)
            {
                ConfirmationForm.Show(ConfirmationButtons.Close, SystemIcons.Error, Text, ex.Message);
            }
        }

        /// <summary>
        /// Marks the step as running. Like the other engine handlers, it calls itself again through
        /// Invoke when it is raised off the UI thread, so the list is only changed on the thread
        /// that owns it.
        /// </summary>
        private void dbTransferStart(object sender, TransferEventArgs e)
        {
            if (this.InvokeRequired)
            { this.Invoke(new TransferEventHandler(dbTransferStart), this, e); return; }
            
            setItemState(e.Step, ImageCurrent);
            listViewRun.RefreshDataSource();
        }

        /// <summary>
        /// Appends the engine's message and marks the step completed.
        /// </summary>
        private void dbTransferCompleted(object sender, TransferEventArgs e)
        {
            if (this.InvokeRequired)
            { this.Invoke(new TransferEventHandler(dbTransferCompleted), this, e); return; }
            
            setWizardMessage(e.Message);
            setItemState(e.Step, ImageCompleted);
            listViewRun.RefreshDataSource();
        }

        /// <summary>
        /// Appends the message, marks the whole run as failed and marks the step with the failure
        /// image.
        /// </summary>
        private void dbTransferError(object sender, TransferEventArgs e)
        {
            if (this.InvokeRequired)
            { this.Invoke(new TransferEventHandler(dbTransferError), this, e); return; }

            setWizardMessage(e.Message);
            wizardParams.Success = false;
            setItemState(e.Step, ImageFailed);
            listViewRun.RefreshDataSource();
        }

        /// <summary>
        /// Enables Next and moves on to the final page when the engine reports that it has
        /// finished.
        /// </summary>
        private void dbTransferFinish(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            { this.Invoke(new EventHandler(dbTransferFinish), this, e); return; }

            wizard1.NextEnabled = true;
            wizard1.Next();
        }

        /// <summary>
        /// Sets the image of the first item whose step matches. A step that is not in the list,
        /// such as a skipped agent step, changes nothing.
        /// </summary>
        private void setItemState(TransferSteps step, int stateIndex)
        {
            foreach (StepListItem item in stepsToRun)
            {
                if (item.Step == step)
                {
                    item.ImageIndex = stateIndex;
                    break;
                }
            }
        }

        /// <summary>
        /// Messages are joined without separators, so any line breaks must come from the messages
        /// themselves.
        /// </summary>
        private void setWizardMessage(string message)
        { wizardParams.ErrorText +=  message; }
        #endregion

        #region Final Page Handles

        /// <summary>
        /// Lets the user go back or cancel again. On failure it shows the gathered engine messages;
        /// on success it hides the memo, and a scheduled run also gets a description with its start
        /// time.
        /// </summary>
        private void pageFinal_ShowFromNext(object sender, EventArgs e)
        {
            wizard1.BackEnabled = true;
            wizard1.CancelEnabled = true;
            
            if (!wizardParams.Success)
            {
                pageFinal.Description = Global.GetString(typeof(CopyMoveDBWizard), "The wizard did not complete successfully.");
                memoSummary.Text = wizardParams.ErrorText;
            }
            else
            {
                if (wizardParams.ExecuteImmediate)
                { memoSummary.Visible = false; }
                else
                {
                    pageFinal.Description = string.Format(Global.GetString(typeof(CopyMoveDBWizard), "The copy/move database job was scheduled on {0}."), wizardParams.StartTime.ToString("G"));
                    memoSummary.Visible = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Asks for confirmation whenever the form closes with a result other than OK. When the
        /// target server is the host of the current connection, the cached database list for that
        /// connection is invalidated so that it reflects the transferred databases.
        /// </summary>
        private void CopyMoveDBWizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
            {
                if (ConfirmationForm.Show(SQLServerConfirmations.MessageOnCancelingCopyMoveWizard, ConfirmationButtons.YesNo, Text, Global.GetString(typeof(CopyMoveDBWizard), "Are you sure you want to exit from the wizard?")) == DialogResult.No)
                { e.Cancel = true; }
            }


            // Nothing is invalidated if no target server was ever chosen.
            if (WizardParam.TargetServer == null)
                return;
            // The host and server names are compared without regard to case.
            if (Connection.ConnectOptions.HostName.ToLower() == this.WizardParam.TargetServer.ServerName.ToLower())
            {
                string targetLocation = DatabaseListTrl.GetDatabaseListTrl(Connection).Location;
                Cache.LiveCache.InvalidateCache(targetLocation, true);
            }
        }
        /// <summary>
        /// The checkbox value is stored as the setting that the constructor reads to skip this page
        /// next time.
        /// </summary>
        private void wizardWelcomePage_CloseFromNext(object sender, PageEventArgs e)
        {
            SqlServerSettings.Instance.HideWelcomePageCopyMoveDatabaseWizard = checkShowNextTime.Checked;
        }

        private void TargetServerNameChecked(object sender,EventArgs e)
        {
            SetNextButtonforTargetServer();
        }

        /// <summary>
        /// Next follows the result of the target control's server-name check; it is called on name
        /// changes and whenever the target page is shown.
        /// </summary>
        private void SetNextButtonforTargetServer()
        {
            if (targetServerCredentialsControl.ServerNameCheck())
            {
                wizard1.NextEnabled = true;
            }
            else
            {
                wizard1.NextEnabled = false;
            }
        }
        /// <summary>
        /// Same rule as SetNextButtonforTargetServer, applied to the source credentials control.
        /// </summary>
        private void SourceServerNameChecked(object sender, EventArgs e)
        {
            if (sourceServerCredentialsControl.ServerNameCheck())
            {
                wizard1.NextEnabled = true;
            }
            else
            {
                wizard1.NextEnabled = false;
            }
        }

        private void pageTargetCredentials_ShowFromBack(object sender, EventArgs e)
        {
            SetNextButtonforTargetServer();
        }

        private void pageTargetCredentials_ShowFromNext(object sender, EventArgs e)
        {
            SetNextButtonforTargetServer();
        }

        private void CopyMoveDBWizard_Load(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Tries to start the SQL Server Agent service on the target computer through WMI. The
        /// service is "SQLSERVERAGENT" for a default instance and "SQLAgent$" plus the instance
        /// name for a named one. Returns Abort when WMI reports no resource or when the attempt
        /// throws, and OK otherwise.
        /// </summary>
        private DialogResult StartAgentService()
        {
            ManagementScope managementS = null;
            int retryAmount = 3;
            int retry;
            bool bError = false;
            bool isLastAttempt = false;
            // The loop allows up to three attempts, but a later attempt runs only after
            // WmiHelper.GetOms sets isReconnect on an earlier one; otherwise the loop ends after
            // the first.
            for (retry = 1; retry <= retryAmount; retry++)
            {
                if (retry > 1 && !isLastAttempt)
                    break;
                try
                {
                    bool isNoResource = false;
                    bool isReconnect = false;
                    // The attempt number is passed on to GetOms along with the target computer and
                    // credentials.
                    managementS = WmiHelper.GetOms(this.wizardParams.TargetServer.ComputerName, this.wizardParams.TargetServer.User, this.wizardParams.TargetServer.Password, out isNoResource, out isReconnect, retry);
                    if (isNoResource)
                    {
                        return DialogResult.Abort;
                    }
                    else
                    {
                        if (isReconnect)
                            isLastAttempt = true;
                    }
                    if (managementS != null)
                    {
                        ManagementObject _ManObject = WmiHelper.GetManagementObject(managementS, string.IsNullOrEmpty(this.wizardParams.TargetServer.InstanceName) ? "SQLSERVERAGENT" : string.Format("SQLAgent${0}", this.wizardParams.TargetServer.InstanceName));
                        if (managementS != null)
                        {

                            // The start is run through the start/stop indicator form, and then the
                            // loop ends with no error recorded.
                            StartStopIndicatorForm.ExecuteStartStopRestart(managementS, _ManObject, string.IsNullOrEmpty(this.wizardParams.TargetServer.InstanceName) ? "SQLSERVERAGENT" : string.Format("SQLAgent${0}", this.wizardParams.TargetServer.InstanceName), EnumStartStopRestart.Start);
                            bError = false;
                            break;
                        }

                    }
                }
                catch (Exception ex)
                {
                    bError = true;
                    NotificationManager.Exception(this, ex, true);
                    managementS = null;
                }
            }
            if (bError)
            {
                return DialogResult.Abort;
            }
            return DialogResult.OK;
        }

        /// <summary>
        /// Disposes the designer components container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the pages and their controls, adds the pages to the wizard in navigation order
        /// (welcome, source, target, databases, target databases, file locations, packages, run
        /// mode, review, execute, final) and wires each page event to the handlers above. The two
        /// overwrite radio buttons share group 1, so exactly one of them is checked.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CopyMoveDBWizard));
            wizardWelcomePage = new WizardPage();
            checkShowNextTime = new CheckEdit();
            pageSourceCredentials = new WizardPage();
            sourceServerCredentialsControl = new SQLServerCredentialsControl();
            pageTargetCredentials = new WizardPage();
            targetServerCredentialsControl = new SQLServerCredentialsControl();
            pageSelectSourceDatabases = new WizardPage();
            sourceDatabasesControl = new DatabaseViewControl();
            pageTargetDatabases = new WizardPage();
            targetDatabaseControl = new DatabaseChangeControl();
            m_pnlControl = new Panel();
            m_chkOverrideOnExists = new CheckEdit();
            m_chkStopOnExists = new CheckEdit();
            pageFileMove = new WizardPage();
            sourceFilesLocationControl = new SourceFilesLocationControl();
            pageConfigureDTSPackages = new WizardPage();
            pnlPackageProperties = new Panel();
            lblSplitter = new Label();
            lblMessage = new Label();
            packagePropertiesControl = new PackagePropertiesControl();
            comboProxy = new ComboBoxEdit();
            lblProxyAccount = new Label();
            pageFinal = new WizardPage();
            lblWizardCloseInfo = new Label();
            memoSummary = new MemoEdit();
            pageRunMode = new WizardPage();
            runModeControl = new RunModeControl();
            pageReady = new WizardPage();
            richTextBoxReview = new RichTextBox();
            pageExecute = new WizardPage();
            listViewRun = new ToadTreeList();
            treeListColumnIcon = new TreeListColumn();
            repositoryItemPictureEdit1 = new RepositoryItemPictureEdit();
            treeListColumnStepName = new TreeListColumn();
            wizard1.SuspendLayout();
            wizardWelcomePage.SuspendLayout();
            ((ISupportInitialize)checkShowNextTime.Properties).BeginInit();
            pageSourceCredentials.SuspendLayout();
            pageTargetCredentials.SuspendLayout();
            pageSelectSourceDatabases.SuspendLayout();
            pageTargetDatabases.SuspendLayout();
            m_pnlControl.SuspendLayout();
            ((ISupportInitialize)m_chkOverrideOnExists.Properties).BeginInit();
            ((ISupportInitialize)m_chkStopOnExists.Properties).BeginInit();
            pageFileMove.SuspendLayout();
            pageConfigureDTSPackages.SuspendLayout();
            pnlPackageProperties.SuspendLayout();
            ((ISupportInitialize)comboProxy.Properties).BeginInit();
            pageFinal.SuspendLayout();
            ((ISupportInitialize)memoSummary.Properties).BeginInit();
            pageRunMode.SuspendLayout();
            pageReady.SuspendLayout();
            pageExecute.SuspendLayout();
            ((ISupportInitialize)listViewRun).BeginInit();
            ((ISupportInitialize)repositoryItemPictureEdit1).BeginInit();
            SuspendLayout();
            // 
            // wizard1
            // 
            wizard1.Appearance.Options.UseImage = true;
            wizard1.Controls.Add(wizardWelcomePage);
            wizard1.Controls.Add(pageSourceCredentials);
            wizard1.Controls.Add(pageTargetCredentials);
            wizard1.Controls.Add(pageSelectSourceDatabases);
            wizard1.Controls.Add(pageTargetDatabases);
            wizard1.Controls.Add(pageFileMove);
            wizard1.Controls.Add(pageConfigureDTSPackages);
            wizard1.Controls.Add(pageRunMode);
            wizard1.Controls.Add(pageReady);
            wizard1.Controls.Add(pageExecute);
            wizard1.Controls.Add(pageFinal);
            helpTopicProvider.SetHelpFile(wizard1, "");
            helpTopicProvider.SetHelpTopic(wizard1, "");
            wizard1.Pages.AddRange(new WizardPage[] {
                wizardWelcomePage,
                pageSourceCredentials,
                pageTargetCredentials,
                pageSelectSourceDatabases,
                pageTargetDatabases,
                pageFileMove,
                pageConfigureDTSPackages,
                pageRunMode,
                pageReady,
                pageExecute,
                pageFinal});
            resources.ApplyResources(wizard1, "wizard1");
            // 
            // toolTip
            // 
            globalImageListManager.SetGlobalImages(toolTip, null);
            // 
            // wizardWelcomePage
            // 
            wizardWelcomePage.Controls.Add(checkShowNextTime);
            resources.ApplyResources(wizardWelcomePage, "wizardWelcomePage");
            helpTopicProvider.SetHelpFile(wizardWelcomePage, "");
            helpTopicProvider.SetHelpTopic(wizardWelcomePage, "");
            wizardWelcomePage.Name = "wizardWelcomePage";
            wizardWelcomePage.PageStyle = WizardPageStyle.Welcome;
            wizardWelcomePage.CloseFromNext += new PageEventHandler(wizardWelcomePage_CloseFromNext);
            // 
            // checkShowNextTime
            // 
            resources.ApplyResources(checkShowNextTime, "checkShowNextTime");
            helpTopicProvider.SetHelpFile(checkShowNextTime, "");
            helpTopicProvider.SetHelpTopic(checkShowNextTime, "");
            checkShowNextTime.Name = "checkShowNextTime";
            checkShowNextTime.Properties.Appearance.BackColor = Color.FromArgb(247, 245, 241);
            checkShowNextTime.Properties.Appearance.Options.UseBackColor = true;
            checkShowNextTime.Properties.Caption = resources.GetString("checkShowNextTime.Properties.Caption");
            // 
            // pageSourceCredentials
            // 
            pageSourceCredentials.Controls.Add(sourceServerCredentialsControl);
            resources.ApplyResources(pageSourceCredentials, "pageSourceCredentials");
            helpTopicProvider.SetHelpFile(pageSourceCredentials, "");
            helpTopicProvider.SetHelpTopic(pageSourceCredentials, "");
            pageSourceCredentials.Name = "pageSourceCredentials";
            pageSourceCredentials.CloseFromNext += new PageEventHandler(pageSourceCredentials_CloseFromNext);
            // 
            // sourceServerCredentialsControl
            // 
            resources.ApplyResources(sourceServerCredentialsControl, "sourceServerCredentialsControl");
            sourceServerCredentialsControl.CheckWhetherServerIs2005 = false;
            helpTopicProvider.SetHelpFile(sourceServerCredentialsControl, "");
            helpTopicProvider.SetHelpTopic(sourceServerCredentialsControl, "");
            sourceServerCredentialsControl.Login = "";
            sourceServerCredentialsControl.Name = "sourceServerCredentialsControl";
            sourceServerCredentialsControl.Password = "";
            sourceServerCredentialsControl.ServerName = "";
            sourceServerCredentialsControl.WindowsAuthentication = true;
            // 
            // pageTargetCredentials
            // 
            pageTargetCredentials.Controls.Add(targetServerCredentialsControl);
            resources.ApplyResources(pageTargetCredentials, "pageTargetCredentials");
            helpTopicProvider.SetHelpFile(pageTargetCredentials, "");
            helpTopicProvider.SetHelpTopic(pageTargetCredentials, "");
            pageTargetCredentials.Name = "pageTargetCredentials";
            pageTargetCredentials.CloseFromNext += new PageEventHandler(pageTargetCredentials_CloseFromNext);
            pageTargetCredentials.ShowFromBack += new EventHandler(pageTargetCredentials_ShowFromBack);
            pageTargetCredentials.ShowFromNext += new EventHandler(pageTargetCredentials_ShowFromNext);
            // 
            // targetServerCredentialsControl
            // 
            resources.ApplyResources(targetServerCredentialsControl, "targetServerCredentialsControl");
            targetServerCredentialsControl.CheckWhetherServerIs2005 = true;
            helpTopicProvider.SetHelpFile(targetServerCredentialsControl, "");
            helpTopicProvider.SetHelpTopic(targetServerCredentialsControl, "");
            targetServerCredentialsControl.Login = "";
            targetServerCredentialsControl.Name = "targetServerCredentialsControl";
            targetServerCredentialsControl.Password = "";
            targetServerCredentialsControl.ServerName = "";
            targetServerCredentialsControl.WindowsAuthentication = true;
            // 
            // pageSelectSourceDatabases
            // 
            pageSelectSourceDatabases.Controls.Add(sourceDatabasesControl);
            resources.ApplyResources(pageSelectSourceDatabases, "pageSelectSourceDatabases");
            helpTopicProvider.SetHelpFile(pageSelectSourceDatabases, "");
            helpTopicProvider.SetHelpTopic(pageSelectSourceDatabases, "");
            pageSelectSourceDatabases.Name = "pageSelectSourceDatabases";
            pageSelectSourceDatabases.CloseFromNext += new PageEventHandler(pageSelectSourceDatabases_CloseFromNext);
            pageSelectSourceDatabases.ShowFromNext += new EventHandler(pageSelectSourceDatabases_ShowFromNext);
            // 
            // sourceDatabasesControl
            // 
            resources.ApplyResources(sourceDatabasesControl, "sourceDatabasesControl");
            helpTopicProvider.SetHelpFile(sourceDatabasesControl, "");
            helpTopicProvider.SetHelpTopic(sourceDatabasesControl, "");
            sourceDatabasesControl.Name = "sourceDatabasesControl";
            sourceDatabasesControl.SelectionChanged += new EventHandler(sourceDatabasesControl_SelectionChanged);
            // 
            // pageTargetDatabases
            // 
            pageTargetDatabases.Controls.Add(targetDatabaseControl);
            pageTargetDatabases.Controls.Add(m_pnlControl);
            resources.ApplyResources(pageTargetDatabases, "pageTargetDatabases");
            helpTopicProvider.SetHelpFile(pageTargetDatabases, "");
            helpTopicProvider.SetHelpTopic(pageTargetDatabases, "");
            pageTargetDatabases.Name = "pageTargetDatabases";
            pageTargetDatabases.CloseFromNext += new PageEventHandler(pageTargetDatabases_CloseFromNext);
            pageTargetDatabases.ShowFromNext += new EventHandler(pageTargetDatabases_ShowFromNext);
            // 
            // targetDatabaseControl
            // 
            resources.ApplyResources(targetDatabaseControl, "targetDatabaseControl");
            helpTopicProvider.SetHelpFile(targetDatabaseControl, "");
            helpTopicProvider.SetHelpTopic(targetDatabaseControl, "");
            targetDatabaseControl.Name = "targetDatabaseControl";
            targetDatabaseControl.ShowErrors = false;
            // 
            // m_pnlControl
            // 
            resources.ApplyResources(m_pnlControl, "m_pnlControl");
            m_pnlControl.Controls.Add(m_chkOverrideOnExists);
            m_pnlControl.Controls.Add(m_chkStopOnExists);
            helpTopicProvider.SetHelpFile(m_pnlControl, "");
            helpTopicProvider.SetHelpTopic(m_pnlControl, "");
            m_pnlControl.Name = "m_pnlControl";
            // 
            // m_chkOverrideOnExists
            // 
            helpTopicProvider.SetHelpFile(m_chkOverrideOnExists, "");
            helpTopicProvider.SetHelpTopic(m_chkOverrideOnExists, "");
            resources.ApplyResources(m_chkOverrideOnExists, "m_chkOverrideOnExists");
            m_chkOverrideOnExists.Name = "m_chkOverrideOnExists";
            m_chkOverrideOnExists.Properties.Caption = resources.GetString("m_chkOverrideOnExists.Properties.Caption");
            m_chkOverrideOnExists.Properties.CheckStyle = CheckStyles.Radio;
            m_chkOverrideOnExists.Properties.RadioGroupIndex = 1;
            m_chkOverrideOnExists.TabStop = false;
            // 
            // m_chkStopOnExists
            // 
            resources.ApplyResources(m_chkStopOnExists, "m_chkStopOnExists");
            helpTopicProvider.SetHelpFile(m_chkStopOnExists, "");
            helpTopicProvider.SetHelpTopic(m_chkStopOnExists, "");
            m_chkStopOnExists.Name = "m_chkStopOnExists";
            m_chkStopOnExists.Properties.Caption = resources.GetString("m_chkStopOnExists.Properties.Caption");
            m_chkStopOnExists.Properties.CheckStyle = CheckStyles.Radio;
            m_chkStopOnExists.Properties.RadioGroupIndex = 1;
            m_chkStopOnExists.TabStop = false;
            // 
            // pageFileMove
            // 
            pageFileMove.Controls.Add(sourceFilesLocationControl);
            resources.ApplyResources(pageFileMove, "pageFileMove");
            helpTopicProvider.SetHelpFile(pageFileMove, "");
            helpTopicProvider.SetHelpTopic(pageFileMove, "");
            pageFileMove.Name = "pageFileMove";
            pageFileMove.CloseFromNext += new PageEventHandler(pageFileMove_CloseFromNext);
            pageFileMove.CloseFromBack += new PageEventHandler(pageFileMove_CloseFromBack);
            pageFileMove.ShowFromBack += new EventHandler(pageFileMove_ShowFromBack);
            pageFileMove.ShowFromNext += new EventHandler(pageFileMove_ShowFromNext);
            // 
            // sourceFilesLocationControl
            // 
            resources.ApplyResources(sourceFilesLocationControl, "sourceFilesLocationControl");
            helpTopicProvider.SetHelpFile(sourceFilesLocationControl, "");
            helpTopicProvider.SetHelpTopic(sourceFilesLocationControl, "");
            sourceFilesLocationControl.Name = "sourceFilesLocationControl";
            // 
            // pageConfigureDTSPackages
            // 
            pageConfigureDTSPackages.Controls.Add(pnlPackageProperties);
            resources.ApplyResources(pageConfigureDTSPackages, "pageConfigureDTSPackages");
            helpTopicProvider.SetHelpFile(pageConfigureDTSPackages, "");
            helpTopicProvider.SetHelpTopic(pageConfigureDTSPackages, "");
            pageConfigureDTSPackages.Name = "pageConfigureDTSPackages";
            pageConfigureDTSPackages.CloseFromNext += new PageEventHandler(pageConfigureDTSPackages_CloseFromNext);
            pageConfigureDTSPackages.ShowFromNext += new EventHandler(pageConfigureDTSPackages_ShowFromNext);
            // 
            // pnlPackageProperties
            // 
            resources.ApplyResources(pnlPackageProperties, "pnlPackageProperties");
            pnlPackageProperties.Controls.Add(lblSplitter);
            pnlPackageProperties.Controls.Add(lblMessage);
            pnlPackageProperties.Controls.Add(packagePropertiesControl);
            pnlPackageProperties.Controls.Add(comboProxy);
            pnlPackageProperties.Controls.Add(lblProxyAccount);
            helpTopicProvider.SetHelpFile(pnlPackageProperties, "");
            helpTopicProvider.SetHelpTopic(pnlPackageProperties, "");
            pnlPackageProperties.Name = "pnlPackageProperties";
            // 
            // lblSplitter
            // 
            lblSplitter.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(lblSplitter, "lblSplitter");
            globalImageListManager.SetGlobalImages(lblSplitter, null);
            helpTopicProvider.SetHelpFile(lblSplitter, "");
            helpTopicProvider.SetHelpTopic(lblSplitter, "");
            lblSplitter.Name = "lblSplitter";
            // 
            // lblMessage
            // 
            resources.ApplyResources(lblMessage, "lblMessage");
            globalImageListManager.SetGlobalImages(lblMessage, null);
            helpTopicProvider.SetHelpFile(lblMessage, "");
            helpTopicProvider.SetHelpTopic(lblMessage, "");
            lblMessage.Name = "lblMessage";
            // 
            // packagePropertiesControl
            // 
            resources.ApplyResources(packagePropertiesControl, "packagePropertiesControl");
            helpTopicProvider.SetHelpFile(packagePropertiesControl, "");
            helpTopicProvider.SetHelpTopic(packagePropertiesControl, "");
            packagePropertiesControl.Name = "packagePropertiesControl";
            // 
            // comboProxy
            // 
            resources.ApplyResources(comboProxy, "comboProxy");
            helpTopicProvider.SetHelpFile(comboProxy, "");
            helpTopicProvider.SetHelpTopic(comboProxy, "");
            comboProxy.Name = "comboProxy";
            comboProxy.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton((ButtonPredefines)resources.GetObject("comboProxy.Properties.Buttons"))});
            comboProxy.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            // 
            // lblProxyAccount
            // 
            globalImageListManager.SetGlobalImages(lblProxyAccount, null);
            helpTopicProvider.SetHelpFile(lblProxyAccount, "");
            helpTopicProvider.SetHelpTopic(lblProxyAccount, "");
            resources.ApplyResources(lblProxyAccount, "lblProxyAccount");
            lblProxyAccount.Name = "lblProxyAccount";
            // 
            // pageFinal
            // 
            pageFinal.Controls.Add(lblWizardCloseInfo);
            pageFinal.Controls.Add(memoSummary);
            resources.ApplyResources(pageFinal, "pageFinal");
            helpTopicProvider.SetHelpFile(pageFinal, "");
            helpTopicProvider.SetHelpTopic(pageFinal, "");
            pageFinal.Name = "pageFinal";
            pageFinal.PageStyle = WizardPageStyle.Finish;
            pageFinal.ShowFromNext += new EventHandler(pageFinal_ShowFromNext);
            // 
            // lblWizardCloseInfo
            // 
            resources.ApplyResources(lblWizardCloseInfo, "lblWizardCloseInfo");
            globalImageListManager.SetGlobalImages(lblWizardCloseInfo, null);
            helpTopicProvider.SetHelpFile(lblWizardCloseInfo, "");
            helpTopicProvider.SetHelpTopic(lblWizardCloseInfo, "");
            lblWizardCloseInfo.Name = "lblWizardCloseInfo";
            // 
            // memoSummary
            // 
            resources.ApplyResources(memoSummary, "memoSummary");
            helpTopicProvider.SetHelpFile(memoSummary, "");
            helpTopicProvider.SetHelpTopic(memoSummary, "");
            memoSummary.Name = "memoSummary";
            // 
            // pageRunMode
            // 
            pageRunMode.Controls.Add(runModeControl);
            resources.ApplyResources(pageRunMode, "pageRunMode");
            helpTopicProvider.SetHelpFile(pageRunMode, "");
            helpTopicProvider.SetHelpTopic(pageRunMode, "");
            pageRunMode.Name = "pageRunMode";
            pageRunMode.CloseFromNext += new PageEventHandler(pageRunMode_CloseFromNext);
            pageRunMode.ShowFromNext += new EventHandler(pageRunMode_ShowFromNext);
            // 
            // runModeControl
            // 
            resources.ApplyResources(runModeControl, "runModeControl");
            runModeControl.ExecuteImmediate = false;
            runModeControl.ExecuteSchedule = false;
            helpTopicProvider.SetHelpFile(runModeControl, "");
            helpTopicProvider.SetHelpTopic(runModeControl, "");
            runModeControl.JobName = "";
            runModeControl.Name = "runModeControl";
            runModeControl.ScheduleName = "";
            runModeControl.StartTime = new DateTime(2007, 2, 7, 14, 22, 7, 116);
            // 
            // pageReady
            // 
            pageReady.Controls.Add(richTextBoxReview);
            resources.ApplyResources(pageReady, "pageReady");
            helpTopicProvider.SetHelpFile(pageReady, "");
            helpTopicProvider.SetHelpTopic(pageReady, "");
            pageReady.Name = "pageReady";
            pageReady.ShowFromNext += new EventHandler(pageReady_ShowFromNext);
            // 
            // richTextBoxReview
            // 
            resources.ApplyResources(richTextBoxReview, "richTextBoxReview");
            helpTopicProvider.SetHelpFile(richTextBoxReview, "");
            helpTopicProvider.SetHelpTopic(richTextBoxReview, "");
            richTextBoxReview.Name = "richTextBoxReview";
            // 
            // pageExecute
            // 
            pageExecute.Controls.Add(listViewRun);
            resources.ApplyResources(pageExecute, "pageExecute");
            helpTopicProvider.SetHelpFile(pageExecute, "");
            helpTopicProvider.SetHelpTopic(pageExecute, "");
            pageExecute.Name = "pageExecute";
            pageExecute.ShowFromBack += new EventHandler(pageExecute_ShowFromBack);
            pageExecute.ShowFromNext += new EventHandler(pageExecute_ShowFromNext);
            // 
            // listViewRun
            // 
            resources.ApplyResources(listViewRun, "listViewRun");
            listViewRun.Columns.AddRange(new TreeListColumn[] {
                treeListColumnIcon,
                treeListColumnStepName});
            globalImageListManager.SetGlobalImages(listViewRun, null);
            helpTopicProvider.SetHelpFile(listViewRun, "");
            helpTopicProvider.SetHelpTopic(listViewRun, "");
            listViewRun.Name = "listViewRun";
            listViewRun.OptionsBehavior.AutoNodeHeight = false;
            listViewRun.OptionsSelection.EnableAppearanceFocusedCell = false;
            listViewRun.OptionsSelection.EnableAppearanceFocusedRow = false;
            listViewRun.OptionsView.ShowColumns = false;
            listViewRun.OptionsView.ShowFocusedFrame = false;
            listViewRun.OptionsView.ShowHorzLines = false;
            listViewRun.OptionsView.ShowIndicator = false;
            listViewRun.OptionsView.ShowRoot = false;
            listViewRun.OptionsView.ShowVertLines = false;
            listViewRun.RepositoryItems.AddRange(new RepositoryItem[] {
                repositoryItemPictureEdit1});
            listViewRun.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.None;
            // 
            // treeListColumnIcon
            // 
            treeListColumnIcon.ColumnEdit = repositoryItemPictureEdit1;
            treeListColumnIcon.FieldName = "Image";
            treeListColumnIcon.Name = "treeListColumnIcon";
            treeListColumnIcon.OptionsColumn.AllowEdit = false;
            treeListColumnIcon.OptionsColumn.AllowFocus = false;
            treeListColumnIcon.OptionsColumn.AllowMove = false;
            treeListColumnIcon.OptionsColumn.AllowMoveToCustomizationForm = false;
            treeListColumnIcon.OptionsColumn.AllowSize = false;
            treeListColumnIcon.OptionsColumn.AllowSort = false;
            treeListColumnIcon.OptionsColumn.ShowInCustomizationForm = false;
            resources.ApplyResources(treeListColumnIcon, "treeListColumnIcon");
            // 
            // repositoryItemPictureEdit1
            // 
            repositoryItemPictureEdit1.Name = "repositoryItemPictureEdit1";
            // 
            // treeListColumnStepName
            // 
            treeListColumnStepName.FieldName = "Name";
            treeListColumnStepName.Name = "treeListColumnStepName";
            treeListColumnStepName.OptionsColumn.AllowEdit = false;
            treeListColumnStepName.OptionsColumn.AllowFocus = false;
            treeListColumnStepName.OptionsColumn.AllowMove = false;
            treeListColumnStepName.OptionsColumn.AllowMoveToCustomizationForm = false;
            treeListColumnStepName.OptionsColumn.AllowSize = false;
            treeListColumnStepName.OptionsColumn.AllowSort = false;
            treeListColumnStepName.OptionsColumn.ShowInCustomizationForm = false;
            resources.ApplyResources(treeListColumnStepName, "treeListColumnStepName");
            // 
            // CopyMoveDBWizard
            // 
            Appearance.BackColor = Color.FromArgb(247, 245, 241);
            Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            helpTopicProvider.SetHelpFile(this, "");
            helpTopicProvider.SetHelpTopic(this, "");
            Name = "CopyMoveDBWizard";
            FormClosing += new FormClosingEventHandler(CopyMoveDBWizard_FormClosing);
            wizard1.ResumeLayout(false);
            wizardWelcomePage.ResumeLayout(false);
            ((ISupportInitialize)checkShowNextTime.Properties).EndInit();
            pageSourceCredentials.ResumeLayout(false);
            pageTargetCredentials.ResumeLayout(false);
            pageSelectSourceDatabases.ResumeLayout(false);
            pageTargetDatabases.ResumeLayout(false);
            m_pnlControl.ResumeLayout(false);
            ((ISupportInitialize)m_chkOverrideOnExists.Properties).EndInit();
            ((ISupportInitialize)m_chkStopOnExists.Properties).EndInit();
            pageFileMove.ResumeLayout(false);
            pageConfigureDTSPackages.ResumeLayout(false);
            pnlPackageProperties.ResumeLayout(false);
            ((ISupportInitialize)comboProxy.Properties).EndInit();
            pageFinal.ResumeLayout(false);
            pageFinal.PerformLayout();
            ((ISupportInitialize)memoSummary.Properties).EndInit();
            pageRunMode.ResumeLayout(false);
            pageReady.ResumeLayout(false);
            pageExecute.ResumeLayout(false);
            ((ISupportInitialize)listViewRun).EndInit();
            ((ISupportInitialize)repositoryItemPictureEdit1).EndInit();
            ResumeLayout(false);
        }
    }
}
