// Stand-in for the host IDE's list-style rename editor: one page with a grid of the objects, their old and new names and whether each is included.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Doe.Base;
using Quest.Toad.Trl;

namespace Quest.Toad.Doe
{
	/// <summary>
	/// An editor that renames all the Trls it is opened on at once. A subclass fills <see cref="table"/> in its Initialize, one row per
	/// object: NAME (the object as shown), DESCRIPTION (its current name), NEWNAME (the name the user types), INCLUDE (whether the row is
	/// scripted), ENABLED (whether the row can be edited) and OBJECT (the object's location); its GetScript reads the rows back.
	/// </summary>
	public class RenameEditForm : BaseDoeForm
	{
		#region Fields

		/// <summary>The rows of the grid.</summary>
		protected DataTable table;

		/// <summary>The row of each Trl.</summary>
		protected Dictionary<ITrl, DataRow> trlToRow = new Dictionary<ITrl, DataRow>();

		private readonly DoePageControl pageGeneral;
		protected Label pageLabel;
		protected GridControl gridControl;
		protected GridView gridView;
		protected GridColumn includeColumn;
		protected GridColumn oldNameColumn;
		protected GridColumn newNameColumn;

		#endregion

		#region Constructors

		public RenameEditForm()
		{
			table = new DataTable("RENAME");
			table.Columns.Add("NAME", typeof(string));
			table.Columns.Add("DESCRIPTION", typeof(string));
			table.Columns.Add("NEWNAME", typeof(string));
			table.Columns.Add("INCLUDE", typeof(bool));
			table.Columns.Add("ENABLED", typeof(bool));
			table.Columns.Add("OBJECT", typeof(string));

			pageLabel = new Label();
			pageLabel.Dock = DockStyle.Top;
			pageLabel.Height = 28;
			pageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			// Added first so that it leads when a subclass gives it the same position as another column.
			includeColumn = new GridColumn();
			includeColumn.Name = "includeColumn";
			includeColumn.FieldName = "INCLUDE";
			includeColumn.Caption = "Include";
			includeColumn.ColumnEdit = new RepositoryItemCheckEdit();
			includeColumn.Width = 60;
			includeColumn.VisibleIndex = 2;

			oldNameColumn = new GridColumn();
			oldNameColumn.Name = "oldNameColumn";
			oldNameColumn.FieldName = "NAME";
			oldNameColumn.Caption = "Name";
			oldNameColumn.OptionsColumn.AllowEdit = false;
			oldNameColumn.Width = 240;
			oldNameColumn.VisibleIndex = 0;

			newNameColumn = new GridColumn();
			newNameColumn.Name = "newNameColumn";
			newNameColumn.FieldName = "NEWNAME";
			newNameColumn.Caption = "New Name";
			newNameColumn.Width = 240;
			newNameColumn.VisibleIndex = 1;

			gridView = new GridView();
			gridView.Name = "gridView";
			gridView.OptionsBehavior.AutoPopulateColumns = false;
			gridView.Columns.AddRange(new GridColumn[] { includeColumn, oldNameColumn, newNameColumn });
			gridView.ShowingEditor += new CancelEventHandler(gridView_ShowingEditor);

			gridControl = new GridControl();
			gridControl.Name = "gridControl";
			gridControl.Dock = DockStyle.Fill;
			gridControl.MainView = gridView;
			gridControl.DataSource = table;

			pageGeneral = new DoePageControl();
			pageGeneral.Name = "pageGeneral";
			pageGeneral.Description = "General";
			pageGeneral.Controls.Add(gridControl);
			pageGeneral.Controls.Add(pageLabel);
			gridControl.BringToFront();
			Pages.Add(pageGeneral);
		}

		#endregion

		#region Overridden members

		/// <summary>All the Trls are renamed in one editor.</summary>
		protected override bool HandleMultipleTrls
		{
			get { return true; }
		}

		#endregion

		#region Private methods

		/// <summary>The cells of a row whose ENABLED is false are not edited.</summary>
		private void gridView_ShowingEditor(object sender, CancelEventArgs e)
		{
			DataRow row = gridView.GetDataRow(gridView.FocusedRowHandle);
			if (row != null && row["ENABLED"] is bool && !(bool)row["ENABLED"])
			{
				e.Cancel = true;
			}
		}

		#endregion
	}
}
