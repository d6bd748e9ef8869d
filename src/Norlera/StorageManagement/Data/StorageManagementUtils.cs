/*
 * Maps a numeric file type to an image index and a display label.
 */
using System;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement.Data
{
    public class StorageManagementUtils
    {
        /// <summary>
        /// Image Index for FileType
        /// </summary>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public static int GetImageIndexForFileType(int fileType)
        {
            // Types 0, 1, 2 and 4 each have their own index; 3 and any other value fall back to
            // the same index as type 0.
            switch (fileType)
            {
                case 0:
                    // Data file(s)
                    return 206;
                case 1:
                    // Log file(s)
                    return 128;
                case 2:
                    // Filestream data
                    return 162;
                case 4:
                    return 130;
                default:
                    return 206;
            }
        }

        /// <summary>
        /// String value for FileType
        /// </summary>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public static string GetStringFileType(int fileType)
        {
            // Labels are fetched through Global.GetString keyed to AllDatabasesRecord. Type 3 and
            // any unknown value get an empty string, whereas the image lookup falls back to the
            // type-0 index.
            switch (fileType)
            {
                case 0:
                    // Data file(s)
                    return Util.Global.GetString(typeof(AllDatabasesRecord), "Data");
                case 1:
                    // Log file(s)
                    return Util.Global.GetString(typeof(AllDatabasesRecord), "Log");
                case 2:
                    // Filestream data
                    return Util.Global.GetString(typeof(AllDatabasesRecord), "Filestream");
                case 4:
                    return Util.Global.GetString(typeof(AllDatabasesRecord), "Full-text");
                default:
                    return String.Empty;
            }
        }
    }
}
