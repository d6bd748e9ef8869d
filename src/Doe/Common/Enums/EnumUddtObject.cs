namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    /// <summary>
    /// The parts of a user-defined type's Trl location kept in the parser's Extra list (the
    /// database is the parser's Schema and the type's name its DatabaseObject).
    /// </summary>
    public enum EnumUddtObject
    {
        /// <summary>
        /// Extra[1]: the type's schema (owner).
        /// </summary>
        UDDT_OWNER = 1,
    }
}
