/*
 * Lists the synonyms of one database for servers of major version 9 and later, turning each result
 * row into a SynonymTrl. The constructor takes the shared query that Init registers and binds the
 * database name from the locator's Schema slot to @DatabaseName. The static helpers refuse older
 * servers, returning an empty locator or null.
 */
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System;

namespace Quest.Toad.SqlServer.Trl.Synonyms
{
	public sealed class SynonymListTrl : Trl.LhsListInSchemaSqlTrl, ITrlImages, ITrlHelpTopic
	{
		internal static Sql listSynonymsSql;

		public SynonymListTrl(string trl, IConnection conn) : base(trl, conn)
		{
			Sql = listSynonymsSql;
			Parameters = new object[]{ new SqlParameter( "@DatabaseName", Parser.Schema ) };
		}

		public override System.String Name
		{
			get { return Strings.GetLocalizedName( "Synonyms" ); }
		}

		public override string Description
		{
			get
			{
				if ( Parser.Schema == null )
				{
					return base.Description;
				}

				// With a database name set, the text is built from Name and that database name
				// through the "{0} {1}" pattern.
				return Global.GetString( typeof( SynonymListTrl ), "{0} {1}", Name, Parser.Schema );
			}
			set
			{
				base.Description = value;
			}
		}

		
		protected override object EncapsulateData( object data )
		{
			return new SqlServerListCache( this, data );
		}

		protected override ITrl CreateTrl( FastRow row )
		{
			// The child locator starts from this list's locator, so it keeps the database name,
			// then adds the synonym name and, in the second Extra entry, its schema.
			TrlParser childParser = new Quest.Toad.Trl.TrlParser(this);
			childParser.DatabaseObject = (string)row["Name"];
			childParser.Extra = new string[]{string.Empty, (string)row["Schema"]};

			// The base object's database, schema and name reach the SynonymTrl through a
			// SynonymTrlData rather than through the locator.
			SynonymTrlData data = new SynonymTrlData();
			data.BaseDatabaseName = (string)row["BaseObjectDatabase"];
			data.BaseObjectOwner = (string)row["BaseObjectSchema"];
			data.BaseObjectName = (string)row["BaseObjectObject"];

			return new SynonymTrl( childParser.Trl, Connection, data );
		}

		public override List<TrlExtraColumn> ExtraColumnsAvailable 
		{
			get 
			{
				List <TrlExtraColumn> extraColumns = base.ExtraColumnsAvailable;
				// Creation and modification date columns are offered only when the server's major
				// version is 9 or more.
				if (Connection.Version.Major >= 9)
				{
					extraColumns.Add(new SimpleExtraColumn(Global.GetString(typeof(SynonymListTrl), "Creation Date"), "create_date", false));
					extraColumns.Add(new SimpleExtraColumn(Global.GetString(typeof(SynonymListTrl), "Modification Date"), "modify_date", false));
				}
				return extraColumns;
			}
		}

		#region ITrlFiltered

        public override Type FilterInfoType
        {
			get{ return typeof( SqlServer2005FilterInfo ); }
		}

		#endregion ITrlFiltered

		#region ITrlImages

		public int ImageIndex
		{
			get{ return 109; }
		}

		public int SelectedImageIndex
		{
			get{ return ImageIndex; }
		}

		public int StateImageIndex
		{
			get{ return -1; }
		}

		#endregion ITrlImages

		#region ITrlHelpTopic

		public string HelpTopic
		{
			get{ return @"Synonyms\Define_Synonym_Properties.htm"; }
		}

		public string HelpFile
		{
			get{ return @"TS20.chm"; }
		}

		#endregion ITrlHelpTopic

		// initialize TRL
		public static void Init()
		{
			// The SqlServer query is tagged 9.0 and the Azure query 10.25; the constructor reads
			// this field, so Init must run first.
			listSynonymsSql = new Sql( typeof(SynonymListTrl), "ListSynonyms", "List Synonyms",
			                           Query.Synonyms.SynonymList, SupportedDatabaseTypes.SqlServer, "9.0" );
			listSynonymsSql.Add( Query.Synonyms.AzureSynonymList1_0, SupportedDatabaseTypes.SqlAzure, "10.25" );
		}
		
		public static string GetSynonymListTrlLocation( IConnection conn, string database )
		{
			if ( conn.Version.Major >= 9 )
			{
				return new TrlParser( conn.TypeTrl ){ Type = @"SYNONYM", Schema = database }.Trl;
			}
			return string.Empty;
		}
		
		public static SynonymListTrl GetSynonymListTrl(IConnection conn, string database)
		{
			if ( conn.Version.Major >= 9 )
			{
				return new SynonymListTrl(SynonymListTrl.GetSynonymListTrlLocation( conn, database ), conn);
			}
			return null;
		}
	}
}
