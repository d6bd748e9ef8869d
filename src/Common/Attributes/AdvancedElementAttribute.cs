/*
 * Marks one property or field, not inherited by subclasses, with a boolean flag kept by the base
 * class; the parameterless form sets the flag to true.
 */
using System;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class AdvancedElementAttribute : BoolValuedAttribute
    {
        public AdvancedElementAttribute()
            : this(true)
        {
        }

        public AdvancedElementAttribute(bool bFlag)
            : base(bFlag)
        {
        }
    }
}
