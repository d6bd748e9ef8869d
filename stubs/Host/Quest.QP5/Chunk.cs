// Stand-in for the maker's SQL parser: chunks and pieces of a script, and the parse-info XML built from their tokens.
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace Quest.QP5
{
	/// <summary>A part of a chunk: a leading comment, or the statement itself.</summary>
	public class Piece : IParsable
	{
		internal readonly string Script;
		internal readonly List<LexToken> Tokens;
		internal readonly int From;
		internal readonly int To;

		internal Piece(string script, List<LexToken> tokens, int from, int to, ChunkTypes type)
		{
			Script = script;
			Tokens = tokens;
			From = from;
			To = to;
			ChunkType = type;
		}

		public ChunkTypes ChunkType { get; protected set; }

		public ChunkTypes ContentType
		{
			get { return ChunkType; }
		}

		public int Line
		{
			get
			{
				for (int i = From; i < To; i++)
					if (Tokens[i].Kind != LexTokenKind.Whitespace)
						return Tokens[i].Line;
				return From < To ? Tokens[From].Line : 1;
			}
		}

		public int Offset
		{
			get { return From < To ? Tokens[From].Offset : (From < Tokens.Count ? Tokens[From].Offset : Script.Length); }
		}

		public int Length
		{
			get { return From < To ? Tokens[To - 1].Offset + Tokens[To - 1].Size - Offset : 0; }
		}

		public string Text
		{
			get { return Script.Substring(Offset, Length); }
		}

		public virtual int PieceCount
		{
			get { return 0; }
		}

		public virtual IParsable[] Pieces
		{
			get { return new IParsable[0]; }
		}

		/// <summary>The parse info of the statement part, as XML.</summary>
		public XmlDocument ParseInfo()
		{
			return ParseInfo(ParseInfoFlag.NONE);
		}

		/// <summary>The parse info of the statement part, as XML.</summary>
		public virtual XmlDocument ParseInfo(ParseInfoFlag flags)
		{
			return ParseInfoBuilder.Build(Script, Tokens, From, To);
		}

		public string ParseInfoAsString(ParseInfoFlag flags)
		{
			return ParseInfo(flags).OuterXml;
		}
	}

	/// <summary>One statement (or one routine or view definition) of a script, with its leading comments.</summary>
	public class Chunk : Piece, IDisposable
	{
		private readonly List<Piece> _pieces = new List<Piece>();
		private XmlDocument _parseInfo;

		internal Chunk(string script, List<LexToken> tokens, int from, int to)
			: base(script, tokens, from, to, ChunkTypes.Unknown)
		{
			int i = from;
			while (i < to)
			{
				LexToken token = tokens[i];
				if (token.Kind == LexTokenKind.Whitespace)
				{
					i++;
					continue;
				}
				if (token.Kind == LexTokenKind.LineComment || token.Kind == LexTokenKind.BlockComment)
				{
					_pieces.Add(new Piece(script, tokens, i, i + 1, token.Kind == LexTokenKind.LineComment ? ChunkTypes.LineComment : ChunkTypes.BlockComment));
					i++;
					continue;
				}
				break;
			}
			if (i < to)
			{
				string kind = Shell.StatementKind(tokens, i, to);
				ChunkType = TypeOf(kind);
				// The statement piece tells declarations and table creations apart; the chunk stays a statement.
				_pieces.Add(new Piece(script, tokens, i, to, kind == "DECL_SET" ? ChunkTypes.DECLARE : kind == "CREATE_TABLE" ? ChunkTypes.CREATE_TABLE : ChunkType));
			}
			else
			{
				ChunkType = ChunkTypes.Comment;
			}
		}

		/// <summary>False for a chunk of comments only.</summary>
		public bool CanBeParsed
		{
			get { return ChunkType != ChunkTypes.Comment; }
		}

		public override int PieceCount
		{
			get { return _pieces.Count; }
		}

		public override IParsable[] Pieces
		{
			get { return _pieces.ToArray(); }
		}

		public override XmlDocument ParseInfo(ParseInfoFlag flags)
		{
			if (_parseInfo == null)
				_parseInfo = base.ParseInfo(flags);
			return (XmlDocument)_parseInfo.Clone();
		}

		/// <summary>Runs an XPath query on the parse info; pivNIL when nothing matches.</summary>
		public PiItem SelectSingleItem(string xpath)
		{
			XPathNavigator navigator = ParseInfo(ParseInfoFlag.NONE).CreateNavigator();
			object result = navigator.Evaluate(xpath);
			XPathNodeIterator nodes = result as XPathNodeIterator;
			if (nodes != null)
				return nodes.MoveNext() ? new PiItem(PiItemValueType.pivNode, nodes.Current.Value) : new PiItem(PiItemValueType.pivNIL, null);
			if (result == null)
				return new PiItem(PiItemValueType.pivNIL, null);
			return new PiItem(PiItemValueType.pivString, Convert.ToString(result, System.Globalization.CultureInfo.InvariantCulture));
		}

		public void Dispose()
		{
			_parseInfo = null;
		}

		private static ChunkTypes TypeOf(string kind)
		{
			switch (kind)
			{
				case "PROCEDURE_BODY": return ChunkTypes.procedure;
				case "FUNCTION_BODY": return ChunkTypes.function;
				case "TRIGGER_BODY": return ChunkTypes.trigger;
				default: return ChunkTypes.statement;
			}
		}
	}
}
