/*
 * Kinds of database file, with display names for the four distinct values 0 to 3.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumDatabaseFileType
    {
        [GlobalizedName("Data")]
        Data = 0,
        [GlobalizedName("Log")]
        Log = 1,
        [GlobalizedName("Filestream Data")]
        Filestream = 2,
        [GlobalizedName("File")]
        File = 3,
        /// <summary>
        /// FileStream and Rows are aliases of Filestream and Data; C# names are case-sensitive, so
        /// Filestream and FileStream are two separate names for 2.
        /// </summary>
        FileStream = Filestream,
        Rows = Data
    }
}
