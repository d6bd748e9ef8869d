using System;
using Torritix.Common;

namespace Quest.Toad.SqlServer.Common.Attributes
{
	/// <summary>
	/// Specifies that the field is to be ignored in determining the compare state of object
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class CompareIgnoreAttribute : Attribute, IValued<bool>
	{
		/// <summary>
		/// Gets the value of this instance.
		/// </summary>
		public bool Value
		{
			// Always true; applying the attribute is enough to exclude the member from comparison.
			get { return true; }
		}
	}
}
