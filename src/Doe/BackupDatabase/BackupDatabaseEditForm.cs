/*
 * A two-page editor (General and Options) that builds a database backup script from one
 * BackupDatabaseProperties object, which Initialize creates from the current Trl. The general page
 * and the options grid edit that object's sub-objects directly. Change events re-activate the
 * general page so that dependent fields refresh. GetScript runs CheckForErrors first and then
 * wraps the properties' script in an Update notification. Execute raises a flag for the length of
 * base.Execute, so any GetScript call made during it asks the properties for the execution form of
 * the script. IdleDelegate decides whether the backup command is enabled for the selected
 * databases.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;

using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.ActionHandler.Databases;

namespace Quest.Toad.SqlServer.Doe.BackupDatabase
{
    public class BackupDatabaseEditForm : SqlServerDoeForm
    {
        /// <summary>
        /// True only while Execute is running; GetScript forwards it to the properties' script
        /// builder.
        /// </summary>
        private bool _executeScript;
        /// <summary>
        /// Null until Initialize runs; the handlers, GetScript, CheckForErrors and
        /// RefreshButtonExecute all dereference it.
        /// </summary>
        private BackupDatabaseProperties _backupDatabaseProperties;

        public BackupDatabaseEditForm()
        {
            DatabaseType = Toad.Util.Global.GetString(typeof(BackupDatabaseEditForm), "Database Backup"); ;

            InitializeComponent();
            helpTopicProvider.SetHelpFile(SqlPageControl, "Toad.chm");
            helpTopicProvider.SetHelpTopic(SqlPageControl,
                                           "Database_Browser/SQL_Script.htm");
            AllowEditSystemObject = true;
        }

        protected override bool HandleType(ITrl trl)
        {
            // Handles only database Trls on this form's own connection; any other Trl type or
            // connection is ignored.
            return trl.Connection == Connection && trl is DatabaseTrl;
        }

        /// <summary>
        /// Page activation.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // set icon
            SetIcon(132);

            SelectPageList.SelectedIndexChanged += new System.EventHandler(SelectPageList_SelectedIndexChanged);
            _text = Toad.Util.Global.GetString(typeof(BackupDatabaseEditForm), "Backup Database - {0}", new object[] { Connection.Name });
            // The delegate is kept in a field so that BackupDatabaseEditForm_TextChanged can
            // detach and reattach exactly this instance.
            _textChangedHadler = new System.EventHandler(BackupDatabaseEditForm_TextChanged);
            this.TextChanged += _textChangedHadler;
            _successText = Toad.Util.Global.GetString(typeof(BackupDatabaseEditForm), "The backup operation has been completed successfully.");
            this.Text = _text;

            // The object is built fresh from the current Trl, and the options grid and general
            // page are then bound to its parts.
            _backupDatabaseProperties = new BackupDatabaseProperties(Trl);
            basePropertyGridOptions.SelectedObject = _backupDatabaseProperties.OptionsProperties;
            backupDatabaseGeneralPage.Activation(_backupDatabaseProperties.GeneralProperties);

            //Respond to the event fired in Form_General to when a file name is entered so that the filename and date can be set.
            backupDatabaseGeneralPage.OnAddNewFileForDestination += new System.EventHandler(backupDatabaseGeneralPage_OnAddNewFileForDestination);

            //Respond to general property change events so that the form can be refreshed as some properties changes affects other properties
            _backupDatabaseProperties.GeneralProperties.OnChangedPropertyes += new System.EventHandler(GeneralProperties_OnChangedPropertyes);

            ScriptCashing = false;
            AutoCommit = true;
        }

        ///<summary>
        /// When a General form gets changed, update the refresh the form to reflect the changes to other fields.
        ///</summary>
        private void GeneralProperties_OnChangedPropertyes(object sender, System.EventArgs e)
        {
            // Re-activating the page with the same object rebinds it, so fields that depend on the
            // changed property show their new values.
            this.backupDatabaseGeneralPage.Activation(this._backupDatabaseProperties.GeneralProperties);
        }

        /// <summary>
        /// Caption the form holds on to, built in Initialize with the connection name.
        /// </summary>
        private string _text = string.Empty;
        private System.EventHandler _textChangedHadler;
        /// <summary>
        /// Pins the caption: any change to Text is overwritten with _text. Detaching first keeps
        /// this assignment from re-entering the handler.
        /// </summary>
        private void BackupDatabaseEditForm_TextChanged(object sender, System.EventArgs e)
        {
            this.TextChanged -= _textChangedHadler;
            this.Text = _text;
            this.TextChanged += _textChangedHadler;
        }

        private string _successText = string.Empty;
        private void SelectPageList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Index 1 is the Options page, the second entry in Pages. Once a database is chosen,
            // the options are updated and the page is enabled; with no database the page stays
            // disabled.
            if (PageIndex == 1)
            {
                if (_backupDatabaseProperties.GeneralProperties.DatabasesBrowsable != null)
                {
                    _backupDatabaseProperties.OptionsProperties.OnPropertiesUpdated();
                    doePageOptions.Enabled = true;
                }
                else
                {
                    doePageOptions.Enabled = false;
                }
            }
        }

        /// <summary>
        /// If a Destination, Backup to Disk and file name is added to the destinations, this event handler will make sure that the dates and file names are set correctly.
        /// </summary>
        private void backupDatabaseGeneralPage_OnAddNewFileForDestination(object sender, System.EventArgs e)
        {
            // Feeds the general properties' own SetDateTimeForNameFile value back into
            // SetDateForFilesName, so newly added file names follow that setting.
            _backupDatabaseProperties.GeneralProperties.SetDateForFilesName(_backupDatabaseProperties.GeneralProperties.SetDateTimeForNameFile);
        }

        public static void IdleDelegate(BarItem item)
        {
            bool isEnabled = false;

            ITrl[] trls;
            if (DoeUtils.IsValidTrlType(item, "DATABASE", out trls))
            {
                bool snapshotFound = (from itrl in trls let databaseTrlPar = (DatabaseTrl) itrl
                                      where databaseTrlPar.IsSnapshot select databaseTrlPar).Any();

                // The XOR is true only when the selection is all snapshots or all non-snapshots; a
                // mixed or empty selection leaves the command disabled.
                if (snapshotFound ^ (from itrl in trls let databaseTrlPar = (DatabaseTrl) itrl where !databaseTrlPar.IsSnapshot select databaseTrlPar).Any())
                {
                    // When snapshotFound is true, every item matches the where clause, so a
                    // snapshot selection always disables the command. Otherwise one tempdb or
                    // status-inaccessible database is enough: for example, [sales, tempdb] yields
                    // true and isEnabled becomes false.
                    bool databasesNotAccessebleFound = (from itrl in trls
                                                        let databaseTrlPar = (DatabaseTrl) itrl
                                                        where snapshotFound
                                                              || databaseTrlPar.Parser.Schema == "tempdb"
                                                              || !DatabaseActionHandler.IsDatabaseDataAccessableOnStatus(databaseTrlPar)
                                                        select databaseTrlPar).Any();
                    isEnabled = !databasesNotAccessebleFound;
                }
            }

            item.Enabled = isEnabled;
        }

        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();
            // The base refresh runs first, and then the backup properties reload their own state.
            _backupDatabaseProperties.RefreshButtonExecute();
        }

        public override ScriptInfo GetScript()
        {
            ScriptInfo info = new ScriptInfo();
            // On any validation error the returned ScriptInfo carries only the errors and no
            // notification.
            if (CheckForErrors(info) == false)
                return info;

            Toad.Notification.ObjectActivity action = Toad.Notification.ObjectActivity.Update;
            NotificationInfo notification = new NotificationInfo(action, Trl);

            // The script is generated with _executeScript, which is true only inside Execute.
            notification.Append(_backupDatabaseProperties.GetScript(_executeScript));
            info.NotificationInfo.Add(notification);
            return info;
        }

        /// <summary>
        /// Runs every check without stopping at the first, so all problems are reported together.
        /// Each ScriptError names the page and control to focus and, where given, the property.
        /// Returns true only when no errors were added.
        /// </summary>
        private bool CheckForErrors(ScriptInfo script)
        {
            ScriptError scriptError;
            if (_backupDatabaseProperties.GeneralProperties.DatabasesBrowsable == null)
            {
                scriptError = new ScriptError(Toad.Util.Global.GetString(typeof(BackupDatabaseEditForm), "Missing Name"), Strings.GetLocalizedName("You must specify a database name"), doePageGeneral,
                                              backupDatabaseGeneralPage.PropertyGridControl, "DatabasesBrowsable");
                script.Errors.Add(scriptError);
            }

            // With bool operands, `&` gives the same result as `&&` but always evaluates both
            // sides.
            if (_backupDatabaseProperties.GeneralProperties.BackupComponentType == EnumBackupComponentType.FilesAndFileGroups &
                _backupDatabaseProperties.GeneralProperties.ListFileGroups.Count == 0)
            {
                scriptError = new ScriptError(Toad.Util.Global.GetString(typeof(BackupDatabaseEditForm), "Missing FileGroups"), Strings.GetLocalizedName("You must specify files and filegroups"), 
                                              doePageGeneral, backupDatabaseGeneralPage.PropertyGridControl,"ListFileGroupsEditor");
                script.Errors.Add(scriptError);
            }

            // A destination is required only for the chosen device: for example, BackupTo Disk
            // with an empty disk list is an error even if tape entries exist.
            if ((_backupDatabaseProperties.GeneralProperties.BackupTo == EnumBackupDeviceType.Disk &
                 _backupDatabaseProperties.GeneralProperties.ListDestinationDisk.Count == 0) ||
                (_backupDatabaseProperties.GeneralProperties.BackupTo == EnumBackupDeviceType.Tape &
                _backupDatabaseProperties.GeneralProperties.ListDestinationTape.Count == 0))
            {
                scriptError = new ScriptError(Toad.Util.Global.GetString(typeof(BackupDatabaseEditForm), "Missing Destinations"), Strings.GetLocalizedName("You must specify destination"),
                                              doePageGeneral, backupDatabaseGeneralPage.GridDestination, null);
                script.Errors.Add(scriptError);
            }

            // A password is required only when LiteSpeed is installed and selected and encryption
            // is on. `&` binds tighter than `&&`, so those three terms are combined before the
            // password test.
            if (_backupDatabaseProperties.GeneralProperties.IsLiteSpeedInstall & _backupDatabaseProperties.GeneralProperties.UseLiteSpeed &
                _backupDatabaseProperties.GeneralProperties.LiteSpeedEncryptionOptions.BackupDeviceWithEncryption &&
                string.IsNullOrEmpty(_backupDatabaseProperties.GeneralProperties.LiteSpeedEncryptionOptions.Password))
            {
                scriptError = new ScriptError(Toad.Util.Global.GetString(typeof(BackupDatabaseEditForm), "Invalid Password"), Toad.Util.Global.GetString(typeof(BackupDatabaseEditForm), "Please specify backup encryption password. Password cannot be empty."),
                                              doePageGeneral, backupDatabaseGeneralPage.PropertyGridControl, "Password");
                script.Errors.Add(scriptError);
            }

            // A true result from CheckPasswordForLS is reported as a mismatch between the password
            // and its confirmation.
            if (_backupDatabaseProperties.CheckPasswordForLS())
            {
                scriptError = new ScriptError(Toad.Util.Global.GetString(typeof(BackupDatabaseEditForm), "Invalid Password"), Strings.GetLocalizedName("Password and confirm password do not match"),
                                              doePageGeneral, backupDatabaseGeneralPage.PropertyGridControl, "ConfirmPassword");
                script.Errors.Add(scriptError);
            }

            return script.Errors.Count <= 0;
        }

        protected override void NotifySuccess()
        {
            NotifySuccess(_successText);
        }

        public override bool Execute()
        {
            // The finally block lowers the flag even if base.Execute throws, so later GetScript
            // calls pass false.
            _executeScript = true;
            bool executeResult = false;
            try
            {
                executeResult = base.Execute();
            }
            finally
            {
                _executeScript = false;
            }
            return executeResult;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private DoePageControl doePageGeneral;
        private DoePageControl doePageOptions;
        private BackupDatabaseGeneralEditControl backupDatabaseGeneralPage;
        private BasePropertyGrid basePropertyGridOptions;
        private System.Windows.Forms.ErrorProvider errorProvider;

        /// <summary>
        /// The Pages order puts General at index 0 and Options at index 1, which
        /// SelectPageList_SelectedIndexChanged relies on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupDatabaseEditForm));
            this.doePageGeneral = new DoePageControl();
            this.backupDatabaseGeneralPage = new BackupDatabaseGeneralEditControl();
            this.doePageOptions = new DoePageControl();
            this.basePropertyGridOptions = new BasePropertyGrid();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.doePageGeneral.SuspendLayout();
            this.doePageOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // globalImageListManager
            // 
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // doePageGeneral
            // 
            this.doePageGeneral.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.doePageGeneral.Controls.Add(this.backupDatabaseGeneralPage);
            this.doePageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, "Databases\\Define_Backup_Properties.htm");
            this.doePageGeneral.ImageIndex = 44;
            resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
            this.doePageGeneral.Name = "doePageGeneral";
            this.doePageGeneral.ShowLabel = false;
            this.doePageGeneral.ShowPage = true;
            // 
            // backupDatabaseGeneralPage
            // 
            resources.ApplyResources(this.backupDatabaseGeneralPage, "backupDatabaseGeneralPage");
            this.helpTopicProvider.SetHelpFile(this.backupDatabaseGeneralPage, "");
            this.helpTopicProvider.SetHelpTopic(this.backupDatabaseGeneralPage, "");
            this.backupDatabaseGeneralPage.Name = "backupDatabaseGeneralPage";
            // 
            // doePageOptions
            // 
            this.doePageOptions.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.doePageOptions.Controls.Add(this.basePropertyGridOptions);
            this.doePageOptions.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageOptions, "TS20.chm");
            this.helpTopicProvider.SetHelpTopic(this.doePageOptions, "Databases\\Define_Backup_Properties.htm");
            this.doePageOptions.ImageIndex = 44;
            resources.ApplyResources(this.doePageOptions, "doePageOptions");
            this.doePageOptions.Name = "doePageOptions";
            this.doePageOptions.ShowLabel = false;
            this.doePageOptions.ShowPage = true;
            // 
            // basePropertyGridOptions
            // 
            resources.ApplyResources(this.basePropertyGridOptions, "basePropertyGridOptions");
            this.helpTopicProvider.SetHelpFile(this.basePropertyGridOptions, "");
            this.helpTopicProvider.SetHelpTopic(this.basePropertyGridOptions, "");
            this.basePropertyGridOptions.Name = "basePropertyGridOptions";
            this.basePropertyGridOptions.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.basePropertyGridOptions.ToolbarVisible = false;
            this.basePropertyGridOptions.ToolbarVisibleWithoutFail = false;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // BackupDatabaseEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.doePageOptions);
            this.Controls.Add(this.doePageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "BackupDatabaseEditForm";
            this.Pages.AddRange(new DoePageControl[] {
                this.doePageGeneral,
                this.doePageOptions});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.doePageGeneral, 0);
            this.Controls.SetChildIndex(this.doePageOptions, 0);
            this.doePageGeneral.ResumeLayout(false);
            this.doePageOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
     }
}
