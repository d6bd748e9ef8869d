// Stand-in for the maker's SQL parser: builds the parse-info tree (statement kind, tokens, names, view query, routine body, declarations) of one statement.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Quest.QP5
{
	internal static class ParseInfoBuilder
	{
		private static readonly HashSet<string> s_selectEnd = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{ "FROM", "INTO", "WHERE", "GROUP", "ORDER", "HAVING", "UNION", "EXCEPT", "INTERSECT", "OPTION", "FOR" };
		private static readonly HashSet<string> s_reserved = new HashSet<string>(Quest.Toad.Editor.EditorLanguages.SqlServerReservedWords.Split(','), StringComparer.OrdinalIgnoreCase);

		public static XmlDocument Build(string script, List<LexToken> tokens, int from, int to)
		{
			List<LexToken> sig = new List<LexToken>();
			for (int i = from; i < to; i++)
				if (!tokens[i].IsTrivia)
					sig.Add(tokens[i]);

			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("PARSEINFO");
			doc.AppendChild(root);
			XmlElement chunk = Element(doc, "CHUNK", sig, 0, sig.Count);
			root.AppendChild(chunk);
			if (sig.Count == 0)
				return doc;

			string kind = Shell.StatementKind(sig, 0, sig.Count);
			XmlElement statement = Element(doc, kind, sig, 0, sig.Count);
			chunk.AppendChild(statement);
			switch (kind)
			{
				case "VIEW":
					BuildView(doc, statement, sig);
					break;
				case "PROCEDURE_BODY":
				case "TRIGGER_BODY":
					BuildRoutine(doc, statement, sig, false);
					break;
				case "FUNCTION_BODY":
					BuildRoutine(doc, statement, sig, true);
					break;
				case "DECL_SET":
					BuildDeclare(doc, statement, sig);
					break;
				default:
					BuildPlain(doc, statement, sig, 0, sig.Count);
					break;
			}
			return doc;
		}

		private static XmlElement Element(XmlDocument doc, string name, List<LexToken> sig, int from, int to)
		{
			XmlElement element = doc.CreateElement(name);
			if (from < to)
			{
				element.SetAttribute("offset", sig[from].Offset.ToString(CultureInfo.InvariantCulture));
				element.SetAttribute("size", (sig[to - 1].Offset + sig[to - 1].Size - sig[from].Offset).ToString(CultureInfo.InvariantCulture));
				element.SetAttribute("line", sig[from].Line.ToString(CultureInfo.InvariantCulture));
			}
			return element;
		}

		private static XmlElement TokenElement(XmlDocument doc, LexToken token, string name = "TOKEN")
		{
			XmlElement element = doc.CreateElement(name);
			element.SetAttribute("value", name == "TOKEN" ? token.Text : token.Name);
			if (name == "TOKEN" && IsName(token)) // the token's category: a name, or a reserved word
				element.SetAttribute("cat", token.Kind == LexTokenKind.Word && s_reserved.Contains(token.Text) ? "keyword" : "identifier");
			element.SetAttribute("offset", token.Offset.ToString(CultureInfo.InvariantCulture));
			element.SetAttribute("size", token.Size.ToString(CultureInfo.InvariantCulture));
			element.SetAttribute("line", token.Line.ToString(CultureInfo.InvariantCulture));
			return element;
		}

		private static bool IsName(LexToken token)
		{
			return token.Kind == LexTokenKind.Word || token.Kind == LexTokenKind.QuotedIdentifier || token.Kind == LexTokenKind.Variable;
		}

		/// <summary>A dotted name starting at index: QNAME with one IDENTIFIER per part. Returns the index after it.</summary>
		private static int AppendName(XmlDocument doc, XmlElement parent, List<LexToken> sig, int index)
		{
			int end = index;
			List<LexToken> parts = new List<LexToken>();
			while (end < sig.Count && IsName(sig[end]))
			{
				parts.Add(sig[end]);
				end++;
				if (end + 1 < sig.Count && sig[end].Text == "." && IsName(sig[end + 1]))
					end++;
				else
					break;
			}
			if (parts.Count == 0)
				return index;
			XmlElement qname = Element(doc, "QNAME", sig, index, end);
			List<string> names = new List<string>();
			foreach (LexToken part in parts)
			{
				names.Add(part.Name);
				qname.AppendChild(TokenElement(doc, part, "IDENTIFIER"));
			}
			qname.SetAttribute("value", string.Join(".", names.ToArray()));
			parent.AppendChild(qname);
			return end;
		}

		private static void BuildPlain(XmlDocument doc, XmlElement parent, List<LexToken> sig, int from, int to)
		{
			for (int i = from; i < to; i++)
			{
				parent.AppendChild(TokenElement(doc, sig[i]));
				if (sig[i].IsWord("SELECT"))
				{
					int end = AppendSelectList(doc, parent, sig, i + 1, to);
					for (int k = i + 1; k < end; k++)
						parent.AppendChild(TokenElement(doc, sig[k]));
					i = end - 1;
				}
			}
		}

		/// <summary>The select list after SELECT: one SELECT_ITEM per top-level comma, named by its alias or column.</summary>
		private static int AppendSelectList(XmlDocument doc, XmlElement parent, List<LexToken> sig, int from, int to)
		{
			int i = from;
			while (i < to && (sig[i].IsWord("DISTINCT") || sig[i].IsWord("ALL")))
				i++;
			if (i < to && sig[i].IsWord("TOP"))
			{
				i++;
				if (i < to && sig[i].Text == "(")
					i = SkipParens(sig, i, to);
				else
					i++;
				if (i < to && sig[i].IsWord("PERCENT")) i++;
				if (i + 1 < to && sig[i].IsWord("WITH") && sig[i + 1].IsWord("TIES")) i += 2;
			}
			int listStart = i;
			int depth = 0;
			int itemStart = i;
			List<int[]> items = new List<int[]>();
			for (; i < to; i++)
			{
				string text = sig[i].Text;
				if (text == "(") depth++;
				else if (text == ")") depth--;
				else if (depth == 0 && text == ",")
				{
					items.Add(new[] { itemStart, i });
					itemStart = i + 1;
				}
				else if (depth == 0 && sig[i].Kind == LexTokenKind.Word && s_selectEnd.Contains(text))
					break;
				if (depth < 0)
					break;
			}
			if (itemStart < i)
				items.Add(new[] { itemStart, i });
			if (items.Count == 0)
				return listStart;

			XmlElement list = Element(doc, "SELECT_LIST", sig, listStart, i);
			foreach (int[] item in items)
			{
				XmlElement element = Element(doc, "SELECT_ITEM", sig, item[0], item[1]);
				LexToken name = ItemName(sig, item[0], item[1]);
				if (name != null)
				{
					element.AppendChild(TokenElement(doc, name, name.Kind == LexTokenKind.String || name.Kind == LexTokenKind.Number ? "LITERAL" : "QNAME"));
				}
				list.AppendChild(element);
			}
			parent.AppendChild(list);
			return i;
		}

		private static LexToken ItemName(List<LexToken> sig, int from, int to)
		{
			int count = to - from;
			if (count <= 0)
				return null;
			if (count >= 3 && IsName(sig[from]) && sig[from + 1].Text == "=")
				return sig[from];
			LexToken last = sig[to - 1];
			if (count >= 2 && sig[to - 2].IsWord("AS"))
				return last;
			if (count == 1)
				return last;
			// a.b.c, or an expression followed by a bare alias
			bool dotted = true;
			for (int k = from; k < to; k++)
				if (!(IsName(sig[k]) || sig[k].Text == "."))
					dotted = false;
			if (dotted)
				return last;
			if (IsName(last) && (sig[to - 2].Text == ")" || IsName(sig[to - 2]) || sig[to - 2].Kind == LexTokenKind.String || sig[to - 2].Kind == LexTokenKind.Number))
				return last;
			return null;
		}

		private static int SkipParens(List<LexToken> sig, int index, int to)
		{
			int depth = 0;
			for (int i = index; i < to; i++)
			{
				if (sig[i].Text == "(") depth++;
				else if (sig[i].Text == ")" && --depth == 0) return i + 1;
			}
			return to;
		}

		/// <summary>Index of the object-type keyword's name: CREATE [OR ALTER] VIEW|PROC|... name.</summary>
		private static int NameIndex(List<LexToken> sig)
		{
			int typeIndex = 1;
			if (sig.Count > 2 && sig[1].IsWord("OR") && sig[2].IsWord("ALTER"))
				typeIndex = 3;
			return typeIndex + 1;
		}

		private static void BuildView(XmlDocument doc, XmlElement view, List<LexToken> sig)
		{
			int nameIndex = Math.Min(NameIndex(sig), sig.Count);
			for (int i = 0; i < nameIndex; i++)
				view.AppendChild(TokenElement(doc, sig[i]));
			int index = AppendName(doc, view, sig, nameIndex);
			if (index < sig.Count && sig[index].Text == "(")
			{
				int end = SkipParens(sig, index, sig.Count);
				XmlElement spec = Element(doc, "COLUMN_SPEC", sig, index, end);
				for (int k = index + 1; k < end - 1; k++)
				{
					if (IsName(sig[k]))
						k = AppendName(doc, spec, sig, k) - 1;
				}
				view.AppendChild(spec);
				index = end;
			}
			while (index < sig.Count && !sig[index].IsWord("AS"))
			{
				view.AppendChild(TokenElement(doc, sig[index]));
				index++;
			}
			if (index >= sig.Count)
				return;
			view.AppendChild(TokenElement(doc, sig[index]));
			index++;
			XmlElement createAs = Element(doc, "CREATE_AS", sig, index, sig.Count);
			int exprEnd = sig.Count;
			if (exprEnd - 1 > index && sig[exprEnd - 1].Text == ";")
				exprEnd--;
			int checkStart = exprEnd;
			if (exprEnd - 3 >= index && sig[exprEnd - 3].IsWord("WITH") && sig[exprEnd - 2].IsWord("CHECK") && sig[exprEnd - 1].IsWord("OPTION"))
				checkStart = exprEnd - 3;
			XmlElement expr = Element(doc, "EXPR", sig, index, checkStart);
			BuildPlain(doc, expr, sig, index, checkStart);
			createAs.AppendChild(expr);
			for (int k = checkStart; k < sig.Count; k++)
				createAs.AppendChild(TokenElement(doc, sig[k]));
			view.AppendChild(createAs);
		}

		private static void BuildRoutine(XmlDocument doc, XmlElement body, List<LexToken> sig, bool function)
		{
			int nameIndex = Math.Min(NameIndex(sig), sig.Count);
			for (int i = 0; i < nameIndex; i++)
				body.AppendChild(TokenElement(doc, sig[i]));
			int index = AppendName(doc, body, sig, nameIndex);
			if (body.Name != "TRIGGER_BODY")
				index = AppendParameters(doc, body, sig, index, function);
			else if (index + 1 < sig.Count && sig[index].IsWord("ON") && !sig[index + 1].IsWord("DATABASE") && !sig[index + 1].IsWord("ALL"))
			{
				// A DML trigger's table or view after ON is its second name.
				body.AppendChild(TokenElement(doc, sig[index]));
				index = AppendName(doc, body, sig, index + 1);
			}
			int depth = 0;
			for (; index < sig.Count; index++)
			{
				LexToken token = sig[index];
				if (token.Text == "(") depth++;
				else if (token.Text == ")") depth--;
				if (function && depth == 0 && (token.IsWord("BEGIN") || (token.IsWord("RETURN") && index > 0 && sig[index - 1].IsWord("AS"))))
					break;
				if (depth == 0 && (token.IsWord("EXECUTE") || token.IsWord("EXEC")) && index + 2 < sig.Count && sig[index + 1].IsWord("AS"))
				{
					// The option EXECUTE AS principal is an element of its own: its AS is not the one before the body.
					XmlElement executeAs = Element(doc, "EXECUTE_AS", sig, index, index + 3);
					for (int k = index; k < index + 3; k++)
						executeAs.AppendChild(TokenElement(doc, sig[k]));
					body.AppendChild(executeAs);
					index += 2;
					continue;
				}
				body.AppendChild(TokenElement(doc, token));
			}
			if (!function || index >= sig.Count)
				return;
			int end = sig.Count;
			if (end - 1 > index && sig[end - 1].Text == ";")
				end--;
			XmlElement part = Element(doc, sig[index].IsWord("BEGIN") ? "BLOCK" : "RETURN", sig, index, end);
			for (int k = index; k < end; k++)
				part.AppendChild(TokenElement(doc, sig[k]));
			body.AppendChild(part);
			for (int k = end; k < sig.Count; k++)
				body.AppendChild(TokenElement(doc, sig[k]));
		}

		/// <summary>
		/// The parameters after a routine's name: PARAM_SPEC_LIST with one PARAM_SPEC per parameter
		/// (name, TYPE, DEFAULT). A function's list is in parentheses; a procedure's runs to WITH, FOR or AS.
		/// </summary>
		private static int AppendParameters(XmlDocument doc, XmlElement body, List<LexToken> sig, int index, bool function)
		{
			int start = index;
			int end;
			bool parens = index < sig.Count && sig[index].Text == "(";
			if (function)
			{
				if (!parens)
					return index;
				end = SkipParens(sig, index, sig.Count);
			}
			else
			{
				int depth = 0;
				end = index;
				while (end < sig.Count)
				{
					LexToken token = sig[end];
					if (token.Text == "(") depth++;
					else if (token.Text == ")") depth--;
					else if (depth == 0 && (token.IsWord("WITH") || token.IsWord("AS") || token.IsWord("FOR")))
						break;
					end++;
				}
				if (end == index)
					return index;
				parens = parens && SkipParens(sig, index, end) == end;
			}
			int from = parens ? start + 1 : start;
			int to = parens ? end - 1 : end;
			if (parens)
				body.AppendChild(TokenElement(doc, sig[start]));
			XmlElement list = Element(doc, "PARAM_SPEC_LIST", sig, from, to);
			int i = from;
			while (i < to)
			{
				int itemEnd = i;
				int depth = 0;
				while (itemEnd < to && !(depth == 0 && sig[itemEnd].Text == ","))
				{
					if (sig[itemEnd].Text == "(") depth++;
					else if (sig[itemEnd].Text == ")") depth--;
					itemEnd++;
				}
				if (itemEnd > i && sig[i].Kind == LexTokenKind.Variable)
				{
					XmlElement spec = Element(doc, "PARAM_SPEC", sig, i, itemEnd);
					spec.AppendChild(TokenElement(doc, sig[i], "QNAME"));
					AppendTypeAndDefault(doc, spec, sig, i + 1, itemEnd, true);
					list.AppendChild(spec);
				}
				i = itemEnd + 1;
			}
			body.AppendChild(list);
			if (parens)
				body.AppendChild(TokenElement(doc, sig[end - 1]));
			return end;
		}

		/// <summary>[AS] type[(size[, scale])] [= default]: TYPE and DEFAULT elements. A negative number default of a parameter is EXPR cat="unary_minus" around the LITERAL.</summary>
		private static void AppendTypeAndDefault(XmlDocument doc, XmlElement parent, List<LexToken> sig, int index, int end, bool parameter)
		{
			if (index < end && sig[index].IsWord("AS"))
				index++;
			int typeStart = index;
			XmlElement type = doc.CreateElement("TYPE");
			index = AppendName(doc, type, sig, index);
			if (index < end && sig[index].Text == "(")
			{
				int close = SkipParens(sig, index, end);
				List<string> args = new List<string>();
				for (int argIndex = index + 1; argIndex < close - 1; argIndex++)
					if (sig[argIndex].Text != ",")
						args.Add(sig[argIndex].Text);
				if (args.Count > 0)
					type.AppendChild(Value(doc, "SIZE", args[0]));
				if (args.Count > 1)
					type.AppendChild(Value(doc, "SCALE", args[1]));
				index = close;
			}
			if (index > typeStart)
			{
				XmlElement typeWithPosition = Element(doc, "TYPE", sig, typeStart, index);
				while (type.FirstChild != null)
					typeWithPosition.AppendChild(type.FirstChild);
				parent.AppendChild(typeWithPosition);
			}
			while (index < end && sig[index].Text != "=")
				index++;
			if (index + 1 >= end)
				return;
			int valueEnd = end;
			if (parameter)
				while (valueEnd - 1 > index + 1 && (sig[valueEnd - 1].IsWord("OUT") || sig[valueEnd - 1].IsWord("OUTPUT") || sig[valueEnd - 1].IsWord("READONLY")))
					valueEnd--;
			XmlElement def = Element(doc, "DEFAULT", sig, index + 1, valueEnd);
			if (parameter && valueEnd - (index + 1) == 2 && sig[index + 1].Text == "-" && sig[index + 2].Kind == LexTokenKind.Number)
			{
				XmlElement expr = Element(doc, "EXPR", sig, index + 1, valueEnd);
				expr.SetAttribute("cat", "unary_minus");
				XmlElement literal = Element(doc, "LITERAL", sig, index + 2, valueEnd);
				literal.SetAttribute("value", sig[index + 2].Text);
				expr.AppendChild(literal);
				def.AppendChild(expr);
			}
			else
			{
				XmlElement literal = Element(doc, "LITERAL", sig, index + 1, valueEnd);
				literal.SetAttribute("value", SourceText(sig, index + 1, valueEnd));
				def.AppendChild(literal);
			}
			parent.AppendChild(def);
		}

		/// <summary>
		/// DECLARE @a type [= default], ...: the DECLARE and each comma as TOKENs, one VAR_DECL per variable with its
		/// name, its TOKENs (a table's column list inside a COLUMN_SPEC), TYPE (name, size, scale) and DEFAULT; a closing
		/// ';' follows the statement.
		/// </summary>
		private static void BuildDeclare(XmlDocument doc, XmlElement declare, List<LexToken> sig)
		{
			int last = sig[sig.Count - 1].Text == ";" ? sig.Count - 1 : sig.Count;
			declare.AppendChild(TokenElement(doc, sig[0]));
			int i = 1;
			while (i < last)
			{
				int start = i;
				int depth = 0;
				int end = i;
				while (end < last && !(depth == 0 && sig[end].Text == ","))
				{
					if (sig[end].Text == "(") depth++;
					else if (sig[end].Text == ")") depth--;
					end++;
				}
				if (end > start && sig[start].Kind == LexTokenKind.Variable)
				{
					XmlElement varDecl = Element(doc, "VAR_DECL", sig, start, end);
					varDecl.AppendChild(TokenElement(doc, sig[start], "QNAME"));
					for (int k = start; k < end; k++)
					{
						varDecl.AppendChild(TokenElement(doc, sig[k]));
						if (sig[k].Text == "(" && sig[k - 1].IsWord("TABLE"))
						{
							int close = SkipParens(sig, k, end) - 1;
							XmlElement columns = Element(doc, "COLUMN_SPEC", sig, k + 1, close);
							for (k++; k < close; k++)
								columns.AppendChild(TokenElement(doc, sig[k]));
							varDecl.AppendChild(columns);
							k--;
						}
					}
					AppendTypeAndDefault(doc, varDecl, sig, start + 1, end, false);
					declare.AppendChild(varDecl);
				}
				else
				{
					for (int k = start; k < end; k++)
						declare.AppendChild(TokenElement(doc, sig[k]));
				}
				if (end < last)
					declare.AppendChild(TokenElement(doc, sig[end]));
				i = end + 1;
			}
			if (last < sig.Count)
				declare.ParentNode.AppendChild(TokenElement(doc, sig[last]));
		}

		private static XmlElement Value(XmlDocument doc, string name, string value)
		{
			XmlElement element = doc.CreateElement(name);
			element.SetAttribute("value", value);
			return element;
		}

		private static string SourceText(List<LexToken> sig, int from, int to)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = from; i < to; i++)
			{
				if (i > from && sig[i].Offset > sig[i - 1].Offset + sig[i - 1].Size)
					sb.Append(' ');
				sb.Append(sig[i].Text);
			}
			return sb.ToString();
		}
	}
}
