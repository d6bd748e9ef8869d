// Stand-in for the host's code-insight (completion) engine: the dialect base a platform extends, and its insight items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Quest.QP5;
using Quest.Toad.Db;
using Quest.Toad.Parser;
using Quest.Toad.Trl;

namespace Quest.Toad.CodeInsight
{
	public enum InsightItemTypeEnum { Keyword, Object, Column, Variable, TempTable, Image, Relation, Function, Snippet, Schema }

	/// <summary>An item offered by code insight.</summary>
	public interface IInsightItem : IComparable<IInsightItem>
	{
		string Name { get; }
		InsightItemTypeEnum InsightType { get; }
		int ImageIndex { get; }
		/// <summary>The text inserted when the item is chosen.</summary>
		string Text { get; }
		string Description { get; }
	}

	/// <summary>A plain insight item.</summary>
	public class InsightItem : IInsightItem
	{
		/// <summary>The empty code-snippet document items with parameters are written into.</summary>
		public const string SnippetXmlTemplate =
			"<CodeSnippets xmlns=\"http://schemas.microsoft.com/VisualStudio/2005/CodeSnippet\"><CodeSnippet Format=\"1.0.0\"><Header><Title></Title></Header><Snippet><Declarations></Declarations><Code Language=\"sql\"></Code></Snippet></CodeSnippet></CodeSnippets>";

		public InsightItem(int imageIndex, InsightItemTypeEnum type, Quest.Toad.Db.ToadObjectType objectType, string name, IncludeInsight include)
			: this(imageIndex, type, objectType, name, name, name, include)
		{
		}

		public InsightItem(int imageIndex, InsightItemTypeEnum type, Quest.Toad.Db.ToadObjectType objectType, string name, string text, string description, IncludeInsight include)
		{
			ImageIndex = imageIndex;
			InsightType = type;
			ObjectType = objectType;
			Name = name;
			Text = text;
			Description = description;
			Include = include;
		}

		public string Name { get; private set; }
		public InsightItemTypeEnum InsightType { get; private set; }
		public Quest.Toad.Db.ToadObjectType ObjectType { get; private set; }
		public int ImageIndex { get; private set; }
		public string Text { get; private set; }
		public string Description { get; private set; }
		public IncludeInsight Include { get; private set; }

		public int CompareTo(IInsightItem other) { return string.Compare(Name, other == null ? null : other.Name, StringComparison.OrdinalIgnoreCase); }
		public override string ToString() { return Name; }
	}

	/// <summary>A column offered by code insight, with the Trl of its object.</summary>
	public class ColumnInsightItem : IInsightItem
	{
		private readonly IInsightItem item;

		public ColumnInsightItem(IInsightItem item, ITrl objectTrl)
		{
			this.item = item;
			ObjectTrl = objectTrl;
			CanExpand = true;
		}

		public ITrl ObjectTrl { get; private set; }
		/// <summary>Whether the column's own members (of a table type, say) may be listed.</summary>
		public bool CanExpand { get; set; }

		public string Name { get { return item.Name; } }
		public InsightItemTypeEnum InsightType { get { return InsightItemTypeEnum.Column; } }
		public int ImageIndex { get { return item.ImageIndex; } }
		public string Text { get { return item.Text; } }
		public string Description { get { return item.Description; } }
		public int CompareTo(IInsightItem other) { return item.CompareTo(other); }
	}

	public enum IncludeTypeEnum { Object, Module, Insight }

	public enum IncludeCombine { And, Or }

	/// <summary>Which kind of objects a code-insight list includes.</summary>
	public class IncludeInsight
	{
		public IncludeInsight(string name, IncludeTypeEnum type, bool option1, bool option2, bool option3, IncludeCombine combine, bool option4)
		{
			Name = name;
			Type = type;
			Combine = combine;
		}

		public IncludeInsight(IncludeInsight include, string name)
			: this(name, include.Type, false, false, false, include.Combine, false)
		{
		}

		public string Name { get; private set; }
		public IncludeTypeEnum Type { get; private set; }
		public IncludeCombine Combine { get; private set; }
	}

	/// <summary>A token of a statement: its text, category and offset.</summary>
	public class Token
	{
		public Token(string text, string type, int offset)
		{
			Text = text;
			Type = type;
			Offset = offset;
		}

		public string Text { get; private set; }
		public string Type { get; private set; }
		public int Offset { get; private set; }
		public override string ToString() { return Text; }
	}

	/// <summary>A request for insight: the text typed so far and what is known around it.</summary>
	public class Insight
	{
		public Insight(string text)
		{
			Text = text ?? string.Empty;
			ExtraContext = new Hashtable();
			PartialList = Text.Split('.').Reverse().ToList();
		}

		public string Text { get; set; }
		/// <summary>The typed name's parts, last first: the part being typed, then its qualifiers.</summary>
		public List<string> PartialList { get; private set; }
		/// <summary>Whether only an exact match is wanted.</summary>
		public bool Exactly { get; set; }
		/// <summary>What the script around the caret declares (variables, temp tables...).</summary>
		public Hashtable ExtraContext { get; private set; }
	}

	/// <summary>The insight asked at the caret: the token there and its offset.</summary>
	public class HotTokenInsight : Insight
	{
		public HotTokenInsight(string text, int offset) : base(text) { Offset = offset; }
		public int Offset { get; private set; }
	}

	/// <summary>A kind of object a chunk may start with.</summary>
	public class ObjectInsight
	{
		public ObjectInsight(string type) { Types = new List<string>(); if (type != null) Types.Add(type); }
		public List<string> Types { get; private set; }
	}

	/// <summary>What insight offers inside one kind of chunk (statement).</summary>
	public class ChunkInsight
	{
		public List<IncludeInsight> DefaultInclude { get; } = new List<IncludeInsight>();
		public List<ObjectInsight> StartObjectDefinition { get; } = new List<ObjectInsight>();
	}

	/// <summary>An object named in a script, resolved to its Trl.</summary>
	public class DatabaseObject
	{
		public DatabaseObject(ITrl trl, string alias) { Trl = trl; Alias = alias; }
		public ITrl Trl { get; private set; }
		public string Alias { get; private set; }
	}

	/// <summary>The user's code-insight options.</summary>
	public class InsightSettings
	{
		public enum SortEnum { None, Alphabetical }

		public static InsightSettings Instance { get; } = new InsightSettings();

		public bool InsertDefaultSchema { get; set; }
		public SortEnum Sorting { get; set; } = SortEnum.Alphabetical;
	}

	/// <summary>Questions any platform's dialect answers, asked through the connection's scheme.</summary>
	public static class BaseDialect
	{
		/// <summary>The default owners (schemas) of the database on the connection; empty when its scheme has no dialect.</summary>
		public static List<string> DefaultOwners(IConnection connection, string database)
		{
			LanguageDialect dialect = connection == null || connection.Scheme == null ? null : connection.Scheme.CodeInsight(connection);
			return dialect == null ? new List<string>() : dialect.DefaultOwnersOf(connection, database);
		}
	}

	/// <summary>
	/// A platform's code-insight dialect. The dialect document lists, per chunk type, what a chunk
	/// includes and which object kinds it starts with:
	/// &lt;Dialect&gt;&lt;Chunk type="statement"&gt;&lt;Include name="TABLE" type="Object" combine="And"/&gt;&lt;Start types="TABLE,VIEW"/&gt;&lt;/Chunk&gt;&lt;/Dialect&gt;.
	/// The platform's overrides read the server; this base finds the token at the caret, parses
	/// the script's context and builds item lists from Trls.
	/// </summary>
	public abstract class LanguageDialect
	{
		private readonly Dictionary<ChunkTypes, ChunkInsight> chunks = new Dictionary<ChunkTypes, ChunkInsight>();

		protected LanguageDialect(bool hasSchema, XmlDocument doc)
		{
			HasSchema = hasSchema;
			MergeDialect(doc);
		}

		/// <summary>Whether the platform's objects sit in schemas (databases) one can name.</summary>
		public bool HasSchema { get; private set; }
		public Dictionary<ChunkTypes, ChunkInsight> Chunks { get { return chunks; } }
		/// <summary>The object the insight is asked from (a database, say), and its kind.</summary>
		public string ParentObjectName { get; set; }
		public Quest.Toad.Db.ToadObjectType ParentNodeTypeReal { get; set; }

		/// <summary>Adds the chunk definitions of a dialect document to these.</summary>
		protected void MergeDialect(XmlDocument doc)
		{
			if (doc == null || doc.DocumentElement == null) return;
			foreach (XmlElement chunkElement in doc.DocumentElement.SelectNodes("Chunk"))
			{
				ChunkTypes type;
				if (!Enum.TryParse(chunkElement.GetAttribute("type"), true, out type)) continue;
				ChunkInsight chunk;
				if (!chunks.TryGetValue(type, out chunk)) chunks[type] = chunk = new ChunkInsight();
				foreach (XmlElement include in chunkElement.SelectNodes("Include"))
				{
					IncludeTypeEnum includeType;
					IncludeCombine combine;
					Enum.TryParse(include.GetAttribute("type"), true, out includeType);
					Enum.TryParse(include.GetAttribute("combine"), true, out combine);
					chunk.DefaultInclude.Add(new IncludeInsight(include.GetAttribute("name"), includeType, false, false, false, combine, false));
				}
				foreach (XmlElement start in chunkElement.SelectNodes("Start"))
				{
					ObjectInsight startObjects = new ObjectInsight(null);
					startObjects.Types.AddRange(start.GetAttribute("types").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()));
					chunk.StartObjectDefinition.Add(startObjects);
				}
			}
		}

		#region helpers for dialects

		protected static bool EqualIgnoreCase(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

		protected static bool EqualIgnoreCase(List<Token> tokens, int index, string text)
		{
			return tokens != null && index >= 0 && index < tokens.Count && EqualIgnoreCase(tokens[index].Text, text);
		}

		protected static bool MatchOwner(string owner, List<string> defaultOwners)
		{
			return defaultOwners != null && defaultOwners.Any(o => EqualIgnoreCase(o, owner));
		}

		protected static void AddUnlessCaseInsensitiveContains(List<string> list, string value)
		{
			if (list != null && value != null && !list.Any(x => EqualIgnoreCase(x, value))) list.Add(value);
		}

		/// <summary>The tokens of a piece, from its parse information.</summary>
		protected static List<Token> ChunkParseInfoToTokenList(IParsable piece)
		{
			if (piece == null) return null;
			Piece p = piece as Piece;
			if (p == null) return null;
			XmlDocument info = p.ParseInfo(ParseInfoFlag.NONE);
			if (info == null) return null;
			List<Token> tokens = new List<Token>();
			foreach (XmlElement t in info.SelectNodes("//TOKEN"))
			{
				int offset;
				int.TryParse(t.GetAttribute("offset"), NumberStyles.Integer, CultureInfo.InvariantCulture, out offset);
				tokens.Add(new Token(t.GetAttribute("value"), t.GetAttribute("cat"), offset));
			}
			return tokens;
		}

		protected string Quote(IConnection connection, string name)
		{
			return connection.Scheme == null ? name : connection.Scheme.Quote(connection, name, true);
		}

		protected static IParser GetParser(IConnection connection) { return ((Connection)connection).Parser; }

		/// <summary>Whether the last keyword before the caret is one of the words; gives the word.</summary>
		protected bool LastKeywordAny(Insight insight, bool ignoreCase, bool allowBracket, string category, out bool leftBracketFound, out string keyword, params string[] words)
		{
			leftBracketFound = false;
			keyword = null;
			string text = (insight.Text ?? string.Empty).TrimEnd();
			if (allowBracket && text.EndsWith("("))
			{
				leftBracketFound = true;
				text = text.Substring(0, text.Length - 1).TrimEnd();
			}
			int i = text.Length;
			while (i > 0 && (char.IsLetterOrDigit(text[i - 1]) || text[i - 1] == '_')) i--;
			string last = text.Substring(i);
			keyword = words.FirstOrDefault(w => string.Equals(w, last, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
			return keyword != null;
		}

		/// <summary>Items for the Trls that match the typed text and the owners.</summary>
		protected List<IInsightItem> ReadList(IConnection connection, TrlCollection trls, string partialMatch, string defaultSchema, IncludeInsight include, List<string> owners, List<string> defaultOwners)
		{
			List<IInsightItem> items = new List<IInsightItem>();
			if (trls == null) return items;
			List<ITrl> list = trls.Where(t => string.IsNullOrEmpty(partialMatch) || t.Name.StartsWith(partialMatch, StringComparison.OrdinalIgnoreCase)).ToList();
			Comparer<ITrl> comparer = GetTrlComparerByOwner(defaultOwners);
			if (comparer != null) list.Sort(comparer);
			foreach (ITrl trl in list)
			{
				string owner = BaseTrl.OwnerOf(trl.Parser);
				if (owners != null && owners.Count > 0 && owner != null && !MatchOwner(owner, owners)) continue;
				// the owner part (none for a hidden owner), then the name
				string caption = string.Empty;
				string text = string.Empty;
				if (owner != null && !IsHiddenOwner(owner)) SetOwnerForInsightItem(connection, owner, defaultOwners, false, ref caption, ref text);
				items.Add(new InsightItem(GetImageIndex(trl), InsightItemTypeEnum.Object, connection.GetToadObjectType(trl.Parser.Type), caption + trl.Name, text + Quote(connection, trl.Name), trl.Description, include));
			}
			return items;
		}

		/// <summary>Resolves the object named by tokens[start..end) ("owner.name", up to what follows the name, as a type's size) in the piece.</summary>
		protected DatabaseObject AddObject(IConnection connection, IParsable piece, ObjectInsight objectInsight, List<Token> tokens, int start, int end, string defaultSchema, Hashtable extraContext)
		{
			List<string> parts = new List<string>();
			for (int i = start; i < end && i < tokens.Count && (i == start || tokens[i].Text == "." || tokens[i - 1].Text == "."); i++)
				if (tokens[i].Text != ".") parts.Add(UnquotedName(connection, tokens[i].Text));
			if (parts.Count == 0) return null;
			string name = parts[parts.Count - 1];
			string owner = parts.Count > 1 ? parts[parts.Count - 2] : null;
			string schema = parts.Count > 2 ? parts[parts.Count - 3] : defaultSchema;
			foreach (string type in objectInsight.Types)
			{
				ITrl trl = FindDatabaseObject(type, connection, schema, owner, name, extraContext);
				if (trl != null) return new DatabaseObject(trl, null);
			}
			return null;
		}

		#endregion

		#region what a platform can change

		protected virtual ITrl GetColumnTrl(ITrl objectTrl) { return objectTrl; }

		protected virtual void SetOwnerForInsightItem(IConnection connection, string owner, List<string> defaultOwners, bool isSystem, ref string caption, ref string text)
		{
			if (!MatchOwner(owner, defaultOwners)) text = Quote(connection, owner) + "." + text;
		}

		protected virtual bool IsStartDefineCteTable(List<Token> tokens) { return EqualIgnoreCase(tokens, 0, "WITH"); }

		protected virtual bool LastKeywordIsDatatype(Insight insight, out bool leftBracketFound, out string datatype)
		{
			leftBracketFound = false;
			datatype = null;
			return false;
		}

		protected virtual List<string> GetInsigtsForDatatype(string datatype) { return new List<string>(); }

		protected virtual bool IsDataTypeList(List<string> inputLst, IConnection connection, string databaseName) { return false; }

		protected virtual List<IInsightItem> CheckAndImproveDataTypeList(List<string> inputLst, Insight insight, IncludeInsight include, IConnection connection, string databaseName)
		{
			return (inputLst ?? new List<string>()).Select(s => (IInsightItem)new InsightItem(-1, InsightItemTypeEnum.Keyword, Quest.Toad.Db.ToadObjectType.DataType, s, include)).ToList();
		}

		protected virtual string[] GetAdditionalKeywordsForInsert() { return new string[] { "VALUES", "SELECT", "DEFAULT VALUES" }; }

		protected virtual int GetImageIndex(ITrl trl) { return trl.ImageIndex(); }

		/// <summary>The database the script's context at the offset is in.</summary>
		public virtual string GetContextDatabase(string script, int offset, IConnection iconnection) { return iconnection.DefaultSchema; }

		protected virtual string UnquotedName(IConnection connection, string s)
		{
			return connection.Scheme == null ? s : connection.Scheme.Unquote(connection, s, true);
		}

		/// <summary>The list of owners (schemas) of a database.</summary>
		public virtual ITrl OwnerTrl(IConnection connection, string database) { return null; }

		protected virtual List<string> GetDefaultOwner(IConnection connection, string database) { return new List<string>(); }

		/// <summary>The default owners (schemas) of a database on the connection, as the platform's dialect gives them.</summary>
		internal List<string> DefaultOwnersOf(IConnection connection, string database) { return GetDefaultOwner(connection, database) ?? new List<string>(); }

		protected virtual Comparer<ITrl> GetTrlComparerByOwner(List<string> defaultOwners) { return null; }

		/// <summary>Reads what a piece of the script declares into the context.</summary>
		protected virtual void ParseExtraContext(IConnection connection, IParsable piece, int offset, string defaultSchema, Hashtable context) { }

		/// <summary>The insight asked at the editor's caret: the word being typed there.</summary>
		public virtual HotTokenInsight AskInsight(IConnection connection, ActiproSoftware.SyntaxEditor.SyntaxEditor editor)
		{
			string text = editor.Document.Text ?? string.Empty;
			int caret = Math.Min(editor.Caret.Offset, text.Length);
			int start = caret;
			while (start > 0 && (char.IsLetterOrDigit(text[start - 1]) || "_@#$.[]\"".IndexOf(text[start - 1]) >= 0)) start--;
			if (start == caret) return null;
			return new HotTokenInsight(text.Substring(start, caret - start), start);
		}

		protected virtual ColumnInsightItem CreateColumnInsightItem(IInsightItem item, ITrl objectTrl) { return new ColumnInsightItem(item, objectTrl); }

		/// <summary>Items that are not server objects for the insight: for VARIABLE, the script's variables that start with the typed text.</summary>
		protected virtual List<IInsightItem> ReadVirtualList(IConnection connection, Insight insight, IncludeInsight include, bool filtering, string defaultSchema, bool refresh)
		{
			List<string> variables = include.Name == "VARIABLE" ? insight.ExtraContext["Variables"] as List<string> : null;
			if (variables == null) return new List<IInsightItem>();
			string partialMatch = insight.Exactly ? string.Empty : insight.PartialList[0];
			return variables.Where(v => v.StartsWith(partialMatch, StringComparison.OrdinalIgnoreCase))
				.Select(v => (IInsightItem)new InsightItem(-1, InsightItemTypeEnum.Variable, Quest.Toad.Db.ToadObjectType.Variable, v, include)).ToList();
		}

		/// <summary>The objects of the include's type in the schema, as items.</summary>
		protected virtual List<IInsightItem> ReadObjectList(IConnection connection, IncludeInsight include, string schema, List<string> owners, string partialMatch, bool filtering, string defaultSchema, List<string> defaultOwners, bool refresh)
		{
			TrlCollection trls = TrlScheme.ListTypes(true, connection, include.Name, HasSchema ? schema ?? defaultSchema : null);
			return ReadList(connection, trls, partialMatch, defaultSchema, include, owners, defaultOwners);
		}

		/// <summary>The Trl of an object of the type, or null.</summary>
		protected virtual ITrl FindDatabaseObject(string type, IConnection connection, string schema, string owner, string name, Hashtable extraContext)
		{
			TrlCollection trls = TrlScheme.ListTypes(true, connection, type, schema);
			if (trls == null) return null;
			return trls.FirstOrDefault(t => EqualIgnoreCase(t.Name, name)
				&& (owner == null || EqualIgnoreCase(BaseTrl.OwnerOf(t.Parser), owner)));
		}

		protected virtual List<IncludeInsight> ProcessInclude(IncludeInsight include) { return new List<IncludeInsight> { include }; }

		protected virtual bool TypeHasSchema(IConnection connection, IncludeInsight include) { return true; }

		protected virtual bool IsHiddenOwner(string owner) { return false; }

		protected virtual Comparison<IInsightItem> GetInsightComparison(IncludeInsight include) { return (a, b) => a.CompareTo(b); }

		#endregion

		#region shared helpers

		/// <summary>A literal to start a value of the column's type from: NULL for nullable columns, else an empty literal of the type's kind.</summary>
		public static string GetColumnDefaultValue(ITrl columnTrl, IConnection connection)
		{
			ITrlColumn column = columnTrl as ITrlColumn;
			if (column != null && column.DefaultValue != null && !(column.DefaultValue is DBNull)) return Convert.ToString(column.DefaultValue, CultureInfo.InvariantCulture);
			if (column == null || column.AllowNulls) return "NULL";
			ITrlDatatype datatype = columnTrl as ITrlDatatype;
			string type = datatype == null ? string.Empty : (datatype.Datatype ?? string.Empty).ToLowerInvariant();
			if (type.Contains("char") || type.Contains("text") || type.Contains("date") || type.Contains("time") || type.Contains("xml") || type.Contains("uniqueidentifier")) return "''";
			return "0";
		}

		/// <summary>A snippet literal element (id, tooltip, default) for the snippet document.</summary>
		public static XmlElement CreateSnippetParameter(XmlDocument doc, string id, string toolTip, string defaultValue)
		{
			const string ns = "http://schemas.microsoft.com/VisualStudio/2005/CodeSnippet";
			XmlElement literal = doc.CreateElement("Literal", ns);
			XmlElement idElem = doc.CreateElement("ID", ns);
			idElem.InnerText = id;
			literal.AppendChild(idElem);
			if (toolTip != null)
			{
				XmlElement tip = doc.CreateElement("ToolTip", ns);
				tip.InnerText = toolTip;
				literal.AppendChild(tip);
			}
			XmlElement def = doc.CreateElement("Default", ns);
			def.InnerText = defaultValue ?? string.Empty;
			literal.AppendChild(def);
			return literal;
		}

		#endregion
	}
}
