/*
 * Lists the database triggers of one database for the object tree. Init builds the shared query
 * once, and the constructor assigns it and binds the database name, taken from the locator's
 * schema part, as the only parameter. Fetched rows are wrapped in a SqlServerListCache. CreateTrl
 * turns each row into a child DatabaseTriggerTrl. The remaining members return fixed values for
 * images, help, tree placement and two optional date columns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Db;
using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Query.DatabaseTriggers;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.DatabaseTriggers
{
    public sealed class DatabaseTriggerListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType, ITrlExtraColumnsAvailable
    {
        /// <summary>
        /// Shared by every instance and null until Init runs, so Init must be called before any
        /// list is constructed, or the constructor assigns null.
        /// </summary>
        private static Sql databaseTriggerListSql;

        public DatabaseTriggerListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.Sql = databaseTriggerListSql;

            // schema for a server-level trigger is an empty string
            // that seems strange, but follow the observation
            this.Parameters = new object[1] {
                    new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema)
                };

        }
        #region Properties
        /// <summary>The name of the trl template and a default value for the node description.</summary>
        public override string Name
        {
            get
            {
                return Strings.GetLocalizedName("Database Triggers");
            }
        }
        /// <summary>The description node of the trl</summary>
        public override string Description
        {
            get
            {
                // With no schema in the locator the base description is kept. Otherwise the
                // localized name and the schema are passed with the format "{0} {1}", so the
                // schema text follows the name.
                if (Parser.Schema == null)
                    return base.Description;
                return Global.GetString(typeof(DatabaseTriggerListTrl),
                    "{0} {1}", Name, Parser.Schema);
            }
            set
            {
                base.Description = value;
            }
        }

        #endregion

        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }

        /// <summary>Creates specific-to-the-database trl for a database trigger</summary>
        /// <param name="row">Database row</param>
        /// <returns>database trigger trl</returns>
        protected override ITrl CreateTrl(FastRow row)
        {
            // The new parser starts from this list's locator, and the row's Name becomes the
            // object part of the child locator.
            TrlParser parser = new TrlParser(this);
            parser.DatabaseObject = (string)row["Name"];
            DatabaseTriggerTrlData trlData = new DatabaseTriggerTrlData(Connection);
            // The CLR flag is computed only on SqlServer connections. On any other connection
            // type, such as SqlAzure, it keeps whatever default DatabaseTriggerTrlData gives it.
            if (Connection.Type == "SqlServer")
            {
                trlData.IsCLRType = Utils.CheckIfCLRType((string)row["TriggerType"]);
            }
            return new DatabaseTriggerTrl(parser.Trl, Connection, trlData);
        }
        #region ITrlExtraColumnsAvailable Members
        /// <summary>Custom colums can be added to query</summary>
        public List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                // A new list is built on every read. The column names create_date and modify_date
                // are what get added to the query, so they must exist in the listed rows.
                return new List<TrlExtraColumn>(new TrlExtraColumn[] {
                    new SimpleExtraColumn(Global.GetString(typeof(DatabaseTriggerListTrl), "Creation Date"),"create_date", false),
                    new SimpleExtraColumn(Global.GetString(typeof(DatabaseTriggerListTrl), "Modification Date"),"modify_date", false)
                });
            }
        }

        #endregion

        #region ITrlImages Members
        public int ImageIndex { get { return 113; } }
        /// <summary>
        /// The selected image is the same as the normal one, and -1 is returned for the state
        /// image.
        /// </summary>
        public int SelectedImageIndex { get { return ImageIndex; } }
        public int StateImageIndex { get { return -1; } }

        #endregion

        #region ITrlType Members
        public bool InSchema { get { return true; } }
        public string ParentDescription { get { return Strings.GetLocalizedName("Programmability"); } }
        public string SubFolder { get { return null; } }

        #endregion

        #region ITrlHelpTopic Members
        public string HelpTopic { get { return @"Database_Browser\Object_Explorer.htm"; } }
        public string HelpFile { get { return "Toad.chm"; } }

        #endregion

        public static void Init()
        {
            // Pairs each query text with a connection type and version string: the 2005 text with
            // SqlServer "9.0", and the Azure text with SqlAzure "10.25".
            databaseTriggerListSql = new Sql(typeof(DatabaseTriggerListTrl), "ListDatabaseTriggers", "List Database Triggers", Query.DatabaseTriggers.DatabaseTriggers.DatabaseTriggersList2005, "SqlServer", "9.0");
            databaseTriggerListSql.Add(Query.DatabaseTriggers.DatabaseTriggers.AzureDatabaseTriggersList1_0, "SqlAzure", "10.25");
        }

    }
}
