using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// Condition of Assuming the Results
    /// </summary>
    public enum EnumResultTest
    {
        /// <summary>
        /// None is 0, so an unset value means no result condition.
        /// </summary>
        [GlobalizedName("None")]
        None=0,
        [GlobalizedName("Success")]
        Success=1,
        [GlobalizedName("Fail")]
        Fail=2
    }
    
}
