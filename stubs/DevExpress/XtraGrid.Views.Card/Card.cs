// Stand-in for DevExpress.XtraGrid.Views.Card: the card view, shown as rows and columns.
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
