/*
 * Which column a log search covers, Message, Date or All, each with a display label.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Norlera.SqlServerLogs
{
    public enum EnumColumnSearch
    {
        [GlobalizedName("Message")]
        Message,
 
        [GlobalizedName("Date")]
        Date,
 
        [GlobalizedName("All")]
        All
    }
}
