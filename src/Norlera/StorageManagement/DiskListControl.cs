/*
 * Shows the server's disks as a column of preview tiles on the left and the selected disk's detail
 * control in the fill panel, with a collapsible script panel at the bottom. Init builds the
 * file-change collection, a session over it and a DiskTransport for the connection, then asks the
 * transport for disk data with FillControl as the result callback and HandleException as the error
 * callback. FillControl rebuilds one DiskControl per disk, selects the first preview and raises
 * any pending changes again. Refresh and ClearAll changes reload through the same callback, and a
 * centred wait label carries loading, permission and error messages.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Norlera.StorageManagement.Data;
using Quest.Toad.Util;
using DevExpress.XtraTreeList;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement {

    public partial class DiskListControl : BaseControlWithToolBar, IPageControl
    {
        #region Fields

        /// <summary>
        /// Created in Init; while it is null, DoRefresh skips the reload but still clears and
        /// collapses.
        /// </summary>
        private DiskTransport _transport = null;
        /// <summary>
        /// Created in Init, so FileChanges, DoRefresh() and Clear need Init to have run first.
        /// </summary>
        private FileChangesCollection _fileChanges = null;
        /// <summary>
        /// Wraps _fileChanges and is handed to every DiskControl and to the script control, so all
        /// of them work on the same set of changes.
        /// </summary>
        private FileChangesSession _session;
        private MainStorageManagementControl _mainControl;
        /// <summary>
        /// Holds one DiskControl per disk from the last fill, in the order of the dictionary keys;
        /// SelectedDiskControl falls back to the first entry.
        /// </summary>
        private List<DiskControl> diskControls = new List<DiskControl>();
        #endregion

        #region Props

        //------------------------------------------------------------
        /// <summary>
        /// Gets or sets Storage Management main container
        /// </summary>
        public MainStorageManagementControl StorageManagementContainer {
            get { return _mainControl; }
            set { _mainControl = value; }
        }

        //------------------------------------------------------------
        /// <summary>
        /// Gets the collection of file changes
        /// </summary>
        public FileChangesCollection FileChanges {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _fileChanges; }
        }
        #endregion

        #region Ctor
        //------------------------------------------------------------
		/// <summary>
		/// DiskListControl constructor
		/// </summary>
		public DiskListControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // The script panel starts hidden; FileChanged expands it and DoRefresh collapses it
            // again.
            collapsibleSplitter.Collapse();

            Resize += new EventHandler(OnResize);
		}
        //------------------------------------------------------------
        /// <summary>
        /// When control is resized but label wait is visible - move it
        /// </summary>
        private void OnResize(object sender, EventArgs eventArgs)
        {
            // Only a visible message is re-centred; passing its own text back keeps the message
            // while ShowLabelWithText recomputes the position from the new size.
            if (labelWait.Visible)
            {
                ShowLabelWithText(labelWait.Text);
            }
        }
        #endregion

        #region Init methods

        //------------------------------------------------------------
        /// <summary>
        /// Initialization of the control with connection
        /// </summary>
        /// <param name="connection">IConnection</param>
        public void Init(Db.IConnection connection)
        {
            Connection = connection;
            // A null connection clears the label text, but the rest of Init still runs with that
            // null connection.
            if (connection != null)
                ShowLabelWithText(Global.GetString(GetType(), "Loading..."));
            else { ShowLabelWithText(string.Empty); }

            _connection = connection;
            
            _fileChanges = new FileChangesCollection(_connection);
            // Subscribed before any disk data arrives, so every change from here on reaches
            // FileChanged.
            _fileChanges.Changed += FileChanged;

            _session = new FileChangesSession(_fileChanges, _connection);
            
            _transport = new DiskTransport(_connection, HandleException);
            // The disk data reaches FillControl; failures go to the HandleException callback given
            // to the transport above.
            _transport.GetDiskInfos(FillControl);
            diskListScriptControl.Init(_session, FileChanges, _connection);
            // If the user answers Yes, changes from an unfinished earlier session are copied into
            // _session.
            CheckChangesFromPreviousSession();
            // Set once Init has run, whether or not the disk data has arrived yet.
            Initialized = true;
        }
        //------------------------------------------------------------
        /// <summary>
        /// Handler for all FileChanged events
        /// </summary>
        /// <param name="e">File changed event args</param>
        private void FileChanged(object sender, FileChangesEventArgs e)
        {
            // A ClearAll reloads the disks without clearing the collection again; every action,
            // ClearAll included, expands the script panel.
            if (e.Action == EnumChangeAction.ClearAll)
            {
                DoRefresh(false);
            }
            collapsibleSplitter.Expand();
        }
        
        private void FillControl(Dictionary<DiskInfo, List<DatabaseInfo>> infos) {
            // The callback may come after the control was closed or before its handle exists; in
            // those cases the result is dropped.
            if (IsHandleCreated && !IsDisposed && !Disposing) {
                // An empty result is treated as missing VIEW SERVER STATE permission, not as a
                // server with no drives.
                if (infos.Count > 0) {
                    // Old previews are removed first, so a refresh never adds a second set of
                    // tiles.
                    ClearDiskControls();
                    foreach (DiskInfo di in infos.Keys) {
                        CreateDiskControl(infos[di], di);
                    }
                    
                    // The preview at index 0 of the panel is selected and its detail control shown
                    // by calling the click handler directly.
                    DiskPreviewControl dpc = previewScrollablePanel.Controls[0] as DiskPreviewControl;

                    if (dpc != null)
                    {
                        DiskPreviewControlMouseUp(dpc, new System.EventArgs());
                    }

                    // The wait label is hidden only on success; the permission branch keeps it
                    // showing the message instead.
                    labelWait.Visible = false;

                    // Pending changes are raised again only after the disk controls have been
                    // rebuilt.
                    if (FileChanges.Count > 0)
                    {
                        FileChanges.RaiseAllChanges();
                    }
                }
                else {
                    string message = Global.GetString(GetType(), "To see the list of drives you should have VIEW SERVER STATE permission.");
                    ShowLabelWithText(message);
                }
                // Re-enables the bar items on both branches, undoing the disable in DoRefresh.
                EnableBarItems(true);
            }
        }
        
        //------------------------------------------------------------
        /// <summary>
        /// Check changes from previous session for specified connection
        /// </summary>
        private void CheckChangesFromPreviousSession() {
            FileChangesSession previousSession = FileChangesSession.TryFindSession(_connection);
            // The question is asked only when an earlier session exists and still holds changes.
            if (previousSession != null && previousSession.FileChangesCount > 0) {
                string title = Global.GetString(GetType(), "Storage Management");
                string question = Global.GetString(GetType(), "Storage Management session for current connection was not finished. \r\nSelect 'Yes' to continue.\r\nSelect 'No' to start new session. Caution! If files were physically moved and modify file command was not executed your database may be corrupted.\r\n");
                // The answer is handled in AfterShowQuestionsLoadSession, with the found session
                // captured by the lambda.
                ConfirmationForm.Show(ConfirmationButtons.YesNo, SystemIcons.Question, title, question, this, dr => AfterShowQuestionsLoadSession(dr, previousSession));
            }
        }

        //------------------------------------------------------------
        /// <summary>
        /// Work with previous session
        /// </summary>
        private void AfterShowQuestionsLoadSession(DialogResult result, FileChangesSession previousSession) {
            if (result == DialogResult.Yes) {
                // Yes copies both the changes and the step reached into the new session.
                _session.CopyChanges(previousSession.FileChanges, previousSession.CurrentStep);
            }
            // Whatever the answer, the earlier session is detached from this connection.
            previousSession.ClearCurrentConnection(_connection);
        }
        //------------------------------------------------------------
        /// <summary>
        /// Remove all disk controls from panel
        /// </summary>
        private void ClearDiskControls() {
            // Previews are only removed from the panel, not disposed, and panelDiskInfo keeps the
            // last detail control until another preview is selected.
            foreach (DiskControl dc in diskControls) {
                previewScrollablePanel.Controls.Remove(dc.DiskPreviewControl);
            }
            diskControls.Clear();
        }
        //------------------------------------------------------------
        /// <summary>
        /// Create disk control
        /// </summary>
        private void CreateDiskControl(List<DatabaseInfo> infoList, DiskInfo diskInfo) {
            // Every disk control shares the connection, this control as its owner, and the single
            // session.
            DiskControl control = new DiskControl(_connection, this, _session);
            control.StorageManagementContainer = _mainControl;
            control.Dock = DockStyle.Fill;
            // A column change in any disk tree is sent back out to all disk controls through
            // ControlTreeColumnChanged.
            control.TreeColumnChanged += ControlTreeColumnChanged;
            control.Init(infoList, diskInfo);

            DiskPreviewControl preview = control.DiskPreviewControl;
            preview.Dock = DockStyle.Top;
            // Docked to the top at a fixed 100 pixels, the previews stack as tiles in the
            // scrollable panel.
            preview.Height = 100;
            preview.ClickedMouseLeft += DiskPreviewControlMouseUp;

            previewScrollablePanel.Controls.Add(preview);

            AddDiskControl(control);
        }

        //------------------------------------------------------------
        /// <summary>
        /// When clicked on preview control - make it selected, add corresponding control on the panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        private void DiskPreviewControlMouseUp(object sender, EventArgs e)
        {
            DiskPreviewControl dc = sender as DiskPreviewControl;
            if (dc != null)
            {
                // All previews are deselected first, so exactly one is marked selected afterwards.
                diskControls.ForEach(control => control.DiskPreviewControl.Selected = false);
                dc.Selected = true;
                // The detail panel holds only the chosen disk's main control.
                panelDiskInfo.Controls.Clear();
                panelDiskInfo.Controls.Add(dc.MainControl);
            }
        }
        //------------------------------------------------------------
        /// <summary>
        /// Add disk control to panel
        /// </summary>
        /// <param name="control"></param>
        private void AddDiskControl(DiskControl control)
        {
            diskControls.Add(control);
            previewScrollablePanel.Controls.Add(control.DiskPreviewControl);
        }
        //------------------------------------------------------------
        /// <summary>
        /// Passes a tree column change on to all disk controls
        /// </summary>
        private void ControlTreeColumnChanged(object sender, ColumnChangedEventArgs e)
        {
            // The original sender and arguments are passed on, so the disk control that raised the
            // change receives it as well.
            diskControls.ForEach(control => control.ColumnChanged(sender, e));
        }

        //------------------------------------------------------------
        private void HandleException(Exception exc) {
            // Same guard as FillControl: errors arriving after the control is gone are ignored.
            if (IsHandleCreated && !IsDisposed && !Disposing) {
                SqlException inner = exc.InnerException as SqlException;
                // Only a SqlException inner exception with this error number shows the Ole
                // Automation Procedures explanation.
                if (inner != null && inner.Number == 15281) {
                    string message = Global.GetString(typeof(DiskListControl), "SQL Server blocked access to procedures of component 'Ole Automation Procedures' \r\nbecause this component is turned off as part of the security configuration for this server.\r\nA system administrator can enable the use of 'Ole Automation Procedures' by using sp_configure. \r\nFor more information about enabling 'Ole Automation Procedures', see \"Surface Area Configuration\" in SQL Server Books Online. ");
                    ShowLabelWithText(message);
                }
                else {
                    // Any other failure shows the outer exception's own message.
                    ShowLabelWithText(exc.Message);
                }
                // Bar items are re-enabled so the user can retry a refresh after an error.
                EnableBarItems(true);
            }
        }

        //------------------------------------------------------------

        private void ShowLabelWithText(string text) {
            labelWait.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            // The width is fixed at 500 and the label sizes vertically, so long messages wrap and
            // grow taller.
            labelWait.Width = 500;
            labelWait.BringToFront();
            labelWait.Visible = true;
            labelWait.Text = text;
            // Centres the label: in an 813 x 516 control, x = 406 - 250 = 156 and y = 258 minus
            // half the label height.
            int x = Width / 2 - labelWait.Width / 2;
            int y = Height / 2 - labelWait.Height / 2;
            labelWait.Location = new Point(x, y);
        }
        #endregion

        #region Properties

        //------------------------------------------------------------
        /// <summary>
        /// Gets the current connection for control
        /// </summary>
        public Quest.Toad.Db.IConnection Connection {
            get;
            private set;
        }

        #endregion
        #region IPageControl Members

        public void DoRefresh() {
            // Pending changes lead to a Yes/No/Cancel question; with none, the disks reload and
            // the empty collection is cleared.
            if (FileChanges.Count > 0) {
                string title = Global.GetString(GetType(), "Refresh");
                string question = Global.GetString(GetType(), "Do you want to keep the changes after refresh?");
                ConfirmationForm.Show(ConfirmationButtons.YesNoCancel, SystemIcons.Question, title, question, this, AfterShowQuestionsRefresh);
            }
            else {
                DoRefresh(true);
            }
        }

        //------------------------------------------------------------
        /// <summary>
        /// Work with result of show session refresh questions
        /// </summary>
        private void AfterShowQuestionsRefresh(DialogResult result) {
            // Yes reloads and keeps the changes; No detaches the session and clears the changes;
            // Cancel does nothing.
            if (result == DialogResult.Yes) {
                DoRefresh(false);
            }
            else if (result == DialogResult.No) {
                _session.ClearCurrentConnection(_connection);
                DoRefresh(true);
            }
        }

        /// <summary>
        /// Updates control according to current session
        /// </summary>
        /// <param name="clearCollection"></param>
        private void DoRefresh(bool clearCollection) {
            if (_transport != null) {
                // Bar items stay disabled until FillControl or HandleException enables them again.
                EnableBarItems(false);
                ShowLabelWithText(Global.GetString(GetType(), "Loading"));
                // The reloaded data goes through FillControl, the same callback as Init.
                _transport.Refresh(FillControl);
            }
            if (clearCollection) {
                // Clearing the collection raises its Changed event only if the collection does so;
                // FileChanged then handles ClearAll.
                FileChanges.Clear();
            }
            // Collapsed after every refresh, even when changes were kept; the next change expands
            // it again.
            collapsibleSplitter.Collapse();
        }

        public bool CanRefresh {
            get { return true; }
        }

        /// <summary>
        /// Printing and print preview do nothing for this page.
        /// </summary>
        public void Print() {}

        public void ShowPrintPreview() {}

        public override bool WaitingForRefresh {
            get { return false; }
        }

        public bool Initialized {
            get;
            private set;
        }

        #endregion

        //------------------------------------------------------------
        /// <summary>
        /// Clears the control from all data and actions
        /// </summary>
        public void Clear() {
            // Removes the previews, the shown detail control and all pending changes; the
            // transport and session stay as they are.
            ClearDiskControls();
            panelDiskInfo.Controls.Clear();
            FileChanges.Clear();
        }

        private DiskControl SelectedDiskControl {
            get {
                // Returns the selected disk control, or the first one when none is selected.
                foreach (DiskControl dc in diskControls) {
                    if (dc.DiskPreviewControl.Selected) {
                        return dc;
                    }
                }
                // With no disk controls loaded, this index throws ArgumentOutOfRangeException.
                return diskControls[0];
            }
        }

        protected override string GetSelectedDatabase() {
            return SelectedDiskControl.GetSelectedDatabase();
        }
        protected override string GetSelectedFileName() {
            return SelectedDiskControl.GetSelectedFileName();
        }

        protected override int GetSelectedFileType() {
            return SelectedDiskControl.GetSelectedFileType();
        }
        protected override void FIlterTextChanged(string filterValue) {
            // The filter is applied to every disk control, not only the selected one, so switching
            // disks keeps the filter.
            diskControls.ForEach(dc => dc.FilterTextChanged(filterValue));
        }
    }
}
