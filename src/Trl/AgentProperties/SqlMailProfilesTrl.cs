using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Quest.Toad.Db;
using Quest.Toad.Cache;
using Quest.Toad.Trl;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.AgentProperties
{
    /// <summary>
    /// SqlMailProfiles TRL object
    /// </summary>
    public sealed class SqlMailProfilesTrl : SqlTrl
    {
        /// <summary>
        /// To use sql static list, you should first call the init function and initialize a static variable
        /// This will will then be fully used by the instances of this object until the program terminates.
        /// </summary>
        public static void Init()
        {
            //add version of Sql
            sqlStatement.Add("EXEC master.dbo.xp_get_mapi_profiles", "SqlServer", "8.0");
            // Servers from version 9.0 run the procedure from the sys schema rather than dbo; both
            // versions share the one static list, so Init must run before any instance is built.
            sqlStatement.Add("EXEC master.sys.xp_get_mapi_profiles", "SqlServer", "9.0");

        }

        public SqlMailProfilesTrl(String strTrl, IConnection connection)
            : base(strTrl, connection)
        {
            //set the sql list
            Sql = sqlStatement;
            // The procedure takes no arguments, so the parameter list stays empty rather than
            // null.
            Parameters = new Object[] { };
        }

        /// <summary>
        /// This function should warp the data with a proper TRL shell that includes needed methods
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected override Object EncapsulateData(Object data)
        {
            return new DBObjectLiveCache(this, data);
        }


        /// <summary>
        /// Returns the first column of every row, in the order the server sent them; with no rows
        /// the list is empty, never null.
        /// </summary>
        public List<string> ListProfiles
        {
            get
            {
                List<string> lstProfiles = new List<string>();
                foreach (FastRow frNewRow in FastTable.Rows)
                {
                    lstProfiles.Add(frNewRow[0].ToString());                    
                }
                return lstProfiles;
            }
        }


        /// <summary>
        /// The second column may hold either a boolean text or a number, so both forms are checked.
        /// The first matching row wins; with no match the result is null.
        /// </summary>
        public string DefultProfile
        {
            get
            {
                string strDefultProfile = null;
                foreach (FastRow frNewRow in FastTable.Rows)
                {
                    string str = frNewRow[1].ToString();
                    // Case-insensitive, so "True" and "TRUE" both count.
                    if (string.Compare(str, "true", true) == 0)
                    {
                        strDefultProfile = frNewRow[0].ToString();
                        break;
                    }
                    // Text that is not a number falls back to 0, so "false" or an empty value
                    // never marks a row as default.
                    int iTmp = Doe.Utils.DoeUtils.ConvertToInt(str, 0);
                    if(iTmp>0)
                    {
                        strDefultProfile = frNewRow[0].ToString();
                        break;
                    }
                }
                return strDefultProfile;
            }
        }


        /// <summary>
        /// Static function to retrieve a SqlMailProfilesTrl from the given connection
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        static public SqlMailProfilesTrl GetSqlMailProfilesTrl(IConnection connection)
        {
            //We should use this object to get a valid TRL path
            TrlParser parser =TrlHelper.GetParser(connection);
            parser.Type = "SQLMAILPROFILE";
            return new SqlMailProfilesTrl(parser.Trl, connection);
        }

        /// <summary>
        /// Shared by every instance, which is why Init fills it once rather than each constructor.
        /// </summary>
        private static Sql sqlStatement = new Sql(typeof(SqlMailProfilesTrl), "SqlMailProfiles", "List Sql Mail Profiles");
    }
}
