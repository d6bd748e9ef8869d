// Stand-in for the host's SQL text parser: a connection's parser cuts a script into chunks.
using System;
using System.Collections.Generic;
using System.Linq;
using Quest.QP5;

namespace Quest.Toad.Parser
{
	/// <summary>SQL chunk kinds beyond the lexer's own chunk types; numbered past them.</summary>
	public enum SQLChunkType
	{
		ParagraphPreServerScript = 1000,
		SqlPackage,
		PackageBody
	}

	/// <summary>A platform's SQL parser, as a connection gives it.</summary>
	public interface IParser
	{
		/// <summary>The script's chunks (statements and batches), in order.</summary>
		IEnumerable<IParserChunk> Chunks(string script);
	}

	/// <summary>A chunk of a script; dispose it when done.</summary>
	public interface IParserChunk : IParsable, IDisposable
	{
	}

	/// <summary>The host's parser over the maker's parser shell.</summary>
	public class ParserShell : IParser
	{
		private readonly Shell shell;

		public ParserShell(Shell shell) { this.shell = shell; }

		public Shell Shell { get { return shell; } }

		/// <summary>Readies the parser's messages before a shell is used; the stand-in parser reports no messages of its own.</summary>
		public static void SetQp5SystemMessage() { }

		public IEnumerable<IParserChunk> Chunks(string script)
		{
			return shell.Chunks(script).Select(c => (IParserChunk)new ParserChunk(c));
		}

		private sealed class ParserChunk : IParserChunk
		{
			private readonly Chunk chunk;

			public ParserChunk(Chunk chunk) { this.chunk = chunk; }

			public ChunkTypes ChunkType { get { return chunk.ChunkType; } }
			public ChunkTypes ContentType { get { return chunk.ContentType; } }
			public int Line { get { return chunk.Line; } }
			public int Offset { get { return chunk.Offset; } }
			public int Length { get { return chunk.Length; } }
			public string Text { get { return chunk.Text; } }
			public int PieceCount { get { return chunk.PieceCount; } }
			public IParsable[] Pieces { get { return chunk.Pieces; } }
			public System.Xml.XmlDocument ParseInfo() { return chunk.ParseInfo(); }
			public void Dispose() { chunk.Dispose(); }
		}
	}
}
