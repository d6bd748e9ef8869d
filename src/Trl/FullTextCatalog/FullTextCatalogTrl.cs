/*
 * Represents one full-text catalog of a database as a tree node. The node takes its name from the
 * locator's object part and offers properties, grants and script children; grants appear only on
 * major version 9 and up. Drop SQL is built in a fixed order: an optional USE line, then a catalog
 * stop on older servers, then removal of the full-text index on every indexed table, then the
 * catalog drop. Source and RecreateSource hand the work to the catalog's script node with
 * different options. The static helpers build a locator from database and catalog names.
 */
using System;
using System.Text;
using System.Data.Common;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Norlera;
using System.Windows.Forms;
using System.Data.SqlClient;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.FullTextCatalog
{
    public sealed class FullTextCatalogTrl : LhsObjectTrl, ITrlSource, ITrlDrop
    {
        public FullTextCatalogTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            Name = Parser.DatabaseObject;
        }

        #region Live Tree Node: ITrl members

        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection list = new TrlCollection();

            // Each child's location is this node's location plus a fixed suffix.
            list.Add(new FullTextCatalogPropertiesTrl(Location + "/PROPERTIES", Connection));

            if (Connection.Version.Major >= 9)
            {
                list.Add(new FullTextCatalogGrantsTrl(Location + "/GRANTS", Connection));
            }

            list.Add(new FullTextCatalogObjectScriptTrl(Location + "/SCRIPT", Connection));
            
            return list;
        }

        protected override int GetImageIndex()
        {
            return 130;
        }

        public override string Description
        {
            get
            {
                // The localized type name is followed by database.catalog, taken from the
                // locator's schema and object parts.
                return Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("{0} {1}.{2}", 
                    Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Full-Text Catalog"), 
                    Parser.Schema, 
                    Parser.DatabaseObject);
            }
        }

        #endregion

        #region Implementation of ITrlDrop

        string ITrlDrop.GetDropSql(object options)
        {
            FullTextCatalogObjectScriptTrl.GetFullTextCatalogObjectScriptTrl(Location, Connection);

            // Any options object that is not a ScriptOptions, null included, falls back to a
            // default ScriptOptions, so the rest of the method always has one.
            Quest.Toad.SqlServer.Doe.Base.ScriptOptions scriptOptions = options as Quest.Toad.SqlServer.Doe.Base.ScriptOptions;
            if (scriptOptions == null)
            {
                scriptOptions = new Quest.Toad.SqlServer.Doe.Base.ScriptOptions();
            }
            
            StringBuilder sb = new StringBuilder();

            // When the options ask for it, a USE line first switches to the catalog's database.
            if (scriptOptions.UseStatementEnabled)
            {
                sb.AppendFormat("USE {0};", Doe.Utils.DoeUtils.EncloseInSquareBrackets(Parser.Schema));
                sb.AppendLine();
            }
            // Servers below major version 9 stop the catalog through sp_fulltext_catalog before
            // any of its tables are touched.
            if (Connection.Version.Major < 9)
            {
                sb.AppendFormat("EXEC dbo.sp_fulltext_catalog @ftcat={0}, @action=N'stop'",
                    Doe.Utils.DoeUtils.EncloseInScriptString(Parser.DatabaseObject));
                sb.AppendLine(";");
                Quest.Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(sb, scriptOptions);
            }
            // Every table with a full-text index in this catalog loses that index first, so all
            // table statements come before the catalog drop.
            foreach (Doe.FullTextCatalog.FullTextCatalogObjectProperties table in 
                FullTextCatalogTablesListHasFullTextIndexedTrl.GetFullTextCatalogTablesListHasFullTextIndexedTrl(Location, Connection, Parser.DatabaseObject).ListTables)
            {
                // Newer servers disable and then drop the index with DDL. Older ones call
                // sp_fulltext_table to deactivate and then drop, passing owner.name,
                // bracket-quoted, as one script string literal.
                if (Connection.Version.Major >= 9)
                {
                    sb.AppendFormat("ALTER FULLTEXT INDEX ON {0}.{1} DISABLE",
                        Doe.Utils.DoeUtils.EncloseInSquareBrackets(table.Owner),
                        Doe.Utils.DoeUtils.EncloseInSquareBrackets(table.Name)
                        );
                    sb.AppendLine(";");
                    Quest.Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(sb, scriptOptions);
                    sb.AppendFormat("DROP FULLTEXT INDEX ON {0}.{1}",
                        Doe.Utils.DoeUtils.EncloseInSquareBrackets(table.Owner),
                        Doe.Utils.DoeUtils.EncloseInSquareBrackets(table.Name)
                        );
                }
                else
                {
                    sb.AppendFormat("EXEC dbo.sp_fulltext_table @tabname={0}, @action=N'deactivate'",
                        Doe.Utils.DoeUtils.EncloseInScriptString(string.Format("{0}.{1}",
                            Doe.Utils.DoeUtils.EncloseInSquareBrackets(table.Owner),
                            Doe.Utils.DoeUtils.EncloseInSquareBrackets(table.Name)
                        )));
                    sb.AppendLine(";");
                    Quest.Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(sb, scriptOptions);
                    sb.AppendFormat("EXEC dbo.sp_fulltext_table @tabname={0}, @action=N'drop'",
                        Doe.Utils.DoeUtils.EncloseInScriptString(string.Format("{0}.{1}",
                            Doe.Utils.DoeUtils.EncloseInSquareBrackets(table.Owner),
                            Doe.Utils.DoeUtils.EncloseInSquareBrackets(table.Name)
                        )));
                }
                // Closes the drop statement of either branch. Every statement is followed by
                // AppendGoCommand with the same options, so batch separation follows them.
                sb.AppendLine(";");
                Quest.Toad.SqlServer.Common.ScriptUtils.AppendGoCommand(sb, scriptOptions);
            }
            // On major version 10 with one table dbo.Docs and UseStatementEnabled, the script is
            // USE, ALTER FULLTEXT INDEX ... DISABLE, DROP FULLTEXT INDEX, and finally DROP
            // FULLTEXT CATALOG.
            if (Connection.Version.Major >= 9)
            {
                sb.AppendFormat("DROP FULLTEXT CATALOG {0}",
                                Doe.Utils.DoeUtils.EncloseInSquareBrackets(Parser.DatabaseObject)
                                );
            }
            else
            {
                sb.AppendFormat("EXEC dbo.sp_fulltext_catalog @ftcat={0}, @action=N'drop'",
                    Doe.Utils.DoeUtils.EncloseInScriptString(Parser.DatabaseObject));
            }
            sb.AppendLine(";");

            // The assembled text goes through SqueezeScript before it is returned.
            return Quest.Toad.SqlServer.Common.ScriptUtils.SqueezeScript(sb.ToString());
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            // No extra objects are dropped along with the catalog.
            return null;
        }

        #endregion

        #region Explicit Trl retrieval methods

        #region ITrlSource Members

        public string Source
        {
            get
            {
                // Builds the script from the catalog's script node at this location with options
                // derived from this node; RecreateSource uses the shared recreate options instead.
                FullTextCatalogObjectScriptTrl trl = FullTextCatalogObjectScriptTrl.GetFullTextCatalogObjectScriptTrl(Location, Connection);
                return trl.GetScript(Quest.Toad.SqlServer.Doe.Base.ScriptOptions.GetScriptOptionsForSource(this));
            }
        }

        public string RecreateSource
        {
            get
            {
                FullTextCatalogObjectScriptTrl trl = FullTextCatalogObjectScriptTrl.GetFullTextCatalogObjectScriptTrl(Location, Connection);
                return trl.GetScript(Quest.Toad.SqlServer.Doe.Base.ScriptOptions.ScriptOptionsForRecreateSource);
            }
        }
        public static string GetFullTextCatalogTrlLocation(IConnection connection, string database,
            string fullTextCatalogName)
        {
            // Starts from the connection's SchemaTrl and fills in type, database and catalog name;
            // GetFullTextCatalogTrl wraps the result in a new node.
            TrlParser parser = new TrlParser(connection.SchemaTrl);
            parser.Type = "FULLTEXTCATALOG";
            parser.Schema = database;
            parser.DatabaseObject = fullTextCatalogName;
            return parser.Trl;
        }

        public static FullTextCatalogTrl GetFullTextCatalogTrl(IConnection connection, string database,
            string fullTextCatalogName)
        {
            return new FullTextCatalogTrl(GetFullTextCatalogTrlLocation(connection, database, fullTextCatalogName), connection);
        }

        #endregion
        #endregion
    }
}
