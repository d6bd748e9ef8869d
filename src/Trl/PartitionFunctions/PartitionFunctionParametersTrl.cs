/*
 * Builds a tree node that loads the parameter description of one SQL Server partition function and
 * exposes its columns as typed read-only properties. Init adds the version-specific query text to
 * one Sql object that every instance points at. Each instance binds the database and function
 * names taken from its parsed location. Every getter loads the property row on first use, then
 * casts one named column. GetTrl derives the location from the partition function's own location
 * and builds a node from it.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Util;
using System.Data.SqlClient;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Trl.PartitionFunctions
{
    public class PartitionFunctionParametersTrl : BaseObjPropertiesTrl 
    {
        /// <summary>
        /// Shared by all instances; it holds no query text until Init adds the SQL Server 9.0
        /// variant.
        /// </summary>
        private static Sql sqlQuery = new Sql(typeof(PartitionFunctionParametersTrl), "PartitionFunctionParametersTrl", "Partition function parameters");

        public PartitionFunctionParametersTrl(string trl, IConnection conn) : 
            base(trl, conn)
        {
            Name = Strings.GetLocalizedName("Parameters");
            // In this location the parser's Schema slot carries the database name and
            // DatabaseObject carries the function name.
            SqlParameter dbParam = new SqlParameter("@DatabaseName", Parser.Schema);
            SqlParameter psParam = new SqlParameter("@FunctionName", Parser.DatabaseObject);

            // The order matches the two placeholders the query expects: database first, then
            // function.
            Parameters = new object[] {dbParam, psParam};
            Sql = sqlQuery;
        }

		public static void Init()
        {
            sqlQuery.Add(Query.PartitionFunctions.PartitionFunctionParameters2005, "SqlServer", "9.0");
        }

        /// <summary>
        /// The cast to int throws if the column holds DBNull or a non-int value, so the query must
        /// return a value in every "_exAlter" column used here.
        /// </summary>
        public int ParamaterId
        {
            get
            {
                if (properties == null) getProperties();

                return (int)properties["id_exAlter"];
            }
        }

        public int Type_id_exAlter
        {
            get
            {
                if (properties == null) getProperties();
                
                return (int)properties["type_id_exAlter"];
            }
        }

        public int Length_exAlter
        {
            get
            {
                if (properties == null) getProperties();

                return (int)properties["length_exAlter"];
            }
        }

        public int Precision_exAlter
        {
            get
            {
                if (properties == null) getProperties();

                return (int)properties["precision_exAlter"];
            }
        }

        public int Scale_exAlter
        {
            get
            {
                if (properties == null) getProperties();

                return (int)properties["scale_exAlter"];
            }
        }

        public string Collation
        {
            get
            {
                if (properties == null) getProperties();

                // A DBNull collation value cannot be cast to string and throws, so the query must
                // return text here.
                return (string)properties["collation_exAlter"];
            }
        }

        public static string GetTrlLocator(IConnection iconnection, string databaseName, string functionName)
        {
            string tableTrl = PartitionFunctionTrl.GetTrlLocator(iconnection, databaseName, functionName);

            // The parameters node sits one level below its function, so the function's location
            // plus "/PARAMS" is its location.
            return tableTrl + @"/PARAMS";
        }

        public static PartitionFunctionParametersTrl GetTrl(IConnection iconnection, string databaseName, string functionName)
        {
            string trlPath = GetTrlLocator(iconnection, databaseName, functionName);

            PartitionFunctionParametersTrl trl = new PartitionFunctionParametersTrl(trlPath, iconnection);

            return trl;
        }
    }
}
