/*
 * Modal dialog around AdvBrowseControl for choosing files or folders, with its title and caption
 * chosen from the browse type. The shorter constructors fill in defaults and chain to the full
 * one. The embedded control does the browsing. The dialog reacts to the control's state-updated
 * event by showing the animation during a network search, enabling Refresh and deciding whether OK
 * is allowed. The control's item-selected event closes the dialog with OK. SelectedPath passes
 * straight through to the control in both directions.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Common.OpenDialogs
{
    public sealed partial class AdvBrowseDialog : BaseFormModal
    {
        #region construction

        /// <summary>
        /// Chains with existingDirectoriesOnly set to true.
        /// </summary>
        public AdvBrowseDialog(EnumBrowseType dialogType, ITrl trl, IConnection connection, bool showBookmarks,
            bool onlyDirectories, bool existingFilesOnly, bool allowMultiSelect)
            : this(dialogType, trl, connection, showBookmarks, onlyDirectories, existingFilesOnly, allowMultiSelect, true)
		{
		}

        /// <summary>
        /// Chains with enableNetworkBrowsing set to true.
        /// </summary>
        public AdvBrowseDialog(EnumBrowseType dialogType, ITrl trl, IConnection connection, bool showBookmarks,
            bool onlyDirectories, bool existingFilesOnly, bool allowMultiSelect, bool existingDirectoriesOnly)
            : this(dialogType, trl, connection, showBookmarks, onlyDirectories, existingFilesOnly, allowMultiSelect, existingDirectoriesOnly, true)
        {
        }

        public AdvBrowseDialog(EnumBrowseType dialogType, ITrl trl, IConnection connection, bool showBookmarks,
            bool onlyDirectories, bool existingFilesOnly, bool allowMultiSelect, bool existingDirectoriesOnly, bool enableNetworkBrowsing)
        {
            // Must run first, because it creates m_ctrlBrowse and the labels and also wires
            // RaiseControlStateUpdated; RaiseItemSelected is wired only after InitControl.
            InitializeComponent();
            m_ctrlBrowse.InitControl(dialogType, trl, connection, showBookmarks, onlyDirectories, existingFilesOnly,
                allowMultiSelect, existingDirectoriesOnly, enableNetworkBrowsing);
            m_ctrlBrowse.RaiseItemSelected += new EventHandler(m_ctrlBrowse_RaiseItemSelected);

            this.UseDefaultIcon = false;
            SetIcon(0x0317);

            // Each listed type sets both the window title and the caption through
            // Global.GetString. A browse type not listed here keeps the text applied from
            // resources.
            switch (dialogType)
            {
                case EnumBrowseType.FoldersOnly:
                    this.Text = Global.GetString(typeof(AdvBrowseDialog), "Select a Directory");
                    m_lblCaption.Text = Global.GetString(typeof(AdvBrowseDialog), "Select a location");
                    break;
                case EnumBrowseType.RestoreDatabase:
                    this.Text = Global.GetString(typeof(AdvBrowseDialog), "Select a Backup Location");
                    m_lblCaption.Text = Global.GetString(typeof(AdvBrowseDialog), "Select a backup location");
                    break;
                case EnumBrowseType.BackupDatabase:
                    this.Text = Global.GetString(typeof(AdvBrowseDialog), "Select Backup Destination");
                    m_lblCaption.Text = Global.GetString(typeof(AdvBrowseDialog), "Select backup destination");
                    break;
                case EnumBrowseType.RestoreDatabaseFiles:
                    this.Text = Global.GetString(typeof(AdvBrowseDialog), "Select Location for Database Files");
                    m_lblCaption.Text = Global.GetString(typeof(AdvBrowseDialog), "Select location for database files");
                    break;
                case EnumBrowseType.CreateBackupMedia:
                    this.Text = Global.GetString(typeof(AdvBrowseDialog), "Select Location for a Backup Media");
                    m_lblCaption.Text = Global.GetString(typeof(AdvBrowseDialog), "Select location for a backup media");
                    break;
                case EnumBrowseType.BackupSelectFilesToAttach:
                    this.Text = Global.GetString(typeof(AdvBrowseDialog), "Select Files and Folders to Attach to Backup");
                    m_lblCaption.Text = Global.GetString(typeof(AdvBrowseDialog), "Select files and folders to attach to backup");
                    break;
                case EnumBrowseType.AssemblyFile:
                    this.Text = Global.GetString(typeof(AdvBrowseDialog), "Select Location for an Assembly File");
                    m_lblCaption.Text = Global.GetString(typeof(AdvBrowseDialog), "Select location for an assembly file");
                    break;
                case EnumBrowseType.AsymmetricKeyFile:
                    this.Text = Global.GetString(typeof(AdvBrowseDialog), "Select Location for an Asymmetric Key Source File");
                    m_lblCaption.Text = Global.GetString(typeof(AdvBrowseDialog), "Select location for an asymmetric key source file");
                    break;
                case EnumBrowseType.CertificateFile:
                    this.Text = Global.GetString(typeof(AdvBrowseDialog), "Select Location for a Certificate Source File");
                    m_lblCaption.Text = Global.GetString(typeof(AdvBrowseDialog), "Select location for a certificate source file");
                    break;
                case EnumBrowseType.PrivateKeyFile:
                    this.Text = Global.GetString(typeof(AdvBrowseDialog), "Select Location for a Private Key File");
                    m_lblCaption.Text = Global.GetString(typeof(AdvBrowseDialog), "Select location for a private key file");
                    break;
                case EnumBrowseType.JobStepOutputFile:
                    this.Text = Global.GetString(typeof(AdvBrowseDialog), "Select Location for a Step Output File");
                    m_lblCaption.Text = Global.GetString(typeof(AdvBrowseDialog), "Select location for a step output file");
                    break;

            }

            this.StartPosition = FormStartPosition.CenterParent;

            // Called last, after the control has been initialised and the captions set.
            m_ctrlBrowse.SetFocus();
        }

		#endregion

		#region properties

        public string SelectedPath
        {
            get { return m_ctrlBrowse.SelectedPath; }
            set { m_ctrlBrowse.SelectedPath = value; }
        }

        #endregion

        #region Events

        private void m_btnRefresh_Click(object sender, EventArgs e)
        {
            m_ctrlBrowse.RefreshActiveNode();
        }

        /// <summary>
        /// Recomputed whenever the control reports a state change, so the animation, Refresh and OK
        /// always match the control's current state.
        /// </summary>
        private void m_ctrlBrowse_RaiseControlStateUpdated(object sender, EventArgs e)
        {
            m_picAnimated.Visible = m_ctrlBrowse.NetworkSearchStarted;
            m_btnRefresh.Enabled = m_ctrlBrowse.CanRefresh;

            // For the four backup and restore types, OK needs both a file and a directory; e.g. a
            // chosen directory with an empty file name leaves OK disabled. CreateBackupMedia needs
            // only a file, and every other type needs a non-empty SelectedPath.
            switch (m_ctrlBrowse.DialogType)
            {
                case EnumBrowseType.BackupDatabase:
                case EnumBrowseType.RestoreDatabase:
                case EnumBrowseType.RestoreDatabaseFiles:
                case EnumBrowseType.BackupSelectFilesToAttach:
                    m_btnOK.Enabled = !string.IsNullOrEmpty(m_ctrlBrowse.SelectedFile) && !string.IsNullOrEmpty(m_ctrlBrowse.SelectedDirectory);
                    break;

                case EnumBrowseType.CreateBackupMedia:
                    m_btnOK.Enabled = !string.IsNullOrEmpty(m_ctrlBrowse.SelectedFile);
                    break;

                default:
                    m_btnOK.Enabled = !string.IsNullOrEmpty(m_ctrlBrowse.SelectedPath);
                    break;
            }
        }

        /// <summary>
        /// Sets DialogResult to OK before closing, so ShowDialog returns OK even if the OK button
        /// is currently disabled.
        /// </summary>
        void m_ctrlBrowse_RaiseItemSelected(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #endregion
    }
}
