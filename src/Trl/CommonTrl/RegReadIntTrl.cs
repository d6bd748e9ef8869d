/*
 * Reads one integer value from the server registry. GetTrlLocator stores the root key in the
 * schema slot, the path in the object slot and the value name in the second extra entry. The
 * constructor unpacks those same slots into three SQL parameters. Init chooses the query text by
 * server version (8.0 or 9.0).
 */
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.CommonTrl
{
    public sealed class RegReadIntTrl : SqlTrl
    {
        /// <summary>
        /// Set only by Init, so Init must run before construction, or the constructor copies a null
        /// statement.
        /// </summary>
        static private Sql regReadIntSql;

        public RegReadIntTrl(string trl, IConnection conn)
			:base(trl, conn)
		{
			this.Sql = regReadIntSql;
			// Parser.Extra[1] must exist; GetTrlLocator ensures this by putting an empty string at
			// index 0.
			this.Parameters = new object[] {
				new SqlParameter("@RootKeyNameParam", Parser.Schema),
                new SqlParameter("@PathParam", Parser.DatabaseObject),
				new SqlParameter("@ValueNameParam", Parser.Extra[1])
			};
        }

		public static void Init()
		{
		    regReadIntSql = new Sql(typeof(RegReadIntTrl), "RegReadIntTrl", "Read Registry Value", Query.CommonQueries.RegReadInteger2K,
                "SqlServer", "8.0");
            regReadIntSql.Add(Query.CommonQueries.RegReadInteger2005, "SqlServer", "9.0");
		}

		static public string GetTrlLocator(IConnection iconnection, string rootKeyName, string path, string valueName)
		{
			return new TrlParser(iconnection.TypeTrl)
			{
				Type = "COMMONTRL",
				Schema = rootKeyName,
                DatabaseObject = path,
                Extra = new string[] { "", valueName }
			}.Trl;
		}

		static public RegReadIntTrl GetTrl(IConnection iconnection, string rootKeyName, string path, string valueName)
		{
			string trlLocation = GetTrlLocator(iconnection, rootKeyName, path,valueName);
			RegReadIntTrl t = new RegReadIntTrl(trlLocation, iconnection);
			return t;
		}

        public int RegistryValue
        {
            // Assumes at least one row. The first column may arrive as a plain int or as SqlInt32,
            // and both are unwrapped. Reading Value from a null SqlInt32 throws, so IsNull should
            // be checked first.
            get { return (FastTable.Rows[0][0] is int) ? (int)FastTable.Rows[0][0] : ((System.Data.SqlTypes.SqlInt32)FastTable.Rows[0][0]).Value; }
        }

        /// <summary>
        /// Also reads only the first row, and reports true only when the IsNull field reads as 1.
        /// </summary>
        public bool IsNull
        {
            get
            {
                //we read the field as object because when sql function has no parameters
                //the function would return int value even if it is an integer
                //not SqlInt32!
                return (1 == DoeUtils.ReadBoolOrIntField(FastTable.Rows[0]["IsNull"], 1));
            }
        }
    }
}
