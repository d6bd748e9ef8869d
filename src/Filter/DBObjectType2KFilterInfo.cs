/*
 * Adds a single object-type string criterion to the filter settings inherited from its base class.
 * The ObjectType property is bound by attributes to the column obj.type, paired with a
 * LOWER(obj.type) expression. The copy constructor clones the criterion, and Equals and
 * GetHashCode combine the base result with it, so Clone returns an equal but independent instance.
 */
using System;
using System.Runtime.Serialization;
using Quest.Toad.Filter;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Settings;

namespace Quest.Toad.SqlServer.Filter
{
    [Serializable()]
    public sealed class DBObjectType2KFilterInfo : SysObject2KFilterInfo
    {
        private StringFilterInfo _objectType;

        public DBObjectType2KFilterInfo()
        {
            Init();
        }
        public DBObjectType2KFilterInfo(DBObjectType2KFilterInfo copy) : base(copy)
        {
            // The criterion is cloned rather than shared, so editing the copy's filter leaves the
            // source untouched.
            _objectType = (StringFilterInfo)copy._objectType.Clone();
        }
        public DBObjectType2KFilterInfo(SerializationInfo sinfo, StreamingContext sc)
        {
            // Init is not called here, so _objectType gets its value only from the custom
            // deserializer.
            ModuleSettings.CustomDeserializer(this, sinfo, sc);
        }
        private void Init()
        {
            _objectType = new UnicodeStringFilterInfo();
        }
        [GlobalizedName("Object Type")]
        [SqlFilterColumn("obj.type", "LOWER(obj.type)")]
        [PropertyOrder(10)]
        public StringFilterInfo ObjectType
        {
            get { return _objectType; }
        }
        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            // XOR with the base hash keeps instances that Equals treats as equal on the same hash.
            if (ObjectType != null) result ^= ObjectType.GetHashCode();
            return result;
        }
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;

            DBObjectType2KFilterInfo other = obj as DBObjectType2KFilterInfo;

            return other != null && ObjectType.Equals(other.ObjectType);
        }
        public override object Clone()
        {
            return new DBObjectType2KFilterInfo(this);
        }
    }
}
