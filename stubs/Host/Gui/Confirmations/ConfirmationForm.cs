// Stand-in for the host IDE's confirmation dialog: a message box with the host's button sets and suppressible confirmations.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Quest.Toad.Gui.Confirmations
{
	/// <summary>The button sets of a confirmation; combinable as flags.</summary>
	[Flags]
	public enum ConfirmationButtons
	{
		None = 0,
		OK = 1,
		Ok = OK,
		OKOnly = OK,
		Cancel = 2,
		Yes = 4,
		No = 8,
		Close = 16,
		YesToAll = 32,
		NoToAll = 64,
		OKCancel = OK | Cancel,
		OkCancel = OKCancel,
		YesNo = Yes | No,
		YesNoCancel = Yes | No | Cancel,
		YesToAllNoNoToAll = Yes | YesToAll | No | NoToAll,
		OkCancelYesNo = OK | Cancel | Yes | No,
	}

	/// <summary>The host's named confirmations; each can be suppressed by the user.</summary>
	public enum Confirmations
	{
		None = 0,
		Ok,
		Error,
		YesNo,
		OnGenericError,
		ExecTime2HasElapse,
		ImportErrorContinue,
		XTrlAResultTrlB,
		UserDefined0,
		RepositoryObjectsSuccessfullyChanged,
		ObjectCompiled,
		DatabaseShrinked,
		DatabaseFileShrinked,
		Copy_Confirmation,
		CopySuccess,
	}

	/// <summary>A button of a confirmation: its text, the result it returns, and whether it is the default.</summary>
	public class ConfirmationButton
	{
		public ConfirmationButton(string text, DialogResult result)
			: this(text, result, false)
		{
		}

		public ConfirmationButton(string text, DialogResult result, bool isDefault)
		{
			Text = text;
			Result = result;
			IsDefault = isDefault;
		}

		public string Text { get; private set; }
		public DialogResult Result { get; private set; }
		public bool IsDefault { get; private set; }
	}

	/// <summary>A part of a confirmation given to ConfirmationForm.Show: its buttons, details, caption or icon.</summary>
	public abstract class ConfPart
	{
	}

	/// <summary>The buttons of a confirmation.</summary>
	public class ConfButtons : ConfPart
	{
		private readonly List<ConfirmationButton> _buttons = new List<ConfirmationButton>();

		public ConfButtons(params ConfirmationButton[] buttons)
		{
			if (buttons != null) _buttons.AddRange(buttons);
		}

		/// <summary>Buttons with these texts; the first returns firstResult, the next ones the following results.</summary>
		public ConfButtons(int firstResult, params string[] texts)
		{
			for (int i = 0; texts != null && i < texts.Length; i++)
			{
				_buttons.Add(new ConfirmationButton(texts[i], (DialogResult)(firstResult + i), i == 0));
			}
		}

		public ConfButtons(string[] texts, bool[] isDefault, DialogResult[] results)
		{
			for (int i = 0; texts != null && i < texts.Length; i++)
			{
				_buttons.Add(new ConfirmationButton(texts[i], results != null && i < results.Length ? results[i] : DialogResult.None, isDefault != null && i < isDefault.Length && isDefault[i]));
			}
		}

		public IList<ConfirmationButton> Buttons
		{
			get { return _buttons; }
		}
	}

	/// <summary>The details text of a confirmation.</summary>
	public class ConfExtra : ConfPart
	{
		public ConfExtra(string text)
		{
			Text = text;
		}

		public string Text { get; private set; }
	}

	/// <summary>The caption of a confirmation.</summary>
	public class ConfCaption : ConfPart
	{
		public ConfCaption(string text)
		{
			Text = text;
		}

		public string Text { get; private set; }
	}

	/// <summary>The icon of a confirmation.</summary>
	public class ConfIcon : ConfPart
	{
		public ConfIcon(MessageBoxIcon icon)
		{
			Icon = icon;
		}

		public MessageBoxIcon Icon { get; private set; }

		internal Icon SystemIcon
		{
			get
			{
				switch (Icon)
				{
					case MessageBoxIcon.Error: return SystemIcons.Error;
					case MessageBoxIcon.Warning: return SystemIcons.Warning;
					case MessageBoxIcon.Question: return SystemIcons.Question;
					case MessageBoxIcon.Information: return SystemIcons.Information;
					default: return null;
				}
			}
		}
	}

	/// <summary>A message box with the host's button sets. A named confirmation the user suppressed returns its remembered answer.</summary>
	public class ConfirmationForm : Form
	{
		private static readonly Dictionary<string, DialogResult> s_suppressed = new Dictionary<string, DialogResult>();

		private readonly Label _message = new Label();
		private readonly TextBox _details = new TextBox();
		private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel();
		private readonly PictureBox _icon = new PictureBox();
		private readonly CheckBox _dontShow = new CheckBox();

		public ConfirmationForm()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(440, 170);

			_icon.SetBounds(12, 12, 32, 32);
			_message.SetBounds(56, 12, 372, 70);
			_details.SetBounds(56, 84, 372, 36);
			_details.Multiline = true;
			_details.ReadOnly = true;
			_details.ScrollBars = ScrollBars.Vertical;
			_details.Visible = false;
			_dontShow.SetBounds(12, 138, 160, 22);
			_dontShow.Text = "Don't show this again";
			_dontShow.Visible = false;
			_buttons.FlowDirection = FlowDirection.RightToLeft;
			_buttons.SetBounds(180, 132, 252, 34);
			Controls.AddRange(new Control[] { _icon, _message, _details, _dontShow, _buttons });
		}

		public bool DontShowAgain
		{
			get { return _dontShow.Checked; }
		}

		private void Setup(ConfirmationButtons buttons, Icon icon, string caption, string message, string details, bool suppressible)
		{
			Text = caption ?? string.Empty;
			_message.Text = message ?? string.Empty;
			if (icon != null)
			{
				_icon.Image = icon.ToBitmap();
			}
			if (!string.IsNullOrEmpty(details))
			{
				_details.Text = details;
				_details.Visible = true;
			}
			_dontShow.Visible = suppressible;

			if (buttons == ConfirmationButtons.None)
			{
				buttons = ConfirmationButtons.OK;
			}
			// Right to left: the last added button is leftmost.
			AddButton(buttons, ConfirmationButtons.Close, "Close", DialogResult.Cancel);
			AddButton(buttons, ConfirmationButtons.Cancel, "Cancel", DialogResult.Cancel);
			AddButton(buttons, ConfirmationButtons.NoToAll, "No to All", DialogResult.Ignore);
			AddButton(buttons, ConfirmationButtons.No, "No", DialogResult.No);
			AddButton(buttons, ConfirmationButtons.YesToAll, "Yes to All", DialogResult.Retry);
			AddButton(buttons, ConfirmationButtons.Yes, "Yes", DialogResult.Yes);
			AddButton(buttons, ConfirmationButtons.OK, "OK", DialogResult.OK);
		}

		private void SetupCustom(ConfButtons buttons, Icon icon, string caption, string message, string details)
		{
			Setup(ConfirmationButtons.None, icon, caption, message, details, false);
			_buttons.Controls.Clear();
			AcceptButton = null;
			CancelButton = null;
			IList<ConfirmationButton> list = buttons == null ? new List<ConfirmationButton>() : buttons.Buttons;
			for (int i = list.Count - 1; i >= 0; i--)
			{
				Button button = new Button();
				button.AutoSize = true;
				button.Text = list[i].Text;
				button.DialogResult = list[i].Result;
				_buttons.Controls.Add(button);
				if (list[i].IsDefault) AcceptButton = button;
				if (list[i].Result == DialogResult.Cancel) CancelButton = button;
			}
		}

		/// <summary>Shows a confirmation with custom buttons.</summary>
		public static DialogResult Show(ConfButtons buttons, Icon icon, string caption, string message, string details)
		{
			using (ConfirmationForm form = new ConfirmationForm())
			{
				form.SetupCustom(buttons, icon, caption, message, details);
				return form.ShowDialog();
			}
		}

		/// <summary>Shows a confirmation put together from parts (buttons, details, caption, icon).</summary>
		public static DialogResult Show(string message, params ConfPart[] parts)
		{
			ConfButtons buttons = null;
			string details = null;
			string caption = Application.ProductName;
			Icon icon = null;
			foreach (ConfPart part in parts ?? new ConfPart[0])
			{
				if (part is ConfButtons) buttons = (ConfButtons)part;
				else if (part is ConfExtra) details = ((ConfExtra)part).Text;
				else if (part is ConfCaption) caption = ((ConfCaption)part).Text;
				else if (part is ConfIcon) icon = ((ConfIcon)part).SystemIcon;
			}
			if (buttons == null)
			{
				buttons = new ConfButtons(new ConfirmationButton("OK", DialogResult.OK, true));
			}
			return Show(buttons, icon, caption, message, details);
		}

		public static DialogResult Show(Icon icon, string message)
		{
			return ShowCore(null, null, ConfirmationButtons.OK, icon, Application.ProductName, message, null, null);
		}

		/// <summary>Shows the confirmation over the owner and passes the answer to the callback.</summary>
		public static void Show<TOwner>(ConfirmationButtons buttons, Icon icon, string caption, string message, TOwner owner, Action<DialogResult> callback) where TOwner : Control
		{
			DialogResult result = ShowCore(owner == null ? null : owner.FindForm(), null, buttons, icon, caption, message, null, null);
			if (callback != null) callback(result);
		}

		public static DialogResult Show(Enum confirmation, Icon icon, string caption, string message)
		{
			return ShowCore(null, confirmation, ConfirmationButtons.OK, icon, caption, message, null, null);
		}

		private void AddButton(ConfirmationButtons buttons, ConfirmationButtons flag, string text, DialogResult result)
		{
			if ((buttons & flag) != flag)
			{
				return;
			}
			Button button = new Button();
			button.Text = text;
			button.DialogResult = result;
			_buttons.Controls.Add(button);
			if (result == DialogResult.Cancel)
			{
				CancelButton = button;
			}
			if (result == DialogResult.OK || result == DialogResult.Yes)
			{
				AcceptButton = button;
			}
		}

		private static DialogResult ShowCore(IWin32Window owner, object confirmation, ConfirmationButtons buttons, Icon icon, string caption, string message, string helpLink, string details)
		{
			string key = confirmation == null ? null : confirmation.GetType().FullName + "." + confirmation;
			DialogResult remembered;
			if (key != null && s_suppressed.TryGetValue(key, out remembered))
			{
				return remembered;
			}

			using (ConfirmationForm form = new ConfirmationForm())
			{
				string text = message;
				if (!string.IsNullOrEmpty(helpLink))
				{
					text = (text ?? string.Empty) + Environment.NewLine + helpLink;
				}
				form.Setup(buttons, icon, caption, text, details, key != null);
				DialogResult result = owner != null ? form.ShowDialog(owner) : form.ShowDialog();
				if (key != null && form.DontShowAgain && result != DialogResult.Cancel)
				{
					s_suppressed[key] = result;
				}
				return result;
			}
		}

		/// <summary>The remembered answer of a suppressed confirmation, or None when it is still shown.</summary>
		public static DialogResult CheckSupressed(Enum confirmation)
		{
			DialogResult remembered;
			if (confirmation != null && s_suppressed.TryGetValue(confirmation.GetType().FullName + "." + confirmation, out remembered))
			{
				return remembered;
			}
			return DialogResult.None;
		}

		public static DialogResult Show(string message)
		{
			return ShowCore(null, null, ConfirmationButtons.OK, null, Application.ProductName, message, null, null);
		}

		public static DialogResult Show(string caption, string message)
		{
			return ShowCore(null, null, ConfirmationButtons.OK, null, caption, message, null, null);
		}

		public static DialogResult Show(ConfirmationButtons buttons, string caption, string message)
		{
			return ShowCore(null, null, buttons, null, caption, message, null, null);
		}

		public static DialogResult Show(ConfirmationButtons buttons, Icon icon, string caption, string message)
		{
			return ShowCore(null, null, buttons, icon, caption, message, null, null);
		}

		public static DialogResult Show(ConfirmationButtons buttons, Icon icon, string caption, string message, string helpLink)
		{
			return ShowCore(null, null, buttons, icon, caption, message, helpLink, null);
		}

		public static DialogResult Show(ConfirmationButtons buttons, Icon icon, string caption, string message, string helpLink, string details)
		{
			return ShowCore(null, null, buttons, icon, caption, message, helpLink, details);
		}

		public static DialogResult Show(IWin32Window owner, ConfirmationButtons buttons, string caption, string message)
		{
			return ShowCore(owner, null, buttons, null, caption, message, null, null);
		}

		public static DialogResult Show(IWin32Window owner, ConfirmationButtons buttons, Icon icon, string caption, string message)
		{
			return ShowCore(owner, null, buttons, icon, caption, message, null, null);
		}

		public static DialogResult Show(Enum confirmation, string caption, string message)
		{
			return ShowCore(null, confirmation, ConfirmationButtons.OK, null, caption, message, null, null);
		}

		public static DialogResult Show(Enum confirmation, ConfirmationButtons buttons, string caption, string message)
		{
			return ShowCore(null, confirmation, buttons, null, caption, message, null, null);
		}

		public static DialogResult Show(Enum confirmation, ConfirmationButtons buttons, Icon icon, string caption, string message)
		{
			return ShowCore(null, confirmation, buttons, icon, caption, message, null, null);
		}

		public static DialogResult Show(Enum confirmation, ConfirmationButtons buttons, Icon icon, string caption, string message, string helpLink, string details)
		{
			return ShowCore(null, confirmation, buttons, icon, caption, message, helpLink, details);
		}
	}
}
