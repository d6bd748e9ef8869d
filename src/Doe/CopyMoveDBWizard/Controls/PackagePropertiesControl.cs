/*
 * Collects the transfer package's name and logging choice, and checks them before the wizard moves
 * on. Init reads the package names already on the target server and fills the fields from the
 * wizard parameters. IsValid then checks the trimmed name against that list, and requires a log
 * file path when file logging is chosen. The radio buttons and the browse dialog keep the log file
 * box enabled only while file logging is selected. The three read-only properties return the
 * trimmed values and the mode the wizard reads back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Controls
{
    /// <summary>
    /// Page of the transfer package settings: the package name on the target server and where
    /// the package logs its run (the event log or a file).
    /// </summary>
    internal sealed class PackagePropertiesControl : BaseControl
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.LabelControl m_lblPackageName;
        private DevExpress.XtraEditors.TextEdit m_txtPackageName;
        private DevExpress.XtraEditors.LabelControl m_lblLogging;
        private RadioButton m_rbEventLog;
        private RadioButton m_rbLogFile;
        private DevExpress.XtraEditors.TextEdit m_txtLogFile;
        private DevExpress.XtraEditors.SimpleButton m_btnBrowse;

        /// <summary>
        /// Package names on the target server, filled by Init. It stays empty until then, so before
        /// Init IsValid finds no name clash.
        /// </summary>
        private string[] m_existingPackages = new string[0];

        public PackagePropertiesControl()
        {
            InitializeComponent();

            m_lblPackageName.Text = Global.GetString(typeof(PackagePropertiesControl), "Package name:");
            m_lblLogging.Text = Global.GetString(typeof(PackagePropertiesControl), "Log package execution to:");
            m_rbEventLog.Text = Global.GetString(typeof(PackagePropertiesControl), "Windows event log");
            m_rbLogFile.Text = Global.GetString(typeof(PackagePropertiesControl), "Log file:");
            // The browse button shows a fixed ellipsis rather than a localized string.
            m_btnBrowse.Text = "...";
        }

        public string PackageName
        {
            // Trimmed, so a name made only of spaces counts as empty in IsValid.
            get { return m_txtPackageName.Text.Trim(); }
        }

        public string LogFile
        {
            get { return m_txtLogFile.Text.Trim(); }
        }

        public LoggingMode LoggingMode
        {
            // Only two modes come out of the buttons: LogFile when its button is checked, and
            // EventLog in every other case.
            get { return m_rbLogFile.Checked ? LoggingMode.LogFile : LoggingMode.EventLog; }
        }

        /// <summary>
        /// Shows the wizard's package settings; a package without a name gets one built from the
        /// current time.
        /// </summary>
        public void Init(WizardParams wizardParams)
        {
            // Read once per Init, so a package created on the server afterwards is not seen by
            // IsValid until Init runs again.
            m_existingPackages = wizardParams.TargetServer.GetPackages();

            string name = wizardParams.PkgName;
            if (string.IsNullOrEmpty(name))
                name = string.Format("CopyMoveDatabases_{0}", DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture));
            m_txtPackageName.Text = name;
            m_txtLogFile.Text = wizardParams.PkgLogFile;
            // Both buttons are set explicitly so that exactly one is checked. Any mode other than
            // LogFile shows as the event log.
            m_rbLogFile.Checked = wizardParams.PkgLogMode == LoggingMode.LogFile;
            m_rbEventLog.Checked = !m_rbLogFile.Checked;
            // Called directly because CheckedChanged fires only when the state changes. Without
            // this call, the enabled state could be stale when the mode matches the previous one.
            UpdateLogFileState();
        }

        /// <summary>
        /// The package needs a name not used by a package on the target server, and a log file
        /// when logging to a file. The first problem found is shown to the user.
        /// </summary>
        public bool IsValid()
        {
            string error = null;
            Control place = null;
            // Checks run in this order and stop at the first failure, so only one message is shown
            // at a time.
            if (PackageName.Length == 0)
            {
                error = Global.GetString(typeof(PackagePropertiesControl), "Specify the package name.");
                place = m_txtPackageName;
            }
            else if (Array.Exists(m_existingPackages, delegate(string existingPackage) { return string.Compare(existingPackage, PackageName, StringComparison.OrdinalIgnoreCase) == 0; }))
            {
                // The comparison with Init's list ignores case, so a name that differs only in
                // case still counts as a clash.
                error = Global.GetString(typeof(PackagePropertiesControl), "A package with this name already exists on the target server.");
                place = m_txtPackageName;
            }
            else if (LoggingMode == LoggingMode.LogFile && LogFile.Length == 0)
            {
                // A missing log file only matters for file logging. With the event log chosen, the
                // text left in the disabled box is not checked.
                error = Global.GetString(typeof(PackagePropertiesControl), "Specify the log file.");
                place = m_txtLogFile;
            }

            if (error == null)
                return true;

            // The message uses this control's Text as its caption. Focus then moves to the field
            // that failed, so the user can correct it.
            ConfirmationForm.Show(ConfirmationButtons.Close, SystemIcons.Warning, Text, error);
            place.Focus();
            return false;
        }

        private void UpdateLogFileState()
        {
            // The log file box and browse button follow the file radio button, so both are
            // disabled while logging goes to the event log.
            m_txtLogFile.Enabled = m_rbLogFile.Checked;
            m_btnBrowse.Enabled = m_rbLogFile.Checked;
        }

        private void m_rbLogFile_CheckedChanged(object sender, EventArgs e)
        {
            UpdateLogFileState();
        }

        private void m_btnBrowse_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Title = Global.GetString(typeof(PackagePropertiesControl), "Log file");
                dlg.Filter = Global.GetString(typeof(PackagePropertiesControl), "Log files (*.log)|*.log|All files (*.*)|*.*");
                // The overwrite prompt is off because the chosen name is only copied into the text
                // box; nothing is written here.
                dlg.OverwritePrompt = false;
                // An existing path opens the dialog on that file. An empty path leaves the
                // dialog's default file name.
                if (LogFile.Length > 0)
                    dlg.FileName = LogFile;
                // Cancelling the dialog leaves the text box unchanged.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    m_txtLogFile.Text = dlg.FileName;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_lblPackageName = new DevExpress.XtraEditors.LabelControl();
            this.m_txtPackageName = new DevExpress.XtraEditors.TextEdit();
            this.m_lblLogging = new DevExpress.XtraEditors.LabelControl();
            this.m_rbEventLog = new System.Windows.Forms.RadioButton();
            this.m_rbLogFile = new System.Windows.Forms.RadioButton();
            this.m_txtLogFile = new DevExpress.XtraEditors.TextEdit();
            this.m_btnBrowse = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // m_lblPackageName
            // 
            this.m_lblPackageName.Location = new System.Drawing.Point(8, 11);
            this.m_lblPackageName.Name = "m_lblPackageName";
            this.m_lblPackageName.Size = new System.Drawing.Size(120, 13);
            // 
            // m_txtPackageName
            // 
            this.m_txtPackageName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtPackageName.Location = new System.Drawing.Point(136, 8);
            this.m_txtPackageName.Name = "m_txtPackageName";
            this.m_txtPackageName.Size = new System.Drawing.Size(256, 20);
            this.m_txtPackageName.TabIndex = 0;
            // 
            // m_lblLogging
            // 
            this.m_lblLogging.Location = new System.Drawing.Point(8, 43);
            this.m_lblLogging.Name = "m_lblLogging";
            this.m_lblLogging.Size = new System.Drawing.Size(200, 13);
            // 
            // m_rbEventLog
            // 
            this.m_rbEventLog.Location = new System.Drawing.Point(24, 64);
            this.m_rbEventLog.Name = "m_rbEventLog";
            this.m_rbEventLog.Size = new System.Drawing.Size(200, 20);
            this.m_rbEventLog.TabIndex = 1;
            this.m_rbEventLog.Checked = true;
            // 
            // m_rbLogFile
            // 
            this.m_rbLogFile.Location = new System.Drawing.Point(24, 90);
            this.m_rbLogFile.Name = "m_rbLogFile";
            this.m_rbLogFile.Size = new System.Drawing.Size(104, 20);
            this.m_rbLogFile.TabIndex = 2;
            this.m_rbLogFile.CheckedChanged += new System.EventHandler(this.m_rbLogFile_CheckedChanged);
            // 
            // m_txtLogFile
            // 
            this.m_txtLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtLogFile.Location = new System.Drawing.Point(136, 90);
            this.m_txtLogFile.Name = "m_txtLogFile";
            this.m_txtLogFile.Size = new System.Drawing.Size(224, 20);
            this.m_txtLogFile.TabIndex = 3;
            // 
            // m_btnBrowse
            // 
            this.m_btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnBrowse.Location = new System.Drawing.Point(366, 89);
            this.m_btnBrowse.Name = "m_btnBrowse";
            this.m_btnBrowse.Size = new System.Drawing.Size(26, 22);
            this.m_btnBrowse.TabIndex = 4;
            this.m_btnBrowse.Click += new System.EventHandler(this.m_btnBrowse_Click);
            // 
            // PackagePropertiesControl
            // 
            this.Controls.Add(this.m_btnBrowse);
            this.Controls.Add(this.m_txtLogFile);
            this.Controls.Add(this.m_rbLogFile);
            this.Controls.Add(this.m_rbEventLog);
            this.Controls.Add(this.m_lblLogging);
            this.Controls.Add(this.m_txtPackageName);
            this.Controls.Add(this.m_lblPackageName);
            this.Name = "PackagePropertiesControl";
            this.Size = new System.Drawing.Size(400, 124);
            this.ResumeLayout(false);
        }
    }
}
