// Stand-in for the host's SQL formatter: lays a script out one statement after another.
using System;
using System.Text;
using Quest.Toad.Parser;

namespace Quest.Toad.Util
{
	public static class SqlFormatter
	{
		/// <summary>
		/// The script with each statement (as the parser cuts it) trimmed and starting on a new
		/// line; what lies between statements (batch separators, comments) is kept on its own line.
		/// Without a parser the text is only trimmed.
		/// </summary>
		public static string FormatText(IParser parser, string text)
		{
			if (string.IsNullOrEmpty(text) || parser == null) return text == null ? null : text.Trim();
			StringBuilder sb = new StringBuilder();
			int pos = 0;
			foreach (IParserChunk chunk in parser.Chunks(text))
			{
				using (chunk)
				{
					int start = Math.Max(pos, Math.Min(chunk.Offset, text.Length));
					int end = Math.Min(text.Length, start + Math.Max(0, chunk.Length));
					AppendPart(sb, text.Substring(pos, start - pos));
					AppendPart(sb, text.Substring(start, end - start));
					pos = end;
				}
			}
			AppendPart(sb, text.Substring(pos));
			return sb.ToString();
		}

		private static void AppendPart(StringBuilder sb, string part)
		{
			part = part.Trim();
			if (part.Length == 0) return;
			if (sb.Length > 0) sb.AppendLine();
			sb.Append(part);
		}
	}
}
