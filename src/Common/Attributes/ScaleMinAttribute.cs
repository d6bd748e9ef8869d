using System;

namespace Quest.Toad.SqlServer.Common.Attributes
{
    /// <summary>
    /// Indicates a Scale Minimum for a NUMBER or DECIMAL argument
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class ScaleMinAttribute : Torritix.Common.Attributes.IntValuedAttribute
    {
        /// <summary>
        /// Initializes a new instance of the ScaleMinAttribute class.
        /// </summary>
        /// <param name="value">The Scale minimum attribute.</param>
        public ScaleMinAttribute(int value) : base(value) { }
    }
}
