// Stand-in for the syntax editor's code snippets: snippets read from code-snippet XML and inserted into an editor.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace ActiproSoftware.SyntaxEditor
{
	/// <summary>A piece of code with named fields ($id$) that take their default values when inserted.</summary>
	public class CodeSnippet
	{
		private readonly Dictionary<string, string> _defaults = new Dictionary<string, string>(StringComparer.Ordinal);

		public string Title { get; set; }
		public string Shortcut { get; set; }
		public string Description { get; set; }
		public string CodeText { get; set; }

		/// <summary>The default value of each field, by field id.</summary>
		public IDictionary<string, string> Declarations
		{
			get { return _defaults; }
		}

		/// <summary>The code with each field replaced by its default, and the $end$ and $selected$ marks taken out.</summary>
		public string GetText()
		{
			string code = CodeText ?? string.Empty;
			StringBuilder result = new StringBuilder(code.Length);
			int i = 0;
			while (i < code.Length)
			{
				int start = code.IndexOf('$', i);
				int end = start < 0 ? -1 : code.IndexOf('$', start + 1);
				if (start < 0 || end < 0)
				{
					result.Append(code, i, code.Length - i);
					break;
				}
				result.Append(code, i, start - i);
				string id = code.Substring(start + 1, end - start - 1);
				string value;
				if (id.Length == 0)
					result.Append('$');
				else if (_defaults.TryGetValue(id, out value))
					result.Append(value);
				else if (id != "end" && id != "selected")
					result.Append(code, start, end - start + 1);
				i = end + 1;
			}
			return result.ToString();
		}

		/// <summary>Reads every CodeSnippet element of a code-snippet document.</summary>
		public static CodeSnippet[] LoadFromXml(XmlDocument document, bool throwOnError)
		{
			List<CodeSnippet> snippets = new List<CodeSnippet>();
			if (document == null || document.DocumentElement == null)
				return snippets.ToArray();
			foreach (XmlElement element in FindAll(document.DocumentElement, "CodeSnippet"))
			{
				try
				{
					snippets.Add(Read(element));
				}
				catch (Exception)
				{
					if (throwOnError)
						throw;
				}
			}
			return snippets.ToArray();
		}

		private static CodeSnippet Read(XmlElement element)
		{
			CodeSnippet snippet = new CodeSnippet();
			XmlElement header = First(element, "Header");
			if (header != null)
			{
				snippet.Title = TextOf(First(header, "Title"));
				snippet.Shortcut = TextOf(First(header, "Shortcut"));
				snippet.Description = TextOf(First(header, "Description"));
			}
			XmlElement body = First(element, "Snippet");
			if (body != null)
			{
				XmlElement declarations = First(body, "Declarations");
				if (declarations != null)
				{
					foreach (XmlNode node in declarations.ChildNodes)
					{
						XmlElement literal = node as XmlElement;
						if (literal == null)
							continue;
						string id = TextOf(First(literal, "ID"));
						if (!string.IsNullOrEmpty(id))
							snippet._defaults[id] = TextOf(First(literal, "Default")) ?? id;
					}
				}
				snippet.CodeText = TextOf(First(body, "Code"));
			}
			return snippet;
		}

		private static IEnumerable<XmlElement> FindAll(XmlElement root, string localName)
		{
			if (root.LocalName == localName)
			{
				yield return root;
				yield break;
			}
			foreach (XmlNode node in root.ChildNodes)
			{
				XmlElement child = node as XmlElement;
				if (child == null)
					continue;
				foreach (XmlElement found in FindAll(child, localName))
					yield return found;
			}
		}

		private static XmlElement First(XmlElement parent, string localName)
		{
			foreach (XmlNode node in parent.ChildNodes)
			{
				XmlElement child = node as XmlElement;
				if (child != null && child.LocalName == localName)
					return child;
			}
			return null;
		}

		private static string TextOf(XmlElement element)
		{
			return element == null ? null : element.InnerText;
		}
	}

	/// <summary>The snippet support of one editor.</summary>
	public class CodeSnippetsManager
	{
		private readonly SyntaxEditor _editor;

		internal CodeSnippetsManager(SyntaxEditor editor)
		{
			_editor = editor;
		}

		/// <summary>Inserts the snippet's text at the caret and leaves the caret after it.</summary>
		public void Activate(CodeSnippet snippet)
		{
			if (snippet == null)
				throw new ArgumentNullException("snippet");
			_editor.SelectedView.InsertText(snippet.GetText());
		}
	}

	/// <summary>The prompt features of one editor.</summary>
	public class IntelliPrompt
	{
		internal IntelliPrompt(SyntaxEditor editor)
		{
			CodeSnippets = new CodeSnippetsManager(editor);
		}

		public CodeSnippetsManager CodeSnippets { get; private set; }
	}
}
