/*
 * Reads one registry string value through the server. GetTrlLocator packs the root key, path and
 * value name into the schema, object and second extra slots of a COMMONTRL locator. The
 * constructor unpacks those same three slots into SQL parameters, so both sides must keep one slot
 * layout. Init must run before construction, because the shared statement field is null until
 * then; it registers texts for versions 8.0 and 9.0. RegistryValue and IsNull both read the first
 * result row.
 */
using System;
using System.Data.SqlClient;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;


namespace Quest.Toad.SqlServer.Trl.CommonTrl
{
    public sealed class RegReadStringTrl : SqlTrl
    {
        /// <summary>
        /// Null until Init runs; every instance shares it.
        /// </summary>
        static Sql regReadStringSql;
        
        public RegReadStringTrl(string trl, IConnection conn) : 
            base(trl, conn)
        {
                base.Sql = regReadStringSql;
                this.Parameters = new object[] { new SqlParameter("@RootKeyNameParam", this.Parser.Schema),
                                                 new SqlParameter("@PathParam", this.Parser.DatabaseObject),
                                                 new SqlParameter("@ValueNameParam", this.Parser.Extra[1])};
        }

        public static void Init()
        {
            regReadStringSql = new Sql(typeof(RegReadStringTrl), "RegReadStringTrl", "Read Registry Value",
                CommonQueries.RegReadString2K,
                "SqlServer", "8.0");
            regReadStringSql.Add(CommonQueries.RegReadString2005, "SqlServer", "9.0");
        }

        public static string GetTrlLocator(IConnection iconnection, string rootKeyName, string path, string valueName)
        {
            TrlParser parser = new TrlParser(iconnection.TypeTrl);
            parser.Type = "COMMONTRL";
            parser.Schema = rootKeyName;
            parser.DatabaseObject = path;
            // The first extra slot is left empty on purpose; only index 1 carries the value name,
            // which is the Extra[1] the constructor reads back.
            parser.Extra = new string[] { string.Empty, valueName };
            string trlLocator = parser.Trl;
            return trlLocator;
        }

        public static RegReadStringTrl  GetTrl(IConnection iconnection, string rootKeyName, string path, string valueName)
        {
            string trlLocator = GetTrlLocator(iconnection, rootKeyName, path, valueName);
            RegReadStringTrl trl = new RegReadStringTrl(trlLocator, iconnection);
            return trl;
        }

        public string RegistryValue
        {
            get
            {
                // Assumes the result has at least one row and that its first column holds a
                // string.
                return (string)base.FastTable.Rows[0][0];
            }
        }

        public bool IsNull
        {
            get
            {
                // The IsNull column may come back as a bool or an int; it is normalised to a
                // number, and only a result of 1 means the value is null.
                return Toad.SqlServer.Doe.Utils.DoeUtils.ReadBoolOrIntField(base.FastTable.Rows[0]["IsNull"], 1) == 1;
            }
        }
    }
}
