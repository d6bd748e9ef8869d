/*
 * Lists the symmetric keys of one database for the object browser and turns each listed row into a
 * SymmetricKeyTrl. The constructor takes the shared query that Init stores in symmetricKeyListSql,
 * so Init must run before any instance is built. It binds the database name, carried in
 * Parser.Schema, as @DatabaseName. Fetched data is wrapped in a SqlServerListCache, and Done hides
 * the key id column once loading finishes. CreateTrl derives each child location from this list's
 * own location plus the row's Name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;

using Quest.FastData;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Filter;
using Quest.Toad.Doe;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.SymmetricKeys
{
    public sealed class SymmetricKeyListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType, ITrlExtraColumnsAvailable
    {
        /// <summary>
        /// Shared by every instance; stays null until Init assigns it.
        /// </summary>
        internal static Sql symmetricKeyListSql;
        /// <summary>
        /// Name of the id column that Done hides from the displayed table.
        /// </summary>
        public static string ColumnKeyIdName = "symmetric_key_id";

        public SymmetricKeyListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.Sql = symmetricKeyListSql;

            // Parser.Schema holds the database part of the location, so a list built by
            // GetSymmetricKeyListTrl for database Sales sends @DatabaseName = Sales.
            this.Parameters = new object[]{new SqlParameter("@DatabaseName", Parser.Schema)};
        }

        #region Accessors
        public override string Name
        {
            get
            {
                return Strings.GetLocalizedName("Symmetric Keys");
            }
        }

        /// <summary>
        /// Hides the id column before calling CompletelyDone, so the table is already trimmed when
        /// completion runs.
        /// </summary>
        protected override void Done(object sender, EventArgs args)
        {
            FastUtil.HideColumn(FastTable, ColumnKeyIdName);

            CompletelyDone();
        }

        public override string Description
        {
            get
            {
                // Without a database in the location the base text is used; otherwise the
                // localized list name and the database name are joined through the "{0} {1}"
                // pattern.
                if (Parser.Schema == null)
                    return base.Description;

                return Global.GetString(typeof(SymmetricKeyListTrl), "{0} {1}", this.Name, Parser.Schema);
            }
            set
            {
                base.Description = value;
            }
        }
        #endregion Accessors

        #region EncapsulateData
        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }
        #endregion EncapsulateData

        #region CreateTrl
        protected override ITrl CreateTrl(FastRow row)
        {
            // The parser starts from this list's location, so the database is kept and only the
            // object name changes; a Name cell that is not a string makes the cast throw.
            TrlParser parser = new TrlParser(this);

            parser.DatabaseObject = (string)row["Name"];

            return new SymmetricKeyTrl(parser.Trl, this.Connection);
        }
        #endregion CreateTrl
        #region ITrlExtraColumnsAvailable Members

        public List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                List<TrlExtraColumn> columns = new List<TrlExtraColumn>();

                // Below major version 9 the list stays empty; a new list is built on every read
                // and is never null.
                if (Connection.Version.Major >= 9)
                {
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(SymmetricKeyListTrl), "Creation Date"), "create_date", false));
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(SymmetricKeyListTrl), "Modification Date"), "modify_date", false));                    
                }

                return columns;
            }
        }
        #endregion

        #region ITrlImages Members

        public int ImageIndex
        {
            get { return 439; }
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

        #region LhsListSql Members
        public bool InSchema
        {
            get { return true; }
        }

        public string ParentDescription
        {
            get
            {
                return "Security";
            }
        }

        public string SubFolder
        {
            get { return null; }
        }
        #endregion

        #region ITrlHelpTopic Members

        public string HelpTopic
        {
            get
            {
                return @"Database_Browser\Object_Explorer.htm";
            }
        }

        public string HelpFile
        {
            get
            {
                return "Toad.chm";
            }
        }

        #endregion

        #region Core Methods
        public static void Init()
        {
            // Only one query text is registered here, for connection type SqlServer with version
            // string 9.0.
            symmetricKeyListSql = new Sql(typeof(SymmetricKeyListTrl), "ListSymmetricKeys", "List Symmetric Keys", Query.SymmetricKeys.SymmetricKeyList2005, "SqlServer", "9.0");
        }

        public static SymmetricKeyListTrl GetSymmetricKeyListTrl(IConnection connection, string databaseName)
        {
            // The initializer sets Type and Schema on a parser built from the connection's
            // TypeTrl, and Trl returns the composed location.
            return new SymmetricKeyListTrl(new TrlParser(connection.TypeTrl) { Type = "SYMMETRICKEY", Schema = databaseName }.Trl, connection);
        }
        #endregion CoreMethods
    }
}
