/*
 * Four snapshot isolation states with display names: Allowed is 0, Disallowed is 1, and the two
 * in-transition states are 2 and 3.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Databases
{
    public enum EnumShapshotIsolation : int
    {
        [GlobalizedNameAttribute("Allowed")]
        Allowed = 0,
        [GlobalizedNameAttribute("Disallowed")]
        Disallowed = 1,
        [GlobalizedNameAttribute("In transition to OFF")]
        InTransitionToOff = 2,
        [GlobalizedNameAttribute("In transition to ON")]
        InTransitionToOn = 3

    }
}
