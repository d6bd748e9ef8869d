/*
 * An attribute that pairs one property's name with the name of another property that supplies its
 * standard values. It can be applied several times to a class, struct or interface, and derived
 * types inherit it. Both names are set in the constructor and are read-only after that.
 */
using System;

namespace Quest.Toad.SqlServer.Common.Attributes
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface,
		AllowMultiple = true, Inherited = true)]
	public sealed class RelatedPropertiesPairAttribute : Attribute
	{
		private string _sPropertyName = string.Empty;
		/// <summary>
		/// The Name of the Property
		/// </summary>
		public string PropertyName
		{
			get { return _sPropertyName; }
		}

		private string _sPropertyStandardValuesPropertyName = string.Empty;
		/// <summary>
		/// The Name of the Property that has StandardValues
		/// </summary>
		public string PropertyStandardValuesPropertyName
		{
			get { return _sPropertyStandardValuesPropertyName; }
		}

		/// <summary>
		/// Neither argument is checked, so a null passed in replaces the empty-string default.
		/// </summary>
		public RelatedPropertiesPairAttribute(string sPropertyName, string sPropertyStandardValuesPropertyName)
		{
			_sPropertyName = sPropertyName;
			_sPropertyStandardValuesPropertyName = sPropertyStandardValuesPropertyName;
		}
	}
}
