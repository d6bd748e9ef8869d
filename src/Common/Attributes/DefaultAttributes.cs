/*
 * Defines two attributes. ScaleDefaultAttribute carries an int through IntValuedAttribute and
 * applies to fields and properties. DoNotUseAttribute applies to any target, optionally holds a
 * description and exposes it through IValued<string>.Value, which is empty when no description is
 * given.
 */
using System;

using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Common.Attributes
{
	[
	AttributeUsage
		(
			AttributeTargets.Field | AttributeTargets.Property,
		AllowMultiple		= false,
		Inherited			= true
		)
	]
	public sealed class ScaleDefaultAttribute : IntValuedAttribute
	{
		public ScaleDefaultAttribute(int value) : base(value)
		{
		}
	}

	[
	AttributeUsage
		(
			AttributeTargets.All,
		AllowMultiple		= false,
		Inherited			= true
		)
	]
	public sealed class DoNotUseAttribute : Attribute, Torritix.Common.IValued<string>
	{
		private string _sValue = string.Empty;
		public DoNotUseAttribute()
		{
		}
		public DoNotUseAttribute(string sDoNotUseDescription)
		{
			_sValue = sDoNotUseDescription;
		}

		#region IValued<string> Members

		public string Value
		{
			get { return _sValue; }
		}

		#endregion
	}
}
