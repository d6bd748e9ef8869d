/*
 * Shows a borderless, read-only DevExpress grid as a drop-down under a property grid cell, listing
 * the entries of EditorData.ValuesList, and returns the picked entry as a new EditorData.
 * EditValue builds the grid, hooks click and key events, and then blocks in DropDownControl until
 * the drop-down closes. The handlers set the shared _clicked flag, which EditValue reads
 * afterwards to tell a selection from a dismissal. The grid, view and editor service are kept in
 * fields so the handlers can reach them and the previous grid can be disposed on the next call.
 */
using System;
using System.Windows.Forms.Design;
using System.Drawing;
using List = System.Collections.ArrayList;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid;
using System.Drawing.Design;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Db;
using DevExpress.XtraGrid.Columns;
using Quest.Toad.SqlServer.Doe.Common.OpenDialogs;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
    public sealed class DropDownGridEditor : UITypeEditor
    {
        private IWindowsFormsEditorService wfes = null;
        private GridControl grid = null;
        private GridView gridView = null;
        /// <summary>
        /// True only when the user confirmed a row with a click, Enter or Space during the current
        /// drop-down. It is reset just before the drop-down opens.
        /// </summary>
        private bool _clicked;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            EditorData ed = value as EditorData;

            // With no usable list, a drop-down with a single empty entry is shown instead. Its
            // result is discarded, so the value stays as it was.
            if (ed == null || ed.ValuesList == null || ed.ValuesList.Count<1)
            {
                DropDownEditor<EditorData> e = new DropDownEditor<EditorData>();
                var d = new EditorData();
                d.ObjectValue = "";
                d.ValuesList = new List();
                d.ValuesList.Add("");
                e.EditValue(context, provider, d);
                return value;
            }

            // The height allows 19 pixels per row, clamped to 19..300. For example, 5 entries give
            // 95, while 20 entries give 380, which is cut to 300 and scrolls.
            int height = ed.ValuesList.Count * 19;
            if (height > 300) height = 300;
            if (height < 19) height = 19;

            // A new grid is built on every call, and the one from the previous call is disposed
            // first.
            if (grid != null) grid.Dispose();
            grid = new GridControl();
            wfes = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            grid.Size = new Size(100, height);
            grid.DataSource = ed.ValuesList;
            // A freshly created GridControl may have no main view yet, so one is created and
            // assigned before the options below are applied to it.
            if (grid.MainView == null)
            {
                if (gridView != null) gridView.Dispose();
                gridView = new GridView(grid);
                grid.MainView = gridView;
            }
            gridView = (GridView)grid.MainView;
            gridView.OptionsView.ShowGroupPanel = false;
            gridView.OptionsCustomization.AllowGroup = false;
            gridView.OptionsCustomization.AllowFilter = false;
            gridView.OptionsCustomization.AllowColumnMoving = false;
            gridView.OptionsCustomization.AllowColumnResizing = false;
            gridView.OptionsCustomization.AllowRowSizing = false;
            gridView.OptionsCustomization.AllowSort = false;
            gridView.OptionsMenu.EnableColumnMenu = false;
            gridView.OptionsMenu.EnableFooterMenu = false;
            gridView.OptionsMenu.EnableGroupPanelMenu = false;
            gridView.OptionsBehavior.AutoSelectAllInEditor = true;
            gridView.OptionsBehavior.Editable = false;
            gridView.FocusRectStyle = DrawFocusRectStyle.None;
            gridView.OptionsNavigation.UseTabKey = true;
            gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridView.OptionsSelection.MultiSelect = false;
            gridView.OptionsView.ShowGroupPanel = false;
            gridView.OptionsView.ShowIndicator = false;
            gridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
            gridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            gridView.OptionsView.ShowFooter = false;
            gridView.OptionsView.ShowColumnHeaders = false;
            gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            grid.Click += new EventHandler(grid_Click);
            grid.KeyDown += new KeyEventHandler(grid_KeyDown);
            grid.PreviewKeyDown += new PreviewKeyDownEventHandler(grid_PreviewKeyDown);
            _clicked = false;
            // Blocks until the drop-down closes, which the click or Space handler triggers through
            // wfes.CloseDropDown.
            wfes.DropDownControl(grid);

            if (_clicked)
            {
                object o=null;
                // If the view returns no row object for the focused handle, the handle is used
                // directly as an index into ValuesList.
                o = gridView.GetRow(gridView.FocusedRowHandle);
                if (o==null)
                {
                    o = ed.ValuesList[gridView.FocusedRowHandle];

                }
                return new EditorData(){ObjectValue=o,ToStringValue = o.ToString()};
            }
            return value;
        }

        /// <summary>
        /// Enter marks the choice but, unlike Space and click, doesn't call CloseDropDown itself.
        /// </summary>
        void grid_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            
            if (e.KeyCode == Keys.Return)
            {
                _clicked = true;
            }
        }

        void grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space)
            {
                _clicked = true;
                wfes.CloseDropDown();
            }

        }

        private void grid_Click(object sender, System.EventArgs e)
        {
            // Without an editor service the click is ignored and no selection is recorded.
            if (wfes != null)
            {
                _clicked = true;
                wfes.CloseDropDown();
            }
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
    }
}
