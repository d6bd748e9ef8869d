/*
 * Extended-properties Trl for stored procedures. It sets a stored-procedure help topic and uses a
 * shared Sql object that is built once by the static Init.
 */
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Trl.StoredProcs
{
    public sealed class StoredProcExtendedPropertiesTrl : BaseExtendedPropertiesTrl
    {			
        public StoredProcExtendedPropertiesTrl(string trl, IConnection conn)
            : base(trl, conn)
        {

            this.HelpFile = "TS20.chm";
            this.HelpTopic = @"Stored_Procedures\Stored_Procs.htm";

            Sql = extendedPropertiesSql;
        }

        static Quest.Toad.Db.Sql extendedPropertiesSql;
        /// <summary>
        /// Must run before any instance is constructed, or Sql is assigned null. It registers one
        /// query for version 9.0 and another for 8.0.
        /// </summary>
        public static void Init()
        {

            extendedPropertiesSql = new Quest.Toad.Db.Sql(typeof(StoredProcExtendedPropertiesTrl), "StoredProcExtendedProperties", "List Stored Procedure Extended Properties", Quest.Toad.SqlServer.Query.StoredProcs.StoredProcExtProperties2005, "SqlServer", "9.0");
            extendedPropertiesSql.Add(Quest.Toad.SqlServer.Query.StoredProcs.StoredProcExtProperties2K, "SqlServer", "8.0");
        }
    }
}
