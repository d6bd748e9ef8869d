namespace Quest.Toad.SqlServer.Doe.Common.ScriptMachine
{
    /// <summary>
    /// The columns of a tree row that describes a DBObjectItem (the security migration tree).
    /// The first ones, up to ItemDBName, line up with DBObjectItem.PropertyID and are copied into
    /// the item's properties by index (CheckState, then the name, ...); the object type and the
    /// parent's name follow and go into the item's identity instead.
    /// </summary>
    public enum DBObjectItemFieldsIndex
    {
        /// <summary>
        /// The node's check state (DBObjectItem.PropertyID.CheckState).
        /// </summary>
        ItemCheckState = (int)DBObjectItem.PropertyID.CheckState,

        /// <summary>
        /// The name shown for the node: the connection (server) name for a server node
        /// (DBObjectItem.PropertyID.Name).
        /// </summary>
        ItemConnectionName = (int)DBObjectItem.PropertyID.Name,

        ItemID = (int)DBObjectItem.PropertyID.ID,

        ItemParentID = (int)DBObjectItem.PropertyID.ParentID,

        /// <summary>
        /// The last column copied into the item's properties: the tree-level keys
        /// (SecurityObjectProperties.PropertyID) end at ParentID, the keys after it are the
        /// principal's own, read from the server by the script machine.
        /// </summary>
        ItemDBName = ItemParentID,

        /// <summary>
        /// The object's ToadObjectType.
        /// </summary>
        ItemObjectType = 4,

        /// <summary>
        /// The name of the object's parent (its database), DBNull when it has none.
        /// </summary>
        ItemDBNameParent = 5,
    }
}
