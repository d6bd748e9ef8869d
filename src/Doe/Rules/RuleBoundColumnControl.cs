/*
 * A user control lists a rule's bound columns in a grid grouped by table, with a Bind and a Future
 * Only checkbox on each column row. ActivateControl must run after construction: it builds the
 * columns, sets the data source and hooks every event handler. Group rows are painted by hand with
 * table-level three-state checkboxes, and the draw handler stores their x positions in shared
 * fields. The mouse handler hit-tests clicks against those fields and toggles the table flags. A
 * click timestamp lets the expand and collapse handlers cancel the group toggle the same click
 * would cause.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Rules
{
	public class RuleBoundColumnControl : BaseControl
	{
		/// <summary>
		/// Supplies the BoundColumns list bound to the grid; set by ActivateControl.
		/// </summary>
		private RuleProperties _ruleProperties;
		/// <summary>
		/// Editors for the two checkbox columns; their EditValueChanging handlers write each change
		/// straight into the focused row.
		/// </summary>
		private RepositoryItemCheckEdit _checkEditorColumn;
		private RepositoryItemCheckEdit _checkEditorFutureOnly;
		/// <summary>
		/// Holds the column setup, whose layout is copied into the grid's main view by
		/// SynchronizeData; this control disposes it in Dispose.
		/// </summary>
		private GridView _gridViewTemplate;
		private DevExpress.XtraGrid.Columns.GridColumn _gcTableName;
		private DevExpress.XtraGrid.Columns.GridColumn _gcColumnName;
		private DevExpress.XtraGrid.Columns.GridColumn _gcColumnType;
		private DevExpress.XtraGrid.Columns.GridColumn _gcBindColumn;
		private DevExpress.XtraGrid.Columns.GridColumn _gcFutureOnly;

		/// <summary>
		/// Time of the last left click in the group-row checkbox band; MinValue means none yet, so
		/// expand and collapse stay allowed.
		/// </summary>
		private DateTime _lastGroupCheckboxClick = DateTime.MinValue;
		/// <summary>
		/// Left x of the group-row Bind and Future Only images, rewritten on each group-row draw
		/// and zero until the first one.
		/// </summary>
		private int _bindCheckBoxX;
		private int _futureOnlyCheckBoxX;
		private System.ComponentModel.IContainer components;
		private BaseGridControl grid;
		private DevExpress.XtraEditors.LabelControl label;

		public RuleBoundColumnControl()
		{
			// The editors are created here, but their handlers are attached only in
			// ActivateControl.
			InitializeComponent();
			_checkEditorColumn = new RepositoryItemCheckEdit();
			_checkEditorColumn.Name = "_checkEditorColumn";
			_checkEditorFutureOnly = new RepositoryItemCheckEdit();
			_checkEditorFutureOnly.Name = "_checkEditorFutureOnly";
		}

		public void ActivateControl(RuleProperties ruleProperties)
		{
			// Everything below reads this object, so it must be set before the data source is
			// assigned.
			_ruleProperties = ruleProperties;

			// Create grid view.
			_gridViewTemplate = new GridView();
			_gcTableName = new DevExpress.XtraGrid.Columns.GridColumn();
			_gcColumnName = new DevExpress.XtraGrid.Columns.GridColumn();
			_gcColumnType = new DevExpress.XtraGrid.Columns.GridColumn();
			_gcBindColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			_gcFutureOnly = new DevExpress.XtraGrid.Columns.GridColumn();
			_gridViewTemplate.Columns.Add(_gcTableName);
			_gridViewTemplate.Columns.Add(_gcColumnName);
			_gridViewTemplate.Columns.Add(_gcColumnType);
			_gridViewTemplate.Columns.Add(_gcBindColumn);
			_gridViewTemplate.Columns.Add(_gcFutureOnly);

			// "Table" column.
			_gcTableName.FieldName = "FullName";
			_gcTableName.Caption = Global.GetString(typeof(RuleBoundColumnControl), "Table");
			setColumnOptions(_gcTableName);
			// Grouped and hidden, so the table name appears only in the hand-drawn group row.
			_gcTableName.GroupIndex = 0;
			_gcTableName.VisibleIndex = -1;

			// "Column" column.
			_gcColumnName.FieldName = "ColumnName";
			_gcColumnName.Caption = Global.GetString(typeof(RuleBoundColumnControl), "Column");
			setColumnOptions(_gcColumnName);
			_gcColumnName.VisibleIndex = 0;

			// "Column Type" column.
			_gcColumnType.FieldName = "ColumnType";
			_gcColumnType.Caption = Global.GetString(typeof(RuleBoundColumnControl), "Type");
			setColumnOptions(_gcColumnType);
			_gcColumnType.VisibleIndex = 1;

			// "Bind" column.
			_gcBindColumn.FieldName = "BindColumn";
			_gcBindColumn.Caption = Global.GetString(typeof(RuleBoundColumnControl), "Bind");
			setColumnOptions(_gcBindColumn);
			// setColumnOptions has just made the column read-only and resizable; the lines below
			// reopen editing and fix the width, so they must follow that call.
			_gcBindColumn.ColumnEdit = _checkEditorColumn;
			_gcBindColumn.OptionsColumn.FixedWidth = true;
			_gcBindColumn.OptionsColumn.AllowSize = false;
			_gcBindColumn.Width = 60;
			_gcBindColumn.OptionsColumn.ReadOnly = false;
			_gcBindColumn.OptionsColumn.AllowEdit = true;
			_gcBindColumn.VisibleIndex = 2;

			// "Future Only" column.
			_gcFutureOnly.FieldName = "FutureOnly";
			_gcFutureOnly.Caption = Global.GetString(typeof(RuleBoundColumnControl), "Future Only");
			setColumnOptions(_gcFutureOnly);
			_gcFutureOnly.ColumnEdit = _checkEditorFutureOnly;
			_gcFutureOnly.OptionsColumn.FixedWidth = true;
			_gcFutureOnly.OptionsColumn.AllowSize = false;
			_gcFutureOnly.Width = 80;
			_gcFutureOnly.OptionsColumn.ReadOnly = false;
			_gcFutureOnly.OptionsColumn.AllowEdit = true;
			_gcFutureOnly.VisibleIndex = 3;

			// Set the bound column datasource.
			grid.DataSource = _ruleProperties.BoundColumns;
			// Has an effect only when grid is a ToadGridControl; it enables grouping and editing,
			// which the designer settings turn off.
			initGridView(grid);

			// Synchronize the default view.
			currentGridView.SynchronizeData(_gridViewTemplate);

			// Group by table name.
			currentGridView.Columns["FullName"].GroupIndex = 0;

			// Handle drawing the bound column group record.
			currentGridView.CustomDrawGroupRow += new RowObjectCustomDrawEventHandler(currentView_CustomDrawGroupRow);

			// Handle when check box edits are changed.
			_checkEditorColumn.EditValueChanging += new ChangingEventHandler(_checkEditorColumn_EditValueChanging);
			// Both editors push the new value to the focused row while the edit is still in
			// progress.
			_checkEditorFutureOnly.EditValueChanging += new ChangingEventHandler(_checkEditorFutureOnly_EditValueChanging);

			// Handle when group checkbox columns are picked.
			currentGridView.MouseDown += new MouseEventHandler(currentView_MouseDown);

			// Handle expansion and collapsing of group rows.
			currentGridView.GroupRowExpanding += new RowAllowEventHandler(currentGridView_GroupRowExpanding);
			// Both handlers cancel the toggle for 500 ms after a checkbox click on a group row.
			currentGridView.GroupRowCollapsing += new RowAllowEventHandler(currentGridView_GroupRowCollapsing);

		}

		private void currentGridView_GroupRowCollapsing(object sender, RowAllowEventArgs e)
		{
			// Example: a click at T sets the stamp; a collapse request at T+200 ms sees T+500 >
			// T+200 and is denied.
			if ((_lastGroupCheckboxClick.AddMilliseconds(500) > DateTime.Now))
				e.Allow = false;
		}

		private void currentGridView_GroupRowExpanding(object sender, RowAllowEventArgs e)
		{
			if ((_lastGroupCheckboxClick.AddMilliseconds(500) > DateTime.Now))
				e.Allow = false;
		}

		private void currentView_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Point point = new Point(e.X, e.Y);
				GridHitInfo hitInfo = currentGridView.CalcHitInfo(point);
				// Accepts only clicks on a row but outside any cell, with a negative (group)
				// handle, and with x between 20 px left of the Bind image and 20 px right of the
				// Future Only image.
				if ((e.X < _futureOnlyCheckBoxX + 20) && (e.X > _bindCheckBoxX - 20) && ((!hitInfo.InColumn) && (!hitInfo.InColumnPanel) && (!hitInfo.InFilterPanel) && (!hitInfo.InGroupColumn) && (!hitInfo.InGroupPanel) && (!hitInfo.InRowCell) && (hitInfo.InRow) && (hitInfo.RowHandle < 0)))
				{
					BoundColumnClass columnInfo = currentGridView.GetRow(hitInfo.RowHandle) as BoundColumnClass;
					bool foundHit = false;

					// Was the "Bind" checkbox selected for the group row?
					if ((e.X < _bindCheckBoxX + 20) && (e.X > _bindCheckBoxX - 5))
					{
						// True becomes false; false or null (indeterminate) becomes true.
						if (columnInfo.BindTable.GetValueOrDefault() && columnInfo.BindTable.HasValue)
							columnInfo.BindTable = false;
						else
							columnInfo.BindTable = true;
						foundHit = true;
					}
					// Was the "Future Only" checkbox selected for the group row?
					else if ((e.X < _futureOnlyCheckBoxX + 20) && (e.X > _futureOnlyCheckBoxX - 5))
					{
						if (columnInfo.FutureOnlyTable.GetValueOrDefault() && columnInfo.FutureOnlyTable.HasValue)
							columnInfo.FutureOnlyTable = false;
						else
							columnInfo.FutureOnlyTable = true;
						foundHit = true;
					}

					// Redraws the group row, then every data row whose FullName matches, so their
					// cells show the changed table flag.
					if (foundHit)
					{
						// Go ahead and refresh the checkbox columns for the selected group row.
						currentGridView.RefreshRow(hitInfo.RowHandle);

						// Now go through all of the rows and refresh the rows for the same table.
						for (int i = 0; i < currentGridView.DataRowCount; i++)
						{
							// Data rows use handles from 0 to DataRowCount - 1, so the index is
							// used directly as a handle.
							BoundColumnClass tmpRowInfo = (BoundColumnClass)currentGridView.GetRow(i);
							if (tmpRowInfo.FullName == columnInfo.FullName)
								currentGridView.RefreshRow(i);
						}
					}

					// Set for any click inside the band, even one between the two images, so a gap
					// click also blocks expanding and collapsing for 500 ms.
					_lastGroupCheckboxClick = DateTime.Now;
				}
			}
		}

		private void _checkEditorFutureOnly_EditValueChanging(object sender, ChangingEventArgs e)
		{
			// The cast requires the editor to supply a bool.
			currentGridView.SetRowCellValue(currentGridView.FocusedRowHandle, "FutureOnly", (bool)e.NewValue);
		}

		private void _checkEditorColumn_EditValueChanging(object sender, ChangingEventArgs e)
		{
			currentGridView.SetRowCellValue(currentGridView.FocusedRowHandle, "BindColumn", (bool)e.NewValue);
		}

		private void currentView_CustomDrawGroupRow(object sender, RowObjectCustomDrawEventArgs e)
		{
			Rectangle rectangle;
			// Group-row handles are negative, and the row returned for one is read as a
			// BoundColumnClass.
			BoundColumnClass columnInfo = currentGridView.GetRow(e.RowHandle) as BoundColumnClass;

			// Build a new backaground color based on the current color.
			Color groupColor = e.Appearance.GetBackColor();
			Color backgroundColor = groupColor;
			// The shift is applied only when each channel lies in 3..252, so ±3 stays within
			// 0..255. Example: back color (240,240,240) on handle -2 gives (243,243,243); on
			// handle -1, since -1 % 2 is -1 in C#, it gives (237,237,237).
			if ((groupColor.R >= 3) && (groupColor.G >= 3) && (groupColor.B >= 3) && (groupColor.R <= 252) && (groupColor.G <= 252) && (groupColor.B <= 252))
			{
				// We can do coloring.  The group row will be the same as the default background,
				// subtracting away 3 from each R,G,B for odd rows, and adding 3 to each R,G,B
				// for even rows.
				if ((e.RowHandle % 2) == 0)
					backgroundColor = Color.FromArgb(groupColor.R + 3, groupColor.G + 3, groupColor.B + 3);
				else
					backgroundColor = Color.FromArgb(groupColor.R - 3, groupColor.G - 3, groupColor.B - 3);
			}

			// Paint with the new background color.
			e.Graphics.Clear(backgroundColor);

			// Make room for the checkboxes.
			int xCol = e.Bounds.Right - 200;
			// Places the 16 px icons 2 px above the row's bottom edge.
			int yOff = e.Bounds.Y + e.Bounds.Height - 18;

			// Draw the bound column name.
			rectangle = new Rectangle(e.Bounds.Left + Math.Max(17, currentGridView.IndicatorWidth) + 21, yOff - 3, xCol, 22);
			e.Appearance.DrawString(e.Cache, columnInfo.FullName, rectangle, new SolidBrush(Color.Black));

			// Draw the expanded/collapsed icon.
			rectangle = new Rectangle(e.Bounds.X + Math.Max(17, currentGridView.IndicatorWidth), yOff, 16, 16);
			// Image 538 is drawn for an expanded row and 537 for a collapsed one.
			if (currentGridView.GetRowExpanded(e.RowHandle))
				e.Graphics.DrawImage(Global.ImageList.Images[538], rectangle);		// Collapse
			else
				e.Graphics.DrawImage(Global.ImageList.Images[537], rectangle);		// Expand

			// Draw the "Bind" checkbox.
			rectangle = new Rectangle(e.Bounds.Right - 128, yOff, 16, 16);
			// The mouse handler uses the value from the most recently drawn group row.
			_bindCheckBoxX = rectangle.X;
			// Three states: true draws checked, false draws unchecked and null draws
			// indeterminate.
			if (columnInfo.BindTable.GetValueOrDefault() && columnInfo.BindTable.HasValue)
				e.Graphics.DrawImage(Global.ImageList.Images[500], rectangle);				// Checked
			else if (!columnInfo.BindTable.GetValueOrDefault() && columnInfo.BindTable.HasValue)
				e.Graphics.DrawImage(Global.ImageList.Images[499], rectangle);				// Unchecked
			else
				e.Graphics.DrawImage(Global.ImageList.Images[536], rectangle);				// Indeterminate
	
			// Draw the "Future Only" checkbox.
			rectangle = new Rectangle(e.Bounds.Right - 58, yOff, 16, 16);
			// Recorded for the mouse handler, as for Bind.
			_futureOnlyCheckBoxX = rectangle.X;
			if (columnInfo.FutureOnlyTable.GetValueOrDefault() && columnInfo.FutureOnlyTable.HasValue)
				e.Graphics.DrawImage(Global.ImageList.Images[500], rectangle);				// Checked
			else if (!columnInfo.FutureOnlyTable.GetValueOrDefault() && columnInfo.FutureOnlyTable.HasValue)
				e.Graphics.DrawImage(Global.ImageList.Images[499], rectangle);				// Unchecked
			else
				e.Graphics.DrawImage(Global.ImageList.Images[536], rectangle);				// Indeterminate

			// Stops the grid from painting its default group row over this one.
			e.Handled = true;
		}

		private BoundColumnClass CurrRecord
		{
			get
			{
				// Direct cast, so it throws if the focused row is not a BoundColumnClass.
				BoundColumnClass info = (BoundColumnClass)currentGridView.GetRow(currentGridView.FocusedRowHandle);
				return (info);
			}
		}

		private GridView currentGridView
		{
			// Cast of MainView; throws if the grid shows another view type.
			get { return (GridView)grid.GridControl.MainView; }
		}

		/// <summary>
		/// Base for every column: read-only, not editable, sortable and groupable, with no
		/// filtering.
		/// </summary>
		private static void setColumnOptions(DevExpress.XtraGrid.Columns.GridColumn gc)
		{
			// Always disallow filtering and auto filtering.
			gc.OptionsColumn.AllowSize = true;
			gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.True;
			gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.True;
			gc.OptionsFilter.AllowAutoFilter = false;
			gc.OptionsFilter.AllowFilter = false;
			gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
			gc.OptionsColumn.ReadOnly = true;
			gc.OptionsColumn.AllowEdit = false;
		}

		/// <summary>
		/// Casts with as, so any other control type is left unchanged.
		/// </summary>
		private void initGridView(object toadGridControl)
		{
			ToadGridControl gridControl = toadGridControl as ToadGridControl;
			if (gridControl != null)
			{
				gridControl.AllowGroup = SettingOverride.Enable;
				gridControl.AllowCardView = false;
				gridControl.ShowNavigatorPanel = SettingOverride.Enable;
				// Overrides the designer's Editable = false so the checkbox columns can be edited.
				gridControl.Editable = true;

				GridView view = gridControl.GridControl.MainView as GridView;
				if (view != null)
				{
					view.OptionsMenu.EnableColumnMenu = false;
					view.OptionsMenu.EnableFooterMenu = false;
					view.OptionsMenu.EnableGroupPanelMenu = false;
					view.OptionsBehavior.AutoSelectAllInEditor = true;									// Auto-select on edits.
					view.FocusRectStyle = DrawFocusRectStyle.None;
					view.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
					view.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
					view.OptionsView.ShowFooter = false;
					view.OptionsCustomization.AllowFilter = false;
					view.OptionsSelection.EnableAppearanceFocusedCell = false;							// Don't highlight focused cell background.
					view.OptionsSelection.MultiSelect = false;
					view.OptionsNavigation.UseTabKey = true;											// Allow tab navigation.
					view.OptionsCustomization.AllowColumnMoving = false;								// Don't allow moving columns.
					view.OptionsCustomization.AllowColumnResizing = true;								// Allow resizing columns.
					view.OptionsView.ShowGroupPanel = false;											// Always turn off.
					view.OptionsCustomization.AllowGroup = true;										// Allow grouping toggle, but not visible.
					view.OptionsView.GroupFooterShowMode = GroupFooterShowMode.Hidden;					// Turn off group footers.
				}
			}
		}

		/// <summary>
		/// Linear search over data rows comparing owner, table and column name; the first match
		/// gets focus, and no match leaves focus where it was.
		/// </summary>
		public void focusRow(string tableName, string tableSchema, string columnName)
		{
			if (currentGridView != null)
			{
				// Find the row for the given table and column and focus it.
				for (int i = 0; i < currentGridView.DataRowCount; i++)
				{
					BoundColumnClass columnInfo = currentGridView.GetRow(i) as BoundColumnClass;
					// Compares TableName and TableOwner separately instead of FullName.
					if ((columnInfo != null) && (columnInfo.TableName == tableName) && (columnInfo.TableOwner == tableSchema) && (columnInfo.ColumnName == columnName))
					{
						currentGridView.FocusedRowHandle = i;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Disposes the designer container and the template view, which is not in that container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();

				// Null when ActivateControl never ran.
				if (_gridViewTemplate != null)
					_gridViewTemplate.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Component Designer generated code

		/// <summary>
		/// Designer setup; several grid settings here, such as Editable and AllowGroup, are later
		/// replaced by initGridView.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RuleBoundColumnControl));
			this.label = new DevExpress.XtraEditors.LabelControl();
			this.grid = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
			this.SuspendLayout();
			// 
			// label
			// 
			this.helpTopicProvider.SetHelpFile(this.label, "");
			this.helpTopicProvider.SetHelpTopic(this.label, "");
			resources.ApplyResources(this.label, "label");
			this.label.Name = "label";
			// 
			// grid
			// 
			this.grid.AllowCardView = true;
			this.grid.AllowCompare = false;
			this.grid.AllowDeleteRow = true;
			this.grid.AllowFilter = Quest.Toad.Grid.SettingOverride.Disable;
			this.grid.AllowFooter = Quest.Toad.Grid.SettingOverride.Disable;
			this.grid.AllowGridView = true;
			this.grid.AllowGroup = Quest.Toad.Grid.SettingOverride.Disable;
			this.grid.AllowInsertRow = true;
			this.grid.AllowOpenAsChart = false;
			this.grid.AllowOpenInPivotGrid = false;
			this.grid.AllowOpenInReportDesigner = false;
			this.grid.AllowOpenInTableBrowser = false;
			this.grid.AllowPreview = false;
			this.grid.AllowSaveToXSD = true;
			this.grid.AllowSort = Quest.Toad.Grid.SettingOverride.Disable;
			resources.ApplyResources(this.grid, "grid");
			this.grid.AutoBestFit = Quest.Toad.Grid.SettingOverride.Disable;
			this.grid.AutoPopulateColumns = true;
			this.grid.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
			this.grid.ColumnAutoWidth = true;
			this.grid.ColumnHints = false;
			this.grid.CommitButtonBatchPanel = Quest.Toad.Grid.SettingOverride.Enable;
			this.grid.Connection = null;
			this.grid.DataSource = null;
			this.grid.DisposeOldSource = false;
			this.grid.Editable = false;
			this.grid.ForceReadAll = false;
			this.grid.ForceSingleClickEditing = false;
			this.helpTopicProvider.SetHelpFile(this.grid, "");
			this.helpTopicProvider.SetHelpTopic(this.grid, "");
			this.grid.Name = "grid";
			this.grid.ShowBatchPanel = Quest.Toad.Grid.SettingOverride.Enable;
			this.grid.ShowContextMenu = false;
			this.grid.ShowLineNumbers = false;
			this.grid.ShowNavigatorPanel = Quest.Toad.Grid.SettingOverride.Enable;
			this.grid.ShowNavigatorPanelEditButtons = true;
			this.grid.ShowNotNullIndicator = false;
			this.grid.ShowPreview = false;
			this.grid.ShowRowState = false;
			this.toolTip.SetSuperTip(this.grid, null);
			this.grid.UseEmbeddedNavigator = true;
			// 
			// RuleBoundColumnControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label);
			this.Controls.Add(this.grid);
			this.helpTopicProvider.SetHelpFile(this, "");
			this.helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "RuleBoundColumnControl";
			this.toolTip.SetSuperTip(this, null);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
