using System;

namespace Quest.Toad.SqlServer.Common.Attributes
{
    /// <summary>
    /// Id attribute for ActivityHandlers
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class IdAttribute : Torritix.Common.Attributes.IntValuedAttribute
    {
        /// <summary>
        /// Initializes a new instance of the IdAttribute class.
        /// </summary>
        /// <param name="value">The id value for the attribute.</param>
        public IdAttribute(int value) : base(value) { }
    }
}
