// Stand-in for DevExpress.XtraGrid.Views.Card, .Layout and .BandedGrid: further views of a grid, shown as rows and columns.
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Card
{
	/// <summary>A view of cards; shown here as a table.</summary>
	public class CardView : ColumnView
	{
		public CardView() { }
		public CardView(GridControl ownerGrid) : base(ownerGrid) { }
	}
}

namespace DevExpress.XtraGrid.Views.Layout
{
	/// <summary>A view of field layouts; shown here as a table.</summary>
	public class LayoutView : ColumnView
	{
		public LayoutView() { }
		public LayoutView(GridControl ownerGrid) : base(ownerGrid) { }
	}
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
	/// <summary>A table view with column bands.</summary>
	public class BandedGridView : Grid.GridView
	{
		public BandedGridView() { }
		public BandedGridView(GridControl ownerGrid) : base(ownerGrid) { }
	}
}
