/*
 * Adds a show-system-objects switch to the SQL Server 2005 filter, taking its starting value from
 * the global SqlServerSettings when an instance is created. When the switch is off, CreateSql adds
 * a condition that excludes objects with is_ms_shipped set, joined with AND to any base condition.
 * It returns null when neither part contributes text. Unfiltered reports false whenever the switch
 * differs from the global setting. Equality adds the switch to the base comparison, while the hash
 * comes from the base alone.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text;
using Quest.Toad.Filter;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Settings;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Filter
{
	/// <summary>
	/// Filter for SQL Server 2005 System Objects.
	/// </summary>
	[Serializable]
	public class SysObject2005FilterInfo : SqlServer2005FilterInfo
	{
		#region Private
		protected bool showSystemObjects = SqlServerSettings.Instance.ShowSystemObjects;
		#endregion Private

		#region Public

		#region Constructor
		public SysObject2005FilterInfo()
			: base() { }

		public SysObject2005FilterInfo(SysObject2005FilterInfo copy)
			: base(copy)
		{
			// Replaces the value read from settings by the field initializer with the source's
			// switch.
			showSystemObjects = copy.showSystemObjects;
		}

		/// <summary>
		/// Implement custom Serialization.
		/// </summary>
		/// <param name="sinfo"></param>
		/// <param name="sc"></param>
		public SysObject2005FilterInfo(SerializationInfo sinfo, StreamingContext sc) { ModuleSettings.CustomDeserializer(this, sinfo, sc); }
		#endregion Constructor

		#region Properties
		[PropertyOrderAttribute(1)]
		[GlobalizedName("Show System Objects")]
		[DefaultValue(true)]
		public bool ShowSystemObjects
		{
			get { return showSystemObjects; }
			set { showSystemObjects = value; }
		}

		public override bool Unfiltered
		{
			get
			{
				// Compared with the current global setting, not the DefaultValue attribute: with
				// the global setting false and the switch true, the filter counts as filtered.
				if (this.showSystemObjects != SqlServerSettings.Instance.ShowSystemObjects)
				{
					return false;
				}
				return base.Unfiltered;
			}
		}

		#endregion Properties

		#region Methods
		protected override string CreateSql()
		{
			StringBuilder sb = new StringBuilder(base.CreateSql());
			if (!showSystemObjects)
			{
				// Only adds AND when the base produced text; for example, an empty base gives just
				// "(obj.is_ms_shipped = 0)".
				if (!string.IsNullOrEmpty(sb.ToString()))
				{
					sb.Append(" AND ");
				}
				sb.Append("(obj.is_ms_shipped = 0)");

				return sb.ToString();
			}
			else
			{
				if (!string.IsNullOrEmpty(sb.ToString()))
				{
					return sb.ToString();
				}
				// Null, not an empty string, is returned when no condition applies.
				return null;
			}
		}

		#region Object Identity
		public override int GetHashCode()
		{
			return (base.GetHashCode());
		}

		public override bool Equals(object obj)
		{
			bool result = base.Equals(obj);
			if (false == result)
				return false;

			SysObject2005FilterInfo copy = obj as SysObject2005FilterInfo;
			return (copy != null)
			   && (showSystemObjects == copy.showSystemObjects);
		}
		#endregion Object Identity
		#endregion Methods

		/// <summary>
		/// Implement custom Serialization.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context) { ModuleSettings.CustomSerializer(this, info, context); }
		#endregion Public
	}
}
