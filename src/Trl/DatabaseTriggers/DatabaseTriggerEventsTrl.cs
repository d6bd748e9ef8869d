/*
 * Lists the events that fire a database trigger and shows them in a grid. The constructor binds
 * the version-specific query to the trigger's database and name, and renames the event column once
 * the query is done. The list and comma-joined properties read the loaded rows, so the query must
 * have run before they are used.
 */
namespace Quest.Toad.SqlServer.Trl.DatabaseTriggers
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.SqlClient;
  using System.Windows.Forms;
  using Quest.FastData;
  using Quest.Toad.Db;
  using Quest.Toad.Norlera;
  using Quest.Toad.SqlServer.Common;
  using Quest.Toad.SqlServer.Query.DatabaseTriggers;
  using Quest.Toad.Trl;
  using Quest.Toad.Util;

  public sealed class DatabaseTriggerEventsTrl : SSShowTrl
  {
    private static Sql databaseTriggerEventsSql;

    /// <summary>
    /// CreateControl is passed as the control factory for showing this item.
    /// </summary>
    public DatabaseTriggerEventsTrl(string trl, IConnection conn) : base(trl, conn, CreateControl)
    {
      this.HelpFile = "Toad.chm";
      this.HelpTopic = "Database_Browser\\Object_Explorer.htm";
      this.Name = Strings.GetLocalizedName("Events");
      this.Sql = databaseTriggerEventsSql;
      // The database name comes from the location's schema part, and the trigger name from its
      // object part.
      this.Parameters = new object[]
        {
          new SqlParameter("@DatabaseName", this.Parser.Schema), new SqlParameter("@TriggerName", this.Parser.DatabaseObject)
        };

      this.QueryDone += new System.EventHandler(this.QueryDone_EventHandler);
    }

    private void QueryDone_EventHandler(object sender, EventArgs e)
    {
      var fastTable = this.FastTable;
      if (fastTable != null && fastTable.Columns.Count > 0)
      {
        fastTable.BeginLoadData();
        FastUtil.RenameCaption(fastTable, "EventType", Global.GetString(typeof (DatabaseTriggerEventsTrl), "Event"));
        fastTable.EndLoadData();
      }
    }

    /// <summary>
    /// Gets list of trigger event names for the selected trigger.
    /// </summary>
    public List<string> TriggerEventsList
    {
      get
      {
        var result = new List<string>();
        // Reads EventType from every loaded row in order, so FastTable must already hold the query
        // result.
        foreach (FastRow row in this.FastTable.Rows)
        {
          result.Add((string)row["EventType"]);
        }
        return result;
      }
    }

    /// <summary>
    /// Gets comma-separated trigger event names for the selected trigger.
    /// </summary>
    public string TriggerEventsEnum
    {
      get
      {
        var sb = new System.Text.StringBuilder();
        foreach (string s in this.TriggerEventsList)
        {
          // Each name gets a leading comma, and the first comma is removed below. For example,
          // CREATE_TABLE and ALTER_TABLE give ",CREATE_TABLE,ALTER_TABLE", which becomes
          // "CREATE_TABLE,ALTER_TABLE".
          sb.Append("," + s);
        }
        return sb.ToString().Remove(0, 1);
      }
    }

    public static Control CreateControl(ShowTrl trl, Control oldControl)
    {
      // CheckControl decides whether the old grid control is reused or a new one is made. The
      // result is always bound to this location.
      var control = BaseGridViewControl.CheckControl(trl, oldControl, null);
      control.Trl = trl;
      return control;
    }

    public static void Init()
    {
      databaseTriggerEventsSql = new Sql(typeof(DatabaseTriggerEventsTrl), "ListDatabaseTriggerEvents", "List database trigger events", DatabaseTriggers.DatabaseTriggerEvents2005, "SqlServer", "9.0");
      // Adds an Azure-specific query text, registered for "SqlAzure" version "10.25", beside the
      // SQL Server "9.0" one.
      databaseTriggerEventsSql.Add(DatabaseTriggers.AzureDatabaseTriggerEvents1_0, "SqlAzure", "10.25");
    }
  }
}
