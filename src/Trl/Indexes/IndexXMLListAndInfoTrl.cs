/*
 * Loads the XML indexes of one database object and answers questions about them from the loaded
 * rows. The trl location carries the database, owner and object name, which the constructor turns
 * into SQL parameters; GetTrlLocation builds that location and GetTrl wraps it in a new instance.
 * Results are held in a DBObjectLiveCacheWithListener, which starts listening to the index list
 * location of the same database once the query completes. The lookup methods all scan FastTable,
 * so they need a finished query.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Indexes;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Indexes
{
    /// <summary>
    /// This inteface for get a basic information and xml index list of db object
    /// </summary>
    public sealed class IndexXMLListAndInfoTrl : Toad.Trl.SqlTrl
    {
        #region Data members

        /// <summary>
        /// The Sql is built without query text; Init adds the version 9.0 statement, so Init has to
        /// run before the first query.
        /// </summary>
        private static Toad.Db.Sql sqlStatement = new Toad.Db.Sql(typeof(IndexXMLListAndInfoTrl), "DescribeObjectIndexXMLAdditional", "Describe a XML index of a object addinionally");

		#endregion

        public IndexXMLListAndInfoTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            SqlParameter databaseNameParameter = new SqlParameter("@DatabaseName",  Parser.Schema);
			// Extra[1] holds the owner, matching the middle slot of the Extra array written by
			// GetTrlLocation.
			SqlParameter ownerNameParameter = new SqlParameter("@ObjectOwner",  Parser.Extra[1]);
            SqlParameter objectNameParameter = new SqlParameter("@ObjectName", Parser.DatabaseObject);

            Sql = sqlStatement;            
            Parameters = new object[] { databaseNameParameter, objectNameParameter, ownerNameParameter };

			QueryDone += IndexXMLListAndInfoTrl_QueryDone; 
		}
        
		void IndexXMLListAndInfoTrl_QueryDone(object sender, System.EventArgs e)
        {
            #region "hook up event with indexes list trl"
            //get IndexList trl for hook up event with it
            string indexListTrlLocation = IndexListTrl.GetTrlLocation(Connection, Parser.Schema);
            // The cast yields null when the live cache is not the listener type created in
            // EncapsulateData, and then no listening is started.
            DBObjectLiveCacheWithListener objectCache = GetLiveCache() as DBObjectLiveCacheWithListener;

            if (objectCache != null)
				objectCache.StartListen(indexListTrlLocation, Location);

            #endregion "hook up event with indexes list trl"
        }
		
		#region "Extended methods"

		public static void Init()
		{
			//for 2005
			sqlStatement.Add(Toad.SqlServer.Query.Indexes.IndexXMLInfo2005, "SqlServer", "9.0");
		} 

		protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCacheWithListener(this, data);
        }
		#endregion

		public List<string> GetPrimaryXmlIndexes()
		{
			List<string> primaryIndexes = new List<string>();
			foreach (FastRow row in FastTable.Rows)
			{
			  // A row whose type reads as 1 counts as a primary XML index.
			  int xmlType = DoeUtils.ReadIntField(row, "SecondaryXmlIndexType", 1);
				if (xmlType == 1)
				{
					primaryIndexes.Add((string)row["Name"]);
				}
			}
			return primaryIndexes;
		}

		public string GetParentPrimaryXmlIndex(string secondaryIndexName)
		{
			// Returns the NameUsingXML value of the first row whose Name equals the given index
			// name, or an empty string when no row matches.
			string primaryIndex = string.Empty;
			foreach (FastRow row in FastTable.Rows)
			{
				if ((string)row["Name"] == secondaryIndexName)
				{
					primaryIndex = (string) row["NameUsingXML"];
					break;
				}
			}
			return primaryIndex;
		}

		public EnumXMLSecondaryIndexType GetXmlIndexType(string indexName)
		{
			// Only the first row with a matching name is examined. Types 1 to 4 map to Primary,
			// SecondaryPath, SecondaryValue and SecondaryProperty; any other value, or no matching
			// row, leaves Primary.
			EnumXMLSecondaryIndexType xmlIndexType = EnumXMLSecondaryIndexType.Primary;
			foreach (FastRow row in FastTable.Rows)
			{
				if ((string)row["Name"] == indexName)
				{
				  int xmlType = DoeUtils.ReadIntField(row, "SecondaryXmlIndexType", 1);
					if (xmlType == 1)
					{
						xmlIndexType = EnumXMLSecondaryIndexType.Primary;
						break;
					}
					else if (xmlType == 2)
					{
						xmlIndexType = EnumXMLSecondaryIndexType.SecondaryPath;
						break;
					}
					else if (xmlType == 3)
					{
						xmlIndexType = EnumXMLSecondaryIndexType.SecondaryValue;
						break;
					}
					else if (xmlType == 4)
					{
						xmlIndexType = EnumXMLSecondaryIndexType.SecondaryProperty;
						break;
					}
					break;
				}
			}
			return xmlIndexType;
		}

		public static string GetTrlLocation(IConnection iconnection, string databaseName, string owner, string tableName)
		{
			// Example: for database Sales, owner dbo and table Orders, the parser gets Type INDEX,
			// Schema Sales, DatabaseObject Orders, and an Extra array of an empty string, dbo and
			// INDEXES-XML-INFO.
			TrlParser parser = new TrlParser(iconnection.TypeTrl)
			{
				Type = "INDEX",
				Schema = databaseName,
				DatabaseObject = tableName,
				Extra = new string[] { String.Empty, owner, "INDEXES-XML-INFO" }
			};
			return parser.Trl;
		}

        public static IndexXMLListAndInfoTrl GetTrl(IConnection iconnection, string databaseName, string owner, string tableName)
        {
			string trl = GetTrlLocation(iconnection, databaseName, owner, tableName);
            IndexXMLListAndInfoTrl trlInstance = new IndexXMLListAndInfoTrl(trl, iconnection);
            return trlInstance;
        }
    }
}
