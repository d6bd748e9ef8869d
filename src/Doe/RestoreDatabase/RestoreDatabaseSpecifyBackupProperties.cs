using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.Exceptions;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.RestoreDatabase;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    /// <summary>
    /// The backup media a restore reads from, as chosen in the backup selection dialog: backup
    /// files and backup devices, each marked for use or not.
    /// </summary>
    public sealed class RestoreDatabaseSpecifyBackupProperties : BaseGlobalizedObject
    {
        private readonly ITrl _trl;
        private readonly bool _bIsLiteSpeedInstalled;
        private List<RestoreDatabaseBackupMediaSourceProperties> _listBackupMediaFiles = new List<RestoreDatabaseBackupMediaSourceProperties>();
        private List<RestoreDatabaseBackupMediaSourceProperties> _listBackupMediaDevices = new List<RestoreDatabaseBackupMediaSourceProperties>();
        private List<RestoreDatabaseBackupMediaDeviceProperties> _listDevices = new List<RestoreDatabaseBackupMediaDeviceProperties>();

        public RestoreDatabaseSpecifyBackupProperties(ITrl trl, bool bIsLiteSpeedInstalled)
        {
            _trl = trl;
            _bIsLiteSpeedInstalled = bIsLiteSpeedInstalled;
        }

        [Browsable(false)]
        public ITrl Trl
        {
            get { return _trl; }
        }

        /// <summary>
        /// Backups made with LiteSpeed can be read as well.
        /// </summary>
        [Browsable(false)]
        public bool IsLiteSpeedInstalled
        {
            get { return _bIsLiteSpeedInstalled; }
        }

        /// <summary>
        /// Same as IsLiteSpeedInstalled; the name the backup dialogs use.
        /// </summary>
        [Browsable(false)]
        public bool IsLiteSpeedInstall
        {
            get { return _bIsLiteSpeedInstalled; }
        }

        /// <summary>
        /// The backup files; the list is shared with the caller, not copied.
        /// </summary>
        [Browsable(false)]
        public List<RestoreDatabaseBackupMediaSourceProperties> ListBackupMediaFiles
        {
            get { return _listBackupMediaFiles; }
            set { _listBackupMediaFiles = value ?? new List<RestoreDatabaseBackupMediaSourceProperties>(); }
        }

        /// <summary>
        /// The backup devices; the list is shared with the caller, not copied.
        /// </summary>
        [Browsable(false)]
        public List<RestoreDatabaseBackupMediaSourceProperties> ListBackupMediaDevices
        {
            get { return _listBackupMediaDevices; }
            set { _listBackupMediaDevices = value ?? new List<RestoreDatabaseBackupMediaSourceProperties>(); }
        }

        /// <summary>
        /// The backup devices in the form the device selection dialog works on. Copy() fills it from
        /// ListBackupMediaDevices; setting it (with the devices the user chose) rebuilds
        /// ListBackupMediaDevices in place, so a caller holding that list sees the new choice.
        /// Devices already in ListBackupMediaDevices keep their entry (and its Use flag).
        /// </summary>
        [Browsable(false)]
        public List<RestoreDatabaseBackupMediaDeviceProperties> ListDevices
        {
            get { return _listDevices; }
            set
            {
                _listDevices = value ?? new List<RestoreDatabaseBackupMediaDeviceProperties>();

                var kept = new List<RestoreDatabaseBackupMediaSourceProperties>();
                foreach (RestoreDatabaseBackupMediaDeviceProperties device in _listDevices)
                {
                    RestoreDatabaseBackupMediaSourceProperties existing = FindMediaDevice(device.Name);
                    if (existing != null)
                    {
                        existing.Path = device.PathFile;
                        existing.TypeBackupDevice = device.TypeDevice;
                        kept.Add(existing);
                    }
                    else
                    {
                        var source = new RestoreDatabaseBackupMediaSourceProperties(device.Name, device.PathFile,
                                                                                    EnumBackupMedia.BackupDevice,
                                                                                    device.TypeDevice);
                        source.Use = true;
                        kept.Add(source);
                    }
                }
                _listBackupMediaDevices.Clear();
                _listBackupMediaDevices.AddRange(kept);
            }
        }

        /// <summary>
        /// Fills ListDevices from ListBackupMediaDevices, one entry per device, marked as used.
        /// </summary>
        public void Copy()
        {
            _listDevices = new List<RestoreDatabaseBackupMediaDeviceProperties>();
            foreach (RestoreDatabaseBackupMediaSourceProperties media in _listBackupMediaDevices)
            {
                var device = new RestoreDatabaseBackupMediaDeviceProperties(media.Name, media.Path, media.TypeBackupDevice);
                device.Use = true;
                _listDevices.Add(device);
            }
        }

        /// <summary>
        /// Brings ListDevices up to date with the backup devices the server now has: path and type
        /// are taken from the server, and devices the server no longer has are dropped.
        /// </summary>
        public void UpdateListDevices()
        {
            if (_trl == null || _listDevices.Count == 0)
                return;

            List<RestoreDatabaseBackupMediaDeviceProperties> serverDevices = new RestoreDatabaseDevicesListTrl(_trl.Location + "/RESTOREDATABASEDEVICESLIST", _trl.Connection).ListDevices;
            if (serverDevices == null)
                return;

            for (int i = _listDevices.Count - 1; i >= 0; i--)
            {
                RestoreDatabaseBackupMediaDeviceProperties serverDevice = null;
                foreach (RestoreDatabaseBackupMediaDeviceProperties candidate in serverDevices)
                {
                    if (DoeUtils.CompareDBObjectsNames(candidate.Name, _listDevices[i].Name) == 0)
                    {
                        serverDevice = candidate;
                        break;
                    }
                }
                if (serverDevice == null)
                {
                    _listDevices.RemoveAt(i);
                }
                else
                {
                    _listDevices[i].PathFile = serverDevice.PathFile;
                    _listDevices[i].TypeDevice = serverDevice.TypeDevice;
                    _listDevices[i].Status = serverDevice.Status;
                }
            }
        }

        /// <summary>
        /// Reads the backup header of every file and device in the lists. Media that cannot be read,
        /// or that hold no backup set, are removed from their list and described in errMessage
        /// (one line each; null when there is nothing to say). LiteSpeed backups are tried when
        /// LiteSpeed is installed. Returns true when at least one medium with a backup set is left.
        /// </summary>
        public bool CheckAvailableDevices(out string errMessage)
        {
            var errors = new StringBuilder();
            int available = CheckMediaList(_listBackupMediaFiles, true, errors)
                            + CheckMediaList(_listBackupMediaDevices, false, errors);
            errMessage = errors.Length == 0 ? null : errors.ToString();
            return available > 0;
        }

        private int CheckMediaList(List<RestoreDatabaseBackupMediaSourceProperties> list, bool files, StringBuilder errors)
        {
            int available = 0;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                RestoreDatabaseBackupMediaSourceProperties media = list[i];
                string error;
                int sets = CountBackupSets(media, files, out error);
                if (sets > 0)
                {
                    available++;
                    continue;
                }

                list.RemoveAt(i);
                if (errors.Length > 0)
                    errors.AppendLine();
                string mediaName = files ? media.Path : media.Name;
                errors.Append(string.IsNullOrEmpty(error)
                                  ? Global.GetString(typeof(RestoreDatabaseSpecifyBackupProperties),
                                                     "{0}: the media does not contain any backup set.", mediaName)
                                  : Global.GetString(typeof(RestoreDatabaseSpecifyBackupProperties),
                                                     "{0}: {1}", mediaName, error));
            }
            return available;
        }

        private int CountBackupSets(RestoreDatabaseBackupMediaSourceProperties media, bool files, out string error)
        {
            error = null;
            try
            {
                List<RestoreDatabaseSourceProperties> sets = RestoreDatabaseSourceFileDeviceInfoTrl.GetRestoreDatabaseSourceFileInfoTrl(
                    RestoreDatabaseSettingsProperties.GetScriptForMediaFileOrDevice(media, files, false),
                    _trl.Connection).SourseInfo;
                media.LiteSpeedBackup = false;
                return sets == null ? 0 : sets.Count;
            }
            catch (Exception exc)
            {
                if (!(exc is SqlException) && !(exc is DatabaseException))
                    throw;
                error = exc.Message;
            }

            if (!_bIsLiteSpeedInstalled)
                return 0;

            try
            {
                List<RestoreDatabaseSourceProperties> sets = RestoreDatabaseSourceFileDeviceInfoLSTrl.GetRestoreDatabaseSourceFileDeviceInfoLSTrl(
                    RestoreDatabaseSettingsProperties.GetScriptForMediaFileOrDevice(media, files, true),
                    media.Path,
                    _trl.Connection).SourseInfo;
                if (sets != null && sets.Count > 0)
                {
                    media.LiteSpeedBackup = true;
                    error = null;
                    return sets.Count;
                }
            }
            catch (Exception exc)
            {
                if (!(exc is SqlException) && !(exc is DatabaseException))
                    throw;
                // The native error is the more useful one to show.
            }
            return 0;
        }

        private RestoreDatabaseBackupMediaSourceProperties FindMediaDevice(string name)
        {
            foreach (RestoreDatabaseBackupMediaSourceProperties media in _listBackupMediaDevices)
            {
                if (DoeUtils.CompareDBObjectsNames(media.Name, name) == 0)
                    return media;
            }
            return null;
        }
    }
}
