/*
 * Builds the list of backup devices that can be chosen for a database restore. It fetches all
 * devices from the server through a TRL and pre-selects those already named in the caller's list.
 * Names are matched with the database object name comparison, and ListSelectDevices later returns
 * only the devices whose Use flag is set.
 */
#region

using System.Collections.Generic;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.RestoreDatabase;
using Quest.Toad.Trl;

#endregion

namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
     public class RestoreDatabaseSelectDevicesProperties
     {
          #region Fields

          private ITrl _trl;
          private List<RestoreDatabaseBackupMediaDeviceProperties> _listDevices;

          #endregion
          public RestoreDatabaseSelectDevicesProperties(ITrl trl, List<RestoreDatabaseBackupMediaDeviceProperties> _currntListDevices)
          {
               _trl = trl;
               _listDevices = new List<RestoreDatabaseBackupMediaDeviceProperties>();

               // Devices are read from a child TRL placed under the given TRL's location, using
               // the same connection; its result replaces the empty list created just above.
               var restoreDatabaseDevicesListTrl = new RestoreDatabaseDevicesListTrl(
                    _trl.Location + "/RESTOREDATABASEDEVICESLIST", _trl.Connection);

               _listDevices = restoreDatabaseDevicesListTrl.ListDevices;

               foreach (RestoreDatabaseBackupMediaDeviceProperties device in _listDevices)
               {
                    // A device that matches an entry in the current list is marked for use; this
                    // code only sets Use to true and never clears it.
                    RestoreDatabaseBackupMediaDeviceProperties info = GetInfoDevice(device.Name, _currntListDevices);
                    if (info != null)
                         device.Use = true;
               }
          }

          private RestoreDatabaseBackupMediaDeviceProperties GetInfoDevice(string nameDevice, List<RestoreDatabaseBackupMediaDeviceProperties> listDevices)
          {
               foreach (var restoreDatabaseBackupMediaDeviceProperties in listDevices)
               {
                    // Names are compared with CompareDBObjectsNames, and the first match is
                    // returned.
                    if (DoeUtils.CompareDBObjectsNames(restoreDatabaseBackupMediaDeviceProperties.Name, nameDevice) == 0)
                         return restoreDatabaseBackupMediaDeviceProperties;
               }
               return null;
          }
          public List<RestoreDatabaseBackupMediaDeviceProperties> ListDevices
          {
               get { return _listDevices; }
               set { _listDevices = value; }
          }

          public List<RestoreDatabaseBackupMediaDeviceProperties> ListSelectDevices
          {
               get
               {
                    // A new list is built on each read and holds the same device objects, so
                    // adding or removing items in it does not change ListDevices.
                    var listSelect = new List<RestoreDatabaseBackupMediaDeviceProperties>();
                    foreach (RestoreDatabaseBackupMediaDeviceProperties device in _listDevices)
                    {
                         if (device.Use)
                              listSelect.Add(device);
                    }
                    return listSelect;
               }
          }
     }
}
