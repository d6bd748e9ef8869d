/*
 * Describes one backup media entry: a file or device path, an existing backup device, or a tape.
 * Each constructor sets the Use flag, path, original path, device type and status in its own way.
 * The original path is fixed at construction, while Name, PathFile and the rest stay settable.
 */
using System;

using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Trl;

using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;

using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Notification;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase {
  ////////////////////////////////////////////////////////////
  // Class RestoreDatabaseBackupMediaDeviceProperties
  ////////////////////////////////////////////////////////////
  public class RestoreDatabaseBackupMediaDeviceProperties {

    // Is true if is placed to ListBackupMediaDevices instead of ListBackupMediaFiles.
    private bool _use;

    private string _name;
    private string _pathFile;
    private string _originalPathFile;
    private EnumBackupMedia _typeMedia;
    private EnumBackupDeviceType _type;
    private EnumBackupDeviceStatus _status;

    // Device
    public RestoreDatabaseBackupMediaDeviceProperties(string name, string pathFile, EnumBackupDeviceType type) {
      // ListBackupMediaFiles is initialized
      _use      = true;

      // OriginalPathFile keeps the constructor's path even if PathFile is later changed. An empty
      // or null name falls back to the path, for example name "" with path "C:\b.bak" gives Name
      // "C:\b.bak".
      _originalPathFile = _pathFile = pathFile;
      _name = string.IsNullOrEmpty(name) ? pathFile : name;

      _type     = type;
      _status   = EnumBackupDeviceStatus.Default;
    }

    // Existing device
    public RestoreDatabaseBackupMediaDeviceProperties(string name, string pathFile, EnumBackupDeviceType type, EnumBackupDeviceStatus status) {
      // ListBackupMediaDevices is initialized
      _use = false;
      
      // Unlike the first constructor, the name is kept as given even when empty.
      _name = name;
      _originalPathFile = _pathFile = pathFile;
      _type   = type;
      _status = status;
    }

    // Tapes (TAPE_1, TAPE_2).
    public RestoreDatabaseBackupMediaDeviceProperties(string name) {
      // ListBackupMediaFiles is initialized
      _use = true;
      _name = name;

      // Tape entries built this way have empty current and original paths and a NonCDROM device
      // type.
      _pathFile = string.Empty;

      _originalPathFile = string.Empty;
      _type = EnumBackupDeviceType.NonCDROM;
      _status = EnumBackupDeviceStatus.Default;
    }

    public RestoreDatabaseBackupMediaDeviceProperties(string name, EnumBackupMedia typeMedia) {
      // ListBackupMediaFiles is initialized
      _use    = true;
      _name = name;
      // Tapes (TAPE_1, TAPE_2)
      _pathFile = string.Empty;

      // For EnumBackupMedia.Tape, the original path is the tape name itself. This is the only
      // constructor that sets _typeMedia, so the other three leave it at the enum's default value.
      _originalPathFile = (typeMedia == EnumBackupMedia.Tape) ? name : String.Empty;
      _type   = EnumBackupDeviceType.NonCDROM;
      _status = EnumBackupDeviceStatus.Default;
      _typeMedia = typeMedia;
    }
    public string Name {
      get { return _name; }
      set { _name = value; }
    }
    public EnumBackupDeviceType TypeDevice {
      get { return _type; }
      set { _type = value; }
    }
    public EnumBackupDeviceStatus Status {
      get { return _status; }
      set { _status = value; }
    }
    public bool Use {
      get { return _use; }
      set { _use = value; }
    }
    public EnumBackupMedia TypeMedia {
      get { return _typeMedia; }
      set { _typeMedia = value; }
    }

    public string PathFile {
      get { return _pathFile; }
      set { _pathFile = value; }
    }
    /// <summary>
    /// Read-only; only the constructors set it.
    /// </summary>
    public string OriginalPathFile {
      get { return _originalPathFile; }
    }
    /// <summary>
    /// No constructor assigns this, so it stays null until set.
    /// </summary>
    public string AddedStringToFileName {
      get; 
      set; 
    }

  } // end of class

} // end of ns Quest.Toad.SqlServer.Doe.RestoreDatabase
