/*
 * Provides a modal dialog where the user marks backup devices to use, and a class that reads the
 * media header and file list of one backup file or device over the connection. The form wraps the
 * device list it is given in RestoreDatabaseSelectDevicesProperties and binds that object's
 * ListDevices to the grid. It then copies a four-column layout from a template view onto the
 * grid's main view. OK or Enter closes the form with DialogResult.OK, after which the caller reads
 * ListSelectDevices. RestoreDatabaseDeviceContentsProperties.FillProperties first tries native
 * backup queries and, if LiteSpeed is installed, retries with LiteSpeed queries, reporting the
 * outcome through its return value and an error message.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Trl;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Utils;
using Quest.Toad.SqlServer.Doe.BackupDevice;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
	/// <summary>
	/// The dialog's selection lives in _selectSourceProperties, which Initialize creates, so its
	/// properties are meaningful only once the constructor has finished.
	/// </summary>
	public class RestoreDatabaseSelectDevicesEditForm : BaseFormModal
	{
		#region Fields (11) 

		/// <summary>
		/// Live main view of gridSourceList, fetched again on every ActivationGridSourceList call.
		/// </summary>
		private DevExpress.XtraGrid.Views.Grid.GridView _gridSourseList;
		/// <summary>
		/// Template view that only carries column definitions; its layout is copied onto
		/// _gridSourseList, and Dispose releases it.
		/// </summary>
		private DevExpress.XtraGrid.Views.Grid.GridView _origGridSourseList;
		private ITrl _trl;
		/// <summary>
		/// Input list as supplied by the caller; Initialize wraps it again each time it runs.
		/// </summary>
		private List<RestoreDatabaseBackupMediaDeviceProperties> _listDevices;
		RestoreDatabaseSelectDevicesProperties _selectSourceProperties;
		private System.ComponentModel.IContainer components = null;
		private DevExpress.XtraEditors.SimpleButton btnOK;
		private DevExpress.XtraEditors.SimpleButton btnCancel;
		private DevExpress.XtraEditors.LabelControl lblTextInfo;
		private DevExpress.XtraEditors.SimpleButton btnNewDevice;
		private BaseGridControl gridSourceList;

		#endregion Fields 

		#region Properties (2) 

		/// <summary>
		/// Reads through the current properties object, so it reflects the Use ticks made in the
		/// grid rather than _listDevices directly.
		/// </summary>
		public List<RestoreDatabaseBackupMediaDeviceProperties> ListSelectDevices
		{
			get { return _selectSourceProperties.ListSelectDevices; }
		}

		/// <summary>
		/// Replacing this list does not rebind the grid; the new list is shown only when Initialize
		/// next runs, for example after a device is added.
		/// </summary>
		public List<RestoreDatabaseBackupMediaDeviceProperties> ListDevices
		{
			get { return _listDevices; }
			set { _listDevices = value; }
		}

		#endregion Properties 

		#region Constructors (1) 

		/// <summary>
		/// Sets the localized captions first, then stores the arguments, because Initialize needs
		/// both _trl and _listDevices before it can build the grid source.
		/// </summary>
		public RestoreDatabaseSelectDevicesEditForm(ITrl trl, List<RestoreDatabaseBackupMediaDeviceProperties> listDevices)
		{
			InitializeComponent();
			lblTextInfo.Text = Global.GetString(typeof(RestoreDatabaseSelectDevicesEditForm), "Select device that containts the backup.");
			this.Text = Global.GetString(typeof(RestoreDatabaseSelectDevicesEditForm), "Select Backup Device");
            btnOK.Text = Global.GetString(typeof(RestoreDatabaseSelectDevicesEditForm), "&OK");
            btnCancel.Text = Global.GetString(typeof(RestoreDatabaseSelectDevicesEditForm), "Cancel");
			btnNewDevice.Text = Global.GetString(typeof(RestoreDatabaseSelectDevicesEditForm), "&New");

			// Enter reaching the form's KeyPress event behaves like the OK button; Cancel needs no
			// handler because the designer gives btnCancel DialogResult.Cancel.
			this.KeyPress += new KeyPressEventHandler(RestoreDatabaseSelectDevicesEditForm_KeyPress);
			this.KeyEscapePressed += new KeyPressedEventHandler(RestoreDatabaseSelectDevicesEditForm_KeyEscapePressed);		
			
			_trl = trl;
			_listDevices = listDevices;
			
			Initialize();
		}

		#endregion Constructors 

		#region Methods (10) 

		// Private Methods (9) 

		private void RestoreDatabaseSelectDevicesEditForm_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Compares the typed character with the Enter key code cast to char, which is the
			// carriage-return character.
			if (e.KeyChar == (char)Keys.Enter)
				PressOk();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			PressOk();
		}

		private void RestoreDatabaseSelectDevicesEditForm_KeyEscapePressed(object source, EventArgs arg)
		{
		}

		/// <summary>
		/// Builds a new properties object over the same input list and rebinds it, so any earlier
		/// Use ticks held by the previous object are not carried over.
		/// </summary>
		private void Initialize()
		{
			_selectSourceProperties = new RestoreDatabaseSelectDevicesProperties(_trl, _listDevices);			
			gridSourceList.DataSource = _selectSourceProperties.ListDevices;
			ActivationGridSourceList();
		}

		/// <summary>
		/// Defines the columns on a fresh template view and copies them onto the live view with
		/// SynchronizeData; only the Use column can be edited, and the other three are display
		/// only.
		/// </summary>
		private void ActivationGridSourceList()
		{
			_gridSourseList = (DevExpress.XtraGrid.Views.Grid.GridView)gridSourceList.GridControl.MainView;
			_gridSourseList.OptionsBehavior.Editable = true;
			_gridSourseList.SynchronizeData(_origGridSourseList);
            // A new template is built on every call, so the column setup below is repeated in full
            // each time Initialize runs.
            _origGridSourseList = new GridView();
            _origGridSourseList.Columns.AddRange(new GridColumn[] { new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn(), });
            GridColumn col;

            col = _origGridSourseList.Columns[0];
            col.FieldName = "Use";
            col.Caption = Global.GetString(typeof(RestoreDatabaseSelectDevicesEditForm), "Use");
            col.VisibleIndex = 0;
            SetColumnOptions(col, false);
            // This has to follow SetColumnOptions, which always sets AllowSize to true; in the
            // reverse order the Use column could be resized despite its fixed 60-pixel width.
            col.OptionsColumn.AllowSize = false;
            col.OptionsColumn.FixedWidth = true;
            col.Width = 60;

            col = _origGridSourseList.Columns[1];
            col.FieldName = "Name";
            col.Caption = Global.GetString(typeof(RestoreDatabaseSelectDevicesEditForm), "Name");
            col.VisibleIndex = 1;
            // Passing true makes the column read-only and turns off AllowEdit, so Name, Type and
            // Status cannot be edited.
            SetColumnOptions(col, true);

            col = _origGridSourseList.Columns[2];
            col.FieldName = "TypeDevice";
            col.Caption = Global.GetString(typeof(RestoreDatabaseSelectDevicesEditForm), "Type");
            col.VisibleIndex = 2;
            SetColumnOptions(col, true);

            col = _origGridSourseList.Columns[3];
            col.FieldName = "Status";
            col.Caption = Global.GetString(typeof(RestoreDatabaseSelectDevicesEditForm), "Status");
            col.VisibleIndex = 3;
            SetColumnOptions(col, true);

			// The layout is copied only once all four columns are configured, because the live
			// view receives the template's state as it stands at this call.
			_gridSourseList.SynchronizeData(_origGridSourseList);
            // Single-row selection with whole-row highlighting; choices are made through the Use
            // checkbox, not by selecting several rows.
            _gridSourseList.OptionsSelection.MultiSelect = false;
			_gridSourseList.OptionsSelection.EnableAppearanceFocusedCell = false;
            _gridSourseList.OptionsSelection.EnableAppearanceFocusedRow = true;

			_gridSourseList.OptionsBehavior.Editable = true;
		}

		/// <summary>
		/// readOnly and AllowEdit are kept as opposites; for example, false leaves the column
		/// editable. Grouping, merging and sorting are allowed and filtering is turned off.
		/// </summary>
		private static void SetColumnOptions(GridColumn gc, bool readOnly)
		{
			gc.OptionsColumn.ReadOnly = readOnly;
			gc.OptionsColumn.AllowEdit = !readOnly;
			gc.OptionsColumn.AllowSize = true;
			gc.OptionsColumn.AllowGroup = DefaultBoolean.True;
			gc.OptionsColumn.AllowMerge = DefaultBoolean.True;
			gc.OptionsFilter.AllowAutoFilter = false;
			gc.OptionsFilter.AllowFilter = false;			
			gc.OptionsColumn.AllowSort = DefaultBoolean.True;
        }

		/// <summary>
		/// Shared by the OK button and the Enter key; setting DialogResult before Close makes
		/// ShowDialog return OK to the caller.
		/// </summary>
		private void PressOk()
		{					
			this.DialogResult = DialogResult.OK;
			this.Close();		
		}

		/// <summary>
		/// Opens the backup-device editor modally and rebuilds the grid only when it returns OK, so
		/// a cancelled edit leaves the current list and ticks alone.
		/// </summary>
		private void btnNewDevice_Click(object sender, System.EventArgs e)
		{			
			BackupDeviceEditForm devForm = null;
			try
			{
				devForm = new BackupDeviceEditForm(_trl);
				if (devForm.ShowDialog() == DialogResult.OK)
				{
					Initialize();
				}
			}
			finally
			{
				if (devForm != null)
				{
					// Runs even when the constructor or ShowDialog throws, as long as the form
					// object was created.
					devForm.Dispose();
				}
			}
		}

		#region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // The template view is not added to components, so it has to be disposed here
                // separately.
                if (_origGridSourseList != null)
                {
                    _origGridSourseList.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.lblTextInfo = new DevExpress.XtraEditors.LabelControl();
            this.btnNewDevice = new DevExpress.XtraEditors.SimpleButton();
            this.gridSourceList = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            ((System.ComponentModel.ISupportInitialize)(this.gridSourceList)).BeginInit();
            this.SuspendLayout();
            this.globalImageListManager.SetGlobalImages(this.toolTip, null);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(76, 172);
            this.globalImageListManager.SetGlobalImages(this.btnOK, null);
            this.helpTopicProvider.SetHelpFile(this.btnOK, "");
            this.helpTopicProvider.SetHelpTopic(this.btnOK, "");
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(76, 22);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "&OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.globalImageListManager.SetGlobalImages(this.btnCancel, null);
            this.helpTopicProvider.SetHelpFile(this.btnCancel, "");
            this.helpTopicProvider.SetHelpTopic(this.btnCancel, "");
            this.btnCancel.Location = new System.Drawing.Point(160, 172);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(76, 22);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // lblTextInfo
            // 
            this.helpTopicProvider.SetHelpFile(this.lblTextInfo, "");
            this.helpTopicProvider.SetHelpTopic(this.lblTextInfo, "");
            this.lblTextInfo.Location = new System.Drawing.Point(8, 8);
            this.lblTextInfo.Name = "lblTextInfo";
            this.lblTextInfo.Size = new System.Drawing.Size(75, 14);
            this.lblTextInfo.TabIndex = 5;
            this.lblTextInfo.Text = "labelControl1";
            // 
            // btnNewDevice
            // 
            this.globalImageListManager.SetGlobalImages(this.btnNewDevice, null);
            this.helpTopicProvider.SetHelpFile(this.btnNewDevice, "");
            this.helpTopicProvider.SetHelpTopic(this.btnNewDevice, "");
            this.btnNewDevice.Location = new System.Drawing.Point(244, 172);
            this.btnNewDevice.Name = "btnNewDevice";
            this.btnNewDevice.Size = new System.Drawing.Size(76, 22);
            this.btnNewDevice.TabIndex = 48;
            this.btnNewDevice.Text = "&New";
            this.btnNewDevice.Visible = false;
            this.btnNewDevice.Click += new System.EventHandler(this.btnNewDevice_Click);
            // 
            // gridSourceList
            // 
            this.gridSourceList.AllowGroup = Quest.Toad.Grid.SettingOverride.btnTrue;
            this.gridSourceList.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridSourceList.ConfirmationRowDeletion = false;
            this.gridSourceList.Connection = null;
            this.gridSourceList.Editable = true;
            this.helpTopicProvider.SetHelpFile(this.gridSourceList, "");
            this.helpTopicProvider.SetHelpTopic(this.gridSourceList, "");
            this.gridSourceList.Location = new System.Drawing.Point(8, 32);
            this.gridSourceList.Name = "gridSourceList";
            this.gridSourceList.ShowContextMenu = false;
            this.gridSourceList.ShowNavigatorPanelEditButtons = true;
            this.gridSourceList.Size = new System.Drawing.Size(312, 132);
            this.gridSourceList.TabIndex = 49;
            this.gridSourceList.UseEmbeddedNavigator = false;
            // 
            // RestoreDatabaseSelectDevicesEditForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(326, 204);
            this.Controls.Add(this.gridSourceList);
            this.Controls.Add(this.btnNewDevice);
            this.Controls.Add(this.lblTextInfo);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "RestoreDatabaseSelectDevicesEditForm";
            this.Opacity = 1D;
            this.Text = "Select Backup Device";
            ((System.ComponentModel.ISupportInitialize)(this.gridSourceList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

		#endregion Methods 
    }

    /// <summary>
    /// Pairs a name with a Use flag; the constructor sets Use to true, so every new entry starts
    /// out selected.
    /// </summary>
    public class RestoreDatabaseProcessorProperties
    {
        #region Fields (2) 

        private string _nameProcessor;
        private bool _use;

        #endregion Fields 

        #region Constructors (1) 

        public RestoreDatabaseProcessorProperties(string name)
        {
            _nameProcessor = name;
            _use = true;
        }

        #endregion Constructors 

        #region Properties (2) 

        public string NameProcessor
        {
            get { return _nameProcessor; }
            set { _nameProcessor = value; }
        }

        public bool Use
        {
            get { return _use; }
            set { _use = value; }
        }

        #endregion Properties 
    }

    /// <summary>
    /// Loads what one backup medium holds: media header details into BackupMediaProperties and the
    /// contained backup sets into ListSourceFile, both filled by FillProperties.
    /// </summary>
    public sealed class RestoreDatabaseDeviceContentsProperties
    {
        /// <summary>
        /// The header object is created here, so BackupMediaProperties is never null before
        /// FillProperties runs; ListSourceFile stays null until a file query succeeds.
        /// </summary>
        public RestoreDatabaseDeviceContentsProperties(ITrl trl, RestoreDatabaseBackupMediaSourceProperties mediaSourceProperties, bool lsInstall)
        {
            _lsInstall = lsInstall;
            _backupMediaProperties = new RestoreDatabaseBackupMediaProperties();
            _trl = trl;
            _mediaSourceProperties = mediaSourceProperties;
        }

        #region Fields (5) 

        private ITrl _trl;
        private bool _lsInstall;
        RestoreDatabaseBackupMediaSourceProperties _mediaSourceProperties;
        RestoreDatabaseBackupMediaProperties _backupMediaProperties;
        /// <summary>
        /// Set only by a successful source-file query, so it keeps its earlier value when
        /// FillProperties returns false.
        /// </summary>
        List<RestoreDatabaseSourceProperties> _listSourceFile;

        #endregion Fields 

        #region Methods (1) 

        // Public Methods (1) 

        public bool FillProperties(out string errorMessage)
        {
            errorMessage = string.Empty;

            // Only a plain file or a named backup device can be read;
            // any other media type fails at once, before any query runs, and leaves the lists
            // unset.
            if ((_mediaSourceProperties.MediaType != Quest.Toad.SqlServer.Doe.Common.Enums.EnumBackupMedia.File) &&
                (_mediaSourceProperties.MediaType != Quest.Toad.SqlServer.Doe.Common.Enums.EnumBackupMedia.BackupDevice))
            {
                errorMessage = Global.GetString(typeof(RestoreDatabaseDeviceContentsProperties), "Invalid media type. Backup file or backup device expecting");
                return false;
            }

            // Stays true unless one of the file-list queries succeeds; the header query alone
            // never clears it.
            bool error = true;

            switch (_mediaSourceProperties.MediaType)
            {
                // The header query looks a device up by Name, whereas the File branch passes Path;
                // the script call uses false as its second argument here and true in the File
                // branch.
                case Quest.Toad.SqlServer.Doe.Common.Enums.EnumBackupMedia.BackupDevice:
                    {
                        try
                        {
                            // Header failures are swallowed so that the file list can still be
                            // read; the media fields then keep whatever values they already had.
                            try
                            {
                                Quest.Toad.SqlServer.Trl.RestoreDatabase.RestoreDatabaseDeviceInfoTrl info =
                                    Quest.Toad.SqlServer.Trl.RestoreDatabase.RestoreDatabaseDeviceInfoTrl.GetRestoreDatabaseDeviceInfoTrl(_mediaSourceProperties.Name, _trl.Connection);

                                _backupMediaProperties.Name = info.NameMedia;
                                _backupMediaProperties.Created = info.Created;
                                _backupMediaProperties.Description = info.MediaDescription;
                                _backupMediaProperties.MediaSequence = info.MediaSequence;
                                _backupMediaProperties.MediaFamilyCount = info.MediaFamilyCount;
                            }
                            catch
                            {
                            }

                            // A failure here, or in building the script, skips error = false and
                            // goes to the outer catch, which may retry with the LiteSpeed query.
                            Quest.Toad.SqlServer.Trl.RestoreDatabase.RestoreDatabaseSourceFileDeviceInfoTrl info2 =
                                Quest.Toad.SqlServer.Trl.RestoreDatabase.RestoreDatabaseSourceFileDeviceInfoTrl.GetRestoreDatabaseSourceFileInfoTrl(RestoreDatabaseSettingsProperties.GetScriptForMediaFileOrDevice(_mediaSourceProperties, false, false), _trl.Connection);

                            _listSourceFile = info2.SourseInfo;

                            // The backup type is recorded only after the file list has loaded, so
                            // it always matches the query that succeeded.
                            _backupMediaProperties.TypeBackup = Global.GetString(typeof(RestoreDatabaseDeviceContentsProperties), "Native backup");
                            error = false;
                        }
                        catch
                        {
                            // The LiteSpeed retry uses the same script call with its third
                            // argument set to true and also passes Path; if it fails too, error
                            // stays true.
                            if (_lsInstall)
                            {
                                try
                                {
                                    Quest.Toad.SqlServer.Trl.RestoreDatabase.RestoreDatabaseSourceFileDeviceInfoLSTrl info2 =
                                       Quest.Toad.SqlServer.Trl.RestoreDatabase.RestoreDatabaseSourceFileDeviceInfoLSTrl.GetRestoreDatabaseSourceFileDeviceInfoLSTrl
                                       (RestoreDatabaseSettingsProperties.GetScriptForMediaFileOrDevice(_mediaSourceProperties, false, true), _mediaSourceProperties.Path, _trl.Connection);

                                    _listSourceFile = info2.SourseInfo;
                                    _backupMediaProperties.TypeBackup = Global.GetString(typeof(RestoreDatabaseDeviceContentsProperties), "LiteSpeed backup");
                                    error = false;
                                }
                                catch
                                {
                                }
                            }
                        }
                        
                        break;
                    }
                // Same sequence as the device branch, except that the outer catch only handles
                // SqlException, so any other exception leaves FillProperties unhandled.
                case Quest.Toad.SqlServer.Doe.Common.Enums.EnumBackupMedia.File:
                    {
                        try
                        {
                            try
                            {
                                Quest.Toad.SqlServer.Trl.RestoreDatabase.RestoreDatabaseFileInfoTrl info =
                                    Quest.Toad.SqlServer.Trl.RestoreDatabase.RestoreDatabaseFileInfoTrl.GetRestoreDatabaseFileInfoTrl(_mediaSourceProperties.Path, _trl.Connection);

                                _backupMediaProperties.Name = info.NameMedia;
                                _backupMediaProperties.Created = info.Created;
                                _backupMediaProperties.Description = info.MediaDescription;
                                _backupMediaProperties.MediaSequence = info.MediaSequence;
                                _backupMediaProperties.MediaFamilyCount = info.MediaFamilyCount;
                            }
                            catch
                            {
                            }
                            
                            // The script is built with true as its second argument for a file and
                            // false as its third for a native read.
                            Quest.Toad.SqlServer.Trl.RestoreDatabase.RestoreDatabaseSourceFileDeviceInfoTrl info2 =
                                Quest.Toad.SqlServer.Trl.RestoreDatabase.RestoreDatabaseSourceFileDeviceInfoTrl.GetRestoreDatabaseSourceFileInfoTrl(RestoreDatabaseSettingsProperties.GetScriptForMediaFileOrDevice(_mediaSourceProperties,true,false), _trl.Connection);

                            _listSourceFile = info2.SourseInfo;
                            _backupMediaProperties.TypeBackup = Global.GetString(typeof(RestoreDatabaseDeviceContentsProperties), "Native backup");
                            error = false;
                            // Leaves the switch straight away on success, with the same effect as
                            // the break at the end of the case.
                            break;
                        }
                        catch (System.Data.SqlClient.SqlException)
                        {
                            // Reached only through a SqlException; without LiteSpeed installed,
                            // the failure just leaves error set.
                            if (_lsInstall)
                            {
                                try
                                {
                                    Quest.Toad.SqlServer.Trl.RestoreDatabase.RestoreDatabaseSourceFileDeviceInfoLSTrl info2 =
                                       Quest.Toad.SqlServer.Trl.RestoreDatabase.RestoreDatabaseSourceFileDeviceInfoLSTrl.GetRestoreDatabaseSourceFileDeviceInfoLSTrl
                                       (RestoreDatabaseSettingsProperties.GetScriptForMediaFileOrDevice(_mediaSourceProperties, true, true), _mediaSourceProperties.Path, _trl.Connection);

                                    _listSourceFile = info2.SourseInfo;
                                    _backupMediaProperties.TypeBackup = Global.GetString(typeof(RestoreDatabaseDeviceContentsProperties), "LiteSpeed backup");
                                    error = false;
                                }
                                catch
                                {
                                }
                            }
                        }
                        
                        break;
                    }
            }

            if (error)
            {
                // Both messages use Path, including for a backup device. The longer message covers
                // the case where LiteSpeed is not installed and the file may be a LiteSpeed
                // backup.
                if (_lsInstall)
                {
                    errorMessage = Global.GetString(typeof(RestoreDatabaseDeviceContentsProperties),
                        "Backup header cannot be read from '{0}'.", _mediaSourceProperties.Path);
                }
                else
                {
                    errorMessage = Global.GetString(typeof(RestoreDatabaseDeviceContentsProperties),
                        "Backup header cannot be read from '{0}'. The file could be LiteSpeed backup file. The SQL Server you are trying to restore backup doesn't have LiteSpeed installed. The file will be excluded from the restore list.", _mediaSourceProperties.Path);
                }
            }

            // True only when a file list was loaded; errorMessage is empty in that case and filled
            // whenever false is returned.
            return (!error);
        }

        #endregion Methods 

        #region Properties (2) 

        /// <summary>
        /// Null until the first successful FillProperties unless a caller sets it; a failed call
        /// does not clear it.
        /// </summary>
        public List<RestoreDatabaseSourceProperties> ListSourceFile
        {
            get { return _listSourceFile; }
            set { _listSourceFile = value; }
        }

        /// <summary>
        /// Header fields are filled on a best-effort basis, so after a successful FillProperties
        /// they may still hold values set at construction time.
        /// </summary>
        public RestoreDatabaseBackupMediaProperties BackupMediaProperties
        {
            get { return _backupMediaProperties; }
            set { _backupMediaProperties = value; }
        }

        #endregion Properties 
    }
}
