// Stand-in for the host's list filters: criteria a user sets on a list, turned into SQL conditions.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace Quest.Toad.Filter
{
	/// <summary>How a list filter's own name criteria applies.</summary>
	public enum FilterCriteriaType { None, Equals, Contains, NotLike, SqlDef, OuterTable, FilterNotFiltered, EXCLUDED, And }

	/// <summary>How a text condition compares.</summary>
	public enum StringCriteriaType { Like, Equals, Equal, EqualTo, In, OneOf }

	/// <summary>Turns a user's pattern (with * and ?) into a LIKE pattern.</summary>
	public class PatternConverter
	{
		public static readonly PatternConverter Instance = new PatternConverter();

		public virtual string Convert(string pattern)
		{
			if (pattern == null) return null;
			return pattern.Replace("*", "%").Replace("?", "_");
		}
	}

	/// <summary>Names the column a filter property applies to, as typed and lower-cased.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class SqlFilterColumnAttribute : Attribute
	{
		public SqlFilterColumnAttribute(string column) : this(column, column) { }
		public SqlFilterColumnAttribute(string column, string lowerColumn) { Column = column; LowerColumn = lowerColumn; }
		public string Column { get; private set; }
		public string LowerColumn { get; private set; }
	}

	/// <summary>The filter each list shows, by the list's location.</summary>
	public class FilterContextCollection : Quest.Toad.Trl.TrlContextCollection
	{
		public new FilterInfo this[Quest.Toad.Trl.ITrl trl]
		{
			get { return (FilterInfo)base[trl]; }
			set { base[trl] = value; }
		}
	}

	[Serializable]
	public abstract class FilterInfo : ICloneable, ISerializable
	{
		protected FilterInfo() { }
		protected FilterInfo(FilterInfo copy) { }

		/// <summary>True when the filter lets everything through.</summary>
		[Browsable(false)]
		public virtual bool Unfiltered { get { return string.IsNullOrEmpty(GetSql()); } }

		/// <summary>The SQL condition, or empty when the filter lets everything through.</summary>
		public virtual string GetSql() { return string.Empty; }

		/// <summary>Whether a Trl already listed passes the filter (for lists filtered on the client).</summary>
		public virtual bool IncludeTrl(Quest.Toad.Trl.ITrl trl) { return true; }

		public abstract object Clone();

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) { }

		public override bool Equals(object obj) { return obj != null && obj.GetType() == GetType(); }
		public override int GetHashCode() { return GetType().GetHashCode(); }
	}

	/// <summary>
	/// A condition on one text value: like or equal to a pattern, or one of a list of values.
	/// GetSql gives the condition without the column ("LIKE '%a%'").
	/// </summary>
	[Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
	public class StringFilterInfo : FilterInfo
	{
		public StringFilterInfo() { CriteriaType = StringCriteriaType.Like; }

		public StringFilterInfo(StringFilterInfo copy) : base(copy)
		{
			if (copy == null) return;
			Criteria = copy.Criteria;
			CriteriaType = copy.CriteriaType;
			CaseSensitive = copy.CaseSensitive;
			Values = copy.Values == null ? null : (string[])copy.Values.Clone();
		}

		public string Criteria { get; set; }
		public StringCriteriaType CriteriaType { get; set; }
		public bool CaseSensitive { get; set; }
		/// <summary>The values for In / OneOf.</summary>
		public string[] Values { get; set; }

		[Browsable(false)]
		public virtual PatternConverter PatternConversion { get { return PatternConverter.Instance; } }

		protected virtual string Literal(string value) { return "'" + value.Replace("'", "''") + "'"; }

		private bool IsList { get { return CriteriaType == StringCriteriaType.In || CriteriaType == StringCriteriaType.OneOf || (Values != null && Values.Length > 0 && string.IsNullOrEmpty(Criteria)); } }

		public override bool Unfiltered
		{
			get { return IsList ? Values == null || Values.Length == 0 : string.IsNullOrEmpty(Criteria); }
		}

		/// <summary>The condition without its column, or empty.</summary>
		public override string GetSql()
		{
			if (Unfiltered) return string.Empty;
			if (IsList) return "IN (" + string.Join(", ", Values.Select(v => Literal(CaseSensitive ? v : v.ToLowerInvariant()))) + ")";
			string value = CaseSensitive ? Criteria : Criteria.ToLowerInvariant();
			if (CriteriaType == StringCriteriaType.Like) return "LIKE " + Literal(PatternConversion.Convert(value));
			return "= " + Literal(value);
		}

		/// <summary>The condition on a column: "(column LIKE '...')", or empty.</summary>
		public string GetSql(string column)
		{
			string cond = GetSql();
			return string.IsNullOrEmpty(cond) || string.IsNullOrEmpty(column) ? string.Empty : "(" + column + " " + cond + ")";
		}

		/// <summary>Whether a text passes the condition.</summary>
		public bool Matches(string text)
		{
			if (Unfiltered) return true;
			if (text == null) return false;
			StringComparison cmp = CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			if (IsList) return Values.Any(v => string.Equals(v, text, cmp));
			if (CriteriaType != StringCriteriaType.Like) return string.Equals(Criteria, text, cmp);
			return FilterPattern.Like(text, PatternConversion.Convert(Criteria), CaseSensitive);
		}

		public override bool IncludeTrl(Quest.Toad.Trl.ITrl trl) { return trl != null && Matches(trl.Name); }

		/// <summary>The condition as the user gave it (its pattern, or its values), as the filter dialog shows it.</summary>
		public override string ToString() { return IsList ? string.Join(", ", Values ?? new string[0]) : Criteria ?? string.Empty; }

		public override object Clone() { return new StringFilterInfo(this); }

		public override bool Equals(object obj)
		{
			StringFilterInfo o = obj as StringFilterInfo;
			return o != null && o.GetType() == GetType() && o.Criteria == Criteria && o.CriteriaType == CriteriaType && o.CaseSensitive == CaseSensitive
				&& (o.Values ?? new string[0]).SequenceEqual(Values ?? new string[0]);
		}

		public override int GetHashCode() { return (Criteria ?? string.Empty).GetHashCode() ^ (int)CriteriaType; }
	}

	internal static class FilterPattern
	{
		/// <summary>Whether the text matches a LIKE pattern (% and _).</summary>
		public static bool Like(string text, string pattern, bool caseSensitive)
		{
			string rx = "^" + System.Text.RegularExpressions.Regex.Escape(pattern ?? string.Empty).Replace("%", ".*").Replace("_", ".") + "$";
			return System.Text.RegularExpressions.Regex.IsMatch(text ?? string.Empty, rx, caseSensitive ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		}
	}

	/// <summary>A text condition whose literals are unicode (N'...').</summary>
	[Serializable]
	public class UnicodeStringFilterInfo : StringFilterInfo
	{
		public UnicodeStringFilterInfo() { }
		public UnicodeStringFilterInfo(UnicodeStringFilterInfo copy) : base(copy) { }
		protected override string Literal(string value) { return "N" + base.Literal(value); }
		public override object Clone() { return new UnicodeStringFilterInfo(this); }
	}

	/// <summary>A filter on an object's name (a pattern compared a given way), which may also hide system objects.</summary>
	[Serializable]
	public class SimpleFilterInfo : FilterInfo
	{
		private bool showSystemObjects = true;

		public SimpleFilterInfo() { CriteriaType = FilterCriteriaType.Contains; }

		public SimpleFilterInfo(SimpleFilterInfo copy) : base(copy)
		{
			if (copy == null) return;
			Criteria = copy.Criteria;
			CriteriaType = copy.CriteriaType;
			CaseSensitive = copy.CaseSensitive;
			showSystemObjects = copy.ShowSystemObjects;
		}

		public string Criteria { get; set; }
		public FilterCriteriaType CriteriaType { get; set; }
		public bool CaseSensitive { get; set; }

		[Browsable(false)]
		public virtual PatternConverter PatternConversion { get { return PatternConverter.Instance; } }

		/// <summary>
		/// Whether system objects are listed. A filter class that declares its own ShowSystemObjects
		/// keeps the value there, so setting it through this type reaches that property.
		/// </summary>
		public bool ShowSystemObjects
		{
			get
			{
				PropertyInfo p = OwnShowSystemObjects();
				return p != null ? (bool)p.GetValue(this, null) : showSystemObjects;
			}
			set
			{
				PropertyInfo p = OwnShowSystemObjects();
				if (p != null) p.SetValue(this, value, null);
				else showSystemObjects = value;
			}
		}

		private PropertyInfo OwnShowSystemObjects()
		{
			for (Type t = GetType(); t != null && t != typeof(SimpleFilterInfo); t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty("ShowSystemObjects", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (p != null && p.PropertyType == typeof(bool) && p.CanRead && p.CanWrite) return p;
			}
			return null;
		}

		/// <summary>Whether the name criteria takes part (the other kinds only restrict system objects).</summary>
		protected bool NameCriteriaApplies
		{
			get
			{
				return !string.IsNullOrEmpty(Criteria) && (CriteriaType == FilterCriteriaType.None || CriteriaType == FilterCriteriaType.Contains
					|| CriteriaType == FilterCriteriaType.Equals || CriteriaType == FilterCriteriaType.NotLike || CriteriaType == FilterCriteriaType.And);
			}
		}

		protected string NamePattern
		{
			get
			{
				string value = PatternConversion.Convert(CaseSensitive ? Criteria : Criteria.ToLowerInvariant());
				return CriteriaType == FilterCriteriaType.Contains && !value.Replace("[%]", string.Empty).Contains("%") ? "%" + value + "%" : value;
			}
		}

		public override bool Unfiltered { get { return !NameCriteriaApplies && ShowSystemObjects; } }

		public override bool IncludeTrl(Quest.Toad.Trl.ITrl trl)
		{
			if (trl == null) return false;
			if (!ShowSystemObjects)
			{
				Quest.Toad.Trl.BaseTrl b = trl as Quest.Toad.Trl.BaseTrl;
				if (b != null && b.SystemObject) return false;
			}
			if (!NameCriteriaApplies) return true;
			if (CriteriaType == FilterCriteriaType.Equals)
				return string.Equals(trl.Name, Criteria, CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
			bool like = FilterPattern.Like(trl.Name, NamePattern, CaseSensitive);
			return CriteriaType == FilterCriteriaType.NotLike ? !like : like;
		}

		public override object Clone() { return new SimpleFilterInfo(this); }

		public override bool Equals(object obj)
		{
			SimpleFilterInfo o = obj as SimpleFilterInfo;
			return o != null && o.GetType() == GetType() && o.Criteria == Criteria && o.CriteriaType == CriteriaType && o.CaseSensitive == CaseSensitive && o.ShowSystemObjects == ShowSystemObjects;
		}

		public override int GetHashCode() { return (Criteria ?? string.Empty).GetHashCode() ^ (int)CriteriaType; }
	}

	/// <summary>
	/// A filter over a SQL list: its own name condition (on the column GetColumnName gives)
	/// joined with AND to the conditions of its [SqlFilterColumn] properties.
	/// </summary>
	[Serializable]
	public abstract class SqlFilterInfo : SimpleFilterInfo
	{
		protected SqlFilterInfo() { }
		protected SqlFilterInfo(SqlFilterInfo copy) : base(copy)
		{
			if (copy == null) return;
			UseCustomSql = copy.UseCustomSql;
			CustomSql = copy.CustomSql;
		}

		/// <summary>When set, the filter's condition is CustomSql, added to the conditions built from the criteria.</summary>
		public bool UseCustomSql { get; set; }
		/// <summary>A SQL condition written by hand.</summary>
		public string CustomSql { get; set; }

		/// <summary>The column the filter's own condition is on.</summary>
		protected virtual string GetColumnName() { return null; }

		protected virtual string CreateSql()
		{
			List<string> parts = new List<string>();
			string column = GetColumnName();
			if (NameCriteriaApplies && !string.IsNullOrEmpty(column))
			{
				string literal = "'" + (CriteriaType == FilterCriteriaType.Equals ? (CaseSensitive ? Criteria : Criteria.ToLowerInvariant()) : NamePattern).Replace("'", "''") + "'";
				string op = CriteriaType == FilterCriteriaType.Equals ? "=" : CriteriaType == FilterCriteriaType.NotLike ? "NOT LIKE" : "LIKE";
				parts.Add("(" + column + " " + op + " N" + literal + ")");
			}
			foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				SqlFilterColumnAttribute columnAttribute = (SqlFilterColumnAttribute)Attribute.GetCustomAttribute(property, typeof(SqlFilterColumnAttribute));
				if (columnAttribute == null || property.GetIndexParameters().Length > 0) continue;
				StringFilterInfo sub = property.GetValue(this, null) as StringFilterInfo;
				if (sub == null) continue;
				string condition = sub.GetSql(sub.CaseSensitive ? columnAttribute.Column : columnAttribute.LowerColumn);
				if (!string.IsNullOrEmpty(condition)) parts.Add(condition);
			}
			return string.Join(" AND ", parts);
		}

		public override string GetSql()
		{
			string sql = CreateSql();
			if (!UseCustomSql || string.IsNullOrEmpty(CustomSql)) return sql;
			return string.IsNullOrEmpty(sql) ? "(" + CustomSql + ")" : sql + " AND (" + CustomSql + ")";
		}

		public override bool Unfiltered { get { return string.IsNullOrEmpty(GetSql()); } }

		public override bool IncludeTrl(Quest.Toad.Trl.ITrl trl) { return base.IncludeTrl(trl); }
	}

	/// <summary>The filter of a data view: the columns shown and the user's SQL.</summary>
	[Serializable]
	public class DataFilterInfo : FilterInfo
	{
		public DataFilterInfo() { }

		public DataFilterInfo(DataFilterInfo copy)
		{
			Columns.AddRange(copy.Columns);
			Sql = copy.Sql;
			CustomSql = copy.CustomSql;
		}

		/// <summary>The columns to show, as SQL names.</summary>
		public List<string> Columns { get; } = new List<string>();
		/// <summary>The select statement the view runs.</summary>
		public string Sql { get; set; }
		/// <summary>Whether Sql was written by the user rather than built from Columns.</summary>
		public bool CustomSql { get; set; }

		public override bool Unfiltered { get { return string.IsNullOrEmpty(Sql) && Columns.Count == 0; } }
		public override string GetSql() { return Sql ?? string.Empty; }
		public override object Clone() { return new DataFilterInfo(this); }
	}

	/// <summary>A filter the code fixes for a list, wrapping another filter; the user can't change it.</summary>
	[Serializable]
	public class FixedFilterInfo : FilterInfo
	{
		public FixedFilterInfo(FilterInfo inner) { Inner = inner; }
		public FilterInfo Inner { get; private set; }
		public override string GetSql() { return Inner == null ? string.Empty : Inner.GetSql(); }
		public override bool IncludeTrl(Quest.Toad.Trl.ITrl trl) { return Inner == null || Inner.IncludeTrl(trl); }
		public override object Clone() { return new FixedFilterInfo(Inner == null ? null : (FilterInfo)Inner.Clone()); }
	}
}
