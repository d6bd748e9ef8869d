/*
 * Lists a server's linked servers as a filtered browser node and creates a LinkedServerTrl for
 * each row. GetLinkedServersListTrl builds the location from the connection's schema trl with type
 * LINKEDSERVER. The constructor attaches the shared query, which Init registers for "8.0" and
 * "9.0". On Azure connections GetTrls yields no children, and the LinkedServers property flattens
 * the loaded rows into a list of names.
 */
using System.Collections.Generic;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.LinkedServers
{
    /// <summary>
    /// Trl for Linked Servers List Trl
    /// </summary>
    public sealed class LinkedServersListTrl : SSFilteredSqlTrl, ITrlType, ITrlImages, ITrlHelpTopic, IBaseTrlCreator<LinkedServersListTrl>
    {
        private static Sql linkedServersListSql;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trl">trl string</param>
        /// <param name="conn">Connection object</param>
        public LinkedServersListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Sql = linkedServersListSql;
            // The query takes no parameters, and range support is turned off for this list.
            Parameters = null;
            SupportRangeAvailable = false;
        }
        #endregion

        #region Overrides
        public override string Name
        {
            get { return Strings.GetLocalizedName("Linked Servers"); }
        }

        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);


        }

        /// <summary>
        /// Allows derived classes to create ITrl-based objects from row in the Fast Data table
        /// </summary>
        /// <param name="row">The row</param>
        /// <returns>A ITrl implementing object</returns>
        protected override ITrl CreateTrl(FastRow row)
        {
            // The child location starts from this list's own location, with the linked server's
            // name placed in the schema part; for example, a row named "REMOTE1" yields a trl
            // whose schema is "REMOTE1".
            var parser = new TrlParser(Location);

            parser.Schema = (string) row["Name"];

            return new LinkedServerTrl(parser.Trl, Connection);
        }
        #endregion

        public override TrlCollection GetTrls()
        {
            // Azure connections get an empty collection instead of the base enumeration.
            if (!Utils.IsAzure(Connection))
                return base.GetTrls();
            return  new TrlCollection();
        }

        public List<string> LinkedServers
        {
            get
            {
                List<string> linkedServers = new List<string>();
                // Enumerates FastTable directly and reads only the Name column, so the names
                // follow row order.
                foreach (FastRow row in FastTable)
                {
                    linkedServers.Add((string)row["Name"]);
                }

                return linkedServers;
            }
        }

        #region Implementing ITrlImages
        public int ImageIndex
        {
            get { return 716; }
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

        #region Implementing ITrlType
        public bool InSchema
        {
            get { return false; }
        }

        public string ParentDescription
        {
            // Groups this node under the localized "Server Objects" parent.
            get { return Strings.GetLocalizedName("Server Objects"); }
        }

        public string SubFolder
        {
            get { return null; }
        }
        #endregion

        #region Implementing ITrlHelpTopic
        public string HelpTopic
        {
            get { return "Database_Browser\\Object_Explorer.htm"; }
        }

        public string HelpFile
        {
            get { return "Toad.chm"; }
        }
        #endregion

        #region GetTrl
        /// <summary>
        /// Gets trl directly using underlying parser
        /// </summary>
        /// <param name="iconnection">Trl.</param>
        /// <returns>Linked Servers List Trl.</returns>
        public static LinkedServersListTrl GetLinkedServersListTrl(IConnection iconnection)
        {
            TrlParser trlParser = new TrlParser(iconnection.SchemaTrl);
            // Only the type is set, because the list covers the whole server and needs no schema
            // or object name.
            trlParser.Type = "LINKEDSERVER";
            LinkedServersListTrl trl = new LinkedServersListTrl(trlParser.Trl, iconnection);

            return trl;
        }
        #endregion

        #region Init
        public static void Init()
        {
            linkedServersListSql = new Sql(typeof(LinkedServersListTrl), "LinkedServersList", "SQL Server Linked Server List", Query.LinkedServers.LinkedServersList2K, "SqlServer", "8.0");
            // Two query texts are kept: one for "8.0" and one added for "9.0".
            linkedServersListSql.Add(Query.LinkedServers.LinkedServersList2005, "SqlServer", "9.0");
        }
        #endregion
    }
}
