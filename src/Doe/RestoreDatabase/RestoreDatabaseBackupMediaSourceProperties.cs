/*
 * Holds one restore source entry (a backup device, a file or a tape) so it can be shown and edited
 * in a property grid. The first constructor derives the device type and the display name from the
 * media kind. The second takes all values as given. The parameterless one describes an empty
 * backup-device entry that is in use. Properties are plain get/set pairs over the fields, with no
 * validation.
 */
using Quest.Toad.Util;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    public sealed class RestoreDatabaseBackupMediaSourceProperties
    {
        private bool _use;
        private string _name;
        private string _path;
        private EnumBackupMedia _type;
        private EnumDeviceType _deviceType;
        private EnumBackupDeviceType _typeBackupDevice;
        private bool _lsBackup;

        /// <summary>
        /// The new entry starts unused and is not marked as a LiteSpeed backup.
        /// </summary>
        public RestoreDatabaseBackupMediaSourceProperties(string strValue, string path, EnumBackupMedia type, EnumBackupDeviceType typeBackupDevice)
        {
            _use = false;
            _type = type;

            // File, BackupDevice and Tape map to the device type of the same name; any other media
            // value leaves _deviceType at its enum default.
            switch (_type)
            {
                case EnumBackupMedia.File:
                    _deviceType = EnumDeviceType.File;
                    break;
                case EnumBackupMedia.BackupDevice:
                    _deviceType = EnumDeviceType.BackupDevice;
                    break;
                case EnumBackupMedia.Tape:
                    _deviceType = EnumDeviceType.Tape;
                    break;
            }

            _typeBackupDevice = typeBackupDevice;

            _path = path;
            _lsBackup = false;

            // A backup device is identified by its name, so strValue becomes the name and the path
            // argument is kept.
            if (type == EnumBackupMedia.BackupDevice)
            {
                _name = strValue;
            }
            else
            {
                // For files and tapes, strValue is a full path: the name is the text after the
                // last backslash, and strValue replaces the path argument. Example:
                // "D:\Bak\sales.bak" gives the name "sales.bak". With no backslash, LastIndexOf
                // returns -1, the start index becomes 0, and the whole string is the name.
                _name = strValue.Substring(strValue.LastIndexOf("\\")+1);
                _path = strValue;
            }
        }

        /// <summary>
        /// DeviceType and TypeBackupDevice are not set here and stay at their enum defaults.
        /// </summary>
        public RestoreDatabaseBackupMediaSourceProperties(bool isLS, bool use, string name, string path, EnumBackupMedia type)
        {
            _use = use;
            _type = type;
            _name = name;
            _path = path;
            _lsBackup = isLS;
        }

        /// <summary>
        /// An empty entry marked for use; the device type is set to Disk regardless of the media
        /// kind.
        /// </summary>
        public RestoreDatabaseBackupMediaSourceProperties()
        {
            _use = true;
            _type = EnumBackupMedia.BackupDevice;
            _name = string.Empty;
            _path = string.Empty;
            _deviceType = EnumDeviceType.Disk;
            _lsBackup = false;
        }

        [DescriptionTrlAttribute]
        [CategoryTrlAttribute("Restore Source")]
        [DefaultValue(true)]        
        public bool Use
        {
            get { return _use; }
            set { _use = value; }
        }

        [DescriptionTrlAttribute]
        [CategoryTrlAttribute("Restore Source")]
        [DefaultValue(true)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [DescriptionTrlAttribute]
        [CategoryTrlAttribute("Restore Source")]
        [DefaultValue(true)]
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        [DescriptionTrlAttribute]
        [CategoryTrlAttribute("Restore Source")]
        [DefaultValue(true)]
        public EnumBackupMedia MediaType
        {
            get { return _type; }
            set { _type = value; }
        }

        [DescriptionTrlAttribute]
        [CategoryTrlAttribute("Restore Source")]
        [DefaultValue(true)]
        public EnumDeviceType DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }

        [DescriptionTrlAttribute]
        [CategoryTrlAttribute("Restore Source")]
        [DefaultValue(false)]
        public bool LiteSpeedBackup
        {
            get { return _lsBackup; }
            set { _lsBackup = value; }
        }

        /// <summary>
        /// Hidden from the property grid; it is set only by the first constructor or by this
        /// setter.
        /// </summary>
        [Browsable(false)]
        public EnumBackupDeviceType TypeBackupDevice
        {
            get { return _typeBackupDevice; }
            set { _typeBackupDevice = value; }
        }
    }
}
