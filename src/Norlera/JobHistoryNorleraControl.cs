/*
 * Shows the run history behind a job object in a tree, with a message box and a notification box
 * for the selected entry. Assigning Trl drops the previous history source and cancels its pending
 * load. It then builds a JobHistoryTrl at the job's location plus "/JOBHISTORY" and subscribes
 * trl_Updated. The _subscribeIndicator flag makes each assignment populate the tree at most once,
 * either right away from cached rows or on the first Updated event. CheckControl decides whether
 * an existing control can be reused for a new Trl.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;
using Quest.Toad.TreeList;
using DevExpress.XtraTreeList.Columns;
using Quest.Toad.Norlera;
using Quest.Toad.Util;
using Quest.Toad.Trl;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Trl.Jobs;
using Quest.Toad.SqlServer.Doe.Job;

namespace Quest.Toad.SqlServer.Norlera
{
	public sealed class JobHistoryNorleraControl : NorleraUserControl
	{
		private System.ComponentModel.IContainer components;
		private SplitterControl splitterControl1;
		private ToadTreeList treeHistory;
		private TreeListColumn colHistoryID;
		private TreeListColumn colHistoryName;
		private TreeListColumn colHistoryRun;
		private TreeListColumn colHistoryResult;
		private TreeListColumn colHistoryNotified;
		private RepositoryItemPictureEdit repPictureEdit;
		private ImageList imageList1;
		private TreeListColumn colHistoryDuration;
		private LabelControl labelControl2;
		private MemoEdit memoHistoryText;
		private TextEdit textHistoryNotified;
		private LabelControl labelControl1;
		private PanelControl panelControl1;

		/// <summary>
		/// This is the history source derived from the assigned Trl. It is kept separately from
		/// base.Trl.
		/// </summary>
		private JobHistoryTrl _trl = null;
		/// <summary>
		/// The flag is set when a Trl assignment arms a load and cleared once population runs or a
		/// new Trl is assigned.
		/// </summary>
		private bool _subscribeIndicator;

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JobHistoryNorleraControl));
			this.textHistoryNotified = new DevExpress.XtraEditors.TextEdit();
			this.memoHistoryText = new DevExpress.XtraEditors.MemoEdit();
			this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
			this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
			this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
			this.splitterControl1 = new DevExpress.XtraEditors.SplitterControl();
			this.treeHistory = new Quest.Toad.TreeList.ToadTreeList();
			this.colHistoryID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.colHistoryName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.colHistoryRun = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.colHistoryResult = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.colHistoryNotified = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.repPictureEdit = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
			this.colHistoryDuration = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			((System.ComponentModel.ISupportInitialize)(this.textHistoryNotified.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.memoHistoryText.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeHistory)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repPictureEdit)).BeginInit();
			this.SuspendLayout();
			// 
			// textHistoryNotified
			// 
			resources.ApplyResources(this.textHistoryNotified, "textHistoryNotified");
			this.helpTopicProvider.SetHelpFile(this.textHistoryNotified, "");
			this.helpTopicProvider.SetHelpTopic(this.textHistoryNotified, "");
			this.textHistoryNotified.Name = "textHistoryNotified";
			this.textHistoryNotified.Properties.ReadOnly = true;
			// 
			// memoHistoryText
			// 
			resources.ApplyResources(this.memoHistoryText, "memoHistoryText");
			this.helpTopicProvider.SetHelpFile(this.memoHistoryText, "");
			this.helpTopicProvider.SetHelpTopic(this.memoHistoryText, "");
			this.memoHistoryText.Name = "memoHistoryText";
			this.memoHistoryText.Properties.ReadOnly = true;
			// 
			// labelControl1
			// 
			this.helpTopicProvider.SetHelpFile(this.labelControl1, "");
			this.helpTopicProvider.SetHelpTopic(this.labelControl1, "");
			resources.ApplyResources(this.labelControl1, "labelControl1");
			this.labelControl1.Name = "labelControl1";
			// 
			// panelControl1
			// 
			this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panelControl1.Controls.Add(this.labelControl2);
			this.panelControl1.Controls.Add(this.memoHistoryText);
			this.panelControl1.Controls.Add(this.textHistoryNotified);
			this.panelControl1.Controls.Add(this.labelControl1);
			resources.ApplyResources(this.panelControl1, "panelControl1");
			this.helpTopicProvider.SetHelpFile(this.panelControl1, "");
			this.helpTopicProvider.SetHelpTopic(this.panelControl1, "");
			this.panelControl1.Name = "panelControl1";
			// 
			// labelControl2
			// 
			this.helpTopicProvider.SetHelpFile(this.labelControl2, "");
			this.helpTopicProvider.SetHelpTopic(this.labelControl2, "");
			resources.ApplyResources(this.labelControl2, "labelControl2");
			this.labelControl2.Name = "labelControl2";
			// 
			// splitterControl1
			// 
			resources.ApplyResources(this.splitterControl1, "splitterControl1");
			this.helpTopicProvider.SetHelpFile(this.splitterControl1, "");
			this.helpTopicProvider.SetHelpTopic(this.splitterControl1, "");
			this.splitterControl1.Name = "splitterControl1";
			this.splitterControl1.TabStop = false;
			// 
			// treeHistory
			// 
			this.treeHistory.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colHistoryID,
            this.colHistoryName,
            this.colHistoryRun,
            this.colHistoryResult,
            this.colHistoryNotified,
            this.colHistoryDuration});
			resources.ApplyResources(this.treeHistory, "treeHistory");
			this.globalImageListManager.SetGlobalImages(this.treeHistory, new string[] {
            "SelectImageList"});
			this.helpTopicProvider.SetHelpFile(this.treeHistory, "");
			this.helpTopicProvider.SetHelpTopic(this.treeHistory, "");
			this.treeHistory.Name = "treeHistory";
			this.treeHistory.OptionsBehavior.AutoNodeHeight = false;
			this.treeHistory.OptionsMenu.EnableColumnMenu = false;
			this.treeHistory.OptionsMenu.EnableFooterMenu = false;
			this.treeHistory.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.treeHistory.OptionsView.ShowIndicator = false;
			this.treeHistory.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repPictureEdit});
			this.treeHistory.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.Solid;
			this.treeHistory.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.treeHistory_FocusedNodeChanged);
			// 
			// colHistoryID
			// 
			resources.ApplyResources(this.colHistoryID, "colHistoryID");
			this.colHistoryID.FieldName = "ID";
			this.colHistoryID.Name = "colHistoryID";
			this.colHistoryID.OptionsColumn.AllowEdit = false;
			this.colHistoryID.OptionsColumn.AllowMove = false;
			this.colHistoryID.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.colHistoryID.OptionsColumn.AllowSort = false;
			this.colHistoryID.OptionsColumn.ReadOnly = true;
			this.colHistoryID.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// colHistoryName
			// 
			resources.ApplyResources(this.colHistoryName, "colHistoryName");
			this.colHistoryName.FieldName = "Name";
			this.colHistoryName.Name = "colHistoryName";
			this.colHistoryName.OptionsColumn.AllowEdit = false;
			this.colHistoryName.OptionsColumn.AllowMove = false;
			this.colHistoryName.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.colHistoryName.OptionsColumn.AllowSort = false;
			this.colHistoryName.OptionsColumn.ReadOnly = true;
			this.colHistoryName.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// colHistoryRun
			// 
			resources.ApplyResources(this.colHistoryRun, "colHistoryRun");
			this.colHistoryRun.FieldName = "Ran";
			this.colHistoryRun.Name = "colHistoryRun";
			this.colHistoryRun.OptionsColumn.AllowEdit = false;
			this.colHistoryRun.OptionsColumn.AllowMove = false;
			this.colHistoryRun.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.colHistoryRun.OptionsColumn.AllowSort = false;
			this.colHistoryRun.OptionsColumn.ReadOnly = true;
			this.colHistoryRun.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// colHistoryResult
			// 
			resources.ApplyResources(this.colHistoryResult, "colHistoryResult");
			this.colHistoryResult.FieldName = "Result";
			this.colHistoryResult.Name = "colHistoryResult";
			this.colHistoryResult.OptionsColumn.AllowEdit = false;
			this.colHistoryResult.OptionsColumn.AllowMove = false;
			this.colHistoryResult.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.colHistoryResult.OptionsColumn.AllowSort = false;
			this.colHistoryResult.OptionsColumn.ReadOnly = true;
			this.colHistoryResult.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// colHistoryNotified
			// 
			resources.ApplyResources(this.colHistoryNotified, "colHistoryNotified");
			this.colHistoryNotified.ColumnEdit = this.repPictureEdit;
			this.colHistoryNotified.FieldName = "Picture";
			this.colHistoryNotified.Name = "colHistoryNotified";
			this.colHistoryNotified.OptionsColumn.AllowEdit = false;
			this.colHistoryNotified.OptionsColumn.AllowMove = false;
			this.colHistoryNotified.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.colHistoryNotified.OptionsColumn.AllowSort = false;
			this.colHistoryNotified.OptionsColumn.ReadOnly = true;
			this.colHistoryNotified.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// repPictureEdit
			// 
			this.repPictureEdit.Name = "repPictureEdit";
			this.repPictureEdit.ShowMenu = false;
			// 
			// colHistoryDuration
			// 
			resources.ApplyResources(this.colHistoryDuration, "colHistoryDuration");
			this.colHistoryDuration.FieldName = "Duration";
			this.colHistoryDuration.Name = "colHistoryDuration";
			this.colHistoryDuration.OptionsColumn.AllowEdit = false;
			this.colHistoryDuration.OptionsColumn.AllowMove = false;
			this.colHistoryDuration.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.colHistoryDuration.OptionsColumn.AllowSort = false;
			this.colHistoryDuration.OptionsColumn.ReadOnly = true;
			this.colHistoryDuration.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			this.imageList1.Images.SetKeyName(3, "");
			this.imageList1.Images.SetKeyName(4, "");
			this.imageList1.Images.SetKeyName(5, "");
			this.imageList1.Images.SetKeyName(6, "");
			this.imageList1.Images.SetKeyName(7, "");
			// 
			// JobHistoryNorleraControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.treeHistory);
			this.Controls.Add(this.splitterControl1);
			this.Controls.Add(this.panelControl1);
			this.helpTopicProvider.SetHelpFile(this, "");
			this.helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "JobHistoryNorleraControl";
			((System.ComponentModel.ISupportInitialize)(this.textHistoryNotified.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.memoHistoryText.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			this.panelControl1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeHistory)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repPictureEdit)).EndInit();
			this.ResumeLayout(false);

        }
        #endregion
        
		public JobHistoryNorleraControl()
		{
			InitializeComponent();
		}

		private void PopulateHistory()
		{
			// The flag is cleared before any work, so a second call for the same assignment does
			// nothing.
			if (!_subscribeIndicator)
				return;
			_subscribeIndicator = false;

			Cursor curCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			TreeListNode parentNode = null;
			TreeListNode childNode = null;

			try
			{
				JobHistoryTrl jobHistory = this._trl;
				List<HistoryForJob> his = jobHistory.History;
				if (his.Count > 0)
				{
					// Images from imageList1 are attached by PictureIndex before any node is
					// built, so the Picture column can show them.
					foreach (HistoryForJob hfj in his)
						hfj.Picture = this.imageList1.Images[hfj.PictureIndex];

					// The first entry's message is shown unformatted at first, because
					// FormatMessage runs only on a focus change.
					this.memoHistoryText.Text = his[0].Message;
					this.textHistoryNotified.Text = his[0].Notification;
					this.treeHistory.Nodes.Clear();

					this.treeHistory.BeginUpdate();
					TreeListNode thisNode;
					int imageIndex;
					foreach (HistoryForJob hfj in his)
					{
						// An entry with Id 0 starts a new top-level node, and the nonzero entries
						// after it become its children. For example, ids 0,1,2,0,1 give two
						// parents, one with two children and one with one child.
						if (hfj.Id == 0)
						{
							imageIndex = hfj.Ok ? 15 : 330;
							parentNode = this.treeHistory.AppendNode(string.Empty, -1, imageIndex, imageIndex, imageIndex);
							thisNode = parentNode;
						}
						else
						{
							// When nonzero entries come before any Id 0, a parent labelled with
							// the localized "In progress" is made first. It takes the first such
							// entry's Id, run time, picture and duration, and has an empty name.
							if (parentNode == null)
							{
								imageIndex = 487;
								parentNode = this.treeHistory.AppendNode(string.Empty, -1, imageIndex, imageIndex, imageIndex);
								thisNode = parentNode;
								thisNode.SetValue(colHistoryID.FieldName, hfj.Id);
								thisNode.SetValue(colHistoryName.FieldName, "");
								thisNode.SetValue(colHistoryRun.FieldName, hfj.RunAt);
								thisNode.SetValue(colHistoryResult.FieldName, Global.GetString(typeof(JobHistoryNorleraControl), "In progress"));
								thisNode.SetValue(colHistoryNotified.FieldName, hfj.Picture);
								thisNode.SetValue(colHistoryDuration.FieldName, hfj.DurString);
							}
							imageIndex = hfj.Ok ? 15 : 330;
							childNode = this.treeHistory.AppendNode(string.Empty, parentNode.Id, imageIndex, imageIndex, imageIndex);
							thisNode = childNode;
						}
						thisNode.SetValue(colHistoryID.FieldName, hfj.Id);
						thisNode.SetValue(colHistoryName.FieldName, hfj.Name);
						thisNode.SetValue(colHistoryRun.FieldName, hfj.RunAt);
						thisNode.SetValue(colHistoryResult.FieldName, hfj.Result);
						thisNode.SetValue(colHistoryNotified.FieldName, hfj.Picture);
						thisNode.SetValue(colHistoryDuration.FieldName, hfj.DurString);
						// The Tag holds the entry so that the focus handler can show its message
						// and notification.
						thisNode.Tag = hfj;
					}
					this.treeHistory.EndUpdate();
				}
				else
				{
					// An empty history clears both text boxes and the tree.
					this.memoHistoryText.Text = null;
					this.textHistoryNotified.Text = null;
					this.treeHistory.Nodes.Clear();
				}
			}
			catch (Exception e)
			{
				// Errors are reported through NotificationManager instead of being rethrown, and
				// the cursor is restored in the finally block.
				NotificationManager.Exception(this, e);
			}
			finally
			{
				this.Cursor = curCursor;
			}
		}

		private void treeHistory_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			// The boxes update only when the tree itself has focus and the node carries an entry.
			if (this.treeHistory.Focused && e.Node != null && e.Node.Tag != null)
			{
				HistoryForJob history = e.Node.Tag as HistoryForJob;
				this.memoHistoryText.Text = this.FormatMessage(history.Message);
				this.textHistoryNotified.Text = history.Notification;
			}
		}

		/// <summary>
		/// Every period gets a line break after it, and each "Exec" gets one before it. For
		/// example, "Done. Exec x" becomes "Done." + NewLine + " " + NewLine + "Exec x".
		/// </summary>
		private string FormatMessage(string originalMessage)
		{
			return
				originalMessage.Replace(".", "." + System.Environment.NewLine)
				.Replace("Exec", System.Environment.NewLine +"Exec");
		}

		/// <summary>
		/// A control of this type is reused in two cases. If neither Trl is a BaseSqlTrl, the
		/// runtime types must match and the old Trl must be non-null. If both are BaseSqlTrl, the
		/// types and Statement must match. Any other case returns a new control.
		/// </summary>
		public static JobHistoryNorleraControl CheckControl(ITrl trl, Control oldControl)
		{
			JobHistoryNorleraControl norleraControl = oldControl as JobHistoryNorleraControl;

			if (norleraControl != null)
			{
				BaseSqlTrl trl1 = norleraControl.Trl as BaseSqlTrl;
				BaseSqlTrl trl2 = trl as BaseSqlTrl;
				if (trl1 == null && trl2 == null)
				{
					if (norleraControl.Trl != null && trl.GetType() == norleraControl.Trl.GetType())
						return norleraControl;
				}
				else if (trl1 != null && trl2 != null && trl1.GetType() == trl2.GetType() && trl1.Statement == trl2.Statement)
					return norleraControl;
			}
			return new JobHistoryNorleraControl();
		}

		public override Control MainControl
		{
			get
			{
				return this.treeHistory;
			}
		}

		/// <summary>
		/// This is left empty because updates arrive through trl_Updated on the history source
		/// instead.
		/// </summary>
		protected override void TrlUpdated(object sender, EventArgs eventArgs)
		{
		}

		public override ITrl Trl
		{
			get
			{
				return base.Trl;
			}
			set
			{
				// Disarms the control first, so an event from the old source cannot populate the
				// tree.
				this._subscribeIndicator = false;
				if (this._trl != null)
				{
					this._trl.Updated -= new EventHandler(this.trl_Updated);
					if (this._trl.Adapter != null)
						this._trl.Adapter.Cancel();
				}
				this._trl = null;
				base.Trl = value;
				if (value != null && !value.Disposed && value.Connection != null)
				{
					// The history location is the job's location for the assigned object name and
					// schema, plus "/JOBHISTORY".
					string parentLocation = JobTrl.GetJobTrlLocation(value.Connection, value.Parser.DatabaseObject, value.Parser.Schema);

					this._trl = new JobHistoryTrl(parentLocation + "/JOBHISTORY", value.Connection);
					// The control is armed before subscribing and before the checks below, so that
					// cached data can populate immediately.
					this._subscribeIndicator = true;
					this._trl.Updated += new EventHandler(this.trl_Updated);
					this._trl.BackgroundProcessing = true;
					if (this._trl.FastTable.Rows.Count > 0)
						this.trl_Updated(null, null);

					// When nothing is cached and no load is running, the cache is invalidated. The
					// tree is then populated at once if that leaves rows or columns in the table.
					if (this._trl.FastTable.Rows.Count < 1 && this._trl.Adapter == null)
					{
						this._trl.InvalidateCache();
						if (this._trl.FastTable.Rows.Count > 0 || this._trl.FastTable.Columns.Count > 0)
							this.trl_Updated(null, null);
					}
				}
			}
		}

		void trl_Updated(object sender, EventArgs e)
		{
			// This handler runs once: it unsubscribes before populating, so later Updated events
			// do not refill the tree.
			if (_subscribeIndicator)
			{
				if (this._trl != null)
				{
					this._trl.Updated -= new EventHandler(this.trl_Updated);
					this.PopulateHistory();
				}
				this._subscribeIndicator = false;
			}
		}
	}
}
