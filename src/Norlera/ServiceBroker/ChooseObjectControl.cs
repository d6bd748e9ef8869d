using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Quest.Toad.ConnectionManager;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker
{
    /// <summary>
    /// Picks a Service Broker object on any open SQL Server connection: a tree of connections,
    /// their databases and, for services and routes, the databases' services. The chosen object
    /// shows in the name box, where it can also be typed.
    /// </summary>
    public partial class ChooseObjectControl : Quest.Toad.Controls.BaseUserControl
    {
        /// <summary>
        /// What the control picks.
        /// </summary>
        public enum TargetObject
        {
            /// <summary>A service; its database's broker instance comes with it.</summary>
            Services,
            /// <summary>The broker instance (service_broker_guid) of a database.</summary>
            ServiceBrokerGuid,
            /// <summary>The remote service of a route; its database's broker instance comes with it.</summary>
            Route
        }

        /// <summary>
        /// The tag of a database node: its name and broker instance.
        /// </summary>
        private sealed class DatabaseNodeData
        {
            public string Name;
            public string BrokerGuid;
        }

        private const string DummyNodeText = "...";

        private TargetObject _target = TargetObject.Services;
        private string _serviceBrokerGuid = string.Empty;

        public ChooseObjectControl()
        {
            InitializeComponent();
            treeObjects.ImageList = Global.ImageList;
        }

        /// <summary>
        /// Raised when the chosen object changes.
        /// </summary>
        public event EventHandler SelectedObjectChanged;

        [DefaultValue(TargetObject.Services)]
        public TargetObject Target
        {
            get { return _target; }
            set { _target = value; }
        }

        /// <summary>
        /// The caption of the name box.
        /// </summary>
        public string ObjectCaption
        {
            get { return lblObject.Text; }
            set { lblObject.Text = value; }
        }

        /// <summary>
        /// The chosen object: a service name, or a broker instance for ServiceBrokerGuid.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SelectedObject
        {
            get { return teObject.Text.Trim(); }
        }

        /// <summary>
        /// The broker instance of the database of the chosen object; empty when typed by hand.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ServiceBrokerGuid
        {
            get { return _serviceBrokerGuid; }
        }

        /// <summary>
        /// Lists the open SQL Server connections; their databases are read when a connection is
        /// expanded.
        /// </summary>
        public void Init(TargetObject target)
        {
            _target = target;

            treeObjects.BeginUpdate();
            try
            {
                treeObjects.Nodes.Clear();
                foreach (IConnection connection in ConnectionHierarchy.Instance.Connections)
                {
                    if (connection.Type == "SqlServer")
                    {
                        TreeNode node = new TreeNode(connection.Name, connection.ImageIndex, connection.ImageIndex);
                        node.Tag = connection;
                        node.Nodes.Add(DummyNodeText);
                        treeObjects.Nodes.Add(node);
                    }
                }
            }
            finally
            {
                treeObjects.EndUpdate();
            }
        }

        private void TreeObjectsBeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Children are read once, when a node is first expanded.
            if (e.Node.Nodes.Count != 1 || e.Node.Nodes[0].Tag != null || e.Node.Nodes[0].Text != DummyNodeText)
            {
                return;
            }

            Cursor = Cursors.WaitCursor;
            treeObjects.BeginUpdate();
            try
            {
                e.Node.Nodes.Clear();
                IConnection connection = e.Node.Tag as IConnection;
                if (connection != null)
                {
                    FillDatabases(e.Node, connection);
                }
                else
                {
                    DatabaseNodeData database = e.Node.Tag as DatabaseNodeData;
                    if (database != null)
                    {
                        FillServices(e.Node, (IConnection)e.Node.Parent.Tag, database);
                    }
                }
            }
            catch (Exception ex)
            {
                e.Node.Nodes.Clear();
                e.Node.Nodes.Add(new TreeNode(ex.Message));
            }
            finally
            {
                treeObjects.EndUpdate();
                Cursor = Cursors.Default;
            }
        }

        private void FillDatabases(TreeNode parent, IConnection connection)
        {
            using (IDbCommand command = connection.CreateCommand(
                "SELECT name, CONVERT(nvarchar(36), service_broker_guid) FROM sys.databases WHERE state = 0 ORDER BY name"))
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    DatabaseNodeData data = new DatabaseNodeData();
                    data.Name = reader.GetString(0);
                    data.BrokerGuid = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);

                    TreeNode node = new TreeNode(data.Name, DatabaseImageIndex, DatabaseImageIndex);
                    node.Tag = data;
                    // Only services and routes go down to the services of a database.
                    if (_target != TargetObject.ServiceBrokerGuid)
                    {
                        node.Nodes.Add(DummyNodeText);
                    }
                    parent.Nodes.Add(node);
                }
            }
        }

        private static void FillServices(TreeNode parent, IConnection connection, DatabaseNodeData database)
        {
            // The database is named in the query as an identifier; it can't be passed as a value.
            string sql = string.Format("SELECT name FROM {0}.sys.services ORDER BY name",
                DoeUtils.EncloseInSquareBrackets(database.Name));
            using (IDbCommand command = connection.CreateCommand(sql))
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    TreeNode node = new TreeNode(reader.GetString(0), ServiceImageIndex, ServiceImageIndex);
                    node.Tag = reader.GetString(0);
                    parent.Nodes.Add(node);
                }
            }
        }

        private void TreeObjectsAfterSelect(object sender, TreeViewEventArgs e)
        {
            DatabaseNodeData database = e.Node.Tag as DatabaseNodeData;
            string service = e.Node.Tag as string;

            if (_target == TargetObject.ServiceBrokerGuid && database != null)
            {
                SetSelection(database.BrokerGuid, database.BrokerGuid);
            }
            else if (_target != TargetObject.ServiceBrokerGuid && service != null)
            {
                SetSelection(service, ((DatabaseNodeData)e.Node.Parent.Tag).BrokerGuid);
            }
        }

        private void SetSelection(string selectedObject, string brokerGuid)
        {
            _serviceBrokerGuid = brokerGuid ?? string.Empty;
            teObject.Text = selectedObject ?? string.Empty;
        }

        private void ObjectEditValueChanged(object sender, EventArgs e)
        {
            if (SelectedObjectChanged != null)
            {
                SelectedObjectChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Image of a database node in the global image list.
        /// </summary>
        private const int DatabaseImageIndex = 206;

        /// <summary>
        /// Image of a service node in the global image list, as on the services page.
        /// </summary>
        private const int ServiceImageIndex = 334;
    }
}
