/*
 * Lists the backup devices available for a restore and turns each row into either a child
 * BackupDeviceTrl or a RestoreDatabaseBackupMediaDeviceProperties. One constructor loads every
 * device. The other stores a device type and sets _useFilter, and CreateAdapter then uses a fixed
 * BackupDeviceFilterInfo for that type whenever the caller supplies no active filter. Init must
 * add the shared query before anything loads, and loaded data is wrapped in a DBObjectLiveCache.
 */
using System;
using System.Collections.Generic;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Cache;
using Quest.FastData;
using Quest.Toad.Filter;

using Quest.Toad.SqlServer.Trl.BackupDevice;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase
{
    // Class that provide access to MS SQL Server database restore MediaDaviceList
    public sealed class RestoreDatabaseDevicesListTrl : FilteredSqlTrl
    {
        #region Private fields

        private EnumBackupDeviceType _backupDeviceType;

        /// <summary>
        /// Set only by the constructor that takes a device type; while false, CreateAdapter passes
        /// the caller's filter through unchanged.
        /// </summary>
        private bool _useFilter;

        #endregion

        #region Static Sql statement

        /// <summary>
        /// Shared by both constructors and every instance; it is empty until Init adds the query
        /// text.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(RestoreDatabaseDevicesListTrl),
            "RestoreDatabaseDevicesList",
            "Load list devices");

        #endregion

        #region Constructor And Static Methods

        public RestoreDatabaseDevicesListTrl(string uri, IConnection conn)
            : base(uri, conn)
        {
            this.Sql = sqlStatement;
        }

        public RestoreDatabaseDevicesListTrl(string uri, EnumBackupDeviceType backupDeviceType, IConnection conn)
            : base(uri, conn)
        {
            this.Sql = sqlStatement;

            this._useFilter = true;
            this._backupDeviceType = backupDeviceType;
        }

        /// <summary>
        /// Builds the child location from this TRL, with the row's first column as the database
        /// object and the second column in Extra[1], leaving Extra[0] empty.
        /// </summary>
        protected override ITrl CreateTrl(FastRow row)
        {
            string uri = new TrlParser(this)
                         {
                             DatabaseObject = row[0].ToString(),
                             Extra = new string[] { string.Empty, row[1].ToString() }
                         }.Trl;

            return new BackupDeviceTrl(uri, this.Connection);
        }

        public static void Init()
        {
            sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseDevicesList,
                "SqlServer", "8.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }
        
        /// <summary>
        /// A caller's filter takes precedence unless it is null or Unfiltered. Only then, and only
        /// for an instance built with a device type, is the fixed device-type filter used in its
        /// place.
        /// </summary>
        protected override ToadDataAdapter CreateAdapter(System.Data.IDbConnection connection, FilterInfo filterInfo, bool countOnly)
        {
            if (filterInfo == null || filterInfo.Unfiltered)
            {
                if (this._useFilter)
                {
                    filterInfo = new FixedFilterInfo(new BackupDeviceFilterInfo()
                                                     {
                                                         UseFilter = true,
                                                         BackupDeviceType = this._backupDeviceType,
                                                     });
                }
            }

            return base.CreateAdapter(connection, filterInfo, countOnly);
        }

        /// <summary>
        /// Names the filter type that callers are expected to supply, matching the one
        /// CreateAdapter builds itself.
        /// </summary>
        public override Type FilterInfoType
        {
            get { return typeof(BackupDeviceFilterInfo); }
        }

        #endregion

        #region ListFiles

        /// <summary>
        /// Produces one entry per row, in row order, casting the integer Type and Status columns
        /// directly to their enums; an empty table gives an empty list.
        /// </summary>
        public List<RestoreDatabaseBackupMediaDeviceProperties> ListDevices
        {
            get
            {
                List<RestoreDatabaseBackupMediaDeviceProperties> lst = new List<RestoreDatabaseBackupMediaDeviceProperties>();

                foreach (FastRow row in FastTable.Rows)
                {
                    lst.Add(new RestoreDatabaseBackupMediaDeviceProperties(
                        DoeUtils.ReadSqlStringField(row, "Name"),
                        DoeUtils.ReadSqlStringField(row, "PathFile"),
                        (EnumBackupDeviceType)DoeUtils.ReadSqlInt32Field(row, "Type"),
                        (EnumBackupDeviceStatus)DoeUtils.ReadSqlInt32Field(row, "Status")
                    ));
                }

                return lst;
            }
        }

        #endregion
    }
}
