namespace Quest.Toad.SqlServer.Trl.Roles
{
	using System;

	using Quest.Toad.Db;
	using Quest.Toad.Util;
	using Quest.Toad.SqlServer.LiveCache;

	/// <summary>
	/// Needed to store data in Role live cache
	/// </summary>
	[Serializable]
	public sealed class RoleTrlData: ICloneable
	{
		private IConnection conn;
		private bool isAppRole;
		private bool isFixedRole;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="connection">Connection</param>
		public RoleTrlData(IConnection connection)
		{
			this.conn = connection;
		}

		/// <summary>
		/// Whether the role is an application role or not
		/// </summary>
		public bool IsAppRole
		{
			get
			{ 
				// On any connection type other than SqlServer this always reports false, whatever
				// value was stored.
				if (conn.Type != "SqlServer")
					return false;
				
				return isAppRole; 
			}
			set
			{
				isAppRole = value;
			}
		}

		/// <summary>
		/// Whether the role is among the fixed roles or not
		/// </summary>
		public bool IsFixedRole
		{
			get
			{
				return isFixedRole;
			}
			set
			{
				isFixedRole = value;
			}
		}

		/// <summary>
		/// Creates a copy of this role data.
		/// </summary>
		/// <returns>The copy.</returns>
		public object Clone()
		{
			// The clone shares the same connection object; only the two flags are copied.
			RoleTrlData obj = new RoleTrlData(conn);
			// Copies through the getter, so a non-SqlServer connection gives a clone whose stored
			// app-role flag is false.
			obj.IsAppRole = this.IsAppRole;
			obj.IsFixedRole = this.IsFixedRole;

			return obj;
		}
	}
}
