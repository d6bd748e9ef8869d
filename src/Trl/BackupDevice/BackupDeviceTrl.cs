/*
 * Builds and parses locations for backup devices, using the device name as the display name.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.BackupDevice
{
	public sealed class BackupDeviceTrl : BaseTrl
	{
		public BackupDeviceTrl(string trl, IConnection conn) : base(trl, conn)
		{
			var parser = new TrlParser(trl);
		    this.Name = parser.DatabaseObject;
		}

		public static string GetTrlLocation(IConnection connection, string databaseName, string deviceName, string devicePath)
		{
			// Starts from the connection's type location and sets type DATABASE, the database as
			// schema and the device as the object. The device path goes in the second Extra slot,
			// after an empty first slot.
			var parser = new TrlParser(connection.TypeTrl) {Type = "DATABASE", Schema = databaseName, DatabaseObject = deviceName, Extra = new[] { String.Empty, devicePath}};
			return parser.Trl;
		}

		public static BackupDeviceTrl GetBackupDeviceTrl(IConnection connection, string databaseName, string deviceName, string devicePath)
		{
			return new BackupDeviceTrl(GetTrlLocation(connection, databaseName, deviceName, devicePath), connection);
		}
	}
}
