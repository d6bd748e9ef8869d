/*
 * A settings control that edits the list of server startup parameters in a grid, changing the
 * caller's list directly rather than a copy of it. ActivateControl must run after construction: it
 * builds the read-only value column, binds the supplied IList and only then attaches the button,
 * text and selection handlers. Add appends a ServerStarupParamsStruct built from the text box, and
 * Remove deletes the selected rows. Both then call RefreshGrid, so the grid shows the changed list
 * and a row stays selected whenever any exist.
 */
namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;

    using Quest.Toad.Grid;
    using Quest.Toad.SqlServer.Doe.Base;
    using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.Util;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.Data;

    /// <summary>
    /// This class represents a control that shows user defined startup parameters.
    /// </summary>
	public sealed partial class StartupParametersControl : BaseControl
	{      
		#region .ctor

		public StartupParametersControl()
		{
			InitializeComponent();
			// Event handlers are not attached here; until ActivateControl runs, the buttons and
			// text box do nothing.
			InitializeComponentOwn();
		}

		private void InitializeComponentOwn()
		{
		}	
        
		#endregion

		private void OnButtonAdd_Click(object sender, EventArgs e)
		{
			// The cast relies on DataSource still being the IList handed to ActivateControl, so
			// the new entry lands in the caller's list.
			IList<ServerStarupParamsStruct> ParametersList = (IList<ServerStarupParamsStruct>)(object)(_baseGridControlList.DataSource);
            ServerStarupParamsStruct parameter = ServerStarupParamsStruct.Default;
			parameter.ParameterValue = (string)_textEditParameter.EditValue;
			ParametersList.Add(parameter);
			RefreshGrid();
			// Clearing the text raises EditValueChanged, whose handler disables Add again until
			// something is typed.
			_textEditParameter.EditValue = string.Empty;
		}

		private void OnButtonRemove_Click( object sender, EventArgs e )
		{
			IList<ServerStarupParamsStruct> ParametersList = (IList<ServerStarupParamsStruct>)(object)(_baseGridControlList.DataSource);
			ColumnView gridView = _baseGridControlList.CurrentView;
			int[] selHandles = gridView.GetSelectedRows();
			// Row handles are converted to list indexes, sorted ascending and then removed from
			// the highest down. Earlier removals therefore never shift the indexes still to be
			// removed.
			for (int j = 0; j < selHandles.Length; j++)
			{
				if (selHandles[j] != DevExpress.XtraGrid.GridControl.InvalidRowHandle)
				{
					selHandles[j] = gridView.GetDataSourceRowIndex(selHandles[j]);
				}
			}
			// Handles must be list indexes before sorting because the column allows sorting, so
			// grid row order can differ from list order.
			Array.Sort<int>(selHandles);
			
			int handle = Int32.MinValue;
			// Go backward and check if current row is selected, it is to avoid bad indexes, because of feature that when row
			// is deleted - the next row takes the index of deleted one. So we can't delete rows in the way from up to bottom
			for (int i = selHandles.Length - 1; i >= 0; i--)
			{
				handle = selHandles[i];
				// Entries that stayed InvalidRowHandle, because they were not converted above, are
				// skipped rather than passed to RemoveAt.
				if (handle != DevExpress.XtraGrid.GridControl.InvalidRowHandle && handle != Int32.MinValue)
				{
					ParametersList.RemoveAt(handle);
				}
			}
			RefreshGrid();
		}

        public void ActivateControl( EnumActionType enumActionType , IList<ServerStarupParamsStruct> ilstParameters)
        {
            _gcColumnParameterValue = new GridColumn();
            // Binds to the ParameterValueProperty member of each list item; the column is
            // read-only, so values enter only through the text box and Add.
            _gcColumnParameterValue.FieldName = "ParameterValueProperty";
            _gcColumnParameterValue.Caption = Global.GetString(typeof(StartupParametersControl),"Parameter");
            SetColumnOptions(_gcColumnParameterValue);		
            _gcColumnParameterValue.VisibleIndex = 0;
            _gcColumnParameterValue.OptionsColumn.ReadOnly = true;

            _gridViewParameters = new GridView();
            _gridViewParameters.Columns.AddRange(new GridColumn[] { _gcColumnParameterValue });
			// The list is bound before AssignEventHandlers, so initial loading and selection run
			// before the selection handler is attached.
			RefreshControl(ilstParameters);

			AssignEventHandlers();
        }

		private void AssignEventHandlers()
		{			
			_textEditParameter.EditValueChanged += delegate(object sender, EventArgs e)
				{
					_simpleButtonAdd.Enabled = !string.IsNullOrEmpty( (string)_textEditParameter.EditValue );
				};
			ColumnView gridView = _baseGridControlList.CurrentView;
			gridView.SelectionChanged += delegate(object sender, SelectionChangedEventArgs e)
				{
					// Remove is enabled only while at least one row is selected.
					_simpleButtonRemove.Enabled = _baseGridControlList.CurrentView.SelectedRowsCount > 0;
				};
			_simpleButtonAdd.Click += new EventHandler( this.OnButtonAdd_Click );
			_simpleButtonRemove.Click += new EventHandler( this.OnButtonRemove_Click );
		}

        private void RefreshControl(IList<ServerStarupParamsStruct> ilstParameters)
        {
			// The DataSource is set before InitGridView so the options apply to the view that
			// shows this list.
			_baseGridControlList.DataSource = ilstParameters;
			InitGridView(_baseGridControlList);

			// The main view takes its data settings from the view built in ActivateControl, which
			// is how the parameter column reaches the grid.
			_baseGridControlList.GridControl.MainView.SynchronizeData(_gridViewParameters);
			RefreshGrid();
        }

		private void RefreshGrid()
		{
			// The list is changed directly, so the grid is told to reload it; otherwise added or
			// removed rows might not show.
			_baseGridControlList.GridControl.RefreshDataSource();
			
            // After a removal leaves rows but no selection, the first row is selected and Remove
            // stays usable.
            if (_baseGridControlList.GridView.RowCount > 0 && _baseGridControlList.GridView.SelectedRowsCount == 0)
            {
                _baseGridControlList.GridView.SelectRow(0);
                _simpleButtonRemove.Enabled = true;
            }
		}
			
		private static void InitGridView(ToadGridControl toadGridControl)
		{
			GridView gridView = (GridView)toadGridControl.GridControl.MainView;

			toadGridControl.AllowGroup = SettingOverride.False;
			toadGridControl.AllowCardView = false;
			toadGridControl.ShowNavigatorPanel = SettingOverride.False;

			gridView.OptionsMenu.EnableColumnMenu = false;
			gridView.OptionsMenu.EnableFooterMenu = false;
			gridView.OptionsMenu.EnableGroupPanelMenu = false;
			
			gridView.OptionsBehavior.AutoSelectAllInEditor = true;
			gridView.FocusRectStyle = DrawFocusRectStyle.None;
			gridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
			gridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.True;
			gridView.OptionsView.ShowFooter = false;
			gridView.OptionsCustomization.AllowFilter = false;
			gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			// Multi-select is what allows OnButtonRemove_Click to delete several rows in one
			// click.
			gridView.OptionsSelection.MultiSelect = true;
			gridView.OptionsNavigation.UseTabKey = true;
			gridView.OptionsCustomization.AllowColumnMoving = false;
			gridView.OptionsCustomization.AllowColumnResizing = true;
			gridView.OptionsBehavior.Editable = true;
		}

		private static void SetColumnOptions(GridColumn gc)
		{
			gc.OptionsColumn.AllowSize = true;
			gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
			gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
			gc.OptionsFilter.AllowAutoFilter = false;
			gc.OptionsFilter.AllowFilter = false;
			gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
		}
        
    }
}
