/*
 * Wraps a grouping Node so lists show it by its connection name through ToString.
 */
using Quest.Toad.Grouping;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Controls
{
    class UISqlServerObject
    {
        private Node m_node;
        public Node Node { get { return m_node; } }

        public UISqlServerObject(Node Node)
        { m_node = Node; }

        public override string ToString()
        { return m_node.ConnectOptions.Name; }
    }
}
