/*
 * Extends the system-object filter with a name condition held in a StringFilterInfo, which
 * defaults to a Unicode string filter. Copying gives the new filter its own clone of the name
 * filter. Equality and hashing combine the base result with the name filter's. Serialization in
 * both directions goes through ModuleSettings' custom serializer and deserializer.
 */
using System;
using System.Runtime.Serialization;
using Quest.Toad.Filter;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Settings;

namespace Quest.Toad.SqlServer.Filter
{
	/// <summary>
	/// Filter for SqlServer2005 objects filterable by using Name.
	/// </summary>
	[Serializable]
	public sealed class DBObjectName2005FilterInfo : SysObject2005FilterInfo
	{
		#region Private
		private StringFilterInfo _objectName;
		#endregion Private

		#region Public
		#region Constructors
		public DBObjectName2005FilterInfo()
		{
			Init();
		}

		public DBObjectName2005FilterInfo(DBObjectName2005FilterInfo copy)
			: base(copy)
		{
			// Clones rather than assigns, so the copy does not hold the source's StringFilterInfo
			// instance.
			this._objectName = (StringFilterInfo)copy._objectName.Clone();
		}

		/// <summary>
		/// Implement custom Serialization.
		/// </summary>
		/// <param name="sinfo"></param>
		/// <param name="sc"></param>
		public DBObjectName2005FilterInfo(SerializationInfo sinfo, StreamingContext sc) { ModuleSettings.CustomDeserializer(this, sinfo, sc); }

		private void Init()
		{
			_objectName = new UnicodeStringFilterInfo();
		}
		#endregion Constructors

		#region Properties
		[PropertyOrderAttribute(5)]
		[GlobalizedName("Object Name")]
		[SqlFilterColumn("obj.name", "LOWER(obj.name)")]
		public StringFilterInfo ObjectName
		{
			get { return _objectName; }
		}
		#endregion Properties

		#region Object Identity
		public override int GetHashCode()
		{
			int result = base.GetHashCode();
			// Combined by XOR with the base hash; a null ObjectName leaves the base hash
			// unchanged.
			if (null != ObjectName)
				result ^= ObjectName.GetHashCode();
			return result;
		}

		public override bool Equals(object obj)
		{
			// Base equality must hold first, which already covers the show-system-objects switch.
			bool result = base.Equals(obj);
			if (false == result)
				return false;

			DBObjectName2005FilterInfo copy = obj as DBObjectName2005FilterInfo;
			// The other object must also be this type, with an equal name filter.
			return (null != copy)
				&& ObjectName.Equals(copy.ObjectName);
		}
		#endregion Object Identity

		public override object Clone() { return new DBObjectName2005FilterInfo(this); }
		#endregion Public

		/// <summary>
		/// Implement custom Serialization.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context) { ModuleSettings.CustomSerializer(this, info, context); }
	}
}
