using System;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Base;
using Quest.Toad.ActionManagement;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.Grid;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker
{
    /// <summary>
    /// Base of the Service Broker tabs: a grid with the objects of one kind in one database and a
    /// toolbar to create, alter, drop and refresh them. A subclass names the list Trl, binds its
    /// rows and opens its editors; the base fetches the list in the background and keeps the
    /// toolbar in step with the focused row.
    /// </summary>
    public abstract partial class ServiceBrokerBaseObjectControl : BaseUserControl
    {
        private IConnection _connection;
        private string _databaseName;
        private SqlTrl _sqlTrl;

        protected ServiceBrokerBaseObjectControl()
        {
            InitializeComponent();

            barButtonCreate.Glyph = GlobalImageListManager.ImageList.Images[ObjectIcon];
            Grid.GridView.FocusedRowChanged += GridViewFocusedRowChanged;
            Grid.GridView.DoubleClick += GridViewDoubleClick;

            AddBarLinks();
            UpdateBarItems();
        }

        #region Properties

        /// <summary>
        /// The grid that shows the objects.
        /// </summary>
        protected ToadGridControl Grid
        {
            get { return grid; }
        }

        /// <summary>
        /// The list Trl of the last load; null before Init.
        /// </summary>
        protected SqlTrl SqlTrl
        {
            get { return _sqlTrl; }
        }

        protected IConnection Connection
        {
            get { return _connection; }
        }

        protected string DatabaseName
        {
            get { return _databaseName; }
        }

        /// <summary>
        /// Index of the tab's image in the global image list.
        /// </summary>
        internal abstract int ObjectIcon { get; }

        #endregion

        #region Public methods

        /// <summary>
        /// Whether the tab applies to the connection. Service Broker came with SQL Server 2005, so
        /// by default any connection of version 9 or later shows the tab.
        /// </summary>
        public virtual bool CheckVisibility(IConnection connection)
        {
            return connection != null && connection.Version.Major >= 9;
        }

        /// <summary>
        /// Binds the tab to a database and loads its objects.
        /// </summary>
        public void Init(IConnection connection, string databaseName)
        {
            _connection = connection;
            _databaseName = databaseName;
            grid.Connection = connection as Quest.Toad.Db.Connection;

            StartFill();
        }

        /// <summary>
        /// Loads the objects again.
        /// </summary>
        public void DoRefresh()
        {
            if (_connection != null)
            {
                StartFill();
            }
        }

        #endregion

        #region Overridables

        /// <summary>
        /// The list Trl of the tab's objects in the database.
        /// </summary>
        protected abstract SqlTrl GetTrl(IConnection connection, string databaseName);

        /// <summary>
        /// Binds the loaded list to the grid; by default the list's table itself.
        /// </summary>
        protected virtual void SetData()
        {
            Grid.DataSource = SqlTrl.FastTable;
        }

        /// <summary>
        /// Whether the object in the row may be altered and dropped.
        /// </summary>
        protected virtual bool IsAlterableObject(int objectRowHandle)
        {
            return Grid.GridView.GetRow(objectRowHandle) != null;
        }

        protected virtual void CreateObjectClicked()
        {
        }

        protected virtual void AlterObjectClicked()
        {
        }

        protected virtual void DropObjectClicked()
        {
        }

        /// <summary>
        /// Puts the create, alter, drop and refresh buttons on the toolbar.
        /// </summary>
        protected virtual void AddBarLinks()
        {
            toolbar.ItemLinks.Add(barButtonCreate);
            toolbar.ItemLinks.Add(barButtonAlter);
            toolbar.ItemLinks.Add(barButtonDrop);
            toolbar.ItemLinks.Add(barButtonRefresh);
        }

        #endregion

        /// <summary>
        /// Finds a registered action by its full name; the object kind names the tab the action
        /// is run from and is reported when the action is missing.
        /// </summary>
        protected ActionEntry GetActionEntry(string objectKind, string actionName)
        {
            ActionEntry entry = ActionManager.GetActionByName(actionName);
            if (entry == null)
            {
                throw new InvalidOperationException(string.Format("{0}: action '{1}' is not registered.", objectKind, actionName));
            }
            return entry;
        }

        #region Loading

        private void StartFill()
        {
            if (_sqlTrl != null)
            {
                _sqlTrl.Updated -= SqlTrlUpdated;
            }

            _sqlTrl = GetTrl(_connection, _databaseName);
            if (_sqlTrl == null)
            {
                return;
            }

            _sqlTrl.BackgroundProcessing = true;
            _sqlTrl.Updated += SqlTrlUpdated;
            // A table that already has columns is loaded, and Updated may not fire again.
            if (_sqlTrl.FastTable != null && _sqlTrl.FastTable.Columns.Count > 0)
            {
                EndFill();
            }
        }

        private void SqlTrlUpdated(object sender, EventArgs e)
        {
            if (InvokeRequired || Global.InvokeRequired) // also before the control has a window: the list is read on a worker thread
            {
                Global.Invoke(() => SqlTrlUpdated(sender, e));
                return;
            }
            EndFill();
        }

        private void EndFill()
        {
            _sqlTrl.Updated -= SqlTrlUpdated;
            SetData();
            UpdateBarItems();
        }

        #endregion

        #region Event handlers

        private void UpdateBarItems()
        {
            bool loaded = _sqlTrl != null;
            bool alterable = loaded && IsAlterableObject(Grid.GridView.FocusedRowHandle);

            barButtonCreate.Enabled = loaded;
            barButtonAlter.Enabled = alterable;
            barButtonDrop.Enabled = alterable;
            barButtonRefresh.Enabled = _connection != null;
        }

        private void GridViewFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            UpdateBarItems();
        }

        private void GridViewDoubleClick(object sender, EventArgs e)
        {
            if (_sqlTrl != null && IsAlterableObject(Grid.GridView.FocusedRowHandle))
            {
                AlterObjectClicked();
            }
        }

        private void BarButtonCreateItemClick(object sender, ItemClickEventArgs e)
        {
            CreateObjectClicked();
        }

        private void BarButtonAlterItemClick(object sender, ItemClickEventArgs e)
        {
            AlterObjectClicked();
        }

        private void BarButtonDropItemClick(object sender, ItemClickEventArgs e)
        {
            DropObjectClicked();
        }

        private void BarButtonRefreshItemClick(object sender, ItemClickEventArgs e)
        {
            DoRefresh();
        }

        #endregion
    }
}
