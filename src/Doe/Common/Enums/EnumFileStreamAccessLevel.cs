/*
 * FILESTREAM access levels 0 to 2 with display names only; Disabled is 0 and so is the default.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    using Quest.Toad.GlobalizedProperties;
    public enum EnumFileStreamAccessLevel
    {
        [GlobalizedName("Disabled")]
        Disabled = 0,
        [GlobalizedName("Transact-SQL access enabled")]
        TSQLEnabled = 1,
        [GlobalizedName("Full access enabled")]
        FullAccess = 2
    }
}
