/*
 * Security sources numbered implicitly 0 to 2 by position.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumSecuritySource
    {
        [GlobalizedName("Assembly")]
        Assembly,
        [GlobalizedName("Strong Name File")]
        StrongNameFile,
        [GlobalizedName("Executable File")]
        ExecutableFile
    }
}
