/*
 * Filters object lists by an owner string filter on top of the SSSqlFilterInfo criteria, with the
 * owner read through USER_NAME(obj.uid). The copy constructor, Clone, Equals and serialization all
 * include the schema filter as well as the base state. Clone goes through the runtime type, so
 * SysObject2KFilterInfo and other subclasses are copied by their own copy constructors.
 */
using System;
using System.Runtime.Serialization;
using Quest.Toad.Filter;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Settings;

namespace Quest.Toad.SqlServer.Filter
{
    [Serializable]
    public class SqlServer2KFilterInfo : SSSqlFilterInfo
    {
        protected StringFilterInfo schemaName = new UnicodeStringFilterInfo();

        public SqlServer2KFilterInfo()
        {
        }

        public SqlServer2KFilterInfo(SqlServer2KFilterInfo copy)
            : base(copy)
        {
            // A cloned schema filter keeps the copy independent of the original.
            schemaName = (StringFilterInfo)copy.schemaName.Clone();
        }

        public SqlServer2KFilterInfo(SerializationInfo sinfo, StreamingContext sc)
        {
            ModuleSettings.CustomDeserializer(this, sinfo, sc);
        }

        public override object Clone()
        {
            // The constructor is found by argument type, so a subclass without a public
            // constructor taking its own type cannot be cloned this way.
            return Activator.CreateInstance(this.GetType(), new object[] { this });
        }

        [GlobalizedName("Owner")]
        [SqlFilterColumn("USER_NAME(obj.uid)", "LOWER(USER_NAME(obj.uid))")]
        [PropertyOrder(2)]
        public StringFilterInfo SchemaName
        {
            get { return schemaName; }
        }

        protected override string GetColumnName()
        {
            // The lowercased form is used whenever CaseSensitive is false.
            if (this.CaseSensitive)
            {
                return "obj.name";
            }
            return "LOWER(obj.name)";
        }

        public override int GetHashCode()
        {
            // Base state alone is hashed, and two equal instances always have equal base state, so
            // their hash codes agree.
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }
            SqlServer2KFilterInfo other = obj as SqlServer2KFilterInfo;
            return other != null && schemaName.Equals(other.schemaName);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            ModuleSettings.CustomSerializer(this, info, context);
        }
    }
}
