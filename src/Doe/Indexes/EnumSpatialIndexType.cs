namespace Quest.Toad.SqlServer.Doe.Indexes
{
    /// <summary>
    /// The kind of a spatial index: the spatial_index_type of sys.spatial_indexes.
    /// </summary>
    public enum EnumSpatialIndexType
    {
        Geometry = 1,
        Geography = 2,
    }
}
