/*
 * Shows a modal tree of the drives, folders and files reachable through a BrowseHelper built on a
 * database connection, and returns the chosen path. Drives are listed when the dialog is built,
 * and a folder's contents are fetched only when it is first expanded, with a placeholder child
 * marking nodes not yet loaded. A node's image index records its kind (0 drive, 1 folder, 2 file,
 * 3 expanded folder), and path building and navigation both depend on it. FileBrowserDialog adds a
 * file-name box and ties the OK button to what is focused or typed.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Quest.Toad.Db;
using Quest.Toad.Notification;
using Quest.Toad.TreeList;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Common.OpenDialogs {
	public class BaseBrowserDialog : Base.BaseFormModal {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList il;
		protected System.Windows.Forms.Label lblPromt;
		protected BrowseHelper hlp;
		protected DevExpress.XtraTreeList.Columns.TreeListColumn treeGeneral;
		protected DevExpress.XtraEditors.SimpleButton btnOK;
		protected DevExpress.XtraEditors.SimpleButton btnCancel;
		protected DevExpress.XtraEditors.SimpleButton btnRefresh;
		public Quest.Toad.TreeList.ToadTreeList treeList;

		public BaseBrowserDialog(IConnection con) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// OK stays disabled until a subclass enables it for a suitable selection.
			btnOK.Enabled = false;
			treeList.StateImageList = il;
			hlp = new BrowseHelper(con);
			init();
		}

		/// <summary>
		/// Rebuilds the tree from the drive list. Each drive gets a placeholder child so it shows
		/// an expand button before its contents are read.
		/// </summary>
		private void init() {
			treeList.BeginUnboundLoad();
			treeList.Nodes.Clear();

			foreach (string drive in hlp.ListMedia()) {
				TreeListNode disk = treeList.AppendNode(new object[] {drive}, -1, 0, -1, 0);
				treeList.AppendNode(new object[] {TemporaryName}, disk.Id);
			}
			treeList.EndUnboundLoad();
		}

		public BaseBrowserDialog() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseBrowserDialog));
			this.treeList = new Quest.Toad.TreeList.ToadTreeList();
			this.treeGeneral = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.il = new System.Windows.Forms.ImageList(this.components);
			this.btnOK = new DevExpress.XtraEditors.SimpleButton();
			this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
			this.lblPromt = new System.Windows.Forms.Label();
			this.btnRefresh = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.treeList)).BeginInit();
			this.SuspendLayout();
			// 
			// treeList
			// 
			resources.ApplyResources(this.treeList, "treeList");
			this.treeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeGeneral});
			this.helpTopicProvider.SetHelpFile(this.treeList, resources.GetString("treeList.HelpFile"));
			this.helpTopicProvider.SetHelpTopic(this.treeList, resources.GetString("treeList.HelpTopic"));
			this.treeList.Name = "treeList";
			this.treeList.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.treeList.OptionsView.ShowColumns = false;
			this.treeList.OptionsView.ShowHorzLines = false;
			this.treeList.OptionsView.ShowIndicator = false;
			this.treeList.OptionsView.ShowVertLines = false;
			this.treeList.BeforeCollapse += new DevExpress.XtraTreeList.BeforeCollapseEventHandler(this.treeList_BeforeCollapse);
			this.treeList.BeforeExpand += new DevExpress.XtraTreeList.BeforeExpandEventHandler(this.treeList_BeforeExpand);
			// 
			// treeGeneral
			// 
			resources.ApplyResources(this.treeGeneral, "treeGeneral");
			this.treeGeneral.FieldName = "Name";
			this.treeGeneral.Name = "treeGeneral";
			this.treeGeneral.OptionsColumn.AllowEdit = false;
			this.treeGeneral.OptionsColumn.AllowMove = false;
			this.treeGeneral.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.treeGeneral.OptionsColumn.AllowSort = false;
			this.treeGeneral.OptionsColumn.ReadOnly = true;
			this.treeGeneral.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// il
			// 
			this.il.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il.ImageStream")));
			this.il.TransparentColor = System.Drawing.Color.Transparent;
			this.il.Images.SetKeyName(0, "Disk2.png");
			this.il.Images.SetKeyName(1, "Folder2.png");
			this.il.Images.SetKeyName(2, "File2.png");
			this.il.Images.SetKeyName(3, "OpenFolder2.png");
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.helpTopicProvider.SetHelpFile(this.btnOK, resources.GetString("btnOK.HelpFile"));
			this.helpTopicProvider.SetHelpTopic(this.btnOK, resources.GetString("btnOK.HelpTopic"));
			this.btnOK.Name = "btnOK";
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.helpTopicProvider.SetHelpFile(this.btnCancel, resources.GetString("btnCancel.HelpFile"));
			this.helpTopicProvider.SetHelpTopic(this.btnCancel, resources.GetString("btnCancel.HelpTopic"));
			this.btnCancel.Name = "btnCancel";
			// 
			// lblPromt
			// 
			resources.ApplyResources(this.lblPromt, "lblPromt");
			this.helpTopicProvider.SetHelpFile(this.lblPromt, resources.GetString("lblPromt.HelpFile"));
			this.helpTopicProvider.SetHelpTopic(this.lblPromt, resources.GetString("lblPromt.HelpTopic"));
			this.lblPromt.Name = "lblPromt";
			this.toolTip.SetSuperTip(this.lblPromt, null);
			// 
			// btnRefresh
			// 
			resources.ApplyResources(this.btnRefresh, "btnRefresh");
			this.helpTopicProvider.SetHelpFile(this.btnRefresh, resources.GetString("btnRefresh.HelpFile"));
			this.helpTopicProvider.SetHelpTopic(this.btnRefresh, resources.GetString("btnRefresh.HelpTopic"));
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// BaseBrowserDialog
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.btnRefresh);
			this.Controls.Add(this.lblPromt);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.treeList);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.helpTopicProvider.SetHelpFile(this, resources.GetString("$this.HelpFile"));
			this.helpTopicProvider.SetHelpTopic(this, resources.GetString("$this.HelpTopic"));
			this.Name = "BaseBrowserDialog";
			this.toolTip.SetSuperTip(this, null);
			((System.ComponentModel.ISupportInitialize)(this.treeList)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		/// <summary>
		/// Rebuilds a node's full path from its ancestors. For a drive "C:\", a folder "Data" and a
		/// file "a.txt", the file gives "a.txt", then "Data\a.txt", then "C:\Data\a.txt", because
		/// the root's text is prepended with no separator. A folder node gets a trailing backslash,
		/// so "Data" yields "C:\Data\".
		/// </summary>
		protected string GetNodePath(TreeListNode node) {
			string result = node.GetValue(0).ToString();
			if (node.ImageIndex != 2 && result.Length > 0 && result[result.Length - 1] != '\\') {
				result += "\\";
			}
			node = node.ParentNode;
			while (node != null) {
				result = node.GetValue(0).ToString() + (node.ParentNode == null ? string.Empty : "\\") + result;
				node = node.ParentNode;
			}
			return result;
		}
		protected static string TemporaryName = "TemporaryName";
		/// <summary>
		/// On first expansion the placeholder is removed, and the folder's subfolders and files are
		/// appended. "." and ".." are skipped, and each subfolder gets its own placeholder. Any
		/// exception while listing is ignored, and because the placeholder is already gone, the
		/// node is not reloaded on a later expand.
		/// </summary>
		protected virtual void treeList_BeforeExpand(object sender, DevExpress.XtraTreeList.BeforeExpandEventArgs e) {
			if (e.Node.ImageIndex == 1) {
				e.Node.StateImageIndex = 3;
				e.Node.ImageIndex = 3;
			}
			if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].GetValue(0) as string == TemporaryName) {
				treeList.BeginUnboundLoad();
				e.Node.Nodes.RemoveAt(0);
				try {
					string fullname = GetNodePath(e.Node);
					foreach (string dir in hlp.ListDirectories(fullname)) {
						if (dir != "." && dir != "..") {
							TreeListNode dirNode = treeList.AppendNode(new object[] {dir}, e.Node.Id, 1, -1, 1);
							treeList.AppendNode(new object[] {TemporaryName}, dirNode.Id);
						}
					}
					foreach (string file in hlp.ListFiles(fullname)) {
						treeList.AppendNode(new object[] {file}, e.Node.Id, 2, -1, 2);
					}
				} catch {
				}
				treeList.EndUnboundLoad();
			}
		}

		private void treeList_BeforeCollapse(object sender, DevExpress.XtraTreeList.BeforeCollapseEventArgs e) {
			if (e.Node.ImageIndex == 3) {
				e.Node.StateImageIndex = 1;
				e.Node.ImageIndex = 1;
			}
		}
		public virtual string SelectedPath {
			get {
				if (treeList.Selection.Count > 0) {
					return GetNodePath(treeList.Selection[0]);
				}
				return string.Empty;
			}
			set {
				BrowseToFolder(value, treeList.Nodes);
			}
		}

		public void SetHint(string hint) {
			lblPromt.Text = hint;
		}
		/// <summary>
		/// Walks one path segment per tree level. For "C:\Data\x.txt" the first segment is "C:",
		/// which matches a node named "C:" or "C:\" regardless of case, since the product of the
		/// two comparisons is zero when either one is. The node is expanded, which loads its
		/// children, and the walk continues with "Data\x.txt" inside it. Only drives and folders
		/// are descended into, and an unmatched segment ends the walk quietly.
		/// </summary>
		private void BrowseToFolder(string folder, TreeListNodes nodes) {
			if (string.IsNullOrEmpty(folder)) return;
			string realDir = folder.Substring(0, folder.IndexOf("\\") > 0 ? folder.IndexOf("\\") : folder.Length);
			foreach (TreeListNode node in nodes) {
				if (
					string.Compare(node.GetValue(0) as string, realDir, true) * string.Compare(node.GetValue(0) as string, realDir + "\\", true) == 0) {
					node.Expanded = true;
					treeList.FocusedNode = node;
					if (node.ImageIndex == 0 || node.ImageIndex == 1 || node.ImageIndex == 3) {
						if (folder != realDir) {
							BrowseToFolder(folder.Substring(folder.IndexOf("\\") + 1), node.Nodes);
						}
					}
					return;
				}
			}
		}
		/// <summary>
		/// Reloads the tree from a refreshed helper and goes back to the previously selected path.
		/// The cursor is reset on both the normal and the error path.
		/// </summary>
		private void btnRefresh_Click(object sender, EventArgs e) {
			try {
				Cursor = Cursors.WaitCursor;
				hlp.Refresh();
				string oldPath = SelectedPath;
				init();
				SelectedPath = oldPath;
				Cursor = Cursors.Arrow;
			} catch (Exception ex) {
				Cursor = Cursors.Arrow;
				NotificationManager.Exception(this, ex);
			}

		}

	}


	public sealed class FileBrowserDialog : BaseBrowserDialog {
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.TextEdit textFilename;
		private System.Windows.Forms.Label lblFilename;

		private bool existingFilesOnly = true;
		[System.ComponentModel.Browsable(false)]
		public bool ExistingFilesOnly {
			get {
				return existingFilesOnly;
			}
			// Turning this off enables OK and the file-name box so any name can be typed. Turning
			// it on again leaves OK as it is until the focused node changes.
			set {
				existingFilesOnly = value;
				if (!existingFilesOnly) {
					btnOK.Enabled = true;
				}
				textFilename.Properties.ReadOnly = value;
				lblFilename.Enabled = !value;
				textFilename.Enabled = !value;
			}
		}

		public FileBrowserDialog(IConnection con)
			: base(con) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			btnRefresh.Top = btnOK.Top;
			Text = string.Format(Global.GetString(GetType(), "Browse For File - {0}"), con.Name);
			treeList.FocusedNodeChanged += new FocusedNodeChangedEventHandler(treeList_FocusedNodeChanged);
			// Re-applies the default so the controls match it.
			ExistingFilesOnly = existingFilesOnly;
		}

		/// <summary>
		/// When free names are allowed, the typed name replaces the last segment. A selection of
		/// "C:\Data\old.txt" with the text "new.txt" gives "C:\Data\new.txt", and a selected folder
		/// "C:\Data\" gives the same result.
		/// </summary>
		public override string SelectedPath {
			get {
				string result = base.SelectedPath;
				if (existingFilesOnly) {
					return result;
				} else {
					if (result.LastIndexOf('\\') > 0) {
						return result.Substring(0, result.LastIndexOf('\\') + 1) + textFilename.Text.Trim();
					}
					return result;
				}
			}
			set {
				base.SelectedPath = value;
				if (!existingFilesOnly && value != null && value.LastIndexOf('\\') >= 0) {
					textFilename.Text = value.Substring(value.LastIndexOf('\\') + 1);
				}
			}
		}

		/// <summary>
		/// Focusing a file copies its name into the box. When only existing files are allowed, OK
		/// is enabled just while a file is focused.
		/// </summary>
		private void treeList_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
			if (e.Node != null && e.Node.ImageIndex == 2) {
				textFilename.Text = e.Node.GetValue(0) as string;
				if (existingFilesOnly) {
					btnOK.Enabled = true;
				}
			} else {
				if (existingFilesOnly) {
					textFilename.Text = string.Empty;
				}
				if (existingFilesOnly) {
					btnOK.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileBrowserDialog));
			this.textFilename = new DevExpress.XtraEditors.TextEdit();
			this.lblFilename = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.textFilename.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// lblPromt
			// 
			this.helpTopicProvider.SetHelpFile(this.lblPromt, "");
			this.helpTopicProvider.SetHelpTopic(this.lblPromt, "");
			this.toolTip.SetSuperTip(this.lblPromt, null);
			// 
			// treeGeneral
			// 
			this.treeGeneral.OptionsColumn.AllowEdit = false;
			this.treeGeneral.OptionsColumn.AllowMove = false;
			this.treeGeneral.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.treeGeneral.OptionsColumn.AllowSort = false;
			this.treeGeneral.OptionsColumn.ReadOnly = true;
			this.treeGeneral.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// btnOK
			// 
			this.helpTopicProvider.SetHelpFile(this.btnOK, "");
			this.helpTopicProvider.SetHelpTopic(this.btnOK, "");
			// 
			// btnCancel
			// 
			this.helpTopicProvider.SetHelpFile(this.btnCancel, "");
			this.helpTopicProvider.SetHelpTopic(this.btnCancel, "");
			// 
			// btnRefresh
			// 
			this.helpTopicProvider.SetHelpFile(this.btnRefresh, "");
			this.helpTopicProvider.SetHelpTopic(this.btnRefresh, "");
			// 
			// textFilename
			// 
			this.helpTopicProvider.SetHelpFile(this.textFilename, "");
			this.helpTopicProvider.SetHelpTopic(this.textFilename, "");
			resources.ApplyResources(this.textFilename, "textFilename");
			this.textFilename.Name = "textFilename";
			this.textFilename.Properties.ReadOnly = true;
			// 
			// lblFilename
			// 
			this.helpTopicProvider.SetHelpFile(this.lblFilename, "");
			this.helpTopicProvider.SetHelpTopic(this.lblFilename, "");
			resources.ApplyResources(this.lblFilename, "lblFilename");
			this.lblFilename.Name = "lblFilename";
			this.toolTip.SetSuperTip(this.lblFilename, null);
			// 
			// FileBrowserDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblFilename);
			this.Controls.Add(this.textFilename);
			this.helpTopicProvider.SetHelpFile(this, "");
			this.helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "FileBrowserDialog";
			this.toolTip.SetSuperTip(this, null);
			this.Controls.SetChildIndex(this.btnRefresh, 0);
			this.Controls.SetChildIndex(this.lblPromt, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.textFilename, 0);
			this.Controls.SetChildIndex(this.lblFilename, 0);
			((System.ComponentModel.ISupportInitialize)(this.textFilename.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}

}
