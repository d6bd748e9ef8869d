// Stand-in for the host IDE's connection grouping tree: saved connections (their connect options) in named groups.
using System;
using System.Collections;
using System.Collections.Generic;
using Quest.Toad.ConnectionManager;

namespace Quest.Toad.Grouping
{
	/// <summary>A node of the connection tree: a saved connection (its connect options) or a group of nodes.</summary>
	public class Node : IEnumerable<Node>
	{
		private readonly List<Node> _children = new List<Node>();
		private Node _parent;

		public Node(string name, ConnectMediator connectOptions)
		{
			Name = name;
			ConnectOptions = connectOptions;
		}

		public string Name { get; set; }

		/// <summary>The connect options of a connection node; null for a group.</summary>
		public ConnectMediator ConnectOptions { get; set; }

		public Node Parent
		{
			get { return _parent; }
		}

		public IList<Node> Children
		{
			get { return _children; }
		}

		/// <summary>The names from the root to this node, joined by '\'.</summary>
		public string FullPath
		{
			get { return _parent == null || _parent._parent == null && string.IsNullOrEmpty(_parent.Name) ? Name : _parent.FullPath + "\\" + Name; }
		}

		public void Add(Node child)
		{
			if (child == null) return;
			if (child._parent != null) child._parent._children.Remove(child);
			child._parent = this;
			_children.Add(child);
		}

		public bool Remove(Node child)
		{
			if (child == null || !_children.Remove(child)) return false;
			child._parent = null;
			return true;
		}

		/// <summary>This node and all below it, depth first.</summary>
		public IEnumerable<Node> Descendants()
		{
			foreach (Node child in _children)
			{
				yield return child;
				foreach (Node below in child.Descendants()) yield return below;
			}
		}

		public IEnumerator<Node> GetEnumerator()
		{
			return _children.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>A list of nodes.</summary>
	public class NodeCollection : List<Node>
	{
		public NodeCollection()
		{
		}

		public NodeCollection(IEnumerable<Node> nodes)
			: base(nodes)
		{
		}
	}
}
