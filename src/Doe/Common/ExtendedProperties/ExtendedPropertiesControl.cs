/*
 * Hosts an editable Name/Value grid of extended properties bound to an ExtendedPropertiesPL, which
 * holds the list and does validation and script generation. Each constructor runs
 * InitializeComponent, then initGrid to build columns and editors, then SetExtendedPropertiesPL to
 * bind data; Initialize later fills the list for one object and refreshes the grid. Focus changes
 * decide which buttons are enabled and whether the Value cell may be edited, and the Up, Down and
 * Delete buttons move focus or remove rows. The Closing flag is set by OnFormClosingBefore or by
 * handle destruction and stops name validation during teardown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Common.ExtendedProperties {
    internal sealed partial class ExtendedPropertiesControl : Quest.Toad.SqlServer.Doe.Base.BaseControl {
        /// <summary>
        /// Logic layer behind the grid; almost every member reads it, and SetExtendedPropertiesPL
        /// replaces it.
        /// </summary>
        private ExtendedPropertiesPL pl;
        /// <summary>
        /// Only takes effect if it is set before Initialize, which passes it to the PL.
        /// </summary>
        private bool _bDoesExcludeMSDescriptonProperty;
        private bool _bClosing;
        /// <summary>
        /// Template view holding the column definitions that SynchronizeData copies into the live
        /// view; Dispose releases it.
        /// </summary>
        private GridView pattern;

        /// <summary>
        /// Binds an empty ExtendedPropertiesPL so the grid has a list before Initialize is called.
        /// </summary>
        public ExtendedPropertiesControl() {
            InitializeComponent();
            initGrid();
            // initGrid must come first because SetExtendedPropertiesPL uses gridExtendedView and
            // pattern.
            SetExtendedPropertiesPL( new ExtendedPropertiesPL() );
        }

        public ExtendedPropertiesControl( ExtendedPropertiesPL extProperties ) {
            InitializeComponent();
            initGrid();
            SetExtendedPropertiesPL( extProperties );
        }

        private void initGrid() {
            // The main view is cast with as, so a view of another type leaves gridExtendedView
            // null and the lines below throw.
            gridExtendedView = gridExtended.GridControl.MainView as GridView;
            GridColumn colName = new GridColumn();
            GridColumn colValue = new GridColumn();
            RepositoryItemButtonEdit repButtonEdit = new RepositoryItemButtonEdit();
            RepositoryItemTextEdit repTextEdit = new RepositoryItemTextEdit();

            gridExtendedView.OptionsSelection.MultiSelect = false;
            // Puts the new-item row below the data rows; btnUp and btnDown treat it as the slot
            // after the last property.
            gridExtendedView.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
            // Registering the editors in RepositoryItems also lets Dispose find and dispose them.
            gridExtended.GridControl.RepositoryItems.AddRange( new RepositoryItem[] { repTextEdit, repButtonEdit } );

            // Null on the constructors' call; the check only matters if initGrid runs again.
            if ( pattern != null )
                pattern.Dispose();
            pattern = new GridView();
            // Columns go into the template view, not the live view; SetExtendedPropertiesPL copies
            // them over.
            pattern.Columns.AddRange( new GridColumn[] { colName, colValue } );

            gridExtendedView.FocusedRowChanged += new FocusedRowChangedEventHandler( gridExtendedView_FocusedRowChanged );
            gridExtendedView.FocusedColumnChanged += new FocusedColumnChangedEventHandler( gridExtendedView_FocusedColumnChanged );

            colName.FieldName = "Name";
            colName.Name = "colName";
            colName.VisibleIndex = 0;
            colName.ColumnEdit = repTextEdit;
            colName.Caption = Global.GetString( typeof( ExtendedPropertiesControl ), "Name" );
            // Both columns start editable; UpdateValueColumn later locks Value for each focused
            // row.
            SetColumnOptions( colName, false );

            // The button editor's button opens ExtendedPropertyEditForm for the focused property.
            colValue.ColumnEdit = repButtonEdit;
            colValue.FieldName = "Value";
            colValue.Name = "colValue";
            colValue.VisibleIndex = 1;
            colValue.Caption = Global.GetString( typeof( ExtendedPropertiesControl ), "Value" );
            SetColumnOptions( colValue, false );

            repButtonEdit.Name = "repButtonEdit";
            repButtonEdit.ButtonClick += new ButtonPressedEventHandler( repButtonEdit_ButtonClick );
            repButtonEdit.EditValueChanged += new EventHandler( repButtonEdit_EditValueChanged );

            // Any key pressed over the grid makes it editable.
            gridExtended.GridControl.PreviewKeyDown += new PreviewKeyDownEventHandler( GridControl_PreviewKeyDown );
        }

        private void GridControl_PreviewKeyDown( object sender, PreviewKeyDownEventArgs e ) {
            gridExtended.Editable = true;
        }

        /// <summary>
        /// Only edits in the Name column are checked. The PL tests the typed name against the
        /// focused property, and any errors reject the edit with all descriptions joined one per
        /// line. The check is skipped while Closing, so teardown raises no validation errors.
        /// </summary>
        private void gridExtendedView_ValidatingEditor( object sender, BaseContainerValidateEditorEventArgs e ) {
            if ( Closing )
                return;

            if ( gridExtendedView.FocusedColumn.Name != "colName" )
                return;

            // The cast throws if the focused row holds anything other than an ExtendedProperty.
            ExtendedProperty property = (ExtendedProperty)gridExtendedView.GetRow( gridExtendedView.FocusedRowHandle );
            IList<ErrorDescription> errors = pl.CheckForErrors( (string)e.Value, property );
            if ( errors.Count > 0 ) {
                e.Valid = false;
                StringBuilder text = new StringBuilder( 256 );
                foreach ( ErrorDescription error in errors ) {
                    text.AppendLine( error.Description );
                }
                e.ErrorText = text.ToString();
            }
        }

        private void gridExtendedView_FocusedColumnChanged( object sender, FocusedColumnChangedEventArgs e ) {
            UpdateValueColumn( gridExtendedView.FocusedRowHandle, e.FocusedColumn );
        }

        /// <summary>
        /// Shared column setup that keeps ReadOnly and AllowEdit opposite to each other.
        /// </summary>
        private static void SetColumnOptions( GridColumn gc, bool readOnly ) {
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowGroup = DefaultBoolean.False;
            gc.OptionsColumn.AllowMove = false;
            gc.OptionsColumn.AllowMerge = DefaultBoolean.False;
        }

        /// <summary>
        /// Rebinds the grid to the new PL's Properties list, copies the column layout from pattern,
        /// and recomputes the buttons for the current focus.
        /// </summary>
        public void SetExtendedPropertiesPL( ExtendedPropertiesPL extProperties ) {
            gridExtendedView.ValidatingEditor += new BaseContainerValidateEditorEventHandler( gridExtendedView_ValidatingEditor );
            pl = extProperties;
            gridExtended.DataSource = pl.Properties;
            gridExtendedView.SynchronizeData( pattern );
            UpdateButtonsState();
        }

        /// <summary>
        /// The live list that the grid edits; the next property exposes the PL's PropertiesInitial
        /// list.
        /// </summary>
        public IList ExtendedPropertiesCollection {
            get { return pl.Properties; }
        }

        public IList ExtendedPropertiesInitialCollection {
            get { return pl.PropertiesInitial; }
        }

        public bool DoesExcludeMSDescriptonProperty {
            get { return _bDoesExcludeMSDescriptonProperty; }
            set { _bDoesExcludeMSDescriptonProperty = value; }
        }

        internal EnumCollationComparisonStyle ComparisonStyle {
            get { return pl.ComparisonStyle; }
            set { pl.ComparisonStyle = value; }
        }

        public bool Closing {
            get { return _bClosing; }
            private set { _bClosing = value; }
        }

        /// <summary>
        /// Returns a new delegate on each call, but delegates to the same method and instance
        /// compare equal, so unsubscribing with another copy still detaches.
        /// </summary>
        public EventHandler OnFormClosingBeforeHandler {
            get { return new EventHandler( OnFormClosingBefore ); }
        }

        public void Initialize( string objectTrl, EnumActionType actionType, ExtendedPropsObjectInfo objectInfo, Quest.Toad.Db.IConnection connection ) {
            pl.Initialize( actionType, objectInfo, connection, DoesExcludeMSDescriptonProperty );
            gridExtended.GridControl.RefreshDataSource();
        }

        public void Initialize( EnumActionType actionType, ExtendedPropsObjectInfo objectInfo, Quest.Toad.Trl.ITrl trlExtendedProperties ) {
            // Sends true or null, never false. With exclusion off, the PL receives null rather
            // than false.
            bool? excludeDescription = DoesExcludeMSDescriptonProperty ? true : (bool?)null;
            pl.Initialize( actionType, objectInfo, trlExtendedProperties, excludeDescription );
            gridExtended.GridControl.RefreshDataSource();
        }

        public void OnFormClosingBefore( object oSender, EventArgs eventArgs ) {
            Closing = true;
        }

        public void SetObjectInfo( ExtendedPropsObjectInfo objectInfo ) {
            if ( pl != null )
                pl.ObjInfo = objectInfo;
        }

        /// <summary>
        /// CloseEditor first posts any cell edit in progress so the script includes it. A non-empty
        /// script gets a trailing newline; otherwise an empty string is returned.
        /// </summary>
        public string GenerateScript( bool recreate ) {
            gridExtendedView.CloseEditor();
            if ( pl != null ) {
                string script = pl.GenerateScript( recreate );
                if ( !string.IsNullOrEmpty( script ) )
                    return script + Environment.NewLine;
            }
            return string.Empty;
        }

        public bool CheckForErrors( Quest.Toad.Doe.ScriptInfo script, Quest.Toad.Doe.Base.DoePageControl page ) {
            return CheckForErrors( script, page, gridExtended );
        }

        /// <summary>
        /// Turns each PL error into a ScriptError that points at page and control, adds it to
        /// script.Errors, and returns true when at least one error exists.
        /// </summary>
        public bool CheckForErrors( Quest.Toad.Doe.ScriptInfo script, Quest.Toad.Doe.Base.DoePageControl page, Control control ) {
            List<ErrorDescription> errors = pl.CheckForErrors();
            foreach ( ErrorDescription error in errors ) {
                Quest.Toad.Doe.ScriptError scriptError = new Quest.Toad.Doe.ScriptError( error.Error, error.Description, page, control, null );
                script.Errors.Add( scriptError );
            }
            return errors.Count > 0;
        }

        /// <summary>
        /// Marks Closing so validation fired while the handle is torn down is ignored.
        /// </summary>
        protected override void OnHandleDestroyed( EventArgs e ) {
            Closing = true;
            base.OnHandleDestroyed( e );
        }

        /// <summary>
        /// Opens the edit dialog on the focused property; on OK the current row is updated in the
        /// grid.
        /// </summary>
        private void repButtonEdit_ButtonClick( object sender, ButtonPressedEventArgs e ) {
            ExtendedProperty property = GetSelectedItem();
            if ( property == null )
                return;

            using ( ExtendedPropertyEditForm form = new ExtendedPropertyEditForm( property ) ) {
                if ( form.ShowDialog() == DialogResult.OK )
                    gridExtendedView.UpdateCurrentRow();
            }
        }

        private void gridExtendedView_FocusedRowChanged( object sender, FocusedRowChangedEventArgs e ) {
            if ( gridExtendedView != null ) {
                UpdateButtonsState();
                UpdateValueColumn( e.FocusedRowHandle, gridExtendedView.FocusedColumn );
            }
        }

        /// <summary>
        /// Acts only when the Value column is focused. The column becomes read-only when no valid
        /// row is focused or the row's Name is empty, so a value cannot be typed before a name.
        /// Example: focusing Value on a row with a blank name makes Value read-only.
        /// </summary>
        private void UpdateValueColumn( int nFocusedRowHandle, GridColumn gridColumnFocused ) {
            if ( gridColumnFocused == null || gridColumnFocused.FieldName != "Value" )
                return;

            ExtendedProperty property = null;
            if ( nFocusedRowHandle != GridControl.InvalidRowHandle )
                property = (ExtendedProperty)gridExtendedView.GetRow( nFocusedRowHandle );

            // This sets the whole column, not one cell, and is recomputed on every row or column
            // focus change.
            gridColumnFocused.OptionsColumn.ReadOnly = property == null || string.IsNullOrEmpty( property.Name );
            gridColumnFocused.OptionsColumn.AllowEdit = !gridColumnFocused.OptionsColumn.ReadOnly;
        }

        private void btnDelete_Click( object sender, EventArgs e ) {
            ExtendedProperty property = GetSelectedItem();
            if ( property != null ) {
                // The data source is refreshed and the buttons recomputed because the focused
                // handle may now point at a different row.
                pl.DeleteProperty( property );
                gridExtended.GridControl.RefreshDataSource();
                UpdateButtonsState();
            }
        }

        private ExtendedProperty GetSelectedItem() {
            return gridExtendedView.GetRow( gridExtendedView.FocusedRowHandle ) as ExtendedProperty;
        }

        /// <summary>
        /// Copies the editor text into the focused property on each change, without waiting for the
        /// edit to be posted.
        /// </summary>
        private void repButtonEdit_EditValueChanged( object sender, EventArgs e ) {
            ExtendedProperty property = GetSelectedItem();
            if ( property != null )
                property.Value = ( sender as ButtonEdit ).Text;
        }

        /// <summary>
        /// Handles 0 to Count-1 are data rows, and the new-item row has a negative handle. With 3
        /// properties: handle 0 enables Delete and Down but not Up; handle 2 enables Delete, Up and
        /// Down (2 &lt; 3); the new-item row enables only Up.
        /// </summary>
        private void UpdateButtonsState() {
            btnDelete.Enabled = gridExtendedView.FocusedRowHandle >= 0;
            btnUp.Enabled = gridExtendedView.FocusedRowHandle > 0 || Quest.Toad.SqlServer.Doe.Base.BaseGridControl.IsNewItemRowFocused( gridExtendedView );
            btnDown.Enabled = gridExtendedView.FocusedRowHandle >= 0 && gridExtendedView.FocusedRowHandle < pl.Properties.Count;
        }

        /// <summary>
        /// From a data row this moves up one row. From the new-item row it jumps to the last
        /// property, Count-1, which is -1 for an empty list.
        /// </summary>
        private void btnUp_Click( object sender, EventArgs e ) {
            if ( gridExtendedView.FocusedRowHandle > 0 ) {
                gridExtendedView.FocusedRowHandle = gridExtendedView.FocusedRowHandle - 1;
                return;
            }
            if ( Quest.Toad.SqlServer.Doe.Base.BaseGridControl.IsNewItemRowFocused( gridExtendedView ) )
                gridExtendedView.FocusedRowHandle = pl.Properties.Count - 1;
        }

        /// <summary>
        /// Moves down one row; from the last row (Count-1) it moves to the new-item row. Any
        /// exception thrown while setting focus is swallowed.
        /// </summary>
        private void btnDown_Click( object sender, EventArgs e ) {
            try {
                if ( gridExtendedView.FocusedRowHandle < pl.Properties.Count - 1 )
                    gridExtendedView.FocusedRowHandle = gridExtendedView.FocusedRowHandle + 1;
                else if ( gridExtendedView.FocusedRowHandle == pl.Properties.Count - 1 )
                    gridExtendedView.FocusedRowHandle = GridControl.NewItemRowHandle;
            } catch {
            }
        }
    }
}
