/*
 * Lists the XML schema collections of one database and builds a child TRL for each row.
 * Parser.Schema holds the database name here, and the constructor passes it as @DatabaseName. Init
 * must run first, because the constructor copies the static Sql, which holds only a SqlServer 9.0
 * query. Version checks on the connection choose the filter type and decide whether creation and
 * modification date columns are offered, and the ITrlType and ITrlImages members place the folder
 * under Programmability with a fixed image.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.FastData;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.XMLSchemaCollections
{
	/// <summary>
	/// XMLSchemaCollections
	/// </summary>
	public sealed class XMLSchemaCollectionListTrl : LhsListInSchemaSqlTrl, ITrlType, ITrlImages
	{

		//**************************************************************************
		//** Static Properties
		//**************************************************************************

        internal static Db.Sql listXMLSchemaCollectionSql;

        //**************************************************************************
		//** Constructors
		//**************************************************************************
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="trl">Trl location</param>
		/// <param name="conn">TOAD connection</param>
        public XMLSchemaCollectionListTrl(string trl, IConnection conn)
            : base(trl, conn)
		{
			Sql = listXMLSchemaCollectionSql;

			Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema) };
		}

		//**************************************************************************
		//** Overridden Methods
		//**************************************************************************

        protected override ITrl CreateTrl(FastRow row)
        {
            // Each row's Name becomes the child's object and its Schema goes into Extra[1], with
            // Extra[0] left empty, on top of this TRL's own location.
            return new XMLSchemaCollectionTrl(new TrlParser(this)
            {
                DatabaseObject = (string)row["Name"],
                Extra = new string[]
                { 
                    string.Empty,
                    (string)row["Schema"]
                }
            }.Trl, Connection);
        }

		public override Type FilterInfoType
		{
			get
			{
				// Major version 9 and above uses the 2005 filter info; anything lower falls back
				// to the 2K one.
				if (Connection.Version.Major >= 9)
					return typeof(Filter.SqlServer2005FilterInfo);
				return typeof(Filter.SqlServer2KFilterInfo);
			}
		}

		//**************************************************************************
		//** Properties
		//**************************************************************************

		/// <summary>
		/// Outline name
		/// </summary>
		public override string Name
		{
			get
			{
				return "XML Schema Collections";
			}
		}

		public override string Description
		{
			get
			{
				// Without a database the base description is used; otherwise Name and
				// Parser.Schema fill the localized "{0} {1}" pattern.
				if (Parser.Schema == null)
					return base.Description;
               return Global.GetString(typeof(XMLSchemaCollectionListTrl), "{0} {1}", Name, Parser.Schema);
			}
			set
			{
				base.Description = value;
			}
		}

		/// <summary>
		/// Has schema folder
		/// </summary>
		public bool InSchema
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returns description of parent item
		/// </summary>
		public string ParentDescription
		{
			get
			{
				return "Programmability";
			}
		}

		/// <summary>
		/// Returns description of child item
		/// </summary>
		public string SubFolder
		{
			get
			{
				return null;
			}
		}

		protected override object EncapsulateData(object data)
		{
			return new SqlServerListCache(this, data);
		}

        public override List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                List<TrlExtraColumn> columns = base.ExtraColumnsAvailable;
                // The two date columns, bound to create_date and modify_date, are added to the
                // base list only for major version 9 and above.
                if(Connection.Version.Major >= 9)
                {
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(XMLSchemaCollectionListTrl), "Creation Date"), "create_date", false));
                    columns.Add(new SimpleExtraColumn(Global.GetString(typeof(XMLSchemaCollectionListTrl), "Modification Date"), "modify_date", false));
                }
                return columns;
            }
        }
        public static void Init()
        {
            listXMLSchemaCollectionSql = new Sql(typeof(XMLSchemaCollectionListTrl), "ListXMLSchemaCollection", "List XML schema collections", Quest.Toad.SqlServer.Query.XMLSchemaCollections.XMLSchemaCollectionList2005, "SqlServer", "9.0");
        }
        public int ImageIndex
        {
            get
            {
                return 543;
            }
        }
        /// <summary>
        /// Reuses ImageIndex so the node looks the same when selected.
        /// </summary>
        public int SelectedImageIndex
        {
            get
            {
                return ImageIndex;
            }
        }
        public int StateImageIndex
        {
            get
            {
                // -1 follows the usual tree-view convention of showing no state image.
                return -1;
            }
        }
        public static XMLSchemaCollectionListTrl GetXMLSchemaCollectionListTrl(IConnection conn, string database)
        {
            // The location starts from the connection's type TRL, then gets the
            // XMLSCHEMACOLLECTION type and the database as its Schema.
            TrlParser parser = new TrlParser(conn.TypeTrl);
            parser.Type = "XMLSCHEMACOLLECTION";
            parser.Schema = database;
            XMLSchemaCollectionListTrl trl = new XMLSchemaCollectionListTrl(parser.Trl, conn);
            return trl;
        }
	}
}
