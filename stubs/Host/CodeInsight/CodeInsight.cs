// Stand-in for the host's code-insight (completion) dialect base and its insight items.
namespace Quest.Toad.CodeInsight
{
	/// <summary>A platform's code-insight dialect.</summary>
	public abstract class LanguageDialect
	{
	}

	/// <summary>An item offered by code insight.</summary>
	public interface IInsightItem
	{
		string Name { get; }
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
}
