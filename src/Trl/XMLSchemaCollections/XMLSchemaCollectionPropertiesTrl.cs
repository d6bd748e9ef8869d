/*
 * Shows and exposes the properties of one XML schema collection. The constructor points the base
 * query at a shared Sql definition, which Init must create first. It binds three parameters from
 * the parsed object path: Schema as the database name, DatabaseObject as the name, and Extra[1] as
 * the owner. When the query finishes, the handler relabels columns with localized captions and
 * hides the XML column before calling the base handler, and the typed properties read a properties
 * row loaded on demand by getProperties.
 */
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.XMLSchemaCollections {
    internal sealed class XMLSchemaCollectionPropertiesTrl : BaseObjPropertiesTrl {
        /// <summary>
        /// Static and shared by all instances; it stays null until Init runs, so instances built
        /// earlier receive a null Sql.
        /// </summary>
        private static Db.Sql xmlSchemaCollectionPropertiesSql;

        public XMLSchemaCollectionPropertiesTrl( string trl, Db.IConnection conn )
            : base( trl, conn ) {
            HelpFile = "Toad.chm";
            HelpTopic = "Database_Browser\\Object_Explorer.htm";
            Name = "Properties";
            Sql = xmlSchemaCollectionPropertiesSql;
            // Reading Extra[1] needs at least two extra path parts, or construction throws.
            Parameters = new object[] {
                        new SqlParameter("@DatabaseName", Parser.Schema),
                        new SqlParameter("@Name", Parser.DatabaseObject),
                        new SqlParameter("@Owner", Parser.Extra[1])
                };
        }

        protected override void QueryDone_EventHandler( object sender, System.EventArgs e ) {
            FastTable result = FastTable;

            // A missing or empty result skips both the relabeling and the base handler.
            if ( result != null && result.Columns.Count > 0 && result.Rows.Count > 0 ) {
                // Load mode brackets the caption changes, and EndLoadData closes it before the
                // base handler runs.
                result.BeginLoadData();
                FastUtil.RenameCaption( result, "XMLSchemaCollID", Global.GetString( typeof( XMLSchemaCollectionPropertiesTrl ), "ID" ) );
                FastUtil.RenameCaption( result, "Name", Global.GetString( typeof( XMLSchemaCollectionPropertiesTrl ), "Name" ) );
                FastUtil.RenameCaption( result, "Schema", Global.GetString( typeof( XMLSchemaCollectionPropertiesTrl ), "Schema" ) );
                FastUtil.RenameCaption( result, "DateCreated", Global.GetString( typeof( XMLSchemaCollectionPropertiesTrl ), "Creation date" ) );
                FastUtil.RenameCaption( result, "DateModified", Global.GetString( typeof( XMLSchemaCollectionPropertiesTrl ), "Modification date" ) );
                // The XML column is hidden from display but stays in the table.
                FastUtil.HideColumn( result, "XML" );

                result.EndLoadData();

                base.QueryDone_EventHandler( sender, e );
            }
        }

        #region xmlSchemaCollection Properties


        /// <summary>
        /// Each getter loads the properties row on first access and unboxes the column by its exact
        /// type. A DBNull or a value of another type therefore throws InvalidCastException.
        /// </summary>
        public int ID {
            get {
                if ( properties == null )
                    getProperties();
                return ( int ) properties["XMLSchemaCollID"];
            }
        }


        public string XMLSchemaCollName {
            get {
                if ( properties == null )
                    getProperties();
                return ( string ) properties["Name"];
            }
        }


        public string Schema {
            get {
                if ( properties == null )
                    getProperties();
                return ( string ) properties["Schema"];
            }
        }


        public System.DateTime DateCreated {
            get {
                if ( properties == null )
                    getProperties();
                return ( System.DateTime ) properties["DateCreated"];
            }
        }


        public System.DateTime DateModified {
            get {
                if ( properties == null )
                    getProperties();
                return ( System.DateTime ) properties["DateModified"];
            }
        }


        public string XML {
            get {
                if ( properties == null )
                    getProperties();
                return ( string ) properties["XML"];
            }
        }


        #endregion

        #region Init

        public static void Init() {
            // Must run before any instance is constructed, because the constructor copies this
            // static into Sql. The definition is registered for SqlServer with version string 9.0.
            xmlSchemaCollectionPropertiesSql = new Db.Sql( typeof( XMLSchemaCollectionPropertiesTrl ), "XMLSchemaCollectionProperties", "Display XML Schema Collection Properties", Quest.Toad.SqlServer.Query.XMLSchemaCollections.XMLSchemaCollectionProperties, "SqlServer", "9.0" );
        }

        #endregion

    }
}
