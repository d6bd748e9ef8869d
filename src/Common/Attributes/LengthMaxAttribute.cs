namespace Quest.Toad.SqlServer.Common.Attributes
{
    using Torritix.Common.Attributes;
    using System;

    /// <summary>
    /// Indicates the maximum length allowed for a data type argument; at most one per field or property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple=false, Inherited=true)]
    public sealed class LengthMaxAttribute : IntValuedAttribute
    {
        public LengthMaxAttribute(int value) : base(value)
        {
        }
    }
}
