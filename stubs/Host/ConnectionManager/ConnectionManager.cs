// Stand-in for the host IDE's connection manager: connect options (mediators), the saved-connection tree and opening connections.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Quest.Toad.Db;
using Quest.FastData;
using Quest.Toad.Grouping;

namespace Quest.Toad.ConnectionManager
{
	/// <summary>The connect options every database type has.</summary>
	public interface IConnectMediator
	{
		string HostName { get; set; }
		bool WindowsAuthentication { get; set; }
		string UserName { get; set; }
		string Password { get; set; }
		string Database { get; set; }
	}

	/// <summary>The connect options of a saved or open connection.</summary>
	[Serializable]
	public class ConnectMediator : IConnectMediator
	{
		private Dictionary<string, string> _extraParameters = new Dictionary<string, string>();
		private string _name;

		/// <summary>A new mediator of the given type (a ConnectMediator with a parameterless constructor).</summary>
		public static ConnectMediator CreateInstance(Type mediatorType)
		{
			if (mediatorType == null || !typeof(ConnectMediator).IsAssignableFrom(mediatorType))
			{
				throw new ArgumentException("Not a connect mediator type.", "mediatorType");
			}
			return (ConnectMediator)Activator.CreateInstance(mediatorType);
		}

		/// <summary>A copy of the template's options (same type, same values).</summary>
		public static ConnectMediator CreateInstance(ConnectMediator template)
		{
			if (template == null) throw new ArgumentNullException("template");
			ConnectMediator copy = CreateInstance(template.GetType());
			copy.CopyFrom(template);
			return copy;
		}

		/// <summary>Copies every option of another mediator.</summary>
		public virtual void CopyFrom(ConnectMediator other)
		{
			foreach (System.Reflection.PropertyInfo property in GetType().GetProperties())
			{
				if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0 && property.DeclaringType.IsAssignableFrom(other.GetType()))
				{
					property.SetValue(this, property.GetValue(other, null), null);
				}
			}
			_extraParameters = new Dictionary<string, string>(other._extraParameters);
		}

		public string HostName { get; set; }
		public bool WindowsAuthentication { get; set; }

		/// <summary>The user the connection really runs as: the Windows user with Windows authentication, else UserName.</summary>
		public string TrueUserName
		{
			get { return WindowsAuthentication ? System.Environment.UserDomainName + "\\" + System.Environment.UserName : UserName; }
		}

		/// <summary>The options as XML (the saved form of the connection).</summary>
		public string Xml
		{
			get
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (System.Reflection.PropertyInfo property in GetType().GetProperties())
				{
					if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0 || property.Name == "Password") continue;
					object value = property.GetValue(this, null);
					sb.Append("<").Append(property.Name).Append(">").Append(System.Security.SecurityElement.Escape(value == null ? string.Empty : value.ToString())).Append("</").Append(property.Name).Append(">");
				}
				return sb.ToString();
			}
		}

		/// <summary>Whether two mediators connect to the same server as the same user (and, when asked, the same database).</summary>
		public virtual bool IsEqual(ConnectMediator other, bool compareDatabase)
		{
			if (other == null || other.GetType() != GetType()) return false;
			if (!string.Equals(HostName, other.HostName, System.StringComparison.OrdinalIgnoreCase)) return false;
			if (WindowsAuthentication != other.WindowsAuthentication) return false;
			if (!WindowsAuthentication && !string.Equals(UserName, other.UserName, System.StringComparison.OrdinalIgnoreCase)) return false;
			return !compareDatabase || string.Equals(Database, other.Database, System.StringComparison.OrdinalIgnoreCase);
		}
		public string UserName { get; set; }
		/// <summary>The password, encrypted.</summary>
		public string Password { get; set; }
		public string Database { get; set; }
		public bool SavePassword { get; set; }
		public bool AutoConnect { get; set; }
		public bool AllowConfigure { get; set; }
		public bool UseCustomName { get; set; }
		public bool ReadLobs { get; set; }
		public string Category { get; set; }

		/// <summary>The connection's name: the custom name, or the host and user.</summary>
		public string Name
		{
			get { return UseCustomName && !string.IsNullOrEmpty(_name) ? _name : DescriptionShort; }
			set { _name = value; }
		}

		/// <summary>"user@host" (or the host alone with Windows authentication).</summary>
		public virtual string DescriptionShort
		{
			get { return WindowsAuthentication || string.IsNullOrEmpty(UserName) ? HostName : UserName + "@" + HostName; }
		}

		/// <summary>Options the host and plug-ins keep with the connection, by name.</summary>
		public Dictionary<string, string> ExtraParameters
		{
			get { return _extraParameters; }
		}

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>The connect options of a connection of the plug-in's database type (server, instance, credentials, encryption).</summary>
	[Serializable]
	public class SqlServerConnectMediator : ConnectMediator
	{
		/// <summary>The server, with its instance name ("host\instance").</summary>
		public string FullInstanceName
		{
			get { return HostName; }
			set { HostName = value; }
		}

		/// <summary>Whether the connection is encrypted.</summary>
		public bool EncryptConnection { get; set; }
	}

	public enum HierarchyNodeAction
	{
		Added,
		Removed,
		Modified,
	}

	public class ConnectHierarchyEventArgs : EventArgs
	{
		public ConnectHierarchyEventArgs(Node node, HierarchyNodeAction action)
		{
			Node = node;
			Action = action;
		}

		public Node Node { get; private set; }
		public HierarchyNodeAction Action { get; private set; }
	}

	/// <summary>A group node of saved connections.</summary>
	public class ConnListNode : Node
	{
		public ConnListNode(string name, ConnectMediator connectOptions)
			: base(name, connectOptions)
		{
		}
	}

	/// <summary>The saved connections (a tree of nodes) and the open connections.</summary>
	public class ConnectionHierarchy
	{
		private static readonly ConnectionHierarchy s_instance = new ConnectionHierarchy();
		private readonly ConnListNode _root = new ConnListNode(string.Empty, null);
		private readonly List<Connection> _connections = new List<Connection>();
		private readonly Dictionary<Connection, ConnectMediator> _options = new Dictionary<Connection, ConnectMediator>();

		public delegate bool FindNodeDelegate<T>(ConnectMediator mediator, T source);

		/// <summary>Raised when a node is added, removed or changed.</summary>
		public event EventHandler<ConnectHierarchyEventArgs> HierarchyChanged;

		public static ConnectionHierarchy Instance
		{
			get { return s_instance; }
		}

		public ConnListNode Root
		{
			get { return _root; }
		}

		/// <summary>The open connections.</summary>
		public IList<Connection> Connections
		{
			get { return _connections; }
		}

		/// <summary>Adds an open connection (once), with its own connect options.</summary>
		public void AddConnection(Connection connection)
		{
			if (connection != null) AddConnection(connection, connection.ConnectOptions);
		}

		/// <summary>Adds an open connection (once), with the options it was opened with: the saved ones equal to them, if any.</summary>
		public void AddConnection(Connection connection, ConnectMediator options)
		{
			if (connection == null) return;
			if (!_connections.Contains(connection)) _connections.Add(connection);
			_options[connection] = ConnectionFacade.GetOwnedMediator(options);
		}

		public void RemoveConnection(Connection connection)
		{
			_connections.Remove(connection);
			_options.Remove(connection);
		}

		/// <summary>The node whose connect options are the mediator or equal to it (the same server, user and database), or null.</summary>
		public Node Find(ConnectMediator mediator)
		{
			return _root.Descendants().FirstOrDefault(n => ReferenceEquals(n.ConnectOptions, mediator) || (mediator != null && mediator.IsEqual(n.ConnectOptions, true)));
		}

		/// <summary>The connection nodes the predicate accepts for the source.</summary>
		public NodeCollection FindAll<T>(T source, FindNodeDelegate<T> predicate)
		{
			NodeCollection found = new NodeCollection();
			foreach (Node node in _root.Descendants())
			{
				if (node.ConnectOptions != null && predicate(node.ConnectOptions, source)) found.Add(node);
			}
			return found;
		}

		/// <summary>The connection nodes whose connect options are of the type.</summary>
		public NodeCollection FindAll(Type mediatorType)
		{
			return new NodeCollection(_root.Descendants().Where(n => n.ConnectOptions != null && mediatorType.IsInstanceOfType(n.ConnectOptions)));
		}

		/// <summary>The open connection of a node, or null.</summary>
		public static Connection FindConnection(Node node)
		{
			if (node == null || node.ConnectOptions == null) return null;
			foreach (KeyValuePair<Connection, ConnectMediator> pair in s_instance._options)
			{
				if (ReferenceEquals(pair.Value, node.ConnectOptions)) return pair.Key;
			}
			foreach (Connection connection in s_instance._connections)
			{
				if (ReferenceEquals(connection.ConnectOptions, node.ConnectOptions)) return connection;
			}
			return null;
		}

		public void SignalAdded(Node node)
		{
			OnChanged(node, HierarchyNodeAction.Added);
		}

		public void SignalModified(Node node)
		{
			OnChanged(node, HierarchyNodeAction.Modified);
		}

		private void OnChanged(Node node, HierarchyNodeAction action)
		{
			EventHandler<ConnectHierarchyEventArgs> handler = HierarchyChanged;
			if (handler != null) handler(this, new ConnectHierarchyEventArgs(node, action));
		}
	}

	/// <summary>Opens connections from connect options.</summary>
	public static class ConnectionFacade
	{
		private static readonly Dictionary<Type, Func<ConnectMediator, Connection>> s_factories = new Dictionary<Type, Func<ConnectMediator, Connection>>();

		/// <summary>Says how connections of a mediator type are made (by the database type's provider).</summary>
		public static void RegisterConnectionFactory(Type mediatorType, Func<ConnectMediator, Connection> factory)
		{
			lock (s_factories) s_factories[mediatorType] = factory;
		}

		/// <summary>The mediator the connection manager owns for the options: the saved one equal to them, or the options themselves.</summary>
		public static ConnectMediator GetOwnedMediator(ConnectMediator connectOptions)
		{
			if (connectOptions == null) return null;
			Node node = ConnectionHierarchy.Instance.Find(connectOptions);
			return node == null ? connectOptions : node.ConnectOptions;
		}

		/// <summary>Opens a connection with the options and adds it to the open connections.</summary>
		public static Connection NewConnection(ConnectMediator mediator, bool promptUI, bool? createDocuments, bool notify, bool silent, object tag)
		{
			if (mediator == null) throw new ArgumentNullException("mediator");
			Func<ConnectMediator, Connection> factory = null;
			lock (s_factories)
			{
				for (Type type = mediator.GetType(); type != null && factory == null; type = type.BaseType)
				{
					s_factories.TryGetValue(type, out factory);
				}
			}
			if (factory == null)
			{
				throw new InvalidOperationException("No connection provider is registered for " + mediator.GetType().Name + ".");
			}
			Connection connection = factory(mediator);
			ConnectionHierarchy.Instance.AddConnection(connection, mediator);
			return connection;
		}
	}

	/// <summary>The connection manager's window.</summary>
	public class ConnectionForm : Form
	{
		public ConnectionForm()
		{
			Text = "Connections";
		}
	}

	/// <summary>The connection manager's control: the tree of saved connections, with the selected connection.
	/// Each tree node's Tag is its hierarchy node.</summary>
	public class ConnectionControl : UserControl
	{
		private readonly DevExpress.XtraTreeList.TreeList _connectionTree = new DevExpress.XtraTreeList.TreeList();

		/// <summary>The tree of the saved connections; plug-ins add nodes to it.</summary>
		public DevExpress.XtraTreeList.TreeList ConnectionTree
		{
			get { return _connectionTree; }
		}

		/// <summary>Raised when a node of the tree was changed.</summary>
		public event EventHandler<ConnectHierarchyEventArgs> ConnectionModified;

		public ConnectionControl()
		{
			_connectionTree.Dock = DockStyle.Fill;
			_connectionTree.Columns.AddVisible("Name");
			Controls.Add(_connectionTree);
			Rebuild();
			ConnectionHierarchy.Instance.HierarchyChanged += delegate { if (!IsDisposed) Rebuild(); };
		}

		/// <summary>The open connection of the selected node.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IConnection Connection { get; set; }

		/// <summary>Tells the control a node changed.</summary>
		public void ConnectionModifiedHandler(object sender, ConnectHierarchyEventArgs e)
		{
			Rebuild();
			if (ConnectionModified != null) ConnectionModified(sender, e);
		}

		/// <summary>Selects the node of the connect options.</summary>
		public void SelectTreeNode(ConnectMediator mediator)
		{
			Node node = ConnectionHierarchy.Instance.Find(mediator);
			DevExpress.XtraTreeList.Nodes.TreeListNode treeNode = node == null ? null : ConnectionFormUtils.FindTreeNode(_connectionTree.Nodes, node);
			if (treeNode != null) _connectionTree.FocusedNode = treeNode;
		}

		private void Rebuild()
		{
			_connectionTree.BeginUpdate();
			try
			{
				_connectionTree.ClearNodes();
				Fill(null, ConnectionHierarchy.Instance.Root);
			}
			finally
			{
				_connectionTree.EndUpdate();
			}
		}

		private void Fill(DevExpress.XtraTreeList.Nodes.TreeListNode target, Node parent)
		{
			foreach (Node node in parent)
			{
				DevExpress.XtraTreeList.Nodes.TreeListNode treeNode = _connectionTree.AppendNode(new object[] { node.Name }, target, node);
				Fill(treeNode, node);
			}
		}
	}

	/// <summary>Helpers that keep the connection tree and the connection hierarchy in step.</summary>
	public static class ConnectionFormUtils
	{
		/// <summary>The tree node (searched depth first) whose Tag is the hierarchy node, or null.</summary>
		public static DevExpress.XtraTreeList.Nodes.TreeListNode FindTreeNode(DevExpress.XtraTreeList.Nodes.TreeListNodes nodes, Node node)
		{
			if (nodes == null || node == null) return null;
			foreach (DevExpress.XtraTreeList.Nodes.TreeListNode treeNode in nodes)
			{
				if (ReferenceEquals(treeNode.Tag, node)) return treeNode;
				DevExpress.XtraTreeList.Nodes.TreeListNode below = FindTreeNode(treeNode.Nodes, node);
				if (below != null) return below;
			}
			return null;
		}

		/// <summary>
		/// Appends the rows of a parent/child table as a branch under a tree node: the rows whose parent id is rootParentId
		/// go under parentTreeNodeId, and each row's children under the row's node. Each node's Tag is its row, and the
		/// node's id is written to the row's treeNodeIdIndex column.
		/// </summary>
		public static void BuildTreeBranch(DevExpress.XtraTreeList.TreeList tree, FastTable table, int idIndex, int parentIdIndex, int parentTreeNodeId, int rootParentId, int treeNodeIdIndex)
		{
			if (tree == null || table == null) return;
			List<IFastRow> rows = new List<IFastRow>();
			foreach (IFastRow row in table) rows.Add(row);
			AppendChildren(tree, rows, idIndex, parentIdIndex, parentTreeNodeId, rootParentId, treeNodeIdIndex, new HashSet<int>());
		}

		private static void AppendChildren(DevExpress.XtraTreeList.TreeList tree, List<IFastRow> rows, int idIndex, int parentIdIndex, int parentTreeNodeId, int parentId, int treeNodeIdIndex, HashSet<int> placed)
		{
			foreach (IFastRow row in rows)
			{
				int? rowParent = ToInt(row[parentIdIndex]);
				int? id = ToInt(row[idIndex]);
				if (rowParent != parentId || id == null || !placed.Add(id.Value)) continue;
				DevExpress.XtraTreeList.Nodes.TreeListNode treeNode = tree.AppendNode(null, parentTreeNodeId);
				treeNode.Tag = row;
				row[treeNodeIdIndex] = treeNode.Id;
				AppendChildren(tree, rows, idIndex, parentIdIndex, treeNode.Id, id.Value, treeNodeIdIndex, placed);
			}
		}

		private static int? ToInt(object value)
		{
			if (value == null || value is DBNull) return null;
			if (value is System.Data.SqlTypes.INullable && ((System.Data.SqlTypes.INullable)value).IsNull) return null;
			if (value is System.Data.SqlTypes.SqlInt32) return ((System.Data.SqlTypes.SqlInt32)value).Value;
			if (value is System.Data.SqlTypes.SqlInt16) return ((System.Data.SqlTypes.SqlInt16)value).Value;
			if (value is System.Data.SqlTypes.SqlInt64) return (int)((System.Data.SqlTypes.SqlInt64)value).Value;
			return Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Adds to the hierarchy, under the parent, the node of a tree node: a group node for a group, a connection node
		/// (with the connect options) otherwise. The tree node's Tag becomes the new hierarchy node.
		/// </summary>
		public static Node AddChildTreeNode(ConnListNode parent, DevExpress.XtraTreeList.Nodes.TreeListNode treeListNode, ConnectMediator connectOptions, bool isGroup)
		{
			string name = connectOptions == null ? string.Empty : connectOptions.ToString();
			Node child = new ConnListNode(name, connectOptions);
			if (parent != null) parent.Add(child);
			if (treeListNode != null) treeListNode.Tag = child;
			return child;
		}
	}

	/// <summary>A combo box of the ODBC drivers installed on the machine.</summary>
	public class OdbcDriversCombo : DevExpress.XtraEditors.ComboBoxEdit
	{
		public OdbcDriversCombo()
		{
			Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			foreach (string driver in InstalledDrivers())
			{
				Properties.Items.Add(driver);
			}
		}

		/// <summary>The connect options the driver is chosen for.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ConnectMediator ConnectOptions { get; set; }

		/// <summary>The chosen driver's name (a name not installed here is added to the list).</summary>
		public string SelectedODBCDriver
		{
			get { return EditValue as string; }
			set
			{
				if (!string.IsNullOrEmpty(value) && !Properties.Items.Contains(value)) Properties.Items.Add(value);
				EditValue = string.IsNullOrEmpty(value) ? null : value;
			}
		}

		/// <summary>The drivers listed under ODBCINST.INI\ODBC Drivers.</summary>
		public static IEnumerable<string> InstalledDrivers()
		{
			List<string> drivers = new List<string>();
			try
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers"))
				{
					if (key != null) drivers.AddRange(key.GetValueNames());
				}
			}
			catch (System.Security.SecurityException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			return drivers;
		}
	}
}
