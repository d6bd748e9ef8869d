/*
 * Reports whether an object has the SchemaBinding setting.
 */
namespace Quest.Toad.SqlServer.Trl
{
    internal interface ITrlSchemaBounded
    {
        bool SchemaBinding { get; }
    }
}
