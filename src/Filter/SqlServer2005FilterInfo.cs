/*
 * Defines a serializable object-list filter that adds an owner (schema) string filter to the
 * criteria inherited from SSSqlFilterInfo. The copy constructor, Clone, Equals and serialization
 * all carry the schema filter along with the base state. Clone finds the copy constructor through
 * the runtime type, so a derived class is copied by its own copy constructor.
 */
using System;
using System.Runtime.Serialization;
using Quest.Toad.Filter;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Settings;

namespace Quest.Toad.SqlServer.Filter
{
    [Serializable]
    public class SqlServer2005FilterInfo : SSSqlFilterInfo
    {
        protected StringFilterInfo schemaName = new UnicodeStringFilterInfo();

        public SqlServer2005FilterInfo()
        {
        }

        public SqlServer2005FilterInfo(SqlServer2005FilterInfo copy)
            : base(copy)
        {
            // The schema filter is cloned, not shared, so the copy and the original can be edited
            // separately.
            schemaName = (StringFilterInfo)copy.schemaName.Clone();
        }

        public SqlServer2005FilterInfo(SerializationInfo sinfo, StreamingContext sc)
        {
            ModuleSettings.CustomDeserializer(this, sinfo, sc);
        }

        public override object Clone()
        {
            // Activator chooses the constructor that accepts this instance, so every subclass
            // needs a public constructor taking its own type.
            return Activator.CreateInstance(this.GetType(), new object[] { this });
        }

        [GlobalizedName("Owner")]
        [PropertyOrder(2)]
        [SqlFilterColumn("SCHEMA_NAME(obj.schema_id)", "LOWER(SCHEMA_NAME(obj.schema_id))")]
        public StringFilterInfo SchemaName
        {
            get { return schemaName; }
        }

        protected override string GetColumnName()
        {
            // Both returned expressions refer to the alias obj, which the query this filter is
            // applied to must define.
            if (this.CaseSensitive)
            {
                return "obj.name";
            }
            return "LOWER(obj.name)";
        }

        public override int GetHashCode()
        {
            // Only base state is hashed, which stays consistent with Equals because Equals returns
            // true only when base.Equals does.
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }
            SqlServer2005FilterInfo other = obj as SqlServer2005FilterInfo;
            return other != null && schemaName.Equals(other.schemaName);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            ModuleSettings.CustomSerializer(this, info, context);
        }
    }
}
