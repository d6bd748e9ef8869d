using System;
using System.Runtime.Serialization;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Filter;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Settings;

namespace Quest.Toad.SqlServer.Filter
{
	/// <summary/>
	[Serializable]
	public sealed class DBObjectName2KFilterInfo: SysObject2KFilterInfo
    {
        /// <summary>
        ///  Object name property.
        /// </summary>
		private StringFilterInfo _objectName;

        /// <summary>
        ///  Creates a new DBObjectName2K filter info.
        /// </summary>
		public DBObjectName2KFilterInfo()
		{
			Init();
		}

        /// <summary>
        ///  Copy constructor.
        /// </summary>
        /// <param name="copy">Filter to copy.</param>
		public DBObjectName2KFilterInfo(DBObjectName2KFilterInfo copy): base(copy)
		{
			// The name filter is cloned so the copy and the original can be changed independently.
			_objectName = (StringFilterInfo) copy._objectName.Clone();
		}

        /// <summary>
        ///  Deserialization constructor.
        /// </summary>
        /// <param name="sinfo">Serialization info.</param>
        /// <param name="sc">Streaming context.</param>
		public DBObjectName2KFilterInfo(SerializationInfo sinfo, StreamingContext sc)
		{
			// All fields, including the name filter, are restored by the module deserializer
			// rather than by Init.
			ModuleSettings.CustomDeserializer(this, sinfo, sc);
        }

        /// <summary>
        ///  Initializes objects.
        /// </summary>
		private void Init()
		{
			// Object names are filtered as Unicode strings.
			_objectName = new UnicodeStringFilterInfo();
		}

        /// <summary>
        ///  Gets object name filter property.
        /// </summary>
        [PropertyOrder(5)]
        [GlobalizedName("Object Name")]
        [SqlFilterColumn("obj.name", "LOWER(obj.name)")]
        public StringFilterInfo ObjectName
		{
			get
            {
                return _objectName;
            }
		}

        /// <summary/>
		public override int GetHashCode()
		{
			int hashCode = base.GetHashCode();
			// The name filter is mixed into the base hash only when present.
			if (ObjectName != null)
				hashCode ^= ObjectName.GetHashCode();
			return hashCode;
		}

        /// <summary/>
		public override bool Equals(object obj)
		{
			// The base comparison runs first; a different type or differing base fields fail
			// before the name filter is compared.
			if (!base.Equals(obj))
				return false;
			DBObjectName2KFilterInfo tmpFilterInfo = obj as DBObjectName2KFilterInfo;
			if (tmpFilterInfo == null)
				return false;
			return ObjectName.Equals(tmpFilterInfo.ObjectName);
		}

        /// <summary/>
        public override object Clone()
		{
			return new DBObjectName2KFilterInfo(this);
		}

        /// <summary/>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Serialization goes through the same module helper that the deserialization
			// constructor uses, so both sides must stay in step.
			ModuleSettings.CustomSerializer(this, info, context);
		}
	}
}
