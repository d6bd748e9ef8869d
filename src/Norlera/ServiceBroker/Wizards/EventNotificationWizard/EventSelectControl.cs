using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.ServiceBroker;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.EventNotificationWizard
{
    /// <summary>
    /// Shows the event types a notification can subscribe to as a tree of groups and events with
    /// check boxes. Checking a group checks all its events; the selection is the checked groups
    /// and events not covered by a checked group.
    /// </summary>
    public partial class EventSelectControl : Quest.Toad.Controls.BaseUserControl
    {
        /// <summary>
        /// Set while checks are propagated, so the propagation does not raise SelectionChanged for
        /// every node it touches.
        /// </summary>
        private bool _updating;

        public EventSelectControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised when the user checks or unchecks an event.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Fills the tree with the event types of the scope. The database of the trl is the one
        /// named in its locator's Schema part.
        /// </summary>
        public void Init(ITrl trl, EnumScopeType scopeType, List<string> events)
        {
            string database = trl.Parser.Schema;
            // Server-level notifications carry no database; the event types are read in master.
            if (string.IsNullOrEmpty(database))
            {
                database = "master";
            }
            Init(trl.Connection, database, scopeType, events);
        }

        /// <summary>
        /// Fills the tree with the event types of the scope and checks the given events.
        /// </summary>
        public void Init(IConnection connection, string database, EnumScopeType scopeType, List<string> events)
        {
            EventTypesTrl eventTypesTrl = EventTypesTrl.GetTrl(connection, database);

            List<Tuple<string, int, int>> eventTypes;
            switch (scopeType)
            {
                case EnumScopeType.QUEUE:
                    eventTypes = eventTypesTrl.GetQueueEvents();
                    break;
                case EnumScopeType.DATABASE:
                    eventTypes = eventTypesTrl.GetDatabaseDDLEvents();
                    break;
                default:
                    eventTypes = eventTypesTrl.GetAllEvents();
                    break;
            }

            _updating = true;
            treeEvents.BeginUpdate();
            try
            {
                treeEvents.Nodes.Clear();
                FillTree(eventTypes);

                if (events != null)
                {
                    foreach (string eventName in events)
                    {
                        TreeNode node = FindNode(treeEvents.Nodes, eventName);
                        if (node != null)
                        {
                            node.Checked = true;
                            SetChildrenChecked(node, true);
                            node.EnsureVisible();
                        }
                    }
                }
            }
            finally
            {
                treeEvents.EndUpdate();
                _updating = false;
            }
        }

        /// <summary>
        /// Returns the checked events; a checked group stands for all its events, so these are not
        /// listed again.
        /// </summary>
        public List<string> GetSelectedEvents()
        {
            List<string> result = new List<string>();
            CollectSelected(treeEvents.Nodes, result);
            return result;
        }

        /// <summary>
        /// Builds the tree from (name, type, parent type) triples; an event whose parent is not in
        /// the list is a root.
        /// </summary>
        private void FillTree(List<Tuple<string, int, int>> eventTypes)
        {
            Dictionary<int, TreeNode> nodes = new Dictionary<int, TreeNode>();
            foreach (Tuple<string, int, int> eventType in eventTypes)
            {
                if (!nodes.ContainsKey(eventType.Item2))
                {
                    TreeNode node = new TreeNode(eventType.Item1);
                    node.Name = eventType.Item1;
                    node.Tag = eventType;
                    nodes.Add(eventType.Item2, node);
                }
            }

            List<TreeNode> roots = new List<TreeNode>();
            foreach (Tuple<string, int, int> eventType in eventTypes)
            {
                TreeNode node = nodes[eventType.Item2];
                if (node.Parent != null || roots.Contains(node))
                {
                    continue;
                }

                TreeNode parent;
                if (eventType.Item3 != int.MinValue && eventType.Item3 != eventType.Item2 && nodes.TryGetValue(eventType.Item3, out parent))
                {
                    parent.Nodes.Add(node);
                }
                else
                {
                    roots.Add(node);
                }
            }

            foreach (TreeNode root in roots)
            {
                treeEvents.Nodes.Add(root);
            }
            treeEvents.Sort();
        }

        private static TreeNode FindNode(TreeNodeCollection nodes, string eventName)
        {
            foreach (TreeNode node in nodes)
            {
                if (string.Compare(node.Name, eventName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return node;
                }
                TreeNode found = FindNode(node.Nodes, eventName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static void CollectSelected(TreeNodeCollection nodes, List<string> result)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Checked)
                {
                    result.Add(node.Name);
                }
                else
                {
                    CollectSelected(node.Nodes, result);
                }
            }
        }

        private static void SetChildrenChecked(TreeNode node, bool isChecked)
        {
            foreach (TreeNode child in node.Nodes)
            {
                child.Checked = isChecked;
                SetChildrenChecked(child, isChecked);
            }
        }

        private void TreeEventsAfterCheck(object sender, TreeViewEventArgs e)
        {
            if (_updating)
            {
                return;
            }

            _updating = true;
            try
            {
                SetChildrenChecked(e.Node, e.Node.Checked);
                // An unchecked event no longer belongs to a fully checked group.
                if (!e.Node.Checked)
                {
                    for (TreeNode parent = e.Node.Parent; parent != null; parent = parent.Parent)
                    {
                        parent.Checked = false;
                    }
                }
            }
            finally
            {
                _updating = false;
            }

            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }
    }
}
