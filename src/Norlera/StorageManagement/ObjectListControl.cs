/*
 * Lists the tables and views of one database with the space each of their indexes takes. Init
 * stores the connection and reads the online databases in the background. Choosing a database,
 * through SetSelectedDatabase or the combo, runs LoadObjects, which reads
 * sys.dm_db_index_physical_stats off the UI thread and hands the rows back through the captured
 * SynchronizationContext. The rows are kept in _records, and FillTree rebuilds the tree from them
 * whenever new rows arrive or the filter text changes. Two counters tag each background read so
 * only the newest result of each kind is shown, and one lock stops two reads from using the
 * connection at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Threading;
using DevExpress.XtraTreeList.Nodes;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Norlera.StorageManagement.Data;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement
{
    /// <summary>
    /// Objects page of storage management: the tables and views of one database with the space
    /// their indexes take, one node per object and a child node per index.
    /// </summary>
    public partial class ObjectListControl : BaseControlWithToolBar, IPageControl
    {
        /// <summary>
        /// state = 0 is ONLINE in sys.databases, so offline, restoring and similar databases never
        /// reach the combo.
        /// </summary>
        private const string DatabasesQuery = "SELECT name FROM sys.databases WHERE state = 0 ORDER BY name";

        /// <summary>
        /// Captured in Init; every background result is posted back through it, so the controls are
        /// touched on the thread that called Init.
        /// </summary>
        private SynchronizationContext _context;
        /// <summary>
        /// Kept apart from the combo text, so a database chosen before the list loads can be put
        /// into the combo once the list arrives.
        /// </summary>
        private string _selectedDatabase = string.Empty;
        /// <summary>
        /// Rows of the last finished load, in query order. FillTree reads them, so filtering never
        /// goes back to the server.
        /// </summary>
        private List<ObjectRecord> _records = new List<ObjectRecord>();
        /// <summary>
        /// Case-insensitive part of an object name; empty shows every object.
        /// </summary>
        private string _filter = string.Empty;
        /// <summary>
        /// Counts the loads, so a late result of an earlier load is dropped.
        /// </summary>
        private int _loadNumber;
        /// <summary>
        /// Counts the database list's loads apart, so a database's objects read meanwhile don't drop the list.
        /// </summary>
        private int _databasesLoadNumber;
        /// <summary>
        /// Held by the worker around every read, so at most one command uses the shared connection
        /// at a time.
        /// </summary>
        private readonly object _readLock = new object();

        public ObjectListControl()
        {
            InitializeComponent();
        }

        #region IPageControl Members

        public IConnection Connection
        {
            get { return _connection; }
        }

        public bool Initialized { get; private set; }

        public bool CanRefresh
        {
            get { return true; }
        }

        /// <summary>
        /// Binds the page to a connection and lists its databases.
        /// </summary>
        public void Init(IConnection connection)
        {
            _connection = connection;
            // With no UI context, the base SynchronizationContext posts callbacks to the thread
            // pool instead.
            _context = SynchronizationContext.Current ?? new SynchronizationContext();
            // Drops the previous connection's rows and nodes before anything new is read.
            Clear();
            comboDatabases.Properties.Items.Clear();
            Initialized = true;

            if (connection == null)
            {
                return;
            }

            ShowWait(Global.GetString(GetType(), "Loading..."));
            int loadNumber = ++_databasesLoadNumber;
            // Bumping _loadNumber as well makes an objects load still running for the old
            // connection drop its result.
            ++_loadNumber;
            RunInBackground(() => ReadDatabases(), databases =>
            {
                // A later Init has started another list read, so this result is stale.
                if (loadNumber != _databasesLoadNumber)
                {
                    return;
                }
                comboDatabases.Properties.Items.Clear();
                foreach (string database in databases)
                {
                    comboDatabases.Properties.Items.Add(database);
                }
                labelWait.Visible = false;
                // A database chosen before the list arrived is shown now.
                if (!string.IsNullOrEmpty(_selectedDatabase))
                {
                    comboDatabases.Text = _selectedDatabase;
                }
            });
        }

        /// <summary>
        /// Re-reads the current database; does nothing until both a connection and a database are
        /// set.
        /// </summary>
        public void DoRefresh()
        {
            if (_connection != null && !string.IsNullOrEmpty(_selectedDatabase))
            {
                LoadObjects(_selectedDatabase);
            }
        }

        public void Print()
        {
            treeListObjects.Print();
        }

        public void ShowPrintPreview()
        {
            treeListObjects.ShowPrintPreview();
        }

        /// <summary>
        /// Empties the tree only; the filter text stays as it is.
        /// </summary>
        public void Clear()
        {
            _records = new List<ObjectRecord>();
            treeListObjects.Nodes.Clear();
        }

        #endregion

        /// <summary>
        /// Shows the objects of the database.
        /// </summary>
        public void SetSelectedDatabase(string database)
        {
            // Null is kept as an empty string, which LoadObjects treats as nothing chosen.
            _selectedDatabase = database ?? string.Empty;
            if (comboDatabases.Text != _selectedDatabase)
            {
                // Setting the text loads the objects through the combo's change handler.
                comboDatabases.Text = _selectedDatabase;
            }
            else
            {
                // The combo already shows this name, so no change event would fire; loading
                // directly here is what reloads the same database.
                LoadObjects(_selectedDatabase);
            }
        }

        private void ComboDatabasesEditValueChanged(object sender, EventArgs e)
        {
            _selectedDatabase = comboDatabases.Text;
            LoadObjects(_selectedDatabase);
        }

        private void LoadObjects(string database)
        {
            if (_connection == null || string.IsNullOrEmpty(database))
            {
                return;
            }

            // Empties the tree at once, so the old objects aren't shown under the new database's
            // name while the read runs.
            Clear();
            ShowWait(Global.GetString(GetType(), "Loading..."));
            // The bar items stay off until the load ends, whether it succeeds or fails.
            EnableBarItems(false);
            WaitingForRefresh = true;

            // Each call gets its own number. If the user picks A and then B, A's result comes back
            // with 1 against a current 2 and is dropped.
            int loadNumber = ++_loadNumber;
            RunInBackground(() => ReadObjects(database), records =>
            {
                if (loadNumber != _loadNumber)
                {
                    return;
                }
                _records = records;
                FillTree();
                labelWait.Visible = false;
                EnableBarItems(true);
                WaitingForRefresh = false;
            });
        }

        /// <summary>
        /// Runs work on a thread-pool thread and done on the captured context. If work throws, its
        /// message is shown in the wait label and the bar items are enabled again; done never runs
        /// in that case.
        /// </summary>
        private void RunInBackground<T>(Func<T> work, Action<T> done)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    T result;
                    // The reads share the connection: one waits for the other (the database list and
                    // a database's objects, when a database is sent here).
                    lock (_readLock)
                    {
                        result = work();
                    }
                    _context.Post(s =>
                    {
                        // The control may have been disposed while the read ran; the result is
                        // then dropped.
                        if (!IsDisposed)
                        {
                            done(result);
                        }
                    }, null);
                }
                catch (Exception ex)
                {
                    _context.Post(s =>
                    {
                        if (!IsDisposed)
                        {
                            ShowWait(ex.Message);
                            EnableBarItems(true);
                            WaitingForRefresh = false;
                        }
                    }, null);
                }
            });
        }

        /// <summary>
        /// Runs on the worker under _readLock and returns the names in the query's order.
        /// </summary>
        private List<string> ReadDatabases()
        {
            List<string> databases = new List<string>();
            using (IDbCommand command = _connection.CreateCommand(DatabasesQuery))
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    databases.Add(reader.GetString(0));
                }
            }
            return databases;
        }

        /// <summary>
        /// The in-row data of every index of the user objects, sampled. The database is named in
        /// the catalog views as an identifier and passed to DB_ID as a value.
        /// </summary>
        private List<ObjectRecord> ReadObjects(string database)
        {
            // Major version 10 is SQL Server 2008, the first with compressed_page_count and
            // sys.spatial_indexes. Older servers get literal zeros in those columns and no spatial
            // join.
            bool is2008 = _connection.Version.Major >= 10;
            // Bracketed for use as the database part of three-part names, so the catalog views are
            // read in that database whatever the connection's current database is.
            string db = DoeUtils.EncloseInSquareBrackets(database);
            // {0} is the bracketed name, {1} and {2} are the compressed-page and spatial-type
            // expressions, {3} is the spatial join, and {4} adds si.spatial_index_type to GROUP BY
            // because it is selected without an aggregate. Grouping by index folds several stats
            // rows of one index into one: three partitions of 1,000 rows each give RecordCount
            // 3,000.
            string sql = string.Format(
@"SELECT s.name AS SchemaName, o.name AS ObjectName, ISNULL(i.name, '') AS IndexName, o.type AS Xtype,
       ISNULL(ds.name, '') AS GroupName, ISNULL(ds.type, '') AS DataspaceType, i.type AS IndexType,
       SUM(st.record_count) AS RecordCount, AVG(st.avg_record_size_in_bytes) AS AvgRecordSize,
       MAX(st.max_record_size_in_bytes) AS MaxRecordSize, MIN(st.min_record_size_in_bytes) AS MinRecordSize,
       SUM(st.page_count) AS PageCount, AVG(st.avg_page_space_used_in_percent) AS AvgPageSpaceUsed,
       {1} AS CompressedPageCount, {2} AS SpatialType
FROM sys.dm_db_index_physical_stats(DB_ID(@DatabaseName), NULL, NULL, NULL, 'SAMPLED') AS st
JOIN {0}.sys.objects AS o ON o.object_id = st.object_id
JOIN {0}.sys.schemas AS s ON s.schema_id = o.schema_id
JOIN {0}.sys.indexes AS i ON i.object_id = st.object_id AND i.index_id = st.index_id
LEFT JOIN {0}.sys.data_spaces AS ds ON ds.data_space_id = i.data_space_id
{3}
WHERE st.alloc_unit_type_desc = 'IN_ROW_DATA' AND o.is_ms_shipped = 0
GROUP BY s.name, o.name, i.name, o.type, ds.name, ds.type, i.type, i.index_id{4}
ORDER BY s.name, o.name, i.index_id",
                db,
                is2008 ? "SUM(st.compressed_page_count)" : "0",
                is2008 ? "ISNULL(si.spatial_index_type, 0)" : "0",
                is2008 ? string.Format("LEFT JOIN {0}.sys.spatial_indexes AS si ON si.object_id = i.object_id AND si.index_id = i.index_id", db) : string.Empty,
                is2008 ? ", si.spatial_index_type" : string.Empty);

            List<ObjectRecord> records = new List<ObjectRecord>();
            using (IDbCommand command = _connection.CreateCommand(sql))
            {
                IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@DatabaseName";
                parameter.DbType = DbType.String;
                // The raw name, without brackets, because DB_ID takes the database name as a
                // value.
                parameter.Value = database;
                command.Parameters.Add(parameter);

                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ObjectRecord record = new ObjectRecord();
                        record.SchemaName = reader.GetString(0);
                        record.ObjectName = reader.GetString(1);
                        record.IndexName = reader.GetString(2);
                        // o.type is char(2), so a user table comes back as 'U ' and is trimmed to
                        // 'U'; ds.type below is trimmed for the same reason.
                        record.Xtype = reader.GetString(3).Trim();
                        record.GroupName = reader.GetString(4);
                        record.DataspaceType = reader.GetString(5).Trim();
                        // i.type is a tinyint; Convert copes with whatever integer type the
                        // provider returns.
                        record.IndexType = Convert.ToInt32(reader.GetValue(6));
                        // Aggregates can be NULL or can come back as numeric types other than the
                        // record's fields, hence the helpers.
                        record.RecordCount = ReadLong(reader, 7);
                        record.AvgRecordSize = ReadDouble(reader, 8);
                        record.MaxRecordSize = ReadLong(reader, 9);
                        record.MinRecordSize = ReadLong(reader, 10);
                        record.PageCount = ReadLong(reader, 11);
                        record.AvgPageSpaceUsed = ReadDouble(reader, 12);
                        record.CompressedPageCount = ReadLong(reader, 13);
                        record.SpatialType = (int)ReadLong(reader, 14);
                        records.Add(record);
                    }
                }
            }
            return records;
        }

        /// <summary>
        /// One node per object, its indexes (and its heap) below it; objects whose name doesn't
        /// contain the filter are left out.
        /// </summary>
        private void FillTree()
        {
            // Unbound loading holds the tree's updates until EndUnboundLoad, which the finally
            // block always runs, even if appending a node throws.
            treeListObjects.BeginUnboundLoad();
            try
            {
                treeListObjects.Nodes.Clear();
                TreeListNode objectNode = null;
                string objectKey = null;
                foreach (ObjectRecord record in _records)
                {
                    // Matches the object name only, not the schema or index: the filter 'ord'
                    // keeps dbo.Orders and sales.PurchaseOrder.
                    if (_filter.Length > 0 && record.ObjectName.IndexOf(_filter, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        continue;
                    }

                    // Relies on ORDER BY s.name, o.name putting all rows of one object next to
                    // each other, so a parent node is made only when the key changes. Unsorted
                    // rows would give one object several nodes.
                    string key = record.SchemaName + "." + record.ObjectName;
                    if (objectNode == null || key != objectKey)
                    {
                        objectKey = key;
                        // Parent row: name and type only, with the six number columns left null.
                        // There are nine values, one per tree column, in the same order as in the
                        // index rows.
                        objectNode = treeListObjects.AppendNode(new object[]
                        {
                            key, record.Xtype, string.Empty, null, null, null, null, null, null
                        }, null);
                    }

                    TreeListNode indexNode = treeListObjects.AppendNode(new object[]
                    {
                        record.IndexType == 0 ? Global.GetString(GetType(), "(heap)") : record.IndexName,
                        IndexTypeText(record.IndexType),
                        record.GroupName + (record.IsPartitioned ? " (" + Global.GetString(GetType(), "partitioned") + ")" : string.Empty),
                        record.RecordCount,
                        record.PageCount,
                        DoeUtils.IntToStringWithKB_MB_GB(record.PageCount * 8192),
                        Math.Round(record.AvgPageSpaceUsed, 2),
                        Math.Round(record.AvgRecordSize, 2),
                        record.CompressedPageCount
                    }, objectNode);
                    // The record is kept on the node for code that later reads the selected index.
                    indexNode.Tag = record;
                }
            }
            finally
            {
                treeListObjects.EndUnboundLoad();
            }
        }

        /// <summary>
        /// Maps the index types of sys.indexes to text; any other value, such as 5 or 6, is shown
        /// as its number.
        /// </summary>
        private static string IndexTypeText(int indexType)
        {
            switch (indexType)
            {
                case 0:
                    return "HEAP";
                case 1:
                    return "CLUSTERED";
                case 2:
                    return "NONCLUSTERED";
                case 3:
                    return "XML";
                case 4:
                    return "SPATIAL";
                default:
                    return indexType.ToString();
            }
        }

        private void ShowWait(string text)
        {
            labelWait.Text = text;
            // Centres the label, clamped at 0. A 400-wide control with a 100-wide label puts it at
            // x = 150; a label wider than the control stays at x = 0.
            labelWait.Location = new Point(Math.Max(0, Width / 2 - labelWait.Width / 2), Math.Max(0, Height / 2 - labelWait.Height / 2));
            // Keeps the label above the tree.
            labelWait.BringToFront();
            labelWait.Visible = true;
        }

        private static long ReadLong(IDataReader reader, int index)
        {
            // NULL reads as 0, so missing statistics show as zero instead of failing the load.
            return reader.IsDBNull(index) ? 0 : Convert.ToInt64(reader.GetValue(index));
        }

        private static double ReadDouble(IDataReader reader, int index)
        {
            return reader.IsDBNull(index) ? 0 : Convert.ToDouble(reader.GetValue(index));
        }

        protected override string GetSelectedDatabase()
        {
            return _selectedDatabase;
        }

        /// <summary>
        /// Re-filters the rows already read, with no trip to the server.
        /// </summary>
        protected override void FIlterTextChanged(string filterValue)
        {
            _filter = filterValue ?? string.Empty;
            FillTree();
        }
    }
}
