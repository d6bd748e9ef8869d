/*
 * Lists the partition schemes of one database. The database name is taken from the schema part of
 * the location and passed as @DatabaseName to a query registered for version 9.0. Init must set
 * that query up before any instance is built. Each result row becomes a PartitionSchemeTrl whose
 * location adds the row's Name as the database object. The static helpers build the location from
 * a connection and database name, so GetTrl and GetTrlLocation always agree on its shape.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.PartitionSchemes
{
    public sealed class PartitionSchemeListTrl : SSFilteredSqlTrl, ITrlImages, ITrlType, ITrlHelpTopic
    {
        private static Sql partitionSchemeListSql;

        public PartitionSchemeListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Sql = partitionSchemeListSql;
            Parameters = new object[] { new SqlParameter("@DatabaseName", this.Parser.Schema) };
        }

        #region ITrl overrides
        public override string Name { get { return Strings.GetLocalizedName("Partition Schemes"); } }
        public override string Description
        {
            get
            {
                // Without a database in the location, the base description is kept. Otherwise the
                // text joins the name and the database; for example, database Sales gives
                // "Partition Schemes Sales".
                if (this.Parser.Schema == null)
                {
                    return base.Description;
                }
                else
                {
                    return Global.GetString(typeof(PartitionSchemeListTrl), "{0} {1}", Name, Parser.Schema);
                }
            }
            set
            {
                base.Description = value;
            }
        }
        #endregion

        #region Trl.SqlTrl overrides
        protected override object EncapsulateData(object data) { return new SqlServerListCache(this, data); }
        /// <summary>
        /// The child's location is this list's location with the row's Name set as the database
        /// object, so it stays under the same database.
        /// </summary>
        protected override ITrl CreateTrl(FastRow row) { return new PartitionSchemeTrl(new TrlParser(this) { DatabaseObject = (string)row["Name"] }.Trl, this.Connection); }
        #endregion

        #region ITrlImages Members
        public int ImageIndex { get { return 655; } }
        public int SelectedImageIndex { get { return ImageIndex; } }
        public int StateImageIndex { get { return -1; } }
        #endregion

        #region ITrlType Members

        public bool InSchema { get { return true; } }
        public string ParentDescription { get { return "Storage"; } }
        public string SubFolder { get { return null; } }

        #endregion

        #region ITrlHelpTopic Members

        public string HelpTopic { get { return @"Database_Browser\Object_Explorer.htm"; } }
        public string HelpFile { get { return "Toad.chm"; } }

        #endregion

        #region static init and temporary helpers
        public static void Init()
        {
            //To list Partition Schemes
            partitionSchemeListSql = new Sql(typeof(PartitionSchemeListTrl), "ListPartitionSchemes",
                "List SQL Server Partition Schemes", Query.PartitionSchemes.PartitionSchemeList2005, "SqlServer", "9.0");
        }
        /// <summary>
        /// Only the type and database name go into the parser, so two calls with the same arguments
        /// give the same path.
        /// </summary>
        public static string GetTrlLocation(IConnection conn, string databaseName)
        {
            return new TrlParser(conn.TypeTrl) { Type = "PARTITIONSCHEME", Schema = databaseName }.Trl;
        }
        public static PartitionSchemeListTrl GetTrl(IConnection conn, string databaseName)
        {
            return new PartitionSchemeListTrl(GetTrlLocation(conn, databaseName), conn);
        }
        #endregion
    }
}
