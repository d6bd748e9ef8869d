/*
 * Table kinds, Regular at 0 and FileTable at 1, each with an icon index, a display name and a
 * matching script string.
 */
using Quest.Toad.Controls;
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;


namespace Quest.Toad.SqlServer.Doe.Tables
{
    public enum EnumTableType : int
    {
        [IconIndex(111)]
        [GlobalizedName("Regular") ]
        [ScriptString("Regular")]
        Regular =0,
        [IconIndex(782)]
        [GlobalizedName("FileTable")]
        [ScriptString("FileTable")]
        FileTable =1
    }
}
