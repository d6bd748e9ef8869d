/*
 * Loads job categories with a query whose @CategoryType is fixed to "JOB". It exposes all category
 * names and picks one as the default. Init must add the SqlServer 8.0 query text to the static Sql
 * before the first load.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Logins
{
   public sealed class CategoryListTrl : SqlTrl
   {
      private static Sql sqlStatement = new Sql(typeof(CategoryListTrl),
                                                "CategoryListTrl",
                                                "Loads category list for job, alert or operator.");

      public CategoryListTrl(string uri, IConnection conn)
         : base(uri, conn)
      {
         SqlParameter parameter = new SqlParameter("@CategoryType", "JOB");
         Sql = sqlStatement;
         Parameters = new object[] { parameter };
      }

      public static void Init()
      {
         sqlStatement.Add(Query.Jobs.CategoryList, "SqlServer", "8.0");
      }

      protected override object EncapsulateData(object data)
      {
         return new JobListCache(this, data);
      }

      public List<string> CategoryList
      {
         get
         {
            // Capacity is taken from the row count, and names are added one per row in query
            // order.
            List<string> values = new List<string>(FastTable.Rows.Count);
            foreach (FastRow row in FastTable)
               values.Add(row.ReadSqlStringField("Name"));

            return values;
         }
      }
      
      public string DefaultCategory
      {
         get
         {
            string defaultValue = string.Empty;
            // Starts with the first row's name, but a row whose category_id is 0 replaces it and
            // ends the loop. For example, rows (5,"A"),(0,"B") give "B", rows without id 0 give
            // "A", and an empty table gives an empty string.
            foreach (FastRow row in FastTable)
            {
               if (string.IsNullOrEmpty(defaultValue))
                  defaultValue = row.ReadSqlStringField("Name");

               if (row.ReadSqlInt32Field("category_id") == 0)
               {
                  defaultValue = row.ReadSqlStringField("Name");
                  break;
               }
            }

            return defaultValue;
         }
      }

      internal static CategoryListTrl GetCategoryListTrl(IConnection connection)
      {
         // The locator is formed by appending "JOBCATEGORY" to the connection's type locator.
         CategoryListTrl trl = new CategoryListTrl(connection.TypeTrl + "JOBCATEGORY", connection);
         return trl;
      }
   }
}
