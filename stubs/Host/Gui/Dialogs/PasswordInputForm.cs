// Stand-in for the host IDE's password dialog: asks for a (new) password.
using System.Drawing;
using System.Windows.Forms;

namespace Quest.Toad.Gui.Dialogs
{
	/// <summary>Asks the user for a password, twice when confirming a new one.</summary>
	public class PasswordInputForm : Form
	{
		private readonly TextBox _password = new TextBox();
		private readonly TextBox _confirm = new TextBox();

		private PasswordInputForm(string caption, string message, string userName, string password, bool singleEntry)
		{
			Text = caption;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ClientSize = new Size(360, singleEntry ? 140 : 170);
			Label text = new Label();
			text.SetBounds(12, 8, 336, 36);
			text.Text = string.IsNullOrEmpty(userName) ? message : message + " (" + userName + ")";
			_password.SetBounds(12, 50, 336, 22);
			_password.UseSystemPasswordChar = true;
			_password.Text = password ?? string.Empty;
			_confirm.SetBounds(12, 80, 336, 22);
			_confirm.UseSystemPasswordChar = true;
			_confirm.Visible = !singleEntry;
			Button ok = new Button();
			ok.Text = "OK";
			ok.SetBounds(192, ClientSize.Height - 34, 75, 24);
			ok.Click += delegate
			{
				if (_confirm.Visible && _confirm.Text != _password.Text)
				{
					MessageBox.Show(this, "The passwords do not match.", Text);
					return;
				}
				DialogResult = DialogResult.OK;
			};
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(273, ClientSize.Height - 34, 75, 24);
			Controls.AddRange(new Control[] { text, _password, _confirm, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>The password entered, or null when cancelled.</summary>
		public static string ShowPassword(string caption, string message, string userName, string password, bool singleEntry)
		{
			using (PasswordInputForm form = new PasswordInputForm(caption, message, userName, password, singleEntry))
			{
				return form.ShowDialog() == DialogResult.OK ? form._password.Text : null;
			}
		}
	}
}
