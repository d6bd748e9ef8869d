/*
 * Filter settings for a backup device list, added on top of those of SSSqlFilterInfo. An
 * owner-name filter maps through its SqlFilterColumn attribute to SUSER_SNAME of sd.owner_sid, and
 * CreateSql can append a device-type condition on cntrltype. Clone and Equals cover the owner
 * filter, the use-filter flag and the device type, while serialization in both directions is
 * delegated to ModuleSettings.
 */
using System;
using Quest.Toad.Filter;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Trl.Views;
using System.Text;
using System.ComponentModel;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Settings;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Filter
{
    [Serializable]
    class BackupDeviceFilterInfo : SSSqlFilterInfo
    {
        /// <summary>
        /// Compared with cntrltype in CreateSql only while _useFilter is true.
        /// </summary>
        EnumBackupDeviceType backupDeviceType;
        bool _useFilter = false;
        /// <summary>
        /// Starts as a UnicodeStringFilterInfo; the copy constructor replaces it with a clone of
        /// the source's filter.
        /// </summary>
        StringFilterInfo schemaName = new UnicodeStringFilterInfo();
        
        /// <summary>
        /// Constructor
        /// </summary>
        public BackupDeviceFilterInfo()
            : base()
        {            
        }
        

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="copy"></param>
        public BackupDeviceFilterInfo(BackupDeviceFilterInfo copy)
            : base(copy)
        {
            // The owner filter is cloned so that edits to the copy do not change the source.
            // UseFilter is copied as well.
            schemaName = (StringFilterInfo)copy.schemaName.Clone();
            BackupDeviceType = copy.BackupDeviceType;
            UseFilter = copy.UseFilter;
        }

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        public BackupDeviceFilterInfo(SerializationInfo sinfo, StreamingContext sc)
        {
            // Field initializers have already run, so schemaName is a fresh
            // UnicodeStringFilterInfo and _useFilter is false when CustomDeserializer fills this
            // instance.
            ModuleSettings.CustomDeserializer(this, sinfo, sc);
        }

        /// <summary>
        /// Property for Owner name
        /// </summary>
        [GlobalizedName("Owner")]
        [PropertyOrder(2)]
        [SqlFilterColumn("SUSER_SNAME(sd.owner_sid)", "LOWER(SUSER_SNAME(sd.owner_sid))")]
        public StringFilterInfo SchemaName
        {
            // Read-only reference: callers change the owner filter in place instead of replacing
            // it.
            get { return schemaName; }
        }

        [GlobalizedName("Show Current Backup Device Type")]
        [DefaultValue(true)]
        [PropertyOrder(1)]
        public EnumBackupDeviceType BackupDeviceType
        {
            get { return backupDeviceType; }
            set { backupDeviceType = value; }
        }

        /// <summary>
        /// Property for using the backup device type filter.
        /// </summary>
        [GlobalizedName("Use Filter")]
        [PropertyOrder(1)]
        [DefaultValue(false)]
        public bool UseFilter
        {
            get { return _useFilter; }
            set { _useFilter = value; }
        }

        protected override String GetColumnName()
        {
            String explicitName = "cntrltype";
            // With CaseSensitive false the column is LOWER(cntrltype); with it true, it is plain
            // cntrltype.
            return CaseSensitive ? explicitName : "LOWER(" + explicitName + ")";
        }

        /// <summary>
        /// Construct the sql where clause from the filter info
        /// </summary>
        /// <returns></returns>
        protected override string CreateSql()
        {
            // Starts from the base clause, and the device-type condition gets a leading AND only
            // when that clause is non-empty. When the base clause is empty and UseFilter is off,
            // null is returned, not an empty string.
            var sb = new StringBuilder(base.CreateSql());
            if (UseFilter)
            {
                if (sb.Length > 0) sb.Append(" AND ");
                // The enum's integer value is turned into text and passed through
                // EncloseInScriptString; for a device type of value 2, "2" is what gets enclosed.
                sb.AppendFormat("(cntrltype={0})", DoeUtils.EncloseInScriptString(((int)backupDeviceType).ToString()));

                return sb.ToString();
            }

            if (sb.Length > 0)
            {
                return sb.ToString();
            }

            return null;
        }

        #region ICloneable Members

        public override object Clone()
        {
            // Goes through the copy constructor, so the clone gets its own owner filter.
            return new BackupDeviceFilterInfo(this);
        }

        #endregion

        public override int GetHashCode()
        {
            // Uses only base state; any two instances equal under Equals also pass base.Equals.
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;

            var other = obj as BackupDeviceFilterInfo;

            // Equal only when the base state, the owner filter, the use-filter flag and the device type all match.
            return other != null && (schemaName.Equals(other.schemaName)
                && (_useFilter == other._useFilter)
                && (backupDeviceType == other.backupDeviceType));
        }

        #region ISerializable Members

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Matches the deserialization constructor: both hand the whole object to
            // ModuleSettings.
            ModuleSettings.CustomSerializer(this, info, context);
        }

        #endregion
    }
}
