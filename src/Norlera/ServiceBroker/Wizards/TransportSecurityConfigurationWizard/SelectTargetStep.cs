/*
 * A wizard step that lists the open SQL Server connections in a combo box and stores the chosen
 * one as the target connection when the user moves on. The list is rebuilt each time the step is
 * shown from Next and whenever a connection-changed notification arrives. Next stays enabled only
 * while the combo box shows text.
 */
using System;
using DevExpress.XtraEditors.Controls;
using Quest.Toad.ConnectionManager;
using Quest.Toad.Db;
using Quest.Toad.Notification;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.TransportSecurityConfigurationWizard
{
  public partial class SelectTargetStep : BaseTransportSecurityStep
  {
    public SelectTargetStep()
    {
      InitializeComponent();

      cbConnections.Properties.SmallImages = Global.ImageList;

      // Any connection change anywhere rebuilds the list while this step exists.
      NotificationManager.ConnectionChangedEvent += NotificationManagerOnConnectionChangedEvent;
    }

    protected override bool ClosingFromNext()
    {
      // Assumes an item is selected, which the Next button's enable rule is meant to ensure.
      Context.TargetConnection = ((ImageComboBoxItem)cbConnections.SelectedItem).Value as IConnection;
      return true;
    }

    void SetNextEnabled()
    {
      if( !string.IsNullOrEmpty( cbConnections.Text ) )
      {
        Wizard.NextEnabled = true;
      }
      else
      {
        Wizard.NextEnabled = false;
      }
    }

    protected override void ShownFromNext()
    {
      SetNextEnabled();
      FillConnections();
    }

    void FillConnections()
    {
      cbConnections.Properties.Items.Clear();
      foreach( IConnection connection in ConnectionHierarchy.Instance.Connections )
      {
        // Only connections whose Type is exactly "SqlServer" are offered.
        if( connection.Type == "SqlServer" )
        {
          AddConnection( connection );
        }
      }
      // With exactly one connection it is preselected; with none or several, the user must choose.
      if( cbConnections.Properties.Items.Count == 1 )
      {
        cbConnections.SelectedIndex = 0;
      }
    }

    void NotificationManagerOnConnectionChangedEvent( object sender, ConnectionEventArgs connectionEventArgs )
    {
      FillConnections();
    }

    void AddConnection( IConnection connection )
    {
      ImageComboBoxItem connItem = new ImageComboBoxItem( connection.Name, connection, connection.ImageIndex );
      cbConnections.Properties.Items.Add( connItem );
    }

    void ConnectionsEditValueChanged( object sender, EventArgs e )
    {
      SetNextEnabled();
    }
  }
}
