/*
 * Constraint kinds specific to FileTables. None is 0 and the default, and the three other kinds
 * carry uppercase FILETABLE_..._CONSTRAINT_NAME script keywords along with readable display names.
 */
namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    using Quest.Toad.GlobalizedProperties;
    using Torritix.Common.Attributes;
    public enum EnumFileTableSpecificConstraintType
    {
        [ScriptString("")]
        [GlobalizedName("None")]
        None = 0,
        /// <summary>
        /// Values 1 to 3 follow list order, so a kind added at the end leaves the existing numbers
        /// unchanged.
        /// </summary>
        [ScriptString("FILETABLE_PRIMARY_KEY_CONSTRAINT_NAME")]
        [GlobalizedName("FileTable primary key constraint name")]        
        FileTablePK = 1,
        [ScriptString("FILETABLE_STREAMID_UNIQUE_CONSTRAINT_NAME")]
        [GlobalizedName("FileTable streamid unique constraint name")]
        FileTablesSreamidUniqC = 2,
        [ScriptString("FILETABLE_FULLPATH_UNIQUE_CONSTRAINT_NAME")]
        [GlobalizedName("FileTable fullpath unique constraint name")]
        FileTableFullpathUniqC = 3        
    }
}
