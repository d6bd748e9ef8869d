// Stand-in for the host IDE's wizard control: pages shown one at a time with Back, Next/Finish and Cancel buttons.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace Quest.Toad.Controls.Wizard
{
	/// <summary>The kind of a wizard page.</summary>
	public enum WizardPageStyle
	{
		Standard,
		Welcome,
		Finish,
		Completion = Finish,
		Custom,
	}

	/// <summary>Passed when a page is left or entered. Setting Page redirects the wizard to another page; Cancel stays on the current one.</summary>
	public class PageEventArgs : EventArgs
	{
		private WizardPage _page;

		public PageEventArgs(WizardPage page)
		{
			_page = page;
		}

		/// <summary>The page the wizard goes to.</summary>
		public WizardPage Page
		{
			get { return _page; }
			set { _page = value; }
		}

		public bool Cancel { get; set; }
	}

	public delegate void PageEventHandler(object sender, PageEventArgs e);

	/// <summary>A page of a wizard.</summary>
	public class WizardPage : Panel
	{
		private static Image s_leftSideImage;
		private static Image s_interiorImage;
		private WizardPageStyle _pageStyle = WizardPageStyle.Standard;
		private string _title;
		private string _description;

		/// <summary>Raised when the page is entered by Next.</summary>
		public event EventHandler ShowFromNext;
		/// <summary>Raised when the page is entered by Back.</summary>
		public event EventHandler ShowFromBack;
		/// <summary>Raised when the page is left by Next; handlers may redirect or cancel.</summary>
		public event PageEventHandler CloseFromNext;
		/// <summary>Raised when the page is left by Back; handlers may redirect or cancel.</summary>
		public event PageEventHandler CloseFromBack;

		public WizardPage()
		{
			Dock = DockStyle.Fill;
		}

		/// <summary>The image at the left of welcome and finish pages.</summary>
		public static Image ToadWizardLeftSideImage
		{
			get
			{
				if (s_leftSideImage == null) s_leftSideImage = new Bitmap(164, 314);
				return s_leftSideImage;
			}
		}

		/// <summary>The image at the top right of interior pages.</summary>
		public static Image ToadWizardInteriorImage
		{
			get
			{
				if (s_interiorImage == null) s_interiorImage = new Bitmap(48, 48);
				return s_interiorImage;
			}
		}

		[DefaultValue(WizardPageStyle.Standard)]
		public WizardPageStyle PageStyle
		{
			get { return _pageStyle; }
			set { _pageStyle = value; }
		}

		public string PageTitle
		{
			get { return _title; }
			set { _title = value; }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		internal void RaiseShowFromNext(PageEventArgs e) { if (ShowFromNext != null) ShowFromNext(this, e); }
		internal void RaiseShowFromBack(PageEventArgs e) { if (ShowFromBack != null) ShowFromBack(this, e); }
		internal void RaiseCloseFromNext(PageEventArgs e) { if (CloseFromNext != null) CloseFromNext(this, e); }
		internal void RaiseCloseFromBack(PageEventArgs e) { if (CloseFromBack != null) CloseFromBack(this, e); }
	}

	/// <summary>The pages of a wizard, in order.</summary>
	public class WizardPageCollection : List<WizardPage>
	{
		private readonly Wizard _owner;

		internal WizardPageCollection(Wizard owner)
		{
			_owner = owner;
		}

		public new void Add(WizardPage page)
		{
			base.Add(page);
			_owner.OnPagesChanged();
		}

		public void AddRange(WizardPage[] pages)
		{
			base.AddRange(pages);
			_owner.OnPagesChanged();
		}

		public new bool Remove(WizardPage page)
		{
			bool removed = base.Remove(page);
			_owner.OnPagesChanged();
			return removed;
		}
	}

	/// <summary>A wizard: shows its pages one at a time; Next/Back raise the pages' events; Finish and Cancel close the form.</summary>
	public class Wizard : UserControl
	{
		private readonly WizardPageCollection _pages;
		private readonly Panel _header = new Panel();
		private readonly Label _title = new Label();
		private readonly Label _description = new Label();
		private readonly Panel _buttons = new Panel();
		private readonly Button _back = new Button();
		private readonly Button _next = new Button();
		private readonly Button _cancel = new Button();
		private readonly AppearanceObject _appearance = new AppearanceObject();
		private readonly Stack<WizardPage> _history = new Stack<WizardPage>();
		private WizardPage _current;
		private bool _nextEnabled = true;
		private bool _backEnabled = true;

		/// <summary>Raised when Finish is clicked on the last page.</summary>
		public event EventHandler Finish;
		/// <summary>Raised when Cancel is clicked.</summary>
		public event CancelEventHandler Cancel;

		public Wizard()
		{
			_pages = new WizardPageCollection(this);
			Dock = DockStyle.Fill;

			_header.Dock = DockStyle.Top;
			_header.Height = 56;
			_header.BackColor = SystemColors.Window;
			_title.Font = new Font(Font, FontStyle.Bold);
			_title.SetBounds(12, 8, 500, 18);
			_description.SetBounds(24, 28, 500, 24);
			_header.Controls.Add(_title);
			_header.Controls.Add(_description);

			_buttons.Dock = DockStyle.Bottom;
			_buttons.Height = 44;
			_back.Text = "< Back";
			_next.Text = "Next >";
			_cancel.Text = "Cancel";
			foreach (Button button in new Button[] { _back, _next, _cancel })
			{
				button.Size = new Size(80, 24);
				button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				_buttons.Controls.Add(button);
			}
			_buttons.Resize += delegate { LayoutButtons(); };
			_back.Click += delegate { Back(); };
			_next.Click += delegate { Next(); };
			_cancel.Click += delegate { OnCancel(); };

			Controls.Add(_header);
			Controls.Add(_buttons);
		}

		public WizardPageCollection Pages
		{
			get { return _pages; }
		}

		public AppearanceObject Appearance
		{
			get { return _appearance; }
		}

		[Browsable(false)]
		public WizardPage CurrentPage
		{
			get { return _current; }
		}

		public bool NextEnabled
		{
			get { return _nextEnabled; }
			set { _nextEnabled = value; UpdateButtons(); }
		}

		public bool BackEnabled
		{
			get { return _backEnabled; }
			set { _backEnabled = value; UpdateButtons(); }
		}

		public bool CancelEnabled
		{
			get { return _cancel.Enabled; }
			set { _cancel.Enabled = value; }
		}

		internal void OnPagesChanged()
		{
			foreach (WizardPage page in _pages)
			{
				if (page.Parent != this) Controls.Add(page);
				page.Visible = page == _current;
			}
			if (_current != null && !_pages.Contains(_current)) _current = null;
			if (_current == null && _pages.Count > 0 && IsHandleCreated) ShowPage(_pages[0]);
			UpdateButtons();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (_current == null && _pages.Count > 0)
			{
				WizardPage first = _pages[0];
				first.RaiseShowFromNext(new PageEventArgs(first));
				ShowPage(first);
			}
			Form form = FindForm();
			if (form != null && form.CancelButton == null) form.CancelButton = _cancel;
			LayoutButtons();
		}

		/// <summary>Goes to the next page (or finishes on the last one).</summary>
		public void Next()
		{
			if (_current == null) return;
			int index = _pages.IndexOf(_current);
			if (index == _pages.Count - 1)
			{
				PageEventArgs closing = new PageEventArgs(null);
				_current.RaiseCloseFromNext(closing);
				if (closing.Cancel) return;
				OnFinish();
				return;
			}
			PageEventArgs args = new PageEventArgs(_pages[index + 1]);
			_current.RaiseCloseFromNext(args);
			// A handler that removed the next page goes on to the page now after this one.
			if (!_pages.Contains(args.Page) && args.Page != null && index + 1 < _pages.Count) args.Page = _pages[index + 1];
			if (args.Cancel || args.Page == null || args.Page == _current) return;
			_history.Push(_current);
			WizardPage target = args.Page;
			PageEventArgs showing = new PageEventArgs(target);
			// The page is current while its handlers run: one that moves on (Next or Back) has shown the page it went to.
			_current = target;
			target.RaiseShowFromNext(showing);
			if (_current == target) ShowPage(showing.Page ?? target);
		}

		/// <summary>Goes back to the page shown before.</summary>
		public void Back()
		{
			if (_current == null) return;
			WizardPage previous = _history.Count > 0 ? _history.Peek() : null;
			if (previous == null)
			{
				int index = _pages.IndexOf(_current);
				if (index <= 0) return;
				previous = _pages[index - 1];
			}
			PageEventArgs args = new PageEventArgs(previous);
			_current.RaiseCloseFromBack(args);
			if (args.Cancel || args.Page == null) return;
			if (_history.Count > 0) _history.Pop();
			WizardPage target = args.Page;
			PageEventArgs showing = new PageEventArgs(target);
			_current = target;
			target.RaiseShowFromBack(showing);
			if (_current == target) ShowPage(showing.Page ?? target);
		}

		private void ShowPage(WizardPage page)
		{
			if (page.Parent != this) Controls.Add(page);
			foreach (WizardPage other in _pages) other.Visible = other == page;
			page.Visible = true;
			page.BringToFront();
			_current = page;
			_title.Text = page.PageTitle ?? string.Empty;
			_description.Text = page.Description ?? string.Empty;
			_header.Visible = page.PageStyle == WizardPageStyle.Standard || page.PageStyle == WizardPageStyle.Custom;
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			int index = _current == null ? -1 : _pages.IndexOf(_current);
			bool last = index >= 0 && index == _pages.Count - 1;
			_next.Text = last ? "Finish" : "Next >";
			_next.Enabled = _nextEnabled && _current != null;
			_back.Enabled = _backEnabled && index > 0;
		}

		private void LayoutButtons()
		{
			int x = _buttons.ClientSize.Width - 8;
			foreach (Button button in new Button[] { _cancel, _next, _back })
			{
				x -= button.Width;
				button.Location = new Point(x, 10);
				x -= button == _cancel ? 12 : 4;
			}
		}

		private void OnFinish()
		{
			if (Finish != null) Finish(this, EventArgs.Empty);
			Form form = FindForm();
			if (form != null)
			{
				form.DialogResult = DialogResult.OK;
				if (!form.Modal) form.Close();
			}
		}

		private void OnCancel()
		{
			CancelEventArgs args = new CancelEventArgs();
			if (Cancel != null) Cancel(this, args);
			if (args.Cancel) return;
			Form form = FindForm();
			if (form != null)
			{
				form.DialogResult = DialogResult.Cancel;
				if (!form.Modal) form.Close();
			}
		}
	}
}
