// Stand-in for DevExpress.XtraTreeList (columns, nodes, event args): the parts of the tree list control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Columns
{
	/// <summary>Per-column options of a tree list.</summary>
	public class TreeListOptionsColumn
	{
		public bool AllowEdit { get; set; } = true;
		public bool ReadOnly { get; set; }
		public bool AllowSort { get; set; } = true;
		public bool AllowMove { get; set; } = true;
		public bool AllowSize { get; set; } = true;
		public bool AllowFocus { get; set; } = true;
		public bool FixedWidth { get; set; }
		public bool ShowInCustomizationForm { get; set; } = true;
		public bool AllowMoveToCustomizationForm { get; set; } = true;
	}

	/// <summary>A tree list column: the field it shows, its caption and position.</summary>
	public class TreeListColumn : Component
	{
		string caption = "", fieldName = "";
		bool visible;
		int visibleIndex = -1, width = 75;
		internal event EventHandler Changed;
		public TreeList TreeList { get; internal set; }
		public string Name { get; set; } = "";
		public string Caption { get { return caption; } set { caption = value ?? ""; OnChanged(); } }
		public string FieldName { get { return fieldName; } set { fieldName = value ?? ""; OnChanged(); } }
		public string GetCaption() { return caption.Length > 0 ? caption : fieldName; }
		public bool Visible
		{
			get { return visible; }
			set { if (visible == value) return; visible = value; if (value && visibleIndex < 0) visibleIndex = TreeList == null ? 0 : TreeList.Columns.Cast<TreeListColumn>().Count(c => c.Visible) - 1; if (!value) visibleIndex = -1; OnChanged(); }
		}
		public int VisibleIndex { get { return visibleIndex; } set { visibleIndex = value < 0 ? -1 : value; visible = value >= 0; OnChanged(); } }
		public int Width { get { return width; } set { width = value; OnChanged(); } }
		public int MinWidth { get; set; } = 20;
		public int ImageIndex { get; set; } = -1;
		public Data.ColumnSortOrder SortOrder { get; set; }
		public Data.UnboundColumnType UnboundType { get; set; }
		public RepositoryItem ColumnEdit { get; set; }
		public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
		public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
		public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
		public object Tag { get; set; }
		/// <summary>Position in the tree list's columns (the index of the node value it shows).</summary>
		public int AbsoluteIndex { get { return TreeList == null ? -1 : TreeList.Columns.IndexOf(this); } }
		public void BestFit() { }
		void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
		public override string ToString() { return GetCaption(); }
	}

	/// <summary>The columns of a tree list.</summary>
	public class TreeListColumnCollection : CollectionBase, IEnumerable<TreeListColumn>
	{
		readonly TreeList owner;
		internal TreeListColumnCollection(TreeList owner) { this.owner = owner; }
		internal event EventHandler Changed;
		public TreeListColumn this[int index] { get { return (TreeListColumn)List[index]; } }
		public TreeListColumn this[string fieldName] { get { return ColumnByFieldName(fieldName) ?? ColumnByName(fieldName); } }
		public TreeListColumn ColumnByFieldName(string fieldName) { foreach (TreeListColumn c in List) if (string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase)) return c; return null; }
		public TreeListColumn ColumnByName(string name) { foreach (TreeListColumn c in List) if (c.Name == name) return c; return null; }
		public TreeListColumn Add() { var c = new TreeListColumn(); Add(c); return c; }
		public int Add(TreeListColumn column) { return List.Contains(column) ? List.IndexOf(column) : List.Add(column); }
		public void AddRange(TreeListColumn[] columns) { foreach (var c in columns) Add(c); }
		public TreeListColumn AddField(string fieldName) { var c = new TreeListColumn { FieldName = fieldName, Name = "col" + fieldName }; Add(c); return c; }
		public TreeListColumn AddVisible(string fieldName) { var c = AddField(fieldName); c.Visible = true; return c; }
		public void Remove(TreeListColumn column) { List.Remove(column); }
		public int IndexOf(TreeListColumn column) { return List.IndexOf(column); }
		public bool Contains(TreeListColumn column) { return List.Contains(column); }
		IEnumerator<TreeListColumn> IEnumerable<TreeListColumn>.GetEnumerator() { foreach (TreeListColumn c in List) yield return c; }
		protected override void OnInsertComplete(int index, object value) { var c = (TreeListColumn)value; c.TreeList = owner; c.Changed += OnColumnChanged; Changed?.Invoke(this, EventArgs.Empty); }
		protected override void OnRemoveComplete(int index, object value) { var c = (TreeListColumn)value; c.Changed -= OnColumnChanged; c.TreeList = null; Changed?.Invoke(this, EventArgs.Empty); }
		protected override void OnClearComplete() { Changed?.Invoke(this, EventArgs.Empty); }
		void OnColumnChanged(object sender, EventArgs e) { Changed?.Invoke(this, EventArgs.Empty); }
	}
}

namespace DevExpress.XtraTreeList.Nodes
{
	/// <summary>A node of a tree list: one value per column, child nodes and images.</summary>
	public class TreeListNode
	{
		readonly Dictionary<TreeListColumn, object> values = new Dictionary<TreeListColumn, object>();
		object[] initialData;
		bool expanded, visible = true;
		int imageIndex = -1, selectImageIndex = -1, stateImageIndex = -1;
		internal System.Windows.Forms.TreeNode ViewNode;
		internal bool ChildrenLoaded;
		internal TreeListNode(TreeList treeList, TreeListNodes owner, int id, object data)
		{
			TreeList = treeList; Owner = owner; Id = id; Data = data;
			Nodes = new TreeListNodes(treeList, this);
			if (data is object[] arr) initialData = arr;
		}
		/// <summary>The data behind the node: the appended values, a data-source row, or a virtual tree item.</summary>
		internal object Data { get; }
		internal TreeListNodes Owner { get; set; }
		public TreeList TreeList { get; }
		public int Id { get; }
		public TreeListNodes Nodes { get; }
		public TreeListNode ParentNode { get { return Owner == null ? null : Owner.ParentNode; } }
		public int Level { get { int l = 0; for (var p = ParentNode; p != null; p = p.ParentNode) l++; return l; } }
		public object Tag { get; set; }
		public bool Checked { get; set; }
		public bool Selected { get { return TreeList != null && TreeList.Selection.Contains(this); } set { if (TreeList == null) return; if (value) TreeList.Selection.Add(this); else TreeList.Selection.Remove(this); } }
		public bool Focused { get { return TreeList != null && TreeList.FocusedNode == this; } set { if (value && TreeList != null) TreeList.FocusedNode = this; } }
		public bool HasChildren { get { return Nodes.Count > 0 || (!ChildrenLoaded && TreeList != null && TreeList.MayHaveChildren(this)); } set { } }
		public bool Expanded { get { return expanded; } set { if (expanded == value) return; if (TreeList != null) TreeList.SetExpanded(this, value); else expanded = value; } }
		internal void SetExpandedCore(bool value) { expanded = value; }
		public bool Visible { get { return visible; } set { if (visible == value) return; visible = value; TreeList?.OnNodeVisibilityChanged(this); } }
		/// <summary>True when the node and all its parents are expanded and visible.</summary>
		public bool IsVisibleExpanded { get { for (var p = ParentNode; p != null; p = p.ParentNode) if (!p.expanded || !p.visible) return false; return visible; } }
		public int ImageIndex { get { return imageIndex; } set { imageIndex = value; TreeList?.OnNodeChanged(this); } }
		public int SelectImageIndex { get { return selectImageIndex; } set { selectImageIndex = value; TreeList?.OnNodeChanged(this); } }
		public int StateImageIndex { get { return stateImageIndex; } set { stateImageIndex = value; TreeList?.OnNodeChanged(this); } }
		public TreeListNode PrevNode { get { int i = Owner == null ? -1 : Owner.IndexOf(this); return i > 0 ? Owner[i - 1] : null; } }
		public TreeListNode NextNode { get { int i = Owner == null ? -1 : Owner.IndexOf(this); return i >= 0 && i < Owner.Count - 1 ? Owner[i + 1] : null; } }
		public TreeListNode PreviousSibling { get { return PrevNode; } }
		public TreeListNode NextSibling { get { return NextNode; } }
		public TreeListNode FirstNode { get { return Nodes.FirstNode; } }
		public TreeListNode LastNode { get { return Nodes.LastNode; } }
		public void ExpandAll() { Expanded = true; foreach (TreeListNode n in Nodes) n.ExpandAll(); }
		public void CollapseAll() { foreach (TreeListNode n in Nodes) n.CollapseAll(); Expanded = false; }
		public object this[object columnId] { get { return GetValue(columnId); } set { SetValue(columnId, value); } }
		/// <summary>A cell value; the column is given as a column, its field name or its index.</summary>
		public object GetValue(object columnId)
		{
			var column = TreeList?.ResolveColumn(columnId);
			if (column == null)
			{
				if (columnId is int i && initialData != null && i >= 0 && i < initialData.Length) return initialData[i];
				return TreeList?.GetDataValue(this, columnId as string, null);
			}
			object v;
			if (values.TryGetValue(column, out v)) return v;
			return TreeList.GetDataValue(this, column.FieldName, column);
		}
		internal object InitialValue(int index) { return initialData != null && index >= 0 && index < initialData.Length ? initialData[index] : null; }
		public void SetValue(object columnId, object value)
		{
			var column = TreeList?.ResolveColumn(columnId);
			if (column == null) return;
			var old = GetValue(column);
			if (!TreeList.SetDataValue(this, column, old, value)) values[column] = value;
			TreeList.OnNodeValueChanged(this, column, value, old);
		}
		public string GetDisplayText(object columnId)
		{
			var column = TreeList?.ResolveColumn(columnId);
			var v = GetValue(columnId);
			if (column?.ColumnEdit != null) return column.ColumnEdit.GetDisplayText(v);
			return v == null || v == DBNull.Value ? "" : v.ToString();
		}
		public void Remove() { Owner?.Remove(this); }
	}

	/// <summary>The child nodes of a node (or the root nodes of a tree list).</summary>
	public class TreeListNodes : IEnumerable<TreeListNode>, IEnumerable
	{
		readonly List<TreeListNode> list = new List<TreeListNode>();
		internal TreeListNodes(TreeList treeList, TreeListNode parent) { TreeList = treeList; ParentNode = parent; }
		public TreeList TreeList { get; }
		public TreeListNode ParentNode { get; }
		public int Count { get { return list.Count; } }
		public TreeListNode this[int index] { get { return list[index]; } }
		public TreeListNode FirstNode { get { return list.Count > 0 ? list[0] : null; } }
		public TreeListNode LastNode { get { return list.Count > 0 ? list[list.Count - 1] : null; } }
		public int IndexOf(TreeListNode node) { return list.IndexOf(node); }
		public bool Contains(TreeListNode node) { return list.Contains(node); }
		public TreeListNode Add(object data) { return TreeList.AppendNode(data, ParentNode); }
		internal void AddCore(TreeListNode node) { list.Add(node); node.Owner = this; }
		internal void ClearCore() { list.Clear(); }
		public void Remove(TreeListNode node) { if (list.Remove(node)) TreeList?.OnNodeRemoved(node, this); }
		public void RemoveAt(int index) { Remove(list[index]); }
		public void Clear() { foreach (var n in list.ToList()) Remove(n); }
		public IEnumerator<TreeListNode> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
	}

	/// <summary>Visits every node of a tree list.</summary>
	public class TreeListNodesIterator
	{
		readonly TreeList treeList;
		internal TreeListNodesIterator(TreeList treeList) { this.treeList = treeList; }
		public void DoOperation(Operations.TreeListOperation operation) { DoOperation(treeList.Nodes, operation); }
		public void DoOperation(TreeListNodes nodes, Operations.TreeListOperation operation)
		{
			foreach (TreeListNode n in nodes.ToList())
			{
				if (!operation.CanContinueIteration(n)) return;
				operation.Execute(n);
				if (operation.NeedsVisitChildren(n)) DoOperation(n.Nodes, operation);
			}
		}
		public void DoLocalOperation(Operations.TreeListOperation operation, TreeListNodes nodes) { foreach (TreeListNode n in nodes.ToList()) operation.Execute(n); }
	}
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
	/// <summary>An action run on each node by a nodes iterator.</summary>
	public abstract class TreeListOperation
	{
		public abstract void Execute(TreeListNode node);
		public virtual bool NeedsVisitChildren(TreeListNode node) { return true; }
		public virtual bool CanContinueIteration(TreeListNode node) { return true; }
	}
}

namespace DevExpress.XtraTreeList
{
	public enum LineStyle { None, Percent50, Dark, Solid, Light, Wide, Large }
	public enum HitInfoType { None, Empty, Cell, Button, StateImage, SelectImage, Column, ColumnEdge, RowIndicator, Row, HScrollBar, VScrollBar }
	public enum FilterConditionEnum { None, Equals, NotEquals, Between, NotBetween, Less, Greater, GreaterOrEqual, LessOrEqual, Like, NotLike, Contains, NotContains, BeginsWith, EndsWith }
	public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }

	/// <summary>A filter condition on a column.</summary>
	public class FilterCondition
	{
		public FilterCondition() { }
		public FilterCondition(FilterConditionEnum condition, TreeListColumn column, object value1) { Condition = condition; Column = column; Value1 = value1; }
		public FilterCondition(FilterConditionEnum condition, TreeListColumn column, object value1, object value2) : this(condition, column, value1) { Value2 = value2; }
		internal event EventHandler Changed;
		object value1, value2;
		public FilterConditionEnum Condition { get; set; }
		public TreeListColumn Column { get; set; }
		public object Value1 { get { return value1; } set { value1 = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public object Value2 { get { return value2; } set { value2 = value; Changed?.Invoke(this, EventArgs.Empty); } }
		public bool Visible { get; set; } = true;
		/// <summary>True when a value meets the condition (an empty Value1 passes everything for text conditions).</summary>
		public bool CheckValue(object value)
		{
			string s = value == null ? "" : value.ToString();
			string v1 = value1 == null ? "" : value1.ToString();
			switch (Condition)
			{
				case FilterConditionEnum.Like:
				case FilterConditionEnum.Contains: return v1.Length == 0 || s.IndexOf(v1.Replace("%", "").Replace("*", ""), StringComparison.CurrentCultureIgnoreCase) >= 0;
				case FilterConditionEnum.NotLike:
				case FilterConditionEnum.NotContains: return v1.Length == 0 || s.IndexOf(v1.Replace("%", "").Replace("*", ""), StringComparison.CurrentCultureIgnoreCase) < 0;
				case FilterConditionEnum.BeginsWith: return s.StartsWith(v1, StringComparison.CurrentCultureIgnoreCase);
				case FilterConditionEnum.EndsWith: return s.EndsWith(v1, StringComparison.CurrentCultureIgnoreCase);
				case FilterConditionEnum.Equals: return Equals(value, value1) || s == v1;
				case FilterConditionEnum.NotEquals: return !(Equals(value, value1) || s == v1);
				case FilterConditionEnum.Less: return Compare(value, value1) < 0;
				case FilterConditionEnum.LessOrEqual: return Compare(value, value1) <= 0;
				case FilterConditionEnum.Greater: return Compare(value, value1) > 0;
				case FilterConditionEnum.GreaterOrEqual: return Compare(value, value1) >= 0;
				case FilterConditionEnum.Between: return Compare(value, value1) >= 0 && Compare(value, value2) <= 0;
				case FilterConditionEnum.NotBetween: return !(Compare(value, value1) >= 0 && Compare(value, value2) <= 0);
				default: return true;
			}
		}
		static int Compare(object a, object b)
		{
			if (a is IComparable ca && b != null && a.GetType() == b.GetType()) return ca.CompareTo(b);
			return string.Compare(a?.ToString(), b?.ToString(), StringComparison.CurrentCulture);
		}
	}

	/// <summary>The filter conditions of a tree list; a change re-filters the nodes.</summary>
	public class FilterConditionCollection : CollectionBase
	{
		internal event EventHandler Changed;
		public FilterCondition this[int index] { get { return (FilterCondition)List[index]; } }
		public int Add(FilterCondition condition) { return List.Add(condition); }
		public void Remove(FilterCondition condition) { List.Remove(condition); }
		protected override void OnInsertComplete(int index, object value) { ((FilterCondition)value).Changed += OnChanged; OnChanged(this, EventArgs.Empty); }
		protected override void OnRemoveComplete(int index, object value) { ((FilterCondition)value).Changed -= OnChanged; OnChanged(this, EventArgs.Empty); }
		protected override void OnClearComplete() { OnChanged(this, EventArgs.Empty); }
		void OnChanged(object sender, EventArgs e) { Changed?.Invoke(this, EventArgs.Empty); }
	}

	public class NodeEventArgs : EventArgs
	{
		public NodeEventArgs(TreeListNode node) { Node = node; }
		public TreeListNode Node { get; }
	}
	public delegate void NodeEventHandler(object sender, NodeEventArgs e);

	public class FocusedNodeChangedEventArgs : NodeEventArgs
	{
		public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
		public TreeListNode OldNode { get; }
	}
	public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

	public class BeforeExpandEventArgs : NodeEventArgs
	{
		public BeforeExpandEventArgs(TreeListNode node) : base(node) { }
		public bool CanExpand { get; set; } = true;
	}
	public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);

	public class BeforeCollapseEventArgs : NodeEventArgs
	{
		public BeforeCollapseEventArgs(TreeListNode node) : base(node) { }
		public bool CanCollapse { get; set; } = true;
	}
	public delegate void BeforeCollapseEventHandler(object sender, BeforeCollapseEventArgs e);

	public class NodeClickEventArgs : NodeEventArgs
	{
		public NodeClickEventArgs(TreeListNode node, Point point) : base(node) { Point = point; }
		public Point Point { get; }
	}
	public delegate void NodeClickEventHandler(object sender, NodeClickEventArgs e);

	/// <summary>A cell value that changed.</summary>
	public class CellValueChangedEventArgs : NodeEventArgs
	{
		public CellValueChangedEventArgs(TreeListColumn column, TreeListNode node, object value) : base(node) { Column = column; Value = value; }
		public TreeListColumn Column { get; }
		public object Value { get; }
		public object OldValue { get; internal set; }
	}
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

	public class ColumnChangedEventArgs : EventArgs
	{
		public ColumnChangedEventArgs(TreeListColumn column) { Column = column; }
		public TreeListColumn Column { get; }
	}
	public delegate void ColumnChangedEventHandler(object sender, ColumnChangedEventArgs e);

	/// <summary>Lets the handler pick a node's state or select image.</summary>
	public class GetStateImageEventArgs : NodeEventArgs
	{
		public GetStateImageEventArgs(TreeListNode node, int imageIndex) : base(node) { NodeImageIndex = imageIndex; }
		public int NodeImageIndex { get; set; }
	}
	public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);

	public class GetSelectImageEventArgs : GetStateImageEventArgs
	{
		public GetSelectImageEventArgs(TreeListNode node, int imageIndex, bool focusedNode) : base(node, imageIndex) { FocusedNode = focusedNode; }
		public bool FocusedNode { get; }
	}
	public delegate void GetSelectImageEventHandler(object sender, GetSelectImageEventArgs e);

	/// <summary>Lets the handler paint a node cell or change its appearance.</summary>
	public class CustomDrawNodeCellEventArgs : NodeEventArgs
	{
		public CustomDrawNodeCellEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListNode node, TreeListColumn column, object cellValue, string cellText)
			: base(node) { Cache = cache; Bounds = bounds; Appearance = appearance; Column = column; CellValue = cellValue; CellText = cellText; }
		public GraphicsCache Cache { get; }
		public Graphics Graphics { get { return Cache.Graphics; } }
		public Rectangle Bounds { get; }
		public AppearanceObject Appearance { get; }
		public TreeListColumn Column { get; }
		public object CellValue { get; }
		public string CellText { get; set; }
		public bool Handled { get; set; }
		public bool Focused { get; internal set; }
	}
	public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

	/// <summary>Lets the handler hide a node (set Node.Visible and Handled).</summary>
	public class FilterNodeEventArgs : NodeEventArgs
	{
		public FilterNodeEventArgs(TreeListNode node) : base(node) { }
		public bool Handled { get; set; }
	}
	public delegate void FilterNodeEventHandler(object sender, FilterNodeEventArgs e);

	/// <summary>What is at a point of a tree list.</summary>
	public class TreeListHitInfo
	{
		public TreeListNode Node { get; internal set; }
		public TreeListColumn Column { get; internal set; }
		public HitInfoType HitInfoType { get; internal set; }
		public Point MousePoint { get; internal set; }
	}

	#region Virtual mode
	/// <summary>A data object that builds a tree list on demand.</summary>
	public interface IVirtualTreeListData
	{
		void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info);
		void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info);
		void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info);
	}
	public class VirtualTreeGetChildNodesInfo
	{
		public VirtualTreeGetChildNodesInfo(object node) { Node = node; }
		public object Node { get; }
		public IList Children { get; set; }
	}
	public class VirtualTreeGetCellValueInfo
	{
		public VirtualTreeGetCellValueInfo(object node, TreeListColumn column) { Node = node; Column = column; }
		public object Node { get; }
		public TreeListColumn Column { get; }
		public object CellData { get; set; }
		public bool IsCheckState { get; set; }
	}
	public class VirtualTreeSetCellValueInfo
	{
		public VirtualTreeSetCellValueInfo(object oldCellData, object newCellData, object node, TreeListColumn column) { OldCellData = oldCellData; NewCellData = newCellData; Node = node; Column = column; }
		public object OldCellData { get; }
		public object NewCellData { get; }
		public object Node { get; }
		public TreeListColumn Column { get; }
		public bool Cancel { get; set; }
	}
	#endregion
}
