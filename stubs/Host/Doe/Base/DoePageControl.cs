// Stand-in for the host IDE's object-editor pages: a page with a caption line and its own toolbar items.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;

namespace Quest.Toad.Doe.Base
{
	/// <summary>Extra layout data of a page whose rows are separated by lines.</summary>
	public class DoeLinedPageInfo
	{
		/// <summary>Whether the separating lines follow the page's rows when it is laid out again.</summary>
		public bool UpdateLines { get; set; }
	}

	/// <summary>One page of an object editor: shown in the editor's page list by its text and image.</summary>
	public class DoePageControl : UserControl
	{
		private readonly Label _header = new Label();
		private readonly ToolStrip _toolStrip = new ToolStrip();
		private readonly List<BarItem> _barItems = new List<BarItem>();
		private string _description;
		private string _currentDescriptionText;
		private int _imageIndex = -1;
		private bool _showLabel = true;
		private bool _showPage = true;

		/// <summary>Raised each time the page is brought forward.</summary>
		public event EventHandler PageShown;

		/// <summary>Raised when ShowPage changes.</summary>
		public event EventHandler ShowPageChanged;

		public DoePageControl()
		{
			_header.Dock = DockStyle.Top;
			_header.Height = 24;
			_header.Font = new Font(Font, FontStyle.Bold);
			_header.TextAlign = ContentAlignment.MiddleLeft;
			_toolStrip.Dock = DockStyle.Top;
			_toolStrip.GripStyle = ToolStripGripStyle.Hidden;
			_toolStrip.Visible = false;
			Controls.Add(_toolStrip);
			Controls.Add(_header);
			UpdateHeader(); // the caption line shows once it has a text: an empty one lay over the top of the page's own controls
		}

		/// <summary>The page's caption line text.</summary>
		[DefaultValue(null)]
		public string Description
		{
			get { return _description; }
			set
			{
				_description = value;
				UpdateHeader();
			}
		}

		/// <summary>Text shown in the caption line instead of Description; null shows Description.</summary>
		[Browsable(false)]
		public string CurrentDescriptionText
		{
			get { return _currentDescriptionText; }
			set
			{
				_currentDescriptionText = value;
				UpdateHeader();
			}
		}

		/// <summary>The page's image in the global image list.</summary>
		[DefaultValue(-1)]
		public int ImageIndex
		{
			get { return _imageIndex; }
			set { _imageIndex = value; }
		}

		/// <summary>Whether the caption line is shown.</summary>
		[DefaultValue(true)]
		public bool ShowLabel
		{
			get { return _showLabel; }
			set
			{
				_showLabel = value;
				UpdateHeader();
			}
		}

		/// <summary>Whether the page is listed in its editor.</summary>
		[DefaultValue(true)]
		public bool ShowPage
		{
			get { return _showPage; }
			set
			{
				if (_showPage == value) return;
				_showPage = value;
				if (ShowPageChanged != null) ShowPageChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>Layout data the editor keeps with the page.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object CustomData { get; set; }

		/// <summary>The page's own toolbar items.</summary>
		[Browsable(false)]
		public IList<BarItem> BarItems
		{
			get { return _barItems; }
		}

		/// <summary>The editor form the page is on.</summary>
		[Browsable(false)]
		public BaseDoeForm DoeForm
		{
			get { return FindForm() as BaseDoeForm; }
		}

		/// <summary>Adds an item to the page's toolbar; clicking it raises the item's click.</summary>
		public void AddBarItem(BarItem item)
		{
			if (item == null || _barItems.Contains(item)) return;
			_barItems.Add(item);
			ToolStripButton button = new ToolStripButton(item.Caption);
			button.Tag = item;
			button.Click += delegate { item.PerformClick(); };
			_toolStrip.Items.Add(button);
			_toolStrip.Visible = true;
		}

		/// <summary>
		/// The caption line and the toolbar stay behind the page's own controls: docked first, they keep the top, and a control
		/// the page docks lies below them (it lay under the toolbar).
		/// </summary>
		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			if (e.Control == _toolStrip || e.Control == _header) return;
			_toolStrip.SendToBack();
			_header.SendToBack();
		}

		/// <summary>Brings this page forward in its editor.</summary>
		public void Activate()
		{
			BaseDoeForm form = DoeForm;
			if (form != null)
			{
				form.ActivePage = this;
			}
		}

		/// <summary>Called by the editor when the page is brought forward.</summary>
		protected internal virtual void OnPageShown(EventArgs e)
		{
			if (PageShown != null) PageShown(this, e);
		}

		/// <summary>The page's caption in the editor's page list.</summary>
		public override string ToString()
		{
			if (!string.IsNullOrEmpty(Text)) return Text;
			return string.IsNullOrEmpty(_description) ? Name : _description;
		}

		private void UpdateHeader()
		{
			string text = _currentDescriptionText ?? _description;
			_header.Text = text ?? string.Empty;
			_header.Visible = _showLabel && !string.IsNullOrEmpty(text);
		}
	}
}
