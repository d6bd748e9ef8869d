/*
 * Lists the databases of a linked server. The factory puts the linked server name into the
 * location's Schema, and the constructor passes it as the only query parameter. GetDatabaseList
 * reads the catalog_name column of the results, and Show displays this trl in a
 * LinkedServerViewControl.
 */
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Norlera.LinkedServers;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.LinkedServers
{
    public class LinkedServerDatabaseListTrl : FilteredSqlTrl, ITrlShowExtended
    {
      private static Sql s_sql;

      private LinkedServerDatabaseListTrl(string trl, IConnection connection)
        : base(trl, connection)
      {
        // s_sql is set only by Init, which must run before the factory is used.
        Sql = s_sql;
        Parameters = new object[] { Parser.Schema };
      }

      public override string Name
      {
        get { return Global.GetString(typeof(LinkedServerDatabaseListTrl), "Objects"); }
      }

      public static void Init()
      {
          s_sql = new Sql(typeof(LinkedServerDatabaseListTrl), "LinkedServerDatabaseList", 
              "Gets list of databases from linked server",
              Toad.SqlServer.Query.LinkedServers.LinkedServerDatabaseList, "SqlServer", "8.0");
      }
   
      public System.Collections.Generic.List<string> GetDatabaseList()
      {
        // Returns null when nothing usable was loaded, but an empty list when the result has
        // columns and no rows.
        if (FastTable == null || FastTable.Columns.Count == 0)
        {
          return null;
        }

        System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
        for (int i = 0; i < FastTable.Rows.Count; i++)
        {
          list.Add((string)FastTable.Rows[i]["catalog_name"]);
        }
        return list;
      }

      public static LinkedServerDatabaseListTrl GetLinkedServerDatabaseListTrl(string linkedServerName, IConnection connection)
      {
        TrlParser parser = TrlHelper.GetParser(connection);
        parser.Type = "LINKEDSERVERDATABASES";
        parser.Schema = linkedServerName;
        return new LinkedServerDatabaseListTrl(parser.Trl, connection);
      }


      public virtual Control Show()
      {
        return Show(null);
      }

      public virtual Control Show(Control previous)
      {
        // A new control is created on each call; the previous control passed in is not used.
        LinkedServerViewControl control = new LinkedServerViewControl(this);
        return control;
      }
    }
}
