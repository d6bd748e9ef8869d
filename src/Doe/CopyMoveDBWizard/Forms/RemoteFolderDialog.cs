/*
 * Lets the user pick a folder on the machine running the SQL Server instance reached through a
 * connection, not on the local disk. Init fills the disk list from xp_fixeddrives. Choosing a disk
 * rebuilds the tree with one root node that holds a "Loading..." placeholder. Expanding a node
 * runs loadNodeChilds, which asks xp_dirtree for one level of subfolders. Selecting a node copies
 * its FullPath into the read-only folder box, which FolderName returns. Init must run first,
 * because every query uses the connection it stores.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Gui.Confirmations;

namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Forms
{
	internal sealed partial class RemoteFolderDialog : Form
	{
		/// <summary>
		/// Set by Init and used by every query; the dialog never opens or closes it.
		/// </summary>
		private SqlConnection m_connection;

		public RemoteFolderDialog()
		{
			InitializeComponent();
		}

		public void Init( SqlConnection connection )
		{
			m_connection = connection;
			try {
				SqlCommand cmd = m_connection.CreateCommand();
				cmd.CommandText = "master.dbo.xp_fixeddrives";

				DataTable dataTable = new DataTable();
				SqlDataAdapter adapter = new SqlDataAdapter( cmd );
				adapter.Fill( dataTable );

				m_boxDisk.Items.Clear();
				foreach( DataRow row in dataTable.Rows ) {
					// A drive letter such as "c" is stored as "C:", the form the FolderName setter
					// selects by. Because the combo is Sorted, the drives appear alphabetically.
					m_boxDisk.Items.Add( ( row["drive"].ToString().ToUpper().Trim() + ":" ) );
				}
				// Selecting the first drive fires SelectedIndexChanged, which builds that drive's
				// root node.
				if( m_boxDisk.Items.Count > 0 ) m_boxDisk.SelectedIndex = 0;
			} catch( Exception ex ) {
				ConfirmationForm.Show( ConfirmationButtons.OK, SystemIcons.Error, Text, ex.Message, null, null );
				return;
			}
		}

		public string FolderName
		{
			get { return m_boxFolder.Text; }
			set
			{
				try {
					// A path that is missing or is not a directory leaves the current selection as
					// it is.
					if( !pathExists( value ) ) return;

					string disk = string.Empty;
					string folders = string.Empty;

					// Only paths of the form "X:..." are handled. For "d:\data\logs", disk is
					// "d:", folders is "\data\logs", and selecting "D:" rebuilds the tree.
					if( value.IndexOf( ":" ) == 1 ) {
						disk = value.Substring( 0, 2 );
						folders = value.Substring( 2 );
						m_boxDisk.SelectedItem = disk.ToUpper();

						string[] arr = folders.Split( '\\' );
						TreeNode node = m_treeFolders.Nodes[0];

						foreach( string f in arr ) {
							// Splitting "\data\logs" gives "", "data", "logs"; the empty parts are
							// skipped.
							if( f.Trim() == string.Empty ) continue;
							loadNodeChilds( node );
							node.Expand();

							node = findChildNode( node, f );
							// A missing level stops the walk, and nothing is selected.
							if( node == null ) break;
						}

						if( node != null ) {
							m_treeFolders.SelectedNode = node;
							m_treeFolders.Focus();
						}
					}
				} catch {
					return;
				}
			}
		}

		private bool pathExists( string path )
		{
			SqlCommand cmd = m_connection.CreateCommand();
			cmd.CommandText = "EXEC master.dbo.xp_fileexist @path";
			cmd.Parameters.AddWithValue( "@path", (object)path ?? DBNull.Value );

			DataTable dataTable = new DataTable();
			SqlDataAdapter adapter = new SqlDataAdapter( cmd );
			adapter.Fill( dataTable );

			// Only the first row is read; with no rows the result is false.
			foreach( DataRow row in dataTable.Rows ) {
				int dir_exists = Convert.ToInt32( row["File is a Directory"] );
				return ( dir_exists == 1 );
			}
			return false;
		}

		private TreeNode findChildNode( TreeNode parent, string name )
		{
			foreach( TreeNode node in parent.Nodes ) {
				if( node.Name.ToLower() == name.ToLower() ) return node;
			}
			return null;
		}

		private void loadNodeChilds( TreeNode node )
		{
			// A null Tag means this node's children have not been loaded yet. The Tag set at the
			// end stops later expands from querying again.
			if( node.Tag == null ) {
				List<string> childNodes = new List<string>();
				try {
					SqlCommand cmd = m_connection.CreateCommand();
					cmd.CommandText = "EXEC master.dbo.xp_dirtree @path, 1, 1";
					// FullPath joins names with the tree's separator, so it gives, for example,
					// "C:\Windows". Rows with file 0 are the directories.
					cmd.Parameters.AddWithValue( "@path", node.FullPath );

					DataTable dataTable = new DataTable();
					SqlDataAdapter adapter = new SqlDataAdapter( cmd );
					adapter.Fill( dataTable );
					foreach( DataRow row in dataTable.Rows ) {
						if( Convert.ToInt32( row["file"] ) == 0 ) {
							string f = row["subdirectory"].ToString();
							childNodes.Add( f );
						}
					}
				} catch( Exception ex ) {
					// After an error the node is still marked as loaded, so it is not retried
					// until the disk is chosen again.
					ConfirmationForm.Show( ConfirmationButtons.OK, SystemIcons.Error, Text, ex.Message, null, null );
				}

				childNodes.Sort();

				m_treeFolders.BeginUpdate();
				try {
					// This also removes the placeholder child.
					node.Nodes.Clear();
					foreach( string f in childNodes ) {
						TreeNode newNode = new TreeNode();
						newNode.Name = f;
						newNode.Text = f;
						newNode.ImageIndex = 1;
						newNode.SelectedImageIndex = 1;
						// The placeholder gives every folder an expand glyph before its contents
						// are known.
						newNode.Nodes.Add( "Loading..." );
						node.Nodes.Add( newNode );
					}
				} finally {
					m_treeFolders.EndUpdate();
				}
				node.Tag = true;
			}
		}

		private void m_treeFolders_AfterExpand( object sender, TreeViewEventArgs e )
		{
			// Also runs for the node.Expand() calls in this class; nodes already loaded return at
			// once.
			loadNodeChilds( e.Node );
		}

		private void m_boxDisk_SelectedIndexChanged( object sender, EventArgs e )
		{
			m_treeFolders.Nodes.Clear();
			TreeNode node = new TreeNode();
			node.Name = m_boxDisk.SelectedItem.ToString();
			node.Text = node.Name;
			node.ImageIndex = 0;
			node.SelectedImageIndex = 0;
			node.Nodes.Add( "Loading..." );
			m_treeFolders.Nodes.Add( node );
			// Selecting the root fires AfterSelect, so the folder box shows just the drive, such
			// as "C:".
			m_treeFolders.SelectedNode = node;
			node.Expand();
		}

		private void m_treeFolders_AfterSelect( object sender, TreeViewEventArgs e )
		{
			m_boxFolder.Text = e.Node.FullPath;
		}

		private void m_btnOk_Click( object sender, EventArgs e )
		{
			DialogResult = DialogResult.OK;
		}

	}
}
