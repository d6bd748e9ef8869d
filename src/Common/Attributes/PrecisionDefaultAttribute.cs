/*
 * Attribute, allowed once per property or field and inherited by subclasses, that carries a
 * default precision as an integer passed to its base.
 */
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Common.Attributes
{
    /// <summary>
    /// Default precision value.
    /// </summary>
    [System.AttributeUsage(
        System.AttributeTargets.Property | System.AttributeTargets.Field,
        AllowMultiple = false,
        Inherited = true )]
    public sealed class PrecisionDefaultAttribute : IntValuedAttribute
    {
        public PrecisionDefaultAttribute( int value ) : base( value ) {}
    }
}
