/*
 * Lists server endpoints as a filtered SQL node. Init registers the EndpointList2005 query for
 * SqlServer 9.0 in a static field, and each constructor copies that field into base.Sql, so Init
 * must run before any instance is built. GetTrl builds an ENDPOINT-type TRL for the connection and
 * wraps it. EndpointsList reads the Name column of the loaded table. The other members give fixed
 * image, help and tree-placement values.
 */
using System.Collections.Generic;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Endpoints
{
    public sealed class EndpointListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType
    {
        private static Quest.Toad.Db.Sql _querySql;

        public EndpointListTrl(string trl, IConnection conn) : base(trl, conn)
        {
            base.Sql = _querySql;
        }

        public override string Name
        {
            get { return Strings.GetLocalizedName("Endpoints", new object[0]); }
        }

        protected override string FilterString
        {
            get { return "WHERE"; }
        }

        public List<string> EndpointsList
        {
            get
            {
                List<string> names = new List<string>();
                // The list is rebuilt on every get from FastTable, and each row's Name cell is
                // cast to string.
                foreach (FastRow row in FastTable.Rows)
                {
                    names.Add((string)row["Name"]);
                }
                return names;
            }
        }

        public int ImageIndex
        {
            get { return 715; }
        }

        public int SelectedImageIndex
        {
            // The selected image is the same as the normal image, 715.
            get { return ImageIndex; }
        }

        public int StateImageIndex
        {
            get { return -1; }
        }

        public string HelpTopic
        {
            get { return "Database_Browser\\Object_Explorer.htm"; }
        }

        public string HelpFile
        {
            get { return "Toad.chm"; }
        }

        /// <summary>
        /// The node is not in a schema, and it sits under the localized Server Objects parent.
        /// </summary>
        public bool InSchema
        {
            get { return false; }
        }

        public string ParentDescription
        {
            get { return Strings.GetLocalizedName("Server Objects", new object[0]); }
        }

        public string SubFolder
        {
            get { return null; }
        }

        public static void Init()
        {
            _querySql = new Quest.Toad.Db.Sql(typeof(EndpointListTrl),
                "EndpointList",
                "Display Endpoint List",
                Quest.Toad.SqlServer.Query.Endpoints.EndpointList2005, "SqlServer", "9.0");
        }

        public static string GetTrlLocation(IConnection conn)
        {
            // Only Type is set, so the TRL carries no schema or object part.
            return new TrlParser(conn.TypeTrl) { Type = "ENDPOINT" }.Trl;
        }

        public static EndpointListTrl GetTrl(IConnection conn)
        {
            return new EndpointListTrl(GetTrlLocation(conn), conn);
        }
    }
}
