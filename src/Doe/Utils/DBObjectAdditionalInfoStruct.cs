/*
 * Four flags describing a database object. As a struct, a default instance has every flag false.
 */
#region

using Quest.Toad.Db;

#endregion

namespace Quest.Toad.SqlServer.Doe.Utils
{
    public struct DBObjectAdditionalInfoStruct
    {
        public bool IsSystem;
        public bool IsClr;
        public bool IsEncrypted;
        public bool IsPartitioned;
    }
}
