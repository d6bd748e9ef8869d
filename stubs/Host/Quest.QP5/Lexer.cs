// Stand-in for the maker's SQL parser: the T-SQL tokenizer under the shell.
using System;
using System.Collections.Generic;

namespace Quest.QP5
{
	internal enum LexTokenKind
	{
		Whitespace,
		LineComment,
		BlockComment,
		Word,
		QuotedIdentifier,
		String,
		Number,
		Variable,
		Symbol
	}

	internal sealed class LexToken
	{
		public LexTokenKind Kind;
		public string Text;
		public int Offset;
		public int Line;
		public bool FirstOnLine;

		public int Size
		{
			get { return Text.Length; }
		}

		public bool IsTrivia
		{
			get { return Kind == LexTokenKind.Whitespace || Kind == LexTokenKind.LineComment || Kind == LexTokenKind.BlockComment; }
		}

		public bool IsWord(string word)
		{
			return Kind == LexTokenKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The name the token spells: quoted identifiers without their quotes.</summary>
		public string Name
		{
			get
			{
				if (Kind == LexTokenKind.QuotedIdentifier && Text.Length >= 2)
				{
					char close = Text[0] == '[' ? ']' : '"';
					return Text.Substring(1, Text.Length - 2).Replace(new string(close, 2), new string(close, 1));
				}
				return Text;
			}
		}
	}

	internal static class Lexer
	{
		public static List<LexToken> Tokenize(string text)
		{
			List<LexToken> tokens = new List<LexToken>();
			int i = 0;
			int line = 1;
			bool lineHasToken = false;
			while (i < text.Length)
			{
				int start = i;
				char c = text[i];
				LexTokenKind kind;
				if (char.IsWhiteSpace(c))
				{
					while (i < text.Length && char.IsWhiteSpace(text[i]))
						i++;
					kind = LexTokenKind.Whitespace;
				}
				else if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
				{
					while (i < text.Length && text[i] != '\n')
						i++;
					kind = LexTokenKind.LineComment;
				}
				else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
				{
					int depth = 0;
					while (i < text.Length)
					{
						if (text[i] == '/' && i + 1 < text.Length && text[i + 1] == '*') { depth++; i += 2; continue; }
						if (text[i] == '*' && i + 1 < text.Length && text[i + 1] == '/') { depth--; i += 2; if (depth == 0) break; continue; }
						i++;
					}
					kind = LexTokenKind.BlockComment;
				}
				else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < text.Length && text[i + 1] == '\''))
				{
					i += c == '\'' ? 1 : 2;
					while (i < text.Length)
					{
						if (text[i] == '\'')
						{
							if (i + 1 < text.Length && text[i + 1] == '\'') { i += 2; continue; }
							i++;
							break;
						}
						i++;
					}
					kind = LexTokenKind.String;
				}
				else if (c == '[' || c == '"')
				{
					char close = c == '[' ? ']' : '"';
					i++;
					while (i < text.Length)
					{
						if (text[i] == close)
						{
							if (i + 1 < text.Length && text[i + 1] == close) { i += 2; continue; }
							i++;
							break;
						}
						i++;
					}
					kind = LexTokenKind.QuotedIdentifier;
				}
				else if (char.IsDigit(c) || (c == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
				{
					while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '.'))
						i++;
					kind = LexTokenKind.Number;
				}
				else if (c == '@')
				{
					i++;
					while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '@' || text[i] == '#' || text[i] == '$'))
						i++;
					kind = LexTokenKind.Variable;
				}
				else if (char.IsLetter(c) || c == '_' || c == '#')
				{
					while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '#' || text[i] == '$' || text[i] == '@'))
						i++;
					kind = LexTokenKind.Word;
				}
				else
				{
					i++;
					kind = LexTokenKind.Symbol;
				}

				LexToken token = new LexToken { Kind = kind, Text = text.Substring(start, i - start), Offset = start, Line = line };
				if (!token.IsTrivia)
				{
					token.FirstOnLine = !lineHasToken;
					lineHasToken = true;
				}
				tokens.Add(token);
				for (int k = start; k < i; k++)
				{
					if (text[k] == '\n')
					{
						line++;
						lineHasToken = false;
					}
				}
			}
			return tokens;
		}
	}
}
