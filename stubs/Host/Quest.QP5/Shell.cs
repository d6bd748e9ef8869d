// Stand-in for the maker's SQL parser: a shell that cuts a script into chunks (batches and statements) and describes each as parse-info XML.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace Quest.QP5
{
	public enum Language
	{
		SqlServer,
		SQLServer2005
	}

	public enum ParseInfoVersion
	{
		default_ParseInfoVersion,
		PV_TREE
	}

	[Flags]
	public enum LanguageExtensions
	{
		None = 0,
		GO = 1,
		COMPUTE = 2,
		OPENQUERY = 4,
		OrFolderPopulation = 8
	}

	/// <summary>What parse info to give. This parser gives the same tree for every flag.</summary>
	[Flags]
	public enum ParseInfoFlag
	{
		NONE = 0,
		ElementInfo = 1,
		SaveOriginal = 2,
		INCLUDE_QNAME_TOKEN = 4,
		FLAG_26 = 1 << 26,
		FLAG_29 = 1 << 29
	}

	/// <summary>The kind of a chunk or piece.</summary>
	public enum ChunkTypes
	{
		Unknown = 0,
		Comment,
		LineComment,
		BlockComment,
		Identifier,
		String,
		statement,
		blockstatement,
		function,
		procedure,
		trigger,
		/// <summary>A piece that declares variables.</summary>
		DECLARE,
		/// <summary>A piece that creates a table.</summary>
		CREATE_TABLE
	}

	public enum PiItemValueType
	{
		pivNIL,
		pivNode,
		pivString
	}

	/// <summary>The result of an XPath query on a chunk's parse info.</summary>
	public class PiItem
	{
		public PiItem(PiItemValueType type, string value)
		{
			Type = type;
			Value = value;
		}

		public PiItemValueType Type { get; private set; }
		public string Value { get; private set; }
	}

	/// <summary>Something the parser found: a chunk or a piece of one.</summary>
	public interface IParsable
	{
		ChunkTypes ChunkType { get; }
		ChunkTypes ContentType { get; }
		/// <summary>1-based line of its first character.</summary>
		int Line { get; }
		int Offset { get; }
		int Length { get; }
		string Text { get; }
		int PieceCount { get; }
		IParsable[] Pieces { get; }
		/// <summary>The parse info of the statement part, as XML.</summary>
		XmlDocument ParseInfo();
	}

	/// <summary>Cuts scripts into chunks.</summary>
	public class Shell
	{
		private static int s_initFlags;

		public Shell(Language language)
		{
			Language = language;
			ChunkTerminator = "GO";
			ParseInfoVersion = ParseInfoVersion.default_ParseInfoVersion;
		}

		/// <summary>Sets up the parser for the process.</summary>
		public static void Init(int flags)
		{
			s_initFlags = flags;
		}

		public Language Language { get; private set; }
		public ParseInfoVersion ParseInfoVersion { get; private set; }
		public LanguageExtensions LanguageExtensions { get; private set; }

		/// <summary>The line that ends a batch, e.g. GO.</summary>
		public string ChunkTerminator { get; set; }
		public string ParameterPrefix { get; set; }
		public string ParameterSuffix { get; set; }
		public string ParameterEscape { get; set; }
		/// <summary>Lines matching this are client commands, chunks of their own.</summary>
		public string UserBatchRegexp { get; set; }

		public void SetParseInfoVersion(ParseInfoVersion version)
		{
			ParseInfoVersion = version;
		}

		public void SetLanguageExtensions(LanguageExtensions extensions)
		{
			LanguageExtensions = extensions;
		}

		public IEnumerable<Chunk> Chunks(string text)
		{
			return Chunks(text, ParseInfoVersion);
		}

		/// <summary>The chunks of a script: each batch, cut at statement starts unless it creates a routine or view.</summary>
		public IEnumerable<Chunk> Chunks(string text, ParseInfoVersion version)
		{
			List<Chunk> chunks = new List<Chunk>();
			if (string.IsNullOrEmpty(text))
				return chunks;
			List<LexToken> tokens = Lexer.Tokenize(text);
			Regex userBatch = string.IsNullOrEmpty(UserBatchRegexp) ? null : new Regex(UserBatchRegexp, RegexOptions.Multiline);

			int start = 0;
			for (int i = 0; i <= tokens.Count; i++)
			{
				bool end = i == tokens.Count;
				if (!end && IsTerminatorLine(text, tokens[i], userBatch))
				{
					Cut(text, tokens, start, i, chunks);
					start = i + 1;
				}
				else if (end)
				{
					Cut(text, tokens, start, i, chunks);
				}
			}
			return chunks;
		}

		private bool IsTerminatorLine(string text, LexToken token, Regex userBatch)
		{
			if (token.Kind != LexTokenKind.Word)
				return false;
			int lineStart = text.LastIndexOf('\n', Math.Max(0, token.Offset - 1)) + 1;
			if (token.Offset > 0 && text.Substring(lineStart, token.Offset - lineStart).Trim().Length != 0)
				return false;
			int lineEnd = text.IndexOf('\n', token.Offset);
			string line = (lineEnd < 0 ? text.Substring(lineStart) : text.Substring(lineStart, lineEnd - lineStart)).Trim();
			if (!string.IsNullOrEmpty(ChunkTerminator) && string.Equals(line, ChunkTerminator, StringComparison.OrdinalIgnoreCase))
				return true;
			return false;
		}

		/// <summary>Cuts the tokens [from, to) of one batch into statement chunks.</summary>
		private static void Cut(string text, List<LexToken> tokens, int from, int to, List<Chunk> chunks)
		{
			int statementStart = from;
			string previousKind = null;
			LexToken previous = null;
			int depth = 0;
			for (int i = from; i < to; i++)
			{
				LexToken token = tokens[i];
				if (token.IsTrivia)
					continue;
				LexToken before = previous;
				previous = token;
				if (FirstSignificant(tokens, statementStart, i))
				{
					depth = 0;
					string kind = StatementKind(tokens, i, to);
					if (kind == "PROCEDURE_BODY" || kind == "FUNCTION_BODY" || kind == "TRIGGER_BODY" || kind == "VIEW")
					{
						chunks.Add(new Chunk(text, tokens, statementStart, to));
						return;
					}
					previousKind = kind;
					continue;
				}
				bool cut = false;
				if (token.Text == "(") depth++;
				else if (token.Text == ")") depth--;
				if (token.Text == ";")
				{
					chunks.Add(new Chunk(text, tokens, statementStart, i + 1));
					statementStart = i + 1;
					continue;
				}
				if (token.Kind == LexTokenKind.Word && token.FirstOnLine)
				{
					string word = token.Text.ToUpperInvariant();
					if (word == "USE" || word == "DECLARE" || word == "CREATE" || word == "ALTER")
						cut = true;
					else if (word == "SET" && (previousKind == "USE_DB" || previousKind == "SET" || previousKind == "DECL_SET"))
						cut = true;
					// A DECLARE of variables ends with its last declaration: a word on a new line,
					// outside parentheses, after what can end a declaration (its type, size or value).
					else if (previousKind == "DECL_SET" && depth == 0 && DeclaresVariable(tokens, statementStart, i)
						&& (before.Text == ")" || before.Kind == LexTokenKind.Number || before.Kind == LexTokenKind.String
							|| before.Kind == LexTokenKind.QuotedIdentifier || (before.Kind == LexTokenKind.Word && !before.IsWord("AS"))))
						cut = true;
				}
				if (cut)
				{
					int boundary = StartOfLeadingTrivia(tokens, statementStart, i);
					chunks.Add(new Chunk(text, tokens, statementStart, boundary));
					statementStart = boundary;
					i = boundary - 1;
				}
			}
			if (HasSignificant(tokens, statementStart, to))
				chunks.Add(new Chunk(text, tokens, statementStart, to));
			else if (to > statementStart && chunks.Count > 0)
				chunks.Add(new Chunk(text, tokens, statementStart, to));
		}

		/// <summary>Whether the DECLARE starting at from names a variable first (a cursor's declaration runs on to its query).</summary>
		private static bool DeclaresVariable(List<LexToken> tokens, int from, int index)
		{
			int count = 0;
			for (int i = from; i < index; i++)
				if (!tokens[i].IsTrivia && ++count == 2)
					return tokens[i].Kind == LexTokenKind.Variable;
			return false;
		}

		private static bool FirstSignificant(List<LexToken> tokens, int from, int index)
		{
			for (int i = from; i < index; i++)
				if (!tokens[i].IsTrivia)
					return false;
			return true;
		}

		private static bool HasSignificant(List<LexToken> tokens, int from, int to)
		{
			for (int i = from; i < to; i++)
				if (!tokens[i].IsTrivia)
					return true;
			return false;
		}

		/// <summary>Comments right before a statement belong to it.</summary>
		private static int StartOfLeadingTrivia(List<LexToken> tokens, int from, int index)
		{
			int i = index;
			while (i > from && tokens[i - 1].IsTrivia)
				i--;
			while (i < index && tokens[i].Kind == LexTokenKind.Whitespace)
				i++;
			return i;
		}

		internal static string StatementKind(List<LexToken> tokens, int index, int to)
		{
			List<string> words = new List<string>();
			for (int i = index; i < to && words.Count < 4; i++)
				if (!tokens[i].IsTrivia)
					words.Add(tokens[i].Text.ToUpperInvariant());
			if (words.Count == 0)
				return "STATEMENT";
			switch (words[0])
			{
				case "USE": return "USE_DB";
				case "SET": return "SET";
				case "DECLARE": return "DECL_SET";
				case "CREATE" when words.Count > 1 && words[1] == "TABLE": return "CREATE_TABLE";
				case "CREATE":
				case "ALTER":
					int typeIndex = 1;
					if (words.Count > 2 && words[1] == "OR" && words[2] == "ALTER")
						typeIndex = 3;
					string what = words.Count > typeIndex ? words[typeIndex] : string.Empty;
					if (what == "PROC" || what == "PROCEDURE") return "PROCEDURE_BODY";
					if (what == "FUNCTION") return "FUNCTION_BODY";
					if (what == "TRIGGER") return "TRIGGER_BODY";
					if (what == "VIEW") return "VIEW";
					if (what == "DEFAULT") return "DEFAULT";
					return "STATEMENT";
				default:
					return "STATEMENT";
			}
		}
	}
}
