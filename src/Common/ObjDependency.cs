namespace Quest.Toad.SqlServer.Common
{
    /// <summary>
    /// Describes type of object that referenced by another one.
    /// </summary>
    public enum ObjDependency
    {
        /// <summary>
        /// The numeric values are fixed type codes. They have gaps and Assembly is out of order, so
        /// new members need explicit values.
        /// </summary>
        UDF = 0,
        View = 2,
        Table = 3,
        StoredProc = 4,
        Default = 6,
        Rule = 7,
        Trigger = 8,
        User = 11,
        Synonym = 12,

        UDDT = 101,
        XMLSchemaCollection = 102,
        UDT = 103,

        Assembly = 1000,
        PartitionScheme = 201,
        PartitionFunction = 202,
        UDDT_Referenced_By = UDDT,
        UDDT_Referenced_By_CLR = UDT,
    }
}
