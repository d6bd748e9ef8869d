/*
 * Shows the tables or views of a linked server's database in tabs, with one child grid per tab.
 * FillControl stores the server and database names and loads only the active tab's child.
 * Switching tabs makes the new page's child active and reloads it with a trl for that object type.
 * The connection comes from this control's Trl, which must be set before FillControl or a tab
 * change, since FillActiveChildControl dereferences it.
 */
using System;
using System.Windows.Forms;

using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;

using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl.LinkedServers;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera.LinkedServers
{
  public partial class LinkedServerObjectsControl : XtraUserControl, INorlera
  {
    #region Dclaration
    private ITrl _trl;
    private LinkedServerObjectWithColumnsControl _activeTabControl;
    private string _serverName;
    private string _databaseName;
    
    #endregion

    #region Ctors / Init

    /// <summary>
    /// Default constructor
    /// </summary>
    public LinkedServerObjectsControl()
    {
      InitializeComponent();
      // Each page holds a single grid control at index 0, and the page selected after
      // InitializeComponent supplies the first active child.
      _activeTabControl = (LinkedServerObjectWithColumnsControl)tabObjects.SelectedTabPage.Controls[0];
    }

    /// <summary>
    /// Initializing norlera
    /// </summary>
    /// <param name="serverName">Name of the linked server</param>
    /// <param name="databaseName">Database name</param>
    public void FillControl(string serverName, string databaseName)
    {
      _serverName = serverName;
      _databaseName = databaseName;
      FillActiveChildControl();
    }

 
    #endregion

    #region Private methods

    private void FillActiveChildControl()
    {
      LinkedServerObjectsTrl.LinkedServerTableTypes type = LinkedServerObjectsTrl.LinkedServerTableTypes.NONE;
      // Pages are matched by reference, and the type stays NONE if neither page is selected.
      if (Object.ReferenceEquals(tabObjects.SelectedTabPage, pageTables))
        type = LinkedServerObjectsTrl.LinkedServerTableTypes.TABLE;
      else if (Object.ReferenceEquals(tabObjects.SelectedTabPage, pageViews))
        type = LinkedServerObjectsTrl.LinkedServerTableTypes.VIEW;

      // A new trl is built on every call and given only to the active child, so the other tab is
      // not refreshed until it is selected.
      LinkedServerObjectsTrl trl = LinkedServerObjectsTrl.GetLinkedServerTablesTrl(_serverName, _databaseName, type, this.Trl.Connection);
      _activeTabControl.Trl = trl;
    }
    #endregion

    #region INorlera         
    /// <summary>
    /// Trl related to grid
    /// </summary>
    public ITrl Trl
    {
      get { return _trl; }
      set { _trl = value; }
    }

    /// <summary>
    /// Releases all of the locks on the control
    /// </summary>
    public void ReleaseLocks()
    {}
    #endregion

    #region Event handlers
    private void tabObjects_SelectedPageChanged(object sender, TabPageChangedEventArgs e)
    {
      // The reload uses the stored names, which are still null if the tab changes before
      // FillControl has been called.
      _activeTabControl = (LinkedServerObjectWithColumnsControl)e.Page.Controls[0];
      FillActiveChildControl();
    }
    #endregion

  }
}
