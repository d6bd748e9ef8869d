// Stand-in for the host's Trl locations: parsing and building "scheme://connection/TYPE/schema/object/extra..." paths.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quest.Toad.Db;

namespace Quest.Toad.Trl
{
	public interface ITrlParser
	{
		string BaseTrl { get; }
		string Type { get; }
		string Schema { get; set; }
		string DatabaseObject { get; }
		string[] Extra { get; }
		string Trl { get; }
		string Scheme { get; }
		TrlReadOnlyParser AsReadOnly();
	}

	/// <summary>
	/// A Trl location: BaseTrl ("platform://connection/"), then the object type, schema, object
	/// and any extra parts, separated by '/'. Parts are encoded so they may hold '/'.
	/// </summary>
	public class TrlParser : ITrlParser
	{
		private string baseTrl = string.Empty;
		private string[] extra = new string[0];

		public TrlParser() { }

		public TrlParser(string trl) { Trl = trl; }

		public TrlParser(ITrl trl) : this(trl == null ? null : trl.Location) { }

		public TrlParser(ITrlParser parser)
		{
			if (parser == null) return;
			baseTrl = parser.BaseTrl ?? string.Empty;
			Type = parser.Type;
			Schema = parser.Schema;
			DatabaseObject = parser.DatabaseObject;
			extra = parser.Extra == null ? new string[0] : (string[])parser.Extra.Clone();
		}

		/// <summary>"platform://connection/"; a base given without a connection part gets an empty one.</summary>
		public string BaseTrl
		{
			get { return baseTrl; }
			set
			{
				string v = value ?? string.Empty;
				int schemeEnd = v.IndexOf("://", StringComparison.Ordinal);
				if (schemeEnd >= 0 && v.IndexOf('/', schemeEnd + 3) < 0) v += "/";
				else if (v.Length > 0 && !v.EndsWith("/")) v += "/";
				baseTrl = v;
			}
		}

		public string Type { get; set; }
		public string Schema { get; set; }
		public string DatabaseObject { get; set; }

		/// <summary>The platform part of the location ("SqlServer" of "SqlServer://...").</summary>
		public string Scheme
		{
			get
			{
				int schemeEnd = baseTrl.IndexOf("://", StringComparison.Ordinal);
				return schemeEnd < 0 ? null : baseTrl.Substring(0, schemeEnd);
			}
		}

		/// <summary>The parts after the object; null when the location has none.</summary>
		public string[] Extra
		{
			get { return extra.Length == 0 ? null : extra; }
			set { extra = value ?? new string[0]; }
		}

		/// <summary>The location the parts make; setting it parses a location.</summary>
		public string Trl
		{
			get
			{
				List<string> parts = new List<string>();
				if (!string.IsNullOrEmpty(Type)) parts.Add(Type);
				List<string> rest = new List<string> { Schema, DatabaseObject };
				rest.AddRange(extra);
				int last = rest.FindLastIndex(p => !string.IsNullOrEmpty(p));
				for (int i = 0; i <= last; i++) parts.Add(Encode(rest[i]));
				return baseTrl + string.Join("/", parts);
			}
			set
			{
				string v = value ?? string.Empty;
				string path = v;
				baseTrl = string.Empty;
				int schemeEnd = v.IndexOf("://", StringComparison.Ordinal);
				if (schemeEnd >= 0)
				{
					int end = v.IndexOf('/', schemeEnd + 3);
					if (end < 0) { baseTrl = v + "/"; path = string.Empty; }
					else { baseTrl = v.Substring(0, end + 1); path = v.Substring(end + 1); }
				}
				string[] parts = path.Length == 0 ? new string[0] : path.Split('/');
				Type = parts.Length > 0 && parts[0].Length > 0 ? parts[0] : null;
				Schema = parts.Length > 1 ? Decode(parts[1]) : null;
				DatabaseObject = parts.Length > 2 ? Decode(parts[2]) : null;
				extra = parts.Skip(3).Select(Decode).ToArray();
			}
		}

		/// <summary>The location with its last part removed.</summary>
		public string Path
		{
			get
			{
				string t = Trl;
				int i = t.LastIndexOf('/');
				return i < 0 ? t : t.Substring(0, i);
			}
		}

		public TrlReadOnlyParser AsReadOnly() { return new TrlReadOnlyParser(this); }

		public ITrl CreateTrl(IConnection connection) { return TrlScheme.CreateTrl(Trl, connection); }

		public static string Encode(object value)
		{
			string s = value == null || value is DBNull ? string.Empty : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
			return s.Replace("%", "%25").Replace("/", "%2F");
		}

		public static string Decode(string value)
		{
			return value == null ? null : value.Replace("%2F", "/").Replace("%2f", "/").Replace("%25", "%");
		}

		public override string ToString() { return Trl; }
	}

	/// <summary>A parser whose parts can't be changed.</summary>
	public class TrlReadOnlyParser : ITrlParser
	{
		private readonly TrlParser parser;

		public TrlReadOnlyParser(string trl) { parser = new TrlParser(trl); }
		public TrlReadOnlyParser(ITrl trl) { parser = new TrlParser(trl); }
		public TrlReadOnlyParser(ITrlParser parser) { this.parser = new TrlParser(parser); }

		public string BaseTrl { get { return parser.BaseTrl; } }
		public string Type { get { return parser.Type; } }
		public string Schema { get { return parser.Schema; } }

		string ITrlParser.Schema
		{
			get { return parser.Schema; }
			set { throw new NotSupportedException("The location parser is read-only."); }
		}
		public string DatabaseObject { get { return parser.DatabaseObject; } }
		public string[] Extra { get { return parser.Extra == null ? null : (string[])parser.Extra.Clone(); } }
		public string Trl { get { return parser.Trl; } }
		public string Scheme { get { return parser.Scheme; } }
		public TrlReadOnlyParser AsReadOnly() { return this; }
		public override string ToString() { return parser.Trl; }

		public override bool Equals(object obj)
		{
			TrlReadOnlyParser o = obj as TrlReadOnlyParser;
			return o != null && o.Trl == Trl;
		}

		public override int GetHashCode() { return Trl.GetHashCode(); }
	}
}
