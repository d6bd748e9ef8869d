/*
 * A tree list for picking objects with tri-state check marks. It binds either to a virtual data
 * source whose branches load on demand, or to a DataView with key and parent fields.
 * ActivateControl stores the field names, assigns image lists and binds the data, and
 * InitializeTreeList attaches the image and input handlers. Clicking a node's state image or
 * pressing Space toggles that node, copies the new state to every loaded descendant, and
 * recomputes each ancestor as Checked, Unchecked or Indeterminate. NeedLoadBranch and
 * TreeCheckedStateChanged are kept in the control's Events list and raised later through
 * BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Quest.Toad.SqlServer.Doe.Base;

using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace Quest.Toad.SqlServer.Doe.SecurityMigration.Sheets
{
    public class ObjectSelectionControl : BaseTreeList
    {
        /// <summary>
        /// Unique keys under which the two custom events' handlers are stored in the Events list.
        /// </summary>
        private static readonly object s_oNeedLoadBranchEvent = new object();
        private static readonly object s_oTreeCheckedStateChangedEvent = new object();

        private System.ComponentModel.IContainer components;

        protected DataView _dataView;
        protected string _sCheckStateFieldID;
        protected string _sSelectImageIndexFieldID;
        protected string _sNodeNameFieldID;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectSelectionControl));
            this.SuspendLayout();
            // 
            // ObjectSelectionControl
            // 
            resources.ApplyResources(this, "$this");
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "ObjectSelectionControl";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Raised from OnBeforeExpand, and only when a node-name field was given to the
        /// virtual-data ActivateControl.
        /// </summary>
        public event DevExpress.XtraTreeList.BeforeExpandEventHandler NeedLoadBranch
        {
            add { Events.AddHandler(s_oNeedLoadBranchEvent, value); }
            remove { Events.RemoveHandler(s_oNeedLoadBranchEvent, value); }
        }

        public event DevExpress.XtraTreeList.NodeEventHandler TreeCheckedStateChanged
        {
            add { Events.AddHandler(s_oTreeCheckedStateChangedEvent, value); }
            remove { Events.RemoveHandler(s_oTreeCheckedStateChangedEvent, value); }
        }

        public ObjectSelectionControl()
        {
            InitializeComponentOwn();
        }

        private void InitializeComponentOwn()
        {
            SetTreeStyleEnabled(this, true);
        }

        /// <summary>
        /// The field names are stored before OnActivateControl so it can choose image lists, and
        /// columns are replaced before binding. Every root node is then flagged HasChildren, which
        /// makes it expandable, so its first expansion raises NeedLoadBranch.
        /// </summary>
        public void ActivateControl(IVirtualTreeListData ivirtualTreeListData, string sCheckStateFieldName, string sNodeNameFieldName, TreeListColumn[] atreeListColumn)
        {
            _sCheckStateFieldID = sCheckStateFieldName;
            _sNodeNameFieldID = sNodeNameFieldName;
            
            OnActivateControl();

            this.Columns.Clear();
            this.Columns.AddRange(atreeListColumn);

            InitializeTreeList(ivirtualTreeListData);

            // Without a node-name field, BeforeExpand is not hooked and branches are never
            // requested on demand.
            if (!string.IsNullOrEmpty(_sNodeNameFieldID))
            {
                BeforeExpand += OnBeforeExpand;
            }

            ExpandToRoot();

            foreach (TreeListNode node in Nodes)
            {
                node.HasChildren = true;
            }
        }

        /// <summary>
        /// A null or empty key, parent or select-image field leaves the previous value in place.
        /// This overload does not set the check-state field, so check images depend on any value
        /// stored by an earlier call.
        /// </summary>
        public void ActivateControl(DataView dataView, string sIDFieldName, string sParentIDFieldName, string sSelectImageIndexFieldID)
        {
            _dataView = dataView;
            
            if (!string.IsNullOrEmpty(sIDFieldName))
            {
                KeyFieldName = sIDFieldName;
            }

            if (!string.IsNullOrEmpty(sParentIDFieldName))
            {
                ParentFieldName = sParentIDFieldName;
            }
            
            if (!string.IsNullOrEmpty(sSelectImageIndexFieldID))
            {
                _sSelectImageIndexFieldID = sSelectImageIndexFieldID;
            }
            
            OnActivateControl();

            // Null is passed because InitializeTreeList binds to _dataView whenever it is set.
            InitializeTreeList(null);
        }

        /// <summary>
        /// With a DataView, only the table's rows are removed and the binding stays; otherwise the
        /// tree is unbound. OnClear runs after EndUpdate, so derived code sees the refreshed, empty
        /// tree.
        /// </summary>
        public void Clear()
        {
            BeginUpdate();

            try
            {
                if (_dataView != null)
                {
                    _dataView.Table.Clear();
                }
                else
                {
                    DataSource = null;
                }
            }
            finally
            {
                EndUpdate();
            }

            OnClear();
        }


        #region Class Private Implemetation

        #region Virtual Functions And Event Handlers

        /// <summary>
        /// Both image lists use the same global list and are assigned only when their matching
        /// field name is set.
        /// </summary>
        protected virtual void OnActivateControl()
        {
            if (!string.IsNullOrEmpty(_sCheckStateFieldID))
            {
                StateImageList = Quest.Toad.Util.Global.ImageList;
            }
            
            if (!string.IsNullOrEmpty(_sSelectImageIndexFieldID))
            {
                SelectImageList = Quest.Toad.Util.Global.ImageList;
            }
        }

        /// <summary>
        /// Override point for derived classes; the base version attaches the state-image click and
        /// Space-key handlers that drive checking.
        /// </summary>
        protected virtual void OnLoadObjectColumnsList()
        {
            StateImageClick += OnStateImageClick;
            KeyDown += OnKeyDown;
        }

        /// <summary>
        /// A bound DataView becomes non-editable but still allows rows to be added and deleted.
        /// </summary>
        protected virtual void OnColumnsInitialized()
        {
            SetStandardTreeListVisualSettings(this);

            if (_dataView != null)
            {
                SetStandardColumnOptions(_dataView, true, true);
            }
        }

        protected virtual void OnClear()
        {
        }

        /// <summary>
        /// Requests a branch only for a node that has no loaded children yet but is flagged
        /// HasChildren. BeginInvoke queues the handler to run after this expand event returns, and
        /// it passes the same event arguments.
        /// </summary>
        protected virtual void OnBeforeExpand(object sender, BeforeExpandEventArgs e)
        {
            if (!string.IsNullOrEmpty(_sNodeNameFieldID) && e.Node.Nodes != null)
            {
                BeforeExpandEventHandler eventLoadBranch = (BeforeExpandEventHandler)Events[s_oNeedLoadBranchEvent];
                if ((e.Node.Nodes.Count == 0) && (e.Node.HasChildren) && (eventLoadBranch != null))
                {
                    BeginInvoke(eventLoadBranch, new object[] { sender, e });
                }
            }
        }

        #endregion Virtual Functions And Event Handlers

        #region Private and protected helper methods

        /// <summary>
        /// The image handlers are attached before the data source is set. PopulateColumns runs only
        /// for a DataView, so the columns passed in for virtual data are kept.
        /// </summary>
        private void InitializeTreeList(IVirtualTreeListData ivirtualTreeListData)
        {
            OnColumnsInitialized();

            if (!string.IsNullOrEmpty(_sCheckStateFieldID))
            {
                GetStateImage += new GetStateImageEventHandler(OnGetStateImage);
            }

            if (!string.IsNullOrEmpty(_sSelectImageIndexFieldID))
            {
                GetSelectImage += new GetSelectImageEventHandler(OnGetSelectImage);
            }

            if (_dataView != null)
            {
                DataSource = _dataView;
            }
            else
            {
                DataSource = ivirtualTreeListData;
            }

            OnLoadObjectColumnsList();

            if (_dataView != null)
            {
                PopulateColumns();
            }
        }

        /// <summary>
        /// Checked maps to image 500, Unchecked to 499 and any other state to 536. A missing value
        /// leaves index -1.
        /// </summary>
        private void OnGetStateImage(object sender, GetStateImageEventArgs e)
        {
            CheckState eCheckState = CheckState.Unchecked;
            int nImageIndex = -1;
            object objProperty = GetDataProperty(e.Node, _sCheckStateFieldID);
            if (objProperty != null)
            {
                eCheckState = (CheckState)objProperty;
                nImageIndex = eCheckState == CheckState.Checked ? 500 : (eCheckState == CheckState.Unchecked) ? 499 : 536;
            }
            e.NodeImageIndex = nImageIndex;
        }

        /// <summary>
        /// The stored value must be a boxed int, because it is unboxed directly to the image index.
        /// </summary>
        private void OnGetSelectImage(object sender, DevExpress.XtraTreeList.GetSelectImageEventArgs e)
        {
            int nImageIndex = -1;
            object objProperty = GetDataProperty(e.Node, _sSelectImageIndexFieldID);
            if (objProperty != null)
            {
                nImageIndex = (int)objProperty;
            }
            e.NodeImageIndex = nImageIndex;
        }

        /// <summary>
        /// Unlike a state-image click, toggling with Space does not raise TreeCheckedStateChanged.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Space && FocusedNode != null)
            {
                // Получили ввод с клавиатуры на выполнение команды SetChecked


                SetCheckedNode(FocusedNode);
            }
        }

        /// <summary>
        /// The node is toggled synchronously, and subscribers are notified later through
        /// BeginInvoke with the original click arguments.
        /// </summary>
        private void OnStateImageClick(object sender, NodeClickEventArgs e)
        {
            SetCheckedNode(e.Node);

            NodeEventHandler eventTreeCheckChangedState = (NodeEventHandler)Events[s_oTreeCheckedStateChangedEvent];
            if (e.Node != null && eventTreeCheckChangedState != null)
            {
                BeginInvoke(eventTreeCheckChangedState, new object[] { sender, e });
            }
        }

        /// <summary>
        /// Unchecked or Indeterminate becomes Checked, and Checked becomes Unchecked. Checking
        /// expands the whole subtree first, so its children are loaded before propagation.
        /// BeginUpdate batches the redraws caused by the many cell writes. Example: an
        /// Indeterminate node becomes Checked, is expanded, all its descendants become Checked, and
        /// its ancestors are recomputed.
        /// </summary>
        private void SetCheckedNode(TreeListNode node)
        {
            CheckState check = (CheckState)node.GetValue(_sCheckStateFieldID);
            if (check == CheckState.Indeterminate || check == CheckState.Unchecked)
            {
                check = CheckState.Checked;
            }
            else
            {
                check = CheckState.Unchecked;
            }
            FocusedNode = node;
            BeginUpdate();
            try
            {
                node[_sCheckStateFieldID] = check;
                if ((check == CheckState.Indeterminate) || (check == CheckState.Checked))
                {
                    if (!node.Expanded)
                    {
                        node.ExpandAll();
                    }
                }

                SetCheckedChildNodes(node, check);
                SetCheckedParentNodes(node, check);
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Depth-first recursion over the Nodes collections, so only children already loaded
        /// receive the state.
        /// </summary>
        private void SetCheckedChildNodes(TreeListNode node, CheckState check)
        {
            for (int i = 0; i < node.Nodes.Count; i++)
            {
                node.Nodes[i][_sCheckStateFieldID] = check;
                SetCheckedChildNodes(node.Nodes[i], check);
            }
        }

        /// <summary>
        /// The parent takes the new state when every sibling holds it, otherwise Indeterminate, and
        /// the recursion then moves up. Example: checking one of two children, where the other is
        /// Unchecked, makes the parent Indeterminate. The grandparent then finds that Indeterminate
        /// child differs from Checked and becomes Indeterminate too.
        /// </summary>
        private void SetCheckedParentNodes(TreeListNode node, CheckState check)
        {
            if (node.ParentNode != null)
            {
                bool b = false;
                for (int i = 0; i < node.ParentNode.Nodes.Count; i++)
                {
                    if (!check.Equals(node.ParentNode.Nodes[i][_sCheckStateFieldID]))
                    {
                        b = !b;
                        break;
                    }
                }
                node.ParentNode[_sCheckStateFieldID] = b ? CheckState.Indeterminate : check;
                SetCheckedParentNodes(node.ParentNode, check);
            }
        }

        #endregion Private and protected helper methods
        #endregion  Class Private Implemetation
    }
}
