/*
 * Marks an index column as original (0), key (1) or included (2).
 */
namespace Quest.Toad.SqlServer.Doe.Indexes
{
    public enum EnumIndexColumnType : int
    {
        Original = 0,
        KeyColumn = 1,
        IncludeColumn = 2
    }
}
