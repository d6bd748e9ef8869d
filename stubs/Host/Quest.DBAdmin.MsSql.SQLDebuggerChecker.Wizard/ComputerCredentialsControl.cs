// Stand-in for the maker's debugger setup checker: the wizard page that asks for credentials on the server's computer.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace Quest.DBAdmin.MsSql.SQLDebuggerChecker.Wizard
{
	/// <summary>A login and password for the remote computer, or the choice to skip the remote checks.</summary>
	public class ComputerCredentialsControl : XtraUserControl
	{
		private readonly AppearanceObject _appearance = new AppearanceObject();
		private readonly TextBox _login = new TextBox { Dock = DockStyle.Fill };
		private readonly TextBox _password = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true };
		private readonly CheckBox _skip = new CheckBox { Text = "Skip the checks on the remote computer", AutoSize = true };

		public ComputerCredentialsControl()
		{
			TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 4 };
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			layout.Controls.Add(new Label { Text = "Login:", AutoSize = true, Margin = new Padding(3, 6, 3, 3) }, 0, 0);
			layout.Controls.Add(_login, 1, 0);
			layout.Controls.Add(new Label { Text = "Password:", AutoSize = true, Margin = new Padding(3, 6, 3, 3) }, 0, 1);
			layout.Controls.Add(_password, 1, 1);
			layout.Controls.Add(_skip, 0, 2);
			layout.SetColumnSpan(_skip, 2);
			Controls.Add(layout);

			_skip.CheckedChanged += delegate { _login.Enabled = _password.Enabled = !_skip.Checked; };
			_appearance.Changed += delegate
			{
				if (_appearance.Options.UseFont)
					Font = _appearance.Font;
			};
		}

		/// <summary>The font and colours of the page.</summary>
		public new AppearanceObject Appearance
		{
			get { return _appearance; }
		}

		public string Login
		{
			get { return _login.Text; }
			set { _login.Text = value ?? string.Empty; }
		}

		public string Password
		{
			get { return _password.Text; }
			set { _password.Text = value ?? string.Empty; }
		}

		/// <summary>True when the user chose to skip the checks that need these credentials.</summary>
		public bool SkipStep
		{
			get { return _skip.Checked; }
			set { _skip.Checked = value; }
		}
	}
}
