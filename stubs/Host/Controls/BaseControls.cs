// Stand-in for the host IDE's base user control, label and OK/Cancel button panel.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Quest.Toad.Controls
{
	/// <summary>The host's base user control, with the host's help, image and tool-tip providers.</summary>
	public class BaseUserControl : XtraUserControl, ISupportInitialize
	{
		protected IContainer components;
		public HelpTopicProvider helpTopicProvider;
		public GlobalImageListManager globalImageListManager;
		public ToadToolTipController toolTip;

		public BaseUserControl()
		{
			components = new Container();
			helpTopicProvider = new HelpTopicProvider(components);
			globalImageListManager = new GlobalImageListManager(components);
			toolTip = new ToadToolTipController(components);
		}

		/// <summary>Designer initialisation: layout is held until EndInit.</summary>
		public void BeginInit() { SuspendLayout(); }
		public void EndInit() { ResumeLayout(); }

		private bool _finalizing;

		/// <summary>A control left to the collector is past its use: the finalizer's Dispose(false) comes after this.</summary>
		~BaseUserControl()
		{
			_finalizing = true;
		}

		/// <summary>False once the control is disposing (or being finalized) or disposed.</summary>
		protected bool IsNotDisposingOrDisposed()
		{
			return !_finalizing && !Disposing && !IsDisposed;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>The host's label: a label that can show an image of the global image list.</summary>
	public class ToadLabel : Label
	{
		private int _globalImageIndex = -1;
		private Quest.Toad.Providers.GlobalImageList _globalImageList = Quest.Toad.Providers.GlobalImageList.None;

		[DefaultValue(-1)]
		public int GlobalImageIndex
		{
			get { return _globalImageIndex; }
			set
			{
				_globalImageIndex = value;
				if (value >= 0 && value < GlobalImageListManager.ImageList.Images.Count)
				{
					ImageList = GlobalImageListManager.ImageList;
					ImageIndex = value;
					ImageAlign = ContentAlignment.MiddleLeft;
				}
				else
				{
					ImageList = null;
				}
			}
		}

		public Quest.Toad.Providers.GlobalImageList GlobalImageList
		{
			get { return _globalImageList; }
			set { _globalImageList = value; }
		}
	}

	/// <summary>Button sets of a ButtonPanelControl.</summary>
	public enum ButtonPanelType
	{
		OK,
		OKCancel,
		OkCancelHelp,
		Close,
	}

	/// <summary>A bottom panel with the dialog's OK/Cancel/Help buttons.</summary>
	public class ButtonPanelControl : Panel
	{
		private readonly List<SimpleButton> _buttons = new List<SimpleButton>();
		private ButtonPanelType _buttonType = ButtonPanelType.OKCancel;
		private int _buttonDistance = 8;
		private int _buttonMargin = 4;
		private bool _drawSeparator;

		public event EventHandler OKButtonClick;
		public event EventHandler CancelButtonClick;
		public event EventHandler HelpButtonClick;

		public ButtonPanelControl()
		{
			Dock = DockStyle.Bottom;
			Height = 40;
			CreateButtons();
		}

		public IList<SimpleButton> Buttons
		{
			get { return _buttons; }
		}

		public ButtonPanelType ButtonType
		{
			get { return _buttonType; }
			set
			{
				_buttonType = value;
				CreateButtons();
			}
		}

		public int ButtonDistance
		{
			get { return _buttonDistance; }
			set { _buttonDistance = value; LayoutButtons(); }
		}

		public int ButtonMargin
		{
			get { return _buttonMargin; }
			set { _buttonMargin = value; LayoutButtons(); }
		}

		public bool ButtonOkExtendedSizeOn { get; set; }

		public DialogResult DefaultResult { get; set; }

		public bool DrawSeparator
		{
			get { return _drawSeparator; }
			set { _drawSeparator = value; Invalidate(); }
		}

		public bool Expanded { get; set; }

		private void CreateButtons()
		{
			foreach (SimpleButton button in _buttons)
			{
				Controls.Remove(button);
				button.Dispose();
			}
			_buttons.Clear();

			AddButton("OK", "OK", DialogResult.OK, delegate { if (OKButtonClick != null) OKButtonClick(this, EventArgs.Empty); });
			if (_buttonType != ButtonPanelType.OK)
			{
				AddButton(_buttonType == ButtonPanelType.Close ? "Close" : "Cancel", "CANCEL", DialogResult.Cancel, delegate { if (CancelButtonClick != null) CancelButtonClick(this, EventArgs.Empty); });
			}
			if (_buttonType == ButtonPanelType.OkCancelHelp)
			{
				AddButton("Help", "HELP", DialogResult.None, delegate
				{
					if (HelpButtonClick != null) HelpButtonClick(this, EventArgs.Empty);
					else
					{
						Form form = FindForm();
						if (form != null) SendKeys.Send("{F1}");
					}
				});
			}
			LayoutButtons();
		}

		private void AddButton(string text, string tag, DialogResult result, EventHandler click)
		{
			SimpleButton button = new SimpleButton();
			button.Text = text;
			button.Tag = tag;
			button.DialogResult = result;
			button.Click += click;
			_buttons.Add(button);
			Controls.Add(button);
		}

		private void LayoutButtons()
		{
			int x = ClientSize.Width - _buttonMargin;
			for (int i = _buttons.Count - 1; i >= 0; i--)
			{
				SimpleButton button = _buttons[i];
				button.Size = new Size(75, 23);
				x -= button.Width;
				button.Location = new Point(x, (ClientSize.Height - button.Height) / 2);
				button.Anchor = AnchorStyles.Right | AnchorStyles.Top;
				x -= _buttonDistance;
			}
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			Form form = FindForm();
			if (form != null && _buttons.Count > 0)
			{
				form.AcceptButton = _buttons[0];
				if (_buttons.Count > 1 && _buttonType != ButtonPanelType.OK)
				{
					form.CancelButton = _buttons[1];
				}
			}
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			LayoutButtons();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (_drawSeparator)
			{
				e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, Width, 0);
			}
		}
	}
}

namespace Quest.Toad.Controls
{
	/// <summary>A page of the host's options dialog; SaveConfig stores what the user set.</summary>
	public class ConfigControl : BaseUserControl
	{
		public ConfigControl()
		{
			// The size the host's options pages are designed at: a page's designer writes no size of its own, and its
			// anchored fields keep their distance to this size's edges when the dialog sizes the page.
			Size = new Size(440, 360);
		}

		/// <summary>Stores the page's settings (called when the options dialog is accepted).</summary>
		public virtual void SaveConfig()
		{
		}
	}
}
