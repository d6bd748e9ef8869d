/*
 * Lets the user edit a trigger's name, options, firing events and body. Body and event changes are
 * written into the bound ServerTriggerProperties as they happen. The name is not written back: it
 * is read through TriggerName, and TriggerNameChanged tells listeners that it changed.
 * ActivateControl must run before any edit reaches the properties. It moves the TriggerTypeChanged
 * subscription to the new properties, and that event rebuilds the tree from EventsTree. Tree check
 * events are ignored while _bFillingTree is set, both during a rebuild and during the refresh
 * after a user check.
 */
namespace Quest.Toad.SqlServer.Doe.ServerTriggers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.Util;

    /// <summary>
    /// General page of the server and database trigger editor: the trigger name, the trigger
    /// options in a property grid, the tree of events that fire the trigger and the trigger body.
    /// Edits go straight into the bound ServerTriggerProperties.
    /// </summary>
    public sealed class ServerTriggerControl : BaseControl
    {
        private IContainer components;
        private DevExpress.XtraEditors.PanelControl pnlName;
        private DevExpress.XtraEditors.LabelControl lblName;
        private DevExpress.XtraEditors.TextEdit txtName;
        private BasePropertyGrid basePropsGridTriggerProps;
        private DevExpress.XtraEditors.PanelControl pnlEvents;
        private DevExpress.XtraEditors.LabelControl lblEvents;
        private TreeView treeEvents;
        private DevExpress.XtraEditors.LabelControl lblBody;
        private Quest.Toad.Editor.EditorControl editorControlBody;

        private ServerTriggerProperties _serverTriggerProperties;
        /// <summary>
        /// Set while the tree is being filled, so the check events it raises are not taken as
        /// user edits.
        /// </summary>
        private bool _bFillingTree;

        /// <summary>
        /// Raised when the user changes the trigger name.
        /// </summary>
        public event EventHandler TriggerNameChanged;

        public ServerTriggerControl()
        {
            this.InitializeComponent();

            this.lblName.Text = Global.GetString(typeof(ServerTriggerControl), "Name:");
            this.lblEvents.Text = Global.GetString(typeof(ServerTriggerControl), "Events:");
            this.lblBody.Text = Global.GetString(typeof(ServerTriggerControl), "Trigger body:");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_serverTriggerProperties != null)
                {
                    // Unsubscribes so that a later type change does not refresh a disposed
                    // control.
                    _serverTriggerProperties.TriggerTypeChanged -= OnTriggerTypeChanged;
                }
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Public members

        /// <summary>
        /// Binds the page to the trigger properties and shows them.
        /// </summary>
        public void ActivateControl(ServerTriggerProperties serverTriggerProperties)
        {
            // Detaches from the previous properties so their type changes no longer rebuild this
            // page.
            if (_serverTriggerProperties != null)
            {
                _serverTriggerProperties.TriggerTypeChanged -= OnTriggerTypeChanged;
            }
            _serverTriggerProperties = serverTriggerProperties;
            // The argument must not be null, since it is used at once.
            _serverTriggerProperties.TriggerTypeChanged += OnTriggerTypeChanged;

            this.txtName.Text = _serverTriggerProperties.TriggerName;
            this.basePropsGridTriggerProps.SelectedObject = _serverTriggerProperties;
            // Without a Trl the editor has no connection.
            this.editorControlBody.Connection = _serverTriggerProperties.Trl != null ? _serverTriggerProperties.Trl.Connection : null;
            this.editorControlBody.Editor.Text = _serverTriggerProperties.Body ?? string.Empty;
            FillEventsTree();
        }

        public string TriggerName
        {
            get { return this.txtName.Text; }
        }

        public void SetFocus()
        {
            this.txtName.Focus();
        }

        /// <summary>
        /// A missing or duplicate name is reported next to the name field.
        /// </summary>
        public Control MissingNameExceptionPlace
        {
            get { return this.txtName; }
        }

        /// <summary>
        /// An empty event list is reported next to the events title.
        /// </summary>
        public Control EventListTitle
        {
            get { return this.lblEvents; }
        }

        /// <summary>
        /// A missing body is reported next to the body title.
        /// </summary>
        public Control TriggerBodyTitle
        {
            get { return this.lblBody; }
        }

        #endregion

        #region Events tree

        private void FillEventsTree()
        {
            _bFillingTree = true;
            try
            {
                // BeginUpdate holds back redrawing while every node is cleared and added again.
                this.treeEvents.BeginUpdate();
                this.treeEvents.Nodes.Clear();
                if (_serverTriggerProperties != null && _serverTriggerProperties.EventsTree != null)
                {
                    foreach (NodeSqlEvent node in _serverTriggerProperties.EventsTree)
                    {
                        this.treeEvents.Nodes.Add(CreateTreeNode(node));
                    }
                }
                this.treeEvents.EndUpdate();
            }
            finally
            {
                // Reset in finally, so a failed fill does not leave every later user check
                // ignored.
                _bFillingTree = false;
            }
        }

        private static TreeNode CreateTreeNode(NodeSqlEvent node)
        {
            // The event node is kept in Tag, where the check handler writes its state and the
            // refresh reads it back.
            TreeNode treeNode = new TreeNode(node.EventName);
            treeNode.Tag = node;
            // A group shows checked only when all its events are.
            treeNode.Checked = node.Checked == true;
            // The tree copies the event structure exactly, one TreeNode per event node and at any
            // depth.
            foreach (NodeSqlEvent child in node.ChildNodes)
            {
                treeNode.Nodes.Add(CreateTreeNode(child));
            }
            return treeNode;
        }

        /// <summary>
        /// Shows the check state of the events again after a group was checked or unchecked.
        /// </summary>
        private static void RefreshTreeNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode treeNode in nodes)
            {
                NodeSqlEvent node = treeNode.Tag as NodeSqlEvent;
                if (node != null)
                {
                    // Nodes without an event in Tag are left as they are, but their children are
                    // still refreshed.
                    treeNode.Checked = node.Checked == true;
                }
                RefreshTreeNodes(treeNode.Nodes);
            }
        }

        private void treeEvents_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (_bFillingTree)
            {
                return;
            }
            NodeSqlEvent node = e.Node.Tag as NodeSqlEvent;
            if (node == null)
            {
                return;
            }
            // Checking a group checks all of its events.
            node.Checked = e.Node.Checked;
            // Each checkbox that the refresh changes raises AfterCheck again; the flag keeps those
            // calls from being written back as edits and starting the refresh over.
            _bFillingTree = true;
            try
            {
                RefreshTreeNodes(this.treeEvents.Nodes);
            }
            finally
            {
                _bFillingTree = false;
            }
        }

        private void OnTriggerTypeChanged(object sender, EventArgs e)
        {
            // Logon and DDL triggers fire on different events.
            FillEventsTree();
            // Redraws the grid so it shows the properties' values after the type change.
            this.basePropsGridTriggerProps.Refresh();
        }

        #endregion

        private void txtName_EditValueChanged(object sender, EventArgs e)
        {
            if (TriggerNameChanged != null)
            {
                TriggerNameChanged(this, e);
            }
        }

        private void editorControlBody_TextChanged(object sender, EventArgs e)
        {
            // Text typed before ActivateControl has nowhere to go and is dropped.
            if (_serverTriggerProperties != null)
            {
                _serverTriggerProperties.Body = this.editorControlBody.Editor.Text;
            }
        }

        /// <summary>
        /// Docked controls are laid out from the last one added. The name panel takes the top and
        /// the grid the right side, then the events panel and the body title stack below, and the
        /// editor fills the rest, so the Controls.Add order sets the layout.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlName = new DevExpress.XtraEditors.PanelControl();
            this.lblName = new DevExpress.XtraEditors.LabelControl();
            this.txtName = new DevExpress.XtraEditors.TextEdit();
            this.basePropsGridTriggerProps = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.pnlEvents = new DevExpress.XtraEditors.PanelControl();
            this.lblEvents = new DevExpress.XtraEditors.LabelControl();
            this.treeEvents = new System.Windows.Forms.TreeView();
            this.lblBody = new DevExpress.XtraEditors.LabelControl();
            this.editorControlBody = new Quest.Toad.Editor.EditorControl();
            this.pnlName.BeginInit();
            this.pnlName.SuspendLayout();
            this.pnlEvents.BeginInit();
            this.pnlEvents.SuspendLayout();
            base.SuspendLayout();
            // 
            // pnlName
            // 
            this.pnlName.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlName.Controls.Add(this.txtName);
            this.pnlName.Controls.Add(this.lblName);
            this.pnlName.Dock = DockStyle.Top;
            this.pnlName.Name = "pnlName";
            this.pnlName.Size = new System.Drawing.Size(600, 30);
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(4, 8);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(60, 13);
            // 
            // txtName
            // 
            this.txtName.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.txtName.Location = new System.Drawing.Point(70, 5);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(526, 20);
            this.txtName.TabIndex = 0;
            this.txtName.EditValueChanged += new EventHandler(this.txtName_EditValueChanged);
            // 
            // basePropsGridTriggerProps
            // 
            this.basePropsGridTriggerProps.BackColor = System.Drawing.Color.Transparent;
            this.basePropsGridTriggerProps.Dock = DockStyle.Right;
            this.basePropsGridTriggerProps.Name = "basePropsGridTriggerProps";
            this.basePropsGridTriggerProps.PropertySort = PropertySort.Categorized;
            this.basePropsGridTriggerProps.Size = new System.Drawing.Size(260, 370);
            this.basePropsGridTriggerProps.TabIndex = 3;
            this.basePropsGridTriggerProps.ToolbarVisible = false;
            // 
            // pnlEvents
            // 
            this.pnlEvents.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlEvents.Controls.Add(this.treeEvents);
            this.pnlEvents.Controls.Add(this.lblEvents);
            this.pnlEvents.Dock = DockStyle.Top;
            this.pnlEvents.Name = "pnlEvents";
            this.pnlEvents.Size = new System.Drawing.Size(340, 170);
            // 
            // lblEvents
            // 
            this.lblEvents.Dock = DockStyle.Top;
            this.lblEvents.Name = "lblEvents";
            this.lblEvents.Size = new System.Drawing.Size(340, 16);
            // 
            // treeEvents
            // 
            this.treeEvents.CheckBoxes = true;
            this.treeEvents.Dock = DockStyle.Fill;
            this.treeEvents.HideSelection = false;
            this.treeEvents.Name = "treeEvents";
            this.treeEvents.TabIndex = 1;
            this.treeEvents.AfterCheck += new TreeViewEventHandler(this.treeEvents_AfterCheck);
            // 
            // lblBody
            // 
            this.lblBody.Dock = DockStyle.Top;
            this.lblBody.Name = "lblBody";
            this.lblBody.Size = new System.Drawing.Size(340, 16);
            // 
            // editorControlBody
            // 
            this.editorControlBody.AllowDrop = true;
            this.editorControlBody.Dock = DockStyle.Fill;
            this.editorControlBody.Name = "editorControlBody";
            this.editorControlBody.ReadOnly = false;
            this.editorControlBody.TabIndex = 2;
            this.editorControlBody.Editor.TextChanged += new EventHandler(this.editorControlBody_TextChanged);
            // 
            // ServerTriggerControl
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            base.Controls.Add(this.editorControlBody);
            base.Controls.Add(this.lblBody);
            base.Controls.Add(this.pnlEvents);
            base.Controls.Add(this.basePropsGridTriggerProps);
            base.Controls.Add(this.pnlName);
            base.Name = "ServerTriggerControl";
            base.Size = new System.Drawing.Size(600, 400);
            this.pnlName.EndInit();
            this.pnlName.ResumeLayout(false);
            this.pnlEvents.EndInit();
            this.pnlEvents.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
