// The example host program: the main window. It connects through the provider, shows the scheme's Trls as a tree and the
// selected Trl's view, offers the actions defined for a node's Trl type on its menu and the others on the main menu and
// on the menu of the connection manager's control (the saved connections), which is their invoker there, and shows the
// output pane.
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Quest.Toad.ActionManagement;
using Quest.Toad.CannedReports;
using Quest.Toad.ConnectionManager;
using Quest.Toad.Db;
using Quest.Toad.Gui;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer;
using Quest.Toad.SqlServer.Debugger;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Shell
{
	internal sealed class MainForm : MainWindow, IConnectionControl
	{
		private readonly SqlServerProvider _provider;
		private readonly TreeView _tree = new TreeView();
		private readonly ContextMenuStrip _nodeMenu = new ContextMenuStrip();
		private readonly ToolStripMenuItem _actionsMenu = new ToolStripMenuItem("&Actions");
		private readonly ConnectionControl _connections = new ConnectionControl { Dock = DockStyle.Bottom, Height = 160 };
		private readonly ContextMenuStrip _connectionMenu = new ContextMenuStrip();
		private Form _viewForm;
		private IConnection _connection;

		public event ConnectionChangingEventHandler ConnectionChanging;
		public event ConnectionChangedEventHandler ConnectionChanged;

		public MainForm(SqlServerProvider provider)
		{
			_provider = provider;
			Global.MainForm = this;
			Text = "SQL Server plug-in (example host)";
			Size = new Size(1100, 750);

			_tree.Dock = DockStyle.Fill;
			_tree.HideSelection = false;
			_tree.BeforeExpand += delegate(object sender, TreeViewCancelEventArgs e) { FillChildren(e.Node); };
			_tree.AfterSelect += delegate(object sender, TreeViewEventArgs e) { ShowView(e.Node.Tag as ITrl); };
			_nodeMenu.Opening += delegate { AddFilter(_nodeMenu.Items, _tree.SelectedNode); };
			_tree.NodeMouseClick += delegate(object sender, TreeNodeMouseClickEventArgs e)
			{
				if (e.Button != MouseButtons.Right) return;
				_tree.SelectedNode = e.Node;
				FillActions(_nodeMenu.Items, e.Node.Tag as ITrl, ListedIn(e.Node) ?? (object)this);
				_nodeMenu.Show(_tree, e.Location);
			};

			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			file.DropDownItems.Add("&Connect...", null, delegate { Connect(); });
			file.DropDownItems.Add("&Disconnect", null, delegate { Connection = null; });
			file.DropDownItems.Add("E&xit", null, delegate { Close(); });
			_actionsMenu.DropDownItems.Add("(none)");
			_actionsMenu.DropDownOpening += delegate { FillActions(_actionsMenu.DropDownItems, null, this); };
			_connections.ContextMenuStrip = _connectionMenu;
			_connectionMenu.Opening += delegate { FillActions(_connectionMenu.Items, null, _connections); };
			ToolStripMenuItem tools = new ToolStripMenuItem("&Tools");
			tools.DropDownItems.Add("&SQL Window", null, delegate { if (_connection != null) AddDocument(new Quest.Toad.Editor.EditorForm { Connection = _connection }); });
			tools.DropDownItems.Add("&Debugger Setup Wizard...", null, delegate { SqlServerDebugProvider.InvokeSetupWizard(); });
			tools.DropDownItems.Add("&Options...", null, delegate { ShowOptions(); });
			menu.Items.AddRange(new ToolStripItem[] { file, _actionsMenu, tools });

			Panel left = new Panel { Dock = DockStyle.Left, Width = 320 };
			left.Controls.Add(_tree);
			left.Controls.Add(new Splitter { Dock = DockStyle.Bottom });
			left.Controls.Add(_connections);
			Controls.Add(new Splitter { Dock = DockStyle.Left });
			Controls.Add(left);
			Controls.Add(menu);
			MainMenuStrip = menu;
			GetToolWin(typeof(Quest.Toad.ScriptResults.OutputControl), true); // the output pane, at the window's foot
			ReportsManagerControl.Install(this);
		}

		/// <summary>The open connection; setting it closes the previous one and shows the new one's Trls.</summary>
		public IConnection Connection
		{
			get { return _connection; }
			set
			{
				if (value == _connection) return;
				ConnectionChangingEventArgs changing = new ConnectionChangingEventArgs(value);
				if (ConnectionChanging != null) ConnectionChanging(this, changing);
				if (!changing.CanChange) return;
				if (_connection != null)
				{
					TrlScheme.UnregisterConnection(_connection);
					_connection.Dispose();
				}
				_connection = value;
				Global.CurrentConnection = value;
				_connections.Connection = value;
				_tree.Nodes.Clear();
				if (_viewForm != null) _viewForm.Close();
				_viewForm = null;
				if (value != null)
				{
					TrlScheme.RegisterConnection(value);
					ShowInConnectionManager(value.ConnectOptions);
					TreeNode root = CreateNode(value.TypeTrl);
					root.Text = value.Description;
					_tree.Nodes.Add(root);
					root.Expand();
				}
				if (ConnectionChanged != null) ConnectionChanged(this, new ConnectionEventArgs(value));
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Connect();
		}

		/// <summary>Asks for the connect options and connects through the provider.</summary>
		private void Connect()
		{
			using (ConnectDialog dialog = new ConnectDialog())
			{
				if (dialog.ShowDialog(this) != DialogResult.OK) return;
				SqlServerConnection connection = _provider.CreateConnection(dialog.Options);
				try
				{
					Cursor = Cursors.WaitCursor;
					connection.Connect();
				}
				catch (Exception ex)
				{
					connection.Dispose();
					MessageBox.Show(this, ex.Message, "Connect", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				finally
				{
					Cursor = Cursors.Default;
				}
				Connection = connection;
			}
		}

		/// <summary>Adds the connect options to the saved connections (once), so the connection manager lists them.</summary>
		private static void ShowInConnectionManager(ConnectMediator options)
		{
			if (options == null || ConnectionHierarchy.Instance.Find(options) != null) return;
			ConnListNode node = new ConnListNode(options.Name, options);
			ConnectionHierarchy.Instance.Root.Add(node);
			ConnectionHierarchy.Instance.SignalAdded(node);
		}

		private static TreeNode CreateNode(ITrl trl)
		{
			TreeNode node = new TreeNode(trl.Description ?? trl.Name ?? trl.Location);
			node.Tag = trl;
			ITrlExpandable expandable = trl as ITrlExpandable;
			if (expandable == null || expandable.IsExpandable)
			{
				node.Nodes.Add(new TreeNode("...")); // stands for the children until the node is expanded
			}
			return node;
		}

		/// <summary>Lists a node's children the first time it is expanded (and again after an error).</summary>
		private void FillChildren(TreeNode node)
		{
			if (node.Nodes.Count != 1 || node.Nodes[0].Tag != null) return;
			node.Nodes.Clear();
			try
			{
				Cursor = Cursors.WaitCursor;
				// the connection's node lists its categories in the connection's database
				foreach (ITrl child in node.Parent == null ? TrlScheme.GetTypeTrls(_connection) : ((ITrl)node.Tag).GetTrls())
				{
					node.Nodes.Add(CreateNode(child));
				}
			}
			catch (Exception ex)
			{
				node.Nodes.Add(new TreeNode("Error: " + Message(ex)));
			}
			finally
			{
				Cursor = Cursors.Default;
			}
			Watch(node);
		}

		private readonly System.Collections.Generic.HashSet<TreeNode> _watched = new System.Collections.Generic.HashSet<TreeNode>();

		/// <summary>
		/// Lists a node's children again when its Trl tells it changed: rows read in the background have come, or its
		/// cache was dropped (an object in it dropped or created, its filter changed).
		/// </summary>
		private void Watch(TreeNode node)
		{
			BaseTrl trl = node.Tag as BaseTrl;
			if (trl == null || !_watched.Add(node)) return;
			trl.Updated += delegate
			{
				BeginInvoke((MethodInvoker)delegate
				{
					if (node.TreeView == null || (node.Nodes.Count == 1 && node.Nodes[0].Tag == null && !node.IsExpanded)) return;
					bool expanded = node.IsExpanded;
					node.Nodes.Clear();
					node.Nodes.Add(new TreeNode("..."));
					FillChildren(node);
					if (expanded) node.Expand();
				});
			};
		}

		/// <summary>A list that takes a filter has the host's filter on its menu; its rows are read again with the filter.</summary>
		private static void AddFilter(ToolStripItemCollection items, TreeNode node)
		{
			ITrlFilter list = node == null ? null : node.Tag as ITrlFilter;
			if (list == null || list.FilterInfoType == null) return;
			items.Add(new ToolStripMenuItem("&Filter...", null, delegate { Quest.Toad.Filter.FilterEditor.ShowDialog((ITrl)list); }));
		}

		/// <summary>Shows the view of the selected Trl (a shown Trl's control) in the view window.</summary>
		private void ShowView(ITrl trl)
		{
			ITrlShow show = trl as ITrlShow;
			Control previous = _viewForm != null && !_viewForm.IsDisposed && _viewForm.Controls.Count > 0 ? _viewForm.Controls[0] : null;
			if (show == null) return;
			Control view;
			try
			{
				view = show.Show(previous);
			}
			catch (Exception ex)
			{
				view = new Label { Text = Message(ex) };
			}
			if (_viewForm == null || _viewForm.IsDisposed)
			{
				_viewForm = new Form { WindowState = FormWindowState.Maximized };
				AddDocument(_viewForm);
			}
			_viewForm.Text = trl.Description ?? trl.Location;
			if (view != previous)
			{
				_viewForm.Controls.Clear();
				if (previous != null) previous.Dispose();
				if (view != null)
				{
					view.Dock = DockStyle.Fill;
					_viewForm.Controls.Add(view);
				}
			}
			_viewForm.Activate();
		}

		/// <summary>
		/// The Trl a node is listed in when it is of the node's type (the list a row is one of, the object a tab is of), the
		/// context the host's explorer gives the actions on its rows; null for the categories a connection or a database lists.
		/// </summary>
		private static ITrl ListedIn(TreeNode node)
		{
			ITrl trl = node.Tag as ITrl, list = node.Parent == null ? null : node.Parent.Tag as ITrl;
			return trl != null && list != null && list.Parser.Type == trl.Parser.Type ? list : null;
		}

		/// <summary>
		/// Lists the actions for a node's Trl (those defined for its type), or with no Trl the actions that need none; each
		/// action's idle rule decides, in the context given (the list the node is a row of, else the invoking control), whether
		/// it is shown and enabled.
		/// </summary>
		private void FillActions(ToolStripItemCollection items, ITrl trl, object context)
		{
			items.Clear();
			ITrl[] trls = trl != null ? new ITrl[] { trl } : _connection != null ? new ITrl[] { _connection.TypeTrl } : new ITrl[0];
			foreach (ActionEntry action in ActionManager.Actions.OrderBy(a => a.Caption))
			{
				if (trl != null ? !action.AppliesTo(trl) : action.TrlTypes != null && action.TrlTypes.Length > 0 || action.InvocationPointName != null) continue;
				ClickStubActionControlItem item = new ClickStubActionControlItem(context, action, trls);
				action.RunIdle(item);
				if (item.Visibility == BarItemVisibility.Never) continue;
				ToolStripMenuItem menuItem = new ToolStripMenuItem(item.Caption, null, delegate { Run(action, trls, context); });
				menuItem.Enabled = item.Enabled;
				menuItem.ToolTipText = action.ActionID;
				items.Add(menuItem);
			}
			if (items.Count == 0) items.Add(new ToolStripMenuItem("(none)") { Enabled = false });
		}

		private void Run(ActionEntry action, ITrl[] trls, object context)
		{
			try
			{
				action.Invoker.Invoke(action, trls, context);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, Message(ex), action.Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>The plug-in's options page in a dialog; OK stores its settings.</summary>
		private void ShowOptions()
		{
			using (Form form = new Form { Text = "Options", Size = new Size(640, 520), StartPosition = FormStartPosition.CenterParent })
			{
				SqlServerConfigControl page = new SqlServerConfigControl { Dock = DockStyle.Fill };
				Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
				form.Controls.Add(page);
				form.Controls.Add(ok);
				form.AcceptButton = ok;
				if (form.ShowDialog(this) == DialogResult.OK) page.SaveConfig();
			}
		}

		private static string Message(Exception ex)
		{
			while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
			return ex.Message;
		}
	}
}
