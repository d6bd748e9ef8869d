using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Defaults
{
    /// <summary>
    /// Control that implements content of page
    /// "Bound UDTs" of tab "General" of dialog
    /// "Default Properties."
    /// </summary>
    public sealed class DefaultBoundUDTsControl : BaseControl
    {
        #region Constants (1) 

        private const string csFutureOnlyColumnName = "FutureOnly";

        #endregion Constants

        #region Fields (7) 

        private System.ComponentModel.IContainer components;

        private Quest.Toad.SqlServer.Doe.Base.BaseGridControl baseGridControl1;
        private DevExpress.XtraGrid.Columns.GridColumn _gcColumnTypeName;
        private DevExpress.XtraGrid.Columns.GridColumn _gcColumnTypeOwnerName;
        private DevExpress.XtraGrid.Columns.GridColumn _gcColumnTypeBaseTypeName;
        private DevExpress.XtraGrid.Columns.GridColumn _gcColumnIsBoundWith;
        private DevExpress.XtraGrid.Columns.GridColumn _gcColumnBindFutureOnly;

        private GridView _gridView;
        private int _nFutureOnlyColumnNumber = int.MinValue;

        #endregion Fields

        #region Delegates and Events (1) 

        // Events (1) 

        public System.Func<BoundUDTProperties, string, object, string> PropertyValidating;

        #endregion Delegates and Events

        #region Methods (11) 

        // Protected Methods (1) 

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
			}

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefaultBoundUDTsControl));
            this.baseGridControl1 = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.SuspendLayout();
            // 
            // baseGridControl1
            //
            this.baseGridControl1.AllowCardView = true;
            this.baseGridControl1.AllowDeleteRow = true;
            this.baseGridControl1.AllowFilter = Quest.Toad.Grid.SettingOverride.Yes;
            this.baseGridControl1.AllowFooter = Quest.Toad.Grid.SettingOverride.Yes;
            this.baseGridControl1.AllowGridView = true;
            this.baseGridControl1.AllowGroup = Quest.Toad.Grid.SettingOverride.No;
            this.baseGridControl1.AllowInsertRow = true;
            this.baseGridControl1.AllowOpenAsChart = false;
            this.baseGridControl1.AllowOpenInPivotGrid = false;
            this.baseGridControl1.AllowOpenInReportDesigner = false;
            this.baseGridControl1.AllowOpenInTableBrowser = false;
            this.baseGridControl1.AllowSaveToXSD = true;
            this.baseGridControl1.AllowSort = Quest.Toad.Grid.SettingOverride.Yes;
            resources.ApplyResources(this.baseGridControl1, "baseGridControl1");
            this.baseGridControl1.AutoBestFit = Quest.Toad.Grid.SettingOverride.Yes;
            this.baseGridControl1.AutoPopulateColumns = true;
            this.baseGridControl1.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.baseGridControl1.ColumnAutoWidth = true;
            this.baseGridControl1.Connection = null;
            this.baseGridControl1.DataSource = null;
            this.baseGridControl1.DefaultSchema = null;
            this.baseGridControl1.DisposeOldSource = false;
            this.baseGridControl1.Editable = false;
            this.baseGridControl1.ForceSingleClickEditing = false;
            this.helpTopicProvider.SetHelpFile(this.baseGridControl1, resources.GetString("baseGridControl1.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this.baseGridControl1, resources.GetString("baseGridControl1.HelpTopic"));
            this.baseGridControl1.Name = "baseGridControl1";
            this.baseGridControl1.ShowContextMenu = false;
            this.baseGridControl1.ShowNavigatorPanel = Quest.Toad.Grid.SettingOverride.No;
            this.baseGridControl1.ShowNavigatorPanelEditButtons = false;
            this.baseGridControl1.UseEmbeddedNavigator = false;
            // 
            // DefaultBoundUDTsControl
            // 
            this.Controls.Add(this.baseGridControl1);
            this.helpTopicProvider.SetHelpFile(this, resources.GetString("this.HelpFile"));
            this.helpTopicProvider.SetHelpTopic(this, resources.GetString("this.HelpTopic"));
            this.Name = "DefaultBoundUDTsControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }

        #endregion Windows Form Designer generated code

        // Public Methods (1) 

        /// <summary>
        /// Create constructor of DefaultBoundUDTsControl.
        /// </summary>
        /// <remarks>Use of the only one constructor allows to use
        /// control as part of visual container what is controlled
        /// by Tabs.</remarks> 
        public DefaultBoundUDTsControl()
        {
            InitializeComponent();
            InitializeComponentOwn();
        }

        private void InitializeComponentOwn()
        {
        }

        // Other Public Members (2) 

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<BoundUDTProperties> UDTProperties
        {
            get
            {
	            return (IList<BoundUDTProperties>)baseGridControl1.DataSource;
            }

	        set
            {
	            baseGridControl1.DataSource = value;
            }
        }

        #region Window controls Properties

        /// <summary>
        /// Special property used to give possibility to set name of column "FutureOnly".
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string FutureOnlyColumnName
        {
            get
            {
                string strFutureOnlyColumnName = string.Empty;
                if ((baseGridControl1 != null) && (_nFutureOnlyColumnNumber >= 0))
                {
                    GridView gridView = (GridView)baseGridControl1.CurrentView;
                    if (gridView != null)
                    {
                        strFutureOnlyColumnName = gridView.Columns[_nFutureOnlyColumnNumber].FieldName;
                    }
                }

                return strFutureOnlyColumnName;
            }
            private set
            { 
                if (baseGridControl1 != null)
                {
                    GridView gridView = (GridView)baseGridControl1.CurrentView;
                    if (gridView != null)
                    {
                        DevExpress.XtraGrid.Columns.GridColumn gridColumn = gridView.Columns.ColumnByFieldName(value);
                        if (gridColumn != null)
                        {
                            _nFutureOnlyColumnNumber = gridView.Columns.IndexOf(gridColumn);
                        }
                    }
                }
            }
        }

        #endregion Window controls Properties

        // Private Methods (7) 

        private static void initGridView(Quest.Toad.Grid.ToadGridControl toadGridControl)
        {
	        GridView gridView = (GridView)toadGridControl.GridControl.MainView;

			toadGridControl.AllowGroup			= Quest.Toad.Grid.SettingOverride.No;
			toadGridControl.AllowCardView		= false;
			toadGridControl.ShowNavigatorPanel	= Quest.Toad.Grid.SettingOverride.No; // Disabled because of GridView gets focus.
			toadGridControl.Editable			= true;

			gridView.OptionsMenu.EnableColumnMenu = false;
			gridView.OptionsMenu.EnableFooterMenu = false;
			gridView.OptionsMenu.EnableGroupPanelMenu = false;
			// Select text in the editor when clicking into edit column with mouse- default behavior allows the editing only at a bit later second click.
			gridView.OptionsBehavior.AutoSelectAllInEditor = true; 
			gridView.FocusRectStyle = DrawFocusRectStyle.None;
			gridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
			gridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.True;
			gridView.OptionsView.ShowFooter = false;
			gridView.OptionsCustomization.AllowFilter = false;
			gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			gridView.OptionsSelection.MultiSelect = false;
			gridView.OptionsNavigation.UseTabKey = true;
			gridView.OptionsCustomization.AllowColumnMoving = false;
			gridView.OptionsCustomization.AllowColumnResizing = true;
			gridView.OptionsBehavior.Editable = true;
        } // initGridView

        private static void setColumnOptions(DevExpress.XtraGrid.Columns.GridColumn gc)
        {
	        gc.OptionsColumn.AllowSize = true;
			gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
			gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
			gc.OptionsFilter.AllowAutoFilter = false;
			gc.OptionsFilter.AllowFilter = false;
			gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
        } // setColumnOptions

        private void SubscribeEventHandlers()
        {
            GridView gridView = (GridView)baseGridControl1.CurrentView;
            gridView.ValidatingEditor += OnColumn_ValidatingEditor;
        }

        public void ActivateControl(EnumActionType enumActionType, IList<BoundUDTProperties> ilstboundUDTProperties)
        {
            SubscribeEventHandlers();
            _gridView = (GridView)baseGridControl1.GridControl.MainView;

            using (GridView gridView = new GridView())
            {
                this._gcColumnTypeName = new DevExpress.XtraGrid.Columns.GridColumn();
                this._gcColumnTypeName.FieldName = "TypeName";
                this._gcColumnTypeName.Caption = Global.GetString(typeof(DefaultBoundUDTsControl), "Name");
                setColumnOptions(this._gcColumnTypeName);
                this._gcColumnTypeName.VisibleIndex = 0;
                this._gcColumnTypeName.OptionsColumn.ReadOnly = true;

                this._gcColumnTypeOwnerName = new DevExpress.XtraGrid.Columns.GridColumn();
                this._gcColumnTypeOwnerName.FieldName = "OwnerName";
                this._gcColumnTypeOwnerName.Caption = Global.GetString(typeof(DefaultBoundUDTsControl), "Owner");
                setColumnOptions(this._gcColumnTypeOwnerName);
                this._gcColumnTypeOwnerName.VisibleIndex = 1;
                this._gcColumnTypeOwnerName.OptionsColumn.ReadOnly = true;

                this._gcColumnTypeBaseTypeName = new DevExpress.XtraGrid.Columns.GridColumn();
                this._gcColumnTypeBaseTypeName.FieldName = "BaseTypeName";
                this._gcColumnTypeBaseTypeName.Caption = Global.GetString(typeof(DefaultBoundUDTsControl), "Data Type");
                setColumnOptions(this._gcColumnTypeBaseTypeName);
                this._gcColumnTypeBaseTypeName.VisibleIndex = 2;
                this._gcColumnTypeBaseTypeName.OptionsColumn.ReadOnly = true;

                this._gcColumnIsBoundWith = new DevExpress.XtraGrid.Columns.GridColumn();
                this._gcColumnIsBoundWith.FieldName = "IsBoundWith";
                this._gcColumnIsBoundWith.Caption = Global.GetString(typeof(DefaultBoundUDTsControl), "Bind");
                setColumnOptions(this._gcColumnIsBoundWith);
                this._gcColumnIsBoundWith.VisibleIndex = 3;
                this._gcColumnIsBoundWith.OptionsColumn.ReadOnly = false;
                this._gcColumnIsBoundWith.OptionsColumn.AllowEdit = true;

				this._gcColumnBindFutureOnly = new DevExpress.XtraGrid.Columns.GridColumn();
				this._gcColumnBindFutureOnly.FieldName = csFutureOnlyColumnName;
				this._gcColumnBindFutureOnly.Name = csFutureOnlyColumnName;
				this._gcColumnBindFutureOnly.Caption = Global.GetString(typeof(DefaultBoundUDTsControl), "Future Only");
				setColumnOptions(this._gcColumnBindFutureOnly);
				this._gcColumnBindFutureOnly.VisibleIndex = 4;
				this._gcColumnBindFutureOnly.OptionsColumn.ReadOnly = false;
				this._gcColumnBindFutureOnly.OptionsColumn.AllowEdit = true;

                gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                        this._gcColumnTypeName,
                        this._gcColumnTypeOwnerName,
                        this._gcColumnTypeBaseTypeName, 
                        this._gcColumnIsBoundWith,
						this._gcColumnBindFutureOnly});

                UDTProperties = ilstboundUDTProperties;
                initGridView(baseGridControl1);
                _gridView.SynchronizeData(gridView);
            }

            RefreshControl();
        }

        public void RefreshControl()
        {
			if (_nFutureOnlyColumnNumber < 0)
			{
				FutureOnlyColumnName = csFutureOnlyColumnName;
			}
            baseGridControl1.GridControl.RefreshDataSource();
        }

		#region Validation events

		private void OnColumn_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e)
		{
			GridView gridView = (GridView)sender;
			string strError = this.ValidateCell(gridView, gridView.FocusedColumn.AbsoluteIndex, gridView.FocusedRowHandle, e.Value);
			if (strError != null)
			{
				e.Valid = false;
				e.ErrorText = strError;
			}
		} // OnColumn_ValidatingEditor

		#endregion Validation events

	    /// <summary>
        /// Validate the contents of a cell.
        /// </summary>
        /// <param name="gridView"></param>
		private string ValidateCell(GridView gridView, int nColumnNumber, int nRowNumber, object oValue)
		{
        	string strError = null;

			if (nColumnNumber != _nFutureOnlyColumnNumber)
			{
				nColumnNumber = int.MinValue;
			}
	        if (nColumnNumber >= 0 && nColumnNumber == _nFutureOnlyColumnNumber && PropertyValidating != null)
	        {
		        strError = PropertyValidating((BoundUDTProperties)gridView.GetRow(nRowNumber), gridView.Columns[nColumnNumber].FieldName, oValue);
	        } // if

			return strError;
		} // ValidateCell

        #endregion Methods
    } // class DefaultBoundUDTsControl
} // namespace Quest.Toad.SqlServer.Doe.Defaults
