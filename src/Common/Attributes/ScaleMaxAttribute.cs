using System;

namespace Quest.Toad.SqlServer.Common.Attributes
{
    /// <summary>
    /// Indicates a Scale Maximum for a NUMBER or DECIMAL argument
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class ScaleMaxAttribute : Torritix.Common.Attributes.IntValuedAttribute
    {
        /// <summary>
        /// Initializes a new instance of the ScaleMaxAttribute class.
        /// </summary>
        /// <param name="value">The Scale maximum attribute.</param>
        public ScaleMaxAttribute(int value) : base(value) { }
    }
}
