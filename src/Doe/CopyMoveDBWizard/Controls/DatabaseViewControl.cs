/*
 * Lists the source server's databases in a grid and reports, through SelectionChanged, each time
 * one is marked to be copied or moved. Init must run first. It loads the list from the server into
 * m_databases and binds the grid to it, so Action edits in the grid land on the same
 * DatabaseWrapper objects. SelectDatabase marks a row from code, while the grid's ShowingEditor
 * and CellValueChanged handlers guard and report marks made by hand. SelectedDatabases walks that
 * shared list and keeps only the marked entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Objects;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Controls
{
    /// <summary>
    /// Grid page listing the user databases of the source server with their status; each
    /// database that is online can be marked to be copied or moved.
    /// </summary>
    internal sealed class DatabaseViewControl : BaseControl
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.LabelControl m_lblCaption;
        private DevExpress.XtraGrid.GridControl m_grid;
        private DevExpress.XtraGrid.Views.Grid.GridView m_gridView;
        private DevExpress.XtraGrid.Columns.GridColumn m_colDatabase;
        private DevExpress.XtraGrid.Columns.GridColumn m_colStatus;
        private DevExpress.XtraGrid.Columns.GridColumn m_colAction;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox m_edtAction;

        /// <summary>
        /// Starts empty so that SelectedDatabases and SelectDatabase work before Init. Init
        /// replaces it with the server's list and binds the grid to that list.
        /// </summary>
        private DatabaseCollection m_databases = new DatabaseCollection();

        /// <summary>
        /// Raised whenever a database is marked or unmarked.
        /// </summary>
        public event EventHandler SelectionChanged;

        public DatabaseViewControl()
        {
            InitializeComponent();

            m_lblCaption.Text = Global.GetString(typeof(DatabaseViewControl), "Select the databases to copy or move:");
            m_colDatabase.Caption = Global.GetString(typeof(DatabaseViewControl), "Database");
            m_colStatus.Caption = Global.GetString(typeof(DatabaseViewControl), "Status");
            m_colAction.Caption = Global.GetString(typeof(DatabaseViewControl), "Action");
            // The Action column edits through this combo, and typing is disabled, so a cell can
            // only take one of these three values.
            m_edtAction.Items.AddRange(new object[] { DatabaseWrapper.actionNone, DatabaseWrapper.actionCopy, DatabaseWrapper.actionMove });
        }

        /// <summary>
        /// The databases marked to be copied or moved, in list order.
        /// </summary>
        public DatabaseCollection SelectedDatabases
        {
            get
            {
                // A new collection on every call, so adding to or clearing the result leaves the
                // grid's list alone.
                DatabaseCollection selected = new DatabaseCollection();
                foreach (DatabaseWrapper database in m_databases)
                {
                    // A database counts as selected when either flag is set, so with nothing
                    // marked the result is empty.
                    if (database.Copy || database.Move)
                        selected.Add(database);
                }
                return selected;
            }
        }

        /// <summary>
        /// Reads the user databases of the server; nothing is marked afterwards.
        /// </summary>
        public void Init(Server sourceServer, Control owner)
        {
            // The owner's cursor is saved and replaced by a wait cursor while the server is
            // queried. With no owner, no cursor is touched.
            Cursor oldCursor = owner != null ? owner.Cursor : null;
            if (owner != null)
                owner.Cursor = Cursors.WaitCursor;
            try
            {
                m_databases = sourceServer.GetListDatabases(false);
            }
            finally
            {
                // Runs even when the query throws. The binding below is then skipped, and
                // m_databases keeps its previous list.
                if (owner != null)
                    owner.Cursor = oldCursor;
            }
            // Rebinds to the new collection and refreshes the grid so that the fresh rows are
            // shown.
            m_grid.DataSource = m_databases;
            m_grid.RefreshDataSource();
        }

        /// <summary>
        /// Marks the named database (case ignored) to be copied, or moved when copy is false. A
        /// database that is not online stays unmarked.
        /// </summary>
        public void SelectDatabase(string name, bool copy)
        {
            // A linear search. The first case-insensitive match ends the loop, so with duplicate
            // names only the first is touched.
            foreach (DatabaseWrapper database in m_databases)
            {
                if (string.Compare(database.DatabaseName, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // A matching database that cannot be used is left as it is, and the loop still
                    // stops there.
                    if (database.CanUse)
                    {
                        // The flags are set as opposites: copy false gives Copy false and Move
                        // true. This method never marks a database both ways.
                        database.Copy = copy;
                        database.Move = !copy;
                    }
                    break;
                }
            }
            // The refresh and SelectionChanged happen even when no name matched or nothing
            // changed.
            m_grid.RefreshDataSource();
            OnSelectionChanged();
        }

        private void OnSelectionChanged()
        {
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        private void m_gridView_ShowingEditor(object sender, CancelEventArgs e)
        {
            // Only databases that are online can be copied or moved.
            DatabaseWrapper database = m_gridView.GetRow(m_gridView.FocusedRowHandle) as DatabaseWrapper;
            // A focused handle with no row also gives null, so the editor stays closed there too.
            e.Cancel = (database == null || !database.CanUse);
        }

        private void m_gridView_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            // Every edited cell raises the event. Only the Action column is editable, so this
            // tracks the user's marks.
            OnSelectionChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_lblCaption = new DevExpress.XtraEditors.LabelControl();
            this.m_grid = new DevExpress.XtraGrid.GridControl();
            this.m_gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.m_colDatabase = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_colStatus = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_colAction = new DevExpress.XtraGrid.Columns.GridColumn();
            this.m_edtAction = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_edtAction)).BeginInit();
            this.SuspendLayout();
            // 
            // m_lblCaption
            // 
            this.m_lblCaption.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_lblCaption.Name = "m_lblCaption";
            this.m_lblCaption.Size = new System.Drawing.Size(400, 20);
            // 
            // m_grid
            // 
            this.m_grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_grid.MainView = this.m_gridView;
            this.m_grid.Name = "m_grid";
            this.m_grid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.m_edtAction});
            this.m_grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.m_gridView});
            // 
            // m_gridView
            // 
            this.m_gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.m_colDatabase,
            this.m_colStatus,
            this.m_colAction});
            this.m_gridView.GridControl = this.m_grid;
            this.m_gridView.Name = "m_gridView";
            this.m_gridView.OptionsCustomization.AllowColumnMoving = false;
            this.m_gridView.OptionsCustomization.AllowFilter = false;
            this.m_gridView.OptionsCustomization.AllowGroup = false;
            this.m_gridView.OptionsView.ShowGroupPanel = false;
            this.m_gridView.OptionsView.ShowIndicator = false;
            this.m_gridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.m_gridView_ShowingEditor);
            this.m_gridView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.m_gridView_CellValueChanged);
            // 
            // m_colDatabase
            // 
            this.m_colDatabase.FieldName = "DatabaseName";
            this.m_colDatabase.Name = "m_colDatabase";
            this.m_colDatabase.OptionsColumn.AllowEdit = false;
            this.m_colDatabase.OptionsColumn.ReadOnly = true;
            this.m_colDatabase.VisibleIndex = 0;
            // 
            // m_colStatus
            // 
            this.m_colStatus.FieldName = "DatabaseStatus";
            this.m_colStatus.Name = "m_colStatus";
            this.m_colStatus.OptionsColumn.AllowEdit = false;
            this.m_colStatus.OptionsColumn.ReadOnly = true;
            this.m_colStatus.VisibleIndex = 1;
            // 
            // m_colAction
            // 
            this.m_colAction.ColumnEdit = this.m_edtAction;
            this.m_colAction.FieldName = "Action";
            this.m_colAction.Name = "m_colAction";
            this.m_colAction.VisibleIndex = 2;
            // 
            // m_edtAction
            // 
            this.m_edtAction.Name = "m_edtAction";
            this.m_edtAction.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // DatabaseViewControl
            // 
            this.Controls.Add(this.m_grid);
            this.Controls.Add(this.m_lblCaption);
            this.Name = "DatabaseViewControl";
            this.Size = new System.Drawing.Size(400, 300);
            ((System.ComponentModel.ISupportInitialize)(this.m_grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_edtAction)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
