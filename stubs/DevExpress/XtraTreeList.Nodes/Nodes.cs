// Stand-in for DevExpress.XtraTreeList.Nodes: tree list nodes, their collections and the nodes iterator.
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
		bool hasChildren;
		/// <summary>Whether the node shows its expand button: it has children, or is said to have them (they are added when it expands).</summary>
		public bool HasChildren { get { return Nodes.Count > 0 || hasChildren || (!ChildrenLoaded && TreeList != null && TreeList.MayHaveChildren(this)); } set { hasChildren = value; TreeList?.OnNodeHasChildrenChanged(this); } }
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
				// Returning false here ends only the current list of siblings, and a caller one
				// level up goes on with its next sibling. In DevExpress a false
				// CanContinueIteration stops the whole traversal.
				if (!operation.CanContinueIteration(n)) return;
				operation.Execute(n);
				if (operation.NeedsVisitChildren(n)) DoOperation(n.Nodes, operation);
			}
		}
	}
}
