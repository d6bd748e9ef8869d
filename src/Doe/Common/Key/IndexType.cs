/*
 * Key index kinds with display names: Clustered is 0 and NonClustered is 1, so a default value
 * means Clustered.
 */
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Key
{
    public enum IndexType : int
    {
        [GlobalizedName("Clustered")]
        Clustered,
        [GlobalizedName("Nonclustered")]
        NonClustered

    }
}
