/*
 * Shows two stacked grids: the upper lists the objects of a LinkedServerObjectsTrl source, and the
 * lower lists the columns of whichever object row has focus. Assigning Trl calls FillControl,
 * which subscribes to the source's Updated event and either binds its table or shows a "Fetching
 * data..." panel until the next update. A focus change in the objects grid calls FillColumnList,
 * which creates a column-list source for that row and binds its table once the read fills it. The
 * objects grid's context menu copies a bracketed four-part object name to the clipboard.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Grid;
using Quest.Toad.Gui;
using Quest.Toad.SqlServer.Trl.LinkedServers;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Clipboard = System.Windows.Forms.Clipboard;

namespace Quest.Toad.SqlServer.Norlera.LinkedServers
{
    public class LinkedServerObjectWithColumnsControl : BaseNorleraControl
    {
        #region Private Consts

        /// <summary>
        /// Field names read from each object row; TABLE_TYPE is not shown as a column but is passed
        /// to the column-list lookup.
        /// </summary>
        private const string tableCat = "TABLE_CAT";
        private const string tableScheme = "TABLE_SCHEM";
        private const string tableName = "TABLE_NAME";
        private const string tableType = "TABLE_TYPE";
        /// <summary>
        /// Used as a column field in the columns grid, not in the objects grid.
        /// </summary>
        private const string nullable = "NULLABLE";

        #endregion Private Consts

        #region Private Fields

        /// <summary>
        /// InitializeComponent never assigns this, so Dispose skips it while it stays null.
        /// </summary>
        private IContainer components = null;
        private DevExpress.XtraEditors.PanelControl panelObjects;
        private ToadGridControl gridObjects;
        private NJFLib.Controls.CollapsibleSplitter splitter;
        private DevExpress.XtraEditors.PanelControl panelColumns;
        private ToadGridControl gridColumns;
        private DevExpress.XtraEditors.PanelControl panelMessageObjects;
        private DevExpress.XtraEditors.LabelControl lblDataFetchingObjects;
        private DevExpress.XtraEditors.PanelControl panelMessageColumns;
        private DevExpress.XtraEditors.LabelControl lblDataFetchingColumns;

        #endregion Private Fields

        #region Overrides

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Overrides

        #region Constructors and Destructors

        /// <summary>
        /// InitializeComponent must run first because both grid set-ups use the grids it creates.
        /// Either panel's resize recenters both labels.
        /// </summary>
        public LinkedServerObjectWithColumnsControl()
        {
            InitializeComponent();

            GridObjectsInit();
            GridColumnsInit();

            panelMessageColumns.Resize += delegate { MessagePanelsResize(); };
            panelMessageObjects.Resize += delegate { MessagePanelsResize(); };
        }
        #endregion Constructors and Destructors

        #region Private Methods

        /// <summary>
        /// Root docking is applied from the last added control to the first: panelObjects takes the
        /// top 194 px, the splitter sits under it, and panelColumns fills the rest. In each panel
        /// the message panel is added before the grid, so it is in front when shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelObjects = new DevExpress.XtraEditors.PanelControl();
            this.gridObjects = new ToadGridControl();
            this.panelMessageObjects = new DevExpress.XtraEditors.PanelControl();
            this.lblDataFetchingObjects = new DevExpress.XtraEditors.LabelControl();
            this.splitter = new NJFLib.Controls.CollapsibleSplitter();
            this.panelColumns = new DevExpress.XtraEditors.PanelControl();
            this.panelMessageColumns = new DevExpress.XtraEditors.PanelControl();
            this.lblDataFetchingColumns = new DevExpress.XtraEditors.LabelControl();
            this.gridColumns = new ToadGridControl();
            ((System.ComponentModel.ISupportInitialize)(this.panelObjects)).BeginInit();
            this.panelObjects.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelColumns)).BeginInit();
            this.panelColumns.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelMessageObjects)).BeginInit();
            this.panelMessageObjects.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelMessageColumns)).BeginInit();
            this.panelMessageColumns.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelObjects
            // 
            this.panelObjects.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelObjects.Controls.Add(this.panelMessageObjects);
            this.panelObjects.Controls.Add(this.gridObjects);
            this.panelObjects.Dock = System.Windows.Forms.DockStyle.Top;
            this.helpTopicProvider.SetHelpFile(this.panelObjects, "");
            this.helpTopicProvider.SetHelpTopic(this.panelObjects, "");
            this.panelObjects.Location = new System.Drawing.Point(0, 0);
            this.panelObjects.Name = "panelObjects";
            this.panelObjects.Size = new System.Drawing.Size(644, 194);
            this.panelObjects.TabIndex = 0;
            // 
            // gridObjects
            // 
            this.gridObjects.AllowCustomEditorsForNonFastTableDataSource = false;
            this.gridObjects.AllowSendToLocalStorage = true;
            this.gridObjects.AllowSendToVisualization = true;
            this.gridObjects.AllowTransformAndCleanse = true;
            this.gridObjects.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridObjects.ConfirmationRowDeletion = true;
            this.gridObjects.Connection = null;
            this.gridObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.gridObjects, "");
            this.helpTopicProvider.SetHelpTopic(this.gridObjects, "");
            this.gridObjects.Location = new System.Drawing.Point(0, 0);
            this.gridObjects.Name = "gridObjects";
            this.gridObjects.ShowContextMenu = false;
            this.gridObjects.ShowNavigatorPanelEditButtons = true;
            this.gridObjects.Size = new System.Drawing.Size(644, 194);
            this.gridObjects.TabIndex = 0;
            this.gridObjects.UseEmbeddedNavigator = true;
            // 
            // panelMessageObjects
            // 
            this.panelMessageObjects.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.panelMessageObjects.Appearance.Options.UseBackColor = true;
            this.panelMessageObjects.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelMessageObjects.Controls.Add(this.lblDataFetchingObjects);
            this.panelMessageObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.panelMessageObjects, "");
            this.helpTopicProvider.SetHelpTopic(this.panelMessageObjects, "");
            this.panelMessageObjects.Location = new System.Drawing.Point(0, 0);
            this.panelMessageObjects.Name = "panelMessageObjects";
            this.panelMessageObjects.Size = new System.Drawing.Size(644, 194);
            this.panelMessageObjects.TabIndex = 1;
            this.panelMessageObjects.Visible = false;
            // 
            // lblDataFetchingObjects
            // 
            this.lblDataFetchingObjects.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDataFetchingObjects.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.helpTopicProvider.SetHelpFile(this.lblDataFetchingObjects, "");
            this.helpTopicProvider.SetHelpTopic(this.lblDataFetchingObjects, "");
            this.lblDataFetchingObjects.Location = new System.Drawing.Point(277, 98);
            this.lblDataFetchingObjects.Name = "lblDataFetchingObjects";
            this.lblDataFetchingObjects.Size = new System.Drawing.Size(89, 16);
            this.lblDataFetchingObjects.TabIndex = 0;
            this.lblDataFetchingObjects.Text = "Fetching data...";
            // 
            // splitter
            // 
            this.splitter.AnimationDelay = 20;
            this.splitter.AnimationStep = 20;
            this.splitter.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.splitter.ControlToHide = null;
            this.splitter.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.splitter, "");
            this.helpTopicProvider.SetHelpTopic(this.splitter, "");
            this.splitter.HotColor = System.Drawing.Color.Lavender;
            this.splitter.Location = new System.Drawing.Point(0, 194);
            this.splitter.Name = "splitter";
            this.splitter.TabIndex = 1;
            this.splitter.TabStop = false;
            this.splitter.UseAnimations = false;
            this.splitter.VisualStyle = NJFLib.Controls.VisualStyles.Mozilla;
            // 
            // panelColumns
            // 
            this.panelColumns.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelColumns.Controls.Add(this.panelMessageColumns);
            this.panelColumns.Controls.Add(this.gridColumns);
            this.panelColumns.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.panelColumns, "");
            this.helpTopicProvider.SetHelpTopic(this.panelColumns, "");
            this.panelColumns.Location = new System.Drawing.Point(0, 203);
            this.panelColumns.Name = "panelColumns";
            this.panelColumns.Size = new System.Drawing.Size(644, 240);
            this.panelColumns.TabIndex = 2;
            // 
            // panelMessageColumns
            // 
            this.panelMessageColumns.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.panelMessageColumns.Appearance.Options.UseBackColor = true;
            this.panelMessageColumns.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelMessageColumns.Controls.Add(this.lblDataFetchingColumns);
            this.panelMessageColumns.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.panelMessageColumns, "");
            this.helpTopicProvider.SetHelpTopic(this.panelMessageColumns, "");
            this.panelMessageColumns.Location = new System.Drawing.Point(0, 0);
            this.panelMessageColumns.Name = "panelMessageColumns";
            this.panelMessageColumns.Size = new System.Drawing.Size(644, 240);
            this.panelMessageColumns.TabIndex = 2;
            this.panelMessageColumns.Visible = false;
            // 
            // lblDataFetchingColumns
            // 
            this.lblDataFetchingColumns.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDataFetchingColumns.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.helpTopicProvider.SetHelpFile(this.lblDataFetchingColumns, "");
            this.helpTopicProvider.SetHelpTopic(this.lblDataFetchingColumns, "");
            this.lblDataFetchingColumns.Location = new System.Drawing.Point(277, 98);
            this.lblDataFetchingColumns.Name = "lblDataFetchingColumns";
            this.lblDataFetchingColumns.Size = new System.Drawing.Size(89, 16);
            this.lblDataFetchingColumns.TabIndex = 0;
            this.lblDataFetchingColumns.Text = "Fetching data...";
            // 
            // gridColumns
            // 
            this.gridColumns.AllowCustomEditorsForNonFastTableDataSource = false;
            this.gridColumns.AllowSendToLocalStorage = true;
            this.gridColumns.AllowSendToVisualization = true;
            this.gridColumns.AllowTransformAndCleanse = true;
            this.gridColumns.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridColumns.ConfirmationRowDeletion = true;
            this.gridColumns.Connection = null;
            this.gridColumns.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.gridColumns, "");
            this.helpTopicProvider.SetHelpTopic(this.gridColumns, "");
            this.gridColumns.Location = new System.Drawing.Point(0, 0);
            this.gridColumns.Name = "gridColumns";
            this.gridColumns.ShowContextMenu = false;
            this.gridColumns.ShowNavigatorPanelEditButtons = true;
            this.gridColumns.Size = new System.Drawing.Size(644, 240);
            this.gridColumns.TabIndex = 0;
            this.gridColumns.UseEmbeddedNavigator = true;
            // 
            // LinkedServerObjectWithColumnsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelColumns);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.panelObjects);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "LinkedServerObjectWithColumnsControl";
            this.Size = new System.Drawing.Size(644, 443);
            ((System.ComponentModel.ISupportInitialize)(this.panelObjects)).EndInit();
            this.panelObjects.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelColumns)).EndInit();
            this.panelColumns.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelMessageObjects)).EndInit();
            this.panelMessageObjects.ResumeLayout(false);
            this.panelMessageObjects.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelMessageColumns)).EndInit();
            this.panelMessageColumns.ResumeLayout(false);
            this.panelMessageColumns.PerformLayout();
            this.ResumeLayout(false);
        }


        private void MessagePanelsResize()
        {
            CalculateLabelLocation(panelMessageObjects, lblDataFetchingObjects);
            CalculateLabelLocation(panelMessageColumns, lblDataFetchingColumns);
        }


        /// <summary>
        /// Centers the label with integer division, e.g. a 644x194 panel and an 89x16 label give
        /// left 322-44=278 and top 97-8=89. A panel smaller than the label gives negative
        /// coordinates.
        /// </summary>
        private void CalculateLabelLocation(DevExpress.XtraEditors.PanelControl panel, DevExpress.XtraEditors.LabelControl label)
        {
            int labelLeft = panel.Width / 2 - label.Width / 2;
            int labelTop = panel.Height / 2 - label.Height / 2;

            label.Location = new System.Drawing.Point(labelLeft, labelTop);
        }

        #endregion Private Methods

        #region Properties

        /// <summary>
        /// Hides the base property so that assigning a source also refills the grids. A value that
        /// is not a LinkedServerObjectsTrl makes FillControl do nothing, so the grids keep their
        /// current data.
        /// </summary>
        public new ITrl Trl
        {
            get
            {
                return base.Trl;
            }
            set
            {
                // The source left stops refilling the grids (and stops holding this panel).
                LinkedServerObjectsTrl oldTrl = base.Trl as LinkedServerObjectsTrl;
                if (oldTrl != null)
                    oldTrl.Updated -= trl_Updated;
                base.Trl = value;
                FillControl();
            }
        }

        #endregion Properties

        #region Grid Setup

        /// <summary>
        /// AutoPopulateColumns is off, so only the five columns added here appear, and their field
        /// names must match the column-list table's columns.
        /// </summary>
        private void GridColumnsInit()
        {
            GridView view = (GridView)gridColumns.GridView;

            view.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            view.OptionsSelection.MultiSelect = true;
            view.OptionsNavigation.UseTabKey = true;
            view.OptionsCustomization.AllowColumnResizing = true;
            view.OptionsView.ShowGroupPanel = true;
            gridColumns.ShowContextMenu = true;
            gridColumns.AutoPopulateColumns = false;
            gridColumns.ColumnAutoWidth = true;
            gridColumns.ShowNavigatorPanelEditButtons = false;

            InitGridColumn("ORDINAL_POSITION", Global.GetString(typeof(LinkedServerObjectWithColumnsControl), "Pos"), view);
            InitGridColumn("COLUMN_NAME", Global.GetString(typeof(LinkedServerObjectWithColumnsControl), "Column Name"), view);
            InitGridColumn("TYPE_NAME", Global.GetString(typeof(LinkedServerObjectWithColumnsControl), "Type"), view);
            InitGridColumn(nullable, Global.GetString(typeof(LinkedServerObjectWithColumnsControl), "Allow Null"), view);
            InitGridColumn("COLUMN_DEF", Global.GetString(typeof(LinkedServerObjectWithColumnsControl), "Default"), view);
        }



        /// <summary>
        /// Only the three name columns are shown; the focused-row handler added at the end is what
        /// drives the columns grid.
        /// </summary>
        private void GridObjectsInit()
        {
            GridView view = (GridView)gridObjects.GridView;

            view.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            view.OptionsSelection.MultiSelect = true;
            view.OptionsNavigation.UseTabKey = true;
            view.OptionsCustomization.AllowColumnResizing = true;
            view.OptionsView.ShowGroupPanel = true;
            gridObjects.ShowContextMenu = true;
            gridObjects.AutoPopulateColumns = false;
            gridObjects.ColumnAutoWidth = true;
            gridObjects.ShowNavigatorPanelEditButtons = false;

            BarButtonItem btnCopyObjectName = new BarButtonItem();
            btnCopyObjectName.Caption = Global.GetString(typeof(LinkedServerObjectWithColumnsControl), "Copy Full Object Name");
            btnCopyObjectName.Glyph = Global.ImageList.Images[1];
            btnCopyObjectName.ItemClick += barbtnCopyObjectName_ItemClick;
            gridObjects.PopupMenu.ItemLinks.Add(btnCopyObjectName);

            InitGridColumn(tableCat, Global.GetString(typeof(LinkedServerObjectWithColumnsControl), "Database"), view);
            InitGridColumn(tableScheme, Global.GetString(typeof(LinkedServerObjectWithColumnsControl), "Owner"), view);
            InitGridColumn(tableName, Global.GetString(typeof(LinkedServerObjectWithColumnsControl), "Name"), view);

            view.FocusedRowChanged += new FocusedRowChangedEventHandler(mainView_FocusedRowChanged);
        }

        /// <summary>
        /// Builds a name such as [Schema].[cat].[owner].[name] from the focused row. The menu item
        /// does nothing when no row has focus or when Trl is not a LinkedServerObjectsTrl.
        /// </summary>
        private void barbtnCopyObjectName_ItemClick(object sender, ItemClickEventArgs e)
        {
            GridView view = (GridView)gridObjects.GridView;
            FastRow sel = view.GetRow(view.FocusedRowHandle) as FastRow;
            if (sel != null)
            {
                LinkedServerObjectsTrl table = Trl as LinkedServerObjectsTrl;
                if (table != null)
                {
                    string tmp = string.Format("[{0}].[{1}].[{2}].[{3}]", table.Parser.Schema, sel[tableCat], sel[tableScheme], sel[tableName]);
                    Clipboard.SetText(tmp);
                }
            }
        }

        private void mainView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            FillColumnListForSelectedObject(e.FocusedRowHandle);
        }

        /// <summary>
        /// An invalid handle, such as the one an empty grid reports, makes GetRow return null, and
        /// the columns grid is then left as it was.
        /// </summary>
        private void FillColumnListForSelectedObject(int rowHandle)
        {
            GridView view = (GridView)gridObjects.GridView;
            FastRow currObject = view.GetRow(rowHandle) as FastRow;
            if (currObject != null)
            {
                FillColumnList(currObject);
            }
        }

        #endregion Grid Setup

        #region Data Fetch Methods

        /// <summary>
        /// Both grids are unbound first, so nothing from the previous state stays visible while
        /// this source loads.
        /// </summary>
        private void FillControl()
        {
            LinkedServerObjectsTrl trl = Trl as LinkedServerObjectsTrl;
            if (trl != null)
            {
                gridColumns.DataSource = null;
                gridObjects.DataSource = null;
                trl.BackgroundProcessing = true;
                // The source holds one Updated handler however often the grids are filled, so each
                // update refills them once.
                trl.Updated -= trl_Updated;
                trl.Updated += trl_Updated;

                // A table that has columns but no rows counts as ready and binds as an empty grid.
                // A null table or a table without columns means the read has not finished yet.
                if (trl.FastTable != null && trl.FastTable.Columns.Count > 0)
                {
                    if (trl.Location == Trl.Location)
                        SetDataToObjectsGrid(trl.FastTable);
                }
                else
                    ShowFetchingMessageObjectsGrid();
            }
        }

        /// <summary>
        /// Each update of the objects source rebinds the objects grid and, through it, asks again
        /// for the focused row's columns.
        /// </summary>
        private void trl_Updated(object sender, EventArgs e)
        {
            FillControl();
        }

        /// <summary>
        /// Called with a null list on a focus change, which creates a new list, and with the
        /// existing list when that list's Updated event fires.
        /// </summary>
        private void FillColumnList(FastRow objectRow, LinkedServerColumnListTrl columnListTrl = null)
        {
            LinkedServerObjectsTrl trl = Trl as LinkedServerObjectsTrl;
            if (trl != null)
            {
                // The first name part comes from the parser's Schema and the other four from the
                // object row; a source without catalogs or owners gives NULL for them, read as none.
                if (columnListTrl == null)
                {
                    // Catalog and owner are read with "as", so a non-string value becomes null;
                    // name and type are cast directly and must be strings.
                    columnListTrl = LinkedServerColumnListTrl.GetLinkedServerColumnListTrl(trl.Parser.Schema, objectRow[tableCat] as String, objectRow[tableScheme] as String, (String)objectRow[tableName], (String)objectRow[tableType], trl.Connection);
                    columnListTrl.BackgroundProcessing = true;
                    // The handler captures objectRow and this column list, so a later update shows
                    // this list's read for that row (a new list would read again, and so on without
                    // end); the focus check below drops it if another row is focused by then.
                    columnListTrl.Updated += delegate { FillColumnList(objectRow, columnListTrl); };
                }

                // Until this list's table has columns, the columns grid is hidden behind its
                // message panel.
                if (columnListTrl.FastTable != null && columnListTrl.FastTable.Columns.Count > 0)
                {
                    GridView gridView = (GridView)gridObjects.GridView;
                    FastRow currRow = gridView.GetRow(gridView.FocusedRowHandle) as FastRow;

                    if (trl.Location == Trl.Location && (currRow != null && currRow.Equals(objectRow)))
                        SetDataToColumnsGrid(columnListTrl.FastTable);
                }
                else
                    ShowFetchingMessageColumnsGrid();
            }
        }
        #endregion Data Fetch Methods

        #region Miscelleneous Methods and Properties

        /// <summary>
        /// VisibleIndex is taken before the column is added, so columns appear in call order; the
        /// third call gets index 2.
        /// </summary>
        private void InitGridColumn(String fieldName, String caption, GridView view)
        {
            GridColumn column = new GridColumn();
            column.FieldName = fieldName;
            column.Caption = caption;
            column.VisibleIndex = view.Columns.Count;
            view.Columns.Add(column);
        }

        #endregion Miscelleneous Methods and Properties

        #region Grid Row Population

        /// <summary>
        /// Hides the grid and unbinds it, so stale rows cannot show through until
        /// SetDataToObjectsGrid runs.
        /// </summary>
        private void ShowFetchingMessageObjectsGrid()
        {
            panelMessageObjects.Visible = true;
            gridObjects.Visible = false;
            gridObjects.DataSource = null;
        }

        /// <summary>
        /// Binding through null first makes the grid reload even when the same table instance
        /// arrives again. The column list is then requested for the focused row directly, so the
        /// lower grid follows the newly bound data.
        /// </summary>
        private void SetDataToObjectsGrid(FastTable data)
        {
            panelMessageObjects.Visible = false;
            gridObjects.Visible = true;
            gridObjects.DataSource = null;
            gridObjects.DataSource = data;

            FillColumnListForSelectedObject(gridObjects.GridView.FocusedRowHandle);
        }

        private void ShowFetchingMessageColumnsGrid()
        {
            panelMessageColumns.Visible = true;
            gridColumns.Visible = false;
            gridColumns.DataSource = null;
        }

        /// <summary>
        /// Same pattern as SetDataToObjectsGrid, but with no follow-up fetch, because the columns
        /// grid drives nothing else.
        /// </summary>
        private void SetDataToColumnsGrid(FastTable data)
        {
            panelMessageColumns.Visible = false;
            gridColumns.Visible = true;
            gridColumns.DataSource = null;
            gridColumns.DataSource = data;
        }

        #endregion
    }
}
