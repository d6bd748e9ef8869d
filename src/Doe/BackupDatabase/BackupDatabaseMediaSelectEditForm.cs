/*
 * Modal dialog for choosing a backup destination, editing a BackupDatabaseMediaSelectProperties
 * object in a property grid that callers read through MediaSelectProperties. OK closes with
 * DialogResult.OK only when the destination is filled in; otherwise an inline error panel appears.
 * The panel's visibility is re-evaluated each time the properties raise OnPropertiesSet. New
 * Device opens the backup device editor in create mode and, on OK, refreshes the cached device
 * list and selects the new device.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Quest.Toad.Controls;
using Quest.Toad.Gui;
using Quest.Toad.SqlServer;
using Quest.Toad.SqlServer.Doe.BackupDevice;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.BackupDevice;
using Quest.Toad.SqlServer.Trl.RestoreDatabase;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.BackupDatabase
{
	public class BackupDatabaseMediaSelectEditForm : BaseModalForm
	{
		private System.ComponentModel.IContainer components = null;

		private BasePropertyGrid basePropertyOptionsMedia;

		private SimpleButton btnOK;

		private SimpleButton btnCancel;

		private SimpleButton btnNewDevice;

		private Panel m_errorPanel;

		private Label m_lblMIssingFileName;

		private PictureBox m_errorPictureBox;

		private ITrl _trl;

		private BackupDatabaseMediaSelectProperties _mediaSelectProperties;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BackupDatabaseMediaSelectEditForm));
			this.btnOK = new SimpleButton();
			this.btnCancel = new SimpleButton();
			this.btnNewDevice = new SimpleButton();
			this.m_errorPanel = new Panel();
			this.m_errorPictureBox = new PictureBox();
			this.m_lblMIssingFileName = new Label();
			this.basePropertyOptionsMedia = new BasePropertyGrid();
			this.m_errorPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.m_errorPictureBox).BeginInit();
			base.SuspendLayout();
			base.globalImageListManager.SetGlobalImages(base.toolTip, null);
			resources.ApplyResources(this.btnOK, "btnOK");
			base.globalImageListManager.SetGlobalImages(this.btnOK, null);
			base.helpTopicProvider.SetHelpFile(this.btnOK, string.Empty);
			base.helpTopicProvider.SetHelpTopic(this.btnOK, string.Empty);
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += btnOK_Click;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = DialogResult.Cancel;
			base.globalImageListManager.SetGlobalImages(this.btnCancel, null);
			base.helpTopicProvider.SetHelpFile(this.btnCancel, string.Empty);
			base.helpTopicProvider.SetHelpTopic(this.btnCancel, string.Empty);
			this.btnCancel.Name = "btnCancel";
			resources.ApplyResources(this.btnNewDevice, "btnNewDevice");
			base.globalImageListManager.SetGlobalImages(this.btnNewDevice, null);
			base.helpTopicProvider.SetHelpFile(this.btnNewDevice, string.Empty);
			base.helpTopicProvider.SetHelpTopic(this.btnNewDevice, string.Empty);
			this.btnNewDevice.Name = "btnNewDevice";
			this.btnNewDevice.Click += btnNewDevice_Click;
			this.m_errorPanel.Controls.Add(this.m_errorPictureBox);
			this.m_errorPanel.Controls.Add(this.m_lblMIssingFileName);
			this.m_errorPanel.ForeColor = System.Drawing.Color.Black;
			base.helpTopicProvider.SetHelpFile(this.m_errorPanel, string.Empty);
			base.helpTopicProvider.SetHelpTopic(this.m_errorPanel, string.Empty);
			resources.ApplyResources(this.m_errorPanel, "m_errorPanel");
			this.m_errorPanel.Name = "m_errorPanel";
			base.helpTopicProvider.SetHelpFile(this.m_errorPictureBox, string.Empty);
			base.helpTopicProvider.SetHelpTopic(this.m_errorPictureBox, string.Empty);
			resources.ApplyResources(this.m_errorPictureBox, "m_errorPictureBox");
			this.m_errorPictureBox.Name = "m_errorPictureBox";
			this.m_errorPictureBox.TabStop = false;
			resources.ApplyResources(this.m_lblMIssingFileName, "m_lblMIssingFileName");
			base.globalImageListManager.SetGlobalImages(this.m_lblMIssingFileName, null);
			base.helpTopicProvider.SetHelpFile(this.m_lblMIssingFileName, string.Empty);
			base.helpTopicProvider.SetHelpTopic(this.m_lblMIssingFileName, string.Empty);
			this.m_lblMIssingFileName.Name = "m_lblMIssingFileName";
			resources.ApplyResources(this.basePropertyOptionsMedia, "basePropertyOptionsMedia");
			base.helpTopicProvider.SetHelpFile(this.basePropertyOptionsMedia, string.Empty);
			base.helpTopicProvider.SetHelpTopic(this.basePropertyOptionsMedia, string.Empty);
			this.basePropertyOptionsMedia.Name = "basePropertyOptionsMedia";
			this.basePropertyOptionsMedia.PropertySort = PropertySort.Categorized;
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			base.Controls.Add(this.m_errorPanel);
			base.Controls.Add(this.btnNewDevice);
			base.Controls.Add(this.btnCancel);
			base.Controls.Add(this.btnOK);
			base.Controls.Add(this.basePropertyOptionsMedia);
			base.Name = "BackupDatabaseMediaSelectEditForm";
			this.m_errorPanel.ResumeLayout(performLayout: false);
			this.m_errorPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.m_errorPictureBox).EndInit();
			base.ResumeLayout(performLayout: false);
		}

		public BackupDatabaseMediaSelectEditForm(ITrl trl, EnumBackupDeviceType _backupDeviceType)
		{
			this.InitializeComponent();
			this._trl = trl;
			// Hidden until PressOk or a property change finds the destination incomplete.
			this.m_errorPanel.Visible = false;
			this.btnOK.Text = Global.GetString(typeof(BackupDatabaseMediaSelectEditForm), "&OK");
			this.btnCancel.Text = Global.GetString(typeof(BackupDatabaseMediaSelectEditForm), "Cancel");
			this.btnNewDevice.Text = Global.GetString(typeof(BackupDatabaseMediaSelectEditForm), "&New Device");
			this.Text = Global.GetString(typeof(BackupDatabaseMediaSelectEditForm), "Select Backup Destination");
			this._mediaSelectProperties = new BackupDatabaseMediaSelectProperties(trl, _backupDeviceType);
			this._mediaSelectProperties.OnPropertiesSet += _mediaSelectProperties_OnPropertiesSet;
			this.basePropertyOptionsMedia.SelectedObject = this._mediaSelectProperties;
			this.m_errorPictureBox.Image = GlobalImageListManager.ImageList.Images[199];
			this.m_errorPanel.BackColor = System.Drawing.Color.FromArgb(247, 245, 241);
			base.helpTopicProvider.SetHelpFile(this, "TS20.chm");
			base.helpTopicProvider.SetHelpTopic(this, "Databases/Add_Backup_Devices.htm");
		}

		public BackupDatabaseMediaSelectProperties MediaSelectProperties
		{
			get
			{
				return this._mediaSelectProperties;
			}
		}

		private void PressOk()
		{
			// InvalidateField returns true when the destination is valid, despite its name.
			if (this.InvalidateField())
			{
				base.DialogResult = DialogResult.OK;
				Close();
				return;
			}
			// The message follows the media type, so a device selection and a file entry report
			// different missing items.
			if (this._mediaSelectProperties.BackupMediaType == EnumBackupMedia.BackupDevice)
			{
				this.m_lblMIssingFileName.Text = "Missing Backup Device";
			}
			else
			{
				this.m_lblMIssingFileName.Text = "Missing File Name";
			}
			this.m_errorPanel.Visible = true;
		}

		private bool InvalidateField()
		{
			// Valid when device media has a device selected, or any other media type has a
			// non-empty name; for example file media with an empty name gives false and PressOk
			// shows "Missing File Name".
			if ((this._mediaSelectProperties.BackupMediaType == EnumBackupMedia.BackupDevice && this._mediaSelectProperties.DevicesBrowsable != null) || (this._mediaSelectProperties.BackupMediaType != EnumBackupMedia.BackupDevice && !string.IsNullOrEmpty(this._mediaSelectProperties.MediaName)))
			{
				return true;
			}
			return false;
		}

		private void _mediaSelectProperties_OnPropertiesSet(object sender, EventArgs e)
		{
			// Runs after every property change, so the panel disappears as soon as the missing
			// value is supplied.
			this.m_errorPanel.Visible = !this.InvalidateField();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			this.PressOk();
		}

		private void btnNewDevice_Click(object sender, EventArgs e)
		{
			BackupDeviceEditForm backupDevice = null;
			try
			{
				backupDevice = new BackupDeviceEditForm(this._trl);
				backupDevice.ActionType = EnumActionType.Create;
				if (backupDevice.ShowDialog() == DialogResult.OK)
				{
					// Invalidates the cached device list under this Trl's location so the newly
					// created device can be listed.
					new RestoreDatabaseDevicesListTrl(this._trl.Location + "/RESTOREDATABASEDEVICESLIST", this._trl.Connection).InvalidateCache();
					BackupDeviceTrl backupDeviceTrl = BackupDeviceTrl.GetBackupDeviceTrl(this._trl.Connection, this._trl.Parser.Schema, backupDevice.Properties.Name, backupDevice.Properties.Path);
					// Selecting the new device fills DevicesBrowsable, which satisfies the device
					// check in InvalidateField when device media is chosen.
					this._mediaSelectProperties.DevicesBrowsable = backupDeviceTrl;
				}
			}
			finally
			{
				// The device editor is disposed whether it was confirmed, cancelled or failed.
				backupDevice?.Dispose();
			}
		}
	}
}
