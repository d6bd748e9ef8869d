// Stand-in for the syntax editor control: a WinForms text box over a Document, with caret, selection and view settings.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
	/// <summary>How an editor may be split into views.</summary>
	public enum SyntaxEditorSplitType
	{
		None = 0,
		NoSplit = None,
		OneWayVertical,
		OneWayHorizontal,
		DualHorizontal,
		DualVertical,
		FourWay
	}

	/// <summary>How long lines wrap.</summary>
	public enum WordWrapType
	{
		None = 0,
		Word,
		Token,
		AnyCharacter
	}

	/// <summary>The caret of an editor.</summary>
	public class Caret
	{
		private readonly SyntaxEditor _editor;

		internal Caret(SyntaxEditor editor)
		{
			_editor = editor;
		}

		/// <summary>The caret's offset in the document text; setting it clears the selection.</summary>
		public int Offset
		{
			get { return _editor.TextBox.SelectionStart; }
			set
			{
				TextBox box = _editor.TextBox;
				box.SelectionStart = Math.Max(0, Math.Min(value, box.TextLength));
				box.SelectionLength = 0;
				box.ScrollToCaret();
			}
		}
	}

	/// <summary>The selection of a view.</summary>
	public class Selection
	{
		private readonly SyntaxEditor _editor;

		internal Selection(SyntaxEditor editor)
		{
			_editor = editor;
		}

		public int StartOffset
		{
			get { return _editor.TextBox.SelectionStart; }
		}

		public int EndOffset
		{
			get { return _editor.TextBox.SelectionStart + _editor.TextBox.SelectionLength; }
		}

		public void SelectAll()
		{
			_editor.TextBox.SelectAll();
		}
	}

	/// <summary>A view of an editor's document.</summary>
	public class EditorView
	{
		private readonly SyntaxEditor _editor;

		internal EditorView(SyntaxEditor editor)
		{
			_editor = editor;
			Selection = new Selection(editor);
		}

		public Selection Selection { get; private set; }

		/// <summary>The selected text.</summary>
		public string SelectedText
		{
			get { return _editor.TextBox.SelectedText; }
		}

		public void CopyToClipboard()
		{
			if (_editor.TextBox.SelectionLength > 0)
				_editor.TextBox.Copy();
		}

		public void PasteFromClipboard()
		{
			if (!_editor.Document.ReadOnly)
				_editor.TextBox.Paste();
		}

		/// <summary>Puts text in place of the selection and leaves the caret after it.</summary>
		public void InsertText(string text)
		{
			if (_editor.Document.ReadOnly)
				return;
			TextBox box = _editor.TextBox;
			int start = box.SelectionStart;
			string current = _editor.Document.Text;
			string inserted = text ?? string.Empty;
			_editor.Document.Text = current.Substring(0, start) + inserted + current.Substring(start + box.SelectionLength);
			box.SelectionStart = start + inserted.Length;
			box.SelectionLength = 0;
			box.ScrollToCaret();
		}
	}

	/// <summary>
	/// A code editor control: a multi-line text box that shows and edits a Document. Edits in the
	/// box go to the document, and changes to the document show in the box.
	/// </summary>
	[DefaultEvent("DocumentTextChanged")]
	public class SyntaxEditor : Control
	{
		private readonly TextBox _textBox;
		// One font for every editor: Mono's drawing library frees a font left to the finalizer on its own thread, which isn't safe beside the UI thread's drawing.
		private static readonly Font s_font = new Font(FontFamily.GenericMonospace, 9.75f);
		private readonly Caret _caret;
		private readonly EditorView _view;
		private readonly IntelliPrompt _intelliPrompt;
		private Document _document;
		private bool _syncing;
		private WordWrapType _wordWrap = WordWrapType.None;
		private SyntaxEditorSplitType _splitType = SyntaxEditorSplitType.None;
		private bool _hasHorizontalSplit = true;
		private bool _hasVerticalSplit = true;
		private bool _indicatorMarginVisible = true;
		private bool _contentDividersVisible = true;

		public SyntaxEditor()
		{
			_textBox = new TextBox();
			_textBox.Multiline = true;
			_textBox.AcceptsReturn = true;
			_textBox.AcceptsTab = true;
			_textBox.WordWrap = false;
			_textBox.MaxLength = 0;
			_textBox.ScrollBars = ScrollBars.Both;
			_textBox.HideSelection = false;
			_textBox.BorderStyle = BorderStyle.None;
			_textBox.Dock = DockStyle.Fill;
			_textBox.Font = s_font;
			_textBox.TextChanged += OnBoxTextChanged;
			_textBox.MouseUp += (s, e) => OnMouseUp(e); // a click in the text is a click in the editor (its context menu)
			Controls.Add(_textBox);

			_caret = new Caret(this);
			_view = new EditorView(this);
			_intelliPrompt = new IntelliPrompt(this);
			Document = new Document();
		}

		/// <summary>Raised after the document's text changes.</summary>
		public event DocumentModificationEventHandler DocumentTextChanged;

		internal TextBox TextBox
		{
			get { return _textBox; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Document Document
		{
			get { return _document; }
			set
			{
				Document document = value ?? new Document();
				if (document == _document)
					return;
				if (_document != null)
				{
					_document.TextChanged -= OnDocumentTextChanged;
					_document.ReadOnlyChanged -= OnDocumentReadOnlyChanged;
				}
				_document = document;
				_document.TextChanged += OnDocumentTextChanged;
				_document.ReadOnlyChanged += OnDocumentReadOnlyChanged;
				_textBox.ReadOnly = _document.ReadOnly;
				ShowDocumentText();
			}
		}

		/// <summary>The document's text.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Text
		{
			get { return _document.Text; }
			set { _document.Text = value; }
		}

		[Browsable(false)]
		public Caret Caret
		{
			get { return _caret; }
		}

		[Browsable(false)]
		public EditorView SelectedView
		{
			get { return _view; }
		}

		[Browsable(false)]
		public IntelliPrompt IntelliPrompt
		{
			get { return _intelliPrompt; }
		}

		[DefaultValue(WordWrapType.None)]
		public WordWrapType WordWrap
		{
			get { return _wordWrap; }
			set
			{
				_wordWrap = value;
				_textBox.WordWrap = value != WordWrapType.None;
				_textBox.ScrollBars = _textBox.WordWrap ? ScrollBars.Vertical : ScrollBars.Both;
			}
		}

		/// <summary>How the editor is split into views; this editor shows one view whatever the value.</summary>
		[DefaultValue(SyntaxEditorSplitType.None)]
		public SyntaxEditorSplitType SplitType
		{
			get { return _splitType; }
			set { _splitType = value; }
		}

		/// <summary>Whether the user may split the editor horizontally.</summary>
		[DefaultValue(true)]
		public bool HasHorizontalSplit
		{
			get { return _hasHorizontalSplit; }
			set { _hasHorizontalSplit = value; }
		}

		/// <summary>Whether the user may split the editor vertically.</summary>
		[DefaultValue(true)]
		public bool HasVerticalSplit
		{
			get { return _hasVerticalSplit; }
			set { _hasVerticalSplit = value; }
		}

		/// <summary>Whether the margin for breakpoints and bookmarks shows.</summary>
		[DefaultValue(true)]
		public bool IndicatorMarginVisible
		{
			get { return _indicatorMarginVisible; }
			set { _indicatorMarginVisible = value; Invalidate(); }
		}

		/// <summary>Whether divider lines between blocks show.</summary>
		[DefaultValue(true)]
		public bool ContentDividersVisible
		{
			get { return _contentDividersVisible; }
			set { _contentDividersVisible = value; Invalidate(); }
		}

		protected override Size DefaultSize
		{
			get { return new Size(200, 100); }
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			_textBox.Focus();
		}

		// Mono sets a multi-line text box, as it makes its handle, back to the height last set on it (a line), not its docked one: the box
		// is docked again once made (an editor on a page shown later, such as the session browser's Last T-SQL, showed it a line high).
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			PerformLayout();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			_textBox.Font = Font;
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
			_textBox.BackColor = BackColor;
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged(e);
			_textBox.ForeColor = ForeColor;
		}

		protected virtual void OnDocumentTextChanged(DocumentModificationEventArgs e)
		{
			DocumentTextChanged?.Invoke(this, e);
		}

		private void ShowDocumentText()
		{
			if (_textBox.Text == _document.Text)
				return;
			_syncing = true;
			try
			{
				_textBox.Text = _document.Text;
			}
			finally
			{
				_syncing = false;
			}
		}

		private void OnDocumentTextChanged(object sender, DocumentModificationEventArgs e)
		{
			if (!_syncing)
				ShowDocumentText();
			OnDocumentTextChanged(e);
			OnTextChanged(EventArgs.Empty);
		}

		private void OnDocumentReadOnlyChanged(object sender, EventArgs e)
		{
			_textBox.ReadOnly = _document.ReadOnly;
		}

		private void OnBoxTextChanged(object sender, EventArgs e)
		{
			if (_syncing)
				return;
			_syncing = true;
			try
			{
				_document.Text = _textBox.Text;
			}
			finally
			{
				_syncing = false;
			}
		}
	}
}
