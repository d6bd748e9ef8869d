/*
 * Engine editions by number, with -1 for Unknown and no zero member.
 */
namespace Quest.Toad.SqlServer.Trl
{
    public enum EnumEngineEdition
    {
        Unknown = -1,
        Personal = 1,
        Standard = 2,
        Enterprise = 3,
        Express = 4,
        SQLAzure = 5
    }
}
