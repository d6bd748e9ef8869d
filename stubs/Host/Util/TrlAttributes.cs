// Stand-in for the host's property-grid attributes whose texts go through its translation table.
using System;
using System.ComponentModel;

namespace Quest.Toad.Util
{
	/// <summary>A property's description, translated through Global.GetString when read.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public class DescriptionTrlAttribute : DescriptionAttribute
	{
		public DescriptionTrlAttribute() : base(string.Empty) { }
		public DescriptionTrlAttribute(string description) : base(description) { }

		public override string Description
		{
			get { return Global.GetString(null, DescriptionValue); }
		}
	}

	/// <summary>A property's category, translated through Global.GetString.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public class CategoryTrlAttribute : CategoryAttribute
	{
		public CategoryTrlAttribute(string category) : base(category) { }

		protected override string GetLocalizedString(string value)
		{
			return Global.GetString(null, value);
		}
	}
}
