// Stand-in for the host IDE's chart definitions: a named chart (its saved layout as XML) in a section.
namespace Quest.Toad.Controls.Charts
{
	/// <summary>A chart definition a chart panel can show.</summary>
	public class ChartData<TSection>
	{
		public string Name { get; set; }

		public TSection Section { get; set; }

		/// <summary>The chart's saved layout.</summary>
		public string ChartXml { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}
}
