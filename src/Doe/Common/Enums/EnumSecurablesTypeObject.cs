/*
 * Securable scopes numbered implicitly 0 to 4 in declaration order, so inserting or reordering
 * members changes their stored numbers.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumSecurablesTypeObject
    {
        [GlobalizedName("Specific objects")]
        SpecificObjects,
        [GlobalizedName("All objects of a specific type")]
        AllObjectsOfTheTypes,
        [GlobalizedName("All objects belonging to the schema")]
        AllObjectsBelongingSchema,
        [GlobalizedName("All objects belonging to the owner")]
        AllObjectsBelongingOwner,
        [GlobalizedName("The current server")]
        CurrentServer

    }
}
