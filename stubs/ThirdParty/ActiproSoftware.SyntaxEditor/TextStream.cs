// Stand-in for the syntax editor's token stream: walks the words, numbers, strings, comments and symbols of a document.
using System;
using System.Collections.Generic;

namespace ActiproSoftware.SyntaxEditor
{
	/// <summary>One token of a document.</summary>
	public interface IToken
	{
		/// <summary>The kind of token, e.g. "IdentifierToken" or "WhitespaceToken".</summary>
		string Key { get; }
		int StartOffset { get; }
		int EndOffset { get; }
		int Length { get; }
	}

	/// <summary>Moves over the tokens of a document's text.</summary>
	public class TextStream
	{
		private sealed class TokenData : IToken
		{
			public TokenData(string key, int start, int end)
			{
				Key = key;
				StartOffset = start;
				EndOffset = end;
			}

			public string Key { get; private set; }
			public int StartOffset { get; private set; }
			public int EndOffset { get; private set; }
			public int Length { get { return EndOffset - StartOffset; } }
		}

		private readonly string _text;
		private readonly List<IToken> _tokens;
		private int _index;

		internal TextStream(Document document, int offset)
		{
			_text = document.Text;
			_tokens = Tokenize(_text);
			_index = 0;
			for (int i = 0; i < _tokens.Count; i++)
			{
				if (_tokens[i].StartOffset <= offset && offset < _tokens[i].EndOffset)
				{
					_index = i;
					break;
				}
				if (_tokens[i].StartOffset > offset)
					break;
				_index = i;
			}
			if (_tokens.Count > 0 && offset >= _text.Length)
				_index = _tokens.Count - 1;
		}

		/// <summary>The token the stream is on, or null for empty text.</summary>
		public IToken Token
		{
			get { return _index >= 0 && _index < _tokens.Count ? _tokens[_index] : null; }
		}

		/// <summary>The text of the token the stream is on.</summary>
		public string TokenText
		{
			get
			{
				IToken token = Token;
				return token == null ? string.Empty : _text.Substring(token.StartOffset, token.Length);
			}
		}

		public int Offset
		{
			get { IToken token = Token; return token == null ? 0 : token.StartOffset; }
		}

		/// <summary>Moves to the previous token; false at the first one.</summary>
		public bool GoToPreviousToken()
		{
			if (_index <= 0)
				return false;
			_index--;
			return true;
		}

		/// <summary>Moves to the next token; false at the last one.</summary>
		public bool GoToNextToken()
		{
			if (_index >= _tokens.Count - 1)
				return false;
			_index++;
			return true;
		}

		private static List<IToken> Tokenize(string text)
		{
			List<IToken> tokens = new List<IToken>();
			int i = 0;
			while (i < text.Length)
			{
				int start = i;
				char c = text[i];
				string key;
				if (c == '\r' || c == '\n')
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
						i++;
					i++;
					key = "LineTerminatorToken";
				}
				else if (char.IsWhiteSpace(c))
				{
					while (i < text.Length && char.IsWhiteSpace(text[i]) && text[i] != '\r' && text[i] != '\n')
						i++;
					key = "WhitespaceToken";
				}
				else if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
				{
					while (i < text.Length && text[i] != '\r' && text[i] != '\n')
						i++;
					key = "CommentToken";
				}
				else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
				{
					int end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
					i = end < 0 ? text.Length : end + 2;
					key = "CommentToken";
				}
				else if (c == '\'' || c == '"' || c == '[')
				{
					char close = c == '[' ? ']' : c;
					i++;
					while (i < text.Length)
					{
						if (text[i] == close)
						{
							if (i + 1 < text.Length && text[i + 1] == close)
							{
								i += 2;
								continue;
							}
							i++;
							break;
						}
						i++;
					}
					key = c == '\'' ? "StringToken" : "IdentifierToken";
				}
				else if (char.IsDigit(c))
				{
					while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '.'))
						i++;
					key = "NumberToken";
				}
				else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
				{
					while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '@' || text[i] == '#' || text[i] == '$'))
						i++;
					key = "IdentifierToken";
				}
				else
				{
					i++;
					key = "OperatorToken";
				}
				tokens.Add(new TokenData(key, start, i));
			}
			return tokens;
		}
	}
}
