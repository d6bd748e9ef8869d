/*
 * Builds a SecurityObjectProperties tree from the rows of a DevExpress tree list, and searches
 * ServerOrDBProperties trees of servers and databases. ConvertToObjectTree calls
 * ConvertToObjectBranch on each top node, which reads that node's row, creates one item under the
 * given parent and recurses into child nodes. LoadDatabases reads a server node's databases over a
 * connection and adds them as children that take on the server's check state. The Extract methods
 * walk ServerOrDBProperties trees depth-first: they filter by the CheckState held in
 * ItemProperties[0], or pick the first node, or every topmost node, that has a database or server
 * name. All members are static and keep no state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base.Tree;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.ScriptMachine;
using Quest.Toad.SqlServer.Doe.Common.Databases;
using Quest.Toad.SqlServer.Doe.Utils;


namespace Quest.Toad.SqlServer.Doe.SecurityMigration
{
    #pragma warning disable 1591

    public class SecurityMigrator
    {
        #region Public constants

        public const int DefaultMigrationScriptLength = 1024;

        #endregion

        #region Public static methods

        /// <summary>
        /// Creates an unparented root with no properties and an empty ID, then converts each
        /// top-level tree node beneath it. An empty tree list returns the bare root.
        /// </summary>
        public static SecurityObjectProperties ConvertToObjectTree(Quest.Toad.TreeList.ToadTreeList toadTreeList)
        {
            SecurityObjectProperties securityObjectPropertiesRoot = new SecurityObjectProperties(null, null, DBObjectIDStruct.Empty); 

            foreach (TreeListNode treeListNode in toadTreeList.Nodes)
            {
                ConvertToObjectBranch(treeListNode, securityObjectPropertiesRoot);
            }

            return securityObjectPropertiesRoot;
        }
        public static void ConvertToObjectBranch(TreeListNode treeListNode, SecurityObjectProperties securityObjectPropertiesParent)
        {
            // The node's bound record; a null record or one that is neither a DataRowView nor an
            // IList skips this node and its whole subtree.
            object objRowObject = treeListNode.TreeList.GetDataRecordByNode(treeListNode);
            if (objRowObject != null)
            {
                DataRowView dataRowViewRowObject = objRowObject as DataRowView;
                IList ilstRowObject = objRowObject as IList;

                if ((dataRowViewRowObject != null) || (ilstRowObject != null))
                {
                    // The column count comes from the list's length or the row's item array, so
                    // both record shapes are read through the same index scheme.
                    int iRowItemCount = dataRowViewRowObject == null ? ilstRowObject.Count : dataRowViewRowObject.Row.ItemArray.Length;
                    Dictionary<int, object> itemPropertiesDictionary = new Dictionary<int, object>(iRowItemCount);

                    ToadObjectType _toadObjectType = ToadObjectType.Unknown;
                    object objName = null; 
                    for (int i = 0; i < iRowItemCount; i++)
                    {
                        // Columns up to ItemDBName are copied by index into the dictionary; the
                        // object type and parent name columns are pulled out on their own, and any
                        // other column is dropped.
                        if (i <= (int)DBObjectItemFieldsIndex.ItemDBName)
                        {
                            itemPropertiesDictionary.Add(i, dataRowViewRowObject == null ? ilstRowObject[i] : dataRowViewRowObject[i]);
                        }
                        else
                            if (i == (int)DBObjectItemFieldsIndex.ItemObjectType)
                            {
                                _toadObjectType = (ToadObjectType)(dataRowViewRowObject == null ? ilstRowObject[(int)DBObjectItemFieldsIndex.ItemObjectType] : dataRowViewRowObject[(int)DBObjectItemFieldsIndex.ItemObjectType]);
                            }
                            else
                                if (i == (int)DBObjectItemFieldsIndex.ItemDBNameParent)
                                {
                                    objName = dataRowViewRowObject == null ? ilstRowObject[(int)DBObjectItemFieldsIndex.ItemDBNameParent] : dataRowViewRowObject[(int)DBObjectItemFieldsIndex.ItemDBNameParent];
                                }
                    }

                    // The connection name is read back from the dictionary, so its index must be
                    // one of the columns copied above or the lookup throws. A DBNull parent name
                    // becomes a null object name.
                    DBObjectIDStruct itemValues = new DBObjectIDStruct((string)itemPropertiesDictionary[(int)DBObjectItemFieldsIndex.ItemConnectionName], null, objName == System.DBNull.Value ? null : (string)objName, _toadObjectType);

                    // The new item gets the current parent, then serves as the parent for every
                    // child node converted in the loop below.
                    SecurityObjectProperties securityObjectPropertiesTree = new SecurityObjectProperties
                        (
                        securityObjectPropertiesParent,
                        itemPropertiesDictionary,
                        itemValues
                        );
                    foreach (TreeListNode treeListNodeChild in treeListNode.Nodes)
                    {
                        ConvertToObjectBranch(treeListNodeChild, securityObjectPropertiesTree);
                    }
                }
            }
        }
        public static void LoadDatabases(TreeListNode treeListNodeServer)
        {
            ServerOrDBProperties serverOrDBPropertiesServer = GetServerOrDBProperties(treeListNodeServer);
            // Loading goes ahead only when the server item has exactly one child and that child's
            // database name equals the fixed string below; otherwise the node is left as it is.
            if (serverOrDBPropertiesServer.ChildrenItems != null && serverOrDBPropertiesServer.ChildrenItems.Count == 1)
            {
                DBObjectIDStruct dbObjectIDStructServer = serverOrDBPropertiesServer.ChildrenItems[0].ItemValue;
                if (dbObjectIDStructServer.DatabaseName == "B8744347772F4dc3A44BC8EE92D4F613")
                {
                    // Updates are suspended while children are swapped; the finally block
                    // refreshes the data source, expands the node and calls EndUpdate even if
                    // loading throws.
                    treeListNodeServer.TreeList.BeginUpdate();
                    try
                    {
                        // The existing single child is removed before the loaded databases are
                        // added, so it is not kept next to them.
                        serverOrDBPropertiesServer.ChildrenItems.Clear();

                        bool bIsNewConnection;

                        IConnection connection = DatabaseObjectsLoader.FindAndOpenConnection(serverOrDBPropertiesServer, false, false, out bIsNewConnection);
                        if (connection != null)
                        {
                            List<DBObjectIDStruct> ilstDatabaseNames =
                                DatabaseObjectsLoader.GetDatabaseObjects(connection, null, ToadObjectType.Database, null, false);
                            // The server's check state is passed down only when it is Checked; an
                            // Indeterminate or Unchecked server gives Unchecked databases. For
                            // example, a half-checked server yields all its databases unchecked.
                            CheckState checkStateAll = (CheckState)serverOrDBPropertiesServer.ItemProperties[0];

                            foreach (DBObjectIDStruct _dbNameItem in ilstDatabaseNames)
                            {
                                new ServerOrDBProperties(serverOrDBPropertiesServer, _dbNameItem.ObjectName, dbObjectIDStructServer.ServerName, _dbNameItem.ObjectName, checkStateAll == CheckState.Checked ? CheckState.Checked : CheckState.Unchecked, null, null, false);
                            }
                        }
                    }
                    finally
                    {
                        treeListNodeServer.TreeList.RefreshDataSource();
                        treeListNodeServer.Expanded = true;

                        treeListNodeServer.TreeList.EndUpdate();
                    }
                }
            }

        }

        /// <summary>
        /// Returns null when the node has no record or its record is not a BaseVirtualTreeListData;
        /// a TreeItem of another type makes the cast throw InvalidCastException.
        /// </summary>
        public static ServerOrDBProperties GetServerOrDBProperties(TreeListNode treeListNode)
        {
            ServerOrDBProperties serverOrDBProperties = null;

            object objRowObject = treeListNode.TreeList.GetDataRecordByNode(treeListNode);
            if (objRowObject != null)
            {

                BaseVirtualTreeListData<DBObjectIDStruct, object> virtualTreeListData = objRowObject as BaseVirtualTreeListData<DBObjectIDStruct, object>;
                if (virtualTreeListData != null)
                {
                    serverOrDBProperties = (ServerOrDBProperties)virtualTreeListData.TreeItem;
                }
            }
            return serverOrDBProperties;
        }

        /// <summary>
        /// The copied root is created with no parent whatever its own check state, then only
        /// checked or indeterminate branches are copied beneath it.
        /// </summary>
        public static ServerOrDBProperties ExtractTreeObjectsChecked(ServerOrDBProperties serverOrDBProperties)
        {
            ServerOrDBProperties serverOrDBPropertiesCheckedRoot = new ServerOrDBProperties(null, serverOrDBProperties.ItemProperties, serverOrDBProperties.ItemValue);

            foreach (BaseTreeItem<DBObjectIDStruct, object> child in serverOrDBProperties.ChildrenItems)
            {
                ExtractObjectsChecked((ServerOrDBProperties)child, serverOrDBPropertiesCheckedRoot);
            }

            return serverOrDBPropertiesCheckedRoot;
        }

        /// <summary>
        /// Pre-order search for the first node whose state is not Unchecked; a node with no
        /// ItemProperties counts as unchecked and is searched through. Once a node matches, its
        /// children are not examined, and null is returned if nothing matches.
        /// </summary>
        public static ServerOrDBProperties ExtractFirstObjectChecked(ServerOrDBProperties serverOrDBProperties)
        {
            ServerOrDBProperties serverOrDBPropertiesChecked = null;

            CheckState checkState = CheckState.Unchecked;
            if (serverOrDBProperties.ItemProperties != null)
            {
                checkState = (CheckState)serverOrDBProperties.ItemProperties[0];
            }

            if (checkState == CheckState.Unchecked)
            {
                foreach (BaseTreeItem<DBObjectIDStruct, object> child in serverOrDBProperties.ChildrenItems)
                {
                    serverOrDBPropertiesChecked = ExtractFirstObjectChecked((ServerOrDBProperties)child);
                    if (serverOrDBPropertiesChecked != null)
                    {
                        break;
                    }
                }
            }
            else
            {
                serverOrDBPropertiesChecked = serverOrDBProperties;
            }

            return serverOrDBPropertiesChecked;
        }

        /// <summary>
        /// An Unchecked node drops its entire subtree, even checked descendants. ItemProperties
        /// must be non-null here, unlike in ExtractFirstObjectChecked.
        /// </summary>
        public static void ExtractObjectsChecked(ServerOrDBProperties serverOrDBProperties, ServerOrDBProperties serverOrDBPropertiesCheckedParent)
        {
            CheckState checkState = (CheckState)serverOrDBProperties.ItemProperties[0];

            if (checkState != CheckState.Unchecked)
            {
                // The copy shares the source node's properties and value and is made the parent
                // for the recursive copy of its children.
                ServerOrDBProperties serverOrDBPropertiesChecked = new ServerOrDBProperties(serverOrDBPropertiesCheckedParent, serverOrDBProperties.ItemProperties, serverOrDBProperties.ItemValue);

                foreach (BaseTreeItem<DBObjectIDStruct, object> child in serverOrDBProperties.ChildrenItems)
                {
                    ExtractObjectsChecked((ServerOrDBProperties)child, serverOrDBPropertiesChecked);
                }
            }
        }

        /// <summary>
        /// Returns the first node, in pre-order, with a non-empty database name, without descending
        /// below it; null if none has one.
        /// </summary>
        public static ServerOrDBProperties ExtractFirstDBName(ServerOrDBProperties serverOrDBProperties)
        {
            ServerOrDBProperties serverOrDBPropertiesChecked = null;

            if (string.IsNullOrEmpty(serverOrDBProperties.ItemValue.DatabaseName))
            {
                foreach (BaseTreeItem<DBObjectIDStruct, object> child in serverOrDBProperties.ChildrenItems)
                {
                    serverOrDBPropertiesChecked = ExtractFirstDBName((ServerOrDBProperties)child);
                    if (serverOrDBPropertiesChecked != null)
                    {
                        break;
                    }
                }
            }
            else
            {
                serverOrDBPropertiesChecked = serverOrDBProperties;
            }

            return serverOrDBPropertiesChecked;
        }
        /// <summary>
        /// Same search as ExtractFirstDBName but keyed on the server name.
        /// </summary>
        public static ServerOrDBProperties ExtractFirstServerName(ServerOrDBProperties serverOrDBProperties)
        {
            ServerOrDBProperties serverOrDBPropertiesChecked = null;

            if (string.IsNullOrEmpty(serverOrDBProperties.ItemValue.ServerName))
            {
                foreach (BaseTreeItem<DBObjectIDStruct, object> child in serverOrDBProperties.ChildrenItems)
                {
                    serverOrDBPropertiesChecked = ExtractFirstServerName((ServerOrDBProperties)child);
                    if (serverOrDBPropertiesChecked != null)
                    {
                        break;
                    }
                }
            }
            else
            {
                serverOrDBPropertiesChecked = serverOrDBProperties;
            }

            return serverOrDBPropertiesChecked;
        }
        /// <summary>
        /// Appends the name of each topmost node with a database name, in tree order, without
        /// clearing the list or removing duplicates. For a server holding databases A and B the
        /// list receives "A" then "B".
        /// </summary>
        public static void ExtractDBNames(ServerOrDBProperties serverOrDBProperties, IList<string> ilstsDatabaseNames)
        {
            if (string.IsNullOrEmpty(serverOrDBProperties.ItemValue.DatabaseName))
            {
                foreach (BaseTreeItem<DBObjectIDStruct, object> child in serverOrDBProperties.ChildrenItems)
                {
                    ExtractDBNames((ServerOrDBProperties)child, ilstsDatabaseNames);
                }
            }
            else
            {
                ilstsDatabaseNames.Add(serverOrDBProperties.ItemValue.DatabaseName);
            }
        }
        #endregion
    }
    #pragma warning restore 1591
}
