/*
 * Read-only view of an index: its columns, its kind and its Trl object.
 */
namespace Quest.Toad.SqlServer.Doe.Indexes
{
    public interface IIndexProperties
    {
        IndexColumnsList IndexColumns { get; }
        EnumIndexType IndexType { get; }
        Quest.Toad.Trl.ITrl Trl { get; }
    }
}
