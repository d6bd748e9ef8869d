// Stand-in for DevExpress.XtraTreeList: the tree list control, a tree of nodes with one value per column, shown in a TreeView under a column header.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
	public class TreeListOptionsView
	{
		internal event EventHandler Changed;
		bool showRoot = true, showColumns = true, showButtons = true, showHorz = true, showVert = true;
		void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
		public bool ShowRoot { get { return showRoot; } set { showRoot = value; OnChanged(); } }
		public bool ShowColumns { get { return showColumns; } set { showColumns = value; OnChanged(); } }
		public bool ShowButtons { get { return showButtons; } set { showButtons = value; OnChanged(); } }
		/// <summary>
		/// ShowHorzLines and ShowVertLines only raise Changed in this stub; ApplyOptions never
		/// reads them and no grid lines are ever drawn, while DevExpress draws horizontal and
		/// vertical lines between cells when these are set.
		/// </summary>
		public bool ShowHorzLines { get { return showHorz; } set { showHorz = value; OnChanged(); } }
		public bool ShowVertLines { get { return showVert; } set { showVert = value; OnChanged(); } }
		/// <summary>
		/// ShowIndicator has no effect in this stub, which draws no indicator column; DevExpress
		/// shows that column at the left of the rows by default.
		/// </summary>
		public bool ShowIndicator { get; set; } = true;
		public bool ShowFocusedFrame { get; set; } = true;
		public bool AutoWidth { get; set; } = true;
		/// <summary>
		/// The EvenRow and OddRow appearances are never painted here, whatever these flags hold;
		/// DevExpress applies them to alternate rows when the flags are set.
		/// </summary>
		public bool EnableAppearanceEvenRow { get; set; }
		public bool EnableAppearanceOddRow { get; set; }
	}

	public class TreeListOptionsBehavior
	{
		public bool Editable { get; set; } = true;
		public bool AutoNodeHeight { get; set; } = true;
		/// <summary>
		/// DragNodes and AllowIncrementalSearch are stored but never read in this stub, so nodes
		/// cannot be dragged and typing does not search; DevExpress enables node drag-and-drop and
		/// incremental search with them.
		/// </summary>
		public bool DragNodes { get; set; }
		public bool EnableFiltering { get; set; }
		public bool PopulateServiceColumns { get; set; }
		public bool AllowIncrementalSearch { get; set; }
	}

	public class TreeListOptionsSelection
	{
		/// <summary>
		/// With MultiSelect set, this stub still lets the user pick only one node, because the
		/// TreeView selects one node at a time, and focusing a node then leaves Selection
		/// unchanged; DevExpress selects several nodes with Ctrl and Shift clicks.
		/// </summary>
		public bool MultiSelect { get; set; }
		public bool EnableAppearanceFocusedCell { get; set; } = true;
		public bool EnableAppearanceFocusedRow { get; set; } = true;
		public bool UseIndicatorForSelection { get; set; }
	}

	public class TreeListOptionsMenu
	{
		public bool EnableColumnMenu { get; set; } = true;
		public bool EnableFooterMenu { get; set; } = true;
	}

	public class TreeListAppearanceCollection
	{
		public AppearanceObject Row { get; } = new AppearanceObject();
		public AppearanceObject FocusedNode { get; } = new AppearanceObject();
		public AppearanceObject FocusedRow { get; } = new AppearanceObject();
		public AppearanceObject SelectedRow { get; } = new AppearanceObject();
		public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
		public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
		public AppearanceObject EvenRow { get; } = new AppearanceObject();
		public AppearanceObject OddRow { get; } = new AppearanceObject();
		public AppearanceObject Empty { get; } = new AppearanceObject();
	}

	/// <summary>The selected nodes of a tree list.</summary>
	public class TreeListMultiSelection : IEnumerable
	{
		readonly List<TreeListNode> list = new List<TreeListNode>();
		readonly TreeList owner;
		internal TreeListMultiSelection(TreeList owner) { this.owner = owner; }
		public int Count { get { return list.Count; } }
		public TreeListNode this[int index] { get { return list[index]; } }
		public void Add(TreeListNode node) { if (node != null && !list.Contains(node)) { list.Add(node); owner.OnSelectionChanged(); } }
		public void Remove(TreeListNode node) { if (list.Remove(node)) owner.OnSelectionChanged(); }
		public bool Contains(TreeListNode node) { return list.Contains(node); }
		public void Clear() { if (list.Count > 0) { list.Clear(); owner.OnSelectionChanged(); } }
		internal void Set(TreeListNode node) { list.Clear(); if (node != null) list.Add(node); }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	/// <summary>A tree list: nodes with a value per column, shown as a tree with a column header.</summary>
	public class TreeList : Control, ISupportInitialize
	{
		readonly TreeView view;
		readonly Panel header;
		readonly TreeListNodes nodes;
		int nextId, updateLock;
		bool rebuilding;
		TreeListNode focusedNode;
		object dataSource;
		UserLookAndFeel lookAndFeel;
		ToolTipController toolTipController;
		object stateImageList, selectImageList;

		public TreeList()
		{
			nodes = new TreeListNodes(this, null);
			Columns = new TreeListColumnCollection(this);
			Columns.Changed += (s, e) => { RebuildHeader(); view.Invalidate(); };
			Selection = new TreeListMultiSelection(this);
			NodesIterator = new TreeListNodesIterator(this);
			FilterConditions.Changed += (s, e) => ApplyFilter();
			OptionsView.Changed += (s, e) => ApplyOptions();
			header = new Panel { Dock = DockStyle.Top, Height = Font.Height + 8, BackColor = SystemColors.Control };
			header.Paint += PaintHeader;
			view = new TreeView { Dock = DockStyle.Fill, HideSelection = false, DrawMode = TreeViewDrawMode.OwnerDrawText, FullRowSelect = true, BorderStyle = System.Windows.Forms.BorderStyle.None };
			view.DrawNode += DrawViewNode;
			view.AfterSelect += (s, e) => { if (!rebuilding) SetFocusedNodeCore(e.Node?.Tag as TreeListNode); };
			view.BeforeExpand += OnViewBeforeExpand;
			view.AfterExpand += (s, e) => { var n = e.Node.Tag as TreeListNode; if (n != null && !rebuilding) { n.SetExpandedCore(true); AfterExpand?.Invoke(this, new NodeEventArgs(n)); } };
			view.BeforeCollapse += OnViewBeforeCollapse;
			view.AfterCollapse += (s, e) => { var n = e.Node.Tag as TreeListNode; if (n != null && !rebuilding) { n.SetExpandedCore(false); AfterCollapse?.Invoke(this, new NodeEventArgs(n)); } };
			view.NodeMouseClick += OnViewNodeMouseClick;
			view.MouseDown += (s, e) => OnMouseDown(e);
			view.MouseUp += (s, e) => OnMouseUp(e);
			view.MouseMove += (s, e) => OnMouseMove(e);
			view.MouseClick += (s, e) => OnMouseClick(e);
			view.Click += (s, e) => OnClick(e);
			view.DoubleClick += (s, e) => OnDoubleClick(e);
			view.KeyDown += (s, e) => OnKeyDown(e);
			view.KeyUp += (s, e) => OnKeyUp(e);
			view.KeyPress += (s, e) => OnKeyPress(e);
			Controls.Add(view);
			Controls.Add(header);
			Size = new Size(200, 150);
		}

		#region Properties
		public TreeListColumnCollection Columns { get; }
		public TreeListNodes Nodes { get { return nodes; } }
		public TreeListMultiSelection Selection { get; }
		public TreeListNodesIterator NodesIterator { get; }
		public FilterConditionCollection FilterConditions { get; } = new FilterConditionCollection();
		public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
		public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
		public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
		public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
		public TreeListAppearanceCollection Appearance { get; } = new TreeListAppearanceCollection();
		public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
		public UserLookAndFeel LookAndFeel { get { return lookAndFeel ?? (lookAndFeel = new UserLookAndFeel(this)); } }
		public ToolTipController ToolTipController { get { return toolTipController; } set { toolTipController = value; value?.Attach(view, this); } }
		public Utils.Menu.IDXMenuManager MenuManager { get; set; }
		/// <summary>
		/// Only None versus any other value matters in this stub: any value but None turns on the
		/// TreeView's own lines, so every other style looks the same, unlike DevExpress, which
		/// draws the chosen line style.
		/// </summary>
		public LineStyle TreeLineStyle { get; set; } = LineStyle.Percent50;
		public XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
		public string KeyFieldName { get; set; } = "ID";
		public string ParentFieldName { get; set; } = "ParentID";
		public object StateImageList { get { return stateImageList; } set { stateImageList = value; view.StateImageList = value as ImageList; RebuildView(); } }
		public object SelectImageList { get { return selectImageList; } set { selectImageList = value; view.ImageList = value as ImageList; RebuildView(); } }
		public object ColumnsImageList { get; set; }
		/// <summary>The data: an IVirtualTreeListData root, or a list of rows (with KeyFieldName/ParentFieldName for a hierarchy).</summary>
		public object DataSource { get { return dataSource; } set { dataSource = value; if (Columns.Count == 0) PopulateColumns(); LoadFromDataSource(); } } // a tree with no columns of its own shows the source's fields
		public TreeListNode FocusedNode
		{
			get { return focusedNode; }
			set
			{
				if (value != null && value.ViewNode == null) { for (var p = value.ParentNode; p != null; p = p.ParentNode) if (!p.Expanded) p.Expanded = true; }
				if (value?.ViewNode != null) view.SelectedNode = value.ViewNode;
				SetFocusedNodeCore(value);
			}
		}
		/// <summary>
		/// Setting FocusedColumn only stores the value in this stub; DevExpress moves the focused
		/// cell to that column and raises FocusedColumnChanged.
		/// </summary>
		public TreeListColumn FocusedColumn { get; set; }
		public bool IsLoading { get { return updateLock > 0; } }
		#endregion

		#region Events
		public event FocusedNodeChangedEventHandler FocusedNodeChanged;
		public event BeforeExpandEventHandler BeforeExpand;
		public event NodeEventHandler AfterExpand;
		public event BeforeCollapseEventHandler BeforeCollapse;
		public event NodeEventHandler AfterCollapse;
		public event CellValueChangedEventHandler CellValueChanged;
		/// <summary>
		/// CellValueChanging is never raised in this stub, which opens no in-place editors; the
		/// user can change a value only by clicking a check-edit cell. DevExpress raises this event
		/// while a cell's editor value is being edited.
		/// </summary>
		public event CellValueChangedEventHandler CellValueChanging;
		public event ColumnChangedEventHandler ColumnChanged;
		public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
		public event GetStateImageEventHandler GetStateImage;
		public event GetSelectImageEventHandler GetSelectImage;
		public event FilterNodeEventHandler FilterNode;
		public event NodeClickEventHandler StateImageClick;
		public event NodeClickEventHandler SelectImageClick;
		public event EventHandler SelectionChanged;
		public event NodeEventHandler NodeChanged;
		#endregion

		#region Nodes
		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode) { return AppendNode(nodeData, parentNode, -1, -1, -1, null); }
		public TreeListNode AppendNode(object nodeData, int parentNodeId) { return AppendNode(nodeData, FindNodeByID(parentNodeId)); }
		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag) { return AppendNode(nodeData, parentNode, -1, -1, -1, tag); }
		public TreeListNode AppendNode(object nodeData, int parentNodeId, int imageIndex, int selectImageIndex, int stateImageIndex) { return AppendNode(nodeData, FindNodeByID(parentNodeId), imageIndex, selectImageIndex, stateImageIndex, null); }
		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, int imageIndex, int selectImageIndex, int stateImageIndex) { return AppendNode(nodeData, parentNode, imageIndex, selectImageIndex, stateImageIndex, null); }
		public TreeListNode AppendNode(object nodeData, int parentNodeId, int imageIndex, int selectImageIndex, int stateImageIndex, object tag) { return AppendNode(nodeData, FindNodeByID(parentNodeId), imageIndex, selectImageIndex, stateImageIndex, tag); }
		/// <summary>Adds a node; nodeData is an array of values, one per column.</summary>
		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, int imageIndex, int selectImageIndex, int stateImageIndex, object tag)
		{
			var owner = parentNode == null ? nodes : parentNode.Nodes;
			var node = new TreeListNode(this, owner, nextId++, nodeData) { Tag = tag };
			node.ChildrenLoaded = true;
			SetImagesQuiet(node, imageIndex, selectImageIndex, stateImageIndex);
			owner.AddCore(node);
			if (parentNode != null) parentNode.ChildrenLoaded = true;
			AddToView(node);
			return node;
		}
		void SetImagesQuiet(TreeListNode node, int imageIndex, int selectImageIndex, int stateImageIndex)
		{
			bool r = rebuilding; rebuilding = true;
			try { node.ImageIndex = imageIndex; node.SelectImageIndex = selectImageIndex; node.StateImageIndex = stateImageIndex; }
			finally { rebuilding = r; }
		}
		public void ClearNodes()
		{
			nodes.ClearCore();
			Selection.Set(null);
			view.Nodes.Clear();
			SetFocusedNodeCore(null);
		}
		/// <summary>The data object behind a node (its row, virtual item or values).</summary>
		public object GetDataRecordByNode(TreeListNode node) { return node?.Data; }
		public TreeListNode FindNodeByID(int id) { return AllNodes(nodes).FirstOrDefault(n => n.Id == id); }
		public TreeListNode FindNodeByFieldValue(string fieldName, object value) { return AllNodes(nodes).FirstOrDefault(n => Equals(n.GetValue(fieldName), value)); }
		static IEnumerable<TreeListNode> AllNodes(TreeListNodes list) { foreach (TreeListNode n in list) { yield return n; foreach (var c in AllNodes(n.Nodes)) yield return c; } }
		public void ExpandAll() { BeginUpdate(); try { foreach (var n in AllNodes(nodes).ToList()) { EnsureChildren(n); n.SetExpandedCore(n.Nodes.Count > 0); } } finally { EndUpdate(); } }
		public void CollapseAll() { BeginUpdate(); try { foreach (var n in AllNodes(nodes)) n.SetExpandedCore(false); } finally { EndUpdate(); } }
		public void SetFocusedNode(TreeListNode node) { FocusedNode = node; }
		public void MoveFirst() { FocusedNode = nodes.FirstNode; }
		IEnumerable<TreeListNode> VisibleNodes() { return AllNodes(nodes).Where(n => n.IsVisibleExpanded); }
		internal TreeListColumn ResolveColumn(object columnId)
		{
			if (columnId is TreeListColumn c) return c;
			if (columnId is string s) return Columns.ColumnByFieldName(s) ?? Columns.ColumnByName(s);
			if (columnId is int i) return i >= 0 && i < Columns.Count ? Columns[i] : null;
			return null;
		}
		internal void OnNodeRemoved(TreeListNode node, TreeListNodes owner)
		{
			Selection.Remove(node);
			if (node.ViewNode != null) { node.ViewNode.Remove(); node.ViewNode = null; }
			if (focusedNode == node || IsDescendant(focusedNode, node)) SetFocusedNodeCore(view.SelectedNode?.Tag as TreeListNode);
		}
		static bool IsDescendant(TreeListNode node, TreeListNode ancestor) { for (var p = node?.ParentNode; p != null; p = p.ParentNode) if (p == ancestor) return true; return false; }
		internal void OnNodeChanged(TreeListNode node)
		{
			if (rebuilding) return;
			if (node.ViewNode != null) { ApplyNodeImages(node, node.ViewNode); view.Invalidate(); }
			NodeChanged?.Invoke(this, new NodeEventArgs(node));
		}
		internal void OnNodeVisibilityChanged(TreeListNode node) { RebuildView(); }
		internal void OnNodeValueChanged(TreeListNode node, TreeListColumn column, object value, object oldValue)
		{
			if (node.ViewNode != null) { node.ViewNode.Text = NodeText(node); view.Invalidate(); }
			var e = new CellValueChangedEventArgs(column, node, value) { OldValue = oldValue };
			CellValueChanged?.Invoke(this, e);
		}
		internal void OnSelectionChanged() { SelectionChanged?.Invoke(this, EventArgs.Empty); }
		void SetFocusedNodeCore(TreeListNode node)
		{
			if (node == focusedNode) return;
			var old = focusedNode;
			focusedNode = node;
			if (!OptionsSelection.MultiSelect) Selection.Set(node);
			FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, node));
		}
		#endregion

		#region Data
		/// <summary>A node's value for a field: from its values array, its virtual item or its data row.</summary>
		internal object GetDataValue(TreeListNode node, string fieldName, TreeListColumn column)
		{
			var data = node.Data;
			if (data is object[])
				return column != null ? node.InitialValue(column.AbsoluteIndex) : null;
			if (data is IVirtualTreeListData v && column != null)
			{
				var info = new VirtualTreeGetCellValueInfo(data, column);
				v.VirtualTreeGetCellValue(info);
				return info.CellData;
			}
			if (data == null || string.IsNullOrEmpty(fieldName)) return null;
			if (data is DataRowView drv) return drv.Row.Table.Columns.Contains(fieldName) ? drv[fieldName] : null;
			if (data is DataRow dr) return dr.Table.Columns.Contains(fieldName) ? dr[fieldName] : null;
			var p = TypeDescriptor.GetProperties(data).Find(fieldName, true);
			return p?.GetValue(data);
		}
		/// <summary>Writes a value to a node's data; false when the node keeps its values itself.</summary>
		internal bool SetDataValue(TreeListNode node, TreeListColumn column, object oldValue, object value)
		{
			var data = node.Data;
			if (data is IVirtualTreeListData v)
			{
				var info = new VirtualTreeSetCellValueInfo(oldValue, value, data, column);
				v.VirtualTreeSetCellValue(info);
				return !info.Cancel;
			}
			// A bound control writes a row view's field through its property descriptor, which the view's AllowEdit (the user's
			// editing of the view) doesn't guard.
			if (data is DataRowView drv && drv.Row.Table.Columns.Contains(column.FieldName)) { TypeDescriptor.GetProperties(drv)[column.FieldName].SetValue(drv, value ?? DBNull.Value); return true; }
			if (data is DataRow dr && dr.Table.Columns.Contains(column.FieldName)) { dr[column.FieldName] = value ?? DBNull.Value; return true; }
			if (data != null && !(data is object[]))
			{
				var p = TypeDescriptor.GetProperties(data).Find(column.FieldName, true);
				if (p != null && !p.IsReadOnly) { p.SetValue(data, value); return true; }
			}
			return false;
		}
		internal bool MayHaveChildren(TreeListNode node) { return node.Data is IVirtualTreeListData; }
		internal void OnNodeHasChildrenChanged(TreeListNode node) { if (node.ViewNode != null && node.HasChildren && node.ViewNode.Nodes.Count == 0) node.ViewNode.Nodes.Add(new TreeNode("...")); }
		/// <summary>Loads the children of a virtual node on first need.</summary>
		internal void EnsureChildren(TreeListNode node)
		{
			if (node.ChildrenLoaded) return;
			node.ChildrenLoaded = true;
			if (node.Data is IVirtualTreeListData v) AddVirtualChildren(v, node.Nodes);
		}
		void AddVirtualChildren(IVirtualTreeListData item, TreeListNodes owner)
		{
			var info = new VirtualTreeGetChildNodesInfo(item);
			item.VirtualTreeGetChildNodes(info);
			if (info.Children == null) return;
			foreach (object child in info.Children)
			{
				var n = new TreeListNode(this, owner, nextId++, child) { ChildrenLoaded = !(child is IVirtualTreeListData) };
				owner.AddCore(n);
			}
		}
		void LoadFromDataSource()
		{
			BeginUpdate();
			try
			{
				nodes.ClearCore();
				Selection.Set(null);
				focusedNode = null;
				if (dataSource is IVirtualTreeListData root) AddVirtualChildren(root, nodes);
				else if (dataSource != null)
				{
					var list = Data.DataSourceHelper.GetList(dataSource, null);
					if (list != null)
					{
						var byKey = new Dictionary<object, TreeListNode>();
						var pending = new List<Tuple<TreeListNode, object>>();
						foreach (object row in list)
						{
							var n = new TreeListNode(this, nodes, nextId++, row) { ChildrenLoaded = true };
							var key = RowValue(row, KeyFieldName);
							var parent = RowValue(row, ParentFieldName);
							if (key != null && key != DBNull.Value && !byKey.ContainsKey(key)) byKey[key] = n;
							pending.Add(Tuple.Create(n, parent));
						}
						foreach (var p in pending)
						{
							TreeListNode parentNode;
							if (p.Item2 != null && p.Item2 != DBNull.Value && byKey.TryGetValue(p.Item2, out parentNode) && parentNode != p.Item1) parentNode.Nodes.AddCore(p.Item1);
							else nodes.AddCore(p.Item1);
						}
					}
				}
			}
			finally { EndUpdate(); }
			if (nodes.Count > 0) FocusedNode = nodes[0]; else SetFocusedNodeCore(null);
		}
		static object RowValue(object row, string field)
		{
			if (string.IsNullOrEmpty(field)) return null;
			if (row is DataRowView drv) return drv.Row.Table.Columns.Contains(field) ? drv[field] : null;
			var p = TypeDescriptor.GetProperties(row).Find(field, true);
			return p?.GetValue(row);
		}
		void ApplyFilter()
		{
			if (FilterNode == null) return;
			BeginUpdate();
			try { foreach (var n in AllNodes(nodes).ToList()) FilterNode(this, new FilterNodeEventArgs(n)); }
			finally { EndUpdate(); }
		}
		#endregion

		#region Update and view
		public void BeginInit() { updateLock++; }
		public void EndInit() { EndUpdate(); }
		public void BeginUpdate() { updateLock++; }
		public void EndUpdate() { if (updateLock > 0 && --updateLock == 0) RebuildView(); }
		public void BeginUnboundLoad() { BeginUpdate(); }
		public void EndUnboundLoad() { EndUpdate(); }
		/// <summary>
		/// BeginSort and EndSort only batch a rebuild in this stub, and nodes are never ordered by
		/// a column's SortOrder; DevExpress sorts nodes by their sorted columns.
		/// </summary>
		public void BeginSort() { BeginUpdate(); }
		public void EndSort() { EndUpdate(); }
		public void RefreshDataSource() { LoadFromDataSource(); }
		/// <summary>Adds a visible column for each field of the data source that has no column yet.</summary>
		public void PopulateColumns()
		{
			if (dataSource == null || dataSource is IVirtualTreeListData) return;
			var props = Data.DataSourceHelper.GetItemProperties(Data.DataSourceHelper.GetList(dataSource, null));
			BeginUpdate();
			try
			{
				foreach (PropertyDescriptor pd in props)
				{
					if (Columns.ColumnByFieldName(pd.Name) != null) continue;
					var c = Columns.AddField(pd.Name);
					c.Caption = pd.DisplayName;
					c.Visible = true;
				}
			}
			finally { EndUpdate(); }
			LayoutChanged();
		}
		public void LayoutChanged() { RebuildHeader(); RebuildView(); }
		public void ForceInitialize() { RebuildView(); }
		List<TreeListColumn> VisibleColumns { get { return Columns.Cast<TreeListColumn>().Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList(); } }
		string NodeText(TreeListNode node)
		{
			var cols = VisibleColumns;
			return cols.Count == 0 ? "" : node.GetDisplayText(cols[0]);
		}
		void AddToView(TreeListNode node)
		{
			if (updateLock > 0 || rebuilding) return;
			if (!node.Visible) return;
			var parent = node.ParentNode;
			TreeNodeCollection target;
			if (parent == null) target = view.Nodes;
			else if (parent.ViewNode != null)
			{
				target = parent.ViewNode.Nodes;
				if (target.Count == 1 && target[0].Tag == null) target.Clear();
			}
			else return;
			target.Add(CreateViewNode(node));
		}
		TreeNode CreateViewNode(TreeListNode node)
		{
			var viewNode = new TreeNode(NodeText(node)) { Tag = node };
			node.ViewNode = viewNode;
			ApplyNodeImages(node, viewNode);
			if (node.Expanded) EnsureChildren(node);
			bool any = false;
			foreach (TreeListNode c in node.Nodes) if (c.Visible) { viewNode.Nodes.Add(CreateViewNode(c)); any = true; }
			if (!any && (!node.ChildrenLoaded || node.HasChildren)) viewNode.Nodes.Add(new TreeNode("..."));
			if (node.Expanded && viewNode.Nodes.Count > 0) viewNode.Expand();
			return viewNode;
		}
		void ApplyNodeImages(TreeListNode node, TreeNode viewNode)
		{
			int image = node.ImageIndex, select = node.SelectImageIndex >= 0 ? node.SelectImageIndex : node.ImageIndex, state = node.StateImageIndex;
			if (GetSelectImage != null) { var imageArgs = new GetSelectImageEventArgs(node, image, false); GetSelectImage(this, imageArgs); image = imageArgs.NodeImageIndex; var selectArgs = new GetSelectImageEventArgs(node, select, true); GetSelectImage(this, selectArgs); select = selectArgs.NodeImageIndex; }
			if (GetStateImage != null) { var e = new GetStateImageEventArgs(node, state); GetStateImage(this, e); state = e.NodeImageIndex; }
			if (view.ImageList != null) { viewNode.ImageIndex = image; viewNode.SelectedImageIndex = select; }
			if (view.StateImageList != null) viewNode.StateImageIndex = state;
		}
		void RebuildView()
		{
			if (updateLock > 0) return;
			rebuilding = true;
			try
			{
				view.BeginUpdate();
				foreach (var n in AllNodes(nodes)) n.ViewNode = null;
				view.Nodes.Clear();
				foreach (TreeListNode n in nodes) if (n.Visible) view.Nodes.Add(CreateViewNode(n));
				if (focusedNode?.ViewNode != null) view.SelectedNode = focusedNode.ViewNode;
				view.EndUpdate();
			}
			finally { rebuilding = false; }
			if (focusedNode != null && focusedNode.ViewNode == null && !(focusedNode.Visible && !focusedNode.IsVisibleExpanded)) { }
			ApplyOptions();
		}
		void ApplyOptions()
		{
			view.ShowRootLines = OptionsView.ShowRoot;
			view.ShowPlusMinus = OptionsView.ShowButtons;
			view.ShowLines = TreeLineStyle != LineStyle.None;
			// The header is hidden whenever fewer than two columns are visible, even if
			// ShowColumns is true; DevExpress shows the column header whenever ShowColumns is set.
			header.Visible = OptionsView.ShowColumns && VisibleColumns.Count > 1;
			if (Appearance.Row.Options.UseBackColor) view.BackColor = Appearance.Row.BackColor;
			if (Appearance.Empty.Options.UseBackColor) view.BackColor = Appearance.Empty.BackColor;
			RebuildHeader();
		}
		void RebuildHeader() { header.Visible = OptionsView.ShowColumns && VisibleColumns.Count > 1; header.Invalidate(); }
		/// <summary>Column widths scaled to the control width when AutoWidth is set.</summary>
		List<Tuple<TreeListColumn, int, int>> ColumnBounds()
		{
			var cols = VisibleColumns;
			var result = new List<Tuple<TreeListColumn, int, int>>();
			int total = cols.Sum(c => Math.Max(c.Width, 10));
			int avail = Math.Max(10, view.ClientSize.Width);
			int x = 0;
			for (int i = 0; i < cols.Count; i++)
			{
				int w = OptionsView.AutoWidth && total > 0 ? Math.Max(10, cols[i].Width) * avail / total : Math.Max(10, cols[i].Width);
				if (i == cols.Count - 1 && OptionsView.AutoWidth) w = avail - x;
				result.Add(Tuple.Create(cols[i], x, w));
				x += w;
			}
			return result;
		}
		void PaintHeader(object sender, PaintEventArgs e)
		{
			foreach (var c in ColumnBounds())
			{
				var r = new Rectangle(c.Item2, 0, c.Item3, header.Height - 1);
				TextRenderer.DrawText(e.Graphics, c.Item1.GetCaption(), Appearance.HeaderPanel.Options.UseFont ? Appearance.HeaderPanel.Font : Font, new Rectangle(r.X + 4, r.Y, r.Width - 6, r.Height), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
				e.Graphics.DrawLine(SystemPens.ControlDark, r.Right - 1, 2, r.Right - 1, r.Bottom - 2);
			}
			e.Graphics.DrawLine(SystemPens.ControlDark, 0, header.Height - 1, header.Width, header.Height - 1);
		}
		void DrawViewNode(object sender, DrawTreeNodeEventArgs e)
		{
			var node = e.Node.Tag as TreeListNode;
			if (node == null || e.Bounds.Width <= 0) { e.DrawDefault = true; return; }
			bool selected = (e.State & TreeNodeStates.Selected) != 0;
			var bounds = ColumnBounds();
			// Focused and selected rows are always drawn in system colors here, and the
			// FocusedNode, FocusedRow, SelectedRow and HideSelectionRow appearances are never
			// used, unlike DevExpress, which paints those rows with these appearances.
			var back = selected ? (view.Focused ? SystemColors.Highlight : SystemColors.ControlLight) : view.BackColor;
			var fore = selected && view.Focused ? SystemColors.HighlightText : view.ForeColor;
			using (var cache = new GraphicsCache(e.Graphics))
			{
				int right = view.ClientSize.Width;
				e.Graphics.FillRectangle(cache.GetSolidBrush(back), new Rectangle(e.Bounds.X, e.Bounds.Y, Math.Max(0, right - e.Bounds.X), e.Bounds.Height));
				for (int i = 0; i < bounds.Count; i++)
				{
					var col = bounds[i].Item1;
					int x = i == 0 ? e.Bounds.X : Math.Max(e.Bounds.X, bounds[i].Item2);
					int w = i == 0 ? Math.Max(0, bounds[i].Item2 + bounds[i].Item3 - e.Bounds.X) : bounds[i].Item3;
					var r = new Rectangle(x, e.Bounds.Y, w, e.Bounds.Height);
					if (r.Width <= 0) continue;
					var appearance = new AppearanceObject();
					appearance.Assign(col.AppearanceCell);
					object value = node.GetValue(col);
					var args = new CustomDrawNodeCellEventArgs(cache, r, appearance, node, col, value, node.GetDisplayText(col)) { Focused = selected };
					CustomDrawNodeCell?.Invoke(this, args);
					if (args.Handled) continue;
					if (appearance.Options.UseBackColor && !selected) e.Graphics.FillRectangle(cache.GetSolidBrush(appearance.BackColor), r);
					if (value is bool b && col.ColumnEdit is RepositoryItemCheckEdit)
						ControlPaint.DrawCheckBox(e.Graphics, new Rectangle(r.X + 2, r.Y + (r.Height - 13) / 2, 13, 13), b ? ButtonState.Checked : ButtonState.Normal);
					else
						TextRenderer.DrawText(e.Graphics, args.CellText, appearance.Options.UseFont ? appearance.Font : view.Font, new Rectangle(r.X + 2, r.Y, r.Width - 4, r.Height), appearance.Options.UseForeColor && !selected ? appearance.ForeColor : fore, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
				}
			}
		}
		void OnViewBeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			var node = e.Node.Tag as TreeListNode;
			if (node == null || rebuilding) return;
			var args = new BeforeExpandEventArgs(node);
			BeforeExpand?.Invoke(this, args);
			if (!args.CanExpand) { e.Cancel = true; return; }
			if (!node.ChildrenLoaded || (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag == null))
			{
				EnsureChildren(node);
				rebuilding = true;
				try
				{
					e.Node.Nodes.Clear();
					foreach (TreeListNode c in node.Nodes) if (c.Visible) e.Node.Nodes.Add(CreateViewNode(c));
				}
				finally { rebuilding = false; }
			}
		}
		void OnViewBeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			var node = e.Node.Tag as TreeListNode;
			if (node == null || rebuilding) return;
			var args = new BeforeCollapseEventArgs(node);
			BeforeCollapse?.Invoke(this, args);
			if (!args.CanCollapse) e.Cancel = true;
		}
		internal void SetExpanded(TreeListNode node, bool value)
		{
			if (node.ViewNode == null) { if (value) EnsureChildren(node); node.SetExpandedCore(value); return; }
			if (value) node.ViewNode.Expand(); else node.ViewNode.Collapse();
			node.SetExpandedCore(node.ViewNode.IsExpanded);
		}
		void OnViewNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			var node = e.Node.Tag as TreeListNode;
			if (node == null) return;
			var hit = view.HitTest(e.Location);
			if (hit.Location == TreeViewHitTestLocations.StateImage) StateImageClick?.Invoke(this, new NodeClickEventArgs(node, e.Location));
			else if (hit.Location == TreeViewHitTestLocations.Image) SelectImageClick?.Invoke(this, new NodeClickEventArgs(node, e.Location));
			else if (OptionsBehavior.Editable && hit.Location != TreeViewHitTestLocations.PlusMinus)
			{
				var col = ColumnAt(e.X, e.Node);
				if (col != null && col.ColumnEdit is RepositoryItemCheckEdit chk && col.OptionsColumn.AllowEdit && !col.OptionsColumn.ReadOnly)
				{
					var v = node.GetValue(col);
					node.SetValue(col, Equals(v, chk.ValueChecked) ? chk.ValueUnchecked : chk.ValueChecked);
				}
			}
		}
		TreeListColumn ColumnAt(int x, TreeNode viewNode)
		{
			var bounds = ColumnBounds();
			for (int i = bounds.Count - 1; i >= 0; i--)
				if (x >= (i == 0 ? (viewNode == null ? 0 : viewNode.Bounds.X) : bounds[i].Item2)) return bounds[i].Item1;
			return null;
		}
		/// <summary>What is at a point of the control.</summary>
		public TreeListHitInfo CalcHitInfo(Point pt)
		{
			var info = new TreeListHitInfo { MousePoint = pt };
			var p = view.PointToClient(PointToScreen(pt));
			var hit = view.HitTest(p);
			info.Node = hit.Node?.Tag as TreeListNode;
			switch (hit.Location)
			{
				case TreeViewHitTestLocations.StateImage: info.HitInfoType = HitInfoType.StateImage; break;
				case TreeViewHitTestLocations.Image: info.HitInfoType = HitInfoType.SelectImage; break;
				case TreeViewHitTestLocations.PlusMinus: info.HitInfoType = HitInfoType.Button; break;
				case TreeViewHitTestLocations.Label:
				case TreeViewHitTestLocations.RightOfLabel: info.HitInfoType = HitInfoType.Cell; break;
				default: info.HitInfoType = info.Node != null ? HitInfoType.Row : HitInfoType.Empty; break;
			}
			if (info.Node != null) info.Column = ColumnAt(p.X, hit.Node);
			return info;
		}
		#region Layout and printing
		/// <summary>Writes the columns' layout (field, visible index, width, sort) as XML.</summary>
		public void SaveLayoutToStream(System.IO.Stream stream)
		{
			var doc = new System.Xml.Linq.XElement("TreeListLayout",
				Columns.Cast<TreeListColumn>().Select(c => new System.Xml.Linq.XElement("Column",
					new System.Xml.Linq.XAttribute("Name", c.Name), new System.Xml.Linq.XAttribute("FieldName", c.FieldName),
					new System.Xml.Linq.XAttribute("VisibleIndex", c.VisibleIndex), new System.Xml.Linq.XAttribute("Width", c.Width),
					new System.Xml.Linq.XAttribute("SortOrder", c.SortOrder), new System.Xml.Linq.XAttribute("SortIndex", c.SortIndex))));
			doc.Save(stream);
		}
		/// <summary>Applies a layout written by SaveLayoutToStream, matching columns by name or field.</summary>
		public void RestoreLayoutFromStream(System.IO.Stream stream)
		{
			var doc = System.Xml.Linq.XElement.Load(stream);
			BeginUpdate();
			try
			{
				foreach (var e in doc.Elements("Column"))
				{
					var c = Columns.ColumnByName((string)e.Attribute("Name")) ?? Columns.ColumnByFieldName((string)e.Attribute("FieldName"));
					if (c == null) continue;
					c.VisibleIndex = (int)e.Attribute("VisibleIndex");
					c.Width = (int)e.Attribute("Width");
					SortOrder so;
					if (Enum.TryParse((string)e.Attribute("SortOrder"), out so)) c.SortOrder = so;
					c.SortIndex = (int?)e.Attribute("SortIndex") ?? -1;
				}
			}
			finally { EndUpdate(); }
		}
		/// <summary>A document that prints the visible nodes, one line each, with the visible columns.</summary>
		System.Drawing.Printing.PrintDocument CreatePrintDocument()
		{
			var doc = new System.Drawing.Printing.PrintDocument();
			List<TreeListNode> rows = null;
			int index = 0;
			doc.BeginPrint += (s, e) => { rows = VisibleNodes().ToList(); index = 0; };
			doc.PrintPage += (s, e) =>
			{
				var cols = VisibleColumns;
				float y = e.MarginBounds.Top, lineHeight = Font.GetHeight(e.Graphics) + 2;
				float colWidth = cols.Count == 0 ? e.MarginBounds.Width : e.MarginBounds.Width / (float)cols.Count;
				for (int i = 0; i < cols.Count; i++) e.Graphics.DrawString(cols[i].GetCaption(), new Font(Font, FontStyle.Bold), Brushes.Black, e.MarginBounds.Left + i * colWidth, y);
				y += lineHeight;
				while (index < rows.Count && y + lineHeight <= e.MarginBounds.Bottom)
				{
					var n = rows[index++];
					for (int i = 0; i < cols.Count; i++)
					{
						float indent = i == 0 ? n.Level * 12 : 0;
						e.Graphics.DrawString(n.GetDisplayText(cols[i]), Font, Brushes.Black, new RectangleF(e.MarginBounds.Left + i * colWidth + indent, y, colWidth - indent, lineHeight));
					}
					y += lineHeight;
				}
				e.HasMorePages = index < rows.Count;
			};
			return doc;
		}
		public void Print() { using (var doc = CreatePrintDocument()) doc.Print(); }
		public void ShowPrintPreview() { using (var doc = CreatePrintDocument()) using (var dlg = new PrintPreviewDialog { Document = doc }) dlg.ShowDialog(FindForm()); }
		#endregion
		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); view.Focus(); }
		public override bool Focused { get { return base.Focused || view.Focused; } } // the focus it hands to its tree view is its own, as in the one control it stands in for
		protected override void OnResize(EventArgs e) { base.OnResize(e); header?.Invalidate(); view?.Invalidate(); }
		#endregion
	}
}
