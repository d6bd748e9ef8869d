// Stand-in for DevExpress.XtraGrid.Views.Grid.ViewInfo: hit information of a table view.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
	public enum GridHitTest { None, Column, ColumnEdge, ColumnFilterButton, ColumnPanel, RowCell, RowIndicator, RowGroupButton, Row, RowPreview, GroupPanel, GroupPanelColumn, Footer, EmptyRow, HScrollBar, VScrollBar, MasterTabPageHeader, FilterPanel }

	/// <summary>What is at a point of a table view.</summary>
	public class GridHitInfo
	{
		public GridView View { get; internal set; }
		public Point HitPoint { get; internal set; }
		public int RowHandle { get; internal set; } = GridControl.InvalidRowHandle;
		public GridColumn Column { get; internal set; }
		public GridHitTest HitTest { get; internal set; }
		public bool IsValid { get { return HitTest != GridHitTest.None; } }
		/// <summary>
		/// Only RowCell, RowIndicator and Row count as in a row here. DevExpress also counts other
		/// row parts, such as the group button and the row preview.
		/// </summary>
		public bool InRow { get { return HitTest == GridHitTest.RowCell || HitTest == GridHitTest.RowIndicator || HitTest == GridHitTest.Row; } }
		public bool InRowCell { get { return HitTest == GridHitTest.RowCell; } }
		public bool InColumn { get { return HitTest == GridHitTest.Column; } }
		public bool InColumnPanel { get { return HitTest == GridHitTest.Column || HitTest == GridHitTest.ColumnPanel; } }
		public bool InGroupPanel { get { return HitTest == GridHitTest.GroupPanel; } }
		public bool InGroupColumn { get { return HitTest == GridHitTest.GroupPanelColumn; } }
		public bool InFilterPanel { get { return HitTest == GridHitTest.FilterPanel; } }
	}
}
