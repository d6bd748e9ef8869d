// Stand-in for DevExpress.XtraGrid.Views.BandedGrid: the banded table view, shown as a table view.
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.BandedGrid
{
	/// <summary>A table view with column bands.</summary>
	public class BandedGridView : Grid.GridView
	{
		public BandedGridView() { }
		public BandedGridView(GridControl ownerGrid) : base(ownerGrid) { }
	}
}
