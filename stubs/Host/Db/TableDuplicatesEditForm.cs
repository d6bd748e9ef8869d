// Stand-in for the host's duplicate-rows document: a grid of a table's duplicate rows the user can edit, with a refresh button.
using System;
using System.Windows.Forms;
using Quest.Toad.Grid;
using Quest.Toad.Trl;

namespace Quest.Toad.Db
{
	/// <summary>
	/// Shows the duplicate rows of a table. The platform's subclass finds them (GetDuplicateRows),
	/// fills the grid and writes the user's edits back when the grid posts them.
	/// </summary>
	public abstract class TableDuplicatesEditForm : Form
	{
		protected ToadGridControl toadGridControl1;
		protected DevExpress.XtraEditors.SimpleButton btnRefresh;

		protected TableDuplicatesEditForm()
		{
			toadGridControl1 = new ToadGridControl { Dock = DockStyle.Fill };
			btnRefresh = new DevExpress.XtraEditors.SimpleButton { Text = Quest.Toad.Util.Global.GetString(typeof(TableDuplicatesEditForm), "Refresh"), Dock = DockStyle.Bottom };
			btnRefresh.Click += (s, e) => btnRefresh_click(s, e);
			Controls.Add(toadGridControl1);
			Controls.Add(btnRefresh);
			Caption = Quest.Toad.Util.Global.GetString(typeof(TableDuplicatesEditForm), "Duplicate Rows");
		}

		/// <summary>The document's title.</summary>
		public string Caption { get { return Text; } set { Text = value; } }

		/// <summary>The column that tells the rows apart.</summary>
		public string KeyColumn { get; set; }

		/// <summary>Finds the table's duplicate rows and shows them; gives their count.</summary>
		protected abstract int GetDuplicateRows(ITrl table);

		/// <summary>Writes the rows the user changed in the grid.</summary>
		protected virtual void toadGridControl1_CustomPostChanges(object sender, ToadGridControl.CustomPostChangesEventArgs args) { }

		protected virtual void btnRefresh_click(object sender, EventArgs e) { }
	}
}
