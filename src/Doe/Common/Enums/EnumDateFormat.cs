/*
 * Date and time display choices without attributes; None is 0 and so is the default.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumDateFormat
    {
        None = 0,
        DateAndTime = 1,
        DateShort = 2,
        Time = 3,
        DateLong = 4,
        DateLongAndTime = 5
    }
}
