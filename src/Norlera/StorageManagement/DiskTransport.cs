/*
 * Reads every database file on the server with its IO statistics, groups the files by drive and
 * then by database, and pairs each drive with its size and free space. GetDiskInfos runs the whole
 * read on a thread-pool thread. It posts either the finished dictionary or the exception to the
 * SynchronizationContext captured in the constructor, so a transport built on the UI thread
 * delivers both there. ReadDiskInfos calls ReadFiles first, because ReadVolumes needs the set of
 * drives that hold files. ReadVolumes then chooses the volume statistics or the fixed-drive
 * fallback by server version.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Norlera.StorageManagement.Data;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement
{
    /// <summary>
    /// Reads the server's disks and the database files on each of them in the background. The
    /// results and errors are handed back on the thread that created the transport.
    /// </summary>
    public class DiskTransport
    {
        /// <summary>
        /// All database files with their IO statistics since the server started.
        /// </summary>
        private const string FilesQuery =
@"SELECT DB_NAME(mf.database_id) AS DatabaseName, mf.name AS LogicalFileName, mf.physical_name AS FilePath,
       mf.type AS FileType, CAST(mf.size AS bigint) * 8192 AS SizeBytes,
       vfs.io_stall_read_ms, vfs.num_of_reads, vfs.io_stall_write_ms, vfs.num_of_writes, vfs.io_stall
FROM sys.master_files AS mf
LEFT JOIN sys.dm_io_virtual_file_stats(NULL, NULL) AS vfs ON vfs.database_id = mf.database_id AND vfs.file_id = mf.file_id
ORDER BY DatabaseName, mf.file_id";

        /// <summary>
        /// The volumes that hold database files, with their size and free space (2008 R2 SP1 and
        /// later).
        /// </summary>
        private const string VolumesQuery =
@"SELECT DISTINCT vs.volume_mount_point, vs.logical_volume_name, vs.total_bytes, vs.available_bytes
FROM sys.master_files AS mf
CROSS APPLY sys.dm_os_volume_stats(mf.database_id, mf.file_id) AS vs";

        /// <summary>
        /// The free megabytes of each fixed drive, for servers without the volume statistics.
        /// </summary>
        private const string FixedDrivesQuery = "EXEC master.dbo.xp_fixeddrives";

        /// <summary>
        /// The size and name of one drive, read through the OLE automation procedures.
        /// </summary>
        private const string DriveQuery =
@"DECLARE @fso int, @drive int, @hr int, @total float, @label nvarchar(256);
EXEC @hr = sp_OACreate 'Scripting.FileSystemObject', @fso OUT;
IF @hr = 0 EXEC @hr = sp_OAMethod @fso, 'GetDrive', @drive OUT, @DriveLetter;
IF @hr = 0 EXEC @hr = sp_OAGetProperty @drive, 'TotalSize', @total OUT;
IF @hr = 0 EXEC sp_OAGetProperty @drive, 'VolumeName', @label OUT;
IF @drive IS NOT NULL EXEC sp_OADestroy @drive;
IF @fso IS NOT NULL EXEC sp_OADestroy @fso;
SELECT CAST(@total AS bigint) AS TotalBytes, @label AS VolumeName;";

        /// <summary>
        /// Every query runs on this connection from a thread-pool thread, and ReadVolumes reads its
        /// Version to choose between the two volume paths.
        /// </summary>
        private readonly IConnection _connection;
        private readonly Action<Exception> _exceptionHandler;
        /// <summary>
        /// Callbacks are posted here; when no context was current at construction, a plain
        /// SynchronizationContext is used, whose Post runs the delegate on the thread pool.
        /// </summary>
        private readonly SynchronizationContext _context;

        public DiskTransport(IConnection connection, Action<Exception> exceptionHandler)
        {
            _connection = connection;
            _exceptionHandler = exceptionHandler;
            _context = SynchronizationContext.Current ?? new SynchronizationContext();
        }

        /// <summary>
        /// Reads the disks and their databases; the callback gets them keyed by disk.
        /// </summary>
        public void GetDiskInfos(Action<Dictionary<DiskInfo, List<DatabaseInfo>>> callback)
        {
            // With no connection, nothing is read and neither the callback nor the exception
            // handler is ever called.
            if (_connection == null)
            {
                return;
            }

            // Each call queues its own independent read, so two calls can finish in either order.
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    // The dictionary is fully built before it is posted, so the callback never
                    // sees a partial result.
                    Dictionary<DiskInfo, List<DatabaseInfo>> infos = ReadDiskInfos();
                    _context.Post(s => callback(infos), null);
                }
                catch (Exception ex)
                {
                    // Without a handler, the exception is dropped and the callback is not called.
                    if (_exceptionHandler != null)
                    {
                        _context.Post(s => _exceptionHandler(ex), null);
                    }
                }
            });
        }

        /// <summary>
        /// Reads everything again.
        /// </summary>
        public void Refresh(Action<Dictionary<DiskInfo, List<DatabaseInfo>>> callback)
        {
            // Refresh calls GetDiskInfos directly and changes nothing about how the read is done.
            GetDiskInfos(callback);
        }

        private Dictionary<DiskInfo, List<DatabaseInfo>> ReadDiskInfos()
        {
            List<DiskListRecord> files = ReadFiles();

            // Files are grouped by drive letter, then by database in the order they come.
            Dictionary<string, List<DiskListRecord>> filesByVolume = new Dictionary<string, List<DiskListRecord>>(StringComparer.OrdinalIgnoreCase);
            foreach (DiskListRecord file in files)
            {
                // Files with no volume are grouped together under the empty-string key. The
                // dictionary ignores case, so "c" and "C" share one list.
                string volume = file.Volume ?? string.Empty;
                List<DiskListRecord> list;
                if (!filesByVolume.TryGetValue(volume, out list))
                {
                    list = new List<DiskListRecord>();
                    filesByVolume.Add(volume, list);
                }
                list.Add(file);
            }

            // Only drives that hold files reach the result, because the loop below runs over
            // filesByVolume. Extra volumes returned by ReadVolumes are ignored.
            Dictionary<string, DiskInfo> disks = ReadVolumes(filesByVolume);

            Dictionary<DiskInfo, List<DatabaseInfo>> result = new Dictionary<DiskInfo, List<DatabaseInfo>>();
            foreach (KeyValuePair<string, List<DiskListRecord>> volume in filesByVolume)
            {
                DiskInfo disk;
                // For example, if ReadVolumes has no entry for "E" and E holds two files of 1 GB
                // each, the disk is built with total 0, free 0 and used 2 GB.
                if (!disks.TryGetValue(volume.Key, out disk))
                {
                    // A drive whose size couldn't be read: total 0 shows as unknown, the files are
                    // the space known to be used.
                    disk = new DiskInfo(volume.Key, string.Empty, 0, 0, SumSize(volume.Value));
                }

                List<DatabaseInfo> databases = new List<DatabaseInfo>();
                // Database names are compared case-sensitively here, so names differing only in
                // case become separate entries. The databases list keeps the order in which each
                // name first appears.
                Dictionary<string, DatabaseInfo> byName = new Dictionary<string, DatabaseInfo>(StringComparer.Ordinal);
                foreach (DiskListRecord file in volume.Value)
                {
                    DatabaseInfo database;
                    if (!byName.TryGetValue(file.DatabaseName, out database))
                    {
                        database = new DatabaseInfo();
                        database.Database = file.DatabaseName;
                        byName.Add(file.DatabaseName, database);
                        databases.Add(database);
                    }
                    database.Files.Add(file);
                }
                result.Add(disk, databases);
            }
            return result;
        }

        /// <summary>
        /// SizeBytes arrives already converted to bytes by the query, which multiplies the page
        /// count by 8192.
        /// </summary>
        private List<DiskListRecord> ReadFiles()
        {
            List<DiskListRecord> files = new List<DiskListRecord>();
            using (IDbCommand command = _connection.CreateCommand(FilesQuery))
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    DiskListRecord record = new DiskListRecord();
                    // DB_NAME can return NULL, which is stored as an empty name so the grouping by
                    // database still works.
                    record.DatabaseName = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                    record.LogicalFileName = reader.GetString(1);
                    record.FilePath = reader.GetString(2);
                    record.FileType = Convert.ToInt32(reader.GetValue(3));
                    record.SizeInt = Convert.ToInt64(reader.GetValue(4));

                    // The stats come from a LEFT JOIN, so a file without stats gets NULLs here,
                    // and ReadLong turns each of them into 0.
                    long readStall = ReadLong(reader, 5);
                    long reads = ReadLong(reader, 6);
                    long writeStall = ReadLong(reader, 7);
                    long writes = ReadLong(reader, 8);
                    long stall = ReadLong(reader, 9);

                    record.IoStallReadMs = ToInt(readStall);
                    record.NumOfReads = ToInt(reads);
                    // The cast to decimal avoids integer division. For example, 1000 ms over 3
                    // reads gives 333.33; with zero reads the average is 0 instead of a
                    // divide-by-zero.
                    record.AvgReadStallMs = reads == 0 ? 0 : Math.Round((decimal)readStall / reads, 2);
                    record.IoStallWriteMs = ToInt(writeStall);
                    record.NumOfWrites = ToInt(writes);
                    record.AvgWriteStallMs = writes == 0 ? 0 : Math.Round((decimal)writeStall / writes, 2);
                    record.IoStalls = ToInt(stall);
                    // The sum is taken in long before ToInt clamps it, so two large counts cannot
                    // overflow int.
                    record.TotalIo = ToInt(reads + writes);
                    record.AvgIoStallMs = (reads + writes) == 0 ? 0 : Math.Round((decimal)stall / (reads + writes), 2);
                    files.Add(record);
                }
            }
            return files;
        }

        /// <summary>
        /// The size and free space of each drive, from the volume statistics where the server has
        /// them, otherwise from the fixed drives and the file system object.
        /// </summary>
        private Dictionary<string, DiskInfo> ReadVolumes(Dictionary<string, List<DiskListRecord>> filesByVolume)
        {
            Dictionary<string, DiskInfo> disks = new Dictionary<string, DiskInfo>(StringComparer.OrdinalIgnoreCase);
            // Only major and minor are compared, so any 10.50 build counts as having the volume
            // statistics, and so does any later major version.
            int major = _connection.Version.Major;
            bool hasVolumeStats = major > 10 || (major == 10 && _connection.Version.Minor >= 50);

            if (hasVolumeStats)
            {
                using (IDbCommand command = _connection.CreateCommand(VolumesQuery))
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string mountPoint = reader.GetString(0);
                        // The key is the text before the first colon. For example, "C:\" and
                        // "C:\Mounts\Data\" both become "C", while a mount point with no colon is
                        // kept whole.
                        string volume = mountPoint.Contains(":") ? mountPoint.Substring(0, mountPoint.IndexOf(':')) : mountPoint;
                        // Several mount points can reduce to the same letter. The first row read
                        // wins and later rows for that letter are skipped.
                        if (disks.ContainsKey(volume))
                        {
                            continue;
                        }
                        string label = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                        long total = ReadLong(reader, 2);
                        long free = ReadLong(reader, 3);
                        disks.Add(volume, new DiskInfo(volume, label, total, free, total - free));
                    }
                }
                // When the volume statistics are available, the fixed-drive procedures are never
                // run.
                return disks;
            }

            Dictionary<string, long> freeSpace = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
            using (IDbCommand command = _connection.CreateCommand(FixedDrivesQuery))
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // xp_fixeddrives reports megabytes, converted here to bytes; for example, 2048
                    // becomes 2147483648. If a letter is repeated, the last row wins.
                    freeSpace[reader.GetString(0)] = ReadLong(reader, 1) * 1024 * 1024;
                }
            }

            foreach (string volume in filesByVolume.Keys)
            {
                long free;
                // A drive that xp_fixeddrives does not report gets no entry here, so ReadDiskInfos
                // builds it with total 0.
                if (!freeSpace.TryGetValue(volume, out free))
                {
                    continue;
                }

                long total = 0;
                string label = string.Empty;
                // One DriveQuery round trip is made per drive that holds files.
                using (IDbCommand command = _connection.CreateCommand(DriveQuery))
                {
                    IDbDataParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@DriveLetter";
                    parameter.DbType = DbType.String;
                    // The drive letter is passed as a parameter instead of being inserted into the
                    // script text.
                    parameter.Value = volume;
                    command.Parameters.Add(parameter);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // If no row comes back or TotalBytes is NULL, total stays 0 and the
                        // fallback below uses the file sizes as the used space.
                        if (reader.Read())
                        {
                            total = ReadLong(reader, 0);
                            label = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                        }
                    }
                }

                // Without the total only the space of the database files is known to be used.
                long used = total > 0 ? total - free : SumSize(filesByVolume[volume]);
                disks.Add(volume, new DiskInfo(volume, label, total, free, used));
            }
            return disks;
        }

        /// <summary>
        /// Adds up SizeInt, the file sizes in bytes that ReadFiles stored.
        /// </summary>
        private static long SumSize(List<DiskListRecord> files)
        {
            long size = 0;
            foreach (DiskListRecord file in files)
            {
                size += file.SizeInt;
            }
            return size;
        }

        /// <summary>
        /// GetValue with Convert.ToInt64 accepts whatever numeric type the column has, such as int,
        /// bigint or float. NULL becomes 0.
        /// </summary>
        private static long ReadLong(IDataReader reader, int index)
        {
            return reader.IsDBNull(index) ? 0 : Convert.ToInt64(reader.GetValue(index));
        }

        private static int ToInt(long value)
        {
            // Counts above int.MaxValue are clamped to int.MaxValue instead of wrapping to a
            // negative number.
            return value > int.MaxValue ? int.MaxValue : (int)value;
        }
    }
}
