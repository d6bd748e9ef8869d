// Stand-in for the host IDE's password prompt.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Quest.Toad.Gui
{
	/// <summary>Asks the user for a password (optionally typed twice).</summary>
	public class PasswordInputForm : BaseModalForm
	{
		private readonly TextBox _password = new TextBox { UseSystemPasswordChar = true, Width = 240 };
		private readonly TextBox _confirm = new TextBox { UseSystemPasswordChar = true, Width = 240 };
		private readonly bool _mustConfirm;

		public PasswordInputForm(string caption, string message, string userName, bool confirm)
		{
			_mustConfirm = confirm;
			Text = caption ?? string.Empty;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;

			FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10), Dock = DockStyle.Fill };
			panel.Controls.Add(new Label { Text = message ?? string.Empty, AutoSize = true, MaximumSize = new Size(320, 0) });
			if (!string.IsNullOrEmpty(userName))
			{
				panel.Controls.Add(new Label { Text = Quest.Toad.Util.Global.GetString(typeof(PasswordInputForm), "User: {0}", userName), AutoSize = true });
			}
			panel.Controls.Add(new Label { Text = Quest.Toad.Util.Global.GetString(typeof(PasswordInputForm), "Password:"), AutoSize = true });
			panel.Controls.Add(_password);
			if (confirm)
			{
				panel.Controls.Add(new Label { Text = Quest.Toad.Util.Global.GetString(typeof(PasswordInputForm), "Confirm password:"), AutoSize = true });
				panel.Controls.Add(_confirm);
			}
			Button ok = new Button { Text = Quest.Toad.Util.Global.GetString(typeof(PasswordInputForm), "OK"), DialogResult = DialogResult.OK };
			Button cancel = new Button { Text = Quest.Toad.Util.Global.GetString(typeof(PasswordInputForm), "Cancel"), DialogResult = DialogResult.Cancel };
			FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true };
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);
			panel.Controls.Add(buttons);
			Controls.Add(panel);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>The password typed.</summary>
		public string Password
		{
			get { return _password.Text; }
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.OK && _mustConfirm && _password.Text != _confirm.Text)
			{
				MessageBox.Show(this, Quest.Toad.Util.Global.GetString(typeof(PasswordInputForm), "The passwords do not match."), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				e.Cancel = true;
			}
			base.OnFormClosing(e);
		}

		/// <summary>Shows the prompt; the password typed, or null when the user cancels.</summary>
		public static string ShowPassword(string caption, string message, string userName, IWin32Window owner, bool confirm)
		{
			using (PasswordInputForm form = new PasswordInputForm(caption, message, userName, confirm))
			{
				return form.ShowDialog(owner) == DialogResult.OK ? form.Password : null;
			}
		}
	}
}
