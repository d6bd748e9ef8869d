// Stand-in for DevExpress.XtraTreeList.Columns: tree list columns and their options.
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
		public System.Windows.Forms.SortOrder SortOrder { get; set; }
		public int SortIndex { get; set; } = -1;
		public int ColumnHandle { get { return AbsoluteIndex; } }
		public Data.UnboundColumnType UnboundType { get; set; }
		public RepositoryItem ColumnEdit { get; set; }
		public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
		public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
		public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
		public object Tag { get; set; }
		/// <summary>Position in the tree list's columns (the index of the node value it shows).</summary>
		public int AbsoluteIndex { get { return TreeList == null ? -1 : TreeList.Columns.IndexOf(this); } }
		/// <summary>
		/// BestFit does nothing here, while DevExpress resizes the column to fit its contents.
		/// </summary>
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
