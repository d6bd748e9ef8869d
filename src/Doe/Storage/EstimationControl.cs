/*
 * Shows, for a table, view or index, the storage size SQL Server estimates with no compression,
 * with page compression and with row compression, in a grid bound to the StorageProperties
 * compression lists. InitControl rejects connections below major version 10 or outside the
 * Enterprise engine edition. It then builds five columns in a private template view, copies that
 * column set into the grid and starts a run. BeginEstimation fetches an estimate object for a view
 * or table and listens to its Updated event. GetData copies the results into the partition records
 * and totals, then EndEstimation stops listening and resets the progress UI. Closing is only
 * signalled through Closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Quest.Toad.Db;
using Quest.Toad.Grid;
using Quest.Toad.Gui.Confirmations;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Storage {
   public class EstimationControl : UserControl {
      private StorageProperties _storageProperties;
      private ITrl _trl;
      /// <summary>
      /// Template view that holds the five columns. SynchronizeData copies its column set into the
      /// grid's main view after every column change.
      /// </summary>
      private GridView _baseView;
      private GridColumn _gcPartitionNumber;
      private GridColumn _gcEstimatedNone;
      private GridColumn _gcEstimatedPage;
      private GridColumn _gcEstimatedRow;
      private GridColumn _gcRows;
      /// <summary>
      /// Set from the start of a run until GetData or EndEstimation clears it. GetData applies
      /// results only while it is set, so each run's results are copied at most once.
      /// </summary>
      private bool _estimationInProgress;
      /// <summary>
      /// At most one of these two is non-null during a run, chosen by whether the object is a view.
      /// EndEstimation sets both back to null.
      /// </summary>
      private ViewEstimateCompressionTrl _viewEstimateCompressionTrl;
      private TableEstimateCompressionTrl _tableEstimateCompressionTrl;
      /// <summary>
      /// Raised in place of closing, with null EventArgs. The owner decides what closing means,
      /// including when InitControl rejects the connection.
      /// </summary>
      public EventHandler Closed;

      private IContainer components = null;
      private SimpleButton buttonOK;
      private Panel panelEstimation;
      private MarqueeProgressBarControl marqueeProgressBarControl;
      private BaseGridControl grid;
      private LabelControl labelSchema;
      private LabelControl labelObject;
      private LabelControl labelIndex;
      private LabelControl labelDb;
      private LabelControl labelDbName;
      private LabelControl labelSchemaName;
      private LabelControl labelTableName;
      private LabelControl labelIndexName;
      private PanelControl panelPageBody;
      private PanelControl panelPageBottom;
      private Quest.Toad.Controls.ToadLabel toadLabel1;
      private DBDependentObjectControl objectHeaderControl;

      public EstimationControl() {
         InitializeComponent();
         // The marquee stays idle until BeginEstimation starts it, and EndEstimation stops it
         // again.
         this.marqueeProgressBarControl.Properties.Stopped = true;
      }

      /// <summary>
      /// Must be called before anything else, since every other method relies on _trl,
      /// _storageProperties and the columns created here.
      /// </summary>
      public void InitControl(ITrl trl, StorageProperties storageProperties) {
         if (!(trl.Connection is SqlServerConnection connection) || (connection.Version.Major < 10) || connection.EngineEdition != EnumEngineEdition.Enterprise) {
            // Closed is raised before the message box. The method then returns with all fields
            // still null, so no estimation starts.
            this.Close();
            ConfirmationForm.Show(ConfirmationButtons.OK, SystemIcons.Exclamation, Application.ProductName, Global.GetString(typeof(EstimationControl), "This edition of SQL Server does not support compression."), null, null);
            return;
         }

         this._storageProperties = storageProperties;
         this._trl = trl;

         // Index targets use the overload that takes the index name from Extra[0]. Both branches
         // read Extra[1], so the parser must carry at least two extra values.
         if ((_trl.Parser.Type == "INDEXES") || (_trl.Parser.Type == "INDEX")) {
            this.objectHeaderControl.ActivateControl(_trl.Parser.Schema, _trl.Parser.Extra[1], _trl.Parser.DatabaseObject, _trl.Parser.Extra[0], _trl, EnumActionType.Alter, Toad.Db.ToadObjectType.Index);
         } else {
            this.objectHeaderControl.ActivateControl(_trl.Parser.Schema, _trl.Parser.Extra[1], _trl.Parser.DatabaseObject, _trl, EnumActionType.Alter, true);
         }


         // These columns are built in code and added to _baseView, not to the grid directly.
         this._gcPartitionNumber = new GridColumn();
         this._gcEstimatedNone = new GridColumn();
         this._gcEstimatedPage = new GridColumn();
         this._gcEstimatedRow = new GridColumn();
         this._gcRows = new GridColumn();

         // 
         // PartitionNumberColumn
         // 
         GridColumn gridColumn = this._gcPartitionNumber;
         // SetColumnOptions right-aligns by default, and the partition number column overrides
         // that with centering.
         EstimationControl.SetColumnOptions(gridColumn);
         gridColumn.FieldName = "PartitionNumberBrowsable";
         gridColumn.Caption = Global.GetString(typeof(EstimationControl), "Partition Number");
         gridColumn.VisibleIndex = 0;
         gridColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
         gridColumn.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
         gridColumn.Width = 90;
         gridColumn.OptionsColumn.FixedWidth = true;

         // 
         // EstimatedNoneColumn
         //
         gridColumn = this._gcEstimatedNone;
         EstimationControl.SetColumnOptions(gridColumn);
         gridColumn.FieldName = "EstimatedNoneBrowsable";
         gridColumn.Caption = Global.GetString(typeof(EstimationControl), "Without Compression [KB]");
         gridColumn.VisibleIndex = 1;

         // 
         // EstimatedPageColumn
         // 
         gridColumn = this._gcEstimatedPage;
         EstimationControl.SetColumnOptions(gridColumn);
         gridColumn.FieldName = "EstimatedPageBrowsable";
         gridColumn.Caption = Global.GetString(typeof(EstimationControl), "Page Compression [KB]");
         gridColumn.VisibleIndex = 2;

         // 
         // EstimatedRowColumn
         // 
         gridColumn = this._gcEstimatedRow;
         EstimationControl.SetColumnOptions(gridColumn);
         gridColumn.FieldName = "EstimatedRowBrowsable";
         gridColumn.Caption = Global.GetString(typeof(EstimationControl), "Row Compression [KB]");
         gridColumn.VisibleIndex = 3;

         // 
         // RowsColumn
         // 
         gridColumn = this._gcRows;
         EstimationControl.SetColumnOptions(gridColumn);
         gridColumn.FieldName = "Rows";
         gridColumn.Caption = Global.GetString(typeof(EstimationControl), "Rows");
         gridColumn.VisibleIndex = 4;
         gridColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
         gridColumn.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
         gridColumn.Width = 90;
         gridColumn.OptionsColumn.FixedWidth = true;

         // 
         // _baseView
         // 
         this._baseView = new GridView();
         this._baseView.Columns.Add(this._gcPartitionNumber);
         this._baseView.Columns.Add(_gcEstimatedNone);
         this._baseView.Columns.Add(_gcEstimatedPage);
         this._baseView.Columns.Add(_gcEstimatedRow);
         this._baseView.Columns.Add(this._gcRows);

         // A partitioned object binds one row per partition. Otherwise the grid shows the
         // Compression list, whose first entry GetData fills with totals.
         if (this._storageProperties.IsPartitioned) {
            this.grid.DataSource = this._storageProperties.CompressionByPartitions;
         } else {
            this.grid.DataSource = this._storageProperties.Compression;
         }
         
         // When the grid is a ToadGridControl, this ensures its main view is a GridView, so
         // CurrentGridView is non-null for the synchronize that follows.
         EstimationControl.InitGridView(this.grid);
         this.CurrentGridView.SynchronizeData(this._baseView);
         // Results may arrive later through Updated rather than during this call.
         this.BeginEstimation();
      }

      /// <summary>
      /// Null when the main view is not a GridView. Callers assume InitGridView has already
      /// replaced any other view.
      /// </summary>
      private GridView CurrentGridView => grid.GridControl.MainView as GridView;

      /// <summary>
      /// Every column is read-only and cannot be grouped, merged, filtered or sorted. Right
      /// alignment suits the numeric sizes.
      /// </summary>
      private static void SetColumnOptions(GridColumn gc) {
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
         gc.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
         gc.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
         gc.MinWidth = 50;
      }

      /// <summary>
      /// Takes object and does nothing unless it is a ToadGridControl. A missing or non-GridView
      /// main view is replaced before the options are set.
      /// </summary>
      private static void InitGridView(object toadGridControl) {
         if (toadGridControl is ToadGridControl toadGrid) {
            toadGrid.AllowCardView = false;
            toadGrid.AllowGroup = SettingOverride.On;
            toadGrid.ShowNavigatorPanel = SettingOverride.On;
            toadGrid.Editable = true;

            var baseView = toadGrid.GridControl.MainView as GridView;
            if (baseView == null) {
               toadGrid.GridControl.MainView = new GridView();
            }

            baseView = toadGrid.GridControl.MainView as GridView;
            if (baseView != null) {
               baseView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
               baseView.OptionsBehavior.AutoSelectAllInEditor = true;
               baseView.OptionsBehavior.Editable = true;
               baseView.OptionsBehavior.FocusLeaveOnTab = true;
               baseView.OptionsCustomization.AllowColumnMoving = false;
               baseView.OptionsCustomization.AllowColumnResizing = true;
               baseView.OptionsCustomization.AllowFilter = false;
               baseView.OptionsMenu.EnableColumnMenu = false;
               baseView.OptionsMenu.EnableFooterMenu = false;
               baseView.OptionsMenu.EnableGroupPanelMenu = false;
               baseView.OptionsNavigation.AutoMoveRowFocus = true;
               baseView.OptionsNavigation.UseTabKey = true;
               baseView.OptionsSelection.EnableAppearanceFocusedCell = false;
               baseView.OptionsSelection.MultiSelect = false;
               baseView.OptionsView.ShowFooter = false;
               baseView.OptionsView.ShowGroupPanel = false;
               baseView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.True;
               baseView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.True;
            }
         }
      }

      public bool EstimationInProgress {
         get {
            return this._estimationInProgress;
         }
      }

      /// <summary>
      /// The loop repeats a run only when the user accepts a retry after an empty result. Each pass
      /// resets both estimate fields and subscribes _estimated_Updated again; EndEstimation removed
      /// the earlier subscription.
      /// </summary>
      private void BeginEstimation() {
         bool restart;
         do {
            restart = false;
            this.buttonOK.Text = Global.GetString(typeof(EstimationControl), "Cancel");
            this._estimationInProgress = true;
            this.panelEstimation.Visible = true;
            this.marqueeProgressBarControl.Properties.Stopped = false;
            this._tableEstimateCompressionTrl = null;
            this._viewEstimateCompressionTrl = null;
            SqlTrl trl;
            if (this._storageProperties.IObjectGeneral.ObjectType == ToadObjectType.View) {
               this._viewEstimateCompressionTrl = ViewEstimateCompressionTrl.GetTrl(this._storageProperties.IObjectGeneral.Connection,
                  this._storageProperties.IObjectGeneral.Database, this._storageProperties.IObjectGeneral.ObjectSchema, this._storageProperties.IObjectGeneral.ObjectName);
               trl = _viewEstimateCompressionTrl;
               this._viewEstimateCompressionTrl.BackgroundProcessing = true;
               this._viewEstimateCompressionTrl.Updated += this._estimated_Updated;
            } else {
               this._tableEstimateCompressionTrl = TableEstimateCompressionTrl.GetTrl(this._storageProperties.IObjectGeneral.Connection,
                  this._storageProperties.IObjectGeneral.Database, this._storageProperties.IObjectGeneral.ObjectSchema, this._storageProperties.IObjectGeneral.ObjectName);
               trl = this._tableEstimateCompressionTrl;
               this._tableEstimateCompressionTrl.BackgroundProcessing = true;
               this._tableEstimateCompressionTrl.Updated += this._estimated_Updated;
            }
            // Rows already present are read at once without waiting for Updated, and GetData then
            // ends the run.
            if (trl.FastTable.Rows.Count > 0) {
               GetData();
            }
            // An idle object with no rows ends the run and asks the user to retry. Yes or OK
            // invalidates that object's cache and loops, and any other answer raises Closed. While
            // the object is still processing, control returns and a later Updated drives GetData.
            if (!trl.Processing && trl.FastTable.Rows.Count < 1) {
               EndEstimation();
               var result = ConfirmationForm.Show(ConfirmationButtons.YesNo, Global.GetString(typeof(EstimationControl), "Confirmation"),
                  Global.GetString(typeof(EstimationControl), "The estimation has been cancelled. Do you want to try again?"));
               if (result == DialogResult.Yes || result == DialogResult.OK) {
                  restart = true;
                  trl.InvalidateCache();
               } else {
                  this.Close();
               }
            }
         } while (restart);
      }

      /// <summary>
      /// Runs on each Updated notification from the active estimate object.
      /// </summary>
      private void _estimated_Updated(object sender, EventArgs e) {
         this.GetData();
      }

      private void GetData() {
         // The flag is cleared and the handler removed first, so a late Updated cannot copy
         // results a second time.
         if (this.EstimationInProgress) {
            _estimationInProgress = false;
            List<TrlEstimateCompressionRecord> estimation = null;
            if (_tableEstimateCompressionTrl != null) {
               _tableEstimateCompressionTrl.Updated -= _estimated_Updated;
               estimation = _tableEstimateCompressionTrl.Estimation;
            }
            if (_viewEstimateCompressionTrl != null) {
               _viewEstimateCompressionTrl.Updated -= _estimated_Updated;
               estimation = _viewEstimateCompressionTrl.Estimation;
            }
            // A blank IndexName on the object means its clustered index, so estimates are matched
            // against ClustIndexName instead.
            string indexName = String.IsNullOrEmpty(_storageProperties.IObjectGeneral.IndexName) ? _storageProperties.ClustIndexName : _storageProperties.IObjectGeneral.IndexName;
            long sizeNone = 0;
            long sizeRow = 0;
            long sizePage = 0;

            foreach (PartitionCompressionRecord record in _storageProperties.CompressionByPartitions) {
               foreach (TrlEstimateCompressionRecord record1 in estimation) {
                  // When the storage was not originally partitioned, partition numbers are ignored
                  // and every estimate row for the index applies to each partition record.
                  if (record1.IndexName == indexName && (record1.PartitionNumber == record.PartitionNumber || !_storageProperties.IsPartitionedOriginal)) {
                     // Example: with one partition record and estimate rows None 800, Page 300 and
                     // Row 450 for the index, the record gets 800/300/450 and the totals become
                     // 800, 300 and 450 KB. Rows of any other compression type are skipped.
                     if (record1.CompressionType == EnumCompression.None) {
                        sizeNone += record1.EstimatedSize;
                        record.EstimatedNone = record1.EstimatedSize;
                     } else if (record1.CompressionType == EnumCompression.Page) {
                        sizePage += record1.EstimatedSize;
                        record.EstimatedPage = record1.EstimatedSize;
                     } else if (record1.CompressionType == EnumCompression.Row) {
                        sizeRow += record1.EstimatedSize;
                        record.EstimatedRow = record1.EstimatedSize;
                     }
                  }
               }
            }
            // Totals go only into the first Compression entry, the one shown for non-partitioned
            // storage. An empty list is left unchanged.
            if (_storageProperties.Compression.Count > 0) {
               this._storageProperties.Compression[0].EstimatedNone = sizeNone;
               this._storageProperties.Compression[0].EstimatedPage = sizePage;
               this._storageProperties.Compression[0].EstimatedRow = sizeRow;
            }
            // Brings back the estimate columns that CancelEstimation hid with -1, then copies the
            // column set into the grid again.
            _gcEstimatedNone.VisibleIndex = 6;
            _gcEstimatedPage.VisibleIndex = 7;
            _gcEstimatedRow.VisibleIndex = 8;
            this.CurrentGridView.SynchronizeData(this._baseView);
            this.grid.RefreshDataSource();

            // An empty or missing result is handled as a cancelled run: the estimate columns are
            // hidden and Closed is raised instead of showing empty sizes.
            if ((estimation == null) || (estimation.Count < 1)) {
               this.CancelEstimation();
               this.Close();
               return;
            }

            this.EndEstimation();
         }
      }

      /// <summary>
      /// With no active run, this only resets the progress panel, the flag, the grid and the
      /// button. Otherwise it first unsubscribes, cancels the object's adapter if there is one, and
      /// drops the reference.
      /// </summary>
      public void EndEstimation() {
         if (this._tableEstimateCompressionTrl != null) {
            this._tableEstimateCompressionTrl.Updated -= this._estimated_Updated;

            if (this._tableEstimateCompressionTrl.Adapter != null) {
               this._tableEstimateCompressionTrl.Adapter.Cancel();
            }
            this._tableEstimateCompressionTrl = null;
         }

         if (this._viewEstimateCompressionTrl != null) {
            this._viewEstimateCompressionTrl.Updated -= this._estimated_Updated;

            if (this._viewEstimateCompressionTrl.Adapter != null) {
               this._viewEstimateCompressionTrl.Adapter.Cancel();
            }
            this._viewEstimateCompressionTrl = null;
         }

         // The button reads Cancel during a run and OK afterwards. Both states use the same click
         // handler.
         this.marqueeProgressBarControl.Properties.Stopped = true;
         this.panelEstimation.Visible = false;
         this._estimationInProgress = false;
         this.grid.RefreshDataSource();
         this.CurrentGridView.SynchronizeData(this._baseView);
         this.buttonOK.Text = Global.GetString(typeof(EstimationControl), "OK");
      }

      private void buttonEstimate_Click(object sender, EventArgs e) {
         this.BeginEstimation();
      }

      /// <summary>
      /// Ends the run and hides the three estimate columns by setting VisibleIndex to -1. GetData
      /// shows them again when results arrive.
      /// </summary>
      private void CancelEstimation() {
         this.EndEstimation();
         _gcEstimatedNone.VisibleIndex = -1;
         _gcEstimatedPage.VisibleIndex = -1;
         _gcEstimatedRow.VisibleIndex = -1;
         this.CurrentGridView.SynchronizeData(this._baseView);
         this.grid.RefreshDataSource();
      }

      /// <summary>
      /// UserControl has no Close of its own, so this only raises Closed with null EventArgs, and
      /// subscribers must not read e.
      /// </summary>
      private void Close() {
         this.Closed?.Invoke(this, null);
      }

      /// <summary>
      /// Whether the button reads Cancel or OK, clicking it ends any run, hides the estimate
      /// columns and raises Closed.
      /// </summary>
      private void buttonOK_Click(object sender, EventArgs e) {
         this.CancelEstimation();
         this.Close();
      }

      /// <summary>
      /// _baseView is created in InitControl and never added to components, so it is disposed
      /// separately.
      /// </summary>
      protected override void Dispose(bool disposing) {
         if (disposing) {
            if (this.components != null) {
               this.components.Dispose();
            }
            if (this._baseView != null) {
               this._baseView.Dispose();
            }
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Designer layout. Most sizes, positions and texts come from the resource file through
      /// ApplyResources, and buttonOK is the only control given a click handler here.
      /// </summary>
      private void InitializeComponent() {
         ComponentResourceManager resources = new ComponentResourceManager(typeof(EstimationControl));
         this.buttonOK = new SimpleButton();
         this.panelPageBody = new PanelControl();
         this.grid = new BaseGridControl();
         this.panelPageBottom = new PanelControl();
         this.toadLabel1 = new Quest.Toad.Controls.ToadLabel();
         this.panelEstimation = new Panel();
         this.marqueeProgressBarControl = new MarqueeProgressBarControl();
         this.labelSchema = new LabelControl();
         this.labelObject = new LabelControl();
         this.labelIndex = new LabelControl();
         this.labelDb = new LabelControl();
         this.labelDbName = new LabelControl();
         this.labelSchemaName = new LabelControl();
         this.labelTableName = new LabelControl();
         this.labelIndexName = new LabelControl();
         this.objectHeaderControl = new DBDependentObjectControl();
         ((ISupportInitialize)this.panelPageBody).BeginInit();
         this.panelPageBody.SuspendLayout();
         ((ISupportInitialize)this.grid).BeginInit();
         ((ISupportInitialize)this.panelPageBottom).BeginInit();
         this.panelPageBottom.SuspendLayout();
         this.panelEstimation.SuspendLayout();
         ((ISupportInitialize)this.marqueeProgressBarControl.Properties).BeginInit();
         this.SuspendLayout();
         // 
         // buttonOK
         // 
         resources.ApplyResources(this.buttonOK, "buttonOK");
         this.buttonOK.Name = "buttonOK";
         this.buttonOK.Click += this.buttonOK_Click;
         // 
         // panelPageBody
         // 
         this.panelPageBody.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
         this.panelPageBody.Controls.Add(this.grid);
         resources.ApplyResources(this.panelPageBody, "panelPageBody");
         this.panelPageBody.Name = "panelPageBody";
         // 
         // grid
         // 
         this.grid.Appearance.BackColor = Color.Transparent;
         this.grid.Appearance.Options.UseBackColor = true;
         this.grid.AutoValidate = AutoValidate.Disable;
         this.grid.ConfirmationRowDeletion = false;
         this.grid.Connection = null;
         resources.ApplyResources(this.grid, "grid");
         this.grid.Name = "grid";
         this.grid.ShowContextMenu = false;
         this.grid.ShowNavigatorPanelEditButtons = true;
         this.grid.UseEmbeddedNavigator = true;
         // 
         // panelPageBottom
         // 
         this.panelPageBottom.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
         this.panelPageBottom.Controls.Add(this.toadLabel1);
         this.panelPageBottom.Controls.Add(this.buttonOK);
         this.panelPageBottom.Controls.Add(this.panelEstimation);
         resources.ApplyResources(this.panelPageBottom, "panelPageBottom");
         this.panelPageBottom.Name = "panelPageBottom";
         // 
         // toadLabel1
         // 
         resources.ApplyResources(this.toadLabel1, "toadLabel1");
         this.toadLabel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
         this.toadLabel1.Name = "toadLabel1";
         // 
         // panelEstimation
         // 
         resources.ApplyResources(this.panelEstimation, "panelEstimation");
         this.panelEstimation.Controls.Add(this.marqueeProgressBarControl);
         this.panelEstimation.Name = "panelEstimation";
         // 
         // marqueeProgressBarControl
         // 
         resources.ApplyResources(this.marqueeProgressBarControl, "marqueeProgressBarControl");
         this.marqueeProgressBarControl.Name = "marqueeProgressBarControl";
         this.marqueeProgressBarControl.Properties.MarqueeAnimationSpeed = 500;
         this.marqueeProgressBarControl.Properties.ProgressAnimationMode = DevExpress.Utils.Drawing.ProgressAnimationMode.PingPong;
         this.marqueeProgressBarControl.Properties.ReadOnly = true;
         this.marqueeProgressBarControl.Properties.ShowTitle = true;
         // 
         // labelSchema
         // 
         resources.ApplyResources(this.labelSchema, "labelSchema");
         this.labelSchema.Name = "labelSchema";
         // 
         // labelObject
         // 
         resources.ApplyResources(this.labelObject, "labelObject");
         this.labelObject.Name = "labelObject";
         // 
         // labelIndex
         // 
         resources.ApplyResources(this.labelIndex, "labelIndex");
         this.labelIndex.Name = "labelIndex";
         // 
         // labelDb
         // 
         resources.ApplyResources(this.labelDb, "labelDb");
         this.labelDb.Name = "labelDb";
         // 
         // labelDbName
         // 
         resources.ApplyResources(this.labelDbName, "labelDbName");
         this.labelDbName.Name = "labelDbName";
         // 
         // labelSchemaName
         // 
         resources.ApplyResources(this.labelSchemaName, "labelSchemaName");
         this.labelSchemaName.Name = "labelSchemaName";
         // 
         // labelTableName
         // 
         resources.ApplyResources(this.labelTableName, "labelTableName");
         this.labelTableName.Name = "labelTableName";
         // 
         // labelIndexName
         // 
         resources.ApplyResources(this.labelIndexName, "labelIndexName");
         this.labelIndexName.Name = "labelIndexName";
         // 
         // objectHeaderControl
         // 
         this.objectHeaderControl.Appearance.Options.UseFont = true;
         this.objectHeaderControl.CanGiveFocus = true;
         this.objectHeaderControl.DatabaseName = "";
         resources.ApplyResources(this.objectHeaderControl, "objectHeaderControl");
         this.objectHeaderControl.MinimumSize = new Size(200, 26);
         this.objectHeaderControl.Name = "objectHeaderControl";
         this.objectHeaderControl.ObjectName = "";
         this.objectHeaderControl.SchemaName = "";
         // 
         // EstimationControl
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = AutoScaleMode.Font;
         this.BackColor = Color.Transparent;
         this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
         this.Controls.Add(this.panelPageBody);
         this.Controls.Add(this.objectHeaderControl);
         this.Controls.Add(this.labelIndexName);
         this.Controls.Add(this.labelTableName);
         this.Controls.Add(this.labelSchemaName);
         this.Controls.Add(this.labelDbName);
         this.Controls.Add(this.labelDb);
         this.Controls.Add(this.labelIndex);
         this.Controls.Add(this.labelObject);
         this.Controls.Add(this.labelSchema);
         this.Controls.Add(this.panelPageBottom);
         this.Name = "EstimationControl";
         ((ISupportInitialize)this.panelPageBody).EndInit();
         this.panelPageBody.ResumeLayout(false);
         ((ISupportInitialize)this.grid).EndInit();
         ((ISupportInitialize)this.panelPageBottom).EndInit();
         this.panelPageBottom.ResumeLayout(false);
         this.panelEstimation.ResumeLayout(false);
         ((ISupportInitialize)this.marqueeProgressBarControl.Properties).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();
      }
   }
}
