/*
 * Shows and exposes the properties of one database-level trigger. The database is taken from
 * Parser.Schema and the trigger name from Parser.DatabaseObject. Init must run first: it registers
 * the query text for SqlServer 9.0 and SqlAzure 10.25 in a static Sql, which each constructor
 * copies. When the query completes, QueryDone_EventHandler reshapes the first row for display. It
 * renames captions, adds an IsCLRType column, replaces "1" flags with localized true/false or N/A
 * text, and spells out the execution context. The typed getters call getProperties on first use
 * and then read that reshaped row, converting the localized text back into bools. CreateControl
 * lays out the property grid into categories.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;

using DevExpress.XtraBars;

using Quest.FastData;
using Quest.Toad.Norlera;
using Quest.Toad.Grid;
using Quest.Toad.Grid.Vertical;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Cache;


using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Databases;
using Q = Quest.Toad.SqlServer.Query.DatabaseTriggers.DatabaseTriggers;

namespace Quest.Toad.SqlServer.Trl.DatabaseTriggers
{
   #region DatabaseTriggerTrl

   public sealed class DatabaseTriggerPropertiesTrl : BaseObjPropertiesTrl
   {
      /// <summary>
      /// Shared by all instances and null until Init runs. An instance built before Init would
      /// capture null.
      /// </summary>
      static private Sql databaseTriggerPropertiesSql;

      /// <summary>
      /// CreateControl is passed to the base class as the factory for this Trl's property view.
      /// </summary>
      public DatabaseTriggerPropertiesTrl(string trl, IConnection conn)
         : base(trl, conn, CreateControl)
      {
         HelpFile = "TS20.chm";
         HelpTopic = @"Tables\Tables.htm";
         Name = Strings.GetLocalizedName("Properties");

         /*  @DatabaseName	= Database Name
             @Name				= DatabaseTrigger Name
         */

         Sql = databaseTriggerPropertiesSql;

         // The Trl path supplies both query parameters: Parser.Schema is bound as @DatabaseName
         // and Parser.DatabaseObject as @Name.
         Parameters = new object[] {
				                      new SqlParameter("@DatabaseName", Parser.Schema),
				                      new SqlParameter("@Name", Parser.DatabaseObject)
				                   };
      }

      /// <summary>
      /// Runs only when the result has at least one column and one row. Otherwise nothing is
      /// reshaped and the base handler is not called either.
      /// </summary>
      protected override void QueryDone_EventHandler(object sender, EventArgs e)
      {
         FastTable ft = FastTable;

         if (ft != null && ft.Columns.Count > 0 && ft.Rows.Count > 0)
         {
            // Row and column edits are bracketed by BeginLoadData/EndLoadData. The base handler
            // runs inside that bracket, before EndLoadData.
            ft.BeginLoadData();

            FastUtil.RenameCaption(ft, "TriggerID", Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "ID"));
            FastUtil.RenameCaption(ft, "Name", Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "Name"));
            FastUtil.RenameCaption(ft, "DateCreated", Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "Creation date"));
            FastUtil.RenameCaption(ft, "DateModified", Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "Modification date"));

            // IndexOf returns -1 when DateModified is missing, so ++index becomes 0 and the new
            // column goes first. If DateModified is at 3, the new column goes at 4.
            int index = ft.Columns.IndexOf("DateModified");
            ft.Columns.Insert(++index, new FastColumn("IsCLRType", typeof(string)));
            FastUtil.RenameCaption(ft, "IsCLRType", Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "CLR trigger"));
            FastUtil.RenameCaption(ft, "Enabled", Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "Enabled"));

            // The assembly, class and method columns are renamed, and later filled, only for
            // connections whose Type is "SqlServer".
            if (Connection.Type == "SqlServer")
            {
               FastUtil.RenameCaption(ft, "AssemblyName", Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "Assembly name"));
               FastUtil.RenameCaption(ft, "ClassName", Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "Assembly class"));
               FastUtil.RenameCaption(ft, "MethodName", Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "Method name"));
            }


            FastUtil.RenameCaption(ft, "AnsiNullsStatus", Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "Setting of ANSI_NULLS at creation time"));
            FastUtil.RenameCaption(ft, "QuotedIdentifierStatus", Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "Setting of QUOTED_IDENTIFIER at creation time"));
            FastUtil.RenameCaption(ft, "IsEncrypted", Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "Encrypted"));

            // The numeric ExecutionContext stays in the row but is hidden. Users see the text put
            // into ExecutionContextPrincipal further down.
            FastUtil.HideColumn(ft, "ExecutionContext");
            FastUtil.RenameCaption(ft, "ExecutionContextPrincipal", Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "Execution context"));

            FastUtil.HideColumn(ft, "TriggerType");
            FastUtil.HideColumn(ft, "Definition");

            // Only the first row is reshaped, since the query is filtered to a single trigger
            // name.
            FastRow row = ft.Rows[0];


            // A TriggerType of "TA" marks an assembly (CLR) trigger. The IsCLRType column gets
            // display text, while the IsCLRType getter later reads TriggerType directly.
            bool isCLR = ((string)row["TriggerType"]).Equals("TA");
            row["IsCLRType"] = isCLR ? localizedTrue : localizedFalse;
            if (!isCLR)
            {
               if (Connection.Type == "SqlServer")
               {
                  row["AssemblyName"] = localizedNA;
                  row["ClassName"] = localizedNA;
                  row["MethodName"] = localizedNA;
               }


               // The flags are overwritten in place. "1" becomes localizedTrue and anything else
               // becomes localizedFalse, so afterwards the row holds display text, not raw flags.
               row["AnsiNullsStatus"] = ((string)row["AnsiNullsStatus"]).Equals("1") ? localizedTrue : localizedFalse;
               row["QuotedIdentifierStatus"] = ((string)row["QuotedIdentifierStatus"]).Equals("1") ? localizedTrue : localizedFalse;
               row["IsEncrypted"] = ((string)row["IsEncrypted"]).Equals("1") ? localizedTrue : localizedFalse;

            }
            else
            {
               // For CLR triggers these three settings do not apply and are shown as localizedNA.
               // The getters turn that value into false.
               row["AnsiNullsStatus"] = localizedNA;
               row["QuotedIdentifierStatus"] = localizedNA;
               row["IsEncrypted"] = localizedNA;
            }

            row["Enabled"] = ((string)row["Enabled"]).Equals("1") ? localizedTrue : localizedFalse;

            // ReadIntField falls back to -1. A value of 1 shows CALLER and 2 shows OWNER. Any
            // other value, including -1, leaves ExecutionContextPrincipal as the query returned
            // it.
            int executionContext = DoeUtils.ReadIntField(row, "ExecutionContext", -1);
            switch (executionContext)
            {
               case 1:
                  row["ExecutionContextPrincipal"] = "CALLER";
                  break;
               case 2:
                  row["ExecutionContextPrincipal"] = "OWNER";
                  break;
            }

            base.QueryDone_EventHandler(sender, e);
            ft.EndLoadData();
         }
      }



      public int ID
      {
         get
         {
            // The same lazy pattern is used in every getter: the first read fills properties
            // through getProperties, and later reads reuse it.
            if (properties == null)
               getProperties();

            return (int)properties["TriggerID"];
         }
      }


      public string TriggerName
      {
         get
         {
            if (properties == null)
               getProperties();

            return (string)properties["Name"];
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
            if (properties == null)
               getProperties();

            return (DateTime)properties["DateModified"];
         }
      }

      public bool Enabled
      {
         get
         {
            if (properties == null)
               getProperties();

            // Compares against localizedTrue, not "1", because the QueryDone handler has already
            // replaced the raw flag in the row.
            return ((string)properties["Enabled"]).Equals(localizedTrue);
         }
      }

      public string AssemblyName
      {
         get
         {
            // Connections that are not "SqlServer" get an empty string straight away, without
            // loading properties. Those columns were never filled for them.
            if (Connection.Type == "SqlServer")
            {
               if (properties == null)
                  getProperties();

               string result = (string)properties["AssemblyName"];

               // localizedNA, written for non-CLR triggers, is turned back into an empty string.
               if (!result.Equals(localizedNA))
                  return result;
               else
                  return string.Empty;
            }
            else
            {
               return string.Empty;
            }
         }
      }

      public string ClassName
      {
         get
         {
            if (Connection.Type == "SqlServer")
            {
               if (properties == null)
                  getProperties();

               string result = (string)properties["ClassName"];

               if (!result.Equals(localizedNA))
                  return result;
               else
                  return string.Empty;
            }
            else
            {
               return string.Empty;
            }
         }
      }

      public string MethodName
      {
         get
         {
            if (Connection.Type == "SqlServer")
            {
               if (properties == null)
                  getProperties();

               string result = (string)properties["MethodName"];

               if (!result.Equals(localizedNA))
                  return result;
               else
                  return string.Empty;
            }
            else
            {
               return string.Empty;
            }
         }
      }

      public bool AnsiNullsStatus
      {
         get
         {
            if (properties == null)
               getProperties();

            string strResult = (string)properties["AnsiNullsStatus"];
            bool result = false;
            // N/A (a CLR trigger) gives false. Otherwise the value is true only when it equals
            // localizedTrue. For example, a non-CLR trigger created with ANSI_NULLS on returns
            // true.
            if (!strResult.Equals(localizedNA))
            {
               result = strResult.Equals(localizedTrue);
            }
            return result;
         }
      }

      public bool QuotedIdentifierStatus
      {
         get
         {
            if (properties == null)
               getProperties();

            string strResult = (string)properties["QuotedIdentifierStatus"];
            bool result = false;
            if (!strResult.Equals(localizedNA))
            {
               result = strResult.Equals(localizedTrue);
            }
            return result;
         }
      }

      public bool IsEncrypted
      {
         get
         {
            if (properties == null)
               getProperties();

            string strResult = (string)properties["IsEncrypted"];
            bool result = false;
            if (!strResult.Equals(localizedNA))
            {
               result = strResult.Equals(localizedTrue);
            }
            return result;
         }
      }

      public int ExecutionContext
      {
         get
         {
            if (properties == null)
               getProperties();

            // Read from the hidden column, which keeps the numeric value because the handler only
            // hid it and wrote text into ExecutionContextPrincipal.
            return (int)properties["ExecutionContext"];
         }
      }

      public string ExecutionContextPrincipal
      {
         get
         {
            if (properties == null)
               getProperties();

            return (string)properties["ExecutionContextPrincipal"];
         }
      }

      public string TriggerType
      {
         get
         {
            if (properties == null)
               getProperties();

            return (string)properties["TriggerType"];
         }
      }

      public bool IsCLRType
      {
         get
         {
            if (properties == null)
               getProperties();

            // Tests the raw TriggerType code, which the handler leaves unchanged, rather than the
            // localized IsCLRType column.
            return ((string)properties["TriggerType"]).Equals("TA");
         }
      }

      public string Definition
      {
         get
         {
            if (properties == null)
               getProperties();

            return (string)properties["Definition"];
         }
      }

      public static System.Windows.Forms.Control CreateControl(ShowTrl trl, System.Windows.Forms.Control oldControl)
      {
         // CheckControl supplies the control to use. Its categories and fields are cleared next,
         // so a reused control does not keep an earlier layout.
         global::Quest.Toad.Norlera.BasePropertyViewControl ctrl = global::Quest.Toad.Norlera.BasePropertyViewControl.CheckControl(trl, oldControl);

         ctrl.Categories.Clear();
         ctrl.Fields.Clear();

         // This controls the way the GRID display is organized
         if (trl.Connection.Type == "SqlServer")
         {
            VerticalGridCategory catGeneral = ctrl.Categories.Add(Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "General"));
            VerticalGridCategory catNonClr = ctrl.Categories.Add(Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "Non-CLR"));
            VerticalGridCategory catClrSpecific = ctrl.Categories.Add(Global.GetString(typeof(DatabaseTriggerPropertiesTrl), "CLR specific"));

            // Set as the default category. The non-CLR and CLR fields are placed in their own
            // categories below.
            ctrl.DefaultCategory = catGeneral;

            // Field names must match the column names in the result table, such as AnsiNullsStatus
            // and AssemblyName.
            ctrl.Fields.Add("AnsiNullsStatus", catNonClr);
            ctrl.Fields.Add("QuotedIdentifierStatus", catNonClr);
            ctrl.Fields.Add("IsEncrypted", catNonClr);

            ctrl.Fields.Add("AssemblyName", catClrSpecific);
            ctrl.Fields.Add("ClassName", catClrSpecific);
            ctrl.Fields.Add("MethodName", catClrSpecific);
         }

         // The Trl is assigned after the layout is built.
         ctrl.Trl = trl;

         return ctrl;
      }
      #region DatabaseTriggerPropertiesSql
      public static void Init()
      {
         // The constructor registers the SqlServer 9.0 query, and Add then registers the SqlAzure
         // 10.25 query on the same Sql object.
         databaseTriggerPropertiesSql = new Sql(typeof(DatabaseTriggerPropertiesTrl), "DatabaseTriggerProperties", "Database Trigger Properties", Q.DatabaseTriggerProperties2005, "SqlServer", "9.0");
         databaseTriggerPropertiesSql.Add(Q.AzureDatabaseTriggerProperties1_0, "SqlAzure", "10.25");
      }

      #endregion

      #region DatabaseTriggerPropertiesSqlHelper Function
      public static string GetDatabaseTriggerPropsTrlLocation(IConnection connection,
                                           string database,
                                           string triggerName)
      {
         // The properties location is the trigger's own location with "/PROPERTIES" appended.
         return DatabaseTriggerTrl.GetDatabaseTriggerTrlLocation(connection, database, triggerName) + "/PROPERTIES";
      }
      public static DatabaseTriggerPropertiesTrl GetDatabaseTriggerPropsTrl(IConnection connection,
                                                                            string database,
                                                                            string triggerName)
      {
         // Returns a new instance on every call. Nothing is cached here.
         return new DatabaseTriggerPropertiesTrl(GetDatabaseTriggerPropsTrlLocation(connection, database, triggerName), connection);
      }

      #endregion


   }

   #endregion

}
