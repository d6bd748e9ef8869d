/*
 * Extends the owner filter with a switch that hides system objects. The switch starts from the
 * global ShowSystemObjects setting, and the filter counts as unfiltered only while the switch
 * still matches that setting. When system objects are hidden, CreateSql appends a condition to the
 * base SQL that excludes objects flagged IsMSShipped or IsSystemTable. The switch takes part in
 * copying and equality.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Settings;

namespace Quest.Toad.SqlServer.Filter
{
    [Serializable]
    public class SysObject2KFilterInfo : SqlServer2KFilterInfo
    {
        /// <summary>
        /// Each new instance takes the global setting that is current when it is built, not the
        /// DefaultValue shown on the property.
        /// </summary>
        protected bool showSystemObjects = SqlServerSettings.Instance.ShowSystemObjects;

        public SysObject2KFilterInfo()
        {
        }

        public SysObject2KFilterInfo(SysObject2KFilterInfo copy)
            : base(copy)
        {
            showSystemObjects = copy.showSystemObjects;
        }

        public SysObject2KFilterInfo(SerializationInfo sinfo, StreamingContext sc)
        {
            ModuleSettings.CustomDeserializer(this, sinfo, sc);
        }

        [DefaultValue(true)]
        [PropertyOrder(1)]
        [GlobalizedName("Show System Objects")]
        public bool ShowSystemObjects
        {
            get { return showSystemObjects; }
            set { showSystemObjects = value; }
        }

        public override bool Unfiltered
        {
            get
            {
                // A switch that differs from the global setting is itself a restriction, so the
                // filter is reported as filtered even if every other criterion is empty.
                if (showSystemObjects != SqlServerSettings.Instance.ShowSystemObjects)
                {
                    return false;
                }
                return base.Unfiltered;
            }
        }

        protected override string CreateSql()
        {
            // A null result from the base gives an empty builder, so both null and empty base SQL
            // reach the checks below as an empty string.
            StringBuilder sql = new StringBuilder(base.CreateSql());
            if (!showSystemObjects)
            {
                if (!string.IsNullOrEmpty(sql.ToString()))
                {
                    // The AND is added only when there is earlier text. For example, base SQL "X"
                    // becomes "X AND (CAST(...) = 0)", while empty base SQL yields just the
                    // condition.
                    sql.Append(" AND ");
                }
                // The CASE flags an object as system when either OBJECTPROPERTY test returns 1,
                // and only rows whose flag casts to bit 0 are kept.
                sql.Append("\r\n  (CAST(\r\n" +
                           "    CASE  WHEN OBJECTPROPERTY(obj.id, N'IsMSShipped') = 1 THEN 1 \r\n" +
                           "          WHEN OBJECTPROPERTY(obj.id, N'IsSystemTable') = 1 THEN 1 \r\n" +
                           "          ELSE 0 \r\n" +
                           "    END\r\n" +
                           "    AS bit) = 0)\r\n");
                return sql.ToString();
            }
            if (!string.IsNullOrEmpty(sql.ToString()))
            {
                return sql.ToString();
            }
            // With system objects shown and no base criteria, null is returned rather than an
            // empty string.
            return null;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }
            SysObject2KFilterInfo other = obj as SysObject2KFilterInfo;
            // The switch is compared only after base.Equals, which already covers the owner
            // filter.
            return other != null && showSystemObjects == other.showSystemObjects;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            ModuleSettings.CustomSerializer(this, info, context);
        }
    }
}
