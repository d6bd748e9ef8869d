/*
 * Class numbers for extended properties, without attributes.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumExtendedPropertyClassID
    {
        Database = 0,
        ObjectOrColumn = 1,
        Parameter = 2,
        Schema = 3,
        DatabasePrincipal = 4,
        Assembly = 5,
        Type = 6,
        Index = 7,
        /// <summary>
        /// The numbering skips 8, 9 and 11 to 14, so casting 8 gives an unnamed value that
        /// Enum.IsDefined rejects.
        /// </summary>
        XMLSchemaCollection = 10,
        MessageType = 15,
        ServiceContract = 16,
        Service = 17,
        RemoteServiceBinding = 18,
        Route = 19,
        DataspaceFilegroupOrPartitionScheme = 20,
        PartitionFunction = 21,
        DatabaseFile = 22
    }
}
