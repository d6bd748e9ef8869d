/*
 * Fixed column positions, from BoundData at 0 to Failover at 4.
 */
namespace Quest.Toad.SqlServer.Norlera.Availability
{
    public enum ColumnId
    {
        BoundData = 0,
        Name = 1,
        AvailabilityRole = 2,
        SynchState = 3,
        Failover = 4
    }
}
