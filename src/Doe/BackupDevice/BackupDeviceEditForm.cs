/*
 * Dialog for creating a backup device: one page holds a BackupDeviceEditControl whose property
 * grid edits a BackupDeviceProperties object. The ITrl constructor sets Trl and Connection, builds
 * the controls and activates the control in Create mode. Initialize then creates the properties
 * from Trl.Location and the connection, wires the name-change handler and binds the grid.
 * GetScript copies the typed name into the properties and validates them. It then returns either
 * the collected errors or a notification that carries the properties' own script.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Quest.Toad.Doe.Base;
using Quest.Toad.Trl;
using DevExpress.XtraEditors;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Doe;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.Util;
namespace Quest.Toad.SqlServer.Doe.BackupDevice
{
#region class BackupDeviceEditForm
    public sealed class BackupDeviceEditForm : SqlServerDoeForm
    {
        #region private memebers
        private System.ComponentModel.IContainer components;
        private Quest.Toad.Doe.Base.DoePageControl doePageGeneral;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private BackupDeviceEditControl bdcBackupDevice;
        private DevExpress.XtraEditors.SimpleButton btnpath;
        private DevExpress.XtraEditors.LabelControl lblFile;
        private DevExpress.XtraEditors.TextEdit txtPath;
        private BackupDeviceProperties m_deviceproperties;
        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the designer container, which owns errorProvider.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region InitializeComponent

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupDeviceEditForm));
            this.doePageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
            this.bdcBackupDevice = new Quest.Toad.SqlServer.Doe.BackupDevice.BackupDeviceEditControl();
            this.btnpath = new DevExpress.XtraEditors.SimpleButton();
            this.lblFile = new DevExpress.XtraEditors.LabelControl();
            this.txtPath = new DevExpress.XtraEditors.TextEdit();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.doePageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtPath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // doePageGeneral
            // 
            resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
            this.doePageGeneral.Controls.Add(this.bdcBackupDevice);
            this.doePageGeneral.Controls.Add(this.btnpath);
            this.doePageGeneral.Controls.Add(this.lblFile);
            this.doePageGeneral.Controls.Add(this.txtPath);
            this.doePageGeneral.Description = null;
            this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "");
            this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, "");
            this.doePageGeneral.ImageIndex = 44;
            this.doePageGeneral.Name = "doePageGeneral";
            this.doePageGeneral.ShowLabel = false;
            this.doePageGeneral.ShowPage = true;
            // 
            // bdcBackupDevice
            // 
            resources.ApplyResources(this.bdcBackupDevice, "bdcBackupDevice");
            this.helpTopicProvider.SetHelpFile(this.bdcBackupDevice, "");
            this.helpTopicProvider.SetHelpTopic(this.bdcBackupDevice, "");
            this.bdcBackupDevice.Name = "bdcBackupDevice";
            this.bdcBackupDevice.NameDevice = "";
            // 
            // btnpath
            // 
            resources.ApplyResources(this.btnpath, "btnpath");
            this.globalImageListManager.SetGlobalImages(this.btnpath, null);
            this.helpTopicProvider.SetHelpFile(this.btnpath, "");
            this.helpTopicProvider.SetHelpTopic(this.btnpath, "");
            this.btnpath.Name = "btnpath";
            // 
            // lblFile
            // 
            this.helpTopicProvider.SetHelpFile(this.lblFile, "");
            this.helpTopicProvider.SetHelpTopic(this.lblFile, "");
            resources.ApplyResources(this.lblFile, "lblFile");
            this.lblFile.Name = "lblFile";
            // 
            // txtPath
            // 
            resources.ApplyResources(this.txtPath, "txtPath");
            this.helpTopicProvider.SetHelpFile(this.txtPath, "");
            this.helpTopicProvider.SetHelpTopic(this.txtPath, "");
            this.txtPath.Name = "txtPath";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // BackupDeviceEditForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.doePageGeneral);
            this.helpTopicProvider.SetHelpFile(this, "toad.chm");
            this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
            this.Name = "BackupDeviceEditForm";
            this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.doePageGeneral});
            this.ShowRefresh = true;
            this.ShowSqlPage = true;
            this.Controls.SetChildIndex(this.doePageGeneral, 0);
            this.doePageGeneral.ResumeLayout(false);
            this.doePageGeneral.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtPath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion      

        #region Constructor

        public BackupDeviceEditForm(ITrl trl)
        {
            // Trl and Connection are set before the controls are built; ActivateControl below
            // receives Trl.
            Trl = trl;
            Connection = trl.Connection;
            InitializeComponent();

            DatabaseType = Global.GetString(typeof(BackupDeviceEditForm), "Backup Device");
            SetIcon(EnumActionType.Create, 628);

            // Starts the control in Create mode with an empty device name.
            bdcBackupDevice.ActivateControl(string.Empty, Trl, EnumActionType.Create);
        }

        public BackupDeviceEditForm()
        {
            // This constructor leaves Trl unset and does not activate the control, although
            // Initialize reads Trl.Location.
            InitializeComponent();

            DatabaseType = Global.GetString(typeof(BackupDeviceEditForm), "Backup Device");
            SetIcon(EnumActionType.Create, 628);
        }

        #endregion       

        #region Private Properties
        internal BackupDeviceProperties Properties
        {
            get { return m_deviceproperties; }
        }
        #endregion

        #region Protected methods
        protected override void Initialize()
        {
            base.Initialize();
            // The properties object is created here rather than in a constructor, so Properties
            // returns null until Initialize has run.
            m_deviceproperties = new BackupDeviceProperties(Trl.Location, base.Connection);
            bdcBackupDevice.OnChangedName += new System.EventHandler(bdcBackupDevice_OnChangedName);
            bdcBackupDevice.PropertyGridBackupDevice.SelectedObject = m_deviceproperties;
        }

        private void bdcBackupDevice_OnChangedName(object sender, System.EventArgs e)
        {
            // The form's DatabaseObject follows the typed name; for non-tape devices with
            // automatic input on, the name is also passed on, for example typing "Nightly" sends
            // EditorData("Nightly") to SetAutomaticInput.
            DatabaseObject = bdcBackupDevice.NameDevice;
            if (m_deviceproperties.AutomaticInput && m_deviceproperties.DeviceType != EnumDeviceType.Tape)
            {
                m_deviceproperties.SetAutomaticInput(new EditorData(bdcBackupDevice.NameDevice));
            }
        }

        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();

            // Only devices that are not Disk have their properties refreshed here.
            if (m_deviceproperties.DeviceType != EnumDeviceType.Disk)
                m_deviceproperties.Refresh();
        }
        #endregion

        #region IEditor Members
        public override ScriptInfo GetScript()
        {
            // The activity stays Unknown for the notification built below.
            ObjectActivity type = ObjectActivity.Unknown;
            ScriptInfo script = new ScriptInfo();

            // The name must be copied first, because CheckForErrors validates
            // m_deviceproperties.Name.
            UpdateBackupDeviceProperties();

            // When validation fails, the script is returned with its errors and without a
            // notification.
            if (!CheckForErrors(script))
                return script;


            NotificationInfo notification = new NotificationInfo(type, Trl);
            notification.Append(m_deviceproperties.GetScript());
            
            script.NotificationInfo.Add(notification); 
            return script;
        }
        #endregion

        #region Private methods
        private void UpdateBackupDeviceProperties()
        {
            m_deviceproperties.Name = bdcBackupDevice.NameDevice;
        }

        private bool CheckForErrors(ScriptInfo script)
        {
            // Marks from the previous validation are cleared, so only the current errors are
            // shown.
            errorProvider.Clear();

            ScriptError error;

            if (string.IsNullOrEmpty(m_deviceproperties.Name))
            {
                error = new ScriptError(Global.GetString(typeof(BackupDeviceEditForm), "Missing Name"),
                    Global.GetString(typeof(BackupDeviceEditForm), "You must specify a BackupDevice name"),
                    doePageGeneral,
                    bdcBackupDevice.MissingNameExceptionPlace,
                    null);

                errorProvider.SetError(bdcBackupDevice.MissingNameExceptionPlace, error.Description);
                script.Errors.Add(error);
            }

            // An empty path is reported as a file error for any device type other than Tape.
            if (string.IsNullOrEmpty(m_deviceproperties.Path) && m_deviceproperties.DeviceType != EnumDeviceType.Tape)
            {
                error = new ScriptError(Global.GetString(typeof(BackupDeviceEditForm), "Invalid Path"),
                    Global.GetString(typeof(BackupDeviceEditForm), "File to path is empty"),
                    doePageGeneral,
                    bdcBackupDevice.PropertyGridBackupDevice,
                    "PathFile");

                errorProvider.SetError(btnpath, error.Description);
                script.Errors.Add(error);
            }

            // An empty path is also reported as a tape error for any type other than Disk; both
            // checks mark btnpath, so when both apply, the later message replaces the earlier one
            // on the icon.
            if (string.IsNullOrEmpty(m_deviceproperties.Path) && m_deviceproperties.DeviceType != EnumDeviceType.Disk)
            {
                error = new ScriptError(Global.GetString(typeof(BackupDeviceEditForm), "Invalid Tape"),
                    Global.GetString(typeof(BackupDeviceEditForm), "Tape to path is empty"),
                    doePageGeneral,
                    bdcBackupDevice.PropertyGridBackupDevice,
                    "PathTape");

                errorProvider.SetError(btnpath, error.Description);
                script.Errors.Add(error);
            }

            // Valid only when neither check added an error.
            return script.Errors.Count <= 0;
        }	
        #endregion
    }
    #endregion
}
