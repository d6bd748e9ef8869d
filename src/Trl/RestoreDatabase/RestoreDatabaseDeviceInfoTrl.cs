/*
 * Loads header information about one backup device for a restore and exposes it as strings, a date
 * and a count, all read from the first result row. A caller uses GetRestoreDatabaseDeviceInfoTrl,
 * which builds the locator from the connection, binds the device name as @DeviceName and
 * invalidates the cache before returning the instance. Init must have added the query text to the
 * shared statement before any instance runs it. Every property falls back to an empty string,
 * DateTime.MinValue or 0 when the result has no rows.
 */
using System;

using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;

using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.RestoreDatabase
{
    public class RestoreDatabaseDeviceInfoTrl : SqlTrl
    {
        public static void Init()
        {
            // Adds the device-info query text to the shared statement, tagged with server type
            // "SqlServer" and version "8.0".
            sqlStatement.Add(Query.RestoreDatabase.RestoreDatabaseDeviceInfo, "SqlServer", "8.0");
        }

        /// <summary>
        /// One statement object is shared by all instances, and Init fills it with the query text.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(RestoreDatabaseDeviceInfoTrl), "RestoreDatabaseDeviceInfo", "Load info source(device)");

        public RestoreDatabaseDeviceInfoTrl(string deviceName, string uri, IConnection conn) : base(uri, conn)
        {
            var deviceNameParameter = new SqlParameter("@DeviceName", deviceName);

            Sql = sqlStatement;
            // The device name is passed as a SqlParameter, so it is bound as a value rather than
            // spliced into the query text.
            Parameters = new Object[] { deviceNameParameter };
        }

        #region Object maintentance
        /// <summary>
        /// Build a cache from this object if necessary
        /// </summary>
        protected override object EncapsulateData(Object data)
        {
            return new DBObjectLiveCache(this, data);
        }
        #endregion Object maintentance

        public string MediaSequence
        {
            get
            {
                var strResult = String.Empty;
                // Only the first row is read, and with no rows the property returns the empty
                // string.
                if (FastTable.Rows.Count > 0)
                {
                    // Joins two localized labels with the two sequence numbers, so family 1 and
                    // media 2 yield "<Family> 1, <Media> 2".
                    strResult = String.Format("{0} {1}, {2} {3}", Global.GetString(typeof(RestoreDatabaseDeviceInfoTrl), "Family"), 
                                                                                    DoeUtils.ReadSqlStringField(FastTable.Rows[0], "FamilySequenceNumber"),
                                                                                    Global.GetString(typeof(RestoreDatabaseDeviceInfoTrl), "Media"),
                                                                                    DoeUtils.ReadSqlStringField(FastTable.Rows[0], "MediaSequenceNumber"));
                }
                return strResult;
            }
        }

        public string NameMedia
        {
            get
            {
                var strResult = String.Empty;
                if (FastTable.Rows.Count > 0)
                {
                    strResult = DoeUtils.ReadSqlStringField(FastTable.Rows[0], "MediaName");
                }
                return strResult;
            }
        }

        public string MediaDescription
        {
            get
            {
                String strResult = String.Empty;
                if (FastTable.Rows.Count > 0)
                {
                    strResult = DoeUtils.ReadSqlStringField(FastTable.Rows[0], "MediaDescription");
                }
                return strResult;
            }
        }

        public DateTime Created
        {
            get
            {
                var dtResult = DateTime.MinValue;
                if (FastTable.Rows.Count > 0)
                {
                    // The field is cast straight to DateTime, and with no rows the result stays
                    // DateTime.MinValue.
                    dtResult = (DateTime)DoeUtils.ReadField(FastTable.Rows[0], "MediaDate");
                }
                return dtResult;
            }
        }

        public int MediaFamilyCount
        {
            get
            {
                var nResult = 0;
                if (FastTable.Rows.Count > 0)
                {
                    nResult = DoeUtils.ReadSqlInt32Field(FastTable.Rows[0], "FamilyCount");
                }
                return nResult;
            }
        }

        public static RestoreDatabaseDeviceInfoTrl GetRestoreDatabaseDeviceInfoTrl(string deviceName, IConnection conn)
        {
            RestoreDatabaseDeviceInfoTrl trl = new RestoreDatabaseDeviceInfoTrl(deviceName, GetRestoreDatabaseDeviceInfoTrlLocation(conn), conn);
            // Each new instance has its cache invalidated before it is returned.
            trl.InvalidateCache();
            return trl;
        }

        public static String GetRestoreDatabaseDeviceInfoTrlLocation(IConnection conn)
        {
            var parser = TrlHelper.GetParser(conn);
            parser.Type = "DATABASE";
            // Sets the parser to the database level and appends the device-info segment, giving
            // "<database locator>/RESTOREDATABASEDEVICEINFO".
            return parser.Trl + "/RESTOREDATABASEDEVICEINFO";
        }
    }
}
