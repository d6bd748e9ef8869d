/*
 * Shows a list of mapped credentials in an editable grid with three columns: a checkbox "Use"
 * column and read-only Credential and Provider columns. Initialization binds the list to the grid
 * first and then builds the columns. The columns are built on a separate template view and copied
 * into the grid's main view with SynchronizeData. The Credentials property stores a list on its
 * own and is not involved in that binding.
 */
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using Quest.Toad.SqlServer;
using Quest.Toad.Notification;
using Quest.Toad.Util;
using Quest.Toad.Grid;
using DevExpress.XtraEditors.Repository;

namespace Quest.Toad.SqlServer.Doe.Logins
{
    public partial class MappedCredentialsControl : Base.BaseControl
    {
        /// <summary>
        /// Holds whatever the Credentials property is given. Initialization binds its own argument
        /// and neither reads nor sets this field.
        /// </summary>
        private List<MappedCredentialsProperties> _listCredentials;
        /// <summary>
        /// The grid's main view, which is the one that displays rows and receives the template's
        /// columns.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView _gridCredentialsView;
        /// <summary>
        /// Template view holding the column definitions. It is disposed together with the control
        /// in Dispose.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView _origGridCredentialsView;

        public MappedCredentialsControl()
        {
            InitializeComponent();

            this.MyInit();
        }

        public void MyInit()
        {
            this.lblCredentials.Appearance.ImageList = Global.ImageList;
            this.lblCredentials.Appearance.ImageIndex = 441;
            this.lblCredentials.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            this.lblCredentials.Text = Global.GetString( typeof( MappedCredentialsControl ), "Mapped credentials:" );
        }

        public List<MappedCredentialsProperties> Credentials
        {
            get
            {
                return _listCredentials;
            }
            set
            {
                _listCredentials = value;
            }
        }

        /// <summary>
        /// Each call sets the grid editable, creates a fresh template with three columns and then
        /// synchronizes it into the main view. The grid settings that follow are applied to the
        /// main view after the copy.
        /// </summary>
        private void ActivationCredentialsGrid()
        {
            this.gridCredentials.Editable = true;
            this._gridCredentialsView = (DevExpress.XtraGrid.Views.Grid.GridView)this.gridCredentials.GridControl.MainView;
            //Create the grid columns
            this._origGridCredentialsView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this._origGridCredentialsView.Columns.AddRange( new DevExpress.XtraGrid.Columns.GridColumn[]
				{
					new DevExpress.XtraGrid.Columns.GridColumn(),
					new DevExpress.XtraGrid.Columns.GridColumn(),
					new DevExpress.XtraGrid.Columns.GridColumn()
				} );

            DevExpress.XtraGrid.Columns.GridColumn gc;
            // 
            // gridColumn1
            // 
            gc = this._origGridCredentialsView.Columns[0];
            // The only editable column, because SetColumnOptions gets false and therefore clears
            // ReadOnly and allows edit. It has a fixed width of 20 and no caption, so it shows
            // just the checkbox.
            gc.FieldName = "Use";
            
            RepositoryItemCheckEdit checkEditor = new RepositoryItemCheckEdit();
            gc.ColumnEdit = checkEditor;
            gc.VisibleIndex = 0;
            gc.OptionsColumn.ShowCaption = false;
            gc.Width = 20;
            gc.OptionsColumn.FixedWidth = true;            
            SetColumnOptions( gc, false );

            // 
            // gridColumn2
            // 
            gc = this._origGridCredentialsView.Columns[1];
            // Credential and Provider pass true to SetColumnOptions, so their values show but
            // cannot be edited.
            gc.FieldName = "Credential";
            gc.Caption = Global.GetString( typeof( MappedCredentialsControl ), "Credential" );
            gc.VisibleIndex = 1;
            SetColumnOptions( gc, true );
            // 
            // gridColumn3
            // 
            gc = this._origGridCredentialsView.Columns[2];
            gc.FieldName = "Provider";
            gc.Caption = Global.GetString( typeof( MappedCredentialsControl ), "Provider" );
            gc.VisibleIndex = 2;
            SetColumnOptions( gc, true );
            // Copy the entire view appearence and formatting from the control's view to others 
            this._gridCredentialsView.SynchronizeData( this._origGridCredentialsView );

            //Grid settings
            this._gridCredentialsView.OptionsSelection.MultiSelect = false;
            // The whole focused row is highlighted rather than the single cell, and only one row
            // can be selected.
            this._gridCredentialsView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this._gridCredentialsView.OptionsSelection.EnableAppearanceFocusedRow = true;
            this._gridCredentialsView.OptionsBehavior.Editable = true;
        }
     
        /// <summary> 
        /// Helper method to set a specific column options    
        /// </summary> 
        private void SetColumnOptions( DevExpress.XtraGrid.Columns.GridColumn gc, bool readOnly )
        {
            // ReadOnly and AllowEdit are always set as opposites. Sorting, grouping, merging and
            // filtering are switched off for every column this is called on.
            gc.OptionsColumn.ReadOnly = readOnly;
            gc.OptionsColumn.AllowEdit = !readOnly;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;

            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;
            gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
        }

        /// <summary>
        /// The list is bound before the columns are built. Their field names ("Use", "Credential",
        /// "Provider") are resolved against the items of this list.
        /// </summary>
        public void Initialization( List<MappedCredentialsProperties> listCredentials )
        {
            gridCredentials.DataSource = listCredentials;
            this.ActivationCredentialsGrid();
        }
    }
}
