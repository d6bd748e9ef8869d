/*
 * Lists SQL Agent alerts as a filtered SQL trl. Init must run before any instance is built,
 * because each constructor copies the static alertListSql into Sql. Each result row becomes an
 * AlertTrl: its path is this list's path with the row's Name put in the Schema segment, and its
 * enabled flag is read from the Enabled column.
 */
using System;
using System.Collections.Generic;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.FastData;
using Quest.Toad.SqlServer.Doe.Common;

namespace Quest.Toad.SqlServer.Trl.Alerts
{
  /// <summary>
  /// Trl for the list of Agent Alerts.
  /// </summary>
  public sealed class AlertListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType
  {
    /// <summary>
    /// This stays null until Init assigns it, and instances created before then copy that null.
    /// </summary>
    static Sql alertListSql = null;
    
    public AlertListTrl( string trl, IConnection conn ) : base( trl, conn )
    {
      this.Sql = alertListSql;
    }

    public override string Name
    {
      get
      {
        return Strings.GetLocalizedName("Alerts");
      }
    }
    protected override ITrl CreateTrl( Quest.FastData.FastRow row )
    {
      // The row's Name overwrites the Schema segment of a copy of this trl's path, so each alert
      // is addressed under the list it came from.
      return new AlertTrl(
        new TrlParser( this ) { Schema = (string) row[ "Name" ] }.Trl,
        this.Connection,
        Quest.Toad.SqlServer.Doe.Utils.DoeUtils.ReadSqlBooleanField( row, "Enabled" ) );
    }

    protected override string FilterString
    {
      get
      {
        return "WHERE";
      }
    }
    #region ITrlImages Members
    public int ImageIndex
    {
      get
      {
        return 129;
      }
    }

    public int SelectedImageIndex
    {
      get { return ImageIndex; }
    }

    public int StateImageIndex
    {
      get { return -1; }
    }

    #endregion

    #region ITrlType Members
    public bool InSchema
    {
      get { return false; }
    }

    public string ParentDescription
    {
      get
      {
        return Strings.GetLocalizedName("Agent");
      }
    }

    public string SubFolder
    {
      get { return null; }
    }
    #endregion

    #region ITrlHelpTopic Members
    public string HelpTopic
    {
      get { return "2"; }
    }

    public string HelpFile
    {
      get { return "JobScheduler.chm"; }
    }

    #endregion

    #region Init
    public static void Init()
    {
      // Registers the ListAlerts query, Query.Alerts.AlertList, under the SqlServer type with
      // version 8.0.
      alertListSql = new Sql( typeof( AlertListTrl ), "ListAlerts", "List SQL Agent Alerts",
        Query.Alerts.AlertList, "SqlServer", "8.0" );
    }
    #endregion

    #region GetTrl
    public static AlertListTrl GetAlertListTrl( IConnection connection )
    {
      // Builds the list path from the connection's type path with Type set to ALERT.
      return new AlertListTrl( new TrlParser( connection.TypeTrl ) { Type = "ALERT" }.Trl, connection );
    }
    #endregion


    
  }
}
