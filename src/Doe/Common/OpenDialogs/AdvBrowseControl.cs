/*
 * Lets the user pick a folder, or a folder plus file names, on the server a connection points at,
 * reading drives, folders and files through BrowseHelper. InitControl must run first: it builds
 * the helper, fixes the mode and lists the drives, and the listing members do nothing until it has
 * run. Folders are read lazily: each tree node keeps its full path in Tag and holds a placeholder
 * child until it is first expanded. Choosing a node stores that folder and lists its files, and
 * SelectedPath joins the folder with the name box. Every change raises RaiseControlStateUpdated so
 * the host can re-check its state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Common.OpenDialogs
{
    /// <summary>
    /// Browses the file system of the server a connection points at: its drives and folders in a
    /// tree, the files of the chosen folder in a list, and the file name to use. The listing comes
    /// from the server through BrowseHelper; paths are server (Windows) paths.
    /// </summary>
    public sealed class AdvBrowseControl : Quest.Toad.SqlServer.Doe.Base.BaseControl
    {
        private const char PathSeparator = '\\';
        /// <summary>
        /// Child placeholder of a folder not read yet, so the folder shows it can be expanded.
        /// </summary>
        private const string LoadingNodeText = "...";

        private System.ComponentModel.IContainer components = null;
        private TreeView _treeFolders;
        private ListBox _listFiles;
        private Splitter _splitter;
        private DevExpress.XtraEditors.PanelControl _panelFileName;
        private DevExpress.XtraEditors.LabelControl _labelFileName;
        private DevExpress.XtraEditors.TextEdit _textEditFileName;

        private BrowseHelper _browseHelper;
        /// <summary>
        /// Until InitControl runs, DialogType reads FoldersOnly while _bOnlyDirectories is still
        /// false, so the file list and name box stay visible.
        /// </summary>
        private EnumBrowseType _dialogType = EnumBrowseType.FoldersOnly;
        private bool _bOnlyDirectories;
        private bool _bExistingFilesOnly;
        private bool _bExistingDirectoriesOnly;
        private bool _bAllowMultiSelect;
        private bool _bNetworkSearchStarted;
        // The folder last chosen in the tree: read after the dialog has closed, when the tree may no longer hold its selection.
        private string _selectedDirectory = string.Empty;

        /// <summary>
        /// Raised when an item is chosen outright (double-click on a file or folder).
        /// </summary>
        public event EventHandler RaiseItemSelected;

        /// <summary>
        /// Raised whenever the selection or the control's state changes.
        /// </summary>
        public event EventHandler RaiseControlStateUpdated;

        public AdvBrowseControl()
        {
            InitializeComponent();
            _labelFileName.Text = Global.GetString(typeof(AdvBrowseControl), "File &name:");
        }

        #region Public members

        /// <summary>
        /// Sets what is browsed and chosen, and lists the server's drives.
        /// </summary>
        public void InitControl(EnumBrowseType dialogType, ITrl trl, IConnection connection, bool showBookmarks,
            bool onlyDirectories, bool existingFilesOnly, bool allowMultiSelect, bool existingDirectoriesOnly, bool enableNetworkBrowsing)
        {
            _dialogType = dialogType;
            // FoldersOnly always forces folders-only mode, whatever onlyDirectories says. In that
            // mode the file list, splitter and name box are hidden and SelectedFile is empty.
            _bOnlyDirectories = onlyDirectories || dialogType == EnumBrowseType.FoldersOnly;
            _bExistingFilesOnly = existingFilesOnly;
            _bExistingDirectoriesOnly = existingDirectoriesOnly;
            _bAllowMultiSelect = allowMultiSelect;
            // An explicit connection wins over the one from trl. With neither, the helper is built
            // with null.
            _browseHelper = new BrowseHelper(connection ?? (trl != null ? trl.Connection : null));

            _listFiles.Visible = _splitter.Visible = !_bOnlyDirectories;
            _panelFileName.Visible = !_bOnlyDirectories;
            _listFiles.SelectionMode = allowMultiSelect ? SelectionMode.MultiExtended : SelectionMode.One;
            // With existing files only, names cannot be typed; they are filled in only by picking
            // from the list.
            _textEditFileName.Properties.ReadOnly = _bExistingFilesOnly;

            // Clears and rebuilds the whole tree, so calling InitControl again starts browsing
            // over from the drives.
            LoadMedia();
            OnControlStateUpdated();
        }

        [Browsable(false)]
        public EnumBrowseType DialogType
        {
            get { return _dialogType; }
        }

        /// <summary>
        /// The server is never searched for network shares here, so no search is running.
        /// </summary>
        [Browsable(false)]
        public bool NetworkSearchStarted
        {
            get { return _bNetworkSearchStarted; }
        }

        /// <summary>
        /// A folder can be read again once one is chosen.
        /// </summary>
        [Browsable(false)]
        public bool CanRefresh
        {
            get { return _browseHelper != null; }
        }

        /// <summary>
        /// The chosen folder, with no trailing separator except for a drive root.
        /// </summary>
        [Browsable(false)]
        public string SelectedDirectory
        {
            get { return _selectedDirectory; }
        }

        /// <summary>
        /// The chosen file name (several names separated by ';' when many can be chosen).
        /// </summary>
        [Browsable(false)]
        public string SelectedFile
        {
            get { return _bOnlyDirectories ? string.Empty : _textEditFileName.Text.Trim(); }
        }

        /// <summary>
        /// The chosen folder, or the full path of the chosen file. Setting it opens the folder and
        /// puts the file name in the name field.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SelectedPath
        {
            get
            {
                string directory = SelectedDirectory;
                string file = SelectedFile;
                if (string.IsNullOrEmpty(file))
                    return directory;
                if (string.IsNullOrEmpty(directory))
                    return file;
                // Example: directory "C:\" with file "a.bak" gives "C:\a.bak", and "C:\Data" with
                // the same file gives "C:\Data\a.bak".
                return CombinePath(directory, file);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    return;
                string directory = value;
                string file = string.Empty;
                if (!_bOnlyDirectories)
                {
                    // Example: "D:\Backup\db.bak" splits into directory "D:\Backup" and file
                    // "db.bak". "C:\x.bak" gives directory "C:", which SelectDirectory still
                    // matches to the root "C:\". A value with no backslash is treated as the
                    // directory: no node matches, and the name box is cleared.
                    int nSeparator = value.LastIndexOf(PathSeparator);
                    if (nSeparator >= 0)
                    {
                        directory = value.Substring(0, nSeparator);
                        file = value.Substring(nSeparator + 1);
                    }
                }
                SelectDirectory(directory);
                // Written after the folder is opened, because selecting a node reloads the file
                // list. That way the passed name is the last value left in the box.
                _textEditFileName.Text = file;
                OnControlStateUpdated();
            }
        }

        public void SetFocus()
        {
            _treeFolders.Focus();
        }

        /// <summary>
        /// Reads the chosen folder (or the drives) from the server again.
        /// </summary>
        public void RefreshActiveNode()
        {
            if (_browseHelper == null)
                return;
            // With no node selected, the drives are rebuilt. Otherwise the node's children are
            // replaced with fresh unread nodes, so folders that were expanded below it collapse
            // back to placeholders.
            _browseHelper.Refresh();
            TreeNode node = _treeFolders.SelectedNode;
            if (node == null)
            {
                LoadMedia();
            }
            else
            {
                LoadChildren(node);
                LoadFiles(node);
            }
            OnControlStateUpdated();
        }

        #endregion

        #region Listing

        private static string CombinePath(string directory, string name)
        {
            // Trailing separators are trimmed first so a drive root does not double them: ("C:\",
            // "x") gives "C:\x", and ("C:\Data", "x") gives "C:\Data\x".
            return directory.TrimEnd(PathSeparator) + PathSeparator + name;
        }

        private static TreeNode CreateFolderNode(string text, string path)
        {
            TreeNode node = new TreeNode(text);
            node.Tag = path;
            // The placeholder gives the node an expand button before anything has been read. Its
            // null Tag marks it as a placeholder.
            node.Nodes.Add(new TreeNode(LoadingNodeText));
            return node;
        }

        private void LoadMedia()
        {
            _treeFolders.BeginUpdate();
            try
            {
                _treeFolders.Nodes.Clear();
                // The tree is emptied even when there is no helper, so no stale drives remain.
                if (_browseHelper == null)
                    return;
                foreach (string media in _browseHelper.ListMedia())
                {
                    // Drive text is normalized to exactly one trailing separator, so "C:" and
                    // "C:\" both become "C:\" in both Text and Tag. SelectDirectory relies on this
                    // form to match roots.
                    string root = media.TrimEnd(PathSeparator) + PathSeparator;
                    _treeFolders.Nodes.Add(CreateFolderNode(root, root));
                }
            }
            finally
            {
                _treeFolders.EndUpdate();
            }
        }

        private void LoadChildren(TreeNode node)
        {
            string path = (string)node.Tag;
            _treeFolders.BeginUpdate();
            try
            {
                // Clearing removes the placeholder along with any previous children. Each new
                // folder node shows just the folder name and keeps its full path in Tag.
                node.Nodes.Clear();
                foreach (string directory in _browseHelper.ListDirectories(path))
                {
                    node.Nodes.Add(CreateFolderNode(directory, CombinePath(path, directory)));
                }
            }
            finally
            {
                _treeFolders.EndUpdate();
            }
        }

        private void LoadFiles(TreeNode node)
        {
            // The list is cleared even in folders-only mode or with no node, so files from an
            // earlier folder never linger.
            _listFiles.Items.Clear();
            if (_bOnlyDirectories || node == null)
                return;
            foreach (string file in _browseHelper.ListFiles((string)node.Tag))
            {
                _listFiles.Items.Add(file);
            }
        }

        /// <summary>
        /// Opens the tree down to the given folder as far as it exists on the server.
        /// </summary>
        private void SelectDirectory(string directory)
        {
            if (_browseHelper == null || string.IsNullOrEmpty(directory))
                return;
            // Example: "D:\Backup\Old" splits into "D:", "Backup" and "Old". The root "D:\" is
            // matched and expanded, then "Backup" is matched and expanded, then "Old" is matched
            // and selected. If a part is missing, the walk stops and the deepest folder found is
            // selected.
            string[] parts = directory.Split(new char[] { PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
            TreeNodeCollection nodes = _treeFolders.Nodes;
            TreeNode found = null;
            for (int i = 0; i < parts.Length; i++)
            {
                // Only the first part gets the separator appended, because root nodes carry it and
                // folder nodes do not. Names are compared ignoring case.
                string text = (i == 0) ? parts[0] + PathSeparator : parts[i];
                TreeNode match = null;
                foreach (TreeNode node in nodes)
                {
                    if (string.Compare(node.Text, text, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        match = node;
                        break;
                    }
                }
                if (match == null)
                    break;
                found = match;
                if (i < parts.Length - 1)
                {
                    // Expanding fires BeforeExpand, which reads the folder from the server. That
                    // has to happen before match.Nodes can be searched. The last part is selected
                    // but not expanded.
                    match.Expand();
                    nodes = match.Nodes;
                }
            }
            if (found != null)
                _treeFolders.SelectedNode = found;
        }

        private void OnControlStateUpdated()
        {
            if (RaiseControlStateUpdated != null)
                RaiseControlStateUpdated(this, EventArgs.Empty);
        }

        private void OnItemSelected()
        {
            if (RaiseItemSelected != null)
                RaiseItemSelected(this, EventArgs.Empty);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// A real folder node always carries its path in Tag, so only the placeholder has a null
        /// Tag. A folder actually named "..." is therefore not mistaken for it. Once a folder has
        /// been loaded, later expands skip the server.
        /// </summary>
        private void _treeFolders_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // A folder is read from the server the first time it is opened.
            if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag == null && e.Node.Nodes[0].Text == LoadingNodeText)
            {
                try
                {
                    LoadChildren(e.Node);
                }
                catch (Exception ex)
                {
                    // A listing that fails after the clear leaves the folder with no children, so
                    // the placeholder check will not match again; RefreshActiveNode reads it anew.
                    NotificationManager.Exception(this, ex);
                }
            }
        }

        private void _treeFolders_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Stored before the files are listed, so the chosen folder is kept even if listing
            // fails.
            _selectedDirectory = (string)e.Node.Tag;
            try
            {
                LoadFiles(e.Node);
            }
            catch (Exception ex)
            {
                NotificationManager.Exception(this, ex);
            }
            OnControlStateUpdated();
        }

        private void _treeFolders_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Only folders-only mode treats a double click on a folder as a final choice. In the
            // other modes, a double click only expands or collapses the node.
            if (_bOnlyDirectories && e.Node != null)
                OnItemSelected();
        }

        private void _listFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            List<string> names = new List<string>();
            foreach (object item in _listFiles.SelectedItems)
                names.Add((string)item);
            // Example: selecting "a.bak" and "b.bak" gives "a.bak;b.bak". An empty selection,
            // which also follows clearing the list, keeps whatever name was typed.
            if (names.Count > 0)
                _textEditFileName.Text = string.Join(";", names.ToArray());
            OnControlStateUpdated();
        }

        private void _listFiles_DoubleClick(object sender, EventArgs e)
        {
            if (_listFiles.SelectedItem != null)
                OnItemSelected();
        }

        private void _textEditFileName_EditValueChanged(object sender, EventArgs e)
        {
            OnControlStateUpdated();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// The controls dock in the reverse of the order they are added: the name panel takes the
        /// bottom strip first, then the tree the left side, then the splitter beside it, and the
        /// file list fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this._treeFolders = new System.Windows.Forms.TreeView();
            this._splitter = new System.Windows.Forms.Splitter();
            this._listFiles = new System.Windows.Forms.ListBox();
            this._panelFileName = new DevExpress.XtraEditors.PanelControl();
            this._labelFileName = new DevExpress.XtraEditors.LabelControl();
            this._textEditFileName = new DevExpress.XtraEditors.TextEdit();
            this.SuspendLayout();
            // 
            // _treeFolders
            // 
            this._treeFolders.Dock = System.Windows.Forms.DockStyle.Left;
            this._treeFolders.HideSelection = false;
            this._treeFolders.Name = "_treeFolders";
            this._treeFolders.Size = new System.Drawing.Size(220, 300);
            this._treeFolders.TabIndex = 0;
            this._treeFolders.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this._treeFolders_BeforeExpand);
            this._treeFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._treeFolders_AfterSelect);
            this._treeFolders.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this._treeFolders_NodeMouseDoubleClick);
            // 
            // _splitter
            // 
            this._splitter.Dock = System.Windows.Forms.DockStyle.Left;
            this._splitter.Name = "_splitter";
            this._splitter.Size = new System.Drawing.Size(4, 300);
            // 
            // _listFiles
            // 
            this._listFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this._listFiles.IntegralHeight = false;
            this._listFiles.Name = "_listFiles";
            this._listFiles.TabIndex = 1;
            this._listFiles.SelectedIndexChanged += new System.EventHandler(this._listFiles_SelectedIndexChanged);
            this._listFiles.DoubleClick += new System.EventHandler(this._listFiles_DoubleClick);
            // 
            // _panelFileName
            // 
            this._panelFileName.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._panelFileName.Controls.Add(this._textEditFileName);
            this._panelFileName.Controls.Add(this._labelFileName);
            this._panelFileName.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._panelFileName.Name = "_panelFileName";
            this._panelFileName.Size = new System.Drawing.Size(500, 30);
            // 
            // _labelFileName
            // 
            this._labelFileName.Location = new System.Drawing.Point(4, 9);
            this._labelFileName.Name = "_labelFileName";
            this._labelFileName.Size = new System.Drawing.Size(70, 13);
            // 
            // _textEditFileName
            // 
            this._textEditFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._textEditFileName.Location = new System.Drawing.Point(80, 6);
            this._textEditFileName.Name = "_textEditFileName";
            this._textEditFileName.Size = new System.Drawing.Size(416, 20);
            this._textEditFileName.TabIndex = 2;
            this._textEditFileName.EditValueChanged += new System.EventHandler(this._textEditFileName_EditValueChanged);
            // 
            // AdvBrowseControl
            // 
            this.Controls.Add(this._listFiles);
            this.Controls.Add(this._splitter);
            this.Controls.Add(this._treeFolders);
            this.Controls.Add(this._panelFileName);
            this.Name = "AdvBrowseControl";
            this.Size = new System.Drawing.Size(500, 330);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
