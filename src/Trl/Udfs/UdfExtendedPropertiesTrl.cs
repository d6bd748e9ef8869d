namespace Quest.Toad.SqlServer.Trl.Udfs
{
	using System.Collections.Generic;

	using Quest.Toad.Db;

	using Quest.Toad.SqlServer.Query;

	using Quest.Toad.Trl;

	/// <summary>
	/// Extended Properties SQL Trl for Functions in MsSql Server
	/// </summary>
	public sealed class UdfExtendedPropertiesTrl : BaseExtendedPropertiesTrl
	{
		/// <summary>
		/// Extended Properties SQL
		/// </summary>
		private static Sql extendedPropertiesSql;

		/// <summary>
		/// The SQL is built in Init, not here; instances created before Init run with a null Sql.
		/// </summary>
		static UdfExtendedPropertiesTrl()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UdfExtendedPropertiesTrl"/> class.
		/// </summary>
		/// <param name="trl">Trl string.</param>
		/// <param name="conn">Connection.</param>
		public UdfExtendedPropertiesTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			this.HelpFile = "TS20.chm";
			this.HelpTopic = "UDFs\\UDFs.htm";
			// Shares the static SQL set by Init.
			this.Sql = extendedPropertiesSql;
		}

		/// <summary>
		/// Initialize the extended properties sql
		/// </summary>
		public static void Init()
		{
			// Registers the 2005 text for server version 9.0 and the 2000 text for 8.0, picked by
			// connection version.
			extendedPropertiesSql = new Sql(typeof(UdfExtendedPropertiesTrl), "UdfExtendedProperties", "List Udf Extended Properties", Udfs.UdfExtProperties2005, "SqlServer", "9.0");
			extendedPropertiesSql.Add(Udfs.UdfExtProperties2K, "SqlServer", "8.0");
		}
	}
}
