/*
 * Outcomes of looking up a column in an index, from not found (0) to moved between key and
 * included (4 and 5).
 */
namespace Quest.Toad.SqlServer.Doe.Indexes
{
    public enum EnumColumnSearchResult: int
    {
        ColumnNotExists = 0,
        ColumnExists = 1,
        IndexKeyColumnExists = 2,
        IncludedColumnExists = 3,
        MovedFromIncludedToKey = 4,
        MovedFromKeyToIncluded = 5
    }
}
