/*
 * Declares two attributes that attach a minimum and a maximum precision value to a field or
 * property. Each is allowed once per member and is inherited, and each only hands its integer to
 * the IntValuedAttribute base.
 */
namespace Quest.Toad.SqlServer.Common.Attributes
{
	using System;

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class PrecisionMinAttribute : Torritix.Common.Attributes.IntValuedAttribute
	{
		public PrecisionMinAttribute(int value)
			: base(value)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class PrecisionMaxAttribute : Torritix.Common.Attributes.IntValuedAttribute
	{
		public PrecisionMaxAttribute(int value)
			: base(value)
		{
		}
	}
}
