using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.NetworkUtils
{
	/// <summary>
	/// Modal dialog listing the SQL Server instances that answer on the network. The search starts
	/// when the dialog is shown and is given SearchInterval seconds; the chosen instance name
	/// ("server" or "server\instance") is read from SelectedServer after OK.
	/// </summary>
	public sealed class ServersEnumDialog : BaseFormModal
	{
		#region Fields

		private static int _searchInterval = 15;

		private string _selectedServer = string.Empty;

		private LabelControl labelStatus;
		private ListBoxControl listServers;
		private SimpleButton buttonOK;
		private SimpleButton buttonCancel;

		#endregion

		#region Constructors

		public ServersEnumDialog()
		{
			InitializeComponent();
			Shown += ServersEnumDialog_Shown;
		}

		#endregion

		#region Properties

		/// <summary>
		/// How long, in seconds, the dialog waits for the network search. Values below one second
		/// count as one second.
		/// </summary>
		public static int SearchInterval
		{
			get { return _searchInterval; }
			set { _searchInterval = Math.Max(1, value); }
		}

		/// <summary>
		/// The instance chosen in the list; empty until the user picks one.
		/// </summary>
		public string SelectedServer
		{
			get { return _selectedServer; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// The full name of each instance in the enumerator's table, sorted and without duplicates.
		/// A default instance has no instance name and is listed by its server name alone.
		/// </summary>
		private static List<string> GetServerNames(DataTable dataSources)
		{
			SortedDictionary<string, string> names = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (DataRow row in dataSources.Rows)
			{
				string serverName = Convert.ToString(row["ServerName"]);
				string instanceName = Convert.ToString(row["InstanceName"]);
				if (string.IsNullOrEmpty(serverName)) continue;
				string fullName = string.IsNullOrEmpty(instanceName) ? serverName : serverName + "\\" + instanceName;
				names[fullName] = fullName;
			}
			return new List<string>(names.Values);
		}

		private async void ServersEnumDialog_Shown(object sender, EventArgs e)
		{
			labelStatus.Text = Global.GetString(typeof(ServersEnumDialog), "Searching for SQL Server instances on the network...");
			UseWaitCursor = true;

			Task<DataTable> search = Task.Run(() => SqlDataSourceEnumerator.Instance.GetDataSources());
			Task finished = await Task.WhenAny(search, Task.Delay(TimeSpan.FromSeconds(SearchInterval)));

			// The dialog may have been closed while the search ran.
			if (IsDisposed) return;
			UseWaitCursor = false;

			if (finished != search)
			{
				labelStatus.Text = Global.GetString(typeof(ServersEnumDialog), "The search timed out. Type the server name instead.");
				return;
			}
			if (search.IsFaulted)
			{
				labelStatus.Text = Global.GetString(typeof(ServersEnumDialog), "The search failed: ") + search.Exception.GetBaseException().Message;
				return;
			}

			List<string> serverNames = GetServerNames(search.Result);
			listServers.BeginUpdate();
			try
			{
				listServers.Items.Clear();
				foreach (string serverName in serverNames)
				{
					listServers.Items.Add(serverName);
				}
			}
			finally
			{
				listServers.EndUpdate();
			}
			labelStatus.Text = serverNames.Count == 0
				? Global.GetString(typeof(ServersEnumDialog), "No SQL Server instances were found.")
				: Global.GetString(typeof(ServersEnumDialog), "Select a server:");
		}

		private void listServers_SelectedIndexChanged(object sender, EventArgs e)
		{
			buttonOK.Enabled = listServers.SelectedItem != null;
		}

		private void listServers_DoubleClick(object sender, EventArgs e)
		{
			if (listServers.SelectedItem != null)
			{
				buttonOK.PerformClick();
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			_selectedServer = Convert.ToString(listServers.SelectedItem);
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			this.labelStatus = new LabelControl();
			this.listServers = new ListBoxControl();
			this.buttonOK = new SimpleButton();
			this.buttonCancel = new SimpleButton();
			this.SuspendLayout();
			// 
			// labelStatus
			// 
			this.labelStatus.Location = new Point(8, 8);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new Size(304, 16);
			this.labelStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			// 
			// listServers
			// 
			this.listServers.Location = new Point(8, 30);
			this.listServers.Name = "listServers";
			this.listServers.Size = new Size(304, 200);
			this.listServers.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.listServers.TabIndex = 0;
			this.listServers.SelectedIndexChanged += new EventHandler(this.listServers_SelectedIndexChanged);
			this.listServers.DoubleClick += new EventHandler(this.listServers_DoubleClick);
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new Point(156, 238);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = Global.GetString(typeof(ServersEnumDialog), "OK");
			this.buttonOK.Enabled = false;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new Point(237, 238);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = Global.GetString(typeof(ServersEnumDialog), "Cancel");
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			// 
			// ServersEnumDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(320, 269);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.listServers);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.Name = "ServersEnumDialog";
			this.Text = Global.GetString(typeof(ServersEnumDialog), "Select Server");
			this.ResumeLayout(false);
		}

		#endregion
	}
}
