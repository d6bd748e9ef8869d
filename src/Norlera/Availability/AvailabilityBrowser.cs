/*
 * Shows availability objects in a tree that loads lazily: a node's children come from the first
 * child list of its TRL object, which is loaded through a cached update holder and turned into
 * rows when the holder reports back. UpdateChildren creates or reuses a cache entry keyed by the
 * child list's read-only parser. The entry's holder calls OnTrlUpdated, which finds the parent
 * node with FindNode, rebuilds its rows through UpdateNodes, PrepareNodes and AppendNodes, and
 * records the node in the entry. The root level is requested from TrlUpdated and deeper levels
 * from the tree's BeforeExpand event. RefreshData and ClearChildren keep the cache and the tree in
 * step by dropping entries under collapsed nodes and invalidating those under expanded ones, and
 * Dispose empties the cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Norlera;
using Quest.Toad.Grid;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Availability;
using Quest.Toad.Trl;
using Quest.Toad.TreeList;
using Quest.Toad.Util;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList; 
using BoundData = Quest.Toad.SqlServer.Norlera.Availability.AvailabilityBrowser.TreeNodeBoundData;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;

namespace Quest.Toad.SqlServer.Norlera.Availability
{
	public sealed partial class AvailabilityBrowser : NorleraUserControl, IRepositoryHolder, ISettingsEventSink
	{
        /// <summary>
        /// Entries are keyed by the read-only parser of a child list. An entry lives from its first
        /// request until its subtree is cleared, its node is no longer found, or the control is
        /// disposed.
        /// </summary>
        NodeExpandingCacheCollection _nodeExpandingCacheCol = null;
        /// <summary>
        /// Builds image combo editors per enum type. It must exist before InitializeTreeList, which
        /// registers editors and looks them up through it.
        /// </summary>
        Quest.Toad.Grid.RepositoryGenerator _repositoryGenerator = null;
        /// <summary>
        /// Assigned in InitializeComponent with the designer container and exposed through
        /// IRepositoryHolder.Repositories.
        /// </summary>
        DevExpress.XtraEditors.Repository.PersistentRepository _repositories = null;

        /// <summary>
        /// Values for one child row: PrepareNodes builds them and AppendNodes applies them.
        /// </summary>
        private struct TreeNodeData
        {
            public int ImageIndex;
            public int SelectImageIndex;
            public int StateImageIndex;
            /// <summary>
            /// One value per tree column, in the index order of the columns built in
            /// InitializeTreeList.
            /// </summary>
            public object[] ColumnValues;
            /// <summary>
            /// Copied to the node's HasChildren, so an expand button shows before any child is
            /// loaded, and expanding raises BeforeExpand.
            /// </summary>
            public bool CanHaveChild;
        }

        /// <summary>
        /// Per-node payload, held in the hidden first column of each row. The root uses the
        /// separate _treeNodeBoundDataRoot instance instead.
        /// </summary>
        internal class TreeNodeBoundData
        {
            public ITrlObject Object = null;
            /// <summary>
            /// True once this node's child rows have been appended; UpdateNodes then clears them
            /// before it appends again.
            /// </summary>
            public bool IsFilled = false;
        }

        internal class NodeExpandingBoundData
        {
            public TrlReadOnlyParser Parser = null;
            /// <summary>
            /// Parent node filled by this list. It stays null until OnTrlUpdated sets it, and is
            /// set only when the updated parser does not match the root object's.
            /// </summary>
            public TreeListNode Node = null;
            public TrlUpdateAndDataInfiniteHolder<AvailabilityBrowser, BaseSqlTrl, FastTable, TrlReadOnlyParser> UpdateHolder = null;
            /// <summary>
            /// False while a load is pending and true after OnTrlUpdated. UpdateChildren starts a
            /// load only when the entry is missing or true, so expanding again during a load
            /// requests nothing more.
            /// </summary>
            public bool IsFilled = false;
        }

        /// <summary>
        /// Visitor given to the tree's NodesIterator, which calls Execute once for each node.
        /// </summary>
        private sealed class TreeListFindNodeOperation : TreeListOperation
        {
            private ITrlParser _itrlParser;
            private AvailabilityBrowser _availabilityBrowserOwner;
            private TreeListNode _treeListNodeResult;

            public TreeListFindNodeOperation(ITrlParser itrlParser, AvailabilityBrowser availabilityBrowserOwner)
			{
                _itrlParser = itrlParser;
                _availabilityBrowserOwner = availabilityBrowserOwner;
			}

			public override void Execute(TreeListNode node)
			{
                // Nodes without bound data are skipped.
                var treeNodeBoundData = node.BoundData(_availabilityBrowserOwner);

                if (treeNodeBoundData != null && ObjectTrlsEquals(_itrlParser, treeNodeBoundData.Object))
                {
                    // The search does not stop at a match, so a later matching node overwrites an
                    // earlier one and Result holds the last match in iteration order.
                    _treeListNodeResult = node;
                }
			}

            /// <summary>
            /// Проверка TRL-объектов на равенство
            /// </summary>
            /// <param name="itrlParserNotNull">TRL-объект, который будет обработан методом <c>Equals</c></param>
            /// <param name="itrl">TRL-объект, парсер которого будет передан методу <c>Equals</c> в качестве параметра</param>
            internal static bool ObjectTrlsEquals(ITrlParser itrlParserNotNull, ITrl itrl)
            {
                // itrl must not be null, since its Parser is read without a check.
                return itrlParserNotNull.Equals(itrl.Parser.AsReadOnly());
            }

            /// <summary>
            /// Null when no node matched, which includes a tree with no nodes.
            /// </summary>
            public TreeListNode Result
            {
                get { return _treeListNodeResult; }
            }
        }

        /// <summary>
		/// Кеширование объектов целиком, а не только Trl-объектов.
		/// Используется для перегенерирования списка дочерних узлов без обращения к TRL объекту и обращения к базе данных
        /// </summary>
        class NodeExpandingCacheCollection : System.Collections.ObjectModel.KeyedCollection<TrlReadOnlyParser, NodeExpandingBoundData>
        {
            /// <summary>
            /// The Contains check comes before the indexer because KeyedCollection's indexer throws
            /// KeyNotFoundException for an absent key; a miss therefore yields false with a null
            /// out value.
            /// </summary>
            public bool TryGetValue(TrlReadOnlyParser trlReadOnlyParser, out NodeExpandingBoundData treeNodeBoundDataFound)
            {
                treeNodeBoundDataFound = null;

                if (Contains(trlReadOnlyParser))
                {
                    treeNodeBoundDataFound = this[trlReadOnlyParser];
                }

                return treeNodeBoundDataFound != null;
            }

            /// <summary>
            /// Each entry is keyed by its own Parser, so adding a second entry with an equal key
            /// throws ArgumentException. UpdateChildren adds only after a failed lookup.
            /// </summary>
            protected override TrlReadOnlyParser GetKeyForItem(NodeExpandingBoundData treeNodeBoundData)
            {
                return treeNodeBoundData.Parser;
            }
        }

        /// <summary>
        /// Корень. TRL-объект корня браузера
        /// </summary>
        TreeNodeBoundData _treeNodeBoundDataRoot = new TreeNodeBoundData();

		#region Constructors
        /// <summary>Initializes a new instance of the <see cref="AvailabilityBrowser"/> class.</summary>
		public AvailabilityBrowser():base()
		{
			// Designer setup runs first, so _toadTreeList exists before InitializeComponentOwn
			// configures it.
			InitializeComponent();
			InitializeComponentOwn();
		}

		private void InitializeComponentOwn()
		{
            SuspendLayout();

			_toadTreeList.SelectImageList = Global.ImageList;
			_toadTreeList.OptionsBehavior.Editable = false;

			// Rows are kept at least two pixels taller than the node images; a 16-pixel image list
			// gives a minimum row height of 18.
			int imageSize = _toadTreeList.SelectImageList.ImageSize.Height + 2;
			if (_toadTreeList.RowHeight < imageSize)
			{
				_toadTreeList.RowHeight = imageSize;
			}

			// Created before InitializeTreeList, which registers its editors here.
			_repositoryGenerator = new Quest.Toad.Grid.RepositoryGenerator(this);
			_repositoryGenerator.CellNullText = String.Empty;

            this.InitializeTreeList();

            ResumeLayout();

            // Created last, and must exist before TrlUpdated or BeforeExpand reach UpdateChildren.
            _nodeExpandingCacheCol = new NodeExpandingCacheCollection();
        }
		#endregion

        /// <summary>
        /// Bound data of the root level; PrepareNodes creates a new TreeNodeBoundData for every
        /// other node.
        /// </summary>
        internal TreeNodeBoundData RootData
        {
            [DebuggerStepThrough]
            get { return _treeNodeBoundDataRoot; }
        }

        private void InitializeTreeList()
        {
            var repositoryItemImageComboBoxEditReplicaRole = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            var repositoryItemImageComboBoxSyncHealh = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            var repositoryItemImageComboBoxFailoverMode = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();

            // Each editor is set up between BeginInit and EndInit and registered for its enum
            // type. The columns below fetch their editors by the same types, so registration has
            // to come first.
            repositoryItemImageComboBoxSyncHealh.BeginInit();
            repositoryItemImageComboBoxSyncHealh.SmallImages = Global.ImageList;
            const bool isDisabledEditor = true;
            var rows = RepositoryGenerator.GenerateImageItemsForEnum(typeof(EnumAvailabilityHealthState), isDisabledEditor);
            repositoryItemImageComboBoxSyncHealh.Items.AddRange(rows);
            _repositoryGenerator.RegisterCustomEditor(typeof(EnumAvailabilityHealthState), repositoryItemImageComboBoxSyncHealh, false);
            repositoryItemImageComboBoxSyncHealh.EndInit();

            repositoryItemImageComboBoxEditReplicaRole.BeginInit();
            repositoryItemImageComboBoxEditReplicaRole.SmallImages = Global.ImageList;
            rows = RepositoryGenerator.GenerateImageItemsForEnum(typeof(EnumAvailabilityReplicaRole), isDisabledEditor);
            repositoryItemImageComboBoxEditReplicaRole.Items.AddRange(rows);
            _repositoryGenerator.RegisterCustomEditor(typeof(EnumAvailabilityReplicaRole), repositoryItemImageComboBoxEditReplicaRole, false);
            repositoryItemImageComboBoxEditReplicaRole.EndInit();

            repositoryItemImageComboBoxFailoverMode.BeginInit();
            rows = RepositoryGenerator.GenerateImageItemsForEnum(typeof(EnumAvailabilityFailover), isDisabledEditor);
            repositoryItemImageComboBoxFailoverMode.Items.AddRange(rows);
            _repositoryGenerator.RegisterCustomEditor(typeof(EnumAvailabilityFailover), repositoryItemImageComboBoxFailoverMode, false);
            repositoryItemImageComboBoxFailoverMode.EndInit();


            _toadTreeList.BeginUpdate();

            // One slot per ColumnId value; slots 0 to 4 are filled below.
            var treeListColumns = new TreeListColumn[Enum.GetValues(typeof(ColumnId)).Length];

            int visibleIndex = 0;
            var treeListColumn = new TreeListColumn();
            treeListColumn.Caption = Global.GetString(typeof(AvailabilityBrowser), "BoundData");
            // visibleIndex 0 is pre-decremented to -1, which keeps this DevExpress column hidden;
            // the column still holds each row's TreeNodeBoundData.
            treeListColumn.VisibleIndex = --visibleIndex;
            treeListColumns[0] = treeListColumn;

            // Reset to -1 so the pre-increments below number the visible columns 0, 1, 2 and 3.
            visibleIndex = -1;
            treeListColumn = new TreeListColumn();
            treeListColumn.Caption = Global.GetString(typeof(AvailabilityBrowser), "Name");
            treeListColumn.VisibleIndex = ++visibleIndex;
            treeListColumns[1] = treeListColumn;

            treeListColumn = new TreeListColumn();
            treeListColumn.Caption = Global.GetString(typeof(AvailabilityBrowser), "Replica Role");
            treeListColumn.ColumnEdit = _repositoryGenerator.RepositoryItem(typeof(EnumAvailabilityReplicaRole));
            treeListColumn.VisibleIndex = ++visibleIndex;
            treeListColumns[2] = treeListColumn;

            treeListColumn = new TreeListColumn();
            treeListColumn.Caption = Global.GetString(typeof(AvailabilityBrowser), "Syncronization Healh");
            treeListColumn.ColumnEdit = _repositoryGenerator.RepositoryItem(typeof(EnumAvailabilityHealthState));
            treeListColumn.VisibleIndex = ++visibleIndex;
            treeListColumns[3] = treeListColumn;

            treeListColumn = new TreeListColumn();
            treeListColumn.Caption = Global.GetString(typeof(AvailabilityBrowser), "Failover Mode");
            treeListColumn.ColumnEdit = _repositoryGenerator.RepositoryItem(typeof(EnumAvailabilityFailover));
            treeListColumn.VisibleIndex = ++visibleIndex;
            treeListColumns[4] = treeListColumn;

            // All columns are added in one batch between BeginUpdate and EndUpdate, so the tree
            // lays out only once.
            _toadTreeList.Columns.AddRange(treeListColumns);
            _toadTreeList.EndUpdate();
        }

        protected override void TrlUpdated(object sender, EventArgs eventArgs)
        {
            var rootData = RootData;
            // IsFilled records whether a root object existed before this call. On the first call
            // Object is null, so the root's children are requested; on later calls the loaded tree
            // is refreshed instead.
            rootData.IsFilled = rootData.Object != null;
            rootData.Object = (ITrlObject)this.Trl;

            if (rootData.IsFilled)
            {
                RefreshData();
                return;
            }

            UpdateChildren((ITrlObject)this.Trl);
        }

        private void OnBeforeExpand(object sender, BeforeExpandEventArgs beforeExpandEventArgs)
        {
            // Requests the children of the expanding node's own TRL object; if that list is cached
            // and still loading, nothing new is requested.
            UpdateChildren(beforeExpandEventArgs.Node.BoundData(this).Object);
        }

        private void UpdateChildren(ITrlObject itrlObject)
        {
            // The child list is the first item of the object's own list, as GetChildrenList takes
            // it.
            var itrlUpdate = (ITrlUpdate)GetChildrenList(itrlObject);

            // GetChildrenList has already run; on a disposing control only the load request is
            // skipped.
            if (this.IsNotDisposingOrDisposed())
            {
                var trlReadOnlyParser = itrlObject.Parser.AsReadOnly();

                UpdateChildren(trlReadOnlyParser, itrlUpdate);
            }
        }

        /// <summary>
        /// Starts or restarts the load of itrlUpdate. The parent's parser goes into the holder's
        /// Tag and comes back to OnTrlUpdated, which uses it to find the node that gets the rows.
        /// </summary>
        private void UpdateChildren(TrlReadOnlyParser trlReadOnlyParserParent, ITrlUpdate itrlUpdate)
        {
		    var trlReadOnlyParser = itrlUpdate.Parser.AsReadOnly();

            // Goes on when there is no entry or the last load has finished; an entry still loading
            // is left alone.
            if (!_nodeExpandingCacheCol.TryGetValue(trlReadOnlyParser, out var treeNodeBoundDataCacheUpdateExists) ||
                treeNodeBoundDataCacheUpdateExists.IsFilled)
            {
                //В кэше отсутствует TRL-объект. Необходимо заполнить его запрашиваемыми данными
                if (treeNodeBoundDataCacheUpdateExists == null)
                {
                    treeNodeBoundDataCacheUpdateExists = new NodeExpandingBoundData
                    {
                        Parser = trlReadOnlyParser,
                        IsFilled = false,
                        UpdateHolder = new TrlUpdateAndDataInfiniteHolder<AvailabilityBrowser, BaseSqlTrl, FastTable, TrlReadOnlyParser>(
                    (BaseSqlTrl) itrlUpdate)
                        {
                            Host = this,
                            TrlUpdatedHandler = OnTrlUpdated,
                            Tag = trlReadOnlyParserParent
                        }
                    };

                    treeNodeBoundDataCacheUpdateExists.UpdateHolder.Trl.BackgroundProcessing = true;

                    _nodeExpandingCacheCol.Add(treeNodeBoundDataCacheUpdateExists);
                }

                // Marked pending before the load starts, for new and reused entries alike, so a
                // repeat call sees a load in progress.
                treeNodeBoundDataCacheUpdateExists.IsFilled = false;
                FastTable fastTable = null;
                // The returned table is not used here; the rows reach the tree when the holder
                // calls OnTrlUpdated.
                treeNodeBoundDataCacheUpdateExists.UpdateHolder.InitFastTableFilled(out fastTable);
            }
		}

        /// <summary>
        /// Replaces a node's child rows with new ones, and does nothing on a disposing control.
        /// </summary>
        private void UpdateNodes(TreeListNode treeListNodeParent, IEnumerable<TreeNodeData> ietreeListNodesValues)
        {
            if (this.IsNotDisposingOrDisposed())
            {
                var treeNodeBoundData = treeListNodeParent.BoundData(this);

                // A node filled earlier has its old rows cleared first, so a later update replaces
                // the children instead of appending the same children twice.
                if (treeNodeBoundData.IsFilled && treeListNodeParent != null)
                {
                    foreach (TreeListNode treeListNodeOld in treeListNodeParent.Nodes)
                    {
                        ClearChildren(treeListNodeOld);
                    }

                    treeListNodeParent.Nodes.Clear();
                    treeNodeBoundData.IsFilled = false;
                }

                if (!treeNodeBoundData.IsFilled)
                {
                    // Appending is bracketed by an unbound load so the tree refreshes once after
                    // all rows are added.
                    _toadTreeList.BeginUnboundLoad();

                    try
                    {
                        AppendNodes(treeListNodeParent, ietreeListNodesValues);
                    }
                    finally
                    {
                        // Runs in finally because PrepareNodes is a lazy iterator: its casts run
                        // during AppendNodes, so an exception there still closes the unbound load.
                        _toadTreeList.EndUnboundLoad();
                    }
                }
            }
        }

        /// <summary>
        /// Добавление принадлежностей <c>ietreeListNodesValues</c> как дочерние к <c>treeListNodeParent</c> в представлении <c>_toadTreeList</c>
        /// </summary>
        /// <param name="treeListNodeParent">Родительский узел, к которому будут добавлены <c>ietreeListNodesValues</c></param>
        /// <param name="ietreeListNodesValues">Коллекция данных, используемых для добавления новых узлов</param>
        private void AppendNodes(TreeListNode treeListNodeParent, IEnumerable<TreeNodeData> ietreeListNodesValues)
        {
            TreeListNode treeListNodeChild;

            // Each step of this loop runs PrepareNodes for one child, so the rows are built here
            // rather than when PrepareNodes is called.
            foreach (var nodeData in ietreeListNodesValues)
            {
                treeListNodeChild = _toadTreeList.AppendNode(nodeData.ColumnValues, treeListNodeParent);

                treeListNodeChild.ImageIndex = nodeData.ImageIndex;
                treeListNodeChild.SelectImageIndex = nodeData.SelectImageIndex;
                treeListNodeChild.StateImageIndex = nodeData.StateImageIndex;
                treeListNodeChild.HasChildren = nodeData.CanHaveChild;
            }

            // Marked filled even when no rows were appended, so the next UpdateNodes clears before
            // it appends.
            treeListNodeParent.BoundData(this).IsFilled = true;
        }

        /// <summary>
        /// Удаление TRl-компонента из кэша при закрытии объекта livecache
        /// </summary>
        private void RemoveFromExpandingCache(TrlReadOnlyParser trlReadOnlyParser)
        {
            // The key must be cached, or the indexer throws KeyNotFoundException; callers check
            // Contains or take keys from the cache itself. The holder is cleared before the entry
            // is removed, and the live cache is invalidated with false, unlike the true used in
            // RefreshData.
            _nodeExpandingCacheCol[trlReadOnlyParser].UpdateHolder.Clear();
            _nodeExpandingCacheCol.Remove(trlReadOnlyParser);
            Quest.Toad.Cache.LiveCache.InvalidateCache(trlReadOnlyParser, false);
        }

        /// <summary>
        /// Static callback set as the holder's TrlUpdatedHandler. It receives the host, the loaded
        /// table, the update and the holder's Tag, which is the parent parser set in
        /// UpdateChildren.
        /// </summary>
        static void OnTrlUpdated(AvailabilityBrowser availBrowser, FastTable fastTable, ITrlUpdate itrlUpdate, TrlReadOnlyParser trlReadOnlyParserParent)
		{
			if (availBrowser.IsNotDisposingOrDisposed())
			{
				var trlReadOnlyParserUpdated = itrlUpdate.Parser.AsReadOnly();
				// Marking the entry filled first lets UpdateChildren start a new load for this
				// list later.
				availBrowser._nodeExpandingCacheCol[trlReadOnlyParserUpdated].IsFilled = true;

                //Поиск родительского объекта для данных, полученных в itrlUpdate
                TreeListNode treeListNodeParent = null;
                // FindNode also returns true with a null node when the parent parser matches the
                // control's own Trl.
                var isNodeFound = availBrowser.FindNode(trlReadOnlyParserParent, out treeListNodeParent);

                if (isNodeFound)
                {
                    // The update is cast to a list of child TRLs; its rows are built lazily inside
                    // UpdateNodes.
                    availBrowser.UpdateNodes(treeListNodeParent, PrepareNodes((ITrlList)itrlUpdate));

                    //Если обновленный объект не является корнем, необходимо привязать
                    //узел к TRL-объекту в кэше NodeExpandingCacheCol

                    bool isCurrentAndObjectTrlsEqual = TreeListFindNodeOperation.ObjectTrlsEquals(trlReadOnlyParserUpdated, availBrowser.RootData.Object);

                    if (!isCurrentAndObjectTrlsEqual)
                    {
                        // The node is stored for RefreshData, which only looks at entries that
                        // have a node.
                        availBrowser._nodeExpandingCacheCol[trlReadOnlyParserUpdated].Node = treeListNodeParent;
                    }
                }
                else
                {
                    //TRL-объект есть в кэше, но его узла уже нет в дереве.  Необходимо удалить TRL-объект из кэша
                    availBrowser.RemoveFromExpandingCache(trlReadOnlyParserUpdated);
                }
			}           
		}

        /// <summary>
        /// Yields one row per child TRL. Each child must be an ITrlImages and an
        /// AvailabilityObjectTrl; otherwise the cast throws InvalidCastException while the caller
        /// enumerates.
        /// </summary>
        private static IEnumerable<TreeNodeData> PrepareNodes(ITrlList itrlList)
        {
            int columnCount = Enum.GetValues(typeof(ColumnId)).Length;

            foreach (var trl in itrlList.GetTrls())
            {
                var trlAvailabilityImages = (ITrlImages)trl;
                var trlAvailabilityObject = (AvailabilityObjectTrl)trl;

                var columnValues = new object[columnCount];
                // Indices 0 to 4 follow the column order of InitializeTreeList. Index 0 goes to
                // the hidden column, and IsFilled false means the child has no rows yet.
                columnValues[0] = new BoundData {Object = (ITrlObject)trl, IsFilled = false};
                columnValues[1] = ((ITrlObject)trl).DisplayName;
                columnValues[2] = trlAvailabilityObject.InternalData.ReplicaRole;
                columnValues[3] = trlAvailabilityObject.InternalData.SynchState;
                columnValues[4] = trlAvailabilityObject.InternalData.Failover;
                // A child that does not implement ITrlExpandable counts as able to have children;
                // one that does follows its IsExpandable.
                var trlExpandable = trl as ITrlExpandable;

                yield return new TreeNodeData
                        {
                            ImageIndex = trlAvailabilityImages.ImageIndex,
                            SelectImageIndex = trlAvailabilityImages.SelectedImageIndex,
                            StateImageIndex = trlAvailabilityImages.StateImageIndex,
                            ColumnValues = columnValues,
                            CanHaveChild = trlExpandable == null || trlExpandable.IsExpandable
                        };
            }
        }



        /// <summary>
        /// Рекурсивная очистка дочерних узлов и удаление их TRL-объектов из кэша
        /// </summary>
        private void ClearChildren(TreeListNode treeListNode)
        {
            // Post-order: descendants are cleared, and their cache entries dropped, before this
            // node's own entry.
            foreach (TreeListNode childTreeListNode in treeListNode.Nodes)
            {
                ClearChildren(childTreeListNode);
            }

            var itrlObject = treeListNode.BoundData(this).Object;

            // Same rule as CanHaveChild. && binds tighter than ||, so this reads as "expandable
            // and IsExpandable, or not an ITrlExpandable at all".
            if (itrlObject is ITrlExpandable trlExpandable && trlExpandable.IsExpandable ||
                itrlObject is ITrlExpandable == false)
            {
                //Удаление слушателя из кэша иерархии
                var itrl = GetChildrenList(itrlObject);
                var trlReadOnlyParser = itrl.Parser.AsReadOnly();

                // A list that was never requested has no entry, and RemoveFromExpandingCache would
                // throw for it.
                if (_nodeExpandingCacheCol.Contains(trlReadOnlyParser))
                {
                    RemoveFromExpandingCache(trlReadOnlyParser);
                }
            }

            // The rows are removed only after their cache entries are gone.
            treeListNode.Nodes.Clear();
        }

        /// <summary>
        /// The child list is item 0 of the object's own list. The object must be an ITrlList whose
        /// first item is also an ITrlList, otherwise the cast or the indexing throws.
        /// </summary>
        private static ITrlList GetChildrenList(ITrlObject itrlObject)
        {
            var trlCollection = ((ITrlList) itrlObject).GetTrls();
            ITrlList itrlList = (ITrlList) trlCollection[0];
            return itrlList;
        }

        /// <summary>
        /// Called from TrlUpdated once the root has been loaded, and open to other callers.
        /// </summary>
        public void RefreshData()
        {
            //Удаляются подчиненные объекты у заполненных узлов, которые в данный момент не раскрыты
            var nodeExpandingBoundDatas =
                            _nodeExpandingCacheCol.Where(
                                                    nodeExpandingBoundData => nodeExpandingBoundData.IsFilled &&
                                                    nodeExpandingBoundData.Node != null &&
                                                    !nodeExpandingBoundData.Node.IsVisibleExpanded());

            // ToArray snapshots the query before the loop because ClearChildren removes entries
            // from _nodeExpandingCacheCol, and going on with a lazy Where over a changed
            // collection would throw.
            foreach (var nodeExpandingBoundData in nodeExpandingBoundDatas.ToArray())
            {
                // Nodes no longer in the tree are skipped.
                if (!nodeExpandingBoundData.Node.IsNodeRemoved())
                {
                    ClearChildren(nodeExpandingBoundData.Node);
                    // HasChildren true keeps the expand button, so the next expansion raises
                    // BeforeExpand and reloads; IsFilled false lets UpdateNodes append without
                    // clearing first.
                    nodeExpandingBoundData.Node.HasChildren = true;
                    nodeExpandingBoundData.Node.BoundData(this).IsFilled = false;
                }
            }

            //Обновление подчиненных данных у объектов, которые раскрыты в данный момент
            var nodeExpandingBoundDatasToClose =
                            _nodeExpandingCacheCol.Where(
                                                    nodeExpandingBoundData => nodeExpandingBoundData.IsFilled &&
                                                    nodeExpandingBoundData.Node != null &&
                                                    nodeExpandingBoundData.Node.IsVisibleExpanded());

            // Expanded nodes keep their rows until then: invalidating the live cache with true is
            // expected to set off a new update that goes back through OnTrlUpdated, which replaces them.
            foreach (var nodeExpandingBoundData in nodeExpandingBoundDatasToClose)
            {
                // true here, unlike the false that RemoveFromExpandingCache passes.
                Quest.Toad.Cache.LiveCache.InvalidateCache(nodeExpandingBoundData.Parser, true);
            }
        }

        #region IRepositoryHolder

        Quest.Toad.Grid.RepositoryGenerator IRepositoryHolder.RepositoryGenerator
		{
			get { return _repositoryGenerator; }
		}

		PersistentRepository IRepositoryHolder.Repositories
		{
			[DebuggerStepThrough]
			get { return _repositories; }
		}

		/// <summary>
		/// Always reports no current row; the void members below do nothing.
		/// </summary>
		FastRow IRepositoryHolder.GetCurrentRow()
		{
			return null;
		}

		void IRepositoryHolder.ReadLobs()
		{
		}

		void IRepositoryHolder.ReplaceCurrentEditor(RepositoryItem newRepository, bool editing)
		{
		}

		void IRepositoryHolder.SetNewEditValue(object newValue)
		{
		}

        /// <summary>
        /// Visits every node to find the one whose bound object matches itrlParser; OnTrlUpdated
        /// uses this to locate the parent for loaded rows.
        /// </summary>
        public bool FindNode(ITrlParser itrlParser, out TreeListNode treeListNodeFound)
        {
            TreeListFindNodeOperation itreeListOperation = new TreeListFindNodeOperation(itrlParser, this);
            _toadTreeList.NodesIterator.DoOperation(itreeListOperation);
            treeListNodeFound = itreeListOperation.Result;
            var isFound = treeListNodeFound != null;

            if (!isFound)
            {
                // When no node matched, it still reports found, with a null node, if the parser
                // matches the control's own Trl, the case of rows at the root level.
                isFound = TreeListFindNodeOperation.ObjectTrlsEquals(itrlParser, this.Trl);
            }

            return isFound;
        }

        #endregion

        #region ISettingsEventSink

        void ISettingsEventSink.SettingsChanged(object sender, System.EventArgs args)
        {
            // The work is queued through Global.BeginInvoke rather than run inside the
            // notification.
            Global.BeginInvoke(new Action(SettingsChanged));
        }

        void ISettingsEventSink.RevertSettings(object sender, System.EventArgs args)
        {
        }

        private void SettingsChanged()
        {
            // Makes the generated editors pick up the changed settings.
            _repositoryGenerator.UpdateSettings();
        }
        #endregion

        #region Cleanup resources
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                // Nodes are cleared before the cache entries and the generator are released.
                this._toadTreeList.ClearNodes();

                this._repositoryGenerator.Dispose();
                this._repositories = null;
                _treeNodeBoundDataRoot = null;

                // Walks backwards by index because each RemoveFromExpandingCache removes the entry
                // at the current position; counting down keeps the lower indices valid.
                for (int i = _nodeExpandingCacheCol.Count - 1; i >= 0; i--)
                {
                    var nodeExpandingBoundData = _nodeExpandingCacheCol[i];
                    RemoveFromExpandingCache(nodeExpandingBoundData.Parser);
                }

                if (components != null)
                {
                    // Releases the designer container, which owns _repositories.
                    components.Dispose();
                }
            }

            base.Dispose( disposing );
        }
		#endregion
    }
}
