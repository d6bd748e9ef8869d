/*
 * Adds the server groups and connections read from a connection's CMS lists beneath that
 * connection in the connection tree, once per connection. ShowChildConnections marks the
 * connection's options, builds tree nodes first for the groups and then for the connections, and
 * mirrors those nodes into hierarchy nodes through AddChildConnectionNodesByTreeNodes and
 * CreateChildConnectMediator. It then signals the new nodes. IdleDelegate_EnableChildConnections
 * shares the IsCMSConnectionsInitialized marker and enables the command only while that marker is
 * absent. Rows carry -1 in their NodeId column until a tree node is made for them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Quest.FastData;
using Quest.FastData.Linq;
using Quest.Toad.ActionManagement;
using Quest.Toad.ConnectionManager;
using Quest.Toad.Db;
using Quest.Toad.Grouping;
using Quest.Toad.Notification;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Trl.CMServer;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.ConnectionManager
{
    public static class SSConnectionUIUtils
    {
        //-----
        public const int CMSConnecttionsDataHierarcyRootIDValue = 1;
        //-----
        public static void ShowChildConnections(object sender, ItemClickEventArgs e)
        {
            // Nothing happens unless the clicked item has an action entry, and that entry's
            // Instance is cast to ConnectionControl.
            UIActionEntry actionEntry = UIActionEntry.GetUIActionEntry(e.Item);
            if(actionEntry != null)
            {
                using(new Busy())
                {
                    ConnectionControl connectionControl = (ConnectionControl)actionEntry.Instance;
                    Quest.Toad.Db.IConnection conn = connectionControl.Connection;
                    // The marker key is added below with a null value, so only its presence
                    // counts. Once it is set, later clicks skip the load and the idle handler
                    // disables the command, even when both lists turn out to be empty.
                    ConnectMediator connParent = (ConnectMediator)conn.ConnectOptions;
                    //-----
                    if(!connParent.ExtraParameters.ContainsKey(Quest.Toad.Db.Connection.IsCMSConnectionsInitialized))
                    {
                        //-----
                        connParent.ExtraParameters[Quest.Toad.Db.Connection.IsCMSConnectionsInitialized] = null;
                        //-----
                        Quest.Toad.Grouping.Node nodeLocationParent = Quest.Toad.ConnectionManager.ConnectionHierarchy.Instance.Find(connParent);
                        //-----
                        CMSGroupListTrl groupListTrl = CMSGroupListTrl.GetTrl(conn);
                        // The synthetic root group row and the node ids below are written into
                        // these copies.
                        FastTable ftGroup = groupListTrl.FastTable.Copy();
                        //-----
                        CMSConnectionListTrl connListTrl = CMSConnectionListTrl.GetTrl(conn);
                        FastTable ftConnection = connListTrl.FastTable.Copy();
                        //-----
                        if((ftGroup.Rows.Count > 0) || (ftConnection.Rows.Count > 0))
                        {
                            //-----
                            int nGroupIdIndex = ftGroup.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Id);
                            int nGroupParentIdIndex = ftGroup.Columns.IndexOf(ConstStrings.SqlTrlColumnName_ParentId);
                            // The NodeId column holds the tree node id made for each row, with -1
                            // meaning that no node exists yet.
                            int nGroupTreeNodeIdIndex = ftGroup.Columns.IndexOf(ConstStrings.SqlTrlColumnName_NodeId);
                            //-----
                            int nConnParentGroupIdIndex = ftConnection.Columns.IndexOf(ConstStrings.SqlTrlColumnName_ParentId);
                            int nConnTreeNodeIdIndex = ftConnection.Columns.IndexOf(ConstStrings.SqlTrlColumnName_NodeId);
                            //-----
                            int nGroupRootId = CMSConnecttionsDataHierarcyRootIDValue;
                            // The root group gets id 1 and parent id 0. The parent id 0 goes to
                            // BuildTreeBranch together with the tree node id of the parent
                            // connection.
                            int nGroupRootParentId = nGroupRootId - 1;
                            //-----
                            // group root
                            object[] rgoRow = new object[ftGroup.Columns.Count];
                            rgoRow[nGroupIdIndex] = nGroupRootId;
                            rgoRow[nGroupParentIdIndex] = nGroupRootParentId;
                            rgoRow[ftGroup.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Name)] = Global.GetString(typeof(SSConnectionUIUtils), "CMS Connections");
                            rgoRow[ftGroup.Columns.IndexOf(ConstStrings.SqlTrlColumnName_Description)] = Global.GetString(typeof(SSConnectionUIUtils), "Central Management Server Connections");
                            // The root row is added with the localized name and description set
                            // above, and its other columns are left null.
                            ftGroup.AddRowAccepted(rgoRow);
                            //-----
                            // TreeNodeIds
                            foreach (IFastRow ifastRowGroup in ftGroup)
                                ifastRowGroup[nGroupTreeNodeIdIndex] = -1;
                            DevExpress.XtraTreeList.TreeList treeListConnections = connectionControl.ConnectionTree;
                            // This node shows the parent connection; the group branch and any
                            // connection without a group are attached under it.
                            TreeListNode treeListNodeNearestConnParent = ConnectionFormUtils.FindTreeNode(treeListConnections.Nodes, nodeLocationParent);
                            //-----
                            treeListConnections.BeginUpdate();
                            // EndUpdate sits in the finally so the tree is released from update
                            // mode even if building throws.
                            try
                            {
                                //-----
                                // Add Group hierarcy
                                ConnectionFormUtils.BuildTreeBranch(treeListConnections, ftGroup, nGroupIdIndex, nGroupParentIdIndex,
                                        treeListNodeNearestConnParent.Id, nGroupRootParentId, nGroupTreeNodeIdIndex
                                    );
                                //-----
                                // Add Connects
                                Action<IFastRow, int> addConnectAction =
                                    delegate(IFastRow ifastRowPar, int nTreeNodeIdPar)
                                    {
                                        //-----
                                        TreeListNode treeListNodeConn = treeListConnections.AppendNode(null, nTreeNodeIdPar);
                                        // The row keeps the id of its new tree node, and the
                                        // node's Tag keeps the row, which
                                        // AddChildConnectionNodesByTreeNodes reads back later.
                                        ifastRowPar[nConnTreeNodeIdIndex] = treeListNodeConn.Id;
                                        treeListNodeConn.Tag = ifastRowPar;
                                        //-----
                                        return;
                                        //-----
                                    };
                                //-----
                                foreach (IFastRow ifastRowConn in ftConnection)
                                    ifastRowConn[nConnTreeNodeIdIndex] = -1;
                                //-----
                                EnumerableFastRowCollection<FastRow> enumrblFTGroup = ftGroup.AsEnumerable();
                                EnumerableFastRowCollection<FastRow> enumrblFTConn = ftConnection.AsEnumerable();
                                // Inner join on group id: a connection whose parent id matches no
                                // group gets no node in this pass. The ids are read as the int
                                // columns hold them, so a null value throws.
                                var xj = enumrblFTGroup.Join(enumrblFTConn, ifastRowGroup => (int)ifastRowGroup[nGroupIdIndex],
                                        ifastRowConn => (int)ifastRowConn[nConnParentGroupIdIndex],
                                        (ifastRowGroup, ifastRowConn) => new {Row = ifastRowConn, GroupId = (int)ifastRowGroup[nGroupTreeNodeIdIndex] }
                                    );
                                // GroupId is read from the group's NodeId column after
                                // BuildTreeBranch, which was given that column index. For example,
                                // a connection whose parent id is 3 is appended under the tree
                                // node made for group 3.
                                foreach (var ifastRowAnon in xj)
                                {
                                    addConnectAction(ifastRowAnon.Row, ifastRowAnon.GroupId);
                                }
                                //-----
                                foreach (IFastRow ifastRowGroup in ftGroup)
                                    ifastRowGroup[nGroupTreeNodeIdIndex] = -1;
                                // Group rows were reset to -1 just above, so in
                                // AddChildConnectionNodesByTreeNodes a negative NodeId marks a
                                // group and a non-negative one marks a connection. Connections
                                // still at -1 matched no group and go directly under the parent
                                // connection's node.
                                foreach (IFastRow ifastRowConn in ftConnection)
                                {
                                    if ((int)ifastRowConn[nConnTreeNodeIdIndex] < 0)
                                        addConnectAction(ifastRowConn, treeListNodeNearestConnParent.Id);
                                }
                                //-----
                                AddChildConnectionNodesByTreeNodes((ConnListNode)nodeLocationParent, treeListNodeNearestConnParent.Nodes);
                                // With true, only this control is told about each new node, as a
                                // Modified event, and the node is selected there.
                                SignalAboutChildConnectionNodes((ConnListNode)nodeLocationParent, HierarchyNodeAction.Added, true, connectionControl);
                                //-----
                                // Suppress SignalAdded to the connectionControl that has just been processed
                                NotificationManager.RemoveSubscriber(connectionControl);
                                try
                                {
                                    // The hierarchy-wide SignalAdded then runs for every new node
                                    // and reaches the remaining subscribers.
                                    SignalAboutChildConnectionNodes((ConnListNode)nodeLocationParent, HierarchyNodeAction.Added, false, null);
                                }
                                finally
                                {
                                    // Restore suppressed SignalAdded to the connectionControl that has just been processed
                                    NotificationManager.AddSubscriber(connectionControl);
                                }
                                // The parent connection is selected again after the per-node
                                // selections made above.
                                connectionControl.SelectTreeNode(connParent);
                            }
                            finally
                            {
                                treeListConnections.EndUpdate();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on idle. It enables the command only for a ConnectionControl whose options lack the
        /// marker; a missing action entry or another instance type leaves the command disabled.
        /// </summary>
        public static void IdleDelegate_EnableChildConnections(BarItem item)
        {
            //-----
            bool bEnable = false;
            UIActionEntry actionEntry = UIActionEntry.GetUIActionEntry(item);
            if(actionEntry != null)
            {
                ConnectionControl connectionControl = actionEntry.Instance as ConnectionControl;
                if(connectionControl != null)
                {
                    IDictionary<string, string> dictExtraParameters = connectionControl.Connection.ConnectOptions.ExtraParameters;
                    bEnable = !dictExtraParameters.ContainsKey(Quest.Toad.Db.Connection.IsCMSConnectionsInitialized);
                }
            }
            item.Enabled = bEnable;
            return;
            //-----
        }
        
        /// <summary>
        /// Walks the tree nodes depth-first and creates one hierarchy node for each. Each Tag must
        /// be the IFastRow stored when the node was appended, or the cast throws.
        /// </summary>
        private static void AddChildConnectionNodesByTreeNodes(ConnListNode connListNodeParent, TreeListNodes treeListNodes)
        {
            //-----
            foreach(TreeListNode treeListNode in treeListNodes)
            {
                //------
                IFastRow ifastRow = (IFastRow)treeListNode.Tag;
                // The sign of NodeId tells a group (-1) from a connection (its tree node id).
                // Groups pass no server name, and connections pass no description.
                bool bIsGroup = ((int)ifastRow[ConstStrings.SqlTrlColumnName_NodeId] < 0);
                //------
                ConnectMediator connMediatorChild = CreateChildConnectMediator(connListNodeParent, 
                        (string)ifastRow[ConstStrings.SqlTrlColumnName_Name],
                        (bIsGroup ? null : (string)ifastRow[ConstStrings.SqlTrlColumnName_ServerName]),
                        bIsGroup,
                        (bIsGroup ? (string)ifastRow[ConstStrings.SqlTrlColumnName_Description] : null)
                    );
                Node childNode = ConnectionFormUtils.AddChildTreeNode(connListNodeParent, treeListNode, connMediatorChild, bIsGroup);
                childNode.ConnectOptions.Category = null;
                //-----
                ConnListNode childConnListNode = childNode as ConnListNode;
                // Only a child that comes back as a ConnListNode gets the nodes under this tree
                // node mirrored into it.
                if(childConnListNode != null)
                    AddChildConnectionNodesByTreeNodes(childConnListNode, treeListNode.Nodes);
                //-----
            }
            return;
            //-----
        }

        /// <summary>
        /// Starts from the parent node's options and overrides them: the child cannot be
        /// configured, uses a custom name, has no saved password and no auto-connect, and has no
        /// user name or database. Groups get no host and an optional description; connections get
        /// the server name and Windows authentication.
        /// </summary>
        private static ConnectMediator CreateChildConnectMediator(ConnListNode connListNodeTemplate, 
                String sConnectionName, String sHostName, bool bIsGroup, String sGroupDescription)
        {
            //-----
            ConnectMediator connMediatorChild = null;
            //-----
            connMediatorChild = ConnectMediator.CreateInstance(connListNodeTemplate.ConnectOptions);
            connMediatorChild.AllowConfigure = false;
            connMediatorChild.UseCustomName = true;
            connMediatorChild.Name = sConnectionName;
            //-----
            connMediatorChild.SavePassword = false;
            connMediatorChild.AutoConnect = false;
            // Clears the copied marker so each child server can load its own CMS connections, and
            // the copied description, so a child has only its own.
            connMediatorChild.ExtraParameters.Remove(Quest.Toad.Db.Connection.IsCMSConnectionsInitialized);
            connMediatorChild.ExtraParameters.Remove(Quest.Toad.Db.Connection.NodeDescription);
            //-----
            if(bIsGroup)
            {
                // A null or empty description adds no entry. Add cannot meet an existing key here
                // because that key was removed above.
                if(!String.IsNullOrEmpty(sGroupDescription))
                    connMediatorChild.ExtraParameters.Add(Quest.Toad.Db.Connection.NodeDescription, sGroupDescription);
                //-----
                connMediatorChild.HostName = null;
            }
            else
            {
                connMediatorChild.WindowsAuthentication = true;
                connMediatorChild.HostName = sHostName;
            }
            //-----
            connMediatorChild.UserName = null;
            connMediatorChild.Database = null;
            //-----
            return connMediatorChild;
            //-----
        }

        /// <summary>
        /// Visits every node under connListNode depth-first. With bEmulateForThisOnly true, each
        /// node goes only to the given control as a Modified event, and for Added it is also
        /// selected there. Otherwise the matching global hierarchy signal is raised, and the
        /// control argument is not used.
        /// </summary>
        private static void SignalAboutChildConnectionNodes(ConnListNode connListNode,
                HierarchyNodeAction hierarchyNodeAction, bool bEmulateForThisOnly, ConnectionControl connectionControl)
        {
            //-----

            ConnectHierarchyEventArgs e = null;
            foreach (Node node in connListNode)
            {
                // Signal for the appropriate formConnection only
                e = bEmulateForThisOnly ? new ConnectHierarchyEventArgs(node, HierarchyNodeAction.Modified) : null;
                //-----
                switch (hierarchyNodeAction)
                {
                    case HierarchyNodeAction.Modified:
                        if (e != null)
                            connectionControl.ConnectionModifiedHandler(connectionControl, e);
                        else
                            Global.ConnHierarchy.SignalModified(node);
                        break;

                    case HierarchyNodeAction.Added:
                        if (e != null)
                        {
                            connectionControl.ConnectionModifiedHandler(connectionControl, e);
                            connectionControl.SelectTreeNode(node.ConnectOptions);
                        }
                        else
                            Global.ConnHierarchy.SignalAdded(node);
                        break;

                    default:
                        // Any action other than Modified or Added throws at the first node, but an
                        // empty connListNode throws nothing.
                        throw new InvalidEnumArgumentException("hierarchyNodeAction", (int)hierarchyNodeAction, typeof(HierarchyNodeAction));
                }
                ConnListNode childConnListNode = node as ConnListNode;
                if (childConnListNode != null)
                    SignalAboutChildConnectionNodes(childConnListNode, hierarchyNodeAction, bEmulateForThisOnly, connectionControl);
            }
            //-----
            return;
            //-----
        }
    }
}
