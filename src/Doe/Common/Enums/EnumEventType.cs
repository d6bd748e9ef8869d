/*
 * Two event scopes, unhandled or all, with display names; UnhandledEvents is 0 and so is the
 * default.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    using Quest.Toad.GlobalizedProperties;

    public enum EnumEventType
    {
        [GlobalizedName("Unhandled Events")]
        UnhandledEvents = 0,
        [GlobalizedName("All Events")]
        AllEvents = 1
    }
}
