// Stand-in for the syntax editor's document: the text an editor shows, its language, and a token stream over it.
using System;
using System.IO;
using System.Text;

namespace ActiproSoftware.SyntaxEditor
{
	public delegate void DocumentModificationEventHandler(object sender, DocumentModificationEventArgs e);

	/// <summary>Data of a change to a document's text.</summary>
	public class DocumentModificationEventArgs : EventArgs
	{
		public DocumentModificationEventArgs(Document document)
		{
			Document = document;
		}

		/// <summary>The document whose text changed.</summary>
		public Document Document { get; private set; }
	}

	/// <summary>A language an editor's text is written in.</summary>
	public class SyntaxLanguage
	{
		private static readonly SyntaxLanguage s_plainText = new SyntaxLanguage("PlainText");

		public SyntaxLanguage(string key)
		{
			Key = key;
		}

		/// <summary>The language with no syntax of its own.</summary>
		public static SyntaxLanguage PlainText
		{
			get { return s_plainText; }
		}

		public string Key { get; set; }

		public override string ToString()
		{
			return Key;
		}
	}

	/// <summary>The text an editor shows.</summary>
	public class Document
	{
		private string _text = string.Empty;
		private SyntaxLanguage _language = SyntaxLanguage.PlainText;
		private bool _readOnly;

		/// <summary>Raised after the text changes.</summary>
		public event DocumentModificationEventHandler TextChanged;

		/// <summary>Raised when ReadOnly changes.</summary>
		public event EventHandler ReadOnlyChanged;

		public string Text
		{
			get { return _text; }
			set
			{
				string text = value ?? string.Empty;
				if (text == _text)
					return;
				_text = text;
				OnTextChanged();
			}
		}

		public int Length
		{
			get { return _text.Length; }
		}

		public SyntaxLanguage Language
		{
			get { return _language; }
			set { _language = value ?? SyntaxLanguage.PlainText; }
		}

		public bool ReadOnly
		{
			get { return _readOnly; }
			set
			{
				if (_readOnly == value)
					return;
				_readOnly = value;
				ReadOnlyChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>Adds text at the end.</summary>
		public void AppendText(string text)
		{
			if (string.IsNullOrEmpty(text))
				return;
			Text = _text + text;
		}

		/// <summary>Replaces the text with the whole content of a stream.</summary>
		public void LoadFile(Stream stream, Encoding encoding)
		{
			using (StreamReader reader = new StreamReader(stream, encoding ?? Encoding.UTF8, true, 4096, true))
				Text = reader.ReadToEnd();
		}

		/// <summary>Replaces the text with the content of a file.</summary>
		public void LoadFile(string path)
		{
			Text = File.ReadAllText(path);
		}

		/// <summary>Writes the text to a file.</summary>
		public void SaveFile(string path)
		{
			File.WriteAllText(path, _text);
		}

		/// <summary>A stream over the text's tokens, placed on the token at the offset.</summary>
		public TextStream GetTextStream(int offset)
		{
			return new TextStream(this, offset);
		}

		internal void InsertText(int offset, string text)
		{
			offset = Math.Max(0, Math.Min(offset, _text.Length));
			Text = _text.Substring(0, offset) + text + _text.Substring(offset);
		}

		protected virtual void OnTextChanged()
		{
			TextChanged?.Invoke(this, new DocumentModificationEventArgs(this));
		}
	}
}
