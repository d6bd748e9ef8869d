/*
 * A modal dialog for picking database objects. Whenever the embedded type-selection control
 * reports a choice, LoadObjects takes that control's objects into the shared properties holder and
 * keeps the Use ticks of objects that were already listed under the same Key.
 * ActivationListObjectsGrid then rebinds the grid. It builds a new five-column template view each
 * time and copies it onto the grid's main view with SynchronizeData. Select All and Deselect All
 * change Use directly on the held list. Callers read the result through SelectDBObjects or its
 * sorted copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.SecurablesPropertiesPage
{
    /// <summary>
    /// The form is designed to select the DB-objects specifying special group of DB-objects to edit.
    /// </summary>
    public partial class SecurablesSelectObjectsEditForm : BaseFormModal
    {
        public SecurablesSelectObjectsEditForm(ITrl trl, List<ToadObjectType> listTypesObjects)
        {
            // Must run first, because the lines below set text on controls it creates.
            InitializeComponent();

            Text = Global.GetString(typeof(SecurablesSelectObjectsEditForm), "Select Objects");
            lblSelectTypesObjects.Text = Global.GetString(typeof(SecurablesSelectObjectsEditForm), "Select individual objects or object types");
            btnOK.Text = Global.GetString(typeof(SecurablesSelectObjectsEditForm), "&OK");
            btnCancel.Text = Global.GetString(typeof(SecurablesSelectObjectsEditForm), "&Cancel");

            // _trl is assigned before the holder is built, since the holder is constructed from
            // it.
            this._trl = trl;
            _securablesSelectObjectsProperties = new SecurablesSelectObjectsProperties(_trl);

            secureblesSelectObjectsTypes.Initialize(this._trl, listTypesObjects);
            // From here on, each selection in the type control reloads the object list and the
            // grid.
            secureblesSelectObjectsTypes.OnSelectTypeObject += secureblesSelectObjectsTypes_OnSelectTypeObject;
        }

        /// <summary>
        /// For the Image column, the cell value is an index into the global image list. It draws
        /// that image at 16x16 in the cell's top-left corner and blanks the display text so the
        /// number is not drawn as well. Null values and other columns fall back to normal drawing.
        /// </summary>
        private void _gridObjectColumns_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            if (e.Column.FieldName == "Image")
            {
                if (e.CellValue != null)
                {
                    Rectangle r;
                    Rectangle b = e.Bounds;
                    r = new Rectangle(b.X, e.Bounds.Y, 16, 16);
                    // The cell value must be an int, or this cast throws.
                    e.Graphics.DrawImage(GlobalImageListManager.ImageList.Images[(int)e.CellValue], r);
                    e.DisplayText = "";
                }
            }
        }

        /// <summary>
        /// The grid's live main view, which shows the data.
        /// </summary>
        private GridView _gridObjectColumns = null;
        /// <summary>
        /// The template view that holds the column layout. It is replaced on each load and disposed
        /// in Dispose.
        /// </summary>
        private GridView _origGridObjectColumns = null;

        private void secureblesSelectObjectsTypes_OnSelectTypeObject(object sender, EventArgs e)
        {
            LoadObjects();
        }

        /// <summary>
        /// Returns the list of selected DB-objects (SecurableObjectProperties).
        /// </summary>
        public List<SecurableObjectProperties> SelectDBObjects
        {
            // Delegates to the holder, so the result reflects the list the grid is currently
            // editing.
            get { return _securablesSelectObjectsProperties.GetSelectListObjectsForSecurablesObjects; }
        }

        /// <summary>
        /// Returns a sorted list of selected DB-objects (SecurableObjectProperties).        
        /// </summary>
        public List<SecurableObjectProperties> SelectDBObjectsSorted
        {
            get
            {
                // A null list, or one with fewer than two items, is returned as the same instance
                // without sorting.
                if (SelectDBObjects == null || SelectDBObjects.Count < 2)
                {
                    return SelectDBObjects;
                }

                // Copies into an ArrayList so DoeUtils.SortArrayList can sort it. The holder's own
                // list keeps its order, because a new list is returned.
                ArrayList arr = new ArrayList();
                arr.AddRange(SelectDBObjects);
                DoeUtils.SortArrayList(arr);

                List<SecurableObjectProperties> list = new List<SecurableObjectProperties>();
                
                foreach (SecurableObjectProperties atbp in arr)
                {
                    list.Add(atbp);    
                }
             
                return list;
            }
        }

        /// <summary>
        /// Swaps in the objects now chosen in the type control without losing the user's ticks. If
        /// "T1" was ticked and is still in the new list, it stays ticked. Objects that are new to
        /// the list keep whatever Use value the type control gave them.
        /// </summary>
        private void LoadObjects()
        {      
            // Snapshots Key -> Use from the list that is about to be replaced.
            Dictionary<string, bool> dic = new Dictionary<string, bool>();
            if (_securablesSelectObjectsProperties.ListObjects != null)
            {
                foreach (SecurableObjectProperties item in _securablesSelectObjectsProperties.ListObjects)
                {
                    // Keys must be unique within the list, since Dictionary.Add throws on a
                    // repeated key.
                    dic.Add(item.Key, item.Use);   
                }
            }    
        
            // The old list is dropped here, so the snapshot above is the only record of the
            // earlier ticks.
            _securablesSelectObjectsProperties.ListObjects = secureblesSelectObjectsTypes.SelectDBObjects;  
        
            if (dic != null && _securablesSelectObjectsProperties.ListObjects != null && dic.Count > 0 && _securablesSelectObjectsProperties.ListObjects.Count > 0)
            {
                foreach (SecurableObjectProperties item in _securablesSelectObjectsProperties.ListObjects)
                {
                    if(dic.ContainsKey(item.Key))
                        item.Use = dic[item.Key];
                }
            }
        
            // The grid must be rebound, because the holder now refers to a different list.
            ActivationListObjectsGrid();
        }

        private void ActivationListObjectsGrid()
        {
            // The cast yields null if the main view is not a GridView.
            _gridObjectColumns = grListObjects.GridControl.MainView as GridView;
            // Syncs with the previous template before it is replaced by a new one.
            _gridObjectColumns.SynchronizeData(_origGridObjectColumns);
            _origGridObjectColumns = new GridView();
            _origGridObjectColumns.Columns.AddRange(new GridColumn[] { new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn(), new GridColumn() });
            _gridObjectColumns.CustomDrawCell += _gridObjectColumns_CustomDrawCell;

            // Use is the editable checkbox column: no caption, fixed at 20 px, not sortable.
            GridColumn gc = _origGridObjectColumns.Columns[0];
            gc.OptionsColumn.ShowCaption = false;
            gc.FieldName = "Use";
            gc.VisibleIndex = 0;
            SetColumnOptions(gc, false);
            // These overrides must follow SetColumnOptions, which turns AllowSize back on.
            gc.OptionsColumn.AllowSize = false;
            gc.OptionsColumn.FixedWidth = true;
            gc.OptionsColumn.AllowSort = DefaultBoolean.False;
            gc.Width = 20;

            // The Image column holds image-list indexes, which are painted by
            // _gridObjectColumns_CustomDrawCell.
            gc = _origGridObjectColumns.Columns[1];
            gc.OptionsColumn.ShowCaption = false;
            gc.FieldName = "Image";
            gc.VisibleIndex = 1;
            SetColumnOptions(gc, false);
            gc.OptionsColumn.AllowSize = false;
            gc.OptionsColumn.FixedWidth = true;
            gc.OptionsColumn.AllowSort = DefaultBoolean.False;
            gc.Width = 20;

            gc = _origGridObjectColumns.Columns[2];
            gc.FieldName = "Schema";
            gc.Caption = Global.GetString(typeof(SecurablesSelectObjectsEditForm), "Schema");
            // Schema is hidden (VisibleIndex -1) when the trl's parser has no Type or the trl is
            // for server permissions. It is shown at position 2 otherwise, including when there is
            // no trl.
            if (_trl != null)
            {
                if (_trl.Parser.Type == null || Permissions.BultinPermissions.IsServerPermissions(_trl))
                    gc.VisibleIndex = -1;
                else
                    gc.VisibleIndex = 2;
            }
            else
                gc.VisibleIndex = 2;
            // The three text columns are read-only, so only Use can be changed in the grid.
            SetColumnOptions(gc, true);

            gc = _origGridObjectColumns.Columns[3];
            gc.FieldName = "Name";
            gc.Caption = Global.GetString(typeof(SecurablesSelectObjectsEditForm), "Name");
            gc.VisibleIndex = 3;
            SetColumnOptions(gc, true);

            gc = _origGridObjectColumns.Columns[4];
            // Type text is centred in its cell.
            gc.AppearanceCell.Options.UseTextOptions = true;
            gc.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            gc.FieldName = "TypeObjectBrowsable";
            gc.Caption = Global.GetString(typeof(SecurablesSelectObjectsEditForm), "Type");
            gc.VisibleIndex = 4;
            SetColumnOptions(gc, true);

            grListObjects.Editable = true;
       
            // Binds the current list first, then applies the template so the five configured
            // columns lay out the bound data.
            grListObjects.DataSource = _securablesSelectObjectsProperties.ListObjects;
            _gridObjectColumns.SynchronizeData(_origGridObjectColumns);

            // Single-row selection with the row highlighted rather than the cell. The view stays
            // editable so the Use checkbox can be toggled.
            _gridObjectColumns.OptionsSelection.MultiSelect = false;
            _gridObjectColumns.OptionsSelection.EnableAppearanceFocusedCell = false;
            _gridObjectColumns.OptionsSelection.EnableAppearanceFocusedRow = true;
            _gridObjectColumns.OptionsBehavior.Editable = true;
            _gridObjectColumns.OptionsCustomization.AllowSort = true;          
        }

        /// <summary>
        /// Applies the shared column settings. Read-only and AllowEdit are always opposite. Sizing,
        /// grouping and merging are enabled, while filtering and sorting are disabled. Callers that
        /// need a fixed size set it after this call.
        /// </summary>
        private static void SetColumnOptions(GridColumn gc, bool readOnly)
        {
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DefaultBoolean.True;
            gc.OptionsColumn.AllowMerge = DefaultBoolean.True;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DefaultBoolean.False;
        }

        /// <summary>
        /// Ticks every object in the current list, then refreshes the grid because changing the
        /// items alone does not redraw it. Does nothing if no object type has been loaded yet,
        /// since ListObjects is then null.
        /// </summary>
        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            if (_securablesSelectObjectsProperties.ListObjects == null)
                return;
            foreach (SecurableObjectProperties item in _securablesSelectObjectsProperties.ListObjects)
            {
                item.Use = true;
            }

            grListObjects.RefreshDataSource();
        }

        /// <summary>
        /// Same as Select All but clears Use; it also does nothing without a loaded list.
        /// </summary>
        private void buttonDeselectAll_Click(object sender, EventArgs e)
        {
            if (_securablesSelectObjectsProperties.ListObjects == null)
                return;
            foreach (SecurableObjectProperties item in _securablesSelectObjectsProperties.ListObjects)
            {
                item.Use = false;
            }

            grListObjects.RefreshDataSource();
        }

        /// <summary>
        /// May be null. ActivationListObjectsGrid then shows the Schema column.
        /// </summary>
        private Toad.Trl.ITrl _trl;

        /// <summary>
        /// Created in the constructor. It holds the list shared by loading, grid binding, the
        /// select buttons and the result properties.
        /// </summary>
        private SecurablesSelectObjectsProperties _securablesSelectObjectsProperties;
    }
}
