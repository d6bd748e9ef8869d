// Stand-in for DevExpress.XtraTreeList: tree list enums, filter conditions, event args and the virtual-data interface.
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
			string valueText = value == null ? "" : value.ToString();
			string value1Text = value1 == null ? "" : value1.ToString();
			switch (Condition)
			{
				case FilterConditionEnum.Like:
				// Like and Contains share one test in this stub: every % and * is removed and the
				// rest is sought as a substring, so "A%B" matches only text that holds "AB".
				// DevExpress reads % in a Like pattern as any run of characters.
				case FilterConditionEnum.Contains: return value1Text.Length == 0 || valueText.IndexOf(value1Text.Replace("%", "").Replace("*", ""), StringComparison.CurrentCultureIgnoreCase) >= 0;
				case FilterConditionEnum.NotLike:
				case FilterConditionEnum.NotContains: return value1Text.Length == 0 || valueText.IndexOf(value1Text.Replace("%", "").Replace("*", ""), StringComparison.CurrentCultureIgnoreCase) < 0;
				case FilterConditionEnum.BeginsWith: return valueText.StartsWith(value1Text, StringComparison.CurrentCultureIgnoreCase);
				case FilterConditionEnum.EndsWith: return valueText.EndsWith(value1Text, StringComparison.CurrentCultureIgnoreCase);
				case FilterConditionEnum.Equals: return Equals(value, value1) || valueText == value1Text;
				case FilterConditionEnum.NotEquals: return !(Equals(value, value1) || valueText == value1Text);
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
