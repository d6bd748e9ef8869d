/*
 * Shows a storage property grid above a compression grid for a SQL Server object; the compression
 * grid is built only when the server's major version is 10 or higher, and is hidden otherwise.
 * InitControl must run first: it stores the StorageProperties and ITrl, builds six columns into a
 * template GridView, binds the grid to either the per-partition list or the single compression
 * list, and copies the template's column layout onto the grid's live view with SynchronizeData.
 * Partitioning and filegroup change events from StorageProperties rebind or redraw the grid, and
 * RefreshData rebinds and then notifies the property object. Two buttons either copy one
 * compression choice to every row or open an estimation window.
 */
#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Grid;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;

#endregion Using directives

namespace Quest.Toad.SqlServer.Doe.Storage
{
    public class ObjectStorageControl : BaseControl
    {
        private IContainer components;
        private BasePropertyGrid lpgStorage;
        private Panel panel1;
        private Panel panel2;
        private BaseSplitterControl splitter;
        private BaseGridControl grid;
        private SimpleButton buttonEstimate;
        private LabelControl labelControl1;
        private SimpleButton buttonApplySameCompression;
        private LabelControl labelSameCompression;
        private ComboBoxEdit comboBoxEditComprType;
        private Panel panelSameCompression;
        private Panel panel4;
        private Panel panel3;

        /// <summary>
        /// _baseView is created in InitControl and is not placed in components, so it has to be
        /// released here separately.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (_baseView != null)
                {
                    _baseView.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: panel1 holds the property grid, and panel2 holds panel3 (the grid and
        /// its label) and panel4 (the same-compression panel and the estimate button), with the
        /// splitter between panel1 and panel2; only the two button Click handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectStorageControl));
            this.lpgStorage = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.grid = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panelSameCompression = new System.Windows.Forms.Panel();
            this.labelSameCompression = new DevExpress.XtraEditors.LabelControl();
            this.comboBoxEditComprType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.buttonApplySameCompression = new DevExpress.XtraEditors.SimpleButton();
            this.buttonEstimate = new DevExpress.XtraEditors.SimpleButton();
            this.splitter = new Quest.Toad.SqlServer.Doe.Base.BaseSplitterControl();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.panel4.SuspendLayout();
            this.panelSameCompression.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEditComprType.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lpgStorage
            // 
            this.lpgStorage.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lpgStorage, "lpgStorage");
            this.helpTopicProvider.SetHelpFile(this.lpgStorage, "");
            this.helpTopicProvider.SetHelpTopic(this.lpgStorage, "");
            this.lpgStorage.Name = "lpgStorage";
            this.lpgStorage.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.lpgStorage.ToolbarVisible = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.lpgStorage);
            resources.ApplyResources(this.panel1, "panel1");
            this.helpTopicProvider.SetHelpFile(this.panel1, "");
            this.helpTopicProvider.SetHelpTopic(this.panel1, "");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Transparent;
            this.panel2.Controls.Add(this.panel3);
            this.panel2.Controls.Add(this.panel4);
            resources.ApplyResources(this.panel2, "panel2");
            this.helpTopicProvider.SetHelpFile(this.panel2, "");
            this.helpTopicProvider.SetHelpTopic(this.panel2, "");
            this.panel2.Name = "panel2";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Transparent;
            this.panel3.Controls.Add(this.grid);
            this.panel3.Controls.Add(this.labelControl1);
            resources.ApplyResources(this.panel3, "panel3");
            this.helpTopicProvider.SetHelpFile(this.panel3, "");
            this.helpTopicProvider.SetHelpTopic(this.panel3, "");
            this.panel3.Name = "panel3";
            // 
            // grid
            // 
            resources.ApplyResources(this.grid, "grid");
            this.grid.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.grid.Appearance.Options.UseBackColor = true;
            this.grid.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.grid.ConfirmationRowDeletion = false;
            this.grid.Connection = null;
            this.helpTopicProvider.SetHelpFile(this.grid, "");
            this.helpTopicProvider.SetHelpTopic(this.grid, "");
            this.grid.Name = "grid";
            this.grid.ShowContextMenu = false;
            this.grid.ShowNavigatorPanelEditButtons = true;
            this.grid.UseEmbeddedNavigator = true;
            // 
            // labelControl1
            // 
            this.helpTopicProvider.SetHelpFile(this.labelControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.labelControl1, "");
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.Transparent;
            this.panel4.Controls.Add(this.panelSameCompression);
            this.panel4.Controls.Add(this.buttonEstimate);
            resources.ApplyResources(this.panel4, "panel4");
            this.helpTopicProvider.SetHelpFile(this.panel4, "");
            this.helpTopicProvider.SetHelpTopic(this.panel4, "");
            this.panel4.Name = "panel4";
            // 
            // panelSameCompression
            // 
            resources.ApplyResources(this.panelSameCompression, "panelSameCompression");
            this.panelSameCompression.Controls.Add(this.labelSameCompression);
            this.panelSameCompression.Controls.Add(this.comboBoxEditComprType);
            this.panelSameCompression.Controls.Add(this.buttonApplySameCompression);
            this.helpTopicProvider.SetHelpFile(this.panelSameCompression, "");
            this.helpTopicProvider.SetHelpTopic(this.panelSameCompression, "");
            this.panelSameCompression.Name = "panelSameCompression";
            // 
            // labelSameCompression
            // 
            this.helpTopicProvider.SetHelpFile(this.labelSameCompression, "");
            this.helpTopicProvider.SetHelpTopic(this.labelSameCompression, "");
            resources.ApplyResources(this.labelSameCompression, "labelSameCompression");
            this.labelSameCompression.Name = "labelSameCompression";
            // 
            // comboBoxEditComprType
            // 
            this.helpTopicProvider.SetHelpFile(this.comboBoxEditComprType, "");
            this.helpTopicProvider.SetHelpTopic(this.comboBoxEditComprType, "");
            resources.ApplyResources(this.comboBoxEditComprType, "comboBoxEditComprType");
            this.comboBoxEditComprType.Name = "comboBoxEditComprType";
            this.comboBoxEditComprType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxEditComprType.Properties.Buttons"))))});
            // 
            // buttonApplySameCompression
            // 
            this.helpTopicProvider.SetHelpFile(this.buttonApplySameCompression, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonApplySameCompression, "");
            resources.ApplyResources(this.buttonApplySameCompression, "buttonApplySameCompression");
            this.buttonApplySameCompression.Name = "buttonApplySameCompression";
            this.buttonApplySameCompression.Click += new System.EventHandler(this.buttonApplySameCompression_Click);
            // 
            // buttonEstimate
            // 
            resources.ApplyResources(this.buttonEstimate, "buttonEstimate");
            this.helpTopicProvider.SetHelpFile(this.buttonEstimate, "");
            this.helpTopicProvider.SetHelpTopic(this.buttonEstimate, "");
            this.buttonEstimate.Name = "buttonEstimate";
            this.buttonEstimate.Click += new System.EventHandler(this.buttonEstimate_Click);
            // 
            // splitter
            // 
            this.splitter.AnimationDelay = 20;
            this.splitter.AnimationStep = 20;
            this.splitter.BackColor = System.Drawing.SystemColors.Control;
            this.splitter.BorderStyle3D = System.Windows.Forms.Border3DStyle.RaisedOuter;
            this.splitter.CollapseEnabled = true;
            this.splitter.Control1 = null;
            this.splitter.Control2 = null;
            this.splitter.ControlHost = null;
            this.splitter.ControlToHide = null;
            resources.ApplyResources(this.splitter, "splitter");
            this.splitter.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.splitter, "");
            this.helpTopicProvider.SetHelpTopic(this.splitter, "");
            this.splitter.HotColor = System.Drawing.Color.Lavender;
            this.splitter.Name = "baseSplitterControl1";
            this.splitter.TabStop = false;
            this.splitter.UseAnimations = false;
            this.splitter.VisualStyle = NJFLib.Controls.VisualStyles.Mozilla;
            // 
            // ObjectStorageControl
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.panel1);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "ObjectStorageControl";
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panelSameCompression.ResumeLayout(false);
            this.panelSameCompression.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEditComprType.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #region Data members

        /// <summary>
        /// Assigned by InitControl; most members dereference it without a null check, so they must
        /// not run before InitControl.
        /// </summary>
        private StorageProperties _storageProperties;
        /// <summary>
        /// Template view that holds the column definitions; it is never shown itself, its layout is
        /// copied into the grid's MainView by SynchronizeData.
        /// </summary>
        private GridView _baseView;
        private GridColumn _gcPartitionNumber;
        private GridColumn _gcCompressionType;
        private GridColumn _gcFilegroup;
        private GridColumn _gcFilegroupFilestream;
        private GridColumn _gcRightBoundary;
        /// <summary>
        /// Holds the globalized name of each EnumCompression value, the same list that fills
        /// comboBoxEditComprType.
        /// </summary>
        private RepositoryItemComboBox _compressTypeDropdownEditor;
        /// <summary>
        /// The last estimation window opened; it is reused while its IsActive is true.
        /// </summary>
        private EstimationForm _estimationForm;
        private GridColumn _gcRows;
        private Quest.Toad.Trl.ITrl _trl;
        /// <summary>
        /// True only for version 10 or higher with a SqlServerConnection whose EngineEdition is
        /// Enterprise; it stays false otherwise and gates compression editing and enabling the
        /// estimate button.
        /// </summary>
        private bool _isEnterpise2008;

        #endregion Data members

        #region Constructor

        public ObjectStorageControl()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        /// Binds the control to a storage object; it can run more than once, because handlers are
        /// re-subscribed without doubling and the combo items are cleared before being refilled.
        /// </summary>
        public void InitControl(Quest.Toad.Trl.ITrl trl, StorageProperties storageProperties)
        {
            _storageProperties = storageProperties;
            _trl = trl;
            // Below major version 10 none of the grid setup happens, and only the property grid at
            // the end is bound.
            if (_storageProperties.IObjectGeneral.Connection.Version.Major >= 10) //Only in SQL Server 2008 features are supported
            {
                SqlServerConnection con = _trl.Connection as SqlServerConnection;
                _isEnterpise2008 = (con != null && con.EngineEdition == Quest.Toad.SqlServer.Trl.EnumEngineEdition.Enterprise);

                // Removing each handler before adding it keeps repeated InitControl calls from
                // subscribing twice, which would refresh the grid twice per event.
                _storageProperties.PartitionedChanged  -= _storageProperties_PartitionedChanged;
                _storageProperties.PartitionedChanged  += _storageProperties_PartitionedChanged;
                _storageProperties.FilegroupChanged -= _storageProperties_FilegroupChanged ;
                _storageProperties.FilegroupChanged += _storageProperties_FilegroupChanged ;

                _gcPartitionNumber = new GridColumn();
                _gcCompressionType = new GridColumn();
                _gcFilegroup = new GridColumn();
                _gcFilegroupFilestream = new GridColumn();
                _gcRightBoundary = new GridColumn();
                _gcRows = new GridColumn();
                _compressTypeDropdownEditor = new RepositoryItemComboBox();
                string item = string.Empty;
                comboBoxEditComprType.Properties.Items.Clear();
                // Both lists are filled in enum declaration order, so the dropdown editor and the
                // combo box show the same items in the same order.
                foreach (EnumCompression compr in Enum.GetValues(typeof(EnumCompression)))
                {
                    item = DoeUtils.GetGlobalizedName(compr);
                    _compressTypeDropdownEditor.Items.Add(item);
                    comboBoxEditComprType.Properties.Items.Add(item);
                }
                #region GridColumn options

                GridColumn gc = _gcPartitionNumber;
                // SetColumnOptions resets a column to read-only, so anything a column needs beyond
                // the defaults (alignment, editability) has to be set after this call.
                SetColumnOptions(gc);
                gc.FieldName = "PartitionNumberBrowsable";
                gc.Caption = Global.GetString(typeof(ObjectStorageControl), "Partition Number");
                gc.VisibleIndex = 0;
                gc.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
                gc.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;

                gc = _gcCompressionType;
                SetColumnOptions(gc);
                gc.FieldName = "CompressionTypeBrowsable";
                gc.Caption = Global.GetString(typeof(ObjectStorageControl), "Compression");
                gc.VisibleIndex = 1;
                // Compression is editable only for a non-sparse table on Enterprise; for example,
                // a sparse table on Enterprise still gets a read-only column.
                gc.OptionsColumn.ReadOnly = (_storageProperties.IObjectGeneral.IsSparseTable || !_isEnterpise2008);
                gc.OptionsColumn.AllowEdit = !gc.OptionsColumn.ReadOnly;
                gc.ColumnEdit = _compressTypeDropdownEditor;

                gc = _gcFilegroup;
                SetColumnOptions(gc);
                gc.FieldName = "Filegroup";
                gc.Caption = Global.GetString(typeof(ObjectStorageControl), "Filegroup");
                gc.VisibleIndex = 2;

                gc = _gcFilegroupFilestream;
                SetColumnOptions(gc);
                gc.FieldName = "FilegroupFilestream";
                gc.Caption = Global.GetString(typeof(ObjectStorageControl), "Filestream filegroup");
                gc.VisibleIndex = 3;

                gc = _gcRightBoundary;
                SetColumnOptions(gc);
                gc.FieldName = "BoundaryBrowsable";
                gc.Caption = Global.GetString(typeof(ObjectStorageControl), "Range");
                gc.VisibleIndex = 4;
                gc.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
                gc.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;

                gc = _gcRows;
                SetColumnOptions(gc);
                gc.FieldName = "RowsBrowsable";
                gc.Caption = Global.GetString(typeof(ObjectStorageControl), "Rows");
                gc.VisibleIndex = 5;
                gc.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Far;
                gc.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Far;
                #endregion GridColumn options

                _baseView = new GridView();
                _baseView.Columns.Add(_gcPartitionNumber);
                _baseView.Columns.Add(_gcCompressionType);
                _baseView.Columns.Add(_gcFilegroup);
                _baseView.Columns.Add(_gcFilegroupFilestream);
                _baseView.Columns.Add(_gcRightBoundary);
                _baseView.Columns.Add(_gcRows);


                // A partitioned object shows one row per partition with the Range column;
                // otherwise the grid shows the single Compression list with Range hidden.
                if (_storageProperties.IsPartitioned)
                {
                    grid.DataSource = _storageProperties.CompressionByPartitions;
                    _gcRightBoundary.VisibleIndex = 4;
                    // When the partition list is empty the combo text falls back to
                    // Compression[0], so that list must hold at least one record here, as it must
                    // in the non-partitioned branch too.
                    if (_storageProperties.CompressionByPartitions.Count > 0)
                        this.comboBoxEditComprType.Text = _storageProperties.CompressionByPartitions[0].CompressionTypeBrowsable;
                    else
                        this.comboBoxEditComprType.Text = _storageProperties.Compression[0].CompressionTypeBrowsable;
                }
                else
                {
                    grid.DataSource = _storageProperties.Compression;
                    // A VisibleIndex of -1 removes the Range column from the visible set without
                    // deleting it from the view.
                    _gcRightBoundary.VisibleIndex = -1;
                    this.comboBoxEditComprType.Text = _storageProperties.Compression[0].CompressionTypeBrowsable;
                }

                // InitGridView first guarantees the main view is a configured GridView, so that
                // CurrentGridView is non-null for SynchronizeData.
                InitGridView(grid);
                CurrentGridView.SynchronizeData(_baseView);
                SetVisibilityForButtonEstimate();
            }
            else HideCompressionGrid();

            // The property grid is bound on every server version, including when the compression
            // grid was hidden.
            lpgStorage.SelectedObject = _storageProperties;
        }

        /// <summary>
        /// Collapses panel2 to zero height and lets the property grid fill the whole control.
        /// </summary>
        public void HideCompressionGrid()
        {
            panel2.Dock = DockStyle.Bottom;
            panel2.Height = 0;
            panel2.Visible = false;
            panel1.Dock = DockStyle.Fill;
            splitter.Visible = false;
        }

        /// <summary>
        /// Gives the property grid the top half of the current height, for example 300 pixels of
        /// 600, and lets the compression panel fill the rest; it needs _storageProperties set,
        /// because it refreshes the button row.
        /// </summary>
        public void ShowCompressionGrid()
        {
            panel1.Dock = DockStyle.Top;
            panel1.Height = this.Height / 2;
            panel2.Dock = DockStyle.Fill;
            panel2.Visible = true;
            splitter.Visible = true;
            SetVisibilityForButtonEstimate();
        }
        
        /// <summary>
        /// The same-compression panel appears only with more than one partition record. The
        /// estimate button appears only when altering an object whose partitioned state equals its
        /// original one. It is enabled only when, in addition, the server is Enterprise and the
        /// application is not freeware. Example: an Alter with unchanged partitioning and one
        /// partition shows the 33-pixel bottom row holding just the estimate button.
        /// </summary>
        public void SetVisibilityForButtonEstimate()
        {
            bool hasMoreThanOnePartition = _storageProperties.IsPartitioned && _storageProperties.CompressionByPartitions != null && _storageProperties.CompressionByPartitions.Count > 1;
            bool visibleButton = (_storageProperties.IObjectGeneral.ActionType == EnumActionType.Alter
                                             && _storageProperties.IsPartitioned == _storageProperties.IsPartitionedOriginal);
            panelSameCompression.Visible = hasMoreThanOnePartition;
            buttonEstimate.Visible = visibleButton;
            buttonEstimate.Enabled = (visibleButton && _isEnterpise2008 && !Map.MapValidation.IsAppFreeware());
            if (hasMoreThanOnePartition || visibleButton)
            {
                panel4.Visible = true;
                panel4.Dock = DockStyle.Bottom;
                panel4.Height = 33;
            }
            else
            {
                panel4.Visible = false;
                panel4.Height = 0;
            }
        }
        #endregion Public methods

        #region Events

        /// <summary>
        /// Besides the version check, this handler also skips Azure connections. It sets
        /// compression editability from the sparse flag alone on both the live view and the
        /// template, so the RefreshData that follows keeps that setting when it copies the template
        /// again.
        /// </summary>
        void _storageProperties_PartitionedChanged(object sender, EventArgs e)
        {
            if (_storageProperties.IObjectGeneral.Connection.Version.Major >= 10 && !Quest.Toad.SqlServer.Common.Utils.IsAzure(_storageProperties.IObjectGeneral.Connection))//Only in SQL Server 2008 features are supported
            {
                CurrentGridView.Columns["CompressionTypeBrowsable"].OptionsColumn.AllowEdit = !_storageProperties.IObjectGeneral.IsSparseTable ;
                _baseView.Columns["CompressionTypeBrowsable"].OptionsColumn.AllowEdit = !_storageProperties.IObjectGeneral.IsSparseTable ;
                CurrentGridView.SynchronizeData(_baseView); 
            }
            SetVisibilityForButtonEstimate();
            // Rebinding switches the grid between the partition list and the single compression
            // list to match the new partitioning state.
            RefreshData();
        }
        /// <summary>
        /// Redraws rows from the same bound list without rebinding, so the filegroup columns show
        /// the new values.
        /// </summary>
        private void _storageProperties_FilegroupChanged(object sender, EventArgs e)
        {
            grid.RefreshDataSource();
        }

        #endregion Events

        #region Public methods

        /// <summary>
        /// Rebinds the grid for version 10 and higher, then on every version raises
        /// OnPropertiesUpdated and redraws the property grid; it does nothing before InitControl.
        /// </summary>
        public void RefreshData()
        {
            if (_storageProperties != null)
            {
                if (_storageProperties.IObjectGeneral.Connection.Version.Major >= 10)//Only in SQL Server 2008 features are supported
                {
                    // Clearing the DataSource first forces a real rebind even when the same list
                    // instance is assigned again.
                    grid.DataSource = null;
                    if (_storageProperties.IsPartitioned)
                    {
                        grid.DataSource = _storageProperties.CompressionByPartitions;
                        _gcRightBoundary.VisibleIndex = 4;
                    }
                    else
                    {
                        grid.DataSource = _storageProperties.Compression;
                        _gcRightBoundary.VisibleIndex = -1;
                    }
                    
                    InitGridView(grid);
                    CurrentGridView.SynchronizeData(_baseView);
                }
                _storageProperties.OnPropertiesUpdated();
                lpgStorage.Refresh();
            }
        }

        #endregion Public methods

        #region Properties

        public PropertyGrid LpgStorage
        {
            get { return lpgStorage; }
        }

        /// <summary>
        /// Null if the grid's main view is not a GridView; InitGridView replaces such a view, so
        /// call it before using this.
        /// </summary>
        private GridView CurrentGridView
        {
            get
            {
                return grid.GridControl.MainView as GridView;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gives a column the shared defaults: read-only, no grouping, merging, sorting or
        /// filtering, default alignment and a 50-pixel minimum width.
        /// </summary>
        private static void SetColumnOptions(GridColumn gc)
        {
            gc.OptionsColumn.ReadOnly = true;
            gc.OptionsColumn.AllowEdit = false;
            gc.OptionsColumn.AllowSize = true;
            gc.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            gc.OptionsFilter.AllowAutoFilter = false;
            gc.OptionsFilter.AllowFilter = false;            
            gc.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            gc.AppearanceHeader.Options.UseTextOptions = true;
            gc.AppearanceCell.Options.UseTextOptions = true;
            gc.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Default;
            gc.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Default;
            gc.MinWidth = 50;
        }

        /// <summary>
        /// Accepts any object and does nothing unless it is a ToadGridControl. If the main view is
        /// not a GridView it is replaced with a new one, which is then read back and configured for
        /// single-row, in-place editing without menus, filtering or column moving.
        /// </summary>
        private static void InitGridView(object toadGridControl)
        {
            ToadGridControl control = toadGridControl as ToadGridControl;
            if (control != null)
            {
                control.AllowCardView = false;
                control.AllowGroup = SettingOverride.False;
                control.ShowNavigatorPanel = SettingOverride.False;
                control.Editable = true;
                GridView view = control.GridControl.MainView as GridView;
                if (view == null)
                    control.GridControl.MainView = new GridView();
                view = control.GridControl.MainView as GridView;
                if (view != null)
                {
                    view.FocusRectStyle = DrawFocusRectStyle.RowFocus;
                    view.OptionsBehavior.AutoSelectAllInEditor = true;
                    view.OptionsBehavior.Editable = true;
                    view.OptionsBehavior.FocusLeaveOnTab = true;
                    view.OptionsCustomization.AllowColumnMoving = false;
                    view.OptionsCustomization.AllowColumnResizing = true;
                    view.OptionsCustomization.AllowFilter = false;
                    view.OptionsMenu.EnableColumnMenu = false;
                    view.OptionsMenu.EnableFooterMenu = false;
                    view.OptionsMenu.EnableGroupPanelMenu = false;
                    view.OptionsNavigation.AutoMoveRowFocus = true;
                    view.OptionsNavigation.UseTabKey = true;
                    view.OptionsSelection.EnableAppearanceFocusedCell = false;
                    view.OptionsSelection.MultiSelect = false;
                    view.OptionsView.ShowFooter = false;
                    view.OptionsView.ShowGroupPanel = false;
                    view.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
                    view.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.True;
                }
            }
        }

        /// <summary>
        /// If an earlier estimation window is still active, it is restored to its last window state
        /// and brought forward instead of opening a second one; otherwise a new form is shown and
        /// its estimation control is then given the same ITrl and storage properties.
        /// </summary>
        private void buttonEstimate_Click(object sender, EventArgs e)
        {
            if (_estimationForm != null && _estimationForm.IsActive)
            {
                _estimationForm.WindowState = _estimationForm.LastFormState;
                _estimationForm.Activate();
                return;
            }

            _estimationForm = new EstimationForm();
            _estimationForm.Show();
            _estimationForm.EstimationControl.InitControl(_trl, _storageProperties);
        }

        /// <summary>
        /// Writes the combo box text into CompressionTypeBrowsable of every
        /// PartitionCompressionRecord in the bound list, skipping items of any other type, then
        /// redraws the grid so the new values show.
        /// </summary>
        private void buttonApplySameCompression_Click(object sender, EventArgs e)
        {
            if (grid.DataSource != null && grid.DataSource is IList)
            {
                PartitionCompressionRecord record2;
                foreach (object record in (IList) grid.DataSource)
                {
                    record2 = record as PartitionCompressionRecord;
                    if (record2 != null)
                    {
                        record2.CompressionTypeBrowsable = this.comboBoxEditComprType.Text;
                    }
                }

                grid.RefreshDataSource();
            }
        }

        #endregion Methods
    }
}
