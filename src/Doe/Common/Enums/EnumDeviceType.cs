/*
 * Backup device kinds numbered 1 to 5, whose ScriptString and display name both equal the member
 * name; 0 has no member, so default(EnumDeviceType) is unnamed.
 */
using Quest.Toad.GlobalizedProperties;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Doe.Common.Enums
{
    public enum EnumDeviceType
    {
        [GlobalizedName("Disk")]
        [ScriptString("Disk")]
        Disk = 1,
        [GlobalizedName("Tape")]
        [ScriptString("Tape")]
        Tape = 2,
        [GlobalizedName("Pipe")]
        [ScriptString("Pipe")]
        Pipe = 3,
        [GlobalizedName("BackupDevice")]
        [ScriptString("BackupDevice")]
        BackupDevice = 4,
        [GlobalizedName("File")]
        [ScriptString("File")]
        File = 5
    }
}
