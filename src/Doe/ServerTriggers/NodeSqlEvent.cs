/*
 * Models a tree of named events with a three-state check mark, for example a tristate checkbox
 * list. Leaves store their own flag. A parent stores nothing itself: it reads its state from its
 * children and pushes any assigned state down to every leaf beneath it. A mixed state is reported
 * as null.
 */
using System;
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Doe.ServerTriggers
{
    /// <summary>
    /// Represents a node of Event list item.
    /// </summary>
    public class NodeSqlEvent
    {
        private string _eventName;
        /// <summary>
        /// Read only while the node has no children; once children exist, Checked ignores this
        /// field.
        /// </summary>
        private bool? _checked = false;
        private List<NodeSqlEvent> _nodes = new List<NodeSqlEvent>();

        /// <summary>
        /// Initializes new instance of NodeSqlEvent class.
        /// </summary>
        /// <param name="eventName"></param>
        public NodeSqlEvent(string eventName)
        {
            _eventName = eventName;
        }

        /// <summary>
        /// Gets or sets chabged state indicator.
        /// </summary>
        public bool? Checked
        {
            get
            {
                // A leaf reports its own flag and reports false instead of null.
                if (ChildNodes.Count < 1)
                {
                    if (!_checked.HasValue)
                    {
                        return false;
                    }
                    else
                    {
                        return _checked;
                    }
                }

                // If the first child is indeterminate, the parent is too, before any combining.
                bool? check = ChildNodes[0].Checked;
                if (!check.HasValue)
                {
                    return null;
                }

                bool templateValue = ChildNodes[0].Checked.Value;
                
                bool hasChecked = ChildNodes[0].Checked.Value;

                // templateValue ends as the AND of all children and hasChecked as the OR; for
                // children true, false the result is false and true.
                foreach (NodeSqlEvent subNode in ChildNodes)
                {
                    if (!subNode.Checked.HasValue)
                    {
                        return null;
                    }

                    templateValue = templateValue && subNode.Checked.Value;
                    hasChecked = hasChecked || subNode.Checked.Value;
                }

                // AND equals OR only when every child agrees, so that shared value is returned and
                // any mix gives null.
                if (templateValue == hasChecked)
                {
                    return hasChecked;
                }
                else
                {
                    return null;
                }
            }

            set
            {
                // Assigning null is ignored, so the indeterminate state can only come from mixed
                // children.
                if (value.HasValue)
                {
                    if (ChildNodes.Count < 1)
                    {
                        _checked = value;
                    }
                    else
                    {
                        // Assignment recurses, so every descendant leaf receives the value.
                        foreach (NodeSqlEvent subnode in ChildNodes)
                        {
                            subnode.Checked = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a collection of child nodes.
        /// </summary>
        public List<NodeSqlEvent> ChildNodes
        {
            get
            {
                return _nodes;
            }
        }

        /// <summary>
        /// Gets an event name.
        /// </summary>
        public string EventName
        {
            get
            {
                return _eventName;
            }
        }
    }
}
