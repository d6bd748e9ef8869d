/*
 * Lists the schemas of one database and creates a child item per schema row, using the shared
 * CommonSql.ListSchemas query. Init adds the SqlServer 9.0 and SqlAzure 10.25 variants to that
 * shared query. The static helpers build locations, instances and plain name lists. The helpers
 * that take a connection and build a list return null for a null connection or a major version
 * below 9.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Schemas
{
    public sealed class SchemaListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType
    {
        public SchemaListTrl(string trl,
              IConnection conn)
            : base(trl, conn)
        {
            // The query object is shared through CommonSql rather than owned by this class, so the
            // variants Init adds reach every other user of ListSchemas.
            Sql = CommonSql.ListSchemas;

            // set up the parameters
            Parameters = new object[] {
                new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema)
            };
        }

        public override string Name
        {
            get
            {
                return Strings.GetLocalizedName("Schemas");
            }
        }

        public override string Description
        {
            get
            {
                // Returns the base text when no database is set; otherwise it returns the
                // localized name followed by the database.
                return Parser.Schema == null ?
                    base.Description :
                    Global.GetString(typeof(SchemaListTrl), "{0} {1}", Name, Parser.Schema);
            }
            set
            {
                base.Description = value;
            }
        }


        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }

        protected override ITrl CreateTrl(FastRow row)
        {
            // Delegates to the static overload so list rows and outside callers build child items
            // the same way, with Parser.Schema as the database.
            return CreateTrl(row, Connection, Parser.Schema);
        }

        protected override string FilterString
        {
            get
            {
                return "WHERE";
            }
        }

        #region ITrlImages Members

        public int ImageIndex
        {
            get { return 92; }
        }

        public int SelectedImageIndex
        {
            get { return ImageIndex; }
        }

        public int StateImageIndex
        {
            get { return -1; }
        }

        #endregion

        #region ITrlType implementation

        public bool InSchema
        {
            get { return true; }
        }

        public string ParentDescription
        {
            get { return Global.GetString(typeof(SchemaListTrl), "Security"); }
        }

        public string SubFolder
        {
            get { return null; }
        }

        #endregion

        #region ITrlHelpTopic implementation
        public string HelpTopic
        {
            get { return @"Schemas\Define_Schema_Properties.htm"; }
        }

        public string HelpFile
        {
            get { return @"TS20.chm"; }
        }
        #endregion

        #region INITIALIZATION

        public static void Init()
        {
            CommonSql.ListSchemas.Add(Query.Schemas.SchemaList2005, "SqlServer", "9.0");
            CommonSql.ListSchemas.Add(Query.Schemas.AzureSchemaList1_0, "SqlAzure", "10.25");
        }

        public static string GetSchemaListTrlLocation(IConnection conn, string database)
        {
            return new TrlParser(conn.TypeTrl) { Type = "SCHEMA", Schema = database }.Trl;
        }

        public static SchemaListTrl GetSchemaListTrl(IConnection conn, string database)
        {
            // A missing connection or a server below major version 9 yields null rather than an
            // exception, so callers must test for it.
            if (conn == null ||
                conn.Version.Major < 9)
            {
                return null;
            }

            return new SchemaListTrl(GetSchemaListTrlLocation(conn, database), conn);
        }

        #endregion

        public static SchemaTrl CreateTrl(FastRow row, IConnection iconnection, string database)
        {
            // Always false here; the flag is passed unchanged to SchemaTrl.
            bool inDatabaseChanged = false;
            string schemaname = (string)row["Name"];

            return new SchemaTrl(
                SchemaTrl.GetSchemaTrlLocation(iconnection, database, schemaname),
                iconnection, inDatabaseChanged);
        }

        public static List<string> GetSchemaNameList(IConnection conn, string database)
        {
            // Returns null rather than an empty list, in the same cases as GetSchemaListTrl.
            if (conn == null || conn.Version.Major < 9)
                return null;

            var trl = new SchemaListTrl(GetSchemaListTrlLocation(conn, database), conn);
            var result = new List<string>();
            // Collects each child's DatabaseObject in the order GetTrls returns them.
            foreach (ITrl t in trl.GetTrls())
                result.Add(t.Parser.DatabaseObject);

            return result;
        }

    }
}
