// Stand-in for DevExpress.XtraGrid.Views.Layout: the layout view, shown as rows and columns.
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Layout
{
	/// <summary>A view of field layouts; shown here as a table.</summary>
	public class LayoutView : ColumnView
	{
		public LayoutView() { }
		public LayoutView(GridControl ownerGrid) : base(ownerGrid) { }
	}
}
