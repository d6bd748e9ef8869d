/*
 * Marker attribute for properties and fields; its IValued<bool> Value getter returns true for
 * every instance and it holds no settable state.
 */
namespace Quest.Toad.SqlServer.Common.Attributes
{
    using System;

    using Torritix.Common;

    /// <summary>
    /// Attribute class for ScriptAttribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ScriptAttribute : Attribute, IValued<bool>
    {
        public bool Value
        {
            get { return true; }
        }
    }
}
