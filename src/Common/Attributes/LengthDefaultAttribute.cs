/*
 * Attribute that tags one field or property with a single integer, held by the IntValuedAttribute
 * base and inherited by derived classes.
 */
namespace Quest.Toad.SqlServer.Common.Attributes
{
    using Torritix.Common.Attributes;
    using System;

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple=false, Inherited=true)]
    public sealed class LengthDefaultAttribute : IntValuedAttribute
    {
        public LengthDefaultAttribute(int value) : base(value)
        {
        }
    }
}
