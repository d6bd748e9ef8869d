// Stand-in for the host's execution-plan records.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.ExplainPlan
{
	/// <summary>An actual execution plan collected after a statement ran.</summary>
	public class ActualPlanData
	{
		public ActualPlanData(string xml, DataTable table, string sql, double totalCost)
		{
			Xml = xml;
			Table = table;
			Sql = sql;
			TotalCost = totalCost;
		}

		public string Xml { get; private set; }
		public DataTable Table { get; private set; }
		public string Sql { get; private set; }
		public double TotalCost { get; private set; }
	}

	/// <summary>An index the plan says is missing: where, on which columns, and its description.</summary>
	public class ExplainIndexInfo : DependencyObject
	{
		public static readonly DependencyProperty IDProperty = DependencyProperty.Register("ID", typeof(Guid), typeof(ExplainIndexInfo));
		public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(ExplainIndexInfo));
		public static readonly DependencyProperty DatabaseNameProperty = DependencyProperty.Register("DatabaseName", typeof(string), typeof(ExplainIndexInfo));
		public static readonly DependencyProperty SchemaNameProperty = DependencyProperty.Register("SchemaName", typeof(string), typeof(ExplainIndexInfo));
		public static readonly DependencyProperty ParentNameProperty = DependencyProperty.Register("ParentName", typeof(string), typeof(ExplainIndexInfo));
		public static readonly DependencyProperty ColumnNamesProperty = DependencyProperty.Register("ColumnNames", typeof(IEnumerable<string>), typeof(ExplainIndexInfo));

		public Guid ID { get { return (Guid)GetValue(IDProperty); } set { SetValue(IDProperty, value); } }
		public virtual string Description { get { return (string)GetValue(DescriptionProperty); } set { SetValue(DescriptionProperty, value); } }
		public string DatabaseName { get { return (string)GetValue(DatabaseNameProperty); } set { SetValue(DatabaseNameProperty, value); } }
		public string SchemaName { get { return (string)GetValue(SchemaNameProperty); } set { SetValue(SchemaNameProperty, value); } }
		public string ParentName { get { return (string)GetValue(ParentNameProperty); } set { SetValue(ParentNameProperty, value); } }
		public IEnumerable<string> ColumnNames { get { return (IEnumerable<string>)GetValue(ColumnNamesProperty); } set { SetValue(ColumnNamesProperty, value); } }
	}

	/// <summary>The context of an action started from a plan's missing-index suggestions: the table (or view) and the suggested indexes.</summary>
	public class ObjectColumnsContext
	{
		private readonly ITrl _contextTrl;
		private readonly IEnumerable<ExplainIndexInfo> _explainIndexes;

		public ObjectColumnsContext(ITrl contextTrl, IEnumerable<ExplainIndexInfo> explainIndexes)
		{
			_contextTrl = contextTrl;
			_explainIndexes = explainIndexes;
		}

		/// <summary>The table or view the indexes are on.</summary>
		public ITrl GetContextTrl()
		{
			return _contextTrl;
		}

		public IEnumerable<ExplainIndexInfo> ExplainIndexes
		{
			get { return _explainIndexes; }
		}
	}

	/// <summary>A platform's reading of execution plans: the missing indexes a plan reports.</summary>
	public abstract class BaseExplainPlan
	{
		public abstract IEnumerable<ExplainIndexInfo> GetMissingIndexesFromXml(XElement xeMissingIndexes, IConnection iconnection);
		public abstract string GetMissingIndexesImpactMessageFromXml(XElement xeMissingIndexes, IConnection iconnection);
	}

	/// <summary>One step of a plan: named properties, a parent and child steps; it writes itself as plan XML.</summary>
	public abstract class BasePlanStepInfo
	{
		protected readonly Dictionary<string, object> fPropertyList = new Dictionary<string, object>();

		public BasePlanStepInfo Parent { get; set; }
		public List<BasePlanStepInfo> Children { get; } = new List<BasePlanStepInfo>();

		/// <summary>The top step of this step's tree; null when this step is the top.</summary>
		public BasePlanStepInfo RootParent
		{
			get
			{
				if (Parent == null) return null;
				BasePlanStepInfo root = Parent;
				while (root.Parent != null) root = root.Parent;
				return root;
			}
		}

		public void AddProperty(string name, object value) { fPropertyList[name] = value; }
		public void SetValue(string name, object value) { fPropertyList[name] = value; }

		public object GetValue(string name)
		{
			object v;
			return fPropertyList.TryGetValue(name, out v) ? v : null;
		}

		/// <summary>The names of all properties a step of this platform has.</summary>
		public abstract string[] AllProperty { get; }

		/// <summary>The values written into PlanFormatXML, in its argument order; "ChildrenNodes" stands for the children's XML.</summary>
		public abstract string[] PropertiesForGenerateXML { get; }

		/// <summary>The composite format of one step's XML.</summary>
		protected abstract string PlanFormatXML { get; }

		/// <summary>Prepares the values before they are written.</summary>
		protected virtual void BeforeFormatXML() { }

		/// <summary>The step and its children as plan XML.</summary>
		public string ToPlanXML()
		{
			BeforeFormatXML();
			object[] args = PropertiesForGenerateXML.Select(p => p == "ChildrenNodes" ? Children.ToPlanXML() : (GetValue(p) is DBNull ? null : GetValue(p))).ToArray();
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, PlanFormatXML, args);
		}

		/// <summary>Text made safe to sit inside a CDATA section.</summary>
		protected static object ConvertToValidCDATAValue(object value)
		{
			if (value == null || value is DBNull) return string.Empty;
			return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture).Replace("]]>", "]]]]><![CDATA[>");
		}

		protected static string EncodeCData(object value)
		{
			return (string)ConvertToValidCDATAValue(value);
		}
	}

	public static class PlanStepExtensions
	{
		/// <summary>The XML of each step, one after the other.</summary>
		public static string ToPlanXML(this List<BasePlanStepInfo> steps)
		{
			StringBuilder sb = new StringBuilder();
			foreach (BasePlanStepInfo s in steps) sb.Append(s.ToPlanXML());
			return sb.ToString();
		}
	}

	/// <summary>Helpers for plan text and XML.</summary>
	public static class CommonExplainUtils
	{
		public static int MatchStringCount(string text, string match)
		{
			if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(match)) return 0;
			int n = 0, i = 0;
			while ((i = text.IndexOf(match, i, StringComparison.Ordinal)) >= 0) { n++; i += match.Length; }
			return n;
		}

		public static string FormatXML(string xml)
		{
			return Quest.Toad.Util.Global.FormatXml(xml);
		}
	}

	/// <summary>Turns a platform's plan into the host's plan XML, step by step.</summary>
	public abstract class BaseExplainPlanConverter
	{
		protected readonly List<BasePlanStepInfo> fChildren = new List<BasePlanStepInfo>();

		/// <summary>The first step that has no parent.</summary>
		public BasePlanStepInfo RootStep { get { return fChildren.FirstOrDefault(s => s.Parent == null); } }

		public abstract string ToPlanXML();
		public abstract void LoadPlan(string aSQL);

		/// <summary>The first child element with the name (namespaces ignored).</summary>
		protected static System.Xml.XmlNode FindElement(System.Xml.XmlNode parent, string name)
		{
			if (parent == null) return null;
			foreach (System.Xml.XmlNode n in parent.ChildNodes)
				if (n.NodeType == System.Xml.XmlNodeType.Element && n.LocalName == name) return n;
			return null;
		}

		protected static List<System.Xml.XmlNode> FindElements(System.Xml.XmlNode parent, string name)
		{
			List<System.Xml.XmlNode> result = new List<System.Xml.XmlNode>();
			if (parent == null) return result;
			foreach (System.Xml.XmlNode n in parent.ChildNodes)
				if (n.NodeType == System.Xml.XmlNodeType.Element && n.LocalName == name) result.Add(n);
			return result;
		}

		protected static string ReadAttributeValue(System.Xml.XmlNode node, string name)
		{
			if (node == null || node.Attributes == null) return null;
			System.Xml.XmlAttribute a = node.Attributes[name];
			return a == null ? null : a.Value;
		}

		/// <summary>Copies an attribute's value into a step property; a missing attribute gives the property a null value.</summary>
		protected static void LoadPropertyValueFromAttribute(System.Xml.XmlNode node, string attribute, string property, BasePlanStepInfo step)
		{
			step.AddProperty(property, ReadAttributeValue(node, attribute));
		}

		/// <summary>Puts the steps' XML under the plan's root element.</summary>
		protected static string InsertPlanRoot(string xml)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ExplainPlan>\r\n" + xml + "</ExplainPlan>\r\n";
		}

		protected static string RemoveEmptyCDATA(string xml)
		{
			return xml == null ? null : xml.Replace("<![CDATA[]]>", string.Empty);
		}
	}
}
