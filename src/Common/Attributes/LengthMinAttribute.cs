namespace Quest.Toad.SqlServer.Common.Attributes
{
    using Torritix.Common.Attributes;
    using System;

    /// <summary>
    /// Indicates the minimum length allowed for a data type argument; at most one per field or property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple=false, Inherited=true)]
    public sealed class LengthMinAttribute : IntValuedAttribute
    {
        public LengthMinAttribute(int value) : base(value)
        {
        }
    }
}
