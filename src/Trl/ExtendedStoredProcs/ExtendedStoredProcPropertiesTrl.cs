/*
 * Loads the properties of a single extended stored procedure and shows them with readable
 * captions. It runs a query picked by server type and version, passing the procedure name as @Name
 * and its owner as @Owner, both taken from the parsed locator. Init must run before any instance
 * is built, because the constructor copies the static Sql that Init creates. When the query
 * finishes, QueryDone_EventHandler renames the result captions and turns the IsSystemObject flag
 * into localized true or false text. The typed accessors call getProperties while properties is
 * still null, then cast the named column.
 */
using System;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.ExtendedStoredProcs
{
   internal sealed class ExtendedStoredProcPropertiesTrl : BaseObjPropertiesTrl
   {
      public ExtendedStoredProcPropertiesTrl(string trl, IConnection conn) 
         : base(trl, conn)
      {
         HelpFile = "TS20.chm";
         HelpTopic = @"Extended_Stored_Procedures\Extended_Stored_Procs.htm";
         Name = Common.Strings.GetLocalizedName("Properties");
         Sql = extendedStoredProcPropertiesSql;
         // @Owner comes from the second extra locator segment, Parser.Extra[1], and @Name comes
         // from Parser.DatabaseObject.
         Parameters = new object[] { 
            new SqlParameter("@Name", Parser.DatabaseObject),
            new SqlParameter("@Owner", Parser.Extra[1]),
         };
      }

      protected override void QueryDone_EventHandler(object sender, EventArgs e)
      {
         FastTable localFastTable = FastTable;
         // Captions are renamed only when the result has at least one column and one row; an empty
         // result also skips the base handler.
         if (localFastTable != null && localFastTable.Columns.Count > 0 && localFastTable.Rows.Count > 0)
         {
            // The caption renames are bracketed by BeginLoadData and EndLoadData.
            localFastTable.BeginLoadData();

            FastUtil.RenameCaption(localFastTable, "ProcID",
                                   Global.GetString(GetType(), "ID"));

            FastUtil.RenameCaption(localFastTable, "Name",
                                   Global.GetString(GetType(), "Name"));

            // Servers older than major version 9 label the Schema column "Owner"; a 9.0 server
            // labels it "Schema".
            if (Connection.Version.Major < 9)
            {
               FastUtil.RenameCaption(localFastTable, "Schema",
                                      Global.GetString(GetType(), "Owner"));
            }
            else
            {
               FastUtil.RenameCaption(localFastTable, "Schema",
                                      Global.GetString(GetType(), "Schema"));
            }

            FastUtil.RenameCaption(localFastTable, "DateCreated",
                                   Global.GetString(GetType(), "Creation date"));

            // DateModified is relabelled only on version 9 and later, and the DateModified
            // accessor returns DateTime.MinValue below 9.
            if (Connection.Version.Major >= 9)
            {               
               FastUtil.RenameCaption(localFastTable, "DateModified",
                                      Global.GetString(GetType(), "Modification date"));
            }

            FastUtil.RenameCaption(localFastTable, "IsSystemObject",
                                   Global.GetString(GetType(), "System stored procedure"));

            // Only the "SqlServer" connection type gets a DllLocation caption, so an "SqlAzure"
            // connection does not, even though Init registers a query for it.
            if (Connection.Type == "SqlServer")
            {
               FastUtil.RenameCaption(localFastTable, "DllLocation",
                                      Global.GetString(GetType(), "Dll location"));
            }

            localFastTable.EndLoadData();
            // This runs after EndLoadData: in the first row, the text "1" becomes localizedTrue
            // and any other string becomes localizedFalse, so "0" shows as false.
            localFastTable.Rows[0]["IsSystemObject"] =
               ((string)localFastTable.Rows[0]["IsSystemObject"]).Equals("1") ?
               localizedTrue : localizedFalse;

            base.QueryDone_EventHandler(sender, e);
         }
      }

      public int ID
      {
         get 
         {
            if (properties == null)
               getProperties();
            // The cast needs ProcID to hold a boxed Int32.
            return (Int32)properties["ProcID"];
         }
      }

      public string ProcName
      {
         get
         {
            if (properties == null)
               getProperties();
            return (string)properties["Name"];
         }
      }

      public string Schema
      {
         get
         {
            if (properties == null)
               getProperties();
            return (string)properties["Schema"];
         }
      }

      public DateTime DateCreated
      {
         get
         {
            if (properties == null)
               getProperties();
            return (DateTime)properties["DateCreated"];
         }
      }

      public DateTime DateModified
      {
         get
         {
            // The version check comes before the load, so a server below version 9 returns
            // DateTime.MinValue without reading the properties.
            if (Connection.Version.Major < 9)
               return DateTime.MinValue;

            if (properties == null)
               getProperties();
            return (DateTime)properties["DateModified"];
         }
      }

      public bool IsSystemObject
      {
         get
         {
            if (properties == null)
               getProperties();
            // The stored text is compared with the localized "True" string for this type, not with
            // the raw "1".
            return ((string)properties["IsSystemObject"]).Equals(
               Global.GetString(GetType(), "True"));
         }
      }

      public string DllLocation
      {
         get
         {
            // Non-"SqlServer" connection types return an empty string without loading the
            // properties.
            if (Connection.Type == "SqlServer")
            {
               if (properties == null)
                  getProperties();
               return (string)properties["DllLocation"];
            }

            return string.Empty;
         }
      }

      /// <summary>
      /// Registers the SqlServer 9.0 query first, then adds the SqlServer 8.0 query and the
      /// SqlAzure 10.25 query to the same Sql object.
      /// </summary>
      public static void Init()
      {
         extendedStoredProcPropertiesSql = new Sql(typeof(ExtendedStoredProcPropertiesTrl),
                                                   "ExtendedStoredProcProperties",
                                                   "Display Extended Stored Procedure Properties",
                                                   Query.ExtendedStoredProcs.ExtendedStoredProcProperties2005,
                                                   "SqlServer",
                                                   "9.0");
         extendedStoredProcPropertiesSql.Add(Query.ExtendedStoredProcs.ExtendedStoredProcProperties2K,
                                             "SqlServer",
                                             "8.0");
         extendedStoredProcPropertiesSql.Add(Query.ExtendedStoredProcs.AzureExtendedStoredProcProperties1_0, "SqlAzure", "10.25");
      }

      /// <summary>
      /// Shared by every instance and null until Init assigns it.
      /// </summary>
      private static Sql extendedStoredProcPropertiesSql;
   }
}
