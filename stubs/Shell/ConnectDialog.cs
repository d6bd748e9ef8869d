// The example host program: the dialog that asks for the connect options (server, authentication, user, password, database).
using System;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.ConnectionManager;
using Quest.Toad.Util;

namespace Shell
{
	/// <summary>
	/// Shows a fixed dialog of five labelled rows placed 30 pixels apart, with server and database
	/// prefilled from the app settings; picking Windows authentication (index 1) disables user and
	/// password. Options copies the fields into a new SqlServerConnectMediator, trimming server and
	/// database and encrypting the password.
	/// </summary>
	internal sealed class ConnectDialog : Form
	{
		private readonly TextBox _server = new TextBox();
		private readonly ComboBox _authentication = new ComboBox();
		private readonly TextBox _user = new TextBox();
		private readonly TextBox _password = new TextBox();
		private readonly TextBox _database = new TextBox();

		public ConnectDialog()
		{
			Text = "Connect";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 210);

			_server.Text = ConfigurationManager.AppSettings["Server"] ?? string.Empty;
			_database.Text = ConfigurationManager.AppSettings["Database"] ?? string.Empty;
			_authentication.DropDownStyle = ComboBoxStyle.DropDownList;
			_authentication.Items.AddRange(new object[] { "SQL Server authentication", "Windows authentication" });
			_authentication.SelectedIndex = 0;
			_authentication.SelectedIndexChanged += delegate { _user.Enabled = _password.Enabled = _authentication.SelectedIndex == 0; };
			_password.UseSystemPasswordChar = true;

			int y = 12;
			foreach (Control[] row in new[]
			{
				new Control[] { new Label { Text = "Server" }, _server },
				new Control[] { new Label { Text = "Authentication" }, _authentication },
				new Control[] { new Label { Text = "User" }, _user },
				new Control[] { new Label { Text = "Password" }, _password },
				new Control[] { new Label { Text = "Database" }, _database },
			})
			{
				row[0].SetBounds(12, y + 3, 100, 20);
				row[1].SetBounds(116, y, 230, 22);
				Controls.AddRange(row);
				y += 30;
			}

			Button ok = new Button { Text = "Connect", DialogResult = DialogResult.OK };
			ok.SetBounds(190, y + 6, 75, 25);
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			cancel.SetBounds(271, y + 6, 75, 25);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>The connect options entered; the password is kept encrypted, as the host keeps it.</summary>
		public SqlServerConnectMediator Options
		{
			get
			{
				SqlServerConnectMediator options = (SqlServerConnectMediator)ConnectMediator.CreateInstance(typeof(SqlServerConnectMediator));
				options.FullInstanceName = _server.Text.Trim();
				options.WindowsAuthentication = _authentication.SelectedIndex == 1;
				options.UserName = _user.Text;
				options.Password = Encryption.Encrypt(_password.Text);
				options.Database = _database.Text.Trim();
				return options;
			}
		}
	}
}
