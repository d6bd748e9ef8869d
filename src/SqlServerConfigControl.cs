/*
 * A settings page for SQL Server options. The constructor copies values from the SqlServerSettings
 * singleton into the editors, and SaveConfig writes the editors back into that same instance. The
 * two backup-interval spin editors are enabled only while the backup-checking box is ticked. The
 * ODBC driver picker is shown, filled and saved only when MapValidation.IsAnalystsApp() returns
 * true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Quest.Toad.Controls;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.Settings;
using Quest.Toad.SqlServer;
using Quest.Toad.Util;
using Quest.Toad.Map;

namespace Quest.Toad.SqlServer
{
	public sealed class SqlServerConfigControl : ConfigControl
	{
		private DevExpress.XtraEditors.CheckEdit cedShowSystemObjects;
        private DevExpress.XtraEditors.CheckEdit cedShowNestedDeps;
        private DevExpress.XtraEditors.ButtonEdit newConnectionScript;
		private DevExpress.XtraEditors.CheckEdit newConnectionScriptCheck;
		private OpenFileDialog openFileDialog;
		private DevExpress.XtraEditors.GroupControl outputGroup;
		private ToadLabel outputMinimumClassLabel;
		private ToadSpinEdit outputMinimumClass;
		private DevExpress.XtraEditors.TextEdit outputFormat;
		private ToadLabel outputFormatLabel;
		private ToadLabel lblBatchSeparator;
		private DevExpress.XtraEditors.TextEdit txtBatchSeparator;
		private DevExpress.XtraEditors.CheckEdit cedShowOwner;
        private DevExpress.XtraEditors.CheckEdit cedEnableDbBackupChecking;
        private Label lblChangeStatus;
        private Quest.Toad.Controls.ToadSpinEdit speBackupDays;
        private Label lblDays;
        private Quest.Toad.Controls.ToadSpinEdit speBackupHours;
        private Label lblHours;
        private Quest.Toad.Controls.ToadLabel toadLabelDefaultOdbcDriver;
        private Quest.Toad.ConnectionManager.OdbcDriversCombo odbcDriversCombo1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SqlServerConfigControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
            // The label text comes from Global.GetString, keyed by this class's type and the
            // English text. In the C# literal, each "\\n" is a backslash followed by n, not a
            // newline character.
            outputFormatLabel.Text = Global.GetString(typeof(SqlServerConfigControl),
				"Specify the format of every output line. Every character is literal except " +
				"% which can then be followed by any of the following characters to specify " +
				"different parts of the message. " +
				"Any other character following the % will be literal.\\n" +
				"%m Actual message.\\n" +
				"%l Line number where message was generated.\\n" +
				"%c Class of generated message (0 to 25).\\n" +
				"%n Number specifying error.\\n" +
				"%p Procedure where the message was generated.\\n" +
				"%s State of message.\\n" +
				"%a Inserts a \':\' if previous part was not empty.");


			// SaveConfig writes to this same singleton, so edits made on the page reach the
			// settings only when SaveConfig runs.
			SqlServerSettings settings = SqlServerSettings.Instance;

			cedShowSystemObjects.Checked = settings.ShowSystemObjects;
			cedShowNestedDeps.Checked = settings.ShowNestedDependencies;

			newConnectionScriptCheck.Checked = settings.NewConnectionScriptEnabled;
			newConnectionScript.EditValue = settings.NewConnectionScript;
			
			outputMinimumClass.EditValue = settings.OutputMinClass;

			outputFormat.EditValue = settings.OutputFormat;
			
			txtBatchSeparator.Text = settings.BatchSeparator;
			cedShowOwner.Checked = settings.ShowOwner;
            cedEnableDbBackupChecking.Checked = settings.EnableDbBackupChecking;
            // The editor's limits are taken from the setting's own range before its value is
            // assigned, so the spin range matches what the setting allows.
            speBackupDays.Properties.MinValue = settings.BackupDaysCheck.MinValue;
            speBackupDays.Properties.MaxValue = settings.BackupDaysCheck.MaxValue;
            speBackupDays.Value = settings.BackupDaysCheck.CurrentValue;
            speBackupHours.Properties.MinValue = settings.BackupHoursCheck.MinValue;
            speBackupHours.Properties.MaxValue = settings.BackupHoursCheck.MaxValue;
            speBackupHours.Value = settings.BackupHoursCheck.CurrentValue;

            // The same check is repeated in SaveConfig, so the driver setting is read and written
            // only when the picker is visible.
            bool showOdbcDriverOption = MapValidation.IsAnalystsApp();
            odbcDriversCombo1.Visible = showOdbcDriverOption;
            toadLabelDefaultOdbcDriver.Visible = showOdbcDriverOption;
            if (showOdbcDriverOption)
            {
                odbcDriversCombo1.SelectedODBCDriver = SqlServerProviderSettings.Instance.DefaultOdbcDriver;
            }

            // CheckedChanged fires only when Checked actually changes. If the stored value equals
            // the box's initial state, the handler never runs, so the enabled state of the spin
            // editors is set explicitly here.
            CheckEnableDbBackupCheckingOption();
		}

		/// <summary>
		/// Save settings
		/// </summary>
		public override void SaveConfig()
		{
			SqlServerSettings settings = SqlServerSettings.Instance;

			settings.ShowSystemObjects = cedShowSystemObjects.Checked;
			settings.ShowNestedDependencies = cedShowNestedDeps.Checked;

			settings.NewConnectionScript = (string)newConnectionScript.EditValue;
			settings.NewConnectionScriptEnabled = newConnectionScriptCheck.Checked;
			
			settings.OutputFormat = (string)outputFormat.EditValue;
			// EditValue is turned into text and parsed back, so a stored 10 becomes "10" and then
			// 10. A null EditValue, or text that int.Parse can't read, throws here.
			settings.OutputMinClass = int.Parse(outputMinimumClass.EditValue.ToString());

			settings.BatchSeparator = txtBatchSeparator.Text;
			settings.ShowOwner = cedShowOwner.Checked;
            settings.EnableDbBackupChecking = cedEnableDbBackupChecking.Checked;
            // The decimal Value is cast to int. IsFloatValue is false for both editors, so whole
            // numbers are expected.
            settings.BackupDaysCheck.CurrentValue = (int)speBackupDays.Value;
            settings.BackupHoursCheck.CurrentValue = (int)speBackupHours.Value;

            // This matches the visibility check in the constructor, so a hidden picker's empty
            // selection never overwrites the stored driver.
            if (MapValidation.IsAnalystsApp())
            {
                SqlServerProviderSettings.Instance.DefaultOdbcDriver = odbcDriversCombo1.SelectedODBCDriver;
            }
		}

		#region Component Designer generated code
		/// <summary>
		/// Only the designer's components container is disposed here. The base class handles the
		/// rest.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (SqlServerConfigControl));
			this.cedShowSystemObjects = new DevExpress.XtraEditors.CheckEdit();
            this.cedShowNestedDeps = new DevExpress.XtraEditors.CheckEdit();
            this.newConnectionScript = new DevExpress.XtraEditors.ButtonEdit();
			this.newConnectionScriptCheck = new DevExpress.XtraEditors.CheckEdit();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.outputGroup = new DevExpress.XtraEditors.GroupControl();
			this.outputFormatLabel = new Quest.Toad.Controls.ToadLabel();
			this.outputFormat = new DevExpress.XtraEditors.TextEdit();
			this.outputMinimumClass = new ToadSpinEdit();
			this.outputMinimumClassLabel = new Quest.Toad.Controls.ToadLabel();
			this.lblBatchSeparator = new Quest.Toad.Controls.ToadLabel();
			this.txtBatchSeparator = new DevExpress.XtraEditors.TextEdit();
			this.cedShowOwner = new DevExpress.XtraEditors.CheckEdit();
            this.cedEnableDbBackupChecking = new DevExpress.XtraEditors.CheckEdit();
            this.lblChangeStatus = new Label();
            this.speBackupDays = new ToadSpinEdit();
            this.lblDays = new Label();
            this.speBackupHours = new ToadSpinEdit();
            this.lblHours = new Label();
            this.toadLabelDefaultOdbcDriver = new Quest.Toad.Controls.ToadLabel();
            this.odbcDriversCombo1 = new Quest.Toad.ConnectionManager.OdbcDriversCombo();
			((System.ComponentModel.ISupportInitialize)(this.cedShowSystemObjects.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cedShowNestedDeps.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.newConnectionScript.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.newConnectionScriptCheck.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.outputGroup)).BeginInit();
			this.outputGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.outputFormat.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.outputMinimumClass.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtBatchSeparator.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cedShowOwner.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cedEnableDbBackupChecking.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.speBackupDays.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.speBackupHours.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.odbcDriversCombo1.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// global::Quest.Toad.SqlServer.SqlServerConfigControl.helpTopicProvider
			// 
			this.helpTopicProvider.SetHelpFile (this.cedShowSystemObjects, "");
			this.helpTopicProvider.SetHelpTopic (this.cedShowSystemObjects, "");
			resources.ApplyResources (this.cedShowSystemObjects, "cedShowSystemObjects");
			this.cedShowSystemObjects.Name = "cedShowSystemObjects";
			this.cedShowSystemObjects.Properties.Caption = resources.GetString ("cedShowSystemObjects.Properties.Caption");
			// 
			// global::Quest.Toad.SqlServer.SqlServerConfigControl.helpTopicProvider
			// 
            this.helpTopicProvider.SetHelpFile(this.cedShowNestedDeps, "");
            this.helpTopicProvider.SetHelpTopic(this.cedShowNestedDeps, "");
            resources.ApplyResources(this.cedShowNestedDeps, "cedShowNestedDeps");
            this.cedShowNestedDeps.Name = "cedShowNestedDeps";
            this.cedShowNestedDeps.Properties.Caption = resources.GetString("cedShowNestedDeps.Properties.Caption");
            // 
			// newConnectionScript
			// 
			resources.ApplyResources (this.newConnectionScript, "newConnectionScript");
			// 
			// global::Quest.Toad.SqlServer.SqlServerConfigControl.helpTopicProvider
			// 
			this.helpTopicProvider.SetHelpFile (this.newConnectionScript, "");
			this.helpTopicProvider.SetHelpTopic (this.newConnectionScript, "");
			this.newConnectionScript.Name = "newConnectionScript";
			this.newConnectionScript.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.newConnectionScript_ButtonClick);
			// 
			// global::Quest.Toad.SqlServer.SqlServerConfigControl.helpTopicProvider
			// 
			this.helpTopicProvider.SetHelpFile (this.newConnectionScriptCheck, "");
			this.helpTopicProvider.SetHelpTopic (this.newConnectionScriptCheck, "");
			resources.ApplyResources (this.newConnectionScriptCheck, "newConnectionScriptCheck");
			this.newConnectionScriptCheck.Name = "newConnectionScriptCheck";
			this.newConnectionScriptCheck.Properties.Caption = resources.GetString ("newConnectionScriptCheck.Properties.Caption");
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "sql";
			resources.ApplyResources (this.openFileDialog, "openFileDialog");
			// 
			// outputGroup
			// 
			this.outputGroup.Controls.Add(this.outputFormatLabel);
			this.outputGroup.Controls.Add(this.outputFormat);
			this.outputGroup.Controls.Add(this.outputMinimumClass);
			this.outputGroup.Controls.Add(this.outputMinimumClassLabel);
			// 
			// global::Quest.Toad.SqlServer.SqlServerConfigControl.helpTopicProvider
			// 
			this.helpTopicProvider.SetHelpFile (this.outputGroup, "");
			this.helpTopicProvider.SetHelpTopic (this.outputGroup, "");
			resources.ApplyResources (this.outputGroup, "outputGroup");
			this.outputGroup.Name = "outputGroup";
			// 
			// outputFormatLabel
			// 
			this.globalImageListManager.SetGlobalImages(this.outputFormatLabel, null);
			// 
			// global::Quest.Toad.SqlServer.SqlServerConfigControl.helpTopicProvider
			// 
			this.helpTopicProvider.SetHelpFile (this.outputFormatLabel, "");
			this.helpTopicProvider.SetHelpTopic (this.outputFormatLabel, "");
			resources.ApplyResources (this.outputFormatLabel, "outputFormatLabel");
			this.outputFormatLabel.Name = "outputFormatLabel";
			// 
			// outputFormat
			// 
			resources.ApplyResources (this.outputFormat, "outputFormat");
			// 
			// global::Quest.Toad.SqlServer.SqlServerConfigControl.helpTopicProvider
			// 
			this.helpTopicProvider.SetHelpFile (this.outputFormat, "");
			this.helpTopicProvider.SetHelpTopic (this.outputFormat, "");
			this.outputFormat.Name = "outputFormat";
			// 
			// outputMinimumClass
			// 
			resources.ApplyResources (this.outputMinimumClass, "outputMinimumClass");
			// 
			// global::Quest.Toad.SqlServer.SqlServerConfigControl.helpTopicProvider
			// 
			this.helpTopicProvider.SetHelpFile (this.outputMinimumClass, "");
			this.helpTopicProvider.SetHelpTopic (this.outputMinimumClass, "");
			this.outputMinimumClass.Name = "outputMinimumClass";
			this.outputMinimumClass.Properties.IsFloatValue = false;
			this.outputMinimumClass.Properties.Mask.EditMask = resources.GetString ("outputMinimumClass.Properties.Mask.EditMask");
			this.outputMinimumClass.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject ("outputMinimumClass.Properties.Mask.MaskType")));
			// 
			// outputMinimumClassLabel
			// 
			this.globalImageListManager.SetGlobalImages(this.outputMinimumClassLabel, null);
			// 
			// global::Quest.Toad.SqlServer.SqlServerConfigControl.helpTopicProvider
			// 
			this.helpTopicProvider.SetHelpFile (this.outputMinimumClassLabel, "");
			this.helpTopicProvider.SetHelpTopic (this.outputMinimumClassLabel, "");
			resources.ApplyResources (this.outputMinimumClassLabel, "outputMinimumClassLabel");
			this.outputMinimumClassLabel.Name = "outputMinimumClassLabel";
			// 
			// lblBatchSeparator
			// 
			this.globalImageListManager.SetGlobalImages(this.lblBatchSeparator, null);
			// 
			// global::Quest.Toad.SqlServer.SqlServerConfigControl.helpTopicProvider
			// 
			this.helpTopicProvider.SetHelpFile (this.lblBatchSeparator, "");
			this.helpTopicProvider.SetHelpTopic (this.lblBatchSeparator, "");
			resources.ApplyResources (this.lblBatchSeparator, "lblBatchSeparator");
			this.lblBatchSeparator.Name = "lblBatchSeparator";
			// 
			// txtBatchSeparator
			// 
			resources.ApplyResources (this.txtBatchSeparator, "txtBatchSeparator");
			// 
			// global::Quest.Toad.SqlServer.SqlServerConfigControl.helpTopicProvider
			// 
			this.helpTopicProvider.SetHelpFile (this.txtBatchSeparator, "");
			this.helpTopicProvider.SetHelpTopic (this.txtBatchSeparator, "");
			this.txtBatchSeparator.Name = "txtBatchSeparator";
			// 
			// global::Quest.Toad.SqlServer.SqlServerConfigControl.helpTopicProvider
			// 
			this.helpTopicProvider.SetHelpFile (this.cedShowOwner, "");
			this.helpTopicProvider.SetHelpTopic (this.cedShowOwner, "");
			resources.ApplyResources (this.cedShowOwner, "cedShowOwner");
			this.cedShowOwner.Name = "cedShowOwner";
			this.cedShowOwner.Properties.Caption = resources.GetString ("cedShowOwner.Properties.Caption");
			// 
			// cedEnableDbBackupChecking
			// 
			this.helpTopicProvider.SetHelpFile(this.cedEnableDbBackupChecking, "");
			this.helpTopicProvider.SetHelpTopic(this.cedEnableDbBackupChecking, "");
			resources.ApplyResources(this.cedEnableDbBackupChecking, "cedEnableDbBackupChecking");
			this.cedEnableDbBackupChecking.Name = "cedEnableDbBackupChecking";
			this.cedEnableDbBackupChecking.Properties.Caption = resources.GetString("cedEnableDbBackupChecking.Properties.Caption");
            this.cedEnableDbBackupChecking.CheckedChanged += new EventHandler(this.cedEnableDbBackupChecking_CheckedChanged);
            // 
            // lblChangeStatus
            // 
            resources.ApplyResources(this.lblChangeStatus, "lblChangeStatus");
            this.globalImageListManager.SetGlobalImages(this.lblChangeStatus, null);
            this.helpTopicProvider.SetHelpFile(this.lblChangeStatus, "");
            this.helpTopicProvider.SetHelpTopic(this.lblChangeStatus, "");
            this.lblChangeStatus.Name = "lblChangeStatus";
            // 
            // speBackupDays
            // 
            resources.ApplyResources(this.speBackupDays, "speBackupDays");
            this.helpTopicProvider.SetHelpFile(this.speBackupDays, "");
            this.helpTopicProvider.SetHelpTopic(this.speBackupDays, "");
            this.speBackupDays.Name = "speBackupDays";
            this.speBackupDays.Properties.IsFloatValue = false;
            this.speBackupDays.Properties.Mask.EditMask = resources.GetString("speBackupDays.Properties.Mask.EditMask");
            this.speBackupDays.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("speBackupDays.Properties.Mask.MaskType")));
            // 
            // lblDays
            // 
            resources.ApplyResources(this.lblDays, "lblDays");
            this.globalImageListManager.SetGlobalImages(this.lblDays, null);
            this.helpTopicProvider.SetHelpFile(this.lblDays, "");
            this.helpTopicProvider.SetHelpTopic(this.lblDays, "");
            this.lblDays.Name = "lblDays";
            // 
            // speBackupHours
            // 
            resources.ApplyResources(this.speBackupHours, "speBackupHours");
            this.helpTopicProvider.SetHelpFile(this.speBackupHours, "");
            this.helpTopicProvider.SetHelpTopic(this.speBackupHours, "");
            this.speBackupHours.Name = "speBackupHours";
            this.speBackupHours.Properties.IsFloatValue = false;
            this.speBackupHours.Properties.Mask.EditMask = resources.GetString("speBackupHours.Properties.Mask.EditMask");
            this.speBackupHours.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("speBackupHours.Properties.Mask.MaskType")));
            // 
            // lblHours
            // 
            resources.ApplyResources(this.lblHours, "lblHours");
            this.globalImageListManager.SetGlobalImages(this.lblHours, null);
            this.helpTopicProvider.SetHelpFile(this.lblHours, "");
            this.helpTopicProvider.SetHelpTopic(this.lblHours, "");
            this.lblHours.Name = "lblHours";
            // 
            // toadLabelDefaultOdbcDriver
            // 
            resources.ApplyResources(this.toadLabelDefaultOdbcDriver, "toadLabelDefaultOdbcDriver");
            this.globalImageListManager.SetGlobalImages(this.toadLabelDefaultOdbcDriver, null);
            this.helpTopicProvider.SetHelpFile(this.toadLabelDefaultOdbcDriver, "");
            this.helpTopicProvider.SetHelpTopic(this.toadLabelDefaultOdbcDriver, "");
            this.toadLabelDefaultOdbcDriver.Name = "toadLabelDefaultOdbcDriver";
            this.toolTip.SetToolTip(this.toadLabelDefaultOdbcDriver, resources.GetString("toadLabelDefaultOdbcDriver.ToolTip"));
            // 
            // odbcDriversCombo1
            // 
            this.odbcDriversCombo1.ConnectOptions = null;
            this.helpTopicProvider.SetHelpFile(this.odbcDriversCombo1, "");
            this.helpTopicProvider.SetHelpTopic(this.odbcDriversCombo1, "");
            resources.ApplyResources(this.odbcDriversCombo1, "odbcDriversCombo1");
            this.odbcDriversCombo1.Name = "odbcDriversCombo1";
            this.odbcDriversCombo1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("odbcDriversCombo1.Properties.Buttons")))});
            this.odbcDriversCombo1.Properties.TextEditStyle = ((DevExpress.XtraEditors.Controls.TextEditStyles)(resources.GetObject("odbcDriversCombo1.Properties.TextEditStyle")));
            this.odbcDriversCombo1.SelectedODBCDriver = "";
            // 
			// SqlServerConfigControl
			// 
			this.Controls.Add(this.odbcDriversCombo1);
            this.Controls.Add(this.toadLabelDefaultOdbcDriver);
            this.Controls.Add(this.lblHours);
            this.Controls.Add(this.speBackupHours);
            this.Controls.Add(this.lblDays);
            this.Controls.Add(this.speBackupDays);
            this.Controls.Add(this.lblChangeStatus);
            this.Controls.Add(this.cedEnableDbBackupChecking);
            this.Controls.Add(this.cedShowOwner);
			this.Controls.Add(this.txtBatchSeparator);
			this.Controls.Add(this.lblBatchSeparator);
			this.Controls.Add(this.outputGroup);
			this.Controls.Add(this.newConnectionScriptCheck);
			this.Controls.Add(this.newConnectionScript);
            this.Controls.Add(this.cedShowNestedDeps);
			this.Controls.Add(this.cedShowSystemObjects);
			// 
			// global::Quest.Toad.SqlServer.SqlServerConfigControl.helpTopicProvider
			// 
			this.helpTopicProvider.SetHelpFile (this, "Toad.chm");
			this.helpTopicProvider.SetHelpTopic (this, "77");
			this.Name = "SqlServerConfigControl";
			((System.ComponentModel.ISupportInitialize)(this.cedShowSystemObjects.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cedShowNestedDeps.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.newConnectionScript.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.newConnectionScriptCheck.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.outputGroup)).EndInit();
			this.outputGroup.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.outputFormat.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.outputMinimumClass.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtBatchSeparator.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cedShowOwner.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cedEnableDbBackupChecking.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.speBackupDays.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.speBackupHours.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.odbcDriversCombo1.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// If a script path is already set, the dialog opens on that file and its folder. Choosing
		/// a file stores its path and enables the checkbox. The user is then told the script only
		/// affects new connections. Cancelling leaves everything unchanged.
		/// </summary>
		private void newConnectionScript_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			string scriptPath = (string)newConnectionScript.EditValue;
			if (!string.IsNullOrEmpty(scriptPath))
			{
				FileInfo fi = new FileInfo(scriptPath);
				openFileDialog.FileName = fi.FullName;
				openFileDialog.InitialDirectory = fi.DirectoryName;
			}
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				newConnectionScript.EditValue = openFileDialog.FileName;

				newConnectionScriptCheck.Enabled = true;

				ConfirmationForm.Show(Confirmations.None, SystemIcons.Information, 
					Global.GetString (typeof (SqlServerConfigControl), "Message"), 
					Global.GetString (typeof (SqlServerConfigControl), "This script will only be executed on new connections"));
			}
		}

        private void cedEnableDbBackupChecking_CheckedChanged(object sender, EventArgs e)
        {
            CheckEnableDbBackupCheckingOption();
        }
        /// <summary>
        /// Both spin editors follow the checkbox together. This method is called from the
        /// constructor and from the CheckedChanged handler.
        /// </summary>
        private void CheckEnableDbBackupCheckingOption()
        {
            if (cedEnableDbBackupChecking.Checked)
            {
                speBackupDays.Enabled = true;
                speBackupHours.Enabled = true;
            }
            else
            {
                speBackupDays.Enabled = false;
                speBackupHours.Enabled = false;
            }
        }

        #endregion
    }
}
