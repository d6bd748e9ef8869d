using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text;
using Quest.Toad.Filter;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Settings;

namespace Quest.Toad.SqlServer.Filter
{
	/// <summary>
	/// Filter for the database list of SQL Server 2000. The list query reads master.dbo.sysdatabases under the
	/// alias obj; the system databases (master, tempdb, model and msdb) have ids 1 to 4.
	/// </summary>
	[Serializable]
	public class Database2KFilterInfo : SSSqlFilterInfo
	{
		#region Private
		/// <summary>
		/// The initial value comes from the global setting at construction time, not from the
		/// attribute's DefaultValue.
		/// </summary>
		protected bool showSystemObjects = SqlServerSettings.Instance.ShowSystemObjects;
		#endregion Private

		#region Public

		#region Constructor
		public Database2KFilterInfo()
			: base() { }

		public Database2KFilterInfo(Database2KFilterInfo copy)
			: base(copy)
		{
			showSystemObjects = copy.showSystemObjects;
		}

		/// <summary>
		/// Implement custom Serialization.
		/// </summary>
		/// <param name="sinfo"></param>
		/// <param name="sc"></param>
		public Database2KFilterInfo(SerializationInfo sinfo, StreamingContext sc) { ModuleSettings.CustomDeserializer(this, sinfo, sc); }
		#endregion Constructor

		public override object Clone()
		{
			// Creates the runtime type through its copy constructor, so subclasses clone as
			// themselves.
			return Activator.CreateInstance(this.GetType(), new object[] { this });
		}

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
				// A filter whose setting differs from the global setting is treated as filtered,
				// even when the name filter has no conditions.
				if (this.showSystemObjects != SqlServerSettings.Instance.ShowSystemObjects)
				{
					return false;
				}
				return base.Unfiltered;
			}
		}

		#endregion Properties

		#region Methods
		protected override string GetColumnName()
		{
			if (this.CaseSensitive)
			{
				return "obj.name";
			}
			// Without case sensitivity, names are compared lower-cased.
			return "LOWER(obj.name)";
		}

		protected override string CreateSql()
		{
			StringBuilder sb = new StringBuilder(base.CreateSql());
			if (!showSystemObjects)
			{
				// " AND " is added only when the base filter produced a condition.
				if (!string.IsNullOrEmpty(sb.ToString()))
				{
					sb.Append(" AND ");
				}
				sb.Append("(obj.dbid > 4)");

				return sb.ToString();
			}
			else
			{
				if (!string.IsNullOrEmpty(sb.ToString()))
				{
					return sb.ToString();
				}
				// Returns null rather than an empty string when there is no condition at all.
				return null;
			}
		}

		#region Object Identity
		public override int GetHashCode()
		{
			// showSystemObjects is left out of the hash; equal objects still hash equally.
			return (base.GetHashCode());
		}

		public override bool Equals(object obj)
		{
			bool result = base.Equals(obj);
			if (false == result)
				return false;

			Database2KFilterInfo copy = obj as Database2KFilterInfo;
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
