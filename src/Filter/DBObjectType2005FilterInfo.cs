/*
 * Extends the inherited system-object filter with one string condition on the object type, which
 * the SqlFilterColumn attribute binds to obj.type and LOWER(obj.type). A new instance starts with
 * an empty Unicode string filter, copies and Clone take a clone of it, and serialization both ways
 * goes through ModuleSettings. Equality and hashing combine the base filter with this condition.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Quest.Toad.Filter;
using Quest.Toad.Settings;
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Filter
{
    [Serializable]
    public sealed class DBObjectType2005FilterInfo : SysObject2005FilterInfo
    {
        private StringFilterInfo _objectType;

        public DBObjectType2005FilterInfo()
        {
            Init();
        }

        /// <summary>
        /// copy._objectType must be non-null because Clone is called on it; the copy gets its own
        /// clone rather than sharing the source's object.
        /// </summary>
        public DBObjectType2005FilterInfo(DBObjectType2005FilterInfo copy)
            : base(copy)
        {
            _objectType = (StringFilterInfo)copy._objectType.Clone();
        }

        /// <summary>
        /// Init is not called here; _objectType holds whatever ModuleSettings.CustomDeserializer
        /// assigns.
        /// </summary>
        public DBObjectType2005FilterInfo(SerializationInfo sinfo, StreamingContext sc)
        {
            ModuleSettings.CustomDeserializer(this, sinfo, sc);
        }

        private void Init()
        {
            _objectType = new UnicodeStringFilterInfo();
        }

        [GlobalizedName("Object Type")]
        [SqlFilterColumn("obj.type", "LOWER(obj.type)")]
        [PropertyOrder(10)]
        public StringFilterInfo ObjectType => _objectType;

        /// <summary>
        /// XORs the base hash with the object-type hash, skipping the latter when the property is
        /// null.
        /// </summary>
        public override int GetHashCode()
        {
            int res = base.GetHashCode();
            if (ObjectType != null)
                res ^= ObjectType.GetHashCode();
            return res;
        }

        /// <summary>
        /// Equal only when the base filter matches, obj is this type, and both object-type filters
        /// compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;
            var flt = obj as DBObjectType2005FilterInfo;
            if (flt == null)
                return false;
            return ObjectType.Equals(flt.ObjectType);
        }

        public override object Clone()
        {
            return new DBObjectType2005FilterInfo(this);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            ModuleSettings.CustomSerializer(this, info, context);
        }
    }
}
