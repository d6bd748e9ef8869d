/*
 * Lists the collations available to one database and creates one child Trl, named and described,
 * for each collation. On a non-Azure connection the registered SqlServer 8.0 query runs, and
 * CreateTrl turns each result row into a child. On Azure, GetTrls skips the query and builds the
 * same kind of children from the embedded AzureCollationListData1_0 text, where each line is
 * Name|Description. VistaAddedCollations separately parses the embedded
 * CollationVistaAddedListData once into a shared static list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Quest.FastData;
using Quest.Toad.Norlera;
using Quest.Toad.Grid;
using Quest.Toad.Settings;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Db;

using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Enums;

using Q = Quest.Toad.SqlServer.Query.Databases;

namespace Quest.Toad.SqlServer.Trl.Databases
{
   public sealed class CollationListTrl : SSSqlTrl
   {
      private static Sql sqlStatement = new Sql(typeof(CollationListTrl), "ListCollations", "List of available collations");

      /// <summary>
      /// Null until VistaAddedCollations is first read, then shared by all callers.
      /// </summary>
      private static List<DBObjectIDStruct> lstDBObjectIDStructCollations = null;
      public static IList<DBObjectIDStruct> VistaAddedCollations
      {
         get
         {
            // Concurrent first reads may each build a list. Interlocked.Exchange publishes one of
            // them, and both lists come from the same embedded data.
            if (lstDBObjectIDStructCollations == null)
            {
               // 252 is only the starting capacity. The list grows past it if more lines are read.
               List<DBObjectIDStruct> lstDBObjIDStructCollations = new List<DBObjectIDStruct>(252);

               // Read the Collation List
               using (StreamReader sr = new StreamReader(new MemoryStream(Q.CollationVistaAddedListData)))
               {
                  while (true)
                  {
                     string strLine = sr.ReadLine();
                     if (null == strLine)
                        break;

                     // Every line read becomes an entry, including an empty line.
                     lstDBObjIDStructCollations.Add(new DBObjectIDStruct(strLine));
                  }
                  sr.Close();
               }
               System.Threading.Interlocked.Exchange<List<DBObjectIDStruct>>(ref lstDBObjectIDStructCollations, lstDBObjIDStructCollations);
            }

            return lstDBObjectIDStructCollations;
         }
      }

      public static void Init()
      {
         sqlStatement.Add(Q.CollationList2K, "SqlServer", "8.0");
      }


      public CollationListTrl(string uri, IConnection conn)
         : base(uri, conn)
      {
         Sql = sqlStatement;

         // Parser.Schema holds the database name and is bound as @DatabaseName.
         Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema) };

         QueryDone += new EventHandler(CollationListTrl_QueryDone);
      }

      private void CollationListTrl_QueryDone(object sender, EventArgs e)
      {
         FastTable ft = FastTable;

         if (ft != null && ft.Columns.Count > 0)
         {
            FastUtil.RenameCaption(ft, "Name", Global.GetString(typeof(CollationListTrl), "Name"));
            FastUtil.RenameCaption(ft, "Description", Global.GetString(typeof(CollationListTrl), "Description"));
         }
      }

      protected override ITrl CreateTrl(FastRow _row)
      {
         // Each result row needs Name and Description columns. They become the child's name and
         // description.
         return CreateChildTrl(Connection, Parser.Schema, (string)_row["Name"], (string)_row["Description"]);
      }

      public override TrlCollection GetTrls()
      {
         // On Azure the fixed embedded list is used instead of running the query.
         if (Quest.Toad.SqlServer.Common.Utils.IsAzure(this.Connection))
         {
            return this.GetAzureCollationTrls();
         }
         return base.GetTrls();
      }

      public static ITrl CreateChildTrl(IConnection connection,
                                          string database,
                                          string name,
         string description)
      {
         // The child URI is this list's locator plus "/" and the collation name, for example
         // locator + "/Latin1_General_CI_AS".
         string uri = GetTrlLocator(connection, database) + "/" + name;
         BaseTrl childTrl = new BaseTrl(uri, connection);
         childTrl.Name = name.ToString();
         childTrl.Description = description;

         return childTrl;
      }

      public static string GetTrlLocator(IConnection connection, string database)
      {
         TrlParser parser = new TrlParser(connection.TypeTrl);
         parser.Type = "DATABASE";
         parser.Schema = database;

         // The locator is the DATABASE Trl for the given database with "/COLLATIONSLIST" appended.
         // It is the same shape as this Trl's own location.
         return parser.Trl + "/COLLATIONSLIST";

      }

      public static CollationListTrl GetTrl(IConnection connection, string database)
      {
         return new CollationListTrl(GetTrlLocator(connection, database), connection);
      }

      private TrlCollection GetAzureCollationTrls()
      {
         return CollationListTrl.GetFixedListCollationTrls(this.Connection, this.Location);
      }

      public static TrlCollection GetFixedListCollationTrls(IConnection iconnection, string collationTrlLocation)
      {
         // Parses this list's location to recover the database name (Schema) for the children.
         TrlParser parser = new TrlParser(collationTrlLocation);
         TrlCollection results = new TrlCollection();

         using (StreamReader sr = new StreamReader(new MemoryStream(Q.AzureCollationListData1_0)))
         {
            while (true)
            {
               string line = sr.ReadLine();
               if (line == null)
               {
                  break;
               }
               else
               {
                  // This has been already sorted by name, and creating new collation object, not a problem.
                  // We assume this structure for fast searching.  Name|Description is the format of each row.
                  string[] nameDescSplit = line.Split(new char[] { '|' });
                  if (nameDescSplit != null)
                  {
                     // Lines with fewer than two parts, such as an empty line or one with no '|',
                     // are skipped. For "A|B|C" the name is A, the description is B, and C is
                     // ignored.
                     if (nameDescSplit.Length > 1)
                     {
                        ITrl trl = CollationListTrl.CreateChildTrl(iconnection, parser.Schema, nameDescSplit[0], nameDescSplit[1]);
                        results.Add(trl);
                     }
                  }
               }
            }
            sr.Close();
         }
         return results;
      }
   }
}
